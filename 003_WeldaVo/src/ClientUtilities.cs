using System.Net;

internal static partial class ClientUtilities
{
    internal static void LogHostAddresses()
    {
        #region Gather Server IP
        GameLogger logger = AppState.StorageFile;
        logger.LogInfo(StringTable.Get(-916699258));
        IPAddress[] addresses;
        addresses = Dns.GetHostAddresses(AppState.GetInstallPath());
        logger.LogInfo(StringTable.Get(-916699226) + addresses.Length + StringTable.Get(-916699195));
        foreach (IPAddress address in addresses)
        {
            logger.LogInfo(StringTable.Get(-916699180) + address.AddressFamily + StringTable.Get(-916685660) + address.ToString());
            CurrentText = address.ToString();
        }
        logger.LogInfo(StringTable.Get(-916699159) + CurrentText);
        #endregion
    }
}
