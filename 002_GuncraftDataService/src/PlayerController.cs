/*
 * Runs one player's movement each frame: gravity, pushing out of blocks, walking and air control,
 * jumps, automatic step-ups, fall and lava damage, camera placement and teleports between paired
 * block cells. Update is the entry point. It either pulls the player toward a retracting grapple
 * anchor or calls UpdateMovement, which runs ApplyPhysics, then HandleLanding while feet or head
 * overlap a solid or Up block, then UpdateWalking (which moves through TryMove) and
 * HandleGroundContact. The fields moveVelocity, extraVelocity, hasLanded, isStepping and
 * stepBaseHeight carry state across these calls and across frames. lavaHandled stays set until
 * ResetLavaState is called.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

internal class PlayerController : ModeRule
{
    /// <summary>
    /// Multiplied by the session and modifier factors in GetMoveSpeed. HandleLanding resets it from
    /// GetDefaultBaseSpeed on every contact frame.
    /// </summary>
    private float baseSpeed;
    /// <summary>
    /// Horizontal walking velocity in units per second. UpdateWalking applies it each frame through
    /// TryMove, and it is zeroed on frames where feet or head overlap a solid or Up block.
    /// </summary>
    internal Vector3 moveVelocity;
    /// <summary>
    /// Acceleration accumulator. ApplyPhysics adds gravity to it, folds it into Velocity scaled by
    /// elapsed seconds, and then clears it on every call.
    /// </summary>
    internal Vector3 extraVelocity;
    /// <summary>
    /// Latch so the below-lava-level kill in Update fires only once. It also blocks the
    /// survival-mode elimination in HandleLanding, and only ResetLavaState clears it.
    /// </summary>
    private bool lavaHandled;
    /// <summary>
    /// Cleared by HandleLanding and set on frames with no solid or Up overlap, or after a jump.
    /// While it is set, and the player is neither flying nor stepping, UpdateWalking accelerates
    /// moveVelocity gradually instead of replacing it.
    /// </summary>
    internal bool hasLanded;
    /// <summary>
    /// Set by TryMove on an automatic step-up. It is cleared once Position.Y drops below
    /// stepBaseHeight or on landing.
    /// </summary>
    internal bool isStepping;
    /// <summary>
    /// Truncated Y at the start of a step-up. The byte cast keeps only the low 8 bits of larger
    /// heights.
    /// </summary>
    internal byte stepBaseHeight;

    /// <summary>
    /// Shared by every instance. HandleGroundContact uses it to make autopilot players jump with a
    /// 0.008 chance per frame.
    /// </summary>
    protected static readonly Random RandomSource = new Random();

    internal PlayerController(PlayerCharacter owner)
        : base(owner)
    {
    }

    /// <summary>
    /// Returns 6 when the Jetpack modifier flag is present, otherwise 0.5.
    /// </summary>
    internal float GetFlightSpeed()
    {
        if ((this.Owner).FireRate.ContainsModifierFlag(LocalizedEntry.ModifierFlag.Jetpack))
        {
            return (float)(6.0);
        }
        else
        {
            return (float)(0.5);
        }
    }

    internal float GetMoveSpeed()
    {
        // Builds a multiplier and scales baseSpeed by it. Example: session scale 1, combined speed
        // 1.2 and a sword give 1.5; with baseSpeed 6 the result is 9, before any sprint factor.
        float speed = (GameState.Session).MoveSpeedScale;
        // Weapon and modifier speed factors apply only in the Default mode; other modes use the
        // session scale alone.
        if (((Owner).GetMode()) == PlayerMode.Default)
        {
            speed *= (Owner).FireRate.GetCombinedSpeed();
            if ((((Owner).CurrentWeapon).Data.Kind == WeaponKind.Sword) || (((Owner).CurrentWeapon).Data.Kind == WeaponKind.BeamSaber))
            {
                speed *= (float)(1.25);
            }
        }
        // The sprint factor needs sprinting, no vehicle, and binding 6 held, which is the same
        // binding UpdateWalking reads as forward.
        if ((((Owner).IsSprinting) && ((Owner).Vehicle == null)) && (InputBindings.IsBinding6PressedAlt()))
        {
            speed *= (Owner).FireRate.GetCombinedRatio();
        }
        return (baseSpeed) * speed;
    }

    internal void SetBaseSpeed(float speed)
    {
        baseSpeed = speed;
    }

    /// <summary>
    /// Per-frame entry point. It handles grapple retraction or normal movement, then camera sync,
    /// the lava-level kill and block-pair teleports, in that order.
    /// </summary>
    internal override void Update(GameTime gameTime, bool acceptInput)
    {
        // A hover drone in Race mode skips all of this method, including camera and teleports.
        if (((GameState.Session).Mode == GameMode.Race) && ((Owner).Vehicle is HoverDroneVehicle))
        {
            return;
        }
        // Without a grapple, any carried-object state is cleared, so the retract branch below
        // never dereferences a null Grapple.
        if (((Owner).Grapple == null) && ((Owner).CarriedObjectState != PlayerModel.None))
        {
            (Owner).CarriedObjectState = PlayerModel.None;
        }
        // Retracting: the player moves toward the anchor at the grapple's scaled size per second.
        // Movement stops once the distance is at most sqrt(3), about 1.73 units.
        if (((Owner).CarriedObjectState) == PlayerModel.Retracting)
        {
            Vector3 startPosition = (Owner).Position;
            Vector3 toAnchor = ((Owner).Grapple.Position - (Owner).Position);
            if ((toAnchor.LengthSquared()) > 3f)
            {
                (Owner).Position = ((Owner).Position + (((float)((gameTime).ElapsedGameTime.TotalSeconds)) * (((Owner).Grapple).Definition.Stats.GetScaledSize() * Vector3.Normalize(toAnchor))));
            }
            // After the pull, every hitbox sphere is tested against the world. A contact releases
            // the grapple, stops motion and restores the pre-pull position, so the pull never ends
            // inside blocks.
            Matrix world = (Owner).GetWorldMatrix();
            foreach (Hitbox hitbox in (Owner).OverlayPrimitives)
            {
                BoundingSphere sphere = hitbox.Sphere.Transform(world);
                if ((WorldManager.GetSphereContactNormal(sphere, IsEnabled)) == null)
                {
                    continue;
                }
                GameState2.Log.Write(ResourceStrings.ResolveString(474073389));
                (Owner).SetGrappling(false);
                moveVelocity = Vector3.Zero;
                (Owner).Velocity.Y = 0f;
                (Owner).Position = startPosition;
            }
            ((Owner).Animator).UpdateWorldMatrix();
        }
        else
        {
            // While paused with a menu open, movement is still simulated but input is ignored.
            if ((GameState.IsPaused) && ((Owner).IsMenuOpen))
            {
                this.UpdateMovement(gameTime, false);
            }
            else
            {
                this.UpdateMovement(gameTime, acceptInput);
            }
        }
        // The camera follows only a living, non-spectator player on foot. The camera yaw, wrapped
        // to [-π, π], becomes the player's yaw, and the camera pitch is written to Scale.
        if (((Owner).Vehicle == null) && (!(Owner).IsDeadState) && ((Owner).Team != Team.XYZ_Spectator))
        {
            this.UpdateCamera();
            (Owner).Yaw = MathHelper.WrapAngle((GameContext.Session.Camera).GetYaw());
            (Owner).Scale = (GameContext.Session.Camera).GetPitch();
        }
        // Falling below the lava level kills instantly and sets burning, once per lavaHandled
        // latch. This needs a third-person model, a living player and a non-spectator team.
        if ((((((Owner).Animator.ThirdPersonPlayer != null) && (!((Owner).IsDeadState))) && (((Owner).Team) != Team.XYZ_Spectator)) && (ModeRule.IsBelowLavaLevel(Owner))) && (!(lavaHandled)))
        {
            (Owner).RemainingLife = 0;
            (Owner).IsBurning = true;
            lavaHandled = true;
            if (((Owner).CarriedObjectState) != PlayerModel.None)
            {
                GameState2.Log.Write(ResourceStrings.ResolveString(474073318));
                (Owner).SetGrappling(false);
            }
            // Rumble is sent only for gamepad input; the active input value is cast straight to a
            // PlayerIndex.
            if (InputBindings.ActivePlayer != InputMode.KeyboardMouse)
            {
                VibrationManager.Vibrate((PlayerIndex)(InputBindings.ActivePlayer), 0.75f, 0.75f, 3f);
            }
        }
        // Teleports: each Item1 cell is an entry and each Item2 cell an exit. An entry matches
        // when its X and Z equal the truncated position and its Y lies between the feet and head
        // cells inclusive.
        if (!(GameState.IsPaused))
        {
            GridPoint feetPoint = new GridPoint((Owner).GetPosition());
            GridPoint headPoint = new GridPoint((Owner).GetHeadPosition());
            foreach (Tuple<List<GridPoint>, List<GridPoint>> pair in WorldManager.BlockPairs)
            {
                // Pairs with no exits are skipped, since no random exit could be chosen.
                if ((pair.Item2.Count) == 0)
                {
                    continue;
                }
                foreach (GridPoint source in pair.Item1)
                {
                    // The player keeps its offset within the cell. Position (10.4,5.2,3.7) with
                    // entry (10,5,3) and exit (20,8,1) lands at (20.4,8.2,1.7).
                    if ((source.X == (uint)((Owner).Position.X)) && (source.Z == (uint)((Owner).Position.Z)) && (source.Y >= feetPoint.Y) && (source.Y <= headPoint.Y))
                    {
                        (Owner).Position = (pair.Item2[GameState2.RandomSource.Next(pair.Item2.Count)]).ToVector3() + ((Owner).Position - source.ToVector3());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Physics runs before any block lookup, so the checks below see this frame's integrated
    /// position.
    /// </summary>
    protected internal virtual void UpdateMovement(GameTime gameTime, bool acceptInput)
    {
        ApplyPhysics((float)((gameTime).ElapsedGameTime.TotalSeconds));
        Vector3 feet = (Owner).GetPosition();
        Vector3 head = (Owner).GetHeadPosition();
        BlockState feetBlock = WorldManager.GetBlockAt(feet);
        BlockState headBlock = WorldManager.GetBlockAt(head);
        // Overlapping a solid or Up block counts as ground contact: landing logic runs and
        // horizontal walk velocity is dropped.
        if ((TileTable.Tiles[(byte)feetBlock.Type].IsSolid) || (TileTable.Tiles[(byte)headBlock.Type].IsSolid) || (feetBlock.Type == WeldaVo.Guncraft.model.BlockType.Up) || (headBlock.Type == WeldaVo.Guncraft.model.BlockType.Up))
        {
            HandleLanding(feet, (float)((gameTime).ElapsedGameTime.TotalSeconds));
            moveVelocity = Vector3.Zero;
        }
        else
        {
            if (!(hasLanded))
            {
                hasLanded = true;
            }
        }
        // A step-up ends once the player sinks below the height it started from.
        if (((Owner).Position.Y) < (float)(stepBaseHeight))
        {
            isStepping = false;
        }
        // Falling below Y -30 drains life to zero and stops vertical motion.
        if ((feet.Y) < -30f)
        {
            (Owner).IsRespawning = false;
            (Owner).RemainingLife = 0;
            (Owner).Velocity.Y = 0f;
        }
        // Inside an Up block the vertical speed is fixed at ±17/6 (about 2.83) units per second.
        // Holding binding 11 moves down.
        if ((feetBlock.Type == WeldaVo.Guncraft.model.BlockType.Up) || (headBlock.Type == WeldaVo.Guncraft.model.BlockType.Up))
        {
            if (InputBindings.IsBinding11Pressed())
            {
                (Owner).Velocity.Y = -17f / 6f;
            }
            else
            {
                (Owner).Velocity.Y = 17f / 6f;
            }
        }
        // The timer runs only while the feet are outside solid blocks. HandleGroundContact reads
        // ElapsedMilliseconds against 1500 to set the dead state.
        if (TileTable.Tiles[(byte)feetBlock.Type].IsSolid)
        {
            (Owner).IsTimerRunning = false;
            (Owner).ElapsedMilliseconds = 0;
        }
        else
        {
            (Owner).IsTimerRunning = true;
        }
        // Walking always runs; jump and ground-contact handling run only when input is accepted.
        UpdateWalking(gameTime, feet, acceptInput);
        if (acceptInput)
        {
            HandleGroundContact(feet);
        }
        Vector3 clampedPosition;
        // The final position check uses walk velocity plus physics velocity together.
        if (TryClampPosition((Owner).Position, (moveVelocity + (Owner).Velocity), out clampedPosition))
        {
            (Owner).Position = clampedPosition;
            ((Owner).Animator).UpdateWorldMatrix();
        }
    }

    /// <summary>
    /// Integrates gravity and velocity for one step, pushes the player back out of solid blocks,
    /// then resolves the first hitbox contact.
    /// </summary>
    internal virtual void ApplyPhysics(float elapsedSeconds)
    {
        // The inverse of the elapsed time turns a penetration depth into a per-second correction
        // speed. A zero step forces it to 0 and logs, avoiding an infinite value.
        float inverseElapsed = (1f / (elapsedSeconds));
        if ((elapsedSeconds) == 0f)
        {
            inverseElapsed = 0;
            GameState2.Log.Write(ResourceStrings.ResolveString(474073236));
        }
        if (!((Owner).IsRespawning))
        {
            // Gravity is -15 × session scale per second, skipped while respawning. At dt 1/60 and
            // scale 1, vertical velocity drops by 0.25 per frame.
            extraVelocity.Y += -15f * (GameState.Session).GravityScale;
        }
        (Owner).Velocity += (extraVelocity * (elapsedSeconds));
        bool touching;
        Vector3 correction;
        Matrix world;
        Vector3 feet = (Owner).GetPosition();
        Vector3 head = (Owner).GetHeadPosition();
        BlockState feetBlock = WorldManager.GetBlockAt(feet);
        BlockState headBlock = WorldManager.GetBlockAt(head);
        float penetration = 0f;
        float direction = 1f;
        // Penetration is negative inside a block. Feet at 4.3 give 4.3 − 5 = −0.7 with an upward
        // push; head at 7.6 gives 7 − 7.6 = −0.6 with a downward push. An exact integer gives 0
        // and no push.
        if (TileTable.Tiles[(byte)feetBlock.Type].IsSolid)
        {
            penetration = (float)((feet.Y) - (Math.Ceiling(feet.Y)));
            direction = 1f;
        }
        else
        {
            if (TileTable.Tiles[(byte)headBlock.Type].IsSolid)
            {
                penetration = (float)((Math.Floor(head.Y)) - head.Y);
                direction = -1f;
            }
        }
        if ((penetration) < 0f)
        {
            // When the combined value is negative, the velocity becomes −push × direction.
            // Example: pen −0.7 and dt 1/60 give push −8.28, so feet penetration sets Velocity.Y
            // to +8.28. A player already moving out faster is left alone.
            float push = ((0.2f * (penetration + 0.01f)) * inverseElapsed);
            float towardVelocity = (((Owner).Velocity.Y) * direction);
            float corrected = (towardVelocity + push);
            if ((corrected) < 0f)
            {
                float adjustment = (corrected * direction);
                (Owner).Velocity.Y -= adjustment;
            }
        }
        (Owner).Position += ((Owner).Velocity * (elapsedSeconds));
        (Owner).Velocity *= (0.995f);
        extraVelocity = Vector3.Zero;
        ((Owner).Animator).UpdateWorldMatrix();
        // Only the first hitbox with a contact is resolved; its normal is subtracted from the
        // position.
        touching = false;
        correction = Vector3.Zero;
        world = (Owner).GetWorldMatrix();
        foreach (Hitbox hitbox in (Owner).OverlayPrimitives)
        {
            BoundingSphere sphere = hitbox.Sphere.Transform(world);
            Vector3? contact = (WorldManager.GetSphereContactNormal(sphere, IsEnabled));
            if ((contact) != null)
            {
                touching = true;
                correction += contact.Value;
                // Upward motion stops when the block just beyond the sphere top, offset by the
                // contact normal, is solid.
                if ((((Owner).Velocity.Y) > 0f) && (TileTable.Tiles[(byte)WorldManager.GetBlockAt((sphere.Center + (Vector3.Up * sphere.Radius)) + contact.Value).Type].IsSolid))
                {
                    (Owner).Velocity.Y = 0f;
                }
                break;
            }
        }
        if (touching)
        {
            (Owner).Position -= correction;
            ((Owner).Animator).UpdateWorldMatrix();
        }
    }

    /// <summary>
    /// Tries to shift the player by delta. It returns true only when the full horizontal delta is
    /// applied; otherwise it may perform a step-up but still returns false.
    /// </summary>
    private bool TryMove(Vector3 delta, float elapsedSeconds)
    {
        // The original delta is kept so the check further down can tell whether any contact
        // changed X or Z.
        Vector3 requested = (delta);
        float length = (delta).Length();
        Vector3 direction = delta;
        direction.Normalize();
        // A look-ahead point 0.6 beyond the move is used for object blocking and step-up probes.
        direction *= (length + 0.6f);
        // Hitboxes are tested at the candidate position; each opposing contact is peeled off both
        // the test matrix and delta.
        Matrix world = ((Owner).GetWorldMatrix()) * (Matrix.CreateTranslation(delta));
        foreach (Hitbox hitbox in (Owner).OverlayPrimitives)
        {
            BoundingSphere sphere = hitbox.Sphere.Transform(world);
            Vector3? contact = WorldManager.GetSphereContactNormal(sphere, IsEnabled);
            if (((contact) != null) && ((Vector3.Dot(contact.Value, delta)) > 0f))
            {
                world *= Matrix.CreateTranslation(-contact.Value);
                delta -= contact.Value;
                Vector3 contactPoint = (sphere.Center + (Vector3.Normalize(contact.Value) * sphere.Radius));
                BlockState block = WorldManager.GetBlockAt(contactPoint);
                // Touching lava through a contact burns unless the mode is FreeBuild or the player
                // is stunned. Spleef kills at once; other modes take truncated dt×100, so dt 1/60
                // gives 1 point per frame.
                if ((block.Type == WeldaVo.Guncraft.model.BlockType.XYZ_Lava) && ((GameState.Session).Mode != GameMode.FreeBuild) && ((Owner).StunTime <= 0f))
                {
                    if (((GameState.Session).Mode) != GameMode.Spleef)
                    {
                        (Owner).RemainingLife -= (int)(elapsedSeconds * 100f);
                    }
                    else
                    {
                        (Owner).RemainingLife = 0;
                    }
                    (Owner).IsCountingDown = false;
                    (Owner).IsBurning = true;
                    PlayerCharacter.PlayerMarker.AddParticle(Owner.GetPosition(), Vector3.Zero);
                    if (((Owner).RemainingLife) <= 0)
                    {
                        (Owner).RemainingLife = 0;
                        PlayerCharacter.PlayerMarker.AddParticle(Owner.GetPosition(), Vector3.Zero);
                    }
                }
            }
        }
        Vector3 target = (Owner).Position + direction;
        Vector3 targetBelow = target + new Vector3(0f, -1.4f, 0f);
        // The move is accepted only if no contact altered X or Z, no object occupies the
        // look-ahead, and the destination cell is not solid.
        if ((requested.X == delta.X) && (requested.Z == delta.Z) && (!(IsBlockedByObject(target))) && (!(TileTable.Tiles[(byte)WorldManager.GetBlockAt((Owner).Position + delta).Type].IsSolid)))
        {
            (Owner).Position = (Owner).Position + delta;
            ((Owner).Animator).UpdateWorldMatrix();
            return true;
        }
        // Auto step-up needs sprinting, forward held, and no upward motion above 0.01.
        if (((Owner).IsSprinting) && (InputBindings.IsBinding6PressedAlt()) && (((Owner).Velocity.Y) < 0.01f))
        {
            // The probe at 1.4 below the look-ahead must be solid, the two cells above it and the
            // cell above the head must be free.
            BlockState aboveStep = WorldManager.GetBlockAt(targetBelow + new Vector3(0f, 1f, 0f));
            BlockState twoAboveStep = WorldManager.GetBlockAt(targetBelow + new Vector3(0f, 2f, 0f));
            BlockState aboveHead = WorldManager.GetBlockAt((Owner).GetHeadPosition() + new Vector3(0f, 1f, 0f));
            if ((!(TileTable.Tiles[(byte)aboveStep.Type].IsSolid)) && (TileTable.Tiles[(byte)WorldManager.GetBlockAt(targetBelow).Type].IsSolid) && (!(TileTable.Tiles[(byte)twoAboveStep.Type].IsSolid)) && (!(TileTable.Tiles[(byte)aboveHead.Type].IsSolid)))
            {
                Vector3 feet = (Owner).GetPosition();
                // The feet must also be in a solid block with near-zero vertical speed. Feet at
                // 4.3 rise by 0.7 + 0.01 to 5.01 and get Velocity.Y 6.
                if ((TileTable.Tiles[(byte)WorldManager.GetBlockAt(feet).Type].IsSolid) && (Math.Abs((Owner).Velocity.Y) < 0.01f))
                {
                    isStepping = true;
                    stepBaseHeight = (byte)((Owner).Position.Y);
                    (Owner).Velocity.Y = 6f;
                    float stepHeight = ((ushort)(feet.Y) + 1 - feet.Y);
                    (Owner).Position.Y += (stepHeight + 0.01f);
                    ((Owner).Animator).UpdateWorldMatrix();
                }
            }
        }
        // A step-up still reports failure, so UpdateWalking tries its per-axis fallbacks in the
        // same frame.
        return false;
    }

    /// <summary>
    /// Tests the given point and points 0.7 and 1.4 below it against hitbox spheres of every scene
    /// object except the owner and flag carriers.
    /// </summary>
    internal bool IsBlockedByObject(Vector3 position)
    {
        Vector3 middle = (position + new Vector3(0f, -0.7f, 0f));
        Vector3 bottom = (position + new Vector3(0f, -1.4f, 0f));
        foreach (SceneObject sceneObject in (GameContext.Session).Camera2.Values)
        {
            if ((sceneObject != (Owner)) && (!(sceneObject is FlagCarrier)))
            {
                PlayerCharacter player = sceneObject as PlayerCharacter;
                // Non-player objects always block. Players block only when not spectators, not
                // paused, not eliminated and not in a death motion state.
                if ((player == null) || ((player.Team != Team.XYZ_Spectator) && (!player.IsPaused) && (!player.IsEliminated) && (!WeaponModel.IsDeathState(player.Animator.GetMotionState()))))
                {
                    Matrix world = sceneObject.GetWorldMatrix();
                    foreach (Hitbox hitbox in sceneObject.OverlayPrimitives)
                    {
                        BoundingSphere sphere = hitbox.Sphere.Transform(world);
                        if ((sphere.Contains(position) == ContainmentType.Contains) || (sphere.Contains(middle) == ContainmentType.Contains) || (sphere.Contains(bottom) == ContainmentType.Contains))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Places the camera at the player and sets field of view. Crouching lowers it by a
    /// third-and-a-half of head-feet height, offset up 0.1; a height of 1.4 gives a net 0.3 drop.
    /// </summary>
    protected internal virtual void UpdateCamera()
    {
        if ((Owner).IsCrouching)
        {
            CameraRig2 camera = (GameContext.Session).Camera;
            Vector3 position = (Owner).Position;
            float offsetX = 0f;
            float offsetY = 0.1f;
            float crouchDrop = (((Owner).GetHeadPosition().Y - (Owner).GetPosition().Y) / 3.5f);
            camera.SetPosition(position + new Vector3(offsetX, offsetY - crouchDrop, 0f));
        }
        else
        {
            (GameContext.Session.Camera).SetPosition(Owner.Position);
        }
        // Zoomed, non-prone view divides the base field of view by the weapon's Rules.Opacity; a
        // value of 2 halves it.
        if (((Owner).GetWeapons().IsZoomed) && (!((Owner).IsProne)))
        {
            (GameContext.Session.Camera).SetFieldOfView((GameSession.FieldOfView) / ((Owner).GetWeapons().Current.Data.Rules.Opacity));
        }
        else
        {
            (GameContext.Session.Camera).SetFieldOfView(GameSession.FieldOfView);
        }
    }

    /// <summary>
    /// Called on every frame with solid or Up overlap. It stops horizontal drift, resets base
    /// speed, applies fall damage, survival elimination and lava burning.
    /// </summary>
    protected internal virtual void HandleLanding(Vector3 position, float elapsedSeconds)
    {
        hasLanded = false;
        isStepping = false;
        (Owner).Velocity.X = (Owner).Velocity.Z = 0f;
        SetBaseSpeed(GetDefaultBaseSpeed());
        ModifierSet modifiers;
        float fallRatio;
        float damage;
        WeldaVo.Guncraft.model.BlockType blockType = WorldManager.GetBlockAt(position).Type;
        // A flying player not rising stops the toggle sound and clears its dead state.
        if ((Owner).IsFlying())
        {
            if (((Owner).Velocity.Y) <= 0)
            {
                (Owner).Batcher.PlayToggleSound(false);
                (Owner).SetDeadState(false);
                SetBaseSpeed(GetDefaultBaseSpeed());
            }
        }
        if (((Owner).Velocity.Y) < 0)
        {
            modifiers = (Owner).FireRate;
            // fallRatio is |Velocity.Y|/25. Reaching 1 (1.25 with HighJump) kills: a speed of 25
            // is fatal, or 31.25 with HighJump.
            fallRatio = Math.Abs((Owner).Velocity.Y) / 25f;
            if (!(GameState.IsPaused))
            {
                if ((!(modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.NoFallDamage))) && (!((Owner).IsDeadState)))
                {
                    float threshold = (modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.HighJump)) ? 1.25f : 1f;
                    if ((fallRatio) >= (threshold))
                    {
                        (Owner).RemainingLife = 0;
                        (Owner).Velocity.Y = 0;
                        if (InputBindings.ActivePlayer != InputMode.KeyboardMouse)
                        {
                            VibrationManager.Vibrate((PlayerIndex)(InputBindings.ActivePlayer), 0.75f, 0.75f, 1f);
                        }
                    }
                    else
                    {
                        // Above 0.75 but below the fatal threshold, damage is ratio × 75 (60 with
                        // HighJump). A speed of 20 gives 0.8 and 60 damage, or 48 with HighJump;
                        // exactly 0.75 does no damage.
                        if ((fallRatio) > 0.75)
                        {
                            damage = fallRatio * (modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.HighJump) ? 60 : 75);
                            (Owner).RemainingLife -= (int)damage;
                            (Owner).Velocity.Y = 0;
                            (Owner).IsCountingDown = false;
                            if (InputBindings.ActivePlayer != InputMode.KeyboardMouse)
                            {
                                VibrationManager.Vibrate((PlayerIndex)(InputBindings.ActivePlayer), (damage) / 100f, (damage) / 100f, 1f);
                            }
                        }
                    }
                    // In survival modes, running out of life while lavaHandled is unset moves the
                    // player to spectating, counts one death, and eliminates them. It returns
                    // before the lava check.
                    if (((GameState.Session).Mode == GameMode.LavaSurvival) || ((GameState.Session).Mode == GameMode.MeteorSurvival))
                    {
                        if ((((Owner).RemainingLife) <= 0) && (!(lavaHandled)))
                        {
                            (Owner).ResetParticles();
                            if (!((Owner).IsSpectating()))
                            {
                                (Owner).SetSpectating(true);
                                (Owner).Deaths++;
                            }
                            (Owner).OnEliminated();
                            return;
                        }
                    }
                }
            }
            // A soft landing zeroes vertical speed and restores base speed unless sprinting,
            // crouching or zoomed.
            if ((fallRatio) <= 0.75)
            {
                (Owner).Velocity.Y = 0;
                if ((!((Owner).IsSprinting)) && (!((Owner).IsCrouching)) && (!((Owner).GetWeapons().IsZoomed)))
                {
                    SetBaseSpeed(GetDefaultBaseSpeed());
                }
            }
        }
        // Standing in lava burns unless the mode is FreeBuild, the player is stunned, eliminated
        // or a spectator; any other block clears burning.
        if ((blockType == WeldaVo.Guncraft.model.BlockType.XYZ_Lava) && ((GameState.Session).Mode != GameMode.FreeBuild) && ((Owner).StunTime <= 0f) && (!((Owner).IsEliminated)) && ((Owner).Team != Team.XYZ_Spectator))
        {
            (Owner).IsBurning = true;
            if (((GameState.Session).Mode) == GameMode.Spleef)
            {
                (Owner).RemainingLife = 0;
            }
            else
            {
                (Owner).RemainingLife -= (int)(elapsedSeconds * 100f);
            }
            (Owner).IsCountingDown = false;
            PlayerCharacter.PlayerMarker.AddParticle(Owner.GetPosition(), Vector3.Zero);
            if (InputBindings.ActivePlayer != InputMode.KeyboardMouse)
            {
                // Rumble strength equals the truncated damage divided by 100, so 1 point at dt
                // 1/60 rumbles at 0.01.
                VibrationManager.Vibrate((PlayerIndex)(InputBindings.ActivePlayer), (int)(elapsedSeconds * 100f) / 100f, (int)(elapsedSeconds * 100f) / 100f, 0.5f);
            }
            if (((Owner).RemainingLife) <= 0)
            {
                (Owner).RemainingLife = 0;
                PlayerCharacter.PlayerMarker.AddParticle(Owner.GetPosition(), Vector3.Zero);
                if (InputBindings.ActivePlayer != InputMode.KeyboardMouse)
                {
                    VibrationManager.Vibrate((PlayerIndex)(InputBindings.ActivePlayer), 0.75f, 0.75f, 2f);
                }
            }
        }
        else
        {
            (Owner).IsBurning = false;
        }
    }

    /// <summary>
    /// Handles jump input and the airborne dead state. If no jump is requested the dead state is
    /// cleared; the paths that return skip that.
    /// </summary>
    protected internal virtual void HandleGroundContact(Vector3 position)
    {
        BlockState block = WorldManager.GetBlockAt(position);
        // Jump comes from binding 12 unless binding 14 is also held in the Default mode, or
        // randomly for autopilot players.
        if (((InputBindings.IsBinding12Pressed()) && ((!(InputBindings.IsBinding14Pressed())) || (((Owner).GetMode()) != PlayerMode.Default))) || (((Owner).IsAutoPilot) && ((RandomSource.NextDouble()) < 0.008)))
        {
            // This passes unless the player is both crouching and prone.
            if ((!((Owner).IsCrouching)) || (!((Owner).IsProne)))
            {
                // A jump needs feet in a solid block and near-zero vertical speed. Speed is 8.5,
                // or 17/3 (about 5.67) when heavy or in Spleef; HighJump multiplies 8.5 by 1.25 to
                // 10.625.
                if ((TileTable.Tiles[(byte)block.Type].IsSolid) && ((Math.Abs((Owner).Velocity.Y)) < 0.01f))
                {
                    ModifierSet modifiers = (Owner).FireRate;
                    (Owner).IsCrouching = false;
                    if ((!((Owner).IsHeavy)) && (((GameState.Session).Mode) != GameMode.Spleef))
                    {
                        (Owner).Velocity.Y = 8.5f;
                    }
                    else
                    {
                        (Owner).Velocity.Y = (17f / 3f);
                    }
                    if ((modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.HighJump)) && (!((Owner).IsHeavy)))
                    {
                        (Owner).Velocity.Y *= (1.25f);
                    }
                    // The player is lifted to just above the block it stands in, as in a step-up,
                    // so the next physics pass sees no penetration.
                    float stepHeight = ((ushort)(position.Y) + 1 - position.Y);
                    (Owner).Position.Y += (stepHeight + 0.01f);
                    ((Owner).Animator).UpdateWorldMatrix();
                    hasLanded = true;
                    (Owner).Batcher.Burst();
                    return;
                }
                // After 1500 ms in the air, with the animation finished, outside an Up block and
                // with fall death enabled, the player enters the dead state, drifting down at 2
                // units per second.
                if ((!(TileTable.Tiles[(byte)block.Type].IsSolid)) && ((Owner).IsTimerRunning) && (((Owner).ElapsedMilliseconds) >= 1500) && (((Owner).Animator).IsAnimationFinished()) && ((block.Type) != WeldaVo.Guncraft.model.BlockType.Up) && ((GameState.Session).FallDeathEnabled))
                {
                    (Owner).Velocity = new Vector3(0f, -2f, 0f);
                    (Owner).IsSprinting = false;
                    (Owner).SetDeadState(true);
                    if ((Owner).GetNotice() == PlayerCharacter.PlayerNotice.Fallen)
                    {
                        (Owner).SetNotice(PlayerCharacter.PlayerNotice.None);
                    }
                }
                return;
            }
        }
        (Owner).SetDeadState(false);
    }

    /// <summary>
    /// Chooses moveVelocity from one of three sources, then moves the player with per-axis
    /// fallbacks. With a LastTarget the target pull replaces input entirely.
    /// </summary>
    protected internal virtual void UpdateWalking(GameTime gameTime, Vector3 position, bool acceptInput)
    {
        if ((Owner).Equipment == null)
        {
            GameState2.Log.Write(ResourceStrings.ResolveString(474073158));
        }
        ModifierSet modifiers = (Owner).FireRate;
        if ((modifiers) == null)
        {
            GameState2.Log.Write(ResourceStrings.ResolveString(474073210));
        }
        if (((Owner).LastTarget) != null)
        {
            // Speed is the horizontal distance covered in 0.1 s: a target 2 units away gives 20
            // units per second.
            moveVelocity = (((Owner).LastTarget).Position - (Owner).Position);
            float speed = (moveVelocity.Length() / 0.1f);
            moveVelocity.Y = 0f;
            if (moveVelocity != Vector3.Zero)
            {
                moveVelocity.Normalize();
                (moveVelocity) *= (speed);
            }
        }
        else
        {
            if (acceptInput)
            {
                float speedSquared;
                // Jetpack flight always pushes forward along camera yaw at move speed, halved
                // while binding 9 is held.
                if ((modifiers.ContainsModifierFlag(LocalizedEntry.ModifierFlag.Jetpack)) && ((Owner).IsFlying()))
                {
                    moveVelocity = ((Vector3.Forward) * (GetMoveSpeed()));
                    if (InputBindings.IsBinding9PressedAlt())
                    {
                        moveVelocity *= (float)(0.5);
                    }
                    moveVelocity = (Vector3.Transform(moveVelocity, Matrix.CreateRotationY((GameContext.Session.Camera).GetYaw())));
                }
                else
                {
                    // Air control: each frame adds 12×dt (0.2 at 60 fps) along the input
                    // direction, capped at GetMoveSpeed. With no input, the existing velocity is
                    // kept.
                    if ((hasLanded) && (!((Owner).IsFlying())) && (!(isStepping)))
                    {
                        Vector3 steering = Vector3.Zero;
                        if (InputBindings.IsBinding6PressedAlt())
                        {
                            steering += Vector3.Forward;
                        }
                        if (InputBindings.IsBinding9PressedAlt())
                        {
                            steering += Vector3.Backward;
                        }
                        if (InputBindings.IsBinding8Pressed())
                        {
                            steering += Vector3.Right;
                        }
                        if (InputBindings.IsBinding7Pressed())
                        {
                            steering += Vector3.Left;
                        }
                        if (steering != Vector3.Zero)
                        {
                            steering.Normalize();
                            steering = (Vector3.Transform(steering, Matrix.CreateRotationY((GameContext.Session.Camera).GetYaw())));
                            moveVelocity += ((12f * ((float)((gameTime).ElapsedGameTime.TotalSeconds))) * steering);
                            speedSquared = (moveVelocity.LengthSquared());
                            if ((speedSquared) > ((GetMoveSpeed()) * (GetMoveSpeed())))
                            {
                                moveVelocity = (Vector3.Normalize(moveVelocity) * (GetMoveSpeed()));
                            }
                        }
                    }
                    else
                    {
                        // Direct control replaces velocity each frame. Diagonal input is
                        // normalized so it is not faster, and autopilot forces forward.
                        moveVelocity = Vector3.Zero;
                        if (InputBindings.IsBinding6PressedAlt())
                        {
                            moveVelocity += Vector3.Forward;
                        }
                        if (InputBindings.IsBinding9PressedAlt())
                        {
                            moveVelocity += Vector3.Backward;
                        }
                        if (InputBindings.IsBinding8Pressed())
                        {
                            moveVelocity += Vector3.Right;
                        }
                        if (InputBindings.IsBinding7Pressed())
                        {
                            moveVelocity += Vector3.Left;
                        }
                        if ((Owner).IsAutoPilot)
                        {
                            moveVelocity = Vector3.Forward;
                        }
                        if (moveVelocity != Vector3.Zero)
                        {
                            moveVelocity.Normalize();
                            moveVelocity *= (GetMoveSpeed());
                            moveVelocity = (Vector3.Transform(moveVelocity, Matrix.CreateRotationY((GameContext.Session.Camera).GetYaw())));
                        }
                    }
                }
            }
            else
            {
                // With input off, velocity is cleared only when hasLanded is unset and the player
                // is neither flying nor stepping.
                if ((!(hasLanded)) && (!((Owner).IsFlying())) && (!(isStepping)))
                {
                    moveVelocity = Vector3.Zero;
                }
            }
        }
        // Sliding: the full move is tried first, then Z alone (dropping X velocity), then X alone
        // (Z already dropped). If all three fail, both components end at zero.
        if (moveVelocity != Vector3.Zero)
        {
            Vector3 frameDelta = (moveVelocity * (float)((gameTime).ElapsedGameTime.TotalSeconds));
            if (!(TryMove(frameDelta, (float)((gameTime).ElapsedGameTime.TotalSeconds))))
            {
                if (!(TryMove(new Vector3(0f, 0f, frameDelta.Z), (float)((gameTime).ElapsedGameTime.TotalSeconds))))
                {
                    moveVelocity.Z = 0f;
                    if (!(TryMove(new Vector3(frameDelta.X, 0f, 0f), (float)((gameTime).ElapsedGameTime.TotalSeconds))))
                    {
                        moveVelocity.X = 0f;
                    }
                }
                else
                {
                    moveVelocity.X = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Exact float comparison against the current base speed.
    /// </summary>
    internal bool HasBaseSpeed(float speed)
    {
        return (baseSpeed) == speed;
    }

    /// <summary>
    /// Priority order: reloading or zoomed 1, sprinting with forward held 12, crouching 3,
    /// otherwise 6.
    /// </summary>
    internal float GetDefaultBaseSpeed()
    {
        if (((Owner).IsReloading()) || ((Owner).GetWeapons().IsZoomed))
        {
            return (float)(1);
        }
        if (((Owner).IsSprinting) && (InputBindings.IsBinding6PressedAlt()))
        {
            return (float)(12);
        }
        if ((Owner).IsCrouching)
        {
            return (float)(3);
        }
        return (float)(6);
    }

    /// <summary>
    /// Re-arms the lava-level kill in Update and the survival elimination in HandleLanding.
    /// </summary>
    internal void ResetLavaState()
    {
        lavaHandled = false;
    }
}
