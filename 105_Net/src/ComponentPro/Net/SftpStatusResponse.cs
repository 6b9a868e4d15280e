/*
 * Parses an SFTP STATUS reply from a byte range: the first byte must be the STATUS type or
 * InvalidOperationException is thrown, then come the request id, the status code and, if bytes
 * remain, a message string.
 */
using System;
using System.Text;

namespace ComponentPro.Net
{
  /// <summary>
  /// SSH_FXP_STATUS
  /// </summary>
  internal class SftpStatusResponse : SftpPacket
  {

    private uint code;
    private string message;
    private uint requestId;

    public SftpStatusResponse(byte[] data, int index, int length, System.Text.Encoding encoding) : base((byte) SftpPacketType.Status)
    {
      SftpPacketReader reader = new SftpPacketReader(data, index, length, encoding);
      if (reader.ReadByte() != (byte) SftpPacketType.Status)
        throw new System.InvalidOperationException("Invalid message.");

      this.requestId = reader.ReadUInt32();
      this.code = reader.ReadUInt32();

      // A reply that ends after the code leaves Message empty rather than null; any bytes after
      // the message are not read.
      if (reader.Remaining > 0)
      {
        this.message = reader.ReadString();
      }
      else
        this.message = "";
    }

    override public string ToString()
    {
      return string.Format("SSH_FXP_STATUS Id: {0}, Code: {1}, Message: '{2}'", this.requestId, this.code, this.message);
    }

    public uint Code
    {
      get
      {
        return this.code;
      }
    }

    public string Message
    {
      get
      {
        return this.message;
      }
    }

    public uint RequestId
    {
      get
      {
        return this.requestId;
      }
    }

  }

}
