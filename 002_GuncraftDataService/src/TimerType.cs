/*
 * Which clock a Clock message carries (the byte after the kind), as the in-process host's
 * GameRoundManager writes it: 0 warm-up before the round, 1 preparation (build) phase,
 * 2 round clock, 3 the Spleef pre-round countdown.
 */
internal enum TimerType : byte
{
    Startup = 0,
    PreGame = 1,
    Running = 2,
    PostGame = 3
}
