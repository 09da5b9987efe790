/*
 * Keeps the server-side record of one networked creature or vehicle: its packed position and angle
 * bytes, its collision spheres, and which player holds its seat and which are waiting for one. An
 * instance is built either from an incoming message or from explicit coordinates, and ReadState
 * applies later updates. Each instance takes the next value of a static serial as its Slot, which
 * ResetSerial sets back to zero. RememberState stores a baseline that HasChanged compares against,
 * and ToSnapshot copies the same fields into an update record. The seat methods change Seat and
 * WaitingSeats, set the player's PendingAckId and send Enter or Exit messages through the shared
 * Send helper.
 */
using System;

using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics.PackedVector;

using Lidgren.Network;

internal sealed class MonsterActor : UnitBase {
    /// <summary>
    /// Collision templates indexed by the creature kind's byte value, filled once by the static
    /// constructor; kinds past the last index get no spheres from it.
    /// </summary>
    private static readonly Hitbox[][] HitboxTable;
    /// <summary>
    /// Shared by every instance: each constructor takes the current value as Slot and then
    /// increments it, so Slots follow creation order until ResetSerial returns it to zero.
    /// </summary>
    private static short NextSerial;
    internal CreatureKind Kind;
    internal short Slot;
    internal byte Stage;
    internal byte Angle;
    internal byte Group;
    internal byte Zone;
    /// <summary>
    /// LastStage and LastAngle hold the Stage and Angle values captured by RememberState, which
    /// HasChanged compares against.
    /// </summary>
    private byte LastStage;
    private byte LastAngle;
    private readonly GameHost2 Host;
    internal bool IsMarked;
    /// <summary>
    /// byte.MaxValue marks the driver seat as free; Claim and TryClaim test for it, and Release
    /// writes it back.
    /// </summary>
    internal byte Seat = byte.MaxValue;
    /// <summary>
    /// Player ids holding the extra seats; Claim and TryClaim cap its length at
    /// GameState2.GetVehicleSeatIndex(Kind).
    /// </summary>
    internal List<byte> WaitingSeats = new List<byte>();

    /// <summary>
    /// The message must start with the kind byte, followed by the layout ReadState expects. Kind is
    /// read before AddHitboxes, because that method chooses spheres by Kind. Host is assigned last,
    /// so it is still null while AddHitboxes and ReadState run.
    /// </summary>
    internal MonsterActor(byte group, NetIncomingMessage message, GameHost2 host)
    {
        this.Slot = MonsterActor.NextSerial++;
        this.Zone = this.Group = group;
        this.Kind = (CreatureKind)message.ReadByte();
        this.Angle = 0;
        this.AddHitboxes();
        this.ReadState(message);
        this.Host = host;
    }

    /// <summary>
    /// x, y and z are half-precision bit patterns, offset from WorldManager.WorldCenter, and are
    /// stored as Level, Tier and Rank just as ReadState stores them. All three angle bytes start at
    /// the encoding of zero, so the actor faces its default direction.
    /// </summary>
    internal MonsterActor(byte group, ushort x, ushort y, ushort z, CreatureKind kind, GameHost2 host)
    {
        this.Slot = MonsterActor.NextSerial++;
        this.Zone = this.Group = group;
        this.Kind = kind;
        this.Angle = 0;
        this.Level = x;
        this.Tier = y;
        this.Rank = z;
        this.Flags = this.Facing = this.Stance = GameState2.AngleToByte(0f);
        // Decodes each packed half back to a float and adds the world center, the same conversion
        // ReadState uses, so both constructors place the actor the same way.
        this.Position = new Vector3(new HalfSingle { PackedValue = this.Level }.ToSingle() + WorldManager.WorldCenter.X, new HalfSingle { PackedValue = this.Tier }.ToSingle() + WorldManager.WorldCenter.Y, new HalfSingle { PackedValue = this.Rank }.ToSingle() + WorldManager.WorldCenter.Z);
        this.Stage = 0;
        this.AddHitboxes();
        this.Render((float)NetTime.Now);
        this.Host = host;
    }

