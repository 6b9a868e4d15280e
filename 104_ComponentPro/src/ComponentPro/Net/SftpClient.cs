/*
 * Provides the asynchronous download entry points, transfer-tuning properties, remote path
 * resolution and the session teardown and error wrapping of the Sftp client. The download
 * overloads fill in default options, a default completion handler or a null user state, then
 * funnel into three core overloads. Each core overload validates its arguments synchronously and
 * starts the work through c_FBA with an identically ordered argument array. Connection state lives
 * in shared fields: c_ZEA holds the lifecycle state, c_B6F the connected flag and c_L5F the value
 * that authentication checks test. On teardown, ShutDownSession closes resources, calls SetState
 * to report Disconnected, and then calls ResetSession to clear every per-session field under a
 * lock.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;

namespace ComponentPro.Net
{
    public partial class Sftp
    {
        /// <summary>
        /// Downloads a remote directory with a null file list, so no subset of files is named, into
        /// a local directory path.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // The two-argument TransferOptions constructor sets only the null search condition and
            // Overwrite; every other setting is whatever that constructor defaults to, unlike the
            // recursive overloads, which also fix recursion and symlink handling.
            TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            return DownloadFilesAsync(remoteDirectoryPath, (IEnumerable)null, localDirectoryPath, options, callback, userState);
        }

        /// <summary>
        /// Overloads without a callback pass OnDownloadFilesCompleted, and those without a user
        /// state pass null, so every path ends in the overload that takes both.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, object userState) {
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath) {
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
        }

        /// <summary>
        /// The recursive flag maps to RecurseIntoAllSubFolders when true and RecursionMode.None
        /// when false; the conflict and symlink actions are passed through unchanged.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.RecurseIntoAllSubFolders : RecursionMode.None, true, (SearchCondition)null, fileExistsResolveAction, symlinksResolveAction);
            return DownloadFilesAsync(remoteDirectoryPath, (IEnumerable)null, localDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object userState) {
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction) {
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
        }

        /// <summary>
        /// Core directory download into any FileSystem: remoteFilesToTransfer may name a subset of
        /// entries inside remoteDirectoryPath, or be null as the other overloads pass it.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Validation runs here, before any Task exists, so anything c_H8F throws reaches the
            // caller directly instead of surfacing through the returned task; the string literal
            // is the parameter name used for destinationDirectoryPath.
            c_H8F(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, 0);
            // The argument array is always this instance, remote directory, file list, destination
            // file system, destination path and options, in that order; the other two core
            // overloads build it the same way, so a change to the order must be made in all three.
            return ComponentPro.c_A.c_FBA<FileSystemTransferStatistics>(this, callback, userState, new ComponentPro.c_C(FileSystem.c_XAA), 0,
                new object[] { this, remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options });
        }

        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState) {
            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options) {
            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
        }

        /// <summary>
        /// Core single-item download: one remote path that may name a file or a directory is split
        /// into its parent directory and final name, so the transfer can reuse the directory
        /// pipeline with a one-element file list.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Checks the arguments synchronously, as c_H8F does in the directory overload, with
            // "destinationDirectoryPath" as the reported parameter name.
            c_M8F(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, 0);
            string directoryPath;
            string fileName;
            // c_JJF splits the path using this client's DirectorySeparators and returns the parts
            // through the two out variables.
            FileSystemPath.c_JJF(remoteFileOrDirectoryPath, DirectorySeparators, out directoryPath, out fileName);
            // An empty or null file name becomes a null list, the same value the directory
            // overloads pass; otherwise the list holds just that one name.
            return ComponentPro.c_A.c_FBA<FileSystemTransferStatistics>(this, callback, userState, new ComponentPro.c_C(FileSystem.c_XAA), 0,
                new object[] { this, directoryPath, string.IsNullOrEmpty(fileName) ? null : new object[] { fileName }, destinationFileSystem, destinationDirectoryPath, options });
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState) {
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options) {
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), null);
        }

        /// <summary>
        /// Overloads without a recursive flag pass true, so a directory path is downloaded with all
        /// of its subfolders.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, true, callback, userState);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, object userState) {
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath) {
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), null);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Fixes Overwrite for existing files and Skip for symbolic links; callers who need
            // other actions must use an overload that takes TransferOptions.
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.RecurseIntoAllSubFolders : RecursionMode.None, true, (SearchCondition)null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive, object userState) {
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive) {
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), null);
        }

        /// <summary>
        /// Same as the FileSystem core overload, except that the destination is the local disk and
        /// validation errors name localDirectoryPath.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // A new DiskFileSystem is created for each call and placed in the argument array, so
            // no disk file system instance is shared between downloads.
            FileSystem localFileSystem = new DiskFileSystem();
            c_M8F(remoteFileOrDirectoryPath, localFileSystem, localDirectoryPath, "localDirectoryPath", options, 0);
            string directoryPath;
            string fileName;
            FileSystemPath.c_JJF(remoteFileOrDirectoryPath, DirectorySeparators, out directoryPath, out fileName);
            return ComponentPro.c_A.c_FBA<FileSystemTransferStatistics>(this, callback, userState, new ComponentPro.c_C(FileSystem.c_XAA), 0,
                new object[] { this, directoryPath, string.IsNullOrEmpty(fileName) ? null : new object[] { fileName }, localFileSystem, localDirectoryPath, options });
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, TransferOptions options, object userState) {
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, string localDirectoryPath, TransferOptions options) {
            return DownloadAsync(remoteFileOrDirectoryPath, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), null);
        }

        /// <summary>
        /// Same defaulting chain as the local-path overloads: recursive true, then
        /// OnDownloadCompleted and a null user state where they are omitted.
        /// </summary>
        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, true, callback, userState);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, object userState) {
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath) {
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), null);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
            // Builds the same default options as the local-path recursive overload: Overwrite for
            // existing files and Skip for symlinks.
            TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.RecurseIntoAllSubFolders : RecursionMode.None, true, (SearchCondition)null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Skip);
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, callback, userState);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive, object userState) {
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), userState);
        }

        public Task<FileSystemTransferStatistics> DownloadAsync(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive) {
            return DownloadAsync(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadCompleted), null);
        }

        /// <summary>
        /// The DefaultValue attributes on these properties only inform designers and serializers;
        /// they do not initialize the backing fields.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Indicates whether to check directory path on creation. If enabled the component checks if the parent folders of the directory to be created exist or not, if not they will be created.")]
        public bool CheckDirectoryPathOnCreation {
            get { return c_JWG; }
            set { c_JWG = value; }
        }

        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Indicates whether to enable SFTP version 4 features.")]
        public bool EnableSftp4 {
            get { return c_KWG; }
            set { c_KWG = value; }
        }

        [DefaultValue(4)]
        [Description("Specifies the number of concurrent threads used for uploading file. Use this and the property UploadBlockSize properly will speed up uploading files.")]
        [Category("Advanced Transfer Options")]
        public int UploadBlocks {
            get { return c_MWG; }
            set {
                // Accepts 1 to 99 inclusive; 0, negative values and 100 or more throw before the
                // field is changed, so the stored count never leaves that range through this
                // setter.
                if (value <= 0 || value >= 100) {
                    throw new ArgumentOutOfRangeException("value", value, "The number of threads is out of range of valid values.");
                }
                c_MWG = value;
            }
        }

        [Category("Advanced Transfer Options")]
        [DefaultValue(28672)]
        [Description("Specifies the upload buffer size. Use this and the property UploadBlocks properly will speed up uploading files.")]
        public int UploadBlockSize {
            get { return c_LWG; }
            set {
                // Accepts 0 up to 2147483645 inclusive; a negative value or anything from
                // 2147483646 upward throws and the old size is kept.
                if (value < 0 || value >= 2147483646) {
                    throw new ArgumentOutOfRangeException("value", value, "Buffer size is out of range of valid values.");
                }
                c_LWG = value;
            }
        }

        [Description("Specifies the number of concurrent threads used for downloading file. Use this and the property DownloadBlockSize properly will speed up downloading files.")]
        [Category("Advanced Transfer Options")]
        [DefaultValue(4)]
        public int DownloadBlocks {
            get { return c_NWG; }
            set {
                // Same 1 to 99 range as UploadBlocks; the message here names blocks rather than
                // threads.
                if (value <= 0 || value >= 100) {
                    throw new ArgumentOutOfRangeException("value", value, "The number of blocks is out of range of valid values.");
                }
                c_NWG = value;
            }
        }

        [Description("Specifies the download buffer size.")]
        [Category("Advanced Transfer Options")]
        [DefaultValue(28672)]
        public int DownloadBlockSize {
            get { return c_OWG; }
            set {
                // Same bounds as UploadBlockSize, so 0 is accepted and 2147483646 is the first
                // rejected large value.
                if (value < 0 || value >= 2147483646) {
                    throw new ArgumentOutOfRangeException("value", value, "Buffer size is out of range of valid values.");
                }
                c_OWG = value;
            }
        }

        internal bool InternalOption1 {
            get { return c_PWG; }
            set { c_PWG = value; }
        }

        internal bool InternalOption2 {
            get { return c_QWG; }
            set { c_QWG = value; }
        }

        public bool WaitForServerWelcomeMessage {
            get { return c_RWG; }
            set { c_RWG = value; }
        }

        public bool PasswordAuthenticationFirst {
            get { return c_SWG; }
            set { c_SWG = value; }
        }

        internal bool InternalOption3 {
            get { return c_TWG; }
            set { c_TWG = value; }
        }

        internal bool InternalOption4 {
            get { return c_UWG; }
            set { c_UWG = value; }
        }

        internal bool InternalOption5 {
            get { return c_VWG; }
            set { c_VWG = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether remote paths are used as they are, without normalization.
        /// </summary>
        internal bool KeepRawPaths {
            // Backed by c_WWG, which GetFullPath and NormalizeAbsolutePath both read to bypass
            // normalization.
            get { return c_WWG; }
            set { c_WWG = value; }
        }

        public bool UseReadWriteModeForDownloads {
            get { return c_XWG; }
            set { c_XWG = value; }
        }

        /// <summary>
        /// Resolves a remote path against c_WSG: an empty path yields c_WSG itself, an absolute
        /// path is only normalized, and a relative path is appended to c_WSG. The path must not be
        /// null, since its Length is read first.
        /// </summary>
        internal string GetFullPath(string path, bool normalize) {
            // The empty case returns c_WSG exactly as stored, without any normalization.
            if (path.Length == 0) {
                return c_WSG;
            }
            if (path[0] == '/') {
                return NormalizeAbsolutePath(path, normalize);
            }
            // In raw mode only trailing slashes of c_WSG are dropped; for example, with c_WSG
            // "/home/u/" and path "x" the result is "/home/u/x", and "." or ".." segments are kept
            // as written.
            if (c_WWG) {
                return c_WSG.TrimEnd('/') + '/' + path;
            }
            // The joined path may contain a double slash, as in "/home/u/" + "/" + "x"; the empty
            // segment it produces is discarded during normalization, giving "/home/u/x".
            return NormalizeAbsolutePath(c_WSG + '/' + path, normalize);
        }

        /// <summary>
        /// Rebuilds an absolute path from its non-empty segments and always returns a result
        /// beginning with "/"; when normalize is false, "." and ".." are kept but repeated and
        /// trailing slashes are still collapsed.
        /// </summary>
        private string NormalizeAbsolutePath(string path, bool normalize) {
            // Raw mode returns the input untouched, including trailing slashes.
            if (c_WWG) {
                return path;
            }
            // Trimming first turns "/" or "///" into an empty string, which the next check maps to
            // the root.
            path = path.TrimEnd('/');
            if (path.Length == 0) {
                return "/";
            }
            System.Collections.Generic.List<string> components = new System.Collections.Generic.List<string>();
            string[] parts = path.Split('/');
            // Trace with normalize true for "/a/./b/../c": the segments "", "a", ".", "b", "..",
            // "c" leave a and c, giving "/a/c"; with normalize false the result is "/a/./b/../c".
            for (int index = 0; index < parts.Length; index++) {
                switch (parts[index]) {
                // Empty segments come from the leading slash and from repeated slashes, so
                // "//a///b" collapses to "/a/b".
                case "":
                    continue;
                case ".":
                    if (normalize) {
                        continue;
                    }
                    else {
                        components.Add(parts[index]);
                        continue;
                    }
                case "..":
                    if (!normalize) {
                        components.Add(parts[index]);
                        continue;
                    }
                    else {
                        // A ".." with nothing left to remove is dropped, so "/../x" normalizes to
                        // "/x" rather than climbing above the root.
                        if (0 < components.Count) {
                            components.RemoveAt(components.Count - 1);
                        }
                        continue;
                    }
                default:
                    components.Add(parts[index]);
                    continue;
                }
            }
            // This is reached, for example, by "/a/.." under normalization.
            if (components.Count == 0) {
                return "/";
            }
            // The join on the next branch would give the same result for one component; this
            // branch only skips building the array.
            if (components.Count == 1) {
                return "/" + components[0];
            }
            return "/" + string.Join("/", components.ToArray());
        }

        /// <summary>
        /// Turns a Windows-style drive path into a slash-separated path by dropping everything up
        /// to the volume separator; for example, if c_TNC yields "C:\dir\sub" the result is
        /// "/dir/sub".
        /// </summary>
        private string ConvertWindowsPath(string path) {
            // The volume separator is searched for in the string that c_TNC returns, not in the
            // raw input.
            string driveLetter = global::c_VF.c_TNC(path);
            int colonIndex = driveLetter.IndexOf(Path.VolumeSeparatorChar);
            // Without a separator the original path argument is returned, not the value c_TNC
            // produced.
            if (colonIndex < 0) {
                // In this case it is a network drive string, nothing to do.
                return path;
            }
            // string begin from Volume separator character.
            colonIndex ++;
            // Path.VolumeSeparatorChar is ':' on Windows, so in that case the drive letter and
            // colon are removed and only the text after them is kept.
            driveLetter = driveLetter.Substring(colonIndex, driveLetter.Length - colonIndex);
            driveLetter = driveLetter.Replace("\\", "/");
            // Guarantees a leading slash, so "C:dir" becomes "/dir".
            if (!driveLetter.StartsWith("/", StringComparison.Ordinal))
            {
                driveLetter = "/" + driveLetter;
            }
            return driveLetter;
        }

        /// <summary>
        /// Gets the absolute path of the specified directory as reported by the server.
        /// </summary>
        /// <param name="directoryPath">The path of the directory to get its literal path.</param>
        /// <param name="asyncOperation">An <see cref="AsyncOperation"/> used to control lifetime of asynchronous operation.</param>
        /// <returns>The absolute path of the specified directory.</returns>
        private string GetCanonicalDirectoryPath(string directoryPath, AsyncOperation asyncOperation) {
            // This dereferences c_L5F, the field CheckAuthenticated requires to be non-null; a
            // null result means the server returned no path.
            string canonicalPath = c_L5F.c_QYG(directoryPath, asyncOperation);
            if (canonicalPath == null) {
                // Only for c_SYG values J, M and P is the missing result replaced by a local
                // conversion of the requested path; every other value throws SftpException with
                // code 2.
                switch (c_SYG)
                {
                case c_OX.J:
                case c_OX.M:
                case c_OX.P:
                    canonicalPath = ConvertWindowsPath(directoryPath);
                    break;
                default:
                    throw new SftpException(2, "No such directory.");
                }
            }
            // Trailing slashes are removed so callers get one form: "/home/u/" becomes "/home/u",
            // and "/" trims to empty and is restored to "/" below.
            canonicalPath = canonicalPath.TrimEnd('/');
            if (canonicalPath.Length == 0) {
                canonicalPath = "/";
            }
            return canonicalPath;
        }

        /// <summary>
        /// Set the status of this object.
        /// </summary>
        /// <param name="newState">A <see cref="RemoteFileSystemState"/> that
        /// specifies the new status of the object.</param>
        /// <param name="asyncOperation">An <see cref="AsyncOperation"/> used to control lifetime of asynchronous operation.</param>
        private void SetState(RemoteFileSystemState newState, AsyncOperation asyncOperation)
        {
            // Setting the current state again is a no-op, so no StateChanged event fires for a
            // repeated value.
            if (c_ZEA == newState) {
                return;
            }
            RemoteFileSystemState oldState = c_ZEA;
            c_ZEA = newState;
            // The field is updated before the event is raised, so handlers that read the state
            // already see newState; the old value travels in the event arguments.
            OnStateChanged(this, new RemoteFileSystemStateChangedEventArgs(oldState, newState, asyncOperation));
        }

        /// <summary>
        /// Throws if the object was disposed or is not connected to the server.
        /// </summary>
        private void CheckConnected()
        {
            // The Disposed check comes first, so a disposed object reports ObjectDisposedException
            // even if c_B6F is still set.
            if (c_ZEA == RemoteFileSystemState.Disposed) {
                throw new ObjectDisposedException(c_RB);
            }
            // c_B6F is the connected flag that ShutDownSession and ResetSession clear.
            if (!c_B6F) {
                throw new InvalidOperationException("Not connected to the server.");
            }
        }

        /// <summary>
        /// Throws if the object was disposed or is not authenticated to the server.
        /// </summary>
        private void CheckAuthenticated()
        {
            if (c_ZEA == RemoteFileSystemState.Disposed) {
                throw new ObjectDisposedException(c_RB);
            }
            // Authentication is judged only by c_L5F being non-null; ResetSession sets it back to
            // null.
            if (c_L5F == null) {
                throw new InvalidOperationException("Not authenticated to the server.");
            }
        }

        /// <summary>
        /// Shut down the Sftp session, release resources and set the Sftp object ready for connection.
        /// </summary>
        /// <param name="asyncOperation">An <see cref="AsyncOperation"/> used to control lifetime of asynchronous operation.</param>
        /// <param name="disconnect">Indicates whether to disconnect the SSH connection before disposing it.</param>
        private void ShutDownSession(AsyncOperation asyncOperation, bool disconnect) {
            // Errors while closing are traced and swallowed so the cleanup after the try block
            // always runs and the session fields are always reset.
            try {
                // For c_SYG values D, E and F, c_ZOE is not closed here, although ResetSession
                // still drops the reference.
                switch (c_SYG) {
                case c_OX.D:
                case c_OX.E:
                case c_OX.F:
                    break;
                default:
                    c_ZOE?.Close();
                    break;
                }
                // The SSH connection is torn down only when c_HTG is set; when disconnect is false
                // it is disposed without first sending Disconnect, as the exception paths do.
                if (c_HTG) {
                    var connection = c_KLE;
                    if (connection != null) {
                        if (disconnect) {
                            connection.Disconnect();
                        }
                        connection.Dispose();
                    }
                }
            } catch (Exception exception) {
                var se = exception as SecureShellException;
                // A SecureShellException with any status other than SocketError is traced with its
                // message only; socket-level failures and every other exception type are traced
                // with the full exception.
                if (se != null && se.Status != SecureShellExceptionStatus.SocketError) {
                    c_DSC(TraceEventType.Error, 0, exception.Message);
                }
                else {
                    c_DSC(TraceEventType.Error, 0, "Error while shutting down the SSH session: {0}", exception);
                }
            }

            // c_ZUB is called on c_LNB, when it is non-null, before the connected flag is cleared.
            c_LNB?.c_ZUB();
            c_B6F = false;
            // A Disposed state is never overwritten with Disconnected, so disposal stays final
            // even when it triggers this shutdown.
            if (c_ZEA != RemoteFileSystemState.Disposed) {
                SetState(RemoteFileSystemState.Disconnected, asyncOperation);
            }

            // Reset runs after the state change, so StateChanged handlers still run before the
            // session fields are cleared.
            ResetSession();
        }

        /// <summary>
        /// Create an exception for exceptions of type <see cref="ProxySocketException"/>.
        /// </summary>
        /// <param name="exception">The exception that caused the current exception to raise.</param>
        /// <returns>An <see cref="Exception"/> object constructed from the specified
        /// exception.</returns>
        private Exception CreateProxyException(ProxySocketException exception) {
            ((FileSystem)this).c_NOE(exception);
            // c_NOE runs first and throws its own SftpException if the object was disposed
            // meanwhile, so the mapping below is only reached on a live object.
            SftpExceptionStatus status;
            // Statuses without an explicit case, including any added later, map to SocketError.
            switch (exception.Status) {
            case ProxySocketExceptionStatus.ConnectFailed:
                status = SftpExceptionStatus.ConnectionFailed;
                break;
            case ProxySocketExceptionStatus.UnknownHost:
                status = SftpExceptionStatus.UnknownHost;
                break;
            case ProxySocketExceptionStatus.UnknownProxyHost:
                status = SftpExceptionStatus.UnknownProxyHost;
                break;
            case ProxySocketExceptionStatus.ConnectionClosed:
                status = SftpExceptionStatus.ConnectionClosed;
                break;
            default:
                status = SftpExceptionStatus.SocketError;
                break;
            }
            return new SftpException(exception.Message, exception, status);
        }

        /// <summary>
        /// Create an exception for exceptions of type <see cref="SecureShellException"/>.
        /// </summary>
        /// <param name="exception">The exception that caused the current exception to raise.</param>
        /// <param name="asyncOperation">An <see cref="AsyncOperation"/> used to control lifetime of asynchronous operation.</param>
        /// <returns>An <see cref="Exception"/> object constructed from the specified
        /// exception.</returns>
        private Exception CreateSessionException(SecureShellException exception, AsyncOperation asyncOperation) {
            ((FileSystem)this).c_NOE(exception);
            // Unlike the proxy case, an SSH failure tears the session down, disposing the
            // connection without sending Disconnect; if the object is already disposed, c_NOE
            // throws before this runs.
            ShutDownSession(asyncOperation, false);
            return new SftpException(exception);
        }

        /// <summary>
        /// Create an exception for exceptions of type <see cref="global::System.Net.Sockets.SocketException"/>.
        /// </summary>
        /// <param name="exception">The exception that caused the current exception to raise.</param>
        /// <param name="asyncOperation">An <see cref="AsyncOperation"/> used to control lifetime of asynchronous operation.</param>
        /// <returns>An <see cref="Exception"/> object constructed from the specified
        /// exception.</returns>
        private Exception CreateSessionException(global::System.Net.Sockets.SocketException exception, AsyncOperation asyncOperation) {
            ((FileSystem)this).c_NOE(exception);
            ShutDownSession(asyncOperation, false);
            // The message comes from c_VWB applied to the socket exception, the original is kept
            // as the inner exception, and the status is always SocketError.
            return new SftpException(global::c_HE.c_VWB(exception), exception, SftpExceptionStatus.SocketError);
        }

        /// <summary>
        /// Checks the specified exception; throws if the object was disposed while an operation was in progress.
        /// </summary>
        /// <param name="c_ABA">The exception to check.</param>
        /// <returns>The specified exception.</returns>
        internal override Exception c_NOE(Exception c_ABA) {
            // Once the object is Disposed, any exception other than ObjectDisposedException is
            // replaced by an OperationFailed SftpException that wraps it; otherwise the same
            // exception is returned.
            if (c_ZEA == RemoteFileSystemState.Disposed && !(c_ABA is ObjectDisposedException)) {
                throw new SftpException("Sftp object was disposed while an operation was in progress.", c_ABA, SftpExceptionStatus.OperationFailed);
            }
            return c_ABA;
        }

        /// <summary>
        /// Clear object's private members.
        /// </summary>
        private void ResetSession() {
            // All per-session fields are cleared together under the c_YDB lock; the lifecycle
            // state c_ZEA and the configuration fields behind the public properties are left
            // unchanged.
            lock (c_YDB) {
                c_KLE = null;
                c_HTG = false;
                c_LNB = null;
                c_B6F = false;
                c_ZOE = null;
                c_UYG = null;
                c_L5F = null;

                c_GTG = false;
                // The session values go back to their initial defaults: c_OX.A for c_SYG and
                // Unknown for the remote server OS.
                c_SYG = c_OX.A;
                c_EKB = null;
                c_FKB = 0;
                c_F0B = null;
                c_XAG = RemoteServerOs.Unknown;
                c_K6F = false;
            }
        }
    }
}
