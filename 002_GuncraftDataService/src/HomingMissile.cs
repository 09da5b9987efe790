/*
 * A homing missile unit that picks a target inside a view cone ahead of it and keeps steering
 * toward it. Only the copy whose owner matches the local team runs the flight logic. That copy
 * counts down its flight time, detonates when a stop condition is met, refreshes its target and
 * points its yaw and Scale along its velocity. Remote copies get their launch velocity and first
 * target from the initial network update. FindTarget keeps the nearest eligible object in the
 * cone, aims at its largest hitbox and returns it only when the line of sight is clear.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using WeldaVo.GunCraft.SkinnedAnimation;

internal sealed class HomingMissile : Unit
{
    internal SceneObject Target;
    internal int Variant;
    private float remainingFlightTime;

    internal HomingMissile(byte spawnOwnerId, short id, bool isRemote = false)
        : base(spawnOwnerId, id, isRemote, CreatureKind.XYZ_HomingMissile)
    {
        // Life starts at int.MaxValue; the missile is ended by setting RemainingLife to 0 in the
        // update path or in Detonate.
        this.InitialLife = this.RemainingLife = int.MaxValue;

        // Next(2) yields 0 or 1, so Variant is one of two values.
        this.Variant = GameSession2.rng.Next(2);
        // Seconds of flight left; the owning copy subtracts elapsed time each update and detonates
        // once it drops below zero.
        this.remainingFlightTime = 10.0f;
        // The behaviour set here is the one whose TryClampPosition is consulted in
        // UpdateSpatialIndex.
        this.SetBehaviour(new HomingController(this));
        this.AddSlot(ResourceStrings.ResolveString(474069172), default(Loop));
    }

    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        // Only the copy owned by the local team simulates flight, detonation and targeting; every
        // copy still reaches the base update below.
        if (this.OwnerId == GameContext.Session.GetLocalTeamId())
        {
            this.remainingFlightTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            Vector3 clampedPosition;
            // Detonates when any one of these holds: flight time has run out; the position is in
            // an unloaded area more than 100 units outside the world bounds; EnableBlur is on and
            // the behaviour reports that it clamps the position; or the mode is LavaSurvival and
            // the missile is below the lava level. Execution still continues to targeting and the
            // base update in the same frame.
            if
            (
                this.remainingFlightTime < 0.0f ||
                (
                    !WorldManager.IsPositionLoaded((uint)this.Position.X, (uint)this.Position.Y, (uint)this.Position.Z) &&
                    WorldManager.DistanceOutsideBounds(this.Position) > 100f
                ) ||
                (
                    GameContext.Session.EnableBlur &&
                    this.GetBehaviour().TryClampPosition(this.Position, this.Velocity, out clampedPosition)
                ) ||
                (
                    GameState.Session.Mode == GameMode.LavaSurvival &&
                    ModeRule.IsBelowLavaLevel(this)
                )
            )
            {
                this.RemainingLife = 0;
                this.Detonate(gameTime);
            }
            // With no target, a new search runs on each update. A target that has gone inactive is
            // cleared here and replaced on the next update.
            if (this.Target == null)
            {
                this.Target = FindTarget(this.SpawnOwnerId, this.Position, this.Yaw, this.Scale);
            }
            else if (this.Target != null && !this.Target.IsActive)
                this.Target = null;
            // Yaw is taken from the horizontal velocity, e.g. velocity (1, 0, 1) gives atan2(1, 1)
            // = π/4.
            this.Yaw = (float)Math.Atan2(this.Velocity.X, this.Velocity.Z);
            // Scale holds the climb angle, and FindTarget reads it as the pitch. For example,
            // velocity (3, 4, 0) has a horizontal length of 3, which gives atan2(4, 3) ≈ 0.93 rad.
            this.Scale = (float)Math.Atan2(this.Velocity.Y, new Vector2(this.Velocity.X, this.Velocity.Z).Length());
        }
        base.UpdateSpatialIndex(gameTime);
    }

    protected internal override List<Vector3> GetPositions()
    {
        return null;
    }

    internal override void ApplyNetworkUpdate(NetIncomingMessage message, bool isInitial, byte sender)
    {
        base.ApplyNetworkUpdate(message, isInitial, sender);
        if (isInitial)
        {
            // The world matrix without its translation is a pure rotation, so transforming Forward
            // gives the facing direction. The remote copy is launched along it at 30 units per
            // second and searches from the received pose.
            Matrix rotation = this.GetWorldMatrix();
            rotation.Translation = Vector3.Zero;
            this.Velocity = Vector3.Transform(Vector3.Forward, rotation) * 30f;
            this.Target = FindTarget(this.SpawnOwnerId, this.Position, this.Yaw, this.Scale);
        }
    }

    internal static SceneObject FindTarget(byte owner, Vector3 origin, float yaw, float pitch)
    {
        // Applies the pitch about X and then the yaw about Y to Forward, giving the look direction
        // that the cone test uses.
        Matrix rotation = Matrix.CreateRotationX(-pitch) * Matrix.CreateRotationY(yaw);
        Vector3 forward = Vector3.Transform(Vector3.Forward, rotation);
        SceneObject best = null;
        // Only candidates no farther than SeekerDrone.NoLimit can be chosen.
        float bestDistance = SeekerDrone.NoLimit;
        foreach (SceneObject candidate in GameContext.Session.Projectiles)
        {
            // The `as` casts give null for other types, and each helper then returns false, so a
            // candidate can only qualify through the check that matches its own type.
            if
            (
                 IsTargetableBy(candidate as Vehicle, owner) ||
                 IsEnemyOf(candidate as JetpackController2, owner) ||
                 IsFlyingTarget(candidate as Unit, owner)
            )
            {
                Vector3 direction = Vector3.Normalize(candidate.Position - origin);

                // Both vectors are unit length, so the dot product is the cosine of the angle
                // between them, and the candidate must lie within ViewAngle of the forward
                // direction. A candidate exactly at the origin normalizes to NaN and fails this
                // test.
                if (Vector3.Dot(forward, direction) >= Math.Cos(SeekerDrone.ViewAngle))
                {
                    // The comparison is <=, so on equal distances the candidate that comes later
                    // in the list wins.
                    if ((candidate.Position - origin).Length() <= bestDistance)
                    {
                        best = candidate;
                        bestDistance = (candidate.Position - origin).Length();
                    }
                }
            }
        }

        if (best != null)
        {
            Vector3 aimPoint = best.Position;
            float largestRadius = 0.0f;
            // The aim point moves to the centre of the largest hitbox sphere; with radii 1 and 2,
            // the centre of the radius-2 sphere is used. With no hitboxes it stays at the object's
            // position.
            foreach (Hitbox hitbox in best.Primitives)
            {
                if (hitbox.Sphere.Radius > largestRadius)
                {
                    largestRadius = hitbox.Sphere.Radius;
                    aimPoint = best.Position + hitbox.Sphere.Center;
                }
            }
            // Only the single nearest candidate is checked for line of sight; if it is blocked,
            // the result is null for this search.
            if (!AimingCharacter.IsLineOfSightBlocked(aimPoint - origin, origin))
                return best;
        }
        return null;
    }

    internal void Detonate(GameTime gameTime)
    {
        // Explodes at the current position with the HomingMissile weapon definition and the
        // current network time, then zeroes life so the unit ends.
        Projectile.Explode(this.Position, this.OwnerId, 2, GameState2.WeaponDefinitions[WeaponKind.HomingMissile], 10000, 1000, 1000000,
            65535, 65535, (float)NetTime.Now, false, true, gameTime);
        this.RemainingLife = 0;
    }

    /// <summary>
    /// Checks if a vehicle can be chosen as a target by the given owner.
    /// </summary>
    /// <param name="vehicle">the possible target</param>
    /// <param name="owner">the player that owns the missile</param>
    /// <returns></returns>
    protected internal static bool IsTargetableBy(Vehicle vehicle, byte owner)
    {
        // Never true in Onslaught mode, and only for the vehicle types listed.
        if (GameState.Session.Mode != GameMode.Onslaught && vehicle != null &&
            (vehicle is Crate || vehicle is HoverDroneVehicle || vehicle is RotatingTurret || vehicle is AttackBike || vehicle is Door || vehicle is TankUnit))
            return vehicle.GetDriver() == null || (vehicle.GetDriver() != GameContext.Session.Players[owner] && (!GameState.Session.IsEnabledForMode() || !(vehicle.GetDriver().Team == GameContext.Session.Players[owner].Team)));
        return false;
    }

    /// <summary>
    /// Checks if a unit belongs to another player or team than the given owner.
    /// </summary>
    /// <param name="unit">the possible target</param>
    /// <param name="owner">the player that owns the missile</param>
    /// <returns></returns>
    protected internal static bool IsEnemyOf(JetpackController2 unit, byte owner)
    {
        // Excluded in Onslaught mode and for units spawned by the same owner.
        if (GameState.Session.Mode != GameMode.Onslaught && unit != null && unit.SpawnOwnerId != owner)
        {
            // When IsEnabledForMode returns true, a unit whose GetMode value equals the owner's
            // team is skipped.
            return !GameState.Session.IsEnabledForMode() || !(unit.GetMode() == GameContext.Session.Players[owner].Team);
        }
        return false;
    }

    /// <summary>
    /// Checks if a unit is a flying enemy.
    /// </summary>
    /// <param name="unit">the possible target</param>
    /// <param name="owner">the player that owns the missile</param>
    /// <returns></returns>
    protected internal static bool IsFlyingTarget(Unit unit, byte owner)
    {
        // A null unit fails both type tests and returns false.
        return unit is AerialEnemy || unit is BossEnemy;
    }
}
