using System.Collections.Generic;
using Lidgren.Network;
using Microsoft.Xna.Framework.Graphics;

/// <summary>Tracks server-side actors and sends their state updates to clients.</summary>
internal sealed class ItemUpdateRegistry : Dictionary<short, MonsterActor>
   {
    private GameHost2 host;

    private List<ItemUpdateData> pendingUpdates=new List<ItemUpdateData>();

    /// <summary>Initializes a new instance of the <see cref="ItemUpdateRegistry" /> class.</summary>
    /// <param name="host">Host whose server sends the updates.</param>
    internal ItemUpdateRegistry(GameHost2 host) : base()
      {
      this.host=host;
      }

    /// <summary>Adds an actor to the registry, keyed by its slot.</summary>
    /// <param name="actor">Actor to add.</param>
    internal void Register(MonsterActor actor)
      {
      this.Add(actor.Slot, actor);
      }

    /// <summary>Sends the state of every changed actor to all connections.</summary>
    internal void SendPendingUpdates()
      {
      foreach (MonsterActor actor in this.Values)
         {
         if (!actor.HasChanged())
            {
            continue;
            }
         this.pendingUpdates.Add(actor.ToSnapshot());
         actor.RememberState(false);
         }
      int smallestMtu=int.MaxValue;
      foreach (NetConnection connection in this.host.Server.Connections)
         {
         if (connection.Peer.Configuration.MaximumTransmissionUnit<smallestMtu)
            {
            smallestMtu=connection.Peer.Configuration.MaximumTransmissionUnit;
            }
         }
      this.WriteUpdates(smallestMtu, this.pendingUpdates, null);
      this.pendingUpdates.Clear();
      }

    /// <summary>Sends the state of all actors to a newly connected client.</summary>
    /// <param name="client">Client to receive the state.</param>
    internal void SendFullSync(NetConnection client)
      {
      List<ItemUpdateData> snapshots=new List<ItemUpdateData>();
      foreach (MonsterActor actor in this.Values)
         {
         snapshots.Add(actor.ToSnapshot());
         }
      this.WriteUpdates(client.Peer.Configuration.MaximumTransmissionUnit, snapshots, client);
      foreach (MonsterActor actor in this.Values)
         {
         if (actor.Seat!=byte.MaxValue)
            {
            actor.NotifySeatChange(actor.Seat, false, client);
            }
         foreach (byte seat in actor.WaitingSeats)
            {
            actor.NotifySeatChange(seat, true, client);
            }
         }
      }

    /// <summary>Remove an actor from the Dictionary.</summary>
    /// <param name="key">Id of item to remove.</param>
    internal bool Unregister(short key)
      {
      if (this.ContainsKey(key))
         {
         MonsterActor actor=base[key];
         actor.SendRemoval();
         this.Remove(key);
         return true;
         }
      return false;
      }

    /// <summary>Removes the jetpacks belonging to the given owner.</summary>
    /// <param name="owner">Owner whose jetpacks are removed.</param>
    internal void RemoveJetpacksOfOwner(byte owner)
      {
      List<short> keysToRemove=new List<short>();
      foreach (short key in this.Keys)
         {
         if (base[key].Zone!=owner)
            {
            continue;
            }
         if (base[key].Kind==CreatureKind.Jetpack)
            {
            keysToRemove.Add(key);
            }
         }
      foreach (short key in keysToRemove)
         {
         this.Unregister(key);
         }
      }

    /// <summary>Sends the given updates in as many messages as the size limit requires.</summary>
    /// <param name="maximumTransmissionUnit">Size limit used to split the messages.</param>
    /// <param name="values">Values to put together into the message.</param>
    /// <param name="recipient">Optional sole recipient of the message.</param>
    internal void WriteUpdates(int maximumTransmissionUnit, List<ItemUpdateData> values, NetConnection recipient)
      {
      if (values.Count>0)
         {
         NetOutgoingMessage message=null;
         foreach (ItemUpdateData value in values)
            {
            if (message==null)
               {
               message=this.host.Server.CreateMessage();
               message.Write((byte)MessageType.ItemUpdate);
               }
            message.Write(value.ItemId);
            message.Write(value.ItemKind);
            message.Write(value.ItemSlot);
            message.Write(value.ItemOwner);
            message.Write(value.PosX);
            message.Write(value.PosY);
            message.Write(value.PosZ);
            message.Write(value.Rotation);
            message.Write(value.Durability);
            message.Write(value.Ammo);
            message.Write(value.Charge);
            message.Write(value.Flags);
            message.Write(value.IsActive);
            if (message.LengthBits>maximumTransmissionUnit-24)
               {
               if (recipient==null)
                  {
                  this.host.Broadcast(MessageType.ItemUpdate, message, this.host.Server.Connections, NetDeliveryMethod.ReliableOrdered, 30);
                  }
               else
                  {
                  this.host.SendTo(MessageType.ItemUpdate, message, recipient, NetDeliveryMethod.ReliableOrdered, 30);
                  }
               message=null;
               }
            }
         if (message!=null)
            {
            if (recipient==null)
               {
               this.host.Broadcast(MessageType.ItemUpdate, message, this.host.Server.Connections, NetDeliveryMethod.ReliableOrdered, 30);
               }
            else
               {
               this.host.SendTo(MessageType.ItemUpdate, message, recipient, NetDeliveryMethod.ReliableOrdered, 30);
               }
            }
         }
      }

    /// <summary>Clear pending updates.</summary>
    internal void ClearPending()
      {
      this.pendingUpdates.Clear();
      }

    internal struct ItemUpdateData
      {
       internal short ItemId;

       internal byte ItemKind;

       internal byte ItemSlot;

       internal byte ItemOwner;

       internal ushort PosX;

       internal ushort PosY;

       internal ushort PosZ;

       internal byte Rotation;

       internal byte Durability;

       internal byte Ammo;

       internal byte Charge;

       internal byte Flags;

       internal bool IsActive;
       }
    }
