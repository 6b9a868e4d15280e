/*
 * Handles a global request success message: it either parses one, with the request type deciding
 * which values follow, or serializes stored values after the byte 81.
 */
using System;
using ComponentPro.Net;
class c_LE : c_TG
{
    private object[] values;
    public object[] c_U7B { get { return values; } }

    public override void c_S3B(c_SG writer)
    {
        c_TG.c_S3B(writer, (byte)81); // SSH_MSG_REQUEST_SUCCESS
        c_TG.c_S3B(writer, values);
    }

    public c_LE(byte[] buffer, int offset, int count, System.Text.Encoding encoding, c_WE requestType)
    {
        c_RG reader = new c_RG(buffer, offset, count, encoding);

        byte type = reader.c_N3B();
        if (type != 81) // SSH_MSG_REQUEST_SUCCESS
        {
            throw new SecureShellException(c_GF.D, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected packet {0}.", type));
        }

        // Only the type byte is checked against the message itself, and the request type decides
        // what follows: c_WE.A and c_WE.C carry nothing, c_WE.B carries one uint, and any other
        // type throws NotSupportedException.
        switch (requestType)
        {
        case c_WE.A:
        case c_WE.C:
            values = new object[0];
            break;
        case c_WE.B:
            values = new object[1];
            values[0] = reader.c_P3B();
            break;
        default:
            throw new NotSupportedException();
        }
    }

   /// <summary>
   /// Leaves values null.
   /// </summary>
   public c_LE() { }
}
