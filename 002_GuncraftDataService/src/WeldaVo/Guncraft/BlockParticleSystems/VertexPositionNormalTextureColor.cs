/*
 * Describes one vertex of position, normal, texture coordinate and colour for XNA vertex buffers.
 * The static constructor builds one VertexDeclaration shared by every vertex of this type. The
 * explicit IVertexType property hands that declaration to the graphics API, so it can read each
 * 48-byte vertex.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WeldaVo.Guncraft.BlockParticleSystems
{
    /// <summary>
    /// Vertex holding a position, a normal, a texture coordinate and a colour.
    /// </summary>
    [Serializable]
    [ImmutableObject(true)]
    internal struct VertexPositionNormalTextureColor : IVertexType
    {
        /// <summary>
        /// Byte stride of one vertex: 12 (position) + 12 (normal) + 8 (texture coordinate) + 16
        /// (colour) = 48, which equals the colour element's offset 32 plus its 16 bytes.
        /// </summary>
        internal const int Size = 48;

        private static readonly VertexDeclaration VertexDeclaration;

        internal Vector3 Position;
        internal Vector3 Normal;
        internal Vector2 TextureCoordinate;
        internal Vector4 Color;

        static VertexPositionNormalTextureColor()
        {
            // Each offset is a running byte sum of the preceding elements and follows the field
            // order below.
            VertexElement[] elements = new VertexElement[4];
            elements[0] = new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0);
            elements[1] = new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0);
            elements[2] = new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0);
            elements[3] = new VertexElement(32, VertexElementFormat.Vector4, VertexElementUsage.Color, 0);

            VertexDeclaration declaration = new VertexDeclaration(elements);
            declaration.Name = ResourceStrings.ResolveString(474072739);
            VertexDeclaration = declaration;
        }

        internal VertexPositionNormalTextureColor(Vector3 position, Vector3 normal, Vector2 textureCoordinate, Vector4 color)
        {
            Position = position;
            Normal = normal;
            TextureCoordinate = textureCoordinate;
            Color = color;
        }

        /// <summary>
        /// The implementation is explicit, so the shared declaration is reached only through the
        /// IVertexType interface, not as a struct member.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration
        {
            get { return VertexDeclaration; }
        }
    }
}
