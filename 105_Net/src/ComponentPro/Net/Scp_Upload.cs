using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    public partial class Scp : FileSystem
    {
        #region Upload and Download support
        private void ValidateDownloadArgs(string remotePathExp, string localDir)
        {
            ValidatePath(remotePathExp, "remoteDirectoryPath");
            FileSystemPath.ValidateLocalPathCanBeEmpty(localDir, "destinationDirectoryPath");
            if (localDir.IndexOf('*') >= 0 || localDir.IndexOf('?') >= 0)
            {
                throw new ArgumentException("Illegal characters in path.", "destinationDirectoryPath");
            }
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/DownloadCommon2/*' />
        public FileSystemTransferStatistics Download(string remoteDirectoryPath, string destinationDirectoryPath)
        {
            ValidateDownloadArgs(remoteDirectoryPath, destinationDirectoryPath);
            return TransferDataFromStreamToFileAll(remoteDirectoryPath, destinationDirectoryPath, null);
        }
        #endregion

        #region Asychronous Upload and Download support
        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/DownloadAsync3/*' />
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteDirectoryPath, string localDirectoryPath,
            object userState = null)
        {
            return DownloadAsync(remoteDirectoryPath, localDirectoryPath, OnDownloadCompleted, userState);
        }

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> IRemoteFileSystem.DownloadCompleted
        {
            add { }
            remove { }
        }
#endif
        #endregion

        #region Unsupported Download/Upload

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        TimeSpan IRemoteFileSystem.GetServerTimeDifference()
        {
            throw new NotSupportedException();
        }
#endif

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Properties/PropertyMaxDownloadSpeed/*" />
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        int IRemoteFileSystem.MaxDownloadSpeed
        {
            get { return 0; }
            set { }
        }
#endif

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Properties/PropertyMaxUploadSpeed/*" />
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        int IRemoteFileSystem.MaxUploadSpeed
        {
            get { return 0; }
            set { }
        }
#endif

        /// <exclude/>
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileTransferType IRemoteFileSystem.TransferType
        {
            get { return FileTransferType.Binary; }
            set { }
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        long IRemoteFileSystem.UploadFile(Stream sourceStream, string remotePath)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        long IRemoteFileSystem.UploadFile(Stream sourceStream, string remotePath, long offset, long length)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        long IRemoteFileSystem.UploadFile(string localPath, string remotePath, long offset, long length, long transmissionLength)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        long IRemoteFileSystem.DownloadFile(string remotePath, Stream outputStream)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        long IRemoteFileSystem.DownloadFile(string remotePath, Stream outputStream, long offset)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        long IRemoteFileSystem.DownloadFile(string remotePath, string localPath, long remoteOffset, long localOffset)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        long IRemoteFileSystem.DownloadFile(string remotePath, string localPath)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Stream IRemoteFileSystem.GetDownloadStream(string remotePath)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Stream IRemoteFileSystem.GetUploadStream(string remotePath)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadAsync(string remotePath, string localPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadAsync(string remotePath, string localPath,
            TransferOptions options, object userState)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadAsync(string remotePath, bool recursive,
            IEnumerable filesToDownload, string localPath, TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadAsync(string remotePath, bool recursive,
            IEnumerable filesToDownload, string localPath, TransferOptions options, object userState)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadAsync(string remotePath, string localPath,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadAsync(string remotePath, string localPath,
            SearchCondition searchCondition, object userState)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadAsync(string remotePath, bool recursive,
            IEnumerable filesToDownload, FileSystem remoteFileSystem, string localPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object
            userState)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadAsync(string remotePath, bool recursive,
            IEnumerable filesToDownload, FileSystem remoteFileSystem, string localPath,
            TransferOptions options, object userState)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadAsync(IEnumerable fileList, string localPath,
            TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadAsync(IEnumerable fileList, string localPath,
            TransferOptions options, object userState)
        {
            throw new NotSupportedException();
        }
#endif

        #endregion

        #region Connected server hash code support


        object[] IRemoteFileSystem.GetConnectionParameters()
        {
            return _connectionParameters;
        }

        object[] IRemoteFileSystem.GetAuthenticationParameters()
        {
            return _authenticationParameters;
        }

        #endregion elements

        #region FileSystem method override

        /// <exclude />
        public override string GetCurrentDirectory()
        {
            return GetCurrentDirectorySync(null);
        }

        /// <exclude />
        protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
        {
            return _currentDirectory;
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override FileInfoCollection ListDirectory()
        {
            throw new FileSystemNotSupportedException("ListDirectory");
        }

        #region ListDirectoryAsync

        [EditorBrowsable(EditorBrowsableState.Never)]
        private ExtendedAsyncCompletedEventHandler<FileInfoCollection> _ListDirectoryCompleted;

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<FileInfoCollection> ListDirectoryCompleted
        {
            add { _ListDirectoryCompleted += value; }
            remove { _ListDirectoryCompleted -= value; }
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<FileInfoCollection> ListDirectoryAsync()
        {
            throw new FileSystemNotSupportedException("ListDirectory");
        }

        #endregion

        /// <exclude />
        protected internal override FileInfoCollection ListDirectorySync(string path, string basePath,
            SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("ListDirectory");
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void DeleteFiles(string source, bool recursive)
        {
            throw new NotSupportedException();
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public long GetDirectorySize(string dir)
        {
            throw new NotSupportedException();
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void MoveFiles(string source, string dest)
        {
            throw new NotSupportedException();
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void Search(string directoryPath, bool recursive,
            bool includesFiles, bool includesDirectories,
            SearchCondition searchCondition, FileFoundDelegate fileFound)
        {
            throw new NotSupportedException();
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string[] ListName()
        {
            return base.ListName();
        }

        #region ListNameAsync

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        private ExtendedAsyncCompletedEventHandler<string[]> _ListNameCompleted;

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<string[]> ListNameCompleted
        {
            add { _ListNameCompleted += value; }
            remove { _ListNameCompleted -= value; }
        }

        #endregion

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetCurrentDirectory(string path)
        {
            ValidatePathCanBeEmpty(path, "path");
            SetCurrentDirectorySync(path, null);
        }

        /// <exclude />
        protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
        {
            _currentDirectory = path;
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void DeleteDirectory(string path)
        {
            ValidatePath(path, "path");
            DeleteDirectorySync(path, null, null);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteDirectoryCompleted;

        /// <exclude />
        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("DeleteDirectory");
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool DirectoryExists(string directoryPath)
        {
            ValidatePath(directoryPath, "directoryPath");
            return DirectoryExistsSync(directoryPath, null);
        }

        /// <exclude />
        protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
        {
            return false;
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void Rename(string path, string newPath)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            FileSystemPath.ValidateRemotePath(newPath, "newPath");
            RenameSync(path, newPath, null, null);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event AsyncCompletedEventHandler RenameCompleted;

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RenameAsync()
        {
            throw new FileSystemNotSupportedException("Rename");
        }

        /// <exclude />
        protected internal override void RenameSync(string path, string newPath, ProgressFileItem item,
            AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("Rename");
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void DeleteFile(string path)
        {
            ValidatePath(path, "path");
            DeleteFileSync(path, null, null);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event AsyncCompletedEventHandler DeleteFileCompleted;

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("DeleteFile");
        }

        /// <exclude />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool FileExists(string filePath)
        {
            ValidatePath(filePath, "filePath");
            return base.FileExists(filePath);
        }

        /// <exclude />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool FileExists(string directoryPath, SearchCondition searchCondition)
        {
            ValidatePath(directoryPath, "directoryPath");
            return base.FileExists(directoryPath, searchCondition);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<bool> FileExistsAsync(string filePath, ExtendedAsyncCompletedEventHandler<bool>
            callback, object userState = null)
        {
            return base.FileExistsAsync(filePath, callback, userState);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<bool> FileExistsAsync(string filePath, object userState = null)
        {
            return base.FileExistsAsync(filePath, userState);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<bool> callback, object userState = null)
        {
            return base.FileExistsAsync(directoryPath, searchCondition, callback, userState);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition, object userState = null)
        {
            return base.FileExistsAsync(directoryPath, searchCondition, userState);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
        {
            return false;
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override FileInfoBase GetItemInfo(string path)
        {
            ValidatePath(path, "path");
            return GetItemInfoSync(path, GetItemInfoParts.All, null);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<FileInfoBase> GetItemInfoCompleted;

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void GetItemInfoAsync()
        {
            throw new FileSystemNotSupportedException("GetItemInfo");
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("GetItemInfo");
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetLastWriteTime(string path, DateTime lastWriteTime)
        {
            ValidatePath(path, "path");
            SetLastWriteTimeSync(path, lastWriteTime, null);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event AsyncCompletedEventHandler SetLastWriteTimeCompleted;

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetLastWriteTimeAsync()
        {
            throw new FileSystemNotSupportedException("SetLastWriteTime");
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime,
            AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("SetLastWriteTime");
        }

        /// <exclude/>
        protected internal override void ValidatePath(string path, string paramName)
        {
            FileSystemPath.ValidatePath(path, paramName, synthax_chars);
        }

        /// <exclude/>
        protected internal override void ValidatePathCanBeEmpty(string path, string paramName)
        {
            FileSystemPath.ValidatePathCanBeEmpty(path, paramName, synthax_chars);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override long GetFileLength(string filePath)
        {
            ValidatePath(filePath, "filePath");
            return GetFileLengthSync(filePath, null);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override long GetFileLengthSync(string filePath, AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("GetFileLength");
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override DateTime GetLastWriteTime(string path)
        {
            ValidatePath(path, "path");
            return GetLastWriteTimeSync(path, null);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<DateTime> GetLastWriteTimeCompleted;

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void GetLastWriteTimeAsync()
        {
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("GetLastWriteTime");
        }

        private static readonly char[] INVALID_FILENAME_CHARS = new char[] {
			'\x00', '\x01', '\x02', '\x03', '\x04', '\x05', '\x06', '\x07', '\x08', '\x09',
			'\x0a', '\x0b', '\x0c', '\x0d', '\x0e', '\x0f', '\x10', '\x11', '\x12', '\x13',
			'\x14', '\x15', '\x16', '\x17', '\x18', '\x19', '\x1a', '\x1b', '\x1c', '\x1d',
			'\x1e', '\x1f', '\x5C' };

        // Characters that require the remote path to be quoted.
        private static readonly char[] synthax_chars = new char[] {
                (char)0x08, '<', '>', '(', ')', '|', '[', ']', '^', '#', '%',
                '&', '!', '@', ':', '+', '=', '{', '}', '\'', '~'
            };
        #endregion

        #region Implement unsupported FileSystem methods

        /// <exclude/>
        public override char[] DirectorySeparators
        {
            get { return FileSystemPath.UnixDirectorySeparators; }
        }

        /// <exclude/>
        public override char[] InvalidPathChars
        {
            get { return synthax_chars; }
        }

        #region FileSystem members related to Stream

        /// <exclude />
        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get { return CanGetStreamResult.No; }
        }

        /// <exclude />
        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get { return CanGetStreamResult.No; }
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("GetStreamForWriting");
        }

        /// <exclude />
        protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("GetStreamForReading");
        }
        #endregion

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            return new ScpFileInfo(this, path, (isFile ? FileAttributes.Normal : FileAttributes.Directory),
             -1, DateTime.MinValue);
        }

        /// <exclude />
        protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
        {
            return base.CreateFileInfo(path, true);
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected internal override FileInfoCollection CreateItemCollection()
        {
            return new FileInfoCollection<ScpFileInfo>();
        }

        private FileSystemFeatures _fileSystemFeatures = FileSystemFeatures.RequirePathNormalization |
            FileSystemFeatures.BasicFileInfo | FileSystemFeatures.GetLastWriteTime;

        /// <exclude />
        public override FileSystemFeatures FileSystemFeatures
        {
            get { return _fileSystemFeatures; }
        }

        /// <exclude />
        protected internal override FileSystem Clone()
        {
            Scp clone = new Scp();
            CopyMembersToAnotherSystem(clone);
            clone._connectionParameters = _connectionParameters;
            clone._username = _username;
            clone._serverName = _serverName;
            clone._serverPort = _serverPort;
            clone._authenticationParameters = _authenticationParameters;
            clone._ansiEncoding = _ansiEncoding;
            clone._socketFactory = _socketFactory;
            clone._timeout = _timeout;
            clone.CommandResponse = CommandResponse;
            clone.HostKeyVerifying = HostKeyVerifying;
            clone.PasswordChangeRequest = PasswordChangeRequest;
            clone._config = _config;
            return clone;
        }

        /// <exclude />
        protected internal override Checksum GetFileChecksumSync(
            FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
        {
            throw new FileSystemNotSupportedException("GetFileChecksum");
        }

        #region Unsupported overrides of other shared Scp members

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        long IRemoteFileSystem.ResumeUploadFile(Stream sourceStream, string remotePath)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        long IRemoteFileSystem.ResumeUploadFile(string localPath, string remotePath)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        long IRemoteFileSystem.ResumeDownloadFile(string remotePath, string localPath)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        long IRemoteFileSystem.ResumeDownloadFile(string remotePath, string localPath, out long transmissionLength)
        {
            throw new NotSupportedException();
        }
#endif

        #endregion UnsupportedOverrides


#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        MultiPartDownloadResult IRemoteFileSystem.MultiPartDownload(string remotePath, string localPath,
            int threads, MultiPartDownloadErrorEventHandler errorHandler, MultiPartDownloadCompletedEventHandler
            completedHandler)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        MultiPartDownloadResult IRemoteFileSystem.MultiPartDownload(string remotePath, string localPath, long offset,
            long transmissionLength, long length, int threads, MultiPartDownloadErrorEventHandler errorHandler,
            MultiPartDownloadCompletedEventHandler completedHandler)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        MultiPartDownloadResult IRemoteFileSystem.MultiPartDownload(string remotePath, string localPath, long offset,
            long transmissionLength, long length, int threads, bool resumeDownload,
            MultiPartDownloadErrorEventHandler errorHandler, MultiPartDownloadCompletedEventHandler completedHandler)
        {
            throw new NotSupportedException();
        }
#endif
        
        /// <summary>
        /// Gets or sets the encoding on non-Unicode filenames.
        /// </summary>
        public Encoding Encoding
        {
            get { return _ansiEncoding; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _ansiEncoding = value;
                SecureShellConnection saveConnection = _connection;
                if (saveConnection != null)
                {
                    saveConnection.Encoding = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the Timeout property to be assigned to the underlying
        /// connection.
        /// </summary>
        public int Timeout
        {
            get
            {
                if (_timeout == Int32.MaxValue)
                    return -1;
                return _timeout;
            }
            set
            {
                if (value < -1)
                {
                    throw new ArgumentOutOfRangeException("value", value, 
                        "Argument is out of range of valid values.");
                }
                if (value < 1)
                    value = Int32.MaxValue;
                else if (value < 1000)
                    value = 1000;
                lock (_synchObject)
                {
                    _timeout = value;
                    if (_connection != null)
                    {
                        _connection.Timeout = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the current state of the owner.
        /// </summary>
        public RemoteFileSystemState State
        {
            get { return _state; }
        }

        /// <summary>
        /// Gets the local endpoint of the established connection if the Scp object is connected.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">
        ///   <para>
        ///      Scp object is not connected (See the <see cref="State"/> Property).
        ///   </para>
        /// </exception>
        /// <value>
        /// This property has the local <see cref="EndPoint"/>
        /// in the form of an <see cref="IPEndPoint"/>.
        /// </value>
        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Properties/PropertyLocalEndPoint/*' />
        ///
#if SCP_ENDPOINTS // out of the build: the SSH core's connection stands on a stream, which has no end points
        public EndPoint LocalEndPoint
        {
            get
            {
                lock (_synchObject)
                {
                    CheckConnected();
                    return _connection.Socket.LocalEndPoint;
                }
            }
        }
#endif

        /// <summary>
        /// Gets the remote endpoint of the established connection if the Scp object is connected.
        /// </summary>
        ///
        /// <exception cref="T:System.InvalidOperationException">
        ///   <para>
        ///      Scp object is not connected (See the <see cref="State"/> Property).
        ///   </para>
        /// </exception>
        /// <value>
        /// This property has the remote <see cref="EndPoint"/>
        /// in the form of an <see cref="IPEndPoint"/>.
        /// </value>
        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Properties/PropertyRemoteEndPoint/*' />
        ///
#if SCP_ENDPOINTS // out of the build: the SSH core's connection stands on a stream, which has no end points
        public EndPoint RemoteEndPoint
        {
            get
            {
                lock (_synchObject)
                {
                    CheckConnected();
                    return _connection.Socket.RemoteEndPoint;
                }
            }
        }
#endif

        /// <summary>
        /// Gets or sets the SSH configuration value to be used when connecting to a SSH server.
        /// </summary>
        public ScpConfig Config
        {
            get { return _config; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                _config = value; 
            }
        }

        /// <summary>
        /// Occurs when executing a copy command for downloading or uploading.
        /// </summary>
        /// <remarks>
        /// <para>This event allows you to customize the scp command.</para>
        /// <para>
        /// The scp server between client and server will receive the commands specified
        /// in the event handler. Be sure that your modification can ensure that the pair
        /// commands work well on both client and server sides and that the modication is still
        /// a valid scp/sftp command. Otherwise the transmission may not be performed properly.
        /// </para>
        /// </remarks>
        public event EventHandler<ScpExecutingCommandEventArgs> ExecutingCommand;

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Checksum GetFileChecksum(FileChecksumType type, string path)
        {
            throw new NotSupportedException();
        }

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<string> GetFileChecksumCompleted;

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path,
            long offset, long length, ExtendedAsyncCompletedEventHandler<Checksum> callback, object userState = null)
        {
            throw new NotSupportedException();
        }

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length,
            object userState)
        {
            throw new NotSupportedException();
        }

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path,
            ExtendedAsyncCompletedEventHandler<Checksum> callback, object userState = null)
        {
            throw new NotSupportedException();
        }

        /// <exclude/>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Task<Checksum> GetFileChecksumAsync(FileChecksumType type, string path, object userState = null)
        {
            throw new NotSupportedException();
        }

        /// <exclude/>
        public override FileChecksumType[] GetSupportedChecksumTypes()
        {
            return null;
        }
        #endregion Implement unsupported FileSystem methods
    }
}
