using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

/// <summary>
/// A screen of the clan administration menu.
/// </summary>
internal sealed class ClanScreen : ChatScreen
{
    /// <summary>
    /// Possible columns the member list can be sorted by.
    /// </summary>
    private enum SortMode
    {
        Name,
        Skill,
        Status,
        Wins,
        Losses,
        KD,
        /// <summary>
        /// None means no column has been chosen, so OnStartFiltering returns without sorting;
        /// Update also uses it to mean that no header was clicked this frame.
        /// </summary>
        None
    }

    /// <summary>
    /// The current admin level of the current user in this clan.
    /// </summary>
    GuncraftDataService.ClanMember.ClanAdminLevel myAdminLevel;

    /// <summary>
    /// The info about the current clan.
    /// </summary>
    GuncraftDataService.ClanInfo myClanInfo;

    /// <summary>
    /// Set once the administration menu items have been added.
    /// </summary>
    bool hasReceived;

    /// <summary>
    /// Sort region for the name column.
    /// </summary>
    ClickableRegion filterNameButton;

    /// <summary>
    /// Sort region for the rank column.
    /// </summary>
    ClickableRegion filterSkillButton;

    /// <summary>
    /// Sort region for the kills column.
    /// </summary>
    ClickableRegion filterWinsButton;

    /// <summary>
    /// Sort region for the deaths column.
    /// </summary>
    ClickableRegion filterLossesButton;

    /// <summary>
    /// Sort region for the kill/death column.
    /// </summary>
    ClickableRegion filterKDButton;

    /// <summary>
    /// Sort region for the status column.
    /// </summary>
    ClickableRegion filterStatusButton;

    /// <summary>
    /// Clan tag edit menu item.
    /// </summary>
    TextInputField clantagItem;

    /// <summary>
    /// Menu item, when checked means that the clan is invite only.
    /// </summary>
    IconLabel privacyItemPrivate;

    /// <summary>
    /// Menu item, when checked means that the clan currently accepts applications.
    /// </summary>
    IconLabel privacyItemSendsInvitations;

    /// <summary>
    /// The list of clan members.
    /// </summary>
    private readonly ItemList memberList;

    /// <summary>
    /// The list of received applications.
    /// </summary>
    private readonly ItemList applicationList;

    /// <summary>
    /// Index of the leave/disband item in the secondary menu.
    /// </summary>
    private int leaveMenuIndex;

    /// <summary>
    /// Index of the privacy settings item in the secondary menu.
    /// </summary>
    private int privacyMenuIndex;

    /// <summary>
    /// The current sort column.
    /// </summary>
    private static SortMode filter = SortMode.None;

    /// <summary>
    /// The sort direction (1 or -1).
    /// </summary>
    private static int filterMap = 1;

