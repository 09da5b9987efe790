/*
 * Ground whose surface height comes from three noise octaves (about 24 blocks, kept within 1 to
 * 96), hollowed by 3D noise into caves. Below y 24 caves thin out toward the bottom. Each column
 * has rock at y 0 and under the surface, grass on the first solid cell, dirt for the next two
 * cells of each solid run and rock below, and now and then a lit empty cell at a cave wall.
 */
using WeldaVo.Guncraft.Managers.Terrain;

namespace WeldaVo.Guncraft.model.terrain
{
    class TerrainWithCaves : SimpleTerrain
    {
        protected sealed override void generateTerrain(Chunk chunk, byte blockXInChunk, byte blockZInChunk, uint worldX, uint worldZ)
        {
            int groundHeight = (int)GetGroundHeight(worldX, worldZ);
            if (groundHeight < 1)
            {
                groundHeight = 1;
            }
            else if (groundHeight > 128)
            {
                groundHeight = 96;
            }
            int solidRun = 0;
            bool first = true;
            BlockType blockType = BlockType.XYZ_None;
            int column = blockXInChunk * Chunk.FlattenOffset + blockZInChunk * Chunk.Size.Y;
            chunk.Blocks[column + groundHeight] = new Block(BlockType.XYZ_Rock);
            chunk.Blocks[column + 0] = new Block(BlockType.XYZ_Rock);
            for (int y = Chunk.Max.Y; y >= 0; y--)
            {
                if (y > groundHeight)
                {
                    blockType = BlockType.XYZ_None;
                }
                else if (y < groundHeight)
                {
                    uint x = worldX + (ushort)World.Seed;
                    float cave = PerlinSimplexNoise.noise(x * 0.009f, worldZ * 0.009f, y * 0.009f) * 0.25f;
                    cave += PerlinSimplexNoise.noise(x * 0.04f, worldZ * 0.04f, y * 0.04f) * 0.15f;
                    cave += PerlinSimplexNoise.noise(x * 0.08f, worldZ * 0.08f, y * 0.08f) * 0.05f;
                    if (y < 24)
                    {
                        cave -= 0.8f * (24 - y) / 24f;
                    }
                    if (cave <= 0.2f)
                    {
                        if (first)
                        {
                            first = false;
                            blockType = BlockType.XYZ_Grass;
                        }
                        else if (solidRun == 0 && r.Next(75) == 0)
                        {
                            blockType = BlockType.XYZ_LitNone;
                        }
                        else if (solidRun < 2)
                        {
                            blockType = BlockType.XYZ_Dirt;
                        }
                        else
                        {
                            blockType = BlockType.XYZ_Rock;
                        }
                        solidRun++;
                    }
                    else
                    {
                        blockType = solidRun > 0 && r.Next(75) == 0 ? BlockType.XYZ_LitNone : BlockType.XYZ_None;
                        solidRun = 0;
                    }
                }
                chunk.SetBlock(blockXInChunk, (byte)y, blockZInChunk, new Block(blockType));
            }
        }

        private static float GetGroundHeight(uint x, uint z)
        {
            float n1 = PerlinSimplexNoise.noise(x / 300f, z / 300f, 20f);
            float n2 = PerlinSimplexNoise.noise(x / 80f, z / 80f, 30f);
            float n3 = PerlinSimplexNoise.noise(x / 800f, z / 800f);
            return n3 * 64 + n1 * 32 + n2 * 16 + 24;
        }
    }
}
