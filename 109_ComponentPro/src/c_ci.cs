/// <summary>
/// Common base for key-exchange methods; the four byte fields are the first inputs to the exchange
/// hash.
/// </summary>
internal abstract class c_ci
{
  protected byte[] pf;
  protected byte[] pg;
  protected byte[] ph;
  protected byte[] d;

  /// <summary>
  /// Handles one key-exchange packet.
  /// </summary>
  public abstract bool c_6de2bede(c_co p0, c_if p1);

  public abstract byte[] CproByte__ {
    get;
  }

  public abstract byte[] CproByte__1 {
    get;
  }
}
