using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.Guncraft.model;

/// <summary>
/// The player entity of the client, for the local player and for every remote player of the match.
/// </summary>
internal sealed partial class PlayerCharacter : SceneObject
{
    /// <summary>Messages shown to the local player in the middle of the screen.</summary>
    internal enum PlayerNotice : byte
    {
        None,
        Fallen,
        XYZ_StatsLava,
    }

    // Identity
    internal byte PlayerId;
    internal readonly ClassDescriptor Profile;
    internal Team Team;
    internal LoadoutData TeamIndex;
    internal int Rank;
    internal float Ping;
    internal bool IsAdmin;
    internal bool IsLocked;
    internal bool IsMuted;
    internal bool IsPaused;
    internal bool IsBot;
    internal bool IsConnected = true;
    internal bool emk;
    internal int emq;
    internal int enj;

    // Life
    internal bool IsEliminated;
    internal bool IsDeadState;
    internal bool IsInvulnerable;
    internal bool IsSpawned;
    internal bool CanSpawn = true;
    internal bool IsRespawning;
    internal bool IsBurning;
    internal bool IsCountingDown;
    internal bool HealthChanged;
    internal bool IsBerserk;
    internal bool IsInvisible;
    internal bool IsDisarmed;
    internal bool IsZoomed;
    internal bool ejh;
    internal uint Armor;
    internal int Lives;
    internal double DeathTime;
    internal float RespawnTime;
    internal float RespawnDelay;
    internal float StunTime;
    internal int SpawnIndex;
    internal int SpawnSpread;
    private bool isSpectating;
    private PlayerNotice notice;
    internal float NoticeTime;

    // Movement and input
    internal bool IsSprinting;
    internal bool IsCrouching;
    internal bool IsJumping;
    internal bool IsFiring;
    internal bool IsProne;
    internal bool IsClimbing;
    internal bool IsGliding;
    internal bool IsHeavy;
    internal bool WasOnGround;
    internal bool IsRunning;
    internal bool IsAutoPilot;
    internal bool IsInputLocked;
    internal bool InputEnabled = true;
    internal bool IsInMenu;
    internal bool IsMenuOpen;
    internal bool IsChatOpen;
    internal bool IsScoreboardRequested;
    internal bool ActionRequested;
    internal bool IsTimerRunning;
    internal double ElapsedMilliseconds;
    internal float IdleTime;
    internal float ReachDistance = 15f;
    internal bool IsCursorOpen;
    internal bool eiq;
    internal bool ehx;
    internal bool ehz;
    internal bool eir;
    internal double BlipFadeTimer;
    internal float BlipAlpha;
    internal double StillTime;
    private bool allowSprint = true;
    private bool isJammed;
    private bool cameraAttached = true;
    private PlayerMode mode;
    private byte spectatedId = 255;

    // Weapons
    internal WeaponInstance PrimaryWeapon;
    internal WeaponInstance SecondaryWeapon;
    internal WeaponInstance MeleeWeapon;
    internal WeaponInstance Weapon;
    internal readonly WeaponInstance[] GrenadeSlots = new WeaponInstance[2];
    internal int LethalGrenadeSlot;
    internal float LethalGrenadeHeld;
    internal float TacticalGrenadeHeld;
    internal readonly Occupant[] WeaponSlots = new Occupant[3];
    internal ClassLoadout CurrentClass;
    internal int ClassIndex = -1;
    internal bool HasChosenClass;
    internal bool HasPendingClass;
    internal bool HasLoadout;
    internal bool HasSwitchedWeapon;
    internal bool IsPrimarySelected = true;
    internal bool IsThrowingGrenade;
    internal bool HasHitTarget;
    internal bool Reloading;
    internal bool HitMarkerPending;
    internal bool eiz;
    internal bool ejk;
    internal bool emo;
    internal bool ehu;
    internal ModifierSet FireRate;
    internal WeaponPartSet ReloadRate;
    internal GameScreen GrenadeAbility;
    internal VehicleSelector RangedAbility;
    private BlockBuildTool buildTool;
    private WeaponSelector structureTool;
    private GameScreen ability;
    internal Projectile Grapple;
    internal PlayerModel CarriedObjectState;
    internal bool CanHook;
    internal SceneObject LastTarget;
    internal short LockedTargetId = -1;
    internal float AimTimer;
    internal readonly float[] HitCooldowns = new float[8];
    internal int PresetIndex;
    internal float PresetTimer;
    private WeaponController weapons;

