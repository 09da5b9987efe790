/*
 * Adds no members to ExplosionHelper. NetworkedObjective, ProximityObjective and TimedObjective
 * derive from it.
 */
using WeldaVo.Guncraft.model;
using Lidgren.Network;
using Microsoft.Xna.Framework;

internal class Objective : ExplosionHelper
{
	public Objective()
	{
	}
}
