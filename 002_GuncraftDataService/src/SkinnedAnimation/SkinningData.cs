using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace WeldaVo.GunCraft.SkinnedAnimation
{
    /// <summary>What a skinned model carries in its Tag: its clips, its skeleton in bind pose and its bone names.</summary>
    public class SkinningData
    {
        public NameMap<AnimationClip> AnimationClips { get; private set; }
        public List<Matrix> BindPose { get; private set; }
        public List<Matrix> InverseBindPose { get; private set; }
        public List<int> SkeletonHierarchy { get; private set; }
        public NameMap<int> BoneIndices { get; private set; }

        public SkinningData(NameMap<AnimationClip> animationClips, List<Matrix> bindPose, List<Matrix> inverseBindPose, List<int> skeletonHierarchy, NameMap<int> boneIndices)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
            BoneIndices = boneIndices;
        }

        /// <summary>The skinning data of a blank model (missing art): one bone in identity pose and one clip of no length.</summary>
        public static SkinningData Blank()
        {
            NameMap<AnimationClip> clips = new NameMap<AnimationClip> { IsBlank = true };
            clips.Add(string.Empty, new AnimationClip(TimeSpan.Zero, new List<Keyframe>()));
            NameMap<int> bones = new NameMap<int> { IsBlank = true };
            bones.Add(string.Empty, 0);
            return new SkinningData(clips, new List<Matrix> { Matrix.Identity }, new List<Matrix> { Matrix.Identity }, new List<int> { -1 }, bones);
        }
    }

    /// <summary>Clips or bones by name. A blank model has one of each, which answers to every name.</summary>
    public class NameMap<T> : Dictionary<string, T>
    {
        internal bool IsBlank;

        public new T this[string name]
        {
            get { return IsBlank ? Values.First() : base[name]; }
            set { base[name] = value; }
        }

        public new bool ContainsKey(string name)
        {
            return IsBlank || base.ContainsKey(name);
        }

        public new bool TryGetValue(string name, out T value)
        {
            if (!IsBlank)
                return base.TryGetValue(name, out value);
            value = Values.First();
            return true;
        }
    }
}
