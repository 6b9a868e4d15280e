/*
 * Builds the SFTP RMDIR request: WriteTo writes the type byte, the request id and the directory
 * path in that order, and ToString renders the same id and path for logging.
 */
using System.IO;

namespace ComponentPro.Net
{
  /// <summary>
  /// SSH_FXP_RMDIR
  /// </summary>
  internal class SftpRemoveDirectoryRequest : SftpPacket
  {

    private uint requestId;
    private string path;

    public SftpRemoveDirectoryRequest(uint requestId, string path) : base ((byte) SftpPacketType.RmDir)
    {
      this.requestId = requestId;
      this.path = path;
    }

    override public string ToString()
    {
      return string.Format("SSH_FXP_RMDIR Id: {0}, Path: '{1}'", this.requestId, this.path);
    }

    override public void WriteTo(SftpPacketWriter writer)
    {
      SftpPacket.Write(writer, (byte) SftpPacketType.RmDir);
      SftpPacket.Write(writer, this.requestId);
      SftpPacket.Write(writer, this.path);
    }
  }

}
