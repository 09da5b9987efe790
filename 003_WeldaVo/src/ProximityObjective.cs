/*
 * An objective that finishes when its block changes, or arms a short fuse when an opposing player
 * or entity comes near. Each Update first checks the block at Position and the support at
 * ZonePosition. While Active and not yet Contested, it scans players, then leaderboard entities,
 * for one within triggerRadius. It then defers to the base countdown, which calls Finish when
 * Remaining runs out.
 */
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.model;
using Lidgren.Network;
using Microsoft.Xna.Framework;

internal sealed class ProximityObjective : Objective
{
	internal Vector3 ContestPoint;

	private float triggerRadius;

	internal bool Contested;

	public ProximityObjective()
	{
	}

	internal override void Initialize(MapInfo map)
	{
		base.Initialize(map);
		this.ContestPoint = Vector3.Zero;
		// The range is compared squared, so 2.5 means within 6.25 squared units.
		this.triggerRadius = 2.5f;
		this.Contested = false;
	}

	internal override bool Update(GameTime gameTime, bool send)
	{
		BlockState state = ChunkQueries.GetBlockAt(this.Position);
		BlockType blockType = state.BlockType;
		// Reaching a flag-capture block, or a solid visible block, ends the objective at once.
		if (blockType == BlockType.XYZ_RedFlagCapture || blockType == BlockType.XYZ_BlueFlagCapture || BlockTable.Blocks[(byte)blockType].IsSolid && state.IsVisible())
		{
			this.Finish(send, gameTime);
			return false;
		}
		if (this.Active && !this.Contested)
		{
			// When the block at ZonePosition stops being solid, the objective also finishes.
			if (!BlockTable.Blocks[(byte)ChunkQueries.GetBlockAt(this.ZonePosition).BlockType].IsSolid)
			{
				this.Finish(send, gameTime);
				return false;
			}
			foreach (NetworkPlayer value in GlobalState.Current.Match.players.Values)
			{
				// Skips the owner itself, teammates of the same class when the mode is enabled,
				// and anyone out of range.
				if ((GlobalState.DefaultInput.IsModeEnabled() && value.CurrentClass == GlobalState.Current.Match.players[this.PlayerId].CurrentClass || value == GlobalState.Current.Match.players[this.PlayerId]) || (this.Position - value.Position).LengthSquared() > this.triggerRadius * this.triggerRadius)
				{
					continue;
				}
				this.Velocity = this.ContestPoint * 10f;
				float single = 0.0001f;
				// The fuse is counted down by base.Update in the same call, so in Race 0.0001 s
				// expires on this frame unless the frame is shorter than that. Elsewhere it lasts
				// 0.22 s.
				this.Remaining = (GlobalState.DefaultInput.Mode == GameMode.Race ? single : 0.22f);
				this.Contested = true;
				this.Active = false;
			}
			foreach (Entity value1 in GlobalState.Current.Match.leaderboard.Values)
			{
				// Entities are skipped if they are thrown or dropped, or if their owner is not a
				// known player. They are also skipped if they share the objective owner's class
				// when the mode is enabled, share its equipment in Race, or are out of range.
				if (value1.Kind == EffectSource.Thrown || value1.Kind == EffectSource.Dropped || !GlobalState.Current.Match.players.ContainsKey(value1.Owner) || GlobalState.DefaultInput.IsModeEnabled() && GlobalState.Current.Match.players[value1.Owner].CurrentClass == GlobalState.Current.Match.players[this.PlayerId].CurrentClass || GlobalState.DefaultInput.Mode == GameMode.Race && GlobalState.Current.Match.players[value1.Owner].CurrentEquipment == GlobalState.Current.Match.players[this.PlayerId].CurrentEquipment || (value1.Position - this.Position).LengthSquared() > this.triggerRadius * this.triggerRadius)
				{
					continue;
				}
				this.Velocity = this.ContestPoint * 10f;
				float single1 = 0.0001f;
				this.Remaining = (GlobalState.DefaultInput.Mode == GameMode.Race ? single1 : 0.22f);
				this.Contested = true;
				this.Active = false;
			}
		}
		return base.Update(gameTime, send);
	}
}
