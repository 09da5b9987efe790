/*
 * Lets the player pick a map for the lobby's current game mode from a paged 6-by-4 grid of tiles
 * split across two tabs. The constructor builds the list once: it adds the built-in free-build and
 * custom-game entries where the mode allows them, filters the mod package maps by mode, and splits
 * everything into a primary and a secondary list, each sorted by name. Update keeps the shared
 * state (topRow, selectedIndex, the active tab and the tab-switch flags) in step with mouse,
 * wheel, scroll bar and button input, and Draw3 renders the tiles from that same state. SelectMap
 * either opens a follow-up setup screen or writes the chosen map into the session and returns to
 * the lobby.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

internal sealed class MapSelectScreen : MenuScreen3
{
    /// <summary>
    /// The lobby is kept so SelectMap can pass it to follow-up screens, tell it to refit its name
    /// button, and read its map thumbnails when drawing.
    /// </summary>
    internal MapSelectScreen(GameLobbyScreen lobby) : base(string.Empty)
    {
        this.owner2 = lobby;
        // The free-build entry is a synthetic item with no file; SelectMap recognises it by its
        // null FilePath and its name matching the free-build label.
        if (GameState.Session.Mode == GameMode.FreeBuild)
        {
            var freeBuildEntry = new MapInfo
            {
                Name = ResourceStrings2.GetFreeBuildLabel(),
                FilePath = null,
                MinPlayers = -1
            };
            this.maps.Add(freeBuildEntry);
        }
        // Every mode except Spleef and Race gets a synthetic custom-game entry. MinPlayers of -1
        // marks both synthetic entries so Draw3 leaves out the player-count line for them.
        if (GameState.Session.Mode != GameMode.Spleef &&
            GameState.Session.Mode != GameMode.Race)
        {
            var customEntry = new MapInfo
            {
                Name = ResourceStrings2.GetCustomGameLabel(),
                FilePath = null,
                MinPlayers = -1
            };
            this.maps.Add(customEntry);
        }
        foreach (MapInfo map in GameState2.ModPackages.GetMaps())
        {
            // Ordinary maps (neither spleef nor race maps) are listed only in modes other than
            // Siege, Capture the Flag, Spleef and Race. Spleef and race maps appear only in their
            // own mode, and in Capture the Flag or Siege a map appears only if it declares support
            // for that mode. For example, in Spleef mode a plain map fails every branch and is
            // dropped.
            if (
                GameState.Session.Mode != GameMode.SiegeMode &&
                GameState.Session.Mode != GameMode.CaptureTheFlag &&
                GameState.Session.Mode != GameMode.Spleef &&
                GameState.Session.Mode != GameMode.Race &&
                !map.IsSpleefMap &&
                !map.IsRaceMap)
            {
                this.maps.Add(map);
            }
            else if (map.IsSpleefMap)
            {
                if (GameState.Session.Mode == GameMode.Spleef)
                {
                    this.maps.Add(map);
                }
            }
            else if (map.IsRaceMap)
            {
                if (GameState.Session.Mode == GameMode.Race)
                {
                    this.maps.Add(map);
                }
            }
            else if (GameState.Session.Mode == GameMode.CaptureTheFlag && map.SupportsCaptureTheFlag)
            {
                this.maps.Add(map);
            }
            else if (GameState.Session.Mode == GameMode.SiegeMode && map.SupportsSiege)
            {
                this.maps.Add(map);
            }

        }
        // Entries with no file go to the primary tab, and so do files whose path contains the
        // resolved marker string. All other entries go to the secondary tab.
        foreach (MapInfo entry in this.maps)
            if (entry.FilePath == null)
                primaryMaps.Add(entry);
            else
            {
                string path = entry.FilePath;
                if (path.Contains(ResourceStrings.ResolveString(474068860)))
                    primaryMaps.Add(entry);
                else
                    secondaryMaps.Add(entry);
            }
        // Sorting uses string.CompareTo on Name, which is culture-sensitive.
        this.primaryMaps.Sort(CompareByName);
        this.secondaryMaps.Sort(CompareByName);

        // The combined list is emptied and then replaced. From here on, maps is the same list
        // object as primaryMaps or secondaryMaps, and switching tabs just swaps this reference.
        this.maps.Clear();
        this.maps = primaryMaps;
        this.scrollBar = new ScrollBar(this.listArea.Height - 10, new Vector2((float)(this.listArea.Right - 5), (float)(this.listArea.Top + 5)));
        // Thumb size is visible rows divided by total rows. For example, 30 maps make ceil(30/6) =
        // 5 rows, so the thumb is 4/5 = 0.8 of the track.
        this.scrollBar.SetThumbSize(4f / (float)Math.Ceiling((double)this.maps.Count / 6.0));
        // The two tabs each take half the list width and sit in a 32-pixel strip directly above
        // the list area.
        this.primaryTab = new ClickableRegion(this.listArea.Width / 2, 32);
        this.primaryTab.SetPosition(new Vector2((float)this.listArea.Left, (float)(this.listArea.Top - 32)));
        this.secondaryTab = new ClickableRegion(this.listArea.Width / 2, 32);
        this.secondaryTab.SetPosition(new Vector2((float)(this.listArea.Right - this.listArea.Width / 2), (float)(this.listArea.Top - 32)));
        this.SetTransitionOnTime(TimeSpan.Zero);
    }

    internal override void LoadContent()
    {
        base.LoadContent();
        this.smallFont = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474071432));
        this.labelFont = GameContext.GetContent().Load<SpriteFont>(ResourceStrings.ResolveString(474071432));
        this.extraTexture1 = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474068745));
        this.extraTexture2 = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474068798));
        this.extraTexture3 = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474068713));
        this.tileTexture = GameContext.GetContent().Load<Texture2D>(ResourceStrings.ResolveString(474068634));
        // Clearing first means a repeated LoadContent still leaves exactly 24 slot regions, one
        // per visible tile. Each region is sized from the tile texture.
        this.tileButtons.Clear();
        for (int tile = 0; tile < 24; tile++)
            this.tileButtons.Add(new ClickableRegion(this.tileTexture.Width, this.tileTexture.Height));
    }

    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        // Scrolling only applies when there are more maps than the 24 that fit on one page of 6
        // columns by 4 rows.
        if (this.maps.Count > 24)
        {
            this.scrollBar.Update();
            // Converts the scroll bar's value into a first visible row. For example, a value of
            // 0.5 with 47 maps gives round(0.5*48/6) = 4. The selection is then clamped into the
            // visible rows topRow..topRow+3, so with topRow 2 it stays within 12..35.
            this.topRow = (int)Math.Round((double)(this.scrollBar.GetScrollValue() * (float)(this.maps.Count + 1) / 6f));
            this.selectedIndex = Math.Min(Math.Max(this.selectedIndex, this.topRow * 6), (this.topRow + 4) * 6 - 1);
        }
        this.primaryTab.HandleClick();
        this.secondaryTab.HandleClick();
        PlayerIndex playerIndex;
        if (this.GetScreenManager().inputState.WasEscapePressed(this.GetControllingPlayer(), out playerIndex))
            this.HandleBack(playerIndex);
        // Tile hover and clicks are handled only once the screen's transition position is zero.
        if (this.GetTransitionPosition() == 0f)
        {
            int index = 0;
            int row = 0;
            int column = 0;
            for (int i = 0; i < 24; i++)
            {
                // The slot loop starts at the list index of the first visible tile. When the list
                // fits one page or is not scrolled, it starts at 0.
                if (this.maps.Count > 24 && this.topRow > 0)
                    index = this.topRow * 6 + i;
                if (index >= this.maps.Count)
                    break;
                // Each slot region is placed lazily the first time it is still at the origin.
                // Slots are fixed screen cells, so their positions do not change with scrolling;
                // only the list index they stand for changes.
                if (this.tileButtons[i].GetPosition() == Vector2.Zero)
                {
                    // Columns are 200 pixels apart starting at x = 50, and rows are 160 pixels
                    // apart starting at y = 50. For example, column 2, row 1 gives a tile left of
                    // 450, so the button sits at (440, 210).
                    Rectangle tileRect = new Rectangle(150 * column + 50 + 50 * column, 150 * row + 75, 150, 100);
                    this.tileButtons[i].SetPosition(new Vector2((float)(tileRect.Left - 10), (float)(160 * row + 50)));
                }
                this.tileButtons[i].HandleClick();
                // ScreenSize holds last frame's mouse position. Hovering therefore changes the
                // selection only when the mouse has moved, so a resting cursor does not override
                // keyboard or pad navigation.
                if (this.ScreenSize != InputBindings.GetMousePosition() && this.tileButtons[i].IsHovered())
                    this.selectedIndex = index;
                if (this.tileButtons[i].Toggled)
                {
                    this.SelectMap(index);
                    // The toggle is cleared after use so one click selects the map only once.
                    this.tileButtons[i].Toggled = false;
                }
                if (column < 5)
                    column++;
                else
                {
                    column = 0;
                    row++;
                }
                index++;
            }
        }
        // A pending switch goes to whichever tab is inactive. Because this block clears
        // tabSwitchPending after switching to the secondary tab, the primary block below no longer
        // sees it and does not switch back in the same frame.
        if (this.secondaryTab.Toggled || this.tabSwitchPending)
        {
            this.secondaryTab.Toggled = false;
            if (this.primaryTabActive)
            {
                this.primaryTabActive = !this.primaryTabActive;
                this.secondaryTab.Toggled = false;
                this.maps = this.secondaryMaps;
                this.scrollBar.SetThumbSize(4f / (float)Math.Ceiling((double)this.maps.Count / 6.0));
                if (this.tabSwitchPending)
                {
                    // wrapToStart decides where a wrapped selection lands. If it is set, the
                    // selection goes to the first item. If not, it goes to the last item, and
                    // topRow jumps to that item's page, for example 30 maps give 4*(29/24) = 4.
                    if (this.wrapToStart)
                    {
                        this.selectedIndex = 0;
                        this.topRow = 0;
                    }
                    else
                    {
                        this.selectedIndex = this.maps.Count - 1;
                        this.topRow = 4 * ((this.maps.Count - 1) / 24);
                    }
                }
                else
                {
                    this.selectedIndex = 0;
                    this.topRow = 0;
                }
                this.tabSwitchPending = false;
            }
        }
        if (this.primaryTab.Toggled || this.tabSwitchPending)
        {
            this.primaryTab.Toggled = false;
            if (!this.primaryTabActive)
            {
                this.primaryTabActive = !this.primaryTabActive;
                this.primaryTab.Toggled = false;
                this.maps = this.primaryMaps;
                this.scrollBar.SetThumbSize(4f / (float)Math.Ceiling((double)this.maps.Count / 6.0));
                if (this.tabSwitchPending)
                {
                    if (this.wrapToStart)
                    {
                        this.selectedIndex = 0;
                        this.topRow = 0;
                    }
                    else
                    {
                        this.selectedIndex = this.maps.Count - 1;
                        this.topRow = 4 * ((this.maps.Count - 1) / 24);
                    }
                }
                else
                {
                    this.selectedIndex = 0;
                    this.topRow = 0;
                }
                this.tabSwitchPending = false;
            }
        }
        // The up arrow or a negative wheel delta moves the view up one row, stopping at row 0.
        if (this.scrollBar.ConsumeUpClick() || InputBindings.State.GetScrollDelta() < 0)
        {
            if (this.topRow > 0)
            {
                this.topRow--;
                this.scrollBar.SetScrollValue((float)this.topRow / (float)(this.maps.Count / 4));
            }
        }
        if (this.scrollBar.ConsumeDownClick() || InputBindings.State.GetScrollDelta() > 0)
        {
            // Moving down is allowed only while the row below the visible four still holds items.
            // For example, 30 maps give lastRow 4, so topRow can go from 0 to 1 and no further.
            int lastRow = (this.maps.Count - 1) / 6;
            if (this.topRow + 4 <= lastRow)
            {
                this.topRow++;
                this.scrollBar.SetScrollValue((float)this.topRow / (float)(this.maps.Count / 4));
            }
        }
        // This chord steps the selection forward by one. If the last item is already selected, it
        // requests a switch to the start of the other tab instead.
        if (InputBindings.IsFireChordHeld())
        {
            if (this.selectedIndex < this.maps.Count - 1)
            {
                this.selectedIndex++;
                // The view scrolls only as far as needed to keep the selected row among the four
                // visible rows. For example, with topRow 0, selecting index 24 (row 4) sets topRow
                // to 1.
                int selectedRow = this.selectedIndex / 6;
                if (this.topRow > selectedRow)
                    this.topRow = selectedRow;
                else if (this.topRow <= selectedRow - 4)
                    this.topRow = selectedRow - 4 + 1;
                this.scrollBar.SetScrollValue((float)this.topRow / (float)(this.maps.Count / 4));
            }
            else
            {
                this.wrapToStart = true;
                this.tabSwitchPending = true;
                this.selectedIndex = 0;
            }
        }
        // This chord steps the selection back by one. At index 0, it sets wrapToStart to false so
        // the tab switch lands on the other list's last item.
        if (InputBindings.IsJumpChordHeld())
        {
            if (this.selectedIndex > 0)
            {
                this.selectedIndex--;
                int selectedRow = this.selectedIndex / 6;
                if (this.topRow > selectedRow)
                    this.topRow = selectedRow;
                else if (this.topRow <= selectedRow - 4)
                    this.topRow = selectedRow - 4 + 1;
                this.scrollBar.SetScrollValue((float)this.topRow / (float)(this.maps.Count / 4));
            }
            else
            {
                this.wrapToStart = false;
                this.tabSwitchPending = true;
                this.selectedIndex = 0;
            }
        }
        // These two chords move a whole row down or up (plus or minus 6). Each move is made only
        // if the target index exists.
        if (InputBindings.IsPauseChordHeld() && this.selectedIndex + 6 < this.maps.Count)
        {
            this.selectedIndex += 6;
            int selectedRow = this.selectedIndex / 6;
            if (this.topRow > selectedRow)
                this.topRow = selectedRow;
            else if (this.topRow <= selectedRow - 4)
                this.topRow = selectedRow - 4 + 1;
            this.scrollBar.SetScrollValue((float)this.topRow / (float)(this.maps.Count / 4));
        }
        if (InputBindings.IsMenuChordHeld() && this.selectedIndex - 6 >= 0)
        {
            this.selectedIndex -= 6;
            int selectedRow = this.selectedIndex / 6;
            if (this.topRow > selectedRow)
                this.topRow = selectedRow;
            else if (this.topRow <= selectedRow - 4)
                this.topRow = selectedRow - 4 + 1;
            this.scrollBar.SetScrollValue((float)this.topRow / (float)(this.maps.Count / 4));
        }
        // Holding this button confirms the currently selected tile, the same as clicking it.
        if (InputBindings.IsButton4096Held())
            this.SelectMap(this.selectedIndex);
        // Either of these buttons requests a switch to the other tab, landing on its first item.
        if (InputBindings.IsButton4194304Pressed() || InputBindings.IsButton8388608Pressed())
        {
            this.tabSwitchPending = true;
            this.wrapToStart = true;
            this.topRow = 0;
        }
        // Every frame ends by setting the scroll value from topRow, which overrides the earlier
        // SetScrollValue calls. For example, topRow 2 with 48 maps gives 12/48 = 0.25.
        this.scrollBar.SetScrollValue((float)(this.topRow * 6) / (float)this.maps.Count);
        // Stored for the next frame's mouse-movement check in the tile loop.
        this.ScreenSize = InputBindings.GetMousePosition();
    }

    /// <summary>
    /// An empty list has nothing to select, so the screen simply goes back.
    /// </summary>
    internal void SelectMap(int index)
    {
        if (this.maps.Count == 0)
        {
            this.HandleBack(PlayerIndex.One);
            return;
        }
        // Synthetic entries replace this screen. The free-build entry opens GameSetupScreen, and
        // any other fileless entry opens SettingsMenu.
        if (this.maps[index].FilePath == null)
        {
            if (this.maps[index].Name == ResourceStrings2.GetFreeBuildLabel())
            {
                this.GetScreenManager().AddScreen(new GameSetupScreen(this.owner2), this.GetControllingPlayer());
                this.GetScreenManager().RemoveScreen(this);
                return;
            }
            this.GetScreenManager().AddScreen(new SettingsMenu(this.owner2), this.GetControllingPlayer());
            this.GetScreenManager().RemoveScreen(this);
            return;
        }
        else
        {
            // Finds the position of the chosen map's Id within MapIds, and the session's
            // ServerIndex is then read back from that position.
            uint position = 0u;
            foreach (uint mapId in GameState2.ModPackages.MapIds)
            {
                if (mapId == this.maps[index].Id)
                    break;
                position += 1u;
            }
            // Resets the player's dead state and loadout before broadcasting the new map choice
            // with SendStatusUpdate.
            GameContext.Session.IsDead = false;
            GameContext.Session.Loadout = ColorChoice.None;
            GameContext.Session.ServerIndex = GameState2.ModPackages.MapIds[(int)position];
            GameContext.Session.SendStatusUpdate();
            this.owner2.RefitNameButton();
            // If bots are enabled in a mode other than Onslaught or HideAndACeek and the chosen
            // map does not support bots, the bot count is set to zero and the settings are sent
            // again.
            if (GameState.Session.BotCount > 0 && GameState.Session.Mode != GameMode.Onslaught && GameState.Session.Mode != GameMode.HideAndACeek && !GameState2.ModPackages.GetMap(GameContext.Session.ServerIndex).SupportsBots)
            {
                GameState.Session.BotCount = 0;
                GameModeMenuScreen.SendSettings();
            }
            this.HandleBack(PlayerIndex.One);
            return;
        }
    }

    internal override void Draw3(GameTime gameTime)
    {
        base.Draw3(gameTime);
        this.GetScreenManager().ResetRenderStates();
        SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
        int row = 0;
        int column = 0;
        spriteBatch.Begin();
        SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, this.primaryTab.Bounds, 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, this.secondaryTab.Bounds, 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        // Both tabs get a lime border. The active tab is filled lime with a white label, and the
        // inactive one is filled black with a gray label.
        if (this.primaryTabActive)
        {
            SpriteHelper.FillRect(spriteBatch, new Rectangle(this.primaryTab.Bounds.X + 4, this.primaryTab.Bounds.Y + 4, this.primaryTab.Bounds.Width - 8, this.primaryTab.Bounds.Height - 8), Color.Lime);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(this.secondaryTab.Bounds.X + 4, this.secondaryTab.Bounds.Y + 4, this.secondaryTab.Bounds.Width - 8, this.secondaryTab.Bounds.Height - 8), Color.Black);
        }
        else
        {
            SpriteHelper.FillRect(spriteBatch, new Rectangle(this.primaryTab.Bounds.X + 4, this.primaryTab.Bounds.Y + 4, this.primaryTab.Bounds.Width - 8, this.primaryTab.Bounds.Height - 8), Color.Black);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(this.secondaryTab.Bounds.X + 4, this.secondaryTab.Bounds.Y + 4, this.secondaryTab.Bounds.Width - 8, this.secondaryTab.Bounds.Height - 8), Color.Lime);
        }
        SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, new Rectangle(this.listArea.X - 4, this.listArea.Y - 4, this.listArea.Width + 8, this.listArea.Height + 8), 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
        SpriteHelper.FillRect(spriteBatch, this.listArea, Color.Black);
        SpriteHelper.DrawTiledRect(spriteBatch, this.listArea);
        // Four bullet sprites, rotated a quarter turn counter-clockwise, are drawn along the
        // bottom edge of the tab strip at each tab's left and right edges.
        spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(this.primaryTab.Bounds.X, this.primaryTab.Bounds.Bottom, HudSourceRects.BulletSquareMedium.Width, HudSourceRects.BulletSquareMedium.Height), new Rectangle?(HudSourceRects.BulletSquareMedium), Color.Lime, -1.57079637f, Vector2.Zero, SpriteEffects.None, 0f);
        spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(this.primaryTab.Bounds.Right - 4, this.primaryTab.Bounds.Bottom, HudSourceRects.BulletSquareMedium.Width, HudSourceRects.BulletSquareMedium.Height), new Rectangle?(HudSourceRects.BulletSquareMedium), Color.Lime, -1.57079637f, Vector2.Zero, SpriteEffects.None, 0f);
        spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(this.secondaryTab.Bounds.X, this.primaryTab.Bounds.Bottom, HudSourceRects.BulletSquareMedium.Width, HudSourceRects.BulletSquareMedium.Height), new Rectangle?(HudSourceRects.BulletSquareMedium), Color.Lime, -1.57079637f, Vector2.Zero, SpriteEffects.None, 0f);
        spriteBatch.Draw(SpriteHelper.atlasTexture, new Rectangle(this.secondaryTab.Bounds.Right - 4, this.primaryTab.Bounds.Bottom, HudSourceRects.BulletSquareMedium.Width, HudSourceRects.BulletSquareMedium.Height), new Rectangle?(HudSourceRects.BulletSquareMedium), Color.Lime, -1.57079637f, Vector2.Zero, SpriteEffects.None, 0f);
        string text = ResourceStrings2.GetFirstTabLabel();
        string text2 = ResourceStrings2.GetSecondTabLabel();
        SpriteHelper.DrawCenteredString(spriteBatch, this.labelFont, text, new Vector2((float)(this.listArea.Left + this.listArea.Width / 4), (float)(this.listArea.Top - 12)), this.primaryTabActive ? Color.White : Color.Gray, new Color?(Color.DarkBlue));
        SpriteHelper.DrawCenteredString(spriteBatch, this.labelFont, text2, new Vector2((float)(this.listArea.Right - this.listArea.Width / 4), (float)(this.listArea.Top - 12)), this.primaryTabActive ? Color.Gray : Color.White, new Color?(Color.DarkBlue));
        // Draws up to 24 tiles, from index 6*topRow up to but not including 6*(topRow+4), stopping
        // early at the end of the list.
        for (int i = 6 * this.topRow; i < 6 * (this.topRow + 4); i++)
        {
            if (i >= this.maps.Count)
                break;
            MapInfo map = this.maps[i];
            string text3 = map.Name;
            // Names longer than 12 characters are cut to 12 and given the resolved suffix.
            if (text3.Length > 12)
            {
                text3 = text3.Remove(12);
                text3 += ResourceStrings.ResolveString(474068554);
            }
            Rectangle tileRect = new Rectangle(150 * column + 50 + 50 * column, 150 * row + 75, 150, 100);
            spriteBatch.Draw(this.tileTexture, new Vector2((float)(tileRect.Left - 10), (float)(160 * row + 50 - 3)), Color.White);
            SpriteHelper.FillRect(spriteBatch, new Rectangle(tileRect.Left - 10, 160 * row + 50 - 3, tileRect.Width + 18, tileRect.Height + 57), Color.AliceBlue * 0.375f);
            SpriteHelper.DrawOutlinedString(spriteBatch, this.labelFont, text3, new Vector2((float)(tileRect.Left - 4), (float)(160 * row + 57)), Color.White, Color.Black);
            // Only real maps show the player-count line; the -1 sentinel leaves it off the
            // synthetic entries.
            if (map.MinPlayers != -1)
            {
                SpriteBatch spriteBatch2 = spriteBatch;
                SpriteFont spriteFont = this.smallFont;
                object[] array = new object[5];
                array[0] = ResourceStrings2.GetPlayersLabel();
                array[1] = ResourceStrings.ResolveString(474071252);
                array[2] = map.MinPlayers;
                array[3] = ResourceStrings.ResolveString(474068562);
                array[4] = map.MaxPlayers;
                SpriteHelper.DrawOutlinedString(spriteBatch2, spriteFont, string.Concat(array), new Vector2((float)(tileRect.Left - 4), (float)(160 * row + 77)), Color.LightSkyBlue, Color.DarkBlue);
            }
            // The highlight over the selected tile is drawn after the text, so it tints the tile's
            // name and player count.
            if (i == this.selectedIndex)
                SpriteHelper.FillRect(spriteBatch, new Rectangle(tileRect.Left - 10, 160 * row + 50 - 3, this.tileTexture.Width, this.tileTexture.Height), Color.YellowGreen * 0.75f);
            // A thumbnail is drawn only if the lobby has an image for this map's Id.
            if (this.owner2.MapImages.ContainsKey(map.Id))
                spriteBatch.Draw(this.owner2.MapImages[map.Id], new Rectangle(tileRect.Left - 1, 160 * row + 109, 149, 89), Color.White);
            if (column < 5)
            {
                column++;
            }
            else
            {
                column = 0;
                row++;
            }
        }
        // The scroll bar is drawn under the same more-than-24 condition that Update uses to drive
        // it.
        if (this.maps.Count > 24)
            this.scrollBar.Draw(spriteBatch, Color.LightSkyBlue);
        spriteBatch.End();
    }

    protected override void HandleBack(PlayerIndex playerIndex)
    {
        base.HandleBack(playerIndex);
    }

    /// <summary>
    /// Orders entries by Name for the tab lists.
    /// </summary>
    private static int CompareByName(MapInfo left, MapInfo right)
    {
        return left.Name.CompareTo(right.Name);
    }

    /// <summary>
    /// Empty override: this screen draws no connectors.
    /// </summary>
    internal override void DrawConnectors(SpriteBatch spriteBatch)
    {
    }

    private GameLobbyScreen owner2;

    /// <summary>
    /// The list currently shown. It is always one of the two tab lists after the constructor, never
    /// a copy.
    /// </summary>
    private List<MapInfo> maps = new List<MapInfo>();

    private List<MapInfo> primaryMaps = new List<MapInfo>();

    private List<MapInfo> secondaryMaps = new List<MapInfo>();

    private SpriteFont smallFont;

    private SpriteFont labelFont;

    private ScrollBar scrollBar;

    private ClickableRegion primaryTab;

    private ClickableRegion secondaryTab;

    /// <summary>
    /// The screen-space rectangle holding the tile grid. The tabs and scroll bar are positioned
    /// from it.
    /// </summary>
    private Rectangle listArea = new Rectangle(25, 42, 1230, 653);

    /// <summary>
    /// One clickable region per visible grid cell, in row-major order, 6 per row.
    /// </summary>
    private List<ClickableRegion> tileButtons = new List<ClickableRegion>();

    private Texture2D extraTexture1;

    private Texture2D extraTexture2;

    private Texture2D extraTexture3;

    private Texture2D tileTexture;

    private bool primaryTabActive = true;

    /// <summary>
    /// Index of the first visible grid row. The visible items are 6*topRow through 6*topRow+23.
    /// </summary>
    private int topRow;

    /// <summary>
    /// Index into maps, not into the visible page.
    /// </summary>
    private int selectedIndex;

    /// <summary>
    /// Set by wrapping navigation or the tab buttons. The next Update consumes it by switching to
    /// the other tab.
    /// </summary>
    private bool tabSwitchPending;

    /// <summary>
    /// Tells a pending tab switch to land on the first item (true) or the last item (false).
    /// </summary>
    private bool wrapToStart;
}
