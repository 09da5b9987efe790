/*
 * Draws a scoreboard panel over the HUD, with columns that depend on the current game mode. The
 * method first sizes one framed panel from a count of visible players. It then refills player
 * lists kept on the renderer (leftPlayers, rightPlayers, spectators), orders them through
 * SortPlayers and writes one 24-pixel row per player. The panel rectangle is stored in the
 * killFeedArea field, so each call overwrites its position and size. Race mode leaves the switch
 * and is drawn by the code after it; the other listed modes return from inside their case.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed partial class HudRenderer
{
    /// <summary>
    /// Rows are laid out in 24-pixel slots with an 8-pixel top inset. Slot 0 holds the server name
    /// or the team scores. The column headers sit at slot teamHeaderRows + 1, and player row r sits
    /// at slot r + 2 + teamHeaderRows.
    /// </summary>
    private void DrawScoreboard2(SpriteBatch sb)
    {
        // This is 1 for TeamDeathMatch, CaptureTheFlag, CaptureAndHold and SiegeMode, and 0
        // otherwise. It pushes headers and player rows down one slot and adds one slot to the
        // panel height. CaptureAndHold gets the extra slot even though its case draws nothing
        // beyond the frame.
        int teamHeaderRows;
        if (GameState.Session.Mode != GameMode.TeamDeathMatch && GameState.Session.Mode != GameMode.CaptureTheFlag && GameState.Session.Mode != GameMode.CaptureAndHold && GameState.Session.Mode != GameMode.SiegeMode)
        {
            teamHeaderRows = 0;
        }
        else
        {
            teamHeaderRows = 1;
        }
        // This count is used only to size the panel. Paused and eliminated players are skipped,
        // and spectators are counted only in LavaSurvival and MeteorSurvival.
        var visibleCount = 0;
        foreach (var player in GameContext.Session.Players.Values)
        {
            if (player.IsPaused) { continue; }

            if (!player.IsEliminated)
            {
                if (player.Team != Team.XYZ_Spectator || GameState.Session.Mode == GameMode.LavaSurvival || GameState.Session.Mode == GameMode.MeteorSurvival)
                {
                    visibleCount += 1;
                }
            }
        }
        // The panel is 800 pixels wide, starts at x = 240 and sits 200 pixels below anchorY.
        killFeedArea.X = 240;
        killFeedArea.Y = anchorY + 200;
        killFeedArea.Width = 800;
        // The height reserves one slot per counted player, two slots for the top and header rows,
        // one more slot in team modes, plus 30 pixels. Example: six counted players in
        // TeamDeathMatch give 24 * (6 + 2 + 1) + 30 = 246.
        killFeedArea.Height = 24 * (visibleCount + 2 + teamHeaderRows) + 30;
        // The lime nine-slice border is drawn first, 4 pixels outside the panel on every side. The
        // half-transparent black fill and the tiled overlay then go over its inner area, so this
        // order decides what ends up on top.
        SpriteHelper.DrawNineSlice(sb, SpriteHelper.atlasTexture, new Rectangle(killFeedArea.X - 4, killFeedArea.Y - 4, killFeedArea.Width + 8, killFeedArea.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        SpriteHelper.FillRect(sb, killFeedArea, Color.Black * 0.5f);
        SpriteHelper.DrawTiledRect(sb, killFeedArea);

        // This scans a snapshot of the active screens for a RoundTimerHud. The server name is
        // written in slot 0 only when no such screen is found.
        var roundTimerShown = false;
        foreach (var screen in GameContext.GetGame().GetScreenManager().GetScreensSnapshot())
        {
            if (screen is RoundTimerHud)
            {
                roundTimerShown = true;
                break;
            }
        }
        if (!roundTimerShown)
        {
            SpriteHelper.DrawOutlinedString(sb, Font, GameContext.Session.Config.ServerName, new Vector2(killFeedArea.Left + 100, killFeedArea.Top + 4), Color.White, Color.Black);
        }

        // These strings are resolved once per call and reused for every row. integerFormat formats
        // counts and scores, and rankSeparator is placed between a rank number and a name.
        var integerFormat = ResourceStrings.ResolveString(474061246);
        var rankSeparator = ResourceStrings.ResolveString(474073590);
        // A faint grey fill drawn behind the local player's row.
        var highlightColor = new Color(0.3f, 0.3f, 0.3f, 0.1f);
        float rowY;

        // Modes without a case fall to default and return after drawing only the frame and,
        // possibly, the server name. CaptureAndHold returns the same way. Race breaks out and is
        // drawn after the switch.
        switch (GameState.Session.Mode)
        {
            default:
                return;
            case GameMode.DeathMatch:
                // leftPlayers is a field reused across calls, so it is cleared before refilling.
                // Paused, eliminated and spectator players are left out.
                leftPlayers.Clear();

                foreach (var player in GameContext.Session.Players.Values)
                {
                    if (player.IsPaused || player.IsEliminated || player.Team == Team.XYZ_Spectator) { continue; }

                    leftPlayers.Add(player);
                }

                // The list order after this call sets the rank, which is shown as row + 1.
                SortPlayers(GameMode.DeathMatch, leftPlayers);

                // With teamHeaderRows at 0, the headers land at Top + 32 and the first player row
                // at Top + 56.
                rowY = killFeedArea.Top + (teamHeaderRows + 1) * 24 + 8;
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.NameHeader(), new Vector2(killFeedArea.Left + 100, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.ScoreHeader(), new Vector2(killFeedArea.Left + 500, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.DeathsHeader(), new Vector2(killFeedArea.Left + 575, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.ResourceText051(), new Vector2(killFeedArea.Left + 660, rowY), Color.White, Color.Black);
                for (var row = 0; row < leftPlayers.Count; row++)
                {
                    var player = leftPlayers[row];
                    // Local sessions show the raw profile name. Otherwise the name passes through
                    // GameSession.FormatPlayerName with true.
                    var name = GameContext.Session.Config.IsLocal ? player.Profile.Name : GameSession.FormatPlayerName(player.Profile.Name, true);
                    rowY = killFeedArea.Top + (row + 2 + teamHeaderRows) * 24 + 8;
                    // Signal bars go at x offset 80, just left of the name column at 100, and 5
                    // pixels below the row's text position.
                    SignalBarsRenderer.DrawSignalBars(sb, player.PlayerId, new Vector2(killFeedArea.Left + 80, rowY + 5f));
                    if (player == GameContext.Session.GetLocalPlayer())
                    {
                        // The highlight starts 3 pixels left of the name column and is Width - 150
                        // = 650 pixels wide. Its height is the measured height of a resolved
                        // string plus 2, which makes it one text line tall.
                        SpriteHelper.FillRect(sb, new Rectangle(killFeedArea.Left + 97, (int)rowY, killFeedArea.Width - 150, (int)(Font.MeasureString(ResourceStrings.ResolveString(474077870)).Y + 2f)), highlightColor);
                    }
                    // The columns are the ranked name at +100, score at +500, deaths at +575, and
                    // GetKills at +660 under the ResourceText051 header.
                    SpriteHelper.DrawOutlinedString(sb, Font, string.Concat(row + 1, rankSeparator, name), new Vector2(killFeedArea.Left + 100, rowY), Color.White, Color.Black);
                    SpriteHelper.DrawOutlinedString(sb, Font, player.GetScore().ToString(integerFormat), new Vector2(killFeedArea.Left + 500, rowY), Color.White, Color.Black);
                    SpriteHelper.DrawOutlinedString(sb, Font, player.GetDeaths().ToString(integerFormat), new Vector2(killFeedArea.Left + 575, rowY), Color.White, Color.Black);
                    SpriteHelper.DrawOutlinedString(sb, Font, player.GetKills().ToString(integerFormat), new Vector2(killFeedArea.Left + 660, rowY), Color.White, Color.Black);
                }
                return;
            case GameMode.TeamDeathMatch:
            case GameMode.CaptureTheFlag:
            case GameMode.SiegeMode:
                // This first pass counts red and blue players with the same filter the next pass
                // uses to fill the lists. As a result, redCount equals rightPlayers.Count and
                // blueCount equals spectators.Count, and the row loop relies on this to split rows
                // between the two lists. Players on any other team are neither counted nor listed.
                var redCount = 0;
                var blueCount = 0;
                foreach (var player in GameContext.Session.Players.Values)
                {
                    if (player.IsPaused || player.IsEliminated) { continue; }

                    if (player.Team == Team.XYZ_Red)
                    {
                        redCount += 1;
                        continue;
                    }

                    if (player.Team == Team.XYZ_Blue)
                    {
                        blueCount += 1;
                    }
                }

                // In these modes, rightPlayers collects red-team players and spectators collects
                // blue-team players.
                rightPlayers.Clear();
                spectators.Clear();
                foreach (var player in GameContext.Session.Players.Values)
                {

                    if (player.IsPaused || player.IsEliminated) { continue; }

                    if (player.Team == Team.XYZ_Red)
                    {
                        rightPlayers.Add(player);
                        continue;
                    }

                    if (player.Team == Team.XYZ_Blue)
                    {
                        spectators.Add(player);
                    }
                }

                // Both lists are ordered with the TeamDeathMatch ordering in all three modes. The
                // sort is skipped only when the session has no players, and then both lists are
                // already empty.
                if (GameContext.Session.Players.Count > 0)
                {
                    SortPlayers(GameMode.TeamDeathMatch, rightPlayers);
                    SortPlayers(GameMode.TeamDeathMatch, spectators);
                }

                // Slot 0 shows each team label, a resolved separator and the team score: red at
                // +240 and blue at +450, each in its team colour.
                rowY = killFeedArea.Top + 8;
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.RedTeamLabel() + ResourceStrings.ResolveString(474071535) + GameContext.Session.GetRedScore().ToString(integerFormat), new Vector2(killFeedArea.Left + 240, rowY), Color.Red, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.BlueTeamLabel() + ResourceStrings.ResolveString(474071535) + GameContext.Session.GetBlueScore().ToString(integerFormat), new Vector2(killFeedArea.Left + 450, rowY), Color.Blue, Color.Black);
                rowY = killFeedArea.Top + (teamHeaderRows + 1) * 24 + 8;
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.NameHeader(), new Vector2(killFeedArea.Left + 100, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.ScoreHeader(), new Vector2(killFeedArea.Left + 500, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.DeathsHeader(), new Vector2(killFeedArea.Left + 575, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.ResourceText051(), new Vector2(killFeedArea.Left + 660, rowY), Color.White, Color.Black);

                // Both teams are walked as one sequence of rows, so the Y position keeps
                // increasing while the rank restarts at 1 for the second team.
                for (var row = 0; row < rightPlayers.Count + spectators.Count; row++)
                {
                    rowY = killFeedArea.Top + (row + 2 + teamHeaderRows) * 24 + 8;
                    PlayerCharacter player;
                    int rank;
                    // The team with the higher score is listed first, and a tie puts red first.
                    // Example: red scores 10 with 3 players and blue scores 8 with 2 players. Rows
                    // 0 to 2 are red ranks 1 to 3; rows 3 and 4 take spectators[0] and
                    // spectators[1] with ranks 1 and 2.
                    if (GameContext.Session.GetRedScore() >= GameContext.Session.GetBlueScore())
                    {
                        if (row < redCount)
                        {
                            player = rightPlayers[row];
                            rank = row + 1;
                        }
                        else
                        {
                            player = spectators[row - redCount];
                            rank = row - redCount + 1;
                        }
                    }
                    else if (row < blueCount)
                    {
                        player = spectators[row];
                        rank = row + 1;
                    }
                    else
                    {
                        player = rightPlayers[row - blueCount];
                        rank = row - blueCount + 1;
                    }
                    var name = GameContext.Session.Config.IsLocal ? player.Profile.Name : GameSession.FormatPlayerName(player.Profile.Name, true);
                    SignalBarsRenderer.DrawSignalBars(sb, player.PlayerId, new Vector2(killFeedArea.Left + 80, rowY + 5f));
                    if (player == GameContext.Session.GetLocalPlayer())
                    {
                        SpriteHelper.FillRect(sb, new Rectangle(killFeedArea.Left + 97, (int)rowY, killFeedArea.Width - 150, (int)(Font.MeasureString(ResourceStrings.ResolveString(474077870)).Y + 2f)), highlightColor);
                    }
                    // In team modes, every column of the row uses GetNameColor instead of white.
                    SpriteHelper.DrawOutlinedString(sb, Font, string.Concat(rank, rankSeparator, name), new Vector2(killFeedArea.Left + 100, rowY), player.GetNameColor(), Color.Black);
                    SpriteHelper.DrawOutlinedString(sb, Font, player.GetScore().ToString(integerFormat), new Vector2(killFeedArea.Left + 500, rowY), player.GetNameColor(), Color.Black);
                    SpriteHelper.DrawOutlinedString(sb, Font, player.GetDeaths().ToString(integerFormat), new Vector2(killFeedArea.Left + 575, rowY), player.GetNameColor(), Color.Black);
                    SpriteHelper.DrawOutlinedString(sb, Font, player.GetKills().ToString(integerFormat), new Vector2(killFeedArea.Left + 660, rowY), player.GetNameColor(), Color.Black);
                }
                return;
            case GameMode.FreeBuild:
                // FreeBuild lists names only, in dictionary enumeration order, with no sort, rank
                // or column headers. listed advances only for drawn players, so skipped players
                // leave no gaps between rows.
                var listed = 0;
                foreach (var player in GameContext.Session.Players.Values)
                {
                    if (player.IsEliminated || player.IsPaused || player.Team == Team.XYZ_Spectator) { continue; }

                    var name = GameContext.Session.Config.IsLocal ? player.Profile.Name : GameSession.FormatPlayerName(player.Profile.Name, true);
                    rowY = killFeedArea.Top + (listed + 2 + teamHeaderRows) * 24 + 8;
                    SignalBarsRenderer.DrawSignalBars(sb, player.PlayerId, new Vector2(killFeedArea.Left + 80, rowY + 5f));
                    if (player == GameContext.Session.GetLocalPlayer())
                    {
                        SpriteHelper.FillRect(sb, new Rectangle(killFeedArea.Left + 97, (int)rowY, killFeedArea.Width - 150, (int)(Font.MeasureString(ResourceStrings.ResolveString(474077870)).Y + 2f)), highlightColor);
                    }
                    SpriteHelper.DrawOutlinedString(sb, Font, name, new Vector2(killFeedArea.Left + 100, rowY), Color.White, Color.Black);
                    listed += 1;
                }
                return;
            case GameMode.LavaSurvival:
            case GameMode.HideAndACeek:
                // This case is shared by LavaSurvival and HideAndACeek. Spectators are kept only
                // in LavaSurvival, and both modes use the LavaSurvival ordering.
                leftPlayers.Clear();

                foreach (var player in GameContext.Session.Players.Values)
                {
                    if (player.IsPaused || player.IsEliminated) { continue; }
                    if (player.Team != Team.XYZ_Spectator || GameState.Session.Mode == GameMode.LavaSurvival)
                    {
                        leftPlayers.Add(player);
                    }
                }

                SortPlayers(GameMode.LavaSurvival, leftPlayers);

                rowY = killFeedArea.Top + (teamHeaderRows + 1) * 24 + 8;
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.NameHeader(), new Vector2(killFeedArea.Left + 100, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.ScoreHeader(), new Vector2(killFeedArea.Left + 500, rowY), Color.White, Color.Black);
                for (var row = 0; row < leftPlayers.Count; row++)
                {
                    var player = leftPlayers[row];
                    var name = GameContext.Session.Config.IsLocal ? player.Profile.Name : GameSession.FormatPlayerName(player.Profile.Name, true);
                    // A player with zero deaths is drawn white and one with any deaths gray, in
                    // both the name and score columns.
                    var rowColor = (player.GetDeaths() == 0 ? Color.White : Color.Gray);
                    rowY = killFeedArea.Top + (row + 2 + teamHeaderRows) * 24 + 8;
                    SignalBarsRenderer.DrawSignalBars(sb, player.PlayerId, new Vector2(killFeedArea.Left + 80, rowY + 5f));
                    if (player == GameContext.Session.GetLocalPlayer())
                    {
                        SpriteHelper.FillRect(sb, new Rectangle(killFeedArea.Left + 97, (int)rowY, killFeedArea.Width - 150, (int)(Font.MeasureString(ResourceStrings.ResolveString(474077870)).Y + 2f)), highlightColor);
                    }
                    SpriteHelper.DrawOutlinedString(sb, Font, string.Concat(row + 1, rankSeparator, name), new Vector2(killFeedArea.Left + 100, rowY), rowColor, Color.Black);
                    SpriteHelper.DrawOutlinedString(sb, Font, player.GetScore().ToString(integerFormat), new Vector2(killFeedArea.Left + 500, rowY), rowColor, Color.Black);
                }
                return;
            case GameMode.MeteorSurvival:
                // Spectators are included here. The same white/gray deaths rule colours each row,
                // with rounds at +400 and score at +500.
                leftPlayers.Clear();

                foreach (var player in GameContext.Session.Players.Values)
                {
                    if (player.IsPaused || player.IsEliminated) { continue; }

                    leftPlayers.Add(player);
                }

                SortPlayers(GameMode.MeteorSurvival, leftPlayers);

                rowY = killFeedArea.Top + (teamHeaderRows + 1) * 24 + 8;
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.NameHeader(), new Vector2(killFeedArea.Left + 100, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.RoundsHeader(), new Vector2(killFeedArea.Left + 400, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.ScoreHeader(), new Vector2(killFeedArea.Left + 500, rowY), Color.White, Color.Black);
                for (var row = 0; row < leftPlayers.Count; row++)
                {
                    var player = leftPlayers[row];
                    var name = GameContext.Session.Config.IsLocal ? player.Profile.Name : GameSession.FormatPlayerName(player.Profile.Name, true);
                    var rowColor = (player.GetDeaths() == 0 ? Color.White : Color.Gray);
                    rowY = killFeedArea.Top + (row + 2 + teamHeaderRows) * 24 + 8;
                    SignalBarsRenderer.DrawSignalBars(sb, player.PlayerId, new Vector2(killFeedArea.Left + 80, rowY + 5f));
                    if (player == GameContext.Session.GetLocalPlayer())
                    {
                        SpriteHelper.FillRect(sb, new Rectangle(killFeedArea.Left + 97, (int)rowY, killFeedArea.Width - 150, (int)(Font.MeasureString(ResourceStrings.ResolveString(474077870)).Y + 2f)), highlightColor);
                    }
                    SpriteHelper.DrawOutlinedString(sb, Font, string.Concat(row + 1, rankSeparator, name), new Vector2(killFeedArea.Left + 100, rowY), rowColor, Color.Black);
                    SpriteHelper.DrawOutlinedString(sb, Font, player.GetRounds().ToString(integerFormat), new Vector2(killFeedArea.Left + 400, rowY), rowColor, Color.Black);
                    SpriteHelper.DrawOutlinedString(sb, Font, player.GetScore().ToString(integerFormat), new Vector2(killFeedArea.Left + 500, rowY), rowColor, Color.Black);
                }
                return;
            case GameMode.Onslaught:
            case GameMode.Spleef:
                // Onslaught and Spleef sort by the current mode's own ordering and show only a
                // rounds column, at +500.
                leftPlayers.Clear();

                foreach (var player in GameContext.Session.Players.Values)
                {
                    if (player.IsPaused || player.IsEliminated) { continue; }

                    leftPlayers.Add(player);
                }

                SortPlayers(GameState.Session.Mode, leftPlayers);

                rowY = killFeedArea.Top + (teamHeaderRows + 1) * 24 + 8;
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.NameHeader(), new Vector2(killFeedArea.Left + 100, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.RoundsHeader(), new Vector2(killFeedArea.Left + 500, rowY), Color.White, Color.Black);
                for (var row = 0; row < leftPlayers.Count; row++)
                {
                    var player = leftPlayers[row];
                    var name = GameContext.Session.Config.IsLocal ? player.Profile.Name : GameSession.FormatPlayerName(player.Profile.Name, true);
                    rowY = killFeedArea.Top + (row + 2 + teamHeaderRows) * 24 + 8;
                    SignalBarsRenderer.DrawSignalBars(sb, player.PlayerId, new Vector2(killFeedArea.Left + 80, rowY + 5f));
                    if (player == GameContext.Session.GetLocalPlayer())
                    {
                        SpriteHelper.FillRect(sb, new Rectangle(killFeedArea.Left + 97, (int)rowY, killFeedArea.Width - 150, (int)(Font.MeasureString(ResourceStrings.ResolveString(474077870)).Y + 2f)), highlightColor);
                    }
                    SpriteHelper.DrawOutlinedString(sb, Font, string.Concat(row + 1, rankSeparator, name), new Vector2(killFeedArea.Left + 100, rowY), Color.White, Color.Black);
                    SpriteHelper.DrawOutlinedString(sb, Font, player.GetRounds().ToString(integerFormat), new Vector2(killFeedArea.Left + 500, rowY), Color.White, Color.Black);
                }
                return;
            case GameMode.Race:
                break;
            case GameMode.CaptureAndHold:
                return;
        }

        // For Race, every non-paused, non-eliminated player is listed, spectators included, and
        // ordered with the Race ordering.
        leftPlayers.Clear();

        foreach (var player in GameContext.Session.Players.Values)
        {
            if (player.IsPaused || player.IsEliminated) { continue; }

            leftPlayers.Add(player);
        }

        SortPlayers(GameMode.Race, leftPlayers);

        // Times are floats formatted with lapTimeFormat. The lap column is at +300, checkpoints at
        // +475 and time at +660.
        var lapTimeFormat = ResourceStrings.ResolveString(474061127);
        rowY = killFeedArea.Top + (teamHeaderRows + 1) * 24 + 8;
        SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.NameHeader(), new Vector2(killFeedArea.Left + 100, rowY), Color.White, Color.Black);
        SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.LapHeader(), new Vector2(killFeedArea.Left + 300, rowY), Color.White, Color.Black);
        SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.CheckpointHeader(), new Vector2(killFeedArea.Left + 475, rowY), Color.White, Color.Black);
        SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.TimeHeader(), new Vector2(killFeedArea.Left + 660, rowY), Color.White, Color.Black);
        for (var row = 0; row < leftPlayers.Count; row++)
        {
            var player = leftPlayers[row];
            var name = GameContext.Session.Config.IsLocal ? player.Profile.Name : GameSession.FormatPlayerName(player.Profile.Name, true);
            rowY = killFeedArea.Top + (row + 2 + teamHeaderRows) * 24 + 8;
            SignalBarsRenderer.DrawSignalBars(sb, player.PlayerId, new Vector2(killFeedArea.Left + 80, rowY + 5f));
            if (player == GameContext.Session.GetLocalPlayer())
            {
                SpriteHelper.FillRect(sb, new Rectangle(killFeedArea.Left + 97, (int)rowY, killFeedArea.Width - 150, (int)(Font.MeasureString(ResourceStrings.ResolveString(474077870)).Y + 2f)), highlightColor);
            }
            SpriteHelper.DrawOutlinedString(sb, Font, string.Concat(row + 1, rankSeparator, name), new Vector2(killFeedArea.Left + 100, rowY), Color.White, Color.Black);
            // Spectators get a rank and a name only; their lap columns stay blank.
            if (player.Team == Team.XYZ_Spectator)
            {
                continue;
            }

            // LapTimes is read as one list per lap, each holding one time per checkpoint reached.
            // It is compared against LapLimit and against WorldManager.Checkpoints.Count.
            var lapCount = GameContext.Session.GetCurrentMatch().LapLimit;
            // A player counts as finished when more lap lists exist than LapLimit. For anyone but
            // the local player, exactly LapLimit lists whose last list has one entry per
            // checkpoint is also enough. Example: with LapLimit 3 and 5 checkpoints, a remote
            // player with three lists and 5 times in the third is finished. The local player is
            // finished only once a fourth list exists.
            if (player.LapTimes.Count > lapCount || (player != GameContext.Session.GetLocalPlayer() && player.LapTimes.Count == lapCount && player.LapTimes[player.LapTimes.Count - 1].Count == WorldManager.Checkpoints.Count))
            {
                // Finished rows show the label and the time at the last checkpoint of lap index
                // LapLimit - 1, which is finalLap[4] when there are 5 checkpoints.
                var finalLap = player.LapTimes[lapCount - 1];
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings2.FinishedLabel(), new Vector2(killFeedArea.Left + 300, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, finalLap[WorldManager.Checkpoints.Count - 1].ToString(lapTimeFormat), new Vector2(killFeedArea.Left + 660, rowY), Color.White, Color.Black);
                continue;
            }
            // When no lap has started, the lap, checkpoint and time columns get resolved
            // placeholder strings.
            if (player.LapTimes.Count <= 0)
            {
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings.ResolveString(474077878), new Vector2(killFeedArea.Left + 300, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings.ResolveString(474077870), new Vector2(killFeedArea.Left + 475, rowY), Color.White, Color.Black);
                SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings.ResolveString(474061140), new Vector2(killFeedArea.Left + 660, rowY), Color.White, Color.Black);
                continue;
            }
            List<float> currentLap;
            int lapNumber;
            // When the newest lap list is still empty and an earlier one exists, the previous lap
            // is shown. This way a just-completed lap keeps its checkpoint count and last time
            // instead of dropping to zero. Example: lap lists holding 5 and 0 entries display lap
            // 1, checkpoint 5 and the time at index 4 of the first list.
            if (player.LapTimes[player.LapTimes.Count - 1].Count > 0 || player.LapTimes.Count == 1)
            {
                currentLap = player.LapTimes[player.LapTimes.Count - 1];
                lapNumber = player.LapTimes.Count;
            }
            else
            {
                currentLap = player.LapTimes[player.LapTimes.Count - 2];
                lapNumber = player.LapTimes.Count - 1;
            }
            // lapNumber is 1-based, counting lap lists up to the one shown. The checkpoint column
            // shows how many times that lap holds.
            SpriteHelper.DrawOutlinedString(sb, Font, lapNumber.ToString(integerFormat), new Vector2(killFeedArea.Left + 300, rowY), Color.White, Color.Black);
            SpriteHelper.DrawOutlinedString(sb, Font, currentLap.Count.ToString(integerFormat), new Vector2(killFeedArea.Left + 475, rowY), Color.White, Color.Black);
            // An empty current lap reaches this point only when it is the sole lap list. In that
            // case the time column gets a placeholder rather than an index into the empty list.
            if (currentLap.Count > 0)
            {
                SpriteHelper.DrawOutlinedString(sb, Font, currentLap[currentLap.Count - 1].ToString(lapTimeFormat), new Vector2(killFeedArea.Left + 660, rowY), Color.White, Color.Black);
                continue;
            }
            SpriteHelper.DrawOutlinedString(sb, Font, ResourceStrings.ResolveString(474061140), new Vector2(killFeedArea.Left + 660, rowY), Color.White, Color.Black);
        }
    }
}
