/// <summary>Where a player's grappling hook is: not out, flying out, pulling the player to its anchor, or coming back (server: HookShotState).</summary>
internal enum PlayerModel : byte
{
    XYZ_None,
    XYZ_Shooting,
    XYZ_Retracting,
    XYZ_Returning,
    None = XYZ_None,
    Retracting = XYZ_Retracting
}
