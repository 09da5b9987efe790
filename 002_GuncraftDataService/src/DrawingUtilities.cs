using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// A vertex type with position, two texture coordinates and an alpha value.
/// </summary>
internal struct OverlayVertex : IVertexType
{
    /// <summary>
    /// Position of the vertex
    /// </summary>
    private Vector3 position;

    /// <summary>
    /// Texture coordinates of the vertex
    /// </summary>
    private Vector2 texcoord;

    /// <summary>
    /// Second texture coordinates of the vertex
    /// </summary>
    private Vector2 tint;

    /// <summary>
    /// Alpha value of the vertex
    /// </summary>
    private float ao;

    /// <summary>
    /// The vertex elements of the OverlayVertex.
    /// </summary>
    internal static readonly VertexElement[] Elements =
    {
        new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0 ),
        new VertexElement( 12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0 ),
        new VertexElement( 20, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1 ),
        new VertexElement( 28, VertexElementFormat.Single, VertexElementUsage.Color, 0 )
    };

    /// <summary>
    /// The vertex declaration for the OverlayVertex, which is needed to pass this to a graphics device.
    /// </summary>
    internal static readonly VertexDeclaration Declaration = new VertexDeclaration(Elements);

    /// <summary>
    /// Initializes a new instance of OverlayVertex.
    /// </summary>
    /// <param name="position">Vertex position</param>
    /// <param name="texcoord">Texture coordinates</param>
    /// <param name="tint">Second texture coordinates</param>
    /// <param name="ao">Alpha value</param>
    internal OverlayVertex(Vector3 position, Vector2 texcoord, Vector2 tint, float ao)
    {
        this.position = position;
        this.texcoord = texcoord;
        this.tint = tint;
        this.ao = ao;
    }

    VertexDeclaration IVertexType.VertexDeclaration
    {
        get { return Declaration; }
    }

    /// <summary>
    /// Gets a string representation of this vertex.
    /// </summary>
    [Localizable(false)]
    public override string ToString()
    {
        return ResourceStrings.ResolveString(474075632) + this.position + ResourceStrings.ResolveString(474053498) + this.texcoord + ResourceStrings.ResolveString(474053498) + this.texcoord + ResourceStrings.ResolveString(474071202);
    }

    /// <summary>
    /// Gets the position of this vertex.
    /// </summary>
    internal Vector3 GetPosition()
    {
        return this.position;
    }

    internal void SetPosition(Vector3 value)
    {
        this.position = value;
    }

    /// <summary>
    /// Gets the texure coordinate of this vertex.
    /// </summary>
    internal Vector2 GetTextureCoordinate()
    {
        return this.texcoord;
    }

    internal void SetTextureCoordinate(Vector2 value)
    {
        this.texcoord = value;
    }

    /// <summary>
    /// Gets the second texture coordinate of this vertex.
    /// </summary>
    internal Vector2 GetTextureCoordinate2()
    {
        return this.tint;
    }

    internal void SetTextureCoordinate2(Vector2 value)
    {
        this.tint = value;
    }

    /// <summary>
    /// Gets the alpha value of this vertex.
    /// </summary>
    internal float GetAlpha()
    {
        return this.ao;
    }

    internal void SetAlpha(float value)
    {
        this.ao = value;
    }

    /// <summary>
    /// Gets the size of this declared vertex type.
    /// </summary>
    /// <returns>Size in bytes</returns>
    internal static int SizeInBytes()
    {
        return 32;
    }
}

internal sealed class RenderBatch
{
    internal uint Version;
    internal List<CounterSet> Entries = new List<CounterSet>();
}
