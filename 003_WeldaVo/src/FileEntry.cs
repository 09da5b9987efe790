/*
 * Base for entries backed by a gzip-compressed file. Subclasses supply ReadHeader and Load, while
 * ComputeHash gives each entry a Crc32Calculator checksum of the decompressed bytes, fed in
 * 10000-byte reads.
 */
using System;
using System.IO;
using Ionic.Zlib;

abstract class FileEntry
{
    protected FileEntry() { }
    internal abstract void ReadHeader();
    internal abstract void Load();
    protected internal uint Hash;

    protected internal string Path;

    protected internal string Name;

    protected internal DateTime LastWriteTime;

    /// <summary>
    /// Both the calculator and the buffer are static, shared by every instance, which is why
    /// ComputeHash resets them before use.
    /// </summary>
    static readonly Crc32Calculator crc = new Crc32Calculator();
    static readonly WeldaVo.Framework.Collections.ByteBuffer buffer = new WeldaVo.Framework.Collections.ByteBuffer(10000);
    internal void ComputeHash()
    {
        buffer.Clear();
        crc.Reset();
        using (var stream = File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            var gzip = new GZipStream(stream, CompressionMode.Decompress, CompressionLevel.Default, false);

            try
            {
                var reader = new BinaryReader(gzip);
                byte[] bytes;
                // Each pass reads up to 10000 decompressed bytes and adds them to the checksum.
                // The loop stops after the first empty read, and that empty pass adds nothing.
                do
                {
                    bytes = reader.ReadBytes(10000);
                    buffer.Pack(bytes);
                    crc.ih(buffer.Buffer, 0, buffer.Length);
                    buffer.Clear();
                } while (bytes.Length > 0);

                reader.Close();

                gzip.Close();
            }
            finally
            {
                gzip?.Dispose();
            }

            stream.Close();
        }
        crc.ih(buffer.Buffer, 0, buffer.Length);
        Hash = crc.GetChecksum();
    }
}
