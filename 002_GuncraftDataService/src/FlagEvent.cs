/*
 * The event byte of a FlagMessage: FlagCarrier writes 0 when the flag is taken, 1 when it is
 * captured and 2 when it is returned home; Dropped follows.
 */
internal enum FlagEvent : byte
{
    Taken = 0,
    Captured = 1,
    Returned = 2,
    Dropped = 3
}
