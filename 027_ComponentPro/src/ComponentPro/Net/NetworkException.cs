using System;

namespace ComponentPro.Net
{
	public enum NetworkExceptionStatus
	{
		UnknownError,
		OperationFailed,
		ProtocolError,
		ConnectionClosed,
		// read by the FTP and mail clients' exceptions
		ConnectionFailed,
		SocketError,
		UnknownHost,
		OperationAborted,
		OperationCancelled,
		Success,
		InvalidResponse,
		Timeout,
		AsyncError,
		Failure,
	}

	/// <summary>
	/// Base of the network errors: a status and, for protocol errors, the protocol's code and message.
	/// </summary>
	[Serializable]
	public class NetworkException : Exception
	{
		public NetworkException(string message) : this(message, null) { }

		public NetworkException(string message, Exception innerException) : base(message, innerException)
		{
			Status = NetworkExceptionStatus.UnknownError;
		}

		public NetworkExceptionStatus Status { get; protected set; }

		public string ProtocolCode { get; protected set; }

		public string ProtocolMessage { get; protected set; }
	}
}
