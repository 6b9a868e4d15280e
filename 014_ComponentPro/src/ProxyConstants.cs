/// <summary>
/// Defines constants shared by various classes.
/// </summary>
internal class ProxyConstants
{
	/// <summary>
	/// The control socket is not connected. Connect the control sockat first.
	/// </summary>
	public const string ControlSocketNotConnected = "Control socket is not connected.";
	/// <summary>
	/// The socket is not connected.
	/// </summary>
	public const string SocketNotConnected = "Socket is not connected.";
	/// <summary>
	/// Unsupported protocol.
	/// </summary>
	public const string UnsupportedProtocol = "Unsupported protocol.";
	/// <summary>
	/// Socket is already connected.
	/// </summary>
	public const string SocketAlreadyConnected = "Socket is already connected.";
	/// <summary>
	/// Operation is not allowed in the current state.
	/// </summary>
	public const string OperationNotAllowed = "Operation is not allowed in the current state.";
	/// <summary>
	/// Unable to resolve hostname.
	/// </summary>
	public const string UnableToResolveHostName = "Unable to resolve hostname.";
	/// <summary>
	/// A socket of a same socket type and settings must be used as a control sockat.
	/// </summary>
	public const string ControlSocketMismatch = "A socket of a same socket type and settings must be used as a control sockat.";
	/// <summary>
	/// Only stream sockets are supported.
	/// </summary>
	public const string OnlyStreamSockets = "Only stream sockets are supported.";
	/// <summary>
	/// Non-blocking sockets are not supported.
	/// </summary>
	public const string NonBlockingNotSupported = "Non-blocking sockets are not supported.";
	/// <summary>
	/// Only TCP sockets are supported.
	/// </summary>
	public const string OnlyTcpSockets = "Only TCP sockets are supported.";
	/// <summary>
	/// Unsupported address family.
	/// </summary>
	public const string UnsupportedAddressFamily = "Unsupported address family.";
	/// <summary>
	/// Socks4/Socks5 does not support IPv6 protocol.
	/// </summary>
	public const string IPv6NotSupported = "Socks4/Socks5 does not support IPv6 protocol.";
	/// <summary>
	/// Socks4 request failed with the specified code.
	/// </summary>
	public const string Socks4RequestFailed = "Socks4 request failed with code {0}.";
	/// <summary>
	/// Messages from here down to the HTTP ones describe SOCKS v5 reply codes and negotiation
	/// failures; none of the shown code raises them, so their wording is the only contract.
	/// </summary>
	public const string GeneralServerFailure = "General server failure.";
	public const string ConnectionNotAllowed = "Connection not allowed by ruleset.";
	public const string NetworkUnreachable = "Network unreachable.";
	public const string HostUnreachable = "Host unreachable.";
	public const string ConnectionRefused = "Connection refused.";
	public const string TtlExpired = "TTL expired.";
	public const string CommandNotSupported = "Command not supported.";
	public const string AddressTypeNotSupported = "Address type not supported.";
	public const string UnknownError = "Unknown error.";
	/// <summary>
	/// A SOCKS v5 reply can carry a domain name where this code only handles an IPv4 bound address.
	/// </summary>
	public const string DomainNameReturned = "Server returned domain name, but IPv4 address was expected.";
	public const string IPv6AddressReturned = "Server returned IPv6 address, which is not supported yet.";
	public const string UnknownAddressType = "Unknown address type.";
	public const string InvalidSocks5Response = "Invalid Socks5 response.";
	public const string AuthenticationFailed = "Authentication failed.";
	public const string NoAcceptableAuthenticationMethod = "No acceptable authentication method found.";
	public const string Socks5NotSupported = "Socks5 not supported by the Socks server.";
	/// <summary>
	/// Used where an operation such as listening through a proxy has no meaning for a CONNECT
	/// tunnel.
	/// </summary>
	public const string MethodNotSupportedByHttpProxy = "This method is not supported by a HTTP proxy.";
	/// <summary>
	/// Invalid HTTP response.
	/// </summary>
	public const string InvalidHttpResponse = "Invalid HTTP response.";
	/// <summary>
	/// Error code returned by a HTTP proxy.
	/// </summary>
	public const string HttpProxyError = "Error {1} returned by a HTTP proxy ({0}).";
	/// <summary>
	/// An incomplete block of data was sent.
	/// </summary>
	public const string IncompleteBlockSent = "An incomplete block of data was sent.";
	/// <summary>
	/// Kept alongside IncompleteBlockSent; a blocking send that stalls raises IncompleteBlockSent
	/// instead of this message.
	/// </summary>
	public const string OperationTimedOut = "An operation timed out.";
}
