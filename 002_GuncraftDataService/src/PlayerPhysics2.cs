/// <summary>
/// Moves a flag object each frame. While nobody carries it, the flag falls under gravity and its
/// hitbox spheres push it out of the world. While an active player carries it, it trails the local
/// player's position and yaw. It is returned when the carrier's team equals its mode, and an exit
/// notice is sent once the carrier is inactive. Pausing stops both falling and following. The
/// target must be a FlagCarrier, because Update dereferences the result of its as-cast.
/// </summary>
internal sealed class PlayerPhysics2 : ModeRule
{
    private readonly Unit target;

    private readonly Microsoft.Xna.Framework.Vector3 gravity = new Microsoft.Xna.Framework.Vector3(0f, 19.8f, 0f);

    /// <summary>
    /// Applied once per call, not per second, so the velocity loss depends on frame rate.
    /// </summary>
    private readonly float damping = 0.99f;

    internal PlayerPhysics2(Unit target, PlayerCharacter owner = null) : base(owner)
    {
        this.target = target;
    }

    internal override void Update(Microsoft.Xna.Framework.GameTime gameTime, bool active)
    {
        FlagCarrier flag = this.target as FlagCarrier;
        if (flag.carrier == null)
        {
            if (!flag.IsPaused())
            {
                this.ApplyGravity((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
            return;
        }
        if (flag.GetMode() == flag.carrier.Team)
        {
            flag.ReturnFlag(false);
            return;
        }
        if (flag.carrier.IsActive)
        {
            if (!flag.IsPaused())
            {
                this.target.Yaw = GameContext.Session.GetLocalPlayer().Yaw;
                // Places the flag 0.24 units behind the player along its yaw and 0.66 units below.
                Microsoft.Xna.Framework.Vector3 vector = Microsoft.Xna.Framework.Vector3.Transform(Microsoft.Xna.Framework.Vector3.Forward * 0.24f, Microsoft.Xna.Framework.Matrix.CreateRotationY(this.target.Yaw));
                this.target.Position = GameContext.Session.GetLocalPlayer().Position - vector - new Microsoft.Xna.Framework.Vector3(0f, 0.66f, 0f);
            }
            return;
        }
        PlayerCharacter.NotifyVehicleExit(flag.ObjectId, flag.carrier.PlayerId);
    }

    internal void ApplyGravity(float elapsed)
    {
        Microsoft.Xna.Framework.Vector3 vector;
        // Probes 0.05 below the flag; on solid ground, gravity is skipped and vertical speed is
        // zeroed. Airborne at 1/60 s from rest, vertical speed becomes -19.8/60 = -0.33.
        if (TileTable.Tiles[(int)(byte)WorldManager.GetBlockAt(new Microsoft.Xna.Framework.Vector3(this.target.Position.X, this.target.Position.Y - 0.05f, this.target.Position.Z)).Type].IsSolid)
        {
            vector = Microsoft.Xna.Framework.Vector3.Zero;
            this.target.Velocity.Y = 0f;
        }
        else
        {
            vector = -this.gravity;
        }
        this.target.Velocity = this.damping * this.target.Velocity + vector * elapsed;
        bool flag = false;
        Microsoft.Xna.Framework.Vector3 vector2 = Microsoft.Xna.Framework.Vector3.Zero;
        Microsoft.Xna.Framework.Matrix value = this.target.GetWorldMatrix();
        foreach (Hitbox hitbox in this.target.OverlayPrimitives)
        {
            // Each contact normal pushes the position out at once, and the summed normals are
            // taken from the velocity after the loop.
            Microsoft.Xna.Framework.Vector3? result = WorldManager.GetSphereContactNormal(hitbox.Sphere.Transform(value), this.IsEnabled);
            if (result != null)
            {
                flag = true;
                vector2 += result.Value;
                this.target.Position -= result.Value;
            }
        }
        if (flag)
        {
            this.target.Velocity -= vector2;
        }
        this.target.Position += this.target.Velocity * elapsed;
    }
}
