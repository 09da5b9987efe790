/*
 * Reads input as the zoom-limited base screen does, then cuts deltaX and deltaY to 15 percent of
 * their value.
 */
using Microsoft.Xna.Framework;

sealed class DampedEntity : ZoomLimitedScreen
{
    internal DampedEntity(SceneObject owner, float min, float max)
        : base(owner, min, max)
    {
    }

    protected override void ReadInput(GameTime t0)
    {
        base.ReadInput(t0);

        deltaX *= 0.15f;
        deltaY *= 0.15f;
    }
}
