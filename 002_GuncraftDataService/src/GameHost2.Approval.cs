/*
 * Builds and sends unconnected Lidgren messages and screens incoming connections. The registration
 * packet to masterEndPoint carries the game's endpoint, key, name, a host flag, the connected
 * player count, capacity, map, mode, mean round-trip time, game id and ranked flag. Approval reads
 * a string and a boolean from the hail message and checks them in turn against server state.
 */
using System;
using System.Net;
using Lidgren.Network;

internal sealed partial class GameHost2
{
	/// <summary>
	/// Does nothing while Persistent is set.
	/// </summary>
	internal void RegisterWithMasterServer()
	{
		if (!Persistent)
		{
			NetOutgoingMessage netOutgoingMessage = Server.CreateMessage();
			netOutgoingMessage.Write((byte)4);
			netOutgoingMessage.Write(new IPEndPoint(Access.Address, Access.Port));
			netOutgoingMessage.Write(Access.ServerKey);
			netOutgoingMessage.Write(displayName);
			// The flag is true only when serverHost is not blank.
			if (TextUtility.IsBlank(serverHost))
			{
				netOutgoingMessage.Write(false);
			}
			else
			{
				netOutgoingMessage.Write(true);
			}
			// Disconnected players are counted so they can be subtracted: 5 players with 2
			// disconnected writes 3.
			int num = 0;
			foreach (RemotePlayer current in roundManager.players.Values)
			{
				if (!current.StillConnected)
				{
					num++;
				}
			}
			netOutgoingMessage.Write(roundManager.players.Count - num);
			netOutgoingMessage.Write(GameState.Session.MaxPlayers);
			netOutgoingMessage.Write(MapName);
			netOutgoingMessage.Write((int)(byte)GameState.Session.Mode);
			netOutgoingMessage.Write(AverageLatency());
			netOutgoingMessage.Write(roundManager.GameId);
			netOutgoingMessage.Write(GameState.Session.IsRanked);
			Server.SendUnconnectedMessage(netOutgoingMessage, masterEndPoint);
		}
	}

	/// <summary>
	/// Averages AverageRoundtripTime over connected players whose value is non-negative; stays 0
	/// when no player qualifies, which avoids dividing by zero.
	/// </summary>
	private float AverageLatency()
	{
		float result = 0f;
		if (roundManager.players.Count > 0)
		{
			result = 0f;
			int num = 0;
			foreach (RemotePlayer current in roundManager.players.Values)
			{
				if (current.StillConnected && current.Connection.AverageRoundtripTime >= 0f)
				{
					result += current.Connection.AverageRoundtripTime;
					num++;
				}
			}
			if (num > 0)
			{
				result /= (float)num;
			}
		}
		return result;
	}

	private void SendServerName(NetConnection netConnection)
	{
		NetOutgoingMessage netOutgoingMessage = Server.CreateMessage();
		netOutgoingMessage.Write((byte)41);
		netOutgoingMessage.Write(displayName);
		Server.SendUnconnectedMessage(netOutgoingMessage, netConnection.RemoteEndPoint);
	}

	private void HandleConnectionApproval(NetConnection netConnection)
	{
		if (netConnection.RemoteHailMessage != null)
		{
			// Lidgren reads fields in sequence, so this order must match the sender's write order.
			string text = netConnection.RemoteHailMessage.ReadString();
			bool flag = netConnection.RemoteHailMessage.ReadBoolean();
			// Denials run in order: capacity, reserved name, Onslaught flag. The first match
			// decides the reason.
			if (Server.ConnectionsCount >= GameState.Session.MaxPlayers)
			{
				netConnection.Deny(ResourceStrings2.cvq());
				return;
			}
			if (IsReserved(text))
			{
				netConnection.Deny(ResourceStrings2.ResourceText064());
				return;
			}
			if (!flag && GameState.Session.Mode == GameMode.Onslaught)
			{
				netConnection.Deny(ResourceStrings.ResolveString(474049235));
				return;
			}
			// With a password set, only a known endpoint, or the server key sent from
			// Access.Address, is approved.
			if (Access.IsLocal || string.IsNullOrEmpty(Access.Password) || knownEndPoints.Contains(netConnection.RemoteEndPoint) || (text == Access.ServerKey && netConnection.RemoteEndPoint.Address.Equals(Access.Address)))
			{
				netConnection.Approve();
				return;
			}
			netConnection.Deny(ResourceStrings2.cff());
			return;
		}
		else
		{
			// No hail message means a denial with no reason text.
			netConnection.Deny();
			return;
		}
	}
}
