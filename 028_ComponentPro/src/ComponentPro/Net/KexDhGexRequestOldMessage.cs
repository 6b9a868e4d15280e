/*
 * Builds an outgoing message of type 30 that holds only the preferred size, written as one 32-bit
 * unsigned value.
 */
namespace ComponentPro.Net
{
  internal class KexDhGexRequestOldMessage : c_YSK
  {
    private readonly int preferredSize;

    public override void c_LRA(c_XSK writer)
    {
      c_YSK.c_LRA(writer, (byte) 30);
      c_YSK.c_LRA(writer, (uint) this.preferredSize);
    }

    public KexDhGexRequestOldMessage(int preferred)
    {
      this.preferredSize = preferred;
    }
  }
}
