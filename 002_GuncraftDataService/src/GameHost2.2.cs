using System;
using System.Net;
using Lidgren.Network;

internal sealed partial class GameHost2
{
	internal void RegisterWithMasterServer()
	{
		if (!Persistent)
		{
			NetOutgoingMessage netOutgoingMessage = Server.CreateMessage();
			netOutgoingMessage.Write((byte)4);
			netOutgoingMessage.Write(new IPEndPoint(Access.ffc, Access.ffd));
			netOutgoingMessage.Write(Access.ffb);
			netOutgoingMessage.Write(displayName);
			if (TextUtility.IsBlank(serverHost))
			{
				netOutgoingMessage.Write(false);
			}
			else
			{
				netOutgoingMessage.Write(true);
			}
			int num = 0;
			foreach (RemotePlayer current in dns.players.Values)
			{
				if (!current.IsBot)
				{
					num++;
				}
			}
			netOutgoingMessage.Write(dns.players.Count - num);
			netOutgoingMessage.Write(GameState.Session.hmg);
			netOutgoingMessage.Write(MapName);
			netOutgoingMessage.Write((int)(byte)GameState.Session.hnk);
			netOutgoingMessage.Write(AverageLatency());
			netOutgoingMessage.Write(dns.GameId);
			netOutgoingMessage.Write(GameState.Session.hml);
			Server.SendUnconnectedMessage(netOutgoingMessage, masterEndPoint);
		}
	}

	private float AverageLatency()
	{
		float result = 0f;
		if (dns.players.Count > 0)
		{
			result = 0f;
			int num = 0;
			foreach (RemotePlayer current in dns.players.Values)
			{
				if (current.IsBot && current.Connection.AverageRoundtripTime >= 0f)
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
			string text = netConnection.RemoteHailMessage.ReadString();
			bool flag = netConnection.RemoteHailMessage.ReadBoolean();
			if (Server.ConnectionsCount >= GameState.Session.hmg)
			{
				netConnection.Deny(ResourceStrings2.cvq());
				return;
			}
			if (IsReserved(text))
			{
				netConnection.Deny(ResourceStrings2.ResourceText064());
				return;
			}
			if (!flag && GameState.Session.hnk == GameMode.Onslaught)
			{
				netConnection.Deny(ResourceStrings.ResolveString(474049235));
				return;
			}
			if (Access.fez || string.IsNullOrEmpty(Access.ffe) || knownEndPoints.Contains(netConnection.RemoteEndPoint) || (text == Access.ffb && netConnection.RemoteEndPoint.Address.Equals(Access.ffc)))
			{
				netConnection.Approve();
				return;
			}
			netConnection.Deny(ResourceStrings2.cff());
			return;
		}
		else
		{
			netConnection.Deny();
			return;
		}
	}
}
