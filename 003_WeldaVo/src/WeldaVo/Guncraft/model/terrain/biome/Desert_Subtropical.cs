/*
 * Builds desert columns from two noise-derived heights: a smooth lower base from two low-frequency
 * samples, then an upper surface that adds six finer samples on top of that base. generateTerrain
 * fills one column per call, writing sand from the bottom up to the upper height and empty blocks
 * above it, so the result is pure sand with no water, snow or lava layers. GenerateWaterSandLayer
 * works on a whole chunk at once, reading its flattened block array directly instead of going
 * column by column.
 */
using System;
using WeldaVo.Guncraft.Managers.Terrain;

namespace WeldaVo.Guncraft.model.terrain.biome
{
    class Desert_Subtropical : SimpleTerrain
    {
        private const int WATERLEVEL = 13;
        private const int SNOWLEVEL = 10000000;
        private const int MINIMUMGROUNDHEIGHT = 6;
        private const int MaximumGroundDepth = 12;
        private const int LAVALEVEL = 2;

        public override void Generate(Chunk chunk)
        {
            base.Generate(chunk);
        }

        protected sealed override void generateTerrain(Chunk chunk, byte blockXInChunk, byte blockZInChunk, uint worldX, uint worldZ)
        {
            //SIMPLE TERRAIN GENERATION
            float lowerGroundHeight = GetLowerGroundHeight(chunk, worldX, worldZ);
            int upperGroundHeight = GetUpperGroundHeight(chunk, worldX, worldZ, lowerGroundHeight);
            BlockType blockType;
            // Walks the column from Chunk.Max.Y down to 0 and writes every cell, so earlier
            // contents are overwritten; a negative upper height gives an all-empty column and one
            // at or above Max.Y an all-sand column.
            for (int y = Chunk.Max.Y; y >= 0; y--)
            {
                blockType = BlockType.XYZ_None;
                if (y > upperGroundHeight)
                {                    
                    blockType = BlockType.XYZ_None;
                }
                else
                {                    
                    blockType = BlockType.XYZ_Sand;
                }
                chunk.SetBlock(blockXInChunk, (byte)y, blockZInChunk, new Block(blockType));
            }
        }

        private void GenerateWaterSandLayer(Chunk chunk)
        {
            BlockType blockType;
            //sand
            for (byte x = 0; x < Chunk.Size.X; x++)
            {
                for (byte z = 0; z < Chunk.Size.Z; z++)
                {
                    // Start of this column in the flattened block array; y is added last, so the
                    // cells of one column sit next to each other.
                    int XYOffset = x * Chunk.FlattenOffset + z * Chunk.Size.Y;

                    // Scans from y 25 down to 6, writing empty blocks over empty cells and
                    // stopping at the first non-empty block.
                    for (byte y = ((byte)(19 + MINIMUMGROUNDHEIGHT)); y >= MINIMUMGROUNDHEIGHT; y--)
                    {
                        blockType = BlockType.XYZ_None;
                        if (chunk.Blocks[XYOffset + y].Type != BlockType.XYZ_None)
                        {
                            if (chunk.Blocks[XYOffset + y].Type != BlockType.XYZ_Grass)
                            {
                                break;
                            }
                            blockType = BlockType.XYZ_Sand;
                            break;
                        }
                        chunk.SetBlock(x, y, z, new Block(blockType));
                    }
                    // Between y 40 and WATERLEVEL, any grass or dirt block is replaced by sand.
                    for (byte y = 40; y >= WATERLEVEL; y--)
                    {
                        if ((y > (11)) && (chunk.Blocks[XYOffset + y].Type == BlockType.XYZ_Grass))
                        {
                            chunk.SetBlock(x, y, z, new Block(BlockType.XYZ_Sand));
                        }
                        if ((chunk.Blocks[XYOffset + y].Type == BlockType.XYZ_Dirt)
                            || (chunk.Blocks[XYOffset + y].Type == BlockType.XYZ_Grass))
                        {
                            chunk.SetBlock(x, y, z, new Block(BlockType.XYZ_Sand));
                        }
                    }
                }
            }
        }

        private static Int32 GetUpperGroundHeight(Chunk chunk, uint blockX, uint blockY, float lowerGroundHeight)
        {
            // The second coordinate receives worldZ, and x is sampled at x + 50 rather than at x
            // as in GetLowerGroundHeight.
            float n1 = PerlinSimplexNoise.noise((float)(blockX + 50) * 0.0002f, (float)blockY * 0.0002f) * 0.05f;
            float n2 = PerlinSimplexNoise.noise((float)(blockX + 50) * 0.0005f, (float)blockY * 0.0005f) * 0.135f;
            float n3 = PerlinSimplexNoise.noise((float)(blockX + 50) * 0.0025f, (float)blockY * 0.0025f) * 0.15f;
            float n4 = PerlinSimplexNoise.noise((float)(blockX + 50) * 0.0125f, (float)blockY * 0.0125f) * 0.05f;
            float n5 = PerlinSimplexNoise.noise((float)(blockX + 50) * 0.0250f, (float)blockY * 0.0250f) * 0.015f;
            float n6 = PerlinSimplexNoise.noise((float)(blockX + 50) * 0.0125f, (float)blockY * 0.0125f) * 0.04f;
            float n;
            // The weights total 0.44, and n4 and n6 sample the same point, so together they act as
            // one term weighted 0.09.
            n = n1 + n2 + n3 + n4  + n5 + n6;
            // Both parts are truncated toward zero separately: a lower height of 15.7 contributes
            // 15, and the noise sum is scaled by half the chunk height.
            int N = (Int32)(n * (Chunk.Size.Y / 2f)) + (Int32)lowerGroundHeight;
            return N;
        }

        private static float GetLowerGroundHeight(Chunk chunk, uint blockX, uint blockY)
        {
            int minGroundLevel = MINIMUMGROUNDHEIGHT;
            int maxGroundLevel = MINIMUMGROUNDHEIGHT + MaximumGroundDepth;
            //base elevation for the chunk
            float n1 = PerlinSimplexNoise.noise((float)blockX * 0.0001f, (float)blockY * 0.0001f) * 0.5f;
            float n2 = PerlinSimplexNoise.noise((float)blockX * 0.0005f, (float)blockY * 0.0005f) * 0.35f;
            float n;
            n = n1 + n2;
            // Maps the weighted sum onto ground levels: maxGroundLevel is 18, so a sum of 0.5
            // gives 0.5 * 18 + 6 = 15, and a sum of 0 gives the minimum of 6.
            n = n * (maxGroundLevel) + minGroundLevel;
            return n;
        }
    }
}
