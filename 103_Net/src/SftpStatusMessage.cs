/*
 * Parses an SSH_FXP_STATUS reply. After the type check it reads the request id and the status
 * code, then a message string only while c_B4F is above zero.
 */
using System;
using System.Globalization;
using System.Text;
using ComponentPro.Net;

internal class SftpStatusMessage : c_LU
{
    private uint requestId;
    private uint statusCode;
    private string message;

    public SftpStatusMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
        c_OW reader = new c_OW(buffer, offset, count, encoding);
        byte messageType = reader.c_Q7A();

        if (messageType != (byte)SSH_FXP.STATUS)
        {
            throw new InvalidOperationException("Invalid message.");
        }

        this.requestId = reader.c_B5D();
        this.statusCode = reader.c_B5D();
        // If c_B4F is zero or below, no message is read and Message becomes an empty string rather
        // than null. Callers and ToString can then use it without a null check.
        if (reader.c_B4F > 0)
        {
            this.message = reader.c_JBB();
        }
        else
        {
            this.message = "";
        }
    }

    public uint RequestId
    {
        get
        {
            return this.requestId;
        }
    }

    public uint StatusCode
    {
        get
        {
            return this.statusCode;
        }
    }

    public string Message
    {
        get
        {
            return this.message;
        }
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_STATUS (Id:{0}, Code:{1}, Msg:'{2}')", this.requestId, this.statusCode, this.message);
    }
}
