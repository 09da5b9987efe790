/*
 * Small segmented-worm enemy that decides on each Initialize whether it hunts. A hunting worm
 * retargets the nearest target at most every 5 seconds while it is low. Its chance of hunting
 * rises after each time it is not picked.
 */
using Microsoft.Xna.Framework;


internal sealed class MiniGraboidEnemy : SegmentedWorm
{
    bool wantsTarget;

    const float BaseTargetChance = 0.25f;
    /// <summary>
    /// Chance that Initialize sets wantsTarget. It rises by 0.10 after each miss on this instance
    /// and returns to 0.25 after a hit, so two misses give 0.45.
    /// </summary>
    float targetChance = MiniGraboidEnemy.BaseTargetChance;

    internal MiniGraboidEnemy(byte strength, short enemyNumberOnWave, bool isSpawned = false)
        : base(strength, enemyNumberOnWave, isSpawned, CreatureKind.XYZ_MiniGraboid)
    {
        this.segmentRadius = 0.5f;
        this.textureIndex = 1;
    }

    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        base.UpdateSpatialIndex(gameTime);

        // Speed is compared with total game time and set 5 seconds ahead after a retarget, so it
        // holds the earliest time of the next retarget. Retargeting also needs Y below 5, and it
        // returns early, skipping the chasing check.
        if (gameTime.TotalGameTime.TotalSeconds > this.Speed)
        {
            if (this.Position.Y < 5.0f && this.wantsTarget)
            {
                this.Target = this.FindNearestTarget();
                this.Speed = (float)gameTime.TotalGameTime.TotalSeconds + 5.0f;
                return;
            }
        }

        // While the behaviour reports chasing, any target is dropped.
        if (((UnitController)this.GetBehaviour()).IsChasing)
        {
            Target = null;
        }
    }

    internal override void Initialize()
    {
        if(RandomExtensions.NextFloat01(GameState2.RandomSource) <= targetChance)
        {
            wantsTarget = true;
            targetChance = MiniGraboidEnemy.BaseTargetChance;
        }
        else
        {
            wantsTarget = false;
            targetChance += 0.10f;
        }
    }
}
