/*
 * Block id of an imported Minecraft world (0 to 171). ChunkMap.BuildMinecraftBlockMap parses the
 * left side of each line of the block map file into it; no id is named in the code, so the file
 * gives ids as numbers.
 */
namespace WeldaVo.Guncraft.view.blocks
{
    internal enum MinecraftBlock : byte
    {
    }
}
