internal sealed partial class GameSession2 {
    /// <summary>
    /// Rebuilds the whole round in place. It stops networking and restarts the match with the
    /// current session settings. It then re-equips and re-arms every player for the session mode,
    /// applies mode-specific world setup and rebuilds the scoreboard. resetPlayers only decides
    /// whether each player's ResetState runs. isRespawn skips the loading-screen teardown, the
    /// animator weapon type and the Spleef ResetToSpawn, and in LavaSurvival it triggers the lava
    /// notice.
    /// </summary>
    private void ResetRound(bool resetPlayers, bool isRespawn) {
        // Network activity stops and IsLoaded drops to false before anything else is touched. This
        // method never sets IsLoaded back to true.
        GameContext.Network.StopAll();
        IsLoaded = false;
        // Logs the mode, host flag, local flag, server name and port, one line each, each prefixed
        // by a resolved resource string.
        GameState2.Log.Write(string.Concat(ResourceStrings.ResolveString(474085097), GameState.Session.Mode));
        GameState2.Log.Write(string.Concat(ResourceStrings.ResolveString(474085003), Config.IsHost));
        GameState2.Log.Write(string.Concat(ResourceStrings.ResolveString(474085017), Config.IsLocal));
        GameState2.Log.Write(string.Concat(ResourceStrings.ResolveString(474085038), Config.ServerName));
        GameState2.Log.Write(string.Concat(ResourceStrings.ResolveString(474085040), Config.Port));
        WeaponSelector.ClearCooldowns();
        GameContext.GetGame().PendingDialog = null;
        // The session settings are assigned before Restart, so the restart runs with the current
        // mode and options, not the previous round's.
        GetCurrentMatch().Settings = GameState.Session;
        GetCurrentMatch().Restart();
        // Race rounds begin with the session's IsStarted flag cleared and GameSession.IsPrerelease
        // false.
        if (GameState.Session.Mode == GameMode.Race) {
            GameSettings2 settings = GameState.Session;
            settings.IsStarted = false;
            GameSession.IsPrerelease = false;
        }
        IsPaused = false;
        IsFullscreen = false;
        // IsPaused becomes true exactly when the restarted match is FreeBuild. It later gates the
        // block-type restore, the boundary and checkpoint drawing, and the elimination check in
        // UpdateEntities.
        GameState.IsPaused = (GetCurrentMatch().Mode == GameMode.FreeBuild);
        // The local player is always marked eliminated. Other players are eliminated on a fresh
        // round, and on a respawn only when IsCollisionEnabled is set. SpawnPlayer is what clears
        // the flag again.
        foreach (PlayerCharacter player in Players.Values) {
            if (player == GetLocalPlayer()) {
                player.IsEliminated = true;
            }
            else if (isRespawn) {
                if (IsCollisionEnabled) {
                    player.IsEliminated = true;
                }
            }
            else {
                player.IsEliminated = true;
            }
            // Spleef uses a fixed loadout whatever the class: rifle, a default-kind secondary,
            // pick axe, a frag and a snowball, with class entry 0 and trade entry 3.
            if (GameState.Session.Mode == GameMode.Spleef) {
                player.PrimaryWeapon = new WeaponInstance(WeaponKind.Rifle, player);
                player.SecondaryWeapon = new WeaponInstance(default(WeaponKind), player);
                player.MeleeWeapon = new WeaponInstance(WeaponKind.PickAxe, player);
                player.GrenadeSlots[0] = new WeaponInstance(GrenadeKind.Frag, player);
                player.GrenadeSlots[1] = new WeaponInstance(GrenadeKind.Snowball, player);
                player.FireRate = GameState2.ClassDefinitions[0];
                player.ReloadRate = GameState2.TradeDefinitions[3];
            }
            else if (GameState.Session.Mode == GameMode.Race) {
                player.PrimaryWeapon = new WeaponInstance(WeaponKind.Unarmed, player);
                MapInfo map = GameState2.ModPackages.GetMap(ServerIndex);
                if ((map != null) && map.UsesSpecialWeapon) {
                    player.SecondaryWeapon = new WeaponInstance(WeaponKind.GrapplingHook, player);
                    player.GetWeapons().Current = player.SecondaryWeapon;
                }
                else {
                    player.SecondaryWeapon = new WeaponInstance(WeaponKind.Unarmed, player);
                    player.GetWeapons().Current = player.PrimaryWeapon;
                }
                player.MeleeWeapon = new WeaponInstance(WeaponKind.Fists, player);
                player.GrenadeSlots[0] = new WeaponInstance(WeaponKind.Unarmed, player);
                player.GrenadeSlots[1] = new WeaponInstance(WeaponKind.Unarmed, player);
                player.FireRate = GameState2.ClassDefinitions[0];
                player.ReloadRate = GameState2.TradeDefinitions[0];
                // One Occupant built from equipment key 0 is assigned to weapon slots 2, 1 and 0.
                Occupant occupant = new Occupant();
                occupant.Item = GameSession.Equipments[(byte)0];
                player.WeaponSlots[2] = occupant;
                player.WeaponSlots[1] = occupant;
                player.WeaponSlots[0] = occupant;
            }
            else {
                // Other modes take the class loadout, but for the local player a locked weapon is
                // swapped for its basic kind. AK1337 becomes Rifle and RCP9000 becomes Smg unless
                // UserInfo exists and the matching unlock flag is true, so a null UserInfo counts
                // as locked. Remote players keep their class weapons.
                if ((player == GetLocalPlayer()) 
                            && (player.CurrentClass.PrimaryWeapon == WeaponKind.AK1337) 
                            && ((GameSession.UserInfo == null) 
                            || (GameSession.UserInfo.ak1337_unlock == false))) {
                    player.PrimaryWeapon = new WeaponInstance(WeaponKind.Rifle, player);
                }
                else if ((player == GetLocalPlayer()) 
                            && (player.CurrentClass.PrimaryWeapon == WeaponKind.RCP9000) 
                            && ((GameSession.UserInfo == null) 
                            || (GameSession.UserInfo.rcp9000_unlock == false))) {
                    player.PrimaryWeapon = new WeaponInstance(WeaponKind.Smg, player);
                }
                else {
                    player.PrimaryWeapon = new WeaponInstance(player.CurrentClass.PrimaryWeapon, player);
                }
                // The same unlock rule applies to the secondary: a local Revolver without
                // revolver_unlock becomes a Pistol.
                if ((player == GetLocalPlayer()) 
                            && (player.CurrentClass.SecondaryWeapon == WeaponKind.Revolver) 
                            && ((GameSession.UserInfo == null) 
                            || (GameSession.UserInfo.revolver_unlock == false))) {
                    player.SecondaryWeapon = new WeaponInstance(WeaponKind.Pistol, player);
                }
                else {
                    player.SecondaryWeapon = new WeaponInstance(player.CurrentClass.SecondaryWeapon, player);
                }
                if (GameState.Session.Mode == GameMode.Spleef) {
                    player.MeleeWeapon = new WeaponInstance(WeaponKind.PickAxe, player);
                }
                else if ((player == GetLocalPlayer()) 
                            && (player.CurrentClass.MeleeWeapon == WeaponKind.BeamSaber) 
                            && ((GameSession.UserInfo == null) 
                            || (GameSession.UserInfo.beamsaber_unlock == false))) {
                    player.MeleeWeapon = new WeaponInstance(WeaponKind.Sword, player);
                }
                else if ((player == GetLocalPlayer()) 
                            && (player.CurrentClass.MeleeWeapon == WeaponKind.Hatchet)) {
                    player.MeleeWeapon = new WeaponInstance(WeaponKind.PickAxe, player);
                }
                else {
                    player.MeleeWeapon = new WeaponInstance(player.CurrentClass.MeleeWeapon, player);
                }
                // Only this branch sets HasLoadout, and it makes the primary the current weapon.
                player.GetWeapons().Current = player.PrimaryWeapon;
                player.HasLoadout = true;
                // A grenade slot is only overwritten when the class grenade's definition has a
                // weapon other than None. Otherwise the slot keeps whatever it held before this
                // reset.
                if (GameState2.GrenadeDefinitions[player.CurrentClass.Grenades[0]].Weapon != WeaponKind.None) {
                    player.GrenadeSlots[0] = new WeaponInstance(player.CurrentClass.Grenades[0], player);
                }
                if (GameState2.GrenadeDefinitions[player.CurrentClass.Grenades[1]].Weapon != WeaponKind.None) {
                    player.GrenadeSlots[1] = new WeaponInstance(player.CurrentClass.Grenades[1], player);
                }
                // FireRate is indexed by the class Gear and ReloadRate by PlayerClass. Their Owner
                // and Source values are what the PlayerClass message below reports.
                player.FireRate = GameState2.ClassDefinitions[(int)player.CurrentClass.Gear];
                player.ReloadRate = GameState2.TradeDefinitions[(int)player.CurrentClass.PlayerClass];
            }
            // Only the local player sends this. The message carries a type byte, the team id, and
            // one byte each from FireRate.Owner and ReloadRate.Source, sent reliable-ordered on
            // channel 0.
            if (player == GetLocalPlayer()) {
                // the host's hits on blocks scale with the class (RemotePlayer.Body), told by PlayerClass
                Lidgren.Network.NetOutgoingMessage classMessage = CreateOutgoingMessage();
                classMessage.Write((byte)MessageType.PlayerClass);
                classMessage.Write(GetLocalTeamId());
                classMessage.Write((byte)player.FireRate.Owner);
                classMessage.Write((byte)player.ReloadRate.Source);
                SendMessage(classMessage, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 0);
            }
            // Slots are initialized after every weapon field has been assigned, so they see this
            // round's weapons.
            player.GetWeapons().InitializeSlots();
            // The animator weapon type is only set on a fresh round. Spleef shows Drill even
            // though its melee weapon is a pick axe.
            if (isRespawn == false) {
                if (GameState.Session.Mode == GameMode.Spleef) {
                    player.Animator.SetWeaponType(WeaponKind.Drill);
                }
                else {
                    player.Animator.SetWeaponType(player.GetWeapons().Current.Data.Kind);
                }
            }
            // Abilities are recreated on every reset, while per-player state is only reset when
            // resetPlayers is true.
            player.CreateAbilities();
            if (resetPlayers) {
                player.ResetState();
            }
            // SiegeMode, Spleef and Race start with 0 armor; every other mode starts with 50.
            if ((GameState.Session.Mode == GameMode.SiegeMode) 
                        || (GameState.Session.Mode == GameMode.Spleef) 
                        || (GameState.Session.Mode == GameMode.Race)) {
                player.Armor = 0u;
            }
            else {
                player.Armor = 50u;
            }
        }
        // Active block types are restored from the defaults unless the match is FreeBuild, so
        // FreeBuild keeps its current palette.
        if (GameState.IsPaused == false) {
            WorldManager.DefaultBlockTypes.CopyTo(WorldManager.ActiveBlockTypes, 0);
        }
        // Each equipment entity gets OnDeployed again for the new round.
        foreach (Entity equipment in GameSession.Equipments.Values) {
            equipment.OnDeployed();
        }
        GetLocalPlayer().RefreshHud();
        // Spleef and Race send the local skin state. Spleef also moves back to spawn, but only on
        // a fresh round.
        if (GameState.Session.Mode == GameMode.Spleef) {
            SendPlayerState();
            if (isRespawn == false) {
                ResetToSpawn();
            }
        }
        else if (GameState.Session.Mode == GameMode.Race) {
            SendPlayerState();
        }
        // Onslaught and Aim are cleared on every reset and rebuilt only for their own mode, so a
        // previous mode's objects never survive.
        Onslaught = null;
        Aim = null;
        if (GameState.Session.Mode == GameMode.Onslaught) {
            Onslaught = new ItemStyle();
        }
        // Siege spawn zones are built only when both the red and the blue trebuchet positions are
        // known.
        if ((GameState.Session.Mode == GameMode.SiegeMode) 
                    && WorldManager.TrebuchetPositions.ContainsKey(WeldaVo.Guncraft.model.BlockType.XYZ_RedTrebuchet) 
                    && WorldManager.TrebuchetPositions.ContainsKey(WeldaVo.Guncraft.model.BlockType.XYZ_BlueTrebuchet)) {
            Aim = new TrebuchetSpawnZones();
            Aim.LoadAssets();
            // For each team this finds the bounding box of all its slot points. Only Y has no
            // maximum, because the zone height is fixed at ten layers from minY. For example,
            // points (5,20,7) and (8,22,9) give x 5..8, z 7..9 and y 20..29.
            foreach (System.Collections.Generic.KeyValuePair<Team, System.Collections.Generic.List<System.Collections.Generic.List<GridPoint>>> zone in Aim.teamSlots) {
                // Minimums start at uint.MaxValue and maximums at 0. A team with no points leaves
                // min above max, so the footprint loops below do not run.
                uint minX = uint.MaxValue;
                uint minY = uint.MaxValue;
                uint minZ = uint.MaxValue;
                uint maxX = 0u;
                uint maxZ = 0u;
                foreach (System.Collections.Generic.List<GridPoint> slot in zone.Value) {
                    foreach (GridPoint point in slot) {
                        if (point.X < minX) {
                            minX = point.X;
                        }
                        if (point.X > maxX) {
                            maxX = point.X;
                        }
                        if (point.Y < minY) {
                            minY = point.Y;
                        }
                        if (point.Z < minZ) {
                            minZ = point.Z;
                        }
                        if (point.Z > maxZ) {
                            maxZ = point.Z;
                        }
                    }
                }
                // A platform layer is placed one block under the zone floor only when
                // GameState.CurrentStage equals the local team id. Each platform block is set open
                // before placement.
                if (GameState.CurrentStage == GetLocalTeamId()) {
                    for (uint x = minX; x <= maxX; x++) {
                        for (uint z = minZ; z <= maxZ; z++) {
                            GridPoint position = new GridPoint(x, minY - 1u, z);
                            BlockState platform = new BlockState(WeldaVo.Guncraft.model.BlockType.XYZ_FlagPlatform);
                            platform.SetOpen(true);
                            WorldManager.PlaceBlockAt(position, platform, BlockFace.Top, default(BlastFlags), false);
                        }
                    }
                }
                // The red team's box becomes allowedBounds and any other team's box becomes
                // exclusionBounds. Each box spans ten layers, from minY to minY+9.
                if (zone.Key == Team.XYZ_Red) {
                    Aim.allowedBounds = new Microsoft.Xna.Framework.BoundingBox(new Microsoft.Xna.Framework.Vector3(minX, minY, minZ), new Microsoft.Xna.Framework.Vector3(maxX, minY + 9u, maxZ));
                }
                else {
                    Aim.exclusionBounds = new Microsoft.Xna.Framework.BoundingBox(new Microsoft.Xna.Framework.Vector3(minX, minY, minZ), new Microsoft.Xna.Framework.Vector3(maxX, minY + 9u, maxZ));
                }
                // For every team, whatever the stage, the ten-layer column above the footprint is
                // emptied.
                for (uint x = minX; x <= maxX; x++) {
                    for (uint z = minZ; z <= maxZ; z++) {
                        for (uint y = minY; y <= minY + 9u; y++) {
                            WorldManager.SetBlockAt(x, y, z, BlockState.Empty);
                        }
                    }
                }
            }
            // The build tool's team block is set once all zones are processed.
            GetLocalPlayer().GetBuildTool().SetTeamBlock();
        }
        else if ((WorldManager.ActiveBlockTypes[0] == WeldaVo.Guncraft.model.BlockType.XYZ_RedTeamBlock) 
                    || (WorldManager.ActiveBlockTypes[0] == WeldaVo.Guncraft.model.BlockType.XYZ_BlueTeamBlock)) {
            WorldManager.DefaultBlockTypes.CopyTo(WorldManager.ActiveBlockTypes, 0);
        }
        // Volume is reset to 0 each round. In LavaSurvival it serves as the lava height for the
        // wave mesh and the underwater tint.
        GameState.Volume = 0F;
        if (GameState.Session.Mode == GameMode.LavaSurvival) {
            // The sound plays at the local player's X and Z, at the lava height.
            GameContext.Session.GetLocalPlayer().Batcher.PlayHitWallSound(new Microsoft.Xna.Framework.Vector3(GetLocalPlayer().Position.X, GameState.Volume, GetLocalPlayer().Position.Z));
            // On a LavaSurvival respawn, the local player's remaining life is set to 0 and the
            // lava notice is shown with NoticeTime 30.
            if (isRespawn) {
                GetLocalPlayer().RemainingLife = 0;
                GetLocalPlayer().ShowNotice(PlayerCharacter.PlayerNotice.XYZ_StatsLava);
                GetLocalPlayer().NoticeTime = 30F;
            }
        }
        else if (GameState.Session.Mode == GameMode.MeteorSurvival) {
            // MeteorSurvival rewrites the bottom layer (y = 0) of every chunk. Lava becomes rock,
            // and any other block is rebuilt from its type alone. Every rewritten block is set
            // open.
            foreach (Chunk chunk in WorldManager.World.Values) {
                for (byte x = 0; x < Chunk.ChunkSize.X; x++) {
                    for (byte z = 0; z < Chunk.ChunkSize.Z; z++) {
                        BlockState block = chunk.GetLocalBlock(x, 0, z, true);
                        if (block.Type == WeldaVo.Guncraft.model.BlockType.XYZ_Lava) {
                            BlockState rock = new BlockState(WeldaVo.Guncraft.model.BlockType.XYZ_Rock);
                            rock.SetOpen(true);
                            chunk.SetBlockNow(x, 0, z, rock);
                        }
                        else {
                            BlockState copy = new BlockState(block.Type);
                            copy.SetOpen(true);
                            chunk.SetBlockNow(x, 0, z, copy);
                        }
                    }
                }
            }
            // Both MeteorSurvival weapons are owned by the local player.
            BonusWeaponOne = new WeaponInstance(WeaponKind.MeteorBonus, GetLocalPlayer());
            BeaconSpawner = new WeaponInstance(WeaponKind.Beacon, GetLocalPlayer());
        }
        GetRadar().BuildScoreBoard();
        // Collect followed by WaitForPendingFinalizers forces a full collection and blocks until
        // finalizers finish, so the reset pauses here once per round.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        // A fresh round clears the loading screen. A respawn instead sets CameraSpeed to 10.
        if (isRespawn == false) {
            GameContext.GetGame().SetStatusText(ResourceStrings2.GetLoadingText());
            GameContext.GetGame().SetLoading(false);
        }
        else {
            CameraSpeed = 10F;
        }
        GameContext.GetGame().ResetElapsedTime();
        GameContext.HideMouse();
        // The loop walks a snapshot, so RemoveScreen can drop every MessagePanel without changing
        // the collection being enumerated.
        foreach (Screen screen in GameContext.GetGame().GetScreenManager().GetScreensSnapshot()) {
            if (screen is MessagePanel) {
                GameContext.GetGame().GetScreenManager().RemoveScreen(screen);
            }
        }
        // Lives come from the session's StartingLives. FrameTimer is stopped and reset so its
        // elapsed time starts from zero.
        GetLocalPlayer().Lives = GameState.Session.StartingLives;
        FrameTimer.Stop();
        FrameTimer.Reset();
    }

