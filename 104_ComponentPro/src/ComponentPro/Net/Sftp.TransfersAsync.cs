namespace ComponentPro.Net
{
    #region using directives

    using System;
    using System.Threading.Tasks;
    using ComponentPro;
    using ComponentPro.IO;

    #endregion using directives

    /// <summary> Facilitates transferring various types of data to/from local and remote machines via Secure File Transfer Protocol (SFTP).</summary>
    public partial class Sftp : FileSystem, ISecureShellClient
    {
        /// <summary> Begins an asynchronous operation to transfer a local file, or recursively all files and folders in a local directory, to the current remote directory via a specified file system.</summary>
        /// <param name="sourceFileSystem">    A file system that specifies a partner protocol to transfer the files. </param>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="remoteDirectoryPath">     The path of the remote directory relative to the current remote directory. If the destination path is not provided, the upload will try to use the current remote directory. </param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <param name="userState">   Additional state information to be passed to the completion callback.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, 
            string remoteDirectoryPath, bool recursive, object userState)
        {
            // Overloads with no callback use OnUploadCompleted, while the UploadFilesAsync family
            // uses OnUploadFilesCompleted. Keep each family on its own handler so completion is
            // routed to the matching one.
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath,
                recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
        }

        /// <overloads>Uploads a local file, or recursively all files and folders in a local directory, to the current remote directory.</overloads>
        /// <summary> Uploads a local file, or recursively all files and folders in a local directory, to the current remote directory via a specified file system.</summary>
        /// <param name="sourceFileSystem">    A file system that specifies a partner protocol to transfer the files. </param>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="remoteDirectoryPath">     The path of the remote directory relative to the current remote directory. If the destination path is not provided, the upload will try to use the current remote directory. </param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath,
            string remoteDirectoryPath, bool recursive)
        {
            // A null user state reaches the completion handler as null.
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, recursive,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
        }

        /// <summary> Begins an asynchronous operation to transfer a local file, or recursively all files and folders in a local directory, to the current remote directory via a specified file system.</summary>
        /// <param name="sourceFileSystem">    A file system that specifies a partner protocol to transfer the files. </param>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <param name="callback">    A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information to be passed to the completion callback.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath,
            bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // An empty remote path means the current remote directory.
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, String.Empty, recursive, callback, userState);
        }

        /// <summary> Begins an asynchronous operation to transfer a local file, or recursively all files and folders in a local directory, to the current remote directory.</summary>
        /// <param name="sourceFileSystem">    A file system that specifies a partner protocol to transfer the files. </param>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <param name="userState">   Additional state information to be passed to the completion callback.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath,
            bool recursive, object userState)
        {
            // An empty remote path targets the current remote directory, and the default upload
            // completion handler is used.
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, String.Empty, recursive,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
        }

        /// <summary> Uploads a local file, or recursively all files and folders in a local directory, to the current remote directory via a specified file system.</summary>
        /// <param name="sourceFileSystem">    A file system that specifies a partner protocol to transfer the files. </param>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive)
        {
            // This uses the current remote directory, the default completion handler and no user
            // state.
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, String.Empty, recursive, 
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
        }

        #region UploadAsync(local to remote directory)

        /// <summary> Begins an asynchronous operation that uploads a local file or recursively all files and folders in a local directory, to the specified remote directory using the SFTP protocol.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="callback">    A variable-argument method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // A new disk file system is created per call, so each operation gets its own local
            // side and no local state is shared between concurrent transfers.
            var diskFileSystem = new DiskFileSystem();
            // Validation runs before the operation is started, so bad arguments or a transfer
            // already in progress surface to the caller synchronously rather than through the
            // returned task.
            ValidateRemoteTransferInProgress(diskFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath",
                remoteDirectoryPath, options, 0);
            string directoryPath, fileName;
            // The local path is split at its last separator. For "docs/report.txt" the directory
            // is "docs" and the file name is "report.txt", so only that file is sent. For "docs/"
            // the file name is empty, so the whole directory is transferred.
            FileSystemPath.SplitLastDirectorySeparator(localFileOrDirectoryPath, diskFileSystem.DirectorySeparators,
                out directoryPath, out fileName);
            // An empty file name becomes a null file list, which the transfer reads as "everything
            // in the directory". A non-empty name becomes a one-element list. The array order is
            // source file system, source directory, file list, destination file system,
            // destination directory, options, and every upload overload must keep it.
            return AsyncMethodCaller.BeginOperation(this, callback, userState, FileSystem.callback, 0,
                new object[] { diskFileSystem, directoryPath, String.IsNullOrEmpty(fileName)
                    ? null : new object[] { fileName }, this, remoteDirectoryPath, options });
        }
        #endregion UploadAsync(local to remote directory)

        #region UploadAsync (local to remote directory)

        /// <summary> Begins an asynchronous operation that uploads a local file or recursively all files and folders in a local directory, to the specified remote directory using the SFTP protocol.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath,
            TransferOptions options, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that uploads a local file or recursively all files and folders in a local directory, to the specified remote directory using the SFTP protocol.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath,
            TransferOptions options)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
        }

        /// <summary> Begins an asynchronous operation that uploads a local file or recursively all files and folders in a local directory, to the specified remote directory.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="callback">    A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // This overload always recurses into subfolders.
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, true, callback, userState);
        }

        /// <summary> Begins an asynchronous operation that uploads a local file or recursively all files and folders in a local directory, to the specified remote directory.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that uploads a local file or recursively all files and folders in a local directory, to the specified remote directory.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
        }

        /// <summary> Begins an asynchronous operation that uploads a local file, or all files and folders in a local directory, to the specified remote directory.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <param name="callback">    A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // These are the defaults for overloads without explicit options: every existing remote
            // file is overwritten, symbolic links are skipped, and no search filter is applied.
            // Only the recursion flag comes from the caller.
            var options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.None, true,
                (SearchCondition)null, FileExistsResolveAction.OverwriteAll, SymlinksResolveAction.Skip);
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary> Begins an asynchronous operation that uploads a local file, or all files and folders in a local directory, to the specified remote directory.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive,
            object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that uploads a local file, or all files and folders in a local directory, to the specified remote directory.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
        }

        /// <overloads>Uploads a local file, or recursively all files and folders in a local directory, to the current remote directory.</overloads>
        /// <summary> Begins an asynchronous operation to transfer a local file, or recursively all files and folders in a local directory, to the current remote directory.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <param name="callback">    A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information to be passed to the completion callback.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // An empty remote path uploads into the current remote directory.
            return UploadAsync(localFileOrDirectoryPath, String.Empty, recursive, callback, userState);
        }

        /// <summary> Begins an asynchronous operation to transfer a local file, or recursively all files and folders in a local directory, to the current remote directory.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <param name="userState">   Additional state information to be passed to the completion callback.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, String.Empty, recursive,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
        }

        /// <summary> Uploads a local file, or recursively all files and folders in a local directory, to the current remote directory.</summary>
        /// <param name="localFileOrDirectoryPath"> The path of the local file or the folder to upload to the remote host. The path can be a fully-qualified path or a path relative to the current local directory. </param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive)
        {
            return UploadAsync(localFileOrDirectoryPath, String.Empty, recursive,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
        }

        #endregion UploadAsync (local to remote directory)

        #region UploadAsync (local directory to remote directory)
        /// <summary> Begins an asynchronous operation that uploads a local file or directory to the specified remote
        /// directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory. If not set, the program will try to upload the specified files in the current local directory to the server.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="callback">    A variable-argument method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // A null file list uploads everything under the local directory that the options
            // select.
            return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary> Begins an asynchronous operation that uploads a local file or directory to the specified remote
        /// directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory. If not set, the program will try to upload the specified files in the current local directory to the server.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            TransferOptions options, object userState)
        {
            // This supplies the default completion handler for directory uploads,
            // OnUploadFilesCompleted rather than OnUploadCompleted.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that uploads a local file or directory to the specified remote
        /// directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory. If not set, the program will try to upload the specified files in the current local directory to the server.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            TransferOptions options)
        {
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
        }

        #endregion UploadAsync (local directory to remote directory)

        #region UploadFilesAsync (local directory to remote directory)

        /// <summary> Uploads a local file or directory to the current remote directory.</summary>
        /// <param name="localFilesToTransfer"> A collection of relative paths in the local directory to upload. </param>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory. If not set, the program will try to upload the specified files in the current local directory to the server.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="callback">    A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, System.Collections.IEnumerable localFilesToTransfer,
            string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            var diskFileSystem = new DiskFileSystem();
            // This is the same pre-start validation as the single-path upload, but the caller's
            // file list is forwarded as is instead of being derived from the path.
            ValidateRemoteTransferInProgress(diskFileSystem, localDirectoryPath, "localDirectoryPath",
                localFilesToTransfer, remoteDirectoryPath, options, 0);
            // The caller's directory and file list go through unchanged. A null list means the
            // whole directory, as in the single-path overload.
            return AsyncMethodCaller.BeginOperation(this, callback, userState, FileSystem.callback, 0,
                new object[] {  diskFileSystem, localDirectoryPath, localFilesToTransfer, 
                    this, remoteDirectoryPath, options });
        }

        /// <summary> Begins an asynchronous operation that uploads a local file or directory to the current remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory. If not set, the program will try to upload the specified files in the current local directory to the server.</param>
        /// <param name="localFilesToTransfer"> A collection of relative paths in the local directory to upload. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, System.Collections.IEnumerable localFilesToTransfer,
            string remoteDirectoryPath, TransferOptions options, object userState)
        {
            return UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that uploads a local file or directory to the current remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory. If not set, the program will try to upload the specified files in the current local directory to the server.</param>
        /// <param name="localFilesToTransfer"> A collection of relative paths in the local directory to upload. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, System.Collections.IEnumerable localFilesToTransfer,
            string remoteDirectoryPath, TransferOptions options)
        {
            return UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory that meet a search condition to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="searchCondition">  A search condition that specifies criteria that must be met for files to be transferred.</param>
        /// <param name="callback">    A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Condition-filtered uploads always overwrite existing remote files. Other settings
            // are left to this constructor's defaults.
            var options = new TransferOptions(searchCondition, FileExistsResolveAction.OverwriteAll);
            // A null file list means every file under the directory that passes the condition.
            return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory that meet a search condition to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="searchCondition">  A search condition that specifies criteria that must be met for files to be transferred.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            SearchCondition searchCondition, object userState)
        {
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory that meet a search condition to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="searchCondition">  A search condition that specifies criteria that must be met for files to be transferred.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            SearchCondition searchCondition)
        {
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory that match a search pattern to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="searchPattern"> A search pattern that specifies filename criteria that must be met for files to be transferred.</param>
        /// <param name="callback">    A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Pattern-filtered uploads also always overwrite existing remote files.
            var options = new TransferOptions(searchPattern, FileExistsResolveAction.OverwriteAll);
            return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory that match a search pattern to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="searchPattern"> A search pattern that specifies filename criteria that must be met for files to be transferred.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            string searchPattern, object userState)
        {
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory that match a search pattern to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="searchPattern"> A search pattern that specifies filename criteria that must be met for files to be transferred.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            string searchPattern)
        {
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="callback">    A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // The cast selects the search-condition constructor, because a bare null would be
            // ambiguous with the pattern overload. A null condition means no filtering.
            var options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.OverwriteAll);
            return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, object userState)
        {
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath)
        {
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <param name="fileExistsResolveAction"> The action to take when a destination file already exists.</param>
        /// <param name="symlinksResolveAction"> The action to take when a symbolic link is found.</param>
        /// <param name="callback">    A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive,
            FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // This is the same shape as the default upload options, except that the existing-file
            // and symlink actions come from the caller.
            var options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.None, true,
                (SearchCondition)null, fileExistsResolveAction, symlinksResolveAction);
            return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <param name="fileExistsResolveAction"> The action to take when a destination file already exists.</param>
        /// <param name="symlinksResolveAction"> The action to take when a symbolic link is found.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive,
            FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object userState)
        {
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that uploads the files of a local directory to the specified remote directory.</summary>
        /// <param name="localDirectoryPath"> The local directory path. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="recursive">   If set to <see langword="false" />, only the files in the specified source directory will be uploaded to the destination folder; otherwise files in subfolders will also be uploaded. </param>
        /// <param name="fileExistsResolveAction"> The action to take when a destination file already exists.</param>
        /// <param name="symlinksResolveAction"> The action to take when a symbolic link is found.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive,
            FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction)
        {
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
        }

        /// <summary> Begins an asynchronous operation that uploads local files to the specified remote directory.</summary>
        /// <param name="localFilesToTransfer"> A collection of paths of the local files to upload. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="callback">    A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(System.Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // With no directory given, the listed paths are taken as they are rather than relative
            // to a base directory.
            return UploadFilesAsync(null, localFilesToTransfer, remoteDirectoryPath, options, callback, userState);
        }

        /// <summary> Begins an asynchronous operation that uploads local files to the specified remote directory.</summary>
        /// <param name="localFilesToTransfer"> A collection of paths of the local files to upload. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(System.Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath,
            TransferOptions options, object userState)
        {
            return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that uploads local files to the specified remote directory.</summary>
        /// <param name="localFilesToTransfer"> A collection of paths of the local files to upload. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the files will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(System.Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath,
            TransferOptions options)
        {
            return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
        }

        /// <overloads> Uploads a local file or directory to the specified remote directory.</overloads>
        /// <summary> Uploads a local file or directory to the current remote directory.</summary>
        /// <param name="sourceFileSystem">    A file system that specifies a partner protocol to transfer the files. </param>
        /// <param name="sourceDirectoryPath"> The source directory path.</param>
        /// <param name="sourceFilesToTransfer"> A collection of relative paths in the source directory to upload. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="callback">    A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath,
            System.Collections.IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options, 
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // The caller supplies the source file system here, so the source need not be the local
            // disk. Validation is done against that file system before starting.
            ValidateRemoteTransferInProgress(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath",
                sourceFilesToTransfer, remoteDirectoryPath, options, 0);
            // The source file system comes first and this client second, so this is always an
            // upload into the remote side.
            return AsyncMethodCaller.BeginOperation(this, callback, userState, FileSystem.callback, 0,
                new object[] { sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, 
                    this, remoteDirectoryPath, options });
        }

        /// <summary> Begins an asynchronous operation that uploads a local file or directory to the current remote directory.</summary>
        /// <param name="sourceFileSystem">    A file system that specifies a partner protocol to transfer the files. </param>
        /// <param name="sourceDirectoryPath"> The source directory path.</param>
        /// <param name="sourceFilesToTransfer"> A collection of relative paths in the source directory to upload. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath,
            System.Collections.IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options, 
            object userState)
        {
            return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, 
                options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that uploads a local file or directory to the current remote directory.</summary>
        /// <param name="sourceFileSystem">    A file system that specifies a partner protocol to transfer the files. </param>
        /// <param name="sourceDirectoryPath"> The source directory path.</param>
        /// <param name="sourceFilesToTransfer"> A collection of relative paths in the source directory to upload. </param>
        /// <param name="remoteDirectoryPath"> The remote directory path. This can be either fully-qualified, or relative to the current
        /// remote directory. If not set, the file will be uploaded to the current remote directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath,
            System.Collections.IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options)
        {
            return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
        }
        #endregion UploadFilesAsync (local directory to remote directory)

        #region DownloadFilesAsync (remote directory to local directory)

        /// <summary> Downloads a remote files or recursively all files and folders in the current remote directory to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="callback"> A method to be called when the asynchronous operation is completed. </param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // A null file list downloads everything under the remote directory that the options
            // select.
            return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, options, callback, userState);
        }

        /// <summary> Begins an asynchronous operation that downloads remote files, or recursively all files and folders in the
        /// current remote directory, to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            TransferOptions options, object userState)
        {
            // This supplies the default completion handler for downloads.
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that downloads remote files, or recursively all files and folders in the
        /// current remote directory, to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath,
            TransferOptions options)
        {
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
        }

        /// <summary> Downloads remote files to a local directory.</summary>
        /// <param name="remoteFilesToTransfer"> A collection of paths of the remote files to download. </param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <param name="callback"> A method to be called when the asynchronous operation is completed. </param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(System.Collections.IEnumerable remoteFilesToTransfer, string localDirectoryPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // With no remote directory given, the listed remote paths are used as they are.
            return DownloadFilesAsync(null, remoteFilesToTransfer, localDirectoryPath, options, callback, userState);
        }

        /// <summary> Begins an asynchronous operation that downloads remote files to a local directory.</summary>
        /// <param name="remoteFilesToTransfer"> A collection of paths of the remote files to download. </param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(System.Collections.IEnumerable remoteFilesToTransfer, string localDirectoryPath,
            TransferOptions options, object userState)
        {
            return DownloadFilesAsync(remoteFilesToTransfer, localDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that downloads remote files to a local directory.</summary>
        /// <param name="remoteFilesToTransfer"> A collection of paths of the remote files to download. </param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(System.Collections.IEnumerable remoteFilesToTransfer, string localDirectoryPath,
            TransferOptions options)
        {
            return DownloadFilesAsync(remoteFilesToTransfer, localDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
        }

        /// <overloads> Downloads a remote files or recursively all files and folders in the current remote directory to a local directory.
        /// </overloads>
        /// <summary> Begins an asynchronous operation that downloads remote files to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="remoteFilesToTransfer"> A collection of relative paths in the remote directory to download. </param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <param name="callback"> A variable-argument method to be called when the asynchronous operation is completed. </param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, System.Collections.IEnumerable remoteFilesToTransfer,
            string localDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            var diskFileSystem = new DiskFileSystem();
            // For downloads, validation takes the remote arguments first and the local ones after,
            // mirroring the reversed transfer direction. The local parameter name is passed so
            // errors can name it.
            ValidateRemoteTransferInProgress(remoteDirectoryPath, remoteFilesToTransfer, diskFileSystem,
               localDirectoryPath, "localDirectoryPath", options, 0);
            // Here this client is the source and the disk file system is the destination. The
            // array order is reversed from the upload overloads, and swapping the two would
            // transfer in the opposite direction.
            return AsyncMethodCaller.BeginOperation(this, callback, userState, FileSystem.callback, 0,
                new object[] {this, remoteDirectoryPath, remoteFilesToTransfer,
                    diskFileSystem, localDirectoryPath, options });
        }

        /// <summary> Begins an asynchronous operation that downloads remote files to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="remoteFilesToTransfer"> A collection of relative paths in the remote directory to download. </param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, System.Collections.IEnumerable remoteFilesToTransfer,
            string localDirectoryPath, TransferOptions options, object userState)
        {
            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, localDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that downloads remote files to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="remoteFilesToTransfer"> A collection of relative paths in the remote directory to download. </param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="options"> A transfer options object that specifies transfer settings.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, System.Collections.IEnumerable remoteFilesToTransfer,
            string localDirectoryPath, TransferOptions options)
        {
            return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, localDirectoryPath, options,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
        }

        /// <summary> Downloads remote files to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="searchCondition">  A search condition that specifies criteria that must be met for files to be transferred.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <param name="callback"> A method to be called when the asynchronous operation is completed. </param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, 
            SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Condition-filtered downloads overwrite existing local files. The null file list
            // means everything under the remote directory that matches.
            return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, 
                new TransferOptions(searchCondition, FileExistsResolveAction.OverwriteAll), callback, userState);
        }

        /// <summary> Begins an asynchronous operation that downloads remote files to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="searchCondition">  A search condition that specifies criteria that must be met for files to be transferred.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, 
            SearchCondition searchCondition, object userState)
        {
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchCondition, 
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that downloads remote files to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="searchCondition">  A search condition that specifies criteria that must be met for files to be transferred.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, SearchCondition searchCondition)
        {
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchCondition,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
        }

        /// <summary> Downloads remote files to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="searchPattern"> A search pattern that specifies filename criteria that must be met for files to be transferred.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        /// <param name="callback"> A method to be called when the asynchronous operation is completed. </param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, string searchPattern,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Pattern-filtered downloads overwrite existing local files. The null file list means
            // everything that matches under the remote directory.
            return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath,
                new TransferOptions(searchPattern, FileExistsResolveAction.OverwriteAll), callback, userState);
        }

        /// <summary> Begins an asynchronous operation that downloads remote files to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="searchPattern"> A search pattern that specifies filename criteria that must be met for files to be transferred.</param>
        /// <param name="userState">   Additional state information that will be passed to the given callback method.</param>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, 
            string searchPattern, object userState)
        {
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchPattern, 
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
        }

        /// <summary> Begins an asynchronous operation that downloads remote files to a local directory.</summary>
        /// <param name="remoteDirectoryPath"> The remote directory path to download files from. This can be either fully-qualified, or relative to the current
        /// remote directory.</param>
        /// <param name="localDirectoryPath"> The local directory path to download files to. This can be either fully-qualified, or relative to the current
        /// local directory.</param>
        /// <param name="searchPattern"> A search pattern that specifies filename criteria that must be met for files to be transferred.</param>
        /// <returns> A task that represents a transfer statistics object, which gives information about the transferred files. </returns>
        public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, string searchPattern)
        {
            return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchPattern,
                new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
        }
        #endregion DownloadFilesAsync (remote directory to local directory)
    }
}
