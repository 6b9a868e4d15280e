/*
 * Holds an SSH_FXP_DATA message in one of two ways. It is either built from a request id and an
 * expected length with no payload, or parsed from a byte range where the payload follows the
 * request id.
 */
using System;
using System.Globalization;
using System.Text;

internal class SftpDataMessage : c_LU
{
    private uint requestId;
    private byte[] data;
    private int length;

    /// <summary>
    /// Data stays null on this path; only RequestId and Length carry values.
    /// </summary>
    public SftpDataMessage(uint requestId, int length)
    {
        this.requestId = requestId;
        this.length = length;
    }

    public SftpDataMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_OW reader = new c_OW(buffer, offset, count, encoding);
        byte messageType = reader.c_Q7A();

        if (messageType != (byte)SSH_FXP.DATA)
        {
            throw new InvalidOperationException("Invalid message.");
        }

        this.requestId = reader.c_B5D();
        this.data = reader.c_NVH();
        // Length comes from the parsed payload, so a 512-byte payload gives 512.
        this.length = this.data.Length;
    }

    public uint RequestId
    {
        get
        {
            return this.requestId;
        }
    }

    public byte[] Data
    {
        get
        {
            return this.data;
        }
    }

    public int Length
    {
        get
        {
            return this.length;
        }
    }

    /// <summary>
    /// A length of 1 prints "byte"; any other value, including 0, prints "bytes".
    /// </summary>
    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_DATA (Id:{0}, Len:{1} byte{2})", this.requestId, this.length, (this.length == 1 ? "" : "s"));
    }
}
