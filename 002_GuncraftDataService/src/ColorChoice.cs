/// <summary>
/// Generator of a random map, sent as one byte (RandomTerrain); None means a stored or empty map.
/// Same order as the server's RandomTerrainType.
/// </summary>
internal enum ColorChoice : byte
{
	None,
	Terrain4,
	Forest,
	Terrain2,
	Terrain3,
	Terrain5,
	Desert
}
