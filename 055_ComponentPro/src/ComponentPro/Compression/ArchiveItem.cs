using System;
using System.ComponentModel;
using System.IO;
using ComponentPro.IO;

namespace ComponentPro.Compression 
{
	/// <summary>
	/// Represents a single item (a file or folder) in an archive.
	/// </summary>
	public class ArchiveItem : FileInfoBase
	{
		/// <summary>
		/// Bits of m_flags: header CRC needed, encrypted, and modification time set explicitly.
		/// Each has a matching mask below that clears it.
		/// </summary>
		private const byte HeaderCrcFlag = 0x01;
		private const byte EncryptedFlag = 0x02;
		private const byte ModificationTimeFlag = 0x04;
		/// <summary>
		/// The masks are byte values, so clearing one flag also zeroes every bit of m_flags above
		/// bit 7. Only the low three bits are used. For example, NotEncryptedMask is 0xFD.
		/// </summary>
		private const byte NotEncryptedMask = unchecked((byte)~EncryptedFlag);
		private const byte NotModificationTimeMask = unchecked((byte)~ModificationTimeFlag);
		private const byte NotHeaderCrcMask = unchecked((byte)~HeaderCrcFlag);

		private int m_flags;
		private FileSystem m_fileSystem;
		private string m_comment;
		private long m_compressedLength;
		private double m_compressionRate;
		private uint m_checksum;
		private EncryptionAlgorithm m_encryptionAlgorithm;
		internal FileAttributes m_attributes;
		internal DateTime m_creationTime;
		internal DateTime m_modificationTime;
		private string m_fullName;
		private int m_lastSeparatorIndex;
		internal string m_originalPath;
		internal DateTime m_lastAccessTime;
		/// <summary>
		/// Packed DOS date and time. Both zero mean no time is known, and LastWriteTime turns that
		/// back into DateTime.MinValue.
		/// </summary>
		internal ushort m_dosDate;
		internal ushort m_dosTime;
		/// <summary>
		/// Reset sets this to -1 to mark the item as not yet read. ApplyPropertiesFromSync treats
		/// -1 as an unknown old length.
		/// </summary>
		internal long m_length;

		internal bool NeedToStoreHeaderCrc
		{
			get
			{
				return (m_flags & HeaderCrcFlag) != 0;
			}
			set
			{
				if (value)
				{
					m_flags |= HeaderCrcFlag;
				}
				else
				{
					m_flags &= NotHeaderCrcMask;
				}
			}
		}

		internal bool ModificationDateTimeSet
		{
			get
			{
				return (m_flags & ModificationTimeFlag) != 0;
			}
			set
			{
				if (value)
				{
					m_flags |= ModificationTimeFlag;
				}
				else
				{
					m_flags &= NotModificationTimeMask;
				}
			}
		}


		/// <summary>
		/// Gets the file system associated with the sepcified archive item.
		/// </summary>
		/// <value>The FileSystem object associated with the current archive item.</value>
		public override FileSystem FileSystem
		{
			get
			{
				return m_fileSystem;
			}

			protected internal set
			{
				m_fileSystem = value;
			}
		}

		/// <summary>
		/// Gets the text comment of the archive item.
		/// </summary>
		/// <value>The comment text as Unicode string.</value>
		public string Comment
		{
			get
			{
				return m_comment;
			}
			internal set
			{
				m_comment = value;
			}
		}

		/// <summary>
		/// Gets the compressed portion of the archive file of the item. 
		/// This value depends on the compressed algorithm used to store the file.
		/// </summary>
		/// <value>An 64-bit integer indicates the compressed portion of the archive file of the item.</value>
		public long CompressedLength
		{
			get
			{
				return m_compressedLength;
			}
			internal set
			{
				m_compressedLength = value;
			}
		}

		/// <summary>
		/// Gets the compression rate of the item.
		/// </summary>
		/// <value>A double value expressing the rate of the compression of the current item.</value>
		public double CompressionRate
		{
			get
			{
				return m_compressionRate;
			}
			internal set
			{
				m_compressionRate = value;
			}
		}

		/// <summary>
		/// Gets the checksum of the contents an archived item.
		/// </summary>
		/// <value>A 32 bit checksum.</value>
		[CLSCompliant(false)]
		public uint Checksum
		{
			get
			{
				return m_checksum;
			}
			internal set
			{
				m_checksum = value;
			}
		}

