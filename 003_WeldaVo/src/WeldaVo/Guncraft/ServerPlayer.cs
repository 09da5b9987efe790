/*
 * Holds the server's state for one connected player and turns changes to it into Lidgren messages.
 * Setting AnimationId replaces the inherited WeaponHitZones list with the matching row of a static
 * table of head, body and leg spheres, so the zones follow the current pose. Movement, animation
 * and weapon changes are marked by dirty flags that AddCurrentStateToMessage reads into a message
 * the caller builds. Flags, perks, skin, stats and respawn each go out as their own packet through
 * Send or the server's SendMessage. Reset clears per-match counters, and Respawn applies a pending
 * team choice, picks a spawn point and starts an invincibility window timed from the clock value
 * the caller passes in.
 */
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.model.Items;
using WeldaVo.Guncraft.model.Perks;
using WeldaVo.Guncraft.Networking;
using WeldaVo.Guncraft.Networking.PC;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using WeldaVo.Guncraft.Managers;

namespace WeldaVo.Guncraft
{
    /// <summary>
    /// Each instance belongs to one Server, whose network peer creates every outgoing message. The
    /// static hit-zone table is shared by all players and is filled once by the static constructor
    /// before any instance exists.
    /// </summary>
    internal class ServerPlayer : ServerBaseItem
    {
        /// <summary>
        /// Indexed by animation id. Each row holds the three zones copied into WeaponHitZones when
        /// that animation is set. The rows are only read after the static constructor fills them.
        /// </summary>
        private static readonly Zone[][] _animationHitZones;
        /// <summary>
        /// Height of the stored Position above the model origin. Respawn adds it to the spawn point
        /// and GetWorldTransform subtracts it again. A player spawned at height 20 has Position.Y
        /// 21.5 and a model origin back at 20.
        /// </summary>
        internal const float FootOffset = 1.5f;

        /// <summary>
        /// Backing field for AnimationId. The constructor leaves it at 0, which matches the row it
        /// loads into WeaponHitZones.
        /// </summary>
        private byte _animationId;

        /// <summary>
        /// Player slot number, fixed for the life of the object. It is written as the first player
        /// field of every per-player message, so a reader knows whose data follows.
        /// </summary>
        internal readonly byte Index;

        /// <summary>
        /// Goes on the wire only when WeaponIsCustom is false; otherwise CustomWeapon is sent in
        /// its place.
        /// </summary>
        internal byte WeaponId;
        /// <summary>
        /// The value must be below the table's row count. The setter stores the id before it
        /// indexes the table. An id out of range therefore throws after the field has changed and
        /// WeaponHitZones has been cleared, which leaves the player with no zones.
        /// </summary>
        internal byte AnimationId
        {
            get { return _animationId; }
            set
            {
                _animationId = value;
                // Clearing before AddRange keeps exactly one row of three zones in the list.
                // Without the Clear, each animation change would append another set, and earlier
                // poses would stay in the list.
                WeaponHitZones.Clear();
                WeaponHitZones.AddRange(_animationHitZones[_animationId]);
            }
        }
        /// <summary>
        /// Written right after AnimationId whenever the animation block is sent.
        /// </summary>
        internal byte Direction;
        internal byte SkinId;

