/*
 * Holds the network port constants and resolves the master server's address.
 * GetMasterServerAddress looks up GunCraftShared.BackEndServer through DNS, logs every record and
 * stores one in MasterServerAddress. It must run before that field is read; until then the field
 * holds its empty initial value.
 */
using System;
using System.Net;
using System.Net.Sockets;


namespace WeldaVo.Guncraft {
    /// <summary>
    /// Esta classe facilita as conexões na classe Network.
    /// </summary>
    static class NetworkHelper {

        private static readonly Random Random = new Random();

        #region 'Constants'
           internal const int MasterServerPort = 28960;
           internal const int GameServerPortRangeStart = 14242;
           internal const int GameServerPortRangeEnd = 14252;
           internal const int LocalPort = 20500;
           internal const int SinglePlayerPort = 20501;
           internal const String AppName = "Guncraft";
       #endregion

        // Check if it is within a valid game server range
        internal static bool InGameServerPortRange(int num){
          // Both ends are inclusive, so 14242 through 14252 gives eleven valid ports.
          return ( num >= GameServerPortRangeStart &&  num <= GameServerPortRangeEnd);
        }

        #region WebServices (Admin)
            /// <summary>
            /// Recuperar o IP do servidor central pelo endereco público
            /// </summary>
            internal static string MasterServerAddress = "";

            /// <summary>
            /// Dns.GetHostAddresses throws if the lookup fails, and nothing here catches it. If it
            /// returns no records, the previous address stays.
            /// </summary>
            internal static void GetMasterServerAddress() {

                GameLogger logger = GunCraftShared.Logger;
                logger.LogInfo("--GETMASTERSERVICEADDRESS");

                //recuperar vários endereços de rede
                IPAddress[] addrs = Dns.GetHostAddresses(GunCraftShared.BackEndServer);
                logger.LogInfo("----GetHostAddress returned "+addrs.Length+" records");

                foreach (IPAddress addr in addrs) {
                    logger.LogInfo("------address=" + addr.AddressFamily + " " + addr.ToString());
                    // The field is overwritten on every pass, so the last record wins, whatever
                    // its address family.
                    MasterServerAddress = addr.ToString();
                }

                logger.LogInfo("----MasterServerAddress=" + MasterServerAddress);
            }
        #endregion
    }
}
