/*
 * Appends values into a fixed-size byte array from front to back, writing ints and floats as four
 * big-endian bytes and byte arrays as they are. The scalar Pack overloads store the value into the
 * overlapping fields of ByteConverter, and PackBytePtr copies its four bytes out in order. Length
 * reports bytes written and Clear rewinds the write position. A write that would not fit throws
 * ArgumentException before touching the array.
 */
using System;
using System.Runtime.InteropServices;

namespace WeldaVo.Framework.Collections
{
	using Guncraft = WeldaVo.Guncraft;

	class ByteBuffer
	{
		internal readonly byte[] Buffer;
		/// <summary>
		/// Next write index and also the count of bytes written.
		/// </summary>
		private int _nextEmpty = 0;

		internal ByteBuffer(int size)
		{
			Buffer = new byte[size];
		}

        internal void Clear()
        {
            // Only rewinds; earlier bytes stay in Buffer until overwritten.
            _nextEmpty = 0;
        }


        internal Int32 Length
        {
            get
            {
                return _nextEmpty;
            }
        }
        internal void Pack(bool value)
        {
            // A bool takes four bytes as float 1.0 or 0.0, so true packs as 3F 80 00 00.
            convertor.floatValue = value ? 1 : 0;
            unsafe
            {
                PackBytePtr();
            }
        }

		internal void Pack(float value)
		{
			convertor.floatValue = value;
			unsafe
			{
			  PackBytePtr();
			}
		}

	  internal void Pack(int value)
	  {
		// For example 258 packs as 00 00 01 02.
		convertor.intValue = value;
		unsafe {
		  PackBytePtr();
		}
	  }

	  private unsafe void PackBytePtr()
	  {
		if (_nextEmpty + 4 <= Buffer.Length)
		{
		  fixed (byte* start = convertor.byteArray)
		  {
			// Is the platform little-endian (big-endian is what we would see in the file -- the high
			// bits first)? If so, reverse the order, which will let us push this data into the stream
			// using a single assignment each.
			if (BitConverter.IsLittleEndian)
			{
			  // Offset 3 holds the most significant byte on a little-endian machine, so reading
			  // backwards yields big-endian order.
			  Buffer[_nextEmpty++] = *(start + 3);
			  Buffer[_nextEmpty++] = *(start + 2);
			  Buffer[_nextEmpty++] = *(start + 1);
			  Buffer[_nextEmpty++] = *start;
			}
			else
			{
			  Buffer[_nextEmpty++] = *start;
			  Buffer[_nextEmpty++] = *(start + 1);
			  Buffer[_nextEmpty++] = *(start + 2);
			  Buffer[_nextEmpty++] = *(start + 3);
			}
		  }
		}
		else
		{
		  throw new ArgumentException("Too many bytes to fit in buffer");
		}
	  }

	  internal void Pack(byte[] values)
	  {
		if (_nextEmpty + values.Length <= Buffer.Length)
		{
		  System.Array.Copy(values, 0, Buffer, _nextEmpty, values.Length);
		  _nextEmpty += values.Length;
		}
		else
		{
		  throw new ArgumentException("Too many bytes to fit in buffer");
		}
	  }

	  // The LayoutKind specification says to position the fields based on what we declare them to be. And
	  // then, the FieldOffset tells us where they're actually stored.
	  [StructLayout(LayoutKind.Explicit)]
	  private unsafe struct ByteConverter
	  {
		// Position the byteArray at the 0-offset. This allows us to simply add the intValue right
		// on, without needing the BitConverter nonsense.
		[FieldOffset(0)] internal fixed byte byteArray[4];
		// OK, this little hack allows us to convert the int32 value to an array of bytes, and to
		// read the bytes as if they were an array. It's only 4 bytes, so don't worry about it. The
		// inverse of this will convert a byte array to an int32, using this small subvertion. Cool
		// huh?
		[FieldOffset(0)] internal int intValue;
		// Now it gets worse. We're doing the same trick, only here we're not converting to
		// 4 bytes, but using the 4 bytes that make up a floating point value, and converting that
		// to an array of bytes to inject into the stream.
		[FieldOffset(0)] internal float floatValue;
	  }
	  /// <summary>
	  /// Shared scratch space: each scalar Pack writes it and PackBytePtr reads it straight after.
	  /// </summary>
	  private ByteConverter convertor;
	}
}
