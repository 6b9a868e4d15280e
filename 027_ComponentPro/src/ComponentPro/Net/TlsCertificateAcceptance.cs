/*
 * Accept is 0, two local failures are negative, and the rest use the TLS alert description codes.
 */
namespace ComponentPro.Net
{
	internal enum TlsCertificateAcceptance
	{
		Accept,
		CommonNameMismatch = -1,
		RevocationCheckFailed = -2,
		Bad = 42,
		Unsupported = 43,
		Revoked = 44,
		Expired = 45,
		UnknownAuthority = 48,
		Other = 46
	}
}
