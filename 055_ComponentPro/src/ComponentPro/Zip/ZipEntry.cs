using System;
using System.IO;
using System.Text;

using ComponentPro.IO;
using ComponentPro.Compression;

namespace ComponentPro.Zip
{
   /// <summary>
   /// An entry represents an item (file or directory) stored in a zip archive. The actual data (file content)
   /// may or may not be loaded. The entries are also used to build new zip archives from the scratch.
   /// </summary>
   [CLSCompliant(true)]
   internal class ZipEntry : CentralDirectoryItem
   {
      #region Enums

      /// <summary>
      /// Defines item's state.
      /// </summary>
      [Flags]
      private enum BitFlags : byte
      {
         /// <summary>
         /// No bits are set.
         /// </summary>
         None = 0x00,

         /// <summary>
         /// The item needs to destroy its data stream when it is processed.
         /// </summary>
         NeedDestroyStream = 0x01,

         /// <summary>
         /// The item contains huge files (size > 4GB).
         /// </summary>
         IsHugeFile = 0x02,

         /// <summary>
         /// The item is about to be added or already exists in the archive.
         /// </summary>
         IsModified = 0x04,

         /// <summary>
         /// The item needs extra data in its local header.
         /// </summary>
         IsLocalHeaderExtraFieldsNeeded = 0x08,

         /// <summary>
         /// The item's local header extra data are corrupted.
         /// </summary>
         IsLocalHeaderExtraFieldIsCorrupted = 0x10,
      }

      #endregion

      #region Member Fields

      private uint signature;
      private ushort versionMadeBy;
      private ushort extractVersion;
      private ushort generalPurposeFlag;
      private ushort compressionMethod;
      private ushort lastModificationTime;
      private ushort lastModificationDate;
      private uint crc32;
      private uint compressedSize;
      private uint uncompressedSize;
      private ushort localHeaderExtraFieldsLength;
      private ushort nameLengthToRead;
      private ushort commentLength;
      private string name = string.Empty;
      private string oldName = string.Empty;
      private ZipExtraFieldCollection extraFields = new ZipExtraFieldCollection();
      private int localHeaderExtraFieldsLengthBeforeCorruption = 0;
      private string comment = string.Empty;
      private ushort internalAttributes;
      private ushort diskStartNumber;
      private System.IO.FileAttributes externalAttributes;
      private uint relativeLocalHeaderOffset;
      private long relativeCentralDirectoryOffset;
      private string password = string.Empty;
      private System.IO.Stream stream;
      private int streamPosition = 0;
      private EncryptionAlgorithm encryptionAlgorithm;
      private byte compressionMode;
      private Zip64Ext dataDescriptor;
      private byte bitFlags;
      private ProgressFileItem progressFileItem;
      private ItemOperation operation;
      private System.DateTime lastModificationMinute;

      private System.EventHandler eventItemNameChanged;
      private System.EventHandler eventLocalHeaderExtraFieldsNeeded;

      #endregion

      #region Static Methods And Properties

      /// <summary>
      /// Gets the central directory entry fixed length including signature.
      /// </summary>
      [CLSCompliant(false)]
      public static int GetCentralDirectoryEntryFixedLength()
      {
         // 46 bytes is the fixed central directory record, signature included.
         return 46;
      }

      /// <summary>
      /// Gets the local header entry fixed length including signature.
      /// </summary>
      [CLSCompliant(false)]
      public static int GetLocalHeaderEntryFixedLength()
      {
         // 30 bytes is the fixed local file header, signature included.
         return 30;
      }

      #endregion

      #region Constructor

      /// <summary>
      /// Create an empty entry.
      /// </summary>
      public ZipEntry()
      {
         this.name = string.Empty;
         this.oldName = string.Empty;
         this.comment = string.Empty;
         this.password = string.Empty;
      }

      #endregion

      #region Properties

      /// <summary>
      /// Value indicating whether the item's local header extra fields still have to be read.
      /// </summary>
      private bool IsLocalHeaderExtraFieldsNeeded
      {
         get
         {
            return (this.bitFlags & (byte)BitFlags.IsLocalHeaderExtraFieldsNeeded) != 0;
         }
         set
         {
            if (value)
               this.bitFlags |= (byte)BitFlags.IsLocalHeaderExtraFieldsNeeded;
            else
               this.bitFlags &= (byte)~BitFlags.IsLocalHeaderExtraFieldsNeeded;
         }
      }

      /// <summary>
      /// Value indicating whether the item's local header extra fields are corrupted.
      /// </summary>
      private bool IsLocalHeaderExtraFieldIsCorrupted
      {
         get
         {
            return (this.bitFlags & (byte)BitFlags.IsLocalHeaderExtraFieldIsCorrupted) != 0;
         }
         set
         {
            if (value)
               this.bitFlags |= (byte)BitFlags.IsLocalHeaderExtraFieldIsCorrupted;
            else
               this.bitFlags &= (byte)~BitFlags.IsLocalHeaderExtraFieldIsCorrupted;
         }
      }

      /// <summary>
      /// Gets the item's full system file name. 
      /// </summary>
      public string OldSystemFileName
      {
         get
         {
            if (!string.IsNullOrEmpty(oldName))
               return FileSystemPath.NormalizePath(oldName, FileSystemPath.DefaultDirectorySeparators,
                  false, OptionValue.Yes, ComponentPro.OptionValue.No);
            return oldName;
         }
      }

      /// <summary>
      /// Gets or sets the item's name.
      /// </summary>
      public override string OldName
      {
         get
         {
            return oldName;
         }
         set
         {
            oldName = value;
         }
      }

      #endregion

      #region CentralDirectoryItem Members

      /// <summary>
      /// Clears the item. Removes all items from the collection.
      /// </summary>
      public override void Clear()
      {
         this.relativeCentralDirectoryOffset = 0;
         this.comment = string.Empty;
         this.commentLength = 0;
         this.compressedSize = 0;
         this.compressionMethod = 0;
         this.compressionMode = 0;
         this.crc32 = 0;
         this.dataDescriptor = null;
         this.diskStartNumber = 0;
         this.encryptionAlgorithm = EncryptionAlgorithm.None;
         this.externalAttributes = System.IO.FileAttributes.Normal;
         this.extractVersion = 0;
         this.extraFields.Clear();
         this.generalPurposeFlag = 0;
         this.internalAttributes = 0;
         this.lastModificationDate = 0;
         this.lastModificationTime = 0;
         this.localHeaderExtraFieldsLength = 0;
         this.nameLengthToRead = 0;
         // This goes through the Name setter, so the name change event fires and oldName is
         // overwritten before being cleared below.
         this.Name = string.Empty;
         this.oldName = string.Empty;
         this.password = string.Empty;
         this.relativeLocalHeaderOffset = 0;
         this.stream = null;
         this.streamPosition = 0;
         this.uncompressedSize = 0;
         this.versionMadeBy = 0;
         // Clearing all state bits also drops the huge-file, modified and lazy-load flags.
         this.bitFlags = 0;
      }

