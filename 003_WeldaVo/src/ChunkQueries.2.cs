using System.Collections.Generic;
using Microsoft.Xna.Framework;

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
            if (position.Y > Chunk.MaxLocal.Y)
            {
                state = BlockState.EmptyState;
            }
            else
            {
                uint x = position.X / Chunk.DefaultSize.X;
                uint z = position.Z / Chunk.DefaultSize.Z;
                if (x != chunkX || z != chunkZ)
                {
                    chunkX = x;
                    chunkZ = z;
                    chunk = Chunks.RemoveChunkAt(chunkX, chunkZ);
                }
                state = chunk != null
                          ? chunk.GetBlockLocal((byte)(position.X % Chunk.DefaultSize.X), (byte)(position.Y % Chunk.DefaultSize.Y),
                                   (byte)(position.Z % Chunk.DefaultSize.Z), false)
                          : BlockState.EmptyState;
            }
            yield return new BlockPlacement(position, state);
        }
    }
}
