using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;

namespace ComponentPro.Net
{
    public partial class Sftp : FileSystem, ITraceSource, IRemoteFileSystem, ISecureShellClient
    {
        #region Events

        /// <summary>
        /// Raised when an item of a directory listing has been received.
        /// </summary>
        public event EventHandler<SftpListItemReceivedEventArgs> ListItemReceived
        {
            // The handlers are stored in the ei delegate, so adding and removing follow ordinary
            // delegate combination rules.
            add { ei += value; }
            remove { ei -= value; }
        }

        #endregion

        #region IRemoteFileSystem Implementation

        /// <summary>
        /// Returns the stored array itself, not a copy. Changes a caller makes to the array are
        /// visible to this instance.
        /// </summary>
        object[] IRemoteFileSystem.GetConnectionParameters()
        {
            return ej;
        }

        object[] IRemoteFileSystem.GetAuthenticationParameters()
        {
            return ek;
        }
        #endregion

        #region Overrides

        public override char[] DirectorySeparators
        {
            // Only a server explicitly set to Unix uses the default separators. Windows and
            // Autodetect both use the reserved set.
            get { return dk == RemoteServerOs.Unix ? FileSystemPath.DefaultDirectorySeparators : FileSystemPath.ReservedDirectorySeparators; }
        }

        public override char[] InvalidPathChars
        {
            get { return FileSystemPath.AllInvalidPathChars; }
        }

        /// <summary>
        /// Both directions report OnWrite, so the base class requests a stream only when data is
        /// actually written.
        /// </summary>
        internal protected override CanGetStreamResult CanGetStreamForWriting
        {
            get { return CanGetStreamResult.OnWrite; }
        }

        internal protected override CanGetStreamResult CanGetStreamForReading
        {
            get { return CanGetStreamResult.OnWrite; }
        }

        /// <summary>
        /// Builds the object locally without contacting the server. Size -1 marks the length as
        /// unknown. The 0x4000 extended flag is set only when the item is not a file.
        /// </summary>
        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            path = GetAbsolutePath(path);

            uint extendedFlags = 0;
            if (!isFile) extendedFlags |= 0x4000;
            SftpFileAttributes attributes = new SftpFileAttributes(extendedFlags);
            attributes.Size = -1;

            return new SftpFileInfo(this, path, attributes);
        }

