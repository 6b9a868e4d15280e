/// <summary>
/// Holds one entry of an SFTP name listing: a file name, a long name and an attribute block. The
/// long name is on the wire only below version 4; from version 4 it equals the name. Entries are
/// built from a single string (no attributes), parsed from a packet, or assembled from parts taking
/// the version from the attributes. WriteTo emits the names and then either the attributes or an
/// empty block. GetEstimatedLength adds the character counts of the names to the attributes' fixed
/// estimate, so it relies on attributes being set.
/// </summary>
internal class SftpNameEntry
{
    private readonly string longName;
    private readonly int version;
    private readonly SftpFileAttributes attributes;
    private readonly string name;
    public SftpNameEntry(int protocolVersion, string longName)
    {
        version = protocolVersion;
        name = longName;
        this.longName = longName;
    }
    public SftpNameEntry(SshDataBuffer packet, int protocolVersion)
    {
        version = protocolVersion;
        name = packet.ReadFileName();
        longName = protocolVersion < 4 ? packet.ReadFileName() : name;
        // Attributes follow the strings on the wire, so they must be decoded last.
        attributes = new SftpFileAttributes(packet, protocolVersion);
    }
    public SftpNameEntry(string name, string longName, SftpFileAttributes attributes)
    {
        version = attributes.GetVersion();
        this.name = name;
        this.longName = longName;
        this.attributes = attributes;
    }
    public void WriteTo(SshDataBuffer packet)
    {
        packet.Write(name);
        if (version < 4)
        {
            packet.Write(longName);
        }
        if (attributes != null)
        {
            attributes.WriteTo(packet);
        }
        else
        {
            // Empty attribute block: zero flags, and from version 4 also a file type byte,
            // matching what SftpFileAttributes writes.
            packet.WriteUInt32(0u);
            if (version >= 4)
            {
                packet.WriteByte((byte)5);
            }
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int GetEstimatedLength()
    {
        int length = name.Length + attributes.GetEstimatedLength();
        if (version < 4)
        {
            length += longName.Length;
        }
        return length;
    }
}
