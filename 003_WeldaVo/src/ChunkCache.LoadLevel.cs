/*
 * Loads a gzip-compressed binary level file into this chunk cache and into the static ChunkQueries
 * tables, and returns the map name. After the current chunks are reset, a uint version is read
 * first, and every later field is read only if that version includes it. Fields the loader does
 * not keep are still read and then discarded, so the stream stays aligned with the file layout.
 * The header, light cells, the region lists, the bounds boxes and the chunk height come first.
 * Then each chunk is passed to ReadChunkData and the chunks are linked, and the effect slots are
 * read last. After a read failure the error is logged, but the lookup indices are still rebuilt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zlib;
using Microsoft.Xna.Framework;
using WeldaVo.Guncraft;

internal sealed partial class ChunkCache : KeyedChunkMap<Chunk>
{
    /// <summary>
    /// Version gates appear in stream order, not version order: the version 9 pair comes after the
    /// version 11 flag, and the version 13 bytes come after the version 22 int. A new field must
    /// therefore be placed where the writer puts it, not by its version number.
    /// </summary>
    internal string LoadLevel(string path)
    {
        // Chunks are reset before the file is opened. File.Open sits outside the try, so a missing
        // or locked file throws out of this method with the cache already emptied.
        ResetChunks();
        using (FileStream file = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            // leaveOpen is false, so closing the GZip stream also closes the underlying file
            // stream.
            using (GZipStream zip = new GZipStream(file, CompressionMode.Decompress, CompressionLevel.Default, false))
            {
                BinaryReader reader = new BinaryReader(zip);
                // Any exception while reading is logged and the log is exported. Loading then goes
                // on to the index rebuild with whatever was read before the failure.
                try
                {
                    uint version = reader.ReadUInt32();
                    AppState.StorageFile.LogStatus(StringTable.Get(-916700250) + version + StringTable.Get(-916700234) + path + StringTable.Get(-916700219));

                    // Files before version 4 store no name, so the file name without its extension
                    // is used: a path ending in arena.lvl gives arena.
                    ChunkQueries.MapName = version >= 4 ? reader.ReadString() : Path.GetFileNameWithoutExtension(path);
                    // These flags and values are read only to advance the stream, and their values
                    // are dropped.
                    if (version >= 5)
                        reader.ReadBoolean();
                    if (version >= 8)
                        reader.ReadBoolean();
                    if (version >= 10)
                        reader.ReadBoolean();
                    if (version >= 11)
                        reader.ReadBoolean();
                    if (version >= 9)
                    {
                        reader.ReadInt32();
                        reader.ReadInt32();
                    }
                    if (version >= 15)
                    {
                        reader.ReadBoolean();
                        reader.ReadBoolean();
                        reader.ReadBoolean();
                    }

                    // light sources
                    ChunkQueries.PendingCells.Clear();
                    if (version >= 14)
                    {
                        int lightCount = reader.ReadInt32();
                        for (int n = 0; n < lightCount; n++)
                        {
                            // Each entry holds a position as three uints and a light-level byte.
                            // From version 16 a second position follows; older files get the fixed
                            // default position below.
                            BlockPos pos = new BlockPos(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
                            CellData cell = new CellData();
                            cell.LightLevel = reader.ReadByte();
                            cell.Position = version >= 16
                                ? new BlockPos(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32())
                                : new BlockPos(0u, 4u, 3u);
                            ChunkQueries.PendingCells.Add(Tuple.Create(pos, cell));
                        }
                    }

                    // Each scheduled region is two position lists, and each list is prefixed by
                    // its int count. One more int after all the regions is read and discarded.
                    ChunkQueries.ScheduledRegions.Clear();
                    if (version >= 19)
                    {
                        int regionCount = reader.ReadInt32();
                        for (int n = 0; n < regionCount; n++)
                        {
                            Tuple<List<BlockPos>, List<BlockPos>> region = Tuple.Create(new List<BlockPos>(), new List<BlockPos>());
                            ChunkQueries.ScheduledRegions.Add(region);
                            int firstCount = reader.ReadInt32();
                            for (int m = 0; m < firstCount; m++)
                                region.Item1.Add(new BlockPos(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32()));
                            int secondCount = reader.ReadInt32();
                            for (int m = 0; m < secondCount; m++)
                                region.Item2.Add(new BlockPos(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32()));
                        }
                        reader.ReadInt32();
                    }

                    // Completed regions use the same two-list layout as the scheduled regions, but
                    // have no trailing int.
                    ChunkQueries.CompletedRegions.Clear();
                    if (version >= 20)
                    {
                        int regionCount = reader.ReadInt32();
                        for (int n = 0; n < regionCount; n++)
                        {
                            Tuple<List<BlockPos>, List<BlockPos>> region = Tuple.Create(new List<BlockPos>(), new List<BlockPos>());
                            ChunkQueries.CompletedRegions.Add(region);
                            int firstCount = reader.ReadInt32();
                            for (int m = 0; m < firstCount; m++)
                                region.Item1.Add(new BlockPos(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32()));
                            int secondCount = reader.ReadInt32();
                            for (int m = 0; m < secondCount; m++)
                                region.Item2.Add(new BlockPos(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32()));
                        }
                    }

                    ChunkQueries.BoundsRegions.Clear();
                    if (version >= 21)
                    {
                        int boundsCount = reader.ReadInt32();
                        for (int n = 0; n < boundsCount; n++)
                        {
                            ChunkQueries.BoundsRegion bounds = new ChunkQueries.BoundsRegion();
                            // Min and Max are each three floats in X, Y, Z order. They are stored
                            // as read, with no check that Min lies below Max.
                            bounds.Min = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                            bounds.Max = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                            ChunkQueries.BoundsRegions.Add(bounds);
                        }
                    }
                    if (version >= 22)
                        reader.ReadInt32();
                    if (version >= 13)
                    {
                        for (int n = 0; n < 10; n++)
                            reader.ReadByte();
                    }
                    if (version >= 17)
                    {
                        reader.ReadSingle();
                        reader.ReadSingle();
                        reader.ReadSingle();
                        reader.ReadSingle();
                        reader.ReadInt32();
                    }

                    // Chunk height defaults to 128 before version 7. If it differs, the chunk pool
                    // is emptied and the height set, and all of this runs before any ReadChunkData
                    // call, so every chunk in this file is built at the new height.
                    byte size = version >= 7 ? reader.ReadByte() : (byte)128;
                    if (Chunk.Size.Y != size)
                    {
                        Chunk.ClearChunkPool();
                        Chunk.SetChunkHeight(size);
                    }

                    int chunkCount = reader.ReadInt32();
                    for (int n = 0; n < chunkCount; n++)
                    {
                        // Each chunk is its position followed by data that ReadChunkData takes
                        // from the same reader. That call must consume exactly the bytes the
                        // writer stored for this version, or every later field is misread.
                        BlockPos chunkPos = new BlockPos(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
                        ReadChunkData(chunkPos, reader, version);
                    }
                    // Neighbour links and map bounds are computed only after all chunks exist.
                    LinkNeighbours();
                    ChunkQueries.RecalculateMapBounds();

                    if (version >= 6)
                    {
                        int effectCount = reader.ReadInt32();
                        for (int n = 0; n < effectCount; n++)
                        {
                            EffectSource source = (EffectSource)reader.ReadByte();
                            BlockPos effectPos = new BlockPos(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
                            // The parameter byte exists from version 23, and older entries get 0.
                            // If a slot already exists at a position, the later entry is read and
                            // dropped, so the first one wins.
                            byte parameter = version >= 23 ? reader.ReadByte() : (byte)0;
                            if (!ChunkQueries.EffectSlots.ContainsKey(effectPos))
                                ChunkQueries.EffectSlots.Add(effectPos, new ChunkQueries.EffectSlot(source, parameter));
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppState.StorageFile.LogError(ex);
                    AppState.StorageFile.ExportToFile();
                }
                reader.Close();
                zip.Close();
            }
            file.Close();
        }

        // This runs even after a read error. With GlobalState.IsEnabled set, the flag and spawn
        // index is rebuilt; otherwise the special block lists are rebuilt.
        if (!GlobalState.IsEnabled)
            ChunkQueries.RebuildSpecialBlockLists();
        else
            ChunkQueries.RebuildFlagAndSpawnIndex();
        return ChunkQueries.MapName;
    }
}
