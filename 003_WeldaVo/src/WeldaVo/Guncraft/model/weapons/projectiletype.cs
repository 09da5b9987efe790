/*
 * Projectile kinds as int values: bullet 0, missile 1, grenade 2, pick 3.
 */
namespace WeldaVo.Guncraft.model.weapons
{
    enum ProjectileType
    {
        XYZ_Bullet,
        XYZ_Missile,
        XYZ_Grenade,
        XYZ_Pick
    }
}
