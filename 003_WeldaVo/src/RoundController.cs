/*
 * Runs a networked match round on the server: it resets stats and timers, broadcasts scores, host
 * id, pings and timer ticks over the Lidgren server, counts kills, and at the end balances teams,
 * picks a winner and adjusts ratings. `ResetRound` starts a round through `StartCountdown`, and
 * `SendTimerTick` is then called repeatedly to tell clients which clock is running. `RegisterKill`
 * updates per-player counters and team scores and calls `EndRound` once the mode's kill limit is
 * reached. `EndRound` acts only while `phase` is `XYZ_MatchStarted` and moves it to `XYZ_InLobby`,
 * so repeated calls do nothing. The `players` dictionary, keyed by player id, is the state that
 * every method reads.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using GuncraftDataService;

using Lidgren.Network;

#endregion

internal sealed partial class RoundController
{
    #region Fields

    /// <summary>
    /// Server used to create every outgoing message; its `Connections` list is the audience for
    /// broadcasts.
    /// </summary>
    private readonly NetServer group;

    /// <summary>
    /// Game server that owns the actual send helpers, the game timer, the pending-disconnect list
    /// and the `TeamsDirty` flag that this class sets.
    /// </summary>
    private readonly GameServer owner;

    internal double phaseTime;

    internal double secondaryTime;

    internal double tertiaryTime;

    internal bool isIntermission;

    internal GamePhase phase;

    internal bool isCountingDown;

    internal int blueScore;

    internal int redScore;

    internal int roundCounter;

    internal int spawnCounter;

    internal int mapRound;

    internal int mapSubRound;

    internal readonly Leaderboard leaderboard;

    internal long gameId;

    internal bool isGameFinished;

    internal byte winnerCode;

    /// <summary>
    /// Per-team siege totals compared by `Points` in `EndRound`; they are only reinitialised by
    /// `ResetRound` when the mode is `SiegeMode`.
    /// </summary>
    internal RoundController.SiegeScore redSiegeState;

    internal RoundController.SiegeScore blueSiegeState;

    internal Stopwatch freeBuildTimer = new Stopwatch();

    internal Stopwatch warmupTimer = new Stopwatch();

    internal Stopwatch matchTimer = new Stopwatch();

    internal Stopwatch overtimeTimer = new Stopwatch();

    /// <summary>
    /// Starts true so that, before any reset, `SendTimerTick` sends warmup ticks rather than play
    /// ticks.
    /// </summary>
    internal bool isWarmup = true;

    internal int reconnectSeconds = 15;

    internal int intermissionMs = 2000;

    internal int roundEndMs = 5000;

    internal Stopwatch pauseTimer = new Stopwatch();

    /// <summary>
    /// Every connected player keyed by player id; all broadcasts, scoring and ranking loops walk
    /// its values.
    /// </summary>
    internal readonly Dictionary<byte, NetworkPlayer> players = new Dictionary<byte, NetworkPlayer>();

    internal readonly Dictionary<byte, Dictionary<ushort, GameServer.PhysicsState>> playerChannels = new Dictionary<byte, Dictionary<ushort, GameServer.PhysicsState>>();

    /// <summary>
    /// Snapshot taken by `PauseRound` of the ids that were ready, alive and `XYZ_Solo` when the
    /// pause began.
    /// </summary>
    internal List<byte> alivePlayerIds = new List<byte>();

    /// <summary>
    /// Elimination order; `EndRound` uses a player's index here as a rank, so players eliminated
    /// earlier get lower values.
    /// </summary>
    internal List<byte> eliminatedIds = new List<byte>();

    #endregion

    #region Constructors

    /// <summary>
    /// Stores the server and owner and creates the leaderboard, which is given the owner.
    /// </summary>
    internal RoundController(NetServer NetServer, GameServer sg2)
    {
        this.group = NetServer;
        this.owner = sg2;
        this.leaderboard = new Leaderboard(owner);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Puts the controller back to the start of a round: it clears stats and ids, starts the warmup
    /// (or free-build) clock, zeroes the counters and pushes the fresh state to all clients.
    /// </summary>
    internal void ResetRound()
    {
        foreach (NetworkPlayer player in this.players.Values)
        {
            // Stats are cleared before `SendRoundState` below, so clients receive zeroed
            // per-player stats together with the zeroed team scores.
            player.ResetStats();
        }

        this.leaderboard.Clear();
        Entity.ResetIds();

        // Starts the warmup clock and sends the first tick; in FreeBuild it starts the play clock
        // straight away.
        this.StartCountdown();

        this.redScore = 0;
        this.blueScore = 0;
        this.roundCounter = 0;
        this.spawnCounter = 0;
        this.mapSubRound = 0;
        this.mapRound = 0;

        // Sent after the counters are zeroed, so clients see 0–0 and round 0.
        this.SendRoundState();

        if (GlobalState.DefaultInput.Mode == GameMode.SiegeMode)
        {
            // Sends `mapRound` and `mapSubRound`, which were already zeroed above; the siege point
            // totals are then reset to zero and not captured.
            this.SendSiegeState();
            this.redSiegeState = new SiegeScore { Captured = false, Points = 0 };
            this.blueSiegeState = new SiegeScore { Captured = false, Points = 0 };
        }

        // Chooses the host again now that a new round starts.
        this.BroadcastRoundLevel();

        this.playerChannels.Clear();

        this.owner.TimerDeadline = 0f;

        this.alivePlayerIds.Clear();

        this.pauseTimer.Reset();

        // Cleared after `StartCountdown`, so a reset always leaves the pause and intermission
        // states off even if they were on before.
        this.isCountingDown = false;
        this.isIntermission = false;
        this.eliminatedIds.Clear();
    }

    /// <summary>
    /// Sends the siege round counters as a Resources message, tagged with the current mode byte,
    /// reliably to all connections on channel 18.
    /// </summary>
    internal void SendSiegeState()
    {
        NetOutgoingMessage msg = this.group.CreateMessage();
        msg.Write((byte)MessageType.Resources);
        msg.Write((byte)GlobalState.DefaultInput.Mode);
        msg.Write(this.mapRound);
        msg.Write(this.mapSubRound);
        this.owner.SendToConnections(MessageType.Resources, msg, this.group.Connections, NetDeliveryMethod.ReliableOrdered, 18);
    }

    /// <summary>
    /// Uses `GlobalState.Mode` as the host id: it picks the lowest player id among alive players
    /// who are not pending disconnect, with 255 meaning nobody qualifies. For example, alive ids 5,
    /// 3 and 1 where 1 is pending disconnect give 3. The id is broadcast only when someone was
    /// found.
    /// </summary>
    internal void BroadcastRoundLevel()
    {
        GlobalState.Mode = 255;
        foreach (NetworkPlayer player in this.players.Values)
        {
            // If Player Is Alive, And The Player ID Is Lower Than Current And Player Is Not About To Be Disconnected, Set It To That Player ID
            if (player.IsAlive && player.PlayerId < GlobalState.Mode && !this.owner.PendingDisconnects.Contains(player.Connection))
            {
                GlobalState.Mode = player.PlayerId;
            }
        }

        if (GlobalState.Mode != 255)
        {
            // A null connection makes `SendHostId` broadcast to every connection.
            this.SendHostId(null);
        }
    }

    /// <summary>
    /// Sends the host id held in `GlobalState.Mode` either to one connection (when `conn` is
    /// non-null) or to all of them; nothing is sent when no client is connected.
    /// </summary>
    internal void SendHostId(NetConnection conn)
    {
        if (group.Connections.Count > 0)
        {
            // Clients Need To Know Who Is Host
            NetOutgoingMessage msg = group.CreateMessage();
            msg.Write((byte)MessageType.ControllingPlayerIndex);
            msg.Write(GlobalState.Mode);
            if (conn != null)
            {
                this.owner.SendToConnection(MessageType.ControllingPlayerIndex, msg, conn, NetDeliveryMethod.ReliableOrdered, 15);
            }
            else
            {
                this.owner.SendToConnections(MessageType.ControllingPlayerIndex, msg, group.Connections, NetDeliveryMethod.ReliableOrdered, 15);
            }
        }
    }

    /// <summary>
    /// Broadcasts a ping message for each alive player only.
    /// </summary>
    internal void SendAllPlayerPings()
    {
        foreach (NetworkPlayer player in this.players.Values)
        {
            if (player.IsAlive)
            {
                this.SendPlayerPing(player);
            }
        }
    }

    internal void SendPlayerPing(NetworkPlayer player)
    {
        NetOutgoingMessage msg = group.CreateMessage();
        msg.Write((byte)MessageType.Ping);
        msg.Write(player.PlayerId);
        // Lidgren reports the average round trip in seconds; multiplying by 1000 sends it in
        // milliseconds as a float, so 0.045 s becomes 45.
        msg.Write(player.Connection.AverageRoundtripTime * 1000f);
        this.owner.SendToConnections(MessageType.Ping, msg, group.Connections, NetDeliveryMethod.ReliableOrdered, 7);
    }

    /// <summary>
    /// Broadcasts the score message in this layout: mode byte, red and blue scores as ints, player
    /// count as a byte, then each player's own stats block. The count is cast to a byte, so clients
    /// read the stats blocks in dictionary order. In Onslaught it then sends each player their own
    /// pending respawn timer.
    /// </summary>
    internal void SendRoundState()
    {
        NetOutgoingMessage msg = group.CreateMessage();
        msg.Write((byte)MessageType.Score);
        msg.Write((byte)GlobalState.DefaultInput.Mode);
        msg.Write(this.redScore);
        msg.Write(this.blueScore);
        msg.Write((byte)this.players.Count);
        foreach (NetworkPlayer player in this.players.Values)
        {
            player.WriteStats(msg);
        }

        this.owner.SendToConnections(MessageType.Score, msg, group.Connections, NetDeliveryMethod.ReliableOrdered, 6);

        if (GlobalState.DefaultInput.Mode == GameMode.Onslaught)
        {
            foreach (NetworkPlayer player in this.players.Values)
            {
                if (player.RespawnTimer != 0)
                {
                    msg = group.CreateMessage();
                    msg.Write((byte)MessageType.Resources);
                    msg.Write((byte)GlobalState.DefaultInput.Mode);
                    msg.Write(player.RespawnTimer);
                    this.owner.SendToConnection(MessageType.Resources, msg, player.Connection, NetDeliveryMethod.ReliableOrdered, 12);
                    // Cleared after sending, so each non-zero respawn timer is delivered once only
                    // and later score broadcasts skip that player until it is set again.
                    player.RespawnTimer = 0;
                }
            }
        }
    }

    /// <summary>
    /// Ends the match. It disconnects pending leavers, caps the teams, picks a winner for the mode,
    /// optionally submits results and rating changes in the background, then broadcasts the final
    /// scores and the winner and resets the per-round player flags and timers. `v2Ended` is sent to
    /// clients and also gates result submission.
    /// </summary>
    internal void EndRound(bool v2Ended)
    {
        if (this.phase != GamePhase.XYZ_MatchStarted)
        {
            // The guard together with the phase change below makes the method run only once per
            // match, even when `RegisterKill` reaches the limit again.
            return;
        }

        this.owner.GameTimer.Stop();

        this.phase = GamePhase.XYZ_InLobby;

        // Kick Pending
        foreach (NetConnection connection in this.owner.PendingDisconnects)
        {
            // Pending players are disconnected but stay in `players`, which is why later loops
            // still check `PendingDisconnects`.
            connection.Disconnect("");
        }

        // Balance Teams
        if (GlobalState.DefaultInput.IsModeEnabled())
        {
            // Counts players per side in dictionary iteration order: once a side already holds 8,
            // each further player from it moves to the other side, and `RequestedClass` remembers
            // the side they came from. The receiving side's count is raised without checking its
            // own cap, so with 10 red and 2 blue the last two reds become blue and the result is
            // 8–4.
            int redT = 0;
            int blueT = 0;
            foreach (NetworkPlayer player in this.players.Values)
            {
                if (player.IsAlive)
                {
                    if (player.CurrentClass == TeamSide.XYZ_Red)
                    {
                        if (redT < 8)
                        {
                            redT++;
                        }
                        else
                        {
                            player.CurrentClass = TeamSide.XYZ_Blue;
                            player.RequestedClass = TeamSide.XYZ_Red;
                            blueT++;
                            owner.TeamsDirty = true;
                        }
                    }
                    else if (player.CurrentClass == TeamSide.XYZ_Blue)
                    {
                        if (blueT < 8)
                        {
                            blueT++;
                        }
                        else
                        {
                            player.CurrentClass = TeamSide.XYZ_Red;
                            player.RequestedClass = TeamSide.XYZ_Blue;
                            redT++;
                            owner.TeamsDirty = true;
                        }
                    }
                }
            }
        }

        // Prep for new round
        foreach (NetworkPlayer player in this.players.Values)
        {
            if (!this.owner.PendingDisconnects.Contains(player.Connection))
            {
                player.IsBoosting = false;
            }
        }

        // Find winning team/player
        MatchResult winner = MatchResult.Tie;
        // Stays null unless one player is chosen; every branch below that sets `IndividualWin`
        // also sets it, and the winner announcement and submission read it.
        NetworkPlayer individualWinner = null;
        switch (GlobalState.DefaultInput.Mode)
        {
            case GameMode.DeathMatch:
                {
                    // Find the high kills
                    int topKills = 0;
                    foreach (NetworkPlayer player in this.players.Values)
                    {
                        // `Deaths` is the counter that `RegisterKill` raises on the killer, so
                        // this finds the highest kill count; it starts at 0, so if everyone has 0
                        // all players match.
                        topKills = Math.Max(topKills, (int)player.Deaths);
                    }

                    // See how many players have that, if just one, there is a winner
                    foreach (NetworkPlayer player in this.players.Values)
                    {
                        // The first player at the top count becomes the winner; a second match
                        // turns the result into a tie and stops the loop, so two players tied at
                        // 12 give `Tie`.
                        if (player.Deaths == topKills)
                        {
                            if (individualWinner == null)
                            {
                                individualWinner = player;
                                winner = MatchResult.IndividualWin;
                            }
                            else
                            {
                                winner = MatchResult.Tie;
                                break;
                            }
                        }
                    }
                }
                break;
            case GameMode.TeamDeathMatch:
            case GameMode.CaptureTheFlag:
                {
                    if (this.redScore > this.blueScore)
                    {
                        winner = MatchResult.RedWin;
                    }
                    else if (this.redScore < this.blueScore)
                    {
                        winner = MatchResult.BlueWin;
                    }
                    else
                    {
                        winner = MatchResult.Tie;
                    }
                }
                break;
            case GameMode.SiegeMode:
                {
                    if (this.redSiegeState.Points > this.blueSiegeState.Points)
                    {
                        winner = MatchResult.RedWin;
                    }
                    else if (this.redSiegeState.Points < this.blueSiegeState.Points)
                    {
                        winner = MatchResult.BlueWin;
                    }
                    else
                    {
                        winner = MatchResult.Tie;
                    }
                }
                break;
            case GameMode.Onslaught:
            case GameMode.Spleef:
            case GameMode.MeteorSurvival:
                {
                    // Starting below any non-negative score means the first player always becomes
                    // the leader. A later equal score clears the winner, but a still higher score
                    // restores a single winner, so scores 5, 5, 7 give the player with 7 while 5,
                    // 7, 7 give a tie.
                    int topScore = -1;
                    winner = MatchResult.Tie;
                    foreach (NetworkPlayer player in this.players.Values)
                    {
                        if (player.BonusPoints > topScore)
                        {
                            topScore = player.BonusPoints;
                            individualWinner = player;
                            winner = MatchResult.IndividualWin;
                        }
                        else if (player.BonusPoints == topScore)
                        {
                            individualWinner = null;
                            winner = MatchResult.Tie;
                        }
                    }
                }
                break;
            case GameMode.Race:
                // Find winner, if tie, highest checkpoint clears, if tie, fastest overall time
                winner = MatchResult.Tie;
                int highCheckpoint = 0;
                int fewestCheckpointDeaths = 0;
                float fastestOverallRaceTime = 0.0f;
                // Ranks by `SpawnCount` first. Ties go to the higher `KillStreak`, then to the
                // lower `Momentum`; a player who ties on all three does not replace the current
                // leader, so the first one in dictionary order keeps the win.
                foreach (NetworkPlayer player in this.players.Values)
                {
                    if (player.SpawnCount > highCheckpoint)
                    {
                        highCheckpoint = player.SpawnCount;
                        fewestCheckpointDeaths = player.KillStreak;
                        fastestOverallRaceTime = player.Momentum;
                        individualWinner = player;
                        winner = MatchResult.IndividualWin;
                    }
                    else if (player.SpawnCount == highCheckpoint)
                    {
                        if (player.KillStreak > fewestCheckpointDeaths)
                        {
                            fewestCheckpointDeaths = player.KillStreak;
                            fastestOverallRaceTime = player.Momentum;
                            individualWinner = player;
                            winner = MatchResult.IndividualWin;
                        }
                        else if (player.KillStreak == fewestCheckpointDeaths)
                        {
                            if (player.Momentum < fastestOverallRaceTime)
                            {
                                fastestOverallRaceTime = player.Momentum;
                                individualWinner = player;
                                winner = MatchResult.IndividualWin;
                            }
                        }
                    }
                }
                break;
            case GameMode.LavaSurvival:
            case GameMode.HideAndACeek:
                {
                    // Anyone alive wins
                    foreach (NetworkPlayer player in this.players.Values)
                    {
                        // Only ready, alive, non-spectator players not in `eliminatedIds` count.
                        // Exactly one such player wins, while zero or two or more give a tie.
                        if (player.CurrentClass != TeamSide.XYZ_Spectator && player.IsReady && player.IsAlive && !eliminatedIds.Contains(player.PlayerId))
                        {
                            if (individualWinner == null)
                            {
                                individualWinner = player;
                            }
                            else
                            {
                                individualWinner = null;
                                break;
                            }
                        }
                    }

                    winner = individualWinner == null ? MatchResult.Tie : MatchResult.IndividualWin;
                }
                break;
        }

        if (!this.owner.IsLocalOnly)
        {
            // A `gameId` of -1 skips submission; results are also never submitted on a local-only
            // server or when `v2Ended` is false.
            if (v2Ended && gameId != -1)
            {
                GameSettings gSettings = new GameSettings();
                gSettings.game_id = this.gameId;
                // `GameTimer` was stopped at the start of this method, so the elapsed minutes are
                // frozen at the moment the match ended.
                gSettings.game_length = (float)owner.GameTimer.Elapsed.TotalMinutes;
                gSettings.game_type = (GameSettings.GameType)GlobalState.DefaultInput.Mode;
                MapInfo2 gm = AppState.TempArchives.Get(owner.MapId);
                if (gm != null)
                {
                    gSettings.map_name = gm.Name;
                }
                else
                {
                    gSettings.map_name = string.Empty;
                }

                gSettings.submit_date = DateTime.UtcNow;

                // Individual wins record the player's display name; otherwise the enum name
                // (`RedWin`, `BlueWin`, `Tie`) is stored as text.
                if (winner == MatchResult.IndividualWin)
                {
                    gSettings.winning_team = individualWinner.DisplayName;
                }
                else
                {
                    gSettings.winning_team = winner.ToString();
                }

                // Submission runs on a background worker so the network call does not block the
                // game loop; `SubmitGameSettings` discards any exception.
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (sender, e) => this.SubmitGameSettings(sender, e);
                bw.WorkerSupportsCancellation = false;
                bw.WorkerReportsProgress = false;
                bw.RunWorkerAsync(gSettings);

                // Ranking
                if (GlobalState.DefaultInput.AllowDrops && !this.owner.Listing.IsPasswordProtected && GlobalState.DefaultInput.Mode != GameMode.Onslaught && GlobalState.DefaultInput.Mode != GameMode.Spleef)
                {
                    // Score Calulations
                    if (winner != MatchResult.Tie)
                    {
                        // Team path: collects the ratings (stored in `LastAckIndex`, with -1
                        // meaning none) of alive or `NeedsSpawn` non-spectators and gets a
                        // per-player gain/loss pair. Winners on the winning side add `Item1`, and
                        // everyone else subtracts `Item2`.
                        if (GlobalState.DefaultInput.IsModeEnabled())
                        {
                            List<AppState.PlayerEntry> playersSortable = new List<AppState.PlayerEntry>();
                            foreach (NetworkPlayer player in this.players.Values)
                            {
                                if (player.IsAlive || player.NeedsSpawn)
                                {
                                    if (player.CurrentClass != TeamSide.XYZ_Spectator && player.LastAckIndex != -1)
                                    {
                                        playersSortable.Add(new AppState.PlayerEntry { PlayerId = player.PlayerId, Team = player.CurrentClass, Score = player.LastAckIndex });
                                    }
                                }
                            }

                            Dictionary<byte, Tuple<int, int>> ratingChanges = AppState.ComputeAdjustedScores(playersSortable);

                            if (ratingChanges != null)
                            {
                                foreach (NetworkPlayer player in this.players.Values)
                                {
                                    if (player.LastAckIndex != -1 && player.CurrentClass != TeamSide.XYZ_Spectator && ratingChanges.ContainsKey(player.PlayerId))
                                    {
                                        if (player.NeedsSpawn)
                                        {
                                            // `NeedsSpawn` players lose `Item2` here and then a
                                            // second time below unless their side won, so on a
                                            // losing team they pay the loss twice.
                                            player.LastAckIndex -= ratingChanges[player.PlayerId].Item2;
                                        }

                                        if (player.CurrentClass == TeamSide.XYZ_Red)
                                        {
                                            if (winner == MatchResult.RedWin)
                                            {
                                                player.LastAckIndex += ratingChanges[player.PlayerId].Item1;
                                            }
                                            else
                                            {
                                                player.LastAckIndex -= ratingChanges[player.PlayerId].Item2;
                                            }
                                        }
                                        else
                                        {
                                            if (winner == MatchResult.BlueWin)
                                            {
                                                player.LastAckIndex += ratingChanges[player.PlayerId].Item1;
                                            }
                                            else
                                            {
                                                player.LastAckIndex -= ratingChanges[player.PlayerId].Item2;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Individual
                            List<Tuple<AppState.PlayerEntry, int>> playersSortable = new List<Tuple<AppState.PlayerEntry, int>>();
                            foreach (NetworkPlayer player in this.players.Values)
                            {
                                if (player.IsAlive)
                                {
                                    // Spectators are only ranked in Race; in every mode a player
                                    // with no rating (-1) is left out.
                                    if (player.CurrentClass != TeamSide.XYZ_Spectator || GlobalState.DefaultInput.Mode == GameMode.Race)
                                    {
                                        if (player.LastAckIndex != -1)
                                        {
                                            switch (GlobalState.DefaultInput.Mode)
                                            {
                                                case GameMode.DeathMatch:
                                                    {
                                                        playersSortable.Add(Tuple.Create<AppState.PlayerEntry, int>(new AppState.PlayerEntry { PlayerId = player.PlayerId, Team = player.CurrentClass, Score = player.LastAckIndex }, (int)player.Deaths)); //kills
                                                    }
                                                    break;
                                                case GameMode.Spleef:
                                                    playersSortable.Add(Tuple.Create<AppState.PlayerEntry, int>(new AppState.PlayerEntry { PlayerId = player.PlayerId, Team = player.CurrentClass, Score = player.LastAckIndex }, player.BonusPoints));
                                                    break;
                                                case GameMode.Race:
                                                    if (player.IsRolling)
                                                    {
                                                        // `Momentum` is negated and scaled, so a smaller
                                                        // value gives a larger number: 12.5 becomes -12500
                                                        // and 10.0 becomes -10000.
                                                        playersSortable.Add(Tuple.Create<AppState.PlayerEntry, int>(new AppState.PlayerEntry { PlayerId = player.PlayerId, Team = player.CurrentClass, Score = player.LastAckIndex }, (int)(player.Momentum * -1000f)));
                                                    }
                                                    break;
                                                default:
                                                    {
                                                        // Players not in `eliminatedIds` get
                                                        // `players.Count`, which is larger than any index in
                                                        // that list, so survivors score above everyone
                                                        // eliminated and later eliminations score above
                                                        // earlier ones.
                                                        int position = eliminatedIds.IndexOf(player.PlayerId);

                                                        if (position == -1)
                                                        {
                                                            playersSortable.Add(Tuple.Create<AppState.PlayerEntry, int>(new AppState.PlayerEntry { PlayerId = player.PlayerId, Team = player.CurrentClass, Score = player.LastAckIndex }, players.Count));
                                                        }
                                                        else
                                                        {
                                                            playersSortable.Add(Tuple.Create<AppState.PlayerEntry, int>(new AppState.PlayerEntry { PlayerId = player.PlayerId, Team = player.CurrentClass, Score = player.LastAckIndex }, position));
                                                        }
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }

                            if (playersSortable.Count > 0)
                            {
                                playersSortable.Sort(new AppState.DescendingPairComparer());
                                // Returns one change per entry, in the same order as the sorted
                                // list, so index i of `rChanges` belongs to `playersSortable[i]`.
                                List<int> rChanges = AppState.ComputeAdjustedScores(playersSortable);

                                for (int i = 0; i < playersSortable.Count; i++)
                                {
                                    // The adjusted rating is clamped at 0, so a player with 20 and
                                    // a change of -35 ends at 0.
                                    players[playersSortable[i].Item1.PlayerId].LastAckIndex = Math.Max(0, players[playersSortable[i].Item1.PlayerId].LastAckIndex + rChanges[i]);
                                }

                                // Quit Penalty
                                if (AppState.WeightCurves.ContainsKey(playersSortable.Count))
                                {
                                    foreach (NetworkPlayer player in this.players.Values)
                                    {
                                        if (player.NeedsSpawn && player.CurrentClass != TeamSide.XYZ_Spectator)
                                        {
                                            // Roughly Average
                                            player.LastAckIndex = Math.Max((int)(player.LastAckIndex - (AppState.WeightCurves[playersSortable.Count][playersSortable.Count - 1] * 50.0f * playersSortable.Count)), 0);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Notice values will now have changed, so we want to update those values in the store
                    Dictionary<string, int> scoreList = new Dictionary<string, int>();
                    foreach (NetworkPlayer player in this.players.Values)
                    {
                        // Keys are lowercased display names and the first player with a given key
                        // wins, so two players whose names differ only by case submit one rating.
                        if (player.LastAckIndex != -1 && player.CurrentClass != TeamSide.XYZ_Spectator && !scoreList.ContainsKey(player.DisplayName.ToLowerInvariant()))
                        {
                            //player name will never be the actual name being used ingame due to client's display of lowercase
                            scoreList.Add(player.DisplayName.ToLowerInvariant(), player.LastAckIndex);
                        }
                    }

                    // A second worker sends the rating map; `RefreshRankings` is then called on
                    // the owner right after the worker is started.
                    bw = new BackgroundWorker();
                    bw.DoWork += (sender, e) => this.SubmitRankings(sender, e);
                    bw.WorkerSupportsCancellation = false;
                    bw.WorkerReportsProgress = false;
                    bw.RunWorkerAsync(scoreList);
                    this.owner.RefreshRankings();
                }
            }
        }

        // Runs on every path, ranked or not, so clients get the final scores before the game-over
        // notice.
        this.SendRoundState();

        foreach (NetworkPlayer player in this.players.Values)
        {
            player.SendRespawn();
        }

        // Send Notice to client of who won
        NetOutgoingMessage msg = this.group.CreateMessage();
        // Message layout: winner code byte, match minutes as a float, the `v2Ended` flag, and
        // then, for individual wins only, the winner's id byte; readers must follow the same
        // condition.
        msg.Write((byte)MessageType.GameOver);
        msg.Write((byte)winner);
        msg.Write((float)this.matchTimer.Elapsed.TotalMinutes);
        msg.Write(v2Ended);

        // If a Individual wins, then send the winning player's id
        if (winner == MatchResult.IndividualWin)
        {
            msg.Write(individualWinner.PlayerId);
        }

        this.owner.SendToConnections(MessageType.GameOver, msg, this.group.Connections, NetDeliveryMethod.ReliableOrdered, 6);

        // Reset some player variables
        foreach (NetworkPlayer player in this.players.Values)
        {
            // Players who are not alive at the end are marked invisible.
            if (!player.IsAlive)
            {
                player.IsInvisible = true;
            }

            // Race/Infection Players Go Back to Solo
            if (GlobalState.DefaultInput.Mode == GameMode.LavaSurvival || GlobalState.DefaultInput.Mode == GameMode.Race || GlobalState.DefaultInput.Mode == GameMode.HideAndACeek || GlobalState.DefaultInput.Mode == GameMode.MeteorSurvival)
            {
                if (player.CurrentClass != TeamSide.XYZ_Solo)
                {
                    player.CurrentClass = TeamSide.XYZ_Solo;
                    player.RequestedClass = TeamSide.XYZ_Solo;
                    player.CurrentEquipment = Equipment.XYZ_None;
                    owner.TeamsDirty = true;
                }
            }

            // Runs after the team balancing, so it replaces any side that the balancing saved in
            // `RequestedClass`.
            player.RequestedClass = player.CurrentClass;

            player.IsReady = false;
        }

        // Flags the game as finished and stops and zeroes the warmup, overtime and free-build
        // clocks; `matchTimer` is left as it is.
        this.isGameFinished = true;
        this.warmupTimer.Stop();
        this.warmupTimer.Reset();
        this.overtimeTimer.Stop();
        this.overtimeTimer.Reset();
        this.freeBuildTimer.Stop();
        this.freeBuildTimer.Reset();
        this.leaderboard.Clear();
        ProjectileSystem.ResetEntities();
        GlobalState.DefaultInput.TimeLimits[6] = 1000;
    }

    /// <summary>
    /// Body of the first background worker: it opens a service client on the endpoint from
    /// `AppState` and submits the settings passed as the worker argument. Any failure is swallowed,
    /// so a failed submission leaves no trace.
    /// </summary>
    private void SubmitGameSettings(object sender, DoWorkEventArgs e)
    {
        try
        {
            using (GameStatsClient DB = new GameStatsClient("WSHttpBinding_GameSettingsService", AppState.GetServiceEndpoint()))
            {
                DB.SubmitGameSettings(AppState.LogUser, (GameSettings)e.Argument);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Records one kill event; any of the three players may be null. The killee's `Frags` and the
    /// killer's `Deaths` count deaths and kills, the damager gets an assist, team scores change by
    /// mode, and the round ends once the mode's kill limit is reached.
    /// </summary>
    internal void RegisterKill(NetworkPlayer killer, NetworkPlayer killee, NetworkPlayer damager)
    {
        if (killee != null)
        {
            killee.Frags++;

            if (killer != null && killer != killee)
            {
                // Suicides never count for the killer; in team modes a kill counts only when the
                // two players are on different sides.
                if (!GlobalState.DefaultInput.IsModeEnabled() || killer.CurrentClass != killee.CurrentClass)
                {
                    killer.Deaths++;
                }
            }
        }

        if (killer != null)
        {
            if (GlobalState.DefaultInput.Mode == GameMode.TeamDeathMatch)
            {
                if (killee != null && killer != killee && killee.CurrentClass != killer.CurrentClass)
                {
                    if (killer.CurrentClass == TeamSide.XYZ_Red)
                    {
                        this.redScore++;
                    }
                    else if (killer.CurrentClass == TeamSide.XYZ_Blue)
                    {
                        this.blueScore++;
                    }
                }
            }
            else if (GlobalState.DefaultInput.Mode == GameMode.CaptureTheFlag)
            {
                // In CaptureTheFlag, real kills never score: only a call that names just a killer
                // (no killee and no damager) adds a point to the killer's team.
                if (killee == null && damager == null)
                {
                    if (killer.CurrentClass == TeamSide.XYZ_Red)
                    {
                        this.redScore++;
                    }
                    else if (killer.CurrentClass == TeamSide.XYZ_Blue)
                    {
                        this.blueScore++;
                    }
                }
            }
            else if (GlobalState.DefaultInput.Mode == GameMode.LavaSurvival)
            {
                // In LavaSurvival the killer's counter rises on every call, even with no killee,
                // on top of any rise from the first block.
                killer.Deaths++;
            }
        }

        if (damager != null)
        {
            damager.Assists++;
        }

        // Set on every call, whether or not a kill was counted.
        this.owner.IsTimerPending = true;

        if (killer != null)
        {
            // The limit table is indexed by the mode's byte value; only DeathMatch (per-player
            // count) and the two team modes (team score) end the round when the limit is reached.
            int maximum = GlobalState.DefaultInput.KillLimits[(byte)GlobalState.DefaultInput.Mode];

            switch (GlobalState.DefaultInput.Mode)
            {
                case GameMode.DeathMatch:
                    if (killer.Deaths >= maximum)
                    {
                        this.EndRound(true);
                    }

                    break;
                case GameMode.TeamDeathMatch:
                case GameMode.CaptureTheFlag:
                    if (this.redScore >= maximum || this.blueScore >= maximum)
                    {
                        this.EndRound(true);
                    }

                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Sends exactly one tick. Intermission takes priority, then warmup, then the pause countdown,
    /// and only otherwise the play clock.
    /// </summary>
    internal void SendTimerTick()
    {
        if (this.isIntermission)
        {
            this.SendIntermissionTick();
        }
        else if (this.isWarmup)
        {
            this.SendWarmupTick();
        }
        else if (this.isCountingDown)
        {
            this.SendPauseTick();
        }
        else
        {
            this.SendPlayTick();
        }
    }

    /// <summary>
    /// Restarts the warmup stopwatch from zero and resets the overtime and free-build clocks.
    /// FreeBuild skips the warmup entirely by starting the play clock and clearing the warmup flag
    /// at once.
    /// </summary>
    private void StartCountdown()
    {
        this.isWarmup = true;
        this.isIntermission = false;

        this.phaseTime = 0.0d;
        this.warmupTimer.Reset();
        this.warmupTimer.Start();

        this.overtimeTimer.Reset();
        this.freeBuildTimer.Reset();

        // No Reason For Freebuild Countdown
        if (GlobalState.DefaultInput.Mode == GameMode.FreeBuild)
        {
            // Start Freebuild Immediatly
            this.freeBuildTimer.Start();
            this.SendPlayTick();

            this.isWarmup = false;
            this.isIntermission = false;
        }
        else
        {
            // Notify The Clients To Count Down
            this.SendWarmupTick();
        }
    }

    private void SendWarmupTick()
    {
        // Notify The Clients Of The Countdown
        NetOutgoingMessage msg = this.group.CreateMessage();
        // Every tick message has the same layout: a leading type byte, a sub-code (0 warmup, 1
        // intermission, 2 play, 3 pause) and the elapsed milliseconds of that phase's stopwatch as
        // a double.
        msg.Write((byte)19);
        msg.Write((byte)0);
        msg.Write(this.warmupTimer.Elapsed.TotalMilliseconds);
        this.group.SendToAll(msg, null, NetDeliveryMethod.ReliableOrdered, 15);
    }

    private void SendPlayTick()
    {
        // Notify The Clients Of The Countdown
        NetOutgoingMessage msg = this.group.CreateMessage();
        msg.Write((byte)19);
        msg.Write((byte)2);
        msg.Write(this.freeBuildTimer.Elapsed.TotalMilliseconds);
        this.group.SendToAll(msg, null, NetDeliveryMethod.ReliableOrdered, 15);
    }

    private void SendIntermissionTick()
    {
        // Notify The Clients Of The Countdown
        NetOutgoingMessage msg = this.group.CreateMessage();
        msg.Write((byte)19);
        msg.Write((byte)1);
        // Intermission time is read from `overtimeTimer`.
        msg.Write(this.overtimeTimer.Elapsed.TotalMilliseconds);
        this.group.SendToAll(msg, null, NetDeliveryMethod.ReliableOrdered, 15);
    }

    private void SendPauseTick()
    {
        NetOutgoingMessage msg = this.group.CreateMessage();
        msg.Write((byte)19);
        msg.Write((byte)3);
        msg.Write(this.pauseTimer.Elapsed.TotalMilliseconds);
        this.group.SendToAll(msg, null, NetDeliveryMethod.ReliableOrdered, 15);
    }

    /// <summary>
    /// Broadcasts that a player entered (`entry` true) or left a zone of type `v2Type`, on channel
    /// 21.
    /// </summary>
    internal void SendZoneEvent(byte v2Type, byte playerID, bool entry)
    {
        NetOutgoingMessage msg = this.group.CreateMessage();
        msg.Write((byte)59);
        msg.Write(v2Type);
        msg.Write(playerID);
        msg.Write(entry);
        this.group.SendToAll(msg, null, NetDeliveryMethod.ReliableOrdered, 21);
    }

    /// <summary>
    /// Broadcasts a 32-bit seed to all clients on channel 12.
    /// </summary>
    internal void SendSeed(uint seed)
    {
        NetOutgoingMessage msg = this.group.CreateMessage();
        msg.Write((byte)49);
        msg.Write(seed);
        this.group.SendToAll(msg, null, NetDeliveryMethod.ReliableOrdered, 12);
    }

    /// <summary>
    /// Returns false during intermission or warmup. It also returns false while any ready, alive
    /// `XYZ_Solo` player has a stance outside 9, 10, 11 and 16. Otherwise it returns true,
    /// including when no players are present.
    /// </summary>
    internal bool CanEndRoundEarly()
    {
        if (this.isIntermission || this.isWarmup)
        {
            return false;
        }

        foreach (NetworkPlayer player in this.players.Values)
        {
            if (player.IsAlive && player.IsReady && player.CurrentClass == TeamSide.XYZ_Solo && player.GetStance() != 10 && player.GetStance() != 11 && player.GetStance() != 16 && player.GetStance() != 9)
            {
                return false;
            }
        }

        return true;
    }

    internal void PauseRound()
    {
        foreach (NetworkPlayer player in this.players.Values)
        {
            if (player.IsDirty)
            {
                // Pushes pending position updates first, so clients hold current positions before
                // the round-start message.
                player.SendPosition(0f);
            }
        }

        {
            // Uses the owner's `Server` rather than `group` to create the message and list the
            // recipients.
            NetOutgoingMessage msg = this.owner.Server.CreateMessage();
            msg.Write((byte)MessageType.StartSpleefRound);
            this.owner.SendToConnections(MessageType.StartSpleefRound, msg, this.owner.Server.Connections, NetDeliveryMethod.ReliableOrdered, 20);
        }

        // Switches the tick to the pause countdown and restarts its clock from zero. The
        // free-build clock is zeroed but not started, so play time restarts once counting down
        // ends.
        this.isCountingDown = true;
        this.pauseTimer.Reset();
        this.pauseTimer.Start();
        this.freeBuildTimer.Reset();
        // Rebuilds the snapshot from scratch, so it holds only the players eligible at this pause.
        this.alivePlayerIds.Clear();
        foreach (NetworkPlayer player in this.players.Values)
        {
            if (player.IsReady && player.IsAlive && player.CurrentClass == TeamSide.XYZ_Solo)
            {
                this.alivePlayerIds.Add(player.PlayerId);
            }
        }
    }
    #endregion

    /// <summary>
    /// Per-team siege tally; `Points` is a byte, so it ranges from 0 to 255.
    /// </summary>
    internal struct SiegeScore
    {
        internal byte Points;

        internal bool Captured;
    }
}
