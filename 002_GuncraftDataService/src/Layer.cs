using Microsoft.Xna.Framework;

/// <summary>
/// A part of the match scene that the session loads, resets and updates as a whole.
/// </summary>
internal abstract class Layer
{
	protected readonly GameSession2 Session;

	protected Layer(GameSession2 session)
	{
		Session = session;
	}

	internal abstract void Unload();

	internal abstract void ResetSprites();

	internal abstract void Update(GameTime gameTime);
}
