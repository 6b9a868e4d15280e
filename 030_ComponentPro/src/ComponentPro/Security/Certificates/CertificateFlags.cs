/*
 * Declares the internal bit sets and result codes used in certificate handling: key-usage bits,
 * key import options, chain-policy switches, and the outcome of creating a chain engine. The first
 * three are [Flags] enums combined with bitwise OR. ChainEngineResult is a plain code with Error
 * at -1.
 */
using System;

namespace ComponentPro.Security.Certificates
{
    /// <summary>Key usage bits of a certificate.</summary>
    [Flags]
    internal enum KeyUsageFlags
    {
        /// <summary>
        /// DigitalSignature is the top bit of the first byte (128) and DecipherOnly the top bit of
        /// the second (32768), the same values as X509KeyUsageFlags.
        /// </summary>
        DigitalSignature = 128,
        NonRepudiation = 64,
        KeyEncipherment = 32,
        DataEncipherment = 16,
        KeyAgreement = 8,
        KeyCertSign = 4,
        CrlSign = 2,
        EncipherOnly = 1,
        DecipherOnly = 32768
    }

    /// <summary>Options used when importing keys.</summary>
    [Flags]
    internal enum KeySetFlags
    {
        Exportable = 1,
        UserProtected = 2,
        MachineKeySet = 32,
        UserKeySet = 4096
    }

    /// <summary>Flags used when building and verifying a certificate chain.</summary>
    [Flags]
    internal enum ChainPolicyFlags
    {
        None = 0,
        IgnoreNotTimeValid = 1,
        IgnoreCtlNotTimeValid = 2,
        IgnoreNotTimeNested = 4,
        /// <summary>
        /// The combination 1 | 2 | 4 of the three bits above.
        /// </summary>
        IgnoreAllNotTimeValid = 7,
        IgnoreInvalidBasicConstraints = 8,
        AllowUnknownCA = 16,
        IgnoreWrongUsage = 32,
        IgnoreInvalidPolicy = 128,
        IgnoreEndRevocationUnknown = 256,
        IgnoreCtlSignerRevocationUnknown = 512,
        IgnoreCARevocationUnknown = 1024,
        IgnoreRootRevocationUnknown = 2048,
        /// <summary>
        /// The union 256 + 512 + 1024 + 2048 of the four revocation-unknown bits.
        /// </summary>
        IgnoreAllRevocationUnknown = 3840,
        AllowTestRoot = 32768,
        TrustTestRoot = 16384,
        /// <summary>
        /// The revocation-check choices use bits 28 to 30, well apart from the ignore bits.
        /// </summary>
        RevocationCheckEndCert = 268435456,
        RevocationCheckChain = 536870912,
        RevocationCheckChainExcludeRoot = 1073741824
    }

    /// <summary>Result of creating a certificate chain engine.</summary>
    internal enum ChainEngineResult
    {
        Error = -1,
        Success = 0,
        PartialChain = 1,
        NotTrusted = 2
    }
}
