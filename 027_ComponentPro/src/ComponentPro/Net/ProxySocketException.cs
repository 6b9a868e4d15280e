using System;
using System.Net.Sockets;

namespace ComponentPro.Net
{
	/// <summary>
	/// The error of a proxy socket: a status, and the proxy's or the socket's error code.
	/// </summary>
	[Serializable]
	public class ProxySocketException : Exception
	{
		private readonly ProxySocketExceptionStatus status;
		private readonly int errorCode;

		public ProxySocketException(string message, ProxySocketExceptionStatus status) : this(message, status, 0, null) { }

		public ProxySocketException(string message, ProxySocketExceptionStatus status, Exception innerException) : this(message, status, 0, innerException) { }

		public ProxySocketException(string message, ProxySocketExceptionStatus status, int errorCode) : this(message, status, errorCode, null) { }

		public ProxySocketException(string message, ProxySocketExceptionStatus status, int errorCode, Exception innerException)
			: base(message, innerException)
		{
			this.status = status;
			this.errorCode = errorCode;
		}

		public ProxySocketException(SocketException socketException) : this(socketException, ProxySocketExceptionStatus.SocketError) { }

		public ProxySocketException(SocketException socketException, ProxySocketExceptionStatus status)
			: this(socketException.Message, status, socketException.ErrorCode, socketException) { }

		public ProxySocketExceptionStatus Status
		{
			get { return status; }
		}

		public int ErrorCode
		{
			get { return errorCode; }
		}
	}
}
