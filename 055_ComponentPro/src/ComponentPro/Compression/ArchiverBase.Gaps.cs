using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using ComponentPro.IO;

namespace ComponentPro.Compression
{
	// The overloads the rest of ArchiverBase forwards to: adding from a stream, and the task forms that run the
	// sync work through InvokeMethod or through the file system transfer.
	public abstract partial class ArchiverBase
	{
		/// <summary>
		/// Deletes a file the archiver is about to replace or has finished with (a temporary file, or the target of a
		/// rename), after clearing its read-only attribute. A file that does not exist is left alone.
		/// </summary>
		internal static void AdjustFileAttributesBeforeDelete(string fileName)
		{
			if (!File.Exists(fileName))
				return;
			File.SetAttributes(fileName, FileAttributes.Normal);
			DeleteTempFile(fileName);
		}

		/// <summary>
		/// Raises the <see cref="SaveProgress"/> event.
		/// </summary>
		internal void OnSaveProgress(SaveProgressEventArgs e)
		{
			if (m_saveProgress != null)
				m_saveProgress(this, e);
		}

		/// <summary>
		/// Describes the archiver: its kind and the archive file it has open.
		/// </summary>
		internal string ToString(string archiveType)
		{
			if (string.IsNullOrEmpty(m_fileName))
				return archiveType;
			return string.Format("{0}: {1}", archiveType, m_fileName);
		}

		/// <summary>
		/// Adds the data of a stream, from the given offset and for the given length (-1: to its end), into the archive.
		/// </summary>
		/// <returns>The number of bytes written.</returns>
		public long AddFile(Stream stream, string archiveItemName, long offset, long length)
		{
			CheckOpened();
			CheckReadOnlyMode();
			if (stream == null)
				throw new ArgumentNullException("stream");
			ValidatePath(archiveItemName, "archiveItemName");
			return FileSystem.CopyFromStream(stream, offset, this, null, archiveItemName, 0, length, null);
		}

		/// <summary>
		/// Adds the data of a buffer into the archive asynchronously.
		/// </summary>
		public Task<long> AddFileAsync(byte[] buffer, int count, string archiveItemName, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			CheckOpened();
			CheckReadOnlyMode();
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (count > buffer.Length)
				throw new ArgumentOutOfRangeException("count", "Argument is out of range of valid values.");
			if (count == -1)
				count = buffer.Length;
			ValidatePath(archiveItemName, "archiveItemName");
			return AsyncHelper.RunAsync<long>(this, callback, userState, new ComponentPro.AsyncMethod(InvokeMethod), (int)AsyncMethod.AddFileFromBuffer, buffer, count, archiveItemName);
		}

		internal Task<long> AddFileAsync(Stream stream, string archiveItemName, long offset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			CheckOpened();
			CheckReadOnlyMode();
			if (stream == null)
				throw new ArgumentNullException("stream");
			ValidatePath(archiveItemName, "archiveItemName");
			return AsyncHelper.RunAsync<long>(this, callback, userState, new ComponentPro.AsyncMethod(InvokeMethod), (int)AsyncMethod.AddFileFromStream, stream, archiveItemName, offset, length);
		}

		/// <summary>
		/// Extracts a file of the archive into a destination file asynchronously.
		/// </summary>
		public Task<long> ExtractFileAsync(FileInfoBase file, FileInfoBase destinationFile, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			if (file == null)
				throw new ArgumentNullException("file");
			return FileSystem.CopyToAsync(file, destinationFile, callback, userState);
		}

		/// <summary>
		/// Closes the archive asynchronously.
		/// </summary>
		public Task CloseAsync(AsyncCompletedEventHandler callback, object userState = null)
		{
			return AsyncHelper.RunAsync(this, callback, userState, new ComponentPro.AsyncMethod(InvokeMethod), (int)AsyncMethod.Close);
		}

		Task<FileSystemTransferStatistics> AddFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, string paramName, bool includeBaseDirectory, IEnumerable sourceFilesToAdd, SearchFileList fileList, string archiveDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			CheckOpened();
			CheckReadOnlyMode();
			if (sourceFileSystem == null)
				throw new ArgumentNullException("sourceFileSystem");
			if (sourceDirectoryPath != null)
				sourceFileSystem.ValidatePathCanBeEmpty(sourceDirectoryPath, paramName);
			return FileSystem.TransferFilesAsync(sourceFileSystem, sourceDirectoryPath, includeBaseDirectory, sourceFilesToAdd ?? fileList, this, archiveDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Extracts files and directories of an archive directory into a destination file system asynchronously.
		/// </summary>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, bool includeBaseDirectory, IEnumerable filesToExtract, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
		{
			CheckOpened();
			return FileSystem.TransferFilesAsync(this, archiveDirectoryPath, includeBaseDirectory, filesToExtract, destinationFileSystem, destinationDirectoryPath, options, callback, userState);
		}

		/// <summary>
		/// Extracts files and directories of an archive directory into a local directory asynchronously.
		/// </summary>
		public Task<FileSystemTransferStatistics> ExtractFilesAsync(string archiveDirectoryPath, bool includeBaseDirectory, IEnumerable filesToExtract, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
		{
			return ExtractFilesAsync(archiveDirectoryPath, includeBaseDirectory, filesToExtract, new DiskFileSystem(), destinationDirectoryPath, options, callback, userState);
		}
	}
}
