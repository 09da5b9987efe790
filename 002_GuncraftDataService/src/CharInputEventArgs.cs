/*
 * Wraps a typed character and a packed integer of key flags, and reads single fields out of that
 * integer by bit mask.
 */
using System;

internal sealed class CharInputEventArgs : EventArgs
{
    private readonly char character;

    private readonly int flags;

    internal CharInputEventArgs(char character, int flags)
    {
        this.character = character;
        this.flags = flags;
    }

    internal char GetCharacter()
    {
        return this.character;
    }

    internal int GetFlags()
    {
        return this.flags;
    }

    internal int GetRepeatCount()
    {
        // The low 16 bits hold the repeat count, so a flags value of 0x00010003 yields 3.
        return this.flags & 65535;
    }

    internal bool IsExtendedKey()
    {
        return (this.flags & 16777216) > 0;
    }

    internal bool IsAltPressed()
    {
        return (this.flags & 536870912) > 0;
    }

    internal bool WasKeyDown()
    {
        return (this.flags & 1073741824) > 0;
    }

    internal bool IsKeyReleased()
    {
        // Bit 31 is the sign bit, so when it is set the value is negative and a "> 0" test would
        // miss it, hence "!= 0".
        return (this.flags & -2147483648) != 0;
    }
}
