using System;
using System.Collections.Generic;
using Floe.Net;
using Microsoft.Xna.Framework;

// The lobby chat channel seen by a ChatScreen: its log, its user list and the bounds they are drawn in.
internal sealed class ChatLayout {
    internal static Rectangle LogBounds;
    internal Rectangle UserListBounds;
    internal readonly TextLogPanel Channel = new TextLogPanel();
    internal readonly List<ScopedName> UserList = new List<ScopedName>();
    private readonly Queue<IrcMessage> incoming = new Queue<IrcMessage>();
    private readonly string channelName = ResourceStrings.ResolveString(474061024);

    internal ChatLayout() {
        if (GameSession.ChatSession != null) {
            GameSession.ChatSession.RawMessageReceived += OnRawMessage;
            GameSession.ChatSession.Join(channelName);
        }
    }

    // IRC events come on the session's thread; they are handled in ProcessIncoming.
    private void OnRawMessage(object sender, IrcEventArgs e) {
        lock (incoming) {
            incoming.Enqueue(e.Message);
        }
    }

    // Stops taking the channel's messages (the view is left).
    internal void Leave() {
        if (GameSession.ChatSession != null) {
            GameSession.ChatSession.RawMessageReceived -= OnRawMessage;
        }
    }

    // Takes the messages received since the last call into the log and the user list.
    internal void ProcessIncoming() {
        lock (incoming) {
            while (incoming.Count > 0) {
                Handle(incoming.Dequeue());
            }
        }
    }

    private void Handle(IrcMessage message) {
        string prefix = message.Prefix ?? string.Empty;
        int bang = prefix.IndexOf('!');
        string nickname = bang < 0 ? prefix : prefix.Substring(0, bang);
        string[] parameters = message.Parameters;
        switch (message.Command) {
            case "PRIVMSG":
                if (parameters.Length > 1 && parameters[0] == channelName) {
                    Channel.AddLogMessage(new ChatMessage(0, nickname, parameters[1], (ChatKind)0), LogBounds.Width, GetNameColor(nickname), GetTextColor(nickname));
                }
                break;
            case "353":
                if (parameters.Length > 2 && parameters[parameters.Length - 2] == channelName) {
                    foreach (string name in parameters[parameters.Length - 1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)) {
                        AddUser(name);
                    }
                }
                break;
            case "JOIN":
                if (parameters.Length > 0 && parameters[0] == channelName) {
                    AddUser(nickname);
                }
                break;
            case "PART":
                if (parameters.Length > 0 && parameters[0] == channelName) {
                    RemoveUser(nickname);
                }
                break;
            case "QUIT":
                RemoveUser(nickname);
                break;
        }
    }

    private void AddUser(string name) {
        ScopeFlags flags = ScopeFlags.None;
        if (name.StartsWith("@")) {
            flags = ScopeFlags.Global;
        } else if (name.StartsWith("+")) {
            flags = ScopeFlags.Local;
        }
        name = name.TrimStart('@', '+');
        lock (UserList) {
            RemoveUser(name);
            UserList.Add(new ScopedName(flags, name));
            UserList.Sort();
        }
    }

    private void RemoveUser(string name) {
        lock (UserList) {
            UserList.RemoveAll(user => user.CompareTo(name) == 0);
        }
    }

    // Sends a line to the channel and shows it in the log; a command line is run instead and its answer shown.
    internal void Send(string text) {
        List<string> answer = ChatConsole.ExecuteCommandText(text);
        if (answer != null) {
            foreach (string line in answer) {
                Channel.AddLogMessage(new ChatMessage(0, null, line, (ChatKind)0), LogBounds.Width, Color.Orange, Color.Orange);
            }
            return;
        }
        if (GameSession.ChatSession == null) {
            return;
        }
        GameSession.ChatSession.PrivateMessage(new IrcTarget(channelName), text);
        string nickname = GameSession.ChatSession.Nickname;
        Channel.AddLogMessage(new ChatMessage(0, nickname, text, (ChatKind)0), LogBounds.Width, GetNameColor(nickname), GetTextColor(nickname));
    }

    // Colour of a player's name: founders (GameSession.FounderLevels) stand out.
    internal static Color GetNameColor(string name) {
        if (GameSession.FounderLevels != null) {
            foreach (GuncraftDataService.FounderInfo founder in GameSession.FounderLevels) {
                if (founder.founder_level > 0 && string.Equals(founder.user_name, name, StringComparison.InvariantCultureIgnoreCase)) {
                    return Color.Gold;
                }
            }
        }
        return Color.White;
    }

    // Colour of the text a player writes.
    internal static Color GetTextColor(string name) {
        return Color.White;
    }

    // Splits a chat command into at most count words.
    internal static string[] Split(string text, int count) {
        return text.Split(new[] { ' ' }, count, StringSplitOptions.RemoveEmptyEntries);
    }
}
