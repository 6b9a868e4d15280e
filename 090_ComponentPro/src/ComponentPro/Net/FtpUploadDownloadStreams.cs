/*
 * Streams that carry FTP file data over a separate data connection. FtpDataStream owns the data
 * socket, which can be wrapped in a secure socket, and handles connecting, listening, accepting,
 * the TLS handshake and closing; FtpUploadStream adds writing and FtpDownloadStream adds reading,
 * in stream or block mode. In block mode a new stream can take over an earlier stream's socket,
 * and PrepareSocket keeps it if it was last used less than 300000 ms ago, so the end-of-data block
 * leaves the socket open. While data flows, the control connection is polled, and a reply that
 * does not fit the transfer ends it with FtpException. On close, each subclass reports completion
 * to the Ftp object once, guarded by _finished; FtpExceptionStream wraps a stream to translate
 * FtpException and disconnect the client on close.
 */
namespace ComponentPro.Net {
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.IO;
    using ComponentPro;
    using ComponentPro.IO;
    using ComponentPro.Diagnostics;

    #region FtpDataStream
    internal enum EventPhase {
        Occurred = 0,
        Occurring = 1
    }

    internal delegate void SslEventHandler(object sender, c_EXC e);

    /// <summary>
    /// Base for both directions: reading, writing and seeking all throw here, and each subclass
    /// overrides only the direction it supports. Length reports the value given to the constructor,
    /// not anything measured on the socket.
    /// </summary>
    internal abstract class FtpDataStream : c_QKC, IDisposable {
        /// <summary>
        /// Largest payload per block-mode block; the block buffer is three bytes longer to hold the
        /// descriptor byte and the two-byte big-endian length in front of the payload.
        /// </summary>
        protected const int BlockSize = 16384;
        protected AsyncOperation _asyncOp;
        protected bool _closed;
        protected bool _noClose;
        protected Ftp _ftp;
        protected c_FOC _socket;
        protected FtpResponse _response;

        public override int Read(byte[] buffer, int offset, int count) {
            throw new NotSupportedException("This stream does not support reading.");
        }

        public override void Write(byte[] buffer, int offset, int count) {
            throw new NotSupportedException("This stream does not support writing.");
        }

        public override bool CanRead {
            get { return false; }
        }

        public override bool CanWrite {
            get { return false; }
        }

        public override bool CanSeek {
            get { return false; }
        }

        public override long Length {
            get { return _length; }
        }

        public override long Position {
            get { throw new NotSupportedException("This stream does not support seek operations."); }
            set { throw new NotSupportedException("This stream does not support seek operations."); }
        }

        public override void SetLength(long length) {
            throw new NotSupportedException("This stream does not support seek operations.");
        }

        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException("This stream does not support seek operations.");
        }

        public override void Flush() {
        }

        /// <summary>
        /// Bytes counted by SendData or ReadData on this stream; uploads add _position to it when
        /// reporting the end offset to _ftp.
        /// </summary>
        protected long _transferred;
        protected string _command;
        protected long _position;
        protected string _address;

        /// <summary>
        /// Returns true when the current socket is kept: same mode and data option, block mode,
        /// _socket.c_LBA true and under 300000 ms since _lastUsed; the socket's timeout is not
        /// reset on that path. Otherwise the old socket is closed, a new one is created and false
        /// is returned.
        /// </summary>
        public bool PrepareSocket(FtpTransferMode mode, c_WWC socketFactory, c_OGA option) {
            if (_transferMode == mode && _dataOption == option && _transferMode == FtpTransferMode.Block)
            {
                // Unchecked subtraction keeps the gap right across a TickCount wrap: _lastUsed of
                // int.MaxValue - 4 and a current tick of int.MinValue + 5 give 10.
                int num = unchecked(Environment.TickCount - _lastUsed);
                if (_socket.c_LBA && num < 300000)
                    return true;
            }
            // The secure socket is built on _socket, so it is closed in place of the plain socket
            // and both references are dropped.
            if (this._secureSocket != null)
            {
                this._secureSocket.c_E6();
                this._secureSocket = null;
                _socket = null;
            }
            else if (_socket != null)
            {
                _socket.c_E6();
                _socket = null;
            }
            _transferMode = mode;
            this._dataOption = option;
            // A caller-supplied factory takes precedence; otherwise the Ftp object's c_HWC creates
            // the socket and is given DataPortRange.
            if (socketFactory != null)
                _socket = socketFactory.c_P4();
            else
                _socket = _ftp.c_HWC.c_P4(_ftp.DataPortRange);
            _socket.c_Q5 = _ftp.Timeout;
            // Allocated once and then handed from stream to stream by the constructor when a
            // socket is reused.
            if (_transferMode == FtpTransferMode.Block && _blockBuffer == null)
                _blockBuffer = new byte[BlockSize + 3];

            return false;
        }

