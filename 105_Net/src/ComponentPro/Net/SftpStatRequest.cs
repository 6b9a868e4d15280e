/*
 * Builds an SFTP STAT or LSTAT request: doNotReplaceReadLink true picks STAT and false picks
 * LSTAT, and the base constructor, ToString and WriteTo all make the same choice. The version
 * number decides whether attribute flags are sent.
 */
using System;
using System.IO;

namespace ComponentPro.Net
{
  /// <summary>
  /// SSH_FXP_STAT, SSH_FXP_LSTAT
  /// </summary>
  internal class SftpStatRequest : SftpPacket
  {

    private SftpAttributeFlags flags;
    private bool doNotReplaceReadLink;
    private string path;
    private uint requestId;
    private int version;

    public SftpStatRequest(uint requestId, string path, bool doNotReplaceReadLink, SftpAttributeFlags flags, int version) : base((doNotReplaceReadLink ? (byte) SftpPacketType.Stat : (byte) SftpPacketType.LStat))
    {
      this.version = version;
      this.requestId = requestId;
      this.path = path;
      this.doNotReplaceReadLink = doNotReplaceReadLink;
      this.flags = flags;
    }

    override public string ToString()
    {
      if (doNotReplaceReadLink)
        return string.Format("SSH_FXP_STAT Id: {0}, Path: '{1}'", this.requestId, this.path);
      else
        return string.Format("SSH_FXP_LSTAT Id: {0}, Path: '{1}'", this.requestId, this.path);
    }

    override public void WriteTo(SftpPacketWriter writer)
    {
      if (doNotReplaceReadLink)
        SftpPacket.Write(writer, (byte) SftpPacketType.Stat);
      else
        SftpPacket.Write(writer, (byte) SftpPacketType.LStat);

      SftpPacket.Write(writer, this.requestId);
      // For version 3 or below the packet ends after the path; from version 4 on, the requested
      // attribute flags follow as a uint, so a flags value passed for version 3 is never sent.
      SftpPacket.Write(writer, this.path);

      // Attribute flags not used in SFTP 3
      if (this.version > 3)
        SftpPacket.Write(writer, (uint) this.flags);
    }

  }

}
