/*
 * Holds peer settings as public fields that callers assign after construction, and only the app
 * identifier comes from the constructor.
 */
namespace Bravelin.XnaLidgren.Network
{
    public class NetPeerConfiguration
    {
        /// <summary>
        /// Any field the caller leaves unset keeps its default of zero or false.
        /// </summary>
        public float SimulatedLoss;
        public int MaximumTransmissionUnit;
        public bool EnableUPnP;
        public int ConnectionTimeout;
        public int Port;
        public int MaximumConnections;
        public float SimulatedDuplicatesChance;
        public float SimulatedMinimumLatency;
        public float SimulatedRandomLatency;
        /// <summary>
        /// Set once by the constructor, with no member of this class reading it back afterwards.
        /// </summary>
        private string appIdentifier;
        public bool UseMessageRecycling;
        public int DefaultOutgoingMessageCapacity;

        public NetPeerConfiguration(string p)
        {
            this.appIdentifier = p;
        }
    }
}
