using System.Collections.Generic;
using Lidgren.Network;

/// <summary>
/// The match's networked objects by id. SendUpdates snapshots the objects whose packed state
/// changed since their last snapshot and broadcasts them as item-update messages, each filled up
/// to the smallest MTU of all connections.
/// </summary>
internal sealed class Leaderboard : Dictionary<short, Entity>
{
    private readonly GameServer server;

    /// <summary>
    /// Snapshots waiting for one SendUpdates call; ClearUpdates drops them.
    /// </summary>
    private readonly List<UnitSnapshot> pending = new List<UnitSnapshot>();

    internal Leaderboard(GameServer server)
    {
        this.server = server;
    }

    /// <summary>
    /// Keyed by the object's own Id; a repeated Id throws.
    /// </summary>
    internal void AddEntity(Entity entity)
    {
        Add(entity.Id, entity);
    }

    internal void SendUpdates()
    {
        foreach (Entity entity in Values)
        {
            if (entity.HasChanged())
            {
                pending.Add(entity.ToSnapshot());
                entity.SaveSnapshot(false);
            }
        }

        // With no connections this stays int.MaxValue, so the whole batch fits one message.
        int smallestMtu = int.MaxValue;
        foreach (NetConnection connection in server.Server.Connections)
        {
            if (connection.Peer.Configuration.MaximumTransmissionUnit < smallestMtu)
                smallestMtu = connection.Peer.Configuration.MaximumTransmissionUnit;
        }
        Send(smallestMtu, pending);
        pending.Clear();
    }

    /// <summary>
    /// Removes the jetpacks the leaving player controls and tells the clients (copy B
    /// ServerGameItems.DestroyOwnedItems).
    /// </summary>
    internal void DestroyOwnedItems(byte playerIndex)
    {
        List<short> toDelete = new List<short>();
        foreach (short id in Keys)
        {
            if (this[id].Controller == playerIndex && this[id].Kind == (EffectSource) WeldaVo.Guncraft.model.Items.ItemType.XYZ_Jetpack)
                toDelete.Add(id);
        }
        foreach (short id in toDelete)
        {
            this[id].SendPayload();
            Remove(id);
        }
    }

    internal void ClearUpdates()
    {
        pending.Clear();
    }

    /// <summary>
    /// A message is sent once it passes maxSize - 24 bits after an update, so each holds at least
    /// one update; the rest goes in a last message.
    /// </summary>
    private void Send(int maxSize, List<UnitSnapshot> updates, NetConnection connection = null)
    {
        NetOutgoingMessage message = null;
        foreach (UnitSnapshot update in updates)
        {
            if (message == null)
            {
                message = server.Server.CreateMessage();
                message.Write((byte)MessageType.ItemUpdate);
            }
            message.Write(update.id);
            message.Write(update.type);
            message.Write(update.owner);
            message.Write(update.previousOwner);
            message.Write(update.newX1);
            message.Write(update.newY1);
            message.Write(update.newZ1);
            message.Write(update.newRotX);
            message.Write(update.newRotY);
            message.Write(update.newRotZ);
            message.Write(update.newHealth);
            message.Write(update.newFuel);
            message.Write(update.test);
            if (message.LengthBits > maxSize - 24)
            {
                SendTo(message, connection);
                message = null;
            }
        }
        if (message != null)
            SendTo(message, connection);
    }

    /// <summary>
    /// A null connection means every connection.
    /// </summary>
    private void SendTo(NetOutgoingMessage message, NetConnection connection)
    {
        if (connection == null)
            server.SendToConnections(MessageType.ItemUpdate, message, server.Server.Connections, NetDeliveryMethod.ReliableOrdered, 30);
        else
            server.SendToConnection(MessageType.ItemUpdate, message, connection, NetDeliveryMethod.ReliableOrdered, 30);
    }

    /// <summary>
    /// A player joining a running match gets every object, changed or not, and who sits in it
    /// (copy B ServerGameItems.SendJoinInProgress).
    /// </summary>
    internal void SendJoinInProgress(NetConnection connection)
    {
        List<UnitSnapshot> updates = new List<UnitSnapshot>();
        foreach (Entity entity in Values)
            updates.Add(entity.ToSnapshot());
        Send(connection.Peer.Configuration.MaximumTransmissionUnit, updates, connection);
        foreach (Entity entity in Values)
        {
            if (entity.Owner != 255)
                entity.Broadcast(entity.Owner, false, connection);
            foreach (byte passenger in entity.Queue)
                entity.Broadcast(passenger, true, connection);
        }
    }

    /// <summary>
    /// Packed state of one object, written in declaration order: id, kind, creator, controller,
    /// three position halves, yaw, pitch, roll, model, team and the respawn flag.
    /// </summary>
    internal struct UnitSnapshot
    {
        internal short id;
        internal byte type;
        internal byte owner;
        internal byte previousOwner;
        internal ushort newX1;
        internal ushort newY1;
        internal ushort newZ1;
        internal byte newRotX;
        internal byte newRotY;
        internal byte newRotZ;
        internal byte newHealth;
        internal byte newFuel;
        internal bool test;
    }
}
