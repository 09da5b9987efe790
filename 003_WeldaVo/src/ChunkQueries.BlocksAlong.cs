using System.Collections.Generic;
using Microsoft.Xna.Framework;
using WeldaVo.Guncraft;

internal static partial class ChunkQueries
{
    internal static IEnumerable<BlockPlacement> GetBlocksAlong(Vector3 start, Vector3 end)
    {
        Chunk chunk = null;
        uint chunkX = uint.MaxValue;
        uint chunkZ = uint.MaxValue;
        Segment segment = new Segment(start, end);
        while (!segment.Finished)
        {
            BlockPos position = StepVoxelRay(ref segment);
            BlockState state;
            if (position.Y > Chunk.Max.Y)
            {
                state = BlockState.EmptyState;
            }
            else
            {
                uint x = position.X / Chunk.Size.X;
                uint z = position.Z / Chunk.Size.Z;
                if (x != chunkX || z != chunkZ)
                {
                    chunkX = x;
                    chunkZ = z;
                    chunk = Chunks.GetChunk(chunkX, chunkZ);
                }
                state = chunk != null
                          ? chunk.BlockAt((byte)(position.X % Chunk.Size.X), (byte)(position.Y % Chunk.Size.Y),
                                   (byte)(position.Z % Chunk.Size.Z), false)
                          : BlockState.EmptyState;
            }
            yield return new BlockPlacement(position, state);
        }
    }
}
