using ComponentPro.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ComponentPro;
using ComponentPro.Zip;
namespace ComponentPro.Compression
{
    public partial class RealTimeZip : FileSystem
    {
        #region data member variables
        private const int EncryptionFlagBit = 0;
        private const int DataDescriptorFlagBit = 3;
        private const int Utf8FlagBit = 11;
        private const uint LocalFileHeaderSignature = 0x04034b50;
        private const uint CentralDirEntrySignature = 0x02014b50;

        private Stream compressedStream;
        private readonly int codePage;
        private Byte[] overreadBuffer;
        private uint decompressedCrc32;
        private ZipEntry decompressingItem;

        /// <summary>
        /// The decompressed stream for extraction.
        /// </summary>
        private Stream extractStream;
        private int itemCount;

        /// <summary>
        /// The item header found by FindNextItemHeader; ExtractFile extracts this item.
        /// </summary>
        private ZipEntry currentExtractFileHeader;

        private ArchiveItem currentExtractFileHeaderForUser;

        // Flag, that allows to cancel all tasks.
        private bool cancel;
        private string comment;

        private ZipCentralDirectory centralDirectoryStructure;
        private bool opened;

        private long absolutePosition;
        private Zip64Mode zip64;
        private CompressionLevel zipLevel;
        private bool writingMode;
        private EncryptionAlgorithm encryption;
        private ushort compMethod;
        private string archivePassword;
        private AsyncOperation asyncOperation;
        private string currentDirectory;
        private bool useUnicodeFileNameExtraField;
        private bool storeFileTime = true;

        /// <summary>
        /// Path storing mode
        /// </summary>
        private ZipPathStoringMode pathStoringMode = ZipPathStoringMode.RelativePath;
        #endregion

        #region Initialization.
        public RealTimeZip() : this(null)
        {
        }

        public RealTimeZip(Stream stream)
        {
            comment = string.Empty;
            zipLevel = CompressionLevel.Low;

            CompressionMethod = CompressionMethod.Deflate;
            EncryptionAlgorithm = EncryptionAlgorithm.None;
            archivePassword = string.Empty;
            UseUnicodeFileNameExtraField = false;
            UseZip64 = false;

            compressedStream = stream;
            centralDirectoryStructure = null;
            opened = false;

            codePage = ArchiverBase.DefaultOemCodePage;
            zip64 = Zip64Mode.Disabled;
            UseUnicodeFileNameExtraField = false;
        }
        #endregion

        #region Structure and methods to open/close archive.
        public string Comment
        {
            get { return comment; }
            set
            {
                comment = string.IsNullOrEmpty(value) ? string.Empty : value;
                if (centralDirectoryStructure != null)
                {
                    centralDirectoryStructure.Comment = comment;
                }
            }
        }
        /// <summary>
        /// Gets or sets the compression level of the real-time Zip archiver.
        /// </summary>
        public CompressionLevel CompressionLevel
        {
            get { return zipLevel; }
            set { zipLevel = value; }
        }

        /// <summary>
        /// Gets or sets the compression method of the real-time Zip archiver.
        /// </summary>
        public CompressionMethod CompressionMethod
        {
            get { return (CompressionMethod)compMethod; }
            set
            {
                // Compression method 0 cannot be chosen here, but empty items are still stored
                // with method 0 when written.
                if ((ushort)value == 0)
                    throw new ArgumentException("Compression method cannot be None.", "value");
                compMethod = (ushort)value;
            }
        }

        /// <summary>
        /// Gets or sets the encryption algorithm of the real-time Zip archiver. PkzipClassic is not supported.
        /// </summary>
        public EncryptionAlgorithm EncryptionAlgorithm
        {
            get { return encryption; }
            set 
            {
                // Only the AES algorithms and None are accepted. Other values throw.
                if (value == EncryptionAlgorithm.PkzipClassic || value == EncryptionAlgorithm.Unknown)
                    throw new ArgumentException(string.Format("RealTimeZip does not support '{0}' encryptional gorithm.", value.ToString()), "value");
                encryption = value;
            }
        }

        /// <summary>
        /// Gets or sets the archive password.
        /// </summary>
        public string Password
        {
            get
            {
                return archivePassword;
            }
            set
            {
                // Null or empty clears the password, which makes new items unencrypted. A
                // non-empty password also switches the algorithm to Aes128.
                if (string.IsNullOrEmpty(value))
                {
                    archivePassword = string.Empty;
                    return;
                }
                archivePassword = value;
                encryption = EncryptionAlgorithm.Aes128;
            }
        }

        /// <summary>
        /// If true, the file name of each item is also stored in a Unicode extra field.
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

        /// <summary>
        /// Gets or sets a value specifying if to store file time into archive item.
        /// </summary>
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

        /// <summary>
        /// Gets or sets a value indicating storing mode of file path to archive.
        /// </summary>
        public ZipPathStoringMode PathStoringMode
        {
            get
            {
                return pathStoringMode;
            }
            set
            {
                pathStoringMode = value;
            }
        }

        /// <summary>
        /// If true, allow to store files greater then 4 GB and archive greater then 4 GB. Default is false.
        /// </summary>
        public bool UseZip64
        {
            // Only Always and Disabled can be set here. Zip64 is either forced on every item or
            // refused.
            get { return zip64 == Zip64Mode.Always; }
            set { zip64 = value ? Zip64Mode.Always : Zip64Mode.Disabled; }
        }

        /// <summary>
        /// Gets or sets a stream for direct archiving.
        /// </summary>
        public Stream CompressedStream
        {
            get { return compressedStream; }
            set { compressedStream = value; }
        }

        public virtual bool Opened
        {
            get { return opened; }
        }

        internal UInt32 CentralDirEndSignature
        {
            get { return 0x06054b50; }
        }

        /// <summary>
        /// In writing mode, the stream must be positioned where the archive should start, since
        /// offsets are counted from 0 by absolutePosition.
        /// </summary>
        public void Open(Stream stream, bool createArchive)
        {
            if (stream != null)
            {
                compressedStream = stream;
            }
            if (compressedStream == null)
            {
                new ZipException("CompressedStream not specified.", ZipExceptionStatus.InvalidOperation);
            }
            centralDirectoryStructure = new ZipCentralDirectory(this);
            centralDirectoryStructure.Comment = comment;
            centralDirectoryStructure.CodePage = ArchiverBase.DefaultOemCodePage;
            opened = true;
            absolutePosition = 0;
            writingMode = createArchive;
            currentDirectory = "/";
        }

        public void Open(bool createArchive)
        {
            Open(compressedStream, createArchive);
        }

        /// <summary>
        /// In writing mode, the central directory is built in memory and appended at
        /// absolutePosition. Closing in reading mode writes nothing. The structure is cleared in
        /// both cases.
        /// </summary>
        public void Close()
        {
            if (!opened)
            {
                centralDirectoryStructure = null;
            }
            else
            {
                opened = false;
                if (compressedStream != null && writingMode)
                {
                    MemoryStream centralDirectory = new MemoryStream();
                    centralDirectoryStructure.Write(centralDirectory, ref absolutePosition);
                    WriteData(centralDirectory.ToArray(), 0, (int)centralDirectory.Length, compressedStream);
                }
            }
            centralDirectoryStructure = null;
        }

        internal void CheckOpened()
        {
            if (!opened)
            {
                throw new ZipException("The archive is not opened.", ZipExceptionStatus.InvalidOperation);
            }
        }

        private void CheckWritingMode(string operation)
        {
            if (!writingMode)
            {
                throw new ZipException(string.Format("RealTimeZip does not support '{0}' operation in {1} mode.", operation, "decompression"), ZipExceptionStatus.InvalidOperation);
            }
        }

        private void CheckReadingMode(string operation)
        {
            if (writingMode)
            {
                throw new ZipException(string.Format("RealTimeZip does not support '{0}' operation in {1} mode.", operation, "compression"), ZipExceptionStatus.InvalidOperation);
            }
        }

        protected internal AsyncOperation AsyncOperation
        {
            get { return asyncOperation; }
            set { asyncOperation = value; }
        }
        #endregion

