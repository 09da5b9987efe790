/*
 * Models a team's flag as a unit that rests at its home block, rides along with a player who picks
 * it up, and is thrown, returned or captured. PickUpFlag attaches a carrier, DropFlag and
 * ReturnFlag detach it, and CaptureFlag reports a capture then returns the flag silently.
 * UpdateSpatialIndex runs the timers, auto-return and capture checks on the side whose OwnerId
 * equals the local team id and, while carried, copies the position and tilt of a bone on the
 * carrier. Pick-up, capture and return go to the session as message type 40 with sub-codes 0, 1
 * and 2.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WeldaVo.Guncraft.model;
using WeldaVo.GunCraft.SkinnedAnimation;
using Lidgren.Network;

sealed class FlagCarrier : Unit
{
    internal PlayerCharacter carrier;
    internal float moveSpeed;
    internal WeaponInstance renderer;

    /// <summary>
    /// Seconds until a dropped flag returns home by itself; DropFlag sets 30 and UpdateSpatialIndex
    /// counts it down.
    /// </summary>
    private float FlagDropTime;
    /// <summary>
    /// Short post-drop delay of 0.5 seconds, read through GetPickupCooldown and counted down on
    /// every update regardless of owner.
    /// </summary>
    private float LongFlagDropTime;
    /// <summary>
    /// True at home and before the first pick-up; a paused flag neither follows a carrier nor can
    /// be captured, and returning it sends no message.
    /// </summary>
    private bool _Paused;

    internal FlagCarrier( byte Team, short AvatarID, bool Proxy = false )
        : base( Team, AvatarID, Proxy, CreatureKind.Flag )
    {
        AddSlot( ResourceStrings.ResolveString( 474070021 ), Loop.Once );
        AddSlot( ResourceStrings.ResolveString( 474070052 ), Loop.Once );
        AddSlot( ResourceStrings.ResolveString( 474070075 ), Loop.Always );
        AddSlot( ResourceStrings.ResolveString( 474071013 ), Loop.Always );

        // Flag hitbox: a sphere of radius 1 centred one unit above the origin.
        OverlayPrimitives.Add(new Hitbox(HitboxKind.Flag, new BoundingSphere(new Vector3(0, 1, 0), 1.0f), 1f));
        SetBehaviour(new PlayerPhysics2(this, null));

        RemainingLife = 100;

        moveSpeed = 3f;

        SetFlagDropTime( 0f );
        SetLongFlagDropTime( 0f );

        SetPaused( true );
    }

    private float GetFlagDropTime()
    {
        return FlagDropTime;
    }

    private void SetFlagDropTime( float Value )
    {
        FlagDropTime = Value;
    }

    internal float GetPickupCooldown()
    {
        return LongFlagDropTime;
    }

    private void SetLongFlagDropTime( float Value )
    {
        LongFlagDropTime = Value;
    }

    internal bool IsPaused()
    {
        return _Paused;
    }

    internal void SetPaused( bool Value )
    {
        _Paused = Value;
    }

    internal override void TransferParticle(SceneObject Source, int PartIndex, Hitbox Hitbox, bool IsMe, ItemDefinition Item)
    {
    }

    protected internal override void UpdateSpatialIndex(GameTime Time)
    {
        if (GetPickupCooldown() > 0f)
            SetLongFlagDropTime(GetPickupCooldown() - (float)Time.ElapsedGameTime.TotalSeconds);

        // Timers, abandonment and capture are decided only on the owning side, and only for a
        // non-proxy copy.
        if (OwnerId == GameContext.Session.GetLocalTeamId() && !IsProxy)
        {
            if (GetFlagDropTime() > 0f)
            {
                SetFlagDropTime(GetFlagDropTime() - (float)Time.ElapsedGameTime.TotalSeconds);
                // Only a timer counting down from a positive value triggers the return, so a flag
                // at home with the timer at zero is left alone.
                if (GetFlagDropTime() <= 0f)
                    ReturnFlag(false);
            }

            // An uncarried flag lying in an unloaded area more than 30 units outside the world
            // bounds is sent home.
            if (carrier == null && !WorldManager.IsPositionLoaded((uint)Position.X, (uint)Position.Y, (uint)Position.Z) && WorldManager.DistanceOutsideBounds(Position) > 30f)
                ReturnFlag(false);

            // The capture is counted on the carrier first, because CaptureFlag clears carrier
            // through ReturnFlag.
            if (carrier != null && !IsPaused() && IsAtCapturePoint())
            {
                PlayerCharacter Player = carrier;
                Player.SetFlagCaptures(Player.GetFlagCaptures() + 1);
                CaptureFlag();
            }
        }

        base.UpdateSpatialIndex(Time);

        if (carrier != null && !IsPaused())
        {
            renderer.Update(Time);

            Matrix[] Transforms = carrier.Animator.ThirdPersonPlayer.GetWorldTransforms();
            int BoneIndex;
            if (carrier.Animator.ThirdPersonSkinning.BoneIndices.TryGetValue(ResourceStrings.ResolveString(474070919), out BoneIndex))
            {
                Matrix Bone = Transforms[BoneIndex];
                // The bone origin, moved into world space by the carrier's world matrix, becomes
                // the flag position.
                Position = Vector3.Transform(Vector3.Zero, Bone * carrier.GetWorldMatrix());
                // Clearing the translation leaves pure rotation, so Right is a direction; Alpha is
                // its elevation angle, 0 for (1, 0, 0) and π/2 for (0, 1, 0).
                Bone.Translation = Vector3.Zero;
                Vector3 Right = Vector3.Transform(Vector3.Right, Bone);
                Alpha = (float)Math.Atan2(Right.Y, new Vector2(Right.X, Right.Z).Length());
            }
            else
            {
                Position = carrier.Position;
                Alpha = 0f;
            }

            Yaw = carrier.Yaw;
        }
    }

    protected internal override void SpawnDamageEffects(GameTime Time)
    {
    }

    internal override void Deactivate(GameTime Time)
    {
    }

    internal void DrawLabel(SpriteBatch Batch)
    {
        string Label = null;

        // The flag's own team sees a defend or recover prompt and other players see escort or
        // take; the local carrier gets no marker text but a capture label six units above the
        // other team's flag block.
        if (GameContext.Session.GetLocalPlayer().Team == GetMode())
        {
            if (carrier != null)
                Label = ResourceStrings2.RecoverFlagLabel();
            else
                Label = ResourceStrings2.DefendFlagLabel();
        }
        else if (carrier == GameContext.Session.GetLocalPlayer())
        {
            if (WorldManager.FlagPositions.ContainsKey(GetMode() == Team.XYZ_Red ? BlockType.XYZ_BlueFlag : BlockType.XYZ_RedFlag))
            {
                GameSession.DrawLabel(WorldManager.FlagPositions[GetMode() == Team.XYZ_Red ? BlockType.XYZ_BlueFlag : BlockType.XYZ_RedFlag].ToVector3() + Vector3.Up * 6f,
                    SceneObject.Font, ResourceStrings2.CaptureHereLabel(), GetMode() == Team.XYZ_Red ? Color.Blue : Color.Red,
                    SceneObject.TextureEffect, SceneObject.SpriteBatch, true);
            }
        }
        else if (carrier != null)
            Label = ResourceStrings2.EscortFlagLabel();
        else
            Label = ResourceStrings2.TakeFlagLabel();

        GameSession.DrawPlayerMarker(Batch, Position, SpriteHelper.secondaryTexture, SpriteAtlas.FlagMarker,
            GetMode() == Team.XYZ_Red ? Color.Red : Color.Blue, Label, SceneObject.Font);
    }

    private bool IsAtCapturePoint()
    {
        if (carrier == null)
            return false;

        // Capture points are keyed by the opposing team's flag block type, so a red flag is
        // captured at blue points.
        List<GridPoint> Points = WorldManager.FlagCapturePoints[GetMode() == Team.XYZ_Red ? BlockType.XYZ_BlueFlag : BlockType.XYZ_RedFlag];

        GridPoint Feet = new GridPoint((uint)carrier.GetPosition().X, (uint)carrier.GetPosition().Y, (uint)carrier.GetPosition().Z);
        // Feet are truncated and head height rounded up, so the checked column runs from
        // floor(feet) up to but not including ceil(head).
        GridPoint Head = new GridPoint((uint)carrier.GetHeadPosition().X, (uint)Math.Ceiling(carrier.GetHeadPosition().Y), (uint)carrier.GetHeadPosition().Z);

        foreach (GridPoint Point in Points)
        {
            if (Feet.X != Point.X || Feet.Z != Point.Z)
                continue;

            // With feet at Y 10.3 and head at 11.7 the column covers 10 and 11, so a point at Y 10
            // or 11 in the same X and Z cell matches.
            for (uint Y = Feet.Y; Y < Head.Y; Y++)
                if (Y == Point.Y)
                    return true;
        }

        return false;
    }

    protected internal override List<Vector3> GetPositions()
    {
        return null;
    }

    internal void PickUpFlag( PlayerCharacter Player )
    {
        SetFlagDropTime(0f);
        SetPaused(false);
        OwnerId = Player.PlayerId;
        renderer = new WeaponInstance(WeaponKind.Flag, Player);

        // An opposing player taking the flag switches animation state outside replays, 3 for red
        // and 2 for blue. Otherwise a local player leaves the vehicle, refreshes loadout and
        // returns without the flag being attached.
        if (Player.Team != GetMode() && !GameContext.Session.IsReplay)
        {
            switch (GetMode())
            {
                case Team.XYZ_Red:
                    ApplyAnimationState(3);
                    break;

                case Team.XYZ_Blue:
                    ApplyAnimationState(2);
                    break;
            }
        }
        else if (GameContext.Session.GetLocalPlayer() == Player)
        {
            PlayerCharacter.NotifyVehicleExit(ObjectId, Player.PlayerId);
            Player.RefreshLoadout();
            return;
        }

        // The local carrier is set to base speed 6, announces the pick-up with sub-code 0, and
        // loses sprinting.
        if (GameContext.Session.GetLocalPlayer() == Player)
        {
            ((PlayerController)Player.GetBehaviour()).SetBaseSpeed(6f);

            NetOutgoingMessage Msg = GameContext.Session.CreateOutgoingMessage();
            Msg.Write((byte)40);
            Msg.Write(OwnerId);
            Msg.Write((byte)0);
            Msg.Write(ObjectId);
            GameContext.Session.SendMessage(Msg, NetDeliveryMethod.ReliableOrdered, 12);

            Player.SetAllowSprint(false);
        }

        // Carrier and flag reference each other through carrier and Objective; DropFlag and
        // ReturnFlag clear both.
        carrier = Player;
        carrier.Objective = this;
        OwnerId = Player.PlayerId;

        if (Player == GameContext.Session.GetLocalPlayer())
            GetBehaviour().Owner = Player;

        Player.IsSprinting = false;
        Player.GetWeapons().HolsterAll();
    }

    internal override void ApplyNetworkUpdate(NetIncomingMessage Message, bool Flags, byte PacketMode)
    {
        base.ApplyNetworkUpdate(Message, Flags, PacketMode);

        // When Flags is set the flag takes its at-home animation state, 1 for red and 0 for blue,
        // as ReturnFlag does.
        if (Flags)
        {
            switch( GetMode() )
            {
                case Team.XYZ_Red:
                    ApplyAnimationState( 1 );
                    break;

                case Team.XYZ_Blue:
                    ApplyAnimationState( 0 );
                    break;
            }
        }
    }

    /// <summary>
    /// Requires a current carrier, which is dereferenced at the end whatever the owner.
    /// </summary>
    internal void DropFlag()
    {
        if (OwnerId == GameContext.Session.GetLocalTeamId())
        {
            PlayerCharacter.NotifyVehicleExit(ObjectId, carrier.PlayerId);

            if (!IsPaused())
            {
                // The flag is thrown at speed 15 in a random direction with the vertical part
                // forced upward, and goes home after 30 seconds unless taken again.
                Velocity = RandomExtensions.NextDirection(SceneObject.RandomSource) * 15f;
                Velocity.Y = Math.Abs(Velocity.Y);
                SetFlagDropTime(30f);

                if (OwnerId == GameContext.Session.GetLocalTeamId())
                    SetLongFlagDropTime(0.5f);
            }

            if (carrier != null)
                carrier.RefreshLoadout();
        }

        switch (GetMode())
        {
            case Team.XYZ_Blue:
                ApplyAnimationState(0);
                break;

            case Team.XYZ_Red:
                ApplyAnimationState(1);
                break;
        }

        carrier.Objective = null;
        carrier = null;
        GetBehaviour().Owner = null;
        Alpha = 0f;
    }

    /// <summary>
    /// The paused check for the message precedes SetPaused(true), so returning an already paused
    /// flag sends nothing; Silent suppresses it for captures.
    /// </summary>
    internal void ReturnFlag( bool Silent )
    {
        SetLongFlagDropTime(0f);

        switch (GetMode())
        {
            case Team.XYZ_Red:
                // Without a known home block the flag keeps its position but is still stopped,
                // detached and paused.
                if (WorldManager.FlagPositions.ContainsKey(BlockType.XYZ_RedFlag))
                {
                    GridPoint Point = WorldManager.FlagPositions[BlockType.XYZ_RedFlag];
                    Vector3 Home = new Vector3(Point.X, Point.Y, Point.Z);
                    Position = Home;
                    StartPosition = Home;
                    EndPosition = Home;
                    ApplyAnimationState(1);
                }
                break;

            case Team.XYZ_Blue:
                if (WorldManager.FlagPositions.ContainsKey(BlockType.XYZ_BlueFlag))
                {
                    GridPoint Point = WorldManager.FlagPositions[BlockType.XYZ_BlueFlag];
                    Vector3 Home = new Vector3(Point.X, Point.Y, Point.Z);
                    Position = Home;
                    StartPosition = Home;
                    EndPosition = Home;
                    ApplyAnimationState(0);
                }
                break;
        }

        Velocity = Vector3.Zero;

        if (carrier != null)
        {
            PlayerCharacter.NotifyVehicleExit(ObjectId, carrier.PlayerId);
            carrier.RefreshLoadout();
            carrier.Objective = null;
            carrier = null;
            GetBehaviour().Owner = null;
        }

        if (!Silent && !IsPaused())
        {
            NetOutgoingMessage Msg = GameContext.Session.CreateOutgoingMessage();
            Msg.Write((byte)40);
            Msg.Write(OwnerId);
            Msg.Write((byte)2);
            Msg.Write(ObjectId);
            GameContext.Session.SendMessage(Msg, NetDeliveryMethod.ReliableOrdered, 12);
        }

        SetPaused(true);
    }

    /// <summary>
    /// Sends message 38 and sub-code 1 while carrier is still set, then returns silently so no
    /// sub-code 2 follows.
    /// </summary>
    private void CaptureFlag()
    {
        NetOutgoingMessage Msg = GameContext.Session.CreateOutgoingMessage();
        Msg.Write((byte)38);
        Msg.Write(carrier.PlayerId);
        GameContext.Session.SendMessage(Msg, NetDeliveryMethod.ReliableOrdered, 12);

        Msg = GameContext.Session.CreateOutgoingMessage();
        Msg.Write((byte)40);
        Msg.Write(carrier.PlayerId);
        Msg.Write((byte)1);
        Msg.Write(ObjectId);
        GameContext.Session.SendMessage(Msg, NetDeliveryMethod.ReliableOrdered, 12);

        ReturnFlag(true);
    }

    /// <summary>
    /// Returns null when the id is unknown, belongs to something other than a flag, or the event is
    /// not Taken, Returned or Dropped.
    /// </summary>
    internal static HudRenderer.HudPanel? GetStatusMessage( FlagEvent Event, short ID )
    {
        if (GameContext.Session.Camera2.ContainsKey(ID))
        {
            FlagCarrier Flag = GameContext.Session.Camera2[ID] as FlagCarrier;
            if (Flag == null)
                return null;

            HudRenderer.HudPanel Panel = new HudRenderer.HudPanel();
            Panel.Team = Flag.GetMode();

            switch (Event)
            {
                case FlagEvent.Taken:
                    Panel.Text = string.Format(ResourceStrings2.FlagTakenFormat(), CategoryLabels.TeamNames[(byte)Flag.GetMode()]);
                    return Panel;

                case FlagEvent.Returned:
                    Panel.Text = string.Format(ResourceStrings2.FlagReturnedFormat(), CategoryLabels.TeamNames[(byte)Flag.GetMode()]);
                    return Panel;

                case FlagEvent.Dropped:
                    Panel.Text = string.Format(ResourceStrings2.FlagDroppedFormat(), CategoryLabels.TeamNames[(byte)Flag.GetMode()]);
                    return Panel;
            }
        }

        return null;
    }

    protected internal override Matrix GetWorldMatrix()
    {
        if (carrier != null)
            return Matrix.CreateTranslation(0f, -0.5f, 0f) * Matrix.CreateRotationZ(Alpha) * base.GetWorldMatrix();

        return base.GetWorldMatrix();
    }
}
