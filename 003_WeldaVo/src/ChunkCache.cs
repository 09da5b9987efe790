/*
 * Holds the loaded world chunks keyed by chunk coordinates and runs operations over the whole set.
 * It reads a chunk's block types and state bits from a binary stream, removes chunks, clears
 * shared per-world queues, strips spawn blocks and links each chunk to its eight neighbours.
 * Lookups go through GetChunk, and ComputeKey from the base map supplies the key. ResetChunks
 * clears the static ChunkQueries collections along with the map and the chunk pool, so those
 * shared collections are emptied whenever the chunks are. BuildRegistry and LinkNeighbours walk
 * Values, so they only see chunks already in the map when they run.
 */
using System;
using System.IO;
using System.Windows.Forms;
using WeldaVo.Guncraft;

sealed partial class ChunkCache : KeyedChunkMap<Chunk>
{
    public ChunkCache() { }
    /// <summary>
    /// Removes a chunk only when GetChunk finds one at these coordinates and its ComputeKey key is
    /// present in the map. Otherwise it returns without doing anything, so removing a missing chunk
    /// is a no-op.
    /// </summary>
    internal override void RemoveChunkAt(uint x, uint z)
    {
        var chunk = GetChunk(x, z);
        if (chunk == null)
        {
            return;
        }
        var chunkIndex = ComputeKey(x, z);
        if (ContainsKey(chunkIndex))
        {
            base.RemoveChunkAt(x, z);
        }
    }

    /// <summary>
    /// Passes the block position's X and Z unchanged to GetChunk as chunk coordinates.
    /// </summary>
    internal Chunk ChunkAt(BlockPos position)
    {
        return GetChunk(position.X, position.Z);
    }

    /// <summary>
    /// Fills a new chunk from two byte layers. The first layer holds one block type per byte. From
    /// version 2 on, a second layer follows with one state byte per block. Both layers must be read
    /// in this order because they sit back to back in the stream.
    /// </summary>
    void ReadChunkData(BlockPos position, BinaryReader reader, uint version)
    {
        int blockIndex;
        var chunk = Chunk.Create(position);
        var compressedByteIndex = 0;
        blockIndex = 0;
        // Version 3 and later store Chunk.Size.Y bytes per column. Older data stores 255 bytes per
        // column, of which only the lower 128 are kept (see the skip below).
        var height = version >= 3
                     ? Chunk.Size.Y
                     : 255;
        var data = reader.ReadBytes(Chunk.Size.X*height*Chunk.Size.Z);
        for (var byteIndex = 0; byteIndex < data.Length; byteIndex++)
        {
            chunk.Blocks[blockIndex++].BlockType = (WeldaVo.Guncraft.model.BlockType)data[byteIndex];
            // IsDirty can only keep its value or turn false. It is ANDed with BlockTable's IsEmpty
            // for each block type, so a single non-empty block clears it for the rest of the
            // chunk.
            chunk.IsDirty = chunk.IsDirty && BlockTable.Blocks[data[byteIndex]].IsEmpty;
            if (version >= 3)
            {
                continue;
            }
            // Before version 3, after every 128 stored bytes the read index skips ahead. When the
            // counter reaches 128 at byteIndex 127, the index jumps to 254, and the loop step
            // makes it 255. Bytes 128..254 of each 255-byte column are therefore dropped, and
            // blockIndex advances by only 128 per column.
            compressedByteIndex++;
            if (compressedByteIndex != 128)
            {
                continue;
            }
            compressedByteIndex = 0;
            byteIndex += 127;
        }
        if (version >= 2)
        {
            blockIndex = 0;
            compressedByteIndex = 0;
            data = reader.ReadBytes(Chunk.Size.X*height*Chunk.Size.Z);
            // Unlike the first loop, blockIndex advances in the loop header here. The same
            // 128-kept, 127-skipped pattern applies to pre-version-3 data.
            for (var byteIndex = 0; byteIndex < data.Length; byteIndex++, blockIndex++)
            {
                chunk.Blocks[blockIndex].Bits = data[byteIndex];
                // Data older than version 18 swaps levels 1 and 3. A stored 1 becomes 3, a stored
                // 3 becomes 1, and every other level is kept as read.
                if (version < 18)
                {
                    if (chunk.Blocks[blockIndex].GetLevel() == 1)
                    {
                        chunk.Blocks[blockIndex].SetLevel(3);
                    }
                    else
                    if ( chunk.Blocks[blockIndex].GetLevel() == 3)
                    {
                        chunk.Blocks[blockIndex].SetLevel(1);
                    }
                }
                // In these two game modes, every loaded block is made invisible regardless of what
                // its stored bits say.
                if (GlobalState.DefaultInput.Mode == GameMode.HideAndACeek || GlobalState.DefaultInput.Mode == GameMode.MeteorSurvival)
                {
                    chunk.Blocks[blockIndex].SetVisible(false);
                }
                if (version >= 3)
                {
                    continue;
                }
                compressedByteIndex++;
                if (compressedByteIndex != 128)
                {
                    continue;
                }
                compressedByteIndex = 0;
                byteIndex += 127;
            }
        }

        // Bounds are recalculated only after both layers are in place, because they depend on the
        // final block types and bits.
        chunk.RecalculateBounds();
    }

