/*
 * Serializes a GSSAPI MIC message: the byte 66 followed by the MIC bytes given to the constructor.
 */
using ComponentPro.Net;
class c_KE : c_TG
{
    private byte[] mic;

    public override void c_S3B(c_SG writer)
    {
        c_TG.c_S3B(writer, (byte)66);  // SSH_MSG_USERAUTH_GSSAPI_MIC
        c_TG.c_S3B(writer, mic, false);
    }

    public byte[] c_Y6B { get { return mic; } }
    public c_KE(byte[] mic) { this.mic = mic; }
}
