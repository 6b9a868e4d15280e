using System;
using System.IO;
using System.Text;
using ComponentPro.Net;

// The SFTP wire-message family (draft-ietf-secsh-filexfer): one writer, one reader and one packet base, which the
// part's packet classes reach under the three names they were written with (SftpDataWriter/SftpDataReader/SftpPacketBase, FxpEncoder/FxpDecoder/
// FxpSftpPacket, SftpPacketWriter/SftpPacketReader/SftpPacket). Written from their callers.

/// <summary>Writes SSH data types (RFC 4251) big-endian into a growing buffer.</summary>
internal class SftpDataWriter
{
	private readonly MemoryStream buffer = new MemoryStream();

	public Encoding Encoding = Encoding.UTF8;

	/// <summary>The session's version reply, which the attribute sets are written for (null: version 3's layout).</summary>
	public SftpVersionResponse Version;

	public void WriteRaw(byte[] data, int offset, int count) { buffer.Write(data, offset, count); }

	public void WriteUInt32(uint value)
	{
		WriteRaw(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
	}

	public void WriteUInt64(ulong value)
	{
		WriteUInt32((uint)(value >> 32));
		WriteUInt32((uint)value);
	}

	public byte[] ToArray() { return buffer.ToArray(); }
}

internal class FxpEncoder : SftpDataWriter { }

internal class SftpPacketWriter : FxpEncoder { }

/// <summary>Reads SSH data types (RFC 4251) from a part of an array.</summary>
internal class SftpDataReader
{
	private readonly byte[] data;
	private readonly int end;
	private readonly Encoding encoding;
	private int position;

	public SftpDataReader(byte[] data, int offset, int length, Encoding encoding)
	{
		this.data = data;
		this.position = offset;
		this.end = offset + length;
		this.encoding = encoding ?? Encoding.UTF8;
	}

	public int Position { get { return position; } }

	public int Remaining { get { return end - position; } }

	public int Length { get { return end; } }

	public byte[] ReadBytes(int count)
	{
		if (count < 0 || count > Remaining)
			throw new InvalidOperationException("Not enough data.");
		byte[] result = new byte[count];
		Array.Copy(data, position, result, 0, count);
		position += count;
		return result;
	}

	public byte ReadByte()
	{
		if (Remaining < 1)
			throw new InvalidOperationException("Not enough data.");
		return data[position++];
	}

	public uint ReadUInt32()
	{
		byte[] b = ReadBytes(4);
		return (uint)(b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3]);
	}

	public ulong ReadUInt64()
	{
		return (ulong)ReadUInt32() << 32 | ReadUInt32();
	}

	public byte[] ReadBinary() { return ReadBytes((int)ReadUInt32()); }

	public byte[] ReadBinaryString() { return ReadBinary(); }

	public byte[] ReadBinaryString(int count) { return ReadBytes(count); }

	public string ReadString()
	{
		byte[] b = ReadBinary();
		return encoding.GetString(b, 0, b.Length);
	}

	// the forms the attribute and listing readers call
	public long ReadInt64() { return (long)ReadUInt64(); }
	public byte[] GetBuffer() { return data; }
}

internal class SftpPacketReader : SftpDataReader
{
	public SftpPacketReader(byte[] data, int offset, int length, Encoding encoding) : base(data, offset, length, encoding) { }
}

internal class FxpDecoder : SftpPacketReader
{
	public FxpDecoder(byte[] data, int offset, int length, Encoding encoding) : base(data, offset, length, encoding) { }
}

/// <summary>An SFTP packet: its type byte and the static writers of the SSH data types.</summary>
internal abstract class SftpPacketBase
{
	protected internal byte packetType;

	public byte PktType { get { return packetType; } }

	public static void Write(SftpDataWriter writer, byte value) { writer.WriteRaw(new[] { value }, 0, 1); }
	public static void Write(SftpDataWriter writer, uint value) { writer.WriteUInt32(value); }
	public static void Write(SftpDataWriter writer, long value) { writer.WriteUInt64((ulong)value); }
	public static void Write(SftpDataWriter writer, string value)
	{
		byte[] b = writer.Encoding.GetBytes(value ?? "");
		Write(writer, b, 0, b.Length, false);
	}
	/// <summary>Writes a byte range; raw leaves out the uint32 length before it.</summary>
	public static void Write(SftpDataWriter writer, byte[] value, int offset, int count, bool raw)
	{
		if (!raw)
			writer.WriteUInt32((uint)count);
		writer.WriteRaw(value, offset, count);
	}
}

internal abstract class SftpPacket : SftpPacketBase
{
	protected SftpPacket(byte type) { packetType = type; }

	public static void Write(SftpDataWriter writer, byte[] value, bool raw) { Write(writer, value, 0, value.Length, raw); }

	public static string ToHexString(byte[] data)
	{
		return data == null ? "" : BitConverter.ToString(data).Replace("-", "");
	}

	/// <summary>Writes the packet's body (type byte first), for requests.</summary>
	public virtual void WriteTo(SftpPacketWriter writer)
	{
		throw new NotSupportedException("This packet is a reply.");
	}
}

/// <summary>SFTP packet types under the draft's names.</summary>
internal enum FxpType : byte
{
	SSH_FXP_INIT = 1, SSH_FXP_OPEN = 3, SSH_FXP_CLOSE = 4, SSH_FXP_READ = 5, SSH_FXP_FSTAT = 8, SSH_FXP_FSETSTAT = 10,
	SSH_FXP_OPENDIR = 11, SSH_FXP_MKDIR = 14, SSH_FXP_SYMLINK = 20, SSH_FXP_HANDLE = 102, SSH_FXP_DATA = 103,
	SSH_FXP_NAME = 104, SSH_FXP_ATTRS = 105, SSH_FXP_EXTENDED = 200, SSH_FXP_EXTENDED_REPLY = 201,
}

internal abstract class FxpSftpPacket : SftpPacket
{
	protected FxpSftpPacket() : base(0) { }

	protected FxpSftpPacket(FxpType type) : base((byte)type) { }

	public static void EncodeByte(SftpDataWriter encoder, byte value) { Write(encoder, value); }
	public static void EncodeUInt32(SftpDataWriter encoder, uint value) { Write(encoder, value); }
	public static void EncodeUInt64(SftpDataWriter encoder, long value) { Write(encoder, value); }
	public static void EncodeString(SftpDataWriter encoder, string value) { Write(encoder, value); }
	public static void EncodeBytes(SftpDataWriter encoder, byte[] value, bool raw) { Write(encoder, value, raw); }

	public static string HexTable(byte[] data) { return ToHexString(data); }

	public virtual void Send(FxpEncoder encoder)
	{
		throw new NotSupportedException("This packet is a reply.");
	}

	public override void WriteTo(SftpPacketWriter writer) { Send(writer); }
}

/// <summary>An extension request: it knows the reply type it expects and parses it.</summary>
internal abstract class FxpSftpPacketExtended : FxpSftpPacket
{
	protected FxpSftpPacketExtended(FxpType type) : base(type) { }

	public abstract FxpSftpPacket CreateExtendedReplyPacket(byte[] data, int start, int length, Encoding encoding);

	public abstract Type SftpPacketType { get; }
}

/// <summary>An extension reply that yields file-system space information.</summary>
internal abstract class FxpSftpPacketExtendedReply : FxpSftpPacket
{
	protected FxpSftpPacketExtendedReply(FxpType type) : base(type) { }

	public abstract SftpFileSystemInfo GetFileSystemInfo();
}
