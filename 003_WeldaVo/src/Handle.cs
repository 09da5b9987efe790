using System;

sealed class Handle
{
    public readonly uint Id;
    public Node Owner;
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
