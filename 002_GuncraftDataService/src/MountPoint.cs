using Microsoft.Xna.Framework;

/// <summary>
/// Behaviour of a stationary gun (cannon, catapult, manned turret): keeps the driver on the seat
/// at the offset from the gun, turns the gun with the local driver's camera and centres the
/// camera on the seat.
/// </summary>
internal sealed class MountPoint : ModeRule
{
	private readonly Vehicle vehicle;
	private Vector3 offset;

	internal MountPoint(Vehicle vehicle, Vector3 offset, PlayerCharacter owner)
		: base(owner)
	{
		this.vehicle = vehicle;
		this.offset = offset;
	}

	internal void SetOffset(Vector3 value)
	{
		offset = value;
	}

	internal override void Update(GameTime gameTime, bool isActive)
	{
		PlayerCharacter driver = vehicle.GetDriver();
		if (driver == null)
		{
			return;
		}
		if (driver == GameContext.Session.GetLocalPlayer())
		{
			vehicle.Yaw = MathHelper.WrapAngle(GameContext.Session.Camera.GetYaw());
			vehicle.Scale = -GameContext.Session.Camera.GetPitch();
		}
		Vector3 seat = vehicle.Position + Vector3.Transform(offset, Matrix.CreateRotationY(vehicle.Yaw));
		driver.Position = seat;
		driver.Yaw = vehicle.Yaw;
		if (driver == GameContext.Session.GetLocalPlayer())
		{
			GameContext.Session.Camera.SetPosition(seat);
		}
	}
}
