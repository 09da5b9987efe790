/*
 * Terrain biome kinds as bytes, grouped by climate from XYZ_None = 0 to XYZ_Custom = 18. The group
 * comments do not affect numbering, and XYZ_MAXIMUM, 19, counts every member including None.
 */
namespace WeldaVo.Guncraft.model.terrain.biome
{
    enum BiomeType : byte
    {
        XYZ_None,
        //Tundra
        XYZ_Tundra_Alpine,
        XYZ_Tundra_Artic,
        //Grasslands
        XYZ_Grassland_Savanna,
        XYZ_Grassland_Temperate,
        //Forest
        XYZ_Forest_Tropical,
        XYZ_Forest_Temperate,
        XYZ_Forest_Taiga,
        //Desert
        XYZ_Desert_Subtropical,
        XYZ_Desert_Semiarid,
        XYZ_Desert_Coastal,
        XYZ_Desert_Cold,
        //Ocean
        XYZ_Marine_Ocean,
        XYZ_Marine_CoralReef,
        XYZ_Marine_Estuary,
        //Fresh Water
        XYZ_Freshwater_Lake,
        XYZ_Freshwater_River,
        XYZ_Freshwater_Wetland,
        //Custom, Maximum
        XYZ_Custom,
        XYZ_MAXIMUM
    }
}
