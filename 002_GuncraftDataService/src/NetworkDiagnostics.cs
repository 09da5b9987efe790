using System;
using System.Net;

internal static class NetworkDiagnostics
{
    private static readonly Random random = new Random();

    internal static string LocalAddress = string.Empty;

    internal static bool IsInPortRange(int id)
    {
        return id >= 14242 && id <= 14252;
    }

    internal static void LogHostAddresses()
    {
        BufferedLogger log = GameState2.Log;
        log.BufferInfo(ResourceStrings.ResolveString(474043713));

        IPAddress[] addresses = Dns.GetHostAddresses(GameState2.GetInstallPath());
        log.BufferInfo(ResourceStrings.ResolveString(474043745) + addresses.Length + ResourceStrings.ResolveString(474043660));
        foreach (var IPA in addresses)
        {
            log.BufferInfo(ResourceStrings.ResolveString(474043667) + IPA.AddressFamily + ResourceStrings.ResolveString(474071252) + IPA.ToString());
            LocalAddress = IPA.ToString();
        }
        log.BufferInfo(ResourceStrings.ResolveString(474043688) + LocalAddress);
    }
}
