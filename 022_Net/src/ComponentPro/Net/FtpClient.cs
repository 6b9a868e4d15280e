/*
 * Keeps one FTP control connection: it opens the socket directly or through a proxy, optionally
 * layers TLS/SSL over it, sends commands, and reads server replies into an FtpResponse. Raw bytes
 * land in _receiveBuffer, ReadLine decodes them into _pendingText and peels off one line at a
 * time, and ReadResponse appends those lines to _responseText. Meanwhile _state tracks whether a
 * reply has not started, has just had its first line read, or is inside a multi-line block.
 * Because that state survives a timed-out read, a later ReadResponse resumes the same reply unless
 * DiscardResponse resets it first. Sends and receives go through _activeChannel, which is either
 * the plain socket or the secure stream.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net
{
    internal sealed class FtpClient
    {
        /// <summary>
        /// Upper bound on characters held in _pendingText while waiting for a line end; ReadLine
        /// throws once it is passed.
        /// </summary>
        private const int FtpResponseMaxSizeBytes = 65536;
        /// <summary>
        /// Values for _state. Idle means no reply is in progress, first line is set as soon as a
        /// reply's opening line is read, and multi-line means the closing line has not arrived yet.
        /// </summary>
        private const int StateIdle = 0;
        private const int StateFirstLine = 1;
        private const int StateMultiLine = 2;

        /// <summary>
        /// Hands out _response through Clone, because the field itself is reset by DiscardResponse
        /// and reparsed by each new ReadResponse.
        /// </summary>
        public FtpResponse GetResponse()
        {
            return this._response.Clone();
        }

        public bool GreetingReceived
        {
            get { return this._greetingReceived; }
        }

        public int State
        {
            get { return _state; }
        }

        public int BufferedCount
        {
            get { return _bufferedCount; }
        }

        public int LastActivityTick
        {
            get { return _lastActivityTick; }
        }

        public EndPoint LocalEndPoint
        {
            get { return _channel.LocalEndPoint; }
        }

        public EndPoint RemoteEndPoint
        {
            get { return _channel.RemoteEndPoint; }
        }

        public GenericData Channel
        {
            get { return _channel; }
        }

        public SslCommandStream SecureChannel
        {
            get { return _secureChannel; }
        }

        public FtpClient(Ftp ftp, SocketFactory serverNode, string host, int hostPort)
        {
            // A supplied socket factory takes precedence; otherwise the proxy settings create the
            // socket.
            if (serverNode != null)
            {
                _channel = serverNode.CreateSocket();
            }
            else
            {
                _channel = ftp.ProxySettings.CreateSocket(null);
            }

            _activeChannel = _channel;
            _ftp = ftp;

            string server = ftp.ProxySettings.Server;
            int port = ftp.ProxySettings.Port;
            // For these four proxy types the TCP connection goes to the proxy's server and port;
            // every other type connects straight to host and hostPort.
            switch (ftp.ProxySettings.ProxyType)
            {
                case FtpProxyType.Site:
                case FtpProxyType.User:
                case FtpProxyType.Open:
                case FtpProxyType.DoubleLogin:
                    break;
                default:
                    server = host;
                    port = hostPort;
                    break;
            }

            ftp.OnConnecting();

            // The connect is started asynchronously and waited for by polling, so the owner's
            // events keep being processed. On any failure the socket is closed before the
            // exception propagates.
            var result = _channel.BeginConnect(server, port, null, null);
            try
            {
                WaitForCompletion(result);
                _channel.EndConnect(result);
            }
            catch
            {
                _channel.Close();
                throw;
            }

            _ftp.TraceOut(TraceEventType.Verbose, TraceCategory.None, "Connection established.");

            // Starts the activity clock that ReceiveAvailable refreshes on every receive.
            _lastActivityTick = Environment.TickCount;
        }

        public void CloseConnection()
        {
            // Repeated calls do nothing once the connection is marked closed.
            if (_closed)
            {
                return;
            }

            // When secured, only the SSL stream is closed here; otherwise the plain channel is
            // closed.
            if (_secured)
            {
                _secureChannel.Close();
                _closed = true;
                _secured = false;

                GC.SuppressFinalize(this);
            }
            else
            {
                _channel.Close();
                _closed = true;

                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Always stores the handler and monitor types, so that SetControlChannelSecurity can apply
        /// them later. On a secured channel it subscribes OnDebug once, updates the stream's
        /// monitor types while a handler exists, and unsubscribes and clears monitoring when the
        /// handler is null.
        /// </summary>
        internal void SetMonitoringChannelEvents(NetMonitorTypes value, FtpClientEventHandler monitoringHandler)
        {
            _monitoringHandler = monitoringHandler;
            _monitoringTypes = value;
            if (!_secured)
            {
                return;
            }

            if (_debugHandler == null)
            {
                if (monitoringHandler == null)
                {
                    return;
                }

                _debugHandler = new DebugEventHandler(this.OnDebug);
                _secureChannel.MonitorTypes = value;
                _secureChannel.Debug += _debugHandler;
                return;
            }

            if (monitoringHandler != null)
            {
                _secureChannel.MonitorTypes = value;
                return;
            }

            _secureChannel.MonitorTypes = NetMonitorTypes.None;
            _secureChannel.Debug -= _debugHandler;
            _debugHandler = null;
        }

        private void OnDebug(object sender, NetDataEventArgs e)
        {
            // Reads the handler once into a local so the null check and the call see the same
            // delegate.
            var clientMonitoringEvent = _monitoringHandler;
            if (clientMonitoringEvent == null)
            {
                return;
            }

            var rawData = e.GetRawData();
            FtpClientEventArgs args;
            // Raw data is attached only when the source event carries it. Either way the event is
            // tagged as coming from the control channel and raised with the Ftp instance as
            // sender.
            if (rawData != null)
            {
                args = new FtpClientEventArgs(FtpMonitorTarget.Control, e, rawData);
            }
            else
            {
                args = new FtpClientEventArgs(FtpMonitorTarget.Control, e);
            }

            clientMonitoringEvent(_ftp, args);
        }

        public void SetControlChannelSecurity(SslConfig config)
        {
            _ftp.TraceOut(TraceEventType.Verbose, TraceCategory.None, "Securing control connection.");

            _secureChannel = new SslCommandStream(_channel);
            // Switches the active channel and sets _secured before reapplying monitoring, because
            // SetMonitoringChannelEvents returns early on an unsecured channel.
            _activeChannel = _secureChannel;
            _secured = true;
            SetMonitoringChannelEvents(_monitoringTypes, _monitoringHandler);

            _secureChannel.Config = config;
            _secureChannel.Timeout = _ftp.Timeout;

            try
            {
                // Configuration and timeout are set before the handshake starts. If the handshake
                // fails, the secured flag is cleared and the SSL stream is closed before
                // rethrowing.
                _secureChannel.SslBeginConnect();
            }
            catch
            {
                _secured = false;
                _secureChannel.Close();
                throw;
            }

            _ftp.TraceOut(TraceEventType.Verbose, TraceCategory.None, "Control connection secured.");
        }

        public void DowngradeControlChannelSecurity()
        {
            _ftp.TraceOut(TraceEventType.Verbose, TraceCategory.None, "Downgrading control connection from TLS/SSL.");

            // End secured commands
            _secured = false;
            _secureChannel.Timeout = _ftp.Timeout;

            // The SSL layer is shut down under the owner's timeout, then the secure stream and its
            // debug handler are dropped.
            _secureChannel.SslBeginDisconnect();
            _secureChannel = null;
            _debugHandler = null;
            // Later sends and receives go through the plain channel again.
            _activeChannel = _channel;
            _ftp.TraceOut(TraceEventType.Verbose, TraceCategory.None, "Control connection downgraded to unsecure.");
        }

        private void WaitForCompletion(IAsyncResult asyncResult)
        {
            // Polls the async result, processing owner events and yielding 1 ms between checks;
            // there is no timeout here.
            while (!asyncResult.IsCompleted)
            {
                _ftp.ProcessEvents();
                System.Threading.Thread.Sleep(1);
            }
        }

        private bool _closed;
        private Ftp _ftp;
        private GenericData _channel;
        /// <summary>
        /// Text of the reply being assembled, one CRLF-terminated line added per ReadLine call.
        /// </summary>
        private string _responseText;
        private bool _secured;
        private SslCommandStream _secureChannel;
        private GenericData _activeChannel;
        private bool _greetingReceived;
        /// <summary>
        /// Index of the first CRLF in _responseText, from which the multi-line terminator is
        /// searched.
        /// </summary>
        private int _firstLineEnd;
        /// <summary>
        /// For a reply starting '211-' this is CRLF followed by '211 '; finding it in the text ends
        /// a multi-line reply.
        /// </summary>
        private string _multiLineTerminator;
        private int _state;
        /// <summary>
        /// Count of received bytes at the start of _receiveBuffer that ReadLine has not yet
        /// decoded.
        /// </summary>
        private int _bufferedCount;
        private int _lastActivityTick;
        private FtpClientEventHandler _monitoringHandler;
        private DebugEventHandler _debugHandler;
        private byte[] _receiveBuffer = new byte[4096];
        /// <summary>
        /// Decoded text not yet split into lines; it may end with a partial line.
        /// </summary>
        private string _pendingText = "";
        private FtpResponse _response = new FtpResponse();
        private NetMonitorTypes _monitoringTypes = NetMonitorTypes.Commands;

        public void SendAbort(bool sendUrgent)
        {
            // The first four bytes of abor go as urgent out-of-band data only when urgency is
            // requested and the channel is unsecured. The command line itself, bytes 4 to 9, is
            // always sent on the active channel.
            if (sendUrgent && !_secured)
            {
                _channel.Send(abor, 0, 4, SocketFlags.OutOfBand);
                _ftp.TraceOut(TraceEventType.Transfer, TraceCategory.None, "Data sent: ", abor, 0, 4);
            }

            _activeChannel.Send(abor, 4, 6, SocketFlags.None);
            _ftp.TraceOut(TraceEventType.Transfer, TraceCategory.None, "Data sent: ", abor, 4, 6);
        }

        private static readonly byte[] abor = new[] { (byte) 255, (byte) 244, (byte) 255, (byte) 242, (byte) 'A', (byte) 'B', (byte) 'O', (byte) 'R', (byte) '\r', (byte) '\n' };
        private static readonly byte[] noop = new[] { (byte) 'N', (byte) 'O', (byte) 'O', (byte) 'P', (byte) '\r', (byte) '\n' };

        /// <summary>
        /// Sends a NOOP command.
        /// </summary>
        public void SendNoopCommand()
        {
            _activeChannel.Send(noop, 0, 6, SocketFlags.None);
            _ftp.TraceOut(TraceEventType.Transfer, TraceCategory.None, "Data sent: ", noop, 0, 6);
        }

        public void DiscardResponse()
        {
            // Drops any partly read reply so the next ReadResponse starts from the idle state.
            _state = StateIdle;
            _response.Reset();
        }

        public bool CheckConnection()
        {
            // A quick readability poll. No readable data means the link is treated as alive.
            // Readable data is pulled into the buffer, and a zero-byte receive, meaning the peer
            // closed, yields false.
            if (_channel.GetState() != SocketState.Connected)
            {
                return false;
            }

            if (!_channel.Poll(1000, SelectMode.SelectRead))
            {
                return true;
            }

            return ReceiveAvailable();
        }

        private bool ReceiveAvailable()
        {
            // Appends after the unread bytes already buffered. When the buffer is full nothing is
            // read and the connection still counts as open.
            var length = _receiveBuffer.Length - _bufferedCount;
            if (length == 0)
            {
                return true;
            }

            var bytesReceived = _activeChannel.Receive(_receiveBuffer, _bufferedCount, length, SocketFlags.None);
            _lastActivityTick = Environment.TickCount;
            if (bytesReceived == 0)
            {
                _ftp.TraceOut(TraceEventType.Verbose, TraceCategory.None, "Control connection closed.");
                return false;
            }

            _bufferedCount += bytesReceived;
            _ftp.TraceOut(TraceEventType.Transfer, TraceCategory.None, "Data received: ", _receiveBuffer, _bufferedCount - bytesReceived, bytesReceived);
            return true;
        }

        public void SendCommand(byte[] buffer, AsyncOperation userOperation)
        {
            // With flushing on, a pending reply is first read with a 50000 timeout and discarded,
            // so a stale reply is not taken as the answer to this command.
            if (_ftp.EnableControlConnectionFlushing)
            {
                ReadResponse(50000, userOperation);
            }

            _activeChannel.Send(buffer, 0, buffer.Length, SocketFlags.None);
            // The password is never written to the trace; other commands are traced byte for byte.
            if (IsPasswordCommand(buffer))
            {
                _ftp.TraceOut(TraceEventType.Transfer, TraceCategory.None, "Data sent: PASS ********");
            }
            else
            {
                _ftp.TraceOut(TraceEventType.Transfer, TraceCategory.None, "Data sent: ", buffer, 0, buffer.Length);
            }
        }

        private static bool IsPasswordCommand(byte[] buffer)
        {
            // OR-ing with 0x20 folds ASCII upper case to lower, so 'P' (0x50) becomes 'p' (0x70).
            // PASS in any case followed by a space matches, while PASSX does not.
            return buffer.Length >= 5
                && (buffer[0] | 0x20) == 'p'
                && (buffer[1] | 0x20) == 'a'
                && (buffer[2] | 0x20) == 's'
                && (buffer[3] | 0x20) == 's'
                && buffer[4] == ' ';
        }

        private int WaitForData(int msTimeout)
        {
            try
            {
                // If bytes are already buffered, the poll uses a zero timeout so the call returns
                // without waiting.
                if (_bufferedCount > 0)
                {
                    msTimeout = 0;
                }

                if (Poll(msTimeout))
                {
                    var retVal = ReceiveAvailable();
                    if (!retVal)
                    {
                        throw new FtpException("The server has closed the connection.", FtpExceptionStatus.ConnectionClosed);
                    }

                    if (_bufferedCount == 0)
                    {
                        _ftp.TraceOut(TraceEventType.Transfer, TraceCategory.None, "No more response available.");
                    }
                }

                // Returns the total buffered count, not just the new bytes; zero means the poll
                // timed out with nothing pending.
                return _bufferedCount;
            }
            catch (SocketNetworkException exception)
            {
                // A socket-level failure is reported as the server closing the connection; other
                // network errors propagate unchanged.
                if (exception.Status == NetworkExceptionStatus.SocketException)
                {
                    _ftp.TraceOut(TraceEventType.Verbose, TraceCategory.None, "Control connection closed forcibly.");
                    throw new FtpException("The server has closed the connection.", exception, FtpExceptionStatus.ConnectionClosed);
                }

                throw;
            }
        }

        private bool Poll(int msTimeout)
        {
            // When secured, the SSL stream is polled instead of the raw socket.
            GenericData monitoredChannel = _channel;
            if (_secured)
            {
                monitoredChannel = _secureChannel;
            }

            return monitoredChannel.Poll(msTimeout, SelectMode.SelectRead);
        }

        public bool IsDataAvailable(int msTimeout)
        {
            try
            {
                // Decoded text still waiting in _pendingText counts as available without touching
                // the socket.
                if (_pendingText.Length > 0)
                {
                    return true;
                }

                return Poll(msTimeout);
            }
            catch (SocketNetworkException exception)
            {
                if (exception.Status == NetworkExceptionStatus.SocketException)
                {
                    _ftp.TraceOut(TraceEventType.Verbose, TraceCategory.None, "Control connection closed forcibly.");
                    throw new FtpException("The server has closed the connection.", exception, FtpExceptionStatus.ConnectionClosed);
                }

                throw;
            }
        }

        private bool ReadLine(ref string text, int msDefaultTimeout, AsyncOperation userOperation)
        {
            do
            {
                if (_pendingText.Length > 0)
                {
                    // Extracts the first complete line and drops a CR before the LF. With pending
                    // text '220 Ready\r\n331', the line is '220 Ready' and '331' stays pending.
                    var endOfLineIndex = _pendingText.IndexOf('\n');
                    if (endOfLineIndex >= 0)
                    {
                        string line;
                        if (endOfLineIndex == 0)
                        {
                            line = "";
                        }
                        else if (_pendingText[endOfLineIndex - 1] == '\r')
                        {
                            line = _pendingText.Substring(0, endOfLineIndex - 1);
                        }
                        else
                        {
                            line = _pendingText.Substring(0, endOfLineIndex);
                        }

                        // The owner may rewrite the line. When it reports a change, CRs are
                        // removed and each LF-separated part is reported separately, but the
                        // rewritten text is still appended as one entry.
                        if (_ftp.TransformResponseLine(ref line))
                        {
                            line = line.Replace("\r", "");
                            var lines = line.Split('\n');
                            for (var i = 0; i < lines.Length; i++)
                            {
                                _ftp.OnResponseLine(lines[i], userOperation);
                            }
                        }
                        else
                        {
                            _ftp.OnResponseLine(line, userOperation);
                        }

                        // Lines are stored with CRLF regardless of how they arrived, which the
                        // CRLF searches in ReadResponse depend on.
                        text = text + line + "\r\n";
                        _pendingText = _pendingText.Substring(endOfLineIndex + 1);
                        // Moving from idle to first line tells ReadResponse that the reply's
                        // opening line has just been read.
                        if (_state == StateIdle)
                        {
                            _state = StateFirstLine;
                        }

                        return true;
                    }
                }

                // No complete line is pending, so this waits for more bytes, decodes the whole
                // buffer with the owner's encoding and marks it consumed.
                var bytesReceived = WaitForData(msDefaultTimeout);
                if (bytesReceived == 0) // Timeout occurred
                {
                    return false;
                }

                _pendingText += _ftp.GetEncoding().GetString(_receiveBuffer, 0, bytesReceived);
                _bufferedCount = 0; // Receive buffer has been consumed
            } while (_pendingText.Length <= FtpResponseMaxSizeBytes);

            throw new FtpException("FTP response is too long.", FtpExceptionStatus.InvalidResponse);
        }

        public FtpResponse ReadResponse(AsyncOperation userOperation)
        {
            // Uses a default timeout of 1000000 for normal reply reads.
            return ReadResponse(1000000, userOperation);
        }

        private FtpResponse ReadResponse(int msDefaultTimeout, AsyncOperation userOperation)
        {
            // A fresh reply resets the accumulated text and the parsed response. A non-idle state
            // means an earlier call timed out mid-reply, and this call resumes it.
            if (_state == StateIdle)
            {
                _responseText = "";
                _firstLineEnd = 0;
                _multiLineTerminator = null;
                _response.Reset();
            }

            int terminatorIndex;
            while (true)
            {
                if (!ReadLine(ref _responseText, msDefaultTimeout, userOperation))
                {
                    return null; // Time ran out while reading
                }

                switch (_state)
                {
                    case StateFirstLine:
                        _firstLineEnd = _responseText.IndexOf("\r\n", StringComparison.Ordinal);
                        // A valid first line has three code characters and a separator before its
                        // CRLF, so index 4 is the smallest accepted position.
                        if (_firstLineEnd >= 4)
                        {
                            if (!_greetingReceived)
                            {
                                _greetingReceived = true;
                                // The first valid reply is checked once; text starting with SSH-
                                // means an SSH server answered, and the connection is rejected.
                                if (_responseText.StartsWith("SSH-", StringComparison.Ordinal))
                                {
                                    throw new FtpException("You are trying to connect to an SSH server that is not supported by UltimateFtp. Please use UltimateSftp or UltimateSsh instead. They are available at http://www.vendor.example/sftp/ and http://www.vendor.example/ssh/", FtpExceptionStatus.InvalidResponse);
                                }
                            }

                            _response.ParseFirstLine(_responseText, _firstLineEnd);

                            // The fourth character picks the form. '220 Ready' is complete at
                            // once, while '211-Features' opens a block that ends at a line
                            // starting '211 '.
                            switch (_responseText[3])
                            {
                                case ' ': // One line exchange
                                    _state = StateIdle;
                                    return _response.Clone();
                                case '-': // Exchange may take several lines
                                    _multiLineTerminator = "\r\n" + _response.Code + " ";
                                    _state = StateMultiLine;
                                    break;
                                default:
                                    throw new FtpException(string.Format("Invalid FTP response ({0}).", "A"), FtpExceptionStatus.InvalidResponse);
                            }
                        }
                        else
                        {
                            throw new FtpException(string.Format("Invalid FTP response ({0}).", "B" + _firstLineEnd), FtpExceptionStatus.InvalidResponse);
                        }

                        break;
                }

                if (_state == StateMultiLine)
                {
                    // Searches from the first CRLF, so a closing line directly after the first
                    // line is found. Continuation lines with any other prefix keep the loop
                    // reading.
                    terminatorIndex = _responseText.IndexOf(_multiLineTerminator, _firstLineEnd, StringComparison.Ordinal);
                    if (terminatorIndex >= 0)
                    {
                        break;
                    }
                }
            }

            _state = StateIdle;
            // terminatorIndex + 2 skips the CRLF to the start of the closing line. In
            // '211-Features\r\n MDTM\r\n211 End\r\n' the terminator is found at 19, and the
            // closing line starts at 21.
            _response.ParseText(_responseText, terminatorIndex + 2);
            return _response.Clone();
        }
    }
}
