using System.Security.Cryptography;

/// <summary>
/// Computes CRC32 data checksum of a data stream.
/// The actual CRC32 algorithm is described in RFC 1952 (GZIP file format specification version 4.3).
/// </summary>
internal sealed partial class Crc32Calculator
{
	/// <summary>
	/// Initialize a new instance of the <see cref="Crc32Calculator" /> class.
	/// </summary>
	internal Crc32Calculator()
	{
		Reset();
	}

	static readonly uint[] CrcTable;

	static Crc32Calculator()
	{
		CrcTable = new uint[256];
		for (uint i = 0; i < 256; i++)
		{
			uint x = i;
			for (int j = 0; j < 8; j++)
			{
				if ((x & 1) != 0)
					x = 0xedb88320 ^ (x >> 1);
				else
					x >>= 1;
			}
			CrcTable[i] = x;
		}
	}

	private uint crc;
	private bool stateFlag;
	private bool modeFlag;

	/// <summary>
	/// Starts a new checksum.
	/// </summary>
	internal void Reset()
	{
		crc = 0xffffffff;
	}

	/// <summary>
	/// Adds count bytes of buffer, from offset on, to the checksum.
	/// </summary>
	internal void ih(byte[] buffer, int offset, int count)
	{
		for (int i = offset; i < offset + count; i++)
			crc = CrcTable[(crc ^ buffer[i]) & 0xff] ^ (crc >> 8);
	}

	/// <summary>
	/// The checksum of all bytes added since the last Reset.
	/// </summary>
	internal uint GetChecksum()
	{
		return crc ^ 0xffffffff;
	}
}
