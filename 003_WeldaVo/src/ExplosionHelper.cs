/*
 * Holds the shared state of a countdown game object, plus static match helpers. Each instance
 * takes a ushort Id from a static counter when built. Initialize clears its visibility and
 * activity flags, and Update is then called each frame. Once Remaining runs out, Update calls the
 * virtual Finish, whose base version hands the object's fields to Explode. Subclasses override
 * Update and Finish to add triggers or to broadcast instead. The static helpers read mode, match
 * timer and map data from GlobalState and ChunkQueries.
 */
using WeldaVo.Guncraft.model;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using System;

internal partial class ExplosionHelper
{
	internal static ushort NextId;

	internal int Team;

	internal Vector3 Position;

	internal Vector3 Origin;

	internal Vector3 Velocity;

	internal float Radius;

	internal Microsoft.Xna.Framework.Color Tint;

	internal MapInfo Owner;

	internal int ItemId;

	internal int ItemCount;

	internal int ItemKind;

	internal byte PlayerId;

	internal double Remaining;

	internal bool Expired;

	internal bool IsFriendly;

	internal Vector3 ZonePosition;

	internal int Index;

	internal bool Active;

	internal ushort Id;

	internal bool Visible;

	internal float Progress;

	internal Matrix Transform;

	internal ushort Score;

	public ExplosionHelper()
	{
		this.Transform = Matrix.Identity;
		// Ids come from a shared counter, and the unchecked ushort cast wraps 65535 back to 0, so
		// ids repeat after 65536 objects.
		this.Id = ExplosionHelper.NextId;
		ExplosionHelper.NextId = (ushort)(ExplosionHelper.NextId + 1);
	}

	internal virtual void Initialize(MapInfo map)
	{
		this.Visible = false;
		this.IsFriendly = map.Rules.Silent;
		this.Active = false;
	}

	internal virtual bool Update(GameTime gameTime, bool send)
	{
		// A Remaining of zero or less means no countdown is running, so the object stays alive and
		// true is returned. False tells the caller the object has finished.
		if (this.Remaining > 0)
		{
			this.Remaining -= gameTime.ElapsedGameTime.TotalSeconds;
			// In LavaSurvival the object also finishes early once its Y drops below
			// GlobalState.Volume, whatever time is left.
			if (this.Remaining < 0 || GlobalState.DefaultInput.Mode == GameMode.LavaSurvival && this.Position.Y < GlobalState.Volume)
			{
				this.Finish(send, gameTime);
				return false;
			}
		}
		return true;
	}

	internal virtual void Finish(bool send, GameTime gameTime)
	{
		ExplosionHelper.Explode(this.Position, this.PlayerId, this.Team, this.Owner, this.ItemId, this.ItemCount, this.ItemKind, this.Id, this.Score, (float)NetTime.Now, send, false, gameTime);
	}

	/// <summary>
	/// Ratio r is the free-build elapsed seconds over RespawnLimits[11] times 60, and the result is
	/// min(0.8, 0.2 + 0.8(1 − r)). With a limit of 10, r is 0.5 at 300 s, giving 0.6. At 0 s the
	/// raw 1.0 is capped to 0.8. Past the limit the value falls below 0.2 and can go negative.
	/// </summary>
	private static float ComputeDecayFactor()
	{
		return System.Math.Min(0.8f, 0.2f + 0.8f * (1f - (float)GlobalState.Current.Match.freeBuildTimer.Elapsed.TotalSeconds / (GlobalState.DefaultInput.RespawnLimits[11] * 60)));
	}

	/// <summary>
	/// Uses the same ratio scaled by 0.4, so 300 s of a 600 s limit gives 0.2. The result is not
	/// capped.
	/// </summary>
	private static float ComputeDrainRate()
	{
		return 0.4f * (float)GlobalState.Current.Match.freeBuildTimer.Elapsed.TotalSeconds / (GlobalState.DefaultInput.RespawnLimits[11] * 60);
	}

