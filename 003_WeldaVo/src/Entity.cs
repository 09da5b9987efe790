/*
 * Keeps the server's copy of each movable object. An object is created either from a message or
 * from explicit coordinates, ReadState folds in later network updates, and GetWorldMatrix turns
 * the stored position and angles into a transform whose rotation steps depend on the kind. Each
 * object gets collision spheres from a per-kind table, except the two chained turret kinds, which
 * get a run of segment spheres that ReadState drags along behind the first one as the object
 * moves. SaveSnapshot records the current packed values and HasChanged compares against them, so a
 * caller saves after sending and checks before the next send; ToSnapshot copies the packed values
 * out. RequestControl, TryAcquire and ReleaseControl manage one driver seat and a bounded
 * passenger list, update the player's active vehicle in the match, and tell clients over reliable
 * ordered channels.
 */
using System;
using System.Collections.Generic;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;

/// <summary>
/// Per-object state built on the NetEntity base, whose packed fields (newX1, oldX1, newRot*, rot*),
/// decoded Position and collisionComponents list this class fills and reads; the Shapes table below is
/// shared by every instance and is looked up by the kind's byte value.
/// </summary>
internal sealed partial class Entity : NetEntity
{
    // Collision spheres for each kind, indexed by the kind's number
    private static readonly HitBox[][] Shapes = new[]
    {
        new[]
        {
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(0.0f, 1.5f, -3f), 1.5f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(0.0f, 2.5f, -0.75f), 1.5f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(0.0f, 1.75f, 0.875f), 1.25f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(-1.5f, 1.75f, 0.875f), 1.0f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(1.5f, 1.75f, 0.875f), 1.0f), 1.0f),

