/*
 * Fills a chunk from the bottom up: lava in the lowest quarter, rock up to mid-height, then one
 * layer whose type comes from the chunk position. Above that sits a sand rim on the edges, and
 * everything else is empty.
 */
using System;
using WeldaVo.Guncraft.model;

internal sealed class WorldGenerator : GeneratorBase {

    public void Generate(Chunk chunk) {
        byte x, y, z;
        int width = Chunk.ChunkSize.X;
        int depth = Chunk.ChunkSize.Z;
        int height = Chunk.ChunkSize.Y;
        
        for (y = 0; y < height; y++) {
            for (x = 0; x < width; x++) {
                for (z = 0; z < depth; z++) {
                    BlockState block = BlockState.Empty;
                    if (y < height / 4) {
                        block.Type = BlockType.XYZ_Lava;
                    } else if (y < height / 2) {
                        block.Type = BlockType.XYZ_Rock;
                    } else if (y == height / 2) {
                        // Even X gives X ^ Y, and odd X gives X / (Y + 1); for X=4 and Y=1 the
                        // layer gets type 5.
                        uint rnd = (chunk.Position.X & 1u) == 0 
                            ? chunk.Position.X ^ chunk.Position.Y
                            : chunk.Position.X / (chunk.Position.Y + 1u);
                        
                        block.Type = (BlockType)(byte)(rnd % 253);
                    } else if (y == height / 2 + 1 && (x == 0 || x == width - 1 || z == 0 || z == depth - 1)) {
                        block.Type = BlockType.XYZ_Sand;
                    } else {
                        block.Type = BlockType.XYZ_None;
                    }
                    
                    // In chunks with even Z, layers above 1 are written one lower, so layer 2
                    // overwrites layer 1 and the top slot is not written.
                    byte cY = (byte)((chunk.Position.Z & 1u) == 0 && y > 1 ? y - 1 : y);
                    chunk.SetBlockNow(x, cY, z, block);
                }
            }
        }
    }
}
