/// <summary>
/// Common base for key-exchange methods; the four byte fields are the first inputs to the exchange
/// hash.
/// </summary>
internal abstract class KeyExchange
{
  protected byte[] clientVersion;
  protected byte[] serverVersion;
  protected byte[] clientKexInit;
  protected byte[] serverKexInit;
  protected SshExchangeHash hash;

  /// <summary>
  /// Sets the first inputs of the exchange hash: both versions and both KEXINIT messages, and its hash.
  /// </summary>
  internal void SetHashInputs(byte[] clientVersion, byte[] serverVersion, byte[] clientKexInit, byte[] serverKexInit, SshExchangeHash hash)
  {
    this.clientVersion = clientVersion;
    this.serverVersion = serverVersion;
    this.clientKexInit = clientKexInit;
    this.serverKexInit = serverKexInit;
    this.hash = hash;
  }

  /// <summary>
  /// Handles one key-exchange packet.
  /// </summary>
  public abstract bool HandlePacket(SshMessageType packetType, SshDataBuffer packet);

  public abstract byte[] SharedSecret {
    get;
  }

  public abstract byte[] ExchangeHash {
    get;
  }
}
