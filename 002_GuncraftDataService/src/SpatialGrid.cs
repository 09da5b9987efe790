using System.Collections.Generic;
using Microsoft.Xna.Framework;

/// <summary>
/// A fixed ring of timestamped, world-space hitbox snapshots, so a shot can be tested against
/// the pose an entity had at an earlier time (client counterpart of the server's ZoneBuffer).
/// </summary>
internal sealed class SpatialGrid
{
	private sealed class Snapshot
	{
		internal double Time;
		internal Hitbox[] Hitboxes;
	}

	private static readonly Hitbox[] Empty = new Hitbox[0];
	private readonly int size;
	private int hitboxCount;
	private int head;
	private Snapshot[] snapshots;

	internal SpatialGrid(int size)
	{
		this.size = size;
	}

	/// <summary>
	/// Stores the hitboxes moved into world space; the ring and its hitbox count are set up on
	/// the first call.
	/// </summary>
	internal void Add(float time, Matrix world, List<Hitbox> hitboxes)
	{
		if (snapshots == null)
		{
			hitboxCount = hitboxes.Count;
			snapshots = new Snapshot[size];
			for (int i = 0; i < size; i++)
			{
				snapshots[i] = new Snapshot { Time = -1, Hitboxes = new Hitbox[hitboxCount] };
				for (int j = 0; j < hitboxCount; j++)
				{
					snapshots[i].Hitboxes[j] = new Hitbox(default(HitboxKind), new BoundingSphere(), 0f);
				}
			}
		}
		Snapshot snapshot = snapshots[head];
		snapshot.Time = time;
		for (int i = 0; i < hitboxCount; i++)
		{
			snapshot.Hitboxes[i].Kind = hitboxes[i].Kind;
			snapshot.Hitboxes[i].DamageMultiplier = hitboxes[i].DamageMultiplier;
			snapshot.Hitboxes[i].Sphere = hitboxes[i].Sphere.Transform(world);
		}
		head = (head + 1) % size;
	}

	/// <summary>
	/// The hitboxes at the given time: the newest snapshot not later than it, with the sphere
	/// centres blended towards the next snapshot.
	/// </summary>
	internal Hitbox[] Lookup(float time)
	{
		Hitbox[] result = Empty;
		if (snapshots != null)
		{
			int previous = (head - 1 + size) % size;
			float previousTime;
			do
			{
				result = snapshots[previous].Hitboxes;
				previousTime = (float)snapshots[previous].Time;
				previous = (previous - 1 + size) % size;
			}
			while (previous != head && snapshots[previous].Time >= time);
			Snapshot earlier = snapshots[previous];
			if (earlier.Time > 0 && previousTime > time)
			{
				for (int i = 0; i < result.Length; i++)
				{
					result[i].Sphere.Center = earlier.Hitboxes[i].Sphere.Center + (result[i].Sphere.Center - earlier.Hitboxes[i].Sphere.Center) * (float)((time - earlier.Time) / (previousTime - earlier.Time));
				}
			}
		}
		return result;
	}

	/// <summary>Queues the hitboxes, moved by the world matrix, as see-through debug spheres.</summary>
	internal void DrawHitboxes(float alpha, Matrix world, List<Hitbox> hitboxes)
	{
		foreach (Hitbox hitbox in hitboxes)
		{
			BoundingSphere sphere = hitbox.Sphere.Transform(world);
			ProjectileManager.QueueSphere(sphere.Center, sphere.Radius, Color.Red * alpha);
		}
	}
}
