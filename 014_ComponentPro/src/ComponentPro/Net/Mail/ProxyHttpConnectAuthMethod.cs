/*
 * Authentication schemes for HTTP CONNECT proxies; Basic is zero and so the default.
 */
namespace ComponentPro.Net.Mail
{
	public enum ProxyHttpConnectAuthMethod
	{
		Basic,
		Ntlm,
		Digest,
	}
}
