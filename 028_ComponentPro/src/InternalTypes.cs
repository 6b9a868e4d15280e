/*
 * Internal contracts for compressors, hash functions, sockets and block ciphers, together with
 * internal enums for SSH message numbers, TLS record and handshake codes, connection progress and
 * socket options. They hold only declarations.
 */
using System;
using System.Net;
using System.Net.Sockets;

internal interface ICompressor
{
    CompressorState State { get; }
    void SetInput(byte[] input, int offset, int count, FlushMode flush);
    int Process(byte[] output, int offset, int count);
    int Finish();
}

/// <summary>
/// WantReply sits in bit 0, while the two Ignore flags sit in bits 16 and 17, so the flags can be
/// OR-ed freely.
/// </summary>
[Flags]
internal enum SshChannelFlags
{
    None = 0,
    WantReply = 0x1,
    IgnoreEof = 0x10000,
    IgnoreClose = 0x20000,
}

/// <summary>
/// The values rise in stage order, but 7 is skipped, so Closed is 8.
/// </summary>
internal enum ConnectionStage
{
    None = 0,
    Resolving = 1,
    Connecting = 2,
    Negotiating = 3,
    Authenticating = 4,
    Ready = 5,
    Closing = 6,
    Closed = 8,
}

/// <summary>
/// Several names share one number: 30 and 31 each have two names, 60 has four and 61 has two. A
/// byte of 60 therefore does not identify its message by itself. A single switch also cannot hold
/// case labels for two names with the same value, and ToString on such a value returns only one of
/// its names.
/// </summary>
internal enum SshMessageType : byte
{
    Disconnect = 1,
    Ignore = 2,
    Unimplemented = 3,
    Debug = 4,
    ServiceRequest = 5,
    ServiceAccept = 6,
    KexInit = 20,
    NewKeys = 21,
    KexDhInit = 30,
    KexDhReply = 31,
    KexDhGexRequestOld = 30,
    KexDhGexGroup = 31,
    KexDhGexInit = 32,
    KexDhGexReply = 33,
    KexDhGexRequest = 34,
    UserAuthRequest = 50,
    UserAuthFailure = 51,
    UserAuthSuccess = 52,
    UserAuthBanner = 53,
    UserAuthPkOk = 60,
    UserAuthPasswdChangeReq = 60,
    UserAuthInfoRequest = 60,
    UserAuthInfoResponse = 61,
    UserAuthGssapiResponse = 60,
    UserAuthGssapiToken = 61,
    UserAuthGssapiExchangeComplete = 63,
    UserAuthGssapiError = 64,
    UserAuthGssapiErrorToken = 65,
    UserAuthGssapiMic = 66,
    GlobalRequest = 80,
    RequestSuccess = 81,
    RequestFailure = 82,
    ChannelOpen = 90,
    ChannelOpenConfirmation = 91,
    ChannelOpenFailure = 92,
    ChannelWindowAdjust = 93,
    ChannelData = 94,
    ChannelExtendedData = 95,
    ChannelEof = 96,
    ChannelClose = 97,
    ChannelRequest = 98,
    ChannelSuccess = 99,
    ChannelFailure = 100,
}

internal enum TlsContentType : byte
{
    ChangeCipherSpec = 20,
    Alert = 21,
    Handshake = 22,
    ApplicationData = 23,
}

internal interface IHashFunction : IDisposable
{
    int HashSize { get; }
    void Process(byte[] buffer, int offset, int count);
    byte[] Final();
    void Reset();
}

