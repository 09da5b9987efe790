using System.Net;

// How a game session is reached or hosted: created by the network menus, held by GameSession2.Config and GameHost2.Access.
internal struct GameOptions {
    internal bool IsHost;
    internal bool IsLocal;
    internal bool IsDedicated;
    internal string ServerName;
    internal string ServerKey;
    internal IPAddress Address;
    internal int Port;
    internal string Password;
    internal string ClientId;
    internal string Version;
}
