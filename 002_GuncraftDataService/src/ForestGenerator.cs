using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.Managers.Terrain;

/// <summary>
/// Valleys and carved hills: grass over dirt between a low and a high noise height, lava at the
/// bottom, water and sand in the low ground, then trees and red flowers on the grass (the second
/// random terrain; the server's DualLayerTerrainWithMediumValleysForRivers).
/// </summary>
internal sealed class ForestGenerator : TerrainGenerator4
{
	private const int WaterLevel = 14;
	private const int MinimumGroundHeight = 6;
	private const int MaximumGroundDepth = 12;
	private const int LavaLevel = 2;

	private float lowerGroundHeight;
	private int upperGroundHeight;

	public override void Generate(Chunk chunk)
	{
		base.Generate(chunk);
		AddWaterAndSand(chunk);
		AddTreesAndFlowers(chunk);
	}

	protected sealed override void GenerateBlockColumn(Chunk chunk, byte x, byte z, uint worldX, uint worldZ)
	{
		bool first = true;
		lowerGroundHeight = GetLowerGroundHeight(worldX, worldZ);
		upperGroundHeight = GetUpperGroundHeight(worldX, worldZ, lowerGroundHeight);
		for (int y = Chunk.MaxLocal.Y; y >= 0; y--)
		{
			BlockType type;
			if (y > upperGroundHeight)
			{
				type = BlockType.XYZ_None;
			}
			else if (y >= lowerGroundHeight)
			{
				float value = PerlinSimplexNoise.noise(worldX * 0.01f, worldZ * 0.01f, y * 0.01f) * (0.015f * y) + 0.1f;
				value += PerlinSimplexNoise.noise(worldX * 0.01f, worldZ * 0.01f, y * 0.1f) * 0.06f + 0.1f;
				value += PerlinSimplexNoise.noise(worldX * 0.2f, worldZ * 0.2f, y * 0.2f) * 0.03f + 0.01f;
				if (value > 0.2f)
				{
					type = BlockType.XYZ_None;
				}
				else if (first)
				{
					type = BlockType.XYZ_Grass;
					first = false;
				}
				else
				{
					type = BlockType.XYZ_Dirt;
				}
			}
			else if (y <= LavaLevel)
			{
				type = BlockType.XYZ_Lava;
				first = false;
			}
			else if (first)
			{
				type = BlockType.XYZ_Grass;
				first = false;
			}
			else
			{
				type = BlockType.XYZ_Dirt;
			}
			if (type == BlockType.XYZ_None && y < lowerGroundHeight)
			{
				type = BlockType.XYZ_Dirt;
				first = false;
			}
			chunk.SetBlockNow(x, (byte)y, z, new BlockState(type));
		}
	}

	private void AddWaterAndSand(Chunk chunk)
	{
		for (byte x = 0; x < Chunk.ChunkSize.X; x++)
		{
			for (byte z = 0; z < Chunk.ChunkSize.Z; z++)
			{
				int column = x * Chunk.XStride + z * Chunk.ChunkSize.Y;
				for (byte y = WaterLevel; y >= MinimumGroundHeight; y--)
				{
					if (chunk.Blocks[column + y].Type == BlockType.XYZ_None)
					{
						chunk.SetBlockNow(x, y, z, new BlockState(BlockType.XYZ_Water));
					}
				}
				for (byte y = 16; y >= MinimumGroundHeight; y--)
				{
					BlockType type = chunk.Blocks[column + y].Type;
					if (type == BlockType.XYZ_Dirt || type == BlockType.XYZ_Grass || type == BlockType.XYZ_Lava)
					{
						chunk.SetBlockNow(x, y, z, new BlockState(BlockType.XYZ_Sand));
					}
				}
			}
		}
	}

	private void AddTreesAndFlowers(Chunk chunk)
	{
		for (byte x = 0; x < Chunk.ChunkSize.X; x++)
		{
			for (byte z = 0; z < Chunk.ChunkSize.Z; z++)
			{
				int column = x * Chunk.XStride + z * Chunk.ChunkSize.Y;
				for (int y = Chunk.MaxLocal.Y - 1; y > WaterLevel; y--)
				{
					if (chunk.Blocks[column + y].Type == BlockType.XYZ_Grass)
					{
						if (Random.Next(700) == 1)
						{
							GrowTree(chunk, x, (byte)(y + 1), z);
						}
						else if (Random.Next(50) == 1)
						{
							chunk.SetBlockNow(x, (byte)(y + 1), z, new BlockState(BlockType.XYZ_RedFlower));
						}
					}
				}
			}
		}
	}

	private static int GetUpperGroundHeight(uint worldX, uint worldZ, float lowerHeight)
	{
		float value = PerlinSimplexNoise.noise((worldX + 100) * 0.001f, worldZ * 0.001f) * 0.5f;
		value += PerlinSimplexNoise.noise((worldX + 100) * 0.002f, worldZ * 0.002f) * 0.25f;
		value += PerlinSimplexNoise.noise((worldX + 100) * 0.01f, worldZ * 0.01f) * 0.25f;
		return (int)(value * (Chunk.ChunkSize.Y * 0.25f)) + (int)lowerHeight;
	}

	private static float GetLowerGroundHeight(uint worldX, uint worldZ)
	{
		float value = PerlinSimplexNoise.noise(worldX * 0.0001f, worldZ * 0.0001f) * 0.5f;
		value += PerlinSimplexNoise.noise(worldX * 0.0005f, worldZ * 0.0005f) * 0.35f;
		value += PerlinSimplexNoise.noise(worldX * 0.02f, worldZ * 0.02f) * 0.15f;
		return value * MaximumGroundDepth + MinimumGroundHeight;
	}
}
