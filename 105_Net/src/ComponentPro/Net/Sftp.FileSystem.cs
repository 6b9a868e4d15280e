using System;
using System.IO;
using System.Text;

using System.Threading;
using System.Collections.Generic;


using System.Runtime;
using System.Diagnostics;
using System.ComponentModel;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Resources;
using ComponentPro.Globalization;
using ComponentPro.Diagnostics;
using System.Threading.Tasks;


#pragma warning disable
namespace ComponentPro.Net
{
    /// <summary>
    /// The Secure File Transfer Protocol (SFTP) component.
    /// </summary>
    public partial class Sftp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
    {
        #region Events

        #region Event: ListItemReceived

        
        /// <summary>
        /// Occurs when an item is returned by the SFTP server. 
        /// Occurs only if this class is directly listing directory and not using raw strings.
        /// </summary>
        /// <remarks>
        /// The SftpListItemReceived event is raised when listing operations are in execution and each time the component receives a list item directory. 
        /// The EventArgs for SftpListItemReceived event allow you to access the item's path, type and the item itself.You can create your own view to 
        /// your application using the data received by the SftpListItemReceived event.
        /// </remarks>
        public event EventHandler<SftpListItemReceivedEventArgs> ListItemReceived {
            // Adding a handler is lock-free. The combined delegate is swapped in only if the field
            // still holds the value read earlier; otherwise the loop retries with the newer list,
            // so a concurrent add is never lost.
            add {
                EventHandler<SftpListItemReceivedEventArgs> d1 = _listItemReceived;
                EventHandler<SftpListItemReceivedEventArgs> d2;
                do {
                    d2 = d1;
                    EventHandler<SftpListItemReceivedEventArgs> d3 = (EventHandler<SftpListItemReceivedEventArgs>) System.Delegate.Combine (d2, value);
                    d1 = System.Threading.Interlocked.CompareExchange (ref _listItemReceived , d3 , d2 );
                } while (d1 != d2);
            }
            // Removing a handler uses the same compare-and-swap retry loop, so a removal that
            // races with another subscription is not lost.
            remove {
                EventHandler<SftpListItemReceivedEventArgs> d1 = _listItemReceived;
                EventHandler<SftpListItemReceivedEventArgs> d2;
                do {
                    d2 = d1;
                    EventHandler<SftpListItemReceivedEventArgs> d3 = (EventHandler<SftpListItemReceivedEventArgs>) System.Delegate.Remove (d2, value);
                    d1 = System.Threading.Interlocked.CompareExchange (ref _listItemReceived , d3 , d2);
                } while (d1 != d2);
            }
        }
        #endregion
        #endregion

        #region Implementation of IRemoteFileSystem

        object[] IRemoteFileSystem.GetConnectionParameters ()
        {
            return connectArgs;
        }

        object[] IRemoteFileSystem.GetAuthenticationParameters ()
        {
            return authArgs;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets directory separators used by the file system.
        /// </summary>
        public override char[] DirectorySeparators {
            get {
                // Only a Windows server uses the default separators; every other server OS,
                // including Other, uses Unix separators.
                if (_serverOs == RemoteServerOs.Windows)
                    return FileSystemPath.DefaultDirectorySeparators;
                else
                    return FileSystemPath.UnixDirectorySeparators;
            }
        }

