/*
 * Builds an SSH_FXP_SETSTAT request that applies attributes to a path. c_MBB writes the type,
 * request id and path, then hands the writer to the attributes object together with the stored
 * version object.
 */
using System;
using System.Globalization;
using ComponentPro.Net;

internal class SftpSetStatMessage : c_LU
{
    private SftpVersionMessage version;    
    private uint requestId;
    private string path;
    private SftpFileAttributes attributes;

    public override void c_MBB(c_PW writer)
    {
        c_LU.c_MBB(writer, (byte)SSH_FXP.SETSTAT);
        c_LU.c_MBB(writer, this.requestId);
        c_LU.c_MBB(writer, this.path);
        this.attributes.c_MBB(writer, this.version);
    }

    public SftpSetStatMessage(uint requestId, string path, SftpFileAttributes attributes,
        SftpVersionMessage version)
    {
        this.version = version;
        this.requestId = requestId;
        this.path = path;
        // The caller's attributes object is stored by reference, so its state when c_MBB runs is
        // what gets encoded.
        this.attributes = attributes;
    }

    public override string ToString()
    {
        return String.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_SETSTAT (Id:{0}, Path:'{1}')", this.requestId, this.path);
    }
}
