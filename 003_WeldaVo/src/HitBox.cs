using Microsoft.Xna.Framework;

/// <summary>
/// One hit sphere of a player or object: the part it covers, the sphere in model space and the
/// factor applied to damage that lands in it.
/// </summary>
internal sealed class HitBox
{
    internal BoundingSphere BoundingBSphere;
    internal HitSphereKind Part;
    internal float DamageRatio;

    internal HitBox(HitSphereKind part, BoundingSphere sphere, float ratio)
    {
        Part = part;
        BoundingBSphere = sphere;
        DamageRatio = ratio;
    }
}
