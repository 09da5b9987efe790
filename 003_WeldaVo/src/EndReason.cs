/*
 * Kind of generated terrain of a round (byte on the wire, the values of copy B's RandomTerrainType);
 * XYZ_Unknown (alias Whole) means no generated terrain: a stored map is loaded.
 */
enum EndReason : byte
{
    XYZ_Unknown,
    LeftTop,
    Left,
    BottomLeft,
    TopRight,
    Right,
    BottomRight,
    Whole = XYZ_Unknown
}
