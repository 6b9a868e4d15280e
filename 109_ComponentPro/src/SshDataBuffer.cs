using System;
using System.Text;

/// <summary>
/// The SSH data buffer: a growable byte array with a read position (Index) and an end of data
/// (Count). Readers take the SSH wire types (RFC 4251 section 5) from Index; writers append them
/// at Count. Written from its callers in the packets, the transport and the SFTP server.
/// </summary>
internal class SshDataBuffer
{
    private byte[] buffer;
    private int index;
    private int count;

    public SshDataBuffer() : this(new byte[256])
    {
    }

    public SshDataBuffer(byte[] buffer)
    {
        if (buffer == null)
            throw new ArgumentNullException("buffer");
        this.buffer = buffer;
    }

    /// <summary>The read position.</summary>
    public int Index
    {
        get { return index; }
        set
        {
            if (value < 0 || value > count)
                throw new ArgumentOutOfRangeException("value");
            index = value;
        }
    }

    /// <summary>The end of the data held.</summary>
    public int Count
    {
        get { return count; }
        set
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException("value");
            EnsureCapacity(value);
            count = value;
            if (index > count)
                index = count;
        }
    }

    /// <summary>The underlying array (its data runs from 0 to Count).</summary>
    public byte[] GetBuffer()
    {
        return buffer;
    }

    /// <summary>A copy of the unread data.</summary>
    public byte[] GetUnreadBytes()
    {
        byte[] data = new byte[count - index];
        Buffer.BlockCopy(buffer, index, data, 0, data.Length);
        return data;
    }

    /// <summary>Makes the array at least this many bytes long.</summary>
    public void EnsureCapacity(int capacity)
    {
        if (buffer.Length >= capacity)
            return;
        int size = Math.Max(buffer.Length * 2, 256);
        while (size < capacity)
            size *= 2;
        Array.Resize(ref buffer, size);
    }

    /// <summary>Empties the buffer.</summary>
    public void Clear()
    {
        index = 0;
        count = 0;
    }

    /// <summary>Drops this many bytes from the front; the positions move with the data.</summary>
    public void DiscardFront(int length)
    {
        if (length < 0 || length > count)
            throw new ArgumentOutOfRangeException("length");
        Buffer.BlockCopy(buffer, length, buffer, 0, count - length);
        count -= length;
        index = Math.Max(0, index - length);
    }

    /// <summary>Skips this many unread bytes.</summary>
    public void Skip(int length)
    {
        Need(length);
        index += length;
    }

    private void Need(int length)
    {
        if (length < 0 || count - index < length)
            throw new IndexOutOfRangeException("Not enough data in the packet.");
    }

    public byte ReadByte()
    {
        Need(1);
        return buffer[index++];
    }

    public bool ReadBoolean()
    {
        return ReadByte() != 0;
    }

    public uint ReadUInt32()
    {
        Need(4);
        uint value = (uint)(buffer[index] << 24 | buffer[index + 1] << 16 | buffer[index + 2] << 8 | buffer[index + 3]);
        index += 4;
        return value;
    }

    public int ReadInt32()
    {
        return (int)ReadUInt32();
    }

    public ulong ReadUInt64()
    {
        ulong high = ReadUInt32();
        return high << 32 | ReadUInt32();
    }

    public long ReadInt64()
    {
        return (long)ReadUInt64();
    }

    /// <summary>Reads this many raw bytes.</summary>
    public byte[] ReadBytes(int length)
    {
        Need(length);
        byte[] data = new byte[length];
        Buffer.BlockCopy(buffer, index, data, 0, length);
        index += length;
        return data;
    }

    /// <summary>Reads a string (uint32 length and bytes) as bytes.</summary>
    public byte[] ReadBinary()
    {
        uint length = ReadUInt32();
        if (length > int.MaxValue)
            throw new IndexOutOfRangeException("Not enough data in the packet.");
        return ReadBytes((int)length);
    }

    /// <summary>Reads a string as UTF-8 text.</summary>
    public string ReadString()
    {
        return Encoding.UTF8.GetString(ReadBinary());
    }

    /// <summary>Reads an SFTP file name (UTF-8 text).</summary>
    public string ReadFileName()
    {
        return ReadString();
    }

    /// <summary>Reads a name-list (comma-separated names).</summary>
    public string[] ReadNameList()
    {
        string text = ReadString();
        return text.Length == 0 ? new string[0] : text.Split(',');
    }

    /// <summary>Reads an mpint as it stands on the wire (two's complement, big-endian).</summary>
    public byte[] ReadMpint()
    {
        return ReadBinary();
    }

    /// <summary>Reads all the unread bytes.</summary>
    public byte[] ReadRemaining()
    {
        return ReadBytes(count - index);
    }

    private void Grow(int length)
    {
        EnsureCapacity(count + length);
    }

    public void WriteByte(byte value)
    {
        Grow(1);
        buffer[count++] = value;
    }

    public void Write(bool value)
    {
        WriteByte(value ? (byte)1 : (byte)0);
    }

    public void WriteUInt32(uint value)
    {
        Grow(4);
        buffer[count] = (byte)(value >> 24);
        buffer[count + 1] = (byte)(value >> 16);
        buffer[count + 2] = (byte)(value >> 8);
        buffer[count + 3] = (byte)value;
        count += 4;
    }

    public void Write(int value)
    {
        WriteUInt32((uint)value);
    }

    public void WriteUInt64(ulong value)
    {
        WriteUInt32((uint)(value >> 32));
        WriteUInt32((uint)value);
    }

    public void WriteInt64(long value)
    {
        WriteUInt64((ulong)value);
    }

    /// <summary>Appends raw bytes.</summary>
    public void Write(byte[] data, int offset, int length)
    {
        Grow(length);
        Buffer.BlockCopy(data, offset, buffer, count, length);
        count += length;
    }

    /// <summary>Appends raw bytes (nothing for null).</summary>
    public void Write(byte[] data)
    {
        if (data != null)
            Write(data, 0, data.Length);
    }

    /// <summary>Writes a string (uint32 length and bytes) from part of an array.</summary>
    public void WriteBinary(byte[] data, int offset, int length)
    {
        WriteUInt32((uint)length);
        Write(data, offset, length);
    }

    /// <summary>Writes bytes as a string (null as an empty one).</summary>
    public void WriteBinary(byte[] data)
    {
        if (data == null)
            data = new byte[0];
        WriteBinary(data, 0, data.Length);
    }

    /// <summary>Writes text as a UTF-8 string (null as an empty one).</summary>
    public void Write(string value)
    {
        WriteBinary(Encoding.UTF8.GetBytes(value ?? string.Empty));
    }

    /// <summary>Writes a name-list.</summary>
    public void WriteNameList(string[] names)
    {
        Write(names == null ? string.Empty : string.Join(",", names));
    }

    /// <summary>Writes an mpint from big-endian bytes: leading zeros dropped, a zero byte put
    /// before a set high bit so that the number stays positive.</summary>
    public void WriteMpint(byte[] value)
    {
        int start = 0;
        while (start < value.Length && value[start] == 0)
            start++;
        int length = value.Length - start;
        bool pad = length > 0 && (value[start] & 0x80) != 0;
        WriteUInt32((uint)(length + (pad ? 1 : 0)));
        if (pad)
            WriteByte(0);
        Write(value, start, length);
    }
}

