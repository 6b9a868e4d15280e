/*
 * Gathers the internal enums and one struct that describe TLS/SSL socket work. They cover
 * wire-level codes from the TLS record and handshake protocols, bit masks for cipher suites,
 * versions and options, and state values for sockets, sessions, reads, handshakes and asynchronous
 * operations. Wire enums are byte-backed or carry the protocol's own numbers, so a member casts to
 * or from the value sent on the network. The [Flags] enums are combined with bitwise OR; the
 * others name one state at a time.
 */
using System;

internal enum CipherAlgorithm
{
    None = 0,
    RC4 = 1,
    RC2 = 2,
    DES = 3,
    TripleDES = 4,
    AES = 5,
}

internal enum SocketState
{
    Invalid = -1,
    Created = 0,
    Connecting = 1,
    Connected = 2,
    Closed = 3,
}

internal enum MacAlgorithm
{
    None = 0,
    MD5 = 1,
    SHA1 = 2,
}

internal enum CompressionMethod
{
    Null = 0,
}

internal enum ConnectionEnd
{
    Client = 0,
    Server = 1,
}

internal enum KeyExchangeAlgorithm
{
    None = 0,
    Rsa = 1,
    DiffieHellmanRsa = 2,
    DiffieHellmanDss = 3,
    DiffieHellmanAnonymous = 4,
}

internal enum ServerKeySignature
{
    Anonymous = 0,
    Rsa = 1,
    Dsa = 2,
    RsaExport = 3,
}

/// <summary>ASN.1 tags.</summary>
internal enum Asn1Tag
{
    /// <summary>
    /// The four negative members mark tag classes or a wildcard. They cannot clash with the
    /// universal tag numbers here, which are all positive.
    /// </summary>
    Private = -4,
    Application = -3,
    ContextSpecific = -2,
    Any = -1,
    Boolean = 1,
    Integer = 2,
    BitString = 3,
    OctetString = 4,
    Null = 5,
    ObjectIdentifier = 6,
    Enumerated = 10,
    Sequence = 16,
    Set = 17,
    PrintableString = 19,
    T61String = 20,
    IA5String = 22,
    UtcTime = 23,
    GeneralizedTime = 24,
    GraphicString = 25,
    VisibleString = 26,
    GeneralString = 27,
    UniversalString = 28,
    BmpString = 30,
    /// <summary>
    /// Listed last but numbered 12, its universal tag, so member order does not follow value.
    /// </summary>
    Utf8String = 12,
}