      /// <summary>
      /// Copies the item.
      /// </summary>
      /// <returns>The new item.</returns>
      public override CentralDirectoryItem Clone()
      {
         // The local header's extra fields are read first, so the copy knows the local header's length.
         this.UpdateExtraFields();
         ZipEntry newItem = new ZipEntry();
         newItem.signature = this.signature;
         newItem.versionMadeBy = this.versionMadeBy;
         newItem.extractVersion = this.extractVersion;
         newItem.generalPurposeFlag = this.generalPurposeFlag;
         newItem.compressionMethod = this.compressionMethod;
         newItem.lastModificationTime = this.lastModificationTime;
         newItem.lastModificationDate = this.lastModificationDate;
         newItem.crc32 = this.crc32;
         newItem.compressedSize = this.compressedSize;
         newItem.uncompressedSize = this.uncompressedSize;
         newItem.diskStartNumber = this.diskStartNumber;
         newItem.internalAttributes = this.internalAttributes;
         newItem.externalAttributes = this.externalAttributes;
         newItem.relativeLocalHeaderOffset = this.relativeLocalHeaderOffset;
         newItem.name = this.name;
         newItem.oldName = this.oldName;
         newItem.Comment = this.Comment;
         // The extra fields are cloned so edits to the copy do not affect this entry. The stream
         // and operation are shared by reference.
         newItem.extraFields = (ZipExtraFieldCollection)this.extraFields.Clone();
         newItem.password = this.password;
         newItem.stream = this.stream;
         newItem.streamPosition = this.streamPosition;
         newItem.encryptionAlgorithm = this.encryptionAlgorithm;
         newItem.CompressionMode = this.CompressionMode;
         newItem.Operation = this.Operation;
         newItem.relativeCentralDirectoryOffset = this.relativeCentralDirectoryOffset;
         newItem.bitFlags = this.bitFlags;
         if (this.dataDescriptor != null)
            newItem.dataDescriptor = (Zip64Ext)dataDescriptor.Clone();
         return newItem;
      }

      /// <summary>
      /// Checks whether the item's content is corrupted.
      /// </summary>
      /// <param name="checksum">The file's checksum.</param>
      /// <param name="testEngine">The engine performing the test.</param>
      /// <returns>True if the item's content is corrupted.</returns>
      public override bool IsCorrupted(uint checksum, ArchiveTestEngineBase testEngine)
      {
         // With no test engine, corruption is a plain CRC comparison. Otherwise the engine
         // decides.
         if (testEngine == null)
            return !(this.CRC32 == checksum);
         return testEngine.OnIsItemCorrupted(this, checksum);
      }

      /// <summary>
      /// Copies the item's basic properties (date, attributes, comment, etc.) from the specified archive item.
      /// </summary>
      /// <param name="item">The s archive item to copy the properties from.</param>
      public override void UpdateProperties(ComponentPro.Compression.ArchiveItem item)
      {
         this.UpdateProperties(item, true);
      }

      /// <summary>
      /// Copies the item's basic properties (date, attributes, comment, etc.) from the specified file system item.
      /// </summary>
      /// <param name="item">The file system item to copy the properties from.</param>
      public override void UpdateProperties(FileInfoBase item)
      {
         this.UpdateProperties(item, true);
      }

      /// <summary>
      /// Checks whether the item contains directory.
      /// </summary>
      /// <returns>True if the item contains directory.</returns>
      public override bool IsDirectory()
      {
         return ((this.ExternalAttributes & System.IO.FileAttributes.Directory) != 0);
      }

      /// <summary>
      /// Creates a new archive item from the zip entry.
      /// </summary>
      /// <param name="parent">The file system where the item is located.</param>
      /// <param name="parentDirectory">The parent directory path or null if there is no parent directory.</param>
      /// <returns>The new archive item.</returns>
      public override ArchiveItem AsArchiveItem(ComponentPro.IO.FileSystem parent, string parentDirectory)
      {
         ArchiveItem archiveItem = new ArchiveItem(parent);
         this.UpdateExtraFields();
         string systemFileName = this.SystemFileName;
         archiveItem.UpdateFullName(systemFileName);
         if (parentDirectory != null)
         {
            string name = ComponentPro.IO.FileSystemPath.GetFileName(systemFileName,
               ComponentPro.IO.FileSystemPath.DefaultDirectorySeparators);
            archiveItem.UpdateFullName(ComponentPro.IO.FileSystemPath.Combine(parentDirectory, name,
               ComponentPro.IO.FileSystemPath.DefaultDirectorySeparators));
         }
         archiveItem.CompressedLength = this.CompressedSize;
         archiveItem.m_length = this.UncompressedSize;
         // The compression rate is a percentage saved: 400 compressed bytes of 1000 gives 60.
         // Empty items report 100, and expansion is clamped to 0.
         if (archiveItem.Length > 0)
            archiveItem.CompressionRate = (1.0f - (((float)archiveItem.CompressedLength) / ((float)archiveItem.Length))) * 100.0;
         else
            archiveItem.CompressionRate = 100.0f;
         if (archiveItem.CompressionRate < 0)
            archiveItem.CompressionRate = 0;
         archiveItem.Encrypted = this.DecodeBit(0);
         archiveItem.m_dosDate = this.LastModificationDate;
         archiveItem.m_dosTime = this.LastModificationTime;
         // The DOS date goes in the high 16 bits and the time in the low 16 bits, matching the
         // packed DOS timestamp.
         uint dostime = (uint)(this.LastModificationDate << 16) | (uint)this.LastModificationTime;
         archiveItem.SetModificationTime(ZipUtil.FromDosDateTime(dostime));

         CompressorExtraFieldNTFSTimes ntfsExtraField =
            this.ExtraFields.GetExtraField(ExtraFieldType.NtfsExtInfo) as CompressorExtraFieldNTFSTimes;
         // NTFS times have 100 ns precision and replace the 2-second DOS time when present.
         if (ntfsExtraField != null)
         {
            archiveItem.m_creationTime = DateTime.FromFileTime(ntfsExtraField.FileCreationTime);
            archiveItem.m_lastAccessTime = DateTime.FromFileTime(ntfsExtraField.FileLastAccessTime);
            archiveItem.SetModificationTime(DateTime.FromFileTime(ntfsExtraField.FileModificationTime));
            archiveItem.ModificationDateTimeSet = true;
         }
         else
         {
            // Without NTFS times, every timestamp falls back to the DOS last-write time.
            archiveItem.m_lastAccessTime = archiveItem.LastWriteTime;
            archiveItem.m_creationTime = archiveItem.LastWriteTime;
            archiveItem.m_lastAccessTime = archiveItem.LastWriteTime;
         }

         archiveItem.Checksum = this.CRC32;
         archiveItem.m_attributes = this.ExternalAttributes;
         archiveItem.Comment = this.Comment;
         archiveItem.EncryptionAlgorithm = this.EncryptionAlgorithm;

         return archiveItem;
      }

