/*
 * Provides the shared base for screens that preview and place blocks. Each frame, UpdateSelection
 * reads keys to grow, shrink and shift a box or to resize a targeted checkpoint, and it turns a
 * facing in quarter steps. Box size, shift, facing and Shape are static, so every screen sees the
 * same values. DrawGhost renders the box at the player's secondary target. PlaceBlock turns its
 * offset through RotateOffset using the camera side and facing, and when paused with boundary axes
 * set it also places copies mirrored about the team anchor.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;

/// <summary> Draws the placement box and handles the keys
/// that resize, shift and rotate it. </summary>
internal abstract partial class GameScreen {

    /// <summary>
    /// Owner of the secondary target that DrawGhost places the box on.
    /// </summary>
    protected PlayerCharacter player;

    /// <summary> Model that is to be drawn in world as a box. </summary>
    protected Model Model;

    /// <summary> Effect used to render the box. </summary>
    protected BasicEffect Effect;

    /// <summary> Texture of the box. </summary>
    protected Texture2D Texture;

    /// <summary>
    /// Shared by all screens; IsInsideShape treats any value other than Sphere, Diamond or Cylinder
    /// as a full box.
    /// </summary>
    internal static ShapeKind Shape;

    /// <summary> Shape of the placement; the key cycles through the four values, 0 being the full box. </summary>
    internal enum ShapeKind {
        Sphere = 1,
        Diamond = 2,
        Cylinder = 3
    }

    /// <summary>
    /// Counts quarter turns and is kept in 0..3 by the modulo in UpdateSelection; RotateOffset adds
    /// twice this value to an eight-way direction.
    /// </summary>
    private static int facing;

    /// <summary>
    /// Box size per axis; X and Z stay at 1 or more, while Y skips 0 and can go negative.
    /// </summary>
    private static BlockFace extents = new BlockFace(1, 1, 1);

    /// <summary>
    /// Box offset, reset to zero whenever UpdateSelection is outside editing mode.
    /// </summary>
    protected static BlockFace shift = new BlockFace(0, 0, 0);

    /// <summary> Used for delayed box editing. </summary>
    protected static float holdTimeX, holdTimeY, holdTimeZ, repeatTimeX, repeatTimeY, repeatTimeZ;

    /// <summary>
    /// InitializeAssets is virtual and runs here, so a derived override executes before the derived
    /// constructor body.
    /// </summary>
    protected GameScreen(PlayerCharacter player) {
        this.player = player;
        InitializeAssets();
    }

    private static void SetFacing(int value) {
        facing = value;
    }

    internal static int GetFacing() {
        return facing;
    }

    /// <summary>
    /// Needs the graphics device and content manager to be ready; the asset names come from
    /// ResourceStrings.
    /// </summary>
    internal virtual void InitializeAssets() {
        Effect = new BasicEffect(GameContext.GetDevice());
        Model = GameContext.GetContent().Load<Model>(ResourceStrings.ResolveString(474041401));
        Texture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474042333));
    }

    internal virtual bool IsActive() {
        return true;
    }

    internal virtual void BlockTypeChanged(int curIndex) {
    }

    internal virtual void OnButtonPressed(Buttons key) {
    }

    /// <summary>
    /// Binding 46 or an action request from the player sends binding 46's button; binding 47 is
    /// checked separately, so both can fire in one frame.
    /// </summary>
    internal virtual void HandleButtons(GameTime gameTime) {
        if (InputBindings.IsBinding46Down() || GameContext.Session.GetLocalPlayer().ActionRequested) {
            OnButtonPressed(InputBindings.Bindings[46].Button);
        }
        if (InputBindings.IsBinding47Down()) {
            OnButtonPressed(InputBindings.Bindings[47].Button);
        }
    }

    internal virtual BlockFace GetExtents() {
        return extents;
    }

    /// <summary>
    /// The default preview is one block-sized box with no offset or direction.
    /// </summary>
    internal virtual void RenderPreview(GameTime gameTime) {
        DrawGhost(BlockFace.Zero, BlockFace.Zero, GridPoint.One);
    }

    /// <summary>
    /// Edits only while paused and outside menus and chat; otherwise the box size and shift reset
    /// to their defaults. The facing keys at the end are read in every case except when a targeted
    /// checkpoint is not found.
    /// </summary>
    internal static void UpdateSelection(GameTime gt) {
        if (GameState.IsPaused && !GameContext.Session.GetLocalPlayer().IsInMenu && !GameContext.Session.GetLocalPlayer().IsChatOpen) {
            if (GameContext.Session.GetLocalPlayer().TargetBlock.HasValue
                && GameContext.Session.GetLocalPlayer().TargetBlock.Value.Target.Type == BlockType.XYZ_Checkpoint) {
                
                // Searches linearly for the checkpoint whose position equals the targeted block;
                // if none matches, the method returns early.
                int cp_index = 0;
                for (; cp_index < WorldManager.Checkpoints.Count; cp_index++) {
                    if (WorldManager.Checkpoints[cp_index].Item1 == GameContext.Session.GetLocalPlayer().TargetBlock.Value.Model)
                        break;
                }
                if (cp_index >= WorldManager.Checkpoints.Count)
                    return;
                
                // For checkpoint bounds, bindings 33 and 34 grow and shrink Z, and 35 and 36 grow
                // and shrink Y; neither goes below 1, and X is always written as 0.
                if (InputBindings.IsBinding33DownUnmodified()) {
                    WorldManager.Checkpoints[cp_index].Item2.Scale =
                        new GridPoint(0u, WorldManager.Checkpoints[cp_index].Item2.Scale.Y,
                                      WorldManager.Checkpoints[cp_index].Item2.Scale.Z + 1u);
                }
                if (InputBindings.IsBinding34DownUnmodified() && WorldManager.Checkpoints[cp_index].Item2.Scale.Z > 1u) {
                    WorldManager.Checkpoints[cp_index].Item2.Scale =
                        new GridPoint(0u, WorldManager.Checkpoints[cp_index].Item2.Scale.Y,
                                      WorldManager.Checkpoints[cp_index].Item2.Scale.Z - 1u);
                }
                if (InputBindings.IsBinding35DownUnmodified()) {
                    WorldManager.Checkpoints[cp_index].Item2.Scale =
                        new GridPoint(0u, WorldManager.Checkpoints[cp_index].Item2.Scale.Y + 1u,
                                      WorldManager.Checkpoints[cp_index].Item2.Scale.Z);
                }
                if (InputBindings.IsBinding36DownUnmodified() && WorldManager.Checkpoints[cp_index].Item2.Scale.Y > 1u) {
                    WorldManager.Checkpoints[cp_index].Item2.Scale =
                        new GridPoint(0u, WorldManager.Checkpoints[cp_index].Item2.Scale.Y - 1u,
                                      WorldManager.Checkpoints[cp_index].Item2.Scale.Z);
                }
            } else {
                if (InputBindings.IsBinding33DownUnmodified()) {
                    extents = new BlockFace(extents.X + 1, extents.Y, extents.Z);
                }
                // Y steps from -1 straight to 1 and never stops at 0.
                if (InputBindings.IsBinding35DownUnmodified()) {
                    extents = extents.Y == -1
                        ? new BlockFace(extents.X, extents.Y + 2, extents.Z)
                        : new BlockFace(extents.X, extents.Y + 1, extents.Z);
                }
                if (InputBindings.IsBinding37DownUnmodified()) {
                    extents = new BlockFace(extents.X, extents.Y, extents.Z + 1);
                }
                // The hold time sums frame durations. After a second of holding, X snaps back to 1
                // on every update until the key is released, which clears the timer.
                if (InputBindings.IsBinding33PressedUnmodified()) {
                    holdTimeX += (float)gt.ElapsedGameTime.TotalSeconds;
                    if (holdTimeX >= 1)
                        extents = new BlockFace(1, extents.Y, extents.Z);
                } else {
                    holdTimeX = 0;
                }
                if (InputBindings.IsBinding35PressedUnmodified()) {
                    holdTimeY += (float)gt.ElapsedGameTime.TotalSeconds;
                    if (holdTimeY >= 1)
                        extents = new BlockFace(extents.X, 1, extents.Z);
                } else {
                    holdTimeY = 0;
                }
                if (InputBindings.IsBinding37PressedUnmodified()) {
                    holdTimeZ += (float)gt.ElapsedGameTime.TotalSeconds;
                    if (holdTimeZ >= 1)
                        extents = new BlockFace(extents.X, extents.Y, 1);
                } else {
                    holdTimeZ = 0;
                }

                // The guard keeps X at 1 or more; Z is guarded the same way below.
                if (InputBindings.IsBinding34DownUnmodified() && extents.X > 1) {
                    extents = new BlockFace(extents.X - 1, extents.Y, extents.Z);
                }
                if (InputBindings.IsBinding36DownUnmodified()) {
                    // Y has no lower guard: from 1 it jumps to -1 and then keeps decreasing.
                    extents = extents.Y == 1
                        ? new BlockFace(extents.X, extents.Y - 2, extents.Z)
                        : new BlockFace(extents.X, extents.Y - 1, extents.Z);
                }
                if (InputBindings.IsBinding38DownUnmodified() && extents.Z > 1) {
                    extents = new BlockFace(extents.X, extents.Y, extents.Z - 1);
                }

                // Modified keys move the box instead of resizing it. The else-if allows one step
                // per axis per frame, and on Z binding 37 decreases the shift while 38 increases
                // it.
                if (InputBindings.IsBinding33DownModified()) {
                    shift = new BlockFace(shift.X + 1, shift.Y, shift.Z);
                } else if (InputBindings.IsBinding34DownModified()) {
                    shift = new BlockFace(shift.X - 1, shift.Y, shift.Z);
                }
                if (InputBindings.IsBinding35DownModified()) {
                    shift = new BlockFace(shift.X, shift.Y + 1, shift.Z);
                } else if (InputBindings.IsBinding36DownModified()) {
                    shift = new BlockFace(shift.X, shift.Y - 1, shift.Z);
                }
                if (InputBindings.IsBinding37DownModified()) {
                    shift = new BlockFace(shift.X, shift.Y, shift.Z - 1);
                } else if (InputBindings.IsBinding38DownModified()) {
                    shift = new BlockFace(shift.X, shift.Y, shift.Z + 1);
                }
                // Holding a modified key for a second zeroes that axis of the shift, matching the
                // size reset above.
                if (InputBindings.IsBinding33PressedModified()) {
                    repeatTimeX += (float)gt.ElapsedGameTime.TotalSeconds;
                    if (repeatTimeX >= 1)
                        shift = new BlockFace(0, shift.Y, shift.Z);
                } else {
                    repeatTimeX = 0;
                }
                if (InputBindings.IsBinding35PressedModified()) {
                    repeatTimeY += (float)gt.ElapsedGameTime.TotalSeconds;
                    if (repeatTimeY >= 1)
                        shift = new BlockFace(shift.X, 0, shift.Z);
                } else {
                    repeatTimeY = 0;
                }
                if (InputBindings.IsBinding37PressedModified()) {
                    repeatTimeZ += (float)gt.ElapsedGameTime.TotalSeconds;
                    if (repeatTimeZ >= 1)
                        shift = new BlockFace(shift.X, shift.Y, 0);
                } else {
                    repeatTimeZ = 0;
                }
            }
        } else {
            extents = new BlockFace(1, 1, 1);
            shift = new BlockFace(0, 0, 0);
        }
        if (InputBindings.IsBinding4Down()) {
            SetFacing((GetFacing() + 1) % 4);
        }
        if (InputBindings.IsBinding5Down()) {
            // Adding 3 modulo 4 turns back one step without going negative: 0 becomes 3.
            SetFacing((GetFacing() + 3) % 4);
        }
    }

    /// <summary> Draws a bounding box to given location. </summary>
    protected void DrawGhost(BlockFace offset, BlockFace direction, GridPoint size) {
        // Nothing is drawn when the player has no secondary target.
        if (!player.SecondaryTarget.HasValue) return;

        GridPoint o;
        Vector3 s;
        // For the diagonal directions (-1,1) and (1,-1), the X and Z sizes swap. Size (3,2,1)
        // flips to (1,0,3), and restoring Y from size gives (1,2,3).
        if ((direction.X == -1 && direction.Z == 1) || (direction.X == 1 && direction.Z == -1)) {
            o = Flip(size.X, size.Z);
            s = o.ToVector3();
            s.Y = size.Y;
        } else {
            o = size;
            s = o.ToVector3();
        }

        // Centers the box on the block in X and Z, lifts it by half its height, then moves it by
        // the offset's components.
        Vector3 position = player.SecondaryTarget.Value.Model.ToVector3() + new Vector3(0.5f, s.Y / 2, 0.5f) + offset.ToVector3();
        // X, Y and Z are shrunk by 0.05 so the box sits slightly inside the block edges.
        Effect.World = Matrix.CreateScale(s.X - 0.05f, s.Y - 0.05f, s.Z - 0.05f) * Matrix.CreateTranslation(position);
        Effect.View = GameContext.Session.Camera.GetView();
        Effect.Projection = GameContext.Session.Camera.GetProjection();
        Effect.Texture = Texture;
        Effect.TextureEnabled = true;
        // Read-only depth keeps the box from hiding later geometry, no culling draws its inner
        // faces too, and non-premultiplied blending uses the texture's alpha. The depth and
        // rasterizer states are restored after drawing.
        GameContext.GetDevice().DepthStencilState = DepthStencilState.DepthRead;
        GameContext.GetDevice().RasterizerState = RasterizerState.CullNone;
        GameContext.GetDevice().BlendState = BlendState.NonPremultiplied;
        foreach (EffectPass pass in Effect.CurrentTechnique.Passes) {
            pass.Apply();
            // Only the first mesh's parts are drawn, and any part with no vertices is skipped.
            for (int meshIndex = 0, end1 = Model.Meshes[0].MeshParts.Count; meshIndex < end1; meshIndex++) {
                ModelMeshPart cube = Model.Meshes[0].MeshParts[meshIndex];
                if (cube.NumVertices <= 0)
                    continue;

                GameContext.GetDevice().Indices = cube.IndexBuffer;
                GameContext.GetDevice().SetVertexBuffer(cube.VertexBuffer);
                GameContext.GetDevice().DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, cube.NumVertices, cube.StartIndex, cube.PrimitiveCount);
            }
        }
        GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
        GameContext.GetDevice().RasterizerState = RasterizerState.CullCounterClockwise;
    }

    /// <summary>
    /// Returns (z, 0, x); the zero Y is why DrawGhost sets s.Y from size afterwards.
    /// </summary>
    private static GridPoint Flip(uint x, uint z) {
        uint flip = z;
        z = 0;
        return new GridPoint(flip, z, x);
    }

    /// <summary>
    /// Adds two eight-way steps per quarter turn of facing, then maps each pair of directions to
    /// one of four rotations about Y. For West or NorthWest, start (1,0,2) becomes (2,0,-1). Any
    /// value outside the listed cases throws.
    /// </summary>
    internal static BlockFace RotateOffset(BlastFlags dir, BlockFace start) {
        dir = (BlastFlags)(((int)dir + GetFacing() * 2) % 8);

        switch (dir) {
            case BlastFlags.North:
            case BlastFlags.NorthEast:
                return start;
            case BlastFlags.South:
            case BlastFlags.SouthWest:
                return new BlockFace(-start.X, start.Y, -start.Z);
            case BlastFlags.West:
            case BlastFlags.NorthWest:
                return new BlockFace(start.Z, start.Y, -start.X);
            case BlastFlags.East:
            case BlastFlags.SouthEast:
                return new BlockFace(-start.Z, start.Y, start.X);
        }
        throw new ArgumentException(ResourceStrings.ResolveString(474042355));
    }

    protected internal void PlaceBlock(GridPoint edge, BlockType type, BlockFace face, BlockFace offset, byte orientation) {
        // The offset is turned to match the camera side and facing before it is added to edge.
        BlockFace delta = RotateOffset(GameContext.Session.Camera.GetHeading(), offset);
        BlockState newBlock = new BlockState(type);
        newBlock.SetOrientation(orientation);

        // The open and powered flags are only set for tiles that are not static.
        if (GameContext.Session.GetLocalPlayer().PlaceOpen) {
            if (!TileTable.Tiles[(byte)type].IsStatic)
                newBlock.SetOpen(true);
        }
        if (GameContext.Session.GetLocalPlayer().PlacePowered && !TileTable.Tiles[(byte)type].IsStatic)
            newBlock.SetPowered(true);
        
        BlastFlags dir = GameContext.Session.Camera.GetHeading();

        // The block and any mirrored copies are placed with the camera view side as their
        // direction.
        WorldManager.PlaceBlockAt(new GridPoint((uint)(edge.X + delta.X), (uint)(edge.Y + delta.Y), (uint)(edge.Z + delta.Z)), 
            newBlock, face, dir, true);
        
        // While paused with boundary axes set, copies are mirrored through the team anchor. With
        // the anchor at Z 10 and the block at Z 13, diffZ is 3 and the copy goes to Z 7.
        if (GameState.IsPaused) {
            if (WorldManager.BoundaryAxes != 0) {
                int? diffZ = null, diffX = null;
                if ((WorldManager.BoundaryAxes & WorldManager.AxisFlags.XYZ_Z) != 0) {
                    diffZ = (int)(edge.Z + delta.Z - WorldManager.TeamAnchor.Z);

                    BlastFlags inverse = GameContext.Session.Camera.GetHeading();
                    WorldManager.PlaceBlockAt(new GridPoint((uint)(edge.X + delta.X), (uint)(edge.Y + delta.Y), (uint)(WorldManager.TeamAnchor.Z - diffZ.Value)),
                        newBlock, face, inverse, true);
                }
                if ((WorldManager.BoundaryAxes & WorldManager.AxisFlags.XYZ_X) != 0) {
                    diffX = (int)(edge.X + delta.X - WorldManager.TeamAnchor.X);
                    
                    BlastFlags inverse = GameContext.Session.Camera.GetHeading();
                    WorldManager.PlaceBlockAt(new GridPoint((uint)(WorldManager.TeamAnchor.X - diffX.Value), (uint)(edge.Y + delta.Y), (uint)(edge.Z + delta.Z)),
                        newBlock, face, inverse, true);
                }
                // When both axes mirror, a fourth copy fills the diagonally opposite corner.
                if (diffX.HasValue && diffZ.HasValue) {
                    BlastFlags inverse = GameContext.Session.Camera.GetHeading();
                    WorldManager.PlaceBlockAt(new GridPoint((uint)(WorldManager.TeamAnchor.X - diffX.Value), (uint)(edge.Y + delta.Y), (uint)(WorldManager.TeamAnchor.Z - diffZ.Value)),
                        newBlock, face, inverse, true);
                }
            }
        }
    }

    internal virtual void RenderDebugInfo() {
    }

    /// <summary>
    /// Coordinates are relative to the shape's center, and limits act as radii. Sphere uses a
    /// strict test: with limits (3,3,3), the cell (2,2,0) sums to 0.89 and is inside, but (2,2,1)
    /// reaches exactly 1 and is outside.
    /// </summary>
    internal static bool IsInsideShape(BlockFace limits, int x, int y, int z) {
        switch (Shape) {
            default:
                return true;
            case ShapeKind.Sphere:
                return ((float)(x * x) / (limits.X * limits.X) + (float)(y * y) / (limits.Y * limits.Y) + (float)(z * z) / (limits.Z * limits.Z)) < 1.0f;
            case ShapeKind.Diamond:
                // Requires both |x|+|y| below limits.X and |z|+|y| below limits.Z.
                return Math.Abs(x) + Math.Abs(y) < limits.X && Math.Abs(z) + Math.Abs(y) < limits.Z;
            case ShapeKind.Cylinder:
                // Cylinder ignores y and, unlike Sphere, includes the boundary.
                return ((float)(x * x) / (limits.X * limits.X) + (float)(z * z) / (limits.Z * limits.Z)) <= 1.0f;
        }
    }
}
