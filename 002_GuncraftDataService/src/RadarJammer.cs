/// <summary>
/// Radar jammer: a perk the server switches on and off (ActivatePerk / DeactivatePerk, sent by Entity); the session jams the radar on the echo.
/// </summary>
internal sealed class RadarJammer : Entity
{
	internal RadarJammer(VehicleKind kind, string name, int value, string assetName, bool flag)
		: base(kind, name, value, assetName, flag)
	{
	}
}
