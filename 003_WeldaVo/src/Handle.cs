/*
 * Pairs a player id with a group byte; the single-argument constructor leaves the group at
 * Byte.MaxValue.
 */
using System;

sealed class Handle
{
    public readonly uint Id;
    public WeldaVo.Guncraft.DataRequestStatus Owner;
    public UInt64 Token;
    public readonly byte Group = Byte.MaxValue;

    public Handle(byte type, uint player)
    {
        this.Group = type;
        this.Id = player;
    }

    public Handle(uint player)
    {
        this.Id = player;
    }
}
