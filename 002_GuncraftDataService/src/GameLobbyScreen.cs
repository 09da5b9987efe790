/*
 * Runs the multiplayer lobby screen. It shows the players in two columns of slots beside the
 * selected map and the session settings, and it turns the local player's mouse clicks and pad
 * chords into lobby network messages. The constructor builds the fixed regions and the team
 * dropdown. LoadContent loads the fonts, measures lineHeight and creates the text-sized buttons,
 * and ProcessInput and Draw rely on all of these. Each frame, ProcessInput rebuilds the player
 * list and its parallel kick and lock regions, moves the pad focus, and sends team, ready, vote,
 * kick, lock and start messages. Draw then renders the same list and positions the kick and lock
 * regions that the next ProcessInput hit-tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Math = System.Math;

internal sealed partial class GameLobbyScreen
{
    /// <summary>
    /// Size of one player slot. Rows stack slotSize.Y apart starting at y 57, and the right
    /// column's left edge is 1280 - 340 - 40 = 900.
    /// </summary>
    readonly Point slotSize;
    readonly Vector2 origin;
    SpriteFont font;
    SpriteFont smallFont;
    /// <summary>
    /// Preview textures keyed by map Id, filled by LoadContent from a PNG next to each map file. A
    /// map without a PNG has no entry, so its preview stays a plain black box.
    /// </summary>
    internal readonly Dictionary<uint, Texture2D> MapImages;
    Rectangle loadoutBanner;
    Rectangle loadoutArea;
    Rectangle settingsPanel;
    /// <summary>
    /// Snapshot of the session's players, rebuilt on every ProcessInput call. Entry i lines up with
    /// kickButtons[i] and lockButtons[i], so all three lists must keep the same order and length.
    /// </summary>
    readonly List<PlayerCharacter> players;
    readonly PlayerComparer playerComparer;
    /// <summary>
    /// One kick region per entry in players. SyncPlayerButtons keeps the count in step, and
    /// DrawKickButton gives each region its position.
    /// </summary>
    readonly List<ClickableRegion> kickButtons;
    readonly List<ClickableRegion> lockButtons;
    /// <summary>
    /// Header shows the local player's current team or loadout. A clicked index is read against
    /// raceLoadouts, teamOptions or soloTeams, whichever array teamMode says the options were built
    /// from.
    /// </summary>
    DropdownMenu teamDropdown;
    ClickableRegion readyButton;
    ClickableRegion settingsButton;
    ClickableRegion mapNameButton;
    readonly ClickableRegion mapPreview;
    /// <summary>
    /// Sits on the bottom 40 pixels of mapPreview: 217 + 40 = 257 = 57 + 200.
    /// </summary>
    readonly ClickableRegion voteButton;
    /// <summary>
    /// Created lazily in LoadContent because its width depends on a measured label. It flips the
    /// ranked setting when clicked.
    /// </summary>
    ClickableRegion mapOrderToggle;
    /// <summary>
    /// Height of one text row in the large font. The settings rows, the buttons and the player
    /// counter are all spaced by it.
    /// </summary>
    float lineHeight;
    /// <summary>
    /// Exists only when the screen was built on the host, which is why the non-host paths check it
    /// for null.
    /// </summary>
    DropdownMenu modeDropdown;
    /// <summary>
    /// Parallel to the mode dropdown's labels: option index i selects modeOptions[i].
    /// </summary>
    GameMode[] modeOptions;
    /// <summary>
    /// Control that pad chords move between and that the Enter branch presses. It starts on the
    /// ready button.
    /// </summary>
    ControlFocus focus;
    Team[] soloTeams;
    Team[] teamOptions;
    LoadoutData[] raceLoadouts;
    /// <summary>
    /// Records which option array the team dropdown holds. ProcessInput compares it with the
    /// session mode to decide when to rebuild.
    /// </summary>
    TeamMode teamMode;
    /// <summary>
    /// Last value passed to ProcessInput. Draw uses it so hover highlights only show while the
    /// screen accepts input.
    /// </summary>
    bool inputEnabled;

    // Eight rows of player slots on each side (from y 57), the map in the middle, settings and loadout panels below.
    internal GameLobbyScreen()
    {
        slotSize = new Point(340, 40);
        MapImages = new Dictionary<uint, Texture2D>();
        players = new List<PlayerCharacter>();
        playerComparer = new PlayerComparer();
        kickButtons = new List<ClickableRegion>();
        lockButtons = new List<ClickableRegion>();
        mapPreview = new ClickableRegion(490, 57, 300, 200);
        voteButton = new ClickableRegion(490, 217, 300, 40);
        // X and width start at 0 because LayoutButtons later centres the button under the map and
        // sizes it to its widest label once the font is loaded.
        readyButton = new ClickableRegion(0, 340, 0, 36);
        settingsPanel = new Rectangle(40, 420, 396, 280);
        loadoutArea = new Rectangle(440, 420, 800, 280);
        loadoutBanner = new Rectangle(440, 392, 160, 24);
        // The order of these three arrays is the order of the dropdown options, so a clicked index
        // maps straight back to an entry.
        soloTeams = new Team[] { Team.XYZ_Solo, Team.XYZ_Spectator };
        teamOptions = new Team[] { Team.XYZ_Red, Team.XYZ_Blue, Team.XYZ_Spectator };
        raceLoadouts = new LoadoutData[] { LoadoutData.None, LoadoutData.Racing, LoadoutData.Spectator };
        focus = ControlFocus.ReadyButton;
        // Must come after mapPreview and loadoutArea are set, since the dropdown is placed from
        // their bounds. This call also sets teamMode for the first time.
        RebuildTeamDropdown();
        if (GameContext.Session.Config.IsHost)
        {
            // The first list has Onslaught as an extra entry (nine modes instead of eight). The
            // names array below is built from whichever list was chosen, so indices stay aligned.
            modeOptions = GameSession.IsPreorderOwner
                ? new GameMode[] { GameMode.DeathMatch, GameMode.TeamDeathMatch, GameMode.CaptureTheFlag, GameMode.LavaSurvival, GameMode.SiegeMode, GameMode.Onslaught, GameMode.Spleef, GameMode.MeteorSurvival, GameMode.FreeBuild }
                : new GameMode[] { GameMode.DeathMatch, GameMode.TeamDeathMatch, GameMode.CaptureTheFlag, GameMode.LavaSurvival, GameMode.SiegeMode, GameMode.Spleef, GameMode.MeteorSurvival, GameMode.FreeBuild };
            string[] names = new string[modeOptions.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // Labels are looked up by the mode enum's integer value.
                names[i] = CategoryLabels.GameModeNames[(int)modeOptions[i]];
            }
            // Opens on the current session mode and sits at the settings panel's top-left corner
            // (48, 430). That is the same spot where DrawSettingsPanel writes the mode name as
            // plain text for non-hosts.
            modeDropdown = new DropdownMenu(names, CategoryLabels.GameModeNames[(int)GameState.Session.Mode], new Rectangle(settingsPanel.X + 8, settingsPanel.Y + 10, 250, 24), true);
        }
    }

    /// <summary>
    /// Returns true when the team dropdown is not collapsed, that is, while its option list is
    /// open.
    /// </summary>
    internal bool IsTeamDropdownClosed()
    {
        return !teamDropdown.IsCollapsed();
    }

    internal void LoadContent()
    {
        font = GameContext.GetContent().Load<SpriteFont>(@"Fonts//Verdana16");
        // With a default character set, characters missing from the font draw as '?' instead of
        // making MeasureString or DrawString throw.
        font.DefaultCharacter = '?';
        smallFont = GameContext.GetContent().Load<SpriteFont>(@"Fonts//Verdana10");
        // Measuring a string that holds capitals, descenders and punctuation gives one row height
        // that fits any label.
        lineHeight = font.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890.,|@!#$%^&*()-_+=\\/?<>{}[]:;\"'").Y;
        // Only created on the first load, so later LoadContent calls keep the same region.
        if (mapOrderToggle == null)
        {
            // Label width plus 32 pixels, which leaves room for the on/off icon that
            // DrawMapControls draws 20 pixels from the right edge.
            int num = (int)font.MeasureString(ResourceStrings2.crz()).X + 32;
            // Left-aligned with the team dropdown and placed 5 pixels below the map preview.
            mapOrderToggle = new ClickableRegion(teamDropdown.GetBounds().X, mapPreview.Bounds.Bottom + 5, num, (int)lineHeight);
        }
        // Cleared first because Dictionary.Add throws on a key that is already present, which
        // would happen when content is loaded a second time.
        MapImages.Clear();
        foreach (MapInfo team in GameState2.ModPackages.GetValues())
        {
            // Looks for an image with the map file's own name and a .png extension in the same
            // folder, for example maps/a.map gives maps/a.png.
            string path = Path.Combine(Path.GetDirectoryName(team.FilePath), Path.GetFileNameWithoutExtension(team.FilePath) + ".png");
            if (File.Exists(path))
            {
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    Texture2D value = Texture2D.FromStream(GameContext.GetDevice(), fileStream);
                    // Add throws if two map entries share an Id.
                    MapImages.Add(team.Id, value);
                }
            }
        }
        float num2 = font.MeasureString(ResourceStrings2.btn()).X;
        // Placed at the bottom-left of the settings panel, lineHeight + 12 pixels above its bottom
        // edge (700).
        settingsButton = new ClickableRegion(settingsPanel.X + 11, (int)((float)settingsPanel.Bottom - lineHeight - 12f), (int)(num2 + 8f), (int)lineHeight);
        // Width is the map name's width plus 8. RefitNameButton relies on this same 8-pixel
        // padding when it checks whether to resize.
        mapNameButton = new ClickableRegion(mapPreview.Bounds.X, mapPreview.Bounds.Bottom + 8, (int)(font.MeasureString(GameContext.Session.LocalPlayerName).X + 8f), (int)lineHeight);
        // Recomputes the ready and settings button widths from their labels, now that the font is
        // loaded.
        LayoutButtons();
    }

    internal void ProcessInput(bool enabled)
    {
        inputEnabled = enabled;
        // The flag is consumed here. The button is refitted once and the flag cleared, so later
        // frames skip the measuring until the name changes again.
        if (GameContext.Session.MapNameChanged)
        {
            RefitNameButton();
            GameContext.Session.MapNameChanged = false;
        }
        // Rebuilds the team options when the session's mode no longer matches teamMode, for
        // example after the host switches between a team mode and a free-for-all mode.
        if ((GameState.Session.Mode == GameMode.Race && teamMode != TeamMode.Race) || (GameState.Session.IsEnabledForMode() && teamMode != TeamMode.Teams) || (!GameState.Session.IsEnabledForMode() && teamMode != TeamMode.FreeForAll))
        {
            RebuildTeamDropdown();
        }
        players.Clear();
        // Copies the dictionary values. Without team play the list keeps the dictionary's
        // enumeration order; with it, playerComparer sorts it.
        players.AddRange(GameContext.Session.Players.Values);
        if (GameState.Session.IsEnabledForMode())
        {
            players.Sort(playerComparer);
        }
        // Keeps the kick and lock lists the same length as players before anything below indexes
        // them by player position.
        SyncPlayerButtons();
        // When input is disabled, the list and regions are still refreshed so Draw stays
        // consistent, but no control is acted on.
        if (!enabled)
        {
            return;
        }
        // Pad navigation only runs while both dropdowns are closed and the active input mode is
        // not Lost.
        if (teamDropdown.IsCollapsed() && (modeDropdown == null || modeDropdown.IsCollapsed()) && InputBindings.ActivePlayer != InputMode.Lost)
        {
            // This chord steps focus in one direction. From the bottom-row controls it goes to the
            // team dropdown when the player may change team, otherwise to the mode dropdown on the
            // host. The mode dropdown goes to Settings, and Settings goes to the map button on the
            // host or to Ready otherwise. Example for an unlocked non-host in a session that is
            // not team based: Ready, then TeamDropdown, then Ready.
            if (InputBindings.IsPauseChordHeld())
            {
                switch (focus)
                {
                    case ControlFocus.MapButton:
                    case ControlFocus.ReadyButton:
                    case ControlFocus.MapOrderToggle:
                        if (!GameState.Session.RandomizedTeams && !GameContext.Session.GetLocalPlayer().IsLocked)
                        {
                            focus = ControlFocus.TeamDropdown;
                        }
                        else if (GameContext.Session.Config.IsHost)
                        {
                            focus = ControlFocus.GameModeDropdown;
                        }
                        break;
                    case ControlFocus.TeamDropdown:
                        if (GameContext.Session.Config.IsHost)
                        {
                            focus = ControlFocus.GameModeDropdown;
                        }
                        else if (!GameContext.Session.IsTeamBased)
                        {
                            focus = ControlFocus.ReadyButton;
                        }
                        break;
                    case ControlFocus.SettingsButton:
                        if (GameContext.Session.Config.IsHost)
                        {
                            focus = ControlFocus.MapButton;
                        }
                        else
                        {
                            focus = ControlFocus.ReadyButton;
                        }
                        break;
                    case ControlFocus.GameModeDropdown:
                        focus = ControlFocus.SettingsButton;
                        break;
                }
            }
            else if (InputBindings.IsMenuChordHeld())
            {
                switch (focus)
                {
                    case ControlFocus.MapButton:
                    case ControlFocus.ReadyButton:
                    case ControlFocus.MapOrderToggle:
                        if (GameContext.Session.Config.IsHost)
                        {
                            focus = ControlFocus.SettingsButton;
                        }
                        else if (!(GameState.Session.RandomizedTeams || GameContext.Session.GetLocalPlayer().IsLocked))
                        {
                            focus = ControlFocus.TeamDropdown;
                        }
                        break;
                    case ControlFocus.TeamDropdown:
                        if (GameContext.Session.Config.IsHost && !GameContext.Session.Config.IsLocal)
                        {
                            focus = ControlFocus.MapOrderToggle;
                        }
                        else if (!GameContext.Session.IsTeamBased)
                        {
                            focus = ControlFocus.ReadyButton;
                        }
                        break;
                    case ControlFocus.SettingsButton:
                        focus = ControlFocus.GameModeDropdown;
                        break;
                    case ControlFocus.GameModeDropdown:
                        focus = ControlFocus.TeamDropdown;
                        break;
                }
            }
            else if (InputBindings.IsJumpChordHeld())
            {
                switch (focus)
                {
                    case ControlFocus.MapOrderToggle:
                        focus = ControlFocus.ReadyButton;
                        break;
                    case ControlFocus.MapButton:
                        if (GameContext.Session.Config.IsHost)
                        {
                            if (!GameContext.Session.Config.IsLocal)
                            {
                                focus = ControlFocus.MapOrderToggle;
                            }
                            else
                            {
                                focus = ControlFocus.ReadyButton;
                            }
                        }
                        break;
                    case ControlFocus.ReadyButton:
                        if (GameContext.Session.Config.IsHost)
                        {
                            focus = ControlFocus.MapButton;
                        }
                        break;
                }
            }
            else if (InputBindings.IsFireChordHeld())
            {
                switch (focus)
                {
                    case ControlFocus.MapButton:
                        focus = ControlFocus.ReadyButton;
                        break;
                    case ControlFocus.ReadyButton:
                        if (GameContext.Session.Config.IsHost)
                        {
                            if (!GameContext.Session.Config.IsLocal)
                            {
                                focus = ControlFocus.MapOrderToggle;
                            }
                            else
                            {
                                focus = ControlFocus.MapButton;
                            }
                        }
                        break;
                    case ControlFocus.MapOrderToggle:
                        if (GameContext.Session.Config.IsHost)
                        {
                            focus = ControlFocus.MapButton;
                        }
                        else
                        {
                            focus = ControlFocus.ReadyButton;
                        }
                        break;
                }
            }
            else if (InputBindings.IsButton4096Held() && GameContext.SoundPlayer.GetInputText().Length == 0)   // an Enter that sends a chat line presses nothing
            {
                // Sets the same Toggled flag that the click checks further down read, or opens the
                // focused dropdown's list.
                switch (focus)
                {
                    case ControlFocus.MapButton:
                        mapNameButton.Toggled = true;
                        break;
                    case ControlFocus.TeamDropdown:
                        teamDropdown.PressHeader();
                        break;
                    case ControlFocus.ReadyButton:
                        readyButton.Toggled = true;
                        break;
                    case ControlFocus.SettingsButton:
                        settingsButton.Toggled = true;
                        break;
                    case ControlFocus.MapOrderToggle:
                        mapOrderToggle.Toggled = true;
                        break;
                    case ControlFocus.GameModeDropdown:
                        // The chord branches above move focus onto the mode dropdown or the
                        // settings button only when the local side is host, which is the only case
                        // where modeDropdown is created.
                        modeDropdown.PressHeader();
                        break;
                }
            }
        }
        // Re-synced from the local player every frame, because RebuildTeamDropdown only sets the
        // header text when it first creates the dropdown.
        teamDropdown.SelectedValue = ((GameState.Session.Mode == GameMode.Race) ? CategoryLabels.LoadoutLabels[(int)GameContext.Session.GetLocalPlayer().TeamIndex] : CategoryLabels.TeamLabels[(int)GameContext.Session.GetLocalPlayer().Team]);
        // A locked player cannot change team, so the list is forced shut instead of being updated.
        if (GameContext.Session.GetLocalPlayer().IsLocked)
        {
            teamDropdown.Close();
        }
        else
        {
            teamDropdown.Update();
            int? num = teamDropdown.GetClickedIndex();
            if (num != null)
            {
                Team b;
                LoadoutData loadout;
                if (teamMode == TeamMode.Race)
                {
                    loadout = raceLoadouts[num.Value];
                    // In Race the team follows from the chosen loadout: XYZ_AdminSpectator gives
                    // Spectator, and every other loadout gives Solo.
                    b = ((loadout == LoadoutData.XYZ_AdminSpectator) ? Team.XYZ_Spectator : Team.XYZ_Solo);
                }
                else if (teamMode == TeamMode.Teams)
                {
                    b = teamOptions[num.Value];
                    // Team and free-for-all picks always send XYZ_NO_SPECIAL_PERMISSIONS as the
                    // loadout.
                    loadout = LoadoutData.XYZ_NO_SPECIAL_PERMISSIONS;
                }
                else
                {
                    b = soloTeams[num.Value];
                    loadout = LoadoutData.XYZ_NO_SPECIAL_PERMISSIONS;
                }
                SendTeamChoice(b, loadout);
                // Returning here skips the rest of this frame's handling, including the loadout
                // panel layout at the end.
                return;
            }
        }
        // Only the host changes the mode, and only before the game starts.
        if (GameContext.Session.Config.IsHost && !GameContext.Session.IsStarting)
        {
            modeDropdown.Update();
            int? num2 = modeDropdown.GetClickedIndex();
            if (num2 != null)
            {
                GameMode mode = modeOptions[num2.Value];
                // Picking Onslaught does not change the mode yet. It opens a notice screen, and
                // OnOnslaughtChosen applies the mode when that screen is triggered.
                if (mode == GameMode.Onslaught)
                {
                    EventBridge bridge = new EventBridge("Map Status", "Onslaught mode requires an external mod and is consequently disabled.", "You've been notified of the update already and we'll let you know when the mod becomes available.");
                    bridge.AddTriggered(OnOnslaughtChosen);
                    GameContext.GetGame().GetScreenManager().AddScreen(bridge, null);
                }
                else
                {
                    // A new mode applies its rules and then picks a matching map through
                    // ChangeMap.
                    GameState.Session.Mode = modeOptions[num2.Value];
                    GameState.Session.ApplyModeRules();
                    ChangeMap();
                }
                // Runs in both branches. In the Onslaught branch the mode has not changed yet at
                // this point.
                GameModeMenuScreen.SendSettings();
            }
        }
        // Clicks are only tested while both dropdowns are closed, so a click inside an open list
        // does not also press a button underneath it.
        if (teamDropdown.IsCollapsed() && (modeDropdown == null || modeDropdown.IsCollapsed()))
        {
            readyButton.HandleClick();
            if (readyButton.Toggled)
            {
                ToggleReady();
            }
            if (GameContext.Session.Config.IsHost && !GameContext.Session.IsStarting)
            {
                mapPreview.HandleClick();
                mapNameButton.HandleClick();
                settingsButton.HandleClick();
                // Both flags are cleared before the map selection screen is pushed, so one click
                // opens only one screen.
                if (mapNameButton.Toggled || mapPreview.Toggled)
                {
                    ClickableRegion nameButton = mapNameButton;
                    bool toggled = false;
                    mapPreview.Toggled = toggled;
                    nameButton.Toggled = toggled;
                    GameContext.GetGame().GetScreenManager().AddScreen(new MapSelectScreen(this), PlayerIndex.One);
                }
                if (settingsButton.Toggled)
                {
                    settingsButton.Toggled = false;
                    GameContext.GetGame().GetScreenManager().AddScreen(new GameModeMenuScreen(this), PlayerIndex.One);
                }
                // The ranked toggle exists only in sessions that are not local. Each click flips
                // IsRanked and sends the new settings at once.
                if (!GameContext.Session.Config.IsLocal)
                {
                    mapOrderToggle.HandleClick();
                    if (mapOrderToggle.Toggled)
                    {
                        mapOrderToggle.Toggled = false;
                        GameState.Session.IsRanked = !GameState.Session.IsRanked;
                        GameModeMenuScreen.SendSettings();
                    }
                }
            }
            // The vote sends leading byte 55 and the local team id on channel 31. IsScopeActive
            // then switches the vote box to its lighter colour in DrawMapPanel.
            if (GameContext.Session.IsTeamBased)
            {
                voteButton.HandleClick();
                if (voteButton.Toggled)
                {
                    NetOutgoingMessage netOutgoingMessage = GameContext.Session.CreateOutgoingMessage();
                    netOutgoingMessage.Write((byte)55);
                    netOutgoingMessage.Write(GameContext.Session.GetLocalTeamId());
                    GameContext.Session.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableOrdered, 31);
                    voteButton.Toggled = false;
                    GameContext.Session.IsScopeActive = true;
                }
            }
        }
        // Region i belongs to players[i]. An admin player is never kicked, even if their region
        // registers a click.
        if (GameContext.Session.GetLocalPlayer().IsAdmin || GameContext.Session.Config.IsHost)
        {
            for (int i = 0; i < kickButtons.Count; i++)
            {
                kickButtons[i].HandleClick();
                if (kickButtons[i].Toggled)
                {
                    if (!players[i].IsAdmin)
                    {
                        SendKickPlayer(players[i].PlayerId);
                    }
                    kickButtons[i].Toggled = false;
                }
            }
        }
        // Lock regions are only handled by the host in team modes. Each click sends the opposite
        // of that player's current lock state.
        if (GameContext.Session.Config.IsHost && GameState.Session.IsEnabledForMode())
        {
            for (int i = 0; i < lockButtons.Count; i++)
            {
                lockButtons[i].HandleClick();
                if (lockButtons[i].Toggled)
                {
                    SendLockState(players[i].PlayerId, !players[i].IsLocked);
                    lockButtons[i].Toggled = false;
                }
            }
        }
        UpdateLoadoutPanelLayout();
    }

    /// <summary>
    /// Places the SoundPlayer's message area inside loadoutArea and its input line inside the
    /// banner beside the "Loadout" label. Nothing happens while SoundPlayer is null.
    /// </summary>
    void UpdateLoadoutPanelLayout()
    {
        if (GameContext.SoundPlayer != null)
        {
            GameContext.SoundPlayer.Position = new Vector2((float)(loadoutArea.Left + 10), (float)loadoutArea.Top);
            GameContext.SoundPlayer.InputPosition = new Vector2((float)(loadoutBanner.X + 15), (float)(loadoutBanner.Y + 2));
            GameContext.SoundPlayer.SetSize(new Vector2((float)loadoutArea.Width, (float)loadoutArea.Height));
            GameContext.SoundPlayer.InputWidth = loadoutBanner.Width - 15;
        }
    }

    /// <summary>
    /// Rebuilds the button only when the measured width differs from the current width minus its
    /// 8-pixel padding. The Y position is kept. Example: a name measuring 120.6 truncates to 120,
    /// and a button width of 128 means no rebuild.
    /// </summary>
    internal void RefitNameButton()
    {
        float num = font.MeasureString(GameContext.Session.LocalPlayerName).X;
        if ((int)num != mapNameButton.Bounds.Width - 8)
        {
            mapNameButton = new ClickableRegion(mapPreview.Bounds.X, mapNameButton.Bounds.Y, (int)(num + 8f), (int)lineHeight);
        }
    }

    /// <summary>
    /// Chooses the option set: Race uses the loadout labels, team modes use the three team options,
    /// and anything else uses the two solo options. The first call creates the dropdown at (640,
    /// 388), 150 by 24, right-aligned under the map preview. Later calls only swap the options, and
    /// ProcessInput refreshes the header text.
    /// </summary>
    void RebuildTeamDropdown()
    {
        string[] array;
        string text;
        if (GameState.Session.Mode == GameMode.Race)
        {
            array = new string[raceLoadouts.Length];
            for (int i = 0; i < raceLoadouts.Length; i++)
            {
                array[i] = CategoryLabels.LoadoutLabels[(int)raceLoadouts[i]];
            }
            teamMode = TeamMode.Race;
            text = CategoryLabels.LoadoutLabels[(int)GameContext.Session.GetLocalPlayer().TeamIndex];
        }
        else if (GameState.Session.IsEnabledForMode())
        {
            array = new string[teamOptions.Length];
            for (int j = 0; j < teamOptions.Length; j++)
            {
                array[j] = CategoryLabels.TeamLabels[(int)teamOptions[j]];
            }
            teamMode = TeamMode.Teams;
            text = CategoryLabels.TeamLabels[(int)GameContext.Session.GetLocalPlayer().Team];
        }
        else
        {
            array = new string[soloTeams.Length];
            for (int k = 0; k < soloTeams.Length; k++)
            {
                array[k] = CategoryLabels.TeamLabels[(int)soloTeams[k]];
            }
            teamMode = TeamMode.FreeForAll;
            text = CategoryLabels.TeamLabels[(int)GameContext.Session.GetLocalPlayer().Team];
        }
        if (teamDropdown == null)
        {
            teamDropdown = new DropdownMenu(array, text, new Rectangle(mapPreview.Bounds.Right - 150, loadoutArea.Top - 32, 150, 24), false);
        }
        else
        {
            teamDropdown.SetOptions(array);
        }
        // Keeps the map order toggle left-aligned with the dropdown. The toggle is null until
        // LoadContent creates it.
        if (mapOrderToggle != null)
        {
            mapOrderToggle.Bounds.X = teamDropdown.GetBounds().X;
        }
    }

    /// <summary>
    /// Trims or extends both region lists until they have one entry per player. Only the kick
    /// list's count is compared, so both lists are always changed together. Example: 5 regions and
    /// 3 players removes 2 entries from index 3 in each list.
    /// </summary>
    void SyncPlayerButtons()
    {
        if (kickButtons.Count > players.Count)
        {
            kickButtons.RemoveRange(players.Count, kickButtons.Count - players.Count);
            lockButtons.RemoveRange(players.Count, lockButtons.Count - players.Count);
        }
        else if (kickButtons.Count < players.Count)
        {
            for (int i = kickButtons.Count; i < players.Count; i++)
            {
                kickButtons.Add(new ClickableRegion(HudSourceRects.ButtonCell.Width, HudSourceRects.ButtonCell.Height));
                lockButtons.Add(new ClickableRegion(HudSourceRects.ButtonCellHover.Width, HudSourceRects.ButtonCellHover.Height));
            }
        }
        FillMissingButtons();
    }

    /// <summary>
    /// Replaces any null entry with a fresh region sized from its atlas cell, so the per-index
    /// SetPosition and HandleClick calls always find a region.
    /// </summary>
    void FillMissingButtons()
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (kickButtons[i] == null)
            {
                kickButtons[i] = new ClickableRegion(HudSourceRects.ButtonCell.Width, HudSourceRects.ButtonCell.Height);
            }
            if (lockButtons[i] == null)
            {
                lockButtons[i] = new ClickableRegion(HudSourceRects.ButtonCellHover.Width, HudSourceRects.ButtonCellHover.Height);
            }
        }
    }

    /// <summary>
    /// Clears Toggled first so one press is handled once. On the host it then refuses to start,
    /// posting a message instead, when there are more living players than MaxPlayers, or when no
    /// map entry is found for ServerIndex while IsDead is false and Loadout is 0.
    /// </summary>
    void ToggleReady()
    {
        readyButton.Toggled = false;
        if (GameContext.Session.Config.IsHost)
        {
            if (GameContext.Session.CountLivingPlayers() > GameState.Session.MaxPlayers)
            {
                GameContext.SoundPlayer.AddMessage(ResourceStrings2.czr(), 255, new GameTime());
                return;
            }
            if (GameState2.ModPackages.Find(GameContext.Session.ServerIndex) == null && !GameContext.Session.IsDead && GameContext.Session.Loadout == 0)
            {
                GameContext.SoundPlayer.AddMessage(ResourceStrings2.bxl(), 255, new GameTime());
                return;
            }
        }
        // IsInvulnerable serves as the local ready flag here. It flips and is sent, except that an
        // already-ready player cannot un-ready once the session is starting.
        if (!GameContext.Session.GetLocalPlayer().IsInvulnerable || !GameContext.Session.IsStarting)
        {
            PlayerCharacter localPlayer = GameContext.Session.GetLocalPlayer();
            bool flag = !GameContext.Session.GetLocalPlayer().IsInvulnerable;
            localPlayer.IsInvulnerable = flag;
            SendReadyState(flag);
        }
        // Only a host that has not started yet goes on to launch the game.
        if (GameContext.Session.Config.IsHost && !GameContext.Session.IsStarting)
        {
            GameContext.HideMouse();
            // GameId stays -1 in local sessions, or when the stats request throws, because the
            // exception is caught and ignored.
            GameContext.Session.GameId = -1L;
            if (!GameContext.Session.Config.IsLocal)
            {
                try
                {
                    using (GameStatsClient gameStatsClient = new GameStatsClient(System.Configuration.ConfigurationManager.AppSettings["StatsAddress"], GameState2.GetClientDataPath()))
                    {
                        GameContext.Session.GameId = gameStatsClient.GetGameID(GameState2.ClientId);
                    }
                }
                catch (Exception)
                {
                }
            }
            // Any other player who is active (not eliminated or paused) and not ready makes the
            // host send a force start instead of a normal start. Example: the host plus two others
            // with one not ready sends the force-start message.
            foreach (PlayerCharacter other in GameContext.Session.Players.Values)
            {
                if (other.IsInvulnerable || other == GameContext.Session.GetLocalPlayer() || other.IsEliminated || other.IsPaused)
                {
                    continue;
                }
                SendForceStart();
                return;
            }
            SendStartGame();
        }
    }

    /// <summary>
    /// Payload: leading byte 29, the target player id cut to its low 8 bits, then the new lock
    /// state. Sent reliable-ordered on channel 8.
    /// </summary>
    void SendLockState(int playerId, bool locked)
    {
        NetOutgoingMessage netOutgoingMessage = GameContext.Session.CreateOutgoingMessage();
        netOutgoingMessage.Write((byte)29);
        netOutgoingMessage.Write((byte)playerId);
        netOutgoingMessage.Write(locked);
        GameContext.Session.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableOrdered, 8);
    }

    /// <summary>
    /// Payload: leading byte 30, the sender's team id, then the target player id as a byte. Sent on
    /// channel 9.
    /// </summary>
    void SendKickPlayer(int playerId)
    {
        NetOutgoingMessage netOutgoingMessage = GameContext.Session.CreateOutgoingMessage();
        netOutgoingMessage.Write((byte)30);
        netOutgoingMessage.Write(GameContext.Session.GetLocalTeamId());
        netOutgoingMessage.Write((byte)playerId);
        GameContext.Session.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableOrdered, 9);
    }

    /// <summary>
    /// Payload: leading byte 14, the local team id, then the ready flag. Sent on channel 5.
    /// </summary>
    void SendReadyState(bool ready)
    {
        NetOutgoingMessage netOutgoingMessage = GameContext.Session.CreateOutgoingMessage();
        netOutgoingMessage.Write((byte)14);
        netOutgoingMessage.Write(GameContext.Session.GetLocalTeamId());
        netOutgoingMessage.Write(ready);
        GameContext.Session.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableOrdered, 5);
    }

    /// <summary>
    /// Writes team and loadout as single bytes. ReliableSequenced in Lidgren drops an older choice
    /// that arrives after a newer one, so rapid changes settle on the latest.
    /// </summary>
    void SendTeamChoice(Team team, LoadoutData loadout)
    {
        NetOutgoingMessage netOutgoingMessage = GameContext.Session.CreateOutgoingMessage();
        netOutgoingMessage.Write((byte)16);
        netOutgoingMessage.Write(GameContext.Session.GetLocalTeamId());
        netOutgoingMessage.Write((byte)team);
        netOutgoingMessage.Write((byte)loadout);
        netOutgoingMessage.Write(true);
        GameContext.Session.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableSequenced, 31);
    }

    /// <summary>
    /// Same payload as SendStartGame (team id, GameId, ServerIndex) except for the leading byte 58.
    /// ToggleReady chooses between the two.
    /// </summary>
    void SendForceStart()
    {
        NetOutgoingMessage netOutgoingMessage = GameContext.Session.CreateOutgoingMessage();
        netOutgoingMessage.Write((byte)58);
        netOutgoingMessage.Write(GameContext.Session.GetLocalTeamId());
        netOutgoingMessage.Write(GameContext.Session.GameId);
        netOutgoingMessage.Write(GameContext.Session.ServerIndex);
        GameContext.Session.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableOrdered, 15);
    }

    void SendStartGame()
    {
        NetOutgoingMessage netOutgoingMessage = GameContext.Session.CreateOutgoingMessage();
        netOutgoingMessage.Write((byte)37);
        netOutgoingMessage.Write(GameContext.Session.GetLocalTeamId());
        netOutgoingMessage.Write(GameContext.Session.GameId);
        netOutgoingMessage.Write(GameContext.Session.ServerIndex);
        GameContext.Session.SendMessage(netOutgoingMessage, NetDeliveryMethod.ReliableOrdered, 15);
    }

    /// <summary>
    /// Uses two batches. The first fills the screen black and draws the background scrolled by 5
    /// units per second of game time. The second uses point sampling so atlas sprites keep sharp
    /// pixels.
    /// </summary>
    internal void Draw(SpriteBatch spriteBatch, GameTime gameTime)
    {
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null);
        spriteBatch.Draw(SpriteHelper.GetPixelTexture(), new Rectangle(0, 0, 1280, 720), Color.Black);
        var totalGameTime = gameTime.TotalGameTime;
        SpriteHelper.DrawBackground(spriteBatch, (float)totalGameTime.TotalSeconds * 5f);
        spriteBatch.End();
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, SamplerState.PointClamp, null, null);
        spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(19, 0, 4, 720), HudSourceRects.IconSmallStrip, Color.Lime);
        SpriteHelper.DrawSelectionFrame(spriteBatch, new Rectangle(51, 30, 1177, 20), true, true);
        spriteBatch.DrawString(font, GameContext.Session.Config.ServerName, new Vector2(60f, 30f), Color.White);
        SpriteHelper.DrawRightAlignedString(spriteBatch, font, CategoryLabels.GameModeNames[(int)GameState.Session.Mode], new Vector2(1220f, 30f), Color.White, null);//game mode
        // The team dropdown is drawn after the panels so its open list overlaps them.
        DrawPlayerSlots(spriteBatch);
        DrawMapPanel(spriteBatch);
        DrawMapControls(spriteBatch);
        DrawSettingsPanel(spriteBatch);
        // A locked player gets no team control at all. With randomized teams a fixed label is
        // drawn in its place.
        if (!GameContext.Session.GetLocalPlayer().IsLocked)
        {
            if (!GameState.Session.RandomizedTeams)
            {
                teamDropdown.Draw(spriteBatch, font, Color.ForestGreen, (InputBindings.ActivePlayer != InputMode.Lost && focus == ControlFocus.TeamDropdown && teamDropdown.IsCollapsed()) ? Color.Green : Color.Black, Color.White);
            }
            else
            {
                spriteBatch.DrawString(font, ResourceStrings2.crv(), teamDropdown.GetPosition(), Color.White);
            }
        }
        DrawReadyButton(spriteBatch);
        spriteBatch.End();
    }

    /// <summary>
    /// Shown only when the session is not team based. It is green when the local player is ready,
    /// when the button is hovered with input enabled and the team list closed, or when the button
    /// has pad focus.
    /// </summary>
    void DrawReadyButton(SpriteBatch spriteBatch)
    {
        if (!GameContext.Session.IsTeamBased)
        {
            SpriteHelper.DrawShadowedRect(spriteBatch, readyButton.Bounds, (GameContext.Session.GetLocalPlayer().IsInvulnerable || ((readyButton.IsHovered() && inputEnabled && teamDropdown.IsCollapsed()) || (InputBindings.ActivePlayer != InputMode.Lost && focus == ControlFocus.ReadyButton))) ? Color.DarkGreen : Color.Black, Color.White);//ready button
            if (GameContext.Session.Config.IsHost)
            {
                // True when every other active player is ready. The host's label depends on it,
                // and it uses the same test ToggleReady uses to choose force start.
                bool flag = true;
                foreach (PlayerCharacter player in GameContext.Session.Players.Values)
                {
                    if (player.IsEliminated || player.IsPaused || player == GameContext.Session.GetLocalPlayer() || player.IsInvulnerable)
                    {
                        continue;
                    }
                    flag = false;
                    break;
                }
                SpriteHelper.DrawCenteredString(spriteBatch, font, flag ? ResourceStrings2.cxp() : ResourceStrings2.ccc(), new Vector2((float)readyButton.Bounds.Center.X, (float)readyButton.Bounds.Center.Y), Color.White, null);//ready button text
            }
            else
            {
                SpriteHelper.DrawCenteredString(spriteBatch, font, ResourceStrings2.csf(), new Vector2((float)readyButton.Bounds.Center.X, (float)readyButton.Bounds.Center.Y), Color.White, null);//ready button text
            }
        }
    }

    /// <summary>
    /// Calls SyncPlayerButtons again so the region indices used below are valid even if the player
    /// list changed since ProcessInput. Without team play, drawn players alternate columns: count 0
    /// goes left at row 0 (y 57), count 1 goes right at row 0, and count 2 goes left at row 1 (y
    /// 97). Paused and eliminated players take no slot.
    /// </summary>
    void DrawPlayerSlots(SpriteBatch spriteBatch)
    {
        int num = 0;
        SyncPlayerButtons();
        if (!GameState.Session.IsEnabledForMode())
        {
            for (int i = 0; i < players.Count; i++)
            {
                PlayerCharacter player = players[i];
                if (player.IsPaused)
                {
                    continue;
                }
                if (player.IsEliminated)
                {
                    continue;
                }
                Color color;
                if (GameState.Session.Mode == GameMode.Race)
                {
                    color = player.GetRaceColor();
                }
                else
                {
                    color = (player.Team == Team.XYZ_Spectator) ? player.GetNameColor() : Color.Lime;
                }
                Vector2 vector;
                bool flag;
                if (num % 2 == 0)
                {
                    SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(40, (num / 2 * slotSize.Y) + 57, slotSize.X, slotSize.Y), 4, 4, color, HudSourceRects.SlotSquareLarge); //background
                    // A left slot's anchor is its left edge at x 40. A right slot's anchor is its
                    // right edge at x 1240, which is why right-side offsets below are negative.
                    vector = new Vector2(40f, (float)((num / 2 * slotSize.Y) + 57));
                    flag = false;
                }
                else
                {
                    SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(1280 - slotSize.X - 40, (num / 2 * slotSize.Y) + 57, slotSize.X, slotSize.Y), 4, 4, color, HudSourceRects.SlotSquareLarge); //background
                    vector = new Vector2(1240f, (float)((num / 2 * slotSize.Y) + 57));
                    flag = true;
                }
                if (player != GameContext.Session.GetLocalPlayer() && !player.IsAdmin)
                {
                    if (GameContext.Session.Config.IsHost || GameContext.Session.GetLocalPlayer().IsAdmin)
                    {
                        // The region index is the player's list index i, not the slot count num,
                        // so it matches the player that ProcessInput kicks.
                        DrawKickButton(spriteBatch, vector, flag, i);
                    }
                }
                if (!GameContext.Session.IsTeamBased)
                {
                    DrawReadyMark(spriteBatch, player.IsInvulnerable, vector, flag);
                }
                // Local sessions show the raw profile name. Other sessions pass it through
                // GameSession.FormatPlayerName.
                string text = GameContext.Session.Config.IsLocal ? player.Profile.Name : GameSession.FormatPlayerName(player.Profile.Name, true);
                if (flag)
                {
                    SpriteHelper.DrawRightAlignedString(spriteBatch, font, text, vector + new Vector2((float)(-2 * HudSourceRects.ButtonCellAlt.Width), 0f), ChatLayout.GetNameColor(player.Profile.Name), Color.Black);
                    // On the right side the signal bars sit to the left of the name, one more cell
                    // beyond the name's measured width.
                    DrawSignal(spriteBatch, player.PlayerId, vector + new Vector2((float)(-3 * HudSourceRects.ButtonCellAlt.Width) - font.MeasureString(text).X, 5f));
                }
                else
                {
                    SpriteHelper.DrawOutlinedString(spriteBatch, font, text, vector + new Vector2((float)(2 * HudSourceRects.ButtonCellAlt.Width), 0f), ChatLayout.GetNameColor(player.Profile.Name), Color.Black);
                    DrawSignal(spriteBatch, player.PlayerId, vector + new Vector2((float)HudSourceRects.ButtonCellAlt.Width, 5f));
                }
                if (player.emq != -1 && GameState.Session.IsRanked)
                {
                    DrawBuildInfo(spriteBatch, player, vector, flag);
                }
                num++;
            }
            // Fills the remaining slots up to 16 (eight rows per column) with empty lime frames.
            for (; num < 16; num++)
            {
                if (num % 2 == 0)
                {
                    SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(40, (num / 2 * slotSize.Y) + 57, slotSize.X, slotSize.Y), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge); //background
                }
                else
                {
                    SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(1280 - slotSize.X - 40, (num / 2 * slotSize.Y) + 57, slotSize.X, slotSize.Y), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge); //background
                }
            }
            return;
        }
        // Red players fill the left column from the top and blue players fill the right column
        // from the top. Everyone else fills upward from row 7 on one side. The team counts include
        // paused and eliminated players even though those players are not drawn.
        int redRow = 0;
        int blueRow = 0;
        int unassigned = 0;
        int rightExtra = 0;
        int leftExtra = 0;
        int redCount = 0;
        int blueCount = 0;
        foreach (PlayerCharacter player in players)
        {
            if (player.Team == Team.XYZ_Red)
            {
                redCount++;
            }
            else if (player.Team == Team.XYZ_Blue)
            {
                blueCount++;
            }
        }
        for (int j = 0; j < players.Count; j++)
        {
            PlayerCharacter player = players[j];
            if (player.IsEliminated || player.IsPaused)
            {
                continue;
            }
            Vector2 vector2;
            bool flag2;
            if (player.Team == Team.XYZ_Red)
            {
                SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(40, (redRow * slotSize.Y) + 57, slotSize.X, slotSize.Y), 4, 4, player.GetNameColor(), HudSourceRects.SlotSquareLarge); //background
                vector2 = new Vector2(40f, (float)((redRow * slotSize.Y) + 57));
                flag2 = false;
            }
            else if (player.Team == Team.XYZ_Blue)
            {
                SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(1280 - slotSize.X - 40, (blueRow * slotSize.Y) + 57, slotSize.X, slotSize.Y), 4, 4, player.GetNameColor(), HudSourceRects.SlotSquareLarge); //background
                vector2 = new Vector2(1240f, (float)((blueRow * slotSize.Y) + 57));
                flag2 = true;
            }
            else if ((unassigned % 2 == 0 && (unassigned / 2) + blueCount < 8) || ((unassigned + 1) / 2) + redCount >= 8)
            {
                rightExtra++;
                SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(1280 - slotSize.X - 40, ((8 - rightExtra) * slotSize.Y) + 57, slotSize.X, slotSize.Y), 4, 4, player.GetNameColor(), HudSourceRects.SlotSquareLarge); //background
                vector2 = new Vector2(1240f, (float)((slotSize.Y * (8 - rightExtra)) + 57));
                flag2 = true;
            }
            else
            {
                leftExtra++;
                SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(40, ((8 - leftExtra) * slotSize.Y) + 57, slotSize.X, slotSize.Y), 4, 4, player.GetNameColor(), HudSourceRects.SlotSquareLarge); //background
                vector2 = new Vector2(40f, (float)((slotSize.Y * (8 - leftExtra)) + 57));
                flag2 = false;
            }
            if (player != GameContext.Session.GetLocalPlayer() && !player.IsAdmin)
            {
                if (GameContext.Session.Config.IsHost || GameContext.Session.GetLocalPlayer().IsAdmin)
                {
                    DrawKickButton(spriteBatch, vector2, flag2, j);
                }
            }
            if (!GameContext.Session.IsTeamBased)
            {
                DrawReadyMark(spriteBatch, player.IsInvulnerable, vector2, flag2);
            }
            // Positions every player's lock region; DrawLockButton only stores the position on the
            // host.
            DrawLockButton(spriteBatch, player.IsLocked, vector2, flag2, j);
            string text2 = GameContext.Session.Config.IsLocal ? player.Profile.Name : GameSession.FormatPlayerName(player.Profile.Name, true);
            if (flag2)
            {
                SpriteHelper.DrawRightAlignedString(spriteBatch, font, text2, vector2 + new Vector2((float)(-2 * HudSourceRects.ButtonCellAlt.Width), 0f), ChatLayout.GetNameColor(player.Profile.Name), Color.Black);
                DrawSignal(spriteBatch, player.PlayerId, vector2 + new Vector2((float)(-3 * HudSourceRects.ButtonCellAlt.Width) - font.MeasureString(text2).X, 5f));
            }
            else
            {
                SpriteHelper.DrawOutlinedString(spriteBatch, font, text2, vector2 + new Vector2((float)(2 * HudSourceRects.ButtonCellAlt.Width), 0f), ChatLayout.GetNameColor(player.Profile.Name), Color.Black);
                DrawSignal(spriteBatch, player.PlayerId, vector2 + new Vector2((float)HudSourceRects.ButtonCellAlt.Width, 5f));
            }
            if (player.emq != -1 && GameState.Session.IsRanked)
            {
                DrawBuildInfo(spriteBatch, player, vector2, flag2);
            }
            if (player.Team == Team.XYZ_Red)
            {
                redRow++;
            }
            else if (player.Team == Team.XYZ_Blue)
            {
                blueRow++;
            }
            else
            {
                unassigned++;
            }
        }
        // Empty slots are filled in team colours down to the rows taken by unassigned players from
        // the bottom.
        for (; redRow < 8 - leftExtra; redRow++)
        {
            SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(40, (redRow * slotSize.Y) + 57, slotSize.X, slotSize.Y), 4, 4, Color.Red, HudSourceRects.SlotSquareLarge); //background
        }
        for (; blueRow < 8 - rightExtra; blueRow++)
        {
            SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(1280 - slotSize.X - 40, (blueRow * slotSize.Y) + 57, slotSize.X, slotSize.Y), 4, 4, Color.Blue, HudSourceRects.SlotSquareLarge); //background
        }
    }

    void DrawSignal(SpriteBatch spriteBatch, byte playerId, Vector2 position)
    {
        SignalBarsRenderer.DrawSignalBars(spriteBatch, playerId, position);
    }

    /// <summary>
    /// When IsDead is set or Loadout is non-zero, the preview shows text instead of a thumbnail:
    /// MaxPlayers and MaxTeamSize on separate lines, plus one more line while dead.
    /// </summary>
    void DrawMapPanel(SpriteBatch spriteBatch)
    {
        SpriteHelper.FillRect(spriteBatch, mapPreview.Bounds, Color.Black);//map > background
        if (GameContext.Session.IsDead || GameContext.Session.Loadout != 0)
        {
            string text = GameContext.Session.MaxPlayers + "\n" + GameContext.Session.MaxTeamSize;
            if (GameContext.Session.IsDead)
            {
                text = text + "\n" + (GameContext.Session.IsRespawning ? ResourceStrings.ResolveString(474048871) : ResourceStrings.ResolveString(474048861));
            }
            string text2;
            if (GameContext.Session.IsDead)
            {
                text2 = (GameContext.Session.HasPendingRespawn ? ResourceStrings2.cqa() : ResourceStrings2.byi());
            }
            else
            {
                text2 = CategoryLabels.ColorLabels[(int)GameContext.Session.Loadout];
            }
            SpriteHelper.DrawOutlinedString(spriteBatch, font, GameContext.WithSuffix(text2) + text, new Vector2((float)(mapPreview.Bounds.Left + 50), (float)(mapPreview.Bounds.Bottom - 25)), Color.White, Color.DarkGreen);
        }
        else if (MapImages.ContainsKey(GameContext.Session.ServerIndex))
        {
            spriteBatch.Draw(MapImages[GameContext.Session.ServerIndex], mapPreview.Bounds, Color.White);//map > thumbnail
        }
        MapInfo map = GameState2.ModPackages.Find(GameContext.Session.ServerIndex);
        // The header strip showing the map's MinPlayers and MaxPlayers appears only for a known
        // map whose MinPlayers is not -1.
        if (map != null && map.MinPlayers != -1)
        {
            SpriteHelper.FillRect(spriteBatch, new Rectangle(mapPreview.Bounds.Left, mapPreview.Bounds.Top, mapPreview.Bounds.Width, 24), Color.Black * 0.5f);
            SpriteHelper.DrawCenteredString(spriteBatch, font, string.Concat(new object[]
            {
                GameContext.WithSuffix(ResourceStrings2.cyf()), map.MinPlayers, ": ", map.MaxPlayers
            }), new Vector2((float)mapPreview.Bounds.Center.X, (float)(mapPreview.Bounds.Top + 10)), Color.White, Color.DarkGreen);
        }
        if (GameContext.Session.IsTeamBased)
        {
            // The vote box is drawn dark until the local vote is cast (IsScopeActive) and faint
            // grey after.
            spriteBatch.Draw(SpriteHelper.GetPixelTexture(), voteButton.Bounds, (!GameContext.Session.IsScopeActive) ? new Color(0, 0, 0, 192) : new Color(128, 128, 128, 64));
            if (GameContext.Session.IsRunning)
            {
                string text3 = string.Concat(new object[]
                {
                    GameContext.Session.SelectedSlot, "/", (int)((float)GameContext.Session.CountLivingPlayers() * 0.5f + 1f)
                });
                SpriteHelper.DrawOutlinedString(spriteBatch, font, ResourceStrings2.cwq() + @"/" + text3, new Vector2((float)voteButton.GetPosition().X + 20f, (float)voteButton.GetPosition().Y + voteButton.GetHeight() / 2), Color.WhiteSmoke, Color.Black);
            }
            else
            {
                SpriteHelper.DrawOutlinedString(spriteBatch, font, ResourceStrings2.czz(), new Vector2((float)voteButton.GetPosition().X + 20f, (float)voteButton.GetPosition().Y + voteButton.GetHeight() / 2), Color.WhiteSmoke, Color.Black);
            }
        }
        // Lime border lines along the top and left of the loadout area, then the "Loadout" banner
        // above it.
        spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(40, loadoutArea.Top - 4, loadoutArea.Right - 40, 4), HudSourceRects.IconTinyStrip, Color.Lime);//boundary > top
        spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(loadoutArea.Left - 4, loadoutArea.Top, 3, loadoutArea.Height), HudSourceRects.IconSmallStrip, Color.Lime);//boundary > left
        SpriteHelper.DrawSelectionFrame(spriteBatch, loadoutBanner, true, false);//boundary banner
        spriteBatch.DrawString(font, "Loadout", new Vector2((float)(loadoutBanner.X + 5), (float)(loadoutBanner.Y + 2)), Color.White);//boundary banner
    }

    void DrawMapControls(SpriteBatch spriteBatch)
    {
        // Only the host gets the clickable frame around the map name. Everyone sees the name
        // itself.
        if (GameContext.Session.Config.IsHost)
        {
            SpriteHelper.DrawShadowedRect(spriteBatch, mapNameButton.Bounds, (mapNameButton.IsHovered() && inputEnabled && teamDropdown.IsCollapsed()) || (InputBindings.ActivePlayer != InputMode.Lost && focus == ControlFocus.MapButton) ? Color.DarkGreen : Color.Black, Color.White);
        }
        SpriteHelper.DrawCenteredString(spriteBatch, font, GameContext.Session.LocalPlayerName, new Vector2((float)mapNameButton.Bounds.Center.X, (float)mapNameButton.Bounds.Center.Y), Color.White, null);
        int num = 0;
        // Counts players who are neither eliminated nor paused, shown against the session's
        // MaxPlayers.
        foreach (PlayerCharacter player in GameContext.Session.Players.Values)
        {
            if (player.IsEliminated)
            {
                continue;
            }
            if (!player.IsPaused)
            {
                num++;
            }
        }
        spriteBatch.DrawString(font, GameContext.WithSuffix(ResourceStrings2.cpn()) + num + "/" + GameState.Session.MaxPlayers, new Vector2((float)mapPreview.Bounds.Left, (float)mapPreview.Bounds.Bottom + 12 + lineHeight), Color.White);//player counter
        // The ranked toggle is hidden in local sessions and in Onslaught. Its hover test checks
        // IsHost first, so on a non-host modeDropdown is never read.
        if (!GameContext.Session.Config.IsLocal && GameState.Session.Mode != GameMode.Onslaught)
        {
            if ((GameContext.Session.Config.IsHost && mapOrderToggle.IsHovered() && teamDropdown.IsCollapsed() && modeDropdown.IsCollapsed()) || (InputBindings.ActivePlayer != InputMode.Lost && focus == ControlFocus.MapOrderToggle))
            {
                SpriteHelper.FillRect(spriteBatch, mapOrderToggle.Bounds, Color.Gray * 0.5f);
            }
            spriteBatch.DrawString(font, GameContext.WithSuffix(ResourceStrings2.crz()), new Vector2(mapOrderToggle.GetPosition().X, mapOrderToggle.GetPosition().Y + 3f), Color.White);
            // The icon shows the state: ButtonCellAlt when ranked, ButtonCellPressed when not.
            if (GameState.Session.IsRanked)
            {
                spriteBatch.Draw(SpriteHelper.atlasTexture, new Vector2((float)(mapOrderToggle.Bounds.Right - 20), mapOrderToggle.GetPosition().Y + 5f), new Rectangle?(HudSourceRects.ButtonCellAlt), Color.White);
                return;
            }
            spriteBatch.Draw(SpriteHelper.atlasTexture, new Vector2((float)(mapOrderToggle.Bounds.Right - 20), mapOrderToggle.GetPosition().Y + 5f), new Rectangle?(HudSourceRects.ButtonCellPressed), Color.White);
        }
    }

    /// <summary>
    /// Lays out rows from (settingsPanel.X + 8, Y + 10), with labels on the left and values
    /// right-aligned 8 pixels from the panel's right edge. Every row that is drawn moves both
    /// columns down by lineHeight, so hidden rows leave no gap.
    /// </summary>
    void DrawSettingsPanel(SpriteBatch spriteBatch)
    {
        Vector2 vector = new Vector2((float)(settingsPanel.X + 8), (float)(settingsPanel.Y + 10));
        Vector2 vector2 = new Vector2((float)(settingsPanel.Right - 8), (float)(settingsPanel.Y + 10));
        MapInfo map = GameState2.ModPackages.Find(GameContext.Session.ServerIndex);
        if (modeDropdown != null)
        {
            modeDropdown.Draw(spriteBatch, font, Color.ForestGreen, (InputBindings.ActivePlayer != InputMode.Lost && focus == ControlFocus.GameModeDropdown && modeDropdown.IsCollapsed()) ? Color.Green : Color.Black, Color.White);
        }
        else
        {
            spriteBatch.DrawString(font, CategoryLabels.GameModeNames[(int)GameState.Session.Mode], vector, Color.White);
        }
        SpriteHelper.DrawArrow(spriteBatch, new Rectangle((int)vector.X + 3, (int)vector.Y, 0, (int)lineHeight));
        vector.Y += lineHeight;
        vector2.Y += lineHeight;
        // The time limit and score limit arrays are indexed by the mode's integer value. Spleef
        // uses a different label for its time row.
        if (GameState.Session.IsTimed)
        {
            spriteBatch.DrawString(font, (GameState.Session.Mode == GameMode.Spleef) ? GameContext.WithSuffix(ResourceStrings2.cun()) : GameContext.WithSuffix(ResourceStrings2.ckd()), vector, Color.White);
            SpriteHelper.DrawRightAlignedString(spriteBatch, font, GameState.Session.TimeLimits[(int)GameState.Session.Mode].ToString(), vector2, Color.White, null);
            SpriteHelper.DrawArrow(spriteBatch, new Rectangle((int)vector.X + 3, (int)vector.Y, 0, (int)lineHeight));
            vector.Y += lineHeight;
            vector2.Y += lineHeight;
        }
        // The score limit row is skipped for every mode listed here.
        if (GameState.Session.Mode != GameMode.SiegeMode && GameState.Session.Mode != GameMode.LavaSurvival && GameState.Session.Mode != GameMode.Onslaught && GameState.Session.Mode != GameMode.FreeBuild && GameState.Session.Mode != GameMode.HideAndACeek && GameState.Session.Mode != GameMode.MeteorSurvival)
        {
            spriteBatch.DrawString(font, GameContext.WithSuffix(ResourceStrings2.cuw()), vector, Color.White);
            SpriteHelper.DrawRightAlignedString(spriteBatch, font, GameState.Session.ScoreLimits[(int)GameState.Session.Mode].ToString(), vector2, Color.White, null);
            SpriteHelper.DrawArrow(spriteBatch, new Rectangle((int)vector.X + 3, (int)vector.Y, 0, (int)lineHeight));
            vector.Y += lineHeight;
            vector2.Y += lineHeight;
        }
        // The prep time row shows for Onslaught and HideAndACeek, and for Capture the Flag or
        // Siege only when the current map allows a prep phase.
        if (GameState.Session.Mode == GameMode.Onslaught || GameState.Session.Mode == GameMode.HideAndACeek || (map != null && map.AllowsPrepPhase && (GameState.Session.Mode == GameMode.CaptureTheFlag || GameState.Session.Mode == GameMode.SiegeMode)))
        {
            spriteBatch.DrawString(font, GameContext.WithSuffix(ResourceStrings2.cqi()), vector, Color.White);
            SpriteHelper.DrawRightAlignedString(spriteBatch, font, GameState.Session.PrepTimeMinutes.ToString(), vector2, Color.White, null);
            SpriteHelper.DrawArrow(spriteBatch, new Rectangle((int)vector.X + 3, (int)vector.Y, 0, (int)lineHeight));
            vector.Y += lineHeight;
            vector2.Y += lineHeight;
        }
        // Two switch rows follow. Each shows ButtonCellAlt when its setting is on and
        // ButtonCellPressed when off, and Race gives the first row a different label.
        spriteBatch.DrawString(font, GameContext.WithSuffix((GameState.Session.Mode == GameMode.Race) ? ResourceStrings2.cpu() : ResourceStrings2.cfs()), vector, Color.White);
        spriteBatch.Draw(SpriteHelper.atlasTexture, new Vector2(vector2.X - HudSourceRects.ButtonCellAlt.Width, vector2.Y), new Rectangle?(GameState.Session.IsHideMode ? HudSourceRects.ButtonCellAlt : HudSourceRects.ButtonCellPressed), Color.White);
        SpriteHelper.DrawArrow(spriteBatch, new Rectangle((int)vector.X + 3, (int)vector.Y, 0, (int)lineHeight));
        vector.Y += lineHeight;
        vector2.Y += lineHeight;
        spriteBatch.DrawString(font, GameContext.WithSuffix(ResourceStrings2.bxd()), vector, Color.White);
        spriteBatch.Draw(SpriteHelper.atlasTexture, new Vector2(vector2.X - HudSourceRects.ButtonCellAlt.Width, vector2.Y), new Rectangle?(GameState.Session.DestructionEnabled ? HudSourceRects.ButtonCellAlt : HudSourceRects.ButtonCellPressed), Color.White);
        SpriteHelper.DrawArrow(spriteBatch, new Rectangle((int)vector.X + 3, (int)vector.Y, 0, (int)lineHeight));
        vector.Y += lineHeight;
        vector2.Y += lineHeight;
        if (GameContext.Session.Config.IsHost)
        {
            SpriteHelper.DrawSelectionFrame(spriteBatch, settingsButton.Bounds, (settingsButton.IsHovered() && inputEnabled && teamDropdown.IsCollapsed()) || (InputBindings.ActivePlayer != InputMode.Lost && focus == ControlFocus.SettingsButton), true);
            SpriteHelper.DrawCenteredString(spriteBatch, font, ResourceStrings2.btn(), new Vector2((float)settingsButton.Bounds.Center.X, (float)settingsButton.Bounds.Center.Y), Color.White, null);
        }
    }

    /// <summary>
    /// A ready player gets a green ButtonCellAlt mark. A player who is not ready gets a
    /// ButtonCellPressed mark at 20% white. On a left slot the mark sits two cells in from the
    /// slot's right end; on a right slot it sits one cell in from the slot's left end. The mark is
    /// centred vertically using the ButtonCellDisabled height.
    /// </summary>
    void DrawReadyMark(SpriteBatch spriteBatch, bool ready, Vector2 position, bool alignRight)
    {
        if (ready)
        {
            if (alignRight)
            {
                spriteBatch.Draw(SpriteHelper.atlasTexture, position + new Vector2((float)(-slotSize.X + HudSourceRects.ButtonCellAlt.Width), (float)((slotSize.Y - HudSourceRects.ButtonCellDisabled.Height) / 2)), new Rectangle?(HudSourceRects.ButtonCellAlt), Color.Green);
                return;
            }
            spriteBatch.Draw(SpriteHelper.atlasTexture, position + new Vector2((float)(slotSize.X - 2 * HudSourceRects.ButtonCellAlt.Width), (float)((slotSize.Y - HudSourceRects.ButtonCellDisabled.Height) / 2)), new Rectangle?(HudSourceRects.ButtonCellAlt), Color.Green);
            return;
        }
        if (alignRight)
        {
            spriteBatch.Draw(SpriteHelper.atlasTexture, position + new Vector2((float)(-slotSize.X + HudSourceRects.ButtonCellPressed.Width), (float)((slotSize.Y - HudSourceRects.ButtonCellDisabled.Height) / 2)), new Rectangle?(HudSourceRects.ButtonCellPressed), Color.White * 0.2f);
            return;
        }
        spriteBatch.Draw(SpriteHelper.atlasTexture, position + new Vector2((float)(slotSize.X - 2 * HudSourceRects.ButtonCellPressed.Width), (float)((slotSize.Y - HudSourceRects.ButtonCellDisabled.Height) / 2)), new Rectangle?(HudSourceRects.ButtonCellPressed), Color.White * 0.2f);
    }

    /// <summary>
    /// Draws the kick icon three cells in from the slot's right end (left column) or two cells in
    /// from its left end (right column). The same point goes into kickButtons[index], so the region
    /// ProcessInput tests is where the icon appears.
    /// </summary>
    void DrawKickButton(SpriteBatch spriteBatch, Vector2 position, bool alignRight, int index)
    {
        Vector2 vector;
        if (alignRight)
        {
            vector = position + new Vector2((float)(-(float)slotSize.X) + 2 * (float)HudSourceRects.ButtonCell.Width, (float)((slotSize.Y - HudSourceRects.ButtonCellDisabled.Height) / 2));
            spriteBatch.Draw(SpriteHelper.atlasTexture, vector, new Rectangle?(HudSourceRects.ButtonCell), Color.OrangeRed);
        }
        else
        {
            vector = position + new Vector2((float)slotSize.X - 3 * HudSourceRects.ButtonCell.Width, (float)((slotSize.Y - HudSourceRects.ButtonCellDisabled.Height) / 2));
            spriteBatch.Draw(SpriteHelper.atlasTexture, vector, new Rectangle?(HudSourceRects.ButtonCell), Color.OrangeRed);
        }
        kickButtons[index].SetPosition(vector);
    }

    /// <summary>
    /// Placed one cell further in than the kick icon. A locked player shows a red ButtonCellHover
    /// icon; otherwise a GreenYellow ButtonCellDisabled icon. Only the host positions the region,
    /// matching the host-only lock handling in ProcessInput.
    /// </summary>
    void DrawLockButton(SpriteBatch spriteBatch, bool locked, Vector2 position, bool alignRight, int index)
    {
        Vector2 vector;
        if (locked)
        {
            if (alignRight)
            {
                vector = position + new Vector2((float)(-(float)slotSize.X) + 3 * (float)HudSourceRects.ButtonCellHover.Width, (float)((slotSize.Y - HudSourceRects.ButtonCellDisabled.Height) / 2));
            }
            else
            {
                vector = position + new Vector2((float)slotSize.X - 4 * HudSourceRects.ButtonCellHover.Width, (float)((slotSize.Y - HudSourceRects.ButtonCellDisabled.Height) / 2));
            }
            spriteBatch.Draw(SpriteHelper.atlasTexture, vector, new Rectangle?(HudSourceRects.ButtonCellHover), Color.Red);
        }
        else
        {
            if (alignRight)
            {
                vector = position + new Vector2((float)(-(float)slotSize.X) + 3 * (float)HudSourceRects.ButtonCellDisabled.Width, (float)((slotSize.Y - HudSourceRects.ButtonCellDisabled.Height) / 2));
            }
            else
            {
                vector = position + new Vector2((float)slotSize.X - 4 * HudSourceRects.ButtonCellDisabled.Width, (float)((slotSize.Y - HudSourceRects.ButtonCellDisabled.Height) / 2));
            }
            spriteBatch.Draw(SpriteHelper.atlasTexture, vector, new Rectangle?(HudSourceRects.ButtonCellDisabled), Color.GreenYellow);
        }
        if (GameContext.Session.Config.IsHost)
        {
            lockButtons[index].SetPosition(vector);
        }
    }

    /// <summary>
    /// Draws "B" followed by emq and a pair of numbers, one cell height below the name row. Without
    /// team play the pair comes from ChunkSizes; with it, from ChunkOffsets. Nothing is drawn in
    /// Onslaught or when the player has no entry.
    /// </summary>
    void DrawBuildInfo(SpriteBatch spriteBatch, PlayerCharacter player, Vector2 position, bool alignRight)
    {
        if (GameState.Session.Mode == GameMode.Onslaught)
        {
            return;
        }
        if (!GameState.Session.IsEnabledForMode() && GameContext.Session.ChunkSizes.ContainsKey(player.PlayerId))
        {
            Tuple<int, int> tuple = GameContext.Session.ChunkSizes[player.PlayerId];
            string text = string.Format("B{0}: {1}/{2}", player.emq, tuple.Item1, tuple.Item2);
            if (alignRight)
            {
                SpriteHelper.DrawRightAlignedString(spriteBatch, font, text, position + new Vector2((float)(-2 * HudSourceRects.ButtonCellHover.Width), (float)HudSourceRects.ButtonCellHover.Height), ChatLayout.GetNameColor(player.Profile.Name), null);
                return;
            }
            spriteBatch.DrawString(font, text, position + new Vector2((float)(2 * HudSourceRects.ButtonCellHover.Width), (float)HudSourceRects.ButtonCellHover.Height), ChatLayout.GetNameColor(player.Profile.Name));
            return;
        }
        else if (GameState.Session.IsEnabledForMode() && GameContext.Session.ChunkOffsets.ContainsKey(player.PlayerId))
        {
            Tuple<int, int> tuple2 = GameContext.Session.ChunkOffsets[player.PlayerId];
            string text2 = string.Format("B{0}: {1}/{2}", player.emq, tuple2.Item1, tuple2.Item2);
            if (alignRight)
            {
                SpriteHelper.DrawRightAlignedString(spriteBatch, font, text2, position + new Vector2((float)(-2 * HudSourceRects.ButtonCellHover.Width), (float)HudSourceRects.ButtonCellHover.Height), ChatLayout.GetNameColor(player.Profile.Name), null);
                return;
            }
            spriteBatch.DrawString(font, text2, position + new Vector2((float)(2 * HudSourceRects.ButtonCellHover.Width), (float)HudSourceRects.ButtonCellHover.Height), ChatLayout.GetNameColor(player.Profile.Name));
        }
    }

    /// <summary>
    /// The ready button is sized to the widest of its three labels plus 10 and centred on the
    /// preview's centre x (640). Example: a widest label of 100 gives x = 640 - 50 - 5 = 585 and
    /// width 110.
    /// </summary>
    internal void LayoutButtons()
    {
        int num = (int)Math.Max(Math.Max(font.MeasureString(ResourceStrings2.csf()).X, font.MeasureString(ResourceStrings2.ccc()).X), font.MeasureString(ResourceStrings2.cxp()).X);
        readyButton.Bounds = new Rectangle(mapPreview.Bounds.Center.X - num / 2 - 5, readyButton.Bounds.Y, num + 10, readyButton.Bounds.Height);
        settingsButton.Bounds = new Rectangle(settingsButton.Bounds.X, settingsButton.Bounds.Y, (int)font.MeasureString(ResourceStrings2.btn()).X + 10, settingsButton.Bounds.Height);
    }

    /// <summary>
    /// Resolves the map id for the current mode, stores it as ServerIndex, and copies that map's
    /// name into LocalPlayerName, or an empty string when no map matches. It then broadcasts the
    /// status and refits the name button to the new text.
    /// </summary>
    internal void ChangeMap()
    {
        uint num = GameSession.ResolveSpawnHash(GameState.Session.Mode);
        GameContext.Session.ServerIndex = num;
        if (GameState2.ModPackages.Find(num) != null)
        {
            GameContext.Session.LocalPlayerName = GameState2.ModPackages.Find(num).Name;
        }
        else
        {
            GameContext.Session.LocalPlayerName = string.Empty;
        }
        GameContext.Session.SendStatusUpdate();
        RefitNameButton();
    }

    /// <summary>
    /// Runs when the Onslaught notice is triggered. It caps MaxPlayers at 4, switches the mode,
    /// applies its rules and sends the settings. Unlike the other mode path, it does not call
    /// ChangeMap.
    /// </summary>
    internal void OnOnslaughtChosen(object sender, ClickEventArgs e)
    {
        GameState.Session.MaxPlayers = Math.Min(GameState.Session.MaxPlayers, 4);
        GameState.Session.Mode = GameMode.Onslaught;
        GameState.Session.ApplyModeRules();
        GameModeMenuScreen.SendSettings();
    }
}
