using System;
using ComponentPro.IO;
using ComponentPro.Diagnostics;
using ComponentPro;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reflection;

namespace ComponentPro.Net {
	public partial class Scp : FileSystem, IRemoteFileSystem, ISecureShellClient {
		/// <summary>
		/// Handlers added to this event are dropped, because the accessors store nothing.
		/// </summary>
		event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>
			IRemoteFileSystem.DownloadFilesCompleted {
			add
			{
			}
			remove
			{
			}
		}

		/// <summary>
		/// The time difference in seconds between the server and the client.
		/// i.e. Server time - Client time = time difference.
		/// </summary>
		/// <returns></returns>
		TimeSpan IRemoteFileSystem.GetServerTimeDifference()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets or sets the maximum allowed speed in bytes that the file
		/// is downloaded at.
		/// </summary>
		int IRemoteFileSystem.MaxDownloadSpeed {
			get {
				// Always 0, and any value that is set is ignored.
				return 0;
			}
			set {
				// no-op
			}
		}

		/// <summary>
		/// Gets or sets the maximum allowed speed in bytes that the file
		/// is uploaded at.
		/// </summary>
		int IRemoteFileSystem.MaxUploadSpeed {
			get {
				// Always 0, and any value that is set is ignored.
				return 0;
			}
			set {
				// no-op
			}
		}

		/// <summary>
		/// Defines how the file should be handled.
		/// </summary>
		FileTransferType IRemoteFileSystem.TransferType {
			get {
				// Always the default transfer type, and any value that is set is ignored.
				return default(FileTransferType);
			}
			set {
				// no-op
			}
		}

		/// <summary>
		/// Deletes the file on the remote host.
		/// </summary>
		/// <param name="path">The name of the file on the remote host.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void DeleteFile(string path)
		{
			ValidatePath(path, "path");
			// Validation is done here, and the work is handed to the internal overload with c_KAA.
			// That overload always throws FileSystemNotSupportedException.
			DeleteFile(path, null, c_KAA);
		}

		/// <summary>
		/// Occurs when the delete file operation completes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event AsyncCompletedEventHandler DeleteFileCompleted {
			add {
				ae += value;
			}
			remove {
				ae -= value;
			}
		}

		/// <summary>
		/// Deletes the file on the remote host asynchronously.
		/// </summary>
		/// <param name="path">The name of the file on the remote host.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DeleteFileAsync(string path)
		{
			throw new FileSystemNotSupportedException("DeleteFile");
		}

		/// <summary>
		/// Deletes the directory at the specified remote path.
		/// </summary>
		/// <param name="path">The name of the directory on the remote host.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void DeleteDirectory(string path)
		{
			ValidatePath(path, "path");
			// This goes through the internal overload, which always throws
			// FileSystemNotSupportedException.
			DeleteDirectory(path, null, c_KAA);
		}