    // Vehicles and objectives
    internal Vehicle Vehicle;
    internal FlagCarrier Objective;
    /// <summary>True while the player carries a flag.</summary>
    internal bool IsCarrying
    {
        get { return this.Objective != null; }
    }
    private int flagCaptures;

    // Building
    internal TargetPair? TargetBlock;
    internal TargetPair? SecondaryTarget;
    internal bool PlaceOpen;
    internal bool PlacePowered;
    internal bool EditorMinSelectionX;
    internal bool EditorMinSelectionZ;
    internal bool ShowLabelsThroughWalls;
    internal bool ejn;
    /// <summary>Damage cracks over the 1280x720 HUD, one cell per crack tile (HudRenderer.BlocksAndAmmo reads value v as tier (v-1)/3+1, sprite (v-1)%3+1).</summary>
    internal readonly int[,] CrackGrid = new int[(1280 + SpriteAtlas.CrackTile.Width - 1) / SpriteAtlas.CrackTile.Width, (720 + SpriteAtlas.CrackTile.Height - 1) / SpriteAtlas.CrackTile.Height];
    /// <summary>Star tiles of the dizzy overlay (HudRenderer.Widgets DrawStarfield: 1 and 2 pick the sprite).</summary>
    internal readonly int[,] DizzyStars = new int[(1280 + SpriteAtlas.DizzyStar.Width - 1) / SpriteAtlas.DizzyStar.Width, (720 + SpriteAtlas.DizzyStar.Height - 1) / SpriteAtlas.DizzyStar.Height];

    // Rendering
    internal WeaponViewModel2 Animator;
    internal bool DrawsBodyParts = true;
    internal bool ShowsAuxModel;
    internal bool ForceWeaponVisible;
    internal bool Fire;
    internal bool Reload;
    internal int ChangeNextState;
    internal bool ejo;
    internal bool ejp;

    // Race
    internal readonly List<List<float>> LapTimes = new List<List<float>>();
    internal int NextCheckpoint;
    internal int CheckpointIndex;

    // Score and resources
    internal MatchStatsTracker Statistics = new MatchStatsTracker();
    internal short Kills;
    internal short Deaths;
    internal short Assists;
    internal int Score;
    internal uint Resources;
    internal int BonusPoints;
    internal float BonusRatio;
    internal bool HasBonus;

    internal PlayerCharacter(byte playerId, ClassDescriptor profile, Team team)
    {
        this.PlayerId = playerId;
        this.Profile = profile;
        this.Team = team;
        this.RemainingLife = this.InitialLife;
        for (int i = 0; i < this.WeaponSlots.Length; i++)
        {
            this.WeaponSlots[i] = new Occupant();
        }
        this.CurrentClass = profile.Classes.Count > 0 ? profile.Classes[0] : new ClassLoadout();
        this.Primitives.AddRange(DefaultHitboxes);
    }

    /// <summary>
    /// Create the model, the movement behaviour and the weapons once the session exists, and put the
    /// player in its initial state.
    /// </summary>
    internal void Spawn()
    {
        if (this.Animator == null)
        {
            this.Animator = new WeaponViewModel2(GameContext.Session.Scoreboard, this);
        }
        if (this.GetBehaviour() == null)
        {
            this.SetBehaviour(new PlayerController(this));
        }
        if (this.Camera == null && this == GameContext.Session.GetLocalPlayer())
        {
            this.Camera = new HookShotAimer(this);
            this.Camera.SetRotation(GameContext.Session.Camera);
            this.SendName();
        }
        this.InitWeapons();
        this.ResetState();
    }

