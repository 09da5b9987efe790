using System;
using System.Collections.Generic;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using WeldaVo.Guncraft.model;

/// <summary>
/// The per-frame update of the player, its messages to the server and its score.
/// </summary>
internal sealed partial class PlayerCharacter
{
    /// <summary>Skin textures, one per skin (AcquisitionMethod).</summary>
    internal static readonly Texture2D[] BlockTextures = new Texture2D[(int)AcquisitionMethod.Max];

    /// <summary>Flat texture drawn over a model that flashes.</summary>
    internal static Texture2D HudTexture;

    /// <summary>The melee tools (GameState2.IsMeleeTool) in the order the tool choice cycles through them.</summary>
    internal static readonly WeaponKind[] PresetWeapons = new WeaponKind[] { WeaponKind.PickAxe, WeaponKind.Drill, WeaponKind.Sword, WeaponKind.Hammer, WeaponKind.BeamSaber, WeaponKind.Hatchet };

    /// <summary>Hit spheres of a standing player (head, body, legs), as the host's players use them.</summary>
    private static Hitbox[] DefaultHitboxes = new Hitbox[0];

    /// <summary>Race team colours, in the order of the race team numbers (none, red, blue, green, yellow, orange, purple, cyan, pink, spectator).</summary>
    private static readonly Color[] RaceColors = new Color[] { Color.White, Color.Red, Color.Blue, Color.Green, Color.Yellow, Color.Orange, Color.Purple, new Color(0, 255, 255), new Color(255, 192, 203), Color.Gray };

    /// <summary>The effect spawned where the player takes damage from lava.</summary>
    internal static EffectConfigBase PlayerMarker
    {
        get { return GameContext.Session.Lobby; }
    }

    internal AimControllerBase Camera;
    internal Occupant Equipment;
    internal readonly PlayerCharacter[] Participants = new PlayerCharacter[2];
    internal int IndexOnStage;

    private float nextSendTime;
    private ushort lastPackedX;
    private ushort lastPackedY;
    private ushort lastPackedZ;
    private byte lastYaw;
    private byte lastPitch;
    private Animation lastAnimation;
    private byte lastDirection;
    private uint lastWeapon = uint.MaxValue;
    private int lastFlags = -1;

