/*
 * Generates grass terrain for one chunk. The base class calls BuildColumn for every column.
 * BuildColumn adds a rock-level noise to a surface noise and fills every cell up to that height
 * with grass and everything above with air. MakeSand and the two noise helpers are private to this
 * class and read the chunk in the same flattened layout as the base class.
 */
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.Managers.Terrain;

internal sealed class GrassBiomeGenerator : TerrainGeneratorBase
{
    public GrassBiomeGenerator()
    {
    }

    /// <summary>
    /// Only delegates, so the base column loop and this BuildColumn produce the whole chunk.
    /// </summary>
    public override void HandleMessage(Chunk map)
    {
        base.HandleMessage(map);
    }

    protected override sealed void BuildColumn(Chunk map, byte x, byte z, uint xPos, uint zPos)
    {
        float height = GetRockHeight(map, xPos, zPos);
        int dstoneHeight = GetHeight(map, xPos, zPos, height);
        BlockType blockType;
        // There is no first-block tracking, so the entire solid part of the column is grass down
        // to y = 0.
        for (int y = Chunk.Max.Y; y >= 0; y--)
        {
            blockType = BlockType.XYZ_None;

            if (y > dstoneHeight)
            {
                blockType = BlockType.XYZ_None;
            }
            else
            {
                blockType = BlockType.XYZ_Grass;
            }
            map.SetBlock(x, (byte)y, z, new BlockState(blockType));

        }
    }

    private void MakeSand(Chunk map)
    {
        for (byte x = 0; x < Chunk.Size.X; x++)
        {
            for (byte z = 0; z < Chunk.Size.Z; z++)
            {
                int blockpos = x * Chunk.FlattenOffset + z * Chunk.Size.Y;
                byte idx;
                // Scans down from y 22 and stops at the first non-air cell. Air cells passed on
                // the way are written again with XYZ_None.
                for (idx = 22; idx >= 6; idx--)
                {
                    BlockType topBlock = BlockType.XYZ_None;

                    if ((byte)map.Blocks[blockpos + idx].BlockType != 0)
                    {
                        break;
                    }

                    map.SetBlock(x, idx, z, new BlockState(topBlock));
                }
                // Covers y 40 down to 13; any dirt or grass cell in that band is written as grass.
                for (byte y = 40; y >= 13; y--)
                {
                    if (y > 11 && map.Blocks[blockpos + y].BlockType == BlockType.XYZ_Grass)
                    {
                        map.SetBlock(x, y, z, new BlockState(BlockType.XYZ_Grass));
                    }
                    if (map.Blocks[blockpos + y].BlockType == BlockType.XYZ_Dirt || map.Blocks[blockpos + y].BlockType == BlockType.XYZ_Grass)
                    {
                        map.SetBlock(x, y, z, new BlockState(BlockType.XYZ_Grass));
                    }
                }
            }
        }
    }

    private static int GetHeight(Chunk map, uint x, uint z, float simplex)
    {
        // Six octaves sampled with x shifted by 50. Their weights sum to 0.44, and the two 0.0125
        // samples share one frequency, so together they weigh 0.09. The sum is scaled by half the
        // chunk height.
        float grass = PerlinSimplexNoise.noise((x + 50) * 0.0002f, z * 0.0002f) * 0.05f;
        grass += PerlinSimplexNoise.noise((x + 50) * 0.0005f, z * 0.0005f) * 0.135f;
        grass += PerlinSimplexNoise.noise((x + 50) * 0.0025f, z * 0.0025f) * 0.15f;
        grass += PerlinSimplexNoise.noise((x + 50) * 0.0125f, z * 0.0125f) * 0.05f;
        grass += PerlinSimplexNoise.noise((x + 50) * 0.025f, z * 0.025f) * 0.015f;
        grass += PerlinSimplexNoise.noise((x + 50) * 0.0125f, z * 0.0125f) * 0.04f;

        return (int)(grass * (Chunk.Size.Y / 2f)) + (int)simplex;
    }

    private static float GetRockHeight(Chunk map, uint x, uint z)
    {
        float noise1 = PerlinSimplexNoise.noise(x * 0.0001f, z * 0.0001f) * 0.5f;
        noise1 += PerlinSimplexNoise.noise(x * 0.0005f, z * 0.0005f) * 0.35f;
        float simplex = noise1;
        // Two octaves weighted 0.5 and 0.35 are mapped to 6 + 18 × noise; e.g. 0.5 gives 15.
        simplex = simplex * 18 + 6;
        return simplex;
    }
}
