/*
 * Holds the state and shared behaviour of game objects that take hits, are drawn and are tracked
 * over time. TransferParticle lowers RemainingLife and records who caused the hit. UpdateLifetime
 * deactivates the object once life reaches zero, and Reset restores both the life and the records.
 * UpdateBounds merges the hitbox spheres into the sphere that DrawOutlineBillboard tests against
 * the camera frustum. Drawing uses static effects and batches shared by every instance, so
 * LoadEffects must run before DrawOutlineBillboard or DrawModelMeshes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#pragma warning disable CS1591,0693,0168,0162,0219

internal abstract class SceneObject
{

    internal float Yaw = 0;

    internal Vector3 Velocity;
    internal Vector3 Position;
    internal float Scale;
    internal float Alpha;

    /// <summary>
    /// Copied into RemainingLife by ResetParticles.
    /// </summary>
    internal int InitialLife = 100;

    /// <summary>
    /// UpdateBounds merges these spheres. Only this list, not OverlayPrimitives, is stored in
    /// SpatialIndex.
    /// </summary>
    internal List<Hitbox> Primitives = new List<Hitbox>();

    internal List<Hitbox> OverlayPrimitives = new List<Hitbox>();

    internal bool IsActive = true;

    /// <summary>
    /// TransferParticle adds one record per damaging hit, and ResetParticles clears the list.
    /// </summary>
    internal List<WeaponSpec> Particles = new List<WeaponSpec>();

    internal BoundingSphere Bounds;

    internal int RemainingLife;

    internal Vector3 StartPosition = Vector3.Zero;

    internal Vector3 EndPosition = Vector3.Zero;

    internal WeaponSoundPlayer Batcher;

    private static BasicEffect billboardEffect;
    private static SpriteBatch billboardBatch;

    /// <summary>
    /// Effect for drawing entities using a regular texture.
    /// </summary>
    protected static Effect ModelEffect;

    /// <summary>
    /// Sprite font to draw text.
    /// </summary>
    protected static SpriteFont Font;

    /// <summary>
    /// LoadEffects builds this and SpriteBatch only when Font is first loaded, not whenever they
    /// are disposed.
    /// </summary>
    protected static BasicEffect TextureEffect;

    protected static SpriteBatch SpriteBatch;

    /// <summary>
    /// Pseudorandom number generator.
    /// </summary>
    protected static readonly Random RandomSource = new Random();

    /// <summary>
    /// Transition value between current and final values.
    /// </summary>
    protected float Progress = 1;

    /// <summary>
    /// Interpolate blends from each End value at Progress 1 toward its Start value at Progress 0.
    /// </summary>
    protected float StartYaw;

    protected float StartScale;

    protected float StartAlpha;

    protected float EndYaw;

    protected float EndScale;

    protected float EndAlpha;

    protected int FirstFrame;

    protected int LastFrame;

    protected readonly SpatialGrid SpatialIndex = new SpatialGrid(200);

    /// <summary>
    /// TransferParticle reads IsEnabled from this, so it must be set before any hit is applied.
    /// </summary>
    private ModeRule behaviour;

    /// <summary>
    /// Initialize a new instance of the entity class.
    /// </summary>
    internal SceneObject()
    {
        Batcher = new WeaponSoundPlayer(this);
    }

    protected internal ModeRule GetBehaviour()
    {
        return behaviour;
    }

    protected internal void SetBehaviour(ModeRule value)
    {
        behaviour = value;
    }

    /// <summary>
    /// Rebuilds each shared resource only when it is missing or disposed, so calling this again
    /// recreates just what was lost.
    /// </summary>
    internal static void LoadEffects()
    {
        if (billboardEffect == null || billboardEffect.IsDisposed)
        {
            BasicEffect effect = new BasicEffect(GameContext.GetDevice());
            effect.TextureEnabled = true;
            effect.VertexColorEnabled = true;
            billboardEffect = effect;
        }

        if (billboardBatch == null || billboardBatch.IsDisposed)
        {
            billboardBatch = new SpriteBatch(GameContext.GetDevice());
        }

        if (ModelEffect == null || ModelEffect.IsDisposed)
        {
            ModelEffect = GameContext.GetContent().Load<Effect>(ResourceStrings.ResolveString(474067680));
        }

        if (Font == null)
        {
            Font = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474062687));

            BasicEffect textureEffect = new BasicEffect(GameContext.GetDevice());
            textureEffect.TextureEnabled = true;
            textureEffect.VertexColorEnabled = true;
            TextureEffect = textureEffect;

            SpriteBatch = new SpriteBatch(GameContext.GetDevice());
        }
    }

    /// <summary>
    /// Bounds stays in model space; DrawOutlineBillboard transforms it by GetWorldMatrix before its
    /// frustum test.
    /// </summary>
    internal void UpdateBounds()
    {
        if (this.Primitives.Count == 0 && this.OverlayPrimitives.Count == 0)
        {
            this.Bounds = new BoundingSphere(Vector3.Zero, 1);
        }
        else
        {
            // doLoop records whether Bounds has been seeded yet; the first sphere from either list
            // replaces the old value, so stale bounds never carry over.
            bool doLoop = false;
            foreach (Hitbox light in this.Primitives)
            {
                if (!doLoop)
                {
                    this.Bounds = light.Sphere;
                    doLoop = true;
                }
                else
                {
                    BoundingSphere.CreateMerged(
                        ref this.Bounds,
                        ref light.Sphere,
                        out this.Bounds);
                }
            }

            foreach (Hitbox light in this.OverlayPrimitives)
            {
                if (!doLoop)
                {
                    this.Bounds = light.Sphere;
                    doLoop = true;
                }
                else
                {
                    BoundingSphere.CreateMerged(
                        ref this.Bounds,
                        ref light.Sphere,
                        out this.Bounds);
                }
            }
        }

        // The 20% margin applies in both branches: with no hitboxes the radius ends at 1.2, and a
        // merged radius of 2 becomes 2.4.
        this.Bounds.Radius *= 1.2f;
    }

    /// <summary>
    /// Update this entity.
    /// </summary>
    protected internal virtual void UpdateSpatialIndex(GameTime gameTime)
    {
        // Only players and units whose id matches the local team id record snapshots; every other
        // type is skipped.
        if (!this.IsLocallyOwned())
        {
            return;
        }

        // Each entry pairs the network clock time with the current world matrix and hitbox list.
        this.SpatialIndex.Add(
            (float)Lidgren.Network.NetTime.Now,
            this.GetWorldMatrix(),
            this.Primitives);
    }

    private bool IsLocallyOwned()
    {
        PlayerCharacter player = this as PlayerCharacter;
        if (player != null) return player.PlayerId == GameContext.Session.GetLocalTeamId();

        Unit unit = this as Unit;
        if (unit != null) return unit.OwnerId == GameContext.Session.GetLocalTeamId();

        return false;
    }

    protected internal virtual void Reset()
    {
        this.ResetParticles();
    }

    internal virtual void OnUpdate(GameTime gameTime)
    {
        // Do nothing.
    }

    internal void OnInitialize()
    {
        // Do nothing.
    }

    /// <summary>
    /// When the behaviour is disabled, subtracts amount from RemainingLife and, for positive
    /// amounts, records a WeaponSpec on a vehicle or player target. The attacker is the driver when
    /// source is a Vehicle, the source itself when it is a PlayerCharacter, and null otherwise;
    /// with no attacker, nothing is recorded. item is read only when a record is made, so it must
    /// be non-null for such hits.
    /// </summary>
    internal virtual void TransferParticle(SceneObject source, int amount, Hitbox hitbox, bool isDirect, ItemDefinition item)
    {
        if (GetBehaviour().IsEnabled)
        {
            return;
        }

        PlayerCharacter attacker = null;
        Vehicle vehicle = null;
        if (source is Vehicle)
        {
            vehicle = (Vehicle)source;
            attacker = vehicle.GetDriver();
        }
        else if (source is PlayerCharacter)
        {
            attacker = (PlayerCharacter)source;
        }
        // Life drops before amount is checked, so a negative amount raises RemainingLife: 100
        // minus -20 gives 120.
        this.RemainingLife -= amount;

        Vehicle thisVehicle = this as Vehicle;
        PlayerCharacter thisPlayer = this as PlayerCharacter;
        if (amount > 0)
        {
            // Vehicle targets record no hits from other vehicles, but the hit still costs life.
            if (thisVehicle != null && attacker != null && !(source is Vehicle))
            {
                // Networked items are recorded by NetworkId and others by Kind; a null hitbox is
                // recorded as HitboxKind.None.
                if (item.IsNetworked)
                {
                    thisVehicle.Particles.Add(new WeaponSpec(
                        attacker,
                        amount,
                        hitbox != null ? (HitboxKind)hitbox.Kind : HitboxKind.None,
                        item.NetworkId));
                }
                else
                {
                    thisVehicle.Particles.Add(new WeaponSpec(
                        attacker,
                        amount,
                        hitbox != null ? (HitboxKind)hitbox.Kind : HitboxKind.None,
                        item.Kind));
                }
            }

            if (thisPlayer != null && attacker != null)
            {
                thisPlayer.Batcher.PlayChargeSound();

                if (item.IsNetworked)
                {
                    thisPlayer.Particles.Add(new WeaponSpec(
                        attacker,
                        amount,
                        hitbox != null ? (HitboxKind)hitbox.Kind : HitboxKind.None,
                        item.NetworkId));
                }
                else
                {
                    thisPlayer.Particles.Add(new WeaponSpec(
                        attacker,
                        amount,
                        hitbox != null ? (HitboxKind)hitbox.Kind : HitboxKind.None,
                        item.Kind));
                }

                thisPlayer.NoteHitTaken(
                    attacker,
                    thisPlayer);
                thisPlayer.IsCountingDown = false;
            }
        }
    }

    protected virtual void UpdateLifetime(GameTime gameTime)
    {
        // Runs on every call while life is at or below zero; Deactivate also raises a negative
        // life to 0.
        if (this.RemainingLife <= 0)
        {
            this.Deactivate(gameTime);
        }
    }

    /// <summary>
    /// Called when this entity dies.
    /// </summary>
    /// <param name="gameTime">Current game time.</param>
    internal virtual void Deactivate(GameTime gameTime)
    {
        // Destroyed.
        this.IsActive = false;
        this.RemainingLife = 0;
    }

    /// <summary>
    /// Progress falls by elapsed/0.1 per call, so a full blend takes 0.1 seconds. With elapsed
    /// 0.05, Progress goes from 1 to 0.5 and Position sits midway; the next call reaches 0 and
    /// StartPosition, where it stays. Yaw is blended as a raw angle and then wrapped, not turned
    /// the shortest way.
    /// </summary>
    protected virtual void Interpolate(float elapsed)
    {
        float step = elapsed / 0.1f;

        this.Progress = this.Progress - step;

        if (this.Progress < 0)
        {
            this.Progress = 0;
        }

        this.Position = Vector3.Lerp(
            this.StartPosition,
            this.EndPosition,
            this.Progress);

        this.Yaw = MathHelper.WrapAngle(MathHelper.Lerp(
            this.StartYaw,
            this.EndYaw,
            this.Progress));

        this.Scale = MathHelper.Lerp(
            this.StartScale,
            this.EndScale,
            this.Progress);

        this.Alpha = MathHelper.Lerp(
            this.StartAlpha,
            this.EndAlpha,
            this.Progress);
    }

    internal virtual void OnAnimate(float amount)
    {
        // Do nothing.
    }

    protected internal abstract List<Vector3> GetPositions();

    protected internal abstract Matrix GetWorldMatrix();

    /// <summary>
    /// Draw a frame at the current position of this entity.
    /// </summary>
    protected void DrawOutlineBillboard(float scale, float width, float height, Color color, Vector3 offset)
    {
        // Skips drawing while GameSession.IsUpdateAvailable is set, or when the world-space bounds
        // lie outside the camera frustum.
        if (!GameSession.IsUpdateAvailable &&
            GameContext.Session.Camera.Frustum.Intersects(this.Bounds.Transform(this.GetWorldMatrix())))
        {
            Vector3 center = this.Position + offset;
            // Passing center minus the camera's forward vector as the camera position makes the
            // quad face along the view direction, turning only about the vertical axis.
            billboardEffect.World = Matrix.CreateConstrainedBillboard(
                center,
                center - GameContext.Session.Camera.GetForward(),
                Vector3.Down,
                null,
                null);
            billboardEffect.View = GameContext.Session.Camera.GetView();
            billboardEffect.Projection = GameContext.Session.Camera.GetProjection();

            // When the local player's eir flag is set, depth is ignored and the outline shows
            // through geometry; otherwise it is depth-tested but never writes depth.
            DepthStencilState dss = GameContext.Session.GetLocalPlayer().eir
                ? DepthStencilState.None
                : DepthStencilState.DepthRead;

            billboardBatch.Begin(
                SpriteSortMode.Deferred,
                null,
                SamplerState.PointClamp,
                dss,
                RasterizerState.CullNone,
                billboardEffect);

            // Coordinates are world units around center. The horizontal edges reach one line
            // thickness, 0.03*scale, past each side so the corners close: with width 2 and scale
            // 1, the top edge runs from -1.03 to 1.03.
            SpriteHelper.DrawThickLine(
                billboardBatch,
                new Vector2(-width / 2f - 0.03f * scale, height / 2f),
                new Vector2(width / 2f + 0.03f * scale, height / 2f),
                color,
                0.03f * scale);
            SpriteHelper.DrawThickLine(
                billboardBatch,
                new Vector2(width / 2f, height / 2f),
                new Vector2(width / 2f, -height / 2f),
                color,
                0.03f * scale);
            SpriteHelper.DrawThickLine(
                billboardBatch,
                new Vector2(width / 2f + 0.03f * scale, -height / 2f),
                new Vector2(-width / 2f - 0.03f * scale, -height / 2f),
                color,
                0.03f * scale);
            SpriteHelper.DrawThickLine(
                billboardBatch,
                new Vector2(-width / 2f, -height / 2f),
                new Vector2(-width / 2f, height / 2f),
                color,
                0.03f * scale);

            billboardBatch.End();
        }
    }

    internal virtual Hitbox[] QueryNearby(float radius)
    {
        return this.SpatialIndex.Lookup(radius);
    }

    /// <summary>
    /// Draws each mesh with the shared ModelEffect rather than the model's own effects. It takes
    /// only the texture and emissive color from the mesh's first effect, which must be a
    /// SkinnedEffect. Only the first mesh part of each mesh is drawn, using the first pass of the
    /// current technique.
    /// </summary>
    protected void DrawModelMeshes(AnimatedModelSet model, Matrix[] bones, Matrix world, Texture2D texture, Vector3 emissive, Vector4 cellShade)
    {
        GameSession.ApplyNightLighting(ModelEffect);
        foreach (ModelMesh mesh in model.SourceModel.Meshes)
        {
            ModelEffect.Parameters[ResourceStrings.ResolveString(474067588)].SetValue(
                bones);
            ModelEffect.Parameters[ResourceStrings.ResolveString(474067592)].SetValue(
                world);
            // The inverse transpose of world keeps normals correct when world includes non-uniform
            // scale.
            ModelEffect.Parameters[ResourceStrings.ResolveString(474067612)].SetValue(
                Matrix.Transpose(Matrix.Invert(world)));
            ModelEffect.Parameters[ResourceStrings.ResolveString(474067632)].SetValue(
                world * GameContext.Session.Camera.GetView() * GameContext.Session.Camera.GetProjection());
            ModelEffect.Parameters[ResourceStrings.ResolveString(474067532)].SetValue(
                GameContext.Session.Camera.GetPosition());

            if (texture != null)
            {
                ModelEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(
                    texture);
                ModelEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(
                    cellShade);
            }
            else
            {
                ModelEffect.Parameters[ResourceStrings.ResolveString(474067550)].SetValue(
                    ((SkinnedEffect)mesh.Effects[0]).Texture);
                ModelEffect.Parameters[ResourceStrings.ResolveString(474067564)].SetValue(
                    cellShade);
            }

            // The added emissive is scaled by gray (128/255, about 0.5), so emissive (1, 0, 0)
            // adds roughly (0.5, 0, 0) to the mesh's own emissive color.
            ModelEffect.Parameters[ResourceStrings.ResolveString(474067580)].SetValue(
                ((SkinnedEffect)mesh.Effects[0]).EmissiveColor + emissive * Color.Gray.ToVector3());
            ModelEffect.Parameters[ResourceStrings.ResolveString(474067464)].SetValue(
                Vector4.One);

            ModelEffect.CurrentTechnique.Passes[0].Apply();
            GameContext.GetDevice().SetVertexBuffer(
                mesh.MeshParts[0].VertexBuffer);
            GameContext.GetDevice().Indices = mesh.MeshParts[0].IndexBuffer;
            GameContext.GetDevice().DrawIndexedPrimitives(
                PrimitiveType.TriangleList, 0, 0,
                mesh.MeshParts[0].VertexBuffer.VertexCount, 0,
                mesh.MeshParts[0].PrimitiveCount);
        }
    }

    /// <summary>
    /// Reset calls this to restore full life and drop every hit record.
    /// </summary>
    internal void ResetParticles()
    {
        this.RemainingLife = this.InitialLife;
        this.Particles.Clear();
    }

    protected sealed class AnimatedModelSet
    {
        internal Model SourceModel;

        internal WeldaVo.GunCraft.SkinnedAnimation.Loop AnimationLoop;
    }
}

#pragma warning restore CS1591,0693,0168,0162,0219
