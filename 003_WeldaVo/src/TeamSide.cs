internal enum TeamSide : byte
{
	Solo = 0,
	Red,
	Blue,
	Spectator,
	Max
}
