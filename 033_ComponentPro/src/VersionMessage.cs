/*
 * Parses the server's SSH_FXP_VERSION reply: the protocol version, followed by name/data extension
 * pairs kept in a Hashtable. ServerInfo is not filled during parsing and is left for callers to
 * set.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

internal class VersionMessage : SftpMessage
{
    // server -> client
    private readonly int _version;

    #region Properties
    private ComponentPro.Net.SftpServerInfo _serverInfo;
    public ComponentPro.Net.SftpServerInfo ServerInfo
    {
        get { return _serverInfo; }
        set { _serverInfo = value; }
    }

    public int Version
    {
        get { return _version; }
    }

    public string[] GetExtensionNames()
    {
        // Returns a new array, in Hashtable order rather than packet order.
        string[] c = new string[_extensions.Keys.Count];
        _extensions.Keys.CopyTo(c, 0);
        return c;
    }

    public string GetExtensionData(string name)
    {
        // An unknown name gives null, since the Hashtable indexer returns null for a missing key.
        return (_extensions[name] as string);
    }
    #endregion

    private readonly Hashtable _extensions = new Hashtable();

    #region Constructors

    public VersionMessage(byte[] buffer, int offset, int count, Encoding encoding)
    {
        PacketReader c = new PacketReader(buffer, offset, count, encoding);
        byte messageType = c.ReadByte();
        if (messageType != 2)
            throw new InvalidOperationException("Invalid message.");

        _version = (int)c.ReadUInt32();
        while (c.Remaining > 0)
        {
            string name = c.ReadString();
            string data = c.ReadString();

            // Add throws if the server repeats an extension name, which aborts parsing of the
            // whole reply.
            _extensions.Add(name, data);
        }
    }

    #endregion

    public override string ToString()
    {
        return string.Format(CultureInfo.InvariantCulture,
            "SSH_FXP_VERSION, Version: {0}, {1} extension{2}",
            _version,
            _extensions.Count,
            (_extensions.Count == 1 ? "" : "s"));
    }
}
