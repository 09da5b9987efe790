/*
 * Keeps the server's game items by Int16 id and pushes their state to clients as GameItemsUpdate
 * packets. Send snapshots only items marked dirty, clears their flags and broadcasts the batch
 * split to the smallest MTU of all connections; SendJoinInProgress sends every item to one new
 * connection, then replays who occupies or rides each item. Both go through SendItemUpdates, which
 * packs updates into as many messages as the size limit needs. Removal paths call SendRemove so
 * clients drop the item too.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using WeldaVo.Guncraft.model.Items;

namespace WeldaVo.Guncraft.Networking.PC
{
	internal class ServerGameItems : Dictionary<Int16, ServerGameItem>
	{
		private Server _server;

		/// <summary>
		/// Pending snapshots for one Send call; filled and emptied inside Send, or dropped by
		/// ClearItemUpdates.
		/// </summary>
		private List<ServerItemUpdate> _serverItemUpdates = new List<ServerItemUpdate>();

		internal ServerGameItems(Server server)
		{
			this._server = server;
		}

		internal void Add(ServerGameItem gameItem)
		{
			// Keyed by the item's own Id; a repeated Id makes Dictionary.Add throw
			// ArgumentException.
			Add(gameItem.Id, gameItem);
		}

		internal void Send()
		{
			foreach (var item in Values)
			{
				if (item.IsDirty)
				{
					_serverItemUpdates.Add(item.CreateUpdate());
					// Cleared after the snapshot so the item is not resent until it is marked
					// dirty again.
					item.IsDirty = false;
				}
			}

			// With no connections this stays int.MaxValue, so the whole batch fits one message.
			int smallestMTU = int.MaxValue;
			foreach (var connection in _server.server.Connections)
			{
				if (connection.Peer.Configuration.MaximumTransmissionUnit < smallestMTU)
				{
					smallestMTU = connection.Peer.Configuration.MaximumTransmissionUnit;
				}
			}

			// send all pending item updates to clients using the minimum MTU of all connections
			SendItemUpdates(smallestMTU, _serverItemUpdates);

			_serverItemUpdates.Clear();
		}

		internal void SendJoinInProgress(NetConnection connection)
		{
			List<ServerItemUpdate> itemUpdates = new List<ServerItemUpdate>();
			foreach (var item in Values)
			{
				itemUpdates.Add(item.CreateUpdate());
			}

			// send all item updates to the connecting client (regardless if dirty or not)
			SendItemUpdates(connection.Peer.Configuration.MaximumTransmissionUnit, itemUpdates, connection);

			// send entering messages for senders of item updates
			foreach (var item in Values)
			{
				// 0xFF marks no occupant.
				if (item.CurrentOccupyingIndex != 0xFF)
				{
					item.SendEnter(item.CurrentOccupyingIndex, false, connection);
				}
				foreach (var passengerIndex in item.CurrentPassengers)
				{
					item.SendEnter(passengerIndex, true, connection);
				}
			}
		}

		internal bool Remove(short id)
		{
			// Clients are told before the entry goes; an unknown id returns false and sends
			// nothing.
			if (ContainsKey(id))
			{
				ServerGameItem si = this[id];
				si.SendRemove();
				base.Remove(id);
				return true;
			}
			return false;
		}

        internal void DestroyOwnedItems(byte playerIndex)
        {
            // Ids are collected first because removing from the dictionary while enumerating Keys
            // throws InvalidOperationException.
            List<Int16> toDelete = new List<short>();
            foreach (Int16 id in this.Keys)
            {
                // Only jetpacks controlled by the given player are picked.
                if (this[id].ControllingPlayerIndex == playerIndex && this[id].ItemType == ItemType.XYZ_Jetpack)
                {
                    toDelete.Add(id);
                }
            }

            foreach (Int16 id in toDelete)
            { 
                this[id].SendRemove();
                // Send to client
                base.Remove(id);
            }
	
        }

		/// <summary>
		/// The size check runs after each update is written, so every message holds at least one
		/// update and may pass the limit by one update. With maxSize 1408, for example, a message
		/// is sent once its LengthBits exceed 1384. A null connection means broadcast to all
		/// connections.
		/// </summary>
		internal void SendItemUpdates(int maxSize, List<ServerItemUpdate> updates, NetConnection connection = null)
		{
			if (updates.Count > 0)
			{
				NetOutgoingMessage msg = null;

				foreach (var update in updates)
				{
					if (msg == null)
					{
						msg = _server.server.CreateMessage();
						msg.Write((byte)PacketTypes.GameItemsUpdate);
					}

					#region write data fields
					msg.Write(update.Id);
					msg.Write(update.ItemType);
					msg.Write(update.CreatorIndex);
					msg.Write(update.ControllerIndex);
					msg.Write(update.XPos);
					msg.Write(update.YPos);
					msg.Write(update.ZPos);
					msg.Write(update.Orientation);
					msg.Write(update.Elevation);
					msg.Write(update.Roll);
					msg.Write(update.Model);
					msg.Write(update.Team);
					msg.Write(update.Respawnable);
					#endregion

					// check if current message grew too large
					// if so, send message and start a new one
					if (msg.LengthBits > (maxSize - 24))
					{
						if (connection == null)
						{
							_server.SendMessage<PacketTypes>(PacketTypes.GameItemsUpdate, msg, _server.server.Connections, NetDeliveryMethod.ReliableOrdered, 30);
						}
						else
						{
							_server.SendMessage<PacketTypes>(PacketTypes.GameItemsUpdate, msg, connection, NetDeliveryMethod.ReliableOrdered, 30);
						}

						msg = null;
					}
				}

				// check if we have an unfinished message
				if (msg != null)
				{
					if (connection == null)
					{
						_server.SendMessage<PacketTypes>(PacketTypes.GameItemsUpdate, msg, _server.server.Connections, NetDeliveryMethod.ReliableOrdered, 30);
					}
					else
					{
						_server.SendMessage<PacketTypes>(PacketTypes.GameItemsUpdate, msg, connection, NetDeliveryMethod.ReliableOrdered, 30);
					}
				}
			}
		}

        internal void ClearItemUpdates()
        {
            _serverItemUpdates.Clear();
        }

		/// <summary>
		/// Snapshot of one item; SendItemUpdates writes its fields in declaration order, so a
		/// reader must take them in the same order.
		/// </summary>
		internal struct ServerItemUpdate
		{
			internal short Id;
			internal byte ItemType;
			internal byte CreatorIndex;
			internal byte ControllerIndex;
			internal UInt16 XPos;
			internal UInt16 YPos;
			internal UInt16 ZPos;
			internal byte Orientation;
			internal byte Elevation;
			internal byte Roll;
			internal byte Model;
			internal byte Team;
			internal bool Respawnable;
		}
	}
}
