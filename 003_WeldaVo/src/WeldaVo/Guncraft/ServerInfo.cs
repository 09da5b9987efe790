/*
 * Describes one server: its host, map, address and port, plus local and password flags.
 */
namespace WeldaVo.Guncraft
{
    using System.ComponentModel;
    using System.Net;

    internal struct ServerInfo
    {
        internal bool IsLocal;
        internal bool IsPasswordProtected;
        internal string HostName;
        internal string MapName;
        internal IPAddress Address;
        internal int Port;
        internal string GameVersion;
        internal string Description;
        internal string Region;
        /// <summary>
        /// Formats IsLocal, IsPasswordProtected, HostName, MapName, Address and Port with labels
        /// from StringTable; GameVersion, Description and Region are left out.
        /// </summary>
        [Localizable(false)]
        public override string ToString()
        {
            return (StringTable.ckg(-916698859) + this.IsLocal + StringTable.ckg(-916698843) + this.IsPasswordProtected + StringTable.ckg(-916698827) + this.HostName + StringTable.ckg(-916698802) + this.MapName + StringTable.ckg(-916698787) + this.Address + StringTable.ckg(-916698767) + this.Port);
        }
    }
}
