using System;
using System.Runtime.CompilerServices;
using WeldaVo.Guncraft.model;

#region FastBuilder
internal sealed class PlacementRule : GameScreen
{
    internal override bool IsActive()
    {
        if (BuildState.Selected.HasValue)
        {
            if (GameState.IsPaused || TileTable.Tiles[(int)BuildState.Selected.Value.Target.Type].Removable)
            {
                if (GameContext.Session.ProtectedPositions.Contains(BuildState.Selected.Value.Model))
                {
                    BuildState.Selected = null;
                    return false;
                }
                if (GameContext.Session.HasFloor || GameContext.Session.HasBedrock)
                {
                    if (BuildState.Selected.Value.Model.Y < 1)
                    {
                        return false;
                    }
                }
                BlockState bh = BuildState.Selected.Value.Target;
                if (!GameState.IsPaused)
                {
                    if (bh.IsOpen())
                    {
                        return false;
                    }
                }

                GridPoint position = BuildState.Selected.Value.Model;
                GameContext.Session.GetLocalPlayer().SoundPlayer.PlaySlideSound(position.ToVector3());
                BlockType blk = bh.Type;
                if (!GameState.IsPaused)
                {
                    GameState2.Log.Write(ResourceStrings.ResolveString(474041449));
                    if (BuildState.Options.IsSet(ItemDefinition2.Controls.WomStyle))
                    {
                        GameState2.Log.Write(ResourceStrings.ResolveString(474041357) + blk);
                        BuildState.AddBlocks(TileTable.Tiles[(int)blk].Value * 2, false);
                    }
                    else
                    {
                        GameState2.Log.Write(ResourceStrings.ResolveString(474041383) + blk);
                        BuildState.AddBlocks(TileTable.Tiles[(int)blk].Value, false);
                    }
                }
                //Place block
                PlaceBlock(position, BlockType.XYZ_None, GetExtents(), GameScreen.shift, 0);
                if (!GameState.IsPaused)
                {
                    GridPoint simplifiedPos = BuildState.Selected.Value.Model + new GridPoint(0, 1, 0);
                    if (WorldManager.GetBlock(simplifiedPos.X, simplifiedPos.Y, simplifiedPos.Z).Type == BlockType.XYZ_Snow
                        || WorldManager.GetBlock(simplifiedPos.X, simplifiedPos.Y, simplifiedPos.Z).Type == BlockType.XYZ_RedFlower
                        || WorldManager.GetBlock(simplifiedPos.X, simplifiedPos.Y, simplifiedPos.Z).Type == BlockType.XYZ_LongGrass)
                    {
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
