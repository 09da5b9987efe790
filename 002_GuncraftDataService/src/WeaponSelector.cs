/*
 * Selects and places prefab structures from one static list shared by every instance. LoadWeapons
 * fills the list from all content packages when GameState.IsPaused is set, and otherwise from the
 * checksum table. The selected index wraps through the list on button presses or offset changes.
 * IsActive tries a placement at the targeted block: it charges a price, queues a chunk request and
 * starts a per-structure cooldown stored in Scale. UpdateCooldowns counts that cooldown down each
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GuncraftDataService;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

internal sealed class WeaponSelector : GameScreen
{
    internal WeaponSelector(PlayerCharacter player)
        : base(player)
    {
    }

    // Methods
    internal override bool IsActive()
    {
        if (GetSelectedWeapon() == null)
        {
            return false;
        }
        // Price is the structure's weight times the reload-rate range multiplier, truncated toward
        // zero: weight 50 at multiplier 1.5 costs 75.
        int price = (int) (GetSelectedWeapon().GetWeight() * player.ReloadRate.GetRangeMultiplier());
        // Placement needs a target block and either eiz, or enough blocks plus either the paused
        // flag or an expired cooldown (Scale at or below 0).
        if ((player.TargetBlock != null) && ((((player.HasBlocks((uint) price) && (GameState.IsPaused || (GetSelectedWeapon().Scale <= 0.0)))) || player.eiz)))
        {
            GridPoint target = player.TargetBlock.Value.Model;
            GameContext.Session.GetLocalPlayer().Batcher.PlayClimbSound(target.ToVector3());
            // CurrentTime is 2 only when not paused and the maximum level is below the price;
            // otherwise it is 0.
            GameContext.Session.ChunkRequests.Add(new GameSession2.ChunkRequest { OriginX = target.X, OriginY = target.Y, OriginZ = target.Z, SourceId = GetSelectedWeapon().Id, Limit = GetSelectedWeapon().GetMaxHeight(), Context = GameContext.Session.Camera.GetHeading(), LocalSlot = player.PlayerId, CurrentTime = (!GameState.IsPaused && (player.ReloadRate.GetMaxLevel() < price)) ? 2f : ((float) 0), LastTick = 0.0, FrameIndex = 0u });
            // The new cooldown is the block count times the local player's build-time factor,
            // truncated to an integer. The MaxPrefabTimer flag caps it at 120.
            GetSelectedWeapon().Scale = (int) (GetSelectedWeapon().GetBlockCount() * GameContext.Session.GetLocalPlayer().GetBuildTimeFactor());
            if (player.ReloadRate.HasFlag(ItemDefinition2.Controls.MaxPrefabTimer))
            {
                GetSelectedWeapon().Scale = Math.Min((double) 120.0, (double) GetSelectedWeapon().Scale);
            }
            // The price is deducted after the request is queued and the cooldown is set.
            player.ConsumeStock((uint) price);
            return true;
        }
        return false;
    }

    internal override void RenderPreview(GameTime gameTime)
    {
        if ((player.TargetBlock != null) && (GetSelectedWeapon() != null))
        {
            GridPoint boxSize = new GridPoint(GetSelectedWeapon().GetSizeX(), GetSelectedWeapon().GetSizeY(), GetSelectedWeapon().GetSizeZ());
            BlastFlags mat = GameContext.Session.Camera.GetHeading();
            // Draws two ghosts: the structure box with its rotated center and offset, then a
            // single unit block at zero offset.
            DrawGhost(GameScreen.RotateOffset(mat, GetSelectedWeapon().GetCenter()), GameScreen.RotateOffset(mat, new BlockFace(1, 0, 1)), boxSize);
            DrawGhost(BlockFace.Zero, BlockFace.Zero, GridPoint.One);
        }
    }

    internal override void BlockTypeChanged(int offset)
    {
        if (GetWeaponCount() > 0)
        {
            // Adding the count before the modulo keeps the index non-negative for offsets down to
            // minus the count. With 5 structures, index 0 and offset -1 give 4.
            SetSelectedIndex((GetSelectedIndex() + offset + GetWeaponCount()) % GetWeaponCount());
        }
    }

    internal override void OnButtonPressed(Buttons button)
    {
        base.OnButtonPressed(button);
        // Bindings 0x2e and 0x2f step forward and back with wraparound. On an empty list, the back
        // step sets -1, which GetSelectedWeapon treats as no selection.
        if (button == InputBindings.Bindings[0x2e].Button)
        {
            if (GetSelectedIndex() < (GetWeaponCount() - 1))
            {
                SetSelectedIndex(GetSelectedIndex() + 1);
            }
            else
            {
                SetSelectedIndex(0);
            }
        }
        if (button == InputBindings.Bindings[0x2f].Button)
        {
            if (GetSelectedIndex() > 0)
            {
                SetSelectedIndex(GetSelectedIndex() - 1);
            }
            else
            {
                SetSelectedIndex(GetWeaponCount() - 1);
            }
        }
    }

    [SpecialName]
    internal override BlockFace GetExtents()
    {
        return new BlockFace(1, 1, 1);
    }

    internal static void ClearCooldowns()
    {
        foreach (Structure weapon in weapons)
        {
            weapon.Scale = 0.0;
        }
    }

    internal static int GetWeaponCount()
    {
        return weapons.Count;
    }

    internal static void UpdateCooldowns(GameTime gameTime)
    {
        foreach (Structure weapon in weapons)
        {
            // Cooldowns stop at 0: a Scale of 2.5 becomes 1.5 after a one-second frame.
            weapon.Scale = Math.Max((double) 0.0, (double) (weapon.Scale - gameTime.ElapsedGameTime.TotalSeconds));
        }
    }

    internal static void LoadWeapons()
    {
        // Because the list is static, reloading replaces it for every selector. The selected index
        // is not adjusted, and if it falls past the end, GetSelectedWeapon returns null.
        weapons.Clear();
        if (GameState.IsPaused)
        {
            foreach (Structure structure in GameState2.ContentPackages.GetValues())
            {
                weapons.Add(structure);
            }
        }
        else
        {
            // Checksums with no matching package are skipped, so the list follows the table's
            // order.
            for (int i = 0; i < GameSession.ChecksumTable.Length; i++)
            {
                Structure weapon = GameState2.ContentPackages.Find(GameSession.ChecksumTable[i]);
                if (weapon != null)
                {
                    weapons.Add(weapon);
                }
            }
        }
    }

    internal void ResetWeapons()
    {
        foreach (Structure structure in weapons)
        {
            structure.LoadFromFile();
        }
    }

    internal int GetSelectedIndex()
    {
        return this.selectedIndex;
    }

    private void SetSelectedIndex(int index)
    {
        this.selectedIndex = index;
    }

    internal Structure GetSelectedWeapon()
    {
        // Out-of-range indices return null instead of throwing, and IsActive and RenderPreview
        // check for that null.
        if ((GetSelectedIndex() >= 0) && (GetSelectedIndex() < weapons.Count))
        {
            return weapons[GetSelectedIndex()];
        }
        return null;
    }

    // Fields
    private int selectedIndex;
    private static List<Structure> weapons = new List<Structure>();
}
