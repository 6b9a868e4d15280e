/*
 * Represents a request failure, which carries no data after the byte 82. The parameterless
 * constructor builds one to send, and the other constructor checks the first byte of a received
 * message.
 */
using System.Text;
using System.Globalization;
using ComponentPro.Net;

class c_NE : c_TG
{
    public override void c_S3B(c_SG writer)
    {
        c_TG.c_S3B(writer, (byte)82); // SSH_MSG_REQUEST_FAILURE
    }

    public c_NE(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_RG reader = new c_RG(buffer, offset, count, encoding);

        byte type = reader.c_N3B();
        if (type != 82) // SSH_MSG_REQUEST_FAILURE
        {
            throw new SecureShellException(c_GF.D, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", type));
        }
    }

    public c_NE() { }
}
