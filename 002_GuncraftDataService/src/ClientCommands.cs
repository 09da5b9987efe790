namespace Common
{
    // Chat slash commands a client sends to the host after message 51 (ChatConsole).
    internal enum ClientCommands : byte
    {
        Null,
        F,
        Mute,
        UnMute,
        Global,
        Me,
        Broadcast,
        Tell,
        Reply,
        Kick
    }
}
