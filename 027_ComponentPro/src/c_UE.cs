/*
 * Serializes a channel data message: the byte 94, the recipient channel, then count bytes from the
 * buffer starting at offset.
 */
using ComponentPro.Net;

class c_UE : c_TG
{
    private uint recipientChannel;
    private byte[] data;
    private int offset;
    private int count;

    public override void c_S3B(c_SG writer)
    {
        c_TG.c_S3B(writer, (byte)94); // SSH_MSG_CHANNEL_DATA
        c_TG.c_S3B(writer, recipientChannel);
        c_TG.c_S3B(writer, data, offset, count, false);
    }

    /// <summary>
    /// Keeps a reference to the caller's buffer instead of copying it, so the bytes written are
    /// whatever the buffer holds when c_S3B runs.
    /// </summary>
    public c_UE(uint recipientChannel, byte[] buffer, int offset, int count)
    {
        this.recipientChannel = recipientChannel;
        data = buffer;
        this.offset = offset;
        this.count = count;
    }
}
