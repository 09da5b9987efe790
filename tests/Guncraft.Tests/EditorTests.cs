using System;
using System.IO;
using System.Linq;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Xunit;

// The editors of the host-game menu (main menu -> Host game): world and prefab editors, gun-model and texture editors.
[Collection("client")]
public class EditorTests
{
    readonly ClientHarness client;
    public EditorTests(ClientHarness client) { this.client = client; }

    static Screen TopScreen()
    {
        return GameContext.GetGame().GetScreenManager().GetScreensSnapshot().Last();
    }

    void Pick(MenuScreen3 screen, string text)
    {
        client.Do(() => screen.Menu.Items.First(i => i.GetText() == text).Select(PlayerIndex.One));
    }

    HostGameScreen OpenHostGameMenu()
    {
        MainMenuScreen2 main = client.Show(() => new MainMenuScreen2());
        Pick(main, ResourceStrings2.HostGameButtonText().ToUpper(GameSession.GetCulture()));
        HostGameScreen host = client.Top<HostGameScreen>();
        Assert.NotNull(host);
        return host;
    }

    // Gun-model editor (start) and texture editor: both sit behind the preorder check, so without a login the advert
    // (TitleScreen) opens instead, and its Back returns to the host-game menu.
    [Fact]
    public void TheGunModelAndTextureEditorsStopAtThePreorderGate()
    {
        HostGameScreen host = OpenHostGameMenu();
        foreach (string item in new[] { ResourceStrings2.HostStartGameItem(), ResourceStrings2.HostTextureEditorItem() })
        {
            Pick(host, item);
            TitleScreen advert = client.Top<TitleScreen>();
            Assert.NotNull(advert);
            Pick(advert, ResourceStrings2.ResourceText057());
            client.WaitFor(() => TopScreen() == host);
        }
        Assert.False(client.Do(() => GameContext.GetGame().GetScreenManager().GetScreensSnapshot().Any(s => s is StatsPanel || s is TextureEditorScreen || s is HostScreen)));
    }

    // Main menu -> Host game -> flat world: the editor session (GameState.IsPaused) on the client's own host.
    void StartWorldEditor()
    {
        HostGameScreen host = OpenHostGameMenu();
        client.Do(() => host.Menu.Items[0].Select(PlayerIndex.One));
        // The flat world's chunks come with a round start (host -> LoadWorld); here they are generated from the editor's
        // generator as HostGameScreen.ResetWorld does for the other editor entries.
        client.WaitFor(() => GameState.IsPaused && ((GameSession2)GameContext.Session).IsConnected, 60);
        client.Do(() => GameContext.Session.Hud.Reset());
    }

    void StopHost()
    {
        GameHost2 server = client.Do(() => GameState.CurrentInput);
        client.Do(() => server.RequestStop());
        SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
    }

    // Pause menu -> Exit -> yes: the session ends (the editor mode with it) and the main menu returns.
    void LeaveEditor()
    {
        Pick(client.Do(() => OpenPauseMenu()), ResourceStrings2.ExitText());
        Pick(client.Top<EventBridge>(), ResourceStrings2.YesText());
        client.WaitFor(() => TopScreen() is MainMenuScreen2 && !GameState.IsPaused);
        StopHost();
    }

    static MainMenuScreen3 OpenPauseMenu()
    {
        MainMenuScreen3 pause = new MainMenuScreen3();
        GameContext.GetGame().GetScreenManager().AddScreen(pause, PlayerIndex.One);
        return pause;
    }

    // World editor: build a block, name the map and save it (the save dialog stops at its hidden filter; its OK branch,
    // SaveMap, writes the file), leave, and load the file (LoadMap, the open dialog's OK branch) in a new editor session.
    [Fact]
    public void AWorldBuiltInTheEditorIsNamedSavedAndLoadedInANewSession()
    {
        string path = Path.Combine(Path.GetTempPath(), "EDITOR-" + Guid.NewGuid().ToString("N") + ".map");
        try
        {
            StartWorldEditor();
            // Place a block on the ground as the block tool does (GameScreen.PlaceBlock -> WorldManager.PlaceBlockAt, which also
            // sends Build to the host). The tool itself needs the class rules a round start gives, and its input has no caller.
            var built = client.Do(() => WorldManager.ActiveBlockTypes[0]);
            GridPoint cell = client.Do(() =>
            {
                Chunk chunk = WorldManager.World.Values.First();
                GridPoint target = new GridPoint(chunk.Origin.X + 8u, chunk.GetTopSolidY(8, 8) + 1u, chunk.Origin.Z + 8u);
                var block = WorldManager.GetBlockAtPosition(target);
                block.Type = built;
                WorldManager.PlaceBlockAt(target, block, BlockFace.One, BlastFlags.None, true);
                return target;
            });
            client.WaitFor(() => WorldManager.GetBlockAtPosition(cell).Type == built);

            // Pause menu: "save world" and the map-name screen's confirm both open the save dialog, which stops at its filter.
            MainMenuScreen3 pause = client.Do(() => OpenPauseMenu());
            Assert.IsType<ArgumentException>(Assert.Throws<Exception>(() => Pick(pause, ResourceStrings2.SaveWorldText())).InnerException);
            Pick(pause, ResourceStrings2.LeaveEditorText());
            MenuScreen naming = client.Top<MenuScreen>();
            client.Do(() => ((TextInputField)naming.Menu.Items[0]).Text = "Fortress");
            Assert.IsType<ArgumentException>(Assert.Throws<Exception>(() => Pick(naming, ResourceStrings2.ConfirmLabel())).InnerException);
            Assert.Equal("Fortress", client.Do(() => WorldManager.MapName));
            client.Do(() => WorldManager.World.SaveMap(GameContext.Session.GetLocalPlayer(), path));

            LeaveEditor();

            StartWorldEditor();
            Assert.NotEqual(built, client.Do(() => WorldManager.GetBlockAtPosition(cell).Type));
            client.Do(() => WorldManager.World.LoadMap(path));
            Assert.Equal(built, client.Do(() => WorldManager.GetBlockAtPosition(cell).Type));
            Assert.Equal("Fortress", client.Do(() => WorldManager.MapName));
            LeaveEditor();
        }
        finally
        {
            StopHost();
            client.Do(() => WorldManager.World.ClearWorldData());
            File.Delete(path);
        }
    }

}
