/*
 * Runs one match round on the game server: it resets per-round state, tracks kills and team
 * scores, picks an outcome when the round ends, and broadcasts timers, pings, scores and game-over
 * data to connected clients over Lidgren. ResetRound starts a round by clearing players, scores
 * and collections and then restarting the timers. Tick sends exactly one timer message per call,
 * chosen by the IsEnding, IsPreparing and IsSpleefActive flags. RegisterKill updates the counters
 * and calls EndGame once a mode's score limit is reached. EndGame settles the winner, may submit
 * stats and ranks on background workers, and leaves the flags and stopwatches in their finished
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.ComponentModel;
using System.ServiceModel;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Floe.Net;
using GuncraftDataService;

internal sealed class GameRoundManager
{
	/// <summary>
	/// Server whose connections receive most messages; every outgoing message is created from it.
	/// </summary>
	private readonly NetServer netServer;
	/// <summary>
	/// Owning host; supplies Broadcast/SendTo, its own connection set, the sync clock and several
	/// flags that this class sets.
	/// </summary>
	private readonly GameHost2 host;
	internal Double RoundTime = 0;
	internal Double LastTickTime = 0;
	internal Double Accumulator = 0;
	internal Boolean IsEnding = false;
	/// <summary>
	/// What state the game is in.
	/// </summary>
	internal MatchPhase State;
	/// <summary>
	/// When true, Tick sends the spleef timer instead of the game timer; StartSpleefRound sets it
	/// and ResetRound clears it.
	/// </summary>
	internal Boolean IsSpleefActive = false;
	/// <summary>
	/// Capture the Flag/Team Deathmatch capture count for the blue team.
	/// </summary>
	internal Int32 BlueScore = 0;
	/// <summary>
	/// Capture the Flag/Team Deathmatch capture count for the red team.
	/// </summary>
	internal Int32 RedScore = 0;
	internal Int32 ExtraRedScore = 0;
	internal Int32 ExtraBlueScore = 0;
	internal Int32 PlayerIndex = 0;
	internal Int32 ResourceTotal = 0;
	internal readonly ItemUpdateRegistry Ticker;
	/// <summary>
	/// The game id in the GameService.
	/// </summary>
	internal Int64 GameId;
	/// <summary>
	/// Is the game over?
	/// </summary>
	internal Boolean IsFinished = false;
	internal Byte MapIndex;
	/// <summary>
	/// Siege points per team; EndGame compares the Byte Points values to pick the siege winner.
	/// </summary>
	internal TeamScore RedSiege;
	internal TeamScore BlueSiege;
	//
	// Stopwatches
	//
	internal Stopwatch FreeBuildTimer = new Stopwatch();
	/// <summary>
	/// Restarted by RestartTimers; its elapsed time is what the pre-game timer message reports.
	/// </summary>
	internal Stopwatch RoundTimer = new Stopwatch();
	internal Stopwatch GameClock = new Stopwatch();
	internal Stopwatch PauseTimer = new Stopwatch();
	internal Int32 PingIntervalSeconds = 15;
	internal Boolean IsPreparing = true;
	internal Int32 ThrottleMs = 2000;
	internal Int32 ThrottleMsLong = 5000;
	internal Stopwatch SpleefTimer = new Stopwatch();
	/// <summary>
	/// Holds the server-side player objects.
	/// </summary>
	internal readonly Dictionary<Byte, RemotePlayer> players = new Dictionary<Byte, RemotePlayer>();

	/// <summary>
	/// Nested map per player id, cleared on every ResetRound.
	/// </summary>
	internal readonly Dictionary<Byte, Dictionary<UInt16, GameHost2.ChatEntry>> loadouts = new Dictionary<Byte, Dictionary<UInt16, GameHost2.ChatEntry>>();
	/// <summary>
	/// Filled by StartSpleefRound with the ids of connected solo players who have chosen a class.
	/// </summary>
	internal List<Byte> SpleefAlive = new List<Byte>();
	/// <summary>
	/// Ids in elimination order; EndGame uses each id's index as its standing, so earlier entries
	/// rank lower.
	/// </summary>
	internal List<Byte> Eliminated = new List<Byte>();
	internal GameRoundManager(NetServer server, GameHost2 gameHost)
	{
		netServer = server;
		host = gameHost;
		Ticker = new ItemUpdateRegistry(host);
	}
	/// <summary>
	/// Order matters here: RestartTimers runs before the scores are zeroed, and SendScoreboard then
	/// broadcasts the zeroed values so every client starts from 0-0.
	/// </summary>
	internal void ResetRound()
	{
		foreach (var player in players.Values)
		{
			player.ResetState();
		}
		Ticker.Clear();
		MonsterActor.ResetSerial();
		RestartTimers();
		RedScore = 0;
		BlueScore = 0;
		ExtraRedScore = 0;
		ExtraBlueScore = 0;
		PlayerIndex = ResourceTotal = 0;
		SendScoreboard();
		if (GameState.Session.Mode == GameMode.SiegeMode)
		{
			// PlayerIndex and ResourceTotal were zeroed just above, so siege clients receive zeros
			// before the TeamScore values are recreated.
			SendSiegeState();
			RedSiege = new TeamScore() { Active = false, Points = 0 };
			BlueSiege = new TeamScore() { Active = false, Points = 0 };
		}
		ElectControllingPlayer();
		loadouts.Clear();
		host.NextTimerTime = 0f;
		SpleefAlive.Clear();
		SpleefTimer.Reset();
		IsSpleefActive = false;
		IsEnding = false;
		Eliminated.Clear();
	}
	internal void SendSiegeState()
	{
		var message = netServer.CreateMessage();
		message.Write((Byte)44);
		message.Write((Byte)GameState.Session.Mode);
		message.Write((Int32)PlayerIndex);
		message.Write((Int32)ResourceTotal);
		host.Broadcast(MessageType.Resources, message, netServer.Connections, NetDeliveryMethod.ReliableOrdered, 18);
	}
	/// <summary>
	/// Uses 0xff as a "none" sentinel and keeps the lowest PlayerId among connected players whose
	/// connection is not in host.Connections. For example, eligible ids 4, 2 and 7 give 2. If
	/// nobody qualifies the value stays 0xff and nothing is sent.
	/// </summary>
	internal void ElectControllingPlayer()
	{
		GameState.CurrentStage = 0xff;
		foreach (var player in players.Values)
		{
			if (!player.StillConnected)
			{
				continue;
			}
			if (player.PlayerId < GameState.CurrentStage && !host.Connections.Contains(player.Connection))
			{
				GameState.CurrentStage = player.PlayerId;
			}
		}
		if (GameState.CurrentStage != 0xff)
		{
			SendControllingPlayerIndex(null);
		}
	}
	/// <summary>
	/// A null connection broadcasts to all clients, otherwise only that connection gets the index;
	/// with no connections at all nothing is built.
	/// </summary>
	internal void SendControllingPlayerIndex(NetConnection connection)
	{
		if (netServer.Connections.Count <= 0)
		{
			return;
		}
		var message = netServer.CreateMessage();
		message.Write((Byte)45);
		message.Write(GameState.CurrentStage);
		if (connection == null)
		{
			host.Broadcast(MessageType.ControllingPlayerIndex, message, netServer.Connections, NetDeliveryMethod.ReliableOrdered, 15);
			return;
		}
		host.SendTo(MessageType.ControllingPlayerIndex, message, connection, NetDeliveryMethod.ReliableOrdered, 15);
	}
	internal void SendAllPings()
	{
		foreach (var player in players.Values)
		{
			if (!player.StillConnected)
			{
				continue;
			}
			SendPing(player);
		}
	}
	/// <summary>
	/// The round-trip time is in seconds, so it is scaled to milliseconds; 0.085 becomes 85. Each
	/// call broadcasts to all connections, so SendAllPings sends one broadcast per connected
	/// player.
	/// </summary>
	internal void SendPing(RemotePlayer player)
	{
		var message = netServer.CreateMessage();
		message.Write((Byte)43);
		message.Write(player.PlayerId);
		message.Write(player.Connection.AverageRoundtripTime * 1000);
		host.Broadcast(MessageType.Ping, message, netServer.Connections, NetDeliveryMethod.ReliableOrdered, 7);
	}
	/// <summary>
	/// Send the score of the game.
	/// </summary>
	internal void SendScoreboard()
	{
		var message = netServer.CreateMessage();
		message.Write((Byte)24);
		message.Write((Byte)GameState.Session.Mode);
		message.Write(RedScore);
		message.Write(BlueScore);
		// The player count is written as a single byte ahead of the per-player records, so readers
		// loop that many times.
		message.Write((Byte)players.Count);
		foreach (var player in players.Values)
		{
			player.WriteScoreData(message);
		}
		host.Broadcast(MessageType.Score, message, netServer.Connections, NetDeliveryMethod.ReliableOrdered, 6);
		if (GameState.Session.Mode == GameMode.Onslaught)
		{
			foreach (var player in players.Values)
			{
				// In Onslaught, each nonzero cooldown goes only to its own player and is then
				// zeroed, so a value is delivered once rather than on every scoreboard.
				if (player.Cooldown == 0)
				{
					continue;
				}
				message = netServer.CreateMessage();
				message.Write((Byte)44);
				message.Write((Byte)GameState.Session.Mode);
				message.Write(player.Cooldown);
				host.SendTo(MessageType.Resources, message, player.Connection, NetDeliveryMethod.ReliableOrdered, 12);
				player.Cooldown = 0;
			}
		}
	}
	/// <summary>
	/// Sent at the end of the game, or whenever it should be restarted.
	/// </summary>
	internal void EndGame(Boolean submitStats)
	{
		if (State != MatchPhase.Playing)
		{
			return;
		}
		host.SyncClock.Stop();
		State = MatchPhase.Lobby;
		foreach (NetConnection connection in host.Connections)
		{
			connection.Disconnect(ResourceStrings.ResolveString(474083941));
		}
		// In team modes, caps each team at 8 connected players while walking the dictionary: a
		// ninth red player is moved to blue (counted there) and vice versa, and the host is
		// flagged to reassign teams.
		if (GameState.Session.IsEnabledForMode())
		{
			Int32 redCount = 0;
			Int32 blueCount = 0;
			foreach (var player in players.Values)
			{
				if (!player.StillConnected)
				{
					continue;
				}
				if (player.CurrentTeam == Team.XYZ_Red)
				{
					if (redCount >= 8)
					{
						player.CurrentTeam = Team.XYZ_Blue;
						player.PendingTeam = Team.XYZ_Red;
						blueCount++;
						host.TeamsAssigned = true;
						continue;
					}
					redCount++;
				}
				else if (player.CurrentTeam == Team.XYZ_Blue)
				{
					if (blueCount >= 8)
					{
						player.CurrentTeam = Team.XYZ_Red;
						player.PendingTeam = Team.XYZ_Blue;
						redCount++;
						host.TeamsAssigned = true;
					}
					else
					{
						blueCount++;
					}
				}
			}
		}
		// Players whose connection is not in host.Connections are marked as needing their data
		// re-synced.
		foreach (var player in players.Values)
		{
			if (!host.Connections.Contains(player.Connection))
			{
				player.DataIsSyncd = false;
			}
		}
		var outcome = GameOutcome.Tie;
		RemotePlayer winner = null;
		switch (GameState.Session.Mode)
		{
			// Exactly one player with the highest kill count wins; a shared maximum is a tie. For
			// example, kills 5, 3 and 5 give a tie, while 5, 3 and 2 give the first player. No
			// players also leaves a tie.
			case GameMode.DeathMatch:
			{
				Int32 maxKills = 0;
				foreach (var player in players.Values)
				{
					maxKills = Math.Max(maxKills, player.Kills);
				}
				foreach (var player in players.Values)
				{
					if (player.Kills != maxKills)
					{
						continue;
					}
					if (winner == null)
					{
						winner = player;
						outcome = GameOutcome.IndividualWin;
					}
					else
					{
						outcome = GameOutcome.Tie;
						break;
					}
				}
				break;
			}
			case GameMode.TeamDeathMatch:
			case GameMode.CaptureTheFlag:
			{
				if (RedScore > BlueScore)
				{
					outcome = GameOutcome.RedWin;
				}
				else
				{
					if (RedScore < BlueScore)
					{
						outcome = GameOutcome.BlueWin;
					}
					else
					{
						outcome = GameOutcome.Tie;
					}
				}
				break;
			}
			case GameMode.SiegeMode:
			{
				if (RedSiege.Points > BlueSiege.Points)
				{
					outcome = GameOutcome.RedWin;
				}
				else
				{
					if (RedSiege.Points < BlueSiege.Points)
					{
						outcome = GameOutcome.BlueWin;
					}
					else
					{
						outcome = GameOutcome.Tie;
					}
				}
				break;
			}
			// Starting below zero lets a player with 0 objectives lead. A later equal count clears
			// the winner, but a still higher count restores one: 4, 4, 6 gives the third player,
			// while 6, 4, 6 gives a tie.
			case GameMode.Onslaught:
			case GameMode.Spleef:
			case GameMode.MeteorSurvival:
			{
				Int32 bestObjectives = -1;
				outcome = GameOutcome.Tie;
				foreach (var player in players.Values)
				{
					if (player.ObjectiveCount > bestObjectives)
					{
						bestObjectives = player.ObjectiveCount;
						winner = player;
						outcome = GameOutcome.IndividualWin;
					}
					else
					{
						if (player.ObjectiveCount == bestObjectives)
						{
							winner = null;
							outcome = GameOutcome.Tie;
						}
					}
				}
				break;
			}
			// Ranks by most SpawnTimerTicks, then most SpawnDelayTicks, then the smallest
			// SpawnTimer. A player who equals the leader on all three does not displace them.
			case GameMode.Race:
			{
				outcome = GameOutcome.Tie;
				Int32 bestTicks = 0;
				Int32 bestDelay = 0;
				Single bestTime = 0;
				foreach (var player in players.Values)
				{
					if (player.SpawnTimerTicks > bestTicks)
					{
						bestTicks = player.SpawnTimerTicks;
						bestDelay = player.SpawnDelayTicks;
						bestTime = player.SpawnTimer;
						winner = player;
						outcome = GameOutcome.IndividualWin;
					}
					else if (player.SpawnTimerTicks == bestTicks)
					{
						if (player.SpawnDelayTicks > bestDelay)
						{
							bestDelay = player.SpawnDelayTicks;
							bestTime = player.SpawnTimer;
							winner = player;
							outcome = GameOutcome.IndividualWin;

						}
						else if (player.SpawnDelayTicks == bestDelay && player.SpawnTimer < bestTime)
						{
							bestTime = player.SpawnTimer;
							winner = player;
							outcome = GameOutcome.XYZ_IndividualWin;
						}
					}
				}
				break;
			}
			// The winner is the one player left who is connected, not a spectator, has chosen a
			// class and is not eliminated; zero or two or more such players give a tie.
			case GameMode.LavaSurvival:
			case GameMode.HideAndACeek:
			{
				foreach (var player in players.Values)
				{
					if (player.CurrentTeam == Team.XYZ_Spectator || !player.ChooseInitialClass || !player.StillConnected || Eliminated.Contains(player.PlayerId))
					{
						continue;
					}
					if (winner == null)
					{
						winner = player;
						continue;
					}
					winner = null;
					break;
				}
				outcome = winner != null ? GameOutcome.IndividualWin : GameOutcome.Tie;
				break;
			}
		}
		// Stats are only sent for non-persistent hosts, when the caller asks for them and when the
		// game has a service id.
		if (!host.Persistent && submitStats && GameId != -1)
		{
			//
			// Game settings
			//
			GameSettings settings = new GameSettings();
			settings.game_id = GameId;
			settings.game_length = (float)host.SyncClock.Elapsed.TotalMinutes;
			settings.game_type = (GameSettings.GameType)GameState.Session.Mode;
			MapInfo map = GameState2.ModPackages.FindMap(host.MapId);
			if (map != null)
				settings.map_name = map.Name;
			else
				settings.map_name = string.Empty;
			settings.submit_date = DateTime.UtcNow;
			// For an individual win the winner's name is stored, otherwise the outcome's enum
			// name.
			settings.winning_team = outcome == GameOutcome.IndividualWin ? winner.Name : outcome.ToString();
			// The service call runs on a BackgroundWorker so EndGame does not wait for it; any
			// exception is only logged.
			var settingsWorker = new BackgroundWorker();
			settingsWorker.DoWork += (object sender, DoWorkEventArgs e) =>
			{
				try
				{
					using (GameStatsClient client = new GameStatsClient(ResourceStrings.ResolveString(474085215), GameState2.GetClientDataPath()))
					{
						client.SubmitGameSettings(GameState2.ClientId, (GameSettings)e.Argument);
					}
				}
				catch (Exception ex)
				{
					GameState2.Log.Error(ex);
				}
			};
			settingsWorker.WorkerSupportsCancellation = false;
			settingsWorker.WorkerReportsProgress = false;
			settingsWorker.RunWorkerAsync(settings);
			//
			// Ranks
			//
			if (GameState.Session.IsRanked && !host.Access.IsLocal
				&& GameState.Session.Mode != GameMode.Onslaught && GameState.Session.Mode != GameMode.Spleef)
			{
				if (outcome != GameOutcome.Tie)
				{
					// Team Game Modes
					if (GameState.Session.IsEnabledForMode())
					{
						// Only players connected or respawning, not spectating, and with a
						// TargetIndex other than -1 take part in the payout calculation.
						List<GameState2.ScoredEntry> entries = new List<GameState2.ScoredEntry>();
						foreach (var player in players.Values)
						{
							if ((player.StillConnected || player.IsRespawning) && player.CurrentTeam != Team.XYZ_Spectator && player.TargetIndex != -1)
							{
								entries.Add(new GameState2.ScoredEntry() { Id = player.PlayerId, Color = player.CurrentTeam, Value = player.TargetIndex });
							}
						}
						// Each player id maps to a pair: Item1 is added on a win and Item2
						// subtracted on a loss. Respawning players lose Item2 once more on top of
						// their team result.
						Dictionary<byte, Tuple<int, int>> payouts = GameState2.ComputeTeamPayouts(entries);
						if (payouts != null)
						{
							foreach (var player in players.Values)
							{
								if (player.TargetIndex == -1 || player.CurrentTeam == Team.XYZ_Spectator || !payouts.ContainsKey(player.PlayerId))
								{
									continue;
								}
								if (player.IsRespawning)
								{
									player.TargetIndex -= payouts[player.PlayerId].Item2;
								}
								if (player.CurrentTeam == Team.XYZ_Red)
								{
									if (outcome == GameOutcome.RedWin)
									{
										player.TargetIndex += payouts[player.PlayerId].Item1;
									}
									else
									{
										player.TargetIndex -= payouts[player.PlayerId].Item2;
									}
								}
								else if (outcome == GameOutcome.BlueWin)
								{
									player.TargetIndex += payouts[player.PlayerId].Item1;
								}
								else
								{
									player.TargetIndex -= payouts[player.PlayerId].Item2;
								}
							}
						}
					}
					else if (!GameState.Session.IsEnabledForMode())
					{
						// Each standing pairs a player with a mode score where higher is better:
						// kills, objectives, or for Race the negated finish time in milliseconds,
						// so 12.5 s gives -12500 and beats 20 s at -20000. Other modes use the
						// elimination index, or players.Count for players never eliminated, so
						// survivors sort above everyone eliminated.
						var standings = new List<Tuple<GameState2.ScoredEntry, Int32>>();
						foreach (var player in players.Values)
						{
							if (!player.StillConnected)
							{
								continue;
							}
							if (player.CurrentTeam == Team.XYZ_Spectator && GameState.Session.Mode != GameMode.Race)
							{
								continue;
							}
							if (player.TargetIndex == -1)
							{
								continue;
							}
							// Finding out the order people finished for individual game types
							if (GameState.Session.Mode == GameMode.DeathMatch)
							{
								standings.Add(Tuple.Create(new GameState2.ScoredEntry() { Id = player.PlayerId, Color = player.CurrentTeam, Value = player.TargetIndex }, (Int32)player.Kills));
							}
							else if (GameState.Session.Mode == GameMode.Spleef)
							{
								standings.Add(Tuple.Create(new GameState2.ScoredEntry() { Id = player.PlayerId, Color = player.CurrentTeam, Value = player.TargetIndex }, (Int32)player.ObjectiveCount));
							}
							else if (GameState.Session.Mode == GameMode.Race)
							{
								if (player.IsSpawnQueued)
								{
									standings.Add(Tuple.Create(new GameState2.ScoredEntry() { Id = player.PlayerId, Color = player.CurrentTeam, Value = player.TargetIndex }, (Int32)(player.SpawnTimer * -1000)));
								}
							}
							else
							{
								var i = Eliminated.IndexOf(player.PlayerId);
								if (i == -1)
									standings.Add(Tuple.Create(new GameState2.ScoredEntry() { Id = player.PlayerId, Color = player.CurrentTeam, Value = player.TargetIndex }, players.Count));
								else
									standings.Add(Tuple.Create(new GameState2.ScoredEntry() { Id = player.PlayerId, Color = player.CurrentTeam, Value = player.TargetIndex }, i));
							}
						}
						if (standings.Count > 0)
						{
							// Arrange in sorted order per-player so that the highest score gets the rank=0
							standings.Sort(new GameState2.DescendingScoreComparer());
							List<Int32> weights = GameState2.ComputeRankWeights(standings);
							for (Int32 i = 0; i < standings.Count; i++)
							{
								// Rank weights are applied in sorted order, and the result is
								// clamped so a rank never drops below zero.
								players[standings[i].Item1.Id].TargetIndex = Math.Max(0, players[standings[i].Item1.Id].TargetIndex + weights[i]);
							}
							if (GameState2.WeightCurves.ContainsKey(standings.Count))
							{
								foreach (var player in players.Values)
								{
									if (player.IsRespawning && player.CurrentTeam != Team.XYZ_Spectator)
									{
										// Respawning non-spectators are charged the last curve
										// value for this field size times 50 times the field size.
										// If that value were 0.5 with 4 standings, they would lose
										// 100, floored at 0.
										player.TargetIndex = Math.Max((Int32)(player.TargetIndex - GameState2.WeightCurves[standings.Count][standings.Count - 1] * 50 * standings.Count), 0);
									}
								}
							}
						}
					}
				}
				// Ranks are gathered even when the outcome is a tie. Names are lower-cased, and
				// the first player seen keeps a duplicate name.
				var ranks = new Dictionary<String, Int32>();
				foreach (var player in players.Values)
				{
					if (player.TargetIndex != -1 && player.CurrentTeam != Team.XYZ_Spectator && !ranks.ContainsKey(player.Name.ToLowerInvariant()))
						ranks.Add(player.Name.ToLowerInvariant(), player.TargetIndex);
				}
				var bgUpdateRanks = new BackgroundWorker();
				bgUpdateRanks.DoWork += (object sender, DoWorkEventArgs e) =>
					{
						try
						{
							using (GameStatsClient client = new GameStatsClient(ResourceStrings.ResolveString(474085215), GameState2.GetClientDataPath()))
							{
								client.UpdateRanksForPlayers(GameState2.ClientId, (Dictionary<String, int>)e.Argument);
							}
						}
						catch (Exception ex)
						{
							GameState2.Log.Error(ex);
							return;
						}
					};
				bgUpdateRanks.WorkerSupportsCancellation = false;
				bgUpdateRanks.WorkerReportsProgress = false;
				bgUpdateRanks.RunWorkerAsync(ranks);
				// Runs right away, without waiting for the background rank submission to finish.
				host.UpdateRanks();
			}
		}
		SendScoreboard();
		foreach (var player in players.Values)
		{
			player.SendGameSummary();
		}
		// The winner id is written only for an individual win, so readers must check the outcome
		// byte before reading it.
		var gameOver = netServer.CreateMessage();
		gameOver.Write((Byte)23);
		gameOver.Write((Byte)outcome);
		gameOver.Write((Single)GameClock.Elapsed.TotalMinutes);
		gameOver.Write(submitStats);
		if (outcome == GameOutcome.IndividualWin)
		{
			gameOver.Write(winner.PlayerId);
		}
		host.Broadcast(MessageType.GameOver, gameOver, netServer.Connections, NetDeliveryMethod.ReliableOrdered, 6);
		foreach (var player in players.Values)
		{
			if (!player.StillConnected)
			{
				player.IsAiming = true;
			}
			// In these solo modes, every player is moved back to the solo team with no loadout,
			// and the host is flagged to reassign teams.
			if (GameState.Session.Mode == GameMode.LavaSurvival || GameState.Session.Mode == GameMode.Race
				|| GameState.Session.Mode == GameMode.HideAndACeek || GameState.Session.Mode == GameMode.MeteorSurvival)
			{
				if (player.CurrentTeam != Team.XYZ_Solo)
				{
					player.CurrentTeam = Team.XYZ_Solo;
					player.PendingTeam = Team.XYZ_Solo;
					player.Loadout = LoadoutData.XYZ_None;
					host.TeamsAssigned = true;
				}
			}
			// Runs after the balancing above, so each player's PendingTeam ends equal to their
			// CurrentTeam.
			player.PendingTeam = player.CurrentTeam;
			player.ChooseInitialClass = false;
		}
		// Stopping and resetting the round stopwatches plus clearing the ticker and projectiles
		// leaves nothing running until ResetRound restarts them.
		IsFinished = true;
		RoundTimer.Stop();
		RoundTimer.Reset();
		PauseTimer.Stop();
		PauseTimer.Reset();
		FreeBuildTimer.Stop();
		FreeBuildTimer.Reset();
		Ticker.Clear();
		ProjectileManager.ResetProjectiles();
		GameState.Session.RespawnDelays[6] = 1000;
	}
	/// <summary>
	/// The three roles may each be null: a kill passes target and killer, a death passes victim,
	/// and in Capture the Flag a call with only a killer counts as a capture. The target's Score
	/// always rises. The killer's Kills rises only for a different player who, in team modes, is on
	/// another team.
	/// </summary>
	internal void RegisterKill(RemotePlayer killer, RemotePlayer target, RemotePlayer victim)
	{
		//Kills
		if (target != null)
		{
			target.Score++;
			if (killer != null)
			{
				if (target != killer)
				{
					if (!GameState.Session.IsEnabledForMode() || killer.CurrentTeam != target.CurrentTeam)
					{
						killer.Kills++;
					}
				}
			}
		}
		//Captures
		if (killer != null)
		{
			if (GameState.Session.Mode == GameMode.TeamDeathMatch)
			{
				if (target != null && target != killer)
				{
					if (target.CurrentTeam != killer.CurrentTeam)
					{
						if (killer.CurrentTeam == Team.XYZ_Red)
						{
							RedScore++;
						}
						else if (killer.CurrentTeam == Team.XYZ_Blue)
						{
							BlueScore++;
						}
					}
				}
			}
			else if (GameState.Session.Mode == GameMode.CaptureTheFlag)
			{
				if (target == null && victim == null)
				{
					if (killer.CurrentTeam == Team.XYZ_Red)
					{
						RedScore++;
					}
					else if (killer.CurrentTeam == Team.XYZ_Blue)
					{
						BlueScore++;
					}
				}
			}
			else if (GameState.Session.Mode == GameMode.LavaSurvival)
			{
				// Lava Survival adds a kill for the killer even with no target, on top of any kill
				// counted above.
				killer.Kills++;
			}
		}
		//Deaths
		if (victim != null)
		{
			victim.Deaths++;
		}
		// Set on every call, so the host sends its timer update after any scoring change.
		host.TimerPending = true;
		//Check win state
		if (killer != null)
		{
			// The limit is looked up by the mode's byte value. Deathmatch ends on the killer's
			// kills, and the team modes end when either team score reaches it.
			var limit = GameState.Session.ScoreLimits[(Byte)GameState.Session.Mode];
			switch (GameState.Session.Mode)
			{
				case GameMode.DeathMatch:
				{
					if (killer.Kills >= limit)
					{
						EndGame(true);
					}
					break;
				}
				case GameMode.TeamDeathMatch:
				case GameMode.CaptureTheFlag:
				{
					if (RedScore >= limit || BlueScore >= limit)
					{
						EndGame(true);
					}
					break;
				}
			}
		}
	}
	/// <summary>
	/// Checked in priority order, ending then preparing then spleef, so exactly one timer message
	/// goes out per call.
	/// </summary>
	internal void Tick()
	{
		if (IsEnding)
		{
			SendPauseTimer();
			return;
		}
		if (IsPreparing)
		{
			SendPreGameTimer();
			return;
		}
		if (IsSpleefActive)
		{
			SendSpleefTimer();
			return;
		}
		SendGameTimer();
	}
	/// <summary>
	/// Every mode except FreeBuild starts in the preparing phase. FreeBuild skips it and starts its
	/// game timer at once.
	/// </summary>
	private void RestartTimers()
	{
		IsPreparing = true;
		IsEnding = false;
		RoundTime = 0d;
		RoundTimer.Reset();
		RoundTimer.Start();
		PauseTimer.Reset();
		FreeBuildTimer.Reset();
		if (GameState.Session.Mode == GameMode.FreeBuild)
		{
			FreeBuildTimer.Start();
			SendGameTimer();
			IsPreparing = false;
			IsEnding = false;
			return;
		}
		SendPreGameTimer();
	}
	/// <summary>
	/// Each timer message is type 19, then a phase byte (0 pre-game, 1 pause, 2 game, 3 spleef),
	/// then elapsed milliseconds as a double.
	/// </summary>
	private void SendPreGameTimer()
	{
		var message = netServer.CreateMessage();
		message.Write((Byte)19);
		message.Write((Byte)0);
		message.Write(RoundTimer.Elapsed.TotalMilliseconds);
		netServer.SendToAll(message, null, NetDeliveryMethod.ReliableOrdered, 15);
	}
	private void SendGameTimer()
	{
		var message = netServer.CreateMessage();
		message.Write((Byte)19);
		message.Write((Byte)2);
		message.Write(FreeBuildTimer.Elapsed.TotalMilliseconds);
		netServer.SendToAll(message, null, NetDeliveryMethod.ReliableOrdered, 15);
	}
	private void SendPauseTimer()
	{
		var message = netServer.CreateMessage();
		message.Write((Byte)19);
		message.Write((Byte)1);
		message.Write(PauseTimer.Elapsed.TotalMilliseconds);
		netServer.SendToAll(message, null, NetDeliveryMethod.ReliableOrdered, 15);
	}
	private void SendSpleefTimer()
	{
		var message = netServer.CreateMessage();
		message.Write((Byte)19);
		message.Write((Byte)3);
		message.Write(SpleefTimer.Elapsed.TotalMilliseconds);
		netServer.SendToAll(message, null, NetDeliveryMethod.ReliableOrdered, 15);
	}
	internal void SendCommand(Byte first, Byte second, Boolean flag)
	{
		var message = netServer.CreateMessage();
		message.Write((Byte)59);
		message.Write(first);
		message.Write(second);
		message.Write(flag);
		netServer.SendToAll(message, null, NetDeliveryMethod.ReliableOrdered, 21);
	}
	internal void BroadcastValue(UInt32 value)
	{
		var message = netServer.CreateMessage();
		message.Write((Byte)49);
		message.Write(value);
		netServer.SendToAll(message, null, NetDeliveryMethod.ReliableOrdered, 12);
	}
	/// <summary>
	/// False during the ending or preparing phases, or while any connected solo player who has
	/// chosen a class has a class index other than 9, 10, 11 or 16.
	/// </summary>
	internal Boolean CanEndRound()
	{
		if (IsEnding || IsPreparing)
		{
			return false;
		}
		foreach (var player in players.Values)
		{
			if (!player.StillConnected)
			{
				continue;
			}
			if (player.ChooseInitialClass && player.CurrentTeam == Team.XYZ_Solo && player.GetClassIndex() != 10
				&& player.GetClassIndex() != 11 && player.GetClassIndex() != 16
				&& player.GetClassIndex() != 9)
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Pending players are respawned before the start message goes out. FreeBuildTimer is reset,
	/// which stops and zeroes it, and SpleefAlive is rebuilt from connected solo players who have
	/// chosen a class.
	/// </summary>
	internal void StartSpleefRound()
	{
		foreach (var player in players.Values)
		{
			if (!player.RespawnPending)
			{
				continue;
			}
			player.Respawn(0f);
		}
		var message = host.Server.CreateMessage();
		message.Write((byte)MessageType.StartSpleefRound);
		host.Broadcast(MessageType.StartSpleefRound, message, host.Server.Connections, NetDeliveryMethod.ReliableOrdered, 20);
		IsSpleefActive = true;
		SpleefTimer.Reset();
		SpleefTimer.Start();
		FreeBuildTimer.Reset();
		SpleefAlive.Clear();
		foreach (var player in players.Values)
		{
			if (player.ChooseInitialClass && player.StillConnected && player.CurrentTeam == Team.XYZ_Solo)
			{
				SpleefAlive.Add(player.PlayerId);
			}
		}
	}
	/// <summary>
	/// Points is a Byte, so siege totals range from 0 to 255.
	/// </summary>
	internal struct TeamScore
	{
		internal Byte Points;
		internal Boolean Active;
	}
}
