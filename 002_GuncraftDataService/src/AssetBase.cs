using System;
using System.IO;
using Ionic.Zlib;

/// <summary>
/// A content package file (map, structure, weapon model, texture) kept in a FileIndexCache and known by
/// the CRC32 of its decompressed contents (Id). Load computes the Id, generateID reads the header (the
/// name), Initialize loads the whole file; subclasses override LoadHeader or ReadHeader and LoadFromFile
/// or LoadModel.
/// </summary>
internal abstract class AssetBase
{
    internal uint Id;

    internal string FilePath;

    internal string Name;

    internal DateTime Modified;

    internal string name { get { return this.Name; } set { this.Name = value; } }

    internal void Load()
    {
        Crc32 crc = new Crc32();
        crc.Reset();
        using (FileStream stream = File.Open(this.FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            using (GZipStream gzip = new GZipStream(stream, CompressionMode.Decompress))
            {
                BinaryReader reader = new BinaryReader(gzip);
                byte[] bytes;
                do
                {
                    bytes = reader.ReadBytes(10000);
                    crc.Update(bytes, 0, bytes.Length);
                }
                while (bytes.Length > 0);
            }
        }
        this.Id = crc.GetHash();
    }

    internal void PrepareLoad()
    {
        this.Load();
    }

    internal void generateID()
    {
        this.LoadHeader();
    }

    internal void Initialize()
    {
        this.LoadFromFile();
    }

    internal virtual void LoadHeader()
    {
        this.ReadHeader();
    }

    internal virtual void ReadHeader()
    {
    }

    internal virtual void LoadFromFile()
    {
        this.LoadModel();
    }

    internal virtual void LoadModel()
    {
    }
}
