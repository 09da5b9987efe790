/*
 * Keeps the server's copy of one placed item or vehicle: its packed position and angles, team,
 * model, creator, driver, passengers and the spheres used for weapon hits. An item is built either
 * from a client message, whose first byte gives the type and whose remaining fields are read by
 * UpdateGameItem, or from explicit packed coordinates. Both constructors take hit zones from a
 * per-type table, except for graboid types, which get a chain of new spheres. Each UpdateGameItem
 * decodes the wire values to floats, drags the graboid chain after its head and refreshes the zone
 * buffer with the current network time. IsDirty compares the packed values with a snapshot taken
 * when it is set to false, and CreateUpdate copies those packed values out. Enter, EnterRace and
 * Exit change seat state and the player's OccupiedItem, then broadcast through the shared static
 * Send.
 */
using System;
using System.Collections.Generic;
using WeldaVo.Guncraft.model;
using WeldaVo.Guncraft.model.Items;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics.PackedVector;

namespace WeldaVo.Guncraft.Networking.PC
{
    /// <summary>
    /// XPos, YPos, ZPos, Position, the angle fields, most of the _previous snapshot fields and
    /// WeaponHitZones are inherited from ServerBaseItem; this class fills them in and reads them
    /// back.
    /// </summary>
    class ServerGameItem : ServerBaseItem
    {
        /// <summary>
        /// This table is indexed by the numeric value of ItemType, so its row order must match the
        /// enum: inserting or removing a row shifts every later type onto the wrong spheres. An
        /// empty row leaves that type with no hit zones. Sphere centres are offsets in the item's
        /// own space, so Position is not added here. Each Zone takes a collision part, a sphere and
        /// a per-zone factor.
        /// </summary>
        private static readonly Zone[][] _itemTypeHitZones = {
            new[]
            {
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(0.0f, 1.5f, -3.0f), 1.5f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(0.0f, 2.5f, -0.75f), 1.5f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(0.0f, 1.75f, 0.875f), 1.25f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(-1.5f, 1.75f, 0.875f), 1.0f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(1.5f, 1.75f, 0.875f), 1.0f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterTail, new BoundingSphere(new Vector3(0.0f, 1.75f, 2.5f), 0.5f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterTail, new BoundingSphere(new Vector3(0.0f, 1.75f, 3.25f), 0.5f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterTail, new BoundingSphere(new Vector3(0.0f, 1.75f, 4.0f), 0.5f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterTail, new BoundingSphere(new Vector3(0.0f, 2.0f, 5.25f), 1.0f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterTail, new BoundingSphere(new Vector3(0.0f, 3.75f, 5.75f), 0.75f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterTail, new BoundingSphere(new Vector3(0.0f, 0.5f, 5.5f), 0.5f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.5f, 0.25f, -0.4f), 0.25f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(-0.5f, 0.25f, -0.4f), 0.25f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.5f, 0.75f, -0.4f), 0.25f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(-0.5f, 0.75f, -0.4f), 0.25f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.5f, 1.25f, -0.4f), 0.25f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(-0.5f, 1.25f, -0.4f), 0.25f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.5f, 1.75f, -0.4f), 0.25f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(-0.5f, 1.75f, -0.4f), 0.25f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.0f, 0.25f, 0.0f), 0.25f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.0f, 0.75f, 0.0f), 0.25f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.0f, 1.25f, 0.0f), 0.25f), 1.0f),
            },
            new Zone[0],
            new Zone[0],
            new[]
            {
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.0f, 1.0f, 0.7f), 1.2f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.0f, 1.0f, -1.5f), 1.2f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.0f, 1.0f, 0.0f), 1.25f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.0f, 1.2f, -1.9f), 0.7f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_HoverDrone, new BoundingSphere(new Vector3(-0.65f, 0.25f, 0.65f), 0.65f), 1.0f),
                new Zone(CollisionPart.XYZ_HoverDrone, new BoundingSphere(new Vector3(-0.65f, 0.25f, -0.65f), 0.65f), 1.0f),
                new Zone(CollisionPart.XYZ_HoverDrone, new BoundingSphere(new Vector3(0.65f, 0.25f, -0.65f), 0.65f), 1.0f),
                new Zone(CollisionPart.XYZ_HoverDrone, new BoundingSphere(new Vector3(0.65f, 0.25f, 0.65f), 0.65f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.0f, 0.5f, 0.0f), 0.7f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.0f, 1.5f, 0.0f), 0.7f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0, 0.7f, 0), 0.3f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0, 1.3f, 0.3f), 0.7f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0, 1.3f, -0.3f), 0.7f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0.4f, 0.2f, 0), 0.45f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(-0.4f, 0.2f, 0), 0.45f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0, 0.2f, 0.4f), 0.45f), 1.0f),
                new Zone(CollisionPart.XYZ_Turret, new BoundingSphere(new Vector3(0, 0.2f, -0.4f), 0.45f), 1.0f),
            },
            new Zone[0],
            new Zone[0],
            new Zone[0],
            new[]
            {
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(0, 4f, 0), 4f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(0, 4f, 4f), 4f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(0, 4f, -4f), 4f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(0, 4f, 8f), 4f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(0, 4f, -8f), 4f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(0, 4f, -12f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(4f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-4f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(8f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-8f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(12f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-12f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(16f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-16f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(20f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-20f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(24f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-24f, 5f, -2f), 3f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(28f, 5f, -2f), 2f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-28f, 5f, -2f), 2f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_AIDrones, new BoundingSphere(new Vector3(0f, 0f, 0f), 0.375f), 1.5f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_AIDrones, new BoundingSphere(new Vector3(0f, 0.4f, 0f), 0.4f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(6f, 7f, -22f), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-6f, 7f, -22f), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(0f, 7f, -26f), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(6f, 7f, -17), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-6f, 7f, -17), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(6f, 7f, -12), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-6f, 7f, -12), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(6f, 7f, -7), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-6f, 7f, -7), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(6f, 7f, -2), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-6f, 7f, -2), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(6f, 7f, 3), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-6f, 7f, 3), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(6f, 7f, 8), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-6f, 7f, 8), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(6f, 7f, 13), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-6f, 7f, 13), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(6f, 7f, 18), 7f), 1.0f),
                new Zone(CollisionPart.XYZ_AC1337, new BoundingSphere(new Vector3(-6f, 7f, 18), 7f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2.0f),
                new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1.0f),
                new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.337714e-16f, 0.421263f, -2.798197e-08f), 0.46807f), 0.5f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2.0f),
                new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1.0f),
                new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.337714e-16f, 0.421263f, -2.798197e-08f), 0.46807f), 0.5f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2.0f),
                new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1.0f),
                new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.337714e-16f, 0.421263f, -2.798197e-08f), 0.46807f), 0.5f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_Head, new BoundingSphere(new Vector3(0.03918613f, 1.810218f, -0.1095416f), 0.4796547f), 2.0f),
                new Zone(CollisionPart.XYZ_Body, new BoundingSphere(new Vector3(0.01469715f, 1.164562f, -0.05484886f), 0.484451f), 1.0f),
                new Zone(CollisionPart.XYZ_Legs, new BoundingSphere(new Vector3(4.337714e-16f, 0.421263f, -2.798197e-08f), 0.46807f), 0.5f),
            },
            new Zone[0],
            new[]
            {
                new Zone(CollisionPart.XYZ_HoverbikeFront, new BoundingSphere(new Vector3(0.0f, 1.0f, -0.75f), 0.75f), 1.0f),
                new Zone(CollisionPart.XYZ_HoverbikeFront, new BoundingSphere(new Vector3(0.0f, 1.0f, -1.75f), 0.75f), 1.0f),
                new Zone(CollisionPart.XYZ_HoverbikeRear, new BoundingSphere(new Vector3(0.0f, 1.0f, 1.25f), 0.75f), 1.0f),
                new Zone(CollisionPart.XYZ_HoverbikeRear, new BoundingSphere(new Vector3(0.0f, 1.0f, 0.25f), 0.75f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_HoverbikeFront, new BoundingSphere(new Vector3(0.0f, 1.0f, -1.0f), 0.75f), 1.0f),
                new Zone(CollisionPart.XYZ_HoverbikeFront, new BoundingSphere(new Vector3(0.0f, 1.0f, -2.0f), 0.75f), 1.0f),
                new Zone(CollisionPart.XYZ_HoverbikeRear, new BoundingSphere(new Vector3(0.0f, 1.0f, 1.0f), 0.75f), 1.0f),
                new Zone(CollisionPart.XYZ_HoverbikeRear, new BoundingSphere(new Vector3(0.0f, 1.0f, 0.0f), 0.75f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(-1.25f, 1f, -2f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(-1.25f, 1f, -1f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(-1.25f, 1f, 0f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(-1.25f, 1f, 1f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(-1.25f, 1f, 2f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(0, 1f, -2f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(0, 1f, -1f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(0, 1f, 0f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(0, 1f, 1f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(0, 1f, 2f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(1.25f, 1f, -2f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(1.25f, 1f, -1f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(1.25f, 1f, 0f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(1.25f, 1f, 1f), 1f), 1.0f),
                new Zone(CollisionPart.XYZ_HelicopterBody, new BoundingSphere(new Vector3(1.25f, 1f, 2f), 1f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_Graboid, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1.0f), 1.0f),
                new Zone(CollisionPart.XYZ_Graboid, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1.0f), 1.0f),
                new Zone(CollisionPart.XYZ_Graboid, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1.0f), 1.0f),
                new Zone(CollisionPart.XYZ_Graboid, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1.0f), 1.0f),
            },
            new[]
            {
                new Zone(CollisionPart.XYZ_Graboid, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1.0f), 1.0f),
                new Zone(CollisionPart.XYZ_Graboid, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1.0f), 1.0f),
                new Zone(CollisionPart.XYZ_Graboid, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1.0f), 1.0f),
                new Zone(CollisionPart.XYZ_Graboid, new BoundingSphere(new Vector3(0.0f, 0.0f, 0.0f), 1.0f), 1.0f),
            },
            new Zone[0],
            new Zone[0],
        };

        /// <summary>
        /// This counter is shared by every item and advanced once per constructor, so ids follow
        /// creation order. Reset sets it back to zero. In an unchecked context it wraps from 32767
        /// to -32768.
        /// </summary>
        private static short _nextId;
        internal ItemType ItemType;
        internal short Id;
        internal byte ModelIndex;
        internal byte TeamByte;
        internal byte CreatorPlayerIndex;
        /// <summary>
        /// Starts as the creator, and each new driver replaces it. Exit does not reset it, so it
        /// keeps naming the last driver.
        /// </summary>
        internal byte ControllingPlayerIndex;
        /// <summary>
        /// Byte.MaxValue means the driver seat is empty, so a player with index 255 can never be
        /// recorded as the driver.
        /// </summary>
        internal byte CurrentOccupyingIndex = Byte.MaxValue;
        /// <summary>
        /// Holds passenger player indexes in entry order. Enter and EnterRace keep the count at or
        /// below ItemMaxPassengers for this type.
        /// </summary>
        internal List<byte> CurrentPassengers = new List<byte>();
        /// <summary>
        /// These two fields join the inherited _previous fields to form the snapshot that IsDirty
        /// compares against.
        /// </summary>
        private byte _previousModelIndex, _previousTeam;

        private readonly Server _server;
        /// <summary>
        /// This class never reads it; CreateUpdate only copies it into the outgoing update.
        /// </summary>
        internal bool Respawnable;

        /// <summary>
        /// Builds the item from a client message. The message must start with the item-type byte,
        /// followed by exactly the fields that UpdateGameItem reads.
        /// </summary>
        internal ServerGameItem(byte playerIndex, NetIncomingMessage msg, Server server)
        {
            // The id is taken before the hit zones are built because the graboid branch uses Id to
            // pick its chain length.
            Id = _nextId++;
            // creating player is controlling item at the beginning
            ControllingPlayerIndex = CreatorPlayerIndex = playerIndex;
            ItemType = (ItemType)msg.ReadByte();
            TeamByte = 0;

            // Graboid types skip the table. They get a chain of fresh spheres, all starting at the
            // local origin, with radius 1.0 for the boss and 0.5 for the mini. Each item owns its
            // own spheres, so UpdateGameItem can move them without affecting other items.
            if (ItemType == ItemType.XYZ_GraboidBoss || ItemType == ItemType.XYZ_MiniGraboid)
            {
                // The chain length varies with the id. For example, Id 6 gives 4 + 2 = 6 spheres
                // and Id 3 gives 7, so non-negative ids give 4 to 7. After the counter wraps to
                // negative values, C# remainders are zero or negative, which gives 1 to 4 spheres.
                int j = 4 + Id % 4;
                for (int i = 0; i < j; i++)
                    WeaponHitZones.Add(new Zone(CollisionPart.XYZ_Graboid, new BoundingSphere(Vector3.Zero, ItemType == ItemType.XYZ_GraboidBoss ? 1.0f : 0.5f), 1.0f));
            }
            else if ((byte)ItemType < _itemTypeHitZones.Length)
                WeaponHitZones.AddRange(_itemTypeHitZones[(byte)ItemType]);

            // This call must come after the zones exist, because it lays out the graboid chain. On
            // this first call, the jump from whatever Position held before counts as movement, so
            // the chain is stretched and clamped at once.
            UpdateGameItem(msg);

            _server = server;
        }
        /// <summary>
        /// Builds an item at given packed coordinates with all angles at zero and model 0. It reads
        /// no message.
        /// </summary>
        internal ServerGameItem(byte playerIndex, ushort posX, ushort posY, ushort posZ, ItemType type, Server server)
        {
            Id = _nextId++;
            // creating player is controlling item at the beginning
            ControllingPlayerIndex = CreatorPlayerIndex = playerIndex;
            ItemType = type;
            TeamByte = 0;

            XPos = posX;
            YPos = posY;
            ZPos = posZ;

            // This stores only the packed byte form of zero for the three angles; the float angle
            // fields are not set here.
            PackedOrientation = PackedElevation = PackedRoll = GunCraftShared.ConvertAngleToByte(0);

            // Each ushort is the bit pattern of a 16-bit half float, so precision falls as
            // distance grows. Between 1024 and 2048 the step is 1, so 1500.3 decodes as 1500. As in
            // UpdateGameItem, World.Center is added back to each decoded offset.
            Position = new Vector3(new HalfSingle { PackedValue = XPos }.ToSingle() + World.Center.X, new HalfSingle { PackedValue = YPos }.ToSingle() + World.Center.Y, new HalfSingle { PackedValue = ZPos}.ToSingle() + World.Center.Z);
            ModelIndex = 0;

            // Uses the same graboid chain rule and table lookup as the message constructor, so
            // both ways of creating an item end up with identical zone sets.
            if (ItemType == ItemType.XYZ_GraboidBoss || ItemType == ItemType.XYZ_MiniGraboid)
            {
                int j = 4 + Id % 4;
                for (int i = 0; i < j; i++)
                    WeaponHitZones.Add(new Zone(CollisionPart.XYZ_Graboid, new BoundingSphere(Vector3.Zero, ItemType == ItemType.XYZ_GraboidBoss ? 1.0f : 0.5f), 1.0f));
            }
            else if ((byte)ItemType < _itemTypeHitZones.Length)
                WeaponHitZones.AddRange(_itemTypeHitZones[(byte)ItemType]);

            // The zone buffer is refreshed directly with the current network time, because this
            // constructor does not go through UpdateGameItem.
            UpdateZoneBuffer((float)NetTime.Now);

            _server = server;
        }

        /// <summary>
        /// Reads fields in a fixed order: three ushort half-float coordinates, then orientation,
        /// elevation, roll, model and team as one byte each. The client must write them in exactly
        /// this order and with these sizes.
        /// </summary>
        internal void UpdateGameItem(NetIncomingMessage msg)
        {
            XPos = msg.ReadUInt16();
            YPos = msg.ReadUInt16();
            ZPos = msg.ReadUInt16();

            PackedOrientation = msg.ReadByte();
            PackedElevation = msg.ReadByte();
            PackedRoll = msg.ReadByte();
            ModelIndex = msg.ReadByte();
            TeamByte = msg.ReadByte();

            // The old position is kept so that the graboid branch below can compute how far the
            // head moved.
            Vector3 prevPos = Position;
            // Packed coordinates are offsets from World.Center, so the centre is added back to
            // each decoded half float.
            Position = new Vector3(new HalfSingle { PackedValue = XPos }.ToSingle() + World.Center.X, new HalfSingle { PackedValue = YPos }.ToSingle() + World.Center.Y, new HalfSingle { PackedValue = ZPos }.ToSingle() + World.Center.Z);
            Orientation = GunCraftShared.ConvertByteToAngle(PackedOrientation);
            Elevation = GunCraftShared.ConvertByteToAngle(PackedElevation);
            Roll = GunCraftShared.ConvertByteToAngle(PackedRoll);

            // Zone 0 is the head and follows Position with it. The other spheres are shifted by
            // the opposite of the movement, so they stay where they were in world space.
            if (ItemType == ItemType.XYZ_GraboidBoss || ItemType == ItemType.XYZ_MiniGraboid)
            {
                Vector3 movement = Position - prevPos;
                for (int i = 1; i < WeaponHitZones.Count; i++)
                    WeaponHitZones[i].BoundingSphere.Center -= movement;

                // This is the sphere radius; neighbouring centres may be at most two radii apart,
                // so the check compares squared distances against 4 * dist * dist to avoid a
                // square root.
                float dist = ItemType == ItemType.XYZ_GraboidBoss ? 1.0f : 0.5f;
                // The loop runs from the head toward the tail, so each sphere is clamped against a
                // neighbour that has already been fixed. For example, if a mini graboid head moves
                // 3 units along +X, sphere 1 sits 3 behind it and is pulled back to 1.0 behind.
                // Sphere 2 is then pulled to 1.0 behind sphere 1.
                for (int i = 1; i < WeaponHitZones.Count; i++)
                {
                    if (Vector3.DistanceSquared(WeaponHitZones[i - 1].BoundingSphere.Center, WeaponHitZones[i].BoundingSphere.Center) > 4 * dist * dist)
                    {
                        // The two centres here are always more than 2 * dist apart, so the
                        // direction vector is never zero before it is normalized.
                        Vector3 dir = Vector3.Normalize(WeaponHitZones[i].BoundingSphere.Center - WeaponHitZones[i - 1].BoundingSphere.Center);
                        Vector3 pos = WeaponHitZones[i - 1].BoundingSphere.Center + dir * 2 * dist;
                        // The sphere is rebuilt rather than only having its centre moved, which
                        // also sets its radius back to dist.
                        WeaponHitZones[i].BoundingSphere = new BoundingSphere(pos, dist);
                    }
                }
            }

            UpdateZoneBuffer((float)NetTime.Now);
        }
        /// <summary>
        /// Restarts id numbering at zero; items that already exist keep their ids.
        /// </summary>
        internal static void Reset()
        {
            _nextId = 0;
        }
        /// <summary>
        /// Compares the packed wire values, not the decoded floats, so changes too small to alter a
        /// packed value never make the item dirty.
        /// </summary>
        internal bool IsDirty
        {
            get
            {
                return (XPos != _previousXPos
                        || YPos != _previousYPos
                        || ZPos != _previousZPos
                        || PackedOrientation != _previousOrientation
                        || PackedElevation != _previousElevation
                        || ModelIndex != _previousModelIndex
                        || PackedRoll != _previousRoll
                        || TeamByte != _previousTeam);
            }
            // Setting it to false takes a snapshot of the current packed values, and later changes
            // are measured from that point. Setting it to true is refused because dirtiness can
            // only be derived from a change.
            set
            {
                if (value == true)
                {
                    throw new ArgumentException("Cannot set IsDirty to true - it is inferred from changed properties");
                }
                _previousXPos = XPos;
                _previousYPos = YPos;
                _previousZPos = ZPos;
                _previousElevation = PackedElevation;
                _previousOrientation = PackedOrientation;
                _previousRoll = PackedRoll;
                _previousModelIndex = ModelIndex;
                _previousTeam = TeamByte;
            }
        }
        /// <summary>
        /// Copies the current packed values, ids and flags into an update record. It does not clear
        /// IsDirty. The driver and passengers are not included; they travel only in the enter and
        /// exit messages.
        /// </summary>
        public ServerGameItems.ServerItemUpdate CreateUpdate()
        {
            var result = new ServerGameItems.ServerItemUpdate
            {
                Id = Id,
                ItemType = (byte)ItemType,
                CreatorIndex = CreatorPlayerIndex,
                ControllerIndex = ControllingPlayerIndex,
                XPos = XPos,
                YPos = YPos,
                ZPos = ZPos,
                Orientation = PackedOrientation,
                Elevation = PackedElevation,
                Roll = PackedRoll,
                Model = ModelIndex,
                Team = TeamByte,
                Respawnable = Respawnable,
            };
            return result;
        }
        /// <summary>
        /// With no connection, the message goes to every connection currently on the underlying
        /// Lidgren server. With a connection, it goes only to that client.
        /// </summary>
        private static void Send(PacketTypes packType, NetOutgoingMessage outmsg,
            NetDeliveryMethod netDeliveryMethod,
            Int32 sequence, Server server, NetConnection connection = null)
        {
            if (connection == null)
            {
                server.SendMessage(packType, outmsg, server.server.Connections, netDeliveryMethod, sequence);
            }
            else
            {
                server.SendMessage(packType, outmsg, connection, netDeliveryMethod, sequence);
            }
        }

        /// <summary>
        /// Broadcasts removal as the packet-type byte followed by the short id, reliably and in
        /// order on sequence channel 30.
        /// </summary>
        public void SendRemove()
        {
            Server.HostLogger.LogInfo("Sent ITEMREMOVE : " + Id);
            var outmsg = _server.server.CreateMessage();
            outmsg.Write((byte)PacketTypes.XYZ_ItemRemove);
            outmsg.Write(Id);
            Send(PacketTypes.XYZ_ItemRemove, outmsg, NetDeliveryMethod.ReliableOrdered, 30, _server);
        }

        /// <summary>
        /// A driver is accepted only when the seat is empty, and a passenger only while there is
        /// room. A request that fails either test changes nothing and sends nothing. On success,
        /// the player's OccupiedItem is set to this id before the broadcast.
        /// </summary>
        internal void Enter(byte playerIndex, bool passenger)
        {
            if (!passenger && CurrentOccupyingIndex == Byte.MaxValue)
            {
                CurrentOccupyingIndex = playerIndex;
                ControllingPlayerIndex = playerIndex;
                CurrentGame.Server.Game.Players[playerIndex].OccupiedItem = Id;
                SendEnter(playerIndex, passenger, null);
            }
            else if (passenger && CurrentPassengers.Count < GunCraftShared.ItemMaxPassengers(ItemType))
            {
                CurrentPassengers.Add(playerIndex);
                CurrentGame.Server.Game.Players[playerIndex].OccupiedItem = Id;
                SendEnter(playerIndex, passenger, null);
            }
        }
        /// <summary>
        /// Sends only when the item actually has a driver, for a driver entry, or has at least one
        /// passenger, for a passenger entry. It does not check that playerIndex holds that seat.
        /// Passing a connection sends to that client only.
        /// </summary>
        internal void SendEnter(byte playerIndex, bool passenger, NetConnection connection)
        {
            if ((CurrentOccupyingIndex != Byte.MaxValue && !passenger) || (CurrentPassengers.Count > 0 && passenger != false))
                Send(PacketTypes.XYZ_Enter, ComposeEnter(playerIndex, passenger), NetDeliveryMethod.ReliableOrdered, 14, _server, connection);
        }
        /// <summary>
        /// The message layout is: packet-type byte, short item id, player byte, passenger flag,
        /// item-type byte. Note that Lidgren writes the bool as a single bit.
        /// </summary>
        internal NetOutgoingMessage ComposeEnter(byte playerIndex, bool passenger)
        {
            NetOutgoingMessage outmsg = _server.server.CreateMessage();
            outmsg.Write((byte)PacketTypes.XYZ_Enter);
            outmsg.Write(Id);
            outmsg.Write(playerIndex);
            outmsg.Write(passenger);
            outmsg.Write((byte)ItemType);
            return outmsg;
        }
        /// <summary>
        /// Works like Enter, except that the current driver may enter the driver seat again. It
        /// also always broadcasts directly on channel 30 instead of going through SendEnter and its
        /// occupancy check.
        /// </summary>
        internal void EnterRace(byte playerIndex, bool passenger)
        {
            if (!passenger && (CurrentOccupyingIndex == Byte.MaxValue || CurrentOccupyingIndex == playerIndex))
            {
                CurrentOccupyingIndex = playerIndex;
                ControllingPlayerIndex = playerIndex;
                CurrentGame.Server.Game.Players[playerIndex].OccupiedItem = Id;
                Send(PacketTypes.XYZ_Enter, ComposeEnter(playerIndex, passenger), NetDeliveryMethod.ReliableOrdered, 30, _server);
            }
            else if (passenger && CurrentPassengers.Count < GunCraftShared.ItemMaxPassengers(ItemType))
            {
                CurrentPassengers.Add(playerIndex);
                CurrentGame.Server.Game.Players[playerIndex].OccupiedItem = Id;
                Send(PacketTypes.XYZ_Enter, ComposeEnter(playerIndex, passenger), NetDeliveryMethod.ReliableOrdered, 30, _server);
            }
        }

        /// <summary>
        /// The driver seat and the passenger list are checked separately, so a player found in both
        /// gets both cleared and one exit message for each. A player found in neither leaves the
        /// state unchanged and sends nothing.
        /// </summary>
        internal void Exit(byte playerIndex)
        {
            if (CurrentOccupyingIndex == playerIndex)
            {
                CurrentOccupyingIndex = Byte.MaxValue;
                CurrentGame.Server.Game.Players[playerIndex].OccupiedItem = -1;
                SendExit(Id, playerIndex, _server);
            }

            // Only the first matching passenger entry is removed.
            var passengerIndex = CurrentPassengers.IndexOf(playerIndex);
            if (passengerIndex != -1)
            {
                CurrentPassengers.RemoveAt(passengerIndex);
                CurrentGame.Server.Game.Players[playerIndex].OccupiedItem = -1;
                SendExit(Id, playerIndex, _server);
            }
        }

        /// <summary>
        /// The exit layout puts the player byte before the item id, which is the reverse of the
        /// enter message. Any reader of this message must keep that order.
        /// </summary>
        internal static void SendExit(short itemId, byte playerIndex, Server server)
        {
            var outmsg = server.server.CreateMessage();
            outmsg.Write((byte)PacketTypes.XYZ_Exit);
            outmsg.Write(playerIndex);
            outmsg.Write(itemId);
            Send(PacketTypes.XYZ_Exit, outmsg, NetDeliveryMethod.ReliableOrdered, 14, server);
        }

        /// <summary>
        /// XNA multiplies row vectors, so each new factor placed on the left is applied earlier.
        /// The final order is roll, then elevation, then yaw, then translation to Position.
        /// </summary>
        protected internal override Matrix GetWorldTransform()
        {
            Matrix transform = Matrix.CreateTranslation(Position);

            if (ItemType == ItemType.XYZ_GroundAIEnemy)
            {
                // For this type, the four values are used directly as the x, y, z and w components
                // of the quaternion. The team byte, converted as an angle, supplies w.
                float team = GunCraftShared.ConvertByteToAngle(TeamByte);

                Quaternion quaternion = new Quaternion(Elevation, Orientation, Roll, team);
                transform = Matrix.CreateFromQuaternion(quaternion) * transform;
            }
            else
            {
                // Graboids get no yaw, but they still receive the elevation rotation below.
                if (ItemType != ItemType.XYZ_GraboidBoss && ItemType != ItemType.XYZ_MiniGraboid)
                    transform = Matrix.CreateRotationY(Orientation) * transform;
                // The listed turret-like types skip the pitch rotation, so their hit zones turn
                // only about the vertical axis.
                if (ItemType != ItemType.XYZ_MannedTurret && ItemType != ItemType.XYZ_AC1337 && ItemType != ItemType.XYZ_Cannon && ItemType != ItemType.XYZ_Catapult && ItemType != ItemType.XYZ_AISAMSite && ItemType != ItemType.XYZ_AITurret)
                    transform = Matrix.CreateRotationX(-Elevation) * transform;
                // Only these three types roll. The roll factor is added last, so it is applied to
                // the zones before pitch and yaw.
                if (ItemType == ItemType.XYZ_PassengerBike || ItemType == ItemType.XYZ_Tank || ItemType == ItemType.XYZ_AttackBike)
                    transform = Matrix.CreateRotationZ(Roll) * transform;
            }

            return transform;
        }
    }
}
