/*
 * Signed block coordinate of a voxel map file, with value equality for use as a dictionary key.
 */
struct BlockPosition
{
    internal readonly int X;
    internal readonly int Y;
    internal readonly int Z;

    internal static readonly BlockPosition Zero = new BlockPosition(0, 0, 0);

    internal BlockPosition(int x, int y, int z)
    {
        this.X = x;
        this.Y = y;
        this.Z = z;
    }

    public override bool Equals(object obj)
    {
        return obj is BlockPosition && this.X == ((BlockPosition)obj).X && this.Y == ((BlockPosition)obj).Y && this.Z == ((BlockPosition)obj).Z;
    }

    public override int GetHashCode()
    {
        return (this.X * 73856093) ^ (this.Y * 19349663) ^ (this.Z * 83492791);
    }
}
