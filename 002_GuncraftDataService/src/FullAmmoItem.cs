/// <summary>
/// Full ammo: a perk sent to the server like every other (ActivatePerk, sent by Entity).
/// </summary>
internal sealed class FullAmmoItem : Entity
{
	internal FullAmmoItem(VehicleKind kind, string name, int value, string assetName, bool flag)
		: base(kind, name, value, assetName, flag)
	{
	}
}