/// <summary>Sets of cipher suites.</summary>
[Flags]
internal enum CipherSuites : long
{
    None = 0L,
    /// <summary>
    /// Each suite owns one bit. The names match CipherSuiteId, which holds the wire code instead.
    /// </summary>
    RSA_WITH_NULL_MD5 = 1L,
    RSA_WITH_RC4_128_MD5 = 2L,
    RSA_WITH_RC4_128_SHA = 4L,
    RSA_EXPORT_WITH_RC2_CBC_40_MD5 = 8L,
    RSA_EXPORT_WITH_DES40_CBC_SHA = 16L,
    RSA_WITH_DES_CBC_SHA = 32L,
    RSA_WITH_3DES_EDE_CBC_SHA = 64L,
    RSA_WITH_AES_128_CBC_SHA = 128L,
    RSA_WITH_AES_256_CBC_SHA = 256L,
    RSA_EXPORT1024_WITH_DES_CBC_SHA = 512L,
    RSA_EXPORT1024_WITH_RC4_56_SHA = 1024L,
    DHE_RSA_EXPORT_WITH_DES40_CBC_SHA = 2048L,
    DHE_RSA_WITH_DES_CBC_SHA = 4096L,
    DHE_RSA_WITH_3DES_EDE_CBC_SHA = 8192L,
    DHE_RSA_WITH_AES_128_CBC_SHA = 16384L,
    DHE_RSA_WITH_AES_256_CBC_SHA = 32768L,
    DHE_DSS_EXPORT_WITH_DES40_CBC_SHA = 65536L,
    DHE_DSS_WITH_DES_CBC_SHA = 131072L,
    DHE_DSS_WITH_3DES_EDE_CBC_SHA = 262144L,
    DHE_DSS_WITH_AES_128_CBC_SHA = 524288L,
    DHE_DSS_WITH_AES_256_CBC_SHA = 1048576L,
    DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA = 2097152L,
    DHE_DSS_EXPORT1024_WITH_RC4_56_SHA = 4194304L,
    DHE_DSS_WITH_RC4_128_SHA = 8388608L,
    /// <summary>
    /// The anonymous suites use bits 58 to 62, far above the other suites at bits 0 to 23.
    /// </summary>
    DH_anon_EXPORT_WITH_RC4_40_MD5 = 4611686018427387904L,
    DH_anon_WITH_RC4_128_MD5 = 2305843009213693952L,
    DH_anon_EXPORT_WITH_DES40_CBC_SHA = 1152921504606846976L,
    DH_anon_WITH_DES_CBC_SHA = 576460752303423488L,
    DH_anon_WITH_3DES_EDE_CBC_SHA = 288230376151711744L,
    Default = 15001156L,
    /// <summary>
    /// Equals 31 × 2^58, the union of the five DH_anon bits.
    /// </summary>
    Anonymous = 8935141660703064064L,
    /// <summary>
    /// The value 2^31 − 1 sets bits 0 to 30, which covers every non-anonymous suite but none of the
    /// DH_anon ones.
    /// </summary>
    All = 2147483647L,
}

internal enum SessionState
{
    None = 0,
    Negotiating = 1,
    Established = 2,
    Closing = 3,
    Closed = 4,
}

internal enum CertificateRequestMode
{
    None = 0,
    Request = 1,
    Require = 2,
}

/// <summary>Events reported by a secure socket.</summary>
internal enum SecureSocketEvent
{
    ResumingCachedSession = 1,
    UnknownMessageType = 2,
    UnexpectedException = 4,
    /// <summary>
    /// Each handshake event is 69632 plus the HandshakeType code: Certificate is 69632 + 11 = 69643
    /// and Finished is 69632 + 20 = 69652. UnknownHandshakeMessage (73727) lies above all of them.
    /// </summary>
    HelloRequest = 69632,
    ClientHello = 69633,
    ServerHello = 69634,
    Certificate = 69643,
    ServerKeyExchange = 69644,
    CertificateRequest = 69645,
    ServerHelloDone = 69646,
    CertificateVerify = 69647,
    ClientKeyExchange = 69648,
    Finished = 69652,
    UnknownHandshakeMessage = 73727,
    Alert = 131073,
    Negotiating = 200705,
    Secured = 200706,
    Closed = 200707,
    ChangeCipherSpec = 262145,
}

/// <summary>Result of a certificate verification.</summary>
internal enum CertificateVerificationResult
{
    /// <summary>
    /// The positive failure values equal AlertDescription codes (UnknownCA 48 = UnknownCa, Other 46
    /// = CertificateUnknown), so a rejection can be cast to the alert it maps to. Default is -1,
    /// which no alert uses.
    /// </summary>
    Accept = 0,
    Default = -1,
    BadCertificate = 42,
    UnsupportedCertificate = 43,
    CertificateRevoked = 44,
    CertificateExpired = 45,
    UnknownCA = 48,
    Other = 46,
}

internal enum ShutdownState
{
    None = 0,
    Sent = 1,
    Received = 2,
}

[Flags]
internal enum SecureSocketOptions
{
    None = 0,
    DisableSessionCache = 1,
    IgnoreCloseNotify = 2,
    AllowSsl2Hello = 256,
    SendEmptyFragments = 512,
    AllowRenegotiation = 1024,
    IgnoreUnexpectedMessages = 2048,
    UseClientCertificateChain = 4096,
}

