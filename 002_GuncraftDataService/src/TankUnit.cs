/*
 * Implements a drivable tank that has a driver and passengers, where the first passenger aims the
 * turret. The constructor sets up animation slots, a grid of hitbox spheres, a weapon and a chase
 * controller. Each frame, UpdateSpatialIndex recomputes the rotated footprint corners and turns
 * terrain under a moving tank into dirt. It then applies hull and turret angles to bone matrices
 * and syncs angles and positions between the tank and its occupants. Board and Dismount swap
 * camera, weapons and animation state for the local player, SmoothAngle eases angles along the
 * shortest arc, and TransferParticle cuts non-piercing damage.
 */
using System;
using System.Linq;
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using WeldaVo.GunCraft.SkinnedAnimation;
using Lidgren.Network;

internal sealed class TankUnit : Vehicle
{
    /// <summary>
    /// Hull angles applied to the turret bones. A local driver receives them, and a remote driver
    /// supplies them.
    /// </summary>
    internal float
        yaw,
        pitch;
    internal Vector3 position;
    /// <summary>
    /// Turret angles exchanged with the first passenger and applied to the renderFlashYaw bone.
    /// </summary>
    internal float
        turretYaw,
        turretPitch;
    internal Vector3 velocity;
    /// <summary>
    /// Only its bottom face (Min.Y 0) is used, through the four corners built by
    /// UpdateBoundsCorners.
    /// </summary>
    private BoundingBox defaultBBox;		// Base tank axis aligned bounding box
    /// <summary>
    /// Targets that SmoothTurretRotation eases Scale and Alpha toward.
    /// </summary>
    internal float
        targetPitch,
        targetTurretYaw;
    internal Matrix worldTransform = Matrix.Identity;
    internal Matrix turretTransform = Matrix.Identity;
    /// <summary>
    /// World-space bottom corners of defaultBBox, refreshed at the start of every
    /// UpdateSpatialIndex and read by BreakBlocks.
    /// </summary>
    internal Vector3
        boundsCornerMin = Vector3.Zero,
        boundsCornerMaxX = Vector3.Zero,
        boundsCornerMaxZ = Vector3.Zero,
        boundsCornerMax = Vector3.Zero;
    /// <summary>
    /// Anchor for terrain breaking. BreakBlocks runs once the tank is more than a squared distance
    /// of 2 (about 1.41 units) from it.
    /// </summary>
    private Vector3 lastCachedTerrainPos = Vector3.Zero;
    /// <summary>
    /// Fraction of damage that TransferParticle removes for non-piercing items. At 0.3, a tank
    /// keeps 70 percent.
    /// </summary>
    private float stopOnSlope = 0.3f;

