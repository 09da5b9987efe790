using Microsoft.Xna.Framework.Graphics;

// One row of the leaderboard list (LeaderboardScreen); key is the game type the screen shows.
internal sealed class LeaderboardRowView : MenuItem
{
    internal static GuncraftDataService.PlayerLeaderboardRank.GameType key;
    internal GuncraftDataService.PlayerLeaderboardRank Rank;

    internal LeaderboardRowView(GuncraftDataService.PlayerLeaderboardRank rank, SpriteFont font)
        : base(rank.user_name, font)
    {
        this.Rank = rank;
    }
}
