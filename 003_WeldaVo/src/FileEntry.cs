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

    static readonly Crc32Calculator crc = new Crc32Calculator();
    static readonly ByteBuffer buffer = new ByteBuffer(10000);
    internal void ComputeHash()
    {
        buffer.im();
        crc.ih();
        using (var stream = File.Open(Path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            var gzip = new GZipStream(stream, CompressionMode.Decompress, CompressionLevel.Default, false,
                                    true);

            try
            {
                var reader = new BinaryReader(gzip);
                byte[] bytes;
                do
                {
                    bytes = reader.ReadBytes(10000);
                    buffer.im(bytes);
                    crc.ih(buffer.Data, 0, buffer.cwl());
                    buffer.im();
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
        crc.ih(buffer.Data, 0, buffer.cwl());
        Hash = crc.cwh();
    }
}
