/*
 * Fills a chunk as a flat arena: the layer at y = 0 is a two-colour checkerboard and every block
 * above it is cleared. Chunks whose index has X or Z equal to 1000 get stone borders along the
 * matching edges. The chunk where both equal 1000 then gets a fixed pattern of one tree block and
 * rock blocks near its centre. The whole chunk is written first, so that pattern overwrites floor
 * blocks the loop has already laid.
 */
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft;

/// <summary>
/// Keeps no state between calls; each HandleMessage rewrites the given chunk in place.
/// </summary>
internal sealed class CheckerArenaGenerator : IMessageHandler
{
    public CheckerArenaGenerator()
    {
    }
    public void HandleMessage(Chunk map)
    {
        int width = Chunk.Size.X;
        int length = Chunk.Size.Z;
        int height = Chunk.Size.Y;
        // Loop counters are bytes, so each Chunk.Size dimension must be at most 255 or the counter
        // wraps before reaching the bound.
        for (byte y = 0; y < height; y++)
        {
            for (byte x = 0; x < width; x++)
            {
                for (byte z = 0; z < length; z++)
                {
                    BlockType type;
                    if (y < 1)
                    {
                        // The parity of x + z alternates per cell: (0,0) and (1,1) give metal,
                        // (1,0) and (0,1) give obsidian.
                        type = ((x + z) % 2 == 0)? BlockType.XYZ_Metal : BlockType.XYZ_Obsidian;
                        if ((map.Index.X == 1000 || map.Index.Z == 1000))
                        {
                            // The X and Z checks are separate, so a chunk matching both gets stone
                            // on all four edges of its floor.
                            if(map.Index.X == 1000)
                            {
                                if (x == 0 || x == width - 1)
                                {
                                    type = BlockType.XYZ_Stone;
                                }
                            }
                            if (map.Index.Z == 1000 && (z == 0 || z == length - 1))
                            {
                                type = BlockType.XYZ_Stone;
                            }
                        }
                    }
                    else
                    {
                        type = BlockType.XYZ_None;
                    }
                    map.SetBlock(x, y, z, new BlockState(type)); //drawing out the map
                }
            }
        }
        // Runs after the fill loop so these blocks replace floor cells rather than being
        // overwritten by them.
        if ((map.Index.X == 1000 && map.Index.Z == 1000))
        {
            // Integer halving: a width of 16 gives centre 8. The rock rows reach centerz + 6 and
            // centerx ± 3, so those offsets must fit inside the chunk.
            byte centerx = (byte)(width / 2);
            byte centerz = (byte)(length / 2);
            map.SetBlock(centerx, 0, centerz, new BlockState(BlockType.XYZ_Tree));
            // Rocks run in a line from centerz + 1 to centerz + 6. Beside that line the rows widen
            // to three blocks either side at centerz + 3, two at + 4 and one at + 5.
            map.SetBlock(centerx, 0, (byte)(centerz + 1), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock(centerx, 0, (byte)(centerz + 2), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock(centerx, 0, (byte)(centerz + 3), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock(centerx, 0, (byte)(centerz + 4), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock(centerx, 0, (byte)(centerz + 5), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock(centerx, 0, (byte)(centerz + 6), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx + 1), 0, (byte)(centerz + 5), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx - 1), 0, (byte)(centerz + 5), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx + 2), 0, (byte)(centerz + 4), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx - 2), 0, (byte)(centerz + 4), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx + 1), 0, (byte)(centerz + 4), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx - 1), 0, (byte)(centerz + 4), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx + 3), 0, (byte)(centerz + 3), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx - 3), 0, (byte)(centerz + 3), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx + 2), 0, (byte)(centerz + 3), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx - 2), 0, (byte)(centerz + 3), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx + 1), 0, (byte)(centerz + 3), new BlockState(BlockType.XYZ_Rock));
            map.SetBlock((byte)(centerx - 1), 0, (byte)(centerz + 3), new BlockState(BlockType.XYZ_Rock));
            
        }
    }
}
