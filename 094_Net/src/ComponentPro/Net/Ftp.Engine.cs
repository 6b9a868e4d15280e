using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Security;

namespace ComponentPro.Net
{
    /// <summary>
    /// The engine of the Ftp class that no part holds, written in the names its callers in Ftp.cs, Ftp.PropertiesAndMethods.cs and
    /// Ftp.ControlChannelAndOptions.cs use: the short fields of the obfuscated parts (declared here with the types their use demands), the
    /// reply reader and command sender over FtpControlConnection, the data connections (passive and active, plain or
    /// TLS) and the XxxCore operations.
    /// </summary>
    public partial class Ftp
    {
        // The short fields of Ftp.PropertiesAndMethods.cs, by the public property that reads each.
        readonly object fb = new object();           // lock of the session
        FtpControlConnection dy;                     // control connection
        FtpConfig ey = new FtpConfig();              // Config
        RemoteFileSystemState ad = RemoteFileSystemState.Closed; // State
        int q = 60000;                               // Timeout
        int dk = 3000;                               // AbortTimeout
        bool es;                                     // IsConnectionSecured
        bool eu = true;                              // SecureDataTransfers
        int dc, dd;                                  // keep-alive intervals (ms)
        int l, m;                                    // MaxDownloadSpeed, MaxUploadSpeed
        RateLimitStream ed;                          // the data stream being throttled
        bool ep = true;                              // Passive
        FtpTransferMode ee = FtpTransferMode.Stream; // TransferMode
        FileTransferType ef = FileTransferType.Binary; // TransferType
        Encoding ei = Encoding.UTF8;                 // Encoding
        int de = 65536, df = 65536;                  // Upload/DownloadBufferSize
        byte[] dq;                                   // transfer buffer
        bool dx;                                     // features detected
        FtpFeatures fa;                              // SupportedFeatures
        FtpFeatures eh = FtpFeatures.MachineProcessingList | FtpFeatures.ModifyFileModificationTime | FtpFeatures.UTF8;
        FileSystemFeatures cu = FileSystemFeatures.FileSystemLifecycleEvents | FileSystemFeatures.TransferLifecycleEvents |
            FileSystemFeatures.ResumeCopyFrom | FileSystemFeatures.ResumeCopyTo;
        bool cv, cw;                                 // ChangeDirectoryBefore(Listing|FileOperation)
        TransferState fd;                            // TransferState
        FtpServerType ev;                            // ServerType
        string cy;                                   // base directory (the home directory after login)
        string cz;                                   // cached current directory relative to cy
        string dj;                                   // the server's current directory
        bool da;                                     // a relative change from cy failed once
        string c;                                    // server name
        int af;                                      // server port
        object[] cr;                                 // connection parameters
        object[] cs;                                 // authentication parameters
        FtpProxy eq;                                 // Proxy
        string dh;                                   // the upload command of the next transfer (APPE, STOU), once
        FtpResponse ct { get { return lastResponse; } } // the last reply (STOU: the one that names the file)
        SslConfig eo;                                // TLS settings of the control connection
        TlsSession ew;                               // TLS session kept for data connections

        FileTransferType? currentType;


        internal FtpProxy ActiveProxy { get { return eq ?? defaultProxy; } }

        internal Encoding GetEncoding() { return ei; }

        internal string As400DateFormat { get { return null; } }

        void Initialize()
        {
            dq = new byte[Math.Max(de, df)];
            ey.ReuseSecureConnectionSession = true;
        }

        void CheckBusy()
        {
            if (ad != RemoteFileSystemState.Ready && ad != RemoteFileSystemState.Closed && ad != RemoteFileSystemState.Disconnected)
                throw new InvalidOperationException("Another operation is pending.");
        }

        void OnSocketFactoryChanged() { }

        void PrepareChangeState() { }

        void OnStateChanged() { }

        internal void ResetConnection()
        {
            es = false;
            secured = false;
            dx = false;
            fa = 0;
            cy = null;
            cz = null;
            currentType = null;
            currentTransferMode = FtpTransferMode.Stream;
        }

        internal void OnHeartBeat() { }

        /// <summary>The end point of a host name or address and a port (the first address the name resolves to).</summary>
        internal static IPEndPoint ParseEndPoint(string host, int port)
        {
            IPAddress address;
            if (!IPAddress.TryParse(host, out address))
                address = Dns.GetHostAddresses(host)[0];
            return new IPEndPoint(address, port);
        }

        internal bool PreprocessResponseLine(ref string line) { return false; }

        internal void Log(TraceEventType eventType, int id, string message)
        {
            WriteTraceMessage(eventType, TraceCategory.General, message);
        }

        internal void Log(TraceEventType eventType, int id, string message, byte[] data, int offset, int count)
        {
            WriteTraceMessage(eventType, TraceCategory.General, message, data, offset, count);
        }

        internal void RaiseOnCommandReceive(string line, AsyncOperation asyncOp)
        {
            EventHandler<CommandResponseEventArgs> handler = commandResponse;
            if (handler != null)
                handler(this, new CommandResponseEventArgs(null, line, null));
        }

        void SetState(RemoteFileSystemState newState, AsyncOperation asyncOp)
        {
            if (ad == newState)
                return;
            RemoteFileSystemState old = ad;
            ad = newState;
            EventHandler<RemoteFileSystemStateChangedEventArgs> handler = stateChanged;
            if (handler != null)
                handler(this, new RemoteFileSystemStateChangedEventArgs(old, newState, asyncOp));
        }

        /// <summary>Occurs when a command is sent to the server or a response line is received.</summary>
        public event EventHandler<CommandResponseEventArgs> CommandResponse
        {
            add { commandResponse += value; }
            remove { commandResponse -= value; }
        }

        /// <summary>Occurs when the state of the client changes.</summary>
        public event EventHandler<RemoteFileSystemStateChangedEventArgs> StateChanged
        {
            add { stateChanged += value; }
            remove { stateChanged -= value; }
        }

        /// <summary>Occurs when the server's certificate is received; the handler may accept it.</summary>
        public event EventHandler<CertificateReceivedEventArgs> CertificateReceived
        {
            add { certificateReceived += value; }
            remove { certificateReceived -= value; }
        }