        /// <summary>
        /// Gets invalid path characters used by the file system.
        /// </summary>
        public override char[] InvalidPathChars {
            get {
                return FileSystemPath.invalidPathChars;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether GetStreamForWriting accepts non-null FileInfoBase to determine target path.
        /// </summary>
        protected internal override CanGetStreamResult CanGetStreamForWriting {
            get {
                return CanGetStreamResult.Yes;
            }
        }


        /// <summary>
        /// Gets a value that indicates whether GetStreamForReading accepts non-null FileInfoBase to determine target path.
        /// </summary>
        protected internal override CanGetStreamResult CanGetStreamForReading {
            get {
                return CanGetStreamResult.Yes;
            }
        }

        #endregion

        #region Methods

        #region Method: CreateFileInfo

        /// <summary>
        /// Creates a FileInfoBase instance for the specified path and its type.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="originalPath"></param>
        /// <param name="isFile"></param>
        /// <returns>FileInfoBase instance.</returns>
        public override FileInfoBase CreateFileInfo (String path, string originalPath, bool isFile)
        {
            // The path is made absolute before the info object is built, so relative input is
            // resolved against the current directory.
            path = GetAbsolutePath (path);

            uint flags = 0;
            // A flag is set for directory items only; file items keep zero flags.
            if (!isFile)
                flags |= 16384u;

            SftpFileAttributes attribs = new SftpFileAttributes (flags);
            attribs.Size = (-1);
            return new SftpFileInfo (this, path, attribs);
        }


        #endregion

        #region Method: CreateFileInfoSync

        /// <summary>
        /// Creates a FileInfoBase instance for the specified path.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="asyncOp"></param>
        /// <param name="infoParts"></param>
        /// <returns>FileInfoBase instance or null if there's no information on the object.</returns>
        protected internal override FileInfoBase CreateFileInfoSync (String path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
        {
            SftpFileInfo info = (SftpFileInfo) GetItemInfoSync (path, infoParts, asyncOp);

            // When the server has no information, a placeholder regular-file entry is returned
            // with size -1 and minimum dates, so the result is never null.
            if (info == null) {
                path = GetAbsolutePath (path);
                info = new SftpFileInfo (this, path, -1, SftpFileType.RegularFile, DateTime.MinValue, DateTime.MinValue);
            }
            return info;
        }

        #endregion

        #region Method: CreateItemCollection

        /// <summary>
        /// Creates empty FileInfoCollection.
        /// </summary>
        /// <returns>FileInfoCollection instance.</returns>
        protected internal override FileInfoCollection CreateItemCollection ()
        {
            return new SftpFileInfoCollection ();
        }

        #endregion

        #region Method: ValidatePath

        /// <summary>
        /// Validates that SFTP path doesn't contain invalid characters.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="paramName"></param>
        protected internal override void ValidatePath (string path, string paramName)
        {
            FileSystemPath.ValidateRemotePath (path, paramName);
        }

        /// <summary>
        /// Validates that SFTP path doesn't contain invalid characters.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="paramName"></param>
        protected internal override void ValidatePathCanBeEmpty (string path, string paramName)
        {
            FileSystemPath.ValidateRemotePathCanBeEmpty (path, paramName);
        }

        #endregion

        #region Method: GetStreamForWriting

        /// <summary>
        /// Gets stream for writing to path specified.
        /// There are certain restrictions involved with the returned object: most of the time you need to close
        /// the stream for the operation to complete (it is even better to dispose it or call this
        /// method within using statement, to release associated resources as soon as possible).
        /// </summary>
        /// <param name="file"></param>
        /// <param name="offset"></param>
        /// <param name="asyncOp"></param>
        /// <returns>Stream that represents the UPLOAD operation on the SFTP server.</returns>
        protected internal override Stream GetStreamForWriting (FileInfoBase file, long offset, System.ComponentModel.AsyncOperation asyncOp)
        {
            // The target is taken from file.FullName and the offset is measured from the start of
            // the file, which is why a non-null file info is required.
            return GetUploadStreamSync (file.FullName, SeekOrigin.Begin, offset, asyncOp);
        }

        #endregion

        #region Method: GetStreamForReading

        /// <summary>
        /// Gets stream for reading from path specified.
        /// Note that there are certain restrictions involved with the returned object: in general you need to close
        /// the stream for the operation to complete (it is even better to dispose it or call this
        /// method within using statement, to release associated resources as soon as possible).
        /// </summary>
        /// <param name="file"></param>
        /// <param name="offset"></param>
        /// <param name="asyncOp"></param>
        /// <returns>Stream that represents the DOWNLOAD operation on the SFTP server.</returns>
        protected internal override Stream GetStreamForReading (FileInfoBase file, long offset, System.ComponentModel.AsyncOperation asyncOp)
        {
            // Like writing, reading needs a non-null file info and counts the offset from the
            // start of the file.
            return GetDownloadStreamSync (file.FullName, SeekOrigin.Begin, offset, asyncOp);
        }

        #endregion
        #region Method: FileSystemFeatures

        /// <summary>
        /// Specifies which features are supported by this FileSystem.
        /// Subclasses should override this member and return the appropriate enumeration.
        /// </summary>
        public override FileSystemFeatures FileSystemFeatures {
            get {
                return _fileSystemFeatures;
            }
        }

        /// <summary>
        /// Creates a copy of this object.
        /// </summary>
        /// <returns>Copy of this instance.</returns>
        protected internal override FileSystem Clone ()
        {
            Sftp copy = new Sftp ();

            CopyMembersToAnotherSystem (copy);

            copy.authArgs = authArgs;
            copy.connectArgs = connectArgs;
            copy._UserName = _UserName;
            copy._ServerName = _ServerName;
            copy._ServerPort = _ServerPort;
            copy._Config = _Config.Clone ();

            copy._AsciiFileSearchConditions = _AsciiFileSearchConditions;

            copy._FailureMaxRetires = _FailureMaxRetires;

            copy._FailureDelay = _FailureDelay;

            copy._Encoding = _Encoding;
            copy._serverOs = _serverOs;
            copy._timeout = _timeout;
            copy.maxDownloadSpeed = maxDownloadSpeed;
            copy.maxUploadSpeed = maxUploadSpeed;
            copy._Config = _Config;
            copy.proxy = proxy;
            copy._tranferType = _tranferType;

            copy._Encoding = _Encoding;
            copy._serverOs = _serverOs;
            copy._timeout = _timeout;
            copy.maxDownloadSpeed = maxDownloadSpeed;
            copy.maxUploadSpeed = maxUploadSpeed;
            copy._Config = _Config;

            copy._socketFactory = _socketFactory;


            copy._globalCommandTimeoutMs = _globalCommandTimeoutMs;
            copy._LingerTime = _LingerTime;
            copy._useEventSelect = _useEventSelect;
            copy._disabledConnectionCheck = _disabledConnectionCheck;
            copy._listItemReceived = _listItemReceived;
            copy._reconnect = _reconnect;

            return copy;
        }

        #endregion

        #region Method: GetFileChecksumSync

        /// <summary>
        /// Gets the checksum of the file.
        /// </summary>
        /// <param name="path">Path to file on the SFTP server.</param>
        /// <param name="offset">Offset in the file to start calculating checksum from.</param>
        /// <param name="length">Length of data to calculate checksum for.</param>
        /// <param name="type"></param>
        /// <param name="asyncOp"></param>
        /// <returns>File checksum.</returns>
        protected internal override Checksum GetFileChecksumSync (FileChecksumType type, string path, long offset, long length, System.ComponentModel.AsyncOperation asyncOp)
        {
            string algorithm = Checksum.GetAlgorithmName (type);

            // A single algorithm is requested, covering the given offset and length.
            return CalculateChecksum (path, new string[] { algorithm }, offset, length, true, null);
        }

        #endregion

        #region Method: Config

        /// <summary>
        /// Secure shell options.
        /// </summary>
        public SftpConfig Config {
            get {
                return _Config;
            }

            set {
                // A null config is rejected, so the getter never returns null after a set.
                if (value == null)
                    throw new ArgumentNullException ("value");
                _Config = value;
            }
        }

        #endregion


        #region Method: MaxDownloadSpeed

        /// <summary>
        /// Gets or sets maximum bytes per seconds component can receive.
        /// </summary>
        public int MaxDownloadSpeed {
            get {
                return maxDownloadSpeed;
            }

            set {
                // Zero is allowed here and only negative values are rejected.
                if (value < 0)
                    throw new ArgumentOutOfRangeException ("value", value, "Argument is out of range of valid values.");

                // The lock keeps the stored limit and the live stream's limit in step while other
                // threads change them. A limit set before the stream exists is only stored here.
                lock (_lockObj) {
                    maxDownloadSpeed = value;

                    if (throttledChannel != null) {

                        throttledChannel.MaximumReadKilobytesPerSecond = maxDownloadSpeed;
                    }
                }
            }
        }

        #endregion
        #region Method: MaxUploadSpeed

        /// <summary>
        /// Gets or sets maximum bytes per seconds component can send.
        /// </summary>
        public int MaxUploadSpeed {
            get {
                return maxUploadSpeed;
            }

            set {
                if (value < 0)
                    throw new ArgumentOutOfRangeException ("value", value, "Argument is out of range of valid values.");

                // This works the same as the download limit: the value is always stored, and it is
                // pushed to the live stream only when one exists.
                lock (_lockObj) {
                    maxUploadSpeed = value;

                    if (throttledChannel != null) {
                        this.throttledChannel.MaximumWriteKilobytesPerSecond = maxUploadSpeed;
                    }
                }
            }
        }

        #endregion
        #region Method: Encoding

        /// <summary>
        /// Character encoding for the current connection.
        /// </summary>
        public Encoding Encoding {
            get {
                return _Encoding;
            }

            set {
                if (value == null)
                    throw new ArgumentNullException ("value");

                // Connection objects are updated only when the encoding actually changes. Those
                // not yet created get nothing here.
                if (_Encoding != value) {
                    _Encoding = value;

                    if (sftpSession != null) {
                        sftpSession.Encoding = value;
                    }

                    if (_driver != null)
                        _driver.Encoding = value;
                }
            }
        }


        #endregion
        #region Method: State

        /// <summary>
        /// The current connection state.
        /// </summary>
        public RemoteFileSystemState State {
            get {
                return _state;
            }

        }

        #endregion

        #region Method: ServerOs

        /// <summary>
        /// Gets or set the underlying server's operating system.
        /// </summary>
        public RemoteServerOs ServerOs {
            get {
                return _serverOs;
            }

            set {
                // The range check depends on Unix and Other being the first and last values of the
                // enum.
                if (value < RemoteServerOs.Unix || value > RemoteServerOs.Other)
                    throw new ArgumentOutOfRangeException ("value", value, "Argument is out of range of valid values.");

                _serverOs = value;
            }
        }

        #endregion

        #region Method: TransferType

        /// <summary>
        /// Gets or sets ASCII or Binary transfer type.
        /// </summary>
        public FileTransferType TransferType {
            get {
                return _tranferType;
            }

            set {
                // The range check depends on Binary and Ascii being the bounds of the enum.
                if (value < FileTransferType.Binary || value > FileTransferType.Ascii)
                    throw new ArgumentOutOfRangeException ("value", value, "Argument is out of range of valid values.");
                _tranferType = value;
            }
        }
        #endregion

        #region Method: Timeout

        /// <summary>
        /// Gets or sets the waiting time (in milliseconds) before requests completes. 
        /// </summary>
        public int Timeout {
            get {
                // Int32.MaxValue is the internal form of no limit and is shown to callers as -1.
                return (_timeout == Int32.MaxValue) ? -1 : _timeout;
            }

            // -1 and 0 both mean no limit and are stored as Int32.MaxValue, which the getter
            // reports back as -1. Values from 1 to 999 are raised to 1000. For example, setting
            // 500 and then reading gives 1000.
            set {
                if (value < -1)
                    throw new ArgumentOutOfRangeException ("value", value, "Argument is out of range of valid values.");
                else if (value < 1)
                    value = Int32.MaxValue;
                else if (value < 1000)
                    value = 1000;

                // The new value is pushed to each live connection object under the same lock, so
                // later requests use the new timeout.
                lock (_lockObj) {
                    _timeout = value;

                    if (_driver != null)
                        _driver.Timeout = value;

                    if (sftpSession != null) {
                        sftpSession.Timeout = value;
                    }

                    if (_MainChannel != null)
                        _MainChannel.Timeout = value;
                }
            }
        }
        #endregion
     #region Method: GetAbsolutePath

        /// <summary>
        /// Converts the specified path string to an absolute path.
        /// </summary>
        public String GetAbsolutePath (String path)
        {
            // A null base makes the path resolve against the current directory.
            return ResolveSftpPath (null, path, false);
        }
        #endregion

        #region Method: GetHomeDirectory

        /// <summary>
        /// Returns the remote host home directory.
        /// </summary>
        public string GetHomeDirectory ()
        {
            string home_dir;

            lock (_lockObj) {
                // The server OS and home directory are determined under the lock, so concurrent
                // callers do not query them twice.
                CheckAndGetServerOs ();

                home_dir = currentDirectory;
            }
            return home_dir;
        }
        #endregion

        #region Method: CreateSymlink

        /// <summary>
        /// Creates a symbolic link.
        /// </summary>
        /// <param name="newLinkPath">Path for new link on the remote host.</param>
        /// <param name="existingPath">Path to an existing file or directory on remote host.</param>
        public void CreateSymlink (string newLinkPath, string existingPath)
        {
            FileSystemPath.ValidateRemotePath (newLinkPath, "newLinkPath");

            FileSystemPath.ValidateRemotePath (existingPath, "existingPath");

            CreateSymlinkSync (newLinkPath, existingPath, null);
        }
        #endregion
        #region Method: Rename

        /// <summary>
        /// Renames or moves a file or directory.
        /// Doesn't replace an item with the same name that exists in the new location if it's already present.
        /// To replace existing file or directory, call DeleteFile or DeleteDirectory first and then this method.
        /// Note: remote host may not allow renaming existing directories using this method. 
        /// </summary>
        /// <param name="path">Current path to the item on the remote host.</param>
        /// <param name="newPath">New path for the item on the remote host.</param>
        public override void Rename (string path, string newPath)
        {
            FileSystemPath.ValidateRemotePath (path, "path");
            FileSystemPath.ValidateRemotePath (newPath, "newPath");

            RenameSync (path, newPath, null, null);
        }
        #endregion
        #region Method: DeleteFile

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        public override void DeleteFile (string path)
        {
            FileSystemPath.ValidateRemotePath (path, "path");

            DeleteFileSync (path, null, null);
        }
        #endregion
        #region Method: GetFileSystemInfo

        /// <summary>
        /// Gets information about file system on the server.
        /// </summary>
        /// <param name="path">Path to get information for.</param>
        /// <returns>Information about file system.</returns>
        public SftpFileSystemInfo GetFileSystemInfo (string path)
        {
            FileSystemPath.ValidateRemotePath (path, "path");

            return GetFileSystemInfoC (path, null);
        }
        #endregion
        #region Method: SetCurrentDirectory

        /// <summary>
        /// Sets the current working directory.
        /// </summary>
        /// <param name="path">Name of the directory to be set as the current working directory.</param>
        public override void SetCurrentDirectory (String path)
        {
            // An empty path is accepted here, unlike in most other operations.
            FileSystemPath.ValidateRemotePathCanBeEmpty (path, "path");

            SetCurrentDirectorySync (path, null);
        }
        #endregion
        #region Method: CreateDirectory

        /// <summary>
        /// Creates a new directory. 
        /// </summary>
        /// <param name="path">Path of the new directory.</param>
        /// <returns>Full path to newly created directory.</returns>
        public override String CreateDirectory (String path)
        {
            FileSystemPath.ValidateRemotePath (path, "path");

            return CreateDirectorySync (path, null, null);
        }
        #endregion
        #region Method: DeleteDirectory

        /// <summary>
        /// Deletes the specified directory.
        /// </summary>
        public override void DeleteDirectory (string path)
        {
            FileSystemPath.ValidateRemotePath (path, "path");

            DeleteDirectorySync (path, null, null);
        }
        #endregion

        #region Method: GetSymlinkPath

        /// <summary>
        /// Gets file or directory path referenced by the symbolic link.
        /// </summary>
        /// <param name="remotePath">Path to symbolic link. Note this is not a return value but a full physical path to symbolic link.</param>
        /// <returns>Full path referenced by the symbolic link or the link path if remotePath param doesn't point to a symolic link.</returns>
        public string GetSymlinkPath (String remotePath)
        {
            ValidatePath (remotePath, "remotePath");

            return ResolveSymlinkSync (remotePath, null);
        }

        #endregion

        #region Method: SetFileAttributes

        /// <summary>
        /// Sets file attributes on the remote host.
        /// </summary>
        /// <param name="remotePath">Path to remote file or directory.</param>
        /// <param name="attributes">Attributes to apply to the remote file or directory.</param>
        public void SetFileAttributes (string remotePath, SftpFileAttributes attributes)
        {
            ValidatePath (remotePath, "remotePath");

            if (attributes == null)
                throw new ArgumentNullException ("attributes");

            SetFileAttributesSync (remotePath, attributes, null);
        }

        #endregion
        #region Method: SetLastWriteTime

      
        /// <summary>
        /// Sets last write time of remote file or directory. 
        /// </summary>
        /// <param name="path">Path to the remote item.</param>
        /// <param name="newDateTime">New date and time parameter.</param>
        /// <exception cref="SftpException">Thrown if the operation is not supported by the remote host.</exception>
        /// <remarks>
        /// <para>SFTP is able set last write time for files or directories on the remote system.</para>
        /// <para>Server must support SFTP version 4.0 or higher to support this method. SftpException is thrown if it is not the case.</para>
        /// </remarks>
        public override void SetLastWriteTime (string path, DateTime newDateTime)
        {
            FileSystemPath.ValidateRemotePath (path, "path");

            SetLastWriteTimeSync (path, newDateTime, null);
        }

       
        #endregion
    

        #region Method: GetUploadStream

        /// <summary>
        /// Gets data stream that will be written to the remote host when application writes to it.
        /// This method will truncate existing file or create new file for writing.
        /// </summary>
        /// <param name="remotePath">Path to file to write data to.</param>
        public Stream GetUploadStream (string remotePath)
        {
            // The write starts at offset 0 from the beginning, which truncates an existing file or
            // creates a new one.
            return GetUploadStream (remotePath, SeekOrigin.Begin, 0);
        }

        #endregion

        #region Method: GetDownloadStream

        /// <summary>
        /// Gets a stream to read data from the specified file.
        /// </summary>
        /// <param name="remotePath">Path on the remote SFTP server file to read data from.</param>
        public Stream GetDownloadStream (string remotePath)
        {
            // Reading starts at the beginning of the file.
            return GetDownloadStream (remotePath, SeekOrigin.Begin, 0);
        }

        #endregion

        #region Method: GetStream

        /// <summary>
        /// Gets file stream that can be used for reading or modifying the file contents.
        /// Append mode opens the file with Write access; other modes use ReadWrite access.
        /// </summary>
        /// <param name="remotePath">File path on remote host.</param>
        /// <param name="mode">File mode, defines how the file is opened.</param>
        /// <returns>File stream that has to be closed when not needed.</returns>
        public Stream GetStream (string remotePath, FileMode mode)
        {
            FileAccess access;

            // Append gets Write-only access because the Append and Write rule above rejects any
            // other access with Append.
            if (mode == FileMode.Append)
                access = FileAccess.Write;
            else
                access = FileAccess.ReadWrite;
            return GetStream (remotePath, mode, access);
        }

        #endregion

        #region Method: GetStream

        #region InnerMethod: ValidateMode_Access

        static void ValidateMode_Access (FileMode mode, FileAccess access)
        {
            // Truncate needs write access, and Append is accepted only with Write access and never
            // with ReadWrite. This matches the two-argument GetStream, which picks Write for
            // Append.
            if (mode == FileMode.Truncate && access == FileAccess.Read)
                throw new ArgumentException ("Cannot use Truncate mode with Read access.");

            if (mode == FileMode.Append && access != FileAccess.Write)
                throw new ArgumentException ("Append mode has to be used only with Write access.");
        }

        #endregion

        #region InnerMethod: InnerGetStream

        private void InnerGetStream (string remotePath, FileMode mode, FileAccess access,
            out SftpOpenFlags flags, out bool truncate)
        {
            ValidatePath (remotePath, "remotePath");

            ValidateMode_Access (mode, access);

            // Both out values are reset before the switches, so only the flags chosen below are
            // passed on.
            flags = 0;
            truncate = false;

            // Each FileMode is mapped onto SFTP open flags. Open and Truncate do not set Create,
            // so the file must already exist.
            switch (mode) {
                case FileMode.Append:
                    flags |= SftpOpenFlags.Append | SftpOpenFlags.Create;
                    break;
                case FileMode.Create:
                    flags |= SftpOpenFlags.Create | SftpOpenFlags.Truncate;
                    break;
                case FileMode.CreateNew:
                    // Exclude with Create makes the open fail when the file already exists, which
                    // gives the same meaning as CreateNew.
                    flags |= SftpOpenFlags.Create | SftpOpenFlags.Exclude;
                    break;
                case FileMode.OpenOrCreate:
                    flags |= SftpOpenFlags.Create;
                    break;
                case FileMode.Truncate:
                    // Truncate sets no open flag. It is returned separately and applied by the
                    // opener.
                    truncate = true;
                    break;
                case FileMode.Open:
                    break;
                default:
                    throw new ArgumentOutOfRangeException ("mode", mode, "Argument is out of range of valid values.");
            }

            switch (access) {
                case FileAccess.Read:
                    flags |= SftpOpenFlags.Read;
                    break;
                case FileAccess.ReadWrite:
                    flags |= SftpOpenFlags.Read | SftpOpenFlags.Write;
                    break;
                case FileAccess.Write:
                    flags |= SftpOpenFlags.Write;
                    break;
                default:
                    throw new ArgumentOutOfRangeException ("access", access, "Argument is out of range of valid values.");
            }
        }

        #endregion

        #endregion
        #region Method: GetStream

        /// <summary>
        /// Gets file stream that can be used for reading or modifying the file contents.
        /// </summary>
        /// <param name="remotePath">File path on remote host.</param>
        /// <param name="mode">File mode, defines how the file is opened.</param>
        /// <param name="access">How able application is to modify the file.</param>
        /// <returns>File stream that has to be closed when not needed.</returns>
        public Stream GetStream (string remotePath, FileMode mode, FileAccess access)
        {
            SftpOpenFlags flags;
            bool truncate;
            InnerGetStream (remotePath, mode, access, out flags, out truncate);

            // The stream is opened with no async operation, so the call blocks.
            return OpenSftpFile (remotePath, flags, truncate, null);
        }

        #endregion
   
        #region Method: GetCurrentDirectory

        /// <summary>
        /// Returns the current directory.
        /// </summary>
        public override String GetCurrentDirectory ()
        {
            // This returns the cached directory and does not ask the server.
            return currentDirectory;
        }
        #endregion

       
       
        #region Methods (ListDirectory and related ones)
        #region Method: ListDirectory

        /// <summary>
        /// Lists directory contents. All subdirectories are included in the collection.
        /// </summary>
        /// <returns>Collection of the items in the current directory.</returns>
        public override FileInfoCollection ListDirectory ()
        {
            return ListDirectorySync (null, null, null, 0, null);
        }

        /// <summary>
        /// Lists directory contents. All subdirectories are included in the collection.
        /// </summary>
        /// <param name="searchCondition">Search condition that will be used to filter out undesired items.</param>
        /// <returns></returns>
        public override FileInfoCollection ListDirectory (SearchCondition searchCondition)
        {
            return ListDirectorySync (null, null, searchCondition, 0, null);
        }

        /// <summary>
        /// Lists items in the specified directory.
        /// </summary>
        /// <param name="path">Path to directory on the server.</param>
        /// <returns>Collection of the items in the specified directory.</returns>
        public override FileInfoCollection ListDirectory (String path)
        {
            // The same path is passed as both the listing path and the original path.
            return ListDirectorySync (path, path, null, 0, null);
        }

        /// <summary>
        /// Lists items in the specified directory.
        /// </summary>
        /// <param name="path">Path to directory on the server.</param>
        /// <param name="searchCondition">Search condition that will be used to filter out undesired items.</param>
        /// <returns>Collection os items.</returns>
        public override FileInfoCollection ListDirectory (String path, SearchCondition searchCondition)
        {
            return ListDirectorySync (path, path, searchCondition, 0, null);
        }

        #endregion
        #region Method: ListRawName

        /// <summary>
        /// Lists raw listing of requested path.
        /// </summary>
        /// <returns>String array where each element is a line from the response</returns>
        public string[] ListRawName ()
        {
            return InnerListName (null, null, null);
        }

        /// <summary>
        /// Lists raw listing of requested path.
        /// </summary>
        /// <param name="path">Path to item to get listing for.</param>
        /// <returns>String array where each element is a line from the response</returns>
        public string[] ListRawName (String path)
        {
            return InnerListName (path, null, null);
        }

        /// <summary>
        /// Lists raw listing of requested path.
        /// </summary>
        /// <param name="path">Path to item to get listing for.</param>
        /// <param name="searchCondition">Condition used to filter out undesired items.</param>
        /// <returns>String array where each element is a line from the response</returns>
        public string[] ListRawName (String path, SearchCondition searchCondition)
        {
            return InnerListName (path, searchCondition, null);
        }

        #endregion
        #region Method: ListName

        /// <summary>
        /// This method lists current directory and returns string array whereas ListDirectory method creates
        /// a FileInfoCollection.
        /// This function returns just file names, not paths.
        /// </summary>
        /// <returns>String array where each element is a name of a file.</returns>
        public override string[] ListName ()
        {
            return ListNameSync ((string) null, null, null);
        }

        /// <summary>
        /// This method lists contents of the specified directory and returns string array whereas ListDirectory method creates
        /// a FileInfoCollection.
        /// This function returns just file names, not paths.
        /// </summary>
        /// <param name="path">Path of folder to list.</param>
        public override string[] ListName (String path)
        {
            return ListNameSync (path, null, null);
        }

        /// <summary>
        /// This method lists contents of the specified directory and returns string array whereas ListDirectory method creates
        /// a FileInfoCollection.
        /// This function returns just file names, not paths.
        /// </summary>
        /// <param name="path">Path of folder to list.</param>
        /// <param name="searchCondition">Specifies a search pattern to use to select which file names to return.</param>
        public override string[] ListName (String path, SearchCondition searchCondition)
        {
            return ListNameSync (path, searchCondition, null);
        }

        #endregion
        #endregion

        #region Method: FileExists

        /// <summary>
        /// Determines whether the given file exists or not.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns>True if the specified file exists; false otherwise.</returns>
        public override bool FileExists (string filePath)
        {
            FileSystemPath.ValidateRemotePath (filePath, "filePath");
            return FileExistsSync (filePath, null);
        }
        #endregion
        #region Method: DirectoryExists

        /// <summary>
        /// Determines whether the given directory exists or not.
        /// </summary>
        /// <param name="directoryPath">Path of folder to check existence of.</param>
        /// <returns>True if the specified directory exists; false otherwise.</returns>
        /// <remarks>
        /// This method will return false if any of parent folders don't exist.
        /// </remarks>
        public override bool DirectoryExists (string directoryPath)
        {
            FileSystemPath.ValidateRemotePath (directoryPath, "directoryPath");
            // This returns false when any parent folder is missing, instead of throwing.
            return DirectoryExistsSync (directoryPath, null);
        }
        #endregion
      
     
        #region Method: GetServerTimeDifference

        /// <summary>
        /// Allows you to determine time difference between server time and client machine time.
        /// This method works by uploading a temp file to the server.
        /// </summary>
        /// <returns></returns>
        public TimeSpan GetServerTimeDifference ()
        {
           
            return InnerGetServerTimeDifference (null);
        }

        /// <summary>
        /// Allows you to determine time difference between server time and client machine time.
        /// This method works by uploading a temp file to the server.
        /// </summary>
        TimeSpan InnerGetServerTimeDifference (AsyncOperation asyncOp)
        {
            // The state is checked before any local temp file is created, so a call in the wrong
            // state leaves nothing to clean up.
            CheckState ();

            //  get the temp file name
            string tmpName = System.IO.Path.GetTempFileName ();

            // create an empty local file, upload it and compare its last write time on the server with ours
            StreamWriter outFile = new StreamWriter (tmpName, true);
            LogMessage (ComponentPro.Diagnostics.TraceEventType.Verbose, 0,
            "This is a temp file was uploaded by the UltimateSftp component\r\n" +
            "The file is used to compute the time difference between this server and a client PC and should be deleted within seconds.\r\n" +
            "The user who uploaded it was {0} at {1} (client time).", new object[] { this._UserName, DateTime.Now.ToLongTimeString () });
            outFile.Close ();

            bool oldPreserveRemoteFileDateTime = RestoreFileProperties;

            try {
                // This is turned off so the upload does not copy the local timestamp onto the
                // server file; the server must stamp the file with its own clock.
                RestoreFileProperties = false;

                string file_name = System.IO.Path.GetFileName (tmpName);
                // The server file gets the bare temp name and is written relative to the current
                // remote directory.
                new DiskFileSystem ().CopyToSync (null, tmpName, 0, this, null, file_name, 0, -1, asyncOp);

                try {
                    // The local time is taken just before the server time is read, so both
                    // readings come from roughly the same moment.
                    DateTime before = DateTime.Now;

                    DateTime after = GetLastWriteTime (file_name);

                    // The result is positive when the server clock is behind the local clock. For
                    // example, local 12:00:05 minus server 12:00:00 gives +5 seconds. The network
                    // round trip of the upload is counted in the result.
                    return (before - after);
                }
                finally {
                    // The uploaded copy is deleted in an inner finally, so it is removed from the
                    // server even when reading its time fails; the local temp file is handled by
                    // the outer finally.
                    DeleteFileSync (file_name, null, asyncOp);
                }
            }
            catch {
                // Any failure in uploading, reading the time or deleting is reported as one
                // SftpException with Unsupported status, and the original exception is dropped.
                throw new SftpException ("Operation is not supported", SftpExceptionStatus.Unsupported);
            }
            finally {
                System.IO.File.Delete (tmpName);

                // The caller's RestoreFileProperties value is put back on every path, including
                // the failure path above.
                RestoreFileProperties = oldPreserveRemoteFileDateTime;
            }
        }

        #endregion


        public FileSystemTransferStatistics SetMultipleFilesAttributes (string remotePath, SftpFileAttributes attributes,
                bool recursive, SearchCondition searchCondition)
        {
            // buildTree defaults to false in this overload.
            return SetMultipleFilesAttributes (remotePath, attributes, false, recursive, searchCondition);
        }

        public FileSystemTransferStatistics SetMultipleFilesAttributes (string remotePath, SftpFileAttributes attributes,
            bool buildTree, bool recursive, SearchCondition searchCondition)
        {
            return SetMultipleFilesAttributes (remotePath, null, attributes, buildTree, recursive, searchCondition);
        }

        #region Method: SetMultipleFilesAttributes

        private void InnerSetMultipleFilesAttributes (string remotePath, object[] filesToSet, SftpFileAttributes attributes)
        {
            // Either a remote path or a non-empty list of files is required. When a path is given,
            // it may be empty but must contain no invalid characters.
            if (remotePath == null) {
                if (filesToSet == null || filesToSet.Length == 0)
                    throw new ArgumentException ("No directory path or files specified to set attributes.");
            }
            else {
                ValidatePathCanBeEmpty (remotePath, "remotePath");
            }

            if (attributes == null)
                throw new ArgumentNullException("attributes");
        }

        /// <summary>
        /// Recursively sets file attributes inside a folder or files specified by path and search condition.
        /// </summary>
        /// <param name="remotePath">Remote folder containing files to update the attributes for.</param>
        /// <param name="searchCondition">Search condition that will be used to filter out items that don't match specified patterns.</param>
        /// <param name="filesToSet">List of file or directory paths to apply attributes to. Specify null to set attributes based on remote path and search condition.</param>
        /// <param name="attributes">Attributes to apply to the remote item. File type attribute will be ignored.</param>
        /// <param name="buildTree"></param>
        /// <param name="recursive">True to apply attributes recursively; false otherwise.</param>
        /// <returns>Statistics of the operations completed.</returns>
        public FileSystemTransferStatistics SetMultipleFilesAttributes (string remotePath, object[] filesToSet, SftpFileAttributes attributes,
            bool buildTree, bool recursive, SearchCondition searchCondition)
        {
            InnerSetMultipleFilesAttributes (remotePath, filesToSet, attributes);

            // Symlinks that point outside the tree are skipped and raise no error.
            return SetMultipleFilesAttributesSync (remotePath, filesToSet, attributes, buildTree, recursive, searchCondition,
                SymlinksResolveAction.Skip, 0, false, null);
        }

        #endregion

        #region Event: SetMultipleFilesAttributesCompleted

        ///<summary>
        /// Occurs when an asynchronous SetMultipleFilesAttributes operation completes.
        ///</summary>
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> SetMultipleFilesAttributesCompleted {
            // Adding a handler uses the same lock-free compare-and-swap loop as ListItemReceived.
            add {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>
                    h1 = _setMultipleFilesAttributesCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>
                    h2;
                do {
                    h2 = h1;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>
                        h3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)
                             System.Delegate.Combine (h2, value);
                    h1 =
                    System.Threading.Interlocked.CompareExchange (
                        ref _setMultipleFilesAttributesCompleted, h3, h2);
                } while (h1 != h2);
            }
            // Removing a handler uses the same compare-and-swap loop as adding.
            remove {
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>
                    h1 = _setMultipleFilesAttributesCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>
                    h2;
                do {
                    h2 = h1;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>
                        h3 = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)
                             System.Delegate.Remove (h2, value);
                    h1 =
                        System.Threading.Interlocked
                            .CompareExchange (ref _setMultipleFilesAttributesCompleted, h3, h2);
                } while (h1 != h2);
            }
        }

        #endregion

        #region Method: OnSetMultipleFilesAttributesCompleted

        ///<summary>
        /// Raises the SetMultipleFilesAttributesCompleted event.
        ///</summary>
        ///<param name="sender"></param>
        ///<param name="e">An AsyncCompletedEventArgs that contains the event data.</param>
        [EditorBrowsable (EditorBrowsableState.Never)]
        [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
        [Browsable (false)]
        protected virtual void OnSetMultipleFilesAttributesCompleted (object sender,
                    ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // The handler is copied to a local first, so a concurrent unsubscribe cannot turn it
            // null between the check and the call.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> h = _setMultipleFilesAttributesCompleted;

            if (h != null) {
                h (sender, e);
            }
        }
        #endregion

        #region Method: SetMultipleFilesAttributesAsync

        /// <summary>
        /// Recursively sets file attributes inside a folder or files specified by path and search condition, 
        /// asynchronously.
        /// </summary>
        /// <param name="remotePath">Remote folder containing files to update the attributes for.</param>
        /// <param name="searchCondition">Search condition that will be used to filter out items that don't match specified patterns. Can be null to process all items.</param>
        /// <param name="filesToSet">List of file or directory paths to apply attributes to. Specify null to set attributes based on remote path and search condition.</param>
        /// <param name="attributes">Attributes to apply to the remote item. File type attribute will be ignored.</param>
        /// <param name="buildTree"></param>
        /// <param name="recursive">True to recursively update all items (at any depth); false to set attributes for topmost items only.</param>
        /// <param name="userState"></param>
        /// <returns>A Task that represents the asynchronous operation.</returns>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync (string remotePath, object[] filesToSet,
                SftpFileAttributes attributes, bool buildTree, bool recursive, SearchCondition searchCondition, object userState = null)
        {

            return SetMultipleFilesAttributesAsync (remotePath, filesToSet, attributes, buildTree, recursive,
                searchCondition, OnSetMultipleFilesAttributesCompleted, userState);
        }

        /// <summary>
        /// Sets file or directory attributes asynchronously.
        /// </summary>
        /// <param name="remotePath">Remote folder containing files to update the attributes for.</param>
        /// <param name="attributes">Attributes to apply to the remote item. File type attribute will be ignored.</param>
        /// <param name="recursive">True to apply attributes recursively; false otherwise.</param>
        /// <param name="searchConditions">Search condition that will be used to filter out items that don't match.</param>
        /// <param name="callback">Method to call back when the transfer is complete.</param>
        /// <param name="userState">User object to pass to the callback method.</param>
        /// <returns></returns>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync (string remotePath, SftpFileAttributes attributes,
                bool recursive, SearchCondition searchConditions, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // When no file list is given, the work is driven by remotePath and the search
            // condition alone.
            return SetMultipleFilesAttributesAsync(remotePath, null, attributes, false, recursive, searchConditions, callback, userState);
        }

