/// <summary>
/// Holds the exception message strings used by the proxy socket classes. Socks4RequestFailed is a
/// composite format string: its {0} is filled with the SOCKS4 reply code through string.Format.
/// HttpProxyError also takes two arguments, and the second one appears first in its text. The
/// Socks4 code throws SocksIPv6NotSupported whenever an endpoint is not IPv4, and throws
/// UnableToResolveHostname when a DNS lookup fails. The values are const, so the compiler copies
/// them into each place that uses them, and changing one needs a rebuild of those callers.
/// </summary>
internal class ProxyMessages {
    public const string ControlSocketNotConnected = "Control socket is not connected.";
    public const string SocketNotConnected = "Socket is not connected.";
    public const string UnsupportedProtocol = "Unsupported protocol.";
    public const string SocketAlreadyConnected = "Socket is already connected.";
    public const string OperationNotAllowed = "Operation is not allowed in the current state.";
    public const string UnableToResolveHostname = "Unable to resolve hostname.";
    public const string ControlSocketMismatch = "A socket of a same socket type and settings must be used as a control sockat.";
    public const string OnlyStreamSockets = "Only stream sockets are supported.";
    public const string NonBlockingNotSupported = "Non-blocking sockets are not supported.";
    public const string OnlyTcpSockets = "Only TCP sockets are supported.";
    public const string UnsupportedAddressFamily = "Unsupported address family.";
    public const string SocksIPv6NotSupported = "Socks4/Socks5 does not support IPv6 protocol.";
    public const string Socks4RequestFailed = "Socks4 request failed with code {0}.";
    public const string GeneralServerFailure = "General server failure.";
    public const string ConnectionNotAllowed = "Connection not allowed by ruleset.";
    public const string NetworkUnreachable = "Network unreachable.";
    public const string HostUnreachable = "Host unreachable.";
    public const string ConnectionRefused = "Connection refused.";
    public const string TtlExpired = "TTL expired.";
    public const string CommandNotSupported = "Command not supported.";
    public const string AddressTypeNotSupported = "Address type not supported.";
    public const string UnknownError = "Unknown error.";
    public const string UnexpectedDomainName = "Server returned domain name, but IPv4 address was expected.";
    public const string UnexpectedIPv6Address = "Server returned IPv6 address, which is not supported yet.";
    public const string UnknownAddressType = "Unknown address type.";
    public const string InvalidSocks5Response = "Invalid Socks5 response.";
    public const string AuthenticationFailed = "Authentication failed.";
    public const string NoAcceptableAuthMethod = "No acceptable authentication method found.";
    public const string Socks5NotSupported = "Socks5 not supported by the Socks server.";
    public const string HttpProxyMethodNotSupported = "This method is not supported by a HTTP proxy.";
    public const string InvalidHttpResponse = "Invalid HTTP response.";
    public const string HttpProxyError = "Error {1} returned by a HTTP proxy ({0}).";
    public const string IncompleteBlockSent = "An incomplete block of data was sent.";
    public const string OperationTimedOut = "An operation timed out.";
}
