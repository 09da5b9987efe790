/*
 * Copy B's name for the state both copies of the server share. AppState holds that state; each
 * member here reads its AppState counterpart, so the two names reach one store. Only
 * TrebuchetSections has no counterpart in AppState and is held here.
 */
namespace WeldaVo.Guncraft
{
    internal static class GunCraftShared
    {
        /// <summary>
        /// One entry per build stage of the Siege trebuchet; the client names the four stage files
        /// with hidden strings, and only the count is read here.
        /// </summary>
        internal static readonly string[] TrebuchetSections = new string[4];

        internal static GameLogger Logger { get { return AppState.StorageFile; } }
        internal static string BackEndServer { get { return AppState.GetInstallPath(); } }
    }
}
