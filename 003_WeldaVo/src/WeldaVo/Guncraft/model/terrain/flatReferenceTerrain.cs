/*
 * Builds layered reference chunks. Lava fills the lowest quarter of the height and rock fills up
 * to half, with one surface layer at half height. That surface's block type comes from the chunk
 * index, and a sand rim sits one level above it along the chunk border. Everything above is air.
 * Chunks with an even Z index are written one level lower.
 */
using System;

namespace WeldaVo.Guncraft.model.terrain {
    /// <summary>
    /// Simple Terrain with some standard rules
    /// </summary>
    class FlatReferenceTerrain : IChunkGenerator {

        #region IChunkGenerator Members

        public void Generate(Chunk chunk) {
            int maxY = Chunk.Size.Y, maxX = Chunk.Size.X, maxZ = Chunk.Size.Z;

            for (byte y = 0; y < maxY; y++)
                for (byte x = 0; x < maxX; x++)
                    for (byte z = 0; z < maxZ; z++) {
                        Block block = Block.None;
                        if (y < maxY / 4)
                            block.Type = BlockType.XYZ_Lava;
                        else if (y < maxY / 2)
                            block.Type = BlockType.XYZ_Rock;
                        else if (y == maxY / 2) {
                            // Worked example: Index.X = 4 and Y = 1 gives 4 ^ 1 = 5. Odd X = 5
                            // with Y = 1 gives 5 / 2 = 2. The +1 keeps Y = 0 from dividing by
                            // zero.
                            uint noise = chunk.Index.X % 2 == 0 ? chunk.Index.X ^ chunk.Index.Y : chunk.Index.X / (chunk.Index.Y + 1);
                            // The remainder keeps the value between 0 and 253 before the byte cast
                            // picks a BlockType.
                            block.Type = (BlockType)(byte)(noise % 254u);
                        } else if (y == maxY / 2 + 1 && (x == 0 || x == maxX - 1 || z == 0 || z == maxZ - 1))
                            block.Type = BlockType.XYZ_Sand;
                        else
                            block.Type = BlockType.XYZ_None;

                        // Because y ascends, each shifted write overwrites the level below. Level
                        // 1 ends up holding what y = 2 computed, and the top level is never
                        // written.
                        byte top = (byte)(chunk.Index.Z % 2 == 0 && y > 1 ? y - 1 : y);
                        chunk.SetBlock(x, top, z, block);
                    }
        }
        #endregion
    }
}
