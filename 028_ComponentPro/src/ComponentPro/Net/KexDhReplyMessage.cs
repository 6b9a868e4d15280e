/*
 * Parses a reply of three byte arrays (host key, server value and signature), read in that order
 * after a type byte. That byte must equal the message type chosen by the calling constructor. The
 * public constructor expects c_SUK.c_H9, and KexDhGexReplyMessage passes its own type through the
 * protected constructor.
 */
using System;
using System.Text;
using System.Globalization;

namespace ComponentPro.Net
{
  internal class KexDhReplyMessage : c_YSK
  {
    private byte[] hostKey;
    private byte[] serverValue;
    private byte[] signature;

    public byte[] GetServerValue()
    {
      return this.serverValue;
    }

    public byte[] GetSignature()
    {
      // A 40-byte signature under a host key whose first string is "ssh-dss" is returned wrapped:
      // that key type string comes first, then the signature bytes. Every other signature comes
      // back exactly as received.
      if (this.signature.Length == 40)
      {
        string keyType = new c_VSK(this.hostKey, 0, this.hostKey.Length, c_HZ.c_UZ).c_CRA();
        if (keyType == "ssh-dss")
        {
          c_XSK writer = new c_XSK(c_HZ.c_UZ);
          c_YSK.c_LRA(writer, keyType);
          c_YSK.c_LRA(writer, this.signature, false);
          return writer.ToArray();
        }
      }
      return this.signature;
    }

    public byte[] GetHostKey()
    {
      return this.hostKey;
    }

    protected KexDhReplyMessage(byte[] data, int offset, int count, c_SUK expectedMessage, Encoding encoding)
    {
      c_VSK reader = new c_VSK(data, offset, count, encoding);
      byte messageType = reader.c_DNA();
      if (messageType != (byte) expectedMessage)
        throw new SecureShellException(c_OTK.c_Y0, string.Format((IFormatProvider) CultureInfo.InvariantCulture, "Unexpected packet {0}.", (object) messageType));
      this.hostKey = reader.c_WSK();
      this.serverValue = reader.c_WSK();
      this.signature = reader.c_WSK();
    }

    public KexDhReplyMessage(byte[] data, int offset, int count, Encoding encoding)
      : this(data, offset, count, c_SUK.c_H9, encoding)
    {
    }
  }
}
