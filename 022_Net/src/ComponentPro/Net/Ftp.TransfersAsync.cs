/*
 * Starts FTP uploads and downloads as Tasks whose result is the transfer statistics. The many
 * overloads only fill in defaults and then call one of a few core methods. Those core methods
 * validate their arguments with CheckTransferParameters and then hand FileSystem.TransferCore to
 * AsyncHelper.CallAsync. TransferCore gets an object array in a fixed order: source file system,
 * source directory, file list or name filter, this Ftp as destination, remote directory, and
 * options. The defaults are an empty remote path, recursion on, Overwrite for existing files, Copy
 * for symlinks, a null user state, and a callback from OnUploadCompleted, OnUploadFilesCompleted
 * or OnDownloadFilesCompleted. Uploads from a bare local path read from a new DiskFileSystem.
 */
using System.Collections;

using System.Collections.Generic;








using System.Threading.Tasks;




using ComponentPro;

using ComponentPro.IO;

namespace ComponentPro.Net {
	/// <summary>
	/// Ftp allows you to transfer files and directories directly from your application using FTP/SSL.
	/// </summary>
	public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		#region Public Methods

		/// <summary>
		/// Keeps the caller's options and source file system and only adds the default
		/// OnUploadCompleted callback and a null user state. It then forwards to the overload that
		/// takes both options and a callback.
		/// </summary>
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, OnUploadCompleted, null);
		}
		/// <summary>
		/// Passes an empty string as the remote directory and true for recursive. The call goes
		/// through the recursive-flag overload, which turns these into a TransferOptions object.
		/// </summary>
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, "", true, callback, userState);
		}
		/// <summary>
		/// Adds only the default completion callback and keeps the caller's user state, so the
		/// result still carries that state.
		/// </summary>
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, object userState)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, OnUploadCompleted, userState);
		}
		/// <summary>
		/// Shortest overload for a caller-supplied source file system: empty remote path, recursion
		/// on, default callback, no user state.
		/// </summary>
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, OnUploadCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, true, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, object userState)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, OnUploadCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath)
		{
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, OnUploadCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, "", true, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, OnUploadCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath)
		{
			return UploadAsync(localFileOrDirectoryPath, OnUploadCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// For example, recursive false gives RecursionMode.NonRecursive, a null
			// SearchCondition, FileExistsResolveAction.Overwrite and SymlinksResolveAction.Copy.
			// The two true arguments are passed as they stand.
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, (SearchCondition)null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Copy);
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, options, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, object userState)
		{
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, recursive, OnUploadCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
		{
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, remoteDirectoryPath, recursive, OnUploadCompleted, null);
		}
		/// <summary>
		/// Leaves out the remote directory and passes an empty string in its place, but keeps the
		/// caller's recursion choice.
		/// </summary>
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive, object userState)
		{
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, OnUploadCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string localFileOrDirectoryPath, bool recursive)
		{
			return UploadAsync(sourceFileSystem, localFileOrDirectoryPath, "", recursive, OnUploadCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// Each call creates its own DiskFileSystem instance. No local file system object is
			// shared between concurrent uploads.
			FileSystem localFileSystem = new DiskFileSystem();

			#region Error checking

			// Validation runs before the path is split and before the task is started. Bad
			// arguments are therefore reported from this call and not inside the returned task.
			// The string names the parameter being checked.
			CheckTransferParameters(localFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath", remoteDirectoryPath, options, 0);

			#endregion

			string localDirectoryPath,
				localNameFilter;
			// Both localDirectoryPath and localNameFilter are out values of this call. The name
			// filter is what decides whether the transfer is narrowed to matching names.
			FileSystemPath.GetDirectoryFileAsNameFilter(localFileOrDirectoryPath, localFileSystem.DirectorySeparators, out localDirectoryPath, out localNameFilter);
			// An empty or null filter becomes null, so the whole directory is the source. A filter
			// of "a.txt" becomes the one-element array { "a.txt" }.
			object[] processCompletedData = string.IsNullOrEmpty(localNameFilter) ? null : new object[] { localNameFilter };
			// The third array slot here carries the name-filter array. In the UploadFilesAsync
			// core methods that same slot carries the list of files. Keep the slot order in step
			// with those calls, because all of them feed the same TransferCore.
			return AsyncHelper.CallAsync<FileSystemTransferStatistics>(this, callback, userState, FileSystem.TransferCore, 0, new object[] { localFileSystem, localDirectoryPath, processCompletedData, this, remoteDirectoryPath, options });
		}
		/// <summary>
		/// Adds the default OnUploadCompleted callback to a local upload that has explicit options.
		/// </summary>
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options, OnUploadCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options, OnUploadCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, true, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, OnUploadCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, OnUploadCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, (SearchCondition)null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.Copy);
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, options, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive, OnUploadCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive)
		{
			return UploadAsync(localFileOrDirectoryPath, remoteDirectoryPath, recursive, OnUploadCompleted, null);
		}
		/// <summary>
		/// The empty string stands for the remote directory, so only the local path and recursion
		/// choice come from the caller.
		/// </summary>
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, "", recursive, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive, object userState)
		{
			return UploadAsync(localFileOrDirectoryPath, recursive, OnUploadCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive)
		{
			return UploadAsync(localFileOrDirectoryPath, recursive, OnUploadCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, TransferOptions options, object userState)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options, OnUploadFilesCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, TransferOptions options)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options, OnUploadFilesCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			FileSystem localFileSystem = new DiskFileSystem();

			#region Error checking

			// This overload of CheckTransferParameters also receives the file list, so the list is
			// validated together with the directory before any work is queued.
			CheckTransferParameters(localFileSystem, localDirectoryPath, "localDirectoryPath", localFilesToTransfer, remoteDirectoryPath, options, 0);

			#endregion

			
			return AsyncHelper.CallAsync<FileSystemTransferStatistics>(this, callback, userState, FileSystem.TransferCore, 0, new object[] { localFileSystem, localDirectoryPath, localFilesToTransfer, this, remoteDirectoryPath, options });
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState)
		{
			return UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options)
		{
			return UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, null);
		}
		/// <summary>
		/// Wraps a SearchCondition in TransferOptions with Overwrite. The other option settings are
		/// left to that constructor.
		/// </summary>
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// Uses the two-argument constructor, unlike the six-argument one used by the
			// recursive-flag overloads.
			TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, SearchCondition searchCondition, object userState)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition, OnUploadFilesCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, SearchCondition searchCondition)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition, OnUploadFilesCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, string searchPattern, object userState)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern, OnUploadFilesCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, string searchPattern)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern, OnUploadFilesCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, object userState)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, OnUploadFilesCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, OnUploadFilesCompleted, null);
		}
		/// <summary>
		/// The only upload overloads here that let the caller choose both the file-exists and
		/// symlink actions while still building the options from a recursive flag.
		/// </summary>
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, (SearchCondition)null, fileExistsResolveAction, symlinksResolveAction);
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object userState)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, OnUploadFilesCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction)
		{
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, OnUploadFilesCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return UploadFilesAsync((string)null, localFilesToTransfer, remoteDirectoryPath, options, callback, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState)
		{
			return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options)
		{
			return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, null);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{

			#region Error checking

			// The parameter name reported on failure is "sourceDirectoryPath", matching this
			// overload's argument, not the local-disk name.
			CheckTransferParameters(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToTransfer, remoteDirectoryPath, options, 0);

			#endregion

			
			return AsyncHelper.CallAsync<FileSystemTransferStatistics>(this, callback, userState, FileSystem.TransferCore, 0, new object[] { sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, this, remoteDirectoryPath, options });
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState)
		{
			return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options)
		{
			return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, OnUploadFilesCompleted, null);
		}
		/// <summary>
		/// Download overloads reverse the roles: the remote directory comes first and the local
		/// directory is the target. All of them end in the overload taking a remote directory and a
		/// file list.
		/// </summary>
		public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// The cast to IEnumerable picks the overload whose second parameter is a file list,
			// and passes null so no explicit list is given.
			return DownloadFilesAsync(remoteDirectoryPath, (IEnumerable)null, localDirectoryPath, options, callback, userState);
		}
		public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options, object userState)
		{
			// Adds the default OnDownloadFilesCompleted callback and keeps the caller's user
			// state.
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, options, OnDownloadFilesCompleted, userState);
		}
		public Task<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options)
		{
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, options, OnDownloadFilesCompleted, null);
		}
		/// <summary>
		/// For a list of remote files with no base directory. The cast makes null bind to the
		/// string remoteDirectoryPath parameter.
		/// </summary>
		public Task<FileSystemTransferStatistics> DownloadFilesAsync(IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return DownloadFilesAsync((string)null, remoteFilesToTransfer, localDirectoryPath, options, callback, userState);
		}
		public Task<FileSystemTransferStatistics> DownloadFilesAsync(IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, object userState)
		{
			return DownloadFilesAsync(remoteFilesToTransfer, localDirectoryPath, options, OnDownloadFilesCompleted, userState);
		}
		#endregion
	}
}