    /// <summary>
    /// Tank constructor
    /// </summary>
    /// <param name="_owner">
    /// Player Index
    /// </param>
    /// <param name="isLocal">
    /// Is Local player
    /// </param>
    internal TankUnit(
        byte _owner,
        short serverId,
        bool isLocal = false)
        : base(_owner, serverId, isLocal, CreatureKind.XYZ_Tank)
    {
        // Starts frozen, hidden and, a few lines below, inactive.
        this.IsFrozen = true;
        this.IsHidden = true;

        this.AddSlot("XYZ_Tank_Body:outride_jUp", Loop.Repeat);
        this.AddSlot("XYZ_Tank_Body:outride_jLeft", Loop.Repeat);
        this.AddSlot("XYZ_Tank_Body:outride_jDown", Loop.Repeat);
        this.AddSlot("XYZ_Tank_Body:outride_jRight", Loop.Repeat);

        // Default weapon owned by the local player. Board replaces it.
        this.GetAttachments().Add(new WeaponInstance(WeaponKind.ClassicRocket, GameContext.Session.GetLocalPlayer()));
        this.SetBehaviour(new PlayerMotor(this, null));
        this.RemainingLife = this.InitialLife = 1000;
        this.SetSeatIndex(8);
        this.SetController(new ChaseCameraScreen(this));
        this.SetIsActive(false);
        // i steps -1, 0, 1, giving columns at X -1.25, 0 and 1.25. Each column gets spheres of
        // radius 1 at height 1 for Z -2, -1, 0, 1 and 2. That makes 15 spheres, each added to both
        // OverlayPrimitives and Primitives.
        for (int i = -1; i <= 1; i++)
        {
            this.OverlayPrimitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(i * 1.25f, 1f, -2f), 1f), 1f));
            this.Primitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(i * 1.25f, 1f, -2f), 1f), 1f));
            for (int j = -1; j <= 1; j++)
            {
                this.OverlayPrimitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(i * 1.25f, 1f, j), 1f), 1f));
                this.Primitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(i * 1.25f, 1f, j), 1f), 1f));
            }
            this.OverlayPrimitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(i * 1.25f, 1f, 2f), 1f), 1f));
            this.Primitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(i * 1.25f, 1f, 2f), 1f), 1f));
        }
        // Called after all hitboxes are added, so the bounds include them.
        this.UpdateBounds();
        this.defaultBBox = new BoundingBox(new Vector3(-2.3f, 0, -3.3f), new Vector3(2.3f, 2, 3.3f));

        // ugly, but apply the single texture
        ((SkinnedEffect)this.Slots[(int)this.GetState()].SourceModel.Meshes[0].Effects[0]).Texture = GameContext.GetGame().Content.Load<Texture2D>("XYZ_Tank_Body");
    }

    protected internal override Vector3 GetSeatOffset()
    {
        return new Vector3(3, 2, 3);
    }


    /// <summary>
    /// For the local player, the camera switches to the controller's rotation and aligns to the
    /// hull angles before base.Board runs. Afterwards the batcher is suspended and the attachments
    /// are replaced by one weapon, which becomes current: a rocket for the driver or an antirocket
    /// laser for a gunner. Animation state 2 applies once there is a driver and at least one
    /// passenger.
    /// </summary>
    internal override void Board(PlayerCharacter player, bool asGunner)
    {
        if (player == GameContext.Session.GetLocalPlayer())
        {
            GameContext.Session.Camera = this.GetController().GetRotation();
            GameContext.Session.Camera.SetYaw(this.yaw);
            GameContext.Session.Camera.SetPitch(this.pitch);
        }
        base.Board(player, asGunner);
        if (player == GameContext.Session.GetLocalPlayer())
        {
            player.Batcher.Suspend();
            this.GetAttachments().Clear();
            if (!asGunner)
            {
                this.GetAttachments().Add(new WeaponInstance(WeaponKind.ClassicRocket, player));
            }
            else
            {
                this.GetAttachments().Add(new WeaponInstance(WeaponKind.AntirocketLaser, player));
            }
            player.GetWeapons().Current = this.GetAttachments()[0];
        }

        if (this.GetDriver() != null && this.passengers.Count > 0)
        {
            this.ApplyAnimationState(2);
        }
    }

    /// <summary>
    /// The weapon is reset first. The local camera is restored before base.Dismount and moved to
    /// the player's position after it. A tank in state 2 moves to state 3.
    /// </summary>
    internal override void Dismount(PlayerCharacter player)
    {
        player.ResetWeapon();
        if (player == GameContext.Session.GetLocalPlayer())
        {
            player.Batcher.Resume();
            player.Batcher.Reset();
            GameContext.Session.Camera = player.Camera.GetRotation();
        }
        base.Dismount(player);
        if (player == GameContext.Session.GetLocalPlayer())
        {
            GameContext.Session.Camera.SetPosition(GameContext.Session.GetLocalPlayer().Position);
        }
        if (this.GetState() == 2)
        {
            this.ApplyAnimationState(3);
        }
    }

    /// <summary>
    /// Board leaves exactly one attachment for the local player, so index 0 is the seat weapon.
    /// </summary>
    protected internal override WeaponInstance GetSeat()
    {
        return this.GetAttachments()[0];
    }

    /// <summary>
    /// On the first update the anchor takes the received position. Without this, the distance from
    /// the zero vector would trigger BreakBlocks at once.
    /// </summary>
    internal override void ApplyNetworkUpdate(NetIncomingMessage message, bool initial, byte flags)
    {
        base.ApplyNetworkUpdate(message, initial, flags);
        if (initial)
        {
            this.lastCachedTerrainPos = this.Position;
        }
    }

    /// <summary>
    /// Skips the base update while the local player drives or rides, checked by reference and then
    /// by PlayerId. Otherwise base runs when the local player is missing from Players or is not a
    /// passenger by that lookup.
    /// </summary>
    internal override void OnUpdate(GameTime gameTime)
    {
        if (this.GetDriver() == GameContext.Session.GetLocalPlayer() || this.IsPassenger(GameContext.Session.GetLocalPlayer()))
        {
            return;
        }
        if (this.GetDriver() != null && this.GetDriver().PlayerId == GameContext.Session.GetLocalPlayer().PlayerId)
        {
            return;
        }
        if (!GameContext.Session.Players.ContainsKey(GameContext.Session.GetLocalPlayer().PlayerId)
            || !this.IsPassenger(GameContext.Session.Players[GameContext.Session.GetLocalPlayer().PlayerId]))
        {
            base.OnUpdate(gameTime);
        }
    }

    protected internal override void UpdateSpatialIndex(GameTime dTime)
    {
        this.UpdateBoundsCorners();

        // Proxies zero all four angles, so their turret bones stay at rest.
        if (this.IsProxy)
        {
            this.yaw = 0f;
            this.turretYaw = 0f;
            this.pitch = 0f;
            this.turretPitch = 0f;
        }
        else if (this.OwnerId == GameContext.Session.GetLocalTeamId())
        {
            // A squared distance over 2 means the tank moved more than about 1.41 units since the
            // last break.
            if ((this.lastCachedTerrainPos - this.Position).LengthSquared() > 2f)
            {
                this.BreakBlocks();
            }
        }

        base.UpdateSpatialIndex(dTime);

        // Copies the animated bones, then premultiplies three of them with extra rotations. The
        // turret bone gets -yaw about Z, the pitch bone gets pitch about Y, and the flash bone
        // gets turretYaw and -turretPitch. This happens before world and skin transforms are
        // rebuilt from an identity root.
        this.Animator.GetBoneTransforms().CopyTo(this.BoneMatrices, 0);
        Int32 bone = this.SkinData.BoneIndices["renderTurretYaw"];
        this.BoneMatrices[bone] = Matrix.CreateRotationZ(-this.yaw) * this.BoneMatrices[bone];

        bone = this.SkinData.BoneIndices["renderTurretPitch"];
        this.BoneMatrices[bone] = Matrix.CreateRotationY(this.pitch) * this.BoneMatrices[bone];

        bone = this.SkinData.BoneIndices["renderFlashYaw"];
        this.BoneMatrices[bone] = Matrix.CreateRotationZ(this.turretYaw) * Matrix.CreateRotationY(-this.turretPitch) * this.BoneMatrices[bone];

        this.Animator.UpdateWorldTransforms(Matrix.Identity,
            this.BoneMatrices);
        this.Animator.UpdateSkinTransforms();
        this.GetWorldMatrix();

        // A local driver receives the hull angles and a remote driver supplies them. Yaw and Scale
        // carry yaw and pitch, and the driver is always placed at the tank position.
        if (this.GetDriver() == GameContext.Session.GetLocalPlayer())
        {
            this.GetDriver().Position = this.Position;
            this.GetAttachments()[0].Update(dTime);
            this.GetDriver().Yaw = this.yaw;
            this.GetDriver().Scale = this.pitch;
            this.GetDriver().Position = this.Position;
        }
        else if (this.GetDriver() != null)
        {
            this.yaw = this.GetDriver().Yaw;
            this.pitch = this.GetDriver().Scale;
            this.GetDriver().Position = this.Position;
        }

        // Only tanks whose OwnerId matches the local team id ease their turret here.
        if (this.OwnerId == GameContext.Session.GetLocalTeamId())
        {
            this.SmoothTurretRotation(dTime);
        }

        // The first passenger follows the same pattern with turret angles: a local one receives
        // them, a remote one supplies them.
        if (this.passengers.Count > 0)
        {
            if (this.passengers[0] == GameContext.Session.GetLocalPlayer())
            {
                this.passengers[0].Yaw = this.turretYaw;
                this.passengers[0].Scale = this.turretPitch;
                this.GetAttachments()[0].Update(dTime);
                this.passengers[0].Position = this.Position;
            }
            else
            {
                this.turretYaw = this.passengers[0].Yaw;
                this.turretPitch = this.passengers[0].Scale;
            }
            this.passengers[0].Position = this.Position;
        }
    }

    #region TurretLogic
    /// <summary>
    /// Tries three differences to the target: direct, plus 2π and minus 2π. It picks the shortest
    /// and steps magnitude*dt radians that way, wrapping the result to [-π, π]. For example, from
    /// 3.0 to -3.0 the direct difference is -6.0 and the +2π one is about 0.283, so it steps up.
    /// With magnitude 0.8 and dt 0.1 it returns 3.08.
    /// </summary>
    internal static float SmoothAngle(float from, float to, float magnitude , float dt)
    {
        float direction = to - from;
        float directionCCW = to + MathHelper.TwoPi - from;
        float directionCW = to - MathHelper.TwoPi - from;

        float dirN;
        Int32 facAng;
        if (Math.Abs(direction) < Math.Abs(directionCCW) && Math.Abs(direction) < Math.Abs(directionCW))
        {
            dirN = direction;
            facAng = (to > from) ? 1 : -1;
        }
        else if (Math.Abs(directionCCW) < Math.Abs(directionCW))
        {
            dirN = directionCCW;
            facAng = 1;
        }
        else
        {
            dirN = directionCW;
            facAng = -1;
        }
        
        // Snaps to the target when it is closer than one step, so the angle does not overshoot and
        // oscillate.
        if (Math.Abs(dirN) < magnitude * dt)
        {
            return to;
        }
        else
        {
            return MathHelper.WrapAngle(from + (facAng * magnitude * dt));
        }
    }

    /// <summary>
    /// Applies the Alpha rotation about Z before the base world matrix.
    /// </summary>
    protected internal override Matrix GetWorldMatrix()
    {
        Matrix world = Matrix.CreateRotationZ(this.Alpha);
        return world * base.GetWorldMatrix();
	}
    #endregion

    internal bool HasTurret()
    {
        return true;
    }

    internal override bool CanEject()
    {
        return true;
    }

    /// <summary>
    /// Outline colour follows the driver's name colour, or white when there is no driver.
    /// </summary>
    internal override void OnAnimate(float delta)
    {
        this.DrawOutlineBillboard(delta, 6f, 3f, this.GetDriver() != null ? this.GetDriver().GetNameColor() : Color.White, Vector3.Zero);
    }

    /// <summary>
    /// Converts terrain one layer below the tank into dirt wherever the solid run across it is
    /// thin. It marches a ray along the min-to-maxZ edge, and from each cell casts a parallel ray
    /// toward the maxX side. Each solid block found is tested by counting contiguous solid cells 1
    /// to 4 units ahead and behind along the facing axis. When the two counts sum to 2 or less,
    /// PlaceBlockAt sets XYZ_Dirt there.
    /// </summary>
    internal void BreakBlocks()
    {
        Vector3 min = this.boundsCornerMin;
        Vector3 maxX = this.boundsCornerMaxX;
        Vector3 maxZ = this.boundsCornerMaxZ;
        Vector3 max = this.boundsCornerMax;
        // Flattens all four corners to the lowest corner's Y minus 1. Below 0 it returns early
        // without moving the anchor, so the check repeats on later frames.
        max.Y = System.Math.Min(min.Y, System.Math.Min(maxX.Y, System.Math.Min(maxZ.Y, max.Y))) - 1f;
        maxZ.Y = max.Y;
        maxX.Y = max.Y;
        min.Y = max.Y;
        if (min.Y < 0f) return;

        WorldManager.RayState ray = new WorldManager.RayState(min, maxZ);
        while (true)
        {
            GridPoint cell = WorldManager.StepRay(ref ray);
            if (ray.Finished)
            {
                break;
            }
            // The maxX corner shifted by the cell's offset from min, plus half a cell. This keeps
            // each inner ray parallel to the min-to-maxX edge.
            Vector3 span = maxX + (cell.ToVector3() - min) + new Vector3(0.5f, 0.5f, 0.5f);
            foreach (TargetPair cr in WorldManager.EnumerateRayCells(cell.ToVector3() + new Vector3(0.5f, 0.5f, 0.5f), span))
            {
                if (!TileTable.Tiles[(int)(byte)cr.Target.Type].noCollsion)
                {
                    Vector3 blockPos = cr.Model.ToVector3();
                    Vector3 facing = this.GetFacingDirection();
                    if (CountSolidBlocks(blockPos + facing, blockPos + 4f * facing, false) + CountSolidBlocks(blockPos - facing, blockPos - 4f * facing, false) <= 2)
                    {
                        WorldManager.PlaceBlockAt(cr.Model, new BlockState(BlockType.XYZ_Dirt), BlockFace.None, BlastFlags.None, false);
                    }
                }
            }
        }
        // Resets the anchor, so the next break needs another move of about 1.41 units.
        this.lastCachedTerrainPos = this.Position;
    }

    /// <summary>
    /// Rotates the four bottom corners of defaultBBox by Alpha about Z, -Scale about X and Yaw
    /// about Y, then adds Position. With all angles 0, min is Position + (-2.3, 0, -3.3).
    /// </summary>
    internal void UpdateBoundsCorners()
    {
        Matrix directionalMatrix = Matrix.CreateRotationZ(this.Alpha) * Matrix.CreateRotationX(-this.Scale) * Matrix.CreateRotationY(this.Yaw);
        boundsCornerMin = Vector3.Transform(defaultBBox.Min, directionalMatrix) + this.Position;
        boundsCornerMaxX = Vector3.Transform(new Vector3(defaultBBox.Max.X, defaultBBox.Min.Y, defaultBBox.Min.Z), directionalMatrix) + this.Position;
        boundsCornerMaxZ = Vector3.Transform(new Vector3(defaultBBox.Min.X, defaultBBox.Min.Y,defaultBBox.Max.Z), directionalMatrix) + this.Position;
        boundsCornerMax = Vector3.Transform(new Vector3(defaultBBox.Max.X, defaultBBox.Min.Y, defaultBBox.Max.Z), directionalMatrix) + this.Position;
    }

    /// <summary>
    /// Counts cells from the start of the ray until the first stopping cell. With count false it
    /// counts solid cells up to the first passable one, and with count true it counts passable
    /// cells up to the first solid one. It returns 0 when the first cell stops it, and the finally
    /// block disposes the enumerator on every path.
    /// </summary>
    internal static Int32 CountSolidBlocks(Vector3 pos, Vector3 dv, bool count)
    {
        TargetPair cr;
        Int32 done = 0;
        IEnumerator<TargetPair> enumerater = WorldManager.EnumerateRayCells(pos, dv).GetEnumerator();
        try {
            while (enumerater.MoveNext()) {
                cr = enumerater.Current;
                bool passable = TileTable.Tiles[(int)(Byte)cr.Target.Type].noCollsion;
                if (count ? !passable : passable)
                {
                    break;
                }
                done++;
            }
        } finally {
            if (enumerater != null) enumerater.Dispose();
        }
        return done;
    }

    /// <summary>
    /// Snaps Yaw to an axis. Yaw in (-π/4, π/4] or beyond ±3π/4 gives Right (+X), anything else
    /// gives Forward (-Z). For example, Yaw 0 gives Right and Yaw π/2 gives Forward.
    /// </summary>
    internal Vector3 GetFacingDirection()
    {
        return (this.Yaw > -(Math.PI / 4) && this.Yaw <= (Math.PI / 4) || this.Yaw > 3 * Math.PI / 4 || this.Yaw <= -3 * Math.PI / 4) ? Microsoft.Xna.Framework.Vector3.Right : Microsoft.Xna.Framework.Vector3.Forward;
    }

    /// <summary>
    /// Armor-piercing items pass full damage. Other damage is scaled by 1 - stopOnSlope and
    /// truncated, so 15 becomes 10.
    /// </summary>
    internal override void TransferParticle(SceneObject source, int amount, Hitbox hitbox, bool critical, ItemDefinition item)
    {
        if (item.Stats.PiercesArmor)
        {
            base.TransferParticle(source, amount, hitbox, critical, item);
            return;
        }
        base.TransferParticle(source, (int)(amount * (1f - this.stopOnSlope)), hitbox, critical, item);
    }

    /// <summary>
    /// Eases Scale toward targetPitch and Alpha toward targetTurretYaw. It uses 0.8 rad/s when the
    /// current magnitude exceeds the target's and 0.4 otherwise, so returning toward zero is twice
    /// as fast. At dt 0.0167 that is about 0.0133 rad per frame.
    /// </summary>
    internal void SmoothTurretRotation(GameTime dTime)
    {
        if (this.Scale != this.targetPitch)
        {
            float r;
            if (Math.Abs(this.Scale) > Math.Abs(this.targetPitch))
            {
                r = 0.8f;
            }
            else
            {
                r = 0.4f;
            }
            this.Scale = SmoothAngle(this.Scale, this.targetPitch, r, (float)dTime.ElapsedGameTime.TotalSeconds);
        }

        if (this.Alpha != this.targetTurretYaw)
        {
            float r;
            if (Math.Abs(this.Alpha) > Math.Abs(this.targetTurretYaw))
            {
                r = 0.8f;
            }
            else
            {
                r = 0.4f;
            }
            this.Alpha = SmoothAngle(this.Alpha, this.targetTurretYaw, r, (float)dTime.ElapsedGameTime.TotalSeconds);
        }
    }

    internal override bool CanBoost()
    {
        return true;
    }

    /// <summary>
    /// The camera sits 4 units above the tank.
    /// </summary>
    internal Vector3 GetCameraOffset()
    {
        return Vector3.Up * 4f;
    }
}
