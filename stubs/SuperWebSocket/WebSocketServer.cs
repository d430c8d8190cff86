// Stands in for SuperWebSocket (SuperSocket/SuperWebSocket, not served on NuGet): a RFC 6455 text server with
// only the members PrisaLio calls; TcpListener plus one thread per connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;

namespace SuperWebSocket
{
    public class WebSocketServer
    {
        public event SessionHandler<WebSocketSession> NewSessionConnected;
        public event SessionHandler<WebSocketSession, CloseReason> SessionClosed;
        public event SessionHandler<WebSocketSession, string> NewMessageReceived;

        ServerConfig config;
        TcpListener listener;
        readonly List<WebSocketSession> sessions = new List<WebSocketSession>();

        /// <summary>
        /// Setup only stores config; it ignores rootConfig and always returns true, whereas the
        /// library's Setup checks the configuration and returns false when it is invalid.
        /// </summary>
        public bool Setup(RootConfig rootConfig, ServerConfig config)
        {
            this.config = config;
            return true;
        }

        /// <summary>
        /// Start always returns true here: an Ip that cannot be parsed or a port already in use
        /// makes IPAddress.Parse or TcpListener.Start throw, whereas the library's Start returns
        /// false when it fails.
        /// </summary>
        public bool Start()
        {
            var ip = string.IsNullOrEmpty(config.Ip) || config.Ip == "Any" ? IPAddress.Any : IPAddress.Parse(config.Ip);
            listener = new TcpListener(ip, config.Port);
            listener.Start();
            var l = listener;
            new Thread(() => Accept(l)) { IsBackground = true }.Start();
            return true;
        }

        public void Stop()
        {
            listener?.Stop();
            listener = null;
            lock (sessions)
                foreach (var s in sessions.ToArray()) s.Close(CloseReason.ServerShutdown, 1001);
        }

        void Accept(TcpListener l)
        {
            while (true)
            {
                TcpClient c;
                try { c = l.AcceptTcpClient(); } catch { return; }
                var s = new WebSocketSession(c);
                lock (sessions)
                {
                    if (config.MaxConnectionNumber > 0 && sessions.Count >= config.MaxConnectionNumber) { c.Close(); continue; }
                    sessions.Add(s);
                }
                new Thread(() => Run(s)) { IsBackground = true }.Start();
            }
        }

        void Run(WebSocketSession s)
        {
            bool open = false;
            try
            {
                if (!Handshake(s.stream)) return;
                open = true;
                NewSessionConnected?.Invoke(s);
                var message = new MemoryStream();
                int messageOp = 0;
                while (true)
                {
                    var h = ReadExact(s.stream, 2);
                    bool fin = (h[0] & 0x80) != 0, masked = (h[1] & 0x80) != 0;
                    int op = h[0] & 0x0F;
                    long len = h[1] & 0x7F;
                    if (len >= 126)
                    {
                        var ext = ReadExact(s.stream, len == 126 ? 2 : 8);
                        len = 0;
                        foreach (var b in ext) len = (len << 8) | b;
                    }
                    if (!masked || len < 0 || message.Length + len > Math.Max(config.MaxRequestLength, 125))
                    { s.Close(CloseReason.ProtocolError, masked ? 1009 : 1002); return; }
                    var mask = ReadExact(s.stream, 4);
                    var data = ReadExact(s.stream, (int)len);
                    for (int i = 0; i < data.Length; i++) data[i] ^= mask[i & 3];
                    if (op == 8) { s.Close(CloseReason.ClientClosing, data.Length >= 2 ? (data[0] << 8) | data[1] : 1000); return; }
                    if (op == 9) { s.SendFrame(10, data); continue; }
                    if (op == 10) continue;
                    if (op != 0) { messageOp = op; message.SetLength(0); }
                    message.Write(data, 0, data.Length);
                    if (!fin) continue;
                    // Only text messages reach a handler: a finished binary message (opcode 2) is
                    // dropped without any event, while the library raises NewDataReceived for it.
                    if (messageOp == 1) NewMessageReceived?.Invoke(s, Encoding.UTF8.GetString(message.ToArray()));
                    message.SetLength(0);
                }
            }
            catch { }
            finally
            {
                s.Close(CloseReason.SocketError, 0);
                lock (sessions) sessions.Remove(s);
                if (open) SessionClosed?.Invoke(s, s.reason);
            }
        }

        bool Handshake(Stream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0 || head.Length > Math.Max(config.MaxRequestLength, 8192)) return false;
                head.Append((char)b);
            }
            string key = null, upgrade = null;
            foreach (var line in head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int c = line.IndexOf(':');
                if (c < 0) continue;
                var name = line.Substring(0, c).Trim().ToLowerInvariant();
                if (name == "sec-websocket-key") key = line.Substring(c + 1).Trim();
                if (name == "upgrade") upgrade = line.Substring(c + 1).Trim();
            }
            string reply;
            if (key == null || !"websocket".Equals(upgrade, StringComparison.OrdinalIgnoreCase))
                reply = "HTTP/1.1 400 Bad Request\r\nConnection: close\r\nContent-Length: 0\r\n\r\n";
            else using (var sha = SHA1.Create())
                    reply = "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: "
                        + Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11"))) + "\r\n\r\n";
            var bytes = Encoding.ASCII.GetBytes(reply);
            stream.Write(bytes, 0, bytes.Length);
            return key != null && reply.StartsWith("HTTP/1.1 101");
        }

        static byte[] ReadExact(Stream stream, int n)
        {
            var buf = new byte[n];
            for (int got = 0, r; got < n; got += r)
                if ((r = stream.Read(buf, got, n - got)) <= 0) throw new EndOfStreamException();
            return buf;
        }
    }

    public class WebSocketSession
    {
        public string SessionID { get; private set; }
        internal readonly Stream stream;
        internal CloseReason reason = CloseReason.Unknown;
        readonly TcpClient client;
        readonly object sendLock = new object();
        bool closed;

        internal WebSocketSession(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
            SessionID = Guid.NewGuid().ToString();
        }

        /// <summary>Sends one text frame; on a closed or broken connection nothing is sent.</summary>
        public void Send(string message)
        {
            try { SendFrame(1, Encoding.UTF8.GetBytes(message)); }
            catch { Close(CloseReason.SocketError, 0); }
        }

        internal void SendFrame(int opcode, byte[] data)
        {
            var frame = new MemoryStream();
            frame.WriteByte((byte)(0x80 | opcode));
            if (data.Length < 126) frame.WriteByte((byte)data.Length);
            else if (data.Length < 65536) { frame.WriteByte(126); frame.WriteByte((byte)(data.Length >> 8)); frame.WriteByte((byte)data.Length); }
            else { frame.WriteByte(127); for (int i = 7; i >= 0; i--) frame.WriteByte((byte)((long)data.Length >> (8 * i))); }
            frame.Write(data, 0, data.Length);
            lock (sendLock)
            {
                if (closed) return;
                stream.Write(frame.GetBuffer(), 0, (int)frame.Length);
            }
        }

        /// <summary>Records the first reason, sends a close frame when a code is given, and drops the connection.</summary>
        internal void Close(CloseReason why, int code)
        {
            lock (sendLock)
            {
                if (closed) return;
                reason = why;
                if (code > 0) try { SendFrame(8, new[] { (byte)(code >> 8), (byte)code }); } catch { }
                closed = true;
                client.Close();
            }
        }
    }
}