internal enum ReadState
{
    Idle = 0,
    Header = 2,
    Body = 4,
}

/// <summary>TLS record content types.</summary>
internal enum ContentType : byte
{
    /// <summary>
    /// The byte values are the TLS record content-type codes 20 to 23, the first byte of a record
    /// header.
    /// </summary>
    ChangeCipherSpec = 20,
    Alert = 21,
    Handshake = 22,
    ApplicationData = 23,
}

internal enum ClientCertificateType
{
    /// <summary>
    /// These are the codes from the certificate_types list of a TLS CertificateRequest.
    /// </summary>
    RsaSign = 1,
    DssSign = 2,
    DssEphemeralDH = 6,
}

/// <summary>TLS handshake message types.</summary>
internal enum HandshakeType : byte
{
    /// <summary>
    /// These are the TLS handshake msg_type bytes; SecureSocketEvent numbers handshake events from
    /// them.
    /// </summary>
    HelloRequest = 0,
    ClientHello = 1,
    ServerHello = 2,
    Certificate = 11,
    ServerKeyExchange = 12,
    CertificateRequest = 13,
    ServerHelloDone = 14,
    CertificateVerify = 15,
    ClientKeyExchange = 16,
    Finished = 20,
}

/// <summary>TLS alert descriptions.</summary>
internal enum AlertDescription : byte
{
    CloseNotify = 0,
    UnexpectedMessage = 10,
    BadRecordMac = 20,
    DecryptionFailed = 21,
    RecordOverflow = 22,
    DecompressionFailure = 30,
    HandshakeFailure = 40,
    NoCertificate = 41,
    BadCertificate = 42,
    UnsupportedCertificate = 43,
    CertificateRevoked = 44,
    CertificateExpired = 45,
    CertificateUnknown = 46,
    IllegalParameter = 47,
    UnknownCa = 48,
    AccessDenied = 49,
    DecodeError = 50,
    DecryptError = 51,
    ExportRestriction = 60,
    ProtocolVersion = 70,
    InsufficientSecurity = 71,
    InternalError = 80,
    UserCanceled = 90,
    NoRenegotiation = 100,
}

/// <summary>TLS alert levels.</summary>
internal enum AlertLevel : byte
{
    Warning = 1,
    Fatal = 2,
}

internal enum SecureSocketOperation
{
    None = 0,
    Connect = 1,
    Accept = 2,
    Send = 3,
    Receive = 4,
    Secure = 5,
    Unsecure = 6,
    Shutdown = 8,
}

/// <summary>TLS cipher suite identifiers.</summary>
internal enum CipherSuiteId
{
    /// <summary>
    /// Each TLS cipher suite code is two bytes, and the high byte is 0 for every suite here, so
    /// RSA_WITH_AES_128_CBC_SHA is 0x002F = 47.
    /// </summary>
    NULL_WITH_NULL_NULL = 0,
    RSA_WITH_NULL_MD5 = 1,
    RSA_WITH_RC4_128_MD5 = 4,
    RSA_WITH_RC4_128_SHA = 5,
    RSA_EXPORT_WITH_RC2_CBC_40_MD5 = 6,
    RSA_EXPORT_WITH_DES40_CBC_SHA = 8,
    RSA_WITH_DES_CBC_SHA = 9,
    RSA_WITH_3DES_EDE_CBC_SHA = 10,
    RSA_WITH_AES_128_CBC_SHA = 47,
    RSA_WITH_AES_256_CBC_SHA = 53,
    RSA_EXPORT1024_WITH_DES_CBC_SHA = 98,
    RSA_EXPORT1024_WITH_RC4_56_SHA = 100,
    DHE_RSA_EXPORT_WITH_DES40_CBC_SHA = 20,
    DHE_RSA_WITH_DES_CBC_SHA = 21,
    DHE_RSA_WITH_3DES_EDE_CBC_SHA = 22,
    DHE_RSA_WITH_AES_128_CBC_SHA = 51,
    DHE_RSA_WITH_AES_256_CBC_SHA = 57,
    DHE_DSS_EXPORT_WITH_DES40_CBC_SHA = 17,
    DHE_DSS_WITH_DES_CBC_SHA = 18,
    DHE_DSS_WITH_3DES_EDE_CBC_SHA = 19,
    DHE_DSS_WITH_AES_128_CBC_SHA = 50,
    DHE_DSS_WITH_AES_256_CBC_SHA = 56,
    DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA = 99,
    DHE_DSS_EXPORT1024_WITH_RC4_56_SHA = 101,
    DHE_DSS_WITH_RC4_128_SHA = 102,
    DH_anon_EXPORT_WITH_RC4_40_MD5 = 23,
    DH_anon_WITH_RC4_128_MD5 = 24,
    DH_anon_EXPORT_WITH_DES40_CBC_SHA = 25,
    DH_anon_WITH_DES_CBC_SHA = 26,
    DH_anon_WITH_3DES_EDE_CBC_SHA = 27,
}

