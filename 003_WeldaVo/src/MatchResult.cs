/// <summary>
/// Int-backed match outcome codes 0 to 3: individual win, blue win, red win, or tie.
/// </summary>
internal enum MatchResult : int
{
	IndividualWin = 0,
	BlueWin,
	RedWin,
	Tie
}
