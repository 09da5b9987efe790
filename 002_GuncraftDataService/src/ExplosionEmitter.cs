using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Red burst where a shot hits a player (ProjectileManager), with the impact texture of
/// AdditiveEmitterPreset.
/// </summary>
internal sealed class ExplosionEmitter : EffectConfigBase
{
	protected override void InitializeSettings(ParticleSettings settings)
	{
		settings.TextureName = ResourceStrings.ResolveString(474043187);
		settings.MaxParticles = 300;
		settings.Lifetime = TimeSpan.FromSeconds(0.4);
		settings.MinSpeed = 0f;
		settings.MaxSpeed = 1.5f;
		settings.Damping = -1f;
		settings.Scale = 0.5f;
		settings.Gravity = new Vector3(0f, -4f, 0f);
		settings.Turbulence = 0f;
		settings.StartColor = Color.DarkRed;
		settings.EndColor = Color.Red;
	}
}
