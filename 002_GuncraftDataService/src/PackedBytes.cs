/// <summary>
/// Holds five writable bytes, set by the constructor in argument order; nothing here packs or
/// unpacks them.
/// </summary>
internal struct PackedBytes
{
    internal byte Component1;
    internal byte Component2;
    internal byte Component3;
    internal byte Component4;
    internal byte Component5;

    internal PackedBytes(byte first, byte second, byte third, byte fourth, byte fifth)
    {
        this.Component1 = first;
        this.Component2 = second;
        this.Component3 = third;
        this.Component4 = fourth;
        this.Component5 = fifth;
    }
}
