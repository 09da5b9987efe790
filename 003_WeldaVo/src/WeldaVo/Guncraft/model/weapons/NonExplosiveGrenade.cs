/*
 * Grenade whose effect is not a blast (gunk, glue and smoke); it has a pool of its own in
 * ProjectileManager.
 */
namespace WeldaVo.Guncraft.model.weapons
{
    internal class NonExplosiveGrenade : Grenade
    {
    }
}
