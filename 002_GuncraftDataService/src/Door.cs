using Microsoft.Xna.Framework;

/// <summary>
/// Base of the bikes: a driver with an optional passenger, driven by a PlayerMover and aimed
/// with the camera.
/// </summary>
internal abstract class Door : Vehicle
{
	protected Door(byte id, short objectId, bool isRemote, CreatureKind kind)
		: base(id, objectId, isRemote, kind)
	{
		SetController(new GameplayScreen(this));
		SetBehaviour(new PlayerMover(this));
	}

	protected internal override Vector3 GetSeatOffset()
	{
		if (GetDriver() == null)
		{
			return Vector3.Zero;
		}
		return Vector3.Transform(GetDriver().Position - Position, Matrix.CreateRotationY(-Yaw));
	}

	protected internal override WeaponInstance GetSeat()
	{
		return GetAttachments().Count > 0 ? GetAttachments()[0] : null;
	}
}
