/*
 * Provides the blocking connect, listen and accept steps that the asynchronous wrappers run
 * through the three delegate types. Connect either resolves a host name or uses a given address,
 * then creates a socket of the matching address family and connects, reporting failures as
 * ProxySocketException with a status. Listen opens the shared listener field, so Accept must be
 * called after it. Accept takes a single incoming connection as this socket and then closes the
 * listener.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;

namespace ComponentPro.Net.WhoIs
{
    internal partial class TcpSocket : SocketBase, ISocketAsync
    {
        Socket listener;

        delegate void ConnectCallback(string host, IPAddress ip, int port);
        delegate void AcceptCallback();
        delegate IPEndPoint ListenCallback(SocketBase localSocket);

        internal void Connect(string host, IPAddress ip, int port)
        {
            IPEndPoint endPoint;
            if (host != null)
            {
                IPHostEntry ipHostEntry;
                try
                {
                    host = VisualHostExtensions.VisualHost(host);
                    ipHostEntry = Dns.GetHostEntry(host);
                }
                catch (Exception e)
                {
                    // Any failure while converting the host or looking it up is reported as
                    // UnknownHost.
                    throw new ProxySocketException(e.Message, ProxySocketExceptionStatus.UnknownHost, e);
                }

                endPoint = VisualHostExtensions.GetIPEndPoint(ipHostEntry, port);
            }
            else
            {
                endPoint = new IPEndPoint(ip, port);
            }

            // The socket is created only after the endpoint is known, so its address family
            // matches the target.
            Initialize(Create(endPoint.AddressFamily), true);

            try
            {
                systemSocket.Connect(endPoint);
            }
            catch (SocketException e)
            {
                // A SocketException goes to its own constructor overload; any other failure is
                // wrapped with its message. Both carry the ConnectionFailed status.
                throw new ProxySocketException(e, ProxySocketExceptionStatus.ConnectionFailed);
            }
            catch (Exception e)
            {
                throw new ProxySocketException(e.Message, ProxySocketExceptionStatus.ConnectionFailed, e);
            }
        }

        #region ISocketSync Members

        public IPEndPoint Listen(SocketBase localSocket)
        {
            try
            {
                // The listener takes its address family from the already-bound local socket.
                IPEndPoint localEndPoint = (IPEndPoint)localSocket.systemSocket.LocalEndPoint;
                listener = Create(localEndPoint.AddressFamily);
                SocketPropertyHelper.ReuseAddress(listener, localEndPoint.Address);
                // Backlog 0 is passed because this listener serves a single connection.
                listener.Listen(0);
                return (IPEndPoint)listener.LocalEndPoint;
            }
            catch (SocketException e)
            {
                throw new ProxySocketException(e);
            }
        }

        public void Accept()
        {
            try
            {
                Socket socket = listener.Accept();
                Initialize(socket, false);
                // The listener is closed once one connection is accepted.
                listener.Close();
            }
            catch (SocketException e)
            {
                throw new ProxySocketException(e);
            }
        }

        public override void Close()
        {
            // A null listener means Listen never ran, so there is nothing to close.
            if (listener != null)
            {
                listener.Close();
            }
        }

        #endregion
    }
}
