/*
 * Lists thirteen status codes, numbered 0 through 12, that describe why a proxy socket operation
 * failed.
 */
namespace ComponentPro.Net.WhoIs
{
	public enum ProxySocketExceptionStatus
	{
		ConnectionFailed,
		ConnectionClosed,
		SocketError,
		UnknownHost,
		ProtocolError,
		UnknownProxyHost,
		ReceiveFailure,
		UnknownError,
		InvalidResponse,
		AsyncError,
		NotConnected,
		SendRetryTimeout,
		/// <summary>
		/// Timeout is 12; adding values after it keeps the existing numbers unchanged.
		/// </summary>
		Timeout
	}
}