        /// <summary>
        /// Decides whether CustomSkin or SkinId goes on the wire in SendCurrentSkin.
        /// </summary>
        internal bool SkinIsCustom;
        internal uint CustomSkin;
        internal bool ChooseInitialClass;
        internal bool StillConnected;
        /// <summary>
        /// This player's own peer. Respawn always sends to it, and SendBlocksDestroyed passes it to
        /// Send.
        /// </summary>
        internal NetConnection Connection;
        /// <summary>
        /// Set from the network clock when the object is built, so a new player starts with a
        /// current timestamp rather than zero.
        /// </summary>
        internal double LastMsg = NetTime.Now;
        internal string Name;
        /// <summary>
        /// Team is the team in play. SelectedTeam is a pending choice that Respawn copies into
        /// Team, so a switch takes effect only at the next respawn.
        /// </summary>
        internal Team Team;
        internal Team SelectedTeam;
        /// <summary>
        /// Dirty flags that decide which optional blocks AddCurrentStateToMessage writes. That
        /// method only reads them. SendCurrentSkin clears SkinChanged itself after sending.
        /// </summary>
        internal bool PlayerMoved;
        internal bool AnimationChanged;
        internal bool WeaponChanged;
        internal bool SkinChanged;
        internal short Deaths;
        internal short Kills;
        internal short Assists;
        internal int BlocksBuilt;
        internal int Score;
        /// <summary>
        /// These state bits, together with the suit, armor and spectating bits below, go out in
        /// this order as single bits in SendFlags.
        /// </summary>
        internal bool IsGliding;
        internal bool IsCrouching;
        internal bool IsFrozen;
        internal bool IsOnFire;
        internal bool WearingMegabloxSuit;
        internal bool WearingArmorPack;
        internal bool SpectatingPlayers;
        internal bool FlagsChanged;

        internal bool Locked;
        /// <summary>
        /// Of these three, this class touches only Ready, which Reset sets back to false.
        /// </summary>
        internal bool Kicked;
        internal bool Ready;
        /// <summary>
        /// Perk ids. SendActiveKillStreaks sends each one as its own packet, and only Reset empties
        /// the list.
        /// </summary>
        internal List<byte> ActivePerks = new List<byte>();

        internal bool DataIsSyncd;
        internal bool GunsSyncd;
        internal short Resources = 0;

        internal bool IsPurchase;

        internal bool WeaponIsCustom;
        internal uint CustomWeapon;

        internal int PlayerRank = -1;
        /// <summary>
        /// Supplies the network peer used to create messages, the spawn chooser, the SendMessage
        /// routing and the shared TeamChanged flag.
        /// </summary>
        private readonly Server _server;

        /// <summary>
        /// Cleared by Reset along with the other per-match state.
        /// </summary>
        internal bool LeftRankedMatchEarly;

        /// <summary>
        /// Both start at the first entry of the shared class lists. Reset does not change them.
        /// </summary>
        internal CombatClassInfo CombatClass = GunCraftShared.CombatClasses[0];
        internal ConstructionClassInfo ConstructionClass = GunCraftShared.ConstructionClasses[0];

        // Racing
        internal int Lap = 0;
        /// <summary>
        /// Race progress. Reset returns Lap, Checkpoint, CheckpointTime and Finished to their
        /// starting values.
        /// </summary>
        internal int Checkpoint = 0;
        internal float CheckpointTime = 0;
        internal bool Finished = false;
        internal RaceTeam RaceTeam;

        // TDM
        internal int LivesRemaining;
        /// <summary>
        /// Respawn clears IsRespawning. It reads LivesRemaining and sends it, but never changes it.
        /// </summary>
        internal float RespawnTime;
        internal bool IsRespawning;

        // HookShotMode
        internal short OccupiedItem = -1;
        internal HookShotState HookShotState;

        // Blocks built/destroyed stats
        internal int BlocksDestroyed = 0;
        /// <summary>
        /// Both block counters hold counts since the last SendBlocksDestroyed, which sends them and
        /// then zeroes both.
        /// </summary>
        internal int SiegeBlocksDestroyed = 0;

        // Invincibility
        internal float InvincibleUntil = 0;
        
        /// <summary>
        /// The static constructor has already filled the hit-zone table, so row 0 is copied
        /// straight in. This skips the AnimationId setter, but _animationId is still 0, so the
        /// field and the zones agree. UpdateZoneBuffer is then called once with the current network
        /// time, cast from double to float.
        /// </summary>
        internal ServerPlayer(byte num, Server server)
        {
            Index = num;
            _server = server;
            BlocksBuilt = 0;
            WeaponHitZones.AddRange(_animationHitZones[0]);
            UpdateZoneBuffer((float)NetTime.Now);
        }

