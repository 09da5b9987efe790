/*
 * Stores values in a sparse two-dimensional grid by packing each x, y pair into one 64-bit
 * dictionary key; a cell that was never set reads back as the default of T0.
 */
using System.Collections.Generic;

internal class CellGrid<T0> : Dictionary<ulong, T0>
{
    internal ulong PackKey(uint x, uint y)
    {
        // x fills the low 32 bits and y the high 32 bits, so no two pairs share a key; for x = 3,
        // y = 2 the key is 2 × 4294967296 + 3 = 8589934595.
        return (ulong)x + y * 4294967296ul;
    }

    internal virtual T0 GetCell(uint x, uint y)
    {
        T0 value;
        base.TryGetValue(PackKey(x, y), out value);
        return value;
    }

    internal virtual void SetCell(uint x, uint y, T0 value)
    {
        base[PackKey(x, y)] = value;
    }

    internal virtual void RemoveCell(uint x, uint y)
    {
        Remove(PackKey(x, y));
    }
}
