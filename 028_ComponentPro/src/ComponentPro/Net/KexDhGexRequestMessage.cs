/*
 * Builds an outgoing message of type 34 that carries the minimum, preferred and maximum sizes as
 * 32-bit unsigned values, in that order.
 */
namespace ComponentPro.Net
{
  internal class KexDhGexRequestMessage : c_YSK
  {
    private readonly int minSize;
    private readonly int preferredSize;
    private readonly int maxSize;

    public override void c_LRA(c_XSK writer)
    {
      c_YSK.c_LRA(writer, (byte) 34);
      // The int-to-uint cast wraps negative input, so -1 would be sent as 4294967295.
      c_YSK.c_LRA(writer, (uint) this.minSize);
      c_YSK.c_LRA(writer, (uint) this.preferredSize);
      c_YSK.c_LRA(writer, (uint) this.maxSize);
    }

    public KexDhGexRequestMessage(int min, int preferred, int max)
    {
      this.minSize = min;
      this.preferredSize = preferred;
      this.maxSize = max;
    }
  }
}
