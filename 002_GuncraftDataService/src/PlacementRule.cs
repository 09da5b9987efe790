/*
 * Decides whether the player's targeted block gets cleared. When a target exists and the game is
 * paused or the block's type is marked Removable, several guards may refuse. Otherwise it plays a
 * slide sound and, outside pause, refunds the block's cost. It then sets the block to XYZ_None and
 * also clears snow, red flower or long grass directly above it, returning true only when a block
 * was cleared.
 */
using System;
using System.Runtime.CompilerServices;
using WeldaVo.Guncraft.model;

#region FastBuilder
internal sealed class PlacementRule : GameScreen
{
    internal PlacementRule(PlayerCharacter player) : base(player)
    {
    }

    internal override bool IsActive()
    {
        // Without a target nothing happens.
        if (player.TargetBlock.HasValue)
        {
            // Pause bypasses the Removable check on the block type.
            if (GameState.IsPaused || TileTable.Tiles[(int)player.TargetBlock.Value.Target.Type].Removable)
            {
                // A target listed in the session's block positions is dropped and left untouched.
                if (GameContext.Session.BlockPositions.Contains(player.TargetBlock.Value.Model))
                {
                    player.TargetBlock = null;
                    return false;
                }
                if (GameContext.Session.IsDead || GameContext.Session.Loadout != ColorChoice.None)
                {
                    // While dead or with a loadout chosen, blocks at Y 0 or below cannot be
                    // cleared.
                    if (player.TargetBlock.Value.Model.Y < 1)
                    {
                        return false;
                    }
                }
                BlockState bh = player.TargetBlock.Value.Target;
                if (!GameState.IsPaused)
                {
                    // Outside pause, open blocks are left alone.
                    if (bh.IsOpen())
                    {
                        return false;
                    }
                }

                GridPoint position = player.TargetBlock.Value.Model;
                GameContext.Session.GetLocalPlayer().Batcher.PlaySlideSound(position.ToVector3());
                BlockType blk = bh.Type;
                if (!GameState.IsPaused)
                {
                    GameState2.Log.Write(ResourceStrings.ResolveString(474041449));
                    if (player.ReloadRate.HasFlag(ItemDefinition2.Controls.WomStyle))
                    {
                        GameState2.Log.Write(ResourceStrings.ResolveString(474041357) + blk);
                        // With the WomStyle control flag, the refund is double the cost; for a
                        // cost of 3 the player gets 6.
                        player.RestoreStock(TileTable.Tiles[(int)blk].Cost * 2, false);
                    }
                    else
                    {
                        GameState2.Log.Write(ResourceStrings.ResolveString(474041383) + blk);
                        player.RestoreStock(TileTable.Tiles[(int)blk].Cost, false);
                    }
                }
                //Place block
                PlaceBlock(position, BlockType.XYZ_None, GetExtents(), GameScreen.shift, 0);
                if (!GameState.IsPaused)
                {
                    // The cell directly above the cleared block, Y plus one.
                    GridPoint simplifiedPos = player.TargetBlock.Value.Model + new GridPoint(0, 1, 0);
                    if (WorldManager.GetBlock(simplifiedPos.X, simplifiedPos.Y, simplifiedPos.Z).Type == BlockType.XYZ_Snow
                        || WorldManager.GetBlock(simplifiedPos.X, simplifiedPos.Y, simplifiedPos.Z).Type == BlockType.XYZ_RedFlower
                        || WorldManager.GetBlock(simplifiedPos.X, simplifiedPos.Y, simplifiedPos.Z).Type == BlockType.XYZ_LongGrass)
                    {
                        // Clears loose cover so it does not sit on an empty cell.
                        PlaceBlock(simplifiedPos, BlockType.XYZ_None, GetExtents(), GameScreen.shift, 0);
                    }
                }
                return true;
            }
        }
        return false;
    }
}
#endregion
