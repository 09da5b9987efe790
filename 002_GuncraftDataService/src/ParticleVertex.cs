/*
 * Defines the per-vertex layout for particles: a packed 2D position, an offset, a normal, a color,
 * texture coordinates and a per-vertex scale, all described to the GPU by Declaration.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Linq;

#pragma warning disable CS1591,0693,0168,0162,0219

/// <summary>
/// Vertex format.
/// </summary>
internal struct ParticleVertex
{

    /// <summary>
    /// The vertex declaration.
    /// </summary>
    internal static readonly VertexDeclaration Declaration = new VertexDeclaration(new VertexElement[]
    {
        new VertexElement(0, VertexElementFormat.Short2, VertexElementUsage.Position, 0),
        new VertexElement(4, VertexElementFormat.Vector3, VertexElementUsage.Position, 1),
        new VertexElement(4*4, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
        new VertexElement(4*7, VertexElementFormat.Color, VertexElementUsage.Color, 0),
        new VertexElement(4*8, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
        new VertexElement(4*10, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 1),
    });

    /// <summary>
    /// Field order and sizes must match the byte offsets in Declaration, or the GPU reads the wrong
    /// bytes. Short2 takes bytes 0 to 3, the two Vector3s start at 4 and 16, Color at 28, Vector2
    /// at 32 and the Single scale at 40, making 44 bytes in all.
    /// </summary>
    internal Microsoft.Xna.Framework.Graphics.PackedVector.Short2 PackedPosition;
    internal Vector3 Offset;
    internal Vector3 Normal;
    internal Color Color;
    internal Vector2 TextureCoordinate;
    internal float Scale;

}

#pragma warning restore CS1591,0693,0168,0162,0219
