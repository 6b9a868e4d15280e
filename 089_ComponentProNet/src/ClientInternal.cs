/*
 * Runs the FTP control channel for an Ftp parent: it opens a plain connection, can wrap it in TLS
 * and unwrap it again, sends raw command bytes and assembles server replies. Incoming bytes land
 * in _receiveBuffer and are decoded with the parent's encoding into _responseString.
 * NextFtpResponseLine splits that text into lines and gathers them into _response, where
 * TryToReceiveResponseAsync decides whether a single-line or multi-line reply is complete.
 * _responseStatus carries that parsing state across calls, so a reply cut off by a timeout resumes
 * on the next call unless ClearResponse resets it.
 */
using System.Threading;
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ComponentPro.IO;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net {
    #region Control Connection

    internal class ClientInternal {
        /// <summary>
        /// Upper limit on decoded but unconsumed reply text; NextFtpResponseLine keeps reading only
        /// while _responseString is no longer than this, and throws "FTP response is too long"
        /// beyond it.
        /// </summary>
        private const int ResponseBufferSize = 65536;

        private const int SendBufferSize = 4096;

        /// <summary>
        /// Trace level passed to OnTrace for connection state messages, kept apart from
        /// DataTraceLevel, which is used for the byte dumps of sends and receives.
        /// </summary>
        private const TraceEventType StatusTraceLevel = (TraceEventType)16;

        private const TraceEventType DataTraceLevel = (TraceEventType)4096;

        private const TraceClass TraceCategory = 0;

        #region Commmands

        /// <summary>
        /// Sent by SendImTelnetCommands in two parts: the first 4 bytes as out-of-band data and the
        /// remaining 6 bytes inline.
        /// </summary>
        private static readonly byte[] AbortCommand = new byte[] {
            255,
            244,
            255,
            242,
            65,
            66,
            79,
            82,
            13,
            10
        };

        private static readonly byte[] NoopCommand = {
            78,
            79,
            79,
            80,
            13,
            10
        };

        #endregion

        /// <summary>
        /// Raw bytes read from the control connection; only the first _bytesReceived bytes are
        /// valid, and they are decoded and dropped once NextFtpResponseLine appends them to
        /// _responseString.
        /// </summary>
        private byte[] _receiveBuffer;

        private bool _disposed;

        private Ftp _parent;

        private ControlConnection _connection;

        private ControlConnectionSsl _connectionSecure;

        /// <summary>
        /// Whichever connection Send and Receive go through: _connection while plain,
        /// _connectionSecure after UpgradeConnection, and back to _connection after
        /// DowngradeConnection.
        /// </summary>
        private ControlConnection _currentConnection;

        /// <summary>
        /// All lines of the reply being assembled, each ending in "\r\n"; it is reset only when
        /// _responseStatus is 0 at the start of a receive.
        /// </summary>
        private string _response;

        /// <summary>
        /// Decoded text that has not yet been split into lines; a trailing partial line stays here
        /// until more bytes arrive.
        /// </summary>
        private string _responseString = "";

        /// <summary>
        /// Reply parsing state: 0 means no reply in progress, 1 means the first line has just been
        /// read, 2 means a multi-line reply is waiting for its closing line.
        /// </summary>
        private int _responseStatus;

        /// <summary>
        /// Index of the first "\r\n" in _response, which is also the length of the first line; the
        /// search for a multi-line terminator starts here.
        /// </summary>
        private int _responseMessageStart;

        /// <summary>
        /// Closing-line marker for a multi-line reply, "\r\n" plus the reply code plus a space; for
        /// code 220 it is "\r\n220 ".
        /// </summary>
        private string _responseMessageEnd;

        private bool _secure;

        /// <summary>
        /// Set after the first complete reply line is examined, so the check for an SSH banner runs
        /// once per connection.
        /// </summary>
        private bool _greetingChecked;

        private int _bytesReceived;

        /// <summary>
        /// Environment.TickCount in milliseconds at connect time and at every receive attempt,
        /// including one that finds the connection closed.
        /// </summary>
        private int _lastActivityTime;

        private FtpResponse _controlResponse = new FtpResponse();

        /// <summary>
        /// Goes through GetResponseMessage, the same call that produces the results of
        /// TryToReceiveResponseAsync.
        /// </summary>
        public FtpResponse GetControlResponse() {
            return _controlResponse.GetResponseMessage();
        }

        public bool IsGreetingChecked {
            get { return _greetingChecked; }
        }

        public int ResponseStatus {
            get { return _responseStatus; }
        }

        public int BytesReceived {
            get { return _bytesReceived; }
        }

        public int LastActivityTime {
            get { return _lastActivityTime; }
        }

        /// <summary>
        /// Both endpoints are read from the plain connection, even while the secure wrapper is in
        /// use.
        /// </summary>
        public EndPoint LocalEndPoint {
            get { return _connection.LocalEndPoint; }
        }

        public EndPoint RemoteEndPoint {
            get { return _connection.RemoteEndPoint; }
        }

        public ControlConnection ControlConnectionUnsecure {
            get { return _connection; }
        }

        public ControlConnectionSsl ControlConnectionSecure {
            get { return _connectionSecure; }
        }

        #region constructors

        /// <summary>
        /// The endpoint depends on the parent's proxy type: for User, Open, DoubleLogin and Site
        /// the parent's configured Server and Port are used and hostName and port are ignored; any
        /// other type connects straight to hostName and port. A non-null config supplies the
        /// connection; otherwise the parent's config creates one.
        /// </summary>
        public ClientInternal(Ftp parent, FtpConfig config, string hostName, int port) {
            if (config != null) {
                _connection = config.CreateControlConnection();
            } else {
                _connection = parent.Config.CreateControlConnection(null);
            }

            _currentConnection = _connection;

            _parent = parent;

            string host = _parent.Config.Server;

            int port2 = _parent.Config.Port;

            switch (_parent.Config.ProxyType) {
                case FtpProxyType.User:
                case FtpProxyType.Open:
                case FtpProxyType.DoubleLogin:
                case FtpProxyType.Site:
                    break;
                default:
                    host = hostName;
                    port2 = port;
                    break;

            }

            // Proxy mode is entered and the parent's Timeout is copied to the connection before
            // Connect, so the connect itself runs under that timeout.
            _parent.EnterProxyModeAsync();
            _connection.Timeout = _parent.Timeout;

            _connection.Connect(host, port2);

            // The receive buffer holds 4096 bytes, so one receive never reads more than that;
            // NextFtpResponseLine empties it after each decode.
            _receiveBuffer = new byte[SendBufferSize];
            _parent.OnTrace(StatusTraceLevel, TraceCategory, "Connection established.");
            _lastActivityTime = Environment.TickCount;
        }
        #endregion

        /// <summary>
        /// Calling this more than once does nothing after the first call, because _disposed is
        /// checked first; only the connection currently in use (secure or plain) is closed.
        /// </summary>
        public void CloseConnection() {

            if (_disposed) {
                return;
            }

            if (_secure) {
                _connectionSecure.Close();
                _disposed = true;
                _secure = false;

                GC.SuppressFinalize(this);
            } else {
                _connection.Close();
                _disposed = true;

                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// _currentConnection is switched to the secure wrapper before the handshake; if
        /// AuthenticateAsClient throws, _secure is cleared and the wrapper closed before the
        /// exception is rethrown.
        /// </summary>
        public void UpgradeConnection(SslConfig sslConfig) {
            _parent.OnTrace(StatusTraceLevel, TraceCategory, "Securing control connection.");
            _connectionSecure = new ControlConnectionSsl(_connection);
            _currentConnection = _connectionSecure;
            _secure = true;
            _connectionSecure.SslConfig = sslConfig;

            _connectionSecure.Timeout = _parent.Timeout;

            try {
                _connectionSecure.AuthenticateAsClient();
            } catch {
                _secure = false;
                _connectionSecure.Close();
                throw;
            }
            _parent.OnTrace(StatusTraceLevel, TraceCategory, "Control connection secured.");
        }

        /// <summary>
        /// Must follow a successful UpgradeConnection, since it uses _connectionSecure; afterwards
        /// all traffic goes over the plain _connection again.
        /// </summary>
        public void DowngradeConnection() {
            _parent.OnTrace(StatusTraceLevel, TraceCategory, "Downgrading control connection from TLS/SSL.");

            _secure = false;

            _connectionSecure.Timeout = _parent.Timeout;
            _connectionSecure.UnAuthenticateAsClient();
            _connectionSecure = null;
            _currentConnection = _connection;
            _parent.OnTrace(StatusTraceLevel, TraceCategory, "Control connection downgraded to unsecure.");
        }

        /// <summary>
        /// Spins in 1 ms steps until the async operation completes, letting the parent's
        /// ThrowIfCanceled end the wait with an exception.
        /// </summary>
        private void WaitForCompletion(IAsyncResult asyncResult) {
            while (!asyncResult.IsCompleted) {
                _parent.ThrowIfCanceled();
                Thread.Sleep(1);
            }
        }

        /// <summary>
        /// When the caller wants a secure session but the channel is still plain, the first 4 bytes
        /// go out-of-band on the raw socket; the last 6 bytes are always sent inline through the
        /// current connection, encrypted if TLS is active.
        /// </summary>
        public void SendImTelnetCommands(bool secure) {
            if (secure && !_secure) {
                _connection.Send(AbortCommand, 0, 4, SocketFlags.OutOfBand);

                _parent.OnTrace(DataTraceLevel, TraceCategory, "Data sent: ", AbortCommand, 0, 4);
            }

            _currentConnection.Send(AbortCommand, 4, 6, SocketFlags.None);
            _parent.OnTrace(DataTraceLevel, TraceCategory, "Data sent: ", AbortCommand, 4, 6);
        }
        public void SendNoop() {
            _currentConnection.Send(NoopCommand, 0, 6, SocketFlags.None);
            _parent.OnTrace(DataTraceLevel, TraceCategory, "Data sent: ", NoopCommand, 0, 6);
        }
        /// <summary>
        /// Setting the state to 0 makes the next TryToReceiveResponseAsync start a new reply
        /// instead of continuing a partial one.
        /// </summary>
        public void ClearResponse() {
            _responseStatus = 0;
            _controlResponse.ClearResponse();
        }

        /// <summary>
        /// Reads into the free tail of _receiveBuffer; with a full buffer it reports success
        /// without reading. A zero-byte read means the peer closed the connection and returns
        /// false.
        /// </summary>
        private bool TryToReceiveResponse() {
            int length = _receiveBuffer.Length - _bytesReceived;

            if (length == 0) {
                return true;
            }

            int bytesReceived = _currentConnection.Receive(_receiveBuffer, _bytesReceived, length, SocketFlags.None);

            _lastActivityTime = Environment.TickCount;

            if (bytesReceived == 0) {
                _parent.OnTrace(StatusTraceLevel, TraceCategory, "Control connection closed.");
                return false;
            }

            _bytesReceived += bytesReceived;

            _parent.OnTrace(DataTraceLevel, TraceCategory, "Data received: ", _receiveBuffer, _bytesReceived - bytesReceived, bytesReceived);

            return true;
        }

        /// <summary>
        /// When flushing is enabled, any pending reply is read with a 50000 timeout before the send
        /// and its result is discarded.
        /// </summary>
        public void TrySend(byte[] bytes, AsyncOperation asyncOperation) {

            if (_parent.EnableControlConnectionFlushing) {
                TryToReceiveResponseAsync(50000, asyncOperation);
            }

            _currentConnection.Send(bytes, 0, bytes.Length, SocketFlags.None);

            _parent.OnTrace(DataTraceLevel, TraceCategory, "Data sent: ", bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Returns how many bytes are buffered, or 0 when nothing arrived within the timeout, which
        /// makes NextFtpResponseLine return false.
        /// </summary>
        private int WaitForResponse(int timeout) {
            try {
                // Bytes already in the buffer make the poll non-blocking, so they are handed on
                // without waiting for more.
                if (_bytesReceived > 0) {
                    timeout = 0;
                }

                if (Poll(timeout)) {
                    bool ok = TryToReceiveResponse();

                    if (!ok) {
                        throw new FtpException("The server has closed the connection.", FtpExceptionStatus.ConnectionClosed);
                    }

                    if (_bytesReceived == 0) {
                        _parent.OnTrace(DataTraceLevel, TraceCategory, "No more response available.");
                    }
                }
                return _bytesReceived;
            } catch (SocketNetworkException e) {
                // A SocketNetworkException with status 3 is turned into an FtpException with
                // ConnectionClosed; every other status is rethrown unchanged.
                if (e.Status == (NetworkExceptionStatus)3) {
                    _parent.OnTrace(StatusTraceLevel, TraceCategory, "Control connection closed forcibly.");
                    throw new FtpException("The server has closed the connection.", e, FtpExceptionStatus.ConnectionClosed);
                }
                throw;
            }
        }

        /// <summary>
        /// Polls the secure wrapper while TLS is active and the plain connection otherwise,
        /// checking only for readability.
        /// </summary>
        private bool Poll(int timeout) {
            ControlConnection connection = _connection;

            if (_secure) {
                connection = _connectionSecure;
            }

            return connection.Poll(timeout, SelectMode.SelectRead);
        }

        /// <summary>
        /// Decoded text that is already waiting counts as available without touching the socket.
        /// </summary>
        public bool BufferedDataAvailable(int timeout) {
            try {
                if (_responseString.Length > 0) {
                    return true;
                }
                return Poll(timeout);
            } catch (SocketNetworkException e) {
                if (e.Status == (NetworkExceptionStatus)3) {
                    _parent.OnTrace(StatusTraceLevel, TraceCategory, "Control connection closed forcibly.");
                    throw new FtpException("The server has closed the connection.", e, FtpExceptionStatus.ConnectionClosed);
                }
                throw;
            }
        }

        /// <summary>
        /// Returns true after moving one line from _responseString into result, with "\r\n"
        /// appended and any trailing '\r' stripped. For "220 Ready\r\n" the '\n' is at index 10 and
        /// index 9 holds '\r', so the line is "220 Ready". It returns false when no full line is
        /// buffered and nothing arrives within the timeout.
        /// </summary>
        private bool NextFtpResponseLine(ref string result, int timeout, AsyncOperation asyncOperation) {
            do {

                if (_responseString.Length > 0) {
                    int n = _responseString.IndexOf('\n');

                    if (n >= 0) {
                        string line;
                        if (n == 0) {
                            line = "";
                        } else if (_responseString[n - 1] == '\r') {
                            line = _responseString.Substring(0, n - 1);
                        } else {
                            line = _responseString.Substring(0, n);
                        }

                        // When ExtractIPv6 reports a match, the returned line can hold several
                        // lines; carriage returns are removed and each piece is raised separately,
                        // while result still gets the whole line.
                        if (_parent.ExtractIPv6(ref line)) {
                            line = line.Replace("\r", "");
                            var lines = line.Split('\n');
                            for (int x = 0; x < lines.Length; x++) {
                                _parent.OnControlResponseReceived(lines[x], asyncOperation);
                            }
                        } else {
                            _parent.OnControlResponseReceived(line, asyncOperation);
                        }

                        result += line + "\r\n";
                        _responseString = _responseString.Substring(n + 1);

                        // Only the move from "no reply" to "first line read" happens here; a
                        // multi-line reply stays in state 2.
                        if (_responseStatus == 0) {
                            _responseStatus = 1;
                        }

                        return true;
                    }
                }

                int byteCount = WaitForResponse(timeout);

                if (byteCount == 0) return false;

                // Each chunk is decoded on its own and the byte count reset, so the buffer is
                // empty before the next receive.
                _responseString += _parent.GetEncoding().GetString(_receiveBuffer, 0, byteCount);

                _bytesReceived = 0;
            } while (_responseString.Length <= ResponseBufferSize); // Allow a reasonable maximum.

            throw new FtpException("FTP response is too long.", FtpExceptionStatus.InvalidResponse);
        }

        /// <summary>
        /// Public entry point with a timeout of 1000000; null means no complete line arrived, and
        /// the partial reply is kept for the next call.
        /// </summary>
        public FtpResponse TryToReceiveResponseAsync(AsyncOperation asyncOperation) {
            return TryToReceiveResponseAsync(1000000, asyncOperation);
        }

        private FtpResponse TryToReceiveResponseAsync(int timeout, AsyncOperation asyncOperation) {

            // A new reply starts only from state 0; in states 1 or 2 the existing _response is
            // extended.
            if (_responseStatus == 0) {
                _response = "";
                _responseMessageStart = 0;
                _responseMessageEnd = null;
                _controlResponse.ClearResponse();
            }

            int i;

            do {
                if (!NextFtpResponseLine(ref _response, timeout, asyncOperation)) return null;

                if (_responseStatus == 1) {

                    _responseMessageStart = _response.IndexOf("\r\n", StringComparison.Ordinal);

                    // The first line must be at least 4 characters: three code characters plus a
                    // separator. Shorter lines throw with "B" followed by the length in the
                    // message.
                    if (_responseMessageStart >= 4) {

                        if (!_greetingChecked) {
                            _greetingChecked = true;

                            if (_response.StartsWith("SSH-", StringComparison.Ordinal)) {
                                throw new FtpException("You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateSsh instead. They are available at http://www.vendor.example/sftp/ and http://www.vendor.example/ssh/", FtpExceptionStatus.InvalidResponse);
                            }
                        }
                    } else {
                        throw new FtpException(string.Format("Invalid FTP response ({0}).", "B" + _responseMessageStart), FtpExceptionStatus.InvalidResponse);
                    }
                    _controlResponse.SetControlResponse(_response, _responseMessageStart);
                    // The character after the code selects the reply form: ' ' ends a single-line
                    // reply at once, '-' opens a multi-line one, and anything else throws with "A"
                    // in the message.
                    char ch = _response[3];

                    switch (ch) {
                        case ' ':
                            _responseStatus = 0;
                            return _controlResponse.GetResponseMessage();

                        case '-':
                            _responseMessageEnd = "\r\n" + _controlResponse.Code + " ";
                            _responseStatus = 2;
                            break;

                        default:
                            throw new FtpException(string.Format("Invalid FTP response ({0}).", "A"), FtpExceptionStatus.InvalidResponse);
                    }
                }

                if (_responseStatus == 2) {
                    // For "220-Welcome\r\n220 Ready\r\n", _responseMessageStart is 11 and "\r\n220
                    // " is found at 11. The reply then completes with i + 2 = 13, where the final
                    // line begins.
                    i = _response.IndexOf(_responseMessageEnd, _responseMessageStart, StringComparison.Ordinal);
                    if (i >= 0) break;
                }
            } while (true);

            _responseStatus = 0;
            _controlResponse.CompleteControlResponse(_response, i + 2);
            return _controlResponse.GetResponseMessage();
        }
    }

    #endregion
}
