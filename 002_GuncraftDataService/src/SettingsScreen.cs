/*
 * Shows an options menu on two ItemList pages and keeps working copies of several settings until
 * Apply writes them to GameSession. BuildMenu creates the entries and wires their handlers, and
 * LoadContent creates the four sliders. Update, LayoutItems and Draw3 then drag, place and draw
 * the sliders of the shown page. A page change sets targetPage and starts pageTransition at 1;
 * Update counts it down, LayoutItems slides both pages, and OnItemSelected ignores input until it
 * reaches 0. Some toggles, the UI scale and the language write to GameSession at once, and
 * HandleBack reloads the saved settings and restores the culture when Apply was not chosen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// An options menu, split over two pages.
/// </summary>
internal sealed class SettingsScreen : MenuScreen3
{
    #region Entries

    private MenuItem controlsItem;
    private IconLabel hintsToggle;
    private MenuItem effectsVolumeItem;
    private IconLabel gameOptionToggle;
    private SliderControl effectsVolumeSlider;
    /// <summary>
    /// Position of effectsVolumeItem in page 0's item list, counting separators. BuildMenu sets it
    /// (1 with this layout), and LayoutItems uses it to place the slider.
    /// </summary>
    private int effectsVolumeIndex;
    private IconLabel namesToggle;
    private MenuItem masterVolumeItem;
    private MenuItem uiScaleItem;
    private IconLabel fullscreenToggle;
    private IconLabel crosshairToggle;
    private IconLabel minimapToggle;
    private IconLabel musicToggle;
    private IconLabel soundEffectsToggle;
    private MenuItem fovItem;
    private MenuItem languageItem;
    private MenuItem resetItem;
    private MenuItem applyItem;
    private MenuItem backItem;
    private SliderControl uiScaleSlider;
    private SliderControl masterVolumeSlider;
    private SliderControl fovSlider;

    #endregion

    #region Fields

    // Values edited on this screen; they are only stored when the settings are applied.
    private bool showHints = GameSession.ShowHints;
    /// <summary>
    /// Read from GameSession when the screen is constructed and kept in slider space through
    /// ToScaleSlider and RadiansToFovSlider. OnApplySelected converts them back with
    /// FromScaleSlider and FovSliderToRadians.
    /// </summary>
    private float effectsVolume = GameSession.ToScaleSlider(GameSession.EffectsVolume);
    private bool showNames = GameSession.ShowNames;
    private float masterVolume = GameSession.ToScaleSlider(GameSession.MasterVolume);
    /// <summary>
    /// SetUiScale also pushes this value to GameSession each time it runs, not only on apply.
    /// </summary>
    private float uiScale = GameSession.GetUiScale();
    private float fieldOfView = GameSession.RadiansToFovSlider(GameSession.FieldOfView);

    /// <summary>
    /// Only the origin is used: Draw3 offsets it by (450, 380) to place the text drawn in place of
    /// the UI scale slider.
    /// </summary>
    private Rectangle hintRect = new Rectangle(0, 0, 500, 18);

    /// <summary>
    /// Set only by OnApplySelected; HandleBack reads it to decide whether to reload the saved
    /// settings.
    /// </summary>
    private bool settingsApplied;

    /// <summary>
    /// Indices of the slider entries in their pages, filled by BuildMenu. LayoutItems also reads
    /// the item after each one, which is a separator.
    /// </summary>
    private int masterVolumeIndex;
    private int uiScaleIndex;
    private int fovIndex;

    #region Locales

    /// <summary>
    /// The five cultures the language entry cycles through, filled once by the static constructor.
    /// </summary>
    private static readonly CultureInfo[] cultures;
    private int cultureIndex;
    /// <summary>
    /// The culture when the screen was constructed, restored by HandleBack when the screen is left
    /// without applying.
    /// </summary>
    private CultureInfo originalCulture;

    #endregion

    // List of all menu pages.
    private List<ItemList> pages = new List<ItemList>();

    // Menu page management
    private int currentPage;
    /// <summary>
    /// targetPage differs from currentPage only while a page change is running.
    /// </summary>
    private int targetPage;
    /// <summary>
    /// Runs from 1 down to 0 during a page change. A value of 0 means no change is running, which
    /// OnItemSelected relies on.
    /// </summary>
    private float pageTransition;

    #endregion

    /// <summary>
    /// Constructor.
    /// </summary>
    internal SettingsScreen()
        : base(ResourceStrings2.cvy())
    {
        // Thirteen is the item count of page 0, its three separators included. Page 1 has 12 or 13
        // items depending on GameSession.IsSoundEnabled.
        Menu.VisibleCount = 13;

        // Find current culture index
        for (int i = 0; i < cultures.Length; i++)
        {
            // The loop has no break, so the last matching culture wins; if none matches,
            // cultureIndex stays 0.
            if (cultures[i].TwoLetterISOLanguageName == GameSession.GetCulture().TwoLetterISOLanguageName)
            {
                cultureIndex = i;
            }
        }
        originalCulture = GameSession.GetCulture();

        ItemSpacing = 12;

        // BuildMenu reads cultureIndex for the language label, so the index has to be found first.
        BuildMenu();
    }

    static SettingsScreen()
    {
        // The five culture names come from resource strings, and the array order is the order
        // onLanguageCycled steps through.
        CultureInfo[] list = new CultureInfo[5];
        list[0] = Localization.GetCulture(ResourceStrings.ResolveString(474072565));
        list[1] = Localization.GetCulture(ResourceStrings.ResolveString(474072530));
        list[2] = Localization.GetCulture(ResourceStrings.ResolveString(474072512));
        list[3] = Localization.GetCulture(ResourceStrings.ResolveString(474072521));
        list[4] = Localization.GetCulture(ResourceStrings.ResolveString(474072539));
        cultures = list;
    }

    /// <summary>
    /// Creates the menu entries and sorts them into pages.
    /// </summary>
    internal sealed override void BuildMenu()
    {
        Text = ResourceStrings2.cvy();
        // BuildMenu can run again on an existing screen, so the old pages are dropped and every
        // entry is recreated. The sliders made in LoadContent are kept.
        pages.Clear();

        controlsItem = new MenuItem(ResourceStrings2.bvm(), Font);
        hintsToggle = new IconLabel(ResourceStrings2.cgi(), GameSession.ShowHints, Font);
        effectsVolumeItem = new MenuItem(GameContext.WithSuffix(ResourceStrings2.clh()), Font);
        gameOptionToggle = new IconLabel(ResourceStrings2.ccw(), GameContext.GetGame().IsFullscreen(), Font);
        namesToggle = new IconLabel(ResourceStrings2.cgh(), GameSession.ShowNames, Font);
        masterVolumeItem = new MenuItem(GameContext.WithSuffix(ResourceStrings2.cdf()), Font);
        uiScaleItem = new MenuItem(GameContext.WithSuffix(ResourceStrings2.dcn()), Font);
        fullscreenToggle = new IconLabel(ResourceStrings2.clw(), GameSession.GetIsFullscreen(), Font);
        crosshairToggle = new IconLabel(ResourceStrings2.byk(), GameSession.ShowCrosshair, Font);
        minimapToggle = new IconLabel(ResourceStrings2.cbk(), GameSession.ShowMinimap, Font);
        musicToggle = new IconLabel(ResourceStrings2.byj(), GameSession.PlayMusic, Font);
        soundEffectsToggle = new IconLabel(ResourceStrings2.byl(), GameSession.PlaySoundEffects, Font);
        fovItem = new MenuItem(GameContext.WithSuffix(ResourceStrings2.cch()), Font);
        // The label, then a resolved separator string, then the native name of the selected
        // culture.
        languageItem = new MenuItem(GameContext.WithSuffix(ResourceStrings2.cif()) + ResourceStrings.ResolveString(474071252) + cultures[cultureIndex].NativeName, Font);
        resetItem = new MenuItem(ResourceStrings2.ctx(), Font);
        applyItem = new MenuItem(ResourceStrings2.cnt(), Font);
        backItem = new MenuItem(ResourceStrings2.bsj(), Font);
        // The page-turn entries are locals because only their handlers refer to them after wiring.
        MenuItem nextPageItem = new MenuItem(ResourceStrings2.cmk(), Font);
        MenuItem previousPageItem = new MenuItem(ResourceStrings2.crb(), Font);

        #region Page 1

        // On page 0 each volume or scale entry is followed by a separator, and LayoutItems uses
        // that separator's row for the entry's slider.
        pages.Add(new ItemList(this));
        pages[0].AddItem(controlsItem);
        pages[0].AddItem(effectsVolumeItem);
        pages[0].AddItem(new SeparatorItem(Font));
        pages[0].AddItem(hintsToggle);
        pages[0].AddItem(masterVolumeItem);
        pages[0].AddItem(new SeparatorItem(Font));
        pages[0].AddItem(namesToggle);
        pages[0].AddItem(uiScaleItem);
        pages[0].AddItem(new SeparatorItem(Font));
        pages[0].AddItem(nextPageItem);
        // resetItem, applyItem and backItem are the same instances on both pages, so their
        // handlers and state are shared.
        pages[0].AddItem(resetItem);
        pages[0].AddItem(applyItem);
        pages[0].AddItem(backItem);

        #endregion

        #region Page 2

        pages.Add(new ItemList(this));
        // fullscreenToggle is added only when GameSession.IsSoundEnabled is false, and this shifts
        // fovIndex from 6 to 5.
        if (!GameSession.IsSoundEnabled)
        {
            pages[1].AddItem(fullscreenToggle);
        }
        pages[1].AddItem(gameOptionToggle);
        pages[1].AddItem(crosshairToggle);
        pages[1].AddItem(minimapToggle);
        pages[1].AddItem(musicToggle);
        pages[1].AddItem(soundEffectsToggle);
        pages[1].AddItem(fovItem);
        pages[1].AddItem(new SeparatorItem(Font));
        pages[1].AddItem(languageItem);
        pages[1].AddItem(previousPageItem);
        pages[1].AddItem(resetItem);
        pages[1].AddItem(applyItem);
        pages[1].AddItem(backItem);

        #endregion

        // Indices are taken after both lists are built and count separators: effects volume is 1,
        // master volume 4 and UI scale 7.
        effectsVolumeIndex = pages[0].Items.IndexOf(effectsVolumeItem);
        masterVolumeIndex = pages[0].Items.IndexOf(masterVolumeItem);
        uiScaleIndex = pages[0].Items.IndexOf(uiScaleItem);
        fovIndex = pages[1].Items.IndexOf(fovItem);

        effectsVolumeItem.AddSelected(OnEffectsVolumeSelected);
        hintsToggle.AddSelected((sender, e) =>
        {
            hintsToggle.ShowIcon = !hintsToggle.ShowIcon;
            showHints = !showHints;
        });
        masterVolumeItem.AddSelected((sender, e) =>
        {
            float next;
            // Each activation steps to the next quarter and wraps: 0.1 becomes 0.25, 0.6 becomes
            // 0.75, 0.9 becomes 1, and any value from 0.99 up becomes 0.
            if (masterVolume < 0.25f)
                next = 0.25f;
            else if (masterVolume < 0.5f)
                next = 0.5f;
            else if (masterVolume < 0.75f)
                next = 0.75f;
            else if (masterVolume < 0.99f)
                next = 1f;
            else
                next = 0f;
            SetMasterVolume(next);
        });
        namesToggle.AddSelected(OnNamesSelected);
        uiScaleItem.AddSelected((sender, e) =>
        {
            // The same quarter-step cycle as master volume. It goes through SetUiScale, so
            // GameSession gets the new scale at once.
            float next;
            if (uiScale < 0.25f)
                next = 0.25f;
            else if (uiScale < 0.5f)
                next = 0.5f;
            else if (uiScale < 0.75f)
                next = 0.75f;
            else if (uiScale < 0.99f)
                next = 1f;
            else
                next = 0f;
            SetUiScale(next);
        });
        fullscreenToggle.AddSelected((sender, e) =>
        {
            // The icon holds the current state, and GameSession receives the new value
            // immediately, not on apply.
            bool fullscreen = !fullscreenToggle.ShowIcon;
            fullscreenToggle.ShowIcon = fullscreen;
            GameSession.SetIsFullscreen(fullscreen);
        });
        crosshairToggle.AddSelected(OnCrosshairSelected);
        controlsItem.AddSelected(OnControlsSelected);
        applyItem.AddSelected(OnApplySelected);
        backItem.AddSelected(OnBackRequested);
        resetItem.AddSelected((sender, e) =>
        {
            // Volumes, hints, names and field of view stay pending until apply, while fullscreen,
            // crosshair and minimap go to GameSession at once. uiScale is set directly, not
            // through SetUiScale. The sliders must already exist, so LoadContent has to have run.
            masterVolume = masterVolumeSlider.Value = GameSession.ToScaleSlider(GameSession.DefaultMasterVolume);
            effectsVolume = effectsVolumeSlider.Value = GameSession.ToScaleSlider(GameSession.DefaultEffectsVolume);
            showHints = hintsToggle.ShowIcon = false;
            uiScale = uiScaleSlider.Value = GameSession.DefaultUiScale;
            fullscreenToggle.ShowIcon = false;
            GameSession.SetIsFullscreen(false);
            showNames = namesToggle.ShowIcon = false;
            crosshairToggle.ShowIcon = true;
            GameSession.ShowCrosshair = true;
            minimapToggle.ShowIcon = true;
            GameSession.ShowMinimap = true;
            fieldOfView = fovSlider.Value = GameSession.RadiansToFovSlider(GameSession.DefaultFieldOfView);
        });
        gameOptionToggle.AddSelected((sender, e) =>
        {
            // Calls the game's ToggleFullscreen and flips the icon, which BuildMenu seeded from
            // IsFullscreen.
            GameContext.GetGame().ToggleFullscreen();
            gameOptionToggle.ShowIcon = !gameOptionToggle.ShowIcon;
        });
        minimapToggle.AddSelected(OnMinimapSelected);
        musicToggle.AddSelected(OnMusicSelected);
        soundEffectsToggle.AddSelected(OnSoundEffectsSelected);
        fovItem.AddSelected(OnFovSelected);
        languageItem.AddSelected(onLanguageCycled);
        nextPageItem.AddSelected(OnNextPageSelected);
        previousPageItem.AddSelected((sender, e) =>
        {
            // Ignored on the first page; otherwise starts the animation that Update counts down.
            if (currentPage > 0)
            {
                targetPage = currentPage - 1;
                pageTransition = 1f;
            }
        });

        // Keeps the page that was current before a rebuild on screen.
        Menu = pages[currentPage];
    }

    private void OnMinimapSelected(object sender, ClickEventArgs e)
    {
        // Flips GameSession's value first, then mirrors the stored value in the icon.
        GameSession.ShowMinimap = !GameSession.ShowMinimap;
        minimapToggle.ShowIcon = GameSession.ShowMinimap;
    }

    internal override void LoadContent()
    {
        // ResetItems runs on every page before base.LoadContent, not only on the shown page.
        foreach (ItemList page in pages)
        {
            page.ResetItems();
        }
        base.LoadContent();
        // Sliders are created here from GameSession values with default bounds, which LayoutItems
        // replaces. Update, Draw3, LayoutItems, reset and the setters all use the sliders, so
        // LoadContent must run before any of them.
        effectsVolumeSlider = new SliderControl(default(Rectangle), GameSession.ToScaleSlider(GameSession.EffectsVolume));
        masterVolumeSlider = new SliderControl(default(Rectangle), GameSession.ToScaleSlider(GameSession.MasterVolume));
        uiScaleSlider = new SliderControl(default(Rectangle), GameSession.GetUiScale());
        fovSlider = new SliderControl(default(Rectangle), GameSession.RadiansToFovSlider(GameSession.FieldOfView));
    }

    /// <summary>
    /// Updates every frame: drags the sliders of the shown page, or animates the page change.
    /// </summary>
    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        // Sliders are dragged only while no page change is running, and only the sliders on the
        // shown page.
        if (currentPage == targetPage)
        {
            if (currentPage == 0)
            {
                // A value is read back only when UpdateDrag returns true, so an untouched slider
                // leaves its working copy alone.
                if (effectsVolumeSlider.UpdateDrag())
                {
                    SetEffectsVolume(effectsVolumeSlider.Value);
                }
                if (masterVolumeSlider.UpdateDrag())
                {
                    SetMasterVolume(masterVolumeSlider.Value);
                }
                if (uiScaleSlider.UpdateDrag())
                {
                    SetUiScale(uiScaleSlider.Value);
                }
            }
            else if (currentPage == 1 && fovSlider.UpdateDrag())
            {
                SetFieldOfView(fovSlider.Value);
            }
        }
        else
        {
            // Counts down by the fraction of the transition-off time that has passed. With a 0.5 s
            // time and 1/60 s frames, it drops about 0.033 per frame, so the change takes some 30
            // frames.
            pageTransition = pageTransition - (float)(gameTime.ElapsedGameTime.TotalSeconds / GetTransitionOffTime().TotalSeconds);
            if (pageTransition <= 0f)
            {
                // The target becomes the shown page and its ZoomFactor is reset. pageTransition is
                // set to exactly 0, so OnItemSelected accepts input again.
                currentPage = targetPage;
                pageTransition = 0f;
                pages[currentPage].ZoomFactor = 0f;
                Menu = pages[currentPage];
            }
        }

        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    }

    #region MenuItem Handlers

    private void OnControlsSelected(object sender, ClickEventArgs e)
    {
        // Opens a PagedMenuScreen on top of this one for the same controlling player.
        GetScreenManager().AddScreen(new PagedMenuScreen(EventIds.XYZ_Shoot), GetControllingPlayer());
    }

    private void SetEffectsVolume(float value)
    {
        effectsVolume = value;
        // Keeps the slider in step when the value comes from OnEffectsVolumeSelected rather than
        // from a drag.
        effectsVolumeSlider.Value = effectsVolume;
    }

    private void OnEffectsVolumeSelected(object sender, ClickEventArgs e)
    {
        float next;
        if (effectsVolume < 0.25f)
            next = 0.25f;
        else if (effectsVolume < 0.5f)
            next = 0.5f;
        else if (effectsVolume < 0.75f)
            next = 0.75f;
        else if (effectsVolume < 0.99f)
            next = 1f;
        else
            next = 0f;
        SetEffectsVolume(next);
    }

    private void SetMasterVolume(float value)
    {
        masterVolume = value;
        masterVolumeSlider.Value = masterVolume;
    }

    private void OnNamesSelected(object sender, ClickEventArgs e)
    {
        namesToggle.ShowIcon = !namesToggle.ShowIcon;
        showNames = !showNames;
    }

    private void SetUiScale(float value)
    {
        uiScale = value;
        // Unlike the other setters, this one also updates GameSession right away.
        GameSession.SetUiScale(uiScale);
        uiScaleSlider.Value = uiScale;
    }

    /// <summary>
    /// Stores the edited values and leaves the screen.
    /// </summary>
    private void OnApplySelected(object sender, ClickEventArgs e)
    {
        // Converts the working copies from slider space back to stored units. SubscribeToServer
        // then runs, and settingsApplied makes HandleBack skip the reload.
        GameSession.MasterVolume = GameSession.FromScaleSlider(masterVolume);
        GameSession.ShowNames = showNames;
        GameSession.EffectsVolume = GameSession.FromScaleSlider(effectsVolume);
        GameSession.ShowHints = showHints;
        GameSession.SetUiScale(uiScale);
        GameSession.FieldOfView = GameSession.FovSliderToRadians(fieldOfView);
        GameSession.SubscribeToServer();
        settingsApplied = true;
        // Leaves through HandleBack, the same path as the back entry.
        HandleBack(e.GetPlayerIndex());
    }

    private void OnCrosshairSelected(object sender, ClickEventArgs e)
    {
        // Applied to GameSession at once rather than held until apply, as are the music and sound
        // effects toggles.
        bool show = !crosshairToggle.ShowIcon;
        crosshairToggle.ShowIcon = show;
        GameSession.ShowCrosshair = show;
    }

    private void OnMusicSelected(object sender, ClickEventArgs e)
    {
        bool play = !musicToggle.ShowIcon;
        musicToggle.ShowIcon = play;
        GameSession.PlayMusic = play;
    }

    private void OnSoundEffectsSelected(object sender, ClickEventArgs e)
    {
        bool play = !soundEffectsToggle.ShowIcon;
        soundEffectsToggle.ShowIcon = play;
        GameSession.PlaySoundEffects = play;
    }

    private void SetFieldOfView(float value)
    {
        fieldOfView = value;
        fovSlider.Value = value;
    }

    private void OnFovSelected(object sender, ClickEventArgs e)
    {
        // The same quarter-step cycle, applied to the slider value; FovSliderToRadians converts it
        // only on apply.
        float next;
        if (fieldOfView < 0.25f)
            next = 0.25f;
        else if (fieldOfView < 0.5f)
            next = 0.5f;
        else if (fieldOfView < 0.75f)
            next = 0.75f;
        else if (fieldOfView < 0.99f)
            next = 1f;
        else
            next = 0f;
        SetFieldOfView(next);
    }

    private void OnNextPageSelected(object sender, ClickEventArgs e)
    {
        // With two pages, only page 0 can move forward. The handler sets targetPage and starts
        // pageTransition at 1.
        if (currentPage < pages.Count - 1)
        {
            targetPage = currentPage + 1;
            pageTransition = 1f;
        }
    }

    #endregion

    /// <summary>
    /// Handles input for quitting the options menu.
    /// Unapplied changes are dropped by reloading the saved settings.
    /// </summary>
    protected override void HandleBack(PlayerIndex playerIndex)
    {
        // Without apply, the saved settings are reloaded and MarkApprovedGuns is called again. A
        // culture changed by the language entry is put back, and ShutdownEntities is called as
        // after each language change.
        if (!settingsApplied)
        {
            GameSettingsLoader.LoadSavedData();
            GameSession.MarkApprovedGuns();
            if (GameSession.GetCulture() != originalCulture)
            {
                GameSession.SetCulture(originalCulture);
                GameSession.ShutdownEntities();
            }
        }

        // Walks a snapshot from the top of the stack down to the nearest MainMenuScreen3 and
        // removes the screen directly above it before the base back handling runs.
        Screen[] screens = GetScreenManager().GetScreensSnapshot();
        for (int i = screens.Length - 1; i >= 0; i--)
        {
            if (screens[i] is MainMenuScreen3)
            {
                GetScreenManager().RemoveScreen(screens[i + 1]);
                break;
            }
        }

        base.HandleBack(playerIndex);
    }

    /// <summary>
    /// Draws the sliders of the shown page and the page that is coming in.
    /// </summary>
    internal override void Draw3(GameTime gameTime)
    {
        SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();

        // Sliders are drawn in their own batch before base.Draw3, so the menu items are drawn over
        // them.
        spriteBatch.Begin();

        if (currentPage == targetPage)
        {
            if (currentPage == 0)
            {
                effectsVolumeSlider.Draw(spriteBatch, 0f);
                masterVolumeSlider.Draw(spriteBatch, 0f);
                // When GameSession.IsSoundEnabled is true, the UI scale slider is replaced by
                // outlined text in yellow and red at 0.75 scale.
                if (!GameSession.IsSoundEnabled)
                {
                    uiScaleSlider.Draw(spriteBatch, 0f);
                }
                else
                {
                    SpriteHelper.DrawOutlinedStringTransformed(spriteBatch, GetScreenManager().GetFont(), ResourceStrings2.bzh(), new Vector2((float)(hintRect.Left + 450), (float)(hintRect.Top + 380)), Color.Yellow, Color.Red, 0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0f);
                }
            }
            else if (currentPage == 1)
            {
                fovSlider.Draw(spriteBatch, 0f);
            }
        }

        spriteBatch.End();
        base.Draw3(gameTime);

        // During a page change base.Draw3 draws the current Menu, so the incoming page is drawn
        // here in a second batch. No sliders are drawn until the change ends.
        if (currentPage != targetPage)
        {
            spriteBatch.Begin();
            pages[targetPage].Draw(gameTime, spriteBatch, IsActive(), GetTransitionPosition() != 0f);
            spriteBatch.End();
        }
    }

    /// <summary>
    /// Places the sliders below their entries, or slides both pages during a page change.
    /// </summary>
    protected override void LayoutItems(ItemList list)
    {
        // When no page change is running, the base lays out the list. Each slider then goes at its
        // entry's X and 14 pixels below the following separator's Y, sized 500 by 18.
        if (currentPage == targetPage)
        {
            base.LayoutItems(list);
            if (currentPage == 0)
            {
                effectsVolumeSlider.Bounds = new Rectangle((int)list.Items[effectsVolumeIndex].Position.X, (int)(list.Items[effectsVolumeIndex + 1].Position.Y + 14f), 500, 18);
                masterVolumeSlider.Bounds = new Rectangle((int)list.Items[masterVolumeIndex].Position.X, (int)(list.Items[masterVolumeIndex + 1].Position.Y + 14f), 500, 18);
                uiScaleSlider.Bounds = new Rectangle((int)list.Items[uiScaleIndex].Position.X, (int)(list.Items[uiScaleIndex + 1].Position.Y + 14f), 500, 18);
                return;
            }
            if (currentPage == 1)
            {
                fovSlider.Bounds = new Rectangle((int)list.Items[fovIndex].Position.X, (int)(list.Items[fovIndex + 1].Position.Y + 14f), 500, 18);
                return;
            }
        }
        else
        {
            // Both pages are laid out with temporary scroll offsets. As pageTransition drops from
            // 1 to 0, the current page moves from 0 to 720 and the target page from -720 to 0; at
            // 0.5 they sit at 360 and -360. ScrollOffset is restored afterwards.
            float oldOffset = ScrollOffset;
            ScrollOffset = (float)((1f - pageTransition) * 720f);
            base.LayoutItems(pages[currentPage]);
            ScrollOffset = (float)(-pageTransition * 720f);
            base.LayoutItems(pages[targetPage]);
            ScrollOffset = oldOffset;
        }
    }

    internal void onLanguageCycled(object sender, ClickEventArgs e)
    {
        // Wraps through the five cultures, so index 4 goes back to 0. The culture is set at once
        // and ShutdownEntities runs, and HandleBack undoes this if the screen is left without
        // apply.
        cultureIndex = (cultureIndex + 1) % cultures.Length;
        GameSession.SetCulture(cultures[cultureIndex]);
        GameSession.ShutdownEntities();
        // Puts the selection back on the language entry in the current Menu.
        Menu.selectedIndex = Menu.Items.IndexOf(languageItem);
    }

    internal override void ApplyItemFonts()
    {
        foreach (ItemList page in pages)
        {
            // Every page is updated, not only the shown one, so the other page already has the
            // right font when it slides in. Shared entries are set once per page.
            foreach (MenuItem item in page.Items)
            {
                item.Font = UseAltFont ? HighlightFont : Font;
            }
        }
    }

    /// <summary>
    /// Entries can only be chosen while no page change is running.
    /// </summary>
    internal override void OnItemSelected(int index, PlayerIndex playerIndex)
    {
        // pageTransition is exactly 0 outside a page change because Update sets it to 0 when the
        // change ends.
        if (pageTransition == 0f)
        {
            base.OnItemSelected(index, playerIndex);
        }
    }
}
