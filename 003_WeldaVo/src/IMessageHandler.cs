/*
 * Defines a handler contract with one method that receives an incoming Chunk.
 */
using WeldaVo.Guncraft;

internal interface IMessageHandler
{
	void HandleMessage(Chunk incomingMessage);
}
