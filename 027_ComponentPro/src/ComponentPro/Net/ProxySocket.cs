/*
 * Wraps a TCP connection that reaches its peer through a proxy, and offers socket-style send,
 * receive, poll and endpoint members on top of a ProxyChannel that performs the proxy handshake.
 * The object keeps its own copy of the proxy settings and one channel. Connect, listen and accept
 * are handed to that channel, and once each finishes, the channel's InnerSocket is copied into
 * innerSocket, which the data calls then use directly. The synchronous Connect, Listen and Accept
 * are built from the Begin/End pairs. Timeout and buffer sizes are stored here and pushed to the
 * socket or channel when set or just before a connect. Static helpers cover host-name conversion,
 * endpoint lookup, IPv4 packing and tracing.
 */
using System;
using System.IO;
using System.Net;
using System.Globalization;
using System.Threading;
using System.Net.Sockets;
using System.Diagnostics;

namespace ComponentPro.Net {
    internal partial class ProxySocket: IStreamSocket, ISocket {
        /// <summary>
        /// Channel that runs the proxy protocol; set to null by Close, which is the disposed state
        /// that CheckNotDisposed tests for.
        /// </summary>
        private ProxyChannel proxyChannel;
        /// <summary>
        /// Socket used for all data transfer once a connect, listen or accept has completed; null
        /// before that and after Close.
        /// </summary>
        private Socket innerSocket;
        private int receiveBufferSize= 8192;
        private int sendBufferSize= 8192;
        /// <summary>
        /// int.MaxValue is the initial "not set" value, which the Timeout getter reports as -1;
        /// once Timeout is set the field holds -1 or a value of at least 500.
        /// </summary>
        private int socketTimeout= int.MaxValue;
        /// <summary>
        /// Private copy of the settings, so later changes to the caller's object do not affect this
        /// socket; ApplyBypass may replace it.
        /// </summary>
        private WebProxyEx proxy;
        public string ProxyHost {
            get { return proxy.Server; }
        }
        public int ProxyPort {
            get { return proxy.Port; }
        }
        public PortRange LocalPortRange {
            get { return proxy.LocalPortRange; }
        }
        public ProxyType ProxyType {
            get { return proxy.ProxyType; }
        }
        public ProxyHttpConnectAuthMethod AuthenticationMethod {
            get { return proxy.AuthenticationMethod; }
        }
        public string UserName {
            get { return proxy.UserName; }
        }
        public string Password {
            get { return proxy.Password; }
        }
        public string Domain {
            get { return proxy.Domain; }
        }
        public int ReceiveBufferSize {
            get { return receiveBufferSize; }
            // Values below 1024 are raised to 1024; the value reaches the channel only at the next
            // BeginConnect or EndAccept.
            set { receiveBufferSize= Math.Max(1024, value); }
        }
        public int SendBufferSize {
            get { return sendBufferSize; }
            set { sendBufferSize= Math.Max(1024, value); }
        }
        public int Timeout {
            get {
                // The initial int.MaxValue is shown to callers as -1, the same value an explicit
                // infinite timeout stores.
                if (socketTimeout == int.MaxValue) {
                    return -1;
                }
                return socketTimeout;
            }
            set {
                if (value < -1) {
                    throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
                }
                // Normalizes the input: 0 or -1 becomes -1 (no timeout), 1 to 499 is raised to 500
                // (e.g. 200 becomes 500), and 500 or more is kept as is; anything below -1 was
                // already rejected.
                if (value < 1) {
                    socketTimeout= -1;
                } else if (value < 500) {
                    socketTimeout= 500;
                } else {
                    socketTimeout= value;
                }
                // Local copies guard against Close nulling the fields between the null check and
                // the use; the new value applies at once to an open socket and to the channel.
                Socket socket= innerSocket;
                if (socket != null) {
                    socket.SendTimeout= socketTimeout;
                    socket.ReceiveTimeout= socketTimeout;
                }
                ProxyChannel controlChannel= proxyChannel;
                if (controlChannel != null) {
                    controlChannel.Timeout= socketTimeout;
                }
            }
        }
        public Socket InnerSocket {
            get { return innerSocket; }
        }
        IStreamSocketFactory IStreamSocket.Factory {
            get { return proxy; }
        }
        /// <summary>
        /// Null both before a connection exists and when the socket's endpoint is not an
        /// IPEndPoint.
        /// </summary>
        public EndPoint RemoteEndPoint {
            get {
                if (innerSocket == null) {
                    return null;
                } else {
                    return innerSocket.RemoteEndPoint as IPEndPoint;
                }
            }
        }
        public EndPoint LocalEndPoint {
            get {
                if (innerSocket == null) {
                    return null;
                } else {
                    return innerSocket.LocalEndPoint as IPEndPoint;
                }
            }
        }
        public int Available {
            get {
                if (innerSocket == null) {
                    return 0;
                } else {
                    return innerSocket.Available;
                }
            }
        }
        public bool Connected {
            get {
                if (innerSocket == null) {
                    return false;
                } else {
                    return innerSocket.Connected;
                }
            }
        }
        /// <summary>
        /// With no socket, this reports true so that a caller polling for readability sees the
        /// socket as ready and finds it closed on the next call.
        /// </summary>
        public bool Poll(int microSeconds, SelectMode mode) {
            if (innerSocket == null) {
                return true;
            }
            try {
                return innerSocket.Poll(microSeconds, mode);
            } catch (SocketException excp) {
                int errorCode = excp.ErrorCode;
                // Socket error code 10038 is treated as a closed socket: this object is closed and
                // true is returned; any other error is rethrown.
                if (errorCode == 10038) {
                    Close();
                    return true;
                } else {
                    throw;
                }
            }
        }
        public IntPtr Handle {
            get {
                if (innerSocket == null) {
                    return IntPtr.Zero;
                } else {
                    return innerSocket.Handle;
                }
            }
        }
        /// <summary>
        /// Sets only the send buffer: 32 KB on Windows NT version 6.2 or later and 8 KB elsewhere;
        /// the receive buffer keeps its field default of 8192.
        /// </summary>
        private void InitBufferSizes() {
            OperatingSystem os= Environment.OSVersion;
            if (os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor >= 2) {
                sendBufferSize= 32 * 1024;
            } else {
                sendBufferSize= 8 * 1024;
            }
        }
        public ProxySocket(): this(new WebProxyEx()) {
        }
        /// <summary>
        /// Adopts an already connected blocking TCP stream socket, so data calls work without going
        /// through a proxy connect.
        /// </summary>
        public ProxySocket(Socket socket): this(new WebProxyEx()) {
            if (socket == null) {
                throw new ArgumentNullException("socket");
            }
            if (socket.SocketType != SocketType.Stream) {
                throw new ArgumentException("Only stream sockets are supported.", "socket");
            }
            if (!socket.Blocking) {
                throw new ArgumentException("Non-blocking sockets are not supported.", "socket");
            }
            if (socket.ProtocolType != ProtocolType.Tcp) {
                throw new ArgumentException("Only TCP sockets are supported.", "socket");
            }
            // The chained constructor has already created proxyChannel, so the socket is attached
            // to that channel and also kept as innerSocket.
            proxyChannel.AttachSocket(socket);
            innerSocket= socket;
        }
        /// <summary>
        /// Copies each setting field by field and then creates the channel from the caller's
        /// settings with the initial timeout.
        /// </summary>
        public ProxySocket(WebProxyEx proxySettings) {
            proxy= new WebProxyEx();
            proxy.ProxyType= proxySettings.ProxyType;
            proxy.AuthenticationMethod= proxySettings.AuthenticationMethod;
            proxy.Server= proxySettings.Server;
            proxy.Port= proxySettings.Port;
            proxy.UserName= proxySettings.UserName;
            proxy.Password= proxySettings.Password;
            proxy.Domain= proxySettings.Domain;
            proxy.Encoding= proxySettings.Encoding;
            proxy.SendRetryTimeout= proxySettings.SendRetryTimeout;
            proxy.LocalPortRange= proxySettings.LocalPortRange;
            // The channel's socket is not read here, so innerSocket stays null until a connect,
            // listen or accept completes.
            proxyChannel= ProxyChannel.Create(proxySettings, socketTimeout, false);
            InitBufferSizes();
        }
        /// <summary>
        /// Used by EndAccept to wrap a channel that has already accepted, so innerSocket is taken
        /// from the channel at once and LocalPortRange is not copied.
        /// </summary>
        private ProxySocket(WebProxyEx proxySettings, ProxyChannel channel) {
            proxy= new WebProxyEx();
            proxy.ProxyType= proxySettings.ProxyType;
            proxy.AuthenticationMethod= proxySettings.AuthenticationMethod;
            proxy.Server= proxySettings.Server;
            proxy.Port= proxySettings.Port;
            proxy.UserName= proxySettings.UserName;
            proxy.Password= proxySettings.Password;
            proxy.Domain= proxySettings.Domain;
            proxy.Encoding= proxySettings.Encoding;
            proxy.SendRetryTimeout= proxySettings.SendRetryTimeout;
            proxyChannel= channel;
            innerSocket= proxyChannel.InnerSocket;
        }
        /// <summary>
        /// The chained default constructor builds settings and a channel first, and both are
        /// replaced here; null user names and passwords become empty strings before they are
        /// stored.
        /// </summary>
        public ProxySocket(ProxyType proxyType, ProxyHttpConnectAuthMethod authMethod, string proxyHost, int proxyPort, string userName, string password, string domain): this() {
            proxy= new WebProxyEx();
            proxy.ProxyType= proxyType;
            proxy.Server= proxyHost;
            proxy.Port= proxyPort;
            if (userName == null) {
                userName= string.Empty;
            }
            proxy.UserName= userName;
            if (password == null) {
                password= string.Empty;
            }
            proxy.Password= password;
            proxy.Domain= domain;
            proxy.AuthenticationMethod= authMethod;
            proxyChannel= ProxyChannel.Create(proxy, socketTimeout, false);
            innerSocket= proxyChannel.InnerSocket;
            InitBufferSizes();
        }
        /// <summary>
        /// Guards the data calls: innerSocket is null before a connection completes and after
        /// Close.
        /// </summary>
        private void CheckConnected() {
            if (innerSocket == null) {
                throw new InvalidOperationException(ProxyMessages.SocketNotConnected);
            }
        }
        /// <summary>
        /// proxyChannel is nulled only by Close, so this is the disposed test for the Begin
        /// methods.
        /// </summary>
        private void CheckNotDisposed() {
            if (proxyChannel == null) {
                throw new ObjectDisposedException("ProxySocket");
            }
        }
        /// <summary>
        /// When the settings say this destination skips the proxy, the settings are swapped for a
        /// fresh object that keeps only SendRetryTimeout and LocalPortRange, and a new channel is
        /// created with true as its last argument.
        /// </summary>
        private void ApplyBypass(string serverName, int serverPort) {
            if (proxy.IsBypassed(serverName, serverPort)) {
                WebProxyEx proxySettings= new WebProxyEx();
                proxySettings.SendRetryTimeout= proxy.SendRetryTimeout;
                proxySettings.LocalPortRange= proxy.LocalPortRange;
                proxy= proxySettings;
                proxyChannel= ProxyChannel.Create(proxy, socketTimeout, true);
            }
        }
        public int Send(byte[] buffer) {
            return Send(buffer, 0, buffer.Length, SocketFlags.None);
        }
        public int Send(byte[] buffer, SocketFlags socketFlags) {
            return Send(buffer, 0, buffer.Length, socketFlags);
        }
        public int Send(byte[] buffer, int size, SocketFlags socketFlags) {
            return Send(buffer, 0, size, socketFlags);
        }
        /// <summary>
        /// Tries once, then keeps sending the remainder until it is all written or the retry time
        /// runs out, and then throws; on success it always returns the full size requested.
        /// </summary>
        public int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags) {
            CheckConnected();
            int sizeToSend= size;
            int sendResult= innerSocket.Send(buffer, offset, sizeToSend, socketFlags);
            // If all data has been sent, return the total number of bytes sent.
            if (sendResult == sizeToSend) {
                return size;
            }
            // Send operation timeout.
            int timeout= proxy.SendRetryTimeout;
            // SendRetryTimeout of zero or less falls back to the socket timeout; if that is -1,
            // the timeout > 0 check below never ends the loop.
            if (timeout <= 0) {
                timeout= socketTimeout;
            }
            // Send remainings.
            offset+= sendResult;
            sizeToSend-= sendResult;
            int startTickCount= Environment.TickCount;
            while (size > 0) {
                sendResult= innerSocket.Send(buffer, offset, sizeToSend, socketFlags);
                offset+= sendResult;
                sizeToSend-= sendResult;
                // If all data has been sent, return the total number of bytes sent.
                if (sizeToSend == 0) {
                    return size;
                }
                // If a connection retry timeout has specified, throw an exception if the total time spent for sending data exceeds this value.
                if (timeout > 0) {
                    // Environment.TickCount is in milliseconds and wraps, but the difference of
                    // two readings stays correct across a single wrap.
                    int elapsed= Environment.TickCount - startTickCount;
                    if (elapsed >= timeout) {
                        break;
                    }
                }
            }
            // Throw an exception to indicate that not all data has been sent.
            throw new ProxySocketException(ProxyMessages.IncompleteBlockSent, ProxySocketExceptionStatus.SendRetryTimeout);
        }
        public IAsyncResult BeginSend(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state) {
            CheckConnected();
            return innerSocket.BeginSend(buffer, offset, size, socketFlags, callback, state);
        }
        public int EndSend(IAsyncResult asyncResult) {
            CheckConnected();
            return innerSocket.EndSend(asyncResult);
        }
        public int Receive(byte[] buffer) {
            CheckConnected();
            return innerSocket.Receive(buffer, 0, buffer.Length, SocketFlags.None);
        }
        public int Receive(byte[] buffer, SocketFlags socketFlags) {
            CheckConnected();
            return innerSocket.Receive(buffer, 0, buffer.Length, socketFlags);
        }
        public int Receive(byte[] buffer, int size, SocketFlags socketFlags) {
            CheckConnected();
            return innerSocket.Receive(buffer, 0, size, socketFlags);
        }
        public int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags) {
            CheckConnected();
            return innerSocket.Receive(buffer, offset, size, socketFlags);
        }
        public IAsyncResult BeginReceive(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state) {
            CheckConnected();
            return innerSocket.BeginReceive(buffer, offset, size, socketFlags, callback, state);
        }
        public int EndReceive(IAsyncResult asyncResult) {
            CheckConnected();
            return innerSocket.EndReceive(asyncResult);
        }
        /// <summary>
        /// Closes the channel before the socket; both fields are nulled, so a second call does
        /// nothing.
        /// </summary>
        public void Close() {
            if (proxyChannel != null) {
                proxyChannel.Close();
                proxyChannel= null;
            }
            if (innerSocket != null) {
                innerSocket.Close();
                innerSocket= null;
            }
        }
        public void Shutdown(SocketShutdown how) {
            CheckConnected();
            innerSocket.Shutdown(how);
        }
        /// <summary>
        /// Any character above code 128 makes the whole name go through IdnMapping.GetAscii, which
        /// returns the punycode form; names made only of lower code points are returned unchanged.
        /// </summary>
        internal static string ToAsciiHostName(string hostName) {
            // Return the hostname if it doesn't contain non-ASCII characters.
            for (int i= 0; i < hostName.Length; i++) {
                int charCode= hostName[i];
                if (charCode > 128) {
                    IdnMapping mapping= new IdnMapping();
                    return mapping.GetAscii(hostName);
                }
            }
            return hostName;
        }
        public static bool IsValidHostName(string hostName) {
            return NetworkHelpers.IsValidHostName(hostName);
        }
        public static IPEndPoint GetEndPoint(string hostName, int port) {
            return NetworkHelpers.GetEndPoint(hostName, port);
        }
        /// <summary>
        /// Returns the first IPv4 address in the list; with none, the first entry must be IPv6 or
        /// InvalidOperationException is thrown.
        /// </summary>
        public static IPEndPoint GetEndPoint(IPHostEntry hostEntry, int port) {
            foreach (IPAddress address in hostEntry.AddressList) {
                if (address.AddressFamily == AddressFamily.InterNetwork) {
                    return new IPEndPoint(address, port);
                }
            }
            if (hostEntry.AddressList[0].AddressFamily != AddressFamily.InterNetworkV6) {
                throw new InvalidOperationException(ProxyMessages.UnsupportedAddressFamily);
            }
            return new IPEndPoint(hostEntry.AddressList[0], port);
        }
        [Obsolete("The GetAddressLong method is obsolete, use GetAddressBytes instead.")]
        public static long GetAddressLong(IPAddress address) {
            return ToAddressLong(address);
        }
        internal static long ToAddressLong(IPAddress address) {
            byte[] addressBytes= address.GetAddressBytes();
            if (addressBytes.Length != 4) {
                throw new ArgumentOutOfRangeException("address");
            }
            // The uint casts keep the top octet's shift from turning the sum negative before it
            // widens to long.
            return ((uint)addressBytes[0] + ((uint)addressBytes[1] << 8) + ((uint)addressBytes[2] << 16) + ((uint)addressBytes[3] << 24));
        }
        public static byte[] GetAddressBytes(IPAddress address) {
            return address.GetAddressBytes();
        }
        /// <summary>
        /// Blocking listen that casts controlSocket to ProxySocket without the type and proxy-type
        /// check that BeginListen performs; the data socket is taken from the channel afterwards.
        /// </summary>
        public EndPoint Listen(IStreamSocket controlSocket) {
            if (controlSocket == null) {
                throw new ArgumentNullException("controlSocket");
            }
            IAsyncResult ar= proxyChannel.BeginListen(((ProxySocket) controlSocket).proxyChannel, null, null);
            IPEndPoint endPoint= proxyChannel.EndListen(ar);
            innerSocket= proxyChannel.InnerSocket;
            return endPoint;
        }
        /// <summary>
        /// BeginConnect may replace proxyChannel through ApplyBypass, so the field is read only
        /// after that call returns.
        /// </summary>
        public void Connect(string serverName, int serverPort) {
            IAsyncResult ar= BeginConnect(serverName, serverPort, null, null);
            proxyChannel.EndConnect(ar);
            innerSocket= proxyChannel.InnerSocket;
        }
        public void Connect(EndPoint remoteEP) {
            IAsyncResult ar= BeginConnect(remoteEP, null, null);
            proxyChannel.EndConnect(ar);
            innerSocket= proxyChannel.InnerSocket;
        }
        public IStreamSocket Accept() {
            IAsyncResult ar= BeginAccept(null, null);
            return EndAccept(ar);
        }
        /// <summary>
        /// The control socket must be a ProxySocket using the same proxy type, because the channel
        /// reads the control channel's state to build its listen request.
        /// </summary>
        public IAsyncResult BeginListen(IStreamSocket controlSocket, AsyncCallback callback, Object state) {
            if (controlSocket == null) {
                throw new ArgumentNullException("controlSocket");
            }
            CheckNotDisposed();
            ProxySocket controlInfo= controlSocket as ProxySocket;
            if (controlInfo == null || controlInfo.ProxyType != ProxyType) {
                throw new ProxySocketException(ProxyMessages.ControlSocketMismatch, ProxySocketExceptionStatus.UnknownError);
            }
            return proxyChannel.BeginListen(controlInfo.proxyChannel, callback, state);
        }
        public IAsyncResult BeginAccept(AsyncCallback callback, Object state) {
            CheckNotDisposed();
            return proxyChannel.BeginAccept(callback, state);
        }
        public IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, Object state) {
            if (serverName == null) {
                throw new ArgumentNullException("serverName");
            }
            if (serverPort < 1 || serverPort > 65535) {
                throw new ArgumentOutOfRangeException("serverPort");
            }
            CheckNotDisposed();
            // Runs before the buffer sizes are applied, because a bypass creates a new channel
            // that would not have them.
            ApplyBypass(serverName, serverPort);
            proxyChannel.SendBufferSize= sendBufferSize;
            proxyChannel.ReceiveBufferSize= receiveBufferSize;
            // When the name yields an endpoint, the channel connects by address; otherwise the
            // host name itself is handed to the channel.
            IPEndPoint remoteEP= GetEndPoint(serverName, serverPort);
            if (remoteEP != null) {
                return proxyChannel.BeginConnect(remoteEP, callback, state);
            } else {
                return proxyChannel.BeginConnect(serverName, serverPort, callback, state);
            }
        }
        /// <summary>
        /// Only IPEndPoint targets are accepted; for the bypass check the address is turned into a
        /// string.
        /// </summary>
        public IAsyncResult BeginConnect(EndPoint remoteEndPoint, AsyncCallback callback, Object state) {
            if (remoteEndPoint == null) {
                throw new ArgumentNullException("remoteEP");
            }
            IPEndPoint remoteEP= remoteEndPoint as IPEndPoint;
            if (remoteEP == null) {
                throw new ProxySocketException(ProxyMessages.UnsupportedProtocol, ProxySocketExceptionStatus.UnknownError);
            }
            CheckNotDisposed();
            ApplyBypass(remoteEP.Address.ToString(), remoteEP.Port);
            proxyChannel.SendBufferSize= sendBufferSize;
            proxyChannel.ReceiveBufferSize= receiveBufferSize;
            return proxyChannel.BeginConnect(remoteEP, callback, state);
        }
        /// <summary>
        /// The socket is available only after EndConnect returns without throwing.
        /// </summary>
        public void EndConnect(IAsyncResult asyncResult) {
            proxyChannel.EndConnect(asyncResult);
            innerSocket= proxyChannel.InnerSocket;
        }
        /// <summary>
        /// Hands the accepted connection to a new ProxySocket that owns the current channel, then
        /// gives this object a fresh channel so it can accept or connect again.
        /// </summary>
        public IStreamSocket EndAccept(IAsyncResult asyncResult) {
            proxyChannel.EndAccept(asyncResult);
            ProxySocket passiveInfo= new ProxySocket(proxy, proxyChannel);
            // For the SOCKS types the socket now belongs to the returned object, so it is cleared
            // here; for any other type innerSocket keeps its reference.
            switch (proxy.ProxyType) {
                case ProxyType.Socks4:
                case ProxyType.Socks4A:
                case ProxyType.Socks5: {
                    innerSocket= null;
                    break;
                }
            }
            // The new channel uses the current timeout and the stored buffer sizes.
            proxyChannel= ProxyChannel.Create(proxy, socketTimeout, false);
            proxyChannel.SendBufferSize= sendBufferSize;
            proxyChannel.ReceiveBufferSize= receiveBufferSize;
            return passiveInfo;
        }
        public EndPoint EndListen(IAsyncResult asyncResult) {
            EndPoint endPoint= proxyChannel.EndListen(asyncResult);
            innerSocket= proxyChannel.InnerSocket;
            return endPoint;
        }
        /// <summary>
        /// Each overload passes the category name as a string to the shared tracer, together with
        /// either a message, a byte range or a format and its arguments.
        /// </summary>
        internal static void WriteTrace(object source, Diagnostics.TraceEventType eventType, SocketTraceCategory category, string message) {
            Diagnostics.XTrace.Default.WriteLine(source, eventType, category.ToString(), message);
        }
        internal static void WriteTrace(object source, Diagnostics.TraceEventType eventType, SocketTraceCategory category, string message, byte[] buffer, int offset, int length) {
            Diagnostics.XTrace.Default.WriteLine(source, eventType, category.ToString(), message, buffer, offset, length);
        }
        internal static void WriteTrace(object source, Diagnostics.TraceEventType eventType, SocketTraceCategory category, string format, params object[] args) {
            Diagnostics.XTrace.Default.WriteLine(source, eventType, category.ToString(), format, args);
        }
    }
}
