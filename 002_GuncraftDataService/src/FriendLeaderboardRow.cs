/*
 * A menu row that shows one friend on a leaderboard. The friend's name is the row label and the
 * online status is right-aligned at the far right. When a rank is present, the row also shows
 * kills, deaths and the kill/death ratio in fixed columns. The ratio is computed once in the
 * constructor, and Draw2 draws the base label first, then the columns, then widens Bounds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class FriendLeaderboardRow : MenuItem
{
    // Fields
    internal GuncraftDataService.FriendInfo Friend;
    /// <summary>
    /// May be null, in which case no stat columns are drawn and KillDeathRatio stays 0.
    /// </summary>
    internal GuncraftDataService.PlayerLeaderboardRank Rank;
    internal float KillDeathRatio;

    // Methods
    internal FriendLeaderboardRow(GuncraftDataService.FriendInfo friend, GuncraftDataService.PlayerLeaderboardRank rank, SpriteFont font)
        : base(friend.friend_name, font)
    {
        this.Friend = friend;
        this.Rank = rank;
        if (this.Rank != null)
        {
            // With zero deaths the ratio is just the kill count, avoiding an infinite float
            // result: 7 kills and 0 deaths give 7, while 9 kills and 3 deaths give 3.
            if (this.Rank.player_stats.deaths == 0)
            {
                this.KillDeathRatio = (float)this.Rank.player_stats.kills;
            }
            else
            {
                this.KillDeathRatio = ((float)this.Rank.player_stats.kills) / ((float)this.Rank.player_stats.deaths);
            }
        }
    }

    internal override void Draw2(bool selected, GameTime gameTime, float scrollOffset, bool enabled)
    {
        base.Draw2(selected, gameTime, scrollOffset, enabled);
        // The status column sits 1105 pixels right of the row, and Y is shifted up by the scroll
        // offset.
        Vector2 position = new Vector2(this.Position.X + 1105f, this.Position.Y - scrollOffset);
        // A null status draws as an empty string.
        string text = (this.Friend.online_status == null) ? string.Empty : this.Friend.online_status.ToString();

        // The status text is drawn one pixel right of and below the column point.
        SpriteHelper.DrawRightAlignedString(GameContext.GetGame().GetScreenManager().GetSpriteBatch(), this.Font, text, new Vector2(position.X + 1f, position.Y + 1f), this.GetTextColor(false), new Color?(this.GetTextColor(true)));

        if (this.Rank != null)
        {
            // Stat columns use absolute X positions (610, 790, 910), not offsets from the row's X,
            // but keep the scrolled Y.
            position.X = 610f;
            SpriteBatch spriteBatch = GameContext.GetGame().GetScreenManager().GetSpriteBatch();
            SpriteFont font = this.Font;
            int kills = this.Rank.player_stats.kills;
            SpriteHelper.DrawRightAlignedString(spriteBatch, font, kills.ToString(), position, this.GetTextColor(false), new Color?(this.GetTextColor(true)));
            position.X = 790f;
            string deaths = this.Rank.player_stats.deaths.ToString();
            SpriteHelper.DrawRightAlignedString(GameContext.GetGame().GetScreenManager().GetSpriteBatch(), this.Font, deaths, position, this.GetTextColor(false), new Color?(this.GetTextColor(true)));
            position.X = 910f;
            // The ratio's number format comes from a resource string.
            string ratio = this.KillDeathRatio.ToString(ResourceStrings.ResolveString(474050179));
            SpriteHelper.DrawRightAlignedString(GameContext.GetGame().GetScreenManager().GetSpriteBatch(), this.Font, ratio, position, this.GetTextColor(false), new Color?(this.GetTextColor(true)));
        }
        // After drawing, the row's bounds are forced to 1280 wide at its own height.
        this.Bounds = new Rectangle(this.Bounds.X, this.Bounds.Y, 1280, this.GetHeight());
    }

    internal override int GetTextWidth()
    {
        return 1280;
    }

    internal override void UpdateBounds(float offset)
    {
        base.UpdateBounds(offset);
        // This 1200 width lasts only until Draw2 resets it to 1280.
        this.Bounds.Width = 1200;
    }
}
