internal enum TeamSide : byte
{
	XYZ_Solo = 0,
	XYZ_Red,
	XYZ_Blue,
	XYZ_Spectator,
	XYZ_Max,
	// No team (copy B Team.XYZ_None); never sent, so it takes no wire value of a team.
	XYZ_Unknown = byte.MaxValue
}
