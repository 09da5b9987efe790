internal interface IMessageHandler
{
	void HandleMessage(Chunk incomingMessage);
}