[Flags]
internal enum SessionFlags : long
{
    Resumable = 1L,
    Resumed = 2L,
    ClientAuthenticated = 4L,
    Exportable = 8L,
}

[Flags]
internal enum ExtendedOptions : long
{
    None = 0L,
}

internal enum CertificateCheckMode
{
    None = 0,
    Warn = 1,
    Enforce = 2,
}

internal enum SocketShutdownFlags
{
    None = 0,
    Read = 1,
    Write = 2,
    Close = 4,
}

internal enum HandshakeStage
{
    None = 0,
    /// <summary>
    /// Each stage is its step number times 65536, so ServerHelloDone is 7 × 65536 = 458752. No
    /// stage has step 3, and the values rise in handshake order.
    /// </summary>
    ClientHello = 65536,
    ServerHello = 131072,
    ServerCertificate = 262144,
    ServerKeyExchange = 327680,
    CertificateRequest = 393216,
    ServerHelloDone = 458752,
    ClientKeyExchange = 524288,
    Finished = 589824,
}

internal enum AsyncOperationState
{
    None = 0,
    Connecting = 1,
    Accepting = 2,
    Sending = 3,
    Receiving = 4,
    Securing = 5,
    Unsecuring = 6,
    Closing = 7,
    Closed = 8,
}

/// <summary>Diffie-Hellman key parameters.</summary>
[Serializable]
internal struct DHParameters
{
    /// <summary>
    /// The arrays are null in a default struct. Assigning the struct copies the four references,
    /// not the arrays.
    /// </summary>
    public byte[] P;
    public byte[] G;
    public byte[] X;
    public byte[] Y;
}

internal enum CipherMode
{
    Stream = 0,
    Block = 1,
}

/// <summary>TLS/SSL protocol version.</summary>
internal enum TlsVersion
{
    None = 0,
    /// <summary>
    /// The value is major × 256 + minor of the two-byte protocol version: SSL 3.0 is 3 × 256 + 0 =
    /// 768, TLS 1.0 (3.1) is 769 and TLS 1.1 (3.2) is 770.
    /// </summary>
    SSL30 = 768,
    TLS10 = 769,
    TLS11 = 770,
}

/// <summary>Set of TLS/SSL protocol versions.</summary>
[Flags]
internal enum TlsVersions
{
    /// <summary>
    /// One bit per version, for masks. Any (65535) sets the low 16 bits, which covers all three
    /// defined bits.
    /// </summary>
    None = 0,
    SSL30 = 1,
    TLS10 = 2,
    TLS11 = 4,
    Any = 65535,
}

internal enum PendingAction
{
    None = 0,
    Read = 1,
    Write = 2,
}
