/*
 * Base type for networked, skinned units whose model set is chosen by a state byte. Each state
 * indexes an entry in Slots, and ApplyAnimationState swaps to that entry's skinning data and
 * starts its first clip. Each frame, UpdateSpatialIndex advances the animation. Locally owned
 * non-proxy units run their behaviour and, at most every 0.1 s and only when something changed,
 * queue a compact update: half-precision position relative to the world centre, three byte angles,
 * the state and the mode. ApplyNetworkUpdate reads those fields back in the same order and sets up
 * interpolation for remote copies, while CreateFromMessage builds the matching subclass from a
 * kind byte. Static helpers classify kinds by seats, passengers and movement.
 */
#define LOG
using System;
using System.Collections.Generic;
using System.Linq;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.Guncraft.SkinnedAnimation;
using WeldaVo.GunCraft.SkinnedAnimation;
using Microsoft.Xna.Framework.Graphics.PackedVector;

internal abstract class Unit : SceneObject
{
    /// <summary>
    /// Shared by all units and keyed by the kind cast to a byte; LoadTextures clears and refills
    /// it, so Add cannot hit a duplicate key as long as textureEntries lists each kind once.
    /// </summary>
    internal static Dictionary<byte, Texture2D> Textures = new Dictionary<byte, Texture2D>();
    internal readonly bool IsProxy;
    internal readonly CreatureKind Kind;

    /// <summary>
    /// Fixed at construction, while OwnerId below can be replaced by ApplyNetworkUpdate.
    /// </summary>
    protected internal readonly byte SpawnOwnerId; // initial owner
    protected internal byte OwnerId;      // current owner

    internal short ObjectId; // networked id
    /// <summary>
    /// Indexed by the state byte, so state N draws and animates Slots[N]; a state is only valid
    /// while it is below Slots.Count.
    /// </summary>
    protected readonly List<AnimatedModelSet> Slots = new List<AnimatedModelSet>();         // all the different model types
    protected AnimationPlayer Animator;
    protected Matrix[] BoneMatrices;
    protected SkinningData SkinData;

    /// <summary>
    /// Values from the last queued update; the next send happens only when a freshly packed value
    /// differs from one of these.
    /// </summary>
    protected ushort LastPackedX;
    protected ushort LastPackedY;
    protected ushort LastPackedZ;
    protected byte LastAngleX;
    protected byte LastAngleY;
    protected byte LastAngleZ;
    protected byte LastState;
    internal bool IsDestroyed;
    internal bool IsFrozen;
    internal bool IsHidden;
    /// <summary>
    /// Game time in seconds before which no further update may be sent; it only advances when an
    /// update is actually queued.
    /// </summary>
    private float nextSendTime;

    private struct UnitEntry {
        internal string Path;
        internal CreatureKind Kind;
    }

    private static readonly UnitEntry[] textureEntries = new UnitEntry[] {
        new UnitEntry { Path = ResourceStrings.ResolveString(474070943), Kind = CreatureKind.XYZ_MegabloxSuit },
        new UnitEntry { Path = ResourceStrings.ResolveString(474070962), Kind = CreatureKind.XYZ_AITurret },
        new UnitEntry { Path = ResourceStrings.ResolveString(474070962), Kind = CreatureKind.XYZ_AISAMSite }
    };

    // some getters/setters for vars with different types
    private byte state;

    /// <summary>
    /// The constructor sets the state to 255 so the first ApplyAnimationState(0) is not skipped by
    /// the equality check.
    /// </summary>
    internal byte GetState() { return state; }
    internal void SetState(byte value) { state = value; }

    private Team mode;
    internal Team GetMode() { return mode; }
    internal void SetMode(Team value) { mode = value; }

    /// <summary>
    /// Starts with state 255 and solo mode; subclasses are expected to add slots with AddSlot, and
    /// the first one switches the unit to state 0.
    /// </summary>
    internal Unit(byte ownerId, short objectId, bool isProxy, CreatureKind kind) {
        SpawnOwnerId = ownerId;
        OwnerId = ownerId;
        IsProxy = isProxy;
        Kind = kind;
        SetState(255);
        SetMode(Team.XYZ_Solo);
        ObjectId = objectId;
    }

