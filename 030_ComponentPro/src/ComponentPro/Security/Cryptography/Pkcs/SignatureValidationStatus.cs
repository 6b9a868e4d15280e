using System;

namespace ComponentPro.Security.Cryptography.Pkcs
{
    /// <summary>
    /// SignatureValidationStatus is set of internal status bits. OR-ed together to specify the status.
    /// </summary>
    [Flags]
    public enum SignatureValidationStatus : long
    {
        /// <summary>
        /// Signer's certificate is not valid or could not be found.
        /// </summary>
        CertificateNotValid = 0x01,
        /// <summary>
        /// Signer certificate retrieval attempt was made but failed because signer's certificate is not available.
        /// </summary>
        CertificateNotAvailable = 0x02,
        /// <summary>
        /// Digest algorithm is not supported.
        /// </summary>
        UnsupportedDigestAlgorithm = 0x04,
        /// <summary>
        /// Signature algorithm is not supported.
        /// </summary>
        UnsupportedSignatureAlgorithm = 0x08,
        /// <summary>
        /// Signature check returned an invalid signature. 
        /// </summary>
        InvalidSignature = 0x10,
        /// <summary>
        /// Key usage of the signer certificate is not valid.
        /// </summary>
        InvalidKeyUsage = 0x20,
        /// <summary>
        /// The content type does not match the expected content type.
        /// </summary>
        ContentTypeMismatch = 0x40,
    }

    /// <summary>
    /// Checks to be skipped during signature validation.
    /// </summary>
    [Flags]
    internal enum SignatureCheckFlags : long
    {
        /// <summary>
        /// Each bit skips one check, and the bits combine with OR. For example, 0x05 skips both the
        /// certificate and the digest check.
        /// </summary>
        SkipCertificateCheck = 0x01,
        SkipKeyUsageCheck = 0x02,
        SkipDigestCheck = 0x04,
        SkipSignatureCheck = 0x08,
    }
}
