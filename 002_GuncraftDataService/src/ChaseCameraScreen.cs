/*
 * Lets the local player aim a tank through this camera. Each update runs the base rotation update,
 * then, if the local player is the driver, limits the camera angles and writes them into the
 * tank's body transform. If the local player is the first passenger, it writes them into the
 * turret transform instead. In both seats the camera is placed 3 units above the owner and aimed
 * along that transform.
 */
using System;
using Microsoft.Xna.Framework;

/* Camera that follows a tank and aims it for its driver, or aims the turret for its gunner. */
internal sealed class ChaseCameraScreen : AimControllerBase
{
    private TankUnit tank;

    internal ChaseCameraScreen(SceneObject owner)
        : base(owner)
    {
        // The owner must be a TankUnit; any other owner leaves tank null, and the first update
        // then fails on tank.GetDriver().
        this.tank = owner as TankUnit;
        SetRotation(new FrustumCamera());
    }

    internal override void UpdateRotation(GameTime gameTime, bool isActive)
    {
        base.UpdateRotation(gameTime, isActive);

        // In either seat branch, pitch is held within ±0.3926991 radians, about 22.5 degrees, so
        // the view cannot tilt further up or down.
        if (tank.GetDriver() == GameContext.Session.GetLocalPlayer())
        {
            // the driver steers the whole tank
            GetRotation().SetPitch(MathHelper.Clamp(GetRotation().GetPitch(), -0.3926991f, 0.3926991f));
            GetRotation().SetYaw(MathHelper.WrapAngle(GetRotation().GetYaw()));
            GetRotation().SetPosition(ownerScreen.Position + Vector3.Up * 3f);
            tank.worldTransform = Matrix.CreateRotationX(GetRotation().GetPitch()) * Matrix.CreateRotationY(GetRotation().GetYaw()) * tank.GetWorldMatrix();
            // The aim point sits 3 units up plus 4 units along the rotated forward axis; the
            // camera looks at it a few lines below.
            tank.position = Vector3.Up * 3f + Vector3.Transform(Vector3.Forward * 4f, tank.worldTransform);
            tank.yaw = GetRotation().GetYaw();
            tank.pitch = GetRotation().GetPitch();
            GetRotation().LookAtPointWithUp(tank.position, Vector3.Transform(Vector3.Up, tank.worldTransform) - tank.Position);
            ((FrustumCamera)GetRotation()).SetPosition(Vector3.Normalize(tank.position - GetRotation().GetPosition()));
        }
        else if (tank.passengers.Count > 0 && tank.passengers[0] == GameContext.Session.GetLocalPlayer())
        {
            // the first passenger aims the turret
            float pitch = MathHelper.WrapAngle(MathHelper.Clamp(GetRotation().GetPitch(), -0.3926991f, 0.3926991f));
            GetRotation().SetPitch(pitch);
            tank.turretPitch = pitch;
            float yaw = MathHelper.WrapAngle(GetRotation().GetYaw());
            GetRotation().SetYaw(yaw);
            tank.turretYaw = yaw;
            GetRotation().SetPosition(ownerScreen.Position + Vector3.Up * 3f);
            tank.turretTransform = Matrix.CreateRotationX(GetRotation().GetPitch()) * Matrix.CreateRotationY(GetRotation().GetYaw()) * tank.GetWorldMatrix();
            tank.velocity = Vector3.Up * 3f + Vector3.Transform(Vector3.Forward, tank.turretTransform);
            GetRotation().LookAtPointWithUp(tank.velocity, Vector3.Transform(Vector3.Up, tank.turretTransform) - tank.Position);
            ((FrustumCamera)GetRotation()).SetPosition(Vector3.Normalize(tank.velocity - GetRotation().GetPosition()));
        }

        // Runs for every viewer, so the camera is refreshed even when neither seat branch applies.
        GetRotation().RefreshAll();
    }
}
