using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	public partial class Sftp : FileSystem, IRemoteFileSystem, ISecureShellClient
	{
		#region Events

		#region UploadCompleted

		/// <summary>
		/// Occurs after a <b>UploadAsync</b> call has been completed.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("Occurs after a UploadAsync call has been completed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> original, combined;
				// Another thread can add or remove a handler between the read of the field and the
				// exchange below. CompareExchange stores the new list only if the field still
				// holds the exact reference read at the top of the loop. Otherwise the loop
				// rereads and combines again, so no concurrent subscription is lost and no lock is
				// taken.
				do
				{
					original = da;
					// Delegates are immutable, so Combine builds a new invocation list and leaves
					// the one just read untouched. Combining a null value gives back the same
					// list, and combining into a null field gives back value alone.
					combined = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(original, value);
				}
				while (Interlocked.CompareExchange(ref da, combined, original) != original);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> original, remaining;
				// This is the same retry loop as add: the exchange only succeeds against the
				// reference read on this pass, so a removal never overwrites a handler added
				// concurrently.
				do
				{
					original = da;
					// Remove takes out only the last matching occurrence, so a handler added twice
					// stays subscribed once after one removal. Removing a handler that is not
					// subscribed returns the same list, and removing the only handler yields null.
					remaining = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(original, value);
				}
				while (Interlocked.CompareExchange(ref da, remaining, original) != original);
			}
		}

		/// <summary>
		/// Raises the UploadCompleted event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnUploadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
		{
			// The field is copied into a local first. A concurrent remove of the last handler
			// between the null check and the call would otherwise leave a null to invoke. Handlers
			// run synchronously on the raising thread, and an exception from one skips the rest of
			// the list and reaches the caller.
			var uploadCompleted = da;
			if (uploadCompleted != null)
				uploadCompleted(sender, e);
		}

		/// <summary>
		/// Uploads a file to the location specified by the remote path asynchronously.
		/// </summary>
		/// <param name="localPath">The local path of the file to upload.</param>
		/// <param name="remotePath">The remote path of the file to create.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> UploadFileAsync(string localPath, string remotePath, object userState = null)
		{
			// Without a caller-supplied callback, completion is routed to OnUploadFileCompleted.
			return UploadFileAsync(localPath, remotePath, OnUploadFileCompleted, userState);
		}

		/// <summary>
		/// Uploads a file to the location specified by the remote path asynchronously.
		/// </summary>
		/// <param name="sourceStream">The source stream that contains the source data.</param>
		/// <param name="remotePath">The remote path of the file to create.</param>
		/// <param name="remoteOffset">The file offset to start writing to.</param>
		/// <param name="length">The maximum number of bytes to upload.</param>
		/// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completes.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath,
			long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			// remotePath comes first in the core call, ahead of the source stream, which is the
			// reverse of this method's parameter order.
			return UploadFileAsyncCore(remotePath, sourceStream, remoteOffset, length, callback, userState);
		}

		/// <summary>
		/// Uploads a file to the location specified by the remote path asynchronously.
		/// </summary>
		/// <param name="sourceStream">The source stream that contains the source data.</param>
		/// <param name="remotePath">The remote path of the file to create.</param>
		/// <param name="remoteOffset">The file offset to start writing to.</param>
		/// <param name="length">The maximum number of bytes to upload.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> UploadFileAsync(Stream sourceStream, string remotePath,
			long remoteOffset, long length, object userState = null)
		{
			return UploadFileAsync(
				sourceStream, remotePath, remoteOffset, length, OnUploadFileCompleted, userState);
		}

		/// <summary>
		/// Uploads a file to the location specified by the remote path asynchronously.
		/// </summary>
		/// <param name="localPath">The local path of the file to upload.</param>
		/// <param name="remotePath">The remote path of the file to create.</param>
		/// <param name="localOffset">The file offset to start reading from.</param>
		/// <param name="remoteOffset">The remote file offset to start writing to.</param>
		/// <param name="length">The maximum number of bytes to upload.</param>
		/// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completes.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> UploadFileAsync(string localPath, string remotePath,
			long localOffset, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			// The core call puts remotePath before localPath and remoteOffset before localOffset,
			// which is the reverse of this method's own parameter order. Because all of these are
			// strings or longs, a swap still compiles, so match the arguments by name when editing
			// this call.
			return UploadFileAsyncCore(remotePath, localPath, remoteOffset, localOffset, length, callback, userState);
		}

		/// <summary>
		/// Uploads a file to the location specified by the remote path asynchronously.
		/// </summary>
		/// <param name="localPath">The local path of the file to upload.</param>
		/// <param name="remotePath">The remote path of the file to create.</param>
		/// <param name="localOffset">The file offset to start reading from.</param>
		/// <param name="remoteOffset">The remote file offset to start writing to.</param>
		/// <param name="length">The maximum number of bytes to upload.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> UploadFileAsync(string localPath, string remotePath,
			long localOffset, long remoteOffset, long length, object userState = null)
		{
			return UploadFileAsync(
				localPath, remotePath, localOffset, remoteOffset, length, OnUploadFileCompleted, userState);
		}

		#endregion

		#region DownloadCompleted

		/// <summary>
		/// Occurs when an asynchronous DownloadFileAsync operation completes.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("Occurs when an asynchronous DownloadFileAsync operation completes.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<long> DownloadFileCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<long> original, combined;
				do
				{
					// This uses the same lock-free add loop as UploadCompleted, applied to this
					// event's field.
					original = cz;
					combined = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(original, value);
				}
				while (Interlocked.CompareExchange(ref cz, combined, original) != original);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<long> original, remaining;
				do
				{
					// This uses the same lock-free remove loop as UploadCompleted.
					original = cz;
					remaining = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(original, value);
				}
				while (Interlocked.CompareExchange(ref cz, remaining, original) != original);
			}
		}

		/// <summary>
		/// Raises the DownloadFileCompleted event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnDownloadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			// The field is copied to a local so that a concurrent unsubscribe cannot null it
			// between the check and the call.
			var downloadCompleted = cz;
			if (downloadCompleted != null)
				downloadCompleted(sender, e);
		}

		/// <summary>
		/// Downloads a file from a remote path and output the result to the specified output stream asynchronously.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="outputStream">The Stream object that accepts the downloaded data.</param>
		/// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completes.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream,
			ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			// Offset 0 starts at the beginning of the remote file. -1 is the length that the
			// whole-file overloads pass where the caller supplies none, unlike the ranged
			// overloads, which forward the caller's length.
			return DownloadFileAsyncCore(remotePath, outputStream, 0, -1, callback, userState);
		}

		/// <summary>
		/// Downloads a file from a remote path and output the result to the specified output stream asynchronously.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="outputStream">The Stream object that accepts the downloaded data.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, object userState = null)
		{
			// The no-callback overloads pass OnDownloadFileCompleted as the callback, and it
			// raises DownloadFileCompleted. Overloads that take a callback pass the caller's
			// handler in its place.
			return DownloadFileAsync(remotePath, outputStream, OnDownloadFileCompleted, userState);
		}

		/// <summary>
		/// Downloads a file from a remote path and save it to the specified local file asynchronously.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="localPath">The local file name.</param>
		/// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completes.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> DownloadFileAsync(string remotePath, string localPath,
			ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			// This passes remote offset 0, local offset 0 and length -1, in the core's
			// remote-then-local order, so the whole-file form matches the ranged overload with
			// those values.
			return DownloadFileAsyncCore(remotePath, localPath, 0, 0, -1, callback, userState);
		}

		/// <summary>
		/// Downloads a file from a remote path and save it to the specified local file asynchronously.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="localPath">The local file name.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> DownloadFileAsync(string remotePath, string localPath, object userState = null)
		{
			return DownloadFileAsync(remotePath, localPath, OnDownloadFileCompleted, userState);
		}

		/// <summary>
		/// Downloads a file from a remote path and save it to the specified local file asynchronously.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="localPath">The local file name.</param>
		/// <param name="remoteOffset">The file offset on the remote file to start reading from.</param>
		/// <param name="localOffset">The file offset on the local file to start writing to.</param>
		/// <param name="length">The maximum number of bytes to download.</param>
		/// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completes.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> DownloadFileAsync(
			string remotePath, string localPath, long remoteOffset, long localOffset, long length,
			ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			// Here the public order and the core order agree: remote before local, for both paths
			// and offsets.
			return DownloadFileAsyncCore(remotePath, localPath, remoteOffset, localOffset, length, callback, userState);
		}

		/// <summary>
		/// Downloads a file from a remote path and save it to the specified local file asynchronously.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="localPath">The local file name.</param>
		/// <param name="remoteOffset">The file offset on the remote file to start reading from.</param>
		/// <param name="localOffset">The file offset on the local file to start writing to.</param>
		/// <param name="length">The maximum number of bytes to download.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> DownloadFileAsync(
			string remotePath, string localPath, long remoteOffset, long localOffset, long length, object userState = null)
		{
			return DownloadFileAsync(
				remotePath, localPath, remoteOffset, localOffset, length, OnDownloadFileCompleted, userState);
		}

		/// <summary>
		/// Downloads a file from a remote path and output the result to the specified output stream asynchronously.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="outputStream">The Stream object that accepts the downloaded data.</param>
		/// <param name="remoteOffset">The file offset on the remote file to start reading from.</param>
		/// <param name="length">The maximum number of bytes to download.</param>
		/// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completes.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream,
			long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			return DownloadFileAsyncCore(remotePath, outputStream, remoteOffset, length, callback, userState);
		}

		/// <summary>
		/// Downloads a file from a remote path and output the result to the specified output stream asynchronously.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to download.</param>
		/// <param name="outputStream">The Stream object that accepts the downloaded data.</param>
		/// <param name="remoteOffset">The file offset on the remote file to start reading from.</param>
		/// <param name="length">The maximum number of bytes to download.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, long remoteOffset, long length, object userState = null)
		{
			return DownloadFileAsync(remotePath, outputStream, remoteOffset, length, OnDownloadFileCompleted, userState);
		}

		#endregion

		#region Download

		// Validates the arguments before Download calls.
		private void ValidateDownload(SearchFileList fileList, FileSystem destinationFileSystem,
			string destinationDirectoryPath, string destinationParameterName, TransferOptions options, int threads)
		{
			// Checks run in this order, so with several bad arguments the first failing check
			// decides which exception is thrown. No remote path is checked here, because the
			// search list itself names the remote files.
			if (fileList == null)
				throw new ArgumentNullException("fileList");
			if (destinationFileSystem == null)
				throw new ArgumentNullException("destinationFileSystem");
			// The destination file system applies its own path rules. destinationParameterName
			// lets the exception name the caller's parameter, "localPath" or
			// "destinationDirectoryPath", rather than this method's.
			destinationFileSystem.ValidatePathCanBeEmpty(destinationDirectoryPath, destinationParameterName);
			if (options == null)
				throw new ArgumentNullException("options");
			// Zero threads is accepted; the public overloads document 0 as no concurrent
			// transfers. Only negative values are rejected.
			if (threads < 0)
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}

		// Validates the arguments before Download calls.
		private void ValidateDownload(string remotePath, IEnumerable remoteFilesToTransfer,
			FileSystem destinationFileSystem, string destinationDirectoryPath, string destinationParameterName,
			TransferOptions options, int threads)
		{
			// A null remotePath is accepted only when a file list is supplied, and then the list
			// entries stand on their own. When remotePath is given, a list may still be passed,
			// and its entries are taken relative to remotePath.
			if (remotePath == null)
			{
				if (remoteFilesToTransfer == null)
					throw new ArgumentException("No directory path or files specified to download.");
			}
			else
			{
				// remotePath is validated by this instance because it names a path on this server,
				// not on the destination.
				ValidatePathCanBeEmpty(remotePath, "remotePath");
			}
			if (destinationFileSystem == null)
				throw new ArgumentNullException("destinationFileSystem");
			// The destination path is checked after the source arguments, so a bad source is
			// reported first.
			destinationFileSystem.ValidatePathCanBeEmpty(destinationDirectoryPath, destinationParameterName);
			if (options == null)
				throw new ArgumentNullException("options");
			if (threads < 0)
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}

		/// <summary>
		/// Downloads the matched remote files to the destination file system using the specified transfer options.
		/// </summary>
		/// <param name="remotePath">The remote path from which to download files.</param>
		/// <param name="includeBaseDirectory">A boolean value indicating whether to create the base directory on the destination file system.</param>
		/// <param name="remoteFilesToTransfer">An enumerable collection of file paths relative to <paramref name="remotePath"/> that specifies the files to download.</param>
		/// <param name="destinationFileSystem">The FileSystem object that receives the downloaded files.</param>
		/// <param name="destinationDirectoryPath">The destination path to which to download files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory,
			IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath,
			TransferOptions options, int threads, bool waitForThreads)
		{
			ValidateDownload(remotePath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath,
				"destinationDirectoryPath", options, threads);
			// Download and Upload share Transfer. Download passes this instance as the source;
			// Upload passes it as the destination. The search-list slot is null because the path
			// and list pair describe the source.
			return Transfer(this, remotePath, includeBaseDirectory, remoteFilesToTransfer, null,
				destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, null);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path using the specified transfer options.
		/// </summary>
		/// <param name="remotePath">The remote path from which to download files.</param>
		/// <param name="includeBaseDirectory">A boolean value indicating whether to create the base directory on the local file system.</param>
		/// <param name="remoteFilesToTransfer">An enumerable collection of file paths relative to <paramref name="remotePath"/> that specifies the files to download.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory,
			IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options, int threads, bool waitForThreads)
		{
			// A new DiskFileSystem is created before validation because checking localPath is
			// delegated to it. The same instance then receives the files.
			FileSystem localFileSystem = new DiskFileSystem();
			ValidateDownload(remotePath, remoteFilesToTransfer, localFileSystem, localPath, "localPath", options, threads);
			return Transfer(this, remotePath, includeBaseDirectory, remoteFilesToTransfer, null,
				localFileSystem, localPath, options, threads, waitForThreads, null);
		}

		/// <summary>
		/// Downloads the remote files to the local path using the specified transfer options.
		/// </summary>
		/// <param name="remoteFilesToTransfer">An enumerable collection of remote file paths that specifies the files to download.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(IEnumerable remoteFilesToTransfer, string localPath,
			TransferOptions options, int threads, bool waitForThreads)
		{
			// With no base path there is no base directory to recreate, so includeBaseDirectory is
			// false, and validation then insists on the list.
			return Download(null, false, remoteFilesToTransfer, localPath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path using the specified transfer options.
		/// </summary>
		/// <param name="remotePath">The remote path from which to download files.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(string remotePath, string localPath,
			TransferOptions options, int threads, bool waitForThreads)
		{
			// remotePath goes to RemoveLastPathSeparator by ref, so the path handed on is the one
			// left after that call, and its bool result becomes includeBaseDirectory. How the
			// caller ends the path can therefore change the layout created under localPath.
			bool includeBaseDirectory = RemoveLastPathSeparator(ref remotePath);
			return Download(remotePath, includeBaseDirectory, null, localPath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path.
		/// </summary>
		/// <param name="remotePath">The remote path from which to download files.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(string remotePath, string localPath, int threads, bool waitForThreads)
		{
			// A null search condition with Replace: existing local files are overwritten by these
			// defaults.
			TransferOptions options = new TransferOptions(null, FileOverwriteMode.Replace);
			bool includeBaseDirectory = RemoveLastPathSeparator(ref remotePath);
			return Download(remotePath, includeBaseDirectory, null, localPath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path.
		/// </summary>
		/// <param name="fileList">The files to transfer from the remote file system.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(SearchFileList fileList, string localPath)
		{
			// Default options are built first, then the overwrite mode is set to Replace
			// explicitly.
			TransferOptions options = new TransferOptions();
			options.FileOverwriteMode = FileOverwriteMode.Replace;
			// Zero threads and waitForThreads false are the same defaults used by every overload
			// without a threads argument.
			return Download(fileList, localPath, options, 0, false);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path using the specified transfer options.
		/// </summary>
		/// <param name="fileList">The files to transfer from the remote file system.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(SearchFileList fileList, string localPath, TransferOptions options)
		{
			return Download(fileList, localPath, options, 0, false);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path using the specified transfer options.
		/// </summary>
		/// <param name="fileList">The files to transfer from the remote file system.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(SearchFileList fileList, string localPath,
			TransferOptions options, int threads, bool waitForThreads)
		{
			DiskFileSystem localFileSystem = new DiskFileSystem();
			ValidateDownload(fileList, localFileSystem, localPath, "localPath", options, threads);
			// With a search list, both the path and the relative list slots are null, and
			// includeBaseDirectory is false.
			return Transfer(this, null, false, null, fileList,
				localFileSystem, localPath, options, threads, waitForThreads, null);
		}

		/// <summary>
		/// Downloads the matched remote files to the destination file system using the specified transfer options.
		/// </summary>
		/// <param name="remotePath">The remote path from which to download files.</param>
		/// <param name="includeBaseDirectory">A boolean value indicating whether to create the base directory on the destination file system.</param>
		/// <param name="remoteFilesToTransfer">An enumerable collection of file paths relative to <paramref name="remotePath"/> that specifies the files to download.</param>
		/// <param name="destinationFileSystem">The FileSystem object that receives the downloaded files.</param>
		/// <param name="destinationDirectoryPath">The destination path to which to download files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory,
			IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
		{
			return Download(remotePath, includeBaseDirectory, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path using the specified transfer options.
		/// </summary>
		/// <param name="remotePath">The remote path from which to download files.</param>
		/// <param name="includeBaseDirectory">A boolean value indicating whether to create the base directory on the local file system.</param>
		/// <param name="remoteFilesToTransfer">An enumerable collection of file paths relative to <paramref name="remotePath"/> that specifies the files to download.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory,
			IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options)
		{
			return Download(remotePath, includeBaseDirectory, remoteFilesToTransfer, localPath, options, 0, false);
		}

		/// <summary>
		/// Downloads the remote files to the local path using the specified transfer options.
		/// </summary>
		/// <param name="remoteFilesToTransfer">An enumerable collection of remote file paths that specifies the files to download.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options)
		{
			return Download(null, false, remoteFilesToTransfer, localPath, options, 0, false);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path using the specified transfer options.
		/// </summary>
		/// <param name="remotePath">The remote path from which to download files.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(string remotePath, string localPath, TransferOptions options)
		{
			bool includeBaseDirectory = RemoveLastPathSeparator(ref remotePath);
			return Download(remotePath, includeBaseDirectory, null, localPath, options, 0, false);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path.
		/// </summary>
		/// <param name="remotePath">The remote path from which to download files.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="recursive">A boolean value that indicates whether to download files in all subdirectories.</param>
		/// <param name="fileExistsAction">The action to handle existing download files.</param>
		/// <param name="symlinksResolveAction">The action to handle symbolic links.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(string remotePath, string localPath, bool recursive,
			FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction = SymlinksResolveAction.ResolveWithWarning)
		{
			bool includeBaseDirectory = RemoveLastPathSeparator(ref remotePath);
			return Download(remotePath, includeBaseDirectory, localPath, recursive, fileExistsAction, symlinksResolveAction);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path.
		/// </summary>
		/// <param name="remotePath">The remote path from which to download files.</param>
		/// <param name="includeBaseDirectory">A boolean value indicating whether to create the base directory on the local path.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="recursive">A boolean value that indicates whether to download files in all subdirectories.</param>
		/// <param name="fileExistsAction">The action to handle existing download files.</param>
		/// <param name="symlinksResolveAction">The action to handle symbolic links.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(string remotePath, bool includeBaseDirectory, string localPath,
			bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction)
		{
			// Only the recursive flag, the overwrite mode and the symlink action come from the
			// caller. The other constructor arguments are fixed here for every call of this
			// overload.
			TransferOptions options = new TransferOptions(true,
				recursive, OptionValue.Undefined, null, fileExistsAction, symlinksResolveAction);
			return Download(remotePath, includeBaseDirectory, null, localPath, options, 0, false);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path.
		/// </summary>
		/// <param name="remotePath">The remote path from which to download files.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <param name="searchCondition">A search condition that specifies the files to transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(string remotePath, string localPath, SearchCondition searchCondition)
		{
			// The caller's search condition is kept, but the overwrite mode is always Replace for
			// this overload.
			TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Replace);
			bool includeBaseDirectory = RemoveLastPathSeparator(ref remotePath);
			return Download(remotePath, includeBaseDirectory, null, localPath, options, 0, false);
		}

		/// <summary>
		/// Downloads the matched remote files to the local path.
		/// </summary>
		/// <param name="remotePath">The remote path from which to download files.</param>
		/// <param name="localPath">The local path to which to download files.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the download.</returns>
		public FileSystemTransferStatistics Download(string remotePath, string localPath)
		{
			// The cast is required. A bare null would match the SearchCondition overload, the
			// TransferOptions overload and, since string converts to IEnumerable, the file-list
			// overload, so the call would not compile. The cast also selects the path that builds
			// Replace options.
			return Download(remotePath, localPath, (SearchCondition)null);
		}

		#endregion

		#region UploadAsync

		// Validates the arguments before Upload calls.
		private void ValidateUpload(FileSystem sourceFileSystem, SearchFileList fileList,
			string remotePath, TransferOptions options, int threads)
		{
			// This overload checks the file system and the list before the remote path, so a null
			// list is reported before a bad remote path.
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

		// Validates the arguments before Upload calls.
		private void ValidateUpload(FileSystem sourceFileSystem, string sourceDirectoryPath,
			string sourceParameterName, IEnumerable sourceFilesToTransfer, 
			string destinationDirectoryPath, TransferOptions options, int threads)
		{
			// Checks run in order: source file system, then source path or list, then remote path,
			// then options, then threads.
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");
			// A null source path is accepted only with a file list, mirroring the download
			// validation.
			if (sourceDirectoryPath == null)
			{
				if (sourceFilesToTransfer == null)
					throw new ArgumentException("No directory path or files specified to upload.");
			}
			else
			{
                // The source path is checked by the source file system's own rules, not this
                // server's, since it names a path there.
                sourceFileSystem.ValidatePathCanBeEmpty(sourceDirectoryPath, sourceParameterName);
			}
			// The destination is reported as "remotePath" because that is its name in every public
			// upload overload.
			ValidatePathCanBeEmpty(destinationDirectoryPath, "remotePath");
			if (options == null)
				throw new ArgumentNullException("options");
			if (threads < 0)
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
		}

		/// <summary>
		/// Uploads the matched local files to the remote path using the specified transfer options.
		/// </summary>
		/// <param name="sourceFileSystem">The FileSystem object used to enumerate files on the local file system.</param>
		/// <param name="fileList">The files to transfer from the local file system.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, SearchFileList fileList, 
			string remotePath, TransferOptions options, int threads, bool waitForThreads)
		{
			ValidateUpload(sourceFileSystem, fileList, remotePath, options, threads);
			// This instance is the destination here, and the search list describes the source
			// files.
			return Transfer(sourceFileSystem, null, false, null, fileList,
				this, remotePath, options, threads, waitForThreads, null);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path using the specified transfer options.
		/// </summary>
		/// <param name="sourceFileSystem">The FileSystem object used to enumerate files on the local file system.</param>
		/// <param name="sourcePath">The local path from which to upload files.</param>
		/// <param name="includeBaseDirectory">A boolean value indicating whether to create the base directory on the remote file system.</param>
		/// <param name="sourceFilesToTransfer">An enumerable collection of file paths relative to <paramref name="sourcePath"/> that specifies the files to upload.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourcePath, bool includeBaseDirectory, 
			IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options, int threads, bool waitForThreads)
		{
			ValidateUpload(sourceFileSystem, sourcePath, "sourcePath", sourceFilesToTransfer, remotePath, options, threads);
			return Transfer(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer,
				null, this, remotePath, options, threads, waitForThreads, null);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path using the specified transfer options.
		/// </summary>
		/// <param name="localPath">The local path from which to upload files.</param>
		/// <param name="includeBaseDirectory">A boolean value indicating whether to create the base directory on the remote file system.</param>
		/// <param name="localFilesToTransfer">An enumerable collection of file paths relative to <paramref name="localPath"/> that specifies the files to upload.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(string localPath, bool includeBaseDirectory,
			IEnumerable localFilesToTransfer, string remotePath, TransferOptions options, int threads, bool waitForThreads)
		{
			// Each call builds its own DiskFileSystem for the source and validates localPath
			// against it.
			FileSystem localFileSystem = new DiskFileSystem();
			ValidateUpload(localFileSystem, localPath, "localPath", localFilesToTransfer, remotePath, options, threads);
			return Transfer(localFileSystem, localPath, includeBaseDirectory, localFilesToTransfer,
				null, this, remotePath, options, threads, waitForThreads, null);
		}

		/// <summary>
		/// Uploads the local files to the remote path using the specified transfer options.
		/// </summary>
		/// <param name="localFilesToTransfer">An enumerable collection of file paths relative to the start local path on the local file system that specifies the files to upload.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(IEnumerable localFilesToTransfer,
			string remotePath, TransferOptions options, int threads, bool waitForThreads)
		{
			// A null local path with includeBaseDirectory false makes the list entries the whole
			// description of what to upload.
			return Upload(null, false, localFilesToTransfer, remotePath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path using the specified transfer options.
		/// </summary>
		/// <param name="localPath">The local path from which to upload files.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(string localPath, string remotePath,
			TransferOptions options, int threads, bool waitForThreads)
		{
			// DiskFileSystem.Default is used only to trim localPath and get includeBaseDirectory.
			// The transfer itself runs on the DiskFileSystem created in the overload called next.
			FileSystem localFileSystem = DiskFileSystem.Default;
			bool includeBaseDirectory = localFileSystem.RemoveLastPathSeparator(ref localPath);
			return Upload(localPath, includeBaseDirectory, null, remotePath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path.
		/// </summary>
		/// <param name="localPath">The local path from which to upload files.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="threads">The maximum number of threads to use for concurrent transfers. Value 0 means no concurrent transfers.</param>
		/// <param name="waitForThreads">A boolean value that indicates whether to wait for the worker threads to complete.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(string localPath, string remotePath, int threads, bool waitForThreads)
		{
			TransferOptions options = new TransferOptions(null, FileOverwriteMode.Replace);
			FileSystem localFileSystem = DiskFileSystem.Default;
			// The local path, not the remote one, is trimmed for uploads, because
			// includeBaseDirectory concerns the source folder.
			bool includeBaseDirectory = localFileSystem.RemoveLastPathSeparator(ref localPath);
			return Upload(localPath, includeBaseDirectory, null, remotePath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path using the specified transfer options.
		/// </summary>
		/// <param name="fileList">The files to transfer from the local file system.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(SearchFileList fileList, string remotePath)
		{
			TransferOptions options = new TransferOptions(null, FileOverwriteMode.Replace);
			// A fresh DiskFileSystem is the source that the list is read from, with Replace
			// overwriting existing remote files.
			return Upload(new DiskFileSystem(), fileList, remotePath, options, 0, false);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path using the specified transfer options.
		/// </summary>
		/// <param name="fileList">The files to transfer from the local file system.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(SearchFileList fileList, string remotePath, TransferOptions options)
		{
			return Upload(new DiskFileSystem(), fileList, remotePath, options, 0, false);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path.
		/// </summary>
		/// <param name="localPath">The local path from which to upload files.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="searchCondition">A search condition that specifies the files to transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(string localPath, string remotePath, SearchCondition searchCondition)
		{
			TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Replace);
			FileSystem localFileSystem = DiskFileSystem.Default;
			bool includeBaseDirectory = localFileSystem.RemoveLastPathSeparator(ref localPath);
			return Upload(localPath, includeBaseDirectory, null, remotePath, options, 0, false);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path.
		/// </summary>
		/// <param name="localPath">The local path from which to upload files.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="recursive">A boolean value that indicates whether to upload files in all subdirectories.</param>
		/// <param name="fileExistsAction">The action to handle existing upload files.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(string localPath, string remotePath,
			bool recursive, FileOverwriteMode fileExistsAction)
		{
			FileSystem localFileSystem = DiskFileSystem.Default;
			bool includeBaseDirectory = localFileSystem.RemoveLastPathSeparator(ref localPath);
			return Upload(localPath, includeBaseDirectory, remotePath, recursive, fileExistsAction);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path.
		/// </summary>
		/// <param name="localPath">The local path from which to upload files.</param>
		/// <param name="includeBaseDirectory">A boolean value indicating whether to create the base directory on the remote path.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="recursive">A boolean value that indicates whether to upload files in all subdirectories.</param>
		/// <param name="fileExistsAction">The action to handle existing upload files.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(string localPath, bool includeBaseDirectory,
			string remotePath, bool recursive, FileOverwriteMode fileExistsAction)
		{
			// The symlink action is always ResolveWithWarning here, the same value the matching
			// Download overload takes as its default. A caller needing another action must pass
			// TransferOptions.
			TransferOptions options = new TransferOptions(true,
				recursive, OptionValue.Undefined, null, fileExistsAction, SymlinksResolveAction.ResolveWithWarning);
			return Upload(localPath, includeBaseDirectory, null, remotePath, options, 0, false);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path.
		/// </summary>
		/// <param name="localPath">The local path from which to upload files.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(string localPath, string remotePath)
		{
			// The shortest upload form is recursive and replaces existing remote files.
			return Upload(localPath, remotePath, true, FileOverwriteMode.Replace);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path using the specified transfer options.
		/// </summary>
		/// <param name="sourceFileSystem">The FileSystem object used to enumerate files on the local file system.</param>
		/// <param name="sourcePath">The local path from which to upload files.</param>
		/// <param name="includeBaseDirectory">A boolean value indicating whether to create the base directory on the remote file system.</param>
		/// <param name="sourceFilesToTransfer">An enumerable collection of file paths relative to <paramref name="sourcePath"/> that specifies the files to upload.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourcePath,
			bool includeBaseDirectory, IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options) 
		{
			return Upload(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, remotePath, options, 0, false);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path using the specified transfer options.
		/// </summary>
		/// <param name="localPath">The local path from which to upload files.</param>
		/// <param name="includeBaseDirectory">A boolean value indicating whether to create the base directory on the remote file system.</param>
		/// <param name="localFilesToTransfer">An enumerable collection of file paths relative to <paramref name="localPath"/> that specifies the files to upload.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(string localPath, bool includeBaseDirectory,
			IEnumerable localFilesToTransfer, string remotePath, TransferOptions options) 
		{
			return Upload(localPath, includeBaseDirectory, localFilesToTransfer, remotePath, options, 0, false);
		}

		/// <summary>
		/// Uploads the local files to the remote path using the specified transfer options.
		/// </summary>
		/// <param name="localFilesToTransfer">An enumerable collection of file paths relative to the start local path on the local file system that specifies the files to upload.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(IEnumerable localFilesToTransfer, string remotePath, TransferOptions options) 
		{
			return Upload(null, false, localFilesToTransfer, remotePath, options, 0, false);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path using the specified transfer options.
		/// </summary>
		/// <param name="localPath">The local path from which to upload files.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <returns>A FileSystemTransferStatistics object containg the statistics information for the upload.</returns>
		public FileSystemTransferStatistics Upload(string localPath, string remotePath, TransferOptions options) 
		{
			FileSystem localFileSystem = DiskFileSystem.Default;
			bool includeBaseDirectory = localFileSystem.RemoveLastPathSeparator(ref localPath);
			return Upload(localPath, includeBaseDirectory, null, remotePath, options, 0, false);
		}

		#endregion

		#region DownloadAsync

		/// <summary>
		/// Occurs after a <b>DownloadAsync</b> call has been completed.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Description("Occurs after a DownloadAsync call has been completed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> original, combined;
				do
				{
					// This uses the same lock-free add loop as UploadCompleted, on this event's
					// own field.
					original = db;
					combined = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(original, value);
				}
				while (Interlocked.CompareExchange(ref db, combined, original) != original);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> original, remaining;
				do
				{
					// This uses the same lock-free remove loop as UploadCompleted.
					original = db;
					remaining = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(original, value);
				}
				while (Interlocked.CompareExchange(ref db, remaining, original) != original);
			}
		}

		/// <summary>
		/// Raises the DownloadCompleted event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnDownloadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
		{
			// The local copy guards against a concurrent unsubscribe, as in OnUploadCompleted.
			var downloadCompleted = db;
			if (downloadCompleted != null)
				downloadCompleted(sender, e);
		}

		#endregion

		/// <summary>
		/// Uploads the matched local files to the remote path using the specified transfer options asynchronously.
		/// </summary>
		/// <param name="localPath">The local path from which to upload files.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <param name="callback">The method to be called when the asynchronous operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the method invoked when the asynchronous operation completes.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
			TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
		{
			// The local path is trimmed before the call, so the includeBaseDirectory passed on
			// reflects the caller's original path.
			FileSystem localFileSystem = DiskFileSystem.Default;
			bool includeBaseDirectory = localFileSystem.RemoveLastPathSeparator(ref localPath);
			// A null file list means the whole trimmed local path, filtered by options, is the
			// source.
			return UploadAsync(localPath, includeBaseDirectory, null, remotePath, options, callback, userState);
		}

		/// <summary>
		/// Uploads the matched local files to the remote path using the specified transfer options asynchronously.
		/// </summary>
		/// <param name="localPath">The local path from which to upload files.</param>
		/// <param name="remotePath">The remote path to which to upload files.</param>
		/// <param name="options">Options to control the behavior of the transfer.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		public Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, TransferOptions options, object userState = null)
		{
			// OnUploadCompleted is passed as the callback and raises UploadCompleted. The overload
			// taking an explicit callback passes the caller's handler instead.
			return UploadAsync(localPath, remotePath, options, OnUploadCompleted, userState);
		}

		#endregion
	}
}
