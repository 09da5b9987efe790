using System;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Xunit;

// Joining a game by address and the pre-match lobby. The client hosts through LanBrowserScreen (its own GameHost2 on
// port 20500, local address from the HostAddress setting); a second client on this machine is a Lidgren peer that
// speaks the client protocol. One process holds one client, so the second client is that peer.
[Collection("client")]
public class JoinTests : IDisposable
{
    const int Port = 20500;
    readonly ClientHarness client;
    NetClient other;
    public JoinTests(ClientHarness client) { this.client = client; }

    public void Dispose()
    {
        if (other != null) other.Shutdown("bye");
        client.Show(() => new MainMenuScreen2());
    }

    internal static NetClient Peer()
    {
        var config = new NetPeerConfiguration(ResourceStrings.ResolveString(474073142)); // the client's app id
        config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
        var peer = new NetClient(config);
        peer.Start();
        return peer;
    }

    static NetIncomingMessage Next(NetClient peer, Func<NetIncomingMessage, bool> match, int seconds = 30)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        for (NetIncomingMessage m; DateTime.UtcNow < end; Thread.Sleep(5))
            while ((m = peer.ReadMessage()) != null)
                if (match(m)) return m;
        throw new TimeoutException("no such message");
    }

    internal static NetIncomingMessage Data(NetClient peer, MessageType kind)
    {
        NetIncomingMessage m = Next(peer, x => x.MessageType == NetIncomingMessageType.Data && x.PeekByte() == (byte)kind);
        m.ReadByte();
        return m;
    }

    internal static void Send(NetClient peer, MessageType kind, byte index, Action<NetOutgoingMessage> write)
    {
        NetOutgoingMessage m = peer.CreateMessage();
        m.Write((byte)kind);
        m.Write(index);
        write(m);
        peer.SendMessage(m, NetDeliveryMethod.ReliableOrdered, 0);
    }

    // Hosts "Host" through the LAN screen, then the second client joins by address; returns its player index.
    internal static byte HostAndJoin(ClientHarness client, out NetClient other)
    {
        client.Show(() => new MainMenuScreen2()); // the main menu leaves editor mode, as on the way to the LAN list
        LanBrowserScreen lan = client.Show(() => new LanBrowserScreen());
        client.Do(() => { ((TextInputField)lan.Menu.Items[0]).Text = "Host"; lan.Menu.Items[2].Select(PlayerIndex.One); });
        client.WaitFor(() => GameContext.Session != null && GameContext.Session.IsDiscovering && GameContext.Session.Players.Count == 1, 60);
        other = Peer();
        NetOutgoingMessage hail = other.CreateMessage();
        hail.Write("Other");
        hail.Write(true);
        hail.Write(false);
        other.Connect("127.0.0.1", Port, hail);
        byte index = Data(other, MessageType.Index).ReadByte();
        client.WaitFor(() => GameContext.Session.Players.ContainsKey(index));
        return index;
    }

    // The round: the second client is ready; the host picks the custom game (map preview, first tile, start) and readies,
    // the second client takes the world and the host picks its class and is in play.
    internal static void StartRound(ClientHarness client, NetClient other, byte index)
    {
        Send(other, MessageType.Ready, index, m => m.Write(true));
        client.WaitFor(() => GameContext.Session.Players[index].IsInvulnerable);
        HostTests.PickCustomGame(client);
        HostTests.Click(client, 640, 358);
        Data(other, MessageType.DataSyncStart);
        Send(other, MessageType.DataSyncEnd, index, m => { });
        Send(other, MessageType.CustomGunList, index, m => { });
        Data(other, MessageType.StartGame);
        client.WaitFor(() => Top() is RoundScreen, 60);
        client.Do(() => ((RoundScreen)Top()).Menu.Items[0].Select(PlayerIndex.One));
        client.WaitFor(() => !GameContext.Session.GetLocalPlayer().IsEliminated);
    }

    static Screen Top()
    {
        Screen[] screens = GameContext.GetGame().GetScreenManager().GetScreensSnapshot();
        return screens[screens.Length - 1];
    }

    // The second client joins, both see each other and the chat; the round starts (the host picks generated terrain and
    // presses ready, the second client takes the world), each sees the other move and the host sees it shoot and build; the
    // round ends and the next begins.
    [Fact]
    public void ASecondClientJoinsByAddressAndEachSeesTheOtherAndTheirChat()
    {
        byte index = HostAndJoin(client, out other);
        byte host = client.Do(() => GameContext.Session.GetLocalTeamId());
        Assert.Equal("Other", client.Do(() => GameContext.Session.Players[index].Profile.Name));
        // the second client is told of the host's player
        NetIncomingMessage join;
        do join = Data(other, MessageType.Join); while (join.PeekByte() != host);
        // chat from the second client reaches the host's player, and the other way round
        Send(other, MessageType.Chat, index, m => { m.Write("Other: hello"); m.Write(false); });
        Assert.Equal(index, Data(other, MessageType.Chat).ReadByte());
        StartRound(client, other, index);
        // moves: the host's player is seen by the second client, the second client's by the host
        NetIncomingMessage state;
        do state = Data(other, MessageType.PlayerState); while (state.PeekByte() != host);
        ushort three = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle(3f).PackedValue;
        Send(other, MessageType.PlayerState, index, m => { m.Write(three); m.Write(three); m.Write(three); m.Write(new byte[4]); m.Write(false); m.Write((byte)0); });
        client.WaitFor(() => GameContext.Session.Players[index].StartPosition == WorldManager.WorldCenter + new Vector3(3f));
        // shoots and builds: the host relays the shot and the block, and the host's world gets the block
        Send(other, MessageType.Fire, index, m => { m.WriteTime(false); for (int i = 0; i < 6; i++) m.Write(1f); m.Write(false); m.Write((byte)1); m.Write(false); m.Write((ushort)1); m.Write(0f); m.Write(0f); m.WriteTime(false); });
        Assert.Equal(index, Data(other, MessageType.Fire).ReadByte());
        Send(other, MessageType.Build, index, m => { m.Write((short)1000); m.Write((short)1000); m.Write((byte)1); m.Write((byte)0x55); m.Write((byte)100); m.Write((byte)1); m.Write((byte)0); });
        client.WaitFor(() => (byte)WorldManager.GetBlock(1000 * (uint)Chunk.ChunkSize.X + 5, 100, 1000 * (uint)Chunk.ChunkSize.Z + 5).Type == 1);
        // the round ends when the host's player reaches the deathmatch score (30 kills of the second client's player)
        for (int i = 0; i < 30; i++) Send(other, MessageType.Death, index, m => { m.Write((byte)1); m.Write(host); m.Write(false); m.Write((byte)1); });
        Data(other, MessageType.GameOver);
        client.WaitFor(() => Top() is TitleScreen3);
        // the next begins: the host goes on to the lobby, both ready again and the host starts it
        client.Do(() => ((TitleScreen3)Top()).Menu.Items[0].Select(PlayerIndex.One));
        client.WaitFor(() => Top() is HostScreen && !GameContext.Session.IsActive);
        Send(other, MessageType.Ready, index, m => m.Write(true));
        client.WaitFor(() => GameContext.Session.Players[index].IsInvulnerable);
        HostTests.Click(client, 640, 358);
        Data(other, MessageType.DataSyncStart);
        Send(other, MessageType.DataSyncEnd, index, m => { });
        Data(other, MessageType.StartGame);
    }

    // Holding W walks the host's player (its X/Z change) and the second client sees it move.
    [Fact]
    public void HoldingForwardWalksTheHostsPlayerAndTheSecondClientSeesIt()
    {
        byte index = HostAndJoin(client, out other);
        byte host = client.Do(() => GameContext.Session.GetLocalTeamId());
        StartRound(client, other, index);
        Vector3 start = client.Do(() => GameContext.Session.GetLocalPlayer().Position);
        Func<float, float, bool> away = (x, z) => new Vector2(x - start.X, z - start.Z).Length() > 1f;
        MenuTests.PressKey(client, Keys.W, () => away(GameContext.Session.GetLocalPlayer().Position.X, GameContext.Session.GetLocalPlayer().Position.Z));
        for (NetIncomingMessage state; ; )
        {
            do state = Data(other, MessageType.PlayerState); while (state.ReadByte() != host || !state.ReadBoolean()); // the host's entry with its position
            Vector3 seen = new Vector3(Half(state), Half(state), Half(state)) + client.Do(() => WorldManager.WorldCenter);
            if (away(seen.X, seen.Z)) break;
        }
    }

    // The host's player walks off the world's edge (the key towards the nearest edge) and falls out of the world: it dies
    // once (one Death, relayed by the host), stays dead, and after the mode's respawn delay the host's Respawn puts it back
    // in play; so again for a second death. A second client's death is respawned too (it picked its class first).
    [Fact]
    public void APlayerWhoFallsOutOfTheWorldDiesOnceAndRespawnsAfterTheDelay()
    {
        byte index = HostAndJoin(client, out other);
        byte host = client.Do(() => GameContext.Session.GetLocalTeamId());
        StartRound(client, other, index);
        for (int life = 0; life < 2; life++)
        {
            Keys key = client.Do(() =>
            {
                Vector3 p = GameContext.Session.GetLocalPlayer().Position, min = WorldManager.WorldBounds.Min, max = WorldManager.WorldBounds.Max;
                float[] edges = { p.Z - min.Z, max.Z - p.Z, p.X - min.X, max.X - p.X }; // forward, back, left, right at yaw 0
                return new[] { Keys.W, Keys.S, Keys.A, Keys.D }[Array.IndexOf(edges, edges.Min())];
            });
            // up to 88 blocks from the edge: about 17 s of game time, which a loaded machine's frames stretch
            MenuTests.PressKey(client, key, () => GameContext.Session.GetLocalPlayer().IsDeadState, 60);
            DateTime died = DateTime.UtcNow;
            client.WaitFor(() => !GameContext.Session.GetLocalPlayer().IsDeadState && GameContext.Session.GetLocalPlayer().Position.Y > 0f);
            Assert.InRange((DateTime.UtcNow - died).TotalSeconds, 4.5, 20); // deathmatch: 5 s
            int deaths = 0;
            for (NetIncomingMessage m; (m = other.ReadMessage()) != null; )
                if (m.MessageType == NetIncomingMessageType.Data && m.ReadByte() == (byte)MessageType.Death && m.ReadByte() == host) deaths++;
            Assert.Equal(1, deaths);
        }
        Send(other, MessageType.ChooseInitialClass, index, m => { m.Write(false); m.Write((byte)0); });
        Send(other, MessageType.Death, index, m => m.Write((byte)DeathCause.Died));
        Assert.Equal(index, Data(other, MessageType.Death).ReadByte());
        Data(other, MessageType.Respawn);
    }

    static float Half(NetIncomingMessage m) { return new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle { PackedValue = m.ReadUInt16() }.ToSingle(); }

    // A left click fires the held weapon: its magazine goes down and the host relays the Fire to the second client.
    [Fact]
    public void TheMouseButtonFiresTheHeldWeaponThroughTheHost()
    {
        byte index = HostAndJoin(client, out other);
        byte host = client.Do(() => GameContext.Session.GetLocalTeamId());
        StartRound(client, other, index);
        int rows = client.Do(() => GameContext.Session.GetLocalPlayer().GetWeapons().Current.Rows);
        // a click that comes while the weapon just drawn cools down fires nothing, so the button is clicked until it fires
        for (DateTime end = DateTime.UtcNow.AddSeconds(20); client.Do(() => GameContext.Session.GetLocalPlayer().GetWeapons().Current.Rows) >= rows; )
        {
            Assert.True(DateTime.UtcNow < end, "the click fired nothing");
            HostTests.Click(client, 640, 360);
        }
        NetIncomingMessage fire;
        do fire = Data(other, MessageType.Fire); while (fire.ReadByte() != host);
    }

    // The second client fires a custom gun this machine does not have, then a built-in one: the host relays both in one
    // batch, and the host's session skips the first shot whole (its shot id too), reads the second and goes on to its move.
    [Fact]
    public void AShotWithACustomGunNotInstalledHereIsSkippedWhole()
    {
        byte index = HostAndJoin(client, out other);
        StartRound(client, other, index);
        Send(other, MessageType.Fire, index, m =>
        {
            m.WriteTime(false);
            foreach (bool custom in new[] { true, false })
            {
                for (int i = 0; i < 6; i++) m.Write(1f);
                m.Write(custom);
                if (custom) m.Write(123456789u); else m.Write((byte)1);
                m.Write(false); m.Write((ushort)1); m.Write(0f); m.Write(0f); m.WriteTime(false);
            }
        });
        Assert.Equal(index, Data(other, MessageType.Fire).ReadByte());
        ushort three = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle(3f).PackedValue;
        Send(other, MessageType.PlayerState, index, m => { m.Write(three); m.Write(three); m.Write(three); m.Write(new byte[4]); m.Write(false); m.Write((byte)0); });
        client.WaitFor(() => GameContext.Session.Players[index].StartPosition == WorldManager.WorldCenter + new Vector3(3f));
    }

    // In free build a left click below the centre looks down and places the block tool's block where the player looks;
    // the host sends it to the second client.
    [Fact]
    public void InFreeBuildTheMousePlacesABlockTheSecondClientReceives()
    {
        byte index = HostAndJoin(client, out other);
        HostTests.Click(client, 100, 438); // the mode dropdown: free build, its eighth entry
        HostTests.Click(client, 100, 430 + 8 * 32 + 8);
        client.WaitFor(() => GameState.Session.Mode == GameMode.FreeBuild);
        StartRound(client, other, index);
        client.WaitFor(() => GameContext.Session.GetLocalPlayer().Velocity == Vector3.Zero && TileTable.Tiles[(byte)WorldManager.GetBlockAt(GameContext.Session.GetLocalPlayer().GetPosition()).Type].IsSolid); // stands on the ground
        // the draw places the block on a new press; after a slow frame two updates run before one draw, and a press the first
        // of them read is no longer new to the draw, so the button is clicked until a block is built
        for (DateTime end = DateTime.UtcNow.AddSeconds(20); client.Do(() => GameContext.Session.GetLocalPlayer().Statistics.BlocksBuilt) == 0; )
        {
            Assert.True(DateTime.UtcNow < end, "the click placed nothing");
            HostTests.Click(client, 640, 600);
        }
        NetIncomingMessage build = Data(other, MessageType.Build);
        build.ReadByte();
        short cellX = build.ReadInt16(), cellZ = build.ReadInt16();
        build.ReadByte();
        byte position = build.ReadByte(), y = build.ReadByte(), type = build.ReadByte();
        Vector3 placed = new Vector3((position >> 4) + cellX * Chunk.ChunkSize.X, y, (position & 0xF) + cellZ * Chunk.ChunkSize.Z);
        Assert.Equal(client.Do(() => (byte)((BlockBuildTool)GameContext.Session.GetLocalPlayer().GetAbility()).SelectedBlockType()), type);
        Assert.InRange(client.Do(() => Vector3.Distance(GameContext.Session.Camera.GetPosition(), placed)), 0f, client.Do(() => GameContext.Session.GetLocalPlayer().ReachDistance));
    }

    // The dedicated server takes the password, but the two programs build their version strings with different hidden
    // separators, so the client's version check turns the join away (state 6) before it connects and returns to the LAN
    // list, whose read of the server's answer then stops at the same hidden string (see BrowseTests). (The app ids differ
    // too, the client's hidden key against the server's "Guncraft", but Lidgren compares them only at connect.)
    [Fact]
    public void JoiningTheDedicatedServerStopsAtTheHiddenVersionString()
    {
        GameServer server = BrowseTests.Dedicated("secret");
        var guard = new LanListGuard(client.Game, server);
        try
        {
            other = Peer();
            // the LAN list the user comes through (ServerBrowserScreen's constructor) drops the old session's network client
            ServerConnectScreen connect = client.Show(() => { client.Game.Components.Add(guard); GameSession.GameNetwork = null; return new ServerConnectScreen(new GameOptions { ServerName = "Dedicated", Password = "Protected", IsLocal = true, Port = Port, Address = IPAddress.Loopback }, other); });
            client.Do(() => { ((TextInputField)connect.Menu.Items[0]).Text = "secret"; connect.Menu.Items[1].Select(PlayerIndex.One); });
            client.WaitFor(() => guard.Done, 60);
            Assert.Equal(6, client.Do(() => GameContext.Session.GetGameState()));
            Assert.NotNull(client.Top<ServerBrowserScreen>());
            Assert.True(guard.Failures > 0);
        }
        finally { BrowseTests.Stop(server); client.Do(() => client.Game.Components.Remove(guard)); }
    }

    // A second client finds the hosted game as GameSession2's constructor does (DiscoverKnownPeer); the host answers in the
    // dedicated server's layout, whose last field is the standalone flag: false for a client-hosted game, in a team mode too
    // (the joining session keeps it as IsTeamBased, which swaps the lobby's ready button for the map vote).
    [Fact]
    public void TheHostAnswersDiscoveryInTheDedicatedServersLayout()
    {
        client.Show(() => new MainMenuScreen2());
        LanBrowserScreen lan = client.Show(() => new LanBrowserScreen());
        client.Do(() => { ((TextInputField)lan.Menu.Items[0]).Text = "Host"; lan.Menu.Items[2].Select(PlayerIndex.One); });
        client.WaitFor(() => Top() is HostScreen && GameContext.Session.IsDiscovering, 60);
        HostTests.Click(client, 100, 438); // the mode dropdown: team deathmatch, its second entry
        HostTests.Click(client, 100, 430 + 2 * 32 + 8);
        client.WaitFor(() => GameState.Session.Mode == GameMode.TeamDeathMatch);
        var config = new NetPeerConfiguration(ResourceStrings.ResolveString(474073142));
        config.EnableMessageType(NetIncomingMessageType.DiscoveryResponse);
        other = new NetClient(config);
        other.Start();
        other.DiscoverKnownPeer("127.0.0.1", Port);
        NetIncomingMessage answer = Next(other, m => m.MessageType == NetIncomingMessageType.DiscoveryResponse);
        answer.ReadString();
        Assert.Equal(string.Empty, answer.ReadString());
        Assert.Equal(client.Do(() => GameState2.GetShortVersion()), answer.ReadString());
        Assert.Equal(0, answer.ReadByte());
        Assert.False(answer.ReadBoolean());
    }

    [Fact]
    public void TheLobbyTakesTeamReadyAndTheHostsModeMapKickAndStart()
    {
        byte index = HostAndJoin(client, out other);
        client.WaitFor(() => Top() is HostScreen);
        // team: open the team dropdown (at 640,388) and pick its second entry (spectator), which opens upwards
        HostTests.Click(client, 700, 396);
        HostTests.Click(client, 700, 388 - 64 + 8);
        client.WaitFor(() => GameContext.Session.GetLocalPlayer().Team == WeldaVo.Guncraft.model.Team.XYZ_Spectator);
        // ready: the second client readies up and the host's lobby shows it
        Send(other, MessageType.Ready, index, m => m.Write(true));
        client.WaitFor(() => GameContext.Session.Players[index].IsInvulnerable);
        // mode: the host picks lava survival (fourth entry of the mode dropdown at 48,430, opening downwards)
        HostTests.Click(client, 100, 438);
        HostTests.Click(client, 100, 430 + 4 * 32 + 8);
        client.WaitFor(() => GameState.Session.Mode == GameMode.LavaSurvival);
        while (Data(other, MessageType.GameSettings).ReadByte() != (byte)GameMode.LavaSurvival) { }
        // map: the custom game, a generated world
        HostTests.PickCustomGame(client);
        Assert.Equal((byte)1, Data(other, MessageType.RandomTerrain).ReadByte());
        // start: the second client is no longer ready, so the host's ready button forces the start (a countdown)
        Send(other, MessageType.Ready, index, m => m.Write(false));
        client.WaitFor(() => !GameContext.Session.Players[index].IsInvulnerable);
        HostTests.Click(client, 640, 358);
        Data(other, MessageType.ForceStart);
        client.WaitFor(() => GameContext.Session.IsStarting);
        // kick: the kick button of the second client's slot (right column, first row); the countdown then starts the match
        HostTests.Click(client, 940, 77);
        Assert.Equal(index, Data(other, MessageType.Kicked).ReadByte());
        client.WaitFor(() => GameContext.Session.Players[index].IsPaused);
        client.WaitFor(() => ((GameHost2)GameState.CurrentInput).roundManager.State != MatchPhase.Lobby, 30);
    }
}
