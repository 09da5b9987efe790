using System;
using System.Collections.Generic;

namespace WeldaVo.GunCraft.SkinnedAnimation
{
    /// <summary>One animation: its length and its keyframes, sorted by time.</summary>
    public class AnimationClip
    {
        public TimeSpan Duration { get; private set; }
        public List<Keyframe> Keyframes { get; private set; }

        public AnimationClip(TimeSpan duration, List<Keyframe> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }
    }
}
