/*
 * Holds a match's combat rules. All of them are fixed at construction except Weapon, which MapInfo
 * overwrites, and speed, which stays private behind GetSpeed and SetSpeed.
 */
using WeldaVo.Guncraft.model;

sealed class RuleSet
{
    internal readonly int Health;

    internal readonly float Multiplier;
    private float speed;

    internal WeaponKind Weapon;

    internal readonly int Ammo;

    internal readonly float Spread;

    internal readonly int Delay;

    internal readonly bool Friendly;

    internal readonly bool Respawns;

    internal readonly float Recoil;

    internal readonly int Reload;

    internal readonly bool Silent;
    internal readonly int Limit;
    internal RuleSet(int health, float multiplier, float initialSpeed, int ammo, float spread, int delay, bool friendly,
                          bool respawns, float recoil, int reload, bool silent, int limit)
    {
        Health = health;
        Multiplier = multiplier;
        // The initial speed goes through the same setter that later changes use.
        SetSpeed(initialSpeed);
        Ammo = ammo;
        Spread = spread;
        Delay = delay;
        Friendly = friendly;
        Respawns = respawns;
        Recoil = recoil;
        Reload = reload;
        Silent = silent;
        Limit = limit;
    }

    internal float GetSpeed() => speed;

    /// <summary>
    /// Stores the value as given, with no range check, so any float, including negative or NaN,
    /// becomes the speed.
    /// </summary>
    internal void SetSpeed(float value) => speed = value;
}
