using System;
using System.IO;
using System.Windows.Forms;

sealed class ChunkCache : KeyedChunkMap<Chunk>
{
    public ChunkCache() { }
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

    internal Chunk ChunkAt(BlockPos position)
    {
        return GetChunk(position.nb, position.nd);
    }

    void ReadChunkData(BlockPos position, BinaryReader reader, uint version)
    {
        int blockIndex;
        var chunk = Chunk.Acquire(position);
        var compressedByteIndex = 0;
        blockIndex = 0;
        var height = version >= 3
                     ? Chunk.DefaultSize.mg
                     : 255;
        var data = reader.ReadBytes(Chunk.DefaultSize.mf*height*Chunk.DefaultSize.mh);
        for (var byteIndex = 0; byteIndex < data.Length; byteIndex++)
        {
            chunk.Blocks[blockIndex++].BlockType = (WeldaVo.Guncraft.model.BlockType)data[byteIndex];
            chunk.IsDirty = chunk.IsDirty && BlockTable.pc[data[byteIndex]].pz;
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
        if (version >= 2)
        {
            blockIndex = 0;
            compressedByteIndex = 0;
            data = reader.ReadBytes(Chunk.DefaultSize.mf*height*Chunk.DefaultSize.mh);
            for (var byteIndex = 0; byteIndex < data.Length; byteIndex++, blockIndex++)
            {
                chunk.Blocks[blockIndex].Bits = data[byteIndex];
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
                if (GlobalState.DefaultInput.sz == GameMode.HideAndACeek || GlobalState.DefaultInput.sz == GameMode.MeteorSurvival)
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

        chunk.RecalculateBounds();
    }

    internal void BuildRegistry()
    {
        ChunkQueries.Partitioner = new CheckerArenaGenerator();
        foreach (var chunk in Values)
        {
            ChunkQueries.Partitioner.HandleMessage(chunk);
        }
    }

    internal void ResetChunks()
    {
        ChunkQueries.DelayedBlocks.Clear();

        ChunkQueries.css.Clear();

        ChunkQueries.ScheduledEffects.Clear();

        ChunkQueries.RacePowerUpTimers.Clear();

        ChunkQueries.ScheduledRegions.Clear();

        ChunkQueries.CompletedRegions.Clear();

        ChunkQueries.csv.Clear();
        Clear();

        Chunk.ResetPool();

        GC.Collect();
    }

    internal void CountSpawnBlocks()
    {
        var spawnBlockCount = 0;
        int x;
        int z;
        int columnStart;
        foreach (var chunk in Values)
        {
            for (x = 0; x < Chunk.DefaultSize.mf; x++)
            {
                for (z = 0; z < Chunk.DefaultSize.mh; z++)
                {
                    columnStart = x*Chunk.LayerStride + z*Chunk.DefaultSize.mg;
                    for (var y = 0; y < Chunk.DefaultSize.mg; y++)
                    {
                        if ( chunk.Blocks[columnStart + y].BlockType != WeldaVo.Guncraft.model.BlockType.XYZ_RedSpawn && chunk.Blocks[columnStart + y].BlockType !=
                             WeldaVo.Guncraft.model.BlockType.XYZ_BlueSpawn)
                        {
                            continue;
                        }
                        ref var block = ref chunk.Blocks[columnStart + y];
                        block = BlockState.EmptyState;
                        spawnBlockCount++;
                    }
                }
            }
        }

        AppState.ShowMessage(string.Format(DenyMessages.bxp(), spawnBlockCount), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.None);
    }

    internal void LinkNeighbours()
    {
        foreach (var chunk in Values)
        {
            if (chunk.EastChunk == null)
            {
                var east = GetChunk(chunk.Coordinate.nb, chunk.Coordinate.nd + 1);
                if (east != null)
                {
                    chunk.EastChunk = east;
                    east.WestChunk = chunk;
                }
            }

            if (chunk.NorthEastChunk == null)
            {
                var northEast = GetChunk(chunk.Coordinate.nb - 1, chunk.Coordinate.nd + 1);
                if (northEast != null)
                {
                    chunk.NorthEastChunk = northEast;
                    northEast.SouthWestChunk = chunk;
                }
            }

            if (chunk.NorthChunk == null)
            {
                var north = GetChunk(chunk.Coordinate.nb - 1, chunk.Coordinate.nd);
                if (north != null)
                {
                    chunk.NorthChunk = north;
                    north.SouthChunk = chunk;
                }
            }

            if (chunk.NorthWestChunk == null)
            {
                var northWest = GetChunk(chunk.Coordinate.nb - 1, chunk.Coordinate.nd - 1);
                if (northWest != null)
                {
                    chunk.NorthWestChunk = northWest;
                    northWest.SouthEastChunk = chunk;
                }
            }

            if (chunk.WestChunk == null)
            {
                var west = GetChunk(chunk.Coordinate.nb, chunk.Coordinate.nd - 1);
                if (west != null)
                {
                    chunk.WestChunk = west;
                    west.EastChunk = chunk;
                }
            }

            if (chunk.SouthWestChunk == null)
            {
                var southWest = GetChunk(chunk.Coordinate.nb + 1, chunk.Coordinate.nd - 1);
                if (southWest != null)
                {
                    chunk.SouthWestChunk = southWest;
                    southWest.NorthEastChunk = chunk;
                }
            }

            if (chunk.SouthChunk == null)
            {
                var south = GetChunk(chunk.Coordinate.nb + 1, chunk.Coordinate.nd);
                if (south != null)
                {
                    chunk.SouthChunk = south;
                    south.NorthChunk = chunk;
                }
            }

            if (chunk.SouthEastChunk != null)
            {
                continue;
            }

            var southEast = GetChunk(chunk.Coordinate.nb + 1, chunk.Coordinate.nd + 1);
            if (southEast != null)
            {
                chunk.SouthEastChunk = southEast;
                southEast.NorthWestChunk = chunk;
            }
        }
    }
}
