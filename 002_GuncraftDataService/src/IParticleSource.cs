/*
 * Declares a disposable contract whose implementers pass their output into a ParticleBatch through
 * Send.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

internal interface IParticleSource : System.IDisposable
{
    void Send(ParticleBatch batch);
}
