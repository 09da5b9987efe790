/*
 * Combat class of a loadout (CombatClassInfo), sent as one byte: XYZ_None = 0, then the four
 * classes in order.
 */
namespace WeldaVo.Guncraft
{
    internal enum CombatClassId : byte
    {
        XYZ_None,
        XYZ_Tier1,
        XYZ_Tier2,
        XYZ_Tier3,
        XYZ_Tier4
    }
}