      /// <summary>
      /// Copies the item's basic properties (date, attributes, comment, etc.) from the specified archive item.
      /// </summary>
      /// <param name="item">The s archive item to copy the properties from.</param>
      /// <param name="setExtendedTimes">Value indicating whether extended times should be calculated.</param>
      public virtual void UpdateProperties(ComponentPro.Compression.ArchiveItem item, 
         bool setExtendedTimes)
      {
         this.lastModificationTime = item.m_dosTime;
         this.lastModificationDate = item.m_dosDate;
         this.UncompressedSize = item.Length;
         if (setExtendedTimes)
         {
            CompressorExtraFieldNTFSTimes ntfsExtraField =
               this.ExtraFields.GetExtraField(ExtraFieldType.NtfsExtInfo) as CompressorExtraFieldNTFSTimes;
            if (ntfsExtraField != null)
            {
               ntfsExtraField.FileCreationTime = item.CreationTime.ToFileTime();
               ntfsExtraField.FileLastAccessTime = item.LastAccessTime.ToFileTime();
               ntfsExtraField.FileModificationTime = item.LastWriteTime.ToFileTime();
            }
            else
            {
               this.ExtraFields.AddExtraField(new CompressorExtraFieldNTFSTimes(item.LastWriteTime.ToFileTime(),
                  item.LastAccessTime.ToFileTime(), item.CreationTime.ToFileTime()), this);
            }
         }
         this.externalAttributes = item.Attributes;
         this.SystemFileName = item.FullName;
         this.Comment = item.Comment;
         this.IsModified = true;
      }

      /// <summary>
      /// Updates the last write time of the archive item without updating its 
      /// extended times - creation or last write. 
      /// </summary>
      /// <param name="dateTime">The new date.</param>
      public virtual void UpdateLastWriteTime(System.DateTime dateTime)
      {
         ushort day, time;
         ZipUtil.ToDosDateTime(dateTime, out day, out time);
         this.lastModificationDate = day;
         this.lastModificationTime = time;
         // The DOS time is always updated. When an NTFS field exists only its modification time
         // changes; otherwise a new field uses this time for all three values.
         CompressorExtraFieldNTFSTimes ntfsExtraField =
               this.ExtraFields.GetExtraField(ExtraFieldType.NtfsExtInfo) as CompressorExtraFieldNTFSTimes;
         if (ntfsExtraField != null)
         {
            ntfsExtraField.FileModificationTime = dateTime.ToFileTime();
         }
         else
         {
            this.ExtraFields.AddExtraField(new CompressorExtraFieldNTFSTimes(
               dateTime.ToFileTime(), dateTime.ToFileTime(), dateTime.ToFileTime()), this);
         }
      }

      /// <summary>
      /// Copies the item's basic properties (date, attributes, comment, etc.) from the specified file system item.
      /// </summary>
      /// <param name="item">The file system item to copy the properties from.</param>
      /// <param name="setExtendedTimes">Value indicating whether extended times should be calculated.</param>
      public virtual void UpdateProperties(FileInfoBase item,
         bool setExtendedTimes)
      {
         // A per-file-system time offset is applied to every timestamp before encoding, so all
         // stored times shift together.
         TimeSpan fileSystemFixupTime = FileSystem.CalculateTimeDiff(item.FileSystem, null);
         System.DateTime updatedLastWriteTime = item.LastWriteTime + fileSystemFixupTime;
         ushort day, time;
         ZipUtil.ToDosDateTime(updatedLastWriteTime, out day, out time);
         this.lastModificationTime = time;
         this.lastModificationDate = day;
         this.UncompressedSize = item.Length;
         if (setExtendedTimes)
         {
            System.DateTime updatedLastAccessTime = item.LastAccessTime + fileSystemFixupTime;
            System.DateTime updatedCreationTime = item.CreationTime + fileSystemFixupTime;
            CompressorExtraFieldNTFSTimes ntfsExtraField =
               this.ExtraFields.GetExtraField(ExtraFieldType.NtfsExtInfo) as CompressorExtraFieldNTFSTimes;
            if (ntfsExtraField != null)
            {
               ntfsExtraField.FileCreationTime = updatedCreationTime.ToFileTime();
               ntfsExtraField.FileLastAccessTime = updatedLastAccessTime.ToFileTime();
               ntfsExtraField.FileModificationTime = updatedLastWriteTime.ToFileTime();
            }
            else
            {
               this.ExtraFields.AddExtraField(new CompressorExtraFieldNTFSTimes(
                  updatedLastWriteTime.ToFileTime(), updatedLastAccessTime.ToFileTime(), updatedCreationTime.ToFileTime()), this);
            }
         }
         this.externalAttributes = item.Attributes;
         this.IsModified = true;
      }

      #endregion

      #region ZipEntry specific Members

      /// <summary>
      /// Gets the item's local header. 
      /// </summary>
      /// <returns>The item's local header.</returns>
      public ZipLocalHeader GetLocalHeader()
      {
         this.UpdateExtraFields();
         ZipLocalHeader localHeader = new ZipLocalHeader();
         // 0x04034B50 is the local file header signature.
         localHeader.Signature = 0x04034B50;
         localHeader.VersionNeededToExtract = this.extractVersion;
         localHeader.Flags = this.generalPurposeFlag;
         localHeader.Method = this.compressionMethod;
         localHeader.DateAndTime = this.LastModificationTime;
         localHeader.DateAndTime2 = this.LastModificationDate;
         localHeader.Checksum = this.CRC32;
         localHeader.CompressedSize = this.compressedSize;
         localHeader.UncompressedSize = this.uncompressedSize;
         localHeader.FileNameLength = this.NameLength;
         localHeader.ExtraDataLength = this.ExtraFields.GetTotalSize(ExtraFieldLocation.LocalHeader);
         return localHeader;
      }

      /// <summary>
      /// Get the item's local header length, with the name and the extra fields that follow the fixed part: the
      /// archiver skips this many bytes to reach the item's data.
      /// </summary>
      /// <returns>The item's local header length.</returns>
      public override int GetLocalHeaderLength()
      {
         return this.GetLocalHeaderTotalLen();
      }

      /// <summary>
      /// Writes the item's local header to the specified stream.
      /// </summary>
      /// <param name="stream">The stream to write the header to.</param>
      /// <param name="position">The offset to write the header at.</param>
      public override void WriteLocalHeader(System.IO.Stream stream, int position)
      {
         // The position is an offset into the header byte array, not into the stream.
         stream.Write(this.GetLocalHeader().ToByteArray(), position, ZipLocalHeader.GetLength());
      }

      /// <summary>
      /// Checks whether the specified local header matches the values of this item.
      /// </summary>
      /// <param name="header">The zip local header to check against the values of this item.</param>
      /// <param name="itemName">The item's name.</param>
      /// <returns>True if the specified local header matches the values of this item; otherwise false.</returns>
      public bool IsLocalHeaderMatching(ZipLocalHeader header, string itemName)
      {
         this.UpdateExtraFields();
         // The name is compared by character count, which matches the header byte count only for
         // single-byte names. The extra fields are not compared.
         if ((itemName.Length == header.FileNameLength) && (header.Signature == 0x04034B50) &&
            (header.Checksum == this.CRC32) && (header.VersionNeededToExtract == this.extractVersion) &&
            (header.Flags == this.generalPurposeFlag) &&
            (header.Method == this.compressionMethod) &&
            (header.DateAndTime == this.LastModificationTime) &&
            (header.DateAndTime2 == this.LastModificationDate) &&
            (header.CompressedSize == this.compressedSize) &&
            (header.UncompressedSize == this.uncompressedSize))
            return true;
         return false;
      }

