/*
 * Base for content loaded from gzip-compressed files and identified by a CRC32 of their
 * decompressed bytes. Subclasses supply ReadName and Load, and CalculateHash streams the file
 * through the shared checksum buffer and stores the result in Hash.
 */
using System;
using System.IO;
using Ionic.Zlib;

namespace WeldaVo.Guncraft.model
{
    using WeldaVo.Framework.Collections;

    internal abstract class HashedContent
    {
        private const int ChecksumSize = 10000;
        /// <summary>
        /// Static, so every instance shares one CRC state and one buffer; hashes must be computed
        /// one at a time.
        /// </summary>
        private static readonly Crc32Calculator Crc = new Crc32Calculator();
        private static readonly ByteBuffer Checksum = new ByteBuffer(ChecksumSize);

        protected internal uint Hash;
        protected internal string Filename;
        protected internal string Name;
        protected internal DateTime LastWriteTime;
        internal bool IsLoaded;

        internal abstract void ReadName();

        internal abstract void Load();
        
        internal void CalculateHash()
        {            
            Checksum.Clear();
            Crc.Reset();
            using (var fs = File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (
                    var decompression = new GZipStream(fs, CompressionMode.Decompress, CompressionLevel.Default, false))
                {
                    var container = new BinaryReader(decompression);

                    byte[] bytes;
                    // Reads up to ChecksumSize bytes per pass and hashes them; the loop ends once
                    // a read returns nothing, so a file of any length is covered in fixed-size
                    // pieces.
                    do
                    {
                        bytes = container.ReadBytes(ChecksumSize);
                        Checksum.Pack(bytes);
                        Crc.ih(Checksum.Buffer, 0, Checksum.Length);
                        Checksum.Clear();
                    }
                    while (bytes.Length > 0);
                    
                    container.Close();
                    decompression.Close();
                }
                fs.Close();                                    
            }

            Crc.ih(Checksum.Buffer, 0, Checksum.Length);
            Hash = Crc.GetChecksum();
        }
    }
}
