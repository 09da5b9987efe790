/*
 * Declares two plain value structs. PartStats holds a float position and an integer size.
 * NetworkState is one unit in an ItemUpdate message: id, packed position, three angle bytes, state
 * and weapon type.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;
using System.ServiceModel;
using System.ServiceModel.Description;

internal struct PartStats
{
    internal float X;
    internal float Y;
    internal int Width;
    internal int Height;
}
internal struct NetworkState
{
    internal short ObjectId;
    internal ushort PackedX;
    internal ushort PackedY;
    internal ushort PackedZ;
    internal byte AngleX;
    internal byte AngleY;
    internal byte AngleZ;
    internal byte State;
    internal byte WeaponType;
}
