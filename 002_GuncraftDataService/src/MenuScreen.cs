/*
 * Builds a menu panel for naming a map and confirming the save. Its title, hint and item set
 * depend on whether the session has a pending respawn, has chat open, or neither (new-map mode).
 * Only new-map mode gets the settings, texture, music, confirm and back items and a background
 * colour slider. That slider writes WorldManager.BackgroundColor on every Update. Draw3 overlays
 * warnings about missing trebuchets, flags or spawns, or a checkpoint conflict. Close removes the
 * screen and can start the game on any MainMenuScreen3.
 */
using System;
using WeldaVo.Guncraft.model;
using Microsoft.Xna.Framework;

sealed class MenuScreen : CaptionPanel
{
    private readonly TextInputField mapNameField;
    /// <summary>
    /// When true, Close also starts the game on every MainMenuScreen3 still in the screen list.
    /// </summary>
    private readonly bool startGameOnClose;

    /// <summary>
    /// These three are created only when checkpoints exist and no XYZ_Spleef spawn points do, so
    /// they stay null otherwise.
    /// </summary>
    internal IconLabel primaryToggle;
    internal IconLabel secondaryToggle;
    internal IconLabel tertiaryToggle;
    private MenuItem textureModeItem;
    private readonly MenuItem settingsItem;
    private readonly MenuItem trackItem;
    /// <summary>
    /// Null in join and host modes, which is why LoadContent, Draw3 and Update check it before use.
    /// </summary>
    private readonly ColorSlider backgroundColorSlider;

