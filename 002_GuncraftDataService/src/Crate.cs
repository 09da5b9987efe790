using Microsoft.Xna.Framework;

/// <summary>
/// The helicopter: flies like the hover drone (CameraController) and gives its driver the
/// helicopter's gun; missiles leave from under its nose (GetMissileOrigin).
/// </summary>
internal sealed class Crate : Vehicle
{
	internal Crate(byte id, short objectId, bool isRemote)
		: base(id, objectId, isRemote, CreatureKind.XYZ_Helicopter)
	{
		SetController(new GameplayScreen(this));
		if (GameContext.Session.Players.ContainsKey(id))
		{
			SetBehaviour(new CameraController(GameContext.Session.Players[id], this));
		}
		else
		{
			SetBehaviour(new CameraController(null, this));
		}
	}

	/// <summary>Where the helicopter's missiles start: below and ahead of the body.</summary>
	internal Vector3 GetMissileOrigin()
	{
		return Position + Vector3.Transform(new Vector3(0f, -0.5f, 1.5f), Matrix.CreateRotationY(Yaw));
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

	internal override void Board(PlayerCharacter player, bool asPassenger)
	{
		if (!asPassenger)
		{
			GetAttachments().Clear();
			GetAttachments().Add(new WeaponInstance(WeaponKind.HelicopterGun, player));
			player.GetWeapons().Current = GetAttachments()[0];
		}
		base.Board(player, asPassenger);
	}
}
