using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using ComponentPro.Net;

// The transport's small types that 109 names and no part defines, written from their callers in SshTransport, ServerTransport, KeyExchangeNegotiator,
// DiffieHellmanKeyExchange, EcdhKeyExchange, ServerAuthentication, ChannelServiceBase, ConnectionService and SshChannel; the interfaces take the names of their readable twins in SshServerTypes.cs. The cipher, MAC
// and key math is the Network unit's SSH client core (SshCtrCipher, SshDirection, SecureShellPrivateKey).

/// <summary>Which side of the connection this is.</summary>
internal enum ConnectionSide
{
    Client, Server
}

/// <summary>The connection's state, in the numbers of ServerEnums.SessionState.</summary>
internal enum SessionStatus
{
    Closed, Initializing, KeyExchange, Authentication, Running, Closing
}

/// <summary>Channel state flags (see SshChannel).</summary>
[Flags]
internal enum ChannelFlags
{
    Started = 1, Closing = 2, EofSent = 4, CloseSent = 8, EofReceived = 16, CloseReceived = 32
}

/// <summary>Event data carrying one value.</summary>
internal class ValueEventArgs<T> : EventArgs
{
    private readonly T value;

    public ValueEventArgs(T value)
    {
        this.value = value;
    }

    public T Value { get { return value; } }
}

/// <summary>A client connection as the server sees it.</summary>
internal interface IClientConnection : IDisposable
{
    void Close();
    int Index { get; }
    string ClientVersion { get; }
    IChannelInfo[] GetChannels();
    SessionStatus State { get; }
    DateTime ConnectedTime { get; }
    object UserContext { get; }
    EndPoint EndPoint { get; }
}

/// <summary>A channel as the handlers use it.</summary>
internal interface IChannel
{
    string ClientName { get; }
    bool IsClosed { get; }
    int ChannelId { get; }
    int Send(byte[] buffer, int offset, int count);
    int SendExtended(int dataType, byte[] buffer, int offset, int count);
    void Exit(int? exitStatus);
    void AdjustWindow();
    void SendEof();
}

/// <summary>A channel with its statistics.</summary>
internal interface IChannelInfo : IChannel
{
    DateTime CreatedTime { get; }
    long BytesReceived { get; }
    long BytesSent { get; }
    string HandlerName { get; }
    IChannelHandler Manager { get; }
    void RequestSubsystem(IChannelHandler subsystem, string command);
}

/// <summary>What runs on a channel: shell, exec, subsystem or tunnel.</summary>
internal interface IChannelHandler
{
    int WindowSize { get; }
    string Name { get; }
    void SetTerminal(string terminalType, int width, int height);
    void Start();
    void OnClose();
    void OnEof();
    void Initialize(IChannel channel, string command);
    void OnData(byte[] buffer, int offset, int count);
}

/// <summary>A logged-in user's session.</summary>
internal interface IUserSession
{
    object GetUserContext();
    bool TryOpenForwarding(string host, int port, Action<IChannelHandler> callback);
    IChannelHandler OpenSubsystem(string name, string data, out string message);
}

/// <summary>A keyboard-interactive exchange.</summary>
internal interface IKeyboardInteractiveHandler
{
    IUserSession GetUserSession();
    void GetPrompts(out string name, out string instruction, out string[] prompts, out bool[] echoes);
    bool SubmitResponses(string[] responses);
    void Abort();
}

/// <summary>Decides who may log in and how.</summary>
internal interface IAuthenticator
{
    bool Authorize(string serviceName, EndPoint endPoint, string userName, string hostName);
    bool IsMethodAllowed(string serviceName, string userName);
    IUserSession AuthenticateNone(string serviceName, string userName, EndPoint endPoint);
    IKeyboardInteractiveHandler BeginKeyboardInteractive(string serviceName, string userName, EndPoint endPoint);
    IUserSession AuthenticatePublicKey(string serviceName, string userName, EndPoint endPoint, SecureShellPublicKey publicKey);
    bool IsPublicKeyAccepted(string serviceName, string userName, EndPoint endPoint, SecureShellPublicKey publicKey);
    IUserSession AuthenticatePassword(string serviceName, string userName, EndPoint endPoint, string password);
    string[] GetAuthenticationMethods(string serviceName, string userName, EndPoint endPoint);
}