/// <summary>
/// Something that writes itself into an SSH data buffer (the packets).
/// </summary>
internal interface ISshPayload
{
    void WriteTo(SshDataBuffer storage);
}

/// <summary>
/// The SSH message numbers, with the names and values of SshMessageType (SshServerTypes.cs).
/// </summary>
internal enum SshMessageType
{
    Disconnect = 1, Ignore = 2, Unimplemented = 3,
    Debug = 4, ServiceRequest = 5, ServiceAccept = 6,
    KexInit = 20, NewKeys = 21, KexDhInit = 30,
    KexDhReply = 31, KexDhGexRequestOld = 30, KexDhGexGroup = 31,
    KexDhGexInit = 32, KexDhGexReply = 33, KexDhGexRequest = 34,
    KexEcdhInit = 30, KexEcdhReply = 31, KexGssInit = 30,
    KexGssContinue = 31, KexGssComplete = 32, KexGssHostKey = 33,
    KexGssError = 34, KexGssGroupRequest = 40, KexGssGroup = 41,
    UserAuthRequest = 50, UserAuthFailure = 51, UserAuthSuccess = 52,
    UserAuthBanner = 53, UserAuthPublicKeyOk = 60,
    UserAuthPasswordChangeRequest = 60, UserAuthInfoRequest = 60,
    UserAuthInfoResponse = 61, GlobalRequest = 80, RequestSuccess = 81,
    RequestFailure = 82, ChannelOpen = 90, ChannelOpenConfirmation = 91,
    ChannelOpenFailure = 92, ChannelWindowAdjust = 93, ChannelData = 94,
    ChannelExtendedData = 95, ChannelEof = 96, ChannelClose = 97,
    ChannelRequest = 98, ChannelSuccess = 99, ChannelFailure = 100
}

/// <summary>
/// The disconnect reason a protocol failure (SshServerKeyExchangeException) carries, with the names and values of
/// DisconnectReason (SshServerTypes.cs).
/// </summary>
internal enum DisconnectReason
{
    HostNotAllowedToConnect = 1, ProtocolError = 2,
    KeyExchangeFailed = 3, Reserved = 4, MacError = 5,
    CompressionError = 6, ServiceNotAvailable = 7,
    ProtocolVersionNotSupported = 8, HostKeyNotVerifiable = 9,
    ConnectionLost = 10, ByApplication = 11,
    TooManyConnections = 12, AuthCancelledByUser = 13,
    NoMoreAuthMethodsAvailable = 14, IllegalUserName = 15
}

/// <summary>
/// The reason a channel open fails (RFC 4254 section 5.1), as ChannelOpenFailurePacket describes them.
/// </summary>
internal enum ChannelOpenFailureReason
{
    AdministrativelyProhibited = 1, ConnectFailed = 2,
    UnknownChannelType = 3, ResourceShortage = 4
}

/// <summary>
/// The SFTP attribute flags, with the names and values of SftpAttributeFlags (SshServerTypes.cs).
/// </summary>
[System.Flags]
internal enum SftpAttributeFlags : uint
{
    Size = 1u, UidGid = 2u, Permissions = 4u, AccessTime = 8u,
    AccessModifyTime = 8u, CreateTime = 16u, ModifyTime = 32u, Acl = 64u,
    OwnerGroup = 128u, SubsecondTimes = 256u, Extended = 2147483648u
}

/// <summary>
/// The SFTP file types, with the names and values of SftpFileType (SshServerTypes.cs).
/// </summary>
internal enum SftpFileType : byte
{
    Regular = 1, Directory = 2, Symlink = 3, Special = 4, Unknown = 5
}
