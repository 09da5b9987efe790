/*
 * Holds one hit zone: a bounding sphere linked to a collision part, together with that zone's
 * damage ratio.
 */
using Microsoft.Xna.Framework;

namespace WeldaVo.Guncraft.model.Items
{
    class Zone
    {
        internal BoundingSphere BoundingSphere;
        internal CollisionPart CollisionPart;
        internal float DamageRatio;

        public Zone(CollisionPart collisionParts, BoundingSphere boundingSphere, float damageRatio)
        {
            this.CollisionPart = collisionParts;
            BoundingSphere = boundingSphere;
            DamageRatio = damageRatio;
        }
    }
}
