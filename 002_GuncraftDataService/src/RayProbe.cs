using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Short-lived additive sparks: muzzle sparks of the weapons and the jetpack's exhaust
/// (same texture as SparkEmitterConfig).
/// </summary>
internal sealed class RayProbe : EffectConfigBase
{
	protected override void InitializeSettings(ParticleSettings settings)
	{
		settings.TextureName = ResourceStrings.ResolveString(474043151);
		settings.MaxParticles = 200;
		settings.Lifetime = TimeSpan.FromSeconds(0.25);
		settings.MinSpeed = 0.5f;
		settings.MaxSpeed = 2f;
		settings.Damping = -1f;
		settings.Scale = -0.5f;
		settings.Gravity = new Vector3(0f, -1f, 0f);
		settings.Turbulence = 0f;
		settings.StartColor = Color.White;
		settings.EndColor = Color.Orange;
		settings.Blend = BlendState.Additive;
	}
}
