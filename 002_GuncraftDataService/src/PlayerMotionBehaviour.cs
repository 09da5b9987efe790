/*
 * Moves a vehicle each frame under gravity. When the local player is its driver and input is
 * allowed, it also slides the vehicle horizontally from four input bindings, relative to the
 * vehicle's yaw. Gravity changes Velocity and Velocity then moves Position, while steering adds
 * straight to Position and leaves Velocity untouched.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#pragma warning disable CS1591,0693,0168,0162,0219

internal sealed class PlayerMotionBehaviour : ModeRule
{
    private BunkerBusterVehicle vehicle;

    private float gravity = -15f;

    private float speed = 10f;

    internal PlayerMotionBehaviour(BunkerBusterVehicle vehicle, PlayerCharacter player) : base(player)
    {
        this.vehicle = vehicle;
    }

    internal override void Update(GameTime gameTime, bool allowInput)
    {
        // Fall
        this.vehicle.Velocity.Y = this.vehicle.Velocity.Y + (this.gravity * (float)gameTime.ElapsedGameTime.TotalSeconds);
        // Velocity is integrated after gravity is added, so the fall speeds up by 15 units per
        // second; at 1/60 s per frame, Velocity.Y drops by 0.25 each frame.
        this.vehicle.Position += (this.vehicle.Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds);

        if (this.vehicle.GetDriver() == GameContext.Session.GetLocalPlayer() &&
            allowInput)
        {
            // Horizontal
            Vector3 velocity = Vector3.Zero;
            if (InputBindings.IsBinding6PressedAlt())
            {
                velocity += Vector3.Forward;
            }

            if (InputBindings.IsBinding9PressedAlt())
            {
                velocity += Vector3.Backward;
            }

            if (InputBindings.IsBinding7Pressed())
            {
                velocity += Vector3.Left;
            }

            if (InputBindings.IsBinding8Pressed())
            {
                velocity += Vector3.Right;
            }

            // Opposite bindings cancel to zero, and this check keeps a zero vector from being
            // normalized. Normalizing keeps diagonals at the same speed: Forward plus Right gives
            // (1, 0, -1), which becomes about (0.71, 0, -0.71), or 7.1 units per second on each
            // axis.
            if (velocity != Vector3.Zero)
            {
                velocity.Normalize();
                velocity *= speed;
                velocity = Vector3.Transform(
                    velocity,
                    Matrix.CreateRotationY(
                        this.vehicle.Yaw));

                this.vehicle.Position += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
        }
    }

}

#pragma warning restore CS1591,0693,0168,0162,0219