      /// <summary>
      /// Writes the data descriptor with the item data to the specified stream.
      /// </summary>
      /// <param name="stream">The stream to write the data descriptor to.</param>
      /// <param name="position">The position to write the data descriptor at.</param>
      public void WriteDataDescriptor(System.IO.Stream stream, long position)
      {
         this.dataDescriptor = Zip64Ext.Deserialize(stream, position, (this.ExtraFields.Zip64ExtraField != null));
      }

      /// <summary>
      /// Updates the item's data descriptor with some new values if needed.
      /// </summary>
      /// <param name="stream">The stream to write the data descriptor to.</param>
      /// <param name="position">The position to write the data descriptor at.</param>
      public void UpdateDataDescriptor(System.IO.Stream stream, long position)
      {
         if (this.dataDescriptor != null)
            this.dataDescriptor.Serialize(stream, position);
      }

      /// <summary>
      /// Gets the item's extra fields list.
      /// </summary>
      public ZipExtraFieldCollection ExtraFields
      {
         get
         {
            this.UpdateExtraFields();
            // While a Zip64 field exists, the descriptor is kept in 64-bit form and synchronized
            // with the current sizes on every access.
            if ((this.extraFields.Zip64ExtraField != null) && (this.dataDescriptor != null))
            {
               this.dataDescriptor.IsZip64 = true;
               this.dataDescriptor.CompressedSize = this.CompressedSize; 
               this.dataDescriptor.UncompressedSize = this.UncompressedSize; 
            }
            return this.extraFields;
         }
      }

      /// <summary>
      /// Reads the item's extra fields list from the specified stream.
      /// </summary>
      /// <param name="stream">The stream to read the fields from.</param>
      /// <param name="extraFieldsLenRead">The length of the extra fields to read.</param>
      public void ReadExtraFields(System.IO.Stream stream, ushort extraFieldsLenRead)
      {
         this.extraFields = ZipExtraFieldCollection.Create(stream, extraFieldsLenRead, this);
         
         // After proper header is read, the Zip64 extended information extra field 
         // should contain the correct value.
         if ((this.ExtraFields.Zip64ExtraField != null) && (this.dataDescriptor != null))
         {
            dataDescriptor.IsZip64 = true;
            dataDescriptor.CompressedSize = this.CompressedSize; 
            dataDescriptor.UncompressedSize = this.UncompressedSize; 
         }
      }

      /// <summary>
      /// Performs update of extra fields during zip extraction. We have to trigger update event over here
      /// since up to this moment we did not have access to extra fields data.
      /// </summary>
      internal void UpdateExtraFields()
      {
         // The flag is cleared before the handler runs, because the handler reads through
         // properties that call back into this method. Clearing it first stops that recursion and
         // makes the load run at most once.
         if (this.IsLocalHeaderExtraFieldsNeeded && (this.eventLocalHeaderExtraFieldsNeeded != null))
         {
            this.IsLocalHeaderExtraFieldsNeeded = false;
            this.eventLocalHeaderExtraFieldsNeeded(this, null);
         }
      }

      /// <summary>
      /// Reads the item's extra fields list.
      /// </summary>
      /// <param name="stream">The stream to read the fields from.</param>
      /// <param name="extraFieldsLenRead">The length of the extra fields to read.</param>
      public void ReadLocalHeaderExtraFields(System.IO.Stream stream, ushort extraFieldsLenRead)
      {
         this.extraFields.ReadLocalHeaderExtraFields(stream, extraFieldsLenRead, this);
         this.IsLocalHeaderExtraFieldsNeeded = false;
      }

      /// <summary>
      /// Gets or sets the item's file name.
      /// </summary>
      public override string Name
      {
         get
         {
            this.UpdateExtraFields();
            ZipExtraFieldUnicodePath unicodePathExtraField = 
               (ZipExtraFieldUnicodePath)this.ExtraFields.GetExtraField(ExtraFieldType.CustomExtInfo);
            // The Info-ZIP Unicode path field, when present, takes precedence over the raw header
            // name.
            if (unicodePathExtraField != null)
               return unicodePathExtraField.FileName;
            return this.name;
         }
         set
         {
            // The length is compared first as a cheap shortcut, and an ordinal comparison follows.
            // An unchanged name fires no event and keeps oldName.
            if ((this.name.Length != value.Length) || (string.CompareOrdinal(this.name, value) != 0))
            {
               ZipExtraFieldUnicodePath unicodePathExtraField = 
                  (ZipExtraFieldUnicodePath)this.ExtraFields.GetExtraField(ExtraFieldType.CustomExtInfo);
               if (unicodePathExtraField != null)
                  unicodePathExtraField.FileName = value;
               this.oldName = this.name;
               this.name = value;
               // A trailing slash marks a directory entry, so the directory attribute is set to
               // match.
               if ((value.Length > 0) && (value[value.Length - 1] == '/')) 
                  this.externalAttributes |= System.IO.FileAttributes.Directory; 
               if (this.eventItemNameChanged != null)
                  this.eventItemNameChanged(this, null);
            }
         }
      }

      /// <summary>
      /// Gets or sets the item's full system file name. 
      /// </summary>
      /// <remarks>
      /// When you assign this property, the directory paths
      /// are converted to host form (use forward slash characters as path separators).
      /// The leading slash is always removed to make the path relative.
      /// Note that when you assign the item's <b>Name</b> property, you must pass
      /// host path format as well, e.g. use the forward slash path separators.
      /// The <b>Name</b> property does not remove the leading slash.
      /// </remarks>
      public override string SystemFileName
      {
         get
         {
            string itemName = this.Name;
            if (!string.IsNullOrEmpty(itemName))
               return FileSystemPath.NormalizePath(itemName, FileSystemPath.DefaultDirectorySeparators,
                  false, OptionValue.Yes, ComponentPro.OptionValue.No);
            return itemName;
         }
         set
         {
            // This throws on an empty value. Directories get a trailing slash so the Name setter
            // flags them as directories.
            int startIndex = (value[0] == '/') ? 1 : 0; // Remove the leading slash.
            if (this.IsDirectory())
               this.Name = value.Substring(startIndex) + '/';
            else
               this.Name = value.Substring(startIndex); 
         }
      }

      /// <summary>
      /// Keeps the local header extra field length before corrupted block of data was detected.
      /// </summary>
      /// <param name="localHeaderExtraFieldsLengthBeforeCorruption">The actual number of extra bytes read 
      /// from the local header.</param>
      public void SetLocalHeaderExtraFieldsLengthBeforeCorruption(int localHeaderExtraFieldsLengthBeforeCorruption)
      {
         this.localHeaderExtraFieldsLengthBeforeCorruption = localHeaderExtraFieldsLengthBeforeCorruption;
         this.IsLocalHeaderExtraFieldIsCorrupted = true;
      }

      /// <summary>
      /// Gets or sets the relative position of the item's central directory header.
      /// </summary>
      public long RelativeCentralDirectoryOffset
      {
         get
         {
            this.UpdateExtraFields();
            return this.relativeCentralDirectoryOffset;
         }
         set
         {
            this.relativeCentralDirectoryOffset = value;
         }
      }

