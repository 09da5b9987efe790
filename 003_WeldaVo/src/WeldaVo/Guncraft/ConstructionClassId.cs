/*
 * Construction class of a loadout (ConstructionClassInfo), sent as one byte: XYZ_None = 0, then
 * the three classes in order.
 */
namespace WeldaVo.Guncraft
{
    internal enum ConstructionClassId : byte
    {
        XYZ_None,
        XYZ_Class1,
        XYZ_Class2,
        XYZ_Class3
    }
}
