/*
 * Reads the download side of an FTP data connection as a read-only stream and closes it when done.
 * Read hands off to c_UWA, which waits for data while polling the control connection for replies.
 * In Block mode, c_UWA also strips the three-byte block headers before reading the payload. The
 * flags m_allReceived, m_aborted and m_closed, set while reading, decide which path the close
 * override c_U6A takes.
 */
using System;
using System.Net.Sockets;
using ComponentPro.Net;
using ComponentPro.Diagnostics;

internal class c_ZF : c_XF {
	bool m_allReceived; // If all data is received.
	bool m_closed; // The Close method is called.
	bool m_aborted; // The connection is aborted, do not send commands.
	/// <summary>
	/// Used only in Block mode: once this reaches zero, the next read starts by reading a new block
	/// header.
	/// </summary>
	int m_blockRemaining = 0; // Remaining bytes of current block.
	int m_lastIdleTick; // The tick count of the connection when data / control connection last idle.

	public c_ZF (bool flag, ComponentPro.Net.Ftp ftp, c_XF parent, string remotePath, long offset, long length, ComponentPro.AsyncOperation asyncOperation): base (flag, ftp, parent, remotePath, offset, length, null, asyncOperation) {
	}

	public override bool CanRead {
		get { return true; }
	}
	
	/// <summary>
	/// If the stored reply c_D3C was not group 1, any new reply throws. After a group 1 reply, a
	/// new group 1 or 2 reply is kept and any other group throws.
	/// </summary>
	private void CheckControlResponse () {
		var response = c_VPC.c_BVC (true, c_LAA);
		if (response != null){
			if (c_D3C.Group != 1){
				c_D3C = response;
				c_XWA (c_KF.M);
				throw new ComponentPro.Net.FtpException (c_D3C);
			} else {
				c_D3C = response;
				if (c_D3C.Group != 1 && c_D3C.Group != 2){
					c_XWA (c_KF.L);
					throw new ComponentPro.Net.FtpException (c_D3C);
				}
			}
		}			
	}

	internal int c_UWA (byte [] buffer, int offset, int count) {
		try {
			if (m_allReceived && m_blockRemaining == 0)
				return 0;

			c_EP socket = c_SQA;
			if (c_W2C != null)
				socket = c_W2C;

			// Ensure all control commands are responsed when idle.
			var now = c_VPC.c_LUC ();
			var elapsed = now - m_lastIdleTick;
			// A negative difference also forces a check, so replies are polled at least once per
			// 5000 ticks of reading.
			if ((elapsed) < 0 || elapsed > 5000){
				m_lastIdleTick = now;
				CheckControlResponse ();
			}

			// Each empty poll round checks the control reply first, so an error reply ends the
			// read with an exception.
			while (!socket.c_W3C (1000000, SelectMode.SelectRead)) {
				// No data is available, ensure all control commands are responsed.
				CheckControlResponse ();
				c_VPC.c_NUC (); // Send a noop at idle.
			}

			if (c_UAD == ComponentPro.Net.FtpTransferMode.Block){
				if (m_blockRemaining == 0) {
					var header = new byte [3];
					var remaining = header.Length;

					// The header can arrive in pieces, so reading repeats until all three bytes
					// are in; a zero-byte read means the connection ended mid-header.
					do {
						int received;
						if (c_W2C != null)
							received = c_W2C.c_UWA (header, header.Length - remaining, remaining, SocketFlags.None);
						else
							received = c_SQA.c_UWA (header, header.Length - remaining, remaining, SocketFlags.None);
						if (received == 0) {
							throw new ComponentPro.Net.FtpException ("Unsupported block descriptor.", 
								ComponentPro.Net.FtpExceptionStatus.InvalidResponse);
						}
						remaining = remaining - received;
					} while (remaining > 0);
					int descriptor = header [0];
					// Big-endian length: for example, header bytes 64, 1, 0 give descriptor 64 and
					// a 256-byte final block.
					m_blockRemaining = header[1] * 256 + header[2];
					switch (descriptor) {
						case 0:
							break;
						case 64:
							m_allReceived = true;
							c_VAD = Environment.TickCount;
							if (m_blockRemaining == 0)
								return 0;
							break;
						default:
							throw new ComponentPro.Net.FtpException ("Unsupported block descriptor.", 
								ComponentPro.Net.FtpExceptionStatus.InvalidResponse);
					}
				}
				// Reading never goes past the current block, so the next call starts exactly at a
				// header.
				count = Math.Min (m_blockRemaining, count);
			}

			if (c_W2C != null)
				count = c_W2C.c_UWA (buffer, offset, count, SocketFlags.None);
			else
				count = c_SQA.c_UWA (buffer, offset, count, SocketFlags.None);

			if (count > 0) {
				c_VPC.c_FJA (TraceEventType.Verbose, 0, "Received {0} bytes.", count);
			}

			if (c_UAD == ComponentPro.Net.FtpTransferMode.Block)
				m_blockRemaining = m_blockRemaining - count;

			// Running total of bytes received on this transfer, logged at end of stream.
			c_PMA = c_PMA + count;

			// End of stream
			if (count == 0) {
				c_VPC.c_FJA (TraceEventType.Information, 0, "{0} bytes transferred.", c_PMA);
				m_allReceived = true;
			}

			return count;
		} catch {
			// m_aborted makes c_U6A call c_BYC instead of c_QWC when it closes an unfinished
			// transfer.
			if (c_SQA != null) {
				m_aborted = true;
				c_SQA.c_QSA ();
			}
			throw;
		}
	}

