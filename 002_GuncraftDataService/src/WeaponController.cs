/// <summary>
/// Runs a player's weapon handling: firing, reloading, zoom, hit-marker and tracer timing,
/// crosshair and scope drawing, and batching shot messages for the network. The owning
/// PlayerCharacter supplies the weapon slots, vehicle, resources and statistics, and this
/// controller keeps Current pointing at the selected WeaponInstance. TryFire checks cooldown and
/// ammo, works out the shot origin and direction, and calls FireShots to spawn projectiles and
/// muzzle effects. Each spawned projectile is also passed to QueueShot, and SendQueuedShots later
/// packs the queue into messages. Current.Ammo is used throughout as the spread width:
/// RandomSpread, the crosshair lines and the zoomed icon size all read it, and firing, EnterZoom
/// and ExitZoom change it. The four effect fields are static, so every controller shares them and
/// registers them with the effect layer.
/// </summary>
internal sealed class WeaponController {
    private static EffectDefinition thirdPersonFlash;
    private static RayProbe thirdPersonSparks;
    private static EffectDefinition firstPersonFlash;
    private static RayProbe firstPersonSparks;
    /// <summary>
    /// Selected weapon; the constructor sets it before InitializeSlots, because InitializeSlots
    /// ends with ExitZoom, which reads it.
    /// </summary>
    internal WeaponInstance Current;
    internal bool IsZoomed;
    /// <summary>
    /// Last C4 projectile spawned by FireShots; TryFire detonates it on the next C4 use and clears
    /// it.
    /// </summary>
    internal Projectile PlantedExplosive;
    private readonly PlayerCharacter owner;
    /// <summary>
    /// Resource cost of a full magazine in Reload; a partial refill costs the same fraction of it.
    /// </summary>
    internal int RepairRate = 10;
    private static EffectLayer effectLayer;
    private static readonly System.Random random = new System.Random();
    /// <summary>
    /// Indexed by (byte)WeaponKind; LoadIcons fills nine slots, and DrawWeaponIcon skips any slot
    /// left null.
    /// </summary>
    private static readonly Microsoft.Xna.Framework.Graphics.Texture2D[] weaponIcons = new Microsoft.Xna.Framework.Graphics.Texture2D[55];
    /// <summary>
    /// Milliseconds since the hit-marker alpha last dropped; UpdateWeaponState sets it back to zero
    /// after each 125 ms step.
    /// </summary>
    private double hitMarkerTimer;
    private bool hitMarkerActive;
    private float hitMarkerAlpha;
    /// <summary>
    /// Counts shots since the tracer condition in FireShots last held; at 10 or more, the next
    /// qualifying shot resets it.
    /// </summary>
    private int shotsSinceTracer;
    private readonly System.Collections.Generic.List<Tracer> tracers = new System.Collections.Generic.List<Tracer>();
    /// <summary>
    /// Shots fired since the last SendQueuedShots or ClearQueuedShots.
    /// </summary>
    private readonly System.Collections.Generic.List<QueuedShot> queuedShots = new System.Collections.Generic.List<QueuedShot>();
    internal WeaponController(PlayerCharacter owner) {
        this.owner = owner;
        this.Current = owner.PrimaryWeapon;
        this.owner.ejk = true;
        // Must follow the Current assignment, since it ends by calling ExitZoom on Current.
        this.InitializeSlots();
        effectLayer = GameContext.Session.GetBootstrapper();
        // The effects are static, so they are created only by the first controller constructed.
        if (thirdPersonFlash == null) {
            thirdPersonFlash = new EffectDefinition();
            thirdPersonFlash.CreateDefaultDisplay();
            thirdPersonSparks = new RayProbe();
            thirdPersonSparks.CreateDefaultDisplay();
            firstPersonFlash = new EffectDefinition();
            firstPersonFlash.CreateDefaultDisplay();
            firstPersonSparks = new RayProbe();
            firstPersonSparks.CreateDefaultDisplay();
        }
        // Contains on the third-person flash is checked for all four, so the effects are
        // registered once per layer and not once per player. Third-person effects go to the
        // foreground list and first-person effects to the background list.
        if (!effectLayer.GetForegroundSprites().Contains(thirdPersonFlash)) {
            effectLayer.GetForegroundSprites().Add(thirdPersonFlash);
            effectLayer.GetForegroundSprites().Add(thirdPersonSparks);
            effectLayer.GetBackgroundSprites().Add(firstPersonFlash);
            effectLayer.GetBackgroundSprites().Add(firstPersonSparks);
        }
    }
    /// <summary>
    /// Sets the given effect on every part of every mesh in the model, replacing whatever effect
    /// each part had.
    /// </summary>
    internal static void SetModelEffect(Microsoft.Xna.Framework.Graphics.Model model, Microsoft.Xna.Framework.Graphics.Effect effect) {
        foreach (Microsoft.Xna.Framework.Graphics.ModelMesh mesh in model.Meshes) {
            foreach (Microsoft.Xna.Framework.Graphics.ModelMeshPart part in mesh.MeshParts) {
                part.Effect = effect;
            }
        }
    }
    /// <summary>
    /// Only the nine indexed slots get a texture; other weapon kinds keep a null icon.
    /// </summary>
    internal void LoadIcons() {
        weaponIcons[1] = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.Texture2D>(ResourceStrings.ResolveString(474041302));
        weaponIcons[4] = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.Texture2D>(ResourceStrings.ResolveString(474041323));
        weaponIcons[2] = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.Texture2D>(ResourceStrings.ResolveString(474041225));
        weaponIcons[6] = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.Texture2D>(ResourceStrings.ResolveString(474041258));
        weaponIcons[5] = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.Texture2D>(ResourceStrings.ResolveString(474041160));
        weaponIcons[7] = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.Texture2D>(ResourceStrings.ResolveString(474041194));
        weaponIcons[43] = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.Texture2D>(ResourceStrings.ResolveString(474041099));
        weaponIcons[44] = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.Texture2D>(ResourceStrings.ResolveString(474041140));
        weaponIcons[42] = GameContext.GetContent().Load<Microsoft.Xna.Framework.Graphics.Texture2D>(ResourceStrings.ResolveString(474041046));
    }
    /// <summary>
    /// Call once per frame; it drives the hit-marker fade read by DrawScopeOverlay and moves and
    /// draws tracers.
    /// </summary>
    internal void UpdateWeaponState(Microsoft.Xna.Framework.GameTime gameTime) {
        this.owner.UpdateTimers(gameTime);
        // A pending hit from the owner restarts the marker at full opacity and consumes the flag.
        if (this.owner.HitMarkerPending) {
            this.hitMarkerActive = true;
            this.hitMarkerAlpha = 1f;
            this.owner.HitMarkerPending = false;
        }
        if (this.hitMarkerActive && this.hitMarkerAlpha > 0f) {
            hitMarkerTimer += gameTime.ElapsedGameTime.TotalMilliseconds;
            // Alpha falls by 0.1 every 125 ms, so a fresh marker fades from 1 to 0 in ten steps,
            // about 1.25 seconds.
            if (this.hitMarkerTimer >= 125d) {
                hitMarkerAlpha -= 0.1f;
                // Subtracting the timer from itself sets it back to zero, so any time past 125 ms
                // is dropped.
                this.hitMarkerTimer -= this.hitMarkerTimer;
            }
        }
        else {
            this.hitMarkerActive = false;
        }
        // The index advances only when the tracer is kept, so RemoveAt does not skip the element
        // that moves into slot i.
        for (int i = 0; i < this.tracers.Count; ) {
            this.tracers[i].TimeToLive -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (this.tracers[i].TimeToLive <= 0f) {
                this.tracers.RemoveAt(i);
            }
            else {
                this.tracers[i].Position += this.tracers[i].Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
                // Draws each tracer as a sphere stretched 0.5 along its velocity and 0.01 across,
                // in translucent orange.
                ProjectileManager.QueueSphereWithMatrix(new Microsoft.Xna.Framework.Color(255, 165, 0, 64), Microsoft.Xna.Framework.Matrix.CreateScale(new Microsoft.Xna.Framework.Vector3(0.01f, 0.01f, 0.5f)) * Microsoft.Xna.Framework.Matrix.CreateWorld(this.tracers[i].Position, this.tracers[i].Velocity, Microsoft.Xna.Framework.Vector3.Up));
                i++;
            }
        }
    }
    internal void EnterZoom() {
        // IsZoomed follows SupportsAim, but the Ammo remap below runs either way.
        this.IsZoomed = this.Current.Data.Rules.SupportsAim;
        // Maps Ammo from the hip range DefaultValue..Maximum onto AimedMinimum..AimedMaximum, with
        // AimedMaximum/2 as a floor. With DefaultValue 20, Maximum 60, AimedMinimum 2 and
        // AimedMaximum 10, an Ammo of 40 gives 0.5*8+2 = 6, then max(5, 6) = 6.
        this.Current.Ammo = System.Math.Max(this.Current.Data.Rules.AimedMaximum / 2, (int)((float)(this.Current.Ammo - this.Current.Data.Rules.DefaultValue) / (float)(this.Current.Data.Rules.Maximum - this.Current.Data.Rules.DefaultValue) * (this.Current.Data.Rules.AimedMaximum - this.Current.Data.Rules.AimedMinimum) + this.Current.Data.Rules.AimedMinimum));
    }
    internal void ExitZoom() {
        this.IsZoomed = false;
        // Maps Ammo from the aimed range back onto the hip range, floored at DefaultValue. With
        // the figures above, 6 gives (6-5)/5*40+20 = 28, and max(20, 28) = 28. AimedMaximum/2 uses
        // integer division.
        this.Current.Ammo = System.Math.Max(this.Current.Data.Rules.DefaultValue, (int)((float)(this.Current.Ammo - this.Current.Data.Rules.AimedMaximum / 2) / (float)(this.Current.Data.Rules.AimedMaximum / 2) * (this.Current.Data.Rules.Maximum - this.Current.Data.Rules.DefaultValue) + this.Current.Data.Rules.DefaultValue));
    }
    /// <summary>
    /// Random.Next excludes its upper bound, so an Ammo of 9 gives half 4 and a result in -4..3. An
    /// Ammo of 0 or 1 gives 0, and a negative Ammo makes Next throw because its minimum would
    /// exceed its maximum.
    /// </summary>
    internal float RandomSpread() {
        int halfSpread = this.Current.Ammo / 2;
        return random.Next(-halfSpread, halfSpread);
    }
    /// <summary>
    /// A player driving a vehicle checks the vehicle seat's magazine; every other case checks the
    /// current weapon.
    /// </summary>
    internal bool HasNoAmmo() {
        if (this.owner.Vehicle != null && this.owner.Vehicle.GetDriver() == this.owner) {
            return this.owner.Vehicle.GetSeat().Rows == 0;
        } 
        else {
            return this.Current.Rows == 0;
        }
    }
    internal void Reload() {
        // The same driver test as HasNoAmmo chooses between the vehicle seat and the current
        // weapon.
        WeaponInstance weapon = this.owner.Vehicle == null || this.owner.Vehicle.GetDriver() != this.owner ? this.Current : this.owner.Vehicle.GetSeat();
        ModifierSet modifiers = this.owner.FireRate;
        // Rows is the loaded count, Model.RowCount the magazine size and Capacity the reserve. A
        // not-full magazine reloads if reserve remains or an infinite-ammo modifier matches the
        // weapon.
        if (weapon.Rows != weapon.Data.Model.RowCount && (weapon.Capacity > 0 || (modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.InfinitePrimary) && weapon.Data.Icon == Faction.Primary || (modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.InfiniteSecondary) && weapon.Data.Icon == Faction.Secondary || (modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.InfiniteSpecial) && !weapon.Data.Stats.IsPiercing || modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.InfiniteExplosives) && weapon.Data.Kind == WeaponKind.None))))) {
            this.owner.Reloading = true;
            // Zoom is dropped first so ExitZoom remaps the spread before the reload starts.
            if (this.IsZoomed) {
                this.ExitZoom();
            }
            int missing = weapon.Data.Model.RowCount - weapon.Rows;
            int transferred = System.Math.Min(missing, weapon.Capacity);
            // When the reserve is short, the shortfall is bought with resources. Magazine 30, Rows
            // 10, Capacity 5 gives missing 20 and cost (20-5)/30*10 = 5. With at least 5 resources
            // the magazine fills and 5 is deducted; otherwise only the 5 reserve rounds go in.
            if (weapon.Capacity < missing) {
                float cost = (float)(missing - weapon.Capacity) / (float)weapon.Data.Model.RowCount * this.RepairRate;
                if (cost <= (float)this.owner.Resources) {
                    weapon.Rows += missing;
                    weapon.Capacity = 0;
                    // The float cost is truncated on conversion, so a fractional cost is rounded
                    // down when deducted.
                    this.owner.Resources -= (uint)cost;
                    // Only Siege mode reports the change, and it sends the negated cost.
                    if (GameState.Session.Mode == GameMode.SiegeMode) {
                        this.owner.SendResourceChange(-(int)cost);
                    }
                } else {
                    weapon.Rows += weapon.Capacity;
                    weapon.Capacity = 0;
                }
            } else {
                weapon.Rows += transferred;
                if (modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.InfinitePrimary) && weapon.Data.Icon == Faction.Primary || (modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.InfiniteSecondary) && weapon.Data.Icon == Faction.Secondary || (modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.InfiniteSpecial) && !weapon.Data.Stats.IsPiercing || modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.InfiniteExplosives) && weapon.Data.Kind == WeaponKind.None))) {
                    // With a matching infinite modifier the reserve is reset to ColumnCount-1 full
                    // magazines instead of being drawn down.
                    weapon.Capacity = weapon.Data.Model.RowCount * (weapon.Data.Model.ColumnCount - 1);
                } else {
                    weapon.Capacity -= transferred;
                }
            }
            // Networked weapons look up their sound type from the skin package by NetworkId; the
            // rest use their own Kind.
            if (weapon.Data.IsNetworked) {
                this.owner.Batcher.PlayWeaponFire(GameState2.SkinPackages.Find(weapon.Data.NetworkId).WeaponType);
            }
            else {
                this.owner.Batcher.PlayWeaponFire(weapon.Data.Kind);
            }
        }
        else if ((weapon.Capacity == 0 && this.owner.Resources == 0)) {
            if (weapon.Data.IsNetworked) {
                this.owner.Batcher.PlayEquipSound(GameState2.SkinPackages.Find(weapon.Data.NetworkId).WeaponType);
                return;
            }
            else {
                this.owner.Batcher.PlayEquipSound(weapon.Data.Kind);
                return;
            }
        }
        else if (((weapon.Rows != weapon.Data.Model.RowCount && weapon.Capacity == 0))) {
            int needed = weapon.Data.Model.RowCount - weapon.Rows;
            float refillCost = (float)System.Math.Ceiling((double)needed / (double)weapon.Data.Model.RowCount * this.RepairRate);
            // A non-empty MapName allows the full refill even when resources are short; the cost
            // is then capped at what the owner holds.
            if ((float)this.owner.Resources >= refillCost || !string.IsNullOrEmpty(GameContext.Session.MapName)) {
                refillCost = System.Math.Min(refillCost, (float)this.owner.Resources);
                weapon.Rows = weapon.Data.Model.RowCount;
                this.owner.Resources -= (uint)refillCost;
                if (GameState.Session.Mode == GameMode.SiegeMode) {
                    this.owner.SendResourceChange(-(int)refillCost);
                }
                if (weapon.Data.IsNetworked) {
                    this.owner.Batcher.PlayWeaponFire(GameState2.SkinPackages.Find(weapon.Data.NetworkId).WeaponType);
                }
                else {
                    this.owner.Batcher.PlayWeaponFire(weapon.Data.Kind);
                }
            }
            else if (this.owner.Resources > 0) {
                // Partial refill from all remaining resources: 2 resources at RepairRate 10 on a
                // 30-round magazine add 30*2/10 = 6 rounds.
                weapon.Rows += (int)((float)weapon.Data.Model.RowCount * (float)this.owner.Resources / this.RepairRate);
                if (GameState.Session.Mode == GameMode.SiegeMode) {
                    this.owner.SendResourceChange(-(int)this.owner.Resources);
                }
                this.owner.Resources = 0;
                if (weapon.Data.IsNetworked) {
                    this.owner.Batcher.PlayWeaponFire(GameState2.SkinPackages.Find(weapon.Data.NetworkId).WeaponType);
                }
                else {
                    this.owner.Batcher.PlayWeaponFire(weapon.Data.Kind);
                }
            }
            this.owner.Reloading = true;
        }
        // Any burst in progress is cancelled after a reload attempt that does not take the early
        // return.
        weapon.Burst = 0;
    }
    /// <summary>
    /// Returns true only when the weapon had no rounds and no unlimited ammo, or when a medkit was
    /// used at full life. Every other path, including a shot fired, a C4 detonation or a closed
    /// firing gate, returns false.
    /// </summary>
    internal bool TryFire(WeaponInstance weapon, Microsoft.Xna.Framework.Vector3 origin, Microsoft.Xna.Framework.Vector3 direction, float range, Microsoft.Xna.Framework.GameTime gameTime, System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> muzzlePositions) {
        // A second C4 use while a charge is planted detonates that charge instead of firing; it
        // uses no cooldown or rounds.
        if (weapon.Data.Kind == WeaponKind.C4 && this.PlantedExplosive != null) {
            ProjectileManager.DetonateProjectile(this.PlantedExplosive, false, gameTime);
            Projectile.Explode(this.PlantedExplosive.Position, this.owner.PlayerId, this.PlantedExplosive.Definition.Stats.burstCount, this.PlantedExplosive.Definition, this.PlantedExplosive.Definition.Stats.cost, (int)this.PlantedExplosive.Definition.Stats.delay, this.PlantedExplosive.Definition.Stats.charges, this.PlantedExplosive.Id, this.PlantedExplosive.Id, (float)(Lidgren.Network.NetTime.Now), false, true, gameTime);
            this.PlantedExplosive = null;
            return false;
        }
        // The gate opens when cooldown has reached InitialCooldown outside catapults and cannon
        // turrets, when the catapult or turret's own cooldown has run out, when the owner's eiz
        // flag is set, or when a burst is running and ReloadTime has reached SpawnInfo.Count.
        if ((weapon.Cooldown >= weapon.Data.SpawnInfo.InitialCooldown && !(this.owner.Vehicle is Catapult) && !(this.owner.Vehicle is CannonTurret) || (this.owner.Vehicle is Catapult && ((Catapult)this.owner.Vehicle).GetCooldown() <= 0f || (this.owner.Vehicle is CannonTurret && ((CannonTurret)this.owner.Vehicle).GetCooldownRemaining() <= 0f || (this.owner.eiz || (weapon.Burst > 0 && weapon.ReloadTime >= weapon.Data.SpawnInfo.Count)))))) {
            ModifierSet modifiers = this.owner.FireRate;
            // Unlimited ammo comes from the spawn info, prerelease builds, or an infinite
            // throwables or explosives modifier matching the weapon; the Empty kind never gets it.
            bool unlimitedAmmo = (weapon.Data.SpawnInfo.HasNoAmmo || (GameSession.IsPrerelease || (modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.InfiniteThrowables) && weapon.Data.Icon == Faction.Throwable || modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.InfiniteExplosives) && weapon.Data.Kind == WeaponKind.C4))) && !(weapon.Data.Kind == WeaponKind.Empty);
            // Medkits need a real round even when ammo is otherwise unlimited.
            if (weapon.Rows > 0 || unlimitedAmmo && weapon.Data.Kind != WeaponKind.Medkit) {
                if (InputBindings.ActivePlayer != InputMode.KeyboardMouse) {
                    // Rumble strength is cost/100 on both motors, so cost 40 gives 0.4; costs of
                    // 100 or more use full strength.
                    if (weapon.Data.Stats.cost < 100) {
                        VibrationManager.Vibrate((Microsoft.Xna.Framework.PlayerIndex)InputBindings.ActivePlayer, weapon.Data.Stats.cost / 100f, weapon.Data.Stats.cost / 100f, 0.25f);
                    }
                    else {
                        VibrationManager.Vibrate((Microsoft.Xna.Framework.PlayerIndex)InputBindings.ActivePlayer, 1f, 1f, 0.25f);
                    }
                }
                Microsoft.Xna.Framework.Vector3 shotOrigin;
                // Helicopter missiles fired from a Crate vehicle start at the vehicle's missile
                // origin instead of the given origin.
                if ((this.owner.Vehicle is Crate && weapon.Data.Kind == WeaponKind.HelicopterMissile)) {
                    shotOrigin = ((Crate)this.owner.Vehicle).GetMissileOrigin();
                }
                else {
                    shotOrigin = origin;
                }
                Microsoft.Xna.Framework.Vector3 shotDirection;
                if ((Faction.Throwable == weapon.Data.Icon)) {
                    if (weapon.Data.Kind == WeaponKind.Medkit) {
                        // A medkit heals only below initial life, using one round and counting a
                        // shot; at full life it returns true and nothing is consumed.
                        if (this.owner.RemainingLife < this.owner.InitialLife) {
                            this.owner.ResetParticles();
                            weapon.Rows--;
                            if (!this.owner.Statistics.WeaponStatsByType.ContainsKey(weapon.Data.Kind)) {
                                GuncraftDataService.WeaponStatistics medkitStatistics = new GuncraftDataService.WeaponStatistics();
                                medkitStatistics.hits = 0;
                                medkitStatistics.kills = 0;
                                medkitStatistics.shots = 0;
                                medkitStatistics.weapon_id = (byte)weapon.Data.Kind;
                                this.owner.Statistics.WeaponStatsByType.Add(weapon.Data.Kind, medkitStatistics);
                            }
                            this.owner.Statistics.WeaponStatsByType[weapon.Data.Kind].shots++;
                            return false;
                        }
                        else {
                            return true;
                        }
                    }
                    else {
                        // The throwing state is skipped only for a player in a vehicle during Race
                        // mode.
                        if (GameState.Session.Mode != GameMode.Race || this.owner.Vehicle == null) {
                            this.owner.IsThrowingGrenade = true;
                        }
                        float throwPitch;
                        // Camera pitch from 0 to π/2 maps linearly onto π/16 to π/2; a pitch of
                        // π/4 gives about 0.884 rad. Negative pitch maps onto π/16 to -π/2 the
                        // same way, and a pitch of exactly 0 gives π/16.
                        if (GameContext.Session.Camera.GetPitch() > 0f) {
                            throwPitch = Microsoft.Xna.Framework.MathHelper.Lerp(0.19634955f, 1.5707964f, GameContext.Session.Camera.GetPitch() / 1.5707964f);
                        }
                        else {
                            throwPitch = Microsoft.Xna.Framework.MathHelper.Lerp(0.19634955f, -1.5707964f, GameContext.Session.Camera.GetPitch() / -1.5707964f);
                        }
                        Microsoft.Xna.Framework.Matrix throwRotation = Microsoft.Xna.Framework.Matrix.CreateRotationX(throwPitch) * Microsoft.Xna.Framework.Matrix.CreateRotationY(GameContext.Session.Camera.GetYaw());
                        shotDirection = Microsoft.Xna.Framework.Vector3.Transform(Microsoft.Xna.Framework.Vector3.Forward, throwRotation);
                    }
                }
                else {
                    shotDirection = direction;
                    // Non-throwables get random spread on both axes, with each offset drawn from
                    // RandomSpread.
                    shotDirection = GameState2.OffsetOnSphere(shotDirection, RandomSpread(), RandomSpread());
                }
                // Heavy weapons fire as projectiles when the ExplosiveAmmo modifier or friendly
                // fire is on.
                bool isProjectile = Faction.Heavy == weapon.Data.Icon && (modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.ExplosiveAmmo) || GameState.Session.FriendlyFire);
                float damage;
                if (this.owner.Vehicle is Catapult) {
                    // Catapult damage scales with launch power; Meteor damage adds a random
                    // -10..10 to the scaled size.
                    damage = ((Catapult)this.owner.Vehicle).GetLaunchPower() * weapon.Data.Stats.GetScaledSize();
                }
                else if (weapon.Data.Kind == WeaponKind.Meteor) {
                    damage = weapon.Data.Stats.GetScaledSize() + GameState2.RandomSource.Next(-10, 11);
                }
                else {
                    damage = weapon.Data.Stats.GetScaledSize();
                }
                // Homing missiles spawn through a vehicle spawn message using the camera angles
                // and return at once, skipping stats, the shot queue, spread growth and cooldown
                // reset.
                if (weapon.Data.Kind == WeaponKind.HomingMissile) {
                    VehicleSelector.SendSpawnMessage(CreatureKind.HomingMissile, GameContext.Session.Camera.GetYaw(), -GameContext.Session.Camera.GetPitch(), this.owner.Alpha, 0, shotOrigin, this.owner, 0, 0, this.owner.Team, false);
                    weapon.Rows--;
                    return false;
                }
                // The Catapult weapon kind skips the spawn loop but still uses rounds and resets
                // cooldowns below.
                if (weapon.Data.Kind != WeaponKind.Catapult) {
                    if (weapon.Data.Kind == WeaponKind.HookShot && (int)this.owner.CarriedObjectState != 0) {
                        GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474041073));
                        this.owner.SetGrappling(false);
                    }
                    // Shots are capped by Stride and, without unlimited ammo, by the rounds left.
                    // With !Visible and !Repeat each pass fires one pellet and the loop runs up to
                    // Stride times. With Visible, FireShots spreads Stride pellets in one call and
                    // the loop breaks after it. With Repeat, one pellet fires and later burst
                    // shots follow.
                    for (int shot = 0; shot < weapon.Data.SpawnInfo.Stride && (shot < weapon.Rows || unlimitedAmmo); shot++) {
                        // Shot statistics are kept per skin NetworkId for networked weapons and
                        // per Kind otherwise, created at zero on first use. Kinds that
                        // IsHostileThreat accepts are not counted.
                        if (!GameState2.IsHostileThreat(weapon.Data.Kind)) {
                            if (weapon.Data.IsNetworked) {
                                if (!this.owner.Statistics.WeaponStatsById.ContainsKey(weapon.Data.NetworkId)) {
                                    System.Collections.Generic.Dictionary<uint, GuncraftDataService.WeaponStatistics> skinStatistics = this.owner.Statistics.WeaponStatsById;
                                    uint networkId = weapon.Data.NetworkId;
                                    GuncraftDataService.WeaponStatistics statistics = new GuncraftDataService.WeaponStatistics();
                                    statistics.hits = 0;
                                    statistics.kills = 0;
                                    statistics.shots = 0;
                                    statistics.weapon_id = (int)weapon.Data.NetworkId;
                                    skinStatistics.Add(networkId, statistics);
                                }
                                this.owner.Statistics.WeaponStatsById[weapon.Data.NetworkId].shots++;
                            }
                            else {
                                if (!this.owner.Statistics.WeaponStatsByType.ContainsKey(weapon.Data.Kind)) {
                                    System.Collections.Generic.Dictionary<WeaponKind, GuncraftDataService.WeaponStatistics> kindStatistics = this.owner.Statistics.WeaponStatsByType;
                                    WeaponKind kind = weapon.Data.Kind;
                                    GuncraftDataService.WeaponStatistics statistics = new GuncraftDataService.WeaponStatistics();
                                    statistics.hits = 0;
                                    statistics.kills = 0;
                                    statistics.shots = 0;
                                    statistics.weapon_id = (byte)weapon.Data.Kind;
                                    kindStatistics.Add(kind, statistics);
                                }
                                this.owner.Statistics.WeaponStatsByType[weapon.Data.Kind].shots++;
                            }
                        }
                        Projectile projectile = this.FireShots(shotOrigin, shotDirection, weapon.Data, isProjectile, damage, range, (float)(Lidgren.Network.NetTime.Now), 0, muzzlePositions);
                        if (projectile != null) {
                            // The projectile Id doubles as the seed sent with the queued shot and
                            // is also stored as the projectile's Index.
                            this.QueueShot(shotOrigin, shotDirection, weapon.Data, isProjectile, projectile.Id, damage, range, muzzlePositions);
                            projectile.Index = projectile.Id;
                            // Each later shot in the loop gets a fresh spread around the original
                            // direction, not around the last shot.
                            shotDirection = GameState2.OffsetOnSphere(direction, this.RandomSpread(), this.RandomSpread());
                            if (weapon.Data.SpawnInfo.Repeat || weapon.Data.SpawnInfo.Visible) {
                                break;
                            }
                        }
                    }
                }
                // Visible or Repeat weapons use one round per trigger; others use Stride rounds,
                // floored at zero.
                if (!unlimitedAmmo) {
                    if (weapon.Data.SpawnInfo.Visible || weapon.Data.SpawnInfo.Repeat) {
                        weapon.Rows--;
                    }
                    else {
                        weapon.Rows = System.Math.Max(weapon.Rows - weapon.Data.SpawnInfo.Stride, 0);
                    }
                }
                // Each shot widens the spread by RecoveryStep, capped at the aimed or hip maximum;
                // melee tools and throwables are excluded.
                if (!GameState2.IsMeleeTool(weapon.Data.Kind) && Faction.Throwable != weapon.Data.Icon) {
                    weapon.Ammo = System.Math.Min(weapon.Ammo + weapon.Data.Rules.RecoveryStep, this.IsZoomed ? weapon.Data.Rules.AimedMaximum : weapon.Data.Rules.Maximum);
                }
                weapon.Elapsed = 0f;
                // During a burst only ReloadTime restarts and Burst counts down. A fresh trigger
                // restarts Cooldown, and Repeat weapons queue Stride-1 follow-up shots, so Stride
                // 3 gives Burst 2.
                if (weapon.Burst > 0) {
                    weapon.ReloadTime = 0f;
                    weapon.Burst--;
                }
                else {
                    weapon.Cooldown = 0f;
                    if (weapon.Data.SpawnInfo.Repeat) {
                        weapon.Burst = weapon.Data.SpawnInfo.Stride - 1;
                    }
                }
                // Catapult and cannon turret vehicles broadcast their state after each shot.
                if (this.owner.Vehicle is Catapult) {
                    ((Catapult)this.owner.Vehicle).SendCatapultSync();
                }
                else if (this.owner.Vehicle is CannonTurret) {
                    ((CannonTurret)this.owner.Vehicle).SendOwnerState();
                }
            }
            else {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the last projectile created, or null when this machine spawns none. Pellet count
    /// follows the Repeat and Visible rule noted in TryFire, with pellets placed around the
    /// direction by GetCircularPosition.
    /// </summary>
    internal Projectile FireShots(Microsoft.Xna.Framework.Vector3 origin, Microsoft.Xna.Framework.Vector3 direction, ItemDefinition definition, bool isProjectile, float damage, float range, float timestamp, ushort seed, System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> muzzlePositions) {
        Projectile projectile = null;
        for (int i = 0; i < definition.SpawnInfo.Stride; i++) {
            Microsoft.Xna.Framework.Vector3 pelletDirection = GameState2.GetCircularPosition(i, definition.SpawnInfo.Stride, direction);
            // Clients, and the host for its own player, create the projectile. The host handling a
            // remote player only calls AssignHookShotTarget with the seed.
            if (!GameContext.Session.Config.IsHost || this.owner == GameContext.Session.GetLocalPlayer()) {
                projectile = ProjectileManager.CreateProjectile(origin, pelletDirection, definition, isProjectile, damage, range, timestamp, this.owner, seed);
                if (definition.Kind == WeaponKind.C4) {
                    this.PlantedExplosive = projectile;
                }
            }
            else if (GameContext.Session.Config.IsHost && this.owner != GameContext.Session.GetLocalPlayer()) {
                ProjectileManager.AssignHookShotTarget(this.owner, seed);
            }
            if (definition.SpawnInfo.Repeat || !definition.SpawnInfo.Visible) {
                break;
            }
        }
        // Sound plays once per call, at the first muzzle position when one is given.
        if (muzzlePositions != null && muzzlePositions.Count > 0) {
            this.PlayFireSound(definition, muzzlePositions[0]);
        }
        else {
            this.PlayFireSound(definition, origin);
        }
        // Muzzle flashes appear at every muzzle for primary, secondary and turret weapons, and
        // only at the origin for special weapons.
        if (WeaponInstance.IsFallingHazard(definition.Kind)) {
            if (definition.Icon == Faction.Primary || definition.Icon == Faction.Secondary || WeaponInstance.IsTurretWeapon(definition.Kind)) {
                if (muzzlePositions != null && muzzlePositions.Count > 0) {
                    foreach (Microsoft.Xna.Framework.Vector3 muzzlePosition in muzzlePositions) {
                        this.SpawnMuzzleFlash(muzzlePosition);
                    }
                }
                else {
                    this.SpawnMuzzleFlash(origin);
                }
            }
            else if (definition.Icon == Faction.Special) {
                this.SpawnMuzzleFlash(origin);
            }
        }
        // A tracer roll needs a projectile, a visible non-melee model and a non-shotgun kind. It
        // passes on a 1-in-10 chance, after 10 shots without one, or for any weapon without
        // AutoFire; the counter then resets, and every other shot increments it.
        if ((projectile != null && definition.Model.isVisible && !GameState2.IsMeleeTool(definition.Kind)) && (GameSession2.rng.Next(10) == 0 || this.shotsSinceTracer >= 10 || !definition.Model.AutoFire) && definition.Kind != WeaponKind.Shotgun) {
            this.shotsSinceTracer = 0;
        }
        else {
            this.shotsSinceTracer++;
        }

        return projectile;
    }
    /// <summary>
    /// The owner's camera mode picks the set: one flash and three sparks are added to either the
    /// third-person or the first-person effects.
    /// </summary>
    private void SpawnMuzzleFlash(Microsoft.Xna.Framework.Vector3 position) {
        if (this.owner.Animator.GetViewMode() == CameraMode.ThirdPerson) {
            thirdPersonFlash.AddParticle(position, Microsoft.Xna.Framework.Vector3.Zero);
            for (int i = 0; i < 3; i++) {
                thirdPersonSparks.AddParticle(position, Microsoft.Xna.Framework.Vector3.Zero);
            }
        }
        else {
            firstPersonFlash.AddParticle(position, Microsoft.Xna.Framework.Vector3.Zero);
            for (int i = 0; i < 3; i++) {
                firstPersonSparks.AddParticle(position, Microsoft.Xna.Framework.Vector3.Zero);
            }
        }
    }
    private void PlayFireSound(ItemDefinition definition, Microsoft.Xna.Framework.Vector3 position) {
        // Sound plays only for kind None or a kind whose WeaponDefinitions entry is not enabled.
        // Skins play without a position, and a networked definition with no skin found plays
        // nothing.
        if ((definition.Kind == WeaponKind.None || !GameState2.WeaponDefinitions[definition.Kind].IsEnabled)) {
            if (definition.IsNetworked) {
                WeaponModel2 skin = GameState2.SkinPackages.Find(definition.NetworkId);
                if (skin != null) {
                    this.owner.Batcher.PlayWeaponSound(skin.WeaponType, default(Microsoft.Xna.Framework.Vector3?));
                    return;
                }
            }
            else {
                this.owner.Batcher.PlayWeaponSound(definition.Kind, position);
            }
        }
    }
    /// <summary>
    /// The hook shot draws spread lines or the scope frame depending on the owner's emo flag. Other
    /// weapons draw spread lines, except a sniper rifle that is not zoomed.
    /// </summary>
    internal void DrawCrosshair(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch) {
        if (this.Current.Data.Kind == WeaponKind.HookShot) {
            if (this.owner.emo) {
                this.DrawSpreadLines(spriteBatch);
            }
            else {
                this.DrawScopeFrame(spriteBatch);
            }
        }
        else if (this.owner.GetWeapons().Current.Data.Kind != WeaponKind.SniperRifle || this.IsZoomed) {
            this.DrawSpreadLines(spriteBatch);
        }
    }
    private void DrawSpreadLines(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch) {
        // Nothing is drawn while an update is available or registration is running.
        if ((!GameSession.IsUpdateAvailable && !GameSession.IsRegistering)) {
            int spread;
            // While the local player holds binding 17 with a usable lethal grenade, the lines show
            // the fractional part of the hold value: 1.4 gives 25 + 95*0.4 = 63.
            if ((object)this.owner == (object)GameContext.Session.GetLocalPlayer() && !this.owner.IsSprinting && !this.owner.Reloading && (int)this.owner.GetMode() == 0 && InputBindings.IsBinding17Pressed() && GameState2.GrenadeDefinitions[GameContext.Session.GetLocalPlayer().CurrentClass.Grenades[this.owner.LethalGrenadeSlot]].isVisible && (this.owner.GrenadeSlots[this.owner.LethalGrenadeSlot].Rows > 0 || GameSession.IsPrerelease)) {
                spread = (int)(25f + 95f * (this.owner.LethalGrenadeHeld - (int)this.owner.LethalGrenadeHeld));
            }
            else if ((object)this.owner == (object)GameContext.Session.GetLocalPlayer() && !this.owner.IsSprinting && !this.owner.Reloading && (int)this.owner.GetMode() == 0 && InputBindings.IsBinding18Pressed() && GameState2.GrenadeDefinitions[GameContext.Session.GetLocalPlayer().CurrentClass.Grenades[(this.owner.LethalGrenadeSlot + 1) % 2]].isVisible && (this.owner.GrenadeSlots[(this.owner.LethalGrenadeSlot + 1) % 2].Rows > 0 || GameSession.IsPrerelease)) {
                spread = (int)(25f + 95f * (this.owner.TacticalGrenadeHeld - (int)this.owner.TacticalGrenadeHeld));
            }
            else {
                spread = this.Current.Ammo;
            }

            // Projects a point at the spread offset 1200 units ahead, then divides by -Z to get a
            // screen-space fraction. Scaling by 1280/2 and 720/2 converts that fraction to pixels
            // from the centre of a 1280x720 screen.
            Microsoft.Xna.Framework.Vector3 offset = Microsoft.Xna.Framework.Vector3.Transform(new Microsoft.Xna.Framework.Vector3((float)spread, (float)spread, 1200f), GameContext.Session.Camera.GetProjection());
            offset /= -offset.Z;
            // The hit marker is drawn under the lines using the alpha from UpdateWeaponState.
            this.DrawScopeOverlay(spriteBatch);
            // Four jnd sprites: top flipped vertically, bottom unrotated, right and left rotated
            // by -π/2 and π/2 about their centres.
            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Microsoft.Xna.Framework.Rectangle(640 - SpriteAtlas.jnd.Width / 2, 360 - ((int)(offset.X * 1280f / 2f) + SpriteAtlas.jnd.Height / 2), SpriteAtlas.jnd.Width, SpriteAtlas.jnd.Height), new Microsoft.Xna.Framework.Rectangle?(SpriteAtlas.jnd), Microsoft.Xna.Framework.Color.White, 0f, Microsoft.Xna.Framework.Vector2.Zero, Microsoft.Xna.Framework.Graphics.SpriteEffects.FlipVertically, 0f);
            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Microsoft.Xna.Framework.Rectangle(640 - SpriteAtlas.jnd.Width / 2, 360 + ((int)(offset.Y * 720f / 2f) - SpriteAtlas.jnd.Height / 2), SpriteAtlas.jnd.Width, SpriteAtlas.jnd.Height), new Microsoft.Xna.Framework.Rectangle?(SpriteAtlas.jnd), Microsoft.Xna.Framework.Color.White);
            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Microsoft.Xna.Framework.Rectangle(640 + (int)(offset.X * 1280f / 2f), 360, SpriteAtlas.jnd.Width, SpriteAtlas.jnd.Height), new Microsoft.Xna.Framework.Rectangle?(SpriteAtlas.jnd), Microsoft.Xna.Framework.Color.White, -1.5707964f, new Microsoft.Xna.Framework.Vector2((float)(SpriteAtlas.jnd.Width / 2), (float)(SpriteAtlas.jnd.Height / 2)), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Microsoft.Xna.Framework.Rectangle(640 - (int)(offset.Y * 720f / 2f), 360, SpriteAtlas.jnd.Width, SpriteAtlas.jnd.Height), new Microsoft.Xna.Framework.Rectangle?(SpriteAtlas.jnd), Microsoft.Xna.Framework.Color.White, 1.5707964f, new Microsoft.Xna.Framework.Vector2((float)(SpriteAtlas.jnd.Width / 2), (float)(SpriteAtlas.jnd.Height / 2)), Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
        }
    }
    /// <summary>
    /// Draws jng centred on screen, tinted by the hit-marker alpha, so it fades out as
    /// UpdateWeaponState lowers that alpha.
    /// </summary>
    internal void DrawScopeOverlay(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch) {
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Microsoft.Xna.Framework.Rectangle(640 - SpriteAtlas.jng.Width / 2, 360 - SpriteAtlas.jng.Height / 2, SpriteAtlas.jng.Width, SpriteAtlas.jng.Height), new Microsoft.Xna.Framework.Rectangle?(SpriteAtlas.jng), Microsoft.Xna.Framework.Color.White * this.hitMarkerAlpha);
    }
    /// <summary>
    /// Draws jnf centred at two thirds of its size.
    /// </summary>
    internal void DrawScopeFrame(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch) {
        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Microsoft.Xna.Framework.Rectangle(640 - SpriteAtlas.jnf.Width / 3, 360 - SpriteAtlas.jnf.Height / 3, 2 * SpriteAtlas.jnf.Width / 3, 2 * SpriteAtlas.jnf.Height / 3), new Microsoft.Xna.Framework.Rectangle?(SpriteAtlas.jnf), Microsoft.Xna.Framework.Color.White);
    }
    /// <summary>
    /// Calls Begin and End on the given batch itself, so it must be called while that batch is not
    /// already begun.
    /// </summary>
    internal void DrawWeaponIcon(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch) {
        // When the animator has a model id, only the skin texture path is used and the method
        // always returns inside this block.
        if (this.owner.Animator.GetModelId() != null) {
            if (this.IsZoomed && !this.owner.Reloading && !this.owner.ehu && this.owner.Animator.GetViewMode() != CameraMode.ThirdPerson && !this.owner.IsDeadState && this.owner.Team != Team.XYZ_Spectator) {
                WeaponModel2 skin = GameState2.SkinPackages.Find(this.owner.Animator.GetModelId().Value);
                if (skin.GetOverrideTexture() != null) {
                    int scale;
                    // Skins with extended data are drawn at 16x; others at their own size.
                    if (skin.HasExtendedData) {
                        scale = 16;
                    }
                    else {
                        scale = 1;
                    }
                    spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, null, Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp, null, null);
                    // Anchored at bottom centre and grown by Ammo, so the sight swells with
                    // spread: Ammo widens it by Ammo pixels and lifts it by Ammo/4.
                    Microsoft.Xna.Framework.Rectangle bounds = new Microsoft.Xna.Framework.Rectangle(640 - skin.GetOverrideTexture().Width / 2 * scale - this.Current.Ammo / 2, 720 - skin.GetOverrideTexture().Height * scale - this.Current.Ammo / 4, skin.GetOverrideTexture().Width * scale + this.Current.Ammo, skin.GetOverrideTexture().Height * scale + this.Current.Ammo);
                    spriteBatch.Draw(skin.GetOverrideTexture(), bounds, Microsoft.Xna.Framework.Color.White);
                    spriteBatch.End();
                    return;
                }
                else {
                    return;
                }
            }
            else {
                return;
            }
        }
        // Remote players' kind comes from their animator, since their Current may not match what
        // they show.
        WeaponKind kind = (object)this.owner == (object)GameContext.Session.GetLocalPlayer() ? this.Current.Data.Kind : this.owner.Animator.GetWeaponType();
        if (this.IsZoomed) {
            if (!this.owner.Reloading && !this.owner.ehu && this.owner.Animator.GetViewMode() != CameraMode.ThirdPerson && !this.owner.IsDeadState && this.owner.Team != Team.XYZ_Spectator && weaponIcons[(int)(byte)kind] != null) {
                spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, null, Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp, null, null);
                // Icons are drawn at 16x, bottom-centred, since Width*8 is half the scaled width,
                // and grown by Ammo like the skin path.
                Microsoft.Xna.Framework.Rectangle bounds = new Microsoft.Xna.Framework.Rectangle(640 - weaponIcons[(int)(byte)kind].Width * 8 - this.Current.Ammo / 2, 720 - weaponIcons[(int)(byte)kind].Height * 16 - this.Current.Ammo / 4, weaponIcons[(int)(byte)kind].Width * 16 + this.Current.Ammo, weaponIcons[(int)(byte)kind].Height * 16 + this.Current.Ammo);
                spriteBatch.Draw(weaponIcons[(int)(byte)kind], bounds, Microsoft.Xna.Framework.Color.White);
                // Sniper rifles black out the screen on both sides of the scope icon.
                if (kind == WeaponKind.SniperRifle) {
                    SpriteHelper.FillRect(spriteBatch, new Microsoft.Xna.Framework.Rectangle(0, 0, bounds.X, 720), Microsoft.Xna.Framework.Color.Black);
                    SpriteHelper.FillRect(spriteBatch, new Microsoft.Xna.Framework.Rectangle(bounds.Right, 0, 1280 - bounds.Right, 720), Microsoft.Xna.Framework.Color.Black);
                }
                spriteBatch.End();
            }
        }
    }
    internal void InitializeSlots() {
        // In Race mode the slots are not reinitialized, but zoom is still cleared.
        if (GameState.Session.Mode != GameMode.Race) {
            this.owner.PrimaryWeapon.Initialize();
            this.owner.SecondaryWeapon.Initialize();
            this.owner.MeleeWeapon.Initialize();
            if (this.owner.GrenadeSlots[0] != null) {
                this.owner.GrenadeSlots[0].Initialize();
            }
            if (this.owner.GrenadeSlots[1] != null) {
                this.owner.GrenadeSlots[1].Initialize();
            }
        }
        // Always leaves zoom, remapping Current.Ammo to the hip range.
        this.ExitZoom();
    }

    public void EquipSlot(WeaponInstance weapon) {
        // In Race mode, unless the hook shot is current, the current primary or secondary slot is
        // replaced with a fresh RaceItem weapon and the animator shows no weapon.
        if (GameState.Session.Mode == GameMode.Race && this.Current.Data.Kind != WeaponKind.HookShot) {
            if (this.owner.PrimaryWeapon == this.Current) {
                this.owner.PrimaryWeapon = this.Current = new WeaponInstance(WeaponKind.RaceItem, this.owner);
            }
            else if (this.owner.SecondaryWeapon == this.Current) {
                this.owner.SecondaryWeapon = this.Current = new WeaponInstance(WeaponKind.RaceItem, this.owner);
            }
            this.owner.Animator.SetWeaponType(WeaponKind.Empty);
        }
        if (weapon.Data.IsNetworked) {
            this.owner.Batcher.PlayEquipSound(GameState2.SkinPackages.Find(weapon.Data.NetworkId).WeaponType);
        }
        else {
            this.owner.Batcher.PlayEquipSound(weapon.Data.Kind);
        }
        // Setting Cooldown to InitialCooldown lets the normal TryFire gate pass on the first
        // trigger after equipping; clearing Burst drops any burst left from before.
        weapon.Cooldown = weapon.Data.SpawnInfo.InitialCooldown;
        weapon.Burst = 0;
    }
    /// <summary>
    /// The seed passed here is the projectile Id from TryFire; the timestamp is taken now, not from
    /// the firing call.
    /// </summary>
    internal void QueueShot(Microsoft.Xna.Framework.Vector3 origin, Microsoft.Xna.Framework.Vector3 direction, ItemDefinition definition, bool isProjectile, ushort seed, float damage, float range, System.Collections.Generic.List<Microsoft.Xna.Framework.Vector3> muzzlePositions) {
        QueuedShot shot;
        shot.Origin = origin;
        shot.Direction = direction;
        shot.WeaponId = (byte)definition.Kind;
        shot.IsProjectile = isProjectile;
        shot.Seed = seed;
        shot.Damage = damage;
        shot.Range = range;
        shot.Timestamp = (float)(Lidgren.Network.NetTime.Now);
        shot.HasAlternateId = definition.IsNetworked;
        shot.AlternateId = definition.NetworkId;
        this.queuedShots.Add(shot);
    }
    /// <summary>
    /// Packs every queued shot into reliable ordered messages on channel 0, each starting with
    /// header byte 5, the local team id and a time value.
    /// </summary>
    internal void SendQueuedShots() {
        if (this.queuedShots.Count > 0) {
            Lidgren.Network.NetOutgoingMessage message = null;
            foreach (QueuedShot shot in this.queuedShots) {
                if (message == null) {
                    Lidgren.Network.NetOutgoingMessage header = GameContext.Session.CreateOutgoingMessage();
                    header.Write((byte)5);
                    header.Write(GameContext.Session.GetLocalTeamId());
                    header.WriteTime(false);
                    message = header;
                }
                message.Write(shot.Origin.X);
                message.Write(shot.Origin.Y);
                message.Write(shot.Origin.Z);
                message.Write(shot.Direction.X);
                message.Write(shot.Direction.Y);
                message.Write(shot.Direction.Z);
                // The flag tells the reader whether a uint skin id or a byte weapon kind follows,
                // so it must be read first.
                message.Write(shot.HasAlternateId);
                if (shot.HasAlternateId) {
                    message.Write(shot.AlternateId);
                }
                else {
                    message.Write(shot.WeaponId);
                }
                message.Write(shot.IsProjectile);
                message.Write(shot.Seed);
                message.Write(shot.Damage);
                message.Write(shot.Range);
                message.Write(shot.Timestamp);
                // Once the message passes this size, it is sent and the next shot starts a fresh
                // message with its own header.
                if (message.LengthBits > GameContext.Session.Connection.Peer.Configuration.MaximumTransmissionUnit - 64) {
                    GameContext.Session.SendMessage(message, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 0);
                    message = null;
                }
            }
            if (message != null) {
                GameContext.Session.SendMessage(message, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 0);
            }
            // The queue is emptied only after everything is sent.
            this.queuedShots.Clear();
        }
    }
    /// <summary>
    /// Drops queued shots without sending them.
    /// </summary>
    internal void ClearQueuedShots() {
        this.queuedShots.Clear();
    }

    /// <summary>
    /// Moving tracer read by UpdateWeaponState: it is removed when TimeToLive reaches zero and
    /// otherwise moved by Velocity each frame.
    /// </summary>
    internal sealed class Tracer {
        internal float TimeToLive;
        internal Microsoft.Xna.Framework.Vector3 Position;
        internal Microsoft.Xna.Framework.Vector3 Velocity;
    }

    /// <summary>
    /// One shot's data in the order SendQueuedShots writes it; AlternateId is written instead of
    /// WeaponId when HasAlternateId is set.
    /// </summary>
    private struct QueuedShot {
        internal Microsoft.Xna.Framework.Vector3 Origin;
        internal Microsoft.Xna.Framework.Vector3 Direction;
        internal byte WeaponId;
        internal bool IsProjectile;
        internal ushort Seed;
        internal float Damage;
        internal float Range;
        internal float Timestamp;
        internal bool HasAlternateId;
        internal uint AlternateId;
    }
    // Flag pickup (FlagCarrier.PickUpFlag): the carrier leaves the scope, puts its weapons away and holds the weapon the flag
    // made for it (FlagCarry: no equip sound, no weapon model while carrying; the flag updates it); the flag's return
    // (RefreshLoadout -> PlayerCharacter.ResetWeapon) takes the primary or secondary weapon back.
    internal void HolsterAll() {
        // Leaving zoom first remaps the spread of the weapon being put away, before Current
        // changes.
        if (this.IsZoomed) {
            this.ExitZoom();
        }
        this.Current = this.owner.Objective.renderer;
        // The animator is told the new kind so the shown weapon matches Current.
        this.owner.Animator.SetWeaponType(this.Current.Data.Kind);
    }
}
