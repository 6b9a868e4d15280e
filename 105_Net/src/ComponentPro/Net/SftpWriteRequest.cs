/*
 * Builds the SFTP WRITE request: WriteTo writes the type byte, the request id, the handle, the
 * file offset and dataLength bytes of data starting at offset. The constructor keeps a reference
 * to the caller's array, so the array's contents at WriteTo time are what gets sent.
 */
namespace ComponentPro.Net
{
  /// <summary>
  /// SSH_FXP_WRITE
  /// </summary>
  internal class SftpWriteRequest : SftpPacket
  {

    private byte[] data;
    private int dataLength;
    private int offset;
    private byte[] handle;
    private long fileOffset;
    private uint requestId;

    public SftpWriteRequest(uint requestId, byte[] handle, long fileOffset, byte[] data, int offset, int dataLength) : base ((byte) SftpPacketType.Write)
    {
      this.requestId = requestId;
      this.handle = handle;
      this.fileOffset = fileOffset;
      this.data = data;
      this.offset = offset;
      this.dataLength = dataLength;
    }

    override public string ToString()
    {
      // The byte count gets a plural s unless it is exactly 1.
      return string.Format("SSH_FXP_WRITE Id: {0}, Handle: 0x{1}, Offset: {2}, {3} byte{4}", this.requestId, SftpPacket.ToHexString(this.handle), this.fileOffset, this.dataLength, this.dataLength != 1 ? "s" : "");
    }

    override public void WriteTo(SftpPacketWriter writer)
    {
      SftpPacket.Write(writer, (byte) SftpPacketType.Write);
      SftpPacket.Write(writer, this.requestId);
      SftpPacket.Write(writer, this.handle, false);
      SftpPacket.Write(writer, this.fileOffset);
      SftpPacket.Write(writer, this.data, this.offset, this.dataLength, false);
    }
  }

}