      /// <summary>
      /// Gets the item's total local header length including the name and the extra header fields.
      /// </summary>
      /// <returns>The item's total local header length including the name and the extra header fields.</returns>
      public int GetLocalHeaderTotalLen()
      {
         this.UpdateExtraFields();
         int extraFieldsLength;
         // After corruption is detected, the local header length uses the byte count actually
         // read. That keeps the data offset correct even though the parsed fields are incomplete.
         if (this.IsLocalHeaderExtraFieldIsCorrupted)
            extraFieldsLength = this.localHeaderExtraFieldsLengthBeforeCorruption;
         else
            extraFieldsLength = this.ExtraFields.GetTotalSize(ExtraFieldLocation.LocalHeader);
         // For example, a 30-byte fixed header plus a 10-byte name plus 20 bytes of extra fields
         // is 60 bytes before the file data.
         return ZipLocalHeader.GetLength() + this.NameLength + extraFieldsLength;
      }

      /// <summary>
      /// Value indicating whether the entry needs destroying its stream.
      /// </summary>
      public override bool NeedDestroyStream
      {
         get
         {
            return (this.bitFlags & (byte)BitFlags.NeedDestroyStream) != 0;
         }
         set
         {
            if (value)
               this.bitFlags |= (byte)BitFlags.NeedDestroyStream;
            else
               this.bitFlags &= (byte)~BitFlags.NeedDestroyStream;
         }
      }

      public override int StreamPosition
      {
         get
         {
            return this.streamPosition;
         }
         set
         {
            this.streamPosition = value;
         }
      }

      /// <summary>
      /// Gets or sets the item's password.
      /// </summary>
      public string Password
      {
         get
         {
            return this.password;
         }
         set
         {
            this.password = value;
         }
      }

      /// <summary>
      /// Gets or sets the item compression mode (whether to compress small files).
      /// </summary>
      public byte CompressionMode
      {
         get
         {
            return this.compressionMode;
         }
         set
         {
            this.compressionMode = value;
         }
      }

      /// <summary>
      /// The associated progress item.
      /// </summary>
      public override ProgressFileItem ProgressFileItem
      {
         get
         {
            return this.progressFileItem;
         }
         set
         {
            this.progressFileItem = value;
         }
      }

      /// <summary>
      /// The operation performing item's processing.
      /// </summary>
      public override ItemOperation Operation
      {
         get
         {
            return this.operation;
         }
         set
         {
            this.operation = value;
         }
      }

      /// <summary>
      /// Gets or sets the stream to read the item's data from.
      /// </summary>
      public override System.IO.Stream Stream
      {
         get
         {
            return this.stream;
         }
         set
         {
            this.stream = value;
         }
      }

      /// <summary>
      /// Value indicating whether the item is about to be added or 
      /// already exist in the archive.
      /// </summary>
      public override bool IsModified
      {
         get
         {
            return (this.bitFlags & (byte)BitFlags.IsModified) != 0;
         }
         set
         {
            if (value)
               this.bitFlags |= (byte)BitFlags.IsModified;
            else
               this.bitFlags &= (byte)~BitFlags.IsModified;
         }
      }

      /// <summary>
      /// Value indicating whether the item is a huge file (larger than 4GB).
      /// </summary>
      public bool IsHugeFile
      {
         get
         {
            return (this.bitFlags & (byte)BitFlags.IsHugeFile) != 0;
         }
         set
         {
            if (value)
               this.bitFlags |= (byte)BitFlags.IsHugeFile;
            else
               this.bitFlags &= (byte)~BitFlags.IsHugeFile;
         }
      }

      /// <summary>
      /// Gets or sets the item's comment.
      /// </summary>
      public string Comment
      {
         get
         {
            return this.comment;
         }
         set
         {
            this.comment = value;
         }
      }

      /// <summary>
      /// The item's encryption algorithm.
      /// </summary>
      internal EncryptionAlgorithm EncryptionAlgorithm
      {
         get
         {
            this.UpdateExtraFields();
            return this.encryptionAlgorithm;
         }
         set
         {
            // Get the actual compression method from extended attributes.
            if (EncryptorFactory.IsAes(this.encryptionAlgorithm) &&
               !EncryptorFactory.IsAes(value) && 
               extraFields.GetExtraField(ExtraFieldType.AesExtInfo) != null)
            {
               ZipExtraFieldAes zipAesExtraField = (ZipExtraFieldAes)ExtraFields.GetExtraField(ExtraFieldType.AesExtInfo);
               this.compressionMethod = zipAesExtraField.CompressionMethod;
               this.extraFields.RemoveExtraField(zipAesExtraField);
            }
            // Store the actual compression method in extended attributes and set 
            // the compression method to 99.
            if (!EncryptorFactory.IsAes(this.encryptionAlgorithm) && 
               (this.extraFields.GetExtraField(ExtraFieldType.AesExtInfo) == null) && 
               EncryptorFactory.IsAes(value))
            {
               // The strength codes are 1, 2 and 3 for 128, 192 and 256-bit keys. Any other AES
               // value leaves the strength at 0.
               byte encryptionStrength = 0;
               switch (value)
               {
                  case EncryptionAlgorithm.Aes128:
                     encryptionStrength = 0x01;
                     break;

                  case EncryptionAlgorithm.Aes192:
                     encryptionStrength = 0x02;
                     break;

                  case EncryptionAlgorithm.Aes256:
                     encryptionStrength = 0x03;
                     break;
               }
               this.ExtraFields.AddExtraField(new ZipExtraFieldAes(0x02, encryptionStrength,
                  this.CompressionMethod), this);
               this.CompressionMethod = 99;
            }
            this.encryptionAlgorithm = value;
         }
      }

      /// <summary>
      /// Gets the item's data from specified array at specified position.
      /// </summary>
      /// <param name="buffer">The array to read the data from.</param>
      /// <param name="offset">The position to read the data from.</param>
      public void GetCentralDirectoryEntryData(byte[] buffer, uint offset)
      {
         using (System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(
            new System.IO.MemoryStream(buffer) { Position = offset }))
         {
            this.signature = binaryReader.ReadUInt32();
            this.versionMadeBy = binaryReader.ReadUInt16();
            this.extractVersion = binaryReader.ReadUInt16();
            this.generalPurposeFlag = binaryReader.ReadUInt16();
            this.compressionMethod = binaryReader.ReadUInt16();
            this.lastModificationTime = binaryReader.ReadUInt16();
            this.lastModificationDate = binaryReader.ReadUInt16();
            this.crc32 = binaryReader.ReadUInt32();
            this.compressedSize = binaryReader.ReadUInt32();
            this.uncompressedSize = binaryReader.ReadUInt32();
            this.NameLengthToRead = binaryReader.ReadUInt16();
            this.ExtraFieldsLenRead = binaryReader.ReadUInt16();
            this.commentLength = binaryReader.ReadUInt16();
            this.diskStartNumber = binaryReader.ReadUInt16();
            this.internalAttributes = binaryReader.ReadUInt16();
            this.externalAttributes = (System.IO.FileAttributes)binaryReader.ReadUInt32();
            this.relativeLocalHeaderOffset = binaryReader.ReadUInt32();
            // Bit 3 of the general purpose flag means the CRC and sizes follow the data in a data
            // descriptor. The descriptor is seeded from the central directory values.
            if (this.DecodeBit(3))
               this.dataDescriptor = new Zip64Ext(this.CRC32, this.CompressedSize, this.UncompressedSize, false, true);
         }
         // Only the central directory record has been read at this point. Local header extra
         // fields are loaded lazily on first access via UpdateExtraFields.
         this.IsLocalHeaderExtraFieldsNeeded = true;
      }

