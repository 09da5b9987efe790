/*
 * A worm creature made of a body plus a chain of trailing segments, each kept no more than two
 * segment radii behind the one ahead. The constructor sizes the chain from the object id.
 * UpdateSpatialIndex drags the chain after the body, rebuilds the hit spheres along it and bites
 * any player whose hitbox touches a segment. OnUpdate draws the body, the segments and the tail by
 * walking the same chain. A full network update collapses every segment onto the body, and the
 * chain unfolds again as the body moves away.
 */
using System;
using WeldaVo.GunCraft;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Lidgren.Network;
internal abstract class SegmentedWorm : PathWalker
{
    /// <summary>
    /// segments[0] follows the body and each later entry follows the one before it; index 0 is read
    /// unconditionally, so the list must hold at least one entry.
    /// </summary>
    internal List<WormSegment> segments = new List<WormSegment>();
    private static Texture2D[] textures;
    protected float segmentRadius = 1f;
    protected int textureIndex;
    internal abstract void Initialize();
    internal SegmentedWorm(byte slot, short id, bool remote, CreatureKind kind) : base(slot, id, remote, kind)
    {
        SetBehaviour(new UnitController(this, GameContext.Session.GetLocalPlayer()));
        InitialLife = (RemainingLife = 200);
        AddSlot(ResourceStrings.ResolveString(474070531), WeldaVo.GunCraft.SkinnedAnimation.Loop.No);
        AddSlot(ResourceStrings.ResolveString(474070563), WeldaVo.GunCraft.SkinnedAnimation.Loop.No);
        AddSlot(ResourceStrings.ResolveString(474069453), WeldaVo.GunCraft.SkinnedAnimation.Loop.No);
        // A smaller radius also shortens the spacing between segments and shrinks every hit
        // sphere, since both derive from segmentRadius.
        if (kind == CreatureKind.XYZ_MiniGraboid)
        {
            segmentRadius = 0.5f;
        }
        // For a non-negative ObjectId this gives 4 to 7. For example, id 6 gives 4 + 2 = 6, so
        // five segments are added behind the body and six hitboxes below: one for the body plus
        // one per segment, the same layout UpdateSpatialIndex rebuilds.
        int num = 4 + ObjectId % 4;
        for (int num2 = 1; num2 < num; num2++)
        {
            segments.Add(default(WormSegment));
        }
        for (int num3 = 0; num3 < num; num3++)
        {
            Primitives.Add(new Hitbox(HitboxKind.Body, new BoundingSphere(Vector3.Zero, segmentRadius), 1f));
            OverlayPrimitives.Add(new Hitbox(HitboxKind.Body, new BoundingSphere(Vector3.Zero, segmentRadius), 1f));
        }
        DamageType = 100;
    }
    internal static void LoadTextures2()
    {
        // Every instance shares this array and picks an entry with textureIndex, so that index
        // must be 0 or 1 and this must run before any drawing.
        SegmentedWorm.textures = new Texture2D[2];
        SegmentedWorm.textures[0] = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474069484));
        SegmentedWorm.textures[1] = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474069396));
    }
    protected internal override List<Vector3> GetPositions()
    {
        return null;
    }
    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        Vector2 horizontal = default(Vector2);
        base.UpdateSpatialIndex(gameTime);
        // Squared distance is compared against (2r)², so a segment is pulled in only when it is
        // too far and is left alone when closer; the chain drags but never pushes.
        if (Vector3.DistanceSquared(Position, segments[0].Position) > 4f * segmentRadius * segmentRadius)
        {
            Vector3 direction = Vector3.Normalize(segments[0].Position - Position);
            // With r = 1 and the first segment at Position + (0,0,5), the direction is (0,0,1),
            // the new position is Position + (0,0,2), yaw is atan2(0,1) = 0 and pitch is 0.
            Vector3 target = Position + direction * 2f * segmentRadius;
            WormSegment head = default(WormSegment);
            head.Position = target;
            head.Yaw = (float)Math.Atan2(direction.X, direction.Z);
            horizontal = new Vector2(direction.X, direction.Z);
            head.Pitch = (float)Math.Atan2(direction.Y, horizontal.Length());
            segments[0] = head;
        }

        // Runs front to back so each segment follows the neighbour ahead that was already moved in
        // this same pass.
        for (int i = 1; i < segments.Count; i++)
        {
            if (Vector3.DistanceSquared(segments[i - 1].Position, segments[i].Position) > 4f * segmentRadius * segmentRadius)
            {
                Vector3 vector = Vector3.Normalize(segments[i].Position - segments[i - 1].Position);
                Vector3 vector2 = segments[i - 1].Position + vector * 2f * segmentRadius;
                WormSegment value = default(WormSegment);
                value.Position = vector2;
                value.Yaw = (float)Math.Atan2(vector.X, vector.Z);
                value.Pitch = (float)Math.Atan2(vector.Y, new Vector2(vector.X, vector.Z).Length());
                segments[i] = value;
            }
        }

        // The first sphere at the local origin is the body. Segment spheres are offset by Position
        // because GetWorldMatrix is a pure translation.
        Primitives.Clear();
        OverlayPrimitives.Clear();
        Primitives.Add(new Hitbox(HitboxKind.Body, new BoundingSphere(Vector3.Zero, segmentRadius), 1f));
        OverlayPrimitives.Add(new Hitbox(HitboxKind.Body, new BoundingSphere(Vector3.Zero, segmentRadius), 1f));
        foreach (WormSegment current in segments)
        {
            Primitives.Add(new Hitbox(HitboxKind.Body, new BoundingSphere(current.Position - Position, segmentRadius), 1f));
            OverlayPrimitives.Add(new Hitbox(HitboxKind.Body, new BoundingSphere(current.Position - Position, segmentRadius), 1f));
        }
        UpdateBounds();
        // Only segment spheres are tested here, not the body. The search stops at the first
        // touching hitbox, so each player gets at most one bite per update, reported with that
        // hitbox.
        foreach (PlayerCharacter player in GameContext.Session.Players.Values)
        {
            bool flag = false;
            Hitbox hitHitbox = null;
            Matrix playerMatrix = player.GetWorldMatrix();
            foreach (Hitbox current in player.Primitives)
            {
                BoundingSphere boundingSphere = current.Sphere.Transform(playerMatrix);
                foreach (WormSegment segment in segments)
                {
                    if (Vector3.DistanceSquared(boundingSphere.Center, segment.Position) <= (segmentRadius + boundingSphere.Radius) * (segmentRadius + boundingSphere.Radius))
                    {
                        flag = true;
                        hitHitbox = current;
                        break;
                    }
                }
                if (flag)
                {
                    break;
                }
            }
            if (flag)
            {
                player.TransferParticle(this, 1, hitHitbox, false, GameState2.WeaponDefinitions[WeaponKind.GraboidBite]);
            }
        }
    }
    internal override void OnUpdate(GameTime gameTime)
    {
        Matrix matrix = GetWorldMatrix();
        // Nothing is drawn when the world-space bounds fall outside the camera frustum.
        if (!GameContext.Session.Camera.Frustum.Intersects(Bounds.Transform(matrix)))
        {
            return;
        }
        GameContext.GetDevice().SamplerStates[0] = SamplerState.PointClamp;
        Matrix[] skinTransforms = this.Animator.GetSkinTransforms();
        // The body part is scaled by segmentRadius, tilted about X by the negated Scale and turned
        // by Yaw.
        Matrix world = Matrix.CreateScale(segmentRadius) * Matrix.CreateRotationX(0f - Scale) * Matrix.CreateRotationY(Yaw) * matrix;
        DrawModelMeshes(Slots[0], skinTransforms, world, SegmentedWorm.textures[textureIndex], new Vector3(0.5f, 0.5f, 0.5f), Vector4.One);
        // Translations accumulate along the chain, so before drawing segment i the matrix has
        // moved by Position + (segments[0] − Position) + … + (segments[i] − segments[i−1]), which
        // equals segments[i].Position.
        matrix *= Matrix.CreateTranslation(segments[0].Position - Position);
        world = Matrix.CreateScale(segmentRadius) * Matrix.CreateRotationX(0f - segments[0].Pitch) * Matrix.CreateRotationY(segments[0].Yaw) * matrix;
        DrawModelMeshes(Slots[1], skinTransforms, world, SegmentedWorm.textures[textureIndex], new Vector3(0.5f, 0.5f, 0.5f), Vector4.One);
        for (int i = 1; i < segments.Count; i++)
        {
            matrix *= Matrix.CreateTranslation(segments[i].Position - segments[i - 1].Position);
            world = Matrix.CreateScale(segmentRadius) * Matrix.CreateRotationX(0f - segments[i].Pitch) * Matrix.CreateRotationY(segments[i].Yaw) * matrix;
            // The last segment uses the third slot as the tail; every other segment uses the
            // second.
            DrawModelMeshes((i == segments.Count - 1) ? Slots[2] : Slots[1], skinTransforms, world, SegmentedWorm.textures[textureIndex], new Vector3(0.5f, 0.5f, 0.5f), Vector4.One);
        }
    }
    internal override void ApplyNetworkUpdate(NetIncomingMessage message, bool full, byte sender)
    {
        base.ApplyNetworkUpdate(message, full, sender);
        if (!full)
        {
            return;
        }
        // A full update pins the height at 2 and stacks every segment on the body with zero yaw
        // and pitch. Distance 0 is within 2r, so the segments stay there until the body moves off.
        Position.Y = 2f;
        for (int i = 0; i < segments.Count; i++)
        {
            segments[i] = new WormSegment
            {
                Position = Position
            };
        }
    }
    protected internal override Matrix GetWorldMatrix()
    {
        // Orientation is left out here and applied to each part separately in OnUpdate.
        return Matrix.CreateTranslation(Position);
    }
    internal override void OnAnimate(float amount)
    {
        DrawOutlineBillboard(amount, 3f, 3f, Color.Red, Vector3.Zero);
    }
    internal override void ReportCell()
    {
        GameContext.Session.GetLocalPlayer().Batcher.PlayRicochetSound(Position);
    }
    internal struct WormSegment
    {
        internal Vector3 Position;
        internal float Yaw;
        internal float Pitch;
    }
}
