/*
 * Builds an SSH_FXP_FSETSTAT request that applies attributes to a file already open by handle. The
 * packet is the type byte, request id and handle, followed by the attribute block.
 */
using System.Globalization;
using ComponentPro.Net;

internal class FSetStatMessage : SftpMessage
{
    private VersionMessage _version;

    #region Properties
    private uint _requestId;

    private byte[] _handle;

    private SftpFileAttributes _attributes;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)10);
        Write(writer, _requestId);
        Write(writer, _handle, false);
        // The attribute block is serialized by SftpFileAttributes itself and is handed the
        // server's VersionMessage, which is why the constructor has to receive one.
        _attributes.Write(writer, _version);
    }

    #region Constructors

    public FSetStatMessage(uint requestId, byte[] handle,
        SftpFileAttributes attributes,
        VersionMessage version)
    {
        _version = version;
        _requestId = requestId;
        _handle = handle;
        _attributes = attributes;
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_FSETSTAT, Handle: 0x{0}, Id: {1}", 
            ToString(_handle), 
            _requestId);
    }
}
