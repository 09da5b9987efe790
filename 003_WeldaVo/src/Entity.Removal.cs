/*
 * Logs this entity's Id, then builds an ItemRemove message holding the type byte and the Id, and
 * sends it reliably ordered through SendTo.
 */
using Lidgren.Network;
internal sealed partial class Entity : NetEntity {
    public void SendPayload() {
        GameServer.SharedClock.LogInfo(StringTable.ckg(-916699396) + Id);
        NetOutgoingMessage message = host.Server.CreateMessage();
        message.Write((byte)MessageType.ItemRemove);
        message.Write(Id);
        SendTo(MessageType.ItemRemove, message, NetDeliveryMethod.ReliableOrdered, 30, host, null);
    }
}