		/// <summary>
		/// Gets a value specifying if the item is encrypted.
		/// </summary>
		/// <value>A bool value sepcifying if the item is encrypted</value>
		public bool Encrypted
		{
			get
			{
				return (m_flags & EncryptedFlag) != 0;
			}
			internal set
			{
				if (value)
				{
					m_flags |= EncryptedFlag;
				}
				else
				{
					m_flags &= NotEncryptedMask;
				}
			}
		}

		/// <summary>
		/// Gets the encryption algorithm used for encrypting the current archive item
		/// using a password.
		/// </summary>
		/// <value>An EncryptionAlgorithm enumeration value indicating the encryption algorithm used
		/// for encrypting the archive item.</value>
		public EncryptionAlgorithm EncryptionAlgorithm
		{
			get
			{
				return m_encryptionAlgorithm;
			}
			internal set
			{
				m_encryptionAlgorithm = value;
			}
		}


		/// <summary>
		/// Gets the attributes of the current archive item.
		/// </summary>
		/// <value>A <c>System.IO.FileAttributes</c> item that represents the attributes of the current directory.</value>
		public override FileAttributes Attributes
		{
			get
			{
				return m_attributes;
			}
		}

		/// <summary>
		/// Gets the size of the current archive item (uncompressed length), in bytes.
		/// </summary>
		/// <value>A long value that is the size of the current archive item, in bytes.</value>
		public override long Length
		{
			get
			{
				return m_length;
			}
		}

		/// <summary>
		/// m_fileSystem must be assigned before UpdateFullName, which reads its
		/// DirectorySeparators. A modification time of DateTime.MinValue leaves the DOS date and
		/// time at zero.
		/// </summary>
		internal ArchiveItem(FileSystem fileSystem, string pathName, string originalOSPathName, FileAttributes attributes, long fileSize, DateTime modificationTime)
		{
			m_fileSystem = fileSystem;
			UpdateFullName(pathName);
			m_originalPath = originalOSPathName;
			m_attributes = attributes;
			m_length = fileSize;
			if(modificationTime != DateTime.MinValue)
			{
				ZipUtil.ToDosDateTime(modificationTime, out m_dosDate, out m_dosTime);
			}
			else
			{
				m_dosDate = 0;
				m_dosTime = 0;
			}
		}

		/// <summary>
		/// Initializes an instance of the ArchiveItem class.
		/// </summary>
		/// <param name="fileSystem">FileSystem object that the archive item associates.</param>
		public ArchiveItem(FileSystem fileSystem)
		{
			m_fileSystem = fileSystem;
			m_lastSeparatorIndex = -1;
			m_compressedLength = 0;
			m_length = 0;
			m_compressionRate = 0;
			m_encryptionAlgorithm = EncryptionAlgorithm.None;
			DateTime modificationDateTime = DateTime.MinValue;
			// The packed value holds the date in the high 16 bits and the time in the low 16 bits.
			// LastWriteTime rebuilds it with the same layout.
			uint msdos = ZipUtil.ToDosDateTime(modificationDateTime);
			m_dosDate = (ushort)(msdos >> 16);
			m_dosTime = (ushort)(msdos & 0xffff);
			m_modificationTime = modificationDateTime;
			m_lastAccessTime = DateTime.MinValue;
			m_creationTime = DateTime.MinValue;
			m_checksum = 0;
			m_attributes = 0;
			m_comment = string.Empty;
		}

		/// <summary>
		/// Gets the date and time of creation of the item.
		/// </summary>
		/// <value>A DateTime value that represents the time of creation of the current directory.</value>
		public override DateTime CreationTime
		{
			get
			{
				return m_creationTime;
			}
		}

		/// <summary>
		/// Gets the date and time the current item was last accessed.
		/// </summary>
		/// <value>The time that the current directory was last accessed.</value>
		public override DateTime LastAccessTime
		{
			get
			{
				return m_lastAccessTime;
			}
		}

