using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Xunit;

// Hosting: the client's own host, GameHost2, at the address the HostAddress setting gives (this machine), and the local
// session (HostScreen) joining it; from the host-game menu (flat world, port 20501) and as a LAN game (port 20500).
[Collection("client")]
public class HostTests
{
    readonly ClientHarness client;
    public HostTests(ClientHarness client) { this.client = client; }

    [Fact]
    public void HostingFromTheMenuStartsTheHostAndTheLocalPlayerJoinsIt()
    {
        MainMenuScreen2 menu = client.Show(() => new MainMenuScreen2());
        client.Do(() => menu.OnLoadoutClicked(null, new ClickEventArgs(PlayerIndex.One)));
        HostGameScreen host = client.Top<HostGameScreen>();
        Assert.NotNull(host);
        client.Do(() => host.Menu.Items[0].Select(PlayerIndex.One));
        GameHost2 server = client.Do(() => GameState.CurrentInput);
        try
        {
            Assert.Equal(NetPeerStatus.Running, server.Server.Status);
            Assert.Equal(20501, server.Server.Port);
            // The session connects from the editor screen's (RoundTimerHud) updates; the host admits it and the session adds its local player.
            client.WaitFor(() =>
            {
                PlayerCharacter local = ((GameSession2)GameContext.Session).GetLocalPlayer();
                return local != null && ((GameSession2)GameContext.Session).Players.ContainsKey(local.PlayerId)
                    && server.roundManager.players.ContainsKey(local.PlayerId);
            }, 60);
            Assert.NotNull(client.Top<RoundTimerHud>());
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
        }
    }

    // A LAN game (main menu -> multiplayer -> LAN): "Host" in the LAN screen starts GameHost2 on port 20500 and its lobby
    // (HostScreen). The host picks generated terrain (map preview -> first tile, the custom game -> start) and presses
    // ready, which starts the round: the host generates the world, the local player spawns in it, and its class reaches the host.
    [Fact]
    public void HostingALanGameStartsTheRoundAndTheHostSpawnsInGeneratedTerrain()
    {
        GameHost2 server = HostLanGame(client);
        try
        {
            client.WaitFor(() => GameContext.Session.IsDiscovering && GameContext.Session.Players.Count == 1, 60);
            PickCustomGame(client);
            Click(client, 640, 358);
            client.WaitFor(() => GameContext.Session.GetLocalPlayer().IsSpawned && WorldManager.World.Count > 0 && client.Top<RoundScreen>() != null, 120);
            client.Do(() => client.Top<RoundScreen>().Menu.Items[0].Select(PlayerIndex.One));
            client.WaitFor(() => server.roundManager.players[GameContext.Session.GetLocalTeamId()].ChooseInitialClass && GameContext.Session.GetLocalPlayer().HasChosenClass);
            Assert.True(client.Do(() => GameContext.Session.GetLocalPlayer().IsSpawned)); // the pause menu keeps the match's entries
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
        }
    }

    // In a round, a ground enemy on its target's cell (the host's player), after a landing's BuildPath and UpdatePath
    // (FallingEntity), has a path that ends at the target.
    [Fact]
    public void AGroundEnemyInItsTargetsChunkGetsAPathToIt()
    {
        GameHost2 server = HostLanGame(client);
        try
        {
            StartRound(client, 0);
            client.WaitFor(() => new GroundEnemyAI(0, 0, 1f).GetTarget() == GameContext.Session.GetLocalPlayer());
            GridPoint end = client.Do(() =>
            {
                GroundEnemyAI enemy = new GroundEnemyAI(0, 0, 1f);
                enemy.Position = enemy.GetTarget().Position;
                enemy.BuildPath();
                enemy.UpdatePath();
                return enemy.PathReady ? enemy.PathNodes[enemy.PathNodes.Count - 1].Position : GridPoint.Zero;
            });
            GridPoint target = client.Do(() => new GridPoint(GameContext.Session.GetLocalPlayer().Position));
            Assert.Equal(new GridPoint(target.X, 0u, target.Z), end);
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
        }
    }

