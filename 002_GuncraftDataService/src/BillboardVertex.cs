/*
 * Defines a billboard vertex that carries a corner position, a texture coordinate, a size and a
 * center point to the GPU. A static constructor builds the element list and the VertexDeclaration
 * once. The IVertexType implementation hands that shared declaration to XNA when vertices are
 * drawn. Accessors read and write each field, and GetNormal and SetNormal work on the center
 * field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.ComponentModel;

/// <summary>
/// Sequential layout keeps the fields in declaration order: position, texCoord, size, center. That
/// order must match the byte offsets in the declaration.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
internal struct BillboardVertex : Microsoft.Xna.Framework.Graphics.IVertexType
{
	private Microsoft.Xna.Framework.Vector3 position;
	private Microsoft.Xna.Framework.Vector2 texCoord;
	private float size;
	private Microsoft.Xna.Framework.Vector3 center;
	internal static readonly Microsoft.Xna.Framework.Graphics.VertexElement[] Elements;
	internal static readonly Microsoft.Xna.Framework.Graphics.VertexDeclaration Declaration;

	internal BillboardVertex ( Microsoft.Xna.Framework.Vector3 position, Microsoft.Xna.Framework.Vector2 textureCoordinate, float halfDiameter, Microsoft.Xna.Framework.Vector3 center )
	{
		this.position = position;
		texCoord = textureCoordinate;
		size = halfDiameter;
		this.center = center;
	}

	static BillboardVertex ()
	{
		Microsoft.Xna.Framework.Graphics.VertexElement[] elements = new Microsoft.Xna.Framework.Graphics.VertexElement[ 4 ];
		// Each offset is the previous offset plus the previous element's size. A Vector3 is 12
		// bytes, so texCoord starts at 12; a Vector2 adds 8 for 20; a Single adds 4 for 24.
		elements[ 0 ] = new Microsoft.Xna.Framework.Graphics.VertexElement( 0, Microsoft.Xna.Framework.Graphics.VertexElementFormat.Vector3, Microsoft.Xna.Framework.Graphics.VertexElementUsage.Position, 0 );
		elements[ 1 ] = new Microsoft.Xna.Framework.Graphics.VertexElement( 12, Microsoft.Xna.Framework.Graphics.VertexElementFormat.Vector2, Microsoft.Xna.Framework.Graphics.VertexElementUsage.TextureCoordinate, 0 );
		// The size and center values reach the shader as Color usage indexes 0 and 1, so shader
		// inputs must bind to those semantics.
		elements[ 2 ] = new Microsoft.Xna.Framework.Graphics.VertexElement( 20, Microsoft.Xna.Framework.Graphics.VertexElementFormat.Single, Microsoft.Xna.Framework.Graphics.VertexElementUsage.Color, 0 );
		elements[ 3 ] = new Microsoft.Xna.Framework.Graphics.VertexElement( 24, Microsoft.Xna.Framework.Graphics.VertexElementFormat.Vector3, Microsoft.Xna.Framework.Graphics.VertexElementUsage.Color, 1 );
		Elements = elements;
		Declaration = new Microsoft.Xna.Framework.Graphics.VertexDeclaration( Elements );
	}

	Microsoft.Xna.Framework.Graphics.VertexDeclaration Microsoft.Xna.Framework.Graphics.IVertexType.VertexDeclaration
	{
		get
		{
			// Returns the same declaration object for every vertex instead of building a new one.
			return Declaration;
		}
	}

	[System.ComponentModel.Localizable( false )]
	public override string ToString ()
	{
		// Builds text from position and texCoord, joined by resource strings resolved from the
		// given numeric ids.
		return ResourceStrings.ResolveString( 474075632 ) + position + ResourceStrings.ResolveString( 474053498 ) + texCoord + ResourceStrings.ResolveString( 474053498 ) + texCoord + ResourceStrings.ResolveString( 474071202 );
	}

	internal Microsoft.Xna.Framework.Vector3 GetPosition ()
	{
		return position;
	}

	internal void SetPosition ( Microsoft.Xna.Framework.Vector3 value )
	{
		position = value;
	}

	internal Microsoft.Xna.Framework.Vector2 GetTexCoord ()
	{
		return texCoord;
	}

	internal void SetTexCoord ( Microsoft.Xna.Framework.Vector2 value )
	{
		texCoord = value;
	}

	internal Microsoft.Xna.Framework.Vector3 GetNormal ()
	{
		return center;
	}

	internal void SetNormal ( Microsoft.Xna.Framework.Vector3 value )
	{
		center = value;
	}

	internal float GetSize ()
	{
		return size;
	}

	internal void SetSize ( float value )
	{
		size = value;
	}

	// The chunk mesh builder passes the block colour as the fourth value (center).
	internal Microsoft.Xna.Framework.Vector3 GetColor ()
	{
		return center;
	}

	internal static int GetVertexSize ()
	{
		return 36;
	}
}
