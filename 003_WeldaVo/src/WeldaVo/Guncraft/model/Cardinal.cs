/*
 * Eight compass directions, clockwise from North = 0 to NorthWest = 7.
 */
namespace WeldaVo.Guncraft.model
{
    enum Direction
    {
        North,
        NorthEast,
        East,
        SouthEast,
        South,
        SouthWest,
        West,
        NorthWest
    }
}
