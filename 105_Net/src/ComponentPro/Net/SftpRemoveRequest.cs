/*
 * Builds the SFTP REMOVE request for a file: WriteTo writes the type byte, the request id and the
 * path in that order, and ToString renders the same id and path for logging.
 */
using System.IO;

namespace ComponentPro.Net
{
  /// <summary>
  /// SSH_FXP_REMOVE
  /// </summary>
  internal class SftpRemoveRequest : SftpPacket
  {
    private uint requestId;
    private string path;

    public SftpRemoveRequest(uint requestId, string path) : base ((byte) SftpPacketType.Remove)
    {
      this.requestId = requestId;
      this.path = path;
    }

    override public string ToString()
    {
      return string.Format("SSH_FXP_REMOVE Id: {0}, Path: '{1}'", this.requestId, this.path);
    }

    override public void WriteTo(SftpPacketWriter writer)
    {
      SftpPacket.Write(writer, (byte) SftpPacketType.Remove);
      SftpPacket.Write(writer, this.requestId);
      SftpPacket.Write(writer, this.path);
    }
  }

}
