using ComponentPro.Net;

internal interface IClientCertificateSelector
{
	/// <summary>
	/// This receives the session and an issuers array, and returns a single c_QJ.
	/// </summary>
	Pkcs7CertChain SelectCertificate(TlsSocket session, byte[][] issuers);
}
