/*
 * Match endings numbered by position: individual win 0, blue 1, red 2, tie 3.
 */
namespace WeldaVo.Guncraft.Networking
{
    enum GameOverReason
    {
        XYZ_IndividualWin,
        XYZ_BlueWin,
        XYZ_RedWin,
        XYZ_Tie
    }
}
