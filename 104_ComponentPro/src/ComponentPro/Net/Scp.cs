/*
 * Exposes asynchronous downloads and synchronous uploads for an SCP client as chains of overloads
 * that fill in defaults and funnel into a few core methods. An async download checks its arguments
 * up front. It then packs them into an object array and hands them, with DownloadFileAsyncCallback
 * and a numeric selector, to TaskAsyncHelper.StartTask. Completion is routed to the caller's
 * callback or to OnDownloadFileCompleted, which raises DownloadFileCompleted from the handler list
 * kept in field w. Uploads build TransferOptions, validate, and then call
 * FileSystem.TransferFullyQualifiedPaths with this instance as destination. Every explicit
 * IRemoteFileSystem member in this file throws instead of transferring.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.IO;
using ComponentPro.Net.Sockets;
using ComponentPro.Net;
namespace ComponentPro.Net
{
    public partial class Scp : FileSystem, IRemoteFileSystem, ISecureShellClient
    {
		/// <summary>
		/// The event's handlers are stored in the field w, not in a generated backing field. The
		/// custom add and remove accessors and OnDownloadFileCompleted all read and swap that one
		/// field.
		/// </summary>
		[DescriptionAttribute("Occurs when an asynchronous DownloadFileAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<long> DownloadFileCompleted
		{
			// Adds a handler without a lock. It reads w, builds the combined delegate, and
			// publishes it with Interlocked.CompareExchange only if w still holds the value that
			// was read.
			add
			{
				ExtendedAsyncCompletedEventHandler<long> current = w;
				ExtendedAsyncCompletedEventHandler<long> previous;
				do
				{
					previous = current;
					var combined = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(previous, value);
					// CompareExchange returns what w held before the attempt. If another thread
					// changed w in the meantime, that value differs from previous, the write is
					// skipped, and the loop combines again onto the newer list. Example: threads A
					// and B both read null. A publishes its handler, B's exchange returns A's
					// handler, and B retries and publishes A+B, so neither handler is lost.
					current = Interlocked.CompareExchange(ref w, combined, previous);
				} while (current != previous);
			}
			// Removal uses the same retry loop as add. Delegate.Remove returns the list unchanged
			// when the handler is not subscribed. It returns null when the last handler is taken
			// out, so w goes back to null after the final unsubscribe.
			remove
			{
				ExtendedAsyncCompletedEventHandler<long> current = w;
				ExtendedAsyncCompletedEventHandler<long> previous;
				do
				{
					previous = current;
					var remaining = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref w, remaining, previous);
				} while (current != previous);
			}
		}
		/// <summary>
		/// Virtual. A derived class that overrides this without calling the base version stops
		/// DownloadFileCompleted from being raised through this route.
		/// </summary>
		protected virtual void OnDownloadFileCompleted(Object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			// Copying w to a local first means a concurrent unsubscribe that sets w to null after
			// the check cannot make the invocation throw. A handler removed during that window may
			// still run once.
			ExtendedAsyncCompletedEventHandler<long> handler = w;
			if (handler != null)
				handler(sender, e);
		}
		/// <summary>
		/// Core for downloads into a local file path. The arguments are checked synchronously, so
		/// any exception from CheckDownloadFileArguments leaves this method before StartTask runs,
		/// and no task is created.
		/// </summary>
		Task<long> DownloadFileAsyncCore(String remotePath, String localPath, Int64 fileOffset, Int64 localFileOffset, Int64 count, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			CheckDownloadFileArguments(remotePath, localPath, fileOffset, localFileOffset, count);
			// The five values are boxed in this fixed order and passed with
			// DownloadFileAsyncCallback and selector 8. The stream core uses a four-element array
			// with 9. A change to either order or selector here must be matched wherever the array
			// is read.
			var arguments = new Object[] { remotePath, localPath, fileOffset, localFileOffset, count };
			return TaskAsyncHelper.StartTask(this, callback, userState, DownloadFileAsyncCallback, 8, arguments);
		}
		/// <summary>
		/// Stream variant of the core. It has no local file offset, and the caller's outputStream
		/// travels in the argument array where the local path would be. Validation happens up
		/// front, as in the path version.
		/// </summary>
		Task<long> DownloadFileAsyncCore(String remotePath, Stream outputStream, Int64 fileOffset, Int64 count, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			CheckDownloadFileArguments(remotePath, outputStream, fileOffset, count);
			var arguments = new Object[] { remotePath, outputStream, fileOffset, count };
			return TaskAsyncHelper.StartTask(this, callback, userState, DownloadFileAsyncCallback, 9, arguments);
		}
	    /// <summary>
	    /// Starts at remote offset 0 with a count of -1. No public stream overload in this file
	    /// lets a caller choose an offset or count.
	    /// </summary>
	    public Task<long> DownloadFileAsync(String remotePath, Stream outputStream, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			return DownloadFileAsyncCore(remotePath, outputStream, 0, -1, callback, userState);
		}
		public Task<long> DownloadFileAsync(String remotePath, Stream outputStream, Object userState)
		{
			// Passing OnDownloadFileCompleted as the callback is what ties this overload to the
			// DownloadFileCompleted event. The shortest overload below does the same with a null
			// userState.
			return DownloadFileAsync(remotePath, outputStream, OnDownloadFileCompleted, userState);
		}
		public Task<long> DownloadFileAsync(String remotePath, Stream outputStream)
		{
			return DownloadFileAsync(remotePath, outputStream, OnDownloadFileCompleted, null);
		}
		public Task<long> DownloadFileAsync(String remotePath, String localPath, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			// The path version passes remote and local offsets of 0 and a count of -1 to the core.
			return DownloadFileAsyncCore(remotePath, localPath, 0, 0, -1, callback, userState);
		}
		public Task<long> DownloadFileAsync(String remotePath, String localPath, Object userState)
		{
			return DownloadFileAsync(remotePath, localPath, OnDownloadFileCompleted, userState);
		}
		public Task<long> DownloadFileAsync(String remotePath, String localPath)
		{
			return DownloadFileAsync(remotePath, localPath, OnDownloadFileCompleted, null);
		}
		/// <summary>
		/// Each explicit DownloadFileAsync overload taking an offset or count throws
		/// FileSystemNotSupportedException naming "DownloadFile" before doing any work. Only the
		/// public overloads without offsets start a download.
		/// </summary>
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, Stream outputStream, Int64 fileOffset, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, Stream outputStream, Int64 fileOffset, Object userState)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, Stream outputStream, Int64 fileOffset)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, String localPath, Int64 fileOffset, Int64 localFileOffset, Int64 count, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, String localPath, Int64 fileOffset, Int64 localFileOffset, Int64 count, Object userState)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, String localPath, Int64 fileOffset, Int64 localFileOffset, Int64 count)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, String localPath, Int64 fileOffset, Int64 localFileOffset, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, String localPath, Int64 fileOffset, Int64 localFileOffset, Object userState)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, String localPath, Int64 fileOffset, Int64 localFileOffset)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, Stream outputStream, Int64 fileOffset, Int64 count, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, Stream outputStream, Int64 fileOffset, Int64 count, Object userState)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		Task<long> IRemoteFileSystem.DownloadFileAsync(String remotePath, Stream outputStream, Int64 fileOffset, Int64 count)
		{
			throw new FileSystemNotSupportedException("DownloadFile");
		}
		/// <summary>
		/// The bulk DownloadFiles members throw a plain NotSupportedException, unlike the
		/// FileSystemNotSupportedException used by the single-file members. A caller catching one
		/// of the two types should consider the other as well.
		/// </summary>
		FileSystemTransferStatistics IRemoteFileSystem.DownloadFiles(String remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, String destinationDirectoryPath, TransferOptions options)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.DownloadFiles(String remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, String destinationDirectoryPath, TransferOptions options, Int32 threads, Boolean waitForThreads)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.DownloadFiles(String remoteDirectoryPath, IEnumerable remoteFilesToTransfer, String localDirectoryPath, TransferOptions options)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.DownloadFiles(String remoteDirectoryPath, String localDirectoryPath, Int32 threads, Boolean waitForThreads)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.DownloadFiles(String remoteDirectoryPath, IEnumerable remoteFilesToTransfer, String localDirectoryPath, TransferOptions options, Int32 threads, Boolean waitForThreads)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.DownloadFiles(String remoteDirectoryPath, String localDirectoryPath, TransferOptions options)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.DownloadFiles(String remoteDirectoryPath, String localDirectoryPath, SearchCondition searchCondition)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.DownloadFiles(String remoteDirectoryPath, String localDirectoryPath, Boolean recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.DownloadFiles(String remoteDirectoryPath, String localDirectoryPath)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.DownloadFiles(String remoteDirectoryPath, String localDirectoryPath, TransferOptions options, Int32 threads, Boolean waitForThreads)
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// The Download forms are likewise unavailable through IRemoteFileSystem, whether the
		/// target is a local directory or another FileSystem and whether or not thread counts are
		/// given.
		/// </summary>
		FileSystemTransferStatistics IRemoteFileSystem.Download(String remoteFileOrDirectoryPath, String localDirectoryPath, Boolean recursive)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.Download(String remoteFileOrDirectoryPath, String localDirectoryPath, TransferOptions options)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.Download(String remoteFileOrDirectoryPath, FileSystem destinationFileSystem, String destinationDirectoryPath)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.Download(String remoteFileOrDirectoryPath, FileSystem destinationFileSystem, String destinationDirectoryPath, Boolean recursive)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.Download(String remoteFileOrDirectoryPath, FileSystem destinationFileSystem, String destinationDirectoryPath, TransferOptions options)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.Download(String remoteFileOrDirectoryPath, String localDirectoryPath, Boolean recursive, Int32 threads, Boolean waitForThreads)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.Download(String remoteFileOrDirectoryPath, String localDirectoryPath, TransferOptions options, Int32 threads, Boolean waitForThreads)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.Download(String remoteFileOrDirectoryPath, FileSystem destinationFileSystem, String destinationDirectoryPath, Boolean recursive, Int32 threads, Boolean waitForThreads)
		{
			throw new NotSupportedException();
		}
		FileSystemTransferStatistics IRemoteFileSystem.Download(String remoteFileOrDirectoryPath, FileSystem destinationFileSystem, String destinationDirectoryPath, TransferOptions options, Int32 threads, Boolean waitForThreads)
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Every explicit UploadFileAsync overload takes a remote offset and throws
		/// FileSystemNotSupportedException naming "UploadFile". Uploads in this file go only
		/// through the synchronous UploadFiles and Upload methods below.
		/// </summary>
		Task<long> IRemoteFileSystem.UploadFileAsync(Stream inputStream, String remoteFilePath, Int64 remoteFileOffset, Int64 count, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		Task<long> IRemoteFileSystem.UploadFileAsync(Stream inputStream, String remoteFilePath, Int64 remoteFileOffset, Int64 count, Object userState)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		Task<long> IRemoteFileSystem.UploadFileAsync(Stream inputStream, String remoteFilePath, Int64 remoteFileOffset, Int64 count)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		Task<long> IRemoteFileSystem.UploadFileAsync(Stream inputStream, String remoteFilePath, Int64 remoteFileOffset, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		Task<long> IRemoteFileSystem.UploadFileAsync(Stream inputStream, String remoteFilePath, Int64 remoteFileOffset, Object userState)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		Task<long> IRemoteFileSystem.UploadFileAsync(Stream inputStream, String remoteFilePath, Int64 remoteFileOffset)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		Task<long> IRemoteFileSystem.UploadFileAsync(String localFilePath, String remoteFilePath, Int64 localFileOffset, Int64 remoteFileOffset, Int64 count, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		Task<long> IRemoteFileSystem.UploadFileAsync(String localFilePath, String remoteFilePath, Int64 localFileOffset, Int64 remoteFileOffset, Int64 count, Object userState)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		Task<long> IRemoteFileSystem.UploadFileAsync(String localFilePath, String remoteFilePath, Int64 localFileOffset, Int64 remoteFileOffset, Int64 count)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		Task<long> IRemoteFileSystem.UploadFileAsync(String localFilePath, String remoteFilePath, Int64 localFileOffset, Int64 remoteFileOffset, ExtendedAsyncCompletedEventHandler<long> callback, Object userState)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		Task<long> IRemoteFileSystem.UploadFileAsync(String localFilePath, String remoteFilePath, Int64 localFileOffset, Int64 remoteFileOffset, Object userState)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		Task<long> IRemoteFileSystem.UploadFileAsync(String localFilePath, String remoteFilePath, Int64 localFileOffset, Int64 remoteFileOffset)
		{
			throw new FileSystemNotSupportedException("UploadFile");
		}
		/// <summary>
		/// Shared validation for UploadFiles, checked in this order. A source file system is
		/// required. Then either a source directory path or a non-null file list must be given. The
		/// remote directory is checked by this instance, options must not be null, and threads may
		/// be zero or more. Example: a null directory with a null list throws ArgumentException,
		/// and threads -1 throws ArgumentOutOfRangeException.
		/// </summary>
		void CheckUploadFilesArguments(FileSystem sourceFileSystem, String sourceDirectoryPath, String sourceDirectoryPathParamName, IEnumerable sourceFilesToTransfer, String remoteDirectoryPath, TransferOptions options, Int32 threads)
		{
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");
			// The source path is validated by the source file system and the remote path by this
			// instance, so each is judged by the rules of its own side. When a directory is given,
			// the file list is not checked at all.
			if (sourceDirectoryPath != null)
				sourceFileSystem.CheckPath(sourceDirectoryPath, sourceDirectoryPathParamName);
			else if (sourceFilesToTransfer == null)
				throw new ArgumentException("No directory path or files specified to upload.");
			CheckPath(remoteDirectoryPath, "remoteDirectoryPath");
			if (options == null)
				throw new ArgumentNullException("options");
			if (threads < 0)
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}
		/// <summary>
		/// The most general upload. After validation, the whole transfer is delegated to
		/// TransferFullyQualifiedPaths with this client as destination, and its statistics are
		/// returned unchanged. c_KAA is passed as is to every transfer in this file.
		/// </summary>
		public FileSystemTransferStatistics UploadFiles(FileSystem sourceFileSystem, String sourceDirectoryPath, IEnumerable sourceFilesToTransfer, String remoteDirectoryPath, TransferOptions options, Int32 threads, Boolean waitForThreads)
		{
			CheckUploadFilesArguments(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToTransfer, remoteDirectoryPath, options, threads);
			return FileSystem.TransferFullyQualifiedPaths(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, this, remoteDirectoryPath, options, threads, waitForThreads, c_KAA);
		}
		public FileSystemTransferStatistics UploadFiles(String localDirectoryPath, IEnumerable localFilesToTransfer, String remoteDirectoryPath, TransferOptions options, Int32 threads, Boolean waitForThreads)
		{
			// Each call creates a fresh DiskFileSystem as the source. The name
			// "localDirectoryPath" is passed so that validation errors name the argument the
			// caller actually used.
			FileSystem fileSystem = new DiskFileSystem();
			CheckUploadFilesArguments(fileSystem, localDirectoryPath, "localDirectoryPath", localFilesToTransfer, remoteDirectoryPath, options, threads);
			return FileSystem.TransferFullyQualifiedPaths(fileSystem, localDirectoryPath, localFilesToTransfer, this, remoteDirectoryPath, options, threads, waitForThreads, c_KAA);
		}
		public FileSystemTransferStatistics UploadFiles(IEnumerable localFilesToTransfer, String remoteDirectoryPath, TransferOptions options, Int32 threads, Boolean waitForThreads)
		{
			// With a null directory, the file list must carry everything to upload. A null list
			// here fails validation with ArgumentException.
			return UploadFiles(null, localFilesToTransfer, remoteDirectoryPath, options, threads, waitForThreads);
		}
		public FileSystemTransferStatistics UploadFiles(String localDirectoryPath, String remoteDirectoryPath, TransferOptions options, Int32 threads, Boolean waitForThreads)
		{
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, threads, waitForThreads);
		}
		public FileSystemTransferStatistics UploadFiles(String localDirectoryPath, String remoteDirectoryPath, Int32 threads, Boolean waitForThreads)
		{
			// Default options: no search condition, and existing files are overwritten. The
			// caller's threads and waitForThreads are kept.
			var options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, threads, waitForThreads);
		}
		public FileSystemTransferStatistics UploadFiles(FileSystem sourceFileSystem, String sourceDirectoryPath, IEnumerable sourceFilesToTransfer, String remoteDirectoryPath, TransferOptions options)
		{
			// Overloads without a thread count pass 0 threads and waitForThreads false. Zero
			// satisfies the non-negative threads check.
			return UploadFiles(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, 0, false);
		}
		public FileSystemTransferStatistics UploadFiles(String localDirectoryPath, IEnumerable localFilesToTransfer, String remoteDirectoryPath, TransferOptions options)
		{
			return UploadFiles(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options, 0, false);
		}
		public FileSystemTransferStatistics UploadFiles(IEnumerable localFilesToTransfer, String remoteDirectoryPath, TransferOptions options)
		{
			return UploadFiles(null, localFilesToTransfer, remoteDirectoryPath, options, 0, false);
		}
		public FileSystemTransferStatistics UploadFiles(String localDirectoryPath, String remoteDirectoryPath, TransferOptions options)
		{
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}
		public FileSystemTransferStatistics UploadFiles(String localDirectoryPath, String remoteDirectoryPath, String searchPattern)
		{
			// The search pattern string goes straight into TransferOptions, and existing remote
			// files are overwritten.
			var options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}
		public FileSystemTransferStatistics UploadFiles(String localDirectoryPath, String remoteDirectoryPath, SearchCondition searchCondition)
		{
			// Same as the pattern overload, but it takes a prebuilt SearchCondition.
			var options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}
		public FileSystemTransferStatistics UploadFiles(String localDirectoryPath, String remoteDirectoryPath, Boolean recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction)
		{
			// recursive true maps to RecursionMode.All and false to RecursionMode.None. The
			// caller's conflict and symlink actions are kept, and no search condition is set.
			var options = new TransferOptions(true, (recursive) ? RecursionMode.All : RecursionMode.None, true, (SearchCondition)null, fileExistsResolveAction, symlinksResolveAction);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}
		public FileSystemTransferStatistics UploadFiles(String localDirectoryPath, String remoteDirectoryPath)
		{
			var options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}
		public FileSystemTransferStatistics Upload(String localFileOrDirectoryPath)
		{
			// The shortest Upload form uses String.Empty as the remote directory and turns
			// recursion on. It then passes down the chain to the overload taking TransferOptions
			// and threads.
			return Upload(localFileOrDirectoryPath, String.Empty, true);
		}
		public FileSystemTransferStatistics Upload(String localFileOrDirectoryPath, Boolean recursive)
		{
			return Upload(localFileOrDirectoryPath, String.Empty, recursive);
		}
		public FileSystemTransferStatistics Upload(String localFileOrDirectoryPath, String remoteDirectoryPath)
		{
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, true);
		}
		public FileSystemTransferStatistics Upload(String localFileOrDirectoryPath, String remoteDirectoryPath, Boolean recursive)
		{
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, recursive, 0, false);
		}
		public FileSystemTransferStatistics Upload(String localFileOrDirectoryPath, String remoteDirectoryPath, TransferOptions options)
		{
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, options, 0, false);
		}
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, String sourceFileOrDirectoryPath)
		{
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, String.Empty, true);
		}
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, String sourceFileOrDirectoryPath, Boolean recursive)
		{
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, String.Empty, recursive);
		}
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, String sourceFileOrDirectoryPath, String remoteDirectoryPath)
		{
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, true);
		}
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, String sourceFileOrDirectoryPath, String remoteDirectoryPath, Boolean recursive)
		{
			// Options built here fix Overwrite and SymlinksResolveAction.Follow. Callers who need
			// other conflict or symlink handling must use an overload that takes TransferOptions.
			var options = new TransferOptions(true, (recursive) ? RecursionMode.All : RecursionMode.None, true, (SearchCondition)null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Follow);
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options);
		}
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, String sourceFileOrDirectoryPath, String remoteDirectoryPath, TransferOptions options)
		{
			// Passes 0 threads and waitForThreads false, like the other overloads that have no
			// thread parameters.
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, 0, false);
		}
		public FileSystemTransferStatistics Upload(String localFileOrDirectoryPath, Boolean recursive, Int32 threads, Boolean waitForThreads)
		{
			return Upload(localFileOrDirectoryPath, String.Empty, recursive, threads, waitForThreads);
		}
		public FileSystemTransferStatistics Upload(String localFileOrDirectoryPath, String remoteDirectoryPath, Boolean recursive, Int32 threads, Boolean waitForThreads)
		{
			// Builds the same fixed options as the FileSystem variant: recursion from the flag,
			// Overwrite, and Follow.
			var options = new TransferOptions(true, (recursive) ? RecursionMode.All : RecursionMode.None, true, (SearchCondition)null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Follow);
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, options, threads, waitForThreads);
		}
		public FileSystemTransferStatistics Upload(String localFileOrDirectoryPath, String remoteDirectoryPath, TransferOptions options, Int32 threads, Boolean waitForThreads)
		{
			// The source is always a new DiskFileSystem. Validation runs before the path is split.
			FileSystem sourceFileSystem = new DiskFileSystem();
			CheckUploadArguments(sourceFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath", remoteDirectoryPath, options, threads);
			String sourceDirectoryPath, sourceFilenameOrDirectoryName;
			// SplitPath uses the disk file system's separators to divide the path into a directory
			// part and a final name.
			FileSystemPath.SplitPath(localFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out sourceDirectoryPath, out sourceFilenameOrDirectoryName);
			// The final name becomes a one-element list, or null when it is null or empty, in
			// which case only the directory path is handed to the transfer.
			return FileSystem.TransferFullyQualifiedPaths(sourceFileSystem, sourceDirectoryPath, (String.IsNullOrEmpty(sourceFilenameOrDirectoryName) ? null : new[] { sourceFilenameOrDirectoryName }), this, remoteDirectoryPath, options, threads, waitForThreads, c_KAA);
		}
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, String sourceFileOrDirectoryPath, Boolean recursive, Int32 threads, Boolean waitForThreads)
		{
			// FileSystem variant with threads. It uses String.Empty as the remote directory and
			// keeps the caller's recursion flag.
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, String.Empty, recursive, threads, waitForThreads);
		}
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, String sourceFileOrDirectoryPath, String remoteDirectoryPath, Boolean recursive, Int32 threads, Boolean waitForThreads)
		{
			// Overwrite and Follow are fixed here as well. Only the recursion mode, thread count
			// and wait flag come from the caller.
			var options = new TransferOptions(true, (recursive) ? RecursionMode.All : RecursionMode.None, true, (SearchCondition)null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Follow);
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, threads, waitForThreads);
		}
    }
}
