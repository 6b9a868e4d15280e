/*
 * Public enums naming certificate hash algorithms and PKCS signature validation results.
 */
using System;

namespace ComponentPro.Security.Certificates
{
    public enum HashAlgorithmType
    {
        /// <summary>
        /// Unsupported is -1, outside the 0 to 4 range of real algorithms, and 3 is left unused.
        /// </summary>
        Unsupported = -1,
        MD5 = 0,
        SHA1 = 1,
        MD5SHA1 = 2,
        SHA256 = 4,
    }
}

namespace ComponentPro.Security.Cryptography.Pkcs
{
    /// <summary>
    /// Each failure has its own bit, so a single result can report several failures at once.
    /// </summary>
    [System.Flags]
    public enum SignatureValidationStatus : long
    {
        CertificateNotValid = 0x1L,
        CertificateNotAvailable = 0x2L,
        UnsupportedDigestAlgorithm = 0x4L,
        UnsupportedSignatureAlgorithm = 0x8L,
        InvalidSignature = 0x10L,
        InvalidKeyUsage = 0x20L,
        ContentTypeMismatch = 0x40L,
    }
}
