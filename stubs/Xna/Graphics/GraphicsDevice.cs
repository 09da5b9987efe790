// Part of the stand-in for the XNA Framework 4: the graphics device, which keeps its state and draws nothing.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        public GraphicsDevice GraphicsDevice { get; internal set; }
        public string Name { get; set; }
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public sealed class DisplayMode
    {
        internal DisplayMode(int width, int height) { Width = width; Height = height; }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public sealed class GraphicsAdapter
    {
        static readonly GraphicsAdapter defaultAdapter = new GraphicsAdapter();

        public static GraphicsAdapter DefaultAdapter { get { return defaultAdapter; } }

        // The primary screen's size.
        public DisplayMode CurrentDisplayMode
        {
            get
            {
                System.Drawing.Rectangle r = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                return new DisplayMode(r.Width, r.Height);
            }
        }
    }

    public class PresentationParameters
    {
        public PresentationParameters()
        {
            BackBufferWidth = 800;
            BackBufferHeight = 480;
            BackBufferFormat = SurfaceFormat.Color;
            DepthStencilFormat = DepthFormat.Depth24;
        }

        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public DepthFormat DepthStencilFormat { get; set; }
        public int MultiSampleCount { get; set; }
        public bool IsFullScreen { get; set; }
        public Rectangle Bounds { get { return new Rectangle(0, 0, BackBufferWidth, BackBufferHeight); } }
    }

    [Serializable]
    public struct Viewport
    {
        public Viewport(int x, int y, int width, int height) : this()
        {
            X = x; Y = y; Width = width; Height = height;
        }

        public Viewport(Rectangle bounds) : this(bounds.X, bounds.Y, bounds.Width, bounds.Height) { }

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public Rectangle Bounds
        {
            get { return new Rectangle(X, Y, Width, Height); }
            set { X = value.X; Y = value.Y; Width = value.Width; Height = value.Height; }
        }
    }

    public sealed class BlendState : GraphicsResource
    {
        public static readonly BlendState Additive = new BlendState { Name = "BlendState.Additive" };
        public static readonly BlendState AlphaBlend = new BlendState { Name = "BlendState.AlphaBlend" };
        public static readonly BlendState NonPremultiplied = new BlendState { Name = "BlendState.NonPremultiplied" };
        public static readonly BlendState Opaque = new BlendState { Name = "BlendState.Opaque" };
    }

    public sealed class DepthStencilState : GraphicsResource
    {
        public static readonly DepthStencilState Default = new DepthStencilState { Name = "DepthStencilState.Default" };
        public static readonly DepthStencilState DepthRead = new DepthStencilState { Name = "DepthStencilState.DepthRead" };
        public static readonly DepthStencilState None = new DepthStencilState { Name = "DepthStencilState.None" };
    }

    public sealed class RasterizerState : GraphicsResource
    {
        public static readonly RasterizerState CullNone = new RasterizerState { Name = "RasterizerState.CullNone", CullMode = CullMode.None };
        public static readonly RasterizerState CullCounterClockwise = new RasterizerState { Name = "RasterizerState.CullCounterClockwise" };

        public RasterizerState()
        {
            CullMode = CullMode.CullCounterClockwiseFace;
            FillMode = FillMode.Solid;
        }

        public CullMode CullMode { get; set; }
        public FillMode FillMode { get; set; }
        public bool ScissorTestEnable { get; set; }
    }

    public sealed class SamplerState : GraphicsResource
    {
        public static readonly SamplerState LinearClamp = new SamplerState { Name = "SamplerState.LinearClamp" };
        public static readonly SamplerState PointClamp = new SamplerState { Name = "SamplerState.PointClamp" };
    }

    public sealed class SamplerStateCollection
    {
        readonly SamplerState[] states = new SamplerState[16];

        internal SamplerStateCollection()
        {
            for (int i = 0; i < states.Length; i++) states[i] = SamplerState.LinearClamp;
        }

        public SamplerState this[int index] { get { return states[index]; } set { states[index] = value; } }
    }

    public sealed class TextureCollection
    {
        readonly Texture[] textures = new Texture[16];

        public Texture this[int index] { get { return textures[index]; } set { textures[index] = value; } }
    }

    // Keeps every state and binding it is given; the draw calls draw nothing.
    public class GraphicsDevice : IDisposable
    {
        readonly SamplerStateCollection samplerStates = new SamplerStateCollection();
        readonly TextureCollection textures = new TextureCollection();
        RenderTarget2D renderTarget;

        internal GraphicsDevice(GraphicsAdapter adapter, PresentationParameters presentationParameters)
        {
            Adapter = adapter;
            PresentationParameters = presentationParameters;
            BlendState = BlendState.Opaque;
            DepthStencilState = DepthStencilState.Default;
            RasterizerState = RasterizerState.CullCounterClockwise;
            Viewport = new Viewport(0, 0, presentationParameters.BackBufferWidth, presentationParameters.BackBufferHeight);
            ScissorRectangle = Viewport.Bounds;
        }

        public GraphicsAdapter Adapter { get; private set; }
        public PresentationParameters PresentationParameters { get; private set; }
        public Viewport Viewport { get; set; }
        public Rectangle ScissorRectangle { get; set; }
        public BlendState BlendState { get; set; }
        public DepthStencilState DepthStencilState { get; set; }
        public RasterizerState RasterizerState { get; set; }
        public IndexBuffer Indices { get; set; }
        public SamplerStateCollection SamplerStates { get { return samplerStates; } }
        public TextureCollection Textures { get { return textures; } }
        public bool IsDisposed { get; private set; }
        internal VertexBuffer VertexBuffer { get; private set; }

        internal void Resize(int width, int height, bool fullScreen)
        {
            PresentationParameters.BackBufferWidth = width;
            PresentationParameters.BackBufferHeight = height;
            PresentationParameters.IsFullScreen = fullScreen;
            if (renderTarget == null) Viewport = new Viewport(0, 0, width, height);
        }

        public void SetVertexBuffer(VertexBuffer vertexBuffer) { VertexBuffer = vertexBuffer; }

        // A render target (or null for the back buffer) also sets the viewport to its size.
        public void SetRenderTarget(RenderTarget2D renderTarget)
        {
            this.renderTarget = renderTarget;
            Viewport = renderTarget == null
                ? new Viewport(0, 0, PresentationParameters.BackBufferWidth, PresentationParameters.BackBufferHeight)
                : new Viewport(0, 0, renderTarget.Width, renderTarget.Height);
        }

        public RenderTargetBinding[] GetRenderTargets()
        {
            return renderTarget == null ? new RenderTargetBinding[0] : new RenderTargetBinding[] { renderTarget };
        }

        public void Clear(Color color) { }
        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }
        public void DrawPrimitives(PrimitiveType primitiveType, int startVertex, int primitiveCount) { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct, IVertexType { }
        public void Present() { }

        public void Dispose() { IsDisposed = true; }
    }
}