      /// <summary>
      /// Gets the item's local header data from specified array at specified position.
      /// </summary>
      /// <param name="buffer">The array to read the data from.</param>
      /// <param name="offset">The position to read the data from.</param>
      public void GetLocalHeaderData(byte[] buffer, uint offset)
      {
         ZipLocalHeader localHeader = new ZipLocalHeader();
         localHeader.Read(buffer, offset);
         this.Signature = localHeader.Signature;
         // A local header has no "version made by" field, so the extract version is used instead.
         this.VersionMadeBy = localHeader.VersionNeededToExtract;
         this.ExtractVersion = localHeader.VersionNeededToExtract;
         this.GeneralPurposeFlag = localHeader.Flags;
         this.CompressionMethod = localHeader.Method;
         this.LastModificationTime = localHeader.DateAndTime;
         this.LastModificationDate = localHeader.DateAndTime2;
         this.CRC32 = localHeader.Checksum;
         this.CompressedSize = localHeader.CompressedSize;
         this.UncompressedSize = localHeader.UncompressedSize;
         this.nameLengthToRead = localHeader.FileNameLength;
         this.localHeaderExtraFieldsLength = localHeader.ExtraDataLength;
      }

      /// <summary>
      /// Gets the item's local header from the stream at specified position.
      /// </summary>
      /// <param name="stream">The stream to read the header from.</param>
      /// <param name="position">The position to read the header at.</param>
      public void GetLocalHeaderData(System.IO.Stream stream, int position)
      {
         // Gets the item's local header.
         stream.Position = position;
         // ReadBytes reads until the fixed header is full or the stream ends; a short header
         // then makes ZipLocalHeader.Read throw instead of parsing zeros.
         byte[] buffer = new System.IO.BinaryReader(stream).ReadBytes(ZipLocalHeader.GetLength());
         this.GetLocalHeaderData(buffer, 0);
      }

      /// <summary>
      /// Gets the item's central directory header as an array of bytes.
      /// </summary>
      /// <returns>The array of bytes.</returns>
      public byte[] GetCentralDirectoryEntryData()
      {
         this.UpdateExtraFields();
         // The fixed 46-byte part only. The name, extra fields and comment are written separately.
         byte[] bytes = new byte[ZipEntry.GetCentralDirectoryEntryFixedLength()];
         System.IO.BinaryWriter binaryWriter = 
            new System.IO.BinaryWriter(new System.IO.MemoryStream(bytes));
         binaryWriter.Write(this.signature);
         binaryWriter.Write(this.versionMadeBy);
         binaryWriter.Write(this.extractVersion);
         binaryWriter.Write(this.generalPurposeFlag);
         binaryWriter.Write(this.compressionMethod);
         binaryWriter.Write(this.lastModificationTime);
         binaryWriter.Write(this.lastModificationDate);
         binaryWriter.Write(this.crc32);
         binaryWriter.Write(this.compressedSize);
         binaryWriter.Write(this.uncompressedSize);
         binaryWriter.Write(this.NameLength);
         // The central directory and local header can carry different extra fields, so each is
         // sized by its own type.
         binaryWriter.Write(this.ExtraFields.GetTotalSize(ExtraFieldLocation.CentralDirectory));
         binaryWriter.Write(this.CommentLength);
         binaryWriter.Write(this.diskStartNumber);
         binaryWriter.Write(this.internalAttributes);
         binaryWriter.Write((uint)this.externalAttributes);
         binaryWriter.Write(this.relativeLocalHeaderOffset);
         return bytes;
      }

      /// <summary>
      /// Gets or sets the item's signature.
      /// </summary>
      public uint Signature
      {
         get
         {
            return this.signature;
         }
         set
         {
            this.signature = value;
         }
      }

      /// <summary>
      /// Gets or sets the item's version.
      /// </summary>
      public ushort VersionMadeBy
      {
         get
         {
            return this.versionMadeBy;
         }
         set
         {
            this.versionMadeBy = value;
         }
      }

      /// <summary>
      /// Gets or sets the item's version needed to extract.
      /// </summary>
      public ushort ExtractVersion
      {
         get
         {
            return this.extractVersion;
         }
         set
         {
            this.extractVersion = value;
         }
      }

      /// <summary>
      /// Gets or sets the item's general purpose flag.
      /// </summary>
      public ushort GeneralPurposeFlag
      {
         get
         {
            return this.generalPurposeFlag;
         }
         set
         {
            this.generalPurposeFlag = value;
            // Whenever bit 3 is set, the data descriptor is rebuilt from the current CRC and
            // sizes. With a Zip64 field the long overload is used; otherwise the sizes are
            // narrowed to int.
            if (this.DecodeBit(3))
               this.dataDescriptor = (this.ExtraFields.Zip64ExtraField != null) ?
                  new Zip64Ext(this.CRC32, this.CompressedSize, this.UncompressedSize) :
                  new Zip64Ext(this.CRC32, (int)this.CompressedSize, (int)this.UncompressedSize);
         }
      }

      /// <summary>
      /// Gets a specified bit of the general purpose flag.
      /// </summary>
      public bool DecodeBit(int bitIndex)
      {
         if ((bitIndex < 0) || (bitIndex > 15))
            throw new System.ArgumentOutOfRangeException("bitIndex");
         // The general purpose flag is 16 bits wide, so only indexes 0 to 15 are accepted.
         return (this.GeneralPurposeFlag & (ushort)(1 << bitIndex)) != 0;
      }

      /// <summary>
      /// Sets a specified bit of the general purpose flag.
      /// </summary>
      public void SetBit(int bitIndex)
      {
         if ((bitIndex < 0) || (bitIndex > 15))
            throw new System.ArgumentOutOfRangeException("bitIndex");
         this.GeneralPurposeFlag = (ushort)(this.GeneralPurposeFlag |
            (ushort)(1 << bitIndex));
      }

      /// <summary>
      /// Gets or sets the real compression method which is used.
      /// </summary>
      /// <remarks>For encrypted entries, the real compression method 
      /// is stored in the extra fields. Use this property to get it.</remarks>
      public ushort ActualCompressionMethod
      {
         get
         {
            this.UpdateExtraFields();
            // For AES entries the header method is 99, so the real method is read from the AES
            // extra field. This assumes that field is present.
            if (EncryptorFactory.IsAes(this.EncryptionAlgorithm))
               return ((ZipExtraFieldAes)this.ExtraFields.GetExtraField(
                  ExtraFieldType.AesExtInfo)).CompressionMethod;
            return this.CompressionMethod;
         }
         set
         {
            // Get the actual compression method from extended attributes.
            if (EncryptorFactory.IsAes(this.EncryptionAlgorithm))
            {
               ZipExtraFieldAes zipAesExtraField = this.ExtraFields.GetExtraField(
                  ExtraFieldType.AesExtInfo) as ZipExtraFieldAes;
               // If no AES field exists yet, the value falls back to the header method so it is
               // not lost.
               if (zipAesExtraField != null)
                  zipAesExtraField.CompressionMethod = value;
               else
                  this.CompressionMethod = value;
            }
            else
            {
               this.CompressionMethod = value;
            }
         }
      }

