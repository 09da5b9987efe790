using Microsoft.Xna.Framework;

internal sealed class GameplayScreen : AimControllerBase
{
	internal override void UpdateRotation(GameTime gameTime, bool otherScreenHasFocus)
	{
		base.UpdateRotation(gameTime, otherScreenHasFocus);
		GameContext.Session.LocalCharacter.SetPosition(ownerScreen.Position + new Vector3(0f, 0.5f, 0f));
		GameContext.Session.LocalCharacter.SetVerticalSpeed(0f);
	}
}
