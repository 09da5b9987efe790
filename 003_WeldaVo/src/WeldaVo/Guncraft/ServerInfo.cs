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
        [Localizable(false)]
        public override string ToString()
        {
            return (WeldaVo.Guncraft.StringTable.ckg(-916698859) + this.IsLocal + WeldaVo.Guncraft.StringTable.ckg(-916698843) + this.IsPasswordProtected + WeldaVo.Guncraft.StringTable.ckg(-916698827) + this.HostName + WeldaVo.Guncraft.StringTable.ckg(-916698802) + this.MapName + WeldaVo.Guncraft.StringTable.ckg(-916698787) + this.Address + WeldaVo.Guncraft.StringTable.ckg(-916698767) + this.Port);
        }
    }
}
