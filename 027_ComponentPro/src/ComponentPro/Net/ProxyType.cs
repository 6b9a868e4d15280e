namespace ComponentPro.Net
{
	/// <summary>
	/// Specifies the proxy server type. None is 0, the default value of this type.
	/// </summary>
	public enum ProxyType
	{
		None,
		Socks4,
		Socks4A,
		Socks5,
		HttpConnect,
	}

	/// <summary>
	/// The HTTP CONNECT proxy authentication method. Basic is 0, the default value of this type.
	/// </summary>
	public enum ProxyHttpConnectAuthMethod
	{
		Basic,
		Ntlm,
		Digest,
		// the FTP unit's proxies ask for any method the proxy offers (094's FtpProxy); the HTTP CONNECT socket sends Basic
		Any,
	}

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
		Timeout
	}
}
