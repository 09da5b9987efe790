/*
 * Configures a particle effect of up to 1000 motionless, unrotated particles that live four
 * seconds at half scale with light damping. Its texture name comes from ResourceStrings by numeric
 * id, and all four fade points are 0.2.
 */
using System;
using Microsoft.Xna.Framework;


sealed class ShellDefinition : EffectConfigBase
{

    protected override void InitializeSettings(ParticleSettings particleDefinition)
    {
        particleDefinition.TextureName = ResourceStrings.ResolveString(474043301);

        particleDefinition.MaxParticles = 1000;
        particleDefinition.Lifetime = TimeSpan.FromSeconds(4);
        particleDefinition.Rotation = 0f;
        particleDefinition.MinSpeed = 0f;
        particleDefinition.MaxSpeed = 0f;
        particleDefinition.Damping = 0.1f;
        particleDefinition.Scale = 0.5f;
        particleDefinition.MaxRotation = 0f;
        particleDefinition.MinRotation = 0f;
        particleDefinition.FadeInStart = 0.2f;
        particleDefinition.FadeInEnd = 0.2f;
        particleDefinition.FadeOutStart = 0.2f;
        particleDefinition.FadeOutEnd = 0.2f;
    }
}
