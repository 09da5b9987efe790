using Microsoft.Xna.Framework;

/// <summary>
/// The bouncing betty: thrown like a grenade, it stays where it hits a block with its top along that face's
/// normal (kgb); once sprung (kgd) it no longer bounces off blocks.
/// </summary>
internal sealed class Mine : Projectile
{
    internal Vector3 kgb;
    internal bool kgd;

    internal override void Initialize(ItemDefinition item)
    {
        base.Initialize(item);
        kgb = Vector3.Zero;
        kgd = false;
    }

    internal override Matrix GetWorldMatrix(GameTime gameTime)
    {
        if (kgb == Vector3.Zero)
            return base.GetWorldMatrix(gameTime);
        Vector3 forward = kgb.Y != 0f ? Vector3.Forward : Vector3.Up;
        return Matrix.CreateWorld(Position, forward, kgb);
    }
}
