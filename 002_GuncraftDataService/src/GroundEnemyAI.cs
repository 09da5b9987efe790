/*
 * Drives one ground enemy. On the owning team's machine it runs a per-frame state machine: it
 * lunges at a player close enough, chases a visible one, or follows nodes from PathfindingService,
 * placing steel blocks and mining blocks to climb or drop toward its target. Other machines apply
 * position, rotation and animation from network messages and interpolate between them. PathNodes
 * is read from its end, so the last node is the next step and index 0 is the one nearest the
 * target. PathReady decides between turning and moving, and PathDirty decides between flat and
 * vertical handling.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using WeldaVo.Guncraft.model;
using WeldaVo.GunCraft.SkinnedAnimation;
using Lidgren.Network;
using PathNode = PathfindingService.PathNode;
using PathMoveKind = PathfindingService.PathNode.PathMoveKind;
using PathTraversalInfo = PathfindingService.PathNode.PathTraversalInfo;

sealed class GroundEnemyAI : PathWalker
{
	/// <summary>
	/// Counted down in seconds by UpdateSpatialIndex, and the enemy idles while it is positive. It
	/// is set to 1.0 after placing a block and 0.1 after each mining hit.
	/// </summary>
	internal Single PlaceCooldown; // block placing / mining timer
	/// <summary>
	/// While set, UpdateSpatialIndex sends movement through BreakDiagonalBoxes, which lifts the
	/// enemy one block and then clears this flag.
	/// </summary>
	private Boolean needToBreakAccess;
	/// <summary>
	/// Compared against the tile's Hardness and reset to zero when the block is removed.
	/// MineBlockAbove and the side-block mining in TurnForVerticalTravel share this one counter.
	/// </summary>
	private Int32 minedBlocks; // mined units counter
	/// <summary>
	/// Picks which horizontal coordinate BreakDiagonalBoxes and BreakDiagonalBoxes2 snap to a block
	/// edge before moving vertically.
	/// </summary>
	private BlastFlags destroyDirection;
	
	private Single walkMultiplier = 3.0f; // walking multiplier
	/// <summary>
	/// World units per second, set to walkMultiplier times the constructor's speedMultiplier. For
	/// example, 1.5 gives 4.5.
	/// </summary>
	private Single walkingSpeed; // walking speed
	/// <summary>
	/// Gate for the one-time lunge. A lunge clears it; finishing a path step, picking a chase
	/// target or an unfinished mining hit sets it again.
	/// </summary>
	private Boolean canAttack = true;
	
	/// <summary>
	/// While set, the local update only shows animation state 2 and returns.
	/// </summary>
	internal Boolean IsAttacking;
	/// <summary>
	/// While set, the local update stops after the projectile and bounds checks. It is set when the
	/// enemy is enclosed, or when the target is below and no way down is found.
	/// </summary>
	internal Boolean IsBlocked2;
	
	private Quaternion targetRotation = Quaternion.Identity; // the final rotation
	private Quaternion startRotation = Quaternion.Identity; // the rotation when the turn began
	/// <summary>
	/// While true, the local update only advances UpdateRotation. The Turn methods set it and
	/// UpdateRotation clears it once the turn completes.
	/// </summary>
	private Boolean verticalTravelHasJustEnded;
	/// <summary>
	/// Slerp factor from 0 to 1 between startRotation and targetRotation, advanced by rotationSpeed
	/// per second.
	/// </summary>
	private Single rotationProgress;
	private Single rotationSpeed = 1;
	private PlayerCharacter chasedPlayer; // player being chased
	/// <summary>
	/// Used by GetWorldMatrix, so hitboxes and rendering follow it, and sent component by component
	/// in SendStateUpdate.
	/// </summary>
	internal Quaternion Rotation;
	/// <summary>
	/// previousRotation and networkRotation are the endpoints Interpolate blends between on
	/// non-owning machines.
	/// </summary>
	private Quaternion previousRotation;
	private Quaternion networkRotation;
	
	internal GroundEnemyAI(Byte playerId, Int16 objectId, Single speedMultiplier, Boolean remote = false)
		: base(playerId, objectId, remote, CreatureKind.XYZ_GroundAIEnemy)
	{
		// One point of life, so any lethal event ends the enemy by setting RemainingLife to 0.
		RemainingLife = InitialLife = 1;
		this.walkingSpeed = walkMultiplier * speedMultiplier;
		
		SetBehaviour(new FallingEntity(GameContext.Session.GetLocalPlayer(), this));

		/* load animations */
		Target = FindNearestTarget();
		// The order of AddSlot calls fixes the slot indices; ApplyNetworkUpdate checks a received
		// state byte against Slots.Count.
		AddSlot("idlex", Loop.NoLoop);
		AddSlot("idlex", Loop.Backward);
		AddSlot("runx", Loop.NoLoop);
		AddSlot("hitx", Loop.NoLoop);
		
		/* load collision spheres */
		OverlayPrimitives.Add(new Hitbox(HitboxKind.XYZ_Torso, new BoundingSphere(new Vector3(0, 0.4f, 0), 0.4f), 1.0f));
		// CheckBoundingHit transforms Primitives[0], so this torso sphere has to stay the first
		// primitive.
		Primitives.Add(new Hitbox(HitboxKind.XYZ_Torso, new BoundingSphere(new Vector3(0, 0.4f, 0), 0.4f), 1.0f));
		
		UpdateBounds();
		DamageType = 5;
	}
	
	protected internal override void UpdateSpatialIndex(Microsoft.Xna.Framework.GameTime gameTime)
	{
		// The base update and the projectile test run on every machine; only the AI below is
		// limited to the owning team.
		base.UpdateSpatialIndex(gameTime);
		
		CheckBoundingHit(gameTime);
		
		if (OwnerId == GameContext.Session.GetLocalTeamId())
		{
			Chunk chunk = WorldManager.GetChunkAt(Position);
			// Leaving loaded chunks, or drifting at least one chunk width outside the world
			// bounds, kills the enemy at once.
			if (chunk == null || WorldManager.DistanceOutsideBounds(Position) >= Chunk.ChunkSize.X)
			{
				RemainingLife = 0;
				return;
			}
			
			// These early returns set a priority: blocked, attacking, turning, cooldown. At most
			// one of them acts per frame.
			if (IsBlocked2)
				return;
			if (IsAttacking)
			{ 
				ApplyAnimationState(2); 
				return; 
			}
			
			if (verticalTravelHasJustEnded)
			{
				UpdateRotation(gameTime);
				return;
			}
			
			if (PlaceCooldown > 0.0f)
			{
				ApplyAnimationState(0);
				// Subtracts elapsed seconds, so a 1.0 cooldown at 60 frames per second lasts about
				// 60 frames.
				PlaceCooldown -= (Single) gameTime.ElapsedGameTime.TotalSeconds;
				if (PlaceCooldown <= 0.0f)
				{
					IsAttacking = false;
					IsBlocked2 = false;
				}
				return;
			}
			
			foreach (PlayerCharacter pl in GameContext.Session.Players.Values)
			{
				// A player is eligible only when not spectating, paused, eliminated or dead, and
				// when standing in a loaded position.
				if (pl.Team != Team.XYZ_Spectator && !pl.IsPaused && !pl.IsEliminated && WorldManager.IsPositionLoaded((UInt32) pl.Position.X, (UInt32) pl.Position.Y, (UInt32) pl.Position.Z) && !pl.IsDeadState && !WeaponModel.IsDeathState(pl.Animator.GetMotionState()))
				{
					Vector3 toPlayer = Position - pl.Position;
					// 25 is the squared distance, so the lunge range is 5 units.
					if (toPlayer.LengthSquared() <= 25)
					{
						if (((FallingEntity) GetBehaviour()).IsPathClear(pl) && canAttack)
						{
							IsAttacking = true;
							canAttack = false;
							this.chasedPlayer = null;
							// launch itself at the player
							Velocity = Vector3.Normalize(pl.GetHeadPosition() - Position) * 20;
							return;
						}
					}
				}
			}
			
			if (chasedPlayer != null)
			{
				// 400 is the squared range, that is 20 units. When the player dies, moves out of
				// range or loses line of sight, the chase ends and the node path is dropped.
				if (!chasedPlayer.IsEliminated && (Position - chasedPlayer.Position).LengthSquared() <= 400 && HasLineOfSight(chasedPlayer))
				{
					Vector3 toTarget = new Vector3(chasedPlayer.Position.X - Position.X, 0, chasedPlayer.Position.Z - Position.Z);
					Position += Vector3.Normalize(toTarget) * walkingSpeed * (Single) gameTime.ElapsedGameTime.TotalSeconds;
					// Scale and Alpha serve as pitch and roll in the next call, so zeroing them
					// keeps the enemy upright while it chases.
					Scale = Alpha = 0.0f;
					// Atan2(x, z) gives 0 for a target straight along +Z and pi/2 for one straight
					// along +X.
					Yaw = (Single) Math.Atan2((Double) toTarget.X, (Double) toTarget.Z);
					Rotation = Quaternion.CreateFromYawPitchRoll(Yaw, Scale, Alpha);
					ApplyAnimationState(1);
					return;
				}
				
				chasedPlayer = null;
				lock (pathLock)
				{
					PathNodes.Clear();
				}
				ApplyAnimationState(0);
				return;
			}
			
			// Speed holds the next retarget time in total game seconds, so a new nearest target is
			// chosen at most every 5 seconds.
			if (gameTime.TotalGameTime.TotalSeconds > Speed)
			{
				Target = FindNearestTarget();
				if (Target == null)
				{
					ApplyAnimationState(0);
					PathCells.Clear();
					PathNodes.Clear();
				}
				Speed = (Single) gameTime.TotalGameTime.TotalSeconds + 5.0f;
			}
								
			// While a path request is pending, the enemy only checks whether it is enclosed. After
			// more than 5 seconds on MoveTimer it replans across chunks.
			if (PathRequested)
			{
				MarkStuckIfEnclosed();
			}
			else if (MoveTimer > 5.0f)
			{
				VerticalBlockDestroyed (gameTime);
				MarkStuckIfEnclosed ();
			}
			else if (PathNodes.Count == 0 || PathIndex < WorldManager.GetChunkAt(Position).ChangeCount && PathDirty && (PathNodes.Count != 1 || !(WorldManager.GetChunkIndex(Position) == WorldManager.GetChunkIndex(Target.Position)) || (UInt32) Position.Y == (UInt32) (Target.GetPosition().Y + .1f)))
				ResetPathfindingBoxes (gameTime);
			else
			{
				// PathReady set means the last step finished, so the enemy turns toward the next
				// node. Cleared means it keeps moving toward the current one.
				if (PathReady)
				{
					// This chase scan only runs between steps. The chosen player is followed from
					// the next frame on.
					foreach (PlayerCharacter pl in GameContext.Session.Players.Values)
					{
						if (!pl.IsEliminated)
						{
							if ((Position - pl.Position).LengthSquared() <= 400)
							{
								if (HasLineOfSight(pl))
								{
									chasedPlayer = pl;
									canAttack = true;
									break;
								}
							}
						}
					}
					
					if (PathDirty)
					{
						TurnForFlatTravel(gameTime);
					}
					else
					{
						TurnForVerticalTravel(gameTime);
					}
				}
				else
				{
					// Climbing is handled first: the access flag, or vertical mode with the enemy
					// between whole heights and below the target.
					if (needToBreakAccess || (!PathDirty && Position.Y > System.Math.Floor(Position.Y) && Position.Y < Target.GetPosition().Y))
					{
						BreakDiagonalBoxes (gameTime);
					}
					else if(!PathDirty && Position.Y > System.Math.Floor(Position.Y) + 0.01f && Position.Y > Target.GetPosition ().Y && !needToBreakAccess)
					{
						// Descending mirrors this: vertical mode, more than 0.01 above a whole
						// height, and above the target.
						BreakDiagonalBoxes2(gameTime);
					}
					else if (PathDirty)
					{
						FlatTravelState(gameTime);
					}
					else
					{
						VerticalTravelState(gameTime);
					}
				}
			}
		}
	}

	protected internal override List<Vector3> GetPositions()
	{
		return null;
	}
	
	protected internal void CheckBoundingHit(GameTime gameTime)
	{
		// Own sphere in world space, using Rotation and Position through GetWorldMatrix.
		BoundingSphere ownSphere = Primitives[0].Sphere.Transform(GetWorldMatrix());
		foreach (SceneObject obj in GameContext.Session.Projectiles)
		{
			// Objects that are both Unit and PathWalker are skipped, so other walking enemies in
			// the list do not set this one off.
			if (obj is Unit && obj is PathWalker)
				continue;
			Matrix world = obj.GetWorldMatrix();
			foreach (Hitbox hitbox in obj.Primitives)
			{
				BoundingSphere otherSphere = hitbox.Sphere.Transform(world);
				if(ownSphere.Intersects(otherSphere))
				{
					// The first intersecting hitbox triggers an explosion at the enemy's position
					// and kills it; no further objects are checked.
					Projectile.Explode(Position, OwnerId, 2, GameState2.WeaponDefinitions[WeaponKind.XYZ_Explosion], 35, 40, 50, 65535, 65535, (Single) NetTime.Now, false, true, gameTime);
					RemainingLife = 0;
					return;
				}
			}
		}
	}
	
	private void UpdateRotation(GameTime gameTime)
	{
		// Progress grows by rotationSpeed per second; rotationSpeed 2 gives a 0.5 second turn, and
		// 10 gives 0.1 seconds.
		rotationProgress += rotationSpeed * (Single) gameTime.ElapsedGameTime.TotalSeconds;
		if (rotationProgress >= 1.0f)
		{
			// Snapping to the exact target and clearing the flag lets movement resume next frame.
			Rotation = targetRotation;
			startRotation = targetRotation;
			rotationProgress = 0.0f;
			verticalTravelHasJustEnded = false;
			return;
		}
		Rotation = Quaternion.Slerp(startRotation, targetRotation, rotationProgress);
	}
	
	/// <summary>
	/// Called once MoveTimer passes 5 seconds. It only replans the chunk route (PathCells) when the
	/// target sits in another chunk. It returns before resetting MoveTimer when Target is null, so
	/// this branch repeats each frame until a target exists.
	/// </summary>
	private void VerticalBlockDestroyed(GameTime gameTime)
	{
		if (Target == null)
			return;
		
		if (WorldManager.GetChunkIndex(Position) != WorldManager.GetChunkIndex(Target.Position))
		{
			// The final chunk cell is captured before BuildPath so a changed route can be
			// detected. GridPoint.Zero stands in when the list is empty.
			GridPoint lastCell = PathCells.Count > 0 ? PathCells[PathCells.Count - 1] : GridPoint.Zero;
			// PathCells[0] is expected to be the target's chunk; a route that does not end there
			// is rebuilt.
			if (PathCells.Count == 0 || WorldManager.GetChunkIndex(Target.Position) != PathCells[0])
			{
				BuildPath();
				if (PathCells.Count == 0 || PathCells[PathCells.Count - 1] != lastCell)
				{
					lock (pathLock)
					{
						PathNodes.Clear();
					}
					PathRequested = true;
					PathfindingService.Enqueue(this, NextWaypoint());
					ApplyAnimationState(0);
				}
			}
		}
		MoveTimer = 0.0f;
	}
	
	/// <summary>
	/// Pops the last chunk cell into CurrentCell, rebuilds the chunk route once it is used up while
	/// the target is still in another chunk, then drops the node path and queues a new request
	/// toward NextWaypoint.
	/// </summary>
	private void ResetPathfindingBoxes(GameTime gameTime)
	{
		if (Target == null)
			return;
		
		if (PathCells.Count > 0)
		{
			CurrentCell = PathCells[PathCells.Count - 1];
			PathCells.RemoveAt(PathCells.Count - 1);
		}
		if (PathCells.Count == 0 && WorldManager.GetChunkIndex(Position) != WorldManager.GetChunkIndex(Target.Position))
			BuildPath();
		
		lock (pathLock)
		{
			PathNodes.Clear();
		}
		// PathRequested stays set while the service works, and UpdateSpatialIndex only runs
		// MarkStuckIfEnclosed meanwhile.
		PathRequested = true;
		PathfindingService.Enqueue(this, NextWaypoint());
		ApplyAnimationState(0);
	}
	
	private void TurnForFlatTravel(GameTime gameTime)
	{
		// Cleared so the next frames move instead of turning again.
		PathReady = false;
		lock (pathLock)
		{
			GridPoint next = PathNodes[PathNodes.Count - 1].Position;
			PathMoveKind move = PathNodes[PathNodes.Count - 1].Move;

			Vector3 direction = next.ToVector3() - Position;
			// The aim point depends on the move. Walks aim at the block centre at floor height.
			// Each ladder move aims at the middle of one block face at half height; for example,
			// Ladder_XPos aims at (x+1, y+0.5, z+0.5).
			switch (move) {
				case PathMoveKind.XYZ_Ladder_XNeg:
					direction += new Vector3(0.0f, 0.5f, 0.5f);
					break;
				case PathMoveKind.XYZ_Ladder_ZPos:
					direction += new Vector3(0.5f, 0.5f, 1.0f);
					break;
				case PathMoveKind.XYZ_Ladder_ZNeg:
					direction += new Vector3(0.5f, 0.5f, 0.0f);
					break;
				case PathMoveKind.XYZ_Ladder_XPos:
					direction += new Vector3(1.0f, 0.5f, 0.5f);
					break;
				default:
					direction += new Vector3(0.5f, 0.000f, 0.5f);
					break;
			}

			if (move == PathMoveKind.XYZ_Walk)
			{
				Single d = (Single) Math.Atan2((Double) direction.X, (Double) direction.Z);
				targetRotation = Quaternion.CreateFromYawPitchRoll(d, 0.0f, 0.0f);
				verticalTravelHasJustEnded = true;
				// Nearly equal W values use speed 10. Otherwise, turning from identity (W 1, acos
				// 0) to a half-turn yaw (W 0, acos pi/2) covers pi, so the speed is 2pi/pi = 2 and
				// the turn takes 0.5 seconds.
				if (Math.Abs(((Double) (targetRotation.W - this.Rotation.W))) < Single.Epsilon)
					rotationSpeed = 10;
				else
					rotationSpeed = (Single) (MathHelper.TwoPi / Math.Abs(2*(Math.Acos(targetRotation.W)-Math.Acos(Rotation.W))));
			}
			else if (move != PathMoveKind.XYZ_Fall)
			{
				// For ladder moves the enemy faces away from the aim point, with an up vector
				// chosen by the wall side. Fall moves set no rotation and start no turn.
				Vector3 forward = Vector3.Normalize(-direction);
				Vector3 f;
				switch (move)
				{
					case PathMoveKind.XYZ_Ladder_ZPos:
						f = Vector3.Forward;
						break;
					case PathMoveKind.XYZ_Ladder_ZNeg:
						f = Vector3.Backward;
						break;
					case PathMoveKind.XYZ_Ladder_XNeg:
						f = Vector3.Right;
						break;
					default:
						f = Vector3.Left;
						break;
				}
				targetRotation = Quaternion.CreateFromRotationMatrix(
					Matrix.CreateWorld(Vector3.Zero, forward, f));

				// rotation speed: a whole turn (2pi) divided by the angle to cover,
				// that is |2 * (acos(targetRotation.w) - acos(Rotation.w))|
				if (Math.Abs(((Double) (targetRotation.W - this.Rotation.W))) < Single.Epsilon)
					rotationSpeed = 10;
				else
					rotationSpeed = (Single) (MathHelper.TwoPi / Math.Abs(2*(Math.Acos(targetRotation.W)-Math.Acos(Rotation.W))));
				verticalTravelHasJustEnded = true;
			}
		}
	}
	
	private void TurnForVerticalTravel(GameTime gameTime)
	{
		PathReady = false;
		Vector3 direction;
		lock (pathLock)
		{
			GridPoint next = PathNodes[PathNodes.Count - 1].Position;
			// Vertical travel always aims at the next node's block centre, and only yaw is used.
			direction = next.ToVector3() + new Vector3(0.5f, 0.0f, 0.5f) - Position;
		}
		
		targetRotation = Quaternion.CreateFromYawPitchRoll((Single) Math.Atan2((Double) direction.X, (Double) direction.Z), 0.0f, 0.0f);
		if (Math.Abs(((Double) (targetRotation.W - this.Rotation.W))) < Single.Epsilon)
			rotationSpeed = 10;
		else
			rotationSpeed = (Single) (MathHelper.TwoPi / Math.Abs(2*(Math.Acos(targetRotation.W)-Math.Acos(Rotation.W))));
		verticalTravelHasJustEnded = true;
		
		lock (pathLock)
		{
			GridPoint next = PathNodes[PathNodes.Count - 1].Position;
			Single targetY = Target.GetPosition().Y;
			
			// This is the last node, in the target's chunk, with the enemy off the target's row.
			// For example, targetY 4.95 gives (UInt32)5.05 = 5, so a target up to 0.1 below a
			// whole height counts as on the next row.
			if (PathNodes.Count == 1 && WorldManager.GetChunkIndex(Position) == WorldManager.GetChunkIndex(Target.Position) && (UInt32) Position.Y != (UInt32) (targetY + 0.1f))
			{
				if (targetY > Position.Y)
				{
					needToBreakAccess = true;
					// Fills the next column at the enemy's own height with steel, so there is a
					// step to climb, then mines any block overhead.
					GridPoint step = new GridPoint(next.X, (UInt32) Position.Y, next.Z);
					if (!TileTable.Tiles[(Int32) WorldManager.GetBlock(step.X, step.Y, step.Z).Type].IsSolid)
					{
						WorldManager.PlaceBlockAt(step, new BlockState(BlockType.XYZ_Steel), BlockFace.Top, default(BlastFlags), false);
						PlaceCooldown = 1.0f;
					}
					MineBlockAbove();
				}
				else
				{
					// The target is below and there is no way down, so the enemy stops until
					// IsBlocked2 is cleared by the cooldown.
					IsBlocked2 = true;
					ApplyAnimationState(0);
				}
			}
			else if (TileTable.Tiles[(Int32) WorldManager.GetBlockAt(new Vector3(next.X, Position.Y, next.Z)).Type].IsSolid)
			{
				// The next column is solid at the enemy's height. If the target is higher, a step
				// is placed on top of that node and the ceiling is mined.
				if ((UInt32) (targetY + 0.1f) > (UInt32) Position.Y)
				{
					needToBreakAccess = true;
					GridPoint step = next + new GridPoint(0, 1, 0);
					if (!TileTable.Tiles[(Int32) WorldManager.GetBlock(step.X, step.Y, step.Z).Type].IsSolid)
					{
						WorldManager.PlaceBlockAt(step, new BlockState(BlockType.XYZ_Steel), BlockFace.Top, default(BlastFlags), false);
						PlaceCooldown = 1.0f;
					}
					MineBlockAbove();
				}
				else
				{
					// If the target is not higher, the side block is mined instead, one hit per
					// 0.1 second cooldown.
					minedBlocks++;
					PlaceCooldown = 0.1f;
					needToBreakAccess = false;
					if (minedBlocks >= TileTable.Tiles[(Int32) WorldManager.GetBlockAt(new Vector3(next.X, Position.Y, next.Z)).Type].Hardness)
					{
						WorldManager.PlaceBlockAt(new GridPoint(next.X, (UInt32) Position.Y, next.Z), BlockState.Empty, BlockFace.Top, default(BlastFlags), false);
						minedBlocks = 0;
					}
					else
					{
						// Not yet broken, so the enemy turns again next frame and lands back in
						// this branch for another hit.
						PathReady = true;
						canAttack = true;
					}
				}
			}
			else if (!TileTable.Tiles[(Int32) WorldManager.GetBlockAt(new Vector3(Position.X, Position.Y - 1, Position.Z)).Type].IsSolid && (UInt32) (targetY + 0.1f) < (UInt32) Position.Y)
			{
				// No floor under the enemy and the target lower, so it stops.
				IsBlocked2 = true;
				ApplyAnimationState(0);
			}
			else if (!TileTable.Tiles[(Int32) WorldManager.GetBlockAt(new Vector3(next.X, Position.Y - 1, next.Z)).Type].IsSolid && (UInt32) (targetY + 0.1f) >= (UInt32) Position.Y)
			{
				// No floor under the next column and the target not lower, so steel is placed
				// there as a bridge.
				WorldManager.PlaceBlockAt(new GridPoint(next.X, (UInt32) Position.Y - 1, next.Z), new BlockState(BlockType.XYZ_Steel), BlockFace.Top, default(BlastFlags), false);
				PlaceCooldown = 1.0f;
			}
		}
	}
	
	private void MineBlockAbove()
	{
		// The cell directly above the enemy's own cell. If it is not solid, nothing happens and
		// minedBlocks is unchanged.
		GridPoint above = new GridPoint((UInt32) Position.X, (UInt32) (Position.Y + 1), (UInt32) Position.Z);
		if (TileTable.Tiles[(Int32) WorldManager.GetBlock(above.X, above.Y, above.Z).Type].IsSolid)
		{
			minedBlocks++;
			PlaceCooldown = 0.1f;
			if (minedBlocks >= TileTable.Tiles[(Int32) WorldManager.GetBlock(above.X, above.Y, above.Z).Type].Hardness)
			{
				// Mining places BlockState.Empty once the hits reach the tile's Hardness.
				WorldManager.PlaceBlockAt(above, BlockState.Empty, BlockFace.Top, default(BlastFlags), false);
				minedBlocks = 0;
			}
			else
			{
				// Setting PathReady sends the enemy back through a turn, which calls this method
				// again for the next hit.
				PathReady = true;
				canAttack = true;
			}
		}
	}
	
	private void BreakDiagonalBoxes (GameTime gameTime)
	{
		ApplyAnimationState(1);
		
		Scale = MathHelper.PiOver2;
		switch (destroyDirection)
		{
				case BlastFlags.XYZ_x1z0:
					// Floor, or ceiling minus 0.01, keeps the chosen coordinate just inside the
					// current cell along the climbing side.
					Position.X = (Single) System.Math.Floor(Position.X);
					break;
				case BlastFlags.XYZ_x0z1:
					Position.Z = (Single) System.Math.Floor(Position.Z);
					break;
				case BlastFlags.XYZ_xm1z0:
					Position.X = (Single) System.Math.Ceiling(Position.X) - 0.01f;
					break;
				case BlastFlags.XYZ_x0zm1:
					Position.Z = (Single) System.Math.Ceiling(Position.Z) - 0.01f;
					break;
				case BlastFlags.XYZ_xm1zm1:
				case BlastFlags.XYZ_xm1z1:
				case BlastFlags.XYZ_x1z1:
					break;
		}

		// This frame's rise. For example, speed 3 at 1/60 s is 0.05.
		Vector3 vel = Vector3.Up * walkingSpeed * (Single) gameTime.ElapsedGameTime.TotalSeconds;
		// Snaps when the step would reach the next whole height. At Y 3.90 the gap is 0.10, so it
		// moves to 3.95; there the gap 0.05 is at most 0.05, so it snaps to 4.
		if(System.Math.Floor(Position.Y + 1) - Position.Y <= vel.Length())
		{
			Position.Y = (Single) System.Math.Ceiling(Position.Y);
			PathReady = true;
			
			// Only a climb started for access rearms the lunge here.
			if (needToBreakAccess)
			{
				needToBreakAccess = false;
				canAttack = true;
			}
		}
		else
		{
			Position += vel;
		}
	}
	
	private void BreakDiagonalBoxes2(GameTime gameTime)
	{
		ApplyAnimationState(1);
		Scale = -MathHelper.PiOver2;
		switch (destroyDirection)
		{
				case BlastFlags.XYZ_xm1z0:
					Position.X = (Single) Math.Floor(Position.X);
					break;
				case BlastFlags.XYZ_x0zm1:
					Position.Z = (Single) Math.Floor(Position.Z);
					break;
				case BlastFlags.XYZ_x1z0:
					Position.X = (Single) Math.Ceiling(Position.X) - 0.01f;
					break;
				case BlastFlags.XYZ_x0z1:
					Position.Z = (Single) Math.Ceiling(Position.Z) - 0.01f;
					break;
				case BlastFlags.XYZ_xm1zm1:
				case BlastFlags.XYZ_xm1z1:
				case BlastFlags.XYZ_x1z1:
					break;
		}
		Vector3 vel = Vector3.Up * walkingSpeed * (Single) gameTime.ElapsedGameTime.TotalSeconds;
		// Mirror of the climb. At Y 4.05 the gap 4.05 - ceil(3.05) = 0.05 is at most a 0.05 step,
		// so it snaps down to 4.
		if (Position.Y - Math.Ceiling(Position.Y - 1) <= vel.Length())
		{
			Position.Y = (Single) Math.Floor(Position.Y);
			PathReady = true;
		}
		else
			Position -= vel;
	}
	
	private void FlatTravelState(GameTime gameTime)
	{
		ApplyAnimationState(1);

		lock (pathLock)
		{
			GridPoint first = PathNodes[0].Position;
			// The Int64 casts keep the difference signed before Abs, so a position below the node
			// does not wrap as unsigned.
			GridPoint offset = new GridPoint((UInt32) Math.Abs((Int64) Position.X - first.X), 0, (UInt32) Math.Abs((Int64) Position.Z - first.Z));
			// The last node is within one block horizontally, in the target's column, with the
			// enemy not on the target's row. Clearing PathDirty hands control to vertical
			// handling.
			if (PathNodes.Count == 1 && offset.X <= 1 && offset.Z <= 1 && Target != null && first.X == (UInt32) Target.Position.X && first.Z == (UInt32) Target.Position.Z && (UInt32) Position.Y != (UInt32) (Target.GetPosition().Y + 0.1f))
			{
				TurnForVerticalTravel(gameTime);
				PathDirty = false;
				return;
			}
			
			GridPoint v0 = PathNodes[PathNodes.Count-1].Position;

			Vector3 direction = v0.ToVector3() - Position;
			switch (PathNodes[PathNodes.Count-1].Move) {
				case PathMoveKind.XYZ_Ladder_XNeg:
					direction += new Vector3(0.0f, 0.5f, 0.5f);
					break;
				case PathMoveKind.XYZ_Ladder_ZPos:
					direction += new Vector3(0.5f, 0.5f, 1.0f);
					break;
				case PathMoveKind.XYZ_Ladder_ZNeg:
					direction += new Vector3(0.5f, 0.5f, 0.0f);
					break;
				case PathMoveKind.XYZ_Ladder_XPos:
					direction += new Vector3(1.0f, 0.5f, 0.5f);
					break;
				default:
					direction += new Vector3(0.5f, 0.000f, 0.5f);
					break;
			}

			// Arrival happens when the remaining distance is shorter than this frame's step: it
			// snaps onto the point and pops the node. Unlike vertical travel, the Y offset is kept
			// here, so ladder moves rise.
			if (direction.Length() < walkingSpeed * (Single) gameTime.ElapsedGameTime.TotalSeconds)
			{
				Position += direction;
				PathNodes.RemoveAt(PathNodes.Count-1);
				PathReady = true; // true since we go to other path
				canAttack = true;
			}
			else
			{
				Position += Vector3.Normalize(direction) * walkingSpeed * (Single) gameTime.ElapsedGameTime.TotalSeconds;
			}
		}
	}
	
	private void VerticalTravelState(GameTime gameTime)
	{
		ApplyAnimationState(1);
		
		lock (pathLock)
		{
			GridPoint v0 = PathNodes[PathNodes.Count-1].Position;
			
			// moves toward the center of the block, no matter what, at height.
			Vector3 direction = v0.ToVector3() + new Vector3(0.5f, 0.000f, 0.5f) - Position;
			Scale = 0.0f;
			// Y is zeroed, so this step moves only horizontally; height changes come from the
			// block placing and climbing states.
			direction.Y = 0;
			
			// in the end, moves the remaining ammount
			
			if (direction.Length() < walkingSpeed * (Single) gameTime.ElapsedGameTime.TotalSeconds)
			{
				Position += direction;
				PathNodes.RemoveAt(PathNodes.Count-1);
				PathReady = true; // true since we go to other path
				canAttack = true;
			}
			else
				Position += Vector3.Normalize(direction) * walkingSpeed * (Single) gameTime.ElapsedGameTime.TotalSeconds;
		}
	}

	/// <summary>
	/// Called by the pathfinder to accept a node and record how to move onto it. The step-back flag
	/// and the four solid side walls are first ORed into node.Extra, so children can read them from
	/// Parent. A root node is always accepted.
	/// </summary>
	internal override Boolean CanSee(PathNode node)
	{
		if (base.CanSee(node)==false)
			return false;
		
		Boolean stepBack = node.CanStepBack();
		Boolean adj = TileTable.Tiles[(Int32) WorldManager.GetBlock(node.Position.X - 1, node.Position.Y, node.Position.Z).Type].IsSolid;
		Boolean adj1 = TileTable.Tiles[(Int32) WorldManager.GetBlock(node.Position.X + 1, node.Position.Y, node.Position.Z).Type].IsSolid;
		Boolean adj2 = TileTable.Tiles[(Int32) WorldManager.GetBlock(node.Position.X, node.Position.Y, node.Position.Z + 1).Type].IsSolid;
		Boolean adj3 = TileTable.Tiles[(Int32) WorldManager.GetBlock(node.Position.X, node.Position.Y, node.Position.Z - 1).Type].IsSolid;

		if (stepBack)
		{
			node.Extra |= PathTraversalInfo.XYZ_StepBack;
		}
		if (adj)
		{
			node.Extra |= PathTraversalInfo.XYZ_XNeg;
		}
		if (adj1)
		{
			node.Extra |= PathTraversalInfo.XYZ_XPos;
		}
		if (adj2)
		{
			node.Extra |= PathTraversalInfo.XYZ_ZPos;
		}
		if (adj3)
		{
			node.Extra |= PathTraversalInfo.XYZ_ZNeg;
		}
		if (node.Parent == null)
			return true;
		
		Boolean wasStepBack = (node.Parent.Extra & PathTraversalInfo.XYZ_StepBack) == PathTraversalInfo.XYZ_StepBack;
		
		// A step-back node following one that was not is rejected in two cases: when it is the
		// third on one level after a step-back grandparent, and when it changes height while also
		// moving sideways. Otherwise it is a Walk.
		if (stepBack)
		{
			if (wasStepBack == false)
			{
				if (node.Parent.Parent == null)
					return true;
				Boolean wasStepBack2 = (node.Parent.Parent.Extra & PathTraversalInfo.XYZ_StepBack) == PathTraversalInfo.XYZ_StepBack;
				if (wasStepBack2 && node.Position.Y == node.Parent.Position.Y && node.Parent.Position.Y == node.Parent.Parent.Position.Y)
				{
					return false;
				}
				if (node.Position.Y != node.Parent.Position.Y)
				{
					if (node.Position.X != node.Parent.Position.X ||
					node.Position.Z != node.Parent.Position.Z)
					return false;
				}
				node.Move = PathMoveKind.XYZ_Walk;
			}
			else
				node.Move = PathMoveKind.XYZ_Walk;
			return true;
		}
		else
		{
			// A node that is not a step-back continues a ladder when it and its parent share a
			// wall side, checked in the order XNeg, XPos, ZPos, ZNeg.
			Boolean wasAdjXNeg = (node.Parent.Extra & PathTraversalInfo.XYZ_XNeg) == PathTraversalInfo.XYZ_XNeg;
			if (adj)
			{
				if (wasAdjXNeg)
				{
					node.Move = PathMoveKind.XYZ_Ladder_XNeg;
					return true;
				}
			}
			Boolean wasAdjXPos = (node.Parent.Extra & PathTraversalInfo.XYZ_XPos) == PathTraversalInfo.XYZ_XPos;
			if (adj1)
			{
				if (wasAdjXPos)
				{
					node.Move = PathMoveKind.XYZ_Ladder_XPos;
					return true;
				}
			}
			Boolean wasAdjZPos = (node.Parent.Extra & PathTraversalInfo.XYZ_ZPos) == PathTraversalInfo.XYZ_ZPos;
			if (adj2)
			{
				if (wasAdjZPos)
				{
					node.Move = PathMoveKind.XYZ_Ladder_ZPos;
					return true;
				}
			}
			Boolean wasAdjZNeg = (node.Parent.Extra & PathTraversalInfo.XYZ_ZNeg) == PathTraversalInfo.XYZ_ZNeg;
			if (adj3)
			{
				if (wasAdjZNeg)
				{
					node.Move = PathMoveKind.XYZ_Ladder_ZNeg;
					return true;
				}
			}
			// On the same level it is accepted only after a step-back parent, and its Move is left
			// as it was.
			if (node.Position.Y == node.Parent.Position.Y)
			{
				if (wasStepBack)
					return true;
			}
			else if (node.Position.Y > node.Parent.Position.Y)
			{
				// Rising straight up uses a wall the parent had; dropping straight down uses a
				// wall the node itself has. Anything else is rejected.
				if (node.Position.X == node.Parent.Position.X && node.Position.Z == node.Parent.Position.Z)
				{
					if (wasAdjXNeg) 
					{
						node.Move = PathMoveKind.XYZ_Ladder_XNeg;
						return true;
					}
					if (wasAdjXPos)
					{
						node.Move = PathMoveKind.XYZ_Ladder_XPos;
						return true;
					}
					if (wasAdjZPos)
					{
						node.Move = PathMoveKind.XYZ_Ladder_ZPos;
						return true;
					}
					if (wasAdjZNeg)
					{
						node.Move = PathMoveKind.XYZ_Ladder_ZNeg;
						return true;
					}
				}
			}
			else
			{
				if (node.Position.X == node.Parent.Position.X && node.Position.Z == node.Parent.Position.Z)
				{
					if (adj)
					{
						node.Move = PathMoveKind.XYZ_Ladder_XNeg;
						return true;
					}
					if (adj1)
					{
						node.Move = PathMoveKind.XYZ_Ladder_XPos;
						return true;
					}
					if (adj2)
					{
						node.Move = PathMoveKind.XYZ_Ladder_ZPos;
						return true;
					}
					if (adj3)
					{
						node.Move = PathMoveKind.XYZ_Ladder_ZNeg;
						return true;
					}
				}
			}
			
		}
		return false;
	}
	
	protected internal override Matrix GetWorldMatrix()
	{
		// XNA multiplies row vectors, so the enemy is rotated about its origin before being moved
		// to Position.
		return Matrix.CreateFromQuaternion(Rotation) * Matrix.CreateTranslation(Position);
	}
	
	protected override void SendStateUpdate()
	{
		NetworkState state = new NetworkState();
		state.ObjectId = ObjectId;
		state.PackedX = LastPackedX;
		state.PackedY = LastPackedY;
		state.PackedZ = LastPackedZ;
		// Each quaternion component is packed with AngleToByte; W travels in the WeaponType field.
		state.AngleY = GameState2.AngleToByte(Rotation.Y);
		state.AngleX = GameState2.AngleToByte(Rotation.X);
		state.AngleZ = GameState2.AngleToByte(Rotation.Z);
		state.State = GetState();
		state.WeaponType = GameState2.AngleToByte(Rotation.W);
		GameContext.Session.Camera2.Queue(state);
	}

	internal override void ApplyNetworkUpdate(NetIncomingMessage message, Boolean isNew, Byte ownerId)
	{
		OwnerId = ownerId;
		if(!GameContext.Session.Players.ContainsKey(OwnerId))
		{
			GameState2.Log.BufferInfo("Tried to control non exsistent player network = " + GameContext.Session.Config.IsHost);
		}
		
		if (!GameContext.Session.Config.IsHost && GameContext.Session.Players[OwnerId].IsEliminated)
			OwnerId = GameState.CurrentStage;
		
		HalfSingle packed = new HalfSingle();
		packed.PackedValue = message.ReadUInt16();
		// Coordinates are half-precision offsets from WorldCenter, so precision drops with
		// distance; for example, offsets between 512 and 1024 land on 0.5 steps.
		Single x = packed.ToSingle() + WorldManager.WorldCenter.X;
		packed.PackedValue = message.ReadUInt16();
		Single y = packed.ToSingle() + WorldManager.WorldCenter.Y;
		packed.PackedValue = message.ReadUInt16();
		Single z = packed.ToSingle() + WorldManager.WorldCenter.Z;
		
		Vector3 newPosition = new Vector3(x,y,z);
		Single y1 = GameState2.ByteToAngle(message.ReadByte());
		Single x1 = GameState2.ByteToAngle(message.ReadByte());
		Single z1 = GameState2.ByteToAngle(message.ReadByte());
		Byte w1 = message.ReadByte();
		Single w2 = GameState2.ByteToAngle(message.ReadByte());

		if (isNew || OwnerId != GameContext.Session.GetLocalTeamId())
		{
			// Shifts the buffer: the previous newest pose becomes the start of this blend and the
			// message becomes the newest. Progress 1 means the older pose.
			Position = EndPosition = StartPosition;
			Rotation = previousRotation = networkRotation;
			StartPosition = newPosition;
			networkRotation = new Quaternion(x1, y1, z1, w2);
			previousRotation.Normalize();
			networkRotation.Normalize();
			Progress = 1;
			if (isNew)
			{
				// A new object snaps straight to the received pose with nothing to blend.
				Position = EndPosition = StartPosition;
				Rotation = previousRotation = networkRotation;
				Progress = 0;
			}
			// An out-of-range state is only logged; it is still applied.
			if (w1 >= Slots.Count)
			{
				GameState2.Log.BufferInfo("server sent us movement which we dont know: " + w1 + ", goes from 0 to " + Slots.Count + ": " + Kind);
			}
			ApplyAnimationState (w1);
			SetMode(Team.XYZ_Red);
		}
	}

	protected override void Interpolate(Single elapsed)
	{
		// Progress falls by elapsed/0.1, so each message blends over 0.1 seconds, about 6 frames
		// at 60 frames per second. The lerps reach the newest pose at 0.
		Single step = elapsed / 0.1f;
		this.Progress -= step;
		if (this.Progress < 0)
			this.Progress = 0;
		this.Position = Vector3.Lerp(StartPosition, EndPosition, this.Progress);
		this.Rotation = Quaternion.Lerp(networkRotation, previousRotation, this.Progress);
	}

	private Boolean HasLineOfSight(PlayerCharacter player)
	{
		// The enemy's height must lie between the floor of the player's feet and the ceiling of
		// the player's head.
		if (Position.Y < System.Math.Floor(player.GetPosition().Y) || Position.Y > System.Math.Ceiling(player.GetHeadPosition().Y))
			return false;
		BlockState block, below;
		GridPoint cell;
		// The ray runs at the enemy's own height to the player's horizontal spot.
		Vector3 end = new Vector3(player.Position.X, Position.Y, player.Position.Z);

		WorldManager.RayState ray = new WorldManager.RayState(Position, end);
		do {
			cell = WorldManager.StepRay (ref ray);
			if (ray.Finished) {
				return true;
			}
			block = WorldManager.GetBlockAtPosition(cell);
			below = WorldManager.GetBlock(cell.X, cell.Y - 1, cell.Z);
		} while (TileTable.Tiles[(Int32) below.Type].IsSolid && !TileTable.Tiles[(Int32) block.Type].IsSolid);
		return false;
	}
	
	internal override void OnAnimate(Single elapsed)
	{
		DrawOutlineBillboard(elapsed, 1, 1, Microsoft.Xna.Framework.Color.Red, new Vector3(0, 0.5f, 0));
	}
	
	internal void MarkStuckIfEnclosed()
	{
		Chunk chunk = WorldManager.GetChunkAt(Position);
		// Coordinates within the chunk, taken with modulo of the chunk size.
		Int32 x = ((Int32) Position.X) % Chunk.ChunkSize.X;
		Int32 y1 = ((Int32) Position.Y) % Chunk.ChunkSize.Y;
		Int32 z = ((Int32) Position.Z) % Chunk.ChunkSize.Z;
		// stuck when no neighbouring block is solid
		if (!TileTable.Tiles[(Int32) chunk.GetBlockWithNeighbors(x - 1, y1, z, false).Type].IsSolid)
		{
			if (!TileTable.Tiles[(Int32) chunk.GetBlockWithNeighbors(x + 1, y1, z, false).Type].IsSolid)
			{
				// Only the ±X, below and ±Z neighbours are tested; the block above is not.
				if (!TileTable.Tiles[(Int32) chunk.GetBlockWithNeighbors(x, y1 - 1, z, false).Type].IsSolid)
				{
					if (!TileTable.Tiles[(Int32) chunk.GetBlockWithNeighbors(x, y1, z - 1, false).Type].IsSolid)
					{
						if (!TileTable.Tiles[(Int32) chunk.GetBlockWithNeighbors(x, y1, z + 1, false).Type].IsSolid)
						{
							IsBlocked2 = true;
						}
					}
				}
			}
		}
	}
}
