/*
 * Generates forest terrain for one chunk. The base class visits every column and calls
 * BuildColumn, which picks a rock level and a surface height from noise. BuildColumn fills the
 * column top-down with air, grass, dirt and lava near the bottom. MakeWaterPonds then floods low
 * empty cells and turns the ground around them to sand. MakeFlowers runs last, so trees and
 * flowers only land on grass the sanding left.
 */
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.Managers.Terrain;

internal sealed class ForestBiomeGenerator : TerrainGeneratorBase
{
    /// <summary>
    /// Rock level of the column being built, set at the start of each BuildColumn call; it carries
    /// no meaning between columns.
    /// </summary>
    private float oreMegaNoise;
    private int TopHeight;

    public ForestBiomeGenerator()
    {
    }

    public override void HandleMessage(Chunk map)
    {
        base.HandleMessage(map);
        this.MakeWaterPonds(map);
        this.MakeFlowers(map);
    }

    protected override sealed void BuildColumn(Chunk map, byte x, byte z, uint xPos, uint zPos)
    {
        // GetHeight adds the rock level to its own noise term, so the surface sits above the rock
        // level where that term is positive and below it where it is negative.
        oreMegaNoise = GetRockHeight(map, xPos, zPos);
        TopHeight = GetHeight(map, xPos, zPos, oreMegaNoise);
        // Marks that the topmost solid cell has not been placed yet, so that cell becomes grass
        // and the rest dirt.
        bool first = true;
        for (int y = Chunk.Max.Y; y >= 0; y--)
        {
            BlockType blockType;
            if (y > TopHeight)
            {
                blockType = BlockType.XYZ_None;
            }
            else if (y >= oreMegaNoise)
            {
                // Three noise samples that also vary with y; where their sum exceeds 0.2 the cell
                // stays air, carving gaps in the ground above the rock level.
                float heightNoise = PerlinSimplexNoise.noise(xPos * 0.01f, zPos * 0.01f, y * 0.01f) * (0.015f * y) + 0.1f;
                heightNoise += PerlinSimplexNoise.noise(xPos * 0.01f, zPos * 0.01f, y * 0.1f) * 0.06f + 0.1f;
                heightNoise += PerlinSimplexNoise.noise(xPos * 0.2f, zPos * 0.2f, y * 0.2f) * 0.03f + 0.01f;
                if (heightNoise > 0.2f)
                {
                    blockType =  BlockType.XYZ_None; 
                }
                else
                {
                    blockType = BlockType.XYZ_None;
                    if (first)
                    {
                        if (y > 10000000 + RandomSource.Next(3))
                        {
                            blockType = BlockType.XYZ_Snow;
                        }
                        else
                        {
                            blockType = BlockType.XYZ_Grass;
                        }
                        first = false;
                    }
                    else
                    {
                        blockType = BlockType.XYZ_Dirt;
                    }
                }
            }
            else if (y <= 2)
            {
                blockType = BlockType.XYZ_Lava;
                first = false;
            }
            else if (first)
            {
                blockType = BlockType.XYZ_Grass;
                first = false;
            }
            else
            {
                blockType = BlockType.XYZ_Dirt;
            }

            // When TopHeight falls below the rock level, cells between the two come out as air
            // from the first branch. This fills them with dirt so the column is solid up to the
            // rock level.
            if ((byte)blockType == 0 && y < oreMegaNoise)
            {
                blockType = BlockType.XYZ_Dirt;
                first = false;
            }
 
            map.SetBlock(x, (byte)y, z, new BlockState(blockType));
        }
    }

    private void MakeWaterPonds(Chunk map)
    {
        for (byte x = 0; x < Chunk.Size.X; x++)
        {
            for (byte z = 0; z < Chunk.Size.Z; z++)
            {
                // Blocks are stored as x * FlattenOffset + z * Size.Y + y, so the y cells of one
                // column are contiguous from this base.
                int blockpos = x * Chunk.FlattenOffset + z * Chunk.Size.Y;
                byte idx;
                for (idx = 14; idx >= 6; idx--)
                {
                    if ((byte)map.Blocks[blockpos + idx].BlockType == 0)
                    {
                        // Only air cells from y 14 down to 6 take water; solid cells keep their
                        // type.
                        map.SetBlock(x, idx, z, new BlockState(BlockType.XYZ_Water));
                    }
                }
                // Runs after the water pass, so water cells are left alone. Dirt, grass and lava
                // from y 16 down to 6 become sand.
                for (byte y = 16; y >= 6; y--)
                {
                    if (map.Blocks[blockpos + y].BlockType == BlockType.XYZ_Dirt || map.Blocks[blockpos + y].BlockType == BlockType.XYZ_Grass || map.Blocks[blockpos + y].BlockType == BlockType.XYZ_Lava)
                    {
                        map.SetBlock(x, y, z, new BlockState(BlockType.XYZ_Sand));
                    }
                }
            }
        }
    }

    private void MakeFlowers(Chunk map)
    {
        for (byte x = 0; x < Chunk.Size.X; x++)
        {
            for (byte z = 0; z < Chunk.Size.Z; z++)
            {
                int column = x * Chunk.FlattenOffset + z * Chunk.Size.Y;
                // Starts at Max.Y - 1 so the block placed at y + 1 is still inside the chunk;
                // stops above 14, leaving the pond band bare.
                for (int y = Chunk.Max.Y - 1; y > 14; y--)
                {
                    if (map.Blocks[column + y].BlockType == BlockType.XYZ_Grass)
                    {
                        // A tree has a 1 in 700 chance. Only when that fails is a second draw
                        // made, giving a flower a 1 in 50 chance.
                        if (RandomSource.Next(700) == 1)
                        {
                            PlaceTrees(map, x, (byte)(y + 1), z);
                        }
                        else if (RandomSource.Next(50) == 1)
                        {
                            map.SetBlock(x, (byte)(y + 1), z, new BlockState(BlockType.XYZ_RedFlower));
                        }
                    }
                }
            }
        }
    }

    private static int GetHeight(Chunk map, uint x, uint z, float simplex)
    {
        // Three noise octaves weighted 0.5, 0.25 and 0.25 are scaled by a quarter of the chunk
        // height. E.g. with Size.Y = 128 a sum of 0.2 adds 6 blocks to the truncated rock level.
        float noise = PerlinSimplexNoise.noise((x + 100) * 0.001f, z * 0.001f) * 0.5f;
        noise += PerlinSimplexNoise.noise((x + 100) * 0.002f, z * 0.002f) * 0.25f;
        noise += PerlinSimplexNoise.noise((x + 100) * 0.01f, z * 0.01f) * 0.25f;
        float f = noise;
        return (int)(f * (Chunk.Size.Y * 0.25f)) + (int)simplex;
    }

    private static float GetRockHeight(Chunk map, uint x, uint z)
    {
        float noise1 = PerlinSimplexNoise.noise(x * 0.0001f, z * 0.0001f) * 0.5f;
        noise1 += PerlinSimplexNoise.noise(x * 0.0005f, z * 0.0005f) * 0.35f;
        noise1 += PerlinSimplexNoise.noise((x * 0.02f), (z * 0.02f)) * 0.15f;
        float simplex = noise1;
        // Maps the summed noise onto a rock level: 0 gives 6 and 0.5 gives 12.
        simplex = simplex * 12f + 6;
        return simplex;
    }
}
