/*
 * Fills each chunk column from noise. CalcDirtLevel picks a surface height from three layered 2D
 * noises, which BuildColumn clamps to the chunk. Below that height, a 3D density noise splits
 * cells into solid and air, and solid runs are layered top-down as grass, dirt and rock. A random
 * source occasionally marks the edges of solid runs with XYZ_LitNone.
 */
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.Managers.Terrain;

internal sealed class TerrainGenerator : TerrainGeneratorBase
{
    public TerrainGenerator()
    {
    }

    protected sealed override void BuildColumn(Chunk chunk, byte x, byte z, uint blockX, uint blockZ)
    {
        int i;
        BlockType blockType;
        // The height is clamped to 1..Chunk.Max.Y, which keeps it inside the column and above the
        // bottom row.
        int num = (int)this.CalcDirtLevel(blockX, blockZ);
        if (num < 1)
        {
            num = 1;
        }
        else if (num > Chunk.Max.Y)
        {
            num = Chunk.Max.Y;
        }
        // Variable num1 counts consecutive solid cells in the current run. Variable flag stays
        // true until the first solid cell of the column has been placed.
        int num1 = 0;
        uint num2 = 0;
        bool flag = true;
        blockType = BlockType.XYZ_None;
        // The flat index of the column's bottom cell; the two direct writes put rock at the
        // surface height and at row 0.
        int num3 = x * Chunk.FlattenOffset + z * Chunk.Size.Y;
        chunk.Blocks[num3 + num] = new BlockState(BlockType.XYZ_Rock);
        chunk.Blocks[num3 + 0] = new BlockState(BlockType.XYZ_Rock);
        // Walks from top to bottom so that each solid run is layered from its top. When i equals
        // num, neither branch runs, and the type carried from the row above is written.
        for (i = Chunk.Max.Y; i >= 0; i--)
        {
            if (i > num)
            {
                blockType = BlockType.XYZ_None;
            }
            else if (i < num)
            {
                // The seed is folded into X only, cast to ushort, so columns sharing blockZ but
                // with different seeds get different caves.
                num2 = blockX + (ushort)ChunkQueries.RandomSeed;
                float single1 = PerlinSimplexNoise.noise((float)(num2 * 0.009f), (float)(blockZ * 0.009f), (float)(i * 0.009f)) * 0.25f;
                single1 = single1 + PerlinSimplexNoise.noise(num2 * 0.04f, blockZ * 0.04f, i * 0.04f) * 0.15f;
                single1 = single1 + PerlinSimplexNoise.noise(num2 * 0.08f, blockZ * 0.08f, i * 0.08f) * 0.05f;
                // Density is lowered linearly below row 24, which favours solid (≤0.2). For
                // example, it drops by 0.8 at row 0 and by 0.4 at row 12, so a sum of 0.5 at row
                // 12 becomes 0.1 and is solid.
                if (i < 24)
                {
                    single1 = single1 - (0.8f * (float)(24 - i) / (float)24);
                }
                if (single1 <= 0.2f)
                {
                    // The first solid cell in the column becomes grass and sets num1 to 1, so the
                    // next two solid cells are dirt and the rest rock. Later runs start with dirt,
                    // or one time in 75 with XYZ_LitNone.
                    if (flag)
                    {
                        flag = false;
                        blockType = BlockType.XYZ_Grass;
                    }
                    else if (num1 == 0 && RandomSource.Next(75) == 0)
                    {
                        blockType = BlockType.XYZ_LitNone;
                    }
                    else if (num1 < 2)
                    {
                        blockType = BlockType.XYZ_Dirt;
                    }
                    else
                    {
                        blockType = BlockType.XYZ_Rock;
                    }
                    num1++;
                }
                else
                {
                    // The air cell just below a solid run becomes XYZ_LitNone one time in 75. Then
                    // the run count resets.
                    if (num1 > 0 && RandomSource.Next(75) == 0)
                    {
                        blockType = BlockType.XYZ_LitNone;
                    }
                    else
                    {
                        blockType = BlockType.XYZ_None;
                    }
                    num1 = 0;
                }
            }
            chunk.SetBlock(x, (byte)i, z, new BlockState(blockType));
        }
    }

    /// <summary>
    /// Weights the wide (÷800), medium (÷300) and fine (÷80) noises by 64, 32 and 16, then adds 24.
    /// Noise values 0.5, 0 and −0.25 give 32 + 0 − 4 + 24 = 52.
    /// </summary>
    private float CalcDirtLevel(uint x, uint z)
    {
        float single = PerlinSimplexNoise.noise((float)x / (float)300, (float)z / (float)300, (float)20);
        float single1 = PerlinSimplexNoise.noise((float)x / (float)80, (float)z / (float)80, (float)30);
        float single2 = PerlinSimplexNoise.noise((float)x / (float)800, (float)z / (float)800);
        float single3 = single2 * (float)64 + single * (float)32 + single1 * (float)16;
        return single3 + (float)24;
    }
}
