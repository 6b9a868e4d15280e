using System;
using System.IO;
using System.Net;
using System.Globalization;
using System.Threading;
using System.Net.Sockets;
using System.Diagnostics;

namespace ComponentPro.Net {
    internal partial class ProxySocket: c_SA, ISocket {
        private ProxyChannel proxyChannel;
        private Socket innerSocket;
        private int receiveBufferSize= 8192;
        private int sendBufferSize= 8192;
        private int socketTimeout= int.MaxValue;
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
            set { receiveBufferSize= Math.Max(1024, value); }
        }
        public int SendBufferSize {
            get { return sendBufferSize; }
            set { sendBufferSize= Math.Max(1024, value); }
        }
        public int c_Q7A {
            get {
                if (socketTimeout == int.MaxValue) {
                    return -1;
                }
                return socketTimeout;
            }
            set {
                if (value < -1) {
                    throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
                }
                if (value < 1) {
                    socketTimeout= -1;
                } else if (value < 500) {
                    socketTimeout= 500;
                } else {
                    socketTimeout= value;
                }
                Socket socket= innerSocket;
                if (socket != null) {
                    socket.SendTimeout= socketTimeout;
                    socket.ReceiveTimeout= socketTimeout;
                }
                ProxyChannel controlChannel= proxyChannel;
                if (controlChannel != null) {
                    controlChannel.c_Q7A= socketTimeout;
                }
            }
        }
        public Socket c_OUB {
            get { return innerSocket; }
        }
        c_RA c_SA.c_AEB {
            get { return proxy; }
        }
        public EndPoint c_DEB {
            get {
                if (innerSocket == null) {
                    return null;
                } else {
                    return innerSocket.RemoteEndPoint as IPEndPoint;
                }
            }
        }
        public EndPoint c_CEB {
            get {
                if (innerSocket == null) {
                    return null;
                } else {
                    return innerSocket.LocalEndPoint as IPEndPoint;
                }
            }
        }
        public int c_SUB {
            get {
                if (innerSocket == null) {
                    return 0;
                } else {
                    return innerSocket.Available;
                }
            }
        }
        public bool c_BEB {
            get {
                if (innerSocket == null) {
                    return false;
                } else {
                    return innerSocket.Connected;
                }
            }
        }
        public bool c_ODB(int microSeconds, SelectMode mode) {
            if (innerSocket == null) {
                return true;
            }
            try {
                return innerSocket.Poll(microSeconds, mode);
            } catch (SocketException excp) {
                int errorCode = excp.ErrorCode;
                if (errorCode == 10038) {
                    c_ZDB();
                    return true;
                } else {
                    throw;
                }
            }
        }
        public IntPtr c_NBD {
            get {
                if (innerSocket == null) {
                    return IntPtr.Zero;
                } else {
                    return innerSocket.Handle;
                }
            }
        }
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
            proxyChannel.AttachSocket(socket);
            innerSocket= socket;
        }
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
            proxyChannel= ProxyChannel.Create(proxySettings, socketTimeout, false);
            InitBufferSizes();
        }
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
            innerSocket= proxyChannel.c_OUB;
        }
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
            innerSocket= proxyChannel.c_OUB;
            InitBufferSizes();
        }
        private void CheckConnected() {
            if (innerSocket == null) {
                throw new InvalidOperationException(ProxyMessages.SocketNotConnected);
            }
        }
        private void CheckNotDisposed() {
            if (proxyChannel == null) {
                throw new ObjectDisposedException("ProxySocket");
            }
        }
        private void ApplyBypass(string serverName, int serverPort) {
            if (proxy.IsBypassed(serverName, serverPort)) {
                WebProxyEx proxySettings= new WebProxyEx();
                proxySettings.SendRetryTimeout= proxy.SendRetryTimeout;
                proxySettings.LocalPortRange= proxy.LocalPortRange;
                proxy= proxySettings;
                proxyChannel= ProxyChannel.Create(proxy, socketTimeout, true);
            }
        }
        public int c_UDB(byte[] buffer) {
            return c_UDB(buffer, 0, buffer.Length, SocketFlags.None);
        }
        public int c_UDB(byte[] buffer, SocketFlags socketFlags) {
            return c_UDB(buffer, 0, buffer.Length, socketFlags);
        }
        public int c_UDB(byte[] buffer, int size, SocketFlags socketFlags) {
            return c_UDB(buffer, 0, size, socketFlags);
        }
        public int c_UDB(byte[] buffer, int offset, int size, SocketFlags socketFlags) {
            CheckConnected();
            int sizeToSend= size;
            int sendResult= innerSocket.Send(buffer, offset, sizeToSend, socketFlags);
            // If all data has been sent, return the total number of bytes sent.
            if (sendResult == sizeToSend) {
                return size;
            }
            // Send operation timeout.
            int timeout= proxy.SendRetryTimeout;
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
                    int elapsed= Environment.TickCount - startTickCount;
                    if (elapsed >= timeout) {
                        break;
                    }
                }
            }
            // Throw an exception to indicate that not all data has been sent.
            throw new ProxySocketException(ProxyMessages.IncompleteBlockSent, ProxySocketExceptionStatus.SendRetryTimeout);
        }
        public IAsyncResult c_V9C(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state) {
            CheckConnected();
            return innerSocket.BeginSend(buffer, offset, size, socketFlags, callback, state);
        }
        public int c_VBD(IAsyncResult asyncResult) {
            CheckConnected();
            return innerSocket.EndSend(asyncResult);
        }
        public int c_WDB(byte[] buffer) {
            CheckConnected();
            return innerSocket.Receive(buffer, 0, buffer.Length, SocketFlags.None);
        }
        public int c_WDB(byte[] buffer, SocketFlags socketFlags) {
            CheckConnected();
            return innerSocket.Receive(buffer, 0, buffer.Length, socketFlags);
        }
        public int c_WDB(byte[] buffer, int size, SocketFlags socketFlags) {
            CheckConnected();
            return innerSocket.Receive(buffer, 0, size, socketFlags);
        }
        public int c_WDB(byte[] buffer, int offset, int size, SocketFlags socketFlags) {
            CheckConnected();
            return innerSocket.Receive(buffer, offset, size, socketFlags);
        }
        public IAsyncResult c_WBD(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state) {
            CheckConnected();
            return innerSocket.BeginReceive(buffer, offset, size, socketFlags, callback, state);
        }
        public int c_XBD(IAsyncResult asyncResult) {
            CheckConnected();
            return innerSocket.EndReceive(asyncResult);
        }
        public void c_ZDB() {
            if (proxyChannel != null) {
                proxyChannel.c_ZDB();
                proxyChannel= null;
            }
            if (innerSocket != null) {
                innerSocket.Close();
                innerSocket= null;
            }
        }
        public void c_XDB(SocketShutdown how) {
            CheckConnected();
            innerSocket.Shutdown(how);
        }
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
        public static bool c_W3C(string hostName) {
            return NetworkHelpers.c_W3C(hostName);
        }
        public static IPEndPoint GetEndPoint(string hostName, int port) {
            return NetworkHelpers.GetEndPoint(hostName, port);
        }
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
            return ((uint)addressBytes[0] + ((uint)addressBytes[1] << 8) + ((uint)addressBytes[2] << 16) + ((uint)addressBytes[3] << 24));
        }
        public static byte[] GetAddressBytes(IPAddress address) {
            return address.GetAddressBytes();
        }
        public EndPoint c_AKC(c_SA controlSocket) {
            if (controlSocket == null) {
                throw new ArgumentNullException("controlSocket");
            }
            IAsyncResult ar= proxyChannel.c_V8C(((ProxySocket) controlSocket).proxyChannel, null, null);
            IPEndPoint endPoint= proxyChannel.c_Y8C(ar);
            innerSocket= proxyChannel.c_OUB;
            return endPoint;
        }
        public void c_QDB(string serverName, int serverPort) {
            IAsyncResult ar= c_T8C(serverName, serverPort, null, null);
            proxyChannel.c_X8C(ar);
            innerSocket= proxyChannel.c_OUB;
        }
        public void c_QDB(EndPoint remoteEP) {
            IAsyncResult ar= c_T8C(remoteEP, null, null);
            proxyChannel.c_X8C(ar);
            innerSocket= proxyChannel.c_OUB;
        }
        public c_SA c_CKC() {
            IAsyncResult ar= c_W8C(null, null);
            proxyChannel.c_Z8C(ar);
            ProxySocket passiveInfo= new ProxySocket(proxy, proxyChannel);
            proxyChannel= ProxyChannel.Create(proxy, socketTimeout, false);
            proxyChannel.SendBufferSize= sendBufferSize;
            proxyChannel.ReceiveBufferSize= receiveBufferSize;
            return passiveInfo;
        }
        public IAsyncResult c_V8C(c_SA controlSocket, AsyncCallback callback, Object state) {
            if (controlSocket == null) {
                throw new ArgumentNullException("controlSocket");
            }
            CheckNotDisposed();
            ProxySocket controlInfo= controlSocket as ProxySocket;
            if (controlInfo == null || controlInfo.ProxyType != ProxyType) {
                throw new ProxySocketException(ProxyMessages.ControlSocketMismatch, ProxySocketExceptionStatus.UnknownError);
            }
            return proxyChannel.c_V8C(controlInfo.proxyChannel, callback, state);
        }
        public IAsyncResult c_W8C(AsyncCallback callback, Object state) {
            CheckNotDisposed();
            return proxyChannel.c_W8C(callback, state);
        }
        public IAsyncResult c_T8C(string serverName, int serverPort, AsyncCallback callback, Object state) {
            if (serverName == null) {
                throw new ArgumentNullException("serverName");
            }
            if (serverPort < 1 || serverPort > 65535) {
                throw new ArgumentOutOfRangeException("serverPort");
            }
            CheckNotDisposed();
            ApplyBypass(serverName, serverPort);
            proxyChannel.SendBufferSize= sendBufferSize;
            proxyChannel.ReceiveBufferSize= receiveBufferSize;
            IPEndPoint remoteEP= GetEndPoint(serverName, serverPort);
            if (remoteEP != null) {
                return proxyChannel.c_T8C(remoteEP, callback, state);
            } else {
                return proxyChannel.c_T8C(serverName, serverPort, callback, state);
            }
        }
        public IAsyncResult c_T8C(EndPoint remoteEndPoint, AsyncCallback callback, Object state) {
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
            return proxyChannel.c_T8C(remoteEP, callback, state);
        }
        public void c_X8C(IAsyncResult asyncResult) {
            proxyChannel.c_X8C(asyncResult);
            innerSocket= proxyChannel.c_OUB;
        }
        public c_SA c_Z8C(IAsyncResult asyncResult) {
            proxyChannel.c_Z8C(asyncResult);
            ProxySocket passiveInfo= new ProxySocket(proxy, proxyChannel);
            switch (proxy.ProxyType) {
                case ProxyType.Socks4:
                case ProxyType.Socks4A:
                case ProxyType.Socks5: {
                    innerSocket= null;
                    break;
                }
            }
            proxyChannel= ProxyChannel.Create(proxy, socketTimeout, false);
            proxyChannel.SendBufferSize= sendBufferSize;
            proxyChannel.ReceiveBufferSize= receiveBufferSize;
            return passiveInfo;
        }
        public EndPoint c_Y8C(IAsyncResult asyncResult) {
            EndPoint endPoint= proxyChannel.c_Y8C(asyncResult);
            innerSocket= proxyChannel.c_OUB;
            return endPoint;
        }
        internal static void c_TUB(object source, Diagnostics.TraceEventType eventType, SocketTraceCategory category, string message) {
            Diagnostics.XTrace.Default.WriteLine(source, eventType, category.ToString(), message);
        }
        internal static void c_TUB(object source, Diagnostics.TraceEventType eventType, SocketTraceCategory category, string message, byte[] buffer, int offset, int length) {
            Diagnostics.XTrace.Default.WriteLine(source, eventType, category.ToString(), message, buffer, offset, length);
        }
        internal static void c_TUB(object source, Diagnostics.TraceEventType eventType, SocketTraceCategory category, string format, params object[] args) {
            Diagnostics.XTrace.Default.WriteLine(source, eventType, category.ToString(), format, args);
        }
    }
}