        /// <summary>
        /// Sets file or directory attributes asynchronously.
        /// </summary>
        /// <param name="remotePath">Remote folder containing files to update the attributes for.</param>
        /// <param name="attributes">Attributes to apply to the remote item. File type attribute will be ignored.</param>
        /// <param name="recursive">True to apply attributes recursively; false otherwise.</param>
        /// <param name="searchConditions">Search condition that will be used to filter out items that don't match.</param>
        /// <param name="userState">User object to pass to the callback method.</param>
        /// <returns></returns>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync (string remotePath, SftpFileAttributes attributes,
                bool recursive, SearchCondition searchConditions, object userState = null)
        {
            return SetMultipleFilesAttributesAsync (remotePath, attributes, recursive, searchConditions,
                OnSetMultipleFilesAttributesCompleted, userState);
        }

        /// <summary>
        /// Sets file or directory attributes asynchronously.
        /// </summary>
        /// <param name="remotePath">Remote folder containing files to update the attributes for.</param>
        /// <param name="attributes">Attributes to apply to the remote item. File type attribute will be ignored.</param>
        /// <param name="buildTree"></param>
        /// <param name="recursive">True to apply attributes recursively; false otherwise.</param>
        /// <param name="searchCondition"></param>
        /// <param name="callback">Method to call back when the transfer is complete.</param>
        /// <param name="userState">User object to pass to the callback method.</param>
        /// <returns></returns>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync (string remotePath, SftpFileAttributes attributes,
            bool buildTree, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            return SetMultipleFilesAttributesAsync (remotePath, null, attributes, buildTree, recursive, searchCondition, callback, userState);
        }

