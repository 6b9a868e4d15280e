using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using ComponentPro.IO;
namespace ComponentPro.Net {
	// Ftp is itself a FileSystem. Every upload passes this as the destination of FileSystem.Copy,
	// and every download passes it as the source. The overloads below only fill in defaults and
	// funnel into those calls.
	[System.ComponentModel.ToolboxItem(true)]
	[System.ComponentModel.Description("Ftp allows you to transfer files and directories directly from your application using FTP/SSL.")]
	[ToolboxBitmap(typeof(Ftp), "Ftp.bmp")]
	#region Class Ftp
	public partial class Ftp : FileSystem, IRemoteFileSystem {
		#region Upload
		/// <summary>
		/// Uploads files and/or directories from the local file system to the remote file system, using the specified options.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory containing the files and directories to upload.</param>
		/// <param name="localFilesToTransfer">List of local files from the specified directory which are to upload. Each element in the list must represent a file name relative to the specified directory. Relative path start with path separator is relative to the root directory of the specified directory. If you pass a null list the search will be by <see cref="ComponentPro.IO.TransferOptions.Condition"/>.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="options">Specifies options for the copy operation.</param>
		/// <param name="threads">Maximum number of threads to be used for uploading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, System.Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads){
			// The source is always a new DiskFileSystem, so this overload reads local disk paths
			// only. To upload from another store, use the overload that takes a FileSystem.
			FileSystem sourceFileSystem = new DiskFileSystem();
			// The parameter name is passed in so that a path exception names "localDirectoryPath"
			// here and "sourceDirectoryPath" in the other overload. Arguments are checked before
			// any transfer work starts.
			CheckUploadFilesArgs(sourceFileSystem, localDirectoryPath, "localDirectoryPath", localFilesToTransfer, remoteDirectoryPath, options, threads);
			return Copy(sourceFileSystem, localDirectoryPath, localFilesToTransfer, this, remoteDirectoryPath, options, threads, waitForThreads, AsyncOperation);
		}
		/// <summary>
		/// Uploads files and/or directories from the specified file system to the remote file system, using the specified options.
		/// </summary>
		/// <param name="sourceFileSystem">The file system from which to upload the files and directories.</param>
		/// <param name="sourceDirectoryPath">The directory path on the source file system containing the files and directories to upload.</param>
		/// <param name="sourceFilesToTransfer">List of files from the specified directory which are to upload. Each element in the list must represent a file name relative to the specified directory. Relative path start with path separator is relative to the root directory of the specified directory. If you pass a null list the search will be by <see cref="ComponentPro.IO.TransferOptions.Condition"/>.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="options">Specifies options for the copy operation.</param>
		/// <param name="threads">Maximum number of threads to be used for uploading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(ComponentPro.IO.FileSystem sourceFileSystem, string sourceDirectoryPath, System.Collections.IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads){
			// The caller supplies the source file system; it is null-checked here before its own
			// path check runs.
			CheckUploadFilesArgs(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToTransfer, remoteDirectoryPath, options, threads);
			return Copy(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, this, remoteDirectoryPath, options, threads, waitForThreads, AsyncOperation);
		}
		/// <summary>
		/// Uploads files and/or directories from the specified file system to the remote file system, using the specified options.
		/// </summary>
		/// <param name="sourceFileSystem">The file system from which to upload the files and directories.</param>
		/// <param name="sourceDirectoryPath">The directory path on the source file system containing the files and directories to upload.</param>
		/// <param name="sourceFilesToTransfer">List of files from the specified directory which are to upload. Each element in the list must represent a file name relative to the specified directory. If you pass a null list the search will be by <see cref="ComponentPro.IO.TransferOptions.Condition"/>.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="options">Specifies options for the copy operation.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(ComponentPro.IO.FileSystem sourceFileSystem, string sourceDirectoryPath, System.Collections.IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options){
			// Zero threads makes the transfer synchronous on the calling thread, and
			// waitForThreads is passed as false.
			return UploadFiles(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, 0, false);
		}
		/// <summary>
		/// Uploads files and/or directories from local file system to the remote file system, using the specified options.
		/// </summary>
		/// <param name="localFilesToTransfer">List of local files which are to upload. Each element in the list must represent a full path on the local file system.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="options">Specifies options for the copy operation.</param>
		/// <param name="threads">Maximum number of threads to be used for uploading files. Use zero to denote synchronous transfer which uses UI thread.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. If false, new threads are created whenever needed.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(System.Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads){
			// A null directory makes each list entry a full local path. CheckUploadFilesArgs then
			// requires the list itself to be non-null.
			return UploadFiles((string)null, localFilesToTransfer, remoteDirectoryPath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Uploads all files from the specified local directory to the remote file system, using the specified options.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory containing the files and directories to upload.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="options">Specifies options for the copy operation.</param>
		/// <param name="threads">Maximum number of threads to be used for uploading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads){
			// A null list names no entries, so the options' search condition picks what is
			// uploaded from the directory.
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, threads, waitForThreads);
		}
		/// <summary>
		/// Uploads all files from the specified local directory to the remote file system.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory containing the files and directories to upload.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="threads">Maximum number of threads to be used for uploading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, int threads, bool waitForThreads){
			// Defaults are no search pattern, and existing remote files are overwritten.
			ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(null, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, threads, waitForThreads);
		}
		/// <summary>
		/// Uploads files and/or directories from the specified local directory to the remote file system, using the specified options.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory containing the files and directories to upload.</param>
		/// <param name="localFilesToTransfer">List of local files from the specified directory which are to upload. Each element in the list must represent a file name relative to the specified directory. Relative path start with path separator is relative to the root directory of the specified directory. If you pass a null list the search will be by <see cref="ComponentPro.IO.TransferOptions.Condition"/>.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="options">Specifies options for the copy operation.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, System.Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options){
			// Synchronous: zero threads and no waiting for threads.
			return UploadFiles(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options, 0, false);
		}
		/// <summary>
		/// Uploads files and/or directories from local file system to the remote file system, using the specified options.
		/// </summary>
		/// <param name="localFilesToTransfer">List of local files which are to upload. Each element in the list must represent a full path on the local file system. If you pass a null list the search will be by <see cref="ComponentPro.IO.TransferOptions.Condition"/>.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="options">Specifies options for the copy operation.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(System.Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options){
			// As above, a null directory turns the entries into full local paths, and this list
			// must not be null.
			return UploadFiles((string)null, localFilesToTransfer, remoteDirectoryPath, options, 0, false);
		}
		/// <summary>
		/// Uploads all files from the specified local directory to the remote file system, using the specified options.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory containing the files and directories to upload.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="options">Specifies options for the copy operation.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options){
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}
		/// <summary>
		/// Uploads all files from the specified local directory which match the specified search pattern to the remote file system.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory containing the files and directories to upload.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="searchPattern">The search string to match against the names of local files and directories.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, string searchPattern){
			// With no file list, the search pattern alone decides which entries in the directory
			// are uploaded. Existing remote files are overwritten.
			ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}
		/// <summary>
		/// Uploads all files from the specified local directory which match the specified condition to the remote file system.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory containing the files and directories to upload.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="searchCondition">The search condition which the files and directories has to meet.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.SearchCondition searchCondition){
			// With no file list, the condition alone decides which entries are uploaded. Existing
			// remote files are overwritten.
			ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}
		/// <summary>
		/// Uploads all files from the specified local directory to the remote file system, using the specified file exists and symlinks resolve actions.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory containing the files and directories to upload.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <param name="recursive">Determines whether to include existing subdirectories in the transfer.</param>
		/// <param name="fileExistsResolveAction">The action for handling the exists of already existing remote files.</param>
		/// <param name="symlinksResolveAction">The action for handling the resolution of the symbolic links.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction){
			// Only recursion and the two resolve actions come from the caller; the other
			// constructor values are fixed. The transfer runs synchronously.
			ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive?RecursionMode.Recursive:RecursionMode.NonRecursive, true, null, fileExistsResolveAction, symlinksResolveAction);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}
		/// <summary>
		/// Uploads all files from the specified local directory to the remote file system.
		/// </summary>
		/// <param name="localDirectoryPath">The local directory containing the files and directories to upload.</param>
		/// <param name="remoteDirectoryPath">The directory path on the remote file system to upload the files and directories into.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath){
			// Same defaults as the threaded overload, but run synchronously with zero threads.
			ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(null, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}
		/// <summary>
		/// Occurs after a UploadFilesAsync call has been completed.
		/// </summary>
		[System.ComponentModel.Description("Occurs after a UploadFilesAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadFilesCompleted;

		/// <summary>
		/// Raises the <see cref="UploadFilesCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object which raised the event.</param>
		/// <param name="e">The event data.</param>
		protected virtual void OnUploadFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
			// The delegate is copied to a local first. A handler removed on another thread between
			// the null test and the call then cannot cause a NullReferenceException.
			var handler = UploadFilesCompleted;
			if (handler != null) handler(sender, e);
		}
		/// <summary>
		/// Occurs after a UploadAsync call has been completed.
		/// </summary>
		[System.ComponentModel.Description("Occurs after a UploadAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadCompleted;

		/// <summary>
		/// Raises the <see cref="UploadCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object which raised the event.</param>
		/// <param name="e">The event data.</param>
		protected virtual void OnUploadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
			// Copied to a local for the same reason as OnUploadFilesCompleted.
			var handler = UploadCompleted;
			if (handler != null) handler(sender, e);
		}
		/// <summary>
		///  Uploads a file or a directory from the local file system to the remote file system.
		/// </summary>
		/// <param name="localFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath){
			// The defaults chain from here: empty remote directory, then recursive true, then
			// threads 0 with overwrite and symbolic links copied as links. A one-argument upload
			// is therefore recursive, overwriting and synchronous.
			return Upload(localFileOrDirectoryPath, "");
		}

		/// <summary>
		///  Uploads a file or a directory from the local file system to the remote file system.
		/// </summary>
		/// <param name="localFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="recursive">If true, all directories and subdirectories will be uploaded recursively.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, bool recursive){
			return Upload(localFileOrDirectoryPath, "", recursive);
		}

		/// <summary>
		/// Uploads a file or a directory from the local file system to the remote file system.
		/// </summary>
		/// <param name="localFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath){
			// When recursion is not specified it defaults to true.
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, true);
		}
		/// <summary>
		/// Uploads a file or a directory from the local file system to the remote file system.
		/// </summary>
		/// <param name="localFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <param name="recursive">If true, all directories and subdirectories will be uploaded recursively.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive){
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, recursive, 0, false);
		}
		/// <summary>
		/// Uploads a file or a directory from the local file system to the remote file system, using the specified transfer options.
		/// </summary>
		/// <param name="localFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <param name="options">The options that will be used during the transfer.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options){
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, options, 0, false);
		}

		/// <summary>
		///  Uploads a file or a directory from the specified file system to the remote file system.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to upload the file or directory.</param>
		/// <param name="sourceFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath){
			// The defaults match the local one-argument Upload: empty remote directory, then
			// recursive, overwriting and synchronous.
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, "");
		}

		/// <summary>
		///  Uploads a file or a directory from the specified file system to the remote file system.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to upload the file or directory.</param>
		/// <param name="sourceFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="recursive">If true, all directories and subdirectories will be uploaded recursively.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive){
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, "", recursive);
		}

		/// <summary>
		/// Uploads a file or a directory from the specified file system to the remote file system.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to upload the file or directory.</param>
		/// <param name="sourceFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath){
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, true);
		}
		/// <summary>
		/// Uploads a file or a directory from the specified file system to the remote file system.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to upload the file or directory.</param>
		/// <param name="sourceFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <param name="recursive">If true, all directories and subdirectories will be uploaded recursively.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, bool recursive){
			// Existing remote files are overwritten and symbolic links are copied as symbolic
			// links. Only recursion comes from the caller.
			ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive?RecursionMode.Recursive:RecursionMode.NonRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.CopyAsSymlinks);
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options);
		}
		/// <summary>
		/// Uploads a file or a directory from the specified file system to the remote file system, using the specified transfer options.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to upload the file or directory.</param>
		/// <param name="sourceFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <param name="options">The options that will be used during the transfer.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options){
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, 0, false);
		}
		/// <summary>
		///  Uploads a file or a directory from the local file system to the remote file system.
		/// </summary>
		/// <param name="localFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="recursive">If true, all directories and subdirectories will be uploaded recursively.</param>
		/// <param name="threads">Maximum number of threads to be used for uploading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, bool recursive, int threads, bool waitForThreads){
			return Upload(localFileOrDirectoryPath, "", recursive, threads, waitForThreads);
		}

		/// <summary>
		/// Uploads a file or a directory from the local file system to the remote file system.
		/// </summary>
		/// <param name="localFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <param name="recursive">If true, all directories and subdirectories will be uploaded recursively.</param>
		/// <param name="threads">Maximum number of threads to be used for uploading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, int threads, bool waitForThreads){
			// Same fixed options as the single-threaded overloads, but the thread settings are
			// passed through.
			ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive?RecursionMode.Recursive:RecursionMode.NonRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.CopyAsSymlinks);
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, options, threads, waitForThreads);
		}
		/// <summary>
		/// Uploads a file or a directory from the local file system to the remote file system, using the specified transfer options.
		/// </summary>
		/// <param name="localFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <param name="options">The options that will be used during the transfer.</param>
		/// <param name="threads">Maximum number of threads to be used for uploading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
			FileSystem sourceFileSystem = new DiskFileSystem();
			CheckUploadArgs(sourceFileSystem, localFileOrDirectoryPath, "localFileOrDirectoryPath", remoteDirectoryPath, options, threads);
			string directoryPath, fileName;
			// The path is split into its parent directory and last name, so Copy gets a directory
			// plus a one-entry list. For a path ending in "a.txt" the list is { "a.txt" }. When no
			// name comes back the list is null, and the options' condition decides what is taken
			// from the directory.
			FileSystemPath.SplitFilePath(localFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out directoryPath, out fileName);
			// A single name restricts the copy to that one entry. A null list leaves the choice to
			// the options.
			return Copy(sourceFileSystem, directoryPath, string.IsNullOrEmpty(fileName)?null:new string[] { fileName },
				this, remoteDirectoryPath, options, threads, waitForThreads, AsyncOperation);
		}
		/// <summary>
		/// Uploads a file or a directory from the specified file system to the remote file system.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to upload the file or directory.</param>
		/// <param name="sourceFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="recursive">If true, all directories and subdirectories will be uploaded recursively.</param>
		/// <param name="threads">Maximum number of threads to be used for uploading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive, int threads, bool waitForThreads) {
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, "", recursive, threads, waitForThreads);
		}
		/// <summary>
		/// Uploads a file or a directory from the specified file system to the remote file system.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to upload the file or directory.</param>
		/// <param name="sourceFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <param name="recursive">If true, all directories and subdirectories will be uploaded recursively.</param>
		/// <param name="threads">Maximum number of threads to be used for uploading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, int threads, bool waitForThreads) {
			ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive?RecursionMode.Recursive:RecursionMode.NonRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.CopyAsSymlinks);
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, threads, waitForThreads);
		}
		/// <summary>
		/// Uploads a file or a directory from the specified file system to the remote file system, using the specified transfer options.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to upload the file or directory.</param>
		/// <param name="sourceFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <param name="options">The options that will be used during the transfer.</param>
		/// <param name="threads">Maximum number of threads to be used for uploading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
			// The caller supplies the source file system here, unlike the local overload, which
			// creates its own.
			CheckUploadArgs(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath", remoteDirectoryPath, options, threads);
			string directoryPath, fileName;
			// The path is in the source file system's syntax, so that system's separators decide
			// where the last name starts.
			FileSystemPath.SplitFilePath(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out directoryPath, out fileName);
			return Copy(sourceFileSystem, directoryPath, string.IsNullOrEmpty(fileName) ? null : new string[] { fileName },
				this, remoteDirectoryPath, options, threads, waitForThreads, AsyncOperation);
		}
		/// <summary>
		/// Asynchronously uploads a file or a directory from the specified file system to the remote file system, using the specified transfer options.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to upload the file or directory.</param>
		/// <param name="sourceFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <param name="options">The options that will be used during the transfer.</param>
		/// <param name="callback">The method to be called when the operation completes.</param>
		/// <param name="userState">A user-defined object that is passed to the callback.</param>
		/// <returns>The task representing the transfer.</returns>
		public System.Threading.Tasks.Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
			// Validation runs on the calling thread before the task is started, so a bad argument
			// throws from this call rather than reaching the callback. Threads is fixed at 0
			// because this overload takes no thread count, and 0 always passes the range check.
			CheckUploadArgs(sourceFileSystem, sourceFileOrDirectoryPath, "sourceFileOrDirectoryPath", remoteDirectoryPath, options, 0);
			string directoryPath, fileName;
			FileSystemPath.SplitFilePath(sourceFileOrDirectoryPath, sourceFileSystem.DirectorySeparators, out directoryPath, out fileName);
			// The argument array is positional and must keep the order FileSystem.CopyAsyncMethod
			// reads: source file system, source directory, name list, destination, remote
			// directory, options. The name list here is an object array, not the string array the
			// synchronous overloads build.
			return AsyncTaskHelper.StartTask<FileSystemTransferStatistics>(this, callback, userState, new AsyncMethodHandler(FileSystem.CopyAsyncMethod), 0,
				new object[] { sourceFileSystem, directoryPath, string.IsNullOrEmpty(fileName) ? null : new object[] { fileName }, this, remoteDirectoryPath, options });
		}
		/// <summary>
		/// Asynchronously uploads a file or a directory from the specified file system to the remote file system, using the specified transfer options. The <see cref="UploadCompleted"/> event is raised when the operation completes.
		/// </summary>
		/// <param name="sourceFileSystem">The source file system from which to upload the file or directory.</param>
		/// <param name="sourceFileOrDirectoryPath">The path of the file or directory to upload.</param>
		/// <param name="remoteDirectoryPath">The destination directory.</param>
		/// <param name="options">The options that will be used during the transfer.</param>
		/// <param name="userState">A user-defined object that is passed to the event.</param>
		/// <returns>The task representing the transfer.</returns>
		public System.Threading.Tasks.Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, object userState) {
			// Passing OnUploadCompleted as the callback is what raises UploadCompleted. An
			// override of that method that skips the base call therefore suppresses the event.
			return UploadAsync(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), userState);
		}
		/// <summary>
		/// The null test on sourceFileSystem has to come before sourceFileSystem.CheckPath, or a
		/// null source would fail inside that call instead. The source path is checked by the
		/// source file system's rules and the remote path by this instance's. Zero threads is
		/// accepted and means a synchronous transfer; only negative counts are rejected.
		/// </summary>
		private void CheckUploadArgs(FileSystem sourceFileSystem, string path, string pathArgName, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads) {
			if (sourceFileSystem == null) {
				throw new System.ArgumentNullException("sourceFileSystem");
			}
			sourceFileSystem.CheckPath(path, pathArgName);
			CheckPath(remoteDirectoryPath, "remoteDirectoryPath");
			if (options == null) {
				throw new System.ArgumentNullException("options");
			}
			if (threads < 0) {
				throw new System.ArgumentOutOfRangeException("threads", threads, "Argument is out of range of valid values.");
			}
		}

		/// <summary>
		/// These checks match CheckUploadArgs, except the directory may be null when a file list is
		/// supplied.
		/// </summary>
		private void CheckUploadFilesArgs(FileSystem sourceFileSystem, string localDirectoryPath, string localDirectoryPathArgName, IEnumerable localFilesToTransfer, string remoteDirectoryPath, ComponentPro.IO.TransferOptions options, int threads) {
			if (sourceFileSystem == null) {
				throw new System.ArgumentNullException("sourceFileSystem");
			}
			// A null directory is allowed only when a file list is given, and the list entries are
			// then full paths. The entries themselves are not path-checked here. When both are
			// null there is nothing to select, so ArgumentException is thrown.
			if (localDirectoryPath != null)
				sourceFileSystem.CheckPath(localDirectoryPath, localDirectoryPathArgName);
			else if (localFilesToTransfer == null) {
				throw new System.ArgumentException("No directory path or files specified to upload.");
			}
			CheckPath(remoteDirectoryPath, "remoteDirectoryPath");
			if (options == null) {
				throw new System.ArgumentNullException("options");
			}
			if (threads < 0) {
				throw new System.ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
			}
		}
		#endregion
		#region Copy
		#region Download
		/// <summary>
		/// Downloads a file or a directory from the remote file system to the specified directory on the destination file system.
		/// </summary>
		/// <param name="remoteFileOrDirectoryPath">The path of the remote file or directory to download.</param>
		/// <param name="destinationFileSystem">The destination file system used for the downloaded files.</param>
		/// <param name="destinationDirectoryPath">The destination directory path in <paramref name="destinationFileSystem"/> to download the files and directories into.</param>
		/// <param name="recursive">If true, all directories and subdirectories will be downloaded recursively.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive) {
			// Download defaults mirror Upload: existing destination files are overwritten,
			// symbolic links are copied as links, and the transfer is synchronous.
			ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.CopyAsSymlinks);
			return Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options);
		}
		/// <summary>
		/// Downloads a file or a directory from the remote file system to the specified directory on the destination file system, using the specified transfer options.
		/// </summary>
		/// <param name="remoteFileOrDirectoryPath">The path of the remote file or directory to download.</param>
		/// <param name="destinationFileSystem">The destination file system used for the downloaded files.</param>
		/// <param name="destinationDirectoryPath">The destination directory path in <paramref name="destinationFileSystem"/> to download the files and directories into.</param>
		/// <param name="options">The options that will be used during the transfer.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, ComponentPro.IO.TransferOptions options) {
			return Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, 0, false);
		}
		/// <summary>
		/// Downloads a file or a directory from the remote file system to the specified local directory.
		/// </summary>
		/// <param name="remoteFileOrDirectoryPath">The path of the remote file or directory to download.</param>
		/// <param name="localDirectoryPath">The directory path on the local file system to download the files and directories into.</param>
		/// <param name="recursive">If true, all directories and subdirectories will be downloaded recursively.</param>
		/// <param name="threads">Maximum number of threads to be used for downloading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive, int threads, bool waitForThreads) {
			// Same fixed options as the other recursive Download overloads, with the caller's
			// thread settings kept.
			ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.CopyAsSymlinks);
			return Download(remoteFileOrDirectoryPath, localDirectoryPath, options, threads, waitForThreads);
		}
		/// <summary>
		/// Downloads a file or a directory from the remote file system to the specified local directory, using the specified options.
		/// </summary>
		/// <param name="remoteFileOrDirectoryPath">The path of the remote file or directory to download.</param>
		/// <param name="localDirectoryPath">The directory path on the local file system to download the files and directories into.</param>
		/// <param name="options">The options that will be used during the transfer.</param>
		/// <param name="threads">Maximum number of threads to be used for downloading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
			// The destination is always a new DiskFileSystem, so this overload writes to the local
			// disk only.
			FileSystem destinationFileSystem = new DiskFileSystem();
			CheckDownloadArgs(remoteFileOrDirectoryPath, destinationFileSystem, localDirectoryPath, "localDirectoryPath", options, threads);
			string directoryPath, fileName;
			// This path lives on the remote side, so this instance's separators are used, not the
			// destination's.
			FileSystemPath.SplitFilePath(remoteFileOrDirectoryPath, DirectorySeparators, out directoryPath, out fileName);
			return Copy(this, directoryPath, string.IsNullOrEmpty(fileName) ? null : new string[] { fileName },
				destinationFileSystem, localDirectoryPath, options, threads, waitForThreads, AsyncOperation);
		}
		/// <summary>
		/// This follows the same rules as CheckUploadArgs with the roles swapped. The remote path
		/// is checked by this instance and the destination path by the destination file system,
		/// which must be non-null before its CheckPath runs.
		/// </summary>
		private void CheckDownloadArgs(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, string destinationDirectoryPathArgName, ComponentPro.IO.TransferOptions options, int threads) {
			CheckPath(remoteFileOrDirectoryPath, "remoteFileOrDirectoryPath");
			if (destinationFileSystem == null) {
				throw new System.ArgumentNullException("destinationFileSystem");
			}
			destinationFileSystem.CheckPath(destinationDirectoryPath, destinationDirectoryPathArgName);
			if (options == null) {
				throw new System.ArgumentNullException("options");
			}
			if (threads < 0) {
				throw new System.ArgumentOutOfRangeException("threads", threads, "Argument is out of range of valid values.");
			}
		}
		/// <summary>
		/// Downloads a file or a directory from the remote file system to the specified directory on the destination file system.
		/// </summary>
		/// <param name="remoteFileOrDirectoryPath">The path of the remote file or directory to download.</param>
		/// <param name="destinationFileSystem">The destination file system used for the downloaded files.</param>
		/// <param name="destinationDirectoryPath">The destination directory path in <paramref name="destinationFileSystem"/> to download the files and directories into.</param>
		/// <param name="recursive">If true, all directories and subdirectories will be downloaded recursively.</param>
		/// <param name="threads">Maximum number of threads to be used for downloading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive, int threads, bool waitForThreads) {
			// Only recursion and the thread settings come from the caller; the other options are
			// fixed.
			ComponentPro.IO.TransferOptions options = new ComponentPro.IO.TransferOptions(true, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, null, FileExistsResolveAction.Overwrite, SymlinksResolveAction.CopyAsSymlinks);
			return Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads);
		}
		/// <summary>
		/// Downloads a file or a directory from the remote file system to the specified directory on the destination file system, using the specified options.
		/// </summary>
		/// <param name="remoteFileOrDirectoryPath">The path of the remote file or directory to download.</param>
		/// <param name="destinationFileSystem">The destination file system used for the downloaded files.</param>
		/// <param name="destinationDirectoryPath">The destination directory path in <paramref name="destinationFileSystem"/> to download the files and directories into.</param>
		/// <param name="options">The options that will be used during the transfer.</param>
		/// <param name="threads">Maximum number of threads to be used for downloading files. Use zero to denote synchronous transfer which uses UI thread. You can execute multiple threads to increase the speed; however, the speed is limited by your network connection speed and bandwidth, and also, adding too many threads may slow down your application on resource-limited systems. We recommend 4 threads as a typical maximum default. "Waiting" for "ready" threads is faster than "starting" new threads. Rule of thumb: increase threads and increase speed to a certain count; adding more than a certain number of threads will slow down transfer as threads are constantly being stopped and started. Specify your number of threads here.</param>
		/// <param name="waitForThreads">If true, threads are killed and reused. Overhead of starting is gone, but responsiveness is reduced. If FALSE, we recreate new threads whereever we need and we have better responsiveness, but overhead of always recreating. If you wait for threads and threads are being stopped by user -> fine. If you don't wait, active threads may stop before counting transfer as copied and may add some miscounted transfer files.</param>
		/// <returns>The statistics of the transfer.</returns>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, ComponentPro.IO.TransferOptions options, int threads, bool waitForThreads) {
			// The parameter name passed in lets a path exception name "destinationDirectoryPath"
			// here and "localDirectoryPath" in the local overload.
			CheckDownloadArgs(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, threads);
			string directoryPath, fileName;
			FileSystemPath.SplitFilePath(remoteFileOrDirectoryPath, DirectorySeparators, out directoryPath, out fileName);
			return Copy(this, directoryPath, string.IsNullOrEmpty(fileName) ? null : new string[] { fileName },
				destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, AsyncOperation);
		}
		/// <summary>
		/// Occurs after a DownloadFilesAsync call has been completed.
		/// </summary>
		[System.ComponentModel.Description("Occurs after a DownloadFilesAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadFilesCompleted;

		/// <summary>
		/// Raises the <see cref="DownloadFilesCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object which raised the event.</param>
		/// <param name="e">The event data.</param>
		protected virtual void OnDownloadFilesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
			// Copied to a local so that a concurrent unsubscribe cannot null the field between the
			// test and the call.
			var handler = DownloadFilesCompleted;
			if (handler != null) handler(sender, e);
		}
		/// <summary>
		/// Occurs after a DownloadAsync call has been completed.
		/// </summary>
		[System.ComponentModel.Description("Occurs after a DownloadAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadCompleted;

		/// <summary>
		/// Raises the <see cref="DownloadCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object which raised the event.</param>
		/// <param name="e">The event data.</param>
		protected virtual void OnDownloadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e) {
			// Copied to a local so that a concurrent unsubscribe cannot null the field between the
			// test and the call.
			var handler = DownloadCompleted;
			if (handler != null) handler(sender, e);
		}
		#endregion
		#endregion
	}
	#endregion
}
