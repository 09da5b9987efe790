/*
 * Fills each column of a chunk up to a height that follows sin(d)/d of the column's distance d
 * from a world origin. This gives a raised middle surrounded by rings of lower and higher ground.
 * Columns on every 20th world line are concrete and the rest are blue wall.
 */
using System;
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft;

internal sealed class ConcreteRingGenerator : IMessageHandler
{
    public ConcreteRingGenerator()
    {
    }

    public void HandleMessage(Chunk map)
    {
        int height = Chunk.Size.Y;
        int width = Chunk.Size.X;
        int length = Chunk.Size.Z;
        for (byte x = 0; x < width; x++)
        {
            for (byte z = 0; z < length; z++)
            {
                // Chunk position plus local offset, minus 16000, plus 8; e.g. map.Position.X =
                // 16000 and x = 0 give worldX = 8.
                BlockPosition position = new BlockPosition((int)map.Position.X + x - 16000 + 8, 0, (int)map.Position.Z + z - 16000 + 8);
                int worldX = position.X;
                int worldZ = position.Z;
                // Dividing by 12 sets the ring spacing: one full sine period spans about 75 blocks
                // of distance.
                double distanceFromCenter = Math.Sqrt((double)(worldX * worldX + worldZ * worldZ)) / 12d;
                // At the origin sin(d)/d is 0/0, so its limit 1 is used, giving surface 60. Far
                // from the origin the term fades and the surface approaches 20. The lowest value
                // of sin(d)/d is about -0.217, which keeps the surface at about 11 or higher.
                double surface = 40d * ((worldX == 0 && worldZ == 0) ? 1d : System.Math.Sin(distanceFromCenter) / distanceFromCenter) + 20d;
                for (byte y = 0; y < height; y++)
                {
                    BlockType type;
                    if (y < surface)
                    {
                        // C# remainders of negative numbers are zero or negative, but the test for
                        // 0 still marks every 20th line on both sides of the origin.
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

                    map.SetBlock(x, y, z, new BlockState(type));
                }
            }
        }
    }
}
