/*
 * Declares two plain value structs. PartStats holds a weapon part's stat: base value, multiplier,
 * step and highest level.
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
    internal float BaseValue;
    internal float Multiplier;
    internal int Step;
    internal int MaxLevel;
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
