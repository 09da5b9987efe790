/*
 * Spawns particles along the path from the last position to the new one, at a fixed rate per
 * second into Target. The time left over between emissions carries across frames in updateBucket,
 * so the spacing between emissions stays steady however long each frame lasts. Remaining counts
 * down by the elapsed time of each frame.
 */
using System;
using Microsoft.Xna.Framework;

internal class Vector3Tween
{
    internal EffectConfigBase Target;
    private float updatesPerSecondInverse;
    private Vector3 oldCPU;
    protected Vector3 Value;
    private float updateBucket;
    internal float Remaining;

    internal Vector3Tween(EffectConfigBase target, float updatesPerSecond, Vector3 position, float remaining)
    {
        this.Target = target;

        // Seconds between emissions; a rate of 10 gives 0.1 seconds.
        this.updatesPerSecondInverse = 1f / updatesPerSecond;

        // oldCPU starts at the initial position, so the first update emits along the path from
        // there.
        oldCPU = position;

        Value = position;

        Remaining = remaining;
    }

    internal Vector3 GetLastValue()
    {
        return oldCPU;
    }

    internal Vector3 GetValue()
    {
        return Value;
    }

    internal void SetValue(Vector3 val)
    {
        Value = val;
    }

    internal virtual void Update(GameTime t0, Vector3 value)
    {
        if (t0 == null)
        {
            throw new ArgumentNullException(ResourceStrings.ResolveString(474042586));
        }

        float elapsed = (float)t0.ElapsedGameTime.TotalSeconds;

        // A frame with zero elapsed time emits nothing and leaves Remaining as it is, but the
        // stored position still moves to the new value.
        if (elapsed > 0.0f)
        {
            Remaining -= elapsed;

            Vector3 velocity = (value - oldCPU) / elapsed;

            // With an interval of 0.1, a bucket of 0.05 and 0.2 elapsed seconds, timeLeft is 0.25
            // and offset is −0.05. The loop emits at 25% and 75% of the path and leaves 0.05 in
            // the bucket.
            float timeLeft = updateBucket + elapsed;
            float offset = -updateBucket;

            while (timeLeft > updatesPerSecondInverse)
            {
                offset += updatesPerSecondInverse;
                timeLeft -= updatesPerSecondInverse;

                float amount = offset / elapsed;
                Vector3 point = Vector3.Lerp(oldCPU, value, amount);

                // Every particle in this frame gets the same velocity, the average over the whole
                // frame.
                Target.AddParticle(point, velocity);
            }

            updateBucket = timeLeft;
        }

        oldCPU = value;
    }
}
