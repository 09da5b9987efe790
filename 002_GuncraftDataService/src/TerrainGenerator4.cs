/*
 * Fills chunks with heightmap terrain made from layered simplex noise and can grow trees into
 * them, using a per-instance Random seeded from WorldManager.Seed for tree shapes. Generate walks
 * every column, offsets its world coordinates by the seed, has GenerateBlockColumn write each cell
 * from top to bottom, and then marks the chunk Done.
 */
using System;

using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.Managers.Terrain;

internal class TerrainGenerator4 : GeneratorBase
{
	protected System.Random Random = new System.Random(WorldManager.Seed);

	public TerrainGenerator4()
	{
	}

	public virtual void Generate(Chunk chunk)
	{
		for (byte b = 0; b < Chunk.ChunkSize.X; b++)
		{
			// Casting to ushort keeps the seed's low 16 bits: with a Seed of 70000, X gains 4464
			// and Z gains 61071, the low bits of 4294967295 minus the seed.
			uint num = chunk.Origin.X + b + (ushort)WorldManager.Seed;
			for (byte b2 = 0; b2 < Chunk.ChunkSize.Z; b2++)
			{
				uint num2 = chunk.Origin.Z + b2 + (ushort)(4294967295L - WorldManager.Seed);
				this.GenerateBlockColumn(chunk, b, b2, num, num2);
			}
		}
		chunk.State = ChunkState.Done;
	}

	protected virtual void GenerateBlockColumn(Chunk chunk, byte x, byte z, uint deltaX, uint deltaZ)
	{
		// Five octaves are summed into the height, with amplitudes 0.5, 0.25, 0.12 and 0.12, and
		// the finest octave is scaled by the fourth octave's value, so detail grows where that
		// octave is high.
		float num = PerlinSimplexNoise.noise((float)deltaX * 0.0001f, (float)deltaZ * 0.0001f) * 0.5f;
		float num2 = PerlinSimplexNoise.noise((float)deltaX * 0.0005f, (float)deltaZ * 0.0005f) * 0.25f;
		float num3 = PerlinSimplexNoise.noise((float)deltaX * 0.005f, (float)deltaZ * 0.005f) * 0.12f;
		float num4 = PerlinSimplexNoise.noise((float)deltaX * 0.01f, (float)deltaZ * 0.01f) * 0.12f;
		float num5 = PerlinSimplexNoise.noise((float)deltaX * 0.03f, (float)deltaZ * 0.03f) * num4;
		float num6 = num + num2 + num3 + num4 + num5;
		// A sum of 0 gives a height of 6: cell 6 becomes grass, cells 0 to 5 rock, and cells above
		// are written as XYZ_None, clearing anything there.
		num6 = num6 * 12f + 6f;
		bool flag = true;
		BlockType type = BlockType.XYZ_None;
		for (int num7 = (int)Chunk.MaxLocal.Y; num7 >= 0; num7--)
		{
			if ((float)num7 <= num6)
			{
				if (flag)
				{
					type = BlockType.XYZ_Grass;
					flag = false;
				}
				else
				{
					type = BlockType.XYZ_Rock;
				}
			}
			chunk.SetBlockNow(x, (byte)num7, z, new BlockState(type));
		}
	}

	internal virtual void GrowTree(Chunk chunk, byte x, byte y, byte z)
	{
		// The trunk is 4 to 6 blocks and is placed only if its top stays below MaxLocal.Y, but
		// leaves are placed either way.
		byte b = (byte)(4 + (byte)this.Random.Next(3));
		if ((int)y + (int)b < (int)Chunk.MaxLocal.Y)
		{
			for (byte b2 = y; b2 < y + b; b2 += 1)
			{
				chunk.SetBlockNow(x, b2, z, new BlockState(BlockType.XYZ_Tree));
			}
		}
		int num = 3 + this.Random.Next(2);
		// The loop bound draws Random.Next(4) again on each check, so the number of leaf tries is
		// not fixed once; each offset ranges from -(num-1) to num-1.
		for (int i = 0; i < 40 + this.Random.Next(4); i++)
		{
			int num2 = (int)x + this.Random.Next(num) - this.Random.Next(num);
			int num3 = (int)y + (int)b + this.Random.Next(num) - this.Random.Next(num);
			int num4 = (int)z + this.Random.Next(num) - this.Random.Next(num);
			// IsOutside is tested before Blocks is indexed, and leaves go only into empty cells,
			// so the trunk and terrain are kept.
			if (!chunk.IsOutside((byte)num2, (byte)num3, (byte)num4) && chunk.Blocks[num2 * Chunk.XStride + num4 * Chunk.ChunkSize.Y + num3].Type == BlockType.XYZ_None)
			{
				chunk.SetBlockNow((byte)num2, (byte)num3, (byte)num4, new BlockState(BlockType.XYZ_Leaves));
			}
		}
	}

	private void Old(Chunk chunk, byte x, byte y, byte z, int height)
	{
		for (byte b = y; b < y + height; b += 1)
		{
			chunk.SetBlockNow(x, b, z, new BlockState(BlockType.XYZ_Tree));
		}
	}

	private void OldLeaves(Chunk chunk, int treeX, int treeY, int treeZ, int radius)
	{
		// Builds seven layers starting at treeY+radius-4: with a radius of 6 and a treeY of 10,
		// layers 12 and 18 are 5 by 5 and layers 13 to 17 are 7 by 7, and cells inside the chunk
		// are overwritten whatever they hold.
		int num = treeY + radius - 4;
		int num2 = treeY + radius + 3;
		int num3 = 2;
		int num4 = num3 + 1;
		for (int i = num; i < num2; i++)
		{
			int num5;
			if (i > num && i < num2 - 1)
			{
				num5 = num4;
			}
			else
			{
				num5 = num3;
			}
			for (int j = -num5; j < num5 + 1; j++)
			{
				for (int k = -num5; k < num5 + 1; k++)
				{
					if (!chunk.IsOutside((byte)(treeX + j), (byte)i, (byte)(treeZ + k)))
					{
						chunk.SetBlockNow((byte)(treeX + j), (byte)i, (byte)(treeZ + k), new BlockState(BlockType.XYZ_Leaves));
					}
				}
			}
		}
	}
}
