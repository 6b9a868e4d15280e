/*
 * Runs the client side of a Socks v4 exchange over the asynchronous operation model of
 * ProxyBaseSocket: a BeginConnect or BeginListen call records the destination, then a chain of
 * callbacks resolves the proxy host and, when resolution is local, the destination host, connects
 * to the proxy, sends one request and reads one 8-byte reply. Every callback catches its own
 * exceptions and passes them to SetError followed by Complete, so failures reach the caller
 * through the async result rather than being thrown on a thread-pool thread. The two subclasses
 * differ only in whether destination names are resolved locally or sent to the proxy.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ComponentPro.Net.Mail;

/// <summary>
/// Implements the control socket logic for Socks v4.
/// </summary>
internal abstract class Socks4ControlSocketBase : ProxyBaseSocket
{
	/// <summary>
	/// End point taken from the last successful reply; BeginListen reads it from the control socket
	/// to build the listen request.
	/// </summary>
	private IPEndPoint _boundEndPoint;
	/// <summary>
	/// When true, a destination host name is placed in the request for the proxy to resolve; when
	/// false it is resolved here and only its IPv4 address is sent.
	/// </summary>
	private bool _remoteResolve;
	private byte _command;

	/// <summary>
	/// SendRequest writes this value low byte first, so it goes out as the address bytes 0, 0, 0,
	/// 1; it is the value used whenever the request carries a host name.
	/// </summary>
	private long _destinationAddress = 16777216;
	private int _destinationPort;
	string _destinationHost;

	public Socks4ControlSocketBase(bool remoteResolve)
	{
		_remoteResolve = remoteResolve;
	}

	/// <summary>
	/// Synchronous failures are wrapped and thrown; later failures end up in the async result.
	/// </summary>
	public override IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
	{
		if (_destinationHost != null)
		{
			throw new ArgumentNullException("serverName");
		}

		_command = 1;
		_destinationAddress = 16777216;
		_destinationPort = serverPort;
		_destinationHost = serverName;

		BeginOperation("Connect", callback, state);

		try
		{
			IPEndPoint proxyEndPoint = ProxySocket.ToEndPoint(ProxyHost, ProxyPort);
			if (proxyEndPoint != null)
			{
				// Local resolution: the proxy end point travels as the DNS state so
				// OnDestinationResolved can connect to it afterwards.
				if (_remoteResolve == false)
				{
					serverName = ProxySocket.ToAsciiHostName(serverName);

					Dns.BeginGetHostEntry(serverName, new AsyncCallback(OnDestinationResolved), proxyEndPoint);
				}
				else
				{
					AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
					InnerSocket.BeginConnect(proxyEndPoint, new AsyncCallback(OnConnected), null);
				}
			}
			else
			{
				// The proxy host is not numeric, so it is resolved first; OnProxyResolved then
				// decides whether the destination also needs resolving.
				string proxyHost = ProxyHost;
				proxyHost = ProxySocket.ToAsciiHostName(proxyHost);

				Dns.BeginGetHostEntry(proxyHost, new AsyncCallback(OnProxyResolved), null);
			}

			return AsyncResult;
		}
		catch (Exception ex)
		{
			throw WrapException(ex);
		}
	}

	/// <summary>
	/// Only IPv4 destinations fit the four-byte address field of the request.
	/// </summary>
	public override IAsyncResult BeginConnect(IPEndPoint remoteEndPoint, AsyncCallback callback, object state)
	{
		if (remoteEndPoint.AddressFamily != AddressFamily.InterNetwork)
		{
			throw new NotSupportedException("Socks4/Socks5 does not support IPv6 protocol.");
		}

		_command = 1;
		_destinationAddress = ProxySocket.AddressToLong(remoteEndPoint.Address);
		_destinationPort = remoteEndPoint.Port;
		_destinationHost = null;

		BeginOperation("Connect", callback, state);

		try
		{
			IPEndPoint proxyEndPoint = ProxySocket.ToEndPoint(ProxyHost, ProxyPort);
			if (proxyEndPoint != null)
			{
				AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
				InnerSocket.BeginConnect(proxyEndPoint, new AsyncCallback(OnConnected), null);
			}
			else
			{
				string proxyHost = ProxyHost;
				proxyHost = ProxySocket.ToAsciiHostName(proxyHost);

				Dns.BeginGetHostEntry(proxyHost, new AsyncCallback(OnProxyResolved), null);
			}

			return AsyncResult;
		}
		catch (Exception ex)
		{
			throw WrapException(ex);
		}
	}

	public override IAsyncResult BeginListen(ProxyBaseSocket controlSocket, AsyncCallback callback, object state)
	{
		Socks4ControlSocketBase control = (Socks4ControlSocketBase) controlSocket;

		if (control._boundEndPoint.AddressFamily != AddressFamily.InterNetwork)
		{
			throw new NotSupportedException("Socks4/Socks5 does not support IPv6 protocol.");
		}

		long address = ProxySocket.AddressToLong(control._boundEndPoint.Address);

		if ((address & 0xffffff) != 0)
		{
			_command = 2;
			_destinationAddress = address;
			_destinationPort = control._boundEndPoint.Port;
			_destinationHost = null;

		}
		else
		{
			_command = 2;
			_destinationAddress = 16777216;
			_destinationPort = control._boundEndPoint.Port;
			_destinationHost = control._destinationHost;
		}

		BeginOperation("Listen", callback, state);

		try
		{
			// The listen socket connects to the same proxy end point the control socket is already
			// connected to.
			IPEndPoint proxyEndPoint = (IPEndPoint) controlSocket.InnerSocket.RemoteEndPoint;

			AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
			InnerSocket.BeginConnect(proxyEndPoint, new AsyncCallback(OnConnected), null);

			return AsyncResult;
		}
		catch (Exception ex)
		{
			throw WrapException(ex);
		}
	}

	/// <summary>
	/// Used after a listen request has succeeded: it waits for the second reply on the same already
	/// connected socket, with no new request sent.
	/// </summary>
	public override IAsyncResult BeginAccept(AsyncCallback callback, object state)
	{
		BeginOperation("Accept", callback, state);

		try
		{
			BeginReceiveReply();

			return AsyncResult;
		}
		catch (Exception ex)
		{
			throw WrapException(ex);
		}
	}

	void OnProxyResolved(IAsyncResult asyncResult)
	{
		try
		{
			IPHostEntry proxyEntry;

			try
			{
				proxyEntry = Dns.EndGetHostEntry(asyncResult);
			}
			catch (SocketException ex)
			{
				throw new ProxySocketException("Unable to resolve hostname.", ProxySocketExceptionStatus.UnknownProxyHost, ex);
			}

			IPEndPoint proxyEndPoint = ProxySocket.ToEndPoint(proxyEntry, ProxyPort);

			// The destination is resolved only after the proxy so that both end points are known
			// before connecting.
			if (_remoteResolve == false && _destinationHost != null)
			{
				try
				{
					string host = _destinationHost;
					host = ProxySocket.ToAsciiHostName(host);

					Dns.BeginGetHostEntry(host, new AsyncCallback(OnDestinationResolved), proxyEndPoint);
				}
				catch (SocketException ex)
				{
					throw new ProxySocketException("Unable to resolve hostname.", ProxySocketExceptionStatus.UnknownHost, ex);
				}
			}
			else
			{
				AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
				InnerSocket.BeginConnect(proxyEndPoint, new AsyncCallback(OnConnected), null);

			}
		}
		catch (Exception ex)
		{
			SetError(ex);
			Complete();
		}
	}

	void OnDestinationResolved(IAsyncResult asyncResult)
	{
		try
		{
			IPEndPoint proxyEndPoint = (IPEndPoint) asyncResult.AsyncState;
			IPHostEntry destinationEntry;

			try
			{
				destinationEntry = Dns.EndGetHostEntry(asyncResult);
			}
			catch (SocketException ex)
			{
				throw new ProxySocketException("Unable to resolve hostname.", ProxySocketExceptionStatus.UnknownHost, ex);
			}

			// ToEndPoint prefers an IPv4 entry, so this check fails only when the host has no IPv4
			// address; only the address is used, not the port given here.
			IPEndPoint destinationEndPoint = ProxySocket.ToEndPoint(destinationEntry, 1);
			if (destinationEndPoint.AddressFamily != AddressFamily.InterNetwork)
			{
				throw new NotSupportedException("Socks4/Socks5 does not support IPv6 protocol.");
			}

			_destinationAddress = ProxySocket.AddressToLong(destinationEndPoint.Address);
			_destinationHost = null;

			AttachSocket(CreateSocket(proxyEndPoint.AddressFamily), true);
			InnerSocket.BeginConnect(proxyEndPoint, new AsyncCallback(OnConnected), null);
		}
		catch (Exception ex)
		{
			SetError(ex);
			Complete();
		}
	}

	void OnConnected(IAsyncResult asyncResult)
	{
		try
		{
			try
			{
				InnerSocket.EndConnect(asyncResult);
			}
			catch (Exception ex)
			{
				throw new ProxySocketException(ex.Message, ProxySocketExceptionStatus.ConnectionFailed, ex);
			}

			// The request is sent synchronously, then the reply is awaited asynchronously.
			SendRequest();
			BeginReceiveReply();
		}
		catch (Exception ex)
		{
			SetError(ex);
			Complete();
		}
	}

	void SendRequest()
	{
		// Eight fixed bytes plus the user name and its zero terminator; a host name adds its
		// length plus its own terminator. With user "ab" and host "x.org": 9 + 2 + 6 = 17 bytes,
		// user at 8–9, zero at 10, host at 11–15, zero at 16, and the zeros come from the new
		// array.
		int length = 9 + UserName.Length;
		if (_destinationHost != null)
		{
			length += _destinationHost.Length + 1;
		}

		byte[] request = new byte[length];
		request[0] = 4;
		request[1] = _command;
		// Port is written high byte first.
		request[2] = (byte) (_destinationPort >> 8);
		request[3] = (byte) (_destinationPort & 0xff);
		request[4] = (byte) (_destinationAddress & 0xff);
		request[5] = (byte) ((_destinationAddress >> 8) & 0xff);
		request[6] = (byte) ((_destinationAddress >> 16) & 0xff);
		request[7] = (byte) ((_destinationAddress >> 24) & 0xff);

		TextEncoding.GetBytes(UserName, 0, UserName.Length, request, 8);
		if (_destinationHost != null)
		{
			TextEncoding.GetBytes(_destinationHost, 0, _destinationHost.Length, request, UserName.Length + 9);
		}

		InnerSocket.Send(request);
	}

	void BeginReceiveReply()
	{
		byte[] reply = new byte[8];
		InnerSocket.BeginReceive(reply, 0, 8, SocketFlags.None, new AsyncCallback(OnReplyReceived), reply);
	}

	void OnReplyReceived(IAsyncResult asyncResult)
	{
		try
		{
			byte[] reply = (byte[]) asyncResult.AsyncState;
			int received = InnerSocket.EndReceive(asyncResult);

			// The first asynchronous read may return fewer than 8 bytes, so the rest is read
			// synchronously, polling every millisecond until data arrives; a zero-byte read means
			// the proxy closed the connection.
			while (received < 8)
			{
				while (Available == 0 && !InnerSocket.Poll(0, SelectMode.SelectRead))
				{
					Thread.Sleep(1);
				}

				int count = InnerSocket.Receive(reply, received, 8 - received, SocketFlags.None);
				if (count == 0)
				{
					throw new ProxySocketException("Connection closed by the proxy before the full reply was received.", ProxySocketExceptionStatus.ConnectionFailed, null);
				}

				received += count;
			}

			// Any status byte other than 90 is raised as a protocol error carrying that byte.
			if (reply[1] != 90)
			{
				throw new ProxySocketException("Socks4 request failed with code " + reply[1] + ".", ProxySocketExceptionStatus.ProtocolError, reply[1]);
			}

			_boundEndPoint = ParseEndPoint(reply, 2);
			SetEndPoint(_boundEndPoint);
		}
		catch (Exception ex)
		{
			SetError(ex);
		}
		finally
		{
			// Complete runs on both success and failure, so the operation always finishes.
			Complete();
		}
	}

	IPEndPoint ParseEndPoint(byte[] buffer, int offset)
	{
		// Reply bytes are port high and low, then four address bytes; the long is built with the
		// first address byte lowest, so bytes 10, 0, 0, 5 become the address 10.0.0.5.
		int port = (buffer[offset] << 8) + buffer[offset + 1];
		long address = (((uint)buffer[offset + 5]) << 24) + (buffer[offset + 4] << 16) + (buffer[offset + 3] << 8) + buffer[offset + 2];

		// A zero address or port in the reply falls back to the destination sent in the request.
		if (address == 0)
		{
			address = _destinationAddress;
		}

		if (port == 0)
		{
			port = _destinationPort;
		}

		return new IPEndPoint(address, port);
	}
}

/// <summary>
/// Implements the control socket logic for Socks v4.
/// </summary>
internal class Socks4ControlSocket : Socks4ControlSocketBase
{
	/// <summary>
	/// Initializes a new instance of the Socks4ControlSocket class. 
	/// </summary>
	public Socks4ControlSocket() : base(false)
	{
	}
}

/// <summary>
/// Implements the control socket logic for Socks 4a.
/// </summary>
internal class Socks4aControlSocket : Socks4ControlSocketBase
{
	/// <summary>
	/// Initializes a new instance of the Socks4aControlSocket class. 
	/// </summary>
	public Socks4aControlSocket() : base(true)
	{
	}
}
