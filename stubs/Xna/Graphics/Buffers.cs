// Part of the stand-in for the XNA Framework 4: vertex and index buffers that keep their data, and vertex formats.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public interface IVertexType
    {
        VertexDeclaration VertexDeclaration { get; }
    }

    public struct VertexElement
    {
        public VertexElement(int offset, VertexElementFormat elementFormat, VertexElementUsage elementUsage, int usageIndex) : this()
        {
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementUsage = elementUsage;
        }

        public int Offset { get; set; }
        public VertexElementFormat VertexElementFormat { get; set; }
        public VertexElementUsage VertexElementUsage { get; set; }

        internal int Size
        {
            get
            {
                switch (VertexElementFormat)
                {
                    case VertexElementFormat.Vector2: return 8;
                    case VertexElementFormat.Vector3: return 12;
                    case VertexElementFormat.Vector4: return 16;
                    default: return 4;
                }
            }
        }
    }

    public class VertexDeclaration : GraphicsResource
    {
        readonly VertexElement[] elements;

        // The stride is the end of the last element.
        public VertexDeclaration(params VertexElement[] elements)
        {
            this.elements = (VertexElement[])elements.Clone();
            foreach (VertexElement e in elements)
                VertexStride = Math.Max(VertexStride, e.Offset + e.Size);
        }

        public VertexDeclaration(int vertexStride, params VertexElement[] elements)
        {
            this.elements = (VertexElement[])elements.Clone();
            VertexStride = vertexStride;
        }

        public int VertexStride { get; private set; }

        internal static VertexDeclaration FromType(Type vertexType)
        {
            return ((IVertexType)Activator.CreateInstance(vertexType)).VertexDeclaration;
        }
    }

    public class VertexBuffer : GraphicsResource
    {
        readonly byte[] data;

        public VertexBuffer(GraphicsDevice graphicsDevice, Type vertexType, int vertexCount, BufferUsage usage)
            : this(graphicsDevice, VertexDeclaration.FromType(vertexType), vertexCount, usage) { }

        public VertexBuffer(GraphicsDevice graphicsDevice, VertexDeclaration vertexDeclaration, int vertexCount, BufferUsage usage)
        {
            GraphicsDevice = graphicsDevice;
            VertexDeclaration = vertexDeclaration;
            VertexCount = vertexCount;
            BufferUsage = usage;
            data = new byte[vertexCount * vertexDeclaration.VertexStride];
        }

        public VertexDeclaration VertexDeclaration { get; private set; }
        public int VertexCount { get; private set; }
        public BufferUsage BufferUsage { get; private set; }

        public void SetData<T>(T[] data) where T : struct { SetData(data, 0, data.Length); }
        public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct { RawData.Write(this.data, 0, data, startIndex, elementCount); }
        public void GetData<T>(T[] data) where T : struct { GetData(data, 0, data.Length); }
        public void GetData<T>(T[] data, int startIndex, int elementCount) where T : struct { RawData.Read(this.data, 0, data, startIndex, elementCount); }
    }

    public class IndexBuffer : GraphicsResource
    {
        readonly byte[] data;

        public IndexBuffer(GraphicsDevice graphicsDevice, IndexElementSize indexElementSize, int indexCount, BufferUsage usage)
        {
            GraphicsDevice = graphicsDevice;
            IndexElementSize = indexElementSize;
            IndexCount = indexCount;
            BufferUsage = usage;
            data = new byte[indexCount * (indexElementSize == IndexElementSize.SixteenBits ? 2 : 4)];
        }

        public IndexElementSize IndexElementSize { get; private set; }
        public int IndexCount { get; private set; }
        public BufferUsage BufferUsage { get; private set; }

        public void SetData<T>(T[] data) where T : struct { SetData(data, 0, data.Length); }
        public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct { RawData.Write(this.data, 0, data, startIndex, elementCount); }
        public void GetData<T>(T[] data) where T : struct { GetData(data, 0, data.Length); }
        public void GetData<T>(T[] data, int startIndex, int elementCount) where T : struct { RawData.Read(this.data, 0, data, startIndex, elementCount); }
    }

    [Serializable]
    public struct VertexPositionColor : IVertexType
    {
        public Vector3 Position;
        public Color Color;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0));

        public VertexPositionColor(Vector3 position, Color color) { Position = position; Color = color; }

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }

    [Serializable]
    public struct VertexPositionColorTexture : IVertexType
    {
        public Vector3 Position;
        public Color Color;
        public Vector2 TextureCoordinate;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0),
            new VertexElement(16, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

        public VertexPositionColorTexture(Vector3 position, Color color, Vector2 textureCoordinate)
        {
            Position = position;
            Color = color;
            TextureCoordinate = textureCoordinate;
        }

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }

    [Serializable]
    public struct VertexPositionTexture : IVertexType
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;

        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0));

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate) { Position = position; TextureCoordinate = textureCoordinate; }

        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }
    }
}
