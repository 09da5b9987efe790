/*
 * Fills a particle settings object with fixed values for one effect: at most 2000 gray,
 * half-transparent particles that live two seconds. They start at up to speed 2, fall under a unit
 * downward gravity and spin randomly between -5 and 5.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

internal sealed class EffectConfigurator : EffectConfigBase
{
    protected override void InitializeSettings(ParticleSettings settings)
    {
        settings.TextureName = ResourceStrings.ResolveString(474043322);
        settings.MaxParticles = 0x7d0;
        settings.Lifetime = TimeSpan.FromSeconds(2.0);
        settings.MinSpeed = 0f;
        settings.MaxSpeed = 2f;
        settings.Damping = -1f;
        settings.Scale = 1f;
        settings.Gravity = new Vector3(0f, -1f, 0f);
        settings.Turbulence = 0f;
        settings.StartColor = Color.Gray * 0.5f;
        settings.EndColor = Color.Gray * 0.5f;
        settings.MinRotation = -5f;
        settings.MaxRotation = 5f;
        // The fade-in start and end are equal, and the fade-out runs from 1 to 3.
        settings.FadeInStart = 0.5f;
        settings.FadeInEnd = 0.5f;
        settings.FadeOutStart = 1f;
        settings.FadeOutEnd = 3f;
    }
}