/// <summary>The server's configuration for one connection.</summary>
internal interface IServerConfiguration
{
    IAuthenticator CreateAuthenticator(ServerTransport connection);
    IAlgorithmProvider GetAlgorithms();
}

/// <summary>The algorithms and host keys the server offers.</summary>
internal interface IAlgorithmProvider
{
    int[] GetGroupExchangeSizes();
    string[] GetKeyExchangeAlgorithms();
    string[] GetHostKeyAlgorithms();
    string[] GetEncryptionAlgorithms();
    string[] GetMacAlgorithms();
    string[] GetCompressionAlgorithms();
    HostKey GetHostKey(string hostKeyAlgorithm);
    bool TryGetDiffieHellmanGroup(int keySize, out DiffieHellmanParameters parameters);
}

/// <summary>A compressor for packet payloads.</summary>
internal interface ICompressor
{
    SshDataBuffer Decompress(SshDataBuffer source);
}

/// <summary>A Diffie-Hellman group: prime and generator, big-endian.</summary>
internal struct DiffieHellmanParameters
{
    public byte[] P;
    public byte[] G;
}

/// <summary>The session's crypto context; the transport creates it before any key exists.</summary>
internal class CryptoContext
{
    private readonly object state;

    public CryptoContext(object state)
    {
        this.state = state;
    }
}

/// <summary>A running service: "ssh-connection" (ConnectionService).</summary>
internal abstract class SshService
{
    public abstract IChannelInfo[] GetChannels();
    public abstract string Name { get; }
    protected internal abstract void Attach(SshTransport owner);
    protected internal abstract void HandleMessage(SshMessageType packetType, SshDataBuffer reader);
}

/// <summary>The running user authentication (ServerAuthentication).</summary>
internal abstract class AuthSubsystemBase
{
    public abstract bool HandlePacket(SshMessageType packetType, SshDataBuffer packet);
    public abstract SshService CreateService();
    public abstract string Name { get; }
}

/// <summary>A host key: its public blob and its signature of the exchange hash, for one host key algorithm.</summary>
internal class HostKey
{
    private readonly SecureShellPrivateKey key;
    private readonly string algorithm;

    public HostKey(SecureShellPrivateKey key, string algorithm)
    {
        this.key = key;
        this.algorithm = algorithm;
    }

    public byte[] GetPublicKeyBlob()
    {
        return key.GetPublicKeyBlob();
    }

    public byte[] Sign(byte[] data)
    {
        return key.Sign(data);
    }
}

/// <summary>The exchange hash of a key-exchange method, picked by the method name's hash.</summary>
internal sealed class SshExchangeHash
{
    private readonly string name;

    public SshExchangeHash(string keyExchangeAlgorithm)
    {
        name = keyExchangeAlgorithm.Contains("sha512") ? "SHA512" : keyExchangeAlgorithm.Contains("nistp384") ? "SHA384"
            : keyExchangeAlgorithm.Contains("nistp521") ? "SHA512" : keyExchangeAlgorithm.EndsWith("sha1", StringComparison.Ordinal)
            || keyExchangeAlgorithm.Contains("sha1-") ? "SHA1" : "SHA256";
    }

    public byte[] ComputeHash(byte[] data)
    {
        using (HashAlgorithm hash = HashAlgorithm.Create(name))
            return hash.ComputeHash(data);
    }
}

/// <summary>The socket of one connection.</summary>
internal class ConnectionSocket
{
    private readonly Socket socket;

    public ConnectionSocket(Socket socket)
    {
        this.socket = socket;
    }

    public EndPoint LocalEndPoint { get { return socket.LocalEndPoint; } }

    public EndPoint RemoteEndPoint { get { return socket.RemoteEndPoint; } }

    /// <summary>Receives what arrives into buffer[offset..] and calls back with the count (0 at the end).</summary>
    public void Receive(byte[] buffer, int offset, int count, Action<SocketException, int> callback)
    {
        try
        {
            socket.BeginReceive(buffer, offset, count, SocketFlags.None, delegate(IAsyncResult result)
            {
                int received = 0;
                SocketException error = null;
                try
                {
                    received = socket.EndReceive(result);
                }
                catch (SocketException ex)
                {
                    error = ex;
                }
                catch (ObjectDisposedException)
                {
                }
                callback(error, received);
            }, null);
        }
        catch (ObjectDisposedException)
        {
            callback(null, 0);
        }
    }

