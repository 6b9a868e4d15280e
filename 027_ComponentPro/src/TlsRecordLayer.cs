/*
 * Implements the TLS/SSL record layer over a stream socket. The derived class handles handshake
 * and alert messages and starts negotiation. Incoming bytes collect in receiveBuffer, and
 * ReadRecord cuts them into whole records and decrypts each with the current read cipher.
 * ReceiveRecord then dispatches by content type: handshake bytes are reassembled into messages,
 * alerts are split into two-byte pairs, and application data is queued for Receive. Outgoing data
 * is framed by SendRecord, encrypted with the write cipher and collected in a memory stream that
 * Flush writes to the socket. The state field, guarded by syncRoot, starts at its zero value,
 * passes through Negotiating and Secured, and ends at Closed or NotSecured; pending ciphers only
 * take effect when a ChangeCipherSpec record is received or sent.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.Net;


internal abstract class TlsRecordLayer {
	/// <summary>
	/// Limits from the TLS record format: 2^14 plaintext bytes per fragment, 1024 more after
	/// compression, 2048 more after encryption, plus the 5-byte header, so 18437 bytes is the
	/// largest record buffered here.
	/// </summary>
	public const int MaxFragmentLength = 16384;
	public const int MaxCompressedLength = 17408;
	public const int MaxCipherTextLength = 18432;
	public const int MaxRecordLength = 18437;

	/// <summary>
	/// Passed to XTrace by every WriteTrace overload; outgoing records are traced before encryption
	/// and incoming ones after decryption.
	/// </summary>
	internal ITraceSource TraceOwner;
	private TlsSocket owner;
	private IStreamSocket socket;
	/// <summary>
	/// Milliseconds FillReceiveBuffer keeps polling before throwing; it is not applied while
	/// waiting for the header of a record in the Secured state, which waits without limit.
	/// </summary>
	private int timeout;
	private ComponentPro.Net.TlsRecordLayerState state;
	private ComponentPro.Net.SslConfig config;
	/// <summary>
	/// Installed by the handshake and moved into readCipher or writeCipher by a ChangeCipherSpec
	/// record; a null pending read cipher makes an incoming ChangeCipherSpec an error.
	/// </summary>
	private RecordCipher pendingReadCipher;
	private RecordCipher pendingWriteCipher;
	/// <summary>
	/// Number of valid bytes at the start of receiveBuffer; bytes past the current record stay
	/// there for the next ReadRecord.
	/// </summary>
	private int receivedLength;
	/// <summary>
	/// True while Negotiate runs; Send waits until it clears, and Unprotect refuses to start.
	/// </summary>
	private bool negotiating;
	/// <summary>
	/// Set when records sit in outgoing and cleared by Flush; silent Unprotect refuses while it is
	/// set.
	/// </summary>
	private bool sendPending;
	/// <summary>
	/// Keeps ReceiveRecord to one thread at a time; a second caller returns without reading.
	/// </summary>
	private bool receiving;
	/// <summary>
	/// While set, SendAlert with keepOpen false only switches the state to NotSecured, and with
	/// keepOpen true it never treats the alert as closing.
	/// </summary>
	private bool unprotecting;
	/// <summary>
	/// When a derived class sets this, each non-empty application data record is preceded by an
	/// encrypted empty application data record.
	/// </summary>
	protected bool prefixEmptyRecord;
	/// <summary>
	/// Two-byte version written into record headers, for example 769 is 0x0301 (major 3, minor 1).
	/// </summary>
	private int protocolVersion;
	/// <summary>
	/// Makes NotifyClosed raise the Closed event at most once.
	/// </summary>
	private bool closeNotified;

	internal void WriteTrace(ComponentPro.Diagnostics.TraceEventType eventType, SocketTraceCategory category, string message) {
		XTrace.WriteLine(this.TraceOwner, eventType, category.ToString(), message);
	}
	
	internal void WriteTrace(ComponentPro.Diagnostics.TraceEventType eventType, SocketTraceCategory category, string message, byte[] buffer, int offset, int count) {
		XTrace.WriteLine(this.TraceOwner, eventType, category.ToString(), message, buffer, offset, count);
	}
	
	internal void WriteTrace(ComponentPro.Diagnostics.TraceEventType eventType, SocketTraceCategory category, string format, params object[] args) {
		XTrace.WriteLine(this.TraceOwner, eventType, category.ToString(), format, args);
	}
	
	
	public IStreamSocket Socket {
		get {
			return this.socket;
		}
	}
	public int Timeout {
		get {
			return this.timeout;
		}
		set {
			this.timeout = value;
		}
	}
	public ComponentPro.Net.SslConfig Config {
		get {
			return this.config;
		}
	}
	public ComponentPro.Net.TlsRecordLayerState State {
		get {
			return this.state;
		}
	}
	
	/// <summary>
	/// Returns false if negotiation is already under way; any other state is overwritten with
	/// Negotiating.
	/// </summary>
	protected bool BeginNegotiation() {
		lock (this.syncRoot) {
			if (this.state == ComponentPro.Net.TlsRecordLayerState.Negotiating) {
				return false;
			}
			this.state = ComponentPro.Net.TlsRecordLayerState.Negotiating;
			return true;
		}
	}
	public bool CanRead {
		get {
			lock (this.syncRoot) {
				// After closing, reads are still possible only while decrypted application data
				// remains queued.
				return (this.state == ComponentPro.Net.TlsRecordLayerState.Closed) ? (this.applicationData.Length > 0) : true;
			}
		}
	}
	
	internal RecordCipher PendingReadCipher {
		get {
			return this.pendingReadCipher;
		}
		set {
			this.pendingReadCipher = value;
		}
	}
	internal RecordCipher PendingWriteCipher {
		get {
			return this.pendingWriteCipher;
		}
		set {
			this.pendingWriteCipher = value;
		}
	}
	/// <summary>
	/// Starts as RecordCipher.Null, and ProcessApplicationData rejects data while it is still Null.
	/// </summary>
	private RecordCipher readCipher = RecordCipher.Null;
	internal RecordCipher ReadCipher {
		get {
			return this.readCipher;
		}
	}
	private RecordCipher writeCipher = RecordCipher.Null;
	internal RecordCipher WriteCipher {
		get {
			return this.writeCipher;
		}
	}
	
	/// <summary>
	/// Collects handshake bytes across records; handshakeMessageLength is int.MaxValue until the
	/// 4-byte header of the next message has been read.
	/// </summary>
	private readonly ByteBuffer handshakeBuffer = new ByteBuffer();
	private int handshakeMessageLength = int.MaxValue;
	/// <summary>
	/// First byte of an alert whose second byte is in the next record, or -1 when none is held.
	/// </summary>
	private int pendingAlertByte = -1;
	/// <summary>
	/// recordBuffer receives one record copied out of receiveBuffer so the cipher can decrypt it in
	/// place.
	/// </summary>
	private readonly byte[] recordBuffer = new byte[MaxRecordLength];
	private readonly byte[] receiveBuffer = new byte[MaxRecordLength];
	
	private readonly ByteBuffer applicationData = new ByteBuffer();
	private readonly byte[] sendBuffer = new byte[MaxRecordLength];
	/// <summary>
	/// Scratch space for the empty record written before application data when prefixEmptyRecord is
	/// set.
	/// </summary>
	private byte[] emptyRecordBuffer = new byte[MaxRecordLength];
	/// <summary>
	/// Encrypted records wait here until Flush sends them in one socket call.
	/// </summary>
	private MemoryStream outgoing = new MemoryStream();
	
	
	/// <summary>
	/// syncRoot guards state and flags; sendLock serializes SendRecord and Flush over sendBuffer
	/// and outgoing; writeLock and readLock serialize callers of Send and Receive.
	/// </summary>
	private readonly object syncRoot = new object();
	private readonly object sendLock = new object();
	private readonly object writeLock = new object();
	private readonly object readLock = new object();

	protected TlsRecordLayer(TlsSocket owner, IStreamSocket socket, ComponentPro.Net.SslConfig config) {
		this.owner = owner;
		this.socket = socket;
		this.config = config;
		// Picks the highest allowed version (TLS 1.1, then TLS 1.0, then SSL 3.0); if none is
		// allowed, construction fails with a ProtocolVersion alert.
		ComponentPro.Net.TlsSslVersion versions = this.config.GetSupportedTlsSslVersions();
		if ((versions & ComponentPro.Net.TlsSslVersion.TLS11) != 0) {
			this.protocolVersion = 770;
			return;
		}
		if ((versions & ComponentPro.Net.TlsSslVersion.TLS10) != 0) {
			this.protocolVersion = 769;
			return;
		}
		if ((versions & ComponentPro.Net.TlsSslVersion.SSL30) != 0) {
			this.protocolVersion = 768;
			return;
		}
		throw new TlsException(AlertDescription.ProtocolVersion, "Disallowed TLS/SSL protocol version.");
	}
	
	private void ProcessChangeCipherSpec(byte[] buffer, int offset, int count) {
		// A valid ChangeCipherSpec body is exactly one byte equal to 1, and it is accepted only
		// when a pending read cipher exists.
		if (this.pendingReadCipher == null) {
			throw new TlsException(AlertDescription.UnexpectedMessage, string.Format("Received unexpected {0}.", "ChangeCipherSpec"));
		}
		if (count != 1) {
			throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ChangeCipherSpec"));
		}
		if (buffer[offset] != 1) {
			throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "ChangeCipherSpec"));
		}
		this.readCipher = this.pendingReadCipher;
		this.pendingReadCipher = null;
		this.owner.OnEvent(TlsRecordEvent.ChangeCipherSpecReceived, TlsEventDirection.Received, TlsEventLevel.Verbose, buffer, offset, count);
	}
	
	private void ProcessSsl2Handshake(byte[] buffer, int offset, int count) {
		// ReadRecord has already rewritten this record so it starts with the message type, so the
		// whole record from offset 0 goes to ProcessHandshake.
		this.ProcessHandshake(buffer, offset, count);
	}
	
	private void ProcessHandshakeRecord(byte[] buffer, int offset, int count) {
		this.handshakeBuffer.Write(buffer, offset, count);
		// Each message has a type byte and a 3-byte length; for length bytes 0x00 0x01 0x02 the
		// full message is 4 + 258 = 262 bytes, and parsing waits until that many are buffered.
		while (this.handshakeBuffer.Length >= 4L) {
			if (this.handshakeMessageLength == int.MaxValue) {
				this.handshakeMessageLength = 4 + this.handshakeBuffer[1] * 65536 + this.handshakeBuffer[2] * 256 + this.handshakeBuffer[3];
			}
			if (this.handshakeBuffer.Length < this.handshakeMessageLength) {
				break;
			}
			this.ProcessHandshake(this.handshakeBuffer.GetBuffer(), 0, this.handshakeMessageLength);
			this.handshakeBuffer.RemoveStart(this.handshakeMessageLength);
			this.handshakeMessageLength = int.MaxValue;
		}
	}
	
	private void ProcessAlertRecord(byte[] buffer, int offset, int count) {
		if (count == 0) {
			throw new TlsException(AlertDescription.DecodeError, string.Format("Invalid {0} message.", "Alert"));
		}
		// Alerts are byte pairs that may span records; for example 3 bytes give one alert and keep
		// the third byte to pair with the next record's first.
		if (this.pendingAlertByte != -1) {
			this.ProcessAlert(new byte[] { (byte)this.pendingAlertByte, buffer[offset] }, 0, 2);
			this.pendingAlertByte = -1;
			offset++;
			count--;
		}
		while (count > 1) {
			this.ProcessAlert(buffer, offset, 2);
			offset += 2;
			count -= 2;
		}
		if (count == 1) {
			this.pendingAlertByte = buffer[offset];
		}
	}
	
	private void ProcessApplicationData(byte[] buffer, int offset, int count) {
		lock (this.syncRoot) {
			// Application data is accepted only after a real read cipher has been installed by
			// ChangeCipherSpec.
			if (this.readCipher == RecordCipher.Null) {
				throw new TlsException(AlertDescription.UnexpectedMessage, "Received unencrypted application data.");
			}
			this.applicationData.Write(buffer, offset, count);
		}
	}
	
	private bool FillReceiveBuffer(int minLength, bool waitForever) {
		// Returns true once at least minLength bytes are buffered, and false when the connection
		// is closed or the peer ends the stream.
		if (this.receivedLength >= minLength) {
			return true;
		}
		if (this.state == ComponentPro.Net.TlsRecordLayerState.Closed) {
			return false;
		}
		int start = System.Environment.TickCount;
		while (true) {
			// Polls in one-second slices (1,000,000 microseconds) so the millisecond timeout is
			// checked about once per second.
			if (!this.socket.Poll(1000000, SelectMode.SelectRead)) {
				if (waitForever) {
					continue;
				}
				int elapsed = System.Environment.TickCount - start;
				if (elapsed <= this.timeout) {
					continue;
				}
				throw new TlsException("The operation was not completed within the specified time limit.");
			}
			int received = this.socket.Receive(this.receiveBuffer, this.receivedLength, MaxRecordLength - this.receivedLength, SocketFlags.None);
			// Zero bytes means the peer ended the stream, so the socket is closed and the Closed
			// event raised.
			if (received == 0) {
				this.CloseSocket();
				this.NotifyClosed();
				return false;
			}
			this.receivedLength += received;
			if (this.receivedLength >= minLength) {
				break;
			}
		}
		return true;
	}
	
	private int ReadRecord() {
		// Reads the 5-byte header first; in the Secured state it waits without a timeout.
		if (!this.FillReceiveBuffer(5, this.state == ComponentPro.Net.TlsRecordLayerState.Secured)) {
			return 0;
		}
		int length = 0;
		int version = (this.receiveBuffer[1] << 8) + this.receiveBuffer[2];
		// Versions 0x0100 to 0x03FF mean a standard header, whose length is bytes 3 and 4 plus 5,
		// for example 0x40 0x05 gives 16389.
		if (version >= 256 && version < 1024) {
			length = (this.receiveBuffer[3] << 8) + this.receiveBuffer[4] + 5;
		}
		else {
			// During negotiation any other header is read as an SSL 2.0 header whose length comes
			// from the low bits of byte 0 and from byte 1.
			if (this.state == ComponentPro.Net.TlsRecordLayerState.Negotiating) {
				length = ((this.receiveBuffer[0] & 63) << 8) + this.receiveBuffer[1];
				if (length > 0) {
					byte messageType;
					if ((this.receiveBuffer[0] & 128) == 0) {
						messageType = this.receiveBuffer[3];
					}
					else {
						messageType = this.receiveBuffer[2];
					}
					// Only message type 1 is accepted; the header is stripped so the record starts
					// with the type byte followed by the two version bytes and the rest of the
					// message.
					if (messageType == 1) {
						if ((this.receiveBuffer[0] & 128) == 0) {
							this.receiveBuffer[0] = messageType;
							this.receiveBuffer[1] = this.receiveBuffer[4];
							Array.Copy(this.receiveBuffer, 5, this.receiveBuffer, 2, this.receivedLength - 5);
							this.receivedLength -= 3;
						}
						else {
							this.receiveBuffer[0] = messageType;
							this.receiveBuffer[1] = this.receiveBuffer[3];
							this.receiveBuffer[2] = this.receiveBuffer[4];
							Array.Copy(this.receiveBuffer, 5, this.receiveBuffer, 3, this.receivedLength - 5);
							this.receivedLength -= 2;
						}
					}
					else {
						length = 0;
					}
				}
			}
			// A zero length here means an unreadable header; its first four bytes are attached to
			// the exception for diagnosis.
			if (length == 0) {
				string data = ProtocolEncoding.Latin1.GetString(this.receiveBuffer, 0, 4);
				TlsException error = new TlsException(AlertDescription.ProtocolVersion);
				error.Data["TlsData"] = data;
				throw error;
			}
		}
		// Waits, bounded by the timeout, for the rest of the record body.
		if (length > this.receivedLength && !this.FillReceiveBuffer(length, false)) {
			throw new TlsException("Secure connection was closed by the remote connection end.");
		}
		lock (this.syncRoot) {
			// A version change is accepted only while negotiating, and the new version is then
			// used for outgoing headers.
			if (this.protocolVersion != version) {
				if (this.state != ComponentPro.Net.TlsRecordLayerState.Negotiating) {
					throw new TlsException(AlertDescription.ProtocolVersion);
				}
				if (version < 768) {
					byte[] reject = new byte[5] { 128, 3, 0, 0, 1 };
					this.socket.Send(reject, 0, reject.Length, SocketFlags.None);
				}
				this.protocolVersion = version;
			}
		}
		// The cipher works on a copy; after it, the record's bytes are removed and any following
		// bytes are moved to the front of receiveBuffer.
		Array.Copy(this.receiveBuffer, 0, this.recordBuffer, 0, length);
		int recordLength = this.readCipher.Process(this.recordBuffer, length);
		this.receivedLength -= length;
		Array.Copy(this.receiveBuffer, length, this.receiveBuffer, 0, this.receivedLength);
		return recordLength;
	}
	
	internal void ReceiveRecord() {
		lock (this.syncRoot) {
			// Another thread is already reading, so this caller yields and returns; callers loop
			// and check state again.
			if (this.receiving) {
				Thread.Sleep(0);
				return;
			}
			this.receiving = true;
		}
		try {
			if (this.readCipher == null) {
				return ;
			}
			int length = this.ReadRecord();
			this.WriteTrace(ComponentPro.Diagnostics.TraceEventType.Transfer, SocketTraceCategory.Info, "<- packet", this.recordBuffer, 0, length);
			if (length == 0) {
				return ;
			}
			// Only records with at least one byte after the 5-byte header are dispatched; content
			// types are the TLS values 20 to 23, plus the rewritten SSL 2.0 hello.
			if (length > 5) {
				switch (this.recordBuffer[0]) {
					case 1:
						this.ProcessSsl2Handshake(this.recordBuffer, 0, length);
						break;
					case 22:
						this.ProcessHandshakeRecord(this.recordBuffer, 5, length - 5);
						break;
					case 20:
						this.ProcessChangeCipherSpec(this.recordBuffer, 5, length - 5);
						break;
					case 21:
						this.ProcessAlertRecord(this.recordBuffer, 5, length - 5);
						break;
					case 23:
						this.ProcessApplicationData(this.recordBuffer, 5, length - 5);
						break;
					default:
						this.owner.OnEvent(TlsRecordEvent.UnknownRecordReceived, TlsEventDirection.Received, TlsEventLevel.Verbose, this.recordBuffer, 5, length - 5);
						break;
				}
			}
		}
		catch (SocketException ex) { 
			throw this.HandleError(ex, "TLS socket was closed");
		}
		catch (Exception ex) { 
			throw this.HandleError(ex, "Error while processing TLS packet");
		}
		finally {
			lock (this.syncRoot) {
				this.receiving = false;
			}
		}
	}
	
	protected void SendRecord(ContentType contentType, byte[] buffer, int offset, int count) {
		// Larger payloads go out as full fragments first, for example 40000 bytes become 16384,
		// 16384 and 7232.
		for (; count > MaxFragmentLength; count -= MaxFragmentLength) {
			this.SendRecord(contentType, buffer, offset, MaxFragmentLength);
			offset += MaxFragmentLength;
		}
		lock (this.sendLock) {
			Array.Copy(buffer, offset, this.sendBuffer, 5, count);
			this.sendBuffer[0] = (byte)contentType;
			this.sendBuffer[1] = (byte)(this.protocolVersion >> 8);
			this.sendBuffer[2] = (byte)(this.protocolVersion & 255);
			this.sendBuffer[3] = (byte)(count >> 8);
			this.sendBuffer[4] = (byte)(count & 255);
			// The empty record is encrypted with the same write cipher, immediately before the
			// data record.
			if (count > 0 && this.prefixEmptyRecord && contentType == ContentType.ApplicationData) {
				this.emptyRecordBuffer[0] = 23;
				this.emptyRecordBuffer[1] = this.sendBuffer[1];
				this.emptyRecordBuffer[2] = this.sendBuffer[2];
				this.emptyRecordBuffer[3] = 0;
				this.emptyRecordBuffer[4] = 0;
				this.WriteTrace(ComponentPro.Diagnostics.TraceEventType.Transfer, SocketTraceCategory.Info, "-> packet", this.emptyRecordBuffer, 0, 5);
				int emptyLength = this.writeCipher.Process(this.emptyRecordBuffer, 5);
				this.outgoing.Write(this.emptyRecordBuffer, 0, emptyLength);
			}
			this.WriteTrace(ComponentPro.Diagnostics.TraceEventType.Transfer, SocketTraceCategory.Info, "-> packet", this.sendBuffer, 0, count + 5);
			count = this.writeCipher.Process(this.sendBuffer, count + 5);
			// The ChangeCipherSpec record itself is encrypted with the old cipher, and only the
			// records after it use the pending one.
			if (contentType == ContentType.ChangeCipherSpec) {
				this.writeCipher = this.pendingWriteCipher;
				this.pendingWriteCipher = null;
			}
			this.outgoing.Write(this.sendBuffer, 0, count);
			lock (this.syncRoot) {
				this.sendPending = true;
			}
		}
	}
	
	internal void Flush() {
		lock (this.sendLock) {
			// Clears outgoing and sendPending even when the send throws, so failed records are not
			// resent.
			if (this.outgoing.Length == 0L) {
				return ;
			}
			try {
				this.socket.Send(this.outgoing.GetBuffer(), 0, (int)this.outgoing.Length, SocketFlags.None);
			}
			finally {
				this.outgoing.SetLength(0L);
				lock (this.syncRoot) {
					this.sendPending = false;
				}
			}
		}
	}
	
	internal void CompleteNegotiation() {
		lock (this.syncRoot) {
			// Only Negotiating moves to Secured; a layer already closed by then stays Closed, but
			// the Secured event is still raised.
			if (this.state == ComponentPro.Net.TlsRecordLayerState.Negotiating) {
				this.state = ComponentPro.Net.TlsRecordLayerState.Secured;
			}
			this.negotiating = false;
		}
		this.owner.OnEvent(TlsRecordEvent.Secured, TlsEventDirection.None, TlsEventLevel.Information);
	}
	
	protected void SendAlert(byte level, byte description, bool keepOpen) {
		Alert alert = new Alert(level, description);
		byte[] data = alert.CreatePackage();
		// Level 2 is fatal and description 0 is close_notify; both close the layer unless
		// unprotecting.
		bool fatal = level == 2;
		bool closing = fatal || description == 0;
		if (this.unprotecting) {
			if (!keepOpen) {
				this.state = ComponentPro.Net.TlsRecordLayerState.NotSecured;
				return;
			}
			closing = false;
		}
		this.owner.OnEvent(TlsRecordEvent.AlertSent, TlsEventDirection.Sent, TlsEventLevel.Information, data, 0, data.Length);
		// The Closed event is raised before the alert is sent, so listeners see it even if sending
		// fails.
		if (closing) {
			this.NotifyClosed();
		}
		try {
			this.SendRecord(alert.ContentType, data, 0, data.Length);
			this.Flush();
			if (closing) {
				lock (this.syncRoot) {
					// Closing only shuts down the sending side; the socket itself is closed unless
					// keepOpen is set.
					this.state = ComponentPro.Net.TlsRecordLayerState.Closed;
					this.socket.Shutdown(SocketShutdown.Send);
				}
				if (!keepOpen) {
					this.CloseSocket();
				}
			}
		}
		catch (Exception ex) { 
			// Any send failure closes the socket; socket or disposal errors while closing are
			// swallowed, and others are wrapped by HandleError.
			this.CloseSocket();
			if (ex is SocketException || ex is ObjectDisposedException) {
				if (closing) {
					return ;
				}
			}
			throw this.HandleError(ex, "Error while sending alert packet");
		}
	}
	
	public void Send(byte[] buffer, int offset, int count) {
		lock (this.writeLock) {
			bool busy;
			lock (this.syncRoot) {
				// State zero means negotiation never started.
				if (this.state == 0) {
					throw new TlsException("Socket has not been secured yet.");
				}
				if (this.state == ComponentPro.Net.TlsRecordLayerState.Closed) {
					throw new System.InvalidOperationException("Socket was closed.");
				}
				busy = this.negotiating;
			}
			// Application data is held back while a handshake is in progress, checking every
			// millisecond.
			while (busy) {
				Thread.Sleep(1);
				lock (this.syncRoot) {
					busy = this.negotiating;
				}
			}
			this.SendRecord(ContentType.ApplicationData, buffer, offset, count);
			try {
				this.Flush();
			}
			catch (Exception ex) { 
				throw this.HandleError(ex, "Error while sending data over TLS");
			}
		}
	}
	
	public int Receive(byte[] buffer, int offset, int count) {
		lock (this.readLock) {
			lock (this.syncRoot) {
				if (this.state == 0) {
					throw new TlsException("Socket has not been secured yet.");
				}
				// A closed layer with no queued data reports end of stream by returning 0.
				if (this.applicationData.Length == 0L && this.state == ComponentPro.Net.TlsRecordLayerState.Closed) {
					return 0;
				}
			}
			try {
				// Keeps reading records until application data arrives; handshake or alert records
				// alone do not end the loop.
				while (true) {
					lock (this.syncRoot) {
						if (this.applicationData.Length > 0L) {
							break;
						}
						if (this.state == ComponentPro.Net.TlsRecordLayerState.Closed) {
							return 0;
						}
					}
					this.ReceiveRecord();
				}
				// Copies up to count bytes; the rest stays queued for the next call.
				int copied = Math.Min(count, (int)this.applicationData.Length);
				Array.Copy(this.applicationData.GetBuffer(), 0, buffer, offset, copied);
				this.applicationData.RemoveStart(copied);
				return copied;
			}
			finally {
			}
		}
	}
	
	public void Negotiate() {
		lock (this.syncRoot) {
			if (this.negotiating) {
				return ;
			}
			this.negotiating = true;
		}
		// Bytes already waiting on a fresh socket are taken into receiveBuffer before the derived
		// class starts its handshake.
		if (this.state == 0 && this.socket.Poll(10, SelectMode.SelectRead)) {
			int received = this.socket.Receive(this.receiveBuffer, this.receivedLength, MaxRecordLength - this.receivedLength, SocketFlags.None);
			this.receivedLength += received;
		}
		this.StartNegotiation();
		try {
		// Records are read until CompleteNegotiation clears the flag.
		while (this.negotiating) {
			this.ReceiveRecord();
			if (this.state == ComponentPro.Net.TlsRecordLayerState.Closed) {
				// With IgnoreClosureDuringNegotiation, closure by the peer ends negotiation
				// quietly instead of throwing.
				if ((this.Config.Flags & ComponentPro.Net.SslFlags.IgnoreClosureDuringNegotiation) != 0) {
					this.negotiating = false;
					return;
				}
				this.WriteTrace(ComponentPro.Diagnostics.TraceEventType.Verbose, SocketTraceCategory.Info, "Negotiation canceled due to TLS socket closure.");
				throw new TlsException("Secure connection was closed by the remote connection end.");
			}
		}
		}
		catch {
			// Clears the flag on any failure so a later Negotiate can start again.
			lock (this.syncRoot) {
				this.negotiating = false;
			}
			throw;
		}
	}
	
	/// <summary>The version written in record headers; the server sets the one it chose in ServerHello.</summary>
	protected int ProtocolVersion {
		set {
			lock (this.syncRoot) {
				this.protocolVersion = value;
			}
		}
	}
	
	/// <summary>
	/// True when undecoded bytes of a later record are still in receiveBuffer.
	/// </summary>
	internal bool HasBufferedData {
		get {
			return this.receivedLength > 0;
		}
	}
	/// <summary>
	/// Counts only decrypted application data waiting for Receive.
	/// </summary>
	public int Available {
		get {
			return (int)this.applicationData.Length;
		}
	}
	
	public void Unprotect() {
		lock (this.syncRoot) {
			if (this.negotiating || this.unprotecting) {
				throw new TlsException("Silent unprotect is not possible at the moment, because sending or receiving is in progress.");
			}
			// Unprotecting is possible only from Secured; in any other state the call does
			// nothing.
			if (this.state != ComponentPro.Net.TlsRecordLayerState.Secured) {
				return ;
			}
			this.unprotecting = true;
		}
		// SilentUnprotect drops protection without any alert, but only while nothing is being
		// received or awaiting flush.
		if ((this.Config.Flags & ComponentPro.Net.SslFlags.SilentUnprotect) != 0) {
			if (this.receiving || this.sendPending) {
				throw new TlsException("Silent unprotect is not possible at the moment, because sending or receiving is in progress.");
			}
			this.state = ComponentPro.Net.TlsRecordLayerState.NotSecured;
		}
		else {
			// Sends a warning close_notify while keeping the socket open, then reads records until
			// the state leaves Secured.
			this.SendAlert(1, 0, true);
			while (this.state == ComponentPro.Net.TlsRecordLayerState.Secured) {
				this.ReceiveRecord();
			}
			if (this.state == ComponentPro.Net.TlsRecordLayerState.Closed) {
				throw new TlsException("Secure connection was closed by the remote connection end.");
			}
		}
	}
	
	private void NotifyClosed() {
		if (!this.closeNotified) {
			this.closeNotified = true;
			this.owner.OnEvent(TlsRecordEvent.Closed, TlsEventDirection.None, TlsEventLevel.Information);
		}
	}
	
	/// <summary>
	/// Logs the error, makes sure the layer is closed, and returns an exception for the caller to
	/// throw.
	/// </summary>
	private System.Exception HandleError(System.Exception ex, string message) {
		this.WriteTrace(ComponentPro.Diagnostics.TraceEventType.Verbose, SocketTraceCategory.Info, message + ": {0}", new object[] { ex });
		bool wrap = true;
		TlsException tlsError = ex as TlsException;
		SocketException socketError = ex as SocketException;
		if (socketError != null) {
			// These three socket error codes are reported as the connection closed by the peer,
			// without further wrapping.
			if (socketError.ErrorCode == 10038 || socketError.ErrorCode == 10053 || socketError.ErrorCode == 10054) {
				tlsError = new TlsException("Secure connection was closed by the remote connection end.", ex);
				tlsError.SetStatus(ComponentPro.Net.NetworkExceptionStatus.ConnectionClosed);
				wrap = false;
				ex = tlsError;
			}
		}
		if (this.state != ComponentPro.Net.TlsRecordLayerState.Closed) {
			this.state = ComponentPro.Net.TlsRecordLayerState.Closed;
			// For errors reported by the remote side the socket is just closed; otherwise a fatal
			// alert is attempted first.
			if (tlsError != null && tlsError.IsRemote) {
				this.CloseSocket();
			}
			else {
				byte description;
				// Uses the exception's own alert description, else 80, the TLS internal_error
				// code.
				if (tlsError != null && tlsError.Alert != null) {
					description = tlsError.Alert.DescriptionCode;
				}
				else {
					description = 80;
				}
				try {
					this.SendAlert(2, description, true);
				}
				catch { 
				}
			}
		}
		this.NotifyClosed();
		if (tlsError != null) {
			// TLS errors are wrapped once unless they came from a socket error; other exceptions
			// become internal_error TLS exceptions.
			return (wrap) ? new TlsException(tlsError.Message, tlsError) : tlsError;
		}
		return new TlsException(AlertLevel.Fatal, AlertDescription.InternalError, ex.Message, ex);
	}
	
	private void CloseSocket() {
		// Socket close errors are ignored; the state becomes Closed in all cases.
		lock (this.syncRoot) {
			this.state = ComponentPro.Net.TlsRecordLayerState.Closed;
			try {
				this.socket.Close();
			}
			catch { 
			}
		}
	}
	
	public void Close() {
		ComponentPro.Net.TlsRecordLayerState previousState;
		lock (this.syncRoot) {
			// Calling Close again still closes the socket.
			if (this.state == ComponentPro.Net.TlsRecordLayerState.Closed) {
				this.CloseSocket();
				return ;
			}
			previousState = this.state;
			this.state = ComponentPro.Net.TlsRecordLayerState.Closed;
		}
		try {
			// close_notify is skipped when negotiation never started or NoCloseNotify is set;
			// errors while sending it are ignored.
			if (previousState != 0 && (this.Config.Flags & ComponentPro.Net.SslFlags.NoCloseNotify) == 0) {
				this.SendAlert(1, 0, true);
			}
		}
		catch { 
		}
		finally {
			this.CloseSocket();
		}
	}
	/// <summary>
	/// Derived classes parse handshake messages, parse each two-byte alert, and send the first
	/// handshake message.
	/// </summary>
	protected abstract void ProcessHandshake(byte[] buffer, int offset, int count);
	protected abstract void ProcessAlert(byte[] buffer, int offset, int count);
	protected abstract void StartNegotiation();
}
