/*
 * Declares two plain value structs. PartStats holds a float position and an integer size.
 * NetworkState packs angle, speed, lifetime, damage, RGBA color bytes and a flags byte into small
 * integer fields.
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
    internal short Angle;
    internal ushort Speed;
    internal ushort Lifetime;
    internal ushort Damage;
    internal byte Red;
    internal byte Green;
    internal byte Blue;
    internal byte Alpha;
    internal byte Flags;
}
