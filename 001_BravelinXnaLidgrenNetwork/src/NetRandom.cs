/*
 * Declares an empty public class that has only its implicit default constructor.
 */
namespace Bravelin.XnaLidgren.Network
{
    public class NetRandom
    {
    }
}
