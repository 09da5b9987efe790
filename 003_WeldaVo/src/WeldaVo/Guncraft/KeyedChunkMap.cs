/*
 * Stores values in a dictionary under one 64-bit key built from two 32-bit coordinates, with x in
 * the low half and z in the high half. For example, (3, 2) becomes 2 * 4294967296 + 3 =
 * 8589934595.
 */
namespace WeldaVo.Guncraft
{
    using System.Collections.Generic;
    using System.Reflection;

    [DefaultMember("Item")]
    internal class KeyedChunkMap<TValue> : Dictionary<ulong, TValue>
    {
        internal ulong ComputeKey(uint x, uint z)
        {
            return (x + (z * ((ulong) 0x100000000L)));
        }

        /// <summary>
        /// Returns default(TValue), which is null for reference types, when no entry exists.
        /// </summary>
        internal virtual TValue GetChunk(uint x, uint z)
        {
            TValue value;
            // Builds the key inline with the same formula as ComputeKey; the two must stay
            // identical.
            base.TryGetValue(x + (z * 0x100000000UL), out value);
            return value;
        }

        internal virtual void SetChunk(uint x, uint z, TValue value)
        {
            base[x + (z * 0x100000000UL)] = value;
        }

        internal virtual void RemoveChunkAt(uint x, uint z)
        {
            base.Remove(this.ComputeKey(x, z));
        }
    }
}
