/*
 * Holds seven integer traffic and storage counters as public fields, all starting at zero.
 */
namespace Bravelin.XnaLidgren.Network
{
    public class NetPeerStatistics
    {
        public int SentBytes;
        public int ReceivedBytes;
        public int SentMessages;
        public int SentPackets;
        public int ReceivedMessages;
        public int ReceivedPackets;
        public int StorageBytesAllocated;
    }
}
