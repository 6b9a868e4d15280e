/*
 * Holds the client's value and writes it after message type 30. Subclasses reach the value through
 * GetClientValue and write their own type byte.
 */
namespace ComponentPro.Net
{
  internal class KexDhInitMessage : c_YSK
  {
    private byte[] clientValue;

    public override void c_LRA(c_XSK writer)
    {
      c_YSK.c_LRA(writer, (byte) 30);
      c_YSK.c_LRA(writer, this.clientValue, false);
    }

    protected byte[] GetClientValue()
    {
      return this.clientValue;
    }

    public KexDhInitMessage(byte[] value)
    {
      this.clientValue = value;
    }
  }
}
