/*
 * Moves a burst from the origin with a random velocity, under a constant downward pull, while a
 * tween follows its position each frame. After more than 1.5 seconds of summed frame time it emits
 * 30 particles from the primary effect and 50 from the secondary effect, at the final position and
 * velocity. It then reports that it has finished.
 */
using System;

using Microsoft.Xna.Framework;

sealed class DebrisBurst
{
    EffectConfigBase primaryEffect, secondaryEffect;
    Vector3Tween tween;
    Vector3 position, velocity;
    float elapsed;

    internal DebrisBurst( EffectConfigBase xParticle, EffectConfigBase xParticle_2, EffectConfigBase planeParticle)
    {
        primaryEffect = xParticle;
        secondaryEffect = xParticle_2;

        position = Vector3.Zero;
        // X and Z fall between -30 and 30, and Y between 20 and 60, so the burst always starts
        // upward.
        velocity.X = (float)(random.NextDouble() - 0.5) * 60f;
        velocity.Y = (float)(random.NextDouble() + 0.5) * 40f;
        velocity.Z = (float)(random.NextDouble() - 0.5) * 60f;

        tween = new Vector3Tween(planeParticle, 200f, position, 10f);
    }

    private static System.Random random = new System.Random();

    internal bool UpdateBurst(GameTime timeElapsed)
    {
        float totalSeconds = (float)timeElapsed.ElapsedGameTime.TotalSeconds;

        // Position is advanced with the old velocity, and then Y velocity loses 15 units per
        // second.
        position += velocity * totalSeconds;
        velocity.Y -= totalSeconds * 15f;

        elapsed += totalSeconds;

        tween.Update(timeElapsed, position);

        // UpdateBurst returns false on the frame that emits particles, which tells the caller the
        // burst is done.
        if (elapsed > 1.5f)
        {
            for (int i = 0; i < 30; i++)
            {
                primaryEffect.AddParticle(position, velocity);
            }

            for (int k = 0; k < 50; k++)
            {
                secondaryEffect.AddParticle(position, velocity);
            }

            return false;
        }

        return true;
    }
}
