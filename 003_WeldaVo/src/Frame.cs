/// <summary>
/// Contains the timing and counts of a single step of a stage.
/// </summary>
internal sealed class Frame
{
	internal float Duration;
	internal int StartPitch;
	internal int EndPitch;
	internal int Yaw;
	internal int Roll;
	internal int Pose;
	internal int StartYaw;
	internal int EndYaw;
	internal int StartRoll;
	internal int EndRoll;
	internal int StartX;
	internal int EndX;
	internal int StartZ;
	internal int EndZ;
	internal int StartOffset;
	internal int EndOffset;

	internal Frame()
	{
		Duration = 0;
		StartPitch = EndPitch = Yaw = Roll = Pose = StartYaw = EndYaw = StartRoll = EndRoll = StartX = EndX = 0;
	}

}
