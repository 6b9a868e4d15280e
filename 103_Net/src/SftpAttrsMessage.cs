/*
 * Parses an SSH_FXP_ATTRS reply from a byte range. c_OW reads the type byte, which must equal
 * ATTRS, and then the request id. The same reader goes to SftpFileAttributes with the protocol
 * version, so attribute parsing starts right where the id ended.
 */
using System;
using ComponentPro.Net;

internal class SftpAttrsMessage : c_LU
{
    public SftpAttrsMessage(byte[] buffer, int offset, int count,
        System.Text.Encoding encoding, int version)
    {
        c_OW reader = new c_OW(buffer, offset, count, encoding);
        byte messageType = reader.c_Q7A();

        // On a type mismatch the constructor throws before any field is set, so no half-built
        // message exists.
        if (messageType != (byte)SSH_FXP.ATTRS)
        {
            throw new InvalidOperationException("Invalid message.");
        }

        this.requestId = reader.c_B5D();
        this.attributes = new SftpFileAttributes(reader, version);
    }

    public uint RequestId
    {
        get
        {
            return this.requestId;
        }
    }

    public SftpFileAttributes Attributes
    {
        get
        {
            return this.attributes;
        }
    }

    public override string ToString()
    {
        return String.Format(System.Globalization.CultureInfo.InvariantCulture,
            "SSH_FXP_ATTRS (Id:{0})", this.requestId);
    }

    private uint requestId;
    private SftpFileAttributes attributes;
}
