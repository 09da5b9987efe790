/*
 * Draws one clan member as a menu row: the name comes from the base item, and extra columns show
 * admin level, online status and, when leaderboard data exists, kills, deaths and a kill/death
 * ratio. The ratio is computed once in the constructor and only formatted at draw time.
 */
using GuncraftDataService;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed class ClanMemberRow : MenuItem
{
    internal ClanMember Member;
    internal PlayerLeaderboardRank Rank;
    /// <summary>
    /// Stays 0 when no rank is given, and is then never drawn.
    /// </summary>
    internal float KillDeathRatio;

    internal ClanMemberRow(ClanMember member, PlayerLeaderboardRank rank, SpriteFont font) : base(member.user_name, font)
    {
        Member = member;
        Rank = rank;
        if (Rank != null)
        {
            // With no deaths the ratio falls back to the raw kill count, so 5 kills and 0 deaths
            // gives 5 instead of a division by zero; 12 kills and 4 deaths gives 3.
            if (Rank.player_stats.deaths == 0)
            {
                KillDeathRatio = Rank.player_stats.kills;
                return;
            }
            KillDeathRatio = (float)Rank.player_stats.kills / (float)Rank.player_stats.deaths;
        }
    }

    internal override void Draw2(bool selected, GameTime gameTime, float scrollOffset, bool highlighted)
    {
        base.Draw2(selected, gameTime, scrollOffset, highlighted);
        ScreenManager screenManager = GameContext.GetGame().GetScreenManager();
        SpriteBatch spriteBatch = screenManager.GetSpriteBatch();
        // The hit area widens with the online-status label: its measured width plus 1111 pixels.
        Bounds = new Rectangle((int)Position.X - 3, (int)(Position.Y - scrollOffset) + 3, (int)Font.MeasureString(Member.online_status.ToString()).X + 6 + 1105, GetHeight());

        Vector2 textPosition = new Vector2(Position.X + 430f, Position.Y - scrollOffset);
        SpriteHelper.DrawRightAlignedString(spriteBatch, Font, Member.admin_level.ToString(), new Vector2(textPosition.X + 1f, textPosition.Y + 1f), GetTextColor(false), GetTextColor(true));

        // From here on the X values are absolute screen positions; only the admin-level column
        // follows Position.X.
        textPosition.X = 1105f;
        SpriteHelper.DrawRightAlignedString(spriteBatch, Font, Member.online_status.ToString(), new Vector2(textPosition.X + 1f, textPosition.Y + 1f), GetTextColor(false), GetTextColor(true));

        if (Rank != null)
        {
            textPosition.X = 610f;
            int kills = Rank.player_stats.kills;
            SpriteHelper.DrawRightAlignedString(spriteBatch, Font, kills.ToString(), new Vector2(textPosition.X + 1f, textPosition.Y + 1f), GetTextColor(false), GetTextColor(true));

            textPosition.X = 790f;
            int deaths = Rank.player_stats.deaths;
            SpriteHelper.DrawRightAlignedString(spriteBatch, Font, deaths.ToString(), new Vector2(textPosition.X + 1f, textPosition.Y + 1f), GetTextColor(false), GetTextColor(true));

            textPosition.X = 910f;
            SpriteHelper.DrawRightAlignedString(spriteBatch, Font, KillDeathRatio.ToString(ResourceStrings.ResolveString(474050179)), new Vector2(textPosition.X + 1f, textPosition.Y + 1f), GetTextColor(false), GetTextColor(true));
        }
    }

    internal override int GetTextWidth()
    {
        return (int)Font.MeasureString(Member.online_status.ToString()).X + 580;
    }

    internal override void UpdateBounds(float offset)
    {
        base.UpdateBounds(offset);
        // Replaces the width the base computed, so every row is 1200 pixels wide until Draw2 sets
        // Bounds again.
        Bounds.Width = 1200;
    }
}