    /// <summary>
    /// Create the weapon instances of the current class and the weapon controller that fires them.
    /// </summary>
    internal void InitWeapons()
    {
        this.EquipWeapons(false);
        this.weapons = new WeaponController(this);
    }

    /// <summary>
    /// Give the player the weapons and equipment of its current class and hold the primary one; with
    /// <paramref name="initialize"/> the weapons are also loaded as new.
    /// </summary>
    internal void EquipWeapons(bool initialize)
    {
        ClassLoadout loadout = this.CurrentClass;
        this.PrimaryWeapon = new WeaponInstance(loadout.PrimaryWeapon, this);
        this.SecondaryWeapon = new WeaponInstance(loadout.SecondaryWeapon, this);
        this.MeleeWeapon = new WeaponInstance(loadout.MeleeWeapon, this);
        for (int i = 0; i < this.GrenadeSlots.Length; i++)
        {
            bool hasGrenade = loadout.Grenades != null && i < loadout.Grenades.Length
                && GameState2.GrenadeDefinitions[loadout.Grenades[i]].Weapon != WeaponKind.None;
            this.GrenadeSlots[i] = hasGrenade ? new WeaponInstance(loadout.Grenades[i], this) : null;
        }
        for (int i = 0; i < this.WeaponSlots.Length; i++)
        {
            this.WeaponSlots[i].Item = loadout.Equipment[i];
            this.WeaponSlots[i].IsActive = false;
        }
        if (this.weapons != null)
        {
            this.weapons.Current = this.PrimaryWeapon;
            if (initialize)
            {
                this.weapons.InitializeSlots();
            }
        }
    }

    internal WeaponController GetWeapons()
    {
        return this.weapons;
    }

    internal WeaponInstance CurrentWeapon
    {
        get { return this.weapons.Current; }
    }

    internal bool IsReloading()
    {
        return this.Reloading;
    }

    internal bool IsSwitchingWeapon()
    {
        return this.HasSwitchedWeapon;
    }

    internal void SwitchToKnife(bool playSound)
    {
        this.weapons.Current = this.MeleeWeapon;
        this.HasSwitchedWeapon = true;
        this.Animator.SetWeaponType(this.MeleeWeapon.Data.Kind);
        if (playSound)
        {
            this.Batcher.PlayEquipSound(this.MeleeWeapon.Data.Kind);
        }
    }

    internal void ResetWeapon()
    {
        this.weapons.Current = this.IsPrimarySelected ? this.PrimaryWeapon : this.SecondaryWeapon;
        this.Animator.SetWeaponType(this.weapons.Current.Data.Kind);
    }

    internal void RestoreWeapons()
    {
        this.EquipWeapons(true);
        this.ResetWeapon();
    }

    internal bool CanShowWeaponInVehicle()
    {
        return this.Vehicle == null || this.Vehicle is Catapult || this.IsPassenger();
    }

    internal void SetGrappling(bool value)
    {
        if (!value)
        {
            this.Grapple = null;
            this.CarriedObjectState = PlayerModel.None;
        }
    }

    internal void SetAllowSprint(bool value)
    {
        this.allowSprint = value;
        if (!value)
        {
            this.IsSprinting = false;
        }
    }

    internal void SetJammed(bool value)
    {
        this.isJammed = value;
    }

    internal bool IsJammed()
    {
        return this.isJammed;
    }

    /// <summary>
    /// The grenade key's mode: BunkerBuster while the bunker-buster pickup is held, Default otherwise.
    /// </summary>
    internal void SetMode(PlayerMode value)
    {
        this.mode = value;
    }

