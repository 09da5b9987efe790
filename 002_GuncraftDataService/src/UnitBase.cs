/*
 * An abstract scene object with six attribute fields, each paired with a protected maximum. It
 * reports no positions, and Render draws hitboxes from a new copy of the Primitives list using the
 * world matrix.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

abstract class UnitBase : SceneObject
{
    internal ushort Level;
    internal ushort Tier;
    internal ushort Rank;
    internal byte   Flags;
    internal byte   Facing;
    internal byte   Stance;
    protected ushort MaxLevel;
    protected ushort MaxTier;
    protected ushort MaxRank;
    protected byte   MaxFlags;
    protected byte   MaxFacing;
    protected byte   MaxStance;
    protected internal override List<Vector3> GetPositions() => null;
    internal               void                    Render             (float alpha) => SpatialIndex.DrawHitboxes(alpha, GetWorldMatrix(), new List<Hitbox>(Primitives));
}
