/*
 * Serializes the client value inherited from KexDhInitMessage under message type 32 instead of the
 * base class's 30.
 */
namespace ComponentPro.Net
{
  internal class KexDhGexInitMessage : KexDhInitMessage
  {
    public override void c_LRA(c_XSK writer)
    {
      c_YSK.c_LRA(writer, (byte) 32);
      byte[] clientValue = this.GetClientValue();
      c_YSK.c_LRA(writer, clientValue, false);
    }

    public KexDhGexInitMessage(byte[] value)
      : base(value)
    {
    }
  }
}
