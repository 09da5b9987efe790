/*
 * Password prompt shown before joining a server. Both the masked text field and the Join entry
 * send an unconnected Lidgren message (byte 1 followed by the typed text) to the server's address
 * and port. Update drains the client's message queue before the base update. An UnconnectedData
 * reply whose first boolean is true replaces this screen with a HostScreen and shuts the client
 * down; false shows a bad-password notice. The status text is drawn above the menu and slides with
 * ScrollOffset.
 */
using Microsoft.Xna.Framework.Graphics;
using Lidgren.Network;
using System.Net;
using System.Windows.Forms;
using Microsoft.Xna.Framework;

sealed class ServerConnectScreen : MenuScreen3 {
	readonly TextInputField urlTextBox;
	GameOptions uri;
	readonly NetClient client;
	string error = string.Empty;

	internal ServerConnectScreen(GameOptions serverUri, NetClient netClient)
		: base( string.Format( ResourceStrings2.JoinGameMenuTitle(), serverUri.ServerName ) ) {
		uri = serverUri;
		this.client = netClient;

		urlTextBox = AddButton(ResourceStrings2.PasswordText() + ResourceStrings.ResolveString(474071618), string.Empty, onClickJoinServer);
		// The field starts in edit mode, so typing goes straight into it.
		urlTextBox.BeginEdit();
		urlTextBox.IsMasked = true;

		AddItem(ResourceStrings2.Join(), onClickJoinServer);
	}

	void onClickJoinServer(object sender, ClickEventArgs e) {
		// The status shows the pinging text until a reply overwrites it.
		error = ResourceStrings2.PingJoinServerText();

		NetOutgoingMessage om = client.CreateMessage();
		om.Write((byte)1);
		om.Write(urlTextBox.Text);
		client.SendUnconnectedMessage(om, new IPEndPoint(uri.Address, uri.Port));
	}

	void checkForMessages() {
		NetIncomingMessage msg;
		// Reads until ReadMessage returns null, handling every queued message in one call.
		while ((msg = client.ReadMessage()) != null) {
			switch (msg.MessageType) {
				case NetIncomingMessageType.UnconnectedData:
					HostScreen serverEntry;
					if (msg.ReadBoolean()) {
						error = string.Empty;
						try {
							serverEntry = new HostScreen(uri, true);

							// The new screen is added before this one is removed.
							GetScreenManager().AddScreen(serverEntry, GetControllingPlayer());
							GetScreenManager().RemoveScreen(this);
							client.Shutdown("InvalidJoin");
						}
						catch (NetworkException) {
							GameState2.ShowMessage(string.Format(ResourceStrings2.JoinFailedBadServerPassword(), uri.Port), "Server Invalid", MessageBoxButtons.OK, MessageBoxIcon.None);
						}
					}
					else {
						error = ResourceStrings2.BadPassword();
					}
					break;
				case NetIncomingMessageType.DebugMessage:
				case NetIncomingMessageType.VerboseDebugMessage:
				case NetIncomingMessageType.WarningMessage:
				case NetIncomingMessageType.ErrorMessage:
					string message = msg.ReadString();
					GameState2.Log.Write(message);
					break;
				default:
					GameState2.Log.Write("Unhandled type: " + msg.MessageType.ToString() + ResourceStrings.ResolveString(474073602));
					break;
			}
		}
	}

	internal override void Draw3(GameTime gameTime) {
		GetScreenManager().GetSpriteBatch().Begin();
		// Centred horizontally within 1280 px at Y 150 plus ScrollOffset. Its own Begin/End pair
		// runs before the base draw, so the menu is drawn over it.
		SpriteHelper.DrawOutlinedString(GetScreenManager().GetSpriteBatch(), GetScreenManager().GetFont(), error, new Vector2((1280f - GetScreenManager().GetFont().MeasureString(error).X) / 2, 150 + ScrollOffset), Color.Yellow, Color.DarkRed);
		GetScreenManager().GetSpriteBatch().End();
		base.Draw3(gameTime);
	}

	internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
		checkForMessages();
		base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
	}
}
