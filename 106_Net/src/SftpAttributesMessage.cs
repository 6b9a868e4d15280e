using System;
using System.Text;
using ComponentPro.Net;

/// <summary>Represents contents of a SSH_FXP_ATTRS servier response message.</summary>
/// <remarks>Its constructor analyzes byte array returned from the server.</remarks>
internal class SftpAttributesMessage : c_ev
{
    private readonly SftpFileAttributes attributes;
    uint requestId;

    /// <summary>
    /// Parses one reply from data[startIndex..startIndex+count) in this order: the type byte, then
    /// the request id, then the attribute block. The order must not change, because each read moves
    /// the reader forward.
    /// </summary>
    public SftpAttributesMessage(byte[] data, int startIndex, int count, Encoding encoding, int oldServerTimeOffset)
        : base((byte)105)
    {
        c_ew reader = new c_ew(data, startIndex, count, encoding);
        // The first byte must be the same type code given to the base constructor. Any other reply
        // type is rejected here, before any further field is read.
        if (reader.c_858535f1() != 105)
            throw new InvalidOperationException("Invalid message.");
        requestId = reader.c_b35243b2();
        // oldServerTimeOffset is passed through unchanged so that the attribute parser can adjust
        // the time values it reads.
        attributes = new SftpFileAttributes(reader, oldServerTimeOffset);
    }

    /// <summary>Returns a <see langword="string" /> that represents the current object.</summary>
    /// <returns>A <see langword="string" /> that represents the current object.</returns>
    public override string ToString()
    {
        // Only the request id is shown. The attributes are left out.
        return string.Format("SSH_FXP_ATTRS Id: {0}", requestId);
    }

    /// <summary>Gets attributes of a file.</summary>
    public SftpFileAttributes Attributes
    {
        get { return attributes; }
    }

    /// <summary>Gets the ID of the request.</summary>
    public uint RequestId
    {
        get { return requestId; }
    }
}
