using Microsoft.Xna.Framework;

/// <summary>One hit sphere of an entity: its part, its sphere in the entity's own space and the damage factor for hits on it.</summary>
internal class Hitbox
{
    internal HitboxKind Kind;
    internal BoundingSphere Sphere;
    internal float DamageMultiplier;

    internal Hitbox(HitboxKind kind, BoundingSphere sphere, float damageMultiplier)
    {
        Kind = kind;
        Sphere = sphere;
        DamageMultiplier = damageMultiplier;
    }

    internal ref BoundingSphere Bounds => ref Sphere;
}
