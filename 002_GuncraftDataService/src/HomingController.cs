/*
 * Flies a homing missile for its owner's session: with a target, it aims at the target's largest
 * hit sphere, bends the velocity toward it at a fixed speed and sets the facing angles. It then
 * moves the missile and detonates it when HasCollision finds a solid block or an eligible object's
 * transformed hit sphere.
 */
using System;
using Microsoft.Xna.Framework;

sealed class HomingController : ModeRule
{
	readonly HomingMissile missile;

	internal HomingController(HomingMissile missile) : base(null) { this.missile = missile; }

	internal override void Update(GameTime gameTime, bool z)
	{
		// Sessions whose local team id differs from OwnerId leave the missile untouched.
		if (GameContext.Session.GetLocalTeamId() != missile.OwnerId) 
			return; 

		if (missile.Target != null) 
		{ 
			Vector3 toward; 

			if (missile.Target.Primitives.Count == 0)
				toward = missile.Target.Position - missile.Position; 
			else 
			{ 
				float mostInnerRadius = 0f; 

				// Picks the largest-radius sphere, with its center taken relative to the target's
				// position; if every radius is zero, the first sphere is kept.
				BoundingSphere obj = missile.Target.Primitives[0].Sphere; 
				foreach (Hitbox collisionBall in missile.Target.Primitives)
				{ 
					if (collisionBall.Sphere.Radius > mostInnerRadius)
					{ 
						mostInnerRadius = collisionBall.Sphere.Radius; 
						obj = collisionBall.Sphere; 
					} 
				} 
				toward = obj.Center + missile.Target.Position - missile.Position; 
			} 

			Vector3 steering;

			// When the missile is heading away, the cross product adds a sideways pull so it loops
			// around; Variant 0 turns one way and others turn the other way. Example: toward
			// (1,0,0) with Up steers along (1,0,1), normalized.
			if (Vector3.Dot(missile.Velocity, toward) < 0f)
				steering = Vector3.Normalize(Vector3.Cross(toward, missile.Variant == 0 ? Vector3.Up : Vector3.Down) + toward);
			else
				steering = Vector3.Normalize(toward);

			// The pull is 100 units per second, about 1.67 per frame at 60 frames per second,
			// added before normalizing, which bounds the turn rate; the next line fixes the speed
			// at 30.
			missile.Velocity = Vector3.Normalize(steering * 100f * (float) gameTime.ElapsedGameTime.TotalSeconds + missile.Velocity); 

			missile.Velocity *= 30f; 

			Vector3 test = missile.Velocity; test.Y = 0f; 
			missile.Yaw = (float)Math.Atan2(test.Z, test.X); 
			missile.Scale = (float)Math.Atan2(missile.Velocity.Y, test.Length());
		}

		missile.Position += missile.Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds; 

		if (HasCollision()) 
			missile.Detonate(gameTime);
	}

	internal bool HasCollision()
	{
		BlockState currentBlock = WorldManager.GetBlockAt(missile.Position);

		if (TileTable.Tiles[(int)currentBlock.Type].IsSolid) return true;

		PlayerCharacter gob = GameContext.Session.Players[missile.OwnerId];

		BoundingSphere projectileBall = new BoundingSphere(Microsoft.Xna.Framework.Vector3.Zero, 0.25f).Transform(missile.GetWorldMatrix());
		BoundingSphere boundingBall;

		foreach (SceneObject mutanFantasma in GameContext.Session.Projectiles)
		{ 
			if (mutanFantasma is SeekerDrone)
				continue; 

			PlayerCharacter player = mutanFantasma as PlayerCharacter;
			if (player != null) { 
				// Players are ignored when inactive, the owner, teammates in team modes,
				// spectators, eliminated or paused.
				if (!player.IsActive || player.PlayerId == gob.PlayerId || 
				(GameState.Session.IsEnabledForMode() && player.Team == gob.Team) || 
				player.Team == Team.XYZ_Spectator || player.IsEliminated) 
					continue; 

				if (player.IsPaused) 
					continue; 
			}  
			else if (mutanFantasma is Vehicle)
			{
				Vehicle vehicle = mutanFantasma as Vehicle;
				if (vehicle.GetDriver() != null)
				{
					if (vehicle.GetDriver() == gob) 
						continue; 
					if (GameState.Session.IsEnabledForMode() && vehicle.GetDriver().Team == gob.Team) 
						continue; 
				}
			} 
			else
			{
				// Driverless vehicles stay hittable; any other object is cast to Unit, and the
				// owner's own units are skipped unless they are PathWalker or BossEnemy.
				if (((Unit)mutanFantasma).OwnerId == missile.OwnerId && !(mutanFantasma is PathWalker) && !(mutanFantasma is BossEnemy))
					continue;
			} 

			foreach (Hitbox ball in mutanFantasma.Primitives)
			{ 
				boundingBall = ball.Sphere.Transform(mutanFantasma.GetWorldMatrix()); 

				if (boundingBall.Intersects(projectileBall))
					return true; 
			}
		}

		return false;
	}
}
