/*
 * Consumable items a class carries, one byte each, numbered as the game client numbers its
 * grenade kinds (medkit 0 to glue grenade 7).
 */
namespace WeldaVo.Guncraft
{
    internal enum ConsumableId : byte
    {
        XYZ_Medkit,
        XYZ_FragGrenade,
        XYZ_C4,
        XYZ_BouncingBetty,
        XYZ_StickyGrenade,
        XYZ_GunkGrenade,
        XYZ_SmokeBomb,
        XYZ_GlueGrenade
    }
}
