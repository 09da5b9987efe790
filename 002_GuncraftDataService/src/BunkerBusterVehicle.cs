/*
 * A rideable vehicle that tunnels through blocks until it detonates. On the owning client it loses
 * life by each solid block's hardness, clearing the block when destruction is enabled. It explodes
 * when its life is used up, when it leaves the map bounds, when it sinks below the lava level, or
 * when its position enters any projectile hitbox. ApplyNetworkUpdate saves the local player's
 * Scale as an angle and boards the player. Dismount restores that angle as the camera yaw.
 */
using System;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using WeldaVo.GunCraft.SkinnedAnimation;

internal sealed class BunkerBusterVehicle : Vehicle {
    /// <summary>
    /// Set from the local player's Scale in ApplyNetworkUpdate and written back as camera yaw in
    /// Dismount.
    /// </summary>
    private float sentTraceAngle;

    internal BunkerBusterVehicle(byte theID, short theServerID, bool isDummy = false)
        :
            base(theID, theServerID, isDummy, CreatureKind.XYZ_BunkerBuster) {

        // Life budget consumed by block hardness in UpdateSpatialIndex.
        RemainingLife = 20;

        if (GameContext.Session.GetLocalTeamId() == theID) {
            SetBehaviour(new PlayerMotionBehaviour(this, GameContext.Session.Players[theID]));
        }

        SetController(new FacingRotator(this));
        AddSlot(ResourceStrings.ResolveString(474070285), Loop.XYZ_None);
        sentTraceAngle = 0;
        SetTimerRunning(false);
        SetLocked(true);
    }

    protected internal override void UpdateSpatialIndex(GameTime gameTime) {
        // If the owner no longer matches the spawn owner, the vehicle is deactivated and the base
        // update is skipped.
        if (OwnerId != SpawnOwnerId) {
            RemainingLife = 0;

            Deactivate(gameTime);
            return;
        }

        if (OwnerId == GameContext.Session.GetLocalTeamId()) {
            BlockState block = WorldManager.GetBlockAt(Position);
            Vector3 clampedPosition;

            // Leaving the map bounds, or dropping below GameState.Volume in lava survival mode,
            // detonates at once.
            if (GameContext.Session.HasMapBounds && GetBehaviour().TryClampPosition(Position, Velocity, out clampedPosition) || GameState.Session.Mode == GameMode.LavaSurvival && Position.Y < GameState.Volume) {
                RemainingLife = 0;
                Detonate(gameTime);
            }
            else if (TileTable.Tiles[(byte)block.Type].IsSolid) {
                if (GetDriver() != null) {
                    PlayerCharacter.NotifyVehicleExit(ObjectId, GetDriver().PlayerId);
                }

                // Each solid block costs its hardness; with hardness 5, four blocks use up the
                // starting 20.
                RemainingLife -= (int)TileTable.Tiles[(byte)block.Type].Hardness;

                // The block is cleared at the truncated position only if it is not open and
                // destruction is on; otherwise life drops to zero so the next check detonates.
                if (!block.IsOpen() && GameState.Session.DestructionEnabled) {
                    WorldManager.PlaceBlockAt(new GridPoint((uint)Position.X, (uint)Position.Y, (uint)Position.Z), BlockState.Empty, BlockFace.None, BlastFlags.None, false);
                }
                else {
                    RemainingLife = 0;
                }

                if (RemainingLife <= 0) {
                    Detonate(gameTime);
                }
            }

            // Scans every projectile's hitboxes in world space; the first contact detonates the
            // vehicle and the flag breaks both loops.
            bool hitObject = false;
            foreach (SceneObject sceneObject in GameContext.Session.Projectiles) {
                foreach (Hitbox hitbox in sceneObject.Primitives) {
                    Matrix matrix = sceneObject.GetWorldMatrix();
                    BoundingSphere boundingSphere = hitbox.Sphere.Transform(matrix);

                    if (boundingSphere.Contains(Position) != ContainmentType.Disjoint) {
                        RemainingLife = 0;
                        if (GetDriver() != null) {
                            PlayerCharacter.NotifyVehicleExit(ObjectId, GetDriver().PlayerId);
                        }

                        Detonate(gameTime);
                        hitObject = true;
                        break;
                    }
                }

                if (hitObject) {
                    break;
                }
            }

            // Falling below Y 0 ejects the driver and zeroes life without an explosion.
            if (Position.Y < 0 && GetDriver() != null) {
                PlayerCharacter.NotifyVehicleExit(ObjectId, GetDriver().PlayerId);
                RemainingLife = 0;
            }
        }

        base.UpdateSpatialIndex(gameTime);
    }

