/*
 * Holds five bytes in one value and keeps static helpers whose random generator and text are set
 * once, before first use.
 */
using System;

internal struct ByteQuintet {
	internal byte FirstByte;
	internal byte SecondByte;
	internal byte ThirdByte;
	internal byte FourthByte;
	internal byte FifthByte;

	internal ByteQuintet(byte first, byte second, byte third, byte fourth, byte fifth) {
		this.FirstByte = first;
		this.SecondByte = second;
		this.ThirdByte = third;
		this.FourthByte = fourth;
		this.FifthByte = fifth;
	}
}

internal static partial class ClientUtilities {
	private static readonly Random Rng;
    internal static string CurrentText;

    static ClientUtilities()
    {
        Rng = new Random();
        CurrentText = string.Empty;
    }
    
    /// <summary>
    /// Both ends are inclusive, so 14242 and 14252 return true and 14253 returns false.
    /// </summary>
    internal static bool IsInRange(int value)
    {
        return (value >= 14242) & (value <= 14252);
    }
}
