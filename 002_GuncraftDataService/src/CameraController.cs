/*
 * Drives a player body tied to a vehicle. Each frame it turns the vehicle to follow the camera,
 * runs a lift meter that binding 12 spends and refills when released, and turns four directional
 * bindings into a move relative to the camera. elapsedTime is that meter: UpdatePhysics refills it
 * and OnMoved drains it. OnUpdated does the move and can double speed during a race in exchange
 * for the local player's RemainingLife.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

internal sealed class CameraController : PhysicsBody
{
    internal CameraController(PlayerCharacter player, Vehicle vehicle)
        : base(vehicle, player)
    {
    }

    /// <summary>
    /// Lift meter. It refills toward 100 at rechargeRate per second and is spent at drainRate per
    /// second while lifting.
    /// </summary>
    private float elapsedTime;
    /// <summary>
    /// Fraction of a life point owed by the race boost, kept between frames so that only whole
    /// points leave RemainingLife.
    /// </summary>
    private float boostDrainCarry;
    private static float liftSpeed = 15f;
    private static float drainRate = 4f;
    private static float rechargeRate = 2f;

    internal float GetElapsedTime()
    {
        return this.elapsedTime;
    }

    private void SetElapsedTime(float assets)
    {
        this.elapsedTime = assets;
    }

    internal override void Update(GameTime assets, bool enabled)
    {
        base.Update(assets, enabled);
        // Only the local driver's camera steers the vehicle. Pitch is negated into Scale and yaw
        // is wrapped to the range -π to π.
        if (Owner2.GetDriver() == GameContext.Session.GetLocalPlayer())
        {
            Owner2.Scale = -GameContext.Session.Camera.GetPitch();
            Owner2.Yaw = MathHelper.WrapAngle(GameContext.Session.Camera.GetYaw());
        }
    }

    protected internal override void UpdatePhysics(GameTime assets, bool enabled)
    {
        base.UpdatePhysics(assets, enabled);

        // The cap is checked before the add, so one frame can carry the meter slightly above 100.
        if (!(this.GetElapsedTime() < 100.0f))
            return;

        // No refill while the lift binding is held, so lifting and refilling never share a frame.
        if (InputBindings.IsBinding12Pressed())
            return;

        float current = this.GetElapsedTime();
        float rate = CameraController.rechargeRate;

        System.TimeSpan timeSpan = assets.ElapsedGameTime;
        this.SetElapsedTime(current + rate * (float) timeSpan.TotalSeconds);
    }

    protected internal override void OnMoved(Vector3 assets, GameTime gameTime)
    {
        if (InputBindings.IsBinding12Pressed())
        {
            // The meter only has to be above zero, so the last lifting frame can push it below
            // zero. Prerelease sessions ignore the meter.
            if (this.GetElapsedTime() > 0.0f || GameSession.IsPrerelease)
            {
                this.ExtraVelocity.Y += CameraController.liftSpeed;
                float current = this.GetElapsedTime();
                float rate = CameraController.drainRate;

                System.TimeSpan timeSpan = gameTime.ElapsedGameTime;
                this.SetElapsedTime(current - rate * (float)timeSpan.TotalSeconds);
            }
        }
    }

    protected internal override void OnUpdated(GameTime assets, Vector3 offset)
    {
        if (InputBindings.IsBinding6PressedAlt())
        {
            this.MoveOffset += Vector3.Forward;
        }
        if (InputBindings.IsBinding9PressedAlt())
        {
            this.MoveOffset += Vector3.Backward;
        }
        if (InputBindings.IsBinding8Pressed())
        {
            this.MoveOffset += Vector3.Right;
        }
        if (InputBindings.IsBinding7Pressed())
        {
            this.MoveOffset += Vector3.Left;
        }

        // Normalizing keeps diagonals from being faster than one direction. Opposite bindings
        // cancel to zero and end the move below.
        if (this.MoveOffset != Vector3.Zero)
        {
            this.MoveOffset.Normalize();
        }

        if (!(this.MoveOffset != Vector3.Zero))
            return;

        Vector3 vector3 = this.MoveOffset;
        float speed = this.MoveSpeed;

        System.TimeSpan timeSpan = assets.ElapsedGameTime;
        this.MoveOffset = vector3 * (speed * (float) timeSpan.TotalSeconds);

        // Race boost: it needs a started race, binding 10 held and more than 5 life left. 5 is
        // also the floor the drain stops at.
        if (GameState.Session.Mode == GameMode.Race && (GameState.Session.IsStarted && (InputBindings.IsBinding10Pressed() && GameContext.Session.GetLocalPlayer().RemainingLife > 5)))
        {
            var racers = new List<PlayerCharacter>();
            foreach (PlayerCharacter player in GameContext.Session.Players.Values)
            {
                if (!player.IsEliminated && !player.IsPaused && player.Team != Team.XYZ_Spectator)
                    racers.Add(player);
            }

            HudRenderer.SortPlayers(GameMode.Race, racers);

            for (int rank = 0; rank < racers.Count; rank++)
            {
                if (racers[rank] == GameContext.Session.GetLocalPlayer())
                {
                    this.MoveOffset = this.MoveOffset * 2.0f;

                    // The drain per second falls with the player's index in the sorted list. With
                    // 4 racers, index 0 gives 12.5 + 3 × 9.375 = 40.625 and index 3 gives 12.5.
                    float num = 12.5f + (racers.Count - rank - 1) * (37.5f / racers.Count);

                    // At 60 frames per second and 12.5 per second, each frame adds about 0.21, so
                    // one point goes roughly every fifth frame.
                    this.boostDrainCarry += num * (float)assets.ElapsedGameTime.TotalSeconds;
                    int drained = (int)this.boostDrainCarry;
                    this.boostDrainCarry -= drained;
                    var remaining = Math.Max(GameContext.Session.GetLocalPlayer().RemainingLife - drained, 5);
                    GameContext.Session.GetLocalPlayer().RemainingLife = remaining;

                    GameContext.Session.GetLocalPlayer().IsCountingDown = false;
                }
            }

        }

        var mat4 = Matrix.CreateRotationY(GameContext.Session.Camera.GetYaw());
        Vector3 var = Vector3.Transform(this.MoveOffset, mat4);


        // If the full move is blocked, it tries the Z part alone and then the X part alone,
        // letting the body slide along obstacles.
        if (this.TryMove(var) != true && this.TryMove(new Vector3(0, 0, var.Z)) != true)
            this.TryMove(new Vector3(var.X, 0, 0));
    }
}
