/*
 * Drives a SegmentedWorm through two phases. While not chasing, it crawls at 24 units per second
 * toward target. Once its probe sphere is free of terrain contact inside loaded space, it leaps at
 * speed 24 under gravity. The leap ends on contact or on leaving loaded space, and a landing
 * target is chosen. A target of Vector3.Zero means none, and PickTarget returns it when the chosen
 * chunk is unusable, so the next Update retries.
 */
using System;
using Lidgren.Network;
using Microsoft.Xna.Framework;

sealed class UnitController : ModeRule
{
    SegmentedWorm        worm;
    Vector3   target;
    internal  bool IsChasing;
    /// <summary>
    /// Gravity is 15 units per second squared, pointing down, applied during leaps.
    /// </summary>
    readonly  Vector3 gravity = new Vector3(0f, -15f, 0f);

    internal UnitController(SegmentedWorm unit, PlayerCharacter owner) : base(owner)
    {
        worm = unit;
        target = Vector3.Zero;
    }

    internal override void Update(GameTime gameTime, bool isActive)
    {
        // A zero target means none was chosen yet, or PickTarget's last try failed.
        if (target == Vector3.Zero)
        {
            target = PickTarget();
        }
        if (IsChasing)
        {
            TimeSpan elapsed   = gameTime.ElapsedGameTime;
            ApplyLeap((float)elapsed.TotalSeconds);
            // The first overlay primitive's sphere, moved to world space, is the collision probe.
            var      sphere   = worm.OverlayPrimitives[0].Sphere.Transform(worm.GetWorldMatrix());
            bool     loaded   = WorldManager.IsPositionLoaded((uint)worm.Position.X, (uint)worm.Position.Y, (uint)worm.Position.Z);
            if (WorldManager.GetSphereContactNormal(sphere, false).HasValue || !loaded)
            {
                BoundingBox bounds = WorldManager.WorldBounds;
                if (!loaded)
                {
                    target = PickTarget();
                    worm.Velocity = Vector3.Normalize(target - worm.Position) * 24f;
                }
                if (worm.Velocity.Y < 0f)
                {
                    // Time to reach y = -8 along the current velocity, ignoring gravity. From y =
                    // 10 with velocity y of -6, the time is 3, so the target is the position plus
                    // three velocities.
                    float time = (-8f - worm.Position.Y) / worm.Velocity.Y;
                    target = worm.Position + worm.Velocity * time;
                    // The landing target is kept at least one unit inside the world bounds on
                    // every axis.
                    target = new Vector3(MathHelper.Clamp(target.X, bounds.Min.X + 1f, bounds.Max.X - 1f), MathHelper.Clamp(target.Y, bounds.Min.Y + 1f, bounds.Max.Y - 1f), MathHelper.Clamp(target.Z, bounds.Min.Z + 1f, bounds.Max.Z - 1f));
                }
                else
                {
                    // Still rising: the landing target is 8 units ahead along the velocity.
                    target = worm.Position + Vector3.Normalize(worm.Velocity) * 8f;
                    target = new Vector3(MathHelper.Clamp(target.X, bounds.Min.X + 1f, bounds.Max.X - 1f), MathHelper.Clamp(target.Y, bounds.Min.Y + 1f, bounds.Max.Y - 1f), MathHelper.Clamp(target.Z, bounds.Min.Z + 1f, bounds.Max.Z - 1f));
                }
                if (target.Y < 0f)
                {
                    target.Y = 0f;
                }
                // Chasing ends here, so the next Update crawls toward the new target.
                IsChasing = false;
                GameContext.Session.GetLocalPlayer().Batcher.StopProjectileSound(worm);
            }
        }
        else
        {
            MoveTowardTarget((float)gameTime.ElapsedGameTime.TotalSeconds);
            BoundingSphere sphere = worm.OverlayPrimitives[0].Sphere.Transform(worm.GetWorldMatrix());
            // A leap starts as soon as the probe sphere is out of contact and the position is
            // loaded.
            if (!WorldManager.GetSphereContactNormal(sphere, false).HasValue && WorldManager.IsPositionLoaded((uint)worm.Position.X, (uint)worm.Position.Y, (uint)worm.Position.Z))
            {
                IsChasing = true;
                Vector3 direction;
                if (worm.GetTarget() == null)
                {
                    direction = target - worm.Position;
                }
                else
                {
                    direction = worm.GetTarget().Position - worm.Position;
                    // The leap aims two units above the tracked target.
                    direction.Y += 2f;
                }
                direction.Normalize();
                worm.Velocity = direction * 24f;
                // The burst happens only when the worm starts the leap above y = 1.
                if (worm.Position.Y > 1f)
                {
                    Projectile.Explode(worm.segments[0].Position, GameContext.Session.GetLocalTeamId(), 2, GameState2.WeaponDefinitions[WeaponKind.XYZ_WormBurst], 40, 20, 50, 0, 0, (float)NetTime.Now, false, true, gameTime);
                }
                GameContext.Session.GetLocalPlayer().Batcher.PlayProjectileSound(worm);
            }
        }
    }

