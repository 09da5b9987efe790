using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Lidgren.Network;
using Xunit;

// The window's game modes, each played by two clients to its own end; the game-over message names the winner.
public sealed partial class HostGameTests
{
    private NetClient second;

    private static readonly FieldInfo ActiveFolder = typeof(AppState).GetField("activeFolder", BindingFlags.NonPublic | BindingFlags.Static);
    private string exeFolder;

    // The server reads its shipped files (Onslaught's stages) from its folder beside the exe; under the test
    // host that folder is the tests' output, where the server project's files are copied.
    private void UseShippedFiles()
    {
        exeFolder = AppState.GetActiveFolder();
        ActiveFolder.SetValue(null, Path.Combine(Path.GetDirectoryName(new Uri(typeof(HostGameTests).Assembly.CodeBase).LocalPath), StringTable.ckg(-916685737)));
    }

    private static byte Join(NetClient peer, string name)
    {
        Connect(peer, name, true);
        NetIncomingMessage indexMessage = Data(peer, MessageType.Index);
        indexMessage.ReadByte();
        return indexMessage.ReadByte();
    }

    // LobbyForm.CheckGameSession, then each client reports its data synced (GameServer's GameStart).
    private void StartMatch(NetClient[] peers, byte[] indices)
    {
        server.StartNewMatchLocked(-1L, byte.MaxValue, MapHash);
        for (int i = 0; i < peers.Length; i++)
        {
            Data(peers[i], MessageType.DataSyncStart);
            Send(peers[i], MessageType.DataSyncEnd, indices[i], m => { });
        }
        foreach (NetClient peer in peers)
            Data(peer, MessageType.StartGame, 30);   // after the world is generated, which takes longer under load
    }

    [Theory]
    [InlineData((int) GameMode.DeathMatch, (int) MatchResult.IndividualWin)]      // kill limit: the top killer
    [InlineData((int) GameMode.TeamDeathMatch, (int) MatchResult.RedWin)]         // kill limit: the team with more kills
    [InlineData((int) GameMode.CaptureTheFlag, (int) MatchResult.BlueWin)]        // capture limit
    [InlineData((int) GameMode.SiegeMode, (int) MatchResult.RedWin)]              // every trebuchet section built
    [InlineData((int) GameMode.LavaSurvival, (int) MatchResult.IndividualWin)]    // the last one out of the lava
    [InlineData((int) GameMode.MeteorSurvival, (int) MatchResult.IndividualWin)]  // last man standing bonus
    [InlineData((int) GameMode.Spleef, (int) MatchResult.IndividualWin)]          // first to win the score limit of rounds
    [InlineData((int) GameMode.Onslaught, (int) MatchResult.IndividualWin)]       // everybody down: the top score
    [InlineData((int) GameMode.Race, (int) MatchResult.IndividualWin)]            // nobody left racing: the furthest lap
    [InlineData((int) GameMode.HideAndACeek, (int) MatchResult.IndividualWin)]    // after the build phase, the last one not found
    public void MatchRunsToItsEndByTheModesRule(int modeValue, int resultValue)
    {
        GameMode mode = (GameMode) modeValue;
        MatchResult result = (MatchResult) resultValue;
        if (mode == GameMode.Onslaught)
            UseShippedFiles();
        Host(string.Empty, mode, 16, 1);
        lock (server.SyncRoot)
            server.Match.reconnectSeconds = 0;
        client = StartClient();
        second = StartClient();
        byte a = Join(client, "Alpha");
        byte b = Join(second, "Bravo");
        bool teams = mode == GameMode.TeamDeathMatch || mode == GameMode.CaptureTheFlag || mode == GameMode.SiegeMode;
        foreach (Tuple<NetClient, byte, TeamSide> p in new[] { Tuple.Create(client, a, TeamSide.XYZ_Red), Tuple.Create(second, b, TeamSide.XYZ_Blue) })
        {
            Send(p.Item1, MessageType.DataSyncEnd, p.Item2, m => { }); // the lobby's custom gun exchange
            Data(p.Item1, MessageType.CustomGunList);
            Send(p.Item1, MessageType.CustomGunList, p.Item2, m => { });
            Send(p.Item1, MessageType.Team, p.Item2, m => { m.Write((byte) (teams ? p.Item3 : TeamSide.XYZ_Solo)); m.Write((byte) 0); m.Write(false); });
            Data(p.Item1, MessageType.Team);
        }
        Send(client, MessageType.EmptyMap, a, m => { m.Write(2U); m.Write(2U); m.Write(false); m.Write(false); m.Write(false); });
        Data(client, MessageType.EmptyMap);
        StartMatch(new[] { client, second }, new[] { a, b });
        Send(client, MessageType.ChooseInitialClass, a, m => { m.Write(false); m.Write((byte) 0); });
        Send(second, MessageType.ChooseInitialClass, b, m => { m.Write(false); m.Write((byte) 0); });

        byte winner = a;
        if (mode == GameMode.Onslaught || mode == GameMode.HideAndACeek) // after the build phase: the play clock runs
            Next(client, m => m.MessageType == NetIncomingMessageType.Data && m.PeekByte() == (byte) MessageType.Clock && m.Data[1] == 2, "play clock");
        switch (mode)
        {
            case GameMode.DeathMatch:
            case GameMode.TeamDeathMatch:
                Send(second, MessageType.Kill, b, m => { m.Write(a); m.Write(byte.MaxValue); m.Write((byte) 0); m.Write(false); m.Write((byte) 0); });
                break;
            case GameMode.CaptureTheFlag:
                Send(second, MessageType.FlagCapture, b, m => { });
                break;
            case GameMode.SiegeMode:
                for (int i = 0; i < 4; i++)
                    Send(client, MessageType.TrebuchetSection, a, m => { m.Write((byte) TeamSide.XYZ_Red); m.Write(true); });
                break;
            case GameMode.Race:
                Send(client, MessageType.Checkpoint, a, m => { m.Write(1); m.Write(0); m.Write(false); m.Write(false); });
                foreach (Tuple<NetClient, byte> p in new[] { Tuple.Create(client, a), Tuple.Create(second, b) })
                    Send(p.Item1, MessageType.Team, p.Item2, m => { m.Write((byte) TeamSide.XYZ_Spectator); m.Write((byte) 0); m.Write(true); });
                break;
            case GameMode.Onslaught:
                Send(second, MessageType.Score, b, m => { m.Write((byte) GameMode.Onslaught); m.Write(50); m.Write((byte) 0); });
                foreach (Tuple<NetClient, byte> p in new[] { Tuple.Create(client, a), Tuple.Create(second, b) })
                    Send(p.Item1, MessageType.PlayerState, p.Item2, m => { m.Write((ushort) 1); m.Write((ushort) 2); m.Write((ushort) 3); m.Write((byte) 4); m.Write((byte) 5); m.Write((byte) 10); m.Write((byte) 0); m.Write(false); m.Write((byte) 1); });
                winner = b;
                break;
            case GameMode.MeteorSurvival: // the first meteors fall at once, aimed over the two players
                Assert.Equal(2, Data(client, MessageType.SpawnMeteors).Data[1]);
                goto default;
            default:
                Send(second, MessageType.Death, b, m => m.Write((byte) 0));
                break;
        }

        NetIncomingMessage over = Data(client, MessageType.GameOver, mode == GameMode.Spleef ? 15 : 5);
        over.ReadByte();
        Assert.Equal(result, (MatchResult) over.ReadByte());
        over.ReadFloat();
        Assert.True(over.ReadBoolean());
        if (result == MatchResult.IndividualWin)
            Assert.Equal(winner, over.ReadByte());
    }