		/// <summary>
		/// Get the name of the archive item.
		/// </summary>
		/// <value>Name of the archive item.</value>
		public override string Name
		{
			get
			{
				// -1 means the full name has no separator and is itself the name. For "docs/a.txt"
				// the name is "a.txt".
				if(m_lastSeparatorIndex != -1)
				{
					return m_fullName.Substring(m_lastSeparatorIndex + 1);
				}
				return m_fullName;
			}
		}

		/// <summary>
		/// Gets the original path of the current item.
		/// </summary>
		/// <value>A string that indicates the original path of the current item.</value>
		public override string OriginalPath
		{
			get
			{
                // A null original path falls back to the base class value.
                if (m_originalPath != null)
                {
                    return m_originalPath;
                }
                return base.OriginalPath;
			}
		}

		/// <summary>
		/// Gets the full name of the archive item.
		/// </summary>
		/// <value>Full name of the archive item.</value>
		public override string FullName
		{
			get
			{
				return m_fullName;
			}
		}

		/// <summary>
		/// Gets the symbolic link path. Archive items have none.
		/// </summary>
		/// <value>Always <c>null</c>.</value>
		public override string SymlinkPath
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Exist only for supporting archiving file system class.
		/// </summary>
		/// <param name="newFullName">New full name of this archive item to be updated for.</param>
		public override void UpdateFullName(string newFullName)
		{
			// The separator index is kept in step with m_fullName so Name can cut after the last
			// separator. The separators come from the owning file system, so it must not be null
			// here.
			m_fullName = FileSystemPath.NormalizePath(newFullName, FileSystemPath.DefaultDirectorySeparators, false, OptionValue.Yes, OptionValue.No);
			m_lastSeparatorIndex = m_fullName.LastIndexOfAny(m_fileSystem.DirectorySeparators);
		}

		/// <summary>
		/// Gets the last time the current directory was last written.
		/// </summary>
		/// <value>The time that the current directory was last written.</value>
		public override DateTime LastWriteTime
		{
			get
			{
				// A time set through SetModificationTime wins over the DOS fields. This keeps full
				// DateTime precision, which the two-second DOS form cannot hold.
				if (ModificationDateTimeSet)
				{
					return m_modificationTime;
				}
				if (m_dosDate == 0 && m_dosTime == 0) 
				{
					return DateTime.MinValue;
				}
				return ZipUtil.FromDosDateTime((((uint)m_dosDate) << 16) | m_dosTime);
			}
		}

		/// <summary>
		/// Sets the modification time of this item.
		/// </summary>
		/// <param name="newDateTime">The new modified time of this item.</param>
		internal void SetModificationTime(DateTime newDateTime)
		{
			// The DOS fields are updated as well, so code reading the packed value sees the same
			// time.
			ZipUtil.ToDosDateTime(newDateTime, out m_dosDate, out m_dosTime);
			m_modificationTime = newDateTime;
			ModificationDateTimeSet = true;
		}

		/// <summary>
		/// Indicate whether this archive item is a symbolic link or not in a archive.
		/// </summary>
		/// <value>A <c>True</c> value specifies whether this archive item is a symbolic link or not in a archive.</value>
		/// <remarks>In general, we doesn't consider symlink when doing archiving and make this property
		/// always return False.</remarks>
		public override bool IsSymlink
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Check whether this archive item is a directory (folder) or not. 
		/// </summary>
		/// <value>A <c>True</c> value specifies whether this is a directory (folder) or not.</value>
		public override bool IsDirectory
		{
			get
			{
                return (Attributes & FileAttributes.Directory) == FileAttributes.Directory;
			}
		}

		/// <summary>
		/// Determines whether this archived item is a file or not.
		/// </summary>
		/// <value>A <c>True</c> value indicates whether this archive item is a file or folder.</value>
		public override bool IsFile
		{
			get
			{
                return (Attributes & FileAttributes.Directory) == 0;
			}
		}

