using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using ComponentPro.Net;
using ComponentPro.IO;
using Android.OS;
using Environment = System.Environment;

namespace ComponentPro.Net {
	#region FTP Component

	public partial class Ftp: FileSystem {

		#region Events

		[Description("Occurs when an asynchronous ListRawNameAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string[]> ListRawNameCompleted {
			// Subscribing is lock-free. Delegate.Combine builds a new delegate, and
			// CompareExchange publishes it only if aq still holds the value read at the start of
			// this pass. If another thread changed aq in between, the loop retries with the newer
			// value, so no concurrent subscription is lost.
			add {
				ExtendedAsyncCompletedEventHandler<string[]> current = aq;
				ExtendedAsyncCompletedEventHandler<string[]> previous;
				do {
					previous = current;
					ExtendedAsyncCompletedEventHandler<string[]> combined = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref aq, combined, previous);
				} while (current != previous);
			}
			// Unsubscribing uses the same compare-and-retry loop. Delegate.Remove returns its
			// first argument unchanged when the handler is not in the list. Removing the last
			// handler leaves aq null.
			remove {
				ExtendedAsyncCompletedEventHandler<string[]> current = aq;
				ExtendedAsyncCompletedEventHandler<string[]> previous;
				do {
					previous = current;
					ExtendedAsyncCompletedEventHandler<string[]> reduced = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref aq, reduced, previous);
				} while (current != previous);
			}
		}