    public void Send(byte[] buffer, int offset, int count)
    {
        while (count > 0)
        {
            int sent = socket.Send(buffer, offset, count, SocketFlags.None);
            offset += sent;
            count -= sent;
        }
    }

    public void Close()
    {
        try
        {
            socket.Shutdown(SocketShutdown.Both);
        }
        catch (SocketException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        socket.Close();
    }
}

/// <summary>
/// The inbound packet cipher and MAC: none until the first NEWKEYS, then aes-ctr with an hmac-sha2 or hmac-sha1.
/// </summary>
internal class IncomingPacketCipher : PacketCipherBase
{
    private readonly SshCtrCipher cipher;
    private readonly HMAC mac;
    private readonly int blockSize = 8;

    public IncomingPacketCipher()
    {
    }

    public IncomingPacketCipher(string cipherName, byte[] key, byte[] iv, string macName, byte[] macKey)
    {
        cipher = new SshCtrCipher(SshDirection.Truncate(key, SshDirection.CipherKeySize(cipherName)), SshDirection.Truncate(iv, 16));
        mac = SshDirection.CreateMac(macName, macKey);
        blockSize = 16;
    }

    public int BlockSize { get { return blockSize; } }

    public int MacLength { get { return mac == null ? 0 : mac.HashSize / 8; } }

    public void Transform(byte[] buffer, int offset, int count)
    {
        if (cipher != null)
            cipher.Transform(buffer, offset, count);
    }

    /// <summary>The MAC of a packet (RFC 4253 section 6.4): over the sequence number and the clear packet.</summary>
    public byte[] ComputeMac(int sequence, byte[] buffer, int offset, int count)
    {
        if (mac == null)
            return new byte[0];
        byte[] number = { (byte)(sequence >> 24), (byte)(sequence >> 16), (byte)(sequence >> 8), (byte)sequence };
        mac.Initialize();
        mac.TransformBlock(number, 0, 4, null, 0);
        mac.TransformFinalBlock(buffer, offset, count);
        return mac.Hash;
    }
}

/// <summary>A packet cipher (IncomingPacketCipher, OutgoingPacketCipher).</summary>
internal abstract class PacketCipherBase
{
}

/// <summary>The outbound packet cipher and MAC (the same transforms as IncomingPacketCipher).</summary>
internal class OutgoingPacketCipher : IncomingPacketCipher
{
    public OutgoingPacketCipher()
    {
    }

    public OutgoingPacketCipher(string cipherName, byte[] key, byte[] iv, string macName, byte[] macKey)
        : base(cipherName, key, iv, macName, macKey)
    {
    }
}

/// <summary>KexInitPacket under its obfuscated name, keeping the payload as received or sent for the exchange hash.</summary>
internal class KexInitPayloadPacket : KexInitPacket
{
    private readonly byte[] payload;

    public KexInitPayloadPacket(SshDataBuffer data) : this(Copy(data), data)
    {
    }

    private KexInitPayloadPacket(byte[] payload, SshDataBuffer data) : base(data)
    {
        this.payload = payload;
    }

    public KexInitPayloadPacket(string[] keyExchange, string[] hostKeys, string[] ciphers, string[] macs, string[] compressions)
        : base(keyExchange, hostKeys, ciphers, macs, compressions)
    {
        SshDataBuffer buffer = new SshDataBuffer();
        ((ISshPayload)this).WriteTo(buffer);
        payload = buffer.GetUnreadBytes();
    }

    /// <summary>The message (type byte and payload) as it went over the wire.</summary>
    public byte[] Payload { get { return payload; } }

    private static byte[] Copy(SshDataBuffer data)
    {
        byte[] result = new byte[data.Count - data.Index + 1];
        Buffer.BlockCopy(data.GetBuffer(), data.Index - 1, result, 0, result.Length);
        return result;
    }
}

/// <summary>
/// Makes a value the thread's current one (the session handlers run under) until disposed (ServerSession.Attach).
/// </summary>
internal sealed class ThreadLocalSwitcher<T> : System.IDisposable where T : class
{
    private readonly System.Threading.ThreadLocal<T> slot;

    public ThreadLocalSwitcher(T value, System.Threading.ThreadLocal<T> slot)
    {
        this.slot = slot;
        slot.Value = value;
    }

    public void Dispose()
    {
        slot.Value = null;
    }
}
