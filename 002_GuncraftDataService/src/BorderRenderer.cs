/*
 * Rotates the block at the player's secondary target by one orientation step and writes a copy of
 * it back in place. While the game is paused and boundary axes are set, it also rotates that
 * block's reflections about the team anchor. Both methods follow the same path: the original
 * first, then the Z reflection, then the X reflection, then the diagonal reflection when both axes
 * apply. They differ only in the direction of each step.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Substrate;

internal sealed class BorderRenderer : GameScreen {
    internal BorderRenderer(PlayerCharacter player) : base(player) {
    }

    /// <summary>
    /// The original and the diagonal copy step by +3 mod 4, one step back (e.g. 0 becomes 3). The
    /// single-axis reflections step by +1 mod 4, the opposite way, since one reflection reverses
    /// turning direction and two reflections restore it.
    /// </summary>
    internal void BuildBordersClockwise() {
        if (!player.SecondaryTarget.HasValue) {
            return;
        }
        BlockState original = player.SecondaryTarget.Value.Target;
        // A fresh state is built from the target's type and flags so that only orientation
        // changes. Rotation starts from the target's own orientation, e.g. 1 becomes 0.
        BlockState block = new BlockState(original.Type);
        block.flags = original.flags;
        block.SetOrientation((byte)((original.GetOrientation() + 3) % 4));
        WorldManager.PlaceBlockAt(player.SecondaryTarget.Value.Model, block, BlockFace.Normal, BlastFlags.None, false);
        // Reflections are only touched in the paused state with at least one axis flag set;
        // otherwise only the original block is placed.
        if (!GameState.IsPaused || WorldManager.BoundaryAxes == 0) {
            return;
        }
        GridPoint position = player.SecondaryTarget.Value.Model;
        int? offsetX = null;
        int? offsetZ = null;
        if ((WorldManager.BoundaryAxes & WorldManager.AxisFlags.MirrorZ) != 0) {
            // This reflects the position about the anchor: with anchor Z 100 and block Z 103, the
            // offset is 3 and the mirrored Z is 97. The offset is kept so the diagonal step can
            // tell which axes were handled.
            offsetZ = (int)(position.Z - WorldManager.TeamAnchor.Z);
            uint mirroredZ = (uint)(WorldManager.TeamAnchor.Z - offsetZ.Value);
            // The mirrored block is read back from the world and rotated from its own current
            // orientation, not copied from the original.
            block = WorldManager.GetBlock(position.X, position.Y, mirroredZ);
            block.SetOrientation((byte)((block.GetOrientation() + 1) % 4));
            WorldManager.PlaceBlockAt(new GridPoint(position.X, position.Y, mirroredZ), block, BlockFace.Normal, BlastFlags.None, false);
        }
        if ((WorldManager.BoundaryAxes & WorldManager.AxisFlags.MirrorX) != 0) {
            offsetX = (int)(position.X - WorldManager.TeamAnchor.X);
            uint mirroredX = (uint)(WorldManager.TeamAnchor.X - offsetX.Value);
            block = WorldManager.GetBlock(mirroredX, position.Y, position.Z);
            block.SetOrientation((byte)((block.GetOrientation() + 1) % 4));
            WorldManager.PlaceBlockAt(new GridPoint(mirroredX, position.Y, position.Z), block, BlockFace.Normal, BlastFlags.None, false);
        }
        // A diagonal copy exists only when both axes are flagged, because both offsets must be
        // set. It combines both reflections, e.g. (103, 205) with anchor (100, 200) maps to (97,
        // 195).
        if (!offsetX.HasValue || !offsetZ.HasValue) {
            return;
        }
        uint diagonalX = (uint)(WorldManager.TeamAnchor.X - offsetX.Value);
        uint diagonalZ = (uint)(WorldManager.TeamAnchor.Z - offsetZ.Value);
        block = WorldManager.GetBlock(diagonalX, position.Y, diagonalZ);
        block.SetOrientation((byte)((block.GetOrientation() + 3) % 4));
        WorldManager.PlaceBlockAt(new GridPoint(diagonalX, position.Y, diagonalZ), block, BlockFace.Normal, BlastFlags.None, false);
    }

    /// <summary>
    /// Same path as the clockwise routine with the steps swapped: the original and diagonal copy
    /// step +1 mod 4 (e.g. 3 becomes 0), and the single-axis reflections step +3 mod 4.
    /// </summary>
    internal void BuildBordersCounterClockwise() {
        if (!player.SecondaryTarget.HasValue) {
            return;
        }
        BlockState original = player.SecondaryTarget.Value.Target;
        BlockState block = new BlockState(original.Type);
        block.flags = original.flags;
        block.SetOrientation((byte)((original.GetOrientation() + 1) % 4));
        WorldManager.PlaceBlockAt(player.SecondaryTarget.Value.Model, block, BlockFace.Normal, BlastFlags.None, false);
        if (!GameState.IsPaused || WorldManager.BoundaryAxes == 0) {
            return;
        }
        GridPoint position = player.SecondaryTarget.Value.Model;
        int? offsetX = null;
        int? offsetZ = null;
        if ((WorldManager.BoundaryAxes & WorldManager.AxisFlags.MirrorZ) != 0) {
            offsetZ = (int)(position.Z - WorldManager.TeamAnchor.Z);
            uint mirroredZ = (uint)(WorldManager.TeamAnchor.Z - offsetZ.Value);
            block = WorldManager.GetBlock(position.X, position.Y, mirroredZ);
            block.SetOrientation((byte)((block.GetOrientation() + 3) % 4));
            WorldManager.PlaceBlockAt(new GridPoint(position.X, position.Y, mirroredZ), block, BlockFace.Normal, BlastFlags.None, false);
        }
        if ((WorldManager.BoundaryAxes & WorldManager.AxisFlags.MirrorX) != 0) {
            offsetX = (int)(position.X - WorldManager.TeamAnchor.X);
            uint mirroredX = (uint)(WorldManager.TeamAnchor.X - offsetX.Value);
            block = WorldManager.GetBlock(mirroredX, position.Y, position.Z);
            block.SetOrientation((byte)((block.GetOrientation() + 3) % 4));
            WorldManager.PlaceBlockAt(new GridPoint(mirroredX, position.Y, position.Z), block, BlockFace.Normal, BlastFlags.None, false);
        }
        if (!offsetX.HasValue || !offsetZ.HasValue) {
            return;
        }
        uint diagonalX = (uint)(WorldManager.TeamAnchor.X - offsetX.Value);
        uint diagonalZ = (uint)(WorldManager.TeamAnchor.Z - offsetZ.Value);
        block = WorldManager.GetBlock(diagonalX, position.Y, diagonalZ);
        block.SetOrientation((byte)((block.GetOrientation() + 1) % 4));
        WorldManager.PlaceBlockAt(new GridPoint(diagonalX, position.Y, diagonalZ), block, BlockFace.Normal, BlastFlags.None, false);
    }
}
