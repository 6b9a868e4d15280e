/*
 * Serializes an information response: the byte 61, the number of responses as a uint, then each
 * response string. With no arguments, the count written is zero.
 */
using ComponentPro.Net;
class c_GE : c_TG
{
    private string[] responses;

    public override void c_S3B(c_SG writer)
    {
        c_TG.c_S3B(writer, (byte)61);  // SSH_MSG_USERAUTH_INFO_RESPONSE
        c_TG.c_S3B(writer, (uint)responses.Length);
        for (int i = 0; i < responses.Length; i++)
        {
            c_TG.c_S3B(writer, responses[i]);
        }
    }

    public c_GE(params string[] responses) { this.responses = responses; }

}
