/*
 * Builds one-layer arena chunks. The bottom layer is a checkerboard of metal and obsidian, and
 * every block above it is air. Chunks whose X or Z index is 1000 get stone lines along two
 * opposite edges, which forms a cross of stone lines through the map. The chunk at (1000, 1000)
 * then gets a tree and a rock figure at its middle. The loop has to run first, because it writes
 * every block and would overwrite those marks.
 */
using System;

namespace WeldaVo.Guncraft.model.terrain {
    class GridWithCenter : IChunkGenerator {
        #region IChunkGenerator Members
        public void Generate(Chunk chunk) {
            int maxY = Chunk.Size.Y, maxX = Chunk.Size.X, maxZ = Chunk.Size.Z;

            for (byte y = 0; y < maxY; y++)
                for (byte x = 0; x < maxX; x++)
                    for (byte z = 0; z < maxZ; z++) {
                        BlockType block;
                        if (y < 1) {
                            // Neighbouring cells always differ in x + z parity, so metal and
                            // obsidian alternate.
                            block = (x + z) % 2 == 0 ? BlockType.XYZ_Metal : BlockType.XYZ_Obsidian;
                            if (chunk.Index.X == 1000 || chunk.Index.Z == 1000) {
                                // The X test is checked first. In the (1000, 1000) chunk, the x
                                // edges become stone, and z-edge cells that are not on an x edge
                                // fall through to the Z branch.
                                if (chunk.Index.X == 1000 && (x == 0 || x == maxX - 1)) {
                                    block = BlockType.XYZ_Stone;
                                }
                                else if (chunk.Index.Z == 1000 && (z == 0 || z == maxZ - 1)) {
                                    block = BlockType.XYZ_Stone;
                                }
                            }
                        } else {
                            block = BlockType.XYZ_None;
                        }

                        chunk.SetBlock(x, y, z, new Block(block));
                    }

            if (chunk.Index.X == 1000 && chunk.Index.Z == 1000) {
                // Integer halving: a chunk 16 wide gives mx = 8.
                byte mx = (byte)(maxX / 2);
                byte mz = (byte)(maxZ / 2);
                chunk.SetBlock(mx, 0, mz, new Block(BlockType.XYZ_Tree));

                // A stem of rocks runs from mz+1 to mz+6 in the tree's column. This only stays
                // inside the chunk if mz+6 is below maxZ (for maxZ 16, 14 < 16), and the byte
                // casts in the later rows need mx to be at least 3.
                chunk.SetBlock(mx, 0, (byte)(mz + 1), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock(mx, 0, (byte)(mz + 2), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock(mx, 0, (byte)(mz + 3), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock(mx, 0, (byte)(mz + 4), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock(mx, 0, (byte)(mz + 5), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock(mx, 0, (byte)(mz + 6), new Block(BlockType.XYZ_Rock));

                // The rows widen toward the tree: mz+5 covers mx±1, mz+4 covers mx±2, and mz+3
                // covers mx±3. Together with the stem's tip at mz+6, they form a triangle that
                // narrows away from the tree.
                chunk.SetBlock((byte)(mx + 1), 0, (byte)(mz + 5), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock((byte)(mx - 1), 0, (byte)(mz + 5), new Block(BlockType.XYZ_Rock));

                chunk.SetBlock((byte)(mx + 2), 0, (byte)(mz + 4), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock((byte)(mx - 2), 0, (byte)(mz + 4), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock((byte)(mx + 1), 0, (byte)(mz + 4), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock((byte)(mx - 1), 0, (byte)(mz + 4), new Block(BlockType.XYZ_Rock));

                chunk.SetBlock((byte)(mx + 3), 0, (byte)(mz + 3), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock((byte)(mx - 3), 0, (byte)(mz + 3), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock((byte)(mx + 2), 0, (byte)(mz + 3), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock((byte)(mx - 2), 0, (byte)(mz + 3), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock((byte)(mx + 1), 0, (byte)(mz + 3), new Block(BlockType.XYZ_Rock));
                chunk.SetBlock((byte)(mx - 1), 0, (byte)(mz + 3), new Block(BlockType.XYZ_Rock));
            }
        }
        #endregion
    }
}