    /// <summary>
    /// Build the static tables: the hit spheres and their damage multipliers (head 2, body 1, legs 0.5).
    /// </summary>
    internal static void InitDamageTables()
    {
        DefaultHitboxes = new Hitbox[]
        {
            new Hitbox(HitboxKind.Head, new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new Hitbox(HitboxKind.Body, new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new Hitbox(HitboxKind.Legs, new BoundingSphere(new Vector3(4.337714e-16f, 0.421263f, -2.798197e-08f), 0.46807f), 0.5f),
        };
    }

    /// <summary>
    /// Create the graphics the players share once the device exists.
    /// </summary>
    internal static void CreateSharedGraphics(SpriteBatch spriteBatch)
    {
        HudTexture = new Texture2D(spriteBatch.GraphicsDevice, 1, 1);
        HudTexture.SetData(new Color[] { Color.White });
    }

    internal static Vector4 GetSkinShade(AcquisitionMethod skin)
    {
        return Vector4.One;
    }

    /// <summary>
    /// Crack the HUD glass from cell (x, y): <paramref name="length"/> times the tier's value range of
    /// lines run out one cell per step in random directions; a line goes on with probability
    /// <paramref name="spread"/> per step and bends with probability <paramref name="bend"/>. Each cell
    /// crossed gets a value in [<paramref name="minValue"/>, <paramref name="maxValue"/>) unless it
    /// already holds a higher tier's value.
    /// </summary>
    internal static void ApplyCracks(int[,] grid, int x, int y, float length, float spread, float bend, int minValue, int maxValue)
    {
        int lines = (int)(length * (maxValue - minValue));
        for (int i = 0; i < lines; i++)
        {
            int cx = x;
            int cy = y;
            int dx = 0;
            int dy = 0;
            while (cx >= 0 && cy >= 0 && cx < grid.GetLength(0) && cy < grid.GetLength(1))
            {
                if (grid[cx, cy] < minValue)
                {
                    grid[cx, cy] = RandomSource.Next(minValue, maxValue);
                }
                if (RandomSource.NextDouble() >= spread)
                {
                    break;
                }
                while ((dx == 0 && dy == 0) || RandomSource.NextDouble() < bend)
                {
                    dx = RandomSource.Next(-1, 2);
                    dy = RandomSource.Next(-1, 2);
                    if (dx != 0 || dy != 0)
                    {
                        break;
                    }
                }
                cx += dx;
                cy += dy;
            }
        }
    }

    internal static void ClearCracks(int[,] grid)
    {
        Array.Clear(grid, 0, grid.Length);
    }

    /// <summary>
    /// The per-frame update of a player in play. The local player runs its movement behaviour (without input while dead: the
    /// behaviour's ground contact clears the dead state on input, which holds until the Respawn), its
    /// weapons (out of free build binding 13 fires the held one from the camera, binding 14 held aims, binding 23 switches between the primary and secondary weapon and binding 16 takes the melee weapon;
    /// binding 17 or 18 held runs the clock of the lethal or tactical grenade slot, LethalGrenadeHeld or TacticalGrenadeHeld, and its release throws that slot's grenade with the time held, which TryFire takes off the fuse), in the editor (free build) its build tool (binding 0 places), the scoreboard while binding 48 is held, and its death check, and sends its state; a remote player moves towards the state last received.
    /// </summary>
    internal void UpdateMovement(GameTime gameTime)
    {
        if (this != GameContext.Session.GetLocalPlayer())
        {
            this.Interpolate((float)gameTime.ElapsedGameTime.TotalSeconds);
            this.UpdateSpatialIndex(gameTime);
            return;
        }

        bool inputActive = this.InputEnabled && !this.IsChatOpen && !this.IsCursorOpen && GameContext.GetGame().IsActive && !this.IsDeadState;
        if (this.Camera != null && this.cameraAttached)
        {
            this.Camera.UpdateRotation(gameTime, inputActive);
        }
        if (this.GetBehaviour() != null && this.Vehicle == null)
        {
            this.GetBehaviour().Update(gameTime, inputActive);
        }
        if (!this.allowSprint)
        {
            this.IsSprinting = false;
        }
        this.weapons.UpdateWeaponState(gameTime);
        this.weapons.Current.Update(gameTime);
        this.GrenadeSlots[0].Update(gameTime);
        this.GrenadeSlots[1].Update(gameTime);
        if (this.Reloading && this.weapons.Current.ReloadTime >= this.weapons.Current.Data.SpawnInfo.Offset)
        {
            this.Reloading = false;
            this.Animator.SetMotionState(Animation.Idle);
        }
        this.UpdateTargetBlock(false);
        if (inputActive && GameState.IsPaused)
        {
            GameScreen.UpdateSelection(gameTime);
            this.ability.HandleButtons(gameTime);
            if (InputBindings.IsBinding0Down())
            {
                this.ability.IsActive();
            }
        }
        else if (inputActive && this.Vehicle == null && InputBindings.IsBinding13Active(this.weapons.Current.Data.Model.AutoFire))
        {
            this.weapons.TryFire(this.weapons.Current, GameContext.Session.Camera.GetPosition(), GameContext.Session.Camera.GetForward(), 0f, gameTime, this.GetPositions());
        }
        else if (inputActive && this.Vehicle == null && InputBindings.IsBinding15Released())
        {
            this.weapons.Reload();
            if (this.Reloading)
            {
                this.weapons.Current.ReloadTime = 0f;
                this.Animator.SetMotionState(this.IsCrouching ? Animation.XYZ_CrouchReload : Animation.XYZ_Reload);
            }
        }
        else if (inputActive && this.Vehicle == null && InputBindings.IsBinding23Down())
        {
            this.IsPrimarySelected = !this.IsPrimarySelected;
            this.HasSwitchedWeapon = !this.IsPrimarySelected;
            this.weapons.EquipSlot(this.IsPrimarySelected ? this.PrimaryWeapon : this.SecondaryWeapon);
            this.ResetWeapon();
        }
        else if (inputActive && this.Vehicle == null && InputBindings.IsBinding16Down())
        {
            this.SwitchToKnife(true);
        }
        else if (inputActive && (InputBindings.IsBinding17Released() || InputBindings.IsBinding18Released()))
        {
            bool lethal = InputBindings.IsBinding17Released();
            this.weapons.TryFire(this.GrenadeSlots[lethal ? this.LethalGrenadeSlot : (this.LethalGrenadeSlot + 1) % 2], GameContext.Session.Camera.GetPosition(), GameContext.Session.Camera.GetForward(), lethal ? this.LethalGrenadeHeld : this.TacticalGrenadeHeld, gameTime, this.GetPositions());
        }
        float held = (float)gameTime.ElapsedGameTime.TotalSeconds;
        this.LethalGrenadeHeld = InputBindings.IsBinding17Pressed() ? this.LethalGrenadeHeld + held : 0f;
        this.TacticalGrenadeHeld = InputBindings.IsBinding18Pressed() ? this.TacticalGrenadeHeld + held : 0f;
        this.IsScoreboardRequested = InputBindings.IsBinding48Pressed();
        if (inputActive && this.Vehicle == null && InputBindings.IsBinding14Active(false) && this.weapons.Current.Data.Rules.SupportsAim && this.GetMode() == PlayerMode.Default)
        {
            this.weapons.EnterZoom();
        }
        else if (InputBindings.IsBinding14Released() && this.weapons.IsZoomed)
        {
            this.weapons.ExitZoom();
        }
        if (this.RemainingLife <= 0 && !this.IsDeadState && !this.IsSpectating())
        {
            this.Die();
        }
        float now = (float)gameTime.TotalGameTime.TotalSeconds;
        if (this.nextSendTime <= now)
        {
            this.SendState();
            this.nextSendTime = now + 0.1f;
        }
        this.SendFlags();
        this.weapons.SendQueuedShots();
        this.UpdateSpatialIndex(gameTime);
    }

    /// <summary>
    /// Count the timers of the player down; called by the weapon controller every frame.
    /// </summary>
    internal void UpdateTimers(GameTime gameTime)
    {
        float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
        this.StunTime = Math.Max(0f, this.StunTime - elapsed);
        this.NoticeTime = Math.Max(0f, this.NoticeTime - elapsed);
        this.PresetTimer = Math.Max(0f, this.PresetTimer - elapsed);
        this.RespawnTime = Math.Max(0f, this.RespawnTime - elapsed);
        this.IdleTime += elapsed;
        this.AimTimer = this.IsDizzy() ? this.AimTimer + elapsed : 0f;
        for (int i = 0; i < this.HitCooldowns.Length; i++)
        {
            this.HitCooldowns[i] = Math.Max(0f, this.HitCooldowns[i] - elapsed);
        }
        if (this.NoticeTime <= 0f)
        {
            this.notice = PlayerNotice.None;
        }
    }

    /// <summary>
    /// The local player died: drop what it carries, play the death and tell the server who killed it
    /// (Kill) or how it died (Death).
    /// </summary>
    internal void Die()
    {
        this.SetDeadState(true);
        this.RemainingLife = 0;
        this.DropObjective();
        this.SetGrappling(false);
        this.Batcher.PlayDeathSound();
        this.UpdateSpawn();

        WeaponSpec? lastHit = this.Particles.Count > 0 ? this.Particles[this.Particles.Count - 1] : (WeaponSpec?)null;
        PlayerCharacter killer = lastHit.HasValue ? lastHit.Value.Source : null;
        if (lastHit.HasValue && lastHit.Value.Category == HitboxKind.Head)
        {
            this.Animator.SetMotionState(Animation.DeathHeadShot);
        }
        else
        {
            this.Animator.SetMotionState(Animation.Death01);
        }
        if (this != GameContext.Session.GetLocalPlayer())
        {
            return;
        }
        if (killer != null && killer != this)
        {
            this.spectatedId = killer.PlayerId;
            this.SendKill(killer, lastHit.Value);
        }
        else
        {
            this.SendDeath(killer == this ? DeathCause.Suicide : (this.IsBurning ? DeathCause.Lava : DeathCause.Died));
        }
    }

    /// <summary>
    /// Kill 10: killer, assister (another player who hit this one, or 255), shot kind, weapon.
    /// </summary>
    private void SendKill(PlayerCharacter killer, WeaponSpec hit)
    {
        byte assistId = 255;
        for (int i = this.Particles.Count - 1; i >= 0; i--)
        {
            PlayerCharacter source = this.Particles[i].Source;
            if (source != null && source != killer && source != this)
            {
                assistId = source.PlayerId;
                break;
            }
        }
        ShotKind shot = hit.Category == HitboxKind.Head ? ShotKind.FatalHeadShot : (hit.Category == HitboxKind.Body ? ShotKind.FatalBodyShot : ShotKind.Normal);
        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        message.Write((byte)MessageType.Kill);
        message.Write(GameContext.Session.GetLocalTeamId());
        message.Write(killer.PlayerId);
        message.Write(assistId);
        message.Write((byte)shot);
        WriteWeapon(message, hit);
        GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 2);
    }

    /// <summary>
    /// Death 3: cause, and for a kill the killer and the weapon.
    /// </summary>
    private void SendDeath(DeathCause cause)
    {
        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        message.Write((byte)MessageType.Death);
        message.Write(GameContext.Session.GetLocalTeamId());
        message.Write((byte)cause);
        GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 2);
    }

