/*
 * Builds an SSH_FXP_FSTAT request asking for the attributes of an open handle; every field is
 * readonly and fixed at construction.
 */
using System.Globalization;
using ComponentPro.Net;

internal class FStatMessage : SftpMessage
{
    #region Properties
    private readonly int _version;

    private readonly uint _requestId;

    private readonly byte[] _handle;

    private readonly ComponentPro.Net.SftpAttributeFlags _flags;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)8);
        Write(writer, _requestId);
        Write(writer, _handle, false);

        // The attribute-flags word is appended only when the version passed in is above 3. For
        // example, version 3 produces type byte, id and handle only, while version 4 adds the
        // flags as a fourth field.
        if (_version > 3)
        {
            Write(writer, (uint)_flags);
        }
    }

    #region Constructors

    public FStatMessage(uint requestId, byte[] handle, 
        ComponentPro.Net.SftpAttributeFlags flags,
        int version)
    {
        _version = version;
        _requestId = requestId;
        _handle = handle;
        _flags = flags;
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_FSTAT, Handle: 0x{0}, Id: {1}", 
            ToString(_handle), 
            _requestId);
    }
}
