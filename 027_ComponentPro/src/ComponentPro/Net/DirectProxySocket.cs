/*
 * Gives a direct TCP channel with no proxy hop: it connects straight to a named host or an
 * endpoint, or it opens a listener on the local address of another channel and takes one incoming
 * connection. Each Begin method wraps the synchronous Connect, Listen or Accept in an
 * AsyncMethodResult that StartAsyncCall starts. The matching End method checks the method name,
 * waits, and rethrows any failure as a ProxySocketException. Listen, Accept and Close share the
 * listenerSocket field, so Listen must finish before Accept is called.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;
namespace ComponentPro.Net {
    class DirectProxySocket : ProxyChannel, ComponentPro.IAsyncOperationOwner {
        Socket listenerSocket;
        /// <summary>
        /// The getter always returns null and the setter discards its value, so no operation state
        /// is kept through this interface.
        /// </summary>
        AsyncOperation ComponentPro.IAsyncOperationOwner.CurrentOperation {
            get {
                return null;
            }
            set {
            }
        }
        IAsyncResult StartAsyncCall(AsyncCallback callback, object state, string methodName, Delegate method, params object[] args) {
            // When the params array itself is passed as null, it becomes a one-element array
            // holding null.
            args = args ?? new object[] { null };
            ComponentPro.Net.BribeNex.iOS.AsyncMethodResult result = new ComponentPro.Net.BribeNex.iOS.AsyncMethodResult(methodName, method, callback, state, args);
            result.Start();
            return result;
        }
        object EndAsyncCall(IAsyncResult asyncResult, string methodName) {
            ComponentPro.Net.BribeNex.iOS.AsyncMethodResult result = asyncResult as ComponentPro.Net.BribeNex.iOS.AsyncMethodResult;
            // The name check rejects a result from another Begin method, so a BeginAccept result
            // passed to EndConnect fails here because "Accept" is not "Connect".
            if (result == null || result.MethodName != methodName)
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "The IAsyncResult object supplied to End{0} was not returned from the corresponding Begin{0} method on this class.", methodName), "asyncResult");
            WaitForOperation(result);
            object returnValue = result.End();
            // A returned Exception object is treated as the failure of the wrapped call, not as
            // its result.
            Exception error = returnValue as Exception;
            if (error != null) {
                ProxySocketException proxyError = error as ProxySocketException;
                // A proxy error is rebuilt with the same message, status and error code and keeps
                // the original as its inner exception. Any other exception becomes an AsyncError.
                if (proxyError != null)
                    throw new ProxySocketException(proxyError.Message, proxyError.Status, proxyError.ErrorCode, proxyError);
                else
                    throw new ProxySocketException("Asynchronous call exception.", ProxySocketExceptionStatus.AsyncError, error);
            }
            // This is null for Connect and Accept, and the IPEndPoint that EndListen casts for
            // Listen.
            return returnValue;
        }
        /// <summary>
        /// The host overload passes IPAddress.None, which Connect ignores because the host is
        /// non-null; the endpoint overload passes a null host so that Connect uses the address as
        /// given.
        /// </summary>
        public override IAsyncResult BeginConnect(string host, int port, AsyncCallback callback, object state) { return StartAsyncCall(callback, state, "Connect", new ConnectHandler(Connect), new object[] { host, IPAddress.None, port }); } public override IAsyncResult BeginConnect(IPEndPoint remoteEndPoint, AsyncCallback callback, object state) { return StartAsyncCall(callback, state, "Connect", new ConnectHandler(Connect), new object[] { null, remoteEndPoint.Address, remoteEndPoint.Port }); }
        public override IAsyncResult BeginAccept(AsyncCallback callback, object state) { return StartAsyncCall(callback, state, "Accept", new AcceptHandler(Accept)); }
        public override IAsyncResult BeginListen(ProxyChannel controlSocket, AsyncCallback callback, object state) { return StartAsyncCall(callback, state, "Listen", new ListenHandler(Listen), new object[] { controlSocket }); }
        public override void EndConnect(IAsyncResult asyncResult) { EndAsyncCall(asyncResult, "Connect"); }
        public override void EndAccept(IAsyncResult asyncResult) { EndAsyncCall(asyncResult, "Accept"); }
        public override IPEndPoint EndListen(IAsyncResult asyncResult) { return (IPEndPoint)EndAsyncCall(asyncResult, "Listen"); }
        /// <summary>
        /// The parameter order of each delegate must match the object arrays that the Begin methods
        /// build, because the arguments are passed by position.
        /// </summary>
        delegate void ConnectHandler(string host, IPAddress address, int port); delegate void AcceptHandler(); delegate IPEndPoint ListenHandler(ProxyChannel controlSocket);
        internal void Connect(string host, IPAddress address, int port) {
            IPEndPoint endPoint;
            if (host != null) {
                IPHostEntry hostEntry;
                // Failures from ProxySocket.ToAsciiHostName and from the DNS lookup are both reported as
                // UnknownHost.
                try {
                    host = ProxySocket.ToAsciiHostName(host);
                    hostEntry = Dns.GetHostEntry(host);
                } catch (Exception ex) {
                    throw new ProxySocketException(ex.Message, ProxySocketExceptionStatus.UnknownHost, ex);
                }
                // The endpoint comes from the resolved host entry plus the requested port.
                endPoint = ProxySocket.GetEndPoint(hostEntry, port);
            } else {
                endPoint = new IPEndPoint(address, port);
            }
            // The socket is created in the endpoint's address family, so an IPv6 target gets an
            // IPv6 socket.
            AttachSocket(CreateSocket(endPoint.AddressFamily), true);
            try {
                InnerSocket.Connect(endPoint);
            } catch (SocketException socketError) {
                // A SocketException goes through the constructor that takes the socket error. Any
                // other exception below is also reported as ConnectionFailed, with its message
                // kept.
                throw new ProxySocketException(socketError, ProxySocketExceptionStatus.ConnectionFailed);
            } catch (Exception ex) {
                throw new ProxySocketException(ex.Message, ProxySocketExceptionStatus.ConnectionFailed, ex);
            }
        }
        public IPEndPoint Listen(ProxyChannel controlSocket) {
            try {
                // The listener takes the address and family of the control channel's local
                // endpoint, so it sits on the same interface the control connection already uses.
                IPEndPoint localEndPoint = (IPEndPoint)controlSocket.InnerSocket.LocalEndPoint;
                listenerSocket = CreateSocket(localEndPoint.AddressFamily);
                LocalPortRange.Bind(listenerSocket, localEndPoint.Address);
                // The backlog of 0 fits a listener that takes only one connection.
                listenerSocket.Listen(0);
                // The endpoint actually bound is returned, because the port is chosen inside
                // LocalPortRange.Bind and the caller must learn it.
                return (IPEndPoint)listenerSocket.LocalEndPoint;
            } catch (SocketException socketError) {
                throw new ProxySocketException(socketError);
            }
        }
        public void Accept() {
            try {
                // Listen must run first to set listenerSocket; only one connection is accepted,
                // then the listener is closed.
                Socket acceptedSocket = listenerSocket.Accept();
                AttachSocket(acceptedSocket, false);
                listenerSocket.Close();
            } catch (SocketException socketError) {
                throw new ProxySocketException(socketError);
            }
        }
        public override void Close() {
            // The null check covers a channel where Listen never ran. Only the listener is closed
            // here.
            if (listenerSocket != null) listenerSocket.Close();
        }
    }
}
