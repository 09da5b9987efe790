/*
 * Hosts a networked match on a Lidgren NetServer. The constructor configures and starts the
 * server, announces it to a master endpoint unless the listing is password protected, and queues
 * Run on the thread pool. Handlers and the *Locked entry points change shared state and append
 * work to queues and dirty flags (chat, team changes, settings snapshots, block edits,
 * projectiles, damage, perks). Update drains those queues into batched broadcasts and clears them.
 * StartNewMatch puts the round in WaitingForData and announces the map; UpdateFileTransfers relays
 * missing files and calls zx to start play once every connected player has reported in.
 */
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using Ionic.Zip;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;

internal sealed partial class GameServer
{
  internal LocalServerState Room;
  /// <summary>
  /// Used as the id of a brand-new player in AddPlayer while it is below config.MaximumConnections;
  /// past that, AddPlayer reuses a slot whose player has IsAlive false.
  /// </summary>
  private byte nextPlayerId;
  internal RoundController Match;
  /// <summary>
  /// Dirty flag: when set, Update broadcasts the class and equipment of every player, then clears
  /// it.
  /// </summary>
  internal bool TeamsDirty;
  internal uint MapId;
  /// <summary>
  /// Set by SetMap; Update sends the map announcement to every connection and then clears it.
  /// </summary>
  internal bool MapPending;
  internal string MapName;
  /// <summary>
  /// Together with ModeKind, this selects one of three map-announcement layouts: custom size,
  /// generated mode with ModeIndex, or a plain MapId.
  /// </summary>
  internal bool IsCustomMap;
  internal bool ShowScores;
  internal bool AllowSpectators;
  internal bool Locked;
  internal EndReason ModeKind;
  internal int ModeIndex;
  /// <summary>
  /// Set by DisconnectPlayer; Update then sends the departure messages for every player whose
  /// IsAlive is false and drops their connections from Server.Connections.
  /// </summary>
  private bool playersLeft;
  /// <summary>
  /// When set, Update broadcasts a bare message and, unless IsLocalOnly, re-registers with the
  /// master endpoint with a false flag.
  /// </summary>
  private bool statusChanged;
  private readonly NetPeerConfiguration config;
  internal readonly NetServer Server;
  private readonly IPEndPoint masterEndPoint;
  /// <summary>
  /// Copied from listing.GameVersion; SendServerAdvertisement reports only whether it is blank.
  /// </summary>
  private readonly string password;
  private int counter1;
  private int counter2;
  internal readonly bool IsLocalOnly;
  internal bool ForceBroadcast;
  internal bool IsStarted;
  private bool restartRequested;
  private bool pendingFlag;
  internal bool IsBusy;
  internal int RoundIndex;
  /// <summary>
  /// Static logger, replaced each time a GameServer is constructed; zo and the exception paths
  /// write through it.
  /// </summary>
  internal static GameLogger SharedClock;
  /// <summary>
  /// When set, Update rebroadcasts the IsDead state of every player, then clears the flag.
  /// </summary>
  private bool deathStatesDirty;
  private readonly string downloadDirectory;
  /// <summary>
  /// Open only while a file download is in progress; ReceiveFileChunk creates it on the length
  /// message and closes it once the expected byte count has arrived.
  /// </summary>
  private FileStream downloadStream;
  /// <summary>
  /// A non-null value means an upload is in flight; UpdateFileTransfers starts a new upload only
  /// while this is null, so at most one file is sent at a time.
  /// </summary>
  private FileTransferSender fileSender;
  private DataRequest currentUpload;
  /// <summary>
  /// When set, Update calls Match.SendSiegeState and clears it.
  /// </summary>
  private bool siegeStateDirty;
  internal ServerInfo Listing;
  /// <summary>
  /// When this is set and ys has run past TimerDeadline, Update sends the round state once and
  /// moves the deadline to one second past the free-build timer.
  /// </summary>
  internal bool IsTimerPending;
  internal float TimerDeadline;
  /// <summary>
  /// Holds a ReplayRecorder only in Onslaught; zx sets it to null in every other mode.
  /// </summary>
  internal ReplayRecorder Scores;
  private bool roundFlag;
  private int roundCounter;
  private uint storedValue;
  /// <summary>
  /// True after a successful rank fetch in RefreshRankings, so BalanceTeams sorts players by rank;
  /// false after a failed fetch, so BalanceTeams assigns teams at random.
  /// </summary>
  private bool balanceByScore;
  /// <summary>
  /// Match-timer second after which Update may send the next meteor message; zx resets it to zero.
  /// </summary>
  private float nextMeteorTime;
  private float nextWaveTime;
  /// <summary>
  /// Rotating start index sent with each meteor message; Update reduces it modulo the alive count
  /// before use.
  /// </summary>
  private byte meteorOffset;
  /// <summary>
  /// Set by CheckFilesReady only when every custom file queued for a player installs without
  /// failure.
  /// </summary>
  private bool filesReady;
  // Members the copy A code calls; the copy B Server (Server.cs) name of each is in the comment.
  internal readonly object SyncRoot = new object(); // ServerLock
  internal readonly List<byte> PendingClients = new List<byte>(); // SkipMapVotes
  internal readonly List<NetConnection> PendingDisconnects = new List<NetConnection>(); // CheaterList
  internal readonly Stopwatch GameTimer = new Stopwatch(); // GameLengthStopwatch
  internal uint xb = 5U; // MapSizeX
  internal uint xc = 5U; // MapSizeZ
  private readonly string yf; // Name
  private bool yh;
  /// <summary>
  /// Settings snapshots queued by ApplyGameSettings; Update broadcasts each one in order and then
  /// empties the list.
  /// </summary>
  private readonly List<GameSettings2> xi = new List<GameSettings2>(); // gList
  /// <summary>
  /// Download queue; only the head entry is active, and RequestNextDownload asks for one file at a
  /// time.
  /// </summary>
  private readonly List<DataRequest> wh = new List<DataRequest>(); // _serverFetchRequests
  /// <summary>
  /// Upload requests; completed entries are pruned each tick by UpdateFileTransfers.
  /// </summary>
  private readonly List<DataRequest> wg = new List<DataRequest>(); // _serverSendRequests
  /// <summary>
  /// Maps a file id to a local path; seeded from the archives present at startup and extended by
  /// ReceiveFileChunk, so a file is uploaded only once its id appears here.
  /// </summary>
  private readonly Dictionary<uint, string> wi = new Dictionary<uint, string>(); // _serverContentCache
  private readonly List<DamageRecord> wk = new List<DamageRecord>(); // hitInfoList
  private readonly List<PhysicsState> wl = new List<PhysicsState>(); // projectileInfo
  private readonly List<StatusUpdate> wm = new List<StatusUpdate>(); // DeathList
  /// <summary>
  /// Keyed by chunk coordinates packed as (cx &lt;&lt; 16) + cz in RecordBlockChange.
  /// </summary>
  private readonly Dictionary<uint, ChunkBuffer> wo = new Dictionary<uint, ChunkBuffer>(); // _buildCommands
  private readonly List<ChunkUpdate> wp = new List<ChunkUpdate>(); // killInfoList
  /// <summary>
  /// Pairs that Update broadcasts as two bytes each and then clears; StartNewMatch also empties it.
  /// </summary>
  private readonly List<Tuple<byte, byte>> wq = new List<Tuple<byte, byte>>(); // freezerPlayerIndex
  private readonly List<byte> wr = new List<byte>(); // readyPlayerIndex
  /// <summary>
  /// ws, wu and wt are parallel lists, so zn appends to all three together and Update reads them by
  /// the same index.
  /// </summary>
  private readonly List<byte> ws = new List<byte>(); // chatPlayerIndex
  private readonly List<bool> wt = new List<bool>(); // cTeamFlag
  private readonly List<string> wu = new List<string>(); // cList
  private readonly List<PendingInteraction> wv = new List<PendingInteraction>(); // RaceVehiclesEnter
  private readonly List<string> serverLog = new List<string>(); // serverLog
  /// <summary>
  /// xm pairs with xo and xn with xp by index; Update sends each pair as one message.
  /// </summary>
  private readonly List<byte> xm = new List<byte>(); // perkActivationPlayer
  private readonly List<byte> xn = new List<byte>(); // perkDeactivationPlayer
  private readonly List<byte> xo = new List<byte>(); // perkActivation
  private readonly List<byte> xp = new List<byte>(); // perkDeactivation
  /// <summary>
  /// Its elapsed seconds are the clock for the delayed-block and race power-up countdowns in
  /// RecordBlockChange.
  /// </summary>
  private readonly Stopwatch ye = new Stopwatch(); // _timer
  /// <summary>
  /// Restarted in zx at match start; Update compares TimerDeadline against its elapsed seconds.
  /// </summary>
  private readonly Stopwatch ys = new Stopwatch(); // _scoreStopwatch
  /// <summary>
  /// Maps a name to a list of names; RemoveFromGroups removes a departing player both as a key and
  /// from every list.
  /// </summary>
  private readonly Dictionary<string, List<string>> yt = new Dictionary<string, List<string>>(); // KickVotes
  /// <summary>
  /// Any connection whose remote endpoint is in this list is approved even without the listing's
  /// password match.
  /// </summary>
  private readonly List<IPEndPoint> yv = new List<IPEndPoint>(); // _clientWhiteList
  private readonly Stopwatch za = new Stopwatch(); // _forceStartTimer
  /// <summary>
  /// Locked whenever it is read, because CheckFilesReady copies from it on a BackgroundWorker
  /// thread.
  /// </summary>
  private readonly Dictionary<byte, List<uint>> ze = new Dictionary<byte, List<uint>>(); // PlayerCustomGuns
  /// <summary>
  /// For each joining player id, the player ids whose custom gun lists were announced during that
  /// join.
  /// </summary>
  private readonly Dictionary<byte, List<byte>> zf = new Dictionary<byte, List<byte>>(); // PlayerGunDownloads
  private readonly Dictionary<byte, List<uint>> zg = new Dictionary<byte, List<uint>>(); // PlayerCustomSkins
  private readonly Dictionary<byte, List<byte>> zh = new Dictionary<byte, List<byte>>(); // PlayerSkinDownloads
  /// <summary>
  /// Written under its own lock by CheckFilesReady when a package fails to install.
  /// </summary>
  private readonly List<byte> zl = new List<byte>(); // _failedGunDownloads

  /// <summary>
  /// Sets up networking, the file cache and the initial map, makes this instance current in
  /// GlobalState, and starts the Run loop on a pool thread; standalone becomes IsStarted.
  /// </summary>
  internal GameServer(ServerInfo listing, bool standalone)
  {
    Listing = listing;
    IsStarted = standalone;
    SharedClock = new GameLogger(AppState.SessionPath);
    // The master endpoint is resolved only for listings that are not password protected; those are
    // also the only listings the constructor announces to it.
    if (!listing.IsPasswordProtected)
      masterEndPoint = NetUtility.Resolve(ClientUtilities.CurrentText, NetworkHelper.MasterServerPort);
    config = new NetPeerConfiguration(NetworkHelper.AppName);
    config.EnableMessageType(NetIncomingMessageType.DiscoveryRequest);
    config.EnableMessageType(NetIncomingMessageType.ConnectionApproval);
    config.EnableMessageType(NetIncomingMessageType.NatIntroductionSuccess);
    config.EnableMessageType(NetIncomingMessageType.ConnectionLatencyUpdated);
    config.EnableMessageType(NetIncomingMessageType.UnconnectedData);
    password = listing.GameVersion;
    config.Port = listing.Port;
    config.EnableUPnP = true;
    // Sixteen connections also caps the fresh player ids AddPlayer hands out, since it compares
    // nextPlayerId with this value.
    config.MaximumConnections = 16;
    config.DefaultOutgoingMessageCapacity = 1408;
    config.UseMessageRecycling = true;
    // With a debugger attached, the timeout is raised to 1800 seconds, so pausing at a breakpoint
    // does not drop the clients.
    if (Debugger.IsAttached)
      config.ConnectionTimeout = 1800f;
    // Directory.CreateDirectory does nothing if the folder already exists, so restarting the
    // server reuses the same cache.
    downloadDirectory = Path.Combine(Path.GetTempPath(), "GunCraftServerCache");
    Directory.CreateDirectory(downloadDirectory);
    // Files already held in TempArchives are registered as sendable right away, without having to
    // download them first.
    wi.Clear();
    foreach (uint key in AppState.TempArchives.GetKeys())
      wi.Add(key, AppState.TempArchives.Get(key).Path);
    // The server must be started before RoundController is given it and before CreateMessage is
    // used for the announcement below.
    Server = new NetServer(config);
    Server.Start();
    Match = new RoundController(Server, this);
    if (!listing.IsPasswordProtected)
    {
      Server.UPnP.ForwardPort(config.Port, "Guncraft Server");
      // The announcement carries the public endpoint, map name, host name, version and
      // Match.gameId, so Match must already exist.
      NetOutgoingMessage nom = Server.CreateMessage();
      nom.Write((byte) 0);
      nom.Write(new IPEndPoint(listing.Address, listing.Port));
      nom.Write(listing.MapName);
      nom.Write(listing.HostName);
      nom.Write(AppState.GetMajorMinorVersion());
      nom.Write(Match.gameId);
      Server.SendUnconnectedMessage(nom, masterEndPoint);
    }
    IsLocalOnly = listing.IsPasswordProtected;
    yf = listing.HostName;
    Room = LocalServerState.XYZ_Running;
    // With archives present, the first key supplies the initial hash and map name; otherwise both
    // start empty.
    if (AppState.TempArchives.GetCount() > 0)
    {
      MapInfo2 map = AppState.TempArchives.Get(AppState.TempArchives.GetKeys()[0]);
      storedValue = map.Hash;
      MapName = map.Name;
    }
    else
    {
      storedValue = 0U;
      MapName = string.Empty;
    }
    // The current-instance pointer and the entity reset happen before Run is queued, so the worker
    // starts with both in place.
    GlobalState.Current = this;
    ProjectileSystem.ResetEntities();
    System.Threading.ThreadPool.QueueUserWorkItem(Run);
  }

  /// <summary>
  /// Keeps an in-memory copy of each line in serverLog and also writes it to the shared logger.
  /// </summary>
  private void zo(string text) // Log
  {
    serverLog.Add(text);
    SharedClock.LogInfo(text);
  }