    // Two racers finish the same lap at the same checkpoint; the one with the faster time wins the race.
    [Fact]
    public void RaceTiedOnLapAndCheckpointGoesToTheFasterTime()
    {
        Host(string.Empty, GameMode.Race, 16, 1);
        lock (server.SyncRoot)
            server.Match.reconnectSeconds = 0;
        client = StartClient();
        second = StartClient();
        byte a = Join(client, "Alpha");
        byte b = Join(second, "Bravo");
        foreach (Tuple<NetClient, byte> p in new[] { Tuple.Create(client, a), Tuple.Create(second, b) })
        {
            Send(p.Item1, MessageType.DataSyncEnd, p.Item2, m => { });
            Data(p.Item1, MessageType.CustomGunList);
            Send(p.Item1, MessageType.CustomGunList, p.Item2, m => { });
            Send(p.Item1, MessageType.Team, p.Item2, m => { m.Write((byte) TeamSide.XYZ_Solo); m.Write((byte) 0); m.Write(false); });
            Data(p.Item1, MessageType.Team);
        }
        Send(client, MessageType.EmptyMap, a, m => { m.Write(2U); m.Write(2U); m.Write(false); m.Write(false); m.Write(false); });
        Data(client, MessageType.EmptyMap);
        StartMatch(new[] { client, second }, new[] { a, b });
        Send(client, MessageType.ChooseInitialClass, a, m => { m.Write(false); m.Write((byte) 0); });
        Send(second, MessageType.ChooseInitialClass, b, m => { m.Write(false); m.Write((byte) 0); });
        Send(client, MessageType.Checkpoint, a, m => { m.Write(1); m.Write(0); m.Write(false); m.Write(true); m.Write(50f); });
        Send(second, MessageType.Checkpoint, b, m => { m.Write(1); m.Write(0); m.Write(false); m.Write(true); m.Write(40f); });
        foreach (Tuple<NetClient, byte> p in new[] { Tuple.Create(client, a), Tuple.Create(second, b) })
            Send(p.Item1, MessageType.Team, p.Item2, m => { m.Write((byte) TeamSide.XYZ_Spectator); m.Write((byte) 0); m.Write(true); });

        NetIncomingMessage over = Data(client, MessageType.GameOver);
        over.ReadByte();
        Assert.Equal(MatchResult.IndividualWin, (MatchResult) over.ReadByte());
        over.ReadFloat();
        Assert.True(over.ReadBoolean());
        Assert.Equal(b, over.ReadByte());
    }

