/*
 * Drives a jetpack unit tied to its owning player. On each spatial update, the local owner burns
 * fuel and sends a thrust message while the jetpack slot is active and the thrust binding is held;
 * otherwise fuel refills after a one-second pause. The unit removes itself when ownership changes
 * or, for remote owners, when the spawning player is eliminated or dead, and it follows the
 * owner's position and yaw. UpdateParticleDagMisuse and Draw pass a flag back and forth that
 * decides when the batcher's particle loads run.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.GunCraft.SkinnedAnimation;
using Lidgren.Network;

sealed class JetpackController2 : Unit
{
    private readonly RayProbe particles;
    /// <summary>
    /// Seconds left before fuel starts to refill; both thrusting and Use reset it to one second.
    /// </summary>
    private float dagTime;
    private float _dagValue;
    /// <summary>
    /// When true, the next Draw reloads the batcher's stream and particle and then clears the flag.
    /// </summary>
    private bool particleFillerDag = true;

    private double lastParticleTime = 2000;


    internal JetpackController2(Byte player, Int16 mutId, Boolean playEffect = false)
        : base(player, mutId, playEffect, CreatureKind.XYZ_Jetpack)
    {
        AddSlot("jetpackRun", Loop.No);
        SetBehaviour(new CooldownResetter(this));
        RemainingLife = InitialLife;

        particles = new RayProbe();
        particles.CreateDefaultDisplay();
        GameContext.Session.GetBootstrapper().GetForegroundSprites().Add(particles);

        // Fuel starts full at 100, the upper bound of every later clamp.
        _DagSet(100);
        dagTime = 1;
    }

    internal override void Use()
    {
        dagTime = 1;
    }

    internal float GetFuel()
    {
        return _dagValue;
    }
    private void _DagSet(float value)
    {
        _dagValue = value;
    }

    protected internal override void UpdateSpatialIndex(GameTime gameTime)
    {
        // A jetpack whose owner no longer matches the player it spawned for is removed at once.
        if (OwnerId != SpawnOwnerId)
        {
            RemainingLife = 0;
            Deactivate(gameTime);
            return;
        }
        else
        {
            if (OwnerId == GameContext.Session.GetLocalTeamId())
            {
                Boolean fireFlying = false;

                foreach (Occupant it in GameContext.Session.GetLocalPlayer().WeaponSlots)
                {
                    if (it.Item.ItemType == VehicleKind.XYZ_Jetpack)
                    {
                        if (it.IsActive)
                        {
                            fireFlying = true;
                            break;
                        }
                    }
                }
                if (fireFlying && InputBindings.IsBinding12Pressed() && !InputBindings.IsBinding14Pressed() && GetFuel() > 0 && GameContext.Session.GetLocalPlayer().Vehicle == null)
                {
                    // Message 42 carries the local team id and this object's id, sent
                    // unreliable-sequenced on channel 30 so stale thrust packets are dropped.
                    NetOutgoingMessage om = GameContext.Session.CreateOutgoingMessage();
                    om.Write((byte)42);
                    om.Write(GameContext.Session.GetLocalTeamId());
                    om.Write(ObjectId);

                    GameContext.Session.SendMessage(om, NetDeliveryMethod.UnreliableSequenced, 30);

                    // Burns 10 fuel per second, so a full tank gives 10 seconds of thrust; a 16 ms
                    // frame costs 0.16.
                    _DagSet(MathHelper.Clamp(GetFuel() - (float)gameTime.ElapsedGameTime.TotalSeconds * 10, 0, 100));
                    dagTime = 1;
                }
                else
                {
                    // One second after thrust stops, fuel refills at 5 per second, so an empty
                    // tank is full again after about 21 seconds.
                    if (dagTime > 0)
                    {
                        dagTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    else if (GetFuel() < 100)
                    {
                        _DagSet(MathHelper.Clamp(GetFuel() + 5 * (float)gameTime.ElapsedGameTime.TotalSeconds, 0, 100));
                    }
                }

                BouncePad pad = GameContext.Session.GetLocalPlayer().GetBehaviour() as BouncePad;
                if (pad != null)
                {
                    // Shows the current fuel as the jump charge when the local player's behaviour
                    // is a BouncePad.
                    pad.SetJumpCharge(GetFuel());
                }
            }
            else if (GameContext.Session.Players.ContainsKey(OwnerId))
            {
                // At this point OwnerId equals SpawnOwnerId, so the ContainsKey check above covers
                // this lookup.
                if (GameContext.Session.Players[SpawnOwnerId].IsEliminated || GameContext.Session.Players[SpawnOwnerId].IsDeadState)
                {
                    if (GameState.CurrentStage == GameContext.Session.GetLocalTeamId())
                    {
                        RemainingLife = 0;
                        Deactivate(gameTime);
                        return;
                    }
                }
            }


            UpdateParticleDagMisuse(gameTime);
            base.UpdateSpatialIndex(gameTime);

            if (GameContext.Session.Players.ContainsKey(OwnerId))
            {
                // Adds a fixed offset to the owner's yaw, then places the jetpack 0.24 units along
                // that rotated forward axis and 0.66 below the owner.
                Yaw = GameContext.Session.Players[OwnerId].Yaw + 2.7488937f;
                Vector3 Direction = Vector3.Transform(Vector3.Forward * 0.24f, Matrix.CreateRotationY(Yaw));
                Position = GameContext.Session.Players[OwnerId].Position + Direction - new Vector3(0, 0.66f, 0);
            }
        }
    }

    private void UpdateParticleDagMisuse(GameTime gameTime)
    {
        if (!particleFillerDag)
        {
            Boolean partDag = false;
            foreach (Occupant it in GameContext.Session.GetLocalPlayer().WeaponSlots)
            {
                if (it != null)
                {
                    if (it.Item.ItemType == VehicleKind.XYZ_Jetpack)
                    {
                        if (it.IsActive)
                        {
                            partDag = true;
                            break;
                        }
                    }
                }
            }

            if (partDag)
            {
                // Counts milliseconds while the jetpack is active. At 750 it loads the teleport
                // particle and sets the flag, so the next Draw reloads the stream.
                lastParticleTime += gameTime.ElapsedGameTime.TotalMilliseconds;
                if (lastParticleTime >= 750)
                {
                    GameContext.Session.GetLocalPlayer().Batcher.LoadTeleportParticle();
                    particleFillerDag = true;
                }
            }
        }
    }

    internal override void OnUpdate(GameTime gameTime)
    {
        // Skips the base update for the local owner and for owners in a vehicle; the remote case
        // looks up Players[OwnerId] directly.
        if (OwnerId == GameContext.Session.GetLocalTeamId() || GameContext.Session.Players[OwnerId].Vehicle != null)
        {
            return;
        }
        base.OnUpdate(gameTime);
    }

    protected internal override List<Vector3> GetPositions()
    {
        // Returns null instead of a list of positions.
        return null;
    }

    internal void Draw()
    {
        if (particleFillerDag)
        {
            GameContext.Session.GetLocalPlayer().Batcher.LoadDagStream();
            GameContext.Session.GetLocalPlayer().Batcher.LoadDagParticle();
            particleFillerDag = false;
        }

        // Zeroes the millisecond counter that UpdateParticleDagMisuse compares with 750.
        lastParticleTime -= lastParticleTime;

        // Emits three particles per call.
        for (int i = 0; i < 3; i++)
        {
            ComputeParticleEmmision();
        }
    }
    private void ComputeParticleEmmision()
    {
        if (GameContext.Session.Players.ContainsKey(SpawnOwnerId))
        {
            Vector3 Direction = Vector3.Transform(Vector3.Forward, Matrix.CreateRotationY(GameContext.Session.Players[SpawnOwnerId].Yaw));

            // Each particle starts 0.25 units behind the spawning player's facing and 0.5 below
            // it, with a downward velocity.
            particles.AddParticle(GameContext.Session.Players[SpawnOwnerId].Position - (Direction * 0.25f) - new Vector3(0, 0.5f, 0), Vector3.Down);
        }
    }
    internal override void OnAnimate(float amount)
    {
        GameContext.Session.Players[SpawnOwnerId].OnAnimate(amount);
    }
    internal override void ApplyNetworkUpdate(NetIncomingMessage inc, Boolean correction, byte replayNumber)
    {
        base.ApplyNetworkUpdate(inc, correction, replayNumber);
        // On a correction for the local owner, snaps to the local player and links this effect to
        // the first owned jetpack slot, or to any jetpack slot when GameSession.IsPrerelease is
        // set.
        if (correction && OwnerId == GameContext.Session.GetLocalTeamId())
        {
            Position = GameContext.Session.GetLocalPlayer().Position;
            foreach (Occupant it in GameContext.Session.GetLocalPlayer().WeaponSlots)
            {
                if (it.Item is JetpackItem)
                {
                    if (it.IsOwned || GameSession.IsPrerelease)
                    {
                        JetpackItem jetpack = it.Item as JetpackItem;
                        jetpack.SetLinkedEffect(this);
                        break;
                    }
                }
            }
        }
    }
}
