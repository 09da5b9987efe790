/// <summary>
/// Pairs a fixed id with a fixed tag, 255 unless given, plus writable Link and Stamp.
/// </summary>
internal sealed class IdentifiedRecord
{
    internal readonly uint Id;
    internal JoinState Link;
    internal ulong Stamp;
    internal readonly byte Tag = 255;

    internal IdentifiedRecord(byte tag, uint id)
    {
        this.Tag = tag;
        this.Id = id;
    }

    internal IdentifiedRecord(uint id)
    {
        this.Id = id;
    }
}
