/*
 * Judges a certificate chain for a TlsSocket and host name, and returns a
 * TlsCertificateAcceptance, where Accept is 0.
 */
using ComponentPro.Net;

internal interface ICertificateVerifier
{
	TlsCertificateAcceptance VerifyCertificate(TlsSocket session, string hostName, Pkcs7CertChain certificate);
}
