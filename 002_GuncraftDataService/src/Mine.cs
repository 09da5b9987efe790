using Microsoft.Xna.Framework;

/// <summary>
/// The bouncing betty: thrown like a grenade, it stays where it hits a block with its top along that face's
/// normal (SurfaceNormal); once sprung (IsSprung) it no longer bounces off blocks.
/// </summary>
internal sealed class Mine : Projectile
{
    internal Vector3 SurfaceNormal;
    internal bool IsSprung;

    internal override void Initialize(ItemDefinition item)
    {
        base.Initialize(item);
        SurfaceNormal = Vector3.Zero;
        IsSprung = false;
    }

    internal override Matrix GetWorldMatrix(GameTime gameTime)
    {
        if (SurfaceNormal == Vector3.Zero)
            return base.GetWorldMatrix(gameTime);
        Vector3 forward = SurfaceNormal.Y != 0f ? Vector3.Forward : Vector3.Up;
        return Matrix.CreateWorld(Position, forward, SurfaceNormal);
    }
}
