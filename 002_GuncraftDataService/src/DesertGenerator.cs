using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.Managers.Terrain;

/// <summary>
/// Snow-block hills: a smooth base height from two broad noise octaves with six finer octaves on
/// top (the sixth random terrain; the server's Tundra_Alpine).
/// </summary>
internal sealed class DesertGenerator : TerrainGenerator4
{
	protected sealed override void GenerateBlockColumn(Chunk chunk, byte x, byte z, uint worldX, uint worldZ)
	{
		float baseHeight = GetBaseHeight(worldX, worldZ);
		int surface = GetSurfaceHeight(worldX, worldZ, baseHeight);
		for (int y = Chunk.MaxLocal.Y; y >= 0; y--)
		{
			BlockType type = y > surface ? BlockType.XYZ_None : BlockType.XYZ_SnowBlock;
			chunk.SetBlockNow(x, (byte)y, z, new BlockState(type));
		}
	}

	private static int GetSurfaceHeight(uint worldX, uint worldZ, float baseHeight)
	{
		float height = PerlinSimplexNoise.noise((worldX + 50) * 0.0002f, worldZ * 0.0002f) * 0.05f;
		height += PerlinSimplexNoise.noise((worldX + 50) * 0.0005f, worldZ * 0.0005f) * 0.135f;
		height += PerlinSimplexNoise.noise((worldX + 50) * 0.0025f, worldZ * 0.0025f) * 0.15f;
		height += PerlinSimplexNoise.noise((worldX + 50) * 0.0125f, worldZ * 0.0125f) * 0.05f;
		height += PerlinSimplexNoise.noise((worldX + 50) * 0.025f, worldZ * 0.025f) * 0.015f;
		height += PerlinSimplexNoise.noise((worldX + 50) * 0.0125f, worldZ * 0.0125f) * 0.04f;
		return (int)(height * (Chunk.ChunkSize.Y / 2f)) + (int)baseHeight;
	}

	private static float GetBaseHeight(uint worldX, uint worldZ)
	{
		float height = PerlinSimplexNoise.noise(worldX * 0.0001f, worldZ * 0.0001f) * 0.5f;
		height += PerlinSimplexNoise.noise(worldX * 0.0005f, worldZ * 0.0005f) * 0.35f;
		return height * 18 + 6;
	}
}
