/// <summary>
/// Holds the server-side state of one player and turns it into Lidgren network messages. A static
/// table of 54 hit-sphere sets, indexed by the stance byte, feeds the inherited collisionComponents
/// list. The constructor loads set 0, and SetStance replaces the list with the set for each new
/// stance. WriteState and WriteStats append fields to a message the caller already owns. The Send
/// methods create their own messages from the GameServer given at construction and pass them to a
/// shared Send helper or straight to the server. Change markers such as HasLoadout, HasStance,
/// HasRespawnInfo, PendingAmmoSync and RequestedClass decide what the next write or send includes.
/// </summary>
internal sealed class NetworkPlayer : NetEntity
{
    /// <summary>
    /// Shared by all players and filled once by the static constructor. The outer index is the
    /// stance value and each inner array holds three spheres. SetStance and the constructor add
    /// these entries to each player's own collisionComponents list, so clearing one player's list
    /// leaves this table intact.
    /// </summary>
    private static readonly HitBox[][] HitBoxSets;

    /// <summary>
    /// Readonly after construction. SendFlags, SendPendingFlags and SendAmmo write it right after
    /// the type byte, and WriteState and WriteStats start with it. SendPosition and SendRespawn do
    /// not write it; both go to this player's own Connection.
    /// </summary>
    internal readonly byte PlayerId;

    /// <summary>
    /// WriteState writes this in the third section only when HasTargetLock is false. When the lock
    /// is set, TargetId goes out in its place.
    /// </summary>
    internal byte LastWeaponId;

    /// <summary>
    /// Private, so in this class it changes only through SetStance, which also swaps the hit
    /// spheres. Its default of 0 matches set 0, which the constructor loads.
    /// </summary>
    private byte stance;

    /// <summary>
    /// Sent next to the stance in WriteState's second section. Unlike the stance, it does not
    /// select a hit-sphere set.
    /// </summary>
    internal byte StanceVariant;

    /// <summary>
    /// Byte-sized count that SendAmmo writes when AmmoIsExact is false. When AmmoIsExact is true,
    /// the uint ExactAmmo goes out instead.
    /// </summary>
    internal byte AmmoCount;

    /// <summary>
    /// SendAmmo writes this bit first, so the reader knows whether a uint or a byte follows.
    /// </summary>
    internal bool AmmoIsExact;

    internal uint ExactAmmo;

    internal bool IsReady;

    internal bool IsAlive;

    /// <summary>
    /// Destination of SendPosition and SendRespawn. Send treats a null connection as a broadcast,
    /// so SendRespawn would go to every client if this were null. SendPosition calls
    /// SendToConnection directly and has no such fallback.
    /// </summary>
    internal Lidgren.Network.NetConnection Connection;

    internal string DisplayName;

    /// <summary>
    /// In this class, CurrentClass changes only when SendPosition copies RequestedClass into it and
    /// marks the server's teams as dirty.
    /// </summary>
    internal TeamSide CurrentClass;

    /// <summary>
    /// A pending choice. It has no effect on CurrentClass or the team flag until the next
    /// SendPosition call.
    /// </summary>
    internal TeamSide RequestedClass;

    /// <summary>
    /// The field initializer runs when the object is created, before the constructor body. This
    /// holds the creation time until other code changes it.
    /// </summary>
    internal double LastUpdateTime = Lidgren.Network.NetTime.Now;

    /// <summary>
    /// Presence marker for WriteState's position and rotation section. If this is false and full is
    /// false, the section shrinks to a single false bit. WriteState does not reset it, so clearing
    /// it is up to the caller.
    /// </summary>
    internal bool HasLoadout;

    /// <summary>
    /// Presence marker for WriteState's stance section, which holds the stance and StanceVariant
    /// bytes. WriteState leaves it unchanged.
    /// </summary>
    internal bool HasStance;

    /// <summary>
    /// Presence marker for WriteState's third section, which holds the target-lock bit and then
    /// either TargetId or LastWeaponId. WriteState leaves it unchanged.
    /// </summary>
    internal bool HasRespawnInfo;

    /// <summary>
    /// Gate for SendAmmo: nothing is sent while this is false. A completed send sets it back to
    /// false, so each setting produces one ammo message.
    /// </summary>
    internal bool PendingAmmoSync;

    /// <summary>
    /// Frags, Deaths and Assists are written by WriteStats as 16-bit values. Changing their types
    /// changes the stats layout the reader must parse.
    /// </summary>
    internal short Frags;

