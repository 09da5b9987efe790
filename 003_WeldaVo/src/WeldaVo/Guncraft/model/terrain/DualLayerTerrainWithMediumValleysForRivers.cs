/*
 * Builds a chunk from noise: generateTerrain fills one column top down with air above an upper
 * height, noise-carved grass and dirt between the upper and lower heights, and solid dirt with
 * lava at the bottom below the lower height. Generate then floods empty cells near the bottom with
 * water, turns low ground into sand, and scatters trees and red flowers on grass above the water.
 * The height fields keep the last column's values, and the tree pass scans every column from just
 * below the chunk top.
 */
using System;

namespace WeldaVo.Guncraft.model.terrain
{
	class DualLayerTerrainWithMediumValleysForRivers : SimpleTerrain
	{
		/// <summary>
		/// Empty cells from this height down to MINIMUMGROUNDHEIGHT are filled with water; trees
		/// and flowers only go above it.
		/// </summary>
		const int WATERLEVEL = 14;
		const int SNOWLEVEL = 10000000;
		const int MINIMUMGROUNDHEIGHT = 6;
		const int MaximumGroundDepth = 12;

        private const int LAVALEVEL = 2;

		float lowerGroundHeight;
		int upperGroundHeight;

        public override void Generate(Chunk chunk)
        {
            base.Generate(chunk);
            GenerateWaterSandLayer(chunk);
            GenerateTreesFlowers(chunk);
        }

		protected override sealed void generateTerrain(Chunk chunk, byte blockXInChunk, byte blockZInChunk, UInt32 worldX, UInt32 worldZ)
		{
            // True until the first solid block of the column is placed, so only the topmost solid
            // cell gets grass.
            bool first = true;
			lowerGroundHeight = GetLowerGroundHeight(chunk, worldX, worldZ);
			upperGroundHeight = GetUpperGroundHeight(chunk, worldX, worldZ, lowerGroundHeight);

			for (int y = Chunk.Max.Y; y >= 0; y--)
			{
				BlockType curVal;

				if (y > upperGroundHeight)
				{
					curVal = BlockType.XYZ_None;
				}
				else if (y >= lowerGroundHeight)
				{
					// Three noise samples at growing detail are summed, and the first term's
					// weight grows with y. With all noise at 0 the sum is 0.21, above 0.2, so a
					// cell stays solid only when the noise terms together fall below -0.01.
					var noise1 = PerlinSimplexNoise.noise(worldX * 0.01f, worldZ * 0.01f, y * 0.01f);
					var value = noise1 * (0.015f * y) + 0.1f;
					var noise2 = PerlinSimplexNoise.noise(worldX * 0.01f, worldZ * 0.01f, y * 0.1f);
					value += noise2 * 0.06f + 0.1f;
					var noise3 = PerlinSimplexNoise.noise(worldX * 0.2f, worldZ * 0.2f, y * 0.2f);
					value += noise3 * 0.03f + 0.01f;

					if (value > 0.2f)
					{
						curVal = BlockType.XYZ_None;
					}
					else
					{
                        curVal = BlockType.XYZ_None;
                        if (first)
						{
							if (y > SNOWLEVEL + r.Next(3))
							{    
								curVal = BlockType.XYZ_Snow;
							}
							else
							{
								curVal = BlockType.XYZ_Grass;
							}
                            first = false;
						}
						else
						{
							curVal = BlockType.XYZ_Dirt;
						}
                        
					}
				}
				else if (y <= LAVALEVEL)
                {  
                    // Cells at or below LAVALEVEL under the lower ground become lava, and first is
                    // cleared so no grass appears beneath.
                    curVal = BlockType.XYZ_Lava; 
                    first = false;
                }
                else if (first)
				{
					curVal = BlockType.XYZ_Grass;
					first = false;
				}
				else
				{
					curVal = BlockType.XYZ_Dirt;
				}

				// Fills gaps when upperGroundHeight ends up below lowerGroundHeight: with lower
				// 10.5 and upper 8, cells 9 and 10 come out empty from the first branch and are
				// turned to dirt here.
				if (curVal == BlockType.XYZ_None && y < lowerGroundHeight)
				{
					curVal = BlockType.XYZ_Dirt;
					first = false;
				}

				chunk.SetBlock(blockXInChunk, (byte)y, blockZInChunk, new Block(curVal));
			}
		}

