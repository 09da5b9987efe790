using System;
using Microsoft.Xna.Framework;

namespace WeldaVo.GunCraft.SkinnedAnimation
{
    /// <summary>The transform of one bone, relative to its parent, at one time of a clip.</summary>
    public class Keyframe
    {
        public int Bone { get; private set; }
        public TimeSpan Time { get; private set; }
        public Matrix Transform { get; private set; }

        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }
    }
}
