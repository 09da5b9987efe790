/*
 * A drone vehicle with 200 life and four corner hit spheres. Outside Race mode it carries a drone
 * gun that it updates each tick, and its destruction ejects the driver. In Race mode it holds a
 * default weapon instead. When destroyed in Race mode it puts the driver into spectating with a
 * one-second respawn delay. On the spawn owner's client a network update boards the local player
 * and attaches the drone to the matching slot item.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.GunCraft.SkinnedAnimation;

internal sealed class HoverDroneVehicle : Vehicle {
    internal HoverDroneVehicle(byte theID, short theServerID, bool isDummy = false) : base(theID, theServerID, isDummy, CreatureKind.XYZ_HoverDrone) {
        this.IsFrozen = true;
        this.IsHidden = true;
        this.InitialLife = 200;
        this.RemainingLife = this.InitialLife;

        SetSeatIndex(2);
        SetController(new GameplayScreen(this));
        AddSlot(ResourceStrings.ResolveString(474069079), Loop.XYZ_None);

        // The behaviour gets the player for this id when one exists, otherwise null.
        if (GameContext.Session.Players.ContainsKey(theID)) {
            SetBehaviour(new CameraController(GameContext.Session.Players[theID], this));
        }
        else {
            SetBehaviour(new CameraController(null, this));
        }

        SetIsActive(true);
        SetLocked(true);

        // Four spheres of radius 0.65 sit at X and Z of ±0.65, height 0.25. The overlay list is
        // tagged 0 and the primitive list 1, with the same geometry.
        OverlayPrimitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(-0.65f, 0.25f, 0.65f), 0.65f), 0));
        OverlayPrimitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(-0.65f, 0.25f, -0.65f), 0.65f), 0));
        OverlayPrimitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0.65f, 0.25f, -0.65f), 0.65f), 0));
        OverlayPrimitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0.65f, 0.25f, 0.65f), 0.65f), 0));
        Primitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(-0.65f, 0.25f, 0.65f), 0.65f), 1));
        Primitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(-0.65f, 0.25f, -0.65f), 0.65f), 1));
        Primitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0.65f, 0.25f, -0.65f), 0.65f), 1));
        Primitives.Add(new Hitbox(HitboxKind.Vehicle, new BoundingSphere(new Vector3(0.65f, 0.25f, 0.65f), 0.65f), 1));

        // Recomputes the bounds after all hitboxes are added.
        UpdateBounds();
    }

    protected internal override void UpdateSpatialIndex(GameTime gameTime) {
        // An owner change zeroes life and deactivates the drone, skipping the base update.
        if (OwnerId != SpawnOwnerId) {
            RemainingLife = 0;

            Deactivate(gameTime);
            return;
        }

        // The attachment is ticked only outside Race mode; the count check covers the time before
        // Board adds one.
        if (GetAttachments().Count > 0 && GameState.Session.Mode != GameMode.Race) {
            GetAttachments()[0].Update(gameTime);
        }

        base.UpdateSpatialIndex(gameTime);
    }

    protected internal override WeaponInstance GetSeat() {
        return GetAttachments()[0];
    }

    protected internal override Vector3 GetSeatOffset() {
        if (GetDriver() == null) {
            return new Vector3(0, 0, 0);
        }

        Vector3 tankPos = GetDriver().Position;
        return Vector3.Transform(tankPos - this.Position, Matrix.CreateRotationY(-Yaw));
    }

    internal override void Board(PlayerCharacter theChar, bool isPrim) {
        GetAttachments().Clear();
        // In Race mode the default weapon is added but not made current, so the rider's own weapon
        // stays selected.
        if (GameState.Session.Mode != GameMode.Race) {
            GetAttachments().Add(new WeaponInstance(WeaponKind.DroneGun, theChar));
            theChar.GetWeapons().Current = GetAttachments()[0];
        }
        else {
            GetAttachments().Add(new WeaponInstance(WeaponKind.VehicleDefault, theChar));
        }

        if (theChar == GameContext.Session.GetLocalPlayer()) {
            theChar.Animator.SetViewMode(CameraMode.XYZ_ThirdPerson);
        }

        base.Board(theChar, false);
    }

    internal override void Dismount(PlayerCharacter theChar) {
        if (GetDriver() == GameContext.Session.GetLocalPlayer() && GetDriver() == theChar) {
            GetDriver().Animator.SetViewMode(CameraMode.XYZ_FirstPerson);
            GetDriver().RestoreWeapons();
            // The local driver leaving destroys the drone by zeroing its life.
            RemainingLife = 0;
        }

        base.Dismount(theChar);
    }

    internal override void OnUpdate(GameTime gameTime) {
        // Skips the base per-frame update while the local player drives.
        if (GetDriver() != GameContext.Session.GetLocalPlayer()) {
            base.OnUpdate(gameTime);
        }
    }

    protected internal override void SpawnDamageEffects(GameTime gameTime) {
        if (SpawnOwnerId == GameContext.Session.GetLocalTeamId()) {
            // In Race mode the driver stays seated; TransferParticle handles that case.
            if (GetDriver() != null && GameState.Session.Mode != GameMode.Race) {
                PlayerCharacter.NotifyVehicleExit(ObjectId, GetDriver().PlayerId);
                Dismount(GetDriver());
            }

            foreach (Occupant slot in GameContext.Session.GetLocalPlayer().WeaponSlots) {
                // Each matching slot sends a drop request and is marked inactive and not owned.
                if (slot != null && slot.Item.ItemType == VehicleKind.XYZ_HoverDrone) {
                    slot.Item.SendDropRequest(GameContext.Session.GetLocalPlayer());
                    slot.IsActive = false;
                    slot.IsOwned = false;
                }
            }
        }
        else {
            if (GetDriver() != null && GameState.Session.Mode != GameMode.Race) {
                Dismount(GetDriver());
            }
        }

        base.SpawnDamageEffects(gameTime);
    }

    internal override void ApplyNetworkUpdate(NetIncomingMessage inc, bool shouldMove, byte netState) {
        base.ApplyNetworkUpdate(inc, shouldMove, netState);
        if (shouldMove && SpawnOwnerId == GameContext.Session.GetLocalTeamId()) {
            GameContext.Session.GetLocalPlayer().RequestVehicleEntry(ObjectId, false);
            foreach (Occupant slot in GameContext.Session.GetLocalPlayer().WeaponSlots) {
                if (slot != null) {
                    if (slot.Item.ItemType == VehicleKind.XYZ_HoverDrone) {
                        ((HoverDrone)slot.Item).AttachVehicle(this);
                        return;
                    }
                }
            }
        }
    }

    internal override void OnAnimate(float theMod) {
        // The outline billboard uses the spawn owner's name color.
        DrawOutlineBillboard(theMod, 2, 2, GameContext.Session.Players[SpawnOwnerId].GetNameColor(), Vector3.Zero);
    }

    internal bool IsRaceOnly() {
        return GameState.Session.Mode == GameMode.Race;
    }

    internal override void TransferParticle(SceneObject theOwner, int deltaO, Hitbox bo, bool isHeadshot, ItemDefinition weaponUsed) {
        base.TransferParticle(theOwner, deltaO, bo, isHeadshot, weaponUsed);
        // In Race mode a fatal hit keeps the driver seated: both are reset, the driver spectates
        // with a one-second respawn delay, and the drone stops.
        if (GameState.Session.Mode == GameMode.Race && RemainingLife <= 0 && GetDriver() != null) {
            ResetParticles();
            GetDriver().ResetParticles();
            GetDriver().SetSpectating(true);
            GetDriver().RespawnDelay = 1f;
            Velocity = Vector3.Zero;
        }
    }
}
