/*
 * Fills every column of a chunk with the same horizontal bands: lava at the bottom, then rock,
 * sand, dirt, one grass layer, and air above. The constructor turns the band depths into
 * cumulative top heights once. HandleMessage only compares y against those heights.
 */
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft;

internal sealed class LayeredStrataGenerator : IMessageHandler
{
    private readonly int lavaTop;
    private readonly int rockTop;
    private readonly int sandTop;
    private readonly int dirtTop;
    private readonly int grassTop;

    /// <summary>
    /// Depths 2, 3, 4, 5 give tops 2, 5, 9, 14, 15. That makes lava at y 0–1, rock at 2–4, sand at
    /// 5–8, dirt at 9–13, grass at 14 and air from 15 up. A depth of 0 leaves that band empty.
    /// </summary>
    internal LayeredStrataGenerator(int lavaDepth, int rockDepth, int sandDepth, int dirtDepth)
    {
        lavaTop = lavaDepth;
        rockTop = rockDepth + lavaTop;
        sandTop = sandDepth + rockTop;
        dirtTop = dirtDepth + sandTop;
        grassTop = dirtTop + 1;
    }

    public void HandleMessage(Chunk map)
    {
        int height = Chunk.Size.Y;
        int width = Chunk.Size.X;
        int length = Chunk.Size.Z;
        for (byte y = 0; y < height; y++)
        {
            for (byte x = 0; x < width; x++)
            {
                for (byte z = 0; z < length; z++)
                {
                    BlockType type;
                    // Tests run lowest band first, so each y takes the first band whose top is
                    // above it.
                    if (y < lavaTop)
                    {
                        type = BlockType.XYZ_Lava;
                    }
                    else if (y < rockTop)
                    {
                        type = BlockType.XYZ_Rock;
                    }
                    else if (y < sandTop)
                    {
                        type = BlockType.XYZ_Sand;
                    }
                    else if (y < dirtTop)
                    {
                        type = BlockType.XYZ_Dirt;
                    }
                    else if (y < grassTop)
                    {
                        type = BlockType.XYZ_Grass;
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
