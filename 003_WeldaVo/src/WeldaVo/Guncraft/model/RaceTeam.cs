/*
 * Race colours with pinned int values: Solo 0, eight colours 1 to 8, Spectator 9, Max 10.
 * XYZ_None is Solo's other name: not on any race team.
 */
namespace WeldaVo.Guncraft.model
{
    enum RaceTeam
    {
        XYZ_Solo = 0,
        XYZ_None = 0,
        XYZ_Red = 1,
        XYZ_Blue = 2,
        XYZ_Green = 3,
        XYZ_Yellow = 4,
        XYZ_Orange = 5,
        XYZ_Purple = 6,
        XYZ_Cyan = 7,
        XYZ_Pink = 8,
        XYZ_Spectator = 9,
        XYZ_Max = 10,
    }
}
