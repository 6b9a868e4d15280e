using System;
using System.Text;

namespace ComponentPro.Compression
{
	/// <summary>
	/// The 512-byte header block of a tar entry in the old (v7) layout: name, mode, owner and group ids, size,
	/// modification time, checksum and type flag, numbers written as octal text. <see cref="TarArchiveHeader"/> adds the
	/// USTAR fields.
	/// </summary>
	internal class TarArchiveHeaderBase
	{
		/// <summary>Seconds in the header count from here (UTC).</summary>
		static readonly DateTime TimeBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>The code page of the names.</summary>
		protected readonly int m_encoding;

		readonly byte[] m_buffer = new byte[512];
		string m_fileName = string.Empty;
		long m_checksum;

		/// <summary>
		/// Initializes an empty header; mode 511 (octal 777), owner and group 61.
		/// </summary>
		public TarArchiveHeaderBase(int encoding)
		{
			m_encoding = encoding;
			Mode = 511;
			UserId = 61;
			GroupId = 61;
			TypeFlag = '0';
		}

		public int HeaderSize
		{
			get { return 512; }
		}

		public virtual string FileName
		{
			get { return m_fileName.Replace("\0", string.Empty); }
			set
			{
				if (string.IsNullOrEmpty(value))
					throw new ArgumentNullException("value");
				if (value.Length > 100)
					throw new ZipException(string.Format("Name too long. It must be less than '{0}' characters.", 100));
				m_fileName = value;
			}
		}

		public virtual string UserName { get; set; }

		public virtual string GroupName { get; set; }

		public int Mode { get; set; }

		public int UserId { get; set; }

		public int GroupId { get; set; }

		public long SizeInBytes { get; set; }

		public DateTime LastModification { get; set; }

		public char TypeFlag { get; set; }

		/// <summary>
		/// The checksum last calculated, as the header stores it: six octal digits, a NUL and a space.
		/// </summary>
		public string HeaderChecksumString
		{
			get { return PadAndCopyValue(Convert.ToString(m_checksum, 8), 6, '0', true) + "\0 "; }
		}

		/// <summary>
		/// Sets a name of any length (a long name read from a GNU long-link entry).
		/// </summary>
		public void SetFileName(string fileName)
		{
			m_fileName = fileName;
		}

		/// <summary>
		/// The block a header is read into.
		/// </summary>
		public byte[] GetHeaderBuffer()
		{
			return m_buffer;
		}

		/// <summary>
		/// Builds the header block from the fields, with its checksum.
		/// </summary>
		public virtual byte[] GetHeaderValue()
		{
			Encoding encoding = Encoding.GetEncoding(m_encoding);
			byte[] header = new byte[512];
			encoding.GetBytes(m_fileName).CopyTo(header, 0);
			encoding.GetBytes(Octal(Mode, 7)).CopyTo(header, 100);
			encoding.GetBytes(Octal(UserId, 7)).CopyTo(header, 108);
			encoding.GetBytes(Octal(GroupId, 7)).CopyTo(header, 116);
			encoding.GetBytes(Octal(SizeInBytes, 11)).CopyTo(header, 124);
			long seconds = (long)(LastModification.ToUniversalTime() - TimeBase).TotalSeconds;
			encoding.GetBytes(Octal(seconds < 0 ? 0 : seconds, 11)).CopyTo(header, 136);
			header[156] = (byte)TypeFlag;
			CalculateChecksum(header);
			encoding.GetBytes(HeaderChecksumString).CopyTo(header, 148);
			return header;
		}

		/// <summary>
		/// Reads the fields from the header block and tells whether its stored checksum matches the block (the sum of
		/// its bytes as unsigned values, or as signed values as some old writers made it).
		/// </summary>
		public virtual bool IsChecksumValid()
		{
			Encoding encoding = Encoding.GetEncoding(m_encoding);
			m_fileName = RemoveTrailingNulls(encoding.GetString(m_buffer, 0, 100));
			Mode = (int)ParseOctal(m_buffer, 100, 8);
			UserId = (int)ParseOctal(m_buffer, 108, 8);
			GroupId = (int)ParseOctal(m_buffer, 116, 8);
			if ((m_buffer[124] & 0x80) != 0)
			{
				// Sizes from 8 GB up are stored as a big-endian binary number with the top bit set.
				long size = 0;
				for (int i = 125; i < 136; i++)
					size = (size << 8) | m_buffer[i];
				SizeInBytes = size;
			}
			else
				SizeInBytes = ParseOctal(m_buffer, 124, 12);
			LastModification = TimeBase.AddSeconds(ParseOctal(m_buffer, 136, 12)).ToLocalTime();
			TypeFlag = m_buffer[156] == 0 ? '0' : (char)m_buffer[156];
			long stored = ParseOctal(m_buffer, 148, 8);
			CalculateChecksum(m_buffer);
			if (stored == m_checksum)
				return true;
			long signedSum = 0;
			for (int i = 0; i < 512; i++)
				signedSum += (sbyte)m_buffer[i];
			return stored == signedSum;
		}

		/// <summary>
		/// Fills the checksum field with spaces and sums the block's bytes.
		/// </summary>
		protected void CalculateChecksum(byte[] header)
		{
			for (int i = 148; i < 156; i++)
				header[i] = (byte)' ';
			long sum = 0;
			for (int i = 0; i < 512; i++)
				sum += header[i];
			m_checksum = sum;
		}

		/// <summary>
		/// Pads value with pad to length characters, on the left or on the right.
		/// </summary>
		public static string PadAndCopyValue(string value, int length, char pad, bool padLeft)
		{
			if (value.Length >= length)
				return value;
			return padLeft ? value.PadLeft(length, pad) : value.PadRight(length, pad);
		}

		/// <summary>
		/// Cuts a field read from a header at its first NUL.
		/// </summary>
		public static string RemoveTrailingNulls(string value)
		{
			int end = value.IndexOf('\0');
			return end < 0 ? value : value.Substring(0, end);
		}

		static string Octal(long value, int digits)
		{
			return PadAndCopyValue(Convert.ToString(value, 8), digits, '0', true);
		}

		static long ParseOctal(byte[] buffer, int offset, int length)
		{
			long value = 0;
			int end = offset + length;
			int i = offset;
			while (i < end && (buffer[i] == ' ' || buffer[i] == 0))
				i++;
			for (; i < end && buffer[i] >= '0' && buffer[i] <= '7'; i++)
				value = (value << 3) + (buffer[i] - '0');
			return value;
		}
	}
}