    /// <summary>
    /// Constructor.
    /// </summary>
    internal ClanScreen()
    {
        // leaveMenuIndex is set again just below, once the leave item exists. privacyMenuIndex
        // stays -1 unless RefreshClan adds the privacy item for a president.
        this.leaveMenuIndex = -1;
        this.privacyMenuIndex = -1;
        // The sort state is static, so it is reset here. A new screen then starts unsorted, and
        // the first column clicked sorts in CompareTo order, because filterMap is 1.
        ClanScreen.filter = SortMode.None;
        ClanScreen.filterMap = 1;
        // Setting this flag makes Update call RefreshClan on the first frame in which the screen
        // is drawing and not exiting. RefreshClan clears the flag again.
        GameSession.IsUserLoading = true;

        // Close removes only this screen. It opens no other screen.
        this.SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.CloseText(), null))
            .AddSelected(new EventHandler<ClickEventArgs>((object sender, ClickEventArgs e) =>
            {
                this.GetScreenManager().RemoveScreen(this);
            }));
        this.SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.LeaveClanText(), null))
            .AddSelected(new EventHandler<ClickEventArgs>(this.LeaveClanAction));
        // The index is taken right after the item is added so that DisbandClanAction's slot and
        // PromoteNewPresident can later replace this item in place. It stays valid because
        // RefreshClan only inserts items at Count - 1, which is after this slot.
        this.leaveMenuIndex = this.SecondaryMenu.Items.Count - 1;
        this.SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.SelectText(), null))
            .AddSelected(new EventHandler<ClickEventArgs>(this.OnSelectionActivated));
        this.SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.FriendsText(), null))
            .AddSelected(new EventHandler<ClickEventArgs>(this.OpenMainMenu));
        // This is the last item added here. RefreshClan inserts its rank-gated items at Count - 1,
        // so they land just before this one and it stays last.
        this.SecondaryMenu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), null))
            .AddSelected(new EventHandler<ClickEventArgs>(this.OnBackRequested));

        // The member list shows 13 rows at a time, with no mouse-wheel scrolling and no item
        // frames. Its scrollbar is as tall as the content area.
        ItemList members = new ItemList(this);
        members.VisibleCount = 13;
        members.ListPosition = new Vector2(45f, 60f);
        members.MouseWheelNavigation = false;
        members.ShowItemFrames = false;
        members.Scrollbar = new ScrollBar(this.ContentBounds.Height, Vector2.Zero);
        // The scrollbar is placed 25 pixels in from the content area's right edge, measured
        // relative to the list position of whatever Menu is set when this line runs, which is
        // before Menu is reassigned below.
        members.ScrollbarOffset = new Vector2(this.ContentBounds.Right - this.Menu.ListPosition.X - 25f, (float)this.ContentBounds.Y);
        this.memberList = members;

        // The application list uses the same layout values as the member list, so switching
        // between the two in ToggleApplicationList does not move the rows or the scrollbar.
        ItemList applications = new ItemList(this);
        applications.VisibleCount = 13;
        applications.ListPosition = new Vector2(45f, 60f);
        applications.MouseWheelNavigation = false;
        applications.ShowItemFrames = false;
        applications.Scrollbar = new ScrollBar(this.ContentBounds.Height, Vector2.Zero);
        applications.ScrollbarOffset = new Vector2(this.ContentBounds.Right - this.Menu.ListPosition.X - 25f, (float)this.ContentBounds.Y);
        this.applicationList = applications;

        // The member list starts as the active list. ToggleApplicationList later switches
        // PrimaryMenu between the two lists.
        this.PrimaryMenu = this.Menu = this.memberList;

        // These are the column headers, each drawn at a fixed x position in pixels. The sort
        // regions below are laid out to cover these positions.
        this.Labels.Add(new Label2 { Title = ResourceStrings2.NameColumnText().ToUpper(), Position = 46 });
        this.Labels.Add(new Label2 { Title = ResourceStrings2.RankColumnText().ToUpper(), Position = 395 });
        this.Labels.Add(new Label2 { Title = ResourceStrings2.KillsColumnText().ToUpper(), Position = 553 });
        this.Labels.Add(new Label2 { Title = ResourceStrings2.DeathsColumnText().ToUpper(), Position = 739 });
        this.Labels.Add(new Label2 { Title = ResourceStrings2.KillDeathColumnText().ToUpper(), Position = 866 });
        this.Labels.Add(new Label2 { Title = ResourceStrings2.StatusColumnText().ToUpper(), Position = 1094 });

        // Each region is a rectangle in the title bar covering one column header; for example, the
        // name region spans x 36 to 235, around the NAME label at 46. Update polls all six regions
        // every frame and reads their Toggled flags.
        this.filterNameButton = new ClickableRegion(36, this.TitleBounds.Y, 199, this.TitleBounds.Height);
        this.filterWinsButton = new ClickableRegion(513, this.TitleBounds.Y, 138, this.TitleBounds.Height);
        this.filterLossesButton = new ClickableRegion(680, this.TitleBounds.Y, 145, this.TitleBounds.Height);
        this.filterKDButton = new ClickableRegion(833, this.TitleBounds.Y, 86, this.TitleBounds.Height);
        this.filterStatusButton = new ClickableRegion(1065, this.TitleBounds.Y, 149, this.TitleBounds.Height);
        this.filterSkillButton = new ClickableRegion(384, this.TitleBounds.Y, 109, this.TitleBounds.Height);
    }

    /// <summary>
    /// Loads the content of the screen.
    /// </summary>
    internal override void LoadContent()
    {
        // Base loading runs first. After it, the application list is reset, so it starts with no
        // items until RefreshApplications fills it.
        base.LoadContent();
        this.applicationList.ResetItems();
    }

    /// <summary>
    /// Rebuilds the member rows from the community service and the clan leaderboard. It also
    /// refreshes myClanInfo and myAdminLevel, adds the admin menu items the first time it runs, and
    /// finally re-sorts the active list.
    /// </summary>
    internal void RefreshClan()
    {
        // The flag is cleared before any network work. A failed load therefore does not make
        // Update retry on every following frame.
        GameSession.IsUserLoading = false;
        // The rows are cleared up front. If the user is not in a clan, or a call throws, the list
        // stays empty.
        this.memberList.Items.Clear();

        try
        {
            // A new client is created for this refresh and is disposed when the using block ends.
            using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
            {
                // If the service says the user has no clan, none of the member loading runs.
                // myAdminLevel then keeps its earlier value, which is the enum default on the
                // first call.
                if (pc1.PlayerInClan(GameState2.ClientId))
                {
                    try
                    {
                        // A failure here is swallowed and leaves myClanInfo null. Draw3 then skips
                        // the clan footer, and OpenPrivacySettings and ApplyPrivacySettings fetch
                        // the info again when needed.
                        this.myClanInfo = pc1.MyClanInfo(GameState2.ClientId);
                    }
                    catch (Exception)
                    {
                        this.myClanInfo = null;
                    }
                    // The tag is wrapped in two resolved strings and compared with the tag cached
                    // for the signed-in user. On a mismatch all cached player clan tags are reset,
                    // so other displays pick up the current tag.
                    if (this.myClanInfo != null && ResourceStrings.ResolveString(474077232) + myClanInfo.clan_tag + ResourceStrings.ResolveString(474079204) != GameSession.GetCachedClanTag(GameSession.Profile.UserName))
                    {
                        GameSession.ResetPlayerClanTags();
                    }

                    // This call has no catch of its own. If it fails, control goes to the outer
                    // catch, which logs the error and shows the load-error text.
                    GuncraftDataService.ClanMember[] clanMemberArray1 = pc1.ListClanMembers(GameState2.ClientId);
                    GuncraftDataService.PlayerLeaderboardPage playerLeaderboardPage1 = null;
                    try
                    {
                        // The clan-scoped summary leaderboard is requested with the member count
                        // as the first number and 0 as the second. Any failure is ignored and
                        // leaves the page null, so every row gets a null rank and the stat sorts
                        // place those rows last.
                        using (GameStatsClient gameStatsClient1 = new GameStatsClient(ResourceStrings.ResolveString(474085215), GameState2.GetClientDataPath()))
                            playerLeaderboardPage1 = gameStatsClient1.GetPlayerLeaderboards(GameState2.ClientId, GuncraftDataService.PlayerLeaderboardRank.Scope.Clan, GuncraftDataService.PlayerLeaderboardRank.GameType.Summary, clanMemberArray1.Length, 0);
                    }
                    catch (Exception)
                    {
                    }

                    // For each member, the rankings are scanned for a user name that matches
                    // ignoring case, and the scan stops at the first match. A member with no match
                    // gets a null rank.
                    foreach (GuncraftDataService.ClanMember clanMemberData in clanMemberArray1)
                    {
                        GuncraftDataService.PlayerLeaderboardRank playerLeaderboardRank = null;
                        if (playerLeaderboardPage1 != null)
                        {
                            foreach (GuncraftDataService.PlayerLeaderboardRank leaderboardRank in playerLeaderboardPage1.rankings)
                            {
                                if (leaderboardRank.user_name.ToUpperInvariant() == clanMemberData.user_name.ToUpperInvariant())
                                {
                                    playerLeaderboardRank = leaderboardRank;
                                    break;
                                }
                            }
                        }
                        // Selecting a member row opens ShowMemberMenu, which reads that row back
                        // from the list by the selected index.
                        this.memberList.AddItem(new ClanMemberRow(clanMemberData, playerLeaderboardRank, this.HighlightFont))
                            .AddSelected(new EventHandler<ClickEventArgs>(this.ShowMemberMenu));
                        // The user's own row is found by a name match that ignores case, and that
                        // row's admin level is what every rank check on this screen uses.
                        if (clanMemberData.user_name.ToUpperInvariant() == GameSession.Profile.UserName.ToUpperInvariant())
                        {
                            this.myAdminLevel = clanMemberData.admin_level;
                        }
                    }
                }
            }

            // hasReceived makes the rank-gated items be inserted once per screen, even though
            // RefreshClan runs after every action. Later rank changes do not rebuild these items;
            // PromoteNewPresident adjusts its own two slots by hand.
            if (!this.hasReceived)
            {
                this.hasReceived = true;
                // These checks compare ClanAdminLevel values with >=, so they rely on the enum
                // order running from the lowest rank to the highest.
                if (this.myAdminLevel >= GuncraftDataService.ClanMember.ClanAdminLevel.General)
                {
                    // The change-tag item goes just before the last item. Choosing it opens a
                    // popup with a tag field limited to 4 characters, and submitting that field
                    // calls ChangeClanTagAction, which reads clantagItem.
                    this.SecondaryMenu.InsertItem(this.SecondaryMenu.Items.Count - 1, new MenuItem(ResourceStrings2.ChangeClanTagText(), this.HighlightFont))
                        .AddSelected(new EventHandler<ClickEventArgs>((object sender, ClickEventArgs e) =>
                        {
                            SurvivalLobbyScreen popUp = new SurvivalLobbyScreen();
                            this.GetScreenManager().AddScreen(popUp, this.GetControllingPlayer());
                            this.clantagItem = (TextInputField)popUp.Menu.AddItem(new TextInputField(ResourceStrings2.ClanTagLabelText() + ResourceStrings.ResolveString(474071535), string.Empty, this.HighlightFont));
                            this.clantagItem.AddSelected(new EventHandler<ClickEventArgs>(this.ChangeClanTagAction));
                            this.clantagItem.HasMaxLength = true;
                            this.clantagItem.MaxLength = 4;
                            // Editing starts at once, so the field takes typing as soon as the
                            // popup opens. BindHandlers and CenterEntries run after all items are
                            // added, so the popup's input and layout cover the field.
                            this.clantagItem.BeginEdit();
                            this.clantagItem.CaretOffsetY = 4;
                            this.clantagItem.VerticalOffset = -10;
                            popUp.BindHandlers();
                            popUp.CenterEntries();
                        }));
                }
                // A president also gets privacy settings and an applications toggle, and the leave
                // item is replaced by disband.
                if (this.myAdminLevel >= GuncraftDataService.ClanMember.ClanAdminLevel.President)
                {
                    MenuItem privacyItem;
                    (privacyItem = this.SecondaryMenu.InsertItem(this.SecondaryMenu.Items.Count - 1, new MenuItem(ResourceStrings2.PrivacySettingsText(), this.HighlightFont)))
                        .AddSelected(new EventHandler<ClickEventArgs>(this.OpenPrivacySettings));
                    // For a president, the items start as Close 0, Leave 1, Select 2, Friends 3,
                    // Back 4. Change tag goes in at 4 and privacy at 5, so the saved index is 5.
                    // The applications item then goes in at 6, which pushes Back to 7 and leaves 5
                    // unchanged. The disband item replaces the entry at leaveMenuIndex and gets
                    // its own handler.
                    this.privacyMenuIndex = this.SecondaryMenu.Items.IndexOf(privacyItem);
                    (this.SecondaryMenu.Items[this.leaveMenuIndex] = new MenuItem(ResourceStrings2.DisbandClanText(), this.HighlightFont))
                        .AddSelected(new EventHandler<ClickEventArgs>(this.DisbandClanAction));
                    this.SecondaryMenu.InsertItem(this.SecondaryMenu.Items.Count - 1, new MenuItem(ResourceStrings2.ApplicationsText(), this.HighlightFont))
                        .AddSelected(new EventHandler<ClickEventArgs>(this.ToggleApplicationList));
                }
            }
        }
        catch (Exception ex)
        {
            // Any other failure in the refresh is logged and shown as the generic clan-load error.
            GameState2.Log.Error(ex);
            this.StatusText = ResourceStrings2.ErrorLoadingClanText();
        }
        // The current sort is re-applied even after a failure. OnStartFiltering also keeps or
        // resets the selection for the rebuilt list.
        this.OnStartFiltering();
    }

    /// <summary>
    /// Fills the application list with one row per pending application. Each row opens a popup to
    /// accept, decline, or decline all.
    /// </summary>
    internal void RefreshApplications()
    {
        // The list is cleared first, so a failed fetch leaves it empty, and Draw3 then shows the
        // no-applications text while this list is active.
        this.applicationList.Items.Clear();

        try
        {
            using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
            {
                GuncraftDataService.FullMessage[] applications = pc1.GetClanApplications(GameState2.ClientId);
                foreach (GuncraftDataService.FullMessage application in applications)
                {
                    // Each row holds the application message. The row's popup handlers read the
                    // row back through applicationList.selectedIndex when they run, not through
                    // the application variable captured here.
                    this.applicationList.AddItem(new ScoreEntryControl(application, this.HighlightFont))
                        .AddSelected(new EventHandler<ClickEventArgs>((object sender, ClickEventArgs e) =>
                        {
                            SurvivalLobbyScreen commandsPopUp = new SurvivalLobbyScreen();
                            this.GetScreenManager().AddScreen(commandsPopUp, this.GetControllingPlayer());

                            // Accept goes through AcceptApplication. That method refreshes both
                            // the application list and, through the loading flag, the member list.
                            commandsPopUp.Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText004(), this.HighlightFont))
                                .AddSelected(new EventHandler<ClickEventArgs>(this.AcceptApplication));

                            commandsPopUp.Menu.AddItem(new MenuItem(ResourceStrings2.DeclineApplicationText(), this.HighlightFont))
                                .AddSelected(new EventHandler<ClickEventArgs>((object sender1, ClickEventArgs e1) =>
                                {
                                    try
                                    {
                                        // Decline answers the selected application with false and
                                        // the Private level. The Private level is passed on every
                                        // response, whether it accepts or declines.
                                        using (CommunityFeaturesClient pc2 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                                            pc2.ClanApplicationResponse(GameState2.ClientId, ((ScoreEntryControl)this.applicationList.Items[this.applicationList.selectedIndex]).message.message_id, false, GuncraftDataService.ClanMember.ClanAdminLevel.Private);
                                    }
                                    catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
                                    {
                                        // A data service fault shows the server's detail message.
                                        // Any other error is logged and its message shown.
                                        this.StatusText = ex.Detail.Message;
                                    }
                                    catch (Exception ex)
                                    {
                                        GameState2.Log.Error(ex);
                                        this.StatusText = ex.Message;
                                    }
                                    // The list is reloaded whether the decline worked or not, so
                                    // it shows what the server still holds. The popup itself is
                                    // not closed here.
                                    this.RefreshApplications();
                                }));

                            commandsPopUp.Menu.AddItem(new MenuItem(ResourceStrings2.DeclineAllApplicationsText(), this.HighlightFont))
                                .AddSelected(new EventHandler<ClickEventArgs>((object sender1, ClickEventArgs e1) =>
                                {
                                    try
                                    {
                                        using (CommunityFeaturesClient pc2 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                                        {
                                            // Every application currently in the list is declined
                                            // with one call each. A failure stops the loop at that
                                            // item, and the reload below then shows whatever is
                                            // still pending.
                                            foreach (MenuItem item in this.applicationList.Items)
                                            {
                                                pc2.ClanApplicationResponse(GameState2.ClientId, ((ScoreEntryControl)item).message.message_id, false, GuncraftDataService.ClanMember.ClanAdminLevel.Private);
                                            }
                                        }
                                    }
                                    catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
                                    {
                                        this.StatusText = ex.Detail.Message;
                                    }
                                    catch (Exception ex)
                                    {
                                        GameState2.Log.Error(ex);
                                        this.StatusText = ex.Message;
                                    }
                                    this.RefreshApplications();
                                }));

                            // Handlers are bound and entries centered only after all three items
                            // are added, so the popup's input and layout cover every item.
                            commandsPopUp.BindHandlers();
                            commandsPopUp.CenterEntries();
                        }));
                }
            }
        }
        catch (Exception ex)
        {
            // A failure to fetch applications leaves the list empty and shows the shared clan-load
            // error text.
            GameState2.Log.Error(ex);
            this.StatusText = ResourceStrings2.ErrorLoadingClanText();
        }
    }

    /// <summary>
    /// Called when a member entry is selected.
    /// </summary>
    /// <param name="sender">event sender</param>
    /// <param name="e">event arguments</param>
    internal void ShowMemberMenu(object sender, ClickEventArgs e)
    {
        // Builds a popup with actions for the selected member. Which actions appear depends on the
        // member's online status and on how the user's rank compares with the member's rank.
        SurvivalLobbyScreen popup = new SurvivalLobbyScreen();
        this.GetScreenManager().AddScreen(popup, this.GetControllingPlayer());

        ClanMemberRow selectedEntry = (ClanMemberRow)this.Menu.Items[this.Menu.selectedIndex];

        // Request join is offered only while the member is in a game lobby or in a game, because
        // only then is join info worth showing.
        if (selectedEntry.Member.online_status == GuncraftDataService.ClanMember.OnlineStatus.InGameLobby
            || selectedEntry.Member.online_status == GuncraftDataService.ClanMember.OnlineStatus.InGame)
            popup.Menu.AddItem(new MenuItem(ResourceStrings2.RequestJoinText(), this.HighlightFont))
                .AddSelected(new EventHandler<ClickEventArgs>(this.ShowJoinInfo));

        // A president looking at a General gets "set new president" in place of promote, through
        // the else-if below. Any other user of Sergeant or above gets promote for members ranked
        // below them.
        if (this.myAdminLevel == GuncraftDataService.ClanMember.ClanAdminLevel.President
            && selectedEntry.Member.admin_level == GuncraftDataService.ClanMember.ClanAdminLevel.General)
            popup.Menu.AddItem(new MenuItem(ResourceStrings2.SetNewPresidentText(), this.HighlightFont))
                .AddSelected(new EventHandler<ClickEventArgs>(this.ConfirmPromoteNewPresident));

        else if (this.myAdminLevel >= GuncraftDataService.ClanMember.ClanAdminLevel.Sergeant
            && selectedEntry.Member.admin_level < this.myAdminLevel)
            popup.Menu.AddItem(new MenuItem(ResourceStrings2.PromoteMemberText(), this.HighlightFont))
                .AddSelected(new EventHandler<ClickEventArgs>(this.PromoteMember));

        // Demote needs at least Lieutenant, and kick needs at least Sergeant. Both need the member
        // to rank strictly below the user. For example, a Sergeant viewing a Private gets promote
        // and kick but not demote.
        if (this.myAdminLevel >= GuncraftDataService.ClanMember.ClanAdminLevel.Lieutenant
            && selectedEntry.Member.admin_level < this.myAdminLevel)
            popup.Menu.AddItem(new MenuItem(ResourceStrings2.DemoteMemberText(), this.HighlightFont))
                .AddSelected(new EventHandler<ClickEventArgs>(this.DemoteMember));

        if (this.myAdminLevel >= GuncraftDataService.ClanMember.ClanAdminLevel.Sergeant
            && selectedEntry.Member.admin_level < this.myAdminLevel)
            popup.Menu.AddItem(new MenuItem(ResourceStrings2.KickMemberText(), this.HighlightFont))
                .AddSelected(new EventHandler<ClickEventArgs>(this.KickMember));

        popup.BindHandlers();
        // The popup is moved to the selected row's on-screen height. The row's layout Y is reduced
        // by the rows scrolled past; for example, with 5 rows scrolled past and a row height of
        // 40, it moves up 200 pixels.
        popup.Menu.ListPosition.Y = this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex].Position.Y - this.PrimaryMenu.GetFirstVisibleIndex() * this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex].GetHeight();
        popup.CenterEntries();
    }

    /// <summary>
    /// Fills a list with join-status text for the selected member from the member's join_info and
    /// the row text. The outcome depends on what comes back.
    /// </summary>
    internal void ShowJoinInfo(object sender, ClickEventArgs e)
    {
        List<string> list = new List<string>();
        ChatConsole.AddJoinStatus(
            this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex].GetText(),
            ((ClanMemberRow)this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex]).Member.join_info,
            ref list);

        // The list is passed by ref, so AddJoinStatus can replace it. A null result means the
        // status is unknown, and the member's name is shown in the unknown-join format.
        if (list == null)
        {
            this.StatusText = string.Format(ResourceStrings2.JoinUnknownFormat(), this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex].GetText());
            return;
        }
        if (list.Count == 0)
        {
            // An empty list closes this clan screen without setting any status.
            this.GetScreenManager().RemoveScreen(this);
            return;
        }

        // Otherwise only the first message is shown; any further messages are not displayed.
        this.StatusText = list[0];
    }

    /// <summary>
    /// Asks for confirmation and only then leaves the clan. If the server accepts, this screen is
    /// replaced with a ClanListScreen that carries the same chat and target, and the chat channel
    /// is handed back to the game session.
    /// </summary>
    internal void LeaveClanAction(object sender, ClickEventArgs e)
    {
        EventBridge confirmationMessage = new EventBridge(
            ResourceStrings2.ResourceText043(),
            ResourceStrings2.ConfirmationQuestionText(),
            ResourceStrings2.ConfirmationYesText());

        confirmationMessage.AddTriggered(new EventHandler<ClickEventArgs>((object sender1, ClickEventArgs e1) =>
        {
            try
            {
                using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                    pc1.LeaveClan(GameState2.ClientId);

                ClanListScreen clanList = new ClanListScreen();
                clanList.Chat = this.Chat;
                clanList.Target = this.Target;
                this.GetScreenManager().AddScreen(clanList, this.GetControllingPlayer());
                this.GetScreenManager().RemoveScreen(this);
                // The clan list is added before this screen is removed and marked exiting. The
                // exiting flag also stops Update from starting another refresh.
                this.SetExiting(true);
                GameSession.GameChat = this.Chat.Channel;
            }
            catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
            {
                // A president cannot leave and gets a dedicated message. Every other failure,
                // fault or not, shows the generic leave error.
                if (ex.Detail.ErrorType == GuncraftDataService.DataServiceCustomException.Error.PlayerIsPresident)
                    this.StatusText = ResourceStrings2.PresidentCannotLeaveText();
                else
                    this.StatusText = ResourceStrings2.ErrorLeaveClanText();
            }
            catch (Exception)
            {
                this.StatusText = ResourceStrings2.ErrorLeaveClanText();
            }
        }));

        // Nothing is sent to the server until the user triggers the confirmation.
        this.GetScreenManager().AddScreen(confirmationMessage, this.GetControllingPlayer());
    }

    /// <summary>
    /// Disbanding needs the same confirmation and on success follows the same screen hand-off as
    /// leaving. Only the server call and the error texts differ.
    /// </summary>
    internal void DisbandClanAction(object sender, ClickEventArgs e)
    {
        EventBridge confirmationMessage = new EventBridge(
            ResourceStrings2.ResourceText042(),
            ResourceStrings2.ConfirmationQuestionText(),
            ResourceStrings2.ConfirmationYesText());

        confirmationMessage.AddTriggered(new EventHandler<ClickEventArgs>((object sender1, ClickEventArgs e1) =>
        {
            try
            {
                using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                    pc1.DisbandClan(GameState2.ClientId);

                ClanListScreen clanList = new ClanListScreen();
                clanList.Chat = this.Chat;
                clanList.Target = this.Target;
                this.GetScreenManager().AddScreen(clanList, this.GetControllingPlayer());
                this.GetScreenManager().RemoveScreen(this);
                this.SetExiting(true);
                GameSession.GameChat = this.Chat.Channel;
            }
            catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
            {
                // Known fault types get their own messages, and any other fault falls back to the
                // generic disband error.
                switch (ex.Detail.ErrorType)
                {
                    case GuncraftDataService.DataServiceCustomException.Error.UserNotInClan:
                        this.StatusText = ResourceStrings2.PlayerNotMemberText();
                        break;
                    case GuncraftDataService.DataServiceCustomException.Error.ClanRankTooLow:
                        this.StatusText = ResourceStrings2.RankTooLowText();
                        break;
                    default:
                        this.StatusText = ResourceStrings2.ErrorDisbandClanText();
                        break;
                }
            }
            catch (Exception)
            {
                this.StatusText = ResourceStrings2.ErrorDisbandClanText();
            }
        }));

        this.GetScreenManager().AddScreen(confirmationMessage, this.GetControllingPlayer());
    }

    /// <summary>
    /// The text must first pass the local banned-word filter for clan tags. If it does not, the
    /// invalid-tag text is shown and no server call is made.
    /// </summary>
    internal void ChangeClanTagAction(object sender, ClickEventArgs e)
    {
        string tag;
        if (!GameState2.FilterBannedWords(this.clantagItem.Text, GameState2.FilterMode.ClanTag, out tag))
        {
            this.StatusText = ResourceStrings2.InvalidClanTagText();
            return;
        }
        try
        {
            using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                pc1.ChangeClanTag(GameState2.ClientId, this.clantagItem.Text);

            // After a successful change, the cached player tags are reset and RefreshClan reloads
            // the clan info, so the footer and the other displays show the new tag.
            GameSession.ResetPlayerClanTags();
            this.StatusText = ResourceStrings2.SuccessText();

            this.RefreshClan();
        }
        catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
        {
            // Both the inappropriate-tag and invalid-character faults show the invalid-tag text.
            // Both the too-long and too-short faults share the length message.
            switch (ex.Detail.ErrorType)
            {
                case GuncraftDataService.DataServiceCustomException.Error.UserNotInClan:
                    this.StatusText = ResourceStrings2.PlayerNotMemberText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.ClanTagInappropriate:
                case GuncraftDataService.DataServiceCustomException.Error.ClanTagInvalidChars:
                    this.StatusText = ResourceStrings2.InvalidClanTagText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.ClanTagTooLong:
                case GuncraftDataService.DataServiceCustomException.Error.ClanTagTooShort:
                    this.StatusText = ResourceStrings2.ClanTagLengthText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.ClanRankTooLow:
                    this.StatusText = ResourceStrings2.RankTooLowText();
                    break;
                default:
                    this.StatusText = ResourceStrings2.ErrorChangeClanTagText();
                    break;
            }
        }
        catch (Exception)
        {
            this.StatusText = ResourceStrings2.ErrorChangeClanTagText();
        }
    }

    /// <summary>
    /// Asks the server to raise the selected member one step in ClanAdminLevel order. The new level
    /// is worked out by casting the current level to int and adding 1.
    /// </summary>
    internal void PromoteMember(object sender, ClickEventArgs e)
    {
        try
        {
            using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                pc1.PromoteMember(GameState2.ClientId, ((ClanMemberRow)this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex]).Member.user_name, (GuncraftDataService.ClanMember.ClanAdminLevel)((int)((ClanMemberRow)this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex]).Member.admin_level + 1));

            // The member list is reloaded only on success. On failure the rows keep their old
            // ranks and the status text explains why.
            this.RefreshClan();
        }
        catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
        {
            switch (ex.Detail.ErrorType)
            {
                case GuncraftDataService.DataServiceCustomException.Error.UserNotInClan:
                    this.StatusText = ResourceStrings2.PlayerNotMemberText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.InputTypeError:
                    this.StatusText = ResourceStrings2.PromoteInputErrorText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.ClanRankTooLow:
                    this.StatusText = ResourceStrings2.RankTooLowText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.CannotPromoteSelf:
                    this.StatusText = ResourceStrings2.CannotPromoteSelfText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.UnauthorizedAccess:
                    this.StatusText = ResourceStrings2.UnauthorizedText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.OtherPlayerOutRanksYou:
                    this.StatusText = ResourceStrings2.OutrankedText();
                    break;
                default:
                    this.StatusText = ResourceStrings2.ErrorPromoteText();
                    break;
            }
        }
        catch (Exception)
        {
            this.StatusText = ResourceStrings2.ErrorPromoteText();
        }
    }

    /// <summary>
    /// Shows a confirmation to the player index taken from the click event. Only a triggered
    /// confirmation runs PromoteNewPresident.
    /// </summary>
    internal void ConfirmPromoteNewPresident(object sender, ClickEventArgs e)
    {
        EventBridge confirmPresident = new EventBridge(
            ResourceStrings2.SetPresidentTitleText(),
            ResourceStrings2.SetPresidentMessageText(),
            ResourceStrings2.SetPresidentButtonText());

        confirmPresident.AddTriggered(new EventHandler<ClickEventArgs>(this.PromoteNewPresident));

        this.GetScreenManager().AddScreen(confirmPresident, new PlayerIndex?(e.GetPlayerIndex()));
    }

    /// <summary>
    /// Called after the president role change has been confirmed.
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">Event arguments.</param>
    internal void PromoteNewPresident(object sender, ClickEventArgs e)
    {
        // PromoteNewPresident reads the member row that is selected when the confirmation fires,
        // and hands that member the presidency.
        try
        {
            using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                pc1.PromoteNewPresident(GameState2.ClientId, ((ClanMemberRow)this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex]).Member.user_name);

            // Once the presidency has moved, the disband item in the leave slot becomes a leave
            // item again, with its handler attached.
            MenuItem leaveItem = new MenuItem(ResourceStrings2.LeaveClanText(), null);
            this.SecondaryMenu.Items[this.leaveMenuIndex] = leaveItem;
            leaveItem.AddSelected(new EventHandler<ClickEventArgs>(this.LeaveClanAction));
            // The privacy item is then removed, which moves every later item up by one. The
            // change-tag and applications items stay, and because hasReceived stays set,
            // RefreshClan does not rebuild them.
            this.SecondaryMenu.RemoveItemAt(this.privacyMenuIndex);

            this.RefreshClan();
        }
        catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
        {
            switch (ex.Detail.ErrorType)
            {
                case GuncraftDataService.DataServiceCustomException.Error.UserNotInClan:
                    this.StatusText = ResourceStrings2.PlayerNotMemberText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.ClanRankTooLow:
                    this.StatusText = ResourceStrings2.RankTooLowText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.UnauthorizedAccess:
                    this.StatusText = ResourceStrings2.UnauthorizedText();
                    break;
                default:
                    this.StatusText = ResourceStrings2.ErrorNewPresidentText();
                    break;
            }
        }
        catch (Exception)
        {
            this.StatusText = ResourceStrings2.ErrorNewPresidentText();
        }
    }

    /// <summary>
    /// Removes the selected member from the clan and, on success, reloads the list. The popup only
    /// offers this to users of Sergeant or above looking at lower ranks, but the server makes the
    /// final check.
    /// </summary>
    internal void KickMember(object sender, ClickEventArgs e)
    {
        try
        {
            using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                pc1.KickMember(GameState2.ClientId, ((ClanMemberRow)this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex]).Member.user_name);

            this.RefreshClan();
        }
        catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
        {
            // Any fault type not listed here falls back to the generic kick error.
            switch (ex.Detail.ErrorType)
            {
                case GuncraftDataService.DataServiceCustomException.Error.UserNotInClan:
                    this.StatusText = ResourceStrings2.PlayerNotMemberText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.UnauthorizedAccess:
                    this.StatusText = ResourceStrings2.UnauthorizedText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.ClanRankTooLow:
                    this.StatusText = ResourceStrings2.RankTooLowText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.OtherPlayerOutRanksYou:
                    this.StatusText = ResourceStrings2.OutrankedText();
                    break;
                default:
                    this.StatusText = ResourceStrings2.ErrorKickText();
                    break;
            }
        }
        catch (Exception)
        {
            this.StatusText = ResourceStrings2.ErrorKickText();
        }
    }

    /// <summary>
    /// Mirrors PromoteMember, but asks for one step lower, worked out as the current level cast to
    /// int minus 1.
    /// </summary>
    internal void DemoteMember(object sender, ClickEventArgs e)
    {
        try
        {
            using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                pc1.DemoteMember(GameState2.ClientId, ((ClanMemberRow)this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex]).Member.user_name, (GuncraftDataService.ClanMember.ClanAdminLevel)((int)((ClanMemberRow)this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex]).Member.admin_level - 1));

            this.RefreshClan();
        }
        catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
        {
            switch (ex.Detail.ErrorType)
            {
                case GuncraftDataService.DataServiceCustomException.Error.UserNotInClan:
                    this.StatusText = ResourceStrings2.PlayerNotMemberText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.InputTypeError:
                    this.StatusText = ResourceStrings2.DemoteInputErrorText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.ClanRankTooLow:
                    this.StatusText = ResourceStrings2.RankTooLowText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.CannotDemoteSelf:
                    this.StatusText = ResourceStrings2.CannotDemoteSelfText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.UnauthorizedAccess:
                    this.StatusText = ResourceStrings2.UnauthorizedText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.OtherPlayerOutRanksYou:
                    this.StatusText = ResourceStrings2.OutrankedText();
                    break;
                default:
                    this.StatusText = ResourceStrings2.ErrorDemoteText();
                    break;
            }
        }
        catch (Exception)
        {
            this.StatusText = ResourceStrings2.ErrorDemoteText();
        }
    }

    /// <summary>
    /// Opens a popup with two check items and an apply item. Clan info is fetched first if no
    /// earlier load succeeded.
    /// </summary>
    internal void OpenPrivacySettings(object sender, ClickEventArgs e)
    {
        if (this.myClanInfo == null)
        {
            try
            {
                using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                    this.myClanInfo = pc1.MyClanInfo(GameState2.ClientId);
            }
            catch (Exception)
            {
                this.StatusText = ResourceStrings2.ErrorClanDataText();
                return;
            }
        }
        // If the service returned null without throwing, no popup opens and no status text is set.
        if (this.myClanInfo != null)
        {
            SurvivalLobbyScreen popUp = new SurvivalLobbyScreen();
            this.GetScreenManager().AddScreen(popUp, this.GetControllingPlayer());

            // Invite-only starts checked for any privacy other than Public, and applications
            // starts checked only for ApplicationsAccepted. For example, InviteOnly shows the
            // first item checked and the second unchecked.
            IconLabel inviteOnlyItem = new IconLabel(
                ResourceStrings2.InviteOnlyText(),
                this.myClanInfo.clan_privacy != GuncraftDataService.ClanInfo.ClanPrivacy.Public,
                this.HighlightFont);
            inviteOnlyItem.BaselineOffset = 18;
            inviteOnlyItem.IconSize = 8;
            (this.privacyItemPrivate = (IconLabel)popUp.Menu.AddItem(inviteOnlyItem))
                .AddSelected(new EventHandler<ClickEventArgs>(this.ToggleInviteOnly));

            IconLabel applicationsItem = new IconLabel(
                ResourceStrings2.ResourceText039(),
                this.myClanInfo.clan_privacy == GuncraftDataService.ClanInfo.ClanPrivacy.ApplicationsAccepted,
                this.HighlightFont);
            applicationsItem.BaselineOffset = 18;
            applicationsItem.IconSize = 8;
            (this.privacyItemSendsInvitations = (IconLabel)popUp.Menu.AddItem(applicationsItem))
                .AddSelected(new EventHandler<ClickEventArgs>((object sender1, ClickEventArgs e1) =>
                {
                    // Turning applications on also turns invite-only on, so applications is never
                    // checked on its own. ToggleInviteOnly keeps the same rule from the other
                    // side.
                    this.privacyItemSendsInvitations.ShowIcon = !this.privacyItemSendsInvitations.ShowIcon;
                    if (this.privacyItemSendsInvitations.ShowIcon)
                    {
                        this.privacyItemPrivate.ShowIcon = true;
                    }
                }));

            // The apply item reuses the privacy settings label. Choosing it runs
            // ApplyPrivacySettings, which also closes the popup.
            popUp.Menu.AddItem(new MenuItem(ResourceStrings2.PrivacySettingsText(), this.HighlightFont))
                .AddSelected(new EventHandler<ClickEventArgs>(this.ApplyPrivacySettings));

            popUp.BindHandlers();
            popUp.ShowHelp = false;
            popUp.CenterEntries();
        }
    }

    /// <summary>
    /// Turning invite-only off also clears applications. Together with the applications handler,
    /// only three check-state combinations can occur, one for each privacy value.
    /// </summary>
    internal void ToggleInviteOnly(object sender, ClickEventArgs e)
    {
        this.privacyItemPrivate.ShowIcon = !this.privacyItemPrivate.ShowIcon;
        if (!this.privacyItemPrivate.ShowIcon)
        {
            this.privacyItemSendsInvitations.ShowIcon = false;
        }
    }

    /// <summary>
    /// Turns the two check states into a privacy value and sends it only if it differs from the
    /// cached value. A popup is removed on every path, including the early return.
    /// </summary>
    internal void ApplyPrivacySettings(object sender, ClickEventArgs e)
    {
        try
        {
            if (this.myClanInfo == null)
            {
                try
                {
                    using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                        this.myClanInfo = pc1.MyClanInfo(GameState2.ClientId);
                }
                catch (Exception ex1)
                {
                    GameState2.Log.Error(ex1);
                    this.StatusText = ResourceStrings2.ErrorPrivacyText();
                    return;
                }
            }

            GuncraftDataService.ClanInfo.ClanPrivacy newPrivacySettings;
            // Applications takes priority: applications on gives ApplicationsAccepted, invite-only
            // alone gives InviteOnly, and neither gives Public.
            if (this.privacyItemSendsInvitations.ShowIcon)
                newPrivacySettings = GuncraftDataService.ClanInfo.ClanPrivacy.ApplicationsAccepted;
            else if (this.privacyItemPrivate.ShowIcon)
                newPrivacySettings = GuncraftDataService.ClanInfo.ClanPrivacy.InviteOnly;
            else
                newPrivacySettings = GuncraftDataService.ClanInfo.ClanPrivacy.Public;

            if (newPrivacySettings != this.myClanInfo.clan_privacy)
            {
                try
                {
                    using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                        pc1.ChangeClanPrivacySettings(GameState2.ClientId, newPrivacySettings);
                    // The cached privacy is updated only after the server call succeeds, so a
                    // failed change leaves the old value for the next time the popup opens.
                    this.myClanInfo.clan_privacy = newPrivacySettings;
                }
                catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex2)
                {
                    switch (ex2.Detail.ErrorType)
                    {
                        case GuncraftDataService.DataServiceCustomException.Error.UserNotInClan:
                            this.StatusText = ResourceStrings2.PlayerNotMemberText();
                            break;
                        case GuncraftDataService.DataServiceCustomException.Error.ClanRankTooLow:
                            this.StatusText = ResourceStrings2.RankTooLowText();
                            break;
                        default:
                            this.StatusText = ResourceStrings2.ErrorPrivacyText();
                            break;
                    }
                }
                catch (Exception ex2)
                {
                    GameState2.Log.Error(ex2);
                    this.StatusText = ResourceStrings2.ErrorPrivacyText();
                }
            }
        }
        finally
        {
            // The screen list is copied before removal so it is not changed while being looped
            // over. Only the first SurvivalLobbyScreen found in that copy is removed.
            Screen[] screens = this.GetScreenManager().GetScreensSnapshot();
            foreach (Screen screen in screens)
            {
                if (screen is SurvivalLobbyScreen)
                {
                    this.GetScreenManager().RemoveScreen(screen);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Switches the active list between members and applications and reloads the list that becomes
    /// active, so each view shows current data.
    /// </summary>
    internal void ToggleApplicationList(object sender, ClickEventArgs e)
    {
        if (this.PrimaryMenu == this.memberList)
        {
            this.PrimaryMenu = this.applicationList;
            this.RefreshApplications();
            return;
        }
        this.PrimaryMenu = this.memberList;
        this.RefreshClan();
    }

    /// <summary>
    /// Accepts the selected application, passing the Private level. On success the loading flag is
    /// set, so the next Update reloads the member list to include the new member.
    /// </summary>
    internal void AcceptApplication(object sender, ClickEventArgs e)
    {
        try
        {
            using (CommunityFeaturesClient pc1 = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
                pc1.ClanApplicationResponse(GameState2.ClientId, ((ScoreEntryControl)this.applicationList.Items[this.applicationList.selectedIndex]).message.message_id, true, GuncraftDataService.ClanMember.ClanAdminLevel.Private);
            GameSession.IsUserLoading = true;
        }
        catch (System.ServiceModel.FaultException<GuncraftDataService.DataServiceCustomException> ex)
        {
            switch (ex.Detail.ErrorType)
            {
                case GuncraftDataService.DataServiceCustomException.Error.UserNotInClan:
                    this.StatusText = ResourceStrings2.PlayerNotMemberText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.ClanDoesntExist:
                    this.StatusText = ResourceStrings2.ClanGoneText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.ClanRankTooLow:
                    this.StatusText = ResourceStrings2.RankTooLowText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.UnauthorizedAccess:
                    this.StatusText = ResourceStrings2.AcceptUnauthorizedText();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.MessageDoesntExist:
                    this.StatusText = ResourceStrings2.ApplicationMissingText();
                    break;
                default:
                    this.StatusText = ResourceStrings2.ErrorAcceptApplicationText();
                    break;
            }
        }
        catch (Exception ex)
        {
            GameState2.Log.Error(ex);
            this.StatusText = ResourceStrings2.ErrorAcceptApplicationText();
        }

        // The application list is reloaded on every path, so an accepted, missing or failed
        // application shows its current server state.
        this.RefreshApplications();
    }

    /// <summary>
    /// Updates the state of the screen.
    /// </summary>
    /// <param name="gameTime">Time passed.</param>
    /// <param name="otherScreenHasFocus">Was the screen covered by another?</param>
    /// <param name="coveredByOtherScreen">Is the screen covered?</param>
    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        // Base update runs first, then the refresh check, then the header clicks, so a refresh and
        // a re-sort can happen in the same frame.
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        // RefreshClan runs when the loading flag is set, or on each frame in which IsBinding39Down
        // reports true. It only runs while the screen is drawing and not exiting, so a screen that
        // is closing makes no service calls.
        if (GameSession.IsUserLoading || InputBindings.IsBinding39Down())
        {
            if (this.IsDrawing && !this.IsExiting())
            {
                this.RefreshClan();
            }
        }

        // All six header regions are polled every frame. A region that has been clicked reports
        // Toggled until the code below clears it.
        this.filterNameButton.HandleClick();
        this.filterSkillButton.HandleClick();
        this.filterStatusButton.HandleClick();
        this.filterWinsButton.HandleClick();
        this.filterLossesButton.HandleClick();
        this.filterKDButton.HandleClick();

        // Only one header is handled per frame, checked in the order Name, Skill, Status, Wins,
        // Losses, KD. Any other toggled region keeps its flag and is handled on a later frame.
        SortMode newFilter = SortMode.None;
        if (this.filterNameButton.Toggled)
        {
            this.filterNameButton.Toggled = false;
            newFilter = SortMode.Name;
        }
        else if (this.filterSkillButton.Toggled)
        {
            this.filterSkillButton.Toggled = false;
            newFilter = SortMode.Skill;
        }
        else if (this.filterStatusButton.Toggled)
        {
            this.filterStatusButton.Toggled = false;
            newFilter = SortMode.Status;
        }
        else if (this.filterWinsButton.Toggled)
        {
            this.filterWinsButton.Toggled = false;
            newFilter = SortMode.Wins;
        }
        else if (this.filterLossesButton.Toggled)
        {
            this.filterLossesButton.Toggled = false;
            newFilter = SortMode.Losses;
        }
        else if (this.filterKDButton.Toggled)
        {
            this.filterKDButton.Toggled = false;
            newFilter = SortMode.KD;
        }
        if (newFilter != SortMode.None)
        {
            // Clicking the current column again flips the direction. A new column keeps the
            // current direction; for example, after Name is clicked twice (direction -1), clicking
            // Kills sorts kills with -1.
            if (ClanScreen.filter == newFilter)
            {
                ClanScreen.filterMap *= -1;
            }
            else
            {
                ClanScreen.filter = newFilter;
            }
            this.OnStartFiltering();
        }
    }

    /// <summary>
    /// Lets the screen draw itself.
    /// </summary>
    /// <param name="gameTime">Time passed.</param>
    internal override void Draw3(GameTime gameTime)
    {
        // Draws the clan footer and, when needed, the empty-applications message inside one sprite
        // batch. Begin and End wrap both draws.
        base.Draw3(gameTime);

        this.GetScreenManager().GetSpriteBatch().Begin();

        // The footer is drawn only when clan info has loaded and both the name and the tag are
        // non-blank.
        if (myClanInfo != null && !TextUtility.IsBlank(myClanInfo.clan_name) && !TextUtility.IsBlank(myClanInfo.clan_tag))
        {
            // The text joins the labelled clan name, tag and member count with resolved separator
            // strings. The object array lets member_count be joined without an explicit
            // conversion.
            string str = string.Concat(new object[]
            {
                GameContext.WithSuffix(ResourceStrings2.ClanText()),
                myClanInfo.clan_name,
                ResourceStrings.ResolveString(474048797),
                GameContext.WithSuffix(ResourceStrings2.ClanTagText()),
                ResourceStrings.ResolveString(474077232),
                myClanInfo.clan_tag,
                ResourceStrings.ResolveString(474048807),
                GameContext.WithSuffix(ResourceStrings2.MembersText()),
                myClanInfo.member_count
            });
            // The text is centred on a 1280-pixel width: for example, text 400 pixels wide starts
            // at x = 440. It is drawn one line height above the bottom of the content area.
            this.GetScreenManager().GetSpriteBatch().DrawString(this.HighlightFont, str, new Vector2((1280f - this.HighlightFont.MeasureString(str).X) / 2f, (float)(this.ContentBounds.Bottom - this.HighlightFont.LineSpacing)), Color.LightGreen);
        }

        // The no-applications message appears only while the application list is active and empty.
        if (this.PrimaryMenu == this.applicationList && this.applicationList.Items.Count == 0)
            this.GetScreenManager().GetSpriteBatch().DrawString(this.HighlightFont, ResourceStrings2.NoApplicationsText(), new Vector2(130f, 120f), Color.Yellow);

        this.GetScreenManager().GetSpriteBatch().End();
    }

    /// <summary>
    /// Closes this screen with no other side effects.
    /// </summary>
    internal void OnBackPressed(object sender, ClickEventArgs e)
    {
        this.GetScreenManager().RemoveScreen(this);
    }

    /// <summary>
    /// Replaces this screen with the friends menu. The chat, users and target are copied onto the
    /// new menu before this screen is removed and the chat channel is handed back to the game
    /// session.
    /// </summary>
    internal void OpenMainMenu(object sender, ClickEventArgs e)
    {
        FriendsMenu friendsMenu = new FriendsMenu();
        this.GetScreenManager().AddScreen(friendsMenu, this.GetControllingPlayer());
        friendsMenu.Chat = this.Chat;
        friendsMenu.Users = this.Users;
        friendsMenu.Target = this.Target;
        this.GetScreenManager().RemoveScreen(this);
        GameSession.GameChat = this.Chat.Channel;
    }

    /// <summary>
    /// Sorts the active list by the static column and direction, then restores the previous
    /// selection and scrolls so it stays visible.
    /// </summary>
    private void OnStartFiltering()
    {
        // With no column chosen, the list keeps the order it was built in.
        if (ClanScreen.filter == SortMode.None)
        {
            return;
        }

        // If the selection is past the end, as with an empty list or a reload that returned fewer
        // rows, the view is reset to the top and the method returns before sorting.
        if (this.PrimaryMenu.selectedIndex >= this.PrimaryMenu.Items.Count)
        {
            this.PrimaryMenu.selectedIndex = 0;
            this.PrimaryMenu.SetFirstVisibleIndex(0);
            this.PrimaryMenu.SetLastVisibleIndex(System.Math.Min(this.PrimaryMenu.VisibleCount, this.PrimaryMenu.Items.Count));
            return;
        }
        // The selected item is remembered by reference, so it can be found again after the sort
        // moves it.
        MenuItem selectedItem = this.PrimaryMenu.Items[this.PrimaryMenu.selectedIndex];

        switch (ClanScreen.filter)
        {
            case SortMode.Name:
                this.PrimaryMenu.Items.Sort(new Comparison<MenuItem>(ClanScreen.SortName));
                break;
            case SortMode.Skill:
                this.PrimaryMenu.Items.Sort(new Comparison<MenuItem>(ClanScreen.SortSkill));
                break;
            case SortMode.Status:
                this.PrimaryMenu.Items.Sort(new Comparison<MenuItem>(ClanScreen.SortStatus));
                break;
            case SortMode.Wins:
                this.PrimaryMenu.Items.Sort(new Comparison<MenuItem>(ClanScreen.SortWins));
                break;
            case SortMode.Losses:
                this.PrimaryMenu.Items.Sort(new Comparison<MenuItem>(ClanScreen.SortLosses));
                break;
            case SortMode.KD:
                this.PrimaryMenu.Items.Sort(new Comparison<MenuItem>(ClanScreen.SortKD));
                break;
        }

        // After the sort, the remembered item is looked up. If it is now outside the visible
        // window, the window is re-centred on it, clamped to the list's ends. For example, with 13
        // visible rows and 30 items, index 20 gives a first visible row of min(17, 14) = 14 and a
        // last of 27, while index 28 gives 17 and 30.
        for (int s1 = 0; s1 < this.PrimaryMenu.Items.Count; s1++)
        {
            if (this.PrimaryMenu.Items[s1] == selectedItem)
            {
                if (s1 < this.PrimaryMenu.GetFirstVisibleIndex() || s1 >= this.PrimaryMenu.GetLastVisibleIndex())
                {
                    this.PrimaryMenu.SetFirstVisibleIndex(System.Math.Max(0, System.Math.Min(this.PrimaryMenu.Items.Count - this.PrimaryMenu.VisibleCount, s1 - this.PrimaryMenu.VisibleCount / 2)));
                    this.PrimaryMenu.SetLastVisibleIndex(System.Math.Min(this.PrimaryMenu.Items.Count, this.PrimaryMenu.GetFirstVisibleIndex() + this.PrimaryMenu.VisibleCount));
                }
                this.PrimaryMenu.selectedIndex = s1;
                return;
            }
        }

        // If the item is no longer in the list, the selection and scroll go back to the top.
        this.PrimaryMenu.selectedIndex = 0;
        this.PrimaryMenu.SetFirstVisibleIndex(0);
        this.PrimaryMenu.SetLastVisibleIndex(System.Math.Min(this.PrimaryMenu.VisibleCount, this.PrimaryMenu.Items.Count));
    }

    /// <summary>
    /// Rows that are not member rows always sort after member rows. Among themselves they sort by
    /// text in ascending order, whatever the direction. Member rows compare by user name, and
    /// multiplying by filterMap turns ascending into descending.
    /// </summary>
    private static int SortName(MenuItem a, MenuItem b)
    {
        if (a is ClanMemberRow == false && b is ClanMemberRow == false)
        {
            return a.GetText().CompareTo(b.GetText());
        }
        else if (a is ClanMemberRow == false)
        {
            return 1;
        }
        else if (b is ClanMemberRow == false)
        {
            return -1;
        }
        else
        {
            // Sort by name
            return ClanScreen.filterMap * ((ClanMemberRow)a).Member.user_name.CompareTo(((ClanMemberRow)b).Member.user_name);
        }
    }

    /// <summary>
    /// Member rows compare by admin level in ClanAdminLevel enum order, times the direction. Other
    /// rows are placed as in SortName.
    /// </summary>
    private static int SortSkill(MenuItem a, MenuItem b)
    {
        if (a is ClanMemberRow == false && b is ClanMemberRow == false)
        {
            return a.GetText().CompareTo(b.GetText());
        }
        else if (a is ClanMemberRow == false)
        {
            return 1;
        }
        else if (b is ClanMemberRow == false)
        {
            return -1;
        }
        else
        {
            // Sort by rank
            return ClanScreen.filterMap * ((ClanMemberRow)a).Member.admin_level.CompareTo(((ClanMemberRow)b).Member.admin_level);
        }
    }

    /// <summary>
    /// Member rows compare by online status in OnlineStatus enum order, times the direction.
    /// </summary>
    private static int SortStatus(MenuItem a, MenuItem b)
    {
        if (a is ClanMemberRow == false && b is ClanMemberRow == false)
        {
            return a.GetText().CompareTo(b.GetText());
        }
        else if (a is ClanMemberRow == false)
        {
            return 1;
        }
        else if (b is ClanMemberRow == false)
        {
            return -1;
        }
        else
        {
            // Sort by online status
            return ClanScreen.filterMap * ((ClanMemberRow)a).Member.online_status.CompareTo(((ClanMemberRow)b).Member.online_status);
        }
    }

    /// <summary>
    /// Members without a leaderboard rank always go after ranked members, whatever the direction,
    /// and sort among themselves by row text times the direction. Ranked members compare by kills.
    /// </summary>
    private static int SortWins(MenuItem a, MenuItem b)
    {
        if (a is ClanMemberRow == false && b is ClanMemberRow == false)
        {
            return a.GetText().CompareTo(b.GetText());
        }
        else if (a is ClanMemberRow == false)
        {
            return 1;
        }
        else if (b is ClanMemberRow == false)
        {
            return -1;
        }
        else
        {
            if (((ClanMemberRow)a).Rank == null && ((ClanMemberRow)b).Rank == null)
            {
                return ClanScreen.filterMap * a.GetText().CompareTo(b.GetText());
            }
            else if (((ClanMemberRow)a).Rank == null)
            {
                return 1;
            }
            else if (((ClanMemberRow)b).Rank == null)
            {
                return -1;
            }
            else
            {
                // Sort by kills
                return ClanScreen.filterMap * ((ClanMemberRow)a).Rank.player_stats.kills.CompareTo(((ClanMemberRow)b).Rank.player_stats.kills);
            }
        }
    }

    /// <summary>
    /// Same null-rank rules as SortWins, but ranked members compare by deaths.
    /// </summary>
    private static int SortLosses(MenuItem a, MenuItem b)
    {
        if (a is ClanMemberRow == false && b is ClanMemberRow == false)
        {
            return a.GetText().CompareTo(b.GetText());
        }
        else if (a is ClanMemberRow == false)
        {
            return 1;
        }
        else if (b is ClanMemberRow == false)
        {
            return -1;
        }
        else
        {
            if (((ClanMemberRow)a).Rank == null && ((ClanMemberRow)b).Rank == null)
            {
                return ClanScreen.filterMap * a.GetText().CompareTo(b.GetText());
            }
            else if (((ClanMemberRow)a).Rank == null)
            {
                return 1;
            }
            else if (((ClanMemberRow)b).Rank == null)
            {
                return -1;
            }
            else
            {
                // Sort by deaths
                return ClanScreen.filterMap * ((ClanMemberRow)a).Rank.player_stats.deaths.CompareTo(((ClanMemberRow)b).Rank.player_stats.deaths);
            }
        }
    }

    /// <summary>
    /// Same null-rank rules as SortWins, but ranked members compare by the row's KillDeathRatio.
    /// </summary>
    private static int SortKD(MenuItem a, MenuItem b)
    {
        if (a is ClanMemberRow == false && b is ClanMemberRow == false)
        {
            return a.GetText().CompareTo(b.GetText());
        }
        else if (a is ClanMemberRow == false)
        {
            return 1;
        }
        else if (b is ClanMemberRow == false)
        {
            return -1;
        }
        else
        {
            if (((ClanMemberRow)a).Rank == null && ((ClanMemberRow)b).Rank == null)
            {
                return ClanScreen.filterMap * a.GetText().CompareTo(b.GetText());
            }
            else if (((ClanMemberRow)a).Rank == null)
            {
                return 1;
            }
            else if (((ClanMemberRow)b).Rank == null)
            {
                return -1;
            }
            else
            {
                // Sort by KD
                return ClanScreen.filterMap * ((ClanMemberRow)a).KillDeathRatio.CompareTo(((ClanMemberRow)b).KillDeathRatio);
            }
        }
    }

    /// <summary>
    /// Fonts are applied to the rows of both lists, not only the active one, so switching lists
    /// shows the same font without waiting for another font pass.
    /// </summary>
    internal override void ApplyItemFonts()
    {
        base.ApplyItemFonts();
        foreach (MenuItem item in this.memberList.Items)
        {
            item.Font = this.UseAltFont ? this.HighlightFont : this.Font;
        }
        foreach (MenuItem item in this.applicationList.Items)
        {
            item.Font = this.UseAltFont ? this.HighlightFont : this.Font;
        }
    }
}
