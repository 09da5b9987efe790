/*
 * Lets the player place, copy, cut, paste and save blocks in the world. The tool keeps an index
 * into the shared WorldManager.ActiveBlockTypes array. Button and scroll handlers move that index
 * with wraparound. IsActive places the selected type at the player's secondary target after zone,
 * loading, trebuchet-spacing and stock checks. While the game is paused, HandleButtons drives
 * clipboard copy, cut and paste and a save-to-file path; all of these use CollectBlocks to walk
 * the same rotated shape around the target that RenderPreview draws as ghosts.
 */
#define LOG

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using WeldaVo.Guncraft.model;
using Ionic.Zlib;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

internal sealed class BlockBuildTool : GameScreen
{
    // Fields
    private int selectedIndex;
    /// <summary>
    /// Holds the blocks from the last copy or cut with unrotated shape offsets, so paste can rotate
    /// them by the camera heading at paste time; it is cleared before each copy or cut.
    /// </summary>
    private List<TargetPair> clipboard = new List<TargetPair>();

    internal BlockBuildTool(PlayerCharacter owner)
        : base(owner)
    {
        SetSelectedIndex(0);
    }

    // Methods
    internal BlockType SelectedBlockType()
    {
        return WorldManager.ActiveBlockTypes[SelectedIndex()];
    }

    internal int SelectedIndex()
    {
        return selectedIndex;
    }

    internal void SetSelectedIndex(int newValue)
    {
        selectedIndex = newValue;
    }

