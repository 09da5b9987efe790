/*
 * After the base rotation update, clamps pitch into the constructor's min-to-max range, then
 * points the session camera at a named bone position of the owner, which is cast to Unit.
 */
using Microsoft.Xna.Framework;

internal class ZoomLimitedScreen : AimControllerBase
{
    private readonly float minscale;
    private readonly float maxscale;

    public ZoomLimitedScreen(SceneObject owner, float min, float max) : base(owner)
    {
        this.minscale = min;
        this.maxscale = max;
    }

    internal override void UpdateRotation(GameTime gameTime, bool otherScreenHasFocus)
    {
        base.UpdateRotation(gameTime, otherScreenHasFocus);
        base.GetRotation().SetPitch(MathHelper.Clamp(base.GetRotation().GetPitch(), this.minscale, this.maxscale));
        GameContext.Session.Camera.LookAtPoint(((Unit) base.ownerScreen).GetBonePosition(ResourceStrings.ResolveString(474073507)));
    }
}
