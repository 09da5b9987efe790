/*
 * Serializes bools, floats and ints as four big-endian bytes, and raw byte arrays, into a
 * fixed-size array owned by the writer. All writes share one cursor that advances by the bytes
 * written, and Reset moves it back to zero so the array can be reused. Typed values go through one
 * overlapping union, so an int or float can be read as its raw bytes without a conversion call. A
 * write that would run past the end of the array throws an ArgumentException before any byte is
 * copied, and the cursor does not move.
 */
using System;
using System.Runtime.InteropServices;

internal sealed class BufferWriter
{
    internal readonly byte[] Buffer;
    private int position;
    private ValueUnion value;

    internal BufferWriter(int size)
    {
        Buffer = new byte[size];
    }

    internal void Reset()
    {
        position = 0;
    }

    internal int GetPosition()
    {
        return position;
    }

    internal void WriteBool(bool flag)
    {
        // A bool is stored as the float 1.0 or 0.0, not as an int 1 or 0, so a reader must decode
        // it as a float.
        value.FloatValue = flag ? 1 : 0;
        WriteValue();
    }

    internal void WriteFloat(float number)
    {
        value.FloatValue = number;
        WriteValue();
    }

    internal void WriteInt(int number)
    {
        value.IntValue = number;
        WriteValue();
    }

    private unsafe void WriteValue()
    {
        // The bounds check runs before anything is copied: with a 16-byte buffer and the cursor at
        // 13, 13 + 4 > 16 throws and nothing is written.
        if (position + 4 <= Buffer.Length)
        {
            fixed (byte* bytes = value.Bytes)
            {
                // On little-endian hosts the union's bytes are reversed so the output is always
                // big-endian, e.g. int 1 is written as 00 00 00 01 on any host.
                if (BitConverter.IsLittleEndian)
                {
                    Buffer[position++] = bytes[3];
                    Buffer[position++] = bytes[2];
                    Buffer[position++] = bytes[1];
                    Buffer[position++] = bytes[0];
                }
                else
                {
                    Buffer[position++] = bytes[0];
                    Buffer[position++] = bytes[1];
                    Buffer[position++] = bytes[2];
                    Buffer[position++] = bytes[3];
                }
            }
            return;
        }
        throw new ArgumentException(ResourceStrings.ResolveString(474072899));
    }

    internal void WriteBytes(byte[] data)
    {
        // An empty array passes this check and writes nothing.
        if (position + data.Length <= Buffer.Length)
        {
            Array.Copy(data, 0, Buffer, position, data.Length);
            position += data.Length;
            return;
        }
        throw new ArgumentException(ResourceStrings.ResolveString(474072899));
    }

    /// <summary>
    /// Explicit layout puts all three fields at offset 0, so setting IntValue or FloatValue fills
    /// Bytes with that value's in-memory representation.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    private unsafe struct ValueUnion
    {
        [FieldOffset(0)]
        internal fixed byte Bytes[4];
        [FieldOffset(0)]
        internal int IntValue;
        [FieldOffset(0)]
        internal float FloatValue;
    }
}