    /// <summary>
    /// Replaces ChunkQueries.Partitioner with a new CheckerArenaGenerator and passes it every chunk
    /// currently in the map. Chunks added later are not given to it by this method.
    /// </summary>
    internal void BuildRegistry()
    {
        ChunkQueries.Partitioner = new CheckerArenaGenerator();
        foreach (var chunk in Values)
        {
            ChunkQueries.Partitioner.HandleMessage(chunk);
        }
    }

    /// <summary>
    /// Empties the shared ChunkQueries collections, then this map, then the chunk pool, and finally
    /// forces a garbage collection.
    /// </summary>
    internal void ResetChunks()
    {
        ChunkQueries.DelayedBlocks.Clear();

        ChunkQueries.EffectSlots.Clear();

        ChunkQueries.ScheduledEffects.Clear();

        ChunkQueries.RacePowerUpTimers.Clear();

        ChunkQueries.ScheduledRegions.Clear();

        ChunkQueries.CompletedRegions.Clear();

        ChunkQueries.PendingCells.Clear();
        Clear();

        Chunk.ResetPool();

        GC.Collect();
    }

    /// <summary>
    /// Replaces every red or blue spawn block in every chunk with BlockState.EmptyState. It then
    /// shows the number replaced in a message box, formatted into the DenyMessages.Message1000
    /// text.
    /// </summary>
    internal void CountSpawnBlocks()
    {
        var spawnBlockCount = 0;
        int x;
        int z;
        int columnStart;
        foreach (var chunk in Values)
        {
            for (x = 0; x < Chunk.Size.X; x++)
            {
                for (z = 0; z < Chunk.Size.Z; z++)
                {
                    // Blocks are laid out column by column: x selects a slab of
                    // Chunk.FlattenOffset entries, z a column of Chunk.Size.Y entries, and y is
                    // the fastest-changing index.
                    columnStart = x*Chunk.FlattenOffset + z*Chunk.Size.Y;
                    for (var y = 0; y < Chunk.Size.Y; y++)
                    {
                        if ( chunk.Blocks[columnStart + y].BlockType != WeldaVo.Guncraft.model.BlockType.XYZ_RedSpawn && chunk.Blocks[columnStart + y].BlockType !=
                             WeldaVo.Guncraft.model.BlockType.XYZ_BlueSpawn)
                        {
                            continue;
                        }
                        // Assigning through the ref replaces the array element itself rather than
                        // a local copy.
                        ref var block = ref chunk.Blocks[columnStart + y];
                        block = BlockState.EmptyState;
                        spawnBlockCount++;
                    }
                }
            }
        }

        AppState.ShowMessage(string.Format(DenyMessages.Message1000(), spawnBlockCount), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None);
    }

    /// <summary>
    /// Treats Index.Z + 1 as east and Index.X - 1 as north. Each link is written in both
    /// directions, so a chunk linked from its neighbour's side already has its pointer set and is
    /// skipped. A missing neighbour leaves that link null, and a later call can fill it once the
    /// neighbour is in the map.
    /// </summary>
    internal void LinkNeighbours()
    {
        foreach (var chunk in Values)
        {
            if (chunk.EastChunk == null)
            {
                var east = GetChunk(chunk.Index.X, chunk.Index.Z + 1);
                if (east != null)
                {
                    chunk.EastChunk = east;
                    east.WestChunk = chunk;
                }
            }

            if (chunk.NorthEastChunk == null)
            {
                var northEast = GetChunk(chunk.Index.X - 1, chunk.Index.Z + 1);
                if (northEast != null)
                {
                    chunk.NorthEastChunk = northEast;
                    northEast.SouthWestChunk = chunk;
                }
            }

            if (chunk.NorthChunk == null)
            {
                var north = GetChunk(chunk.Index.X - 1, chunk.Index.Z);
                if (north != null)
                {
                    chunk.NorthChunk = north;
                    north.SouthChunk = chunk;
                }
            }

            if (chunk.NorthWestChunk == null)
            {
                var northWest = GetChunk(chunk.Index.X - 1, chunk.Index.Z - 1);
                if (northWest != null)
                {
                    chunk.NorthWestChunk = northWest;
                    northWest.SouthEastChunk = chunk;
                }
            }

            if (chunk.WestChunk == null)
            {
                var west = GetChunk(chunk.Index.X, chunk.Index.Z - 1);
                if (west != null)
                {
                    chunk.WestChunk = west;
                    west.EastChunk = chunk;
                }
            }

            if (chunk.SouthWestChunk == null)
            {
                var southWest = GetChunk(chunk.Index.X + 1, chunk.Index.Z - 1);
                if (southWest != null)
                {
                    chunk.SouthWestChunk = southWest;
                    southWest.NorthEastChunk = chunk;
                }
            }

            if (chunk.SouthChunk == null)
            {
                var south = GetChunk(chunk.Index.X + 1, chunk.Index.Z);
                if (south != null)
                {
                    chunk.SouthChunk = south;
                    south.NorthChunk = chunk;
                }
            }

            // The last direction uses continue instead of a nested block because nothing else
            // follows in the loop body.
            if (chunk.SouthEastChunk != null)
            {
                continue;
            }

            var southEast = GetChunk(chunk.Index.X + 1, chunk.Index.Z + 1);
            if (southEast != null)
            {
                chunk.SouthEastChunk = southEast;
                southEast.NorthWestChunk = chunk;
            }
        }
    }
}
