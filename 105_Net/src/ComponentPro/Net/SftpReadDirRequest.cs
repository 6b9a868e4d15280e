/*
 * Builds the SFTP READDIR request for an open directory handle: WriteTo writes the type byte, the
 * request id and the handle in that order, and ToString shows the same id, with the handle in hex,
 * for logs.
 */
namespace ComponentPro.Net
{
  /// <summary>
  /// SSH_FXP_READDIR 
  /// </summary>
  internal class SftpReadDirRequest : SftpPacket
  {
    
    private uint requestId;
    
    private byte[] handle;

    public SftpReadDirRequest(uint requestId, byte[] handle) : base ((byte) SftpPacketType.ReadDir)
    {
      this.requestId = requestId;
      this.handle = handle;
    }

    override public string ToString()
    {
      return string.Format("SSH_FXP_READDIR Id: {0}, Handle: 0x{1}", this.requestId, SftpPacket.ToHexString(this.handle));
    }

    override public void WriteTo(SftpPacketWriter writer)
    {
      SftpPacket.Write(writer, (byte) SftpPacketType.ReadDir);
      SftpPacket.Write(writer, this.requestId);
      SftpPacket.Write(writer, this.handle, false);
    }

  }

}
