/*
 * Consumable slot a ConsumableInfo belongs to: the main slot (medkit, frag, C4, betty, sticky)
 * or the secondary one (gunk, smoke, glue).
 */
namespace WeldaVo.Guncraft
{
    internal enum ConsumableCategory : byte
    {
        XYZ_Main,
        XYZ_Secondary
    }
}
