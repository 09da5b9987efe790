using System;
using Microsoft.Xna.Framework;

namespace WeldaVo.GunCraft.SkinnedAnimation
{
    /// <summary>Plays the clips of a skinned model: keyframes give the bone transforms, which give the world and then the skin transforms.</summary>
    public class AnimationPlayer
    {
        private AnimationClip currentClipValue;
        private TimeSpan currentTimeValue;
        private int currentKeyframe;
        private Loop loop;

        private Matrix[] boneTransforms;
        private Matrix[] worldTransforms;
        private Matrix[] skinTransforms;

        private SkinningData skinningDataValue;

        public Direction Direction { get; set; }

        public TimeSpan CurrentTime
        {
            get { return currentTimeValue; }
        }

        public bool IsFinished { get; private set; }

        public AnimationPlayer(SkinningData skinningData)
        {
            SetSkinningData(skinningData);
        }

        public void SetSkinningData(SkinningData skinningData)
        {
            skinningDataValue = skinningData;
            boneTransforms = new Matrix[skinningData.BindPose.Count];
            worldTransforms = new Matrix[skinningData.BindPose.Count];
            skinTransforms = new Matrix[skinningData.BindPose.Count];
        }

        public void StartClip(AnimationClip clip, Direction direction, Loop loop)
        {
            StartClip(clip, direction == Direction.Backward ? clip.Duration : TimeSpan.Zero, direction, loop);
        }

        public void StartClip(AnimationClip clip, TimeSpan startTime, Direction direction, Loop loop)
        {
            currentClipValue = clip;
            Direction = direction;
            this.loop = loop;
            IsFinished = false;
            currentTimeValue = TimeSpan.Zero;
            currentKeyframe = 0;
            skinningDataValue.BindPose.CopyTo(boneTransforms, 0);
            UpdateBoneTransforms(startTime, false);
        }

        /// <summary>Advances the clip by time (or moves to time), then recomputes the world and skin transforms. label only names the caller.</summary>
        public void Update(TimeSpan time, bool relativeToCurrentTime, Matrix rootTransform, string label)
        {
            if (relativeToCurrentTime && Direction == Direction.Backward)
                time = -time;
            UpdateBoneTransforms(time, relativeToCurrentTime);
            UpdateWorldTransforms(rootTransform, boneTransforms);
            UpdateSkinTransforms();
        }

        private void UpdateBoneTransforms(TimeSpan time, bool relativeToCurrentTime)
        {
            TimeSpan duration = currentClipValue.Duration;
            if (relativeToCurrentTime)
                time += currentTimeValue;

            if (loop == Loop.Repeat && duration > TimeSpan.Zero)
            {
                while (time >= duration)
                    time -= duration;
                while (time < TimeSpan.Zero)
                    time += duration;
            }
            else if (time >= duration || time <= TimeSpan.Zero)
            {
                if (time > duration)
                    time = duration;
                if (time < TimeSpan.Zero)
                    time = TimeSpan.Zero;
                IsFinished = Direction == Direction.Backward ? time == TimeSpan.Zero : time == duration;
            }

            if (time < currentTimeValue)
            {
                currentKeyframe = 0;
                skinningDataValue.BindPose.CopyTo(boneTransforms, 0);
            }
            currentTimeValue = time;

            var keyframes = currentClipValue.Keyframes;
            while (currentKeyframe < keyframes.Count)
            {
                Keyframe keyframe = keyframes[currentKeyframe];
                if (keyframe.Time > currentTimeValue)
                    break;
                boneTransforms[keyframe.Bone] = keyframe.Transform;
                currentKeyframe++;
            }
        }

        public void UpdateWorldTransforms(Matrix rootTransform, Matrix[] boneTransforms)
        {
            worldTransforms[0] = boneTransforms[0] * rootTransform;
            for (int bone = 1; bone < worldTransforms.Length; bone++)
            {
                int parentBone = skinningDataValue.SkeletonHierarchy[bone];
                worldTransforms[bone] = boneTransforms[bone] * worldTransforms[parentBone];
            }
        }

        public void UpdateSkinTransforms()
        {
            for (int bone = 0; bone < skinTransforms.Length; bone++)
                skinTransforms[bone] = skinningDataValue.InverseBindPose[bone] * worldTransforms[bone];
        }

        public Matrix[] GetBoneTransforms()
        {
            return boneTransforms;
        }

        public Matrix[] GetWorldTransforms()
        {
            return worldTransforms;
        }

        public Matrix[] GetSkinTransforms()
        {
            return skinTransforms;
        }
    }
}
