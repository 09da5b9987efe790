/*
 * Reads a gzip-compressed block map into a dictionary keyed by position, tracking bounds, a block
 * count and a summed cost, then derives size, base center and final cost. The stream starts with a
 * UInt32 format number. From format 2 a name string follows, and from format 3 each block has a
 * metadata byte after its type byte. Load reads everything once per instance; ReadHeader reads
 * only the name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WeldaVo.Guncraft.model;
using Ionic.Zlib;

/// <summary>
/// A block map read from a compressed file.
/// </summary>
internal sealed class VoxelMap : FileEntry
{
	internal double Scale;
	private int minX;
	private int maxX;
	private int minY;
	private int maxY;
	private int minZ;
	private int maxZ;
	private bool loaded;
	private uint height;
	private uint cost;
	private int blockCount;
	private uint sizeX;
	private uint sizeZ;
	private uint sizeY;
	private BlockPosition center;
	internal readonly Dictionary<BlockPosition, BlockEntry> Blocks;

	public VoxelMap()
	{
		this.Blocks = new Dictionary<BlockPosition, BlockEntry>();
	}

	internal uint GetHeight()
	{
		return height;
	}

	private void SetHeight(uint value)
	{
		height = value;
	}

	internal uint GetCost()
	{
		return cost;
	}

	private void SetCost(uint value)
	{
		this.cost = value;
	}

	internal int GetBlockCount()
	{
		return blockCount;
	}

	private void SetBlockCount(int value)
	{
		blockCount = value;
	}

	internal uint GetSizeX()
	{
		return sizeX;
	}

	private void SetSizeX(uint value)
	{
		sizeX = value;
	}

	internal uint GetSizeZ()
	{
		return sizeZ;
	}

	private void SetSizeZ(uint value)
	{
		sizeZ = value;
	}

	internal uint GetSizeY()
	{
		return sizeY;
	}

	private void SetSizeY(uint value)
	{
		sizeY = value;
	}

	internal BlockPosition GetCenter()
	{
		return center;
	}

	private void SetCenter(BlockPosition value)
	{
		center = value;
	}

	/// <summary>
	/// Reads all blocks of the map and computes its bounds.
	/// </summary>
	internal override void Load()
	{
		if (!loaded)
		{
			Name = System.IO.Path.GetFileNameWithoutExtension(Path);
			SetHeight(0U);
			SetCenter(BlockPosition.Zero);
			// Min starts at int.MaxValue and max at int.MinValue, so the first block sets both.
			minX = minY = minZ = int.MaxValue;
			maxX = maxY = maxZ = int.MinValue;
			using (FileStream fileStream = File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress, CompressionLevel.Default, false))
				{
					BinaryReader binaryReader = new BinaryReader(gzipStream);
					uint num = binaryReader.ReadUInt32();
					if (num >= 2U)
						Name = binaryReader.ReadString();
					else
						Name = System.IO.Path.GetFileNameWithoutExtension(Path);
					// Each record is three Int32 coordinates and a type byte. Reading stops at
					// EndOfStreamException, so a record cut short is dropped while earlier ones
					// stay.
					while (true)
					{
						try
						{
							BlockPosition position = new BlockPosition(binaryReader.ReadInt32(), binaryReader.ReadInt32(), binaryReader.ReadInt32());
							// Keeps the largest Y seen, compared as unsigned.
							SetHeight(Math.Max((uint)position.Y, GetHeight()));
							minX = Math.Min(position.X, minX);
							minY = Math.Min(position.Y, minY);
							minZ = Math.Min(position.Z, minZ);
							maxX = Math.Max(position.X, maxX);
							maxY = Math.Max(position.Y, maxY);
							maxZ = Math.Max(position.Z, maxZ);
							byte num1 = binaryReader.ReadByte();
							byte num2 = (byte)0;
							if (num >= 3U)
								num2 = binaryReader.ReadByte();
							SetCost(GetCost() + BlockTable.Entries[(int)num1].Cost);
							SetBlockCount(GetBlockCount() + 1);
							// A repeated position makes Add throw, which the catch does not
							// handle, so Load fails and loaded stays false.
							Blocks.Add(position, new BlockEntry(){ Type = (BlockType)num1, Metadata = num2 });
						}
						catch (EndOfStreamException)
						{
							break;
						}
					}
					binaryReader.Close();
					gzipStream.Close();
				}
				fileStream.Close();
				// With no blocks the bounds would stay at the extremes. Zeroing them gives sizes
				// of 1 and a center at the origin.
				if (Blocks.Count == 0)
					minX = minY = minZ = maxX = maxY = maxZ = 0;
				// Bounds are inclusive: X from -2 to 5 gives a size of 8.
				SetSizeX((uint)(maxX - minX + 1));
				SetSizeY((uint)(maxY - minY + 1));
				SetSizeZ((uint)(maxZ - minZ + 1));
				// The center is the X and Z midpoint, truncated by integer division, at the lowest
				// Y. X from -2 to 5 gives 1.
				SetCenter(new BlockPosition((maxX + minX) / 2, minY, (maxZ + minZ) / 2));
				// Final cost is a quarter of the summed block costs, at least 1: a sum of 10 gives
				// 2, and a sum of 3 gives 1.
				SetCost((uint)Math.Max(1, (int)((float)GetCost() * 0.25f)));
			}
			loaded = true;
		}
	}

	/// <summary>
	/// Reads only the name of the map.
	/// </summary>
	internal override void ReadHeader()
	{
		using (FileStream fileStream = File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
		{
			using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress, CompressionLevel.Default, false))
			{
				BinaryReader binaryReader = new BinaryReader(gzipStream);
				int num = binaryReader.ReadInt32();
				if (num >= 2)
					Name = binaryReader.ReadString();
				else
					Name = System.IO.Path.GetFileNameWithoutExtension(Path);
				gzipStream.CopyTo(Stream.Null); // DotNetZip checks the trailer's CRC on close: read to the end first.
				binaryReader.Close();
				gzipStream.Close();
			}
		}
	}

	/// <summary>
	/// Type is the raw type byte. Metadata is 0 for formats below 3.
	/// </summary>
	internal struct BlockEntry
	{
		internal BlockType Type;
		internal byte Metadata;
	}
}