    /// <summary>
    /// Tries to place the selected block at the secondary target and returns true only when it did.
    /// It rejects the placement when there is no target, when the target tile's Subtitles flag is
    /// off, or when the target lies in the enemy zone (or in the player's own zone while
    /// ProtectOwnZone is set).
    /// </summary>
    internal override bool IsActive()
    {
        if (!player.SecondaryTarget.HasValue)
        {
            return false;
        }
        GridPoint target = player.SecondaryTarget.Value.Model;
        if (!TileTable.Tiles[(byte)WorldManager.GetBlockAt(target.ToVector3()).Type].Subtitles)
        {
            return false;
        }
        if (GameContext.Session.Aim != null)
        {
            Team enemy = player.Team == Team.XYZ_Red ? Team.XYZ_Blue : Team.XYZ_Red;
            if (GameContext.Session.Aim.IsInSlot(target, enemy) ||
                (GameContext.Session.ProtectOwnZone && GameContext.Session.Aim.IsInSlot(target, player.Team)))
            {
                return false;
            }
        }

        BlockType SelectedBlockType = this.SelectedBlockType();

        // A trebuchet needs the corners 12 blocks out on X and Z to be loaded, so its whole
        // footprint is in memory.
        if (SelectedBlockType == BlockType.XYZ_RedTrebuchet || SelectedBlockType == BlockType.XYZ_BlueTrebuchet)
        {
            if (!WorldManager.IsPositionLoaded(target.X - 12u, target.Y, target.Z - 12u)
                || !WorldManager.IsPositionLoaded(target.X + 12u, target.Y, target.Z + 12u))
            {
                return false;
            }
        }
        // Refuses a second trebuchet of the same colour when the recorded one is within 12 on both
        // X and Z; for example, a marker at X=100 and a target at X=110 differ by 10, which is
        // rejected if Z is also that close.
        if (SelectedBlockType == BlockType.XYZ_RedTrebuchet && WorldManager.TrebuchetPositions.ContainsKey(BlockType.XYZ_RedTrebuchet))
        {
            GridPoint marker = WorldManager.TrebuchetPositions[BlockType.XYZ_RedTrebuchet];
            if (Math.Abs((int)(target.X - marker.X)) <= 12 && Math.Abs((int)(target.Z - marker.Z)) <= 12)
            {
                return false;
            }
        }
        else if (SelectedBlockType == BlockType.XYZ_BlueTrebuchet && WorldManager.TrebuchetPositions.ContainsKey(BlockType.XYZ_BlueTrebuchet))
        {
            GridPoint marker = WorldManager.TrebuchetPositions[BlockType.XYZ_BlueTrebuchet];
            if (Math.Abs((int)(target.X - marker.X)) <= 12 && Math.Abs((int)(target.Z - marker.Z)) <= 12)
            {
                return false;
            }
        }

        // The target must be loaded and must not already be listed in the session's
        // BlockPositions.
        if (!WorldManager.IsPositionLoaded(target.X, target.Y, target.Z) || GameContext.Session.BlockPositions.Contains(target))
        {
            return false;
        }

        // Cost is the tile's SampleCount plus the reload bonus, floored at zero: SampleCount 3
        // with bonus -1 costs 2, and with bonus -5 costs 0.
        int num = Math.Max(0, (int)TileTable.Tiles[(byte)SelectedBlockType].SampleCount + player.ReloadRate.GetTotalBonus());
        // Players with InfiniteBlocks skip the stock check, yet the consume branch below still
        // runs for them.
        if ((player.SecondaryTarget.HasValue && player.HasBlocks((uint)num)) || player.InfiniteBlocks)
        {
            // Single-sample blocks placed with the CheapBuild flag cost nothing; instead they
            // count toward CheapBlocksPlaced and score a point in siege mode.
            if (player.ReloadRate.HasFlag(ItemDefinition2.Controls.CheapBuild) && TileTable.Tiles[(byte)SelectedBlockType].SampleCount == 1u)
            {
                player.CheapBlocksPlaced++;
                if (GameState.Session.Mode == GameMode.SiegeMode)
                {
                    player.AddBlockScore(1);
                }
            }
            else
            {
                int changeinammo = player.ReloadRate.GetTotalBonus();
                // The uint-plus-int sum is computed as long, so a negative bonus is floored at
                // zero before the cast back to uint.
                player.ConsumeStock((uint)Math.Max(0L, TileTable.Tiles[(byte)SelectedBlockType].SampleCount + changeinammo));
            }
            WeaponSoundPlayer Sound = GameContext.Session.GetLocalPlayer().Batcher;
            Sound.PlayLandSound(player.SecondaryTarget.Value.Model.ToVector3());
            PlaceBlock(target, SelectedBlockType, GetExtents(), GameScreen.shift, 0);
            // Refreshes the secondary target so it holds the block now at that position.
            player.SecondaryTarget = new TargetPair(target, WorldManager.GetBlock(target.X, target.Y, target.Z));
            player.Statistics.BlocksBuilt++;
            // A gun-handle slot reverts to the solid colour type after one placement.
            if (WorldManager.ActiveBlockTypes[SelectedIndex()] == BlockType.XYZ_GunHandle)
            {
                WorldManager.ActiveBlockTypes[SelectedIndex()] = BlockType.XYZ_SolidColorGC;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Draws a ghost block for every cell IsInsideShape accepts. X and Z run symmetrically, so
    /// extents (3,2,3) cover -2..2. Y runs 0..1 for an extent of 2 and -2..0 for an extent of -2,
    /// giving upward or downward shapes. Each offset is rotated by the camera heading and moved by
    /// the rotated GameScreen.shift.
    /// </summary>
    internal override void RenderPreview(GameTime gameTime)
    {
        BlockFace Position = GameScreen.RotateOffset(GameContext.Session.Camera.GetHeading(), GameScreen.shift);
        for (int x = 1 - GetExtents().X; x < GetExtents().X; x++)
        {
            int y = GetExtents().Y < 0 ? GetExtents().Y : 0;
            while (y < (GetExtents().Y > 0 ? GetExtents().Y : 1))
            {
                for (int z = 1 - GetExtents().Z; z < GetExtents().Z; z++)
                {
                    if (GameScreen.IsInsideShape(GetExtents(), x, y, z))
                    {
                        DrawGhost(GameScreen.RotateOffset(GameContext.Session.Camera.GetHeading(), new BlockFace(x, y, z)) + new BlockFace(Position.X, Position.Y, Position.Z), BlockFace.Up, GridPoint.One);
                    }
                }
                y++;
            }
        }
    }

    internal override void OnButtonPressed(Buttons button)
    {
        // Siege mode, or a selected gun handle or muzzle flash, locks the selection.
        if (GameState.Session.Mode == GameMode.SiegeMode)
        {
            return;
        }
        if ((WorldManager.ActiveBlockTypes[SelectedIndex()] == BlockType.XYZ_GunHandle) || (WorldManager.ActiveBlockTypes[SelectedIndex()] == BlockType.XYZ_MuzzleFlash))
        {
            return;
        }
        // Binding 46 steps forward and binding 47 steps back, each wrapping at the ends of the
        // array.
        if (button == InputBindings.Bindings[46].Button)
        {
            if (SelectedIndex() < (WorldManager.ActiveBlockTypes.Length - 1))
            {
                SetSelectedIndex(SelectedIndex() + 1);
            }
            else
            {
                SetSelectedIndex(0);
            }
        }
        if (button == InputBindings.Bindings[47].Button)
        {
            if (SelectedIndex() > 0)
            {
                SetSelectedIndex(SelectedIndex() - 1);
            }
            else
            {
                SetSelectedIndex(WorldManager.ActiveBlockTypes.Length - 1);
            }
        }
    }

    /// <summary>
    /// Adding the array length before the modulo keeps a small negative delta in range: with 8
    /// types, index 0 and delta -1 give (0-1+8)%8 = 7.
    /// </summary>
    internal override void BlockTypeChanged(int delta)
    {
        if (GameState.Session.Mode == GameMode.SiegeMode)
        {
            return;
        }
        if (delta != 0)
        {
            SetSelectedIndex((SelectedIndex() + delta + WorldManager.ActiveBlockTypes.Length) % WorldManager.ActiveBlockTypes.Length);
        }
    }

    /// <summary>
    /// Overwrites slot 0 of the shared array with the team's block type and leaves the selected
    /// index alone.
    /// </summary>
    internal void SetTeamBlock()
    {
        BlockType[] types = WorldManager.ActiveBlockTypes;
        int idx = 0;
        types[idx] = player.Team == Team.XYZ_Red ? BlockType.XYZ_RedTeamBlock : BlockType.XYZ_BlueTeamBlock;
    }

    /// <summary>
    /// Fills every slot with the solid colour type and selects slot 0.
    /// </summary>
    internal void ResetBlocks()
    {
        for (int i = 0; i < WorldManager.ActiveBlockTypes.Length; i++)
        {
            WorldManager.ActiveBlockTypes[i] = BlockType.XYZ_SolidColorGC;
        }

        SetSelectedIndex(0);
    }

    internal override void HandleButtons(GameTime gameTime)
    {
        base.HandleButtons(gameTime);

        // Clipboard and save chords are read only while the game is paused.
        if (GameState.IsPaused)
        {
            if (InputBindings.IsBinding67Chord() || InputBindings.IsKey88Chord())
            {
                if (player.SecondaryTarget.HasValue)
                {
                    // The key-88 chord cuts, emptying the source cells, while the binding-67 chord
                    // copies; both replace the clipboard contents and end the call.
                    bool cut = InputBindings.IsKey88Chord();
                    clipboard.Clear();
                    CollectBlocks(clipboard, cut);
                    return;
                }
            }
            if (InputBindings.IsKey86Chord() && player.SecondaryTarget.HasValue)
            {
                BlockFace shiftOffset = GameScreen.RotateOffset(GameContext.Session.Camera.GetHeading(), GameScreen.shift);
                // The paste origin is the target plus the rotated shift, matching where
                // CollectBlocks and RenderPreview place the shape.
                GridPoint origin = shiftOffset + player.SecondaryTarget.Value.Model;
                foreach (TargetPair entry in clipboard)
                {
                    // Stored offsets went through uint casts; casting them back to int restores
                    // negative values such as -1 before rotation.
                    BlockFace rotated = GameScreen.RotateOffset(GameContext.Session.Camera.GetHeading(), new BlockFace((int)entry.Model.X, (int)entry.Model.Y, (int)entry.Model.Z));
                    WorldManager.PlaceBlockAt(rotated + origin, entry.Target, BlockFace.None, BlastFlags.None, false);
                }
            }
            else if (InputBindings.IsKey83Chord() && player.SecondaryTarget.HasValue)
            {
                // The save path gathers blocks into a fresh list, so CollectBlocks stores offsets
                // already rotated by the current heading rather than raw ones.
                List<TargetPair> WantedBlocks = new List<TargetPair>();
                CollectBlocks(WantedBlocks, false);
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.InitialDirectory = GameState2.GetDocumentsDirectory();
                dialog.Filter = ResourceStrings.ResolveString(474067429);
                dialog.FilterIndex = 1;
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    if (File.Exists(dialog.FileName))
                    {
                        // An existing file is backed up before FileMode.Create truncates it.
                        ChunkMap.BackupFile(dialog.FileName);
                    }
                    try
                    {
                        using (FileStream file = File.Open(dialog.FileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                        {
                            // The GZip stream leaves the file open and is disposed first, flushing
                            // the compressed data before the FileStream closes.
                            using (GZipStream zip = new GZipStream(file, CompressionMode.Compress, CompressionLevel.Default, true))
                            {
                                BinaryWriter writer = new BinaryWriter(zip);
                                // Writes format number 3 and the file's base name ahead of the
                                // block entries.
                                writer.Write(3);
                                writer.Write(Path.GetFileNameWithoutExtension(dialog.FileName));
                                ChunkMap.WriteEntities(WantedBlocks, writer);
                            }
                        }
                        // Registers the saved file as a content package and, if the game is still
                        // paused, reloads weapons.
                        GameState2.ContentPackages.Register(dialog.FileName);
                        if (GameState.IsPaused)
                        {
                            WeaponSelector.LoadWeapons();
                        }
                    }
                    catch (Exception ex)
                    {
                        GameState2.Log.LogException(ex);
                        GameState2.Log.Flush();
                        // Both failure branches log and flush the exception first; a missing
                        // folder gets its own message, and any other failure gets the generic
                        // save-failed text.
                        if (ex is DirectoryNotFoundException)
                        {
                            GameState2.ShowMessage(ResourceStrings2.DirectoryMissingText(), ResourceStrings.ResolveString(474073142), MessageBoxButtons.OK, MessageBoxIcon.None);
                        }
                        else
                        {
                            GameState2.ShowMessage(ResourceStrings2.SaveFailedText(), ResourceStrings.ResolveString(474073142), MessageBoxButtons.OK, MessageBoxIcon.None);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Walks the same shape cells as RenderPreview. Each cell is resolved to a world position from
    /// the rotated offset, the rotated shift and the secondary target, and the block there is
    /// appended when that position is loaded; unloaded cells are skipped. Callers must ensure
    /// SecondaryTarget has a value.
    /// </summary>
    internal void CollectBlocks(List<TargetPair> blocks, bool cut)
    {
        BlockFace shiftOffset = GameScreen.RotateOffset(GameContext.Session.Camera.GetHeading(), GameScreen.shift);
        for (int X = 1 - GetExtents().X; X < GetExtents().X; X++)
        {
            int Y = GetExtents().Y < 0 ? GetExtents().Y : 0;
            while (Y < (GetExtents().Y > 0 ? GetExtents().Y : 1))
            {
                for (int Z = 1 - GetExtents().Z; Z < GetExtents().Z; Z++)
                {
                    if (GameScreen.IsInsideShape(GetExtents(), X, Y, Z))
                    {
                        BlockFace rotated = GameScreen.RotateOffset(GameContext.Session.Camera.GetHeading(), new BlockFace(X, Y, Z));
                        GridPoint EndMat = rotated + shiftOffset + player.SecondaryTarget.Value.Model;
                        if (WorldManager.IsPositionLoaded(EndMat.X, EndMat.Y, EndMat.Z))
                        {
                            // Comparing the list reference picks the offset form: the clipboard
                            // gets raw shape offsets, and any other list gets rotated ones.
                            blocks.Add(new TargetPair(blocks == clipboard ? new GridPoint((uint)X, (uint)Y, (uint)Z) : new GridPoint((uint)rotated.X, (uint)rotated.Y, (uint)rotated.Z), WorldManager.GetBlockAtPosition(EndMat)));
                            if (cut)
                            {
                                // In cut mode a cell is emptied only after its block has been
                                // recorded.
                                WorldManager.PlaceBlockAt(EndMat, BlockState.Empty, BlockFace.None, BlastFlags.None, false);
                            }
                        }
                    }
                }
                Y++;
            }
        }
    }
}
