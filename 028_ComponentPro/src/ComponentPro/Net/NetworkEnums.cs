/*
 * Public enumerations for network security settings: the GSS-API mechanism, SSH session states,
 * how TLS/SSL is engaged, a bit set of TLS/SSL cipher suites and the record MAC algorithm. They
 * hold only declarations and no logic. Cipher suites are picked by OR-ing members together, and
 * Secure, Anonymous and All are ready-made unions of them.
 */
using System;

namespace ComponentPro.Net
{
    public enum GssApiMechanism
    {
        NTLM = 1,
        Kerberos = 2
    }
    public enum SecureShellSessionState
    {
        None = 0,
        Connecting,
        KeyExchange,
        /// <summary>
        /// Ready is set to 4, so 3 goes unused and the implicit Closed that follows becomes 5.
        /// </summary>
        Ready = 4,
        Closed,
    }
    public enum SecurityMode
    {
        None,
        Implicit,
        Explicit
    }
    /// <summary>
    /// Each suite owns one bit, so a set is tested with (set &amp; suite) != 0. The ordinary suites
    /// use bits 0 to 23 and the anonymous Diffie-Hellman suites use bits 58 to 62.
    /// </summary>
    [System.Flags]
    public enum TlsSslCipherSuite : long
    {
        None = 0x00L,
        RSA_EXPORT_WITH_RC4_40_MD5 = 0x01L,
        RSA_WITH_RC4_128_MD5 = 0x02L,
        RSA_WITH_RC4_128_SHA = 0x04L,
        RSA_EXPORT_WITH_RC2_CBC_40_MD5 = 0x08L,
        RSA_EXPORT_WITH_DES40_CBC_SHA = 0x10L,
        RSA_WITH_DES_CBC_SHA = 0x20L,
        RSA_WITH_3DES_EDE_CBC_SHA = 0x40L,
        RSA_EXPORT1024_WITH_DES_CBC_SHA = 0x80L,
        RSA_EXPORT1024_WITH_RC4_56_SHA = 0x100L,
        RSA_WITH_AES_128_CBC_SHA = 0x200L,
        RSA_WITH_AES_256_CBC_SHA = 0x400L,
        DHE_DSS_EXPORT_WITH_DES40_CBC_SHA = 0x800L,
        DHE_DSS_WITH_DES_CBC_SHA = 0x1000L,
        DHE_DSS_WITH_3DES_EDE_CBC_SHA = 0x2000L,
        DHE_DSS_WITH_AES_128_CBC_SHA = 0x4000L,
        DHE_DSS_WITH_AES_256_CBC_SHA = 0x8000L,
        DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA = 0x10000L,
        DHE_DSS_EXPORT1024_WITH_RC4_56_SHA = 0x20000L,
        DHE_DSS_WITH_RC4_128_SHA = 0x40000L,
        DHE_RSA_EXPORT_WITH_DES40_CBC_SHA = 0x80000L,
        DHE_RSA_WITH_DES_CBC_SHA = 0x100000L,
        DHE_RSA_WITH_3DES_EDE_CBC_SHA = 0x200000L,
        DHE_RSA_WITH_AES_128_CBC_SHA = 0x400000L,
        DHE_RSA_WITH_AES_256_CBC_SHA = 0x800000L,
        DH_anon_WITH_RC4_128_MD5 = unchecked((long)0x4000000000000000L),
        DH_anon_WITH_3DES_EDE_CBC_SHA = unchecked((long)0x2000000000000000L),
        DH_anon_WITH_DES_CBC_SHA = unchecked((long)0x1000000000000000L),
        DH_anon_EXPORT_WITH_RC4_40_MD5 = unchecked((long)0x800000000000000L),
        DH_anon_EXPORT_WITH_DES40_CBC_SHA = unchecked((long)0x400000000000000L),
        /// <summary>
        /// Secure unites 11 suites and leaves out every export, single-DES, MD5 and anonymous
        /// member.
        /// </summary>
        Secure = RSA_WITH_RC4_128_SHA | RSA_WITH_3DES_EDE_CBC_SHA | RSA_WITH_AES_128_CBC_SHA | RSA_WITH_AES_256_CBC_SHA | DHE_DSS_WITH_3DES_EDE_CBC_SHA | DHE_DSS_WITH_AES_128_CBC_SHA | DHE_DSS_WITH_AES_256_CBC_SHA | DHE_DSS_WITH_RC4_128_SHA | DHE_RSA_WITH_3DES_EDE_CBC_SHA | DHE_RSA_WITH_AES_128_CBC_SHA | DHE_RSA_WITH_AES_256_CBC_SHA,
        Anonymous = DH_anon_WITH_RC4_128_MD5 | DH_anon_WITH_3DES_EDE_CBC_SHA | DH_anon_WITH_DES_CBC_SHA | DH_anon_EXPORT_WITH_RC4_40_MD5 | DH_anon_EXPORT_WITH_DES40_CBC_SHA,
        /// <summary>
        /// 0x7FFFFFFF spans bits 0 to 30. It therefore covers every ordinary suite but none of the
        /// anonymous ones; for example All &amp; DH_anon_WITH_RC4_128_MD5 is 0.
        /// </summary>
        All = 0x7FFFFFFFL,
    }

    public enum TlsSslMacAlgorithm
    {
        None,
        MD5,
        SHA1
    }
}
