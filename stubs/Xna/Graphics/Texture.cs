// Part of the stand-in for the XNA Framework 4: textures and render targets that keep their pixels (no drawing).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    // Raw bytes with typed copies in and out, for textures and buffers.
    internal static class RawData
    {
        internal static int SizeOf<T>() where T : struct { return Marshal.SizeOf(typeof(T)); }

        internal static void Write<T>(byte[] target, int targetOffset, T[] data, int startIndex, int elementCount) where T : struct
        {
            int size = SizeOf<T>();
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { Marshal.Copy(new IntPtr(handle.AddrOfPinnedObject().ToInt64() + (long)startIndex * size), target, targetOffset, elementCount * size); }
            finally { handle.Free(); }
        }

        internal static void Read<T>(byte[] source, int sourceOffset, T[] data, int startIndex, int elementCount) where T : struct
        {
            int size = SizeOf<T>();
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try { Marshal.Copy(source, sourceOffset, new IntPtr(handle.AddrOfPinnedObject().ToInt64() + (long)startIndex * size), elementCount * size); }
            finally { handle.Free(); }
        }
    }

    public abstract class Texture : GraphicsResource
    {
        public SurfaceFormat Format { get; protected set; }
    }

    // Pixels are 4 bytes each (SurfaceFormat.Color: R, G, B, A); every mip level is kept.
    public class Texture2D : Texture
    {
        const int PixelSize = 4;
        readonly byte[][] levels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height) : this(graphicsDevice, width, height, false, SurfaceFormat.Color) { }

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format)
        {
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            Format = format;
            int count = 1;
            if (mipMap)
                for (int size = Math.Max(width, height); size > 1; size >>= 1) count++;
            levels = new byte[count][];
            for (int i = 0; i < count; i++)
                levels[i] = new byte[LevelWidth(i) * LevelHeight(i) * PixelSize];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public Rectangle Bounds { get { return new Rectangle(0, 0, Width, Height); } }

        int LevelWidth(int level) { return Math.Max(1, Width >> level); }
        int LevelHeight(int level) { return Math.Max(1, Height >> level); }

        public void SetData<T>(T[] data) where T : struct { SetData(0, null, data, 0, data.Length); }
        public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct { SetData(0, null, data, startIndex, elementCount); }

        public void SetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            byte[] bytes = new byte[elementCount * RawData.SizeOf<T>()];
            RawData.Write(bytes, 0, data, startIndex, elementCount);
            CopyRect(level, rect, bytes, true);
        }

        public void GetData<T>(T[] data) where T : struct { GetData(0, null, data, 0, data.Length); }
        public void GetData<T>(T[] data, int startIndex, int elementCount) where T : struct { GetData(0, null, data, startIndex, elementCount); }

        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            byte[] bytes = new byte[elementCount * RawData.SizeOf<T>()];
            CopyRect(level, rect, bytes, false);
            RawData.Read(bytes, 0, data, startIndex, elementCount);
        }

        // Copies the rectangle of a level row by row between the level and a packed byte array.
        void CopyRect(int level, Rectangle? rect, byte[] bytes, bool toTexture)
        {
            int levelWidth = LevelWidth(level);
            Rectangle r = rect ?? new Rectangle(0, 0, levelWidth, LevelHeight(level));
            int rowBytes = r.Width * PixelSize;
            for (int row = 0; row < r.Height && (row + 1) * rowBytes <= bytes.Length; row++)
            {
                int offset = ((r.Y + row) * levelWidth + r.X) * PixelSize;
                if (toTexture) Buffer.BlockCopy(bytes, row * rowBytes, levels[level], offset, rowBytes);
                else Buffer.BlockCopy(levels[level], offset, bytes, row * rowBytes, rowBytes);
            }
        }

        // Decodes an image (PNG, JPEG, BMP, GIF) into a one-level texture.
        public static Texture2D FromStream(GraphicsDevice graphicsDevice, Stream stream)
        {
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(stream))
            {
                Texture2D texture = new Texture2D(graphicsDevice, bitmap.Width, bitmap.Height);
                Color[] pixels = new Color[bitmap.Width * bitmap.Height];
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        System.Drawing.Color c = bitmap.GetPixel(x, y);
                        pixels[y * bitmap.Width + x] = new Color(c.R, c.G, c.B, c.A);
                    }
                texture.SetData(pixels);
                return texture;
            }
        }

        public void SaveAsPng(Stream stream, int width, int height) { Save(stream, width, height, System.Drawing.Imaging.ImageFormat.Png); }
        public void SaveAsJpeg(Stream stream, int width, int height) { Save(stream, width, height, System.Drawing.Imaging.ImageFormat.Jpeg); }

        // Encodes level 0, scaled to the asked size.
        void Save(Stream stream, int width, int height, System.Drawing.Imaging.ImageFormat format)
        {
            Color[] pixels = new Color[Width * Height];
            GetData(pixels);
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(Width, Height))
            {
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                    {
                        Color c = pixels[y * Width + x];
                        bitmap.SetPixel(x, y, System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B));
                    }
                using (System.Drawing.Bitmap scaled = new System.Drawing.Bitmap(bitmap, width, height))
                    scaled.Save(stream, format);
            }
        }
    }

    public class RenderTarget2D : Texture2D
    {
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat)
            : this(graphicsDevice, width, height, mipMap, preferredFormat, preferredDepthFormat, 0, RenderTargetUsage.DiscardContents) { }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat,
                              int preferredMultiSampleCount, RenderTargetUsage usage)
            : base(graphicsDevice, width, height, mipMap, preferredFormat)
        {
            DepthStencilFormat = preferredDepthFormat;
            MultiSampleCount = preferredMultiSampleCount;
            RenderTargetUsage = usage;
        }

        public DepthFormat DepthStencilFormat { get; private set; }
        public int MultiSampleCount { get; private set; }
        public RenderTargetUsage RenderTargetUsage { get; private set; }
    }

    public struct RenderTargetBinding
    {
        readonly Texture renderTarget;

        public RenderTargetBinding(RenderTarget2D renderTarget) { this.renderTarget = renderTarget; }

        public Texture RenderTarget { get { return renderTarget; } }

        public static implicit operator RenderTargetBinding(RenderTarget2D renderTarget) { return new RenderTargetBinding(renderTarget); }
    }
}
