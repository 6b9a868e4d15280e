/*
 * Runs a TLS/SSL record layer over a transport socket. Incoming bytes collect in a receive buffer
 * and are cut into records. The current read cipher decrypts each record, which is then routed by
 * content type to handshake, alert, ChangeCipherSpec or application-data handling. Outgoing data
 * is split into records, encrypted with the write cipher, queued in a send buffer and flushed to
 * the socket. Derived classes supply handshake-message handling, alert handling and the opening
 * hello through three abstract methods. A state field and several flags guarded by syncRoot
 * coordinate negotiation, reading, writing and shutdown across threads.
 */
namespace ComponentPro.Net.Internal
{
	using System;
	using System.IO;
	using System.Threading;
	using System.Text;
	using System.Net.Sockets;

	using ComponentPro.Diagnostics;

	/// <summary>
	/// Implements the TLS/SSL protocol.
	/// </summary>
	/// <exclude />
	internal abstract class c_WPM
	{
		/// <summary>
		/// c_NQM is 16384, the most plaintext put in one record; c_JQM splits larger payloads. Each
		/// later constant adds to the one before (17408, 18432, then 18437 for the 5-byte header),
		/// and c_QQM sizes every record buffer.
		/// </summary>
		public const int c_NQM = 16 * 1024;
		public const int c_OQM = c_NQM + 1024;
		public const int c_PQM = c_OQM + 1024;
		public const int c_QQM = c_PQM + 5;

		/// <summary>
		/// Passed as the source object to XTrace by every c_NL overload.
		/// </summary>
		internal object c_K4K;

		private c_VNC eventSink;
		private c_UNC socket;
		private int timeout;
		private c_XPM state;
		private SslConfig config;
		private c_LFM pendingReadCipher, pendingWriteCipher;
		private int receivedCount;
		private bool negotiating;
		private bool sendPending;
		private bool receiving, unprotecting;
		protected bool c_DRM;
		private int protocolVersion;
		private bool closedRaised;
		/// <summary>
		/// Starts as c_LFM.c_ZOA, and ProcessApplicationData rejects data while it still holds that
		/// value, so application data is accepted only after a ChangeCipherSpec installs a real
		/// cipher.
		/// </summary>
		private c_LFM readCipher = c_LFM.c_ZOA;
		private c_LFM writeCipher = c_LFM.c_ZOA;
		private readonly c_GQH handshakeBuffer = new c_GQH();
		/// <summary>
		/// int.MaxValue means the next handshake message header has not been parsed yet.
		/// </summary>
		private int handshakeLength = int.MaxValue;
		/// <summary>
		/// -1 means no byte is carried over; alerts are two bytes and may be split across records.
		/// </summary>
		private int pendingAlertByte = -1;
		private readonly byte[] packet = new byte[c_QQM];
		private readonly byte[] receiveBuffer = new byte[c_QQM];
		private readonly c_GQH applicationData = new c_GQH();
		private readonly byte[] sendRecord = new byte[c_QQM];
		/// <summary>
		/// Holds the zero-length application-data record that c_JQM sends ahead of real data when
		/// c_DRM is set.
		/// </summary>
		private byte[] emptyRecord = new byte[c_QQM];
		/// <summary>
		/// Encrypted records accumulate here until c_MQM writes them to the socket in one call.
		/// </summary>
		private MemoryStream sendBuffer = new MemoryStream();

		/// <summary>
		/// syncRoot guards state, flags and applicationData; sendLock guards record assembly;
		/// writeLock and readLock serialize callers of c_E9 and c_JAA.
		/// </summary>
		private readonly object syncRoot = new object();
		private readonly object sendLock = new object();
		private readonly object writeLock = new object();
		private readonly object readLock = new object();

		protected c_WPM (c_VNC sink, c_UNC transport, SslConfig sslConfig)
		{
			eventSink = sink;
			socket = transport;
			config = sslConfig;

			// The highest permitted version wins; for example TLS10|SSL30 gives 0x301. If no known
			// version is allowed, construction fails.
			TlsSslVersion versions = config.c_TKM ();

			if ((versions & TlsSslVersion.TLS11) != 0) {
				protocolVersion = 0x302;
			} else if ((versions & TlsSslVersion.TLS10) != 0) {
				protocolVersion = 0x301;
			} else if ((versions & TlsSslVersion.SSL30) != 0) {
				protocolVersion = 0x300;
			} else {
				throw new c_PDC (AlertDescription.ProtocolVersion, "Disallowed TLS/SSL protocol version.");
			}
		}

