/*
 * Builds grassland columns from two noise-derived heights, in the same way as Desert_Subtropical:
 * a smooth lower base from two low-frequency samples, then an upper surface that adds six finer
 * samples on top of it. Every cell up to the upper height is grass and everything above is empty.
 */
using System;
using WeldaVo.Guncraft.Managers.Terrain;

namespace WeldaVo.Guncraft.model.terrain.biome
{
    class Grassland_Temperate : SimpleTerrain
    {
        private const int MINIMUMGROUNDHEIGHT = 6;
        private const int MaximumGroundDepth = 12;

        public override void Generate(Chunk chunk)
        {
            base.Generate(chunk);
        }

        protected sealed override void generateTerrain(Chunk chunk, byte blockXInChunk, byte blockZInChunk, uint worldX, uint worldZ)
        {
            float lowerGroundHeight = GetLowerGroundHeight(worldX, worldZ);
            int upperGroundHeight = GetUpperGroundHeight(worldX, worldZ, lowerGroundHeight);
            for (int y = Chunk.Max.Y; y >= 0; y--)
            {
                BlockType blockType = y > upperGroundHeight ? BlockType.XYZ_None : BlockType.XYZ_Grass;
                chunk.SetBlock(blockXInChunk, (byte)y, blockZInChunk, new Block(blockType));
            }
        }

        private static Int32 GetUpperGroundHeight(uint blockX, uint blockZ, float lowerGroundHeight)
        {
            float n = PerlinSimplexNoise.noise((blockX + 50) * 0.0002f, blockZ * 0.0002f) * 0.05f;
            n += PerlinSimplexNoise.noise((blockX + 50) * 0.0005f, blockZ * 0.0005f) * 0.135f;
            n += PerlinSimplexNoise.noise((blockX + 50) * 0.0025f, blockZ * 0.0025f) * 0.15f;
            n += PerlinSimplexNoise.noise((blockX + 50) * 0.0125f, blockZ * 0.0125f) * 0.05f;
            n += PerlinSimplexNoise.noise((blockX + 50) * 0.0250f, blockZ * 0.0250f) * 0.015f;
            n += PerlinSimplexNoise.noise((blockX + 50) * 0.0125f, blockZ * 0.0125f) * 0.04f;
            return (Int32)(n * (Chunk.Size.Y / 2f)) + (Int32)lowerGroundHeight;
        }

        private static float GetLowerGroundHeight(uint blockX, uint blockZ)
        {
            float n = PerlinSimplexNoise.noise(blockX * 0.0001f, blockZ * 0.0001f) * 0.5f;
            n += PerlinSimplexNoise.noise(blockX * 0.0005f, blockZ * 0.0005f) * 0.35f;
            return n * (MINIMUMGROUNDHEIGHT + MaximumGroundDepth) + MINIMUMGROUNDHEIGHT;
        }
    }
}
