/*
 * Declares two network contracts. IFileService covers the login check, authentication state, room
 * joining, direct and broadcast messages, and player and server lists. NetworkService extends it
 * with connection state and paired add and remove registration for five handler kinds. It also
 * adds chat, whisper, notice and command sending, each with a variant that carries one extra
 * object, plus kick, ban and map upload from a Stream.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

public interface NetworkService : IFileService
{
    bool IsConnected();
    /// <summary>
    /// Each Add method pairs with a Remove method that takes the same delegate type, so the
    /// delegate given to Add is the one to pass later to its partner.
    /// </summary>
    void AddItemUsedHandler(SaveHandler handler);
    void RemoveItemUsedHandler(SaveHandler handler);
    void AddItemPickedHandler(LoadHandler handler);
    void RemoveItemPickedHandler(LoadHandler handler);
    void AddItemDroppedHandler(DeleteHandler handler);
    void RemoveItemDroppedHandler(DeleteHandler handler);
    /// <summary>
    /// Round and match events use the ExistsHandler and ListHandler delegate types, so handler
    /// signatures follow those delegates rather than the event names.
    /// </summary>
    void AddRoundHandler(ExistsHandler handler);
    void RemoveRoundHandler(ExistsHandler handler);
    void AddMatchHandler(ListHandler handler);
    void RemoveMatchHandler(ListHandler handler);
    /// <summary>
    /// Each WithData method takes the same arguments as its plain counterpart, plus one trailing
    /// object.
    /// </summary>
    void SendChatMessage(string target, string text, LoadCallback callback);
    void SendChatMessageWithData(string target, string text, LoadCallback callback, object data);
    void SendWhisper(string target, string text, LoadCallback callback);
    void SendWhisperWithData(string target, string text, LoadCallback callback, object data);
    void SendNotice(string target, string text);
    void SendNoticeWithData(string target, string text, object data);
    void SendCommand(string target, string command);
    void SendCommandWithData(string target, string command, object data);
    void KickPlayer(string player);
    void KickPlayerWithReason(string player, object reason);
    void BanPlayer(string player, string reason);
    void BanPlayerWithData(string player, string reason, object data);
    void UploadMap(System.IO.Stream stream, string name, string description);
}
/// <summary>
/// Base contract of NetworkService, so any NetworkService implementer must provide these members as
/// well.
/// </summary>
public interface IFileService
{
    bool IsAuthenticated();
    void SendTo(string target, string text, LoadCallback callback);
    void SendBroadcast(string channel, string text, LoadCallback callback);
    void JoinRoom(string room, string password);
    bool ValidateLogin(string userName, string password);
    string[] GetPlayerNames(string room);
    string[] GetServerList(string filter, string region);
}
