using System.Net;

// One server of the master server's list (LobbyScreen), shown as a DetailEntry row.
internal sealed class QueuedEvent {
    internal string Name;
    internal IPEndPoint[] EndPoints;
    internal bool IsEnabled;
    internal float Latency;
    internal bool IsPinged;
    internal int Capacity;
    internal int Count;
    internal string Detail;
    internal GameMode Category;
    internal string Version;
    internal long SessionTick;
    internal bool IsLocked;
}