/// <summary>
/// Each blocking operation has a Begin/End pair in the IAsyncResult pattern, and the IAsyncResult
/// returned by a Begin call is passed to the matching End call. Listen and BeginListen take a
/// second ISocket as the control socket.
/// </summary>
internal interface ISocket
{
    ProxyBase Proxy { get; }
    int Timeout { get; set; }
    int Available { get; }
    bool Connected { get; }
    EndPoint RemoteEndPoint { get; }
    EndPoint LocalEndPoint { get; }
    SocketState GetConnectionState();
    bool Poll(int microSeconds, SelectMode mode);
    void Connect(EndPoint remoteEndPoint);
    void Connect(string host, int port);
    IAsyncResult BeginConnect(EndPoint remoteEndPoint, AsyncCallback callback, object state);
    IAsyncResult BeginConnect(string host, int port, AsyncCallback callback, object state);
    void EndConnect(IAsyncResult asyncResult);
    EndPoint Listen(ISocket controlSocket);
    IAsyncResult BeginListen(ISocket controlSocket, AsyncCallback callback, object state);
    EndPoint EndListen(IAsyncResult asyncResult);
    ISocket Accept();
    IAsyncResult BeginAccept(AsyncCallback callback, object state);
    ISocket EndAccept(IAsyncResult asyncResult);
    int Send(byte[] buffer, int offset, int count, SocketFlags flags);
    int Receive(byte[] buffer, int offset, int count, SocketFlags flags);
    void Shutdown(SocketShutdown how);
    void Close();
}

/// <summary>
/// The numbers are not contiguous; 3 and 4 are unused.
/// </summary>
internal enum HashAlgorithmId
{
    Md5 = 1,
    Sha1 = 2,
    Sha256 = 5,
    Sha512 = 6,
}

internal enum CompressorState
{
    NeedsInput = 1,
    HasOutput = 2,
    Finish = 3,
}

internal enum TlsAlertLevel : byte
{
    Warning = 1,
    Fatal = 2,
}

internal interface IBlockCipher
{
    int BlockSize { get; }
    void EncryptBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
    void DecryptBlock(byte[] input, int inputOffset, byte[] output, int outputOffset);
}

internal enum ConnectionEnd
{
    None = 0,
    Client = 1,
    Server = 2,
}

internal enum DataDirection
{
    Read = 1,
    Write = 2,
}

internal enum KeyExchangeAlgorithm
{
    None = 0,
    Rsa = 1,
    RsaExport = 2,
    DhAnon = 3,
    DheDss = 4,
    DheRsa = 5,
}

/// <summary>
/// The options split into a low group (bits 0 and 1) and a high group starting at 0x100, and they
/// combine with OR.
/// </summary>
[Flags]
internal enum SocketOptions
{
    None = 0,
    NoDelay = 0x1,
    KeepAlive = 0x2,
    ReuseAddress = 0x100,
    Linger = 0x200,
    Broadcast = 0x400,
    DontRoute = 0x800,
    NonBlocking = 0x1000,
    DualMode = 0x2000,
}

/// <summary>
/// Full is 0x3, which contains the Sync bit 0x1, so (mode &amp; FlushMode.Sync) != 0 is true for
/// both Sync and Full.
/// </summary>
[Flags]
internal enum FlushMode
{
    None = 0,
    Sync = 0x1,
    Full = 0x3,
}

internal enum BulkCipherAlgorithm
{
    None = 0,
    Rc4 = 1,
    Des = 2,
    TripleDes = 3,
    Aes = 4,
}

/// <summary>
/// The values rise with each protocol version, from Ssl2 at 0 to Tls11 at 3.
/// </summary>
internal enum ProtocolVersion
{
    Ssl2 = 0,
    Ssl3 = 1,
    Tls10 = 2,
    Tls11 = 3,
}

internal enum SocketState
{
    NotConnected = 0,
    Connected = 1,
}

internal enum GlobalRequestStatus
{
    Pending = 0,
    Success = 1,
    Failure = 2,
}

/// <summary>
/// Only None is declared, so the only named value this flag set has is zero.
/// </summary>
[Flags]
internal enum ValidationFlags : long
{
    None = 0x0L,
}

internal enum ConnectionState
{
    Initial = 0,
    Negotiating = 1,
    Alert = 2,
    Established = 3,
    Closed = 4,
}

internal enum SessionFeature
{
    None = 0,
}

internal enum HashMode
{
    None = 0,
    Hmac = 1,
}

/// <summary>
/// The gaps between the values are unassigned, and the byte base type keeps every value to a single
/// byte.
/// </summary>
internal enum TlsHandshakeType : byte
{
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

/// <summary>
/// Values 2 and 7 to 14 are not named.
/// </summary>
internal enum StatusCode
{
    Ok = 0,
    Eof = 1,
    PermissionDenied = 3,
    Failure = 4,
    BadMessage = 5,
    NoConnection = 6,
    QuotaExceeded = 15,
}