        /// <summary>
        /// Packet layout is a type byte, the player index, then seven single-bit bools in the order
        /// below, and a reader must take them in that same order. Send broadcasts to every
        /// connection when connection is null, and otherwise sends only to that peer. The value 28
        /// is passed as the sequence for every flags packet.
        /// </summary>
        internal void SendFlags(NetDeliveryMethod netDeliveryMethod, NetConnection connection)
        {
            NetOutgoingMessage outmsg = _server.server.CreateMessage();
            outmsg.Write((byte)PacketTypes.XYZ_Flags);
            outmsg.Write(Index);
            outmsg.Write(IsGliding);
            outmsg.Write(IsCrouching);
            outmsg.Write(IsFrozen);
            outmsg.Write(IsOnFire);
            outmsg.Write(WearingMegabloxSuit);
            outmsg.Write(WearingArmorPack);
            outmsg.Write(SpectatingPlayers);
            Send(PacketTypes.XYZ_Flags, outmsg, netDeliveryMethod, 28, connection);
        }

        /// <summary>
        /// Builds one packet per perk rather than one list. Each packet holds the type byte, the
        /// player index and the perk id, all on sequence 0x10. An empty list sends nothing.
        /// </summary>
        internal void SendActiveKillStreaks(NetDeliveryMethod netDeliveryMethod, NetConnection connection)
        {
            foreach (var perk in ActivePerks)
            {
                NetOutgoingMessage outmsg = _server.server.CreateMessage();
                outmsg.Write((byte)PacketTypes.XYZ_ActivatePerk);
                outmsg.Write(Index);
                outmsg.Write(perk);
                Send(PacketTypes.XYZ_ActivatePerk, outmsg, netDeliveryMethod, 0x10, connection);
            }
        }

        /// <summary>
        /// Appends one player's entry to a message the caller owns; nothing is sent here. The entry
        /// is the index followed by three blocks, each led by a presence bit, so a reader must
        /// check each bit before reading its block. justJoining forces all three blocks. For
        /// example, with only AnimationChanged set and justJoining false, the entry is Index,
        /// false, true, AnimationId, Direction, false.
        /// </summary>
        internal void AddCurrentStateToMessage(NetOutgoingMessage outmsg, bool justJoining)
        {
            outmsg.Write(Index);

            // The bit written and the condition below use the same expression, so each block is
            // present exactly when its bit is set.
            outmsg.Write(PlayerMoved || justJoining);
            if (PlayerMoved || justJoining)
            {
                // Position goes out as three raw coordinates, with orientation and elevation in
                // their packed forms from the base item.
                outmsg.Write(XPos);
                outmsg.Write(YPos);
                outmsg.Write(ZPos);

                outmsg.Write(PackedOrientation);
                outmsg.Write(PackedElevation);
            }

            // Animation and direction always travel together, so a direction change alone is only
            // sent when AnimationChanged or justJoining is set.
            outmsg.Write(AnimationChanged || justJoining);
            if (AnimationChanged || justJoining)
            {
                outmsg.Write(AnimationId);
                outmsg.Write(Direction);
            }

            outmsg.Write(WeaponChanged || justJoining);
            if (WeaponChanged || justJoining)
            {
                // The custom bit sets the size of what follows: a uint CustomWeapon when it is
                // set, a byte WeaponId when it is clear. The reader must branch on the same bit.
                outmsg.Write(WeaponIsCustom);
                if (WeaponIsCustom)
                    outmsg.Write(CustomWeapon);
                else
                    outmsg.Write(WeaponId);
            }
        }

        /// <summary>
        /// Does nothing unless SkinChanged is set. The player index is also passed as the sequence
        /// value, so each player's skin packets carry their own sequence number.
        /// </summary>
        internal void SendCurrentSkin(NetDeliveryMethod deliveryMethod, NetConnection connection)
        {
            if (SkinChanged)
            {
                NetOutgoingMessage outmsg = _server.server.CreateMessage();
                outmsg.Write((byte)PacketTypes.XYZ_SkinChange);
                outmsg.Write(Index);
                outmsg.Write(SkinIsCustom);
                if (SkinIsCustom)
                {
                    outmsg.Write(CustomSkin);
                }
                else
                {
                    outmsg.Write(SkinId);
                }
                Send(PacketTypes.XYZ_SkinChange, outmsg, deliveryMethod, Index, connection);
                // The flag is cleared whatever connection was targeted. Sending to a single peer
                // therefore uses up the change, and a later broadcast call will not send it again.
                SkinChanged = false;
            }
        }

