/*
 * Runs the server side of a Diffie-Hellman key exchange, either directly or as a group exchange in
 * which the client first asks for a group size. HandlePacket is called once per incoming message.
 * In group-exchange mode the first call picks a group from the provider's sizes and sends it. The
 * next call takes the client's value, computes the shared secret, builds the exchange hash, signs
 * it with the host key and sends the reply. ComputeExchangeHash relies on the versions, KEXINIT
 * payloads and hash set through SetHashInputs, and on the group request and parameters stored in
 * the first step.
 */
using ComponentPro.Security.Cryptography;

internal partial class DiffieHellmanKeyExchange : KeyExchange
{
  protected readonly HostKey hostKey;
  private int exchangeStep;
  private DhGroupExchangeRequestPacket groupRequest;
  private byte[] sharedSecret;
  private byte[] exchangeHash;
  private readonly IAlgorithmProvider algorithmProvider;
  protected readonly ServerTransport session;
  private readonly bool isGroupExchange;
  private DiffieHellmanParameters groupParameters;

  public DiffieHellmanKeyExchange(ServerTransport session, IAlgorithmProvider provider, HostKey hostKey)
  : base()
  {
    isGroupExchange = true;
    this.session = session;
    algorithmProvider = provider;
    this.hostKey = hostKey;
  }

  public override bool HandlePacket(SshMessageType packetType, SshDataBuffer packet)
  {
    SshMessageType replyType;
    int[] supportedSizes;
    int preferredSize;
    int selectedSize;
    // Any message after the group has been sent, or any message when not in group-exchange mode,
    // is treated as the message carrying the client's public value.
    if (exchangeStep != 0 || !isGroupExchange) {
      KexValuePacket request;
      if (isGroupExchange) {
        if (packetType != SshMessageType.KexDhGexInit) {
          throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
        }
        request = new GroupExchangeInitPacket(packet);
      }
      else {
        if (packetType != SshMessageType.KexDhInit) {
          throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
        }
        request = new KexDhInitPacket(packet);
      }
      byte[] clientValue;
      byte[] serverValue;
      ComputeSharedSecret(request, out clientValue, out serverValue);
      byte[] hostKeyBlob = hostKey.GetPublicKeyBlob();
      ComputeExchangeHash(hostKeyBlob, clientValue, serverValue);
      byte[] signature = hostKey.Sign(ExchangeHash);
      KeyExchangeReplyPacket reply;
      if (isGroupExchange) {
        reply = new GroupExchangeReplyPacket(hostKeyBlob, serverValue, signature);
      }
      else {
        reply = new KexDhReplyPacket(hostKeyBlob, serverValue, signature);
      }
      session.SendPacket(reply);
      // Returns false once the reply has been sent; the group step below returns true because a
      // further message is still expected.
      return false;
    }
    switch (packetType) {
    case SshMessageType.KexGssGroupRequest:
      replyType = SshMessageType.KexGssGroup;
      break;
    case SshMessageType.KexDhInit:
    case SshMessageType.KexDhGexRequest:
      replyType = SshMessageType.KexDhReply;
      break;
    default:
      throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unexpected packet received.");
    }
    groupRequest = new DhGroupExchangeRequestPacket(packet, packetType);
    supportedSizes = algorithmProvider.GetGroupExchangeSizes();
    preferredSize = groupRequest.PreferredSize;
    selectedSize = 0;
    // Keeps the last supported size inside the client's range and stops at the first one that
    // reaches the preferred size. With sizes 1024, 2048 and 4096 and a request of minimum 1024,
    // preferred 3000 and maximum 8192, it picks 4096; with a maximum of 2048 it ends on 2048.
    for (int index = 0; index < supportedSizes.Length; index++) {
      int size = supportedSizes[index];
      if (groupRequest.MinimumSize <= size && size <= groupRequest.MaximumSize) {
        selectedSize = size;
        if (selectedSize >= preferredSize) {
          break;
        }
      }
    }
    // If no size falls in range, or the provider has no group for the chosen size, the call falls
    // through to a protocol error.
    if (selectedSize != 0 && algorithmProvider.TryGetDiffieHellmanGroup(selectedSize, out groupParameters)) {
      DiffieHellmanGroupPacket groupMessage = new DiffieHellmanGroupPacket(groupParameters.P, groupParameters.G, replyType);
      session.SendPacket(groupMessage);
      exchangeStep++;
      return true;
    }

    throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Requested key size is not supported.");
  }

  protected void ComputeExchangeHash(byte[] hostKeyBlob, byte[] clientValue, byte[] serverValue)
  {
    SshDataBuffer buffer = new SshDataBuffer();
    buffer.WriteBinary(clientVersion);
    buffer.WriteBinary(serverVersion);
    buffer.WriteBinary(clientKexInit);
    buffer.WriteBinary(serverKexInit);
    buffer.WriteBinary(hostKeyBlob);
    if (isGroupExchange) {
      // An old-style request carries only the preferred size, so only that value is hashed;
      // otherwise the minimum, preferred and maximum sizes go in that order.
      if (!groupRequest.IsOldRequest) {
        buffer.Write(groupRequest.MinimumSize);
      }
      buffer.Write(groupRequest.PreferredSize);
      if (!groupRequest.IsOldRequest) {
        buffer.Write(groupRequest.MaximumSize);
      }
      buffer.WriteMpint(groupParameters.P);
      buffer.WriteMpint(groupParameters.G);
    }
    buffer.WriteMpint(clientValue);
    buffer.WriteMpint(serverValue);
    buffer.WriteMpint(sharedSecret);
    exchangeHash = hash.ComputeHash(buffer.GetUnreadBytes());
  }
  public override byte[] SharedSecret {
    get {
      return sharedSecret;
    }
  }

  public override byte[] ExchangeHash {
    get {
      return exchangeHash;
    }
  }
}