	public override int Read (byte [] buffer, int offset, int count) {
		// A zero count returns before any socket wait or control poll.
		if (count == 0)
			return 0;
		try {
			var read = c_UWA (buffer, offset, count);
			return read;
		} catch (Exception ex) {
			c_VPC.c_FJA (TraceEventType.Error, 0, "Encounter an error while reading data: {0}", ex);
			throw;
		}
	}

	protected override void c_U6A () {
		base.c_U6A ();
		if (m_closed)
			return;

		try {
			// If the transfer is unfinished and the reply is still group 1, the work is handed to
			// c_QWC (or c_BYC after an abort), and the socket reference is dropped without calling
			// c_QSA.
			if (!m_allReceived && c_D3C.Group == 1) {
				if (!m_aborted)
					c_VPC.c_QWC (this, c_PMA, c_RAD, c_LAA);
				else
					c_VPC.c_BYC (c_RAD, c_LAA);
				c_UAD = 0;
				c_SQA = null;
				m_closed = true;
				return;
			}

			c_VPC.c_FJA (TraceEventType.Information, 0, "Closing downloading data connection.");

			try {
				if (c_UAD == ComponentPro.Net.FtpTransferMode.Block) {
					// After the end block, no socket is shut down, but this return still runs the
					// finally, so c_BYC is called.
					if (m_allReceived) {
						m_closed = true;
						return;
					}
					c_UAD = 0;
				}

				// Shutdown errors are only logged, so the references below are still released.
				try {
					if (c_W2C == null && c_SQA != null)
						c_SQA.c_XWA (SocketShutdown.Both);
				} catch (Exception ex){
					c_VPC.c_FJA (TraceEventType.Verbose, 0,
						"Encounter an error while closing data connection: {0}", ex);
				}

				if (c_W2C != null) {
					c_W2C.c_QSA ();
					c_W2C = null;
					c_SQA = null;
					c_YBC = true;
				} else if (c_SQA != null) {
					c_SQA.c_QSA ();
					c_SQA = null;
					c_YBC = true;
				}
			} finally {
				m_closed = true;
				// Runs on every path past the group 1 check, including the Block early return.
				c_VPC.c_BYC (this, c_D3C, c_FYA, 0, c_TAD, false, true, c_RAD, c_LAA);
			}
			c_VPC.c_FJA (TraceEventType.Information, 0, "FTP data connection closed.");
		} catch (Exception ex){
			c_VPC.c_FJA (TraceEventType.Error, 0,
				"Encounter an error while closing data connection: {0}", ex);
			throw;
		}
	}
}
