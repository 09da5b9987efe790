/*
 * Configures a particle effect of up to 600 stationary particles using the "dagMap" texture. They
 * live fifteen seconds with no gravity, turbulence or damping, zero scale and rotation between -1
 * and 1, and their colour goes from dark gray to gray.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


sealed class SpawnItemDefinition : EffectConfigBase
{

    protected override void InitializeSettings(ParticleSettings particleDefinition)
    {
        particleDefinition.TextureName = "dagMap";


        particleDefinition.MaxParticles = 600;
        particleDefinition.Lifetime = TimeSpan.FromSeconds(15);
        particleDefinition.MinSpeed = 0f;
        particleDefinition.MaxSpeed = 0f;
        particleDefinition.Damping = 0f;
        particleDefinition.Scale = 0f;
        particleDefinition.Gravity = Vector3.Zero;
        particleDefinition.Turbulence = 0f;
        particleDefinition.MinRotation = -1f;
        particleDefinition.MaxRotation = 1f;
        particleDefinition.FadeInStart = 5f;
        particleDefinition.FadeInEnd = 10f;
        particleDefinition.FadeOutStart = 10f;
        particleDefinition.FadeOutEnd = 20f;
        particleDefinition.StartColor = Color.DarkGray;
        particleDefinition.EndColor = Color.Gray;
    }
}
