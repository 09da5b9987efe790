/*
 * Moves an enemy soldier through the block world once per frame. Update picks between falling in
 * place and stepping toward the soldier's moveTarget, then calls ApplyMovement and
 * ResolveCollisions in that order, so collisions are checked against the position just moved to.
 * ApplyMovement builds vertical velocity from gravity or a jump, steps the soldier, and on
 * reaching a waypoint drops the last PathNodes entry under pathLock and clears moveTarget.
 * ResolveCollisions pushes the soldier out of world geometry and sets its RemainingLife to zero
 * when its hitboxes overlap a driven unit. A small event-args type carrying a pressed key closes
 * the file.
 */
using System;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Substrate;

/// <summary>
/// Built on a PlayerCharacter through the base constructor, yet every step here reads and writes
/// the EnemySoldierAI passed in.
/// </summary>
internal sealed class PlayerPhysics : ModeRule
{
    internal PlayerPhysics(PlayerCharacter character, EnemySoldierAI soldier) : base(character)
    {
        this.soldier = soldier;
    }

    internal override void Update(Microsoft.Xna.Framework.GameTime gameTime, bool flag)
    {
        // Vector3.Zero serves as the no-destination value, which ApplyMovement restores on
        // arrival, so horizontal movement runs only with no target and a set moveTarget.
        if (this.soldier.hasTarget || this.soldier.moveTarget == Vector3.Zero)
        {
            TimeSpan elapsedGameTime = gameTime.ElapsedGameTime;
            this.ApplyMovement((float)elapsedGameTime.TotalSeconds, false);
        }
        else
        {
            TimeSpan elapsedGameTime2 = gameTime.ElapsedGameTime;
            this.ApplyMovement((float)elapsedGameTime2.TotalSeconds, true);
        }
        this.ResolveCollisions();
    }

    internal void ApplyMovement(float seconds, bool moving)
    {
        // Samples the block just under the feet; with no support, -15 is added to Gravity.Y, which
        // is applied once and then cleared at the end of this method.
        if (!TileTable.Tiles[(int)WorldManager.GetBlockAt(this.soldier.Position + new Vector3(0f, -0.01f, 0f)).Type].IsSolid)
        {
            this.Gravity.Y += -15f;
        }
        else
        {
            // Checks the target column at foot height (+0.1) and head height (+1.1) to decide
            // whether a jump is needed to get over it.
            bool solidLow = TileTable.Tiles[(int)WorldManager.GetBlock((uint)this.soldier.moveTarget.X, (uint)(this.soldier.Position.Y + 0.1f), (uint)this.soldier.moveTarget.Z).Type].IsSolid;
            bool solidHigh = TileTable.Tiles[(int)WorldManager.GetBlock((uint)this.soldier.moveTarget.X, (uint)(this.soldier.Position.Y + 1.1f), (uint)this.soldier.moveTarget.Z).Type].IsSolid;
            // Jumps only when not already rising: 8.5 for a blocked head-height cell, 6 for a
            // one-block step.
            if ((solidLow || solidHigh) && this.soldier.Velocity.Y <= 0f)
            {
                if (solidHigh)
                {
                    this.soldier.Velocity.Y = 8.5f;
                }
                else
                {
                    this.soldier.Velocity.Y = 6f;
                }
            }
            else if (this.soldier.Velocity.Y < 0f || TileTable.Tiles[(int)WorldManager.GetBlock((uint)this.soldier.Position.X, (uint)this.soldier.Position.Y + 2U, (uint)this.soldier.Position.Z).Type].IsSolid)
            {
                this.soldier.Velocity.Y = 0f;
            }
        }
        // With seconds = 1/60 and Gravity.Y = -15, this adds -0.25 to Velocity.Y for the frame.
        this.soldier.Velocity += this.Gravity * seconds;
        if (moving)
        {
            Vector3 vector = this.soldier.moveTarget - this.soldier.Position;
            Vector3 vector2 = this.soldier.Velocity * seconds;
            Vector3 vector3 = new Vector3(vector.X, 0f, vector.Z);
            Vector3 vector4 = new Vector3(vector2.X, 0f, vector2.Z);
            if (this.soldier.PathDirty)
            {
                // Overshoot test: if this frame's horizontal step reaches the target, snap to it;
                // a 0.5 step toward a target 0.3 away snaps.
                if (vector4.LengthSquared() >= vector3.LengthSquared())
                {
                    this.soldier.Position.X = this.soldier.moveTarget.X;
                    this.soldier.Position.Z = this.soldier.moveTarget.Z;
                    this.soldier.Position.Y += vector2.Y;
                    this.soldier.Velocity.Z = 0f;
                    this.soldier.Velocity.X = 0f;
                    // On a dirty path the waypoint is only consumed once the soldier is no higher
                    // than half a unit above the target.
                    if (this.soldier.Position.Y <= this.soldier.moveTarget.Y + 0.5f)
                    {
                        object obj = this.soldier.pathLock;
                        bool flag = false;
                        try
                        {
                            Monitor.Enter(obj, ref flag);
                            // The count check keeps RemoveAt from throwing when the list is
                            // already empty.
                            if (this.soldier.PathNodes.Count > 0)
                            {
                                this.soldier.PathNodes.RemoveAt(this.soldier.PathNodes.Count - 1);
                            }
                        }
                        finally
                        {
                            if (flag)
                            {
                                Monitor.Exit(obj);
                            }
                        }
                        this.soldier.PathReady = true;
                        this.soldier.moveTarget = Vector3.Zero;
                    }
                }
                else
                {
                    this.soldier.Position += vector2;
                    // Damping is applied per call, not per second, so it scales with the frame
                    // rate.
                    this.soldier.Velocity *= 0.995f;
                }
            }
            else if (vector4.LengthSquared() >= vector3.LengthSquared())
            {
                this.soldier.Position.X = this.soldier.moveTarget.X;
                this.soldier.Position.Z = this.soldier.moveTarget.Z;
                this.soldier.Position.Y += vector2.Y;
                object obj2 = this.soldier.pathLock;
                bool flag = false;
                try
                {
                    Monitor.Enter(obj2, ref flag);
                    if (this.soldier.PathNodes.Count > 0)
                    {
                        this.soldier.PathNodes.RemoveAt(this.soldier.PathNodes.Count - 1);
                    }
                }
                finally
                {
                    if (flag)
                    {
                        Monitor.Exit(obj2);
                    }
                }
                this.soldier.PathReady = true;
                this.soldier.moveTarget = Vector3.Zero;
                this.soldier.Velocity.Z = 0f;
                this.soldier.Velocity.X = 0f;
            }
            else
            {
                this.soldier.Position += vector2;
                this.soldier.Velocity *= 0.995f;
            }
        }
        else
        {
            // Without a destination only vertical velocity moves the soldier; horizontal velocity
            // is kept but not applied.
            this.soldier.Position.Y += this.soldier.Velocity.Y * seconds;
        }
        this.Gravity = Vector3.Zero;
    }

