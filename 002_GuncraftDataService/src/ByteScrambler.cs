/// <summary>
/// Scrambles data in place and returns the same array. Each byte is XORed with header[1], with the
/// previous input byte plus 3, and with a pad byte from a linear congruential generator seeded from
/// header[0], header[2] and the length. Each generator step supplies two pad bytes, low byte first.
/// The header needs at least three bytes.
/// </summary>
internal static class ByteScrambler
{
    public static byte[] ApplyCipher(byte[] header, byte[] data)
    {
        byte key = header[1];
        int length = data.Length;
        byte previous = (byte)((length + 11) ^ (key + 7));
        uint seed = (header[0] | (uint)header[2] << 8) + ((uint)previous << 3);
        ushort pad = 0;
        for (int i = 0; i < length; i++)
        {
            if ((i & 1) == 0)
            {
                seed = seed * 214013u + 2531011u;
                pad = (ushort)(seed >> 16);
            }
            byte padByte = (byte)pad;
            pad >>= 8;
            byte current = data[i];
            data[i] = (byte)(current ^ key ^ (previous + 3) ^ padByte);
            previous = current;
        }
        return data;
    }
}