    /// <summary>
    /// Draws the 3D scene into SceneTarget, then switches to the scene render target and composites
    /// it through RenderUnderwaterOverlay before the HUD layers. Anything drawn before
    /// SetSceneRenderTarget lands in SceneTarget and is tinted; anything drawn after is not. It
    /// does nothing while IsActive is false.
    /// </summary>
    internal void RenderFrame(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch) {
        if (IsActive == false) {
            return;
        }
        GameContext.GetDevice().SetRenderTarget(SceneTarget);
        // The target is cleared to white and sampler 0 is set to point sampling with clamped
        // coordinates.
        GameContext.GetDevice().Clear(Microsoft.Xna.Framework.Color.White);
        GameContext.GetDevice().SamplerStates[0] = Microsoft.Xna.Framework.Graphics.SamplerState.PointClamp;
        // The arena model's world matrix is a translation to the camera position every frame, so
        // the model moves with the camera.
        foreach (Microsoft.Xna.Framework.Graphics.ModelMesh mesh in ArenaModel.Meshes) {
            foreach (Microsoft.Xna.Framework.Graphics.BasicEffect effect in mesh.Effects) {
                effect.World = Microsoft.Xna.Framework.Matrix.CreateTranslation(GameContext.Session.Camera.GetPosition());
                effect.View = GameContext.Session.Camera.GetView();
                effect.Projection = GameContext.Session.Camera.GetProjection();
            }
            mesh.Draw();
        }
        // Opaque chunk geometry is drawn before entities and transparent geometry after them, so
        // transparent blocks blend over what is behind them.
        if (Hud is ChunkRenderer) {
            ((ChunkRenderer)Hud).DrawOpaque(gameTime);
        }
        else {
            Hud.Draw(gameTime);
        }
        if (GameState.Session.Mode == GameMode.LavaSurvival) {
            RenderLavaWaves(gameTime);
        }
        Camera2.UpdateEntities(gameTime);
        UpdateEntities(gameTime);
        if (Hud is ChunkRenderer) {
            ((ChunkRenderer)Hud).DrawTransparent();
        }
        // The world boundary is drawn in SiegeMode or CaptureTheFlag when EnableBlur is set, and
        // always while paused.
        if ((((GameState.Session.Mode == GameMode.SiegeMode) 
                    || (GameState.Session.Mode == GameMode.CaptureTheFlag)) 
                    && EnableBlur) || GameState.IsPaused) {
            WorldManager.DrawBoundary();
        }
        if (GameState.IsPaused) {
            WorldManager.DrawCheckpointLabels(spriteBatch, HudFont);
        }
        // A non-spectator in Race sees only their current checkpoint, drawn with the true flag.
        // While paused, every checkpoint is drawn with false.
        if ((GameState.Session.Mode == GameMode.Race) 
                    && (GetLocalPlayer().Team != Team.XYZ_Spectator)) {
            WorldManager.DrawCheckpoint(GetLocalPlayer().CheckpointIndex, spriteBatch, true);
        }
        else if (GameState.IsPaused) {
            for (int index = 0; index < WorldManager.Checkpoints.Count; index++) {
                WorldManager.DrawCheckpoint(index, spriteBatch, false);
            }
        }
        // Siege aim zones are drawn only when they were built during ResetRound and EnableBlur is
        // off.
        if ((GameState.Session.Mode == GameMode.SiegeMode) 
                    && (Aim != null) 
                    && (EnableBlur == false)) {
            Aim.Draw(spriteBatch);
        }
        foreach (Unit unit in Camera2.Values) {
            if (unit is FlagCarrier) {
                ((FlagCarrier)unit).DrawLabel(spriteBatch);
            }
        }
        Effects.Draw(gameTime);
        GetBootstrapper().Draw(gameTime);
        if (GetLocalPlayer().Vehicle is Catapult) {
            ((Catapult)GetLocalPlayer().Vehicle).DrawAimIndicator();
        }
        // RenderEntities clears the depth buffer first, so what it draws lands on top of the
        // world.
        RenderEntities(gameTime, spriteBatch);
        GameContext.GetGame().SetSceneRenderTarget();
        RenderUnderwaterOverlay(spriteBatch);
        // Label scales are only recomputed while the local player is berserk or an Onslaught wave
        // is active.
        if (GetLocalPlayer().IsBerserk || ((Onslaught != null) 
                    && Onslaught.IsWaveActive)) {
            UpdateLabelScales();
        }
        ProjectileManager.UpdatePlayerHighlights();
        // A homing-missile lock scales its target by distance/10, clamped between 1 and 10. For
        // example, 35 units gives 3.5, 4 units gives 1 and 150 units gives 10. The target must
        // still exist in Camera2.
        if ((GetLocalPlayer().GetWeapons().Current.Data.Kind == WeaponKind.HomingMissile) 
                    && (GetLocalPlayer().LockedTargetId != -1) 
                    && Camera2.ContainsKey(GetLocalPlayer().LockedTargetId)) {
            float distance = (Camera2[GetLocalPlayer().LockedTargetId].Position - GetLocalPlayer().Position).Length();
            float scale = System.Math.Min(10F, System.Math.Max(1F, (distance / 10F)));
            Camera2[GetLocalPlayer().LockedTargetId].OnAnimate(scale);
        }
        // The radar is skipped while registering or when an update is available.
        if ((GameSession.IsRegistering == false) 
                    && (GameSession.IsUpdateAvailable == false)) {
            GetRadar().Draw(gameTime, spriteBatch);
        }
        // The paused label is centred at (640,360), the middle of the 1280x720 area the overlay
        // fills.
        if (ShowMessage) {
            spriteBatch.Begin();
            SpriteHelper.DrawLabelWithBox(spriteBatch, HudFont, ResourceStrings2.GetPausedText(), new Microsoft.Xna.Framework.Vector2(640F, 360F), (Microsoft.Xna.Framework.Color.DarkGray * 0.7F), Microsoft.Xna.Framework.Color.White, new System.Nullable<Microsoft.Xna.Framework.Color>(Microsoft.Xna.Framework.Color.Black));
            spriteBatch.End();
        }
        // The input overlay is drawn only for the host with chat open.
        if (Config.IsHost && GetLocalPlayer().IsChatOpen) {
            GameState.CurrentInput.DrawOverlay(gameTime, spriteBatch);
        }
    }

