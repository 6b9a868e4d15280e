/*
 * Parses an SSH_FXP_HANDLE reply by confirming the type byte, then reading the request id and the
 * handle bytes. The result is the same kind of byte[] handle that SftpReadMessage,
 * SftpWriteMessage and SftpCloseMessage take.
 */
using System;
using System.Globalization;
using System.Text;

internal class SftpHandleMessage : c_LU
{
    private uint requestId;
    private byte[] handle;

    public SftpHandleMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_OW reader = new c_OW(buffer, offset, count, encoding);
        byte messageType = reader.c_Q7A();

        // A different type byte throws InvalidOperationException, so nothing is parsed.
        if (messageType != (byte)SSH_FXP.HANDLE)
        {
            throw new InvalidOperationException("Invalid message.");
        }

        this.requestId = reader.c_B5D();
        this.handle = reader.c_NVH();
    }

    public uint RequestId
    {
        get
        {
            return this.requestId;
        }
    }

    public byte[] Handle
    {
        get
        {
            return this.handle;
        }
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_HANDLE (Id:{0}, Handle:0x{1})", this.requestId,
            c_LU.c_YFB(this.handle));
    }
}