      /// <summary>
      /// Gets or sets the item's compression method.
      /// </summary>
      public ushort CompressionMethod
      {
         get
         {
            return this.compressionMethod;
         }
         set
         {
            this.compressionMethod = value;
         }
      }

      /// <summary>
      /// Gets or sets the item's last modification time.
      /// </summary>
      public ushort LastModificationTime
      {
         get
         {
            return this.lastModificationTime;
         }
         set
         {
            this.lastModificationTime = value;
         }
      }

      /// <summary>
      /// Gets or sets the item's last modification date.
      /// </summary>
      public ushort LastModificationDate
      {
         get
         {
            return this.lastModificationDate;
         }
         set
         {
            this.lastModificationDate = value;
         }
      }

      /// <summary>
      /// Gets or sets the item's cyclic redundancy check.
      /// </summary>
      public uint CRC32
      {
         get
         {
            // Once a data descriptor exists it holds the authoritative CRC, because the header CRC
            // may have been written before the data was known.
            if (this.dataDescriptor != null)
               return this.dataDescriptor.CRC32;
            return this.crc32;
         }
         set
         {
            this.crc32 = value;
            if (this.dataDescriptor != null)
               this.dataDescriptor.CRC32 = value;
         }
      }

      /// <summary>
      /// Gets or sets the compressed size of the item.
      /// </summary>
      public long CompressedSize
      {
         get
         {
            this.UpdateExtraFields();
            long compressedSize;
            // A negative Zip64 compressed size means the field does not carry that value, so the
            // 32-bit header value is used instead.
            if (this.extraFields.Zip64ExtraField == null)
               compressedSize = this.compressedSize;
            else if (this.extraFields.Zip64ExtraField.CompressedFileSize >= 0)
               compressedSize = this.extraFields.Zip64ExtraField.CompressedFileSize;
            else
               compressedSize = this.compressedSize;
            // A data descriptor value wins only when it is positive and not the 0xFFFFFFFF marker.
            // A zero or marker value means the descriptor has not been filled in yet.
            if ((this.dataDescriptor != null) && (this.dataDescriptor.CompressedSize > 0) &&
               (this.dataDescriptor.CompressedSize != UInt32.MaxValue))
            {
               compressedSize = this.dataDescriptor.CompressedSize;
            }
            return compressedSize;
         }
         set
         {
            // Below 4 GiB with no Zip64 field the size fits the 32-bit header field. Otherwise a
            // Zip64 field is added and both header size fields are set to 0xFFFFFFFF, so readers
            // take both sizes from the extra field. Once a Zip64 field exists, even small sizes go
            // there.
            if ((value < UInt32.MaxValue) && (this.extraFields.Zip64ExtraField == null))
            {
               this.compressedSize = (uint)value;
               if (this.dataDescriptor != null)
                  this.dataDescriptor.CompressedSize = (int)value;
            }
            else
            {
               if (this.extraFields.Zip64ExtraField == null)
                  this.extraFields.AddExtraField(new ComponentPro.Compression.CompressorExtraFieldZip64(), this);
               this.compressedSize = UInt32.MaxValue;
               this.uncompressedSize = UInt32.MaxValue;
               this.extraFields.Zip64ExtraField.CompressedFileSize = value;
               if (this.dataDescriptor != null)
                  this.dataDescriptor.CompressedSize = value;
            }
         }
      }

      /// <summary>
      /// Gets or sets the uncompressed size of the item.
      /// </summary>
      public override long UncompressedSize
      {
         get
         {
            this.UpdateExtraFields();
            long uncompressedSize;
            if (this.extraFields.Zip64ExtraField == null)
               uncompressedSize = this.uncompressedSize;
            else if (this.extraFields.Zip64ExtraField.UncompressedFileSize >= 0)
               uncompressedSize = this.extraFields.Zip64ExtraField.UncompressedFileSize;
            else
               uncompressedSize = this.uncompressedSize;
            // A data descriptor size overrides the header only when it is set (non-zero) and is
            // not the 0xFFFFFFFF Zip64 marker.
            if ((this.dataDescriptor != null) && (this.dataDescriptor.UncompressedSize > 0) &&
               this.dataDescriptor.UncompressedSize != UInt32.MaxValue)
            {
               uncompressedSize = this.dataDescriptor.UncompressedSize;
            }
            return uncompressedSize;
         }
         set
         {
            // Same rule as CompressedSize: for example 5,000,000,000 bytes does not fit in a uint,
            // so the header fields become 0xFFFFFFFF and the real value goes into the Zip64 field.
            // This setter also marks the entry as a huge file.
            if ((value < UInt32.MaxValue) && (this.extraFields.Zip64ExtraField == null))
            {
               this.uncompressedSize = (uint)value;
               if (this.dataDescriptor != null)
                  this.dataDescriptor.UncompressedSize = (int)value;
            }
            else
            {
               this.IsHugeFile = true;
               if (this.extraFields.Zip64ExtraField == null)
                  this.extraFields.AddExtraField(new ComponentPro.Compression.CompressorExtraFieldZip64(), this);
               this.uncompressedSize = UInt32.MaxValue;
               this.compressedSize = UInt32.MaxValue;
               this.extraFields.Zip64ExtraField.UncompressedFileSize = value;
               if (this.dataDescriptor != null)
                  this.dataDescriptor.UncompressedSize = value;
            }
         }
      }

      /// <summary>
      /// Gets or sets the item's last file modification time.
      /// </summary>
      public override System.DateTime LastFileModificationTime
      {
         get
         {
            return this.lastModificationMinute;
         }
         set
         {
            this.lastModificationMinute = value;
         }
      }

      /// <summary>
      /// Gets the length of the item's name in bytes.
      /// </summary>
      public ushort NameLength
      {
         get
         {
            // Bit 11 marks UTF-8 names and comments. The header length must then be the UTF-8 byte
            // count, not the character count. For example, "é.txt" is 5 characters but 6 bytes.
            if (DecodeBit(11))
               return (ushort)UTF8Encoding.UTF8.GetByteCount(Name);
            else
               return (ushort)Name.Length;
         }
      }

      /// <summary>
      /// Gets or sets data descriptor with general attributes of the encoded data.
      /// </summary>
      /// <returns>The File Descriptor.</returns>
      public Zip64Ext DataDescriptor
      {
         get
         {
            return this.dataDescriptor;
         }
         set
         {
            // Assigning a descriptor also sets bit 3. Going through GeneralPurposeFlag, that
            // replaces the descriptor just assigned with one rebuilt from the current CRC and
            // sizes.
            this.dataDescriptor = value;
            this.SetBit(3);
         }
      }