    internal override void OnUpdate(GameTime gameTime) {
        // Skips the base per-frame update while the local player drives.
        if (GetDriver() != GameContext.Session.GetLocalPlayer()) {
            base.OnUpdate(gameTime);
        }
    }

    /// <summary>
    /// Replaces all attachments with one default vehicle weapon and makes it the rider's current
    /// weapon; GetSeat relies on this entry.
    /// </summary>
    internal override void Board(PlayerCharacter theChar, bool isPrim) {
        GetAttachments().Clear();
        GetAttachments().Add(new WeaponInstance(WeaponKind.VehicleDefault, theChar));
        theChar.GetWeapons().Current = GetAttachments()[0];

        if (theChar == GameContext.Session.GetLocalPlayer()) {
            theChar.Animator.SetViewMode(CameraMode.XYZ_ThirdPerson);
        }

        // The base always receives false for isPrim, whatever the caller passed.
        base.Board(theChar, false);
        GameContext.Session.GetLocalPlayer().Batcher.PlayThrowSound(this);
    }

    internal override void Dismount(PlayerCharacter theChar) {
        // Restoration runs only when the local player is both the driver and the one leaving.
        if (GetDriver() == GameContext.Session.GetLocalPlayer() && GetDriver() == theChar) {
            GameContext.Session.Camera.SetYaw(sentTraceAngle);
            GetDriver().Animator.SetViewMode(CameraMode.XYZ_FirstPerson);
            GetDriver().RestoreWeapons();

            // Marks every BunkerBuster slot as inactive and not owned; null slots are logged and
            // skipped.
            foreach (Occupant slot in GetDriver().WeaponSlots) {
                if (slot == null) {
                    GameState2.Log.LogError(ResourceStrings.ResolveString(474070317));
                    continue;
                }

                if (slot.Item.ItemType == VehicleKind.XYZ_BunkerBuster) {
                    slot.IsActive = false;
                    slot.IsOwned = false;
                }
            }
        }

        base.Dismount(theChar);
    }

    protected internal override WeaponInstance GetSeat() {
        return GetAttachments()[0];
    }

    /// <summary>
    /// Returns the driver's position relative to the vehicle, rotated by -Yaw into the vehicle's
    /// frame, or zero without a driver.
    /// </summary>
    protected internal override Vector3 GetSeatOffset() {
        if (GetDriver() == null) {
            return new Vector3(0, 0, 0);
        }

        Vector3 tankPos = GetDriver().Position;
        return Vector3.Transform(tankPos - this.Position, Matrix.CreateRotationY(-Yaw));
    }

    protected internal override void SpawnDamageEffects(GameTime gameTime) {

        // On the spawn owner's client, the driver is ejected and each matching slot item sends a
        // drop request; other clients only dismount.
        if (SpawnOwnerId == GameContext.Session.GetLocalTeamId()) {
            if (GetDriver() != null) {
                PlayerCharacter.NotifyVehicleExit(ObjectId, GetDriver().PlayerId);
                Dismount(GetDriver());
            }

            foreach (Occupant slot in GameContext.Session.GetLocalPlayer().WeaponSlots) {
                if (slot.Item.ItemType == VehicleKind.XYZ_BunkerBuster) {
                    slot.Item.SendDropRequest(GameContext.Session.GetLocalPlayer());
                }
            }
        }
        else {
            if (GetDriver() != null) {
                Dismount(GetDriver());
            }
        }

        GameContext.Session.GetLocalPlayer().Batcher.StopThrowSound(this);

        base.SpawnDamageEffects(gameTime);
    }

    internal override void ApplyNetworkUpdate(NetIncomingMessage inc, bool shouldMove, byte netState) {
        base.ApplyNetworkUpdate(inc, shouldMove, netState);
        // Runs only on the client whose local team id matches the spawn owner, and only when
        // shouldMove is set.
        if (shouldMove && SpawnOwnerId == GameContext.Session.GetLocalTeamId()) {
            sentTraceAngle = GameContext.Session.GetLocalPlayer().Scale;

            GameContext.Session.GetLocalPlayer().RequestVehicleEntry(ObjectId, false);
            foreach (Occupant slot in GameContext.Session.GetLocalPlayer().WeaponSlots) {
                if (slot != null && slot.Item.ItemType == VehicleKind.XYZ_BunkerBuster) {
                    ((PistolSpawnMode)slot.Item).activeSlot = this;
                    return;
                }
            }
        }
    }

    private void Detonate(GameTime gameTime) {
        // Explosion credited to OwnerId, using the default weapon definition and the current
        // network time.
        Projectile.Explode(Position, OwnerId, 3, GameState2.WeaponDefinitions[WeaponKind.Default], 1000, 1000, 1000, ushort.MaxValue, ushort.MaxValue, (float)NetTime.Now, false, true, gameTime);
    }
}