    /// <summary>
    /// When not paused, players who cannot spawn, or every player while IsCollisionEnabled is set,
    /// are marked eliminated. Live, unpaused players in third-person view get their update and
    /// model refresh here. A paused player is also marked eliminated. Projectiles are processed
    /// before movement, and movement runs only for players still live and unpaused.
    /// </summary>
    internal void UpdateEntities(Microsoft.Xna.Framework.GameTime gameTime) {
        foreach (PlayerCharacter player in Players.Values) {
            if (GameState.IsPaused == false) {
                if ((player.CanSpawn == false) || IsCollisionEnabled) {
                    player.IsEliminated = true;
                }
            }
            if ((player.IsPaused == false) 
                        && (player.IsEliminated == false)) {
                if (player.Animator.GetViewMode() == CameraMode.XYZ_ThirdPerson) {
                    player.OnUpdate(gameTime);
                    player.UpdateModel();
                }
            }
            else {
                player.IsEliminated = true;
            }
        }
        ProjectileManager.DrawProjectiles(gameTime);
        foreach (PlayerCharacter player in Players.Values) {
            if ((player.IsPaused == false) 
                        && (player.IsEliminated == false)) {
                player.UpdateMovement(gameTime);
            }
        }
    }

    /// <summary>
    /// Clears only depth, so this pass draws over the finished scene. Live, unpaused players whose
    /// view mode equals default(CameraMode) are updated here, complementing the third-person
    /// players handled in UpdateEntities.
    /// </summary>
    internal void RenderEntities(Microsoft.Xna.Framework.GameTime gameTime, Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch) {
        GameContext.GetDevice().Clear(Microsoft.Xna.Framework.Graphics.ClearOptions.DepthBuffer, Microsoft.Xna.Framework.Color.Blue, 1F, 0);
        GetBootstrapper().DrawForeground(gameTime);
        foreach (PlayerCharacter player in Players.Values) {
            if ((player.IsPaused == false) 
                        && (player.IsEliminated == false) 
                        && (player.Animator.GetViewMode() == default(CameraMode))) {
                player.OnUpdate(gameTime);
                player.UpdateModel();
            }
        }
        ProjectileManager.DrawPendingProjectiles(gameTime);
        // A living, non-spectator local player outside a Crate draws their own weapon icon, and
        // the spectator case below is skipped.
        if ((GetLocalPlayer().IsDeadState == false) 
                    && (GetLocalPlayer().Team != Team.XYZ_Spectator) 
                    && ((GetLocalPlayer().Vehicle is Crate) == false)) {
            GetLocalPlayer().GetWeapons().DrawWeaponIcon(spriteBatch);
            return;
        }
        // Otherwise, when the local player is not on foot, the spectated player's icon is drawn,
        // but only if that player exists and is zoomed.
        if ((GetLocalPlayer().IsOnFoot() == false) 
                    && Players.ContainsKey(GetLocalPlayer().GetSpectatedId()) 
                    && Players[GetLocalPlayer().GetSpectatedId()].GetWeapons().IsZoomed) {
            Players[GetLocalPlayer().GetSpectatedId()].GetWeapons().DrawWeaponIcon(spriteBatch);
        }
    }

