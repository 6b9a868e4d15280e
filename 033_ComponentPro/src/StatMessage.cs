/*
 * Builds either an SSH_FXP_STAT or an SSH_FXP_LSTAT request for a path, chosen by followLinks,
 * with an attribute-flags word added only for newer protocol versions.
 */
using System.Globalization;
using ComponentPro.Net;

internal class StatMessage : SftpMessage
{
    private int _version;
    #region Properties
    private bool _followLinks;
    private uint _requestId;
    private string _path;
    private ComponentPro.Net.SftpAttributeFlags _flags;
    #endregion

    public override void Write(PacketWriter writer)
    {
        // A true followLinks selects the byte that ToString labels SSH_FXP_STAT; false selects
        // SSH_FXP_LSTAT, which asks about a symbolic link itself rather than its target.
        if (_followLinks)
        {
            Write(writer, (byte)17);
        }
        else
        {
            Write(writer, (byte)7);
        }

        Write(writer, _requestId);
        Write(writer, _path);

        // As in FStatMessage, the flags are sent only for versions above 3.
        if (_version > 3)
        {
            Write(writer, (uint)_flags);
        }
    }

    #region Constructors

    public StatMessage(uint requestId, string path,
        bool followLinks, ComponentPro.Net.SftpAttributeFlags flags,
        int version)
    {
        _version = version;
        _requestId = requestId;
        _path = path;
        _followLinks = followLinks;
        _flags = flags;
    }

    #endregion

    public override string ToString()
    {
        // ToString keys on the same flag as Write, so the logged name matches the type byte that
        // was sent.
        if (_followLinks)
            return string.Format(CultureInfo.InvariantCulture, 
                "SSH_FXP_STAT, Path: '{0}', Id: {1}", 
                _path, 
                _requestId);

        return string.Format(CultureInfo.InvariantCulture, 
            "SSH_FXP_LSTAT, Path: '{0}', Id: {1}", 
            _path,
            _requestId);
    }
}
