/*
 * Declares two connection states, Connected and Disconnected, numbered zero and one.
 */
namespace Bravelin.XnaLidgren.Network
{
    public enum NetConnectionStatus
    {
        Connected,
        Disconnected
    }
}
