/*
 * Assigns players to the red and blue teams, reports the session to the master server, asks the
 * host for a file and decides whether to accept incoming connections. Everything here reads shared
 * server state: the Game.Players dictionary, the CurrentGame.Gmmi match settings, the Nsi endpoint
 * and credentials, and the Lidgren NetServer held in server. RandomizeTeams balances teams either
 * by summed player rank or at random. It writes Team and SelectedTeam on each player and then
 * raises the TeamChanged flag. StillOnline and ChangedSettings send unconnected packets to
 * masterServerEndpoint, and ChangedSettings calls CheckPing for the average latency it reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using BitFactory.Logging;
using WeldaVo.Guncraft.Events;
using WeldaVo.Guncraft.Input;
using WeldaVo.Guncraft.Localization;
using WeldaVo.Guncraft.Managers;
using WeldaVo.Guncraft.Networking;
using WeldaVo.Guncraft.Objects;
using WeldaVo.Guncraft.View;
using GuncraftResources;
using Ionic.Zip;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using WeldaVo.Guncraft.Utils;
using WeldaVo.Guncraft.model;
using System.Windows.Forms;
using WeldaVo.Guncraft.Weapons;
using WeldaVo.Guncraft.Modifiers;

namespace WeldaVo.Guncraft
{
    internal partial class Server
    {
        private void SendDataRequest()
        {
            // Only the first queued fetch request is handled, so _serverFetchRequests must hold at
            // least one entry before this is called. Its status is set before sending, so a reply
            // can be matched to a request that is already waiting.
            _serverFetchRequests[0].Status = DataRequestStatus.XYZ_WaitingForTransfer;
            NetOutgoingMessage message = server.CreateMessage();
            message.Write((byte)PacketTypes.FILEREQUEST);
            message.Write(_serverFetchRequests[0].Id);
            // The request goes to the host player's connection, found through Game.HostIndex,
            // reliably and in order on channel 10.
            SendMessage(PacketTypes.FILEREQUEST, message, Game.Players[Game.HostIndex].Connection,
                        NetDeliveryMethod.ReliableOrdered, 10);
        }

        #region Miscellaneous Methods
        /// <summary>
        /// Randomizes the teams into 2 by the simple fact that they aren't in a team and are locked.
        /// If the players are not locked they will get a random team.
        /// </summary>
        private void RandomizeTeams()
        {
            // With ranks, players are placed by comparing the running rank totals of the two
            // teams; without ranks, each free player gets a random team.
            if (_hasRanks)
            {
                int redTeamRank = 0;
                int blueTeamRank = 0;
                int redTeamCount = 0;
                int blueTeamCount = 0;

                // Disconnected players are left out here. The later loops in this branch therefore
                // see only connected players, and their StillConnected checks always pass.
                List<ServerPlayer> serverPlayers = new List<ServerPlayer>();
                foreach (ServerPlayer serverPlayer in Game.Players.Values)
                {
                    if (serverPlayer.StillConnected)
                        serverPlayers.Add(serverPlayer);
                }
                // The sort order set by PlayerRankComparer decides which player is placed first,
                // and so how the rank totals grow.
                serverPlayers.Sort(new PlayerRankComparer());

                // With no connected players the method returns before TeamChanged is set.
                if (serverPlayers.Count == 0)
                    return;

                // For an odd count, the player first in sort order decides which team gets the
                // extra slot. For example, with 5 players and the first on blue, red gets 3 slots
                // and blue gets 2; otherwise blue gets 3 and red gets 2.
                if (serverPlayers.Count % 2 != 0)
                {
                    if (serverPlayers[0].Team == Team.XYZ_Blue)
                    {
                        redTeamCount = (serverPlayers.Count / 2) + 1;
                        blueTeamCount = serverPlayers.Count / 2;
                    }

                    else
                    {
                        blueTeamCount = (serverPlayers.Count / 2) + 1;
                        redTeamCount = serverPlayers.Count / 2;
                    }
                }
                else
                {
                    blueTeamCount = serverPlayers.Count / 2;
                    redTeamCount = serverPlayers.Count / 2;
                }

                #region Locked and Spectator Party

                // Counts start as free slots per team. This pass takes out the slots of players
                // who are already fixed, before anyone is placed.
                for (int j = 0; j < serverPlayers.Count; j++)
                {
                    // A locked player on red or blue keeps that team, using up one of its slots
                    // and adding to its rank total. A locked player on any other non-None team
                    // matches neither test and is left untouched. Only unlocked spectators reach
                    // the spectator branch, which takes a slot from the team with more free slots,
                    // or from blue on a tie.
                    if (serverPlayers[j].Locked && serverPlayers[j].Team != Team.XYZ_None)
                    {
                        if (serverPlayers[j].Team == Team.XYZ_Red)
                        {
                            redTeamCount--;
                            redTeamRank += serverPlayers[j].PlayerRank;
                        }

                        if (serverPlayers[j].Team == Team.XYZ_Blue)
                        {
                            blueTeamCount--;
                            blueTeamRank += serverPlayers[j].PlayerRank;
                        }
                    }
                    else if (serverPlayers[j].Team == Team.XYZ_Spectator)
                    {
                        //Automatically push them into the team that lags the most
                        if (redTeamCount > blueTeamCount)
                            redTeamCount--;
                        else
                            blueTeamCount--;
                    }
                }
                #endregion

                #region Space Balance Players

                // Unlocked players, and locked players with no team, are placed here. Spectators
                // are skipped because their slot was already taken in the pass above.
                for (int j = 0; j < serverPlayers.Count; j++)
                {
                    if (!serverPlayers[j].Locked || serverPlayers[j].Team == Team.XYZ_None)
                    {
                        if (serverPlayers[j].Team != Team.XYZ_Spectator && serverPlayers[j].StillConnected)
                        {
                            Team aux = Team.XYZ_Solo;

                            // The player joins the team with the smaller rank total, and a tie
                            // goes to blue. For example, both totals start at 0, so the first
                            // player goes to blue; if that player has rank 5, the next player goes
                            // to red.
                            if (redTeamRank < blueTeamRank)
                                aux = Team.XYZ_Red;
                            else
                                aux = Team.XYZ_Blue;

                            // If the preferred team has no free slots, the player goes to the
                            // other team anyway. That team's count can then drop below zero, so
                            // the split never leaves a player without a team.
                            if (aux == Team.XYZ_Red)
                            {
                                if (redTeamCount <= 0)
                                {
                                    aux = Team.XYZ_Blue;
                                    blueTeamRank += serverPlayers[j].PlayerRank;
                                    blueTeamCount--;
                                }
                                else
                                {
                                    redTeamCount--;
                                    redTeamRank += serverPlayers[j].PlayerRank;
                                }
                            }
                            else
                            {
                                if (blueTeamCount <= 0)
                                {
                                    aux = Team.XYZ_Red;
                                    redTeamCount--;
                                    redTeamRank += serverPlayers[j].PlayerRank;
                                }
                                else
                                {
                                    blueTeamCount--;
                                    blueTeamRank += serverPlayers[j].PlayerRank;
                                }
                            }

                            // Both Team and SelectedTeam are set, so the current team and the
                            // chosen team agree.
                            serverPlayers[j].Team = aux;
                            serverPlayers[j].SelectedTeam = aux;
                        }
                    }
                }
                #endregion
            }

            else
            {
                #region Random Team Split
                // This branch applies the same slot rules as the ranked branch, but without rank
                // totals and without sorting.
                NetRandom nr = new NetRandom();

                int redTeamCount = 0;
                int blueTeamCount = 0;
                int playersCount = 0;
                // Holds whether the first connected player found in dictionary order is on blue.
                // It stays null when nobody is connected, and the odd-count test below then gives
                // blue the extra slot.
                bool? teamAssignment = null;

                foreach (ServerPlayer serverPlayer in Game.Players.Values)
                {
                    if (serverPlayer.StillConnected)
                    {
                        if (teamAssignment == null)
                            teamAssignment = serverPlayer.Team == Team.XYZ_Blue;

                        playersCount++;
                    }
                }

                // Same split as the ranked branch. For example, 7 players with the first one on
                // blue gives red 4 slots and blue 3.
                if (playersCount % 2 != 0)
                {
                    if (teamAssignment != null && (bool)teamAssignment)
                    {
                        redTeamCount = (playersCount / 2) + 1;
                        blueTeamCount = playersCount / 2;
                    }

                    else
                    {
                        blueTeamCount = (playersCount / 2) + 1;
                        redTeamCount = playersCount / 2;
                    }
                }
                else
                {
                    blueTeamCount = playersCount / 2;
                    redTeamCount = playersCount / 2;
                }

                #region Locked and Spectator Party

                // The StillConnected check is needed here because this branch walks the whole
                // dictionary rather than a filtered list.
                foreach (ServerPlayer serverPlayer in Game.Players.Values)
                {
                    if (serverPlayer.StillConnected)
                    {
                        if (serverPlayer.Locked && serverPlayer.Team != Team.XYZ_None)
                        {
                            if (serverPlayer.Team == Team.XYZ_Red)
                                redTeamCount--;

                            if (serverPlayer.Team == Team.XYZ_Blue)
                                blueTeamCount--;
                        }
                        else if (serverPlayer.Team == Team.XYZ_Spectator)
                        {
                            //Automatically push them into the team that lags the most
                            if (redTeamCount > blueTeamCount)
                                redTeamCount--;
                            else
                                blueTeamCount--;
                        }
                    }
                }
                #endregion

                #region Space Balance Players
                // Iterating over the keys and then writing through the indexer changes only player
                // properties, not the dictionary itself, so the enumeration stays valid.
                foreach (byte playerid in Game.Players.Keys)
                {
                    if (!Game.Players[playerid].Locked || Game.Players[playerid].Team == Team.XYZ_None)
                    {
                        if (Game.Players[playerid].Team != Team.XYZ_Spectator && Game.Players[playerid].StillConnected)
                        {
                            Team aux = Team.XYZ_Solo;
                            // Draws 1 or 2 and casts it to Team. Only a result equal to Red takes
                            // the red path; any other value takes the second path, which counts
                            // against blue slots.
                            aux = (Team)nr.Next(1, 3);
                            if (aux == Team.XYZ_Red)
                            {
                                if (redTeamCount <= 0)
                                {
                                    aux = Team.XYZ_Blue;
                                    blueTeamCount--;
                                }
                                else
                                    redTeamCount--;
                            }
                            else
                            {
                                if (blueTeamCount <= 0)
                                {
                                    aux = Team.XYZ_Red;
                                    redTeamCount--;
                                }
                                else
                                    blueTeamCount--;
                            }
                            Game.Players[playerid].Team = aux;
                            Game.Players[playerid].SelectedTeam = aux;
                        }
                    }
                }

                #endregion
                #endregion
            }
            // Set after either branch so that other server code can see the team assignment has
            // changed.
            TeamChanged = true;
        }

        /// <summary>
        /// If the server is running over the internet, we need to inform the
        /// master server in case the game either finished or started.
        /// </summary>
        /// <param name="IsOnline"></param>
        internal void StillOnline(bool IsOnline)
        {
            // The field order here is the packet layout: type byte, endpoint, user name, server
            // name, online flag, short version, game id. Whoever reads it must read the fields in
            // this same order.
            NetOutgoingMessage message = server.CreateMessage();
            message.Write((byte)PacketTypes.REPORTSTATUS);
            // The reported endpoint is built from the configured Nsi address and port, not from
            // the socket's observed address.
            message.Write(new IPEndPoint(Nsi.ipAddress, Nsi.Port));
            message.Write(Nsi.UserName);
            message.Write(Name);
            message.Write(IsOnline);
            message.Write(GunCraftShared.ShortVersion);
            message.Write(Game.GameId);

            // This is sent unconnected, because the server has no connection to the master server.
            server.SendUnconnectedMessage(message, masterServerEndpoint);
        }

        /// <summary>
        /// In case there is any setting change that does a huge difference to the server,
        /// game info is updated and it sent to the master server to update the game session
        /// list.
        /// </summary>
        internal void ChangedSettings()
        {
            // LAN games are not listed, so nothing is sent to the master server for them.
            if (IsLan == false)
            {
                NetOutgoingMessage message = server.CreateMessage();
                message.Write((byte)PacketTypes.SET_GAMEINFO);
                message.Write(new IPEndPoint(Nsi.ipAddress, Nsi.Port));
                message.Write(Nsi.UserName);
                message.Write(Name);

                // Only whether a password is set is sent, never the password itself. A password
                // made only of whitespace counts as no password.
                if (!StringHelper.IsNullOrWhiteSpace(password))
                    message.Write(true);
                else
                    message.Write(false);

                // Game.Players can keep entries for players who have disconnected, so those are
                // subtracted to report the number still connected.
                int playersDisconnected = 0;
                foreach (ServerPlayer player in Game.Players.Values)
                {
                    if (!player.StillConnected)
                        playersDisconnected++;
                }
                message.Write(Game.Players.Count - playersDisconnected);
                message.Write(CurrentGame.Gmmi.playerLimit);
                message.Write(MapName);
                message.Write((int)CurrentGame.Gmmi.CurrentGameMode);
                // This reports the mean round-trip time of the connected players, as worked out by
                // CheckPing.
                message.Write(CheckPing());
                message.Write(Game.GameId);
                message.Write(CurrentGame.Gmmi.RankedMatch);

                server.SendUnconnectedMessage(message, masterServerEndpoint);
            }
        }

        /// <summary>
        /// Checks the average ping for the current session.
        /// </summary>
        /// <returns></returns>
        private float CheckPing()
        {
            // Returns 0 when there are no players, or when no connected player has a non-negative
            // round-trip time.
            float ping = 0;

            if (Game.Players.Count > 0)
            {
                ping = 0;
                int validPlayers = 0;
                foreach (ServerPlayer serverPlayer in Game.Players.Values)
                {
                    if (serverPlayer.StillConnected)
                    {
                        // Negative round-trip values are skipped and do not count toward the
                        // divisor. For example, values of 0.05, 0.15 and one negative value
                        // average to 0.1.
                        if (serverPlayer.Connection.AverageRoundtripTime >= 0)
                        {
                            ping += serverPlayer.Connection.AverageRoundtripTime;
                            validPlayers++;
                        }
                    }
                }

                if (validPlayers > 0)
                    ping = ping / validPlayers;
            }

            return ping;
        }

        /// <summary>
        /// In case the client version doesn't match the server's version, the server
        /// will send a client retry to the client.
        /// </summary>
        /// <param name="connection"></param>
        private void SendClientRetry(NetConnection connection)
        {
            // This is sent as an unconnected message to the remote endpoint, so it reaches a
            // client whose connection is not approved.
            NetOutgoingMessage message = server.CreateMessage();
            message.Write((byte)PacketTypes.CLIENTRETRY);
            message.Write(Name);
            server.SendUnconnectedMessage(message, connection.RemoteEndPoint);
        }

        /// <summary>
        /// Handles the authentication of a player upon his initial connection.
        /// </summary>
        /// <param name="connection"></param>
        private void AuthenticateConnection(NetConnection connection)
        {
            // A connection that brings no hail message is denied without a reason.
            if (connection.RemoteHailMessage != null)
            {
                // The hail must hold the user name and then the main-menu flag, written in that
                // order by the client.
                string userName = connection.RemoteHailMessage.ReadString();
                bool inMainMenu = connection.RemoteHailMessage.ReadBoolean();

                // The checks run in this order: server full, banned name, joining Onslaught from
                // outside the main menu, then the approval rules. No password is read here. A
                // passworded internet game approves only whitelisted endpoints, or the host's own
                // user name coming from the host address; everyone else is denied as having an
                // incorrect password.
                if (server.ConnectionsCount >= CurrentGame.Gmmi.playerLimit)
                    connection.Deny(GuncraftStrings.ServerFull);
                else if (IsBanned(userName))
                    connection.Deny(GuncraftStrings.BannedFromServer);
                else if (!inMainMenu && CurrentGame.Gmmi.CurrentGameMode == GameTypes.Onslaught)
                    connection.Deny("OnslaughtWarning");
                else if (Nsi.IsLan || string.IsNullOrEmpty(Nsi.Password) || _clientWhiteList.Contains(connection.RemoteEndPoint) ||
                    (userName == Nsi.UserName && connection.RemoteEndPoint.Address.Equals(Nsi.ipAddress)))
                    connection.Approve();
                else
                    connection.Deny(GuncraftStrings.IncorrectPassword);
            }
            else
                connection.Deny();
        }
        #endregion
    }
}
