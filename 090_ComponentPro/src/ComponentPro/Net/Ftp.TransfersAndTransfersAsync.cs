/*
 * Provides the public synchronous and asynchronous upload and download overloads through which Ftp
 * moves files between itself and the local disk or another FileSystem. Almost every overload fills
 * in defaults and forwards to a more specific overload. The defaults are a DiskFileSystem on the
 * local side, TransferOptions built from a few flags, threads 0 with waitForThreads false, and
 * OnUploadCompleted or OnDownloadCompleted as the callback. The full synchronous overloads check
 * their arguments first and then call ExecuteTransfer, with this instance as the source for
 * downloads and as the destination for uploads. Overloads that take only a path pass it by
 * reference to NormalizeRemotePath and forward the returned flag as includeBaseDirectory.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Security;

namespace ComponentPro.Net
{
    public partial class Ftp : FileSystem, IRemoteFileSystem
    {

        #region Download methods

        /// <summary>
        /// Downloads the entries of a prepared SearchFileList into a local directory; threads and
        /// waitForThreads reach ExecuteTransfer unchanged once validation passes.
        /// </summary>
        public FileSystemTransferStatistics Download(SearchFileList fileList, string localPath, TransferOptions options, int threads, bool waitForThreads)
        {
            // The destination is a new DiskFileSystem, created before validation because the
            // download check takes the destination file system as an argument.
            FileSystem destinationFileSystem = new DiskFileSystem();
            // Throws before any transfer starts if an argument is rejected, passing "localPath" as
            // the parameter name to report.
            CheckAndValidateDownloadParameters(fileList, destinationFileSystem, localPath, "localPath", options, threads);

            // ExecuteTransfer takes source, source path, includeBaseDirectory, source enumeration,
            // file list, destination and destination path in that order; this call uses the file
            // list, so the path, flag and enumeration slots are null, false and null.
            return ExecuteTransfer(this, null, false, null, fileList, destinationFileSystem, localPath, options, threads, waitForThreads);
        }

        /// <summary>
        /// Downloads to any destination FileSystem rather than only the disk, forwarding with
        /// threads 0 and waitForThreads false.
        /// </summary>
        public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
				{
					return Download(remotePath, includeBaseDirectory, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false);
				}

        /// <summary>
        /// Local-path form of the overload above, with remoteFilesToTransfer forwarded as given,
        /// threads 0 and waitForThreads false.
        /// </summary>
        public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options)
				{
					return Download(remotePath, includeBaseDirectory, remoteFilesToTransfer, localPath, options, 0, false);
				}

        /// <summary>
        /// Passes a null remotePath and includeBaseDirectory false, so remoteFilesToTransfer alone
        /// describes the source entries.
        /// </summary>
        public FileSystemTransferStatistics Download(IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options)
				{
					return Download(null, false, remoteFilesToTransfer, localPath, options, 0, false);
				}

        public FileSystemTransferStatistics Download(string remotePath, string localPath, TransferOptions options)
        {
            // remotePath is passed by reference, so the forwarded path is whatever
            // NormalizeRemotePath leaves in it, and the returned flag becomes
            // includeBaseDirectory.
            bool includeBaseDirectory = NormalizeRemotePath(ref remotePath);
            return Download(remotePath, includeBaseDirectory, null, localPath, options, 0, false);
        }

        /// <summary>
        /// Fixes the symlink handling at SymlinksResolveAction.NoResolve and otherwise forwards
        /// unchanged.
        /// </summary>
        public FileSystemTransferStatistics Download(string remotePath, string localPath, bool recursive, FileOverwriteMode fileExistsAction)
        {
            return Download(remotePath, localPath, recursive, fileExistsAction, SymlinksResolveAction.NoResolve);
        }

        /// <summary>
        /// Normalizes remotePath first, then hands off to the overload that builds TransferOptions
        /// from the flags.
        /// </summary>
        public FileSystemTransferStatistics Download(string remotePath, string localPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction)
        {
            bool includeBaseDirectory = NormalizeRemotePath(ref remotePath);
            return Download(remotePath, includeBaseDirectory, localPath, recursive, fileExistsAction, symlinksResolveAction);
        }

        public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory, string localPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction)
        {
            // Only recursive, fileExistsAction and symlinksResolveAction come from the caller; the
            // other constructor arguments are the fixed true, (OptionValue)0 and null that the
            // flag-based upload overloads also use.
            TransferOptions options = new TransferOptions(true, recursive, (OptionValue)0, null, fileExistsAction, symlinksResolveAction);
            return Download(remotePath, includeBaseDirectory, null, localPath, options, 0, false);
        }

        /// <summary>
        /// Filters the download with searchCondition while fixing the overwrite mode at
        /// FileOverwriteMode.Always.
        /// </summary>
        public FileSystemTransferStatistics Download(string remotePath, string localPath, SearchCondition searchCondition)
        {
            // Options are built before normalization, and searchCondition may be null, as the
            // two-path overload below passes.
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Always);
            bool includeBaseDirectory = NormalizeRemotePath(ref remotePath);
            return Download(remotePath, includeBaseDirectory, null, localPath, options, 0, false);
        }

        public FileSystemTransferStatistics Download(string remotePath, string localPath)
        {
            // The cast is required because a bare null would match both the TransferOptions and
            // the SearchCondition three-argument overloads, which the compiler rejects as
            // ambiguous.
            return Download(remotePath, localPath, (SearchCondition)null);
        }

        #endregion

        #region Upload methods

        /// <summary>
        /// Argument check for uploads driven by a SearchFileList: a null source file system, file
        /// list or options throws ArgumentNullException, and a negative threads value throws
        /// ArgumentOutOfRangeException, so threads of 0 is accepted.
        /// </summary>
        private void CheckAndValidateUploadParameters(FileSystem sourceFileSystem, SearchFileList fileList, string remotePath, TransferOptions options, int threads)
        {
            if (sourceFileSystem == null)
            {
                throw new ArgumentNullException("sourceFileSystem");
            }

            if (fileList == null)
            {
                throw new ArgumentNullException("fileList");
            }

            // The destination path is checked by this Ftp instance, since the remote side receives
            // the files.
            ValidatePathCanBeEmpty(remotePath, "remotePath");

            if (options == null)
            {
                throw new ArgumentNullException("options");
            }

            if (threads < 0)
            {
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
            }
        }

        private void CheckAndValidateUploadParameters(FileSystem sourceFileSystem, string sourcePath, string sourcePathParameterName, IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options, int threads)
        {
            // Checks run top to bottom, so when several arguments are bad the first failing check
            // decides which exception is thrown.
            if (sourceFileSystem == null)
            {
                throw new ArgumentNullException("sourceFileSystem");
            }

            // Example: sourcePath null with sourceFilesToTransfer null throws ArgumentException;
            // sourcePath null with a non-null enumeration skips path validation altogether.
            if (sourcePath == null)
            {
                if (sourceFilesToTransfer == null)
                {
                    throw new ArgumentException("No directory path or files specified to upload.");
                }
            }
            else
            {
                // The source path is validated by the source file system, so that file system's
                // own path rules apply; the reported name is supplied by the caller, either
                // "sourcePath" or "localPath".
                sourceFileSystem.ValidatePathCanBeEmpty(sourcePath, sourcePathParameterName);
            }
            
            // Whatever form the source takes, the remote destination path is checked against this
            // Ftp instance.
            ValidatePathCanBeEmpty(remotePath, "remotePath");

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
        /// Uploads a SearchFileList from any source file system into remotePath on this server.
        /// </summary>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, SearchFileList fileList, string remotePath, TransferOptions options, int threads, bool waitForThreads)
        {
            CheckAndValidateUploadParameters(sourceFileSystem, fileList, remotePath, options, threads);

            // The file list slot carries the work here, so the path, flag and enumeration slots
            // are null, false and null, and this instance is the destination.
            return ExecuteTransfer(sourceFileSystem, null, false, null, fileList, this, remotePath, options, threads, waitForThreads);
        }

        /// <summary>
        /// Most general upload: any source FileSystem, with sourcePath, sourceFilesToTransfer or
        /// both describing what to send.
        /// </summary>
        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourcePath, bool includeBaseDirectory, IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options, int threads, bool waitForThreads)
        {
            CheckAndValidateUploadParameters(sourceFileSystem, sourcePath, "sourcePath", sourceFilesToTransfer, remotePath, options, threads);

            // The file list slot is null here, so ExecuteTransfer works from sourcePath,
            // includeBaseDirectory and the enumeration.
            return ExecuteTransfer(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, null, this, remotePath, options, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Upload(string localPath, bool includeBaseDirectory, IEnumerable localFilesToTransfer, string remotePath, TransferOptions options, int threads, bool waitForThreads)
        {
            // Created before validation because the check hands localPath to the source file
            // system for validation.
            FileSystem sourceFileSystem = new DiskFileSystem();
			CheckAndValidateUploadParameters(sourceFileSystem, localPath, "localPath", localFilesToTransfer, remotePath, options, threads);

            return ExecuteTransfer(sourceFileSystem, localPath, includeBaseDirectory, localFilesToTransfer, null, this, remotePath, options, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Upload(IEnumerable localFilesToTransfer, string remotePath, TransferOptions options, int threads, bool waitForThreads)
				{
					// A null localPath with flag false makes the validator require a non-null
					// localFilesToTransfer, otherwise it throws ArgumentException.
					return Upload(null, false, localFilesToTransfer, remotePath, options, threads, waitForThreads);
				}

        public FileSystemTransferStatistics Upload(string localPath, string remotePath, TransferOptions options, int threads, bool waitForThreads)
        {
            // localPath is normalized through the shared DiskFileSystem.Default rather than a new
            // instance, and the returned flag becomes includeBaseDirectory.
            bool includeBaseDirectory = DiskFileSystem.Default.NormalizeRemotePath(ref localPath);
            return Upload(localPath, includeBaseDirectory, null, remotePath, options, threads, waitForThreads);
        }

        public FileSystemTransferStatistics Upload(string localPath, string remotePath, int threads, bool waitForThreads)
        {
            // Default options have no search condition and FileOverwriteMode.Always; the caller's
            // threads and waitForThreads are kept.
            TransferOptions options = new TransferOptions(null, FileOverwriteMode.Always);
            bool includeBaseDirectory = DiskFileSystem.Default.NormalizeRemotePath(ref localPath);
            return Upload(localPath, includeBaseDirectory, null, remotePath, options, threads, waitForThreads);
        }

        /// <summary>
        /// Uses no search condition, FileOverwriteMode.Always, a new DiskFileSystem as source,
        /// threads 0 and waitForThreads false.
        /// </summary>
        public FileSystemTransferStatistics Upload(SearchFileList fileList, string remotePath)
        {
            TransferOptions options = new TransferOptions(null, FileOverwriteMode.Always);
            return Upload(new DiskFileSystem(), fileList, remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(SearchFileList fileList, string remotePath, TransferOptions options)
        {
            // Like the overload above, with the caller's options in place of the defaults.
            return Upload(new DiskFileSystem(), fileList, remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(string localPath, string remotePath, SearchCondition searchCondition)
        {
            // Upload counterpart of the SearchCondition download overload: overwrite mode fixed at
            // Always, filter taken from the caller.
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Always);
            bool includeBaseDirectory = DiskFileSystem.Default.NormalizeRemotePath(ref localPath);
            return Upload(localPath, includeBaseDirectory, null, remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(string localPath, string remotePath, bool recursive, FileOverwriteMode fileExistsAction)
        {
            // Normalizes localPath, then forwards to the overload that builds TransferOptions from
            // the flags.
            bool includeBaseDirectory = DiskFileSystem.Default.NormalizeRemotePath(ref localPath);
            return Upload(localPath, includeBaseDirectory, remotePath, recursive, fileExistsAction);
        }

        public FileSystemTransferStatistics Upload(string localPath, bool includeBaseDirectory, string remotePath, bool recursive, FileOverwriteMode fileExistsAction)
        {
            // Same fixed constructor values as the flag-based download overload, with symlink
            // handling fixed at NoResolve.
            TransferOptions options = new TransferOptions(true, recursive, (OptionValue)0, null, fileExistsAction, SymlinksResolveAction.NoResolve);
            return Upload(localPath, includeBaseDirectory, null, remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(string localPath, string remotePath)
        {
            // Simplest upload: recursive true and FileOverwriteMode.Always.
            return Upload(localPath, remotePath, true, FileOverwriteMode.Always);
        }

        public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourcePath, bool includeBaseDirectory, IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options)
        {
            // Forwards with threads 0 and waitForThreads false.
            return Upload(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(string localPath, bool includeBaseDirectory, IEnumerable localFilesToTransfer, string remotePath, TransferOptions options)
        {
            // Local-disk variant that forwards with threads 0 and waitForThreads false.
            return Upload(localPath, includeBaseDirectory, localFilesToTransfer, remotePath, options, 0, false);
        }

        public FileSystemTransferStatistics Upload(IEnumerable localFilesToTransfer, string remotePath, TransferOptions options)
				{
					// Null localPath with flag false, so localFilesToTransfer must be non-null or
					// validation throws ArgumentException.
					return Upload(null, false, localFilesToTransfer, remotePath, options, 0, false);
				}

        public FileSystemTransferStatistics Upload(string localPath, string remotePath, TransferOptions options)
        {
            // Normalizes localPath and keeps the caller's options, with threads 0 and
            // waitForThreads false.
            bool includeBaseDirectory = DiskFileSystem.Default.NormalizeRemotePath(ref localPath);
            return Upload(localPath, includeBaseDirectory, null, remotePath, options, 0, false);
        }

        /// <summary>
        /// Raised through OnUploadCompleted, which every UploadAsync overload without an explicit
        /// callback passes as its completion callback.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadCompleted;
        protected virtual void OnUploadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // Subscribers run only when at least one is attached, so a completion with none is
            // dropped; being virtual, a derived class can act before raising the event or instead
            // of it.
            if (UploadCompleted != null)
            {
                UploadCompleted(sender, e);
            }
        }

        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadCompleted;
        protected virtual void OnDownloadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // Same pattern as OnUploadCompleted; each DownloadAsync overload without an explicit
            // callback passes this method as its completion callback.
            if (DownloadCompleted != null)
            {
                DownloadCompleted(sender, e);
            }
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Normalizes localPath through DiskFileSystem.Default and forwards with the caller's
            // callback and userState.
            bool includeBaseDirectory = DiskFileSystem.Default.NormalizeRemotePath(ref localPath);
            return UploadAsync(localPath, includeBaseDirectory, null, remotePath, options, callback, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, TransferOptions options, object userState)
        {
            // The callback defaults to OnUploadCompleted, so completion surfaces through the
            // UploadCompleted event, with userState passed along.
            return UploadAsync(localPath, remotePath, options, OnUploadCompleted, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, TransferOptions options)
        {
            return UploadAsync(localPath, remotePath, options, OnUploadCompleted, null);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, bool recursive, FileOverwriteMode fileExistsAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Normalizes localPath, then forwards to the flag-based asynchronous overload that
            // builds TransferOptions.
            bool includeBaseDirectory = DiskFileSystem.Default.NormalizeRemotePath(ref localPath);
            return UploadAsync(localPath, includeBaseDirectory, remotePath, recursive, fileExistsAction, callback, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, bool recursive, FileOverwriteMode fileExistsAction, object userState)
        {
            return UploadAsync(localPath, remotePath, recursive, fileExistsAction, OnUploadCompleted, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, bool recursive, FileOverwriteMode fileExistsAction)
        {
            return UploadAsync(localPath, remotePath, recursive, fileExistsAction, OnUploadCompleted, null);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, bool includeBaseDirectory, IEnumerable localFilesToTransfer, string remotePath, TransferOptions options, object userState)
        {
            // Event-based completion for the path-plus-enumeration form; userState is passed on
            // unchanged.
            return UploadAsync(localPath, includeBaseDirectory, localFilesToTransfer, remotePath, options, OnUploadCompleted, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, bool includeBaseDirectory, IEnumerable localFilesToTransfer, string remotePath, TransferOptions options)
        {
            return UploadAsync(localPath, includeBaseDirectory, localFilesToTransfer, remotePath, options, OnUploadCompleted, null);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(SearchFileList fileList, string remotePath, TransferOptions options, object userState)
        {
            // SearchFileList variant whose completion arrives through UploadCompleted.
            return UploadAsync(fileList, remotePath, options, OnUploadCompleted, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(SearchFileList fileList, string remotePath, TransferOptions options)
        {
            return UploadAsync(fileList, remotePath, options, OnUploadCompleted, null);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Builds options with FileOverwriteMode.Always and the caller's search condition
            // before normalizing localPath.
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Always);
            bool includeBaseDirectory = DiskFileSystem.Default.NormalizeRemotePath(ref localPath);
            return UploadAsync(localPath, includeBaseDirectory, null, remotePath, options, callback, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, SearchCondition searchCondition, object userState)
        {
            return UploadAsync(localPath, remotePath, searchCondition, OnUploadCompleted, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, SearchCondition searchCondition)
        {
            return UploadAsync(localPath, remotePath, searchCondition, OnUploadCompleted, null);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // The cast selects the SearchCondition overload; a bare null would match the
            // TransferOptions overload with the same shape as well.
            return UploadAsync(localPath, remotePath, (SearchCondition)null, callback, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, object userState)
        {
            return UploadAsync(localPath, remotePath, OnUploadCompleted, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath)
        {
            return UploadAsync(localPath, remotePath, OnUploadCompleted, null);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, bool includeBaseDirectory, string remotePath, bool recursive, FileOverwriteMode fileExistsAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Builds TransferOptions with the same fixed values as the synchronous flag-based
            // upload, taking only recursive and fileExistsAction from the caller.
            TransferOptions options = new TransferOptions(true, recursive, (OptionValue)0, null, fileExistsAction, SymlinksResolveAction.NoResolve);
            return UploadAsync(localPath, includeBaseDirectory, null, remotePath, options, callback, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, bool includeBaseDirectory, string remotePath, bool recursive, FileOverwriteMode fileExistsAction, object userState)
        {
            return UploadAsync(localPath, includeBaseDirectory, remotePath, recursive, fileExistsAction, OnUploadCompleted, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localPath, bool includeBaseDirectory, string remotePath, bool recursive, FileOverwriteMode fileExistsAction)
        {
            return UploadAsync(localPath, includeBaseDirectory, remotePath, recursive, fileExistsAction, OnUploadCompleted, null);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(IEnumerable localFilesToTransfer, string remotePath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
				{
					// Null localPath with flag false, leaving localFilesToTransfer as the only
					// description of what to upload.
					return UploadAsync(null, false, localFilesToTransfer, remotePath, options, callback, userState);
				}

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(IEnumerable localFilesToTransfer, string remotePath, TransferOptions options, object userState)
        {
            return UploadAsync(localFilesToTransfer, remotePath, options, OnUploadCompleted, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(IEnumerable localFilesToTransfer, string remotePath, TransferOptions options)
        {
            return UploadAsync(localFilesToTransfer, remotePath, options, OnUploadCompleted, null);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourcePath, bool includeBaseDirectory, IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options, object userState)
        {
            // Any source file system, with completion reported through UploadCompleted.
            return UploadAsync(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, remotePath, options, OnUploadCompleted, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, bool includeBaseDirectory, IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options)
        {
            return UploadAsync(sourceFileSystem, sourceDirectoryPath, includeBaseDirectory, sourceFilesToTransfer, remotePath, options, OnUploadCompleted, null);
        }
        #endregion

        #region Asynchronous download methods
        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Normalizes remotePath by reference and forwards the returned flag as
            // includeBaseDirectory.
            bool includeBaseDirectory = NormalizeRemotePath(ref remotePath);
            return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, options, callback, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, TransferOptions options, object userState)
        {
            // The callback defaults to OnDownloadCompleted, so completion surfaces through the
            // DownloadCompleted event.
            return DownloadAsync(remotePath, localPath, options, OnDownloadCompleted, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, TransferOptions options)
        {
            return DownloadAsync(remotePath, localPath, options, OnDownloadCompleted, null);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
        {
            // Normalizes remotePath, then forwards to the flag-based asynchronous download
            // overload.
            bool includeBaseDirectory = NormalizeRemotePath(ref remotePath);
            return DownloadAsync(remotePath, includeBaseDirectory, localPath, recursive, fileExistsAction, symlinksResolveAction, callback, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction, object userState)
        {
            return DownloadAsync(remotePath, localPath, recursive, fileExistsAction, symlinksResolveAction, OnDownloadCompleted, userState);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction)
        {
            return DownloadAsync(remotePath, localPath, recursive, fileExistsAction, symlinksResolveAction, OnDownloadCompleted, null);
        }

        public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadAsync(IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
				{
					// Null remotePath with flag false, so remoteFilesToTransfer alone describes
					// the source entries.
					return DownloadAsync(null, false, remoteFilesToTransfer, localPath, options, callback, userState);
				}
        #endregion
    }
}
