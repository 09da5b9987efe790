using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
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
        Assert.False(client.Do(() => GameContext.GetGame().GetScreenManager().GetScreensSnapshot().Any(s => s is StatsPanel || s is TextureEditorScreen || s is RoundTimerHud)));
    }

    // Main menu -> Host game -> flat world: the editor session (GameState.IsPaused) on the client's own host.
    internal void StartWorldEditor()
    {
        HostGameScreen host = OpenHostGameMenu();
        client.Do(() => host.Menu.Items[0].Select(PlayerIndex.One));
        client.WaitFor(() => GameState.IsPaused && ((GameSession2)GameContext.Session).IsConnected, 60);
    }

    void StopHost()
    {
        GameHost2 server = client.Do(() => GameState.CurrentInput);
        client.Do(() => server.RequestStop());
        SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
    }

    // Escape -> pause menu -> Exit -> yes: the session ends (the editor mode with it) and the main menu returns.
    // With unsaved changes to an unnamed world the save-changes prompt asks first; No leaves without saving.
    internal void LeaveEditor(bool unsaved = false)
    {
        Pick(OpenPauseMenu(), ResourceStrings2.ExitText());
        EventBridge confirm = client.Top<EventBridge>();
        Pick(confirm, ResourceStrings2.YesText());
        if (unsaved)
        {
            EventBridge prompt = client.Top<EventBridge>();
            Assert.NotSame(confirm, prompt);
            Pick(prompt, ResourceStrings2.NoText());
        }
        client.WaitFor(() => TopScreen() is MainMenuScreen2 && !GameState.IsPaused);
        StopHost();
    }

    MainMenuScreen3 OpenPauseMenu()
    {
        Key(Keys.Escape, () => TopScreen() is MainMenuScreen3);
        return client.Top<MainMenuScreen3>();
    }

    // The game window's key and mouse events, as the user's keyboard and mouse give them. The tools read presses in the draw
    // pass, which a late frame can skip, so a press that changed nothing is given again.
    void Press(string down, string up, object args, Func<bool> until)
    {
        Form form = (Form)Control.FromHandle(client.Game.Window.Handle);
        for (int i = 0; i < 60 && !client.Do(until); i++)
        {
            client.Do(() => typeof(Control).GetMethod(down, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new[] { args }));
            SpinWait.SpinUntil(() => client.Do(until), 300);
            client.Do(() => typeof(Control).GetMethod(up, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new[] { args }));
            Thread.Sleep(100);
        }
        Assert.True(client.Do(until));
    }

    void Key(Keys key, Func<bool> until)
    {
        Press("OnKeyDown", "OnKeyUp", new System.Windows.Forms.KeyEventArgs(key), until);
    }

    // World editor: fly (H), aim at the ground and build a block with the block tool (left button), name the map and save
    // it (the save dialog stops at its hidden filter; its OK branch, SaveMap, writes the file), leave, and load the file
    // (LoadMap, the open dialog's OK branch) in a new editor session, whose flat world is new again.
    [Fact]
    public void AWorldBuiltInTheEditorIsNamedSavedAndLoadedInANewSession()
    {
        string path = Path.Combine(Path.GetTempPath(), "EDITOR-" + Guid.NewGuid().ToString("N") + ".map");
        try
        {
            StartWorldEditor();
            PlayerCharacter player = client.Do(() => GameContext.Session.GetLocalPlayer());
            Key(Keys.H, () => player.IsRespawning);
            // Hover over the middle of the world, looking straight down (state the job needs: a user flies there).
            GridPoint cell = client.Do(() =>
            {
                Chunk chunk = WorldManager.GetChunkAt(new Vector3(1000f * Chunk.ChunkSize.X, 0f, 1000f * Chunk.ChunkSize.Z));
                GridPoint ground = new GridPoint(chunk.Origin.X + 8u, chunk.GetTopSolidY(8, 8), chunk.Origin.Z + 8u);
                player.SetPosition(ground.ToVector3() + new Vector3(0.5f, 4f, 0.5f));
                GameContext.Session.Camera.SetPitch(-MathHelper.PiOver2);
                return new GridPoint(ground.X, ground.Y + 1u, ground.Z);
            });
            client.WaitFor(() => player.SecondaryTarget.HasValue && player.SecondaryTarget.Value.Model == cell);
            var built = client.Do(() => player.GetBuildTool().SelectedBlockType());
            // The left button (binding 0) places the tool's block where the player looks; the cursor stays centred, as mouse look keeps it.
            var centre = client.Do(() => GameContext.GetViewport().Bounds.Center);
            Press("OnMouseDown", "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, centre.X, centre.Y, 0), () => WorldManager.GetBlockAtPosition(cell).Type == built);

            // Pause menu: "save world" and the map-name screen's confirm both open the save dialog, which stops at its filter.
            MainMenuScreen3 pause = OpenPauseMenu();
            Assert.IsType<ArgumentException>(Assert.Throws<Exception>(() => Pick(pause, ResourceStrings2.SaveWorldText())).InnerException);
            Pick(pause, ResourceStrings2.LeaveEditorText());
            MenuScreen naming = client.Top<MenuScreen>();
            client.Do(() => ((TextInputField)naming.Menu.Items[0]).Text = "Fortress");
            Assert.IsType<ArgumentException>(Assert.Throws<Exception>(() => Pick(naming, ResourceStrings2.ConfirmLabel())).InnerException);
            Assert.Equal("Fortress", client.Do(() => WorldManager.MapName));
            client.Do(() => WorldManager.World.SaveMap(GameContext.Session.GetLocalPlayer(), path));

            Key(Keys.Escape, () => TopScreen() is RoundTimerHud);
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

    // Prefab editor (Host game -> second item: the session's prefab mode, IsChatOpen): build a block, select it with the cell
    // above (PageDown: the box reaches one down), copy it (Ctrl+C), paste it elsewhere (Ctrl+V), save the box as a prefab
    // (Ctrl+S): the save dialog stops at its hidden filter, so no prefab is written, registered or loaded back.
    [Fact]
    public void APrefabRegionIsCopiedPastedAndSavedUpToTheSaveDialog()
    {
        HostGameScreen host = OpenHostGameMenu();
        client.Do(() => host.Menu.Items[1].Select(PlayerIndex.One));
        Form form = (Form)Control.FromHandle(client.Game.Window.Handle);
        Action<Keys, bool> hold = (key, down) => client.Do(() => typeof(Control).GetMethod(down ? "OnKeyDown" : "OnKeyUp",
            BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new System.Windows.Forms.KeyEventArgs(key) }));
        try
        {
            client.WaitFor(() => GameState.IsPaused && GameContext.Session.IsConnected, 60);
            Assert.True(client.Do(() => GameContext.Session.IsChatOpen));
            PlayerCharacter player = client.Do(() => GameContext.Session.GetLocalPlayer());
            BlockBuildTool tool = client.Do(() => player.GetBuildTool());
            Key(Keys.H, () => player.IsRespawning);
            // Hover over a column of the middle chunk, looking straight down; returns the cell above its ground.
            Func<uint, GridPoint> aim = x =>
            {
                GridPoint cell = client.Do(() =>
                {
                    Chunk chunk = WorldManager.GetChunkAt(new Vector3(1000f * Chunk.ChunkSize.X, 0f, 1000f * Chunk.ChunkSize.Z));
                    GridPoint ground = new GridPoint(chunk.Origin.X + x, chunk.GetTopSolidY((byte)x, 8), chunk.Origin.Z + 8u);
                    player.SetPosition(ground.ToVector3() + new Vector3(0.5f, 4f, 0.5f));
                    GameContext.Session.Camera.SetPitch(-MathHelper.PiOver2);
                    return new GridPoint(ground.X, ground.Y + 1u, ground.Z);
                });
                client.WaitFor(() => player.SecondaryTarget.HasValue && player.SecondaryTarget.Value.Model.X == cell.X && player.SecondaryTarget.Value.Model.Z == cell.Z);
                return cell;
            };
            GridPoint a = aim(4);
            var built = client.Do(() => tool.SelectedBlockType());
            var centre = client.Do(() => GameContext.GetViewport().Bounds.Center);
            Press("OnMouseDown", "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, centre.X, centre.Y, 0), () => WorldManager.GetBlockAtPosition(a).Type == built);
            Key(Keys.PageDown, () => tool.GetExtents().Y == -1);
            var clipboard = (System.Collections.IList)typeof(BlockBuildTool).GetField("clipboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tool);
            hold(Keys.ControlKey, true);
            Key(Keys.C, () => clipboard.Count == 2);
            GridPoint b = aim(12), ground = new GridPoint(b.X, b.Y - 1u, b.Z);
            Assert.NotEqual(built, client.Do(() => WorldManager.GetBlockAtPosition(ground).Type));
            Key(Keys.V, () => WorldManager.GetBlockAtPosition(ground).Type == built);
            Assert.Equal(built, client.Do(() => WorldManager.GetBlockAtPosition(a).Type));

            // Ctrl+S in one game-loop step (the frame's input read, then the tool's handler): in the draw pass the dialog's
            // exception would end the game loop.
            Exception save = Assert.Throws<Exception>(() => client.Do(() =>
            {
                hold(Keys.S, true);
                InputBindings.State.Update(new GameTime());
                try { tool.HandleButtons(new GameTime()); }
                finally { hold(Keys.S, false); InputBindings.State.Update(new GameTime()); }
            }));
            Assert.Equal(typeof(FileDialog), save.InnerException.TargetSite.DeclaringType);
            hold(Keys.ControlKey, false);
            LeaveEditor(true);
        }
        finally
        {
            hold(Keys.ControlKey, false);
            StopHost();
        }
    }

    // Prefab editor, looking along the world's X axis (yaw 0): a block built one cell beside the aimed cell, the box widened
    // across the view (Right: three cells), copied (Ctrl+C) and pasted elsewhere (Ctrl+V) lands beside the new cell on the
    // same side, as it was copied.
    [Fact]
    public void APrefabRegionAcrossTheViewIsPastedAsItWasCopied()
    {
        HostGameScreen host = OpenHostGameMenu();
        client.Do(() => host.Menu.Items[1].Select(PlayerIndex.One));
        Form form = (Form)Control.FromHandle(client.Game.Window.Handle);
        Action<Keys, bool> hold = (key, down) => client.Do(() => typeof(Control).GetMethod(down ? "OnKeyDown" : "OnKeyUp",
            BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new System.Windows.Forms.KeyEventArgs(key) }));
        try
        {
            client.WaitFor(() => GameState.IsPaused && GameContext.Session.IsConnected, 60);
            PlayerCharacter player = client.Do(() => GameContext.Session.GetLocalPlayer());
            BlockBuildTool tool = client.Do(() => player.GetBuildTool());
            Key(Keys.H, () => player.IsRespawning);
            Func<uint, uint, GridPoint> aim = (x, z) =>
            {
                GridPoint cell = client.Do(() =>
                {
                    Chunk chunk = WorldManager.GetChunkAt(new Vector3(1000f * Chunk.ChunkSize.X, 0f, 1000f * Chunk.ChunkSize.Z));
                    GridPoint ground = new GridPoint(chunk.Origin.X + x, chunk.GetTopSolidY((byte)x, (byte)z), chunk.Origin.Z + z);
                    player.SetPosition(ground.ToVector3() + new Vector3(0.5f, 4f, 0.5f));
                    GameContext.Session.Camera.SetYaw(0f);
                    GameContext.Session.Camera.SetPitch(-MathHelper.PiOver2);
                    return new GridPoint(ground.X, ground.Y + 1u, ground.Z);
                });
                client.WaitFor(() => player.SecondaryTarget.HasValue && player.SecondaryTarget.Value.Model.X == cell.X && player.SecondaryTarget.Value.Model.Z == cell.Z);
                return cell;
            };
            // A column beside which the ground lies at the same height, so that the aimed cell and the cell beside it are level.
            byte[] spot = client.Do(() =>
            {
                Chunk chunk = WorldManager.GetChunkAt(new Vector3(1000f * Chunk.ChunkSize.X, 0f, 1000f * Chunk.ChunkSize.Z));
                for (byte z = 2; z < 13; z++)
                    for (byte x = 2; x < 7; x++)
                        if (chunk.GetTopSolidY(x, z) == chunk.GetTopSolidY(x, (byte)(z + 1))) return new[] { x, z };
                return null;
            });
            Assert.NotNull(spot);
            GridPoint side = aim(spot[0], spot[1] + 1u);
            var built = client.Do(() => tool.SelectedBlockType());
            var centre = client.Do(() => GameContext.GetViewport().Bounds.Center);
            Press("OnMouseDown", "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, centre.X, centre.Y, 0), () => WorldManager.GetBlockAtPosition(side).Type == built);
            GridPoint a = aim(spot[0], spot[1]);
            Assert.Equal(a.Y, side.Y);
            Key(Keys.Right, () => tool.GetExtents().X == 2);
            var clipboard = (System.Collections.IList)typeof(BlockBuildTool).GetField("clipboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tool);
            hold(Keys.ControlKey, true);
            Key(Keys.C, () => clipboard.Count == 3);
            GridPoint b = aim(spot[0] + 8u, spot[1]);
            Key(Keys.V, () => WorldManager.GetBlockAtPosition(new GridPoint(b.X, b.Y, b.Z + 1u)).Type == built);
            Assert.NotEqual(built, client.Do(() => WorldManager.GetBlockAtPosition(new GridPoint(b.X - 1u, b.Y, b.Z)).Type));
            hold(Keys.ControlKey, false);
            LeaveEditor(true);
        }
        finally
        {
            hold(Keys.ControlKey, false);
            StopHost();
        }
    }

    // Items in an editor session: the host runs no round there, yet keeps the items its clients add (spawners of a loaded
    // map, vehicles), as the dedicated server does in single player.
    [Fact]
    public void AnItemAddedInTheEditorIsKeptByTheHost()
    {
        try
        {
            StartWorldEditor();
            GameHost2 server = client.Do(() => GameState.CurrentInput);
            client.WaitFor(() => server.roundManager.players.ContainsKey(GameContext.Session.GetLocalPlayer().PlayerId), 60);
            Assert.NotEqual(MatchPhase.Playing, client.Do(() => server.roundManager.State));
            client.Do(() =>
            {
                PlayerCharacter player = GameContext.Session.GetLocalPlayer();
                VehicleSelector.SendSpawnMessage(CreatureKind.Vehicle, 0f, 0f, 0f, 0, player.GetPosition(), player, 0, 0, player.Team, false);
            });
            client.WaitFor(() => server.roundManager.Ticker.Count == 1, 30);
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            StopHost();
        }
    }

    // The world editor's exclusive-content item sits behind the preorder check: without a login the code's own message box
    // (hidden text and caption) shows instead.
    [Fact]
    public void TheWorldEditorsExclusiveContentStopsAtThePreorderGate()
    {
        try
        {
            StartWorldEditor();
            MainMenuScreen3 pause = OpenPauseMenu();
            Assert.False(client.Do(() => GameSession.IsPreorderOwner));
            // The message box is modal on the game thread: pick the item from a task and close the box as its user would.
            Task picked = Task.Run(() => Pick(pause, ResourceStrings2.ExclusiveContentText()));
            Form box = null;
            Assert.True(SpinWait.SpinUntil(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == ResourceStrings.ResolveString(474042920))) != null, 30000));
            box.BeginInvoke(new Action(box.Close));
            Assert.True(picked.Wait(30000));
            Assert.Same(pause, client.Top<MainMenuScreen3>());
            LeaveEditor();
        }
        finally
        {
            StopHost();
        }
    }
}