    /// <summary>
    /// The mode set by SetMode; in Default mode, Editor in the editor (free-build) and Melee while
    /// the melee weapon is held.
    /// </summary>
    internal PlayerMode GetMode()
    {
        if (this.mode != PlayerMode.Default)
        {
            return this.mode;
        }
        if (GameState.IsPaused)
        {
            return PlayerMode.Editor;
        }
        return this.weapons != null && this.weapons.Current == this.MeleeWeapon ? PlayerMode.Melee : PlayerMode.Default;
    }

    /// <summary>Flying (no gravity), which the editor's fly key toggles through IsRespawning.</summary>
    internal bool IsFlying()
    {
        return this.IsRespawning;
    }

    internal bool IsInputBlocked()
    {
        return !this.InputEnabled || this.IsInputLocked || this.IsInMenu;
    }

    internal bool IsOnFoot()
    {
        return this.Vehicle == null && !this.IsDeadState && this.Team != Team.XYZ_Spectator;
    }

    internal bool IsDizzy()
    {
        return this.StunTime > 0f;
    }

    internal bool IsDestroyed()
    {
        return this.IsDeadState || this.IsEliminated;
    }

    internal bool IsSpectating()
    {
        return this.isSpectating;
    }

    internal void SetSpectating(bool value)
    {
        this.isSpectating = value;
    }

    internal void SetDeadState(bool value)
    {
        this.IsDeadState = value;
        if (value)
        {
            this.IsSprinting = false;
            this.IsCrouching = false;
            this.IsFiring = false;
        }
    }

    /// <summary>
    /// RoundScreen calls it with false on the round's first class pick. What it sets is not known; not IsSpawned, which the
    /// pause menu reads as "in the match" while the player stays spawned after the pick.
    /// </summary>
    internal void eqq(bool value)
    {
    }

    /// <summary>True while the player looks through a scope.</summary>
    internal bool IsScoped()
    {
        return this.weapons.IsZoomed;
    }

    internal void SetInMatch(bool value)
    {
        this.IsSpawned = value;
    }

    internal void SetCameraAttached(bool value)
    {
        this.cameraAttached = value;
    }

    internal PlayerNotice GetNotice()
    {
        return this.notice;
    }

    internal void SetNotice(PlayerNotice value)
    {
        this.notice = value;
    }

    internal void ShowNotice(PlayerNotice value)
    {
        this.notice = value;
        this.NoticeTime = 5f;
    }

    /// <summary>
    /// Clear the per-life state: health, damage record, effects, timers and the hook. The dead and
    /// spectating flags stay: the Flags message sets them around this call.
    /// </summary>
    internal void ResetState()
    {
        this.ResetParticles();
        this.IsBurning = false;
        this.IsZoomed = false;
        this.IsDisarmed = false;
        this.IsInvisible = false;
        this.IsBerserk = false;
        this.IsHeavy = false;
        this.StunTime = 0f;
        this.AimTimer = 0f;
        this.SetGrappling(false);
        this.LastTarget = null;
        this.LockedTargetId = -1;
        this.spectatedId = 255;
        this.isJammed = false;
        this.allowSprint = true;
    }

    internal void ResetView()
    {
        this.cameraAttached = true;
        this.Animator.SetViewMode(CameraMode.XYZ_FirstPerson);
        if (this.Camera != null)
        {
            this.Camera.SetRotation(GameContext.Session.Camera);
        }
    }

    /// <summary>
    /// Bring the player back to life at the spawn point the server sent (or the session chose).
    /// </summary>
    internal void Respawn()
    {
        this.ResetState();
        this.SetDeadState(false);
        this.IsEliminated = false;
        this.IsSpawned = true;
        this.Velocity = Vector3.Zero;
        this.RestoreWeapons();
        this.Animator.SetMotionState(Animation.Idle);
        if (this == GameContext.Session.GetLocalPlayer())
        {
            this.SendSpawned();
        }
    }

    /// <summary>
    /// Start the respawn countdown the HUD shows: the mode's respawn delay plus the player's own.
    /// </summary>
    internal void UpdateSpawn()
    {
        this.RespawnTime = GameState.Session.RespawnDelays[(byte)GameState.Session.Mode] + this.RespawnDelay;
    }

