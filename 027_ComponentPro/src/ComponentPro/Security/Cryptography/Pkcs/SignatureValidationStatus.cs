/*
 * Public 64-bit flag set of signature validation problems; each problem holds its own bit, so
 * several can be reported in one value.
 */
using System;

namespace ComponentPro.Security.Cryptography.Pkcs
{
	[Flags]
	public enum SignatureValidationStatus : long
	{
		CertificateNotValid = 1L,
		CertificateNotAvailable = 2L,
		UnsupportedDigestAlgorithm = 4L,
		UnsupportedSignatureAlgorithm = 8L,
		InvalidSignature = 16L,
		InvalidKeyUsage = 32L,
		ContentTypeMismatch = 64L
	}
}
