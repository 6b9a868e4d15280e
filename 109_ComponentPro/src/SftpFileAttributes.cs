/*
 * Reads and writes the SFTP file attribute block, whose layout depends on the protocol version.
 * Below version 4, user and group are numeric ids, and access and modify times are 32-bit seconds
 * under one flag. From version 4 there is a file-type byte, owner and group names, 64-bit times
 * with optional nanoseconds, a creation time, and an ACL that is skipped. One constructor parses a
 * packet; the other takes values, and WriteTo emits whichever fields its flags select. Times are
 * stored as seconds plus nanoseconds and turned back into DateTime through SftpTimeConverter.
 */
using System;

internal class SftpFileAttributes
{
    private readonly int gid;
    private readonly int accessNanoseconds;
    private readonly int creationNanoseconds;
    private readonly int writeNanoseconds;
    private readonly long creationSeconds;
    private readonly long accessSeconds;
    private readonly long writeSeconds;
    private readonly string group;
    private int version;
    private readonly SftpAttributeFlags flags;
    private readonly SftpFileType fileType;
    private readonly int uid;
    private readonly long size;
    private readonly string owner;
    private readonly uint permissions;
    public SftpFileAttributes(SshDataBuffer packet, int protocolVersion)
    {
        version = protocolVersion;
        // Read order must match the write order in WriteTo field for field, or every later
        // field is misread.
        flags = (SftpAttributeFlags)packet.ReadUInt32();
        // The type byte exists only from version 4; for earlier versions fileType keeps its
        // default.
        if (version >= 4)
        {
            fileType = (SftpFileType)packet.ReadByte();
        }
        if ((flags & SftpAttributeFlags.Size) != 0)
        {
            size = packet.ReadInt64();
        }
        // The same flag selects numeric ids below version 4 and name strings from version 4.
        if ((flags & SftpAttributeFlags.UidGid) != 0)
        {
            if (version < 4)
            {
                uid = packet.ReadInt32();
                gid = packet.ReadInt32();
            }
            else
            {
                owner = packet.ReadString();
                group = packet.ReadString();
            }
        }
        if ((flags & SftpAttributeFlags.Permissions) != 0)
        {
            permissions = packet.ReadUInt32();
        }
        // Below version 4, the AccessTime flag alone covers both access and modify seconds; the
        // CreateTime and ModifyTime flags are not read.
        if (version < 4)
        {
            if ((flags & SftpAttributeFlags.AccessTime) != 0)
            {
                accessSeconds = packet.ReadUInt32();
                writeSeconds = packet.ReadUInt32();
            }
        }
        else
        {
            if ((flags & SftpAttributeFlags.AccessTime) != 0)
            {
                // The unsigned value is capped at Int64.MaxValue so the cast cannot go negative;
                // 0xFFFFFFFFFFFFFFFF becomes 9223372036854775807.
                accessSeconds = (long)Math.Min(packet.ReadUInt64(), (ulong)Int64.MaxValue);
                if ((flags & SftpAttributeFlags.SubsecondTimes) != 0)
                {
                    // Nanoseconds are capped at 999999999 so they stay under one second; for
                    // example, 1500000000 becomes 999999999.
                    accessNanoseconds = (int)Math.Min(packet.ReadUInt32(), 999999999);
                }
            }
            if ((flags & SftpAttributeFlags.CreateTime) != 0)
            {
                creationSeconds = (long)Math.Min(packet.ReadUInt64(), (ulong)Int64.MaxValue);
                if ((flags & SftpAttributeFlags.SubsecondTimes) != 0)
                {
                    creationNanoseconds = (int)Math.Min(packet.ReadUInt32(), 999999999);
                }
            }
            if ((flags & SftpAttributeFlags.ModifyTime) != 0)
            {
                writeSeconds = (long)Math.Min(packet.ReadUInt64(), (ulong)Int64.MaxValue);
                if ((flags & SftpAttributeFlags.SubsecondTimes) != 0)
                {
                    writeNanoseconds = (int)Math.Min(packet.ReadUInt32(), 999999999);
                }
            }
            if ((flags & SftpAttributeFlags.Acl) != 0)
            {
                // The ACL is read only to move past it; its contents are discarded.
                packet.ReadBinary();
            }
        }
    }
    public SftpFileAttributes(int protocolVersion, SftpAttributeFlags flags, long size, int uid, int gid, string owner, string group, uint permissions, SftpFileType fileType, DateTime creationTime, DateTime lastAccessTime, DateTime lastWriteTime)
    {
        version = protocolVersion;
        // The mask removes bits 0x80000000 and 0x40 from the given flags; for example, 0xFFFFFFFF
        // becomes 0x7FFFFFBF.
        this.flags = flags & (SftpAttributeFlags)0x7fffffbf;
        this.fileType = fileType;
        this.size = size;
        this.owner = owner;
        this.group = group;
        this.uid = uid;
        this.gid = gid;
        this.permissions = permissions;
        // All three times are converted whatever the flags say; the flags only decide which of
        // them WriteTo emits.
        creationSeconds = SftpTimeConverter.ToUnixTime(creationTime);
        creationNanoseconds = SftpTimeConverter.GetNanoseconds(creationTime);
        accessSeconds = SftpTimeConverter.ToUnixTime(lastAccessTime);
        accessNanoseconds = SftpTimeConverter.GetNanoseconds(lastAccessTime);
        writeSeconds = SftpTimeConverter.ToUnixTime(lastWriteTime);
        writeNanoseconds = SftpTimeConverter.GetNanoseconds(lastWriteTime);
    }
    /// <summary>
    /// Fields are written in the same order and under the same version and flag tests the parsing
    /// constructor reads them.
    /// </summary>
    public void WriteTo(SshDataBuffer packet)
    {
        packet.WriteUInt32((uint)flags);
        if (version >= 4)
        {
            packet.WriteByte((byte)fileType);
        }
        if ((flags & SftpAttributeFlags.Size) != 0)
        {
            packet.WriteInt64(size);
        }
        if ((flags & SftpAttributeFlags.UidGid) != 0)
        {
            if (version < 4)
            {
                packet.Write(uid);
                packet.Write(gid);
            }
            else
            {
                packet.Write(owner);
                packet.Write(group);
            }
        }
        if ((flags & SftpAttributeFlags.Permissions) != 0)
        {
            packet.WriteUInt32(permissions);
        }
        if (version < 4)
        {
            if ((flags & SftpAttributeFlags.AccessTime) != 0)
            {
                // Seconds are clamped to 0..4294967295 to fit an unsigned 32-bit value; -5 becomes
                // 0, and 5000000000 becomes 4294967295.
                packet.WriteUInt32((uint)Math.Min(4294967295L, Math.Max(0L, accessSeconds)));
                packet.WriteUInt32((uint)Math.Min(4294967295L, Math.Max(0L, writeSeconds)));
            }
        }
        else
        {
            if ((flags & SftpAttributeFlags.AccessTime) != 0)
            {
                // Negative seconds, which are times before the Unix epoch, are written as 0.
                packet.WriteUInt64((ulong)Math.Max(0L, accessSeconds));
                if ((flags & SftpAttributeFlags.SubsecondTimes) != 0)
                {
                    packet.Write(accessNanoseconds);
                }
            }
            if ((flags & SftpAttributeFlags.CreateTime) != 0)
            {
                packet.WriteUInt64((ulong)Math.Max(0L, creationSeconds));
                if ((flags & SftpAttributeFlags.SubsecondTimes) != 0)
                {
                    packet.Write(creationNanoseconds);
                }
            }
            if ((flags & SftpAttributeFlags.ModifyTime) != 0)
            {
                packet.WriteUInt64((ulong)Math.Max(0L, writeSeconds));
                if ((flags & SftpAttributeFlags.SubsecondTimes) != 0)
                {
                    packet.Write(writeNanoseconds);
                }
            }
        }
    }
    [System.Runtime.CompilerServices.SpecialName]
    public SftpAttributeFlags GetFlags()
    {
        return flags;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public SftpFileType GetFileType()
    {
        return fileType;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public DateTime GetCreationTime()
    {
        // When a parsed block lacked this time, both fields are 0 and are passed to the converter
        // as they are.
        return SftpTimeConverter.FromUnixTime(creationSeconds, creationNanoseconds);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public DateTime GetLastAccessTime()
    {
        return SftpTimeConverter.FromUnixTime(accessSeconds, accessNanoseconds);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public DateTime GetLastWriteTime()
    {
        return SftpTimeConverter.FromUnixTime(writeSeconds, writeNanoseconds);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int GetVersion()
    {
        return version;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int GetEstimatedLength()
    {
        // A fixed estimate, regardless of which fields are present.
        return 48;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int GetUid()
    {
        return uid;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int GetGid()
    {
        return gid;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public long GetSize()
    {
        return size;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public uint GetPermissions()
    {
        return permissions;
    }
}
