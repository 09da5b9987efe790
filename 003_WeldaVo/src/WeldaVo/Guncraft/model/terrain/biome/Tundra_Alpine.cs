/*
 * Fills each column of a chunk with snow up to a height built from layered simplex noise. A broad
 * base height is computed first, and a weighted sum of six finer noise octaves is added on top of
 * it. Each column's height depends only on its world coordinates, so the same column always gets
 * the same height no matter which chunk holds it.
 */
using System;

namespace WeldaVo.Guncraft.model.terrain.biome
{
    class Tundra_Alpine : SimpleTerrain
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

        protected sealed override void generateTerrain(Chunk chunk, byte blockXInChunk, byte blockZInChunk, uint worldX,
            uint worldZ)
        {
            //Calculate Noise
            var lowerGroundHeight = GetLowerGroundHeight(chunk, worldX, worldZ);
            // The upper height is built on top of the lower one: the lower noise sets the broad
            // level and the upper noise adds finer variation relative to it.
            var upperGroundHeight = GetUpperGroundHeight(chunk, worldX, worldZ, lowerGroundHeight);

            //Generate Blocklayer for y
            BlockType type;
            // Counts down with an int so the loop can reach 0 and stop without a byte wrapping
            // around; the (byte) cast below relies on Chunk.Max.Y fitting in a byte. If
            // upperGroundHeight is negative the whole column stays empty, and if it exceeds
            // Chunk.Max.Y the whole column is snow.
            for (int y = Chunk.Max.Y; y >= 0; y--)
            {
                //Snowblock
                type = BlockType.XYZ_None;
                if (y > upperGroundHeight)
                {
                    type = BlockType.XYZ_None;
                }
                else
                {
                    type = BlockType.XYZ_SnowBlock;
                }

                chunk.SetBlock(blockXInChunk, (byte)y, blockZInChunk, new Block(type));
            }
        }

        private void GenerateWaterSandLayer(Chunk chunk)
        {
            BlockType type;
            for (byte x = 0; x < Chunk.Size.X; x++)
            {
                for (byte z = 0; z < Chunk.Size.Z; z++)
                {
                    var flattenXYPlane = x * Chunk.FlattenOffset + z * Chunk.Size.Y;

                    for (byte y = 22; y >= MINIMUMGROUNDHEIGHT; y--)
                    {
                        type = BlockType.XYZ_Snow;

                        if (chunk.Blocks[flattenXYPlane + y].Type == BlockType.XYZ_None)
                        {
                            chunk.SetBlock(x, y, z, new Block(type));
                        }
                        else
                        {
                            if (chunk.Blocks[flattenXYPlane + y].Type == BlockType.XYZ_Grass)
                            {
                                type = BlockType.XYZ_Grass;
                                break;
                            }
                            else{
                                break;
                            }
                        }
                    }

                    for (byte y = 40; y >= WATERLEVEL; y--)
                    {
                        if (y > 11 && chunk.Blocks[flattenXYPlane + y].Type == BlockType.XYZ_Grass)
                        {
                            chunk.SetBlock(x, y, z, new Block(BlockType.XYZ_Snow));
                        }
                        if (chunk.Blocks[flattenXYPlane + y].Type == BlockType.XYZ_Dirt ||
                            chunk.Blocks[flattenXYPlane + y].Type == BlockType.XYZ_Grass)
                        {
                            chunk.SetBlock(x, y, z, new Block(BlockType.XYZ_Snow));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds six noise octaves of rising frequency with small weights, 0.44 in total, to the
        /// lower height. The fixed offset of 50 shifts only the x input, so this noise is sampled
        /// at a different place than the lower-height noise.
        /// </summary>
        private static int GetUpperGroundHeight(Chunk chunk, uint blockX, uint blockY, float lowerGroundHeight)
        {
            const uint waveLengthOffset = 50;
            float perlinHeight1 = PerlinSimplexNoise.noise((blockX + waveLengthOffset) * 0.0002f, (float)blockY * 0.0002f)
                                  * 0.05f,
                  perlinHeight2 = PerlinSimplexNoise.noise((blockX + waveLengthOffset) * 0.0005f, (float)blockY * 0.0005f)
                                  * 0.135f,
                  perlinHeight3 = PerlinSimplexNoise.noise((blockX + waveLengthOffset) * 0.0025f, (float)blockY * 0.0025f)
                                  * 0.15f,
                  perlinHeight4 = PerlinSimplexNoise.noise((blockX + waveLengthOffset) * 0.0125f, (float)blockY * 0.0125f)
                                  * 0.05f,
                  perlinHeight5 = PerlinSimplexNoise.noise((blockX + waveLengthOffset) * 0.0250f, (float)blockY * 0.0250f)
                                  * 0.015f,
                  perlinHeight6 = PerlinSimplexNoise.noise((blockX + waveLengthOffset) * 0.0125f, (float)blockY * 0.0125f)
                                  * 0.040f;
            float perlinHeight = perlinHeight1 + perlinHeight2 + perlinHeight3 + perlinHeight4 + perlinHeight5 + perlinHeight6;
            // The summed noise is scaled by half the chunk height, and each part is truncated
            // toward zero on its own. With a sum of 0.2, a Chunk.Size.Y of 128 and a lower height
            // of 14.7, this gives (int)12.8 + (int)14.7 = 12 + 14 = 26.
            return (int)(perlinHeight * (Chunk.Size.Y / 2f)) + (int)lowerGroundHeight;
        }

        /// <summary>
        /// Combines a very low-frequency noise weighted 0.5 with a slightly higher one weighted
        /// 0.35, scales the result by 18 and lifts it by MINIMUMGROUNDHEIGHT. Where both noise
        /// values are 0 the height is exactly 6, and where both are 1 it is 0.85 * 18 + 6 = 21.3.
        /// </summary>
        private static float GetLowerGroundHeight(Chunk chunk, uint blockX, uint blockY)
        {
            const int groundLowerLimit = MINIMUMGROUNDHEIGHT;
            const int groundHeightOffset = 18;
            float lowerPartOfTerrainHeight = PerlinSimplexNoise.noise(blockX * 0.0001f, blockY * 0.0001f) * 0.50f;
            float disturbanceOfTheGround = PerlinSimplexNoise.noise(blockX * 0.0005f, blockY * 0.0005f) * 0.35f;
            float perlinHeight = lowerPartOfTerrainHeight + disturbanceOfTheGround;
            perlinHeight = (perlinHeight * groundHeightOffset) + groundLowerLimit;
            return perlinHeight;
        }
    }
}