        /// <summary>
        /// Sets file or directory attributes asynchronously.
        /// </summary>
        /// <param name="remotePath">Remote folder containing files to update the attributes for.</param>
        /// <param name="attributes">Attributes to apply to the remote item. File type attribute will be ignored.</param>
        /// <param name="buildTree"></param>
        /// <param name="recursive">True to apply attributes recursively; false otherwise.</param>
        /// <param name="searchCondition"></param>
        /// <param name="userState">User object to pass to the callback method.</param>
        /// <returns></returns>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync (string remotePath, SftpFileAttributes attributes,
            bool buildTree, bool recursive, SearchCondition searchCondition, object userState = null)
        {
            return SetMultipleFilesAttributesAsync(remotePath, attributes, buildTree, recursive, searchCondition, OnSetMultipleFilesAttributesCompleted, userState);
        }

        #endregion

        #endregion

        #region Multi-part download types

        private sealed partial class MultiPartDownloadState
        {
            public bool Completed;
            public int PartCount;
            public ManualResetEvent DoneEvent;
            public long BytesTransferred;
            public bool Aborted;
            public MultiPartDownloadResult Result;
            public string RemotePath;
            public Sftp Client;
            public bool ReportProgress;
            public ProgressFileItem ProgressItem;
            public long FileLength;
            public int FinishedParts;
            public long LastReportedBytes;
            public MultiPartDownloadErrorEventHandler ErrorCallback;
            public MultiPartDownloadCompletedEventHandler CompletedCallback;
            public Sftp.DownloadPart[] Parts;
            /// <summary>
            /// -1 means the remote size has not been read yet.
            /// </summary>
            public long RemoteFileSize = -1;
        }

        private sealed partial class DownloadPart
        {
            internal long Offset;
            internal long Length;
            private readonly Sftp.MultiPartDownloadState state;
            private Sftp client;
            private int index;
            private string localPath;
            internal Exception Error;
            private long position;
            internal Stream Stream;

            public DownloadPart (Sftp.MultiPartDownloadState state, int index, string localPath)
            {
                this.state = state;
                this.index = index;
                this.localPath = localPath;
            }
        }

        #endregion

    }
}