        /// <summary>
        /// Asks the server for the item. When nothing comes back, it returns a placeholder: a
        /// regular file with size -1 and DateTime.MinValue for both times, so callers always get a
        /// non-null object.
        /// </summary>
        internal protected override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts,
            AsyncOperation asyncOp)
        {
            SftpFileInfo fi = (SftpFileInfo)GetItemInfoSync(path, infoParts, asyncOp);
            if (fi == null)
                fi = new SftpFileInfo(this, GetAbsolutePath(path), -1, SftpFileType.RegularFile, DateTime.MinValue,
                    DateTime.MinValue);
            return fi;
        }

        internal protected override FileInfoCollection CreateItemCollection()
        {
            return new SftpFileInfoCollection();
        }

        internal protected override void ValidatePath(string path, string paramName)
        {
            FileSystemPath.ValidateRemotePath(path, paramName);
        }

        internal protected override void ValidatePathCanBeEmpty(string path, string paramName)
        {
            FileSystemPath.ValidateRemotePathCanBeEmpty(path, paramName);
        }

        /// <summary>
        /// The offset is always measured from the start of the file, whatever position the caller
        /// had in mind.
        /// </summary>
        internal protected override System.IO.Stream GetStreamForWriting(FileInfoBase file, long offset,
            AsyncOperation asyncOp)
        {
            return GetUploadStreamSync(file.FullName, SeekOrigin.Begin, offset, asyncOp);
        }

        internal protected override System.IO.Stream GetStreamForReading(FileInfoBase file, long offset,
            AsyncOperation asyncOp)
        {
            return GetDownloadStreamSync(file.FullName, SeekOrigin.Begin, offset, asyncOp);
        }

        public override FileSystemFeatures FileSystemFeatures
        {
            get { return el; }
        }

        /// <summary>
        /// Creates a new Sftp and copies the base members, then the connection and authentication
        /// parameters, settings, limits, timeout, encoding and event handlers. This lets the copy
        /// open a session of its own with the same configuration.
        /// </summary>
        protected internal override FileSystem Clone()
        {
            Sftp result = new Sftp();
            CopyMembersToAnotherSystem(result);

            result.ek = ek;
            result.ej = ej;
            result.b = b;
            result.c = c;
            result.ch = ch;
            result.dr = dr.Clone();
            result.cj = cj;
            result.ck = ck;
            result.cl = cl;
            result.dc = dc;
            result.dk = dk;
            result.g = g;
            result.e = e;
            result.f = f;
            result.dr = dr;
            result.dd = dd;
            result.dq = dq;
            result.dc = dc;
            result.dk = dk;
            result.g = g;
            result.e = e;
            result.f = f;
            result.dr = dr;

            // The handler delegates are shared, so subscribers to this instance are also notified
            // by the copy.
            result.dz = dz;
            result.ea = ea;
            result.dx = dx;
            result.dy = dy;
            result.eb = eb;
            result.ei = ei;
            result.ec = ec;
            return result;
        }

        protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
        {
            // The checksum type is translated to a single server command, and the whole range
            // offset..offset+length is requested through it.
            string cmd = Checksum.GetFileChecksumCommand(type);
            return GetChecksum(path, new string[] { cmd }, offset, length, true, null);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets configuration parameters of the current instance of the <see cref="Sftp" /> class.
        /// </summary>
        public SftpConfig Config
        {
            get
            {
                return dr;
            }
            set
            {
                // A null configuration is refused, so dr is never null after construction.
                if (value == null) throw new ArgumentNullException("value");
                dr = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum speed at which the component can download data.
        /// </summary>
        /// <value>A value in kilobytes per second, or zero if the speed is unlimited.</value>
        /// <exception cref="System.ArgumentOutOfRangeException">The specified value is negative.</exception>
        public int MaxDownloadSpeed
        {
            get { return e; }
            set
            {
                // Negative values are rejected. Zero means no limit.
                if (value < 0) throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                // The field and the active limiter are updated under dp, so a transfer already
                // running picks up the new limit right away.
                lock (dp)
                {
                    e = value;
                    // cx exists only while a limiter is attached. Without one, the value is stored
                    // and applied later.
                    if (cx != null)
                        cx.MaximumReadKilobytesPerSecond = e;
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum speed at which the component can upload data.
        /// </summary>
        /// <value>A value in kilobytes per second, or zero if the speed is unlimited.</value>
        /// <exception cref="System.ArgumentOutOfRangeException">The specified value is negative.</exception>
        public int MaxUploadSpeed
        {
            get { return f; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                lock (dp)
                {
                    f = value;
                    if (cx != null)
                        cx.MaximumWriteKilobytesPerSecond = f;
                }
            }
        }

        /// <summary>
        /// Gets or sets the encoding used for encoding and decoding text during file name conversions, or while accepting commands and command responses.
        /// </summary>
        public Encoding Encoding
        {
            get { return dc; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // The new encoding is pushed to the existing helpers only when it actually
                // changes. Helpers that do not exist yet are skipped.
                if (dc != value)
                {
                    dc = value;
                    if (de != null)
                        de.Encoding = value;
                    if (dl != null)
                        dl.Encoding = value;
                }
            }
        }

        /// <summary>
        /// Gets the state of the current session of the <see cref="Sftp" /> at the time the property was read.
        /// </summary>
        public RemoteFileSystemState State
        {
            get { return cf; }
        }

        /// <summary>
        /// Gets or sets the server operating system family.
        /// </summary>
        public RemoteServerOs ServerOs
        {
            get { return dk; }
            set
            {
                // Only Unix, Windows and Autodetect are accepted. Any other value, including a
                // cast integer, throws before dk is changed.
                switch (value)
                {
                    default:
                        throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                    case RemoteServerOs.Unix:
                    case RemoteServerOs.Windows:
                    case RemoteServerOs.Autodetect:
                        dk = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the transfer type.
        /// </summary>
        /// <value>One of the <see cref="FileTransferType" /> values.</value>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="value" /> is not one of the
        /// <see cref="FileTransferType" /> values.</exception>
        public FileTransferType TransferType
        {
            get { return dq; }
            set
            {
                // Only Binary and Ascii are accepted.
                if (value != FileTransferType.Binary && value != FileTransferType.Ascii)
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                dq = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that specifies the amount of time after which synchronous calls will time out.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">The value specified for a set operation is
        /// less than -1.</exception>
        public int Timeout
        {
            // An internal value of Int32.MaxValue means no timeout and is reported as -1.
            get
            {
                if (g == Int32.MaxValue)
                    return -1;
                return g;
            }
            set
            {
                if (value < -1)
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                // Both -1 and 0 mean no timeout and are stored as Int32.MaxValue. Values from 1 to
                // 999 are raised to 1000. For example, setting 250 stores 1000, and setting 0
                // makes the getter return -1.
                if (value < 1)
                    value = Int32.MaxValue;
                else if (value < 1000)
                    value = 1000;

                // The new value is applied under dp to every helper that exists, so all of them
                // share one timeout.
                lock (dp)
                {
                    g = value;
                    if (dl != null)
                        dl.Timeout = value;
                    if (de != null)
                        de.Timeout = value;
                    if (dn != null)
                        dn.Timeout = value;
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gets an absolute path of the specified path.
        /// </summary>
        /// <param name="path">Full or relative path to process.</param>
        /// <returns>Absolute path.</returns>
        public string GetAbsolutePath(string path)
        {
            return GetAbsolutePath(null, path, false);
        }

        /// <summary>
        /// Checks the connection under the same lock before reading di, so the home directory is
        /// read from a connected session.
        /// </summary>
        public string GetHomeDirectory()
        {
            string result;
            lock (dp)
            {
                EnsureConnected();
                result = di;
            }
            
            return result;
        }

        /// <summary>
        /// Creates a new symbolic link.
        /// </summary>
        /// <param name="newLinkPath">Remote path of the symbolic link to create.</param>
        /// <param name="existingPath">Remote path of the existing file or directory that the symbolic link points to. The server may accept a relative path. The server may also require an absolute path.</param>
        public void CreateSymlink(string newLinkPath, string existingPath)
        {
            FileSystemPath.ValidateRemotePath(newLinkPath, "newLinkPath");
            FileSystemPath.ValidateRemotePath(existingPath, "existingPath");
            CreateSymlinkSync(newLinkPath, existingPath, null);
        }

        /// <summary>
        /// Renames a file or a directory.
        /// </summary>
        /// <param name="path">Path to the file or directory to rename.</param>
        /// <param name="newPath">New name and path for the file or directory.</param>
        /// <remarks>
        /// You will probably want to use the client's current directory when calling this method, unless you need to rename a file or directory outside of the current directory.
        /// </remarks>
        public override void Rename(string path, string newPath)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            FileSystemPath.ValidateRemotePath(newPath, "newPath");
            RenameSync(path, newPath, null, null);
        }

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="path">File name (and optionally, path) to be deleted.</param>
        public override void DeleteFile(string path)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            DeleteFileSync(path, null, null);
        }

        /// <summary>
        /// Gets information about an entire logical volume (file system). The object returned depends on target server's operating system.
        /// </summary>
        /// <param name="path">A path on the volume to return information about.</param>
        /// <returns>An appropriate object that stores the results of the query. You can convert it to the
        /// specific file system type implemented by the target server.</returns>
        public SftpFileSystemInfo GetFileSystemInfo(string path)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            return GetFileSystemInfoSync(path, null);
        }

        /// <summary>
        /// Sets the current directory.
        /// </summary>
        /// <param name="path">The new current directory (relative or absolute) or an empty string to set current directory to server's default current directory.</param>
        /// <remarks>
        /// Use the <see cref="GetCurrentDirectory()" /> method to get current directory.
        /// </remarks>
        public override void SetCurrentDirectory(string path)
        {
            FileSystemPath.ValidateRemotePathCanBeEmpty(path, "path");
            SetCurrentDirectorySync(path, null);
        }

        /// <summary>
        /// Creates a directory on the remote file system.
        /// </summary>
        /// <param name="path">Remote directory to create.</param>
        public override string CreateDirectory(string path)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            return CreateDirectorySync(path, null, null);
        }

        /// <summary>
       ///  Deletes a directory on the remote file system.
        /// </summary>
        /// <param name="path">Remote directory to delete.</param>
        public override void DeleteDirectory(string path)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            DeleteDirectorySync(path, null, null);
        }

        /// <summary>
        /// Gets the path of a file or directory pointed to by a symbolic link.
        /// </summary>
        /// <param name="remotePath">Path of a symbolic link to check.</param>
        /// <returns>Path of a file or directory pointed to by the specified symbolic link. May be relative.</returns>
        public string GetSymlinkPath(string remotePath)
        {
            ValidatePath(remotePath, "remotePath");
            return ResolveSymlinkSync(remotePath, null);
        }

        /// <summary>
        /// Modifies a file's attributes.
        /// </summary>
        /// <param name="remotePath">Path of the file or directory of which attributes to modify.</param>
        /// <param name="attributes">File or directory attributes to set.</param>
        public void SetFileAttributes(string remotePath, SftpFileAttributes attributes)
        {
            ValidatePath(remotePath, "remotePath");
            if (attributes == null) throw new ArgumentNullException("attributes");
            SetFileAttributesSync(remotePath, attributes, null);
        }

        /// <summary>
        /// Modifies last modification date and time of a specified file or directory.
        /// </summary>
        /// <param name="path">Path of a file or directory to modify.</param>
        /// <param name="newDateTime">New last modified date and time.</param>
        public override void SetLastWriteTime(string path, DateTime newDateTime)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            SetLastWriteTimeSync(path, newDateTime, null);
        }

        /// <summary>
        /// Gets a forward-only stream used to write a file to the remote file system starting from the beginning of a file.
        /// </summary>
        /// <param name="remotePath">The file name (and optionally, path) to be uploaded.</param>
        /// <returns>Created write-only <see cref="Stream" />.</returns>
        /// <seealso cref="GetDownloadStream(string)" />
        /// <seealso cref="GetStream(string, FileMode, FileAccess)" />
        /// <seealso cref="Stream" />
        public Stream GetUploadStream(string remotePath)
        {
            return GetUploadStream(remotePath, SeekOrigin.Begin, 0);
        }

        /// <summary>
        /// Gets a forward-only stream used to read a file from the remote file system starting from the beginning of a file.
        /// </summary>
        /// <param name="remotePath">Path to the file being download.</param>
        /// <returns>A read-only <see cref="Stream" />.</returns>
        /// <seealso cref="GetUploadStream(string)" />
        /// <seealso cref="GetStream(string, FileMode, FileAccess)" />
        /// <seealso cref="Stream" />
        public Stream GetDownloadStream(string remotePath)
        {
            return GetDownloadStream(remotePath, SeekOrigin.Begin, 0);
        }

        /// <summary>
        /// Gets a bidirectional random-access stream used to read and write a file on the remote file system.
        /// </summary>
        /// <param name="remotePath">File name (and optionally, path) to be accessed.</param> 
        /// <seealso cref="GetUploadStream(string)" />
        /// <seealso cref="GetDownloadStream(string)" />
        /// <seealso cref="Stream" />
        public Stream GetStream(string remotePath, FileMode mode)
        {
            // Append is only valid with Write, as VerifyModeAccess enforces. Every other mode
            // opens the file for both reading and writing.
            FileAccess access;
            if (mode == FileMode.Append) 
                access = FileAccess.Write;
            else
                access = FileAccess.ReadWrite;
            return GetStream(remotePath, mode, access);
        }

        /// <summary>
        /// Rejects two combinations before any request is sent: Truncate with Read only, and Append
        /// with anything but Write.
        /// </summary>
        static void VerifyModeAccess(FileMode mode, FileAccess access)
        {
            if (mode == FileMode.Truncate && access == FileAccess.Read)
                throw new ArgumentException("Cannot use Truncate mode with Read access.");
            if (mode == FileMode.Append && access != FileAccess.Write)
                throw new ArgumentException("Append mode has to be used only with Write access.");
        }

        /// <summary>
        /// Converts the FileMode and FileAccess pair into open flags for the server. For example,
        /// Create with ReadWrite gives OpenOrCreate, Truncate, Read and Write.
        /// </summary>
        void AnalizeStreamArgs(string remotePath, FileMode mode, FileAccess access, out SftpOpenFlags flags,
            out bool truncated)
        {
            ValidatePath(remotePath, "remotePath");
            VerifyModeAccess(mode, access);

            flags = SftpOpenFlags.None;
            truncated = false;
            switch (mode)
            {
                case FileMode.Append:
                    flags |= SftpOpenFlags.Write | SftpOpenFlags.Append | SftpOpenFlags.OpenOrCreate;
                    break;
                case FileMode.CreateNew:
                    flags |= SftpOpenFlags.OpenOrCreate | SftpOpenFlags.CreateOrFail;
                    break;
                case FileMode.Create:
                    flags |= SftpOpenFlags.OpenOrCreate | SftpOpenFlags.Truncate;
                    break;
                case FileMode.OpenOrCreate:
                    flags |= SftpOpenFlags.OpenOrCreate;
                    break;
                // Truncate mode adds no create or truncate flag. The caller learns of it through
                // the truncated output, so the file must already exist.
                case FileMode.Truncate:
                    truncated = true;
                    break;
                // Open adds no creation flags, so opening a file that does not exist is left for
                // the server to refuse.
                case FileMode.Open:
                    break;

                default:
                    throw new ArgumentOutOfRangeException("mode", mode, "Argument is out of range of valid values.");
            }

            // This switch runs after the mode flags are set, so the access bits are combined with
            // them rather than replacing them.
            switch (access)
            {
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
                    throw new ArgumentOutOfRangeException("access", access, "Argument is out of range of valid values.");
            }
        }


        /// <summary>
        /// Gets a bidirectional random-access stream used to read and write a file on the remote file system.
        /// </summary>
        /// <param name="remotePath">File name (and optionally, path) to be accesed.</param>
        /// <param name="mode">Specifies how the file should be opened.</param>
        /// <param name="access">Specifies whether the file should be opened for reading, writing or both.</param>
        /// <seealso cref="GetUploadStream(string)" />
        /// <seealso cref="GetDownloadStream(string)" />
        public Stream GetStream(string remotePath, FileMode mode, FileAccess access)
        {
            SftpOpenFlags flags;
            bool isTruncated;
            AnalizeStreamArgs(remotePath, mode, access, out flags, out isTruncated);
            return GetStreamSync(remotePath, flags, isTruncated, null);
        }

        /// <summary>
        /// Gets a full path and a filename of the current directory on the remote file system.
        /// </summary>
        public override string GetCurrentDirectory()
        {
            // Returns the stored value without contacting the server.
            return di;
        }

        /// <summary>
        /// Gets the items in the current directory on the remote file system.
        /// </summary>
        public override FileInfoCollection ListDirectory()
        {
            // Null for both paths lists the current directory.
            return ListDirectorySync(null, null, null, 0, null);
        }

        /// <summary>
        /// Gets the items in the current directory on the remote file system that meet the specified condition..
        /// </summary>
        /// <param name="searchCondition">The search condition all items must meet to be returned.</param>
        public override FileInfoCollection ListDirectory(SearchCondition searchCondition)
        {
            return ListDirectorySync(null, null, searchCondition, 0, null);
        }

        /// <summary>
        /// Gets the items in a directory on the remote file system.
        /// </summary>
        /// <param name="path">The directory to list. An empty string denotes the current directory.</param>
        public override FileInfoCollection ListDirectory(string path)
        {
            return ListDirectorySync(path, path, null, 0, null);
        }

        /// <summary>
        /// Gets the items in a specified directory on the remote file system that meet the specified search condition.
        /// </summary>
        /// <param name="path">The directory to list. An empty string denotes the current directory.</param>
        /// <param name="searchCondition">The search condition all items must meet to be returned.</param>
        public override FileInfoCollection ListDirectory(string path, SearchCondition searchCondition)
        {
            return ListDirectorySync(path, path, searchCondition, 0, null);
        }

        /// <summary>
        /// Gets raw directory names in the current directory.
        /// </summary>
        public string[] ListRawName()
        {
            return ListRawName(null, null, null);
        }

        /// <summary>
        /// Gets raw directory names in a remote directory.
        /// </summary>
        /// <param name="path">The directory to list. An empty string denotes the current directory.</param>
        public string[] ListRawName(string path)
        {
            return ListRawName(path, null, null);
        }

        /// <summary>
        /// Gets raw directory names in a specified remote directory that meet the specified search condition.
        /// </summary>
        /// <param name="path">The directory to list. An empty string denotes the current directory.</param>
        /// <param name="searchCondition">The search condition all items must meet to be returned.</param>
        public string[] ListRawName(string path, SearchCondition searchCondition)
        {
            return ListRawName(path, searchCondition, null);
        }

        /// <summary>
        /// Gets a list of files and directories in the current directory on the remote file system.
        /// </summary>
        public override string[] ListName()
        {
            return ListNameSync(null, null, null);
        }

        /// <summary>
        /// Gets a list of files and directories in a directory on the remote file system.
        /// </summary>
        /// <param name="path">The directory to list. An empty string denotes the current directory.</param>
        public override string[] ListName(string path)
        {
            return ListNameSync(path, null, null);
        }

        /// <summary>
        /// Gets the names of items in a remote directory that meet the specified condition.
        /// </summary>
        /// <param name="path">The directory to list. An empty string denotes the current directory.</param>
        /// <param name="searchCondition">The search condition all items must meet to be returned.</param>
        public override string[] ListName(string path, SearchCondition searchCondition)
        {
            return ListNameSync(path, searchCondition, null);
        }

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <param name="filePath">The path of the file to check.</param>
        public override bool FileExists(string filePath)
        {
            FileSystemPath.ValidateRemotePath(filePath, "filePath");
            return FileExistsSync(filePath, null);
        }

        /// <summary>
        /// Determines whether the specified directory exists.
        /// </summary>
        /// <param name="directoryPath">The directory path to check.</param>
        public override bool DirectoryExists(string directoryPath)
        {
            FileSystemPath.ValidateRemotePath(directoryPath, "directoryPath");
            return DirectoryExistsSync(directoryPath, null);
        }

        /// <summary>
        /// Sets attributes of multiple files and subdirectories at once.
        /// </summary>
        /// <param name="remotePath">Path of a directory.</param>
        /// <param name="attributes">New file and/or directory attributes.</param>
        /// <param name="recursive">A <see langword="true" /> value specifies that the operation should process
        /// subdirectories as well, <see langword="false" /> specifies that it should process only items in specified
        /// directory.</param>
        /// <param name="searchCondition">Search condition that all files and subdirectories must match. If a file
        /// or a directory does not match the condition, it is ignored. Specify <see langword="null" /> if you wish
        /// this method to process all items under <paramref name="remotePath" />.</param>
        public FileSystemTransferStatistics SetMultipleFilesAttributes(string remotePath, 
            SftpFileAttributes attributes, bool recursive, SearchCondition searchCondition)
        {
            return SetMultipleFilesAttributes(remotePath, attributes, false, recursive, searchCondition);
        }

        /// <summary>
        /// Sets attributes of multiple files and subdirectories at once.
        /// </summary>
        /// <param name="remotePath">Path of a directory.</param>
        /// <param name="attributes">New file and/or directory attributes.</param>
        /// <param name="buildTree">A <see langword="true" /> value specifies that the component should build a list
        /// of files before the operation, <see langword="false" /> specifies that it should perform the operation as
        /// it is iterating the directory.</param>
        /// <param name="recursive">A <see langword="true" /> value specifies that the operation should process
        /// subdirectories as well, <see langword="false" /> specifies that it should process only items in specified
        /// directory.</param>
        /// <param name="searchCondition">Search condition that all files and subdirectories must match. If a file
        /// or a directory does not match the condition, it is ignored. Specify <see langword="null" /> if you wish
        /// this method to process all items under <paramref name="remotePath" />.</param>
        public FileSystemTransferStatistics SetMultipleFilesAttributes(string remotePath,
            SftpFileAttributes attributes, bool buildTree, bool recursive, SearchCondition searchCondition)
        {
            return SetMultipleFilesAttributes(remotePath, null, attributes, buildTree, recursive, searchCondition);
        }

        void VerifyMultipleFilesAttributeSetArgs(string remotePath, object[] filesToSet,
            SftpFileAttributes attributes)
        {
            // A null remotePath is allowed only if filesToSet names at least one item. Otherwise
            // remotePath may be empty, which means the current directory.
            if (remotePath == null)
            {
                if (filesToSet == null || filesToSet.Length == 0) throw new ArgumentException("No directory path or files specified to set attributes.");
            }
            else
                FileSystemPath.ValidateRemotePathCanBeEmpty(remotePath, "remotePath");

            // Attributes are checked last, so a missing path is reported before missing
            // attributes.
            if (attributes == null) throw new ArgumentNullException("attributes");
        }

        /// <summary>
        /// Sets attributes of multiple files and subdirectories at once.
        /// </summary>
        /// <param name="remotePath">Path of a directory.</param>
        /// <param name="filesToSet">Files to set attributes of. The array consists of instances of the <see cref="FileInfo" /> class, the <see cref="DirectoryInfo" /> class, file names (optionally paths), or a combination of all these kinds. <see langword="null" /> indicates that the files to set are specified by <paramref name="remotePath" />.</param>
        /// <param name="attributes">New file and/or directory attributes.</param>
        /// <param name="buildTree">A <see langword="true" /> value specifies that the component should build a list
        /// of files before the operation, <see langword="false" /> specifies that it should perform the operation as
        /// it is iterating the directory.</param>
        /// <param name="recursive">A <see langword="true" /> value specifies that the operation should process
        /// subdirectories as well, <see langword="false" /> specifies that it should process only items in specified
        /// directory.</param>
        /// <param name="searchCondition">Search condition that all files and subdirectories must match. If a file
        /// or a directory does not match the condition, it is ignored. Specify <see langword="null" /> if you wish
        /// this method to process all items under <paramref name="remotePath" />.</param>
        public FileSystemTransferStatistics SetMultipleFilesAttributes(string remotePath, object[] filesToSet,
            SftpFileAttributes attributes, bool buildTree, bool recursive, SearchCondition searchCondition)
        {
            VerifyMultipleFilesAttributeSetArgs(remotePath, filesToSet, attributes);
            // Symbolic links are kept as they are and not followed while attributes are applied.
            return SetMultipleItemAttributesSync(remotePath, filesToSet, attributes, buildTree, recursive, searchCondition,
                SymlinksResolveAction.KeepExisting, 0, false, null);
        }
        #endregion

        #region Events

        /// <summary>Raised when operation started with a call to the <see cref="SetMultipleFilesAttributesAsync" /> method of the
        /// <see cref="Sftp" /> class completes (asynchronously).</summary>
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> SetMultipleFilesAttributesCompleted
        {
            add { em += value; }
            remove { em -= value; }
        }

        /// <summary>
        /// Called when operation started with a call to the <see cref="SetMultipleFilesAttributesAsync" /> method of
        ///  the <see cref="Sftp" /> class completes (asynchronously).
        /// </summary>
        /// <param name="sender">The source of the event. This is typically the current instance of the  <see cref="Sftp" />class.</param>
        /// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{TResult}" /> that contains event data.</param>
        protected virtual void OnSetMultipleFilesAttributesCompleted(object sender,
            ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // The handler is copied to a local first, so a subscriber removed after the null check
            // cannot cause a null call.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> h = em;
            if (h != null) h(sender, e);
        }
        #endregion

        #region Async Methods

        /// <summary>
        /// Initiates setting attributes of multiple files and subdirectories (asynchronously).
        /// </summary>
        /// <param name="remotePath">Path of a directory.</param>
        /// <param name="filesToSet">Files to set attributes of. The array consists of instances of the <see cref="FileInfo" /> class, the <see cref="DirectoryInfo" /> class, file names (optionally paths), or a combination of all these kinds. <see langword="null" /> indicates that the files to set are specified by <paramref name="remotePath" />.</param>
        /// <param name="attributes">New file and/or directory attributes.</param>
        /// <param name="buildTree">A <see langword="true" /> value specifies that the component should build a list
        /// of files before the operation, <see langword="false" /> specifies that it should perform the operation as
        /// it is iterating the directory.</param>
        /// <param name="recursive">A <see langword="true" /> value specifies that the operation should process
        /// subdirectories as well, <see langword="false" /> specifies that it should process only items in specified
        /// directory.</param>
        /// <param name="searchCondition">Search condition that all files and subdirectories must match. If a file
        /// or a directory does not match the condition, it is ignored. Specify <see langword="null" /> if you wish
        /// this method to process all items under <paramref name="remotePath" />.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath,
            object[] filesToSet, SftpFileAttributes attributes, bool buildTree, bool recursive, SearchCondition searchCondition,
            object userState = null)
        {
            // With no callback given, completion is reported through the
            // SetMultipleFilesAttributesCompleted event.
            return SetMultipleFilesAttributesAsync(remotePath, filesToSet, attributes, buildTree,
                recursive, searchCondition, OnSetMultipleFilesAttributesCompleted, userState);
        }

        /// <summary>
        /// Initiates setting attributes of multiple files and subdirectories (asynchronously).
        /// </summary>
        /// <param name="remotePath">Path of a directory.</param>
        /// <param name="attributes">New file and/or directory attributes.</param>
        /// <param name="recursive">A <see langword="true" /> value specifies that the operation should process
        /// subdirectories as well, <see langword="false" /> specifies that it should process only items in specified
        /// directory.</param>
        /// <param name="searchConditions">Search condition that all files and subdirectories must match. If a file or
        /// a directory does not match the condition, it is ignored. Specify <see langword="null" />
        /// if you wish this method to process all items under <paramref name="remotePath" />.</param>
        /// <param name="callback">An <see cref="ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}" /> delegate that represents the optional callback method to invoke when the operation completes. This parameter can be <see langword="null" />.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath,
            SftpFileAttributes attributes, bool recursive, SearchCondition searchConditions, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            return SetMultipleFilesAttributesAsync(remotePath, null, attributes, false, recursive, searchConditions,
                callback, userState);
        }

        /// <summary>
        /// Initiates setting attributes of multiple files and subdirectories (asynchronously).
        /// </summary>
        /// <param name="remotePath">Path of a directory.</param>
        /// <param name="attributes">New file and/or directory attributes.</param>
        /// <param name="recursive">A <see langword="true" /> value specifies that the operation should process subdirectories as well, <see langword="false" /> specifies that it should process only items in specified directory.</param>
        /// <param name="searchConditions">Search condition that all files and subdirectories must match. If a file or a directory does not match the condition, it is ignored. Specify <see langword="null" /> if you wish this method to process all items under <paramref name="remotePath" />.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool recursive, SearchCondition searchConditions, object userState = null)
        {
            return SetMultipleFilesAttributesAsync(remotePath, attributes, recursive, searchConditions,
                OnSetMultipleFilesAttributesCompleted, userState);
        }

        /// <summary>
        /// Initiates setting attributes of multiple files and subdirectories (asynchronously).
        /// </summary>
        /// <param name="remotePath">Path of a directory.</param>
        /// <param name="attributes">New file and/or directory attributes.</param>
        /// <param name="buildTree">A <see langword="true" /> value specifies that the component should build a list of files before the operation, <see langword="false" /> specifies that it should perform the operation as it is iterating the directory.</param>
        /// <param name="recursive">A <see langword="true" /> value specifies that the operation should process subdirectories as well, <see langword="false" /> specifies that it should process only items in specified directory.</param>
        /// <param name="searchCondition">Search condition that all files and subdirectories must match. If a file or a directory does not match the condition, it is ignored. Specify <see langword="null" /> if you wish this method to process all items under <paramref name="remotePath" />.</param>
        /// <param name="callback">An <see cref="ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}" /> delegate that represents the optional callback method to invoke when the operation completes. This parameter can be <see langword="null" />.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool buildTree, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            return SetMultipleFilesAttributesAsync(remotePath, null, attributes, buildTree, recursive, searchCondition,
                callback, userState);
        }

        /// <summary>
        /// Initiates setting attributes of multiple files and subdirectories (asynchronously).
        /// </summary>
        /// <param name="remotePath">Path of a directory.</param>
        /// <param name="attributes">New file and/or directory attributes.</param>
        /// <param name="buildTree">A <see langword="true" /> value specifies that the component should build a list of files before the operation, <see langword="false" /> specifies that it should perform the operation as it is iterating the directory.</param>
        /// <param name="recursive">A <see langword="true" /> value specifies that the operation should process subdirectories as well, <see langword="false" /> specifies that it should process only items in specified directory.</param>
        /// <param name="searchCondition">Search condition that all files and subdirectories must match. If a file or a directory does not match the condition, it is ignored. Specify <see langword="null" /> if you wish this method to process all items under <paramref name="remotePath" />.</param>
        /// <param name="userState">A user-supplied object that distinguishes this particular asynchronous request from other requests.</param>
        public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool buildTree, bool recursive, SearchCondition searchCondition, object userState = null)
        {
            return SetMultipleFilesAttributesAsync(remotePath, attributes, buildTree, recursive, searchCondition,
                OnSetMultipleFilesAttributesCompleted, userState);
        }

        #endregion

        #region Nested Types

        private sealed class MultiPartDownloadContext
        {
            public bool Cancelled;
            public int FinishedCount;
            public ManualResetEvent DoneEvent;
            public long BytesTransferred;
            public bool Failed;
            public MultiPartDownloadResult Result;
            public string FilePath;
            public Sftp Client;
            public bool Completed;
            public ProgressFileItem ProgressItem;
            public long StartPosition;
            public int SegmentCount;
            public long EndPosition;
            public MultiPartDownloadErrorEventHandler ErrorCallback;
            public MultiPartDownloadCompletedEventHandler CompletedCallback;
            public MultiPartDownloadSegment[] Segments;
            /// <summary>
            /// The value -1 marks the file length as not yet known.
            /// </summary>
            public long FileLength = -1;
        }

        private sealed class MultiPartDownloadSegment
        {
            internal long Offset;
            internal long Length;
            private readonly MultiPartDownloadContext context;
            private Sftp client;
            private int index;
            private string path;
            internal Exception Error;
            private long transferred;
            internal System.IO.Stream Stream;

            /// <summary>
            /// A segment records only its owning context, its index and its path when it is
            /// created. The offset, length and stream are set later.
            /// </summary>
            public MultiPartDownloadSegment(MultiPartDownloadContext context, int index, string path)
            {
                this.context = context;
                this.index = index;
                this.path = path;
            }
        }

        private enum OperationKind
        {
            Kind0 = 0,
            Kind1 = 1,
            Kind2 = 2,
            Kind3 = 3,
            Kind4 = 4,
            Kind5 = 5,
            Kind6 = 6,
            Kind7 = 7,
            Kind8 = 8,
            Kind9 = 9,
            Kind10 = 10,
            Kind11 = 11,
            Kind12 = 12,
            Kind13 = 13,
            Kind14 = 14,
            Kind15 = 15,
            Kind16 = 16,
            Kind17 = 17,
            Kind18 = 18,
            Kind19 = 19,
            Kind20 = 20,
            Kind21 = 21,
        }

        #endregion
    }
}