        protected FtpTransferMode _transferMode;
        protected c_OGA _dataOption;
        protected int _lastUsed;
        protected byte[] _blockBuffer;
        protected long _length;

        private c_N5C _sslSession;

        private SslEventHandler _sslCallback;
        private c_AXC _sslHandler;

        /// <summary>
        /// When set, it wraps _socket and carries all data traffic; the closing paths close it in
        /// place of _socket.
        /// </summary>
        protected c_GOC _secureSocket;

        /// <summary>
        /// When the previous stream's socket reports c_LBA, its socket, secure wrapper, block
        /// buffer, mode, option and timestamp move to this stream, and the old stream is marked
        /// closed so its later CloseConnection or Dispose leaves the shared socket alone. Otherwise
        /// the old stream's connection is closed with NotReused.
        /// </summary>
        public FtpDataStream(bool noclose, Ftp ftpConnection, FtpDataStream oldStream, string command, long position, long length, 
            string address, AsyncOperation asyncOp) {
            _ftp = ftpConnection;
            _noClose = noclose;
            this._asyncOp = asyncOp;
            if (oldStream != null) {
                if (oldStream._socket != null && oldStream._socket.c_LBA) {
                    _lastUsed = oldStream._lastUsed;
                    _transferMode = oldStream._transferMode;
                    _blockBuffer = oldStream._blockBuffer;
                    this._dataOption = oldStream._dataOption;
                    _socket = oldStream._socket;
                    oldStream._socket = null;
                    this._secureSocket = oldStream._secureSocket;
                    oldStream._secureSocket = null;
                    oldStream._closed = true;
                } else {
                    oldStream.CloseConnection(CloseReason.NotReused);
                }
            }
            _command = command;
            _position = position;
            _length = length;
            _address = address;
        }

        /// <summary>
        /// Kept so SecureConnection can reapply the mode to a secure socket created after
        /// SetSslCallback was called.
        /// </summary>
        private c_YWC _sslEventMode = c_YWC.c_2WC;

        /// <summary>
        /// Stores the callback even when no secure socket exists yet; SecureConnection attaches it
        /// later. With a secure socket, the handler is subscribed only once, a later non-null
        /// callback just updates the mode, and a null callback sets the mode to c_1WC and
        /// unsubscribes.
        /// </summary>
        public void SetSslCallback(c_YWC mode, SslEventHandler callback) {
            _sslCallback = callback;
            _sslEventMode = mode;
            if (this._secureSocket == null)
                return;
            if (_sslHandler == null) {
                if (callback == null)
                    return;
                _sslHandler = new c_AXC(OnSslEvent);
                this._secureSocket.c_EYC = mode;
                this._secureSocket.c_FYC += _sslHandler;
            } else {
                if (callback != null) {
                    this._secureSocket.c_EYC = mode;
                    return;
                }
                this._secureSocket.c_EYC = c_YWC.c_1WC;
                this._secureSocket.c_FYC -= _sslHandler;
                _sslHandler = null;
            }
        }

