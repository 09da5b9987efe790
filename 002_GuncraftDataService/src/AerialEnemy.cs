/*
 * Drives a flying enemy that circles and shoots at nearby players and otherwise drifts toward a
 * periodically refreshed target. The per-frame update runs in three stages, each of which can end
 * the frame early. First, if an orbit target is held, the enemy circles it and fires. Second, with
 * no orbit target, it scans players for one close enough to orbit. Third, it flies toward the
 * Target property plus a random offset. Forward flight is blocked by breakable blocks along its
 * path, and it wears those blocks down using a hit counter and a short pause timer that are shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using WeldaVo.GunCraft.SkinnedAnimation;
using Microsoft.Xna.Framework;

/// <summary>
/// An enemy that shoots in the direction of the nearest enemy or player.
/// </summary>
internal sealed class AerialEnemy : PathWalker
{
    /// <summary>
    /// Base flight speed in units per second, scaled by size in the constructor.
    /// </summary>
    private float speed = 5f;

    /// <summary>
    /// Seconds left during which forward movement is blocked after hitting a breakable block; it
    /// only counts down on the local team's side.
    /// </summary>
    private float time_on_ground = 0f;
    /// <summary>
    /// Running count of breakable-block hits across all blocks; a block is removed when the count
    /// reaches that tile's Durability.
    /// </summary>
    private int counter = 0;

    /// <summary>
    /// Orbit angle in radians around the target on the XZ plane; radius is the orbit distance set
    /// when the target is acquired.
    /// </summary>
    private float angle;
    /// <summary>
    /// Orbit winding, either +1 or -1, flipped whenever the hit sphere touches the world.
    /// </summary>
    private int direction;
    private Vector3 random_offset;

    private float radius;

    /// <summary>
    /// Orbit target, kept apart from the inherited Target property that drives free flight.
    /// </summary>
    private PlayerCharacter target;

    internal AerialEnemy(byte s, short tt, float size, bool bot = false) : base(s, tt, bot, CreatureKind.XYZ_AerialAIEnemy)
    {
        // Life and speed scale linearly with size, so size 2 gives 170 life and a speed of 10.
        InitialLife = (int)(85 * size);
        RemainingLife = (int)(85 * size);
        speed *= size;
        Target = FindNearestTarget();
        SetBehaviour(new CooldownResetter(this));
        AddSlot(ResourceStrings.ResolveString(474067876), Loop.Active);
        direction = 1;
        // The overlay sphere with radius 0.375 is also used by the update loop as the wall-contact
        // probe.
        OverlayPrimitives.Add(new Hitbox(HitboxKind.Sphere, new BoundingSphere(new Vector3(0, 0, 0), 0.375f * 1), 1.5f));
        Primitives.Add(new Hitbox(HitboxKind.Sphere, new BoundingSphere(new Vector3(0, 0, 0), 0.375f * 1), 1.5f));
        UpdateBounds();
        if (GameContext.Session.Players.ContainsKey(s))
            Settings = new WeaponInstance(WeaponKind.EnemyProjectile, GameContext.Session.Players[s]);
        // A fixed offset, taken from NextFloat with bounds -1 and 1 on each axis, so free flight
        // aims near the Target rather than exactly at it.
        random_offset = new Vector3(RandomExtensions.NextFloat(GameSession2.rng, -1, 1), RandomExtensions.NextFloat(GameSession2.rng, -1, 1), RandomExtensions.NextFloat(GameSession2.rng, -1, 1));
        DamageType = 30;
    }

    protected internal override void UpdateSpatialIndex(GameTime gt)
    {
        Settings.Update(gt);
        base.UpdateSpatialIndex(gt);

        // Speed acts as a retarget deadline here: once game time passes it, the nearest target is
        // looked up again and the next lookup is set 5 seconds later.
        if (gt.TotalGameTime.TotalSeconds > Speed)
        {
            Target = FindNearestTarget();
            Speed = Convert.ToSingle(gt.TotalGameTime.TotalSeconds) + 5;
        }


        if (OwnerId == GameContext.Session.GetLocalTeamId())
            time_on_ground -= (float)gt.ElapsedGameTime.TotalSeconds;

        // are we moving towards another player.
        if (OwnerId == GameContext.Session.GetLocalTeamId())
        {
            if (target != null)
            {
                Vector3 difference2 = target.Position - Position;
                Vector3 normalV2 = Vector3.Normalize(difference2);
                float distSquared2 = difference2.X * difference2.X + difference2.Z * difference2.Z;
                Yaw = (float)Math.Atan2(normalV2.X, normalV2.Z);

                // if the target is far away, drop the target.
                if (distSquared2 >= 11 * 11 || Math.Abs(Position.Y - target.Position.Y) >= 1 || target.IsEliminated)
                {
                    target = null;
                }
                else
                {
                    angle += (float)gt.ElapsedGameTime.TotalSeconds * direction;
                    Vector3 rotate = new Vector3(target.Position.X + (float)Math.Cos(angle) * radius, target.Position.Y + Oscillate(ElapsedTime), target.Position.Z + (float)Math.Sin(angle) * radius);

                    // Squared lengths are compared to avoid a square root; at speed 5 and a 0.016
                    // s frame, the step is 0.08, so the enemy snaps onto the orbit point when it
                    // is nearer than that.
                    if ((rotate - Position).LengthSquared() > speed * speed * (float)gt.ElapsedGameTime.TotalSeconds * (float)gt.ElapsedGameTime.TotalSeconds)
                    {
                        Position += Vector3.Normalize(rotate - Position) * speed * (float)gt.ElapsedGameTime.TotalSeconds;
                    }
                    else
                    {
                        Position = rotate;
                    }

                    Vector3? hit = WorldManager.GetSphereContactNormal(OverlayPrimitives[0].Sphere.Transform(GetWorldMatrix()), false);
                    if (hit != null)
                    {
                        direction *= -1;
                        // On contact the orbit reverses and the enemy is pushed back by the
                        // contact vector.
                        Position -= hit.Value;
                    }

                    Vector3 FireDirection = Position + Vector3.Transform(Vector3.UnitZ, Matrix.CreateRotationY(Yaw));
                    // Aims 0.5 above the target's position and fires through the local player's
                    // weapons; the return skips free flight.
                    GameContext.Session.GetLocalPlayer().GetWeapons().TryFire(Settings, FireDirection, Jitter(target.Position + new Vector3(0, 0.5f, 0), FireDirection), 0f, gt, GetPositions());
                    return;
                }
            }
            else
            {
                foreach (PlayerCharacter i in GameContext.Session.Players.Values)
                {
                    //make sure the enemy is not dead
                    Vector3 difference = i.Position - Position;
                    if (!i.IsEliminated && difference.LengthSquared() <= 100 && Math.Abs(Position.Y - i.Position.Y) <= 1)
                    {
                        Vector3 normalV = Vector3.Normalize(difference);
                        // The angle points from the target to the enemy, and radius is their
                        // horizontal distance, so the orbit starts from the enemy's current spot.
                        angle = (float)Math.Atan2(-normalV.Z, -normalV.X);
                        radius = (float)Math.Sqrt(difference.X * difference.X + difference.Z * difference.Z);
                        target = i;
                        return;
                    }
                }
            }

            // Move towards a random spot around the target.
            if (Target != null)
            {
                {
                    Vector3 difference = Target.Position - Position + random_offset;
                    Vector3 normalV = Vector3.Normalize(difference);
                    Yaw = (float)Math.Atan2(normalV.X, normalV.Z);

                    if (!Collison(normalV))
                    {
                        Position += normalV * speed * (float)gt.ElapsedGameTime.TotalSeconds;
                    }
                }
            }
        }
    }

    protected internal override void UpdatePath()
    {
    }

    private bool Collison(Vector3 direction)
    {
        if (time_on_ground > 0)
        {
            // we were just on ground
            return true;
        }

        // Five probe points are set up: the head 0.375 above the feet, a left and a right point
        // 0.375 above the head, and a left and a right point at the feet, each offset 0.375
        // sideways.
        Matrix transform = Matrix.CreateRotationY(Yaw);
        Vector3 leftRight = Vector3.Transform(Vector3.Right * 0.375f, transform);
        Vector3 head = Position + Vector3.Up * 0.375f;

        Vector3 L = head + Vector3.Up * 0.375f - leftRight;
        Vector3 tl = head + Vector3.Up * 0.375f + leftRight;

        Vector3 Ll = Position - leftRight;
        Vector3 lr = Position + leftRight;

        // check collision with head and feet.
        for (float H = 0.0f; H <= 2.0f; H += 0.25f)
        {
            Vector3 p = direction * H;

            // Check the head
            if(CheckObscured(head + p))
                return true;

            if (CheckObscured(L + p) || CheckObscured(tl + p))
            {
                return true;
            }

            if (CheckObscured(Ll + p) || CheckObscured(lr + p))
            {
                return true;
            }
        }
        return false;
    }

    private bool CheckObscured(Vector3 position)
    {
        BlockState block = WorldManager.GetBlockAt(position);

        // Only breakable tiles count as an obstruction, and each hit also sets a 0.05 s movement
        // pause.
        if (TileTable.Tiles[(byte)block.Type].Breakable)
        {
            counter++;
            time_on_ground = 0.05f;
            if (counter >= TileTable.Tiles[(byte)block.Type].Durability)
            {
                WorldManager.PlaceBlockAt(new GridPoint(position), BlockState.Empty, BlockFace.None, BlastFlags.None, false);
                counter = 0;
            }

            return true;
        }

        return false;
    }

    private float Oscillate(float time)
    {
        float x = time;
        // A product of three sines, so the vertical bob stays between -1 and 1.
        return (float)(Math.Sin(x * 0.834f) * Math.Sin(0.5511566243358906f + x * 1.729f) * Math.Sin(3.14159265358979312f + x * 3.467f));
    }

    protected internal override List<Vector3> GetPositions()
    {
        return null;
    }

    internal override void OnAnimate(float timr)
    {
        DrawOutlineBillboard(timr, 1.5f, 1.5f, Color.Red, Vector3.Zero);
    }
}
