/*
 * Holds two configurations for game objects. SmokeEmitterConfig fills a ParticleSettings object
 * with fixed values, taking its texture name from a string table. WeaponMount is a Door built as a
 * PassengerBike. On each spatial update it places its driver and first passenger using its world
 * matrix, and moves the camera when either of them is the local player. When boarded with flag
 * false, it gives the player a mounted gun.
 */
#pragma warning disable 105
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#pragma warning restore 105

/// <summary>
/// A grey smoke particle effect
/// </summary>
internal sealed class SmokeEmitterConfig : EffectConfigBase
{
    #region EffectConfigBase Members

    /// <summary>
    /// Fills in the particle settings for the smoke
    /// </summary>
    protected override void InitializeSettings(ParticleSettings settings)
    {
        settings.TextureName = ResourceStrings.ResolveString(474043306);
        settings.MaxParticles = 1000;
        settings.Lifetime = TimeSpan.FromSeconds(2);
        settings.Rotation = 1.0f;
        settings.MinSpeed = 1.0f;
        settings.MaxSpeed = 2.0f;
        settings.Damping = -1.0f;
        settings.Scale = 1.0f;
        settings.Turbulence = 0.0f;
        settings.StartColor = Color.DarkGray;
        settings.EndColor = Color.Gray;
        settings.MinRotation = -5.0f;
        settings.MaxRotation = 5.0f;
        settings.FadeInStart = 0.1f;
        settings.FadeInEnd = 0.1f;
        settings.FadeOutStart = 2.0f;
        settings.FadeOutEnd = 5.0f;
        // Additive blending adds each particle's colour to what is already drawn, so overlapping
        // smoke brightens.
        settings.Blend = BlendState.Additive;
    }
    #endregion
}

internal sealed class WeaponMount : Door
{
    internal WeaponMount(byte id, short objectId, bool isRemote)
        : base(id, objectId, isRemote, CreatureKind.PassengerBike)
    {
    }

    #region Door Members

    /// <summary>
    /// Moves the driver and the passenger along with the mount. Follows the standard XNA Update pattern.
    /// </summary>
    /// <param name="gameTime">Time passed since the last call to Update.</param>
    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        // The base update runs first, and the seats below are then placed from GetWorldMatrix.
        base.UpdateSpatialIndex(gameTime);
        if (GetDriver() != null)
        {
            // The seat offset is in the mount's local space and goes through its world matrix,
            // then is lifted one unit along world Y; with an identity matrix the driver lands at
            // (0, 1.75, 0.2).
            Vector3 driverPosition = Vector3.Transform(new Vector3(0f, 0.75f, 0.2f), GetWorldMatrix()) + new Vector3(0, 1, 0);
            GetDriver().Position = driverPosition;
            GetDriver().Yaw = Yaw;
            GetDriver().Scale = -Scale;
            GetDriver().Alpha = Alpha;
            GetDriver().Animator.UpdateWorldMatrix();
            // The camera follows the driver's seat only when the local player is the driver.
            if (GameContext.Session.GetLocalPlayer() == GetDriver())
            {
                GameContext.Session.Camera.SetPosition(driverPosition);
                GameContext.Session.Camera.SetYaw(-Alpha);
            }
        }

        // Only passengers[0] is seated here, and any others are left where they are. Its offset
        // gets no extra lift, so an identity matrix puts it at (0, 1.4, 0.7).
        if (passengers.Count > 0)
        {
            Vector3 passengerPosition = Vector3.Transform(new Vector3(0, 1.4f, 0.7f), GetWorldMatrix());
            passengers[0].Position = passengerPosition;
            passengers[0].Scale = -Scale;
            passengers[0].Alpha = Alpha;
            passengers[0].Animator.UpdateWorldMatrix();
            if (GameContext.Session.GetLocalPlayer() == passengers[0])
            {
                // A local passenger takes its yaw from the camera, while the driver's yaw above is
                // copied from the mount.
                passengers[0].Yaw = GameContext.Session.Camera.GetYaw();
                GameContext.Session.Camera.SetPosition(passengerPosition);
                GameContext.Session.Camera.SetYaw(Alpha);
            }
        }
    }

    /// <summary>
    /// Gives the player the mounted weapon when selecting it.
    /// </summary>
    internal override void Board(PlayerCharacter player, bool flag)
    {
        // With flag false, the attachment list is emptied and refilled with one mounted gun owned
        // by the player, and that gun becomes the current weapon. base.Board runs in either case.
        if (!flag)
        {
            // Clear and recreate the stored list
            GetAttachments().Clear();
            GetAttachments().Add(new WeaponInstance(WeaponKind.MountedGun, player));
            player.GetWeapons().Current = GetAttachments()[0];
        }
        base.Board(player, flag);
    }

    internal override bool AllowsSwitching()
    {
        return true;
    }

    #endregion

    protected internal override List<Vector3> GetPositions()
    {
        return null;
    }
}