        /// <summary>
        /// Routes every packet this class sends apart from the respawn packet. A null connection
        /// broadcasts to all connections on the server peer; any other value sends to that peer
        /// alone. The packet type and sequence are handed on unchanged.
        /// </summary>
        private void Send(PacketTypes packType, NetOutgoingMessage outmsg, NetDeliveryMethod netDeliveryMethod,
                          int sequence, NetConnection connection = null)
        {
            if (connection == null)
            {
                _server.SendMessage(packType, outmsg, _server.server.Connections, netDeliveryMethod, sequence);
            }
            else
            {
                _server.SendMessage(packType, outmsg, connection, netDeliveryMethod, sequence);
            }
        }

        /// <summary>
        /// Writes index, deaths, kills and assists, then Score only in three modes, with no marker
        /// telling whether Score is present. A reader must apply the same mode test. In Onslaught
        /// an entry is one byte, three shorts and an int, 11 bytes. In other modes it is the byte
        /// and three shorts, 7 bytes.
        /// </summary>
        internal void WriteScores(NetOutgoingMessage msg)
        {
            msg.Write(Index);
            msg.Write(Deaths);
            msg.Write(Kills);
            msg.Write(Assists);
            // The mode is read from the shared current game at write time, so entries written
            // under one mode must be read under that same mode.
            if (CurrentGame.Gmmi.CurrentGameMode == GameTypes.Onslaught || CurrentGame.Gmmi.CurrentGameMode == GameTypes.Spleef || CurrentGame.Gmmi.CurrentGameMode == GameTypes.MeteorSurvival)
            {
                msg.Write(Score);
            }
        }

        /// <summary>
        /// Clears per-match counters, readiness, the early-leave mark, active perks and race
        /// progress. Team, SelectedTeam, lives, respawn and invincibility state, resources, classes
        /// and position are left as they are.
        /// </summary>
        internal void Reset()
        {
            Deaths = 0;
            Kills = 0;
            Assists = 0;
            Score = 0;
            BlocksBuilt = 0;
            BlocksDestroyed = 0;
            SiegeBlocksDestroyed = 0;

            Ready = false;
            LeftRankedMatchEarly = false;
            ActivePerks.Clear();

            Lap = 0;
            Checkpoint = 0;
            CheckpointTime = 0;
            Finished = false;
        }

        /// <summary>
        /// Ends the respawning state, applies any team switch chosen since the last spawn and
        /// places the player. It then tells only this player's connection, and last starts the
        /// invincibility window.
        /// </summary>
        internal void Respawn(float currentTime)
        {
            IsRespawning = false;
            // Only a real change raises the server's TeamChanged flag, so respawning on the same
            // team leaves that flag untouched.
            if (SelectedTeam != Team)
            {
                Team = SelectedTeam;
                _server.TeamChanged = true;
            }
            // The chosen spawn point is shifted by 0.5 in X and Z and by FootOffset in Y. A spawn
            // at (10, 20, 30) gives a Position of (10.5, 21.5, 30.5).
            Position = _server.ChooseSpawnPosition(this) + new Vector3(0.5f, FootOffset, 0.5f);

            // Layout is a type byte, the team as a byte, LivesRemaining as a 32-bit int, then the
            // three position floats. It goes straight to Connection as reliable and ordered on
            // sequence 0x14, without passing through Send.
            var msg = _server.server.CreateMessage();
            msg.Write((byte)PacketTypes.XYZ_TDM_Respawn);
            msg.Write((byte)Team);
            msg.Write(LivesRemaining);
            msg.Write(Position.X);
            msg.Write(Position.Y);
            msg.Write(Position.Z);
            _server.SendMessage(PacketTypes.XYZ_TDM_Respawn, msg, Connection, NetDeliveryMethod.ReliableOrdered, 0x14);
            // InvincibleUntil is an absolute time on the caller's clock. A currentTime of 100 and
            // an invincibility time of 3 give 103. It is set after the message is built and sent,
            // so the packet does not carry it.
            InvincibleUntil = currentTime + CurrentGame.Gmmi.InvincibilityTime;
        }

