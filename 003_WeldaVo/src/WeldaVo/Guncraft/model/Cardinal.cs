/*
 * Eight compass directions, clockwise from XYZ_N = 0 to XYZ_NW = 7.
 */
namespace WeldaVo.Guncraft.model
{
    enum Cardinal
    {
        XYZ_N,
        XYZ_NE,
        XYZ_E,
        XYZ_SE,
        XYZ_S,
        XYZ_SW,
        XYZ_W,
        XYZ_NW
    }
}
