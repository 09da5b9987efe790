/*
 * Declares four delivery methods, where ReliableOrdered is zero and therefore the default.
 */
namespace Bravelin.XnaLidgren.Network
{
    public enum NetDeliveryMethod
    {
        ReliableOrdered,
        Unreliable,
        UnreliableSequenced,
        ReliableSequenced
    }
}