    /// <summary>
    /// The two graboid kinds get a chain of spheres at the origin, placed later by ReadState. Every
    /// other kind copies its template from HitboxTable.
    /// </summary>
    private void AddHitboxes()
    {
        if (this.Kind == CreatureKind.XYZ_GraboidBoss || this.Kind == CreatureKind.XYZ_MiniGraboid)
        {
            // The chain length depends on Slot, e.g. Slot 6 gives 4 + 2 = 6 spheres. C#'s
            // remainder keeps the sign, so a negative Slot gives 1 to 4 spheres.
            int count = 4 + this.Slot % 4;
            float radius = this.Kind == CreatureKind.XYZ_GraboidBoss ? 1f : 0.5f;
            for (int index = 0; index < count; ++index)
                this.Primitives.Add(new Hitbox((HitboxKind)12, new BoundingSphere(Vector3.Zero, radius), 1f));
        }
        else
        {
            // Casting through byte keeps only the low eight bits of the kind value, and the length
            // check below makes any index of 27 or more add nothing.
            int kindIndex = (int)(byte)this.Kind;
            if (kindIndex < MonsterActor.HitboxTable.Length)
                this.Primitives.AddRange(MonsterActor.HitboxTable[kindIndex]);
        }
    }

    /// <summary>
    /// Reads three UInt16 coordinates, then five bytes in this order: Flags, Facing, Stance, Stage,
    /// Angle. A sender must write the fields in exactly this order and with these widths.
    /// </summary>
    internal void ReadState(NetIncomingMessage message) {
        this.Level = message.ReadUInt16();
        this.Tier = message.ReadUInt16();
        this.Rank = message.ReadUInt16();
        this.Flags = message.ReadByte();
        this.Facing = message.ReadByte();
        this.Stance = message.ReadByte();
        this.Stage = message.ReadByte();
        this.Angle = message.ReadByte();
        // Saved before Position is overwritten, because the graboid chain uses the movement since
        // the previous update.
        Vector3 previousPosition = this.Position;
        this.Position = new Vector3(new HalfSingle
        {
            PackedValue = this.Level
        }.ToSingle() + WorldManager.WorldCenter.X, new HalfSingle
        {
            PackedValue = this.Tier
        }.ToSingle() + WorldManager.WorldCenter.Y, new HalfSingle
        {
            PackedValue = this.Rank
        }.ToSingle() + WorldManager.WorldCenter.Z);
        // Yaw, Scale and Alpha are the float forms of the three angle bytes, and GetWorldMatrix
        // builds its rotations from them.
        this.Yaw = GameState2.ByteToAngle(this.Flags);
        this.Scale = GameState2.ByteToAngle(this.Facing);
        this.Alpha = GameState2.ByteToAngle(this.Stance);
        if (this.Kind == CreatureKind.XYZ_GraboidBoss || this.Kind == CreatureKind.XYZ_MiniGraboid)
        {
            // Each sphere after the first is moved by minus the actor's movement. The first sphere
            // is never shifted, and the following loop places the trailing segments relative to
            // their predecessors.
            Vector3 offset = this.Position - previousPosition;
            for (int index = 1; index < this.Primitives.Count; ++index)
            {
                ref BoundingSphere sphere = ref this.Primitives[index].Sphere;

                sphere.Center = sphere.Center - offset;
            }
            float num = this.Kind == CreatureKind.XYZ_GraboidBoss ? 1f : 0.5f;
            // Keeps neighbouring segments at most two radii apart, one diameter. Example with
            // radius 1: predecessor at (0,0,0) and segment at (3,0,0) gives a squared distance of
            // 9, which is more than 4, so the segment is pulled to (2,0,0) along the line between
            // them. Segments already close enough are left where they are.
            for (int index = 1; index < this.Primitives.Count; ++index)
            {
                if ((double)Vector3.DistanceSquared(this.Primitives[index - 1].Sphere.Center, this.Primitives[index].Sphere.Center) > 4.0 * (double)num * (double)num)
                {
                    // The normalized direction is taken only after the distance test, so the two
                    // centers cannot coincide here and the direction is never a zero-length
                    // vector.
                    Vector3 direction = Vector3.Normalize(this.Primitives[index].Sphere.Center - this.Primitives[index - 1].Sphere.Center);
                    Vector3 position = this.Primitives[index - 1].Sphere.Center + direction * 2f * num;
                    this.Primitives[index].Sphere = new BoundingSphere(position, num);
                }
            }
        }
        // Render runs after the position, the angles and the chain are all up to date, using the
        // current network time.
        this.Render((float)NetTime.Now);
    }

