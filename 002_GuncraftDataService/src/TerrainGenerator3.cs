/*
 * Fills each chunk column with sand from the bottom up to a noise-derived height and leaves air
 * above it. ComputeBaseHeight gives a gentle base from two noise octaves. ComputeRoofHeight adds
 * six more octaves scaled by half the chunk height. GenerateBlockColumn writes every cell of the
 * column from the top down.
 */
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.Managers.Terrain;

internal sealed class TerrainGenerator3 : TerrainGenerator4
{
    public override void Generate(Chunk inChunk)
    {
        base.Generate(inChunk);
    }

    /// <summary>
    /// Every cell from Chunk.MaxLocal.Y down to 0 is written, so anything already in the column is
    /// overwritten.
    /// </summary>
    protected sealed override void GenerateBlockColumn(Chunk inChunk, byte x, byte z, uint posX, uint posZ)
    {
        float flatPar = ComputeBaseHeight(inChunk, posX, posZ);
        int roofPar = ComputeRoofHeight(inChunk, posX, posZ, flatPar);

        BlockType blockType;
        for (int y2 = Chunk.MaxLocal.Y; y2 >= 0; y2--)
        {
            blockType = BlockType.XYZ_None;
            if (y2 > roofPar)
            {
                blockType = BlockType.XYZ_None;
            }
            else
            {
                blockType = BlockType.XYZ_Sand;
            }

            inChunk.SetBlockNow(x, (byte)y2, z, new BlockState(blockType));
        }
    }

    /// <summary>
    /// Blocks is a flat array indexed by x*XStride + z*ChunkSize.Y + y. The first pass walks down
    /// from 22 to 6, writing air into empty cells, and stops at the first solid block. The second
    /// pass turns dirt and grass between 40 and 13 into sand.
    /// </summary>
    private void ReplaceTopSoil(Chunk inChunk)
    {
        for (byte x = 0; x < Chunk.ChunkSize.X; x++)
        {
            for (byte z = 0; z < Chunk.ChunkSize.Z; z++)
            {
                int xIn = x * Chunk.XStride + z * Chunk.ChunkSize.Y;
                for (byte y2 = 22; y2 >= 6; y2--)
                {
                    BlockType blockType = BlockType.XYZ_None;
                    if (inChunk.Blocks[xIn + y2].Type != BlockType.XYZ_None)
                    {
                        if (inChunk.Blocks[xIn + y2].Type != BlockType.XYZ_Grass)
                        {
                            break;
                        }
                        blockType = BlockType.XYZ_Sand;
                        break;
                    }
                    inChunk.SetBlockNow(x, y2, z, new BlockState(blockType));
                }

                for (byte y2 = 40; y2 >= 13; y2--)
                {
                    if (y2 > 11 && inChunk.Blocks[xIn + y2].Type == BlockType.XYZ_Grass)
                    {
                        inChunk.SetBlockNow(x, y2, z, new BlockState(BlockType.XYZ_Sand));
                    }

                    if (inChunk.Blocks[xIn + y2].Type == BlockType.XYZ_Dirt || inChunk.Blocks[xIn + y2].Type == BlockType.XYZ_Grass)
                    {
                        inChunk.SetBlockNow(x, y2, z, new BlockState(BlockType.XYZ_Sand));
                    }
                }
            }
        }
    }

    private static int ComputeRoofHeight(Chunk inChunk, uint posX, uint posZ, float flatPar)
    {
        // X is shifted by 50, so these octaves sample different noise from the base height.
        float y = PerlinSimplexNoise.noise((float)(posX + 50u) * 0.0002f, (float)posZ * 0.0002f) * 0.05f;
        y += PerlinSimplexNoise.noise((float)(posX + 50u) * 0.0005f, (float)posZ * 0.0005f) * 0.135f;
        y += PerlinSimplexNoise.noise((float)(posX + 50u) * 0.0025f, (float)posZ * 0.0025f) * 0.15f;
        y += PerlinSimplexNoise.noise((float)(posX + 50u) * 0.0125f, (float)posZ * 0.0125f) * 0.05f;
        y += PerlinSimplexNoise.noise((float)(posX + 50u) * 0.025f, (float)posZ * 0.025f) * 0.015f;
        y += PerlinSimplexNoise.noise((float)(posX + 50u) * 0.0125f, (float)posZ * 0.0125f) * 0.04f;
        float caveRoof = y;

        // For example, with a ChunkSize.Y of 64 a noise sum of 0.1 gives 0.1 * 32 = 3.2, truncated
        // to 3; adding a base height of 15.7, truncated to 15, makes cells up to 18 sand.
        return (int)(caveRoof * (Chunk.ChunkSize.Y / 2f)) + (int)flatPar;
    }

    private static float ComputeBaseHeight(Chunk inChunk, uint posX, uint posZ)
    {
        float y = PerlinSimplexNoise.noise((float)posX * 0.0001f, (float)posZ * 0.0001f) * 0.5f;
        y += PerlinSimplexNoise.noise((float)posX * 0.0005f, (float)posZ * 0.0005f) * 0.35f;
        // A combined noise value of 0.5 maps to 0.5 * 18 + 6 = 15.
        y = y * 18 + 6;
        return y;
    }
}
