/*
 * Builds the SFTP SETSTAT request for a path: WriteTo writes the type byte, the request id and the
 * path, then has the attributes object write itself against the negotiated version response, so
 * the attribute layout follows that version. ToString leaves the attributes out.
 */
using System.IO;

namespace ComponentPro.Net
{
  /// <summary>
  /// SSH_FXP_SETSTAT
  /// </summary>
  internal class SftpSetStatRequest : SftpPacket
  {

    private ComponentPro.Net.SftpFileAttributes attributes;
    private string path;
    private uint requestId;
    private SftpVersionResponse version;

    public SftpSetStatRequest(uint requestId, string path, ComponentPro.Net.SftpFileAttributes attributes, SftpVersionResponse version) : base ((byte) SftpPacketType.SetStat)
    {
      this.requestId = requestId;
      this.path = path;
      this.attributes = attributes;
      this.version = version;
    }

    override public string ToString()
    {
      return string.Format("SSH_FXP_SETSTAT Id: {0}, Path: '{1}'", this.requestId, this.path);
    }

    override public void WriteTo(SftpPacketWriter writer)
    {
      SftpPacket.Write(writer, (byte) SftpPacketType.SetStat);
      SftpPacket.Write(writer, this.requestId);
      SftpPacket.Write(writer, this.path);
      this.attributes.Write(writer, this.version);
    }

  }

}
