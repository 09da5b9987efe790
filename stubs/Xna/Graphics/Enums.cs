// Part of the stand-in for the XNA Framework 4: the graphics enumerations used (XNA's values).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum PrimitiveType { TriangleList = 0 }
    public enum BufferUsage { None = 0, WriteOnly = 1 }
    public enum IndexElementSize { SixteenBits = 0, ThirtyTwoBits = 1 }
    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2, Stencil = 4 }
    public enum CullMode { None = 0, CullClockwiseFace = 1, CullCounterClockwiseFace = 2 }
    public enum FillMode { Solid = 0, WireFrame = 1 }
    public enum DepthFormat { None = 0, Depth16 = 1, Depth24 = 2, Depth24Stencil8 = 3 }
    public enum SurfaceFormat { Color = 0 }
    public enum RenderTargetUsage { DiscardContents = 0, PreserveContents = 1, PlatformContents = 2 }
    public enum VertexElementFormat { Single = 0, Vector2 = 1, Vector3 = 2, Vector4 = 3, Color = 4, Short2 = 6 }
    public enum VertexElementUsage { Position = 0, Color = 1, TextureCoordinate = 2, Normal = 3 }
    [Flags]
    public enum SpriteEffects { None = 0, FlipHorizontally = 1, FlipVertically = 2 }
    public enum SpriteSortMode { Deferred = 0, Immediate = 1, Texture = 2, BackToFront = 3, FrontToBack = 4 }
}
