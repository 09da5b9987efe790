/// <summary>
/// Eight compass directions, clockwise from North = 0 (chunk neighbour order; twice a block's
/// quarter-turn orientation). The other names are the callers' names for the same directions.
/// </summary>
internal enum BlastFlags
{
	North = 0,
	NorthEast = 1,
	East = 2,
	SouthEast = 3,
	South = 4,
	SouthWest = 5,
	West = 6,
	NorthWest = 7,

	None = North,
	Rotate90 = East,
	Rotate180 = South,
	Rotate270 = West,

	// Neighbour offsets: North is +Z, East is -X (ChunkMap.LinkChunkNeighbors).
	XYZ_x0z1 = North,
	XYZ_xm1z1 = NorthEast,
	XYZ_xm1z0 = East,
	XYZ_xm1zm1 = SouthEast,
	XYZ_x0zm1 = South,
	XYZ_x1z0 = West,
	XYZ_x1z1 = NorthWest
}
