/*
 * Represents a channel open confirmation with recipient and sender channel numbers, an initial
 * window size and a maximum packet size. It is either parsed from a received message or built to
 * send.
 */
using System;
using System.Text;
using ComponentPro.Net;

class c_QE : c_TG
{
    private uint recipientChannel;
    private uint senderChannel;
    private uint windowSize;
    private uint maxPacketSize;
    public uint c_N8B { get { return recipientChannel; } }
    public uint c_F8B { get { return senderChannel; } }
    public uint c_G8B { get { return windowSize; } }
    /// <summary>
    /// Clamps the unsigned value to the int range, so a peer value of 0x80000000 reads as
    /// int.MaxValue while 32768 is returned unchanged.
    /// </summary>
    public int c_T8B { get { return maxPacketSize <= int.MaxValue ? (int)maxPacketSize : int.MaxValue; } }

    public override void c_S3B(c_SG writer)
    {
        c_TG.c_S3B(writer, (byte)91); // SSH_MSG_CHANNEL_OPEN_CONFIRMATION
        c_TG.c_S3B(writer, recipientChannel);
        c_TG.c_S3B(writer, senderChannel);
        c_TG.c_S3B(writer, windowSize);
        c_TG.c_S3B(writer, maxPacketSize);
    }

    public c_QE(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_RG reader = new c_RG(buffer, offset, count, encoding);

        byte type = reader.c_N3B();

        if (type != 91) // SSH_MSG_CHANNEL_OPEN_CONFIRMATION
        {
            throw new SecureShellException(c_GF.D, String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected packet {0}.", type));
        }
            
        recipientChannel = reader.c_P3B();  // The recipient channel
        senderChannel = reader.c_P3B();  // The sender channel
        windowSize = reader.c_P3B();  // The initial window size
        maxPacketSize = reader.c_P3B();  // The maximum packet size
    }

    public c_QE(uint recipientChannel, uint senderChannel, uint windowSize)
    {
        this.recipientChannel = recipientChannel;
        this.senderChannel = senderChannel;
        this.windowSize = windowSize;

        // Caps the packet size at 16384 and never lets it exceed the window: a window of 8192
        // gives 8192, and a window of 65536 gives 16384.
        maxPacketSize = Math.Min(windowSize, 16384);
    }
}