		/// <summary>
		/// Returns a <see cref="String"/> containing the name of the archive item.
		/// </summary>
		/// <returns>The name of the archive item such as 
		/// <c>source.txt</c>.</returns>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Applies the properties from sync.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="asyncOp">The async op.</param>
		protected internal override void ApplyPropertiesFromSync(FileInfoBase source, System.ComponentModel.AsyncOperation asyncOp) 
		{
			// Length and full name are saved so that a refresh can be checked against them below.
			long oldLength = Length;
			string oldFullName = FullName;

			// Timezone offset from the currently being applied-to file system
			// to the source file system.
			TimeSpan offset = FileSystem.CalculateTimeDiff(source.FileSystem, m_fileSystem);

			// Without a known write time, the item is refreshed first. The sync stops if the
			// refresh finds no item, if the length changed from a known value, or if the path
			// changed, since the item then no longer describes the same entry.
			if(LastWriteTime == DateTime.MinValue)
			{
				// LastWriteTime was not available.. re-fetch the fileinfo
				// for this path first.
				if( !RefreshSync(asyncOp) ) return;
				if(Length != oldLength && oldLength != -1 || string.CompareOrdinal(oldFullName, FullName) != 0)
					return;
			}

			int changes = 0;
			// Creation time is applied only when the file system is a Zip. A source value of
			// DateTime.MinValue, or zero attributes, means the source did not supply it, so it is
			// skipped.
			if(m_fileSystem is Zip && source.CreationTime != DateTime.MinValue && source.CreationTime != CreationTime)
			{
				m_creationTime = source.CreationTime + offset;
				++changes;
			}
			if(source.LastWriteTime != DateTime.MinValue  && source.LastWriteTime != LastWriteTime)
			{
				// Times are shifted by the offset between the two file systems' time zones before
				// they are stored.
				SetModificationTime(source.LastWriteTime + offset);
				++changes;
			}
			if( ((int)source.Attributes) != 0 && source.Attributes != Attributes)
			{
				m_attributes = source.Attributes;
				++changes;
			}

			// The archive is told about the item only when something changed. A file system that
			// is not a RealTimeZip is cast to ArchiverBase, and that cast throws for any other
			// type.
			if(changes > 0)
			{
				RealTimeZip rz = m_fileSystem as RealTimeZip;
				if(rz != null)
				{
					rz.ApplyItemProperties(source, FullName);
				}
				else
				{
					((ArchiverBase)m_fileSystem).UpdateItemInfo(source, FullName);
				}
			}
		}

		/// <summary>
		/// Reset all the member variables of this class. (will be set as not checked item status)
		/// </summary>
		protected override void Reset() 
		{
			// Leaves the item in the unchecked state: no attributes, no times, and a length of -1.
			m_attributes = 0;
			m_lastAccessTime = DateTime.MinValue;
			m_dosDate = 0;
			m_dosTime = 0;
			m_creationTime = DateTime.MinValue;
			m_modificationTime = DateTime.MinValue;
			m_length = -1;
		}

		/// <summary>
		/// Refreshes the cached state of the archive item. 
		/// </summary>
		protected internal override bool RefreshSync(AsyncOperation asyncOp)
		{
			// A null result leaves every field unchanged and returns false.
			ArchiveItem info = (ArchiveItem)m_fileSystem.GetItemInfoSync(FullName, GetItemInfoParts.All, null);
			if(info == null) return false;

			m_attributes = info.m_attributes;
			m_creationTime = info.CreationTime;
			m_comment = info.m_comment;
			m_compressedLength = info.m_compressedLength;
			m_compressionRate = info.m_compressionRate;
			m_checksum = info.m_checksum;
			m_fullName = info.m_fullName;
			m_lastSeparatorIndex = info.m_lastSeparatorIndex;
			m_encryptionAlgorithm = info.m_encryptionAlgorithm;
			m_fileSystem = info.m_fileSystem;
			m_lastAccessTime = info.m_lastAccessTime;
			m_dosDate = info.m_dosDate;
			m_dosTime = info.m_dosTime;
			m_length = info.m_length;
			m_modificationTime = info.m_modificationTime;
			// Copying the flags carries over the encryption, header CRC and explicit modification
			// time states along with the fields. m_originalPath keeps its value.
			m_flags = info.m_flags;
			return true;
		}

		/// <summary>
		/// Checks whether the specified archive item represents the same item as the current instance.
		/// </summary>
		/// <param name="info">Another archive item to compare with the current instance.</param>
		/// <returns>True if the specified <c>info</c> is an archive item of the same file system
		/// with the same full name as the current instance.</returns>
		public override bool IsSameAs(FileInfoBase info)
		{
            ArchiveItem archiveItem = info as ArchiveItem;
            // The file system is compared by reference, and the name by ordinal, case-sensitive
            // string equality.
            return archiveItem != null && m_fileSystem == archiveItem.FileSystem &&
                archiveItem.FullName == FullName;
		}

