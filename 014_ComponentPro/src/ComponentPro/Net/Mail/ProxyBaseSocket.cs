extern alias network;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ProxyClient = network::ComponentPro.Net.ProxyClient;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// The proxy layer under ProxySocket, written from its callers: it connects directly or through a SOCKS4,
	/// SOCKS4a, SOCKS5 or HTTP CONNECT proxy by handing the connection to the Network unit's ProxyClient, and gives
	/// ProxySocket the connected socket.
	/// </summary>
	internal class ProxyBaseSocket
	{
		private readonly ProxyClient _client;
		private Socket _socket;
		private int _timeout;

		private ProxyBaseSocket(ProxyClient client)
		{
			_client = client;
		}

		/// <summary>
		/// Builds the layer for the settings; bypassProxy, or a settings object without a proxy type, gives a direct
		/// connection.
		/// </summary>
		public static ProxyBaseSocket Create(ProxySettings settings, int timeout, bool bypassProxy)
		{
			ProxyType type = bypassProxy ? ProxyType.None : settings.ProxyType;
			ProxyClient client;
			if (type == ProxyType.None)
			{
				client = new ProxyClient();
			}
			else
			{
				if (settings.Address == null || settings.Address.Trim().Length == 0)
				{
					throw new ProxySocketException("Hostname cannot be empty.", ProxySocketExceptionStatus.UnknownProxyHost);
				}
				// Both enum pairs hold the same members in the same order.
				client = new ProxyClient((network::ComponentPro.Net.ProxyType)type,
					(network::ComponentPro.Net.ProxyHttpConnectAuthMethod)settings.AuthMethod, settings.Address, settings.Port,
					settings.UserName, settings.Password, settings.Domain);
			}
			ProxyBaseSocket proxy = new ProxyBaseSocket(client);
			proxy.Timeout = timeout;
			return proxy;
		}

		/// <summary>
		/// Milliseconds; Int32.MaxValue, 0 or -1 wait without limit.
		/// </summary>
		public int Timeout
		{
			get { return _timeout; }
			set
			{
				_timeout = value;
				_client.Timeout = value == Int32.MaxValue ? -1 : value;
			}
		}

		public int SendBufferSize { get; set; }

		public int ReceiveBufferSize { get; set; }

		/// <summary>
		/// The connected socket, or null before a connection.
		/// </summary>
		public Socket InnerSocket
		{
			get { return _socket; }
		}

		/// <summary>
		/// Takes a socket that is already connected, with no proxy exchange on it.
		/// </summary>
		public void AttachSocket(Socket socket)
		{
			_socket = socket;
		}

		public IAsyncResult BeginConnect(IPEndPoint endPoint, AsyncCallback callback, object state)
		{
			return Start(() => _client.Connect(endPoint), callback, state);
		}

		public IAsyncResult BeginConnect(string serverName, int serverPort, AsyncCallback callback, object state)
		{
			return Start(() => _client.Connect(serverName, serverPort), callback, state);
		}

		public void EndConnect(IAsyncResult asyncResult)
		{
			Task task = (Task)asyncResult;
			try
			{
				task.Wait();
			}
			catch (AggregateException ex)
			{
				Exception inner = ex.InnerException;
				if (inner is SocketException)
				{
					throw new ProxySocketException(inner.Message, ProxySocketExceptionStatus.ConnectionFailed, inner);
				}
				throw inner;
			}
			_socket = _client.ClientSocket;
			if (SendBufferSize > 0)
			{
				_socket.SendBufferSize = SendBufferSize;
			}
			if (ReceiveBufferSize > 0)
			{
				_socket.ReceiveBufferSize = ReceiveBufferSize;
			}
		}

		/// <summary>
		/// Accepting through a proxy (SOCKS BIND) is not offered by the Network unit's ProxyClient.
		/// </summary>
		public IAsyncResult BeginAccept(AsyncCallback callback, object state)
		{
			throw new NotSupportedException("Accepting connections through ProxySocket is not supported.");
		}

		public void Close()
		{
			_client.Close();
			_socket = null;
		}

		private static IAsyncResult Start(Action connect, AsyncCallback callback, object state)
		{
			Task task = Task.Factory.StartNew(s => connect(), state);
			if (callback != null)
			{
				task.ContinueWith(t => callback(t));
			}
			return task;
		}
	}
}
