/*
 * Upload side of the data connection. It writes caller data over the socket or SSL stream, framing
 * it in blocks with a 3-byte header in block mode, and reports the end of the upload to the owning
 * Ftp through UploadFinished. While writing, it checks the control channel at most about every 5
 * seconds, and any reply the server has already sent there ends the upload with an exception.
 * CloseInternal finishes the upload: block mode sends an end-of-file block and leaves the
 * connection open for reuse, while stream mode shuts down and closes the data connection.
 */
using System;
using System.ComponentModel;
using System.Net.Sockets;
using System.Threading;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	internal class FtpWriteStream : FtpTransferStream
	{
		/// <summary>
		/// Set from preInitRead when the SSL connection is secured for an initial write; it makes
		/// CloseInternal wait 500 ms before shutting down.
		/// </summary>
		bool m_instructUploadFinished;
		/// <summary>
		/// Once true, WriteInternal, CheckFinalResponse and CloseInternal return early without
		/// sending or reporting again.
		/// </summary>
		bool m_uploadFinished;
		/// <summary>
		/// TickCount of the last control-reply check, used to throttle CheckFinalResponse.
		/// </summary>
		int m_last;

		public FtpWriteStream(bool autoCloseParentStream, Ftp ftp, FtpTransferStream parentStream, string filePath, long offset,
			long length, string ddir, AsyncOperation asyncOperation)
			: base(autoCloseParentStream, ftp, parentStream, filePath, offset, length, ddir, asyncOperation)
		{
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override void SecureDataConnection(SslConfig config, SslSession session, TransferState state, bool preInitRead)
		{
			base.SecureDataConnection(config, session, state, preInitRead);

			// This workaround is enabled only after the handshake shows that TLS 1.1 was
			// negotiated with this server type.
			if (m_ftp.ServerType == FtpServerType.MsFtp7 && m_sslStream.ConnectionInfo.Protocol == SslProtocolVersion.Tls11)
			{
				m_sslStream.Config.Options |= SslOptions.MsFtp7Workarounds;
			}

			if(state == TransferState.InitWrite)
			{
				m_instructUploadFinished = preInitRead;

				switch (m_ftp.ServerType)
				{
					case FtpServerType.GlobalScape:
						// For this server type an empty SSL send follows the handshake before any
						// upload data; the next server type gets a 500 ms pause instead.
						m_sslStream.Send(new byte[0]);
						break;
					case FtpServerType.Nofeel:
						Thread.Sleep(500);
						break;
				}
			}
		}

		private void WriteInternal(byte[] buffer, int offset, int length)
		{
			if (m_uploadFinished)
			{
				return;
			}
			try
			{
				if (m_sslStream != null)
				{
					m_sslStream.Send(buffer, offset, length, SocketFlags.None);

					// The server is expected to send nothing on the data connection during an SSL
					// upload. A readable socket that yields at least one byte aborts the upload,
					// while a zero-byte read is ignored.
					if (m_socket.Poll(1, SelectMode.SelectRead))
					{
						byte[] view = new byte[1];
						int result = m_socket.Receive(view, 0, 1, SocketFlags.None);
						if (result > 0)
						{
							throw new FtpException("Incoming data detected during upload.", FtpExceptionStatus.SocketError);
						}
					}
				}
				else
				{
					m_socket.Send(buffer, offset, length, SocketFlags.None);
				}
				m_uploadedLength += length;
				m_ftp.CheckCancel();
			}
			catch (SocketException e)
			{
				// These two socket errors are taken as the server ending the data connection. The
				// upload is marked finished and reported with a total of m_uploadedLength +
				// m_offset; for example, 500 bytes sent after a resume offset of 1000 gives 1500.
				// Other socket errors close the socket and propagate.
				if (e.ErrorCode == 10054 || e.ErrorCode == 10053)
				{
					m_ftp.Trace(ComponentPro.Diagnostics.TraceEventType.Information, TraceCategory.Default, "FTP data connection closed: {0}", e);

					m_socket.Close();
					m_socket = null;

					m_uploadFinished = true;
					m_ftp.UploadFinished(this, m_response, m_filePath, m_uploadedLength + m_offset, m_ddir, true, false, m_isAsynchronous, m_asyncOperation);
				}
				else
				{
					m_socket.Close();
					m_socket = null;
					throw;
				}
			}
		}

		private void CheckFinalResponse()
		{
			if (m_uploadFinished)
			{
				return;
			}
			// ensure we don't overuse CPU and network resources when checking FTP status
			int now = Environment.TickCount;
			int normalized = now - m_last;
			// A negative difference covers TickCount wrapping around; otherwise the control
			// channel is read only once more than 5000 ms have passed.
			if (normalized < 0 || normalized > 5000)
			{
				m_last = now;
				FtpResponse response = m_ftp.ReadResponse(true, m_asyncOperation);
				// Any reply here means the server answered before the upload ended. The stream is
				// aborted, and even a 2xx success becomes an error because data is still being
				// written.
				if (response != null)
				{
					Close(CloseReason.Abort);
					if (response.Group == 2)
					{
						throw new FtpException("Unexpected success response was received from the server even though the upload is still in progress.", FtpExceptionStatus.OperationFailed);

					}
					else
					{
						throw new FtpException(response);
					}
				}
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			try
			{
				if (m_ftpTransferMode == FtpTransferMode.Block)
				{
					while (count > 0)
					{
						// Example: a count of 20000 gives a 16384-byte block with header 0, 0x40,
						// 0x00, then a 3616-byte block with header 0, 0x0E, 0x20.
						int blockSize = Math.Min(count, DataBlock);
						m_view[0] = 0;
						m_view[1] = (byte)(blockSize >> 8 & 0xFF);
						m_view[2] = (byte)(blockSize & 0xFF);
						Array.Copy(buffer, offset, m_view, 3, blockSize);
						WriteInternal(m_view, 0, blockSize + 3);
						count -= blockSize;
						offset += blockSize;
						CheckFinalResponse();
					}
				}
				else
				{
					WriteInternal(buffer, offset, count);
					CheckFinalResponse();
				}
			}
			catch (Exception e)
			{
				m_ftp.Trace(ComponentPro.Diagnostics.TraceEventType.Error, TraceCategory.Default, "Encounter an error while writing data: {0}", e);
				throw;
			}
		}

		protected override void CloseInternal()
		{
			base.CloseInternal();
			if (m_uploadFinished)
			{
				return;
			}

			m_ftp.Trace(ComponentPro.Diagnostics.TraceEventType.Information, TraceCategory.Default, "Closing uploading data connection.");
			try
			{
				try
				{
					// Block mode ends with a header-only block that carries the end-of-file
					// descriptor and zero length. It returns without closing the socket or setting
					// m_closed, so InitMode can reuse the connection, and the return still runs
					// the finally that reports UploadFinished.
					if (m_ftpTransferMode == FtpTransferMode.Block)
					{
						// finalize with magic "end of file" block
						m_view[0] = 0x40;
						m_view[1] = 0;
						m_view[2] = 0;
						WriteInternal(m_view, 0, 3);

						// Starts the 300000 ms reuse window that InitMode checks.
						m_lastBlockTime = Environment.TickCount;
						m_uploadFinished = true;
						return;
					}
					else
					{
						try
						{
							if (m_sslStream != null && m_ftp.ServerType == FtpServerType.GlobalScape)
							{
								m_sslStream.Send(new byte[0]);
							}
							if (m_instructUploadFinished)
							{
								Thread.Sleep(500);
							}
							// A plain socket shuts down its send side so the server sees the end
							// of the data. Failures in these steps are only traced, so the close
							// still goes ahead.
							if (m_sslStream == null && m_socket != null)
							{
								m_socket.Shutdown(SocketShutdown.Send);
							}
						}
						catch (Exception e)
						{
							m_ftp.Trace(ComponentPro.Diagnostics.TraceEventType.Warning, TraceCategory.Default, "Encounter an error while closing data connection: {0}", e);
						}

						if (m_sslStream != null)
						{
							m_sslStream.Close();
							m_sslStream = null;
							m_socket = null;
						}
						else if (m_socket != null)
						{
							m_socket.Close();
							m_socket = null;
						}
					}
					m_closed = true;
				}
				finally
				{
					m_uploadFinished = true;
					// Runs whether closing succeeded or threw, so the Ftp is told the upload
					// ended. It passes false, true here, where the connection-closed path in
					// WriteInternal passes true, false.
					m_ftp.UploadFinished(this, m_response, m_filePath, m_uploadedLength + m_offset, m_ddir, false, true, m_isAsynchronous,
						m_asyncOperation);
				}
				m_ftp.Trace(ComponentPro.Diagnostics.TraceEventType.Information, TraceCategory.Default, "FTP data connection closed.");
			}
			catch (Exception e)
			{
				m_ftp.Trace(ComponentPro.Diagnostics.TraceEventType.Error, TraceCategory.Default, "Error while closing data connection: {0}", e);
				throw;
			}
		}
	}
}