    private static void WriteWeapon(NetOutgoingMessage message, WeaponSpec hit)
    {
        message.Write(hit.IsSeeded);
        if (hit.IsSeeded)
        {
            message.Write(hit.Seed);
        }
        else
        {
            message.Write((byte)hit.Kind);
        }
    }

    /// <summary>
    /// PlayerState 39: the position relative to the world centre as three half floats, yaw and pitch
    /// as bytes, animation and direction, and the weapon held; sent when any of them changed.
    /// </summary>
    private void SendState()
    {
        ushort packedX = new HalfSingle(this.Position.X - WorldManager.WorldCenter.X).PackedValue;
        ushort packedY = new HalfSingle(this.Position.Y - WorldManager.WorldCenter.Y).PackedValue;
        ushort packedZ = new HalfSingle(this.Position.Z - WorldManager.WorldCenter.Z).PackedValue;
        byte yaw = GameState2.AngleToByte(this.Yaw);
        byte pitch = GameState2.AngleToByte(this.Scale);
        Animation animation = this.Animator.GetMotionState();
        byte direction = (byte)this.Animator.GetDirection();
        WeaponInstance current = this.weapons.Current;
        bool custom = current.Data.IsNetworked;
        uint weapon = custom ? current.Data.NetworkId : (uint)current.Data.Kind;
        if (packedX == this.lastPackedX && packedY == this.lastPackedY && packedZ == this.lastPackedZ && yaw == this.lastYaw
            && pitch == this.lastPitch && animation == this.lastAnimation && direction == this.lastDirection && weapon == this.lastWeapon)
        {
            return;
        }
        this.lastPackedX = packedX;
        this.lastPackedY = packedY;
        this.lastPackedZ = packedZ;
        this.lastYaw = yaw;
        this.lastPitch = pitch;
        this.lastAnimation = animation;
        this.lastDirection = direction;
        this.lastWeapon = weapon;

        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        message.Write((byte)MessageType.PlayerState);
        message.Write(GameContext.Session.GetLocalTeamId());
        message.Write(packedX);
        message.Write(packedY);
        message.Write(packedZ);
        message.Write(yaw);
        message.Write(pitch);
        message.Write((byte)animation);
        message.Write(direction);
        message.Write(custom);
        if (custom)
        {
            message.Write(weapon);
        }
        else
        {
            message.Write((byte)weapon);
        }
        GameContext.Session.SendMessage(message, NetDeliveryMethod.UnreliableSequenced, 1);
    }