        #region Async methods code.
        private static object ExecuteAsyncMethod(object instance, AsyncOperation asyncOp, int methodId, params object[] args)
        {
            RealTimeZip zip = (RealTimeZip)instance;
            switch ((AsyncMethod)methodId)
            {
                case AsyncMethod.Close:
                    zip.Close();
                    return null;
                case AsyncMethod.AddFile:
                    return zip.AddFile((string)args[0], (string)args[1], (string)args[2]);
                case AsyncMethod.AddStream:
                    return zip.AddFile((Stream)args[0], (string)args[1], (string)args[2]);
                case AsyncMethod.AddFiles:
                    return zip.AddFiles((FileSystem)args[0], (string)args[1], (bool)args[2], (IEnumerable)args[3], (string)args[4], (TransferOptions)args[5]);
                default:
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "RealTimeZip"));
            }
        }

        private enum AsyncMethod
        {
            Close,
            AddFile,
            AddStream,
            AddFiles
        }

        #region CloseAsync and CloseCompleted
        public event AsyncCompletedEventHandler CloseCompleted;

        protected virtual void OnCloseCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (CloseCompleted != null)
            {
                CloseCompleted(sender, e);
            }
        }

        public Task CloseAsync(object userState = null)
        {
            return CloseAsync(new AsyncCompletedEventHandler(OnCloseCompleted), userState);
        }
        #endregion

        #region AddFileAsync.
        public event ExtendedAsyncCompletedEventHandler<long> AddFileCompleted;

        protected virtual void OnAddFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            if(AddFileCompleted != null)
            {
                AddFileCompleted(sender, e);
            }
        }

        public Task<long> AddFileAsync(string localFilePath, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return AddFileAsync(localFilePath, archiveItemName, null, callback, userState);
        }

        public Task<long> AddFileAsync(string localFilePath, string archiveItemName, object userState = null)
        {
            return AddFileAsync(localFilePath, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(OnAddFileCompleted), userState);
        }

        public Task<long> AddFileAsync(string localFilePath, string archiveItemName, string comment, object userState = null)
        {
            return AddFileAsync(localFilePath, archiveItemName, comment, new ExtendedAsyncCompletedEventHandler<long>(OnAddFileCompleted), userState);
        }

        public Task<long> AddFileAsync(Stream sourceStream, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return AddFileAsync(sourceStream, archiveItemName, null, callback, userState);
        }

        public Task<long> AddFileAsync(Stream sourceStream, string archiveItemName, object userState = null)
        {
            return AddFileAsync(sourceStream, archiveItemName, new ExtendedAsyncCompletedEventHandler<long>(OnAddFileCompleted), userState);
        }

        public Task<long> AddFileAsync(Stream sourceStream, string archiveItemName, string comment, object userState = null)
        {
            return AddFileAsync(sourceStream, archiveItemName, comment, new ExtendedAsyncCompletedEventHandler<long>(OnAddFileCompleted), userState);
        }
        #endregion

        #region ExtractFileAsync and ExtractFileCompleted.
        public event ExtendedAsyncCompletedEventHandler<long> ExtractFileCompleted;

        protected virtual void OnExtractFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            if (ExtractFileCompleted != null)
            {
                ExtractFileCompleted(sender, e);
            }
        }

        public Task<long> ExtractFileAsync(string outputFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            CheckOpened();
            if (currentExtractFileHeader == null)
            {
                throw new ZipException("Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
            }
            else
            {
                return base.CopyToAsync(currentExtractFileHeaderForUser, new DiskFileSystem(), outputFile, callback, userState);
            }
        }

        public Task<long> ExtractFileAsync(string outputFile, object userState = null)
        {
            return ExtractFileAsync(outputFile, new ExtendedAsyncCompletedEventHandler<long>(OnExtractFileCompleted), userState);
        }

        public Task<long> ExtractFileAsync(Stream destinationStream, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            CheckOpened();
            if (destinationStream == null)
            {
                throw new ArgumentNullException("destinationStream");
            }
            if (currentExtractFileHeader == null)
            {
                throw new ZipException("Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
            }
            return base.CopyToAsync(currentExtractFileHeaderForUser, -1, destinationStream, 0, 0, callback, userState);
        }

        public Task<long> ExtractFileAsync(Stream destinationStream, object userState = null)
        {
            return ExtractFileAsync(destinationStream, new ExtendedAsyncCompletedEventHandler<long>(OnExtractFileCompleted), userState);
        }
        #endregion

        public event EventHandler<PasswordNeededEventArgs> PasswordNeeded;

        public event EventHandler<RealTimeZipErrorEventArgs> Error;

        /// <summary>
        /// Sets the flag checked between writes so the item in progress stops at the next step.
        /// </summary>
        public override bool Cancel(object userState)
        {
            cancel = true;
            return base.Cancel(userState);
        }
        #endregion

        #region Sync methods code.
        /// <summary>
        /// Adds all of the files and folders in a directory to the archive. Files and folders are added recursively.
        /// </summary>
        /// <param name="sourceFileSystem">The file system being added.</param>
        /// <param name="sourceDirectoryPath">The path of the added directory.</param>
        /// <param name="includeBaseDirectory">If True, the contents of the specified directory plus the included directory, itself, is stored in the archive; otherwise, just the contents of the specified directory are stored in the archive.</param>
        /// <param name="sourceFilesToAdd">The list of files to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        public FileSystemTransferStatistics AddFiles(FileSystem sourceFileSystem, string sourceDirectoryPath,
            bool includeBaseDirectory, IEnumerable sourceFilesToAdd,
            string archiveDirectoryPath, TransferOptions options)
        {
            CheckOpened();

            return FileSystem.TransferFiles(sourceFileSystem, sourceDirectoryPath, includeBaseDirectory, sourceFilesToAdd, this, archiveDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Adds all of the files and folders in a local directory to the archive. Files and folders are added recursively.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="includeBaseDirectory">If True, the contents of the specified directory plus the included directory, itself, is stored in the archive; otherwise, just the contents of the specified directory are stored in the archive.</param>
        /// <param name="sourceFilesToAdd">The list of files to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            CheckOpened();
            DiskFileSystem srcFileSystem = new DiskFileSystem();

            return FileSystem.TransferFiles(srcFileSystem, localDirectoryPath, includeBaseDirectory, sourceFilesToAdd, this, archiveDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Adds all of the specified files to the archive.
        /// </summary>
        /// <param name="sourceFilesToAdd">The list of files to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sourceFilesToAdd"/> is null or Empty.</exception>
        public FileSystemTransferStatistics AddFiles(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options)
        {
            return AddFiles(null, false, sourceFilesToAdd, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Adds all of the files and folders in a search file list to the archive, using default transfer options.
        /// </summary>
        /// <param name="fileList">The file list to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fileList"/> is null.</exception>
        public FileSystemTransferStatistics AddFiles(SearchFileList fileList, string archiveDirectoryPath)
        {
            return AddFiles(fileList, archiveDirectoryPath, new TransferOptions());
        }

        /// <summary>
        /// Adds all of the files and folders in a search file list to the archive.
        /// </summary>
        /// <param name="fileList">The file list to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fileList"/> is null.</exception>
        public FileSystemTransferStatistics AddFiles(SearchFileList fileList, string archiveDirectoryPath, TransferOptions options)
        {
            CheckOpened();
            DiskFileSystem srcFileSystem = new DiskFileSystem();

            return FileSystem.TransferFiles(srcFileSystem, null, false, fileList, this, archiveDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Copies all of the files in a local directory to an archive directory, overwriting file if exist.
        /// If local file have same timestamp with destination file, destination file skips.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">transfer options.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
            return AddFiles(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Copies all of the files in a local directory to an archive directory, overwriting file if exist.
        /// If local file have same timestamp with destination file, destination file skips.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="searchCondition">Defines search condition for file searching. If you specify the search condition, file name pattern is ignored.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.OverwriteOlderFiles);
            return AddFiles(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Copies all of the files in a local directory to an archive directory, overwriting file if exist.
        /// If local file have same timestamp with destination file, destination file skips.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="recursive">If true, method recursively process subdirectories.</param>
        /// <param name="fileExistsAction">File exist action.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        /// <exception cref="FileSystemArgumentException"><paramref name="localDirectoryPath"/> contains invalid characters.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="fileExistsAction"/> is invalid.</exception>
        /// <exception cref="FileSystemItemNotFoundException"><paramref name="localDirectoryPath"/> is not found.</exception>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath, bool recursive, FileOverwriteMode fileExistsAction)
        {
            TransferOptions options = new TransferOptions(true, recursive, OptionValue.Auto, null, fileExistsAction, SymlinksResolveAction.Follow);
            return AddFiles(localDirectoryPath, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Copies all of the files in a local directory to an archive directory recursively, overwriting file if exist.
        /// If local file have same timestamp with destination file, destination file skips.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        /// <exception cref="FileSystemArgumentException"><paramref name="localDirectoryPath"/> contains invalid characters.</exception>
        /// <exception cref="FileSystemItemNotFoundException"><paramref name="localDirectoryPath"/> is not found.</exception>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, string archiveDirectoryPath)
        {
            TransferOptions options = new TransferOptions(true, true, OptionValue.Auto, null, FileOverwriteMode.OverwriteOlderFiles, SymlinksResolveAction.Follow);
            bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
            return AddFiles(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Copies all of the files in a local directory to the current directory of the archive.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="recursive">If true, method recursively process subdirectories.</param>
        public FileSystemTransferStatistics AddFiles(string localDirectoryPath, bool recursive)
        {
            TransferOptions options = new TransferOptions();
            options.FileOverwriteMode = FileOverwriteMode.OverwriteOlderFiles;
            options.Recursive = recursive;
            bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
            return AddFiles(localDirectoryPath, includeBaseDirectory, null, currentDirectory, options);
        }

        public FileSystemTransferStatistics AddFiles(string localDirectoryPath)
        {
            return AddFiles(localDirectoryPath, currentDirectory);
        }


        /// <summary>
        /// Add an directory to the archive, recursively or not.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="recursive">If true, method recursively process subdirectories.</param>
        public FileSystemTransferStatistics AddDirectory(string localDirectoryPath, bool recursive)
        {
            return AddDirectory(localDirectoryPath, currentDirectory, recursive, FileOverwriteMode.OverwriteOlderFiles);
        }

        /// <summary>
        /// Add an directory to the archive, recursively or not.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="recursive">If true, method recursively process subdirectories.</param>
        /// <param name="fileExistsAction">File exist action.</param>
        public FileSystemTransferStatistics AddDirectory(string localDirectoryPath, string archiveDirectoryPath, bool recursive, FileOverwriteMode fileExistsAction)
        {
            TransferOptions options = new TransferOptions();
            options.Recursive = recursive;
            options.FileOverwriteMode = fileExistsAction;
            return AddFiles(localDirectoryPath, true, null, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Add an directory to the archive overwriting files if exist, recursively.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">transfer options.</param>
        /// <exception cref="ArgumentNullException">Path can not be null.</exception>
        /// <exception cref="FileSystemArgumentException">File system path contains invalid path characters.</exception>
        /// <exception cref="FileSystemItemNotFoundException">Local directory not found.</exception>
        /// <exception cref="FileSystemSourceDestinationConflictException">Source and destination directories are the same. This exception is thrown when destination file system is the same as manager and at the same time source and destination directories are same.</exception>
        public FileSystemTransferStatistics AddDirectory(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options)
        {
            CheckOpened();
            FileSystem srcFileSystem = new DiskFileSystem();

            string baseDirectory, sourcePath;
            FileSystemPath.SplitPath(localDirectoryPath, srcFileSystem.DirectorySeparators, out baseDirectory, out sourcePath);

            return FileSystem.TransferFiles(srcFileSystem, baseDirectory, false, string.IsNullOrEmpty(sourcePath) ? null : new object[] { sourcePath }, this, archiveDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Add an directory to the archive overwriting files if exist, recursively or not.
        /// </summary>
        /// <param name="sourceFileSystem">File system of the source directory.</param>
        /// <param name="sourceDirectoryPath">The local directory path (source directory).</param>
        /// <param name="recursive">If true, method recursively process subdirectories.</param>
        /// <exception cref="ArgumentNullException">Path can not be null.</exception>
        /// <exception cref="FileSystemArgumentException">File system path contains invalid path characters.</exception>
        /// <exception cref="FileSystemItemNotFoundException">Local directory not found.</exception>
        /// <exception cref="FileSystemSourceDestinationConflictException">Source and destination directories are the same. This exception is thrown when destination file system is the same as manager and at the same time source and destination directories are same.</exception>
        public FileSystemTransferStatistics AddDirectory(FileSystem sourceFileSystem, string sourceDirectoryPath, bool recursive)
        {
            return AddDirectory(sourceFileSystem, sourceDirectoryPath, currentDirectory, recursive);
        }

        /// <summary>
        /// Add an directory to the archive overwriting files if exist, recursively or not.
        /// </summary>
        /// <param name="sourceFileSystem">File system of the source directory.</param>
        /// <param name="sourceDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="recursive">If true, method recursively process subdirectories.</param>
        /// <exception cref="ArgumentNullException">Path can not be null.</exception>
        /// <exception cref="FileSystemArgumentException">File system path contains invalid path characters.</exception>
        /// <exception cref="FileSystemItemNotFoundException">Local directory not found.</exception>
        /// <exception cref="FileSystemSourceDestinationConflictException">Source and destination directories are the same. This exception is thrown when destination file system is the same as manager and at the same time source and destination directories are same.</exception>
        public FileSystemTransferStatistics AddDirectory(FileSystem sourceFileSystem, string sourceDirectoryPath, string archiveDirectoryPath, bool recursive)
        {
            TransferOptions options = new TransferOptions(true, recursive, OptionValue.Auto, null, FileOverwriteMode.OverwriteOlderFiles, SymlinksResolveAction.Follow);
            return AddDirectory(sourceFileSystem, sourceDirectoryPath, archiveDirectoryPath, options);
        }

        /// <summary>
        /// Add an directory to the archive overwriting files if exist, recursively or not.
        /// </summary>
        /// <param name="sourceFileSystem">File system of the source directory.</param>
        /// <param name="sourceDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">transfer options.</param>
        /// <exception cref="ArgumentNullException">Path can not be null.</exception>
        /// <exception cref="FileSystemArgumentException">File system path contains invalid path characters.</exception>
        /// <exception cref="FileSystemItemNotFoundException">Local directory not found.</exception>
        /// <exception cref="FileSystemSourceDestinationConflictException">Source and destination directories are the same. This exception is thrown when destination file system is the same as manager and at the same time source and destination directories are same.</exception>
        public FileSystemTransferStatistics AddDirectory(FileSystem sourceFileSystem, string sourceDirectoryPath,
            string archiveDirectoryPath, TransferOptions options)
        {
            return AddFiles(sourceFileSystem, sourceDirectoryPath, true, null, archiveDirectoryPath, options);
        }

        public long AddFile(string localFilePath, string archiveItemName)
        {
            return AddFile(localFilePath, archiveItemName, string.Empty);
        }

        public long AddFile(string localFilePath, string archiveItemName, string comment)
        {
            CheckOpened();
            CheckWritingMode("AddFile");
            FileSystemPath.ValidateLocalPath(localFilePath, "localFilePath");
            ValidatePath(archiveItemName, "archiveItemName");
            ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(AsyncOperation, new DiskFileSystem(), new DiskFileSystem().GetItemInfo(localFilePath), localFilePath, null, 0L,
                this, null, archiveItemName, null, 0L, -1L);
            progressItem.Tag = comment;
            return CopyToSync(progressItem, AsyncOperation);
        }

        public long AddFile(Stream sourceStream, string archiveItemName)
        {
            return AddFile(sourceStream, archiveItemName, string.Empty);
        }

        public long AddFile(Stream sourceStream, string archiveItemName, string fileComment)
        {
            CheckOpened();
            CheckWritingMode("AddFile");
            ValidatePath(archiveItemName, "archiveItemName");
            if (sourceStream == null)
            {
                throw new ArgumentNullException("sourceStream");
            }
            ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(AsyncOperation, null, null, null, sourceStream, 0L,
                this, null, archiveItemName, null, 0L, -1L);
            progressItem.Tag = fileComment;
            // A stream source has no file system for CopyToSync to read from: the archive takes the stream itself.
            return TransferDataFromStreamToFileSync(progressItem, sourceStream, AsyncOperation);
        }

        public long ExtractFile(string outputFile)
        {
            CheckOpened();
            CheckReadingMode("ExtractFile");
            if (currentExtractFileHeader == null)
            {
                throw new ZipException("Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
            }
            return CopyToSync(FileSystemTransferStatistics.CreateStreamItem(AsyncOperation, this, currentExtractFileHeaderForUser, null, null, 0L,
                new DiskFileSystem(), null, outputFile, null, 0L, -1L), AsyncOperation);
        }

        public long ExtractFile(Stream destinationStream)
        {
            CheckOpened();
            CheckReadingMode("ExtractFile");
            if (destinationStream == null)
            {
                throw new ArgumentNullException("destinationStream");
            }
            if (currentExtractFileHeader == null)
            {
                throw new ZipException("Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
            }
            // A stream destination has no file system for CopyToSync to write to: the archive writes the stream itself.
            return TransferDataFromFileToStreamSync(false, FileSystemTransferStatistics.CreateStreamItem(AsyncOperation, this, currentExtractFileHeaderForUser, null, null, 0L,
                null, null, null, destinationStream, 0L, -1L), destinationStream, AsyncOperation);
        }

        /// <summary>
        /// Reads the next item header from the compressed stream.
        /// </summary>
        public ArchiveItem FindNextItemHeader()
        {
            CheckOpened();
            MemoryStream headerStream = ReadFromCompressedStream(ZipEntry.GetLocalHeaderEntryFixedLength(), true);
            uint signature = new BinaryReader(headerStream).ReadUInt32();
            if (signature != LocalFileHeaderSignature && signature != CentralDirEntrySignature)
            {
                throw new ZipException(string.Format("File header signature invalid '{0}'.", signature));
            }

            if (LocalFileHeaderSignature == signature)
            {
                ZipEntry header = new ZipEntry();
                byte[] headerBytes = headerStream.ToArray();
                header.GetLocalHeaderData(headerBytes, 0u);
                ushort length = header.NameLengthToRead;
                ArchiveItem result;
                if (length > 0)
                {
                    byte[] nameBytes = new byte[length];
                    ReadFromCompressedStream(length, true).Read(nameBytes, 0, length);
                    header.Name = header.DecodeBit(Utf8FlagBit)
                        ? ZipUtil.DecodeString(Encoding.UTF8, nameBytes)
                        : ZipUtil.DecodeString(Encoding.GetEncoding(codePage), nameBytes);
                }
                else
                {
                    header.Name = string.Empty;
                }
                // Backslashes become slashes so that names are compared the same way whatever tool
                // wrote them.
                header.Name = header.Name.Replace('\\', '/');

                length = header.ExtraFieldsLenRead;
                // The extra fields and descriptor of a directory entry are read and thrown away to
                // move the stream past it.
                if (header.IsDirectory())
                {
                    ReadFromCompressedStream(length, true);
                    if (header.DecodeBit(DataDescriptorFlagBit))
                    {
                        ReadItemDataDescriptor(header);
                    }
                    result = FindNextItemHeader();
                }
                else
                {
                    MemoryStream extraFields = ReadFromCompressedStream(length, true);
                    header.ReadExtraFields(extraFields, length);
                    header.EncryptionAlgorithm = EncryptorFactory.GetAlgorithm(header);
                    // This header stays the target of ExtractFile and ExtractFileAsync until the
                    // next call.
                    currentExtractFileHeader = header;
                    result = header.AsArchiveItem(this, null);
                    currentExtractFileHeaderForUser = result;
                    itemCount++;
                }
                return result;
            }
            return null;
        }

        public ArchiveItemCollection ListAll()
        {
            return ListAll((SearchCondition)null);
        }

        public ArchiveItemCollection ListAll(string searchPattern)
        {
            return ListAll(new NameSearchCondition(searchPattern));
        }

        /// <summary>
        /// Works only in writing mode, because only the items added in this session are known.
        /// Items with an empty name are left out.
        /// </summary>
        public ArchiveItemCollection ListAll(SearchCondition searchCondition)
        {
            CheckWritingMode("ListAll");
            int index = 0;
            ArchiveItemCollection items = new ArchiveItemCollection();
            for (; index < centralDirectoryStructure.Entries.Count; index++)
            {
                ArchiveItem item = ((ZipEntry)centralDirectoryStructure.Entries[index]).AsArchiveItem(this, null);
                if (item.Name.Length > 0)
                {
                    if (searchCondition == null || searchCondition.Matches(item, "/", MatchOptions.CheckFileType) == MatchResult.Yes)
                    {
                        items.Add(item);
                    }
                }
            }
            return items;
        }
        #endregion

        #region AddFilesAsync.
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Occurs after a AddFilesAsync call has been completed.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> AddFilesCompleted;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnAddFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            if (AddFilesCompleted != null)
            {
                AddFilesCompleted(sender, e);
            }
        }

        /// <summary>
        /// Adds all of the files and folders in a directory to the archive. Files and folders are added recursively.
        /// </summary>
        /// <param name="sourceFileSystem">The file system being added.</param>
        /// <param name="sourceDirectoryPath">The path of the added directory.</param>
        /// <param name="includeBaseDirectory">If True, the contents of the specified directory plus the included directory, itself, is stored in the archive; otherwise, just the contents of the specified directory are stored in the archive.</param>
        /// <param name="sourceFilesToAdd">The list of files to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        /// <param name="callback">The callback to call when the method has completed.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath,
            bool includeBaseDirectory, IEnumerable sourceFilesToAdd, string archiveDirectoryPath,  TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
             return AddFilesCommonAsync(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", includeBaseDirectory, sourceFilesToAdd, null,
                archiveDirectoryPath,
                options, callback, userState);
        }

        /// <summary>
        /// Adds all of the files and folders in a directory to the archive. Files and folders are added recursively.
        /// </summary>
        /// <param name="sourceFileSystem">The file system being added.</param>
        /// <param name="sourceDirectoryPath">The path of the added directory.</param>
        /// <param name="includeBaseDirectory">If True, the contents of the specified directory plus the included directory, itself, is stored in the archive; otherwise, just the contents of the specified directory are stored in the archive.</param>
        /// <param name="sourceFilesToAdd">The list of files to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath,
            bool includeBaseDirectory, IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options, object userState = null)
        {
            return AddFilesAsync(sourceFileSystem, sourceDirectoryPath, includeBaseDirectory, sourceFilesToAdd, archiveDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnAddFilesCompleted), userState);
        }

        /// <summary>
        /// Adds all of the files and folders in a directory to the archive. Files and folders are added recursively.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="includeBaseDirectory">If True, the contents of the specified directory plus the included directory, itself, is stored in the archive; otherwise, just the contents of the specified directory are stored in the archive.</param>
        /// <param name="sourceFilesToAdd">The list of files to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        /// <param name="callback">The callback to call when the method has completed.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd,
            string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            return AddFilesCommonAsync(new DiskFileSystem(), localDirectoryPath, "localDirectoryPath", includeBaseDirectory, sourceFilesToAdd,
               null, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Adds all of the files and folders in a directory to the archive. Files and folders are added recursively.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="includeBaseDirectory">If True, the contents of the specified directory plus the included directory, itself, is stored in the archive; otherwise, just the contents of the specified directory are stored in the archive.</param>
        /// <param name="sourceFilesToAdd">The list of files to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToAdd,
            string archiveDirectoryPath, TransferOptions options, object userState = null)
        {
            return AddFilesAsync(localDirectoryPath, includeBaseDirectory, sourceFilesToAdd, archiveDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnAddFilesCompleted), userState);
        }

        /// <summary>
        /// Adds all of the specified files to the archive.
        /// </summary>
        /// <param name="sourceFilesToAdd">The list of files to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        /// <param name="callback">The callback to call when the method has completed.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sourceFilesToAdd"/> is null or Empty.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            return AddFilesAsync(null, false, sourceFilesToAdd, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Adds all of the specified files to the archive.
        /// </summary>
        /// <param name="sourceFilesToAdd">The list of files to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        /// <param name="userState">The object this operation needs to refer back to. Usually, when an event is raised.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sourceFilesToAdd"/> is null or Empty.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(IEnumerable sourceFilesToAdd, string archiveDirectoryPath, TransferOptions options,
            object userState = null)
        {
            return AddFilesAsync(sourceFilesToAdd, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Adds all of the files and folders in a fileList to the archive. Files and folders are added recursively.
        /// </summary>
        /// <param name="fileList">The file list to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        /// <param name="callback">The callback to call when the method has completed.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fileList"/> is null.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(SearchFileList fileList, string archiveDirectoryPath, TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            return AddFilesCommonAsync(new DiskFileSystem(), null, "sourceDirectoryPath", false, null, fileList,
               archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Adds all of the files and folders in a fileList to the archive. Files and folders are added recursively.
        /// </summary>
        /// <param name="fileList">The file list to add.</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">Transfer options.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="fileList"/> is null.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(SearchFileList fileList, string archiveDirectoryPath, TransferOptions options,
            object userState = null)
        {
            return AddFilesAsync(fileList, archiveDirectoryPath, options, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Copies all of the files in a local directory to an archive directory, overwriting file if exist.
        /// If local file have same timestamp with destination file, destination file skips.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">transfer options.</param>
        /// <param name="callback">The callback to call when the method has completed.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
            return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Copies all of the files in a local directory to an archive directory, overwriting file if exist.
        /// If local file have same timestamp with destination file, destination file skips.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="options">transfer options.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, TransferOptions options,
            object userState = null)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, options,
                OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Copies all of the files in a local directory to an archive directory, overwriting file if exist.
        /// If local file have same timestamp with destination file, destination file skips.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="searchCondition">Defines search condition for file searching. If you specify the search condition, file name pattern is ignored.</param>
        /// <param name="callback">The callback to call when the method has completed.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.OverwriteOlderFiles);
            return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Copies all of the files in a local directory to an archive directory, overwriting file if exist.
        /// If local file have same timestamp with destination file, destination file skips.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="searchCondition">Defines search condition for file searching. If you specify the search condition, file name pattern is ignored.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, SearchCondition searchCondition,
            object userState = null)
        {
            return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, searchCondition,
                OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Copies all of the files in a local directory to an archive directory, overwriting file if exist.
        /// If local file have same timestamp with destination file, destination file skips.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="callback">The callback to call when the method has completed.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        /// <exception cref="FileSystemArgumentException"><paramref name="localDirectoryPath"/> contains invalid characters.</exception>
        /// <exception cref="FileSystemItemNotFoundException"><paramref name="localDirectoryPath"/> is not found.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            TransferOptions options = new TransferOptions(true, true, OptionValue.Auto, null, FileOverwriteMode.OverwriteOlderFiles, SymlinksResolveAction.Follow);
            bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);

            return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, archiveDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Copies all of the files in a local directory to an archive directory, overwriting file if exist.
        /// If local file have same timestamp with destination file, destination file skips.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="archiveDirectoryPath">The parent directory in the archive for the files and directory being added. Pass String.Empty or null for the archive root directory.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localDirectoryPath"/> is null or Empty.</exception>
        /// <exception cref="FileSystemArgumentException"><paramref name="localDirectoryPath"/> contains invalid characters.</exception>
        /// <exception cref="FileSystemItemNotFoundException"><paramref name="localDirectoryPath"/> is not found.</exception>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, string archiveDirectoryPath, object userState = null)
        {
           return AddFilesAsync(localDirectoryPath, archiveDirectoryPath, OnAddFilesCompleted, userState);
        }

        /// <summary>
        /// Copies all of the files in a local directory to the current directory of the archive.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="recursive">If true, method recursively process subdirectories.</param>
        /// <param name="callback">The callback to call when the method has completed.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            TransferOptions options = new TransferOptions();
            options.FileOverwriteMode = FileOverwriteMode.OverwriteOlderFiles;
            options.Recursive = recursive;
            bool includeBaseDirectory = DiskFileSystem.Default.TrimDirectoryPath(ref localDirectoryPath);
            return AddFilesAsync(localDirectoryPath, includeBaseDirectory, null, currentDirectory, options, callback, userState);
        }


        /// <summary>
        /// Copies all of the files in a local directory to the current directory of the archive.
        /// </summary>
        /// <param name="recursive">If true, method recursively process subdirectories.</param>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, bool recursive, object userState = null)
        {
            return AddFilesAsync(localDirectoryPath, recursive, OnAddFilesCompleted, userState);
        }


        /// <summary>
        /// Copies all of the files in a local directory to the current directory of the archive.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="callback">The callback to call when the method has completed.</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            return AddFilesAsync(localDirectoryPath, currentDirectory, callback, userState);
        }

        /// <summary>
        /// Copies all of the files in a local directory to the current directory of the archive.
        /// </summary>
        /// <param name="localDirectoryPath">The local directory path (source directory).</param>
        /// <param name="userState">This object will be passed back to the callback when the asynchronous operation is complete.</param>
        public Task<FileSystemTransferStatistics> AddFilesAsync(string localDirectoryPath, object userState = null)
        {
            return AddFilesAsync(localDirectoryPath, OnAddFilesCompleted, userState);
        }

        #endregion

        #region AddFile code.
        /// <summary>
        /// Registers a new central-directory entry for a file being added. A name that already
        /// exists throws FileAlreadyExists, because a forward-only archive cannot replace data
        /// already written.
        /// </summary>
        private ZipEntry AddFileCommon(FileInfoBase sFile, string systemFileName, Stream sourceStream, string comment)
        {
            ZipEntry si = (ZipEntry)centralDirectoryStructure.Entries.Find(systemFileName);
            if (null != si)
            {
                throw new ZipException(String.Format("File '{0}' already exists.", systemFileName), ZipExceptionStatus.FileAlreadyExists);
            }

            si = new ZipEntry();
            centralDirectoryStructure.Entries.Add(si);
            FillDirItemFields(si);

            si.Stream = sourceStream;
            si.StreamPosition = 0;
            // This provisional size from sourceStream.Length is replaced by the counted total
            // after compression. The stream must support Length.
            si.UncompressedSize = sourceStream.Length;
            si.ExternalAttributes = sFile.Attributes;

            UInt16 tmpTime, tmpDate;
            ZipUtil.ToDosDateTime(sFile.LastWriteTime, out tmpDate, out tmpTime);
            si.LastModificationDate = tmpDate;
            si.LastModificationTime = tmpTime;

            si.SystemFileName = systemFileName;

            si.Comment = comment;

            return si;
        }

        /// <summary>
        /// Reads sourceStream in blocks of bufferSize, updates the running CRC, compresses,
        /// optionally encrypts, and writes to archiveStream. firstByte is a byte already taken from
        /// the source, or -1 if none was. It returns true only if every byte read was also written.
        /// On return the item's sizes and final CRC are set.
        /// </summary>
        private bool CopyStreamAndEncrypt(ProgressFileItem currentProgressFileItem, bool isEncrypted, ZipEntry item,
            int bufferSize, Stream sourceStream, Stream archiveStream, int firstByte,
            ref long totalTransferredTotal,
            ref long totalCompressedTransferred, ref uint crc32
            )
        {
            if (item == null)
            {
                throw new ArgumentNullException("directoryItem");
            }

            if (sourceStream == null)
            {
                throw new ArgumentNullException("compressedStream");
            }

            if (archiveStream == null)
            {
                throw new ArgumentNullException("fileStream");
            }

            long cB;
            long compTotal = 0;
            long total = 0;

            byte[] writeBuf = new byte[bufferSize];
            // The output buffer is 10% larger than the input block, leaving room for data that
            // grows when compressed.
            byte[] writeBuf1 = new byte[(long)(1.1 * bufferSize)];

            CompressionEngine compressor = CompressionEngineFactory.Create((CompressionMethod)item.ActualCompressionMethod,
                item.CompressionMode, InitializationMode.a, true, currentProgressFileItem, false);

            EntryCipher encryptTransform = null;
            if (isEncrypted)
            {
                // For schemes that need pre-processing, the stored CRC is zero rather than the
                // data's CRC.
                if (EncryptorFactory.IsAes(item.EncryptionAlgorithm))
                {
                    item.CRC32 = 0;
                }
                encryptTransform = EncryptorFactory.Create(item.EncryptionAlgorithm, item);
                if (item.EncryptionAlgorithm == EncryptionAlgorithm.PkzipClassic)
                {
                    throw new ZipException(
                        String.Format("Unknown encryption method in file '{0}'.", item.SystemFileName),
                        ZipExceptionStatus.InvalidOperation
                        );
                }

                // Create encryption header and write it to output stream.
                encryptTransform.Initialize(EncryptMode.Encrypt, item);
                encryptTransform.SetPassword(item.Password);
                // The encryption header counts toward the item's compressed size, and so does the
                // footer below.
                totalCompressedTransferred += encryptTransform.GetHeaderSize();

                WriteData(encryptTransform.GetHeader(), 0, encryptTransform.GetHeaderSize(), archiveStream);
                if (cancel)
                {
                    return false;
                }
            }

            do
            {
                // The byte peeked by CopyItemDataToCompressedStream goes first, so no source byte
                // is lost.
                if (firstByte >= 0)
                {
                    cB = 1;
                    writeBuf[0] = (byte)firstByte;
                    cB = cB + sourceStream.Read(writeBuf, 1, bufferSize - 1);
                    firstByte = -1;
                }
                else
                    cB = sourceStream.Read(writeBuf, 0, bufferSize);

                if (cB == 0 && total == 0)
                    break;

                // The block is filled completely, because a short block is what signals the last
                // one to the compressor (cB != bufferSize) and ends the loop.
                while (bufferSize - cB > 0)
                {
                    int bytesRead = sourceStream.Read(writeBuf, (int)cB, (int)(bufferSize - cB));
                    if (bytesRead == 0)
                        break;

                    cB = cB + bytesRead;
                }
                total = total + cB;
                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(
                        AsyncOperation, TransferState.Copying, total, cB,
                        currentProgressFileItem));
                if (cancel)
                {
                    // When cancelled, the unwritten block is taken back out of the total, so the
                    // final comparison reports the copy as incomplete.
                    total = total - cB;
                    break;
                }
                try
                {
                    ZipIntUtil.ComputeCrc32(writeBuf, (UInt32)cB, ref crc32);
                    if (!compressor.Compress((UInt32)bufferSize, cB, cB != bufferSize, writeBuf, ref compTotal, ref writeBuf1))
                    {
                        throw new ZipException("Invalid format.", ZipExceptionStatus.FileError);
                    }
                    totalTransferredTotal = totalTransferredTotal + cB;
                    if (isEncrypted)
                    {
                        encryptTransform.Encrypt(writeBuf1, 0, (int)compTotal, writeBuf1, 0);
                    }
                }
                catch
                {
                    compressor.Dispose();
                    return false;
                }

                // A failed write (the Error handler cancelled) stops the copy. The block is
                // removed from the transferred count so the result is false.
                if (!WriteData(writeBuf1, 0, (int)compTotal, archiveStream))
                {
                    totalTransferredTotal = totalTransferredTotal - cB;
                    break;
                }

                totalCompressedTransferred += compTotal;
            } while (cB == bufferSize);

            if (isEncrypted)
            {
                WriteData(encryptTransform.GetTrailer(), 0, encryptTransform.GetTrailerSize(), archiveStream);
                if (cancel)
                {
                    return false;
                }
                totalCompressedTransferred = totalCompressedTransferred + encryptTransform.GetTrailerSize();
            }

            item.CompressedSize = totalCompressedTransferred;
            item.UncompressedSize = total;
            // The running CRC started at 0xffffffff and is inverted here, as the standard CRC-32
            // requires.
            item.CRC32 = ~crc32;

            // This overwrites any zero CRC set above for pre-processing schemes.
            return totalTransferredTotal == total;
        }

        /// <summary>
        /// Applies the archive-wide settings (password, level, method, encryption) to a new item.
        /// The CRC starts at all ones, or 0 for schemes that need pre-processing.
        /// </summary>
        private void FillDirItemFields(ZipEntry item)
        {
            item.Clear();
            item.Password = archivePassword;
            item.CompressionMode = (byte)ZipIntUtil.CalculateCompressionLevel(zipLevel);
            item.ActualCompressionMethod = compMethod;

            item.Signature = CentralDirEntrySignature;
            item.ExtractVersion = centralDirectoryStructure.EndOfCentralDirectory.Signature == CentralDirEndSignature ? (UInt16)16660 : (UInt16)20;
            item.VersionMadeBy = 20;

            // The encryption bit follows the password, not the algorithm. With no password the
            // item is written unencrypted, whatever EncryptionAlgorithm says.
            if (!string.IsNullOrEmpty(archivePassword))
            {
                item.SetBit(EncryptionFlagBit);
            }
            item.EncryptionAlgorithm = encryption;

            item.CRC32 = 0xffffffff;
            if (EncryptorFactory.IsAes(encryption))
            {
                item.CRC32 = 0;
            }
        }

        private void DeflateToStream(ProgressFileItem currentProgressFileItem, Stream sourceStream, Stream archiveStream, ZipEntry directoryItem,
            int firstByte)
        {
            if (sourceStream == null)
            {
                throw new ArgumentNullException("compressedStream");
            }

            if (archiveStream == null)
            {
                throw new ArgumentNullException("fileStream");
            }

            if (directoryItem == null)
            {
                throw new ArgumentNullException("dirItem");
            }

            long totalTransferredTotal = 0;
            long totalCompressed = 0;

            uint crc32 = 0xffffffff;

            int bufferSize = (int)ZipIntUtil.GetBufferSize(directoryItem.CompressionMode);

            // CopyStream and deflate.
            bool isEncrypted = !string.IsNullOrEmpty(directoryItem.Password);
            if (!CopyStreamAndEncrypt(currentProgressFileItem, isEncrypted, directoryItem, bufferSize, sourceStream,
                archiveStream, firstByte, ref totalTransferredTotal, ref totalCompressed, ref crc32)
                && !cancel)
            {
                throw new ZipException(String.Format("Failed to compress file '{0}'.", directoryItem.SystemFileName),
                    ZipExceptionStatus.CompressionFailed);
            }
        }

        /// <summary>
        /// Writes the local header, the data and the data descriptor of the specified item into the compressed stream.
        /// </summary>
        private bool CopyItemDataToCompressedStream(ProgressFileItem currentProgressFileItem, ZipEntry item)
        {
            bool res = false;
            Stream itemStream = item.Stream;
            if (itemStream == null)
            {
                throw new ArgumentNullException("currentDirItem.Stream");
            }

            if (cancel)
            {
                centralDirectoryStructure.Entries.Remove(item);
                return false;
            }

            try
            {
                string name = item.Name;
                // A name or comment that does not survive a round trip through the code page is
                // stored as UTF-8 and marked with bit 11.
                if (ZipUtil.DecodeString(Encoding.GetEncoding(codePage), Encoding.GetEncoding(codePage).GetBytes(name)) != name)
                {
                    item.SetBit(Utf8FlagBit);
                }

                string itemComment = item.Comment;
                if (ZipUtil.DecodeString(Encoding.GetEncoding(codePage), Encoding.GetEncoding(codePage).GetBytes(itemComment)) != itemComment)
                {
                    item.SetBit(Utf8FlagBit);
                }

                // With Zip64 always on, each item gets a Zip64 extra field. With it disabled, the
                // item is kept in 32-bit form.
                if (zip64 == Zip64Mode.Always && item.ExtraFields.Zip64ExtraField == null)
                {
                    item.ExtraFields.AddExtraField(new CompressorExtraFieldZip64(), item);
                }
                else if (zip64 == Zip64Mode.Disabled)
                {
                    item.IsHugeFile = false;
                }

                if (UseUnicodeFileNameExtraField)
                {
                    item.ExtraFields.AddExtraField(new ZipExtraFieldUnicodePath(name), item);
                }

                // Offsets in the central directory are taken from absolutePosition. Every write
                // below adds its length to it, so Close can write correct offsets.
                item.RelativeLocalHeaderOffset = absolutePosition;
                // Sizes and CRC are not known until the data has been streamed, so they follow the
                // data in a descriptor (bit 3). This is what allows writing to a stream that
                // cannot seek.
                item.SetBit(DataDescriptorFlagBit);
                item.ExtractVersion = item.IsHugeFile
                    ? (centralDirectoryStructure.EndOfCentralDirectory.Signature == CentralDirEndSignature ? (UInt16)16685 : (UInt16)45)
                    : (UInt16)20;

                // The local header is written with a CRC of 0, as bit 3 requires. The prepared
                // starting value is put back before compression.
                uint crc32 = item.CRC32;
                item.CRC32 = 0;
                // The first byte is peeked to detect an empty source. An empty item is stored with
                // method 0, and the byte is passed on so it is not lost.
                int firstByte = itemStream.ReadByte();
                if (firstByte < 0)
                {
                    item.ActualCompressionMethod = 0;
                }

                MemoryStream headerStream = new MemoryStream();
                item.WriteLocalHeader(headerStream, 0);
                WriteData(headerStream.ToArray(), 0, (int)headerStream.Length, compressedStream);
                if (cancel)
                {
                    return false;
                }
                absolutePosition += headerStream.Length;

                byte[] nameBytes = item.DecodeBit(Utf8FlagBit) ? Encoding.UTF8.GetBytes(name) : Encoding.GetEncoding(codePage).GetBytes(name);
                WriteData(nameBytes, 0, nameBytes.Length, compressedStream);
                if (cancel)
                {
                    return false;
                }
                // NameLength is added rather than nameBytes.Length. The two must agree for the
                // offsets to stay correct.
                absolutePosition += item.NameLength;

                MemoryStream extraFieldsStream = new MemoryStream();
                item.ExtraFields.Write(extraFieldsStream, 0L, ExtraFieldLocation.LocalHeader);
                WriteData(extraFieldsStream.ToArray(), 0, (int)extraFieldsStream.Length, compressedStream);
                if (cancel)
                {
                    return false;
                }
                absolutePosition += extraFieldsStream.Length;

                item.CRC32 = crc32;
                DeflateToStream(currentProgressFileItem, itemStream, compressedStream, item, firstByte);
                absolutePosition += item.CompressedSize;
                // The size limit can only be checked after the data is written. A Zip64-disabled
                // archive then throws, with the data already in the stream.
                if (item.CompressedSize > 0xFFFFFFFFL || item.UncompressedSize > 0xFFFFFFFFL)
                {
                    item.IsHugeFile = true;
                    if (zip64 == Zip64Mode.Disabled)
                    {
                        throw new ZipException(string.Format("Huge file mode is not enabled: '{0}'.", item.SystemFileName));
                    }
                }

                MemoryStream descriptorStream = new MemoryStream();
                item.DataDescriptor.Serialize(descriptorStream, 0L);
                WriteData(descriptorStream.ToArray(), 0, (int)descriptorStream.Length, compressedStream);
                absolutePosition += descriptorStream.Length;
                if (cancel)
                {
                    return false;
                }

                res = true;
            }
            catch (Exception e)
            {
                // Exceptions are reported through the Error event rather than thrown. The method
                // then returns false, and the caller decides whether to throw.
                OnError(new RealTimeZipErrorEventArgs(AsyncOperation, item.SystemFileName, e));
            }

            return res;
        }

        /// <summary>
        /// Writes the whole range. On failure it raises Error and tries again until the write
        /// succeeds or the handler sets Cancel. A cancel also sets the shared cancel flag, so the
        /// rest of the item stops. Returns false only when the write never succeeded.
        /// </summary>
        private bool WriteData(byte[] buffer, int offset, int count, Stream stream)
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
            if (buffer.Length < offset)
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            if (buffer.Length < offset + count)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            bool cancelled = false;
            bool failed;
            do
            {
                try
                {
                    stream.Write(buffer, offset, count);
                    failed = false;
                }
                catch (Exception e)
                {
                    RealTimeZipErrorEventArgs args = new RealTimeZipErrorEventArgs(AsyncOperation, null, e);
                    OnError(args);
                    cancelled = args.Cancel;
                    failed = true;
                }
            } while (failed && !cancelled);

            if (cancelled)
            {
                cancel = true;
            }
            return !failed;
        }

        internal void OnFileAdded(FileInfoBase file, string path)
        {
        }
        #endregion

        #region ExtractFile code.
        /// <summary>
        /// Decompresses the current item from compressedStream into outputStream, reading in chunks
        /// of at most 1 MiB. Output and CRC updates happen in OnDecompressedBufferReady. Returns
        /// false on a decryption cancel, a decompressor failure or a CRC mismatch.
        /// totalUncompressed counts the bytes produced.
        /// </summary>
        internal bool DecompressFile(ProgressFileItem progressFileItem, bool isEncrypted,
            out long totalUncompressed, ref Stream processedStream, Stream outputStream, EntryCipher decompressEncryptTransform, ZipEntry item)
        {
            EntryCipher decryptor = null;
            long readBytes = 0;
            decompressingItem = item;
            extractStream = outputStream;

            if (isEncrypted && !InitDecryption(item, out decryptor, decompressEncryptTransform, out readBytes))
            {
                totalUncompressed = 0;
                return false;
            }

            bool result;
            // A stored item (method 0) with a data descriptor has no known length to stop at, so
            // this branch skips decompression entirely and extracts 0 bytes.
            if (!item.DecodeBit(DataDescriptorFlagBit) || item.ActualCompressionMethod != 0)
            {
                CompressionEngine decompressor = CompressionEngineFactory.Create((CompressionMethod)item.ActualCompressionMethod,
                    item.CompressionMode, InitializationMode.b, true, progressFileItem, false);
                decompressor.OnDecompressedBufferReady += new CompressionEngine.DecompressedBufferReadyHandler(OnDecompressedBufferReady);
                try
                {
                    // The CRC starts at all ones and is inverted when it is compared, as the
                    // standard CRC-32 requires.
                    decompressedCrc32 = uint.MaxValue;
                    totalUncompressed = 0;
                    bool finished = false;
                    int chunkSize = 1048576;
                    byte[] chunk = null;
                    byte[] pending = null;
                    while (!progressFileItem.CheckForCancellation() && !finished)
                    {
                        // Without a data descriptor the compressed size is known from the header,
                        // so each read is capped so it never runs past this item. For example, a
                        // CompressedSize of 3,000,000 with 2,500,000 bytes already read gives a
                        // chunk of 500,000. Encrypted items also hold back the footer bytes.
                        if (!item.DecodeBit(DataDescriptorFlagBit))
                        {
                            if (!isEncrypted)
                            {
                                chunkSize = (int)Math.Min(1048576L, item.CompressedSize - readBytes);
                            }
                            else
                            {
                                chunkSize = (int)Math.Min(1048576L, item.CompressedSize - readBytes - decompressEncryptTransform.GetTrailerSize());
                            }
                        }

                        int dataOffset;
                        long decompressed;
                        // On the first pass, pending is simply the new chunk.
                        if (chunk == null)
                        {
                            MemoryStream data = ReadFromCompressedStream(chunkSize, false);
                            pending = new byte[data.Length];
                            chunk = new byte[data.Length];
                            data.Read(chunk, 0, chunk.Length);
                            data.Seek(0L, SeekOrigin.Begin);
                            dataOffset = (int)data.Position;
                            data.Read(pending, 0, pending.Length);
                        }
                        else
                        {
                            // On later passes, the bytes the decompressor left unused (pending) go
                            // in front of the new data. dataOffset marks where the new,
                            // still-encrypted bytes start, so only those are decrypted.
                            MemoryStream data = ReadFromCompressedStream(chunkSize, false);
                            byte[] merged = new byte[data.Length];
                            chunk = new byte[data.Length];
                            data.Read(chunk, 0, chunk.Length);
                            data.Seek(pending.Length, SeekOrigin.Begin);
                            dataOffset = (int)data.Position;
                            Buffer.BlockCopy(pending, 0, merged, 0, pending.Length);
                            data.Read(merged, pending.Length, merged.Length - pending.Length);
                            pending = new byte[data.Length];
                            Buffer.BlockCopy(merged, 0, pending, 0, pending.Length);
                        }

                        if (isEncrypted)
                        {
                            // Only the bytes from dataOffset onward are decrypted. The
                            // carried-over prefix was decrypted on the previous pass.
                            decryptor.Decrypt(pending, dataOffset, pending.Length - dataOffset, pending, dataOffset);
                        }

                        // readBytes is raised by everything handed to the decompressor, then
                        // lowered by what it gave back unused, so it counts only consumed
                        // compressed bytes.
                        readBytes += pending.Length;
                        try
                        {
                            if (!decompressor.Decompress(0L, pending.Length, ref pending, out decompressed, out finished))
                            {
                                return false;
                            }
                        }
                        catch
                        {
                            return false;
                        }
                        // After Decompress, pending holds the unconsumed tail. Its length is
                        // subtracted so the bytes are not counted twice.
                        readBytes -= pending.Length;
                        totalUncompressed = totalUncompressed + decompressed;

                        // The unconsumed tail is copied from the raw, still-encrypted chunk into
                        // overreadBuffer. When the item ends, these bytes belong to the footer,
                        // the descriptor or the next header, and later reads get them from there.
                        if (pending.Length != 0)
                        {
                            overreadBuffer = new byte[pending.Length];
                            Buffer.BlockCopy(chunk, chunk.Length - pending.Length, overreadBuffer, 0, pending.Length);
                        }

                        if (isEncrypted)
                        {
                            // The second transform is fed only the bytes actually consumed from
                            // this chunk, so it processes exactly the item's data.
                            decompressEncryptTransform.Decrypt(chunk, 0, chunk.Length - pending.Length, chunk, 0);
                        }

                        // The item is complete once the consumed bytes plus the encryption footer
                        // equal CompressedSize. Plain items stop at CompressedSize itself.
                        if (isEncrypted && item.CompressedSize == readBytes + decompressEncryptTransform.GetTrailerSize())
                        {
                            finished = true;
                        }
                        else if (item.CompressedSize == readBytes)
                        {
                            finished = true;
                        }

                        FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(
                            AsyncOperation, TransferState.Copying, totalUncompressed, decompressed, progressFileItem));
                    }
                }
                finally
                {
                    decompressor.Dispose();
                }
            }
            else
            {
                totalUncompressed = 0;
                decompressedCrc32 = uint.MaxValue;
            }

            // The encryption footer comes after the compressed data and before any data
            // descriptor, so it must be read first. The same footer bytes are given to both
            // transforms.
            if (isEncrypted)
            {
                MemoryStream footer = ReadFromCompressedStream(decompressEncryptTransform.GetTrailerSize(), true);
                decompressEncryptTransform.ReadTrailer(footer, 0L);
                footer.Seek(0L, SeekOrigin.Begin);
                decryptor.ReadTrailer(footer, 0L);
                // The data descriptor holds the real CRC and sizes when bit 3 is set. It must be
                // read before the checksum comparison.
                if (item.DecodeBit(DataDescriptorFlagBit))
                {
                    ReadItemDataDescriptor(item);
                }
                // Encrypted items are checked by the cipher (IsCorrupted), because some encryption
                // schemes store a zero CRC and authenticate the data another way.
                result = !decompressEncryptTransform.IsCorrupted(item, ~decompressedCrc32);
            }
            else
            {
                if (item.DecodeBit(DataDescriptorFlagBit))
                {
                    ReadItemDataDescriptor(item);
                }
                result = item.CRC32 == ~decompressedCrc32;
            }

            return result;
        }

        /// <summary>
        /// Reads the encryption header and checks the password. On a mismatch it raises
        /// PasswordNeeded and tries again until the password passes or the handler cancels.
        /// headerLength returns the header byte count so DecompressFile counts it toward the item's
        /// compressed size.
        /// </summary>
        private bool InitDecryption(ZipEntry item, out EntryCipher decryptor, EntryCipher encryptTransform, out long headerLength)
        {
            decryptor = EncryptorFactory.Create(item.EncryptionAlgorithm, item);
            decryptor.Initialize(EncryptMode.Decrypt, item);
            decryptor.SetPassword(archivePassword);

            MemoryStream header = ReadFromCompressedStream(encryptTransform.GetHeaderSize(), true);
            headerLength = header.Length;

            bool invalidPassword;
            string password = archivePassword;
            // The same header bytes are read by both transforms, so the stream is rewound in
            // between.
            do
            {
                encryptTransform.ReadHeader(header, 0L);
                header.Seek(0L, SeekOrigin.Begin);
                decryptor.ReadHeader(header, 0L);
                // The check uses the password last supplied. With UpdateArchivePassword set, that
                // password also replaces archivePassword.
                invalidPassword = !encryptTransform.CheckPassword(password, item);
                decryptor.CheckPassword(password, item);
                if (invalidPassword)
                {
                    PasswordNeededEventArgs args = new PasswordNeededEventArgs(AsyncOperation, item.SystemFileName, archivePassword);
                    OnPasswordNeeded(args);
                    if (args.Cancel)
                    {
                        return false;
                    }

                    password = args.Password;
                    if (args.UpdateArchivePassword)
                    {
                        archivePassword = args.Password;
                    }

                    // Keys are derived again only when the password changed, which avoids
                    // repeating key derivation for the same value.
                    if (encryptTransform.Password != password)
                    {
                        encryptTransform.SetPassword(password);
                        decryptor.SetPassword(password);
                    }
                }
            } while (invalidPassword);

            return true;
        }

        /// <summary>
        /// Builds the transform for an encrypted item and decompresses the item. Success needs a
        /// valid CRC and an output length equal to the header's UncompressedSize.
        /// </summary>
        private bool ExtractItemData(ProgressFileItem progressFileItem, Stream processedStream, Stream outputStream, ZipEntry item)
        {
            EntryCipher encryptTransform = null;
            bool result;
            bool isEncrypted = item.DecodeBit(EncryptionFlagBit);
            if (isEncrypted)
            {
                encryptTransform = EncryptorFactory.Create(item.EncryptionAlgorithm, item);
                encryptTransform.Initialize(EncryptMode.Decrypt, item);
                encryptTransform.SetPassword(archivePassword);
            }

            long totalUncompressed;
            // Method ids of 255 and above are rejected before decompression starts.
            if (item.ActualCompressionMethod < 255)
            {
                result = DecompressFile(progressFileItem, isEncrypted, out totalUncompressed, ref processedStream, outputStream, encryptTransform, item);
            }
            else
            {
                throw new ZipException("Unknown compression method.", ZipExceptionStatus.InvalidOperation);
            }

            if (!result)
            {
                return false;
            }
            return totalUncompressed == item.UncompressedSize;
        }

        /// <summary>
        /// Called by the decompressor for each output block. A failed or cancelled write sets stop.
        /// The CRC is updated even then.
        /// </summary>
        private void OnDecompressedBufferReady(ProgressFileItem progressFileItem, bool isLast, CompressionEngine compressor, byte[] buffer, long position, int count, out bool stop)
        {
            stop = !WriteData(buffer, 0, count, extractStream);
            ZipIntUtil.ComputeCrc32(buffer, (uint)count, ref decompressedCrc32);
        }

        /// <summary>
        /// Returns up to length bytes, positioned at 0. Bytes held back in overreadBuffer are
        /// served first, and only the rest comes from compressedStream. This lets a later read (a
        /// data descriptor, an encryption footer or the next header) pick up bytes that an earlier
        /// step pulled from the stream but did not use.
        /// </summary>
        private MemoryStream ReadFromCompressedStream(int length, bool exactLength)
        {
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
            // The held-back bytes always come before fresh stream data. Reading the stream first
            // would put bytes out of order.
            if (overreadBuffer != null)
            {
                // The buffer is shorter than the request, so all of it is used and the rest is
                // read recursively. For example, 3 held bytes and a 30-byte header request give 3
                // bytes from the buffer and 27 from the stream.
                if (overreadBuffer.Length < length)
                {
                    result.Write(overreadBuffer, 0, overreadBuffer.Length);
                    int remaining = length - overreadBuffer.Length;
                    // The buffer must be cleared before the recursive call, or that call would
                    // serve the same bytes a second time.
                    overreadBuffer = null;
                    MemoryStream rest = ReadFromCompressedStream(remaining, exactLength);
                    rest.Seek(0L, SeekOrigin.Begin);
                    byte[] restBytes = new byte[rest.Length];
                    rest.Read(restBytes, 0, restBytes.Length);
                    result.Write(restBytes, 0, restBytes.Length);
                }
                else
                {
                    // The buffer covers the whole request. The rest of it is kept for the next
                    // read, and it becomes null once it is used up, so a later read falls through
                    // to the stream.
                    result.Write(overreadBuffer, 0, length);
                    byte[] left = new byte[overreadBuffer.Length - length];
                    if (left.Length != 0)
                    {
                        Buffer.BlockCopy(overreadBuffer, length, left, 0, left.Length);
                        overreadBuffer = left;
                    }
                    else
                    {
                        overreadBuffer = null;
                    }
                }
            }
            else
            {
                byte[] buffer = new byte[length];
                // Stream.Read may return fewer bytes than asked, so the read repeats until the
                // request is met or the stream reports end of data (0).
                int read = compressedStream.Read(buffer, 0, length);
                // A first read of 0 means end of stream. The result is then empty, which fails the
                // exactLength check below.
                if (read > 0)
                {
                    result.Write(buffer, 0, read);
                    while (length - read > 0)
                    {
                        int count = compressedStream.Read(buffer, 0, length - read);
                        if (count == 0)
                        {
                            break;
                        }
                        result.Write(buffer, 0, count);
                        read += count;
                    }
                }
            }

            result.Seek(0L, SeekOrigin.Begin);
            // With exactLength, a short read is reported as a damaged or unknown archive. Without
            // it, callers get whatever bytes were available.
            if (exactLength && result.Length != length)
            {
                throw new ZipException(string.Format("The archive is either in unknown format or damaged. Invalid readed bytes count '{0}:{1}'.", length, result.Length),
                    ZipExceptionStatus.InvalidOperation);
            }
            return result;
        }

        private void ReadItemDataDescriptor(ZipEntry item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("dirItem");
            }

            // The descriptor is read at its full fixed size. ReadDataDescriptor may use fewer
            // bytes, for example when the optional signature is absent or the sizes are 32-bit
            // rather than 64-bit. The bytes it did not use are put back at the front of
            // overreadBuffer.
            if (item.DataDescriptor != null)
            {
                MemoryStream descriptor = ReadFromCompressedStream(item.DataDescriptor.Size(), true);
                item.WriteDataDescriptor(descriptor, 0L);
                if (descriptor.Position != descriptor.Length)
                {
                    if (overreadBuffer == null)
                    {
                        overreadBuffer = new byte[0];
                    }
                    byte[] previous = new byte[overreadBuffer.Length];
                    Buffer.BlockCopy(overreadBuffer, 0, previous, 0, overreadBuffer.Length);
                    overreadBuffer = new byte[previous.Length + descriptor.Length - descriptor.Position];
                    byte[] unread = new byte[descriptor.Length - descriptor.Position];
                    descriptor.Read(unread, 0, unread.Length);
                    // The unread descriptor bytes go before any older held-back bytes, because
                    // they came earlier in the stream.
                    Buffer.BlockCopy(unread, 0, overreadBuffer, 0, unread.Length);
                    Buffer.BlockCopy(previous, 0, overreadBuffer, unread.Length, previous.Length);
                    return;
                }
            }
            else
            {
                // Every item that sets the data-descriptor flag must have a DataDescriptor object.
                // A null one is treated as a caller error.
                throw new ArgumentNullException("dirItem.DataDescriptor");
            }
        }
        #endregion

        #region FileSystem implementation.
        protected internal override void RenameSync(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "Rename"));
        }

        protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "SetLastWriteTime"));
        }

        protected internal override string ResolveSymlinkSync(string path, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        protected internal override void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        public override FileInfoBase GetItemInfo(string path)
        {
            CheckWritingMode("GetItemInfo");
            ValidatePath(path, "path");
            return GetItemInfoSync(path, GetItemInfoParts.All, asyncOperation);
        }

        protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);
            CentralDirectoryItem item = centralDirectoryStructure.Entries.Find(path);
            if (item != null)
            {
                return item.AsArchiveItem(this, null);
            }
            if (path == "/" || centralDirectoryStructure.Entries.Exists(path))
            {
                return base.CreateFileInfo(path, true);
            }
            return null;
        }

        public override long GetFileLength(string filePath)
        {
            CheckWritingMode("GetFileLength");
            ValidatePath(filePath, "filePath");
            return GetFileLengthSync(filePath, asyncOperation);
        }

        protected internal override long GetFileLengthSync(string filePath, AsyncOperation asyncOp)
        {
            ArchiveItem item = (ArchiveItem)GetItemInfoSync(filePath, GetItemInfoParts.All, asyncOp);
            if (item == null)
            {
                throw new FileSystemItemNotFoundException(this, filePath, true);
            }
            return item.Length;
        }

        public override DateTime GetLastWriteTime(string path)
        {
            CheckWritingMode("GetLastWriteTime");
            ValidatePath(path, "path");
            return GetLastWriteTimeSync(path, asyncOperation);
        }

        protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
        {
            ArchiveItem item = (ArchiveItem)GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
            if (item == null)
            {
                throw new FileSystemItemNotFoundException(path);
            }
            return item.LastWriteTime;
        }

        /// <summary>
        /// A relative path is resolved against the current directory. Nothing checks that it
        /// exists.
        /// </summary>
        protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
        {
            if (!IsPathRooted(path))
            {
                currentDirectory = CombinePath(currentDirectory, path);
                return;
            }
            currentDirectory = path;
        }

        protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
        {
            return currentDirectory;
        }

        public override char[] DirectorySeparators
        {
            get { return FileSystemPath.DefaultDirectorySeparators; }
        }

        public override char[] InvalidPathChars
        {
            get { return FileSystemPath.invalidPathChars; }
        }

        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get { return CanGetStreamResult.No; }
        }

        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get { return CanGetStreamResult.No; }
        }

        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            path = NormalizePath(path);
            return new ArchiveItem(this, path, originalPath, isFile ? FileAttributes.Normal : FileAttributes.Directory, -1L, DateTime.MinValue);
        }

        protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            FileInfoBase info = GetItemInfoSync(path, parts, asyncOperation);
            if (info == null)
            {
                info = base.CreateFileInfo(path, true);
            }
            return info;
        }

        protected internal override FileInfoCollection CreateItemCollection()
        {
            return new FileInfoCollection<ArchiveItem>();
        }

        protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
        {
            ArchiveItem item = (ArchiveItem)GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
            if (item == null)
            {
                throw new FileSystemItemNotFoundException(this, path, true);
            }
            // Only whole-item checksums are available. The stored CRC cannot be computed over a
            // range.
            if (offset > 0 || length > 0 && length < item.Length)
            {
                throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
            }
            if (type == FileChecksumType.Crc)
            {
                return new Checksum(type, string.Format("{0:x8}", item.Checksum));
            }
            throw new ZipException(string.Format("UltimateZip does not support {0} checksum type.", type));
        }

        public override FileChecksumType[] GetSupportedChecksumTypes()
        {
            return new FileChecksumType[] { FileChecksumType.Crc };
        }

        protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        public override FileSystemFeatures FileSystemFeatures
        {
            get { return (FileSystemFeatures)0; }
        }

        /// <summary>
        /// Parallel transfers cannot share this instance, because the archive is one forward-only
        /// stream.
        /// </summary>
        protected internal override FileSystem Clone()
        {
            throw new NotSupportedException("RealTimeZip file system does not support multi-threading file transfer");
        }

        internal string NormalizePath(string path)
        {
            return ArchiverBase.BuildCurrentDirectoryPath(path, currentDirectory);
        }

        public override string CreateDirectory(string path)
        {
            CheckWritingMode("CreateDirectory");
            CheckOpened();
            FileSystemPath.ValidateLocalPath(path, "path");
            if (path == "." || path == "..")
            {
                throw new ArgumentException("Illegal characters in path.", "path");
            }
            if (DirectoryExistsSync(path, asyncOperation))
            {
                throw new FileSystemItemAlreadyExistsException(this, path, false);
            }
            return CreateDirectorySync(path, null, asyncOperation);
        }

        protected internal override string CreateDirectorySync(string path, ProgressFileItem progressItem, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);
            // The root always exists and gets no entry.
            if (path.Length == 1 && path[0] == '/')
            {
                return null;
            }

            DateTime now = DateTime.Now;
            FileInfoBase sourceInfo = progressItem != null ? progressItem.SourceFileInfo : null;
            ArchiveItem directoryInfo = new ArchiveItem(this);
            directoryInfo.m_creationTime = sourceInfo != null && sourceInfo.CreationTime != DateTime.MinValue ? sourceInfo.CreationTime : now;
            directoryInfo.SetModificationTime(sourceInfo != null && sourceInfo.LastWriteTime != DateTime.MinValue ? sourceInfo.LastWriteTime : now);
            directoryInfo.m_lastAccessTime = sourceInfo != null && sourceInfo.LastAccessTime != DateTime.MinValue ? sourceInfo.LastAccessTime : now;
            directoryInfo.m_attributes = FileAttributes.Directory;
            directoryInfo.UpdateFullName(path);
            directoryInfo.m_length = 0L;

            ZipEntry item = new ZipEntry();
            centralDirectoryStructure.Entries.Add(item);
            FillDirItemFields(item);
            item.UpdateProperties(directoryInfo, storeFileTime);
            item.Operation = ItemOperation.Add;
            return path;
        }

        protected internal override void DeleteFileSync(string filePath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "DeleteFile"));
        }

        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "DeleteDirectory"));
        }

        protected internal override Exception ProcessException(Exception x)
        {
            return x;
        }

        public override bool DirectoryExists(string directoryPath)
        {
            CheckWritingMode("DirectoryExists");
            ValidatePath(directoryPath, "directoryPath");
            return DirectoryExistsSync(directoryPath, asyncOperation);
        }

        protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
        {
            // A single "/" or "\" is the root, which exists without an entry.
            if (path.Length == 1)
            {
                char c = path[0];
                if (c == '\\' || c == '/')
                {
                    return true;
                }
            }
            return centralDirectoryStructure.Entries.Exists(NormalizePath(path));
        }

        public override bool FileExists(string filePath)
        {
            CheckWritingMode("FileExists");
            ValidatePath(filePath, "filePath");
            return FileExistsSync(filePath, asyncOperation);
        }

        protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
        {
            CentralDirectoryItem item = centralDirectoryStructure.Entries.Find(NormalizePath(filePath));
            return item != null && !item.IsDirectory();
        }

        protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
        {
            string originalPath = path;
            path = NormalizePath(path);
            bool ignoredFirst, ignoredSecond;
            return centralDirectoryStructure.Entries.ListDirectory(this, path, originalPath, basePath, searchCondition, flags, out ignoredFirst, out ignoredSecond);
        }

        protected internal override string[] ListNameSync(string path, SearchCondition searchCondition, AsyncOperation asyncOp)
        {
            ArchiveItemCollection items = (ArchiveItemCollection)ListDirectorySync(path, path, searchCondition, ListDirFlags.None, asyncOp);
            List<string> names = new List<string>();
            for (int i = 0; i < items.Count; i++)
            {
                ArchiveItem item = items[i];
                names.Add(item.Name);
            }
            return names.ToArray();
        }

        /// <summary>
        /// Adds one item from source. The stored name depends on PathStoringMode. Returns the
        /// progress item's length, or -1 when no item was made.
        /// </summary>
        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp)
        {
            CheckOpened();
            if (currentProgressFileItem.DestinationOffset > 0)
            {
                throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
            }

            FileInfoBase destinationInfo = currentProgressFileItem.DestinationFileInfo;
            FileInfoBase sourceInfo = currentProgressFileItem.SourceFileInfo;
            string systemFileName;
            switch (PathStoringMode)
            {
                case ZipPathStoringMode.NoPath:
                    systemFileName = destinationInfo.Name;
                    break;
                // A drive prefix is stripped, so "C:/data/a.txt" is stored as "data/a.txt".
                case ZipPathStoringMode.FullPath:
                    systemFileName = sourceInfo.FullName.Replace('\\', '/');
                    if (systemFileName.Length > 4 && systemFileName[1] == ':')
                    {
                        if (systemFileName[2] == '\\' || systemFileName[2] == '/')
                        {
                            systemFileName = systemFileName.Substring(3);
                        }
                    }
                    break;
                case ZipPathStoringMode.RelativePath:
                    systemFileName = destinationInfo.FullName;
                    break;
                default:
                    // In other modes the full path is kept, with ':' replaced by '_', so "C:/a"
                    // becomes "C_/a".
                    systemFileName = sourceInfo.FullName.Replace('\\', '/').Replace(':', '_');
                    break;
            }

            if (systemFileName == null)
            {
                throw new ArgumentNullException("archiveItemName");
            }
            if (compressedStream == null)
            {
                throw new ZipException("CompressedStream not specified.", ZipExceptionStatus.InvalidOperation);
            }

            string comment = (string)currentProgressFileItem.Tag;
            if (comment == null)
            {
                comment = string.Empty;
            }
            ZipEntry item = AddFileCommon(sourceInfo, systemFileName, source, comment);

            // The cancel flag is reset for each item, so one cancelled item does not stop the
            // next.
            cancel = false;
            if (item != null)
            {
                // A failure caused by a cancel is returned quietly. Any other failure throws.
                bool copied = CopyItemDataToCompressedStream(currentProgressFileItem, item);
                if (!copied)
                {
                    centralDirectoryStructure.Entries.Remove(item);
                }
                if (!copied && !cancel)
                {
                    throw new ZipException(
                        String.Format("Error occurs during saving file stream to '{0}' in the archive.", systemFileName));
                }
                return currentProgressFileItem.Length;
            }
            return -1L;
        }

        protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem progressFileItem, Stream output, AsyncOperation asyncOp)
        {
            CheckOpened();
            if (progressFileItem.SourceOffset > 0)
            {
                throw new FileSystemNotSupportedException(string.Format("The '{0}' operation is not supported.", "Seek"));
            }
            if (currentExtractFileHeader == null)
            {
                throw new ZipException("Invalid file header object. Last Extract item not found. Use FindNextItemHeader to lookup for the item to extract.");
            }
            // A false result after a cancel is not treated as a checksum error.
            if (!ExtractItemData(progressFileItem, compressedStream, output, currentExtractFileHeader) && !cancel)
            {
                throw new ZipException("Invalid checksum. The archive is damaged.", ZipExceptionStatus.InvalidOperation);
            }
            if (!cancel)
            {
                return currentExtractFileHeader.UncompressedSize;
            }
            return -1L;
        }
        #endregion
    }
}
