/*
 * After the base aim update on each call, this moves the local player to half a unit above the
 * owner's position and zeroes its vertical speed.
 */
using Microsoft.Xna.Framework;

internal sealed class GameplayScreen : AimControllerBase
{
	internal GameplayScreen(SceneObject owner) : base(owner)
	{
	}

	internal override void UpdateRotation(GameTime gameTime, bool otherScreenHasFocus)
	{
		base.UpdateRotation(gameTime, otherScreenHasFocus);
		GameContext.Session.GetLocalPlayer().SetPosition(ownerScreen.Position + new Vector3(0f, 0.5f, 0f));
		GameContext.Session.GetLocalPlayer().SetVerticalSpeed(0f);
	}
}
