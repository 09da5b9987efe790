using Microsoft.Xna.Framework;

/// <summary>
/// One small textured cube of a ParticleBatch (block debris, blood, sparks): it falls under its
/// acceleration until its lifetime runs out.
/// </summary>
internal struct Particle
{
	internal double secondsLifetime;
	private readonly double baseTime;
	internal Vector3 position;
	private Vector3 velocity;
	private readonly Vector3 acceleration;
	internal Vector4 color;
	internal float scale;
	private readonly float timeScale;
	internal Vector2 texturePosition;

	internal Particle(double lifetime, Vector3 position, Vector3 velocity, Vector3 acceleration, Vector4 color, float scale, float timeScale, Vector2 texturePosition)
	{
		this.secondsLifetime = lifetime;
		this.baseTime = lifetime;
		this.position = position;
		this.velocity = velocity;
		this.acceleration = acceleration;
		this.color = color;
		this.scale = scale;
		this.timeScale = timeScale;
		this.texturePosition = texturePosition;
	}

	/// <summary>The lifetime the particle started with.</summary>
	internal double GetBaseTime()
	{
		return baseTime;
	}

	/// <summary>Ages the particle by the elapsed seconds and moves it.</summary>
	internal void Refresh(float seconds)
	{
		float step = seconds * timeScale;
		secondsLifetime -= seconds;
		velocity += acceleration * step;
		position += velocity * step;
	}
}
