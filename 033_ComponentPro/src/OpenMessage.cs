/*
 * Builds an SSH_FXP_OPEN request: type byte, request id, path, the open flags and an attribute
 * block serialized against the server's VersionMessage.
 */
using ComponentPro.Net;
using System.Globalization;

internal class OpenMessage : SftpMessage
{
    private VersionMessage _version;

    #region Properties
    private uint _requestId;

    private string _path;

    private uint _flags;

    private SftpFileAttributes _attributes;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)3);
        Write(writer, _requestId);
        Write(writer, _path);
        Write(writer, _flags);
        _attributes.Write(writer, _version);
    }

    #region Constructors

    public OpenMessage(uint requestId,
        string path, SftpOpenFlags flags,
        VersionMessage version)
    {
        _version = version;
        _requestId = requestId;
        _path = path;
        // The SftpOpenFlags value is kept as its raw uint, so Write sends the bit pattern
        // unchanged and ToString shows it as a number rather than flag names.
        _flags = (uint)flags;
        // Attributes are not taken from the caller; a default SftpFileAttributes is sent with
        // every open.
        _attributes = new SftpFileAttributes();
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_OPEN, Path: '{0}', Flags: {1}, Id: {2}", 
            _path, 
            _flags, 
            _requestId);
    }
}
