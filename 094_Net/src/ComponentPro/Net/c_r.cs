using System;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net
{
	/// <summary>
	/// Download stream over an FTP data connection. Reads are capped at block boundaries in block
	/// mode, and the control channel is polled so an early server error surfaces while waiting for
	/// data.
	/// </summary>
	internal class c_r : c_h
	{
		bool transferCompleted;
		private bool closed;
		int lastResponseCheck, blockBytesLeft;

		private bool connectionFailed;

		public c_r(bool d, Ftp e, c_h f, string g, long h, long i, global::System.ComponentModel.AsyncOperation j) : base(d, e, f, g, h, null, i, j)
		{
		}

		/// <summary>
		/// Closes the data connection.
		/// </summary>
		protected override void c_24f487d8()
		{
			base.c_24f487d8();

			// The base close runs first on every call. This guard makes only the remaining steps
			// run once.
			if (closed)
				return;

			try
			{
				// Group 1 means the server has sent only its preliminary reply, so the transfer is
				// still running on the server side.
				if (!transferCompleted && iu.Group == 1)
				{
					// Abort when the transfer has not completed and the server has not sent a final reply yet.
					if (!connectionFailed)
					{
						ip.c_aaa2aaab(TraceEventType.Error, 0, "Aborting downloading data connection.");
						ip.c_b82ad71f(this, ja, ir, ij);
					}
					else
					{
						ip.c_aaa2aaab(TraceEventType.Error, 0, "Data connection failed.");
						ip.c_f41956e4(ir);
					}

					jb = FtpTransferMode.Unknown;
					iy = null;

					closed = true;
				}
				else
				{
					ip.c_aaa2aaab(TraceEventType.Error, 0, "Closing downloading data connection.");

					try
					{
						// Leaving block mode as Unknown after an incomplete block transfer
						// prevents the connection from being treated as reusable.
						if (jb == FtpTransferMode.Block)
						{
							// In block mode the connection is kept open once the end-of-file block has been received.
							if (transferCompleted)
							{
								closed = true;
								return;
							}
							else
								jb = FtpTransferMode.Unknown;
						}

						try
						{
							// Unencrypted data transfer needs to be shutdown in both directions.
							if (iz == null && iy != null)
								iy.Shutdown(SocketShutdown.Both);
						}
						catch (Exception exc)
						{
							ip.c_aaa2aaab(TraceEventType.Verbose, 0, "Error while closing data connection: {0}", exc);
						}

						if (iz != null)
						{
							// Close encrypted data connection.
							iz.Close();
							iz = null;
							iy = null;

							io = true;
						}
						else if (iy != null)
						{
							// Close unencrypted data connection.
							iy.Close();
							iy = null;

							io = true;
						}
					}
					finally
					{
						// Set in finally so that a failing Close cannot cause a second close
						// attempt.
						closed = true;

						ip.c_f41956e4(this, iu, im, 0L, it, false, ir, ij);
					}

					ip.c_aaa2aaab(TraceEventType.Error, 0, "Data connection closed.");
				}
			}
			catch (Exception exc)
			{
				ip.c_aaa2aaab(TraceEventType.Critical, 0, "Error while closing data connection: {0}", exc);
				throw;
			}
		}

		void CheckServerResponse()
		{
			FtpResponse response = ip.c_2f121b82(true, ij);
			if (response != null)
			{
				// A reply received while the transfer is still in preliminary state (group 1) is
				// replacing a final reply, which is treated as an error.
				if (iu.Group != 1)
				{
					// Something went wrong.
					iu = response;
					c_45c6cb29(c_j.k);
					throw new FtpException(iu);
				}
				else
				{
					iu = response;
					// A completion reply (group 2) is accepted and left in place. Any other group
					// ends the read with an exception.
					if (iu.Group != 1 && iu.Group != 2)
					{
						c_45c6cb29(c_j.l);
						throw new FtpException(iu);
					}
				}
			}
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer", "Buffer cannot be null.");
			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset", offset, "Argument is out of range of valid values.");
			if (count < 0)
				throw new ArgumentOutOfRangeException("count", count, "Argument is out of range of valid values.");
			// Rejects a range past the end of the buffer, e.g. Length 10, offset 8 and count 3.
			if (buffer.Length - offset < count)
				throw new global::System.ArgumentException("Invalid offset.");
			if (count == 0)
				return 0;

			try
			{
				return c_210d955d(buffer, offset, count);
			}
			catch (Exception exc)
			{
				ip.c_aaa2aaab(TraceEventType.Critical, 0, "Error while reading data: {0}", exc);
				throw;
			}
		}

		internal int c_210d955d(byte[] buffer, int offset, int count)
		{
			try
			{
				if (iy == null)
					throw new ObjectDisposedException("FtpStream");
				// After the end of the transfer every later read returns 0, the usual
				// end-of-stream signal.
				if (transferCompleted && blockBytesLeft == 0)
					return 0;

				ISocket socket = iy;
				if (iz != null)
					socket = iz;

				ip.c_aaa2aaab(TraceEventType.Verbose, 0, "Checking incoming data.");

				int num = ip.c_287f89e2();
				// Checks the control channel at most every 5000 ms of ticks. The
				// negative-difference test forces a check when the tick counter wraps, e.g. a last
				// check near int.MaxValue followed by a small new value.
				if (num - lastResponseCheck < 0 || num - lastResponseCheck > 5000)
				{
					lastResponseCheck = num;
					CheckServerResponse();
				}

				// Polls for at most one second per round, so an error reply on the control channel
				// is noticed even when no data ever arrives.
				while (!socket.Poll(1000000, SocketSelectMode.Read))
				{
					CheckServerResponse();
					ip.c_4d77c52();
				}

				if (jb == FtpTransferMode.Block)
				{
					// This is where the data transfer mode is parsed and
					// handled if the data transfer mode is block.
					if (blockBytesLeft == 0)
					{
						// Put the transfer mode information in data block header in a buffer.
						byte[] header = new byte[3];
						int remaining = header.Length;
						// The 3-byte header may arrive in pieces, so reading loops until all of it
						// is present. A zero-byte read means the connection ended inside a header.
						while (remaining > 0)
						{
							int actuallyRead;
							if (iz != null)
								actuallyRead = iz.Receive(header, header.Length - remaining, remaining, SocketFlags.None);
							else
								actuallyRead = iy.Receive(header, header.Length - remaining, remaining, SocketFlags.None);

							if (actuallyRead == 0)
								throw new FtpException("Unsupported block descriptor.", FtpExceptionStatus.InvalidResponse);

							remaining -= actuallyRead;
						}

						// Parse descriptor code and byte count.
						byte code = header[0];
						// The byte count is big-endian in header bytes 1 and 2, e.g. 0x01, 0x2C
						// gives 1 * 256 + 44 = 300 bytes.
						blockBytesLeft = header[1] * 256 + header[2];

						switch (code)
						{
							case 0:
								// Continue data transfer until the block byte count reaches zero.
								break;
							// Descriptor 64 marks end of file. Its byte count is stored in
							// blockBytesLeft, and those last bytes are still read before reads
							// return 0.
							case 64:
								// Transfer is complete.
								transferCompleted = true;
								iq = Environment.TickCount;
								if (blockBytesLeft == 0)
									return 0;
								break;
							default:
								throw new FtpException("Unsupported block descriptor.", FtpExceptionStatus.InvalidResponse);
						}
					}

					// Because using block transfer mode, this makes the code to stop at the end of the block.
					// The data transfer resumes in the next call to Read.
					count = global::System.Math.Min(blockBytesLeft, count);
				}

				// Actual read.
				if (iz != null)
					count = iz.Receive(buffer, offset, count, SocketFlags.None);
				else
					count = iy.Receive(buffer, offset, count, SocketFlags.None);

				if (count > 0)
					ip.c_aaa2aaab(TraceEventType.Verbose, 0, "Received {0} bytes of data through data connection.", count);

				if (jb == FtpTransferMode.Block)
				{
					// Keep track of incoming bytes contained in the block to stop read at the end of block.
					blockBytesLeft -= count;
				}

				ja += count;
				// A zero-byte receive is the peer closing the connection, which ends the transfer
				// in stream mode.
				if (count == 0)
				{
					ip.c_aaa2aaab(TraceEventType.Error, 0, "Data transfer ended. {0} bytes transferred.", ja);
					transferCompleted = true;
				}

				return count;
			}
			catch
			{
				if (iy != null)
				{
					connectionFailed = true;
					iy.Close();
				}
				throw;
			}
		}

		public override bool CanRead
		{
			get
			{
				return true;
			}
		}
	}
}
