/*
 * Shared driver for noise-based terrain. HandleMessage visits every column of a chunk, turns its
 * local coordinates into seed-shifted world coordinates and hands them to the virtual BuildColumn.
 * Subclasses replace BuildColumn, while the default lays grass over rock. RandomSource is shared
 * by subclasses for tree and flower choices, so results depend on the order of its draws.
 * PlaceTrees and the private tree helpers add trunks and leaves without bounds-checking trunks.
 */
using System;
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.Managers.Terrain;

internal class TerrainGeneratorBase : IMessageHandler
{
    /// <summary>
    /// Every instance is seeded with the same ChunkQueries.RandomSeed, so two instances draw
    /// identical sequences.
    /// </summary>
    protected Random RandomSource = new Random(ChunkQueries.RandomSeed);

    public TerrainGeneratorBase()
    {
    }

    public virtual void HandleMessage(Chunk map)
    {
        for (byte x = 0; x < Chunk.Size.X; x++)
        {
            // Adds the low 16 bits of the seed to x, and the low 16 bits of 4294967295 minus the
            // seed to z. E.g. seed 5 shifts x by 5 and z by 65530. The uint sums wrap on overflow.
            uint xPos = map.Position.X + x + (ushort)ChunkQueries.RandomSeed;
            for (byte z = 0; z < Chunk.Size.Z; z++)
            {
                uint zPos = map.Position.Z + z + (ushort)(4294967295L - ChunkQueries.RandomSeed);
                BuildColumn(map, x, z, xPos, zPos);
            }
        }
    }

    protected virtual void BuildColumn(Chunk map, byte x, byte z, uint xPos, uint zPos)
    {
        float noise = PerlinSimplexNoise.noise(xPos * 0.0001f, zPos * 0.0001f) * 0.5f;
        noise += PerlinSimplexNoise.noise(xPos * 0.0005f, zPos * 0.0005f) * 0.25f;
        noise += PerlinSimplexNoise.noise(xPos * 0.005f, zPos * 0.005f) * 0.12f;
        float simplx = PerlinSimplexNoise.noise(xPos * 0.01f, zPos * 0.01f) * 0.12f;
        noise += simplx;
        // The finest octave's amplitude is simplx itself, so that detail is strongest where the
        // 0.01 noise is large.
        noise += PerlinSimplexNoise.noise(xPos * 0.03f, zPos * 0.03f) * simplx;

        float height = noise;
        height = height * 12f + 6;

        bool grass = true;
        // Declared outside the loop: cells above height keep XYZ_None, and since y only falls,
        // every cell from height down is reassigned.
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

            map.SetBlock(x, (byte)y, z, new BlockState(blockType));
        }
    }

    internal virtual void PlaceTrees(Chunk map, byte x, byte top, byte z)
    {
        // Trunk height is 4 to 6. The trunk is skipped when it would reach Max.Y, but leaves still
        // use that height.
        byte height = (byte)(4 + (byte)RandomSource.Next(3));
        if (top + height < Chunk.Max.Y)
        {
            for (byte y = top; y < (top + height); y++)
            {
                map.SetBlock(x, y, z, new BlockState(BlockType.XYZ_Tree));
            }
        }

        // The radius is 3 or 4. Each offset is Next(r) - Next(r), so r = 3 spreads leaves from -2
        // to +2. The loop bound calls Next(4) on every check, so the number of attempts is drawn
        // as it goes.
        int r = 3 + RandomSource.Next(2);
        for (int i = 0; i < 40 + RandomSource.Next(4); i++)
        {
            int x2 = x + RandomSource.Next(r) - RandomSource.Next(r);
            int y2 = top + height + RandomSource.Next(r) - RandomSource.Next(r);
            int z2 = z + RandomSource.Next(r) - RandomSource.Next(r);
            
            // Leaves only go into air cells. The index repeats the flattened layout x *
            // FlattenOffset + z * Size.Y + y.
            if(!map.IsOutOfBounds((byte)x2, (byte)y2, (byte)z2) && (byte)map.Blocks[x2 * Chunk.FlattenOffset + z2 * Chunk.Size.Y + y2].BlockType == 0)
                map.SetBlock((byte)x2, (byte)y2, (byte)z2, new BlockState(BlockType.XYZ_Leaves));
        }

    }

    private void GenFlowerTree(Chunk map, byte x, byte top, byte z, int height)
    {
        // Writes trunk cells from top up to top + height - 1 with no bounds check.
        for (byte y = top; y < top + height; y++)
        {
            map.SetBlock(x, y, z, new BlockState(BlockType.XYZ_Tree));
        }
    }

    private void MakeSimpleTreeTop(Chunk map, int replacex, int replacey, int replacez, int height)
    {
        // Layers run from replacey + height - 4 to replacey + height + 2. E.g. replacey 10 and
        // height 5 give layers 11 to 17, where 11 and 17 use radius 2 (5×5) and 12 to 16 use
        // radius 3 (7×7). Leaves overwrite whatever is in range, trunk included.
        int bottom = replacey + height - 4;
        int top = replacey + height + 3;
        int inbetweenprecent = 2;
        int radius = inbetweenprecent + 1;

        for (int ylevel = bottom; ylevel < top; ylevel++)
        {
             int currentRadius;

             if (ylevel > bottom && ylevel < (top - 1))
                 currentRadius = radius;
             else
                 currentRadius = inbetweenprecent;

             for (int xx = -currentRadius; xx < (currentRadius + 1); xx++)
             {
                 for (int zz = -currentRadius; zz < (currentRadius + 1); zz++)
                 {
                     if (!(map.IsOutOfBounds((byte)(replacex + xx), (byte)ylevel, (byte)(replacez + zz))))
                         map.SetBlock((byte)(replacex + xx), (byte)ylevel, (byte)(replacez + zz), new BlockState(BlockType.XYZ_Leaves));
                 }
             }
        }
        
    }
}
