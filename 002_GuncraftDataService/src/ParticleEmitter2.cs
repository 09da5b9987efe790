/*
 * Sprays a fixed burst of 50 particles from Origin along Direction into a ParticleBatch,
 * overwriting its first 50 slots and setting its count to 50.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

sealed class ParticleEmitter2 : IDisposable, IParticleSource
{
    private readonly Texture2D Sprite;
    private readonly Vector3 Direction;
    private readonly Vector3 Origin;

    internal ParticleEmitter2(Vector3 Origin, Vector3 Direction, Texture2D Sprite)
    {
        this.Sprite = Sprite;
        this.Direction = Direction;
        this.Origin = Origin;
    }

    public void Send(ParticleBatch Batch)
    {
        // Each particle gets a random offset of up to 0.5 per axis, speed 10 along the normalized
        // Direction and gravity, and is white about one time in four, red otherwise; the batch
        // picks its sprite origin within a 70 by 64 area.
        for( int i = 0; i < 50; i++ )
            Batch.particles[i] = new Particle(0.1 + RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom) * 0.4f, Origin + RandomExtensions.NextVector3(SimulationDefaults.SharedRandom, -0.5f, 0.5f),
                Vector3.Normalize( Direction ) * 10f, SimulationDefaults.Gravity, SimulationDefaults.SharedRandom.NextDouble() > 0.75 ? SimulationDefaults.WhiteColor : SimulationDefaults.RedColor, 0.1f + RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom) * 0.1f,
                1f + RandomExtensions.NextFloat01(SimulationDefaults.SharedRandom) * 0.01f, Batch.GetRandomTileOrigin(Sprite, new Rectangle(0, 0, 70, 64), 5));

        Batch.ParticleCount = 50;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
    }
}
