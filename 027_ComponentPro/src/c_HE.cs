/*
 * Parses the GSSAPI response for the chosen mechanism. After the type byte 60 it reads one byte
 * string and passes it to c_SP.c_AMB, and the result is exposed as c_DDB.
 */
using System.Text;
using System.Globalization;
using ComponentPro.Net;
class c_HE : c_TG
{
    private c_SP mechanism;
    public c_SP c_DDB { get { return mechanism; } }

    public c_HE(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_RG reader = new c_RG(buffer, offset, count, encoding);

        byte type = reader.c_N3B();

        if (type != 60) // SSH_MSG_USERAUTH_GSSAPI_RESPONSE
        {
            throw new SecureShellException(c_GF.D, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", type));
        }

        byte[] data = reader.c_U3B();
        mechanism = c_SP.c_AMB(data);
    }
}
