using System;
using System.IO;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
    /// <summary>
    /// Provides information for an item (file or directory) in an archive.
    /// </summary>
    public class ArchiveItemInfo : AbstractFileInfo
    {
        /// <summary>
        /// Each flag uses one bit of flags, and each mask is that flag's complement, used to clear
        /// it. For example, 0x01 pairs with 0xfe.
        /// </summary>
        private const byte MarkedFlag = 0x01;
        private const byte EncryptedFlag = 0x02;
        private const byte ExactTimeFlag = 0x04;
        private const byte MarkedMask = 0xfe;
        private const byte EncryptedMask = 0xfd;
        private const byte ExactTimeMask = 0xfb;

        private int flags;
        private FileSystem fileSystem;
        private string comment;
        /// <summary>
        /// Sizes are kept as long, so values above 4 GB fit here even though the plain header
        /// fields are 4 bytes.
        /// </summary>
        private long compressedLength; // Compressed length
        private double compressionRate;
        private UInt32 checksum;
        private EncryptionAlgorithm encryptionAlgorithm;
        internal FileAttributes attributes;
        internal DateTime creationTime;
        internal DateTime lastWriteTime;
        private string fullName;
        private int nameSeparatorIndex;
        internal DateTime lastAccessTime;
        /// <summary>
        /// The DOS date and time are the stored form of the write time. When HasExactLastWriteTime
        /// is false, LastWriteTime is rebuilt from these.
        /// </summary>
        internal UInt16 dosDate; // Last modified date
        internal UInt16 dosTime; // Last modified time
        internal long length; // Uncompressed length

        internal bool Marked
        {
            get { return (flags & MarkedFlag) != 0; }
            set
            {
                if (value)
                    flags |= MarkedFlag;
                else
                    flags &= MarkedMask;
            }
        }

        /// <summary>
        /// Set when a full-precision write time is known; DOS time can only hold even seconds.
        /// </summary>
        internal bool HasExactLastWriteTime
        {
			get { return (flags & ExactTimeFlag) != 0; }
			set
			{
				if (value)
					flags |= ExactTimeFlag;
				else
					flags &= ExactTimeMask;
			}
        }

		/// <summary>
		///  Gets the file system of this item.
		/// </summary>
        public override FileSystem FileSystem
        {
            get { return fileSystem; }
            internal set { fileSystem = value; }
        }

        /// <summary>
        /// Gets the comment of this item.
        /// </summary>
        public string Comment
        {
            get { return comment; }
            internal set { comment = value; }
        }

        /// <summary>
        /// Gets the compressed length of this item.
        /// </summary>
        public long CompressedLength
        {
            get { return compressedLength; }
            internal set { compressedLength = value; }
        }

        /// <summary>
        /// Gets the compression rate of this item.
        /// </summary>
        public double CompressionRate
        {
            get { return compressionRate; }
            internal set { compressionRate = value; }
        }

		/// <summary>
		/// Gets the CRC value of this item.
		/// </summary>
        [CLSCompliant(false)]
        public uint Checksum
        {
            get { return checksum; }
            internal set { checksum = value; }
        }

		/// <summary>
		/// Gets a value indicating whether this item is encrypted.
		/// </summary>
        public bool Encrypted
        {
            get { return (flags & EncryptedFlag) != 0; }
            internal set
            {
                if (value)
                    flags |= EncryptedFlag;
                else
                    flags &= EncryptedMask;
            }
        }

		/// <summary>
		/// Gets the encryption algorithm used to encrypt this item.
		/// </summary>
        public EncryptionAlgorithm EncryptionAlgorithm
        {
            get { return encryptionAlgorithm; }
            internal set { encryptionAlgorithm = value; }
        }

		/// <summary>
		/// Gets the attributes of this item.
		/// </summary>
        public override FileAttributes Attributes
        {
			get { return attributes; }
        }

		/// <summary>
		/// Gets the uncompressed length of this item.
		/// </summary>
        public override long Length
        {
			get { return length; }
        }

        /// <summary>
        /// A MinValue write time is stored as DOS date and time 0, which LastWriteTime turns back
        /// into MinValue.
        /// </summary>
        internal ArchiveItemInfo(FileSystem fileSystem, string fullName, FileAttributes attributes, long length, DateTime lastWriteTime)
        {
            this.fileSystem = fileSystem;
            this.UpdateFullName(fullName);
            this.attributes = attributes;
            this.length = length;
            if (lastWriteTime != DateTime.MinValue)
            {
                ZipDateTime.ToDosDateTime(lastWriteTime, out dosDate, out dosTime);
            }
            else
            {
                dosDate = 0;
                dosTime = 0;
            }
        }

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public ArchiveItemInfo(FileSystem fileSystem)
		{
			this.fileSystem = fileSystem;
			nameSeparatorIndex = -1;
			compressedLength = 0;
			length = 0;
			compressionRate = 0;
			encryptionAlgorithm = EncryptionAlgorithm.None;

			// An empty item starts with no known write time, but still runs through the packed DOS
			// form. The date goes in the high 16 bits and the time in the low 16 bits.
			DateTime now = DateTime.MinValue;
			UInt32 dateTime = ZipDateTime.ToDosDateTime(now);
			dosDate = (UInt16)(dateTime >> 16);
			dosTime = (UInt16)(dateTime & 0xffff);
			lastWriteTime = now;
			lastAccessTime = DateTime.MinValue;
			creationTime = DateTime.MinValue;
			checksum = 0;
			attributes = (FileAttributes)0;
			comment = String.Empty;
		}
        
		/// <summary>
		///  Gets the creation time of this item.
		/// </summary>
        public override DateTime CreationTime
        {
			get { return creationTime; }
        }

		/// <summary>
		/// Gets the last access time of this item.
		/// </summary>
        public override DateTime LastAccessTime
        {
			get { return lastAccessTime; }
        }

		/// <summary>
		/// Gets the name of this item.
		/// </summary>
		public override string Name
		{
			get
			{
				// nameSeparatorIndex is -1 when the path has no separator, so the whole path is
				// the name. For example, "a/b.txt" gives "b.txt".
				if (nameSeparatorIndex != -1)
				{
					return fullName.Substring(nameSeparatorIndex + 1);
				}
				return fullName;
			}
		}

		/// <summary>
		/// Gets the full name of this item.
		/// </summary>
        public override string FullName
        {
			get { return fullName; }
        }

		/// <summary>
		/// Gets the path of the item linked to if this item is a symbolic link.
		/// </summary>
        public override string SymlinkPath
        {
			get { return null; }
        }

        public override void UpdateFullName(string newFullName)
        {
            // The separator index must be worked out after normalising, because normalising can
            // change the separators and their positions.
            fullName = FileSystemPath.Normalize(newFullName, FileSystemPath.DefaultDirectorySeparators, false, OptionValue.Yes, OptionValue.No);
            nameSeparatorIndex = fullName.LastIndexOfAny(fileSystem.DirectorySeparators);
        }
        
		/// <summary>
		/// Gets the last write time of this item.
		/// </summary>
        public override DateTime LastWriteTime
        {
            get
            {
                if (HasExactLastWriteTime)
                {
                    return lastWriteTime;
                }
                // 0/0 is kept for "no time" and is not converted to a date.
                if (dosDate == 0 && dosTime == 0)
                {
                    return DateTime.MinValue;
                }
                // Example: date 0x5A21 and time 0x6000 pack into 0x5A216000 before conversion.
                UInt32 dateTime = (UInt32)dosDate << 16 | dosTime;
                return ZipDateTime.FromDosDateTime(dateTime);
            }
        }

        /// <summary>
        /// Keeps the exact value and also the DOS form, so both forms stay in step.
        /// </summary>
        internal void SetLastWriteTime(DateTime value)
        {
            ZipDateTime.ToDosDateTime(value, out dosDate, out dosTime);
            lastWriteTime = value;
			HasExactLastWriteTime = true;
        }

		/// <summary>
		/// Gets a value indicating whether this item is a symbolic link.
		/// </summary>
        public override bool IsSymlink
        {
			get { return false; }
        }

		/// <summary>
		/// Gets a value indicating whether this item is a directory.
		/// </summary>
        public override bool IsDirectory
        {
			get { return (Attributes & FileAttributes.Directory) == FileAttributes.Directory; }
        }

		/// <summary>
		/// Gets a value indicating whether this item is a file.
		/// </summary>
        public override bool IsFile
        {
			get { return (Attributes & FileAttributes.Directory) == 0; }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return Name;
        }

        #region Internal methods

        /// <summary>
        /// Copies the times and attributes from source and passes any change on to the owning
        /// archive.
        /// </summary>
        internal override void CopyPropertiesFrom(AbstractFileInfo source, AsyncOperation operation)
        {
            long oldSize = this.Length;
            string oldFullName = this.FullName;
            TimeSpan timeOffset = FileSystem.GetTimeOffset(source.FileSystem, fileSystem);
            // If the write time is unknown, the item is reloaded first. If the reloaded item
            // changed in size or name, it is no longer the item the caller meant, so nothing is
            // copied.
            if (this.LastWriteTime == DateTime.MinValue)
            {
                if (!this.Refresh(operation))
                {
                    return;
                }
                if (this.Length != oldSize || this.FullName != oldFullName)
                {
                    return;
                }
            }

            int updatedPropertyCount = 0;
            // Creation time is only copied into Zip file systems.
            if (FileSystem is Zip && source.CreationTime != DateTime.MinValue && source.CreationTime != this.CreationTime)
            {
                // timeOffset moves the source's times into this file system's time base.
                creationTime = source.CreationTime + timeOffset;
                ++updatedPropertyCount;
            }

            if (source.LastWriteTime != DateTime.MinValue && source.LastWriteTime != this.LastWriteTime)
            {
				SetLastWriteTime(source.LastWriteTime + timeOffset);
                ++updatedPropertyCount;
            }
            // Zero attributes from the source mean "unknown" and never overwrite the stored ones.
            if ((int)source.Attributes != 0 && source.Attributes != this.Attributes)
            {
                attributes = source.Attributes;
                ++updatedPropertyCount;
            }
            // The archive is only told about the change when at least one property really changed.
            if (updatedPropertyCount > 0)
            {
                RealTimeZip realTimeZip = this.fileSystem as RealTimeZip;
                if (realTimeZip != null)
                {
                    realTimeZip.UpdateItemProperties(source, this.FullName);
                }
                else
                {
                    ((ArchiverBase)this.fileSystem).UpdateItemProperties(source, this.FullName);
                }
            }
        }

        /// <summary>
        /// Returns false when the item no longer exists in the file system; the fields are then
        /// left as they were.
        /// </summary>
        internal override bool Refresh(AsyncOperation operation)
        {
            ArchiveItemInfo info = (ArchiveItemInfo)fileSystem.GetItemInfo(FullName, null);
            if (info == null)
            {
                return false;
            }
            attributes = info.attributes;
            checksum = info.checksum;
            comment = info.Comment;
            compressedLength = info.CompressedLength;
            compressionRate = info.CompressionRate;
            creationTime = info.CreationTime;
            fullName = info.fullName;
            nameSeparatorIndex = info.nameSeparatorIndex;
            encryptionAlgorithm = info.encryptionAlgorithm;

            fileSystem = info.fileSystem;
            lastAccessTime = info.lastAccessTime;
            dosDate = info.dosDate;
            dosTime = info.dosTime;
            length = info.length;
            lastWriteTime = info.lastWriteTime;
            // flags is copied too, so the exact-time and encrypted bits match the times and state
            // just loaded.
            flags = info.flags;
            return true;
        }
        #endregion

#region Public methods

        /// <summary>
        /// Determines whether the current item is the same as another specified item.
        /// </summary>
        /// <param name="info">An AbstractFileInfo to compare.</param>
        /// <returns>Whether the current item is the same as another specified item.</returns>
		public override bool IsSameAs(AbstractFileInfo info)
		{
			// Two items count as the same only if they are both archive items with equal full
			// paths.
			ArchiveItemInfo archiveItemInfo = info as ArchiveItemInfo;
			return archiveItemInfo != null && archiveItemInfo.FullName == this.FullName;
		}

        /// <summary>
        /// Opens a file in the specified mode for reading. This method is not
        /// supported.
        /// </summary>
        /// <param name="share">FileShare will be ignored.</param>
        /// <returns>None.</returns>
        /// <exception cref="NotSupportedException">This method is not supported.</exception>
		public override Stream OpenRead(FileShare share)
		{
			throw new FileSystemNotSupportedException("OpenRead");
		}

        /// <summary>
        /// Opens a file for writing. This method is not supported.
        /// </summary>
        /// <param name="overwrite">Whether overwriting the file if it exists.</param>
        /// <param name="share">FileShare will be ignored.</param>
        /// <exception cref="NotSupportedException">This method is not supported.</exception>
        /// <returns>None.</returns>
		public override Stream OpenWrite(bool overwrite, FileShare share)
		{
			throw new FileSystemNotSupportedException("OpenWrite");
		}
#endregion Public methods
    }

    /// <summary>
    /// Archive item collection.
    /// </summary>
    public class ArchiveItemInfoCollection : FileInfoCollection<ArchiveItemInfo>
    {
		/// <summary>
		///  Initializes a new instance of this class.
		/// </summary>
        public ArchiveItemInfoCollection()
            : base()
        {
        }
    }
}