            new HitBox(HitSphereKind.Front,
                new BoundingSphere(new Vector3(0, 1.75f, 2.5f), 0.5f), 1.0f),
            new HitBox(HitSphereKind.Front,
                new BoundingSphere(new Vector3(0.0f, 1.75f, 3.25f), 0.5f), 1.0f),
            new HitBox(HitSphereKind.Front,
                new BoundingSphere(new Vector3(0.0f, 1.75f, 4.00f), 0.5f), 1.0f),
            new HitBox(HitSphereKind.Front,
                new BoundingSphere(new Vector3(0.0f, 2.0f, 5.25f), 1.0f), 1.0f),
            new HitBox(HitSphereKind.Front,
                new BoundingSphere(new Vector3(0.0f, 3.75f, 5.75f), 0.75f), 1.0f),
            new HitBox(HitSphereKind.Front,
                new BoundingSphere(new Vector3(0.0f, 0.5f, 5.5f), 0.5f), 1.0f)
        },
        new[]
        {
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0.5f, 0.25f, -0.4f), 0.25f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(-0.5f, 0.25f, -0.4f), 0.25f), 1.0f),

            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0.5f, 0.75f, -0.4f), 0.25f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(-0.5f, 0.75f, -0.4f), 0.25f), 1.0f),

            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0.5f, 1.25f, -0.4f), 0.25f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(-0.5f, 1.25f, -0.4f), 0.25f), 1.0f),

            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0.5f, 1.75f, -0.4f), 0.25f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(-0.5f, 1.75f, -0.4f), 0.25f), 1.0f),

            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0f, 0.25f, 0f), 0.25f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0f, 0.75f, 0f), 0.25f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0f, 1.25f, 0f), 0.25f), 1.0f)
        },
        new HitBox[0],
        new HitBox[0],
        new[]
        {
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0f, 1f, 0.7f), 1.2f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0, 1, -1.5f), 1.2f), 1.0f)
        },
        new[]
        {
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0, 1, 0), 1.25f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0, 1.2f, -1.9f), 0.7f), 1.0f)
        },
        new[]
        {
            new HitBox(HitSphereKind.Wheel,
                new BoundingSphere(new Vector3(-0.65f, 0.25f, 0.65f), 0.65f), 1.0f),
            new HitBox(HitSphereKind.Wheel,
                new BoundingSphere(new Vector3(-0.65f, 0.25f, -0.65f), 0.65f), 1.0f),
            new HitBox(HitSphereKind.Wheel,
                new BoundingSphere(new Vector3(0.65f, 0.25f, -0.65f), 0.65f), 1.0f),
            new HitBox(HitSphereKind.Wheel,
                new BoundingSphere(new Vector3(0.65f, 0.25f, 0.65f), 0.65f), 1.0f)
        },
        new[]
        {
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0, 0.5f, 0f), 0.7f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0, 1.5f, 0f), 0.7f), 1.0f)
        },
        new[]
        {
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0, 0.7f, 0), 0.3f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0, 1.3f, 0.3f), 0.7f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0, 1.3f, -0.3f), 0.7f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0.4f, 0.2f, 0), 0.45f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(-0.4f, 0.2f, 0), 0.45f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0, 0.2f, 0.4f), 0.45f), 1.0f),
            new HitBox(HitSphereKind.Part,
                new BoundingSphere(new Vector3(0, 0.2f, -0.4f), 0.45f), 1.0f)
        },
        new HitBox[0],
        new HitBox[0],
        new HitBox[0],
        new[]
        {
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(0, 4f, 0f), 4f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(0, 4f, 4f), 4f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(0, 4f, -4f), 4f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(0, 4f, 8f), 4f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(0, 4f, -8f), 4f), 1.0f),

            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(0f, 4f, -12f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(4f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-4f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(8f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-8f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(12f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-12f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(16f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-16f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(20f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-20f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(24f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-24f, 5f, -2f), 3f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(28f, 5f, -2f), 2f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-28f, 5f, -2f), 2f), 1.0f)
        },
        new[]
        {
            new HitBox(HitSphereKind.Mount,
                new BoundingSphere(new Vector3(0f, 0f, 0f), 0.375f), 1.5f)
        },

        new[]
        {
            new HitBox(HitSphereKind.Mount,
                new BoundingSphere(new Vector3(0f, 0.4f, 0f), 0.4f), 1.0f)
        },
        new[]
        {
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(6, 7, -22), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-6, 7, -22), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(0, 7, -26), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(6, 7, -17), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-6, 7, -17), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(6, 7, -12), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-6, 7, -12), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(6, 7, -7), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-6, 7, -7), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(6, 7, -2), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-6, 7, -2), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(6, 7, 3), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-6, 7, 3), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(6, 7, 8), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-6, 7, 8), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(6, 7, 13), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-6, 7, 13), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(6, 7, 18), 7f), 1.0f),
            new HitBox(HitSphereKind.Hull,
                new BoundingSphere(new Vector3(-6, 7, 18), 7f), 1.0f)
        },
        new[]
        {
            new HitBox(HitSphereKind.Head,
                new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Torso,
                new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs,
                new BoundingSphere(new Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f),
        },
        new[]
        {
            new HitBox(HitSphereKind.Head,
                 new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Torso,
                 new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs,
                 new BoundingSphere(new Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f),
        },
        new[]
        {
            new HitBox(HitSphereKind.Head,
                new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Torso,
                new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs,
                new BoundingSphere(new Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f),
        },
        new[]
        {
            new HitBox(HitSphereKind.Head,
                new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2f),
            new HitBox(HitSphereKind.Torso,
                new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1f),
            new HitBox(HitSphereKind.Legs,
                new BoundingSphere(new Vector3(4.337714E-16f, 0.421263f, -2.798197E-08f), 0.46807f), 0.5f),
        },
        new HitBox[0],
        new[]
        {
            new HitBox(HitSphereKind.Top,
                new BoundingSphere(new Vector3(0f, 1f, -0.75f), 0.75f), 1.0f),
            new HitBox(HitSphereKind.Top,
                new BoundingSphere(new Vector3(0f, 1f, -1.75f), 0.75f), 1.0f),
            new HitBox(HitSphereKind.Bottom,
                new BoundingSphere(new Vector3(0f, 1f, 1.25f), 0.75f), 1.0f),
            new HitBox(HitSphereKind.Bottom,
                new BoundingSphere(new Vector3(0f, 1f, 0.25f), 0.75f), 1.0f)
        },
        new[]
        {
            new HitBox(HitSphereKind.Top,
                new BoundingSphere(new Vector3(0, 1, -1.0f), 0.75f), 1.0f),
            new HitBox(HitSphereKind.Top,
                new BoundingSphere(new Vector3(0, 1, -2.0f), 0.75f), 1.0f),
            new HitBox(HitSphereKind.Bottom,
                new BoundingSphere(new Vector3(0, 1, 1f), 0.75f), 1.0f),
            new HitBox(HitSphereKind.Bottom,
                new BoundingSphere(new Vector3(0, 1, 0), 0.75f), 1.0f)
        },
        new[]
        {
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(-1.25f, 1, -2), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(-1.25f, 1, -1), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(-1.25f, 1, 0), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(-1.25f, 1, 1), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(-1.25f, 1, 2), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(0, 1, -2), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(0, 1, -1), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(0, 1, 0), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(0, 1, 1), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(0, 1, 2), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(1.25f, 1, -2), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(1.25f, 1, -1), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(1.25f, 1, 0), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(1.25f, 1, 1), 1f), 1.0f),
            new HitBox(HitSphereKind.Body,
                new BoundingSphere(new Vector3(1.25f, 1, 2), 1f), 1.0f),
        },
        new[]
        {
            new HitBox(HitSphereKind.Segment,
                new BoundingSphere(Vector3.Zero, 1f), 1.0f) ,
            new HitBox(HitSphereKind.Segment,
                new BoundingSphere(Vector3.Zero, 1f), 1.0f) ,
            new HitBox(HitSphereKind.Segment,
                new BoundingSphere(Vector3.Zero, 1f), 1.0f) ,
            new HitBox(HitSphereKind.Segment,
                new BoundingSphere(Vector3.Zero, 1f), 1.0f)
        },
        new[]
        {
            new HitBox(HitSphereKind.Segment,
                new BoundingSphere(Vector3.Zero, 1f), 1.0f) ,
            new HitBox(HitSphereKind.Segment,
                new BoundingSphere(Vector3.Zero, 1f), 1.0f) ,
            new HitBox(HitSphereKind.Segment,
                new BoundingSphere(Vector3.Zero, 1f), 1.0f) ,
            new HitBox(HitSphereKind.Segment,
                new BoundingSphere(Vector3.Zero, 1f), 1.0f)
        },
        new HitBox[0],
    };

    /// <summary>
    /// Shared counter for Id: each constructor takes the current value and then increments it, and
    /// ResetIds sets it back to zero, so Ids handed out after a reset start again from zero.
    /// </summary>
    private static short nextId;

    /// <summary>
    /// Selects the collision shape, the passenger limit and the rotation steps in GetWorldMatrix;
    /// its byte value indexes Shapes and is sent in control messages and snapshots.
    /// </summary>
    internal EffectSource Kind;

    /// <summary>
    /// Set once at construction; for the chained kinds it also fixes how many segment spheres the
    /// object gets.
    /// </summary>
    internal short Id;
    /// <summary>
    /// State and Turn are raw bytes taken from updates; ToSnapshot sends them as newHealth and
    /// newFuel, and for Windmill Turn is also decoded as an angle in GetWorldMatrix.
    /// </summary>
    internal byte State;
    internal byte Turn;
    /// <summary>
    /// Origin is set to the creating player and never changes in this class; Controller starts
    /// equal to it and follows whoever last took the driver seat, because ReleaseControl does not
    /// reset it.
    /// </summary>
    internal byte Origin, Controller;

    /// <summary>
    /// Values of State and Turn at the last SaveSnapshot, compared by HasChanged.
    /// </summary>
    private byte previousState;
    private byte previousTurn;

    /// <summary>
    /// Server used to create and send messages; it is assigned at the end of each constructor, so
    /// nothing earlier in construction can send.
    /// </summary>
    private readonly GameServer host;

    /// <summary>
    /// Copied into the snapshot's test flag; nothing in this class sets it.
    /// </summary>
    internal bool Reserved;
    /// <summary>
    /// Driver seat holder; 255 means the seat is empty, and every control method checks for that
    /// value before handing the seat out.
    /// </summary>
    internal byte Owner = 255;
    /// <summary>
    /// Player ids riding as passengers, kept below the limit AppState.GetRewardGroup returns for
    /// Kind by RequestControl and TryAcquire.
    /// </summary>
    internal List<byte> Queue = new List<byte>();

    /// <summary>
    /// Builds an object from a creation message: one kind byte, then the layout ReadState reads
    /// (three position ushorts, three angle bytes, State, Turn).
    /// </summary>
    internal Entity(byte newOwner, NetIncomingMessage message, GameServer game)
    {
        // Id must be set before the segment count below is worked out, since that count depends on
        // it.
        Id = nextId++;

        Controller = Origin = newOwner;

        // Read first because every later field of the message follows it; a value at or beyond
        // Shapes.Length gives the object no spheres.
        Kind = (EffectSource) message.ReadByte();
        // ReadState below overwrites this from the message.
        Turn = 0;

        //Chained kinds get a variable number of segments
        if (Kind == EffectSource.TurretHood || Kind == EffectSource.TurretSide)
        {
            // Chains get 4 to 7 segments depending on Id: Id 6 gives 4 + 2 = 6 segments and Id 8
            // gives 4. All start at the origin with radius 1 for TurretHood and 0.5 for
            // TurretSide.
            int segmentCount = 4 + (Id%4);
            for (int i = 0; i < segmentCount; i++)
            {
                collisionComponents.Add(new HitBox(
                    HitSphereKind.Segment,
                    new BoundingSphere(Vector3.Zero, Kind == EffectSource.TurretHood ? 1f : 0.5f), 1.0f));
            }
        }
        else if ((byte) Kind < Shapes.Length) collisionComponents.AddRange(Shapes[(byte) Kind]);

        // Spheres are added before the state is read because ReadState moves the segment chain by
        // the change in position and needs the list already filled.
        ReadState(message);
        host = game;
    }

    /// <summary>
    /// Builds an object at given packed coordinates, with all three angles zero and State zero,
    /// without reading a message.
    /// </summary>
    internal Entity(byte newOwner, ushort newX, ushort newY, ushort newZ, EffectSource kind, GameServer game)
    {
        Id = nextId++;

        Controller = Origin = newOwner;
        Kind = kind;
        Turn = 0;

        newX1 = newX;
        newY1 = newY;
        newZ1 = newZ;
        // All three packed angles hold the encoding of zero, so the object starts unrotated.
        newRotX = newRotY = newRotZ = AppState.EncodeAngle(0f);

        // Each coordinate is a 16-bit half-precision float offset from ChunkQueries.MapCenter.
        Position = new Vector3(new HalfSingle { PackedValue = newX1 }.ToSingle() + ChunkQueries.MapCenter.X,
            new HalfSingle { PackedValue = newY1 }.ToSingle() + ChunkQueries.MapCenter.Y, new HalfSingle { PackedValue = newZ1 }.ToSingle() + ChunkQueries.MapCenter.Z);
        State = 0;

        //Chained kinds get a variable number of segments
        if (Kind == EffectSource.TurretHood || Kind == EffectSource.TurretSide)
        {
            // Same segment setup as the message constructor, so the count again follows the Id
            // assigned just above.
            int segmentCount = 4 + (Id%4);
            for (int i = 0; i < segmentCount; i++)
            {
                collisionComponents.Add(new HitBox(
                    HitSphereKind.Segment,
                    new BoundingSphere(Vector3.Zero, Kind == EffectSource.TurretHood ? 1f : 0.5f), 1.0f));
            }
        }
        else if ((byte) Kind < Shapes.Length) collisionComponents.AddRange(Shapes[(byte) Kind]);

        // Passes the current network time to markUpdated, as ReadState does after each update.
        markUpdated((float) NetTime.Now);
        host = game;
    }

    /// <summary>
    /// Reads one update in fixed order and refreshes both the packed fields and the decoded
    /// position and angles; the caller must already have consumed anything that comes before the
    /// position in the message.
    /// </summary>
    internal void ReadState(NetIncomingMessage message)
    {
        // Coordinates stay in their raw 16-bit form here so snapshots and HasChanged can compare
        // and send them unchanged.
        newX1 = message.ReadUInt16();
        newY1 = message.ReadUInt16();
        newZ1 = message.ReadUInt16();

        newRotX = message.ReadByte();
        newRotY = message.ReadByte();
        newRotZ = message.ReadByte();

        State = message.ReadByte();
        Turn = message.ReadByte();

        // Kept so the chain code below can measure how far the object moved in this update.
        Vector3 previousPos = Position;
        // Decoded coordinates are offsets from ChunkQueries.MapCenter, so Position ends up in map
        // space.
        Position = new Vector3(new HalfSingle { PackedValue = newX1 }.ToSingle() + ChunkQueries.MapCenter.X,
            new HalfSingle { PackedValue = newY1 }.ToSingle() + ChunkQueries.MapCenter.Y,
            new HalfSingle { PackedValue = newZ1 }.ToSingle() + ChunkQueries.MapCenter.Z);

        // The first angle byte goes to rotZ, the second to rotX and the third to rotY;
        // GetWorldMatrix uses these names as they stand, turning about the Y axis by rotZ.
        rotZ = AppState.DecodeAngle(newRotX);
        rotX = AppState.DecodeAngle(newRotY);
        rotY = AppState.DecodeAngle(newRotZ);

        if (Kind == EffectSource.TurretHood || Kind == EffectSource.TurretSide)
        {
            // Movement since the previous update, applied in reverse to the trailing segments
            // below.
            Vector3 deltaPos = Position - previousPos; //calculate difference

            // Starts at index 1, so the first segment is never moved by this method; every later
            // segment is shifted back by the movement.
            for (int i = 1; i < collisionComponents.Count; i++)
            {
                collisionComponents[i].BoundingBSphere.Center = collisionComponents[i].BoundingBSphere.Center -
                                                                deltaPos;
            }

            Vector3 centerDelta;
            Vector3 newCenter;
            // Segment radius, matching the constructors; neighbouring centres may be up to two
            // radii apart before a segment is pulled in.
            float baseDistFromCenter = Kind == EffectSource.TurretHood ? 1.0f : 0.5f;
            // Runs front to back so each segment is pulled toward its already corrected
            // predecessor, and the whole chain settles in one pass.
            for (int i = 1; i < collisionComponents.Count; i++)
            {
                //Segments no further apart than twice the radius stay where they are
                if (Vector3.DistanceSquared(collisionComponents[i - 1].BoundingBSphere.Center,
                                            collisionComponents[i].BoundingBSphere.Center) <=
                    4*baseDistFromCenter*baseDistFromCenter) continue;

                // Only reached when neighbours are more than two radii apart, so the difference is
                // never zero and Normalize has a direction. With radius 1, centres 3 apart give a
                // squared distance of 9, which is above 4.
                centerDelta = Vector3.Normalize(collisionComponents[i].BoundingBSphere.Center -
                                                collisionComponents[i - 1].BoundingBSphere.Center);
                // Puts the segment exactly two radii from its predecessor along the same line, so
                // in that example it moves from 3 units away to 2.
                newCenter = collisionComponents[i - 1].BoundingBSphere.Center + (centerDelta*2*baseDistFromCenter);

                // A whole new sphere is assigned, which also resets the radius to the kind's
                // segment radius.
                collisionComponents[i].BoundingBSphere = new BoundingSphere(newCenter, baseDistFromCenter);
            }
        }

        // Stamps the update with the current network time.
        markUpdated((float) NetTime.Now);
    }

    /// <summary>
    /// Restarts Id numbering from zero for objects created afterwards.
    /// </summary>
    internal static void ResetIds()
    {
        nextId = 0;
    }

    /// <summary>
    /// Copies the current packed position, angles, State and Turn into the old fields so the next
    /// HasChanged call compares against this moment; only false is accepted, and a true argument
    /// throws before anything is copied.
    /// </summary>
    internal void SaveSnapshot(bool reset)
    {
        if (reset) throw new ArgumentException(StringTable.Lookup(-916699466));
        oldX1 = newX1;
        oldY1 = newY1;
        oldZ1 = newZ1;
        oldRotZ = newRotZ;
        oldRotY = newRotY;
        oldRotX = newRotX;
        previousTurn = Turn;
        previousState = State;
    }

    /// <summary>
    /// True when any packed value differs from the last SaveSnapshot. The comparison is on the
    /// packed ushorts and bytes, so a movement too small to change the packed form is not reported.
    /// </summary>
    internal bool HasChanged()
    {
        return newX1 != oldX1 || newY1 != oldY1 || newZ1 != oldZ1 || newRotY != oldRotY || newRotX != oldRotX ||
               State != previousState ||
               newRotZ != oldRotZ || Turn != previousTurn;
    }

    /// <summary>
    /// Copies the packed values out as they stand: Origin goes into owner, Controller into
    /// previousOwner, State into newHealth and Turn into newFuel.
    /// </summary>
    public Leaderboard.UnitSnapshot ToSnapshot()
    {
        return new Leaderboard.UnitSnapshot()
        {
            id = Id,
            type = (byte)Kind,
            owner = Origin,
            previousOwner = Controller,
            newX1 = newX1,
            newY1 = newY1,
            newZ1 = newZ1,
            newRotX = newRotX,
            newRotY = newRotY,
            newRotZ = newRotZ,
            newHealth = State,
            newFuel = Turn,
            test = Reserved
        };
    }

    /// <summary>
    /// Sends to one connection, or, when the recipient is null, to every connection of the game's
    /// server.
    /// </summary>
    private static void SendTo(MessageType packetType, NetOutgoingMessage toParty, NetDeliveryMethod method,
                               int channel, GameServer game, NetConnection recipient)
    {
        //Without a recipient the message goes to every connection

        if (recipient == null)
        {
            game.SendToConnections(packetType, toParty, game.Server.Connections,
                                   method, channel);
            return;
        }
        game.SendToConnection(packetType, toParty, recipient, method,
                              channel);
    }

    /// <summary>
    /// Seats a player and tells clients on channel 14. A driver request succeeds only when the seat
    /// is empty, and a passenger request only while the passenger list is below the kind's limit;
    /// any other request changes nothing and sends nothing.
    /// </summary>
    internal void RequestControl(byte playerID, bool isPassenger)
    {
        if (!isPassenger && Owner == 255)
        {
            Owner = playerID;
            Controller = playerID;
            GlobalState.Current.Match.players[playerID].PendingAckId = Id;
            // The null recipient makes Broadcast send to all clients.
            Broadcast(playerID, isPassenger, null);
            return;
        }

        if (isPassenger && Queue.Count < AppState.GetRewardGroup(Kind))
        {
            Queue.Add(playerID);
            GlobalState.Current.Match.players[playerID].PendingAckId = Id;
            Broadcast(playerID, isPassenger, null);
        }
    }

    /// <summary>
    /// Sends a control message only if the seat it describes is actually taken. Because &amp;&amp;
    /// binds tighter than ||, that means a held driver seat for a driver message, or a non-empty
    /// passenger list for a passenger message. A null recipient reaches every client; a connection
    /// reaches only that client.
    /// </summary>
    internal void Broadcast(byte playerID, bool isPassenger, NetConnection recipient)
    {
        if (Owner != 255 && !isPassenger || Queue.Count > 0 && isPassenger)
        {
            SendTo(MessageType.Enter, CreateControlMessage(playerID, isPassenger),
                   NetDeliveryMethod.ReliableOrdered, 14, host, recipient);
        }
    }

    /// <summary>
    /// Clients read the fields in this order: message type byte, Id, player id, passenger flag,
    /// kind byte.
    /// </summary>
    internal NetOutgoingMessage CreateControlMessage(byte playerID, bool isPassenger)
    {
        NetOutgoingMessage m = host.Server.CreateMessage();
        m.Write((byte) MessageType.Enter); //Packet type
        m.Write(Id);
        m.Write(playerID);
        m.Write(isPassenger);
        m.Write((byte) Kind);
        return m;
    }

    /// <summary>
    /// Like RequestControl, but it sends straight to all clients on channel 30 and also lets the
    /// current driver take the seat again, which resends the message. A driver request for a seat
    /// held by someone else fails both tests, so nothing happens.
    /// </summary>
    internal void TryAcquire(byte playerID, bool isPassenger)
    {
        if (!isPassenger)
        {
            if (Owner == 255 || Owner == playerID)
            {
                Owner = playerID;
                Controller = playerID;
                GlobalState.Current.Match.players[playerID].PendingAckId = Id;
                SendTo(MessageType.Enter, CreateControlMessage(playerID, isPassenger),
                       NetDeliveryMethod.ReliableOrdered, 30, host, null);
                return;
            }
        }

        if (isPassenger && Queue.Count < AppState.GetRewardGroup(Kind))
        {
            Queue.Add(playerID);
            GlobalState.Current.Match.players[playerID].PendingAckId = Id;
            SendTo(MessageType.Enter, CreateControlMessage(playerID, isPassenger),
                   NetDeliveryMethod.ReliableOrdered, 30, host, null);
        }
    }

    /// <summary>
    /// Checks the driver seat and the passenger list separately, so a player found in both is
    /// removed from both and two release messages go out. Controller is left unchanged and still
    /// names the last driver.
    /// </summary>
    internal void ReleaseControl(byte playerID)
    {
        if (Owner == playerID)
        {
            Owner = 255;
            GlobalState.Current.Match.players[playerID].PendingAckId = -1;
            SendRelease(Id, playerID, host);
        }
        // IndexOf finds only the first entry, so one call removes a single occurrence of the
        // player.
        int queueIndex = Queue.IndexOf(playerID);
        if (queueIndex != -1)
        {
            Queue.RemoveAt(queueIndex);
            GlobalState.Current.Match.players[playerID].PendingAckId = -1;
            SendRelease(Id, playerID, host);
        }
    }

    /// <summary>
    /// Tells every client on channel 14 that the player left the object; the player id is written
    /// before the object id, the reverse of the order in CreateControlMessage.
    /// </summary>
    internal static void SendRelease(short id, byte playerWhoIsLeaving, GameServer mainGame)
    {
        NetOutgoingMessage m = mainGame.Server.CreateMessage();
        m.Write((byte) MessageType.Exit); //Packet type
        m.Write(playerWhoIsLeaving);
        m.Write(id);

        SendTo(MessageType.Exit, m, NetDeliveryMethod.ReliableOrdered, 14, mainGame, null);
    }

    /// <summary>
    /// Builds the world transform from Position and the decoded angles. XNA matrices apply left to
    /// right, so each rotation multiplied on the left acts before those already in m, and the
    /// translation always comes last.
    /// </summary>
    protected internal override Matrix GetWorldMatrix()
    {
        Matrix m = Matrix.CreateTranslation(Position);
        switch (Kind)
        {
            case EffectSource.Windmill:
                {
                    // Windmill skips the steps below: Turn is decoded as an angle and, together
                    // with rotX, rotZ and rotY, fills the quaternion's four components directly
                    // before the translation is applied.
                    float angle = AppState.DecodeAngle(Turn);
                    Quaternion q = new Quaternion(rotX, rotZ, rotY, angle);
                    return Matrix.CreateFromQuaternion(q) * m;
                }
            // The chained kinds get no turn about Y but still fall through to the X step below.
            case EffectSource.TurretHood:
            case EffectSource.TurretSide:
                break;
            default:
                // Every other kind turns about Y by rotZ.
                m = Matrix.CreateRotationY(rotZ) * m;
                break;
        }
        switch (Kind)
        {
            // These kinds keep only the Y turn. All others also tilt about X by minus rotX,
            // applied before the Y turn; a Car, for example, ends up with RotZ(rotY) * RotX(-rotX)
            // * RotY(rotZ) * translation.
            case EffectSource.JeepTurret:
            case EffectSource.BattleShip:
            case EffectSource.FourWheelerTurret:
            case EffectSource.FourWheeler:
            case EffectSource.TankTurretMG:
            case EffectSource.TankTurret:
                break;
            default:
                m = Matrix.CreateRotationX(-rotX) * m;
                break;
        }
        // Only Swing, Chopper and Car roll about Z by rotY, and that roll is the first rotation
        // applied to the model.
        if (Kind == EffectSource.Swing || Kind == EffectSource.Chopper || Kind == EffectSource.Car)
            m = Matrix.CreateRotationZ(rotY) * m;
        return m;
    }
}