    /// <summary>
    /// Loads each texture from a common resolved prefix plus the entry path; two entries resolve
    /// the same path and so get separate loads under different kinds.
    /// </summary>
    internal static void LoadTextures() {
        Textures.Clear();
        foreach (UnitEntry entry in textureEntries) {
            Textures.Add((byte)entry.Kind, GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474070857) + entry.Path));
        }
    }

    /// <summary>
    /// Setting the state the unit already has returns at once, so a repeated network state does not
    /// restart the running clip. A single AnimationPlayer is created on the first switch and reused
    /// afterwards, and BoneMatrices is sized from that first slot's bind pose. The clip started is
    /// whichever the AnimationClips enumeration yields first, played with the slot's loop mode.
    /// Precondition: newState &lt; Slots.Count.
    /// </summary>
    internal virtual void ApplyAnimationState(byte newState) {
        if (newState == GetState()) {
            return;
        }
        SetState(newState);
        // Each slot's model Tag must hold SkinningData, or the cast fails.
        SkinData = (SkinningData)Slots[GetState()].SourceModel.Tag;
        if (Animator == null) {
            Animator = new AnimationPlayer(SkinData);
            BoneMatrices = new Matrix[SkinData.BindPose.Count];
        }
        AnimationClip clip = null;
        foreach (KeyValuePair<string, AnimationClip> entry in SkinData.AnimationClips) {
            clip = entry.Value;
            break;
        }
        Animator.StartClip(clip, Direction.Forward, Slots[(int)GetState()].AnimationLoop);
    }

    /// <summary>
    /// Order per frame: animation, then behaviour or interpolation, then lifetime, then a possible
    /// network send, then the base update. Soldier AI units skip the animator step here.
    /// </summary>
    protected internal override void UpdateSpatialIndex(GameTime gameTime) {
        if (!(this is EnemySoldierAI)) {
            if (Animator == null) {
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474070885));
            }
            Animator.Update(gameTime.ElapsedGameTime, true, Matrix.Identity, null);
        }
        // The behaviour gets true only when the local player has chat and cursor closed, the
        // session collision flag is off and the game window is active; otherwise it still updates
        // with false.
        if (OwnerId == GameContext.Session.GetLocalTeamId() && !IsProxy) {
            if (GetBehaviour() == null) {
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474070795));
            }
            if (!GameContext.Session.GetLocalPlayer().IsChatOpen && !GameContext.Session.GetLocalPlayer().IsCursorOpen && !GameContext.Session.IsCollisionEnabled && GameContext.GetGame().IsActive) {
                GetBehaviour().Update(gameTime, true);
            } else {
                GetBehaviour().Update(gameTime, false);
            }
        } else {
            // Units owned elsewhere, or proxies, have their life reset to the initial value every
            // frame. Only non-proxies interpolate toward the values set by ApplyNetworkUpdate.
            RemainingLife = InitialLife;
            if (!IsProxy) {
                Interpolate((float)gameTime.ElapsedGameTime.TotalSeconds);
            }
        }
        if (IsActive) {
            UpdateLifetime(gameTime);
        }
        // Throttle example: a send at 5.00 s blocks sends until 5.10 s. If nothing changed,
        // nextSendTime stays put, so the first change after a pause goes out on the next frame.
        if (!IsProxy && OwnerId == GameContext.Session.GetLocalTeamId() && nextSendTime <= (float)gameTime.TotalGameTime.TotalSeconds) {
            ushort packedX;
            ushort packedY;
            ushort packedZ;
            byte angleX;
            byte angleY;
            byte angleZ;
            // Offsets from the world centre are packed as half floats, which are finer near zero.
            // For example, an offset of 1000.3 lies where half steps are 0.5 and is stored as
            // 1000.5.
            packedX = new HalfSingle(Position.X - WorldManager.WorldCenter.X).PackedValue;
            packedY = new HalfSingle(Position.Y - WorldManager.WorldCenter.Y).PackedValue;
            packedZ = new HalfSingle(Position.Z - WorldManager.WorldCenter.Z).PackedValue;
            angleX = GameState2.AngleToByte(Yaw);
            angleY = GameState2.AngleToByte(Scale);
            angleZ = GameState2.AngleToByte(Alpha);
            // Comparing packed values means movement smaller than one quantisation step, or one
            // byte of angle, sends nothing.
            if (packedX != LastPackedX || packedY != LastPackedY || packedZ != LastPackedZ || angleX != LastAngleX || angleY != LastAngleY || angleZ != LastAngleZ || GetState() != LastState) {
                LastPackedX = packedX;
                LastPackedY = packedY;
                LastPackedZ = packedZ;
                LastAngleX = angleX;
                LastAngleY = angleY;
                LastAngleZ = angleZ;
                LastState = GetState();
                SendStateUpdate();
                nextSendTime = (float)gameTime.TotalGameTime.TotalSeconds + 0.1f;
            }
        }
        base.UpdateSpatialIndex(gameTime);
    }

    /// <summary>
    /// Uses the Last* values just stored, the current state and the mode as a byte;
    /// ApplyNetworkUpdate reads the same fields as position, angles, state and mode.
    /// </summary>
    protected virtual void SendStateUpdate() {
        NetworkState update = new NetworkState {
            ObjectId = ObjectId, PackedX = LastPackedX, PackedY = LastPackedY, PackedZ = LastPackedZ, AngleX = LastAngleX, AngleY = LastAngleY, AngleZ = LastAngleZ, State = GetState(), WeaponType = (byte)GetMode()
        };
        GameContext.Session.Camera2.Queue(update);
    }

    #region POSITION / ORIENTATION

    /// <summary>
    /// Skips drawing when the transformed bounds are outside the camera frustum. Point clamp keeps
    /// texels unfiltered.
    /// </summary>
    internal override void OnUpdate(GameTime gameTime) {
        Matrix world = GetWorldMatrix();
        if (!GameContext.Session.Camera.Frustum.Intersects(Bounds.Transform(world))) {
            return;
        }
        GameContext.GetDevice().SamplerStates[0] = SamplerState.PointClamp;
        Matrix[] skinTransforms = Animator.GetSkinTransforms();
        BlockState block = WorldManager.GetBlockAt(Position);
        // Each channel is block light times the background colour channel plus the block's
        // coloured light, over 32. For example, Light 16, background 1.0 and Red 0 give 0.5.
        Vector3 light = new Vector3(((float)block.Light * WorldManager.BackgroundColor.X + block.Red) / 32f, ((float)block.Light * WorldManager.BackgroundColor.Y + block.Green) / 32f, ((float)block.Light * WorldManager.BackgroundColor.Z + block.Blue) / 32f);
        DrawModelMeshes(Slots[GetState()], skinTransforms, world, GetTextureOverride(), light, GetTint());
        base.OnUpdate(gameTime);
    }

    #endregion

    /// <summary>
    /// With XNA row-vector order, the model is first rotated about X by -Scale, then about Y by
    /// Yaw, then moved to Position. Alpha plays no part in the matrix.
    /// </summary>
    protected internal override Matrix GetWorldMatrix() {
        Matrix world = Matrix.CreateRotationX(-Scale) * Matrix.CreateRotationY(Yaw) * Matrix.CreateTranslation(Position);
        return world;
    }

    /// <summary>
    /// Slots are indexed in the order they are added. The first AddSlot immediately enters state 0,
    /// which creates the animator, so drawing and updating need at least one slot.
    /// </summary>
    protected void AddSlot(string assetName, Loop loop) {
        Slots.Add(new AnimatedModelSet {
            SourceModel = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.Model>(assetName),
            AnimationLoop = loop,
        });
        if (Slots.Count == 1) {
            ApplyAnimationState(0);
        }
    }

    #region NETWORKING

    /// <summary>
    /// Always consumes the whole payload: three half-float position offsets, three angle bytes, the
    /// state and the mode. Values are applied only for the initial message or when the unit is not
    /// locally owned, so a local unit ignores echoes of its own updates. The current start values
    /// become the end and current values, and the new values become the start, with Progress set to
    /// 1.
    /// </summary>
    internal virtual void ApplyNetworkUpdate(NetIncomingMessage message, bool isInitial, byte ownerId) {
        OwnerId = ownerId;
        // Logs when the owner is not in the player table, along with whether the game is loading.
        if (!GameContext.Session.Players.ContainsKey(OwnerId)) {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474070833) + GameContext.GetGame().IsLoading());
        }
        if (!GameContext.GetGame().IsLoading() && GameContext.Session.Players.ContainsKey(OwnerId) && GameContext.Session.Players[OwnerId].ehx && !GameContext.Session.IsCollisionEnabled) {
            OwnerId = GameState.CurrentStage;
        }
        HalfSingle half = new HalfSingle() { PackedValue = message.ReadUInt16() };
        var x = half.ToSingle() + WorldManager.WorldCenter.X;
        half.PackedValue = message.ReadUInt16();
        var y = half.ToSingle() + WorldManager.WorldCenter.Y;
        half.PackedValue = message.ReadUInt16();
        var z = half.ToSingle() + WorldManager.WorldCenter.Z;
        var newPosition = new Vector3(x, y, z);
        var newYaw = GameState2.ByteToAngle(message.ReadByte());
        var newScale = GameState2.ByteToAngle(message.ReadByte());
        var newAlpha = GameState2.ByteToAngle(message.ReadByte());
        var newState = (byte)message.ReadByte();
        var newMode = (Team)message.ReadByte();
        if (isInitial || OwnerId != GameContext.Session.GetLocalTeamId()) {
            var previousPosition = StartPosition;
            Position = (EndPosition = previousPosition);
            var previousYaw = MathHelper.WrapAngle(StartYaw);
            Yaw = EndYaw = previousYaw;
            var previousScale = StartScale;
            Scale = EndScale = previousScale;
            var previousAlpha = StartAlpha;
            Alpha = EndAlpha = previousAlpha;
            StartYaw = newYaw;
            // Picks whichever of newYaw, newYaw + 2π or newYaw − 2π is closest to the wrapped
            // current yaw. For example, Yaw 3.0 and newYaw −3.0 give StartYaw ≈ 3.283, a turn of
            // about 0.28 instead of 6.
            if ((Math.Abs(Yaw - StartYaw) > Math.Abs(Yaw - (StartYaw + MathHelper.TwoPi)))) {
                StartYaw += MathHelper.TwoPi;
            } else if ((Math.Abs(Yaw - StartYaw) > Math.Abs((Yaw - (StartYaw - MathHelper.TwoPi))))) {
                StartYaw -= MathHelper.TwoPi;
            }
            StartScale = newScale;
            StartPosition = newPosition;
            StartAlpha = newAlpha;
            Progress = 1f;
            // The first message snaps every value to the received one with Progress 0, so a new
            // unit does not glide from its default position.
            if (isInitial) {
                var snapPosition = StartPosition;
                Position = (EndPosition = snapPosition);
                var snapYaw = StartYaw;
                Yaw = EndYaw = snapYaw;
                var snapScale = StartScale;
                Scale = EndScale = snapScale;
                var snapAlpha = StartAlpha;
                Alpha = EndAlpha = snapAlpha;
                Progress = 0f;
            }
            // An out-of-range state is logged with the slot count and kind and not applied,
            // because indexing Slots with it would fail.
            if (newState >= Slots.Count) {
                GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474070766) + newState + ResourceStrings.ResolveString(474070677) + Slots.Count + ResourceStrings.ResolveString(474070696) + Kind);
            } else {
                ApplyAnimationState(newState);
            }
            SetMode(newMode);
        }
    }

    /// <summary>
    /// Reads the kind byte, then the creator byte, and returns a non-proxy instance. AI enemy kinds
    /// receive the Onslaught damage multiplier, or 1 when there is no Onslaught. Any kind without a
    /// case, and the Megablox suit, throw ArgumentException.
    /// </summary>
    internal static Unit CreateFromMessage(NetIncomingMessage message, short objectId) {
        byte creatorId; // creator
        CreatureKind kind; // type
        kind = (CreatureKind)message.ReadByte();
        creatorId = message.ReadByte();
        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474070593) + kind + ResourceStrings.ResolveString(474070620) + creatorId);
        switch (kind) {
            case CreatureKind.XYZ_MannedTurret: return new MannedTurret(creatorId, objectId, false);
            case CreatureKind.XYZ_Helicopter: return new Crate(creatorId, objectId, false);
            case CreatureKind.XYZ_Flag: return new FlagCarrier(creatorId, objectId, false);
            case CreatureKind.XYZ_Jetpack: return new JetpackController2(creatorId, objectId, false);
            case CreatureKind.XYZ_Catapult: return new Catapult(creatorId, objectId, false);
            case CreatureKind.XYZ_Cannon: return new CannonTurret(creatorId, objectId, false);
            case CreatureKind.XYZ_HoverDrone: {
                HoverDroneVehicle hoverDrone = new HoverDroneVehicle(creatorId, objectId, false);
                // A drone created by the local team is handed to the first hover-drone item found
                // in the local player's weapon slots; empty slots and other items are skipped.
                if (creatorId == GameContext.Session.GetLocalTeamId()) {
                    foreach (var vehicle in GameContext.Session.GetLocalPlayer().WeaponSlots) {
                        if (vehicle == null) { continue; }
                        if (vehicle.Item == null) { continue; }
                        if (vehicle.Item.ItemType != VehicleKind.XYZ_HoverDrone) { continue; }

                        ((HoverDrone)vehicle.Item).AttachVehicle(hoverDrone);
                        break;
                    }
                }
                return hoverDrone;
            }
            case CreatureKind.XYZ_AITurret: return new Turret(creatorId, objectId, false);
            case CreatureKind.XYZ_AISAMSite: return new SeekerDrone(creatorId, objectId, false);
            case CreatureKind.XYZ_HomingMissile: return new HomingMissile(creatorId, objectId, false);
            case CreatureKind.XYZ_BunkerBuster: return new BunkerBusterVehicle(creatorId, objectId, false);
            case CreatureKind.XYZ_ArmorPack: return new ProximityTracker(creatorId, objectId, false);
            case CreatureKind.XYZ_AC1337: return new RotatingTurret(creatorId, objectId, false);
            case CreatureKind.XYZ_AerialAIEnemy: return new AerialEnemy(creatorId, objectId, GameContext.Session.Onslaught == null ? 1f : GameContext.Session.Onslaught.DamageMultiplier, false);
            case CreatureKind.XYZ_GroundAIEnemy: return new GroundEnemyAI(creatorId, objectId, GameContext.Session.Onslaught == null ? 1f : GameContext.Session.Onslaught.DamageMultiplier, false);
            case CreatureKind.XYZ_BossAIEnemy: return new BossEnemy(creatorId, objectId, GameContext.Session.Onslaught == null ? 1f : GameContext.Session.Onslaught.DamageMultiplier, false);
            case CreatureKind.XYZ_SoldierAIEnemy:
            case CreatureKind.XYZ_RifleSoldierAIEnemy:
            case CreatureKind.XYZ_BazookaSoldierAIEnemy:
            case CreatureKind.XYZ_SniperSoldierAIEnemy:
                return new EnemySoldierAI(kind, creatorId, objectId, GameContext.Session.Onslaught == null ? 1f : GameContext.Session.Onslaught.DamageMultiplier, false);

            case CreatureKind.XYZ_PassengerBike: return new WeaponMount(creatorId, objectId, false);
            case CreatureKind.XYZ_AttackBike: return new AttackBike(creatorId, objectId, false);
            case CreatureKind.XYZ_Tank: return new TankUnit(creatorId, objectId, false);
            case CreatureKind.XYZ_GraboidBoss: return new GraboidBoss(creatorId, objectId, false);
            case CreatureKind.XYZ_MiniGraboid: return new MiniGraboidEnemy(creatorId, objectId, false);
            case CreatureKind.XYZ_ArrowShooter: return new ArrowShooterEntity(creatorId, objectId, false);

            // not sent over network:
            default:
            case CreatureKind.XYZ_MegabloxSuit: throw new ArgumentException(ResourceStrings.ResolveString(474070637) + kind);
        }
    }

    #endregion

    /// <summary>
    /// Takes the bone's translation from the animator's world transforms, which Update builds with
    /// an identity root, and moves it into world space with the unit's world matrix.
    /// </summary>
    internal Vector3 GetBonePosition(string boneName) {
        int boneIndex = SkinData.BoneIndices[boneName];
        Matrix[] worldTransforms = Animator.GetWorldTransforms();
        Matrix bone = worldTransforms[boneIndex];
        return Vector3.Transform(bone.Translation, GetWorldMatrix());
    }

    /// <summary>
    /// After the base deactivation, announces the removal with a message of type 27 carrying owner
    /// and object id, sent reliable and ordered on channel 30.
    /// </summary>
    internal override void Deactivate(GameTime gameTime) {
        base.Deactivate(gameTime);
        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        message.Write((byte)27);
        message.Write(OwnerId);
        message.Write(ObjectId);
        GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 30);
    }

    #region ATTACHMENTS

    /// <summary>
    /// Emits a hit effect for every primitive and marks the unit inactive. Unless the game is
    /// paused and except for the four listed AI enemy kinds, each overlay primitive then explodes
    /// with size ceil(radius × 1.75). For example, radius 2 gives size 4, with values 400, 40 and
    /// 400.
    /// </summary>
    protected internal virtual void SpawnDamageEffects(GameTime gameTime) {
        foreach (Hitbox hitbox in Primitives) {
            SpawnHitEffect(hitbox);
        }
        IsActive = false;
        if (!GameState.IsPaused) {
            if (Kind != CreatureKind.XYZ_AerialAIEnemy && Kind != CreatureKind.XYZ_SoldierAIEnemy && Kind != CreatureKind.XYZ_GroundAIEnemy && Kind != CreatureKind.XYZ_BossAIEnemy) {
                foreach (Hitbox hitbox in OverlayPrimitives) {
                    int size = (int)Math.Ceiling(hitbox.Sphere.Radius * 1.75f);
                    Projectile.Explode(Position + hitbox.Sphere.Center, OwnerId, size, GameState2.WeaponDefinitions[WeaponKind.FireDamage], 25 * size * size, 10 * size, 25 * size * size, ushort.MaxValue, ushort.MaxValue, (float)NetTime.Now, false, true, gameTime);
                }
            }
        }
    }

    /// <summary>
    /// The emitter uses the texture of the current slot's first mesh effect, which must be a
    /// SkinnedEffect. The first loop runs once and the second four times.
    /// </summary>
    protected virtual void SpawnHitEffect(Hitbox hitbox) {
        if (hitbox == null) {
            return;
        }
        Vector3 position = Vector3.Transform(hitbox.Sphere.Center, GetWorldMatrix());
        GameContext.Session.Effects.Emit(new ParticleEmitter(position, (Slots[GetState()].SourceModel.Meshes[0].Effects[0] as SkinnedEffect).Texture));
        for (int i = 1; i < 2; i++) {
            GameContext.Session.Lobby.AddParticle(position, Vector3.Zero);
        }
        for (int j = 1; j < 5; j++) {
            GameContext.Session.Options.AddParticle(position, Vector3.Zero);
        }
    }

    /// <summary>
    /// Destroyed units take no further transfers and show no hit effect.
    /// </summary>
    internal override void TransferParticle(SceneObject source, int amount, Hitbox hitbox, bool flag, ItemDefinition item) {
        if (IsDestroyed) {
            return;
        }
        base.TransferParticle(source, amount, hitbox, flag, item);
        SpawnHitEffect(hitbox);
    }

    // GameItemUsed (42) from the unit's owner: the unit shows its use (the jetpack's thrust).
    internal virtual void Use() {
    }

    /// <summary>
    /// Empty by default; subclasses override it to reset their own attachments.
    /// </summary>
    internal virtual void ResetAttachments() {
    }

    #endregion

    #region TYPE FUNCTIONS

    /// <summary>
    /// True only for the seven kinds listed; every other kind is unmanned.
    /// </summary>
    internal static bool IsManned(CreatureKind kind) {
        switch (kind) {
            case CreatureKind.XYZ_ArmorPack:
            case CreatureKind.XYZ_MannedTurret:
            case CreatureKind.XYZ_Catapult:
            case CreatureKind.XYZ_Cannon:
            case CreatureKind.XYZ_AttackBike:
            case CreatureKind.XYZ_Tank:
            case CreatureKind.XYZ_PassengerBike: return true;
        }
        return false;
    }

    /// <summary>
    /// Seat counts are a separate table from GetPassengerCount. For example, a flag has 1 seat but
    /// 3 passengers. Unlisted kinds get 0.
    /// </summary>
    internal static int GetSeatCount(CreatureKind kind) {
        switch (kind) {
            case CreatureKind.XYZ_Jetpack:
            case CreatureKind.XYZ_HomingMissile:
            case CreatureKind.XYZ_BunkerBuster:
            case CreatureKind.XYZ_ArmorPack:
            default: return 0;
            case CreatureKind.XYZ_HoverDrone:
            case CreatureKind.XYZ_AITurret:
            case CreatureKind.XYZ_AISAMSite:
            case CreatureKind.XYZ_MannedTurret:
            case CreatureKind.XYZ_PassengerBike:
            case CreatureKind.XYZ_AttackBike: return 3;
            case CreatureKind.XYZ_Tank: return 6;
            case CreatureKind.XYZ_Catapult:
            case CreatureKind.XYZ_Cannon: return 4;
            case CreatureKind.XYZ_Flag: return 1;
            case CreatureKind.XYZ_Helicopter:
            case CreatureKind.XYZ_AC1337: return 8;
        }
    }

    /// <summary>
    /// Unlisted kinds, including the four listed first, get 0.
    /// </summary>
    internal static int GetPassengerCount(CreatureKind kind) {
        switch (kind) {
            case CreatureKind.XYZ_Jetpack:
            case CreatureKind.XYZ_HomingMissile:
            case CreatureKind.XYZ_BunkerBuster:
            case CreatureKind.XYZ_ArmorPack:
            default: return 0;
            case CreatureKind.XYZ_Flag:
            case CreatureKind.XYZ_HoverDrone:
            case CreatureKind.XYZ_PassengerBike:
            case CreatureKind.XYZ_AttackBike: return 3;
            case CreatureKind.XYZ_MannedTurret:
            case CreatureKind.XYZ_Catapult:
            case CreatureKind.XYZ_Cannon:
            case CreatureKind.XYZ_Tank:
            case CreatureKind.XYZ_AITurret:
            case CreatureKind.XYZ_AISAMSite: return 4;
            case CreatureKind.XYZ_Helicopter: return 6;
            case CreatureKind.XYZ_AC1337: return 8;
        }
    }

    #endregion

    /// <summary>
    /// Null by default; the result is passed to DrawModelMeshes, and subclasses may return a
    /// texture to use instead.
    /// </summary>
    internal virtual Texture2D GetTextureOverride() {
        return null;
    }

    /// <summary>
    /// For units not owned locally, returns one hitbox per primitive, with its sphere moved into
    /// world space and its kind and damage multiplier kept; range is not used on this path. Locally
    /// owned units defer to the base.
    /// </summary>
    internal override Hitbox[] QueryNearby(float range) {
        if (OwnerId != GameContext.Session.GetLocalTeamId()) {
            Hitbox[] hitboxes = new Hitbox[Primitives.Count];
            Matrix world = GetWorldMatrix();
            for (int i = 0; i < Primitives.Count; i++) {
                hitboxes[i] = new Hitbox(Primitives[i].Kind, Primitives[i].Sphere.Transform(world), Primitives[i].DamageMultiplier);
            }
            return hitboxes;
        }
        return base.QueryNearby(range);
    }

    /// <summary>
    /// Only these five kinds count as vehicles here. This is independent of IsManned; the tank and
    /// the bikes are in both sets.
    /// </summary>
    internal static bool IsVehicle(CreatureKind kind) {
        if (kind == CreatureKind.XYZ_Jetpack || kind == CreatureKind.XYZ_AttackBike || kind == CreatureKind.XYZ_PassengerBike || (kind == CreatureKind.XYZ_Tank || kind == CreatureKind.XYZ_AC1337)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the bunker buster and the hover drone count as airborne.
    /// </summary>
    internal static bool IsAirborne(CreatureKind kind) {
        if (kind == CreatureKind.XYZ_BunkerBuster || kind == CreatureKind.XYZ_HoverDrone) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Vector4.One is an opaque white tint passed to DrawModelMeshes; subclasses override it to
    /// colour the model.
    /// </summary>
    internal virtual Vector4 GetTint() {
        return Vector4.One;
    }
}
