using ComponentPro.IO;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Compression
{
    /// <summary>
    /// RealTimeZip writes ZIP archives to a stream while files are being added and
    /// reads entries one after another from a forward-only ZIP stream.
    /// </summary>
    public partial class RealTimeZip : FileSystem
    {
        #region Constants

        /// <summary>
        /// Code page used for names and comments that are not flagged as UTF-8. Reading and writing
        /// must use the same page, or names decode wrongly.
        /// </summary>
        private const int DefaultNameEncoding = 850;

        #endregion

        #region Fields

        private Stream compressedStream;
        private readonly int nameEncoding;
        private byte[] unreadArchiveBytes;
        private uint streamCrc32;
        private ZipFileHeader processedFileHeader;
        private Stream decompressedStream;
        private ZipFileHeader currentFileHeader;
        private ArchiveItem currentArchiveItemInfo;
        private int itemCount;
        private bool cancel;
        private Archive archive;
        private bool opened;
        private long totalWritten;
        private bool createArchiveMode;
        private AsyncOperation asyncOp;
        private string currentDirectoryName;

        #endregion

        #region Constructors

        #region RealTimeZip()

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeZip"/> class.
        /// </summary>
        public RealTimeZip()
            : this(null)
        {
        }

        #endregion

        #region RealTimeZip(Stream stream)

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeZip"/> class.
        /// </summary>
        /// <param name="stream">The Stream object to save ZIP archive to.</param>
        public RealTimeZip(Stream stream)
        {
            // The property setters run here, so the related fields are set together. For example,
            // compressionMethod gets its None check.
            Comment = string.Empty;
            compressionLevel = CompressionLevel.Low;
            // The mode flags are computed from the default level here, and again whenever
            // CompressionLevel is set, so the chosen level reaches the headers.
            compressorModeFlags = MathUtil.GetCompressionModeFlags(compressionLevel);
            CompressionMethod = CompressionMethod.Deflate;
            encryptionAlgorithm = EncryptionAlgorithm.None;
            password = string.Empty;

            UseUnicodeFileNameExtraField = false;
            UseZip64 = false;
            compressedStream = stream;
            archive = null;
            opened = false;
            nameEncoding = DefaultNameEncoding;
            huge = Zip64Mode.Disabled;

            UseUnicodeFileNameExtraField = false;
        }

        #endregion

        #endregion

        #region Public Properties

        private string comment;

        /// <summary>
        /// Gets or sets comment text stored in the ZIP archive.
        /// </summary>
        /// <remarks>
        /// The length of the Comment cannot exceed UInt16.MaxValue (0xFFFF).
        /// Note that some software do not support Comment containg unicode symbols.
        /// </remarks>
        public string Comment
        {
            get
            {
                return comment;
            }

            set
            {
                // A null comment becomes empty, so code that serializes it never sees null.
                comment = string.IsNullOrEmpty(value) ? string.Empty : value;

                // If an archive is open, the new comment is copied to it. Otherwise Open picks it
                // up.
                if (archive != null)
                {
                    archive.Comment = comment;
                }
            }
        }

        private CompressionLevel compressionLevel;

        /// <summary>
        /// Gets or sets the compression level.
        /// </summary>
        public CompressionLevel CompressionLevel
        {
            get
            {
                return compressionLevel;
            }

            set
            {
                compressionLevel = value;
                compressorModeFlags = MathUtil.GetCompressionModeFlags(compressionLevel);
            }
        }

        private byte compressorModeFlags;
        private EncryptionAlgorithm encryptionAlgorithm;

        private ushort compressionMethod;

        private string password;

        /// <summary>
        /// Gets or sets a method of compression to use when compressing files.
        /// </summary>
        public CompressionMethod CompressionMethod
        {
            get
            {
                return (CompressionMethod)compressionMethod;
            }

            set
            {
                // None is refused here. Method None is only set for empty files, inside
                // StoreInArchiveDirectory.
                if ((ushort)value == (ushort)CompressionMethod.None)
                {
                    throw new ArgumentException("Compression method cannot be None.", "value");
                }

                compressionMethod = (ushort)value;
            }
        }

        /// <summary>
        /// Gets or sets a encryption algorithm. This algorithm is used to encrypt files placed to the archive.
        /// </summary>
        /// <value>The algorithm.</value>
        public EncryptionAlgorithm EncryptionAlgorithm
        {
            get
            {
                return encryptionAlgorithm;
            }

            set
            {
                // Only PkzipClassic and Unknown are refused. All other values are accepted as they
                // are.
                if (value == EncryptionAlgorithm.PkzipClassic || value == EncryptionAlgorithm.Unknown)
                {
                    throw new ArgumentException(string.Format("RealTimeZip does not support '{0}' encryptional gorithm.", value.ToString()), "value");
                }

                encryptionAlgorithm = value;
            }
        }

        /// <summary>
        /// Gets or sets a password for encrypting files in the archive. Default is an empty string.
        /// </summary>
        /// <value>The password.</value>
        public string Password
        {
            get
            {
                return password;
            }

            set
            {
                // Clearing the password leaves EncryptionAlgorithm unchanged. Since no password
                // means no encryption, entries are still written unencrypted.
                if (string.IsNullOrEmpty(value))
                {
                    password = string.Empty;
                    return;
                }

                // Setting any password switches the algorithm to Aes128 and replaces an earlier
                // EncryptionAlgorithm choice. The algorithm has to be set after the password to
                // take effect.
                password = value;

                // always use Aes-128 for PC-compatible software
                encryptionAlgorithm = EncryptionAlgorithm.Aes128;
            }
        }

        private bool useUnicodeFileNameExtraField;

        /// <summary>
        /// Gets or sets a value indicating whether to store the Unicode file name extra field.
        /// </summary>
        public bool UseUnicodeFileNameExtraField
        {
            get
            {
                return useUnicodeFileNameExtraField;
            }

            set
            {
                useUnicodeFileNameExtraField = value;
            }
        }

        private bool storeFileTime = true;

        /// <summary>
        /// Determines if file item (entry) timestamps are stored into archive.
        /// </summary>
        /// <remarks>
        /// Note that some archivers might cause problem with 
        /// files that contain time stamps.
        /// </remarks>
        public bool StoreFileTime
        {
            get
            {
                return storeFileTime;
            }

            set
            {
                storeFileTime = value;
            }
        }

        private ZipPathStoringMode psm = ZipPathStoringMode.RelativePath;

        /// <summary>
        /// Gets or sets a value that determines how files are stored into the ZIP archive.
        /// </summary>
        /// <value>The name of the item recording mode.</value>
        public ZipPathStoringMode PathStoringMode
        {
            get
            {
                return psm;
            }

            set
            {
                psm = value;
            }
        }

        private Zip64Mode huge;

        /// <summary>
        /// Gets or sets a value indicating whether 4GB+ files should be compressed using the ZIP64 format
        /// extensions.
        /// </summary>
        /// <returns><c>true</c> if ZIP64 format is used; otherwise, <c>false</c>.</returns>
        public bool UseZip64
        {
            get
            {
                // Any mode other than Always reads as false.
                return huge == Zip64Mode.Always;
            }

            set
            {
                huge = value ? Zip64Mode.Always : Zip64Mode.Disabled;
            }
        }

        /// <summary>
        /// Gets or sets the stream the archive is written to or read from.
        /// </summary>
        /// <value>The archive stream.</value>
        public Stream CompressedStream
        {
            get
            {
                return compressedStream;
            }

            set
            {
                compressedStream = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether archive is opened.
        /// </summary>
        /// <value><c>true</c> if this instance is opened; otherwise, <c>false</c>.</value>
        public virtual bool Opened
        {
            get
            {
                return opened;
            }
        }

        /// <summary>
        /// Gets a value for the central directory signature.
        /// </summary>
        internal uint CentralDirEndSignature
        {
            get
            {
                // The end-of-central-directory record signature from the ZIP format.
                return 0x06054b50;
            }
        }

        #endregion

        #region Open/Close Methods

        /// <summary>
        /// Opens archive stored in a specified stream.
        /// </summary>
        /// <param name="stream">The stream of the archive. When null, <see cref="CompressedStream"/> is used.</param>
        /// <param name="createArchive">if set to <c>true</c> create archive;
        /// otherwise archive opens for reading its entries.</param>
        public void Open(Stream stream, bool createArchive)
        {
            // A null stream keeps the current CompressedStream, so Open(bool) can pass the field
            // through.
            if (stream != null)
            {
                compressedStream = stream;
            }

            // Each Open starts an empty directory. Entries from an earlier session on the same
            // instance are not carried over.
            archive = new Archive(this);
            archive.Comment = comment;
            archive.SelfFileNameEncoding = DefaultNameEncoding;

            opened = true;
            totalWritten = 0;
            createArchiveMode = createArchive;

            // Relative archive paths are resolved against the current directory, which starts at
            // the root.
            currentDirectoryName = "/";
        }

        /// <summary>
        /// Opens archive stored in <see cref="CompressedStream"/>.
        /// </summary>
        /// <param name="createArchive">if set to <c>true</c> create archive;
        /// otherwise archive opens for reading its entries.</param>
        public void Open(bool createArchive)
        {
            Open(compressedStream, createArchive);
        }

        /// <summary>
        /// Closes archive and saves changes.
        /// </summary>
        public void Close()
        {
            // Closing twice is allowed. The second call only clears the archive.
            if (!opened)
            {
                archive = null;
                return;
            }

            opened = false;

            // The central directory is only written in create mode. In read mode, closing just
            // drops the archive object.
            if (compressedStream != null && createArchiveMode)
            {
                MemoryStream directory = new MemoryStream();
                // The central directory is built in memory first and then written in one call.
                // totalWritten gives the offset where it starts, and SaveCentralDir updates it.
                archive.SaveCentralDir(directory, ref totalWritten);
                WriteToStream(directory.ToArray(), 0, (int)directory.Length, compressedStream);
            }

            archive = null;
        }

        #endregion

        #region GetSupportedChecksumTypes

        #region GetSupportedChecksumTypes()

        /// <summary>
        /// Retrieves values indicating checksum types supported for the specified file system and for
        /// files of the file system.
        /// </summary>
        /// <returns>Array that contains elements indicating checksum types supported for the file system and
        /// for files of the file system.</returns>
        public override FileChecksumType[] GetSupportedChecksumTypes()
        {
            FileChecksumType[] types = new FileChecksumType[1];
            types[0] = FileChecksumType.CRC32;
            return types;
        }

        #endregion

        #endregion

        #region Extract Methods

        /// <summary>
        /// Extracts current file (you should call the <see cref="FindNextItemHeader"/> first).
        /// </summary>
        /// <param name="outputFile">The file to extract to.</param>
        /// <returns>Number of bytes extracted.</returns>
        public long ExtractFile(string outputFile)
        {
            ValidateArchiveOpened();
            ValidateDecompressionSupported("ExtractFile");
            if (currentFileHeader == null)
            {
                throw new ZipException(
                    "Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
            }

            // A new DiskFileSystem is the destination, so the extracted file is written through
            // the normal transfer path with progress events.
            ProgressFileItem item = FileSystemTransferStatistics.InitializeProgressFileItem(AsyncOperation,
              this, currentArchiveItemInfo, null, null, 0, new DiskFileSystem(), null, outputFile, null, 0, -1);

            return CopyToSync(item, AsyncOperation);
        }

        /// <summary>
        /// Extracts current file (you should call the <see cref="FindNextItemHeader"/> first).
        /// </summary>
        /// <param name="destinationStream">Stream to write data to.</param>
        /// <returns>Number of bytes extracted.</returns>
        public long ExtractFile(Stream destinationStream)
        {
            ValidateArchiveOpened();
            ValidateDecompressionSupported("ExtractFile");
            if (destinationStream == null)
            {
                throw new ArgumentNullException("destinationStream");
            }

            if (currentFileHeader == null)
            {
                throw new ZipException(
                    "Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
            }

            ProgressFileItem item = FileSystemTransferStatistics.InitializeProgressFileItem(AsyncOperation,
              this, currentArchiveItemInfo, null, null, 0, null, null, null, destinationStream, 0, -1);

            return CopyToSync(item, AsyncOperation);
        }

        /// <summary>
        /// Reads the next file header from the archive stream.
        /// </summary>
        /// <returns>The next file item, or null when no more local file headers follow.</returns>
        public ArchiveItem FindNextItemHeader()
        {
            // This reads forward only, one record at a time. It returns the next file entry and
            // skips directory entries on the way.
            ValidateArchiveOpened();

            // The fixed local header is read with a strict read, so a truncated stream throws here
            // instead of returning a partial header.
            MemoryStream headerStream = ReadArchiveBytes(ZipFileHeader.GetLocalHeaderSize(), true);
            BinaryReader reader = new BinaryReader(headerStream);
            uint signature = reader.ReadUInt32();
            // Only a local file header or a central directory header may follow. Any other
            // signature means the stream is positioned wrong or the data is damaged.
            if (signature != 0x04034b50 && signature != 0x02014b50)
            {
                throw new ZipException(string.Format("File header signature invalid '{0}'.", signature));
            }

            // A central directory signature means all local entries have been read, so the method
            // returns null.
            if (signature == 0x04034b50)
            {
                ZipFileHeader fileHeader = new ZipFileHeader();
                byte[] headerBytes = headerStream.ToArray();
                fileHeader.ParseLocalHeader(headerBytes, 0);

                // The name comes right after the fixed header. Its length comes from the header,
                // and zero gives an empty name.
                ushort length = fileHeader.NameLengthToRead;
                if (length > 0)
                {
                    byte[] nameBytes = new byte[length];
                    MemoryStream nameStream = ReadArchiveBytes(length, true);
                    nameStream.Read(nameBytes, 0, length);
                    // When the Unicode flag is set the name is decoded as UTF-8. Otherwise it is
                    // decoded with the code page in nameEncoding. The writer in
                    // StoreInArchiveDirectory uses the same rule.
                    fileHeader.Name = fileHeader.IsFlagSet(ZipFlags.FlagsEncodingUnicodeV2)
                        ? ComponentPro.GlobalizationHelper.GetString(Encoding.UTF8, nameBytes)
                        : ComponentPro.GlobalizationHelper.GetString(Encoding.GetEncoding(nameEncoding), nameBytes);
                }
                else
                {
                    fileHeader.Name = string.Empty;
                }

                // Backslashes are turned into forward slashes, so names from writers that use
                // either separator look the same to later lookups.
                fileHeader.Name = fileHeader.Name.Replace('\\', '/');

                length = fileHeader.ExtraFieldsLenRead;
                ArchiveItem result;
                // Directory entries have no data to extract. Their extra fields are skipped, along
                // with a data descriptor if the streaming flag is set, and then the method moves
                // on to the next record.
                if (fileHeader.IsDirectory())
                {
                    ReadArchiveBytes(length, true);
                    if (fileHeader.IsFlagSet(ZipFlags.FlagsSupportsStreaming))
                    {
                        UpdateProcessedSize(fileHeader);
                    }

                    // The recursion goes one level deeper for each run of directory entries in a
                    // row. A very long run of directories makes the stack deep.
                    result = FindNextItemHeader();
                }
                else
                {
                    // The extra fields must be parsed before the encryption algorithm is detected,
                    // because the detection looks at the parsed header.
                    MemoryStream extraFields = ReadArchiveBytes(length, true);
                    fileHeader.ReadExtraFields(extraFields, length);
                    fileHeader.EncryptionAlgorithm = EncryptorUtil.DetectEncryptionAlgorithm(fileHeader);
                    // currentFileHeader and currentArchiveItemInfo together say which entry the
                    // ExtractFile overloads will read next. They are only replaced when a file
                    // entry is found.
                    currentFileHeader = fileHeader;
                    result = fileHeader.ToFileInfo(this, null);
                    currentArchiveItemInfo = result;
                    itemCount++;
                }

                return result;
            }

            return null;
        }

        #endregion

        #region Add File/Directory Methods

        /// <summary>
        /// Copies files and directories from a source directory of a specified file system to archive directory.
        /// </summary>
        /// <param name="sourceFileSystem">File system where the source directory is located.</param>
        /// <param name="sourceDirectoryPath">Path of the source directory.</param>
        /// <param name="includeBaseDirectory">Specifies whether base directory should be included in the source files being copied.</param>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy from the source directory.
        /// If this collection is not specified, all source files matching the specified search condition (or all files if the search condition is not
        /// specified in the options parameter) are copied.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddFiles(FileSystem sourceFileSystem,
        string sourceDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd,
        string archiveDirectoryPath, TransferOptions options)
        {
            ValidateArchiveOpened();

            ArgumentValidator.CheckArgumentsNotNull(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath",
                sourceFilesToAdd, archiveDirectoryPath, options, TransferDirection.LocalToRemote);

            return FileSystem.DoTransferFilesInNewThread(
                 sourceFileSystem, sourceDirectoryPath, includeBaseDirectory, sourceFilesToAdd,
                 this, archiveDirectoryPath, options, TransferDirection.LocalToRemote, false, AsyncOperation);
        }

        /// <summary>
        /// Copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="includeBaseDirectory">Specifies whether base directory should be included in the source files being copied.</param>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy from the source directory.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, bool includeBaseDirectory,
           IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            ValidateArchiveOpened();

            FileSystem sourceFileSystem = new DiskFileSystem();

            ArgumentValidator.CheckArgumentsNotNull(sourceFileSystem, localDirectoryPath, "localDirectoryPath",
                sourceFilesToAdd, archiveDirectoryPath, options, TransferDirection.LocalToRemote);

            return FileSystem.DoTransferFilesInNewThread(
                 sourceFileSystem, localDirectoryPath, includeBaseDirectory, sourceFilesToAdd,
                 this, archiveDirectoryPath, options, TransferDirection.LocalToRemote, false, AsyncOperation);
        }

        /// <summary>
        /// Copies the specified files to archive directory.
        /// </summary>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddFiles(IEnumerable sourceFilesToAdd,
        string archiveDirectoryPath, TransferOptions options)
        {
            return AddFiles(null, false, sourceFilesToAdd, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath,
        string archiveDirectoryPath, TransferOptions options)
        {
            // The helper may strip a mask from the path, and its result says whether the base
            // directory is included.
            bool includeBaseDirectory = DiskFileSystem.Default.IncludeBaseDirectoryWithMask(ref localDirectoryPath);
            return AddFiles(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Copies files matching a search condition from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath,
        string archiveDirectoryPath, SearchCondition searchCondition)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.IncludeBaseDirectoryWithMask(ref localDirectoryPath);
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Always);

            return AddFiles(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="recursive">Indicates whether subdirectories are added.</param>
        /// <param name="fileExistsAction">Action to take when a file already exists.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath,
        string archiveDirectoryPath, bool recursive, FileOverwriteMode fileExistsAction)
        {
            TransferOptions options = new TransferOptions(true, recursive, OptionValue.Default, null,
                fileExistsAction, SymlinksResolveAction.Resolve);

            return AddFiles(localDirectoryPath, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath,
            string archiveDirectoryPath)
        {
            TransferOptions options = new TransferOptions(true, true, OptionValue.Default, null,
                FileOverwriteMode.Always, SymlinksResolveAction.Resolve);

            bool includeBaseDirectory = DiskFileSystem.Default.IncludeBaseDirectoryWithMask(ref localDirectoryPath);

            return AddFiles(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Copies files and directories from a local directory to the current archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="recursive">Indicates whether subdirectories are added.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, bool recursive)
        {
            // Passing no source collection means every matching file under the directory is added.
            TransferOptions options = new TransferOptions();
            options.FileOverwriteMode = FileOverwriteMode.Always;
            ((MultiFileOperationOptions)options).Recursive = recursive;

            bool includeBaseDirectory = DiskFileSystem.Default.IncludeBaseDirectoryWithMask(ref localDirectoryPath);

            return AddFiles(localDirectoryPath, includeBaseDirectory, null, currentDirectoryName, options);
        }

        /// <summary>
        /// Copies files and directories from a local directory to the current archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath)
        {
              return AddFiles(localDirectoryPath, currentDirectoryName);
        }

        /// <summary>
        /// Copies a local directory to the current archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add.</param>
        /// <param name="recursive">Indicates whether subdirectories are added.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddDirectory(string localDirectoryPath, bool recursive)
        {
            return AddDirectory(localDirectoryPath, currentDirectoryName, recursive, FileOverwriteMode.Always);
        }

        /// <summary>
        /// Copies a local directory to the specified archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add.</param>
        /// <param name="archiveDirectoryPath">Path of the directory inside archive.</param>
        /// <param name="recursive">Indicates whether subdirectories are added.</param>
        /// <param name="fileExistsAction">Action to take when a file already exists.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddDirectory(string localDirectoryPath, string archiveDirectoryPath,
        bool recursive, FileOverwriteMode fileExistsAction)
        {
            TransferOptions options = new TransferOptions();
            ((MultiFileOperationOptions)options).Recursive = recursive;
            options.FileOverwriteMode = fileExistsAction;

            // includeBaseDirectory is true, so the directory's own name is kept in the archive
            // paths.
            return AddFiles(localDirectoryPath, true, null, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Copies a local directory to the specified archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add.</param>
        /// <param name="archiveDirectoryPath">Path of the directory inside archive.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer
        /// operation is performed.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddDirectory(string localDirectoryPath,
        string archiveDirectoryPath, TransferOptions options)
        {
            ValidateArchiveOpened();

            FileSystem sourceFileSystem = new DiskFileSystem();

            ArgumentValidator.CheckArgumentsNotNull(sourceFileSystem, localDirectoryPath, "localDirectoryPath",
                archiveDirectoryPath, options, TransferDirection.LocalToRemote);

            // The path is split so that the directory itself becomes the only item copied from its
            // parent. That keeps the directory name inside the archive.
            string ParentDirectoryPath, DirectoryName;
            FileSystemPath.SplitParentPath(
                localDirectoryPath, sourceFileSystem.DirectorySeparators, out ParentDirectoryPath, out DirectoryName);

            return FileSystem.DoTransferFilesInNewThread(
                 sourceFileSystem, ParentDirectoryPath, false, !string.IsNullOrEmpty(DirectoryName) ? new object[] { DirectoryName } : null,
                 this, archiveDirectoryPath, options, TransferDirection.LocalToRemote, false, AsyncOperation);
        }

        /// <summary>
        /// Copies a directory of the specified file system to the current archive directory.
        /// </summary>
        /// <param name="sourceFileSystem">File system where the source directory is located.</param>
        /// <param name="sourceDirectoryPath">Path of the directory to add.</param>
        /// <param name="recursive">Indicates whether subdirectories are added.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddDirectory(FileSystem sourceFileSystem, string sourceDirectoryPath, bool recursive)
        {
            return AddDirectory(sourceFileSystem, sourceDirectoryPath, currentDirectoryName, recursive);
        }

        /// <summary>
        /// Copies a directory of the specified file system to the specified archive directory.
        /// </summary>
        /// <param name="sourceFileSystem">File system where the source directory is located.</param>
        /// <param name="sourceDirectoryPath">Path of the directory to add.</param>
        /// <param name="archiveDirectoryPath">Path of the directory inside archive.</param>
        /// <param name="recursive">Indicates whether subdirectories are added.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddDirectory(FileSystem sourceFileSystem, string sourceDirectoryPath,
        string archiveDirectoryPath, bool recursive)
        {
            TransferOptions options = new TransferOptions(true, recursive, OptionValue.Default, null,
                FileOverwriteMode.Always, SymlinksResolveAction.Resolve);

            return AddDirectory(sourceFileSystem, sourceDirectoryPath, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Copies a directory of the specified file system to the specified archive directory.
        /// </summary>
        /// <param name="sourceFileSystem">File system where the source directory is located.</param>
        /// <param name="sourceDirectoryPath">Path of the directory to add.</param>
        /// <param name="archiveDirectoryPath">Path of the directory inside archive.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer
        /// operation is performed.</param>
        /// <returns>Transfer statistics.</returns>
        public FileSystemTransferStatistics AddDirectory(FileSystem sourceFileSystem,
        string sourceDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            return AddFiles(sourceFileSystem, sourceDirectoryPath, true, null, archiveDirectoryPath, options);
        }
        #endregion

        #region Serialized Async Methods

        /// <summary>
        /// Occurs when an asynchronous file addition operation completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> AddFilesCompleted;

        /// <summary>
        /// Raises the <see cref="AddFilesCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnAddFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> button = AddFilesCompleted;
            if (button != null)
                button(sender, e);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a source directory of a specified file system to archive directory.
        /// </summary>
        /// <param name="sourceFileSystem">File system where the source directory is located.</param>
        /// <param name="sourceDirectoryPath">Path of the source directory.</param>
        /// <param name="includeBaseDirectory">Specifies whether base directory should be included in the source files being copied.</param>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy from the source directory.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem,
            string sourceDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd,
            string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState)
        {
            return TransferFilesAsync(
                sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", includeBaseDirectory, sourceFilesToAdd,
                archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a source directory of a specified file system to archive directory.
        /// </summary>
        /// <param name="sourceFileSystem">File system where the source directory is located.</param>
        /// <param name="sourceDirectoryPath">Path of the source directory.</param>
        /// <param name="includeBaseDirectory">Specifies whether base directory should be included in the source files being copied.</param>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy from the source directory.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem,
            string sourceDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd,
            string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return AddFilesAsync(sourceFileSystem, sourceDirectoryPath, includeBaseDirectory, sourceFilesToAdd,
                archiveDirectoryPath, options, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a source directory of a specified file system to archive directory.
        /// </summary>
        /// <param name="sourceFileSystem">File system where the source directory is located.</param>
        /// <param name="sourceDirectoryPath">Path of the source directory.</param>
        /// <param name="includeBaseDirectory">Specifies whether base directory should be included in the source files being copied.</param>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy from the source directory.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem,
            string sourceDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd,
            string archiveDirectoryPath, TransferOptions options)
        {
            return AddFilesAsync(sourceFileSystem, sourceDirectoryPath, includeBaseDirectory, sourceFilesToAdd,
                archiveDirectoryPath, options, OnAddFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="includeBaseDirectory">Specifies whether base directory should be included in the source files being copied.</param>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy from the source directory.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool includeBaseDirectory,
          IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options,
          ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            FileSystem sourceFileSystem = new DiskFileSystem();
            return TransferFilesAsync(
                sourceFileSystem, localDirectoryPath, "localDirectoryPath", includeBaseDirectory, sourceFilesToAdd,
                archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="includeBaseDirectory">Specifies whether base directory should be included in the source files being copied.</param>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy from the source directory.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool includeBaseDirectory,
           IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return AddFilesAsync(localDirectoryPath, includeBaseDirectory, sourceFilesToAdd,
                archiveDirectoryPath, options, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="includeBaseDirectory">Specifies whether base directory should be included in the source files being copied.</param>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy from the source directory.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool includeBaseDirectory,
          IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            return AddFilesAsync(localDirectoryPath, includeBaseDirectory, sourceFilesToAdd,
                archiveDirectoryPath, options, OnAddFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronously copies the specified files to archive directory.
        /// </summary>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd,
            string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState)
        {
            return AddFilesAsync(null, false, sourceFilesToAdd, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronously copies the specified files to archive directory.
        /// </summary>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd,
            string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return AddFilesAsync(sourceFilesToAdd, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies the specified files to archive directory.
        /// </summary>
        /// <param name="sourceFilesToAdd">Collection of file names or FileItemBase objects that specifies what files to copy.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd,
          string archiveDirectoryPath, TransferOptions options)
        {
            return AddFilesAsync(sourceFilesToAdd, archiveDirectoryPath, options, OnAddFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.IncludeBaseDirectoryWithMask(ref localDirectoryPath);
            return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            string archiveDirectoryPath, TransferOptions options, object userState)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="options">A <see cref="TransferOptions"/> that specifies how transfer operation is performed.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            string archiveDirectoryPath, TransferOptions options)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, options, OnAddFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronously copies files matching a search condition from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="searchCondition">The search condition.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            string archiveDirectoryPath, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.IncludeBaseDirectoryWithMask(ref localDirectoryPath);
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Always);

            return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronously copies files matching a search condition from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="searchCondition">The search condition.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            string archiveDirectoryPath, SearchCondition searchCondition, object userState)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchCondition, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies files matching a search condition from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="searchCondition">The search condition.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            string archiveDirectoryPath, SearchCondition searchCondition)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchCondition, OnAddFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            string archiveDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions(true, true, OptionValue.Default, null,
                FileOverwriteMode.Always, SymlinksResolveAction.Resolve);

            bool includeBaseDirectory = DiskFileSystem.Default.IncludeBaseDirectoryWithMask(ref localDirectoryPath);
            return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            string archiveDirectoryPath, object userState)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add files from.</param>
        /// <param name="archiveDirectoryPath">Path of the archive directory where source files are copied to.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            string archiveDirectoryPath)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, OnAddFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to the current archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add.</param>
        /// <param name="recursive">Indicates whether subdirectories are added.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            TransferOptions options = new TransferOptions();
            options.FileOverwriteMode = FileOverwriteMode.Always;
            ((MultiFileOperationOptions)options).Recursive = recursive;

            bool includeBaseDirectory = DiskFileSystem.Default.IncludeBaseDirectoryWithMask(ref localDirectoryPath);

            return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, currentDirectoryName, options, callback, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to the current archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add.</param>
        /// <param name="recursive">Indicates whether subdirectories are added.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            bool recursive, object userState)
        {
            return AddFilesAsync(localDirectoryPath, recursive, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to the current archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add.</param>
        /// <param name="recursive">Indicates whether subdirectories are added.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool recursive)
        {
            return AddFilesAsync(localDirectoryPath, recursive, OnAddFilesCompleted, null);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to the current archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return AddFilesAsync(localDirectoryPath, currentDirectoryName, callback, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to the current archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, object userState)
        {
            return AddFilesAsync(localDirectoryPath, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies files and directories from a local directory to the current archive directory.
        /// </summary>
        /// <param name="localDirectoryPath">Path of the local directory to add.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath)
        {
            return AddFilesAsync(localDirectoryPath, OnAddFilesCompleted, null);
        }

        #endregion

        #region Compression

        #region CreateFileHeader

        /// <summary>
        /// Names must be unique. A second entry with the same archive name throws FileAlreadyExists
        /// before the directory changes.
        /// </summary>
        private ZipFileHeader CreateFileHeader(FileInfoBase sourceFile, string archiveFileName, Stream fileStream,
            string comment)
        {
            ZipFileHeader ziphdr = (ZipFileHeader)archive.Directory.FindFile(archiveFileName);
            if (ziphdr != null)
            {
                throw new ZipException(string.Format("File '{0}' already exists.", archiveFileName), ZipExceptionStatus.FileAlreadyExists);
            }

            ziphdr = new ZipFileHeader();
            // The header is added to the directory before its fields are filled in. If the entry
            // is cancelled, StoreInArchiveDirectory removes it again.
            archive.Directory.AddFile(ziphdr);

            AssignFileHeaderProp(ziphdr);
            ziphdr.Stream = fileStream;
            ziphdr.StreamPosition = 0;
            // UncompressedSize is read from fileStream.Length here, so the source stream must
            // support Length. CompressFile later replaces it with the number of bytes actually
            // read.
            ziphdr.UncompressedSize = fileStream.Length;
            ziphdr.ExternalAttributes = sourceFile.Attributes;

            ushort dosdate, dostime;
            // The last write time is stored as separate DOS date and time words.
            ComponentPro.GlobalizationHelper.DateTimeToDosTime(sourceFile.LastWriteTime, out dosdate, out dostime);

            ziphdr.LastModificationDate = dosdate;
            ziphdr.LastModificationTime = dostime;
            ziphdr.SystemFileName = archiveFileName;
            ziphdr.Comment = comment;

            return ziphdr;
        }

        #endregion

        #region AssignFileHeaderProp

        /// <summary>
        /// This resets the header and applies the archive-wide settings. CreateFileHeader and
        /// CreateDirectorySync both rely on this running before per-entry values are set.
        /// </summary>
        private void AssignFileHeaderProp(ZipFileHeader fileHeader)
        {
            fileHeader.Reset();
            fileHeader.Password = password;
            fileHeader.CompressionMode = compressorModeFlags;
            fileHeader.ActualCompressionMethod = compressionMethod;
            fileHeader.Signature = 0x02014b50;
            // The version needed to extract depends on the end-of-central-directory signature.
            // StoreInArchiveDirectory sets it again later, based on the Zip64 state.
            fileHeader.ExtractVersion = (archive.EndOfCentralDir.Signature == CentralDirEndSignature) ? (ushort)16660 : (ushort)20;
            fileHeader.VersionMadeBy = 20;
            // The encrypted flag is set only when there is a password. With an empty password no
            // encryption is applied, whatever the algorithm.
            if (!string.IsNullOrEmpty(password))
            {
                fileHeader.ForceSetExtendedFlags(ZipFlags.FlagsEncrypted);
            }

            fileHeader.EncryptionAlgorithm = encryptionAlgorithm;
            // Until real data is compressed, the CRC holds a placeholder. For WinZip AES settings
            // it is 0, because that format stores no CRC.
            fileHeader.CRC32 = uint.MaxValue;
            if (EncryptorUtil.AreWzAesEncryptionSettingsUsed(encryptionAlgorithm))
            {
                fileHeader.CRC32 = 0x00000000;
            }
        }

        #endregion

        #region CompressFile

        /// <summary>
        /// This checks the arguments and sizes the buffers from the compression mode. It throws
        /// when the inner compression reports failure, unless the failure came from a cancel.
        /// </summary>
        private void CompressFile(ProgressFileItem item, Stream compressedStream, Stream fileStream, ZipFileHeader dirItem, int plainChar)
        {
            if (compressedStream == null)
            {
                throw new ArgumentNullException("compressedStream");
            }
            if (fileStream == null)
            {
                throw new ArgumentNullException("fileStream");
            }
            if (dirItem == null)
            {
                throw new ArgumentNullException("dirItem");
            }

            long total = 0;
            long written = 0;
            uint crc = uint.MaxValue;
            int bufferSize = (int)MathUtil.GetBufferSize(dirItem.CompressionMode);
            // An entry counts as encrypted when it has a non-empty password, whatever the
            // EncryptionAlgorithm property says.
            bool isEncrypted = !string.IsNullOrEmpty(dirItem.Password);

            if (!CompressFile(item, isEncrypted, dirItem, bufferSize, compressedStream, fileStream, plainChar,
                ref total, ref written, ref crc) && !cancel)
            {
                throw new ZipException(string.Format("Failed to compress file '{0}'.", dirItem.SystemFileName),
                    ZipExceptionStatus.CompressionFailed);
            }
        }

        /// <summary>
        /// This reads from the stream in the second stream parameter, compresses and optionally
        /// encrypts the data, and writes to the third. The name of the ref parameter totalWritten
        /// hides the field, so only the local counter changes here.
        /// </summary>
        private bool CompressFile(ProgressFileItem item, bool isEncrypted, ZipFileHeader dirItem, int bufferSize, Stream compressedStream,
          Stream fileStream, int plainChar, ref long total, ref long totalWritten, ref uint crc)
        {
            if (dirItem == null)
            {
                throw new ArgumentNullException("directoryItem");
            }
            if (compressedStream == null)
            {
                throw new ArgumentNullException("compressedStream");
            }
            if (fileStream == null)
            {
                throw new ArgumentNullException("fileStream");
            }

            long read;
            long written = 0;
            long totalRead = 0;

            byte[] inputBuffer = new byte[bufferSize];
            // The output buffer is 10% bigger than the input, to leave room for data that grows
            // when compressed. With a 65,536-byte input buffer it holds 72,089 bytes.
            byte[] outputBuffer = new byte[(long)(bufferSize * 1.1)];
            Compressor compressor = CompressorFactory.CreateCompressor((CompressionMethod)dirItem.ActualCompressionMethod,
              dirItem.CompressionMode, ProcessingDirection.Compression, true, item, false);

            Encryptor encryptor = null;

            if (isEncrypted)
            {
                // In WinZip AES mode the CRC field is 0, because integrity is checked by the
                // encryptor's footer.
                if (EncryptorUtil.AreWzAesEncryptionSettingsUsed(dirItem.EncryptionAlgorithm))
                {
                    dirItem.CRC32 = 0x00000000;
                }

                encryptor = EncryptorUtil.CreateEncryptor(dirItem.EncryptionAlgorithm, dirItem);
                if (dirItem.EncryptionAlgorithm == ComponentPro.Compression.EncryptionAlgorithm.PkzipClassic)
                {
                    throw new ZipException(string.Format("Unknown encryption method in file '{0}'.", dirItem.SystemFileName),
                    ZipExceptionStatus.InvalidOperation);
                }

                encryptor.InitEncrypt(EncryptionDirection.Encryption, dirItem);
                encryptor.SetPassword(dirItem.Password);

                // The encryption header is written before any data and counted in totalWritten, so
                // CompressedSize includes it.
                totalWritten += encryptor.GetHeaderSize();
                WriteToStream(encryptor.GetHeader(), 0, encryptor.GetHeaderSize(), fileStream);

                if (cancel)
                {
                    return false;
                }
            }

            do
            {
                // The byte read ahead in StoreInArchiveDirectory goes first in the first buffer,
                // and only bufferSize - 1 more bytes are read from the stream, so no byte is lost.
                if (plainChar >= 0)
                {
                    read = 1;
                    inputBuffer[0] = (byte)plainChar;
                    read += compressedStream.Read(inputBuffer, 1, bufferSize - 1);
                    plainChar = -1;
                }
                else
                {
                    read = compressedStream.Read(inputBuffer, 0, bufferSize);
                }

                if (read == 0 && totalRead == 0)
                {
                    break;
                }

                // The buffer is filled completely unless the stream ends. A short buffer is taken
                // as the end of the data, both for the endOfStream flag and for ending the loop.
                while (bufferSize - read > 0)
                {
                    int result2 = compressedStream.Read(inputBuffer, (int)read, (int)(bufferSize - read));
                    if (result2 == 0)
                    {
                        break;
                    }
                    read += result2;
                }
                totalRead += read;

                FileSystemProgressEventArgs evargs = new FileSystemProgressEventArgs(AsyncOperation,
                    TransferState.ReadingSource, totalRead, read, item);
                FileSystemProgressEventArgs.RaiseEvent(evargs);

                // On cancel, the last chunk is taken off totalRead, so it is neither counted nor
                // compressed.
                if (cancel)
                {
                    totalRead -= read;
                    break;
                }

                try
                {
                    // The CRC is taken over the uncompressed input, before compression and
                    // encryption.
                    MathUtil.CalculateCrc32(inputBuffer, (uint)read, ref crc);
                    // endOfStream is true when the buffer is not full, so the compressor is
                    // flushed exactly once, on the last chunk.
                    if (!compressor.Compress((uint)bufferSize, read, /*endOfStream*/ read != bufferSize, inputBuffer,
                        ref written, ref outputBuffer))
                    {
                        throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
                    }
                    else
                    {
                        total += read;

                        if (isEncrypted)
                        {
                            // The compressed bytes are encrypted in place, and only the first
                            // written bytes are encrypted.
                            encryptor.Encode(outputBuffer, 0, (int)written, outputBuffer, 0);
                        }
                    }
                }
                catch
                {
                    compressor.Dispose();

                    return false;
                }

                // If the write fails after an Error handler cancels, the chunk is taken off total,
                // so total no longer equals totalRead and the result is false.
                if (!WriteToStream(outputBuffer, 0, (int)written, fileStream))
                {
                    // Do not treat truncated file as correct one.
                    total -= read;
                    break;
                }
                else
                {
                    totalWritten += written;
                }
            }
            while (read == bufferSize);

            if (isEncrypted)
            {
                // The footer is written after all the data and is counted only if the write was
                // not cancelled.
                WriteToStream(encryptor.GetFooter(), 0, encryptor.GetFooterSize(), fileStream);

                if (cancel)
                {
                    return false;
                }

                totalWritten += encryptor.GetFooterSize();
            }

            dirItem.CompressedSize = totalWritten;
            dirItem.UncompressedSize = totalRead;
            // The running CRC starts at uint.MaxValue and is inverted at the end, as standard
            // CRC-32 requires.
            dirItem.CRC32 = ~crc;

            return total == totalRead;
        }

        #endregion

        /// <summary>
        /// This writes one entry in streaming layout: the local header, the name, the extra fields,
        /// the compressed data, then a data descriptor. Sizes and CRC are only known after
        /// compression, so the header cannot hold them.
        /// </summary>
        private bool StoreInArchiveDirectory(ProgressFileItem currentProgressFileItem, ZipFileHeader dirItem)
        {
            bool success = false;

            Stream fileStream = dirItem.Stream;
            if (fileStream == null)
            {
                throw new ArgumentNullException("currentDirItem.Stream");
            }

            // An entry cancelled before it is written is taken out of the directory, so Close does
            // not list it in the central directory.
            if (cancel)
            {
                archive.Directory.RemoveFile(dirItem);
                return false;
            }

            try
            {
                string systemFileName = dirItem.Name;
                // Test if name can be serialized.
                if (ComponentPro.GlobalizationHelper.GetString(Encoding.GetEncoding(nameEncoding),
                  Encoding.GetEncoding(nameEncoding).GetBytes(systemFileName)) != systemFileName)
                {
                    // Force use of Unicode name field.
                    dirItem.ForceSetExtendedFlags(ZipFlags.FlagsEncodingUnicodeV2);
                }

                string systemComment = dirItem.Comment;
                // Test if systemComment can be serialized.
                if (ComponentPro.GlobalizationHelper.GetString(Encoding.GetEncoding(nameEncoding),
                  Encoding.GetEncoding(nameEncoding).GetBytes(systemComment)) != systemComment)
                {
                    // Force use of Unicode name field.
                    dirItem.ForceSetExtendedFlags(ZipFlags.FlagsEncodingUnicodeV2);
                }

                // With Zip64 always on, every entry gets the Zip64 extra field before the header
                // is written, because the header cannot grow after it has been sent.
                if (huge == Zip64Mode.Always && dirItem.ExtraFields.Zip64ExtraField == null)
                {
                    dirItem.ExtraFields.SetExtendedField(
                        new Zip64ExtraField(), dirItem);
                }
                else if (huge == Zip64Mode.Disabled)
                {
                    dirItem.IsHugeFile = false;
                }

                // Write file local header.
                if (UseUnicodeFileNameExtraField)
                {
                  dirItem.ExtraFields.SetExtendedField(
                    new UnicodePathExtraField(systemFileName), dirItem);
                }

                // The offset of the local header is the running total of bytes written, so the
                // central directory can point back to it.
                dirItem.RelativeLocalHeaderOffset = totalWritten;

                // The streaming flag tells readers that the sizes and CRC are in the data
                // descriptor after the data, not in the local header.
                dirItem.ForceSetExtendedFlags(ZipFlags.FlagsSupportsStreaming);
                // ExtractVersion follows the Zip64 state of the entry and uses a different pair of
                // values depending on the end-of-central-directory signature.
                dirItem.ExtractVersion = dirItem.IsHugeFile
                  ? ((archive.EndOfCentralDir.Signature == CentralDirEndSignature) ? (ushort)16685 : (ushort)45) : (ushort)20;

                // The local header is written with CRC 0, as streaming layout requires. The real
                // value is put back at 1525 before compression.
                uint crc32 = dirItem.CRC32;
                dirItem.CRC32 = 0x00000000;
                // One byte is read ahead to detect an empty source. An empty file is stored with
                // method None, and the byte that was read is passed to compression so it is not
                // lost.
                int plainChar = fileStream.ReadByte();
                if (plainChar < 0)
                {
                    // Changing the method has to happen before GetLocalDirectoryBuffer, so that
                    // the local header records the method that is actually used.
                    dirItem.ActualCompressionMethod = (ushort)CompressionMethod.None;
                }

                MemoryStream localDirBuff = new MemoryStream();
                dirItem.GetLocalDirectoryBuffer(localDirBuff, 0);

                WriteToStream(localDirBuff.ToArray(), 0, (int)localDirBuff.Length, compressedStream);
                if (cancel)
                {
                    return false;
                }

                totalWritten += localDirBuff.Length;

                // The name is encoded with the same rule the Unicode flag stands for: UTF-8 when
                // the flag is set, otherwise the code page.
                byte[] fileNameBytes = dirItem.IsFlagSet(ZipFlags.FlagsEncodingUnicodeV2)
                    ? Encoding.UTF8.GetBytes(systemFileName)
                    : Encoding.GetEncoding(nameEncoding).GetBytes(systemFileName);

                WriteToStream(fileNameBytes, 0, fileNameBytes.Length, compressedStream);
                if (cancel)
                {
                    return false;
                }

                // This adds NameLength, not fileNameBytes.Length, so offsets depend on the two
                // being equal.
                totalWritten += dirItem.NameLength;

                MemoryStream CDHeaderBuffer = new MemoryStream();
                // The extra fields are written in their central-directory form, directly after the
                // name in the local header.
                dirItem.ExtraFields.GetBuffer(CDHeaderBuffer, 0, ExtraFieldsBufferType.CentralDirectory);

                WriteToStream(CDHeaderBuffer.ToArray(), 0, (int)CDHeaderBuffer.Length, compressedStream);
                if (cancel)
                {
                    return false;
                }

                totalWritten += CDHeaderBuffer.Length;

                dirItem.CRC32 = crc32;

                // Compress file.
                CompressFile(currentProgressFileItem, fileStream, compressedStream, dirItem, plainChar);

                // CompressedSize covers the encryption header and footer as well as the data,
                // because CompressFile counts them.
                totalWritten += dirItem.CompressedSize;

                // If size is too big for 32-bits then need to set the file as Zip64 format.
                if (dirItem.CompressedSize > UInt32.MaxValue || dirItem.UncompressedSize > UInt32.MaxValue)
                {
                    dirItem.IsHugeFile = true;
                    if (huge == Zip64Mode.Disabled)
                    {
                        throw new ZipException(string.Format("Huge file mode is not enabled: '{0}'.",
                          dirItem.SystemFileName));
                    }
                }

                // Write data descriptor
                MemoryStream dataDescr = new MemoryStream();
                // The data descriptor records the CRC and sizes that are final now. It has to come
                // after the data, because a streaming reader finds it there.
                dirItem.DataDescriptor.GetBuffer(dataDescr, 0);
                WriteToStream(dataDescr.ToArray(), 0, (int)dataDescr.Length, compressedStream);
                totalWritten += dataDescr.Length;

                if (cancel)
                {
                    return false;
                }

                success = true;
            }
            catch (Exception x)
            {
                OnError(new RealTimeZipErrorEventArgs(AsyncOperation,
                  dirItem.SystemFileName, x));
            }

            return success;
        }

        /// <summary>
        /// A write is retried for as long as it throws, until an Error handler sets Cancel. With no
        /// handler that cancels, a write that keeps failing is retried forever.
        /// </summary>
        private bool WriteToStream(byte[] buffer, int offset, int count, Stream stream)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            // The range is checked against the buffer before any write is tried, so bad arguments
            // throw and never reach the Error event.
            if (buffer.Length < offset)
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            if (buffer.Length < (offset + count))
            {
                throw new ArgumentOutOfRangeException("count");
            }

            bool cancelAsked = false;
            bool writeError;
            do
            {
                try
                {
                    stream.Write(buffer, offset, count);
                    writeError = false;
                }
                catch (Exception x)
                {
                    RealTimeZipErrorEventArgs e = new RealTimeZipErrorEventArgs(AsyncOperation, null, x);
                    OnError(e);
                    cancelAsked = e.Cancel;
                    writeError = true;
                }
            }
            while (writeError && !cancelAsked);
            // A cancel from the Error handler sets the shared cancel flag, so the calling methods
            // see it and stop after the current step.
            if (cancelAsked)
            {
                cancel = true;
            }

            // Returns false only when the Error handler cancelled. Otherwise the loop runs until
            // the write succeeds.
            return !writeError;
        }

        #region DoDecompress

        /// <summary>
        /// This decompresses the current entry straight from the archive stream into output, and
        /// returns true only if the CRC (or the encrypted checksum) matches.
        /// </summary>
        internal bool DoDecompress(ProgressFileItem item, bool isEncrypted, out long decompressedLength,
            ref Stream sourceStream, Stream output, Encryptor encryptor, ZipFileHeader fileHeader)
        {
            Encryptor dataDecryptor = null;
            long processed = 0;
            // Compressor_OnDecompressedBufferReady writes to decompressedStream and updates
            // streamCrc32, so both must be set before any decompression starts.
            processedFileHeader = fileHeader;
            decompressedStream = output;

            // The encryption header is read and the password is checked first. processed then
            // starts at the header length, so the size checks below include the header.
            if (isEncrypted && !VerifyPassword(fileHeader, out dataDecryptor, encryptor, out processed))
            {
                decompressedLength = 0;
                return false;
            }

            // Decompression is skipped only for an entry that is both streamed and stored. Such an
            // entry gets no data copied and its CRC is checked against an empty stream.
            if (!fileHeader.IsFlagSet(ZipFlags.FlagsSupportsStreaming) || fileHeader.ActualCompressionMethod != (ushort)CompressionMethod.None)
            {
                Compressor compressor = CompressorFactory.CreateCompressor((CompressionMethod)fileHeader.ActualCompressionMethod,
                    fileHeader.CompressionMode, ProcessingDirection.Decompression, true, item, false);
                compressor.OnDecompressedBufferReady += Compressor_OnDecompressedBufferReady;

                try
                {
                    streamCrc32 = uint.MaxValue;
                    decompressedLength = 0;
                    bool finished = false;
                    // Data is read in chunks of at most 1 MiB. In streaming mode the compressed
                    // size is not known yet, so full chunks are requested and the excess is pushed
                    // back afterwards.
                    int chunkSize = 1048576;
                    byte[] readBytes = null;
                    byte[] pending = null;

                    while (!item.CheckForCancellation() && !finished)
                    {
                        // When the size is known from the header, the chunk is capped so reading
                        // never goes past the entry. For example, with a CompressedSize of
                        // 3,000,000 and 2,097,152 bytes already processed, the next chunk is
                        // 902,848 bytes.
                        if (!fileHeader.IsFlagSet(ZipFlags.FlagsSupportsStreaming))
                        {
                            if (!isEncrypted)
                            {
                                chunkSize = (int)Math.Min(1048576L, fileHeader.CompressedSize - processed);
                            }
                            else
                            {
                                // For an encrypted entry the footer is taken out of the cap, so
                                // the footer stays in the stream for the check that runs after the
                                // loop.
                                chunkSize = (int)Math.Min(1048576L, fileHeader.CompressedSize - processed - encryptor.GetFooterSize());
                            }
                        }

                        int dataOffset;
                        // On the first pass, pending and readBytes both hold the chunk just read,
                        // and dataOffset is 0.
                        if (readBytes == null)
                        {
                            MemoryStream chunk = ReadArchiveBytes(chunkSize, false);
                            pending = new byte[chunk.Length];
                            readBytes = new byte[chunk.Length];
                            chunk.Read(readBytes, 0, readBytes.Length);
                            chunk.Seek(0, SeekOrigin.Begin);
                            dataOffset = (int)chunk.Position;
                            chunk.Read(pending, 0, pending.Length);
                        }
                        else
                        {
                            // On later passes the new chunk is read into readBytes, and the chunk
                            // stream is positioned at pending.Length before it is copied into
                            // combined.
                            MemoryStream chunk = ReadArchiveBytes(chunkSize, false);
                            byte[] combined = new byte[chunk.Length];
                            readBytes = new byte[chunk.Length];
                            chunk.Read(readBytes, 0, readBytes.Length);
                            chunk.Seek(pending.Length, SeekOrigin.Begin);
                            dataOffset = (int)chunk.Position;
                            Buffer.BlockCopy(pending, 0, combined, 0, pending.Length);
                            chunk.Read(combined, pending.Length, combined.Length - pending.Length);
                            pending = new byte[chunk.Length];
                            Buffer.BlockCopy(combined, 0, pending, 0, pending.Length);
                        }

                        // Only the part of pending after dataOffset is decrypted, so bytes kept
                        // from an earlier pass are not decrypted twice.
                        if (isEncrypted)
                        {
                            dataDecryptor.Decode(pending, dataOffset, pending.Length - dataOffset, pending, dataOffset);
                        }

                        // processed goes up by the whole buffer before decompression and down by
                        // whatever is left in pending afterwards. The net result counts only the
                        // bytes that were consumed.
                        processed += pending.Length;

                        long decompressed;
                        try
                        {
                            // Decompress replaces pending with the input it did not consume. An
                            // empty pending means the whole chunk was used.
                            if (!compressor.Decompress(0, pending.Length, ref pending, out decompressed, out finished))
                            {
                                // A false result or an exception both return false without reading
                                // a footer or descriptor, so the stream position after a failure
                                // is not defined.
                                return false;
                            }
                        }
                        catch
                        {
                            return false;
                        }

                        processed -= pending.Length;
                        decompressedLength += decompressed;

                        // Unconsumed input is taken from the tail of readBytes, the raw bytes as
                        // read, and pushed back. It belongs to the data descriptor or the next
                        // record.
                        if (pending.Length != 0)
                        {
                            unreadArchiveBytes = new byte[pending.Length];
                            Buffer.BlockCopy(readBytes, readBytes.Length - pending.Length, unreadArchiveBytes, 0, pending.Length);
                        }

                        if (isEncrypted)
                        {
                            encryptor.Decode(readBytes, 0, readBytes.Length - pending.Length, readBytes, 0);
                        }

                        // The loop ends when every compressed byte has been consumed. For an
                        // encrypted entry that means all bytes except the footer. The
                        // decompressor's own finished flag can also end it.
                        if (isEncrypted && fileHeader.CompressedSize == processed + encryptor.GetFooterSize())
                        {
                            finished = true;
                        }
                        else if (fileHeader.CompressedSize == processed)
                        {
                            finished = true;
                        }

                        // Progress is reported after each chunk, with the total decompressed so
                        // far and the amount from this chunk.
                        FileSystemProgressEventArgs evargs = new FileSystemProgressEventArgs(AsyncOperation,
                            TransferState.ReadingSource, decompressedLength, decompressed, item);
                        FileSystemProgressEventArgs.RaiseEvent(evargs);
                    }
                }
                finally
                {
                    compressor.Dispose();
                }
            }
            else
            {
                decompressedLength = 0;
                streamCrc32 = uint.MaxValue;
            }

            bool result;
            if (isEncrypted)
            {
                // The footer is read from the same bytes twice, once for each encryptor, so the
                // stream is rewound between the two reads.
                MemoryStream footer = ReadArchiveBytes(encryptor.GetFooterSize(), true);
                encryptor.ReadFooter(footer, 0);
                footer.Seek(0, SeekOrigin.Begin);
                dataDecryptor.ReadFooter(footer, 0);

                // For a streamed entry, the sizes and CRC are only known from the data descriptor
                // after the data, so it must be read before the checksum check.
                if (fileHeader.IsFlagSet(ZipFlags.FlagsSupportsStreaming))
                {
                    UpdateProcessedSize(fileHeader);
                }

                // An encrypted entry is checked through the encryptor, because a WinZip AES header
                // stores a CRC of 0. A plain entry is compared directly with the inverted running
                // CRC.
                result = !fileHeader.HasChecksumError(~streamCrc32, encryptor);
            }
            else
            {
                if (fileHeader.IsFlagSet(ZipFlags.FlagsSupportsStreaming))
                {
                    UpdateProcessedSize(fileHeader);
                }

                result = fileHeader.CRC32 == ~streamCrc32;
            }

            return result;
        }

        /// <summary>
        /// Two encryptors are set up with the same header bytes. encryptor gives the password
        /// result, and dataDecryptor is the one that decrypts the data.
        /// </summary>
        private bool VerifyPassword(ZipFileHeader fileHeader, out Encryptor dataDecryptor, Encryptor encryptor, out long headerLength)
        {
            dataDecryptor = EncryptorUtil.CreateEncryptor(fileHeader.EncryptionAlgorithm, fileHeader);
            dataDecryptor.InitEncrypt(EncryptionDirection.Decryption, fileHeader);
            dataDecryptor.SetPassword(password);

            // The encryption header is read only once. When the user supplies another password,
            // the same bytes are parsed again, so the stream does not move during retries.
            MemoryStream header = ReadArchiveBytes(encryptor.GetHeaderSize(), true);
            headerLength = header.Length;

            bool wrongPassword;
            string currentPassword = password;
            // The loop runs until the password is accepted or a PasswordNeeded handler sets
            // Cancel. A handler that keeps giving wrong passwords without cancelling keeps the
            // loop going.
            do
            {
                encryptor.ReadHeader(header, 0);
                header.Seek(0, SeekOrigin.Begin);
                dataDecryptor.ReadHeader(header, 0);

                // The check is run on dataDecryptor as well so its key state matches, but only the
                // encryptor's result decides the outcome.
                wrongPassword = !encryptor.CheckPassword(currentPassword, fileHeader);
                dataDecryptor.CheckPassword(currentPassword, fileHeader);

                if (wrongPassword)
                {
                    PasswordNeededEventArgs e = new PasswordNeededEventArgs(AsyncOperation, fileHeader.SystemFileName, password);
                    OnPasswordNeeded(e);
                    if (e.Cancel)
                    {
                        return false;
                    }

                    currentPassword = e.Password;
                    // UpdateArchivePassword keeps the new password for later entries. Without it,
                    // only this entry uses the new password.
                    if (e.UpdateArchivePassword)
                    {
                        password = e.Password;
                    }

                    if (encryptor.Password != currentPassword)
                    {
                        encryptor.SetPassword(currentPassword);
                        dataDecryptor.SetPassword(currentPassword);
                    }
                }
            }
            while (wrongPassword);

            return true;
        }

        /// <summary>
        /// This returns true only when decompression succeeded, the checksum matched, and the
        /// decompressed length equals the UncompressedSize in the header.
        /// </summary>
        private bool ExtractCurrentFile(ProgressFileItem item, Stream source, Stream output, ZipFileHeader fileHeader)
        {
            Encryptor encryptor = null;
            bool result;
            bool isEncrypted = fileHeader.IsFlagSet(ZipFlags.FlagsEncrypted);
            if (isEncrypted)
            {
                encryptor = EncryptorUtil.CreateEncryptor(fileHeader.EncryptionAlgorithm, fileHeader);
                encryptor.InitEncrypt(EncryptionDirection.Decryption, fileHeader);
                encryptor.SetPassword(password);
            }

            long decompressedLength;
            // Method values of 255 and above are rejected before any data is read.
            if (fileHeader.ActualCompressionMethod < 255)
            {
                result = DoDecompress(item, isEncrypted, out decompressedLength, ref source, output, encryptor, fileHeader);
            }
            else
            {
                throw new ZipException("Unknown compression method.", ZipExceptionStatus.InvalidOperation);
            }

            if (!result)
            {
                return false;
            }

            return decompressedLength == fileHeader.UncompressedSize;
        }

        /// <summary>
        /// The decompressor calls this for each output buffer. A failed write sets stop, so
        /// decompression ends once WriteToStream has given up after an Error handler cancelled.
        /// </summary>
        private void Compressor_OnDecompressedBufferReady(ProgressFileItem item, bool result, Compressor sender,
          byte[] bufferAddr, long startFileOffset, int decompressedLen, out bool stop)
        {
            stop = false;
            if (!stop)
            {
                stop = !WriteToStream(bufferAddr, 0, decompressedLen, decompressedStream);
                // The CRC is computed over the decompressed bytes, after they are written. A
                // buffer whose write failed is still included.
                MathUtil.CalculateCrc32(bufferAddr, (uint)decompressedLen, ref streamCrc32);
            }
        }

        /// <summary>
        /// Every read from the archive goes through here, so bytes pushed back into
        /// unreadArchiveBytes are always handed out before anything new is read from
        /// compressedStream.
        /// </summary>
        private MemoryStream ReadArchiveBytes(int length, bool strict)
        {
            // A negative length is rejected before any state changes, so the pushed-back buffer is
            // left as it was.
            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            if (compressedStream == null)
            {
                throw new ZipException("CompressedStream not specified.");
            }
            if (!compressedStream.CanRead)
            {
                throw new ZipException("CompressedStream does not support reading.");
            }

            MemoryStream result = new MemoryStream();

            // Pushed-back bytes are used first. They hold data the decompressor or a data
            // descriptor did not consume, and that data comes earlier in the stream than anything
            // still unread.
            if (unreadArchiveBytes != null)
            {
                // The pushed-back buffer is shorter than the request. It is used up entirely, and
                // the rest is read through a recursive call, which goes to the stream because the
                // buffer is now null.
                if (unreadArchiveBytes.Length < length)
                {
                    result.Write(unreadArchiveBytes, 0, unreadArchiveBytes.Length);
                    int readCountRest = length - unreadArchiveBytes.Length;
                    // The buffer must be cleared before the recursive call. Otherwise the same
                    // bytes would be returned twice.
                    unreadArchiveBytes = null;
                    MemoryStream readArchiveBytesRest = ReadArchiveBytes(readCountRest, strict);
                    readArchiveBytesRest.Seek(0, SeekOrigin.Begin);
                    byte[] bufferRest = new byte[readArchiveBytesRest.Length];
                    readArchiveBytesRest.Read(bufferRest, 0, bufferRest.Length);
                    result.Write(bufferRest, 0, bufferRest.Length);
                }
                else
                {
                    // The request fits inside the pushed-back buffer. For example, with 10 bytes
                    // pushed back and a request for 4, bytes 0 to 3 are returned and bytes 4 to 9
                    // stay pushed back.
                    result.Write(unreadArchiveBytes, 0, length);
                    byte[] unreadArchiveBytesRest = new byte[unreadArchiveBytes.Length - length];
                    if (unreadArchiveBytesRest.Length > 0)
                    {
                        Buffer.BlockCopy(unreadArchiveBytes, length, unreadArchiveBytesRest, 0, unreadArchiveBytesRest.Length);
                        unreadArchiveBytes = unreadArchiveBytesRest;
                    }
                    else
                    {
                        // When the request uses the buffer exactly, it is set to null rather than
                        // left as an empty array, so the next call reads from the stream.
                        unreadArchiveBytes = null;
                    }
                }
            }
            else
            {
                // A single Read may return fewer bytes than asked for. The loop keeps reading
                // until length bytes have arrived or the stream returns 0.
                byte[] buffer = new byte[length];
                int readResult = compressedStream.Read(buffer, 0, length);
                // If the first read returns 0, the result stays empty. That is how a non-strict
                // caller detects end of stream.
                if (readResult > 0)
                {
                    result.Write(buffer, 0, readResult);
                    while (length - readResult > 0)
                    {
                        int readResult2 = compressedStream.Read(buffer, 0, length - readResult);
                        if (readResult2 == 0)
                        {
                            break;
                        }
                        result.Write(buffer, 0, readResult2);
                        readResult += readResult2;
                    }
                }
            }

            // The stream is rewound so callers can read the result from the start without seeking.
            result.Seek(0, SeekOrigin.Begin);

            // Strict reads are used for fixed-size structures such as headers, names and footers,
            // where any shortfall means the archive is truncated or is not a ZIP.
            if (strict && result.Length != length)
            {
                throw new ZipException(string.Format("The archive is either in unknown format or damaged. Invalid readed bytes count '{0}:{1}'.",
                  length, result.Length), ZipExceptionStatus.InvalidOperation);
            }

            return result;
        }

        /// <summary>
        /// This reads the data descriptor that follows an entry written in streaming mode, and
        /// updates the header's sizes and CRC from it.
        /// </summary>
        private void UpdateProcessedSize(ZipFileHeader fileHeader)
        {
            if (fileHeader == null)
            {
                throw new ArgumentNullException("dirItem");
            }
            if (fileHeader.DataDescriptor != null)
            {
                // GetReadLength can be larger than the descriptor that is actually present, so
                // some of the bytes read here may belong to the next record.
                MemoryStream dataDescriptor = ReadArchiveBytes(fileHeader.DataDescriptor.GetReadLength(), true);
                fileHeader.UpdateProcessedSize(dataDescriptor, 0);
                // Bytes the descriptor parser did not consume are pushed back so that the next
                // header read sees them.
                if (dataDescriptor.Position != dataDescriptor.Length)
                {
                    if (unreadArchiveBytes == null)
                    {
                        unreadArchiveBytes = new byte[0];
                    }

                    byte[] previousUnread = new byte[unreadArchiveBytes.Length];
                    Buffer.BlockCopy(unreadArchiveBytes, 0, previousUnread, 0, unreadArchiveBytes.Length);

                    // The leftover descriptor bytes go in front of any bytes already pushed back,
                    // because they came earlier in the stream. For example, 4 leftover bytes plus
                    // 6 pushed-back bytes give a 10-byte buffer with the leftover bytes first.
                    unreadArchiveBytes = new byte[previousUnread.Length + dataDescriptor.Length - dataDescriptor.Position];
                    byte[] dataDescriptorRead = new byte[dataDescriptor.Length - dataDescriptor.Position];
                    dataDescriptor.Read(dataDescriptorRead, 0, dataDescriptorRead.Length);
                    Buffer.BlockCopy(dataDescriptorRead, 0, unreadArchiveBytes, 0, dataDescriptorRead.Length);
                    Buffer.BlockCopy(previousUnread, 0, unreadArchiveBytes, dataDescriptorRead.Length, previousUnread.Length);
                }
            }
            else
            {
                // An entry flagged for streaming must have a DataDescriptor. Without it, the sizes
                // of that entry cannot be determined.
                throw new ArgumentNullException("dirItem.DataDescriptor");
            }
        }
        #endregion
        #endregion

        #region Method Emulators

        internal void ValidateArchiveOpened()
        {
            if (!opened)
            {
                throw new ZipException("The archive is not opened.", ZipExceptionStatus.InvalidOperation);
            }
        }

        internal void ApplyCreationParameters(FileInfoBase info, string name)
        {
            // do nothing - not needed when adding files in real-time
        }
        #endregion

        #region AddFile

        /// <summary>
        /// Copies file from specified local path to the specified archive path.
        /// </summary>
        /// <param name="localFilePath">Path of the local file to compress and add to the archive.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        public long AddFile(string localFilePath, string archiveItemName)
        {
            return AddFile(localFilePath, archiveItemName, string.Empty);
        }

        /// <summary>
        /// Copies file from specified local path to the specified archive path.
        /// </summary>
        /// <param name="localFilePath">Path of the local file to compress and add to the archive.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <param name="comment">Comment for the item to add.</param>
        public long AddFile(string localFilePath, string archiveItemName, string comment)
        {
            ValidateArchiveOpened();

            // Adding is only allowed in create mode. The archive must also be open, which is
            // checked first.
            ValidateSyncMethodAllowed("AddFile");
            DiskFileSystem diskFS = new DiskFileSystem();
            FileSystemPath.ValidateLocalPath(localFilePath, "localFilePath");
            ValidatePath(archiveItemName, "archiveItemName");

            ProgressFileItem item = FileSystemTransferStatistics.InitializeProgressFileItem(AsyncOperation,
              diskFS, null, localFilePath, null, 0, this, null, archiveItemName, null, 0, -1);
            // The comment travels in Tag to TransferDataFromStreamToFileSync.
            item.Tag = comment;

            return CopyToSync(item, AsyncOperation);
        }

        /// <summary>
        /// Copies file from specified stream to the specified archive path.
        /// </summary>
        /// <param name="sourceStream">The Stream to the file. The stream is positioned at the beginning of the file.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        public long AddFile(Stream sourceStream, string archiveItemName)
        {
            return AddFile(sourceStream, archiveItemName, string.Empty);
        }

        /// <summary>
        /// Copies file from specified stream to the specified archive path.
        /// </summary>
        /// <param name="sourceStream">The Stream to the file. The stream is positioned at the beginning of the file.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <param name="fileComment">File comment.</param>
        public long AddFile(Stream sourceStream, string archiveItemName, string fileComment)
        {
            ValidateArchiveOpened();

            ValidateSyncMethodAllowed("AddFile");
            ValidatePath(archiveItemName, "archiveItemName");
            if (sourceStream == null)
            {
                throw new ArgumentNullException("sourceStream");
            }

            ProgressFileItem item = FileSystemTransferStatistics.InitializeProgressFileItem(AsyncOperation,
              null, null, null, sourceStream, 0, this, null, archiveItemName, null, 0, -1);
            item.Tag = fileComment;

            return CopyToSync(item, AsyncOperation);
        }

        #endregion

        #region Serialized Async Methods

        #region AsyncOperation

        /// <summary>
        /// Gets or sets currently processed asynchronous operation object.
        /// </summary>
        protected internal AsyncOperation AsyncOperation
        {
            get
            {
                return asyncOp;
            }

            set
            {
                asyncOp = value;
            }
        }

        #endregion

        #region FileSystem.Async methods

        #region DoTransferFilesSync

        /// <summary>
        /// These values are passed as plain ints, so renumbering them changes which method a queued
        /// call reaches.
        /// </summary>
        private enum SyncFunctionIndices
        {
            Close = 0,
            AddFileLocal = 1,
            AddFileFromStream = 2,
            TransferFilesFrom = 3,
        }

        /// <summary>
        /// This dispatches queued synchronous calls by SyncFunctionIndices. The order and types of
        /// args must match the AddFile and AddFiles overloads called in each case.
        /// </summary>
        private static object DoTransferFilesSync(object caller, AsyncOperation asyncOp, int methodId, params object[] args)
        {
            RealTimeZip fs = (RealTimeZip)caller;
            switch ((RealTimeZip.SyncFunctionIndices)methodId)
            {
                case SyncFunctionIndices.Close:
                    fs.Close();
                    return null;
                case SyncFunctionIndices.AddFileLocal:
                    return fs.AddFile((string)args[0], (string)args[1], (string)args[2]);
                case SyncFunctionIndices.AddFileFromStream:
                    return fs.AddFile((Stream)args[0], (string)args[1], (string)args[2]);
                case SyncFunctionIndices.TransferFilesFrom:
                    return fs.AddFiles((FileSystem)args[0], (string)args[1], (bool)args[2], (IEnumerable)args[3], (string)args[4], (TransferOptions)args[5]);
                default:
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "RealTimeZip"));
            }
        }
        #endregion

        #region Close

        /// <summary>
        /// Occurs when an asynchronous close operation completes.
        /// </summary>
        public event AsyncCompletedEventHandler CloseCompleted;

        /// <summary>
        /// Raises the <see cref="CloseCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnCloseCompleted(object sender, AsyncCompletedEventArgs e)
        {
            AsyncCompletedEventHandler button = CloseCompleted;
            if (button != null)
                button(sender, e);
        }

        /// <summary>
        /// Asynchronously closes ZIP archive and saves all changes to the Stream.
        /// </summary>
        public ExtendedAsyncResult CloseAsync(object userState)
        {
            return CloseAsync(OnCloseCompleted, userState);
        }

        /// <summary>
        /// Asynchronously closes ZIP archive and saves all changes to the Stream.
        /// </summary>
        public ExtendedAsyncResult CloseAsync()
        {
            return CloseAsync(OnCloseCompleted, null);
        }

        #endregion

        #region AddFile

        /// <summary>
        /// Occurs when an asynchronous file addition operation completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<long> AddFileCompleted;

        /// <summary>
        /// Raises the <see cref="AddFileCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnAddFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> button = AddFileCompleted;
            if (button != null)
                button(sender, e);
        }

        /// <summary>
        /// Asynchronously copies file from specified local path to the specified archive path.
        /// </summary>
        /// <param name="localFilePath">Path of the local file to compress and add to the archive.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> AddFileAsync(string localFilePath, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback,
          object userState)
        {
            return AddFileAsync(localFilePath, archiveItemName, null, callback, userState);
        }

        /// <summary>
        /// Asynchronously copies file from specified local path to the specified archive path.
        /// </summary>
        /// <param name="localFilePath">Path of the local file to compress and add to the archive.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> AddFileAsync(string localFilePath, string archiveItemName, object userState)
        {
            return AddFileAsync(localFilePath, archiveItemName, OnAddFileCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies file from specified local path to the specified archive path.
        /// </summary>
        /// <param name="localFilePath">Path of the local file to compress and add to the archive.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> AddFileAsync(string localFilePath, string archiveItemName)
        {
            return AddFileAsync(localFilePath, archiveItemName, OnAddFileCompleted, null);
        }

        /// <summary>
        /// Asynchronously copies file from specified local path to the specified archive path.
        /// </summary>
        /// <param name="localFilePath">Path of the local file to compress and add to the archive.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <param name="comment">File comment to set.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> AddFileAsync(string localFilePath, string archiveItemName, string comment, object userState)
        {
            return AddFileAsync(localFilePath, archiveItemName, comment, OnAddFileCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies file from specified local path to the specified archive path.
        /// </summary>
        /// <param name="localFilePath">Path of the local file to compress and add to the archive.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <param name="comment">File comment to set.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> AddFileAsync(string localFilePath, string archiveItemName, string comment)
        {
            return AddFileAsync(localFilePath, archiveItemName, comment, OnAddFileCompleted, null);
        }

        /// <summary>
        /// Asynchronously copies file from specified stream to the specified archive path.
        /// </summary>
        /// <param name="sourceStream">The Stream to the file. The stream is positioned at the beginning of the file.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> AddFileAsync(Stream sourceStream, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback,
          object userState)
        {
            return AddFileAsync(sourceStream, archiveItemName, null, callback, userState);
        }

        /// <summary>
        /// Asynchronously copies file from specified stream to the specified archive path.
        /// </summary>
        /// <param name="sourceStream">The Stream to the file. The stream is positioned at the beginning of the file.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> AddFileAsync(Stream sourceStream, string archiveItemName, object userState)
        {
            return AddFileAsync(sourceStream, archiveItemName, OnAddFileCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies file from specified stream to the specified archive path.
        /// </summary>
        /// <param name="sourceStream">The Stream to the file. The stream is positioned at the beginning of the file.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> AddFileAsync(Stream sourceStream, string archiveItemName)
        {
            return AddFileAsync(sourceStream, archiveItemName, OnAddFileCompleted, null);
        }

        /// <summary>
        /// Asynchronously copies file from specified stream to the specified archive path.
        /// </summary>
        /// <param name="sourceStream">The Stream to the file. The stream is positioned at the beginning of the file.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <param name="comment">File comment to set.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> AddFileAsync(Stream sourceStream, string archiveItemName, string comment, object userState)
        {
            return AddFileAsync(sourceStream, archiveItemName, comment, OnAddFileCompleted, userState);
        }

        /// <summary>
        /// Asynchronously copies file from specified stream to the specified archive path.
        /// </summary>
        /// <param name="sourceStream">The Stream to the file. The stream is positioned at the beginning of the file.</param>
        /// <param name="archiveItemName">Name of the file inside archive.</param>
        /// <param name="comment">File comment to set.</param>
        /// <returns>An object that identifies the asynchronous operation.</returns>
        public ExtendedAsyncResult<long> AddFileAsync(Stream sourceStream, string archiveItemName, string comment)
        {
            return AddFileAsync(sourceStream, archiveItemName, comment, OnAddFileCompleted, null);
        }

        #endregion

        #region ExtractFile

        /// <summary>
        /// Occurs when an asynchronous file extraction operation completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<long> ExtractFileCompleted;

        /// <summary>
        /// Raises the <see cref="ExtractFileCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Event data.</param>
        protected virtual void OnExtractFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            ExtendedAsyncCompletedEventHandler<long> button = ExtractFileCompleted;
            if (button != null)
                button(sender, e);
        }

        /// <summary>
        /// Asynchronously extracts current file (you should call the <see cref="FindNextItemHeader"/> first).
        /// </summary>
        /// <param name="outputFile">The file to extract to. If the specified file exists it will be overwritten.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>The operation result.</returns>
        /// <exception cref="ZipException">No item was found with <see cref="FindNextItemHeader"/>.</exception>
        public ExtendedAsyncResult<long> ExtractFileAsync(string outputFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            ValidateArchiveOpened();
            // The async overloads do not check the mode, unlike the sync ExtractFile overloads.
            if (currentFileHeader == null)
            {
                throw new ZipException(
                    "Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
            }

            return CopyToAsync(currentArchiveItemInfo, new DiskFileSystem(), outputFile, callback, userState);
        }

        /// <summary>
        /// Asynchronously extracts current file (you should call the <see cref="FindNextItemHeader"/> first).
        /// </summary>
        /// <param name="outputFile">The file to extract to. If the specified file exists it will be overwritten.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>The operation result.</returns>
        public ExtendedAsyncResult<long> ExtractFileAsync(string outputFile, object userState)
        {
            return ExtractFileAsync(outputFile, OnExtractFileCompleted, userState);
        }

        /// <summary>
        /// Asynchronously extracts current file (you should call the <see cref="FindNextItemHeader"/> first).
        /// </summary>
        /// <param name="outputFile">The file to extract to. If the specified file exists it will be overwritten.</param>
        /// <returns>The operation result.</returns>
        public ExtendedAsyncResult<long> ExtractFileAsync(string outputFile)
        {
            return ExtractFileAsync(outputFile, OnExtractFileCompleted, null);
        }

        /// <summary>
        /// Asynchronously extracts current file (you should call the <see cref="FindNextItemHeader"/> first).
        /// </summary>
        /// <param name="destinationStream">Stream to write data to. The stream is opened for writing and positioned
        /// at the file beginning.</param>
        /// <param name="callback">The method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>The operation result.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="destinationStream"/> is null.</exception>
        /// <exception cref="ZipException">No item was found with <see cref="FindNextItemHeader"/>.</exception>
        public ExtendedAsyncResult<long> ExtractFileAsync(Stream destinationStream, ExtendedAsyncCompletedEventHandler<long> callback,
          object userState)
        {
            ValidateArchiveOpened();
            if (destinationStream == null)
            {
                throw new ArgumentNullException("destinationStream");
            }

            if (currentFileHeader == null)
            {
                throw new ZipException(
                    "Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
            }

            return CopyToAsync(currentArchiveItemInfo, -1, destinationStream, 0, 0, callback, userState);
        }

        /// <summary>
        /// Asynchronously extracts current file (you should call the <see cref="FindNextItemHeader"/> first).
        /// </summary>
        /// <param name="destinationStream">Stream to write data to. The stream is opened for writing and positioned
        /// at the file beginning.</param>
        /// <param name="userState">A user-defined object that distinguishes this particular asynchronous request.</param>
        /// <returns>The operation result.</returns>
        public ExtendedAsyncResult<long> ExtractFileAsync(Stream destinationStream, object userState)
        {
            return ExtractFileAsync(destinationStream, OnExtractFileCompleted, userState);
        }

        /// <summary>
        /// Asynchronously extracts current file (you should call the <see cref="FindNextItemHeader"/> first).
        /// </summary>
        /// <param name="destinationStream">Stream to write data to. The stream is opened for writing and positioned
        /// at the file beginning.</param>
        /// <returns>The operation result.</returns>
        public ExtendedAsyncResult<long> ExtractFileAsync(Stream destinationStream)
        {
            return ExtractFileAsync(destinationStream, OnExtractFileCompleted, null);
        }

        #endregion

        #endregion

        #endregion

        #region Error Handling

        /// <summary>
        /// Occurs when password for encrypted file is needed.
        /// </summary>
        public event EventHandler<PasswordNeededEventArgs> PasswordNeeded;

        /// <summary>
        /// Occurs when error is detected during compression or decompression process.
        /// </summary>
        public event EventHandler<RealTimeZipErrorEventArgs> Error;
        #endregion

        #region Cancel

        /// <summary>
        /// Cancels current asynchronous operation or all asynchronous operations which are currently executed for a specified set of task items.
        /// </summary>
        /// <param name="userState">Return only asynchronous operation with the
        /// specified user state object.</param>
        /// <returns>True if the specified asynchronous operation is canceled.</returns>
        public override bool Cancel(object userState)
        {
            // The flag is set before the base cancel, so a compression or extraction already
            // running stops at its next check.
            cancel = true;

            return base.Cancel(userState);
        }
        #endregion

        #region Helper Methods

        private void ValidateSyncMethodAllowed(string methodName)
        {
            if (!createArchiveMode)
            {
                throw new ZipException(string.Format("RealTimeZip does not support '{0}' operation in {1} mode.",
                  methodName, "decompression"), ZipExceptionStatus.InvalidOperation);
            }
        }

        private void ValidateDecompressionSupported(string methodName)
        {
            if (createArchiveMode)
            {
                throw new ZipException(string.Format("RealTimeZip does not support '{0}' operation in {1} mode.",
                  methodName, "compression"), ZipExceptionStatus.InvalidOperation);
            }
        }

        #endregion

        #region File System Operations
        #region Rename

        #region RenameSync(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.Rename(string, string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override void RenameSync(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "Rename"));
        }

        #endregion
        #endregion

        #region SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// SetLastWriteTime method should be provided in this method.
        /// </summary>
        protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "SetLastWriteTime"));
        }
        #endregion

        #region ResolveSymlinkSync(string path, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.ResolveSymlink(string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override string ResolveSymlinkSync(string path, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.CreateSymlink(string, string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region GetItemInfo(string path)

        #region GetItemInfo(string path)
        /// <summary>
        /// Retrieves all necessary information about a file or a directory with the specified path such as its name,
        /// immediate parent directory path, size, creation date, last modification and last access dates, and attributes.
        /// </summary>
        /// <param name="path">Path of file or directory.</param>
        /// <returns>A FileSystemItem object containing information about file or directory with the specified path.</returns>
        /// <exception cref="FileSystemInvalidItemNameException">Invlaid character in a file system item name.</exception>
        public override FileInfoBase GetItemInfo(string path)
        {
            ValidateSyncMethodAllowed("GetItemInfo");
            ValidatePath(path, "path");

            return GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
        }
        #endregion

        #region GetItemInfoSync(string path, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.GetItemInfo(string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            // A relative path is resolved against the current directory before lookup.
            path = FixPath(path);

            // Look for file first.
            ZipHeaderBase fileHeader = archive.Directory.FindFile(path);
            if (fileHeader != null)
            {
                ArchiveItem fileInfo = fileHeader.ToFileInfo(this, null);

                return fileInfo;
            }

            // The root always exists. Other directories exist only when the directory lists them.
            if (path == "/" || archive.Directory.FindDirectory(path))
            {
                return CreateFileInfo(path, true);
            }

            return null;
        }

        #endregion

        #endregion

        #region GetFileLength(string filePath)
        /// <summary>
        /// Returns the size of specified file in bytes.
        /// </summary>
        /// <param name="filePath">Path of the file.</param>
        /// <returns>The size of the file in bytes.</returns>
        /// <exception cref="ArgumentNullException">Any input parameter is null.</exception>
        /// <exception cref="FileSystemItemNotFoundException">File not found.</exception>
        /// <exception cref="FileSystemInvalidItemNameException">Invlaid character in a file system item name.</exception>
        public override long GetFileLength(string filePath)
        {
            ValidateSyncMethodAllowed("GetFileLength");
            ValidatePath(filePath, "filePath");

            return GetFileLengthSync(filePath, asyncOp);
        }
        #endregion

        #region protected internal override long GetFileLengthSync(string filePath ,AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.GetFileLength(string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override long GetFileLengthSync(string filePath, AsyncOperation asyncOp)
        {
            ArchiveItem fileInfo = (ArchiveItem)GetItemInfoSync(filePath, GetItemInfoParts.All, asyncOp);
            if (fileInfo == null)
            {
                throw new FileSystemItemNotFoundException(this, filePath, true);
            }

            return fileInfo.Length;
        }
        #endregion

        #region GetLastWriteTime(string path)

        #region GetLastWriteTime(string path)
        /// <summary>
        /// Gets a value indicating the date of the last modificaton of a file system item.
        /// </summary>
        /// <param name="path">Path of the file system item.</param>
        /// <returns>The date of the last modification of the file system item.</returns>
        public override DateTime GetLastWriteTime(string path)
        {
            ValidateSyncMethodAllowed("GetLastWriteTime");
            ValidatePath(path, "path");

            return GetLastWriteTimeSync(path, asyncOp);
        }
        #endregion

        #region GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// GetLastWriteTime method should be provided in this method.
        /// </summary>
        protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
        {
            ArchiveItem fileInfo = (ArchiveItem)GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
            if (fileInfo == null)
            {
                throw new FileSystemItemNotFoundException(path);
            }

            return fileInfo.LastWriteTime;
        }
        #endregion

        #endregion

        #region SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.SetCurrentDirectory(string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
        {
            // A relative path is joined to the current directory. Nothing checks that the result
            // exists.
            if (!IsPathRooted(path))
            {
                currentDirectoryName = CombinePath(currentDirectoryName, path);
            }
            else
            {
                currentDirectoryName = path;
            }
        }

        #endregion

        #region GetCurrentDirectorySync(AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.GetCurrentDirectory()"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
        {
            return currentDirectoryName;
        }
        #endregion

        #region Paths

        #region DirectorySeparators
        /// <summary>
        /// Gets array of characters which are interpreted by this file system
        /// instance as directory path separators in the directory paths.
        /// </summary>
        /// <returns>Directory separators supported by this driver.</returns>
        public override char[] DirectorySeparators
        {
            get
            {
                return FileSystemPath.DefaultDirectorySeparators;
            }
        }
        #endregion

        #region InvalidPathChars
        /// <summary>
        /// List of invalid path characters.
        /// </summary>
        public override char[] InvalidPathChars
        {
            get
            {
                return FileSystemPath.invalidPathChars;
            }
        }

        #endregion

        #endregion

        #region CanGetStreamForWriting
        /// <summary>
        /// Gets a value indicating whether driver can supply an output file stream.
        /// </summary>
        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get
            {
                return CanGetStreamResult.Unsupported;
            }
        }

        #endregion

        #region CanGetStreamForReading
        /// <summary>
        /// Gets a value indicating whether driver can supply an input file stream.
        /// </summary>
        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get
            {
                return CanGetStreamResult.Unsupported;
            }
        }
        #endregion

        #region CreateFileInfo()

        #region CreateFileInfo(string path, string originalPath, bool isFile)
        /// <summary>
        /// Creates a new <see cref="FileInfoBase"/> instance.
        /// </summary>
        /// <returns>The <see cref="FileInfoBase"/> instance.</returns>
        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            path = FixPath(path);
            ArchiveItem result = new ArchiveItem(this, path, originalPath,
                isFile ? FileAttributes.Normal : FileAttributes.Directory, -1, DateTime.MinValue);

            return result;
        }
        #endregion

        #region CreateFileInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// CreateFileInfo method should be provided in this method.
        /// </summary>
        protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            FileInfoBase result = GetItemInfoSync(path, parts, this.asyncOp);
            if (result == null)
            {
                result = CreateFileInfo(path, true);
            }

            return result;
        }

        #endregion
        #endregion

        #region CreateItemCollection()
        /// <summary>
        /// Creates a new <see cref="FileInfoCollection"/> object.
        /// </summary>
        /// <returns>The <see cref="FileInfoCollection"/> instance.</returns>
        protected internal override FileInfoCollection CreateItemCollection()
        {
            return new FileInfoCollection<ArchiveItem>();
        }
        #endregion

        #region GetFileChecksumSync

        #region GetFileChecksumSync(FileChecksumType type, string path, long offset, long length)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.GetFileChecksum(FileChecksumType, string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length,
            AsyncOperation asyncOp)
        {
            ArchiveItem result = (ArchiveItem)GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
            if (result == null)
            {
                throw new FileSystemItemNotFoundException(this, path, true);
            }

            // Only whole-file checksums are supported, because the CRC is stored for the whole
            // entry.
            if (offset > 0 || (length > 0 && length < result.Length))
            {
                throw new FileSystemNotSupportedException(
                    string.Format("The '{0}' operation is not supported.", "Seek"));
            }

            if (type == FileChecksumType.CRC32)
            {
                // The CRC is formatted as 8 lowercase hex digits, zero-padded.
                return new Checksum(type, String.Format("{0:x8}", result.Checksum));
            }

            throw new ZipException(string.Format("UltimateZip does not support {0} checksum type.",
              type));
        }
        #endregion


        #endregion

        #region Unsupported operations

        #region GetStreamForWritingSync((FileInfoBase file, long offset, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// protected internal <see cref="FileSystem.GetStreamForWriting(FileInfoBase)"/> method
        /// should be provided in this method.
        /// </summary>
        protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region GetStreamForReadingSync((FileInfoBase file, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// protected internal <see cref="FileSystem.GetStreamForReading(FileInfoBase)"/> method
        /// should be provided in this method.
        /// </summary>
        protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion

        #region Supported Features
        /// <summary>
        /// Used to retrieve the information about whether a file system supports various optional
        /// features for files and directories, such as creating, deleting and renaming directories,
        /// deleting and creating files or reading files by chunks.
        /// </summary>
        /// <returns>
        /// FileSystemFeatures object indicating features supported by a file system for correspondent
        /// files or directories.
        /// </returns>
        public override FileSystemFeatures FileSystemFeatures
        {
            get
            {
                return
                    FileSystemFeatures.CreateDirectory |
                    FileSystemFeatures.TransferFile;
            }
        }

        #endregion

        #region Clone()
        /// <summary>
        /// Makes a new instance of the same file system and sets up initial connection.
        /// </summary>
        /// <returns>
        /// A new FileSystem instance used in the Clone method.
        /// </returns>
        protected internal override FileSystem Clone()
        {
            // Every entry is written to one sequential stream, so parallel transfers on cloned
            // instances are refused.
            throw new NotSupportedException("RealTimeZip file system does not support multi-threading file transfer");
        }
        #endregion

        #region Utils
        internal string FixPath(string name)
        {
            return ArchiverBase.FixPath(name, currentDirectoryName);
        }
        #endregion

        #region CreateDirectory

        #region CreateDirectory(string path)
        /// <summary>
        /// Creates all subdirectories in the specified full path,
        /// if they does not exist already.
        /// </summary>
        /// <returns>Full path created.</returns>
        public override string CreateDirectory(string path)
        {
            ValidateSyncMethodAllowed("CreateDirectory");
            ValidateArchiveOpened();

            FileSystemPath.ValidateLocalPath(path, "path");

            // "." and ".." are refused, because they would not name a new directory.
            if (path == "." || path == "..")
            {
                throw new ArgumentException("Illegal characters in path.", "path");
            }

            if (DirectoryExistsSync(path, asyncOp))
            {
                throw new FileSystemItemAlreadyExistsException(this, path, false);
            }

            return CreateDirectorySync(path, null, asyncOp);
        }
        #endregion

        #region CreateDirectorySync(string path, ProgressFileItem progressItem, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.CreateDirectory(string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override string CreateDirectorySync(string path, ProgressFileItem progressItem, AsyncOperation asyncOp)
        {
            path = FixPath(path);
            // The root already exists, so nothing is added for it.
            if ((path.Length == 1) && (path[0] == '/'))
            {
                return null;
            }

            DateTime now = DateTime.Now;

            FileInfoBase sourceFile = (progressItem != null) ? progressItem.SourceFileInfo : null;
            ArchiveItem fileInfo = new ArchiveItem(this);

            // Source times that are missing or equal to MinValue are replaced with the current
            // time.
            fileInfo.creationTime = ((sourceFile != null) && (sourceFile.CreationTime != DateTime.MinValue)) ? sourceFile.CreationTime : now;
            fileInfo.SetLastWriteTime(((sourceFile != null) && (sourceFile.LastWriteTime != DateTime.MinValue)) ? sourceFile.LastWriteTime : now);
            fileInfo.lastAccessTime = ((sourceFile != null) && (sourceFile.LastAccessTime != DateTime.MinValue)) ? sourceFile.LastAccessTime : now;

            fileInfo.attributes = FileAttributes.Directory;
            fileInfo.UpdateFullName(path);
            fileInfo.fileSize = 0;

            ZipFileHeader fileHeader = new ZipFileHeader();
            // The directory entry is added now, but its data is only written when Close writes the
            // central directory.
            archive.Directory.AddFile(fileHeader);

            AssignFileHeaderProp(fileHeader);
            fileHeader.SetFromFileInfo(fileInfo, storeFileTime);

            fileHeader.Operation = FileOperation.InDirWithSize;

            return path;
        }
        #endregion

        #endregion

        #region DeleteFile/Directory

        #region DeleteFile(string filePath)

        #region DeleteFileSync(string filePath, ProgressFileItem item, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.DeleteFile(string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override void DeleteFileSync(string filePath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "DeleteFile"));
        }
        #endregion

        #endregion

        #region DeleteDirectory(string path)

        #region DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.DeleteDirectory(string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "DeleteDirectory"));
        }
        #endregion

        #endregion

        #endregion

        #region ProcessException
        /// <summary>
        /// Creates new exception if necessary to process original exception thrown in underlying
        /// file system.
        /// </summary>
        /// <param name="x">An Exception object to be processed.</param>
        /// <returns>The same object that was passed in the parameter.</returns>
        protected internal override Exception ProcessException(Exception x)
        {
            return x;
        }

        #endregion

        #region DirectoryExists(string directoryPath)

        /// <summary>
        /// Determines whether the specified directory exists in the archive.
        /// </summary>
        /// <param name="directoryPath">Path of the directory.</param>
        /// <returns><c>true</c> if the directory exists; otherwise, <c>false</c>.</returns>
        public override bool DirectoryExists(string directoryPath)
        {
            ValidateSyncMethodAllowed("DirectoryExists");
            ValidatePath(directoryPath, "directoryPath");

            return DirectoryExistsSync(directoryPath, asyncOp);
        }

        #region DirectoryExistsSync(string path, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.DirectoryExists(string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
        {
            // A single slash or backslash means the root, which always exists.
            if (path.Length == 1)
            {
                if ((path[0] == '\\') || (path[0] == '/'))
                {
                    return true;
                }
            }

            return archive.Directory.FindDirectory(FixPath(path));
        }
        #endregion

        #endregion

        #region FileExists(string filePath)

        /// <summary>
        /// Determines whether the specified file exists in the archive.
        /// </summary>
        /// <param name="filePath">Path of the file.</param>
        /// <returns><c>true</c> if the file exists; otherwise, <c>false</c>.</returns>
        public override bool FileExists(string filePath)
        {
            ValidateSyncMethodAllowed("FileExists");
            ValidatePath(filePath, "filePath");

            return FileExistsSync(filePath, asyncOp);
        }

        #region FileExistsSync(string filePath, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.FileExists(string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
        {
            ZipHeaderBase fileHeader = archive.Directory.FindFile(FixPath(filePath));

            // Directory entries are headers too, so they are excluded here.
            return (fileHeader != null) && !fileHeader.IsDirectory();
        }
        #endregion

        #endregion

        #region ListAll(string[] searchPatterns)

        #region ListAll()
        /// <summary>
        /// Returns the all files in all subdirectories in the archive.
        /// </summary>
        public ArchiveItemCollection ListAll()
        {
            return ListAll((SearchCondition)null);
        }
        #endregion

        #region ListAll(string searchPattern)
        /// <summary>
        /// Returns the file system items in all subdirectories in the archive.
        /// </summary>
        /// <param name="searchPattern">The search filter.</param>
        public ArchiveItemCollection ListAll(string searchPattern)
        {
            return ListAll(new NameSearchCondition(searchPattern));
        }
        #endregion

        #region ListAll(SearchCondition searchCondition)
        /// <summary>
        /// Returns the file system items in all subdirectories in the archive.
        /// </summary>
        /// <param name="searchCondition">The search condition.</param>
        public ArchiveItemCollection ListAll(SearchCondition searchCondition)
        {
            ValidateSyncMethodAllowed("ListAll");

            int i = 0;
            ArchiveItemCollection result = new ArchiveItemCollection();
            for (; i < archive.Directory.Count; i++)
            {
                ZipFileHeader fileHeader = (ZipFileHeader)archive.Directory[i];
                ArchiveItem item = fileHeader.ToFileInfo(this, null);
                // Entries with empty names are left out.
                if (item.Name.Length > 0)
                {
                    // Matching is case-sensitive and is done against the root path.
                    if ((searchCondition == null) || (searchCondition.Matches(item, "/", MatchOptions.CaseSensitive) == MatchResult.Matched))
                    {
                        result.Add(item);
                    }
                }
            }

            return result;
        }
        #endregion

        #region ListDirectorySync (string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.ListDirectory()"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags,
            AsyncOperation asyncOp)
        {
            string MaskedPath = path;
            path = FixPath(path);
            bool ignoreCaseInName, ignoreCaseInPath;

            ArchiveItemCollection result = archive.Directory.ListDirectory(this, path, MaskedPath,
                basePath, searchCondition, flags, out ignoreCaseInName, out ignoreCaseInPath);

            return result;
        }
        #endregion

        #region ListNameSync (string path, SearchCondition searchCondition, AsyncOperation asyncOp)
        /// <summary>
        /// When overridden in derived class, the exact implementation of the
        /// <see cref="FileSystem.ListFileNames(string)"/> method should be
        /// provided in this method.
        /// </summary>
        protected internal override string[] ListNameSync(string path, SearchCondition searchCondition, AsyncOperation asyncOp)
        {
            ArchiveItemCollection items = (ArchiveItemCollection)ListDirectorySync(path, path, searchCondition, ListDirFlags.Default, asyncOp);

            List<string> result = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                ArchiveItem fileInfo = items[i];
                result.Add(fileInfo.Name);
            }

            return result.ToArray();
        }
        #endregion
        #endregion

        #region TransferDataFromFileToFileSync

        #region TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp)
        /// <summary>
        /// Compresses data read from the source stream into the archive.
        /// </summary>
        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp)
        {
            ValidateArchiveOpened();

            // The archive is written forward only, so appending at an offset is not supported.
            if (currentProgressFileItem.DestinationOffset > 0)
            {
                throw new FileSystemNotSupportedException(
                    string.Format("The '{0}' operation is not supported.", "Seek"));
            }

            FileInfoBase fileItem = currentProgressFileItem.DestinationFileInfo;
            FileInfoBase sourceFile = currentProgressFileItem.SourceFileInfo;

            string archiveItemName = null;
            switch (PathStoringMode)
            {
                case ZipPathStoringMode.NoPath:
                    archiveItemName = fileItem.Name;
                    break;
                // In FullPath mode a drive prefix such as "C:/" is removed. "C:/dir/a.txt" becomes
                // "dir/a.txt". Paths of 4 characters or fewer keep their prefix.
                case ZipPathStoringMode.FullPath:
                    archiveItemName = sourceFile.FullName.Replace('\\', '/');
                    if ((archiveItemName.Length > 4) && (archiveItemName[1] == ':'))
                    {
                        if ((archiveItemName[2] == '\\') || (archiveItemName[2] == '/'))
                        {
                            archiveItemName = archiveItemName.Substring(3);
                        }
                    }
                    break;
                case ZipPathStoringMode.RelativePath:
                    archiveItemName = fileItem.FullName;
                    break;
                default:
                    // In any other mode, colons are replaced so the drive letter becomes part of
                    // the name. "C:/a.txt" becomes "C_/a.txt".
                    archiveItemName = sourceFile.FullName.Replace('\\', '/').Replace(':', '_');
                    break;
            }

            if (archiveItemName == null)
            {
                throw new ArgumentNullException("archiveItemName");
            }

            if (compressedStream == null)
            {
                throw new ZipException("CompressedStream not specified.", ZipExceptionStatus.InvalidOperation);
            }

            // Compress file.
            string currentFileItemComment = (string)currentProgressFileItem.Tag;
            if (currentFileItemComment == null)
            {
                currentFileItemComment = string.Empty;
            }
            ZipFileHeader currentDirItem = CreateFileHeader(sourceFile, archiveItemName, source, currentFileItemComment);
            // cancel is cleared only after CreateFileHeader, so a duplicate name still throws. A
            // cancel left over from an earlier file does not stop this one.
            cancel = false;
            if (currentDirItem != null)
            {
                bool compressResult = StoreInArchiveDirectory(currentProgressFileItem, currentDirItem);
                if (!compressResult)
                {
                    archive.Directory.RemoveFile(currentDirItem);
                }
                // A failure throws only if it was not caused by a cancel. A cancelled entry
                // returns normally with the progress item's length.
                if (!compressResult && !cancel)
                {
                    throw new ZipException(string.Format("Error occurs during saving file stream to '{0}' in the archive.", archiveItemName));
                }
                return currentProgressFileItem.Length;
            }

            return -1;
        }
        #endregion

        #region TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem progressFileItem, Stream output, AsyncOperation asyncOp)
        /// <summary>
        /// Extracts the current archive item to the output stream.
        /// </summary>
        protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem progressFileItem, Stream output,
            AsyncOperation asyncOp)
        {
            ValidateArchiveOpened();

            if (progressFileItem.SourceOffset > 0)
            {
                throw new FileSystemNotSupportedException(
                    string.Format("The '{0}' operation is not supported.", "Seek"));
            }

            if (currentFileHeader == null)
            {
                throw new ZipException(
                    "Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
            }

            // A failed extraction is reported as a checksum error, even when the cause was a
            // failed decompression or a rejected password.
            if (!ExtractCurrentFile(progressFileItem, compressedStream, output, currentFileHeader) && !cancel)
            {
                throw new ZipException("Invalid checksum. The archive is damaged.",
                    ZipExceptionStatus.InvalidOperation);
            }

            if (!cancel)
            {
                return currentFileHeader.UncompressedSize;
            }

            // -1 means the extraction was cancelled.
            return -1;
        }
        #endregion

        #endregion

        #endregion //File System Operations
    }
}
