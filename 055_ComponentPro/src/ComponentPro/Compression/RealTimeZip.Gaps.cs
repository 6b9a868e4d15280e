using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
	// The task forms RealTimeZip forwards to (run through ExecuteAsyncMethod), its event raisers, and the item
	// property update ArchiveItem asks for.
	public partial class RealTimeZip
	{
		/// <summary>
		/// Closes the archive asynchronously.
		/// </summary>
		public Task CloseAsync(AsyncCompletedEventHandler callback, object userState = null)
		{
			return AsyncHelper.RunAsync(this, callback, userState, new ComponentPro.AsyncMethod(ExecuteAsyncMethod), (int)AsyncMethod.Close);
		}

		/// <summary>
		/// Adds a local file with a comment to the archive asynchronously.
		/// </summary>
		public Task<long> AddFileAsync(string localFilePath, string archiveItemName, string comment, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			return AsyncHelper.RunAsync<long>(this, callback, userState, new ComponentPro.AsyncMethod(ExecuteAsyncMethod), (int)AsyncMethod.AddFile, localFilePath, archiveItemName, comment);
		}

		/// <summary>
		/// Adds the data of a stream with a comment to the archive asynchronously.
		/// </summary>
		public Task<long> AddFileAsync(Stream sourceStream, string archiveItemName, string comment, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			return AsyncHelper.RunAsync<long>(this, callback, userState, new ComponentPro.AsyncMethod(ExecuteAsyncMethod), (int)AsyncMethod.AddStream, sourceStream, archiveItemName, comment);
		}

		Task<FileSystemTransferStatistics> AddFilesCommonAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, string paramName, bool includeBaseDirectory, IEnumerable sourceFilesToAdd, SearchFileList fileList, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			CheckOpened();
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");
			if (sourceDirectoryPath != null)
				sourceFileSystem.ValidatePathCanBeEmpty(sourceDirectoryPath, paramName);
			return AsyncHelper.RunAsync<FileSystemTransferStatistics>(this, callback, userState, new ComponentPro.AsyncMethod(ExecuteAsyncMethod), (int)AsyncMethod.AddFiles,
				sourceFileSystem, sourceDirectoryPath, includeBaseDirectory, sourceFilesToAdd ?? fileList, archiveDirectoryPath, options);
		}

		/// <summary>
		/// Raises the <see cref="Error" /> event.
		/// </summary>
		protected virtual void OnError(RealTimeZipErrorEventArgs e)
		{
			EventHandler<RealTimeZipErrorEventArgs> handler = Error;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Raises the <see cref="PasswordNeeded" /> event. With no handler to give another password, the item's
		/// extraction is cancelled.
		/// </summary>
		protected virtual void OnPasswordNeeded(PasswordNeededEventArgs e)
		{
			EventHandler<PasswordNeededEventArgs> handler = PasswordNeeded;
			if (handler != null)
				handler(this, e);
			else
				e.Cancel = true;
		}

		/// <summary>
		/// Items already written to a real-time archive stream cannot be changed.
		/// </summary>
		internal void ApplyItemProperties(FileInfoBase source, string path)
		{
			throw new NotSupportedException(string.Format("The '{0}' operation is not supported.", "SetAttributes"));
		}
	}
}
