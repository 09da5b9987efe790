using System.Collections.Generic;
using WeldaVo.Guncraft.model;

internal sealed class BlockPalette2
{
    internal string Name = string.Empty;
    internal List<BlockType> BlockTypes = new List<BlockType>();
}
