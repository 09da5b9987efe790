using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Base of the billboard particle effects (smoke, sparks, flashes, trails). A subclass fills in
/// the ParticleSettings; the effect keeps up to MaxParticles live particles in a ring, moves them
/// each update and draws them as camera-facing quads.
/// </summary>
internal abstract class EffectConfigBase
{
	private struct Billboard
	{
		internal Vector3 Position;
		internal Vector3 Velocity;
		internal float Age;
		internal float Angle;
		internal float Spin;
	}

	private static readonly Random random = new Random();
	private static BasicEffect effect;

	private ParticleSettings settings;
	private Billboard[] particles;
	private int first;
	private int count;
	private Texture2D texture;
	private Matrix view = Matrix.Identity;
	private Matrix projection = Matrix.Identity;
	private VertexPositionColorTexture[] vertices;

	protected abstract void InitializeSettings(ParticleSettings settings);

	/// <summary>Reads the subclass's settings and makes room for its particles.</summary>
	internal void CreateDefaultDisplay()
	{
		settings = new ParticleSettings();
		InitializeSettings(settings);
		particles = new Billboard[settings.MaxParticles];
		vertices = new VertexPositionColorTexture[settings.MaxParticles * 6];
		first = 0;
		count = 0;
	}

	/// <summary>Loads the texture and the shared effect (again after the device was reset).</summary>
	internal void LoadContent()
	{
		texture = GameContext.GetContent().Load<Texture2D>(settings.TextureName);
		if (effect == null)
		{
			effect = new BasicEffect(GameContext.GetDevice());
			effect.TextureEnabled = true;
			effect.VertexColorEnabled = true;
		}
	}

	/// <summary>Sets the camera the particles face.</summary>
	internal void SetCamera(Matrix view, Matrix projection)
	{
		this.view = view;
		this.projection = projection;
	}

	/// <summary>Starts ParticlesPerFrame particles at the position; the oldest makes room when full.</summary>
	internal void AddParticle(Vector3 position, Vector3 velocity)
	{
		for (int i = 0; i < settings.ParticlesPerFrame; i++)
		{
			if (count == particles.Length)
			{
				first = (first + 1) % particles.Length;
				count--;
			}
			Vector3 direction = new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f);
			if (direction != Vector3.Zero)
			{
				direction.Normalize();
			}
			float speed = MathHelper.Lerp(settings.MinSpeed, settings.MaxSpeed, (float)random.NextDouble());
			Billboard particle;
			particle.Position = position;
			particle.Velocity = velocity + direction * speed;
			particle.Age = 0f;
			particle.Angle = 0f;
			particle.Spin = settings.Rotation + MathHelper.Lerp(settings.MinRotation, settings.MaxRotation, (float)random.NextDouble());
			particles[(first + count) % particles.Length] = particle;
			count++;
		}
	}

	/// <summary>Moves and ages the particles and retires those past their lifetime.</summary>
	internal void Update(GameTime gameTime)
	{
		float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
		float lifetime = (float)settings.Lifetime.TotalSeconds;
		for (int i = 0; i < count; i++)
		{
			int index = (first + i) % particles.Length;
			particles[index].Age += seconds;
			particles[index].Velocity += settings.Gravity * seconds;
			particles[index].Velocity *= Math.Max(0f, 1f + settings.Damping * seconds);
			if (settings.Turbulence != 0f)
			{
				particles[index].Velocity += new Vector3((float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f, (float)random.NextDouble() - 0.5f) * settings.Turbulence * seconds;
			}
			particles[index].Position += particles[index].Velocity * seconds;
			particles[index].Angle += particles[index].Spin * seconds;
		}
		while (count > 0 && particles[first].Age >= lifetime)
		{
			first = (first + 1) % particles.Length;
			count--;
		}
	}

	/// <summary>Draws the live particles as quads facing the camera.</summary>
	internal void Draw(GameTime gameTime)
	{
		if (count == 0 || texture == null)
		{
			return;
		}
		Matrix camera = Matrix.Invert(view);
		float lifetime = (float)settings.Lifetime.TotalSeconds;
		int vertexCount = 0;
		for (int i = 0; i < count; i++)
		{
			Billboard particle = particles[(first + i) % particles.Length];
			float age = lifetime > 0f ? MathHelper.Clamp(particle.Age / lifetime, 0f, 1f) : 1f;
			float size = Math.Max(0f, 1f + settings.Scale * age) * 0.5f;
			Color color = Color.Lerp(settings.StartColor, settings.EndColor, age) * (settings.Alpha * (1f - age));
			Matrix turn = Matrix.CreateFromAxisAngle(camera.Backward, particle.Angle);
			Vector3 right = Vector3.TransformNormal(camera.Right, turn) * size;
			Vector3 up = Vector3.TransformNormal(camera.Up, turn) * size;
			VertexPositionColorTexture topLeft = new VertexPositionColorTexture(particle.Position - right + up, color, new Vector2(0f, 0f));
			VertexPositionColorTexture topRight = new VertexPositionColorTexture(particle.Position + right + up, color, new Vector2(1f, 0f));
			VertexPositionColorTexture bottomLeft = new VertexPositionColorTexture(particle.Position - right - up, color, new Vector2(0f, 1f));
			VertexPositionColorTexture bottomRight = new VertexPositionColorTexture(particle.Position + right - up, color, new Vector2(1f, 1f));
			vertices[vertexCount++] = topLeft;
			vertices[vertexCount++] = topRight;
			vertices[vertexCount++] = bottomLeft;
			vertices[vertexCount++] = bottomLeft;
			vertices[vertexCount++] = topRight;
			vertices[vertexCount++] = bottomRight;
		}
		GraphicsDevice device = GameContext.GetDevice();
		device.BlendState = settings.Blend;
		device.DepthStencilState = DepthStencilState.DepthRead;
		effect.World = Matrix.Identity;
		effect.View = view;
		effect.Projection = projection;
		effect.Texture = texture;
		foreach (EffectPass pass in effect.CurrentTechnique.Passes)
		{
			pass.Apply();
			device.DrawUserPrimitives(PrimitiveType.TriangleList, vertices, 0, vertexCount / 3);
		}
		device.DepthStencilState = DepthStencilState.Default;
	}
}
