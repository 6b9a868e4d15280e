using System;

/// <summary>
/// The negotiation half of the key exchange (RFC 4253 sections 7 and 7.2): the algorithms are picked from both
/// KEXINIT messages in the client's order, the method runs, and its shared secret and hash give the keys.
/// </summary>
internal partial class KeyExchangeNegotiator
{
  private string serverToClientMac;

  public void Negotiate(byte[] clientVersion, byte[] serverVersion, KexInitPayloadPacket clientKexInit, KexInitPayloadPacket serverKexInit)
  {
    keyExchangeAlgorithm = serverKexInit.FindKeyExchangeAlgorithm(clientKexInit);
    hostKeyAlgorithm = serverKexInit.FindServerHostKeyAlgorithm(clientKexInit);
    string clientCipher = serverKexInit.FindEncryptionAlgorithmClientToServer(clientKexInit);
    string serverCipher = serverKexInit.FindEncryptionAlgorithmServerToClient(clientKexInit);
    macAlgorithm = serverKexInit.FindMacAlgorithmClientToServer(clientKexInit);
    serverToClientMac = serverKexInit.FindMacAlgorithmServerToClient(clientKexInit);
    clientToServerCompression = serverKexInit.FindCompressionAlgorithmClientToServer(clientKexInit);
    serverToClientCompression = serverKexInit.FindCompressionAlgorithmServerToClient(clientKexInit);
    if (keyExchangeAlgorithm == null || hostKeyAlgorithm == null || clientCipher == null || serverCipher == null
      || macAlgorithm == null || serverToClientMac == null || clientToServerCompression == null || serverToClientCompression == null) {
      throw new SshServerKeyExchangeException(true, DisconnectReason.KeyExchangeFailed, "No common key exchange, host key, cipher, MAC or compression algorithm.");
    }
    keyExchange = session.CreateKeyExchange(keyExchangeAlgorithm, hostKeyAlgorithm);
    if (keyExchange == null) {
      throw new SshServerKeyExchangeException(true, DisconnectReason.KeyExchangeFailed, "Key exchange algorithm not supported.");
    }
    clientKexInitPayload = clientKexInit.Payload;
    serverKexInitPayload = serverKexInit.Payload;
    keyExchange.SetHashInputs(clientVersion, serverVersion, clientKexInitPayload, serverKexInitPayload, new SshExchangeHash(keyExchangeAlgorithm));
    serverToClientCipher = new OutgoingPacketCipher();
    clientToServerCipher = new IncomingPacketCipher();
    hashName = keyExchangeAlgorithm;
    this.clientCipher = clientCipher;
    this.serverCipher = serverCipher;
    state = 1;
  }

  private string hashName;
  private string clientCipher;
  private string serverCipher;

  /// <summary>Hands a key-exchange packet to the method; when it is done the keys are made and switched.</summary>
  public void HandlePacket(SshMessageType packetType, SshDataBuffer payload)
  {
    if (keyExchange == null || state != 1) {
      throw new SshServerKeyExchangeException(true, DisconnectReason.ProtocolError, "Unexpected key exchange packet.");
    }
    if (keyExchange.HandlePacket(packetType, payload)) {
      return;
    }
    sharedSecret = keyExchange.SharedSecret;
    exchangeHash = keyExchange.ExchangeHash;
    if (sessionId == null) {
      sessionId = session.GetSessionId() ?? exchangeHash;
    }
    state = 2;
    IncomingPacketCipher inbound = new IncomingPacketCipher(clientCipher, DeriveKey('C'), DeriveKey('A'), macAlgorithm, DeriveKey('E'));
    OutgoingPacketCipher outbound = new OutgoingPacketCipher(serverCipher, DeriveKey('D'), DeriveKey('B'), serverToClientMac, DeriveKey('F'));
    clientToServerCipher = inbound;
    serverToClientCipher = outbound;
    session.SetCiphers(inbound, outbound, sessionId);
  }

  /// <summary>One key (RFC 4253 section 7.2): HASH(K || H || letter || session_id), extended to 64 bytes.</summary>
  private byte[] DeriveKey(char letter)
  {
    SshExchangeHash hash = new SshExchangeHash(hashName);
    SshDataBuffer input = new SshDataBuffer();
    input.WriteMpint(sharedSecret);
    input.Write(exchangeHash);
    input.WriteByte((byte)letter);
    input.Write(sessionId);
    byte[] key = hash.ComputeHash(input.GetUnreadBytes());
    while (key.Length < 64) {
      input = new SshDataBuffer();
      input.WriteMpint(sharedSecret);
      input.Write(exchangeHash);
      input.Write(key);
      byte[] more = hash.ComputeHash(input.GetUnreadBytes());
      byte[] longer = new byte[key.Length + more.Length];
      Buffer.BlockCopy(key, 0, longer, 0, key.Length);
      Buffer.BlockCopy(more, 0, longer, key.Length, more.Length);
      key = longer;
    }
    return key;
  }
}
