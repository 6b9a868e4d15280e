/*
 * Builds the SFTP RENAME request: WriteTo writes the type byte, the request id, then the old and
 * new paths, and ToString shows all three.
 */
using System.IO;

namespace ComponentPro.Net
{
  /// <summary>
  /// SSH_FXP_RENAME
  /// </summary>
  internal class SftpRenameRequest : SftpPacket
  {

    private uint requestId;
    private string oldPath;
    private string newPath;

    public SftpRenameRequest(uint requestId, string oldPath, string newPath) : base ((byte) SftpPacketType.Rename)
    {
      this.requestId = requestId;
      this.oldPath = oldPath;
      this.newPath = newPath;
    }

    override public string ToString()
    {
      return string.Format("SSH_FXP_RENAME Id: {0}, Old Path: '{1}', New Path: '{2}'", this.requestId, this.oldPath, this.newPath);
    }

    override public void WriteTo(SftpPacketWriter writer)
    {
      SftpPacket.Write(writer, (byte) SftpPacketType.Rename);
      SftpPacket.Write(writer, this.requestId);
      // The old path must come before the new one; swapping these two lines would rename in the
      // opposite direction.
      SftpPacket.Write(writer, this.oldPath);
      SftpPacket.Write(writer, this.newPath);
    }

  }
}
