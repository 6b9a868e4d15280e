using ComponentPro.Net;

internal interface ICertificateVerifier
{
	/// <summary>
	/// Accept is 0, and every other TlsCertificateAcceptance value is nonzero.
	/// </summary>
	TlsCertificateAcceptance VerifyCertificate(c_ZC session, string hostName, c_QJ certificate);
}
