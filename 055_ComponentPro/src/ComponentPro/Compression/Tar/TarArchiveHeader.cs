/*
 * Adds the USTAR fields to the base tar header: the magic and version tags, the user and group
 * names, and a filename prefix. GetHeaderValue starts from the base 512-byte block and overlays
 * these fields at fixed offsets 257, 263, 265, 297 and 345. It switches the size to binary when
 * the size is too big for octal, and only then computes the checksum, so the checksum covers every
 * field. IsChecksumValid parses the same fields back out of the header buffer before the base
 * check runs, and the FileName getter joins the prefix and the name with '/'.
 */
using System;
using System.Text;
using System.Linq;

namespace ComponentPro.Compression
{
	/// <summary>
	/// Tar archive item that represents the USTAR format.
	/// </summary>
	internal class TarArchiveHeader : TarArchiveHeaderBase
	{
		#region Private Members

		/// <summary>
		/// Value of the ustar magic tag.
		/// </summary>
		private const string UsTar1Tag = "ustar";

		/// <summary>
		/// Value of the ustar version tag.
		/// </summary>
		private const string UsTar2Tag = "00";

		/// <summary>
		/// The group name.
		/// </summary>
		private string m_groupName;

		/// <summary>
		/// The user name.
		/// </summary>
		private string m_userName;

		/// <summary>
		/// Part of the filename that was not contained in <see cref="TarArchiveHeaderBase.FileName"/>.
		/// </summary>
		private string m_filenamePrefix = string.Empty;
		#endregion // Private Members

		#region Public Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="TarArchiveHeader"/> class without filling its fields with values.
		/// </summary>
		/// <param name="encoding">Archive encoding page.</param>
		public TarArchiveHeader(int encoding)
			: base(encoding)
		{
		}
		#endregion // Public Methods

		#region Public Properties and Overrides

		public override string FileName
		{
			// NULs are stripped from both parts, so a prefix of "a/b" and a name of "c.txt" give
			// "a/b/c.txt", and an empty prefix gives the name alone.
			get
			{
				// A USTAR name split at a '/' keeps its leading part in the prefix field.
				string prefix = m_filenamePrefix.Replace("\0", string.Empty);
				return (prefix.Length > 0 ? prefix + "/" : string.Empty) +
					base.FileName.Replace("\0", string.Empty);
			}

			set
			{
				// The setter never fills the prefix, so a name longer than the 100-byte name field
				// is rejected here rather than split.
				if (value.Length > 100)
					throw new ZipException(string.Format("Name too long. It must be less than '{0}' characters.", 100));

				base.FileName = value;
			}
		}

		public override string GroupName
		{
			get
			{
				return m_groupName.Replace("\0", string.Empty);
			}

			set
			{
				// 32 matches the width of the group name field at 297 that IsChecksumValid
				// decodes.
				if (value.Length > 32)
				{
				throw new ZipException(string.Format("Name too long. It must be less than '{0}' characters.", 32));
				}

				m_groupName = value;
			}
		}

		public override string UserName
		{
			get
			{
				return m_userName.Replace("\0", string.Empty);
			}

			set
			{
				if (value.Length > 32)
					throw new ZipException(string.Format("Name too long. It must be less than '{0}' characters.", 32));

				m_userName = value;
			}
		}

		public override byte[] GetHeaderValue()
		{
			// m_encoding holds a code page number, which is resolved to an Encoding on each call.
			Encoding encoding = System.Text.Encoding.GetEncoding(m_encoding);
			// The base fills the standard fields, and this layer writes only the USTAR part into
			// the same buffer.
			var headerValues = base.GetHeaderValue();

			// Add identifiers
			encoding.GetBytes(TarArchiveHeaderBase.PadAndCopyValue(UsTar1Tag, 6, '\0', false)).CopyTo(
				headerValues, 257);
			// The version "00" is written as two bytes at 263–264 with no terminator.
			encoding.GetBytes(UsTar2Tag).CopyTo(headerValues, 263);
			// The getters strip NULs, and the encoded bytes are copied as they are, starting at
			// the field offset.
			encoding.GetBytes(UserName).CopyTo(headerValues, 265);
			encoding.GetBytes(GroupName).CopyTo(headerValues, 297);
			// The prefix field is 155 bytes wide, which is the width that IsChecksumValid reads
			// back.
			encoding.GetBytes(m_filenamePrefix).CopyTo(
				headerValues, 345);

			// Handle files bigger than this format can handle.
			if (SizeInBytes >= 0x01FFFFFFFF)
			{
				// Sizes of at least 0x1FFFFFFFF, the largest 11-digit octal value, go in as
				// big-endian binary. For example, 0x200000000 gives the 8 bytes 00 00 00 02 00 00
				// 00 00, which CalculateLength right-aligns in 12 bytes, and MarkAsBinary then
				// sets 0x80 in the first byte before it lands at offset 124.
				MarkAsBinary(CalculateLength(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(SizeInBytes)))).CopyTo(headerValues, 124);
			}

			// Calculate the checksum and copy it
			CalculateChecksum(headerValues);
			// The checksum is computed only after every field is written, because it sums the
			// whole block, and the result is stored at offset 148.
			encoding.GetBytes(HeaderChecksumString).CopyTo(headerValues, 148);

			return headerValues;
		}

		/// <summary>
		/// Reads the name fields from the header buffer, calculates a new checksum
		/// and returns true if the stored checksum equals the calculated checksum.
		/// </summary>
		/// <returns>A value indicating whether the stored checksum equals the calculated.</returns>
		public override bool IsChecksumValid()
		{
			Encoding encoding = System.Text.Encoding.GetEncoding(m_encoding);

			byte[] headerValues = GetHeaderBuffer();
			// The names are parsed here, so this entry's values replace the previous entry's
			// before anyone reads them, and each value passes through its property setter's length
			// check.
			UserName = TarArchiveHeaderBase.RemoveTrailingNulls(encoding.GetString(headerValues, 265,
				32));
			GroupName = TarArchiveHeaderBase.RemoveTrailingNulls(encoding.GetString(headerValues,
						297, 32));
			m_filenamePrefix = TarArchiveHeaderBase.RemoveTrailingNulls(encoding.GetString(headerValues,
				345, 155));

			// The base check runs on the same buffer that was just parsed.
			return base.IsChecksumValid();
		}
		#endregion // Public Properties and Overrides

		#region Private Methods

		/// <summary>
		/// Places a big endian value in the last bytes of a 12-byte size field.
		/// </summary>
		/// <param name="oldValue">The big endian bytes of the value.</param>
		/// <returns>The value in bytes that should be in header.</returns>
		private static byte[] CalculateLength(byte[] oldValue)
		{
			var newValue = new byte[12];
			// An 8-byte value lands at index 4, leaving indexes 0–3 zero. Input longer than 12
			// bytes would give a negative index and make the copy throw.
			oldValue.CopyTo(newValue, (12 - oldValue.Length));
			return newValue;
		}

		/// <summary>
		/// Sets the high bit of the first byte to mark the field as binary encoded.
		/// </summary>
		/// <param name="value">The field bytes.</param>
		/// <returns>The marked field bytes.</returns>
		private static byte[] MarkAsBinary(byte[] value)
		{
			// The high bit of byte 0 marks the field as binary rather than octal text.
			value[0] |= 128;
			return value;
		}

		#endregion // Private Methods
	}
}
