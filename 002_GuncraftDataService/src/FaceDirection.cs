/// <summary>
/// The six faces of a block, in texture-cache order (TexCoordCache: six entries per texture),
/// plus XYZ_Out for the one texture a block shows on every face.
/// </summary>
internal enum FaceDirection
{
	XYZ_East = 0,
	XYZ_West = 1,
	XYZ_Up = 2,
	XYZ_Down = 3,
	XYZ_North = 4,
	XYZ_South = 5,
	XYZ_Out = 6,

	PositiveX = XYZ_East,
	NegativeX = XYZ_West,
	PositiveY = XYZ_Up,
	NegativeY = XYZ_Down,
	PositiveZ = XYZ_North,
	NegativeZ = XYZ_South,

	Back = XYZ_East,
	Front = XYZ_West,
	Top = XYZ_Up,
	Bottom = XYZ_Down,
	Left = XYZ_North,
	Right = XYZ_South,

	None = XYZ_East,
	XYZ_Side = XYZ_East,
	Any = XYZ_Out,
	XYZ_Solid = XYZ_Out
}
