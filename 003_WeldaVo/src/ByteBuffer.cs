using System.Runtime.InteropServices;

/// <summary>
/// Native-endian typesafe byte buffer.
/// </summary>
internal sealed class ByteBuffer
{
	internal readonly byte[] Data;
	private int offset;
	private ValueUnion valueUnion;

	/// <summary>
	/// Create a new native buffer of a given size
	/// </summary>
	/// <param name="size"></param>
	internal ByteBuffer(int size)
	{
		Data = new byte[size];
	}

	[StructLayout(LayoutKind.Explicit)]
	private unsafe struct ValueUnion
	{
		[FieldOffset(0)]
		internal fixed byte Raw[4];

		[FieldOffset(0)]
		internal int AsInt;

		[FieldOffset(0)]
		internal float AsFloat;
	}
}
