/*
 * Checks the session with the authentication service, sending the token with the current status
 * and state. A non-null SystemMessage reply means rejection: its body is logged and false
 * returned, while a null reply returns true. Any exception, including one from building the
 * client, is logged and returns false; the client is disposed in finally.
 */
using System;
internal static partial class StatusUpdater {
    internal static bool ValidateSession(string sessionToken) {
        try {
            UserAuthenticationClient client = new UserAuthenticationClient(StringTable.ckg(-916684977), AppState.GetServiceEndpoint());
            try {
                GameServer.SharedClock.LogInfo(StringTable.ckg(-916699640));
                GuncraftDataService.SystemMessage message = client.CheckIn(sessionToken, currentStatus, currentState);
                if (message != null) {
                    GameServer.SharedClock.LogError(StringTable.ckg(-916699614) + message.MessageBody);
                    return false;
                }
                GameServer.SharedClock.LogInfo(StringTable.ckg(-916699579));
                return true;
            }  finally {
                ((System.IDisposable)client).Dispose();
            }
        }  catch (System.Exception) {
            GameServer.SharedClock.LogError(StringTable.ckg(-916699546));
            return false;
        }
    }
}
