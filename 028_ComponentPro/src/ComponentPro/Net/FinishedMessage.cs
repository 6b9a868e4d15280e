/*
 * Holds the verify data of a Finished handshake message. The data is either parsed from received
 * bytes, skipping the four-byte header, or supplied by the caller for sending. GetContent writes
 * it after that header.
 */
namespace ComponentPro.Net
{
using System;

internal class FinishedMessage : HandshakeMessage
{

    private byte[] verifyData;

    public override int ContentSize
    {
        get
        {
            return 4 + verifyData.Length;
        }
    }

    public override void GetContent(byte[] buf, int offset)
    {
        base.GetContent(buf, offset);
        verifyData.CopyTo(buf, offset + 4);
    }

    public byte[] VerifyData
    {
        get
        {
            return verifyData;
        }
    }

    public FinishedMessage(byte[] buf, int offset, int length)
        : base(HandshakeMessageType.Finished)
    {
        // A valid message needs the four-byte header plus at least one byte of verify data.
        if (length < 5)
            throw new SslException(AlertDescription.DecodeError, "Invalid Finished verify data.");

        verifyData = new byte[length - 4];
        Array.Copy(buf, offset + 4, verifyData, 0, length - 4);
    }

    public FinishedMessage(byte[] verDt)
        : base(HandshakeMessageType.Finished)
    {
        verifyData = verDt;
    }
}
}