	/// <summary>
	/// True only in SiegeMode or CaptureTheFlag during intermission, when the segment reaches the
	/// SpawnAnchor plane. The plane is on Z if SpawnAxis is Z, otherwise on X. The test is
	/// inclusive, so an endpoint lying on the plane counts.
	/// </summary>
	internal static bool CrossesFlagLine(Vector3 from, Vector3 to)
	{
		if ((GlobalState.DefaultInput.Mode == GameMode.SiegeMode || GlobalState.DefaultInput.Mode == GameMode.CaptureTheFlag) && GlobalState.Current.Match.isIntermission && (ChunkQueries.SpawnAxis == Axis.Z ? (from.Z <= (float)ChunkQueries.SpawnAnchor.Z && to.Z >= (float)ChunkQueries.SpawnAnchor.Z || from.Z >= (float)ChunkQueries.SpawnAnchor.Z && to.Z <= (float)ChunkQueries.SpawnAnchor.Z) : (from.X <= (float)ChunkQueries.SpawnAnchor.X && to.X >= (float)ChunkQueries.SpawnAnchor.X || from.X >= (float)ChunkQueries.SpawnAnchor.X && to.X <= (float)ChunkQueries.SpawnAnchor.X)))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds one Explode message and sends it reliably and in order to every server connection.
	/// The reading side must follow the same field order.
	/// </summary>
	internal static void SendObjectiveUpdate(int playerId, Vector3 position, byte team, MapInfo map, ushort setting1, ushort setting2, ushort setting3, float time, ushort objectiveId, ushort score)
	{
		NetOutgoingMessage netOutgoingMessage = GlobalState.Current.Server.CreateMessage();
		netOutgoingMessage.Write((byte)MessageType.Explode);
		netOutgoingMessage.Write((byte)playerId);
		// Coordinates are sent relative to MapCenter and truncated to short, so fractions are
		// dropped and offsets must fit in −32768..32767.
		netOutgoingMessage.Write((short)(position.X - (float)ChunkQueries.MapCenter.X));
		netOutgoingMessage.Write((short)(position.Y - (float)ChunkQueries.MapCenter.Y));
		netOutgoingMessage.Write((short)(position.Z - (float)ChunkQueries.MapCenter.Z));
		netOutgoingMessage.Write(team);
		// The flag tells the reader whether a map id or a one-byte weapon value follows.
		netOutgoingMessage.Write(map.IsCustom);
		if (map.IsCustom)
		{
			netOutgoingMessage.Write(map.Id);
		}
		else
		{
			netOutgoingMessage.Write((byte)map.Weapon);
		}
		netOutgoingMessage.Write(setting1);
		netOutgoingMessage.Write(setting2);
		netOutgoingMessage.Write(setting3);
		netOutgoingMessage.Write(time);
		netOutgoingMessage.Write(score);
		GlobalState.Current.SendToConnections(MessageType.Explode, netOutgoingMessage, GlobalState.Current.Server.Connections, NetDeliveryMethod.ReliableOrdered, 19);
	}

	/// <summary>
	/// False when input is disabled, or when the target block is empty or visible. Otherwise power
	/// falls off with squared distance and is compared to hardness scaled by difficulty.
	/// </summary>
	internal static bool IsTargetInSight(Vector3 target, float power, Vector3 origin, WeaponKind kind)
	{
		if (!GlobalState.DefaultInput.IsEnabled)
		{
			return false;
		}
		BlockState state = ChunkQueries.GetBlockAt(target);
		if (BlockTable.Blocks[(byte)state.BlockType].IsEmpty || state.IsVisible())
		{
			return false;
		}
		float item = BlockTable.Blocks[(byte)state.BlockType].Hardness * GlobalState.DefaultInput.Difficulty;
		float single = Vector3.DistanceSquared(origin, target);
		// Example: power 100 at distance 5 gives 100/25 = 4, and hardness 2 at difficulty 1.5
		// needs 3, so the result is true. At distance 0 the float division gives infinity, so any
		// positive power passes.
		if (power * (1f / single) >= item)
		{
			return true;
		}
		return false;
	}
}
