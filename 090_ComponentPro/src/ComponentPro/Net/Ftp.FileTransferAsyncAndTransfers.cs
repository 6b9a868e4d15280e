namespace ComponentPro.Net {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography.X509Certificates;

#if !NETCF && !WindowsCE
    /// <summary>
    /// Represents file system provider that can be used to browse FTP server.
    /// </summary>
#endif
    public partial class Ftp : ComponentPro.IO.FileSystem, ComponentPro.IO.IRemoteFileSystem {
#if !NETCF && !WindowsCE
        /// <summary>
        /// Occurs when the download of a file is completed.
        /// </summary>
#endif
        public event ExtendedAsyncCompletedEventHandler<long> DownloadFileCompleted {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                this.r = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(this.r, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                this.r = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(this.r, value);
            }
        }

        /// <summary>
        /// Raises the <see cref="DownloadFileCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs{Int64} that contains the event data.</param>
        protected virtual void OnDownloadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e) {
            ExtendedAsyncCompletedEventHandler<long> handler = this.r;
            if (handler != null) {
                handler(sender, e);
            }
        }

#if !NETCF && !WindowsCE
        /// <param name="length">Length to read from the file. The whole file will be read if set to -1.</param>
        /// <returns>The number of bytes uploaded when the file upload transfer completed.</returns>
#endif
        public ExtendedAsyncResult<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset, long length) {
            return this.UploadFileAsync(sourceStream, remotePath, remoteOffset, length, this.OnUploadFileCompleted, null);
        }

#if !NETCF && !WindowsCE
        /// <summary>
        /// Uploads the contents of the source stream to a file on the FTP server asynchronously.
        /// </summary>
        /// <param name="sourceStream">The stream to be uploaded. This stream must already contain the data to be uploaded.</param>
        /// <param name="remotePath">The absolute path of the remote file.</param>
        /// <param name="remoteOffset">The byte offset in the remote file at which to begin uploading.</param>
        /// <param name="callback">The event handler to be called when the upload of a file is completed.</param>
        /// <param name="userState">User-state object that will be passed to the specified <paramref name="callback"/> method.</param>
        /// <returns>ExtendedAsyncResult object.</returns>