    internal void ResolveCollisions()
    {
        Matrix matrix = this.soldier.GetWorldMatrix();
        bool flag = false;
        Vector3 vector = Vector3.Zero;
        // Only the first hitbox whose contact normal points along the velocity counts, so at most
        // one normal is applied.
        foreach (Hitbox hitbox in this.soldier.OverlayPrimitives)
        {
            BoundingSphere sphere = hitbox.Sphere.Transform(matrix);
            Vector3? vector2 = WorldManager.GetSphereContactNormal(sphere, false);
            if (vector2 != null && Vector3.Dot(vector2.Value, this.soldier.Velocity) > 0f)
            {
                flag = true;
                vector += vector2.Value;
                this.soldier.Velocity.Z = 0f;
                this.soldier.Velocity.X = 0f;
                break;
            }
        }
        if (flag)
        {
            // The push-back distance equals the length of the returned normal.
            this.soldier.Position -= vector;
        }
        // Units of these three types are checked only while they have a driver; any sphere overlap
        // kills the soldier and ends the method.
        foreach (Unit unit in GameContext.Session.Camera2.Values)
        {
            if (unit is Crate || unit is Door || unit is TankUnit)
            {
                if (((Vehicle)(object)unit).GetDriver() == null)
                {
                    continue;
                }
                Matrix matrix2 = unit.GetWorldMatrix();
                foreach (Hitbox hitbox2 in unit.OverlayPrimitives)
                {
                    BoundingSphere sphere2 = hitbox2.Sphere.Transform(matrix2);
                    foreach (Hitbox hitbox3 in this.soldier.OverlayPrimitives)
                    {
                        BoundingSphere sphere3 = hitbox3.Sphere.Transform(matrix);
                        if (sphere3.Intersects(sphere2))
                        {
                            this.soldier.RemainingLife = 0;
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Per-call acceleration accumulator, reset to zero after each ApplyMovement.
    /// </summary>
    internal Vector3 Gravity = Vector3.Zero;

    private EnemySoldierAI soldier;
}

/// <summary>
/// Carries the Keys value given at construction, read back with GetKey.
/// </summary>
internal sealed class KeyEventArgs : EventArgs
{
    internal KeyEventArgs(Keys key)
    {
        this.key = key;
    }

    internal Keys GetKey()
    {
        return this.key;
    }

    private Keys key;

}
