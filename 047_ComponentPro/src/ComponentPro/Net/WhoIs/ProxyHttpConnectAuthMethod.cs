/*
 * Names three authentication schemes for an HTTP CONNECT proxy, numbered 0 to 2.
 */
namespace ComponentPro.Net.WhoIs
{
	public enum ProxyHttpConnectAuthMethod
	{
		Basic,
		Ntlm,
		Digest
	}
}