    // A ground enemy and its target (the host's player, moved there) in the first chunk row of the grid (origin Z zero), the
    // enemy one chunk along X: it heads for the edge of its chunk on the target's row, not for the chunk's far Z edge; and
    // likewise along Z in the first chunk column (origin X zero).
    [Fact]
    public void AGroundEnemyInTheGridsFirstChunkRowHeadsForItsTargetsRow()
    {
        GameHost2 server = HostLanGame(client);
        try
        {
            StartRound(client, 0);
            client.WaitFor(() => new GroundEnemyAI(0, 0, 1f).GetTarget() == GameContext.Session.GetLocalPlayer());
            GridPoint[] waypoints = client.Do(() =>
            {
                PlayerCharacter target = GameContext.Session.GetLocalPlayer();
                Vector3 home = target.Position;
                GroundEnemyAI[] enemies = { new GroundEnemyAI(0, 0, 1f), new GroundEnemyAI(0, 0, 1f) }; // they pick their target where it stands
                try
                {
                    target.Position = new Vector3(5.5f, home.Y, 5.5f);
                    return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(new[] { Vector3.UnitX, Vector3.UnitZ }, (along, i) =>
                    {
                        GroundEnemyAI enemy = enemies[i];
                        enemy.Position = target.Position + along * Chunk.ChunkSize.X;
                        enemy.BuildPath();
                        return enemy.NextWaypoint();
                    }));
                }
                finally { target.Position = home; }
            });
            Assert.Equal(new[] { new GridPoint(16u, 0u, 5u), new GridPoint(5u, 0u, 16u) }, waypoints);
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
        }
    }

    // In a round, a ground enemy walking its last path node, at its target's column, from the cell beside it on the smaller X
    // or Z side and above the target, stops the flat walk there to turn for the vertical travel (as from the larger side).
    [Fact]
    public void AGroundEnemyBesideItsTargetsColumnOnTheSmallerSideTurnsForVerticalTravel()
    {
        GameHost2 server = HostLanGame(client);
        try
        {
            StartRound(client, 0);
            client.WaitFor(() => new GroundEnemyAI(0, 0, 1f).GetTarget() == GameContext.Session.GetLocalPlayer());
            MethodInfo flatTravel = typeof(GroundEnemyAI).GetMethod("FlatTravelState", BindingFlags.NonPublic | BindingFlags.Instance);
            bool[] stillWalking = client.Do(() => System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(new[] { -Vector3.UnitX, -Vector3.UnitZ }, side =>
            {
                GroundEnemyAI enemy = new GroundEnemyAI(0, 0, 1f);
                GridPoint column = new GridPoint(enemy.GetTarget().Position);
                enemy.PathNodes.Add(new PathfindingService.PathStep { Position = new GridPoint(column.X, 0u, column.Z) });
                enemy.Position = column.ToVector3() + new Vector3(0.5f, 3f, 0.5f) + side;
                enemy.PathDirty = true;
                flatTravel.Invoke(enemy, new object[] { new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(1.0 / 60)) });
                return enemy.PathDirty;
            })));
            Assert.Equal(new[] { false, false }, stillWalking);
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
        }
    }

    // A monster the host places from coordinates (offsets from the world's centre, as the host's spawns give them) stands
    // at that point of the world, as one placed from an update does.
    [Fact]
    public void AMonsterPlacedFromCoordinatesStandsAtItsPointOfTheWorld()
    {
        GameHost2 server = HostLanGame(client);
        try
        {
            StartRound(client, 0);
            Vector3 center = client.Do(() => WorldManager.WorldCenter);
            Assert.NotEqual(Vector3.Zero, center);
            Vector3 placed = client.Do(() => new MonsterActor(0, new HalfSingle(2f).PackedValue, new HalfSingle(3f).PackedValue, new HalfSingle(4f).PackedValue, CreatureKind.Flag, server).Position);
            Assert.Equal(center + new Vector3(2f, 3f, 4f), placed);
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
        }
    }

    // The map menu's tabs: a click on the tab already shown, then on the other tab, leaves the other tab shown.
    [Fact]
    public void TheMapMenusSecondTabOpensAfterAClickOnTheFirst()
    {
        GameHost2 server = HostLanGame(client);
        try
        {
            client.WaitFor(() => GameContext.Session.IsDiscovering && GameContext.Session.Players.Count == 1, 60);
            Click(client, 640, 150);     // the map preview opens the map menu
            client.WaitFor(() => client.Top<MapSelectScreen>() != null);
            MapSelectScreen maps = client.Top<MapSelectScreen>();
            FieldInfo firstTabShown = typeof(MapSelectScreen).GetField("primaryTabActive", BindingFlags.NonPublic | BindingFlags.Instance);
            Click(client, 340, 26);      // the first tab, already shown
            Click(client, 940, 26);      // the second tab
            Assert.False(client.Do(() => (bool)firstTabShown.GetValue(maps)));
        }
        finally
        {
            client.Show(() => new MainMenuScreen2()); // leaving the session stops the host
            SpinWait.SpinUntil(() => server.Server.Status == NetPeerStatus.NotRunning, 20000);
        }
    }

    // Main menu -> multiplayer -> LAN -> Host: the client's host starts and its lobby opens; returns the host.
    internal static GameHost2 HostLanGame(ClientHarness client)
    {
        MainMenuScreen2 menu = client.Show(() => new MainMenuScreen2());
        client.Do(() => System.Linq.Enumerable.First(menu.Menu.Items, i => i.GetText() == ResourceStrings2.OptionsButtonText().ToUpper(GameSession.GetCulture())).Select(PlayerIndex.One));
        client.Do(() => client.Top<OptionsMenu>().Menu.Items[0].Select(PlayerIndex.One));
        LanBrowserScreen lan = client.Top<LanBrowserScreen>();
        client.Do(() => { ((TextInputField)lan.Menu.Items[0]).Text = "Host"; lan.Menu.Items[2].Select(PlayerIndex.One); });
        client.WaitFor(() => client.Top<HostScreen>() != null, 60);
        return client.Do(() => GameState.CurrentInput);
    }

    // In the host's lobby: the custom game, ready; once the local player is spawned, the round screen's loadout item is picked.
    internal static void StartRound(ClientHarness client, int loadout)
    {
        client.WaitFor(() => GameContext.Session.IsDiscovering && GameContext.Session.Players.Count == 1, 60);
        PickCustomGame(client);
        Click(client, 640, 358);
        client.WaitFor(() => GameContext.Session.GetLocalPlayer().IsSpawned && client.Top<RoundScreen>() != null, 120);
        client.Do(() => client.Top<RoundScreen>().Menu.Items[loadout].Select(PlayerIndex.One));
    }

    // In the lobby the host picks the custom game: the map preview opens the map list, whose first tile is the custom game,
    // whose menu starts a generated world (Start, reached with Up past Back, then Enter; Down would pass the two size fields, which
    // a visit leaves at their minimum, a one-chunk world).
    internal static void PickCustomGame(ClientHarness client)
    {
        Click(client, 640, 150);
        client.WaitFor(() => client.Top<MapSelectScreen>() != null);
        Click(client, 100, 100);
        client.WaitFor(() => client.Top<SettingsMenu>() != null);
        SettingsMenu custom = client.Top<SettingsMenu>();
        // a fixed world, so the walk to the edge and the click's block don't depend on a random one: in this seed's terrain (heights
        // 1 to 6) no straight walk to the nearest edge meets a rise of two blocks, which the player does not step up
        client.Do(() => ((TextInputField)custom.Menu.Items[3]).Text = "30418");
        foreach (int item in new[] { 5, 4 }) MenuTests.PressKey(client, Keys.Up, () => custom.Menu.selectedIndex == item);
        MenuTests.PressKey(client, Keys.Enter, () => client.Top<SettingsMenu>() == null);
        client.WaitFor(() => client.Top<HostScreen>() != null);
    }

    // A left click at a point of the 1280x720 screen, through the window's mouse events.
    internal static void Click(ClientHarness client, int x, int y)
    {
        Form form = client.Do(() => (Form)Control.FromHandle(client.Game.Window.Handle));
        Point at = client.Do(() => new Point((int)(x / InputBindings.ScaleX + InputBindings.OffsetX), (int)(y / InputBindings.ScaleY + InputBindings.OffsetY)));
        foreach (string name in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
        {
            MethodInfo raise = typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            client.Do(() => raise.Invoke(form, new object[] { new MouseEventArgs(name == "OnMouseMove" ? MouseButtons.None : MouseButtons.Left, 1, at.X, at.Y, 0) }));
            Thread.Sleep(200);
        }
    }
}
