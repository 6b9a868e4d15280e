/*
 * Represents a channel open failure that holds the recipient channel, a reason code, a description
 * and a language tag. One constructor builds it for sending with an empty language tag; the other
 * parses a received message and throws SecureShellException when the first byte is not 92.
 */
using System.Text;
using ComponentPro.Net;
class c_PE : c_TG
{
    private uint recipientChannel;
    private uint reasonCode;
    private string description;
    private string language;
    /// <summary>
    /// The field order matches the parsing constructor: channel, reason code, description, then
    /// language. The language tag has no accessor and is kept only for writing.
    /// </summary>
    public override void c_S3B(c_SG writer)
    {
        c_TG.c_S3B(writer, (byte)92);                        // SSH_MSG_CHANNEL_OPEN_FAILURE
        c_TG.c_S3B(writer, recipientChannel);
        c_TG.c_S3B(writer, reasonCode);
        c_TG.c_S3B(writer, description);
        c_TG.c_S3B(writer, language);
    }

    public uint c_N8B { get { return recipientChannel; } } 
    public uint c_O8B { get { return reasonCode; } } 
    public string c_WKB { get { return description; } } 

    public c_PE(uint recipientChannel, uint reasonCode, string description)
    {
        this.recipientChannel = recipientChannel; this.reasonCode = reasonCode; this.description = description; language = "";
    }

    public c_PE(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_RG reader = new c_RG(buffer, offset, count, encoding);

        byte type = reader.c_N3B();

        if (type != 92) // SSH_MSG_CHANNEL_OPEN_FAILURE
        {
            throw new SecureShellException(c_GF.D, string.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected packet {0}.", type));
        }

        recipientChannel = reader.c_P3B(); // The recipient channel
        reasonCode = reader.c_P3B(); // Reason code
        description = reader.c_Q3B(); // description about what failed
        language = reader.c_Q3B(); // language tag
    }
}
