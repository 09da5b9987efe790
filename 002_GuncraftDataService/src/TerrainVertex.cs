/*
 * Terrain vertex layout: a position, a two-float texture coordinate and an extra float in a second
 * texture channel. The static declaration describes these 24 bytes for the graphics device.
 * Getters and setters expose each field, because the struct's fields are private.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

struct TerrainVertex : IVertexType
{
    Vector3 Position;
    Vector2 TextureCoordinateRG;
    float TextureCoordinateB;

    internal static readonly VertexElement[] elements;
    internal static readonly VertexDeclaration declaration;
    internal TerrainVertex(Vector3 pos, Vector2 txt, float txt2)
    {
        this.Position = pos;
        this.TextureCoordinateRG = txt;
        this.TextureCoordinateB = txt2;
    }

    internal TerrainVertex(Vector3 pos, Vector3 nor, float txt2, Vector2 txt)
    {
        this.Position = pos;
        this.TextureCoordinateRG = txt;
        this.TextureCoordinateB = txt2;
    }



    VertexDeclaration IVertexType.VertexDeclaration
    {
        get { return declaration; }
    }

    [Localizable(false)]
    public override string ToString()
    {
        return "{{Position:" + Position + " TextureCoordinateRG:" + TextureCoordinateRG + " TextureCoordinateB:" + TextureCoordinateB;
    }

    internal Vector3 GetPosition()
    {
        return this.Position;
    }
    internal void SetPosition(Vector3 pos)
    {
        this.Position = pos;
    }

    internal Vector2 GetTextureCoordinate()
    {
        return this.TextureCoordinateRG;
    }
    internal void SetTextureCoordinate(Vector2 nor)
    {
        this.TextureCoordinateRG = nor;
    }

    internal float GetExtraCoordinate()
    {
        return this.TextureCoordinateB;
    }
    internal void SetExtraCoordinate(float color)
    {
        this.TextureCoordinateB = color;
    }

    /// <summary>
    /// 3 + 2 + 1 floats of 4 bytes each gives 24, which matches the element offsets.
    /// </summary>
    internal static int GetStride()
    {
        return 6 * 4;
    }


    static TerrainVertex()
    {
        // Offsets 0, 12 and 20 follow the field sizes. The single float uses texture coordinate
        // usage index 1, so it does not clash with the pair at index 0.
        elements = new VertexElement[]{
			new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
			new VertexElement (12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement (20, VertexElementFormat.Single, VertexElementUsage.TextureCoordinate, 1)};

        declaration = new VertexDeclaration(elements);
    }

}
