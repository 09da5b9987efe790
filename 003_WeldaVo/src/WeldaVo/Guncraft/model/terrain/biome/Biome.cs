/*
 * Data holder pairing byte ranges of temperature and rainfall with tree, top-ground and water
 * block types.
 */
namespace WeldaVo.Guncraft.model.terrain.biome
{
	class Biome
	{
		internal byte temperature_lowest { get; set; }
		internal byte temperature_highest { get; set; }
		internal byte rainfall_lowest { get; set; }
		internal byte rainfall_highest { get; set; }

		internal BlockType treetype { get; set; }
		internal BlockType topgroundblocktype { get; set; }
		internal BlockType watertype { get; set; }
	}
}