		protected virtual void OnListRawNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string[]> e) {
			// The field is copied to a local first. A concurrent remove of the last handler can
			// then not turn the null check and the call into a call on null.
			ExtendedAsyncCompletedEventHandler<string[]> handler = aq;
			if (handler != null) {
				handler(sender, e);
			}
		}


		#endregion // Events

		public Task<string[]> ListRawNameAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState) {
			// All other ListRawNameAsync overloads end here. The arguments travel as an object
			// array in the order path, searchCondition. Null is passed through for either when an
			// overload omits it.
			return c_RU.c_WHA<string[]>(this, callback, userState, new c_NA(c_LHA), 0, new object[] { path, searchCondition });
		}
		public Task<string[]> ListRawNameAsync(string path, SearchCondition searchCondition, object userState) {
			// Without an explicit callback, completion goes to OnListRawNameCompleted, which
			// raises ListRawNameCompleted.
			return ListRawNameAsync(path, searchCondition, OnListRawNameCompleted, userState);
		}
		public Task<string[]> ListRawNameAsync(string path, SearchCondition searchCondition) {
			return ListRawNameAsync(path, searchCondition, OnListRawNameCompleted, null);
		}
		/// <summary>
		/// Without a path, both path and search condition go down as null.
		/// </summary>
		public Task<string[]> ListRawNameAsync(ExtendedAsyncCompletedEventHandler<string[]> callback, object userState) {
			return ListRawNameAsync(null, null, callback, userState);
		}
		public Task<string[]> ListRawNameAsync(object userState) {
			return ListRawNameAsync(OnListRawNameCompleted, userState);
		}
		public Task<string[]> ListRawNameAsync() {
			return ListRawNameAsync(OnListRawNameCompleted, null);
		}
		public Task<string[]> ListRawNameAsync(string path, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState) {
			return ListRawNameAsync(path, null, callback, userState);
		}
		public Task<string[]> ListRawNameAsync(string path, object userState) {
			return ListRawNameAsync(path, OnListRawNameCompleted, userState);
		}
		public Task<string[]> ListRawNameAsync(string path) {
			return ListRawNameAsync(path, OnListRawNameCompleted, null);
		}

		#region Access Control, Keep Alive and Connection


		/// <summary>
		/// The setter stores the array reference as given, without copying it. Later changes the
		/// caller makes to its elements are therefore seen. Null is accepted.
		/// </summary>
		public SearchCondition[] AsciiFileSearchConditions {
			get { return c_K2E; }
			set { c_K2E = value; }
		}

		[DefaultValue(0), Category("Behavior")]
		[Description("This value is used to synchronize the CreationTime and/or LastWriteTime of files after a transfer.")]
		public TimeSpan ServerTimeZoneOffset {
			get { return c_MDF; }
			set { c_MDF = value; }
		}

		/// <summary>
		/// Indicates whether to disable getting information of the source file before transferring.
		/// Default value is false, always gets information of the source file to transfer.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false), Description("Indicates whether to disable getting information of the source file before transferring. " +
			 "Default value is false, always gets information of the source file to transfer.")]
		public bool DontGetFileInfoBeforeTransferring {
			get { return c_C2E; }
			set { c_C2E = value; }
		}

		/// <summary>
		/// Gets or sets the maximum number of retries for reconnection.
		/// </summary>
		[DefaultValue(0), Description("Specifies the maximum number of retries for reconnection. Set to 0 to disable this feature."), Category("Reconnection")]
		public int ReconnectionMaxRetries {
			get {
				return c_S2E;
			}
			set {
				// The accepted range is 0 to 100 inclusive. The attribute describes 0 as turning
				// reconnection off.
				if (value < 0 || value > 100) {
					throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
				}
				c_S2E = value;
			}
		}

		/// <summary>
		/// Gets or sets the delay in milliseconds between failed login attempts for reconnection.
		/// </summary>
		[DefaultValue(5000), Description("Specifies the delay in milliseconds between failed login attempts for reconnection."), Category("Reconnection")]
		public int ReconnectionFailureDelay {
			get {
				return c_T2E;
			}
			set {
				// Negative delays are rejected. Any non-negative int is stored.
				if (value < 0 || value > int.MaxValue) {
					throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
				}
				c_T2E = value;
			}
		}

		/// <summary>
		/// Updates the timeout counter.
		/// </summary>
		internal void c_WUE() {
			// Environment.TickCount counts milliseconds since system start and wraps to
			// int.MinValue after about 24.9 days. Elapsed time from this stamp stays correct
			// across the wrap only when it is computed by subtraction, such as
			// unchecked(Environment.TickCount - c_LDF). A direct greater-than comparison does not.
			c_LDF = Environment.TickCount;
		}


		#endregion // Access Control, Keep Alive and Connection

		#region DownloadFiles


		// Argument validation for DownloadFiles. Validates remote directory path and remote files. Then validates the rest of arguments.
		void ValidateDownloadFilesArguments(string remoteDirectoryPath, System.Collections.IEnumerable remoteFiles, FileSystem destinationFileSystem, string destinationPath, string destinationParamName, TransferOptions options, int threads) {
			// A null directory path is accepted only together with a file list. A non-null path is
			// always checked by c_TDA, even when a file list is also given. An empty string is not
			// null, so it goes to c_TDA rather than to the file-list check.
			if (remoteDirectoryPath == null) { // Files to transfer are specified. The remote path is ignored.
				if (remoteFiles == null) {
					throw new ArgumentException("No directory path or files specified to download.");
				}
			} else {
				c_TDA(remoteDirectoryPath, "remoteDirectoryPath");
			}
			if (destinationFileSystem == null) {
				throw new ArgumentNullException("destinationFileSystem");
			}
			// The destination path is checked by the destination file system's own c_TDA, so that
			// file system's path rules apply. The parameter name is passed so the exception names
			// the caller's parameter: destinationDirectoryPath or localDirectoryPath.
			destinationFileSystem.c_TDA(destinationPath, destinationParamName);
			if (options == null) {
				throw new ArgumentNullException("options");
			}
			// Zero threads passes validation. Every overload that takes no threads argument passes
			// 0 and waitForThreads false.
			if (threads < 0) {
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
			}
		}

		// Validation for FileSystem.DownloadFiles and transfers files using that method.

		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, System.Collections.IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
			// All arguments are validated before the transfer starts, so a bad argument throws
			// before any file is touched.
			ValidateDownloadFilesArguments(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, threads);
			return c_THA(this, remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, c_FAA);
		}

		// Validation for FileSystem.DownloadFiles and transfers files using that method.

		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
			// A new DiskFileSystem is created on each call to stand for the local side. The path
			// is validated against it like any other destination.
			FileSystem disk = new DiskFileSystem();
			ValidateDownloadFilesArguments(remoteDirectoryPath, remoteFilesToTransfer, disk, localDirectoryPath, "localDirectoryPath", options, threads);
			return c_THA(this, remoteDirectoryPath, remoteFilesToTransfer, disk, localDirectoryPath, options, threads, waitForThreads, c_FAA);
		}

		#region remoteFilesToTransfer

		public FileSystemTransferStatistics DownloadFiles(IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
			// The directory path is passed as null, so remoteFilesToTransfer must not be null, or
			// validation throws ArgumentException.
			return DownloadFiles(null, remoteFilesToTransfer, localDirectoryPath, options, threads, waitForThreads);
		}

		#endregion // remoteFilesToTransfer

		#region remoteDirectoryPath, destinationDirectoryPath

		/// <summary>
		/// Downloads All Files in remoteDirectoryPath Directory to localDirectoryPath Directory on local drive.
		/// </summary>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, threads, waitForThreads);
		}

		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, int threads, bool waitForThreads) {
			// The options use no search condition and replace existing destination files.
			var options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, threads, waitForThreads);
		}

		#endregion // remoteDirectoryPath, destinationDirectoryPath

		#region remoteFilesToTransfer, destinationDirectoryPath

		/// <summary>
		/// Downloads a set of files to a local directory.
		/// </summary>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options) {
			// The single-threaded form passes 0 threads and does not wait for threads.
			return DownloadFiles(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Downloads a set of files to a local directory.
		/// </summary>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options) {
			// The single-threaded form passes 0 threads and does not wait for threads.
			return DownloadFiles(remoteDirectoryPath, remoteFilesToTransfer, localDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Downloads a set of files to a local directory.
		/// </summary>
		public FileSystemTransferStatistics DownloadFiles(IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options) {
			return DownloadFiles(null, remoteFilesToTransfer, localDirectoryPath, options, 0, false);
		}

		#endregion // remoteFilesToTransfer, destinationDirectoryPath

		#region remoteDirectoryPath, destinationDirectoryPath

		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options) {
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
		}

		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction) {
			// Only the recursion depth depends on a caller argument here. The overwrite and link
			// handling come straight from the caller's resolve actions.
			var options = new TransferOptions(true, recursive ? RecursionMode.AllDirectories : RecursionMode.None, true, null,
				fileExistsResolveAction, symlinksResolveAction);
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
		}

		#endregion // remoteDirectoryPath, destinationDirectoryPath
		#region remoteDirectoryPath, localDirectoryPath

		/// <summary>
		/// Downloads all files that match the specified fileSearchPattern parameter to the destination local dir.
		/// This includes all sub dirs and its files and subdirs, recursively.
		/// </summary>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, string searchPattern) {
			// Files matching the pattern replace any existing destination files of the same name.
			var options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Downloads all files that match the specified fileSearchPattern parameter to the destination local dir.
		/// This includes all sub dirs and its files and subdirs, recursively.
		/// </summary>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath, SearchCondition searchCondition) {
			var options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Downloads all files in directory to a local directory.
		/// </summary>
		public FileSystemTransferStatistics DownloadFiles(string remoteDirectoryPath, string localDirectoryPath) {
			var options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
			return DownloadFiles(remoteDirectoryPath, null, localDirectoryPath, options, 0, false);
		}

		#endregion // remoteDirectoryPath, localDirectoryPath
		#region remoteFileOrDirectoryPath, localDirectoryPath

		/// <summary>
		/// Downloads file(s) to destination fileSystem.
		/// </summary>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath) {
			// This overload recurses into subdirectories by default.
			return Download(remoteFileOrDirectoryPath, localDirectoryPath, true);
		}

		/// <summary>
		/// Downloads file(s) to destination fileSystem.
		/// </summary>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive) {
			// Defaults: existing destination files are overwritten and links get
			// SymlinksResolveAction.Default. Only the recursion depth follows the flag.
			var options = new TransferOptions(true, recursive ? RecursionMode.AllDirectories : RecursionMode.None, true, null,
				FileExistsResolveAction.Overwrite, SymlinksResolveAction.Default);
			return Download(remoteFileOrDirectoryPath, localDirectoryPath, options);
		}

		/// <summary>
		/// Downloads file(s) to destination fileSystem.
		/// </summary>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, TransferOptions options) {
			return Download(remoteFileOrDirectoryPath, localDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Downloads file(s) to destination fileSystem.
		/// </summary>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath) {
			// This overload recurses into subdirectories by default.
			return Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, true);
		}

		/// <summary>
		/// Downloads file(s) to destination fileSystem.
		/// </summary>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive) {
			var options = new TransferOptions(true, recursive ? RecursionMode.AllDirectories : RecursionMode.None, true, null,
				FileExistsResolveAction.Overwrite, SymlinksResolveAction.Default);
			return Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options);
		}

		/// <summary>
		/// Downloads file(s) to destination fileSystem.
		/// </summary>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options) {
			return Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, 0, false);
		}

		#endregion
		#region remoteFileOrDirectoryPath, localDirectoryPath, threads

		/// <summary>
		/// Downloads file(s) to destination fileSystem.
		/// </summary>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, bool recursive, int threads, bool waitForThreads) {
			var options = new TransferOptions(true, recursive ? RecursionMode.AllDirectories : RecursionMode.None, true, null,
				FileExistsResolveAction.Overwrite, SymlinksResolveAction.Default);
			return Download(remoteFileOrDirectoryPath, localDirectoryPath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Downloads file(s) to destination fileSystem.
		/// </summary>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, string localDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
			FileSystem disk = new DiskFileSystem();
			// Validation runs before the split, so a rejected remote path throws before c_KAA sees
			// it.
			ValidateDownloadArguments(remoteFileOrDirectoryPath, disk, localDirectoryPath, "localDirectoryPath", options, threads);
			string nativeRemoteDirPath, remoteFilename;

			// Find out whether the path specifies a file or a directory.
			FileSystemPath.c_KAA(remoteFileOrDirectoryPath, DirectorySeparators, out nativeRemoteDirPath, out remoteFilename);

			// c_KAA splits the path into a directory part and a name. An empty or null name gives
			// a null file list, so the whole directory is transferred. Otherwise the single name
			// becomes a one-element list, to be found inside that directory.
			return c_THA(this, nativeRemoteDirPath, string.IsNullOrEmpty(remoteFilename) ? null : new object[] { remoteFilename }, disk, localDirectoryPath, options, threads, waitForThreads, c_FAA);
		}


		/// <summary>
		/// Downloads file(s) to destination fileSystem.
		/// </summary>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, bool recursive, int threads, bool waitForThreads) {
			var options = new TransferOptions(true, recursive ? RecursionMode.AllDirectories : RecursionMode.None, true, null,
				FileExistsResolveAction.Overwrite, SymlinksResolveAction.Default); 
			return Download(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Downloads file(s) to destination fileSystem.
		/// </summary>
		public FileSystemTransferStatistics Download(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
			ValidateDownloadArguments(remoteFileOrDirectoryPath, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, threads);
			string nativeRemoteDirPath, remoteFilename;

			// Find out whether the path specifies a file or a directory.
			FileSystemPath.c_KAA(remoteFileOrDirectoryPath, DirectorySeparators, out nativeRemoteDirPath, out remoteFilename);

			// Same split as the local-disk overload, but the caller's destination file system
			// receives the files.
			return c_THA(this, nativeRemoteDirPath, string.IsNullOrEmpty(remoteFilename) ? null : new object[] { remoteFilename }, destinationFileSystem, destinationDirectoryPath, options, threads, waitForThreads, c_FAA);
		}

		// Argument validation. Validates remote path, then destination, options and threads arguments.
		void ValidateDownloadArguments(string remoteFileOrDirectoryPath, FileSystem destinationFileSystem, string destinationPath, string destinationParamName, TransferOptions options, int threads) {
			// Unlike ValidateDownloadFilesArguments, the remote path is always required here.
			// There is no file-list alternative that lets it be null.
			c_TDA(remoteFileOrDirectoryPath, "remoteFileOrDirectoryPath");
			if (destinationFileSystem == null) {
				throw new ArgumentNullException("destinationFileSystem");
			}
			destinationFileSystem.c_TDA(destinationPath, destinationParamName);
			if (options == null) {
				throw new ArgumentNullException("options");
			}
			if (threads < 0) {
				// This check also puts the rejected value into the exception. The DownloadFiles
				// and UploadFiles checks give only the parameter name.
				throw new ArgumentOutOfRangeException("threads", threads, "Argument is out of range of valid values.");
			}
		}

		#endregion


		#endregion // DownloadFiles

		#region UploadFiles


		/// <summary>
		/// The null check on sourceFileSystem must come first, because the source path is then
		/// validated through that object. The remote path is always required here. Unlike the
		/// source, it has no file-list alternative.
		/// </summary>
		void ValidateUploadFilesArguments(FileSystem sourceFileSystem, string sourceDirectoryPath, string sourceParamName, System.Collections.IEnumerable sourceFiles, string remoteDirectoryPath, TransferOptions options, int threads) {
			if (sourceFileSystem == null) {
				throw new ArgumentNullException("sourceFileSystem");
			}
			if (sourceDirectoryPath == null) {
				if (sourceFiles == null) {
					throw new ArgumentException("No directory path or files specified to upload.");
				}
			} else {
				sourceFileSystem.c_TDA(sourceDirectoryPath, sourceParamName);
			}
			c_TDA(remoteDirectoryPath, "remoteDirectoryPath");
			if (options == null) {
				throw new ArgumentNullException("options");
			}
			if (threads < 0) {
				throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
			}
		}

		#region FileSystem.UploadFiles


		public FileSystemTransferStatistics UploadFiles(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
			ValidateUploadFilesArguments(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToTransfer, remoteDirectoryPath, options, threads);
			// Uploads reuse the same transfer routine as downloads with the roles swapped. The
			// caller's file system is the source and this instance is the destination.
			return c_THA(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, this, remoteDirectoryPath, options, threads, waitForThreads, c_FAA);
		}

		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, System.Collections.IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
			FileSystem disk = new DiskFileSystem();
			ValidateUploadFilesArguments(disk, localDirectoryPath, "localDirectoryPath", localFilesToTransfer, remoteDirectoryPath, options, threads);
			// A new DiskFileSystem is created on each call as the source. It is validated under
			// the parameter name localDirectoryPath.
			return c_THA(disk, localDirectoryPath, localFilesToTransfer, this, remoteDirectoryPath, options, threads, waitForThreads, c_FAA);
		}

		#endregion // FileSystem.UploadFiles

		#region localFilesToTransfer

		public FileSystemTransferStatistics UploadFiles(IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
			// The local directory is passed as null, so localFilesToTransfer must not be null, or
			// validation throws ArgumentException.
			return UploadFiles(null, localFilesToTransfer, remoteDirectoryPath, options, threads, waitForThreads);
		}

		#endregion // localFilesToTransfer

		#region localDirectroyPath, remoteDirectoryPath

		/// <summary>
		/// Uploads all Files in LocalDirectoryPath Directory to remoteDirectoryPath Directory on remote system.
		/// </summary>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, TransferOptions options, int threads, bool waitForThreads) {
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, threads, waitForThreads);
		}

		/// <summary>
		/// Uploads all Files in LocalDirectoryPath Directory to remoteDirectoryPath Directory on remote system.
		/// </summary>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, int threads, bool waitForThreads) {
			// The options use no search condition and replace existing remote files.
			var options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, threads, waitForThreads);
		}

		#endregion // localDirectroyPath, remoteDirectoryPath

		#region localFilesToTransfer, remoteDirectoryPath

		/// <summary>
		/// Uploads a set of files from a local directory.
		/// </summary>
		public FileSystemTransferStatistics UploadFiles(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options) {
			return UploadFiles(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Uploads a set of files from a local directory.
		/// </summary>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options) {
			return UploadFiles(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Uploads a set of files from a local directory.
		/// </summary>
		public FileSystemTransferStatistics UploadFiles(IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options) {
			return UploadFiles(null, localFilesToTransfer, remoteDirectoryPath, options, 0, false);
		}

		#endregion // localFilesToTransfer, remoteDirectoryPath

		#region localDirectoryPath, remoteDirectoryPath

		/// <summary>
		/// Uploads all files in directory to a remote directory.
		/// </summary>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, TransferOptions options) {
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Uploads all files in directory to a remote directory.
		/// </summary>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, string searchPattern) {
			var options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Uploads all files in directory to a remote directory.
		/// </summary>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, SearchCondition searchCondition) {
			var options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Uploads all files in directory to a remote directory.
		/// </summary>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction) {
			// Only the recursion depth depends on recursive. Overwrite and link handling come from
			// the caller.
			var options = new TransferOptions(true, recursive ? RecursionMode.AllDirectories : RecursionMode.None, true, null,
				fileExistsResolveAction, symlinksResolveAction);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}

		/// <summary>
		/// Uploads all files in directory to a remote directory.
		/// </summary>
		public FileSystemTransferStatistics UploadFiles(string localDirectoryPath, string remoteDirectoryPath) {
			// The options use no search condition and replace existing remote files.
			var options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
			return UploadFiles(localDirectoryPath, null, remoteDirectoryPath, options, 0, false);
		}

		#endregion // localDirectoryPath, remoteDirectoryPath

		#region localFileOrDirectoryPath, remoteDirectoryPath

		/// <summary>
		/// Upload file(s) to remote path, which is the current working directory.
		/// </summary>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath) {
			// This overload recurses into subdirectories by default.
			return Upload(localFileOrDirectoryPath, "", true);
		}

		/// <summary>
		/// Uploads file(s) to remote path, which is the current working directory.
		/// </summary>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, bool recursive) {
			return Upload(localFileOrDirectoryPath, "", recursive);
		}

		/// <summary>
		/// Uploads files to the specified destinationPath on the remote system.
		/// </summary>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath) {
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, true);
		}

		/// <summary>
		/// Uploads files to the specified destinationPath on the remote system.
		/// </summary>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive) {
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, recursive, 0, false);
		}

		/// <summary>
		/// Uploads files to the specified destinationPath on the remote system.
		/// </summary>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options) {
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, options, 0, false);
		}

		#endregion // localDirectoryPath, remoteDirectoryPath

		#region sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath

		/// <summary>
		/// Uploads files to the specified destinationPath on the remote system.
		/// </summary>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath) {
			// This overload recurses into subdirectories by default.
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, "", true);
		}

		/// <summary>
		/// Uploads files to the specified destinationPath on the remote system.
		/// </summary>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, bool recursive) {
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, "", recursive);
		}

		/// <summary>
		/// Uploads files to the specified destinationPath on the remote system.
		/// </summary>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath) {
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, true);
		}

		/// <summary>
		/// Uploads files to the specified destinationPath on the remote system.
		/// </summary>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, bool recursive) {
			// Defaults: existing remote files are overwritten and links get
			// SymlinksResolveAction.Default.
			var options = new TransferOptions(true, recursive ? RecursionMode.AllDirectories : RecursionMode.None, true, null,
				FileExistsResolveAction.Overwrite, SymlinksResolveAction.Default);
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options);
		}

		/// <summary>
		/// Uploads files to the specified destinationPath on the remote system.
		/// </summary>
		public FileSystemTransferStatistics Upload(FileSystem sourceFileSystem, string sourceFileOrDirectoryPath, string remoteDirectoryPath, TransferOptions options) {
			return Upload(sourceFileSystem, sourceFileOrDirectoryPath, remoteDirectoryPath, options, 0, false);
		}

		#endregion

		#region localFileOrDirectoryPath, remoteDirectoryPath, threads

		/// <summary>
		/// Uploads files to the specified destinationPath on the remote system.
		/// </summary>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, bool recursive, int threads, bool waitForThreads) {
			return Upload(localFileOrDirectoryPath, "", recursive, threads, waitForThreads);
		}

		/// <summary>
		/// Uploads files to the specified destinationPath on the remote system.
		/// </summary>
		public FileSystemTransferStatistics Upload(string localFileOrDirectoryPath, string remoteDirectoryPath, bool recursive, int threads, bool waitForThreads) {
			// Defaults: existing remote files are overwritten and links get
			// SymlinksResolveAction.Default. The threads settings are passed through unchanged.
			var options = new TransferOptions(true, recursive ? RecursionMode.AllDirectories : RecursionMode.None, true, null,
				FileExistsResolveAction.Overwrite, SymlinksResolveAction.Default);
			return Upload(localFileOrDirectoryPath, remoteDirectoryPath, options, threads, waitForThreads);
		}
		#endregion localFileOrDirectoryPath, remoteDirectoryPath, threads
		#endregion // UploadFiles
	}

	#endregion // FTP Component

}
