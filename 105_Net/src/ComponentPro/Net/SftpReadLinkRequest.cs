/*
 * Builds the SFTP READLINK request: WriteTo writes the type byte, the request id and the link path
 * as a string, in that order, and ToString shows the id and path for logs.
 */
using System.IO;

namespace ComponentPro.Net
{
  /// <summary>
  /// SSH_FXP_READLINK
  /// </summary>
  internal class SftpReadLinkRequest : SftpPacket
  {

    private uint requestId;
    private string path;

    public SftpReadLinkRequest(uint requestId, string readPath) : base ((byte) SftpPacketType.ReadLink)
    {
      this.requestId = requestId;
      this.path = readPath;
    }

    override public string ToString()
    {
      return string.Format("SSH_FXP_READLINK Id: {0}, Path: '{1}'", this.requestId, this.path);
    }

    override public void WriteTo(SftpPacketWriter writer)
    {
      SftpPacket.Write(writer, (byte) SftpPacketType.ReadLink);
      SftpPacket.Write(writer, this.requestId);
      SftpPacket.Write(writer, this.path);
    }
  }

}
