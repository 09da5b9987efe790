/*
 * The horizontal axis along which the two team spawns of a map lie apart.
 */
enum Axis
{
    X,
    Z
}
