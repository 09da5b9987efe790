/*
 * Aim controller that idly turns its owner by random amounts and keeps roll level.
 */
using System;
using Microsoft.Xna.Framework;

sealed class JitterController : AimControllerBase
{
    internal JitterController(SceneObject owner)
        : base(owner)
    {
    }

    static readonly Random rand = new Random();

    internal override void UpdateRotation(GameTime gameTime, bool renderEffects)
    {
        // On a 1% chance the yaw shifts by a random amount in [-0.5, 0.5).
        if (rand.NextDouble() < 0.01)
        {
            CameraRig2 rig = this.GetRotation();
            rig.SetYaw(rig.GetYaw() + (float)(rand.NextDouble() - 0.5));
        }
        else if (rand.NextDouble() < 0.005)
        {
            CameraRig2 rig = this.GetRotation();
            rig.SetYaw(rig.GetYaw() + MathHelper.Pi);
        }

        this.GetRotation().SetRoll(0.0f);
    }

}