    internal void OnEliminated()
    {
        this.IsEliminated = true;
        this.Die();
    }

    /// <summary>
    /// The feet: Position is the eye, 1.5 above them (a spawn is set 1.5 above its block, the camera sits at Position,
    /// the host's player model stands 1.5 below it).
    /// </summary>
    internal Vector3 GetPosition()
    {
        return this.Position - new Vector3(0f, 1.5f, 0f);
    }

    internal void SetPosition(Vector3 position)
    {
        this.Position = position;
        this.StartPosition = position;
        this.EndPosition = position;
        this.Progress = 0f;
    }

    internal void SetVerticalSpeed(float speed)
    {
        this.Velocity.Y = speed;
    }

    /// <summary>
    /// The head above the feet (GetPosition), at the height of the head hit sphere of a standing or a
    /// crouching player (the host's hit sphere table).
    /// </summary>
    internal Vector3 GetHeadPosition()
    {
        return this.GetPosition() + new Vector3(0f, this.IsCrouching ? 1.566937f : 1.810218f, 0f);
    }

    /// <summary>
    /// Store the transform a PlayerState message carried; the model moves there over the next frames
    /// as a unit does (Start holds the target, End the position it comes from, Progress runs from 1 to 0).
    /// </summary>
    internal void SetRemoteTransform(Vector3 position, float yaw, float pitch)
    {
        this.Position = this.EndPosition = this.StartPosition;
        this.Yaw = this.EndYaw = MathHelper.WrapAngle(this.StartYaw);
        this.Scale = this.EndScale = this.StartScale;
        this.StartPosition = position;
        this.StartYaw = yaw;
        if (Math.Abs(this.Yaw - this.StartYaw) > Math.Abs(this.Yaw - (this.StartYaw + MathHelper.TwoPi)))
        {
            this.StartYaw += MathHelper.TwoPi;
        }
        else if (Math.Abs(this.Yaw - this.StartYaw) > Math.Abs(this.Yaw - (this.StartYaw - MathHelper.TwoPi)))
        {
            this.StartYaw -= MathHelper.TwoPi;
        }
        this.StartScale = pitch;
        this.StartAlpha = this.EndAlpha = this.Alpha;
        this.Progress = 1f;
    }

    protected internal override List<Vector3> GetPositions()
    {
        return new List<Vector3> { this.GetHeadPosition() };
    }

    protected internal override Matrix GetWorldMatrix()
    {
        return Matrix.CreateRotationY(this.Yaw) * Matrix.CreateTranslation(this.GetPosition());
    }

    internal void UpdateModel()
    {
        this.Animator.UpdateWorldMatrix();
    }

    internal void SetAnimationSound()
    {
        Animation animation = this.Animator.GetMotionState();
        if (animation == Animation.XYZ_Reload || animation == Animation.XYZ_CrouchReload)
        {
            this.Batcher.PlayReloadSound(this.Position);
        }
    }

    internal Color GetNameColor()
    {
        if (this.Team == Team.XYZ_Red)
        {
            return Color.Red;
        }
        if (this.Team == Team.XYZ_Blue)
        {
            return Color.DodgerBlue;
        }
        return Color.White;
    }

    internal Color GetRaceColor()
    {
        return RaceColors[(int)this.TeamIndex % RaceColors.Length];
    }

    internal bool IsTeamRace()
    {
        return this.TeamIndex != LoadoutData.None;
    }

    internal bool IsPassenger()
    {
        return this.Vehicle != null && this.Vehicle.IsPassenger(this);
    }

    internal Vehicle ControlledVehicle
    {
        get { return this.Vehicle != null && this.Vehicle.GetDriver() == this ? this.Vehicle : null; }
    }

    /// <summary>The player whose view a dead or spectating player follows (255: none).</summary>
    internal byte GetSpectatedId()
    {
        return this.spectatedId;
    }

