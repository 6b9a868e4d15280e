/*
 * A message made up only of type byte 21. The parameterless constructor builds one to send. The
 * parsing constructor only checks that incoming data starts with 21 and reads nothing after it.
 */
using System;
using System.Globalization;
using System.Text;

namespace ComponentPro.Net
{
  internal class NewKeysMessage : c_YSK
  {
    public override void c_LRA(c_XSK writer)
    {
      c_YSK.c_LRA(writer, (byte) 21);
    }

    public NewKeysMessage()
    {
    }

    public NewKeysMessage(byte[] data, int offset, int count, Encoding encoding)
    {
      c_VSK reader = new c_VSK(data, offset, count, encoding);
      byte messageType = reader.c_DNA();
      if ((int) messageType != 21)
        throw new SecureShellException(c_OTK.c_Y0, string.Format((IFormatProvider) CultureInfo.InvariantCulture, "Unexpected packet {0}.", (object) messageType));
    }
  }
}
