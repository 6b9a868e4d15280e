/*
 * Holds the state of algorithm negotiation for one transport, such as the chosen algorithms,
 * ciphers, KEXINIT payloads and session id. It also builds this side's KEXINIT message from the
 * algorithm provider's lists.
 */
using System.Security.Cryptography;
using ComponentPro.Security.Cryptography;

internal partial class KeyExchangeNegotiator
{
  private PacketCipherBase clientToServerCipher;
  private string hostKeyAlgorithm;
  private byte[] exchangeHash;
  private byte[] clientKexInitPayload;
  private byte[] serverKexInitPayload;
  private byte[] sharedSecret;
  private KeyExchange keyExchange;
  private string keyExchangeAlgorithm;
  private string clientToServerCompression;
  private PacketCipherBase serverToClientCipher;
  private string serverToClientCompression;
  private bool firstPacketFollows;
  private byte[] sessionId;
  private int state;
  private bool newKeysReceived;
  private ICryptoTransform decryptor;
  private int ivLength;
  private string macAlgorithm;
  private readonly IAlgorithmProvider algorithmProvider;
  private readonly ConnectionSide kind;
  private readonly SshTransport session;

  public KeyExchangeNegotiator(IAlgorithmProvider provider, SshTransport owner, ConnectionSide sessionKind)
  : base()
  {
    algorithmProvider = provider;
    session = owner;
    kind = sessionKind;
  }
  public KexInitPayloadPacket CreateKexInit()
  {
    // The lists are passed to the packet by position in the order key exchange, host key,
    // encryption, MAC, compression.
    string[] keyExchangeAlgorithms = algorithmProvider.GetKeyExchangeAlgorithms();
    string[] hostKeyAlgorithms = algorithmProvider.GetHostKeyAlgorithms();
    string[] ciphers = algorithmProvider.GetEncryptionAlgorithms();
    string[] macs = algorithmProvider.GetMacAlgorithms();
    string[] compressions = algorithmProvider.GetCompressionAlgorithms();
    return new KexInitPayloadPacket(keyExchangeAlgorithms, hostKeyAlgorithms, ciphers, macs, compressions);
  }
  
  /// <summary>
  /// Returns the stored array itself, not a copy, so callers share it.
  /// </summary>
  public byte[] GetSessionId()
  {
    return sessionId;
  }
}