    internal short Deaths;

    internal short Assists;

    /// <summary>
    /// Reset by ResetStats and set to zero by the constructor. WriteStats does not write it.
    /// </summary>
    internal int Score;

    /// <summary>
    /// WriteStats includes this as a 4-byte int only in the Onslaught, Spleef and MeteorSurvival
    /// modes.
    /// </summary>
    internal int BonusPoints;

    /// <summary>
    /// SendPendingFlags turns each byte into its own ActivatePerk message and does not change the
    /// list. In this class, ResetStats is the only place that empties it. A duplicate byte is sent
    /// once per occurrence.
    /// </summary>
    internal System.Collections.Generic.List<byte> PendingFlags = new System.Collections.Generic.List<byte>();

    /// <summary>
    /// IsCrouched through IsGrounded, seven booleans in declaration order, make up the body of
    /// SendFlags. The booleans declared after IsGrounded are not part of that message.
    /// </summary>
    internal bool IsCrouched;

    internal bool IsProne;

    internal bool IsSprinting;

    internal bool IsAiming;

    internal bool IsReloading;

    internal bool IsSwimming;

    internal bool IsGrounded;

    internal bool IsJumping;

    internal bool IsDead;

    internal bool IsInvisible;

    internal bool IsStunned;

    internal bool IsBoosting;

    internal bool IsMarked;

    internal short RespawnTimer;

    internal bool IsShielded;

    /// <summary>
    /// Selects whether WriteState's third section carries TargetId (when true) or LastWeaponId
    /// (when false).
    /// </summary>
    internal bool HasTargetLock;

    /// <summary>
    /// Written as a 32-bit uint by WriteState, and only while HasTargetLock is true.
    /// </summary>
    internal uint TargetId;

    /// <summary>
    /// Provides the Lidgren server that creates every outgoing message in this class, plus the
    /// SendToConnection and SendToConnections helpers that deliver them.
    /// </summary>
    private readonly GameServer gameServer;

    internal int LastAckIndex = -1;

    internal bool NeedsSpawn;

    internal int SpawnCount;

    internal int KillStreak;

    internal float Momentum;

    internal bool IsRolling;

    internal Equipment CurrentEquipment;

    /// <summary>
    /// Written as a 32-bit int in the message SendPosition builds, right after the class byte.
    /// </summary>
    internal int TeamIndex;

    internal float Velocity;

    /// <summary>
    /// SendPosition clears this before anything else.
    /// </summary>
    internal bool IsDirty;

    internal WeaponDefinition MoveAction;

    internal WeaponProfile ActionStateValue;

    internal WeldaVo.Guncraft.HookShotState Loadout;

    /// <summary>
    /// Written as a 32-bit int by SendRespawn, right after its header byte.
    /// </summary>
    internal int ItemIndex;

    internal short PendingAckId = -1;

    /// <summary>
    /// SendPosition sets this to its time argument plus the configured spawn protection.
    /// </summary>
    internal float NextSyncTime;

    internal NetworkPlayer(byte playerId, GameServer server)
    {
        this.PlayerId = playerId;
        // Stored before any Send method can run, since each of them creates its message through
        // this server.
        this.gameServer = server;
        this.Score = 0;
        // Loads hit-sphere set 0, which matches the default stance of 0. Without this line the
        // player would have no spheres until the first SetStance call.
        this.collisionComponents.AddRange((System.Collections.Generic.IEnumerable<HitBox>)NetworkPlayer.HitBoxSets[0]);
        // Stamps the entity with the current Lidgren clock, narrowed from double to float for
        // markUpdated.
        this.markUpdated((float)Lidgren.Network.NetTime.Now);
    }