        /// <summary>Occurs when the server asks for a client certificate.</summary>
        public event EventHandler<CertificateRequiredEventArgs> CertificateRequired
        {
            add { certificateRequired += value; }
            remove { certificateRequired -= value; }
        }

        void OnReconnectionErrorChecking(ReconnectionErrorCheckingEventArgs e)
        {
            EventHandler<ReconnectionErrorCheckingEventArgs> handler = reconnectionErrorChecking;
            if (handler != null) handler(this, e);
        }

        void OnReconnecting(ReconnectingEventArgs e)
        {
            EventHandler<ReconnectingEventArgs> handler = reconnecting;
            if (handler != null) handler(this, e);
        }

        void OnReconnected(ReconnectedEventArgs e)
        {
            EventHandler<ReconnectedEventArgs> handler = reconnected;
            if (handler != null) handler(this, e);
        }

        void CloseConnection(ConnectionCloseMode mode, AsyncOperation asyncOp)
        {
            CloseControl();
        }

        #region Commands and replies

        void SendCommand(string command, AsyncOperation asyncOp)
        {
            SendCommand(command, command, asyncOp);
        }

        void SendCommand(string command, string traceText, AsyncOperation asyncOp)
        {
            if (dy == null)
                throw new FtpException("Not connected to the server.", FtpExceptionStatus.ConnectionClosed);
            EventHandler<CommandResponseEventArgs> handler = commandResponse;
            if (handler != null)
                handler(this, new CommandResponseEventArgs(traceText, null, null));
            dy.SendControlData(ei.GetBytes(command + "\r\n"), asyncOp);
        }

        /// <summary>
        /// Reads the next complete reply; a reply of another group than <paramref name="expectedGroup"/> (0: any)
        /// throws an FtpException that carries it.
        /// </summary>
        FtpResponse ReadResponse(int expectedGroup, AsyncOperation asyncOp)
        {
            int start = Environment.TickCount;
            while (true)
            {
                FtpResponse resp = dy.ReadResponse(asyncOp);
                if (resp != null)
                {
                    lastResponse = resp;
                    if (expectedGroup != 0 && resp.Group != expectedGroup)
                        throw new FtpException(resp);
                    return resp;
                }
                if (q > 0 && unchecked(Environment.TickCount - start) > q)
                    throw new FtpException("Timeout exceeded.", FtpExceptionStatus.Timeout);
            }
        }

        FtpResponse Execute(string command, int expectedGroup, AsyncOperation asyncOp)
        {
            SendCommand(command, asyncOp);
            return ReadResponse(expectedGroup, asyncOp);
        }

        FtpResponse ReadResponseSync(AsyncOperation asyncOp)
        {
            return ReadResponse(0, asyncOp);
        }

        void SendCommandSync(string command, AsyncOperation asyncOp)
        {
            SendCommand(command, asyncOp);
        }

        FtpResponse ExecuteCommandSync(string command, AsyncOperation asyncOp)
        {
            return Execute(command, 0, asyncOp);
        }

        void EnsureConnectedCore()
        {
            if (dy == null)
                throw new FtpException("Not connected to the server.", FtpExceptionStatus.ConnectionClosed);
        }

        #endregion

        #region Connect, log in, log out

        void SetParametersForConnecting(ref string serverName, ref int serverPort, SslSecurityMode security)
        {
            if (serverName == null)
                throw new ArgumentNullException("serverName");
            if (serverPort == 0)
                serverPort = security == SslSecurityMode.Implicit ? DefaultImplicitSslPort : DefaultPort;
            if (serverPort < 1 || serverPort > 65535)
                throw new ArgumentOutOfRangeException("serverPort", serverPort, "Argument is out of range of valid values.");
        }

        void OpenConnection(string host, int port, SslConfigBase config, SslSecurityMode securityMode, FtpSslExplicitAuthType authType, AsyncOperation asyncOp)
        {
            ComponentPro.Licensing.Common.LicenseManager.CheckLicense("ComponentPro.Ftp.Uwp");
            if (dy != null)
                throw new InvalidOperationException("The client is already connected.");
            cr = new object[] { host, port, securityMode };
            SetState(RemoteFileSystemState.Connecting, asyncOp);
            try
            {
                dy = new FtpControlConnection(this, socketFactory);
                dy.Connect(host, port);
                c = host;
                af = port;
                if (securityMode == SslSecurityMode.Implicit)
                {
                    dy.Secure(CreateSslConfig(host));
                    es = true;
                }
                ReadResponse(2, asyncOp);
                if (securityMode == SslSecurityMode.Explicit)
                {
                    FtpResponse resp = Execute("AUTH TLS", 0, asyncOp);
                    if (resp.Group != 2)
                        resp = Execute("AUTH SSL", 2, asyncOp);
                    dy.Secure(CreateSslConfig(host));
                    es = true;
                }
                SetState(RemoteFileSystemState.Connected, asyncOp);
            }
            catch
            {
                CloseControl();
                throw;
            }
        }

        SslConfig CreateSslConfig(string host)
        {
            SslConfig config = new SslConfig();
            config.CommonName = host;
            config.CertificateVerifier = new CertificateReceivedValidator(null, (sender, e) =>
            {
                EventHandler<CertificateReceivedEventArgs> handler = certificateReceived;
                if (handler != null)
                    handler(this, e);
            });
            eo = config;
            return config;
        }

        void CloseControl()
        {
            FtpControlConnection conn = dy;
            dy = null;
            if (conn != null)
            {
                try { conn.Close(); }
                catch { }
            }
            ResetConnection();
            SetState(RemoteFileSystemState.Closed, null);
        }

        string AuthenticateSync(string userName, string password, string account, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            cs = new object[] { userName, password, account };
            FtpResponse resp = Execute("USER " + userName, 0, asyncOp);
            if (resp.Group == 3)
            {
                SendCommand("PASS " + password, "PASS **********", asyncOp);
                resp = ReadResponse(0, asyncOp);
            }
            if (resp.Group == 3 && account != null)
                resp = Execute("ACCT " + account, 0, asyncOp);
            if (resp.Group != 2)
                throw new FtpException(resp);
            if (es)
            {
                // The data connections are protected too (RFC 4217): PBSZ 0, PROT P.
                Execute("PBSZ 0", 0, asyncOp);
                Execute(eu ? "PROT P" : "PROT C", 2, asyncOp);
                secured = eu; // the data connections stay protected after CCC

            }
            DetectFeatures(asyncOp);
            if ((fa & eh & FtpFeatures.UTF8) != 0)
                Execute("OPTS UTF8 ON", 0, asyncOp);
            cy = dj = QueryCurrentDirectory(asyncOp);
            SetState(RemoteFileSystemState.Ready, asyncOp);
            return resp.Description;
        }

