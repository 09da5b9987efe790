/*
 * Exposes Now as one shared static float that any code can read or assign.
 */
namespace Bravelin.XnaLidgren.Network
{
    public class NetTime
    {
        public static float Now;
    }
}