    internal MenuScreen(bool startGameOnClose, bool allowConfirm)
        : base(GameContext.Session.HasPendingRespawn ? ResourceStrings2.JoinGameTitle() : GameContext.Session.IsChatOpen ? ResourceStrings2.HostGameTitle() : ResourceStrings2.NewMapTitle())
    {
        this.startGameOnClose = startGameOnClose;

        // The field is added to Menu first, so it heads the item list in every mode.
        this.mapNameField = (TextInputField)Menu.AddItem(new TextInputField(ResourceStrings2.MapNameLabel(), GameSession.Profile.InputStyle, null));
        if (allowConfirm)
        {
            // Selecting the field with confirm allowed saves directly, the same as the separate
            // confirm item.
            this.mapNameField.AddSelected(this.ConfirmMapName);
        }
        this.mapNameField.HasMaxLength = true;
        this.mapNameField.MaxLength = 16;
        // 16 characters at 14 units each gives a text width of 224.
        this.mapNameField.TextWidth = this.mapNameField.MaxLength * 14;

        // Same three-way order as the title: a pending respawn wins over chat open, and the
        // new-map hint is the fallback.
        if (GameContext.Session.HasPendingRespawn)
        {
            this.mapNameField.SetText(ResourceStrings2.JoinHint());
        }
        else if (GameContext.Session.IsChatOpen)
        {
            this.mapNameField.SetText(ResourceStrings2.HostHint());
        }
        else
        {
            this.mapNameField.SetText(ResourceStrings2.MapNameHint());
        }

        // Text is set after SetText, from the current map name or empty when it is null.
        this.mapNameField.Text = WorldManager.MapName ?? string.Empty;
        this.mapNameField.HasOutline = true;
        this.mapNameField.BeginEdit();

        // New-map mode only.
        if (!GameContext.Session.HasPendingRespawn && !GameContext.Session.IsChatOpen)
        {
            this.settingsItem = new MenuItem(ResourceStrings2.EditSettingsLabel(), null);
            this.settingsItem.AddSelected(this.OnSettingsSelected);
            Menu.AddItem(this.settingsItem);

            (this.textureModeItem = Menu.AddItem(new MenuItem(ResourceStrings2.TextureModeLabel(), null))).AddSelected(this.CycleFrameMode);
            (this.trackItem = Menu.AddItem(new MenuItem(GameContext.WithSuffix(ResourceStrings2.ResourceText036()) + WorldManager.CurrentMap, null))).AddSelected(this.CycleMode);

            if (allowConfirm)
            {
                MenuItem confirmItem = new MenuItem(ResourceStrings2.ConfirmLabel(), null);
                confirmItem.AddSelected(this.ConfirmMapName);
                Menu.AddItem(confirmItem);
            }

            Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), null)).AddSelected(this.OnBackRequested);

            // The slider starts from the stored background colour, so opening the menu does not
            // change it.
            ColorSlider slider = new ColorSlider(new Rectangle(700, 228, 200, 200));
            slider.SetColor(new Color(WorldManager.BackgroundColor));
            this.backgroundColorSlider = slider;
        }

        // These toggles appear only when checkpoints exist without XYZ_Spleef spawn points, the
        // one case where ConfirmMapName is not blocked by a conflict.
        if (WorldManager.Checkpoints.Count > 0 && WorldManager.SpawnPoints[BlockType.XYZ_Spleef].Count <= 0)
        {
            (this.primaryToggle = (IconLabel)Menu.AddItem(new IconLabel(ResourceStrings2.PrimaryOptionLabel(), false, null))).AddSelected((sender, e) =>
            {
                // Turning primary off also clears secondary, and turning it on clears tertiary.
                // For example, with secondary and primary on, a click leaves all three off.
                this.primaryToggle.ShowIcon = !this.primaryToggle.ShowIcon;
                if (!this.primaryToggle.ShowIcon)
                {
                    this.secondaryToggle.ShowIcon = false;
                }
                else
                {
                    this.tertiaryToggle.ShowIcon = false;
                }
            });
            (this.secondaryToggle = (IconLabel)Menu.AddItem(new IconLabel(ResourceStrings2.SecondaryOptionLabel(), false, null))).AddSelected(this.ToggleSecondaryOption);
            (this.tertiaryToggle = (IconLabel)Menu.AddItem(new IconLabel(ResourceStrings2.TertiaryOptionLabel(), false, null))).AddSelected(this.ToggleTertiaryOption);
        }
    }

    private void OnSettingsSelected(object sender, ClickEventArgs e)
    {
        GameContext.Session.ShowSettingsForm();
    }

    internal override void LoadContent()
    {
        base.LoadContent();

        if (this.backgroundColorSlider != null)
        {
            this.backgroundColorSlider.LoadContent();
        }
    }

    private void ConfirmMapName(object sender, ClickEventArgs e)
    {
        // Both XYZ_Spleef spawn points and checkpoints present is the conflict that Draw3 reports,
        // so nothing is saved.
        if (WorldManager.SpawnPoints[BlockType.XYZ_Spleef].Count > 0 && WorldManager.Checkpoints.Count > 0)
        {
            return;
        }

        // The filter writes its output back into the field's Text. The save only proceeds when the
        // text is non-empty and FilterBannedWords returns true.
        if (!string.IsNullOrEmpty(this.mapNameField.Text) && GameState2.FilterBannedWords(this.mapNameField.Text, GameState2.FilterMode.Censor, out this.mapNameField.Text))
        {
            WorldManager.MapName = this.mapNameField.Text ?? string.Empty;
            // The stored name is set before the save dialog opens, so the dialog sees the filtered
            // name.
            WorldManager.World.ShowSaveDialog(GameContext.Session.GetLocalPlayer());
            this.Close();
        }
    }

    protected override void HandleBack(PlayerIndex playerIndex)
    {
        base.HandleBack(playerIndex);
        this.Close();
    }

    internal override void Draw3(GameTime gameTime)
    {
        base.Draw3(gameTime);

        if (this.backgroundColorSlider != null)
        {
            GetScreenManager().GetSpriteBatch().Begin();
            SpriteHelper.DrawOutlinedString(GetScreenManager().GetSpriteBatch(), GetScreenManager().GetFont(), ResourceStrings2.BackgroundColorLabel(), new Vector2(740f, Menu.ListPosition.Y), Color.White, Color.Black);
            this.backgroundColorSlider.Draw(GetScreenManager().GetSpriteBatch());
            GetScreenManager().GetSpriteBatch().End();
        }

        // Warnings show only when neither checkpoints nor XYZ_Spleef spawn points exist and no
        // respawn is pending. The panel itself needs a trebuchet problem or a missing flag.
        if (WorldManager.Checkpoints.Count <= 0 && WorldManager.SpawnPoints[BlockType.XYZ_Spleef].Count <= 0
            && !GameContext.Session.HasPendingRespawn)
        {
            if (WorldManager.TrebuchetState != SpawnStatus.Valid
                || !WorldManager.FlagPositions.ContainsKey(BlockType.XYZ_RedFlag) || !WorldManager.FlagPositions.ContainsKey(BlockType.XYZ_BlueFlag))
            {
                GetScreenManager().GetSpriteBatch().Begin();
                string text = string.Empty;

                if (WorldManager.TrebuchetState != SpawnStatus.Valid)
                {
                    text += ResourceStrings2.TrebuchetIncompleteText();

                    // Only Incomplete adds per-team detail; other non-valid states contribute just
                    // the general line.
                    switch (WorldManager.TrebuchetState)
                    {
                        case SpawnStatus.Incomplete:
                            if (!WorldManager.TrebuchetPositions.ContainsKey(BlockType.XYZ_RedTrebuchet))
                            {
                                text += ResourceStrings2.MissingFirstTrebuchetText();
                            }
                            if (!WorldManager.TrebuchetPositions.ContainsKey(BlockType.XYZ_BlueTrebuchet))
                            {
                                text += ResourceStrings2.MissingSecondTrebuchetText();
                            }
                            break;
                    }
                }

                if (!WorldManager.FlagPositions.ContainsKey(BlockType.XYZ_RedFlag) || !WorldManager.FlagPositions.ContainsKey(BlockType.XYZ_BlueFlag))
                {
                    // The resolved separator string is inserted only when earlier text exists, so
                    // the message never begins with it.
                    if (text != string.Empty) text += ResourceStrings.ResolveString(474074340);
                    text += ResourceStrings2.MissingFlagsText();
                    if (!WorldManager.FlagPositions.ContainsKey(BlockType.XYZ_RedFlag))
                    {
                        text += ResourceStrings2.MissingFirstFlagText();
                    }
                    if (!WorldManager.FlagPositions.ContainsKey(BlockType.XYZ_BlueFlag))
                    {
                        text += ResourceStrings2.MissingSecondFlagText();
                    }
                }

                // A spawn problem is appended only inside this panel, so it is shown only when a
                // trebuchet or flag problem has already opened it.
                if (WorldManager.SpawnState != SpawnStatus.Valid)
                {
                    if (text != string.Empty) text += ResourceStrings.ResolveString(474074340);
                    text += ResourceStrings2.SpawnIssueText();
                    switch (WorldManager.SpawnState)
                    {
                        case SpawnStatus.Incomplete:
                            text += ResourceStrings2.SpawnIncompleteDetailText();
                            break;
                        case SpawnStatus.Invalid:
                            text += ResourceStrings2.SpawnInvalidDetailText();
                            break;
                    }
                }

                // A 75%-opaque black backing is sized from the measured text plus 10 in each axis,
                // at the same point where the centred string is drawn.
                SpriteHelper.DrawLineSegment(GetScreenManager().GetSpriteBatch(), new Vector2(640f, 390f), GetScreenManager().GetFont().MeasureString(text) + new Vector2(10f, 10f), new Color(0f, 0f, 0f, 0.75f), 1f, 0f);
                SpriteHelper.DrawCenteredString(GetScreenManager().GetSpriteBatch(), GetScreenManager().GetFont(), text, new Vector2(640f, 390f), Color.White, Color.Black);
                GetScreenManager().GetSpriteBatch().End();
                // Returning here skips the conflict branch, which could not apply anyway because
                // both counts are zero.
                return;
            }
        }
        else if (WorldManager.SpawnPoints[BlockType.XYZ_Spleef].Count > 0 && WorldManager.Checkpoints.Count > 0)
        {
            string conflictText = ResourceStrings2.CheckpointConflictText();

            GetScreenManager().GetSpriteBatch().Begin();
            SpriteHelper.DrawLineSegment(GetScreenManager().GetSpriteBatch(), new Vector2(640f, 390f), GetScreenManager().GetFont().MeasureString(conflictText) + new Vector2(10f, 10f), new Color(0f, 0f, 0f, 0.75f), 1f, 0f);
            SpriteHelper.DrawCenteredString(GetScreenManager().GetSpriteBatch(), GetScreenManager().GetFont(), conflictText, new Vector2(640f, 390f), Color.White, Color.Black);
            GetScreenManager().GetSpriteBatch().End();
        }
    }

    private void Close()
    {
        GameContext.HideMouse();
        // The screen is removed before the snapshot is taken, so the snapshot no longer contains
        // this menu.
        GetScreenManager().RemoveScreen(this);

        if (this.startGameOnClose)
        {
            Screen[] screens = GetScreenManager().GetScreensSnapshot();
            foreach (Screen screen in screens)
            {
                if (screen is MainMenuScreen3)
                {
                    ((MainMenuScreen3)screen).StartGame(PlayerIndex.One);
                }
            }
        }
    }

    internal void ToggleSecondaryOption(object sender, ClickEventArgs e)
    {
        this.secondaryToggle.ShowIcon = !this.secondaryToggle.ShowIcon;
        // Turning secondary on forces primary on and tertiary off, so secondary implies primary.
        // Turning it off changes nothing else.
        if (this.secondaryToggle.ShowIcon)
        {
            this.primaryToggle.ShowIcon = true;
            this.tertiaryToggle.ShowIcon = false;
        }
    }

    internal void ToggleTertiaryOption(object sender, ClickEventArgs e)
    {
        this.tertiaryToggle.ShowIcon = !this.tertiaryToggle.ShowIcon;
        // Tertiary is exclusive: turning it on clears the other two.
        if (this.tertiaryToggle.ShowIcon)
        {
            this.secondaryToggle.ShowIcon = false;
            this.primaryToggle.ShowIcon = false;
        }
    }

    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        if (this.backgroundColorSlider != null)
        {
            // The slider's colour is copied into the world every frame, so changes apply live with
            // no confirm step.
            this.backgroundColorSlider.HandleInput();
            WorldManager.BackgroundColor = this.backgroundColorSlider.GetColor().ToVector4();
        }
    }

    internal void CycleFrameMode(object sender, ClickEventArgs e)
    {
        // Alternates the shared texture index between 0 and 1.
        SpriteHelper.currentTextureIndex = (SpriteHelper.currentTextureIndex + 1) % 2;
    }

    internal void CycleMode(object sender, ClickEventArgs e)
    {
        // Advances through ten track values with wraparound. For example, 9 becomes (9+1)%10 = 0.
        WorldManager.CurrentMap = (MusicPlayer.MusicTrack)(((int)WorldManager.CurrentMap + 1) % 10);
        GameContext.Network.PlayTrack(WorldManager.CurrentMap);
        // The label is rebuilt with the same prefix used in the constructor, so it shows the new
        // track.
        this.trackItem.SetText(GameContext.WithSuffix(ResourceStrings2.ResourceText036()) + WorldManager.CurrentMap);
    }
}
