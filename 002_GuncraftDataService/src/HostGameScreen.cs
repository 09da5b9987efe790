/*
 * Menu screen for hosting a local game. Two items start hosting directly: one with a flat world
 * generator and one with a terrain generator. Other items open further screens, and the start-game
 * and texture-editor items first pass through a StatsPanel when the player is a preorder owner.
 * StartHosting builds host options, sets the pause and prerelease flags, opens the round HUD and
 * removes this screen. If the port is busy or access is denied, it instead shows a message and
 * stays open. The follow-up steps after hosting run only when a session exists and then reset
 * world state through ResetWorld.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;
using Microsoft.Xna.Framework;

internal sealed class HostGameScreen : MenuScreen3
{
    internal HostGameScreen()
        : base(ResourceStrings2.HostGameTitle())
    {
        // Items and handler names do not match one to one. Start game goes to OnReadyToggled,
        // texture editor to OnPlayersToggled, battle stage to OnCancelSelected, mob spawner to
        // OnBackSelected, and the last item to OnBackRequested.
        this.Menu.AddItem(new MenuItem(ResourceStrings2.HostFlatWorldItem(), null)).AddSelected(this.OnHostSelected);
        this.Menu.AddItem(new MenuItem(ResourceStrings2.HostLoadMapItem(), null)).AddSelected(this.OnLoadMapSelected);
        this.Menu.AddItem(new MenuItem(ResourceStrings2.HostStartGameItem(), null)).AddSelected(this.OnReadyToggled);
        this.Menu.AddItem(new MenuItem(ResourceStrings2.HostTextureEditorItem(), null)).AddSelected(this.OnPlayersToggled);
        this.Menu.AddItem(new MenuItem(ResourceStrings2.HostBattleStageItem(), null)).AddSelected(this.OnCancelSelected);
        this.Menu.AddItem(new MenuItem(ResourceStrings2.HostMobSpawnerItem(), null)).AddSelected(this.OnBackSelected);
        this.Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), null)).AddSelected(this.OnBackRequested);
    }

    /// <summary>
    /// Opens the listen server on a flat world
    /// </summary>
    internal void OnHostSelected(object sender, ClickEventArgs e)
    {
        // The generator is assigned before StartHosting, so it is already set when the hosting
        // screen is created.
        WorldManager.Generator = new FlatGenerator(2, 3, 4, 5);
        this.StartHosting();
    }

    internal void OnLoadMapSelected(object sender, ClickEventArgs e)
    {
        WorldManager.Generator = new TerrainGenerator();
        this.StartHosting();

        // ResetWorld and the player calls need a session, so these steps are skipped when none
        // exists after StartHosting.
        if (GameContext.Session != null)
        {
            // Resets the active block types by copying the defaults over them from index 0.
            WorldManager.DefaultBlockTypes.CopyTo(WorldManager.ActiveBlockTypes, 0);
            GameContext.Session.IsChatOpen = true;
            GameContext.Session.GetLocalPlayer().CreateAbilities();
            this.ResetWorld();
        }
    }

    internal void OnStartGameSelected(object sender, ClickEventArgs e)
    {
        WorldManager.Generator = new TerrainGenerator();
        this.StartHosting();

        if (GameContext.Session != null)
        {
            WorldManager.GunHandlePositions.Clear();
            // Puts the local player into a fresh, non-spectating state, replaces preferences with
            // new defaults and sets a white background. The reset runs before this screen is left
            // through OnBackRequested.
            GameContext.Session.HasPendingRespawn = true;

            PlayerCharacter localPlayer = GameContext.Session.GetLocalPlayer();
            localPlayer.IsRespawning = false;
            localPlayer.SetSpectating(false);

            GameContext.Session.GetLocalPlayer().ResetState();
            GameContext.Session.Preferences = new GameOptions2();
            WorldManager.BackgroundColor = new Vector4(1f, 1f, 1f, 1f);
            this.ResetWorld();
            this.OnBackRequested(sender, e);
        }
    }

    internal void OnOptionsSelected(object sender, ClickEventArgs e)
    {
        this.GetScreenManager().AddScreen(new TextureEditorScreen(), this.GetControllingPlayer());
    }

    /// <summary>
    /// Opens the listen server
    /// </summary>
    private void StartHosting()
    {
        // The host listens on port 20501. The server name is a resource string followed by that
        // port number.
        GameOptions options = new GameOptions { IsHost = true, Port = 20501, Password = string.Empty };
        options.ServerName = string.Concat(ResourceStrings.ResolveString(474050302), options.Port);
        options.IsLocal = true;
        // Uses the HostAddress app setting when present, otherwise a resource string. A malformed
        // value makes IPAddress.Parse throw FormatException, which the SocketException handler
        // below does not catch.
        options.Address = System.Net.IPAddress.Parse(System.Configuration.ConfigurationManager.AppSettings["HostAddress"] ?? ResourceStrings.ResolveString(474073915));

        GameState.IsPaused = true;
        GameSession.IsPrerelease = true;

        // This screen is removed only if adding the HUD succeeds.
        try
        {
            this.GetScreenManager().AddScreen(new RoundTimerHud(options), this.GetControllingPlayer());
            this.GetScreenManager().RemoveScreen(this);
        }
        catch (SocketException ex)
        {
            // A busy or refused port shows a message with the port number and clears the loading
            // state while this screen stays open. Any other socket error is logged with its code
            // and rethrown.
            if (ex.SocketErrorCode == SocketError.AddressAlreadyInUse ||
                ex.SocketErrorCode == SocketError.AccessDenied)
            {
                GameState2.ShowMessage(string.Format(ResourceStrings2.PortInUseFormat(), options.Port),
                    ResourceStrings.ResolveString(474073803), MessageBoxButtons.OK, MessageBoxIcon.None);

                GameContext.GetGame().SetLoading(false);
            }
            else
            {
                GameState2.Log.Write(string.Concat(ResourceStrings.ResolveString(474075565), ex.SocketErrorCode));
                throw;
            }
        }
    }

    /// <summary>
    /// Dereferences the session's HUD, so callers run it only when GameContext.Session is not null.
    /// </summary>
    private void ResetWorld()
    {
        WorldManager.ClearSpecialBlocks();
        GameContext.Session.Hud.Reset();
    }

    internal void OnCancelSelected(object sender, ClickEventArgs e)
    {
        this.GetScreenManager().AddScreen(new BattleStage(), this.GetControllingPlayer());
    }

    internal void OnBackSelected(object sender, ClickEventArgs e)
    {
        this.GetScreenManager().AddScreen(new MobSpawner(), this.GetControllingPlayer());
    }

    internal void OnReadyToggled(object sender, ClickEventArgs e)
    {
        if (GameSession.IsPreorderOwner)
        {
            // Preorder owners go through a StatsPanel that calls OnStartGameSelected. Everyone
            // else gets a TitleScreen.
            this.GetScreenManager().AddScreen(new StatsPanel(new EventHandler<ClickEventArgs>(this.OnStartGameSelected)), this.GetControllingPlayer());
            return;
        }
        this.GetScreenManager().AddScreen(new TitleScreen(false), this.GetControllingPlayer());
    }

    internal void OnPlayersToggled(object sender, ClickEventArgs e)
    {
        if (GameSession.IsPreorderOwner)
        {
            // Same gate as OnReadyToggled, but the StatsPanel leads to OnOptionsSelected, which
            // opens the texture editor.
            this.GetScreenManager().AddScreen(new StatsPanel(new EventHandler<ClickEventArgs>(this.OnOptionsSelected)), this.GetControllingPlayer());
            return;
        }
        this.GetScreenManager().AddScreen(new TitleScreen(false), this.GetControllingPlayer());
    }
}
