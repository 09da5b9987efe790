/*
 * Whether the in-process host's game is in the foreground (Active) or suspended (Inactive);
 * GameHost2.UpdateNetState sets it each loop. Not sent on the wire.
 */
internal enum NetState
{
    Active,
    Inactive
}
