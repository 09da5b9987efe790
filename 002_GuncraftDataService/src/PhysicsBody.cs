/*
 * Simulates a vehicle body. Update steps physics only on the client whose local team id matches
 * the vehicle's OwnerId, then clamps the position and applies lava death. UpdatePhysics runs
 * ApplyGravity, which integrates velocity, pushes the hitboxes out of solid blocks and moves the
 * vehicle; it then stops downward motion on solid ground or water and calls the derived OnMoved
 * and OnUpdated hooks. MoveOffset is zeroed before those hooks and read back in Update when
 * clamping.
 */
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;
using System;

internal abstract class PhysicsBody : ModeRule
{
    protected Vehicle Owner2;
    protected Vector3 MoveOffset;
    protected Vector3 ExtraVelocity;

    protected internal abstract void OnMoved(Vector3 position, GameTime gameTime);
    protected internal abstract void OnUpdated(GameTime gameTime, Vector3 position);

    protected float MoveSpeed = 6f;
    protected float AirDrag = 0.995f;

    internal PhysicsBody(Vehicle vehicle, PlayerCharacter player = null) : base(player)
    {
        Owner2 = vehicle;
        MoveOffset = Vector3.Zero;
        ExtraVelocity = Vector3.Zero;
    }

    protected static float GravityAcceleration = -10f;

    internal override void Update(GameTime gameTime, bool move)
    {
        // Only the owning client simulates the body
        if (Owner2.OwnerId == GameContext.Session.GetLocalTeamId())
        {
            // && binds tighter than ||, so move is forced false when paused with the player absent
            // or in a menu, or whenever there is no driver; gravity still runs but the hooks are
            // skipped.
            if (GameState.IsPaused && (Owner == null || Owner.IsInMenu) || Owner2.GetDriver() == null)
            {
                UpdatePhysics(gameTime, false);
            }
            else
            {
                UpdatePhysics(gameTime, move);
            }

            if (Owner2.GetDriver() != null)
            {
                UpdateCamera();
            }

            // Runs after UpdatePhysics so this frame's MoveOffset is included; the position
            // changes only when a clamped value is reported.
            Vector3 clamped;
            if (TryClampPosition(Owner2.Position, Owner2.Velocity + MoveOffset, out clamped))
            {
                Owner2.Position = clamped;
            }

            if (ModeRule.IsBelowLavaLevel(Owner2))
            {
                Owner2.RemainingLife = 0;
            }
        }
    }

    protected internal virtual void UpdatePhysics(GameTime gameTime, bool move)
    {
        ApplyGravity((float)gameTime.ElapsedGameTime.TotalSeconds);

        Vector3 below = Owner2.Position;
        below.Y = below.Y - 0.5f;
        BlockState block = WorldManager.GetBlockAt(below);
        if (TileTable.Tiles[(byte)block.Type].IsSolid || block.Type == BlockType.XYZ_Water)
        {
            StopFalling(below);
        }

        // Fell out of the world
        if (below.Y < -30f)
        {
            Owner2.RemainingLife = 0;
        }

        MoveOffset = Vector3.Zero;
        if (move)
        {
            OnMoved(below, gameTime);
            OnUpdated(gameTime, below);
        }
    }

