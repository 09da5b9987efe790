/*
 * Draws the score panel above barBounds for the current match's mode. Each row has a faint
 * full-width track, a colored fill scaled to a score, a number or label, and a small icon from
 * SpriteHelper.secondaryTexture. Player-ranked modes copy the session's players into leftPlayers
 * and order them with SortPlayers. The first entry is then compared with GetLocalPlayer() to
 * decide whether the local player's green bar sits on top or below the leader's red bar. Team and
 * siege modes compare two totals and put the higher one on the upper row. The fields fadeTimer and
 * pulseTimer hold the fill widths in pixels: fadeTimer for the local player's row and pulseTimer
 * for the other row.
 */
using BitFactory.Logging;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed partial class HudRenderer
{
    /// <summary>
    /// Expects spriteBatch to be between Begin and End, as SpriteBatch.Draw requires. Every row
    /// uses the same geometry: a strip 24 px high, starting 3 px left of barBounds and
    /// (barBounds.Width - 5) px wide. The upper row is at barBounds.Top - 64 and the lower one at
    /// Top - 32 or Top - 20. The icon for a row is drawn 5 px further left and 6 px higher than its
    /// strip.
    /// </summary>
    private void DrawScoreboard(SpriteBatch spriteBatch)
    {
        // A missing Font is reported through the buffered info log with a resolved resource
        // string, and drawing then goes on.
        if (Font == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474062575));
        }

        // The current match's mode picks the layout. Several modes share a case, and a mode with
        // no case reaches default.
        switch (GameContext.Session.GetCurrentMatch().Mode)
        {
            // Modes with no case of their own draw no score panel and leave the method at once.
            default:
                return;
            case GameMode.DeathMatch:
                // leftPlayers is reused between calls, so it is emptied before every session
                // player is copied in. No one is filtered out in this mode.
                leftPlayers.Clear();
                foreach (var player in GameContext.Session.Players.Values)
                {
                    leftPlayers.Add(player);
                }

                // The empty check guards leftPlayers[0] below. With no players nothing is drawn
                // and the case just breaks.
                if (GameContext.Session.Players.Count > 0)
                {
                    // After sorting in DeathMatch order, index 0 is read as the leader and index 1
                    // as the runner-up.
                    SortPlayers(GameMode.DeathMatch, leftPlayers);
                    // The local fill width is kills over LapLimit times the track width. For
                    // example, a 205-px barBounds gives a 200-px track, so 3 kills with LapLimit
                    // 10 fill 200 * 3 / 10 = 60 px. The division is in float, and the (int) cast
                    // at draw time truncates the result.
                    fadeTimer = (barBounds.Width - 5) * GetLocalPlayer().GetKills() / (float)GameContext.Session.GetCurrentMatch().LapLimit;
                    // When the local player is first in the sorted list, their green bar takes the
                    // upper row and the runner-up, if any, goes beneath in red at Top - 32.
                    if (GetLocalPlayer() == leftPlayers[0])
                    {
                        // The faint track, white at 10% alpha and always the full track width, is
                        // queued before the colored fill of the same rectangle.
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        // The fill shares the track's left edge and height, so only its width,
                        // truncated from fadeTimer, shows the score.
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)fadeTimer, 24), Color.Green);
                        // The number is right-aligned: its measured width is subtracted from
                        // barBounds.Right - 15, so a two-digit count starts further left than a
                        // one-digit one.
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GetLocalPlayer().GetKills().ToString(),
                               new Vector2(barBounds.Right - 15 - Font.MeasureString(GetLocalPlayer().GetKills().ToString()).X, barBounds.Top - 64),
                               Color.Yellow, Color.Black);
                        // The icon is tinted with the local player's GetNameColor() and taken from
                        // the jma region of the shared texture.
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        // The second row is drawn only when at least two players exist, which
                        // keeps leftPlayers[1] in range.
                        if (GameContext.Session.Players.Count > 1)
                        {
                            // The runner-up uses the same kills-over-LapLimit scale as the leader,
                            // so equal kill counts give bars of equal length.
                            pulseTimer = (barBounds.Width - 5) * leftPlayers[1].GetKills() / (float)GameContext.Session.GetCurrentMatch().LapLimit;
                            SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 32, barBounds.Width - 5, 24),
                                      Color.White * 0.1f);
                            SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 32, (int)pulseTimer, 24), Color.Red);
                            SpriteHelper.DrawOutlinedString(spriteBatch, Font, leftPlayers[1].GetKills().ToString(),
                                   new Vector2(barBounds.Right - 15 - Font.MeasureString(leftPlayers[1].GetKills().ToString()).X, barBounds.Top - 32),
                                   Color.Yellow, Color.Black);
                            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 38), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        }

                        // Leaves the switch here, so the layout below is reached only when the
                        // local player is not first.
                        break;
                    }

                    // The local player trails: the leader's red bar goes on the upper row, and the
                    // local green bar, whose width is already in fadeTimer, goes on the lower row
                    // at Top - 20.
                    pulseTimer = (barBounds.Width - 5) * leftPlayers[0].GetKills() / (float)GameContext.Session.GetCurrentMatch().LapLimit;
                    SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                              Color.White * 0.1f);
                    SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)pulseTimer, 24), Color.Red);
                    SpriteHelper.DrawOutlinedString(spriteBatch, Font, leftPlayers[0].GetKills().ToString(),
                           new Vector2(barBounds.Right - 15 - Font.MeasureString(leftPlayers[0].GetKills().ToString()).X, barBounds.Top - 64),
                           Color.Yellow, Color.Black);
                    spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                    // The local row reuses the fadeTimer value computed before the leader test
                    // instead of recomputing it.
                    SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, barBounds.Width - 5, 24),
                              Color.White * 0.1f);
                    SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, (int)fadeTimer, 24), Color.Green);
                    SpriteHelper.DrawOutlinedString(spriteBatch, Font, GetLocalPlayer().GetKills().ToString(),
                           new Vector2(barBounds.Right - 15 - Font.MeasureString(GetLocalPlayer().GetKills().ToString()).X, barBounds.Top - 20),
                           Color.Yellow, Color.Black);
                    spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 26), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                }

                break;
            // Team modes rank two team totals instead of players, so leftPlayers is not touched in
            // this case.
            case GameMode.TeamDeathMatch:
            case GameMode.CaptureTheFlag:
                // The player count check only gates drawing. The widths come from GetRedScore and
                // GetBlueScore over LapLimit.
                if (GameContext.Session.Players.Count > 0)
                {
                    // With a 200-px track, LapLimit 5 and a red score of 2, redWidth is 200 * 2 /
                    // 5 = 80 px. The score is cast to float before the multiply, so the product is
                    // already fractional.
                    var redWidth = (barBounds.Width - 5) * (float)GameContext.Session.GetRedScore() / GameContext.Session.GetCurrentMatch().LapLimit;
                    var blueWidth = (barBounds.Width - 5) * (float)GameContext.Session.GetBlueScore() / GameContext.Session.GetCurrentMatch().LapLimit;
                    // The team with the higher score takes the upper row at Top - 64 and the other
                    // team the lower row at Top - 20. On a tie this test fails, so red goes on top
                    // and blue below.
                    if (GameContext.Session.GetRedScore() < GameContext.Session.GetBlueScore())
                    {
                        // Red trails here, so its bar with a light-salmon number fills the lower
                        // row.
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, (int)redWidth, 24), Color.Red);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GameContext.Session.GetRedScore().ToString(),
                               new Vector2(
                                   barBounds.Right - 15 - Font.MeasureString(GameContext.Session.GetRedScore().ToString()).X, barBounds.Top - 20),
                               Color.LightSalmon, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 26), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        // Blue leads here and fills the upper row, with a light-blue number
                        // right-aligned the same way as the other rows.
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)blueWidth, 24), Color.Blue);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GameContext.Session.GetBlueScore().ToString(),
                               new Vector2(
                                   barBounds.Right - 15 - Font.MeasureString(GameContext.Session.GetBlueScore().ToString()).X, barBounds.Top - 64),
                               Color.LightBlue, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                    }
                    else
                    {
                        // Red leads or ties, so blue with its light-blue number fills the lower
                        // row and red takes the upper row.
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, (int)blueWidth, 24), Color.Blue);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GameContext.Session.GetBlueScore().ToString(),
                               new Vector2(
                                   barBounds.Right - 15 - Font.MeasureString(GameContext.Session.GetBlueScore().ToString()).X, barBounds.Top - 20),
                               Color.LightBlue, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 26), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)redWidth, 24), Color.Red);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GameContext.Session.GetRedScore().ToString(),
                               new Vector2(
                                   barBounds.Right - 15 - Font.MeasureString(GameContext.Session.GetRedScore().ToString()).X, barBounds.Top - 64),
                               Color.LightSalmon, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                    }
                }

                break;
            // Siege totals come from Session.Aim, so drawing needs Aim to be non-null as well as
            // at least one player.
            case GameMode.SiegeMode:
                if (GameContext.Session.Players.Count > 0 && GameContext.Session.Aim != null)
                {
                    // Widths are scaled by the length of GameState2.ConfigFileNames rather than by
                    // LapLimit. For example, with 4 entries, a 200-px track and RedSlot 1, red
                    // fills 200 * 1 / 4 = 50 px.
                    var redSiegeWidth = (barBounds.Width - 5) * (float)GameContext.Session.Aim.RedSlot / GameState2.ConfigFileNames.Length;
                    var blueSiegeWidth = (barBounds.Width - 5) * (float)GameContext.Session.Aim.BlueSlot / GameState2.ConfigFileNames.Length;
                    // The same rule as the team modes applies to RedSlot and BlueSlot: the higher
                    // value goes on the upper row, and a tie puts red on top.
                    if (GameContext.Session.Aim.RedSlot < GameContext.Session.Aim.BlueSlot)
                    {
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, (int)redSiegeWidth, 24), Color.Red);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GameContext.Session.Aim.RedSlot.ToString(),
                               new Vector2(
                                   barBounds.Right - 15 - Font.MeasureString(GameContext.Session.GetRedScore().ToString()).X, barBounds.Top - 20),
                               Color.LightSalmon, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 26), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)blueSiegeWidth, 24), Color.Blue);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GameContext.Session.Aim.BlueSlot.ToString(),
                               new Vector2(
                                   barBounds.Right - 15 - Font.MeasureString(GameContext.Session.GetBlueScore().ToString()).X, barBounds.Top - 64),
                               Color.LightBlue, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                    }
                    else
                    {
                        // Red leads or ties here, so blue fills the lower row at Top - 20 and red
                        // the upper row.
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, (int)blueSiegeWidth, 24), Color.Blue);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GameContext.Session.Aim.BlueSlot.ToString(),
                               new Vector2(
                                   barBounds.Right - 15 - Font.MeasureString(GameContext.Session.GetBlueScore().ToString()).X, barBounds.Top - 20),
                               Color.LightBlue, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 26), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)redSiegeWidth, 24), Color.Red);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GameContext.Session.Aim.RedSlot.ToString(),
                               new Vector2(
                                   barBounds.Right - 15 - Font.MeasureString(GameContext.Session.GetRedScore().ToString()).X, barBounds.Top - 64),
                               Color.LightSalmon, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                    }
                }

                break;
            // Both modes rank players by score and scale the bars against the leader's score
            // rather than a limit.
            case GameMode.Onslaught:
            case GameMode.MeteorSurvival:
                // The list is emptied and refilled with every session player, as in DeathMatch.
                leftPlayers.Clear();
                foreach (var player in GameContext.Session.Players.Values)
                {
                    leftPlayers.Add(player);
                }

                if (GameContext.Session.Players.Count > 0)
                {
                    // Passing GameMode.Spleef makes these modes sort exactly as Spleef does.
                    SortPlayers(GameMode.Spleef, leftPlayers);
                    // The local width is the local score as a fraction of the leader's. A leader
                    // with 50 and a local player with 20 on a 200-px track gives 200 * 20 / 50 =
                    // 80 px. When the local player is the leader the ratio is 1, a full bar.
                    fadeTimer = (barBounds.Width - 5) * (float)GetLocalPlayer().GetScore() / leftPlayers[0].GetScore();
                    // The leader test decides which row gets the full-width bar: the local row
                    // when the local player is first, otherwise the leader's row.
                    if (GetLocalPlayer() == leftPlayers[0])
                    {
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)fadeTimer, 24), Color.Green);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GetLocalPlayer().GetScore().ToString(),
                               new Vector2(barBounds.Right - 15 - Font.MeasureString(GetLocalPlayer().GetScore().ToString()).X,
                                           barBounds.Top - 64), Color.Yellow, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        if (GameContext.Session.Players.Count > 1)
                        {
                            // When the local player leads, the runner-up is scaled against the
                            // local score, which is the top score. A runner-up with 30 against 60
                            // fills half the track.
                            pulseTimer = (barBounds.Width - 5) * (float)leftPlayers[1].GetScore() / GetLocalPlayer().GetScore();
                            SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 32, barBounds.Width - 5, 24),
                                      Color.White * 0.1f);
                            SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 32, (int)pulseTimer, 24), Color.Red);
                            SpriteHelper.DrawOutlinedString(spriteBatch, Font, leftPlayers[1].GetScore().ToString(),
                                   new Vector2(
                                       barBounds.Right - 15 - Font.MeasureString(leftPlayers[1].GetScore().ToString()).X,
                                       barBounds.Top - 32), Color.Yellow, Color.Black);
                            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 38), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        }
                    }
                    else
                    {
                        // The leader's row is set straight to the full track width, since the
                        // leader's score over itself is 1.
                        pulseTimer = barBounds.Width - 5;
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)pulseTimer, 24), Color.Red);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, leftPlayers[0].GetScore().ToString(),
                               new Vector2(barBounds.Right - 15 - Font.MeasureString(leftPlayers[0].GetScore().ToString()).X,
                                           barBounds.Top - 64), Color.Yellow, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        // Here the lower row sits at Top - 32, directly under the leader's row,
                        // and reuses fadeTimer from before the test.
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 32, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 32, (int)fadeTimer, 24), Color.Green);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GetLocalPlayer().GetScore().ToString(),
                               new Vector2(barBounds.Right - 15 - Font.MeasureString(GetLocalPlayer().GetScore().ToString()).X,
                                           barBounds.Top - 32), Color.Yellow, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 38), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                    }
                }

                break;
            // Spleef ranks by score like the two modes above, but scales every bar against
            // LapLimit instead of the leader's score.
            case GameMode.Spleef:
                // The list is emptied and refilled with every session player, the same as the
                // other player-ranked modes.
                leftPlayers.Clear();
                foreach (var player in GameContext.Session.Players.Values)
                {
                    leftPlayers.Add(player);
                }

                if (GameContext.Session.Players.Count > 0)
                {
                    SortPlayers(GameMode.Spleef, leftPlayers);
                    // A score of 4 with LapLimit 8 on a 200-px track fills 200 * 4 / 8 = 100 px.
                    // This width is kept in fadeTimer for the local row in both branches below.
                    fadeTimer = (barBounds.Width - 5) * GetLocalPlayer().GetScore() / (float)GameContext.Session.GetCurrentMatch().LapLimit;
                    if (GetLocalPlayer() == leftPlayers[0])
                    {
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)fadeTimer, 24), Color.Green);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GetLocalPlayer().GetScore().ToString(),
                               new Vector2(barBounds.Right - 15 - Font.MeasureString(GetLocalPlayer().GetKills().ToString()).X,
                                           barBounds.Top - 64), Color.Yellow, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        if (GameContext.Session.Players.Count > 1)
                        {
                            // The runner-up is measured against LapLimit too, so both rows use one
                            // scale and can be compared by length.
                            pulseTimer = (barBounds.Width - 5) * leftPlayers[1].GetScore() / (float)GameContext.Session.GetCurrentMatch().LapLimit;
                            SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 32, barBounds.Width - 5, 24),
                                      Color.White * 0.1f);
                            SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 32, (int)pulseTimer, 24), Color.Red);
                            SpriteHelper.DrawOutlinedString(spriteBatch, Font, leftPlayers[1].GetScore().ToString(),
                                   new Vector2(
                                       barBounds.Right - 15 - Font.MeasureString(leftPlayers[1].GetKills().ToString()).X,
                                       barBounds.Top - 32), Color.Yellow, Color.Black);
                            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 38), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        }
                    }
                    else
                    {
                        // The local player is behind, so the leader's red bar takes the upper row
                        // and the local green bar the lower one at Top - 20.
                        pulseTimer = (barBounds.Width - 5) * leftPlayers[0].GetScore() / (float)GameContext.Session.GetCurrentMatch().LapLimit;
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)pulseTimer, 24), Color.Red);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, leftPlayers[0].GetScore().ToString(),
                               new Vector2(barBounds.Right - 15 - Font.MeasureString(leftPlayers[0].GetKills().ToString()).X,
                                           barBounds.Top - 64), Color.Yellow, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, (int)fadeTimer, 24), Color.Green);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, GetLocalPlayer().GetScore().ToString(),
                               new Vector2(barBounds.Right - 15 - Font.MeasureString(GetLocalPlayer().GetKills().ToString()).X,
                                           barBounds.Top - 20), Color.Yellow, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 26), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                    }
                }

                break;
            // Race ranks only active racers and shows lap labels instead of right-aligned numbers.
            case GameMode.Race:
                leftPlayers.Clear();
                foreach (var player in GameContext.Session.Players.Values)
                {
                    // Players who are eliminated, paused or on Team.XYZ_Spectator are left out.
                    // They are neither drawn in the rows nor counted for the labels below.
                    if (!player.IsEliminated && !player.IsPaused && player.Team != Team.XYZ_Spectator)
                    {
                        leftPlayers.Add(player);
                    }
                }

                // The guard checks the filtered list rather than the session count, so a session
                // with no active racers draws no bars.
                if (leftPlayers.Count > 0)
                {
                    SortPlayers(GameMode.Race, leftPlayers);
                    // Completed laps are taken as LapTimes.Count - 1. For example, 3 entries with
                    // LapLimit 5 on a 200-px track fill 200 * 2 / 5 = 80 px. Each branch below
                    // that draws the local row sets fadeTimer again.
                    fadeTimer = (barBounds.Width - 5) * (GetLocalPlayer().LapTimes.Count - 1) / (float)GameContext.Session.GetCurrentMatch().LapLimit;
                    if (GetLocalPlayer() == leftPlayers[0])
                    {
                        string label;
                        // When a player has more LapTimes entries than LapLimit, the label comes
                        // from cbo and the bar is pinned to full width instead of using the lap
                        // formula.
                        if (GetLocalPlayer().LapTimes.Count > GameContext.Session.GetCurrentMatch().LapLimit)
                        {
                            label = ResourceStrings2.cbo();
                            fadeTimer = barBounds.Width - 5;
                        }
                        else
                        {
                            // Only the local leader's label passes both the entry count and
                            // LapLimit to the format from cij. The other rows format just their
                            // count with cii.
                            label = string.Format(ResourceStrings2.cij(), GetLocalPlayer().LapTimes.Count.ToString(), GameContext.Session.GetCurrentMatch().LapLimit);
                            fadeTimer = (barBounds.Width - 5) * (GetLocalPlayer().LapTimes.Count - 1) / (float)GameContext.Session.GetCurrentMatch().LapLimit;
                        }

                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)fadeTimer, 24), Color.Green);
                        // Race labels are left-aligned 20 px inside barBounds instead of being
                        // measured and right-aligned.
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, label, new Vector2(barBounds.Left + 20, barBounds.Top - 64), Color.Yellow, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        // This checks the filtered list, so the second row appears only when
                        // another active racer exists.
                        if (leftPlayers.Count > 1)
                        {
                            // The runner-up gets the same past-LapLimit check, with the cbo label
                            // and a full-width pulseTimer.
                            if (leftPlayers[1].LapTimes.Count > GameContext.Session.GetCurrentMatch().LapLimit)
                            {
                                label = ResourceStrings2.cbo();
                                pulseTimer = barBounds.Width - 5;
                            }
                            else
                            {
                                label = string.Format(ResourceStrings2.cii(), leftPlayers[1].LapTimes.Count.ToString());
                                pulseTimer = (barBounds.Width - 5) * (leftPlayers[1].LapTimes.Count - 1) / (float)GameContext.Session.GetCurrentMatch().LapLimit;
                            }

                            SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 32, barBounds.Width - 5, 24),
                                      Color.White * 0.1f);
                            SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 32, (int)pulseTimer, 24), Color.Red);
                            SpriteHelper.DrawOutlinedString(spriteBatch, Font, label, new Vector2(barBounds.Left + 20, barBounds.Top - 32), Color.Yellow,
                                   Color.Black);
                            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 38), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        }
                    }
                    else
                    {
                        // The local player trails: the leader's red row goes on top, followed by
                        // the local row at Top - 20.
                        string label;
                        // The leader's row uses the same rule: past LapLimit it shows cbo and a
                        // full bar, otherwise its entry count and the lap formula.
                        if (leftPlayers[0].LapTimes.Count > GameContext.Session.GetCurrentMatch().LapLimit)
                        {
                            label = ResourceStrings2.cbo();
                            pulseTimer = barBounds.Width - 5;
                        }
                        else
                        {
                            label = string.Format(ResourceStrings2.cii(), leftPlayers[0].LapTimes.Count.ToString());
                            pulseTimer = (barBounds.Width - 5) * (leftPlayers[0].LapTimes.Count - 1) / (float)GameContext.Session.GetCurrentMatch().LapLimit;
                        }

                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, barBounds.Width - 5, 24),
                                  Color.White * 0.1f);
                        SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 64, (int)pulseTimer, 24), Color.Red);
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, label, new Vector2(barBounds.Left + 20, barBounds.Top - 64), Color.Yellow, Color.Black);
                        spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 70), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        // A local player on Team.XYZ_Spectator gets no row of their own, and only
                        // the leader's row is drawn.
                        if (GetLocalPlayer().Team != Team.XYZ_Spectator)
                        {
                            // The local row repeats the past-LapLimit test so it is labelled on
                            // the same terms as the leader's row.
                            if (GetLocalPlayer().LapTimes.Count > GameContext.Session.GetCurrentMatch().LapLimit)
                            {
                                label = ResourceStrings2.cbo();
                                fadeTimer = barBounds.Width - 5;
                            }
                            else
                            {
                                label = string.Format(ResourceStrings2.cii(), GetLocalPlayer().LapTimes.Count.ToString());
                                fadeTimer = (barBounds.Width - 5) * (GetLocalPlayer().LapTimes.Count - 1) / (float)GameContext.Session.GetCurrentMatch().LapLimit;
                            }

                            SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, barBounds.Width - 5, 24),
                                      Color.White * 0.1f);
                            SpriteHelper.FillRect(spriteBatch, new Rectangle(barBounds.Left - 3, barBounds.Top - 20, (int)fadeTimer, 24), Color.Green);
                            SpriteHelper.DrawOutlinedString(spriteBatch, Font, label, new Vector2(barBounds.Left + 20, barBounds.Top - 20), Color.Yellow,
                                   Color.Black);
                            spriteBatch.Draw(SpriteHelper.secondaryTexture, new Vector2(barBounds.Left - 8, barBounds.Top - 26), SpriteAtlas.jma, GetLocalPlayer().GetNameColor());
                        }
                    }
                }

                // After the bars, this walks the sorted racers to pick an entry of labelNames for
                // the local player. labelIndex counts how many times TeamIndex changes between
                // neighbours before the local player is reached, not counting changes into
                // TeamIndex 0.
                var labelIndex = 0;
                for (var i = 0; i < leftPlayers.Count; i++)
                {
                    // The match is checked against GameContext.Session.GetLocalPlayer(), and the
                    // label is drawn 30 px above the bottom of barBounds. Take TeamIndex values 1,
                    // 1, 2 and then the local player: the change at index 2 raises labelIndex to
                    // 1, so labelNames[1] is drawn.
                    if (leftPlayers[i] == GameContext.Session.GetLocalPlayer())
                    {
                        SpriteHelper.DrawOutlinedString(spriteBatch, Font, labelNames[labelIndex], new Vector2(barBounds.Left, barBounds.Bottom - 30), Color.White,
                               Color.Black);
                        // continue skips the boundary test for the local player's own index, so
                        // their position never advances labelIndex.
                        continue;
                    }

                    // i > 0 keeps leftPlayers[i - 1] in range, and a change of TeamIndex into 0 is
                    // not counted.
                    if (i > 0 && leftPlayers[i - 1].TeamIndex != leftPlayers[i].TeamIndex && leftPlayers[i].TeamIndex != 0)
                    {
                        labelIndex++;
                    }
                }

                break;
        }
    }
}
