// Stands in for SuperSocket.SocketBase (SuperSocket/SuperWebSocket, not served on NuGet): only the types PrisaLio uses.
namespace SuperSocket.SocketBase
{
    public delegate void SessionHandler<TSession>(TSession session);
    public delegate void SessionHandler<TSession, TParam>(TSession session, TParam value);

    public enum CloseReason { Unknown, ServerShutdown, ClientClosing, ServerClosing, ProtocolError, SocketError }
}

namespace SuperSocket.SocketBase.Config
{
    public class RootConfig
    {
        public bool DisablePerformanceDataCollector { get; set; }
    }

    public class ServerConfig
    {
        public string Name { get; set; }
        /// <summary>"Any" (or empty) listens on all IPv4 addresses, else an address.</summary>
        public string Ip { get; set; }
        public int Port { get; set; }
        public int MaxConnectionNumber { get; set; } = 100;
        /// <summary>Largest message (and handshake) in bytes that a client may send.</summary>
        public int MaxRequestLength { get; set; } = 1024;
    }
}

namespace SuperSocket.SocketBase.Protocol
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public interface IRequestInfo { }
}
