using System;

namespace ComponentPro.Security.Certificates
{
    /// <summary>Status bits of a certificate verification; several may be combined.</summary>
    [Flags]
    public enum CertificateVerificationStatus : long
    {
        /// <summary>Certificate was rejected because was not valid.</summary>
        Expired = 0x00000001,
        /// <summary>Certificate was rejected because it is not properly nested.</summary>
        TimeNotNested = 0x00000002,
        /// <summary>Certificate was revoked.</summary>
        Revoked = 0x00000004,
        /// <summary>The signature does not match the subjectName or publicKey for the issuer.</summary>
        SignatureNotValid = 0x00000008,
        /// <summary>Certificate is not valid for the requested usage.</summary>
        WrongUsage = 0x00000010,
        /// <summary>The certificate does not chain to a trusted root.</summary>
        RootNotTrusted = 0x00000020,
        /// <summary>Unknown revocation status.</summary>
        UnknownRev = 0x00000040,
        /// <summary>Certificate had recursive cycles in the chain.</summary>
        CyclicChain = 0x00000080,
        /// <summary>Certificate had invalid extension.</summary>
        InvalidExtension = 0x00000100,
        /// <summary>Certificate had invalid policy constraints.</summary>
        InvalidPolicyConstraints = 0x00000200,
        /// <summary>Certificate had invalid minimum/maximum path length in basic constraints.</summary>
        InvalidBasicConstraints = 0x00000400,
        /// <summary>Unable to verify name constraints.</summary>
        InvalidNameConstraints = 0x00000800,
        /// <summary>One or more name constraints not supported.</summary>
        UnsupportedNameConstraint = 0x00001000,
        /// <summary>Directory name was not defined within the constraints.</summary>
        NotDefinedNameConstraint = 0x00002000,
        /// <summary>Directory name was not permitted by the constraints.</summary>
        NotPermittedNameConstraint = 0x00004000,
        /// <summary>Directory name was excluded by the constraints.</summary>
        ExcludedNameConstraint = 0x00008000,
        /// <summary>Certificate with an incomplete chain</summary>
        IncompleteChain = 0x00010000,
        /// <summary>Certificate Trust List (CTL) used to verify the certificate has expired.</summary>
        CtlTimeNotValid = 0x00020000,
        /// <summary>The CTL signature could not be verified.</summary>
        CtlSignatureNotValid = 0x00040000,
        /// <summary>The certificate was not valid for the specified cryptographic purpose or application use.</summary>
        CtlWrongUsage = 0x00080000,
        /// <summary>The revocation status could not be checked online.</summary>
        OfflineRev = 0x01000000,
        /// <summary>No issuance chain policy was specified.</summary>
        NoIssuanceChainPolicy = 0x02000000,
        /// <summary>Unknown error.</summary>
        UnknownError = 0x0000000100000000,
        /// <summary>Basic constraints path length exceeded.</summary>
        PathTooLong = 0x0000000200000000,
        /// <summary>Certificate had an unknown critical extension.</summary>
        UnknownCriticalExtension = 0x0000000400000000,
        /// <summary>The certificate chain is not valid.</summary>
        InvalidChain = 0x0000000800000000,
        /// <summary>The certificate authority is unknown.</summary>
        UnknownCA = 0x0000001000000000,
        /// <summary>CN in certificate doesn't match target host.</summary>
        CNNotMatch = 0x0000002000000000,
        /// <summary>The certificate authority is not trusted.</summary>
        CANotTrusted = 0x0000004000000000,
        /// <summary>The certificate is explicitly distrusted.</summary>
        ExplicitDistrust = 0x0000008000000000,
        /// <summary>The certificate is malformed.</summary>
        Malformed = 0x0000010000000000,
        /// <summary>More errors were found.</summary>
        MoreErrors = 0x0000020000000000,
        // the names program 120 (the FTP console client) reads the same statuses under
        UnknownCertificationAuthority = UnknownCA,
        UntrustedAuthority = CANotTrusted,
        NotVerified = RootNotTrusted,
        HostNameMismatch = CNNotMatch,
        VerificationFailure = UnknownError
    }
}
