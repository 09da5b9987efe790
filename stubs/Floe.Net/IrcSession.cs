// Stands in for the Floe.Net IRC client library: one IRC session over TCP (RFC 1459 client side), only the members the game calls.
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Floe.Net
{
    public enum IrcSessionState
    {
        Disconnected,
        Connecting,
        Connected
    }

    public enum IrcCode
    {
        ErrNoSuchNick = 401
    }

    // Proxy settings of a connection; the session connects directly.
    public sealed class ProxyInfo
    {
    }

    public sealed class IrcTarget
    {
        public IrcTarget(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return this.Name;
        }
    }

    public sealed class IrcPeer
    {
        // prefix: nick!user@host, or a server name.
        internal IrcPeer(string prefix)
        {
            int end = prefix.IndexOfAny(new[] { '!', '@' });
            this.Nickname = end < 0 ? prefix : prefix.Substring(0, end);
        }

        public string Nickname { get; private set; }
    }

    public sealed class IrcMessage
    {
        // Parses one line: [":" prefix " "] command {" " param} [" :" trailing].
        internal IrcMessage(string line)
        {
            if (line.StartsWith(":"))
            {
                int space = line.IndexOf(' ');
                this.Prefix = space < 0 ? line.Substring(1) : line.Substring(1, space - 1);
                line = space < 0 ? string.Empty : line.Substring(space + 1);
            }
            string trailing = null;
            int colon = line.IndexOf(" :");
            if (colon >= 0)
            {
                trailing = line.Substring(colon + 2);
                line = line.Substring(0, colon);
            }
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            this.Command = words.Length > 0 ? words[0].ToUpperInvariant() : string.Empty;
            int count = Math.Max(words.Length - 1, 0) + (trailing != null ? 1 : 0);
            this.Parameters = new string[count];
            Array.Copy(words, Math.Min(1, words.Length), this.Parameters, 0, Math.Max(words.Length - 1, 0));
            if (trailing != null)
                this.Parameters[count - 1] = trailing;
        }

        public string Prefix { get; private set; }

        public string Command { get; private set; }

        public string[] Parameters { get; private set; }
    }

    public class IrcEventArgs : EventArgs
    {
        internal IrcEventArgs(IrcMessage message)
        {
            this.Message = message;
        }

        public IrcMessage Message { get; private set; }
    }

    public sealed class IrcMessageEventArgs : IrcEventArgs
    {
        internal IrcMessageEventArgs(IrcMessage message) : base(message)
        {
            this.From = new IrcPeer(message.Prefix ?? string.Empty);
            this.To = new IrcTarget(message.Parameters[0]);
            this.Text = message.Parameters[1];
        }

        public IrcPeer From { get; private set; }

        public IrcTarget To { get; private set; }

        public string Text { get; private set; }
    }

    public sealed class IrcSession
    {
        // Wait before a new connection attempt when autoReconnect is on.
        private const int ReconnectDelay = 10000;

        private readonly object sync = new object();
        private TcpClient client;
        private StreamWriter writer;
        private bool quitting;

        public event EventHandler<IrcMessageEventArgs> PrivateMessaged;

        public event EventHandler<IrcEventArgs> RawMessageReceived;

        public string Nickname { get; private set; }

        public IrcSessionState State { get; private set; }

        // Connects in the background and registers with NICK/USER (PASS first when a password is given);
        // the state turns Connected on the server's welcome (001). findExternalAddress is not used.
        public void Open(string server, int port, bool isSecure, string nickname, string userName, string fullname,
            bool autoReconnect, string password, bool invisible, bool findExternalAddress, ProxyInfo proxy)
        {
            this.Nickname = nickname;
            this.quitting = false;
            this.State = IrcSessionState.Connecting;
            Thread thread = new Thread(() =>
            {
                do
                {
                    this.State = IrcSessionState.Connecting;
                    try
                    {
                        this.Run(server, port, isSecure, nickname, userName, fullname, password, invisible);
                    }
                    catch (Exception)
                    {
                    }
                    this.Close();
                    if (autoReconnect && !this.quitting)
                        Thread.Sleep(ReconnectDelay);
                }
                while (autoReconnect && !this.quitting);
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void PrivateMessage(IrcTarget target, string text)
        {
            this.Send("PRIVMSG " + target.Name + " :" + text);
        }

        public void Join(string channel)
        {
            this.Send("JOIN " + channel);
        }

        public void Part(string channel)
        {
            this.Send("PART " + channel);
        }

        public void Quit(string text)
        {
            this.quitting = true;
            this.Send("QUIT :" + text);
            this.Close();
        }

        private void Run(string server, int port, bool isSecure, string nickname, string userName, string fullname,
            string password, bool invisible)
        {
            TcpClient tcp = new TcpClient(server, port);
            Stream stream = tcp.GetStream();
            if (isSecure)
            {
                SslStream ssl = new SslStream(stream);
                ssl.AuthenticateAsClient(server);
                stream = ssl;
            }
            StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
            lock (this.sync)
            {
                this.client = tcp;
                this.writer = new StreamWriter(stream, new UTF8Encoding(false));
                this.writer.NewLine = "\r\n";
                this.writer.AutoFlush = true;
            }
            if (!string.IsNullOrEmpty(password))
                this.Send("PASS " + password);
            this.Send("NICK " + nickname);
            this.Send("USER " + userName + (invisible ? " 8 * :" : " 0 * :") + fullname);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length == 0)
                    continue;
                IrcMessage message = new IrcMessage(line);
                if (message.Command == "PING")
                {
                    this.Send("PONG :" + (message.Parameters.Length > 0 ? message.Parameters[0] : string.Empty));
                }
                else if (message.Command == "001")
                {
                    if (message.Parameters.Length > 0)
                        this.Nickname = message.Parameters[0];
                    this.State = IrcSessionState.Connected;
                }
                EventHandler<IrcEventArgs> raw = this.RawMessageReceived;
                if (raw != null)
                    raw(this, new IrcEventArgs(message));
                EventHandler<IrcMessageEventArgs> privateMessaged = this.PrivateMessaged;
                if (message.Command == "PRIVMSG" && message.Parameters.Length > 1 && privateMessaged != null
                    && "#&+!".IndexOf(message.Parameters[0][0]) < 0)
                    privateMessaged(this, new IrcMessageEventArgs(message));
            }
        }

        // Sends one line; while there is no connection the line is dropped.
        private void Send(string line)
        {
            lock (this.sync)
            {
                if (this.writer == null)
                    return;
                try
                {
                    this.writer.WriteLine(line);
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private void Close()
        {
            lock (this.sync)
            {
                if (this.client != null)
                    this.client.Close();
                this.client = null;
                this.writer = null;
            }
            this.State = IrcSessionState.Disconnected;
        }
    }
}