    /// <summary>
    /// Flags 25: seven flags in the order the clients read them back (dead, crouching, spectating,
    /// zoomed, disarmed, invisible, muted); sent when one changed.
    /// </summary>
    private void SendFlags()
    {
        bool[] flags = new bool[] { this.IsDeadState, this.IsCrouching, this.isSpectating, this.IsScoped(), this.IsDisarmed, this.IsInvisible, this.IsMuted };
        int bits = 0;
        for (int i = 0; i < flags.Length; i++)
        {
            bits |= flags[i] ? 1 << i : 0;
        }
        if (bits == this.lastFlags)
        {
            return;
        }
        this.lastFlags = bits;
        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        message.Write((byte)MessageType.Flags);
        message.Write(GameContext.Session.GetLocalTeamId());
        for (int i = 0; i < flags.Length; i++)
        {
            message.Write(flags[i]);
        }
        GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 2);
    }

    /// <summary>
    /// Names 12: the player's name.
    /// </summary>
    private void SendName()
    {
        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        message.Write((byte)MessageType.Names);
        message.Write(GameContext.Session.GetLocalTeamId());
        message.Write(this.Profile.Name);
        GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 3);
    }

    /// <summary>
    /// PlayerSpawned 61: the local player is back in play (the server then seats racers in their vehicles).
    /// </summary>
    private void SendSpawned()
    {
        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        message.Write((byte)MessageType.PlayerSpawned);
        message.Write(GameContext.Session.GetLocalTeamId());
        GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 3);
    }

    /// <summary>
    /// Enter 31: ask the server to put the local player into an item (vehicle, turret or flag).
    /// </summary>
    internal void RequestVehicleEntry(short objectId, bool changeController)
    {
        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        message.Write((byte)MessageType.Enter);
        message.Write(GameContext.Session.GetLocalTeamId());
        message.Write(objectId);
        message.Write(changeController);
        GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 4);
    }

    /// <summary>
    /// Exit 32: tell the server that the player leaves an item (vehicle, turret or flag).
    /// </summary>
    internal static void NotifyVehicleExit(short objectId, byte playerId)
    {
        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        message.Write((byte)MessageType.Exit);
        message.Write(playerId);
        message.Write(objectId);
        GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 4);
    }

    internal void ExitVehicle()
    {
        if (this.Vehicle != null)
        {
            NotifyVehicleExit(this.Vehicle.ObjectId, this.PlayerId);
        }
    }

    /// <summary>
    /// Score 24 (Onslaught): add score and resources for a kill and tell the server.
    /// </summary>
    internal void AddScore(int score, byte resources)
    {
        this.Score += score;
        this.Resources += resources;
        this.Statistics.Score += score;
        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        message.Write((byte)MessageType.Score);
        message.Write(GameContext.Session.GetLocalTeamId());
        message.Write((byte)GameState.Session.Mode);
        message.Write(score);
        message.Write(resources);
        GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 2);
    }

    internal void AddScore(uint points, bool countInStatistics)
    {
        if (countInStatistics)
        {
            this.Statistics.Score += (int)points;
        }
    }

    /// <summary>
    /// Resources 44: change the resources of the player's team by <paramref name="delta"/>.
    /// </summary>
    internal void SendResourceChange(int delta)
    {
        NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
        message.Write((byte)MessageType.Resources);
        message.Write(GameContext.Session.GetLocalTeamId());
        message.Write(delta);
        GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 2);
    }

    internal void SetResources(uint value, bool send)
    {
        int delta = (int)value - (int)this.Resources;
        this.Resources = value;
        if (send)
        {
            this.SendResourceChange(delta);
        }
    }

    /// <summary>
    /// Pay <paramref name="cost"/> resources for an item; in Siege the team's resources pay.
    /// </summary>
    internal void ConsumeStock(uint cost)
    {
        this.Resources = cost > this.Resources ? 0u : this.Resources - cost;
        if (GameState.Session.Mode == GameMode.SiegeMode)
        {
            this.SendResourceChange(-(int)cost);
        }
    }

    /// <summary>Blocks cost nothing in the editor (free-build) mode.</summary>
    internal bool InfiniteBlocks
    {
        get { return GameState.IsPaused; }
    }

    internal int CheapBlocksPlaced;

    internal bool HasBlocks(uint count)
    {
        return this.Resources >= count;
    }

    internal void AddBlockScore(int count)
    {
        this.Statistics.SiegeBlocksBuilt += count;
    }

    internal void RestoreStock(uint amount, bool send)
    {
        this.SetResources(this.Resources + amount, send);
    }

    /// <summary>
    /// Read this player's entry of a Score message: deaths, kills, assists and, in the modes that
    /// count points, the score.
    /// </summary>
    internal void ReadScore(NetIncomingMessage message, GameMode mode)
    {
        this.Deaths = message.ReadInt16();
        this.Kills = message.ReadInt16();
        this.Assists = message.ReadInt16();
        if (mode == GameMode.Onslaught || mode == GameMode.Spleef || mode == GameMode.MeteorSurvival)
        {
            this.Score = message.ReadInt32();
        }
    }

    internal int GetScore()
    {
        return this.Score;
    }

    internal int GetKills()
    {
        return this.Kills;
    }

    internal int GetDeaths()
    {
        return this.Deaths;
    }

    internal int GetRounds()
    {
        return this.Score;
    }

    internal int GetLives()
    {
        return this.Lives;
    }

    internal GuncraftDataService.GameStatistics GetStatistics()
    {
        return this.Statistics.CreateSnapshot();
    }

    internal void OnBlockDestroyed(GridPoint position)
    {
        this.Statistics.BlocksDestroyed++;
    }

    internal void OnTeamBlockPlaced(GridPoint position)
    {
        this.Statistics.BlocksBuilt++;
        if (GameState.Session.Mode == GameMode.SiegeMode)
        {
            this.Statistics.SiegeBlocksBuilt++;
        }
    }

    internal void ShowHeadshotMarker(Vector3 direction)
    {
        this.Animator.SetMotionState(Animation.DeathHeadShot);
    }

    internal void ShowBodyshotMarker(Vector3 direction)
    {
        this.Animator.SetMotionState(Animation.DeathBodyShot);
    }

    internal void ShowHitFeedback(Vector3 position)
    {
        this.HasHitTarget = true;
        this.HitMarkerPending = true;
    }

    /// <summary>
    /// Note a hit the player took from <paramref name="attacker"/>: the local player's hit indicator
    /// (one of the eight border tiles, clockwise from the front) lights up.
    /// </summary>
    internal void NoteHitTaken(PlayerCharacter attacker, PlayerCharacter victim)
    {
        victim.IdleTime = 0f;
        victim.HealthChanged = true;
        if (victim == GameContext.Session.GetLocalPlayer())
        {
            Vector3 direction = attacker.Position - victim.Position;
            int index = ((int)Math.Round(MathHelper.WrapAngle((float)Math.Atan2(direction.X, direction.Z) - victim.Yaw) / MathHelper.PiOver4) + 8) % 8;
            victim.HitCooldowns[index] = 1f;
        }
    }

    internal void SetFiring(bool value)
    {
        this.IsFiring = value;
    }

    /// <summary>
    /// Find the first block the camera looks at within reach (TargetBlock) and the cell before it, where
    /// a new block goes (SecondaryTarget). Without <paramref name="force"/> nothing is done while the view
    /// ray is unchanged; the callers force it after the world changed.
    /// </summary>
    internal void UpdateTargetBlock(bool force)
    {
        CameraRig2 camera = GameContext.Session.Camera;
        Vector3 start = camera.GetPosition();
        Vector3 end = start + camera.GetForward() * this.ReachDistance;
        if (!force && start == this.lastRayStart && end == this.lastRayEnd)
        {
            return;
        }
        this.lastRayStart = start;
        this.lastRayEnd = end;
        TargetPair? previous = null;
        this.TargetBlock = null;
        this.SecondaryTarget = null;
        foreach (TargetPair cell in WorldManager.EnumerateRayCells(start, end))
        {
            if (cell.Target.Type != BlockType.XYZ_None)
            {
                this.TargetBlock = cell;
                this.SecondaryTarget = previous;
                return;
            }
            previous = cell;
        }
    }

    /// <summary>
    /// The unit the camera looks at within reach, or null (the editor removes it with a key).
    /// </summary>
    internal Unit GetUnitInReach()
    {
        CameraRig2 camera = GameContext.Session.Camera;
        Ray ray = new Ray(camera.GetPosition(), camera.GetForward());
        Unit nearest = null;
        float nearestDistance = this.ReachDistance;
        foreach (Unit unit in GameContext.Session.Camera2.Values)
        {
            float? distance = unit.Bounds.Transform(unit.GetWorldMatrix()).Intersects(ray);
            if (distance.HasValue && distance.Value < nearestDistance)
            {
                nearestDistance = distance.Value;
                nearest = unit;
            }
        }
        return nearest;
    }

    private Vector3 lastRayStart;
    private Vector3 lastRayEnd;
}
