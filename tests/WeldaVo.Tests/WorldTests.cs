using System.IO;
using System.Linq;
using Ionic.Zlib;
using Lidgren.Network;
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.model;
using Xunit;

// The match's world, as GameServer's GameStart builds it: a stored map, the empty building map or random terrain.
public sealed partial class HostGameTests
{
    private const int StoredMap = -1, EmptyMap = -2;

    // A stored map (file version 4) of one chunk filled with one block kind, in the maps folder.
    private static string WriteStoredMap(BlockType fill, byte bits = 0)
    {
        string map = WindowTests.WriteMap();
        int size = Chunk.Size.X * 128 * Chunk.Size.Z;
        using (FileStream file = File.Create(map))
        using (GZipStream gzip = new GZipStream(file, CompressionMode.Compress, CompressionLevel.Default, false))
        using (BinaryWriter writer = new BinaryWriter(gzip))
        {
            writer.Write(4);
            writer.Write("World");
            writer.Write(1);
            writer.Write(0U);
            writer.Write(0U);
            writer.Write(0U);
            writer.Write(Enumerable.Repeat((byte) fill, size).ToArray());
            writer.Write(Enumerable.Repeat(bits, size).ToArray());
        }
        return map;
    }

    // Host the world's source (the host's EmptyMap or RandomTerrain message, or the window's stored map) and start.
    private byte StartWorld(GameMode mode, int world, uint chunks, int seed = 12345)
    {
        uint hash = MapHash;
        if (world == StoredMap)
        {
            AppState.StartWatchers();
            hash = AppState.TempArchives.GetKeys().Single();
        }
        Host(string.Empty, mode, 16);
        server.SetMapLocked(hash, "Map");
        client = StartClient();
        byte me = Join(client, "Host");
        Send(client, MessageType.DataSyncEnd, me, m => { });
        Data(client, MessageType.CustomGunList);
        Send(client, MessageType.CustomGunList, me, m => { });
        if (world == EmptyMap)
            Send(client, MessageType.EmptyMap, me, m => { m.Write(chunks); m.Write(chunks); m.Write(false); m.Write(false); m.Write(false); });
        else if (world != StoredMap)
            Send(client, MessageType.RandomTerrain, me, m => { m.Write((byte) world); m.Write(chunks); m.Write(chunks); m.Write(false); m.Write(seed); });
        Send(client, MessageType.Chat, me, m => { m.Write("sync"); m.Write(false); });
        Data(client, MessageType.Chat);
        StartMatch(new[] { client }, new[] { me });
        return me;
    }

    private BlockType[] Terrain()
    {
        lock (server.SyncRoot)
            return ChunkQueries.Chunks.Values.OrderBy(c => c.Position.X).ThenBy(c => c.Position.Z).SelectMany(c => c.Blocks).Select(b => b.BlockType).ToArray();
    }

    [Theory]
    [InlineData(StoredMap)]
    [InlineData(EmptyMap)]
    [InlineData((int) EndReason.LeftTop)]
    [InlineData((int) EndReason.Left)]
    [InlineData((int) EndReason.BottomLeft)]
    [InlineData((int) EndReason.TopRight)]
    [InlineData((int) EndReason.Right)]
    [InlineData((int) EndReason.BottomRight)]
    public void MatchStartBuildsItsWorld(int world)
    {
        string map = world == StoredMap ? WriteStoredMap(BlockType.XYZ_Rock) : null;
        try
        {
            StartWorld(GameMode.DeathMatch, world, 2);
            lock (server.SyncRoot)
            {
                Chunk[] chunks = ChunkQueries.Chunks.Values.ToArray();
                Assert.Equal(world == StoredMap ? 1 : 4, chunks.Length);
                Assert.Contains(chunks.SelectMany(c => c.Blocks), b => b.BlockType != BlockType.XYZ_None);
                if (world == StoredMap)
                    Assert.All(chunks[0].Blocks, b => Assert.Equal(BlockType.XYZ_Rock, b.BlockType));
            }
            if (world > 0) // the host's seed shapes the terrain, as it does on the clients
            {
                BlockType[] first = Terrain();
                Dispose();
                StartWorld(GameMode.DeathMatch, world, 2, 54321);
                Assert.NotEqual(first, Terrain());
            }
        }
        finally
        {
            if (map != null)
                File.Delete(map);
        }
    }

    // The gun's package is downloaded from the data service, whose address is hidden: the download fails
    // and the server kicks the player whose gun it cannot have (Kicked, with the player's index, to all).
    [Fact]
    public void PlayerWhoseCustomGunCannotBeDownloadedIsDisconnected()
    {
        Host(string.Empty, GameMode.DeathMatch, 16);
        client = StartClient();
        byte me = Join(client, "Gunsmith");
        Send(client, MessageType.DataSyncEnd, me, m => { });
        Data(client, MessageType.CustomGunList);
        Send(client, MessageType.CustomGunList, me, m => m.Write(0xBADF00DU));
        NetIncomingMessage kicked = Data(client, MessageType.Kicked);
        kicked.ReadByte();
        Assert.Equal(me, kicked.ReadByte());
    }

