/*
 * Wraps an IStreamSocket and, once Secure runs, routes sends, receives, polling and close through
 * the TlsSslHandshakeProtocol held in _core. Session, Cipher and the certificate properties read
 * from that core and return null or CipherSuiteInfo.Null while it is absent. Secure replaces
 * _parameters with its handshake copy before negotiating. Timeout is stored locally and pushed
 * into the core whenever one exists.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ComponentPro.Net
{
	/// <summary>
	/// Adds TLS on top of an inner IStreamSocket. Before Secure and after Unprotect, every call goes
	/// straight to the inner socket.
	/// </summary>
	internal partial class TlsSocket : IStreamSocket
	{
		/// <summary>
		/// Creates an IPv4 TCP stream socket through the constructor chain.
		/// </summary>
		public TlsSocket() : this(AddressFamily.InterNetwork)
		{
		}

		/// <summary>
		/// A newly created Socket is a blocking TCP stream socket, so it passes the checks in the
		/// Socket constructor.
		/// </summary>
		public TlsSocket(AddressFamily addressFamily) : this(new Socket(addressFamily, SocketType.Stream, ProtocolType.Tcp))
		{
		}

		/// <summary>
		/// The chained constructor builds the ProxySocket wrapper before these checks run.
		/// </summary>
		public TlsSocket(Socket socket) : this(new ProxySocket(socket))
		{
			if (socket.SocketType != SocketType.Stream)
			{
				throw new ArgumentException("Only stream sockets are supported.", "socket");
			}
			if (!socket.Blocking)
			{
				throw new ArgumentException("Non-blocking sockets are not supported.", "socket");
			}
			if (socket.ProtocolType != ProtocolType.Tcp)
			{
				throw new ArgumentException("Only TCP sockets are supported.", "socket");
			}
		}

		/// <summary>
		/// The inner socket is stored as given, and every pass-through call later goes to it.
		/// </summary>
		public TlsSocket(IStreamSocket inner)
		{
			this._inner = inner;
			this._parameters = new SslConfig();
		}

		public Socket UnderlyingSocket
		{
			get
			{
				// This is null whenever the inner socket was supplied as an IStreamSocket other
				// than ProxySocket.
				ProxySocket socketWrapper = this._inner as ProxySocket;
				if (socketWrapper == null)
				{
					return null;
				}
				return socketWrapper.InnerSocket;
			}
		}

		public int Timeout
		{
			get
			{
				// int.MaxValue is the stored form of "no limit" and reads back as -1.
				if (this._timeout == 2147483647)
				{
					return -1;
				}
				return this._timeout;
			}
			set
			{
				if (value < -1)
				{
					throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
				}
				// -1 and 0 become int.MaxValue, and values from 1 to 999 are raised to 1000, so
				// 250 is stored as 1000.
				if (value < 1)
				{
					value = int.MaxValue;
				}
				else if (value < 1000)
				{
					value = 1000;
				}
				this._timeout = value;
				// The field is read once so the null check and the call act on the same core.
				TlsSslHandshakeProtocol core = this._core;
				if (core == null)
				{
					return;
				}
				core.Timeout = this._timeout;
			}
		}

		public EndPoint RemoteEndPoint
		{
			get
			{
				return this._inner.RemoteEndPoint;
			}
		}

		public EndPoint LocalEndPoint
		{
			get
			{
				return this._inner.LocalEndPoint;
			}
		}

		public bool Connected
		{
			get
			{
				TlsSslHandshakeProtocol core = this._core;
				if (core == null)
				{
					return this._inner.Connected;
				}
				// Once secured, the connected state comes from whether the core can still read,
				// not from the inner socket.
				return core.CanRead;
			}
		}

		public bool Poll(int microSeconds, SelectMode mode)
		{
			TlsSslHandshakeProtocol core = this._core;
			if (core == null)
			{
				return this._inner.Poll(microSeconds, mode);
			}
			// Returns false only when polling the inner socket fails. The TlsRecordLayerState.Closed break returns
			// true even if core.Available is still not positive.
			while (core.Available <= 0)
			{
				// When core.HasBufferedData is true, ReceiveRecord runs without polling the inner
				// socket. Each inner poll gets the full microSeconds, so the total wait can be
				// longer.
				if (!core.HasBufferedData)
				{
					if (core.State == TlsRecordLayerState.Closed)
					{
						break;
					}
					if (!this._inner.Poll(microSeconds, mode))
					{
						return false;
					}
				}
				// Each pass handles one record, and the loop then checks Available and State
				// again.
				core.ReceiveRecord();
			}
			return true;
		}

		public TlsSession Session
		{
			get
			{
				TlsSslHandshakeProtocol core = this._core;
				if (core == null)
				{
					return null;
				}
				return core.GetCacheEntry();
			}
		}

		public CipherSuiteInfo Cipher
		{
			get
			{
				TlsSslHandshakeProtocol core = this._core;
				if (core != null)
				{
					return core.CipherSuiteData;
				}
				return CipherSuiteInfo.Null;
			}
		}

		public Pkcs7CertChain LocalCertificate
		{
			get
			{
				TlsSslHandshakeProtocol core = this._core;
				if (core == null)
				{
					return null;
				}
				return core.ClientX509CertificateChainData;
			}
		}

		public Pkcs7CertChain RemoteCertificate
		{
			get
			{
				TlsSslHandshakeProtocol core = this._core;
				if (core == null)
				{
					return null;
				}
				return core.ServerX509CertificateChainData;
			}
		}

		public bool IsSecure
		{
			get
			{
				return this._core != null;
			}
		}

		public TlsSslOwner Entity
		{
			get
			{
				return this._parameters.Owner;
			}
		}

		public TlsSocketMode Mode
		{
			get
			{
				// This is always Explicit, because TLS starts only when Secure is called.
				return TlsSocketMode.Explicit;
			}
		}

		public SslConfig Parameters
		{
			get
			{
				return this._parameters;
			}
			set
			{
				// The current configuration cannot be swapped while Handshaking reports it in use.
				if (this._parameters.Handshaking)
				{
					throw new InvalidOperationException("Cannot change parameters that are being used for a socket at the moment.");
				}
				if (value == null)
				{
					// A null value is replaced with a fresh default configuration.
					value = new SslConfig();
				}
				if (value.Handshaking)
				{
					// A configuration that reports Handshaking is not stored itself; its
					// GetSslConfig result is stored instead.
					this._parameters = value.GetSslConfig();
					return;
				}
				this._parameters = value;
			}
		}

		private void FormatEvent(TlsRecordEvent eventId, TlsEventDirection direction, TlsEventLevel level)
		{
			// The upper 16 bits of the event value select the category.
			TlsEventCategory category = (TlsEventCategory)((int)eventId >> 16);
			StringBuilder stringBuilder = new StringBuilder();
			switch (category)
			{
			case TlsEventCategory.Info:
				stringBuilder.Append("Info ");
				break;
			case TlsEventCategory.Alert:
				stringBuilder.Append("Alert ");
				break;
			case TlsEventCategory.State:
				stringBuilder.Append("State ");
				break;
			}
			stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0}:{1}", new object[]
			{
				category,
				eventId
			});
			switch (direction)
			{
			case TlsEventDirection.Sent:
				stringBuilder.Append(" was sent.");
				break;
			case TlsEventDirection.Received:
				stringBuilder.Append(" was received.");
				break;
			}
			if (eventId != TlsRecordEvent.Secured)
			{
				return;
			}
			_ = this._core.CipherSuiteData;
		}

		internal void OnEvent(TlsRecordEvent eventId, TlsEventDirection direction, TlsEventLevel level)
		{
		}

		internal void OnEvent(TlsRecordEvent eventId, TlsEventDirection direction, TlsEventLevel level, TlsMessage message)
		{
		}

		internal void OnEvent(TlsRecordEvent eventId, TlsEventDirection direction, TlsEventLevel level, byte[] buffer, int offset, int count)
		{
		}

		public int Send(byte[] buffer)
		{
			// These overloads pass offset 0 and, unless given, the whole buffer length and
			// SocketFlags.None.
			return this.Send(buffer, 0, buffer.Length, SocketFlags.None);
		}

		public int Send(byte[] buffer, SocketFlags flags)
		{
			return this.Send(buffer, 0, buffer.Length, flags);
		}

		public int Send(byte[] buffer, int size, SocketFlags flags)
		{
			return this.Send(buffer, 0, size, flags);
		}

		public int Receive(byte[] buffer)
		{
			// These forward in the same way as the Send overloads.
			return this.Receive(buffer, 0, buffer.Length, SocketFlags.None);
		}

		public int Receive(byte[] buffer, SocketFlags flags)
		{
			return this.Receive(buffer, 0, buffer.Length, flags);
		}

		public int Receive(byte[] buffer, int size, SocketFlags flags)
		{
			return this.Receive(buffer, 0, size, flags);
		}

		public void Secure()
		{
			if (this._core != null)
			{
				// A second call while secured throws. After Unprotect or Close clears _core, this
				// check passes again.
				throw new InvalidOperationException("Socket is already secured.");
			}
			// The checks below apply to the GetHandshakeSslConfig result, not to the object that was set earlier.
			this._parameters = this._parameters.GetHandshakeSslConfig();
			// When the entity is TlsSslOwner.Server and the ClientCertificateMode is anything but None, a non-empty
			// AcceptedAuthorities list is required.
			if (this._parameters.Owner == TlsSslOwner.Server && this._parameters.ClientCertificateMode != ClientCertificateMode.None && (this._parameters.AcceptedAuthorities == null || this._parameters.AcceptedAuthorities.Length == 0))
			{
				throw new InvalidOperationException("Certificate policy set to request client certificate, but no accepted certificate authorities were specified.");
			}
			// _core is assigned before Negotiate runs, so IsSecure is already true during that call.
			TlsSslHandshakeProtocol core = (this._core = new TlsSslHandshakeProtocol(this, this._inner, this._parameters));
			// The timeout is copied before Negotiate so the handshake runs under it.
			core.Timeout = this._timeout;
			core.Negotiate();
		}

		public void Unprotect()
		{
			TlsSslHandshakeProtocol core = this._core;
			// The field is cleared before Unprotect, so the socket falls back to the inner connection
			// even if Unprotect throws.
			this._core = null;
			if (core == null)
			{
				throw new InvalidOperationException("Socket has not been secured yet.");
			}
			core.Unprotect();
		}

		public IStreamSocketFactory Factory
		{
			get
			{
				// One factory is shared, and each CreateSocket call returns a new default IPv4
				// TlsSocket.
				return TlsSocket.s_factory;
			}
		}

		public void Connect(EndPoint remoteEP)
		{
			// This only reaches the inner socket; no handshake takes place until Secure is called.
			this._inner.Connect(remoteEP);
		}

		public void Connect(string host, int port)
		{
			this._inner.Connect(host, port);
		}

		public int Send(byte[] buffer, int offset, int size, SocketFlags flags)
		{
			TlsSslHandshakeProtocol core = this._core;
			if (core == null)
			{
				return this._inner.Send(buffer, offset, size, flags);
			}
			// core.Send returns no count, so the full size is reported as sent.
			core.Send(buffer, offset, size);
			return size;
		}

		public int Receive(byte[] buffer, int offset, int size, SocketFlags flags)
		{
			TlsSslHandshakeProtocol core = this._core;
			if (core == null)
			{
				return this._inner.Receive(buffer, offset, size, flags);
			}
			// Once secured, flags are ignored by both Send and Receive, and the count comes from
			// the core.
			return core.Receive(buffer, offset, size);
		}

		public object GetOption(object key)
		{
			// Returns null before Secure, for keys that are not strings, and for strings it does
			// not recognise.
			TlsSslHandshakeProtocol core = this._core;
			if (core == null)
			{
				return null;
			}
			string text = key as string;
			if (text != null)
			{
				if (text == "ReadStateCipher")
				{
					// Each recognised key returns the Transform of the core's read or write
					// cipher.
					return core.ReadCipher.Transform;
				}
				if (text == "WriteStateCipher")
				{
					return core.WriteCipher.Transform;
				}
			}
			return null;
		}

		public void Shutdown(SocketShutdown how)
		{
			// This goes to the inner socket even when secured, bypassing the core.
			this._inner.Shutdown(how);
		}

		public void Close()
		{
			// Repeated calls do nothing. When secured, only the core's Close is called, not the
			// inner socket's.
			if (this._closed)
			{
				return;
			}
			this._closed = true;
			TlsSslHandshakeProtocol core = this._core;
			// _core is cleared before core.Close is called, so IsSecure is false from then on.
			this._core = null;
			if (core != null)
			{
				core.Close();
				return;
			}
			this._inner.Close();
		}

		private readonly IStreamSocket _inner;

		/// <summary>
		/// The value is in milliseconds. It is 60000 until set, and Secure copies it into each core
		/// it creates.
		/// </summary>
		private int _timeout = 60000;

		private TlsSslHandshakeProtocol _core;

		private bool _closed;

		private static TlsSocket.SocketFactory s_factory = new TlsSocket.SocketFactory();

		private SslConfig _parameters;

		private class SocketFactory : IStreamSocketFactory
		{
			public IStreamSocket CreateSocket()
			{
				return new TlsSocket();
			}
		}
	}
}
