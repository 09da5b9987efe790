/*
 * Flies a vehicle unit like a jetpack. Each Update first adjusts thrust from the driver's up and
 * down bindings. It then either checks whether a grounded unit has lost its footing, or integrates
 * flight physics. With a driver present, it copies the camera orientation onto the unit and places
 * the driver 2 units above it, and it kills the unit once it is below lava level. The grounded
 * flag is shared state: UpdateThrust and ApplyFlight can clear it, only ApplyFlight sets it, and
 * CheckGrounded can only clear it. A thrust of 9.8 equals the gravity constant, so a level,
 * motionless unit at neutral thrust has zero net acceleration.
 */
using System;
using Microsoft.Xna.Framework;

sealed class JetpackController : ModeRule
{
    private bool grounded;
    private readonly Unit unit;
    private readonly Vector3 gravity = new Vector3(0f, 9.8f, 0f);
    private float thrust = 9.8f;
    public JetpackController(Unit unit, PlayerCharacter driver = null)
        : base(driver)
    {
        this.unit = unit;
        grounded = true;
    }
    internal override void Update(GameTime gt, bool inputEnabled)
    {
        // The unit must be a Vehicle; otherwise this cast throws InvalidCastException.
        PlayerCharacter driver = ((Vehicle)unit).GetDriver();

        float elapsed = (float)gt.ElapsedGameTime.TotalSeconds;

        // Thrust is updated before the physics step, so this frame's input already affects this
        // frame's motion.
        UpdateThrust(elapsed, inputEnabled, (driver != null));

        if (grounded)
        {
            CheckGrounded();
        }
        else
        {
            ApplyFlight(elapsed);
        }

        if (driver != null)
        {
            unit.Yaw = Microsoft.Xna.Framework.MathHelper.WrapAngle(GameContext.Session.Camera.GetYaw());
            // Camera pitch is negated into Scale and roll goes into Alpha, and ApplyFlight reads
            // them back as rotation angles.
            unit.Scale = -GameContext.Session.Camera.GetPitch();
            unit.Alpha = GameContext.Session.Camera.GetRoll();
            driver.Position = unit.Position + new Microsoft.Xna.Framework.Vector3(0f, 2f, 0f);
            driver.Yaw = unit.Yaw;
            driver.Scale = unit.Scale;
        }

        if (ModeRule.IsBelowLavaLevel(unit))
        {
            unit.RemainingLife = 0;
        }
    }

    internal void ApplyFlight(float xyz)
    {
        // The upward thrust vector is rotated by roll about Z, then pitch about X, then yaw about
        // Y, so tilting the unit turns part of the thrust sideways.
        Vector3 v1 = Vector3.Transform(new Vector3(0f, thrust, 0f), Matrix.CreateRotationZ(-unit.Alpha) * Matrix.CreateRotationX(-unit.Scale) * Matrix.CreateRotationY(unit.Yaw));

        // Drag is 0.4 times velocity. For example, with level thrust 9.8 and velocity (0, 5, 0),
        // the acceleration is 9.8 - 2 - 9.8 = -2 in Y.
        Vector3 v2 = v1 - 0.4f * unit.Velocity;

        v2 -= gravity;
        unit.Velocity += v2 * xyz;

        bool collisionOccurredThisFrame = false;
        Vector3 averageNormalOfCollison = Vector3.Zero;

        Matrix world = unit.GetWorldMatrix();
        Nullable<Vector3> locVector3;

        // The loop stops at the first hitbox that touches terrain, so the summed normal is that
        // single contact's normal.
        foreach (var mod in unit.OverlayPrimitives)
        {
            locVector3 = WorldManager.GetSphereContactNormal(mod.Sphere.Transform( world ) , IsEnabled); 

            if (locVector3.HasValue)
            {
                collisionOccurredThisFrame = true;
                averageNormalOfCollison += locVector3.Value;
                break;
            }
        }

        // A collision responds only when the normal points along the velocity (dot > 0). Above a
        // speed of 5, life drops by the truncated speed, e.g. a speed of 7.6 costs 7.
        if ( collisionOccurredThisFrame && Vector3.Dot(averageNormalOfCollison, unit.Velocity) > 0f )
        {
            if (unit.Velocity.Length() > 5f)
            {
                unit.RemainingLife -= (int)unit.Velocity.Length();
            }

            // The unit is pushed back by the un-normalized normal vector before the velocity is
            // reflected.
            unit.Position -= averageNormalOfCollison;
            Vector3 vector3 = Vector3.Normalize(averageNormalOfCollison);

            // The velocity's component along the normal is scaled by 1 - 1.2, which bounces it
            // back at 0.2 of its size. For example, a normal speed of 10 becomes -2.
            unit.Velocity -= vector3 * 2f * 0.6f * Vector3.Dot(unit.Velocity, vector3);
        }

        // A speed above 0.1 keeps the unit airborne. It lands only when nearly stopped with a
        // contact normal whose Y is negative, and landing zeroes the velocity and levels pitch and
        // roll.
        if (unit.Velocity.Length() > 0.1f)
        {
            grounded = false;
        }
        else if (averageNormalOfCollison.Y < 0)
        {
            grounded = true;
            unit.Velocity = Vector3.Zero;
            unit.Scale = 0f;
            unit.Alpha = 0f;
        }

        unit.Position += unit.Velocity * xyz;

        Vector3 locCopy;
        if (TryClampPosition(unit.Position, unit.Velocity, out locCopy))
        {
            unit.Position = locCopy;
        }
    }

    private void UpdateThrust(float elapsed, bool inputEnabled, bool hasDriver)
    {
        // Bool & evaluates both operands but gives the same result as &&. Without a driver and
        // while airborne, thrust falls by 10 per second. One step may undershoot below zero, and
        // the next call snaps it to 0.
        if (!hasDriver &
            !grounded)
        {
            if (thrust < 0f)
            {
                thrust = 0f;
                return;
            }

            if (thrust > 0f)
            {
                thrust -= 10f * elapsed;
            }
        }
        else if (hasDriver)
        {
            if (InputBindings.IsBinding6Pressed() && inputEnabled != false)
            {
                thrust += 10f * elapsed;
                grounded = false;
            }
            else if (InputBindings.IsBinding9Pressed() && inputEnabled != false)
            {
                thrust -= 10f * elapsed;
                grounded = false;
            }
            else if ((System.Math.Abs(thrust - 9.8f) < 10f * elapsed))
            {
                thrust = 9.8f;
            }
            else if (thrust > 9.8f)
            {
                thrust -= 10f * elapsed;
            }
            else
            {
                thrust += 10f * elapsed;
            }

            thrust = MathHelper.Clamp(thrust, 0.5f * 9.8f, 2 * 9.8f);
        }
    }

    /// <summary>
    /// Probes the block just below each hitbox sphere's lowest point (radius plus 0.01). The first
    /// probe whose tile has ShowGrid false clears grounded, so the unit starts flight physics on
    /// the next Update.
    /// </summary>
    private void CheckGrounded()
    {
        Matrix boundToWorld = unit.GetWorldMatrix();

        foreach (Hitbox mod in unit.OverlayPrimitives)
        {
            BoundingSphere mybs = mod.Sphere.Transform( boundToWorld );

            if ( TileTable.Tiles[ (int)(byte)WorldManager.GetBlockAt( mybs.Center - new Vector3( 0, mybs.Radius + 0.01f, 0 ) ).Type ].ShowGrid == false )
            {
                grounded = false;
                return;
            }
        }
    }
}
