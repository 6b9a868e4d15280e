/*
 * Builds an SSH_FXP_SETSTAT request that applies caller-supplied attributes to a path: type byte,
 * request id and path, then the attribute block.
 */
using ComponentPro.Net;
using System.Globalization;

internal class SetStatMessage : SftpMessage
{
    private VersionMessage _version;

    #region Properties
    private uint _requestId;

    private string _path;
    private SftpFileAttributes _attributes;
    #endregion

    public override void Write(PacketWriter writer)
    {
        Write(writer, (byte)9);
        Write(writer, _requestId);
        Write(writer, _path);
        // Serialization of the attributes is left to SftpFileAttributes, and the VersionMessage
        // kept from the constructor is used here and nowhere else.
        _attributes.Write(writer, _version);
    }

    #region Constructors

    public SetStatMessage(uint requestId, string path,
        ComponentPro.Net.SftpFileAttributes attributes, VersionMessage version)
    {
        _version = version;
        _requestId = requestId;
        _path = path;
        _attributes = attributes;
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_SETSTAT, Path: '{0}', Id: {1}", 
            _path, 
            _requestId);
    }
}