    /// <summary>
    /// Builds HitboxTable once for the whole type. Each Hitbox gets a kind, a sphere in the actor's
    /// local space and a third numeric argument. Kinds with no collision shape get empty arrays, so
    /// AddHitboxes adds nothing for them.
    /// </summary>
    static MonsterActor()
    {
        Hitbox[] boxes0 = new Hitbox[11];
        boxes0[0] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(0.0f, 1.5f, -3f), 1.5f), 1f);
        boxes0[1] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(0.0f, 2.5f, -0.75f), 1.5f), 1f);
        boxes0[2] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(0.0f, 1.75f, 0.875f), 1.25f), 1f);
        boxes0[3] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(-1.5f, 1.75f, 0.875f), 1f), 1f);
        boxes0[4] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(1.5f, 1.75f, 0.875f), 1f), 1f);
        boxes0[5] = new Hitbox((HitboxKind)4, new BoundingSphere(new Vector3(0.0f, 1.75f, 2.5f), 0.5f), 1f);
        boxes0[6] = new Hitbox((HitboxKind)4, new BoundingSphere(new Vector3(0.0f, 1.75f, 3.25f), 0.5f), 1f);
        boxes0[7] = new Hitbox((HitboxKind)4, new BoundingSphere(new Vector3(0.0f, 1.75f, 4f), 0.5f), 1f);
        boxes0[8] = new Hitbox((HitboxKind)4, new BoundingSphere(new Vector3(0.0f, 2f, 5.25f), 1f), 1f);
        boxes0[9] = new Hitbox((HitboxKind)4, new BoundingSphere(new Vector3(0.0f, 3.75f, 5.75f), 0.75f), 1f);
        boxes0[10] = new Hitbox((HitboxKind)4, new BoundingSphere(new Vector3(0.0f, 0.5f, 5.5f), 0.5f), 1f);
        Hitbox[] boxes1 = new Hitbox[11];
        boxes1[0] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.5f, 0.25f, -0.4f), 0.25f), 1f);
        boxes1[1] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(-0.5f, 0.25f, -0.4f), 0.25f), 1f);
        boxes1[2] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.5f, 0.75f, -0.4f), 0.25f), 1f);
        boxes1[3] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(-0.5f, 0.75f, -0.4f), 0.25f), 1f);
        boxes1[4] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.5f, 1.25f, -0.4f), 0.25f), 1f);
        boxes1[5] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(-0.5f, 1.25f, -0.4f), 0.25f), 1f);
        boxes1[6] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.5f, 1.75f, -0.4f), 0.25f), 1f);
        boxes1[7] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(-0.5f, 1.75f, -0.4f), 0.25f), 1f);
        boxes1[8] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 0.25f, 0.0f), 0.25f), 1f);
        boxes1[9] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 0.75f, 0.0f), 0.25f), 1f);
        boxes1[10] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 1.25f, 0.0f), 0.25f), 1f);
        Hitbox[] boxes4 = new Hitbox[2];
        boxes4[0] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 1f, 0.7f), 1.2f), 1f);
        boxes4[1] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 1f, -1.5f), 1.2f), 1f);
        Hitbox[] boxes5 = new Hitbox[2];
        boxes5[0] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 1f, 0.0f), 1.25f), 1f);
        boxes5[1] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 1.2f, -1.9f), 0.7f), 1f);
        Hitbox[] boxes6 = new Hitbox[4];
        boxes6[0] = new Hitbox((HitboxKind)7, new BoundingSphere(new Vector3(-0.65f, 0.25f, 0.65f), 0.65f), 1f);
        boxes6[1] = new Hitbox((HitboxKind)7, new BoundingSphere(new Vector3(-0.65f, 0.25f, -0.65f), 0.65f), 1f);
        boxes6[2] = new Hitbox((HitboxKind)7, new BoundingSphere(new Vector3(0.65f, 0.25f, -0.65f), 0.65f), 1f);
        boxes6[3] = new Hitbox((HitboxKind)7, new BoundingSphere(new Vector3(0.65f, 0.25f, 0.65f), 0.65f), 1f);
        Hitbox[] boxes7 = new Hitbox[2];
        boxes7[0] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 0.5f, 0.0f), 0.7f), 1f);
        boxes7[1] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 1.5f, 0.0f), 0.7f), 1f);
        Hitbox[] boxes8 = new Hitbox[7];
        boxes8[0] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 0.7f, 0.0f), 0.3f), 1f);
        boxes8[1] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 1.3f, 0.3f), 0.7f), 1f);
        boxes8[2] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 1.3f, -0.3f), 0.7f), 1f);
        boxes8[3] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.4f, 0.2f, 0.0f), 0.45f), 1f);
        boxes8[4] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(-0.4f, 0.2f, 0.0f), 0.45f), 1f);
        boxes8[5] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 0.2f, 0.4f), 0.45f), 1f);
        boxes8[6] = new Hitbox((HitboxKind)5, new BoundingSphere(new Vector3(0.0f, 0.2f, -0.4f), 0.45f), 1f);
        // A row of radius-4 spheres along z at height 4, plus a line of smaller spheres along x at
        // height 5 and z = -2, running from -28 to 28 in steps of 4.
        Hitbox[] boxes12 = new Hitbox[20];
        boxes12[0] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(0.0f, 4f, 0.0f), 4f), 1f);
        boxes12[1] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(0.0f, 4f, 4f), 4f), 1f);
        boxes12[2] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(0.0f, 4f, -4f), 4f), 1f);
        boxes12[3] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(0.0f, 4f, 8f), 4f), 1f);
        boxes12[4] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(0.0f, 4f, -8f), 4f), 1f);
        boxes12[5] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(0.0f, 4f, -12f), 3f), 1f);
        boxes12[6] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(4f, 5f, -2f), 3f), 1f);
        boxes12[7] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-4f, 5f, -2f), 3f), 1f);
        boxes12[8] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(8f, 5f, -2f), 3f), 1f);
        boxes12[9] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-8f, 5f, -2f), 3f), 1f);
        boxes12[10] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(12f, 5f, -2f), 3f), 1f);
        boxes12[11] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-12f, 5f, -2f), 3f), 1f);
        boxes12[12] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(16f, 5f, -2f), 3f), 1f);
        boxes12[13] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-16f, 5f, -2f), 3f), 1f);
        boxes12[14] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(20f, 5f, -2f), 3f), 1f);
        boxes12[15] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-20f, 5f, -2f), 3f), 1f);
        boxes12[16] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(24f, 5f, -2f), 3f), 1f);
        boxes12[17] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-24f, 5f, -2f), 3f), 1f);
        boxes12[18] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(28f, 5f, -2f), 2f), 1f);
        boxes12[19] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-28f, 5f, -2f), 2f), 1f);
        Hitbox[] boxes13 = new Hitbox[1];
        boxes13[0] = new Hitbox((HitboxKind)9, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 0.375f), 1.5f);
        Hitbox[] boxes14 = new Hitbox[1];
        boxes14[0] = new Hitbox((HitboxKind)9, new BoundingSphere(new Vector3(0.0f, 0.4f, 0.0f), 0.4f), 1f);
        // Two parallel columns of radius-7 spheres at x = ±6, stepping 5 units along z from -22 to
        // 18, with one extra center sphere at z = -26.
        Hitbox[] boxes15 = new Hitbox[19];
        boxes15[0] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(6f, 7f, -22f), 7f), 1f);
        boxes15[1] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-6f, 7f, -22f), 7f), 1f);
        boxes15[2] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(0.0f, 7f, -26f), 7f), 1f);
        boxes15[3] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(6f, 7f, -17f), 7f), 1f);
        boxes15[4] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-6f, 7f, -17f), 7f), 1f);
        boxes15[5] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(6f, 7f, -12f), 7f), 1f);
        boxes15[6] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-6f, 7f, -12f), 7f), 1f);
        boxes15[7] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(6f, 7f, -7f), 7f), 1f);
        boxes15[8] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-6f, 7f, -7f), 7f), 1f);
        boxes15[9] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(6f, 7f, -2f), 7f), 1f);
        boxes15[10] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-6f, 7f, -2f), 7f), 1f);
        boxes15[11] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(6f, 7f, 3f), 7f), 1f);
        boxes15[12] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-6f, 7f, 3f), 7f), 1f);
        boxes15[13] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(6f, 7f, 8f), 7f), 1f);
        boxes15[14] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-6f, 7f, 8f), 7f), 1f);
        boxes15[15] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(6f, 7f, 13f), 7f), 1f);
        boxes15[16] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-6f, 7f, 13f), 7f), 1f);
        boxes15[17] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(6f, 7f, 18f), 7f), 1f);
        boxes15[18] = new Hitbox((HitboxKind)8, new BoundingSphere(new Vector3(-6f, 7f, 18f), 7f), 1f);
        // Entries 16 to 19 share the same three-sphere layout, stacked at about 1.8, 1.2 and 0.4
        // in y, with third arguments 2, 1 and 0.5.
        Hitbox[] boxes16 = new Hitbox[3];
        boxes16[0] = new Hitbox((HitboxKind)0, new BoundingSphere(new Vector3(3.918613E-02f, 1.810218f, -0.1095416f), 0.4796547f), 2f);
        boxes16[1] = new Hitbox((HitboxKind)1, new BoundingSphere(new Vector3(1.469715E-02f, 1.164562f, -5.484886E-02f), 0.484451f), 1f);
        boxes16[2] = new Hitbox((HitboxKind)2, new BoundingSphere(new Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f);
        Hitbox[] boxes17 = new Hitbox[3];
        boxes17[0] = new Hitbox((HitboxKind)0, new BoundingSphere(new Vector3(3.918613E-02f, 1.810218f, -0.1095416f), 0.4796547f), 2f);
        boxes17[1] = new Hitbox((HitboxKind)1, new BoundingSphere(new Vector3(1.469715E-02f, 1.164562f, -5.484886E-02f), 0.484451f), 1f);
        boxes17[2] = new Hitbox((HitboxKind)2, new BoundingSphere(new Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f);
        Hitbox[] boxes18 = new Hitbox[3];
        boxes18[0] = new Hitbox((HitboxKind)0, new BoundingSphere(new Vector3(3.918613E-02f, 1.810218f, -0.1095416f), 0.4796547f), 2f);
        boxes18[1] = new Hitbox((HitboxKind)1, new BoundingSphere(new Vector3(1.469715E-02f, 1.164562f, -5.484886E-02f), 0.484451f), 1f);
        boxes18[2] = new Hitbox((HitboxKind)2, new BoundingSphere(new Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f);
        Hitbox[] boxes19 = new Hitbox[3];
        boxes19[0] = new Hitbox((HitboxKind)0, new BoundingSphere(new Vector3(3.918613E-02f, 1.810218f, -0.1095416f), 0.4796547f), 2f);
        boxes19[1] = new Hitbox((HitboxKind)1, new BoundingSphere(new Vector3(1.469715E-02f, 1.164562f, -5.484886E-02f), 0.484451f), 1f);
        boxes19[2] = new Hitbox((HitboxKind)2, new BoundingSphere(new Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f);
        // The first two spheres use kind 10 and the last two kind 11, so one kind covers the
        // negative-z half and the other the positive-z half.
        Hitbox[] boxes21 = new Hitbox[4];
        boxes21[0] = new Hitbox((HitboxKind)10, new BoundingSphere(new Vector3(0.0f, 1f, -0.75f), 0.75f), 1f);
        boxes21[1] = new Hitbox((HitboxKind)10, new BoundingSphere(new Vector3(0.0f, 1f, -1.75f), 0.75f), 1f);
        boxes21[2] = new Hitbox((HitboxKind)11, new BoundingSphere(new Vector3(0.0f, 1f, 1.25f), 0.75f), 1f);
        boxes21[3] = new Hitbox((HitboxKind)11, new BoundingSphere(new Vector3(0.0f, 1f, 0.25f), 0.75f), 1f);
        Hitbox[] boxes22 = new Hitbox[4];
        boxes22[0] = new Hitbox((HitboxKind)10, new BoundingSphere(new Vector3(0.0f, 1f, -1f), 0.75f), 1f);
        boxes22[1] = new Hitbox((HitboxKind)10, new BoundingSphere(new Vector3(0.0f, 1f, -2f), 0.75f), 1f);
        boxes22[2] = new Hitbox((HitboxKind)11, new BoundingSphere(new Vector3(0.0f, 1f, 1f), 0.75f), 1f);
        boxes22[3] = new Hitbox((HitboxKind)11, new BoundingSphere(new Vector3(0.0f, 1f, 0.0f), 0.75f), 1f);
        // A 3 by 5 grid of radius-1 spheres at height 1, spaced 1.25 apart in x and 1 apart in z.
        Hitbox[] boxes23 = new Hitbox[15];
        boxes23[0] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(-1.25f, 1f, -2f), 1f), 1f);
        boxes23[1] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(-1.25f, 1f, -1f), 1f), 1f);
        boxes23[2] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(-1.25f, 1f, 0.0f), 1f), 1f);
        boxes23[3] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(-1.25f, 1f, 1f), 1f), 1f);
        boxes23[4] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(-1.25f, 1f, 2f), 1f), 1f);
        boxes23[5] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(0.0f, 1f, -2f), 1f), 1f);
        boxes23[6] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(0.0f, 1f, -1f), 1f), 1f);
        boxes23[7] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(0.0f, 1f, 0.0f), 1f), 1f);
        boxes23[8] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(0.0f, 1f, 1f), 1f), 1f);
        boxes23[9] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(0.0f, 1f, 2f), 1f), 1f);
        boxes23[10] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(1.25f, 1f, -2f), 1f), 1f);
        boxes23[11] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(1.25f, 1f, -1f), 1f), 1f);
        boxes23[12] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(1.25f, 1f, 0.0f), 1f), 1f);
        boxes23[13] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(1.25f, 1f, 1f), 1f), 1f);
        boxes23[14] = new Hitbox((HitboxKind)3, new BoundingSphere(new Vector3(1.25f, 1f, 2f), 1f), 1f);
        // Entries 24 and 25 hold four kind-12 radius-1 spheres at the origin, the same shape
        // AddHitboxes builds for the largest graboid chain.
        Hitbox[] boxes24 = new Hitbox[4];
        boxes24[0] = new Hitbox((HitboxKind)12, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1f), 1f);
        boxes24[1] = new Hitbox((HitboxKind)12, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1f), 1f);
        boxes24[2] = new Hitbox((HitboxKind)12, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1f), 1f);
        boxes24[3] = new Hitbox((HitboxKind)12, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1f), 1f);
        Hitbox[] boxes25 = new Hitbox[4];
        boxes25[0] = new Hitbox((HitboxKind)12, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1f), 1f);
        boxes25[1] = new Hitbox((HitboxKind)12, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1f), 1f);
        boxes25[2] = new Hitbox((HitboxKind)12, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1f), 1f);
        boxes25[3] = new Hitbox((HitboxKind)12, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1f), 1f);
        // The index is the creature kind's byte value, matching the lookup in AddHitboxes. There
        // are 27 slots, 0 to 26, and none of them is left null.
        Hitbox[][] table = new Hitbox[27][];
        table[0] = boxes0;
        table[1] = boxes1;
        table[2] = new Hitbox[0];
        table[3] = new Hitbox[0];
        table[4] = boxes4;
        table[5] = boxes5;
        table[6] = boxes6;
        table[7] = boxes7;
        table[8] = boxes8;
        table[9] = new Hitbox[0];
        table[10] = new Hitbox[0];
        table[11] = new Hitbox[0];
        table[12] = boxes12;
        table[13] = boxes13;
        table[14] = boxes14;
        table[15] = boxes15;
        table[16] = boxes16;
        table[17] = boxes17;
        table[18] = boxes18;
        table[19] = boxes19;
        table[20] = new Hitbox[0];
        table[21] = boxes21;
        table[22] = boxes22;
        table[23] = boxes23;
        table[24] = boxes24;
        table[25] = boxes25;
        table[26] = new Hitbox[0];
        MonsterActor.HitboxTable = table;
    }

    /// <summary>
    /// After this, the next actor built gets Slot 0 again, so Slots already handed out can be
    /// repeated.
    /// </summary>
    internal static void ResetSerial()
    {
        MonsterActor.NextSerial = (short)0;
    }

    /// <summary>
    /// A true argument throws before anything is stored. Otherwise the current position, the three
    /// angle bytes, Stage and Angle become the baseline for HasChanged.
    /// </summary>
    internal void RememberState(bool weakReferenceStateManager)
    {
        if (weakReferenceStateManager)
            throw new ArgumentException(ResourceStrings.ResolveString(474043966));
        this.MaxLevel = this.Level;
        this.MaxTier = this.Tier;
        this.MaxRank = this.Rank;
        this.MaxFacing = this.Facing;
        this.MaxFlags = this.Flags;
        this.MaxStance = this.Stance;
        this.LastStage = this.Stage;
        this.LastAngle = this.Angle;
    }

    /// <summary>
    /// Returns true if any of the eight fields stored by RememberState differs from its current
    /// value. All of the comparisons are exact byte or ushort equality.
    /// </summary>
    internal bool HasChanged()
    {
        if ((int)this.Level != (int)this.MaxLevel)
            return true;
        if ((int)this.Tier == (int)this.MaxTier)
            return (int)this.Rank != (int)this.MaxRank || (int)this.Flags != (int)this.MaxFlags || ((int)this.Facing != (int)this.MaxFacing || (int)this.Stage != (int)this.LastStage || (int)this.Stance != (int)this.MaxStance) || (int)this.Angle != (int)this.LastAngle;
        else
            return true;
    }

    /// <summary>
    /// Maps fields one to one: Slot becomes ItemId, Group becomes ItemSlot, Zone becomes ItemOwner,
    /// the packed coordinates become PosX, PosY and PosZ, the three angle bytes, Stage and Angle
    /// fill the remaining byte fields, and IsMarked becomes IsActive.
    /// </summary>
    public ItemUpdateRegistry.ItemUpdateData ToSnapshot()
    {
        return new ItemUpdateRegistry.ItemUpdateData() {
            ItemId = this.Slot,
            ItemKind = (byte)this.Kind,
            ItemSlot = this.Group,
            ItemOwner = this.Zone,
            PosX = this.Level,
            PosY = this.Tier,
            PosZ = this.Rank,
            Rotation = this.Flags,
            Durability = this.Facing,
            Ammo = this.Stance,
            Charge = this.Stage,
            Flags = this.Angle,
            IsActive = this.IsMarked
        };
    }

    /// <summary>
    /// A null recipient broadcasts to every connection of the originator's server, while a non-null
    /// recipient sends to that one connection only.
    /// </summary>
    private static void Send(MessageType type, NetOutgoingMessage msg, NetDeliveryMethod method, int channel, GameHost2 originator, NetConnection recipient)
    {
        if (recipient == null)
            originator.Broadcast(type, msg, originator.Server.Connections, method, channel);
        else
            originator.SendTo(type, msg, recipient, method, channel);
    }

    /// <summary>
    /// Logs the Slot, then broadcasts the ItemRemove type byte followed by the Slot as a short,
    /// reliably and in order on channel 30.
    /// </summary>
    public void SendRemoval()
    {
        GameHost2.Log.BufferInfo(ResourceStrings.ResolveString(474042752) + this.Slot);
        NetOutgoingMessage msg = this.Host.Server.CreateMessage();
        msg.Write((byte)MessageType.ItemRemove);
        msg.Write(this.Slot);
        MonsterActor.Send(MessageType.ItemRemove, msg, NetDeliveryMethod.ReliableOrdered, 30, this.Host, null);
    }

    /// <summary>
    /// A non-spectator takes the driver seat only while it is free, and that also sets Zone to the
    /// player. A spectator joins WaitingSeats only while it is shorter than the seat limit for
    /// Kind. In every other case the call returns without a change or a message.
    /// </summary>
    internal void Claim(byte kirId, bool spectator)
    {
        if (!spectator && this.Seat == byte.MaxValue)
        {
            this.Seat = kirId;
            this.Zone = kirId;
            // Points the player's PendingAckId at this actor's Slot; Release sets it back to -1.
            GameState.CurrentInput.roundManager.players[kirId].PendingAckId = this.Slot;
            this.NotifySeatChange(kirId, spectator, null);
        }
        else
        {
            // Nothing here checks for a duplicate entry, so a spectator id already in the list can
            // be added again.
            if (!spectator || this.WaitingSeats.Count >= GameState2.GetVehicleSeatIndex(this.Kind))
                return;
            this.WaitingSeats.Add(kirId);
            GameState.CurrentInput.roundManager.players[kirId].PendingAckId = this.Slot;
            this.NotifySeatChange(kirId, spectator, null);
        }
    }

    /// <summary>
    /// Sends only when there is something to report: a non-spectator with the driver seat taken, or
    /// a spectator with at least one waiting seat. The message goes on channel 14, to one
    /// connection or to all.
    /// </summary>
    internal void NotifySeatChange(byte kirId, bool spectator, NetConnection recipient)
    {
        if ((this.Seat == byte.MaxValue || spectator) && (this.WaitingSeats.Count <= 0 || !spectator))
            return;
        MonsterActor.Send(MessageType.Enter, this.BuildSeatMessage(kirId, spectator), NetDeliveryMethod.ReliableOrdered, 14, this.Host, recipient);
    }

    /// <summary>
    /// Layout: a leading byte 31, then Slot, the player id, the spectator flag and the kind byte.
    /// </summary>
    internal NetOutgoingMessage BuildSeatMessage(byte kirId, bool spectator)
    {
        NetOutgoingMessage msg = this.Host.Server.CreateMessage();
        msg.Write((byte)31);
        msg.Write(this.Slot);
        msg.Write(kirId);
        msg.Write(spectator);
        msg.Write((byte)this.Kind);
        return msg;
    }

    /// <summary>
    /// Unlike Claim, a player who already holds the driver seat can claim it again. This method
    /// also broadcasts straight away on channel 30 instead of going through NotifySeatChange on
    /// channel 14.
    /// </summary>
    internal void TryClaim(byte kirId, bool spectator)
    {
        if (!spectator && (this.Seat == byte.MaxValue || this.Seat == kirId))
        {
            this.Seat = kirId;
            this.Zone = kirId;
            GameState.CurrentInput.roundManager.players[kirId].PendingAckId = this.Slot;
            MonsterActor.Send(MessageType.Enter, this.BuildSeatMessage(kirId, spectator), NetDeliveryMethod.ReliableOrdered, 30, this.Host, null);
        }
        else
        {
            // Has the same guard as Claim: a non-spectator blocked from the driver seat, or a full
            // WaitingSeats list, ends the call silently.
            if (!spectator || this.WaitingSeats.Count >= GameState2.GetVehicleSeatIndex(this.Kind))
                return;
            this.WaitingSeats.Add(kirId);
            GameState.CurrentInput.roundManager.players[kirId].PendingAckId = this.Slot;
            MonsterActor.Send(MessageType.Enter, this.BuildSeatMessage(kirId, spectator), NetDeliveryMethod.ReliableOrdered, 30, this.Host, null);
        }
    }

    /// <summary>
    /// Frees the driver seat if this player holds it, then separately removes the player from
    /// WaitingSeats. If the player is in both, two Exit messages are sent. Zone is not reset, so it
    /// keeps the last driver.
    /// </summary>
    internal void Release(byte kirId)
    {
        if ((int)this.Seat == (int)kirId)
        {
            this.Seat = byte.MaxValue;
            GameState.CurrentInput.roundManager.players[kirId].PendingAckId = -1;
            MonsterActor.SendExit(this.Slot, kirId, this.Host);
        }
        // IndexOf finds only the first matching entry, so each call removes at most one waiting
        // entry for the player.
        int index = this.WaitingSeats.IndexOf(kirId);
        if (index == -1)
            return;
        this.WaitingSeats.RemoveAt(index);
        GameState.CurrentInput.roundManager.players[kirId].PendingAckId = -1;
        MonsterActor.SendExit(this.Slot, kirId, this.Host);
    }

    /// <summary>
    /// Layout: the Exit type byte, then the player id, then the actor id. This is the reverse of
    /// the order BuildSeatMessage uses, so a reader must parse the two messages differently. The
    /// message is broadcast on channel 14.
    /// </summary>
    internal static void SendExit(short gotId, byte kirId, GameHost2 core)
    {
        NetOutgoingMessage msg = core.Server.CreateMessage();
        msg.Write((byte)MessageType.Exit);
        msg.Write(kirId);
        msg.Write(gotId);
        MonsterActor.Send(MessageType.Exit, msg, NetDeliveryMethod.ReliableOrdered, 14, core, null);
    }

    /// <summary>
    /// XNA multiplies row vectors on the left, so the matrix on the left of each product is applied
    /// first. The full result is Z roll, then X pitch, then Y yaw, then the translation, and each
    /// kind leaves out some of these rotations.
    /// </summary>
    protected internal override Matrix GetWorldMatrix()
    {
        Matrix matrix = Matrix.CreateTranslation(this.Position);
        if (this.Kind == CreatureKind.XYZ_GroundAIEnemy)
            return Matrix.CreateFromQuaternion(new Quaternion(this.Scale, this.Yaw, this.Alpha, GameState2.ByteToAngle(this.Angle))) * matrix;
        // Graboid kinds get no yaw, but they still get the pitch below, since they are not in the
        // turret list.
        if (this.Kind != CreatureKind.XYZ_GraboidBoss && this.Kind != CreatureKind.XYZ_MiniGraboid)
            matrix = Matrix.CreateRotationY(this.Yaw) * matrix;
        // The listed turret-like kinds are only yawed and never pitched by -Scale.
        if (this.Kind != CreatureKind.XYZ_MannedTurret && this.Kind != CreatureKind.XYZ_AC1337 && (this.Kind != CreatureKind.XYZ_Cannon && this.Kind != CreatureKind.XYZ_Catapult) && (this.Kind != CreatureKind.XYZ_AISAMSite && this.Kind != CreatureKind.XYZ_AITurret))
            matrix = Matrix.CreateRotationX(-this.Scale) * matrix;
        // Only these three kinds get a roll from Alpha, applied before the pitch and yaw already
        // in the matrix.
        if (this.Kind == CreatureKind.XYZ_AttackBike || this.Kind == CreatureKind.XYZ_PassengerBike || this.Kind == CreatureKind.XYZ_Tank)
            matrix = Matrix.CreateRotationZ(this.Alpha) * matrix;
        return matrix;
    }
}