    void MoveTowardTarget(float seconds)
    {
        Vector3 direction;
        if (worm.GetTarget() == null)
        {
            direction = target - worm.Position;
        }
        else
        {
            direction = worm.GetTarget().Position - worm.Position;
            // When the tracked target is at least 2 units away in X plus Z, the heading aims at
            // height 2. Closer than that, it adds 5 upward.
            if (Math.Abs(direction.X) + Math.Abs(direction.Z) >= 2f)
            {
                direction.Y = -worm.Position.Y + 2f;
            }
            else
            {
                direction.Y += 5f;
            }
        }
        // Arrival is measured to the target field, not to a tracked target.
        float distance = Vector3.Distance(worm.Position, target);
        float step = 24f * seconds;
        // For example, at 60 frames per second, step is 0.4, so the worm snaps to target once
        // within 0.4 units.
        if (distance < step)
        {
            direction.Y = 0f;
            direction.Normalize();
            worm.Position = target;
            float alignment;
            // Retries while the new heading points more than 120 degrees back (dot below -0.5), as
            // long as the position is loaded.
            do
            {
                target = PickTarget();
                var flat = new Vector3(target.X - worm.Position.X, 0f, target.Z - worm.Position.Z);
                flat.Normalize();
                alignment = Vector3.Dot(flat, direction);
            }
            while (alignment < -0.5f && WorldManager.IsPositionLoaded((uint)worm.Position.X, (uint)worm.Position.Y, (uint)worm.Position.Z));
            direction = target - worm.Position;
        }
        else
        {
            worm.Position += Vector3.Normalize(direction) * step;
        }
        worm.Yaw = (float)Math.Atan2(direction.X, direction.Z);
        // Scale receives the pitch angle: atan2 of Y over the horizontal length.
        worm.Scale = (float)Math.Atan2(direction.Y, new Vector2(direction.X, direction.Z).Length());
    }

    void ApplyLeap(float seconds)
	{
        // Velocity is updated before position, and the apex is detected by Y velocity changing
        // from positive to negative.
        bool wasRising = worm.Velocity.Y > 0f;
        worm.Velocity += gravity * seconds;
        worm.Position += worm.Velocity * seconds;
        worm.Yaw = (float)Math.Atan2(worm.Velocity.X, worm.Velocity.Z);
        worm.Scale = (float)Math.Atan2(worm.Velocity.Y, new Vector2(worm.Velocity.X, worm.Velocity.Z).Length());
        if (wasRising && worm.Velocity.Y < 0f)
        {
            // Called once per leap, at the apex.
            worm.Initialize();
        }
    }

    Vector3 PickTarget()
    {
        // Points below y = 1 are lifted by one unit.
        Vector3 position = WorldManager.RandomWorldPosition();
        if (position.Y < 1f)
        {
            position.Y += 1f;
        }
        Chunk chunk;
        if ((chunk = WorldManager.GetChunkAt(position)) == null || chunk.NeedsRebuild)
        {
            // A missing chunk or one that needs a rebuild gives Vector3.Zero, meaning no target.
            return Vector3.Zero;
        }
        return position;
    }
}
