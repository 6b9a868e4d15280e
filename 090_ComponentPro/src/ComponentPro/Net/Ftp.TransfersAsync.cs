namespace ComponentPro.Net
{
	using System.Collections;

	using ComponentPro.IO;
	using ComponentPro.Network;
	using ComponentPro.Net.FtpUtils;

	/// <summary>
	/// This class represents a FTP file system.
	/// </summary>
	public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		#region Async methods

		/// <summary>
		/// Initiates an asynchronous uploading of the specified local file system item or items with the specified transfer attributes and the specified remote destination path.
		/// </summary>
		/// <param name="localFileOrDirectoryPath">An absolute path of the local file system item to transfer.</param>
		/// <param name="recursive">A value that specifies whether Upload method should pass on recursively to the child directories of the local directory.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		/// <remarks>
		/// The Upload methods are used to upload files and directories (and their contents) from local file systems to the file system represented by the FileSystem object.
		/// </remarks>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadAsync(string localFileOrDirectoryPath, bool recursive)
		{
			// This forwards to the four-argument UploadAsync with OnUploadCompleted as the
			// completion handler and no user state. The UploadFilesAsync overloads use
			// OnUploadFilesCompleted instead, so the two families report completion through
			// different handlers.
			return UploadAsync(localFileOrDirectoryPath, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadCompleted), null);
		}

		#region UploadFilesAsync with localDirectoryPath parameter


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous uploading completes its work..</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// A null file list means no explicit files are named. Per the parameter docs, the
			// files inside localDirectoryPath are then chosen by the pattern and conditions held
			// in options. The null sits in the IEnumerable position, which resolves the call to
			// the explicit-list overload.
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, TransferOptions options, object userState)
		{
			// Without a caller callback, completion is routed to this instance's
			// OnUploadFilesCompleted. A new delegate is created on each call, and userState is
			// forwarded unchanged.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>		
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, TransferOptions options)
		{
			// This behaves like the userState overload, but the completion handler receives null
			// as its state object.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the specified files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="localFilesToTransfer">An array of file paths.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous uploading completes its work..</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// Every call creates its own DiskFileSystem, so overloads that take a plain local path
			// always read from the local disk. To read from any other FileSystem, use the overload
			// that accepts a sourceFileSystem.
			FileSystem localFileSystem = new DiskFileSystem();
			// Validation runs on the calling thread before AsyncHelperTransfer is reached. Any
			// exception it throws therefore reaches the caller directly, and no background
			// transfer is started. The literal "localDirectoryPath" is the name handed to
			// validation for the directory argument; keep it matching this method's parameter
			// name.
			ValidateTransferParameters(localFileSystem, localDirectoryPath, "localDirectoryPath", localFilesToTransfer, remoteDirectoryPath, options, 0);

			// Argument order fixes the direction of the transfer. The first file system, directory
			// and list describe the source, and the next file system and directory describe the
			// destination. Here the local disk is the source and this Ftp instance is the
			// destination. localDirectoryPath and remoteDirectoryPath are both strings, so
			// swapping them still compiles but reverses which side each path is applied to.
			return this.AsyncHelperTransfer<FileSystemTransferStatistics>(callback, userState, FileSystem.s_completedEventDelegate, 0, localFileSystem, localDirectoryPath, localFilesToTransfer, this, remoteDirectoryPath, options);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the specified files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="localFilesToTransfer">An array of file paths.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState)
		{
			// Completion falls back to OnUploadFilesCompleted. The explicit list and userState are
			// passed on unchanged.
			return UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the specified files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="localFilesToTransfer">An array of file paths.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options)
		{
			// The list is forwarded as given and the state is null, so the handler gets no user
			// state for this transfer.
			return UploadFilesAsync(localDirectoryPath, localFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="searchCondition">A <see cref="SearchCondition"/> object that specifies search conditions for file selection.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous uploading completes its work..</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// Shortcut overloads fix FileExistsResolveAction.Overwrite, so files already present
			// at the destination are replaced. These overloads offer no other choice. Callers that
			// need another action, a recursion setting or a symlink rule must build
			// TransferOptions themselves.
			TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);
			// A null list plus the condition-bearing options lets the condition alone decide which
			// local files are sent.
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="searchCondition">A <see cref="SearchCondition"/> object that specifies search conditions for file selection.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, SearchCondition searchCondition, object userState)
		{
			// Completion falls back to OnUploadFilesCompleted; the condition still implies
			// Overwrite further down the chain.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="searchCondition">A <see cref="SearchCondition"/> object that specifies search conditions for file selection.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, SearchCondition searchCondition)
		{
			// There is no callback and no state. Existing remote files are overwritten because the
			// chain passes through the SearchCondition shortcut.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}
		#endregion


		#region UploadFilesAsync with search pattern parameter


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="searchPattern">A string containing wildcards that specifies the search pattern for file selection.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous uploading completes its work..</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// The pattern goes to the string constructor of TransferOptions. As with the
			// SearchCondition shortcut, existing destination files are always overwritten.
			TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);
			// Files are selected by searchPattern alone, because no explicit list is supplied.
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="searchPattern">A string containing wildcards that specifies the search pattern for file selection.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, string searchPattern, object userState)
		{
			// Completion falls back to OnUploadFilesCompleted, and Overwrite is implied by the
			// pattern shortcut.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="searchPattern">A string containing wildcards that specifies the search pattern for file selection.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, string searchPattern)
		{
			// There is no callback and no state; the pattern shortcut fixes Overwrite.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}

		#endregion


		#region UploadFilesAsync


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous uploading completes its work..</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// The cast to SearchCondition is required. TransferOptions has both a string-pattern
			// constructor and a SearchCondition constructor with the same second argument, so a
			// bare null would be ambiguous and fail to compile. The cast picks the SearchCondition
			// overload with no condition given.
			TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);
			// With no list and no condition, every file the options admit under localDirectoryPath
			// is uploaded.
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, object userState)
		{
			// Completion falls back to OnUploadFilesCompleted; the call ends in the no-condition
			// shortcut, which overwrites existing files.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath)
		{
			// This is the simplest upload form. It has no filter, no callback and no state, and
			// existing remote files are overwritten.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="recursive">A value that specifies whether files should be uploaded recursively.</param> 
		/// <param name="fileExistsResolveAction">A value that specifies the action that this method should take in the case where the destination file already exists.</param>
        /// <param name="symlinksResolveAction">A value that specifies the action that this method should take with symbolic links that occur in the local directories.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// recursive maps only to FullRecursion or NonRecursive; no other RecursionMode can be
			// chosen through this overload. The remaining literal arguments are the same for every
			// call that comes through here. Only the recursion, the file-exists action and the
			// symlink action vary.
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.FullRecursion : RecursionMode.NonRecursive, true, null, fileExistsResolveAction, symlinksResolveAction);

			// A null list means the whole of localDirectoryPath is considered, filtered only by
			// what this TransferOptions carries.
			return UploadFilesAsync(localDirectoryPath, null, remoteDirectoryPath, options, callback, userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="recursive">A value that specifies whether files should be uploaded recursively.</param> 
		/// <param name="fileExistsResolveAction">A value that specifies the action that this method should take in the case where the destination file already exists.</param>
		/// <param name="symlinksResolveAction">A value that specifies the action that this method should take with symbolic links that occur in the local directories.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object userState)
		{
			// Completion falls back to OnUploadFilesCompleted. The caller's recursion, conflict
			// and symlink choices are kept.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the files from the specified local directory to the specified remote destination path.
		/// </summary>
		/// <param name="localDirectoryPath">An absolute path of the local directory from where the files will be uploaded.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="recursive">A value that specifies whether files should be uploaded recursively.</param>
		/// <param name="fileExistsResolveAction">A value that specifies the action that this method should take in the case where the destination file already exists.</param>
		/// <param name="symlinksResolveAction">A value that specifies the action that this method should take with symbolic links that occur in the local directories.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(string localDirectoryPath, string remoteDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction)
		{
			// The caller's recursion, conflict and symlink choices are kept, but the handler
			// receives null state.
			return UploadFilesAsync(localDirectoryPath, remoteDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}

		#endregion

		#region UploadFilesAsync with localFilesToTransfer parameter


		/// <summary>
		/// Initiates an asynchronous uploading of the specified files to the specified remote destination path.
		/// </summary>
		/// <param name="localFilesToTransfer">An array of file paths.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous uploading completes its work..</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// The directory is null here. Per the documented contract, each path in
			// localFilesToTransfer must then be absolute, because there is no base directory to
			// resolve relative paths against. The files are still read from the local disk.
			return UploadFilesAsync(null, localFilesToTransfer, remoteDirectoryPath, options, callback, userState);
		}


		/// <summary>
		///  Initiates an asynchronous uploading of the specified files to the specified remote destination path.
		/// </summary>
		/// <param name="localFilesToTransfer">An array of file paths.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState)
		{
			// Completion falls back to OnUploadFilesCompleted. The null-directory rule still
			// applies, so the paths must be absolute.
			return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the specified files to the specified remote destination path.
		/// </summary>
		/// <param name="localFilesToTransfer">An array of file paths.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory to where the files will be uploaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(IEnumerable localFilesToTransfer, string remoteDirectoryPath, TransferOptions options)
		{
			// There is no callback and no state; the listed paths must be absolute because no base
			// directory is given.
			return UploadFilesAsync(localFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the specified files to the specified remote destination path.
		/// </summary>
		/// <param name="sourceFileSystem">A <see cref="FileSystem" /> object representing the source file system.</param>
		/// <param name="sourceDirectoryPath">An absolute path to the source directory where the files to be transferred are located. When sourceFilesToTransfer is null, the files inside the sourceDirectoryPath will be transferred. If sourceFilesToTransfer is not null, sourceDirectoryPath can be null or empty, in which case the paths within sourceFilesToTransfer should be absolute.</param>
		/// <param name="sourceFilesToTransfer">An array containing file paths to transfer, filter patterns, or null. Paths should be relative to the sourceDirectoryPath. If null, the search pattern and conditions in the TransferOptions parameter will be used.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory where the files will be transferred.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous uploading completes its work..</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// This runs the same checks in the same order as the disk-based overload, but the
			// caller's FileSystem replaces the DiskFileSystem. Any FileSystem can then be the
			// source while this instance stays the destination. The name passed is
			// "sourceDirectoryPath" to match this signature.
			ValidateTransferParameters(sourceFileSystem, sourceDirectoryPath, "sourceDirectoryPath", sourceFilesToTransfer, remoteDirectoryPath, options, 0);

			// The caller-supplied sourceFileSystem is passed straight through as the source. This
			// method neither creates nor disposes it; its lifetime stays with the caller.
			return this.AsyncHelperTransfer<FileSystemTransferStatistics>(callback, userState, FileSystem.s_completedEventDelegate, 0, sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, this, remoteDirectoryPath, options);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the specified files to the specified remote destination path.
		/// </summary>
		/// <param name="sourceFileSystem">A <see cref="FileSystem" /> object representing the source file system.</param>
		/// <param name="sourceDirectoryPath">An absolute path to the source directory where the files to be transferred are located. When sourceFilesToTransfer is null, the files inside the sourceDirectoryPath will be transferred. If sourceFilesToTransfer is not null, sourceDirectoryPath can be null or empty, in which case the paths within sourceFilesToTransfer should be absolute.</param>
		/// <param name="sourceFilesToTransfer">An array containing file paths to transfer, filter patterns, or null. Paths should be relative to the sourceDirectoryPath. If null, the search pattern and conditions in the TransferOptions parameter will be used.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory where the files will be transferred.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options, object userState)
		{
			// Completion falls back to OnUploadFilesCompleted, while the caller's sourceFileSystem
			// remains the source.
			return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), userState);
		}


		/// <summary>
		/// Initiates an asynchronous uploading of the specified files to the specified remote destination path.
		/// </summary>
		/// <param name="sourceFileSystem">A <see cref="FileSystem" /> object representing the source file system.</param>
		/// <param name="sourceDirectoryPath">An absolute path to the source directory where the files to be transferred are located. When sourceFilesToTransfer is null, the files inside the sourceDirectoryPath will be transferred. If sourceFilesToTransfer is not null, sourceDirectoryPath can be null or empty, in which case the paths within sourceFilesToTransfer should be absolute.</param>
		/// <param name="sourceFilesToTransfer">An array containing file paths to transfer, filter patterns, or null. Paths should be relative to the sourceDirectoryPath. If null, the search pattern and conditions in the TransferOptions parameter will be used.</param>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory where the files will be transferred.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> UploadFilesAsync(FileSystem sourceFileSystem, string sourceDirectoryPath, IEnumerable sourceFilesToTransfer, string remoteDirectoryPath, TransferOptions options)
		{
			// The caller's sourceFileSystem remains the source, and the handler receives null
			// state.
			return UploadFilesAsync(sourceFileSystem, sourceDirectoryPath, sourceFilesToTransfer, remoteDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnUploadFilesCompleted), null);
		}
		#endregion
		#endregion

		#region Download Methods

		#region Async methods

		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous downloading completes its work.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// A null list downloads the contents of remoteDirectoryPath as selected by the pattern
			// and conditions in options, rather than a named set of files.
			return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, options, callback, userState);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options, object userState)
		{
			// Without a caller callback, completion is routed to OnDownloadFilesCompleted, and
			// userState is forwarded unchanged.
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, TransferOptions options)
		{
			// The completion handler is OnDownloadFilesCompleted, and the state object is null.
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
		}


		/// <summary>
		/// Initiates an asynchronous downloading of the specified files and directories to the specified local destination path.
		/// </summary>
		/// <param name="remoteFilesToTransfer">An array of file paths.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous downloading completes its work..</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// The remote directory is null. Per the documented contract, each entry in
			// remoteFilesToTransfer must then be an absolute server path, since there is no base
			// directory to resolve relative ones.
			return DownloadFilesAsync(null, remoteFilesToTransfer, localDirectoryPath, options, callback, userState);
		}


		/// <summary>
		/// Initiates an asynchronous downloading of the specified files and directories to the specified local destination path.
		/// </summary>
		/// <param name="remoteFilesToTransfer">An array of file paths.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, object userState)
		{
			// Completion falls back to OnDownloadFilesCompleted. The listed remote paths must be
			// absolute, since the directory is null further down.
			return DownloadFilesAsync(remoteFilesToTransfer, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
		}


		/// <summary>
		/// Initiates an asynchronous downloading of the specified files and directories to the specified local destination path.
		/// </summary>
		/// <param name="remoteFilesToTransfer">An array of file paths.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options)
		{
			// There is no callback and no state; the remote paths in the list must be absolute.
			return DownloadFilesAsync(remoteFilesToTransfer, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
		}


		/// <summary>
		/// Initiates an asynchronous downloading of the specified files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="remoteFilesToTransfer">An array of file paths.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous downloading completes its work.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// A fresh DiskFileSystem per call makes the local disk the destination of every
			// download overload that takes a plain local path. Writing into another FileSystem
			// needs the destinationFileSystem overload.
			FileSystem localFileSystem = new DiskFileSystem();
			// Download validation takes its arguments in a different order from
			// ValidateTransferParameters. The remote directory and remote list come first, then
			// the local file system, the local directory and the parameter name. Keep that order
			// when editing; the two paths are both strings, so a swap is not caught by the
			// compiler.
			ValidateDownloadParameters(remoteDirectoryPath, remoteFilesToTransfer, localFileSystem, localDirectoryPath, "localDirectoryPath", options, 0);

			// The groups are the reverse of the upload call: this Ftp instance and the remote path
			// come first as the source, and the local disk and local path come second as the
			// destination. Both paths are strings, so exchanging them compiles silently.
			return this.AsyncHelperTransfer<FileSystemTransferStatistics>(callback, userState, FileSystem.s_completedEventDelegate, 0, this, remoteDirectoryPath, remoteFilesToTransfer, localFileSystem, localDirectoryPath, options);
		}


		/// <summary>
		/// Initiates an asynchronous downloading of the specified files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="remoteFilesToTransfer">An array of file paths.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options, object userState)
		{
			// Completion falls back to OnDownloadFilesCompleted. The directory and the list are
			// forwarded together unchanged.
			return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
		}


		/// <summary>
		/// Initiates an asynchronous downloading of the specified files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="remoteFilesToTransfer">An array of file paths.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, string localDirectoryPath, TransferOptions options)
		{
			// The directory and the list are forwarded unchanged, with OnDownloadFilesCompleted as
			// the handler and null state.
			return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, localDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
		}
		#endregion

		#region DownloadFilesAsync with search condition parameter


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="searchCondition">A <see cref="SearchCondition"/> object that specifies search conditions for file selection.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous downloading completes its work.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// Downloads started through this shortcut always overwrite existing local files. Other
			// conflict handling requires passing a TransferOptions directly.
			TransferOptions options = new TransferOptions(searchCondition, FileExistsResolveAction.Overwrite);

			// Selection falls entirely to searchCondition, because the explicit list is null.
			return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, options, callback, userState);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="searchCondition">A <see cref="SearchCondition"/> object that specifies search conditions for file selection.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, SearchCondition searchCondition, object userState)
		{
			// Completion falls back to OnDownloadFilesCompleted, and Overwrite is implied by the
			// SearchCondition shortcut.
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="searchCondition">A <see cref="SearchCondition"/> object that specifies search conditions for file selection.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, SearchCondition searchCondition)
		{
			// There is no callback and no state; existing local files are overwritten.
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="searchPattern">A string containing wildcards that specifies the search pattern for file selection.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous downloading completes its work.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// The wildcard pattern selects the remote files, and Overwrite is fixed here as in
			// every shortcut overload.
			TransferOptions options = new TransferOptions(searchPattern, FileExistsResolveAction.Overwrite);

			// Selection falls entirely to searchPattern, because the explicit list is null.
			return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, options, callback, userState);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="searchPattern">A string containing wildcards that specifies the search pattern for file selection.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, string searchPattern, object userState)
		{
			// Completion falls back to OnDownloadFilesCompleted, and the pattern shortcut fixes
			// Overwrite.
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="searchPattern">A string containing wildcards that specifies the search pattern for file selection.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, string searchPattern)
		{
			// There is no callback and no state; the pattern shortcut fixes Overwrite.
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
		}
		#endregion

		#region DownloadFilesAsync


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous downloading completes its work.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// As in the upload counterpart, the cast to SearchCondition resolves the ambiguity
			// between the string and SearchCondition constructors of TransferOptions. Without it,
			// a bare null does not compile.
			TransferOptions options = new TransferOptions((SearchCondition)null, FileExistsResolveAction.Overwrite);

			// With no list and no condition, the remote directory's contents are selected by the
			// options' defaults alone.
			return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, options, callback, userState);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, object userState)
		{
			// Completion falls back to OnDownloadFilesCompleted; the call ends in the no-condition
			// shortcut, which overwrites existing files.
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath)
		{
			// This is the simplest download form. It has no filter, no callback and no state, and
			// existing local files are overwritten.
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="recursive">A value that specifies whether files should be downloaded recursively.</param> 
		/// <param name="fileExistsResolveAction">A value that specifies the action that this method should take in the case where the destination file already exists.</param>
		/// <param name="symlinksResolveAction">A value that specifies the action that this method should take with symbolic links that occur in the remote directories.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous downloading completes its work.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// This uses the same mapping as the upload counterpart: true becomes FullRecursion and
			// false becomes NonRecursive. The caller's file-exists and symlink actions are passed
			// on unchanged.
			TransferOptions options = new TransferOptions(true, recursive ? RecursionMode.FullRecursion : RecursionMode.NonRecursive, true, null, fileExistsResolveAction, symlinksResolveAction);
			
			// A null list transfers the contents of remoteDirectoryPath under the options built
			// above.
			return DownloadFilesAsync(remoteDirectoryPath, null, localDirectoryPath, options, callback, userState);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="recursive">A value that specifies whether files should be downloaded recursively.</param> 
		/// <param name="fileExistsResolveAction">A value that specifies the action that this method should take in the case where the destination file already exists.</param>
		/// <param name="symlinksResolveAction">A value that specifies the action that this method should take with symbolic links that occur in the remote directories.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction, object userState)
		{
			// Completion falls back to OnDownloadFilesCompleted. The caller's recursion, conflict
			// and symlink choices are kept.
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
		}


		/// <summary>
		///  Initiates an asynchronous downloading of the files from the specified remote directory to the specified local destination path.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory from where the files will be downloaded.</param>
		/// <param name="localDirectoryPath">An absolute path to the local directory to where the files will be downloaded.</param>
		/// <param name="recursive">A value that specifies whether files should be downloaded recursively.</param> 
		/// <param name="fileExistsResolveAction">A value that specifies the action that this method should take in the case where the destination file already exists.</param>
		/// <param name="symlinksResolveAction">A value that specifies the action that this method should take with symbolic links that occur in the remote directories.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, string localDirectoryPath, bool recursive, FileExistsResolveAction fileExistsResolveAction, SymlinksResolveAction symlinksResolveAction)
		{
			// The caller's recursion, conflict and symlink choices are kept, but the handler
			// receives null state.
			return DownloadFilesAsync(remoteDirectoryPath, localDirectoryPath, recursive, fileExistsResolveAction, symlinksResolveAction, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
		}
		#endregion

		#region DownloadFilesAsync with destinationFileSystem parameter


		/// <summary>
		/// Initiates an asynchronous downloading of the specified files and directories to the specified destination file system.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory where the files to be transferred are located. When remoteFilesToTransfer is null, the files inside the remoteDirectoryPath will be transferred. If remoteFilesToTransfer is not null, remoteDirectoryPath must be null, in which case the paths within remoteFilesToTransfer should be absolute.</param>
		/// <param name="remoteFilesToTransfer">An array containing file paths to transfer, filter patterns, or null. Paths should be relative to the remoteDirectoryPath. If null, the search pattern and conditions in the TransferOptions parameter will be used.</param>
		/// <param name="destinationFileSystem">A <see cref="FileSystem" /> object representing the destination file system.</param>
		/// <param name="destinationDirectoryPath">An absolute path to the destination directory where the files will be transferred.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="callback">A delegate that references a method to be executed when the asynchronous downloading completes its work.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// This method adds no checks of its own. destinationFileSystem and
			// destinationDirectoryPath go straight to ValidateDownloadParameters, with the literal
			// "destinationDirectoryPath" naming the parameter.
			ValidateDownloadParameters(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, "destinationDirectoryPath", options, 0);

			// This instance is the source and the caller's FileSystem is the destination, so files
			// can be copied from the server into any FileSystem, not only the local disk. The
			// destination object is used as given and is not created or released here.
			return this.AsyncHelperTransfer<FileSystemTransferStatistics>(callback, userState, FileSystem.s_completedEventDelegate, 0, this, remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options);
		}


		/// <summary>
		/// Initiates an asynchronous downloading of the specified files and directories to the specified destination file system.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory where the files to be transferred are located. When remoteFilesToTransfer is null, the files inside the remoteDirectoryPath will be transferred. If remoteFilesToTransfer is not null, remoteDirectoryPath must be null, in which case the paths within remoteFilesToTransfer should be absolute.</param>
		/// <param name="remoteFilesToTransfer">An array containing file paths to transfer, filter patterns, or null. Paths should be relative to the remoteDirectoryPath. If null, the search pattern and conditions in the TransferOptions parameter will be used.</param>
		/// <param name="destinationFileSystem">A <see cref="FileSystem" /> object representing the destination file system.</param>
		/// <param name="destinationDirectoryPath">An absolute path to the destination directory where the files will be transferred.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <param name="userState">A user-defined argument.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options, object userState)
		{
			// Completion falls back to OnDownloadFilesCompleted. destinationFileSystem is passed
			// on without any check here.
			return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), userState);
		}


		/// <summary>
		/// Initiates an asynchronous downloading of the specified files and directories to the specified destination file system.
		/// </summary>
		/// <param name="remoteDirectoryPath">An absolute path to the remote directory where the files to be transferred are located. When remoteFilesToTransfer is null, the files inside the remoteDirectoryPath will be transferred. If remoteFilesToTransfer is not null, remoteDirectoryPath must be null, in which case the paths within remoteFilesToTransfer should be absolute.</param>
		/// <param name="remoteFilesToTransfer">An array containing file paths to transfer, filter patterns, or null. Paths should be relative to the remoteDirectoryPath. If null, the search pattern and conditions in the TransferOptions parameter will be used.</param>
		/// <param name="destinationFileSystem">A <see cref="FileSystem" /> object representing the destination file system.</param>
		/// <param name="destinationDirectoryPath">An absolute path to the destination directory where the files will be transferred.</param>
		/// <param name="options">A <see cref="TransferOptions"/> object that specifies various transfer options.</param>
		/// <returns>An ExtendedAsyncResult object containing file transfer information.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DownloadFilesAsync(string remoteDirectoryPath, IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
		{
			// The caller's destinationFileSystem remains the destination, and the handler receives
			// null state.
			return DownloadFilesAsync(remoteDirectoryPath, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDownloadFilesCompleted), null);
		}
		#endregion
		#endregion
	}
}