      /// <summary>
      /// This triggers the lazy extra field load first, so the size includes local header fields
      /// not yet read.
      /// </summary>
      public ushort GetExtraFieldsLength(ExtraFieldLocation type)
      {
         this.UpdateExtraFields();
         return this.ExtraFields.GetTotalSize(type);
      }

      /// <summary>
      /// Gets or sets the item's extra fields length read from the file.
      /// </summary>
      public ushort ExtraFieldsLenRead
      {
         get
         {
            return this.localHeaderExtraFieldsLength;
         }
         set
         {
            this.localHeaderExtraFieldsLength = value;
         }
      }

      /// <summary>
      /// Gets or sets the item's comment length to read from the archive.
      /// </summary>
      public ushort CommentLengthToRead
      {
         get
         {
            return this.commentLength;
         }
         set
         {
            this.commentLength = value;
         }
      }

      /// <summary>
      /// Gets or sets the item's length to read from the archive.
      /// </summary>
      public ushort NameLengthToRead
      {
         get
         {
            return this.nameLengthToRead;
         }
         set
         {
            this.nameLengthToRead = value;
         }
      }

      /// <summary>
      /// Gets the item's comment length.
      /// </summary>
      public ushort CommentLength
      {
         get
         {
            // Same UTF-8 rule as NameLength. Without bit 11 the character count is used, which
            // assumes one byte per character.
            if (DecodeBit(11))
               return (ushort)UTF8Encoding.UTF8.GetByteCount(this.comment);
            else
               return (ushort)this.comment.Length;
         }
      }

      /// <summary>
      /// Gets the file's disk start number for multi-part archives.
      /// </summary>
      /// <remarks>This property is not supported and usually retunrs 0.</remarks>
      public uint DiskStartNumber
      {
         get
         {
            if (this.extraFields.Zip64ExtraField == null)
               return this.diskStartNumber;
            // A Zip64 start disk number of uint.MaxValue or more is treated as absent, and the
            // 16-bit header value is returned.
            if (this.extraFields.Zip64ExtraField.StartDiskNumber >= uint.MaxValue)
               return this.diskStartNumber;
            return this.extraFields.Zip64ExtraField.StartDiskNumber;
         }
         set
         {
            // Disk numbers of 65535 or more do not fit the 16-bit field. The header gets 0xFFFF
            // and the value goes into the Zip64 field, which also forces the size and offset
            // markers.
            if ((value < 65535) && (this.extraFields.Zip64ExtraField == null))
               this.diskStartNumber = (ushort)value;
            else
            {
               if (this.extraFields.Zip64ExtraField == null)
                  this.extraFields.AddExtraField(new ComponentPro.Compression.CompressorExtraFieldZip64(), this);
               this.diskStartNumber = 0xFFFF;
               this.uncompressedSize = UInt32.MaxValue;
               this.compressedSize = UInt32.MaxValue;
               this.relativeLocalHeaderOffset = UInt32.MaxValue;
               this.extraFields.Zip64ExtraField.StartDiskNumber = value;
            }
         }
      }

      /// <summary>
      /// Gets the file's internal attributes (include flags about encoding).
      /// </summary>
      /// <remarks>This property is not supported and usually retunrs 0.</remarks>
      public override ushort InternalAttributes
      {
         get
         {
            return this.internalAttributes;
         }
         set
         {
            this.internalAttributes = value;
         }
      }

      /// <summary>
      /// Gets the file's external attributes.
      /// </summary>
      public override System.IO.FileAttributes ExternalAttributes
      {
         get
         {
            return this.externalAttributes;
         }
         set
         {
            this.externalAttributes = value;
         }
      }

      /// <summary>
      /// Gets or sets the offset to local header read from the archive.
      /// </summary>
      public override long RelativeLocalHeaderOffset
      {
         get
         {
            if (this.extraFields.Zip64ExtraField == null)
               return this.relativeLocalHeaderOffset;
            // A negative Zip64 offset means the field does not carry the offset, so the 32-bit
            // value read from the header stays authoritative.
            if (this.extraFields.Zip64ExtraField.LocalHeaderOffset < 0)
               return this.relativeLocalHeaderOffset;
            return this.extraFields.Zip64ExtraField.LocalHeaderOffset;
         }
         set
         {
            // Offsets at or above 0xFFFFFFFF move into the Zip64 field. The 32-bit offset and both
            // sizes are then marked with 0xFFFFFFFF.
            if (value < UInt32.MaxValue && this.extraFields.Zip64ExtraField == null)
            {
               this.relativeLocalHeaderOffset = (uint)value;
            }
            else
            {
               if (this.extraFields.Zip64ExtraField == null)
                  this.extraFields.AddExtraField(new ComponentPro.Compression.CompressorExtraFieldZip64(), this);
               this.extraFields.Zip64ExtraField.LocalHeaderOffset = value;
               this.relativeLocalHeaderOffset = UInt32.MaxValue;
               this.uncompressedSize = UInt32.MaxValue;
               this.compressedSize = UInt32.MaxValue;
            }
         }
      }

      #region Events

      /// <summary>
      /// The event fired when the item name is changed.
      /// </summary>
      [CLSCompliant(false)]
      public override event System.EventHandler ItemNameChanged
      {
         add
         {
            // Lock-free add: the combined delegate is retried until no concurrent change happened
            // between the read and the swap.
            System.EventHandler handler = this.eventItemNameChanged;
            System.EventHandler handler2;
            do
            {
               handler2 = handler;
               System.EventHandler handler3 = (System.EventHandler)System.Delegate.Combine(handler2, value);
               handler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.eventItemNameChanged, handler3, handler2);
            }
            while (handler != handler2);
         }
         remove
         {
            // Lock-free remove, using the same compare-and-swap retry as the add accessor.
            System.EventHandler handler = this.eventItemNameChanged;
            System.EventHandler handler2;
            do
            {
               handler2 = handler;
               System.EventHandler handler3 = (System.EventHandler)System.Delegate.Remove(handler2, value);
               handler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.eventItemNameChanged, handler3, handler2);
            }
            while (handler != handler2);
         }
      }

      /// <summary>
      /// The event fired when the item's extra fields are needed during extraction.
      /// </summary>
      [CLSCompliant(false)]
      public event System.EventHandler LocalHeaderExtraFieldsNeeded
      {
         add
         {
            System.EventHandler handler = this.eventLocalHeaderExtraFieldsNeeded;
            System.EventHandler handler2;
            do
            {
               handler2 = handler;
               System.EventHandler handler3 = (System.EventHandler)System.Delegate.Combine(handler2, value);
               handler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.eventLocalHeaderExtraFieldsNeeded, handler3, handler2);
            }
            while (handler != handler2);
         }
         remove
         {
            System.EventHandler handler = this.eventLocalHeaderExtraFieldsNeeded;
            System.EventHandler handler2;
            do
            {
               handler2 = handler;
               System.EventHandler handler3 = (System.EventHandler)System.Delegate.Remove(handler2, value);
               handler = System.Threading.Interlocked.CompareExchange<System.EventHandler>(ref this.eventLocalHeaderExtraFieldsNeeded, handler3, handler2);
            }
            while (handler != handler2);
         }
      }
      #endregion

      #endregion
   }

}
