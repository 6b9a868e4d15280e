using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Security.Principal;

namespace ComponentPro.IO {
	/// <summary>
	/// Represents a file system that can be accessed by an application. The file system is also known as a data store.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This class represents an abstract file system, which is a directory tree containing all files and subdirectories for an application. This class defines common operations and properties that are supported by a file system.
	/// </para>
	/// <para>
	/// The class contains a number of methods for managing directories in a file system, including:
	/// </para>
	/// <list type="bullet">
	///     <item>
	///         <description>Search methods for searching for files and directories that match a specified search condition.</description>
	///     </item>
	///     <item>
	///         <description>Methods for retrieving the path of current directory.</description>
	///     </item>
	///     <item>
	///         <description>Methods for modifying the timestamps of the file system.</description>
	///     </item>
	///     <item>
	///         <description>Methods for transferring, copying and deleting files on the file system.</description>
	///     </item>
	/// </list>
	/// </remarks>
	public abstract partial class FileSystem : Component, IAsyncOperationHolder
	{
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="recursive">Specifies whether to delete all its subdirectories, including files in subdirectories.</param>
		/// <param name="deleteEmptyDirectory">Specifies whether to delete the directory if it contains no files after the search is completed.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory) {
			return DeleteFilesAsync(baseDirectoryPath, recursive, deleteEmptyDirectory, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="searchCondition">The search condition that must be satisfied by the deleted file or directory.</param>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
			// These overloads never pass a file list, never build a tree, and always delete empty
			// directories. A recursive value of false maps to RecursionMode.None.
			return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.Recursive : RecursionMode.None, true, searchCondition, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="searchCondition">The search condition that must be satisfied by the deleted file or directory.</param>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, bool recursive, SearchCondition searchCondition, object userState) {
			return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.Recursive : RecursionMode.None, true, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="searchCondition">The search condition that must be satisfied by the deleted file or directory.</param>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, bool recursive, SearchCondition searchCondition) {
			return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.Recursive : RecursionMode.None, true, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="searchPattern">The search condition that must be satisfied by the deleted file or directory.</param>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, bool recursive, string searchPattern, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
			// A null pattern means no condition. Any other string, including an empty one, becomes
			// a NameSearchCondition.
			return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.Recursive : RecursionMode.None, true, searchPattern != null ? new NameSearchCondition(searchPattern) : null, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="searchPattern">The search condition that must be satisfied by the deleted file or directory.</param>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, bool recursive, string searchPattern, object userState) {
			return DeleteFilesAsync(baseDirectoryPath, recursive, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="searchPattern">The search condition that must be satisfied by the deleted file or directory.</param>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, bool recursive, string searchPattern) {
			return DeleteFilesAsync(baseDirectoryPath, recursive, searchPattern, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
			return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.Recursive : RecursionMode.None, true, null, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, bool recursive, object userState) {
			return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.Recursive : RecursionMode.None, true, null, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, bool recursive) {
			return DeleteFilesAsync(baseDirectoryPath, null, false, recursive ? RecursionMode.Recursive : RecursionMode.None, true, null, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="filesToDelete"><para>A list of the local files that you want to delete. If the value of this parameters is not <see langword="null"/>, this method will not delete files in base directory specified by the first parameter, its' subdirectories are not affected, either.</para></param>
		/// <param name="deleteEmptyDirectory"><para>Specifies whether to delete the directory if it contains no files after the search is completed.</para></param>
		/// <param name="options">Option for the operation of this enumeration.</param>
		/// <param name="callback">A callback method to invoke when the operation completes.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
			// Parameters are checked before the operation is started. Anything CheckParams rejects
			// is therefore rejected on the calling thread, not through the callback.
			CheckParams(baseDirectoryPath, filesToDelete, options);
			// The object array is positional. Changing the order or count of its elements changes
			// what the asynchronous operation receives.
			return Transfer.BeginOperationState<FileSystemTransferStatistics>(this, callback, userState, new AsyncOperationDelegate(ExecuteAsyncOperation), 9, new object[] { baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options });
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="filesToDelete"><para>A list of the local files that you want to delete. If the value of this parameters is not <see langword="null"/>, this method will not delete files in base directory specified by the first parameter, its' subdirectories are not affected, either.</para></param>
		/// <param name="deleteEmptyDirectory"><para>Specifies whether to delete the directory if it contains no files after the search is completed.</para></param>
		/// <param name="options">Option for the operation of this enumeration.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options, object userState) {
			return this.DeleteFilesAsync(baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="filesToDelete"><para>A list of the local files that you want to delete. If the value of this parameters is not <see langword="null"/>, this method will not delete files in base directory specified by the first parameter, its' subdirectories are not affected, either.</para></param>
		/// <param name="deleteEmptyDirectory"><para>Specifies whether to delete the directory if it contains no files after the search is completed.</para></param>
		/// <param name="options">Option for the operation of this enumeration.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options) {
			return this.DeleteFilesAsync(baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="filesToDelete"><para>A list of the local files that you want to delete. If the value of this parameters is not <see langword="null"/>, this method will not delete files in base directory specified by the first parameter, its' subdirectories are not affected, either.</para></param>
		/// <param name="buildTree"><para>Specifies whether to build the tree.</para></param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="deleteEmptyDirectory"><para>Specifies whether to delete the directory if it contains no files after the search is completed.</para></param>
		/// <param name="searchCondition">The search condition that must be satisfied by the deleted file or directory.</param>
		/// <param name="callback">A callback method to invoke when the operation completes.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
			// Symbolic links are always skipped by this overload. Use the
			// MultiFileOperationOptions overload to choose another action.
			MultiFileOperationOptions options = new MultiFileOperationOptions(buildTree, recursive, searchCondition, SymlinksResolveAction.Skip);
			CheckParams(baseDirectoryPath, filesToDelete, options);
			return Transfer.BeginOperationState<FileSystemTransferStatistics>(this, callback, userState, new AsyncOperationDelegate(ExecuteAsyncOperation), 9, new object[] { baseDirectoryPath, filesToDelete, deleteEmptyDirectory, options });
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="filesToDelete"><para>A list of the local files that you want to delete. If the value of this parameters is not <see langword="null"/>, this method will not delete files in base directory specified by the first parameter, its' subdirectories are not affected, either.</para></param>
		/// <param name="buildTree"><para>Specifies whether to build the tree.</para></param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="deleteEmptyDirectory"><para>Specifies whether to delete the directory if it contains no files after the search is completed.</para></param>
		/// <param name="searchCondition">The search condition that must be satisfied by the deleted file or directory.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, object userState) {
			return this.DeleteFilesAsync(baseDirectoryPath, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="filesToDelete"><para>A list of the local files that you want to delete. If the value of this parameters is not <see langword="null"/>, this method will not delete files in base directory specified by the first parameter, its' subdirectories are not affected, either.</para></param>
		/// <param name="buildTree"><para>Specifies whether to build the tree.</para></param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="deleteEmptyDirectory"><para>Specifies whether to delete the directory if it contains no files after the search is completed.</para></param>
		/// <param name="searchCondition">The search condition that must be satisfied by the deleted file or directory.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, bool buildTree, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition) {
			return this.DeleteFilesAsync(baseDirectoryPath, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), null);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="filesToDelete"><para>A list of the local files that you want to delete. If the value of this parameters is not <see langword="null"/>, this method will not delete files in base directory specified by the first parameter, its' subdirectories are not affected, either.</para></param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="deleteEmptyDirectory"><para>Specifies whether to delete the directory if it contains no files after the search is completed.</para></param>
		/// <param name="searchCondition">The search condition that must be satisfied by the deleted file or directory.</param>
		/// <param name="callback">A callback method to invoke when the operation completes.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState) {
			// Overloads without buildTree always pass false for it.
			return DeleteFilesAsync(baseDirectoryPath, filesToDelete, false, recursive, deleteEmptyDirectory, searchCondition, callback, userState);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="filesToDelete"><para>A list of the local files that you want to delete. If the value of this parameters is not <see langword="null"/>, this method will not delete files in base directory specified by the first parameter, its' subdirectories are not affected, either.</para></param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="deleteEmptyDirectory"><para>Specifies whether to delete the directory if it contains no files after the search is completed.</para></param>
		/// <param name="searchCondition">The search condition that must be satisfied by the deleted file or directory.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition, object userState) {
			return this.DeleteFilesAsync(baseDirectoryPath, filesToDelete, recursive, deleteEmptyDirectory, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), userState);
		}
		
		/// <summary>
		/// Asynchronously deletes files from a file system.
		/// </summary>
		/// <param name="baseDirectoryPath">The directory to be deleted.</param>
		/// <param name="filesToDelete"><para>A list of the local files that you want to delete. If the value of this parameters is not <see langword="null"/>, this method will not delete files in base directory specified by the first parameter, its' subdirectories are not affected, either.</para></param>
		/// <param name="recursive"><para>Specifies whether to delete all its subdirectories, including files in subdirectories.</para><para><seealso cref="ComponentPro.IO.FileSystem.DeleteFiles(System.String,System.Collections.IEnumerable,System.Boolean,ComponentPro.IO.RecursionMode,System.Boolean,ComponentPro.IO.SearchCondition,ComponentPro.IO.TransferCancelFlag)"/></para></param>
		/// <param name="deleteEmptyDirectory"><para>Specifies whether to delete the directory if it contains no files after the search is completed.</para></param>
		/// <param name="searchCondition">The search condition that must be satisfied by the deleted file or directory.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileSystemTransferStatistics> DeleteFilesAsync(string baseDirectoryPath, System.Collections.IEnumerable filesToDelete, RecursionMode recursive, bool deleteEmptyDirectory, SearchCondition searchCondition) {
			return this.DeleteFilesAsync(baseDirectoryPath, filesToDelete, recursive, deleteEmptyDirectory, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(OnDeleteFilesCompleted), null);
		}

		/// <summary>
		/// Raises the progress events around the creation of a directory and asks for confirmation when the creation fails.
		/// </summary>
		/// <param name="gp">The context of the item being processed.</param>
		/// <returns>true if the directory was created; false if the item is skipped.</returns>
		internal static bool InternalCallProgress(TransferItemContext gp) {
			FileSystemProgressEventArgs e, e2;
			AbstractFileInfo sourceFileInfo, destinationFileInfo;
			String dirName;
			TransferConfirmEventArgs er;

			while (true) {
				if (gp.transferState != null) {
					e = new FileSystemProgressEventArgs(gp.asyncOp, gp.startState, gp.transferState);
					if ((e.SourceFileSystem != null
						&& e.SourceFileSystem.IsTransferAborted())
						|| (e.DestinationFileSystem != null
						&& e.DestinationFileSystem.IsTransferAborted())) {
						// An abort on either side returns false at once. The item is not reported
						// as skipped, because the skipped event at the end of the method is never
						// reached.
						return false;
					}
					
					FileSystemProgressEventArgs.Raise(e);
					// A handler that sets Skip on the start event leaves the loop before any
					// creation attempt. The item is then reported as skipped.
					if (e.Skip) {
						break;
					}
					// Path changes made by a handler are applied before CreateDirectory runs, so
					// the directory that gets created is the one the handler chose.
					if (e.SourcePathChanged) {
						gp.SetSourcePath(e.SourcePath);
					}
					if (e.DestinationPathChanged) {
						gp.SetDestinationPath(e.DestinationPath);
					}
				}
				
				try {
					// CreateDirectory returning false is treated as a skip rather than an error.
					// No confirmation is raised for it.
					if (!gp.CreateDirectory()) {
						break;	// skip
					}
					
					if (gp.transferState != null) {
						e2 = new FileSystemProgressEventArgs(gp.asyncOp, gp.completedState, gp.transferState);
						FileSystemProgressEventArgs.Raise(e2);
					}
					// True is returned only after the completed progress event has been raised. A
					// handler exception there propagates through the catch below and is treated
					// like a creation failure.
					return true;
				}
				catch (Exception ex) {
					sourceFileInfo = gp.transferState != null ? gp.transferState.SourceFileInfo : null;
					destinationFileInfo = gp.transferState != null ? gp.transferState.DestinationFileInfo : null;
					// A failure is handed to the confirmation event only when the source or
					// destination file system has a nonzero c_VXB. When neither has, the exception
					// is stored on the transfer state, the state is set to the failed state, and
					// the original exception is rethrown unchanged.
					if (sourceFileInfo == null || sourceFileInfo.FileSystem.c_VXB == 0) {
						if (destinationFileInfo == null || destinationFileInfo.FileSystem.c_VXB == 0) {
							if (gp.transferState != null) {
								gp.transferState.Error = ex;
								gp.transferState.State = gp.failedState;
							}
							throw;
						}
					}
					
					dirName = gp.GetDirectoryPath();
					// When the transfer state has no file info for a side, gp.GetFileInfo supplies
					// one. This way the confirmation always carries an object for both source and
					// destination. Retry, Skip and Cancel are always offered, plus whatever
					// gp.additionalActions contains.
					er = new TransferConfirmEventArgs(gp.asyncOp, dirName, gp.transferState, sourceFileInfo != null ? sourceFileInfo.FileSystem : null, sourceFileInfo ?? gp.GetFileInfo(true), destinationFileInfo != null ? destinationFileInfo.FileSystem : null, destinationFileInfo ?? gp.GetFileInfo(false), TransferConfirmNextActions.Cancel, TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel | gp.additionalActions, ex, TransferConfirmReason.DirectoryCreationFailed);
					TransferConfirmEventArgs.Raise(er);

					// Retry and Rename both go back to the top of the loop. That re-checks for
					// abort and raises the start progress event again before the next creation
					// attempt, so handlers see one start event per attempt.
					if (er.NextAction == TransferConfirmNextActions.Retry) {
						continue;
					}
					else if (er.NextAction == TransferConfirmNextActions.Rename) {
						gp.Rename(er.NewName);
						continue;
					}
					else if (er.NextAction == TransferConfirmNextActions.Cancel) {
						// On Cancel the error is recorded and a failed progress event is raised
						// before throwing. The thrown FileSystemException carries the directory
						// path and wraps the original exception, so callers get the directory name
						// rather than only the low-level error.
						gp.transferState.Error = ex;
						FileSystemProgressEventArgs.Raise(new FileSystemProgressEventArgs(gp.asyncOp, gp.failedState, gp.transferState));
						throw new FileSystemException(dirName, ex, FileSystemExceptionStatus.CannotCreateDirectory, true);
					}
					// Any answer other than Retry, Rename or Cancel ends the loop and reports the
					// item as skipped. This includes Skip and any action added through
					// gp.additionalActions.
					break;
				}
			}

			// This is the single exit for every skipped item. It is reached from a skipped start
			// event, from CreateDirectory returning false, or from a confirmation answered with an
			// action not handled above.
			FileSystemProgressEventArgs.Raise(new FileSystemProgressEventArgs(gp.asyncOp, TransferState.ItemSkipped, gp.transferState));
			return false;
		}
		
		/// <summary>
		/// Gets the size in bytes of the specified directory.
		/// </summary>
		/// <param name="directoryPath">The path of the specified directory.</param>
		/// <returns>The size in bytes of the specified directory.</returns>
		public long GetDirectorySize(string directoryPath) {
			return GetDirectorySize(directoryPath, true, (SearchCondition)null);
		}
		
		/// <summary>
		/// Gets the size in bytes of the specified directory.
		/// </summary>
		/// <param name="directoryPath">The path of the specified directory.</param>
		/// <param name="recursive">Specifies whether the size of all subdirectories in the specified directory should be included in the return value.</param>
		/// <returns>The size in bytes of the specified directory.</returns>
		public virtual long GetDirectorySize(string directoryPath, bool recursive) {
			return GetDirectorySize(directoryPath, recursive, (SearchCondition)null);
		}
		
		/// <summary>
		/// Gets the size in bytes of the specified directory.
		/// </summary>
		/// <param name="directoryPath">The path of the specified directory.</param>
		/// <param name="recursive">Specifies whether the size of all subdirectories in the specified directory should be included in the return value.</param>
		/// <param name="searchConditions">The search condition that must be satisfied by the counted files and directories.</param>
		/// <returns>The size in bytes of the specified directory.</returns>
		public virtual long GetDirectorySize(string directoryPath, bool recursive, SearchCondition searchConditions) {
			CheckDirectoryPath(directoryPath, "directoryPath");

			// This synchronous call passes c_ABA as its asynchronous operation. Asynchronous
			// callers pass their own.
			return InternalGetDirectorySize(directoryPath, recursive, searchConditions, c_ABA);
		}
		
		/// <summary>
		/// Gets the size in bytes of the specified directory.
		/// </summary>
		/// <param name="directoryPath">The path of the specified directory.</param>
		/// <param name="recursive">Specifies whether the size of all subdirectories in the specified directory should be included in the return value.</param>
		/// <param name="searchPattern">A search Pattern that is used to match the names of the counted file and directory.</param>
		/// <returns>The size in bytes of the specified directory.</returns>
		public virtual long GetDirectorySize(string directoryPath, bool recursive, string searchPattern) {
			return GetDirectorySize(directoryPath, recursive, searchPattern != null ? new NameSearchCondition(searchPattern) : null);
		}

		/// <summary>
		/// Gets the size in bytes of the specified directory.
		/// </summary>
		/// <param name="directoryPath">The path of the specified directory.</param>
		/// <param name="recursive">Specifies whether the size of all subdirectories in the specified directory should be included in the return value.</param>
		/// <param name="searchConditions">A search Pattern that is used to match the names of the counted file and directory.</param>
		/// <returns>The size in bytes of the specified directory.</returns>
		internal virtual long InternalGetDirectorySize(string directoryPath, bool recursive, SearchCondition searchConditions, AsyncOperation asyncOp) {
			SearchCondition searchCondition = searchConditions;
			// ParsePathAndConditions can rewrite both the path and the condition. From here on the
			// local searchCondition is used, never the parameter.
			FileSystemPath.ParsePathAndConditions(ref directoryPath, DirectorySeparators, ref searchCondition, true);
			
			string baseDirectory = null;
			// When c_NUB is set, the current directory is always captured here. The finally block
			// therefore always has a directory to change back to after the listing has moved into
			// other directories.
			if (c_OUB || c_NUB) {
				baseDirectory = c_SUB(asyncOp);
			}
			// A relative path is resolved against the c_SUB result. A rooted path is used as
			// given.
			if (!IsPathRooted(directoryPath)) {
				if (baseDirectory == null) {
					baseDirectory = c_SUB(asyncOp);
				}
				directoryPath = CombinePath(baseDirectory, directoryPath);
			}
			
			// CallBeforeOperation runs outside the try block. If it throws, CallAfterOperation is
			// not called. Once it succeeds, the after call is guaranteed.
			CallBeforeOperation(MultiFileOperation.DirectorySize, null);
			try {
				return InternalGetDirectorySize0(directoryPath, recursive, searchCondition, asyncOp);
			}
			finally {
				if (c_NUB) {
					c_CWB(baseDirectory, asyncOp);
				}
				CallAfterOperation(MultiFileOperation.DirectorySize, null);
			}
		}

		/// <summary>
		/// Gets the size in bytes of the specified directory.
		/// </summary>
		/// <param name="directoryPath">The path of the specified directory.</param>
		/// <param name="recursive">Specifies whether the size of all subdirectories in the specified directory should be included in the return value.</param>
		/// <param name="searchCondition">A search Pattern that is used to match the names of the counted file and directory.</param>
		/// <returns>The size in bytes of the specified directory.</returns>
		private long InternalGetDirectorySize0(string directoryPath, bool recursive, SearchCondition searchCondition, AsyncOperation asyncOp) {
			FileInfoCollection col;
			// With c_NUB set, the listing changes into the directory and lists with a null path.
			// Each recursive level changes directory again, and only the caller's finally block
			// changes back.
			if (c_NUB) {
				c_CWB(directoryPath, asyncOp);
				col = c_RVB(null, searchCondition, recursive, asyncOp);
			}
			else {
				col = c_RVB(directoryPath, searchCondition, recursive, asyncOp);
			}

			// Only file lengths are added up; directory entries contribute nothing of their own.
			// With a.txt of 100 bytes and sub/b.txt of 50 bytes, the result is 150 when recursive
			// and 100 when not. The same search condition is applied at every level.
			long ret = 0;
			for (int i = 0; i < col.Count; i++) {
				AbstractFileInfo info = col[i];
				// Abort is checked for each entry, so a long size count can be stopped between
				// entries.
				ThrowIfAborted(info);
				string sub = CombinePath(directoryPath, info.Name);
				if (info.IsFile) {
					ret += info.Length;
				}
				else if (recursive && info.IsDirectory) {
					ret += InternalGetDirectorySize0(sub, true, searchCondition, asyncOp);
				}
			}
			
			return ret;
		}

		/// <summary>
		/// Occurs when all the transfer threads completes file transfer work.
		/// </summary>
		/// <remarks>
		/// <para>This event will not be raised if the transfer operation occurs in a single threaded manner.</para>
		/// </remarks>
		public event ThreadsCompletedEventHandler ThreadsCompleted {
			// Synchronized makes add and remove lock on this instance, so concurrent subscriptions
			// cannot lose one another's handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				ah += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				ah -= value;
			}
		}

		/// <summary>
		/// Raises the <see cref="FileSystem.ThreadsCompleted"/> event.
		/// </summary>
		/// <param name="e">The instance of <see cref="ThreadsCompletedEventArgs"/> associated with this event.</param>
		protected virtual void OnThreadsCompleted(ThreadsCompletedEventArgs e) {
			// The delegate is copied to a local first. A handler removed on another thread between
			// the null check and the call then cannot cause a null dereference.
			ThreadsCompletedEventHandler handler = ah;
			if (handler != null) {
				handler.Invoke(this, e);
			}
		}

		/// <summary>
		/// Occurs when a synchronization thread completes.
		/// </summary>
		/// <remarks>
		/// <para>This event will not be raised if the transfer occurs in a single threaded manner.</para>
		/// </remarks>
		public event ThreadCompletedEventHandler ThreadCompleted {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				ai += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				ai -= value;
			}
		}

		/// <summary>
		/// Raises the <see cref="FileSystem.ThreadCompleted"/> event.
		/// </summary>
		/// <param name="e">The instance of <see cref="ThreadCompletedEventArgs"/> associated with this event.</param>
		protected virtual void OnThreadCompleted(ThreadCompletedEventArgs e) {
			// The local copy guards against concurrent removal, as in OnThreadsCompleted.
			ThreadCompletedEventHandler handler = ai;
			if (handler != null) {
				handler.Invoke(this, e);
			}
		}
		
		/// <summary>
		/// Worker method for copy and delete operations.
		/// </summary>
		internal static FileSystemTransferStatistics DoMultiFileOperation(MultiFileOperation operation, FileSystem fs, string baseDirectory, System.Collections.IEnumerable items, MultiFileOperationOptions options, int threadCount, bool errorHandlingTest, TransferStateSet fileStates, TransferStateSet directoryStates, TransferStateSet finalStates, TransferOperationType operationType, AsyncOperation aop) {
			if (baseDirectory != null) {
				FileSystemPath.ParsePathAndConditions(ref baseDirectory, fs.DirectorySeparators, ref options.searchCondition, options.SearchConditionCombinedWithMasksInSourcePath);
			}
			DiskFileSystem dfs = fs as DiskFileSystem;
			if (dfs != null && baseDirectory != null) {
				// For a disk file system, a blank base directory becomes the c_SUB result. Any
				// other value is made absolute with Path.GetFullPath, so the rooted check below
				// never combines it a second time.
				baseDirectory = baseDirectory.Trim().Length == 0 ? dfs.c_SUB(aop) : Path.GetFullPath(baseDirectory);
			}

			bool connectedHere = IsConnectedHere(fs, options.SrcConnectionParameters, options.SrcAuthenticationParameters);
			string oldBaseDirectory = null;
			// The old directory is captured up front whenever c_OUB or c_NUB is set, so that the
			// finally block can change back to it. When neither is set, it is captured only if it
			// is needed to resolve a blank or relative base directory.
			if (fs.c_OUB || fs.c_NUB) {
				oldBaseDirectory = fs.c_SUB(aop);
			}
			if (baseDirectory != null) {
				// A whitespace-only base directory means the current directory. A relative one is
				// combined with the current directory. A rooted one is used as given.
				if (baseDirectory.Trim().Length == 0) {
					if (oldBaseDirectory == null) {
						oldBaseDirectory = fs.c_SUB(aop);
					}
					baseDirectory = oldBaseDirectory;
				}
				else if (!fs.IsPathRooted(baseDirectory)) {
					if (oldBaseDirectory == null) {
						oldBaseDirectory = fs.c_SUB(aop);
					}
					baseDirectory = fs.CombinePath(oldBaseDirectory, baseDirectory);
				}
			}

			Transferrer.OperationContext gp = new Transferrer.OperationContext();
			gp.fsTransferStatistics = new FileSystemTransferStatistics();
			gp.fsTransferStatistics.OperationType = operationType;
			gp.fsTransferStatistics.options = options;
			gp.options = options;
			gp.asyncOp = aop;

			fs.CallBeforeOperation(operation, gp.fsTransferStatistics);
			bool disconnected = false;
			ProgressFileItem pfi;
			IRemoteFileSystem ricko;
			FileSystemProgressEventArgs e2;
			try {
				// The complete file list is built before any entry is processed. The
				// DirectoryStructureBuilt event below therefore sees the full list.
				gp.fsTransferStatistics.MakeFileList(fs, null, baseDirectory, items, null, options.RetainFileList, aop);
				e2 = new FileSystemProgressEventArgs(aop, TransferState.DirectoryStructureBuilt, gp.fsTransferStatistics);
				fs.OnProgress(e2);
				// Returning here still runs the finally block. The working directory is restored,
				// a connection opened for this call is closed, and the completed event is raised
				// even though no item was processed.
				if (e2.Skip) {
					return gp.fsTransferStatistics;
				}

				// savedDirectory is left null when this call made the connection itself, because
				// the connection is closed afterwards and there is nothing to restore.
				gp.savedDirectory = connectedHere ? null : oldBaseDirectory;
				// With a thread count of zero, every entry of the built file list is processed in
				// order on the calling thread. The same file system serves as both source and
				// destination.
				if (threadCount == 0) {
					DirectoryOperationParameters columns = new DirectoryOperationParameters();
					columns.lastThreadReported = -1;
					columns.asyncOp = aop;
					columns.fsAndInternalTransferParams = gp;
					columns.operation = operation;
					columns.fileStates = fileStates;
					columns.directoryStates = directoryStates;
					columns.finalStates = finalStates;
					columns.sourceFileSystem = fs;
					columns.destinationFileSystem = fs;
					for (int c = 0; c < gp.fsTransferStatistics.FileList.Count; c++) {
						pfi = gp.fsTransferStatistics.FileList[c];
						// Abort is checked before each entry, so a cancellation takes effect
						// between entries and never in the middle of one.
						fs.ThrowIfAborted(pfi);
						// Entries with children get a start event first when directory states are
						// given. Skipping that event skips only this entry; the following entries
						// in the list are still processed.
						if (directoryStates != null && pfi.ChildrenCount > 0) {
							e2 = new FileSystemProgressEventArgs(aop, directoryStates.startState, pfi);
							FileSystemProgressEventArgs.Raise(e2);
							if (e2.Skip) {
								continue;
							}
						}
						columns.Process(pfi);
					}
					
					return gp.fsTransferStatistics;
				}

				return gp.fsTransferStatistics;
			}
			catch (Exception ex) {
				// The exception is stored on the statistics before rethrowing. Handlers of the
				// final MultiFileOperationCompleted event can therefore read it.
				gp.fsTransferStatistics.LastException = ex;
				throw;
			}
			finally {
				if (!disconnected) {
					ricko = fs as IRemoteFileSystem;
					// Restoring the working directory is attempted only when this call did not
					// make the connection itself, an old directory was captured, c_OUB or c_NUB is
					// set, and no fatal error was reported. Failures are swallowed so they cannot
					// replace an exception already in flight or stop the completion steps below.
					if (!connectedHere && oldBaseDirectory != null && (fs.c_OUB || fs.c_NUB) && !ricko.EncounteredFatalError) {
						try {
							fs.c_CWB(oldBaseDirectory, aop);
						} catch { }
					}
					// Only a connection this call opened itself is closed. A connection the caller
					// already had is left open. Errors during disconnect are ignored for the same
					// reason as above.
					if (connectedHere && ricko.IsConnected) {
						try {
							ricko.Disconnect();
						} catch { }
					}

					// CallAfterOperation always pairs with the CallBeforeOperation above, and it
					// runs on success, skip and failure alike. Ended is stamped after it.
					// MultiFileOperationCompleted is always the last progress event of the
					// operation.
					fs.CallAfterOperation(operation, gp.fsTransferStatistics);
					gp.fsTransferStatistics.Ended = DateTime.Now;
					// The same RetainFileList flag that was passed to MakeFileList decides what is
					// removed from the statistics here.
					gp.fsTransferStatistics.RemoveLocalNames(gp.options.RetainFileList);
					fs.OnProgress(new FileSystemProgressEventArgs(aop, TransferState.MultiFileOperationCompleted, gp.fsTransferStatistics));
				}
			}
		}

		/// <summary>
		/// Occurs when progress of a transfer is changed.
		/// </summary>
		/// <remarks>
		/// <para>Handle this event and the <see cref="ThreadCompleted"/> event to display the progress bar and the current speed of the transfer progress to your users. To display the correct value for the progress bar and the transfer speed, you must also set the <see cref="FileSystem.ProgressInterval"/> and <see cref="FileSystem.BytesPerSecondUpdateInterval"/> property to a proper value.</para>
		/// </remarks>
		public event FileSystemProgressEventHandler Progress {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add {
				aj += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove {
				aj -= value;
			}
		}

		/// <summary>
		/// Raises the <see cref="FileSystem.Progress"/> event.
		/// </summary>
		/// <param name="e">The instance of <see cref="FileSystemProgressEventArgs"/> associated with this event.</param>
		protected internal virtual void OnProgress(FileSystemProgressEventArgs e) {
			if (!e.Skip) {
				// Events marked Skip change no timing fields. States 1 through 39 restart the
				// item's tick count, clear its reported bytes and stamp Started. States 60 through
				// 119 stamp Ended. Any other state touches neither. For states in those two
				// ranges, CurrentProgressFileItem must not be null.
				if ((int)e.State >= 1 && (int)e.State < 40) {
					e.CurrentProgressFileItem.startTickCount = Environment.TickCount;
					e.CurrentProgressFileItem.lastReportedBytes = 0;
					e.CurrentProgressFileItem.Started = DateTime.Now;
				}
				else if ((int)e.State >= 60 && (int)e.State < 120) {
					e.CurrentProgressFileItem.Ended = DateTime.Now;
				}
			}
			
			// Handlers run after the timing fields are updated, so they see the new Started or
			// Ended values.
			FileSystemProgressEventHandler handler = aj;
			if (handler != null) {
				handler.Invoke(this, e);
			}
		}

		/// <summary>
		/// The base class reports true. Derived file systems may override this.
		/// </summary>
		internal virtual bool CopyAndDeleteSupported {
			get {
				return true;
			}
		}

		/// <summary>
		/// Gets or sets the minimum interval, in milliseconds, of the data transfer progress reports.
		/// </summary>
		/// <value>The minimum interval, in milliseconds, to report data transfer progress.</value>
		/// <remarks>
		/// <para>This property specifies the minimum interval, in milliseconds, to report data transfer progress. Data transfer progress is reported when the amount of transferred data exceeds the current <see cref="BytesPerSecondUpdateInterval"/> or elapsed time exceeds the current <see cref="ProgressInterval"/>.</para>
		/// </remarks>
		public static int BytesPerSecondUpdateInterval {
			// This value is static and shared by every FileSystem instance. ProgressInterval below
			// is per instance.
			get { return c_M9B; }
			set { c_M9B = value; }
		}
		
		/// <summary>
		/// Specifies the minimum interval, in bytes, between progress report after the <see cref="System.IO.Stream"/> object is open and before it is closed during a large file transfer.
		/// </summary>
		public int ProgressInterval {
			get { return c_N9B; }
			set { c_N9B = value; }
		}
		
		/// <summary>
		/// Searches the specified directory recursively for files and/or subdirectories matching the specified search condition.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <returns>A collection containing the files and subdirectories in the specified directory with the specified search condition.</returns>
		public FileInfoCollection Search(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, FileFoundDelegate fileFound) {
			return Search(directoryPath, recursive, includesFiles, includesDirectories, (SearchCondition)null, fileFound);
		}
		
		/// <summary>
		/// Searches the specified directory recursively for files and/or subdirectories matching the specified search condition.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="searchPattern">The search condition that must be satisfied by the matching files.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <returns>A collection containing the files and subdirectories in the specified directory with the specified search condition.</returns>
		public FileInfoCollection Search(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, string searchPattern, FileFoundDelegate fileFound) {
			// An empty pattern is treated the same as null here, meaning no name condition. The
			// SearchAsync pattern overloads check only for null.
			return Search(directoryPath, recursive, includesFiles, includesDirectories, string.IsNullOrEmpty(searchPattern) ? null : new NameSearchCondition(searchPattern), fileFound);
		}
		
		/// <summary>
		/// Searches the specified directory recursively for files and/or subdirectories matching the specified search condition.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="searchConditions">The search condition that must be satisfied by the matching files.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <returns>A collection containing the files and subdirectories in the specified directory with the specified search condition.</returns>
		public FileInfoCollection Search(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, SearchCondition searchConditions, FileFoundDelegate fileFound) {
			CheckDirectoryPath(directoryPath, "directoryPath");

			// Search and SearchAsync validate the path with CheckDirectoryPath before any listing
			// starts.
			return InternalListRecursively(directoryPath, recursive ? RecursionMode.Recursive : RecursionMode.None, includesFiles, includesDirectories, searchConditions, fileFound, c_ABA);
		}
		
		/// <summary>
		/// Lists all the files and directories under the specified directory and in the subdirectories of the specified
		/// directory.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="searchCondition">The search condition that must be satisfied by the matching files.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <returns>A collection containing the files and subdirectories in the specified directory with the specified search condition.</returns>
		public FileInfoCollection Search(string directoryPath, RecursionMode recursive, bool includesFiles, bool includesDirectories, SearchCondition searchCondition, FileFoundDelegate fileFound) {
			CheckDirectoryPath(directoryPath, "directoryPath");

			return InternalListRecursively(directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound, c_ABA);
		}

		/// <summary>
		/// Lists the files and directories under the specified directory, optionally including its subdirectories.
		/// </summary>
		internal virtual FileInfoCollection InternalListRecursively(string directoryPath, RecursionMode recursive, bool includesFiles, bool includesDirectories, SearchCondition searchConditions, FileFoundDelegate fileFound, AsyncOperation asyncOp) {
			SearchCondition searchCondition = searchConditions;
			// As with the size count, the local searchCondition after parsing is the one used
			// below.
			FileSystemPath.ParsePathAndConditions(ref directoryPath, DirectorySeparators, ref searchCondition, true);
			
			string baseDirectory = null;
			if (c_OUB || c_NUB) {
				baseDirectory = c_SUB(asyncOp);
			}
			if (!IsPathRooted(directoryPath)) {
				if (baseDirectory == null) {
					baseDirectory = c_SUB(asyncOp);
				}
				directoryPath = CombinePath(baseDirectory, directoryPath);
			}
			
			CallBeforeOperation(MultiFileOperation.Search, null);
			// The result collection is created before the try block. If the search throws, no
			// partial result is returned.
			FileInfoCollection ret = c_CVB();
			try {
				InternalSearch(ret, directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound, asyncOp);
			}

			finally {
				// The directory is restored only when c_NUB is set. This matches InternalSearch,
				// which changes directory only in that case.
				if (c_NUB) {
					c_CWB(baseDirectory, asyncOp);
				}
				CallAfterOperation(MultiFileOperation.Search, null);
			}

			return ret;
		}
		
		private void InternalSearch(FileInfoCollection ret, string directoryPath, RecursionMode recursive, bool includesFiles, bool includesDirectories, SearchCondition searchCondition, FileFoundDelegate fileFound, AsyncOperation asyncOp) {
			FileInfoCollection fileInfos;

			if (c_NUB) {
				c_CWB(directoryPath, asyncOp);
				fileInfos = c_RVB(null, searchCondition, recursive == RecursionMode.Recursive, asyncOp);
			}
			else {
				fileInfos = c_RVB(directoryPath, searchCondition, recursive == RecursionMode.Recursive, asyncOp);
			}
			
			for (int i = 0; i < fileInfos.Count; i++) {
				AbstractFileInfo info = fileInfos[i];
				ThrowIfAborted(info);
				string sub = CombinePath(directoryPath, info.Name);
				// Files are added only when includesFiles is true and fileFound, if given, accepts
				// them. No Matches call is made on files here.
				if (info.IsFile) {
					if (includesFiles) {
						bool matches = true;
						if (fileFound != null) {
							matches = fileFound(info);
						}
						if (matches) {
							ret.Add(info);
						}
					}
				}
				else if (info.IsDirectory) {
					// A directory is added only if includesDirectories is true, it matches the
					// condition and fileFound accepts it. The descent below still happens when it
					// is not added, so files inside non-matching directories can still be found.
					if (includesDirectories && info.Matches(searchCondition)) {
						bool matches = true;
						if (fileFound != null) {
							matches = fileFound(info);
						}
						if (matches) {
							ret.Add(info);
						}
					}
					// A directory is added before its contents, so each parent appears in the
					// result ahead of its children.
					if (recursive != 0) {
						InternalSearch(ret, sub, recursive, includesFiles, includesDirectories, searchCondition, fileFound, asyncOp);
					}
				}
			}
		}

		/// <summary>
		/// Occurs when an asynchronous search operation completes.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<FileInfoCollection> SearchCompleted {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions. Synchronized)]
			add {
				// Delegate.Combine and Delegate.Remove have the same effect as the += and -= used
				// by the other events.
				ak = (ExtendedAsyncCompletedEventHandler<FileInfoCollection>)Delegate.Combine(ak, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions. Synchronized)]
			remove {
				ak = (ExtendedAsyncCompletedEventHandler<FileInfoCollection>)Delegate.Remove(ak, value);
			}
		}

		/// <summary>
		/// Raises the <see cref="SearchCompleted"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{T}"/> object that contains event data.</param>
		protected virtual void OnSearchCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileInfoCollection> e) {
			ExtendedAsyncCompletedEventHandler<FileInfoCollection> handler = ak;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Begins an asynchronous search files operation.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="searchCondition">The search condition that must be satisfy by the searched file or directory.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <param name="callback">A callback method to invoke when the operation completes.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, SearchCondition searchCondition, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState) {
			CheckDirectoryPath(directoryPath, "directoryPath");
			// The object array is positional, as with the delete operation. Recursion is converted
			// to a RecursionMode before the array is built.
			return Transfer.BeginOperationState<FileInfoCollection>(this, callback, userState, new AsyncOperationDelegate(ExecuteAsyncOperation), 20,
				new object[] { directoryPath, recursive ? RecursionMode.Recursive : RecursionMode.None, includesFiles, includesDirectories, searchCondition, fileFound });
		}
		
