using Microsoft.Xna.Framework;

sealed class DampedEntity : ZoomLimitedScreen
{
    protected override void UpdateAim(GameTime t0)
    {
        base.UpdateAim(t0);

        deltaX *= 0.15f;
        deltaY *= 0.15f;
    }
}
