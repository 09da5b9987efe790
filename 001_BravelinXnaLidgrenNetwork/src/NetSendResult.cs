/*
 * Declares a single result value, Sent, which is also the default zero.
 */
namespace Bravelin.XnaLidgren.Network
{
    public enum NetSendResult
    {
        Sent
    }
}
