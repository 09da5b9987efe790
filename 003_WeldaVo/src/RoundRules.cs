/// <summary>
/// Immutable round settings fixed at construction. The constructor also derives `PointsPerTeam`
/// from the total points and team count, and the value never changes afterwards.
/// </summary>
internal sealed class RoundRules
{
    #region Fields
    internal readonly bool IsEnabled;

    internal readonly int TotalPoints;

    internal readonly int TeamCount;

    internal readonly int MaxRounds;

    internal readonly bool IsTimed;

    internal readonly int PointsPerTeam;

    internal readonly bool IsFinal;
    #endregion

    #region Constructors
    internal RoundRules(bool isEnabled, int totalPoints, int teamCount, int maxRounds, bool isTimed, bool isFinal)
    {
        this.IsEnabled = isEnabled;
        this.TotalPoints = totalPoints;
        this.TeamCount = teamCount;
        this.MaxRounds = maxRounds;
        this.IsTimed = isTimed;
        if (TeamCount == 0)
        {
            this.PointsPerTeam = TotalPoints;
        }
        else
        {
            // Integer division: 90 points with 2 teams gives 90 / 6 = 15. A team count of 0 keeps
            // the full total and avoids dividing by zero.
            this.PointsPerTeam = TotalPoints / (TeamCount * 3);
        }
        this.IsFinal = isFinal;
    }
    #endregion
}