  /// <summary>
  /// Only queues the message; Update sends the queued chat to every connection with SendChatMessage
  /// and then clears the three lists.
  /// </summary>
  private void zn(byte id, string text, bool team) // Chat: queued for the next Update
  {
    ws.Add(id);
    wu.Add(text);
    wt.Add(team);
  }

  /// <summary>
  /// Before writing, each connected player gets IsBoosting false, which is one of the two flags
  /// UpdateFileTransfers waits on before starting play; players with IsAlive false get true. The
  /// payload is the custom size and ShowScores, the same plus ModeIndex for a generated mode, or
  /// the bare seed otherwise.
  /// </summary>
  private void zn(uint mapSeed) // tells every client which map to load (DataSyncStart)
  {
    foreach (NetworkPlayer player in Match.players.Values)
      player.IsBoosting = !player.IsAlive;
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 34);
    nom.Write(IsCustomMap);
    nom.Write((byte) ModeKind);
    if (IsCustomMap)
    {
      nom.Write(xb);
      nom.Write(xc);
      nom.Write(ShowScores);
    }
    else if (ModeKind != EndReason.XYZ_Unknown)
    {
      nom.Write(xb);
      nom.Write(xc);
      nom.Write(ShowScores);
      nom.Write(ModeIndex);
    }
    else
      nom.Write(mapSeed);
    SendToConnections((MessageType) 34, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 15);
  }

  /// <summary>
  /// Picks a spawn in this order: the map centre for spectators, race checkpoints from
  /// PendingCells, the team spawn blocks (race spawns are fixed by id, other modes are scored
  /// against opponents), and finally a surface point or centre point when the map has no spawn
  /// blocks.
  /// </summary>
  internal Vector3 zn(NetworkPlayer player) // ChooseSpawnPosition
  {
    if (player.CurrentClass == TeamSide.XYZ_Spectator)
      return ChunkQueries.MapCenter;
    // By operator precedence, this branch runs for a race player who has already spawned, or for
    // anyone whose KillStreak is non-zero. A KillStreak of 2 selects PendingCells[1]; zero selects
    // the last cell.
    if (GlobalState.DefaultInput.Mode == GameMode.Race && player.SpawnCount != 0 || player.KillStreak != 0)
    {
      if (player.KillStreak == 0)
        return ChunkQueries.PendingCells[ChunkQueries.PendingCells.Count - 1].Item1.asVector3();
      return ChunkQueries.PendingCells[player.KillStreak - 1].Item1.asVector3();
    }
    BlockPos spawnPoint;
    // This branch is taken only when the map contains at least one red or blue spawn block.
    if (ChunkQueries.SpawnPoints.ContainsKey(BlockType.XYZ_RedSpawn) || ChunkQueries.SpawnPoints.ContainsKey(BlockType.XYZ_BlueSpawn))
    {
      List<BlockPos> candidates = new List<BlockPos>();
      // In team play only the player's own colour is eligible; otherwise both colours go into the
      // pool.
      if (ChunkQueries.SpawnPoints.ContainsKey(BlockType.XYZ_RedSpawn) && (!GlobalState.DefaultInput.IsModeEnabled() || player.CurrentClass == TeamSide.XYZ_Red))
        candidates.AddRange(ChunkQueries.SpawnPoints[BlockType.XYZ_RedSpawn]);
      if (ChunkQueries.SpawnPoints.ContainsKey(BlockType.XYZ_BlueSpawn) && (!GlobalState.DefaultInput.IsModeEnabled() || player.CurrentClass == TeamSide.XYZ_Blue))
        candidates.AddRange(ChunkQueries.SpawnPoints[BlockType.XYZ_BlueSpawn]);
      // If no spawn block fits the player's team, the fallbacks below are used instead.
      if (candidates.Count == 0)
      {
        if (AllowSpectators || Locked)
          spawnPoint = new BlockPos((uint) (1000 * Chunk.Size.X + Chunk.Size.X / 2), 1U, (uint) (1000 * Chunk.Size.Z + Chunk.Size.Z / 2));
        else if (ModeKind != EndReason.XYZ_Unknown)
          spawnPoint = FindSurfacePoint();
        else
          spawnPoint = FindCenterSpawn();
        return spawnPoint.asVector3();
      }
      // Race spawns are deterministic: with 3 candidates, player id 5 takes candidates[5 % 3] =
      // candidates[1].
      if (GlobalState.DefaultInput.Mode == GameMode.Race)
        return candidates[player.PlayerId % candidates.Count].asVector3();
      BlockPos best = candidates[0];
      // Starting at float.MinValue guarantees that the first rejected candidate is kept as best.
      float bestMinDistance = float.MinValue;
      float bestNearestDistance = float.MinValue;
      BlockPos bestNearestPoint = new BlockPos(0U, 0U, 0U);
      // Random candidates are drawn without replacement. The first one with no opponent within a
      // squared distance of 256 (16 units) wins at once. If every candidate is too close, the loop
      // keeps the one whose nearest opponent is farthest away.
      while (candidates.Count > 0)
      {
        BlockPos candidate = candidates[AppState.RandomSource.Next(candidates.Count)];
        bool enemyClose = false;
        float minDistance = float.MaxValue;
        float nearestDistance = float.MaxValue;
        BlockPos nearestPoint = new BlockPos(0U, 0U, 0U);
        foreach (NetworkPlayer other in Match.players.Values)
        {
          // Opponents are everyone else in free-for-all, and only the other classes in team play.
          if (player != other && (!GlobalState.DefaultInput.IsModeEnabled() || player.CurrentClass != other.CurrentClass))
          {
            float distance = Vector3.DistanceSquared(candidate.asVector3(), other.Position);
            if (distance < nearestDistance)
            {
              nearestDistance = distance;
              nearestPoint = new BlockPos((uint) other.Position.X, (uint) other.Position.Y, (uint) other.Position.Z);
            }
            if (distance < minDistance)
              minDistance = distance;
            if (distance < 256f)
              enemyClose = true;
          }
        }
        if (!enemyClose)
        {
          best = candidate;
          bestNearestDistance = nearestDistance;
          bestNearestPoint = nearestPoint;
          break;
        }
        // Removing the tested candidate means each candidate is scored at most once and the loop
        // ends.
        candidates.Remove(candidate);
        if (minDistance > bestMinDistance)
        {
          best = candidate;
          bestMinDistance = minDistance;
          bestNearestDistance = nearestDistance;
          bestNearestPoint = nearestPoint;
        }
      }
      // A squared distance of 4 or less means an opponent stands within 2 units, so the spawn is
      // moved horizontally away from that opponent.
      if (bestNearestDistance <= 4f)
      {
        Vector3 away = bestNearestPoint.asVector3() - best.asVector3();
        away.Y = 0f;
        // A zero vector cannot be normalised, so Vector3.Forward is used when the two points
        // coincide horizontally.
        if (away == Vector3.Zero)
          away = Vector3.Forward;
        away.Normalize();
        int step = 3;
        Vector3 origin = best.asVector3();
        // Tries offsets of 3, 2, 1 and 0 units in turn, stopping at the first point inside a
        // loaded chunk. If none is loaded, the loop ends on offset 0, which is the original spawn.
        do
        {
          best = new BlockPos(origin - away * step);
          --step;
        }
        while (!ChunkQueries.IsInsideLoadedChunk(best.X, best.Y, best.Z) && step >= 0);
      }
      spawnPoint = best;
    }
    else if (ModeKind != EndReason.XYZ_Unknown)
      spawnPoint = FindSurfacePoint();
    else
      spawnPoint = FindCenterSpawn();
    return spawnPoint.asVector3();
  }

  /// <summary>
  /// Drops a random in-bounds point onto the highest solid block in its column. If no chunk is
  /// loaded there, height 15 is used instead.
  /// </summary>
  private static BlockPos FindSurfacePoint()
  {
    Vector3 position = ChunkQueries.RandomPointInBounds();
    Chunk chunk = ChunkQueries.GetChunkAt(position);
    if (chunk == null)
      return new BlockPos((uint) position.X, 15U, (uint) position.Z);
    // Modulo Chunk.Size turns the world X and Z into the column's local index inside the chunk.
    return new BlockPos((uint) position.X, chunk.HighestSolidBlockInColumn((byte) ((uint) position.X % Chunk.Size.X), (byte) ((uint) position.Z % Chunk.Size.Z)) + 1U, (uint) position.Z);
  }

  /// <summary>
  /// Uses the map centre at height 15. If the nearest player is within 2 units (squared distance
  /// 4), the point is moved 3 units horizontally away from that player.
  /// </summary>
  private BlockPos FindCenterSpawn()
  {
    BlockPos spawnPoint = new BlockPos((uint) ChunkQueries.MapCenter.X, 15U, (uint) ChunkQueries.MapCenter.Z);
    float nearestDistance = float.MaxValue;
    BlockPos nearestPoint = new BlockPos(0U, 0U, 0U);
    foreach (NetworkPlayer player in Match.players.Values)
    {
      Vector3 offset = player.Position - spawnPoint.asVector3();
      if (offset.LengthSquared() < nearestDistance)
      {
        nearestDistance = offset.LengthSquared();
        nearestPoint = new BlockPos((uint) player.Position.X, (uint) player.Position.Y, (uint) player.Position.Z);
      }
    }
    if (nearestDistance <= 4f)
    {
      Vector3 away = nearestPoint.asVector3() - spawnPoint.asVector3();
      away.Y = 0f;
      if (away == Vector3.Zero)
        away = Vector3.Forward;
      away.Normalize();
      spawnPoint = new BlockPos(spawnPoint.asVector3() - away * 3f);
    }
    return spawnPoint;
  }

  /// <summary>
  /// Called by UpdateFileTransfers once every connected player has loaded the map. It moves the
  /// round to MatchStarted, so that call happens only once per match.
  /// </summary>
  private void zx() // GameStart: every client has the map, the match begins
  {
    // Block edits queued before the map loaded are discarded, so they are not streamed after
    // LoadMap rebuilds the chunks.
    ClearChunkBuffers();
    Match.phase = GamePhase.XYZ_MatchStarted;
    Match.ResetRound();
    ys.Reset();
    ys.Start();
    Scores = GlobalState.DefaultInput.Mode == GameMode.Onslaught ? new ReplayRecorder(this) : null;
    // Every player's TeamIndex is reset to the configured RoundCount at the start of each match.
    foreach (NetworkPlayer player in Match.players.Values)
      player.TeamIndex = GlobalState.DefaultInput.RoundCount;
    nextMeteorTime = 0f;
    // The first wave comes at half the RespawnLimits[11] value, converted from minutes to seconds:
    // a value of 10 gives 10 / 2 * 60 = 300 seconds.
    nextWaveTime = (float) GlobalState.DefaultInput.RespawnLimits[11] / 2f * 60f;
    ChunkQueries.RandomSeed = ModeIndex; // the host's terrain seed, as the clients generate with it
    ChunkQueries.LoadMap(IsCustomMap, AllowSpectators, Locked, ModeKind, MapId);
    // Each effect slot becomes an entity placed relative to the map centre, with its offsets
    // packed as half-precision floats. The slot keeps the entity id in ElapsedFrames so the two
    // can be linked later.
    if (GlobalState.DefaultInput.ShowHud)
    {
      foreach (BlockPos point in ChunkQueries.EffectSlots.Keys)
      {
        ChunkQueries.EffectSlot slot = ChunkQueries.EffectSlots[point];
        Entity entity = new Entity(GlobalState.Mode, new HalfSingle((float) point.X - ChunkQueries.MapCenter.X).PackedValue, new HalfSingle((float) point.Y - ChunkQueries.MapCenter.Y).PackedValue, new HalfSingle((float) point.Z - ChunkQueries.MapCenter.Z).PackedValue, slot.Source, this);
        entity.newRotX = slot.Variant;
        entity.rotZ = AppState.DecodeAngle(entity.newRotX);
        slot.ElapsedFrames = entity.Id;
        Match.leaderboard.AddEntity(entity);
      }
    }
    // A flag entity is spawned only for flag blocks present on the map (see AddFlag), with Turn
    // set to 1 for red and 2 for blue.
    if (GlobalState.DefaultInput.Mode == GameMode.CaptureTheFlag)
    {
      AddFlag(BlockType.XYZ_RedFlag, 1);
      AddFlag(BlockType.XYZ_BlueFlag, 2);
    }
    foreach (NetworkPlayer player in Match.players.Values)
      player.SendPosition(0f);
    // GameTimer is started before the start message goes out, so the match length counts from the
    // broadcast.
    GameTimer.Start();
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 15);
    nom.Write(Match.gameId);
    SendToConnections((MessageType) 15, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 15);
  }

  /// <summary>
  /// Does nothing when the map has no block of this flag type. Otherwise it places a dropped-flag
  /// entity at the block, in the same centre-relative half-float coordinates that zx uses.
  /// </summary>
  private void AddFlag(BlockType flag, byte team)
  {
    if (!ChunkQueries.FlagPoints.ContainsKey(flag))
      return;
    BlockPos point = ChunkQueries.FlagPoints[flag];
    Entity entity = new Entity(GlobalState.Mode, new HalfSingle((float) point.X - ChunkQueries.MapCenter.X).PackedValue, new HalfSingle((float) point.Y - ChunkQueries.MapCenter.Y).PackedValue, new HalfSingle((float) point.Z - ChunkQueries.MapCenter.Z).PackedValue, EffectSource.Dropped, this);
    entity.Turn = team;
    Match.leaderboard.AddEntity(entity);
  }

  /// <summary>
  /// Asks the stats service for the ranks of connected players whose LastAckIndex is still -1. If
  /// the call throws, every rank is reset to -1 and balanceByScore is cleared. Either way, the
  /// id/rank pairs of connected players are broadcast.
  /// </summary>
  internal void RefreshRankings() // SendRanksToPlayers: asks the web service for the ranks not known yet
  {
    List<string> names = new List<string>();
    foreach (NetworkPlayer player in Match.players.Values)
    {
      if (player.IsAlive && player.LastAckIndex == -1)
        names.Add(player.DisplayName);
    }
    try
    {
      using (GameStatsClient statsClient = new GameStatsClient(StringTable.ckg(-916696559), AppState.GetServiceEndpoint()))
      {
        Dictionary<string, int> ranks = statsClient.GetRanksForPlayers(AppState.LogUser, names.ToArray());
        foreach (string rankedName in ranks.Keys)
        {
          foreach (NetworkPlayer player in Match.players.Values)
          {
            // Names are matched without regard to case, and each returned rank goes to the first
            // matching player only.
            if (rankedName.ToUpperInvariant() == player.DisplayName.ToUpperInvariant())
            {
              player.LastAckIndex = ranks[rankedName];
              break;
            }
          }
        }
      }
      balanceByScore = true;
    }
    catch (Exception ex)
    {
      SharedClock.LogInfo(ex);
      foreach (NetworkPlayer player in Match.players.Values)
        player.LastAckIndex = -1;
      balanceByScore = false;
    }
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 64);
    foreach (NetworkPlayer player in Match.players.Values)
    {
      if (player.IsAlive)
      {
        nom.Write(player.PlayerId);
        nom.Write(player.LastAckIndex);
      }
    }
    SendToConnections((MessageType) 64, nom, Server.Connections, NetDeliveryMethod.ReliableSequenced, 26);
    // Teams are rebalanced on a rank refresh only in the lobby, with team play and RespawnEnabled
    // on.
    if (Match.phase == GamePhase.XYZ_InLobby && GlobalState.DefaultInput.IsModeEnabled() && GlobalState.DefaultInput.RespawnEnabled)
      BalanceTeams();
  }

  /// <summary>
  /// Only sets the flag; no method in this class reads it.
  /// </summary>
  internal void RequestRestart()
  {
    restartRequested = true;
  }

  private void SendMasterPing()
  {
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 5);
    nom.Write(Listing.MapName);
    Server.SendUnconnectedMessage(nom, masterEndPoint);
  }

  private void EmptyHook()
  {
  }

  /// <summary>
  /// Runs once per tick. In WaitingForData it starts the match once every connected player has both
  /// IsBoosting and IsMarked and no download is queued. It then advances the head download, prunes
  /// finished uploads, assigns a file to the single upload slot and pushes one chunk of the active
  /// upload.
  /// </summary>
  private void UpdateFileTransfers()
  {
    bool flag1;
    if (Match.phase == GamePhase.XYZ_WaitingForData)
    {
      // The check starts as true, so if no player is connected the match starts as soon as the
      // download queue is empty.
      flag1 = true;
      foreach (NetworkPlayer player in Match.players.Values)
      {
        if (player.IsAlive)
        {
          flag1 = flag1 && player.IsBoosting && player.IsMarked;
        }
      }
      if (flag1 && wh.Count == 0)
      {
        wh.Clear();
        wg.Clear();
        zx();
      }
    }
    if (wh.Count > 0)
    {
      // Only the head of wh is acted on: a finished head is removed, and a Pending head is
      // requested, which also marks it WaitingForTransfer so it is not requested twice.
      switch (wh[0].Status)
      {
        case DataRequestStatus.XYZ_Complete:
          wh.RemoveAt(0);
          break;
        case DataRequestStatus.XYZ_Pending:
          RequestNextDownload();
          break;
      }
    }
    // The loop runs backwards so that RemoveAt does not shift entries that have not been checked
    // yet.
    for (int index = wg.Count - 1; index >= 0; --index)
    {
      if (wg[index].Status == DataRequestStatus.XYZ_Complete)
        wg.RemoveAt(index);
    }
    foreach (DataRequest handle in wg)
    {
      switch (handle.Status)
      {
        case DataRequestStatus.XYZ_WaitingForTransfer:
          if (wi.ContainsKey(handle.Id) && fileSender == null)
          {
            handle.Status = DataRequestStatus.XYZ_Sending;
            fileSender = new FileTransferSender(Match.players[handle.PlayerIndex].Connection, wi[handle.Id]);
            currentUpload = handle;
            break;
          }
          break;
        // A Pending upload whose file is not cached yet is parked as WaitingForTransfer and gets
        // one download request per file id. If several players ask for the same file, it is
        // downloaded only once.
        case DataRequestStatus.XYZ_Pending:
          if (wi.ContainsKey(handle.Id))
          {
            if (fileSender == null)
            {
              handle.Status = DataRequestStatus.XYZ_Sending;
              fileSender = new FileTransferSender(Match.players[handle.PlayerIndex].Connection, wi[handle.Id]);
              currentUpload = handle;
              break;
            }
            break;
          }
          handle.Status = DataRequestStatus.XYZ_WaitingForTransfer;
          bool flag2 = false;
          foreach (DataRequest download in wh)
          {
            if (download.Id == handle.Id)
            {
              flag2 = true;
              break;
            }
          }
          if (!flag2)
          {
            wh.Add(new DataRequest(handle.PlayerIndex, handle.Id));
            break;
          }
          break;
      }
    }
    // A true result from SendNextChunk is taken as the end of the upload: the request is marked
    // Complete and the slot is freed for the next one.
    if (fileSender == null || !fileSender.SendNextChunk((byte) 255))
      return;
    currentUpload.Status = DataRequestStatus.XYZ_Complete;
    fileSender = null;
  }

  /// <summary>
  /// Asks the player at Match.winnerCode for the file at the head of wh, whatever player index the
  /// request carries.
  /// </summary>
  private void RequestNextDownload()
  {
    wh[0].Status = DataRequestStatus.XYZ_WaitingForTransfer;
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 35);
    nom.Write(wh[0].Id);
    SendToConnection((MessageType) 35, nom, Match.players[Match.winnerCode].Connection, NetDeliveryMethod.ReliableOrdered, 10);
  }

  /// <summary>
  /// Fills red and blue to equal sizes, giving the odd extra slot to the side the first player is
  /// not on. Players with IsDead set and a known class keep their team and use up its slots.
  /// Spectators take a slot from the fuller side. Everyone else is placed by rank or by a random
  /// draw.
  /// </summary>
  private void BalanceTeams()
  {
    if (balanceByScore)
    {
      int num1 = 0;
      int num2 = 0;
      int redSlots = 0;
      int blueSlots = 0;
      List<NetworkPlayer> list = new List<NetworkPlayer>();
      foreach (NetworkPlayer player in Match.players.Values)
      {
        if (player.IsAlive)
          list.Add(player);
      }
      // Sorts by descending rank, the same order ScoreComparer gives.
      list.Sort(new Comparison<NetworkPlayer>((player1, player2) => -player1.LastAckIndex.CompareTo(player2.LastAckIndex)));
      if (list.Count == 0)
        return;
      if (list.Count % 2 != 0)
      {
        // With 5 players and the top one on blue, red gets 3 slots and blue gets 2.
        if (list[0].CurrentClass == TeamSide.XYZ_Blue)
        {
          redSlots = list.Count / 2 + 1;
          blueSlots = list.Count / 2;
        }
        else
        {
          blueSlots = list.Count / 2 + 1;
          redSlots = list.Count / 2;
        }
      }
      else
      {
        redSlots = list.Count / 2;
        blueSlots = list.Count / 2;
      }
      foreach (NetworkPlayer player in list)
      {
        if (player.IsAlive)
        {
          if (player.IsDead && player.CurrentClass != TeamSide.XYZ_Unknown)
          {
            if (player.CurrentClass == TeamSide.XYZ_Red)
            {
              --redSlots;
              num1 += player.LastAckIndex;
            }
            if (player.CurrentClass == TeamSide.XYZ_Blue)
            {
              --blueSlots;
              num2 += player.LastAckIndex;
            }
          }
          else if (player.CurrentClass == TeamSide.XYZ_Spectator)
          {
            if (redSlots > blueSlots)
              --redSlots;
            else
              --blueSlots;
          }
        }
      }
      // Highest rank first, each player joins the side with the lower rank total, and goes to the
      // other side when that one is full. For ranks 50, 40, 30 and 20: red gets 50, blue 40, blue
      // 30 (blue is now full), then red 20, so the totals end 70 to 70.
      for (int index = 0; index < list.Count; ++index)
      {
        if (!list[index].IsDead || list[index].CurrentClass == TeamSide.XYZ_Unknown)
        {
          if (list[index].CurrentClass != TeamSide.XYZ_Spectator && list[index].IsAlive)
          {
            TeamSide team = num1 > num2 ? TeamSide.XYZ_Blue : TeamSide.XYZ_Red;
            if (team == TeamSide.XYZ_Red)
            {
              if (redSlots <= 0)
              {
                team = TeamSide.XYZ_Blue;
                num2 += list[index].LastAckIndex;
                --blueSlots;
              }
              else
              {
                --redSlots;
                num1 += list[index].LastAckIndex;
              }
            }
            else if (blueSlots <= 0)
            {
              team = TeamSide.XYZ_Red;
              --redSlots;
              num1 += list[index].LastAckIndex;
            }
            else
            {
              --blueSlots;
              num2 += list[index].LastAckIndex;
            }
            list[index].CurrentClass = team;
            list[index].RequestedClass = team;
          }
        }
      }
    }
    else
    {
      NetRandom netRandom = NetRandom.Instance;
      int num1 = 0;
      int num2 = 0;
      int num3 = 0;
      // Without ranks, the odd extra slot depends on whether the first connected player in the
      // dictionary is blue.
      bool? firstIsBlue = new bool?();
      foreach (NetworkPlayer player in Match.players.Values)
      {
        if (player.IsAlive)
        {
          if (!firstIsBlue.HasValue)
            firstIsBlue = new bool?(player.CurrentClass == TeamSide.XYZ_Blue);
          ++num3;
        }
      }
      if (num3 % 2 != 0)
      {
        if (firstIsBlue.HasValue && firstIsBlue.Value)
        {
          num1 = num3 / 2 + 1;
          num2 = num3 / 2;
        }
        else
        {
          num2 = num3 / 2 + 1;
          num1 = num3 / 2;
        }
      }
      else
      {
        num1 = num3 / 2;
        num2 = num3 / 2;
      }
      foreach (NetworkPlayer player in Match.players.Values)
      {
        if (player.IsAlive)
        {
          if (player.IsDead && player.CurrentClass != TeamSide.XYZ_Unknown)
          {
            if (player.CurrentClass == TeamSide.XYZ_Red)
              --num1;
            if (player.CurrentClass == TeamSide.XYZ_Blue)
              --num2;
          }
          else if (player.CurrentClass == TeamSide.XYZ_Spectator)
          {
            if (num1 > num2)
              --num1;
            else
              --num2;
          }
        }
      }
      foreach (byte key in Match.players.Keys)
      {
        if (!Match.players[key].IsDead || Match.players[key].CurrentClass == TeamSide.XYZ_Unknown)
        {
          if (Match.players[key].CurrentClass != TeamSide.XYZ_Spectator && Match.players[key].IsAlive)
          {
            // NetRandom.Next(1, 3) yields 1 or 2, which is cast to a TeamSide. When the drawn side
            // has no slots left, the player goes to the other side.
            TeamSide team = (TeamSide) (byte) netRandom.Next(1, 3);
            if (team == TeamSide.XYZ_Red)
            {
              if (num1 <= 0)
              {
                team = TeamSide.XYZ_Blue;
                --num2;
              }
              else
                --num1;
            }
            else if (num2 <= 0)
            {
              team = TeamSide.XYZ_Red;
              --num1;
            }
            else
              --num2;
            Match.players[key].CurrentClass = team;
            Match.players[key].RequestedClass = team;
          }
        }
      }
    }
    // Teams are only marked here; Update broadcasts the new classes on its next pass.
    TeamsDirty = true;
  }

  /// <summary>
  /// Re-registers with the master endpoint using the current listing, host name and game id. Update
  /// calls it with false after a status change.
  /// </summary>
  internal void SendMasterRegistration(bool value)
  {
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 3);
    nom.Write(new IPEndPoint(Listing.Address, Listing.Port));
    nom.Write(Listing.MapName);
    nom.Write(yf);
    nom.Write(value);
    nom.Write(AppState.GetMajorMinorVersion());
    nom.Write(Match.gameId);
    Server.SendUnconnectedMessage(nom, masterEndPoint);
  }

  /// <summary>
  /// Reports the connected count, leaving out players whose IsAlive is false, together with the
  /// limits, mode and average ping. Local-only servers send nothing.
  /// </summary>
  internal void SendServerAdvertisement()
  {
    if (IsLocalOnly)
      return;
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 4);
    nom.Write(new IPEndPoint(Listing.Address, Listing.Port));
    nom.Write(Listing.MapName);
    nom.Write(yf);
    nom.Write(!StringHelper.IsBlank(password));
    int num = 0;
    foreach (NetworkPlayer player in Match.players.Values)
    {
      if (!player.IsAlive)
        ++num;
    }
    nom.Write(Match.players.Count - num);
    nom.Write(GlobalState.DefaultInput.MaxPlayers);
    nom.Write(MapName);
    nom.Write((int) (byte) GlobalState.DefaultInput.Mode);
    nom.Write(GetAveragePing());
    nom.Write(Match.gameId);
    nom.Write(GlobalState.DefaultInput.AllowDrops);
    Server.SendUnconnectedMessage(nom, masterEndPoint);
  }

  /// <summary>
  /// Averages the round-trip time over connected players with a non-negative measurement, so two
  /// players at 0.05 and 0.15 give 0.1. The result is 0 when no player has a measurement.
  /// </summary>
  private float GetAveragePing()
  {
    float num = 0.0f;
    if (Match.players.Count > 0)
    {
      int num2 = 0;
      foreach (NetworkPlayer player in Match.players.Values)
      {
        if (player.IsAlive && (double) player.Connection.AverageRoundtripTime >= 0.0)
        {
          num += player.Connection.AverageRoundtripTime;
          ++num2;
        }
      }
      if (num2 > 0)
        num /= (float) num2;
    }
    return num;
  }

  /// <summary>
  /// Replies to a connection's endpoint with the host name as an unconnected message, outside the
  /// connection.
  /// </summary>
  private void SendUnconnectedInfo(NetConnection connection)
  {
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 41);
    nom.Write(yf);
    Server.SendUnconnectedMessage(nom, connection.RemoteEndPoint);
  }

  /// <summary>
  /// The hail must carry a name string followed by a boolean. Requests are denied in this order:
  /// server full, name banned, boolean false in Onslaught. Approval then requires a
  /// password-protected listing, an empty GameVersion, a whitelisted endpoint, or a hail string
  /// equal to the listing's map name sent from the listing's own address.
  /// </summary>
  private void HandleConnectionApproval(NetConnection connection)
  {
    if (connection.RemoteHailMessage != null)
    {
      string input = connection.RemoteHailMessage.ReadString();
      bool flag = connection.RemoteHailMessage.ReadBoolean();
      if (Server.ConnectionsCount >= GlobalState.DefaultInput.MaxPlayers)
      {
        connection.Deny(DenyMessages.Message1061());
      }
      else
      {
        if (IsBanned(input))
        {
          connection.Deny(DenyMessages.Message064());
        }
        else
        {
          if (!flag && GlobalState.DefaultInput.Mode == GameMode.Onslaught)
          {
            connection.Deny(StringTable.ckg(-916698604));
            return;
          }
          if (Listing.IsPasswordProtected || string.IsNullOrEmpty(Listing.GameVersion) || (yv.Contains(connection.RemoteEndPoint) || input == Listing.MapName && connection.RemoteEndPoint.Address.Equals((object) Listing.Address)))
            connection.Approve();
          else
            connection.Deny(DenyMessages.Message640());
        }
      }
    }
    else
      connection.Deny();
  }

  /// <summary>
  /// Only marks the player as gone and sets playersLeft; the departure messages and removal of the
  /// connection happen in Update. The player is also taken out of every group in yt.
  /// </summary>
  private void DisconnectPlayer(byte playerId)
  {
    Match.players[playerId].IsAlive = false;
    Match.players[playerId].IsInvisible = true;
    playersLeft = true;
    RemoveFromGroups(Match.players[playerId].DisplayName);
    // Match.BroadcastRoundLevel is called only when the departing id equals GlobalState.Mode.
    if ((int) playerId != (int) GlobalState.Mode)
      return;
    Match.BroadcastRoundLevel();
  }

  private void RemoveFromGroups(string name)
  {
    if (yt.ContainsKey(name))
      yt.Remove(name);
    foreach (List<string> list in yt.Values)
    {
      if (list.Contains(name))
        list.Remove(name);
    }
  }

  /// <summary>
  /// Writes the id followed by true. WriteBlockEntry writes the id followed by false, so the
  /// boolean tells the receiver which entry layout follows.
  /// </summary>
  private void WriteRemovedEntry(byte id, NetOutgoingMessage nom)
  {
    nom.Write(id);
    nom.Write(true);
  }

  /// <summary>
  /// A null connection sends the message to every client; otherwise it goes only to the given
  /// connection.
  /// </summary>
  private void SendChatMessage(byte id, string text, bool gmod, NetConnection connection)
  {
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 2);
    nom.Write(id);
    nom.Write(text);
    nom.Write(gmod);
    if (connection == null)
      SendToConnections((MessageType) 2, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 13);
    else
      SendToConnection((MessageType) 2, nom, connection, NetDeliveryMethod.ReliableOrdered, 13);
  }

  /// <summary>
  /// Clears every per-match queue and player flag, records the game id and the player whose files
  /// are fetched, enters WaitingForData and announces the map. Because zn resets IsBoosting, play
  /// starts only after the clients report back.
  /// </summary>
  private void StartNewMatch(long gameId, byte winnerCode, uint mapSeed)
  {
    IsTimerPending = false;
    wq.Clear();
    wp.Clear();
    foreach (NetworkPlayer player in Match.players.Values)
    {
      player.HasLoadout = false;
      player.HasStance = false;
      player.HasRespawnInfo = false;
      player.PendingAmmoSync = false;
      player.IsJumping = false;
      // In Race and Spleef, every player starts the new match already marked ready.
      if (GlobalState.DefaultInput.Mode == GameMode.Race || GlobalState.DefaultInput.Mode == GameMode.Spleef)
        player.IsReady = true;
    }
    wm.Clear();
    wo.Clear();
    wl.Clear();
    wk.Clear();
    siegeStateDirty = false;
    xm.Clear();
    xo.Clear();
    xn.Clear();
    xp.Clear();
    Match.leaderboard.ClearUpdates();
    Match.leaderboard.Clear();
    wv.Clear();
    Match.gameId = gameId;
    Match.winnerCode = winnerCode;
    uint seed = mapSeed;
    Match.phase = GamePhase.XYZ_WaitingForData;
    PendingClients.Clear();
    RoundIndex = 0;
    zn(seed);
    roundFlag = false;
    za.Reset();
    roundCounter = 0;
  }

  /// <summary>
  /// Builds a new settings object in which the per-mode arrays are set only at the index of the
  /// selected mode, and copies the loadouts from the previous defaults. It queues the object for
  /// Update to broadcast and installs it as GlobalState.DefaultInput, then adjusts teams for the
  /// new mode.
  /// </summary>
  private void ApplyGameSettings(GameMode mode, int value, bool value2, int value3, int value4, int value5, bool value6, bool value7, bool value8, bool value9, int value10, bool value11, bool value12, bool value13, bool value14, bool value15, bool value16, bool value17, bool value18, bool value19, bool value20, int value21, float value22, float value23, bool value24, int value25, float value26, bool value27)
  {
    GameSettings2 settings = new GameSettings2() { Mode = mode, MaxPlayers = value, HasRoundTimer = value2 };
    settings.RespawnLimits[(int) (byte) settings.Mode] = value3;
    settings.KillLimits[(int) (byte) settings.Mode] = value4;
    settings.StartingKitIndex = value5;
    settings.ShowAmmo[(int) (byte) settings.Mode] = value6;
    settings.RespawnEnabled = value7;
    settings.EnabledByMode[(int) (byte) settings.Mode] = value8;
    settings.IsScoreBased[(int) (byte) settings.Mode] = value9;
    settings.TimeLimits[(int) (byte) settings.Mode] = value10;
    settings.IsTeamBased = value11;
    settings.IsEnabled = value12;
    settings.AllowDrops = value13;
    settings.AllowWeaponSwap = value14;
    settings.AllowVehicles = value15;
    settings.AllowCrouch = value16;
    settings.AllowAim = value17;
    settings.AllowBuilding = value18;
    settings.ShowHud = value19;
    settings.AllowSprint = value20;
    settings.Difficulty = value21;
    settings.DamageMultiplier = value22;
    settings.SpawnProtection = value23;
    settings.IsOver = value24;
    settings.RoundCount = value25;
    settings.GravityScale = value26;
    settings.ShowMinimap = value27;
    settings.Spawns = new List<PlayerLoadout>((IEnumerable<PlayerLoadout>) GlobalState.DefaultInput.Spawns);
    xi.Add(settings);
    // The previous RespawnEnabled is read before DefaultInput is replaced, so that a switch from
    // off to on triggers a rebalance.
    bool respawnEnabled = GlobalState.DefaultInput.RespawnEnabled;
    GlobalState.DefaultInput = settings;
    // When team play is off, red and blue players are folded into solo. yh remembers that this
    // happened, so turning team play back on rebalances once.
    if (!GlobalState.DefaultInput.IsModeEnabled())
    {
      yh = true;
      foreach (NetworkPlayer player in Match.players.Values)
      {
        if (player.CurrentClass == TeamSide.XYZ_Blue || player.CurrentClass == TeamSide.XYZ_Red)
        {
          player.CurrentClass = TeamSide.XYZ_Solo;
          player.RequestedClass = TeamSide.XYZ_Solo;
          player.CurrentEquipment = Equipment.XYZ_Solo;
          TeamsDirty = true;
        }
      }
    }
    else if (yh)
    {
      BalanceTeams();
      yh = false;
    }
    if (!respawnEnabled && settings.RespawnEnabled)
      BalanceTeams();
    // In Onslaught, players whose IsShielded is false (it comes from the join flag in AddPlayer)
    // are disconnected.
    if (GlobalState.DefaultInput.Mode == GameMode.Onslaught)
    {
      foreach (NetworkPlayer player in Match.players.Values)
      {
        if (!player.IsShielded)
          DisconnectPlayer(player.PlayerId);
      }
    }
    if (GlobalState.DefaultInput.Mode == GameMode.Race && !GlobalState.DefaultInput.IsTeamBased)
    {
      foreach (NetworkPlayer player in Match.players.Values)
      {
        if (player.CurrentEquipment != Equipment.XYZ_Spectator)
        {
          player.CurrentEquipment = Equipment.XYZ_Solo;
          player.CurrentClass = TeamSide.XYZ_Solo;
          player.RequestedClass = TeamSide.XYZ_Solo;
        }
      }
      TeamsDirty = true;
    }
    SendServerAdvertisement();
  }

  /// <summary>
  /// Selects a seed map, clearing any custom or generated mode, and marks the map for Update to
  /// announce. In Race, every non-spectator becomes solo unless the map is known, is vehicles-only
  /// and has no hover drones.
  /// </summary>
  private void SetMap(uint seed, string seedName)
  {
    IsCustomMap = false;
    ModeKind = EndReason.XYZ_Unknown;
    MapId = seed;
    AppState.NextFileId = seed;
    MapName = seedName;
    MapPending = true;
    SendServerAdvertisement();
    MapInfo2 mapInfo = AppState.TempArchives.Get(seed);
    if (GlobalState.DefaultInput.Mode != GameMode.Race || mapInfo != null && mapInfo.VehiclesOnly && !mapInfo.HoverDrones)
      return;
    foreach (NetworkPlayer player in Match.players.Values)
    {
      if (player.CurrentEquipment != Equipment.XYZ_Spectator)
      {
        player.CurrentEquipment = Equipment.XYZ_Solo;
        player.CurrentClass = TeamSide.XYZ_Solo;
        player.RequestedClass = TeamSide.XYZ_Solo;
      }
    }
    TeamsDirty = true;
  }

  /// <summary>
  /// The first message of a download, read while Length is still zero, carries the total length and
  /// opens the cache file. Each later message adds all but two of its bytes to the file and
  /// subtracts that count from Length. At zero, the file is closed, registered in wi and added to
  /// TempArchives.
  /// </summary>
  private void ReceiveFileChunk(NetIncomingMessage im)
  {
    if (wh[0].Length == 0UL)
    {
      wh[0].Length = im.ReadUInt64();
      downloadStream = new FileStream(Path.Combine(downloadDirectory, wh[0].Id.ToString()), FileMode.Create, FileAccess.Write);
    }
    else
    {
      byte[] buffer = im.ReadBytes(im.LengthBytes - 2);
      // For example, with 1000 bytes outstanding, a 602-byte message writes 600 bytes and leaves
      // 400 to go.
      wh[0].Length -= (ulong) (im.LengthBytes - 2);
      downloadStream.Write(buffer, 0, buffer.Length);
      if (wh[0].Length != 0UL)
        return;
      wh[0].Status = DataRequestStatus.XYZ_Complete;
      if (!wi.ContainsKey(wh[0].Id))
        wi.Add(wh[0].Id, Path.Combine(downloadDirectory, wh[0].Id.ToString()));
      downloadStream.Close();
      downloadStream.Dispose();
      AppState.TempArchives.AddFile(Path.Combine(downloadDirectory, wh[0].Id.ToString()));
    }
  }

  private void ClearChunkBuffers()
  {
    wo.Clear();
  }

  /// <summary>
  /// Sends a separate message to each player's connection: the exact ammo value when AmmoIsExact is
  /// set, otherwise the count.
  /// </summary>
  private void BroadcastAmmo(byte playerId)
  {
    foreach (NetworkPlayer player in Match.players.Values)
    {
      NetOutgoingMessage nom = Server.CreateMessage();
      nom.Write((byte) 22);
      nom.Write(playerId);
      nom.Write(Match.players[playerId].AmmoIsExact);
      if (Match.players[playerId].AmmoIsExact)
        nom.Write(Match.players[playerId].ExactAmmo);
      else
        nom.Write(Match.players[playerId].AmmoCount);
      SendToConnection((MessageType) 22, nom, player.Connection, NetDeliveryMethod.ReliableOrdered, 3);
    }
  }

  private void SendPlayerIdAssigned(byte pid, NetIncomingMessage hail)
  {
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 8);
    nom.Write(pid);
    SendToConnection((MessageType) 8, nom, hail.SenderConnection, NetDeliveryMethod.ReliableOrdered, 7);
  }

  private void BroadcastPlayerValue(byte playerID, short mapSize)
  {
    foreach (NetworkPlayer player in Match.players.Values)
    {
      NetOutgoingMessage nom = Server.CreateMessage();
      nom.Write((byte) 40);
      nom.Write(playerID);
      nom.Write(mapSize);
      SendToConnection((MessageType) 40, nom, player.Connection, NetDeliveryMethod.ReliableOrdered, 12);
    }
  }

  /// <summary>
  /// Reads a 16-bit value from the incoming message and forwards it unchanged to every player, one
  /// message per connection.
  /// </summary>
  private void RelayShortValue(NetIncomingMessage im)
  {
    short num = im.ReadInt16();
    foreach (NetworkPlayer player in Match.players.Values)
    {
      NetOutgoingMessage nom = Server.CreateMessage();
      nom.Write((byte) 42);
      nom.Write(num);
      SendToConnection((MessageType) 42, nom, player.Connection, NetDeliveryMethod.ReliableOrdered, 30);
    }
  }

  /// <summary>
  /// Registers a joining connection and returns its id, or byte.MaxValue after disconnecting it
  /// when no slot is free. It then sends the joiner the roster, death and ammo states, the
  /// settings, the loadouts and the map, plus round data that depends on the phase.
  /// </summary>
  private byte AddPlayer(string nickname, bool gmod, NetIncomingMessage hm)
  {
    bool isRejoin = false;
    byte existingId = 0;
    byte index1 = 0;
    if (Match.players.Count > 0)
    {
      foreach (byte key in Match.players.Keys)
      {
        // A rejoin is recognised by the same IP address string and the same nickname; the old id
        // and player object are then reused, with state reset.
        if (hm.SenderConnection.RemoteEndPoint.Address.ToString() == Match.players[key].Connection.RemoteEndPoint.Address.ToString() && nickname == Match.players[key].DisplayName)
        {
          isRejoin = true;
          existingId = key;
          break;
        }
      }
    }
    if ((int) GlobalState.Mode == (int) byte.MaxValue || Match.players.Count == 0)
      Match.BroadcastRoundLevel();
    TeamSide team = TeamSide.XYZ_Solo;
    // Late joiners become spectators once the match has started in LavaSurvival, Race,
    // HideAndACeek or MeteorSurvival, or whenever AllowDrops is on.
    if ((GlobalState.DefaultInput.Mode == GameMode.LavaSurvival || GlobalState.DefaultInput.Mode == GameMode.Race || GlobalState.DefaultInput.AllowDrops || GlobalState.DefaultInput.Mode == GameMode.HideAndACeek || GlobalState.DefaultInput.Mode == GameMode.MeteorSurvival) && Match.phase == GamePhase.XYZ_MatchStarted)
      team = TeamSide.XYZ_Spectator;
    else if (GlobalState.DefaultInput.IsModeEnabled())
    {
      int num1 = 0;
      int num2 = 0;
      NetworkPlayer firstPlayer = null;
      foreach (NetworkPlayer player in Match.players.Values)
      {
        if (player.IsAlive)
        {
          if (firstPlayer == null && player.CurrentClass != TeamSide.XYZ_Spectator)
            firstPlayer = player;
          if (player.CurrentClass == TeamSide.XYZ_Red)
            ++num1;
          else if (player.CurrentClass == TeamSide.XYZ_Blue)
            ++num2;
        }
      }
      // In team play the joiner goes to the smaller side: 2 red and 1 blue gives blue. On a tie
      // the joiner takes red, unless there is no non-spectator or the first one is already red, in
      // which case blue.
      team = num1 == num2 ? (firstPlayer != null && firstPlayer.CurrentClass != TeamSide.XYZ_Red ? TeamSide.XYZ_Red : TeamSide.XYZ_Blue) : (num1 > num2 ? TeamSide.XYZ_Blue : TeamSide.XYZ_Red);
    }
    NetConnection playerConnection;
    if (isRejoin)
    {
      zo(Match.players[existingId].Connection.RemoteEndPoint.Address.ToString() + StringTable.ckg(-916696634));
      zo(StringTable.ckg(-916696609) + nextPlayerId.ToString());
      foreach (NetworkPlayer player in Match.players.Values)
        zo(player.PlayerId.ToString() + StringTable.ckg(-916699061) + player.newX1.ToString() + StringTable.ckg(-916697381) + player.newY1.ToString() + StringTable.ckg(-916697381) + player.newZ1.ToString());
      Match.players[existingId].IsReady = false;
      Match.players[existingId].IsAlive = true;
      Match.players[existingId].newZ1 = (ushort) 0;
      Match.players[existingId].newY1 = (ushort) 0;
      Match.players[existingId].newX1 = (ushort) 0;
      Match.players[existingId].Connection = hm.SenderConnection;
      Match.players[existingId].IsInvisible = false;
      Match.players[existingId].IsBoosting = false;
      Match.players[existingId].IsShielded = gmod;
      Match.players[existingId].CurrentClass = team;
      Match.players[existingId].RequestedClass = team;
      Match.players[existingId].CurrentEquipment = team == TeamSide.XYZ_Spectator ? Equipment.XYZ_Spectator : Equipment.XYZ_Solo;
      Match.players[existingId].NeedsSpawn = false;
      Match.players[existingId].IsMarked = false;
      index1 = existingId;
      playerConnection = hm.SenderConnection;
      SendPlayerIdAssigned(index1, hm);
    }
    else
    {
      NetworkPlayer newPlayer = null;
      // New ids are issued until nextPlayerId reaches the connection limit; after that, the first
      // existing slot with IsAlive false is overwritten, and only when more than one player is
      // registered.
      if ((int) nextPlayerId < config.MaximumConnections)
      {
        NetworkPlayer player = new NetworkPlayer(nextPlayerId, this);
        player.CurrentClass = team;
        player.RequestedClass = team;
        player.CurrentEquipment = team == TeamSide.XYZ_Spectator ? Equipment.XYZ_Spectator : Equipment.XYZ_Solo;
        player.newX1 = (ushort) 0;
        player.newY1 = (ushort) 0;
        player.newZ1 = (ushort) 0;
        player.Connection = hm.SenderConnection;
        player.DisplayName = nickname;
        player.IsAlive = true;
        player.IsBoosting = false;
        player.IsShielded = gmod;
        player.IsMarked = false;
        player.TeamIndex = GlobalState.DefaultInput.RoundCount;
        newPlayer = player;
        index1 = nextPlayerId;
        Match.players.Add(index1, newPlayer);
      }
      else if (Match.players.Count > 1)
      {
        foreach (byte key in Match.players.Keys)
        {
          if (!Match.players[key].IsAlive)
          {
            index1 = key;
            NetworkPlayer player = new NetworkPlayer(index1, this);
            player.CurrentClass = team;
            player.RequestedClass = team;
            player.CurrentEquipment = team == TeamSide.XYZ_Spectator ? Equipment.XYZ_Spectator : Equipment.XYZ_Solo;
            player.newX1 = (ushort) 0;
            player.newY1 = (ushort) 0;
            player.newZ1 = (ushort) 0;
            player.Connection = hm.SenderConnection;
            player.DisplayName = nickname;
            player.IsAlive = true;
            player.IsBoosting = false;
            player.IsReady = false;
            player.IsShielded = gmod;
            player.IsMarked = false;
            newPlayer = player;
            Match.players[key] = newPlayer;
            break;
          }
        }
      }
      if (newPlayer == null)
      {
        hm.SenderConnection.Disconnect("");
        return byte.MaxValue;
      }
      zo(newPlayer.Connection.RemoteUniqueIdentifier.ToString() + StringTable.ckg(-916696581) + (object) newPlayer.Connection.RemoteEndPoint.Address + StringTable.ckg(-916697786));
      zo(StringTable.ckg(-916696609) + nextPlayerId.ToString());
      foreach (NetworkPlayer player in Match.players.Values)
        zo(player.PlayerId.ToString() + StringTable.ckg(-916699061) + player.newX1.ToString() + StringTable.ckg(-916697381) + player.newY1.ToString() + StringTable.ckg(-916697381) + player.newZ1.ToString());
      playerConnection = newPlayer.Connection;
      SendPlayerIdAssigned(index1, hm);
    }
    // The per-player download records are emptied or created before the custom content
    // announcements fill them.
    if (zf.ContainsKey(index1))
      zf[index1].Clear();
    else
      zf.Add(index1, new List<byte>());
    if (zh.ContainsKey(index1))
      zh[index1].Clear();
    else
      zh.Add(index1, new List<byte>());
    // Held for the loop because CheckFilesReady reads ze on a worker thread. Each non-empty gun
    // list is broadcast and the owner's id is recorded for the joiner in zf.
    lock (ze)
    {
      foreach (byte key in ze.Keys)
      {
        if (ze[key].Count > 0)
        {
          NetOutgoingMessage nom = Server.CreateMessage();
          nom.Write((byte) 62);
          nom.Write(key);
          foreach (uint num1 in ze[key])
            nom.Write(num1);
          SendToConnections((MessageType) 62, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
          zf[index1].Add(key);
        }
      }
    }
    foreach (byte key in zg.Keys)
    {
      if (zg[key].Count > 0)
      {
        NetOutgoingMessage nom = Server.CreateMessage();
        nom.Write((byte) 65);
        nom.Write(key);
        foreach (uint num in zg[key])
          nom.Write(num);
        SendToConnections((MessageType) 65, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
        zh[index1].Add(key);
      }
    }
    SendExtraSettings(playerConnection);
    // The joiner receives every other player's entry directly, while the joiner's own entry goes
    // to all connections so that existing clients learn of it.
    foreach (byte key in Match.players.Keys)
    {
      if ((int) key != (int) index1)
      {
        NetOutgoingMessage nom = Server.CreateMessage();
        nom.Write((byte) 13);
        nom.Write(key);
        nom.Write(Match.players[key].DisplayName);
        nom.Write((byte) Match.players[key].CurrentClass);
        nom.Write((byte) Match.players[key].CurrentEquipment);
        nom.Write(!Match.players[key].IsAlive);
        nom.Write(Match.players[key].IsInvisible);
        nom.Write(Match.players[key].IsStunned);
        nom.Write(Match.players[key].IsShielded);
        SendToConnection((MessageType) 13, nom, playerConnection, NetDeliveryMethod.ReliableOrdered, 7);
      }
      else
      {
        NetOutgoingMessage nom = Server.CreateMessage();
        nom.Write((byte) 13);
        nom.Write(key);
        nom.Write(Match.players[key].DisplayName);
        nom.Write((byte) Match.players[key].CurrentClass);
        nom.Write((byte) Match.players[key].CurrentEquipment);
        nom.Write(!Match.players[key].IsAlive);
        nom.Write(Match.players[key].IsInvisible);
        nom.Write(Match.players[key].IsStunned);
        nom.Write(Match.players[key].IsShielded);
        SendToConnections((MessageType) 13, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
      }
    }
    foreach (byte key in Match.players.Keys)
    {
      NetOutgoingMessage nom = Server.CreateMessage();
      nom.Write((byte) 29);
      nom.Write(key);
      nom.Write(Match.players[key].IsDead);
      SendToConnection((MessageType) 29, nom, playerConnection, NetDeliveryMethod.ReliableOrdered, 7);
    }
    foreach (byte key in Match.players.Keys)
    {
      if (Match.players[key].IsReady)
      {
        NetOutgoingMessage nom = Server.CreateMessage();
        nom.Write((byte) 22);
        nom.Write(Match.players[key].PlayerId);
        nom.Write(Match.players[key].AmmoIsExact);
        if (Match.players[key].AmmoIsExact)
          nom.Write(Match.players[key].ExactAmmo);
        else
          nom.Write(Match.players[key].AmmoCount);
        SendToConnection((MessageType) 22, nom, playerConnection, NetDeliveryMethod.ReliableOrdered, 7);
      }
    }
    // The field order here must match the settings writer in Update, including the three optional
    // fields chosen by AutoBalance, ShowScoreboard and IsLocked.
    if (GlobalState.DefaultInput != null)
    {
      NetOutgoingMessage nom1 = Server.CreateMessage();
      nom1.Write((byte) 6);
      nom1.Write((byte) GlobalState.DefaultInput.Mode);
      nom1.Write(GlobalState.DefaultInput.MaxPlayers);
      nom1.Write(GlobalState.DefaultInput.HasRoundTimer);
      nom1.Write(GlobalState.DefaultInput.RespawnLimits[(int) (byte) GlobalState.DefaultInput.Mode]);
      nom1.Write(GlobalState.DefaultInput.KillLimits[(int) (byte) GlobalState.DefaultInput.Mode]);
      nom1.Write(GlobalState.DefaultInput.StartingKitIndex);
      nom1.Write(GlobalState.DefaultInput.ShowAmmo[(int) (byte) GlobalState.DefaultInput.Mode]);
      nom1.Write(GlobalState.DefaultInput.RespawnEnabled);
      nom1.Write(GlobalState.DefaultInput.EnabledByMode[(int) (byte) GlobalState.DefaultInput.Mode]);
      nom1.Write(GlobalState.DefaultInput.IsScoreBased[(int) (byte) GlobalState.DefaultInput.Mode]);
      nom1.Write(GlobalState.DefaultInput.TimeLimits[(int) (byte) GlobalState.DefaultInput.Mode]);
      nom1.Write(GlobalState.DefaultInput.IsTeamBased);
      nom1.Write(GlobalState.DefaultInput.IsEnabled);
      nom1.Write(GlobalState.DefaultInput.AllowDrops);
      nom1.Write(GlobalState.DefaultInput.AllowWeaponSwap);
      nom1.Write(GlobalState.DefaultInput.AllowVehicles);
      nom1.Write(GlobalState.DefaultInput.AllowCrouch);
      nom1.Write(GlobalState.DefaultInput.AllowAim);
      nom1.Write(GlobalState.DefaultInput.AllowBuilding);
      nom1.Write(GlobalState.DefaultInput.ShowHud);
      nom1.Write(GlobalState.DefaultInput.AllowSprint);
      nom1.Write(GlobalState.DefaultInput.Difficulty);
      nom1.Write(GlobalState.DefaultInput.DamageMultiplier);
      nom1.Write(GlobalState.DefaultInput.SpawnProtection);
      nom1.Write(GlobalState.DefaultInput.IsOver);
      nom1.Write(GlobalState.DefaultInput.RoundCount);
      nom1.Write(GlobalState.DefaultInput.GravityScale);
      nom1.Write(GlobalState.DefaultInput.ShowMinimap);
      nom1.Write(GlobalState.DefaultInput.AutoBalance);
      if (GlobalState.DefaultInput.AutoBalance)
        nom1.Write(GlobalState.DefaultInput.TimeLimitTicks);
      else
        nom1.Write((byte) GlobalState.DefaultInput.PrimaryWeapon);
      nom1.Write(GlobalState.DefaultInput.ShowScoreboard);
      if (GlobalState.DefaultInput.ShowScoreboard)
        nom1.Write(GlobalState.DefaultInput.ScoreLimit);
      else
        nom1.Write((byte) GlobalState.DefaultInput.SecondaryWeapon);
      nom1.Write(GlobalState.DefaultInput.IsLocked);
      if (GlobalState.DefaultInput.IsLocked)
        nom1.Write(GlobalState.DefaultInput.RespawnDelay);
      else
        nom1.Write((byte) GlobalState.DefaultInput.MeleeWeapon);
      SendToConnection((MessageType) 6, nom1, playerConnection, NetDeliveryMethod.ReliableOrdered, 1);
      NetOutgoingMessage nom2 = Server.CreateMessage();
      nom2.Write((byte) 70);
      // Each loadout writes Cost or PrimaryWeapon depending on IsDefault, and Rank or Emblem
      // depending on IsEquipped, so the receiver must read those flags first.
      foreach (PlayerLoadout current in GlobalState.DefaultInput.Spawns)
      {
        nom2.Write(current.Name);
        nom2.Write(current.IsDefault);
        if (current.IsDefault)
          nom2.Write(current.Cost);
        else
          nom2.Write((byte) current.PrimaryWeapon);
        nom2.Write((byte) current.Category);
        nom2.Write((byte) current.MeleeWeapon);
        nom2.Write((byte) current.Slots[0]);
        nom2.Write((byte) current.Slots[1]);
        nom2.Write((byte) current.Item);
        nom2.Write((byte) current.Skin);
        nom2.Write(current.IsEquipped);
        if (current.IsEquipped)
          nom2.Write(current.Rank);
        else
          nom2.Write((byte) current.Emblem);
        nom2.Write((byte) current.Perks[0]);
        nom2.Write((byte) current.Perks[1]);
        nom2.Write((byte) current.Perks[2]);
      }
      SendToConnection((MessageType) 70, nom2, playerConnection, NetDeliveryMethod.ReliableOrdered, 3);
    }
    Match.SendAllPlayerPings();
    // A map is sent only when one has been chosen: a non-zero MapId, a custom map or a generated
    // mode.
    if (MapId > 0U || IsCustomMap || ModeKind != EndReason.XYZ_Unknown)
    {
      NetOutgoingMessage nom = Server.CreateMessage();
      if (IsCustomMap)
      {
        nom.Write((byte) 57);
        nom.Write(xb);
        nom.Write(xc);
        nom.Write(ShowScores);
        nom.Write(AllowSpectators);
        nom.Write(Locked);
        SendToConnection((MessageType) 57, nom, playerConnection, NetDeliveryMethod.ReliableOrdered, 7);
      }
      else if (ModeKind != EndReason.XYZ_Unknown)
      {
        nom.Write((byte) 68);
        nom.Write((byte) ModeKind);
        nom.Write(xb);
        nom.Write(xc);
        nom.Write(ShowScores);
        nom.Write(ModeIndex);
        SendToConnection((MessageType) 57, nom, playerConnection, NetDeliveryMethod.ReliableOrdered, 7);
      }
      else
      {
        nom.Write((byte) 11);
        nom.Write(MapId);
        nom.Write(MapName);
        SendToConnection((MessageType) 11, nom, playerConnection, NetDeliveryMethod.ReliableOrdered, 1);
      }
    }
    // A joiner arriving after the lobby gets the map-load message with IsBoosting cleared, so it
    // counts as not yet loaded, plus the current projectile states. A lobby joiner gets the round
    // info instead.
    if (Match.phase != GamePhase.XYZ_InLobby)
    {
      Match.players[index1].IsBoosting = false;
      NetOutgoingMessage nom = Server.CreateMessage();
      nom.Write((byte) 34);
      nom.Write(IsCustomMap);
      nom.Write((byte) ModeKind);
      if (IsCustomMap)
      {
        nom.Write(xb);
        nom.Write(xc);
        nom.Write(ShowScores);
      }
      else if (ModeKind != EndReason.XYZ_Unknown)
      {
        nom.Write(xb);
        nom.Write(xc);
        nom.Write(ShowScores);
        nom.Write(ModeIndex);
      }
      else
        nom.Write(MapId);
      SendToConnection((MessageType) 34, nom, playerConnection, NetDeliveryMethod.ReliableOrdered, 1);
      SendDeferredBlocks(playerConnection);
    }
    else
      SendRoundInfo(hm.SenderConnection);
    // The admin list is broadcast when the joiner's name is an admin name.
    if (IsAdmin(nickname.ToUpperInvariant()))
      SendPlayerList();
    if (!Listing.IsPasswordProtected)
      RefreshRankings();
    return index1;
  }

  /// <summary>
  /// Sends every queued block edit of every chunk buffer to one connection, starting at item 0
  /// rather than at Position. Edits are packed into messages near the MTU, each item taking four
  /// bytes.
  /// </summary>
  private void SendAllChunkBuffers(NetConnection hm)
  {
    NetOutgoingMessage nom = null;
    foreach (uint key in wo.Keys)
    {
      ChunkBuffer buffer = wo[key];
      int index = 0;
      while (index < buffer.Items.Count)
      {
        if (nom == null)
        {
          nom = Server.CreateMessage();
          nom.Write((byte) 0);
          nom.Write((byte) 1);
        }
        // Each block is limited to 255 items, to the items left, and to what fits. With an MTU of
        // 1400 and a fresh 2-byte message, (1400 - 7 - 2) / 4 = 347, so the 255 cap applies.
        byte num = (byte) Math.Min(Math.Min((int) byte.MaxValue, buffer.Items.Count - index), (hm.Peer.Configuration.MaximumTransmissionUnit - 7 - nom.LengthBytes) / 4);
        nom.Write(buffer.Major);
        nom.Write(buffer.Minor);
        nom.Write(num);
        for (int index1 = 0; index1 < (int) num; ++index1)
        {
          nom.Write(buffer.Items[index1 + index].FirstByte);
          nom.Write(buffer.Items[index1 + index].SecondByte);
          nom.Write(buffer.Items[index1 + index].FourthByte);
          nom.Write(buffer.Items[index1 + index].FifthByte);
        }
        index += (int) num;
        // A message is sent once it is within 10 bytes of the MTU, and the next block starts a new
        // one.
        if (nom.LengthBytes > hm.Peer.Configuration.MaximumTransmissionUnit - 10)
        {
          SendToConnection((MessageType) 0, nom, hm, NetDeliveryMethod.ReliableOrdered, 1);
          nom = null;
        }
      }
    }
    if (nom == null)
      return;
    SendToConnection((MessageType) 0, nom, hm, NetDeliveryMethod.ReliableOrdered, 1);
  }

  private void TouchPlayer(byte playerId)
  {
    Match.players[playerId].LastUpdateTime = NetTime.Now;
  }

  /// <summary>
  /// Runs each tick with at least one connection and flushes everything queued since the last pass.
  /// Lobby-level state (status, deaths, map, departures, settings, ready states, chat, teams)
  /// always goes out. Gameplay streams go out only after the lobby, or when ForceBroadcast is set.
  /// </summary>
  internal void Update()
  {
    // With no connections, the method returns before any queue is cleared, so queued items wait
    // until someone connects.
    if (Server.ConnectionsCount == 0)
      return;
    if (statusChanged)
    {
      NetOutgoingMessage nom = Server.CreateMessage();
      nom.Write((byte) 18);
      SendToConnections((MessageType) 18, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 15);
      statusChanged = false;
      if (!IsLocalOnly)
        SendMasterRegistration(false);
    }
    if (deathStatesDirty)
    {
      foreach (byte key in Match.players.Keys)
      {
        NetOutgoingMessage nom = Server.CreateMessage();
        nom.Write((byte) 29);
        nom.Write(key);
        nom.Write(Match.players[key].IsDead);
        SendToConnections((MessageType) 29, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 8);
      }
      deathStatesDirty = false;
    }
    if (MapPending)
    {
      NetOutgoingMessage nom = Server.CreateMessage();
      if (IsCustomMap)
      {
        nom.Write((byte) 57);
        nom.Write(xb);
        nom.Write(xc);
        nom.Write(ShowScores);
        nom.Write(AllowSpectators);
        nom.Write(Locked);
        SendToConnections((MessageType) 57, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
      }
      else if (ModeKind != EndReason.XYZ_Unknown)
      {
        nom = Server.CreateMessage();
        nom.Write((byte) 68);
        nom.Write((byte) ModeKind);
        nom.Write(xb);
        nom.Write(xc);
        nom.Write(ShowScores);
        nom.Write(ModeIndex);
        SendToConnections((MessageType) 68, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
      }
      else
      {
        nom.Write((byte) 11);
        nom.Write(MapId);
        nom.Write(MapName);
        SendToConnections((MessageType) 11, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
      }
      MapPending = false;
    }
    if (playersLeft)
    {
      // Each player with IsAlive false gets a removal broadcast. Invisible players also get a
      // reason string, chosen by whether this is Onslaught with an unshielded player. Their
      // connection is then removed from Server.Connections.
      foreach (byte key in Match.players.Keys)
      {
        if (!Match.players[key].IsAlive)
        {
          NetOutgoingMessage nom = Server.CreateMessage();
          nom.Write((byte) 7);
          nom.Write(key);
          SendToConnections((MessageType) 7, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 4);
          if (Match.players[key].IsInvisible)
          {
            NetOutgoingMessage nomessage = Server.CreateMessage();
            nomessage.Write((byte) 30);
            nomessage.Write(key);
            nomessage.Write(GlobalState.DefaultInput.Mode == GameMode.Onslaught && !Match.players[key].IsShielded ? StringTable.ckg(-916696281) : StringTable.ckg(-916696308));
            SendToConnections((MessageType) 30, nomessage, Server.Connections, NetDeliveryMethod.ReliableOrdered, 4);
          }
          Server.Connections.Remove(Match.players[key].Connection);
        }
      }
      playersLeft = false;
    }
    for (int index = 0; index < xi.Count; ++index)
    {
      NetOutgoingMessage nom = Server.CreateMessage();
      nom.Write((byte) 6);
      nom.Write((byte) xi[index].Mode);
      nom.Write(xi[index].MaxPlayers);
      nom.Write(xi[index].HasRoundTimer);
      nom.Write(xi[index].RespawnLimits[(int) (byte) xi[index].Mode]);
      nom.Write(xi[index].KillLimits[(int) (byte) xi[index].Mode]);
      nom.Write(xi[index].StartingKitIndex);
      nom.Write(xi[index].ShowAmmo[(int) (byte) xi[index].Mode]);
      nom.Write(xi[index].RespawnEnabled);
      nom.Write(xi[index].EnabledByMode[(int) (byte) xi[index].Mode]);
      nom.Write(xi[index].IsScoreBased[(int) (byte) xi[index].Mode]);
      nom.Write(xi[index].TimeLimits[(int) (byte) xi[index].Mode]);
      nom.Write(xi[index].IsTeamBased);
      nom.Write(xi[index].IsEnabled);
      nom.Write(xi[index].AllowDrops);
      nom.Write(xi[index].AllowWeaponSwap);
      nom.Write(xi[index].AllowVehicles);
      nom.Write(xi[index].AllowCrouch);
      nom.Write(xi[index].AllowAim);
      nom.Write(xi[index].AllowBuilding);
      nom.Write(xi[index].ShowHud);
      nom.Write(xi[index].AllowSprint);
      nom.Write(xi[index].Difficulty);
      nom.Write(xi[index].DamageMultiplier);
      nom.Write(xi[index].SpawnProtection);
      nom.Write(xi[index].IsOver);
      nom.Write(xi[index].RoundCount);
      nom.Write(xi[index].GravityScale);
      nom.Write(xi[index].ShowMinimap);
      nom.Write(xi[index].AutoBalance);
      if (xi[index].AutoBalance)
        nom.Write(xi[index].TimeLimitTicks);
      else
        nom.Write((byte) xi[index].PrimaryWeapon);
      nom.Write(xi[index].ShowScoreboard);
      if (xi[index].ShowScoreboard)
        nom.Write(xi[index].ScoreLimit);
      else
        nom.Write((byte) xi[index].SecondaryWeapon);
      nom.Write(xi[index].IsLocked);
      if (xi[index].IsLocked)
        nom.Write(xi[index].RespawnDelay);
      else
        nom.Write((byte) xi[index].MeleeWeapon);
      // Settings snapshots are sent UnreliableSequenced on channel 29, so only the newest of a
      // burst is certain to be applied; loadouts go reliably.
      SendToConnections((MessageType) 6, nom, Server.Connections, NetDeliveryMethod.UnreliableSequenced, 29);
      NetOutgoingMessage nom1 = Server.CreateMessage();
      nom1.Write((byte) 70);
      foreach (PlayerLoadout current in xi[index].Spawns)
      {
        nom1.Write(current.Name);
        nom1.Write(current.IsDefault);
        if (current.IsDefault)
          nom1.Write(current.Cost);
        else
          nom1.Write((byte) current.PrimaryWeapon);
        nom1.Write((byte) current.Category);
        nom1.Write((byte) current.MeleeWeapon);
        nom1.Write((byte) current.Slots[0]);
        nom1.Write((byte) current.Slots[1]);
        nom1.Write((byte) current.Item);
        nom1.Write((byte) current.Skin);
        nom1.Write(current.IsEquipped);
        if (current.IsEquipped)
          nom1.Write(current.Rank);
        else
          nom1.Write((byte) current.Emblem);
        nom1.Write((byte) current.Perks[0]);
        nom1.Write((byte) current.Perks[1]);
        nom1.Write((byte) current.Perks[2]);
      }
      SendToConnections((MessageType) 70, nom1, Server.Connections, NetDeliveryMethod.ReliableOrdered, 3);
    }
    xi.Clear();
    foreach (byte playerId in wr)
    {
      NetOutgoingMessage nom = Server.CreateMessage();
      nom.Write((byte) 14);
      nom.Write(playerId);
      nom.Write(Match.players[playerId].IsStunned);
      SendToConnections((MessageType) 14, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 5);
    }
    wr.Clear();
    for (int index = 0; index < wu.Count; ++index)
    {
      SendChatMessage(ws[index], wu[index], wt[index], null);
    }
    wu.Clear();
    ws.Clear();
    wt.Clear();
    if (TeamsDirty)
    {
      foreach (byte key in Match.players.Keys)
      {
        NetOutgoingMessage nom = Server.CreateMessage();
        nom.Write((byte) 16);
        nom.Write(key);
        nom.Write((byte) Match.players[key].CurrentClass);
        nom.Write((byte) Match.players[key].CurrentEquipment);
        SendToConnections((MessageType) 16, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
      }
    }
    // The dirty flag is cleared whether or not a broadcast happened.
    TeamsDirty = false;
    if (Match.phase != GamePhase.XYZ_InLobby || ForceBroadcast)
    {
      // The smallest MTU across all connections sets the packet size for the batched messages
      // below, so every receiver can take them.
      int minMtu = int.MaxValue;
      foreach (NetConnection connection in Server.Connections)
      {
        if (connection.Peer.Configuration.MaximumTransmissionUnit < minMtu)
          minMtu = connection.Peer.Configuration.MaximumTransmissionUnit;
      }
      for (int index = 0; index < wp.Count; ++index)
      {
        // An update is sent only when its cell differs from the previous entry's, so of
        // consecutive entries for the same CellX and CellZ only the first goes out.
        if (index <= 0 || (int) wp[index].CellX != (int) wp[index - 1].CellX || (int) wp[index].CellZ != (int) wp[index - 1].CellZ)
        {
          NetOutgoingMessage nom = Server.CreateMessage();
          nom.Write((byte) 10);
          nom.Write(wp[index].CellX);
          nom.Write(wp[index].CellZ);
          nom.Write(wp[index].Layer);
          nom.Write(wp[index].Count);
          nom.Write(wp[index].HasExtra);
          if (wp[index].HasExtra)
            nom.Write(wp[index].Extra);
          else
            nom.Write(wp[index].Value);
          SendToConnections((MessageType) 10, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 2);
        }
      }
      wp.Clear();
      NetOutgoingMessage stateMessage = null;
      foreach (NetworkPlayer player in Match.players.Values)
      {
        if (player.IsAlive)
        {
          // Players with pending loadout, stance or respawn data are appended to a shared message
          // and their flags are cleared. The message is flushed when its LengthBits exceeds minMtu
          // - 16, and the next player starts a new one.
          if (player.HasLoadout || player.HasStance || player.HasRespawnInfo)
          {
            if (stateMessage == null)
            {
              stateMessage = Server.CreateMessage();
              stateMessage.Write((byte) 39);
            }
            player.WriteState(stateMessage, false);
            if (player.HasLoadout)
              player.HasLoadout = false;
            if (player.HasStance)
              player.HasStance = false;
            if (player.HasRespawnInfo)
              player.HasRespawnInfo = false;
            if (stateMessage.LengthBits > minMtu - 16)
            {
              SendToConnections((MessageType) 39, stateMessage, Server.Connections, NetDeliveryMethod.ReliableOrdered, 20);
              stateMessage = null;
            }
          }
        }
        if (player.PendingAmmoSync)
          player.SendAmmo(NetDeliveryMethod.ReliableSequenced, null);
        if (player.IsJumping)
        {
          player.SendFlags(NetDeliveryMethod.ReliableSequenced, null);
          player.IsJumping = false;
        }
      }
      if (stateMessage != null)
        SendToConnections((MessageType) 39, stateMessage, Server.Connections, NetDeliveryMethod.ReliableOrdered, 20);
      Match.leaderboard.SendUpdates();
      foreach (PendingInteraction interaction in wv)
      {
        // An interaction is applied only if its entity exists and that entity's controller is
        // still a registered player.
        if (Match.leaderboard.ContainsKey(interaction.PlayerId) && Match.players.ContainsKey(Match.leaderboard[interaction.PlayerId].Controller))
          Match.leaderboard[interaction.PlayerId].TryAcquire(interaction.Code, interaction.Flag);
      }
      wv.Clear();
      foreach (StatusUpdate update in wm)
      {
        NetOutgoingMessage nom = Server.CreateMessage();
        nom.Write((byte) 3);
        nom.Write(update.PlayerId);
        nom.Write(update.Action);
        // Action 1 carries a slot and either a value or a team, chosen by HasValue; other actions
        // send just the id and the action.
        if (update.Action == (byte) 1)
        {
          nom.Write(update.Slot);
          nom.Write(update.HasValue);
          if (update.HasValue)
            nom.Write(update.Value);
          else
            nom.Write(update.Team);
        }
        SendToConnections((MessageType) 3, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 2);
      }
      wm.Clear();
      NetOutgoingMessage nom1 = null;
      foreach (uint key in wo.Keys)
      {
        ChunkBuffer buffer = wo[key];
        // Unlike SendAllChunkBuffers, streaming resumes from buffer.Position and advances it, so
        // each edit is broadcast once. A joiner receives the full history separately.
        while (buffer.Position < buffer.Items.Count)
        {
          if (nom1 == null)
          {
            nom1 = Server.CreateMessage();
            nom1.Write((byte) 0);
            nom1.Write((byte) 0);
          }
          byte num2 = (byte) Math.Min(Math.Min((int) byte.MaxValue, buffer.Items.Count - buffer.Position), (minMtu - 7 - nom1.LengthBytes) / 4);
          nom1.Write(buffer.Major);
          nom1.Write(buffer.Minor);
          nom1.Write(num2);
          for (int index = 0; index < (int) num2; ++index)
          {
            nom1.Write(buffer.Items[index + buffer.Position].FirstByte);
            nom1.Write(buffer.Items[index + buffer.Position].SecondByte);
            nom1.Write(buffer.Items[index + buffer.Position].FourthByte);
            nom1.Write(buffer.Items[index + buffer.Position].FifthByte);
          }
          buffer.Position += (int) num2;
          if (nom1.LengthBytes > minMtu - 10)
          {
            SendToConnections((MessageType) 0, nom1, Server.Connections, NetDeliveryMethod.ReliableOrdered, 1);
            nom1 = null;
          }
        }
      }
      if (nom1 != null)
        SendToConnections((MessageType) 0, nom1, Server.Connections, NetDeliveryMethod.ReliableOrdered, 1);
      NetOutgoingMessage nom2 = null;
      for (int index = 0; index < wl.Count; ++index)
      {
        if (nom2 == null)
        {
          nom2 = Server.CreateMessage();
          nom2.Write((byte) 5);
        }
        // Special entries are written as removals; the others carry the full physics state through
        // WriteBlockEntry.
        if (wl[index].IsSpecial)
          WriteRemovedEntry(wl[index].Id, nom2);
        else
          WriteBlockEntry(wl[index], nom2);
        if (nom2.LengthBits > minMtu - 64)
        {
          SendToConnections((MessageType) 5, nom2, Server.Connections, NetDeliveryMethod.ReliableOrdered, 0);
          nom2 = null;
        }
      }
      if (nom2 != null)
        SendToConnections((MessageType) 5, nom2, Server.Connections, NetDeliveryMethod.ReliableOrdered, 0);
      wl.Clear();
      for (int index = 0; index < wk.Count; ++index)
      {
        NetOutgoingMessage nom3 = Server.CreateMessage();
        nom3.Write((byte) 17);
        nom3.Write(wk[index].ActorId);
        nom3.Write(wk[index].IsPlayer);
        nom3.Write(wk[index].Type);
        nom3.Write(wk[index].HasSpecial);
        if (wk[index].HasSpecial)
          nom3.Write(wk[index].Special);
        else
          nom3.Write(wk[index].Weapon);
        nom3.Write(wk[index].Target);
        nom3.Write(wk[index].Damage);
        nom3.Write(wk[index].Critical);
        // Damage events are sent Unreliable on channel 0, one message per record.
        SendToConnections((MessageType) 17, nom3, Server.Connections, NetDeliveryMethod.Unreliable, 0);
      }
      wk.Clear();
      for (int index = 0; index < xm.Count; ++index)
      {
        NetOutgoingMessage nom4 = Server.CreateMessage();
        nom4.Write((byte) 20);
        nom4.Write(xm[index]);
        nom4.Write(xo[index]);
        SendToConnections((MessageType) 20, nom4, Server.Connections, NetDeliveryMethod.ReliableOrdered, 16);
      }
      xm.Clear();
      xo.Clear();
      if (xn.Count > 0)
      {
        for (int index = 0; index < xn.Count; ++index)
        {
          NetOutgoingMessage nom5 = Server.CreateMessage();
          nom5.Write((byte) 21);
          nom5.Write(xn[index]);
          nom5.Write(xp[index]);
          SendToConnections((MessageType) 21, nom5, Server.Connections, NetDeliveryMethod.ReliableOrdered, 16);
        }
        xn.Clear();
        xp.Clear();
      }
      if (siegeStateDirty)
      {
        Match.SendSiegeState();
        siegeStateDirty = false;
      }
      foreach (Tuple<byte, byte> tuple in wq)
      {
        NetOutgoingMessage nom = Server.CreateMessage();
        nom.Write((byte) 46);
        nom.Write(tuple.Item1);
        nom.Write(tuple.Item2);
        SendToConnections((MessageType) 46, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 12);
      }
      wq.Clear();
      if (IsTimerPending && (double) TimerDeadline <= ys.Elapsed.TotalSeconds)
      {
        Match.SendRoundState();
        IsTimerPending = false;
        TimerDeadline = (float) Match.freeBuildTimer.Elapsed.TotalSeconds + 1f;
      }
      // Meteor messages are sent only in MeteorSurvival, outside warmup, and once the match timer
      // reaches nextMeteorTime.
      if (GlobalState.DefaultInput.Mode != GameMode.MeteorSurvival || Match.isWarmup || Match.matchTimer.Elapsed.TotalSeconds < (double) nextMeteorTime)
        return;
      int aliveCount = 0;
      foreach (NetworkPlayer player in Match.players.Values)
      {
        if (player.IsAlive)
          ++aliveCount;
      }
      // With no connected players the method returns before the modulo below, which would
      // otherwise divide by zero.
      if (aliveCount == 0)
        return;
      // The start index moves by 16 mod the alive count each time. With 6 players the step is 4,
      // so the offsets run 0, 4, 2 and so on; with 3 players the step is 1, giving 0, 1, 2.
      int step = 16 % aliveCount;
      meteorOffset = (byte) (meteorOffset % aliveCount);
      bool flag = (double) nextWaveTime <= Match.matchTimer.Elapsed.TotalSeconds;
      NetOutgoingMessage nom6 = Server.CreateMessage();
      nom6.Write((byte) 67);
      nom6.Write((byte) aliveCount);
      nom6.Write(meteorOffset);
      nom6.Write(flag);
      SendToConnections((MessageType) 67, nom6, Server.Connections, NetDeliveryMethod.ReliableOrdered, 12);
      meteorOffset += (byte) step;
      nextMeteorTime = (float) Match.matchTimer.Elapsed.TotalSeconds + GetSurvivalInterval();
      // The wave flag sent above is true once nextWaveTime has passed; the next wave is then
      // scheduled 30 seconds later.
      if ((double) nextWaveTime > Match.matchTimer.Elapsed.TotalSeconds)
        return;
      this.nextWaveTime = (float) Match.matchTimer.Elapsed.TotalSeconds + 30f;
    }
  }

  /// <summary>
  /// The interval starts at 5 seconds and shrinks linearly to zero over RespawnLimits[11] minutes,
  /// with a floor of 1 second. With a limit of 10, it is 3 seconds at minute 4 and 1 second from
  /// minute 8 onward.
  /// </summary>
  internal float GetSurvivalInterval()
  {
    return (float) Math.Max(1.0, 5.0 * (1.0 - Match.matchTimer.Elapsed.TotalMinutes / (double) GlobalState.DefaultInput.RespawnLimits[11]));
  }

  /// <summary>
  /// Sends every state held in Match.playerChannels to one connection, packed into messages split
  /// at the MTU less 64, compared against LengthBits.
  /// </summary>
  internal void SendDeferredBlocks(NetConnection hm)
  {
    NetOutgoingMessage nom = null;
    foreach (byte key1 in Match.playerChannels.Keys)
    {
      foreach (PhysicsState state in Match.playerChannels[key1].Values)
      {
        if (nom == null)
        {
          nom = Server.CreateMessage();
          nom.Write((byte) 5);
        }
        WriteBlockEntry(state, nom);
        if (nom.LengthBits > hm.Peer.Configuration.MaximumTransmissionUnit - 64)
        {
          SendToConnection((MessageType) 5, nom, hm, NetDeliveryMethod.ReliableOrdered, 7);
          nom = null;
        }
      }
    }
    if (nom == null)
      return;
    SendToConnection((MessageType) 5, nom, hm, NetDeliveryMethod.ReliableOrdered, 0);
  }

  /// <summary>
  /// Writes nothing unless the match has started. Otherwise it writes the id, a false marker,
  /// position, velocity, LargeValue or SmallValue chosen by UseLarge, IsActive, the angles, a
  /// Lidgren time stamp and Tag.
  /// </summary>
  internal void WriteBlockEntry(PhysicsState projectile, NetOutgoingMessage nom)
  {
    if (Match.phase != GamePhase.XYZ_MatchStarted)
      return;
    nom.Write(projectile.Id);
    nom.Write(false);
    nom.Write(projectile.Position.X);
    nom.Write(projectile.Position.Y);
    nom.Write(projectile.Position.Z);
    nom.Write(projectile.Velocity.X);
    nom.Write(projectile.Velocity.Y);
    nom.Write(projectile.Velocity.Z);
    nom.Write(projectile.UseLarge);
    if (projectile.UseLarge)
      nom.Write(projectile.LargeValue);
    else
      nom.Write(projectile.SmallValue);
    nom.Write(projectile.IsActive);
    nom.Write(projectile.Yaw);
    nom.Write(projectile.Pitch);
    nom.WriteTime((double) projectile.Time, false);
    nom.Write(projectile.Tag);
  }

  /// <summary>
  /// A null connection sends the event to every client; otherwise it goes only to the given
  /// connection.
  /// </summary>
  private void SendTeamEvent(TeamSide team, byte playerId, bool value, bool value2, NetConnection hm)
  {
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 52);
    nom.Write((byte) team);
    nom.Write(playerId);
    nom.Write(value);
    nom.Write(value2);
    if (hm != null)
      SendToConnection((MessageType) 52, nom, hm, NetDeliveryMethod.ReliableOrdered, 12);
    else
      SendToConnections((MessageType) 52, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 12);
  }

  internal void SendToConnection(MessageType type, NetOutgoingMessage nom, NetConnection connection, NetDeliveryMethod method, int channel)
  {
    Server.SendMessage(nom, connection, method, channel);
  }

  /// <summary>
  /// Nothing is sent when the list is empty.
  /// </summary>
  internal void SendToConnections(MessageType type, NetOutgoingMessage nom, List<NetConnection> connections, NetDeliveryMethod method, int channel)
  {
    if (connections.Count == 0)
      return;
    Server.SendMessage(nom, connections, method, channel);
  }

  /// <summary>
  /// Names are stored in upper case. The admin list is rebroadcast once for each connected player
  /// whose name matches, so that client's state is refreshed.
  /// </summary>
  internal void AddAdmin(string name)
  {
    string upperInvariant = name.ToUpperInvariant();
    if (!AppState.ApprovedNames.Contains(upperInvariant))
      AppState.ApprovedNames.Add(upperInvariant);
    foreach (NetworkPlayer player in Match.players.Values)
    {
      if (player.DisplayName.ToUpperInvariant() == upperInvariant)
        SendPlayerList();
    }
  }

  internal void RemoveAdmin(string name)
  {
    string upperInvariant = name.ToUpperInvariant();
    AppState.ApprovedNames.Remove(upperInvariant);
    foreach (NetworkPlayer player in Match.players.Values)
    {
      if (player.DisplayName.ToUpperInvariant() == upperInvariant)
        SendPlayerList();
    }
  }

  /// <summary>
  /// Comparison ignores case. A name is an admin if it is approved, or if it is in ExcludedNames on
  /// a listing that is not password protected.
  /// </summary>
  internal bool IsAdmin(string name)
  {
    string upperInvariant = name.ToUpperInvariant();
    return AppState.ApprovedNames.Contains(upperInvariant) || !Listing.IsPasswordProtected && AppState.ExcludedNames.Contains(upperInvariant);
  }

  /// <summary>
  /// A flagged name is banned unless it also appears in ExcludedNames.
  /// </summary>
  internal bool IsBanned(string name)
  {
    string upperInvariant = name.ToUpperInvariant();
    if (AppState.FlaggedNames.Contains(upperInvariant))
      return !AppState.ExcludedNames.Contains(upperInvariant);
    return false;
  }

  /// <summary>
  /// Sends the PendingClients count and whether RoundIndex is below 2, either to one connection or,
  /// with a null connection, to all.
  /// </summary>
  internal void SendRoundInfo(NetConnection hm)
  {
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 55);
    nom.Write(PendingClients.Count);
    nom.Write(RoundIndex < 2);
    if (hm != null)
      SendToConnection((MessageType) 55, nom, hm, NetDeliveryMethod.ReliableOrdered, 31);
    else
      SendToConnections((MessageType) 55, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 31);
  }

  internal void SendPlayerList()
  {
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 56);
    foreach (NetworkPlayer player in Match.players.Values)
    {
      nom.Write(player.PlayerId);
      nom.Write(IsAdmin(player.DisplayName));
    }
    SendToConnections((MessageType) 56, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
  }

  /// <summary>
  /// Counts contenders (not eliminated, connected, not spectating, ready), ready players,
  /// spectators and connected players. For example, with 3 connected and ready, no spectators and
  /// two eliminated, there is 1 contender, 3 &gt; 1 connected, 3 &gt; 1 ready and 0 &lt; 2
  /// spectators, so the result is true.
  /// </summary>
  internal bool ShouldEndRound()
  {
    int num1 = 0;
    int num2 = 0;
    int num3 = 0;
    int num4 = 0;
    foreach (NetworkPlayer player in Match.players.Values)
    {
      if (!Match.eliminatedIds.Contains(player.PlayerId) && player.IsAlive && (player.CurrentClass != TeamSide.XYZ_Spectator && player.IsReady))
        ++num1;
      if (player.IsReady)
        ++num2;
      if (player.CurrentClass == TeamSide.XYZ_Spectator)
        ++num3;
      if (player.IsAlive)
        ++num4;
    }
    // No contenders left while someone is ready ends the round, provided spectators are fewer than
    // ready players or every connected player is spectating.
    if (num1 == 0 && num2 > 0 && (num3 < num2 || num3 == num4))
      return true;
    return num1 == 1 && num4 > 1 && (num2 > 1 && (num3 < num2 - 1 || num3 == num4 - 1));
  }

  /// <summary>
  /// Sends one chat line per player as server id byte.MaxValue. During WaitingForData it shows the
  /// flags UpdateFileTransfers waits on; in the survival and Spleef modes it shows elimination or
  /// survivor state; the other listed modes send nothing.
  /// </summary>
  internal void SendPlayerDump(NetConnection hm)
  {
    if (Match.phase == GamePhase.XYZ_WaitingForData)
    {
      foreach (NetworkPlayer player in Match.players.Values)
      {
        object[] objArray = new object[8]{ player.DisplayName, StringTable.ckg(-916697390), player.IsBoosting, StringTable.ckg(-916685660), player.IsMarked, StringTable.ckg(-916685660), player.IsAlive, StringTable.ckg(-916685270) };
        SendChatMessage(byte.MaxValue, string.Concat(objArray), false, hm);
      }
    }
    else
    {
      switch (GlobalState.DefaultInput.Mode)
      {
        case GameMode.Onslaught:
        case GameMode.FreeBuild:
        case GameMode.Race:
          break;
        case GameMode.LavaSurvival:
        case GameMode.HideAndACeek:
        case GameMode.MeteorSurvival:
          foreach (NetworkPlayer player in Match.players.Values)
          {
            object[] objArray = new object[10]{ player.DisplayName, StringTable.ckg(-916697390), Match.eliminatedIds.Contains(player.PlayerId), StringTable.ckg(-916685660), player.IsAlive, StringTable.ckg(-916685660), player.CurrentClass, StringTable.ckg(-916685660), player.IsReady, StringTable.ckg(-916685270) };
            SendChatMessage(byte.MaxValue, string.Concat(objArray), false, hm);
          }
          break;
        case GameMode.Spleef:
          foreach (NetworkPlayer player in Match.players.Values)
          {
            object[] objArray = new object[10]{ player.DisplayName, StringTable.ckg(-916697390), Match.alivePlayerIds.Contains(player.PlayerId), StringTable.ckg(-916685660), player.IsAlive, StringTable.ckg(-916685660), player.CurrentClass, StringTable.ckg(-916685660), player.IsReady, StringTable.ckg(-916685270) };
            SendChatMessage(byte.MaxValue, string.Concat(objArray), false, hm);
          }
          break;
      }
    }
  }

  /// <summary>
  /// Sent only when AutoBalance, ShowScoreboard or IsLocked is on. Only the fields whose flag is
  /// set are written, so the receiver must know the same flags to parse the message.
  /// </summary>
  internal void SendExtraSettings(NetConnection hm)
  {
    if (!GlobalState.DefaultInput.AutoBalance && !GlobalState.DefaultInput.ShowScoreboard && !GlobalState.DefaultInput.IsLocked)
      return;
    NetOutgoingMessage nom = Server.CreateMessage();
    nom.Write((byte) 65);
    nom.Write(byte.MaxValue);
    if (GlobalState.DefaultInput.AutoBalance)
      nom.Write(GlobalState.DefaultInput.TimeLimitTicks);
    if (GlobalState.DefaultInput.ShowScoreboard)
      nom.Write(GlobalState.DefaultInput.ScoreLimit);
    if (GlobalState.DefaultInput.IsLocked)
      nom.Write(GlobalState.DefaultInput.RespawnDelay);
    if (hm != null)
      SendToConnection((MessageType) 65, nom, hm, NetDeliveryMethod.ReliableOrdered, 7);
    else
      SendToConnections((MessageType) 65, nom, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
  }

  /// <summary>
  /// Queues a block edit for streaming under the packed key of its chunk. If Chunk.Size is 16, X =
  /// 37 and Z = 5 give chunk (2, 0), key 131072, and local byte (5 &lt;&lt; 4) + 5 = 85; the nibble
  /// packing holds only for local coordinates below 16.
  /// </summary>
  internal void RecordBlockChange(BlockState state, BlockPos pos)
  {
    short num1 = (short) ((int) pos.X / Chunk.Size.X);
    short num2 = (short) ((int) pos.Z / Chunk.Size.Z);
    uint key = (uint) (((int) num1 << 16) + (int) num2);
    if (!wo.ContainsKey(key))
      wo.Add(key, new ChunkBuffer(num1, num2));
    byte num3 = (byte) ((uint) pos.X % (uint) Chunk.Size.X);
    byte num4 = (byte) ((uint) pos.Z % (uint) Chunk.Size.Z);
    byte num5 = (byte) ((uint) ((int) num3 << 4) + (uint) num4);
    wo[key].Items.Add(new ByteQuintet(num5, (byte) pos.Y, (byte) 0, (byte) state.BlockType, state.Bits));
    // The block being replaced is read after the edit is queued. A locked block is stored once in
    // DelayedBlocks with a countdown 3 seconds past the current ye time.
    BlockState previous = ChunkQueries.GetBlockAtPosition(pos);
    if (previous.IsLocked() && !ChunkQueries.DelayedBlocks.ContainsKey(pos))
      ChunkQueries.DelayedBlocks.Add(pos, new ChunkQueries.TimedBlockChange(previous)
      {
        Countdown = (float) ye.Elapsed.TotalSeconds + 3f
      });
    // Only when a race power-up block with a running timer is replaced by another block type is
    // its timer set to 5 seconds from now.
    if (previous.BlockType != BlockType.XYZ_RacePowerUp || state.BlockType == BlockType.XYZ_RacePowerUp || (GlobalState.DefaultInput.Mode != GameMode.Race || !ChunkQueries.RacePowerUpTimers.ContainsKey(pos)))
      return;
    ChunkQueries.RacePowerUpTimers[pos] = (float) ye.Elapsed.TotalSeconds + 5f;
  }

  /// <summary>
  /// Records a hit for Update to broadcast. Players use the element's ItemId and other actors its
  /// ItemKind, scaled by the DamageRatio of the part hit and truncated: 40 * 1.5 gives 60.
  /// </summary>
  internal void QueueDamageEvent(Actor actor, byte value, ExplosionHelper element)
  {
    DamageRecord record = new DamageRecord();
    record.ActorId = actor is NetworkPlayer ? ((NetworkPlayer) actor).PlayerId : ((Entity) actor).Id;
    record.Type = element.PlayerId;
    record.IsPlayer = actor is NetworkPlayer;
    record.Weapon = (byte) element.Owner.Weapon;
    record.HasSpecial = element.Owner.IsCustom;
    record.Special = element.Owner.Id;
    record.Target = value;
    record.Critical = element.Expired;
    record.Damage = (int) ((actor is NetworkPlayer ? element.ItemId : element.ItemKind) * actor.collisionComponents[(int) value].DamageRatio);
    wk.Add(record);
  }

  /// <summary>
  /// Like QueueDamageEvent, but the damage value is taken as given and Critical is always false.
  /// </summary>
  internal void QueueEffectEvent(Actor actor, byte value, byte value2, MapInfo value3, int value4)
  {
    DamageRecord record = new DamageRecord() { ActorId = actor is NetworkPlayer ? ((NetworkPlayer) actor).PlayerId : ((Entity) actor).Id, Type = value2, IsPlayer = actor is NetworkPlayer, Weapon = (byte) value3.Weapon, HasSpecial = value3.IsCustom, Special = value3.Id, Target = value, Critical = false, Damage = value4 };
    wk.Add(record);
  }

  /// <summary>
  /// BackgroundWorker handler whose argument is a player id. It copies that player's file ids under
  /// the lock and then installs them outside it. On the first failure the player is recorded in zl
  /// and the method stops, so filesReady stays unset.
  /// </summary>
  internal void CheckFilesReady(object sender, DoWorkEventArgs e)
  {
    byte playerId = (byte) e.Argument;
    List<uint> uintList = new List<uint>();
    lock (ze)
    {
      uintList.AddRange((IEnumerable<uint>) ze[playerId]);
    }
    foreach (uint fileId in uintList)
    {
      if (!AppState.InstallPackage(fileId))
      {
        lock (zl)
        {
          zl.Add(playerId);
        }
        return;
      }
    }
    filesReady = true;
  }

  /// <summary>
  /// The lock lets threads outside the server loop queue chat without racing Update over the three
  /// chat lists.
  /// </summary>
  internal void BroadcastLockedChat(string message)
  {
    lock (SyncRoot)
    {
      zn(byte.MaxValue, message, false);
    }
  }

  internal void SetMapLocked(uint seed, string seedName)
  {
    lock (SyncRoot)
    {
      SetMap(seed, seedName);
    }
  }

  /// <summary>
  /// Takes SyncRoot and fills the remaining settings with fixed values before calling
  /// ApplyGameSettings.
  /// </summary>
  internal void ApplyGameSettingsLocked(GameMode mode, int value, bool value2, int value3, int value4, int value5, bool value6, bool value7, bool value8, bool value9, int value10, bool value11, bool value12, bool value13, float value14)
  {
    lock (SyncRoot)
    {
      ApplyGameSettings(mode, value, value2, value3, value4, value5, value6, value7, value8, value9, value10, value11, value12, value13, true, true, true, true, true, true, true, 1, 1f, 5f, false, 0, 1f, true);
    }
  }

  internal void StartNewMatchLocked(long value, byte value2, uint value3)
  {
    lock (SyncRoot)
    {
      StartNewMatch(value, value2, value3);
    }
  }

  /// <summary>
  /// Orders players by descending LastAckIndex, highest rank first.
  /// </summary>
  private struct ScoreComparer : IComparer<NetworkPlayer>
  {
    public int Compare(NetworkPlayer first, NetworkPlayer second) => -first.LastAckIndex.CompareTo(second.LastAckIndex);
  }

  /// <summary>
  /// Update writes Slot and either Value or Team, chosen by HasValue, only when Action is 1.
  /// </summary>
  private struct StatusUpdate
  {
    internal byte PlayerId;
    internal byte Action;
    internal byte Slot;
    internal byte Team;
    internal bool HasValue;
    internal uint Value;
  }

  internal struct BlockSnapshot
  {
    internal byte Flags;
    internal short X;
    internal short Y;
    internal short Z;
    internal byte Count;
    internal byte Index;
    internal ushort Width;
    internal ushort Height;
    internal ushort Depth;
    internal float Scale;
    internal bool Visible;
    internal uint Stamp;
    internal ushort Version;
  }

  /// <summary>
  /// Written by WriteBlockEntry. UseLarge chooses between LargeValue and SmallValue, and IsSpecial
  /// makes Update write only the id as a removal.
  /// </summary>
  internal struct PhysicsState
  {
    internal bool IsActive;
    internal float Yaw;
    internal float Pitch;
    internal float Time;
    internal Vector3 Position;
    internal Vector3 Velocity;
    internal byte SmallValue;
    internal byte Id;
    internal bool IsSpecial;
    internal bool UseLarge;
    internal uint LargeValue;
    internal ushort Tag;
  }

  /// <summary>
  /// HasExtra chooses between Extra and Value on the wire. Update sends only the first of
  /// consecutive entries for the same cell.
  /// </summary>
  private struct ChunkUpdate
  {
    internal byte CellX;
    internal byte CellZ;
    internal byte Layer;
    internal byte Value;
    internal byte Count;
    internal bool HasExtra;
    internal uint Extra;
  }

  /// <summary>
  /// HasSpecial chooses between Special and Weapon on the wire; Damage is already scaled when the
  /// record is queued.
  /// </summary>
  private struct DamageRecord
  {
    internal byte Type;
    internal short ActorId;
    internal bool IsPlayer;
    internal byte Weapon;
    internal bool HasSpecial;
    internal uint Special;
    internal byte Target;
    internal bool Critical;
    internal int Damage;
  }

  /// <summary>
  /// PlayerId is used as a leaderboard key; Code and Flag are passed to TryAcquire.
  /// </summary>
  private struct PendingInteraction
  {
    internal short PlayerId;
    internal byte Code;
    internal bool Flag;
  }
}
