using ComponentPro.Net;

internal interface IClientCertificateSelector
{
	/// <summary>
	/// This receives the session and an issuers array, and returns a single certificate chain.
	/// </summary>
	Pkcs7CertChain SelectCertificate(TlsSocket session, byte[][] issuers);
}
