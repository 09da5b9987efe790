#pragma warning disable 105
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using GuncraftDataService;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#pragma warning restore 105

/// <summary>
/// Main Menu Screen
/// </summary>
internal sealed class MainMenuScreen2 : MenuScreen3
{
    private const float CONTENT_UPDATE_PERIOD = 5f;

    // Reference to the form wrapping the game window (needed for setting the cursor)
    private readonly Form gameWindow;
    private int currentContentIndex;
    private float nextContentUpdateCountdown;

    /// <summary>
    /// Constructs a new main menu screen
    /// </summary>
    internal MainMenuScreen2()
        : base(ResourceStrings.ResolveString(474061708))
    {
        Form gameWindowForm = Control.FromHandle(GameContext.GetGame().Window.Handle) as Form;
        gameWindow = gameWindowForm;
        GameSession.IsPrerelease = false;
        GameState.IsPaused = false;
        AuthenticationService.QueueStatus(UserInfo.GameStatus.InMenu, string.Empty);
        BuildMenu();
    } // MainMenuScreen2()

    // Background poster image
    private static Rectangle contentBounds = new Rectangle(0, 0, 0, 0);
    private static object contentLock = new object();
    private static List<GameSession.ImageEntry> contentImages = null;

    /// <summary>
    /// Adds all of the interactive buttons into the menu
    /// </summary>
    internal override void BuildMenu()
    {
        Menu.Items.Clear();

        MenuItem lobbyButton = new MenuItem(ResourceStrings2.LobbyButtonText().ToUpper(GameSession.GetCulture()), Font);
        MenuItem optionsButton = new MenuItem(ResourceStrings2.OptionsButtonText().ToUpper(GameSession.GetCulture()), Font);
        MenuItem hostGameButton = new MenuItem(ResourceStrings2.HostGameButtonText().ToUpper(GameSession.GetCulture()), Font);
        MenuItem extrasButton = new MenuItem(ResourceStrings2.ExtrasButtonText().ToUpper(GameSession.GetCulture()), Font);
        MenuItem titleButton = new MenuItem(ResourceStrings2.TitleButtonText().ToUpper(GameSession.GetCulture()), Font);
        MenuItem settingsButton = new MenuItem(ResourceStrings2.SettingsButtonText().ToUpper(GameSession.GetCulture()), Font);
        MenuItem backButton = string.IsNullOrEmpty(GameState2.ClientId)
            ? new MenuItem(ResourceStrings2.BackButtonText().ToUpper(GameSession.GetCulture()), Font)
            : new MenuItem(ResourceStrings2.LeaveButtonText().ToUpper(GameSession.GetCulture()), Font);

        // Exit
        MenuItem exitButton = new MenuItem(ResourceStrings2.ExitButtonText().ToUpper(GameSession.GetCulture()), Font);

        if (GameSession.IsPreorderOwner)
        {
            lobbyButton.AddSelected(new EventHandler<ClickEventArgs>(LobbyButtonMouseClicked));
        }
        else
        {
            lobbyButton.AddSelected(new EventHandler<ClickEventArgs>(
                delegate(object sender, ClickEventArgs e)
                {
                    TitleScreen titleScreen = new TitleScreen(true);
                    GetScreenManager().AddScreen(titleScreen, e.GetPlayerIndex());
                }));
        }

        optionsButton.AddSelected(new EventHandler<ClickEventArgs>(
            delegate(object sender, ClickEventArgs e)
            {
                GameState.IsPaused = false;
                OptionsMenu optionsMenu = new OptionsMenu();
                GetScreenManager().AddScreen(optionsMenu, e.GetPlayerIndex());
            }));

        extrasButton.AddSelected(new EventHandler<ClickEventArgs>(
            delegate(object sender, ClickEventArgs e)
            {
                ExtrasScreen extrasScreen = new ExtrasScreen(true);
                GetScreenManager().AddScreen(extrasScreen, e.GetPlayerIndex());
            }));

        hostGameButton.AddSelected(new EventHandler<ClickEventArgs>(OnLoadoutClicked));
        titleButton.AddSelected(new EventHandler<ClickEventArgs>(TitleButtonMouseClicked));
        settingsButton.AddSelected(new EventHandler<ClickEventArgs>(SettingsButtonMouseClicked));
        backButton.AddSelected(new EventHandler<ClickEventArgs>(OnBackRequested));
        exitButton.AddSelected(new EventHandler<ClickEventArgs>(ExitButtonMouseClicked));

        if (!string.IsNullOrEmpty(GameState2.ClientId))
        {
            Menu.AddItem(lobbyButton);
        }

        Menu.AddItem(optionsButton);
        Menu.AddItem(extrasButton);
        Menu.AddItem(hostGameButton);
        Menu.AddItem(settingsButton);
        Menu.AddItem(titleButton);
        Menu.AddItem(backButton);
        Menu.AddItem(exitButton);
    } // BuildMenu()

