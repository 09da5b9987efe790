/// <summary>
/// Static session-wide pause flag, stage, input host, settings and volume.
/// </summary>
internal static class GameState
{
    internal static bool IsPaused;
    internal static byte CurrentStage;
    internal static GameHost2 CurrentInput;
    internal static GameSettings2 Session = new GameSettings2();
    internal static float Volume = 0f;
}
