/*
 * Base class for FTP data-connection streams. It owns the data socket and an optional SSL layer
 * over it, and refuses reading, writing and seeking, so subclasses must supply those. A caller
 * first calls InitMode to get a new socket or reuse the current one. It then calls Connect for
 * passive mode, or Accept or BeginAccept/EndAccept for active mode, and optionally
 * SecureDataConnection; Close(reason) or Dispose releases the connection. In block mode the
 * constructor's parentStream lets a connected socket pass from one stream to the next, so one data
 * connection can outlive a single transfer.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	internal abstract class FtpTransferStream : StreamBase, IDisposable
	{
		/// <summary>
		/// Payload size of one block-mode block, 16384 bytes; the block buffer adds a 3-byte header
		/// on top of it.
		/// </summary>
		protected const int DataBlock = 16 * 1024;

		protected AsyncOperation m_asyncOperation;
		protected bool m_closed;
		protected bool m_isAsynchronous;

		protected Ftp m_ftp;
		/// <summary>
		/// Shared block-mode buffer of DataBlock + 3 bytes. InitMode allocates it once, and it is
		/// handed to a child stream together with the socket.
		/// </summary>
		protected byte[] m_view;
		/// <summary>
		/// Environment.TickCount at the end of the last block-mode transfer; InitMode reuses the
		/// socket only within 300000 ms of it.
		/// </summary>
		protected int m_lastBlockTime;
		protected SocketAdapter m_socket;

		protected SslStream m_sslStream;
		protected FtpResponse m_response;
		protected string m_ddir;
		protected long m_uploadedLength;
		protected string m_filePath;
		protected long m_offset;
		protected FtpTransferMode m_ftpTransferMode;
		protected PortRange m_portRange;
		protected long m_length;
		private SslSession m_session;

		public override int Read(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException("This stream does not support reading.");
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			throw new NotSupportedException("This stream does not support writing.");
		}

		public override bool CanRead
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override long Length
		{
			get { return m_length; }
		}

		public override long Position
		{
			get { throw new NotSupportedException("This stream does not support seek operations."); }
			set { throw new NotSupportedException("This stream does not support seek operations."); }
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException("This stream does not support seek operations.");
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException("This stream does not support seek operations.");
		}

		public override void Flush()
		{}

		public bool InitMode(FtpTransferMode ftpTransferMode, IProxy proxy, PortRange portRange)
		{
			// Reuse is considered only when both the old and the requested mode are Block and the
			// port ranges compare equal. Returning true tells the caller the existing data
			// connection is still usable and no new connect is needed.
			if(m_ftpTransferMode == ftpTransferMode && m_portRange == portRange && m_ftpTransferMode == FtpTransferMode.Block)
			{
				// cache already established data connection
				int ellapsed = Environment.TickCount - m_lastBlockTime;
				// Example: a block ended at tick 1000000 and now is 1200000, so 200000 ms have
				// passed and a still-connected socket is reused; past 300000 ms a new socket is
				// made.
				if (m_socket.Connected && ellapsed < 300000)
				{
					return true;
				}
			}
			// When SSL is in use, closing the SSL stream stands in for closing the socket, so the
			// socket reference is only dropped.
			if(m_sslStream != null)
			{
				m_sslStream.Close();
				m_socket = null;
			}
			else if (m_socket != null)
			{
				m_socket.Close();
				m_socket = null;
			}
			m_ftpTransferMode = ftpTransferMode;
			m_portRange = portRange;
			// An explicit proxy is used when given. Otherwise the socket comes from the Ftp's
			// proxy settings with the Ftp's DataPortRange, not the portRange argument.
			if (proxy != null)
			{
				m_socket = proxy.GetSocket();
			}
			else
			{
				m_socket = m_ftp.Proxy.GetSocket(m_ftp.DataPortRange);
			}
			m_socket.Timeout = m_ftp.Timeout;
			if (m_ftp.HighSpeedNetworkOptimization)
			{
				DirectSocket directSocket = m_socket as DirectSocket;
				if (directSocket != null)
				{
					// Larger buffers apply only to direct sockets: 256 KiB for sending and 4 MiB
					// for receiving.
					directSocket.SendBufferSize = 256 * 1024;
					directSocket.ReceiveBufferSize = 4 * 1024 * 1024;
				}
			}
			if (m_ftpTransferMode == FtpTransferMode.Block && m_view == null)
			{
				m_view = new byte[DataBlock + 3]; // 3 bytes for header
			}
			// False means a fresh, not yet connected socket was set up.
			return false;
		}

		public FtpTransferStream(bool autoCloseParentStream, Ftp ftp, FtpTransferStream parentStream, string filePath, long offset, long length, string ddir, AsyncOperation asyncOperation)
		{
			m_ftp = ftp;
			m_isAsynchronous = autoCloseParentStream;
			m_asyncOperation = asyncOperation;
			// The child takes over the parent's live socket and SSL stream, then nulls them in the
			// parent and marks it closed, so the parent's Close cannot shut the connection this
			// stream now uses. A parent without a live socket is discarded instead.
			if (parentStream != null)
			{
				if (parentStream.m_socket != null && parentStream.m_socket.Connected)
				{
					m_lastBlockTime = parentStream.m_lastBlockTime;
					m_ftpTransferMode = parentStream.m_ftpTransferMode;
					m_view = parentStream.m_view;
					m_portRange = parentStream.m_portRange;
					m_socket = parentStream.m_socket;
					parentStream.m_socket = null;
					m_sslStream = parentStream.m_sslStream;
					parentStream.m_sslStream = null;
					parentStream.m_closed = true;
				}
				else
				{
					parentStream.Close(CloseReason.Discard);
				}
			}
			m_filePath = filePath;
			m_length = length;
			m_offset = offset;
			m_ddir = ddir;
		}

		public SslSession Session
		{
			get { return m_session; }
		}

		public virtual void SecureDataConnection(SslConfig config, SslSession session, TransferState state, bool preInitRead)
		{
			m_ftp.Trace(TraceEventType.Information, TraceCategory.Default, "Securing data connection.");
			m_sslStream = new SslStream(m_socket);
			m_sslStream.Config = config;
			// The earlier SSL session is offered for resumption only when no full handshake is
			// forced and the Ftp enables session reuse.
			if ((config.Options & SslOptions.FullHandshake) == 0 && m_ftp.SslReuseSessions)
			{
				m_sslStream.Config.Session = session;
			}
			bool cacheSession = true;
			switch (m_ftp.ServerType)
			{
				case FtpServerType.Servu:
					m_sslStream.Config.Options |= SslOptions.ServuWorkarounds;
					break;
				case FtpServerType.VsFtpd:
					// For this server type at version number 20 or lower the negotiated session is
					// not kept, so Session is null after connecting.
					if(m_ftp.ServerVersion.Number <= 20)
					{
						cacheSession = false;
					}
					break;
			}
			m_sslStream.Timeout = m_ftp.Timeout;
			try
			{
				m_sslStream.Connect();
				if (cacheSession)
				{
					m_session = m_sslStream.Session;
				}
				else
				{
					m_session = null;
				}
			}
			catch
			{
				// On a failed handshake the SSL stream is closed and cleared, so a later Close
				// takes the plain-socket path; the error is then rethrown.
				m_sslStream.Close();
				m_sslStream = null;
				throw;
			}
			m_ftp.Trace(TraceEventType.Information, TraceCategory.Default, "FTP data connection secured.");
		}

		/// <summary>
		/// Loops until the async result completes, calling PollCancel between sleeps of pollTimeout
		/// milliseconds, so a cancel request can break off a wait that would otherwise block.
		/// </summary>
		protected void WaitWithCancelCheck(IAsyncResult asyncResult, int pollTimeout)
		{
			while (!asyncResult.IsCompleted)
			{
				m_ftp.PollCancel();
				Thread.Sleep(pollTimeout);
			}
		}

		public void Connect(IPEndPoint endPoint)
		{
			m_ftp.Trace(TraceEventType.Information, TraceCategory.Default, "Establishing FTP data connection to {0}.", endPoint);
			m_ftp.CheckCancel();
			try
			{
				m_socket.Connect(endPoint);
			}
			catch (ProxySocketException e)
			{
				// Proxy failures become an FtpException with ConnectionFailed; any other error
				// also closes the socket but is rethrown unchanged.
				m_socket.Close();
				throw new FtpException(e.Message, e, FtpExceptionStatus.ConnectionFailed);
			}
			catch
			{
				m_socket.Close();
				throw;
			}
		}

		public EndPoint Accept(SocketAdapter socketAdapter)
		{
			// Active mode needs a listening socket, which only DirectSocket provides; any other
			// socket type is rejected.
			DirectSocket acceptableSocket = m_socket as DirectSocket;
			if (acceptableSocket == null)
			{
				throw new FtpException("Active mode not supported on this socket type.", FtpExceptionStatus.OperationFailed);
			}
			m_ftp.CheckCancel();
			IAsyncResult asyncResult = acceptableSocket.BeginAccept(socketAdapter, null, null);
			try
			{
				// Polls every 1 ms until an incoming data connection arrives or cancellation
				// throws; either failure closes the listening socket.
				WaitWithCancelCheck(asyncResult, 1);
				return acceptableSocket.EndAcceptEndPoint(asyncResult);
			}
			catch (ProxySocketException e)
			{
				acceptableSocket.Close();
				throw new FtpException(e.Message, e, FtpExceptionStatus.ConnectionFailed);
			}
			catch
			{
				acceptableSocket.Close();
				throw;
			}
			
		}

		public IAsyncResult BeginAccept()
		{
			DirectSocket acceptableSocket = m_socket as DirectSocket;
			if (acceptableSocket == null)
			{
				throw new FtpException("Active mode not supported on this socket type.", FtpExceptionStatus.OperationFailed);
			}
			return acceptableSocket.BeginAccept(null, null);
		}

		public void EndAccept(IAsyncResult result, bool close)
		{
			DirectSocket acceptableSocket = m_socket as DirectSocket;
			if (acceptableSocket == null)
			{
				throw new FtpException("Active mode not supported on this socket type.", FtpExceptionStatus.OperationFailed);
			}
			try
			{
				// With close set, the pending accept is abandoned and the socket is closed.
				// Otherwise the accepted socket replaces m_socket for the transfer.
				if (close)
				{
					m_socket.Close();
					m_ftp.Trace(TraceEventType.Information, TraceCategory.Default, "FTP data connection rejected/canceled.");
				}
				else
				{
					SocketAdapter socket = acceptableSocket.EndAccept(result);
					m_socket = socket;
					m_ftp.Trace(TraceEventType.Information, TraceCategory.Default, "FTP data connection accepted from {0}.", m_socket.RemoteEndPoint);
				}
			}
			catch
			{
				m_socket.Close();
				throw;
			}
		}

		public FtpResponse Response
		{
			get { return m_response; }
		}

		internal void SetResponse(FtpResponse response)
		{
			this.m_response = response;
		}

		internal void Close(CloseReason reason)
		{
			// Repeated calls return at once, as does a parent whose socket was handed to a child
			// stream.
			if (m_closed)
			{
				return;
			}

			try
			{
				if (m_sslStream != null)
				{
					// With SSL active, only the SSL stream is closed. The early return still runs
					// the finally, so m_closed is set either way.
					m_sslStream.Close();
					return;
				}

				if (m_socket != null)
				{
					m_socket.Close();
				}
			}
			finally
			{
				m_closed = true;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Base disposal runs first; Close is called only for explicit disposal, not from a
			// finalizer.
			base.Dispose(disposing);
			if (disposing)
			{
				Close(CloseReason.Dispose);
			}
		}
	}
}
