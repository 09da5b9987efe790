/*
 * Generator chosen for a random map, read as one byte from the host (Server.3.cs) and used by
 * World.LoadMap. XYZ_None means a stored or empty map instead.
 */
namespace WeldaVo.Guncraft
{
    internal enum RandomTerrainType : byte
    {
        XYZ_None,
        XYZ_Simple,
        XYZ_Rivers,
        XYZ_Caves,
        XYZ_Desert,
        XYZ_Grassland,
        XYZ_Tundra
    }
}
