/*
 * Represents a window adjust message for one channel, giving the number of bytes to add to that
 * channel's window. It is built for sending from two values or parsed from a received message,
 * where any first byte other than 93 throws SecureShellException.
 */
using System.Text;
using System.Globalization;
using ComponentPro.Net;

class c_SE : c_TG
{
    private uint recipientChannel;
    private uint bytesToAdd;
    public uint c_N8B { get { return recipientChannel; } }
    public uint c_E9B { get { return bytesToAdd; } }

    public override void c_S3B(c_SG writer)
    {
        c_TG.c_S3B(writer, (byte)93); // SSH_MSG_CHANNEL_WINDOW_ADJUST
        c_TG.c_S3B(writer, recipientChannel);
        c_TG.c_S3B(writer, bytesToAdd);
    }

    /// <summary>
    /// Neither value is checked, so a bytesToAdd of zero is written as it is.
    /// </summary>
    public c_SE(uint recipientChannel, uint bytesToAdd)
    {
        this.recipientChannel = recipientChannel;
        this.bytesToAdd = bytesToAdd;
    }

    public c_SE(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_RG reader = new c_RG(buffer, offset, count, encoding);

        byte type = reader.c_N3B(); // byte SSH_MSG_CHANNEL_WINDOW_ADJUST (93)
        if (type != 93) // SSH_MSG_CHANNEL_WINDOW_ADJUST
        {
            throw new SecureShellException(c_GF.D, string.Format(CultureInfo.InvariantCulture, "Unexpected packet {0}.", type));
        }

        recipientChannel = reader.c_P3B(); // The recipient channel
        bytesToAdd = reader.c_P3B(); // The bytes to add
    }
}
