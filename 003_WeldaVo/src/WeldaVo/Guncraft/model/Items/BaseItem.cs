/*
 * Base for held items. Subclasses supply muzzle positions and a world transform. The item keeps a
 * ZoneBuffer of past hit zones, and GetBestZones answers later hit checks by asking that buffer
 * for the zones recorded for a given time.
 */
namespace WeldaVo.Guncraft.model.Items
{
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Xna.Framework;

    abstract class BaseItem
    {
        internal Vector3 Position;

        internal float Orientation;
        internal float Elevation;
        internal float Roll;

        protected internal abstract List<Vector3> MuzzlePositions { get; }

        /// <summary>
        /// This is the front of the weapon for the current time.
        /// Used for the LineOfSights
        /// </summary>
        protected internal abstract Matrix GetWorldTransform();

        internal List<Zone> WeaponHitZones = new List<Zone>();

        /// <summary>
        /// Created with 200 and readonly, so subclasses fill this one buffer but never replace it.
        /// </summary>
        protected readonly ZoneBuffer _previousCollisions = new ZoneBuffer(200);

        internal BaseItem()
        {
        }

        internal virtual Zone[] GetBestZones(float time)
        {
            return _previousCollisions.Lookup(time);
        }
    }
}