        void DetectFeatures(AsyncOperation asyncOp)
        {
            FtpResponse resp = Execute("FEAT", 0, asyncOp);
            dx = true;
            if (resp.Group != 2)
                return;
            foreach (string line in resp.RawResponse.Split('\n'))
            {
                string feature = line.Trim().ToUpperInvariant();
                if (feature.StartsWith("MLST", StringComparison.Ordinal)) fa |= FtpFeatures.MachineProcessingList;
                else if (feature.StartsWith("MFMT", StringComparison.Ordinal)) fa |= FtpFeatures.ModifyFileModificationTime;
                else if (feature.StartsWith("UTF8", StringComparison.Ordinal)) fa |= FtpFeatures.UTF8;
                else if (feature.StartsWith("MODE Z", StringComparison.Ordinal)) fa |= FtpFeatures.ModeZlib;
                else if (feature.StartsWith("XCRC", StringComparison.Ordinal)) fa |= FtpFeatures.CrcChecksum;
                else if (feature.StartsWith("XMD5", StringComparison.Ordinal)) fa |= FtpFeatures.MD5Hash;
                else if (feature.StartsWith("XSHA1", StringComparison.Ordinal)) fa |= FtpFeatures.SHA1Hash;
            }
        }

        string Disconnect(AsyncOperation asyncOp)
        {
            string text = null;
            if (dy != null)
            {
                SetState(RemoteFileSystemState.Closing, asyncOp);
                try
                {
                    FtpResponse resp = Execute("QUIT", 0, asyncOp);
                    text = resp.Description;
                }
                catch (FtpException)
                {
                }
            }
            CloseControl();
            return text;
        }

        void ClearCommandChannelCore(AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            if (!es)
                throw new InvalidOperationException("The control connection is not secured.");
            Execute("CCC", 2, asyncOp);
            dy.Unprotect();
            es = false;
        }

        #endregion

        #region Directory and file operations

        string QueryCurrentDirectory(AsyncOperation asyncOp)
        {
            FtpResponse resp = Execute("PWD", 2, asyncOp);
            return FtpResponseParser.ParseQuotedPath(resp.RawResponse) ?? resp.Description;
        }

        protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            return QueryCurrentDirectory(asyncOp);
        }

        void SetCurrentDirectoryCore(string path, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            if (path == "..")
                Execute("CDUP", 2, asyncOp);
            else
                Execute("CWD " + path, 2, asyncOp);
            cz = null;
            dj = QueryCurrentDirectory(asyncOp);
        }

        string CreateDirectoryCore(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            FtpResponse resp = Execute("MKD " + path, 2, asyncOp);
            return FtpResponseParser.ParseQuotedPath(resp.RawResponse) ?? path;
        }

        void DeleteFileCore(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            Execute("DELE " + path, 2, asyncOp);
        }

        void DeleteDirectoryCore(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            Execute("RMD " + path, 2, asyncOp);
        }

        protected internal override void RenameSync(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            Execute("RNFR " + path, 3, asyncOp);
            Execute("RNTO " + newPath, 2, asyncOp);
        }

        long GetFileLengthCore(string path, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            SetTransferType(FileTransferType.Binary, asyncOp);
            FtpResponse resp = Execute("SIZE " + path, 2, asyncOp);
            return FtpResponseParser.ParseSize(resp.RawResponse);
        }

        DateTime GetLastWriteTimeCore(string path, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            FtpResponse resp = Execute("MDTM " + path, 2, asyncOp);
            return FtpResponseParser.ParseModificationTime(resp.RawResponse);
        }

        void SetLastWriteTimeCore(string path, DateTime time, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            Execute("MFMT " + time.ToUniversalTime().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + " " + path, 2, asyncOp);
        }

        bool FileExistsCore(string path, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            SetTransferType(FileTransferType.Binary, asyncOp);
            FtpResponse resp = Execute("SIZE " + path, 0, asyncOp);
            return resp.Group == 2;
        }

        bool DirectoryExistsCore(string path, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            string current = QueryCurrentDirectory(asyncOp);
            FtpResponse resp = Execute("CWD " + path, 0, asyncOp);
            if (resp.Group != 2)
                return false;
            Execute("CWD " + current, 2, asyncOp);
            return true;
        }