		/// <summary>
		/// Opens the file to be read.
		/// </summary>
		/// <param name="share">Not specified in this method.</param>
		/// <returns>Nothing.</returns>
		/// <remarks>
		/// This method is not supported by ArchiveItem class.
		/// </remarks>
		public override Stream OpenRead(FileShare share)
		{
			throw new FileSystemNotSupportedException("OpenRead");	
		}

		/// <summary>
		/// Opens the file to be written.
		/// </summary>
		/// <param name="overwrite">Not specified in this method.</param>
		/// <param name="share">Not specified in this method.</param>
		/// <returns>Nothing.</returns>
		/// <remarks>
		/// This method is not supported by ArchiveItem class.
		/// </remarks>
		public override Stream OpenWrite(bool overwrite, FileShare share)
		{
			throw new FileSystemNotSupportedException("OpenWrite");	
		}
			
	}

	/// <summary>
	/// Represents a collection of zero or more ArchiveItem objects.
	/// </summary>
	[Serializable()]
	public class ArchiveItemCollection : FileInfoCollection<ArchiveItem>
	{
		/// <summary>
		/// Initializes a new instance of <c>ArchiveItemCollection</c> class.
		/// </summary>
		public ArchiveItemCollection() : base() {}
	}

	/// <summary>
	/// Provides data for save progress events.
	/// </summary>
	public class SaveProgressEventArgs : AsyncEventArgs
	{
		private readonly long m_totalBytes;
		private string m_fileName;
		private bool m_cancel;
		private long m_bytesProcessed;
		private readonly SaveProgressState m_state;

		/// <summary>
		/// The total and state are fixed for the life of the event. Only the file name and the
		/// bytes processed have setters.
		/// </summary>
		internal SaveProgressEventArgs(AsyncOperation asyncOp, SaveProgressState state, long totalBytesToProcess) : base(asyncOp)
		{
			m_totalBytes = totalBytesToProcess;
			m_state = state;
		}

		/// <summary>
		/// Gets the name of the file to which the save progress operations 
		/// pertain.
		/// </summary>
		/// <value>A <c>System.String</c> value indicating the name of the file to
		/// which the save progress operations are taking place.</value>
		public string FileName
		{
			get
			{
				return m_fileName;
			}
			internal set
			{
				m_fileName = value;
			}
		}

		/// <summary>
		/// Gets or sets whether to cancel the save operations.
		/// </summary>
		/// <value>Set to to <c>True</c> if to cancel save operations. 
		/// The default value is <c>False</c>.</value>
		public bool Cancel
		{
			get
			{
				return m_cancel;
			}
			set
			{
				// Can cancel.
				m_cancel = value;
			}
		}

		/// <summary>
		/// Gets the total number of bytes to be processed.
		/// </summary>
		/// <value>The total number of bytes to be processed.</value>
		public long TotalBytes
		{
			get
			{
				return m_totalBytes;
			}
		}

		/// <summary>
		/// Gets the number of bytes already processed.
		/// </summary>
		/// <value>The number of bytes already processed.</value>
		public long BytesProcessed
		{
			get
			{
				return m_bytesProcessed;
			}
			internal set
			{
				m_bytesProcessed = value;
			}
		}

		/// <summary>
		/// Gets the percentage out of 100 of save operations already performed.
		/// </summary>
		/// <value>The percentage out of 100 of save operations already performed.</value>
		public float Percentage
		{
			get
			{
				// A zero total gives 0 instead of dividing by zero. The count is converted to
				// float first so fractions are kept; 1 of 3 bytes gives about 33.3.
				if(m_totalBytes == 0)
				{
					return 0.0f;
				}
				return (((float)m_bytesProcessed) * 100) / m_totalBytes;
			}
		}

		/// <summary>
		/// Gets the current state of the save operation.
		/// </summary>
		/// <value>One of the <see cref="SaveProgressState"/> enumeration value.</value>
		public SaveProgressState State
		{
			get
			{
				return m_state;
			}
		}

	} // end of public class SaveProgressEventArgs : AsyncEventArgs

} // end of namespace ComponentPro.Compression
