/*
 * Carries a GSSAPI token with message byte 61, built either from a token to send or by parsing a
 * received message. c_S3B writes the type byte and then the token, and the parsing constructor
 * rejects any other first byte with SecureShellException.
 */
using System.Text;
using System.Globalization;
using ComponentPro.Net;
using System.Security.Cryptography;
class c_JE : c_TG
{
    private byte[] token;

    public override void c_S3B(c_SG writer)
    {
        c_TG.c_S3B(writer, (byte)61);  // SSH_MSG_USERAUTH_GSSAPI_TOKEN
        c_TG.c_S3B(writer, token, false);
    }

    public byte[] c_Y6B { get { return token; } } 
    public c_JE(byte[] token) { this.token = token; }

    public c_JE(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_RG reader = new c_RG(buffer, offset, count, encoding);

        byte type = reader.c_N3B();

        if (type != 61) // SSH_MSG_USERAUTH_GSSAPI_TOKEN
        {
            throw new SecureShellException(c_GF.D, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", type));
        }

        token = reader.c_U3B();
    }
}
