/*
 * Packs a block's per-instance flags into one byte next to its type, and each accessor masks only
 * its own bits: bits 0 and 1 hold a level from 0 to 3, bit 2 is visible, bit 3 locked and bit 4
 * powered.
 */
using WeldaVo.Guncraft.model;


/*
 * NEVER-EVER add reference-objects into this struct!
*/
partial struct BlockState
{
    public BlockType BlockType;
    public byte Bits;

    public BlockState(BlockType b)
    {
        this.BlockType = b;
        this.Bits = 0;
    }

    public static BlockState EmptyState = new BlockState(BlockType.XYZ_None);
    public static BlockState NullState = new BlockState(BlockType.XYZ_None);

    public void SetLevel(byte t)
    {
        // The value is cut to its low two bits and all other flags are kept; for example, Bits 31
        // with SetLevel(6) gives (31 & 252) | (6 & 3) = 28 | 2 = 30.
        this.Bits = (byte)((this.Bits & 252) | (t & 3));
    }

    public byte GetLevel()
    {
        return (byte)(this.Bits & 3);
    }

    public void SetVisible(bool z)
    {
        this.Bits = (byte)((this.Bits&251)|(z==true?4:0));
    }
    public bool IsVisible()
    {
        return (this.Bits & 4) != 0;
    }
    public void SetLocked(bool z)
    {
        this.Bits = (byte)((this.Bits&247)|(z==true?8:0));
    }
    public bool IsLocked()
    {
        return (this.Bits & 8) != 0;
    }
    public void SetPowered(bool z)
    {
        this.Bits = (byte)((this.Bits&239)|(z==true?16:0));
    }
    public bool IsPowered()
    {
        return (this.Bits & 16) != 0;
    }
}
