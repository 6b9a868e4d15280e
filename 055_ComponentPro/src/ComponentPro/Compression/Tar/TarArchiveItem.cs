using System;
using System.IO;
using System.Text;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
	/// <summary>
	/// An entry of a tar archive as the <see cref="Tar"/> archiver keeps it while the archive is open: its USTAR header
	/// fields, where its header starts and how long the header is (a GNU long-name entry before it included).
	/// </summary>
	internal class TarArchiveItem : CentralDirectoryItem
	{
		readonly int m_encoding;
		string m_name = string.Empty;
		string m_oldName = string.Empty;
		int m_headerLength;

		public TarArchiveItem()
		{
			m_encoding = ArchiverBase.DefaultOemCodePage;
			Clear();
		}

		/// <summary>The USTAR type flag: '0' a file, '5' a directory.</summary>
		public char TypeFlag { get; set; }

		public int Mode { get; set; }

		public int UserId { get; set; }

		public int GroupId { get; set; }

		public string UserName { get; set; }

		public string GroupName { get; set; }

		/// <summary>
		/// The host system whose conventions the stored names follow (3, Unix: '/' separators).
		/// </summary>
		public int GetNameFormat()
		{
			return 3;
		}

		/// <summary>
		/// The bytes before the entry's data as they stand in the archive read (a long-name entry or a USTAR header
		/// whose name is split in its prefix field make them differ from what writing the entry takes); 0 for an
		/// entry written here.
		/// </summary>
		public int HeaderLength
		{
			get { return m_headerLength; }
			set { m_headerLength = value; }
		}

		/// <summary>
		/// The name as stored: a relative path, ending in '/' for a directory.
		/// </summary>
		public override string Name
		{
			get { return m_name; }
			set
			{
				if (string.CompareOrdinal(m_name, value) == 0)
					return;
				m_oldName = m_name;
				m_name = value;
				// A header made for another name has another length.
				m_headerLength = 0;
				if (value.Length > 0 && value[value.Length - 1] == '/')
					ExternalAttributes |= FileAttributes.Directory;
				if (ItemNameChanged != null)
					ItemNameChanged(this, null);
			}
		}

		public override string OldName
		{
			get { return m_oldName; }
			set { m_oldName = value; }
		}

		public override string SystemFileName
		{
			get
			{
				if (string.IsNullOrEmpty(m_name))
					return m_name;
				return FileSystemPath.NormalizePath(m_name, FileSystemPath.DefaultDirectorySeparators, false, OptionValue.Yes, OptionValue.No);
			}
			set
			{
				int start = value[0] == '/' ? 1 : 0;
				Name = IsDirectory() ? value.Substring(start) + '/' : value.Substring(start);
			}
		}

		public override ItemOperation Operation { get; set; }

		public override bool IsModified { get; set; }

		public override ProgressFileItem ProgressFileItem { get; set; }

		public override Stream Stream { get; set; }

		public override int StreamPosition { get; set; }

		public override bool NeedDestroyStream { get; set; }

		public override long UncompressedSize { get; set; }

		public override FileAttributes ExternalAttributes { get; set; }

		public override ushort InternalAttributes { get; set; }

		public override long RelativeLocalHeaderOffset { get; set; }

		public override DateTime LastFileModificationTime { get; set; }

		public override event EventHandler ItemNameChanged;

		bool NeedsLongName
		{
			get { return Encoding.GetEncoding(m_encoding).GetByteCount(m_name) > 100; }
		}

		public override int GetLocalHeaderLength()
		{
			if (m_headerLength > 0)
				return m_headerLength;
			if (!NeedsLongName)
				return 512;
			TarLongNameEntry longLink = new TarLongNameEntry(m_encoding);
			longLink.FileName = m_name;
			return 512 + longLink.GetWriteSize();
		}

		/// <summary>
		/// Writes the entry's header: a GNU long-name entry first when the name does not fit the 100 bytes of the
		/// header, then the USTAR header.
		/// </summary>
		public override void WriteLocalHeader(Stream stream, int position)
		{
			string name = m_name;
			if (NeedsLongName)
			{
				TarLongNameEntry longLink = new TarLongNameEntry(m_encoding);
				longLink.FileName = m_name;
				longLink.WriteEntry(stream);
				name = name.Substring(0, 100);
			}
			new TarWriter(stream, m_encoding).ComposeHeader(name, LastFileModificationTime, IsDirectory() ? 0 : UncompressedSize,
				UserId, GroupId, Mode, IsDirectory() ? '5' : TypeFlag);
		}

		public override void Clear()
		{
			Name = string.Empty;
			m_oldName = string.Empty;
			m_headerLength = 0;
			TypeFlag = '0';
			Mode = 511;
			UserId = 61;
			GroupId = 61;
			UserName = string.Empty;
			GroupName = string.Empty;
			Operation = ItemOperation.None;
			IsModified = false;
			ProgressFileItem = null;
			Stream = null;
			StreamPosition = 0;
			NeedDestroyStream = false;
			UncompressedSize = 0;
			ExternalAttributes = FileAttributes.Normal;
			InternalAttributes = 0;
			RelativeLocalHeaderOffset = 0;
			LastFileModificationTime = DateTime.Now;
		}

		public override CentralDirectoryItem Clone()
		{
			TarArchiveItem entry = (TarArchiveItem)MemberwiseClone();
			// The copy belongs to no collection yet.
			entry.ItemNameChanged = null;
			return entry;
		}

		/// <summary>
		/// Tar entries carry no checksum of their data: only a test engine can find one corrupted.
		/// </summary>
		public override bool IsCorrupted(uint checksum, ArchiveTestEngineBase testEngine)
		{
			return testEngine != null && testEngine.OnIsItemCorrupted(this, checksum);
		}

		public override void UpdateProperties(ArchiveItem item)
		{
			ExternalAttributes = item.Attributes;
			LastFileModificationTime = item.LastWriteTime;
			UncompressedSize = item.Length;
			SystemFileName = item.FullName;
			IsModified = true;
		}

		public override void UpdateProperties(FileInfoBase item)
		{
			ExternalAttributes = item.Attributes;
			LastFileModificationTime = item.LastWriteTime;
			UncompressedSize = item.IsDirectory ? 0 : item.Length;
			IsModified = true;
		}

		public override bool IsDirectory()
		{
			return (ExternalAttributes & FileAttributes.Directory) != 0;
		}

		public override ArchiveItem AsArchiveItem(FileSystem parent, string parentDirectory)
		{
			ArchiveItem item = new ArchiveItem(parent);
			string systemFileName = SystemFileName;
			item.UpdateFullName(systemFileName);
			if (parentDirectory != null)
				item.UpdateFullName(FileSystemPath.Combine(parentDirectory, FileSystemPath.GetFileName(systemFileName, FileSystemPath.DefaultDirectorySeparators), FileSystemPath.DefaultDirectorySeparators));
			item.CompressedLength = UncompressedSize;
			item.m_length = UncompressedSize;
			item.CompressionRate = 0;
			item.SetModificationTime(LastFileModificationTime);
			item.m_lastAccessTime = LastFileModificationTime;
			item.m_creationTime = LastFileModificationTime;
			item.m_attributes = ExternalAttributes;
			return item;
		}
	}
}
