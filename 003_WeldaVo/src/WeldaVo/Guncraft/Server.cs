/*
 * Runs the match host. The constructor opens a Lidgren server and builds a cache of local map
 * files. Unless the session is LAN, it also registers with the master server. It then starts
 * Update on a thread-pool thread. Update loops until KillBackgroundThread sets _endServer. On each
 * pass, under ServerLock, it reads network messages, advances map-content transfers and moves the
 * game through pregame, build phase and play, checking each mode's end condition. All clock,
 * message and master-server sends are paced off the single _timer stopwatch. ProcessDataRequests
 * queues content to fetch and content to send, streams one file at a time, and starts the game
 * once every connected player is synced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using WeldaVo.Guncraft.GuncraftResources;
using WeldaVo.Guncraft.Managers;
using WeldaVo.Guncraft.Networking.PC;
using WeldaVo.Guncraft.Persistency;
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.model.Items;
using WeldaVo.Guncraft.model.weapons;

namespace WeldaVo.Guncraft
{
    internal partial class Server
    {
#region FIELDS /////////////////////////////////////////////////////////////////////////////////

        internal const double PrefabBuildDelay = 2.0;

        /// <summary>
        /// Compared with _timer seconds in Update. The first ping fires on the very first pass
        /// because _nextMasterServerPing starts at zero.
        /// </summary>
        private const int MasterServerPingRate = 30; // ping rate in seconds
        private const int SendMessagesRate = 33; // rate in ms
        internal const float TimeBetweenScoreSends = 1; //Timer length for sending out new score list
        internal LocalServerState LocalServerGameState;
        /// <summary>
        /// Also used as the length of the Spleef pre-round, so changing it changes both the grace
        /// given to stragglers and the pause between Spleef rounds.
        /// </summary>
        private const int _forceStartTime = 10; //How much time to allot to stragglers after Force Start
        private const int _totalMeteors = 16;
        private const int _superMeteorSpawnRate = 30;
        private const int _meteorFreezePoints = 10;
        private const int _meteorSpectatorFreezePoints = 2;
        private const int _meteorSurvivePoints = 5;
        private const int _meteorLastManStandingPoints = 100; //extra points you get if you are the last man standing at the end of meteor survival
        private const float EnemySpawnPointRadiusSquared = 256;

        private byte _playerCounter;

        //related to game
        internal ServerGame Game;
        internal bool TeamChanged;
        internal uint MapId;
        internal bool MapChanged;
        internal string MapName;
        internal bool EmptyMap;
        internal bool MapTall;
        internal bool PrefabMode;
        internal bool GunCraftingMode;
        internal RandomTerrainType RandomTerrain;
        internal int RandomTerrainSeed;
        private bool RandomizeNextTime = true;
        /// <summary>
        /// Set by Update when Game asks for disconnected players to be removed, and when a forced
        /// start kicks a player who is not ready.
        /// </summary>
        bool isGhostCheck;

        private bool _serverDied;

        /// <summary>
        /// Held by Update for almost the whole of each pass. The shutdown path clears Game only
        /// while holding it, so no pass under the lock ever sees Game change partway through.
        /// </summary>
        internal readonly object ServerLock = new object();

        // network server objects
        private readonly NetPeerConfiguration config;
        internal readonly NetServer server;
        /// <summary>
        /// Resolved only for sessions that are not LAN and stays null otherwise. This is why Update
        /// calls StillOnline and MasterServerRemove only when IsLan is false.
        /// </summary>
        private readonly IPEndPoint masterServerEndpoint;

        private readonly string password;
        private readonly string Name = "";
        /// <summary>
        /// Next due times on the _timer clock: the ping in seconds, message sends in milliseconds.
        /// Each is advanced by a fixed step rather than reset to now, so a late pass sends once and
        /// later passes catch the schedule up.
        /// </summary>
        private int _nextMasterServerPing;
        private int _nextSendMessages;

        internal readonly bool IsLan;
        internal bool IsSinglePlayer;
        internal bool IsStandalone;
        private bool _endServer;
        private bool _crashServer;

        internal bool SkipMap;
        internal int MapsSkipped;
        internal static Logger HostLogger;
        bool lockedChanged;

        private List<byte> _playerJoinOrder = new List<byte>();

        private readonly string _tempDir;
        private FileStream _outputStream;
        /// <summary>
        /// Only one transfer runs at a time. _streamingClient is non-null while a file is being
        /// streamed, and _currentRequest is the send request it serves, marked complete when the
        /// stream reports it is done.
        /// </summary>
        private StreamingClient _streamingClient;
        private DataRequest _currentRequest;
        /// <summary>
        /// Send requests are content players need from this server. Fetch requests are content this
        /// server lacks itself, handled strictly from the head of the list.
        /// </summary>
        private readonly List<DataRequest> _serverSendRequests = new List<DataRequest>();
        private readonly List<DataRequest> _serverFetchRequests = new List<DataRequest>();
        /// <summary>
        /// Maps a content key to the filename on disk here. A send can start only when its Id is a
        /// key; otherwise the content is fetched first.
        /// </summary>
        private readonly Dictionary<uint, string> _serverContentCache = new Dictionary<uint, string>();
        private bool _sendResources;

        internal NetworkSessionInfo Nsi;
        internal bool ScoreChanged;
        private readonly Stopwatch _scoreStopwatch = new Stopwatch();
        internal float NextScoreSend;

        /// <summary>
        /// Keyed by player name. A forced start clears the entries for each kicked player through
        /// RemoveKickVotes.
        /// </summary>
        internal Dictionary<string, List<string>> KickVotes = new Dictionary<string, List<string>>();
        private List<IPEndPoint> _clientWhiteList = new List<IPEndPoint>();

        internal List<byte> SkipMapVotes = new List<byte>();
        internal Stopwatch GameLengthStopwatch = new Stopwatch();

        /// <summary>
        /// Starts at byte.MaxValue and is passed to HostRequestsStart when a forced start
        /// completes.
        /// </summary>
        private byte _hostIndex = byte.MaxValue;

        private readonly List<HitInfo> hitInfoList = new List<HitInfo>();
        private readonly List<FireInfo> projectileInfo = new List<FireInfo>();
        private readonly List<DeathStruct> DeathList = new List<DeathStruct>();
        private readonly Dictionary<uint, ChunkBuildCommands> _buildCommands = new Dictionary<uint, ChunkBuildCommands>();
        private readonly List<KillInfo> killInfoList = new List<KillInfo>();
        private readonly List<Tuple<byte, byte>> freezerPlayerIndex = new List<Tuple<byte, byte>>();
        private readonly List<byte> readyPlayerIndex = new List<byte>();
        private readonly List<byte> chatPlayerIndex = new List<byte>();
        private readonly List<bool> cTeamFlag = new List<bool>();
        private readonly List<string> cList = new List<string>();

        private bool _forceStart;
        private Stopwatch _forceStartTimer = new Stopwatch();
        /// <summary>
        /// Last whole second of the force-start countdown already announced in chat, so each second
        /// is announced only once.
        /// </summary>
        private int _forceStartSecond;

        internal uint MapSizeX = 5;
        internal uint MapSizeZ = 5;

        internal List<NetConnection> CheaterList = new List<NetConnection>();

        internal WeldaVo.Guncraft.model.OnslaughtModeWaveData OnslaughtWaves;

        uint _map;
        private readonly List<RaceEnterStruct> RaceVehiclesEnter = new List<RaceEnterStruct>();
        private readonly List<GameModeManagerInfo> gList = new List<GameModeManagerInfo>();
        private readonly List<string> serverLog = new List<string>();
        private readonly List<byte> perkActivationPlayer = new List<byte>();
        private readonly List<byte> perkDeactivationPlayer = new List<byte>();
        private readonly List<byte> perkActivation = new List<byte>();
        private readonly List<byte> perkDeactivation = new List<byte>();

        /// <summary>
        /// A value at or below zero means the race has no time limit. Otherwise the race ends when
        /// GameLengthStopwatch reaches this many seconds.
        /// </summary>
        private float _raceEndTime = -1;
        bool _hasRanks;

        private readonly Stopwatch _timer = new Stopwatch();

        private float _nextMeteorSpawn;
        private float _nextSuperMeteorSpawn;
        byte extraMeteorStart;

        //Custom Gun fields
        Dictionary<byte, List<uint>> PlayerCustomGuns = new Dictionary<byte, List<uint>>();
        Dictionary<byte, List<byte>> PlayerGunDownloads = new Dictionary<byte, List<byte>>();
        Dictionary<byte, List<uint>> PlayerCustomSkins = new Dictionary<byte, List<uint>>();
        Dictionary<byte, List<byte>> PlayerSkinDownloads = new Dictionary<byte, List<byte>>();

        bool _refreshGuns;
        /// <summary>
        /// Other threads add indexes of players whose gun download failed. The list is guarded by
        /// locking on itself, and Update drains it by kicking each index.
        /// </summary>
        List<byte> _failedGunDownloads = new List<byte>();

        #endregion

#region CONSTRUCTORS ///////////////////////////////////////////////////////////////////////////

        // ReSharper disable RedundantStringFormatCall
        internal Server(NetworkSessionInfo networkSessionInfo, bool standalone)
        {
            Nsi = networkSessionInfo;
            IsStandalone = standalone;

            DateTime now = DateTime.Now;

            // The log goes under the temp folder in a subfolder named for the short version, and
            // the file name carries the current date, so each day gets its own log file.
            HostLogger = new Logger(Path.Combine(Path.GetTempPath(), "GuncraftLogs", GunCraftShared.ShortVersion, string.Format("{0:yyMMdd}_guncraft_host.log", now)));
            if (HostLogger == null)
                GunCraftShared.Logger.LogInfo("HostLogger == null");

            HostLogger.LogStatus("-------------------------------------------");
            HostLogger.LogStatus("----------STARTING UP SERVER---------------");
            HostLogger.LogStatus("-------------------------------------------");
            if (!networkSessionInfo.IsLan)
            {
                // Fixed master-server port. For LAN sessions this endpoint is never resolved.
                masterServerEndpoint = NetUtility.Resolve(NetworkHelper.MasterServerAddress, 28960);
            }

            config = new NetPeerConfiguration("Guncraft");
            // Discovery, approval, NAT introduction, latency and unconnected message types are off
            // by default in Lidgren and must be enabled here before the receive loop can see them.
            config.EnableMessageType(NetIncomingMessageType.DiscoveryRequest);
            config.EnableMessageType(NetIncomingMessageType.ConnectionApproval);
            config.EnableMessageType(NetIncomingMessageType.NatIntroductionSuccess);
            config.EnableMessageType(NetIncomingMessageType.ConnectionLatencyUpdated);
            config.EnableMessageType(NetIncomingMessageType.UnconnectedData);            
            password = networkSessionInfo.Password;
            config.Port = networkSessionInfo.Port;
            config.EnableUPnP = true;
            config.MaximumConnections = _totalMeteors;
            config.DefaultOutgoingMessageCapacity = 1408;
            config.UseMessageRecycling = true;
            // While a debugger holds the server thread, clients would otherwise time out, so the
            // timeout is lengthened only under a debugger.
            if (Debugger.IsAttached)
            {
                config.ConnectionTimeout = 30 * 60;//LongTimeOut 30-mintues
            }

            Log("GunCraft Server [" + networkSessionInfo.ServerName + " : " + networkSessionInfo.Port + "] is active!");

            _tempDir = Path.Combine(Path.GetTempPath(), "GunCraftServerCache");
            // CreateDirectory does nothing if the folder already exists, so a restarted server
            // reuses the same cache folder.
            Directory.CreateDirectory(_tempDir);


            _serverContentCache.Clear();

            if (GunCraftShared.Maps == null)
                GunCraftShared.Logger.LogInfo("GunCraftShared.Maps == null");
            else if (GunCraftShared.Maps.KeyList == null)
            {
                GunCraftShared.Logger.LogInfo("GunCraftShared.Maps.KeyList == null");
                GunCraftShared.Logger.LogInfo("GunCraftShared.Maps.Count == " + GunCraftShared.Maps.ContentCount());
            }

            // The cache starts from the maps already known locally. Dictionary.Add throws on a
            // duplicate key, so each key must appear once in KeyList.
            foreach (uint key in GunCraftShared.Maps.KeyList)
            {
                _serverContentCache.Add(key, GunCraftShared.Maps.GetContent(key).Filename);
            }

            server = new NetServer(config);
            // Start binds the socket before the UPnP forwarding and the unconnected registration
            // send below, both of which go through this running peer.
            server.Start();

            Game = new ServerGame(server, this);

            if (!networkSessionInfo.IsLan)
            {
                // router UPnP support/Hamachi
                server.UPnP.ForwardPort(config.Port, "Guncraft Server");

                //register server with master server
                NetOutgoingMessage message = server.CreateMessage();
                // Field order is the registration format: message type, the endpoint from the
                // session info, user name, server name, short version and game id.
                // MasterServerRemove later identifies the session by the same user name.
                message.Write((byte)MasterServerMessageType.XYZ_Register);
                message.Write(new IPEndPoint(Nsi.ipAddress, Nsi.Port));

                message.Write(Nsi.UserName);
                message.Write(networkSessionInfo.ServerName);
                message.Write(GunCraftShared.ShortVersion);
                message.Write(Game.GameId);
                Log("Sending registration to master server");
                server.SendUnconnectedMessage(message, masterServerEndpoint);
            }

            IsLan = networkSessionInfo.IsLan;
            Name = networkSessionInfo.ServerName;


            LocalServerGameState = LocalServerState.XYZ_Running;

            // Starts the server loop on a thread-pool thread. It keeps running until
            // KillBackgroundThread is called.
            ThreadPool.QueueUserWorkItem(Update);

            // The default map is the first key Maps returns. With no maps at all, the hash is 0
            // and the name is empty.
            if (GunCraftShared.Maps.ContentCount() > 0)
            {
                Map m = GunCraftShared.Maps.GetContent(GunCraftShared.Maps.GetKeys()[0]);
                _map = m.Hash;
                MapName = m.Name;
            }
            else
            {
                _map = 0;
                MapName = "";
            }

            CurrentGame.Server = this;

            // ProjectileManager is called statically, so it is reset here to start this server
            // with no projectile state from before.
            ProjectileManager.Reset();
        }

        // ReSharper restore RedundantStringFormatCall

#endregion

#region METHODS ////////////////////////////////////////////////////////////////////////////////

        internal void KillBackgroundThread()
        {
            // Only sets the flag. The server thread notices it at the top of its loop or right
            // after ReceiveMessages, then deregisters and shuts the peer down itself.
            _endServer = true;
        }

        internal void Update(object data)
        {
            HostLogger.LogInfo("Server thread started");
            Thread.CurrentThread.Name = "ServerThread";
            // previous is read before the 10 ms sleep, so the delta computed at the end of the
            // pass covers the sleep and all of the pass's work.
            double previous = 0;

            _timer.Reset();
            _timer.Start();
            // Delta of the previous pass, handed to ProjectileManager.ServerUpdate alongside total
            // elapsed time. It is zero on the first pass.
            TimeSpan player_delta = TimeSpan.Zero;
            while (!_endServer)
            {
                lock (ServerLock)
                {
                    previous = _timer.Elapsed.TotalSeconds;
                    Thread.Sleep(10);

                    // Custom guns reload on the server thread inside the lock. The flag is cleared
                    // only after the reload finishes.
                    if (_refreshGuns)
                    {
                        GunCraftShared.LoadCustomGuns();
                        _refreshGuns = false;
                    }

                    StateChange();

                    ReceiveMessages();

                    // Checked again after ReceiveMessages, so a shutdown asked for during message
                    // handling stops the pass before any data request or game step runs.
                    if (_endServer) break;
                    ProcessDataRequests();


                    // queue inPregame
                    if (Game.StartupClock != null && Game.StartupClock.Elapsed.TotalMilliseconds >= Game.PreGameLength*1000 &&
                        Game.InPregame)
                    {
                        // Pregame ends once StartupClock passes PreGameLength seconds (15 means
                        // 15000 ms). Onslaught and HideAndACeek always enter a build phase next;
                        // Siege and CaptureTheFlag do so only when PrepPhaseLength is above zero.
                        // Every other mode goes straight to play, where Spleef first gets a
                        // pre-round and timed matches start the game clock. Only one of the three
                        // transitions in this chain can fire per pass.
                        Game.GameClock.Reset();
                        if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Onslaught || CurrentGame.Gmmi.CurrentGameMode == GameTypes.HideAndACeek || (CurrentGame.Gmmi.PrepPhaseLength > 0 && (CurrentGame.Gmmi.CurrentGameMode == GameTypes.SiegeMode || CurrentGame.Gmmi.CurrentGameMode == GameTypes.CaptureTheFlag)))
                        {
                            Game.InBuildPhase = true;
                            Game.InPregame = false;
                            Game.BuildPhaseClock.Reset();
                            Game.BuildPhaseClock.Start();
                        }
                        else
                        {
                            Game.InPregame = false;
                            if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Spleef)
                            {
                                Game.InSpleefPreRound = true;
                                Game.SpleefPreRoundClock.Start();

                                // Only connected humans who have chosen a class enter the round.
                                // The list is pruned during play to count who is still alive.
                                Game.SpleefPlayers.Clear();
                                foreach (ServerPlayer p in Game.Players.Values)
                                {
                                    if (p.ChooseInitialClass && p.StillConnected && p.Team == Team.XYZ_Human)
                                    {
                                        Game.SpleefPlayers.Add(p.Index);
                                    }
                                }
                            }
                            else if(CurrentGame.Gmmi.timedMatch)
                            {
                                Game.GameClock.Start();
                            }
                        }
                        // start this now!
                        Game.SendClocks();
                        // StartupClock is stopped and reset so the pregame test above stays false
                        // until a new match starts it again. GameTime restarts to measure the
                        // phase that just began.
                        Game.StartupClock.Stop();
                        Game.StartupClock.Reset();

                        Game.GameTime.Reset();
                        Game.GameTime.Start();                       
                    }
                        //build phase over
                    else if (Game.InBuildPhase && Game.BuildPhaseClock != null && Game.BuildPhaseClock.Elapsed.TotalMinutes >= CurrentGame.Gmmi.PrepPhaseLength)
                    {
                        // PrepPhaseLength is compared in minutes, so a value of 2 ends the build
                        // phase 120 s after BuildPhaseClock started. Onslaught starts the game
                        // clock here even when not timed, because its waves are driven from
                        // GameClock.
                        Game.GameClock.Reset();
                        if (CurrentGame.Gmmi.timedMatch || CurrentGame.Gmmi.CurrentGameMode == GameTypes.Onslaught)
                        {
                            Game.GameClock.Start();
                        }

                        Game.InBuildPhase = false;
                        if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.HideAndACeek)
                        {
                            // When HideAndACeek play begins, each active player who chose a class
                            // gets a seeker item. Respawning below stops for this mode once the
                            // build phase is over.
                            foreach(ServerPlayer p in Game.Players.Values)
                            {
                                if (p.StillConnected && p.Team != Team.XYZ_Spectator && p.ChooseInitialClass)
                                {
                                    ServerGameItem ite = new ServerGameItem(p.Index, 1, 1, 1,
                                                                  ItemType.XYZ_HideAndSeekSeeker,
                                                                  this);
                                    Game.GameItems.Add(ite);
                                }
                            }
                        }
                        Game.SendClocks();
                        Game.BuildPhaseClock.Stop();

                        Game.GameTime.Reset();
                        Game.GameTime.Start();
                    }
                        //Spleef begin new round
                    else if (Game.InSpleefPreRound && Game.SpleefPreRoundClock.Elapsed.TotalSeconds >= _forceStartTime)
                    {
                        // The Spleef pre-round lasts _forceStartTime seconds. The game clock
                        // starts only when it ends, so the round timer excludes the pause.
                        Game.InSpleefPreRound = false;
                        Game.SpleefPreRoundClock.Reset();
                        Game.GameClock.Start();
                        Game.SendClocks();
                    }

                    if (CurrentGame.Gmmi.timedMatch || Game.InBuildPhase)
                    {
                        // In a timed match or build phase, clocks are rebroadcast while
                        // StartupClock runs. This happens each time its elapsed time passes
                        // SuTimer, which then moves on by StartUpRate.
                        if (Game.StartupClock.IsRunning)
                        {
                            if (Game.StartupClock.Elapsed.TotalMilliseconds > Game.SuTimer)
                            {
                                Game.SendClocks();
                                Game.SuTimer += Game.StartUpRate;
                            }
                        }
                    }

                    if (CurrentGame.Gmmi.timedMatch && Game.GameClock.IsRunning)
                    {
                        // matchLength is stored in minutes per mode, so 10 gives a limit of 600000
                        // ms. Before the limit, clocks are rebroadcast every GameClockRate ms,
                        // tracked by GCTimer.
                        if (Game.GameClock.Elapsed.TotalMilliseconds < CurrentGame.Gmmi.matchLength[(byte)CurrentGame.Gmmi.CurrentGameMode] * 60 * 1000)
                        {
                            if (Game.GameClock.Elapsed.TotalMilliseconds > Game.GCTimer)
                            {
                                Game.SendClocks();
                                Game.GCTimer += Game.GameClockRate;
                            }
                        }
                        else
                        {
                            // At the limit, a Spleef round (unless in its pre-round) starts over
                            // with a fresh clock instead of ending the match. Every other timed
                            // mode stops the clock and ends the game.
                            if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Spleef && !Game.InSpleefPreRound)
                            {
                                Game.StartSpleefRound();
                                Game.GameClock.Reset();
                            }
                            else
                            {
                                Game.GameClock.Stop();
                                Game.GameOver(true);
                            }
                        }
                    }

                    if (Game.BuildPhaseClock.IsRunning)
                    {
                        // The build-phase clock is rebroadcast on the same GameClockRate step,
                        // tracked separately by SmbTimer.
                        if (Game.BuildPhaseClock.Elapsed.TotalMilliseconds > Game.SmbTimer)
                        {
                            Game.SendClocks();
                            Game.SmbTimer += Game.GameClockRate;
                        }
                    }

                    // Fixed 33 ms schedule. At 100 ms elapsed with _nextSendMessages at 99,
                    // messages go out and the next send is due at 132. After a long pass, sends
                    // happen on consecutive passes until the schedule catches up.
                    if (_timer.Elapsed.TotalMilliseconds > _nextSendMessages)
                    {
                        SendMessages();
                        _nextSendMessages += SendMessagesRate;
                    }

                    if (!IsLan)
                    {
                        // Heartbeat to the master server every 30 s. It is skipped for LAN, where
                        // no master endpoint exists.
                        if (_timer.Elapsed.TotalSeconds > _nextMasterServerPing)
                        {
                            StillOnline(true);
                            _nextMasterServerPing += MasterServerPingRate;
                        }
                    }

                    if (Game.RemoveDisconnectedPlayers)
                    {
                        isGhostCheck = true;
                        // The request from Game is turned into isGhostCheck and cleared, so it is
                        // acted on once.
                        Game.RemoveDisconnectedPlayers = false;
                    }

                    // Game logic runs only in a started match, or always in single player.
                    // Otherwise the pass only handles the force-start countdown.
                    if (Game.State == ServerGameState.XYZ_MatchStarted || IsSinglePlayer)
                    {
                        //UPDATE PLAYERS

                        if (!Game.InPregame || IsSinglePlayer)
                        {
                            // Players in LavaSurvival, MeteorSurvival, and HideAndACeek after its
                            // build phase are not respawned by this timed check.
                            if (CurrentGame.Gmmi.CurrentGameMode != GameTypes.LavaSurvival && (CurrentGame.Gmmi.CurrentGameMode != GameTypes.HideAndACeek || Game.InBuildPhase) && CurrentGame.Gmmi.CurrentGameMode != GameTypes.MeteorSurvival)
                            {
                                foreach (ServerPlayer p in Game.Players.Values)
                                {
                                    // A waiting player respawns once _timer seconds reach
                                    // RespawnTime. They must have chosen a class, and either
                                    // PlayerLives is 0 or lives remain. In single player the class
                                    // and lives tests are skipped.
                                    if (p.IsRespawning && ((p.ChooseInitialClass && (CurrentGame.Gmmi.PlayerLives== 0 || p.LivesRemaining > 0)) || IsSinglePlayer) && _timer.Elapsed.TotalSeconds >= p.RespawnTime)
                                    {
                                        p.Respawn((float)_timer.Elapsed.TotalSeconds);
                                    }
                                }
                            }
                        }
                        if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.LavaSurvival || CurrentGame.Gmmi.CurrentGameMode == GameTypes.HideAndACeek || CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival)
                        {
                            if (!Game.InPregame && !Game.InBuildPhase)
                            {
                                // In the survival modes, outside pregame and build phase, the
                                // match ends as soon as CheckForAllPlayersDead reports true.
                                if (CheckForAllPlayersDead())
                                {
                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival)
                                    {
                                        //Find the last player who was not killed and give him 100 points
                                        foreach (ServerPlayer p in Game.Players.Values)
                                        {
                                            // Players absent from PlayerDeathOrder were never
                                            // killed. Every such connected, non-spectator player
                                            // who chose a class gets the bonus, so several can
                                            // receive it.
                                            if (!Game.PlayerDeathOrder.Contains(p.Index))
                                            {
                                                if (p.StillConnected && p.Team != Team.XYZ_Spectator && p.ChooseInitialClass)
                                                {
                                                    p.Score += _meteorLastManStandingPoints;
                                                }
                                            }
                                        }
                                    }
                                    //make sure all are dead and stop till we get a choice
                                    Game.GameOver(true);
                                }
                                if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.LavaSurvival)
                                {
                                    // Lava position follows the fraction of match time used: 5
                                    // minutes into a 10-minute match passes 0.5.
                                    CurrentGame.LavaLocation = GunCraftShared.GetLavaLocation((float) Game.GameClock.Elapsed.TotalMinutes/ CurrentGame.Gmmi.matchLength[(byte)CurrentGame.Gmmi.CurrentGameMode]);
                                }
                            }
                        }
                        if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Spleef && (!Game.InPregame && (!Game.InSpleefPreRound)))
                        {
                            int alive = 0;
                            // SpleefPlayers is pruned in place of anyone gone, disconnected or no
                            // longer human. i is stepped back after RemoveAt so the entry that
                            // slides into its slot is not skipped.
                            for (int i = 0; i < Game.SpleefPlayers.Count; i++)
                            {
                                if (Game.Players.ContainsKey(Game.SpleefPlayers[i]) && (Game.Players[Game.SpleefPlayers[i]].StillConnected) && Game.Players[Game.SpleefPlayers[i]].Team == Team.XYZ_Human)
                                {
                                    alive++;
                                    continue;
                                }
                                Game.SpleefPlayers.RemoveAt(i);
                                i--;
                            }
                            // With one survivor, that player is SpleefPlayers[0] after pruning;
                            // they score a point, and the match ends when their score reaches
                            // scores2win for Spleef. With none left, nobody scores. Either way,
                            // queued build commands are cleared and a new round starts.
                            if (alive <= 1)
                            {
                                if (alive == 1)
                                {
                                    Game.Players[Game.SpleefPlayers[0]].Score++;
                                    ScoreChanged = true;
                                    if (Game.Players[Game.SpleefPlayers[0]].Score >= CurrentGame.Gmmi.scores2win[(byte)CurrentGame.Gmmi.CurrentGameMode])
                                    {
                                        Game.GameOver(true);
                                    }
                                }
                                _buildCommands.Clear();

                                Game.StartSpleefRound();
                            }
                        }
                        else if(CurrentGame.Gmmi.CurrentGameMode == GameTypes.Race && (!Game.InPregame) && Game.State == ServerGameState.XYZ_MatchStarted)
                        {
                            // The race is over when no connected non-spectator who has chosen a
                            // class remains.
                            bool gameOver = true;

                            foreach (ServerPlayer p in Game.Players.Values)
                            {
                                if (p.Team != Team.XYZ_Spectator && p.ChooseInitialClass && p.StillConnected)
                                {
                                    gameOver = false;
                                    break;
                                }
                            }

                            if (!gameOver)
                            {
                                // if a race has an end time, end it with that time elapses after the first player finishes
                                // if there's no end time, just go until everyone's finished.
                                gameOver = (_raceEndTime > 0) && ((float) GameLengthStopwatch.Elapsed.TotalSeconds >= _raceEndTime);
                            }

                            if (gameOver)
                            {
                                Game.GameOver(true);
                            }
                        }
                        else if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Onslaught && OnslaughtWaves != null)
                        {
                            // Waves are timed by GameClock seconds, which is why the end of the
                            // build phase starts that clock for Onslaught.
                            OnslaughtWaves.Update((float)Game.GameClock.Elapsed.TotalSeconds);
                        }

                        // World and projectiles advance only during play. Projectiles get total
                        // elapsed time plus the previous pass's delta.
                        World.Update(_timer);
                        ProjectileManager.ServerUpdate(new GameTime(_timer.Elapsed, player_delta));
                    }
                    else
                    {
                        ///check player ready state to see all players are ready and double check originally connecting players have recieved everything
                        if (Game.State == ServerGameState.XYZ_Countdown && _forceStart)
                        {
                            // After a forced start, stragglers get _forceStartTime seconds. Then
                            // every player not Ready is marked kicked and disconnected, has kick
                            // votes under their name removed, hands over control if they held it,
                            // and every client is told on channel 4. After that, the host's start
                            // request is replayed.
                            if (_forceStartTimer.Elapsed.TotalSeconds > _forceStartTime)
                            {
                                foreach (ServerPlayer p in Game.Players.Values)
                                {
                                    if (!p.Ready)
                                    {

                                        Game.Players[p.Index].StillConnected = false;
                                        Game.Players[p.Index].Kicked = true;

                                        isGhostCheck = true;
                                        RemoveKickVotes(Game.Players[p.Index].Name);

                                        if (p.Index == CurrentGame.ControllingPlayerIndex)
                                        {
                                            Game.FindNewControllingPlayer();
                                        }

                                        // Send Kick Message
                                        NetOutgoingMessage om = server.CreateMessage();
                                        om.Write((byte)PacketTypes.XYZ_ServerKickPlayer);
                                        om.Write(p.Index); //byte
                                        om.Write("HostForcedStart"); //string
                                        SendMessage(PacketTypes.XYZ_ServerKickPlayer, om, server.Connections, NetDeliveryMethod.ReliableOrdered, 4);
                                    }
                                }
                                HostRequestsStart(Game.GameId, _hostIndex, _map);
                            }
                            else if ((int)_forceStartTimer.Elapsed.TotalSeconds > _forceStartSecond && _forceStartSecond < _forceStartTime)
                            {
                                // The countdown is announced once per whole second. At 3.4 s
                                // elapsed, _forceStartSecond moves from 2 to 3 and the chat shows
                                // 7 seconds left.
                                _forceStartSecond = (int)_forceStartTimer.Elapsed.TotalSeconds;
                                Chat((byte)255, string.Format(GuncraftStrings.ForcingStart, _forceStartTime - _forceStartSecond), false);
                            }
                        }
                    }
                }
                // Content refresh and the steps below run outside ServerLock. The map cache is
                // rebuilt from the refreshed Maps list, and the flag is cleared only afterwards.
                if (GunCraftShared.ServerContentNeedsToBeRefreshed)
                {
                    GunCraftShared.RefreshContent();
                    _serverContentCache.Clear();
                    foreach (uint key in GunCraftShared.Maps.KeyList)
                    {
                        if(GunCraftShared.Maps.GetContent(key)==null)
                        {
                            HostLogger.LogInfo("Maps list doesn't contain key "+key);
                            continue;
                        }
                        _serverContentCache.Add(key, GunCraftShared.Maps.GetContent(key).Filename);
                    }
                    GunCraftShared.ServerContentNeedsToBeRefreshed = false;
                }

                // When the current map hash changes, queued chunk build commands belong to the old
                // map and are dropped.
                if (MapId != GunCraftShared.CurrentMapHash)
                {
                    MapId = GunCraftShared.CurrentMapHash;
                    _buildCommands.Clear();
                }

                // Locked on the list itself because other threads add to it. Each listed player is
                // kicked and the list is emptied, so nobody is kicked twice.
                lock (_failedGunDownloads)
                {
                    foreach (byte i in _failedGunDownloads)
                    {
                        KickPlayer(i);
                    }
                    _failedGunDownloads.Clear();
                }

                player_delta = TimeSpan.FromSeconds(_timer.Elapsed.TotalSeconds - previous);
            }

            // Deregistration goes out before shutdown because it is sent through the same peer.
            if (!IsLan)
            {
                MasterServerRemove();
            }

            lock (ServerLock)
            {
                // Game is cleared under ServerLock, so any thread holding the lock sees either the
                // live game or null.
                Game = null;
            }
            server.Shutdown("Server shutdown");
            HostLogger.LogStatus("...........................................");
            HostLogger.LogStatus("..........FINIS (SERVER thread)............");
            HostLogger.LogStatus("...........................................");
            HostLogger.LogStatus("");
            HostLogger.LogStatus("");
        }

        internal void MasterServerRemove()
        {
            // Tells the master server to drop this session, identified by the user name it was
            // registered with.
            NetOutgoingMessage message = server.CreateMessage();
            message.Write((byte)MasterServerMessageType.XYZ_ServerRemove);
            message.Write(Nsi.UserName);

            server.SendUnconnectedMessage(message, masterServerEndpoint);
        }

        private void StateChange()
        {
        }

        private void ProcessDataRequests()
        {
            // While waiting for data, the game starts only when every still-connected player has
            // both map data and guns synced and no fetch is outstanding. Disconnected players do
            // not block the start.
            if (Game.State == ServerGameState.XYZ_WaitingForData)
            {
                bool gameStart = true;
                foreach (ServerPlayer player in Game.Players.Values)
                {
                    if (player.StillConnected && !(player.DataIsSyncd && player.GunsSyncd))
                    {
                        gameStart = false;
                    }
                }

                if (gameStart && _serverFetchRequests.Count == 0)
                {
                    _serverFetchRequests.Clear();
                    _serverSendRequests.Clear();
                    GameStart();
                }
            }

            if (_serverFetchRequests.Count > 0)
            {
                // Fetches are handled one at a time from the head of the list. A completed one is
                // removed, a pending one is sent through SendDataRequest, and any other status
                // simply waits for a later pass.
                switch (_serverFetchRequests[0].Status)
                {
                    case DataRequestStatus.XYZ_Complete:
                        _serverFetchRequests.RemoveAt(0);
                        break;

                    case DataRequestStatus.XYZ_Pending:
                        SendDataRequest();
                        break;
                }
            }

            // Iterates backwards so RemoveAt does not shift entries that have not been checked
            // yet.
            for (int i = _serverSendRequests.Count - 1; i >= 0; i--)
            {
                if (_serverSendRequests[i].Status == DataRequestStatus.XYZ_Complete)
                {
                    _serverSendRequests.RemoveAt(i);
                }
            }

            // Only one stream may exist, so at most one request per pass moves to Sending. The
            // rest keep their status and are retried on later passes.
            foreach (DataRequest request in _serverSendRequests)
            {
                switch (request.Status)
                {
                    case DataRequestStatus.XYZ_WaitingForTransfer:
                        // A request that was waiting on a fetch starts once its Id appears in the
                        // cache. The file is streamed over the requesting player's connection.
                        if (_serverContentCache.ContainsKey(request.Id) && _streamingClient == null)
                        {
                            request.Status = DataRequestStatus.XYZ_Sending;
                            _streamingClient = new StreamingClient(Game.Players[request.PlayerIndex].Connection, _serverContentCache[request.Id]);
                            _currentRequest = request;
                        }
                        break;

                    case DataRequestStatus.XYZ_Pending:
                        if (_serverContentCache.ContainsKey(request.Id))
                        {
                            if (_streamingClient == null)
                            {
                                request.Status = DataRequestStatus.XYZ_Sending;
                                _streamingClient = new StreamingClient(Game.Players[request.PlayerIndex].Connection, _serverContentCache[request.Id]);
                                _currentRequest = request;
                            }
                        }
                        else
                        {
                            // Content missing here is fetched first. The fetch is queued once per
                            // Id, carrying the first requester's index, even if several players
                            // need the same content.
                            request.Status = DataRequestStatus.XYZ_WaitingForTransfer;
                            bool already_requested = false;
                            foreach (DataRequest req in _serverFetchRequests)
                            {
                                if (req.Id == request.Id)
                                {
                                    already_requested = true;
                                    break;
                                }
                            }
                            if (!already_requested)
                            {
                                _serverFetchRequests.Add(new DataRequest(request.PlayerIndex, request.Id));
                            }
                        }
                        break;
                }
            }

            if (_streamingClient != null)
            {
                // Heartbeat returning true ends the transfer. The request is marked complete and
                // the slot freed, and the loop above removes the completed request on a later
                // pass.
                if (_streamingClient.Heartbeat(255))
                {
                    _currentRequest.Status = DataRequestStatus.XYZ_Complete;
                    _streamingClient = null;
                }
            }
        }

#endregion
    }
}
