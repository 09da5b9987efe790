/*
 * Computes a standard reflected CRC-32 checksum step by step. A shared 256-entry lookup table is
 * built once, and Update folds byte ranges into a running register. GetHash or GetHashBytes then
 * marks the instance finalized and returns the complemented register. After finalizing, Update
 * throws until Reset restores the all-ones register and clears both flags. The Compute methods
 * read the result without finalizing it, and they throw unless data was added and the instance is
 * already finalized.
 */
using System;

internal sealed class Crc32
{
    private static readonly uint[] table;
    private uint crc = uint.MaxValue;
    private bool hasData;
    private bool isFinalized;

    static Crc32()
    {
        // Each entry is the register value after one byte value is shifted through eight rounds of
        // the reflected polynomial, so Update can process a whole byte with one lookup.
        table = new uint[256];
        for (uint i = 0u; i < 256u; i++)
        {
            uint value = i;
            for (int bit = 0; bit < 8; bit++)
            {
                if ((value & 1u) != 0u)
                {
                    value = 0xEDB88320u ^ (value >> 1);
                }
                else
                {
                    value >>= 1;
                }
            }
            table[i] = value;
        }
    }

    internal void Reset()
    {
        Initialize();
    }

    private void Initialize()
    {
        this.crc = uint.MaxValue;
        this.hasData = false;
        this.isFinalized = false;
    }

    internal void Update(byte[] buffer, int offset, int count)
    {
        if (buffer == null)
        {
            // A null buffer is rejected before anything else is checked or changed.
            throw new ArgumentNullException(ResourceStrings.ResolveString(474072937));
        }
        if (this.isFinalized)
        {
            throw new Exception(ResourceStrings.ResolveString(474072956));
        }
        // hasData is set before the loop, so a call with count 0 still counts as data for the
        // Compute methods.
        this.hasData = true;
        for (int i = offset; i < offset + count; i++)
        {
            // The low byte of the register XOR the input byte picks the table entry, and the
            // register shifted right one byte is combined with it. Offset and count must lie
            // inside the buffer, or the array access throws.
            byte index = (byte)(this.crc ^ buffer[i]);
            this.crc = table[index] ^ ((this.crc >> 8) & 0x00FFFFFFu);
        }
    }

    internal byte[] GetHashBytes()
    {
        this.isFinalized = true;
        return ComputeHashBytes();
    }

    internal uint GetHash()
    {
        this.isFinalized = true;
        return ComputeHash();
    }

    internal byte[] ComputeHashBytes()
    {
        if (!this.hasData)
        {
            throw new NullReferenceException();
        }
        if (!this.isFinalized)
        {
            throw new Exception(ResourceStrings.ResolveString(474072877));
        }
        // The complemented register is returned big-endian: on little-endian hosts the bytes are
        // reversed, so a CRC of 0x12345678 comes out as bytes 12 34 56 78.
        byte[] bytes = BitConverter.GetBytes(~this.crc);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(bytes);
        }
        return bytes;
    }

    internal uint ComputeHash()
    {
        if (!this.hasData)
        {
            throw new NullReferenceException();
        }
        if (!this.isFinalized)
        {
            throw new Exception(ResourceStrings.ResolveString(474072877));
        }
        return ~this.crc;
    }

    internal int HashSizeBits()
    {
        return 32;
    }
}
