/*
 * Models a unit that players ride, with one driver in a private field and any number of passengers
 * in a list. Board and Dismount set and clear each player's Vehicle link, and for the local player
 * they also switch camera and controls. A boost value doubles as a countdown that
 * UpdateSpatialIndex drains in unloaded areas and that Board refills. A wreck becomes the local
 * rider's death, and GetTint colors the vehicle by its driver.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Lidgren.Network;
using WeldaVo.Guncraft.model;

/// <summary>
/// Base class for units that carry a driver and passengers.
/// </summary>
internal abstract class Vehicle : Unit
{
   private PlayerCharacter _driver;
   private int _seatIndex;
   private AimControllerBase _controller;
   private List<WeaponInstance> _attachments;
   private bool _isActive;
   /// <summary>
   /// Seconds left before the vehicle is destroyed while outside loaded terrain; set to 10 at
   /// construction, on boarding and whenever the countdown is not draining.
   /// </summary>
   private float _boost;
   private bool _timerRunning;
   private bool _locked;

   protected internal abstract Vector3 GetSeatOffset();
   protected internal abstract WeaponInstance GetSeat();

   protected internal List<PlayerCharacter> passengers = new List<PlayerCharacter>();
   /// <summary>
   /// Reused by every GetPositions call, so a list returned earlier is cleared and refilled by the
   /// next call.
   /// </summary>
   private readonly List<Vector3> _positions = new List<Vector3>(3);

   internal Vehicle(byte id, short health, bool isRemote, CreatureKind kind) : base(id, health, isRemote, kind)
   {
      SetAttachments(new List<WeaponInstance>());
      SetIsActive(true);
      SetTimerRunning(true);
      SetBoost(10f);
      SetLocked(false);
   }

   protected internal PlayerCharacter GetDriver()
   {
      return _driver;
   }

   protected void SetDriver(PlayerCharacter value)
   {
      _driver = value;
   }

   protected internal int GetSeatIndex()
   {
      return _seatIndex;
   }

   protected void SetSeatIndex(int value)
   {
      _seatIndex = value;
   }

   protected internal AimControllerBase GetController()
   {
      return _controller;
   }

   protected void SetController(AimControllerBase value)
   {
      _controller = value;
   }

   protected internal List<WeaponInstance> GetAttachments()
   {
      return _attachments;
   }

   protected void SetAttachments(List<WeaponInstance> value)
   {
      _attachments = value;
   }

   protected internal bool GetIsActive()
   {
      return _isActive;
   }

   protected void SetIsActive(bool value)
   {
      _isActive = value;
   }

   internal float GetBoost()
   {
      return _boost;
   }

   private void SetBoost(float value)
   {
      _boost = value;
   }

   internal bool IsTimerRunning()
   {
      return _timerRunning;
   }

   internal void SetTimerRunning(bool value)
   {
      _timerRunning = value;
   }

   internal bool IsLocked()
   {
      return _locked;
   }

   internal void SetLocked(bool value)
   {
      _locked = value;
   }

   internal virtual void Board(PlayerCharacter player, bool asPassenger)
   {
      if (player == null)
         GameState2.Log.Error(ResourceStrings.ResolveString(474069027));
      else if (player.Batcher == null)
         GameState2.Log.Error(ResourceStrings.ResolveString(474069973));
      player.Batcher.StopAllSounds();
      ((PlayerController)(object)player.GetBehaviour()).moveVelocity = Vector3.Zero;
      player.Vehicle = this;
      // Only the driver takes ownership through OwnerId; passengers are just appended, with no
      // check for an existing entry.
      if (!asPassenger)
      {
         SetDriver(player);
         OwnerId = player.PlayerId;
      }
      else
         passengers.Add(player);
      if (player == GameContext.Session.GetLocalPlayer())
      {
         // For the local player, the camera detaches and the aim controller takes its rotation
         // from the session camera; only a driver also becomes owner of the vehicle's behaviour.
         player.SetCameraAttached(false);
         if (GetController() == null)
            GameState2.Log.Error(ResourceStrings.ResolveString(474070011));
         GetController().SetRotation(GameContext.Session.Camera);
         if (!asPassenger)
         {
            if (GetBehaviour() == null)
               GameState2.Log.Error(ResourceStrings.ResolveString(474069943));
            GetBehaviour().Owner = player;
         }
      }
      SetBoost(10f);
      player.IsSprinting = false;
   }

   internal virtual void Dismount(PlayerCharacter player)
   {
      if (GetDriver() == player)
      {
         GetDriver().Velocity = Vector3.Zero;
         GetDriver().Vehicle = null;
         SetDriver(null);
      }
      else
      {
         // A player who is neither driver nor passenger changes nothing here, yet the local
         // player's view is still reset below.
         int index = passengers.IndexOf(player);
         if (index != -1)
         {
            passengers.RemoveAt(index);
            player.Vehicle = null;
         }
      }
      if (player == GameContext.Session.GetLocalPlayer())
         player.ResetView();
   }

   protected internal override List<Vector3> GetPositions()
   {
      _positions.Clear();
      foreach (string boneName in GetBoneNames())
      {
         // Bones missing from SkinData are logged with kind, state and known bone names and then
         // skipped, so the result can hold fewer points than GetBoneNames returns.
         if (!SkinData.BoneIndices.ContainsKey(boneName))
         {
            GameState2.Log.Error(ResourceStrings.ResolveString(474069850));
            GameState2.Log.Error(ResourceStrings.ResolveString(474069874) + Kind);
            GameState2.Log.Error(ResourceStrings.ResolveString(474069788) + GetState());
            GameState2.Log.Error(ResourceStrings.ResolveString(474069808) + boneName);
            GameState2.Log.Error(ResourceStrings.ResolveString(474069705) + string.Join(ResourceStrings.ResolveString(474069729), (IEnumerable<string>)SkinData.BoneIndices.Keys));
         }
         else
         {
            int boneIndex = SkinData.BoneIndices[boneName];
            Matrix[] transforms = Animator.GetWorldTransforms();
            Matrix transform = transforms[boneIndex];
            _positions.Add(Vector3.Transform(new Vector3(transform.Translation.X, transform.Translation.Y, transform.Translation.Z), GetWorldMatrix()));
         }
      }
      return _positions;
   }

   protected virtual string[] GetBoneNames()
   {
      return new string[] { ResourceStrings.ResolveString(474069241) };
   }

   protected internal override void SpawnDamageEffects(GameTime gameTime)
   {
      base.SpawnDamageEffects(gameTime);
      PlayerCharacter localPlayer = GameContext.Session.GetLocalPlayer();
      // Only the local driver or passenger is affected, and only once IsWrecked reports true,
      // which this base class never does.
      if (GetDriver() != localPlayer && !IsPassenger(localPlayer))
         return;
      if (!IsWrecked())
         return;
      if (Particles.Count > 0)
         localPlayer.Particles.Add(Particles[Particles.Count - 1]);
      // In the two survival modes, the rider becomes a spectator and the death is announced to the
      // session; in any other mode, RemainingLife is set to 0 instead.
      if (GameState.Session.Mode == GameMode.LavaSurvival || GameState.Session.Mode == GameMode.MeteorSurvival)
      {
         if (!localPlayer.IsSpectating())
         {
            localPlayer.ResetParticles();
            localPlayer.SetSpectating(true);
            localPlayer.Deaths++;
            // The last particle's Source counts as the killer; with no particles or no source, 255
            // is sent in its place.
            PlayerCharacter killer = Particles.Count > 0 ? Particles[Particles.Count - 1].Source : null;
            NetOutgoingMessage message = GameContext.Session.CreateOutgoingMessage();
            message.Write((byte)46);
            message.Write(localPlayer.PlayerId);
            message.Write(killer != null ? killer.PlayerId : (byte)255);
            GameContext.Session.SendMessage(message, NetDeliveryMethod.ReliableOrdered, 2);
            localPlayer.Die();
         }
      }
      else
         localPlayer.RemainingLife = 0;
   }

   protected internal override void UpdateSpatialIndex(GameTime gameTime)
   {
      // The countdown only runs where OwnerId equals the local team id.
      if (OwnerId == GameContext.Session.GetLocalTeamId())
      {
         // The boost drains when the timer runs and the truncated position is unloaded, except in
         // Race with a driver aboard. At 60 frames per second, a full boost of 10 lasts about 600
         // frames.
         if ((GameState.Session.Mode != GameMode.Race || GetDriver() == null) && IsTimerRunning() && !WorldManager.IsPositionLoaded((uint)Position.X, (uint)Position.Y, (uint)Position.Z))
         {
            SetBoost(GetBoost() - (float)gameTime.ElapsedGameTime.TotalSeconds);
            if (GetBoost() < 0f)
               RemainingLife = 0;
         }
         else if (IsTimerRunning() && GetBoost() < 10f)
            SetBoost(10f);
      }
      base.UpdateSpatialIndex(gameTime);
   }

   internal override Texture2D GetTextureOverride()
   {
      // A per-kind texture keyed by the kind's byte value overrides the base texture when one is
      // registered.
      if (Unit.Textures.ContainsKey((byte)Kind))
         return Unit.Textures[(byte)Kind];
      return base.GetTextureOverride();
   }

   internal virtual bool IsWrecked()
   {
      return false;
   }

   internal bool IsPassenger(PlayerCharacter player)
   {
      return passengers.IndexOf(player) != -1;
   }

   internal virtual bool AllowsSwitching()
   {
      return false;
   }

   internal virtual bool CanEject()
   {
      return false;
   }

   internal virtual bool CanBoost()
   {
      return false;
   }

   internal virtual Vector3 GetUpVector()
   {
      return Vector3.Up;
   }

   internal override Vector4 GetTint()
   {
      // A driver on any team but XYZ_Solo tints the vehicle with their name color, and a XYZ_Solo
      // driver in Race uses their race color; otherwise the base tint applies.
      if (GetDriver() != null && GetDriver().Team != Team.XYZ_Solo)
         return GetDriver().GetNameColor().ToVector4();
      if (GetDriver() != null && GameState.Session.Mode == GameMode.Race)
         return GetDriver().GetRaceColor().ToVector4();
      return base.GetTint();
   }
}
