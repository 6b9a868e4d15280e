/*
 * Picks the proxy protocol; an unset field defaults to None, which is 0.
 */
namespace ComponentPro.Net.WhoIs
{
	public enum ProxyType
	{
		None,
		Socks4,
		Socks4A,
		Socks5,
		HttpConnect
	}
}
