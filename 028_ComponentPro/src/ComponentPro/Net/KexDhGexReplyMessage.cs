/*
 * Parses a reply exactly as KexDhReplyMessage does, but requires the c_SUK.c_I9 message type.
 */
using System.Text;

namespace ComponentPro.Net
{
  internal class KexDhGexReplyMessage : KexDhReplyMessage
  {
    public KexDhGexReplyMessage(byte[] data, int offset, int count, Encoding encoding)
      : base(data, offset, count, c_SUK.c_I9, encoding)
    {
    }
  }
}