    internal int GetFlagCaptures()
    {
        return this.flagCaptures;
    }

    internal void SetFlagCaptures(int value)
    {
        this.flagCaptures = value;
    }

    internal void DropObjective()
    {
        if (this.Objective != null)
        {
            this.Objective.DropFlag();
        }
    }

    internal void RefreshLoadout()
    {
        this.allowSprint = true;
        this.ResetWeapon();
    }

    /// <summary>
    /// Create the tools the player builds and places with: blocks, structures, units and the grenade-key ability.
    /// </summary>
    internal void CreateAbilities()
    {
        this.buildTool = new BlockBuildTool(this);
        this.structureTool = new WeaponSelector(this);
        this.RangedAbility = new VehicleSelector(this);
        this.GrenadeAbility = new PlacementRule(this);
        this.ability = this.buildTool;
    }

    internal GameScreen GetAbility()
    {
        return this.ability;
    }

    internal BlockBuildTool GetBuildTool()
    {
        return this.buildTool;
    }

    internal WeaponSelector GetBuildInventory()
    {
        return this.structureTool;
    }

    /// <summary>
    /// Hold a unit to place (or none) in the unit placement tool.
    /// </summary>
    internal void EquipItem(Unit unit, byte state)
    {
        this.RangedAbility.AssignVehicle(unit, state);
    }

    internal uint GetEquippedItemId()
    {
        WeaponInstance current = this.weapons.Current;
        return current.Data.IsNetworked ? current.Data.NetworkId : 0u;
    }

    internal void RefreshEquipment(bool keepPrimary)
    {
        this.EquipWeapons(keepPrimary);
        this.RefreshHeldItem();
    }

    internal void RefreshHeldItem()
    {
        WeaponInstance current = this.weapons.Current;
        if (current.Data.IsNetworked)
        {
            this.Animator.SetModelId(current.Data.NetworkId);
        }
        else
        {
            this.Animator.SetWeaponType(current.Data.Kind);
        }
    }

    internal void RefreshHud()
    {
        Array.Clear(this.HitCooldowns, 0, this.HitCooldowns.Length);
        this.AimTimer = 0f;
        this.notice = PlayerNotice.None;
        this.NoticeTime = 0f;
    }

    internal void ResetLoadout()
    {
        this.RestoreWeapons();
    }

    /// <summary>
    /// Put the homing missile away and take the weapon held before it.
    /// </summary>
    internal void PutAwayHomingMissile()
    {
        if (this.weapons.Current.Data.Kind == WeaponKind.HomingMissile)
        {
            this.ResetWeapon();
        }
    }

    /// <summary>Glued by a glue grenade: the player cannot jump.</summary>
    internal void SetGlued(bool glued)
    {
        this.IsHeavy = glued;
    }

    /// <summary>Hit by a gunk grenade: the local view blurs.</summary>
    internal void SetGunked(bool gunked)
    {
        GameContext.Session.EnableBlur = gunked;
    }

    /// <summary>Build time factor of structures: the bonus item shortens it by its ratio.</summary>
    internal float GetBuildTimeFactor()
    {
        return 1f - this.BonusRatio;
    }

    /// <summary>
    /// Clear the per-round counters and the race progress.
    /// </summary>
    internal void ResetRoundCounters()
    {
        this.Kills = 0;
        this.Deaths = 0;
        this.Assists = 0;
        this.Score = 0;
        this.LapTimes.Clear();
        this.NextCheckpoint = 0;
        this.CheckpointIndex = 0;
    }
}

/// <summary>
/// What the player's keys do (PlayerCharacter.GetMode / SetMode): Default (0), Melee (melee weapon held),
/// Editor (the editor's free-build mode), BunkerBuster (the grenade key calls in a bunker-buster strike).
/// </summary>
internal enum PlayerMode : byte
{
    Default,
    Melee,
    Editor,
    BunkerBuster,
}
