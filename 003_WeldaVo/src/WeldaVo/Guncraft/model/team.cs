/*
 * Explicit values pin each team's byte; XYZ_Max, 4, follows Spectator.
 */
namespace WeldaVo.Guncraft.model
{
    enum Team : byte
    {
        XYZ_Solo = 0,
        XYZ_Red = 1,
        XYZ_Blue = 2,
        XYZ_Spectator = 3,
        XYZ_Max = 4,
    }
}
