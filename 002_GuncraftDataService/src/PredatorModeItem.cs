/// <summary>
/// Predator mode: a perk the server switches on and off (ActivatePerk / DeactivatePerk, sent by Entity).
/// </summary>
internal sealed class PredatorModeItem : Entity
{
	internal PredatorModeItem(VehicleKind kind, string name, int value, string assetName, bool flag)
		: base(kind, name, value, assetName, flag)
	{
	}
}