        /// <summary>
        /// Builds the model matrix by rotating about Y by Orientation and then translating to
        /// Position lowered by FootOffset. XNA multiplies row vectors, so the left factor applies
        /// first and the model turns about its own origin before it moves. For example, Position.Y
        /// 21.5 puts the origin at Y 20.
        /// </summary>
        protected internal override Matrix GetWorldTransform()
        {
            return Matrix.CreateRotationY(Orientation) *
                   Matrix.CreateTranslation(Position - new Vector3(0, FootOffset, 0));
        }

        /// <summary>
        /// Writes both counts as 32-bit ints after the type byte, with no player index. They go
        /// through Send to this player's Connection on the sequence the caller picks. Both counters
        /// are then zeroed, so each packet carries only the counts gathered since the previous one.
        /// </summary>
        internal void SendBlocksDestroyed(int networkSequence)
        {
            var msg = _server.server.CreateMessage();
            msg.Write((byte)PacketTypes.XYZ_PlayerStats);
            msg.Write(BlocksDestroyed);
            msg.Write(SiegeBlocksDestroyed);
            Send(PacketTypes.XYZ_PlayerStats, msg, NetDeliveryMethod.ReliableOrdered, networkSequence, Connection);
            BlocksDestroyed = 0;
            SiegeBlocksDestroyed = 0;
        }