    /// <summary>
    /// Composites SceneTarget onto the current target as a 1280x720 quad. Tints are checked in
    /// order: berserk red first, then teal when the camera is inside a water block, then orange-red
    /// in LavaSurvival when the camera is at or below Volume. With none of these, the effect is
    /// null and the tint white, so the scene is copied unchanged.
    /// </summary>
    internal void RenderUnderwaterOverlay(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch) {
        Microsoft.Xna.Framework.Graphics.Effect effect = null;
        Microsoft.Xna.Framework.Color tint = Microsoft.Xna.Framework.Color.White;
        if (GetLocalPlayer().IsBerserk) {
            effect = OverlayEffect;
            tint = Microsoft.Xna.Framework.Color.Red;
        }
        else if (WorldManager.GetBlockAt(Camera.GetPosition()).Type == WeldaVo.Guncraft.model.BlockType.XYZ_Water) {
            effect = OverlayEffect;
            tint = new Microsoft.Xna.Framework.Color(53, 127, 146);
        }
        else if ((GameState.Session.Mode == GameMode.LavaSurvival) 
                    && (Camera.GetPosition().Y <= GameState.Volume)) {
            effect = OverlayEffect;
            tint = Microsoft.Xna.Framework.Color.OrangeRed;
        }
        spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, null, null, null, null, effect);
        spriteBatch.Draw(SceneTarget, new Microsoft.Xna.Framework.Rectangle(0, 0, 1280, 720), tint);
        spriteBatch.End();
    }

    /// <summary>
    /// Outside Onslaught, every other live, unpaused, non-spectator player is scaled by distance
    /// from the camera. When IsEnabledForMode is true, this is limited to players on other teams.
    /// In Onslaught only PathWalker and BossEnemy units are scaled, by distance from the local
    /// player. Both use the clamp of distance/10 between 1 and 10.
    /// </summary>
    internal void UpdateLabelScales() {
        if (GameState.Session.Mode != GameMode.Onslaught) {
            foreach (PlayerCharacter player in Players.Values) {
                if (player == GetLocalPlayer()) {
                    continue;
                }
                if ((player.IsEliminated == false) 
                            && (player.IsPaused == false)) {
                    if ((GameState.Session.IsEnabledForMode() == false) 
                                || (player.Team != GetLocalPlayer().Team)) {
                        if (player.Team != Team.XYZ_Spectator) {
                            Microsoft.Xna.Framework.Vector3 offset = (player.Position - Camera.GetPosition());
                            float distance = offset.Length();
                            player.OnAnimate(System.Math.Min(10F, System.Math.Max(1F, (distance / 10F))));
                        }
                    }
                }
            }
        }
        else {
            foreach (Unit unit in Camera2.Values) {
                if ((unit is PathWalker) 
                            || (unit is BossEnemy)) {
                    float distance = (unit.Position - GetLocalPlayer().Position).Length();
                    unit.OnAnimate(System.Math.Min(10F, System.Math.Max(1F, (distance / 10F))));
                }
            }
        }
    }

    /// <summary>
    /// Builds a box of eight vertices that reaches 200 units past the world bounds on each side.
    /// The top is at Volume and the bottom at 0. Texture coordinates repeat every 16 units, so a
    /// world 600 units wide gets (600+400)/16 = 62.5 repeats across X.
    /// </summary>
    internal void RenderLavaWaves(Microsoft.Xna.Framework.GameTime gameTime) {
        BillboardVertices.Clear();
        float repeatX = ((WorldManager.WorldBounds.Max.X - WorldManager.WorldBounds.Min.X) + 400F) / 16F;
        float repeatZ = ((WorldManager.WorldBounds.Max.Z - WorldManager.WorldBounds.Min.Z) + 400F) / 16F;
        BillboardVertices.Add(new BillboardVertex(new Microsoft.Xna.Framework.Vector3(WorldManager.WorldBounds.Min.X - 200F, GameState.Volume, WorldManager.WorldBounds.Min.Z - 200F), new Microsoft.Xna.Framework.Vector2(0F, 0F), 1F, new Microsoft.Xna.Framework.Vector3(1.2F, 1F, 1F)));
        BillboardVertices.Add(new BillboardVertex(new Microsoft.Xna.Framework.Vector3(WorldManager.WorldBounds.Max.X + 200F, GameState.Volume, WorldManager.WorldBounds.Min.Z - 200F), new Microsoft.Xna.Framework.Vector2(repeatX, 0F), 1F, new Microsoft.Xna.Framework.Vector3(1.2F, 1F, 1F)));
        BillboardVertices.Add(new BillboardVertex(new Microsoft.Xna.Framework.Vector3(WorldManager.WorldBounds.Min.X - 200F, GameState.Volume, WorldManager.WorldBounds.Max.Z + 200F), new Microsoft.Xna.Framework.Vector2(0F, repeatZ), 1F, new Microsoft.Xna.Framework.Vector3(1.2F, 1F, 1F)));
        BillboardVertices.Add(new BillboardVertex(new Microsoft.Xna.Framework.Vector3(WorldManager.WorldBounds.Max.X + 200F, GameState.Volume, WorldManager.WorldBounds.Max.Z + 200F), new Microsoft.Xna.Framework.Vector2(repeatX, repeatZ), 1F, new Microsoft.Xna.Framework.Vector3(1.2F, 1F, 1F)));
        BillboardVertices.Add(new BillboardVertex(new Microsoft.Xna.Framework.Vector3(WorldManager.WorldBounds.Min.X - 200F, 0F, WorldManager.WorldBounds.Min.Z - 200F), new Microsoft.Xna.Framework.Vector2(0F, 0F), 1F, new Microsoft.Xna.Framework.Vector3(1.2F, 1F, 1F)));
        BillboardVertices.Add(new BillboardVertex(new Microsoft.Xna.Framework.Vector3(WorldManager.WorldBounds.Max.X + 200F, 0F, WorldManager.WorldBounds.Min.Z - 200F), new Microsoft.Xna.Framework.Vector2(repeatX, 0F), 1F, new Microsoft.Xna.Framework.Vector3(1.2F, 1F, 1F)));
        BillboardVertices.Add(new BillboardVertex(new Microsoft.Xna.Framework.Vector3(WorldManager.WorldBounds.Min.X - 200F, 0F, WorldManager.WorldBounds.Max.Z + 200F), new Microsoft.Xna.Framework.Vector2(0F, repeatZ), 1F, new Microsoft.Xna.Framework.Vector3(1.2F, 1F, 1F)));
        BillboardVertices.Add(new BillboardVertex(new Microsoft.Xna.Framework.Vector3(WorldManager.WorldBounds.Max.X + 200F, 0F, WorldManager.WorldBounds.Max.Z + 200F), new Microsoft.Xna.Framework.Vector2(repeatX, repeatZ), 1F, new Microsoft.Xna.Framework.Vector3(1.2F, 1F, 1F)));
        // Thirty indices make ten triangles: two for the top face and two for each of the four
        // sides. There is no bottom face, which matches the counts of 8 vertices and 10 primitives
        // passed to the draw call below.
        QuadIndexData = new short[] {
                0,
                1,
                2,
                2,
                1,
                3,
                0,
                4,
                5,
                0,
                5,
                1,
                5,
                3,
                1,
                5,
                7,
                3,
                2,
                3,
                7,
                2,
                7,
                6,
                2,
                6,
                4,
                2,
                4,
                0};
        // The vertex array is read through VertexDataField, and SetData uploads exactly the first
        // 8 elements, so any extra length in that array is ignored.
        BillboardVertex[] vertices = (BillboardVertex[])VertexDataField.GetValue(BillboardVertices);
        QuadVertices.SetData(vertices, 0, 8);
        QuadIndices.SetData(QuadIndexData, 0, QuadIndexData.Length);
        // Depth and blend states are saved first and restored after the passes, so later draws
        // keep the states they expect.
        Microsoft.Xna.Framework.Graphics.DepthStencilState previousDepth = GameContext.GetDevice().DepthStencilState;
        Microsoft.Xna.Framework.Graphics.BlendState previousBlend = GameContext.GetDevice().BlendState;
        GameContext.GetDevice().DepthStencilState = Microsoft.Xna.Framework.Graphics.DepthStencilState.Default;
        GameContext.GetDevice().BlendState = Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend;
        // The effect receives the camera view and projection, the water texture, the world
        // background colour and total game time in seconds. Each parameter is looked up by a
        // resolved resource string.
        WaterEffect.Parameters[ResourceStrings.ResolveString(474084930)].SetValue(GameContext.Session.Camera.GetView());
        WaterEffect.Parameters[ResourceStrings.ResolveString(474084949)].SetValue(GameContext.Session.Camera.GetProjection());
        WaterEffect.Parameters[ResourceStrings.ResolveString(474084966)].SetValue(WaterTexture);
        WaterEffect.Parameters[ResourceStrings.ResolveString(474084981)].SetValue(WorldManager.BackgroundColor);
        WaterEffect.Parameters[ResourceStrings.ResolveString(474084868)].SetValue((float)gameTime.TotalGameTime.TotalSeconds);
        GameContext.GetDevice().SetVertexBuffer(QuadVertices);
        GameContext.GetDevice().Indices = QuadIndices;
        foreach (Microsoft.Xna.Framework.Graphics.EffectPass pass in WaterEffect.CurrentTechnique.Passes) {
            pass.Apply();
            GameContext.GetDevice().DrawIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, 0, 0, 8, 0, 10);
        }
        GameContext.GetDevice().DepthStencilState = previousDepth;
        GameContext.GetDevice().BlendState = previousBlend;
    }

    /// <summary>
    /// Draws a vertex-coloured marker model with its own orthographic 40 by 22.5 projection, whose
    /// 16:9 proportions match the 1280x720 overlay. It returns early when either buffer is missing.
    /// The model spins at yaw t, pitch 1.7t and roll 0.9t for total seconds t. It is placed at
    /// (10,0,-20), which sits inside the 0.1 to 40 depth range of a camera at the origin looking
    /// forward.
    /// </summary>
    internal void RenderPreviewModel(Microsoft.Xna.Framework.GameTime gameTime) {
        if ((MarkerVertices == null) 
                    || (MarkerIndices == null)) {
            return;
        }
        Microsoft.Xna.Framework.Graphics.DepthStencilState previousDepth = GameContext.GetDevice().DepthStencilState;
        Microsoft.Xna.Framework.Graphics.BlendState previousBlend = GameContext.GetDevice().BlendState;
        GameContext.GetDevice().DepthStencilState = Microsoft.Xna.Framework.Graphics.DepthStencilState.Default;
        GameContext.GetDevice().BlendState = Microsoft.Xna.Framework.Graphics.BlendState.AlphaBlend;
        MarkerEffect.LightingEnabled = false;
        MarkerEffect.TextureEnabled = false;
        MarkerEffect.VertexColorEnabled = true;
        MarkerEffect.Projection = Microsoft.Xna.Framework.Matrix.CreateOrthographic(40F, 22.5F, 0.1F, 40F);
        MarkerEffect.View = Microsoft.Xna.Framework.Matrix.CreateLookAt(Microsoft.Xna.Framework.Vector3.Zero, Microsoft.Xna.Framework.Vector3.Forward, Microsoft.Xna.Framework.Vector3.Up);
        MarkerEffect.World = (Microsoft.Xna.Framework.Matrix.CreateFromYawPitchRoll((float)gameTime.TotalGameTime.TotalSeconds, ((float)gameTime.TotalGameTime.TotalSeconds 
                        * 1.7F), ((float)gameTime.TotalGameTime.TotalSeconds 
                        * 0.9F)) 
                    * Microsoft.Xna.Framework.Matrix.CreateTranslation(new Microsoft.Xna.Framework.Vector3(10F, 0F, -20F)));
        GameContext.GetDevice().SetVertexBuffer(MarkerVertices);
        GameContext.GetDevice().Indices = MarkerIndices;
        foreach (Microsoft.Xna.Framework.Graphics.EffectPass pass in MarkerEffect.CurrentTechnique.Passes) {
            pass.Apply();
            // The primitive count is IndexCount/3, which assumes the index buffer holds whole
            // triangles.
            GameContext.GetDevice().DrawIndexedPrimitives(Microsoft.Xna.Framework.Graphics.PrimitiveType.TriangleList, 0, 0, MarkerVertices.VertexCount, 0, (MarkerIndices.IndexCount 
                            / 3));
        }
        GameContext.GetDevice().DepthStencilState = previousDepth;
        GameContext.GetDevice().BlendState = previousBlend;
    }

    /// <summary>
    /// Sends byte 22, the team id, and the HasCustomSkin flag. Then it sends the custom skin id, or
    /// the skin as a byte, or 0 when the skin is CraftyTron and the user is not a preorder owner.
    /// The message goes reliable-ordered on channel 3.
    /// </summary>
    internal void SendPlayerState() {
        Lidgren.Network.NetOutgoingMessage message = Client.CreateMessage();
        message.Write((byte)22);
        message.Write(GetLocalTeamId());
        message.Write(GetLocalPlayer().CurrentClass.HasCustomSkin);
        if (GetLocalPlayer().CurrentClass.HasCustomSkin) {
            message.Write(GetLocalPlayer().CurrentClass.CustomSkinId);
        }
        else if (GameSession.IsPreorderOwner || (GetLocalPlayer().CurrentClass.Skin != AcquisitionMethod.CraftyTron)) {
            message.Write((byte)GetLocalPlayer().CurrentClass.Skin);
        }
        else {
            message.Write((byte)0);
        }
        SendMessage(message, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 3);
    }

    /// <summary>
    /// Runs its spawn pass only once while AreSpawnsLoaded is false. Players that SpawnPlayer
    /// skipped are not retried by this method afterwards.
    /// </summary>
    internal void SpawnPendingPlayers() {
        if (AreSpawnsLoaded == false) {
            foreach (PlayerCharacter player in Players.Values) {
                SpawnPlayer(player);
            }
            AreSpawnsLoaded = true;
        }
    }

    /// <summary>
    /// Refuses under the same condition that UpdateEntities uses to eliminate players, so a refused
    /// player stays eliminated. Otherwise it clears the eliminated and dead flags. The local player
    /// gets a reset view in first person, while everyone else goes to third person, the mode
    /// UpdateEntities updates.
    /// </summary>
    internal void SpawnPlayer(PlayerCharacter player) {
        if ((player.CanSpawn == false) 
                    || IsCollisionEnabled) {
            return;
        }
        player.IsEliminated = false;
        player.IsDeadState = false;
        if (player == GetLocalPlayer()) {
            player.ResetView();
            player.Animator.SetViewMode(CameraMode.XYZ_FirstPerson);
        }
        else {
            player.Animator.SetViewMode(CameraMode.XYZ_ThirdPerson);
        }
    }
}
