using Microsoft.Xna.Framework;

/// <summary>
/// The armed bike: the driver fires the bike's gun.
/// </summary>
internal sealed class AttackBike : Door
{
	internal AttackBike(byte id, short objectId, bool isRemote)
		: base(id, objectId, isRemote, CreatureKind.XYZ_AttackBike)
	{
	}

	internal override void Board(PlayerCharacter player, bool asPassenger)
	{
		if (!asPassenger)
		{
			GetAttachments().Clear();
			GetAttachments().Add(new WeaponInstance(WeaponKind.AttackBikeGun, player));
			player.GetWeapons().Current = GetAttachments()[0];
		}
		base.Board(player, asPassenger);
	}
}
