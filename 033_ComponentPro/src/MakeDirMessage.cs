/*
 * Builds an SSH_FXP_MKDIR request for a path: type byte, request id, path string and an attribute
 * block serialized against the server's VersionMessage.
 */
using ComponentPro.Net;
using System.Globalization;

internal class MakeDirMessage : SftpMessage
{
    private VersionMessage _version;

    #region Properties
    private uint _requestId;

    private string _path;

    private SftpFileAttributes _attributes;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)14);
        Write(writer, _requestId);
        Write(writer, _path);
        _attributes.Write(writer, _version);
    }

    #region Constructors

    public MakeDirMessage(uint requestId, string path, VersionMessage version)
    {
        _version = version;
        _requestId = requestId;
        _path = path;
        // No attributes come from the caller; whatever a newly constructed SftpFileAttributes
        // holds is what Write serializes for the new directory.
        _attributes = new SftpFileAttributes();
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_MKDIR, Path: '{0}', Id: {1}", 
            _path, 
            _requestId);
    }

}