    internal virtual void ApplyGravity(float elapsedSeconds)
    {
        float inverseElapsed = 1f / elapsedSeconds;
        // Gravity is added without the time step and scaled by it once: with scale 1 and a 0.02 s
        // frame, velocity Y drops by 0.2.
        ExtraVelocity.Y = ExtraVelocity.Y + GravityAcceleration * GameState.Session.GravityScale;
        Owner2.Velocity = Owner2.Velocity + ExtraVelocity * elapsedSeconds;

        // Find the lowest and highest points of the hitboxes
        Vector3 bottom = Owner2.Position;
        Vector3 top = Owner2.Position;
        Matrix world = Owner2.GetWorldMatrix();
        BoundingSphere sphere;
        foreach (Hitbox hitbox in Owner2.OverlayPrimitives)
        {
            sphere = hitbox.Sphere.Transform(world);
            if (sphere.Center.Y + sphere.Radius > top.Y)
            {
                top = sphere.Center + new Vector3(0f, sphere.Radius, 0f);
            }
            if (sphere.Center.Y - sphere.Radius < bottom.Y)
            {
                bottom = sphere.Center + new Vector3(0f, -sphere.Radius, 0f);
            }
        }

        BlockState blockBelow = WorldManager.GetBlockAt(bottom);
        BlockState blockAbove = WorldManager.GetBlockAt(top);
        float penetration = 0f;
        float direction = 1f;
        // Only one side is corrected per step, and the floor wins. Example: a bottom at 4.3 in a
        // solid block gives 4.3 - 5 = -0.7; a top at 7.4 gives 7 - 7.4 = -0.4 with direction -1.
        // An exact integer height gives 0 and no push.
        if (TileTable.Tiles[(byte)blockBelow.Type].IsSolid)
        {
            penetration = bottom.Y - (float)Math.Ceiling((double)bottom.Y);
            direction = 1f;
        }
        else if (TileTable.Tiles[(byte)blockAbove.Type].IsSolid)
        {
            penetration = (float)Math.Floor((double)top.Y) - top.Y;
            direction = -1f;
        }

        // Push the body out of the blocks it sank into
        if (penetration < 0f)
        {
            // A negative total sets velocity along direction to -correction. Example: penetration
            // -0.7 at 0.02 s gives 0.2 * -0.69 * 50 = -6.9; with velocity Y -2, total is -8.9 and
            // velocity Y becomes 6.9.
            float correction = 0.2f * (penetration + 0.01f) * inverseElapsed;
            float velocityAlong = Owner2.Velocity.Y * direction;
            float total = velocityAlong + correction;
            if (total < 0f)
            {
                Owner2.Velocity.Y = Owner2.Velocity.Y - total * direction;
            }
        }

        Owner2.Position += Owner2.Velocity * elapsedSeconds;
        // Drag is applied per call, not per second; clearing ExtraVelocity keeps each step's
        // gravity from being added twice.
        Owner2.Velocity *= AirDrag;
        ExtraVelocity = Vector3.Zero;
    }

    protected bool TryMove(Vector3 offset)
    {
        Vector3 original = offset;
        float length = offset.Length();
        Vector3 probe = offset;
        probe.Normalize();
        probe *= length + 0.6f;

        // Each contact pointing along the offset is subtracted and the transform shifted, so later
        // hitboxes are tested at the adjusted spot.
        Matrix world = Matrix.CreateRotationY(Owner2.Yaw) * Matrix.CreateTranslation(offset + Owner2.Position);
        foreach (Hitbox hitbox in Owner2.OverlayPrimitives)
        {
            BoundingSphere sphere = hitbox.Sphere.Transform(world);
            Vector3? contactNormal = WorldManager.GetSphereContactNormal(sphere, IsEnabled);
            if (contactNormal.HasValue && Vector3.Dot(contactNormal.Value, offset) > 0f)
            {
                world *= Matrix.CreateTranslation(-contactNormal.Value);
                offset -= contactNormal.Value;
            }
        }

        Vector3 front = Owner2.Position + probe;
        // Only vertical corrections are accepted: an offset (1,0,0) against a contact normal
        // (0.3,0,0) becomes (0.7,0,0) and is refused. The entity test uses the point length + 0.6
        // ahead.
        if (original.X == offset.X && original.Z == offset.Z && !CollidesWithEntities(front))
        {
            Owner2.Position = Owner2.Position + offset;
            return true;
        }
        return false;
    }

    internal bool CollidesWithEntities(Vector3 point)
    {
        Vector3 upper = point;
        Vector3 lower = point + new Vector3(0f, -0.45f, 0f);
        // Skips the vehicle and flag carriers; players count unless spectating, eliminated or
        // paused. Since upper equals the point, two heights are tested: the point and 0.45 below.
        foreach (SceneObject sceneObject in GameContext.Session.Projectiles)
        {
            if (sceneObject != Owner2 && !(sceneObject is FlagCarrier))
            {
                PlayerCharacter player = sceneObject as PlayerCharacter;
                if (player == null || player.Team != Team.XYZ_Spectator && !player.IsEliminated && !player.IsPaused)
                {
                    Matrix world = sceneObject.GetWorldMatrix();
                    foreach (Hitbox hitbox in sceneObject.OverlayPrimitives)
                    {
                        BoundingSphere sphere = hitbox.Sphere.Transform(world);
                        if (sphere.Contains(point) == ContainmentType.Contains || sphere.Contains(upper) == ContainmentType.Contains || sphere.Contains(lower) == ContainmentType.Contains)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    protected internal virtual void UpdateCamera()
    {
        GameContext.Session.Camera.SetFieldOfView(GameSession.FieldOfView);
    }

    protected internal void StopFalling(Vector3 position)
    {
        if (Owner2.Velocity.Y < 0f)
        {
            Owner2.Velocity.Y = 0f;
        }
    }
}