    // A player hosts from the game (Map, HostRequestsStart) on a map only it has; another player asks for it:
    // the server fetches it from the host, streams it on, and the match is played on it.
    [Fact]
    public void MapOnlyTheHostHasIsFetchedStreamedAndPlayed()
    {
        string file = WriteStoredMap(BlockType.XYZ_Sand);
        byte[] content = File.ReadAllBytes(file);
        Map hostMap = new Map { Path = file };
        hostMap.ComputeHash();
        File.Delete(file);
        Host(string.Empty, GameMode.DeathMatch, 16);
        client = StartClient();
        second = StartClient();
        byte host = Join(client, "Host");
        byte other = Join(second, "Other");
        foreach (NetClient peer in new[] { client, second })
        {
            byte me = peer == client ? host : other;
            Send(peer, MessageType.DataSyncEnd, me, m => { }); // the lobby's custom gun exchange
            Data(peer, MessageType.CustomGunList);
            Send(peer, MessageType.CustomGunList, me, m => { });
        }
        Send(client, MessageType.Map, host, m => { m.Write(hostMap.Hash); m.Write("World"); });
        Send(client, MessageType.HostRequestsStart, host, m => { m.Write(-1L); m.Write(hostMap.Hash); });
        Data(second, MessageType.DataSyncStart);
        Send(second, MessageType.DataSyncRequest, other, m => m.Write(hostMap.Hash));

        NetIncomingMessage request = Data(client, MessageType.DataSyncRequest);
        request.ReadByte();
        Assert.Equal(hostMap.Hash, request.ReadUInt32());
        Send(client, MessageType.DataSyncSend, host, m => m.Write((ulong) content.Length));
        Send(client, MessageType.DataSyncSend, host, m => m.Write(content));

        NetIncomingMessage header = Data(second, MessageType.DataSyncSend);
        header.ReadByte();
        Assert.Equal((ulong) content.Length, header.ReadUInt64());
        NetIncomingMessage chunk = Data(second, MessageType.DataSyncSend);
        chunk.ReadByte();
        Assert.Equal(content, chunk.ReadBytes(chunk.LengthBytes - 1));

        Send(client, MessageType.DataSyncEnd, host, m => { });
        Send(second, MessageType.DataSyncEnd, other, m => { });
        NetIncomingMessage spawn = null;
        bool started = false;
        while (spawn == null || !started) // the players' spawns, then StartGame (other channels: either may come first)
        {
            NetIncomingMessage m = Next(second, x => x.MessageType == NetIncomingMessageType.Data && (x.PeekByte() == (byte) MessageType.Respawn || x.PeekByte() == (byte) MessageType.StartGame), "spawn and start");
            started |= m.PeekByte() == (byte) MessageType.StartGame;
            spawn = m.PeekByte() == (byte) MessageType.Respawn ? m : spawn;
        }
        spawn.ReadBytes(2);
        spawn.ReadInt32();
        Assert.InRange(spawn.ReadSingle(), 0f, Chunk.Size.X);
        spawn.ReadSingle();
        Assert.InRange(spawn.ReadSingle(), 0f, Chunk.Size.Z);
        lock (server.SyncRoot)
            Assert.All(ChunkQueries.Chunks.Values.Single().Blocks, b => Assert.Equal(BlockType.XYZ_Sand, b.BlockType));
    }

    // On random terrain the server places each team's objective near opposite corners.
    [Theory]
    [InlineData((int) GameMode.CaptureTheFlag)]
    [InlineData((int) GameMode.SiegeMode)]
    public void RandomTerrainGetsTheModesObjectives(int modeValue)
    {
        GameMode mode = (GameMode) modeValue;
        StartWorld(mode, (int) EndReason.LeftTop, 2);
        lock (server.SyncRoot)
        {
            var points = mode == GameMode.CaptureTheFlag ? ChunkQueries.FlagPoints : ChunkQueries.TrebuchetPoints;
            Vector3uint red = points[mode == GameMode.CaptureTheFlag ? BlockType.XYZ_RedFlag : BlockType.XYZ_RedTrebuchet];
            Vector3uint blue = points[mode == GameMode.CaptureTheFlag ? BlockType.XYZ_BlueFlag : BlockType.XYZ_BlueTrebuchet];
            Assert.True(red.X < blue.X && red.Z < blue.Z);
        }
    }

    // A destroyed block of the map that is marked to respawn comes back 3 s later, sent to the players.
    [Fact]
    public void RespawningBlockComesBack()
    {
        string map = WriteStoredMap(BlockType.XYZ_Rock, 8);
        try
        {
            byte me = StartWorld(GameMode.DeathMatch, StoredMap, 1);
            Send(client, MessageType.Build, me, m => { m.Write((short) 0); m.Write((short) 0); m.Write((byte) 1); m.Write((byte) 0x11); m.Write((byte) 40); m.Write((byte) BlockType.XYZ_None); m.Write((byte) 0); });
            byte[] respawned = { 0x11, 40, (byte) BlockType.XYZ_Rock };
            Next(client, m => m.MessageType == NetIncomingMessageType.Data && m.PeekByte() == (byte) MessageType.Build
                && Enumerable.Range(0, m.LengthBytes - 2).Any(i => m.Data.Skip(i).Take(3).SequenceEqual(respawned)), "respawned block");
        }
        finally
        {
            File.Delete(map);
        }
    }
}
