/*
 * Implements the TLS/SSL record layer shared by client and server secure sockets, over a
 * BaseSocket. Incoming bytes collect in _receiveBuffer; ReadPacket cuts out one whole record,
 * decrypts it with the current read cipher, and ReceivePacket routes it by content type to the
 * handshake, alert, cipher-change or application-data handlers. Handshake messages and alerts go
 * to the abstract hooks a subclass supplies, while application data is queued for Receive.
 * Outgoing data is split into records by WriteRecord, encrypted into _sendBuffer and pushed out by
 * Flush. Negotiate runs the receive loop until CompleteNegotiation clears _negotiating, and errors
 * pass through HandleError, which sends a fatal alert and marks the socket Closed.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;

namespace ComponentPro.NetworkSecure {
    /// <summary>
    /// Provides the common base for TLS/SSL secure sockets.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "This is impossible because we need simple infrastructure classes to support advanced SSL/TLS logic.")]
    internal abstract class SecureSocketBase {

        /// <summary>
        /// Maximal length of a plaintext record fragment.
        /// </summary>
        public const int MaxFragmentLength = 16384;
        /// <summary>
        /// Equals MaxFragmentLength plus 1024 (16384 + 1024 = 17408).
        /// </summary>
        public const int MaxCompressedLength = 17408;
        /// <summary>
        /// Equals MaxFragmentLength plus 2048 (16384 + 2048 = 18432), the largest record body this
        /// class accepts after encryption.
        /// </summary>
        public const int MaxCipherTextLength = 18432;
        /// <summary>
        /// Buffer size required to store incoming packet superblock.
        /// </summary>
        public const int RecordBufferSize = 18437;

        /// <summary>
        /// Receives every state and message event (cipher change, alerts, closure, unexpected
        /// exceptions) raised by this class.
        /// </summary>
        private SecureChannelMonitor _monitor;

        private BaseSocket _socket;

        /// <summary>
        /// Tick count at which the current secure operation started.
        /// </summary>
        private int _operationStartTime;

        /// <summary>
        /// Timeout for receive and send operations in milliseconds.
        /// </summary>
        private int _timeout;

        /// <summary>
        /// Guarded by _syncRoot in most places; Closed is final apart from SilentUnprotect, which
        /// can move Secured to Plain.
        /// </summary>
        private SecureSocketState _state;

        private SecureSettings _settings;

        /// <summary>
        /// Set by the handshake logic; ProcessChangeCipherSpec promotes it to _readCipher and
        /// clears it, so a second ChangeCipherSpec without a new pending cipher is rejected.
        /// </summary>
        private RecordCipher _pendingReadCipher;

        /// <summary>
        /// Promoted to _writeCipher right after the outgoing ChangeCipherSpec record is encrypted,
        /// so that record still uses the old cipher.
        /// </summary>
        private RecordCipher _pendingWriteCipher;

        /// <summary>
        /// RecordCipher.Null until the first ChangeCipherSpec; while it is Null, incoming
        /// application data is refused.
        /// </summary>
        private RecordCipher _readCipher = RecordCipher.Null;

        private RecordCipher _writeCipher = RecordCipher.Null;

        /// <summary>
        /// Accumulates handshake bytes across records, because one handshake message may span
        /// several records or one record may hold several messages.
        /// </summary>
        private readonly BufferStream _handshakeBuffer = new BufferStream();

        /// <summary>
        /// int.MaxValue means the length of the next buffered handshake message has not been parsed
        /// yet.
        /// </summary>
        private int _handshakeMessageLength = int.MaxValue;

        /// <summary>
        /// -1 means no half alert is pending; otherwise it holds the first byte of an alert whose
        /// second byte has not arrived yet.
        /// </summary>
        private int _pendingAlertByte = -1;

        /// <summary>
        /// Holds one complete record copied from _receiveBuffer, which the read cipher then
        /// decrypts in place.
        /// </summary>
        private readonly byte[] _packetBuffer = new byte[RecordBufferSize];

        /// <summary>
        /// Number of valid bytes at the start of _receiveBuffer; bytes past the current record
        /// belong to the next one.
        /// </summary>
        private int _receivedLength;

        private readonly byte[] _receiveBuffer = new byte[RecordBufferSize];

        /// <summary>
        /// True from the start of Negotiate until CompleteNegotiation or a failure; Send waits
        /// while it is set, and SilentUnprotect refuses to run.
        /// </summary>
        private bool _negotiating;

        /// <summary>
        /// Decrypted application data waiting for Receive; Connected and Available read its length.
        /// </summary>
        private readonly BufferStream _applicationData = new BufferStream();

        private readonly byte[] _sendRecord = new byte[RecordBufferSize];

        /// <summary>
        /// Zero-length application-data record that precedes each real one when _sendEmptyFragments
        /// is on.
        /// </summary>
        private byte[] _emptyRecord = new byte[RecordBufferSize];

        /// <summary>
        /// Encrypted records waiting for Flush; filled under _sendLock.
        /// </summary>
        private System.IO.MemoryStream _sendBuffer =
              new System.IO.MemoryStream();

        private bool _sendPending;

        private bool _receiving;

        /// <summary>
        /// Set by SilentUnprotect, so that SendAlert switches to Plain or sends without closing
        /// instead of shutting the socket down.
        /// </summary>
        private bool _silentUnprotect;

        protected bool _sendEmptyFragments;

        /// <summary>
        /// Guards _state, the _receiving, _negotiating and _sendPending flags, and the
        /// application-data queue.
        /// </summary>
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Serializes record building in WriteRecord with the socket write in Flush, because both
        /// use _sendRecord and _sendBuffer.
        /// </summary>
        private readonly object _sendLock = new object();

        /// <summary>
        /// Serializes whole Send calls; Send takes it before _syncRoot, so it nests outside the
        /// state lock.
        /// </summary>
        private readonly object _sendSync = new object();

        /// <summary>
        /// Serializes Receive calls so that only one caller drains the application-data queue at a
        /// time.
        /// </summary>
        private readonly object _receiveSync = new object();

        /// <summary>
        /// Big-endian protocol version written into each outgoing record header and compared with
        /// each incoming one.
        /// </summary>
        private int _protocolVersion;

        private bool _closedNotified;


        /// <summary>
        /// The initial version is the highest one allowed by the settings: if TLS11 and TLS10 are
        /// both allowed, 0x0302 is chosen. With none of the three allowed, construction fails with
        /// a ProtocolVersion error. ReadPacket may later adopt the peer's version during
        /// negotiation.
        /// </summary>
        protected SecureSocketBase(SecureChannelMonitor monitor, BaseSocket socket, SecureSettings settings) {
            _monitor = monitor;
            _socket = socket;
            _settings = settings;

            SecureProtocolVersions versions = _settings.GetProtocolVersions();
            if ((versions & SecureProtocolVersions.TLS11) != 0) {
                _protocolVersion = 0x0302;
            } else if ((versions & SecureProtocolVersions.TLS10) != 0) {
                _protocolVersion = 0x0301;
            } else if ((versions & SecureProtocolVersions.SSL30) != 0) {
                _protocolVersion = 0x0300;
            } else {
                throw new TlsSslException(
                    AlertDescription.ProtocolVersion, "Disallowed TLS/SSL protocol version.");
            }
        }

        protected void WriteTrace(TraceEventType eventType, string message, byte[] buffer, int offset, int length) {
            XTrace.WriteLine(null, this, eventType, 0, message, "SecureSocket", buffer, offset, length);
        }

        protected void WriteTrace(TraceEventType eventType, string format, params object[] args) {
            XTrace.WriteLine(null, this, eventType, "SecureSocket", 0, format, args);
        }

        protected void WriteTrace(TraceEventType eventType, string message) {
            XTrace.WriteLine(null, this, eventType, 0, message, "SecureSocket");
        }

        /// <summary>
        /// Gets the underlying socket.
        /// </summary>
        public BaseSocket Socket {
            get {
                return _socket;
            }
        }

        /// <summary>
        /// Gets or sets the timeout for receive and send operations in milliseconds.
        /// </summary>
        public int Timeout {
            get {
                return _timeout;
            }
            set {
                _timeout = value;
            }
        }

        public SecureSettings Settings {
            get {
                return _settings;
            }
        }

        public SecureSocketState State {
            get {
                return _state;
            }
        }

        /// <summary>
        /// Returns false without changing anything if a negotiation is already marked in progress,
        /// so a caller can tell whether it started one.
        /// </summary>
        protected bool StartNegotiation() {
            lock (_syncRoot) {
                if (_state == SecureSocketState.Negotiating) {
                    return false;
                }
                _state = SecureSocketState.Negotiating;
            }
            return true;
        }

        /// <summary>
        /// Returns <b>true</b> if the connection is open or there is
        /// still received application data to read.
        /// </summary>
        public bool Connected {
            get {
                lock (_syncRoot) {
                    return _state != SecureSocketState.Closed || _applicationData.Length > 0;
                }
            }
        }

        internal RecordCipher PendingReadCipher {
            get {
                return _pendingReadCipher;
            }
            set {
                _pendingReadCipher = value;
            }
        }

        internal RecordCipher PendingWriteCipher {
            get {
                return _pendingWriteCipher;
            }
            set {
                _pendingWriteCipher = value;
            }
        }

        internal RecordCipher ReadCipher {
            get {
                return _readCipher;
            }
        }

        internal RecordCipher WriteCipher {
            get {
                return _writeCipher;
            }
        }

        /// <summary>
        /// Accepts only a body of exactly one byte equal to 1, and only when a pending read cipher
        /// exists. Records after this one are decrypted with the new cipher, because ReadPacket
        /// reads _readCipher for each record.
        /// </summary>
        private void ProcessChangeCipherSpec(byte[] buffer, int offset, int length) {
            if (_pendingReadCipher == null) {
                // We did not negotiate this cipher suite yet, abort.
                throw new TlsSslException(AlertDescription.UnexpectedMessage,
                    string.Format("Received unexpected {0}.", "ChangeCipherSpec"));
            }

            if (length != 1) {
                throw new TlsSslException(
                    AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ChangeCipherSpec"));
            }

            if (buffer[offset] != 1) {
                throw new TlsSslException(
                    AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ChangeCipherSpec"));
            }

            // Switch pending read state to current.
            _readCipher = _pendingReadCipher;
            _pendingReadCipher = null;

            _monitor.OnEvent(SecureEventType.ChangeCipherSpec, EventDirection.Incoming, EventCategory.Message, buffer, offset, length);
        }

        /// <summary>
        /// The converted SSL 2.0 client hello reaches the handshake hook whole, from offset 0,
        /// because ReadPacket has already rewritten its header.
        /// </summary>
        private void ProcessSsl2Hello(byte[] buffer, int offset, int length) {
            OnHandshakeMessage(buffer, offset, length);
        }

        /// <summary>
        /// Each handshake message has a 4-byte header: a type byte and a 3-byte big-endian body
        /// length. For header bytes 0x01 0x00 0x01 0x02, the length is 4 + 0*65536 + 1*256 + 2 =
        /// 262. The loop hands out every complete message in the buffer and keeps a partial one for
        /// the next record.
        /// </summary>
        private void ProcessHandshake(byte[] buffer, int offset, int length) {
            // Put received data into pending buffer.
            _handshakeBuffer.Write(buffer, offset, length);

            // Try to extract some handshake packets.            
            while (_handshakeBuffer.Length >= 4) {
                if (_handshakeMessageLength == int.MaxValue) {
                    // Parsed once per message and cached, so later records only add data until the
                    // stored length is reached.
                    _handshakeMessageLength = 4 + _handshakeBuffer[1] * 65536 + _handshakeBuffer[2] * 256 + _handshakeBuffer[3];
                }

                if (_handshakeBuffer.Length < _handshakeMessageLength) {
                    // Not enough data to make up single packet.
                    break;
                }

                OnHandshakeMessage(_handshakeBuffer.GetBuffer(), 0, _handshakeMessageLength);

                _handshakeBuffer.Discard(_handshakeMessageLength);
                // Resets the sentinel so the next loop pass parses the header of the following
                // message.
                _handshakeMessageLength = int.MaxValue;
            }
        }

        /// <summary>
        /// Alerts are consumed two bytes at a time, carrying an odd trailing byte into the next
        /// alert record. Example: a 3-byte record delivers bytes 0-1 to OnAlert and stores byte 2;
        /// a following 1-byte record pairs with it and delivers one more alert.
        /// </summary>
        private void ProcessAlert(byte[] buffer, int offset, int length) {
            if (length == 0) {
                throw new TlsSslException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "Alert"));
            }

            // Alerts are always contain even number of bytes, so we need to 
            // consume it in pairs.
            if (_pendingAlertByte != -1) {
                byte[] tmpBuffer = new byte[2];
                tmpBuffer[0] = (byte) _pendingAlertByte;
                tmpBuffer[1] = buffer[offset];
                OnAlert(tmpBuffer, 0, 2);
                _pendingAlertByte = -1;

                offset++;
                length--;
            }

            while (length > 1) {
                OnAlert(buffer, offset, 2);
                offset += 2;
                length -= 2;
            }

            if (length == 1) {
                _pendingAlertByte = buffer[offset];
            }
        }

        /// <summary>
        /// The data is appended under _syncRoot because Receive and Connected read the same queue
        /// from other threads.
        /// </summary>
        private void ProcessApplicationData(byte[] buffer, int offset, int length) {
            lock (_syncRoot) {
                if (_readCipher == RecordCipher.Null) {
                    // Can't deliver arbitrary encrypted packets to application.
                    throw new TlsSslException(AlertDescription.UnexpectedMessage, "Received unencrypted application data.");
                }

                // Deliver it to application, save in local buffer for future retrieval.
                _applicationData.Write(buffer, offset, length);
            }
        }

        /// <summary>
        /// Returns true once at least minLength bytes sit in _receiveBuffer, reading more from the
        /// socket as needed. It returns false if the socket is already Closed or if the peer closes
        /// it (a zero-byte read). The socket is polled one interval at a time; when waitInfinitely
        /// is false, exceeding _timeout milliseconds since this call began raises a timeout error.
        /// </summary>
        private bool ReceiveAtLeast(int minLength, bool waitInfinitely) {
            if (_receivedLength >= minLength) {
                return true;
            }

            if (_state == SecureSocketState.Closed) {
                return false;
            }

            int startTime = Environment.TickCount;

            for (;;) {
                if (!_socket.Poll(1000000, PollMode.Read)) {
                    if (!waitInfinitely) {
                        if (Environment.TickCount - startTime > _timeout) {
                            throw new TlsSslException("The operation was not completed within the specified time limit.");
                        }
                    }
                    continue;
                }

                int received;
                try {
                    // Reads only into the free tail of the buffer, so the total never exceeds
                    // RecordBufferSize.
                    received = _socket.Receive(_receiveBuffer, _receivedLength,
                                              RecordBufferSize - _receivedLength, SocketFlags.None);
                } catch (SocketException) {
                    WriteTrace(TraceEventType.Error, "TLS socket error, {0} bytes of data were received.", _receivedLength);

                    // Propagate it to upper level.
                    throw;
                }

                // A zero-byte read means the peer closed the connection, so the socket is closed
                // and the closure is reported once.
                if (received == 0) {
                    WriteTrace(TraceEventType.Error, "TLS socket was closed, {0} bytes of data were received.", _receivedLength);

                    // Connection was closed prematurily.
                    CloseSocket();
                    NotifyClosed();
                    return false;
                }

                _receivedLength += received;

                if (_receivedLength >= minLength) {
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the decrypted length of the next record in _packetBuffer, or 0 if the connection
        /// closed before a header arrived. While Secured, the wait for the 5-byte header has no
        /// timeout, so an idle connection can wait for data indefinitely; the rest of the record
        /// must arrive within _timeout.
        /// </summary>
        private int ReadPacket() {
            // Make short initial packet.
            if (!ReceiveAtLeast(5, _state == SecureSocketState.Secured)) {
                return 0;
            }
            int length;
            // During negotiation, a first byte below 16 or at least 64 cannot be a TLS content
            // type, so the bytes are treated as an SSL 2.0 style header.
            if ((_state == SecureSocketState.Negotiating) && ((_receiveBuffer[0] < 16) || (_receiveBuffer[0] >= 64))) {
                // SSLv2 client request.

                // Check whether another side tries SSH.
                string ascii = Encoding.ASCII.GetString(_receiveBuffer, 0, 4);
                if (ascii == "SSH-") {
                    TlsSslException tlsError = new TlsSslException(AlertDescription.DecodeError);
                    tlsError.SetPeerGreeting(ascii);
                    throw tlsError;
                }

                // The 14-bit length comes from the low six bits of byte 0 and all of byte 1.
                length = ((_receiveBuffer[0] & 0x3f) << 8) + _receiveBuffer[1];

                // Copy message type and version bytes.
                byte messageType;
                // Both branches rewrite the header in place so that byte 0 holds the message type
                // and bytes 1-2 hold the version. This gives the layout a TLS record has, so the
                // version check and dispatch below work unchanged. The bit tested selects a 3-byte
                // header with padding or a 2-byte header.
                if ((_receiveBuffer[0] & 0x80) == 0) {
                    // Remove 3 bytes (2 type/length bytes and 1 padding length).
                    messageType = _receiveBuffer[3];
                    _receiveBuffer[0] = messageType;
                    _receiveBuffer[1] = _receiveBuffer[4];
                    Array.Copy(_receiveBuffer, 5, _receiveBuffer, 2, _receivedLength - 5);
                    _receivedLength -= 3;
                } else {
                    // Remove 2 bytes (2 type/length bytes).
                    messageType = _receiveBuffer[2];
                    _receiveBuffer[0] = messageType;
                    _receiveBuffer[1] = _receiveBuffer[3];
                    _receiveBuffer[2] = _receiveBuffer[4];
                    Array.Copy(_receiveBuffer, 5, _receiveBuffer, 3, _receivedLength - 5);
                    _receivedLength -= 2;
                }

                // Only message type 1 is accepted; it is dispatched later as case 0x01 in
                // ReceivePacket.
                if (messageType != 1) {
                    // Don't support that irrelevant SSLv2 stuff.
                    throw new TlsSslException("Received unsupported and deprecated SSL 2.0 message.");
                }
            } else {
                // Standard record: the big-endian length in bytes 3-4 plus the 5-byte header. For
                // 0x16 0x03 0x01 0x00 0x40 the version is 0x0301 and the total is 64 + 5 = 69.
                length = (_receiveBuffer[3] << 8) + _receiveBuffer[4] + 5;
            }

            // Check client's message version.
            int messageVersion = (_receiveBuffer[1] << 8) + _receiveBuffer[2];
            // A version below 0x0100 or at 0x0400 and above is rejected, and the first four
            // received bytes are attached to the error as the peer's greeting.
            if ((messageVersion < 0x0100) || (messageVersion >= 0x0400)) {
                string ascii = Encoding.ASCII.GetString(_receiveBuffer, 0, 4);
                TlsSslException tlsError = new TlsSslException(AlertDescription.ProtocolVersion);
                tlsError.SetPeerGreeting(ascii);
                throw tlsError;
            }

            if (length > RecordBufferSize) {
                throw new TlsSslException(
                    AlertDescription.DecodeError, "Received record exceeds the maximal record length.");
            }

            // Received full message, go further.
            if (length > _receivedLength) {
                if (!ReceiveAtLeast(length, false)) {
                    throw new TlsSslException("Secure connection was closed by the remote connection end.");
                }
            }

            bool lockTaken = false;
            try {
                Monitor.Enter(_syncRoot, ref lockTaken);
                // The version may change only during negotiation; after that any mismatch is
                // fatal. During negotiation the peer's version is adopted, and for a version below
                // 0x0300 a fixed five-byte reply is written straight to the socket first.
                if (_protocolVersion != messageVersion) {
                    if (_state != SecureSocketState.Negotiating) {
                        throw new TlsSslException(AlertDescription.ProtocolVersion);
                    }

                    if (messageVersion < 0x0300) {
                        byte[] v2invalidVersion = new byte[] { 0x80, 0x03, 0, 0, 1 };
                        _socket.Send(v2invalidVersion, 0, v2invalidVersion.Length, SocketFlags.None);
                    }

                    _protocolVersion = messageVersion;
                }
            } finally {
                if (lockTaken) {
                    Monitor.Exit(_syncRoot);
                }
            }

            // The record is decrypted from a copy in _packetBuffer, and the consumed bytes are
            // then removed from _receiveBuffer. Any bytes of the next record already received are
            // shifted to the front for the next call.
            Array.Copy(_receiveBuffer, 0, _packetBuffer, 0, length);

            int resultLength = _readCipher.Process(_packetBuffer, length);
            _receivedLength -= length;
            Array.Copy(_receiveBuffer, length, _receiveBuffer, 0, _receivedLength);
            return resultLength;
        }

        internal void ResetOperationTimer() {
            _operationStartTime = Environment.TickCount;
        }

        /// <summary>
        /// Reads and dispatches at most one record. If another thread is already receiving, it
        /// yields and returns at once without reading, and callers loop on their own conditions.
        /// Any failure goes through HandleError, which closes the secure channel. The _receiving
        /// flag is cleared in every case.
        /// </summary>
        internal void ReceivePacket() {
            lock (_syncRoot) {
                if (_receiving) {
                    Thread.Sleep(0);
                    return;
                }
                _receiving = true;
            }

            try {
                if (_readCipher == null)
                    return;
                int packetLength = ReadPacket();
                WriteTrace(TraceEventType.Transfer, "<- packet", _packetBuffer, 0, packetLength);

                if (packetLength == 0) {
                    // No more data to receive, open connection.
                    return;
                }

                // Records of 5 bytes or less carry no body (for example empty fragments) and are
                // dropped.
                if (packetLength > 5) {
                    // Hold on, we have some data to give.
                    switch (_packetBuffer[0]) {
                        case 0x01:  // HELLO, V2 handshake packets
                            ProcessSsl2Hello(_packetBuffer, 0, packetLength);
                            break;
                        case 0x16:  // HANDSHAKE
                            ProcessHandshake(_packetBuffer, 5, packetLength - 5);
                            break;
                        case 0x14:  // CHANGE_CIPHER_SPEC
                            ProcessChangeCipherSpec(_packetBuffer, 5, packetLength - 5);
                            break;
                        case 0x15:  // ALERT
                            ProcessAlert(_packetBuffer, 5, packetLength - 5);
                            break;
                        case 0x17:  // APP_DATA
                            ProcessApplicationData(_packetBuffer, 5, packetLength - 5);
                            break;
                        default:
                            // unknown
                            _monitor.OnEvent(SecureEventType.UnknownMessageType, EventDirection.Incoming, EventCategory.Message, _packetBuffer, 5, packetLength - 5);
                            break;
                    }
                }
            } catch (SocketException exception) {
                WriteTrace(TraceEventType.Error, "TLS socket was closed: {0}", exception);

                // Close TLS, because connection is broken.
                if (exception.ErrorCode == 10038) {
                    // Error code 10038 is reported as a closure by the remote end instead of as a
                    // raw socket error.
                    throw HandleError(new TlsSslException("Secure connection was closed by the remote connection end."));
                }
                throw HandleError(exception);
            } catch (Exception exception) {
                WriteTrace(TraceEventType.Error,
                      "Error while processing TLS packet: {0}", exception);

                // Close TLS, because error occured during connection.
                throw HandleError(exception);
            } finally {
                lock (_syncRoot) {
                    _receiving = false;
                }
            }
        }

        /// <summary>
        /// Lengths above MaxFragmentLength are split by recursive calls of exactly that size. For
        /// 40000 bytes this gives records of 16384, 16384 and 7232 bytes. Records are only queued
        /// in _sendBuffer; nothing reaches the socket until Flush.
        /// </summary>
        protected void WriteRecord(ContentType contentType, byte[] buffer, int offset, int length) {
            // Fragment if needed
            while (length > MaxFragmentLength) {
                WriteRecord(contentType, buffer, offset, MaxFragmentLength);
                offset += MaxFragmentLength;
                length -= MaxFragmentLength;
            }

            lock (_sendLock) {
                Array.Copy(buffer, offset, _sendRecord, 5, length);
                // Header layout: content type, version high byte, version low byte, length high
                // byte, length low byte.
                _sendRecord[0] = (byte)contentType;
                _sendRecord[1] = (byte)(_protocolVersion >> 8);
                _sendRecord[2] = (byte)_protocolVersion;
                _sendRecord[3] = (byte)(length >> 8);
                _sendRecord[4] = (byte)length;

                // When enabled, a zero-length application-data record is encrypted and queued
                // ahead of each real application-data record.
                if (_sendEmptyFragments && (contentType == ContentType.ApplicationData)) {
                    // Emit empty packet.
                    _emptyRecord[0] = 23;
                    _emptyRecord[1] = _sendRecord[1];
                    _emptyRecord[2] = _sendRecord[2];
                    _emptyRecord[3] = 0;
                    _emptyRecord[4] = 0;

                    WriteTrace(TraceEventType.Transfer, "-> packet", _emptyRecord, 0, 5);
                    int emptyCryptedLength = _writeCipher.Process(_emptyRecord, 5);
                    _sendBuffer.Write(_emptyRecord, 0, emptyCryptedLength);
                }

                WriteTrace(TraceEventType.Transfer, "-> packet", _sendRecord, 0, length + 5);
                int cryptedLength = _writeCipher.Process(_sendRecord, length + 5);
                // The swap happens after this record is encrypted, so the ChangeCipherSpec itself
                // uses the old write cipher and every later record uses the new one.
                if (contentType == ContentType.ChangeCipherSpec) {
                    // Switch to pending cipher.
                    _writeCipher = _pendingWriteCipher;
                    _pendingWriteCipher = null;
                }
                _sendBuffer.Write(_sendRecord, 0, cryptedLength);

                bool lockTaken = false;
                try {
                    Monitor.Enter(_syncRoot, ref lockTaken);
                    _sendPending = true;
                } finally {
                    if (lockTaken) {
                        Monitor.Exit(_syncRoot);
                    }
                }
            }
        }

        /// <summary>
        /// Sends everything queued in a single call and empties the buffer even if the send throws,
        /// so a failed batch is never resent.
        /// </summary>
        internal void Flush() {
            lock (_sendLock) {
                if (_sendBuffer.Length == 0) {
                    return;
                }

                try {
                    _socket.Send(_sendBuffer.GetBuffer(), 0, (int) _sendBuffer.Length, SocketFlags.None);
                } finally {
                    _sendBuffer.SetLength(0);

                    bool lockTaken = false;
                    try {
                        Monitor.Enter(_syncRoot, ref lockTaken);
                        _sendPending = false;
                    } finally {
                        if (lockTaken) {
                            Monitor.Exit(_syncRoot);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves only Negotiating to Secured, leaving other states such as Plain or Closed alone.
        /// Clearing _negotiating ends the Negotiate loop and releases a waiting Send.
        /// </summary>
        internal void CompleteNegotiation() {
            lock (_syncRoot) {
                if (_state == SecureSocketState.Negotiating) {
                    _state = SecureSocketState.Secured;
                }
                _negotiating = false;
            }

            // Succesfully completed negotiation.
            _monitor.OnEvent(SecureEventType.Secured, EventDirection.None, EventCategory.State);
        }

        /// <summary>
        /// Writes alert.
        /// </summary>
        /// <param name="level">Alert level.</param>
        /// <param name="alert">Alert description.</param>
        /// <param name="noWait">Whether the underlying socket is left open after a closing alert.</param>
        protected void SendAlert(byte level, byte alert, bool noWait) {
            TlsAlert tlsAlert = new TlsAlert(level, alert);
            byte[] buffer = tlsAlert.ToArray();

            // Level 2 is fatal, and description 0 is close_notify; either one closes the
            // connection after sending.
            bool fatal = (level == 2);
            bool closeConnection = (fatal || (alert == 0));

            // During silent unprotect, a call with noWait false just switches to Plain without
            // sending. A call with noWait true sends the alert but keeps the connection open.
            if (_silentUnprotect) {
                // This is silent protect, don't send close alert, just change state to decrypted.
                if (!noWait) {
                    _state = SecureSocketState.Plain;
                    return;
                }

                closeConnection = false;
            }

            _monitor.OnEvent(SecureEventType.Alert, EventDirection.Outgoing, EventCategory.State, buffer, 0, buffer.Length);

            // Closure is reported before sending, so it is reported even if the send fails.
            if (closeConnection) {
                NotifyClosed();
            }

            try {
                // Send it.
                WriteRecord(tlsAlert.ContentType, buffer, 0, buffer.Length);
                Flush();

                if (closeConnection) {
                    lock (_syncRoot) {
                        _state = SecureSocketState.Closed;
                        // Only the sending direction is shut down here; the socket is fully closed
                        // below only when noWait is false.
                        _socket.Shutdown(SocketShutdown.Send);
                    }

                    if (!noWait) {
                        CloseSocket();
                    }
                }
            } catch (Exception exception) {
                // Close connection forcibly.
                CloseSocket();

                // A socket or disposed-object error while sending a closing alert is treated as
                // the connection already being gone and is not rethrown.
                if ((exception is SocketException) || (exception is ObjectDisposedException)) {
                    // Perfectly, if that was normally closed connection.
                    if (closeConnection)
                        return;
                }

                // No matter what was the exception, propagate it.
                throw HandleError(exception);
            }
        }

        /// <summary>
        /// Rejects use before a state is set or after closing, then polls every millisecond until
        /// any handshake in progress finishes, so application records are never mixed into it. The
        /// data is written as one or more records and flushed at once.
        /// </summary>
        public void Send(byte[] buffer, int offset, int length) {
            // This lock is required to prevent deadlock,
            // previous policy is to involve only one lock at the time
            // (for SecureSocket), now we need another one.

            lock (_sendSync) {
                bool isSending;

                lock (_syncRoot) {
                    // The zero value of the state is the one the socket holds from construction
                    // until another state is assigned.
                    if (_state == 0) {
                        throw new TlsSslException("Socket has not been secured yet.");
                    }

                    if (_state == SecureSocketState.Closed) {
                        throw new InvalidOperationException("Socket was closed.");
                    }

                    isSending = _negotiating;
                }

                while (isSending) {
                    Thread.Sleep(1);

                    lock (_syncRoot) {
                        isSending = _negotiating;
                    }
                }

                WriteRecord(ContentType.ApplicationData, buffer, offset, length);
                try {
                    Flush();
                } catch (Exception exception) {
                    WriteTrace(TraceEventType.Error, "Error while sending TLS packet: {0}", exception);

                    throw HandleError(exception);
                }
            }
        }

        /// <summary>
        /// Blocks by reading records until application data is queued or the socket is Closed, then
        /// copies up to length bytes. With 100 bytes queued and length 40, it returns 40 and leaves
        /// 60 for the next call. It returns 0 when closed with nothing queued.
        /// </summary>
        public int Receive(byte[] buffer, int offset, int length) {
            lock (_receiveSync) {
                lock (_syncRoot) {
                    if (_state == 0) {
                        throw new TlsSslException("Socket has not been secured yet.");
                    }

                    // Do not try to receive if there is no more data, but
                    // connection was closed.
                    if ((_applicationData.Length == 0) && (_state == SecureSocketState.Closed)) {
                        return 0;
                    }
                }

                try {
                    while (true) {
                        bool lockTaken = false;
                        try {
                            Monitor.Enter(_syncRoot, ref lockTaken);
                            if (_applicationData.Length > 0) {
                                break;
                            }

                            if (_state == SecureSocketState.Closed) {
                                return 0;
                            }
                        } finally {
                            if (lockTaken) {
                                Monitor.Exit(_syncRoot);
                            }
                        }

                        // The operation timer is reset before each record read, so each record
                        // gets its own time window.
                        ResetOperationTimer();
                        ReceivePacket();
                    }

                    int retrieved = Math.Min(length, (int) _applicationData.Length);
                    Array.Copy(_applicationData.GetBuffer(), 0, buffer, offset, retrieved);
                    _applicationData.Discard(retrieved);

                    return retrieved;
                } finally {
                }
            }
        }

        /// <summary>
        /// A call that finds a negotiation already running returns at once. While the state still
        /// holds its zero value, any bytes already waiting (such as a client hello) are read
        /// straight into the receive buffer. Then OnStartNegotiation runs and records are processed
        /// until CompleteNegotiation clears _negotiating.
        /// </summary>
        public void Negotiate() {
            lock (_syncRoot) {
                if (_negotiating) {
                    // Do not send handshakes in parallel.
                    return;
                }
                _negotiating = true;
            }

            // At first we must receive client hello if it was not read yet.
            if ((_state == 0) && (_socket.Poll(10, PollMode.Read))) {
                int receivedLength = _socket.Receive(_receiveBuffer, _receivedLength,
                    RecordBufferSize - _receivedLength, SocketFlags.None);
                _receivedLength += receivedLength;
            }

            OnStartNegotiation();
            ResetOperationTimer();

            // Run receive loop till negotiations are complete.
            try {
            while (_negotiating) {
                ReceivePacket();

                // Check if connection was closed unexpectedly.
                if (_state == SecureSocketState.Closed) {
                    // With IgnoreHandshakeClose set, a closure during the handshake ends
                    // negotiation without an error.
                    if ((Settings.Options & SecureOptions.IgnoreHandshakeClose) != 0) {
                        // This was 'server cannot read handshake messages within composite authentication message' variant.
                        _negotiating = false;
                        return;
                    }

                    WriteTrace(TraceEventType.Verbose, "TLS socket closed while negotiation was in progress.");

                    // No any requests allowed and proceed.
                    throw new TlsSslException("Secure connection was closed by the remote connection end.");
                }
            }
            } catch {
                // The flag is cleared on any failure, so a later Negotiate call can start again
                // and Send does not wait forever.
                lock (_syncRoot) {
                    _negotiating = false;
                }
                throw;
            }
        }

        /// <summary>
        /// Returns <b>true</b> if there are some data received from the secure
        /// channel, otherwise returns <b>false</b>.
        /// </summary>
        internal bool HasReceivedData {
            get {
                // Counts raw bytes not yet parsed into a record, not decrypted application data.
                return _receivedLength > 0;
            }
        }

        /// <summary>
        /// Returns number of application data bytes received and
        /// buffered in the local queue.
        /// </summary>
        public int Available {
            get {
                return (int) _applicationData.Length;
            }
        }

        /// <summary>
        /// Performs silent unprotection.
        /// </summary>
        public void SilentUnprotect() {
            // Refused while a handshake is running or an unprotect is already underway. If the
            // connection is not Secured, nothing happens.
            lock (_syncRoot) {
                if (_negotiating || _silentUnprotect) {
                    throw new TlsSslException("Silent unprotect is not possible at the moment, because sending or receiving is in progress.");
                }

                // If secure connection is not established yet - do nothing,
                // forced connection will be used - since we have switched off security in advance.
                if (_state != SecureSocketState.Secured) {
                    return;
                }

                _silentUnprotect = true;
            }

            // With NoCloseNotify, the connection switches to Plain at once, but only if no receive
            // or unsent data is pending.
            if ((Settings.Options & SecureOptions.NoCloseNotify) != 0) {
                if (_receiving || _sendPending) {
                    throw new TlsSslException("Silent unprotect is not possible at the moment, because sending or receiving is in progress.");
                }

                _state = SecureSocketState.Plain;
                return;
            }

            // A warning-level close_notify is sent without closing the socket, because
            // _silentUnprotect is now set. Records are then read until the state leaves Secured;
            // ending up Closed instead of Plain is reported as an error.
            SendAlert(1, 0, true);
            ResetOperationTimer();
            while (_state == SecureSocketState.Secured) {
                ReceivePacket();
            }

            if (_state == SecureSocketState.Closed) {
                throw new TlsSslException("Secure connection was closed by the remote connection end.");
            }
        }

        protected abstract void OnHandshakeMessage(byte[] buffer, int offset, int length);

        protected abstract void OnAlert(byte[] buffer, int offset, int length);

        protected abstract void OnStartNegotiation();

        /// <summary>
        /// Reports closure to the monitor at most once per instance, however many paths reach it.
        /// </summary>
        private void NotifyClosed() {
            if (!_closedNotified) {
                _closedNotified = true;
                _monitor.OnEvent(SecureEventType.Closed, EventDirection.None, EventCategory.State);
            }
        }

        /// <summary>
        /// Reports the exception text to the monitor and, if the socket is not yet Closed, marks it
        /// Closed. It then either just closes the socket (when the exception suppresses alerts) or
        /// tries to send a fatal alert, ignoring any failure. The returned exception is for the
        /// caller to throw: a TLS error is wrapped in a new TlsSslException, and anything else
        /// becomes a fatal InternalError.
        /// </summary>
        private Exception HandleError(Exception exception) {
            byte[] excBuffer = Encoding.UTF8.GetBytes(exception.ToString());
            _monitor.OnEvent(SecureEventType.UnexpectedException, EventDirection.None, EventCategory.State, excBuffer, 0, excBuffer.Length);

            TlsSslException tlsException = exception as TlsSslException;

            if (_state != SecureSocketState.Closed) {
                _state = SecureSocketState.Closed;
                if (tlsException != null && tlsException.SuppressAlert) {
                    CloseSocket();
                } else {
                    // Send critical alert about unexpected error.
                    byte alertDesc;
                    // Uses the alert description carried by the TLS exception if it has one, and
                    // InternalError otherwise.
                    if (tlsException != null && tlsException.Alert != null) {
                        alertDesc = tlsException.Alert.Description;
                    } else {
                        alertDesc = (byte) AlertDescription.InternalError;
                    }
                    try {
                        // Prevent re-entrant operations on error, we're already
                        // trying to notify other party about error.
                        SendAlert(2, alertDesc, true);
                    } catch {
                    }
                }
            }

            NotifyClosed();

            // Return either re-thrown TLS exception or wrap received exception
            // with alert.
            if (tlsException != null) {
                return new TlsSslException(tlsException);
            }

            return new TlsSslException(AlertLevel.Fatal, AlertDescription.InternalError, exception.Message, exception);
        }

        /// <summary>
        /// Marks the socket Closed and closes the underlying socket, ignoring any error from the
        /// close.
        /// </summary>
        private void CloseSocket() {
            lock (_syncRoot) {
                _state = SecureSocketState.Closed;
                try {
                    // Close underlying stream.
                    _socket.Close();
                } catch {
                }
            }
        }

        /// <summary>
        /// If the socket is already Closed, it only makes sure the underlying socket is closed.
        /// Otherwise it marks the state Closed first, tries to send close_notify ignoring any
        /// error, and always closes the underlying socket at the end.
        /// </summary>
        public void Close() {
            lock (_syncRoot) {
                if (_state == SecureSocketState.Closed) {
                    CloseSocket();

                    return;
                }

                _state = SecureSocketState.Closed;
            }

            try {
                // Send close_notify.
                if (_state != 0) {
                    SendAlert(1, 0, true);
                }
            } catch {
            } finally {
                // Force underlying stream close.
                CloseSocket();
            }
        }
    }
}