        private void OnSslEvent(object sender, c_CXC e) {
            // Copied to a local so the null check and the call use the same delegate even if
            // SetSslCallback changes the field in between.
            SslEventHandler callback = _sslCallback;
            if (callback == null)
                return;
            // Data is attached to the event only when c_DXC returns bytes; both forms are reported
            // as SslEventSource.Data with the Ftp object as sender.
            byte[] data = e.c_DXC();
            c_EXC args;
            if (data == null)
                args = new c_EXC(SslEventSource.Data, e);
            else
                args = new c_EXC(SslEventSource.Data, e, data);
            callback(_ftp, args);
        }

        public c_N5C SslSession {
            get { return _sslSession; }
        }

        /// <summary>
        /// Wraps the data socket, reattaches any SSL callback and runs the handshake through c_KOC.
        /// The earlier session is offered for reuse only when bit 0 of config.c_EG is clear and
        /// SslReuseSessions is enabled on the Ftp object.
        /// </summary>
        public virtual void SecureConnection(SslConfig config, c_N5C session, TransferState state, bool delayClose) {
            this._ftp.c_NL(TraceEventType.Verbose, c_TS.c_YI, "Securing data connection.");
            this._secureSocket = new c_GOC(this._socket);
            this.SetSslCallback(this._sslEventMode, this._sslCallback);
            this._secureSocket.c_TUC = config;
            if (((int)config.c_EG & 0x1) == 0 && this._ftp.SslReuseSessions)
                this._secureSocket.c_TUC.c_KTC = session;

            // Chooses whether the negotiated session is exposed through SslSession; for VsFtpd
            // with c_FFC.c_BHC of 20 or less it stays null after the handshake.
            bool keepSslInfo = true;
            switch (this._ftp.ServerType)
            {
                case FtpServerType.Servu:
                    this._secureSocket.c_TUC.c_EG |= c_HOC.c_5IC;
                    break;
                case FtpServerType.VsFtpd:
                    if (this._ftp.c_FFC.c_BHC <= 20)
                        keepSslInfo = false;
                    break;
            }

            this._secureSocket.c_Q5 = this._ftp.Timeout;
            // On a failed handshake the secure socket is closed and cleared before rethrowing, so
            // later close paths fall back to _socket.
            try {
                this._secureSocket.c_KOC();
                if (keepSslInfo)
                    this._sslSession = this._secureSocket.c_KTC;
                else
                    this._sslSession = null;
            }
            catch {
                this._secureSocket.c_E6();
                this._secureSocket = null;
                throw;
            }
            this._ftp.c_NL(TraceEventType.Verbose, c_TS.c_YI, "FTP data connection secured.");
        }

        /// <summary>
        /// Polls until the operation completes, calling _ftp.c_LLC before each sleep of interval
        /// milliseconds; the loop has no limit of its own.
        /// </summary>
        protected void WaitForCompletion(IAsyncResult result, int interval) {
            while (!result.IsCompleted) {
                _ftp.c_LLC();
                System.Threading.Thread.Sleep(interval);
            }
        }

        /// <summary>
        /// Starts the connect asynchronously and polls it so _ftp.c_LLC keeps running meanwhile. A
        /// ProxySocketException becomes an FtpException with ConnectionFailed, and any failure
        /// closes the socket before the exception leaves.
        /// </summary>
        public void Connect(IPEndPoint endPoint) {
            _ftp.c_NL(TraceEventType.Verbose, c_TS.c_YI, "Establishing FTP data connection to {0}.", endPoint);
            _ftp.c_MLC();

            IAsyncResult result = _socket.c_V5(endPoint, null, null);
            try {
                WaitForCompletion(result, 1);
                _socket.c_B6(result);
            } catch (ProxySocketException e) {
                _socket.c_E6();
                throw new FtpException(e.Message, e, FtpExceptionStatus.ConnectionFailed);
            } catch {
                _socket.c_E6();
                throw;
            }
        }

        /// <summary>
        /// Same polling and error handling as Connect; controlSocket is passed to c_Z5 and the
        /// endpoint from c_C6 is returned.
        /// </summary>
        public EndPoint Listen(c_FOC controlSocket) {
            c_FOC socket = _socket;
            _ftp.c_MLC();
            IAsyncResult result = socket.c_Z5(controlSocket, null, null);
            try {
                WaitForCompletion(result, 1);
                return socket.c_C6(result);
            } catch (ProxySocketException e) {
                socket.c_E6();
                throw new FtpException(e.Message, e, FtpExceptionStatus.ConnectionFailed);
            } catch {
                socket.c_E6();
                throw;
            }
        }

