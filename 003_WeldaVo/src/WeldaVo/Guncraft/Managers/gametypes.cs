/*
 * Match modes as bytes numbered by position, DeathMatch 0 to MeteorSurvival 11; Max, 12, equals
 * their count.
 */
namespace WeldaVo.Guncraft.Managers
{
    enum GameTypes : byte
    {
        DeathMatch,
        TeamDeathMatch,
        CaptureTheFlag,
        CaptureAndHold,
        SiegeMode,
        LavaSurvival,
        Onslaught,
        Spleef,
        FreeBuild,
        Race,
        HideAndACeek,
        MeteorSurvival,
        Max
    }
}
