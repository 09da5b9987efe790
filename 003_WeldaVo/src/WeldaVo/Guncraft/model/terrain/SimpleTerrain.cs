/*
 * Base of the noise terrain generators. Generate calls generateTerrain once per column with the
 * column's world coordinates shifted by World.Seed, so each seed gives another landscape. The base
 * column is grass on rock up to a height from five simplex octaves (6 to 18 blocks). BuildTree
 * puts a trunk and a random cloud of leaves on a column for the subclasses that plant trees.
 */
using System;
using WeldaVo.Guncraft.Managers.Terrain;

namespace WeldaVo.Guncraft.model.terrain
{
    class SimpleTerrain : IChunkGenerator
    {
        protected Random r = new Random(World.Seed);

        public virtual void Generate(Chunk chunk)
        {
            for (byte x = 0; x < Chunk.Size.X; x++)
            {
                uint worldX = chunk.Position.X + x + (ushort)World.Seed;
                for (byte z = 0; z < Chunk.Size.Z; z++)
                {
                    uint worldZ = chunk.Position.Z + z + (ushort)(4294967295L - World.Seed);
                    generateTerrain(chunk, x, z, worldX, worldZ);
                }
            }
        }

        protected virtual void generateTerrain(Chunk chunk, byte blockXInChunk, byte blockZInChunk, uint worldX, uint worldZ)
        {
            float noise = PerlinSimplexNoise.noise(worldX * 0.0001f, worldZ * 0.0001f) * 0.5f;
            noise += PerlinSimplexNoise.noise(worldX * 0.0005f, worldZ * 0.0005f) * 0.25f;
            noise += PerlinSimplexNoise.noise(worldX * 0.005f, worldZ * 0.005f) * 0.12f;
            float simplex = PerlinSimplexNoise.noise(worldX * 0.01f, worldZ * 0.01f) * 0.12f;
            noise += simplex;
            noise += PerlinSimplexNoise.noise(worldX * 0.03f, worldZ * 0.03f) * simplex;

            float height = noise * 12f + 6;

            // The first cell at or below the height is grass; every cell under it is rock.
            bool grass = true;
            BlockType blockType = BlockType.XYZ_None;
            for (int y = Chunk.Max.Y; y >= 0; y--)
            {
                if (y <= height)
                {
                    if (grass)
                    {
                        blockType = BlockType.XYZ_Grass;
                        grass = false;
                    }
                    else
                    {
                        blockType = BlockType.XYZ_Rock;
                    }
                }

                chunk.SetBlock(blockXInChunk, (byte)y, blockZInChunk, new Block(blockType));
            }
        }

        /// <summary>
        /// A trunk of 4 to 6 tree blocks from y = top, skipped when it would reach the chunk top,
        /// then 40 to 43 leaves scattered around the trunk's end; leaves only fill empty cells
        /// inside the chunk.
        /// </summary>
        protected void BuildTree(Chunk chunk, byte x, byte top, byte z)
        {
            byte height = (byte)(4 + (byte)r.Next(3));
            if (top + height < Chunk.Max.Y)
            {
                for (byte y = top; y < (top + height); y++)
                {
                    chunk.SetBlock(x, y, z, new Block(BlockType.XYZ_Tree));
                }
            }

            int radius = 3 + r.Next(2);
            for (int i = 0; i < 40 + r.Next(4); i++)
            {
                int x2 = x + r.Next(radius) - r.Next(radius);
                int y2 = top + height + r.Next(radius) - r.Next(radius);
                int z2 = z + r.Next(radius) - r.Next(radius);

                if (!chunk.IsOutOfBounds((byte)x2, (byte)y2, (byte)z2) && chunk.Blocks[x2 * Chunk.FlattenOffset + z2 * Chunk.Size.Y + y2].Type == BlockType.XYZ_None)
                {
                    chunk.SetBlock((byte)x2, (byte)y2, (byte)z2, new Block(BlockType.XYZ_Leaves));
                }
            }
        }
    }
}
