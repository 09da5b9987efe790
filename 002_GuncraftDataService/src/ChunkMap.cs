/*
 * Loads, saves and reshapes a voxel world held as chunks keyed by packed X/Z grid positions.
 * LoadMapFromDialog picks a file and sends it by extension to one of three readers: a full
 * versioned map (LoadMap with LoadChunk), a relative block list placed on freshly generated
 * terrain, or a schematic (LoadSchematic). SaveMap writes the same three shapes through
 * WriteChunk, WriteChunkBlocks and WriteSchematic, so each reader must consume fields in exactly
 * the order its writer emits them. After any bulk change to the chunk set, the code calls
 * WorldManager.RecalculateWorldBounds and LinkChunkNeighbors so that bounds and neighbor links
 * match the new layout. Much of the state it touches is static and shared: WorldManager
 * collections, GameContext.Session and the loading progress on the game object.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BlockType = WeldaVo.Guncraft.model.BlockType;
using MinecraftBlock = WeldaVo.Guncraft.view.blocks.MinecraftBlock;

internal sealed class ChunkMap : CellGrid<Chunk>
{
    /// <summary>
    /// Returns early when no chunk is stored at x,z; otherwise it checks the packed key and hands
    /// removal to the base grid.
    /// </summary>
    internal override void RemoveCell(uint x, uint z)
    {
        Chunk chunk = GetCell(x, z);
        if (chunk == null)
            return;

        ulong k = PackKey(x, z);
        if (ContainsKey(k))
        {
            base.RemoveCell(x, z);
        }
    }

    /// <summary>
    /// Only X and Z of the point are used; its Y is ignored, so any point in a chunk column finds
    /// the same chunk.
    /// </summary>
    internal Chunk GetChunkAt(GridPoint b)
    {
        return GetCell(b.X, b.Z);
    }

    /// <summary>
    /// Shows the cursor while the open dialog is up, then picks a loader by the lowercased
    /// extension of the chosen file. The cursor is hidden and the loading flag is cleared at the
    /// end whether a file was loaded or the dialog was cancelled.
    /// </summary>
    internal void LoadMapFromDialog()
    {
        GameContext.GetGame().IsMouseVisible = true;

        string filePath = null;

        var openFileDialog = new System.Windows.Forms.OpenFileDialog();
        {
            openFileDialog.InitialDirectory = GameState2.GetDocumentsDirectory();
            // Which filter text is used depends on two session flags, checked in order: a pending
            // respawn wins over an open chat.
            openFileDialog.Filter = GameContext.Session.HasPendingRespawn ? ResourceStrings.ResolveString(474067343) : GameContext.Session.IsChatOpen ? ResourceStrings.ResolveString(474067429) : ResourceStrings.ResolveString(474068542);
            // WinForms FilterIndex counts from 1, so this preselects the fourth
            // description/pattern pair of the chosen filter.
            openFileDialog.FilterIndex = 4;
            openFileDialog.RestoreDirectory = true;
        }
        if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            if (openFileDialog.FileName != null)
                filePath = openFileDialog.FileName;
        }
        // filePath is still null when the dialog was cancelled or returned no name, so only the
        // cursor and loading reset at the end runs.
        if (filePath != null)
        {
            // Units and checkpoints are cleared before any branch runs, so none of the three load
            // paths keeps them from the previous world.
            GameContext.Session.Camera2.Clear();
            WorldManager.Checkpoints.Clear();
            // This extension is the same one SaveMap writes as a version-3 block list through
            // WriteChunkBlocks.
            if (System.IO.Path.GetExtension(filePath).ToLowerInvariant() == ResourceStrings.ResolveString(474067368))
            {
                // Resets block counters and the local player's editor selection flags. The
                // pending-respawn flag is set false here, while the schematic branch sets it true,
                // and that flag later decides which filter the open and save dialogs show.
                WorldManager.SolidBlockCount = 0;
                WorldManager.SolidBlockWeight = 0;
                GameContext.Session.GetLocalPlayer().EditorMinSelectionX = false;
                GameContext.Session.GetLocalPlayer().EditorMinSelectionZ = false;
                GameContext.Session.HasPendingRespawn = false;

                // Regenerates terrain in every chunk already present, so the listed blocks land on
                // fresh generated ground rather than on the previous world.
                ResetChunkIndex();
                var structure = new Structure();
                structure.FilePath = filePath;
                var initialDummy = structure;
                initialDummy.LoadFromFile();
                // Relative coordinates are anchored at the middle of chunk 1000 in X and Z. With a
                // chunk width of 16 that is 1000*16+8 = 16008, which is the same offset
                // WriteChunkBlocks subtracts, so coordinates round-trip.
                var offsetPos = new GridPoint((uint)(1000 * Chunk.ChunkSize.X + Chunk.ChunkSize.X / 2), 0u, (uint)(1000 * Chunk.ChunkSize.Z + Chunk.ChunkSize.Z / 2));

                foreach (KeyValuePair<BlockFace, Structure.BlockEntry> kvp in initialDummy.blocks)
                {
                    // The +1 on Y undoes the -1 applied when the list was written, so a stored Y
                    // of 0 lands on world Y 1. Negative relative X/Z values stay non-negative
                    // after adding the offset as long as they are no further away than the offset
                    // itself.
                    var fCoord = new GridPoint((uint)(offsetPos.X + kvp.Key.X), (uint)(offsetPos.Y + kvp.Key.Y + 1L), (uint)(offsetPos.Z + kvp.Key.Z));

                    // Only positions below the chunk height make the world grow; blocks above it
                    // still go to SetBlock without any expansion.
                    if (fCoord.Y < Chunk.ChunkSize.Y && fCoord.Y >= 0)
                    {
                        // Each ExpandBorders call adds at most one ring of chunks on the axes that
                        // are out of bounds, so a block two chunks past the edge takes two passes
                        // of this loop.
                        while (!WorldManager.IsPositionLoaded(fCoord.X, fCoord.Y, fCoord.Z))
                        {
                            ExpandBorders(fCoord.X < WorldManager.WorldBounds.Min.X || fCoord.X >= WorldManager.WorldBounds.Max.X, fCoord.Z < WorldManager.WorldBounds.Min.Z || fCoord.Z >= WorldManager.WorldBounds.Max.Z);
                        }
                    }
                    // The entry's variant becomes the block's flags byte.
                    WorldManager.SetBlock(fCoord, new BlockState(kvp.Value.Kind) { flags = kvp.Value.Variant });
                }
                // Every chunk is marked Ready only after all blocks are placed, including chunks
                // created by expansion.
                foreach (var chunk in Values)
                    chunk.State = ChunkState.Ready;
            }
            else if (System.IO.Path.GetExtension(filePath).ToLowerInvariant() == ResourceStrings.ResolveString(474067390))
            {
                // Schematic branch: the editor selection flags are reset, and the pending-respawn
                // flag is set, which switches later dialogs to their schematic filters.
                GameContext.Session.GetLocalPlayer().EditorMinSelectionX = false;
                GameContext.Session.GetLocalPlayer().EditorMinSelectionZ = false;
                GameContext.Session.HasPendingRespawn = true;

                ResetChunkIndex();
                // Same anchor as the block-list branch and WriteSchematicChunk, so schematic
                // coordinates are relative to the middle of chunk 1000.
                var offsetPos = new GridPoint((uint)(1000 * Chunk.ChunkSize.X + Chunk.ChunkSize.X / 2), 0u, (uint)(1000 * Chunk.ChunkSize.Z + Chunk.ChunkSize.Z / 2));
                LoadSchematic(filePath, offsetPos);
            }
            else
            {
                // Any other extension is read as a full map, with the loading screen and progress
                // shown while LoadMap runs.
                GameContext.GetGame().SetLoading(true);
                GameContext.GetGame().ShowLoadingProgress = true;
                GameContext.Session.HasPendingRespawn = false;
                LoadMap(filePath);
            }
        }

        GameContext.GetGame().IsMouseVisible = false;
        GameContext.GetGame().SetLoading(false);
    }

    /// <summary>
    /// Clears the world, then reads a gzip stream whose fields are gated on the stored version: a
    /// field is read only when the version is at least the one that introduced it, and older files
    /// get defaults instead. The read order must mirror SaveMap's version-23 writer field for
    /// field. Returns the resulting map name.
    /// </summary>
    internal string LoadMap(string filePath)
    {
        // Clearing happens before the file is opened, so a missing file or a failed read leaves an
        // empty world, not the previous one.
        ClearWorldData();

        using (var file = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
        using (var gzip = new Ionic.Zlib.GZipStream(file, Ionic.Zlib.CompressionMode.Decompress, Ionic.Zlib.CompressionLevel.Default, false))
        {
            var reader = new System.IO.BinaryReader(gzip);
            try
            {
                // Versions 1 through 23 are accepted. Anything else only shows a message and
                // resets the renderer, but execution still continues to the progress and
                // special-block steps below.
                var version = reader.ReadUInt32();
                if (version > 23u)
                {
                    GameState2.ShowMessage(ResourceStrings2.VersionNotSupportedMessage(), ResourceStrings.ResolveString(474067265), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    ((ChunkRenderer)GameContext.Session.Hud).Reset();
                }
                else if (version < 1u)
                {
                    GameState2.ShowMessage(ResourceStrings2.InvalidVersionMessage(), ResourceStrings.ResolveString(474067265), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    ((ChunkRenderer)GameContext.Session.Hud).Reset();
                }
                else
                {
                    GameState2.Log.BufferStatus(string.Concat(new object[] { ResourceStrings.ResolveString(474067289), version, ResourceStrings.ResolveString(474067305), filePath, ResourceStrings.ResolveString(474080190) }));

                    // Files before version 4 carry no name, so the file name without its extension
                    // is used.
                    var mapName = version >= 4u ? reader.ReadString() : System.IO.Path.GetFileNameWithoutExtension(filePath);
                    WorldManager.MapName = mapName;
                    // These flags and the two ints are read and discarded only to advance the
                    // stream. In a version-23 file they are the four booleans, the two limits and
                    // the three toggles SaveMap writes after the name; the reads follow file
                    // order, not version order.
                    if (version >= 5u)
                        reader.ReadBoolean();
                    if (version >= 8u)
                        reader.ReadBoolean();
                    if (version >= 10u)
                        reader.ReadBoolean();
                    if (version >= 11u)
                        reader.ReadBoolean();
                    if (version >= 9u)
                    {
                        reader.ReadInt32();
                        reader.ReadInt32();
                    }
                    if (version >= 15u)
                    {
                        reader.ReadBoolean();
                        reader.ReadBoolean();
                        reader.ReadBoolean();
                    }

                    // Checkpoints are cleared again, so a file before version 14 ends up with
                    // none.
                    WorldManager.Checkpoints.Clear();
                    if (version >= 14u)
                    {
                        var checkpointCount = reader.ReadInt32();
                        var index = 0;
                        while (index < checkpointCount)
                        {
                            // From version 16 each checkpoint carries its own scale. Older records
                            // get the fixed scale (0,4,3).
                            if (version >= 16u)
                            {
                                var position = new GridPoint(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
                                var checkpoint = new CheckpointData();
                                checkpoint.Orientation = reader.ReadByte();
                                checkpoint.Scale = new GridPoint(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
                                WorldManager.Checkpoints.Add(Tuple.Create(position, checkpoint));
                            }
                            else
                            {
                                var position = new GridPoint(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
                                var checkpoint = new CheckpointData();
                                checkpoint.Orientation = reader.ReadByte();
                                checkpoint.Scale = new GridPoint(0u, 4u, 3u);
                                WorldManager.Checkpoints.Add(Tuple.Create(position, checkpoint));
                            }
                            ++index;
                        }
                    }
                    // Pairs are emptied and the texture index is reset first, so files before
                    // version 19 load with no pairs and index 0.
                    WorldManager.BlockPairs.Clear();
                    SpriteHelper.currentTextureIndex = 0;
                    if (version >= 19u)
                    {
                        var pairCount = reader.ReadInt32();
                        for (var index = 0; index < pairCount; index++)
                        {
                            // The new pair is appended and then addressed by the loop index, which
                            // only lines up because the list was emptied just above.
                            WorldManager.BlockPairs.Add(Tuple.Create(new List<GridPoint>(), new List<GridPoint>()));

                            var firstCount = reader.ReadInt32();
                            for (var i = 0; i < firstCount; ++i)
                            {
                                WorldManager.BlockPairs[index].Item1.Add(new GridPoint(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32()));
                            }
                            var secondCount = reader.ReadInt32();
                            for (var j = 0; j < secondCount; ++j)
                            {
                                WorldManager.BlockPairs[index].Item2.Add(new GridPoint(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32()));
                            }
                        }
                        // The texture index follows the pair list, mirroring the order in SaveMap.
                        var textureIndex = reader.ReadInt32();
                        SpriteHelper.currentTextureIndex = textureIndex;
                    }
                    // Pending pairs use the same layout as block pairs: a count, then per pair a
                    // count and XYZ uint triples for each side.
                    WorldManager.PendingBlockPairs.Clear();
                    if (version >= 20u)
                    {
                        var pendingPairCount = reader.ReadInt32();
                        for (var index = 0; index < pendingPairCount; index++)
                        {
                            WorldManager.PendingBlockPairs.Add(Tuple.Create(new List<GridPoint>(), new List<GridPoint>()));

                            var firstCount = reader.ReadInt32();
                            for (var i = 0; i < firstCount; ++i)
                            {
                                WorldManager.PendingBlockPairs[index].Item1.Add(new GridPoint(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32()));
                            }
                            var secondCount = reader.ReadInt32();
                            for (var j = 0; j < secondCount; ++j)
                            {
                                WorldManager.PendingBlockPairs[index].Item2.Add(new GridPoint(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32()));
                            }
                        }
                    }
                    // Each meteor region is six floats, center then size, and is present only from
                    // version 21.
                    WorldManager.MeteorBlocks.Clear();
                    if (version >= 21u)
                    {
                        var regionCount = reader.ReadInt32();
                        for (var i = 0; i < regionCount; i++)
                        {
                            var region = new WorldManager.BoxRegion();
                            region.Center = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                            region.Size = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                            WorldManager.MeteorBlocks.Add(region);
                        }
                    }
                    // The track id is an int from version 22, with ForestOne as the default before
                    // that; the chosen track is played right away.
                    if (version >= 22u)
                        WorldManager.CurrentMap = (MusicPlayer.MusicTrack)reader.ReadInt32();
                    else
                        WorldManager.CurrentMap = MusicPlayer.MusicTrack.ForestOne;
                    GameContext.Network.PlayTrack(WorldManager.CurrentMap);
                    if (version >= 13u)
                    {
                        // Ten bytes are always consumed to keep the stream aligned, but they are
                        // stored in ActiveBlockTypes only while the game is paused.
                        for (var j = 0; j < 10; j++)
                        {
                            var blockType = (BlockType)reader.ReadByte();
                            if (GameState.IsPaused)
                            {
                                WorldManager.ActiveBlockTypes[j] = blockType;
                            }
                        }
                    }
                    // From version 17 a four-float background color and a map texture index
                    // follow. Older maps get white and texture 0.
                    if (version >= 17u)
                    {
                        WorldManager.BackgroundColor = new Vector4(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                        GameContext.Session.ApplyMapTexture(reader.ReadInt32());
                    }
                    else
                    {
                        WorldManager.BackgroundColor = Color.White.ToVector4();
                        GameContext.Session.ApplyMapTexture(0);
                    }
                    // Chunk height is a single byte from version 7; earlier maps assume 128.
                    var chunkHeight = version >= 7u ? reader.ReadByte() : (byte)128;

                    // The pool is emptied before resizing, so no pooled chunk built for the old
                    // height is handed out again.
                    if (Chunk.ChunkSize.Y != chunkHeight)
                    {
                        Chunk.ClearPool();
                        Chunk.Resize(chunkHeight);
                    }
                    // Each chunk record is three uint coordinates followed by the block data
                    // LoadChunk reads.
                    var chunkCount = reader.ReadInt32();
                    for (var index1 = 0; index1 < chunkCount; index1++)
                    {
                        var coord = new GridPoint(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
                        LoadChunk(coord, reader, version);

                        // Progress is capped at 99 until loading finishes. For 50 chunks, the last
                        // pass gives 100*49/50 = 98.
                        GameContext.GetGame().LoadingProgress = Math.Min((int)((float)(100 * index1) / (float)chunkCount), 99);
                    }
                    // Neighbors are linked only after every chunk exists, and bounds are
                    // recomputed from the full set.
                    LinkChunkNeighbors();
                    WorldManager.RecalculateWorldBounds();
                    if (version >= 6u)
                    {
                        // Spawn records are a kind byte and a uint position, plus an angle byte
                        // from version 23; older records use angle 0.
                        var spawnCount = reader.ReadInt32();
                        for (var index2 = 0; index2 < spawnCount; index2++)
                        {
                            var type = (CreatureKind)reader.ReadByte();
                            var spawnPosition = new GridPoint(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
                            byte angle;
                            if (version >= 23u)
                                angle = reader.ReadByte();
                            else
                                angle = 0;
                            // If several spawns share a position, only the first is kept.
                            if (!WorldManager.Projectiles.ContainsKey(spawnPosition))
                            {
                                // While paused, a spawn is sent right away when the current stage
                                // equals the local team id or the keyboard is enabled, and
                                // `continue` skips recording it in Projectiles.
                                if (GameState.IsPaused)
                                {
                                    if (GameState.CurrentStage == GameContext.Session.GetLocalTeamId() || GameContext.Session.IsKeyboardEnabled)
                                    {
                                        VehicleSelector.SendSpawnMessage(type, GameState2.ByteToAngle(angle), 0f, 0f, 0, spawnPosition.ToVector3(), GameContext.Session.GetLocalPlayer(), 0, 0, Team.XYZ_Solo, false);
                                        continue;
                                    }
                                }
                                WorldManager.Projectiles.Add(spawnPosition, new WorldManager.ProjectileSpawn(type, angle));
                            }
                        }
                    }
                }
                // This also runs after a version rejection, leaving progress at 99.
                GameContext.GetGame().LoadingProgress = 99;
                // With the keyboard enabled, the local player is placed at the world center.
                if (GameContext.Session.IsKeyboardEnabled)
                    GameContext.Session.GetLocalPlayer().SetPosition(WorldManager.WorldCenter);
            }
            catch (Exception ex)
            {
                // Any read failure is logged and flushed. End-of-stream, IO and invalid-data
                // errors get the corrupt-map message and anything else gets the generic one; then
                // every screen is removed and the debug overlay is added, followed by either the
                // main menu or the lobby depending on Config.IsLocal.
                GameState2.Log.BufferError(ex);
                GameState2.Log.FlushToFile();
                if (ex is System.IO.EndOfStreamException || ex is System.IO.IOException || ex is System.IO.InvalidDataException)
                    GameState2.ShowMessage(ResourceStrings2.CorruptMapMessage(), ResourceStrings.ResolveString(474073142), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
                else
                    GameState2.ShowMessage(ResourceStrings2.MapLoadFailedMessage(), ResourceStrings.ResolveString(474073142), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
                var screens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
                foreach (var screen in screens)
                    GameContext.GetGame().GetScreenManager().RemoveScreen(screen);
                GameContext.GetGame().GetScreenManager().AddScreen(new DebugOverlay(), PlayerIndex.One);
                if (GameContext.Session.Config.IsLocal)
                    GameContext.GetGame().GetScreenManager().AddScreen(new MainMenuScreen2(), PlayerIndex.One);
                else
                    GameContext.GetGame().GetScreenManager().AddScreen(new LobbyScreen(), PlayerIndex.One);
            }
            // Closing here is in addition to the using blocks, which dispose the stream and file
            // again on exit.
            reader.Close();
            gzip.Close();
        }

        // Runs even after a failed or rejected load: special blocks are rebuilt when not paused,
        // or only re-registered when paused.
        if (!GameState.IsPaused)
            WorldManager.RebuildSpecialBlocks();
        else
            WorldManager.RefreshSpecialBlockRegistry();
        return WorldManager.MapName;
    }

    /// <summary>
    /// Fills a rented chunk from two byte arrays of X*height*Z entries, block types first and then
    /// per-block flags, in the same index order WriteChunk uses. The chunk is marked Ready at the
    /// end.
    /// </summary>
    private void LoadChunk(GridPoint wPos, System.IO.BinaryReader reader, uint version)
    {
        var chunk = Chunk.Rent(wPos);
        var meshBlock = 0;
        var aCount = 0;
        int chunkHeight;
        // Before version 3, columns were stored 255 bytes tall regardless of the current chunk
        // height.
        if (version >= 3u)
            chunkHeight = Chunk.ChunkSize.Y;
        else
            chunkHeight = 255;
        var tempBlocks = reader.ReadBytes(Chunk.ChunkSize.X * chunkHeight * Chunk.ChunkSize.Z);
        // meshBlock advances only for stored blocks, so it indexes the chunk while index walks the
        // file bytes.
        for (var index = 0; index < tempBlocks.Length; index++)
        {
            chunk.Blocks[meshBlock++].Type = (BlockType)tempBlocks[index];
            // NeedsRebuild is ANDed with the emptiness of each tile, so it stays true only while
            // every block read so far is empty.
            chunk.NeedsRebuild = chunk.NeedsRebuild && TileTable.Tiles[tempBlocks[index]].IsEmpty;

            // Old layout: after 128 blocks of a 255-byte column, 127 bytes are skipped. Trace:
            // index 0..127 is stored, at 127 the index jumps to 254, and the loop's ++ moves it to
            // 255, the start of the next column. This keeps 128 blocks per column, matching the
            // default height of 128.
            if (version < 3u)
            {
                ++aCount;
                if (aCount == 128)
                {
                    aCount = 0;
                    index += 127;
                }
            }
        }
        // Version 1 files have no flags array, so flags keep whatever the rented chunk held.
        if (version >= 2u)
        {
            meshBlock = 0;
            aCount = 0;

            var tempLights = reader.ReadBytes(Chunk.ChunkSize.X * chunkHeight * Chunk.ChunkSize.Z);
            var i = 0;
            while (i < tempLights.Length)
            {
                chunk.Blocks[meshBlock].flags = tempLights[i];

                // Before version 18, orientations 1 and 3 are swapped; all other orientations are
                // kept as read.
                if (version < 18u)
                {
                    if (chunk.Blocks[meshBlock].GetOrientation() == 1)
                    {
                        chunk.Blocks[meshBlock].SetOrientation(3);
                    }
                    else if (chunk.Blocks[meshBlock].GetOrientation() == 3)
                    {
                        chunk.Blocks[meshBlock].SetOrientation(1);
                    }
                }

                // In these two game modes, every loaded block has its open state cleared.
                if (GameState.Session.Mode == GameMode.HideAndACeek || GameState.Session.Mode == GameMode.MeteorSurvival)
                    chunk.Blocks[meshBlock].SetOpen(false);
                // Same 128-kept / 127-skipped stride as the block pass. Here the jump is 127,
                // followed by the ++i below.
                if (version < 3u)
                {
                    ++aCount;
                    if (aCount == 128)
                    {
                        aCount = 0;
                        i += 127;
                    }
                }

                ++i;
                ++meshBlock;
            }
        }
        // Extents and sky light are computed only after both arrays are in place.
        chunk.UpdateExtents();
        LightSolver.SeedSkyLight(chunk);
        chunk.State = ChunkState.Ready;
    }

    /// <summary>
    /// Grows the world by one chunk ring on the requested axes. It first finds the chunk-coordinate
    /// bounds of all chunks, then rents, generates and sky-lights new chunks just outside them.
    /// Example: chunks X 1000..1002 and Z 1000..1001, with both axes set. X adds X 999 and 1003 for
    /// Z 1000 and 1001 (4 chunks) and widens X to 999..1003. Z then adds Z 999 and 1002 for all 5 X
    /// values (10 chunks), which fills the corners. With no chunks, neither loop runs.
    /// </summary>
    internal void ExpandBorders(bool expandX, bool expandZ)
    {
        uint minX = uint.MaxValue;
        uint minZ = uint.MaxValue;
        uint maxX = 0u;
        uint maxZ = 0u;
        foreach (Chunk chunk in Values)
        {
            if (chunk.Position.X > maxX)
                maxX = chunk.Position.X;
            if (chunk.Position.Z > maxZ)
                maxZ = chunk.Position.Z;
            if (chunk.Position.X < minX)
                minX = chunk.Position.X;
            if (chunk.Position.Z < minZ)
                minZ = chunk.Position.Z;
        }
        if (expandX)
        {
            for (uint z = minZ; z < maxZ + 1u; z++)
            {
                Chunk chunk = Chunk.Rent(new GridPoint(minX - 1u, 0u, z));
                WorldManager.Generator.Generate(chunk);
                LightSolver.SeedSkyLight(chunk);
                chunk.State = ChunkState.Ready;
                chunk = Chunk.Rent(new GridPoint(maxX + 1u, 0u, z));
                WorldManager.Generator.Generate(chunk);
                LightSolver.SeedSkyLight(chunk);
                chunk.State = ChunkState.Ready;
            }
            // Widening X before the Z pass is what makes the Z rows cover the new corner chunks.
            minX--;
            maxX++;
        }
        if (expandZ)
        {
            for (uint x = minX; x < maxX + 1u; x++)
            {
                Chunk chunk = Chunk.Rent(new GridPoint(x, 0u, minZ - 1u));
                WorldManager.Generator.Generate(chunk);
                LightSolver.SeedSkyLight(chunk);
                chunk.State = ChunkState.Ready;
                chunk = Chunk.Rent(new GridPoint(x, 0u, maxZ + 1u));
                WorldManager.Generator.Generate(chunk);
                LightSolver.SeedSkyLight(chunk);
                chunk.State = ChunkState.Ready;
            }
        }
        // Bounds are recomputed and neighbors linked once, after all new chunks exist.
        WorldManager.RecalculateWorldBounds();
        LinkChunkNeighbors();
    }

    /// <summary>
    /// Reads a gzip schematic: version (at most 6), name, palette, game options gated by version,
    /// then block records until the stream ends. Positions are placed relative to offsetPos, and
    /// the world grows as needed.
    /// </summary>
    internal void LoadSchematic(string filePath, GridPoint offsetPos)
    {
        // Gun handle positions are cleared before the file is opened, so they are empty even when
        // the read fails.
        WorldManager.GunHandlePositions.Clear();

        using (var file = System.IO.File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
        using (var gzip = new Ionic.Zlib.GZipStream(file, Ionic.Zlib.CompressionMode.Decompress, Ionic.Zlib.CompressionLevel.Default, false))
        {
            var reader = new System.IO.BinaryReader(gzip);
            try
            {
                var version = reader.ReadUInt32();
                if (version > 6u)
                {
                    GameState2.ShowMessage(ResourceStrings2.VersionNotSupportedMessage(), ResourceStrings.ResolveString(474067204), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    ((ChunkRenderer)GameContext.Session.Hud).Reset();
                }
                else
                {
                    GameState2.Log.BufferStatus(string.Concat(new object[] { ResourceStrings.ResolveString(474067289), version, ResourceStrings.ResolveString(474067218), filePath, ResourceStrings.ResolveString(474080190) }));
                    WorldManager.MapName = reader.ReadString();
                    var colorCount = reader.ReadInt32();
                    for (var i = 0; i < colorCount; i++)
                    {
                        // Palette entries overwrite existing slots by index and append past the
                        // current count; the palette is never shrunk.
                        if (i < GameContext.Session.Palette.Count)
                            GameContext.Session.Palette[i] = new Color((int)reader.ReadByte(), (int)reader.ReadByte(), (int)reader.ReadByte());
                        else
                            GameContext.Session.Palette.Add(new Color((int)reader.ReadByte(), (int)reader.ReadByte(), (int)reader.ReadByte()));
                    }
                    if (version >= 2u)
                    {
                        // Options are read in exactly the order WriteSchematic writes them. A file
                        // before version 2 gets default options.
                        var options = new GameOptions2();
                        options.ScoreLimit = reader.ReadInt32();
                        options.TimeLimit = reader.ReadInt32();
                        options.RoundCount = reader.ReadInt32();
                        options.RespawnDelay = reader.ReadInt32();
                        options.FriendlyFire = reader.ReadBoolean();
                        options.ShowHud = reader.ReadBoolean();
                        options.MaxPlayers = reader.ReadInt32();
                        options.MinPlayers = reader.ReadInt32();
                        options.KillLimit = reader.ReadInt32();
                        options.AssistPoints = reader.ReadInt32();
                        options.AllowVoting = reader.ReadBoolean();
                        options.StartingCash = reader.ReadInt32();
                        options.CashPerKill = reader.ReadInt32();
                        options.AutoBalance = reader.ReadBoolean();
                        options.WarmupSeconds = reader.ReadInt32();
                        options.CooldownSeconds = reader.ReadInt32();
                        options.ShowNames = reader.ReadBoolean();
                        options.Sensitivity = reader.ReadSingle();
                        options.PlayerName = reader.ReadString();
                        GameContext.Session.Preferences = options;
                    }
                    else
                    {
                        GameContext.Session.Preferences = new GameOptions2();
                    }
                    // Difficulty, mode and map were added in versions 3, 4 and 6. Map is a single
                    // byte, while the others are int32.
                    if (version >= 3u)
                        GameContext.Session.Preferences.Difficulty = reader.ReadInt32();
                    if (version >= 4u)
                        GameContext.Session.Preferences.Mode = (ModelKind)reader.ReadInt32();
                    if (version >= 6u)
                        GameContext.Session.Preferences.Map = (FireMode)reader.ReadByte();
                    // The color in the selected palette slot is saved because each solid-color
                    // record overwrites that slot; it is put back after the block loop.
                    var savedColor = GameContext.Session.Palette[GameContext.Session.GetLocalPlayer().GetBuildTool().SelectedIndex()];
                    try
                    {
                        // The loop has no count. It ends only when a read hits the end of the
                        // stream, which the empty catch below treats as normal. A record cut off
                        // partway also ends the loop quietly.
                        while (true)
                        {
                            // Each record starts with three int32 relative coordinates. The +1 on
                            // Y mirrors the -1 applied in WriteSchematicChunk.
                            var fCoord = new GridPoint((uint)(reader.ReadInt32() + offsetPos.X), (uint)(reader.ReadInt32() + offsetPos.Y + 1L), (uint)(reader.ReadInt32() + offsetPos.Z));
                            var blockType = (BlockType)reader.ReadByte();
                            byte flags = 0;
                            // Only solid-color records carry RGB, plus a flags byte from version
                            // 5; other records are four fields long.
                            if (blockType == BlockType.XYZ_SolidColorGC)
                            {
                                // The record's color is written into the selected palette slot
                                // before SetBlock runs for this block.
                                GameContext.Session.Palette[GameContext.Session.GetLocalPlayer().GetBuildTool().SelectedIndex()] = new Color((int)reader.ReadByte(), (int)reader.ReadByte(), (int)reader.ReadByte());
                                if (version >= 5u)
                                    flags = reader.ReadByte();
                            }
                            // Only positions below chunk height trigger expansion; the loop calls
                            // ExpandBorders until the position is loaded.
                            if (fCoord.Y < Chunk.ChunkSize.Y)
                            {
                                while (!WorldManager.IsPositionLoaded(fCoord.X, fCoord.Y, fCoord.Z))
                                {
                                    ExpandBorders(fCoord.X < WorldManager.WorldBounds.Min.X || fCoord.X >= WorldManager.WorldBounds.Max.X, fCoord.Z < WorldManager.WorldBounds.Min.Z || fCoord.Z >= WorldManager.WorldBounds.Max.Z);
                                }
                            }
                            WorldManager.SetBlock(fCoord, new BlockState(blockType) { flags = flags });
                        }
                    }
                    catch (System.IO.EndOfStreamException)
                    {
                    }
                    // Restores the selected slot's color, then links neighbors, recomputes bounds
                    // and refreshes the player's held item.
                    GameContext.Session.Palette[GameContext.Session.GetLocalPlayer().GetBuildTool().SelectedIndex()] = savedColor;
                    LinkChunkNeighbors();
                    WorldManager.RecalculateWorldBounds();
                    GameContext.Session.GetLocalPlayer().RefreshHeldItem();
                }
            }
            catch (Exception ex)
            {
                // An end-of-stream here comes only from the header, since the block loop catches
                // its own. End-of-stream and invalid data show the schematic message and rebuild
                // the menu screens; any other exception is rethrown.
                if (ex is System.IO.EndOfStreamException || ex is System.IO.InvalidDataException)
                {
                    GameState2.Log.BufferError(ex);
                    GameState2.ShowMessage(ResourceStrings2.SchematicLoadFailedMessage(), ResourceStrings.ResolveString(474067244), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
                    var screens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
                    foreach (var screen in screens)
                        GameContext.GetGame().GetScreenManager().RemoveScreen(screen);
                    GameContext.GetGame().GetScreenManager().AddScreen(new DebugOverlay(), PlayerIndex.One);
                    if (GameContext.Session.Config.IsLocal)
                        GameContext.GetGame().GetScreenManager().AddScreen(new MainMenuScreen2(), PlayerIndex.One);
                    else
                        GameContext.GetGame().GetScreenManager().AddScreen(new LobbyScreen(), PlayerIndex.One);
                }
                else
                {
                    throw;
                }
            }
            reader.Close();
            gzip.Close();
        }
    }

    /// <summary>
    /// Copies full-height chunk columns from a Substrate world into rented chunks, limited to chunk
    /// X in [startX, startX+width) and Z in [startZ, startZ+depth). The range center is placed at
    /// chunk 1000. Example: startX 10 and width 4 give center X 12, so source chunk 10 maps to 998
    /// and chunk 13 maps to 1001.
    /// </summary>
    internal void ImportMinecraftWorld(string filePath, int startX, int width, int startZ, int depth)
    {
        BlockType[] blockMap = BuildMinecraftBlockMap();
        ClearWorldData();
        // Substrate opens the world from the directory that contains the selected file.
        Substrate.NbtWorld world = Substrate.NbtWorld.Open(System.IO.Path.GetDirectoryName(filePath));
        Substrate.Core.IChunkManager chunkManager = world.GetChunkManager();
        var center = new BlockFace(width / 2 + startX, 0, depth / 2 + startZ);
        GameContext.GetGame().LoadingProgress = 0;
        var importedCount = 0;
        foreach (Substrate.ChunkRef chunkRef in chunkManager)
        {
            if (chunkRef.X >= startX && chunkRef.X < startX + width && chunkRef.Z >= startZ && chunkRef.Z < startZ + depth)
            {
                importedCount++;
                Chunk chunk = Chunk.Rent(new GridPoint((uint)(chunkRef.X - center.X + 1000), 0u, (uint)(chunkRef.Z - center.Z + 1000)));
                // The chunk stays Loading while its blocks are written and becomes Ready after
                // extents are updated.
                chunk.State = ChunkState.Loading;
                for (byte y = 0; y < Chunk.ChunkSize.Y; y++)
                {
                    for (byte x = 0; x < Chunk.ChunkSize.X; x++)
                    {
                        for (byte z = 0; z < Chunk.ChunkSize.Z; z++)
                        {
                            int blockId = chunkRef.Blocks.GetBlock(x, y, z).ID;
                            BlockType blockType;
                            // Block ids of 172 or more fall outside the lookup table and become
                            // the question-mark type.
                            if (blockId < 172)
                                blockType = blockMap[blockId];
                            else
                                blockType = BlockType.XYZ_QuestionMark;
                            chunk.SetBlockNow(x, y, z, new BlockState(blockType));
                        }
                    }
                }
                chunk.UpdateExtents();
                chunk.State = ChunkState.Ready;
                // Import fills the first quarter of the progress bar. Example: width 4, depth 4
                // and 8 chunks imported give 8/16*25 = 12.
                GameContext.GetGame().LoadingProgress = (int)((float)importedCount / (float)(width * depth) * 25f);
            }
        }
        LinkChunkNeighbors();
        WorldManager.RecalculateWorldBounds();
    }

    /// <summary>
    /// Builds a 172-entry table from source block id to local block type. Every entry starts as the
    /// question-mark type, and lines of the form left=right in a text file beside the executable
    /// override entries.
    /// </summary>
    private static BlockType[] BuildMinecraftBlockMap()
    {
        var blockMap = new BlockType[172];
        for (var i = 0; i < blockMap.Length; i++)
        {
            blockMap[i] = BlockType.XYZ_QuestionMark;
        }
        try
        {
            string[] lines = System.IO.File.ReadAllLines(System.IO.Path.Combine(GameState2.GetExeDirectory(), ResourceStrings.ResolveString(474067142)));
            foreach (string line in lines)
            {
                // Only lines with exactly one '=' are used. Both sides must parse as enum names,
                // the right side after a fixed prefix is added. A later line for the same source
                // block overwrites an earlier one.
                string[] parts = line.Split(new char[] { '=' });
                if (parts.Length == 2)
                {
                    BlockType blockType = BlockType.XYZ_QuestionMark;
                    MinecraftBlock minecraftBlock;
                    if (Enum.TryParse<MinecraftBlock>(parts[0], out minecraftBlock) && Enum.TryParse<BlockType>(ResourceStrings.ResolveString(474067160) + parts[1], out blockType))
                    {
                        blockMap[(int)minecraftBlock] = blockType;
                    }
                }
            }
        }
        catch (System.IO.FileNotFoundException)
        {
        }
        return blockMap;
    }

    /// <summary>
    /// Chooses the save filter from the same session flags as the load dialog, checked in the same
    /// order, and calls SaveMap only when the user confirms a name.
    /// </summary>
    internal void ShowSaveDialog(PlayerCharacter player)
    {
        GameContext.GetGame().IsMouseVisible = true;
        string filter;
        if (GameContext.Session.HasPendingRespawn)
            filter = ResourceStrings.ResolveString(474067171);
        else if (GameContext.Session.IsChatOpen)
            filter = ResourceStrings.ResolveString(474067429);
        else
            filter = ResourceStrings.ResolveString(474068542);

        var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
        {
            saveFileDialog.InitialDirectory = GameState2.GetDocumentsDirectory();
            saveFileDialog.Filter = filter;
            saveFileDialog.FilterIndex = 1;
            saveFileDialog.RestoreDirectory = true;
        }
        if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            SaveMap(player, saveFileDialog.FileName);
        }
        GameContext.GetGame().IsMouseVisible = false;
    }

    /// <summary>
    /// Moves an existing file aside to a name formatted from its directory, base name, the current
    /// time, a resource suffix and the tick count. The move frees the original path for the new
    /// file.
    /// </summary>
    internal static void BackupFile(string filePath)
    {
        string directory = System.IO.Path.GetDirectoryName(filePath);
        string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
        try
        {
            System.IO.File.Move(filePath, string.Format(ResourceStrings.ResolveString(474067075), new object[] { directory, fileName, DateTime.Now, ResourceStrings.ResolveString(474067126), DateTime.Now.Ticks }));
        }
        catch (System.IO.PathTooLongException ex)
        {
            GameState2.Log.BufferInfo(ex);
        }
    }

    /// <summary>
    /// Saves the world in one of three formats chosen by extension. Outside the editor, special
    /// blocks are restored before writing and rebuilt afterward, so the file holds the restored
    /// state. Any existing file is moved aside first.
    /// </summary>
    internal void SaveMap(PlayerCharacter player, string filePath)
    {
        if (player.GetMode() != PlayerMode.Editor)
            WorldManager.RestoreSpecialBlocks();
        if (System.IO.File.Exists(filePath))
            BackupFile(filePath);

        try
        {
            using (var file = System.IO.File.Open(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
            using (var gzip = new Ionic.Zlib.GZipStream(file, Ionic.Zlib.CompressionMode.Compress, Ionic.Zlib.CompressionLevel.Default, false))
            {
                var writer = new System.IO.BinaryWriter(gzip);
                if (System.IO.Path.GetExtension(filePath) == ResourceStrings.ResolveString(474067368))
                {
                    // Block-list format: version 3, the name, then block records for every chunk
                    // with no count, so a reader can only stop at the end of the stream.
                    writer.Write(3);
                    writer.Write(WorldManager.MapName);
                    foreach (Chunk chunk in Values)
                        WriteChunkBlocks(chunk, writer);
                }
                else if (System.IO.Path.GetExtension(filePath) == ResourceStrings.ResolveString(474067390))
                {
                    WriteSchematic(writer);
                }
                else
                {
                    // Version 23 must equal the newest version LoadMap accepts, and every write
                    // below must stay in the order LoadMap reads it.
                    writer.Write(23);
                    if (WorldManager.MapName == null)
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474067015));
                    writer.Write(WorldManager.MapName);
                    // hasBothFlags is both stored and passed to WriteChunk, which blanks flag
                    // blocks when the map lacks either flag.
                    bool hasBothFlags = WorldManager.FlagPositions.ContainsKey(BlockType.XYZ_RedFlag) && WorldManager.FlagPositions.ContainsKey(BlockType.XYZ_BlueFlag);
                    writer.Write(hasBothFlags);
                    writer.Write(WorldManager.SpawnState == SpawnStatus.Ok);
                    writer.Write(WorldManager.TrebuchetPositions.ContainsKey(BlockType.XYZ_RedTrebuchet) && WorldManager.TrebuchetPositions.ContainsKey(BlockType.XYZ_BlueTrebuchet));
                    writer.Write(WorldManager.SpawnPoints[BlockType.XYZ_MonsterSpawn].Count > 0);
                    // Both limits grow with the chunk count and are then capped. With 250 chunks:
                    // min(6, 1+2)*2 = 6 and min(8, 2+3)*2 = 10. With 1000 chunks they reach the
                    // caps, 12 and 16.
                    int firstLimit = Math.Min(6, 1 + Count / 100) * 2;
                    int secondLimit = Math.Min(8, 2 + Count / 80) * 2;
                    writer.Write(firstLimit);
                    writer.Write(secondLimit);

                    MenuScreen menuScreen = null;
                    // Uses the first MenuScreen on the stack. Without one, three false values are
                    // written so the reader's three booleans still line up.
                    Screen[] screens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
                    for (var i = 0; i < screens.Length; i++)
                    {
                        if (screens[i] is MenuScreen)
                        {
                            menuScreen = screens[i] as MenuScreen;
                            break;
                        }
                    }
                    if (menuScreen != null)
                    {
                        writer.Write(menuScreen.primaryToggle != null && menuScreen.primaryToggle.ShowIcon);
                        writer.Write(menuScreen.secondaryToggle != null && menuScreen.secondaryToggle.ShowIcon);
                        writer.Write(menuScreen.tertiaryToggle != null && menuScreen.tertiaryToggle.ShowIcon);
                    }
                    else
                    {
                        writer.Write(false);
                        writer.Write(false);
                        writer.Write(false);
                    }
                    // Checkpoints are always written in the version-16 layout: position,
                    // orientation byte, then scale.
                    writer.Write(WorldManager.Checkpoints.Count);
                    foreach (Tuple<GridPoint, CheckpointData> checkpoint in WorldManager.Checkpoints)
                    {
                        writer.Write(checkpoint.Item1.X);
                        writer.Write(checkpoint.Item1.Y);
                        writer.Write(checkpoint.Item1.Z);
                        writer.Write(checkpoint.Item2.Orientation);
                        writer.Write(checkpoint.Item2.Scale.X);
                        writer.Write(checkpoint.Item2.Scale.Y);
                        writer.Write(checkpoint.Item2.Scale.Z);
                    }
                    writer.Write(WorldManager.BlockPairs.Count);
                    foreach (Tuple<List<GridPoint>, List<GridPoint>> pair in WorldManager.BlockPairs)
                    {
                        writer.Write(pair.Item1.Count);
                        foreach (GridPoint point in pair.Item1)
                        {
                            writer.Write(point.X);
                            writer.Write(point.Y);
                            writer.Write(point.Z);
                        }
                        writer.Write(pair.Item2.Count);
                        foreach (GridPoint point in pair.Item2)
                        {
                            writer.Write(point.X);
                            writer.Write(point.Y);
                            writer.Write(point.Z);
                        }
                    }
                    // The texture index sits between the two pair lists, as LoadMap expects.
                    writer.Write(SpriteHelper.currentTextureIndex);
                    writer.Write(WorldManager.PendingBlockPairs.Count);
                    foreach (Tuple<List<GridPoint>, List<GridPoint>> pair in WorldManager.PendingBlockPairs)
                    {
                        writer.Write(pair.Item1.Count);
                        foreach (GridPoint point in pair.Item1)
                        {
                            writer.Write(point.X);
                            writer.Write(point.Y);
                            writer.Write(point.Z);
                        }
                        writer.Write(pair.Item2.Count);
                        foreach (GridPoint point in pair.Item2)
                        {
                            writer.Write(point.X);
                            writer.Write(point.Y);
                            writer.Write(point.Z);
                        }
                    }
                    writer.Write(WorldManager.MeteorBlocks.Count);
                    foreach (WorldManager.BoxRegion region in WorldManager.MeteorBlocks)
                    {
                        writer.Write(region.Center.X);
                        writer.Write(region.Center.Y);
                        writer.Write(region.Center.Z);
                        writer.Write(region.Size.X);
                        writer.Write(region.Size.Y);
                        writer.Write(region.Size.Z);
                    }
                    writer.Write((int)WorldManager.CurrentMap);
                    // One byte per active block type; LoadMap reads back exactly ten.
                    foreach (BlockType blockType in WorldManager.ActiveBlockTypes)
                    {
                        writer.Write((byte)blockType);
                    }
                    Vector4 backgroundColor = WorldManager.BackgroundColor;
                    writer.Write(backgroundColor.X);
                    writer.Write(backgroundColor.Y);
                    writer.Write(backgroundColor.Z);
                    writer.Write(backgroundColor.W);
                    writer.Write(GameContext.Session.GetMapIndex());
                    // LoadMap reads this height as a single byte.
                    writer.Write(Chunk.ChunkSize.Y);
                    writer.Write(Values.Count);
                    foreach (Chunk chunk in Values)
                        WriteChunk(chunk, writer, hasBothFlags);
                    // The reader relies on this count to know how many unit records follow; only
                    // units whose kind is manned are written below.
                    writer.Write(GameContext.Session.CountMatchingEntities());
                    foreach (Unit unit in GameContext.Session.Camera2.Values)
                    {
                        if (Unit.IsManned(unit.Kind))
                        {
                            writer.Write((byte)unit.Kind);
                            writer.Write((uint)unit.Position.X);
                            writer.Write((uint)unit.Position.Y);
                            writer.Write((uint)unit.Position.Z);
                            // The yaw is packed into one byte, and LoadMap turns it back into an
                            // angle from version 23.
                            writer.Write(GameState2.AngleToByte(unit.Yaw));
                        }
                    }
                }
                writer.Flush();
                writer.Close();
                gzip.Close();
            }
        }
        catch (Exception ex)
        {
            GameState2.Log.BufferInfo(ex);
            GameState2.Log.FlushToFile();
            if (ex is System.IO.DirectoryNotFoundException)
                GameState2.ShowMessage(ResourceStrings2.DirectoryNotFoundMessage(), ResourceStrings.ResolveString(474073142), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
            else
                GameState2.ShowMessage(ResourceStrings2.MapSaveFailedMessage(), ResourceStrings.ResolveString(474073142), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
        }

        if (player.GetMode() != PlayerMode.Editor)
            WorldManager.RebuildSpecialBlocks();

        // For this extension, the header is read back from the file just saved to set the next id.
        // IO or invalid-data errors set it to 0, and any other exception is swallowed with the id
        // left unchanged.
        if (System.IO.Path.GetExtension(filePath) == ResourceStrings.ResolveString(474085268))
        {
            var mapInfo = new MapInfo();
            mapInfo.FilePath = filePath;
            try
            {
                mapInfo.ReadHeader();
                GameState2.NextId = mapInfo.Id;
            }
            catch (Exception ex)
            {
                if (ex is System.IO.InvalidDataException || ex is System.IO.IOException)
                    GameState2.NextId = 0u;
            }
        }
        else if (System.IO.Path.GetExtension(filePath) == ResourceStrings.ResolveString(474067368))
        {
            // A block-list save is registered as a content package, and weapons are reloaded when
            // the game is paused.
            GameState2.ContentPackages.Register(filePath);
            if (GameState.IsPaused)
                WeaponSelector.LoadWeapons();
        }
        GameState2.InitializeContent();
        GameContext.Session.IsPlayingIntro = false;
    }

    /// <summary>
    /// Writes every non-empty block as a five-field record: relative X, Y-1, relative Z, type byte
    /// and flags. Blocks at world Y 0 are skipped. The uint subtraction wraps and the int cast
    /// brings it back, so a block at X 16000 with offset 16008 is written as -8.
    /// </summary>
    private static void WriteChunkBlocks(Chunk chunk, System.IO.BinaryWriter writer)
    {
        var offsetPos = new GridPoint((uint)(1000 * Chunk.ChunkSize.X + Chunk.ChunkSize.X / 2), 0u, (uint)(1000 * Chunk.ChunkSize.Z + Chunk.ChunkSize.Z / 2));
        for (var i = 0; i < chunk.Blocks.Length; i++)
        {
            BlockState block = chunk.Blocks[i];
            if (!TileTable.Tiles[(byte)block.Type].IsEmpty)
            {
                GridPoint position = chunk.ToWorldPosition(i);
                if (position.Y > 0u)
                {
                    writer.Write((int)(position.X - offsetPos.X));
                    writer.Write((int)position.Y - 1 - (int)offsetPos.Y);
                    writer.Write((int)(position.Z - offsetPos.Z));
                    writer.Write((byte)block.Type);
                    writer.Write(block.flags);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same five-field layout as block records, taking the coordinates from Model and the
    /// type and flags from Target. Empty tile types are skipped, and Y is written without any
    /// adjustment.
    /// </summary>
    internal static void WriteEntities(List<TargetPair> pairs, System.IO.BinaryWriter writer)
    {
        for (var i = 0; i < pairs.Count; i++)
        {
            TargetPair pair = pairs[i];
            if (!TileTable.Tiles[(byte)pair.Target.Type].IsEmpty)
            {
                writer.Write((int)pair.Model.X);
                writer.Write((int)pair.Model.Y);
                writer.Write((int)pair.Model.Z);
                writer.Write((byte)pair.Target.Type);
                writer.Write(pair.Target.flags);
            }
        }
    }

    /// <summary>
    /// Writes the schematic layout LoadSchematic reads: version 6, name, palette RGB triples,
    /// options in fixed order, then block records with no count.
    /// </summary>
    internal void WriteSchematic(System.IO.BinaryWriter writer)
    {
        writer.Write(6);
        writer.Write(WorldManager.MapName);
        writer.Write(GameContext.Session.Palette.Count);
        foreach (Color color in GameContext.Session.Palette)
        {
            writer.Write(color.R);
            writer.Write(color.G);
            writer.Write(color.B);
        }
        writer.Write(GameContext.Session.Preferences.ScoreLimit);
        writer.Write(GameContext.Session.Preferences.TimeLimit);
        writer.Write(GameContext.Session.Preferences.RoundCount);
        writer.Write(GameContext.Session.Preferences.RespawnDelay);
        writer.Write(GameContext.Session.Preferences.FriendlyFire);
        writer.Write(GameContext.Session.Preferences.ShowHud);
        writer.Write(GameContext.Session.Preferences.MaxPlayers);
        writer.Write(GameContext.Session.Preferences.MinPlayers);
        writer.Write(GameContext.Session.Preferences.KillLimit);
        writer.Write(GameContext.Session.Preferences.AssistPoints);
        writer.Write(GameContext.Session.Preferences.AllowVoting);
        writer.Write(GameContext.Session.Preferences.StartingCash);
        writer.Write(GameContext.Session.Preferences.CashPerKill);
        writer.Write(GameContext.Session.Preferences.AutoBalance);
        writer.Write(GameContext.Session.Preferences.WarmupSeconds);
        writer.Write(GameContext.Session.Preferences.CooldownSeconds);
        writer.Write(GameContext.Session.Preferences.ShowNames);
        writer.Write(GameContext.Session.Preferences.Sensitivity);
        writer.Write(GameContext.Session.Preferences.PlayerName);
        writer.Write(GameContext.Session.Preferences.Difficulty);
        writer.Write((int)GameContext.Session.Preferences.Mode);
        writer.Write((byte)GameContext.Session.Preferences.Map);
        foreach (Chunk chunk in Values)
            WriteSchematicChunk(chunk, writer);
    }

    /// <summary>
    /// Writes only solid-color, gun-handle and muzzle-flash blocks above Y 0. Solid-color records
    /// add RGB and flags, and the reader expects those extra bytes only for that type.
    /// </summary>
    private static void WriteSchematicChunk(Chunk chunk, System.IO.BinaryWriter writer)
    {
        var offsetPos = new GridPoint((uint)(1000 * Chunk.ChunkSize.X + Chunk.ChunkSize.X / 2), 0u, (uint)(1000 * Chunk.ChunkSize.Z + Chunk.ChunkSize.Z / 2));
        for (var i = 0; i < chunk.Blocks.Length; i++)
        {
            BlockState block = chunk.Blocks[i];
            if (block.Type == BlockType.XYZ_SolidColorGC || (block.Type == BlockType.XYZ_GunHandle || block.Type == BlockType.XYZ_MuzzleFlash))
            {
                GridPoint position = chunk.ToWorldPosition(i);
                if (position.Y > 0u)
                {
                    writer.Write((int)(position.X - offsetPos.X));
                    writer.Write((int)position.Y - 1 - (int)offsetPos.Y);
                    writer.Write((int)(position.Z - offsetPos.Z));
                    writer.Write((byte)block.Type);
                    if (block.Type == BlockType.XYZ_SolidColorGC)
                    {
                        writer.Write(block.Red);
                        writer.Write(block.Green);
                        writer.Write(block.Blue);
                        writer.Write(block.flags);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes the chunk position, then one array twice the block count. The first half holds the
    /// block types and the second half one byte per block, in the index order LoadChunk reads back.
    /// </summary>
    private static void WriteChunk(Chunk chunk, System.IO.BinaryWriter writer, bool keepFlags)
    {
        writer.Write(chunk.Position.X);
        writer.Write(chunk.Position.Y);
        writer.Write(chunk.Position.Z);
        var data = new byte[chunk.Blocks.Length * 2];
        var offset = 0;
        for (var i = 0; i < chunk.Blocks.Length; i++)
        {
            // When keepFlags is false, red and blue flag blocks are written as 0 in both halves,
            // so they do not appear in the saved map.
            if (!keepFlags)
            {
                if (chunk.Blocks[i].Type == BlockType.XYZ_RedFlag || chunk.Blocks[i].Type == BlockType.XYZ_BlueFlag)
                {
                    data[offset++] = 0;
                    continue;
                }
            }
            data[offset++] = (byte)chunk.Blocks[i].Type;
        }
        for (var i = 0; i < chunk.Blocks.Length; i++)
        {
            if (!keepFlags)
            {
                if (chunk.Blocks[i].Type == BlockType.XYZ_RedFlag || chunk.Blocks[i].Type == BlockType.XYZ_BlueFlag)
                {
                    data[offset++] = 0;
                    continue;
                }
            }
            // Flag and spawn types and empty tiles store only their orientation in the second
            // half; every other block stores its full flags byte.
            if (chunk.Blocks[i].Type == BlockType.XYZ_RedFlag || chunk.Blocks[i].Type == BlockType.XYZ_BlueFlag || chunk.Blocks[i].Type == BlockType.XYZ_RedSpawn || chunk.Blocks[i].Type == BlockType.XYZ_BlueSpawn || chunk.Blocks[i].Type == BlockType.XYZ_MonsterSpawn)
            {
                data[offset++] = chunk.Blocks[i].GetOrientation();
            }
            else if (TileTable.Tiles[(byte)chunk.Blocks[i].Type].IsEmpty)
            {
                data[offset++] = chunk.Blocks[i].GetOrientation();
            }
            else
            {
                data[offset++] = chunk.Blocks[i].flags;
            }
        }
        writer.Write(data);
    }

    /// <summary>
    /// Removes the outermost chunk rows on the requested axes. World bounds are converted to chunk
    /// indices, and the exclusive maximum gets -1. Example with a chunk width of 16: Min.X 16000
    /// and Max.X 16048 give minX 1000 and maxX 1002.
    /// </summary>
    internal void UnloadEdgeChunks(bool trimX, bool trimZ)
    {
        uint minX = (uint)WorldManager.WorldBounds.Min.X / Chunk.ChunkSize.X;
        uint minZ = (uint)WorldManager.WorldBounds.Min.Z / Chunk.ChunkSize.Z;
        uint maxX = (uint)WorldManager.WorldBounds.Max.X / Chunk.ChunkSize.X - 1u;
        uint maxZ = (uint)WorldManager.WorldBounds.Max.Z / Chunk.ChunkSize.Z - 1u;
        // Keys are gathered first and removed after both scans, so neither scan runs over a
        // collection that is changing.
        var keysToRemove = new List<ulong>();
        if (trimX)
        {
            foreach (ulong key in Keys)
            {
                Chunk chunk = base[key];
                if (chunk.Position.X == minX || chunk.Position.X == maxX)
                    keysToRemove.Add(key);
            }
        }
        if (trimZ)
        {
            foreach (ulong key in Keys)
            {
                Chunk chunk = base[key];
                if (chunk.Position.Z == minZ || chunk.Position.Z == maxZ)
                    keysToRemove.Add(key);
            }
        }
        foreach (ulong key in keysToRemove)
            Remove(key);
        // After removal, bounds and neighbor links are recomputed and the renderer rebuilds its
        // chunk meshes.
        WorldManager.RecalculateWorldBounds();
        LinkChunkNeighbors();
        ((ChunkRenderer)GameContext.Session.Hud).GenerateChunks();
    }

    /// <summary>
    /// Shifts every chunk's blocks vertically by offset, then moves checkpoint and pair Y values by
    /// the same amount. Example: Y 10 with offset -3 becomes 7.
    /// </summary>
    internal void ShiftChunksY(int offset)
    {
        foreach (Chunk chunk in Values)
        {
            chunk.ShiftBlocks(offset);
            chunk.UpdateExtents();
            chunk.State = ChunkState.Ready;
        }
        for (var i = 0; i < WorldManager.Checkpoints.Count; i++)
        {
            // Tuples are immutable, so each checkpoint is replaced with a new tuple that keeps its
            // data and uses the shifted position.
            WorldManager.Checkpoints[i] = Tuple.Create(new GridPoint(WorldManager.Checkpoints[i].Item1.X, (uint)(WorldManager.Checkpoints[i].Item1.Y + offset), WorldManager.Checkpoints[i].Item1.Z), WorldManager.Checkpoints[i].Item2);
        }
        for (var i = 0; i < WorldManager.BlockPairs.Count; i++)
        {
            for (var j = 0; j < WorldManager.BlockPairs[i].Item1.Count; j++)
            {
                WorldManager.BlockPairs[i].Item1[j] = new GridPoint(WorldManager.BlockPairs[i].Item1[j].X, (uint)(WorldManager.BlockPairs[i].Item1[j].Y + offset), WorldManager.BlockPairs[i].Item1[j].Z);
            }
            for (var j = 0; j < WorldManager.BlockPairs[i].Item2.Count; j++)
            {
                WorldManager.BlockPairs[i].Item2[j] = new GridPoint(WorldManager.BlockPairs[i].Item2[j].X, (uint)(WorldManager.BlockPairs[i].Item2[j].Y + offset), WorldManager.BlockPairs[i].Item2[j].Z);
            }
        }
        for (var i = 0; i < WorldManager.PendingBlockPairs.Count; i++)
        {
            for (var j = 0; j < WorldManager.PendingBlockPairs[i].Item1.Count; j++)
            {
                WorldManager.PendingBlockPairs[i].Item1[j] = new GridPoint(WorldManager.PendingBlockPairs[i].Item1[j].X, (uint)(WorldManager.PendingBlockPairs[i].Item1[j].Y + offset), WorldManager.PendingBlockPairs[i].Item1[j].Z);
            }
            for (var j = 0; j < WorldManager.PendingBlockPairs[i].Item2.Count; j++)
            {
                WorldManager.PendingBlockPairs[i].Item2[j] = new GridPoint(WorldManager.PendingBlockPairs[i].Item2[j].X, (uint)(WorldManager.PendingBlockPairs[i].Item2[j].Y + offset), WorldManager.PendingBlockPairs[i].Item2[j].Z);
            }
        }
    }

    /// <summary>
    /// Installs a new terrain generator and regenerates every existing chunk, marking each Loading
    /// during generation and Ready after it.
    /// </summary>
    internal void ResetChunkIndex()
    {
        WorldManager.Generator = new TerrainGenerator();
        foreach (Chunk chunk in Values)
        {
            chunk.State = ChunkState.Loading;
            WorldManager.Generator.Generate(chunk);
            chunk.State = ChunkState.Ready;
        }
    }

    /// <summary>
    /// Empties the WorldManager collections and the grid, resets all chunks and forces a garbage
    /// collection before a new world is loaded.
    /// </summary>
    internal void ClearWorldData()
    {
        WorldManager.FlagReturnTimers.Clear();
        WorldManager.Projectiles.Clear();
        WorldManager.PendingProjectiles.Clear();
        WorldManager.RacePowerUpTimers.Clear();
        WorldManager.BlockPairs.Clear();
        WorldManager.PendingBlockPairs.Clear();
        WorldManager.Checkpoints.Clear();
        Clear();
        Chunk.ResetAll();
        GC.Collect();
    }

    /// <summary>
    /// Replaces every red and blue spawn block in all chunks with an empty block and reports how
    /// many were replaced.
    /// </summary>
    internal void CountSpawns()
    {
        var removedCount = 0;
        foreach (Chunk chunk in Values)
        {
            for (var x = 0; x < Chunk.ChunkSize.X; x++)
            {
                for (var z = 0; z < Chunk.ChunkSize.Z; z++)
                {
                    // Y is contiguous within a column, Z steps by the chunk height and X steps by
                    // XStride. Example: height 128, x 0 and z 2 give column start 256, so the
                    // blocks are 256..383.
                    int column = x * Chunk.XStride + z * Chunk.ChunkSize.Y;
                    for (var y = 0; y < Chunk.ChunkSize.Y; y++)
                    {
                        if (chunk.Blocks[column + y].Type == BlockType.XYZ_RedSpawn || chunk.Blocks[column + y].Type == BlockType.XYZ_BlueSpawn)
                        {
                            chunk.Blocks[column + y] = BlockState.Empty;
                            removedCount++;
                        }
                    }
                }
            }
        }
        GameState2.ShowMessage(string.Format(ResourceStrings2.SpawnsRemovedMessage(), removedCount), string.Empty, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None);
    }

    /// <summary>
    /// Seeds sky light in every chunk, without any progress reporting.
    /// </summary>
    internal void RefreshAllChunks()
    {
        foreach (Chunk chunk in Values)
            LightSolver.SeedSkyLight(chunk);
    }

    /// <summary>
    /// Moves progress from its current value toward targetProgress in proportion to chunks
    /// processed. Example: start 25, target 75, 10 chunks; after 4 chunks progress is 25 + 0.4*50 =
    /// 45. The final assignment makes sure the target is reached, even when there are no chunks.
    /// </summary>
    internal void RefreshChunksWithProgress(int targetProgress)
    {
        int startProgress = GameContext.GetGame().LoadingProgress;
        var done = 0;
        foreach (Chunk chunk in Values)
        {
            done++;
            LightSolver.SeedSkyLight(chunk);
            GameContext.GetGame().LoadingProgress = Math.Min(startProgress + (int)((float)done / (float)Values.Count * (targetProgress - startProgress)), targetProgress);
        }
        GameContext.GetGame().LoadingProgress = targetProgress;
    }

    /// <summary>
    /// Fills each chunk's unset neighbor links by looking up adjacent grid cells and setting the
    /// opposite link on the neighbor as well. Links that are already set are not checked again.
    /// North is Z+1, south is Z-1, east is X-1 and west is X+1.
    /// </summary>
    internal void LinkChunkNeighbors()
    {
        foreach (Chunk chunk in Values)
        {
            if (chunk.NeighborNorth == null)
            {
                Chunk north = GetCell(chunk.Position.X, chunk.Position.Z + 1u);
                if (north != null)
                {
                    chunk.NeighborNorth = north;
                    north.NeighborSouth = chunk;
                }
            }
            if (chunk.NeighborNorthEast == null)
            {
                Chunk northEast = GetCell(chunk.Position.X - 1u, chunk.Position.Z + 1u);
                if (northEast != null)
                {
                    chunk.NeighborNorthEast = northEast;
                    northEast.NeighborSouthWest = chunk;
                }
            }
            if (chunk.NeighborEast == null)
            {
                Chunk east = GetCell(chunk.Position.X - 1u, chunk.Position.Z);
                if (east != null)
                {
                    chunk.NeighborEast = east;
                    east.NeighborWest = chunk;
                }
            }
            if (chunk.NeighborSouthEast == null)
            {
                Chunk southEast = GetCell(chunk.Position.X - 1u, chunk.Position.Z - 1u);
                if (southEast != null)
                {
                    chunk.NeighborSouthEast = southEast;
                    southEast.NeighborNorthWest = chunk;
                }
            }
            if (chunk.NeighborSouth == null)
            {
                Chunk south = GetCell(chunk.Position.X, chunk.Position.Z - 1u);
                if (south != null)
                {
                    chunk.NeighborSouth = south;
                    south.NeighborNorth = chunk;
                }
            }
            if (chunk.NeighborSouthWest == null)
            {
                Chunk southWest = GetCell(chunk.Position.X + 1u, chunk.Position.Z - 1u);
                if (southWest != null)
                {
                    chunk.NeighborSouthWest = southWest;
                    southWest.NeighborNorthEast = chunk;
                }
            }
            if (chunk.NeighborWest == null)
            {
                Chunk west = GetCell(chunk.Position.X + 1u, chunk.Position.Z);
                if (west != null)
                {
                    chunk.NeighborWest = west;
                    west.NeighborEast = chunk;
                }
            }
            if (chunk.NeighborNorthWest == null)
            {
                Chunk northWest = GetCell(chunk.Position.X + 1u, chunk.Position.Z + 1u);
                if (northWest != null)
                {
                    chunk.NeighborNorthWest = northWest;
                    northWest.NeighborSouthEast = chunk;
                }
            }
        }
    }
}
