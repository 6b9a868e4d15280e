using System;
using System.Collections;
using System.Collections.Generic;

using ComponentPro.Net;

using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents an SFtp client file system (e.g. ComponentPro.IO.FileSystem) that
    /// provides access to any SFtp file system via SFtp commands.
    /// </summary>
    public partial class Sftp : FileSystem, ISecureShellClient
    {
        /// <summary>
        /// Copies files or a directory from a file system to the remote directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <returns>Returns statistics about the upload/traversal operation.</returns>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
        {
            // The bool overloads build fixed defaults: existing targets are overwritten, symlinks
            // raise an IOException, and recursion follows the flag. Callers who need other
            // behaviour must use the options overloads.
            TransferOptions options = new TransferOptions(true,
              recursive ? RecursionMode.Recursive : RecursionMode.Off, true, null, FileExistsResolveAction.Overwrite,
              SymlinksResolveAction.ThrowIOException);
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options);
        }
        /// <summary>
        /// Copies files or a directory from a file system to the remote directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="options">The transfer options.</param>
        /// <returns>Returns statistics about the upload/traversal operation.</returns>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options)
        {
            // Runs with a thread count of 0 and waitForThreads false, which is the same count the
            // async paths pass to validation.
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, 0, false);
        }
        /// <summary>
        /// Copies files or a directory hierarchy from the client file system to an empty remote directory in the SFtp server.
        /// Each copy is performed in a separate background thread.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The client local path of the source file or directory to upload.</param>
        /// <param name="recursive">If true then sub-directories and files in the source directory are also uploaded.</param>
        /// <param name="threads">The thread pool size to use for the copy operation.</param>
        /// <param name="waitForThreads">If true then the current thread is blocked until the copy operation is complete.
        /// If false then the copy operation is performed in the background.</param>
        /// <returns>Returns statistics about the upload/traversal operation.</returns>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, bool recursive, int threads, bool waitForThreads)
        {
            // An empty remote path stands for the root directory, so ValidatePath must keep
            // accepting "" for this overload to work.
            return Upload(localFileOrDirectoryPath, "", recursive, threads, waitForThreads);
        }
        /// <summary>
        /// Copies files or a directory hierarchy from the client file system to a remote directory in the SFtp server.
        /// Each copy is performed in a separate background thread.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The client local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="recursive">If true then sub-directories and files in the source directory are also uploaded.</param>
        /// <param name="threads">The thread pool size to use for the copy operation.</param>
        /// <param name="waitForThreads">If true then the current thread is blocked until the copy operation is complete.
        /// If false then the copy operation is performed in the background.</param>
        /// <returns>Returns statistics about the upload/traversal operation.</returns>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath,
            bool recursive, int threads, bool waitForThreads)
        {
            // Same fixed defaults as the other bool overloads: overwrite existing targets, throw
            // an IOException on symlinks, and recurse only when the flag is set.
            TransferOptions options = new TransferOptions(true,
               recursive ? RecursionMode.Recursive : RecursionMode.Off, true, null, FileExistsResolveAction.Overwrite,
               SymlinksResolveAction.ThrowIOException);
            return Upload(localFileOrDirectoryPath, remoteDirectoryPath, options, threads, waitForThreads);
        }
        /// <summary>
        /// Copies files or a directory from the local file system to the remote directory.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="options">The transfer options.</param>
        /// <param name="threads">The thread pool size to use for the copy operation.</param>
        /// <param name="waitForThreads">If true then the current thread is blocked until the copy operation is complete.
        /// If false then the copy operation is performed in the background.</param>
        /// <returns>Returns statistics about the upload/traversal operation.</returns>
        public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath,
            ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads)
        {
            // A new DiskFileSystem is created for each call, and it supplies the local directory
            // separators used when splitting the path.
            FileSystem localFileSystem = new DiskFileSystem();
            this.ValidateTransferArguments(localFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath",
                remoteDirectoryPath, options, threads);

            string sourceDir, file;
            FileSystemPath.GetParent(localFileOrDirectoryPath, localFileSystem.DirectorySeparators, out sourceDir, out file);

            // GetParent splits the path into its parent directory and final name. When a name
            // remains, it becomes a one-element list relative to sourceDir; when it is empty, null
            // is passed instead of a list.
            return FileSystem.CopyFiles(localFileSystem, sourceDir, !string.IsNullOrEmpty(file) ? new object[] { file } : null,
                this, remoteDirectoryPath, options, threads, waitForThreads, this.c_ABA);
        }
        /// <summary>
        /// Copies files or a directory hierarchy from file system (not this instance) to an empty remote directory in the SFtp server.
        /// Each copy is performed in a separate background thread.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system from which to copy the source files.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="recursive">If true then sub-directories and files in the source directory are also uploaded.</param>
        /// <param name="threads">The thread pool size to use for the copy operation.</param>
        /// <param name="waitForThreads">If true then the current thread is blocked until the copy operation is complete.
        /// If false then the copy operation is performed in the background.</param>
        /// <returns>Returns statistics about the upload/traversal operation.</returns>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            bool recursive, int threads, bool waitForThreads)
        {
            // An empty remote path stands for the root directory, so ValidatePath must keep
            // accepting "" for this overload to work.
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, "", recursive, threads, waitForThreads);
        }
        /// <summary>
        /// Copies files or a directory hierarchy from a file system (not this instance) to remote directory in the SFtp server.
        /// Each copy is performed in a separate background thread.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system from which to copy the source files.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory path where the files will be uploaded.</param>
        /// <param name="recursive">If true then sub-directories and files in the source directory are also uploaded.</param>
        /// <param name="threads">The thread pool size to use for the copy operation.</param>
        /// <param name="waitForThreads">If true then the current thread is blocked until the copy operation is complete.
        /// If false then the copy operation is performed in the background.</param>
        /// <returns>Returns statistics about the upload/traversal operation.</returns>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            string remoteDirectoryPath, bool recursive, int threads, bool waitForThreads)
        {
            // Same fixed defaults as the other bool overloads: overwrite existing targets, throw
            // an IOException on symlinks, and recurse only when the flag is set.
            TransferOptions options = new TransferOptions(true,
                recursive ? RecursionMode.Recursive : RecursionMode.Off, true, null, FileExistsResolveAction.Overwrite,
                SymlinksResolveAction.ThrowIOException);
            return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, threads, waitForThreads);
        }
        /// <summary>
        /// Copies files or a directory from the source file system to the remote directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system from which to copy the source files.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory path where the files will be uploaded.</param>
        /// <param name="options">The transfer options.</param>
        /// <param name="threads">The thread pool size to use for the copy operation.</param>
        /// <param name="waitForThreads">If true then the current thread is blocked until the copy operation is complete.
        /// If false then the copy operation is performed in the background.</param>
        /// <returns>Returns statistics about the upload/traversal operation.</returns>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem,
            string sourceFileOrDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options,
            int threads, bool waitForThreads)
        {
            this.ValidateTransferArguments(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath",
                remoteDirectoryPath, options, threads);

            string sourceDir, file;
            FileSystemPath.GetParent(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out sourceDir, out file);

            // GetParent splits the path into its parent directory and final name. When a name
            // remains, it becomes a one-element list relative to sourceDir; when it is empty, null
            // is passed instead of a list.
            return FileSystem.CopyFiles(sourceFileSystem, sourceDir, !string.IsNullOrEmpty(file) ? new object[] { file } : null,
                this, remoteDirectoryPath, options, threads, waitForThreads, this.c_ABA);
        }

        #region args validate
        private void ValidateTransferArguments(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string srcPathName,
            string remoteDirectoryPath, TransferOptions options, int threads)
        {
            // This null check must stay ahead of the ValidatePath call below, which would
            // otherwise fail with a NullReferenceException instead of an ArgumentNullException.
            if (sourceFileSystem == null)
            {
                throw new ArgumentNullException("sourceFileSystem");
            }
            sourceFileSystem.ValidatePath(sourceFileOrDirectoryPath, srcPathName);
            this.ValidatePath(remoteDirectoryPath, "remoteDirectoryPath");
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            // Zero is accepted, because the two-argument Upload and every async path pass 0. Only
            // negative thread counts are rejected.
            if (threads < 0)
            {
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
            }
        }
        #endregion

        #region Upload async
        /// <summary>
        /// Occurs when UploadFiles is completed.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadFilesCompleted
        {
            // The event is stored in the field ax, which OnUploadFilesCompleted reads.
            add { ax += value; }
            remove { ax -= value; }
        }
        /// <summary>
        /// Called when UploadFilesCompleted event occurs.
        /// </summary>
        protected virtual void OnUploadFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = ax;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        /// <summary>
        /// Occurs when Upload is completed.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadCompleted
        {
            // The event is stored in the field ay, which OnUploadCompleted reads.
            add { ay += value; }
            remove { ay -= value; }
        }
        /// <summary>
        /// Called when UploadCompleted event occurs.
        /// </summary>
        protected virtual void OnUploadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = ay;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        /// <summary>
        /// Occurs when DownloadFiles is completed.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadFilesCompleted
        {
            // The event is stored in the field az, which OnDownloadFilesCompleted reads.
            add { az += value; }
            remove { az -= value; }
        }
        /// <summary>
        /// Called when DownloadFilesCompleted event occurs.
        /// </summary>
        protected virtual void OnDownloadFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = az;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        /// <summary>
        /// Occurs when Download is completed.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadCompleted
        {
            // The event is stored in the field ba, which OnDownloadCompleted reads.
            add { ba += value; }
            remove { ba -= value; }
        }
        /// <summary>
        /// Called when DownloadCompleted event occurs.
        /// </summary>
        protected virtual void OnDownloadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = ba;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the remote directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory path where the files will be uploaded.</param>
        /// <param name="options">The transfer options.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            string remoteDirectoryPath, ComponentPro.IO.TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            this.ValidateTransferArguments(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath",
                remoteDirectoryPath, options, 0);

            string sourceDir, file;
            FileSystemPath.GetParent(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out sourceDir, out file);

            // Arguments are validated on the calling thread before the operation starts, so bad
            // arguments throw from this call instead of reaching the callback. The file-list rule
            // is the same as in the synchronous Upload.
            return AsyncHelper.RunOperation<FileSystemTransferStatistics>(this, callback, userState,
                FileSystem.CopyFilesAsync, 0,
                new object[] { sourceFileSystem, sourceDir, !string.IsNullOrEmpty(file) ? new object[] { file } : null,
                this, remoteDirectoryPath, options });
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the remote directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory path where the files will be uploaded.</param>
        /// <param name="options">The transfer options.</param>
        /// <param name="userState">An user object passed to the Uploaded callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, object userState)
        {
            // Overloads without a callback route completion through OnUploadCompleted, so
            // subscribers to UploadCompleted are notified.
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options,
                OnUploadCompleted, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the remote directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory path where the files will be uploaded.</param>
        /// <param name="options">The transfer options.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            string remoteDirectoryPath, ComponentPro.IO.TransferOptions options)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options,
                OnUploadCompleted, null);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to this SFtp server.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // An empty remote path targets the root, and recursion is always on in this overload.
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, "", true, callback, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to this SFtp server.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="userState">An user object passed to the Uploaded callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, object userState)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, OnUploadCompleted, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to this SFtp server.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string sourceFileOrDirectoryPath)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, OnUploadCompleted, null);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the remote directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory path where the files will be uploaded.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string sourceFileOrDirectoryPath,
            string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Recursion is always on in this overload.
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, true,
                callback, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the remote directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory path where the files will be uploaded.</param>
        /// <param name="userState">An user object passed to the Uploaded callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, object userState)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath,
                OnUploadCompleted, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the remote directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system.</param>
        /// <param name="sourceFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory path where the files will be uploaded.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath)
        {
            return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, OnUploadCompleted, null);
        }
        /// <summary>
        /// Begins copying files or a directory from the local file system to the SFtp server.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // An empty remote path targets the root, and recursion is always on in this overload.
            return UploadAsync(localFileOrDirectoryPath, "", true, callback, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the local file system to the SFtp server.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <param name="userState">An user object passed to the Uploaded callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, OnUploadCompleted, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the local file system to the SFtp server.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The source file or directory path to upload.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath)
        {
            return UploadAsync(localFileOrDirectoryPath, OnUploadCompleted, null);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the SFtp server.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system from which to copy the source files.</param>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Same fixed defaults as the other bool overloads: overwrite existing targets, throw
            // an IOException on symlinks, and recurse only when the flag is set.
            TransferOptions options = new TransferOptions(true,
                recursive ? RecursionMode.Recursive : RecursionMode.Off, true, null, FileExistsResolveAction.Overwrite,
                SymlinksResolveAction.ThrowIOException);
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, options, callback, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the SFtp client file system.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system from which to copy the source files.</param>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <param name="userState">An user object passed to the Uploaded callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, object userState)
        {
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, recursive,
                OnUploadCompleted, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the SFtp client file system.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system from which to copy the source files.</param>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
        {
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, recursive,
                OnUploadCompleted, null);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the SFtp root directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system from which to copy the source files.</param>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, callback, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the SFtp root directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system from which to copy the source files.</param>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <param name="userState">An user object passed to the Uploaded callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive, object userState)
        {
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, OnUploadCompleted, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the source file system to the SFtp root directory.
        /// </summary>
        /// <param name="sourceFileSystem">The source file system from which to copy the source files.</param>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive)
        {
            return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, OnUploadCompleted, null);
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp client file system.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="options">The transfer options.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // A new DiskFileSystem is created for each call, and it supplies the local directory
            // separators used when splitting the path.
            FileSystem localFileSystem = new DiskFileSystem();
            this.ValidateTransferArguments(localFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath",
                remoteDirectoryPath, options, 0);

            string sourceDir, file;
            FileSystemPath.GetParent(localFileOrDirectoryPath, localFileSystem.DirectorySeparators, out sourceDir, out file);

            // Arguments are validated on the calling thread before the operation starts, so bad
            // arguments throw from this call instead of reaching the callback. The file-list rule
            // is the same as in the synchronous Upload.
            return AsyncHelper.RunOperation<FileSystemTransferStatistics>(this, callback, userState,
                FileSystem.CopyFilesAsync, 0,
                new object[] { localFileSystem, sourceDir, !string.IsNullOrEmpty(file) ? new object[] { file } : null,
                this, remoteDirectoryPath, options });
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp client file system.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="options">The transfer options.</param>
        /// <param name="userState">An user object passed to the Uploaded callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options,
                OnUploadCompleted, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp client file system.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="options">The transfer options.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options,
                OnUploadCompleted, null);
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp client file system.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, string remoteDirectoryPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Recursion is always on in this overload.
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, true, callback, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp client file system.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="userState">An user object passed to the Uploaded callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, string remoteDirectoryPath, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, OnUploadCompleted, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp client file system.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, string remoteDirectoryPath)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, OnUploadCompleted, null);
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp server.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Same fixed defaults as the other bool overloads: overwrite existing targets, throw
            // an IOException on symlinks, and recurse only when the flag is set.
            TransferOptions options = new TransferOptions(true,
               recursive ? RecursionMode.Recursive : RecursionMode.Off, true, null, FileExistsResolveAction.Overwrite,
               SymlinksResolveAction.ThrowIOException);
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options, callback, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp client file system.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <param name="userState">An user object passed to the Uploaded callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive,
                OnUploadCompleted, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp client file system.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source file or directory.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
        {
            return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive,
                OnUploadCompleted, null);
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp root directory.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, bool recursive,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, "", recursive, callback, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp root directory.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <param name="userState">An user object passed to the Uploaded callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, bool recursive, object userState)
        {
            return UploadAsync(localFileOrDirectoryPath, recursive, OnUploadCompleted, userState);
        }
        /// <summary>
        /// Begins copying files or a directory from the client local file system to the SFtp root directory.
        /// </summary>
        /// <param name="localFileOrDirectoryPath">The local path of the source file or directory to upload.</param>
        /// <param name="recursive">Whether to upload files and subdirectories in the source directory recursively,
        /// if the sourceFileOrDirectoryPath is a directory.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(
            string localFileOrDirectoryPath, bool recursive)
        {
            return UploadAsync(localFileOrDirectoryPath, recursive, OnUploadCompleted, null);
        }
        /// <summary>
        /// Begins copying files or a directory hierarchy from the client local file system to an empty remote directory in the SFtp server.
        /// </summary>
        /// <param name="localDirectoryPath">The client local source directory to copy from.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source directory.</param>
        /// <param name="options">The transfer options.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(
            string localDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // A null file list is passed on to the list overload, which hands it unchanged to the
            // copy operation.
            return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
        }
        /// <summary>
        /// Begins copying files or a directory hierarchy from the client local file system to an empty remote directory in the SFtp server.
        /// </summary>
        /// <param name="localDirectoryPath">The client local source directory to copy from.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source directory.</param>
        /// <param name="options">The transfer options.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(
            string localDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options,
            object userState)
        {
            // Overloads without a callback route completion through OnUploadFilesCompleted, which
            // raises UploadFilesCompleted rather than UploadCompleted.
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options, OnUploadFilesCompleted, userState);
        }
        /// <summary>
        /// Begins copying files or a directory hierarchy from the client local file system to an empty remote directory in the SFtp server.
        /// </summary>
        /// <param name="localDirectoryPath">The client local source directory to copy from.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source directory.</param>
        /// <param name="options">The transfer options.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(
            string localDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options)
        {
            return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options, OnUploadFilesCompleted, null);
        }
        /// <summary>
        /// Begins copying files or a directory hierarchy from the client local file system to an empty remote directory in the SFtp server.
        /// </summary>
        /// <param name="localDirectoryPath">The client local source directory to copy from.</param>
        /// <param name="localFilesToTransfer">The files to copy (relative to the source directory). After the copy operation,
        /// this parameter will contain the files copied.</param>
        /// <param name="remoteDirectoryPath">The remote directory where to upload the source directory.</param>
        /// <param name="options">The transfer options.</param>
        /// <param name="callback">The callback to be invoked when the operation ends.</param>
        /// <param name="userState">An user object passed to the callback.</param>
        /// <returns>Returns an object that implements IAsyncResult.</returns>
        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(
            string localDirectoryPath, IEnumerable localFilesToTransfer, string remoteDirectoryPath,
            ComponentPro.IO.TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
            object userState)
        {
            // A new DiskFileSystem is created for each call, to act as the local source.
            FileSystem localFileSystem = new DiskFileSystem();
            // Validation runs before the operation starts, so invalid arguments throw here on the
            // caller's thread instead of being reported through the callback.
            this.ValidateTransferArguments(localFileSystem, localDirectoryPath, "localDirectoryPath",
                localFilesToTransfer, remoteDirectoryPath, options, 0);

            // The caller's file list is passed through as given, with no GetParent split. A null
            // list goes through unchanged, as in the overload without a list.
            return AsyncHelper.RunOperation<FileSystemTransferStatistics>(this, callback, userState,
                FileSystem.CopyFilesAsync, 0,
                new object[] { localFileSystem, localDirectoryPath, localFilesToTransfer,
                this, remoteDirectoryPath, options });
        }
        #endregion
    }
}
