/*
 * Runs a tabbed social screen with three lists: friends with their leaderboard stats, incoming
 * friend requests, and blocked players. All of them are backed by CommunityFeaturesClient and
 * GameStatsClient calls. The constructor raises three GameSession loading flags, and each Refresh
 * method lowers one of them. Update then reloads whichever list is on show while its flag is still
 * raised or binding 39 is held. Clicking a row opens a SurvivalLobbyScreen popup whose actions
 * call the service, refresh the list and clamp the selection. Column header clicks in Update
 * choose the static sortMode and sortMultiplier that every comparer reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SkinnedAnimation;
using Floe.Net;

internal sealed class FriendsMenu : ChatScreen
{
    /// <summary>
    /// Column a list can be ordered by. None leaves server order untouched until a header is
    /// clicked.
    /// </summary>
    internal enum SortMode
    {
        ByName,
        ByKills,
        ByDeaths,
        ByKillDeathRatio,
        ByStatus,
        None
    }

    /// <summary>
    /// The three lists share one layout, and PrimaryMenu points at whichever one is the current
    /// tab; Update, Draw3 and the tab handlers all compare PrimaryMenu against these fields to know
    /// which tab is showing.
    /// </summary>
    internal ItemList FriendsList;
    internal ItemList FriendRequestsList;
    internal ItemList BlockedList;

    /// <summary>
    /// Both input fields are only read by the add and block handlers, which return early when the
    /// field is null or its text is blank.
    /// </summary>
    private readonly TextInputField addFriendInput;
    private readonly TextInputField blockUserInput;

    /// <summary>
    /// Tab buttons, kept so the tab handlers can swap their captions: the active tab shows the
    /// select caption and the others their own names.
    /// </summary>
    private MenuItem friendsTab;
    private MenuItem blockedTab;
    private MenuItem requestsTab;

    /// <summary>
    /// Hit areas over the column titles. Update polls HandleClick and consumes the Toggled flag to
    /// change the sort.
    /// </summary>
    private ClickableRegion nameHeader;
    private ClickableRegion killsHeader;
    private ClickableRegion deathsHeader;
    private ClickableRegion ratioHeader;
    private ClickableRegion statusHeader;

    /// <summary>
    /// Static, so the chosen column and direction are shared by every instance and read by the
    /// static comparers; the constructor resets both so a new screen starts unsorted and ascending.
    /// </summary>
    private static SortMode sortMode = SortMode.None;
    /// <summary>
    /// Either 1 (ascending) or -1 (descending). Each comparer multiplies its final comparison by
    /// it, and clicking the same header twice flips the sign.
    /// </summary>
    private static int sortMultiplier = 1;

    internal FriendsMenu()
    {
        // Resets the shared sort state left by any earlier instance of this screen.
        sortMode = SortMode.None;
        sortMultiplier = 1;

        // Raising all three flags makes the first Update load whichever list is showing; each
        // Refresh method lowers its own flag so the load is not repeated every frame.
        GameSession.IsFriendsLoading = true;
        GameSession.IsFounderLoading = true;
        GameSession.IsClanLoading = true;

        // The three lists are built with identical settings and differ only in contents; the
        // scrollbar offsets set here are replaced in LoadContent.
        FriendsList = new ItemList(this)
        {
            VisibleCount = 13,
            ListPosition = new Vector2(45f, 60f),
            MouseWheelNavigation = false,
            ShowItemFrames = false,
            Scrollbar = new ScrollBar(ContentBounds.Height, Vector2.Zero),
            ScrollbarOffset = new Vector2(ContentBounds.Right - Menu.ListPosition.X - 25f, (float)ContentBounds.Y)
        };

        FriendRequestsList = new ItemList(this)
        {
            VisibleCount = 13,
            ListPosition = new Vector2(45f, 60f),
            MouseWheelNavigation = false,
            ShowItemFrames = false,
            Scrollbar = new ScrollBar(ContentBounds.Height, Vector2.Zero),
            ScrollbarOffset = new Vector2(ContentBounds.Right - Menu.ListPosition.X - 25f, (float)ContentBounds.Y)
        };

        BlockedList = new ItemList(this)
        {
            VisibleCount = 13,
            ListPosition = new Vector2(45f, 60f),
            MouseWheelNavigation = false,
            ShowItemFrames = false,
            Scrollbar = new ScrollBar(ContentBounds.Height, Vector2.Zero),
            ScrollbarOffset = new Vector2(ContentBounds.Right - Menu.ListPosition.X - 25f, (float)ContentBounds.Y)
        };

        // The friends tab is the one shown first, which matches the select caption given to
        // friendsTab below.
        Menu = PrimaryMenu = FriendsList;

        // Secondary menu order: close, the three tabs, clan, and a back entry; only the tab items
        // are kept in fields because their captions change.
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.CloseText(), null)).AddSelected(new EventHandler<ClickEventArgs>(OnBackToMenu));
        friendsTab = SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.FriendsText(), null));
        friendsTab.AddSelected(new EventHandler<ClickEventArgs>(OnFriendsTabClicked));
        requestsTab = SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.RequestsText(), null));
        requestsTab.AddSelected(new EventHandler<ClickEventArgs>(OnRequestsTabClicked));
        blockedTab = SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.BlockedText(), null));
        blockedTab.AddSelected(new EventHandler<ClickEventArgs>(OnBlockedTabClicked));
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.ClanText(), null)).AddSelected(new EventHandler<ClickEventArgs>(OnClanButtonClicked));
        SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), null)).AddSelected(new EventHandler<ClickEventArgs>(OnBackRequested));
        friendsTab.SetText(ResourceStrings2.SelectText());

        // Column titles are drawn at fixed x positions; the header hit regions below roughly cover
        // them, e.g. the kills title at 553 falls inside the region spanning 513 to 651.
        Labels.Add(new Label2 { Title = ResourceStrings2.NameHeaderText().ToUpper(), Position = 46 });
        Labels.Add(new Label2 { Title = ResourceStrings2.KillsHeaderText().ToUpper(), Position = 553 });
        Labels.Add(new Label2 { Title = ResourceStrings2.DeathsHeaderText().ToUpper(), Position = 739 });
        Labels.Add(new Label2 { Title = ResourceStrings2.RatioHeaderText().ToUpper(), Position = 866 });
        Labels.Add(new Label2 { Title = ResourceStrings2.StatusHeaderText().ToUpper(), Position = 1094 });

        // Regions share TitleBounds' vertical extent so a click anywhere on the title strip within
        // a column's width counts.
        nameHeader = new ClickableRegion(36, TitleBounds.Y, 199, TitleBounds.Height);
        killsHeader = new ClickableRegion(513, TitleBounds.Y, 138, TitleBounds.Height);
        deathsHeader = new ClickableRegion(680, TitleBounds.Y, 145, TitleBounds.Height);
        ratioHeader = new ClickableRegion(833, TitleBounds.Y, 86, TitleBounds.Height);
        statusHeader = new ClickableRegion(1065, TitleBounds.Y, 149, TitleBounds.Height);
    }

    internal override void LoadContent()
    {
        // Lists are emptied here and filled later by the Refresh methods that Update triggers.
        base.LoadContent();

        FriendsList.ResetItems();
        // Offset is relative to ListPosition, so with (45, 60) it becomes (1235, 47), placing the
        // scrollbar at absolute (1280, 107).
        FriendsList.ScrollbarOffset = new Vector2(1280f - FriendsList.ListPosition.X, 107f - FriendsList.ListPosition.Y);
        FriendsList.ScrollbarColor = Color.LightGreen;
        FriendsList.MouseWheelNavigation = false;

        FriendRequestsList.ResetItems();
        FriendRequestsList.ScrollbarOffset = new Vector2(1280f - FriendRequestsList.ListPosition.X, 107f - FriendRequestsList.ListPosition.Y);
        FriendRequestsList.ScrollbarColor = Color.LightGreen;
        FriendRequestsList.MouseWheelNavigation = false;

        BlockedList.ResetItems();
        BlockedList.ScrollbarOffset = new Vector2(1280f - BlockedList.ListPosition.X, 107f - BlockedList.ListPosition.Y);
        BlockedList.ScrollbarColor = Color.LightGreen;
        BlockedList.MouseWheelNavigation = false;
    }

    /// <summary>
    /// Fetches the local user's friends together with their leaderboard rankings
    /// </summary>
    internal void RefreshFriends()
    {
        // Lowers the flag that Update checks for the friends tab, so this reload is not repeated
        // each frame.
        GameSession.IsClanLoading = false;
        try
        {
            // The whole rebuild runs under FriendsLock, the same lock the row click handlers take
            // before reading friend status.
            lock (GameSession.FriendsLock)
            {
                using (CommunityFeaturesClient fClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                {
                    // A failure here skips to the outer catch, leaving the old rows in place and
                    // showing the load error.
                    GameSession.Friends = fClient.GetFriendList(GameState2.ClientId);
                }

                // Rows are rebuilt from scratch, so any earlier selection index is fixed up
                // afterwards by the sort call at the end.
                FriendsList.Items.Clear();

                if (GameSession.Friends != null)
                {
                    // Stays null if the stats request fails, so friends still appear, just without
                    // rank data.
                    GuncraftDataService.PlayerLeaderboardPage friendRankings = null;

                    try
                    {
                        using (GameStatsClient gsClient = new GameStatsClient(ResourceStrings.ResolveString(474085215), GameState2.GetClientDataPath()))
                        {
                            // Asks for one leaderboard page scoped to friends, sized to the friend
                            // count and starting at offset 0, so every friend can be matched in
                            // one request.
                            friendRankings = gsClient.GetPlayerLeaderboards(GameState2.ClientId,
                                GuncraftDataService.PlayerLeaderboardRank.Scope.Friends, GuncraftDataService.PlayerLeaderboardRank.GameType.Summary,
                                GameSession.Friends.Length, 0);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // Pairs each friend with a rank by a linear scan; with n friends this is up to
                    // n squared name comparisons.
                    foreach (GuncraftDataService.FriendInfo fInfo in GameSession.Friends)
                    {
                        //Search the leaderboard page and find the rankings data for the player who is the current 
                        //friend in the FriendList
                        GuncraftDataService.PlayerLeaderboardRank playerRankings = null;

                        if (friendRankings != null && friendRankings.rankings != null)
                        {
                            foreach (GuncraftDataService.PlayerLeaderboardRank playerRank in friendRankings.rankings)
                            {
                                // Names are compared upper-cased invariantly, so "Bob" and "BOB"
                                // match.
                                if (playerRank.user_name.ToUpperInvariant() == fInfo.friend_name.ToUpperInvariant())
                                {
                                    playerRankings = playerRank;
                                    break;
                                }
                            }
                        }

                        // Each row's click handler builds a popup of actions next to the clicked
                        // row.
                        FriendsList.AddItem(new FriendLeaderboardRow(fInfo, playerRankings, HighlightFont)).AddSelected(new EventHandler<ClickEventArgs>(delegate(object sender2, ClickEventArgs e2)
                        {
                            SurvivalLobbyScreen tmpItem = new SurvivalLobbyScreen();
                            GetScreenManager().AddScreen(tmpItem, e2.GetPlayerIndex());

                            // Status is read under FriendsLock, which RefreshFriends also holds
                            // while it replaces GameSession.Friends.
                            lock (GameSession.FriendsLock)
                            {
                                // Invite is offered only to accepted friends whose online status
                                // text equals the lobby or playing string.
                                if (fInfo.friend_status == GuncraftDataService.FriendInfo.FriendStatus.Accepted)
                                {
                                    if (fInfo.online_status == ResourceStrings2.OnlineStatusLobbyText()
                                        || fInfo.online_status == ResourceStrings2.OnlineStatusPlayingText())
                                    {
                                        MenuItem inviteItem = tmpItem.Menu.AddItem(new MenuItem(ResourceStrings2.InviteText(), HighlightFont));
                                        inviteItem.AddSelected(new EventHandler<ClickEventArgs>(delegate(object sender3, ClickEventArgs e3)
                                        {
                                            // The invite acts on the text of the selected row
                                            // rather than the captured fInfo, then reads the
                                            // command's reply queue.
                                            List<string> queue = ChatConsole.ExecuteCommand(ResourceStrings.ResolveString(474071159), FriendsList.Items[FriendsList.selectedIndex].GetText());

                                            // A null reply means the command failed; an empty
                                            // queue means it succeeded, and this screen is closed;
                                            // otherwise the first queued message is shown as
                                            // status.
                                            if (queue == null)
                                            {
                                                StatusText = string.Format(ResourceStrings2.InviteFailedText(), FriendsList.Items[FriendsList.selectedIndex].GetText());
                                                return;
                                            }
                                            if (queue.Count == 0)
                                            {
                                                PrimaryMenu = FriendsList;
                                                GetScreenManager().RemoveScreen(this);
                                                return;
                                            }
                                            StatusText = queue[0];
                                        }));
                                    }
                                }
                            }

                            // Remove Friend is always offered, whatever the friend's status.
                            tmpItem.Menu.AddItem(new MenuItem(ResourceStrings2.RemoveFriendText(), HighlightFont)).AddSelected(new EventHandler<ClickEventArgs>(delegate(object sender3, ClickEventArgs e3)
                            {
                                try
                                {
                                    using (CommunityFeaturesClient removeClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                                    {
                                        removeClient.RemoveFriend(GameState2.ClientId, FriendsList.Items[FriendsList.selectedIndex].GetText());
                                    }

                                    // The list is reloaded after removal, so the old selection
                                    // index may now point past the end.
                                    RefreshFriends();

                                    // Clamps to the new range; e.g. selected 4 of 5 rows, after
                                    // removal 4 rows remain, so min(4, 3) gives 3, and Math.Max
                                    // keeps 0 for an empty list.
                                    int newSelectedIndex = Math.Max(0, Math.Min(FriendsList.selectedIndex, FriendsList.Items.Count - 1));
                                    FriendsList.selectedIndex = newSelectedIndex;
                                }
                                catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> fe)
                                {
                                    // Service faults carry a typed error that is mapped to a
                                    // specific message; any other exception gets the generic
                                    // remove error.
                                    GuncraftDataService.DataServiceCustomException.Error error = fe.Detail.ErrorType;

                                    if (error == GuncraftDataService.DataServiceCustomException.Error.InvalidUsername)
                                    {
                                        StatusText = ResourceStrings2.InvalidPlayerText();
                                    }
                                    else if (error == GuncraftDataService.DataServiceCustomException.Error.PlayersNotFriends)
                                    {
                                        StatusText = ResourceStrings2.NotFriendsText();
                                    }
                                    else
                                    {
                                        StatusText = ResourceStrings2.RemoveFriendErrorText();
                                    }
                                }
                                catch (Exception)
                                {
                                    StatusText = ResourceStrings2.RemoveFriendErrorText();
                                }
                            }));

                            // Handlers are bound before the popup is positioned.
                            tmpItem.BindHandlers();
                            // Lines the popup up with the clicked row on screen: row Y minus
                            // scrolled-off rows times row height, e.g. Y 300, first visible 2,
                            // height 40 gives 220.
                            tmpItem.Menu.ListPosition.Y = FriendsList.Items[FriendsList.selectedIndex].Position.Y - FriendsList.GetFirstVisibleIndex() * FriendsList.Items[FriendsList.selectedIndex].GetHeight();
                            tmpItem.CenterEntries();
                        }));
                    }
                }
            }
        }
        catch (Exception)
        {
            StatusText = ResourceStrings2.FriendsLoadErrorText();
        }

        // Set even after a load error, so the friends tab stays active and the current sort is
        // reapplied.
        PrimaryMenu = FriendsList;
        SortMenuListByCurrentType();
    }

    /// <summary>
    /// Fetches the players that have sent friend requests to the local user
    /// </summary>
    internal void RefreshFriendRequests()
    {
        // Lowers the flag Update checks for the requests tab.
        GameSession.IsFounderLoading = false;
        try
        {
            using (CommunityFeaturesClient fClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
            {
                GameSession.FriendRequests = fClient.GetFriendRequests(GameState2.ClientId);
            }

            FriendRequestsList.Items.Clear();
            // An empty or null result shows a status message, on top of the empty-list text that
            // Draw3 draws.
            if (GameSession.FriendRequests != null && GameSession.FriendRequests.Length > 0)
            {
                foreach (GuncraftDataService.FriendRequest playerRequest in GameSession.FriendRequests)
                {
                    FriendRequestsList.AddItem(new MenuItem(playerRequest.user_name, HighlightFont)).AddSelected(new EventHandler<ClickEventArgs>(delegate(object sender2, ClickEventArgs e2)
                    {
                        SurvivalLobbyScreen tmpItem = new SurvivalLobbyScreen();
                        GetScreenManager().AddScreen(tmpItem, e2.GetPlayerIndex());

                        // Accept looks up the request by the selected row's name, while Decline
                        // uses the friendship_id captured for this row.
                        tmpItem.Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText007(), HighlightFont)).AddSelected(new EventHandler<ClickEventArgs>(OnAcceptRequestClicked));

                        tmpItem.Menu.AddItem(new MenuItem(ResourceStrings2.DeclineText(), HighlightFont)).AddSelected(new EventHandler<ClickEventArgs>(
                            delegate(object sender3, ClickEventArgs e3)
                            {
                                RespondToFriendRequest(playerRequest.friendship_id, false);
                            }));

                        // Decline All opens a confirmation dialog before any request is declined.
                        tmpItem.Menu.AddItem(new MenuItem(ResourceStrings2.DeclineAllText(), HighlightFont)).AddSelected(new EventHandler<ClickEventArgs>(OnDeclineAllClicked));

                        tmpItem.BindHandlers();
                        // Same row alignment as in the friends popup, computed from PrimaryMenu,
                        // which is the requests list while this tab is shown.
                        tmpItem.Menu.ListPosition.Y = PrimaryMenu.Items[PrimaryMenu.selectedIndex].Position.Y - PrimaryMenu.GetFirstVisibleIndex() * PrimaryMenu.Items[PrimaryMenu.selectedIndex].GetHeight();
                        tmpItem.CenterEntries();
                    }));
                }
            }
            else
            {
                StatusText = ResourceStrings2.NoFriendRequestsText();
            }
        }
        catch (Exception)
        {
            StatusText = ResourceStrings2.RequestsLoadErrorText();
        }

        // Non-friend tabs are only sorted when the name column is the active sort.
        PrimaryMenu = FriendRequestsList;
        SortMenuListByName();
    }

    /// <summary>
    /// Fetches the players that the local user has blocked
    /// </summary>
    internal void RefreshBlockedList()
    {
        // Lowers the flag Update checks for the blocked tab.
        GameSession.IsFriendsLoading = false;
        try
        {
            using (CommunityFeaturesClient fClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
            {
                // Blocked users arrive as plain name strings, so rows are plain MenuItems with no
                // stats.
                GameSession.BlockedUsers = fClient.GetBlockedList(GameState2.ClientId);
            }

            BlockedList.Items.Clear();
            if (GameSession.BlockedUsers != null)
            {
                foreach (string blockedPlayerName in GameSession.BlockedUsers)
                {
                    MenuItem blockedPlayer = BlockedList.AddItem(new MenuItem(blockedPlayerName, HighlightFont));
                    blockedPlayer.AddSelected(new EventHandler<ClickEventArgs>(delegate(object sender2, ClickEventArgs e2)
                    {
                        SurvivalLobbyScreen tmpItem = new SurvivalLobbyScreen();
                        GetScreenManager().AddScreen(tmpItem, e2.GetPlayerIndex());

                        // The popup's only action is Unblock, which acts on the selected row in
                        // BlockedList.
                        tmpItem.Menu.AddItem(new MenuItem(ResourceStrings2.UnblockText(), HighlightFont)).AddSelected(new EventHandler<ClickEventArgs>(OnUnblockClicked));

                        tmpItem.BindHandlers();
                        tmpItem.Menu.ListPosition.Y = PrimaryMenu.Items[PrimaryMenu.selectedIndex].Position.Y - PrimaryMenu.GetFirstVisibleIndex() * PrimaryMenu.Items[PrimaryMenu.selectedIndex].GetHeight();
                        tmpItem.CenterEntries();
                    }));
                }
            }
        }
        catch (Exception)
        {
            StatusText = ResourceStrings2.BlockedLoadErrorText();
        }

        // An empty result gets no status text; Draw3 shows the empty-blocked text instead.
        PrimaryMenu = BlockedList;
        SortMenuListByName();
    }

    /// <summary>
    /// Adds a friend by the name the user entered
    /// </summary>
    internal void OnAddFriendClicked(object sender, ClickEventArgs e)
    {
        // Nothing happens unless a non-blank name has been entered.
        if (addFriendInput == null || TextUtility.IsBlank(addFriendInput.Text)) { return; }

        try
        {
            using (CommunityFeaturesClient fClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
            {
                // On success the input is cleared and the friends list reloaded, so the new entry
                // appears immediately.
                fClient.AddFriend(GameState2.ClientId, addFriendInput.Text);
                addFriendInput.Text = string.Empty;
                RefreshFriends();
            }
        }
        catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> fe)
        {
            // The input is cleared on every failure too, and the typed fault is mapped to a
            // specific message.
            addFriendInput.Text = string.Empty;
            GuncraftDataService.DataServiceCustomException.Error error = fe.Detail.ErrorType;

            if (error == GuncraftDataService.DataServiceCustomException.Error.InvalidUsername)
            {
                StatusText = ResourceStrings2.InvalidPlayerText();
            }
            else if (error == GuncraftDataService.DataServiceCustomException.Error.CannotFriendSelf)
            {
                StatusText = ResourceStrings2.SelfFriendErrorText();
            }
            else if (error == GuncraftDataService.DataServiceCustomException.Error.PlayerHasBeenBlocked)
            {
                StatusText = ResourceStrings2.BlockedPlayerErrorText();
            }
            else if (error == GuncraftDataService.DataServiceCustomException.Error.AlreadyFriends)
            {
                StatusText = ResourceStrings2.ResourceText032();
            }
            else
            {
                StatusText = ResourceStrings2.AddFriendErrorText();
            }
        }
        catch (Exception)
        {
            addFriendInput.Text = string.Empty;
            StatusText = ResourceStrings2.AddFriendErrorText();
        }

        // Editing restarts after every outcome so another name can be typed right away.
        addFriendInput.BeginEdit();
    }

    internal void OnDeclineAllClicked(object sender, ClickEventArgs e)
    {
        // Uses the cached request array from the last refresh; the dialog only appears when there
        // is at least one pending request.
        if (GameSession.FriendRequests.Length > 0)
        {
            EventBridge confirmDialog = new EventBridge(ResourceStrings2.ResourceText044(), ResourceStrings2.ConfirmYesText(), ResourceStrings2.ConfirmNoText());
            confirmDialog.AddTriggered(new EventHandler<ClickEventArgs>(OnDeclineAllConfirmed));
            GetScreenManager().AddScreen(confirmDialog, GetControllingPlayer());
        }
    }

    internal void OnDeclineAllConfirmed(object sender, ClickEventArgs e)
    {
        try
        {
            using (CommunityFeaturesClient fClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
            {
                // Re-fetches requests before declining, so requests that arrived after the last
                // refresh are declined too.
                GameSession.FriendRequests = fClient.GetFriendRequests(GameState2.ClientId);
            }

            if (GameSession.FriendRequests != null)
            {
                foreach (GuncraftDataService.FriendRequest request in GameSession.FriendRequests)
                {
                    // Each RespondToFriendRequest call also reloads the requests list, so the list
                    // is fetched once per request plus once more below.
                    RespondToFriendRequest(request.friendship_id, false);
                }
            }

            RefreshFriendRequests();
        }
        catch (Exception)
        {
            StatusText = ResourceStrings2.DeclineErrorText();
        }
    }

    internal void OnAcceptRequestClicked(object sender, ClickEventArgs e)
    {
        // Finds the request whose user_name equals the selected row's text and accepts it by its
        // friendship_id.
        RespondToFriendRequest(GameSession.FriendRequests.First(r => r.user_name == FriendRequestsList.Items[FriendRequestsList.selectedIndex].GetText()).friendship_id, true);
    }

    /// <summary>
    /// Accepts or declines a friendship request.
    /// </summary>
    /// <param name="friendshipID">Unique ID used by the friend request service to identify the request that was sent.</param>
    /// <param name="accepted">True to accept the friend request and false to decline the request.</param>
    internal void RespondToFriendRequest(long friendshipID, bool accepted)
    {
        // A service failure only sets an error status whose wording depends on accepted; the list
        // is reloaded either way.
        try
        {
            using (CommunityFeaturesClient fClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
            {
                fClient.FriendRequestResponse(GameState2.ClientId, friendshipID, accepted);
            }
        }
        catch (Exception)
        {
            if (accepted)
            {
                StatusText = ResourceStrings2.AcceptErrorText();
            }
            else
            {
                StatusText = ResourceStrings2.DeclineErrorText();
            }
        }

        // Reloading makes the requests tab show the service's current state after every response.
        RefreshFriendRequests();
    }

    internal void OnListContextSet(object sender, ClickEventArgs e)
    {
        // Returns input focus to whichever list is the current tab.
        Menu = PrimaryMenu;
    }

    internal void OnBlockUserClicked(object sender, ClickEventArgs e)
    {
        // Nothing happens unless a non-blank name has been entered.
        if (blockUserInput == null || TextUtility.IsBlank(blockUserInput.Text)) { return; }

        try
        {
            using (CommunityFeaturesClient fClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
            {
                // On success the blocked list is reloaded, which also makes it the current tab.
                fClient.BlockUser(GameState2.ClientId, blockUserInput.Text);
            }
            RefreshBlockedList();
        }
        catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> fe)
        {
            // Only the invalid-name and self-block faults get their own message; every other
            // failure shows the generic block error.
            GuncraftDataService.DataServiceCustomException.Error error = fe.Detail.ErrorType;

            if (error == GuncraftDataService.DataServiceCustomException.Error.InvalidUsername)
            {
                StatusText = ResourceStrings2.InvalidPlayerText();
            }
            else if (error == GuncraftDataService.DataServiceCustomException.Error.CannotBlockSelf)
            {
                StatusText = ResourceStrings2.SelfBlockErrorText();
            }
            else
            {
                StatusText = ResourceStrings2.BlockErrorText();
            }
        }
        catch (Exception)
        {
            StatusText = ResourceStrings2.BlockErrorText();
        }
    }

    internal void OnUnblockClicked(object sender, ClickEventArgs e)
    {
        try
        {
            using (CommunityFeaturesClient fClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
            {
                // Unblocks the name on the selected row, then reloads the blocked list.
                fClient.UnblockUser(GameState2.ClientId, BlockedList.Items[BlockedList.selectedIndex].GetText());
            }
            RefreshBlockedList();
            // Pulls the selection back inside the shorter list, e.g. selected 2 of 3 rows becomes
            // min(2, 1) = 1.
            int newSelectedIndex = Math.Min(BlockedList.selectedIndex, BlockedList.Items.Count - 1);
            BlockedList.selectedIndex = newSelectedIndex;
        }
        catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> fe)
        {
            // Only an invalid-name fault has its own message; other failures show the generic
            // unblock error.
            GuncraftDataService.DataServiceCustomException.Error error = fe.Detail.ErrorType;

            if (error == GuncraftDataService.DataServiceCustomException.Error.InvalidUsername)
            {
                StatusText = ResourceStrings2.InvalidPlayerText();
            }
            else
            {
                StatusText = ResourceStrings2.UnblockErrorText();
            }
        }
        catch (Exception)
        {
            StatusText = ResourceStrings2.UnblockErrorText();
        }
    }

    internal void OnListContextReset(object sender, ClickEventArgs e)
    {
        // Like OnListContextSet, hands input focus back to the current tab's list.
        Menu = PrimaryMenu;
    }

    internal override void OnItemSelected(int entryIndex, PlayerIndex playerIndex)
    {
        // Clears any earlier error or info message when a new item is chosen.
        StatusText = string.Empty;
        base.OnItemSelected(entryIndex, playerIndex);
    }

    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        // Reloads only while the screen is drawn and not closing, and only the list for the
        // current tab.
        if (IsDrawing && !IsExiting())
        {
            if (PrimaryMenu == FriendsList)
            {
                // Each tab reloads while its pending flag is raised or while binding 39 is held,
                // which reloads every frame as long as it stays down.
                if (GameSession.IsClanLoading || InputBindings.IsBinding39Down())
                {
                    RefreshFriends();
                }
            }
            else if (PrimaryMenu == FriendRequestsList)
            {
                if (GameSession.IsFounderLoading || InputBindings.IsBinding39Down())
                {
                    RefreshFriendRequests();
                }
            }
            else if (PrimaryMenu == BlockedList)
            {
                if (GameSession.IsFriendsLoading || InputBindings.IsBinding39Down())
                {
                    RefreshBlockedList();
                }
            }
        }

        // The name header is polled on every tab; the stat headers only on the friends tab, where
        // rows carry stats.
        nameHeader.HandleClick();
        if (PrimaryMenu == FriendsList)
        {
            statusHeader.HandleClick();
            killsHeader.HandleClick();
            deathsHeader.HandleClick();
            ratioHeader.HandleClick();

            // Only one header is handled per frame in the order name, status, kills, deaths,
            // ratio, and only that header's Toggled flag is cleared.
            SortMode clickedMode = SortMode.None;
            if (nameHeader.Toggled)
            {
                nameHeader.Toggled = false;
                clickedMode = SortMode.ByName;
            }
            else if (statusHeader.Toggled)
            {
                statusHeader.Toggled = false;
                clickedMode = SortMode.ByStatus;
            }
            else if (killsHeader.Toggled)
            {
                killsHeader.Toggled = false;
                clickedMode = SortMode.ByKills;
            }
            else if (deathsHeader.Toggled)
            {
                deathsHeader.Toggled = false;
                clickedMode = SortMode.ByDeaths;
            }
            else if (ratioHeader.Toggled)
            {
                ratioHeader.Toggled = false;
                clickedMode = SortMode.ByKillDeathRatio;
            }

            if (clickedMode != SortMode.None)
            {
                // Clicking the active column flips the direction; clicking a new column switches
                // to it but keeps the current multiplier, so the direction carries over.
                if (clickedMode == sortMode)
                {
                    sortMultiplier *= -1;
                }
                else
                {
                    sortMode = clickedMode;
                }
                SortMenuListByCurrentType();
            }
        }
        else if (nameHeader.Toggled)
        {
            // On the requests and blocked tabs only name sorting exists, and switching to it
            // resets the direction to ascending.
            nameHeader.Toggled = false;
            if (sortMode == SortMode.ByName)
            {
                sortMultiplier *= -1;
            }
            else
            {
                sortMode = SortMode.ByName;
                sortMultiplier = 1;
            }
            SortMenuListByName();
        }
    }

    internal override void Draw3(GameTime gameTime)
    {
        base.Draw3(gameTime);

        GetScreenManager().GetSpriteBatch().Begin();
        // An empty list gets a tab-specific yellow message at a fixed spot instead of rows.
        if (PrimaryMenu.Items.Count == 0)
        {
            if (PrimaryMenu == FriendsList)
            {
                GetScreenManager().GetSpriteBatch().DrawString(HighlightFont, ResourceStrings2.EmptyFriendsText(), new Vector2(130f, 120f), Color.Yellow);
            }
            else if (PrimaryMenu == FriendRequestsList)
            {
                GetScreenManager().GetSpriteBatch().DrawString(HighlightFont, ResourceStrings2.EmptyRequestsText(), new Vector2(130f, 120f), Color.Yellow);
            }
            else
            {
                GetScreenManager().GetSpriteBatch().DrawString(HighlightFont, ResourceStrings2.EmptyBlockedText(), new Vector2(130f, 120f), Color.Yellow);
            }
        }
        GetScreenManager().GetSpriteBatch().End();
    }

    internal override void ApplyItemFonts()
    {
        // All three lists are updated, not just the visible one, so switching tabs shows the same
        // font choice.
        foreach (MenuItem item in FriendsList.Items)
        {
            item.Font = UseAltFont ? HighlightFont : Font;
        }
        foreach (MenuItem item in FriendRequestsList.Items)
        {
            item.Font = UseAltFont ? HighlightFont : Font;
        }
        foreach (MenuItem item in BlockedList.Items)
        {
            item.Font = UseAltFont ? HighlightFont : Font;
        }
        base.ApplyItemFonts();
    }

    internal void OnBackToMenu(object sender, ClickEventArgs e)
    {
        GetScreenManager().RemoveScreen(this);
    }

    internal void OnFriendsTabClicked(object sender, ClickEventArgs e)
    {
        // Clicking the active tab with rows present acts as a click on the selected row and opens
        // its popup.
        if (PrimaryMenu == FriendsList && PrimaryMenu.Items.Count > 0)
        {
            PrimaryMenu.Items[PrimaryMenu.selectedIndex].Select(PlayerIndex.One);
            return;
        }

        // Switching from another tab reloads friends and moves the select caption to this tab;
        // clicking the active tab when it is empty does nothing.
        if (PrimaryMenu != FriendsList)
        {
            RefreshFriends();
            blockedTab.SetText(ResourceStrings2.BlockedText());
            friendsTab.SetText(ResourceStrings2.SelectText());
            requestsTab.SetText(ResourceStrings2.RequestsText());
        }
    }

    internal void OnRequestsTabClicked(object sender, ClickEventArgs e)
    {
        // Same behaviour as the friends tab, applied to the requests list.
        if (PrimaryMenu == FriendRequestsList && PrimaryMenu.Items.Count > 0)
        {
            PrimaryMenu.Items[PrimaryMenu.selectedIndex].Select(PlayerIndex.One);
            return;
        }

        if (PrimaryMenu != FriendRequestsList)
        {
            RefreshFriendRequests();
            blockedTab.SetText(ResourceStrings2.BlockedText());
            friendsTab.SetText(ResourceStrings2.FriendsText());
            requestsTab.SetText(ResourceStrings2.SelectText());
        }
    }

    internal void OnBlockedTabClicked(object sender, ClickEventArgs e)
    {
        // Same behaviour as the friends tab, applied to the blocked list.
        if (PrimaryMenu == BlockedList && PrimaryMenu.Items.Count > 0)
        {
            PrimaryMenu.Items[PrimaryMenu.selectedIndex].Select(PlayerIndex.One);
            return;
        }

        if (PrimaryMenu != BlockedList)
        {
            RefreshBlockedList();
            blockedTab.SetText(ResourceStrings2.SelectText());
            friendsTab.SetText(ResourceStrings2.FriendsText());
            requestsTab.SetText(ResourceStrings2.RequestsText());
        }
    }

    internal void OnClanButtonClicked(object sender, ClickEventArgs e)
    {
        try
        {
            using (CommunityFeaturesClient fClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
            {
                ChatScreen clanScreen;
                // The service decides which screen to open: ClanScreen for clan members, otherwise
                // ClanListScreen.
                if (fClient.PlayerInClan(GameState2.ClientId))
                {
                    clanScreen = new ClanScreen();
                }
                else
                {
                    clanScreen = new ClanListScreen();
                }

                GetScreenManager().AddScreen(clanScreen, GetControllingPlayer());
                // The chat state is handed to the new screen, and GameSession keeps the channel
                // before this screen is removed.
                clanScreen.Chat = Chat;
                clanScreen.Users = Users;
                clanScreen.Target = Target;
                GameSession.GameChat = Chat.Channel;
            }
            // This screen closes only after the clan screen opened; on failure it stays with an
            // error status.
            GetScreenManager().RemoveScreen(this);
        }
        catch (Exception)
        {
            StatusText = ResourceStrings2.ClanLoadErrorText();
        }
    }

    private void SortMenuListByCurrentType()
    {
        // Does nothing until a header has been clicked at least once.
        if (sortMode == SortMode.None)
        {
            return;
        }

        // An out-of-range selection, such as on an empty list, resets to the top with the window
        // from 0 to min(VisibleCount, count).
        if (PrimaryMenu.selectedIndex >= PrimaryMenu.Items.Count)
        {
            PrimaryMenu.selectedIndex = 0;
            PrimaryMenu.SetFirstVisibleIndex(0);
            PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count));
            return;
        }

        // The selected item is remembered by reference so the selection follows it through the
        // reorder.
        MenuItem selectedItem = PrimaryMenu.Items[PrimaryMenu.selectedIndex];

        switch (sortMode)
        {
            case SortMode.ByName:
                PrimaryMenu.Items.Sort(new Comparison<MenuItem>(CompareByName));
                break;
            case SortMode.ByStatus:
                PrimaryMenu.Items.Sort(new Comparison<MenuItem>(CompareByStatus));
                break;
            case SortMode.ByKills:
                PrimaryMenu.Items.Sort(new Comparison<MenuItem>(CompareByKills));
                break;
            case SortMode.ByDeaths:
                PrimaryMenu.Items.Sort(new Comparison<MenuItem>(CompareByDeaths));
                break;
            case SortMode.ByKillDeathRatio:
                PrimaryMenu.Items.Sort(new Comparison<MenuItem>(CompareByKillDeathRatio));
                break;
        }

        // Finds the remembered item's new index and, if it fell outside the visible window,
        // centres the window on it.
        for (int i = 0; i < PrimaryMenu.Items.Count; ++i)
        {
            if (PrimaryMenu.Items[i] == selectedItem)
            {
                if (i < PrimaryMenu.GetFirstVisibleIndex() || i >= PrimaryMenu.GetLastVisibleIndex())
                {
                    // E.g. 30 items, 13 visible, item at 25: max(0, 25 - 6) = 19, capped at 30 -
                    // 13 = 17, so rows 17 to 30 show.
                    PrimaryMenu.SetFirstVisibleIndex(Math.Min(PrimaryMenu.Items.Count - PrimaryMenu.VisibleCount, Math.Max(0, i - (PrimaryMenu.VisibleCount / 2))));
                    PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.Items.Count, PrimaryMenu.GetFirstVisibleIndex() + PrimaryMenu.VisibleCount));
                }
                PrimaryMenu.selectedIndex = i;
                return;
            }
        }

        // Reached only if the remembered item is no longer in the list, so the view resets to the
        // top.
        PrimaryMenu.selectedIndex = 0;
        PrimaryMenu.SetFirstVisibleIndex(0);
        PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count));
    }

    private void SortMenuListByName()
    {
        // Requests and blocked lists only support name ordering, so this only runs when ByName is
        // the active mode.
        if (sortMode != SortMode.ByName)
        {
            return;
        }

        if (PrimaryMenu.selectedIndex >= PrimaryMenu.Items.Count)
        {
            PrimaryMenu.selectedIndex = 0;
            PrimaryMenu.SetFirstVisibleIndex(0);
            PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count));
            return;
        }

        // Same selection-preserving sort as SortMenuListByCurrentType, but by plain row text.
        MenuItem selectedItem = PrimaryMenu.Items[PrimaryMenu.selectedIndex];
        PrimaryMenu.Items.Sort(new Comparison<MenuItem>(CompareByText));

        for (int i = 0; i < PrimaryMenu.Items.Count; ++i)
        {
            if (PrimaryMenu.Items[i] == selectedItem)
            {
                if (i < PrimaryMenu.GetFirstVisibleIndex() || i >= PrimaryMenu.GetLastVisibleIndex())
                {
                    // Same centring as in SortMenuListByCurrentType: the window start is kept
                    // between 0 and count minus VisibleCount.
                    PrimaryMenu.SetFirstVisibleIndex(Math.Min(PrimaryMenu.Items.Count - PrimaryMenu.VisibleCount, Math.Max(0, i - (PrimaryMenu.VisibleCount / 2))));
                    PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.Items.Count, PrimaryMenu.GetFirstVisibleIndex() + PrimaryMenu.VisibleCount));
                }
                PrimaryMenu.selectedIndex = i;
                return;
            }
        }

        // Reached only when the remembered item is gone, resetting the view to the top.
        PrimaryMenu.selectedIndex = 0;
        PrimaryMenu.SetFirstVisibleIndex(0);
        PrimaryMenu.SetLastVisibleIndex(Math.Min(PrimaryMenu.VisibleCount, PrimaryMenu.Items.Count));
    }

    /// <summary>
    /// Friend rows sort before any other item in both directions; two non-friend items compare by
    /// text ascending, with no sortMultiplier applied.
    /// </summary>
    private static int CompareByName(MenuItem item1, MenuItem item2)
    {
        if (!(item1 is FriendLeaderboardRow) && !(item2 is FriendLeaderboardRow))
        {
            return item1.GetText().CompareTo(item2.GetText());
        }
        if (!(item1 is FriendLeaderboardRow))
        {
            return 1;
        }
        if (!(item2 is FriendLeaderboardRow))
        {
            return -1;
        }
        // Uses the default string CompareTo, which is culture-sensitive and differs from the
        // invariant upper-case match in RefreshFriends.
        return sortMultiplier * ((FriendLeaderboardRow)item1).Friend.friend_name.CompareTo(((FriendLeaderboardRow)item2).Friend.friend_name);
    }

    private static int CompareByStatus(MenuItem item1, MenuItem item2)
    {
        if (!(item1 is FriendLeaderboardRow) && !(item2 is FriendLeaderboardRow))
        {
            return item1.GetText().CompareTo(item2.GetText());
        }
        if (!(item1 is FriendLeaderboardRow))
        {
            return 1;
        }
        if (!(item2 is FriendLeaderboardRow))
        {
            return -1;
        }
        // Orders by the online status text alphabetically, not by any ranking of statuses.
        return sortMultiplier * ((FriendLeaderboardRow)item1).Friend.online_status.CompareTo(((FriendLeaderboardRow)item2).Friend.online_status);
    }

    private static int CompareByKills(MenuItem item1, MenuItem item2)
    {
        if (!(item1 is FriendLeaderboardRow) && !(item2 is FriendLeaderboardRow))
        {
            return item1.GetText().CompareTo(item2.GetText());
        }
        if (!(item1 is FriendLeaderboardRow))
        {
            return 1;
        }
        if (!(item2 is FriendLeaderboardRow))
        {
            return -1;
        }
        // Friends without rank data sort after ranked ones in both directions, and among
        // themselves by row text ascending.
        if (((FriendLeaderboardRow)item1).Rank == null && ((FriendLeaderboardRow)item2).Rank == null)
        {
            return item1.GetText().CompareTo(item2.GetText());
        }
        else if (((FriendLeaderboardRow)item1).Rank == null)
        {
            return 1;
        }
        else if (((FriendLeaderboardRow)item2).Rank == null)
        {
            return -1;
        }
        // E.g. kills 10 versus 25 gives -1, so with sortMultiplier -1 the 25-kill friend comes
        // first.
        return sortMultiplier * ((FriendLeaderboardRow)item1).Rank.player_stats.kills.CompareTo(((FriendLeaderboardRow)item2).Rank.player_stats.kills);
    }

    private static int CompareByDeaths(MenuItem item1, MenuItem item2)
    {
        if (!(item1 is FriendLeaderboardRow) && !(item2 is FriendLeaderboardRow))
        {
            return item1.GetText().CompareTo(item2.GetText());
        }
        if (!(item1 is FriendLeaderboardRow))
        {
            return 1;
        }
        if (!(item2 is FriendLeaderboardRow))
        {
            return -1;
        }
        // Friends without rank data go after ranked ones whatever the direction.
        if (((FriendLeaderboardRow)item1).Rank == null && ((FriendLeaderboardRow)item2).Rank == null)
        {
            return item1.GetText().CompareTo(item2.GetText());
        }
        else if (((FriendLeaderboardRow)item1).Rank == null)
        {
            return 1;
        }
        else if (((FriendLeaderboardRow)item2).Rank == null)
        {
            return -1;
        }
        return sortMultiplier * ((FriendLeaderboardRow)item1).Rank.player_stats.deaths.CompareTo(((FriendLeaderboardRow)item2).Rank.player_stats.deaths);
    }

    /// <summary>
    /// Same null-rank handling as the kill and death comparers, then compares the row's
    /// KillDeathRatio value.
    /// </summary>
    private static int CompareByKillDeathRatio(MenuItem item1, MenuItem item2)
    {
        if (!(item1 is FriendLeaderboardRow) && !(item2 is FriendLeaderboardRow))
        {
            return item1.GetText().CompareTo(item2.GetText());
        }
        if (!(item1 is FriendLeaderboardRow))
        {
            return 1;
        }
        if (!(item2 is FriendLeaderboardRow))
        {
            return -1;
        }
        if (((FriendLeaderboardRow)item1).Rank == null && ((FriendLeaderboardRow)item2).Rank == null)
        {
            return item1.GetText().CompareTo(item2.GetText());
        }
        else if (((FriendLeaderboardRow)item1).Rank == null)
        {
            return 1;
        }
        else if (((FriendLeaderboardRow)item2).Rank == null)
        {
            return -1;
        }
        return sortMultiplier * ((FriendLeaderboardRow)item1).KillDeathRatio.CompareTo(((FriendLeaderboardRow)item2).KillDeathRatio);
    }

    /// <summary>
    /// Used for the requests and blocked lists, whose rows are plain MenuItems; sortMultiplier -1
    /// gives Z to A.
    /// </summary>
    private static int CompareByText(MenuItem item1, MenuItem item2)
    {
        return sortMultiplier * item1.GetText().CompareTo(item2.GetText());
    }
}