        public IAsyncResult BeginAccept() {
            c_FOC socket = this._socket;
            return socket.c_A6(null, null);
        }

        /// <summary>
        /// With cancel, the listening socket is closed and result is not ended; otherwise _socket
        /// is replaced by the socket c_D6 returns. Any exception closes _socket before rethrowing.
        /// </summary>
        public void EndAccept(IAsyncResult result, bool cancel) {
            c_FOC socket = this._socket;
            try {
                if (cancel) {
                    _socket.c_E6();
                    _ftp.c_NL(TraceEventType.Verbose, c_TS.c_YI, "FTP data connection rejected/canceled.");
                } else {
                    socket = socket.c_D6(result);
                    this._socket = socket;
                    _ftp.c_NL(TraceEventType.Verbose, c_TS.c_YI, "FTP data connection accepted from {0}.", _socket.c_KBA);
                }
            } catch {
                _socket.c_E6();
                throw;
            }
        }

        public FtpResponse Response {
            get { return _response; }
        }

        internal void SetResponse(FtpResponse response) {
            _response = response;
        }
        
        /// <summary>
        /// Repeat calls do nothing once _closed is set. _closed is set in finally, so a close that
        /// throws still marks the stream closed and is not retried; a stream whose socket moved to
        /// a newer stream is already marked closed.
        /// </summary>
        internal void CloseConnection(CloseReason reason)
        {
            if (this._closed)
                return;
            try
            {
                if (this._secureSocket != null)
                    this._secureSocket.c_E6();
                else if (this._socket != null)
                    this._socket.c_E6();
            }
            finally
            {
                this._closed = true;
            }
        }