#endif
        public ExtendedAsyncResult<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
            return this.c_BRC(remotePath, sourceStream, remoteOffset, -1L, callback, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset, object userState) {
            return this.UploadFileAsync(sourceStream, remotePath, remoteOffset, this.OnUploadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset) {
            return this.UploadFileAsync(sourceStream, remotePath, remoteOffset, this.OnUploadFileCompleted, null);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
            return this.c_BRC(remotePath, localPath, remoteOffset, localOffset, length, callback, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length, object userState) {
            return this.UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, length, this.OnUploadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length) {
            return this.UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, length, this.OnUploadFileCompleted, null);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
            return this.c_BRC(remotePath, localPath, remoteOffset, localOffset, -1L, callback, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, object userState) {
            return this.UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, this.OnUploadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset) {
            return this.UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, -1L, this.OnUploadFileCompleted, null);
        }

        private ExtendedAsyncResult<long> StartDownloadFile(string remotePath, string localPath, long remoteOffset, long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
            this.c_ZQC(remotePath, localPath, remoteOffset, localOffset, length);
            return ComponentPro.c_A.c_VBA<long>(this, callback, userState, new ComponentPro.c_C(this.c_NBA), 22, new object[] { remotePath, localPath, remoteOffset, localOffset, length });
        }

        private ExtendedAsyncResult<long> StartDownloadFile(string remotePath, Stream outputStream, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
            this.c_ZQC(remotePath, outputStream, remoteOffset, length);
            return ComponentPro.c_A.c_VBA<long>(this, callback, userState, new ComponentPro.c_C(this.c_NBA), 23, new object[] { remotePath, outputStream, remoteOffset, length });
        }
#if !NETCF && !WindowsCE
        /// <summary>
        /// Downloads a remote file and writes the data into the destination stream asynchronously.
        /// </summary>
        /// <param name="remotePath">The absolute path of the remote file.</param>
        /// <param name="outputStream">The stream for writing the data from the remote file.</param>
        /// <param name="callback">The event handler to be called when the download of a file is completed.</param>
        /// <param name="userState">User-state object that will be passed to the specified <paramref name="callback"/> method.</param>
        /// <returns>ExtendedAsyncResult object.</returns>
#endif
        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
            return this.DownloadFileAsync(remotePath, outputStream, 0L, -1L, callback, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream, object userState) {
            return this.DownloadFileAsync(remotePath, outputStream, this.OnDownloadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream) {
            return this.DownloadFileAsync(remotePath, outputStream, this.OnDownloadFileCompleted, null);
        }
#if !NETCF && !WindowsCE
        /// <summary>
        /// Downloads a remote file asynchronously.
        /// </summary>
        /// <param name="remotePath">The absolute path of the remote file.</param>
        /// <param name="localPath">The local path to save the downloaded file to.</param>
        /// <param name="callback">The event handler to be called when the download of a file is completed.</param>
        /// <param name="userState">User-state object that will be passed to the specified <paramref name="callback"/> method.</param>
        /// <returns>ExtendedAsyncResult object.</returns>
#endif
        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
            return this.DownloadFileAsync(remotePath, localPath, 0L, 0L, -1L, callback, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath, object userState) {
            return this.DownloadFileAsync(remotePath, localPath, this.OnDownloadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath) {
            return this.DownloadFileAsync(remotePath, localPath, this.OnDownloadFileCompleted, null);
        }
#if !NETCF && !WindowsCE
        /// <summary>
        /// Downloads the specified part of a remote file from the specified position and writes the data into the destination stream asynchronously.
        /// </summary>
        /// <param name="remotePath">The absolute path of the remote file.</param>
        /// <param name="outputStream">The stream for writing the data from the remote file.</param>
        /// <param name="remoteOffset">The byte offset in the file at which to begin downloading.</param>
        /// <param name="callback">The event handler to be called when the download of a file is completed.</param>
        /// <param name="userState">User-state object that will be passed to the specified <paramref name="callback"/> method.</param>
        /// <returns>ExtendedAsyncResult object.</returns>
#endif
        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
            return this.DownloadFileAsync(remotePath, outputStream, remoteOffset, -1L, callback, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, object userState) {
            return this.DownloadFileAsync(remotePath, outputStream, remoteOffset, this.OnDownloadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset) {
            return this.DownloadFileAsync(remotePath, outputStream, remoteOffset, this.OnDownloadFileCompleted, null);
        }
#if !NETCF && !WindowsCE
        /// <summary>
        /// Downloads the specified part of a remote file to the specified location asynchronously.
        /// </summary>
        /// <param name="remotePath">The absolute path of the remote file.</param>
        /// <param name="localPath">The local path to save the downloaded file to.</param>
        /// <param name="remoteOffset">The byte offset in the file at which to begin downloading.</param>
        /// <param name="localOffset">The byte offset in the file at which to begin writing into local file.</param>
        /// <param name="callback">The event handler to be called when the download of a file is completed.</param>
        /// <param name="userState">User-state object that will be passed to the specified <paramref name="callback"/> method.</param>
        /// <returns>ExtendedAsyncResult object.</returns>
#endif
        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
            return this.DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, -1L, callback, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, object userState) {
            return this.DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, this.OnDownloadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset) {
            return this.DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, this.OnDownloadFileCompleted, null);
        }
#if !NETCF && !WindowsCE
        /// <summary>
        /// Downloads the specified part of a remote file to the specified location asynchronously.
        /// </summary>
        /// <param name="remotePath">The absolute path of the remote file.</param>
        /// <param name="localPath">The local path to save the downloaded file to.</param>
        /// <param name="remoteOffset">The byte offset in the file at which to begin downloading.</param>
        /// <param name="localOffset">The byte offset in the file at which to begin writing into local file.</param>
        /// <param name="length">The length to read from the remote file; specify -1 to read the whole file.</param>
        /// <param name="callback">The event handler to be called when the download of a file is completed.</param>
        /// <param name="userState">User-state object that will be passed to the specified <paramref name="callback"/> method.</param>
        /// <returns>ExtendedAsyncResult object.</returns>
#endif
        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
            return this.StartDownloadFile(remotePath, localPath, remoteOffset, localOffset, length, callback, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, long length, object userState) {
            return this.DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, length, this.OnDownloadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset, long length) {
            return this.DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, length, this.OnDownloadFileCompleted, null);
        }
#if !NETCF && !WindowsCE
        /// <summary>
        /// Downloads the specified part of a remote file from the specified position and writes the data into the destination stream asynchronously.
        /// </summary>
        /// <param name="remotePath">The absolute path of the remote file.</param>
        /// <param name="outputStream">The stream for writing the data from the remote file.</param>
        /// <param name="remoteOffset">The byte offset in the file at which to begin downloading.</param>
        /// <param name="length">The length to read from the remote file; specify -1 to read the whole file.</param>
        /// <param name="callback">The event handler to be called when the download of a file is completed.</param>
        /// <param name="userState">User-state object that will be passed to the specified <paramref name="callback"/> method.</param>
        /// <returns>ExtendedAsyncResult object.</returns>
#endif
        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
            return this.StartDownloadFile(remotePath, outputStream, remoteOffset, length, callback, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, long length, object userState) {
            return this.DownloadFileAsync(remotePath, outputStream, remoteOffset, length, this.OnDownloadFileCompleted, userState);
        }

        public ExtendedAsyncResult<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, long length) {
            return this.DownloadFileAsync(remotePath, outputStream, remoteOffset, length, this.OnDownloadFileCompleted, null);
        }

        private void ValidateDownloadFilesArguments(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, string destinationParamName, ComponentPro.IO.TransferOptions options, int threads) {
            // Sanity/error reporting.
            if (remoteDirectoryPath == null) {
                if (remoteFilesToTransfer == null) {
                    throw new ArgumentException("No directory path or files specified to download.");
                }
            }
            else {
                this.c_FWB(remoteDirectoryPath, "remoteDirectoryPath");
            }

            if (destinationFileSystem == null) {
                throw new ArgumentNullException("destinationFileSystem");
            }

            destinationFileSystem.c_FWB(destinationDirectoryPath, destinationParamName);

            if (options == null) {
                throw new ArgumentNullException("options");
            }

            if (threads < 0) {
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
            }
        }

        /// <summary>
        /// Downloads the files from a remote directory to a destination file system container.
        /// </summary>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on a remote machine to search.</param>
        /// <param name="remoteFilesToTransfer">A collection of absolute path names to the remote files to download.</param>
        /// <param name="destinationFileSystem">The file system container where the files or directories are found to be uploaded to.</param>
        /// <param name="destinationDirectoryPath">The path for the destination directory in the container specified by <paramref name="destinationFileSystem"/>.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <param name="threads">The number of threads that is used to process each item in the directory specified by <paramref name="remoteDirectoryPath"/>.</param>
        /// <param name="waitForThreads">Specify <see langword="true"/> to wait for all threads to complete the transfer before returning; false to return immediately.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
            // Sanity/error checking.
            this.ValidateDownloadFilesArguments(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, threads);

            return ComponentPro.IO.FileSystem.c_Q4B(this, remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, this.c_ABA);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a local directory.
        /// </summary>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on a remote machine to search.</param>
        /// <param name="remoteFilesToTransfer">A collection of absolute path names to the remote files to download.</param>
        /// <param name="localDirectoryPath">The path for the local directory to save the files to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <param name="threads">The number of threads that is used to process each item in the directory specified by <paramref name="remoteDirectoryPath"/>.</param>
        /// <param name="waitForThreads">Specify <see langword="true"/> to wait for all threads to complete the transfer before returning; false to return immediately.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, string localDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
            ComponentPro.IO.FileSystem dfs = new ComponentPro.IO.DiskFileSystem();
            // Sanity/error checking.
            this.ValidateDownloadFilesArguments(remoteDirectoryPath, remoteFilesToTransfer, dfs, localDirectoryPath, "localDirectoryPath", options, threads);

            return ComponentPro.IO.FileSystem.c_Q4B(this, remoteDirectoryPath, remoteFilesToTransfer, dfs, localDirectoryPath, options, threads, waitForThreads, this.c_ABA);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a local directory.
        /// </summary>
        /// <param name="remoteFilesToTransfer">A collection of absolute path names to the remote files to download.</param>
        /// <param name="localDirectoryPath">The path for the local directory to save the files to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <param name="threads">The number of threads that is used to process each item.</param>
        /// <param name="waitForThreads">Specify <see langword="true"/> to wait for all threads to complete the transfer before returning; false to return immediately.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(IEnumerable remoteFilesToTransfer, string localDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
            return this.DownloadFiles(null, remoteFilesToTransfer, localDirectoryPath, options, threads, waitForThreads);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a local directory.
        /// </summary>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on a remote machine to search.</param>
        /// <param name="localDirectoryPath">The path for the local directory to save the files to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <param name="threads">The number of threads that is used to process each item in the directory specified by <paramref name="remoteDirectoryPath"/>.</param>
        /// <param name="waitForThreads">Specify <see langword="true"/> to wait for all threads to complete the transfer before returning; false to return immediately.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
            return this.DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, threads, waitForThreads);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a local directory.
        /// </summary>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on a remote machine to search.</param>
        /// <param name="localDirectoryPath">The path for the local directory to save the files to.</param>
        /// <param name="threads">The number of threads that is used to process each item in the directory specified by <paramref name="remoteDirectoryPath"/>.</param>
        /// <param name="waitForThreads">Specify <see langword="true"/> to wait for all threads to complete the transfer before returning; false to return immediately.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, int threads, bool waitForThreads) {
            ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions((ComponentPro.IO.SearchCondition)null, ComponentPro.IO.FileExistsResolveAction.OverwriteExisting);
            return this.DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, threads, waitForThreads);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a destination file system container.
        /// </summary>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on a remote machine to search.</param>
        /// <param name="remoteFilesToTransfer">A collection of absolute path names to the remote files to download.</param>
        /// <param name="destinationFileSystem">The file system container where the files or directories are found to be uploaded to.</param>
        /// <param name="destinationDirectoryPath">The path for the destination directory in the container specified by <paramref name="destinationFileSystem"/>.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, ComponentPro.IO.TransferOptions options) {
            return this.DownloadFiles(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a local directory.
        /// </summary>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on a remote machine to search.</param>
        /// <param name="remoteFilesToTransfer">A collection of absolute path names to the remote files to download.</param>
        /// <param name="localDirectoryPath">The path for the local directory to save the files to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, string localDirectoryPath, ComponentPro.IO.TransferOptions options) {
            return this.DownloadFiles(remoteDirectoryPath, remoteFilesToTransfer, localDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a local directory.
        /// </summary>
        /// <param name="remoteFilesToTransfer">A collection of absolute path names to the remote files to download.</param>
        /// <param name="localDirectoryPath">The path for the local directory to save the files to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(IEnumerable remoteFilesToTransfer, string localDirectoryPath, ComponentPro.IO.TransferOptions options) {
            return this.DownloadFiles(null, remoteFilesToTransfer, localDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a local directory.
        /// </summary>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on a remote machine to search.</param>
        /// <param name="localDirectoryPath">The path for the local directory to save the files to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, ComponentPro.IO.TransferOptions options) {
            return this.DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a local directory.
        /// </summary>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on a remote machine to search.</param>
        /// <param name="localDirectoryPath">The path for the local directory to save the files to.</param>
        /// <param name="recursive">Specify <see langword="true"/> to download both the top level files and in subdirectories options recursively; otherwise, <see langword="false"/>.</param>
        /// <param name="fileExistsResolveAction">The action to take when the file already exists in the target directory.</param>
        /// <param name="symlinksResolveAction">The action to take when it finds a symbolic link while tranferring.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, bool recursive, ComponentPro.IO.FileExistsResolveAction fileExistsResolveAction, ComponentPro.IO.SymlinksResolveAction symlinksResolveAction) {
            ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive ? ComponentPro.IO.RecursionMode.Recursive : ComponentPro.IO.RecursionMode.TopLevelOnly, true, (ComponentPro.IO.SearchCondition)null, fileExistsResolveAction, symlinksResolveAction);
            return this.DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a local directory.
        /// </summary>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on a remote machine to search.</param>
        /// <param name="localDirectoryPath">The path for the local directory to save the files to.</param>
        /// <param name="searchPattern">The search pattern for the entries to find in the specified directory.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, string searchPattern) {
            ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(searchPattern, ComponentPro.IO.FileExistsResolveAction.OverwriteExisting);
            return this.DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a local directory.
        /// </summary>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on a remote machine to search.</param>
        /// <param name="localDirectoryPath">The path for the local directory to save the files to.</param>
        /// <param name="searchCondition">The search condition for the entries to find in the specified directory.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, ComponentPro.IO.SearchCondition searchCondition) {
            ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(searchCondition, ComponentPro.IO.FileExistsResolveAction.OverwriteExisting);
            return this.DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Downloads the files from a remote directory to a local directory.
        /// </summary>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on a remote machine to search.</param>
        /// <param name="localDirectoryPath">The path for the local directory to save the files to.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath) {
            ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions((ComponentPro.IO.SearchCondition)null, ComponentPro.IO.FileExistsResolveAction.OverwriteExisting);
            return this.DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Downloads the remote file or directory structure to the specified local directory.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The remote file or directory to download.</param>
        /// <param name="localDirectoryPath">The path for local directory to save the file or directory structure to.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath) {
            return this.Download(remoteFileOrDirectoryPath, localDirectoryPath, true);
        }

        /// <summary>
        /// Downloads the remote file or directory structure to the specified local directory.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The remote file or directory to download.</param>
        /// <param name="localDirectoryPath">The path for local directory to save the file or directory structure to.</param>
        /// <param name="recursive">Specify <see langword="true"/> to download subdirectories recursively; otherwise, <see langword="false"/>.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive) {
            ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive ? ComponentPro.IO.RecursionMode.Recursive : ComponentPro.IO.RecursionMode.TopLevelOnly, true, (ComponentPro.IO.SearchCondition)null, ComponentPro.IO.FileExistsResolveAction.OverwriteExisting, ComponentPro.IO.SymlinksResolveAction.SkipSymlink);
            return this.Download(remoteFileOrDirectoryPath, localDirectoryPath, options);
        }

        /// <summary>
        /// Downloads the remote file or directory structure to the specified local  directory.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The remote file or directory to download.</param>
        /// <param name="localDirectoryPath">The path for local directory to save the file or directory structure to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, ComponentPro.IO.TransferOptions options) {
            return this.Download(remoteFileOrDirectoryPath, localDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Downloads the remote file or directory structure to the specified destination file system container.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The remote file or directory to download.</param>
        /// <param name="destinationFileSystem">The file system container where the file or directory is found to be downloaded to.</param>
        /// <param name="destinationDirectoryPath">The path for destination directory in the container specified by <paramref name="destinationFileSystem"/>.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath) {
            return this.Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, true);
        }

        /// <summary>
        /// Downloads the remote file or directory structure to the specified destination file system container.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The remote file or directory to download.</param>
        /// <param name="destinationFileSystem">The file system container where the file or directory is found to be downloaded to.</param>
        /// <param name="destinationDirectoryPath">The path for destination directory in the container specified by <paramref name="destinationFileSystem"/>.</param>
        /// <param name="recursive">Specify <see langword="true"/> to download subdirectories recursively; otherwise, <see langword="false"/>.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive) {
            ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive ? ComponentPro.IO.RecursionMode.Recursive : ComponentPro.IO.RecursionMode.TopLevelOnly, true, (ComponentPro.IO.SearchCondition)null, ComponentPro.IO.FileExistsResolveAction.OverwriteExisting, ComponentPro.IO.SymlinksResolveAction.SkipSymlink);
            return this.Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options);
        }

        /// <summary>
        /// Downloads the remote file or directory structure to the specified destination file system container.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The remote file or directory to download.</param>
        /// <param name="destinationFileSystem">The file system container where the file or directory is found to be downloaded to.</param>
        /// <param name="destinationDirectoryPath">The path for destination directory in the container specified by <paramref name="destinationFileSystem"/>.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, ComponentPro.IO.TransferOptions options) {
            return this.Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Downloads the remote file or directory structure to the specified location.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The remote file or directory to download.</param>
        /// <param name="localDirectoryPath">The path for local directory to save the file or directory structure to.</param>
        /// <param name="recursive">Specify <see langword="true"/> to download subdirectories recursively; otherwise, <see langword="false"/>.</param>
        /// <param name="threads">The number of threads that is used to process each item in the directory specified by <paramref name="localDirectoryPath"/>.</param>
        /// <param name="waitForThreads">Specify <see langword="true"/> to wait for all threads to complete the transfer before returning; false to return immediately.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive, int threads, bool waitForThreads) {
            ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive ? ComponentPro.IO.RecursionMode.Recursive : ComponentPro.IO.RecursionMode.TopLevelOnly, true, (ComponentPro.IO.SearchCondition)null, ComponentPro.IO.FileExistsResolveAction.OverwriteExisting, ComponentPro.IO.SymlinksResolveAction.SkipSymlink);
            return this.Download(remoteFileOrDirectoryPath, localDirectoryPath, options, threads, waitForThreads);
        }

        /// <summary>
        /// Downloads the remote file or directory structure to the specified location.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The remote file or directory to download.</param>
        /// <param name="localDirectoryPath">The path for local directory to save the file or directory structure to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <param name="threads">The number of threads that is used to process each item in the directory specified by <paramref name="localDirectoryPath"/>.</param>
        /// <param name="waitForThreads">Specify <see langword="true"/> to wait for all threads to complete the transfer before returning; false to return immediately.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
            ComponentPro.IO.FileSystem dfs = new ComponentPro.IO.DiskFileSystem();
            // Sanity/error checking.
            this.ValidateDownloadArguments(remoteFileOrDirectoryPath, dfs, localDirectoryPath, "localDirectoryPath", options, threads);

            string directory, name;
            ComponentPro.IO.FileSystemPath.c_BXB(remoteFileOrDirectoryPath, this.DirectorySeparators, out directory, out name);
            return ComponentPro.IO.FileSystem.c_Q4B(this, directory, !string.IsNullOrEmpty(name) ? new object[] { name } : null, dfs, localDirectoryPath, options, threads, waitForThreads, this.c_ABA);
        }

        /// <summary>
        /// Downloads the remote file or directory structure to the specified destination file system container.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The remote file or directory to download.</param>
        /// <param name="destinationFileSystem">The file system container where the file or directory is found to be downloaded to.</param>
        /// <param name="destinationDirectoryPath">The path for destination directory in the container specified by <paramref name="destinationFileSystem"/>.</param>
        /// <param name="recursive">Specify <see langword="true"/> to download subdirectories recursively; otherwise, <see langword="false"/>.</param>
        /// <param name="threads">The number of threads that is used to process each item in the directory specified by <paramref name="destinationDirectoryPath"/>.</param>
        /// <param name="waitForThreads">Specify <see langword="true"/> to wait for all threads to complete the transfer before returning; false to return immediately.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive, int threads, bool waitForThreads) {
            ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive ? ComponentPro.IO.RecursionMode.Recursive : ComponentPro.IO.RecursionMode.TopLevelOnly, true, (ComponentPro.IO.SearchCondition)null, ComponentPro.IO.FileExistsResolveAction.OverwriteExisting, ComponentPro.IO.SymlinksResolveAction.SkipSymlink);
            return this.Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads);
        }

        /// <summary>
        /// Downloads the remote file or directory structure to the specified destination file system container.
        /// </summary>
        /// <param name="remoteFileOrDirectoryPath">The remote file or directory to download.</param>
        /// <param name="destinationFileSystem">The file system container where the file or directory is found to be downloaded to.</param>
        /// <param name="destinationDirectoryPath">The path for destination directory in the container specified by <paramref name="destinationFileSystem"/>.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <param name="threads">The number of threads that is used to process each item in the directory specified by <paramref name="destinationDirectoryPath"/>.</param>
        /// <param name="waitForThreads">Specify <see langword="true"/> to wait for all threads to complete the transfer before returning; false to return immediately.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
            // Sanity/error checking.
            this.ValidateDownloadArguments(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, threads);

            string directory, name;
            ComponentPro.IO.FileSystemPath.c_BXB(remoteFileOrDirectoryPath, this.DirectorySeparators, out directory, out name);
            return ComponentPro.IO.FileSystem.c_Q4B(this, directory, !string.IsNullOrEmpty(name) ? new object[] { name } : null, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, this.c_ABA);
        }

        private void ValidateDownloadArguments(string remoteFileOrDirectoryPath, ComponentPro.IO.FileSystem destinationFileSystem, string destinationDirectoryPath, string destinationParamName, ComponentPro.IO.TransferOptions options, int threads) {
            // Sanity/error reporting.
            this.c_FWB(remoteFileOrDirectoryPath, "remoteFileOrDirectoryPath");

            if (destinationFileSystem == null) {
                throw new ArgumentNullException("destinationFileSystem");
            }

            destinationFileSystem.c_FWB(destinationDirectoryPath, destinationParamName);

            if (options == null) {
                throw new ArgumentNullException("options");
            }

            if (threads < 0) {
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
            }
        }

        private void ValidateUploadFilesArguments(ComponentPro.IO.FileSystem sourceFileSystem, string sourceDirectoryPath, string sourceParamName, IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads) {
            // Sanity/error reporting.
            if (sourceFileSystem == null) {
                throw new ArgumentNullException("sourceFileSystem");
            }

            if (sourceDirectoryPath == null) {
                if (sourceFilesToTransfer == null) {
                    throw new ArgumentException("No directory path or files specified to upload.");
                }
            }
            else {
                sourceFileSystem.c_FWB(sourceDirectoryPath, sourceParamName);
            }

            this.c_FWB(remoteDirectoryPath, "remoteDirectoryPath");

            if (options == null) {
                throw new ArgumentNullException("options");
            }

            if (threads < 0) {
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
            }
        }

        /// <summary>
        /// Uploads the files from a source directory container to a remote directory.
        /// </summary>
        /// <param name="sourceFileSystem">The file system container where the directory is located.</param>
        /// <param name="sourceDirectoryPath">The path for the directory in the container specified by <paramref name="sourceFileSystem"/>.</param>
        /// <param name="sourceFilesToTransfer">A collection of file names to transfer from the source directory.</param>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on the remote machine to save the files to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <param name="threads">The number of threads that is used to process each item in the current directory.</param>
        /// <param name="waitForThreads">Specify <see langword="true"/> to wait for all threads to complete the transfer before returning; false to return immediately.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics UploadFiles(ComponentPro.IO.FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
            // Sanity/error checking.
            this.ValidateUploadFilesArguments(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToTransfer, remoteDirectoryPath, options, threads);

            return ComponentPro.IO.FileSystem.c_Q4B(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, this, remoteDirectoryPath, options, threads, waitForThreads, this.c_ABA);
        }

        /// <summary>
        /// Uploads the files from the local directory to a remote directory.
        /// </summary>
        /// <param name="localDirectoryPath">The path to the local directory where the files are located.</param>
        /// <param name="localFilesToTransfer">The collection of file names to transfer from the local directory.</param>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on the remote machine to save the files to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <param name="threads">The number of threads that is used to process each item in the current directory.</param>
        /// <param name="waitForThreads">Specify <see langword="true"/> to wait for all threads to complete the transfer before returning; false to return immediately.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics UploadFiles(string localDirectoryPath, IEnumerable localFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
            ComponentPro.IO.FileSystem sfs = new ComponentPro.IO.DiskFileSystem();
            // Sanity/error checking.
            this.ValidateUploadFilesArguments(sfs, localDirectoryPath, "localDirectoryPath", localFilesToTransfer, remoteDirectoryPath, options, threads);

            return ComponentPro.IO.FileSystem.c_Q4B(sfs, localDirectoryPath, localFilesToTransfer, this, remoteDirectoryPath, options, threads, waitForThreads, this.c_ABA);
        }

        public ComponentPro.IO.FileSystemTransferStatistics UploadFiles(IEnumerable localFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
            return this.UploadFiles(null, localFilesToTransfer, remoteDirectoryPath, options, threads, waitForThreads);
        }

        public ComponentPro.IO.FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
            return this.UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, threads, waitForThreads);
        }

        public ComponentPro.IO.FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, int threads, bool waitForThreads) {
            ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions((ComponentPro.IO.SearchCondition)null, ComponentPro.IO.FileExistsResolveAction.OverwriteExisting);
            return this.UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, threads, waitForThreads);
        }

        /// <summary>
        /// Uploads the files from a source directory container to a remote directory.
        /// </summary>
        /// <param name="sourceFileSystem">The file system container where the directory is located.</param>
        /// <param name="sourceDirectoryPath">The path for the directory in the container specified by <paramref name="sourceFileSystem"/>.</param>
        /// <param name="sourceFilesToTransfer">A collection of file names to transfer from the source directory.</param>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on the remote machine to save the files to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics UploadFiles(ComponentPro.IO.FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options) {
            return this.UploadFiles(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Uploads the files from the local directory to a remote directory.
        /// </summary>
        /// <param name="localDirectoryPath">The path to the local directory where the files are located.</param>
        /// <param name="localFilesToTransfer">The collection of file names to transfer from the local directory.</param>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on the remote machine to save the files to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics UploadFiles(string localDirectoryPath, IEnumerable localFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options) {
            return this.UploadFiles(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Uploads the files from the local directory to a remote directory.
        /// </summary>
        /// <param name="localFilesToTransfer">The collection of file names to transfer from the local directory.</param>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on the remote machine to save the files to.</param>
        /// <param name="options">The options to specify how the transfer should be performed.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics UploadFiles(IEnumerable localFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options) {
            return this.UploadFiles(null, localFilesToTransfer, remoteDirectoryPath, options, 0, false);
        }

        public ComponentPro.IO.FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options) {
            return this.UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
        }

        /// <summary>
        /// Uploads the files from the local directory to a remote directory.
        /// </summary>
        /// <param name="localDirectoryPath">The path to the local directory where the files are located.</param>
        /// <param name="remoteDirectoryPath">The absolute path to the directory on the remote machine to save the files to.</param>
        /// <param name="searchPattern">The search pattern for the entries to find in the specified directory.</param>
        /// <returns>The <see cref="FileSystemTransferStatistics"/> object the process resulted in.</returns>
        public ComponentPro.IO.FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, string searchPattern) {
            ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(searchPattern, ComponentPro.IO.FileExistsResolveAction.OverwriteExisting);
            return this.UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
        }
    }
}
