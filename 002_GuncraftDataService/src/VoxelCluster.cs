/*
 * Fills a cube of particles around a position when built, one per integer offset, and afterwards
 * only counts down its remaining time; Update ignores the target it is passed.
 */
using Microsoft.Xna.Framework;


sealed class VoxelCluster : Vector3Tween
{
    private int size;

    internal VoxelCluster(EffectConfigBase effect, Vector3 position, int size, float duration)
        : base(effect, 1f, position, duration)
    {
        effect.CreateDefaultDisplay();
        GameContext.Session.GetBootstrapper().GetForegroundSprites().Add(effect);
        this.size = size;
        // Bounds run from -size/2 up to but not including (size+1)/2, giving size values per axis:
        // size 3 gives -1..1 and size 4 gives -2..1.
        for (int x = -this.size / 2; x < (this.size + 1) / 2; x++)
        {
            for (int y = -this.size / 2; y < (this.size + 1) / 2; y++)
            {
                for (int z = -this.size / 2; z < (this.size + 1) / 2; z++)
                {
                    effect.AddParticle(GetValue() + new Vector3(x, y, z), Vector3.Zero);
                }
            }
        }
    }

    internal override void Update(GameTime gameTime, Vector3 target)
    {
        Remaining -= (float)gameTime.ElapsedGameTime.TotalSeconds;
    }
}
