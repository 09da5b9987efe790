/*
 * Builds a layered arena chunk. The outer loop variable x walks the chunk height (Size.Y), and the
 * values written are placed as SetBlock(z, dropy, y), so loop x becomes height. From the bottom
 * there is lava for a quarter of the height, then rock up to half, then one layer whose block type
 * comes from the chunk index. Above that is a layer of sand only around the chunk's border, then
 * air.
 */
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft;

internal sealed class LayeredArenaGenerator : IMessageHandler
{
    public LayeredArenaGenerator()
    {
    }

    public void HandleMessage(Chunk map)
    {
        int wmap = Chunk.Size.Y;
        int hmap = Chunk.Size.X;
        int lmap = Chunk.Size.Z;
        for (byte x = 0; x < wmap; x++)
        {
            for (byte z = 0; z < hmap; z++)
            {
                for (byte y = 0; y < lmap; y++)
                {

                    BlockType type;
                    if (x < wmap / 4)
                    {
                        type = BlockType.XYZ_Lava;
                    }
                    else if (x < wmap / 2)
                    {
                        type = BlockType.XYZ_Rock;
                    }
                    else if (x == wmap / 2)
                    {
                        // Even Index.X uses X xor Y and odd uses X / (Y + 1). E.g. index (4, 1)
                        // gives 5, and (5, 1) gives 2.
                        uint number = (map.Index.X & 1) == 0 ? map.Index.X ^ map.Index.Y : map.Index.X / (map.Index.Y + 1);
                        // The remainder keeps the value in 0 to 252 before it is cast to a block
                        // type.
                        type = (BlockType)(byte)(number % 253);
                    }
                    else if (x == (wmap / 2) + 1)
                    {
                        if (z == 0 || z == hmap - 1 || y == 0 || y == lmap - 1)
                        {
                            type = BlockType.XYZ_Sand;
                        }
                        else
                        {
                            type = BlockType.XYZ_None;
                        }
                    }
                    else
                    {
                        type = BlockType.XYZ_None;
                    }
                    // For even Index.Z each layer above 1 is written one lower. Because layers go
                    // upward, the layer at height h overwrites the one written at h - 1.
                    byte dropy = (byte)((map.Index.Z & 1) == 0 && (x > 1) ? x - 1 : x);
                    BlockState block = BlockState.EmptyState;
                    block.BlockType = type;
                    map.SetBlock(z, dropy, y, block); //note every other losange is 1 y lower
                }
            }
        }
    }
}
