/*
 * Provides the SFTP client's upload and download entry points: task-returning single-file
 * transfers, synchronous multi-file transfers, and the completion events that can report on them.
 * Each single-file async overload forwards to UploadFileInternalAsync or
 * DownloadFileInternalAsync. Where the caller gives no offsets, it fills in offset 0 and length
 * -1. Where the caller gives no callback, it substitutes the protected On…Completed method that
 * raises the matching event. Each synchronous overload reduces to a core overload that checks its
 * arguments with a ValidateDownloadArgument or ValidateUploadArgument method and then calls
 * FileSystem.Main_Transfer, with this client as the source for downloads and as the destination
 * for uploads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.Resources;
using ComponentPro.Net;
using ComponentPro.IO;
using ComponentPro;

namespace ComponentPro.Net
{
    /// <summary>
    /// Defines SFTP (SSH File Transfer Protocol) client functionality.
    /// </summary>
    public partial class Sftp : FileSystem, ISecureShellClient
    {
        #region Events

        /// <summary>
        /// Subscribers are notified through OnUploadFileCompleted. The async upload overloads that
        /// take no callback pass that method down as their callback; the overloads that take an
        /// explicit callback pass the caller's delegate in its place.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<long> UploadFileCompleted
        {
            // Adds the handler to the backing delegate with the usual multicast combine, so the
            // same handler added twice is invoked twice.
            add { _uploadFileCompleted += value; }
            remove { _uploadFileCompleted -= value; }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // Copies the delegate into a local before the null test, so a handler removed on
            // another thread between the test and the call cannot turn the invocation into a null
            // dereference.
            ExtendedAsyncCompletedEventHandler<long> handler = _uploadFileCompleted;
            if (handler != null) handler(sender, e);
        }

        #endregion

        #region Async helper methods

        /// <summary>
        /// The internal method takes the remote path first, so the argument order is swapped here.
        /// Offset 0 and length -1 are the same values every overload without offsets supplies.
        /// </summary>
        public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return UploadFileInternalAsync(remotePath, sourceStream, 0L, -1L, callback, userState);
        }

        /// <summary>
        /// Passing OnUploadFileCompleted as the callback is what routes completion of this overload
        /// to the UploadFileCompleted event.
        /// </summary>
        public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, object userState = null)
        {
            return UploadFileAsync(sourceStream, remotePath, OnUploadFileCompleted, userState);
        }

        /// <summary>
        /// The local-path form of the internal method takes two offsets, the remote offset and then
        /// the local offset, both 0 here, followed by the length -1.
        /// </summary>
        public Task<long> UploadFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return UploadFileInternalAsync(remotePath, localPath, 0L, 0L, -1L, callback, userState);
        }

        public Task<long> UploadFileAsync(string localPath, string remotePath, object userState = null)
        {
            return UploadFileAsync(localPath, remotePath, OnUploadFileCompleted, userState);
        }

        /// <summary>
        /// The remoteOffset and length arguments go to the internal method unchanged. For a stream
        /// source there is no local offset to pass.
        /// </summary>
        public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return UploadFileInternalAsync(remotePath, sourceStream, remoteOffset, length, callback, userState);
        }

        public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, long remoteOffset, long length, object userState = null)
        {
            return UploadFileAsync(sourceStream, remotePath, remoteOffset, length, OnUploadFileCompleted, userState);
        }

        /// <summary>
        /// The public order is localOffset, then remoteOffset, but the internal method expects
        /// remoteOffset first. Example: localOffset 100 and remoteOffset 0 reach it as (…, 0, 100,
        /// length, …).
        /// </summary>
        public Task<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return UploadFileInternalAsync(remotePath, localPath, remoteOffset, localOffset, length, callback, userState);
        }

        public Task<long> UploadFileAsync(string localPath, string remotePath, long localOffset, long remoteOffset, long length, object userState = null)
        {
            return UploadFileAsync(localPath, remotePath, localOffset, remoteOffset, length, OnUploadFileCompleted, userState);
        }

        /// <summary>
        /// Works like UploadFileCompleted: only the download overloads without a callback route
        /// their completion here, through OnDownloadFileCompleted.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<long> DownloadFileCompleted
        {
            add { _downloadFileCompleted += value; }
            remove { _downloadFileCompleted -= value; }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnDownloadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            // Same local-copy pattern as OnUploadFileCompleted, so a concurrent unsubscribe cannot
            // null the delegate between the check and the call.
            ExtendedAsyncCompletedEventHandler<long> handler = _downloadFileCompleted;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Stream download with offset 0 and length -1, the values every download overload without
        /// offsets supplies.
        /// </summary>
        public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return DownloadFileInternalAsync(remotePath, outputStream, 0L, -1L, callback, userState);
        }

        public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, object userState = null)
        {
            return DownloadFileAsync(remotePath, outputStream, OnDownloadFileCompleted, userState);
        }

        /// <summary>
        /// Unlike the upload overloads, the local-path download keeps the public argument order:
        /// remote path, local path, remote offset, local offset.
        /// </summary>
        public Task<long> DownloadFileAsync(string remotePath, string localPath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return DownloadFileInternalAsync(remotePath, localPath, 0L, 0L, -1L, callback, userState);
        }

        public Task<long> DownloadFileAsync(string remotePath, string localPath, object userState = null)
        {
            return DownloadFileAsync(remotePath, localPath, OnDownloadFileCompleted, userState);
        }

        /// <summary>
        /// The offsets are passed through in the order they were received, remoteOffset before
        /// localOffset, so no reordering happens here.
        /// </summary>
        public Task<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset,
            long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return DownloadFileInternalAsync(remotePath, localPath, remoteOffset, localOffset, length, callback, userState);
        }

        public Task<long> DownloadFileAsync(string remotePath, string localPath, long remoteOffset, long localOffset,
            long length, object userState = null)
        {
            return DownloadFileAsync(remotePath, localPath, remoteOffset, localOffset, length, OnDownloadFileCompleted, userState);
        }

        /// <summary>
        /// A stream target has no local offset, so only remoteOffset and length are forwarded.
        /// </summary>
        public Task<long> DownloadFileAsync(string remotePath, Stream outputStream,
            long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return DownloadFileInternalAsync(remotePath, outputStream, remoteOffset, length, callback, userState);
        }

        public Task<long> DownloadFileAsync(string remotePath, Stream outputStream,
            long remoteOffset, long length, object userState = null)
        {
            return DownloadFileAsync(remotePath, outputStream, remoteOffset, length, OnDownloadFileCompleted, userState);
        }

        #endregion

        #region Synchronous File Transfer Methods

        /// <summary>
        /// Checks a download driven by a prepared SearchFileList. The order of the checks decides
        /// which exception a caller sees first when several arguments are bad.
        /// </summary>
        private void ValidateDownloadArgument(SearchFileList fileList, FileSystem destinationFileSystem,
            string destinationDirectoryPath, string destinationDirectoryPathName, TransferOptions options, int threads)
        {
            if (fileList == null)
                throw new ArgumentNullException("fileList");

            // The null test must come before the next call, because that call is made on
            // destinationFileSystem itself and would otherwise fail with a NullReferenceException
            // instead of an ArgumentNullException.
            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");

            // The destination path is checked by the destination file system, not by this client,
            // so the rules of the local or other target side apply. The parameter name is passed
            // in so the exception names the public argument.
            destinationFileSystem.ValidatePathCanBeEmpty(destinationDirectoryPath, destinationDirectoryPathName);

            if (options == null)
                throw new ArgumentNullException("options");
            // Zero is accepted, and it is the value every convenience overload passes. Only
            // negative counts are rejected.
            if (threads < 0)
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
        }

        /// <summary>
        /// Checks a download given as a remote path, a list of remote items, or both.
        /// </summary>
        private void ValidateDownloadArgument(string remotePath, IEnumerable remoteFilesToTransfer,
            FileSystem destinationFileSystem, string destinationDirectoryPath, string destinationDirectoryPathName, TransferOptions options, int threads)
        {
            // A null remotePath is allowed only when a file list supplies the items. Example:
            // Download(files, localPath, options) passes null here and relies on files being
            // non-null. If both are null, the ArgumentException is thrown.
            if (remotePath == null)
            {
                if (remoteFilesToTransfer == null)
                    throw new ArgumentException("No directory path or files specified to download.");
            }
            else
                ValidatePathCanBeEmpty(remotePath, "remotePath");
            
            if (destinationFileSystem == null)
                throw new ArgumentNullException("destinationFileSystem");

            destinationFileSystem.ValidatePathCanBeEmpty(destinationDirectoryPath, destinationDirectoryPathName);

            if (options == null)
                throw new ArgumentNullException("options");
            if (threads < 0)
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
        }

        /// <summary>
        /// Core download into any FileSystem. The null in the fifth argument position is the
        /// SearchFileList slot, which is unused when a path or item list is given.
        /// </summary>
        public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer,
            FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads)
        {
            ValidateDownloadArgument(remotePath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath,
                "destinationDirectoryPath", options, threads);

            return FileSystem.Main_Transfer(this, remotePath, includeBaseDirectory, remoteFilesToTransfer, null, destinationFileSystem,
                destinationDirectoryPath, options, threads, waitForThreads, null);
        }

        public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options, int threads, bool waitForThreads)
        {
            // The disk file system is created before validation because ValidateDownloadArgument
            // checks localPath through the destination file system's own path rules.
            FileSystem destinationFileSystem = new DiskFileSystem();
            ValidateDownloadArgument(remotePath, remoteFilesToTransfer, destinationFileSystem,
                localPath, "localPath", options, threads);
            return FileSystem.Main_Transfer(this, remotePath, includeBaseDirectory, remoteFilesToTransfer, null, destinationFileSystem,
                localPath, options, threads, waitForThreads, null);
        }

        public FileSystemTransferStatistics Download(IEnumerable remoteFilesToTransfer, string localPath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            // Forwards a null remote path and includeBaseDirectory false, so the item list alone
            // drives the transfer.
            return Download(null, false, remoteFilesToTransfer, localPath, options, threads, waitForThreads);
        }
        
        public FileSystemTransferStatistics Download(string remotePath, string localPath, TransferOptions options, int threads, bool waitForThreads)
        {
            // The remote path is passed by reference and may be rewritten. The returned flag
            // becomes includeBaseDirectory, so how the given path ends decides whether the base
            // directory is included.
            bool appendBaseDirectory = SetupEndsWithDirectorySeparator(ref remotePath);
            return Download(remotePath, appendBaseDirectory, null, localPath, options, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Download(string remotePath, string localPath, int threads, bool waitForThreads)
        {
            // Defaults: no search condition and FileOverwriteMode.OverwriteFilesWithDifferentSizes.
            TransferOptions options = new TransferOptions((SearchCondition)null, FileOverwriteMode.OverwriteFilesWithDifferentSizes);
            // The separator check runs on this client, because the path being inspected is the
            // remote source.
            bool appendBaseDirectory = SetupEndsWithDirectorySeparator(ref remotePath);

            return Download(remotePath, appendBaseDirectory, null, localPath, options, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Download(SearchFileList fileList, string localPath)
        {
            // FileOverwriteMode.OverwriteFilesWithDifferentSizes matches the default the other convenience overloads use.
            TransferOptions options = new TransferOptions();
            options.FileOverwriteMode = FileOverwriteMode.OverwriteFilesWithDifferentSizes;
            // Passes 0 threads and waitForThreads false, the values all the non-threaded overloads
            // use.
            return Download(fileList, localPath, options, 0, false);
        }

        public FileSystemTransferStatistics Download(SearchFileList fileList, string localPath,
            TransferOptions options)
        {
            return Download(fileList, localPath, options, 0, false);
        }

        /// <summary>
        /// Core download for a SearchFileList. The null path, false base-directory flag and null
        /// item list make the file list the only source description Main_Transfer receives.
        /// </summary>
        public FileSystemTransferStatistics Download(SearchFileList fileList, string localPath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            DiskFileSystem destinationFileSystem = new DiskFileSystem();
            ValidateDownloadArgument(fileList, destinationFileSystem, localPath, "localPath", options, threads);
            return FileSystem.Main_Transfer(this, null, false, null, fileList, destinationFileSystem,
                localPath, options, threads, waitForThreads, null);
        }
        
        /// <summary>
        /// Same as the threaded core overload with 0 threads and waitForThreads false.
        /// </summary>
        public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer,
            FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            return Download(remotePath, includeBaseDirectory, remoteFilesToTransfer, destinationFileSystem,
                destinationDirectoryPath, options, 0, false);
        }

        public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options)
        {
            return Download(remotePath, includeBaseDirectory, remoteFilesToTransfer, localPath, options, 0, false);
        }

        public FileSystemTransferStatistics Download(IEnumerable remoteFilesToTransfer, string localPath,
            TransferOptions options)
        {
            return Download(null, false, remoteFilesToTransfer, localPath, options, 0, false);
        }

        /// <summary>
        /// Keeps the caller's TransferOptions unchanged and only derives includeBaseDirectory from
        /// the remote path.
        /// </summary>
        public FileSystemTransferStatistics Download(string remotePath, string localPath, TransferOptions options)
        {
            bool appendBaseDirectory = SetupEndsWithDirectorySeparator(ref remotePath);
            return Download(remotePath, appendBaseDirectory, null, localPath, options, 0, false);
        }

        /// <summary>
        /// The symlink action defaults to Dereference here. The matching upload overloads give no
        /// such parameter and always use Dereference.
        /// </summary>
        public FileSystemTransferStatistics Download(string remotePath, string localPath,
            bool recursive, FileOverwriteMode fileExistsAction,
            SymlinksResolveAction symlinksResolveAction = SymlinksResolveAction.Dereference)
        {
            bool appendBaseDirectory = SetupEndsWithDirectorySeparator(ref remotePath);
            return Download(remotePath, appendBaseDirectory, localPath, recursive, fileExistsAction, symlinksResolveAction);
        }

        /// <summary>
        /// The recursive flag, overwrite mode and symlink action are packed into a TransferOptions
        /// with no search condition. The other constructor arguments are fixed for this overload.
        /// </summary>
        public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory, string localPath,
            bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction)
        {
            TransferOptions options = new TransferOptions(true, recursive, OptionValue.Auto, (SearchCondition)null, fileExistsAction, symlinksResolveAction);
            return Download(remotePath, includeBaseDirectory, null, localPath, options, 0, false);
        }

        public FileSystemTransferStatistics Download(string remotePath, string localPath, SearchCondition searchCondition)
        {
            // The caller's search condition is combined with the usual
            // OverwriteFilesWithDifferentSizes mode.
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.OverwriteFilesWithDifferentSizes);
            bool appendBaseDirectory = SetupEndsWithDirectorySeparator(ref remotePath);
            return Download(remotePath, appendBaseDirectory, null, localPath, options, 0, false);
        }

        public FileSystemTransferStatistics Download(string remotePath, string localPath)
        {
            // A null search condition makes this the same as the overload taking one, with
            // FileOverwriteMode.OverwriteFilesWithDifferentSizes.
            return Download(remotePath, localPath, (SearchCondition)null);
        }

        /// <summary>
        /// Mirror of the file-list download check, but the source file system is tested first and
        /// the destination path is always checked by this client, since uploads write to the SFTP
        /// side.
        /// </summary>
        private void ValidateUploadArgument(FileSystem sourceFileSystem, SearchFileList fileList,
            string remotePath, TransferOptions options, int threads)
        {
            if (sourceFileSystem == null)
                throw new ArgumentNullException("sourceFileSystem");
            
            if (fileList == null)
                throw new ArgumentNullException("fileList");

            ValidatePathCanBeEmpty(remotePath, "remotePath");

            if (options == null)
                throw new ArgumentNullException("options");
            if (threads < 0)
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
        }

        /// <summary>
        /// Checks an upload given as a source path, a list of source items, or both. Unlike the
        /// download check, the remote path is validated in every case.
        /// </summary>
        private void ValidateUploadArgument(FileSystem sourceFileSystem, string sourcePath, string sourcePathName, IEnumerable sourceFilesToTransfer,
            string remotePath, TransferOptions options, int threads)
        {
            if (sourceFileSystem == null)
                throw new ArgumentNullException("sourceFileSystem");
            
            // A null sourcePath is allowed only when sourceFilesToTransfer is supplied. A non-null
            // path is checked by the source file system under the public parameter name.
            if (sourcePath == null)
            {
                if (sourceFilesToTransfer == null)
                    throw new ArgumentException("No directory path or files specified to upload.");
            }
            else
                sourceFileSystem.ValidatePathCanBeEmpty(sourcePath, sourcePathName);

            ValidatePathCanBeEmpty(remotePath, "remotePath");

            if (options == null)
                throw new ArgumentNullException("options");
            if (threads < 0)
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
        }

        /// <summary>
        /// Core upload for a SearchFileList from any source file system. This client is passed as
        /// the destination argument of Main_Transfer.
        /// </summary>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, SearchFileList fileList,
            string remotePath, TransferOptions options, int threads, bool waitForThreads)
        {
            ValidateUploadArgument(sourceFileSystem, fileList, remotePath, options, threads);

            return FileSystem.Main_Transfer(sourceFileSystem, null, false, null, fileList, this, remotePath, options,
                threads, waitForThreads, null);
        }

        /// <summary>
        /// Core upload from any file system by path or item list. Every other path-based upload
        /// overload ends here or in the local-disk variant below.
        /// </summary>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourcePath,
            bool includeBaseDirectory, IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options,
            int threads, bool waitForThreads)
        {
            ValidateUploadArgument(sourceFileSystem, sourcePath, "sourcePath", sourceFilesToTransfer,
                remotePath, options, threads);

            return FileSystem.Main_Transfer(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, null,
                this, remotePath, options, threads, waitForThreads, null);
        }

        public FileSystemTransferStatistics Upload(string localPath,
            bool includeBaseDirectory, IEnumerable localFilesToTransfer, string remotePath, TransferOptions options,
            int threads, bool waitForThreads)
        {
            // A new DiskFileSystem is created on each call and is used both for validating
            // localPath and as the transfer source.
            FileSystem sourceFileSystem = new DiskFileSystem();
            ValidateUploadArgument(sourceFileSystem, localPath, "localPath", localFilesToTransfer, remotePath, options, threads);

            return FileSystem.Main_Transfer(sourceFileSystem, localPath, includeBaseDirectory, localFilesToTransfer, null,
                this, remotePath, options, threads, waitForThreads, null);
        }

        public FileSystemTransferStatistics Upload(IEnumerable localFilesToTransfer, string remotePath, TransferOptions options,
            int threads, bool waitForThreads)
        {
            // Uses the local-disk core overload with a null path, so the item list must be
            // non-null or validation throws.
            return Upload(null, false, localFilesToTransfer, remotePath, options, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Upload(string localPath, string remotePath, TransferOptions options,
            int threads, bool waitForThreads)
        {
            // The local path is inspected through DiskFileSystem.Default rather than this client,
            // because for uploads the path being examined is on the local side. The returned flag
            // becomes includeBaseDirectory.
            bool appendBaseDirectory = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return Upload(localPath, appendBaseDirectory, null, remotePath, options, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Upload(string localPath, string remotePath, int threads, bool waitForThreads)
        {
            // Same defaults as the matching Download overload: no search condition and
            // OverwriteFilesWithDifferentSizes.
            TransferOptions options = new TransferOptions((SearchCondition)null, FileOverwriteMode.OverwriteFilesWithDifferentSizes);
            bool appendBaseDirectory = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);

            return Upload(localPath, appendBaseDirectory, null, remotePath, options, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Upload(SearchFileList fileList, string remotePath)
        {
            TransferOptions options = new TransferOptions((SearchCondition)null, FileOverwriteMode.OverwriteFilesWithDifferentSizes);

            // Wraps the local disk in a fresh DiskFileSystem and passes 0 threads and
            // waitForThreads false.
            return Upload(new DiskFileSystem(), fileList,
                remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(SearchFileList fileList, string remotePath,
            TransferOptions options)
        {
            return Upload(new DiskFileSystem(), fileList, remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(string localPath, string remotePath, SearchCondition searchCondition)
        {
            // The caller's search condition is paired with OverwriteFilesWithDifferentSizes, and
            // includeBaseDirectory comes from how localPath ends.
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.OverwriteFilesWithDifferentSizes);
            bool appendBaseDirectory = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return Upload(localPath, appendBaseDirectory, null, remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(string localPath, string remotePath, bool recursive,
            FileOverwriteMode fileExistsAction)
        {
            // Derives includeBaseDirectory from the local path, then hands the recursive flag and
            // overwrite mode to the overload that builds the options.
            bool appendBaseDirectory = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return Upload(localPath, appendBaseDirectory, remotePath, recursive, fileExistsAction);
        }

        public FileSystemTransferStatistics Upload(string localPath, bool includeBaseDirectory, string remotePath, bool recursive,
            FileOverwriteMode fileExistsAction)
        {
            // Mirrors the download counterpart, except that the symlink action is always
            // Dereference.
            TransferOptions options = new TransferOptions(true, recursive, OptionValue.Auto, (SearchCondition)null, fileExistsAction, SymlinksResolveAction.Dereference);
            return Upload(localPath, includeBaseDirectory, null, remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(string localPath, string remotePath)
        {
            // A bare path pair means a recursive upload with FileOverwriteMode.OverwriteFilesWithDifferentSizes.
            return Upload(localPath, remotePath, true, FileOverwriteMode.OverwriteFilesWithDifferentSizes);
        }

        /// <summary>
        /// Same as the threaded core upload with 0 threads and waitForThreads false.
        /// </summary>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourcePath,
            bool includeBaseDirectory, IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options)
        {
            return Upload(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(string localPath,
            bool includeBaseDirectory, IEnumerable localFilesToTransfer, string remotePath, TransferOptions options)
        {
            return Upload(localPath, includeBaseDirectory, localFilesToTransfer, remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(IEnumerable localFilesToTransfer, string remotePath,
            TransferOptions options)
        {
            return Upload(null, false, localFilesToTransfer, remotePath, options, 0, false);
        }

        /// <summary>
        /// Keeps the caller's options unchanged and only derives includeBaseDirectory from the
        /// local path.
        /// </summary>
        public FileSystemTransferStatistics Upload(string localPath, string remotePath, TransferOptions options)
        {
            bool appendBaseDirectory = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return Upload(localPath, appendBaseDirectory, null, remotePath, options, 0, false);
        }

        /// <summary>
        /// Event for completion of multi-file uploads. Its arguments carry
        /// FileSystemTransferStatistics rather than the byte count used by the single-file events.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadCompleted
        {
            add { _uploadCompleted += value; }
            remove { _uploadCompleted -= value; }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnUploadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // Local copy before the null test, as in the other raisers, so a concurrent removal
            // cannot cause a null invocation.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = _uploadCompleted;
            if (handler != null) handler(sender, e);
        }

        #endregion
    }
}