		protected abstract void c_ZPM (byte[] buffer, int offset, int count);

		protected abstract void c_AQM (byte[] buffer, int offset, int count);

		protected abstract void c_LQM ();

		internal void c_NL (TraceEventType level, c_FS category, string message)
		{
			XTrace.WriteLine (c_K4K, level, category.ToString (), message);
		}

		internal void c_NL (TraceEventType level, c_FS category, string message, byte[] buffer, int offset, int count)
		{
			XTrace.WriteLine (c_K4K, level, category.ToString (), message, buffer, offset, count);
		}

		internal void c_NL (TraceEventType level, c_FS category, string format, params object[] args)
		{
			XTrace.WriteLine (c_K4K, level, category.ToString (), format, args);
		}

		/// <summary>
		/// Processes a received ChangeCipherSpec message.
		/// </summary>
		private void ProcessChangeCipherSpec (byte[] buffer, int offset, int count)
		{
			// A ChangeCipherSpec is valid only after derived code has set a pending read cipher
			// through c_XRM, and its body must be exactly the single byte 1.
			if (pendingReadCipher == null) {
				throw new c_PDC (AlertDescription.UnexpectedMessage, string.Format ("Received unexpected {0}.", "ChangeCipherSpec"));
			}

			if (count != 1) {
				throw new c_PDC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "ChangeCipherSpec"));
			}
			if (buffer[offset] != 1) {
				throw new c_PDC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "ChangeCipherSpec"));
			}

			// Records after this point are decrypted with the new cipher. Clearing the pending
			// slot makes a second ChangeCipherSpec fail the check above.
			readCipher = pendingReadCipher;
			pendingReadCipher = null;

			eventSink.c_YPM ( c_VFM.c_UGM, c_WFM.c_WGM, c_NWC.c_XGM , buffer, offset, count);

		}

		/// <summary>
		/// Receives the rewritten SSLv2-compatible hello from offset 0, header area included, and
		/// passes it on unchanged.
		/// </summary>
		private void ProcessLegacyHandshake (byte[] buffer, int offset, int count)
		{
			c_ZPM (buffer, offset, count);
		}

		private void ProcessHandshake (byte[] buffer, int offset, int count)
		{
			// Handshake messages may span records or share one, so bytes are buffered and cut into
			// whole messages here.
			handshakeBuffer.Write (buffer, offset, count);
			while (handshakeBuffer.Length >= 4) {
				if (handshakeLength == int.MaxValue) {
					// The 4-byte header is a type byte followed by a 24-bit big-endian length. For
					// example, bytes 01 00 01 00 give 4 + 256 = 260.
					handshakeLength = 4 + handshakeBuffer[1] * 0x10000 + handshakeBuffer[2] * 0x100 + handshakeBuffer[3];
				}
				if (handshakeBuffer.Length < handshakeLength) {
					break;
				}
				// Each complete message is passed with its header. handshakeLength is then reset
				// so the loop parses the next header.
				c_ZPM (handshakeBuffer.GetBuffer (), 0, handshakeLength);
				handshakeBuffer.c_HQH (handshakeLength);
				handshakeLength = int.MaxValue;
			}
		}

		private void ProcessAlert (byte[] buffer, int offset, int count)
		{
			// An empty alert record is a decode error.
			if (count == 0) {
				throw new c_PDC (AlertDescription.DecodeError, string.Format ("Invalid {0} message.", "Alert"));
			}

			// The byte left over from the previous record and the first byte here form one alert.
			if (pendingAlertByte != -1) {
				byte[] alert = new byte[2] {(byte) pendingAlertByte, buffer[offset]};
				c_AQM (alert, 0, 2);
				pendingAlertByte = -1;
				offset += 1;
				count -= 1;
			}

			// Full pairs are dispatched. For example, count 5 yields two alerts, and the fifth
			// byte waits in pendingAlertByte.
			while (count > 1) {
				c_AQM (buffer, offset, 2);
				offset += 2;
				count -= 2;
			}
			if (count == 1) {
				pendingAlertByte = buffer[offset];
			}
		}

		private void ProcessApplicationData (byte[] buffer, int offset, int count)
		{
			lock (syncRoot) {
				// Held under syncRoot because c_JAA drains applicationData on another thread.
				if (readCipher == c_LFM.c_ZOA) {
					throw new c_PDC (AlertDescription.UnexpectedMessage, "Received unencrypted application data.");
				}
				applicationData.Write (buffer, offset, count);
			}
		}

		/// <summary>
		/// Returns true once receiveBuffer holds at least required bytes. Returns false if the
		/// connection is already closed, or when the peer closes it (a zero-byte read), which also
		/// closes the socket and raises the closed event.
		/// </summary>
		private bool EnsureReceived (int required, bool waitForever)
		{
			if (receivedCount >= required) {
				return true;
			}
			if (state == c_XPM.c_TGM) {
				return false;
			}

			int start = Environment.TickCount;
			while (true) {
				// When waitForever is false, polling repeats until more than timeout milliseconds
				// have passed since start, measured with Environment.TickCount.
				if (!socket.c_YWC (1000000, SelectMode.SelectRead)) {
					if (waitForever) {
						continue;
					}

					int elapsed = Environment.TickCount - start;
					if (elapsed <= timeout) {
						continue;
					}

					throw new c_PDC ("The operation was not completed within the specified time limit.");
				}

				int received;
				try {
					// New bytes are appended after those already held, limited to the space left
					// in the c_QQM-sized buffer.
					received = socket.c_JAA (receiveBuffer, receivedCount, c_QQM - receivedCount, SocketFlags.None);
				} catch (SocketException) {
					throw;
				}
				if (received == 0) {
					CloseSocket ();
					RaiseClosed ();
					return false;
				}

				receivedCount += received;
				if (receivedCount >= required) {
					break;
				}
			}

			return true;
		}

		private int ReadRecord ()
		{
			// Only in state c_Z6C does the wait for a header ignore the timeout.
			if (!EnsureReceived (5, state == c_XPM.c_Z6C)) {
				return 0;
			}

			int length = 0;
			int version = (receiveBuffer[1] << 8) + receiveBuffer[2];
			bool twoByteHeader = ((receiveBuffer[0] & 0x80) != 0);
			// A version outside 0x100–0x3FF cannot be a TLS record header. It is accepted only
			// during negotiation (c_RGM), and only as an SSLv2-style hello.
			if (version < 0x100 || version >= 0x400) {
				if (state == c_XPM.c_RGM) {
					// Handshake2(compatible SSLv2)
					length = ((receiveBuffer[0] & 0x3F) << 8) + receiveBuffer[1];
					if (length > 0) {
						byte handshakeType;
						if (!twoByteHeader) {
							handshakeType = receiveBuffer[3];
						} else {
							handshakeType = receiveBuffer[2];
						}
						// Only message type 1 is kept. The header bytes before it are removed in
						// place (2 bytes for the two-byte form, 3 otherwise), so the packet starts
						// with type 1 and c_J1 routes it to ProcessLegacyHandshake.
						if (handshakeType == 1) {
							if (!twoByteHeader) {
								receiveBuffer[0] = handshakeType;
								receiveBuffer[1] = receiveBuffer[4];
								Array.Copy (receiveBuffer, 5, receiveBuffer, 2, receivedCount - 5);
								receivedCount -= 3;
							} else {
								receiveBuffer[0] = handshakeType;
								receiveBuffer[1] = receiveBuffer[3];
								receiveBuffer[2] = receiveBuffer[4];
								Array.Copy (receiveBuffer, 5, receiveBuffer, 3, receivedCount - 5);
								receivedCount -= 2;
							}
						} else {
							length = 0;
						}
					}
				}

				// A zero or rejected length ends with a ProtocolVersion error that carries the
				// first four bytes as text under "TlsData".
				if (length == 0) {
					c_NL (TraceEventType.Error, c_FS.Info, "Invalid TLS packet with zero length received:", receiveBuffer, 0, receivedCount);
					string data = c_HZ.c_UZ.GetString (receiveBuffer, 0, 4);
					c_PDC error = new c_PDC (AlertDescription.ProtocolVersion);
					error.Data[(object) "TlsData"] = data;
					throw error;
				}

			} else {
				// Normal TLS Packet
				length = (receiveBuffer[3] << 8) + receiveBuffer[4] + 5;
			}

			// Anything longer could not fit receiveBuffer or packet.
			if (length > c_QQM) {
				throw new c_PDC (AlertDescription.DecodeError, "Invalid TLS packet length.");
			}

			// The header read may already have pulled in the whole record. If the wait fails, the
			// peer closed the connection mid-record.
			if (length > receivedCount && !EnsureReceived (length, false)) {
				throw new c_PDC ("Secure connection was closed by the remote connection end.");
			}

			lock (syncRoot) {
				// During negotiation the first record with a different version is adopted; in any
				// other state a mismatch is fatal. Below 0x300 the fixed 5-byte packet is sent
				// first.
				if (protocolVersion != version) {
					if (state != c_XPM.c_RGM) {
						c_NL (TraceEventType.Error, c_FS.Info, string.Format ("Invalid negotiating state: {0}, this protocol version: {1}, new protocol version: {2}", state, protocolVersion, version));
						throw new c_PDC (AlertDescription.ProtocolVersion);
					}
					if (version < 0x300) {
						byte[] hello = new byte[5] {0x80, 0x03, 0x00, 0x00, 0x01}; // SSLv2 ClientHello packet
						socket.c_E9 (hello, 0, hello.Length, SocketFlags.None);
					}
					protocolVersion = version;
				}
			}
			// Decryption works in place on the packet copy, and c_LSJ returns the resulting record
			// length. Leftover bytes then shift to the front so the next record starts at index 0.
			Array.Copy (receiveBuffer, 0, packet, 0, length);
			int result = readCipher.c_LSJ (packet, length);
			receivedCount -= length;
			Array.Copy (receiveBuffer, length, receiveBuffer, 0, receivedCount);

			return result;
		}

		internal void c_J1 ()
		{
			lock (syncRoot) {
				// Only one thread reads records at a time. A second caller yields and returns
				// empty-handed, and loops in c_JAA or c_YNC call again.
				if (receiving) {
					Thread.Sleep (0);
					return;
				}
				receiving = true;
			}
			try {
				if (readCipher == null) {
					return;
				}

				int length = ReadRecord ();
				c_NL (TraceEventType.Verbose, c_FS.Info, "<- packet", packet, 0, length);
				if (length == 0) {
					return;
				}
				// Records whose body is empty are read and dropped without dispatch.
				if (length > 5) {
					switch (packet[0]) {
					case 1:
						ProcessLegacyHandshake (packet, 0, length);
						break;
					case 22: // Handshake
						ProcessHandshake (packet, 5, length - 5);
						break;
					case 20: // ChangeCipherSpec
						ProcessChangeCipherSpec (packet, 5, length - 5);
						break;
					case 21: // Alert
						ProcessAlert (packet, 5, length - 5);
						break;
					case 23: // ApplicationData
						ProcessApplicationData (packet, 5, length - 5);
						break;
					default:
						eventSink.c_YPM (c_VFM.c_EGM, c_WFM.c_WGM, c_NWC.c_XGM, packet, 5, length - 5); // Unknown content type
						break;
					}
				}
			} catch (Exception error) {
				// Any failure goes through HandleError, which marks the connection closed and
				// tries to send a fatal alert.
				throw HandleError (error, "Error while processing TLS packet");
			} finally {
				lock (syncRoot) {
					receiving = false;
				}
			}
		}

		protected void c_JQM (c_THM contentType, byte[] buffer, int offset, int count)
		{

			int length = count;

			// Payloads are cut into c_NQM chunks by recursion. For example, 40000 bytes become
			// records of 16384, 16384 and 7232.
			for (; length > c_NQM; length -= c_NQM) {
				c_JQM ( contentType, buffer, offset, c_NQM );
				offset += c_NQM;
			}

			lock (sendLock) {
				Array.Copy (buffer, offset, sendRecord, 5, length);

				sendRecord[0] = (byte) contentType;
				sendRecord[1] = (byte) (protocolVersion >> 8);
				sendRecord[2] = (byte) (protocolVersion & 0xFF);
				sendRecord[3] = (byte) (length >> 8);
				sendRecord[4] = (byte) (length & 0xFF);

				// With c_DRM set, each non-empty application-data record is preceded by an
				// encrypted empty application-data record.
				if (length > 0 && c_DRM && contentType == c_THM.c_EMM) {
					emptyRecord[0] = 23; // ApplicationData
					emptyRecord[1] = sendRecord[1];
					emptyRecord[2] = sendRecord[2];
					emptyRecord[3] = 0;
					emptyRecord[4] = 0;

					c_NL (TraceEventType.Verbose, c_FS.Info, "-> packet", emptyRecord, 0, 5);
					int emptyLength = writeCipher.c_LSJ (emptyRecord, 5);
					sendBuffer.Write (emptyRecord, 0, emptyLength);
				}

				c_NL (TraceEventType.Verbose, c_FS.Info, "-> packet", sendRecord, 0, length + 5);

				length = writeCipher.c_LSJ (sendRecord, length + 5);

				// The ChangeCipherSpec record is itself encrypted with the old cipher. Only later
				// records use the pending write cipher.
				if (contentType == c_THM.c_UGM) { // ChangeCipherSpec
					writeCipher = pendingWriteCipher;
					pendingWriteCipher = null;
				}

				sendBuffer.Write (sendRecord, 0, length);
				lock (syncRoot) {
					// While this is true, c_AOC refuses to unprotect.
					sendPending = true;
				}
			}
		}

		internal void c_MQM ()
		{
			lock (sendLock) {
				if (sendBuffer.Length == 0) {
					return;
				}

				// The buffer is cleared even if the send throws, so queued records that fail to
				// send are dropped.
				try {
					socket.c_E9 (sendBuffer.GetBuffer (), 0, (int) sendBuffer.Length, SocketFlags.None);
				} finally {
					sendBuffer.SetLength (0);
					lock (syncRoot) {
						sendPending = false;
					}
				}
			}
		}

		internal void c_NRM ()
		{
			// Ends negotiation: c_RGM becomes c_Z6C, and clearing negotiating releases waiters in
			// c_E9 and ends the c_YNC loop.
			lock (syncRoot) {
				if (state == c_XPM.c_RGM) {
					state = c_XPM.c_Z6C;
				}
				negotiating = false;
			}
			eventSink.c_YPM ( c_VFM.c_SGM, c_WFM.c_OGG, c_NWC.c_OWC);
		}

		protected void c_AGM (byte level, byte description, bool force)
		{
			c_UHM alert = new c_UHM (level, description);
			byte[] data = alert.c_TNA ();

			// Level 2 is fatal. A fatal alert or description 0 closes the connection.
			bool fatal = level == 2;
			bool close = fatal || description == 0;

			// While unprotecting, a non-forced alert only switches state to c_KQM. A forced alert
			// is still sent but does not close.
			if (unprotecting) {
				if (!force) {
					state = c_XPM.c_KQM;
					return;
				}
				close = false;
			}

			eventSink.c_YPM ( c_VFM.c_AGM, c_WFM.c_VGM, c_NWC.c_OWC, data, 0, data.Length);
			if (close) {
				RaiseClosed ();
			}
			try {
				c_JQM ( alert.c_W0D, data, 0, data.Length);
				c_MQM ();
				if (close) {
					// After a closing alert, the send side is shut down. The socket itself is
					// closed here only when the alert was not forced.
					lock (syncRoot) {
						state = c_XPM.c_TGM;
						socket.c_LAA (SocketShutdown.Send);
					}
					if (!force) {
						CloseSocket ();
					}
				}
			} catch (Exception error) {
				CloseSocket ();
				// Socket or disposal errors are swallowed when the connection was closing anyway.
				if ((error is SocketException || error is ObjectDisposedException) && close) {
					return;
				}
				throw HandleError (error, "Error while sending alert packet");
			}
		}

		/// <summary>
		/// Sends message encrypted.
		/// </summary>
		public void c_E9 (byte[] buffer, int offset, int count)
		{
			bool busy;
			lock (writeLock) {
				lock (syncRoot) {
					// Writing is refused before the connection is secured (c_ZOA) or after it is
					// closed.
					if (state == c_XPM.c_ZOA) {
						throw new c_PDC ("Socket has not been secured yet.");
					}
					if (state == c_XPM.c_TGM) {
						throw new InvalidOperationException ("Socket was closed.");
					}
					busy = negotiating;
				}
				// Waits in 1 ms sleeps while a negotiation runs, so application records are not
				// mixed into the handshake.
				while (busy) {
					Thread.Sleep (1);
					lock (syncRoot) {
						busy = negotiating;
					}
				}
				c_JQM (c_THM.c_EMM, buffer, offset, count);
				try {
					c_MQM ();
				} catch (Exception error) {
					throw HandleError (error, "Error while sending data over TLS");
				}
			}
		}

		/// <summary>
		/// Receives message decrypted.
		/// </summary>
		public int c_JAA (byte[] buffer, int offset, int count)
		{
			int result;
			lock (readLock) {
				lock (syncRoot) {
					if (state == c_XPM.c_ZOA) {
						throw new c_PDC ("Socket has not been secured yet.");
					}
					// Once closed, buffered data can still be read; 0 is returned only after it is
					// drained.
					if ((applicationData.Length == 0) && state == c_XPM.c_TGM) {
						return 0;
					}
				}
				try {
					while (true) {
						lock (syncRoot) {
							if (applicationData.Length > 0) {
								break;
							}
							if (state == c_XPM.c_TGM) {
								return 0;
							}
						}
						c_J1 ();
					}
					// Copies at most count bytes. For example, with 100 bytes buffered and count
					// 30, it returns 30 and leaves 70.
					int copied = Math.Min (count, (int) applicationData.Length);
					Array.Copy (applicationData.GetBuffer (), 0, buffer, offset, copied);
					applicationData.c_HQH (copied);
					result = copied;
				} finally {
				}
			}
			return result;
		}

		public void c_YNC ()
		{
			lock (syncRoot) {
				// A concurrent call returns at once while a negotiation is already in progress.
				if (negotiating) {
					return;
				}
				negotiating = true;
			}

			// Before protection starts, bytes already waiting on the socket are taken into
			// receiveBuffer so ReadRecord sees them first.
			if (state == c_XPM.c_ZOA && socket.c_YWC (10, SelectMode.SelectRead)) {
				int received = socket.c_JAA (receiveBuffer, receivedCount, c_QQM - receivedCount, SocketFlags.None);
				receivedCount += received;
			}

			// Client Hello
			c_LQM ();

			// Server Hello, ...
			try {
			while (negotiating) {
				c_J1 ();
				if (state == c_XPM.c_TGM) {
					// With the c_D5C config flag set, a closure during negotiation ends it without
					// an error.
					if ((c_HUC.c_EG & c_WNC.c_D5C) != 0) {
						negotiating = false; // end silently.
						break;
					}
					c_NL (TraceEventType.Error, c_FS.Info, "Negotiation canceled due to TLS socket closure.");
					throw new c_PDC ("Secure connection was closed by the remote connection end.");
				}
			}
			} catch {
				// The flag is reset on failure so a later negotiation is not blocked.
				lock (syncRoot) {
					negotiating = false;
				}
				throw;
			}
		}

		public bool c_ZAA {
			get {
				lock (syncRoot) {
					// True while the connection is open or decrypted data is still waiting to be
					// read.
					return state != c_XPM.c_TGM || applicationData.Length > 0;
				}
			}
		}

		internal c_LFM c_XRM {
			get { return pendingReadCipher; }
			set { pendingReadCipher = value; }
		}

		internal c_LFM c_YRM {
			get { return pendingWriteCipher; }
			set { pendingWriteCipher = value; }
		}

		internal bool c_T9K {
			get { return receivedCount > 0; }
		}

		public c_UNC c_T5 {
			get { return socket; }
		}

		public int c_D5 {
			get { return timeout; }
			set { timeout = value; }
		}

		public SslConfig c_HUC {
			get { return config; }
		}

		public c_XPM c_JKB {
			get { return state; }
		}

		/// <summary>
		/// Enters negotiation state c_RGM. Returns false if the connection was already in it.
		/// </summary>
		protected bool c_JRM ()
		{
			lock (syncRoot) {
				if (state == c_XPM.c_RGM) {
					return false;
				}
				state = c_XPM.c_RGM;
			}
			return true;
		}

		public int c_W5 {
			get { return (int) applicationData.Length; }
		}

		internal c_LFM c_BPM {
			get { return readCipher; }
		}

		internal c_LFM c_APM {
			get { return writeCipher; }
		}

		public void c_AOC ()
		{
			lock (syncRoot) {
				if (negotiating || unprotecting) {
					throw new c_PDC ("Silent unprotect is not possible at the moment, because sending or receiving is in progress.");
				}
				// Unprotecting applies only to an established connection (c_Z6C); in other states
				// the call does nothing.
				if (state != c_XPM.c_Z6C) {
					return;
				}
				unprotecting = true;
			}

			// With the c_XNC flag set, switches to c_KQM without any alert, but only if no record
			// is being read or flushed.
			if ((c_HUC.c_EG & c_WNC.c_XNC) != 0) {
				if (receiving || sendPending) {
					throw new c_PDC ("Silent unprotect is not possible at the moment, because sending or receiving is in progress.");
				}
				state = c_XPM.c_KQM;
				return;
			}
			// Otherwise sends a forced warning-level close alert and keeps reading records until
			// the state leaves c_Z6C. Ending in c_TGM means the peer closed the connection.
			c_AGM (1, 0, true); // Closed
			while (state == c_XPM.c_Z6C) {
				c_J1 ();
			}
			if (state == c_XPM.c_TGM) {
				throw new c_PDC ("Secure connection was closed by the remote connection end.");
			}
		}

		private void RaiseClosed ()
		{
			// Guarantees the closed event fires at most once.
			if (!closedRaised) {
				closedRaised = true;
				eventSink.c_YPM ( c_VFM.c_TGM, c_WFM.c_OGG, c_NWC.c_OWC);
			}
		}

		/// <summary>
		/// Returns, rather than throws, the exception for the caller to throw. Socket error codes
		/// 10038, 10053 and 10054 become a connection-closed c_PDC that is returned without
		/// wrapping.
		/// </summary>
		private Exception HandleError (Exception error, string message)
		{
			c_NL (TraceEventType.Error, c_FS.Info, message + ": {0}", error);
			bool wrap = true;
			if (error is SocketException) {
				int code = ((SocketException) error).ErrorCode;
				if (code == 10038 || code == 10053 || code == 10054) {
					error = new c_PDC ("Secure connection was closed by the remote connection end.", error);
					((c_PDC) error).c_BQD (NetworkExceptionStatus.ConnectionClosed);
					wrap = false;
				}
			}
			// On the first error the state is set to c_TGM. If c_WRM is true the socket is just
			// closed; otherwise a fatal alert with the c_PDC's description, or InternalError, is
			// attempted and its failures are ignored.
			if (state != c_XPM.c_TGM) {
				state = c_XPM.c_TGM;
				if (error is c_PDC && ((c_PDC) error).c_WRM == true) {
					CloseSocket ();
				} else {
					byte description;
					if (error is c_PDC && ((c_PDC) error).c_AGM != null) {
						description = ((c_PDC) error).c_AGM.c_KYK;
					} else {
						description = (byte) AlertDescription.InternalError;
					}
					try {
						c_AGM (2, description, true);
					} catch {
					}
				}
			}
			RaiseClosed ();
			// An existing c_PDC is wrapped in a new one with the same message unless it was just
			// converted. Any other exception becomes a fatal InternalError c_PDC.
			if (error is c_PDC) {
				if (wrap) {
					return new c_PDC (error.Message, (c_PDC) error);
				}
				return (c_PDC) error;
			}

			return new c_PDC (c_VHM.Fatal, AlertDescription.InternalError, error.Message, error);
		}

		/// <summary>
		/// Safe to call repeatedly: it closes the transport, ignores any error from that, and
		/// leaves the state at c_TGM.
		/// </summary>
		private void CloseSocket ()
		{
			lock (syncRoot) {
				state = c_XPM.c_TGM;
				try {
					socket.c_S5 ();
				} catch {
				}
			}
		}

		public void c_S5 ()
		{
			lock (syncRoot) {
				// An already-closed connection only has its transport closed again.
				if (state == c_XPM.c_TGM) {
					CloseSocket ();
					return;
				}
				state = c_XPM.c_TGM;
			}

			// When the c_F5C config flag is clear, a warning-level close alert (level 1,
			// description 0) is attempted. Its errors are ignored, and the socket is closed in
			// finally.
			try {
				if (state != c_XPM.c_ZOA && (c_HUC.c_EG & c_WNC.c_F5C) == 0) {
					c_AGM (1, 0, true);
				}
			} catch {
			} finally {
				CloseSocket ();
			}

		}
	}
}