    /// <summary>
    /// Loads the content images, or picks a new one if they are already loaded
    /// </summary>
    internal override void LoadContent()
    {
        object lockObj = null;
        try
        {
            Monitor.Enter(lockObj = contentLock);

            // Get a set of fresh images.
            if (contentImages == null)
            {
                LoadBackgrounds();
            }
            else
            {
                // Make sure we get a new image each time the content is loaded.
                currentContentIndex = GameState2.RandomSource.Next(contentImages.Count);
            }
        }
        finally
        {
            if (lockObj != null)
            {
                Monitor.Exit(lockObj);
            }
        }

        base.LoadContent();
    } // LoadContent()

    /// <summary>
    /// Called when the lobby button is pressed; switches to the lobby screen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void LobbyButtonMouseClicked(object sender, ClickEventArgs e)
    {
        GameState.IsPaused = false;
        LobbyScreen lobbyScreen = new LobbyScreen();
        GetScreenManager().AddScreen(lobbyScreen, e.GetPlayerIndex());
        GetScreenManager().RemoveScreen(this);
    } // LobbyButtonMouseClicked( sender, e )

    /// <summary>
    /// Called when the title button is pressed; opens the title screen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void TitleButtonMouseClicked(object sender, ClickEventArgs e)
    {
        TitleScreen2 titleScreen = new TitleScreen2();
        GetScreenManager().AddScreen(titleScreen, e.GetPlayerIndex());
    } // TitleButtonMouseClicked( sender, e )

    /// <summary>
    /// Called when the settings button is pressed; opens the settings screen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void SettingsButtonMouseClicked(object sender, ClickEventArgs e)
    {
        SettingsScreen settingsScreen = new SettingsScreen();
        GetScreenManager().AddScreen(settingsScreen, e.GetPlayerIndex());
    } // SettingsButtonMouseClicked( sender, e )

    /// <summary>
    /// Exit button was pressed; asks for confirmation before closing the game
    /// </summary>
    /// <param name="sender">Object that is signaling this event</param>
    /// <param name="e">Information about what initiated this event</param>
    private void ExitButtonMouseClicked(object sender, ClickEventArgs e)
    {
        EventBridge confirmExit = new EventBridge(ResourceStrings2.ExitConfirmTitle(), ResourceStrings2.ExitConfirmText(), ResourceStrings2.ExitConfirmAccept());
        confirmExit.AddTriggered(new EventHandler<ClickEventArgs>(
            delegate(object confirmSender, ClickEventArgs confirmArgs)
            {
                GameContext.GetGame().Exit();
            }));
        GetScreenManager().AddScreen(confirmExit, e.GetPlayerIndex());
    } // ExitButtonMouseClicked(sender, e)

    /// <summary>
    /// Goes back to the main menu screen
    /// </summary>
    /// <param name="playerIndex">Player that asked to go back</param>
    protected override void HandleBack(PlayerIndex playerIndex)
    {
        GetScreenManager().AddScreen(new MainMenuScreen(), playerIndex);
        ScrollDownFactor = -1;
        ExitScreen();
    } // HandleBack( playerIndex )