        /// <summary>
        /// Runs once, before the first ServerPlayer is created or any static member is used. The
        /// table is therefore ready for the instance constructor and for every AnimationId set.
        /// </summary>
        static ServerPlayer()
        {
            // Each row matches one animation id, by position in the array. Every row holds a head,
            // a body and a leg zone, each a bounding sphere given by centre and radius, plus a
            // third value of 2, 1 and 0.5 respectively. Many rows repeat the same spheres.
            // Inserting or removing a row shifts every id after it.
            _animationHitZones = new[]
            {
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03918613f,1.810218f,-0.1095416f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.164562f,-0.05484886f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.337714E-16f,0.421263f,-2.798197E-08f),0.46807f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-0.08992645f,1.800779f,-0.1211435f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-0.04201753f,1.157328f,-0.04935206f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.52629E-16f,0.4184059f,-2.793656E-08f),0.4648955f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04154045f,1.803345f,-0.1360938f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.158848f,-0.05484885f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.52629E-16f,0.4184059f,-2.793656E-08f),0.4648955f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.1051221f,1.709999f,-0.486345f),0.4796544f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.04918637f,1.145221f,-0.2042711f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(2.617587E-16f,0.4473246f,-2.839617E-08f),0.4970274f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04391794f,1.566937f,-0.09912148f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,0.9259945f,0.00970158f),0.4844509f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(6.209002E-16f,0.301979f,0.03227518f),0.3374432f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04172421f,1.633038f,-0.1360778f),0.4796543f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469718f,0.9885471f,-0.05484884f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(1.014643E-15f,0.3332553f,-2.658324E-08f),0.3702837f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.06170896f,1.83268f,-0.2315844f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01890184f,1.202762f,-0.07426955f),0.4844509f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(2.940472E-16f,0.4424325f,-2.831842E-08f),0.4915917f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.08013935f,1.540869f,-0.6592051f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.03904805f,1.052051f,-0.2521363f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.173028E-16f,0.4237581f,-2.802162E-08f),0.4708424f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-0.02453645f,1.496713f,-0.3322344f),0.4796544f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-0.01521287f,0.8820616f,-0.1396381f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(1.277822E-15f,0.2933811f,-2.594951E-08f),0.325979f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-0.05229128f,1.384243f,0.1207192f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-0.01469731f,0.7815243f,-0.09387302f),0.4844509f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(2.295043E-15f,0.2297439f,-0.0743608f),0.2683093f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(1.210613f,1.051631f,-0.9700558f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.879251f,0.6171486f,-0.6187198f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(0.3510325f,0.2065212f,-0.2173304f),0.5129284f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.8554498f,0.5448739f,1.141012f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.3964965f,0.4125158f,0.7529739f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(0.1172614f,0.1714953f,0.2387711f),0.3516671f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03098969f,1.80357f,-0.1360942f),0.4796545f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469732f,1.158848f,-0.05484897f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(0f,0.4184059f,-2.493893E-08f),0.4648955f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.0394178f,1.823109f,-0.1121381f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.17747f,-0.05484886f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(3.911758E-16f,0.4277167f,-2.808454E-08f),0.4752408f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03098969f,1.519233f,-0.1360942f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469732f,0.8745115f,-0.05484897f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(9.38345E-16f,0.2762375f,-2.267942E-08f),0.3069305f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.06170894f,1.50029f,-0.2315844f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01890183f,0.8703722f,-0.07426953f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(1.390974E-15f,0.2762375f,-2.567704E-08f),0.3069305f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.07877482f,1.884295f,-0.01151063f),0.4796545f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.02244278f,1.276732f,0.1321414f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(-9.029889E-09f,0.47537f,0.05980222f),0.532352f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.0394178f,1.823109f,-0.1121381f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.17747f,-0.05484886f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(3.911758E-16f,0.4277167f,-2.808454E-08f),0.4752408f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-1.577611E-06f,2.057868f,0.2429088f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-4.677467E-08f,1.467467f,0.4586893f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(-2.842171E-14f,0.5998005f,0.3231257f),0.757001f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-1.249889E-06f,1.754259f,-0.3086924f),0.4796545f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-8.110056E-08f,1.135357f,-0.1422761f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(-1.55045E-09f,0.4194953f,-0.002039045f),0.4661114f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-6.325062E-08f,1.904444f,-0.08929698f),0.4796544f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-1.836E-08f,1.256149f,-0.03257843f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(-1.55045E-09f,0.4651946f,-0.002039046f),0.5168878f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03098969f,1.812742f,-0.1360942f),0.4796545f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469732f,1.168021f,-0.05484897f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(-3.027024E-17f,0.4229921f,-2.501182E-08f),0.4699912f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04391794f,1.566937f,-0.09912148f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,0.9259945f,0.00970158f),0.4844509f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(6.209002E-16f,0.301979f,0.03227518f),0.3374432f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04154045f,1.803345f,-0.1360938f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.158848f,-0.05484885f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.52629E-16f,0.4184059f,-2.793656E-08f),0.4648955f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04154045f,1.803345f,-0.1360938f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.158848f,-0.05484885f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.52629E-16f,0.4184059f,-2.793656E-08f),0.4648955f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03918613f,1.810218f,-0.1095416f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.164562f,-0.05484886f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.337714E-16f,0.421263f,-2.798197E-08f),0.46807f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03918613f,1.810218f,-0.1095416f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.164562f,-0.05484886f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.337714E-16f,0.421263f,-2.798197E-08f),0.46807f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03918613f,1.810218f,-0.1095416f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.164562f,-0.05484886f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.337714E-16f,0.421263f,-2.798197E-08f),0.46807f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-0.08992645f,1.800779f,-0.1211435f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-0.04201753f,1.157328f,-0.04935206f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.52629E-16f,0.4184059f,-2.793656E-08f),0.4648955f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04154045f,1.803345f,-0.1360938f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.158848f,-0.05484885f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.52629E-16f,0.4184059f,-2.793656E-08f),0.4648955f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.1051221f,1.709999f,-0.486345f),0.4796544f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.04918637f,1.145221f,-0.2042711f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(2.617587E-16f,0.4473246f,-2.839617E-08f),0.4970274f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04391794f,1.566937f,-0.09912148f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,0.9259945f,0.00970158f),0.4844509f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(6.209002E-16f,0.301979f,0.03227518f),0.3374432f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04172421f,1.633038f,-0.1360778f),0.4796543f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469718f,0.9885471f,-0.05484884f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(1.014643E-15f,0.3332553f,-2.658324E-08f),0.3702837f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.06170896f,1.83268f,-0.2315844f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01890184f,1.202762f,-0.07426955f),0.4844509f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(2.940472E-16f,0.4424325f,-2.831842E-08f),0.4915917f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.08013935f,1.540869f,-0.6592051f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.03904805f,1.052051f,-0.2521363f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.173028E-16f,0.4237581f,-2.802162E-08f),0.4708424f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-0.02453645f,1.496713f,-0.3322344f),0.4796544f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-0.01521287f,0.8820616f,-0.1396381f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(1.277822E-15f,0.2933811f,-2.594951E-08f),0.325979f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-0.05229128f,1.384243f,0.1207192f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-0.01469731f,0.7815243f,-0.09387302f),0.4844509f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(2.295043E-15f,0.2297439f,-0.0743608f),0.2683093f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(1.210613f,1.051631f,-0.9700558f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.879251f,0.6171486f,-0.6187198f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(0.3510325f,0.2065212f,-0.2173304f),0.5129284f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.8554498f,0.5448739f,1.141012f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.3964965f,0.4125158f,0.7529739f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(0.1172614f,0.1714953f,0.2387711f),0.3516671f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03098969f,1.80357f,-0.1360942f),0.4796545f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469732f,1.158848f,-0.05484897f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(0f,0.4184059f,-2.493893E-08f),0.4648955f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.0394178f,1.823109f,-0.1121381f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.17747f,-0.05484886f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(3.911758E-16f,0.4277167f,-2.808454E-08f),0.4752408f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03098969f,1.519233f,-0.1360942f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469732f,0.8745115f,-0.05484897f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(9.38345E-16f,0.2762375f,-2.267942E-08f),0.3069305f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.06170894f,1.50029f,-0.2315844f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01890183f,0.8703722f,-0.07426953f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(1.390974E-15f,0.2762375f,-2.567704E-08f),0.3069305f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.07877482f,1.884295f,-0.01151063f),0.4796545f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.02244278f,1.276732f,0.1321414f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(-9.029889E-09f,0.47537f,0.05980222f),0.532352f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.0394178f,1.823109f,-0.1121381f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.17747f,-0.05484886f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(3.911758E-16f,0.4277167f,-2.808454E-08f),0.4752408f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-1.577611E-06f,2.057868f,0.2429088f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-4.677467E-08f,1.467467f,0.4586893f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(-2.842171E-14f,0.5998005f,0.3231257f),0.757001f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-1.249889E-06f,1.754259f,-0.3086924f),0.4796545f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-8.110056E-08f,1.135357f,-0.1422761f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(-1.55045E-09f,0.4194953f,-0.002039045f),0.4661114f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(-6.325062E-08f,1.904444f,-0.08929698f),0.4796544f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(-1.836E-08f,1.256149f,-0.03257843f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(-1.55045E-09f,0.4651946f,-0.002039046f),0.5168878f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03098969f,1.812742f,-0.1360942f),0.4796545f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469732f,1.168021f,-0.05484897f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(-3.027024E-17f,0.4229921f,-2.501182E-08f),0.4699912f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04391794f,1.566937f,-0.09912148f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,0.9259945f,0.00970158f),0.4844509f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(6.209002E-16f,0.301979f,0.03227518f),0.3374432f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04154045f,1.803345f,-0.1360938f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.158848f,-0.05484885f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.52629E-16f,0.4184059f,-2.793656E-08f),0.4648955f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.04154045f,1.803345f,-0.1360938f),0.4796546f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.158848f,-0.05484885f),0.4844511f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.52629E-16f,0.4184059f,-2.793656E-08f),0.4648955f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03918613f,1.810218f,-0.1095416f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.164562f,-0.05484886f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.337714E-16f,0.421263f,-2.798197E-08f),0.46807f),0.5f),
                },
                new Zone[]
                {
                    new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03918613f,1.810218f,-0.1095416f),0.4796547f),2),
                    new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f,1.164562f,-0.05484886f),0.484451f),1),
                    new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.337714E-16f,0.421263f,-2.798197E-08f),0.46807f),0.5f),
                },
            };
        }
    }
}
