/*
 * Holds a block selection as four byte ids and three BlockType values. Each has a plain getter and
 * setter with no validation and no link to the others, so an id and its block can disagree unless
 * callers set both.
 */
using WeldaVo.Guncraft.model;


sealed class BlockSlots
{
    private byte primaryId;
    private byte secondaryId;
    private byte tertiaryId;
    /// <summary>
    /// The only id slot that has no matching BlockType field.
    /// </summary>
    private byte quaternaryId;
    private BlockType primaryBlock;
    private BlockType secondaryBlock;
    private BlockType tertiaryBlock;

    internal byte GetPrimaryId()
    {
        return primaryId;
    }
    internal void SetPrimaryId(byte value)
    {
        primaryId = value;
    }
    internal byte GetSecondaryId()
    {
        return secondaryId;
    }
    internal void SetSecondaryId(byte value)
    {
        secondaryId = value;
    }
    internal byte GetTertiaryId()
    {
        return tertiaryId;
    }
    internal void SetTertiaryId(byte value)
    {
        tertiaryId = value;
    }
    internal byte GetQuaternaryId()
    {
        return quaternaryId;
    }
    internal void SetQuaternaryId(byte value)
    {
        quaternaryId = value;
    }
    internal BlockType GetPrimaryBlock()
    {
        return primaryBlock;
    }
    internal void SetPrimaryBlock(BlockType value)
    {
        primaryBlock = value;
    }
    internal BlockType GetSecondaryBlock()
    {
        return secondaryBlock;
    }
    internal void SetSecondaryBlock(BlockType value)
    {
        secondaryBlock = value;
    }
    internal BlockType GetTertiaryBlock()
    {
        return tertiaryBlock;
    }
    internal void SetTertiaryBlock(BlockType value)
    {
        tertiaryBlock = value;
    }
}
