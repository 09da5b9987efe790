/*
 * Holds the game's units keyed by short id and drives their per-frame updates. It also batches the
 * position and state changes of network objects into outgoing messages. During a frame, callers
 * Queue objects that changed. SendQueuedChanges then packs them into as few messages as the MTU
 * allows and empties the queue, while ClearQueue drops pending entries without sending them.
 * UpdateAndReportActive also advances the onslaught wave timer when few counted units remain.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Lidgren.Network;



internal sealed class EntityMap:  Dictionary<short, Unit>
{
    private readonly List<NetworkState> actorsWithChanges = new List<NetworkState>();

    #region Internal
    /// <summary>
    /// Starts with room for 100 entries before the dictionary has to grow.
    /// </summary>
    internal EntityMap()
        : base(100)
    {
    }
    internal void UpdateEntities(GameTime theTime)
    {
        foreach (Unit actor in Values)
        {
            actor.OnUpdate(theTime);
        }
    }

    internal bool UpdateAndReportActive(GameTime theTime)
    {
        Unit actor;

        int numberOfRealPlayers = 0;

        foreach (Unit tmpActor in Values)
        {
            actor = tmpActor;

            // Only PathWalker and BossEnemy units count toward the total that drives both the wave
            // timer and the return value.
            if (actor is PathWalker || actor is BossEnemy)
            {
                numberOfRealPlayers++;
            }

            actor.UpdateSpatialIndex(theTime);
        }

        // With four or fewer counted units in an onslaught session, the wave timer adds the
        // elapsed seconds. Once it reaches 90, the wave is marked active. The timer is not reset
        // here.
        if (numberOfRealPlayers <= 4 && GameState.Session.Mode == GameMode.Onslaught && GameContext.Session.Onslaught != null)
        {
            GameContext.Session.Onslaught.WaveTimer += (float)theTime.ElapsedGameTime.TotalSeconds;

            if (GameContext.Session.Onslaught.WaveTimer >= 90f)
            {
                GameContext.Session.Onslaught.IsWaveActive = true;
            }
        }

        // True when at least one counted unit exists, including after the onslaught branch ran.
        return numberOfRealPlayers > 0;

    }

    internal void Queue(NetworkState tmpActor)
    {
        actorsWithChanges.Add(tmpActor);
    }
    internal void ClearQueue()
    {
        actorsWithChanges.Clear();
    }

    internal void SendQueuedChanges()
    {
        NetworkState actor;
        if(actorsWithChanges.Count > 0)
        {
            NetOutgoingMessage outgoingMessage = null;

            foreach(NetworkState tmpActors in actorsWithChanges)
            {
                actor = tmpActors;

                // Each new message starts with type byte 28 and the local team id, followed by one
                // fixed-layout record per object.
                if (outgoingMessage == null)
                {
                    outgoingMessage = GameContext.Session.CreateOutgoingMessage();

                    outgoingMessage.Write((byte)28);
                    outgoingMessage.Write(GameContext.Session.GetLocalTeamId());
                }

                outgoingMessage.Write(actor.ObjectId);
                outgoingMessage.Write(actor.PackedX);
                outgoingMessage.Write(actor.PackedY);
                outgoingMessage.Write(actor.PackedZ);
                outgoingMessage.Write(actor.AngleX);
                outgoingMessage.Write(actor.AngleY);
                outgoingMessage.Write(actor.AngleZ);
                outgoingMessage.Write(actor.State);
                outgoingMessage.Write(actor.WeaponType);

                // Once the message passes the MTU minus 16, it is sent reliably and in order on
                // channel 30. The next record then starts a fresh message with its own header.
                if (outgoingMessage.LengthBits > GameContext.Session.Connection.Peer.Configuration.MaximumTransmissionUnit - 16)
                {
                    GameContext.Session.SendMessage(outgoingMessage, NetDeliveryMethod.ReliableOrdered, 30);
                    
                    outgoingMessage = null;
                }
            }

            // Sends the last message, which is only partly full.
            if (outgoingMessage != null)
            {
                GameContext.Session.SendMessage(outgoingMessage, NetDeliveryMethod.ReliableOrdered, 30);
            }

            actorsWithChanges.Clear();
        }
    }
    #endregion
}