		/// <summary>
		/// Begins an asynchronous search files operation.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="searchCondition">The search condition that must be satisfy by the searched file or directory.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, SearchCondition searchCondition, FileFoundDelegate fileFound, object userState) {
			return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnSearchCompleted), userState);
		}
		
		/// <summary>
		/// Begins an asynchronous search files operation.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="searchCondition">The search condition that must be satisfy by the searched file or directory.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, SearchCondition searchCondition, FileFoundDelegate fileFound) {
			return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnSearchCompleted), null);
		}
		
		/// <summary>
		/// Begins an asynchronous search files operation.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="searchPattern">The search condition that must be satisfy by the searched file or directory.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <param name="callback">A callback method to invoke when the operation completes.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, string searchPattern, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState) {
			return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchPattern != null ? new NameSearchCondition(searchPattern) : null, fileFound, callback, userState);
		}
		
		/// <summary>
		/// Begins an asynchronous search files operation.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="searchPattern">The search condition that must be satisfy by the searched file or directory.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, string searchPattern, FileFoundDelegate fileFound, object userState) {
			return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchPattern, fileFound, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnSearchCompleted), userState);
		}
		
		/// <summary>
		/// Begins an asynchronous search files operation.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="searchPattern">The search condition that must be satisfy by the searched file or directory.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, string searchPattern, FileFoundDelegate fileFound) {
			return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchPattern, fileFound, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnSearchCompleted), null);
		}
		
		/// <summary>
		/// Begins an asynchronous search files operation.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <param name="callback">A callback method to invoke when the operation completes.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, FileFoundDelegate fileFound, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState) {
			CheckDirectoryPath(directoryPath, "directoryPath");
			return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, (SearchCondition)null, fileFound, callback, userState);
		}
		
		/// <summary>
		/// Begins an asynchronous search files operation.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <param name="userState">A user-defined object that qualifies or contains information about an asynchronous operation.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, FileFoundDelegate fileFound, object userState) {
			return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, fileFound, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnSearchCompleted), userState);
		}
		
		/// <summary>
		/// Begins an asynchronous search files operation.
		/// </summary>
		/// <param name="directoryPath">The path of the directory to be searched.</param>
		/// <param name="recursive">Specifies whether to search the subdirectories of the directory.</param>
		/// <param name="includesFiles">Specifies whether to add files to the return value.</param>
		/// <param name="includesDirectories">Specifies whether to add directories to the return value.</param>
		/// <param name="fileFound">The delegate representing the method used to check whether files or sub-directories match the specified search condition.</param>
		/// <returns>An <see cref="ComponentPro.Threading.AsyncResult"/> that references the asynchronous request.</returns>
		public ExtendedAsyncResult<FileInfoCollection> SearchAsync(string directoryPath, bool recursive, bool includesFiles, bool includesDirectories, FileFoundDelegate fileFound) {
			return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, fileFound, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnSearchCompleted), null);
		}
	}
}
