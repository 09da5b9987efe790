/*
 * A placed charge: it sticks like a StickyProjectile and stays until its owner sets it off
 * (ProjectileManager.ExplodeC4) or it is removed (RemoveC4). Orientation is the owner's facing
 * when it was thrown.
 */
namespace WeldaVo.Guncraft.model.weapons
{
    internal class C4 : StickyProjectile
    {
        internal float Orientation;
    }
}