    /// <summary>
    /// Runs once, before the type is first used, so HitBoxSets is filled before any constructor
    /// reads slot 0.
    /// </summary>
    static NetworkPlayer()
    {
        // Every one of the 54 slots gets exactly three HitBox entries in Head, Body, Legs order.
        // Their third constructor arguments are 2, 1 and 0.5 in every set.
        HitBox[][] array = new HitBox[54][];
        // Set 0 is the one loaded at construction. Its sphere centres rise from Legs to Head along
        // Y, at about 0.42, 1.16 and 1.81.
        array[0] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f)
        };
        array[1] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.08992645f, 1.800779f, -0.1211435f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.04201753f, 1.157328f, -0.04935206f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.52629E-16f, 0.4184059f, -2.793656E-08f), 0.4648955f), 0.5f)
        };
        array[2] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.52629E-16f, 0.4184059f, -2.793656E-08f), 0.4648955f), 0.5f)
        };
        array[3] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.1051221f, 1.709999f, -0.486345f), 0.4796544f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04918637f, 1.145221f, -0.2042711f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(2.617587E-16f, 0.4473246f, -2.839617E-08f), 0.4970274f), 0.5f)
        };
        array[4] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04391794f, 1.566937f, -0.09912148f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 0.9259945f, 0.00970158f), 0.4844509f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(6.209002E-16f, 0.301979f, 0.03227518f), 0.3374432f), 0.5f)
        };
        array[5] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04172421f, 1.633038f, -0.1360778f), 0.4796543f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469718f, 0.9885471f, -0.05484884f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(1.014643E-15f, 0.3332553f, -2.658324E-08f), 0.3702837f), 0.5f)
        };
        array[6] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.06170896f, 1.83268f, -0.2315844f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01890184f, 1.202762f, -0.07426955f), 0.4844509f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(2.940472E-16f, 0.4424325f, -2.831842E-08f), 0.4915917f), 0.5f)
        };
        array[7] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.08013935f, 1.540869f, -0.6592051f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03904805f, 1.052051f, -0.2521363f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.173028E-16f, 0.4237581f, -2.802162E-08f), 0.4708424f), 0.5f)
        };
        array[8] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.02453645f, 1.496713f, -0.3322344f), 0.4796544f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.01521287f, 0.8820616f, -0.1396381f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(1.277822E-15f, 0.2933811f, -2.594951E-08f), 0.325979f), 0.5f)
        };
        array[9] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.05229128f, 1.384243f, 0.1207192f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.01469731f, 0.7815243f, -0.09387302f), 0.4844509f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(2.295043E-15f, 0.2297439f, -0.0743608f), 0.2683093f), 0.5f)
        };
        // Sets 10 and 11 differ from the upright sets: their centres are spread along X and Z as
        // well as Y, with the head centre at only about 1.05 and 0.54 height.
        array[10] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(1.210613f, 1.051631f, -0.9700558f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.879251f, 0.6171486f, -0.6187198f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.3510325f, 0.2065212f, -0.2173304f), 0.5129284f), 0.5f)
        };
        array[11] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.8554498f, 0.5448739f, 1.141012f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.3964965f, 0.4125158f, 0.7529739f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.1172614f, 0.1714953f, 0.2387711f), 0.3516671f), 0.5f)
        };
        array[12] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03098969f, 1.80357f, -0.1360942f), 0.4796545f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469732f, 1.158848f, -0.05484897f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0f, 0.4184059f, -2.493893E-08f), 0.4648955f), 0.5f)
        };
        array[13] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.0394178f, 1.823109f, -0.1121381f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.17747f, -0.05484886f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(3.911758E-16f, 0.4277167f, -2.808454E-08f), 0.4752408f), 0.5f)
        };
        array[14] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03098969f, 1.519233f, -0.1360942f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469732f, 0.8745115f, -0.05484897f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(9.38345E-16f, 0.2762375f, -2.267942E-08f), 0.3069305f), 0.5f)
        };
        array[15] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.06170894f, 1.50029f, -0.2315844f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01890183f, 0.8703722f, -0.07426953f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(1.390974E-15f, 0.2762375f, -2.567704E-08f), 0.3069305f), 0.5f)
        };
        array[16] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.07877482f, 1.884295f, -0.01151063f), 0.4796545f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.02244278f, 1.276732f, 0.1321414f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-9.029889E-09f, 0.47537f, 0.05980222f), 0.532352f), 0.5f)
        };
        array[17] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.0394178f, 1.823109f, -0.1121381f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.17747f, -0.05484886f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(3.911758E-16f, 0.4277167f, -2.808454E-08f), 0.4752408f), 0.5f)
        };
        array[18] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-1.577611E-06f, 2.057868f, 0.2429088f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-4.677467E-08f, 1.467467f, 0.4586893f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-2.842171E-14f, 0.5998005f, 0.3231257f), 0.757001f), 0.5f)
        };
        array[19] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-1.249889E-06f, 1.754259f, -0.3086924f), 0.4796545f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-8.110056E-08f, 1.135357f, -0.1422761f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-1.55045E-09f, 0.4194953f, -0.002039045f), 0.4661114f), 0.5f)
        };
        array[20] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-6.325062E-08f, 1.904444f, -0.08929698f), 0.4796544f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-1.836E-08f, 1.256149f, -0.03257843f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-1.55045E-09f, 0.4651946f, -0.002039046f), 0.5168878f), 0.5f)
        };
        array[21] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03098969f, 1.812742f, -0.1360942f), 0.4796545f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469732f, 1.168021f, -0.05484897f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-3.027024E-17f, 0.4229921f, -2.501182E-08f), 0.4699912f), 0.5f)
        };
        array[22] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04391794f, 1.566937f, -0.09912148f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 0.9259945f, 0.00970158f), 0.4844509f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(6.209002E-16f, 0.301979f, 0.03227518f), 0.3374432f), 0.5f)
        };
        array[23] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.52629E-16f, 0.4184059f, -2.793656E-08f), 0.4648955f), 0.5f)
        };
        array[24] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.52629E-16f, 0.4184059f, -2.793656E-08f), 0.4648955f), 0.5f)
        };
        // Some slots in the first half repeat earlier ones value for value: 25 and 26 equal 0, 23
        // and 24 equal 2, 22 equals 4, and 17 equals 13.
        array[25] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f)
        };
        array[26] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f)
        };
        // From slot 27 on, each slot k repeats slot k minus 27 exactly: 27 repeats 0, 28 repeats
        // 1, and so on up to 53 repeating 26. A change meant for one stance shape may therefore
        // need to be made in both copies.
        array[27] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f)
        };
        array[28] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.08992645f, 1.800779f, -0.1211435f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.04201753f, 1.157328f, -0.04935206f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.52629E-16f, 0.4184059f, -2.793656E-08f), 0.4648955f), 0.5f)
        };
        array[29] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.52629E-16f, 0.4184059f, -2.793656E-08f), 0.4648955f), 0.5f)
        };
        array[30] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.1051221f, 1.709999f, -0.486345f), 0.4796544f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04918637f, 1.145221f, -0.2042711f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(2.617587E-16f, 0.4473246f, -2.839617E-08f), 0.4970274f), 0.5f)
        };
        array[31] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04391794f, 1.566937f, -0.09912148f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 0.9259945f, 0.00970158f), 0.4844509f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(6.209002E-16f, 0.301979f, 0.03227518f), 0.3374432f), 0.5f)
        };
        array[32] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04172421f, 1.633038f, -0.1360778f), 0.4796543f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469718f, 0.9885471f, -0.05484884f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(1.014643E-15f, 0.3332553f, -2.658324E-08f), 0.3702837f), 0.5f)
        };
        array[33] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.06170896f, 1.83268f, -0.2315844f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01890184f, 1.202762f, -0.07426955f), 0.4844509f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(2.940472E-16f, 0.4424325f, -2.831842E-08f), 0.4915917f), 0.5f)
        };
        array[34] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.08013935f, 1.540869f, -0.6592051f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03904805f, 1.052051f, -0.2521363f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.173028E-16f, 0.4237581f, -2.802162E-08f), 0.4708424f), 0.5f)
        };
        array[35] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.02453645f, 1.496713f, -0.3322344f), 0.4796544f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.01521287f, 0.8820616f, -0.1396381f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(1.277822E-15f, 0.2933811f, -2.594951E-08f), 0.325979f), 0.5f)
        };
        array[36] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.05229128f, 1.384243f, 0.1207192f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-0.01469731f, 0.7815243f, -0.09387302f), 0.4844509f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(2.295043E-15f, 0.2297439f, -0.0743608f), 0.2683093f), 0.5f)
        };
        array[37] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(1.210613f, 1.051631f, -0.9700558f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.879251f, 0.6171486f, -0.6187198f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.3510325f, 0.2065212f, -0.2173304f), 0.5129284f), 0.5f)
        };
        array[38] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.8554498f, 0.5448739f, 1.141012f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.3964965f, 0.4125158f, 0.7529739f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.1172614f, 0.1714953f, 0.2387711f), 0.3516671f), 0.5f)
        };
        array[39] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03098969f, 1.80357f, -0.1360942f), 0.4796545f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469732f, 1.158848f, -0.05484897f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0f, 0.4184059f, -2.493893E-08f), 0.4648955f), 0.5f)
        };
        array[40] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.0394178f, 1.823109f, -0.1121381f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.17747f, -0.05484886f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(3.911758E-16f, 0.4277167f, -2.808454E-08f), 0.4752408f), 0.5f)
        };
        array[41] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03098969f, 1.519233f, -0.1360942f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469732f, 0.8745115f, -0.05484897f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(9.38345E-16f, 0.2762375f, -2.267942E-08f), 0.3069305f), 0.5f)
        };
        array[42] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.06170894f, 1.50029f, -0.2315844f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01890183f, 0.8703722f, -0.07426953f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(1.390974E-15f, 0.2762375f, -2.567704E-08f), 0.3069305f), 0.5f)
        };
        array[43] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.07877482f, 1.884295f, -0.01151063f), 0.4796545f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.02244278f, 1.276732f, 0.1321414f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-9.029889E-09f, 0.47537f, 0.05980222f), 0.532352f), 0.5f)
        };
        array[44] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.0394178f, 1.823109f, -0.1121381f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.17747f, -0.05484886f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(3.911758E-16f, 0.4277167f, -2.808454E-08f), 0.4752408f), 0.5f)
        };
        array[45] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-1.577611E-06f, 2.057868f, 0.2429088f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-4.677467E-08f, 1.467467f, 0.4586893f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-2.842171E-14f, 0.5998005f, 0.3231257f), 0.757001f), 0.5f)
        };
        array[46] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-1.249889E-06f, 1.754259f, -0.3086924f), 0.4796545f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-8.110056E-08f, 1.135357f, -0.1422761f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-1.55045E-09f, 0.4194953f, -0.002039045f), 0.4661114f), 0.5f)
        };
        array[47] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-6.325062E-08f, 1.904444f, -0.08929698f), 0.4796544f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-1.836E-08f, 1.256149f, -0.03257843f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-1.55045E-09f, 0.4651946f, -0.002039046f), 0.5168878f), 0.5f)
        };
        array[48] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03098969f, 1.812742f, -0.1360942f), 0.4796545f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469732f, 1.168021f, -0.05484897f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(-3.027024E-17f, 0.4229921f, -2.501182E-08f), 0.4699912f), 0.5f)
        };
        array[49] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04391794f, 1.566937f, -0.09912148f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 0.9259945f, 0.00970158f), 0.4844509f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(6.209002E-16f, 0.301979f, 0.03227518f), 0.3374432f), 0.5f)
        };
        array[50] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.52629E-16f, 0.4184059f, -2.793656E-08f), 0.4648955f), 0.5f)
        };
        array[51] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.04154045f, 1.803345f, -0.1360938f), 0.4796546f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.158848f, -0.05484885f), 0.4844511f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.52629E-16f, 0.4184059f, -2.793656E-08f), 0.4648955f), 0.5f)
        };
        array[52] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f)
        };
        array[53] = new HitBox[]
        {
            new HitBox(HitSphereKind.Head, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Body, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs, new Microsoft.Xna.Framework.BoundingSphere(new Microsoft.Xna.Framework.Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f)
        };
        // The field is assigned only after every slot is built, so code outside this constructor
        // never sees a partly filled table.
        NetworkPlayer.HitBoxSets = array;
    }

    internal byte GetStance()
    {
        return this.stance;
    }

    /// <summary>
    /// Use this instead of writing the stance field, so the collision list always matches the
    /// stance value. Example: SetStance(27) loads the same spheres as SetStance(0), because slot 27
    /// repeats slot 0.
    /// </summary>
    internal void SetStance(byte value)
    {
        this.stance = value;
        // Clearing first keeps exactly three spheres in the list. Without it, each stance change
        // would add another three on top of the old set.
        this.collisionComponents.Clear();
        // The value must be less than 54, the table length; a larger byte makes this lookup throw.
        this.collisionComponents.AddRange((System.Collections.Generic.IEnumerable<HitBox>)NetworkPlayer.HitBoxSets[(int)this.stance]);
    }

    internal void SendFlags(Lidgren.Network.NetDeliveryMethod method, Lidgren.Network.NetConnection connection)
    {
        Lidgren.Network.NetOutgoingMessage message = this.gameServer.Server.CreateMessage();
        // The type byte goes into the message body here and is also passed to Send as a separate
        // argument.
        message.Write((byte)MessageType.Flags);
        message.Write(this.PlayerId);
        // Lidgren writes each bool as one bit, so the seven flags take seven bits after the two
        // header bytes. The reader must expect them in this exact order.
        message.Write(this.IsCrouched);
        message.Write(this.IsProne);
        message.Write(this.IsSprinting);
        message.Write(this.IsAiming);
        message.Write(this.IsReloading);
        message.Write(this.IsSwimming);
        message.Write(this.IsGrounded);
        // Always sent on channel 28. A null connection broadcasts to every client through Send.
        this.Send(MessageType.Flags, message, method, 28, connection);
    }

    internal void SendPendingFlags(Lidgren.Network.NetDeliveryMethod method, Lidgren.Network.NetConnection connection)
    {
        // An empty list sends nothing. Otherwise there is one three-byte message per entry, all on
        // channel 16 with the same delivery method. The list is not cleared, so a second call
        // sends the same entries again.
        foreach (byte flag in this.PendingFlags)
        {
            Lidgren.Network.NetOutgoingMessage message = this.gameServer.Server.CreateMessage();
            message.Write((byte)MessageType.ActivatePerk);
            message.Write(this.PlayerId);
            message.Write(flag);
            this.Send(MessageType.ActivatePerk, message, method, 16, connection);
        }
    }

    /// <summary>
    /// No type byte is written here, so any message header must already be in place. The three
    /// sections follow in a fixed order that the reader must mirror bit for bit.
    /// </summary>
    internal void WriteState(Lidgren.Network.NetOutgoingMessage message, bool full)
    {
        message.Write(this.PlayerId);
        // Each section begins with a presence bit equal to its marker OR full, so a full write
        // includes every section whatever the markers say. Example: HasLoadout false, HasStance
        // true and full false give a 0 bit, then a 1 bit followed by the stance and variant bytes.
        message.Write(this.HasLoadout || full);
        if (this.HasLoadout || full)
        {
            // These coordinates and rotations are inherited fields; five values are written only
            // when the section is present.
            message.Write(this.newX1);
            message.Write(this.newY1);
            message.Write(this.newZ1);
            message.Write(this.newRotX);
            message.Write(this.newRotY);
        }
        message.Write(this.HasStance || full);
        if (this.HasStance || full)
        {
            // Reads through GetStance, so the stance written is the one that currently selects the
            // hit spheres.
            message.Write(this.GetStance());
            message.Write(this.StanceVariant);
        }
        message.Write(this.HasRespawnInfo || full);
        if (this.HasRespawnInfo || full)
        {
            // The target-lock bit is written only inside this section. If the section is absent,
            // the reader gets neither this bit nor either ID.
            message.Write(this.HasTargetLock);
            if (this.HasTargetLock)
            {
                message.Write(this.TargetId);
                // Returning here skips LastWeaponId, so the section carries either TargetId (a
                // uint) or LastWeaponId (a byte), never both. This is the last section, so the
                // early return drops nothing else.
                return;
            }
            message.Write(this.LastWeaponId);
        }
    }

    internal void SendAmmo(Lidgren.Network.NetDeliveryMethod method, Lidgren.Network.NetConnection connection)
    {
        if (!this.PendingAmmoSync)
        {
            return;
        }
        Lidgren.Network.NetOutgoingMessage message = this.gameServer.Server.CreateMessage();
        // This message uses the SkinChange type as its header even though it carries ammo data.
        message.Write((byte)MessageType.SkinChange);
        message.Write(this.PlayerId);
        message.Write(this.AmmoIsExact);
        // The selector bit decides the payload size: 4 bytes for ExactAmmo or 1 byte for
        // AmmoCount.
        if (this.AmmoIsExact)
        {
            message.Write(this.ExactAmmo);
        }
        else
        {
            message.Write(this.AmmoCount);
        }
        // The channel number is PlayerId itself, so each player's ammo updates travel on their own
        // channel; for example, PlayerId 5 uses channel 5.
        this.Send(MessageType.SkinChange, message, method, (int)this.PlayerId, connection);
        // Cleared only after Send returns. If sending throws, the marker stays set and the next
        // call tries again.
        this.PendingAmmoSync = false;
    }

    private void Send(MessageType type, Lidgren.Network.NetOutgoingMessage message, Lidgren.Network.NetDeliveryMethod method, int channel, Lidgren.Network.NetConnection connection)
    {
        // Casting to object makes this a plain reference check that bypasses any == overload. Null
        // means broadcast to every connection in the server's Connections.
        if ((object)connection == null)
        {
            this.gameServer.SendToConnections(type, message, this.gameServer.Server.Connections, method, channel);
            return;
        }
        // A non-null connection gets the message alone, on the same channel and delivery method.
        this.gameServer.SendToConnection(type, message, connection, method, channel);
    }

    internal void WriteStats(Lidgren.Network.NetOutgoingMessage message)
    {
        message.Write(this.PlayerId);
        message.Write(this.Frags);
        message.Write(this.Deaths);
        message.Write(this.Assists);
        // The mode is read from GlobalState at write time, and the reader must apply the same test
        // to know whether BonusPoints follows. Example: in Onslaught an entry is 1 + 3×2 + 4 = 11
        // bytes; in other modes it is 7.
        if (GlobalState.DefaultInput.Mode == GameMode.Onslaught || GlobalState.DefaultInput.Mode == GameMode.Spleef || GlobalState.DefaultInput.Mode == GameMode.MeteorSurvival)
        {
            message.Write(this.BonusPoints);
        }
    }

    internal void ResetStats()
    {
        // Only counters and a few state flags are reset. IsAlive, class, position, ammo, stance
        // and hit spheres are left as they are.
        this.Frags = 0;
        this.Deaths = 0;
        this.Assists = 0;
        this.BonusPoints = 0;
        this.Score = 0;
        this.IsStunned = false;
        this.NeedsSpawn = false;
        // Emptying the list here keeps SendPendingFlags from re-sending old entries after the
        // reset.
        this.PendingFlags.Clear();
        this.SpawnCount = 0;
        this.KillStreak = 0;
        this.Momentum = 0f;
        this.IsRolling = false;
    }

    /// <summary>
    /// Builds and sends this player's Respawn message and starts the next sync delay. The time
    /// argument is used only to compute NextSyncTime.
    /// </summary>
    internal void SendPosition(float time)
    {
        this.IsDirty = false;
        // A requested class change is applied before the position is computed and written. That
        // way the player passed on the next line and the class byte in the message both reflect
        // the new class.
        if (this.RequestedClass != this.CurrentClass)
        {
            this.CurrentClass = this.RequestedClass;
            // Sets the server's team marker only when the class actually changes, not on every
            // respawn.
            this.gameServer.TeamsDirty = true;
        }
        // Position is replaced with the value returned for this player, so the message below
        // carries that new position.
        this.Position = this.gameServer.zn(this);
        Lidgren.Network.NetOutgoingMessage message = this.gameServer.Server.CreateMessage();
        message.Write((byte)MessageType.Respawn);
        // The class goes out as one byte, followed by the 4-byte TeamIndex and three 4-byte
        // floats: 17 bytes of payload after the type byte.
        message.Write((byte)this.CurrentClass);
        message.Write(this.TeamIndex);
        message.Write(this.Position.X);
        message.Write(this.Position.Y);
        message.Write(this.Position.Z);
        // Sent reliable and ordered on channel 20 directly to this player's Connection, without
        // Send's broadcast fallback.
        this.gameServer.SendToConnection(MessageType.Respawn, message, this.Connection, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 20);
        // Example: time 100 with a SpawnProtection of 3 gives a NextSyncTime of 103.
        this.NextSyncTime = time + GlobalState.DefaultInput.SpawnProtection;
    }

    protected internal override Microsoft.Xna.Framework.Matrix GetWorldMatrix()
    {
        // XNA multiplies matrices row-vector style, so the Y rotation by rotZ is applied first and
        // the translation second. The origin sits 1.5 units below Position; for example, Position
        // (4, 2, -1) maps the local origin to (4, 0.5, -1).
        return Microsoft.Xna.Framework.Matrix.CreateRotationY(this.rotZ) * Microsoft.Xna.Framework.Matrix.CreateTranslation(this.Position - new Microsoft.Xna.Framework.Vector3(0f, 1.5f, 0f));
    }

    internal void SendRespawn()
    {
        Lidgren.Network.NetOutgoingMessage message = this.gameServer.Server.CreateMessage();
        // The header byte is the literal 72, while Send receives MessageType.Respawn as its type
        // argument. The two are passed separately, so changing one does not change the other.
        message.Write((byte)72);
        message.Write(this.ItemIndex);
        // Goes to this player's Connection on channel 6, reliable and ordered. A null Connection
        // would make Send broadcast it instead.
        this.Send(MessageType.Respawn, message, Lidgren.Network.NetDeliveryMethod.ReliableOrdered, 6, this.Connection);
    }
}
