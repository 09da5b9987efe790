/*
 * Streams a file over a Lidgren connection in chunks sized to the peer's MTU, on reliable ordered
 * channel 11. The caller calls SendNextChunk repeatedly until it returns true. The first call also
 * sends a header carrying the total file length. Dispose releases the stream if the transfer stops
 * early.
 */
using System.IO;
using Lidgren.Network;

internal sealed class FileTransferSender : System.IDisposable
{
    private FileStream fileStream;
    private int bytesSent;
    private readonly int chunkSize;
    private readonly byte[] buffer;
    private readonly NetConnection connection;

    // Methods
    internal FileTransferSender(NetConnection connection, string path)
    {
        this.connection = connection;
        this.fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        // Chunk payload is the MTU minus 22 bytes, so an MTU of 1408 gives 1386-byte chunks.
        this.chunkSize = this.connection.Peer.Configuration.MaximumTransmissionUnit - 22;
        this.buffer = new byte[this.chunkSize];
        this.bytesSent = 0;
    }

    internal bool SendNextChunk(byte slot)
    {
        int remaining;
        int count;
        int freeSlots;
        int windowSize;
        this.connection.GetSendQueueInfo(NetDeliveryMethod.ReliableOrdered, 1, out windowSize, out freeSlots);
        // When no slots are free, nothing is read or sent and the method returns false, so the
        // caller just retries later.
        if (freeSlots > 0)
        {
            // For an empty file, remaining is 0, so an empty chunk follows the header and the
            // first call returns true.
            remaining = ((int)(this.fileStream.Length - this.bytesSent));
            count = (remaining > this.chunkSize) ? this.chunkSize : remaining;
            this.fileStream.Read(this.buffer, 0, count);
            if (this.bytesSent == 0)
            {
                NetOutgoingMessage headerMessage = this.connection.Peer.CreateMessage(count + 8);
                headerMessage.Write((byte)36);

                // A slot of 255 means no slot byte is written after the type byte.
                if (slot != 255)
                {
                    headerMessage.Write(slot);
                }
                headerMessage.Write((ulong)this.fileStream.Length);
                this.connection.SendMessage(headerMessage, NetDeliveryMethod.ReliableOrdered, 11);
            }
            NetOutgoingMessage chunkMessage = this.connection.Peer.CreateMessage(count + 8);
            chunkMessage.Write((byte)36);

            if (slot != 255)
            {
                chunkMessage.Write(slot);
            }

            chunkMessage.Write(this.buffer, 0, count);
            this.connection.SendMessage(chunkMessage, NetDeliveryMethod.ReliableOrdered, 11);
            this.bytesSent += count;
            // The transfer ends once this chunk covers the rest: a 3000-byte file with 1386-byte
            // chunks sends 1386, 1386, then 214, and returns true on the third call.
            if (remaining - count <= 0)
            {
                this.fileStream.Close();
                this.fileStream.Dispose();
                this.fileStream = null;
                return true;
            }
        }
        // False covers both a full send queue and a file that still has data left.
        return false;
    }

    public void Dispose()
    {
        if (this.fileStream != null)
        {
            this.fileStream.Dispose();
            this.fileStream = null;
        }
    }
}
