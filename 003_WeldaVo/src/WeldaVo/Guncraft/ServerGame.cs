/*
 * Runs the server side of one match, holding team and player scores, per-mode state and several
 * stopwatches, and broadcasting them over Lidgren connections. Score records kills, assists and
 * flag captures, and calls GameOver when the mode's target is reached. GameOver decides the
 * outcome for the current mode, adjusts player ranks after ranked matches, and hands stats and
 * rank uploads to background workers that call the WCF stats client. It then sends final scores
 * and the outcome, and resets teams and clocks. Reset returns players, items, clocks and scores to
 * a fresh state and restarts the pre-game clock through SetupClocks. Mode settings are read
 * throughout from the static CurrentGame.Gmmi.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

using WeldaVo.Guncraft.Managers;
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.model.weapons;
using WeldaVo.Guncraft.Networking;
using WeldaVo.Guncraft.Networking.PC;

using BitFactory.Logging;

using GuncraftDataService;

using System.ServiceModel.Description;

using Lidgren.Network;

using Map = WeldaVo.Guncraft.model.Map;


namespace WeldaVo.Guncraft
{
    /// <summary>
    /// Most state is exposed as internal fields rather than properties, so other classes in the
    /// assembly can read and change scores, clocks and flags directly; nothing in this class guards
    /// them with locks.
    /// </summary>
    class ServerGame
    {
        #region Constants

        /// <summary>
        /// Kept as float seconds while the clocks report milliseconds, so any comparison has to
        /// scale one side (10 s is 10000 ms).
        /// </summary>
        internal const float SpleefPreRoundLength = 10f;   // in seconds

        #endregion

        #region Variables

        #region Reference Types

        /// <summary>
        /// Used to create every outgoing message and as the source of the connection list that
        /// broadcasts go to.
        /// </summary>
        private readonly NetServer _netServer;
        /// <summary>
        /// Owning server: most sends go through its SendMessage, and it holds the cheater list, LAN
        /// flag, game-length stopwatch and the rank sending that GameOver uses.
        /// </summary>
        private readonly Server _server;

        #endregion

        #region Value Types

        /// <summary>
        /// Zeroed by SetupClocks on every reset; nothing else in this class reads it.
        /// </summary>
        internal double GCTimer;
        internal double SuTimer;
        internal double SmbTimer;

        /// <summary>
        /// While true, SendClocks reports the build-phase clock and AllPlayersDead always answers
        /// false.
        /// </summary>
        internal bool InBuildPhase;

        /// <summary>
        /// GameOver does nothing unless this is XYZ_MatchStarted, and it switches to XYZ_InLobby
        /// before any other work, so a second call in the same match returns at once.
        /// </summary>
        internal ServerGameState State;

        /// <summary>
        /// SendClocks checks this after InBuildPhase and InPregame, so the Spleef pre-round clock
        /// is sent only when neither of those is set.
        /// </summary>
        internal bool InSpleefPreRound;

        /// <summary>
        /// RedScore and BlueScore decide TeamDeathMatch and CaptureTheFlag; all six counters are
        /// zeroed in Reset, and the resource pair is what SendResources broadcasts.
        /// </summary>
        internal int BlueScore, RedScore, SmBlueBlocks, SmRedBlocks, BlueResources, RedResources;

        /// <summary>
        /// Created once in the constructor and afterwards only cleared, never replaced, by Reset
        /// and GameOver.
        /// </summary>
        internal readonly ServerGameItems GameItems;

        /// <summary>
        /// A value of -1 stops GameOver from submitting game settings and rank updates.
        /// </summary>
        internal long GameId;
        /// <summary>
        /// Set to true at the end of GameOver, after disconnected players have been marked Kicked.
        /// </summary>
        internal bool RemoveDisconnectedPlayers;

        /// <summary>
        /// One team's progress in SiegeMode; GameOver compares only Section, and the higher one
        /// wins.
        /// </summary>
        internal struct TrebuchetSection
        {
            internal bool IsComplete;
            internal byte Section;
        }

        internal byte HostIndex;

        /// <summary>
        /// Both are set back to section 0, not complete, when Reset runs in SiegeMode.
        /// </summary>
        internal TrebuchetSection RedTeamTrebuchetSection;
        internal TrebuchetSection BlueTeamTrebuchetSection;

        #endregion

        #region Collections


        /// <summary>
        /// Keyed by player index, the same byte that goes into packets and that
        /// FindNewControllingPlayer compares.
        /// </summary>
        internal readonly Dictionary<byte, ServerPlayer> Players = new Dictionary<byte, ServerPlayer>();

        /// <summary>
        /// For each player index, a map from a ushort key to the fire information of that player's
        /// grenades; emptied by Reset.
        /// </summary>
        internal readonly Dictionary<byte, Dictionary<ushort, Server.FireInfo>> Grenades =
            new Dictionary<byte, Dictionary<ushort, Server.FireInfo>>();

        /// <summary>
        /// GameClock times the match, StartupClock the pre-game, GameTime the span written into the
        /// GameOver packet, and BuildPhaseClock the build phase; each Send*Clock method broadcasts
        /// one of them as elapsed milliseconds.
        /// </summary>
        internal Stopwatch GameClock = new Stopwatch();
        internal Stopwatch StartupClock = new Stopwatch();
        internal Stopwatch GameTime = new Stopwatch();
        internal Stopwatch BuildPhaseClock = new Stopwatch();
        /// <summary>
        /// Starts true, so a new game is in pre-game until something clears the flag; in FreeBuild,
        /// SetupClocks clears it at once.
        /// </summary>
        internal bool InPregame = true;
        internal int PreGameLength = 15;
        internal int StartUpRate = 2000;
        internal int GameClockRate = 5000;

        /// <summary>
        /// Started by StartSpleefRound and stopped and zeroed by Reset.
        /// </summary>
        internal Stopwatch SpleefPreRoundClock = new Stopwatch();
        /// <summary>
        /// Indices of the players in the current Spleef round, rebuilt every time StartSpleefRound
        /// runs.
        /// </summary>
        internal List<byte> SpleefPlayers = new List<byte>();
        /// <summary>
        /// Player indices in the order the players died. In LavaSurvival and HideAndACeek, GameOver
        /// treats anyone missing from this list as a survivor. In the remaining free-for-all modes
        /// it uses a player's position here as the ranking value.
        /// </summary>
        internal List<byte> PlayerDeathOrder = new List<byte>();

        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// GameItems is built from the Server here, so it exists before the first Reset or GameOver
        /// clears it.
        /// </summary>
        internal ServerGame(NetServer netServer, Server server)
        {
            _netServer = netServer;
            _server = server;

            GameItems = new ServerGameItems(_server);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reset server game
        /// </summary>
        internal void Reset()
        {
            // reset each player object
            foreach (ServerPlayer player in Players.Values)
            {
                // Each player's own state is reset first, so the SendScore call further down
                // writes the fresh per-player values.
                player.Reset();
            }

            //
            // reset items
            //
            GameItems.Clear();



            // A call on the item type itself, separate from clearing this game's item collection
            // above.
            ServerGameItem.Reset();

            //
            // reset clocks
            //

            SetupClocks();

            //
            // reset score
            //
            RedScore = 0;
            // Every counter must be zero before SendScore runs, or clients would receive the
            // previous match's totals.
            BlueScore = 0;
            SmBlueBlocks = 0;
            SmRedBlocks = 0;
            BlueResources = RedResources = 0;
            // Broadcasts the zeroed scores; in Onslaught this call also pushes and clears any
            // pending per-player resources.
            SendScore();

            // Team resources and trebuchet sections are used only in SiegeMode, so other modes
            // skip both the broadcast and the section reset.
            if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.SiegeMode)
            {
                SendResources();

                this.RedTeamTrebuchetSection = new TrebuchetSection { IsComplete = false, Section = 0 };
                this.BlueTeamTrebuchetSection = new TrebuchetSection { IsComplete = false, Section = 0 };
            }

            // Runs after players are reset, so the lowest connected index that is not on the
            // cheater list becomes the controller for the new match.
            this.FindNewControllingPlayer();

            //
            // Reset grenades
            //
            Grenades.Clear();

            //
            // Reset Auto Balancing system
            //
            _server.NextScoreSend = 0f;

            //
            // Spleef
            //
            this.SpleefPlayers.Clear();
            // The clock is stopped and zeroed and the flag cleared, so SendClocks falls back to
            // the other clocks until StartSpleefRound runs again.
            this.SpleefPreRoundClock.Reset();
            this.InSpleefPreRound = false;


            this.InBuildPhase = false;

            // Cleared so the death order from the last match cannot affect survival winners or
            // free-for-all rankings.
            this.PlayerDeathOrder.Clear();
        }

        internal void SendResources()
        {
            // Packet layout: type byte, game mode byte, then blue and red resources as ints in
            // that order. It goes reliable and ordered to every connection.
            var message = _netServer.CreateMessage();

            message.Write((byte)PacketTypes.XYZ_ResourcesChange);
            message.Write((byte)CurrentGame.Gmmi.CurrentGameMode);

            message.Write((int)(this.BlueResources));
            message.Write((int)(this.RedResources));

            _server.SendMessage(PacketTypes.XYZ_ResourcesChange, message, _netServer.Connections, NetDeliveryMethod.ReliableOrdered, 18);
        }

        /// <summary>
        /// Tell other players who the new controlling player is
        /// </summary>
        internal void FindNewControllingPlayer()
        {
            // 0xff marks 'no controller' and is also the largest byte, so any real index compares
            // below it. Example: connected players 3, 1 and 5, with 1 on the cheater list, give 3,
            // because 3 < 255 and 5 is not below 3.
            CurrentGame.ControllingPlayerIndex = 0xff;

            foreach (ServerPlayer player in Players.Values)
            {
                if (player.StillConnected && player.Index < CurrentGame.ControllingPlayerIndex && !_server.CheaterList.Contains(player.Connection))
                {
                    CurrentGame.ControllingPlayerIndex = player.Index;
                }
            }

            // If nobody qualifies, the marker stays 0xff and nothing is broadcast.
            if (CurrentGame.ControllingPlayerIndex != 0xff)
            {
                SendControllingPlayerIndex();
            }
        }

        internal void SendControllingPlayerIndex(NetConnection connection = null)
        {
            // Nothing is sent while the server has no connections. With no connection argument the
            // index goes to every connection; with one, it goes only to that peer.
            if (_netServer.Connections.Count > 0)
            {
                NetOutgoingMessage message = _netServer.CreateMessage();

                message.Write((byte)PacketTypes.ControllingPlayerIndex);
                message.Write(CurrentGame.ControllingPlayerIndex);

                if (connection == null)
                    _server.SendMessage(PacketTypes.ControllingPlayerIndex, message, _netServer.Connections, NetDeliveryMethod.ReliableOrdered, 15);
                else
                    _server.SendMessage(PacketTypes.ControllingPlayerIndex, message, connection, NetDeliveryMethod.ReliableOrdered, 15);
            }
        }

        /// <summary>
        /// Send info about each player's ping
        /// </summary>
        internal void SendAllPings()
        {
            // Sends one packet per connected player rather than one combined packet, and each
            // packet goes to all connections.
            foreach (ServerPlayer player in Players.Values)
            {
                if (player.StillConnected)
                {
                    SendIndividualPing(player);
                }
            }
        }

        internal void SendIndividualPing(ServerPlayer player)
        {
            NetOutgoingMessage om = _netServer.CreateMessage();

            om.Write((byte)PacketTypes.AverageRoundtrip);
            om.Write(player.Index);
            // Lidgren reports the average round trip in seconds, so multiplying by 1000 writes
            // milliseconds as a float; 0.085 becomes 85.
            om.Write(player.Connection.AverageRoundtripTime * 1000);

            _server.SendMessage(PacketTypes.AverageRoundtrip, om, _netServer.Connections, NetDeliveryMethod.ReliableOrdered, 7);
        }

        /// <summary>
        /// Send the current scores
        /// </summary>
        internal void SendScore()
        {
            // Packet layout: type, mode, red score, blue score, player count as a byte, then each
            // player's score block in dictionary order.
            NetOutgoingMessage om = _netServer.CreateMessage();

            om.Write((byte)PacketTypes.Score);
            om.Write((byte)CurrentGame.Gmmi.CurrentGameMode);

            om.Write(RedScore);
            om.Write(BlueScore);

            // The count is cast to a byte, and WriteScores must write exactly one block per player
            // for readers to stay aligned with the count.
            om.Write((byte)Players.Count);

            foreach (ServerPlayer player in Players.Values)
            {
                player.WriteScores(om);
            }
            _server.SendMessage(PacketTypes.Score, om, _netServer.Connections, NetDeliveryMethod.ReliableOrdered, 6);

            // In Onslaught a player's Resources is a pending amount. It is sent only to that
            // player's connection and then zeroed, so each amount is delivered once. Players with
            // nothing pending get no packet.
            if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Onslaught)
            {
                foreach (ServerPlayer player in Players.Values)
                {
                    if (player.Resources != 0)
                    {
                        NetOutgoingMessage om3 = _netServer.CreateMessage();

                        om3.Write((byte)PacketTypes.XYZ_ResourcesChange);
                        om3.Write((byte)CurrentGame.Gmmi.CurrentGameMode);
                        om3.Write(player.Resources);

                        _server.SendMessage(PacketTypes.XYZ_ResourcesChange, om3, player.Connection, NetDeliveryMethod.ReliableOrdered, 12);
                        player.Resources = 0;
                    }
                }
            }
        }

        internal void GameOver(bool sendStats)
        {
            // Ends the match once. It disconnects cheaters, rebalances teams and works out the
            // outcome for the mode. It may then submit stats and ranked changes, broadcasts scores
            // and the GameOver packet, and finally resets teams, clocks and items.
            if (this.State != ServerGameState.XYZ_MatchStarted) return;

            State = ServerGameState.XYZ_InLobby;
            // Every connection on the cheater list is disconnected with the text "PlayerQuit"
            // before any result is calculated.
            foreach (NetConnection connection in _server.CheaterList)
            {
                connection.Disconnect("PlayerQuit");
            }
            // STEP 1: change team in setup phase

            {
                // assign new teams so that the teams are equal in size
                int blueNum;
                int redNum;
                // Runs only in team modes and counts only connected players; whenever a player is
                // moved, the server's TeamChanged flag is set.
                if (CurrentGame.Gmmi.CurrentGameModeHasTeams())
                {
                    blueNum = 0;
                    redNum = 0;

                    foreach (ServerPlayer player in Players.Values)
                    {
                        if (player.StillConnected)
                        {
                            if (player.Team == Team.XYZ_Red)
                            {
                                if (blueNum < 8)
                                {
                                    blueNum++;
                                }
                                else
                                {
                                    player.Team = Team.XYZ_Blue;
                                    player.SelectedTeam = Team.XYZ_Red;
                                    redNum++;
                                    _server.TeamChanged = true;
                                }
                            }
                            else if (player.Team == Team.XYZ_Blue)
                            {
                                if (redNum < 8)
                                {
                                    redNum++;
                                }
                                else
                                {
                                    player.Team = Team.XYZ_Red;
                                    player.SelectedTeam = Team.XYZ_Blue;
                                    blueNum++;
                                    _server.TeamChanged = true;
                                }
                            }
                        }
                    }
                }

                // We want to fetch new user data before next game start
                foreach (ServerPlayer serverPlayer in Players.Values)
                {
                    // Cheaters keep their DataIsSyncd value; every other player is flagged so
                    // their user data is fetched again before the next game.
                    if (!_server.CheaterList.Contains(serverPlayer.Connection))
                    {
                        serverPlayer.DataIsSyncd = false;
                    }
                }
            }

            // Default outcome, so a mode with no case in the switch ends as a tie with no winner.
            GameOverReason reason = GameOverReason.XYZ_Tie;
            ServerPlayer winningPlayer = null;

            // STEP 2: find winning team and send game over packet

            {
                // find game over state and winner
                switch (CurrentGame.Gmmi.CurrentGameMode)
                {
                    case GameTypes.DeathMatch:
                        {
                            // Uses two passes: first find the highest kill count, then the first
                            // player holding it wins unless a second player holds it too, which
                            // makes a tie. Kills 5, 7, 7 give a tie; kills 5, 7, 3 give the player
                            // with 7.
                            uint maxKills = 0;

                            // find max kills
                            foreach (ServerPlayer player in Players.Values)
                            {
                                maxKills = Math.Max(maxKills, player.Kills);
                            }

                            // count how many have max kills
                            foreach (ServerPlayer player in Players.Values)
                            {
                                if (player.Kills == maxKills)
                                {
                                    if (winningPlayer == null)
                                    {
                                        winningPlayer = player;
                                        reason = GameOverReason.XYZ_IndividualWin;
                                    }
                                    else
                                    {
                                        reason = GameOverReason.XYZ_Tie;
                                        // This break leaves only the foreach; the case itself
                                        // still ends at the break below.
                                        break;
                                    }
                                }
                            }
                            break;
                        }

                    case GameTypes.TeamDeathMatch:
                    case GameTypes.CaptureTheFlag:
                        {
                            // A plain comparison of team scores; equal scores, including 0 to 0,
                            // are a tie.
                            if (RedScore > BlueScore)
                            {
                                reason = GameOverReason.XYZ_RedWin;
                            }
                            else if (RedScore < BlueScore)
                            {
                                reason = GameOverReason.XYZ_BlueWin;
                            }
                            else
                            {
                                reason = GameOverReason.XYZ_Tie;
                            }
                            break;
                        }

                    case GameTypes.SiegeMode:
                        {
                            // The team whose trebuchet Section is higher wins; IsComplete plays no
                            // part in the decision.
                            if (this.RedTeamTrebuchetSection.Section > this.BlueTeamTrebuchetSection.Section)
                            {
                                reason = GameOverReason.XYZ_RedWin;
                            }
                            else if (this.RedTeamTrebuchetSection.Section < this.BlueTeamTrebuchetSection.Section)
                            {
                                reason = GameOverReason.XYZ_BlueWin;
                            }
                            else
                            {
                                reason = GameOverReason.XYZ_Tie;
                            }
                        }
                        break;
                    case GameTypes.Onslaught:
                    case GameTypes.Spleef:
                    case GameTypes.MeteorSurvival:
                        {
                            // Starting at -1 lets the first player set the maximum even with a
                            // score of 0. A later equal score clears the winner, but a higher
                            // score after that wins outright: scores 4, 4, 6 give the player with
                            // 6.
                            int maxScore = -1;
                            reason = GameOverReason.XYZ_Tie;
                            foreach (ServerPlayer player in Players.Values)
                            {
                                if (player.Score > maxScore)
                                {
                                    maxScore = player.Score;
                                    winningPlayer = player;
                                    reason = GameOverReason.XYZ_IndividualWin;
                                }
                                else if (player.Score == maxScore)
                                {
                                    winningPlayer = null;
                                    reason = GameOverReason.XYZ_Tie;
                                }
                            }

                            break;
                        }

                    case GameTypes.Race:
                        {
                            // Players are ordered by lap, then by checkpoint within the same lap,
                            // then by the lower CheckpointTime at the same checkpoint. The best
                            // player so far is kept as winner, and equal places never turn the
                            // result into a tie.
                            reason = GameOverReason.XYZ_Tie;
                            int maxLap = 0;
                            int maxCheckpoint = 0;
                            float maxCheckpointTime = 0;
                            foreach (ServerPlayer player in Players.Values)
                            {
                                if (player.Lap > maxLap)
                                {
                                    maxLap = player.Lap;
                                    maxCheckpoint = player.Checkpoint;
                                    maxCheckpointTime = player.CheckpointTime;
                                    winningPlayer = player;
                                    reason = GameOverReason.XYZ_IndividualWin;
                                }
                                else if (player.Lap == maxLap)
                                {
                                    if (player.Checkpoint > maxCheckpoint)
                                    {
                                        maxCheckpoint = player.Checkpoint;
                                        maxCheckpointTime = player.CheckpointTime;
                                        winningPlayer = player;
                                        reason = GameOverReason.XYZ_IndividualWin;
                                    }
                                    else if (player.Checkpoint == maxCheckpoint && player.CheckpointTime < maxCheckpointTime)
                                    {
                                        maxCheckpointTime = player.CheckpointTime;
                                        winningPlayer = player;
                                        reason = GameOverReason.XYZ_IndividualWin;
                                    }
                                }
                            }
                            break;
                        }
                    case GameTypes.LavaSurvival:
                    case GameTypes.HideAndACeek:
                        {
                            // Hide and Ceek & Lava Survival
                            foreach (ServerPlayer player in Players.Values)
                            {
                                // Only connected, non-spectator players who chose a class count,
                                // and anyone not in PlayerDeathOrder is a survivor. One survivor
                                // wins. Two or more make a tie, and the loop stops at the second.
                                // No survivor also gives a tie.
                                if (player.Team != Team.XYZ_Spectator && player.ChooseInitialClass && player.StillConnected)
                                {
                                    if (!PlayerDeathOrder.Contains(player.Index))
                                    {
                                        if (winningPlayer == null)
                                        {
                                            winningPlayer = player;
                                        }
                                        else
                                        {
                                            winningPlayer = null;
                                            break;
                                        }
                                    }
                                }
                            }
                            reason = winningPlayer == null ? GameOverReason.XYZ_Tie : GameOverReason.XYZ_IndividualWin;
                            break;
                        }
                    default:
                        break;
                }

                #region Win loss calculation

                // Stats and rank changes are skipped entirely on LAN servers, and they also need
                // sendStats and a GameId other than -1.
                if (!this._server.IsLan)
                {
                    if (sendStats && this.GameId != -1)
                    {
                        var setting = new GameSettings();
                        {
                            setting.game_id = this.GameId;
                            setting.game_length = (float)this._server.GameLengthStopwatch.Elapsed.TotalMinutes;
                            setting.game_type = (GuncraftDataService.GameSettings.GameType)CurrentGame.Gmmi.CurrentGameMode;
                            // A map id with no content gives an empty map name instead of failing.
                            Map map = GunCraftShared.Maps.GetContent(_server.MapId);
                            if (map != null) setting.map_name = map.Name;
                            else setting.map_name = "";
                            setting.submit_date = DateTime.UtcNow;
                            // For an individual win the winner's name is sent; otherwise the
                            // reason's enum name is sent, such as XYZ_RedWin or XYZ_Tie.
                            if (reason == GameOverReason.XYZ_IndividualWin) setting.winning_team = winningPlayer.Name;
                            else setting.winning_team = reason.ToString();
                        }

                        // The submission runs on a BackgroundWorker, with the settings object as
                        // the worker argument, so the WCF call happens off the thread running
                        // GameOver.
                        var inBackground = new BackgroundWorker();
                        inBackground.DoWork += SubmitSettingsAsync;
                        inBackground.WorkerSupportsCancellation = false;
                        inBackground.WorkerReportsProgress = false;
                        inBackground.RunWorkerAsync(setting);

                        #region more stats

                        // Rank changes apply only to ranked, non-LAN matches outside Onslaught and
                        // Spleef. A tie changes no ranks, but the rank upload and
                        // SendRanksToPlayers below still run.
                        if (CurrentGame.Gmmi.RankedMatch
                            && !this._server.Nsi.IsLan
                            && CurrentGame.Gmmi.CurrentGameMode != GameTypes.Onslaught
                            && CurrentGame.Gmmi.CurrentGameMode != GameTypes.Spleef)
                        {
                            if (reason != GameOverReason.XYZ_Tie)
                            {
                                if (CurrentGame.Gmmi.CurrentGameModeHasTeams())
                                {
                                    // STEP 1: Win Loss
                                    var results = new List<GunCraftShared.RankPlayerStruct>();
                                    foreach (ServerPlayer player in Players.Values)
                                    {
                                        // Players who left a ranked match early are still
                                        // included, with their team, if they are ranked
                                        // (PlayerRank not -1) and not spectating.
                                        if (player.StillConnected || player.LeftRankedMatchEarly)
                                        {
                                            if (player.Team != Team.XYZ_Spectator && player.PlayerRank != -1)
                                            {
                                                var inside = new GunCraftShared.RankPlayerStruct();
                                                inside.Index = player.Index;
                                                inside.Team = player.Team;
                                                inside.Rank = player.PlayerRank;
                                                results.Add(inside);
                                            }
                                        }
                                    }

                                    // For each player index the result holds a pair: Item1 is
                                    // added on a win and Item2 subtracted on a loss, as applied
                                    // below. A null result leaves every rank unchanged.
                                    Dictionary<byte, Tuple<int, int>> winLoss = GunCraftShared.CalcTeamRankWinLoss(results);

                                    if (winLoss != null)
                                    {
                                        foreach (ServerPlayer player in Players.Values)
                                        {
                                            if (player.PlayerRank != -1 && player.Team != Team.XYZ_Spectator && winLoss.ContainsKey(player.Index))
                                            {
                                                // Leaving early costs the loss amount once more, on
                                                // top of the normal win or loss adjustment below;
                                                // with Item2 of 12 on the losing team, the player
                                                // loses 24 in total.
                                                if (player.LeftRankedMatchEarly)
                                                {
                                                    player.PlayerRank = player.PlayerRank - winLoss[player.Index].Item2;
                                                }

                                                // Red players gain only on XYZ_RedWin. Every other
                                                // player here, any non-red team included, gains only
                                                // on XYZ_BlueWin.
                                                if (player.Team == Team.XYZ_Red)
                                                {
                                                    if (reason == GameOverReason.XYZ_RedWin)
                                                    {
                                                        player.PlayerRank = player.PlayerRank + winLoss[player.Index].Item1;
                                                    }
                                                    else
                                                    {
                                                        player.PlayerRank = player.PlayerRank - winLoss[player.Index].Item2;
                                                    }
                                                }
                                                else
                                                {
                                                    if (reason == GameOverReason.XYZ_BlueWin)
                                                    {
                                                        player.PlayerRank = player.PlayerRank + winLoss[player.Index].Item1;
                                                    }
                                                    else
                                                    {
                                                        player.PlayerRank = player.PlayerRank - winLoss[player.Index].Item2;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (!CurrentGame.Gmmi.CurrentGameModeHasTeams())
                                {
                                    // STEP 1: Win Loss
                                    var results = new List<Tuple<GunCraftShared.RankPlayerStruct, int>>();
                                    foreach (ServerPlayer player in Players.Values)
                                    {
                                        if (player.StillConnected)
                                        {
                                            // Race also admits spectators but adds only racers
                                            // marked Finished; every other mode takes
                                            // non-spectators only.
                                            if (player.Team != Team.XYZ_Spectator || CurrentGame.Gmmi.CurrentGameMode == GameTypes.Race)
                                            {
                                                if (player.PlayerRank != -1)
                                                {
                                                    // Each entry pairs the player's rank with a
                                                    // performance value: kills in DeathMatch, score in
                                                    // Spleef, negated finish time in Race, and death
                                                    // position otherwise.
                                                    if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.DeathMatch)
                                                    {
                                                        results.Add(
                                                            Tuple.Create(
                                                                new GunCraftShared.RankPlayerStruct() { Index = player.Index, Team = player.Team, Rank = player.PlayerRank },
                                                                (int)player.Kills));
                                                    }
                                                    else if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Spleef)
                                                    {
                                                        results.Add(
                                                            Tuple.Create(
                                                                new GunCraftShared.RankPlayerStruct() { Index = player.Index, Team = player.Team, Rank = player.PlayerRank },
                                                                player.Score));
                                                    }
                                                    else if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Race)
                                                    {
                                                        if (player.Finished)
                                                        {
                                                            results.Add(
                                                              Tuple.Create(
                                                                  new GunCraftShared.RankPlayerStruct() { Index = player.Index, Team = player.Team, Rank = player.PlayerRank },
                                                                  (int)(player.CheckpointTime * -1000)));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // A survivor, missing from PlayerDeathOrder, gets
                                                        // Players.Count, which is above every death
                                                        // position; the first player to die gets 0.
                                                        int index = this.PlayerDeathOrder.IndexOf(player.Index);
                                                        if (index == -1)
                                                        {
                                                            results.Add(Tuple.Create(
                                                                new GunCraftShared.RankPlayerStruct() { Index = player.Index, Team = player.Team, Rank = player.PlayerRank },
                                                                this.Players.Count));
                                                        }
                                                        else
                                                        {
                                                            results.Add(Tuple.Create(
                                                                new GunCraftShared.RankPlayerStruct() { Index = player.Index, Team = player.Team, Rank = player.PlayerRank },
                                                                index
                                                                ));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (results.Count > 0)
                                    {
                                        // The comparer puts results in order before
                                        // CalcFFARankWinLoss, whose list is read by position, so
                                        // winLose[i] belongs to results[i].
                                        results.Sort(new GunCraftShared.FFAPlayerComparer());
                                        List<int> winLose = GunCraftShared.CalcFFARankWinLoss(results);
                                        for (int i = 0; i < results.Count; i++)
                                        {
                                            // A rank never drops below 0 here: a rank of 10 with a
                                            // change of -25 becomes 0.
                                            Players[results[i].Item1.Index].PlayerRank = Math.Max(0, Players[results[i].Item1.Index].PlayerRank + winLose[i]);
                                        }

                                        // The early-leaver penalty applies only when the
                                        // percentage table has an entry for this number of ranked
                                        // results.
                                        if (GunCraftShared.FFARankWinLossPercentages.ContainsKey(results.Count))
                                        {
                                            foreach (ServerPlayer player in this.Players.Values)
                                            {
                                                if (player.LeftRankedMatchEarly && player.Team != Team.XYZ_Spectator)
                                                {
                                                    // The penalty is the table value at position count -
                                                    // 1 for this result count, times 50, times the
                                                    // count, floored at 0. A value of 0.1 with 4 results
                                                    // removes 0.1 * 50 * 4 = 20.
                                                    player.PlayerRank = Math.Max((int)(player.PlayerRank - (GunCraftShared.FFARankWinLossPercentages[results.Count][results.Count - 1] * 50) * (float)results.Count), 0);
                                                }
                                            }

                                        }
                                    }
                                }
                            }

                            //
                            // STEP 2: Update the rank changes (async)
                            //

                            var toSend = new Dictionary<string, int>();

                            // Names are lower-cased to form the keys, so for players whose names
                            // differ only in case, only the first one's rank is sent.
                            foreach (ServerPlayer player in Players.Values)
                            {
                                if (player.PlayerRank != -1 && player.Team != Team.XYZ_Spectator)
                                {
                                    if (!toSend.ContainsKey(player.Name.ToLowerInvariant()))
                                    {
                                        toSend.Add(player.Name.ToLowerInvariant(), player.PlayerRank);
                                    }
                                }
                            }

                            // The rank upload runs on its own BackgroundWorker, with the
                            // name-to-rank map as the argument.
                            var worker = new BackgroundWorker();
                            worker.DoWork += UpdateRanksAsync;
                            worker.WorkerSupportsCancellation = false;
                            worker.WorkerReportsProgress = false;
                            worker.RunWorkerAsync(toSend);

                            // Called right after the upload starts, without waiting for it to
                            // finish.
                            _server.SendRanksToPlayers();
                        }
                        #endregion
                    }
                }

                #endregion

                // Sends final scores, after any rank changes and before the GameOver packet below,
                // using the same delivery method and final argument.
                SendScore();

                // tell clients that game is over

                foreach (ServerPlayer player in Players.Values)
                {
                    // Each player's block-destruction report goes out before the GameOver packet.
                    player.SendBlocksDestroyed(6);
                }

                {
                    NetOutgoingMessage om = _netServer.CreateMessage();

                    // Packet layout: type, reason byte, game minutes as a float, sendStats, then
                    // the winner's index only for XYZ_IndividualWin. Readers must check the reason
                    // before reading that last field.
                    om.Write((byte)PacketTypes.GameOver);
                    om.Write((byte)reason);
                    om.Write((float)GameTime.Elapsed.TotalMinutes);
                    om.Write(sendStats);
                    if (reason == GameOverReason.XYZ_IndividualWin)
                    {
                        om.Write(winningPlayer.Index);
                    }

                    _server.SendMessage(PacketTypes.GameOver, om, _netServer.Connections, NetDeliveryMethod.ReliableOrdered, 6);
                }

                // STEP 3: reset teams and set players not ready for client state change

                {

                    foreach (ServerPlayer player in Players.Values)
                    {
                        // Disconnected players are marked Kicked here, and
                        // RemoveDisconnectedPlayers is raised after the loop.
                        if (!player.StillConnected)
                        {
                            player.Kicked = true;
                        }

                        // In these solo-style modes every non-spectator is put back on XYZ_Solo
                        // for team, selected team and race team.
                        if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.LavaSurvival || CurrentGame.Gmmi.CurrentGameMode == GameTypes.Race
                            || CurrentGame.Gmmi.CurrentGameMode == GameTypes.HideAndACeek || CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival)
                        {

                            if (player.Team != Team.XYZ_Spectator)
                            {
                                player.Team = Team.XYZ_Solo;
                                player.SelectedTeam = Team.XYZ_Solo;
                                player.RaceTeam = RaceTeam.XYZ_Solo;
                                _server.TeamChanged = true;
                            }
                        }

                        // SelectedTeam is made to match Team for every player, and
                        // ChooseInitialClass is cleared so class choice starts over.
                        player.SelectedTeam = player.Team;
                        player.ChooseInitialClass = false;
                    }

                    RemoveDisconnectedPlayers = true;
                }

            }

            // The startup, build-phase and game clocks stop and zero only after the outcome has
            // gone out; GameTime keeps running and is not reset here.
            StartupClock.Stop();
            StartupClock.Reset();

            this.BuildPhaseClock.Stop();
            this.BuildPhaseClock.Reset();

            GameClock.Stop();
            GameClock.Reset();

            this._server.GameLengthStopwatch.Reset();

            GameItems.Clear();
            ProjectileManager.Reset();

            // Writes 1000 into the CaptureTheFlag slot of timeToRespawn at the end of every match,
            // whatever the mode.
            CurrentGame.Gmmi.timeToRespawn[(byte)GameTypes.CaptureTheFlag] = 1000;
        }

        /// <summary>
        /// Submits the game settings to the data service in the background.
        /// </summary>
        private void SubmitSettingsAsync(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread, and the client is disposed by the using block after its
            // single call.
            try
            {
                using (var dataServiceClient = new GameStatsClient("GameStats", GunCraftShared.BackEndEndPoint))
                {
                    dataServiceClient.SubmitGameSettings(GunCraftShared.AuthToken, (GameSettings)e.Argument);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends the updated player ranks to the data service in the background.
        /// </summary>
        private void UpdateRanksAsync(object sender, DoWorkEventArgs e)
        {
            // Same pattern as SubmitSettingsAsync, except that an exception is passed to the
            // shared logger before the worker ends.
            try
            {
                using (var dataServiceClient = new GameStatsClient("GameStats", GunCraftShared.BackEndEndPoint))
                {
                    dataServiceClient.UpdateRanksForPlayers(GunCraftShared.AuthToken, (Dictionary<string, int>)e.Argument);
                }
            }
            catch (Exception ex)
            {
                GunCraftShared.Logger.LogInfo(ex);
            }
        }

        /// <summary>
        /// tell clients how many kills a player has
        /// </summary>
        internal void Score(ServerPlayer scoringPlayer, ServerPlayer killedPlayer, ServerPlayer assistedPlayer)
        {
            // A non-null killedPlayer always gains a death. The scorer gains a kill unless the
            // kill was a suicide or, in team modes, a kill of a teammate.
            if (killedPlayer != null)
            {
                killedPlayer.Deaths++;
                if (scoringPlayer != null && scoringPlayer != killedPlayer)
                {
                    // killing own team doesn't count to stats
                    if (!CurrentGame.Gmmi.CurrentGameModeHasTeams() || scoringPlayer.Team != killedPlayer.Team)
                    {
                        scoringPlayer.Kills++;
                    }
                }

            }
            if (scoringPlayer != null)
            {
                // update team score
                if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.TeamDeathMatch)
                {
                    // TeamDeathMatch adds a team point only for killing an enemy, and a scorer on
                    // neither red nor blue adds nothing.
                    if (killedPlayer != null)
                    {
                        // if player killed the other team

                        if (scoringPlayer != killedPlayer && killedPlayer.Team != scoringPlayer.Team)
                        {
                            if (scoringPlayer.Team == Team.XYZ_Red)
                            {
                                RedScore++;
                            }
                            else if (scoringPlayer.Team == Team.XYZ_Blue)
                            {
                                BlueScore++;
                            }
                        }
                    }
                }
                else if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.CaptureTheFlag)
                {
                    // In CaptureTheFlag, a call with no killed player and no assist counts as a
                    // flag capture and scores a team point; kills add nothing to the team score.
                    if (killedPlayer == null && assistedPlayer == null)
                    {
                        // player captured the flag
                        if (scoringPlayer.Team == Team.XYZ_Red)
                        {
                            RedScore++;
                        }
                        else if (scoringPlayer.Team == Team.XYZ_Blue)
                        {
                            BlueScore++;
                        }
                    }
                }
                else if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.LavaSurvival)
                {
                    // LavaSurvival adds a kill to the scorer on every call that has one.
                    scoringPlayer.Kills++;
                }
            }

            // increment assist score
            if (assistedPlayer != null)
            {
                assistedPlayer.Assists++;
            }

            // ScoreChanged is set on every call, whatever actually changed.
            _server.ScoreChanged = true;
            if (scoringPlayer != null)
            {
                // scores2win is indexed by the mode's number. With a target of 25 in
                // TeamDeathMatch, the call that brings either team to 25 ends the match; modes
                // outside this switch never end here.
                int scoreToWinKey = CurrentGame.Gmmi.scores2win[(int)CurrentGame.Gmmi.CurrentGameMode];
                // check for game over due to score
                switch (CurrentGame.Gmmi.CurrentGameMode)
                {
                    case GameTypes.DeathMatch:
                        // The match ends when this scorer reaches the target, and GameOver then
                        // works out the winner again from all players' kills.
                        if (scoringPlayer.Kills >= scoreToWinKey)
                        {
                            // game over, individual wins
                            GameOver(true);
                        }
                        break;
                    case GameTypes.TeamDeathMatch:
                    case GameTypes.CaptureTheFlag:
                        if (RedScore >= scoreToWinKey || BlueScore >= scoreToWinKey)
                        {
                            // game over, team wins
                            GameOver(true);
                        }
                        break;
                }
            }
        }

        internal void SendClocks()
        {
            // send game clock

            if (InBuildPhase)
            {
                SendBuildPhaseClock();
            }
            else if (InPregame)
            {
                SendStartupClock();
            }
            else if (InSpleefPreRound)
            {
                SendSpleefPreRoundClock();
            }
            else
            {
                SendGameClock();
            }
        }

        private void SetupClocks()
        {
            // start pre-game clock, which will be overtaken by game clock once startup is completed
            // first pre-game clock will regulate how long before everyone is synced and the match begins

            InPregame = true;
            // StartupClock restarts from zero, while the build-phase and game clocks are stopped
            // and zeroed.
            InBuildPhase = false;
            GCTimer = 0;

            StartupClock.Reset();
            StartupClock.Start();

            this.BuildPhaseClock.Reset();

            GameClock.Reset();

            // FreeBuild has no pre-game: the game clock starts at once and is broadcast, and both
            // phase flags end up false.
            if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.FreeBuild)
            {
                GameClock.Start();
                SendGameClock();
                InPregame = false;
                InBuildPhase = false;
            }
            else
            {
                SendStartupClock();
            }
        }

        private void SendStartupClock()
        {
            // Every clock packet has the same layout: the Clock type, a ClockType byte, then
            // elapsed milliseconds as a double, sent to everyone on sequence channel 15.
            NetOutgoingMessage om = _netServer.CreateMessage();

            om.Write((byte)PacketTypes.Clock);
            om.Write((byte)ClockType.StartUp);
            om.Write(StartupClock.Elapsed.TotalMilliseconds);

            _netServer.SendToAll(om, null, NetDeliveryMethod.ReliableOrdered, 15);
        }

        private void SendGameClock()
        {
            NetOutgoingMessage om = _netServer.CreateMessage();

            om.Write((byte)PacketTypes.Clock);
            om.Write((byte)ClockType.Game);
            om.Write(GameClock.Elapsed.TotalMilliseconds);

            _netServer.SendToAll(om, null, NetDeliveryMethod.ReliableOrdered, 15);
        }

        private void SendBuildPhaseClock()
        {
            NetOutgoingMessage om = _netServer.CreateMessage();

            om.Write((byte)PacketTypes.Clock);
            om.Write((byte)ClockType.BuildPhase);
            om.Write(this.BuildPhaseClock.Elapsed.TotalMilliseconds);

            _netServer.SendToAll(om, null, NetDeliveryMethod.ReliableOrdered, 15);
        }

        private void SendSpleefPreRoundClock()
        {
            NetOutgoingMessage om = _netServer.CreateMessage();

            om.Write((byte)PacketTypes.Clock);
            om.Write((byte)ClockType.SpleefPreRound);
            om.Write(this.SpleefPreRoundClock.Elapsed.TotalMilliseconds);

            _netServer.SendToAll(om, null, NetDeliveryMethod.ReliableOrdered, 15);
        }

        internal void SendSound(byte playerIndex, byte sound, bool start)
        {
            // Packet layout: type, player index, sound byte, start flag; broadcast to every
            // connection on sequence channel 21.
            var message = _netServer.CreateMessage();

            message.Write((byte)PacketTypes.XYZ_SoundMessage);
            message.Write(playerIndex);
            message.Write(sound);
            message.Write(start);

            _netServer.SendToAll(message, null, NetDeliveryMethod.ReliableOrdered, 21);
        }

        internal void SendNextWave(uint reward)
        {
            // The wave reward is written as a uint and broadcast on sequence channel 12.
            var om = _netServer.CreateMessage();

            om.Write((byte)PacketTypes.NextWaveMessage);
            om.Write(reward);

            _netServer.SendToAll(om, null, NetDeliveryMethod.ReliableOrdered, 12);
        }

        internal bool AllPlayersDead()
        {
            // Never reports everyone dead during the build phase or the pre-game.
            if ((this.InBuildPhase) || this.InPregame)
            {
                return false;
            }

            foreach (var player in Players.Values)
            {
                // A player counts as alive only if connected, past class choice, on XYZ_Solo and
                // not in any of the four listed animations; the first such player ends the search.
                // With no players at all the result is true.
                if (player.StillConnected
                    && player.ChooseInitialClass
                    && player.Team == Team.XYZ_Solo
                    && player.AnimationId != (byte)AnimationTypes.Sit
                    && player.AnimationId != (byte)AnimationTypes.Sit2
                    && player.AnimationId != (byte)AnimationTypes.Dance_01
                    && player.AnimationId != (byte)AnimationTypes.Clapping
                    )
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Spleef
        /// </summary>
        internal void StartSpleefRound()
        {
            // respawn everyone prior
            foreach (ServerPlayer player in this.Players.Values)
            {
                // Players still waiting to respawn are brought back before the pre-round starts.
                if (player.IsRespawning)
                {
                    player.Respawn(0);
                }
            }

            // tell client to start pre-round
            NetOutgoingMessage message = this._server.server.CreateMessage();
            // The prepare packet carries only its type byte.
            message.Write((byte)PacketTypes.XYZ_SpleefPrepareRound);

            this._server.SendMessage(PacketTypes.XYZ_SpleefPrepareRound, message, this._server.server.Connections, NetDeliveryMethod.ReliableOrdered, 20);

            // start server side pre-round
            this.InSpleefPreRound = true;
            this.SpleefPreRoundClock.Reset();
            this.SpleefPreRoundClock.Start();
            // Reset stops and zeroes the match clock, so it stays at zero through the pre-round.
            this.GameClock.Reset();

            // list these players into the Spleef players pool
            this.SpleefPlayers.Clear();

            // The pool uses the same test as AllPlayersDead, minus the animation check: connected,
            // class chosen and on XYZ_Solo.
            foreach (ServerPlayer player in Players.Values)
            {
                if (player.ChooseInitialClass && player.StillConnected && player.Team == Team.XYZ_Solo)
                {
                    this.SpleefPlayers.Add(player.Index);
                }
            }
        }

        #endregion
    }
}
