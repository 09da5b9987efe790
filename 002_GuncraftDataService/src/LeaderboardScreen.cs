/*
 * Shows paged leaderboards for one game type and one scope at a time. Fetched pages are cached in
 * m_leaderboards, keyed first by the static LeaderboardRowView.key and then by m_type, and their
 * ranks are added as rows of PrimaryMenu. FetchLeaderboard asks GameStatsClient for ten ranks per
 * call and stops once the last cached page reports no next page, or after any error sets
 * m_bFetchLock. The game-type and scope handlers change a key, call RebuildRows, reset the
 * selection and visible window, and the game-type handlers also swap Labels to that type's column
 * headers. Update pulls more pages as the selection nears the end, and Draw3 draws a loading
 * message and a centred title.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

internal sealed class LeaderboardScreen : ChatScreen
{
    /// <summary>
    /// Page cache per game type and scope; each list holds pages in the order they were fetched,
    /// and the list's count is passed as the last argument of the next request.
    /// </summary>
    private Dictionary<GuncraftDataService.PlayerLeaderboardRank.GameType, Dictionary<GuncraftDataService.PlayerLeaderboardRank.Scope, List<GuncraftDataService.PlayerLeaderboardPage>>> m_leaderboards = new Dictionary<GuncraftDataService.PlayerLeaderboardRank.GameType, Dictionary<GuncraftDataService.PlayerLeaderboardRank.Scope, List<GuncraftDataService.PlayerLeaderboardPage>>>();
    /// <summary>
    /// Set after a failed request; no code in this class clears it, so every later FetchLeaderboard
    /// call on this screen instance returns early.
    /// </summary>
    private bool m_bFetchLock = false;
    private GuncraftDataService.PlayerLeaderboardRank.Scope m_type;
    /// <summary>
    /// Column headers per game type, built once in the constructor and handed to Labels when the
    /// game type changes.
    /// </summary>
    private Dictionary<GuncraftDataService.PlayerLeaderboardRank.GameType, List<Label2>> m_archivedColumns = new Dictionary<GuncraftDataService.PlayerLeaderboardRank.GameType, List<Label2>>();

    internal LeaderboardScreen()
    {
        #region Setup Screen Properties
        // The key is static, so this resets the shared game type to Summary each time the screen
        // is built, matching the Summary headers assigned at the end.
        LeaderboardRowView.key = GuncraftDataService.PlayerLeaderboardRank.GameType.Summary;
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.LeaderboardMenuBack(), null)).AddSelected(new EventHandler<ClickEventArgs>(OnBackPressed));
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.LeaderboardMenuPreviousGameType(), null)).AddSelected(new EventHandler<ClickEventArgs>(OnPreviousGameType));
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.LeaderboardMenuNextGameType(), null)).AddSelected(new EventHandler<ClickEventArgs>(OnNextGameType));
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.LeaderboardMenuPageDown(), null)).AddSelected(new EventHandler<ClickEventArgs>((sender, e) =>
        {
            // If moving a full page down would pass the last row, the next page is fetched first;
            // FetchLeaderboard appends its rows at once, so the clamp below can reach them.
            // Example: selected 15, VisibleCount 10, 20 items gives 25 > 20, so fetch; with 30
            // items the selection becomes min(25, 29) = 25.
            if (PrimaryMenu.selectedIndex + PrimaryMenu.VisibleCount > PrimaryMenu.Items.Count)
            {
                FetchLeaderboard();
            }

            PrimaryMenu.selectedIndex = Math.Min(PrimaryMenu.selectedIndex + PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count - 1);
            // The first visible row moves down one page but never past the last full page, and is
            // floored at zero when there are fewer rows than a page. Example: first 10,
            // VisibleCount 10, 30 items gives min(20, 20) = 20.
            PrimaryMenu.SetFirstVisibleIndex(Math.Max(0, Math.Min(PrimaryMenu.GetFirstVisibleIndex() + PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count - PrimaryMenu.VisibleCount)));
            // The window end is one page after the new first row, capped at the item count.
            PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.GetFirstVisibleIndex() + PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count));
        }));
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.LeaderboardMenuPageUp(), null)).AddSelected(new EventHandler<ClickEventArgs>(OnScrollUp));
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.LeaderboardMenuChangeScope(), null)).AddSelected(new EventHandler<ClickEventArgs>((sender, e) =>
        {
            // Scopes cycle in numeric enum order, and any value above Clan wraps to Top.
            m_type++;
            if (m_type > GuncraftDataService.PlayerLeaderboardRank.Scope.Clan)
            {
                m_type = GuncraftDataService.PlayerLeaderboardRank.Scope.Top;
            }
            // RebuildRows clears and refills the items, so the selection and window are reset
            // after it, not before.
            RebuildRows();
            PrimaryMenu.selectedIndex = 0;
            PrimaryMenu.SetFirstVisibleIndex(0);
            PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count));
        }));
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), null)).AddSelected(new EventHandler<ClickEventArgs>(OnBackRequested));

        // Setup the archived columns
        for (int idx = (int)GuncraftDataService.PlayerLeaderboardRank.GameType.Summary; idx < 9; idx++)
        {
            m_archivedColumns.Add((GuncraftDataService.PlayerLeaderboardRank.GameType)idx, new List<Label2>());
        }
        List<Label2> columns = m_archivedColumns[GuncraftDataService.PlayerLeaderboardRank.GameType.Summary];
        // Within each list the Position values rise from left to right, and the gamer and level
        // columns sit at 56 and 176 for every game type.
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnGamer().ToUpper(), Position = 56 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLevel().ToUpper(), Position = 176 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnRgPoints().ToUpper(), Position = 361 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnWins().ToUpper(), Position = 518 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLosses().ToUpper(), Position = 718 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnSummary6().ToUpper(), Position = 978 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnSummary7().ToUpper(), Position = 1158 });
        columns = m_archivedColumns[GuncraftDataService.PlayerLeaderboardRank.GameType.DeathMatch];
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnGamer().ToUpper(), Position = 56 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLevel().ToUpper(), Position = 176 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLocation().ToUpper(), Position = 621 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnKills().ToUpper(), Position = 827 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnHeadshots().ToUpper(), Position = 1140 });
        columns = m_archivedColumns[GuncraftDataService.PlayerLeaderboardRank.GameType.TeamDeathMatch];
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnGamer().ToUpper(), Position = 56 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLevel().ToUpper(), Position = 176 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLocation().ToUpper(), Position = 621 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnKills().ToUpper(), Position = 827 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnHeadshots().ToUpper(), Position = 1140 });
        columns = m_archivedColumns[GuncraftDataService.PlayerLeaderboardRank.GameType.CaptureTheFlag];
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnGamer().ToUpper(), Position = 56 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLevel().ToUpper(), Position = 176 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLocation().ToUpper(), Position = 541 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnKills().ToUpper(), Position = 764 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnHeadshots().ToUpper(), Position = 938 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnFlagCaptures().ToUpper(), Position = 1138 });
        columns = m_archivedColumns[GuncraftDataService.PlayerLeaderboardRank.GameType.LavaSurvival];
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnGamer().ToUpper(), Position = 56 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLevel().ToUpper(), Position = 176 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnTimeSurvived().ToUpper(), Position = 541 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnBlocksDestroyed().ToUpper(), Position = 749 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnKills().ToUpper(), Position = 988 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLavaSurvival6().ToUpper(), Position = 1138 });
        columns = m_archivedColumns[GuncraftDataService.PlayerLeaderboardRank.GameType.SiegeMode];
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnGamer().ToUpper(), Position = 56 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLevel().ToUpper(), Position = 176 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnWins().ToUpper(), Position = 551 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLosses().ToUpper(), Position = 833 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnSiegeMode5().ToUpper(), Position = 1040 });
        columns = m_archivedColumns[GuncraftDataService.PlayerLeaderboardRank.GameType.Spleef];
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnGamer().ToUpper(), Position = 56 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLevel().ToUpper(), Position = 176 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnTimeSurvived().ToUpper(), Position = 571 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnSpleef4().ToUpper(), Position = 808 });
        columns = m_archivedColumns[GuncraftDataService.PlayerLeaderboardRank.GameType.Onslaught];
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnGamer().ToUpper(), Position = 56 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnLevel().ToUpper(), Position = 176 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnTotalTowerDamage().ToUpper(), Position = 601 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnTowerCaptures().ToUpper(), Position = 769 });
        columns.Add(new Label2() { Title = ResourceStrings2.LeaderboardColumnOnslaught5().ToUpper(), Position = 908 });
        #endregion

        Labels = m_archivedColumns[GuncraftDataService.PlayerLeaderboardRank.GameType.Summary];
        ShowLeftLabel = false;
    }

    /// <summary>
    /// Fetches when nothing is cached for the current type and scope, the cache is empty, or the
    /// selection is within four rows of the end; then rebuilds all rows from the cache.
    /// </summary>
    internal void RebuildRows()
    {
        // Fetch the leaderboard
        if (!m_leaderboards.ContainsKey(LeaderboardRowView.key) ||
            !m_leaderboards[LeaderboardRowView.key].ContainsKey(m_type) ||
            m_leaderboards[LeaderboardRowView.key][m_type].Count == 0 ||
            Menu.selectedIndex >= Menu.Items.Count - 4)
        {
            // FetchLeaderboard creates both dictionary levels before any early return, so the
            // lookup in the loop below cannot miss even after a failed request.
            FetchLeaderboard();
        }

        // Rows that FetchLeaderboard just appended are cleared here and added again from the
        // cache, so each rank appears once.
        PrimaryMenu.Items.Clear();

        foreach (GuncraftDataService.PlayerLeaderboardPage page in m_leaderboards[LeaderboardRowView.key][m_type])
        {
            AddLeaderboardPageToLeaderboardItems(page);
        }
    }

    /// <summary>
    /// Adds one row per rank in page order, each drawn with HighlightFont.
    /// </summary>
    private void AddLeaderboardPageToLeaderboardItems(GuncraftDataService.PlayerLeaderboardPage page)
    {
        foreach (GuncraftDataService.PlayerLeaderboardRank rank in page.rankings)
        {
            PrimaryMenu.AddItem(new LeaderboardRowView(rank, HighlightFont));
        }
    }

    private void FetchLeaderboard()
    {
        // Creates the empty cache levels first, so callers can index the current type and scope
        // right after this method returns, even on failure.
        if (!m_leaderboards.ContainsKey(LeaderboardRowView.key))
        {
            m_leaderboards.Add(LeaderboardRowView.key, new Dictionary<GuncraftDataService.PlayerLeaderboardRank.Scope, List<GuncraftDataService.PlayerLeaderboardPage>>());
        }
        if (!m_leaderboards[LeaderboardRowView.key].ContainsKey(m_type))
        {
            m_leaderboards[LeaderboardRowView.key].Add(m_type, new List<GuncraftDataService.PlayerLeaderboardPage>());
        }

        // If no more data is available or being fetched, just return
        if (m_bFetchLock || m_leaderboards[LeaderboardRowView.key][m_type].Count > 0 && !m_leaderboards[LeaderboardRowView.key][m_type][m_leaderboards[LeaderboardRowView.key][m_type].Count - 1].next_page)
        {
            return;
        }

        try
        {
            // A new client is created for each request and disposed by the using block when it
            // ends.
            using (GameStatsClient client = new GameStatsClient(ResourceStrings.ResolveString(474085215), GameState2.GetClientDataPath()))
            {
                // Asks for ten ranks for the current client, scope and game type.
                GuncraftDataService.PlayerLeaderboardPage page = client.GetPlayerLeaderboards(GameState2.ClientId, m_type, LeaderboardRowView.key, 10, m_leaderboards[LeaderboardRowView.key][m_type].Count);
                // The page is cached before its rows are added, so a RebuildRows that follows
                // gives the same rows.
                m_leaderboards[LeaderboardRowView.key][m_type].Add(page);
                AddLeaderboardPageToLeaderboardItems(page);
            }
        }
        catch (Exception e)
        {
            // Any exception is logged and shown as a network error, and the lock stops Update from
            // retrying on every later frame.
            GameState2.Log.LogException(e);
            StatusText = ResourceStrings2.NetworkError();
            m_bFetchLock = true;
        }
    }

    internal void OnBackPressed(object sender, ClickEventArgs e)
    {
        GetScreenManager().RemoveScreen(this);
    }

    internal void OnPreviousGameType(object sender, ClickEventArgs e)
    {
        // Steps back one game type, skipping CaptureAndHold, and wraps from below Summary to
        // Onslaught.
        LeaderboardRowView.key--;
        if (LeaderboardRowView.key == GuncraftDataService.PlayerLeaderboardRank.GameType.CaptureAndHold)
        {
            LeaderboardRowView.key--;
        }
        if (LeaderboardRowView.key < GuncraftDataService.PlayerLeaderboardRank.GameType.Summary)
        {
            LeaderboardRowView.key = GuncraftDataService.PlayerLeaderboardRank.GameType.Onslaught;
        }
        RebuildRows();
        PrimaryMenu.selectedIndex = 0;
        PrimaryMenu.SetFirstVisibleIndex(0);
        PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count));
        // Headers are switched to the new game type's column list after the rows are rebuilt.
        Labels = m_archivedColumns[LeaderboardRowView.key];
    }

    internal void OnNextGameType(object sender, ClickEventArgs e)
    {
        // Steps forward one game type, skipping CaptureAndHold, Spleef and FreeBuild, and wraps
        // from Max back to Summary.
        LeaderboardRowView.key++;
        if (LeaderboardRowView.key == GuncraftDataService.PlayerLeaderboardRank.GameType.CaptureAndHold)
        {
            LeaderboardRowView.key++;
        }
        if (LeaderboardRowView.key == GuncraftDataService.PlayerLeaderboardRank.GameType.Spleef)
        {
            LeaderboardRowView.key++;
        }
        if (LeaderboardRowView.key == GuncraftDataService.PlayerLeaderboardRank.GameType.FreeBuild)
        {
            LeaderboardRowView.key++;
        }
        if (LeaderboardRowView.key == GuncraftDataService.PlayerLeaderboardRank.GameType.Max)
        {
            LeaderboardRowView.key = GuncraftDataService.PlayerLeaderboardRank.GameType.Summary;
        }
        RebuildRows();
        PrimaryMenu.selectedIndex = 0;
        PrimaryMenu.SetFirstVisibleIndex(0);
        PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count));
        Labels = m_archivedColumns[LeaderboardRowView.key];
    }

    internal void OnScrollDown(object sender, ClickEventArgs e)
    {
        // Same steps as the page-down menu action: fetch if a page down would pass the end, then
        // move the selection and the window by one page with clamping.
        if (PrimaryMenu.selectedIndex + PrimaryMenu.VisibleCount > PrimaryMenu.Items.Count)
        {
            FetchLeaderboard();
        }

        PrimaryMenu.selectedIndex = Math.Min(PrimaryMenu.selectedIndex + PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count - 1);
        PrimaryMenu.SetFirstVisibleIndex(Math.Max(0, Math.Min(PrimaryMenu.GetFirstVisibleIndex() + PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count - PrimaryMenu.VisibleCount)));
        PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.GetFirstVisibleIndex() + PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count));
    }

    internal void OnScrollUp(object sender, ClickEventArgs e)
    {
        // Moves the selection and the first visible row back one page, each floored at zero.
        // Example: selected 25, first 20, VisibleCount 10 gives 15 and 10, and the window end
        // becomes min(20, item count).
        PrimaryMenu.selectedIndex = Math.Max(PrimaryMenu.selectedIndex - PrimaryMenu.VisibleCount, 0);
        PrimaryMenu.SetFirstVisibleIndex(Math.Max(0, PrimaryMenu.GetFirstVisibleIndex() - PrimaryMenu.VisibleCount));
        PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.GetFirstVisibleIndex() + PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count));
    }

    internal void OnScopeChanged(object sender, ClickEventArgs e)
    {
        // Same cycle as the change-scope menu action: the next scope in enum order, wrapping past
        // Clan to Top, then a rebuild and a selection reset.
        m_type++;
        if (m_type > GuncraftDataService.PlayerLeaderboardRank.Scope.Clan)
        {
            m_type = GuncraftDataService.PlayerLeaderboardRank.Scope.Top;
        }
        RebuildRows();
        PrimaryMenu.selectedIndex = 0;
        PrimaryMenu.SetFirstVisibleIndex(0);
        PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count));
    }

    internal override void Update(GameTime gameTime, bool otherCovered, bool coveredByOtherFrame)
    {
        if (IsDrawing && !IsExiting())
        {
            // While the user is loading or binding 39 is held, rows are rebuilt from the cache on
            // every frame, and that rebuild can itself fetch.
            if (GameSession.IsUserLoading || InputBindings.IsBinding39Down())
            {
                RebuildRows();
            }
            else
            {
                // Should we fetch more data
                if (PrimaryMenu.selectedIndex >= PrimaryMenu.Items.Count - 4)
                {
                    FetchLeaderboard();
                }
            }
        }
        // The base update runs on every frame, whatever the state of the checks above.
        base.Update(gameTime, otherCovered, coveredByOtherFrame);
    }

    internal override void Draw3(GameTime gameTime)
    {
        base.Draw3(gameTime);
        GetScreenManager().GetSpriteBatch().Begin();
        // The loading message shows whenever there are no rows, including after a failed first
        // request.
        if (PrimaryMenu.Items.Count == 0)
        {
            GetScreenManager().GetSpriteBatch().DrawString(HighlightFont, ResourceStrings2.LoadingLeaderboards(), new Vector2(130, 120), Color.Yellow);
        }

        // Draw title with game type
        string title = CategoryLabels.ScopeNames[(int)m_type] + ResourceStrings.ResolveString(474071252) + CategoryLabels.GameTypeNames[LeaderboardRowView.key];
        // Centres the title across a 1280-wide area: a 400-wide title starts at x = (1280 - 400) /
        // 2 = 440, four units below the divider's top.
        GetScreenManager().GetSpriteBatch().DrawString(HighlightFont, title, new Vector2((1280f - HighlightFont.MeasureString(title).X) / 2, DividerBounds.Y + 4), Color.LightGreen);

        GetScreenManager().GetSpriteBatch().End();
    }
}