        FileInfoBase GetItemInfoCore(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            if ((fa & eh & FtpFeatures.MachineProcessingList) != 0)
            {
                FtpResponse resp = Execute("MLST " + path, 2, asyncOp);
                string[] lines = resp.RawResponse.Split('\n');
                if (lines.Length > 1)
                {
                    // the MLST line begins with a space (RFC 3659), which MLSD lines lack
                    FtpFileInfo info = FtpFileInfo.Parse(this, lines[1].TrimEnd('\r').TrimStart(' '), FtpListingType.MachineProcessingList, false);
                    if (info != null)
                    {
                        info.UpdateFullName(path);
                        return info;
                    }
                }
            }
            long size = GetFileLengthCore(path, asyncOp);
            return new FtpFileInfo(this, path, null, size, FtpFileType.File, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>Sets the permissions of a file with SITE CHMOD (octal digits, e.g. "644").</summary>
        public void SetFilePermissions(string remotePath, string permissions)
        {
            EnsureConnectedCore();
            Execute("SITE CHMOD " + permissions + " " + remotePath, 2, null);
        }

        static bool IsDescendant(string path, string parent)
        {
            return path.Length > parent.Length + 1 && path.StartsWith(parent.TrimEnd('/') + "/", StringComparison.Ordinal);
        }

        static string SubPath(string path, string parent)
        {
            return path.Substring(parent.TrimEnd('/').Length + 1);
        }

        void CancelCommandChannelSync(AsyncOperation asyncOp)
        {
            ClearCommandChannelCore(asyncOp);
        }

        /// <summary>REIN: the server ends the session's login; the connection stays open.</summary>
        void ReinitializeSync(AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            // A 1xx reply is followed by the final reply, which decides.
            FtpResponse resp = Execute("REIN", 0, asyncOp);
            if (resp.Group == 1)
                resp = ReadResponse(0, asyncOp);
            if (resp.Group != 2)
                throw new FtpException(resp);
            currentType = null;
            SetState(RemoteFileSystemState.Connected, asyncOp);
        }

        /// <summary>
        /// Copies a file from this server to another (FXP): this server listens (PASV), the other is sent its
        /// address (PORT) and stores what this one sends (STOR, RETR); the data never passes through the client.
        /// </summary>
        void RemoteCopySync(Ftp destination, string sourcePath, string destinationPath, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            destination.EnsureConnectedCore();
            SetTransferType(FileTransferType.Binary, asyncOp);
            destination.SetTransferType(FileTransferType.Binary, asyncOp);
            // Both data connections protected (PROT P): the servers make the TLS handshake between themselves, the
            // listening source as its client (SSCN ON, as Ftp.ControlChannelAndOptions.cs's TransferBetweenServers sets it), off again after.
            bool sscn = secured && destination.secured;
            if (sscn)
                Execute("SSCN ON", 2, asyncOp);
            FtpResponse pasv = Execute("PASV", 2, asyncOp);
            IPEndPoint endPoint = FtpResponseParser.ParsePassiveEndPoint(dy.RemoteEndPoint, "PASV", pasv.RawResponse);
            destination.Execute(FtpResponseParser.GetPortCommand(endPoint, false), 2, asyncOp);
            destination.SendCommand("STOR " + destinationPath, asyncOp);
            Execute("RETR " + sourcePath, 1, asyncOp);
            FtpResponse stored = destination.ReadResponse(0, asyncOp);
            if (stored.Group == 1)
                stored = destination.ReadResponse(0, asyncOp);
            ReadResponse(2, asyncOp);
            if (sscn)
                Execute("SSCN OFF", 2, asyncOp);
            if (stored.Group != 2)
                throw new FtpException(stored);
        }

        #endregion

        #region Data connections and transfers

        void SetTransferType(FileTransferType type, AsyncOperation asyncOp)
        {
            if (currentType == type)
                return;
            Execute(type == FileTransferType.Binary ? "TYPE I" : "TYPE A", 2, asyncOp);
            currentType = type;
        }

        /// <summary>
        /// Opens the data connection for a command (passive: PASV/EPSV then connect; active: PORT with a listener on
        /// the control connection's local address) and sends the command; TLS is negotiated on the data connection
        /// when the control connection is secured (PROT P).
        /// </summary>
        IStreamSocket OpenDataConnection(string command, long restartOffset, AsyncOperation asyncOp)
        {
            EnsureConnectedCore();
            SetTransferType(ef, asyncOp);
            if (currentTransferMode != ee)
            {
                Execute(ee == FtpTransferMode.Zlib ? "MODE Z" : ee == FtpTransferMode.Block ? "MODE B" : "MODE S", 2, asyncOp);
                currentTransferMode = ee;
            }
            IStreamSocket socket;
            System.Net.Sockets.Socket listener = null;
            try
            {
                if (ep)
                {
                    FtpResponse resp = Execute("PASV", 2, asyncOp);
                    IPEndPoint target = FtpResponseParser.ParsePassiveEndPoint(dy.RemoteEndPoint, "PASV", resp.RawResponse);
                    // A server behind NAT may announce a private address: the control connection's address is used.
                    IPEndPoint control = dy.RemoteEndPoint as IPEndPoint;
                    if (control != null && !target.Address.Equals(control.Address))
                        target = new IPEndPoint(control.Address, target.Port);
                    // Through the factory SetSocketFactory set (a proxy, for one), else directly.
                    socket = socketFactory != null ? (IStreamSocket)socketFactory.CreateSocket() : ((IStreamSocketFactory)ActiveProxy).CreateSocket();
                    socket.Timeout = q;
                    socket.Connect(target);
                }
                else
                {
                    IPEndPoint local = (IPEndPoint)dy.LocalEndPoint;
                    listener = new System.Net.Sockets.Socket(local.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                    listener.Bind(new IPEndPoint(local.Address, 0));
                    // The accepted socket is wrapped in a ProxySocket, which sets its buffers to 8 KB: the listener
                    // has them from the start, so the handshake does not announce a window the socket then shrinks.
                    listener.ReceiveBufferSize = listener.SendBufferSize = 8192;
                    listener.Listen(1);
                    Execute(FtpResponseParser.GetPortCommand(listener.LocalEndPoint, false), 2, asyncOp);
                    socket = null;
                }
                if (restartOffset > 0)
                    Execute("REST " + restartOffset.ToString(CultureInfo.InvariantCulture), 3, asyncOp);
                FtpResponse start = Execute(command, 0, asyncOp);
                if (start.Group != 1)
                {
                    if (socket != null)
                        socket.Close();
                    throw new FtpException(start);
                }
                if (listener != null)
                {
                    if (!listener.Poll(q > 0 ? q * 1000 : -1, SelectMode.SelectRead))
                        throw new FtpException("Timeout exceeded while waiting for the data connection.", FtpExceptionStatus.Timeout);
                    socket = new ProxySocket(listener.Accept());
                }
                if (secured)
                {
                    TlsSocket tls = new TlsSocket(socket);
                    tls.Parameters = CreateSslConfig(c);
                    tls.Timeout = q;
                    tls.Secure();
                    socket = tls;
                }
                return socket;
            }
            finally
            {
                if (listener != null)
                    listener.Close();
            }
        }

        /// <summary>
        /// Reads the data connection of a command to its end (or its first <paramref name="length"/> bytes, when that is
        /// not negative) into the stream; returns the bytes read.
        /// </summary>
        long ReceiveData(string command, long restartOffset, Stream output, ProgressFileItem item, AsyncOperation asyncOp, long length = -1)
        {
            IStreamSocket socket = OpenDataConnection(command, restartOffset, asyncOp);
            long total = 0;
            bool aborted = false;
            SetState(RemoteFileSystemState.Receiving, asyncOp);
            try
            {
                byte[] buffer = dq;
                int n;
                // MODE Z: the data comes as a zlib stream; MaxDownloadSpeed throttles it (ed: the stream the property adjusts).
                Stream data = ed = new RateLimitStream(new DataSocketStream(socket)) { MaximumReadKilobytesPerSecond = l };
                if (currentTransferMode == FtpTransferMode.Zlib)
                    data = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(data);
                while ((length < 0 || total < length) && (n = data.Read(buffer, 0, length < 0 ? buffer.Length : (int)Math.Min(buffer.Length, length - total))) > 0)
                {
                    output.Write(buffer, 0, n);
                    total += n;
                    if (item != null)
                    {
                        OnProgress(item, TransferState.Copying, total, n, asyncOp);
                        item.CheckForCancellation();
                    }
                }
                // A TLS transfer cut short at its length while the server still sends: ABOR, and the rest read away
                // until the server closes (closing a TLS data connection under the server's writes ends its session).
                if (secured && length >= 0 && total >= length && data.Read(buffer, 0, buffer.Length) > 0)
                {
                    SendCommand("ABOR", asyncOp);
                    while (data.Read(buffer, 0, buffer.Length) > 0) { }
                    aborted = true;
                }
            }
            catch
            {
                // A canceled or broken transfer: the server's reply to it (226 or 426) is read, so the next
                // command does not take it for its own.
                socket.Close();
                try { ReadResponse(0, asyncOp); }
                catch (FtpException) { }
                SetState(RemoteFileSystemState.Ready, asyncOp);
                throw;
            }
            socket.Close();
            // a transfer cut short at its length may end with 426 rather than 226; after ABOR the reply to it follows
            if (aborted)
                ReadResponse(0, asyncOp);
            ReadResponse(length < 0 ? 2 : 0, asyncOp);
            SetState(RemoteFileSystemState.Ready, asyncOp);
            return total;
        }

        /// <summary>Writes the stream to the data connection of a command (STOR, APPE); returns the bytes written.</summary>
        long SendData(string command, long restartOffset, Stream input, ProgressFileItem item, AsyncOperation asyncOp, long length = -1)
        {
            IStreamSocket socket = OpenDataConnection(command, restartOffset, asyncOp);
            FtpResponse started = lastResponse;
            long total = 0;
            SetState(RemoteFileSystemState.Sending, asyncOp);
            try
            {
                byte[] buffer = dq;
                int n;
                // MODE Z: the data goes as a zlib stream, finished before the connection closes; MaxUploadSpeed
                // throttles it (ed: the stream the property adjusts).
                Stream data = ed = new RateLimitStream(new DataSocketStream(socket)) { MaximumWriteKilobytesPerSecond = m };
                if (currentTransferMode == FtpTransferMode.Zlib)
                    data = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream(data,
                        new ICSharpCode.SharpZipLib.Zip.Compression.Deflater(ey.CompressionLevel)) { IsStreamOwner = false };
                while ((length < 0 || total < length) && (n = input.Read(buffer, 0, length < 0 ? buffer.Length : (int)Math.Min(buffer.Length, length - total))) > 0)
                {
                    data.Write(buffer, 0, n);
                    total += n;
                    if (item != null)
                    {
                        OnProgress(item, TransferState.Copying, total, n, asyncOp);
                        item.CheckForCancellation();
                    }
                }
                ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream deflater = data as ICSharpCode.SharpZipLib.Zip.Compression.Streams.DeflaterOutputStream;
                if (deflater != null)
                    deflater.Finish();
            }
            catch
            {
                // A canceled or broken transfer: the server's reply to it (226 or 426) is read, so the next
                // command does not take it for its own.
                socket.Close();
                try { ReadResponse(0, asyncOp); }
                catch (FtpException) { }
                SetState(RemoteFileSystemState.Ready, asyncOp);
                throw;
            }
            socket.Close();
            ReadResponse(2, asyncOp);
            if (command == "STOU")
                lastResponse = started;
            SetState(RemoteFileSystemState.Ready, asyncOp);
            return total;
        }

        /// <summary>The data connection of a download (RETR from the offset), as a stream; closing it reads the server's reply.</summary>
        Stream BeginGetDownloadStreamSync(string path, SeekOrigin origin, long offset, AsyncOperation asyncOp)
        {
            return new DataTransferStream(this, OpenDataConnection("RETR " + path, offset, asyncOp), asyncOp);
        }

        /// <summary>The data connection of an upload (STOR, or APPE past the start), as a stream; closing it reads the server's reply.</summary>
        Stream BeginGetUploadStreamSync(string path, SeekOrigin origin, long offset, AsyncOperation asyncOp)
        {
            return new DataTransferStream(this, OpenDataConnection((offset > 0 ? "APPE " : "STOR ") + path, 0, asyncOp), asyncOp);
        }

        sealed class DataTransferStream : DataSocketStream
        {
            readonly Ftp ftp;
            readonly AsyncOperation asyncOp;
            IStreamSocket socket;

            public DataTransferStream(Ftp ftp, IStreamSocket socket, AsyncOperation asyncOp) : base(socket) { this.ftp = ftp; this.socket = socket; this.asyncOp = asyncOp; }

            public override void Close()
            {
                if (socket == null)
                    return;
                socket.Close();
                socket = null;
                ftp.ReadResponse(2, asyncOp);
                base.Close();
            }
        }

        /// <summary>Reports the bytes of a file transferred so far (Copying, which the event names Downloading or Uploading by side).</summary>
        void OnProgress(ProgressFileItem item, TransferState state, long total, int bytes, AsyncOperation asyncOp)
        {
            FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, state, total, bytes, item));
        }

        string[] ListSync(string parameter, FtpListingType type, SearchCondition searchCondition, AsyncOperation asyncOp)
        {
            string command = type == FtpListingType.NameList ? "NLST" : type == FtpListingType.MachineProcessingList ? "MLSD" : "LIST";
            if (!string.IsNullOrEmpty(parameter))
                command += " " + parameter;
            MemoryStream data = new MemoryStream();
            ReceiveData(command, 0, data, null, asyncOp);
            string text = ei.GetString(data.ToArray());
            List<string> lines = new List<string>();
            foreach (string line in text.Split('\n'))
            {
                string trimmed = line.TrimEnd('\r');
                if (trimmed.Length == 0)
                    continue;
                if (searchCondition != null && type == FtpListingType.NameList)
                {
                    FtpFileInfo nameOnly = new FtpFileInfo(this, FtpFileOs.Unknown, trimmed, 0, FtpFileType.File);
                    if (!searchCondition.Matches(nameOnly))
                        continue;
                }
                lines.Add(trimmed);
            }
            return lines.ToArray();
        }

        FileInfoCollection ListDirectoryCore(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
        {
            bool mlsd = (fa & eh & FtpFeatures.MachineProcessingList) != 0;
            FtpListingType type = mlsd ? FtpListingType.MachineProcessingList : FtpListingType.List;
            string[] lines = ListSync(path, type, null, asyncOp);
            FtpFileInfoCollection list = new FtpFileInfoCollection();
            string directory = string.IsNullOrEmpty(path) ? (string.IsNullOrEmpty(basePath) ? null : basePath) : path;
            foreach (string line in lines)
            {
                FtpFileInfo info = FtpFileInfo.Parse(this, line, type, false);
                if (info == null || info.Name == "." || info.Name == "..")
                    continue;
                if (directory != null)
                    info.UpdateFullName(CombinePath(directory, info.Name));
                // With AlwaysIncludeDirs every subfolder is kept, so a recursive walk goes down into it.
                if (searchCondition != null && !(info.IsDirectory && (flags & ListDirFlags.AlwaysIncludeDirs) != 0) && !searchCondition.Matches(info))
                    continue;
                list.Add(info);
            }
            return list;
        }

        protected internal override long TransferDataFromFileToStreamSync(bool text, ProgressFileItem item, Stream stream, AsyncOperation asyncOp)
        {
            return ReceiveData("RETR " + item.SourceFileInfo.FullName, item.SourceOffset, stream, item, asyncOp);
        }

        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem item, Stream stream, AsyncOperation asyncOp)
        {
            string command = dh == "STOU" ? dh : (dh ?? (item.DestinationOffset > 0 ? "APPE" : "STOR")) + " " + item.DestinationFileInfo.FullName;
            dh = null;
            // a stream handed in (AppendFile, UploadUniqueFile) is read from its offset for its length
            if (stream != item.SourceStream)
                return SendData(command, 0, stream, item, asyncOp);
            stream.Seek(item.SourceOffset, SeekOrigin.Begin);
            return SendData(command, 0, stream, item, asyncOp, item.Length);
        }

        /// <summary>The server's checksum of a file or a part of it (XCRC, XMD5, XSHA1 with the start and end positions).</summary>
        protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
        {
            FtpFeatures feature = type == FileChecksumType.Crc ? FtpFeatures.CrcChecksum : type == FileChecksumType.MD5 ? FtpFeatures.MD5Hash : type == FileChecksumType.SHA1 ? FtpFeatures.SHA1Hash : 0;
            if ((fa & feature) == 0)
                throw new FtpException(string.Format(ErrStr.UnsupportedChecksum, type), FtpExceptionStatus.OperationFailed);
            string command = (feature == FtpFeatures.CrcChecksum ? "XCRC " : feature == FtpFeatures.MD5Hash ? "XMD5 " : "XSHA1 ") + (path.IndexOf(' ') < 0 ? path : "\"" + path + "\"");
            if (length > -1L)
                command += " " + offset.ToString(CultureInfo.InvariantCulture) + " " + (offset + length).ToString(CultureInfo.InvariantCulture);
            string[] words = Execute(command, 2, asyncOp).RawResponse.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            return new Checksum(type, words[words.Length - 1]);
        }

        #endregion

        #region The transfers program 120 calls

        /// <summary>
        /// Downloads a file in parts, each over its own connection (a clone of this client, connected and logged in
        /// as this one) from its offset (REST) into its place in the local file. With <paramref name="waitForCompletion"/>
        /// false it returns null at once and the completion handler receives the result.
        /// </summary>
        public MultiPartDownloadResult MultiPartDownload(string remotePath, string localPath, long remoteOffset, long localOffset, long length, int parts, bool waitForCompletion, MultiPartDownloadErrorEventHandler errorHandler, MultiPartDownloadCompletedEventHandler downloadCompletedEventHandler)
        {
            if (parts <= 0)
                throw new ArgumentOutOfRangeException("parts");
            MultiPartDownloadState state = new MultiPartDownloadState();
            state.RemotePath = remotePath;
            state.Client = this;
            state.StartPosition = remoteOffset;
            state.PartCount = parts;
            state.ErrorHandler = errorHandler;
            state.CompletedHandler = downloadCompletedEventHandler;
            state.CompletedEvent = new System.Threading.ManualResetEvent(false);
            state.FileSize = GetFileLengthCore(remotePath, null);
            state.Length = length < 0 || length > state.FileSize - remoteOffset ? state.FileSize - remoteOffset : length;
            using (FileStream file = new FileStream(localPath, FileMode.OpenOrCreate, FileAccess.Write))
                file.SetLength(localOffset + state.Length);
            state.Parts = new DownloadPart[parts];
            state.RunningParts = parts;
            long partLength = state.Length / parts;
            for (int i = 0; i < parts; i++)
            {
                DownloadPart part = new DownloadPart(state, i, localPath);
                part.Offset = partLength * i;
                part.Length = i == parts - 1 ? state.Length - partLength * i : partLength;
                state.Parts[i] = part;
                part.Output = new FileStream(localPath, FileMode.Open, FileAccess.Write, FileShare.ReadWrite);
                part.Output.Seek(localOffset + part.Offset, SeekOrigin.Begin);
            }
            foreach (DownloadPart part in state.Parts)
                new System.Threading.Thread(part.Run) { IsBackground = true }.Start();
            if (!waitForCompletion)
                return null;
            state.CompletedEvent.WaitOne();
            return state.Result;
        }

        private sealed partial class DownloadPart
        {
            /// <summary>Connects a clone of the client and downloads this part; the last part to end reports the result.</summary>
            internal void Run()
            {
                MultiPartDownloadErrorType stage = MultiPartDownloadErrorType.Connecting;
                try
                {
                    m_client = (Ftp)m_owner.Client.Clone();
                    object[] conn = m_owner.Client.cr, authn = m_owner.Client.cs;
                    m_client.Connect((string)conn[0], (int)conn[1], (SslSecurityMode)conn[2]);
                    m_client.Authenticate((string)authn[0], (string)authn[1], (string)authn[2]);
                    stage = MultiPartDownloadErrorType.Reading;
                    if (!m_owner.Aborted && Length > 0)
                        m_transferred = m_client.ReceiveData("RETR " + m_owner.RemotePath, m_owner.StartPosition + Offset, Output, null, null, Length);
                    m_client.Disconnect();
                    // A data stream that ends before the part's length fails the part.
                    if (!m_owner.Aborted && m_transferred < Length)
                        throw new EndOfStreamException("The data stream ended before the whole part was read.");
                }
                catch (Exception e)
                {
                    Error = e;
                    m_owner.Failed = true;
                    if (m_owner.ErrorHandler != null)
                    {
                        MultiPartDownloadErrorEventArgs args = new MultiPartDownloadErrorEventArgs(stage, e, m_client, m_index);
                        m_owner.ErrorHandler(args);
                        if (args.Cancel)
                            m_owner.Aborted = true;
                    }
                }
                finally
                {
                    Output.Close();
                }
                System.Threading.Interlocked.Add(ref m_owner.BytesTransferred, m_transferred);
                if (System.Threading.Interlocked.Decrement(ref m_owner.RunningParts) > 0)
                    return;
                Exception[] errors = null;
                if (m_owner.Failed)
                    errors = Array.ConvertAll(m_owner.Parts, p => p.Error);
                m_owner.Result = new MultiPartDownloadResult(m_owner.BytesTransferred, errors);
                if (m_owner.CompletedHandler != null)
                    m_owner.CompletedHandler(m_owner.Result);
                m_owner.CompletedEvent.Set();
            }
        }

        /// <summary>
        /// Downloads a remote file to a local file through the FileSystem transfer (with its Progress events);
        /// returns the number of bytes transferred.
        /// </summary>
        public long DownloadFile(string remotePath, string localPath)
        {
            return CopyTo(remotePath, new DiskFileSystem(), localPath);
        }

        /// <summary>Downloads a remote file into a stream; returns the number of bytes transferred.</summary>
        public long DownloadFile(string remotePath, Stream output)
        {
            return ReceiveData("RETR " + remotePath, 0, output, null, null);
        }

        /// <summary>
        /// Uploads a local file through the FileSystem transfer (with its Progress events); returns the number of
        /// bytes transferred.
        /// </summary>
        public long UploadFile(string localPath, string remotePath)
        {
            return new DiskFileSystem().CopyTo(localPath, this, remotePath);
        }

        /// <summary>Occurs when an UploadFileAsync operation completes (its result: the bytes uploaded).</summary>
        public event ExtendedAsyncCompletedEventHandler<long> UploadFileCompleted
        {
            add { uploadFileCompleted += value; }
            remove { uploadFileCompleted -= value; }
        }

        /// <summary>Raises the UploadFileCompleted event.</summary>
        protected virtual void OnUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> handler = uploadFileCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>Uploads a local file asynchronously; UploadFileCompleted reports the end, Cancel stops it.</summary>
        public Task<long> UploadFileAsync(string localPath, string remotePath, object userState)
        {
            return UploadFileAsync(localPath, remotePath, OnUploadFileCompleted, userState);
        }

        /// <summary>Uploads a local file asynchronously; the callback receives the result.</summary>
        public Task<long> UploadFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(RunAsyncMethod), 0, new object[] { localPath, remotePath });
        }

        /// <summary>Sends NOOP asynchronously; the callback is called at the end.</summary>
        public Task KeepAliveAsync(AsyncCompletedEventHandler callback, object userState)
        {
            return AsyncHelper.RunAsync(this, callback, userState, new AsyncMethod(RunAsyncMethod), 1);
        }

        /// <summary>Lists a directory's raw LIST lines asynchronously (ListRawName); the callback receives them.</summary>
        public Task<string[]> ListRawNameAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
        {
            return AsyncHelper.RunAsync<string[]>(this, callback, userState, new AsyncMethod(RunAsyncMethod), 2, new object[] { path, searchCondition });
        }

        static object RunAsyncMethod(object owner, AsyncOperation asyncOp, int methodId, params object[] args)
        {
            Ftp ftp = (Ftp)owner;
            if (methodId == 1)
            {
                ftp.KeepAlive();
                return null;
            }
            if (methodId == 2)
                return ftp.ListRawName((string)args[0], (SearchCondition)args[1]);
            try
            {
                return ftp.UploadFile((string)args[0], (string)args[1]);
            }
            catch (FileSystemOperationCanceledException ex)
            {
                // Cancel stopped the transfer: AsyncHelper completes the operation as cancelled on this exception.
                throw new OperationCanceledException(ex.Message, ex);
            }
        }

        /// <summary>Uploads a local folder and its tree to a remote folder (created if missing).</summary>
        public FileSystemTransferStatistics Upload(string localPath, string remotePath)
        {
            return FileSystem.TransferFiles(new DiskFileSystem(), localPath, false, null, this, remotePath, new TransferOptions());
        }

        /// <summary>Downloads a remote folder and its tree to a local folder (created if missing).</summary>
        public FileSystemTransferStatistics Download(string remotePath, string localPath)
        {
            return FileSystem.TransferFiles(this, remotePath, false, null, new DiskFileSystem(), localPath, new TransferOptions());
        }

        /// <summary>
        /// Sets the permissions of the items of a remote folder that match the condition (all when it is null), and
        /// with <paramref name="recursive"/> those of its subfolders too.
        /// </summary>
        public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, string permissions, bool recursive, SearchCondition searchCondition)
        {
            FileSystemTransferStatistics statistics = new FileSystemTransferStatistics();
            SetPermissionsIn(remotePath, permissions, recursive, searchCondition);
            return statistics;
        }

        void SetPermissionsIn(string directory, string permissions, bool recursive, SearchCondition searchCondition)
        {
            foreach (FileInfoBase item in ListDirectoryCore(directory, directory, null, ListDirFlags.None, null))
            {
                if (searchCondition == null || searchCondition.Matches(item))
                    SetFilePermissions(item.FullName, permissions);
                if (recursive && item.IsDirectory)
                    SetPermissionsIn(item.FullName, permissions, true, searchCondition);
            }
        }

        /// <summary>Uploads a stream; returns the number of bytes transferred.</summary>
        public long UploadFile(Stream input, string remotePath)
        {
            return SendData("STOR " + remotePath, 0, input, null, null);
        }

        /// <summary>
        /// Resumes a download: the local file's length is the offset the server restarts from (REST); returns the
        /// number of bytes transferred, 0 when the local file is complete and -1 when it is longer than the remote one.
        /// </summary>
        public long ResumeDownloadFile(string remotePath, string localPath)
        {
            long remoteLength = GetFileLengthCore(remotePath, null);
            using (FileStream output = new FileStream(localPath, FileMode.OpenOrCreate, FileAccess.Write))
            {
                long offset = output.Length;
                if (offset > remoteLength)
                    return -1;
                if (offset == remoteLength)
                    return 0;
                output.Seek(offset, SeekOrigin.Begin);
                return ReceiveData("RETR " + remotePath, offset, output, null, null);
            }
        }

        /// <summary>
        /// Resumes an upload: the remote file's length is where the local file is read on from, and the rest is
        /// appended (APPE); returns the number of bytes transferred, 0 when the remote file is complete and -1 when it
        /// is longer than the local one.
        /// </summary>
        public long ResumeUploadFile(string localPath, string remotePath)
        {
            long offset = FileExistsCore(remotePath, null) ? GetFileLengthCore(remotePath, null) : 0;
            using (FileStream input = File.OpenRead(localPath))
            {
                if (offset > input.Length)
                    return -1;
                if (offset == input.Length)
                    return 0;
                input.Seek(offset, SeekOrigin.Begin);
                return SendData((offset > 0 ? "APPE " : "STOR ") + remotePath, 0, input, null, null);
            }
        }

        /// <summary>
        /// The difference between the server's clock and this machine's: a file is written, its modification time
        /// read back (MDTM) and the file deleted.
        /// </summary>
        public TimeSpan GetServerTimeDifference()
        {
            string name = "timedif" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".tmp";
            DateTime local = DateTime.UtcNow;
            UploadFile(new MemoryStream(new byte[1]), name);
            try
            {
                // MDTM gives UTC (RFC 3659); the parser leaves its Kind unspecified, so ToUniversalTime would take it for local time.
                DateTime remote = GetLastWriteTimeCore(name, null);
                return remote - local;
            }
            finally
            {
                DeleteFileCore(name, null, null);
            }
        }

        #endregion

        public override char[] InvalidPathChars
        {
            get { return new char[] { '\0', '\r', '\n' }; }
        }

        public override FileChecksumType[] GetSupportedChecksumTypes()
        {
            List<FileChecksumType> types = new List<FileChecksumType>();
            if ((fa & FtpFeatures.CrcChecksum) != 0) types.Add(FileChecksumType.Crc);
            if ((fa & FtpFeatures.MD5Hash) != 0) types.Add(FileChecksumType.MD5);
            if ((fa & FtpFeatures.SHA1Hash) != 0) types.Add(FileChecksumType.SHA1);
            return types.ToArray();
        }

        // Transfers run through TransferDataFromFileToStreamSync and TransferDataFromStreamToFileSync, not streams.
        protected internal override CanGetStreamResult CanGetStreamForReading { get { return CanGetStreamResult.No; } }

        protected internal override CanGetStreamResult CanGetStreamForWriting { get { return CanGetStreamResult.No; } }

        protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        /// <summary>A new client with this one's settings and connection parameters (not connected).</summary>
        protected internal override FileSystem Clone()
        {
            Ftp clone = new Ftp();
            clone.q = q; clone.ep = ep; clone.ef = ef; clone.eq = eq; clone.ey = ey; clone.ei = ei; clone.eu = eu;
            clone.cr = cr; clone.cs = cs; clone.socketFactory = socketFactory; clone.certificateReceived = certificateReceived;
            return clone;
        }

        protected internal override Exception ProcessException(Exception e)
        {
            return e;
        }
    }

    partial class FtpControlConnection
    {
        /// <summary>
        /// Negotiates TLS on the control connection (implicit, or after AUTH TLS): later commands and replies go
        /// through the secure socket.
        /// </summary>
        public void Secure(SslConfig config)
        {
            TlsSocket tls = new TlsSocket((IStreamSocket)controlSocket);
            tls.Parameters = config;
            tls.Timeout = ftp.Timeout;
            tls.Secure();
            secureSocket = new DISafeSocket(tls);
            activeSocket = secureSocket;
            secured = true;
        }

        /// <summary>Returns the control connection to plain text (CCC).</summary>
        public void Unprotect()
        {
            secureSocket.ReInitSecurityContext();
            activeSocket = controlSocket;
            secureSocket = null;
            secured = false;
        }
    }

    /// <summary>The secure socket of the control connection: a TlsSocket under the ISocket names.</summary>
    internal class DISafeSocket : ISocket
    {
        readonly TlsSocket tls;

        public DISafeSocket(TlsSocket tls) { this.tls = tls; }

        public TlsSession Session { get { return tls.Session; } }
        public int Timeout { get { return tls.Timeout; } set { tls.Timeout = value; } }
        public EndPoint RemoteEndPoint { get { return tls.RemoteEndPoint; } }
        public EndPoint LocalEndPoint { get { return tls.LocalEndPoint; } }
        public int Send(byte[] buffer, int offset, int count, SocketFlags flags) { return tls.Send(buffer, offset, count, flags); }
        public int Receive(byte[] buffer, int offset, int count, SocketFlags flags) { return tls.Receive(buffer, offset, count, flags); }
        public bool Poll(int microSeconds, SelectMode mode) { return tls.Poll(microSeconds, mode); }
        public void Connect(string host, int port) { tls.Connect(host, port); }
        public void Connect(EndPoint remoteEndPoint) { tls.Connect(remoteEndPoint); }
        public ISocketFactory Factory { get { return null; } }
        public bool Connected { get { return tls.Connected; } }
        public void Shutdown(SocketShutdown how) { tls.Shutdown(how); }
        public void Close() { tls.Close(); }
        public void ReInitSecurityContext() { tls.Unprotect(); }
    }

    /// <summary>The data connection as a stream (the zlib streams of MODE Z read and write through it).</summary>
    internal class DataSocketStream : Stream
    {
        readonly IStreamSocket socket;

        public DataSocketStream(IStreamSocket socket) { this.socket = socket; }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) { return socket.Receive(buffer, offset, count, SocketFlags.None); }
        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int sent = socket.Send(buffer, offset, count, SocketFlags.None);
                offset += sent;
                count -= sent;
            }
        }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
