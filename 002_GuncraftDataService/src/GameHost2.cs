/*
 * Hosts a multiplayer match over a Lidgren NetServer: the constructor configures and starts the
 * server, registers it with a master endpoint unless the game is local, and queues GameLoop on a
 * thread pool thread. GameLoop runs one frame per pass, holding syncLock while it drains incoming
 * messages, moves map files between players, and advances the round phases held in roundManager
 * through its stopwatches. HandleDataMessage checks who sent each client message, updates that
 * RemotePlayer and queues events into this class's lists. Those lists, roundManager.players and
 * GameState.Session settings are the state shared between handlers and the frame logic. When a
 * stop is requested, the loop notifies the master, clears roundManager under the lock and shuts
 * the server down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

internal sealed partial class GameHost2
{
    /// <summary>
    /// Set once per frame by UpdateNetState: Inactive while InputBindings.IsSuspended is set,
    /// otherwise Active.
    /// </summary>
    internal NetState NetState;
    private byte nextPlayerId;
    internal GameRoundManager roundManager;
    internal bool TeamsAssigned;
    /// <summary>
    /// Last GameState2.NextId seen by GameLoop; when the two differ, buildQueues is cleared and
    /// this value is brought up to date.
    /// </summary>
    internal uint lastPackageId;
    /// <summary>
    /// Reported in discovery responses: a non-zero id that has no entry in mapNames during play
    /// sets the response flag byte to 1.
    /// </summary>
    internal uint MapId;
    /// <summary>
    /// Raised by the EmptyMap and RandomTerrain messages after they store the new map parameters.
    /// </summary>
    internal bool MapChanged;
    internal string MapName;
    internal bool AllowWeapons;
    internal bool HasPlayers;
    internal bool AllowBuilds;
    internal bool AllowVehicles;
    internal ColorChoice Options;
    /// <summary>
    /// Filled from the RandomTerrain message together with Options.
    /// </summary>
    internal int optionIndex;
    /// <summary>
    /// Raised when roundManager reports a finished round and when the abandon countdown drops
    /// players who are not ready.
    /// </summary>
    private bool ghostPending;
    private bool isClosing;
    private readonly NetPeerConfiguration networkConfig;
    internal readonly NetServer Server;
    /// <summary>
    /// Resolved only when the game is not local; every unconnected message to the master goes here
    /// (registration, heartbeat and shutdown notice).
    /// </summary>
    private readonly IPEndPoint masterEndPoint;
    /// <summary>
    /// Holds options.Password as passed to the constructor.
    /// </summary>
    private readonly string serverHost;
    private SpriteFont debugFont;
    private Rectangle panelBounds;
    private Rectangle hudArea;
    private Rectangle bannerArea;
    /// <summary>
    /// Uptime in seconds at which the next master heartbeat is due; it starts at 0 and grows by 30
    /// after each send.
    /// </summary>
    private int nextPingSeconds;
    /// <summary>
    /// Uptime in milliseconds at which SendUpdates next runs; it grows by 33 per send, giving about
    /// 30 sends per second.
    /// </summary>
    private int nextTickMs;
    /// <summary>
    /// Equal to options.IsLocal; when true no heartbeats or shutdown notice are sent to the master.
    /// </summary>
    internal readonly bool Persistent;
    internal bool ForceSync;
    /// <summary>
    /// Sent as the last field of each discovery response.
    /// </summary>
    internal bool isLocalOnly;
    /// <summary>
    /// Read at the top of each frame and again after incoming messages, so the loop ends within one
    /// frame of RequestStop.
    /// </summary>
    private bool stopRequested;
    private bool wasStarted;
    internal bool IsPaused;
    internal int PlayerLimit;
    internal static BufferedLogger Log;
    private bool isDisposed;
    private readonly string dataDirectory;
    private FileStream logStream;
    /// <summary>
    /// The one map file transfer in progress; ProcessJoinQueue starts a new FileTransferSender only
    /// while this is null.
    /// </summary>
    private FileTransferSender activeVote;
    /// <summary>
    /// The pending join served by activeVote; it is marked Completed when the last chunk is sent.
    /// </summary>
    private IdentifiedRecord activeRequest;
    private bool pendingFlush;
    internal GameOptions Access;
    internal bool TimerPending;
    internal float NextTimerTime;
    /// <summary>
    /// Advanced every playing frame in Onslaught mode with the FreeBuildTimer's elapsed seconds.
    /// </summary>
    internal WaveSpawner Onslaught;
    internal Entity Overlay;
    /// <summary>
    /// Set by a ForceStart message; while the lobby waits, this enables the ten-second countdown in
    /// GameLoop and the all-ready check in the Ready handler.
    /// </summary>
    private bool waitingForPlayers;
    /// <summary>
    /// Last whole second of the abandon countdown that has been announced.
    /// </summary>
    private int countdownSeconds;
    /// <summary>
    /// Map id used when ResetMatch is called from the lobby: the first mod package id, or 0 when
    /// there are none, until a ForceStart message replaces it.
    /// </summary>
    private uint defaultMapId;
    private bool isTeamMode;
    private float elapsedTime;
    private float meteorLockTime;
    private byte maxTeamSize;
    /// <summary>
    /// Holds the player index of the last ForceStart sender and is passed to ResetMatch; 255 until
    /// a ForceStart arrives.
    /// </summary>
    private byte unassignedTeam = 255;
    /// <summary>
    /// Map requests from DataSyncRequest, each carrying the requesting player index (Tag) and the
    /// map id (Id), with a JoinState in Link.
    /// </summary>
    private readonly List<IdentifiedRecord> pendingJoins = new List<IdentifiedRecord>();
    /// <summary>
    /// Maps the host must first fetch from the player at roundManager.MapIndex; ProcessJoinQueue
    /// adds at most one entry per map id and works from the head.
    /// </summary>
    private readonly List<IdentifiedRecord> joinQueue = new List<IdentifiedRecord>();
    /// <summary>
    /// Mod package id to file path, used to decide whether the host can serve a requested map
    /// itself.
    /// </summary>
    private readonly Dictionary<uint, string> mapNames = new Dictionary<uint, string>();
    /// <summary>
    /// Event lists filled by the message handlers (hits, shots, deaths, build queues, kills,
    /// freezes) for sending on to clients.
    /// </summary>
    private readonly List<HitRecord> hits = new List<HitRecord>();
    private readonly List<ChatEntry> shots = new List<ChatEntry>();
    private readonly List<DeathEvent> deaths = new List<DeathEvent>();
    /// <summary>
    /// Cleared when GameState2.NextId changes and whenever a new Spleef round starts.
    /// </summary>
    private readonly Dictionary<uint, ListPoolHandle> buildQueues = new Dictionary<uint, ListPoolHandle>();
    private readonly List<KeyframeData> kills = new List<KeyframeData>();
    private readonly List<Tuple<byte, byte>> frozenPlayers = new List<Tuple<byte, byte>>();
    private readonly List<byte> byteListA = new List<byte>();
    private readonly List<byte> byteListB = new List<byte>();
    private readonly List<bool> flags = new List<bool>();
    private readonly List<string> names = new List<string>();
    private readonly List<DeferredCall> deferredCalls = new List<DeferredCall>();
    /// <summary>
    /// Map parameters; both start at 5 and are replaced by the EmptyMap and RandomTerrain messages.
    /// </summary>
    internal uint MapWidth = 5u;
    internal uint CurrentVersion = 5u;
    private readonly List<GameSettings2> pendingSettings = new List<GameSettings2>();
    private readonly List<string> logLines = new List<string>();
    private readonly List<byte> payloadA = new List<byte>();
    private readonly List<byte> deactivatedPlayers = new List<byte>();
    private readonly List<byte> byteListC = new List<byte>();
    /// <summary>
    /// Filled in step with deactivatedPlayers: the entry at a given position in one list belongs to
    /// the entry at the same position in the other.
    /// </summary>
    private readonly List<byte> deactivatedPerkIds = new List<byte>();
    private readonly Stopwatch uptime = new Stopwatch();
    private readonly string displayName = string.Empty;
    private bool isRunning = true;
    /// <summary>
    /// GameLoop holds this for the whole of each frame's work and while it sets roundManager to
    /// null on shutdown.
    /// </summary>
    internal readonly object syncLock = new object();
    private List<byte> pendingBytes = new List<byte>();
    private readonly Stopwatch frameClock = new Stopwatch();
    /// <summary>
    /// Vote-kick ballots: upper-cased target name mapped to the upper-cased names of players who
    /// voted for it; votes stay until removed elsewhere.
    /// </summary>
    internal Dictionary<string, List<string>> aliases = new Dictionary<string, List<string>>();
    /// <summary>
    /// Endpoints that sent the correct password in an unconnected password probe.
    /// </summary>
    private List<IPEndPoint> knownEndPoints = new List<IPEndPoint>();
    internal List<byte> SpawnSlots = new List<byte>();
    internal Stopwatch SyncClock = new Stopwatch();
    /// <summary>
    /// Started by a ForceStart message; after ten seconds the lobby drops every player who is not
    /// ready.
    /// </summary>
    private Stopwatch abandonClock = new Stopwatch();
    /// <summary>
    /// Connections that ReceiveFire flagged; HandleDataMessage ignores every later data message
    /// from them.
    /// </summary>
    internal List<NetConnection> Connections = new List<NetConnection>();
    /// <summary>
    /// Custom gun ids each player last announced; the lock statement on this dictionary guards the
    /// write in the CustomGunList handler.
    /// </summary>
    private Dictionary<byte, List<uint>> gunIdsByPlayer = new Dictionary<byte, List<uint>>();
    /// <summary>
    /// For each receiving player, the owners whose gun lists were broadcast and whose download that
    /// player has not confirmed yet; an empty list means the player's guns are in sync.
    /// </summary>
    private Dictionary<byte, List<byte>> sentGunKeys = new Dictionary<byte, List<byte>>();
    /// <summary>
    /// Custom skin ids each player last announced; unlike guns, no confirmation is tracked.
    /// </summary>
    private Dictionary<byte, List<uint>> skinIdsByPlayer = new Dictionary<byte, List<uint>>();
    private Dictionary<byte, List<byte>> sentSkinKeys = new Dictionary<byte, List<byte>>();

    /// <summary>
    /// The order of steps matters: the log comes first, the server must be started before
    /// GameRoundManager is built on it, the registration message reads roundManager.GameId, and
    /// GameLoop is queued only after the server and round manager exist.
    /// </summary>
    internal GameHost2(GameOptions options, bool localOnly)
    {
        Access = options;
        isLocalOnly = localOnly;
        DateTime now = DateTime.Now;
        // The log path sits under the temp folder, in a subfolder named after the short version,
        // with a file name formatted from the current time.
        GameState2.PendingText = Path.Combine(Path.Combine(Path.GetTempPath(), ResourceStrings.ResolveString(474058967)), Path.Combine(GameState2.GetShortVersion(), string.Format(ResourceStrings.ResolveString(474048818), now)));
        Log = new BufferedLogger(GameState2.PendingText);
        Log.BufferStatus(ResourceStrings.ResolveString(474046930));
        Log.BufferStatus(ResourceStrings.ResolveString(474048758));
        Log.BufferStatus(ResourceStrings.ResolveString(474046930));
        if (!options.IsLocal)
        {
            // The master server is reached on port 28960; local games never resolve it, so
            // masterEndPoint stays null for them.
            masterEndPoint = NetUtility.Resolve(NetworkDiagnostics.LocalAddress, 28960);
        }
        networkConfig = new NetPeerConfiguration(ResourceStrings.ResolveString(474073142));
        // Lidgren leaves these message types disabled by default; without enabling them,
        // discovery, approval, NAT introduction, latency updates and unconnected data would never
        // reach ProcessIncomingMessages.
        networkConfig.EnableMessageType(NetIncomingMessageType.DiscoveryRequest);
        networkConfig.EnableMessageType(NetIncomingMessageType.ConnectionApproval);
        networkConfig.EnableMessageType(NetIncomingMessageType.NatIntroductionSuccess);
        networkConfig.EnableMessageType(NetIncomingMessageType.ConnectionLatencyUpdated);
        networkConfig.EnableMessageType(NetIncomingMessageType.UnconnectedData);
        serverHost = options.Password;
        networkConfig.Port = options.Port;
        networkConfig.EnableUPnP = true;
        // At most 16 clients can be connected at the same time.
        networkConfig.MaximumConnections = 16;
        // Initial buffer size in bytes for each outgoing message; larger messages grow as needed.
        networkConfig.DefaultOutgoingMessageCapacity = 1408;
        networkConfig.UseMessageRecycling = true;
        // With a debugger attached, the timeout becomes 1800 seconds so clients are not dropped
        // while the host is paused at a breakpoint.
        if (Debugger.IsAttached)
        {
            networkConfig.ConnectionTimeout = 1800f;
        }
        AppendLog(string.Concat(ResourceStrings.ResolveString(474048672), options.ServerName, ResourceStrings.ResolveString(474048696), options.Port, ResourceStrings.ResolveString(474048578)));
        dataDirectory = Path.Combine(Path.GetTempPath(), ResourceStrings.ResolveString(474048605));
        // CreateDirectory does nothing when the folder already exists.
        Directory.CreateDirectory(dataDirectory);
        mapNames.Clear();
        // If ModPackages or its id list is missing, mapNames stays empty and the host cannot serve
        // any map file itself; every request then has to be fetched from the map holder.
        if (GameState2.ModPackages == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474048631));
        }
        else if (GameState2.ModPackages.Ids == null)
        {
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474048529));
            GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474048571) + GameState2.ModPackages.Count());
        }
        else
        {
            foreach (uint id in GameState2.ModPackages.Ids)
            {
                mapNames.Add(id, GameState2.ModPackages.Get(id).FilePath);
            }
        }
        Server = new NetServer(networkConfig);
        // Start binds the configured port; UPnP and the master registration below depend on it.
        Server.Start();
        // The round manager keeps a reference to the server and to this host.
        roundManager = new GameRoundManager(Server, this);
        NetState = NetState.Active;
        if (!options.IsLocal)
        {
            // UPnP asks the router to forward the game port so clients outside the local network
            // can connect.
            Server.UPnP.ForwardPort(networkConfig.Port, ResourceStrings.ResolveString(474049511));
            NetOutgoingMessage message = Server.CreateMessage();
            // Master message kind 0 registers the server; SendServerInfo sends kind 3 and
            // SendShutdownNotice kind 5.
            message.Write((byte)0);
            message.Write(new IPEndPoint(Access.Address, Access.Port));
            message.Write(Access.ServerKey);
            message.Write(options.ServerName);
            message.Write(GameState2.GetShortVersion());
            message.Write(roundManager.GameId);
            AppendLog(ResourceStrings.ResolveString(474049533));
            Server.SendUnconnectedMessage(message, masterEndPoint);
        }
        Persistent = options.IsLocal;
        displayName = options.ServerName;
        // From here GameLoop runs on a thread pool thread in parallel with the rest of the
        // constructor.
        ThreadPool.QueueUserWorkItem(new WaitCallback(GameLoop));
        if (GameState2.ModPackages != null && GameState2.ModPackages.Count() > 0)
        {
            // The first package id becomes the default map and supplies MapName; with no packages,
            // id 0 and an empty name are used.
            MapInfo map = GameState2.ModPackages.Get(GameState2.ModPackages.GetIds()[0]);
            defaultMapId = map.Id;
            MapName = map.Name;
        }
        else
        {
            defaultMapId = 0u;
            MapName = string.Empty;
        }
        GameState.CurrentInput = this;
        ProjectileManager.ResetProjectiles();
    }

    internal void RequestStop()
    {
        // Only raises the flag; GameLoop finishes its current frame and then runs its shutdown
        // steps.
        stopRequested = true;
    }

    internal void GameLoop(object state)
    {
        // Logs the start and names the thread, then restarts the uptime stopwatch that every frame
        // timer below is measured against.
        Log.BufferInfo(ResourceStrings.ResolveString(474049441));
        Thread.CurrentThread.Name = ResourceStrings.ResolveString(474049349);
        uptime.Reset();
        uptime.Start();
        // frameStart and frameTime measure how long each frame took; frameTime is passed to the
        // hitscan update in the next frame.
        double frameStart = 0d;
        TimeSpan frameTime = TimeSpan.Zero;
        while (!stopRequested)
        {
            lock (syncLock)
            {
                frameStart = uptime.Elapsed.TotalSeconds;
                // The 10 ms sleep happens while syncLock is held, so a frame takes at least 10 ms
                // and other code waiting on the lock waits through it.
                Thread.Sleep(10);
                UpdateNetState();
                ProcessIncomingMessages();
                // A stop requested while messages were being handled ends the loop before any
                // round logic runs; the lock is released as the block is left.
                if (stopRequested)
                {
                    break;
                }
                ProcessJoinQueue();
                GameMode mode = GameState.Session.Mode;
                // The preparation phase ends once RoundTimer reaches PingIntervalSeconds converted
                // to milliseconds, for example 60 seconds give 60000 ms.
                if (roundManager.RoundTimer != null && roundManager.RoundTimer.Elapsed.TotalMilliseconds >= roundManager.PingIntervalSeconds * 1000 && roundManager.IsPreparing)
                {
                    roundManager.FreeBuildTimer.Reset();
                    // Onslaught and HideAndACeek always go into a second pause phase, as do Siege
                    // and Capture the Flag when PrepTimeMinutes is above 0; this phase is marked
                    // by IsEnding and timed by PauseTimer.
                    if (mode == GameMode.Onslaught || mode == GameMode.HideAndACeek || GameState.Session.PrepTimeMinutes > 0 && (mode == GameMode.SiegeMode || mode == GameMode.CaptureTheFlag))
                    {
                        roundManager.IsEnding = true;
                        roundManager.IsPreparing = false;
                        roundManager.PauseTimer.Reset();
                        roundManager.PauseTimer.Start();
                    }
                    else
                    {
                        roundManager.IsPreparing = false;
                        // Spleef starts its ten-second countdown and fills SpleefAlive with the
                        // connected solo players who have chosen a class.
                        if (mode == GameMode.Spleef)
                        {
                            roundManager.IsSpleefActive = true;
                            roundManager.SpleefTimer.Start();
                            roundManager.SpleefAlive.Clear();
                            foreach (RemotePlayer player in roundManager.players.Values)
                            {
                                if (player.ChooseInitialClass && player.StillConnected && player.CurrentTeam == Team.XYZ_Solo)
                                {
                                    roundManager.SpleefAlive.Add(player.PlayerId);
                                }
                            }
                        }
                        else if (GameState.Session.IsTimed)
                        {
                            // Timed modes start the match clock that the time limit below is
                            // measured against.
                            roundManager.FreeBuildTimer.Start();
                        }
                    }
                    // Whichever branch was taken, the new state is sent out and RoundTimer is
                    // stopped and cleared so this branch cannot fire again; GameClock restarts
                    // from zero.
                    roundManager.Tick();
                    roundManager.RoundTimer.Stop();
                    roundManager.RoundTimer.Reset();
                    roundManager.GameClock.Reset();
                    roundManager.GameClock.Start();
                }
                else if (roundManager.IsEnding && roundManager.PauseTimer != null && roundManager.PauseTimer.Elapsed.TotalMinutes >= GameState.Session.PrepTimeMinutes)
                {
                    roundManager.FreeBuildTimer.Reset();
                    if (GameState.Session.IsTimed || mode == GameMode.Onslaught)
                    {
                        roundManager.FreeBuildTimer.Start();
                    }
                    roundManager.IsEnding = false;
                    // In HideAndACeek, each connected player who is not a spectator and has chosen
                    // a class gets a Hunter actor registered with the ticker.
                    if (mode == GameMode.HideAndACeek)
                    {
                        foreach (RemotePlayer player in roundManager.players.Values)
                        {
                            if (player.StillConnected && player.CurrentTeam != Team.XYZ_Spectator && player.ChooseInitialClass)
                            {
                                MonsterActor monster = new MonsterActor(player.PlayerId, (ushort)1, (ushort)1, (ushort)1, CreatureKind.Hunter, this);
                                roundManager.Ticker.Register(monster);
                            }
                        }
                    }
                    roundManager.Tick();
                    roundManager.PauseTimer.Stop();
                    roundManager.GameClock.Reset();
                    roundManager.GameClock.Start();
                }
                else if (roundManager.IsSpleefActive && roundManager.SpleefTimer.Elapsed.TotalSeconds >= 10d)
                {
                    roundManager.IsSpleefActive = false;
                    roundManager.SpleefTimer.Reset();
                    roundManager.FreeBuildTimer.Start();
                    roundManager.Tick();
                }
                if (GameState.Session.IsTimed || roundManager.IsEnding)
                {
                    // Sends one Tick each time RoundTimer passes LastTickTime, then moves the mark
                    // on by ThrottleMs; with a mark of 5000 and a step of 1000, ticks fall just
                    // after 5000, 6000, 7000 ms, and so on. A frame that falls behind sends one
                    // tick and catches up over the next frames.
                    if (roundManager.RoundTimer.IsRunning && roundManager.RoundTimer.Elapsed.TotalMilliseconds > roundManager.LastTickTime)
                    {
                        roundManager.Tick();
                        roundManager.LastTickTime += roundManager.ThrottleMs;
                    }
                }
                if (GameState.Session.IsTimed && roundManager.FreeBuildTimer.IsRunning)
                {
                    // TimeLimits holds minutes per mode; a limit of 10 becomes 600000 ms. Before
                    // the limit, a Tick is sent each time the clock passes RoundTime, which then
                    // grows by ThrottleMsLong.
                    if (roundManager.FreeBuildTimer.Elapsed.TotalMilliseconds < GameState.Session.TimeLimits[(int)mode] * 60 * 1000)
                    {
                        if (roundManager.FreeBuildTimer.Elapsed.TotalMilliseconds > roundManager.RoundTime)
                        {
                            roundManager.Tick();
                            roundManager.RoundTime += roundManager.ThrottleMsLong;
                        }
                    }
                    else if (mode == GameMode.Spleef && !roundManager.IsSpleefActive)
                    {
                        roundManager.StartSpleefRound();
                        roundManager.FreeBuildTimer.Reset();
                    }
                    else
                    {
                        // Any other timed mode stops its clock and ends the game.
                        roundManager.FreeBuildTimer.Stop();
                        roundManager.EndGame(true);
                    }
                }
                // The same stepping as above for the pause phase, with Accumulator as the mark.
                if (roundManager.PauseTimer.IsRunning && roundManager.PauseTimer.Elapsed.TotalMilliseconds > roundManager.Accumulator)
                {
                    roundManager.Tick();
                    roundManager.Accumulator += roundManager.ThrottleMsLong;
                }
                if (uptime.Elapsed.TotalMilliseconds > nextTickMs)
                {
                    // nextTickMs grows by a fixed 33 rather than from the current time, so the
                    // rate stays near 30 per second even when single frames run long.
                    SendUpdates();
                    nextTickMs += 33;
                }
                if (!Persistent && uptime.Elapsed.TotalSeconds > nextPingSeconds)
                {
                    // Heartbeat to the master every 30 seconds; since nextPingSeconds starts at 0,
                    // the first one goes out in the first frame.
                    SendServerInfo(true);
                    nextPingSeconds += 30;
                }
                if (roundManager.IsFinished)
                {
                    ghostPending = true;
                    roundManager.IsFinished = false;
                }
                if (roundManager.State == MatchPhase.Playing || ForceSync)
                {
                    // Automatic respawns are skipped in Lava and Meteor Survival; HideAndACeek
                    // allows them only during its IsEnding phase, and other modes only after
                    // preparation, unless ForceSync is set.
                    if ((!roundManager.IsPreparing || ForceSync) && mode != GameMode.LavaSurvival && (mode != GameMode.HideAndACeek || roundManager.IsEnding) && mode != GameMode.MeteorSurvival)
                    {
                        foreach (RemotePlayer player in roundManager.players.Values)
                        {
                            // Health holds the respawn time in seconds of uptime (see PlayerDied).
                            // With StartingLives 0, lives are unlimited; otherwise SpawnPointIndex
                            // counts the lives left and must be above 0. For example, a player who
                            // died at 100 s with a 5 s delay respawns in the first frame past 105
                            // s.
                            if (player.RespawnPending && (player.ChooseInitialClass && (GameState.Session.StartingLives == 0 || player.SpawnPointIndex > 0) || ForceSync) && uptime.Elapsed.TotalSeconds >= player.Health)
                            {
                                player.Respawn((float)uptime.Elapsed.TotalSeconds);
                            }
                        }
                    }
                    if ((mode == GameMode.LavaSurvival || mode == GameMode.HideAndACeek || mode == GameMode.MeteorSurvival) && !roundManager.IsPreparing && !roundManager.IsEnding)
                    {
                        // In the survival modes, ShouldEndRound decides when the round is over; in
                        // Meteor Survival every connected, non-spectator player who has chosen a
                        // class and was not eliminated gets 100 points first.
                        if (ShouldEndRound())
                        {
                            if (mode == GameMode.MeteorSurvival)
                            {
                                foreach (RemotePlayer player in roundManager.players.Values)
                                {
                                    if (!roundManager.Eliminated.Contains(player.PlayerId) && player.StillConnected && player.CurrentTeam != Team.XYZ_Spectator && player.ChooseInitialClass)
                                    {
                                        player.ObjectiveCount += 100;
                                    }
                                }
                            }
                            roundManager.EndGame(true);
                        }
                        if (mode == GameMode.LavaSurvival)
                        {
                            // Volume follows the share of the time limit already used: 5 minutes
                            // into a 10-minute limit passes 0.5 to ComputeFalloff.
                            GameState.Volume = GameState2.ComputeFalloff((float)roundManager.FreeBuildTimer.Elapsed.TotalMinutes / GameState.Session.TimeLimits[(int)mode]);
                        }
                    }
                    else if (mode == GameMode.Spleef && !roundManager.IsPreparing && !roundManager.IsSpleefActive)
                    {
                        // Prunes SpleefAlive in place: a player stays only while known, connected
                        // and solo, and index advances only past those kept, so it ends equal to
                        // the number left.
                        int index = 0;
                        while (index < roundManager.SpleefAlive.Count)
                        {
                            byte playerId = roundManager.SpleefAlive[index];
                            if (roundManager.players.ContainsKey(playerId) && roundManager.players[playerId].StillConnected && roundManager.players[playerId].CurrentTeam == Team.XYZ_Solo)
                            {
                                index++;
                            }
                            else
                            {
                                roundManager.SpleefAlive.RemoveAt(index);
                            }
                        }
                        // With one player left, that player scores a point and the game ends once
                        // the mode's score limit is reached; with one or none left, the build
                        // queues are cleared and a new Spleef round starts.
                        if (index <= 1)
                        {
                            if (index == 1)
                            {
                                RemotePlayer winner = roundManager.players[roundManager.SpleefAlive[0]];
                                winner.ObjectiveCount++;
                                TimerPending = true;
                                if (winner.ObjectiveCount >= GameState.Session.ScoreLimits[(int)mode])
                                {
                                    roundManager.EndGame(true);
                                }
                            }
                            buildQueues.Clear();
                            roundManager.StartSpleefRound();
                        }
                    }
                    else if (mode == GameMode.Race && !roundManager.IsPreparing && roundManager.State == MatchPhase.Playing)
                    {
                        // The Race round ends when no player is found who is both off the
                        // spectator team and has chosen a class.
                        bool allFinished = true;
                        foreach (RemotePlayer player in roundManager.players.Values)
                        {
                            if (player.CurrentTeam != Team.XYZ_Spectator && player.ChooseInitialClass)
                            {
                                allFinished = false;
                                break;
                            }
                        }
                        if (allFinished)
                        {
                            roundManager.EndGame(true);
                        }
                    }
                    else if (mode == GameMode.Onslaught && Onslaught != null)
                    {
                        Onslaught.Update((float)roundManager.FreeBuildTimer.Elapsed.TotalSeconds);
                    }
                    // World timers and hitscan projectiles advance only while the match is playing
                    // or ForceSync is set; frameTime is the previous frame's duration.
                    WorldManager.UpdateTimers(uptime);
                    ProjectileManager.UpdateHitscanProjectiles(new GameTime(uptime.Elapsed, frameTime));
                }
                else if (roundManager.State == MatchPhase.Lobby && waitingForPlayers)
                {
                    // Ten seconds after a ForceStart, every player not marked ready is marked
                    // disconnected, removed from groups and announced as kicked; if that player
                    // held control, a new controller is elected. ResetMatch then runs with the
                    // stored requester and map.
                    if (abandonClock.Elapsed.TotalSeconds > 10d)
                    {
                        foreach (RemotePlayer player in roundManager.players.Values)
                        {
                            if (!player.IsPerkActive)
                            {
                                roundManager.players[player.PlayerId].StillConnected = false;
                                roundManager.players[player.PlayerId].IsAiming = true;
                                ghostPending = true;
                                RemoveFromGroups(roundManager.players[player.PlayerId].Name);
                                if (player.PlayerId == GameState.CurrentStage)
                                {
                                    roundManager.ElectControllingPlayer();
                                }
                                NetOutgoingMessage message = Server.CreateMessage();
                                message.Write((byte)MessageType.Kicked);
                                message.Write(player.PlayerId);
                                message.Write(ResourceStrings.ResolveString(474049360));
                                Broadcast(MessageType.Kicked, message, Server.Connections, NetDeliveryMethod.ReliableOrdered, 4);
                            }
                        }
                        ResetMatch(roundManager.GameId, unassignedTeam, defaultMapId);
                    }
                    else if ((int)abandonClock.Elapsed.TotalSeconds > countdownSeconds && countdownSeconds < 10)
                    {
                        countdownSeconds = (int)abandonClock.Elapsed.TotalSeconds;
                        LogPlayerEvent(255, string.Format(ResourceStrings2.GetCountdownFormat(), 10 - countdownSeconds), false);
                    }
                }
            }
            // This block runs outside syncLock: when GameState2.ShutdownRequested is set, mapNames
            // is rebuilt from the mod packages, skipping and logging ids whose package lookup
            // returns null, and the flag is cleared.
            if (GameState2.ShutdownRequested)
            {
                mapNames.Clear();
                foreach (uint id in GameState2.ModPackages.Ids)
                {
                    if (GameState2.ModPackages.Get(id) == null)
                    {
                        Log.BufferInfo(ResourceStrings.ResolveString(474049390) + id);
                        continue;
                    }
                    mapNames.Add(id, GameState2.ModPackages.Get(id).FilePath);
                }
                GameState2.ShutdownRequested = false;
            }
            if (lastPackageId != GameState2.NextId)
            {
                lastPackageId = GameState2.NextId;
                buildQueues.Clear();
            }
            // Measured from frameStart, which was taken before the sleep, so the duration includes
            // the 10 ms pause.
            frameTime = TimeSpan.FromSeconds(uptime.Elapsed.TotalSeconds - frameStart);
        }
        // Shutdown: non-persistent servers tell the master first; roundManager is cleared under
        // the lock, an unfinished file transfer is disposed, and the server is shut down before
        // the closing log lines.
        if (!Persistent)
        {
            SendShutdownNotice();
        }
        lock (syncLock)
        {
            roundManager = null;
        }
        if (activeVote != null)
        {
            activeVote.Dispose();
        }
        Server.Shutdown(ResourceStrings.ResolveString(474049291));
        Log.BufferStatus(ResourceStrings.ResolveString(474049880));
        Log.BufferStatus(ResourceStrings.ResolveString(474049313));
        Log.BufferStatus(ResourceStrings.ResolveString(474049880));
        Log.BufferStatus(string.Empty);
        Log.BufferStatus(string.Empty);
    }

    private void SendShutdownNotice()
    {
        // Kind 5 with the server key tells the master to drop this server from its list.
        NetOutgoingMessage message = Server.CreateMessage();
        message.Write((byte)5);
        message.Write(Access.ServerKey);
        Server.SendUnconnectedMessage(message, masterEndPoint);
    }

    private void UpdateNetState()
    {
        // While input is suspended the state reads Inactive; any other frame it goes back to
        // Active.
        if (InputBindings.IsSuspended)
        {
            NetState = NetState.Inactive;
            return;
        }
        NetState = NetState.Active;
    }

    // Reads every message that has arrived and hands each to its handler (the server's
    // Server.ReceiveMessages reads the same protocol). Kinds without a handler here are skipped.
    private void ProcessIncomingMessages()
    {
        NetIncomingMessage message;
        // Every message queued since the last frame is handled within this frame.
        while ((message = Server.ReadMessage()) != null)
        {
            switch (message.MessageType)
            {
                case NetIncomingMessageType.DiscoveryRequest:
                {
                    // The discovery response fields are, in order: server name, "Protected" or an
                    // empty string, short version, a byte that is 1 when a non-zero MapId has no
                    // local file while playing, and the local-only flag.
                    NetOutgoingMessage response = Server.CreateMessage();
                    response.Write(displayName);
                    response.Write(string.IsNullOrEmpty(Access.Password) ? string.Empty : "Protected");
                    response.Write(GameState2.GetShortVersion());
                    response.Write((byte)(MapId != 0 && !mapNames.ContainsKey(MapId) && roundManager.State == MatchPhase.Playing ? 1 : 0));
                    response.Write(isLocalOnly);
                    Server.SendDiscoveryResponse(response, message.SenderEndPoint);
                    break;
                }
                case NetIncomingMessageType.ConnectionApproval:
                    // While stopping, new connections are denied and the server name is sent to
                    // the connection.
                    if (stopRequested)
                    {
                        message.SenderConnection.Deny();
                        SendServerName(message.SenderConnection);
                        break;
                    }
                    HandleConnectionApproval(message.SenderConnection);
                    break;
                case NetIncomingMessageType.UnconnectedData:
                    // Password probe: the first byte is read in every case, and a reply goes out
                    // only when it is 1 and the server has a password; the reply is one bool, and
                    // a correct sender is remembered in knownEndPoints.
                    if (message.ReadByte() == 1 && !string.IsNullOrEmpty(Access.Password))
                    {
                        bool correct = message.ReadString() == Access.Password;
                        if (correct)
                        {
                            knownEndPoints.Add(message.SenderEndPoint);
                        }
                        NetOutgoingMessage reply = Server.CreateMessage();
                        reply.Write(correct);
                        Server.SendUnconnectedMessage(reply, message.SenderEndPoint);
                    }
                    break;
                case NetIncomingMessageType.StatusChanged:
                {
                    NetConnectionStatus status = (NetConnectionStatus)message.ReadByte();
                    // On connect, the hail is rewound to its start and read as a name followed by
                    // a bool before the player is added and the master is updated.
                    if (status == NetConnectionStatus.Connected && message.SenderConnection.RemoteHailMessage != null)
                    {
                        NetIncomingMessage hail = message.SenderConnection.RemoteHailMessage;
                        hail.Position = 0;
                        string name = hail.ReadString();
                        bool isPreorderOwner = hail.ReadBoolean();
                        AddPlayer(name, isPreorderOwner, message);
                        RegisterWithMasterServer();
                    }
                    else if (status == NetConnectionStatus.Disconnected)
                    {
                        // On disconnect, only the first still-connected player on that connection
                        // is reset; the master is updated either way.
                        foreach (RemotePlayer player in roundManager.players.Values)
                        {
                            if (player.Connection == message.SenderConnection && player.StillConnected)
                            {
                                ResetPlayer(player.PlayerId);
                                break;
                            }
                        }
                        RegisterWithMasterServer();
                    }
                    break;
                }
                case NetIncomingMessageType.ConnectionLatencyUpdated:
                    // A new latency value for a connection triggers a ping message for each player
                    // on it.
                    foreach (RemotePlayer player in roundManager.players.Values)
                    {
                        if (player.Connection == message.SenderConnection)
                        {
                            roundManager.SendPing(player);
                        }
                    }
                    break;
                case NetIncomingMessageType.Data:
                    HandleDataMessage(message);
                    break;
                case NetIncomingMessageType.VerboseDebugMessage:
                case NetIncomingMessageType.DebugMessage:
                case NetIncomingMessageType.WarningMessage:
                case NetIncomingMessageType.ErrorMessage:
                    Log.BufferInfo(message.ReadString());
                    break;
            }
            // With message recycling turned on, the message goes back to Lidgren's pool and must
            // not be used after this line.
            Server.Recycle(message);
        }
    }

    // A client message: kind, the sender's player index, then the fields (protocol.md section 4.3).
    private void HandleDataMessage(NetIncomingMessage message)
    {
        // Connections flagged by ReceiveFire are ignored entirely.
        if (Connections.Contains(message.SenderConnection))
        {
            return;
        }
        MessageType kind = (MessageType)message.ReadByte();
        byte index = message.ReadByte();
        // The index must belong to a known player using the same connection, so a client cannot
        // send messages as another player.
        if (!roundManager.players.ContainsKey(index) || roundManager.players[index].Connection != message.SenderConnection)
        {
            return;
        }
        RemotePlayer player = roundManager.players[index];
        UpdateLastSeen(index);
        switch (kind)
        {
            case MessageType.PlayerState:
            {
                // x, y and z are half-precision float bits relative to the world centre; the bits
                // 0x3C00 decode to 1.0, which gives a position one unit from the centre on that
                // axis.
                ushort x = message.ReadUInt16();
                ushort y = message.ReadUInt16();
                ushort z = message.ReadUInt16();
                byte orientation = message.ReadByte();
                byte elevation = message.ReadByte();
                // Only an actual change updates the player and sets SendExtendedInfo, so unchanged
                // positions are not sent out again.
                if (player.Level != x || player.Tier != y || player.Rank != z || player.Flags != orientation || player.Facing != elevation)
                {
                    player.Level = x;
                    player.Tier = y;
                    player.Rank = z;
                    player.Flags = orientation;
                    player.Facing = elevation;
                    player.Position = new Vector3(new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle { PackedValue = x }.ToSingle() + WorldManager.WorldCenter.X,
                        new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle { PackedValue = y }.ToSingle() + WorldManager.WorldCenter.Y,
                        new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle { PackedValue = z }.ToSingle() + WorldManager.WorldCenter.Z);
                    player.Yaw = GameState2.ByteToAngle(orientation);
                    player.SendExtendedInfo = true;
                }
                byte animation = message.ReadByte();
                byte direction = message.ReadByte();
                // The class and the second byte are stored, and SendClassData set, only when
                // either differs from what is held.
                if (player.GetClassIndex() != animation || player.Rank2 != direction)
                {
                    player.SetClass(animation);
                    player.Rank2 = direction;
                    player.SendClassData = true;
                }
                // The weapon is sent either as a custom id (flag true, uint) or as a built-in
                // weapon byte; switching between the two kinds always counts as a change.
                if (message.ReadBoolean())
                {
                    uint customWeapon = message.ReadUInt32();
                    if (!player.HasAmmoOverride || player.AmmoOverride != customWeapon)
                    {
                        player.AmmoOverride = customWeapon;
                        player.HasAmmoOverride = true;
                        player.SendWeaponData = true;
                    }
                }
                else
                {
                    byte weapon = message.ReadByte();
                    if (player.HasAmmoOverride || player.TeamSlot != weapon)
                    {
                        player.TeamSlot = weapon;
                        player.HasAmmoOverride = false;
                        player.SendWeaponData = true;
                    }
                }
                player.Render((float)NetTime.Now);
                break;
            }
            case MessageType.ItemAdd:
            {
                // The MonsterActor constructor reads the item fields from the message; items sent
                // while not playing and without ForceSync are read and then dropped.
                MonsterActor item = new MonsterActor(index, message, this);
                item.IsMarked = message.ReadBoolean();
                if (roundManager.State == MatchPhase.Playing || ForceSync)
                {
                    roundManager.Ticker.Register(item);
                }
                break;
            }
            case MessageType.ItemRemove:
                roundManager.Ticker.Unregister(message.ReadInt16());
                break;
            case MessageType.ItemUpdate:
                // The message holds item entries until its end; an unknown id has its 11 state
                // bytes skipped so the next id is read from the right bit position, which relies
                // on each entry being 11 bytes after its id.
                while (message.Position != message.LengthBits)
                {
                    short itemId = message.ReadInt16();
                    if (roundManager.Ticker.ContainsKey(itemId))
                    {
                        roundManager.Ticker[itemId].ReadState(message);
                    }
                    else
                    {
                        message.ReadBytes(11);
                    }
                }
                break;
            case MessageType.Death:
            {
                // Only the cause is required; killer and weapon follow only when bits remain, and
                // 255 stands for none, as does a custom id of 0.
                byte cause = message.ReadByte();
                byte killer = 255;
                byte weapon = 255;
                bool isCustom = false;
                uint customWeapon = 0;
                if (message.Position != message.LengthBits)
                {
                    killer = message.ReadByte();
                    isCustom = message.ReadBoolean();
                    if (isCustom)
                    {
                        customWeapon = message.ReadUInt32();
                    }
                    else
                    {
                        weapon = message.ReadByte();
                    }
                }
                // The order is: record the event, handle the death, credit the kill (no killer
                // when 255 or unknown), then count lives, which may end the game.
                deaths.Add(new DeathEvent { Major = index, Minor = cause, Patch = killer, Build = weapon, IsStable = isCustom, Revision = customWeapon });
                PlayerDied(index, player);
                roundManager.RegisterKill(killer != 255 && roundManager.players.ContainsKey(killer) ? roundManager.players[killer] : null, player, null);
                CheckLives(player);
                break;
            }
            case MessageType.FlagCapture:
                roundManager.RegisterKill(player, null, null);
                break;
            case MessageType.Kicked:
            {
                // Only a sender whose upper-cased name passes IsAdmin can reset another known
                // player.
                byte kicked = message.ReadByte();
                if (IsAdmin(player.Name.ToUpperInvariant()) && roundManager.players.ContainsKey(kicked))
                {
                    ResetPlayer(kicked);
                }
                break;
            }
            case MessageType.Locked:
                player.IsSprinting = message.ReadBoolean();
                isDisposed = true;
                break;
            case MessageType.Team:
            {
                // A request is dropped if it asks for solo in team mode or for red or blue without
                // teams, if the player is locked, or if teams are randomized and the player is
                // already off the spectator team.
                Team newTeam = (Team)message.ReadByte();
                LoadoutData raceTeam = (LoadoutData)message.ReadByte();
                bool forceJoin = message.ReadBoolean();
                bool teams = GameState.Session.IsEnabledForMode();
                if ((teams && newTeam == Team.XYZ_Solo) || (!teams && (newTeam == Team.XYZ_Red || newTeam == Team.XYZ_Blue)) || player.IsSprinting
                    || (GameState.Session.RandomizedTeams && teams && player.CurrentTeam != Team.XYZ_Spectator))
                {
                    break;
                }
                if (teams && newTeam != Team.XYZ_Spectator)
                {
                    // A team that already has 8 connected members refuses new players.
                    int teamCount = 0;
                    foreach (RemotePlayer other in roundManager.players.Values)
                    {
                        if (other.StillConnected && other.CurrentTeam == newTeam)
                        {
                            teamCount++;
                        }
                    }
                    if (teamCount >= 8)
                    {
                        break;
                    }
                }
                // In the lobby, or with forceJoin, the team changes at once; a spectator joining
                // mid-game keeps its team for now but gets a respawn due at the current time. In
                // every case the requested team and loadout are stored as pending.
                if (roundManager.State == MatchPhase.Lobby || forceJoin)
                {
                    player.CurrentTeam = newTeam;
                    TeamsAssigned = true;
                }
                else if (player.CurrentTeam == Team.XYZ_Spectator)
                {
                    player.RespawnPending = true;
                    player.Health = (float)uptime.Elapsed.TotalSeconds;
                }
                player.PendingTeam = newTeam;
                player.Loadout = raceTeam;
                break;
            }
            case MessageType.Enter:
            {
                short itemId = message.ReadInt16();
                bool passenger = message.ReadBoolean();
                if (roundManager.Ticker.ContainsKey(itemId))
                {
                    // A request is refused when the player already has a seat or a waiting seat in
                    // any item; a Flag item does not count when the new request is as a passenger.
                    bool alreadyInItem = false;
                    foreach (MonsterActor vehicle in roundManager.Ticker.Values)
                    {
                        if ((vehicle.Seat == index || vehicle.WaitingSeats.Contains(index)) && (vehicle.Kind != CreatureKind.Flag || !passenger))
                        {
                            alreadyInItem = true;
                            break;
                        }
                    }
                    if (!alreadyInItem)
                    {
                        roundManager.Ticker[itemId].TryClaim(index, passenger);
                    }
                }
                break;
            }
            case MessageType.Exit:
            {
                short itemId = message.ReadInt16();
                if (roundManager.Ticker.ContainsKey(itemId))
                {
                    roundManager.Ticker[itemId].Release(index);
                }
                else
                {
                    // For an unknown item, SendExit still sends the exit so the client is not left
                    // inside it.
                    MonsterActor.SendExit(itemId, index, this);
                }
                break;
            }
            case MessageType.CustomGunList:
                // A non-empty list is stored, rebroadcast with the owner index, and every other
                // connected player is marked as owing a download confirmation. For example, with
                // players 1, 2 and 3 connected and player 2 sending, player 2 is added to the
                // pending lists of players 1 and 3.
                if (message.Position != message.LengthBits)
                {
                    List<uint> guns = new List<uint>();
                    NetOutgoingMessage gunList = Server.CreateMessage();
                    gunList.Write((byte)MessageType.CustomGunList);
                    gunList.Write(index);
                    while (message.Position != message.LengthBits)
                    {
                        uint gun = message.ReadUInt32();
                        guns.Add(gun);
                        gunList.Write(gun);
                    }
                    lock (gunIdsByPlayer)
                    {
                        gunIdsByPlayer[index] = guns;
                    }
                    foreach (RemotePlayer other in roundManager.players.Values)
                    {
                        if (other.StillConnected && other.PlayerId != index)
                        {
                            if (!sentGunKeys.ContainsKey(other.PlayerId))
                            {
                                sentGunKeys.Add(other.PlayerId, new List<byte>());
                            }
                            sentGunKeys[other.PlayerId].Add(index);
                        }
                    }
                    Broadcast(MessageType.CustomGunList, gunList, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
                }
                else if (!sentGunKeys.ContainsKey(index) || sentGunKeys[index].Count == 0)
                {
                    player.GunsSyncd = true;
                    if (roundManager.State == MatchPhase.Playing && player.DataIsSyncd)
                    {
                        SyncJoiningPlayer(index);
                    }
                }
                break;
            case MessageType.ConfirmGunDownload:
            {
                byte owner = message.ReadByte();
                bool passed = message.ReadBoolean();
                if (sentGunKeys.ContainsKey(index))
                {
                    // The owner is taken off this player's pending list; a failed download
                    // disconnects the player, while the last successful confirmation marks the
                    // guns as synced.
                    sentGunKeys[index].Remove(owner);
                }
                if (!passed)
                {
                    player.Connection.Disconnect(string.Empty);
                }
                else if (sentGunKeys.ContainsKey(index) && sentGunKeys[index].Count == 0)
                {
                    player.GunsSyncd = true;
                    if (roundManager.State == MatchPhase.Playing && player.DataIsSyncd)
                    {
                        SyncJoiningPlayer(index);
                    }
                }
                break;
            }
            case MessageType.CustomSkinList:
                if (message.Position != message.LengthBits)
                {
                    // Skins are stored and rebroadcast like guns, but no download confirmation is
                    // tracked for them.
                    List<uint> skins = new List<uint>();
                    NetOutgoingMessage skinList = Server.CreateMessage();
                    skinList.Write((byte)MessageType.CustomSkinList);
                    skinList.Write(index);
                    while (message.Position != message.LengthBits)
                    {
                        uint skin = message.ReadUInt32();
                        skins.Add(skin);
                        skinList.Write(skin);
                    }
                    skinIdsByPlayer[index] = skins;
                    Broadcast(MessageType.CustomSkinList, skinList, Server.Connections, NetDeliveryMethod.ReliableOrdered, 7);
                }
                break;
            case MessageType.Sound:
            {
                byte sound = message.ReadByte();
                roundManager.SendCommand(index, sound, message.ReadBoolean());
                break;
            }
            case MessageType.Flags:
                player.HasJetpack = message.ReadBoolean();
                player.HasShield = message.ReadBoolean();
                bool frozen = message.ReadBoolean();
                // When the frozen flag goes from true to false, RespawnTime is set to 1.5 seconds
                // after now.
                if (!frozen && player.HasRadar)
                {
                    player.RespawnTime = (float)uptime.Elapsed.TotalSeconds + 1.5f;
                }
                player.HasRadar = frozen;
                player.HasNightVision = message.ReadBoolean();
                player.HasArmor = message.ReadBoolean();
                player.HasMedkit = message.ReadBoolean();
                player.HasExtraAmmo = message.ReadBoolean();
                player.IsFrozen = true;
                break;
            case MessageType.SkinChange:
                // A custom skin is sent as a uint id, a built-in skin as one byte;
                // SkinChangePending marks the change for broadcast.
                player.HasCustomSkin = message.ReadBoolean();
                if (player.HasCustomSkin)
                {
                    player.CustomSkinId = message.ReadUInt32();
                }
                else
                {
                    player.SkinId = message.ReadByte();
                }
                player.SkinChangePending = true;
                break;
            case MessageType.ServerDied:
                isClosing = true;
                break;
            case MessageType.Names:
                player.Name = message.ReadString();
                break;
            case MessageType.Chat:
            {
                string text = message.ReadString();
                LogPlayerEvent(index, text, message.ReadBoolean());
                break;
            }
            case MessageType.Ready:
            {
                // While waiting for players, only ready true is accepted, so a player cannot take
                // it back; accepted changes are recorded in byteListA.
                bool ready = message.ReadBoolean();
                if (!waitingForPlayers || ready)
                {
                    player.IsPerkActive = ready;
                    byteListA.Add(index);
                }
                if (waitingForPlayers)
                {
                    // Every entry in players is checked, connected or not; once all are ready the
                    // match is reset and started with the stored requester and map.
                    bool allReady = true;
                    foreach (RemotePlayer other in roundManager.players.Values)
                    {
                        if (!other.IsPerkActive)
                        {
                            allReady = false;
                        }
                    }
                    if (allReady)
                    {
                        ResetMatch(roundManager.GameId, unassignedTeam, defaultMapId);
                    }
                }
                break;
            }
            case MessageType.ChooseInitialClass:
                // Choosing a class also carries the skin, custom or built-in, and answers with the
                // class choices.
                player.ChooseInitialClass = true;
                player.HasCustomSkin = message.ReadBoolean();
                if (player.HasCustomSkin)
                {
                    player.CustomSkinId = message.ReadUInt32();
                }
                else
                {
                    player.SkinId = message.ReadByte();
                }
                SendClassChoices(index);
                break;
            case MessageType.Map:
            {
                uint mapId = message.ReadUInt32();
                LoadMap(mapId, message.ReadString());
                break;
            }
            case MessageType.EmptyMap:
                // The empty-map parameters are read in wire order: width, version, then three
                // flags.
                AllowWeapons = true;
                Options = ColorChoice.None;
                MapWidth = message.ReadUInt32();
                CurrentVersion = message.ReadUInt32();
                HasPlayers = message.ReadBoolean();
                AllowBuilds = message.ReadBoolean();
                AllowVehicles = message.ReadBoolean();
                MapChanged = true;
                break;
            case MessageType.RandomTerrain:
                AllowWeapons = false;
                Options = (ColorChoice)message.ReadByte();
                MapWidth = message.ReadUInt32();
                CurrentVersion = message.ReadUInt32();
                HasPlayers = message.ReadBoolean();
                optionIndex = message.ReadInt32();
                MapChanged = true;
                break;
            case MessageType.GameSettings:
                // C# evaluates arguments from left to right, so the reads follow the wire order of
                // the fields; the order of arguments must match ApplyGameMode's parameters
                // exactly.
                ApplyGameMode((GameMode)message.ReadByte(), message.ReadInt32(), message.ReadBoolean(), message.ReadInt32(), message.ReadInt32(), message.ReadInt32(),
                    message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadInt32(),
                    message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(),
                    message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(), message.ReadBoolean(),
                    message.ReadInt32(), message.ReadFloat(), message.ReadFloat(), message.ReadBoolean(), message.ReadInt32(), message.ReadFloat(), message.ReadBoolean());
                GameSettings2 settings = GameState.Session;
                // Three optional pairs follow: each flag, stored by the assignment inside the
                // condition, selects whether a uint or a one-byte value comes next.
                if (settings.IsPaused = message.ReadBoolean())
                {
                    settings.Seed = message.ReadUInt32();
                }
                else
                {
                    settings.Rank = (AcquisitionMethod)message.ReadByte();
                }
                if (settings.HasSeed = message.ReadBoolean())
                {
                    settings.ElapsedTicks = message.ReadUInt32();
                }
                else
                {
                    settings.SecondaryRank = (AcquisitionMethod)message.ReadByte();
                }
                if (settings.IsFinished = message.ReadBoolean())
                {
                    settings.Score = message.ReadUInt32();
                }
                else
                {
                    settings.Tier = (AcquisitionMethod)message.ReadByte();
                }
                break;
            case MessageType.HostRequestsStart:
            {
                long gameId = message.ReadInt64();
                // The sender's index becomes the requester for ResetMatch, together with the game
                // id and map id from the message.
                ResetMatch(gameId, index, message.ReadUInt32());
                break;
            }
            case MessageType.DataSyncRequest:
                // Queued for ProcessJoinQueue with the sender as Tag and the requested map id as
                // Id.
                pendingJoins.Add(new IdentifiedRecord(index, message.ReadUInt32()));
                break;
            case MessageType.DataSyncSend:
                ReceiveMapChunk(message);
                break;
            case MessageType.DataSyncEnd:
                // Map data and guns are synced separately; whichever finishes second brings a
                // player into an already running match.
                player.DataIsSyncd = true;
                if (roundManager.State == MatchPhase.Playing && player.GunsSyncd)
                {
                    SyncJoiningPlayer(index);
                }
                break;
            case MessageType.FlagMessage:
            {
                byte flagEvent = message.ReadByte();
                SendFlagMessage(flagEvent, message.ReadInt16());
                break;
            }
            case MessageType.GameItemUsed:
                RelayItemUse(message);
                break;
            case MessageType.ActivatePerk:
                // Activations are recorded as a pair (sender in payloadA, perk in byteListC) at
                // the same position, and the perk is added to the player's queue; deactivations
                // use the other pair of lists.
                payloadA.Add(index);
                byteListC.Add(message.ReadByte());
                player.PerkQueue.Add(byteListC[byteListC.Count - 1]);
                break;
            case MessageType.DeactivatePerk:
                deactivatedPlayers.Add(index);
                deactivatedPerkIds.Add(message.ReadByte());
                player.PerkQueue.Remove(deactivatedPerkIds[deactivatedPerkIds.Count - 1]);
                break;
            case MessageType.Fire:
                ReceiveFire(index, player, message);
                break;
            case MessageType.KillHookshot:
                // A hookshot kill is sent on as a locked shot entry and clears the player's model.
                shots.Add(new ChatEntry { Kind = index, IsLocked = true });
                player.Model = PlayerModel.XYZ_None;
                break;
            case MessageType.Explode:
            {
                // A solid explosion carries a custom uint and gets variant 255; otherwise a
                // variant byte follows.
                ExplosionEvent explosion = new ExplosionEvent { Layer = index, X = message.ReadInt16(), Y = message.ReadInt16(), Z = message.ReadInt16(), Rotation = message.ReadByte(), IsSolid = message.ReadBoolean() };
                if (explosion.IsSolid)
                {
                    explosion.Flags = message.ReadUInt32();
                    explosion.Variant = 255;
                }
                else
                {
                    explosion.Variant = message.ReadByte();
                }
                explosion.Left = message.ReadUInt16();
                explosion.Top = message.ReadUInt16();
                explosion.Right = message.ReadUInt16();
                // ReadTime converts the sender's timestamp to local time; subtracting half the
                // round trip estimates when the explosion happened on this host's clock.
                explosion.Scale = (float)message.ReadTime(false) - message.SenderConnection.AverageRoundtripTime / 2f;
                explosion.Count = message.ReadUInt16();
                ItemDefinition weapon = WeaponFor(explosion.IsSolid, explosion.Flags, explosion.Variant);
                GameTime now = new GameTime(uptime.Elapsed, TimeSpan.Zero);
                // C4 detonates the placed charge; any other weapon explodes at the sent offset
                // from the world centre.
                if (weapon.Kind == WeaponKind.C4)
                {
                    ProjectileManager.DetonateChargeWithEffect(index, explosion, now);
                }
                else
                {
                    Projectile.Explode(new Vector3(explosion.X + WorldManager.WorldCenter.X, explosion.Y + WorldManager.WorldCenter.Y, explosion.Z + WorldManager.WorldCenter.Z), index, explosion.Rotation, weapon,
                        explosion.Left, explosion.Top, explosion.Right, explosion.Count, 0xFFFF, explosion.Scale, true, false, now);
                }
                break;
            }
            case MessageType.Kill:
            {
                // The sender is the victim; Green is the killer index, Blue a second player index
                // (255 for none), and the weapon is a custom uint or a byte with Alpha 255.
                KeyframeData kill = new KeyframeData { Red = index, Green = message.ReadByte(), Blue = message.ReadByte(), Flags = message.ReadByte(), IsSet = message.ReadBoolean() };
                if (kill.IsSet)
                {
                    kill.Stamp = message.ReadUInt32();
                    kill.Alpha = 255;
                }
                else
                {
                    kill.Alpha = message.ReadByte();
                }
                kills.Add(kill);
                // The kill is credited before the death is handled and lives are counted, as in
                // the Death handler.
                roundManager.RegisterKill(roundManager.players[kill.Green], player, kill.Blue == 255 ? null : roundManager.players[kill.Blue]);
                PlayerDied(index, player);
                CheckLives(player);
                break;
            }
            case MessageType.Score:
                // Score only counts in Onslaught; for any other mode the read position jumps to
                // the end, skipping the rest of the message.
                if ((GameMode)message.ReadByte() == GameMode.Onslaught)
                {
                    player.ObjectiveCount += message.ReadInt32();
                    player.Cooldown += message.ReadByte();
                    TimerPending = true;
                }
                else
                {
                    message.Position = message.LengthBits;
                }
                break;
            case MessageType.Resources:
                // Blue team deltas go to PlayerIndex and all others to ResourceTotal, never below
                // 0: 30 plus -50 gives 0.
                if (player.CurrentTeam == Team.XYZ_Blue)
                {
                    roundManager.PlayerIndex = Math.Max(0, roundManager.PlayerIndex + message.ReadInt32());
                }
                else
                {
                    roundManager.ResourceTotal = Math.Max(0, roundManager.ResourceTotal + message.ReadInt32());
                }
                pendingFlush = true;
                break;
            case MessageType.Frozen:
            {
                byte freezer = message.ReadByte();
                player.HasRadar = true;
                player.IsFrozen = true;
                // Freezing yourself, or a freeze with no freezer (255), credits no one; otherwise
                // the freezer gets a kill, and in Meteor Survival 10 points, or 2 when already
                // eliminated or spectating.
                if (freezer != index && freezer != 255)
                {
                    roundManager.players[freezer].Kills++;
                    frozenPlayers.Add(new Tuple<byte, byte>(index, freezer));
                    if (GameState.Session.Mode == GameMode.MeteorSurvival)
                    {
                        roundManager.players[freezer].ObjectiveCount += roundManager.Eliminated.Contains(freezer) || roundManager.players[freezer].CurrentTeam == Team.XYZ_Spectator ? 2 : 10;
                    }
                }
                TimerPending = true;
                break;
            }
            case MessageType.ForceStart:
            {
                // The sender is stored as requester together with the game id and map, the
                // ten-second abandon countdown starts, and every client is told.
                unassignedTeam = index;
                roundManager.GameId = message.ReadInt64();
                defaultMapId = message.ReadUInt32();
                waitingForPlayers = true;
                countdownSeconds = 0;
                abandonClock.Reset();
                abandonClock.Start();
                NetOutgoingMessage forceStart = Server.CreateMessage();
                forceStart.Write((byte)MessageType.ForceStart);
                Broadcast(MessageType.ForceStart, forceStart, Server.Connections, NetDeliveryMethod.ReliableOrdered, 5);
                break;
            }
            case MessageType.Checkpoint:
            {
                player.SpawnTimerTicks = message.ReadInt32();
                player.SpawnDelayTicks = message.ReadInt32();
                player.IsSpawnQueued = message.ReadBoolean();
                // The checkpoint time is taken from the message when its flag is set, otherwise
                // from the current match clock.
                player.SpawnTimer = message.ReadBoolean() ? message.ReadFloat() : (float)roundManager.FreeBuildTimer.Elapsed.TotalSeconds;
                NetOutgoingMessage checkpoint = Server.CreateMessage();
                checkpoint.Write((byte)MessageType.Checkpoint);
                checkpoint.Write(index);
                // The rebroadcast writes the timer before the queued flag, the reverse of the
                // incoming order.
                checkpoint.Write(player.SpawnTimerTicks);
                checkpoint.Write(player.SpawnDelayTicks);
                checkpoint.Write(player.SpawnTimer);
                checkpoint.Write(player.IsSpawnQueued);
                Broadcast(MessageType.Checkpoint, checkpoint, Server.Connections, NetDeliveryMethod.ReliableOrdered, 12);
                break;
            }
            case MessageType.TrebuchetSection:
            {
                Team team = (Team)message.ReadByte();
                bool finished = message.ReadBoolean();
                // The result is stored back into the round manager, so the update takes effect
                // whether TeamScore is a value or a reference type.
                if (team == Team.XYZ_Red)
                {
                    roundManager.RedSiege = SectionDone(team, roundManager.RedSiege, finished);
                }
                else
                {
                    roundManager.BlueSiege = SectionDone(team, roundManager.BlueSiege, finished);
                }
                break;
            }
            case MessageType.ClassOverride:
                // The override list is replaced as a whole; each entry is a name, primary weapon
                // (custom uint or kind byte), secondary, melee, two grenades, gear, class, skin
                // and three equipment indexes into GameSession.Equipments.
                GameState.Session.ClassOverrides.Clear();
                while (message.Position != message.LengthBits)
                {
                    ClassLoadout loadout = new ClassLoadout(message.ReadString());
                    if (loadout.HasCustomWeapon = message.ReadBoolean())
                    {
                        loadout.CustomWeaponId = message.ReadUInt32();
                    }
                    else
                    {
                        loadout.PrimaryWeapon = (WeaponKind)message.ReadByte();
                    }
                    loadout.SecondaryWeapon = (WeaponKind)message.ReadByte();
                    loadout.MeleeWeapon = (WeaponKind)message.ReadByte();
                    loadout.Grenades[0] = (GrenadeKind)message.ReadByte();
                    loadout.Grenades[1] = (GrenadeKind)message.ReadByte();
                    loadout.Gear = (ClassKind)message.ReadByte();
                    loadout.PlayerClass = (ItemDataSource)message.ReadByte();
                    if (loadout.HasCustomSkin = message.ReadBoolean())
                    {
                        loadout.CustomSkinId = message.ReadUInt32();
                    }
                    else
                    {
                        loadout.Skin = (AcquisitionMethod)message.ReadByte();
                    }
                    loadout.Equipment[0] = GameSession.Equipments[message.ReadByte()];
                    loadout.Equipment[1] = GameSession.Equipments[message.ReadByte()];
                    loadout.Equipment[2] = GameSession.Equipments[message.ReadByte()];
                    GameState.Session.ClassOverrides.Add(loadout);
                }
                break;
            case MessageType.PlayerClass:
                player.Body = GameState2.ClassDefinitions[message.ReadByte()];
                player.Skeleton = GameState2.TradeDefinitions[message.ReadByte()];
                break;
            case MessageType.AdminCommand:
                ReceiveAdminCommand(player, message);
                break;
            case MessageType.Build:
                // Entries are grouped per chunk column: cellX, cellZ, a count, then count times
                // four bytes. The position byte holds local x in its high nibble and z in its low
                // one, so 0x3A in column cellX 2 gives x = 3 + 2 * Chunk.ChunkSize.X and local z
                // 10.
                while (message.Position < message.LengthBits)
                {
                    short cellX = message.ReadInt16();
                    short cellZ = message.ReadInt16();
                    byte count = message.ReadByte();
                    for (int i = 0; i < count; i++)
                    {
                        byte position = message.ReadByte();
                        byte y = message.ReadByte();
                        byte type = message.ReadByte();
                        byte flags = message.ReadByte();
                        // A type of 255 is skipped and records no block change.
                        if (type < 255)
                        {
                            BlockState block = new BlockState((WeldaVo.Guncraft.model.BlockType)type);
                            block.flags = flags;
                            RecordBlockChange(block, new GridPoint((uint)((position >> 4) + cellX * Chunk.ChunkSize.X), y, (uint)((position & 0xF) + cellZ * Chunk.ChunkSize.Z)));
                        }
                    }
                }
                break;
        }
    }

    // Death and Kill: respawn timer, Onslaught's growing delay, survival death order and Meteor score.
    private void PlayerDied(byte index, RemotePlayer player)
    {
        GameMode mode = GameState.Session.Mode;
        // FreeBuild respawns at once; other modes store the due time in Health, for example 100 s
        // of uptime plus a 3000 ms delay gives 103.
        if (mode == GameMode.FreeBuild)
        {
            player.Respawn((float)uptime.Elapsed.TotalSeconds);
        }
        else
        {
            player.Health = (float)uptime.Elapsed.TotalSeconds + GameState.Session.RespawnDelays[(byte)mode] / 1000f;
            player.RespawnPending = true;
        }
        if (mode == GameMode.Onslaught)
        {
            // RespawnDelays[6] grows by one second on every death in Onslaught.
            GameState.Session.RespawnDelays[6] += 1000;
        }
        roundManager.SpleefAlive.Remove(index);
        // Survival modes record the order of deaths, each player once, but not during the IsEnding
        // phase.
        if ((mode == GameMode.LavaSurvival || mode == GameMode.HideAndACeek || mode == GameMode.MeteorSurvival) && !roundManager.IsEnding && !roundManager.Eliminated.Contains(index))
        {
            roundManager.Eliminated.Add(index);
        }
        if (mode == GameMode.MeteorSurvival)
        {
            // Points grow with the number eliminated so far: the third player in the list gets 5 *
            // 2 = 10.
            player.ObjectiveCount += 5 * (roundManager.Eliminated.Count - 1);
            TimerPending = true;
        }
    }

    // With lives, the game is over when one side (or one player) is left.
    private void CheckLives(RemotePlayer player)
    {
        if (GameState.Session.StartingLives > 0)
        {
            // SpawnPointIndex counts lives; a count is taken only when it reaches exactly 0.
            player.SpawnPointIndex--;
            if (player.SpawnPointIndex == 0)
            {
                int alive = 0;
                int aliveRed = 0;
                int aliveBlue = 0;
                foreach (RemotePlayer other in roundManager.players.Values)
                {
                    // Only connected, non-spectator players with lives left count as alive.
                    if (other.SpawnPointIndex <= 0 || !other.StillConnected || other.CurrentTeam == Team.XYZ_Spectator)
                    {
                        continue;
                    }
                    if (other.CurrentTeam == Team.XYZ_Red)
                    {
                        aliveRed++;
                    }
                    else if (other.CurrentTeam == Team.XYZ_Blue)
                    {
                        aliveBlue++;
                    }
                    else
                    {
                        alive++;
                    }
                }
                // With teams, the game ends when red or blue has nobody alive; without teams, when
                // one player or none is left.
                if ((GameState.Session.IsEnabledForMode() && (aliveBlue == 0 || aliveRed == 0)) || (!GameState.Session.IsEnabledForMode() && alive <= 1))
                {
                    roundManager.EndGame(true);
                }
            }
        }
    }

    // Fire: a shot far ahead of the host's clock marks a cheater; else each shot is relayed and flown here as the owner's.
    private void ReceiveFire(byte index, RemotePlayer player, NetIncomingMessage message)
    {
        // A timestamp more than 10 seconds ahead of the local clock flags the sender: its position
        // is zeroed, its connection joins Connections, control passes on if it held it, and it is
        // marked as synced so it does not hold up the round start.
        if ((float)message.ReadTime(false) - NetTime.Now > 10)
        {
            ushort zero = new Microsoft.Xna.Framework.Graphics.PackedVector.HalfSingle(0f).PackedValue;
            player.Level = zero;
            player.Tier = zero;
            player.Rank = zero;
            player.SendExtendedInfo = true;
            Connections.Add(message.SenderConnection);
            if (index == GameState.CurrentStage)
            {
                roundManager.ElectControllingPlayer();
            }
            player.DataIsSyncd = true;
            // The rest of the message is skipped by moving the read position to its end.
            message.Position = message.LengthBits;
            return;
        }
        while (message.Position != message.LengthBits)
        {
            // Each shot entry holds origin, direction, a custom id or a weapon byte, a flag, a
            // shot index, two floats and a timestamp shifted by half the round trip.
            ChatEntry shot = new ChatEntry { Kind = index };
            shot.MinBounds = new Vector3(message.ReadFloat(), message.ReadFloat(), message.ReadFloat());
            shot.MaxBounds = new Vector3(message.ReadFloat(), message.ReadFloat(), message.ReadFloat());
            if (shot.IsVisible = message.ReadBoolean())
            {
                shot.Id = message.ReadUInt32();
                shot.Team = 255;
            }
            else
            {
                shot.Team = message.ReadByte();
            }
            shot.IsActive = message.ReadBoolean();
            shot.Index = message.ReadUInt16();
            shot.Width = message.ReadFloat();
            shot.Height = message.ReadFloat();
            shot.Depth = (float)message.ReadTime(false) - message.SenderConnection.AverageRoundtripTime / 2f;
            shots.Add(shot);
            // C4 shots are kept per owner by shot index; a repeated index keeps the first entry.
            if (shot.Team == (byte)WeaponKind.C4)
            {
                if (!roundManager.loadouts.ContainsKey(index))
                {
                    roundManager.loadouts.Add(index, new Dictionary<ushort, ChatEntry>());
                }
                if (!roundManager.loadouts[index].ContainsKey(shot.Index))
                {
                    roundManager.loadouts[index].Add(shot.Index, shot);
                }
            }
            ItemDefinition weapon = WeaponFor(shot.IsVisible, shot.Id, shot.Team);
            // Stride projectiles are spread on a circle around the direction, for example 8 for a
            // Stride of 8; weapons with Repeat set or Visible unset spawn just the first one.
            for (int i = 0; i < weapon.SpawnInfo.Stride; i++)
            {
                ProjectileManager.CreateProjectile(shot.MinBounds, GameState2.GetCircularPosition(i, weapon.SpawnInfo.Stride, shot.MaxBounds), weapon, shot.IsActive, shot.Width, shot.Height, shot.Depth, player, shot.Index);
                if (weapon.SpawnInfo.Repeat || !weapon.SpawnInfo.Visible)
                {
                    break;
                }
            }
        }
    }

    // A custom gun (the assault rifle when it is gone), else a built-in weapon.
    private static ItemDefinition WeaponFor(bool isCustom, uint customId, byte id)
    {
        if (!isCustom)
        {
            // A built-in id is the byte cast to WeaponKind.
            return GameState2.WeaponDefinitions[(WeaponKind)id];
        }
        WeaponModel2 custom = GameState2.SkinPackages.Find(customId);
        // A custom gun that is not found or has no Profile falls back to the assault rifle.
        return custom != null && custom.Profile != null ? custom.Profile : GameState2.WeaponDefinitions[WeaponKind.AssaultRifle];
    }

    // TrebuchetSection: a finished section is announced and the next one begins; past the last one the game is over.
    private GameRoundManager.TeamScore SectionDone(Team team, GameRoundManager.TeamScore state, bool finished)
    {
        // Active mirrors the flag; a finished section is announced at its current number, the
        // count grows, and reaching GameState2.ConfigFileNames.Length ends the game. With a length
        // of 3, finishing section 2 raises Points to 3 and ends the game.
        state.Active = finished;
        if (finished)
        {
            SendTrebuchetStatus(team, state.Points, true, true, null);
            state.Points++;
            state.Active = false;
            if (state.Points >= GameState2.ConfigFileNames.Length)
            {
                roundManager.EndGame(true);
            }
        }
        // The status of the current section goes out whether or not one was finished.
        SendTrebuchetStatus(team, state.Points, finished, false, null);
        return state;
    }

    // AdminCommand: ban, kick, promote, vote kick, list admins and bans, demote, unban, status.
    private void ReceiveAdminCommand(RemotePlayer player, NetIncomingMessage message)
    {
        WeldaVo.Guncraft.AdminCommands command = (WeldaVo.Guncraft.AdminCommands)message.ReadByte();
        // Both names are upper-cased so all name comparisons ignore case.
        string name = message.ReadString().ToUpperInvariant();
        string senderName = player.Name.ToUpperInvariant();
        switch (command)
        {
            case WeldaVo.Guncraft.AdminCommands.XYZ_Ban:
                // An admin can ban a player who is not an admin: the name is added once to the
                // list shown as Bans (GameState2.ReportedWords), and the case falls through to
                // kick.
                if (IsAdmin(senderName) && !IsAdmin(name))
                {
                    if (!GameState2.ReportedWords.Contains(name))
                    {
                        GameState2.ReportedWords.Add(name);
                    }
                    SendChatMessage(255, string.Format(WeldaVo.Guncraft.GuncraftResources.GuncraftStrings.HasBeenBanned, name), false, message.SenderConnection);
                }
                goto case WeldaVo.Guncraft.AdminCommands.XYZ_Kick;
            case WeldaVo.Guncraft.AdminCommands.XYZ_Kick:
                if (IsAdmin(senderName) && !IsAdmin(name))
                {
                    // Iterates over a snapshot of the players and resets every one whose
                    // upper-cased name matches.
                    foreach (RemotePlayer other in new List<RemotePlayer>(roundManager.players.Values))
                    {
                        if (other.Name.ToUpperInvariant() == name)
                        {
                            ResetPlayer(other.PlayerId);
                        }
                    }
                }
                break;
            case WeldaVo.Guncraft.AdminCommands.XYZ_Promote:
                if (IsAdmin(senderName) && !IsAdmin(name))
                {
                    AddAdminByName(name);
                    LogPlayerEvent(255, string.Format(WeldaVo.Guncraft.GuncraftResources.GuncraftStrings.PromoteToAdmin, name), false);
                }
                break;
            case WeldaVo.Guncraft.AdminCommands.XYZ_VoteKick:
            {
                // Any player may vote, but admins cannot be voted out; the target must be
                // connected.
                if (IsAdmin(name))
                {
                    break;
                }
                int total = 0;
                RemotePlayer kicked = null;
                foreach (RemotePlayer other in roundManager.players.Values)
                {
                    if (other.StillConnected)
                    {
                        total++;
                        if (other.Name.ToUpperInvariant() == name)
                        {
                            kicked = other;
                        }
                    }
                }
                if (kicked == null)
                {
                    break;
                }
                if (!aliases.ContainsKey(name))
                {
                    aliases.Add(name, new List<string>());
                }
                // Each voter counts once per target; a kick needs at least 51% of connected
                // players. With 5 connected, 2.55 is needed, so 3 votes kick, and the message
                // shows 3 as the target.
                if (!aliases[name].Contains(senderName))
                {
                    aliases[name].Add(senderName);
                    LogPlayerEvent(255, string.Format(WeldaVo.Guncraft.GuncraftResources.GuncraftStrings.VotedToKick + " ({2}/{3})", senderName, name, aliases[name].Count, (int)Math.Ceiling(total * 0.51f)), false);
                }
                if (aliases[name].Count >= total * 0.51f)
                {
                    ResetPlayer(kicked.PlayerId);
                }
                break;
            }
            case WeldaVo.Guncraft.AdminCommands.XYZ_ListAdmins:
                // Any player can list admins; the list shown is GameState2.BannedWords.
                SendChatMessage(255, WeldaVo.Guncraft.GuncraftResources.GuncraftStrings.Admins + ": " + string.Join(", ", GameState2.BannedWords), false, message.SenderConnection);
                break;
            case WeldaVo.Guncraft.AdminCommands.XYZ_ListBans:
                if (IsAdmin(senderName))
                {
                    SendChatMessage(255, WeldaVo.Guncraft.GuncraftResources.GuncraftStrings.Bans + ": " + string.Join(", ", GameState2.ReportedWords), false, message.SenderConnection);
                }
                break;
            case WeldaVo.Guncraft.AdminCommands.XYZ_Demote:
                // Demoting needs an admin sender and a name present in the admin list.
                if (IsAdmin(senderName) && GameState2.BannedWords.Contains(name))
                {
                    RemoveAdminByName(name);
                    LogPlayerEvent(255, string.Format(WeldaVo.Guncraft.GuncraftResources.GuncraftStrings.HasBeenDemoted, name), false);
                }
                break;
            case WeldaVo.Guncraft.AdminCommands.XYZ_Unban:
                if (IsAdmin(senderName) && GameState2.ReportedWords.Contains(name))
                {
                    GameState2.ReportedWords.Remove(name);
                    LogPlayerEvent(255, string.Format(WeldaVo.Guncraft.GuncraftResources.GuncraftStrings.HasBeenUnbanned, name), false);
                }
                break;
            case WeldaVo.Guncraft.AdminCommands.XYZ_Status:
                SendPlayerList(message.SenderConnection);
                break;
        }
    }

    /// <summary>
    /// Drives map transfers: starts the round once all connected players are synced during Loading,
    /// asks the map holder for maps the host lacks, and streams one file at a time to players who
    /// requested it, one chunk call per frame.
    /// </summary>
    private void ProcessJoinQueue()
    {
        if (roundManager.State == MatchPhase.Loading)
        {
            bool allReady = true;
            foreach (RemotePlayer player in roundManager.players.Values)
            {
                if (!player.StillConnected)
                {
                    continue;
                }
                if (!player.DataIsSyncd || !player.GunsSyncd)
                {
                    allReady = false;
                }
            }
            // Disconnected players are ignored; the round starts only when everyone else has map
            // data and guns synced and no map fetch is queued.
            if (allReady && joinQueue.Count == 0)
            {
                joinQueue.Clear();
                pendingJoins.Clear();
                StartRound();
            }
        }
        if (joinQueue.Count > 0)
        {
            // Only the head of joinQueue is worked on: a Pending head triggers a request to the
            // map holder, and a Completed head is removed so the next one can start in a later
            // frame.
            JoinState joinState = joinQueue[0].Link;
            if (joinState == JoinState.Pending)
            {
                RequestNextJoin();
            }
            else if (joinState == JoinState.Completed)
            {
                joinQueue.RemoveAt(0);
            }
        }
        // Walks backwards so removing entries does not shift the indexes still to visit.
        for (int i = pendingJoins.Count - 1; i >= 0; i--)
        {
            if (pendingJoins[i].Link == JoinState.Completed)
            {
                pendingJoins.RemoveAt(i);
            }
        }
        foreach (IdentifiedRecord record in pendingJoins)
        {
            switch (record.Link)
            {
                // A Requested join waits until the host has the file and no other transfer is
                // running, then starts sending it.
                case JoinState.Requested:
                    if (mapNames.ContainsKey(record.Id) && activeVote == null)
                    {
                        record.Link = JoinState.Transferring;
                        activeVote = new FileTransferSender(roundManager.players[record.Tag].Connection, mapNames[record.Id]);
                        activeRequest = record;
                    }
                    break;
                case JoinState.Pending:
                    if (mapNames.ContainsKey(record.Id))
                    {
                        if (activeVote == null)
                        {
                            record.Link = JoinState.Transferring;
                            activeVote = new FileTransferSender(roundManager.players[record.Tag].Connection, mapNames[record.Id]);
                            activeRequest = record;
                        }
                    }
                    else
                    {
                        // When the host lacks the file, the join becomes Requested and a fetch is
                        // queued, unless a fetch for the same map id is already there.
                        record.Link = JoinState.Requested;
                        bool queued = false;
                        foreach (IdentifiedRecord queuedRecord in joinQueue)
                        {
                            if (queuedRecord.Id == record.Id)
                            {
                                queued = true;
                                break;
                            }
                        }
                        if (!queued)
                        {
                            joinQueue.Add(new IdentifiedRecord(record.Tag, record.Id));
                        }
                    }
                    break;
            }
        }
        // SendNextChunk returning true means the transfer is done; the request is marked Completed
        // and the slot is freed for the next one.
        if (activeVote != null && activeVote.SendNextChunk(255))
        {
            activeRequest.Link = JoinState.Completed;
            activeVote = null;
        }
    }

    private void RequestNextJoin()
    {
        // Marks the head as Requested first so the next frame does not ask again, then asks the
        // player at roundManager.MapIndex for the map id on channel 10.
        joinQueue[0].Link = JoinState.Requested;
        NetOutgoingMessage message = Server.CreateMessage();
        message.Write((byte)MessageType.DataSyncRequest);
        message.Write(joinQueue[0].Id);
        SendTo(MessageType.DataSyncRequest, message, roundManager.players[roundManager.MapIndex].Connection, NetDeliveryMethod.ReliableOrdered, 10);
    }

    /// <summary>
    /// Splits connected players into red and blue: locked players keep their team and use up a
    /// slot, spectators use up a slot from the larger side, and everyone else is placed into the
    /// remaining slots.
    /// </summary>
    private void AssignTeams()
    {
        if (isTeamMode)
        {
            int redScore = 0;
            int blueScore = 0;
            int redSlots = 0;
            int blueSlots = 0;
            List<RemotePlayer> ranked = new List<RemotePlayer>();
            foreach (RemotePlayer player in roundManager.players.Values)
            {
                if (player.StillConnected)
                {
                    ranked.Add(player);
                }
            }
            ranked.Sort(default(DescendingRankComparer));
            if (ranked.Count == 0)
            {
                return;
            }
            // With an odd count, the extra slot goes to the side opposite the first ranked
            // player's team: 5 players with a blue leader give red 3 slots and blue 2.
            if (ranked.Count % 2 != 0)
            {
                if (ranked[0].CurrentTeam == Team.XYZ_Blue)
                {
                    redSlots = ranked.Count / 2 + 1;
                    blueSlots = ranked.Count / 2;
                }
                else
                {
                    blueSlots = ranked.Count / 2 + 1;
                    redSlots = ranked.Count / 2;
                }
            }
            else
            {
                redSlots = ranked.Count / 2;
                blueSlots = ranked.Count / 2;
            }
            foreach (RemotePlayer player in ranked)
            {
                if (player.StillConnected)
                {
                    // Locked players who are not solo keep their team, and their TargetIndex is
                    // added to that team's score.
                    if (player.IsSprinting && player.CurrentTeam != Team.XYZ_Solo)
                    {
                        if (player.CurrentTeam == Team.XYZ_Red)
                        {
                            redSlots--;
                            redScore += player.TargetIndex;
                        }
                        if (player.CurrentTeam == Team.XYZ_Blue)
                        {
                            blueSlots--;
                            blueScore += player.TargetIndex;
                        }
                    }
                    else if (player.CurrentTeam == Team.XYZ_Spectator)
                    {
                        if (redSlots > blueSlots)
                        {
                            redSlots--;
                        }
                        else
                        {
                            blueSlots--;
                        }
                    }
                }
            }
            for (int i = 0; i < ranked.Count; i++)
            {
                RemotePlayer player = ranked[i];
                // Players still to place go to the side picked from the scores; if that side has
                // no slots left, they go to the other one, and their TargetIndex is added to the
                // side they land on.
                if ((!player.IsSprinting || player.CurrentTeam == Team.XYZ_Solo) && player.CurrentTeam != Team.XYZ_Spectator && player.StillConnected)
                {
                    Team team;
                    if (redScore > blueScore)
                    {
                        team = Team.XYZ_Red;
                    }
                    else
                    {
                        team = Team.XYZ_Blue;
                    }
                    if (team == Team.XYZ_Red)
                    {
                        if (redSlots <= 0)
                        {
                            team = Team.XYZ_Blue;
                            blueScore += player.TargetIndex;
                            blueSlots--;
                        }
                        else
                        {
                            redSlots--;
                            redScore += player.TargetIndex;
                        }
                    }
                    else if (blueSlots <= 0)
                    {
                        team = Team.XYZ_Red;
                        redSlots--;
                        redScore += player.TargetIndex;
                    }
                    else
                    {
                        blueSlots--;
                        blueScore += player.TargetIndex;
                    }
                    player.CurrentTeam = team;
                    player.PendingTeam = team;
                }
            }
        }
        else
        {
            // Without team mode, players are placed at random under the same slot rules.
            NetRandom random = new MWCRandom();
            int redSlots = 0;
            int blueSlots = 0;
            int activeCount = 0;
            bool? firstIsBlue = null;
            foreach (RemotePlayer player in roundManager.players.Values)
            {
                if (player.StillConnected)
                {
                    if (!firstIsBlue.HasValue)
                    {
                        // The odd slot depends on the first connected player in dictionary order:
                        // a blue first player gives red the extra slot.
                        firstIsBlue = player.CurrentTeam == Team.XYZ_Blue;
                    }
                    activeCount++;
                }
            }
            if (activeCount % 2 != 0)
            {
                if (firstIsBlue.HasValue && firstIsBlue.Value)
                {
                    redSlots = activeCount / 2 + 1;
                    blueSlots = activeCount / 2;
                }
                else
                {
                    blueSlots = activeCount / 2 + 1;
                    redSlots = activeCount / 2;
                }
            }
            else
            {
                redSlots = activeCount / 2;
                blueSlots = activeCount / 2;
            }
            foreach (RemotePlayer player in roundManager.players.Values)
            {
                if (player.StillConnected)
                {
                    if (player.IsSprinting && player.CurrentTeam != Team.XYZ_Solo)
                    {
                        if (player.CurrentTeam == Team.XYZ_Red)
                        {
                            redSlots--;
                        }
                        if (player.CurrentTeam == Team.XYZ_Blue)
                        {
                            blueSlots--;
                        }
                    }
                    else if (player.CurrentTeam == Team.XYZ_Spectator)
                    {
                        if (redSlots > blueSlots)
                        {
                            redSlots--;
                        }
                        else
                        {
                            blueSlots--;
                        }
                    }
                }
            }
            foreach (byte playerId in roundManager.players.Keys)
            {
                RemotePlayer player = roundManager.players[playerId];
                if ((!player.IsSprinting || player.CurrentTeam == Team.XYZ_Solo) && player.CurrentTeam != Team.XYZ_Spectator && player.StillConnected)
                {
                    // Next(1, 3) excludes its upper bound, so it yields 1 or 2, one of the two
                    // team values; a full side sends the player to the other one.
                    Team team = (Team)random.Next(1, 3);
                    if (team == Team.XYZ_Red)
                    {
                        if (redSlots <= 0)
                        {
                            team = Team.XYZ_Blue;
                            blueSlots--;
                        }
                        else
                        {
                            redSlots--;
                        }
                    }
                    else if (blueSlots <= 0)
                    {
                        team = Team.XYZ_Red;
                        redSlots--;
                    }
                    else
                    {
                        blueSlots--;
                    }
                    player.CurrentTeam = team;
                    player.PendingTeam = team;
                }
            }
        }
        // Set in both branches, including when no team mode player is connected.
        TeamsAssigned = true;
    }

    internal void SendServerInfo(bool isOpen)
    {
        NetOutgoingMessage message = Server.CreateMessage();
        // Heartbeat kind 3: endpoint, server key, name, the open flag, short version and game id;
        // GameLoop sends it every 30 seconds with the open flag set.
        message.Write((byte)3);
        message.Write(new IPEndPoint(Access.Address, Access.Port));
        message.Write(Access.ServerKey);
        message.Write(displayName);
        message.Write(isOpen);
        message.Write(GameState2.GetShortVersion());
        message.Write(roundManager.GameId);
        Server.SendUnconnectedMessage(message, masterEndPoint);
    }
}
