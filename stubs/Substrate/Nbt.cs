// Stands in for the Substrate library (Minecraft world files): the NBT reader the region files need.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Substrate.Core
{
    internal static class NbtReader
    {
        // Reads the root tag; compounds become dictionaries, lists become lists, arrays stay arrays.
        public static Dictionary<string, object> ReadRoot(Stream stream)
        {
            var reader = new BinaryReader(stream);
            if (reader.ReadByte() != 10)
                return null;
            ReadString(reader);
            return (Dictionary<string, object>)ReadPayload(reader, 10);
        }

        private static object ReadPayload(BinaryReader r, int type)
        {
            switch (type)
            {
                case 1: return r.ReadSByte();
                case 2: return (short)ReadBig(r, 2);
                case 3: return (int)ReadBig(r, 4);
                case 4: return ReadBig(r, 8);
                case 5: return BitConverter.ToSingle(BitConverter.GetBytes((int)ReadBig(r, 4)), 0);
                case 6: return BitConverter.Int64BitsToDouble(ReadBig(r, 8));
                case 7: return r.ReadBytes((int)ReadBig(r, 4));
                case 8: return ReadString(r);
                case 9:
                    int itemType = r.ReadByte();
                    int count = (int)ReadBig(r, 4);
                    var list = new List<object>();
                    for (int i = 0; i < count; i++)
                        list.Add(ReadPayload(r, itemType));
                    return list;
                case 10:
                    var compound = new Dictionary<string, object>();
                    for (int tag = r.ReadByte(); tag != 0; tag = r.ReadByte())
                    {
                        string name = ReadString(r);
                        compound[name] = ReadPayload(r, tag);
                    }
                    return compound;
                case 11:
                case 12:
                    int length = (int)ReadBig(r, 4);
                    var values = new long[length];
                    for (int i = 0; i < length; i++)
                        values[i] = ReadBig(r, type == 11 ? 4 : 8);
                    return values;
                default:
                    throw new InvalidDataException("Unknown NBT tag " + type);
            }
        }

        private static long ReadBig(BinaryReader r, int size)
        {
            byte[] bytes = r.ReadBytes(size);
            if (bytes.Length != size)
                throw new EndOfStreamException();
            long value = (sbyte)bytes[0];
            for (int i = 1; i < size; i++)
                value = (value << 8) | bytes[i];
            return value;
        }

        private static string ReadString(BinaryReader r)
        {
            return Encoding.UTF8.GetString(r.ReadBytes((ushort)ReadBig(r, 2)));
        }
    }
}
