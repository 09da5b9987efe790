/// <summary>
/// Byte-backed game mode codes run from 0 to 11, and Max = 12 sits one past the last mode.
/// </summary>
internal enum GameMode : byte
{
	DeathMatch = 0,
	TeamDeathMatch = 1,
	CaptureTheFlag = 2,
	CaptureAndHold = 3,
	SiegeMode = 4,
	LavaSurvival = 5,
	Onslaught = 6,
	Spleef = 7,
	FreeBuild = 8,
	Race = 9,
	HideAndACeek = 10,
	MeteorSurvival = 11,
	Max = 12
}
