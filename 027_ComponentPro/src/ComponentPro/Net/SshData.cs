using System;
using System.IO;
using System.Text;

namespace ComponentPro.Net
{
	/// <summary>
	/// Writes SSH wire types (RFC 4251 section 5): byte, boolean, uint32, uint64, string, mpint, name-list.
	/// </summary>
	internal class SshDataWriter
	{
		private readonly MemoryStream stream = new MemoryStream();

		public SshDataWriter() { }

		public SshDataWriter(byte messageType)
		{
			Write(messageType);
		}

		public int Length { get { return (int)stream.Length; } }

		public SshDataWriter Write(byte value)
		{
			stream.WriteByte(value);
			return this;
		}

		public SshDataWriter Write(bool value)
		{
			stream.WriteByte(value ? (byte)1 : (byte)0);
			return this;
		}

		public SshDataWriter Write(uint value)
		{
			stream.WriteByte((byte)(value >> 24));
			stream.WriteByte((byte)(value >> 16));
			stream.WriteByte((byte)(value >> 8));
			stream.WriteByte((byte)value);
			return this;
		}

		public SshDataWriter Write(ulong value)
		{
			Write((uint)(value >> 32));
			return Write((uint)value);
		}

		public SshDataWriter WriteRaw(byte[] data)
		{
			stream.Write(data, 0, data.Length);
			return this;
		}

		public SshDataWriter WriteString(byte[] data)
		{
			return WriteString(data, 0, data.Length);
		}

		public SshDataWriter WriteString(byte[] data, int offset, int count)
		{
			Write((uint)count);
			stream.Write(data, offset, count);
			return this;
		}

		public SshDataWriter WriteString(string value)
		{
			return WriteString(Encoding.UTF8.GetBytes(value ?? ""));
		}

		public SshDataWriter WriteString(string value, Encoding encoding)
		{
			return WriteString(encoding.GetBytes(value ?? ""));
		}

		public SshDataWriter WriteNameList(string[] names)
		{
			return WriteString(string.Join(",", names));
		}

		/// <summary>
		/// An unsigned big-endian magnitude as an mpint: leading zeros dropped, a zero byte put before a set high bit.
		/// </summary>
		public SshDataWriter WriteMpint(byte[] magnitude)
		{
			int start = 0;
			while (start < magnitude.Length && magnitude[start] == 0)
				start++;
			int length = magnitude.Length - start;
			bool pad = length > 0 && (magnitude[start] & 0x80) != 0;
			Write((uint)(length + (pad ? 1 : 0)));
			if (pad)
				stream.WriteByte(0);
			stream.Write(magnitude, start, length);
			return this;
		}

		public byte[] ToArray()
		{
			return stream.ToArray();
		}
	}

	/// <summary>
	/// Reads SSH wire types from a message.
	/// </summary>
	internal class SshDataReader
	{
		private readonly byte[] data;
		private int position;
		private readonly int end;

		public SshDataReader(byte[] data) : this(data, 0, data.Length) { }

		public SshDataReader(byte[] data, int offset, int count)
		{
			this.data = data;
			position = offset;
			end = offset + count;
		}

		public int Position { get { return position; } }

		public int Remaining { get { return end - position; } }

		private void Need(int count)
		{
			if (count < 0 || position + count > end)
				throw new SecureShellException("Malformed SSH message.", SecureShellExceptionStatus.ProtocolError);
		}

		public byte ReadByte()
		{
			Need(1);
			return data[position++];
		}

		public bool ReadBoolean()
		{
			return ReadByte() != 0;
		}

		public uint ReadUInt32()
		{
			Need(4);
			uint value = (uint)(data[position] << 24 | data[position + 1] << 16 | data[position + 2] << 8 | data[position + 3]);
			position += 4;
			return value;
		}

		public ulong ReadUInt64()
		{
			ulong high = ReadUInt32();
			return high << 32 | ReadUInt32();
		}

		public byte[] ReadBytes(int count)
		{
			Need(count);
			byte[] result = new byte[count];
			Buffer.BlockCopy(data, position, result, 0, count);
			position += count;
			return result;
		}

		public byte[] ReadBinary()
		{
			uint length = ReadUInt32();
			if (length > int.MaxValue)
				throw new SecureShellException("Malformed SSH message.", SecureShellExceptionStatus.ProtocolError);
			return ReadBytes((int)length);
		}

		public string ReadString()
		{
			return Encoding.UTF8.GetString(ReadBinary());
		}

		public string ReadString(Encoding encoding)
		{
			return encoding.GetString(ReadBinary());
		}

		public string[] ReadNameList()
		{
			string list = ReadString();
			return list.Length == 0 ? new string[0] : list.Split(',');
		}

		/// <summary>
		/// An mpint as its unsigned big-endian magnitude (the sign byte dropped).
		/// </summary>
		public byte[] ReadMpint()
		{
			byte[] value = ReadBinary();
			int start = 0;
			while (start < value.Length - 1 && value[start] == 0)
				start++;
			if (start == 0)
				return value;
			byte[] result = new byte[value.Length - start];
			Buffer.BlockCopy(value, start, result, 0, result.Length);
			return result;
		}
	}
}
