/*
 * An objective that adds an Elapsed counter, reset to zero after the base Initialize.
 */
using WeldaVo.Guncraft.model;
using Lidgren.Network;
using Microsoft.Xna.Framework;

internal sealed class TimedObjective : Objective
{
	internal float Elapsed;

	public TimedObjective()
	{
	}

	internal override void Initialize(MapInfo map)
	{
		base.Initialize(map);
		this.Elapsed = 0f;
	}
}
