/*
 * Aim controller that, on each rotation update, moves the session camera to the owner screen's
 * position, fixes its pitch at minus a quarter turn and turns it to the owner's yaw.
 */
using Microsoft.Xna.Framework;

internal sealed class FacingRotator : AimControllerBase
{
    internal FacingRotator(SceneObject owner)
        : base(owner)
    {
    }

    internal override void UpdateRotation(GameTime gameTime, bool isActive)
    {
        GameContext.Session.Camera.SetPosition(this.ownerScreen.Position);
        GameContext.Session.Camera.SetPitch(-MathHelper.PiOver2);
        GameContext.Session.Camera.SetYaw(this.ownerScreen.Yaw);
    }
}
