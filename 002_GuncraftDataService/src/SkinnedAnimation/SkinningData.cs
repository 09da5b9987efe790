using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace WeldaVo.GunCraft.SkinnedAnimation
{
    /// <summary>What a skinned model carries in its Tag: its clips, its skeleton in bind pose and its bone names.</summary>
    public class SkinningData
    {
        public Dictionary<string, AnimationClip> AnimationClips { get; private set; }
        public List<Matrix> BindPose { get; private set; }
        public List<Matrix> InverseBindPose { get; private set; }
        public List<int> SkeletonHierarchy { get; private set; }
        public Dictionary<string, int> BoneIndices { get; private set; }

        public SkinningData(Dictionary<string, AnimationClip> animationClips, List<Matrix> bindPose, List<Matrix> inverseBindPose, List<int> skeletonHierarchy, Dictionary<string, int> boneIndices)
        {
            AnimationClips = animationClips;
            BindPose = bindPose;
            InverseBindPose = inverseBindPose;
            SkeletonHierarchy = skeletonHierarchy;
            BoneIndices = boneIndices;
        }
    }
}