        /// <summary>
        /// base.Dispose runs first; the connection is closed only for explicit disposal, not when
        /// disposing is false.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
                this.CloseConnection(CloseReason.Disposed);
        }

    }
    #endregion

    #region Upload Stream
    /// <summary>
    /// Write-only stream: sends data in stream or block mode, checks the control connection for a
    /// reply that would end the upload, and on close either sends the end-of-data block or shuts
    /// the socket down, then reports completion to _ftp.
    /// </summary>
    internal class FtpUploadStream : FtpDataStream {

        /// <summary>
        /// _finished keeps completion from being reported twice; SendData's reset path and c_OLA
        /// set it. _delayClose is set only for appends, in SecureConnection.
        /// </summary>
        private bool _delayClose, _finished;
        private int _lastCheck;

        public FtpUploadStream(bool noclose, Ftp ftpConnection, FtpDataStream oldStream, 
            string command, long position, long length, string address, AsyncOperation asyncOp) :
            base(noclose, ftpConnection, oldStream, command, position, length, address, asyncOp) {
        }

        public override bool CanWrite {
            get { return true; }
        }

        /// <summary>
        /// After the handshake, MsFtp7 with c_J6C.c_K6C equal to c_BABC gets an extra c_EG flag.
        /// For appends, GlobalScape gets an empty write on the secure socket and Nofeel a 500 ms
        /// pause before any data is sent.
        /// </summary>
        public override void SecureConnection(SslConfig config, c_N5C session, TransferState state, bool delayClose) {
            base.SecureConnection(config, session, state, delayClose);
            if (_ftp.ServerType == FtpServerType.MsFtp7 && _secureSocket.c_J6C.c_K6C == c_ABC.c_BABC)
                _secureSocket.c_TUC.c_EG |= c_HOC.c_BJIC;
            if (state == TransferState.Appending) {
                _delayClose = delayClose;
                switch (_ftp.ServerType) {
                    case FtpServerType.GlobalScape:
                        _secureSocket.c_R9(new byte[0]);
                        break;
                    case FtpServerType.Nofeel:
                        System.Threading.Thread.Sleep(500);
                        break;
                }
            }
        }

        /// <summary>
        /// Every outgoing byte goes through here, and each successful send calls _ftp.c_MLC. On a
        /// secure connection the raw socket is checked after each send, and a byte arriving there
        /// during an upload raises an FtpException.
        /// </summary>
        private void SendData(byte[] buffer, int offset, int count) {
            try {
                if (_secureSocket != null) {
                    _secureSocket.c_R9(buffer, offset, count, SocketFlags.None);
                    if (_socket.c_KXC(1, SelectMode.SelectRead)) {
                        byte[] temp = new byte[1];
                        int n = _socket.c_VAA(temp, 0, 1, SocketFlags.None);
                        if (n > 0)
                            throw new FtpException("Incoming data detected during upload.", FtpExceptionStatus.SocketError);
                    }
                } else {
                    _socket.c_R9(buffer, offset, count, SocketFlags.None);
                }
                _transferred += count;
                _ftp.c_MLC();
            } catch (SocketException e) {
                // 10054 and 10053 are the Winsock connection-reset and connection-aborted codes.
                // Here the server is treated as having ended the transfer, and completion is
                // reported with the bytes sent so far before the error is rethrown.
                if (e.ErrorCode == 10054 || e.ErrorCode == 10053) {
                    _ftp.c_NL(TraceEventType.Verbose, c_TS.c_YI, "FTP data connection closed: {0}", e);
                    _socket.c_E6();
                    _socket = null;
                    _finished = true;
                    _ftp.c_TNC(this, _response, _command, _transferred + _position, _address, true, false, this._noClose, _asyncOp);
                    throw;
                } else {
                    _socket.c_E6();
                    _socket = null;
                    throw;
                }
            }
        }

        /// <summary>
        /// Checks the control connection at most every 5000 ms. _lastCheck starts at 0, so the
        /// first call normally checks, and a negative gap after a TickCount wrap also forces a
        /// check. Any reply mid-upload closes the data connection and throws; a 2xx reply gets its
        /// own message.
        /// </summary>
        private void CheckResponse() {
            int t = System.Environment.TickCount;
            int inter = unchecked(t - _lastCheck);
            if (inter < 0 || inter > 5000) {
                _lastCheck = t;
                FtpResponse response = _ftp.c_BRC(true, _asyncOp);
                if (response != null) {
                    CloseConnection(CloseReason.UploadResponseReceived);
                    if (response.Group == 2)
                        throw new FtpException("Unexpected success response was received from the server " +
                            "even though the upload is still in progress.", FtpExceptionStatus.OperationFailed);
                    throw new FtpException(response);
                }
            }
        }

        /// <summary>
        /// Block mode cuts the data into blocks of at most BlockSize bytes, each headed by
        /// descriptor 0 and a big-endian length. For 20000 bytes it sends 16384 with header 00 40
        /// 00, then 3616 with header 00 0E 20. The response check follows each block, so a server
        /// error stops the loop early.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count) {
            try {
                if (_transferMode == FtpTransferMode.Block) {
                    while (count > 0) {
                        int n = Math.Min(count, BlockSize);
                        this._blockBuffer[0] = 0; this._blockBuffer[1] = (byte)(n >> 8 & 0xff); this._blockBuffer[2] = (byte)(n & 0xff);
                        Array.Copy(buffer, offset, _blockBuffer, 3, n);
                        SendData(_blockBuffer, 0, n + 3);
                        count -= n; offset += n;
                        CheckResponse();
                    }
                } else {
                    SendData(buffer, offset, count);
                    CheckResponse();
                }
            } catch(Exception e) {
                _ftp.c_NL(TraceEventType.Error, c_TS.c_YI, "Encounter an error while writing data: {0}", e);
                throw;
            }
        }

        /// <summary>
        /// Does nothing once _finished is set. Block mode sends the end marker (descriptor 64,
        /// length 0), stamps _lastUsed and leaves the socket open for PrepareSocket; the return
        /// still runs the finally, so completion is reported. Stream mode shuts down sending,
        /// closes the socket and reports the end offset _transferred + _position.
        /// </summary>
        protected override void c_OLA() {
            base.c_OLA();
            if (this._finished)
                return;
            _ftp.c_NL(TraceEventType.Verbose, c_TS.c_YI, "Closing uploading data connection.");
            try {
                try {
                    if (this._transferMode == FtpTransferMode.Block) {
                        this._blockBuffer[0] = 64; this._blockBuffer[1] = 0; this._blockBuffer[2] = 0;
                        this.SendData(this._blockBuffer, 0, 3);
                        this._lastUsed = Environment.TickCount;
                        this._finished = true;
                        return;
                    }

                    // Failures in these final steps are only logged, so the socket is still closed
                    // and completion still reported below.
                    try {
                        if (this._secureSocket != null && this._ftp.ServerType == FtpServerType.GlobalScape)
                            this._secureSocket.c_R9(new byte[0]);
                        if (this._delayClose)
                            System.Threading.Thread.Sleep(500);
                        if (this._secureSocket == null && this._socket != null)
                            this._socket.c_YAA(SocketShutdown.Send);
                    } catch (Exception e) {
                        _ftp.c_NL(TraceEventType.Transfer, c_TS.c_YI, "Encounter an error while closing data connection: {0}", e);
                    }
                    if (this._secureSocket != null) {
                        this._secureSocket.c_E6();
                        this._secureSocket = null;
                        this._socket = null;
                    } else if (_socket != null) {
                        this._socket.c_E6();
                        _socket = null;
                    }
                    this._closed = true;
                } finally {
                    _finished = true;
                    _ftp.c_TNC(this, _response, _command, _transferred + _position, _address, false, true, this._noClose, _asyncOp);
                }
                _ftp.c_NL(TraceEventType.Verbose, c_TS.c_YI, "FTP data connection closed.");
            } catch (Exception e) {
                _ftp.c_NL(TraceEventType.Error, c_TS.c_YI, "Error while closing data connection: {0}", e);
                throw;
            }
        }
    }
    #endregion

    #region Download Stream
    /// <summary>
    /// Read-only stream: pulls data in stream or block mode while watching the control connection.
    /// On close it either hands back a transfer cut short, or keeps or closes the socket and
    /// reports completion.
    /// </summary>
    internal class FtpDownloadStream : FtpDataStream {

        /// <summary>
        /// _endOfData is set by an end block or a zero-byte read; _failed marks a read that threw
        /// and selects the failure path in c_OLA; _blockRemaining counts payload bytes left in the
        /// current block.
        /// </summary>
        private bool _endOfData, _finished, _failed;
        private int _blockRemaining, _lastCheck;

        public FtpDownloadStream(bool noclose, Ftp ftpConnection, FtpDataStream oldStream, 
            string command, long position, long length, AsyncOperation asyncOp) :
            base(noclose, ftpConnection, oldStream, command, position, length, null, asyncOp) {
        }

        public override bool CanRead {
            get { return true; }
        }

        /// <summary>
        /// Needs _response to be set beforehand. If the stored reply is not 1xx, any further reply
        /// fails. While it is 1xx, a new 1xx or 2xx is stored and reading goes on, so a 2xx may
        /// come before the data is drained; any other reply closes the connection and throws.
        /// </summary>
        private void CheckResponse() {
            FtpResponse response = _ftp.c_BRC(true, _asyncOp);
            if (response != null) {
                if (_response.Group != 1) {
                    _response = response;
                    CloseConnection(CloseReason.UnexpectedResponse);
                    throw new FtpException(_response);
                } else {
                    _response = response;
                    if (_response.Group != 1 && _response.Group != 2) {
                        CloseConnection(CloseReason.ErrorResponse);
                        throw new FtpException(_response);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 at end of data. Before reading, it checks the control connection at most every
        /// 5000 ms using the tick from _ftp.c_MLC. It then polls the data socket until it is
        /// readable, checking the control connection and calling _ftp.c_LLC between polls.
        /// </summary>
        internal int ReadData(byte[] buffer, int offset, int count) {
            try {
                if (_endOfData && _blockRemaining == 0)
                    return 0;

                c_FOC socket = this._socket;
                if (this._secureSocket != null)
                    socket = _secureSocket;
                int t = _ftp.c_MLC();
                int inter = unchecked(t - _lastCheck);
                if (inter < 0 || inter > 5000) {
                    _lastCheck = t;
                    CheckResponse();
                }

                while (true) {
                    if (socket.c_KXC(1000000, SelectMode.SelectRead))
                        break;
                    CheckResponse();
                    _ftp.c_LLC();
                }

                if (_transferMode == FtpTransferMode.Block) {
                    // A new block header is due: exactly three bytes are read, looping over short
                    // reads; a zero-byte read means the connection ended inside the header.
                    if (_blockRemaining == 0) {
                        byte[] h = new byte[3];
                        int n = h.Length;
                        do {
                            int m;
                            if (_secureSocket != null)
                                m = _secureSocket.c_VAA(h, h.Length - n, n, SocketFlags.None);
                            else
                                m = this._socket.c_VAA(h, h.Length - n, n, SocketFlags.None);
                            if (m == 0) {
                                throw new FtpException("Unsupported block descriptor.", FtpExceptionStatus.InvalidResponse);
                            }
                            n -= m;
                        } while (n > 0);
                        int d = h[0];
                        // The length is big-endian: header bytes 00 0E 20 give 14 * 256 + 32 =
                        // 3616 payload bytes.
                        _blockRemaining = unchecked(h[1] * 256 + h[2]);
                        switch (d) {
                            case 0:
                                break;
                            // Descriptor 64 marks the last block. It may still carry data, which
                            // this and later calls return until the check at the top returns 0;
                            // _lastUsed is stamped for socket reuse.
                            case 64:
                                _endOfData = true;
                                _lastUsed = Environment.TickCount;
                                if (_blockRemaining == 0)
                                    return 0;
                                break;
                            default:
                                throw new FtpException("Unsupported block descriptor.",
                                    FtpExceptionStatus.InvalidResponse);
                        }
                    }
                    // Reads never cross a block boundary, so the next header is never copied into
                    // the caller's buffer.
                    count = Math.Min(_blockRemaining, count);
                }

                if (_secureSocket != null)
                    count = _secureSocket.c_VAA(buffer, offset, count, SocketFlags.None);
                else
                    count = _socket.c_VAA(buffer, offset, count, SocketFlags.None);

                if (count > 0)
                    _ftp.c_NL(TraceEventType.Transfer, c_TS.c_YI, "Received {0} bytes.", count);

                if (_transferMode == FtpTransferMode.Block)
                    _blockRemaining -= count;
                _transferred += count;
                // A zero-byte read marks end of data, so later calls return 0 at once.
                if (count == 0) {
                    _ftp.c_NL(TraceEventType.Verbose, c_TS.c_YI, "{0} bytes transferred.", _transferred);
                    _endOfData = true;
                }
                return count;
            } catch {
                if (this._socket != null) {
                    this._failed = true;
                    _socket.c_E6();
                }
                throw;
            }
        }

        public override int Read(byte[] buffer, int offset, int count) {
            // A zero count returns without touching the data socket or the control connection.
            if (count == 0)
                return 0;
            try {
                return this.ReadData(buffer, offset, count);
            } catch(Exception e) {
                _ftp.c_NL(TraceEventType.Error, c_TS.c_YI,
                    "Encounter an error while reading data: {0}", e);
                throw;
            }
        }

        /// <summary>
        /// If data is still expected and the reply is still 1xx, the transfer is cut short:
        /// _ftp.c_ASC gets the byte count, or c_TNC(noClose, asyncOp) runs after a failed read, and
        /// the socket reference is dropped here without being closed. Otherwise a block stream that
        /// saw its end marker keeps its socket; every other stream shuts down and closes it. All
        /// but the first path report completion through c_TNC with position 0.
        /// </summary>
        protected override void c_OLA() {
            base.c_OLA();
            if (this._finished)
                return;

            try {
                if (!_endOfData && _response.Group == 1) {
                    if (!this._failed)
                        this._ftp.c_ASC(this, this._transferred, this._noClose, _asyncOp);
                    else
                        this._ftp.c_TNC(this._noClose, _asyncOp);
                    this._transferMode = 0;
                    this._socket = null;
                    this._finished = true;
                    return;
                }

                _ftp.c_NL(TraceEventType.Verbose, c_TS.c_YI, "Closing downloading data connection.");

                try {
                    if (_transferMode == FtpTransferMode.Block) {
                        if (_endOfData) {
                            _finished = true;
                            return;
                        }
                        _transferMode = 0;
                    }
                    try {
                        if (_secureSocket == null && _socket != null) {
                            _socket.c_YAA(SocketShutdown.Both);
                        }
                    } catch (Exception e) {
                        _ftp.c_NL(TraceEventType.Transfer, c_TS.c_YI, "Encounter an error while closing data connection: {0}", e);
                    }

                    if (_secureSocket != null) {
                        _secureSocket.c_E6();
                        this._secureSocket = null;
                        this._socket = null;
                        this._closed = true;
                    } else if (_socket != null) {
                        _socket.c_E6();
                        _socket = null;
                        this._closed = true;
                    }
                } finally {
                    _finished = true;
                    _ftp.c_TNC(this, _response, _command, 0, _address, false, true, _noClose, _asyncOp);
                }

                _ftp.c_NL(TraceEventType.Verbose, c_TS.c_YI, "FTP data connection closed.");
            } catch (Exception e) {
                _ftp.c_NL(TraceEventType.Error, c_TS.c_YI, "Encounter an error while closing data connection: {0}", e);
                throw;
            }
        }
    }
    #endregion

    #region ExceptionStream
    /// <summary>
    /// Pass-through wrapper: every call goes to the inner stream, and an FtpException from Read,
    /// Write or Close is replaced by what e.c_DZC() returns. Close disconnects the Ftp client in
    /// finally, even when closing the inner stream fails.
    /// </summary>
    internal class FtpExceptionStream : Stream {
        private readonly System.IO.Stream _inner;
        private readonly Ftp _ftp;

        public override int Read(byte[] buffer, int offset, int count) {
            try { return _inner.Read(buffer, offset, count); } catch (FtpException e) {
                throw e.c_DZC();
            }
        }

        public override void Write(byte[] buffer, int offset, int count) {
            try { _inner.Write(buffer, offset, count); } catch (FtpException e) {
                throw e.c_DZC();
            }
        }

        public override bool CanRead {
            get { return _inner.CanRead; }
        }

        public override bool CanWrite {
            get { return _inner.CanWrite; }
        }

        public override bool CanSeek {
            get { return _inner.CanSeek; }
        }

        public override long Length {
            get { return _inner.Length; }
        }

        public override long Position {
            get { return _inner.Position;}
            set { _inner.Position = value; }
        }

        public override void SetLength(long length) {
            _inner.SetLength(length);
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin) {
            return _inner.Seek(offset, origin);
        }

        public override void Flush() {
            _inner.Flush();
        }

        public override void Close() {
            try {
                _inner.Close();
            } catch (FtpException e) {
                throw e.c_DZC();
            } finally {
                _ftp.Disconnect();
            }
        }

        public FtpExceptionStream(System.IO.Stream stream, Ftp ftp) {
            _inner = stream;
            _ftp = ftp;
        }
    } 
    #endregion

    #region Enums
    /// <summary>
    /// Tells CloseConnection why a data connection is being closed.
    /// </summary>
    internal enum CloseReason {
        Aborted = 1,
        TimedOut = 2,
        Failed = 3,
        Completed = 4,
        ControlClosed = 5,
        Canceled = 6,
        ConnectionLost = 7,
        NotReused = 8,
        Disposed = 9,
        UploadResponseReceived = 10,
        UnexpectedResponse = 11,
        ErrorResponse = 12,
    }

    internal enum SslEventSource {
        Control = 1,
        Data = 2,
    }
    #endregion
}
