using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using ComponentPro.Diagnostics;
using ComponentPro.Net;

// Written from the fields and callers of SshTunnel (global_header.cs) and TerminalShellPortForward: the tunnel's
// start and close, its handler TunnelHandler (a direct-tcpip channel and a TerminalShellPortForward for each accepted
// connection), the listener on the local end point (SecureShellForwardingHandle), the trace they report to (ITunnelOwner),
// and the SshClient members they call.
namespace ComponentPro.Net.Terminal
{
    public partial class SshTunnel
    {
        /// <summary>
        /// Forwards the connections made to the local end point through the client's SSH connection to the host
        /// and port, as the server reaches them (a local port forward).
        /// </summary>
        public SshTunnel(SshClient client, IPEndPoint localEndPoint, string host, int port)
        {
            if (client == null)
                throw new ArgumentNullException("client");
            if (localEndPoint == null)
                throw new ArgumentNullException("localEndPoint");
            if (host == null)
                throw new ArgumentNullException("host");
            if (port < 1 || port > 65535)
                throw new ArgumentOutOfRangeException("port", port, "Argument is out of range of valid values.");
            _client = client;
            _connection = client.TunnelConnection;
            _host = host;
            _port = port;
            _handler = new TunnelHandler(this, client, _connection, host, port);
            _forwardingHandle = new SecureShellForwardingHandle(localEndPoint, _handler.OnAccepted, this);
            _localEndPoint = _forwardingHandle.LocalEndPoint;
        }

        /// <summary>The local end point that connections are forwarded from.</summary>
        public IPEndPoint LocalEndPoint
        {
            get { return _localEndPoint; }
        }

        /// <summary>Stops listening; with closing, also ends the forwarded connections.</summary>
        private void Shutdown(bool closing)
        {
            if (_closed)
                return;
            _closed = true;
            _forwardingHandle.Dispose();
            if (closing)
                _handler.Close();
        }

        private void Trace(TraceEventType level, string message, Exception error)
        {
            _client.TraceEvent(level, 0, "{0}: {1}", message, error);
        }
    }

    public partial class SshClient
    {
        /// <summary>The authenticated connection a tunnel opens its channels on.</summary>
        internal SecureShellConnection TunnelConnection
        {
            get
            {
                CheckConnected();
                return _connection;
            }
        }

        /// <summary>A forwarded connection whose channel the server closed.</summary>
        internal void UpdateTerminalPortForwarded(TerminalShellPortForward forward)
        {
            TraceEvent(TraceEventType.Verbose, 0, "Port forwarding {0} closed by the server.", forward.ID);
        }
    }

    /// <summary>Where a tunnel's parts report errors.</summary>
    internal interface ITunnelOwner
    {
        void Trace(TraceEventType level, string message, Exception error);
    }

    /// <summary>Opens a direct-tcpip channel for each accepted connection and relays it (TerminalShellPortForward).</summary>
    internal sealed class TunnelHandler
    {
        private readonly ITunnelOwner owner;
        private readonly SshClient client;
        private readonly SecureShellConnection connection;
        private readonly string host;
        private readonly int port;
        private readonly List<TerminalShellPortForward> forwards = new List<TerminalShellPortForward>();

        public TunnelHandler(ITunnelOwner owner, SshClient client, SecureShellConnection connection, string host, int port)
        {
            this.owner = owner;
            this.client = client;
            this.connection = connection;
            this.host = host;
            this.port = port;
        }

        /// <summary>An accepted local connection.</summary>
        public void OnAccepted(Socket socket)
        {
            try
            {
                IPEndPoint peer = (IPEndPoint)socket.RemoteEndPoint;
                SecureShellChannel channel = connection.OpenDirectTcpip(host, port, peer.Address.ToString(), peer.Port);
                TerminalShellPortForward forward = new TerminalShellPortForward(client, socket, channel);
                lock (forwards)
                    forwards.Add(forward);
            }
            catch (Exception error)
            {
                owner.Trace(TraceEventType.Error, "Error while opening the forwarded channel", error);
                socket.Close();
            }
        }

        public void Close()
        {
            TerminalShellPortForward[] open;
            lock (forwards)
            {
                open = forwards.ToArray();
                forwards.Clear();
            }
            foreach (TerminalShellPortForward forward in open)
            {
                forward.CloseRemote();
                forward.CloseLocal();
            }
        }
    }

    /// <summary>Listens on the tunnel's local end point and hands each accepted connection on.</summary>
    internal sealed class SecureShellForwardingHandle : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Action<Socket> accepted;
        private readonly ITunnelOwner owner;

        public SecureShellForwardingHandle(IPEndPoint localEndPoint, Action<Socket> accepted, ITunnelOwner owner)
        {
            this.accepted = accepted;
            this.owner = owner;
            listener = new TcpListener(localEndPoint);
            listener.Start();
            listener.BeginAcceptSocket(OnAccept, null);
        }

        public IPEndPoint LocalEndPoint
        {
            get { return (IPEndPoint)listener.LocalEndpoint; }
        }

        private void OnAccept(IAsyncResult result)
        {
            Socket socket;
            try
            {
                socket = listener.EndAcceptSocket(result);
                listener.BeginAcceptSocket(OnAccept, null);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (Exception error)
            {
                // the listener was stopped
                owner.Trace(TraceEventType.Verbose, "Listening ended", error);
                return;
            }
            accepted(socket);
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