    /// <summary>
    /// Draws the menu to the spriteBatch, if needed. Follows the standard XNA Draw pattern.
    /// </summary>
    /// <param name="gameTime">Time passed since the last call to Draw</param>
    internal override void Draw3(GameTime gameTime)
    {
        object lockObj = null;
        SpriteBatch spriteBatch = GetScreenManager().GetSpriteBatch();
        base.Draw3(gameTime);
        try
        {
            Monitor.Enter(lockObj = contentLock);
            if (contentImages != null && contentImages.Count > 0 && GetTransitionPosition() == 0f)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default,
                                    RasterizerState.CullNone);

                SpriteHelper.DrawSelectionFrame(spriteBatch, new Rectangle(contentBounds.X + 8, contentBounds.Y, contentBounds.Width - 16, contentBounds.Height), false, false);
                spriteBatch.Draw(contentImages[currentContentIndex].Texture, contentBounds, Color.White);

                spriteBatch.End();
            }
        }
        finally
        {
            if (lockObj != null)
            {
                Monitor.Exit(lockObj);
            }
        }
    } // Draw3( gameTime )

    /// <summary>
    /// Updates the game object, if needed. Follows the standard Update pattern used by XNA.
    /// </summary>
    /// <param name="gameTime">Time passed since the last call to Update.</param>
    /// <param name="otherScreenHasFocus">Whether another screen has the focus</param>
    /// <param name="coveredByOtherScreen">Whether another screen covers this one</param>
    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        object lockObj = null;
        try
        {
            Monitor.Enter(lockObj = contentLock);
            if (contentImages != null && contentImages.Count > 0)
            {
                // Show a hand cursor while the mouse is over the content image.
                if (!otherScreenHasFocus)
                {
                    if (contentBounds.Contains(InputBindings.GetMousePosition()) && GetTransitionPosition() == 0f)
                    {
                        gameWindow.Cursor = Cursors.Hand;
                        if (InputBindings.IsMouseLeftDown() && !GameContext.OpenUrl(contentImages[currentContentIndex].Title) &&
                            contentImages[currentContentIndex].Caption != null)
                        {
                            GameContext.OpenUrl(contentImages[currentContentIndex].Caption);
                        }
                    }
                    else
                    {
                        gameWindow.Cursor = Cursors.Arrow;
                    }
                }

                // Update the time until the next content picture change.
                nextContentUpdateCountdown += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (nextContentUpdateCountdown >= CONTENT_UPDATE_PERIOD)
                {
                    currentContentIndex = (currentContentIndex + 1) % contentImages.Count;
                    nextContentUpdateCountdown = 0f;
                }
            }
        }
        finally
        {
            if (lockObj != null)
            {
                Monitor.Exit(lockObj);
            }
        }

        if (!IsActive())
        {
            gameWindow.Cursor = Cursors.Arrow;
        }

        base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
    } // Update

    /// <summary>
    /// Called when the host game button is pressed; opens the host game screen
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal void OnLoadoutClicked(object sender, ClickEventArgs e)
    {
        ScreenManager screenManager = GetScreenManager();
        HostGameScreen hostGameScreen = new HostGameScreen();
        screenManager.AddScreen(hostGameScreen, GetControllingPlayer());
    } // OnLoadoutClicked( sender, e )

    /// <summary>
    /// Retrieves the list of content images in the background and stores them for display
    /// </summary>
    internal void LoadBackgrounds()
    {
        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += (sender, e) =>
                             {
                                 List<GameSession.ImageEntry> contentData = GameSession.LoadImageEntries(ResourceStrings.ResolveString(474061715));
                                 if (contentData != null)
                                 {
                                     currentContentIndex = GameState2.RandomSource.Next(contentData.Count);
                                     object lockObj = null;
                                     try
                                     {
                                         Monitor.Enter(lockObj = contentLock);
                                         contentImages = contentData;
                                         if (contentImages.Count > 0)
                                         {
                                             contentBounds = new Rectangle((int)(Menu.ListPosition.X - contentImages[0].Texture.Width) / 2,
                                                                           (720 - contentImages[0].Texture.Height) / 2,
                                                                           contentImages[0].Texture.Width, contentImages[0].Texture.Height);
                                         }
                                     }
                                     finally
                                     {
                                         if (lockObj != null)
                                         {
                                             Monitor.Exit(lockObj);
                                         }
                                     }
                                 }
                             };

        worker.WorkerSupportsCancellation = false;
        worker.WorkerReportsProgress = false;
        worker.RunWorkerAsync();
    } // LoadBackgrounds()

    /// <summary>
    /// Places the mouse cursor back in the default arrow after this menu loses visual focus.
    /// </summary>
    internal override void ResetFocus()
    {
        base.ResetFocus();

        gameWindow.Cursor = Cursors.Arrow;
    } // ResetFocus()
} // class MainMenuScreen2
