using WeldaVo.Guncraft.model;

/// <summary>
/// Fills every chunk with the same flat layers: lava at the bottom, then rock, sand and dirt of
/// the given thicknesses, one layer of grass and air above (the server's CleanAndFlat).
/// </summary>
internal sealed class FlatGenerator : GeneratorBase
{
	private readonly int lavaTop;
	private readonly int rockTop;
	private readonly int sandTop;
	private readonly int dirtTop;
	private readonly int grassTop;

	internal FlatGenerator(int lavaDepth, int rockDepth, int sandDepth, int dirtDepth)
	{
		lavaTop = lavaDepth;
		rockTop = rockDepth + lavaTop;
		sandTop = sandDepth + rockTop;
		dirtTop = dirtDepth + sandTop;
		grassTop = dirtTop + 1;
	}

	public void Generate(Chunk chunk)
	{
		for (byte y = 0; y < Chunk.ChunkSize.Y; y++)
		{
			for (byte x = 0; x < Chunk.ChunkSize.X; x++)
			{
				for (byte z = 0; z < Chunk.ChunkSize.Z; z++)
				{
					BlockType type;
					if (y < lavaTop)
						type = BlockType.XYZ_Lava;
					else if (y < rockTop)
						type = BlockType.XYZ_Rock;
					else if (y < sandTop)
						type = BlockType.XYZ_Sand;
					else if (y < dirtTop)
						type = BlockType.XYZ_Dirt;
					else if (y < grassTop)
						type = BlockType.XYZ_Grass;
					else
						type = BlockType.XYZ_None;
					chunk.SetBlockNow(x, y, z, new BlockState(type));
				}
			}
		}
	}
}