    // One player in the lobby on the empty map, then the match starts.
    private byte PlayAlone(GameMode mode)
    {
        Host(string.Empty, mode, 16);
        lock (server.SyncRoot)
            server.Match.reconnectSeconds = 0;
        client = StartClient();
        byte me = Join(client, "Alpha");
        Send(client, MessageType.DataSyncEnd, me, m => { });
        Data(client, MessageType.CustomGunList);
        Send(client, MessageType.CustomGunList, me, m => { });
        Send(client, MessageType.EmptyMap, me, m => { m.Write(2U); m.Write(2U); m.Write(false); m.Write(false); m.Write(false); });
        Data(client, MessageType.EmptyMap);
        StartMatch(new[] { client }, new[] { me });
        return me;
    }

    [Fact]
    public void FreeBuildRespawnsAtOnce()
    {
        byte me = PlayAlone(GameMode.FreeBuild);
        Send(client, MessageType.ChooseInitialClass, me, m => { m.Write(false); m.Write((byte) 0); });
        Send(client, MessageType.Death, me, m => m.Write((byte) 0));
        Data(client, MessageType.Respawn, 1);
    }

    // A racer spawns (PlayerSpawned, as the client sends it) while the map is not in the server's map archive: the server
    // keeps answering.
    [Fact]
    public void RaceSpawnOnAMapOutsideTheArchiveKeepsTheServerRunning()
    {
        byte me = PlayAlone(GameMode.Race);
        Send(client, MessageType.PlayerSpawned, me, m => { });
        Send(client, MessageType.Chat, me, m => { m.Write("still there"); m.Write(false); });
        NetIncomingMessage chat = Data(client, MessageType.Chat);
        chat.ReadBytes(2);
        Assert.Equal("still there", chat.ReadString());
    }

    // The only player of a meteor round is kicked (its custom gun cannot be downloaded) and is still connected when
    // the next meteors are due: with nobody to aim them over, the server sends none and keeps answering.
    [Fact]
    public void MeteorRoundWithItsOnlyPlayerKickedKeepsTheServerRunning()
    {
        byte me = PlayAlone(GameMode.MeteorSurvival);
        Data(client, MessageType.SpawnMeteors);
        Send(client, MessageType.CustomGunList, me, m => m.Write(0xBADF00DU));
        Data(client, MessageType.Kicked);
        System.Threading.Thread.Sleep(TimeSpan.FromSeconds(server.GetSurvivalInterval() + 1));
        Send(client, MessageType.Chat, me, m => { m.Write("still there"); m.Write(false); });
        NetIncomingMessage chat = Data(client, MessageType.Chat);
        chat.ReadBytes(2);
        Assert.Equal("still there", chat.ReadString());
    }

    [Fact]
    public void OnslaughtSendsTheWavesOfTheShippedStages()
    {
        UseShippedFiles();
        PlayAlone(GameMode.Onslaught);
        // The first step of the first stage of Stages.xml, 5 s into the play phase: 4 normal enemies.
        NetIncomingMessage wave = Data(client, MessageType.SpawnEnemy, 8);
        Assert.Equal(new byte[] { 0, 0, 1, 0 }, new[] { wave.Data[1], wave.Data[2], wave.Data[3], wave.Data[4] });
        Assert.Equal(4, wave.Data[14]);
    }

    // Joining a team mode without choosing a team, players are spread over both teams.
    [Fact]
    public void TeamModeSpreadsJoiningPlayersOverBothTeams()
    {
        Host(string.Empty, GameMode.TeamDeathMatch, 16);
        client = StartClient();
        second = StartClient();
        byte a = Join(client, "Alpha");
        byte b = Join(second, "Bravo");
        lock (server.SyncRoot)
        {
            Assert.Equal(new[] { TeamSide.XYZ_Red, TeamSide.XYZ_Blue }, new[] { server.Match.players[a].CurrentClass, server.Match.players[b].CurrentClass }.OrderBy(t => t).ToArray());
        }
    }
}
