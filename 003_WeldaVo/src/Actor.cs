using System.Collections.Generic;
using Microsoft.Xna.Framework;

/// <summary>
/// Base of everything a shot can hit: a position, the decoded yaw (rotZ), pitch (rotX) and roll
/// (rotY), the hit spheres in model space, and a history of the spheres placed in the world at
/// past times, so a hit can be checked against where the target was when the shot was fired.
/// </summary>
internal abstract class Actor
{
    internal Vector3 Position;
    internal float rotZ;
    internal float rotX;
    internal float rotY;

    internal List<HitBox> collisionComponents = new List<HitBox>();

    /// <summary>
    /// Holds the last 200 recorded poses; subclasses add to it, never replace it.
    /// </summary>
    protected readonly HitBoxHistory history = new HitBoxHistory(200);

    /// <summary>
    /// Model-to-world transform for the current pose.
    /// </summary>
    protected internal abstract Matrix GetWorldMatrix();

    /// <summary>
    /// The world-placed hit spheres recorded for the given time (empty before the first record).
    /// </summary>
    internal HitBox[] GetHitBoxes(float time)
    {
        return history.Lookup(time);
    }

    /// <summary>
    /// Ring of time-stamped world-placed hit spheres. Add overwrites the oldest slot; Lookup walks
    /// back from the newest slot to the last one recorded before the asked time and, when a newer
    /// slot follows it, moves the sphere centres linearly between the two.
    /// </summary>
    protected internal sealed class HitBoxHistory
    {
        private readonly int size;
        private int count;
        private int head;
        private float[] times;
        private HitBox[][] slots;
        private static readonly HitBox[] Empty = new HitBox[0];

        internal HitBoxHistory(int size)
        {
            this.size = size;
        }

        /// <summary>
        /// Storage is made on the first call, and the sphere count is fixed by that call's list.
        /// </summary>
        internal void Add(float time, Matrix world, List<HitBox> boxes)
        {
            if (slots == null)
            {
                count = boxes.Count;
                times = new float[size];
                slots = new HitBox[size][];
                for (int i = 0; i < size; i++)
                {
                    times[i] = -1;
                    slots[i] = new HitBox[count];
                    for (int j = 0; j < count; j++)
                        slots[i][j] = new HitBox(HitSphereKind.Legs, new BoundingSphere(), 0f);
                }
            }

            times[head] = time;
            for (int i = 0; i < count; i++)
            {
                slots[head][i].Part = boxes[i].Part;
                slots[head][i].DamageRatio = boxes[i].DamageRatio;
                slots[head][i].BoundingBSphere = boxes[i].BoundingBSphere.Transform(world);
            }
            head = (head + 1) % size;
        }

        internal HitBox[] Lookup(float time)
        {
            if (slots == null)
                return Empty;

            int previous = (head - 1 + size) % size;
            HitBox[] newer;
            float newerTime;
            do
            {
                newer = slots[previous];
                newerTime = times[previous];
                previous = (previous - 1 + size) % size;
            } while (previous != head && times[previous] >= time);

            // Unfilled slots hold time -1, so nothing is blended against them.
            float olderTime = times[previous];
            if (!(olderTime > 0 && newerTime > time))
                return newer;

            HitBox[] older = slots[previous];
            HitBox[] result = new HitBox[count];
            float t = (time - olderTime) / (newerTime - olderTime);
            for (int i = 0; i < count; i++)
            {
                BoundingSphere sphere = newer[i].BoundingBSphere;
                sphere.Center = older[i].BoundingBSphere.Center + (sphere.Center - older[i].BoundingBSphere.Center) * t;
                result[i] = new HitBox(newer[i].Part, sphere, newer[i].DamageRatio);
            }
            return result;
        }
    }
}
