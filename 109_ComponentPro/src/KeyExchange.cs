/// <summary>
/// Common base for key-exchange methods; the four byte fields are the first inputs to the exchange
/// hash.
/// </summary>
internal abstract class KeyExchange
{
  protected byte[] pf;
  protected byte[] pg;
  protected byte[] ph;
  protected byte[] d;
  protected SshExchangeHash pi;

  /// <summary>
  /// Sets the first inputs of the exchange hash: both versions and both KEXINIT messages, and its hash.
  /// </summary>
  internal void SetHashInputs(byte[] clientVersion, byte[] serverVersion, byte[] clientKexInit, byte[] serverKexInit, SshExchangeHash hash)
  {
    pf = clientVersion;
    pg = serverVersion;
    ph = clientKexInit;
    d = serverKexInit;
    pi = hash;
  }

  /// <summary>
  /// Handles one key-exchange packet.
  /// </summary>
  public abstract bool HandlePacket(SshMessageType p0, SshDataBuffer p1);

  public abstract byte[] CproByte__ {
    get;
  }

  public abstract byte[] CproByte__1 {
    get;
  }
}
