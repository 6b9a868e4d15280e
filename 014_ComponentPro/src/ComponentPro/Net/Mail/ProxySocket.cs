using System;
using System.Net;
using System.Net.Sockets;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides a socket wrapper class that also works as a client SOCKS/HTTPS proxy.
	/// </summary>
	/// <remarks>
	/// <para>
	/// SOCKS v4 and v5, as well as HTTP and HTTPS proxy protocols (CONNECT is used to tunnel
	/// the desired TCP protocol to the target host) are supported. This version provides support for both
	/// synchronous (polling) and asynchronous (callback) programming models.
	/// </para>
	/// </remarks>
	internal class ProxySocket
	{
		private ProxyBaseSocket _proxy;
		private ProxySettings _settings;

		private int _sendBufferSize = 8192;
		private int _receiveBufferSize = 8192;

		/// <summary>
		/// Int32.MaxValue stands for no timeout; the Timeout getter reports it as -1.
		/// </summary>
		private int _timeout = Int32.MaxValue;

		/// <summary>
		/// Gets the proxy host.
		/// </summary>
		public string ProxyHost
		{
			get
			{
				return _settings.Address;
			}
		}

		/// <summary>
		/// Gets the proxy port.
		/// </summary>
		public int ProxyPort
		{
			get
			{
				return _settings.Port;
			}
		}

		/// <summary>
		/// Gets the port range.
		/// </summary>
		public PortRange PortRange
		{
			get
			{
				return _settings.AllowedPortRange;
			}
		}

		/// <summary>
		/// Gets the proxy type.
		/// </summary>
		public ProxyType ProxyType
		{
			get
			{
				return _settings.ProxyType;
			}
		}

		/// <summary>
		/// Gets the HTTP proxy authentication method.
		/// </summary>
		public ProxyHttpConnectAuthMethod AuthenticationMethod
		{
			get
			{
				return _settings.AuthMethod;
			}
		}

		/// <summary>
		/// Gets the user name used during the proxy authentication.
		/// </summary>
		public string ProxyUserName
		{
			get
			{
				return _settings.UserName;
			}
		}

		/// <summary>
		/// Gets the password used during the proxy authentication.
		/// </summary>
		public string ProxyPassword
		{
			get
			{
				return _settings.Password;
			}
		}

		/// <summary>
		/// Gets the domain used during the proxy authentication.
		/// </summary>
		public string ProxyDomain
		{
			get
			{
				return _settings.Domain;
			}
		}

		/// <summary>
		/// Gets or sets buffer size for sending data. (default is 8 kb).
		/// </summary>
		public int SendBufferSize
		{
			get
			{
				return _sendBufferSize;
			}
			set
			{
				// Values below 1024 are raised to 1024; 500 gives 1024.
				_sendBufferSize = Math.Max(1024, value);
			}
		}

		/// <summary>
		/// Gets or sets buffer size for receiving data. (default is 8 kb).
		/// </summary>
		public int ReceiveBufferSize
		{
			get
			{
				return _receiveBufferSize;
			}
			set
			{
				_receiveBufferSize = Math.Max(1024, value);
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies the amount of time (in milliseconds) that after the socket will give up when performing a blocking operation.
		/// </summary>
		public int Timeout
		{
			get
			{
				if (_timeout == int.MaxValue)
				{
					return -1;
				}
				else
				{
					return _timeout;
				}
			}
			set
			{
				if (value < -1)
				{
					throw new ArgumentOutOfRangeException("value", value, "Timeout is out of range of valid values.");
				}

				// 0 and -1 both mean wait without limit. Positive values under 500 are raised to
				// 500, so 200 becomes 500.
				if (value < 1)	
				{
					_timeout = -1;
				}
					// timeout too small (< 0.5 s)
				else if (value < 500)
				{
					_timeout = 500;
				}
				else
				{
					_timeout = value;
				}

				// The new value is pushed straight to the live socket and to the proxy layer so it
				// also covers operations already set up.
				Socket socket = this._socket;
				if (socket != null)
				{
					socket.SendTimeout = _timeout;
					socket.ReceiveTimeout = _timeout;
				}

				ProxyBaseSocket proxy = _proxy;
				if (proxy != null)
				{
					proxy.Timeout = _timeout;
				}
			}
		}

		/// <summary>
		/// Returns the internal socket.
		/// </summary>
		public Socket InnerSocket
		{
			get
			{
				return _socket;
			}
		}

		private Socket _socket;

		/// <summary>
		/// Gets a System.Net.IPEndPoint that contains information about the remote host to which you're connected.
		/// </summary>
		public EndPoint RemoteEndPoint
		{
			get
			{
				if (_socket == null)
				{
					return null;
				}
				else
				{
					return _socket.RemoteEndPoint as IPEndPoint;
				}
			}
		}

		/// <summary>
		/// Gets a System.Net.IPEndPoint that contains information about the local host from which you're connected.
		/// </summary>
		public EndPoint LocalEndPoint
		{
			get
			{
				if (_socket == null)
				{
					return null;
				}
				else
				{
					return _socket.LocalEndPoint as IPEndPoint;
				}
			}
		}

		/// <summary>
		/// Gets the amount of data that has been received from the network and is available to be read.
		/// </summary>
		public int Available
		{
			get
			{
				if (_socket == null)
				{
					return 0;
				}
				else
				{
					return _socket.Available;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether the ProxySocket is connected to a remote host as of the last operation.
		/// </summary>
		public bool Connected
		{
			get
			{
				if (_socket == null)
				{
					return false;
				}
				else
				{
					return _socket.Connected;
				}
			}
		}
		/// <summary>
		/// Gets the operating system handle for the socket.
		/// </summary>
		public IntPtr Handle
		{
			get
			{
				if (_socket == null)
				{
					return IntPtr.Zero;
				}
				else
				{
					return _socket.Handle;
				}
			}
		}

		private void InitializeReceiveBufferSize()
		{
			OperatingSystem os = Environment.OSVersion;
			// Windows NT version 6.2 and up gets a 32 KB receive buffer; every other platform
			// stays at 8 KB.
			if (os.Platform == System.PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor >= 2)
			{
				_receiveBufferSize = 32768;
			}
			else
			{
				_receiveBufferSize = 8192;
			}
		}

		/// <summary>
		/// Initializes a new instance of the ComponentPro.Net.Mail.ProxySocket class.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This constructor creates a socket that does not use an upstream proxy host.
		/// </para>
		/// </remarks>
		public ProxySocket() : this(new ProxySettings())
		{
		}

		/// <summary>
		/// Initializes a new instance of the ComponentPro.Net.Mail.ProxySocket class.
		/// </summary>
		/// <param name="socket">Socket object used for the proxy connection.</param>
		/// <remarks>
		/// <para>
		/// This constructor initializes a ComponentPro.Net.Mail.ProxySocket instance based on a Socket object.
		/// The passed socket must be a blocking stream socket and must use TCP.
		/// </para>
		/// </remarks>
		public ProxySocket(Socket socket) : this(new ProxySettings())
		{
			if (socket == null)
			{
				throw new ArgumentNullException("socket");
			}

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

			// The handed-in socket serves as the raw connection, with no proxy handshake on it.
			_proxy.AttachSocket(socket);
			_socket = socket;
		}

		private ProxySocket(ProxySettings settings)
		{
			// The settings are copied field by field, so later changes to the caller's object
			// leave this socket unaffected.
			_settings = new ProxySettings();
			_settings.ProxyType = settings.ProxyType;
			_settings.AuthMethod = settings.AuthMethod;
			_settings.Address = settings.Address;
			_settings.Port = settings.Port;
			_settings.UserName = settings.UserName;
			_settings.Password = settings.Password;
			_settings.Domain = settings.Domain;
			_settings.TimeOut = settings.TimeOut;
			_settings.SendRetryTimeout = settings.SendRetryTimeout;
			_settings.AllowedPortRange = settings.AllowedPortRange;

			// The proxy layer is built from the caller's settings object and not from the copy.
			_proxy = ProxyBaseSocket.Create(settings, _timeout, false);
			InitializeReceiveBufferSize();
		}

		private ProxySocket(ProxySettings settings, ProxyBaseSocket proxy)
		{
			_settings = new ProxySettings();
			_settings.ProxyType = settings.ProxyType;
			_settings.AuthMethod = settings.AuthMethod;
			_settings.Address = settings.Address;
			_settings.Port = settings.Port;
			_settings.UserName = settings.UserName;
			_settings.Password = settings.Password;
			_settings.Domain = settings.Domain;
			_settings.TimeOut = settings.TimeOut;
			// This constructor leaves PortRange unset on the copy.
			_settings.SendRetryTimeout = settings.SendRetryTimeout;

			_proxy = proxy;
			_socket = _proxy.InnerSocket;
		}

		/// <summary>
		/// Initializes a new instance of the ComponentPro.Net.Mail.ProxySocket class.
		/// </summary>
		/// <param name="proxyType">Defines type of the proxy.</param>
		/// <param name="proxyAuthMethod">Defines HTTP proxy authentication method.</param>
		/// <param name="proxyHost">IP address of the proxy host.</param>
		/// <param name="proxyPort">TCP port.</param>
		/// <param name="proxyUsername">Username used during the proxy authentication.</param>
		/// <param name="proxyPassword">Password used during the proxy authentication.</param>
		/// <param name="proxyDomain">Domain used during the proxy authentication.</param>
		/// <remarks>
		/// <para>
		/// This constructor initializes a ComponentPro.Net.Mail.ProxySocket instance for a specific proxy host
		/// type, address, port, and authentication method.
		/// </para>
		/// </remarks>
		public ProxySocket(ProxyType proxyType, ProxyHttpConnectAuthMethod proxyAuthMethod, string proxyHost, int proxyPort, string proxyUsername, string proxyPassword, string proxyDomain) : this()
		{
			// The settings made by the chained constructor are replaced, and the proxy built there
			// is rebuilt from the new values.
			_settings = new ProxySettings();
			_settings.ProxyType = proxyType;
			
			_settings.Address = proxyHost;
			_settings.Port = proxyPort;

			// Null credentials become empty strings, so the SOCKS request can read UserName.Length
			// without a null check.
			if (proxyUsername == null)
			{
				proxyUsername = string.Empty;
			}
			_settings.UserName = proxyUsername;

			if (proxyPassword == null)
			{
				proxyPassword = string.Empty;
			}
			_settings.Password = proxyPassword;
			_settings.Domain = proxyDomain;
			_settings.AuthMethod = proxyAuthMethod;

			_proxy = ProxyBaseSocket.Create(_settings, _timeout, false);
			_socket = _proxy.InnerSocket;
			InitializeReceiveBufferSize();
		}

		private void EnsureConnected()
		{
			if (_socket == null)
			{
				throw new InvalidOperationException("Socket is not connected.");
			}
		}

		private void EnsureNotDisposed()
		{
			if (_proxy == null)
			{
				throw new ObjectDisposedException("ProxySocket");
			}
		}

		private void PrepareConnect(string serverName, int serverPort)
		{
			// When the target is bypassed, the proxy settings are swapped for an empty set, so
			// this socket and every later connect on it go direct; only SendRetryTimeout and
			// PortRange are kept.
			if (_settings.IsBypassed(serverName, serverPort))
			{
				ProxySettings settings = new ProxySettings();
				settings.SendRetryTimeout = _settings.SendRetryTimeout;
				settings.AllowedPortRange = _settings.AllowedPortRange;
				_settings = settings;
				_proxy = ProxyBaseSocket.Create(_settings, _timeout, true);
			}
		}

		/// <summary>
		/// Sends the specified number of bytes of data to a connected socket.
		/// </summary>
		/// <param name="buffer">An array of type Byte that contains the data to send.</param>
		/// <returns>The number of bytes sent to the ComponentPro.Net.Mail.ProxySocket.</returns>
		public int Send(byte[] buffer)
		{
			return Send(buffer, 0, buffer.Length, 0);
		}

		/// <summary>
		/// Sends the specified number of bytes of data to a connected socket.
		/// </summary>
		/// <param name="buffer">An array of type Byte that contains the data to send.</param>
		/// <param name="socketFlags">A bitwise combination of the System.Net.Sockets.SocketFlags values.</param>
		/// <returns>The number of bytes sent to the ComponentPro.Net.Mail.ProxySocket.</returns>
		public int Send(byte[] buffer, SocketFlags socketFlags)
		{
			return Send(buffer, 0, buffer.Length, socketFlags);
		}

		/// <summary>
		/// Sends the specified number of bytes of data to a connected socket.
		/// </summary>
		/// <param name="buffer">An array of type Byte that contains the data to send.</param>
		/// <param name="size">The number of bytes to send.</param>
		/// <param name="socketFlags">A bitwise combination of the System.Net.Sockets.SocketFlags values.</param>
		/// <returns>The number of bytes sent to the ComponentPro.Net.Mail.ProxySocket.</returns>
		public int Send(byte[] buffer, int size, SocketFlags socketFlags)
		{
			return Send(buffer, 0, size, socketFlags);
		}

        /// <summary>
		/// Sends the specified number of bytes of data to a connected socket, starting at the specified offset, and using the specified System.Net.Sockets.SocketFlags.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This operator can block for a configurable amount of time. See ComponentPro.Net.Mail.ProxySocket.Timeout.
		/// </para>
		/// </remarks>
		/// <param name="buffer">An array of type Byte that contains the data to be sent.</param>
		/// <param name="offset">Position in the data buffer at which to begin sending data.</param>
		/// <param name="size">The number of bytes to send.</param>
		/// <param name="socketFlags">A bitwise combination of the System.Net.Sockets.SocketFlags values.</param>
		/// <returns>The number of bytes sent to the ComponentPro.Net.Mail.ProxySocket.</returns>
		public int Send(byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			EnsureConnected();

			// try sending all bytes
			int remaining = size;
			// A blocking send can return having written only part of the buffer; the remainder is
			// retried below.
			int sent = _socket.Send(buffer, offset, remaining, socketFlags);
			if (sent == remaining)
			{
				return size;
			}

			// get current timeout
			int timeout = _settings.SendRetryTimeout;
			if (timeout <= 0)
			{
				timeout = _timeout;
			}

			// ok, something is wrong, continue sending, until success or timeout
			offset += sent;
			remaining -= sent;
			int start = Environment.TickCount;
			// size never changes inside the loop, so only a full send or the elapsed-time check
			// ends it.
			while (size > 0)
			{
				sent = _socket.Send(buffer, offset, remaining, socketFlags);
				offset += sent;
				remaining -= sent;

				if (remaining == 0)
				{
					return size;
				}

				if (timeout > 0)
				{
					// Subtracting TickCount values still gives the right elapsed time when the
					// counter wraps past Int32.MaxValue.
					int elapsed = Environment.TickCount - start;
					if (elapsed >= timeout)
					{
						break;
					}
				}
			}

			// we timed out, so throw an exception (partial block was sent)
            throw new ProxySocketException("An incomplete block of data was sent.", ProxySocketExceptionStatus.SendRetryTimeout);

		}

		/// <summary>
		/// Sends a specified number of bytes of data to a connected socket, starting at the specified offset, and using the specified System.Net.Sockets.SocketFlags.
		/// </summary>
		/// <param name="buffer">An array of type System.Byte that contains the data to be sent.</param>
		/// <param name="offset">The position in the data buffer at which to begin sending data.</param>
		/// <param name="size">The number of bytes to send.</param>
		/// <param name="socketFlags">A bitwise combination of the System.Net.Sockets.SocketFlags values.</param>
		/// <param name="callback">An System.AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="state">A user-defined object containing information about the send operation. This object is passed to the callback delegate when the operation is complete. </param>
		/// <returns>An System.IAsyncResult that references the asynchronous send.</returns>
		public IAsyncResult BeginSend(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state)
		{
			EnsureConnected();
			return _socket.BeginSend(buffer, offset, size, socketFlags, callback, state);
		}

		/// <summary>
		/// Ends a pending asynchronous send.
		/// </summary>
		/// <param name="asyncResult">An System.IAsyncResult that stores state information for this asynchronous operation.</param>
		/// <returns>The number of bytes sent to the ComponentPro.Net.Mail.ProxySocket.</returns>
		public int EndSend(IAsyncResult asyncResult)
		{
			EnsureConnected();
			return _socket.EndSend(asyncResult);
		}

		/// <summary>
		/// Receives data from a bound ComponentPro.Net.Mail.ProxySocket into a receive buffer.
		/// </summary>
		/// <param name="buffer">An array of type System.Byte that is the storage location for the received data.</param>
		/// <returns>The number of bytes received.</returns>
		public int Receive(byte[] buffer)
		{
			EnsureConnected();
			return _socket.Receive(buffer, 0, buffer.Length, 0);
		}

		/// <summary>
		/// Receives data from a bound ComponentPro.Net.Mail.ProxySocket into a receive buffer, using the specified System.Net.Sockets.SocketFlags.
		/// </summary>
		/// <param name="buffer">An array of type System.Byte that is the storage location for the received data.</param>
		/// <param name="socketFlags">A bitwise combination of the System.Net.Sockets.SocketFlags values.</param>
		/// <returns>The number of bytes received.</returns>
		public int Receive(byte[] buffer, SocketFlags socketFlags)
		{
			EnsureConnected();
			return _socket.Receive(buffer, 0, buffer.Length, socketFlags);
		}

		/// <summary>
		/// Receives the specified number of bytes from a bound ComponentPro.Net.Mail.ProxySocket into the receive buffer.
		/// </summary>
		/// <param name="buffer">An array of type System.Byte that is the storage location for the received data.</param>
		/// <param name="size">The number of bytes to receive.</param>
		/// <param name="socketFlags">A bitwise combination of the System.Net.Sockets.SocketFlags values.</param>
		/// <returns>The number of bytes received.</returns>
		public int Receive(byte[] buffer, int size, SocketFlags socketFlags)
		{
			EnsureConnected();
			return _socket.Receive(buffer, 0, size, socketFlags);
		}

		/// <summary>
		/// Receives the specified number of bytes from a bound ComponentPro.Net.Mail.ProxySocket into the specified offset position of the receive buffer, using the specified System.Net.Sockets.SocketFlags.
		/// </summary>
		/// <param name="buffer">An array of type System.Byte that is the storage location for the received data.</param>
		/// <param name="offset">The location in buffer to store the received data.</param>
		/// <param name="size">The number of bytes to receive.</param>
		/// <param name="socketFlags">A bitwise combination of the System.Net.Sockets.SocketFlags values.</param>
		/// <returns>The number of bytes received.</returns>
		public int Receive(byte[] buffer, int offset, int size, SocketFlags socketFlags)
		{
			EnsureConnected();
			return _socket.Receive(buffer, offset, size, socketFlags);
		}

		/// <summary>
		/// Begins in an asynchronous operation to receive data from a connection-oriented proxy  socket.
		/// </summary>
		/// <param name="buffer">An array of type Byte that is the storage location for the received data.</param>
		/// <param name="offset">The location in buffer to store the received data.</param>
		/// <param name="size">The number of bytes to receive.</param>
		/// <param name="socketFlags">A bitwise combination of the System.Net.Sockets.SocketFlags values.</param>
		/// <param name="callback">An System.AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="state">A user-defined object passed to the callback delegate when the operation is complete.</param>
		/// <returns>An System.IAsyncResult that references the asynchronous read.</returns>
		public IAsyncResult BeginReceive(byte[] buffer, int offset, int size, SocketFlags socketFlags, AsyncCallback callback, object state)
		{
			EnsureConnected();
			return _socket.BeginReceive(buffer, offset, size, socketFlags, callback, state);
		}

		/// <summary>
		/// Ends a pending asynchronous read.
		/// </summary>
		/// <param name="asyncResult">An System.IAsyncResult that stores state information for this asynchronous operation.</param>
		/// <returns>If successful, the number of bytes received, otherwise 0.</returns>
		public int EndReceive(IAsyncResult asyncResult)
		{
			EnsureConnected();
			return _socket.EndReceive(asyncResult);
		}

		/// <summary>
		/// Closes the ComponentPro.Net.Mail.ProxySocket and releases all resources associated with the ComponentPro.Net.Mail.ProxySocket.
		/// </summary>
		public void Close()
		{
			// The proxy layer is closed before the socket; the null fields make a second Close do
			// nothing.
			if (_proxy != null)
			{
				_proxy.Close();
				_proxy = null;
			}

			if (_socket != null)
			{
				_socket.Close();
				_socket = null;
			}
		}

		/// <summary>
		/// Disables sends and receives on a ComponentPro.Net.Mail.ProxySocket.
		/// </summary>
		/// <param name="how">A System.Net.Sockets.SocketShutdown value that specifies the operation that will no longer be allowed.</param>
		public void Shutdown(SocketShutdown how)
		{
			EnsureConnected();
			_socket.Shutdown(how);
		}

		internal static string ToAsciiHostName(string hostName)
		{
			// check if mapping is needed
		    foreach (char c in hostName)
			{
				int code = (int)c;
				// Only characters above 0x80 trigger IDN conversion, and the whole name is
				// converted once any is found; a pure ASCII name comes back unchanged.
				if (code > 0x80)
				{
					System.Globalization.IdnMapping mapping = new System.Globalization.IdnMapping();
					return mapping.GetAscii(hostName);
				}
			}
		    return hostName;
		}

		/// <summary>
		/// Test if hostname is in the form of a numeric IP (both IPv4 and IPv6).
		/// </summary>
		public static bool IsNumericAddress(string hostName)
		{
			return AddressHelper.IsNumericAddress(hostName);
		}

		/// <summary>
		/// Convert hostname to a numeric IP end point (both IPv4 and IPv6).
		/// </summary>
		public static IPEndPoint ToEndPoint(string hostName, int port)
		{
			return AddressHelper.ToEndPoint(hostName, port);
		}

		/// <summary>
		/// Choose numeric IP (both IPv4 and IPv6) from DNS host entry.
		/// </summary>
		public static IPEndPoint ToEndPoint(IPHostEntry hostEntry, int port)
		{
			// IPv4 addresses are preferred; the first IPv6 entry is used only when there is no
			// IPv4 one.
			foreach (IPAddress address in hostEntry.AddressList)
			{
				if (address.AddressFamily == AddressFamily.InterNetwork)
				{
					return new IPEndPoint(address, port);
				}
			}

			// An empty address list throws IndexOutOfRangeException here, not the
			// unsupported-family error.
			if (hostEntry.AddressList[0].AddressFamily != AddressFamily.InterNetworkV6)
			{
				throw new InvalidOperationException("Unsupported address family.");
			}
			return new IPEndPoint(hostEntry.AddressList[0], port);
		}

		/// <summary>
		/// Gets long presentation of the address. Obsolete, use GetAddressBytes instead.
		/// </summary>
		[Obsolete("The GetAddressLong method is obsolete, use GetAddressBytes instead.")]
		public static long GetAddressLong(IPAddress address)
		{
			return AddressToLong(address);
		}

		internal static long AddressToLong(IPAddress address)
		{
			byte[] bytes = address.GetAddressBytes();
			if (bytes.Length != 4)
			{
				throw new ArgumentOutOfRangeException("address");
			}

			return (uint)(bytes[0] + (bytes[1] << 8) + (bytes[2] << 16) + (bytes[3] << 24));
		}

		/// <summary>
		/// Gets address bytes of the address. Replacement for obsolete GetAddressLong method.
		/// </summary>
		public static byte[] GetAddressBytes(IPAddress address)
		{
			return address.GetAddressBytes();
		}

		/// <summary>
		/// Connects to the specified host and port.
		/// </summary>
		/// <param name="serverName">The name of the remote host.</param>
		/// <param name="serverPort">The port of the remote host.</param>
		public void Connect(string serverName, int serverPort)
		{
			IAsyncResult asyncResult = BeginConnect(serverName, serverPort, null, null);
			// The blocking connect is the asynchronous one waited on; the socket is read back
			// afterwards because the proxy layer creates it only during connect.
			_proxy.EndConnect(asyncResult);
			_socket = _proxy.InnerSocket;
		}

		/// <summary>
		/// Connects to the specified end point.
		/// </summary>
		/// <param name="remoteEP">The remote end point.</param>
		public void Connect(EndPoint remoteEP)
		{
			IAsyncResult asyncResult = BeginConnect(remoteEP, null, null);
			_proxy.EndConnect(asyncResult);
			_socket = _proxy.InnerSocket;
		}

		/// <summary>
		/// Begins an asynchronous operation to accept an incoming connection.
		/// </summary>
		/// <param name="callback">An System.AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="state">A user-defined object passed to the callback delegate when the operation is complete.</param>
		/// <returns>An System.IAsyncResult that references the asynchronous operation.</returns>
		public IAsyncResult BeginAccept(AsyncCallback callback, object state)
		{
			EnsureNotDisposed();
			return _proxy.BeginAccept(callback, state);
		}

		/// <summary>
		/// Begins an asynchronous connection to the specified host and port.
		/// </summary>
		/// <param name="serverName">The name of the remote host.</param>
		/// <param name="serverPort">The port of the remote host.</param>
		/// <param name="callback">An System.AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="state">A user-defined object passed to the callback delegate when the operation is complete.</param>
		/// <returns>An System.IAsyncResult that references the asynchronous connection.</returns>
		public IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			if (serverName == null)
			{
				throw new ArgumentNullException("serverName");
			}

			// Ports must fall within 1 to 65535; zero is rejected.
			if (serverPort < 1 || serverPort > 65535)
			{
				throw new ArgumentOutOfRangeException("serverPort");
			}

			EnsureNotDisposed();
			// This has to come before the buffer sizes are copied, because a bypass replaces the
			// proxy layer that holds them.
			PrepareConnect(serverName, serverPort);

			_proxy.ReceiveBufferSize = _receiveBufferSize;
			_proxy.SendBufferSize = _sendBufferSize;

			// A literal IP address skips name resolution and goes through the end point overload.
			IPEndPoint endPoint = ToEndPoint(serverName, serverPort);
			if (endPoint != null)
			{
				return _proxy.BeginConnect(endPoint, callback, state);
			}

			return _proxy.BeginConnect(serverName, serverPort, callback, state);
		}

		/// <summary>
		/// Begins an asynchronous connection to the specified end point.
		/// </summary>
		/// <param name="remoteEP">The remote end point.</param>
		/// <param name="callback">An System.AsyncCallback delegate that references the method to invoke when the operation is complete.</param>
		/// <param name="state">A user-defined object passed to the callback delegate when the operation is complete.</param>
		/// <returns>An System.IAsyncResult that references the asynchronous connection.</returns>
		public IAsyncResult BeginConnect(EndPoint remoteEP, AsyncCallback callback, object state)
		{
			if (remoteEP == null)
			{
				throw new ArgumentNullException("remoteEP");
			}

			IPEndPoint endPoint = remoteEP as IPEndPoint;
			if (endPoint == null)
			{
				throw new ProxySocketException("Unsupported protocol.", ProxySocketExceptionStatus.UnknownError);
			}

			EnsureNotDisposed();
			// Bypass rules are matched against the address text, because no host name is known on
			// this path.
			PrepareConnect(endPoint.Address.ToString(), endPoint.Port);

			_proxy.ReceiveBufferSize = _receiveBufferSize;
			_proxy.SendBufferSize = _sendBufferSize;

			return _proxy.BeginConnect(endPoint, callback, state);
		}

		/// <summary>
		/// Ends a pending asynchronous connection.
		/// </summary>
		/// <param name="asyncResult">An System.IAsyncResult that stores state information for this asynchronous operation.</param>
		public void EndConnect(IAsyncResult asyncResult)
		{
			_proxy.EndConnect(asyncResult);
			// The proxy layer may have made a new socket during connect, so the field is refreshed
			// here.
			_socket = _proxy.InnerSocket;
		}
	}
}
