/*
 * Builds the SFTP REALPATH request asking the server to resolve a path: WriteTo writes the type
 * byte, the request id and the path string in that order, and ToString shows id and path.
 */
using System.IO;

namespace ComponentPro.Net
{
  /// <summary>
  /// SSH_FXP_REALPATH
  /// </summary>
  internal class SftpRealPathRequest : SftpPacket
  {
    private uint requestId;
    private string path;

    public SftpRealPathRequest(uint requestId, string path) : base ((byte) SftpPacketType.RealPath)
    {
      this.requestId = requestId;
      this.path = path;
    }

    override public string ToString()
    {
      return string.Format("SSH_FXP_REALPATH Id: {0}, Path: '{1}'", this.requestId, this.path);
    }

    override public void WriteTo(SftpPacketWriter writer)
    {
      SftpPacket.Write(writer, (byte) SftpPacketType.RealPath);
      SftpPacket.Write(writer, this.requestId);
      SftpPacket.Write(writer, this.path);
    }
  }

}
