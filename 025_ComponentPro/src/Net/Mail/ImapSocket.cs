/*
 * Carries one IMAP connection's bytes. SendData and Receive go through the TLS layer once Upgrade
 * has negotiated it, otherwise through the plain socket, and through Deflate streams once
 * StartCompression has run. Incoming bytes collect in a growable buffer, so ReceiveLine can cut
 * out CRLF-terminated lines while ReceiveData hands out bytes already buffered before reading
 * more. Waits poll in one-second slices with the client's timeout check in between, and a
 * zero-byte read becomes an exception saying the server closed the connection. Connect must run
 * before any send or receive.
 */
using System;
using System.Net;
using System.Net.Sockets;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO.Compression;
namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Mail error holding a message and an optional inner exception; the parameterless form uses a
	/// fixed generic message.
	/// </summary>
	public class MailException : Exception
	{
		public MailException() : base("Unspecified mail error.")
		{
		}

		public MailException(string message) : base(message)
		{
		}

		public MailException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	internal class ImapSocket
	{
		public ISocket Socket
		{
			get
			{
				return this._socket;
			}
		}

		public ImapSocket(Imap imap, ISocketFactory factory)
		{
			factory = SocketUtil.Clone(factory);
			this._imap = imap;
			this._socket = factory.CreateSocket();
		}

		public void Connect(string serverName, int serverPort)
		{
			ISocket socket = this._socket;
			Imap imap = this._imap;
			// Larger buffers (256 KiB send, 4 MiB receive) apply only when the option is on and
			// the socket is a ProxySocket; other sockets keep their defaults.
			if (imap.Config.HighSpeedNetworkOptimization)
			{
				ProxySocket proxySocket = socket as ProxySocket;
				if (proxySocket != null)
				{
					proxySocket.SendBufferSize = 262144;
					proxySocket.ReceiveBufferSize = 4194304;
				}
			}
			socket.Timeout = this._imap.Timeout;
			socket.Connect(serverName, serverPort);
			this._socket = socket;
			this._imap.Log(TraceEventType.Information, LogCategory.Normal, "Connection established.", new object[0]);
		}

		/// <summary>
		/// Appends into the free space after the valid bytes and returns how many arrived; a closed
		/// connection surfaces as the exception thrown by Receive.
		/// </summary>
		public int FillBuffer()
		{
			int num = this.Receive(this._buffer, this._bufferLength, this._buffer.Length - this._bufferLength);
			this._bufferLength += num;
			return num;
		}

		public void Dispose()
		{
			if (this._disposed)
			{
				return;
			}
			// With TLS active, the TLS layer is closed instead of the raw socket.
			if (this._tls != null)
			{
				this._tls.Close();
				this._disposed = true;
				GC.SuppressFinalize(this);
				return;
			}
			this._socket.Close();
			this._disposed = true;
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Returns the index just past the first CRLF in the range, or -1. Example: "OK\r\n" at
		/// offset 0, count 4 finds LF at index 3 after CR and returns 4.
		/// </summary>
		private static int FindEnd(byte[] buffer, int offset, int count)
		{
			int num = offset + count;
			for (int i = offset + 1; i < num; i++)
			{
				if (buffer[i] == 10 && buffer[i - 1] == 13)
				{
					return i + 1;
				}
			}
			return -1;
		}

		internal bool Poll(int microSeconds)
		{
			// Bytes already buffered count as readable, so callers don't wait on the network for
			// data that has been read.
			if (this._bufferLength > 0)
			{
				return true;
			}
			ISocket socket = this._socket;
			if (this._tls != null)
			{
				socket = this._tls;
			}
			return socket.Poll(microSeconds, SocketSelectMode.SelectRead);
		}

		private int Receive(byte[] buffer, int offset, int count)
		{
			int num;
			for (;;)
			{
				// A stalled decompressor already holds output, so waiting for network data is
				// skipped.
				if (this._decompressor == null || this._decompressor.State != CompressorState.Stalled)
				{
					while (!this.Poll(1000000))
					{
						this._imap.CheckTimeout();
					}
				}
				if (this._decompressor == null)
				{
					if (this._tls != null)
					{
						num = this._tls.Receive(buffer, offset, count, SocketFlags.None);
					}
					else
					{
						num = this._socket.Receive(buffer, offset, count, SocketFlags.None);
					}
					if (num > 0)
					{
						this._imap.Log(TraceEventType.Verbose, LogCategory.Normal, "<= data: ", buffer, offset, num);
					}
					break;
				}
				// Raw chunks are fed to the decompressor until it stops asking for input or a read
				// returns zero bytes.
				if (this._decompressor.State == CompressorState.Input)
				{
					for (;;)
					{
						if (this._tls != null)
						{
							num = this._tls.Receive(this._decompressorBuffer, 0, this._decompressorBuffer.Length, SocketFlags.None);
						}
						else
						{
							num = this._socket.Receive(this._decompressorBuffer, 0, this._decompressorBuffer.Length, SocketFlags.None);
						}
						if (num == 0)
						{
							break;
						}
						this._decompressor.SetInput(this._decompressorBuffer, 0, num, BlockFlag.Normal);
						if (this._decompressor.State != CompressorState.Input)
						{
							break;
						}
						this._imap.CheckTimeout();
					}
				}
				CompressorState state = this._decompressor.State;
				// Still wanting input here means the raw read returned zero, which falls through
				// to the closed-connection error.
				if (state == CompressorState.Input)
				{
					num = 0;
					break;
				}
				if (state == CompressorState.Stalled)
				{
					num = this._decompressor.Process(buffer, offset, count);
					break;
				}
				// Any other state ends the compressed stream; the decompressor is dropped and the
				// loop reads plain data again.
				this._decompressor.Finish();
				this._decompressor = null;
			}
			if (num == 0)
			{
				this._imap.Log(TraceEventType.Information, LogCategory.Normal, "Connection closed by the server.", new object[0]);
				throw new ImapException("The server has closed the connection.", MailClientExceptionStatus.ConnectionClosed);
			}
			return num;
		}

		public int ReceiveData(byte[] buffer, int offset, int count)
		{
			// Buffered bytes are served first and the rest shifted to the front. Example: 10
			// buffered, count 4 copies 4 and moves 6 to index 0.
			int num = Math.Min(count, this._bufferLength);
			if (num > 0)
			{
				Array.Copy(this._buffer, 0, buffer, offset, num);
				this._bufferLength -= num;
				Array.Copy(this._buffer, num, this._buffer, 0, this._bufferLength);
				return num;
			}
			return this.Receive(buffer, offset, count);
		}

		public string ReceiveLine(out int total)
		{
			// total counts only bytes read from the network during this call.
			total = 0;
			int num = ImapSocket.FindEnd(this._buffer, 0, this._bufferLength);
			while (num < 0)
			{
				total += this.FillBuffer();
				num = ImapSocket.FindEnd(this._buffer, 0, this._bufferLength);
				if (num >= 0)
				{
					break;
				}
				// A full buffer with no CRLF doubles in size, e.g. 32768 to 65536, so long lines
				// still fit.
				if (this._bufferLength >= this._buffer.Length)
				{
					byte[] buffer = new byte[this._buffer.Length * 2];
					this._buffer.CopyTo(buffer, 0);
					this._buffer = buffer;
				}
			}
			// num - 2 drops the CRLF from the returned text.
			string result = this._imap.Encoding.GetString(this._buffer, 0, num - 2);
			this._bufferLength -= num;
			Array.Copy(this._buffer, num, this._buffer, 0, this._bufferLength);
			return result;
		}

		public void SendData(byte[] buffer, int offset, int count)
		{
			if (this._compressor == null)
			{
				this.SendDataInner(buffer, offset, count);
				return;
			}
			// CommitSend marks the data to be sent now; output is drained in 4096-byte pieces
			// while the compressor reports Stalled.
			this._compressor.SetInput(buffer, offset, count, BlockFlag.CommitSend);
			while (this._compressor.State == CompressorState.Stalled)
			{
				int count2 = this._compressor.Process(this._compressorBuffer, 0, this._compressorBuffer.Length);
				this.SendDataInner(this._compressorBuffer, 0, count2);
			}
		}

		private void SendDataInner(byte[] buffer, int offset, int count)
		{
			// Send may write fewer bytes than asked, so the loop continues until all are sent.
			while (count > 0)
			{
				int num;
				if (this._tls != null)
				{
					num = this._tls.Send(buffer, offset, count, SocketFlags.None);
				}
				else
				{
					num = this._socket.Send(buffer, offset, count, SocketFlags.None);
				}
				this._imap.Log(TraceEventType.Verbose, LogCategory.Normal, "data =>: ", buffer, offset, num);
				offset += num;
				count -= num;
			}
		}

		public void StartCompression()
		{
			// Both directions switch to Deflate together, with a 48 KiB raw input buffer and a 4
			// KiB output buffer.
			this._compressor = new DeflateCompressor();
			this._decompressor = new DeflateDecompressor();
			this._decompressorBuffer = new byte[49152];
			this._compressorBuffer = new byte[4096];
		}

		public void Upgrade(SslConfigBase parameters)
		{
			this._imap.Log(TraceEventType.Information, LogCategory.Normal, "Upgrading to TLS/SSL.", new object[0]);
			this._tls = new TlsSocket(this._socket);
			this._tls.Parameters = parameters;
			this._tls.Timeout = this._imap.Timeout;
			try
			{
				this._tls.Negotiate();
			}
			catch
			{
				// Clearing _tls sends later reads and writes down the plain socket path instead of
				// a failed TLS layer.
				this._tls.Close();
				this._tls = null;
				throw;
			}
			this._imap.Log(TraceEventType.Information, LogCategory.Normal, "Upgraded to TLS/SSL.", new object[0]);
		}

		private void WaitForCompletion(IAsyncResult result)
		{
			// Checks every millisecond, letting the client's timeout check end the wait.
			while (!result.IsCompleted)
			{
				this._imap.CheckTimeout();
				System.Threading.Thread.Sleep(1);
			}
		}

		/// <summary>
		/// Starts at 32 KiB and grows in ReceiveLine; valid data always begins at index 0.
		/// </summary>
		private byte[] _buffer = new byte[32768];

		/// <summary>
		/// Number of valid bytes at the start of _buffer.
		/// </summary>
		private int _bufferLength;

		private DeflateCompressor _compressor;

		private byte[] _compressorBuffer;

		private DeflateDecompressor _decompressor;

		private byte[] _decompressorBuffer;

		private bool _disposed;

		private Imap _imap;

		private ISocket _socket;

		private TlsDebugLevel _tlsDebugLevel = TlsDebugLevel.Bulk;

		private TlsSocket _tls;

		public EndPoint LocalEndPoint
		{
			get
			{
				// Taken from the raw socket even after a TLS upgrade.
				return this._socket.LocalEndPoint;
			}
		}

		public EndPoint RemoteEndPoint
		{
			get
			{
				return this._socket.RemoteEndPoint;
			}
		}

		public TlsSocket SecureSocket
		{
			get
			{
				return this._tls;
			}
		}
	}
}
