/*
 * Runs a match session as a screen. The constructor starts authentication for online play and
 * creates the shared GameContext.Session. Update drives that session each frame and switches
 * between lobby input and the live match, and Draw3 renders whichever is current plus the chat
 * console. ShowMessage and ReturnToMenu pop screens and push a lobby or a server browser, and
 * ResetFocus records the ranked game id and disconnects.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Net.Sockets;

internal sealed class HostScreen : Screen
{

    /// <summary>
    /// Copied from Session.IsWireframe each frame while the match is active; together with
    /// GameHasBegun it decides whether to push the round screen.
    /// </summary>
    private static bool GameIsON = false;
    private GameOptions options;
    internal GameSettings2 config = new GameSettings2();
    /// <summary>
    /// Set on the first frame the session reports discovering and cleared when match time runs out,
    /// so that setup block can run again; Draw3 also uses it to decide whether to draw the lobby.
    /// </summary>
    private bool GameActive = false;
    internal readonly ChatConsole cursor;
    /// <summary>
    /// Mirrors Session.RoundStarted after each UpdateMatch, so checks earlier in Update see the
    /// previous frame's value.
    /// </summary>
    private bool GameHasBegun = false;
    private readonly bool Server;
    internal readonly GameLobbyScreen lobby;

    internal HostScreen(GameOptions menu, bool ser)
    {

        GameState.IsPaused = false;

        GameSession.IsPrerelease = false;

        GameContext.GetGame().SetLoading(true);

        if (!menu.IsLocal)
        {
            AuthenticationService.Start(menu.ClientId);
        }

        this.options = menu;
        this.Server = ser;

        ChatConsole ui = new ChatConsole();
        ui.IsTeamChat = false;
        ui.SetOpen(false);
        ui.UsePageKeys = true;
        this.cursor = ui;
        this.cursor.SetOpen(GameContext.GetGame().IsMouseVisible);

        try
        {
            GameContext.Session = new GameSession2(this.options, this.Server);
        }
        catch (System.Exception ex)
        {
            System.Net.Sockets.SocketException ufo = ex as System.Net.Sockets.SocketException;

            if (ufo != null)
            {
                // These two socket error codes clear the loading indicator and surface as a
                // NetworkException; any other socket code is only logged before the original
                // exception is rethrown.
                if (ufo.ErrorCode == 10048 || ufo.ErrorCode == 10013)
                {
                    GameContext.GetGame().SetLoading(false);
                    throw new NetworkException();
                }
                else
                {
                    GameState2.Log.BufferInfo("FAILED TO FIND SOCKET, ERROR CODE: " + (System.Net.Sockets.SocketError)ufo.ErrorCode);
                }
            }

            throw;
        }

        GameContext.Session.ResetMatch(false);

        GameContext.Session.GetLocalPlayer().IsCursorOpen = cursor.IsOpen();

        if (!this.options.IsHost)
        {
            config = GameState.Session;
        }

        this.lobby = new GameLobbyScreen();

        GameSession.GameChat = null;
    }

    internal Dictionary<uint, Microsoft.Xna.Framework.Graphics.Texture2D> GetTextures()
    {
        return this.lobby.MapImages;
    }

    internal override void LoadContent()
    {
        this.cursor.LoadContent();

        // Iterates a snapshot so removing screens does not disturb the loop; every screen except
        // HostScreen instances is dropped.
        foreach (Screen accumulatedState in GetScreenManager().GetScreensSnapshot())
        {
            if (!(accumulatedState is HostScreen))
            {
                GetScreenManager().RemoveScreen(accumulatedState);
            }
        }

        GameContext.Session.LoadContent();
        this.lobby.LoadContent();
    }

    internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
    {
        // Passes false for coveredByOtherScreen so this screen keeps updating while menus or the
        // round screen sit on top.
        base.Update(gameTime, otherScreenHasFocus, false);

        // A debug view or busy session aborts to the menu and skips the rest of this frame.
        if (GameContext.Session.IsDebugView || GameContext.Session.IsBusy())
        {
            ReturnToMenu();
            return;
        }

        if (GameContext.Session.IsActive)
        {
            GameIsON = GameContext.Session.IsWireframe;
            cursor.UsePageKeys = false;

            // One-shot request: clears invulnerability on every player, then resets the flag so it
            // happens once.
            if (GameContext.Session.IsChatVisible)
            {
                foreach (PlayerCharacter e in GameContext.Session.Players.Values)
                {
                    e.IsInvulnerable = false;
                }

                GameContext.Session.IsChatVisible = false;
            }

            if (GameHasBegun && GameIsON)
            {
                ShowRoundScreen();
            }
        }
        else
        {
            cursor.UsePageKeys = true;
            GameContext.ShowMouse();

            lobby.ProcessInput(IsActive());
        }


        // In the lobby the chat console follows mouse visibility while this screen is active and
        // is closed when it is not.
        if (!GameContext.Session.IsActive)
        {
            if (GameContext.GetGame().IsMouseVisible && IsActive())
            {
                cursor.SetOpen(true);
            }
            else if (!IsActive())
            {
                cursor.SetOpen(false);
            }
        }

        if (GameContext.Session.MatchSecondsLeft <= 0f)
        {
            GameActive = false;
            GameContext.ShowMouse();
        }

        // Runs on the first discovering frame, and again once expired match time has cleared
        // GameActive; it opens the chat console and, for the host, sends a status update.
        if (GameContext.Session.IsDiscovering && !GameActive)
        {
            GameContext.GetGame().SetLoading(false);
            GameActive = true;
            cursor.SetOpen(true);

            GameContext.Session.GetLocalPlayer().IsCursorOpen = true;

            if (this.options.IsHost)
            {         
                GameContext.Session.SendStatusUpdate();  
                lobby.RefitNameButton();
            }
          
        }

        if (!GameHasBegun && GameContext.Session.IsDiscovering)
        {
            cursor.CanSend = false;
            cursor.IsFading = false;
            PollKeyboard();
        }

        if (GameContext.Session.IsDiscovering)
        {
            cursor.Update(gameTime);
        }

        // update
        GameContext.Session.UpdateMatch(gameTime, this);
        // Refreshed after UpdateMatch so config and GameHasBegun reflect this frame's state.
        this.config = GameState.Session;

        GameHasBegun = GameContext.Session.RoundStarted;

        // A game state of 2 or more ends the screen through ShowMessage with a resource string.
        if (GameContext.Session.GetGameState() >= 2)
        {
            ShowMessage(ResourceStrings2.daf());
        }

        // IsFullscreen acts as a guard so TitleScreen3 is pushed once while it stays set;
        // GetControllingPlayer must have a value here.
        if (GameContext.Session.IsPaused && !GameContext.Session.IsFullscreen)
        {
            GameContext.Session.IsFullscreen = true;
            GetScreenManager().AddScreen(new TitleScreen3(), GetControllingPlayer().Value);
        }
    }

    internal void ShowMessage(string v)
    {
        GameContext.GetGame().SetLoading(false);

        // Online sessions log the message, flush the log to file and show it as the lobby's status
        // text; local sessions return to the server browser without it. Both paths push a
        // DebugOverlay first and exit this screen.
        if (!this.options.IsLocal)
        {
            GameState2.Log.BufferInfo(v);
            GameState2.Log.FlushToFile();
            DebugOverlay ip = new DebugOverlay();
            GetScreenManager().AddScreen(ip, PlayerIndex.One);
            LobbyScreen lobbyScreen = new LobbyScreen();
            lobbyScreen.StatusText = v;
            GetScreenManager().AddScreen(lobbyScreen, PlayerIndex.One);

            ExitScreen();
            

            return;
        }

        DebugOverlay ip2 = new DebugOverlay();
        GetScreenManager().AddScreen(ip2, PlayerIndex.One);

        ServerBrowserScreen res = new ServerBrowserScreen();
        GetScreenManager().AddScreen(res, PlayerIndex.One);
        ExitScreen();
        
    }

    internal override void HandleInput(InputSnapshot input)
    {
        if (input == null)
        {
            throw new ArgumentNullException(ResourceStrings.ResolveString(474044235));
        }


        if (GetControllingPlayer().HasValue)
        {
            InputSnapshot snapshot = input;
            Microsoft.Xna.Framework.PlayerIndex? playerIndex = GetControllingPlayer();

            if (playerIndex != null)
            {
                HandlePlayerInput(snapshot, playerIndex.Value);
            }
        }
    }

    private void HandlePlayerInput(InputSnapshot support, PlayerIndex i)
    {
        Microsoft.Xna.Framework.Input.GamePadState gamePadState = support.GamePadStates[(int)i];
        // A gamepad that is now disconnected but was recorded as connected counts like pressing
        // Start or Escape.
        bool flag = !gamePadState.IsConnected && support.Connected[(int)i];
        if (support.WasStartOrEscapePressed(new PlayerIndex?(i)) || flag)
        {
            GameContext.Session.GetLocalPlayer().Batcher.StopAllSounds();
            // The cursor stays open only when the pause was caused by a disconnect.
            GameContext.Session.GetLocalPlayer().IsCursorOpen = flag;
            GameContext.Session.GetLocalPlayer().IsChatOpen = false;   // Esc closes the chat console, as its Enter does

            this.cursor.SetOpen(false);
            this.cursor.IsFading = true;
            // The pause menu opens during a match, or in the lobby when the team dropdown is not
            // closed.
            if (GameContext.Session.IsActive || !this.lobby.IsTeamDropdownClosed())
            {
                GetScreenManager().AddScreen(new MainMenuScreen3(), new PlayerIndex?(i));
            }
            if (flag)
            {
                support.Connected[(int)i] = false;
            }
        }
    }

    internal void PollKeyboard()
    {
        Keyboard.GetState();
    }



    private void ShowRoundScreen()
    {
        // Clearing IsWireframe makes the next frame read GameIsON as false, so the round screen is
        // pushed once; while paused nothing is pushed and the check repeats.
        if (!GameContext.Session.IsPaused)
        {
            GameContext.Session.IsWireframe = false;
            GetScreenManager().AddScreen(new RoundScreen(), PlayerIndex.One);
        }
    }

    internal override void Draw3(GameTime gameTime)
    {
        SpriteBatch rlg = GetScreenManager().GetSpriteBatch();

        // The match renders once the round has started; before that the lobby is drawn only after
        // discovery began.
        if (GameHasBegun)
        {
            GameContext.Session.RenderFrame(gameTime, rlg);
        }
        else if (GameActive)
        {
            this.lobby.Draw(rlg, gameTime);
        }

        if (!GameSession.IsUpdateAvailable && !GameSession.IsRegistering)
        {
            this.cursor.Draw(rlg, gameTime);
        }

    }


    internal void ReturnToMenu()
    {

        ((ChunkRenderer)GameContext.Session.Hud).StopWorker();

        Screen[] acv = GetScreenManager().GetScreensSnapshot();

        // Removes screens from the top down through the nearest HostScreen, leaving any screens
        // beneath it in place.
        for (int p = acv.Length - 1; p >= 0; p--)
        {
            GetScreenManager().RemoveScreen(acv[p]);
            if (acv[p] is HostScreen)
            {
                break;
            }
        }

        // Local sessions return to the server browser; online ones go to the lobby, which shows
        // the session's chat log as its status text.
        if (GameContext.Session.Config.IsLocal)
        {
            ServerBrowserScreen resumer2 = new ServerBrowserScreen();
            DebugOverlay resume = new DebugOverlay();
            GetScreenManager().AddScreen(resume, PlayerIndex.One);
            GetScreenManager().AddScreen(resumer2, PlayerIndex.One);
        }
        else
        {
            DebugOverlay resume = new DebugOverlay();
            GetScreenManager().AddScreen(resume, PlayerIndex.One);
            LobbyScreen lobbyScreen = new LobbyScreen();
            GetScreenManager().AddScreen(lobbyScreen, PlayerIndex.One);
            lobbyScreen.StatusText = GameContext.Session.ChatLog;
        }

        GameContext.GetGame().SetLoading(false);
    }

    internal override void ResetFocus()
    {
        if (GameContext.Session != null)
        {


            // LastTick keeps the game id only for a ranked game with a real id and a non-spectator
            // local player; every other case stores -1.
            if (GameState.Session.IsRanked && GameContext.Session.GameId != -1L)
            {
                if (GameContext.Session.GetLocalPlayer().Team != Team.XYZ_Spectator)
                {
                    GameContext.LastTick = GameContext.Session.GameId;
                }
                else
                {
                    GameContext.LastTick = -1L;
                }
            }
            else
            {
                GameContext.LastTick = -1L;
            }

            GameState2.Log.BufferInfo("D");
            GameContext.Session.Disconnect("DEALLOCATING RESOURCES...");
        }

        GameContext.SoundPlayer = null;

        base.ResetFocus();

    }

    internal override void OnDispose()
    {
        this.lobby.LayoutButtons();
    }
}