		/// <summary>
		/// Occurs when the delete directory operation completes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DeleteDirectoryCompleted {
			add {
				ac += value;
			}
			remove {
				ac -= value;
			}
		}

		/// <summary>
		/// Deletes the directory at the specified remote path asynchronously.
		/// </summary>
		/// <param name="path">The directory to delete on the remote host.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DeleteDirectoryAsync(string path)
		{
			throw new FileSystemNotSupportedException("DeleteDirectory");
		}

		/// <summary>
		/// Returns true if the given path refers to an existing directory at the remote host.
		/// </summary>
		/// <param name="directoryPath">The name of the remote directory to check.</param>
		/// <returns>true if the given path refers to an existing directory on the remote host; false if the directory 
		/// does not exist.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool DirectoryExists(string directoryPath)
		{
			ValidatePath(directoryPath, "directoryPath");
			// The internal overload always returns false, so this is false for every path that
			// passes validation.
			return DirectoryExists(directoryPath, c_KAA);
		}

		/// <summary>
		/// Returns true if the given path refers to an existing file at the remote host.
		/// </summary>
		/// <param name="filePath">The name of the remote file to check.</param>
		/// <returns>true if the given path refers to an existing file at the remote host; false if the file does not exist.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool FileExists(string filePath)
		{
			ValidatePath(filePath, "filePath");
			// The internal overload always returns false for every path that passes validation.
			return FileExists(filePath, c_KAA);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Task<bool> FileExistsAsync(String filePath)
		{
			return base.FileExistsAsync(filePath);
		}

		/// <summary>
		/// Gets the size in bytes that the directory with the specified name consumes on the remote host.
		/// </summary>
		/// <param name="dir">The directory on the remote host to retrieve the size for.</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public long GetDirectorySize(string dir)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the size in bytes that the directory with the specified name consumes on the remote host
		/// asynchronously.
		/// </summary>
		/// <param name="dir"></param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Task<long> GetDirectorySizeAsync(string dir)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Information about the file at the remote host.
		/// </summary>
		/// <param name="path">The name of the remote file to get information for.</param>
		/// <returns>A FileInfo object that contains file information including name, size, creation date and etc..</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override AbstractFileInfo GetFileInfo(string path)
		{
			ValidatePath(path, "path");
			return GetFileInfo(path, c_KAA);
		}

		/// <summary>
		/// Occurs when an asynchronous file information request operation ends.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event ExtendedAsyncCompletedEventHandler<AbstractFileInfo> GetFileInfoCompleted {
			add {
				af += value;
			}
			remove {
				af -= value;
			}
		}

		/// <summary>
		/// Moves file to another file on the remote host.
		/// </summary>
		/// <param name="path">The current name of the file on the remote host.</param>
		/// <param name="newPath">The new name for the file on the remote host.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void Rename(string path, string newPath)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			FileSystemPath.ValidateRemotePath(newPath, "newPath");

			// Both paths are checked first, but the internal overload always throws
			// FileSystemNotSupportedException.
			Rename(path, newPath, null, c_KAA);
		}

		/// <summary>
		/// Occurs when the rename operation completes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event AsyncCompletedEventHandler RenameCompleted {
			add {
				ad += value;
			}
			remove {
				ad -= value;
			}
		}

		/// <summary>
		/// Renames/moves a remote file or directory asynchronously.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RenameAsync()
		{
			throw new FileSystemNotSupportedException("Rename");
		}

		/// <summary>
		/// Returns the name and extension parts of the file or directory name
		/// for a remote host directory or file.
		/// </summary>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string[] ListName()
		{
			return base.ListName();
		}

		/// <summary>
		/// Returns the name and extension parts of the file or directory name
		/// for a remote host directory or file.
		/// </summary>
		/// <param name="path">The directory or file on the remote host from which to get the name and extension parts.</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string[] ListName(string path)
		{
			throw new FileSystemNotSupportedException("ListName");
		}

		/// <summary>
		/// Occurs when an asynchronous get directory names operation completes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event ExtendedAsyncCompletedEventHandler<String[]> ListNameCompleted {
			add {
				ab += value;
			}
			remove {
				ab -= value;
			}
		}

		/// <summary>
		/// Gets the list of name portions for a remote host directory or file
		/// asynchronously.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ListNameAsync()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Moves all files and directories from remote source to remote destination.
		/// </summary>
		/// <param name="source">Source remote directory.</param>
		/// <param name="dest">Destination remote directory.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveFiles(string source, string dest)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Moves all files and directories from remote source to remote destination
		/// asynchronously.
		/// </summary>
		/// <param name="source">Source remote directory.</param>
		/// <param name="dest">Destination remote directory.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveFilesAsync(string source, string dest)
		{
		}

		/// <summary>
		/// Deletes the remote directory.
		/// </summary>
		/// <param name="source">Source remote directory.</param>
		/// <param name="recursive">True to delete the contents of the directory recursively.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DeleteFiles(string source, bool recursive)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Deletes the remote directory asynchronously.
		/// </summary>
		/// <param name="source">Source remote directory.</param>
		/// <param name="recursive">True to delete the contents of the directory recursively.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DeleteFilesAsync(string source, bool recursive)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Changes the current remote directory to the specified directory path.
		/// </summary>
		/// <param name="path">The new current remote directory path.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetCurrentDirectory(string path)
		{
			ValidatePathNotNull(path, "path");
			// Null is rejected here, but the value is stored without checking that the remote
			// directory exists.
			this.SetCurrentDirectory(path, c_KAA);
		}

		/// <summary>
		/// Gets the current remote directory.
		/// </summary>
		/// <returns>The full path of the current remote directory.</returns>
		public override string GetCurrentDirectory()
		{
			// This returns whatever was last stored by SetCurrentDirectory, with no remote round
			// trip.
			return this.GetCurrentDirectory(c_KAA);
		}

		/// <summary>
		/// Returns an iterator over all entries in a remote directory.
		/// </summary>
		/// <returns>An enumerator over the list of remote filesystem entries in the current directory.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override FileInfoCollection ListDirectory()
		{
			throw new FileSystemNotSupportedException("ListDirectory");
		}

		/// <summary>
		/// Occurs when an asynchronous directory information request operation ends.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event ExtendedAsyncCompletedEventHandler<FileInfoCollection> ListDirectoryCompleted {
			add {
				aa += value;
			}
			remove {
				aa -= value;
			}
		}
		/// <summary>
		/// Gets information about the files and directories at the specified remote path
		/// asynchronously.
		/// </summary>
		/// <returns>
		/// An enumerator over the list of remote filesystem entries in the specified remote directory.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Task<FileInfoCollection> ListDirectoryAsync()
		{
			throw new FileSystemNotSupportedException("ListDirectory");
		}

		/// <summary>
		/// Returns an enumerator over the files and the directories of a specified remote path.
		/// </summary>
		/// <param name="path">The specified remote path.</param>
		/// <returns>An enumerator over the entries of the specified remote path.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override FileInfoCollection ListDirectory(string path)
		{
			throw new FileSystemNotSupportedException("ListDirectory");
		}

		/// <summary>
		/// Returns an enumerator over the remote filesystem entries in the specified remote path that
		/// match the specified search condition.
		/// </summary>
		/// <param name="path">The specified remote path.</param>
		/// <param name="searchCondition">The search condition which filters the list.</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override FileInfoCollection ListDirectory(string path, SearchCondition searchCondition)
		{
			throw new FileSystemNotSupportedException("ListDirectory");
		}

		/// <summary>
		/// Returns an enumerator over the remote filesystem entries in the specified remote path that
		/// match the specified search condition and always include a list of remote directories if specified.
		/// </summary>
		/// <param name="path">The specified remote path.</param>
		/// <param name="searchCondition">The search condition which filters the list.</param>
		/// <param name="alwaysIncludeDirectories">
		/// true to always list the remote directories along with 
		/// the files; false to list the matching remote directories and files.
		/// </param>
		/// <returns>
		/// An enumerator over the remote filesystem entries in the specified directory.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override FileInfoCollection ListDirectory(string path, SearchCondition searchCondition, bool alwaysIncludeDirectories)
		{
			throw new FileSystemNotSupportedException("ListDirectory");
		}

		/// <summary>
		/// Returns an enumerator over the remote filesystem entries in the current remote path that
		/// match the specified search condition.
		/// </summary>
		/// <param name="searchCondition">The search condition which filters the list.</param>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override FileInfoCollection ListDirectory(SearchCondition searchCondition)
		{
			throw new FileSystemNotSupportedException("ListDirectory");
		}

		/// <summary>
		/// Carries out a search of remote filesystem entries.
		/// </summary>
		/// <param name="directoryPath">The search directory.</param>
		/// <param name="recursive">Indicates how to recurse into subdirectories when searching for files.</param>
		/// <param name="includesFiles">True to include files in the search result.</param>
		/// <param name="includesDirectories">True to include directories in the search result.</param>
		/// <param name="searchCondition">Controls how to test a filename, (Contains, Prefix, etc).</param>
		/// <param name="fileFound">The delegate that receives the search results.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Search(string directoryPath, RecursionMode recursive, bool includesFiles, bool includesDirectories,
			SearchCondition searchCondition, FileFoundDelegate fileFound)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Carries out a search of remote filesystem entries.
		/// </summary>
		/// <param name="directoryPath">The search directory.</param>
		/// <param name="recursive">Indicates how to recurse into subdirectories when searching for files.</param>
		/// <param name="includesFiles">True to include files in the search result.</param>
		/// <param name="includesDirectories">True to include directories in the search result.</param>
		/// <param name="searchCondition">Controls how to test a filename, (Contains, Prefix, etc).</param>
		/// <param name="fileFound">The delegate that receives the search results.</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SearchAsync(string directoryPath, RecursionMode recursive, bool includesFiles, bool includesDirectories,
			SearchCondition searchCondition, FileFoundDelegate fileFound)
		{
		}

		/// <summary>
		/// Returns true if the given path refers to an existing directory 
		/// on the remote filesystem.
		/// </summary>
		/// <param name="path">The name of the remote directory to check.</param>
		/// <returns>true if the given path refers to an existing directory in the remote filesystem; false if the directory does not exist.</returns>
		internal override bool DirectoryExists(string path, AsyncOperation aop)
		{
			return false;
		}

		/// <summary>
		/// Returns true if the given path refers to an existing file on the remote filesystem.
		/// </summary>
		/// <param name="path">The name of the file to check.</param>
		/// <returns>true if the given path refers to an existing file on the remote filesystem; false if the given file does not exist.</returns>
		internal override bool FileExists(string path, AsyncOperation aop)
		{
			return false;
		}

		internal override string GetCurrentDirectory(AsyncOperation aop)
		{
			return c_TSG;
		}

		internal override void SetCurrentDirectory(string path, AsyncOperation aop)
		{
			// The path is only stored in c_TSG, so a later GetCurrentDirectory returns the same
			// string.
			c_TSG = path;
		}

		internal override FileInfoCollection ListDirectory(string path, SearchCondition searchCondition, bool alwaysIncludeDirectories, AsyncOperation aop)
		{
			throw new FileSystemNotSupportedException("ListDirectory");
		}

		internal override void Rename(string sourcePath, string destPath, ProgressFileItem fileItem, AsyncOperation aop)
		{
			throw new FileSystemNotSupportedException("Rename");
		}

		internal override void DeleteFile(string sourcePath, ProgressFileItem fileItem, AsyncOperation aop)
		{
			throw new FileSystemNotSupportedException("DeleteFile");
		}

		internal override void DeleteDirectory(string sourcePath, ProgressFileItem fileItem, AsyncOperation aop)
		{
			throw new FileSystemNotSupportedException("DeleteDirectory");
		}

		#region IRemoteFileSystem Members
		/// <summary>
		/// Uploads a stream to the current remote directory with the specified remote path synchronously.
		/// </summary>
		/// <param name="source">The stream to upload to the remote host.</param>
		/// <param name="remotePath">The destination remote path of the uploaded file. If a relative path is specified
		/// the file will be uploaded to the current remote directory.</param>
		/// <returns>Number of bytes that are uploaded.</returns>
		long IRemoteFileSystem.UploadFile(Stream source, string remotePath)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Uploads a stream to the current remote directory with the specified remote path synchronously.
		/// </summary>
		/// <param name="source">The stream to upload to the remote host.</param>
		/// <param name="remotePath">The destination remote path of the file. If a relative path is specified
		/// the file will be uploaded to the current remote directory.</param>
		/// <param name="startByte">The starting byte that the data is uploaded at.</param>
		/// <param name="count">The number of bytes to upload.</param>
		/// <returns></returns>
		long IRemoteFileSystem.UploadFile(Stream source, string remotePath, long startByte, long count)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Uploads the specified local file to the current remote directory synchronously.
		/// </summary>
		/// <param name="sourcePath">The path of the file to upload. This file is located on the local machine.</param>
		/// <param name="remotePath">The destination remote path of the uploaded file. If a relative path is specified.
		/// the file will the uploaded to the current remote directory.</param>
		/// <param name="startByte">The starting byte that the data is uploaded at.</param>
		/// <param name="count">The number of bytes to upload. If the count is 0 or negative then all bytes are uploaded.</param>
		/// <param name="total">The total bytes that will be uploaded to the remote host.</param>
		/// <returns>Number of bytes that are uploaded.</returns>
		long IRemoteFileSystem.UploadFile(string sourcePath, string remotePath, long total, long startByte, long count)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Downloads the specified remote file and stores it to a stream synchronously.
		/// </summary>
		/// <param name="remotePath">The remote file name.</param>
		/// <param name="destination">The destination stream of the downloaded file.</param>
		/// <returns>Number of bytes that are downloaded.</returns>
		long IRemoteFileSystem.DownloadFile(string remotePath, Stream destination)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Downloads the specified remote file and stores it to a stream synchronously
		/// starting at the specified byte position of the remote file.
		/// </summary>
		/// <param name="remotePath">The remote file to download.</param>
		/// <param name="destination">The destination stream of the downloaded file.</param>
		/// <param name="startByte">The starting byte position at which the data is downloaded.</param>
		/// <returns></returns>
		long IRemoteFileSystem.DownloadFile(string remotePath, Stream destination, long startByte)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Downloads the specified remote file and stores it as a local file synchronously.
		/// </summary>
		/// <param name="remotePath">The remote file to download.</param>
		/// <param name="destinationPath">The local file to store the downloaded content of the file.</param>
		/// <param name="startByte">The starting byte position at which the data is downloaded.</param>
		/// <param name="count">The number of bytes to download.</param>
		/// <returns>Number of bytes that are downloaded from the remote host and saved to the destination.</returns>
		long IRemoteFileSystem.DownloadFile(string remotePath, string destinationPath, long startByte, long count)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Downloads the specified remote file and stores it as a local file synchronously.
		/// </summary>
		/// <param name="remotePath">The remote file to download.</param>
		/// <param name="destinationPath">The local file to store the downloaded content of the file.</param>
		/// <returns>Number of bytes that are downloaded from the remote host and saved to the destination.</returns>
		long IRemoteFileSystem.DownloadFile(string remotePath, string destinationPath)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the stream to download from the remote host.
		/// </summary>
		/// <returns>An open stream from which the user can read the downloaded data.</returns>
		/// <param name="remotePath">The remote path of the file to download.</param>
		Stream IRemoteFileSystem.GetDownloadStream(string remotePath)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets the stream to upload to the remote host.
		/// </summary>
		/// <param name="remotePath">The remote path of the file to upload.</param>
		/// <returns>An open stream to which the user can write data for uploading.</returns>
		Stream IRemoteFileSystem.GetUploadStream(string remotePath)
		{
			throw new NotSupportedException();
		}
		#endregion

		#region IRemoteFileSystem Members
		/// <summary>
		/// Downloads files from a remote directory asynchronously and moves them to the local destination.
		/// </summary>
		/// <param name="remoteDirPath">The remote path of the directory on the remote host.</param>
		/// <param name="destDirPath">The local destination to which the files are downloaded to.</param>
		/// <param name="transferOptions">Defines options to control the search and get operation.</param>
		/// <param name="changedFunc">Method to call when a file state is changed in the operation.</param>
		/// <param name="userState">A user-supplied object that can be used to get information about 
		/// the progress of the operation.</param>
		/// <returns>A task encapsulating the operation. If the task succeeds yields a <see cref="FileSystemTransferStatistics" />.</returns>
		Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadFilesAsync(
			string remoteDirPath, string destDirPath, TransferOptions transferOptions,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> changedFunc, object userState)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Asynchronously downloads files from a remote directory asynchronously with the specified
		/// search condition and moves them to the local destination.
		/// </summary>
		/// <param name="remoteDirPath">The remote path of the directory on the remote host.</param>
		/// <param name="destDirPath">The local path on which the matched files are moved to.</param>
		/// <param name="transferOptions">Options how the file will be downloaded.</param>
		/// <param name="userState">A user-supplied object that can be used to get information about 
		/// the progress of the operation.</param>
		/// <returns>A task encapsulating the operation. If the task succeeds yields a <see cref="FileSystemTransferStatistics" />.</returns>
		Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadFilesAsync(
			string remoteDirPath, string destDirPath, TransferOptions transferOptions, object userState)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Downloads a remote directory to a local path asynchronously.
		/// </summary>
		/// <param name="remoteDirPath">Path to the remote path to search in.</param>
		/// <param name="destDirPath">Path on the local disk to download to.</param>
		/// <param name="options">Options how the files in the remote directory will be downloaded.
		///  Use bitwise OR (|) to combine values.</param>
		/// <returns></returns>
		Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadFilesAsync(string remoteDirPath,
			string destDirPath, TransferOptions options)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Asynchronously downloads files from a remote directory asynchronously with the specified
		/// search condition and moves them to the local destination.
		/// </summary>
		/// <param name="remoteDirPath">The remote path of the directory on the remote host.</param>
		/// <param name="matchFiles">The matching file names to copy.</param>
		/// <param name="destDirPath">The local path on which the matched files are moved to.</param>
		/// <param name="transferOptions">Options how the file will be downloaded.</param>
		/// <param name="changedFunc">Method to call when a file state is changed in the operation.</param>
		/// <param name="userState">A user-supplied object that can be used to get information about the progress of the operation.</param>
		/// <returns>A task encapsulating the operation. If the task succeeds yields a <see cref="FileSystemTransferStatistics" />.</returns>
		Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadFilesAsync(
			string remoteDirPath, IEnumerable matchFiles, string destDirPath, TransferOptions transferOptions,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> changedFunc, object userState)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Downloads files specified by matched file names with the specified transfer options
		/// to a destination path.
		/// </summary>
		/// <param name="remoteDirPath">Search path for remote host pattern searching.</param>
		/// <param name="matchFiles">Matching file names. Each file in the list is moved to .</param>
		/// <param name="destDirPath">Destination path on the local machine where the file should be downloaded to.</param>
		/// <param name="transferOptions"><see cref="TransferOptions"/> to control the download procedure.</param>
		/// <param name="userState">A user-supplied object that can be used to get information about the progress of the operation.</param>
		/// <returns></returns>
		Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadFilesAsync(
			string remoteDirPath, IEnumerable matchFiles, string destDirPath, TransferOptions transferOptions, object userState)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Downloads a remote directory or file using the specified transfer options
		/// and a collection of file names to match asynchronously.
		/// </summary>
		/// <param name="remoteDirPath">Path to a remote directory to look for matched files.</param>
		/// <param name="matchFiles">Matching file names. Each file in the list is moved to destination path.</param>
		/// <param name="destDirPath">Path on the local disk to download to.</param>
		/// <param name="options">Options how the files in the remote directory will be downloaded.
		///  Use bitwise OR (|) to combine values.</param>
		/// <returns>A task encapsulating the operation. If the task succeeds yields a <see cref="FileSystemTransferStatistics" />.</returns>
		Task<FileSystemTransferStatistics> IRemoteFileSystem.DownloadFilesAsync(string remoteDirPath,
			IEnumerable matchFiles, string destDirPath, TransferOptions options)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Gets a number values that identify the connection endpoint information
		/// of the <see cref="IRemoteFileSystem"/> instance.
		/// </summary>
		/// <returns>The connection parameters to present the connection endpoint.</returns>
		object[] IRemoteFileSystem.GetConnectionParameters()
		{
			// The stored array is returned as it is, so changes made by the caller affect this
			// instance's copy.
			return c_REG;
		}

		/// <summary>
		/// Gets a number values that identify the user information to
		/// connect to the <see cref="IRemoteFileSystem"/> instance.
		/// </summary>
		/// <returns>The authentication parameters needed to connect to the remote host.</returns>
		object[] IRemoteFileSystem.GetAuthenticationParameters()
		{
			// The stored array is returned as it is, so changes made by the caller affect this
			// instance's copy.
			return c_VQG;
		}
		#endregion

		/// <summary>
		/// Downloads the remote tree at remoteSourcePath into localDestDirPath by reading SCP
		/// frames in order: D opens a subdirectory, C carries one file, E closes the current
		/// directory and Z is accepted and ignored. Any other frame type ends the transfer with a
		/// protocol error. Each directory and each file met is added to the returned statistics,
		/// whether or not the file is later skipped.
		/// </summary>
		private FileSystemTransferStatistics DownloadDirectory(string remoteSourcePath, string localDestDirPath,
			AsyncOperation aop)
		{
			// The local destination is normalised before use. Trailing separators are removed
			// first, so "C:\data\.\" becomes "C:\data\." and the loop below then turns it into
			// "C:\data".
			string sourceDir = localDestDirPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			// Each pass removes one trailing separator plus dot, so "a/./." takes two passes to
			// become "a". Two dots in a row ("..") are left alone, because only a separator
			// followed by a single dot matches.
			while(sourceDir.EndsWith(Path.DirectorySeparatorChar + ".", StringComparison.Ordinal)
				|| sourceDir.EndsWith(Path.AltDirectorySeparatorChar + ".", StringComparison.Ordinal)) {
				sourceDir = sourceDir.Substring(0, sourceDir.Length - 2);
			}

			// When the destination was nothing but separators and dots, the trimming leaves an
			// empty string, which is read here as the root of the local disk.
			if(sourceDir.Length == 0)
				sourceDir = Path.DirectorySeparatorChar.ToString();
			// A bare drive letter such as "C:" keeps its separator so it still names the root.
			else if(sourceDir[sourceDir.Length - 1] == Path.VolumeSeparatorChar)
				sourceDir += Path.DirectorySeparatorChar;
			// A remote path of "/" or "///" trims to an empty string and is mapped back to "/".
			// The root is kept as it is below and is not reduced to its parent.
			remoteSourcePath = remoteSourcePath.TrimEnd('/');
			if(remoteSourcePath.Length == 0)
				remoteSourcePath = "/";

			ScpTransfer scp;
			FileSystemTransferStatistics statistics = new FileSystemTransferStatistics();
			// Local directories and files are created through a separate disk file system. Its
			// cancellation flag is checked alongside this client's in the receive loop.
			FileSystem localPath = new DiskFileSystem();
			// The same guard is passed to start and completion of progress and is also attached to
			// every file item. Progress reporting for the whole call therefore shares a single
			// guard.
			var eaga = new EventAfterAsyncGuard(aop);

			// Progress is started before the try block and completed in its outer finally, so
			// every start is matched by a completion even when creating the connection or the
			// transfer fails.
			base.ExecuteProgress(eaga);

			try
			{
				// Only creation of the SCP channel is serialised on c_YDB. The transfer that
				// follows runs outside the lock.
				lock(c_YDB) {
					scp = CreateScp(ScpCommandType.Send, remoteSourcePath, true, false, aop);
				}
			// The sink sends an Ok frame first so the remote side begins sending. Without it the
			// first ReadFrame would wait for data that never comes.
			scp.ExecuteShortProgress(new ScpCommandFrame(ScpCommandFrameType.Ok));
				try
				{
					Stack<String> dirEntries = new Stack<String>();
			// rSubPath is the path relative to the downloaded root and starts empty. Each D frame
			// extends it and each E frame restores it from the stack.
			String rSubPath = "";
			int fileCount = 0;
			long size = 0;
					// Remote paths are built from the parent of the requested path, because the
					// first D frame names the requested directory itself. For example,
					// "/home/u/docs" becomes "/home/u", and a file "a.txt" inside maps to
					// "/home/u/docs/a.txt".
					if(remoteSourcePath.Equals("/") == false) {
						remoteSourcePath = GetDirectoryName(remoteSourcePath);
					}
					// The loop runs until the stream ends or either file system reports
					// cancelling. A cancel takes effect only between frames, not in the middle of
					// a file.
					while(base.IsCancelling() == false && localPath.IsCancelling() == false) {
						ScpCommandFrame frame = scp.ReadFrame(true);
						// A null frame means the remote side has nothing more to send, and is the
						// normal end of the transfer.
						if(frame == null) break;

						// Each frame is acknowledged before it is handled. For a C frame this Ok
						// lets the sender start streaming the file bytes that ReceiveFileData then
						// reads.
						scp.ExecuteShortProgress(new ScpCommandFrame(ScpCommandFrameType.Ok));

						String chkName = frame.Name;
						if(chkName != null) {
							// Names holding characters from c_ETG or c_FTG stop the whole transfer
							// rather than skipping the entry. This keeps a received name from
							// adding path parts on either side.
							if(chkName.IndexOfAny(c_ETG) >= 0)
								throw new ScpException(String.Format("File name '{0}' cannot be used in the remote filesystem.", chkName),
									ScpExceptionStatus.OperationFailure);
							if(chkName.IndexOfAny(c_FTG) >= 0)
								throw new ScpException(String.Format("File name '{0}' cannot be used in the local filesystem.", chkName),
									ScpExceptionStatus.OperationFailure);
							// "." and ".." are turned into empty names so they cannot move
							// rSubPath above the destination. A D frame named ".." then stays in
							// the current directory, and a C frame with such a name is rejected
							// below as missing its name.
							if(chkName.Equals(".") || chkName.Equals(".."))
								chkName = "";
						}

						switch(frame.FrameType) {
							case ScpCommandFrameType.D: // start directory
								{
									// A directory needs a name, but an empty one is allowed (see
									// "." and ".." above), in which case rSubPath is unchanged.
									// The push still happens so the matching E frame pops
									// correctly.
									if(chkName == null)
										throw new ScpException("Missing file or directory name.", ScpExceptionStatus.ProtocolError);

									// The current relative path is saved so the matching E frame
									// returns to it. This assumes every E frame follows a D frame;
									// an extra E would pop an empty stack.
									dirEntries.Push(rSubPath);

									rSubPath = Path.Combine(rSubPath, chkName);
									String subPath = localPath.CombinePath(sourceDir, rSubPath);

									// The remote path is built with Path.Combine and then has both
									// local separators turned into '/'. For example, "/home/u"
									// with "docs\sub" becomes "/home/u/docs/sub".
									String fullRemotePath = Path.Combine(remoteSourcePath, rSubPath).Replace(Path.DirectorySeparatorChar, '/').Replace(
										Path.AltDirectorySeparatorChar, '/');
									// The directory is recorded with size -1 and
									// DateTime.MinValue, since a D frame gives no size or time
									// here.
									var rdirInfo = CreateFileInfo(fullRemotePath, FileAttributes.Directory, -1L, DateTime.MinValue);
									var rdirPi = new ProgressFileItem(rdirInfo, null, false);
									statistics.FileList.Add(rdirPi);
									// The local directory is created as soon as its D frame
									// arrives, so files in the following C frames have a parent to
									// be written into.
									FileSystem.CreateLocalDirectory(new CreateDirectoryItem(subPath, false, aop, localPath, rdirPi, false));
								}
								break;
							case ScpCommandFrameType.E: // end directory
								rSubPath = dirEntries.Pop();
								break;
							case ScpCommandFrameType.C: // regular file
								{
									// Unlike directories, a file must have a non-empty name, so
									// "." and ".." are refused here.
									if(string.IsNullOrEmpty(chkName))
										throw new ScpException("Missing file or directory name.", ScpExceptionStatus.ProtocolError);

									String rFullPath = Path.Combine(rSubPath, chkName);
									// Unlike the directory case, this local path uses Path.Combine
									// rather than localPath.CombinePath.
									String subPath = Path.Combine(sourceDir, rFullPath);

									String fullRemotePath = Path.Combine(remoteSourcePath, rFullPath).Replace(Path.DirectorySeparatorChar, '/').Replace(
										Path.AltDirectorySeparatorChar, '/');
									var finfo = CreateRemoteFileInfo(fullRemotePath, aop);
									var pi = new ProgressFileItem(finfo, null, false);
									pi.DestinationFileInfo = localPath.CreateFileInfo(subPath);
									pi.EventGuard = eaga;
									statistics.FileList.Add(pi);

									// Handlers are raised with SkippingFile before any data is
									// read so they can set Skip. The destination file info is
									// filled in first so the handler can inspect both sides.
									FileSystemProgressEventArgs fspArgs = new FileSystemProgressEventArgs(aop, TransferState.SkippingFile, pi);
									FileSystemProgressEventArgs.Raise(fspArgs);

									// A skipped file still has an entry in FileList but adds
									// nothing to fileCount or size.
									if(fspArgs.Skip == false) {
										// The local file is opened before data is received, so a
										// file that fails partway remains on disk with whatever
										// was written.
										Stream fstream = FileHelper.OpenForSequentialWrite(subPath);
										try
										{
											this.WriteEntry(TraceEventType.Information, EventMethodAction.InternalDefault,
												"Downloading {0} bytes of data.", frame.FileLength);

											// fullRemotePath is passed by ref, so the receive call
											// may change it.
											scp.ReceiveFileData(aop, ref fullRemotePath, frame, fstream, pi);

											// The completed event reports frame.FileLength, the
											// length the sender declared, rather than a count of
											// bytes written.
											FileSystemProgressEventArgs.Raise(
												new FileSystemProgressEventArgs(aop, TransferState.TransferCompleted, frame.FileLength, 0, pi));

											fileCount++;
											size += frame.FileLength;
										}
										finally
										{
											// The stream is closed even when receiving fails, so
											// the local file is not left locked.
											if(fstream != null) fstream.Dispose();
										}
									} else {
										FileSystemProgressEventArgs.Raise(
											new FileSystemProgressEventArgs(aop, TransferState.SkipFileCompleted, 0, 0, pi));
									}
								}
								break;
							case ScpCommandFrameType.Z: // code success
								break;
							default: // other codes are unexpected or protocol error
								throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
						}
					}
				}
				finally
				{
					// The channel is closed on every exit from the loop: end of stream, cancel or
					// error.
					if(scp != null) scp.Close();
				}
			}
			catch(System.Net.Sockets.SocketException sse)
			{
				// Socket and secure shell errors are converted to this client's own exception
				// types. All other errors are first passed to OnError and then rethrown with their
				// original stack.
				throw this.ConvertException(sse);
			}
			catch(ComponentPro.Net.SecureShellException sse)
			{
				throw this.ConvertException(sse);
			}
			catch(Exception ex)
			{
				this.OnError(ex);

				throw;
			}
			finally
			{
				base.CompleteProgress(eaga);
			}
			// fileCount and size are counted in the loop but never copied into the returned
			// statistics.
			return statistics;
		}
	}
}
