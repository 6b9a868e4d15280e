namespace ComponentPro.Net
{
    using global::System;
    using global::System.Collections;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Diagnostics;
    using global::System.Diagnostics.CodeAnalysis;
    using global::System.Globalization;
    using global::System.IO;
    using global::System.Reflection;
    using global::System.Security.Cryptography.X509Certificates;
    using global::System.Text;
    using global::System.Threading.Tasks;
    using ComponentPro;
    using ComponentPro.IO;

    public partial class Sftp : FileSystem, IRemoteFileSystem, ISecureShellClient
    {
        #region UploadFiles
        /// <summary>
        /// Shared checks for the multi-file overloads. A null directory path is accepted only when
        /// an explicit file list is given, in which case the list entries are used as they stand;
        /// with both null there is nothing to upload and an ArgumentException is thrown. Threads
        /// must be zero or greater, and zero is what every single-threaded overload passes.
        /// </summary>
        private void ValidateArgs(FileSystem sourceFileSystem, string localDirectoryPath, string localDirectoryPathParamName,
            IEnumerable filesToTransfer, string remoteDirectoryPath, TransferOptions options, int threads)
        {
            if (sourceFileSystem == null)
                throw new ArgumentNullException("sourceFileSystem");

            // The source path is validated by the source file system, not by this client, because
            // its separator and naming rules belong to that system.
            if (localDirectoryPath != null)
            {
                sourceFileSystem.ValidatePath(localDirectoryPath, localDirectoryPathParamName);
            }
            else if (filesToTransfer == null)
            {
                throw new ArgumentException("No directory path or files specified to upload.");
            }

            // The remote path is always validated against this client, even when it is empty,
            // since the empty string is the default destination used by the shorter overloads.
            ValidatePath(remoteDirectoryPath, "remoteDirectoryPath");

            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            if (threads < 0)
            {
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
            }
        }

        /// <summary>
        /// Transfers multiple files from a source file system to the remote directory
        /// specified by <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system of the transfer.</param>
        /// <param name="sourceDirectoryPath">The path of the source directory to transfer its files.</param>
        /// <param name="sourceFilesToTransfer"><p>Specifies a set of file paths relative to the directory
        ///     specified by the <paramref name="sourceDirectoryPath"/> parameter.</p>
        ///     <p>The file paths used should consist only from a file name with
        ///     optional relative directory path. The paths should be relative to the source
        ///     directory path specified by the <paramref name="sourceDirectoryPath"/>
        ///     parameter. If this parameter is not null, the directory specified by the
        ///     <paramref name="sourceDirectoryPath"/> parameter will not be listed and the
        ///     search pattern in the <paramref name="options"/> parameter, if specified,
        ///     will be ignored.</p></param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(FileSystem sourceFileSystem,
            string sourceDirectoryPath, IEnumerable sourceFilesToTransfer,
            string remoteDirectoryPath, TransferOptions options)
        {
            // Zero threads with no waiting selects the single-threaded path.
            return UploadFiles(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer,
                remoteDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Transfers multiple files from a source file system to the remote directory
        /// specified by <paramref name="remoteDirectoryPath"/> using individual threads
        /// for each transfer.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system of the transfer.</param>
        /// <param name="sourceDirectoryPath">The path of the source directory to transfer its files.</param>
        /// <param name="sourceFilesToTransfer"><p>Specifies a set of file paths relative to the directory
        ///     specified by the <paramref name="sourceDirectoryPath"/> parameter.</p>
        ///     <p>The file paths used should consist only from a file name with
        ///     optional relative directory path. The paths should be relative to the source
        ///     directory path specified by the <paramref name="sourceDirectoryPath"/>
        ///     parameter. If this parameter is not null, the directory specified by the
        ///     <paramref name="sourceDirectoryPath"/> parameter will not be listed and the
        ///     search pattern in the <paramref name="options"/> parameter, if specified,
        ///     will be ignored.</p></param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <param name="threads">The maximum number of threads to use for the transfer.</param>
        /// <param name="waitForThreads">Whether to wait for all threads to finish before
        ///     returning from the method or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(FileSystem sourceFileSystem,
            string sourceDirectoryPath, IEnumerable sourceFilesToTransfer,
            string remoteDirectoryPath, TransferOptions options,
            int threads, bool waitForThreads)
        {
            // Arguments are checked before delegating so that failures name the parameter of this
            // public overload.
            ValidateArgs(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath",
                sourceFilesToTransfer, remoteDirectoryPath, options, threads);

            // This client is passed as the destination file system; the trailing constant is
            // forwarded unchanged by every upload overload.
            return UploadFiles(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer,
                this, remoteDirectoryPath, options, threads, waitForThreads, c_KAA);
        }

        /// <summary>
        /// Uploads multiple files from the local file system to the remote directory specified by
        /// <paramref name="remoteDirectoryPath"/>  using individual threads for each
        /// transfer.
        /// </summary>
        /// <param name="localDirectoryPath">The path of the local directory to transfer
        ///     its files or virtual directory.</param>
        /// <param name="localFilesToTransfer"><p>Specifies a set of file paths relative to the directory specified
        ///     by the <paramref name="localDirectoryPath"/> parameter.</p>
        ///     <p>The file paths used should consist only from a file name with
        ///     optional relative directory path. The paths should be relative to the source
        ///     directory path specified by the <paramref name="localDirectoryPath"/>
        ///     parameter. If this parameter is not null, the directory specified by the
        ///     <paramref name="localDirectoryPath"/> parameter will not be
        ///     listed and the search pattern in the <paramref name="options"/>parameter
        ///     , if specified, will be ignored.</p></param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <param name="threads">The maximum number of threads to use for the transfer.</param>
        /// <param name="waitForThreads">Whether to wait for all threads to finish before
        ///     returning from the method or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, IEnumerable localFilesToTransfer,
            string remoteDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
        {
            // A new disk file system is created for every call, so local uploads share no state
            // between calls.
            FileSystem localFileSystem = new DiskFileSystem();

            ValidateArgs(localFileSystem, localDirectoryPath, "localDirectoryPath",
                localFilesToTransfer, remoteDirectoryPath, options, threads);

            return UploadFiles(localFileSystem, localDirectoryPath, localFilesToTransfer,
                this, remoteDirectoryPath, options, threads, waitForThreads, c_KAA);
        }

        /// <summary>
        /// Transfers multiple files from the local file system to the remote directory
        /// specified by <paramref name="remoteDirectoryPath"/> using individual threads
        /// for each transfer.
        /// </summary>
        /// <param name="localFilesToTransfer">Specifies an array of full or relative
        ///     paths of files that will be transferred.</param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <param name="threads">The maximum number of threads to use for the transfer.</param>
        /// <param name="waitForThreads">Whether to wait for all threads to finish before
        ///     returning from the method or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(IEnumerable localFilesToTransfer, string remoteDirectoryPath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            // A null directory means the list entries are taken as full or relative paths on their
            // own.
            return UploadFiles(null, localFilesToTransfer, remoteDirectoryPath, options,
                threads, waitForThreads);
        }

        /// <summary>
        /// Uploads multiple files from the local file system to the remote directory
        /// specified by <paramref name="remoteDirectoryPath"/> using individual threads
        /// for each transfer.
        /// </summary>
        /// <param name="localDirectoryPath">Specifies a local directory or relative path
        ///     to transfer the contents of.</param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <param name="threads">The maximum number of threads to use for the transfer.</param>
        /// <param name="waitForThreads">Whether to wait for all threads to finish before
        ///     returning from the method or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            // A null file list makes the directory itself be listed, honouring any search
            // condition in the options.
            return UploadFiles(localDirectoryPath, null, remoteDirectoryPath,
                options, threads, waitForThreads);
        }

        /// <summary>
        /// Transfers multiple files from the local file system to the remote directory
        /// specified by <paramref name="remoteDirectoryPath"/> using individual threads
        /// for each transfer.
        /// </summary>
        /// <param name="localDirectoryPath">Specifies a local directory or relative path
        ///     to transfer the contents of.</param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="threads">The maximum number of threads to use for the transfer.</param>
        /// <param name="waitForThreads">Whether to wait for all threads to finish before
        ///     returning from the method or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath,
            int threads, bool waitForThreads)
        {
            // Default options: no search condition and existing remote files are overwritten.
            TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options,
                threads, waitForThreads);
        }

        /// <summary>
        /// Uploads multiple files from the local file system to the remote directory
        /// specified by <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="localDirectoryPath">The path of the local directory to transfer
        ///     its files or virtual directory.</param>
        /// <param name="localFilesToTransfer"><p>Specifies a set of file paths relative to the directory
        ///     specified by the <paramref name="localDirectoryPath"/> parameter.</p>
        ///     <p>If this parameter is not null, the directory specified by the
        ///     <paramref name="localDirectoryPath"/> parameter will not be listed and the
        ///     search pattern in the <paramref name="options"/> parameter, if specified,
        ///     will be ignored.</p></param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, IEnumerable localFilesToTransfer,
            string remoteDirectoryPath, TransferOptions options)
        {
            // Zero threads and no waiting give a plain synchronous upload.
            return UploadFiles(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath,
                options, 0, false);
        }

        /// <summary>
        /// Transfers multiple files from the local file system to the remote directory
        /// specified by <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="localFilesToTransfer">Specifies an array of full or relative
        ///     paths of files that will be transferred.</param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(IEnumerable localFilesToTransfer, string remoteDirectoryPath,
            TransferOptions options)
        {
            return UploadFiles(null, localFilesToTransfer, remoteDirectoryPath, options);
        }

        /// <summary>
        /// Uploads multiple files from the local file system to the remote directory
        /// specified by <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="localDirectoryPath">Specifies a local directory or relative path
        ///     to transfer the contents of.</param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath,
            TransferOptions options)
        {
            return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options);
        }

        /// <summary>
        /// Uploads multiple files from the local file system to the remote directory specified by
        /// <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="localDirectoryPath">Specifies a local directory or relative path
        ///     to transfer the contents of.</param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="searchPattern"><p>Specifies a search pattern against the names of the
        ///     files to be uploaded.</p> <p>The search pattern can contain a combination
        ///     of valid literal path and wildcard (* and ?) characters.</p></param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath,
            string searchPattern)
        {
            // Existing remote files are overwritten; the pattern filters which local files are
            // taken.
            TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
            return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options);
        }

        /// <summary>
        /// Transfers multiple files from the local file system to the remote directory
        /// specified by <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="localDirectoryPath">Specifies a local directory or relative path
        ///     to transfer the contents of.</param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="searchCondition"><p>Specifies a search condition that determines what files,
        ///     and optionally directories, in a source directory are candidates for
        ///     transfer.</p></param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath,
            SearchCondition searchCondition)
        {
            TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
            return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options);
        }

        /// <summary>
        /// Transfers multiple files from the local file system to the remote directory
        /// specified by <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="localDirectoryPath">Specifies a local directory or relative path
        ///     to transfer the contents of.</param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <param name="recursive">Specifies whether to include files from the
        ///     sub-directories of the directory specified by the
        ///     <paramref name="localDirectoryPath"/> parameter or not.</param>
        /// <param name="fileExistsResolveAction">Specifies how to handle the situation
        ///     when a file with the same name already exists in the destination
        ///     directory.</param>
        /// <param name="symlinksResolveAction">Specifies how to handle symbolic links
        ///     when transferring items.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath,
            bool recursive, FileExistsResolveAction fileExistsResolveAction,
            SymlinksResolveAction symlinksResolveAction)
        {
            // Recursion follows the flag; the remaining settings mirror the defaults used by the
            // other overloads, with the caller choosing the conflict and symbolic link handling.
            TransferOptions options = new TransferOptions(true, recursive ?
                RecursionMode.IncludingSubfolders : RecursionMode.CurrentFolderOnly,
                true, (SearchCondition)null, fileExistsResolveAction, symlinksResolveAction);
            return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options);
        }

        /// <summary>
        /// Transfers multiple files from the local file system to the remote directory
        /// specified by <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="localDirectoryPath">Specifies a local directory or relative path
        ///     to transfer the contents of.</param>
        /// <param name="remoteDirectoryPath">The path of the directory to receive the
        ///     files into.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics UploadFiles(string localDirectoryPath,
            string remoteDirectoryPath)
        {
            // Same defaults as the threaded variant: no filter and overwrite on conflict.
            TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
            return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options);
        }
        #endregion

        #region Upload
        #region UploadFile
        /// <summary>
        /// Transfers a file or an entire directory and its contents.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory on the local file system to transfer.</param>
        /// <returns>Holds transfer statistics.</returns>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath)
        {
            // An empty remote path is the default destination, and the upload is recursive by
            // default.
            return Upload(localFileOrDirectoryPath, String.Empty, true);
        }

        /// <summary>
        /// Transfers a file or an entire directory and its contents.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory on the local file system to transfer.</param>
        /// <param name="recursive">Specifies whether to include files from the
        ///     sub-directories of the directory specified by the
        ///     <paramref name="localFileOrDirectoryPath"/> parameter or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, bool recursive)
        {
            return Upload(localFileOrDirectoryPath, String.Empty, recursive);
        }

        /// <summary>
        /// Transfers a file or an entire directory and its contents.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory on the local file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote file system to receive the file.</param>
        /// <returns>Holds transfer statistics.</returns>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath)
        {
            return Upload(localFileOrDirectoryPath, remoteDirectoryPath, true);
        }

        /// <summary>
        /// Transfers a file or an entire directory and its contents.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory on the local file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote file system to receive the file.</param>
        /// <param name="recursive">Specifies whether to include files from the
        ///     sub-directories of the directory specified by the
        ///     <paramref name="localFileOrDirectoryPath"/> parameter or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath,
            bool recursive)
        {
            return Upload(localFileOrDirectoryPath, remoteDirectoryPath, recursive, 0, false);
        }

        /// <summary>
        /// Transfers the file or all files matching the <see cref="TransferOptions.SearchCondition"/> of the
        /// <paramref name="options"/> parameter in a directory or an entire directory and its contents to the
        /// remote directory specified by <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory on the local file system to
        /// transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote file system to receive the
        /// file.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <returns>Holds transfer statistics.</returns>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath,
            TransferOptions options)
        {
            return Upload(localFileOrDirectoryPath, remoteDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Transfers a file or an entire directory and its contents.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to send a file or a directory with its contents.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory on the source file system to transfer.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath)
        {
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, String.Empty, true);
        }

        /// <summary>
        /// Transfers a file or an entire directory and its contents.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to send a file or a directory with its contents.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory on the source file system to transfer.</param>
        /// <param name="recursive">Specifies whether to include files from the
        ///     sub-directories of the directory specified by the
        ///     <paramref name="sourceFileOrDirectoryPath"/> parameter or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            bool recursive)
        {
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, String.Empty, recursive);
        }

        /// <summary>
        /// Transfers a file or an entire directory and its contents.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to send a file or a directory with its contents.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote file system to receive the file.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            string remoteDirectoryPath)
        {
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, true);
        }

        /// <summary>
        /// Transfers a file or an entire directory and its contents.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to send a file or a directory with its contents.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote file system to receive the file.</param>
        /// <param name="recursive">Specifies whether to include files from the
        ///     sub-directories of the directory specified by the
        ///     <paramref name="sourceFileOrDirectoryPath"/> parameter or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            string remoteDirectoryPath, bool recursive)
        {
            // Defaults for this overload: overwrite on conflict and symbolic links included; only
            // recursion follows the caller.
            TransferOptions options = new TransferOptions(true, recursive ?
                RecursionMode.IncludingSubfolders : RecursionMode.CurrentFolderOnly,
                true, (SearchCondition)null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Include);
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options);
        }

        /// <summary>
        /// Transfers the file or all files matching the <see cref="TransferOptions.SearchCondition"/> of the
        /// <paramref name="options"/> parameter in a directory or an entire directory and its contents to the
        /// remote directory specified by <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to send a file or a directory with its contents.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote file system to receive the file.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            string remoteDirectoryPath, TransferOptions options)
        {
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Transfers a file or an entire directory and its contents to the remote directory specified
        /// using the specified number of threads to use. If the <paramref name="waitForThreads"/> parameter is
        /// set to false, then this method returns immediately after starting the transfer. In this case, the
        /// <see cref="IFileSystem.IsTransferring"/> property can be used to determine if the file system is still busy
        /// or this <see cref="FileSystem"/> object can be disposed to cancel the transfer.
        /// To reuse the same <see cref="FileSystem"/> instance in a new transfer after no more threads are transferring,
        /// an Upload*, Download* or Duplicate* methods can be called.
        /// To disable the multi-thread environment and return to a single-thread environment, the
        /// <see cref="IsThreadSafe"/> property can be changed to false at the end of threads transfer.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory on the local file system to transfer.</param>
        /// <param name="recursive">Specifies whether to include files from the
        ///     sub-directories of the directory specified by the
        ///     <paramref name="localFileOrDirectoryPath"/> parameter or not.</param>
        /// <param name="threads">The maximum number of threads to use for the transfer.</param>
        /// <param name="waitForThreads">Whether to wait for all threads to finish before
        ///     returning from the method or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, bool recursive,
            int threads, bool waitForThreads)
        {
            return Upload(localFileOrDirectoryPath, String.Empty, recursive, threads, waitForThreads);
        }

        /// <summary>
        /// Transfers a file or an entire directory and its contents.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory on the local file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote file system to receive the file.</param>
        /// <param name="recursive">Specifies whether to include files from the
        ///     sub-directories of the directory specified by the
        ///     <paramref name="localFileOrDirectoryPath"/> parameter or not.</param>
        /// <param name="threads">The maximum number of threads to use for the transfer.</param>
        /// <param name="waitForThreads">Whether to wait for all threads to finish before
        ///     returning from the method or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath,
            bool recursive, int threads, bool waitForThreads)
        {
            // Same default options as the source file system variant, so disk and custom-source
            // uploads behave alike.
            TransferOptions options = new TransferOptions(true, recursive ?
                RecursionMode.IncludingSubfolders : RecursionMode.CurrentFolderOnly,
                true, (SearchCondition)null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Include);
            return Upload(localFileOrDirectoryPath, remoteDirectoryPath, options,
                threads, waitForThreads);
        }

        /// <summary>
        /// Transfers the file or all files matching the <see cref="TransferOptions.SearchCondition"/> of the
        /// <paramref name="options"/> parameter in a directory or an entire directory and its contents to the
        /// remote directory specified by <paramref name="remoteDirectoryPath"/> using the specified number
        /// of threads to use. If the <paramref name="waitForThreads"/> parameter is set to false, then this
        /// method returns immediately after starting the transfer. In this case, the
        /// <see cref="IFileSystem.IsTransferring"/> property can be used to determine if the file system is still busy
        /// or this <see cref="FileSystem"/> object can be disposed to cancel the transfer.
        /// To reuse the same <see cref="FileSystem"/> instance in a new transfer after no more threads are transferring,
        /// an Upload*, Download* or Duplicate* methods can be called.
        /// To disable the multi-thread environment and return to a single-thread environment, the
        /// <see cref="IsThreadSafe"/> property can be changed to false at the end of threads transfer.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory on the local file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote file system to receive the file.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <param name="threads">The maximum number of threads to use for the transfer.</param>
        /// <param name="waitForThreads">Whether to wait for all threads to finish before
        ///     returning from the method or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            // The local overloads always read from the device disk through a fresh disk file
            // system.
            FileSystem fileSystem = new DiskFileSystem();
            ValidateArgs(fileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath",
                remoteDirectoryPath, options, threads);

            string parentDirectoryFullPath;
            string fileOrDirectoryName;
            // The path is split into its parent directory and last segment so the parent becomes
            // the listing root and the segment becomes the only item transferred.
            FileSystemPath.SplitFromParentDirectoryAndFileName(localFileOrDirectoryPath,
                fileSystem.DirectorySeparators,
                out parentDirectoryFullPath, out fileOrDirectoryName);

            // A path that splits to an empty name, such as a bare root, is passed on as a null
            // file list, so the whole parent directory is listed instead of a single entry;
            // otherwise the one-element array limits the transfer to that name. For example, a
            // source path whose last segment names a file or folder becomes its parent directory
            // plus a one-item list holding that segment.
            return UploadFiles(fileSystem, parentDirectoryFullPath,
                string.IsNullOrEmpty(fileOrDirectoryName) ? null : new object[] { fileOrDirectoryName }, this,
                remoteDirectoryPath, options, threads, waitForThreads, c_KAA);
        }

        /// <summary>
        /// Transfers a file or an entire directory and its contents.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to send a file or a directory with its contents.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory on the source file system to transfer.</param>
        /// <param name="recursive">Specifies whether to include files from the
        ///     sub-directories of the directory specified by the
        ///     <paramref name="sourceFileOrDirectoryPath"/> parameter or not.</param>
        /// <param name="threads">The maximum number of threads to use for the transfer.</param>
        /// <param name="waitForThreads">Whether to wait for all threads to finish before
        ///     returning from the method or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            bool recursive, int threads, bool waitForThreads)
        {
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, String.Empty,
                recursive, threads, waitForThreads);
        }

        /// <summary>
        /// Transfers a file or an entire directory and its contents.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to send a file or a directory with its contents.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote file system to receive the file.</param>
        /// <param name="recursive">Specifies whether to include files from the
        ///     sub-directories of the directory specified by the
        ///     <paramref name="sourceFileOrDirectoryPath"/> parameter or not.</param>
        /// <param name="threads">The maximum number of threads to use for the transfer.</param>
        /// <param name="waitForThreads">Whether to wait for all threads to finish before
        ///     returning from the method or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            string remoteDirectoryPath, bool recursive, int threads, bool waitForThreads)
        {
            TransferOptions options = new TransferOptions(true, recursive ?
                RecursionMode.IncludingSubfolders : RecursionMode.CurrentFolderOnly,
                true, (SearchCondition)null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Include);
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options,
                threads, waitForThreads);
        }

        /// <summary>
        /// Transfers the file or all files matching the <see cref="TransferOptions.SearchCondition"/> of the
        /// <paramref name="options"/> parameter in a directory or an entire directory and its contents to the
        /// remote directory specified by <paramref name="remoteDirectoryPath"/> using the specified number
        /// of threads to use. If the <paramref name="waitForThreads"/> parameter is set to false, then this
        /// method returns immediately after starting the transfer. In this case, the
        /// <see cref="IFileSystem.IsTransferring"/> property can be used to determine if the file system is still busy
        /// or this <see cref="FileSystem"/> object can be disposed to cancel the transfer.
        /// To reuse the same <see cref="FileSystem"/> instance in a new transfer after no more threads are transferring,
        /// an Upload*, Download* or Duplicate* methods can be called.
        /// To disable the multi-thread environment and return to a single-thread environment, the
        /// <see cref="IsThreadSafe"/> property can be changed to false at the end of threads transfer.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to send a file or a directory with its contents.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote file system to receive the file.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <param name="threads">The maximum number of threads to use for the transfer.</param>
        /// <param name="waitForThreads">Whether to wait for all threads to finish before
        ///     returning from the method or not.</param>
        /// <returns>Holds transfer statistics.</returns>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            string remoteDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
        {
            ValidateArgs(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath",
                remoteDirectoryPath, options, threads);

            string parentDirectoryFullPath;
            string fileOrDirectoryName;
            FileSystemPath.SplitFromParentDirectoryAndFileName(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators,
                out parentDirectoryFullPath, out fileOrDirectoryName);

            // Same split as the disk overload but against the caller's file system separators; the
            // name travels as an object array because the core method accepts any IEnumerable of
            // relative paths.
            return UploadFiles(sourceFileSystem, parentDirectoryFullPath,
                string.IsNullOrEmpty(fileOrDirectoryName) ? null : new object[] { fileOrDirectoryName }, this,
                remoteDirectoryPath, options, threads, waitForThreads, c_KAA);
        }

        /// <summary>
        /// Checks for the single file or directory overloads. Unlike the multi-file version, the
        /// source path is always validated, because a null path cannot fall back to a file list
        /// here.
        /// </summary>
        private void ValidateArgs(FileSystem sourceFileSystem, string localFileOrDirectoryPath,
            string localFileOrDirectoryParamName, string remoteDirectoryPath, TransferOptions options, int threads)
        {
            if (sourceFileSystem == null)
                throw new ArgumentNullException("sourceFileSystem");

            sourceFileSystem.ValidatePath(localFileOrDirectoryPath, localFileOrDirectoryParamName);

            ValidatePath(remoteDirectoryPath, "remoteDirectoryPath");

            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            if (threads < 0)
            {
                // This overload also reports the rejected value in the exception, which the
                // multi-file variant does not.
                throw new ArgumentOutOfRangeException("threads", threads, "Argument is out of range of valid values.");
            }
        }
        #endregion
        #endregion

        #region Events
        /// <summary>
        /// Occurs after a <see cref="UploadFilesAsync(FileSystem,string,IEnumerable,string,TransferOptions,int,ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics},object)">UploadFilesAsync</see> call has been completed.
        /// </summary>
        [Description("Occurs after a UploadFilesAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadFilesCompleted;

        /// <summary>
        /// Raises the <see cref="E:UploadFilesCompleted"/> event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The arguments of the event.</param>
        protected virtual void OnUploadFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // The handler is copied to a local first so that a subscriber removed on another
            // thread between the null check and the call cannot cause a null reference.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = UploadFilesCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Occurs after a <see cref="UploadAsync(FileSystem, string, string, TransferOptions, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics},object)">UploadAsync</see> call has been completed.
        /// </summary>
        [Description("Occurs after a UploadAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadCompleted;

        /// <summary>
        /// Raises the <see cref="E:UploadCompleted"/> event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The arguments of the event.</param>
        protected virtual void OnUploadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // Local copy for the same race reason as the other raise methods.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = UploadCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Occurs after a <see cref="DownloadFilesAsync(IRemoteFileSystem, string[], string, TransferOptions, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}, object)">DownloadFilesAsync</see> call has been completed.
        /// </summary>
        [Description("Occurs after a DownloadFilesAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadFilesCompleted;

        /// <summary>
        /// Raises the <see cref="E:DownloadFilesCompleted"/> event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The arguments of the event.</param>
        protected virtual void OnDownloadFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = DownloadFilesCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Occurs after a <see cref="DownloadAsync(IRemoteFileSystem, string, string, TransferOptions, ExtendedAsyncCompletedEventHandler{FileSystemTransferStatistics}, object)">DownloadAsync</see> call has been completed.
        /// </summary>
        [Description("Occurs after a DownloadAsync call has been completed.")]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadCompleted;

        /// <summary>
        /// Raises the <see cref="E:DownloadCompleted"/> event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The arguments of the event.</param>
        protected virtual void OnDownloadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = DownloadCompleted;
            if (handler != null)
                handler(sender, e);
        }
        #endregion

#region UploadAsync
        /// <overloads>
        /// Begins an asynchronous transfer of a file or all files matching the
        /// <see cref="TransferOptions.SearchCondition"/> of a transfer options parameter in a
        /// directory from the source file system to this file system.
        /// </overloads>
        ///
        /// <summary>
        /// Begins an asynchronous transfer of a file or all files matching the
        /// <see cref="TransferOptions.SearchCondition"/> of a transfer options parameter in a
        /// directory to the remote directory specified by
        /// <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to transfer the
        /// files from.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory
        /// on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote
        ///     file system to receive the file.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <param name="callback">The method to be called when the asynchronous
        /// transfer is completed. If <paramref name="callback"/> is null, the method
        /// is not called.</param>
        /// <param name="userState">The user state passed to the
        /// <paramref name="callback"/> method.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Zero threads is passed only to reuse the shared checks; the asynchronous path never
            // takes a thread count, so the range check cannot fail here.
            ValidateArgs(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath",
                remoteDirectoryPath, options, 0);

            string parentDirectoryFullPath;
            string fileOrDirectoryName;
            FileSystemPath.SplitFromParentDirectoryAndFileName(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators,
                out parentDirectoryFullPath, out fileOrDirectoryName);

            // Validation and path splitting run on the calling thread before the work is queued,
            // so bad arguments throw here rather than surfacing later through the task or the
            // completion callback. The argument array must match the parameter order of the
            // UploadFiles overload reached through the delegate: source system, parent path, file
            // list, destination system, remote path, options.
            return AsyncHelper.MakeAsync(this, callback, userState,
            (AsyncHelper.MethodCaller)UploadFiles, 0, new object[]
            {
                sourceFileSystem, parentDirectoryFullPath, 
                string.IsNullOrEmpty(fileOrDirectoryName) ? null : new object[] {fileOrDirectoryName},
                this, remoteDirectoryPath, options
            });
        }

        /// <summary>
        /// Begins an asynchronous transfer of a file or all files matching the
        /// <see cref="TransferOptions.SearchCondition"/> of a transfer options parameter in a
        /// directory to the remote directory specified by
        /// <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to transfer the
        /// files from.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory
        /// on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote
        ///     file system to receive the file.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <param name="userState">The user state passed to the
        /// <see cref="UploadCompleted"/> event handler.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options,
            object userState)
        {
            // Passing OnUploadCompleted as the callback routes completion to the UploadCompleted
            // event instead of a caller delegate.
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath,
                options, OnUploadCompleted, userState);
        }

        /// <summary>
        /// Begins an asynchronous transfer of a file or all files matching the
        /// <see cref="TransferOptions.SearchCondition"/> of a transfer options parameter in a
        /// directory to the remote directory specified by
        /// <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to transfer the
        /// files from.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory
        /// on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote
        ///     file system to receive the file.</param>
        /// <param name="options">Holds transfer options used to control the transfer
        ///     behavior.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath,
                options, OnUploadCompleted, null);
        }

        /// <summary>
        /// Begins an asynchronous upload of a file or an entire directory and its
        /// contents.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to transfer the
        /// files from.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory
        /// on the source file system to transfer.</param>
        /// <param name="callback">The method to be called when the asynchronous
        ///     transfer is completed. If <paramref name="callback"/> is null, the method
        ///     is not called.</param>
        /// <param name="userState">The user state passed to the
        ///     <paramref name="callback"/> method.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState)
        {
            // Recursive upload to the default empty remote path.
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, String.Empty,
                true, callback, userState);
        }

        /// <summary>
        /// Begins an asynchronous upload of a file or an entire directory and its
        /// contents.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to transfer the
        /// files from.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory
        /// on the source file system to transfer.</param>
        /// <param name="userState">The user state passed to the
        /// <see cref="UploadCompleted"/> event handler.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath, object userState)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath,
                OnUploadCompleted, userState);
        }

        /// <summary>
        /// Begins an asynchronous upload of a file or an entire directory and its
        /// contents.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to transfer the
        /// files from.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory
        /// on the source file system to transfer.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath,
                OnUploadCompleted, null);
        }

        /// <summary>
        /// Begins an asynchronous upload of a file or an entire directory and its
        /// contents to the remote directory specified by
        /// <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to transfer the
        /// files from.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory
        /// on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote
        /// file system to receive the file.</param>
        /// <param name="callback">The method to be called when the asynchronous
        /// transfer is completed. If <paramref name="callback"/> is null, the method
        /// is not called.</param>
        /// <param name="userState">The user state passed to the
        /// <paramref name="callback"/> method.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath, string remoteDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath,
                true, callback, userState);
        }

        /// <summary>
        /// Begins an asynchronous upload of a file or an entire directory and its
        /// contents to the remote directory specified by
        /// <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to transfer the
        /// files from.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory
        /// on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote
        /// file system to receive the file.</param>
        /// <param name="userState">The user state passed to the
        /// <see cref="UploadCompleted"/> event handler.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath, string remoteDirectoryPath, object userState)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath,
                OnUploadCompleted, userState);
        }

        /// <summary>
        /// Begins an asynchronous upload of a file or an entire directory and its
        /// contents to the remote directory specified by
        /// <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to transfer the
        /// files from.</param>
        /// <param name="sourceFileOrDirectoryPath">The path of the file or directory
        /// on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote
        /// file system to receive the file.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath, string remoteDirectoryPath)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath,
                OnUploadCompleted, null);
        }

        /// <overloads>
        /// Begins an asynchronous transfer of a file or all files matching the
        /// <see cref="TransferOptions.SearchCondition"/> of a transfer options parameter in a
        /// directory from the source file system to this file system.
        /// </overloads>
        ///
        /// <summary>
        /// Begins an asynchronous upload of a file or an entire directory and its
        /// contents.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory
        /// on the local file system to transfer.</param>
        /// <param name="callback">The method to be called when the asynchronous
        ///     transfer is completed. If <paramref name="callback"/> is null, the method
        ///     is not called.</param>
        /// <param name="userState">The user state passed to the
        ///     <paramref name="callback"/> method.</param>
        /// <returns>Holds transfer statistics.</returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, String.Empty,
                true, callback, userState);
        }

        /// <summary>
        /// Begins an asynchronous upload of a file or an entire directory and its
        /// contents.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory
        /// on the local file system to transfer.</param>
        /// <param name="userState">The user state passed to the
        /// <see cref="UploadCompleted"/> event handler.</param>
        /// <returns>Holds transfer statistics.</returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
            object userState)
        {
            return UploadAsync(localFileOrDirectoryPath,
                OnUploadCompleted, userState);
        }

        /// <summary>
        /// Begins an asynchronous upload of a file or an entire directory and its
        /// contents.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory
        /// on the local file system to transfer.</param>
        /// <returns>Holds transfer statistics.</returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath)
        {
            return UploadAsync(localFileOrDirectoryPath,
                OnUploadCompleted, null);
        }

        /// <summary>
        /// Begins an asynchronous upload of a file or an entire directory and its
        /// contents to the remote directory specified by
        /// <paramref name="remoteDirectoryPath"/>.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system to transfer the
        /// files from.</param>
        /// <param name="localFileOrDirectoryPath">The path of the file or directory
        /// on the source file system to transfer.</param>
        /// <param name="remoteDirectoryPath">The path of the directory on the remote
        /// file system to receive the file.</param>
        /// <param name="recursive">Specifies whether to include files from the
        ///     sub-directories of the directory specified by the
        ///     <paramref name="localFileOrDirectoryPath"/> parameter or not.</param>
        /// <param name="callback">The method to be called when the asynchronous
        ///     transfer is completed. If <paramref name="callback"/> is null, the method
        ///     is not called.</param>
        /// <param name="userState">The user state passed to the
        ///     <paramref name="callback"/> method.</param>
        /// <returns>Holds transfer statistics.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Object")]
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath,
            string remoteDirectoryPath, bool recursive,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Default options match the synchronous recursive overloads: overwrite and include
            // symbolic links.
            TransferOptions options = new TransferOptions(true, recursive ?
                RecursionMode.IncludingSubfolders : RecursionMode.CurrentFolderOnly,
                true, (SearchCondition)null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Include);
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, 
                options, callback, userState);
        }
#endregion
    }
}
