/*
 * Static settings, mode flags and the current server that any code can read or replace.
 */
using WeldaVo.Guncraft;

static class GlobalState
{
    public static bool IsEnabled;
    public static byte Mode;
    public static GameServer Current;
    public static GameSettings2 DefaultInput = new GameSettings2();
    public static float Volume = 0.0f;
}
