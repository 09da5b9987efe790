/*
 * Which clock a Clock message carries, the byte after the message kind. StartUp 0 and
 * SpleefPreRound 3 are the bytes copy A's RoundController writes for its warm-up and pause ticks.
 */
namespace WeldaVo.Guncraft
{
    enum ClockType : byte
    {
        StartUp,
        Game,
        BuildPhase,
        SpleefPreRound
    }
}
