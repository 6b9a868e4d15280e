/*
 * Parses a user-authentication failure message: the first byte must be 51, followed by a name list
 * of methods that may continue and a flag for partial success. Any other first byte raises
 * SecureShellException.
 */
using System.Text;
using ComponentPro.Net;
using System.Globalization;
class c_EE : c_TG
{
    private string[] methods;
    private bool partialSuccess;
    public string[] c_A7B { get { return methods; } }
    public bool c_B7B { get { return partialSuccess; } }

    public c_EE(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_RG reader = new c_RG(buffer, offset, count, encoding);

        byte type = reader.c_N3B();

        if (type != 51) // SSH_MSG_USERAUTH_FAILURE
        {
            throw new SecureShellException(c_GF.D, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", type));
        }

        methods = reader.c_R4B();
        partialSuccess = reader.c_S4B();
    }
}
