/*
 * An objective that only broadcasts when it finishes and does no local explosion.
 */
using WeldaVo.Guncraft.model;
using Lidgren.Network;
using Microsoft.Xna.Framework;

internal sealed class NetworkedObjective : Objective
{
	public NetworkedObjective()
	{
	}

	internal override void Initialize(MapInfo map)
	{
		base.Initialize(map);
	}

	internal override void Finish(bool send, GameTime gameTime)
	{
		// Without send nothing happens, because base Finish is not called. The three ushort
		// settings come from the owner map's Rules.
		if (send)
		{
			ExplosionHelper.SendObjectiveUpdate(this.PlayerId, this.Position, (byte)this.Team, this.Owner, (ushort)this.Owner.Rules.Ammo, (ushort)this.Owner.Rules.Spread, (ushort)this.Owner.Rules.Delay, (float)NetTime.Now, this.Id, this.Score);
		}
	}
}
