/*
 * Fills one block column of a chunk from the top down. GetHeight gives a surface height, which is
 * clamped to the range 1 to Chunk.MaxLocal.Y. Cells above the height are empty. Below it, three
 * octaves of 3D noise give a density: high density makes air, carving caves, and low density makes
 * solid blocks. The first solid cell becomes grass, the cells after each air gap become dirt and
 * then rock, and now and then a lit empty cell appears.
 */
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.Managers.Terrain;

internal sealed class TerrainGenerator2 : TerrainGenerator4
{
    protected sealed override void GenerateBlockColumn(Chunk chunk, byte x, byte z, uint worldX, uint worldZ)
    {
        int height = (int)GetHeight(worldX, worldZ);
        if (height < 1)
        {
            height = 1;
        }
        else if (height > Chunk.MaxLocal.Y)
        {
            height = Chunk.MaxLocal.Y;
        }

        bool isSurface = true;
        int depth = 0;
        BlockType type = BlockType.XYZ_None;
        // This is the offset of the column's y = 0 cell in the flat Blocks array.
        int columnIndex = x * Chunk.XStride + z * Chunk.ChunkSize.Y;
        chunk.Blocks[columnIndex + height] = new BlockState(BlockType.XYZ_Rock);
        chunk.Blocks[columnIndex] = new BlockState(BlockType.XYZ_Rock);

        for (int y = Chunk.MaxLocal.Y; y >= 0; y--)
        {
            // When y equals height, neither branch runs and the type from the cell above is
            // reused.
            if (y > height)
            {
                type = BlockType.XYZ_None;
            }
            else if (y < height)
            {
                // Only the low 16 bits of the world seed shift the x sample.
                uint sampleX = worldX + (ushort)WorldManager.Seed;
                float density = PerlinSimplexNoise.noise(sampleX * 0.009f, worldZ * 0.009f, y * 0.009f) * 0.25f;
                density += PerlinSimplexNoise.noise(sampleX * 0.04f, worldZ * 0.04f, y * 0.04f) * 0.15f;
                density += PerlinSimplexNoise.noise(sampleX * 0.08f, worldZ * 0.08f, y * 0.08f) * 0.05f;
                // Below y = 24 the density drops linearly, by 0.8 at y = 0 and 0.4 at y = 12, so
                // caves thin out near the bottom.
                if (y < 24)
                {
                    density -= 0.8f * (24 - y) / 24f;
                }

                // A density above 0.2 is air, and a run of solid cells just ended here gives a 1
                // in 75 chance of a lit empty cell. depth resets to 0.
                if (density > 0.2f)
                {
                    if (depth > 0 && Random.Next(75) == 0)
                        type = BlockType.XYZ_LitNone;
                    else
                        type = BlockType.XYZ_None;
                    depth = 0;
                }
                else
                {
                    // isSurface is never reset, so only the topmost solid cell is grass. Under a
                    // cave, the solid cells become dirt and then rock.
                    if (isSurface)
                    {
                        isSurface = false;
                        type = BlockType.XYZ_Grass;
                    }
                    else if (depth == 0 && Random.Next(75) == 0)
                    {
                        type = BlockType.XYZ_LitNone;
                    }
                    else if (depth < 2)
                    {
                        type = BlockType.XYZ_Dirt;
                    }
                    else
                    {
                        type = BlockType.XYZ_Rock;
                    }
                    depth++;
                }
            }
            chunk.SetBlockNow(x, (byte)y, z, new BlockState(type));
        }
    }

    /// <summary>
    /// Returns a weighted sum of three 2D noise samples at different scales, plus 24. The caller
    /// clamps the result.
    /// </summary>
    private float GetHeight(uint worldX, uint worldZ)
    {
        float hills = PerlinSimplexNoise.noise(worldX / 300f, worldZ / 300f, 20f);
        float detail = PerlinSimplexNoise.noise(worldX / 80f, worldZ / 80f, 30f);
        float continents = PerlinSimplexNoise.noise(worldX / 800f, worldZ / 800f);
        float height = continents * 64f + hills * 32f + detail * 16f;
        return height + 24f;
    }
}
