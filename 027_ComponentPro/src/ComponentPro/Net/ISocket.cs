using System.Net;
using System.Net.Sockets;

namespace ComponentPro.Net
{
	/// <summary>
	/// The socket the FTP unit (094) calls under readable names: it is this unit's c_SA (Send = c_UDB,
	/// Receive = c_WDB, Poll = c_ODB, Connect = c_QDB, Close = c_ZDB, Timeout = c_Q7A), reached through SocketAdapter.
	/// </summary>
	public interface ISocket
	{
		int Timeout { get; set; }
		EndPoint RemoteEndPoint { get; }
		EndPoint LocalEndPoint { get; }
		int Send(byte[] buffer, int offset, int count, SocketFlags flags);
		int Receive(byte[] buffer, int offset, int count, SocketFlags flags);
		bool Poll(int microSeconds, SelectMode mode);
		void Connect(string host, int port);
		void Close();
	}

	/// <summary>The socket factory of 094 (c_RA under its readable name).</summary>
	public interface ISocketFactory
	{
		ISocket CreateSocket();
	}

	internal class SocketAdapter : ISocket
	{
		readonly c_SA inner;

		public SocketAdapter(c_SA inner) { this.inner = inner; }

		public c_SA Inner { get { return inner; } }
		public int Timeout { get { return inner.c_Q7A; } set { inner.c_Q7A = value; } }
		public EndPoint RemoteEndPoint { get { return inner.c_DEB; } }
		public EndPoint LocalEndPoint { get { return inner.c_CEB; } }
		public int Send(byte[] buffer, int offset, int count, SocketFlags flags) { return inner.c_UDB(buffer, offset, count, flags); }
		public int Receive(byte[] buffer, int offset, int count, SocketFlags flags) { return inner.c_WDB(buffer, offset, count, flags); }
		public bool Poll(int microSeconds, SelectMode mode) { return inner.c_ODB(microSeconds, mode); }
		public void Connect(string host, int port) { inner.c_QDB(host, port); }
		public void Close() { inner.c_ZDB(); }
	}
}
