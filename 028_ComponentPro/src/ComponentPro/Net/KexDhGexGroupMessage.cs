/*
 * Parses an incoming message of type 31 that carries two byte arrays, kept as prime and generator,
 * and exposes them through getters. Any other type byte raises SecureShellException naming the
 * byte received.
 */
using System;
using System.Text;
using System.Globalization;

namespace ComponentPro.Net
{
  internal class KexDhGexGroupMessage : c_YSK
  {
    private readonly byte[] prime;
    private readonly byte[] generator;

    /// <summary>
    /// Returns the stored array itself, not a copy, so callers share it with this message.
    /// </summary>
    public byte[] GetPrime()
    {
      return this.prime;
    }

    public byte[] GetGenerator()
    {
      return this.generator;
    }

    public KexDhGexGroupMessage(byte[] data, int offset, int count, Encoding encoding)
    {
      c_VSK reader = new c_VSK(data, offset, count, encoding);
      byte messageType = reader.c_DNA();
      if ((int) messageType != 31)
        throw new SecureShellException(c_OTK.c_Y0, string.Format((IFormatProvider) CultureInfo.InvariantCulture, "Unexpected packet {0}.", (object) messageType));
      this.prime = reader.c_WSK();
      this.generator = reader.c_WSK();
    }
  }
}
