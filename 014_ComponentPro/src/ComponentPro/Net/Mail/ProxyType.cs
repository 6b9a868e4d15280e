namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Specifies the proxy server type.
	/// </summary>
	public enum ProxyType
	{
		/// <summary>
		/// None is 0, the default value of this type.
		/// </summary>
		None,
		Socks4,
		Socks4A,
		Socks5,
		HttpConnect,
	}
}
