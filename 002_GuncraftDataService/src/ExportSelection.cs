// The part of a Minecraft world chosen in WorldMapForm for import (chunk coordinates and counts).
internal sealed class ExportSelection
{
    internal string WorldPath;
    internal int ChunkX;
    internal int ChunkCountX;
    internal int ChunkZ;
    internal int ChunkCountZ;
}