        private void GenerateWaterSandLayer(Chunk chunk)
        {
            //For water
            for (byte X = 0; X < Chunk.Size.X; X++)
            {
                for (byte Z = 0; Z < Chunk.Size.Z; Z++)
                {
                    // Blocks is read at X*FlattenOffset + Z*Size.Y + Y, so Y is the innermost
                    // index of a column.
                    int column = X * Chunk.FlattenOffset + Z * Chunk.Size.Y;
                    // Every empty cell from 14 down to 6 becomes water, whether open to the sky or
                    // under ground.
                    for (byte Y = WATERLEVEL; Y >= MINIMUMGROUNDHEIGHT; Y--)
                    {
                        if(chunk.Blocks[column + Y].Type == BlockType.XYZ_None)
                            chunk.SetBlock(X, Y, Z, new Block(BlockType.XYZ_Water));
                    }
                    // Runs after the water fill and reaches two cells above WATERLEVEL, so dirt
                    // and grass at heights 6 to 16 become sand.
                    for (byte Y = 16; Y >= MINIMUMGROUNDHEIGHT; Y--)
                    {
                        if (chunk.Blocks[column + Y].Type == BlockType.XYZ_Dirt || chunk.Blocks[column + Y].Type == BlockType.XYZ_Grass || chunk.Blocks[column + Y].Type == BlockType.XYZ_Lava)
                            chunk.SetBlock(X, Y, Z, new Block(BlockType.XYZ_Sand));
                    }
                }
            }

            
        }

        private void GenerateTreesFlowers(Chunk chunk)
        {
            for (byte X = 0; X < Chunk.Size.X; X++)
            {
                for (byte Z = 0; Z < Chunk.Size.Z; Z++)
                {
                    int column = X * Chunk.FlattenOffset + Z * Chunk.Size.Y;
                    for (int Y = Chunk.Max.Y - 1; Y > WATERLEVEL; Y--)
                    {
                        if (chunk.Blocks[column + Y].Type == BlockType.XYZ_Grass)
                        {
                            // A grass cell gets a tree one block above on about one roll in 700,
                            // otherwise a red flower on the block above on about one in 50.
                            if (r.Next(700) == 1)
                            {
                                BuildTree(chunk, X, (byte)(Y + 1), Z);
                            }
                            else if (r.Next(50) == 1)
                            {
                                chunk.SetBlock(X, (byte)(Y + 1), Z, new Block(BlockType.XYZ_RedFlower));
                            }
                        }
                    }
                }
            }
        }

		private static int GetUpperGroundHeight(Chunk chunk, UInt32 blockX, UInt32 blockY, float lowerGroundHeight)
		{
			// The 100 offset on X makes these samples differ from the lower-height noise at the
			// same point; blockY carries world Z.
			float mountain1 = PerlinSimplexNoise.noise((blockX + 100) * 0.001f, (blockY) * 0.001f) * 0.5f;
			float mountain2 = PerlinSimplexNoise.noise((blockX + 100) * 0.002f, (blockY) * 0.002f) * 0.25f;
			float mountain3 = PerlinSimplexNoise.noise((blockX + 100) * 0.01f, (blockY) * 0.01f) * 0.25f;

			var value = mountain1 + mountain2 + mountain3;

			// Adds mountain noise scaled to a quarter of the chunk height: if Chunk.Size.Y were
			// 128 and the sum 0.5, the upper height is 16 above the lower one.
			return (int)(value * (Chunk.Size.Y * 0.25f)) + (int)lowerGroundHeight;
		}

		private static float GetLowerGroundHeight(Chunk chunk, UInt32 blockX, UInt32 blockY)
		{
			float mountain1 = PerlinSimplexNoise.noise((blockX) * 0.0001f, (blockY) * 0.0001f) * 0.5f;
			float mountain2 = PerlinSimplexNoise.noise((blockX) * 0.0005f, (blockY) * 0.0005f) * 0.35f;
			float mountain3 = PerlinSimplexNoise.noise((blockX) * 0.02f, (blockY) * 0.02f) * 0.15f;

			var value = mountain1 + mountain2 + mountain3;

			// A noise sum of 0.5 gives 0.5 * 12 + 6 = 12.
			value = value * MaximumGroundDepth + MINIMUMGROUNDHEIGHT;

			return value;
		}
	}
}
