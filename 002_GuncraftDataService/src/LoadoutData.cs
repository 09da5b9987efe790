/// <summary>A player's race team / role, sent as a byte with the team choice: an ordinary player, a racer, or a spectator.</summary>
internal enum LoadoutData : byte
{
    None,
    Racing,
    Spectator,
    Default = None, XYZ_None = None, XYZ_Default = None, XYZ_NO_SPECIAL_PERMISSIONS = None,
    XYZ_AdminSpectator = Spectator
}
