/*
 * Loads a texture asset from a gzip-compressed binary file holding a version number, a name, an
 * optional tint colour and 128×128 pixels of data. LoadHeader reads just the version and the name
 * and then drains the stream, while LoadFromFile builds the Texture2D and sets IsLoaded. Version 3
 * stores raw pixel bytes, and earlier versions store colour and alpha in separate blocks.
 */
using Ionic.Zlib;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;

sealed class TextureAsset : AssetBase {   
    public TextureAsset() : base() {}

    internal Texture2D Texture;
    /// <summary>
    /// Stays green unless the file is version 2 or later.
    /// </summary>
    internal Color TintColor = Color.Green;
    internal bool IsLoaded = false;
    override internal void LoadFromFile() {
        // One sprite batch is shared by every instance and is recreated if it is missing or
        // disposed.
        if (TextureAsset.spriteBatch == null || TextureAsset.spriteBatch.IsDisposed)
            TextureAsset.spriteBatch = new SpriteBatch(GameContext.GetDevice());
        using (FileStream fileStream = File.Open(this.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        using (GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress, CompressionLevel.Default, false))
        using (BinaryReader binaryReader = new BinaryReader((Stream)gzipStream))
        {
            int version = binaryReader.ReadInt32();
            // Files newer than version 3 are rejected with an IOException.
            if (version > 3)
                throw new IOException(ResourceStrings.ResolveString(474067048));
            this.Name = binaryReader.ReadString();
            if (version >= 2)
                this.TintColor = new Color((int)binaryReader.ReadByte(), (int)binaryReader.ReadByte(), (int)binaryReader.ReadByte());
            // Before version 3, colour and alpha are separate 65,536-byte blocks of 4 bytes per
            // pixel; only the first byte of each alpha group is used, and 16,384 = 128 × 128.
            if (version < 3)
            {
                byte[] colorBytes = binaryReader.ReadBytes(65536);
                byte[] alphaBytes = binaryReader.ReadBytes(65536);
                Color[] data = new Color[16384];
                for (int index = 0; index < data.Length; ++index)
                    data[index] = new Color((int)colorBytes[4 * index], (int)colorBytes[4 * index + 1], (int)colorBytes[4 * index + 2], (int)alphaBytes[4 * index]);
                this.Texture = new Texture2D(GameContext.GetDevice(), 128, 128);
                this.Texture.SetData<Color>(data);
            }
            else
            {
                // 65,536 bytes = 128 × 128 × 4, one byte per channel of the texture's default
                // colour format.
                byte[] data = binaryReader.ReadBytes(65536);
                this.Texture = new Texture2D(GameContext.GetDevice(), 128, 128);
                this.Texture.SetData<byte>(data);
            }
            binaryReader.Close();
            gzipStream.Close();
        }
        this.IsLoaded = true;
    }

    override internal void LoadHeader() {
        using (FileStream fileStream = File.Open(this.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        using (GZipStream gzipStream = new GZipStream((Stream)fileStream, CompressionMode.Decompress, CompressionLevel.Default, false))
        using (BinaryReader binaryReader = new BinaryReader((Stream)gzipStream))
        {
            // The version is discarded, so loading just the header does no version check.
            binaryReader.ReadInt32();
            this.Name = binaryReader.ReadString();
            gzipStream.CopyTo(Stream.Null); // DotNetZip checks the trailer's CRC on close: read to the end first.
            binaryReader.Close();
            gzipStream.Close();
        }
    }

    private static SpriteBatch spriteBatch;
}
