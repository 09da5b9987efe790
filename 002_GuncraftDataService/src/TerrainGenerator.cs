/*
 * Fills a chunk with ground whose height ripples outward from the world center as a damped sine
 * wave, with concrete grid lines through blue walls.
 */
using WeldaVo.Guncraft.model;
using System;

internal sealed class TerrainGenerator : GeneratorBase
{
    /// <summary>
    /// Fills a chunk with a rippled landscape of walls.
    /// </summary>
    public void Generate(Chunk chunk)
    {
        byte x, z, y;
        int worldX, worldZ;
        BlockType type;
        double distance;
        int sizeY = Chunk.ChunkSize.Y;
        int sizeX = Chunk.ChunkSize.X;
        int sizeZ = Chunk.ChunkSize.Z;
        for (x = 0; x < sizeX; x++)
        {
            for (z = 0; z < sizeZ; z++)
            {
                double height;
                // Shifting by the origin minus 16000 plus 8 gives signed world coordinates
                // centered on zero.
                BlockFace coordinates = new BlockFace((int)chunk.Origin.X + x - 16000 + 8, 0, (int)chunk.Origin.Z + z - 16000 + 8);
                worldX = coordinates.X;
                worldZ = coordinates.Z;
                distance = Math.Sqrt((double)(worldX * worldX + worldZ * worldZ)) / 12d;
                // With d the radial distance over 12, the center uses the limit 1 and gets 60; d =
                // π (distance about 37.7) gives 20, d = 3π/2 about 11.5.
                height = 40d * (worldX == 0 && worldZ == 0 ? 1d : Math.Sin(distance) / distance) + 20d;
                for (y = 0; y < sizeY; y++)
                {
                    if (y < height)
                    {
                        // Grid lines every 20 blocks
                        if (worldX % 20 == 0 || worldZ % 20 == 0)
                        {
                            type = BlockType.XYZ_Concrete;
                        }
                        else
                        {
                            type = BlockType.XYZ_BlueWall;
                        }
                    }
                    else
                    {
                        type = BlockType.XYZ_None;
                    }
                    // Air above the height is written too, so earlier chunk contents are replaced.
                    chunk.SetBlockNow(x, y, z, new BlockState(type));
                }
            }
        }
    }
}
