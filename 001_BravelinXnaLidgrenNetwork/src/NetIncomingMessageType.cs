/*
 * Declares twelve incoming message kinds, numbered from zero in the order listed.
 */
namespace Bravelin.XnaLidgren.Network
{
    public enum NetIncomingMessageType
    {
        DiscoveryResponse,
        UnconnectedData,
        VerboseDebugMessage,
        DebugMessage,
        WarningMessage,
        ErrorMessage,
        NatIntroductionSuccess,
        ConnectionLatencyUpdated,
        ConnectionApproval,
        DiscoveryRequest,
        StatusChanged,
        /// <summary>
        /// Data comes last, so it has the value eleven, and an unset field of this enum reads as
        /// DiscoveryResponse.
        /// </summary>
        Data
    }
}
