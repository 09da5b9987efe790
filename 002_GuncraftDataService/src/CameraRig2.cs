/*
 * Keeps yaw, pitch and roll angles for a camera and rebuilds its view matrix each time one
 * changes. Every setter calls OnPositionChanged, which rotates the base forward and up vectors,
 * stores the forward direction and a target one unit ahead, and passes a look-at matrix to
 * SetView. The LookAt methods set the view directly without touching the angles or the stored
 * forward and target.
 */
using Microsoft.Xna.Framework;

/// <summary>
/// Mutable camera.
/// Uses an euler angle system and Matrix.CreateLookAt to create the view transformation matrix.
/// </summary>
internal class CameraRig2 : Camera
{
	private float yaw; private float pitch;
	private float roll;
	private Microsoft.Xna.Framework.Vector3 target;
	protected Microsoft.Xna.Framework.Vector3 forward;

	internal override void RefreshAll()
	{
		yaw = pitch = roll = 0.0f;
		base.RefreshAll();
	}

	internal Microsoft.Xna.Framework.Vector3 GetTarget()
	{
		return target;
	}

	internal float GetYaw()
	{
		return yaw;
	}

	internal void SetYaw(float value)
	{
		yaw = value;
		OnPositionChanged();
	}

	internal float GetPitch()
	{
		return pitch;
	}

	internal void SetPitch(float value)
	{
		pitch = value;
		OnPositionChanged();
	}

	internal float GetRoll()
	{
		return roll;
	}

	internal void SetRoll(float value)
	{
		roll = value;
		OnPositionChanged();
	}

	// Use euler angles to determine look direction; change up vector depending on z rotation
	protected override void OnPositionChanged()
	{
		// XNA multiplies row vectors, so roll is applied first, then pitch, then yaw.
		Matrix rotation = Microsoft.Xna.Framework.Matrix.CreateRotationZ(-roll) * Microsoft.Xna.Framework.Matrix.CreateRotationX(pitch) * Microsoft.Xna.Framework.Matrix.CreateRotationY(yaw);

		// Example: yaw = π/2 with pitch and roll 0 turns Vector3.Forward (0,0,-1) into (-1,0,0),
		// so the camera faces negative X.
		forward = Microsoft.Xna.Framework.Vector3.Transform(Microsoft.Xna.Framework.Vector3.Forward, rotation);
		target = GetPosition() + forward;
		// Rotating Up by the same matrix makes roll tilt the picture instead of being lost in
		// CreateLookAt.
		Microsoft.Xna.Framework.Vector3 up = Microsoft.Xna.Framework.Vector3.Transform(Microsoft.Xna.Framework.Vector3.Up, rotation);
		SetView(Microsoft.Xna.Framework.Matrix.CreateLookAt(GetPosition(), target, up));
		base.OnPositionChanged();
	}

	// Look at a point
	internal void LookAtPoint(Microsoft.Xna.Framework.Vector3 lookAtPoint)
	{
		// GetForward, GetTarget and the angles keep their old values, and the next angle setter
		// overwrites this view.
		SetView(Microsoft.Xna.Framework.Matrix.CreateLookAt(GetPosition(), lookAtPoint, Microsoft.Xna.Framework.Vector3.Up));
	}

	internal void LookAtPointWithUp(Microsoft.Xna.Framework.Vector3 lookAtPoint, Microsoft.Xna.Framework.Vector3 up)
	{
		SetView(Microsoft.Xna.Framework.Matrix.CreateLookAt(GetPosition(), lookAtPoint, up));
	}

	// Returns the look direction vector
	internal Microsoft.Xna.Framework.Vector3 GetForward()
	{
		return forward;
	}

	// Direction the camera is facing, derived from the yaw
	internal BlastFlags GetHeading()
	{
		// Only yaw feeds the heading; pitch and roll are ignored.
		return AngleDirections.ToFourWayDirection(yaw);
	}
}
