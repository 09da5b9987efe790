/*
 * Rents a record list from a pool shared by all buffers when constructed, and returns it on
 * Dispose, or from the finalizer if Dispose never ran.
 */
using System;
using System.Collections.Generic;

internal sealed class ChunkBuffer : IDisposable
{
    internal ChunkBuffer(short major, short minor)
    {
        this.Major = major;
        this.Minor = minor;
        this.Items = Pool.Rent();
        this.Position = 0;
    }

    ~ChunkBuffer()
    {
        this.Dispose();
    }

    private static readonly ListPool<List<ByteQuintet>> Pool = new ListPool<List<ByteQuintet>>(10);
    internal short Major;
    internal short Minor;
    internal int Position;
    internal List<ByteQuintet> Items;

    public void Dispose()
    {
        Pool.Return(this.Items);
        this.Items = null;
        // Stops the finalizer from running Dispose after an explicit call, so it doesn't hand the
        // list back a second time.
        GC.SuppressFinalize(this);
    }
}
