/*
 * Parses the SFTP VERSION reply: after checking the type byte it reads the protocol version, then
 * name and data pairs until the packet is used up. Callers look extensions up by name, as raw
 * bytes or as decoded text, and get null for unknown names. Brand is not read from the packet; it
 * starts unset and is left for the caller to assign.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ComponentPro.Net
{
  /// <summary>
  /// SSH_FXP_VERSION
  /// </summary>
  internal class SftpVersionResponse : SftpPacket
  {

    private readonly System.Collections.Generic.Dictionary<string, byte[]> extensions = new System.Collections.Generic.Dictionary<string, byte[]>();
    private readonly int version;
    private ComponentPro.Net.SftpServerBrand brand;

    public SftpVersionResponse(byte[] data, int index, int length, System.Text.Encoding encoding) : base((byte) SftpPacketType.Version)
    {
      SftpPacketReader reader = new SftpPacketReader(data, index, length, encoding);
      if (reader.ReadByte() != (byte) SftpPacketType.Version)
        throw new System.InvalidOperationException("Invalid message.");

      this.version = (int) reader.ReadUInt32();

      // Every remaining byte is taken as extension pairs, so a truncated pair fails inside the
      // reader instead of being skipped.
      while (reader.Remaining > 0)
      {
        string name = reader.ReadString();
        byte[] data2 = reader.ReadBinary();

        // A repeated extension name keeps its first data; later copies are skipped rather than
        // throwing.
        if (!this.extensions.ContainsKey(name))
          this.extensions.Add(name, data2);
      }
    }

    public byte[] GetExtensionData(string name)
    {
      byte[] extensionData;
      return !this.extensions.TryGetValue(name, out extensionData) ? null : extensionData;
    }

    public string GetExtensionString(string name, System.Text.Encoding encoding)
    {
      byte[] extensionData = this.GetExtensionData(name);
      // Decodes with the encoding passed in here, not the one used to parse the packet.
      return extensionData == null ? null : encoding.GetString(extensionData, 0, extensionData.Length);
    }

    public string[] GetExtensionNames()
    {
      string[] names = new string[this.extensions.Keys.Count];
      this.extensions.Keys.CopyTo(names, 0);
      return names;
    }

    override public string ToString()
    {
      // One extension prints as 1 extension; any other count, including 0, adds an s.
      return string.Format("SSH_FXP_VERSION v{0} - {1} extension{2})", this.version, this.extensions.Count, this.extensions.Count != 1 ? "s" : "");
    }

    public ComponentPro.Net.SftpServerBrand Brand
    {
      set
      {
        this.brand = value;
      }

      get
      {
        return this.brand;
      }
    }

    public int Version
    {
      get
      {
        return this.version;
      }
    }

  }

}
