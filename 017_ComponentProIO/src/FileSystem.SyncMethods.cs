using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Collections;
using System.Security.Cryptography;
using ComponentPro.Diagnostics;

namespace ComponentPro.IO
{
	/// <summary>	
	/// Provides architecture for developing a file system component.
	/// </summary>
	public abstract partial class FileSystem : Component, IAsyncOperationOwner, IFileSystem, ITraceSource
	{
		#region Constructor, Destructor, Fields

		/// <summary>
		/// Bit flag tested by CheckSourceFileSystemSizeBeforeTransfering. When set, the source
		/// length is re-read before the transfer starts. It can be OR-ed with the destination flag,
		/// so a value of 6 enables both checks.
		/// </summary>
		private const int CheckSourceFileSystemSizeBeforeTransferringFlag = 2;
		/// <summary>
		/// Bit flag tested by CheckSourceFileSystemSizeBeforeTransfering. When set, a transfer that
		/// would resume exactly at the destination's known end is moved to the destination's
		/// refreshed length.
		/// </summary>
		private const int CheckDestinationSizeBeforeTransferringFlag = 4;

#if TRANSFER_INTENTS // left out of the build: the transfer-task list of the transfer-intent engine, never read
		private List<TransferTask> transferTasks = new List<TransferTask>();
#endif
		private GetItemInfoParts defaultGetItemInfoParts = GetItemInfoParts.All;
		private int cloneBufferSize = 100;
		private bool putBoundaryOnPureFileCopy = true;

		/// <summary>
		/// Base constructor for concrete file systems. It only assigns the per-instance id.
		/// </summary>
		protected FileSystem()
		{
			// Interlocked.Increment keeps ids distinct even when several instances are constructed
			// on different threads at once. A plain ++ could hand two instances the same id.
			this._instanceId = Interlocked.Increment(ref _instanceCounter);
		}

		#endregion

		#region Delete Method Overloads

		/// <overloads> Deletes data item on this file system. </overloads>
		/// <summary> Asynchronously deletes data item on this file system in the specified file path, with optional recursion and search criteria 
		/// , and an optional user object to identify this asynchronous operation. </summary>	
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="recursive"> Indicates whether sub directories and files should also be deleted. </param>
		/// <param name="deleteEmptyDirectory"> Indicates whether empty directories should also be deleted. </param>		
		/// <param name="searchCondition"> Specifies the search criteria. </param>		
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory,
			SearchCondition searchCondition)
		{
			// Delegates with OnDeleteCompleted as the callback and no user state, so completion is
			// reported only through this class's own handler.
			return this.DeleteAsync(baseDirectoryPath, recursive, deleteEmptyDirectory, searchCondition, OnDeleteCompleted, null);
		}
		/// <summary> Deletes data item on this file system in the specified file path, with optional recursion, an optional user object to identify 
		/// this asynchronous operation, and a callback method that is invoked when the operation completes. </summary>
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="recursive"> Indicates whether sub directories and files should also be deleted. </param>
		/// <param name="deleteEmptyDirectory"> Indicates whether empty directories should also be deleted. </param>		
		/// <param name="callback"> An optional asynchronous callback, to be invoked when the operation completes. You can set this parameter to null if you will monitor an operation 
		/// progressing using <see cref="FileSystem" />'s events </param>
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns a <see cref="Task{TExtra}" /> object that references the properties of this asynchronous operation. You will 
		/// need this object if you want to cancel this operation. </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// ResolvePath may rewrite the path in place. Its return value decides whether the base
			// directory itself is part of the delete, so it has to run before the path is passed
			// on.
			bool includeBaseDirectory = TrimDirectoryPath(ref baseDirectoryPath);
			// This overload never has a file subset or tree building, and it searches with no
			// condition.
			return this.DeleteAsync(baseDirectoryPath, includeBaseDirectory, null, false, recursive, deleteEmptyDirectory, null,
				callback, userState);
		}
		/// <summary> Asynchronously deletes data item on this file system in the specified file path, with optional recursion, and an optional 
		/// user object to identify this asynchronous operation. </summary>		
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="recursive"> Indicates whether sub directories and files should also be deleted. </param>
		/// <param name="deleteEmptyDirectory"> Indicates whether empty directories should also be deleted. </param>
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory, object userState)
		{
			return this.DeleteAsync(baseDirectoryPath, recursive, deleteEmptyDirectory, OnDeleteCompleted, userState);
		}
		/// <summary> Asynchronously deletes>data item on this file system in the specified file path, and with optional recursion. </summary>		
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="recursive"> Indicates whether sub directories and files should also be deleted. </param>
		/// <param name="deleteEmptyDirectory"> Indicates whether empty directories should also be deleted. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, bool deleteEmptyDirectory)
		{
			return this.DeleteAsync(baseDirectoryPath, recursive, deleteEmptyDirectory, OnDeleteCompleted, null);
		}
		/// <summary> Deletes data item on this file system in the specified file path, with optional recursion, with search criteria, an optional user object to identify 
		/// this asynchronous operation, and a callback method that is invoked when the operation completes. </summary>		
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="recursive"> Indicates whether sub directories and files should also be deleted. </param>		
		/// <param name="searchCondition"> Specifies the search criteria. </param>		
		/// <param name="callback"> An optional asynchronous callback, to be invoked when the operation completes. You can set this parameter to null if you will monitor an operation 
		/// progressing using <see cref="FileSystem" />'s events </param>
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns a <see cref="Task{TExtra}" /> object that references the properties of this asynchronous operation. You will 
		/// need this object if you want to cancel this operation. </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, SearchCondition searchCondition,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// Unlike the overloads that take no search condition, this one does not call
			// ResolvePath. The base directory is always excluded, and empty directories are always
			// deleted.
			return this.DeleteAsync(baseDirectoryPath, false, null, false, recursive, true, searchCondition, callback, userState);
		}
		/// <summary> Asynchronously deletes data item on this file system in the specified file path, with optional recursion, with search criteria, and an optional 
		/// user object to identify this asynchronous operation. </summary>		
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="recursive"> Indicates whether sub directories and files should also be deleted. </param>		
		/// <param name="searchCondition"> Specifies the search criteria. </param>		
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, SearchCondition searchCondition, object userState)
		{
			return this.DeleteAsync(baseDirectoryPath, recursive, searchCondition, OnDeleteCompleted, userState);
		}
		/// <summary> Asynchronously deletes data item on this file system in the specified file path, with optional recursion and search criteria. </summary>		
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="recursive"> Indicates whether sub directories and files should also be deleted. </param>		
		/// <param name="searchCondition"> Specifies the search criteria. </param>		
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, SearchCondition searchCondition)
		{
			return this.DeleteAsync(baseDirectoryPath, recursive, searchCondition, OnDeleteCompleted, null);
		}
		/// <summary> Deletes data item on this file system in the specified file path, with optional recursion, an optional user object to identify 
		/// this asynchronous operation, and a callback method that is invoked when the operation completes. </summary>
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="recursive"> Indicates whether sub directories and files should also be deleted. </param>		
		/// <param name="callback"> An optional asynchronous callback, to be invoked when the operation completes. You can set this parameter to null if you will monitor an operation 
		/// progressing using <see cref="FileSystem" />'s events </param>
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns a <see cref="Task{TExtra}" /> object that references the properties of this asynchronous operation. You will 
		/// need this object if you want to cancel this operation. </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState)
		{
			// Same resolution step as the overload with deleteEmptyDirectory. The resolved path
			// and the inclusion flag must come from the same call.
			bool includeBaseDirectory = TrimDirectoryPath(ref baseDirectoryPath);
			// Empty directories are always removed in this overload; there is no parameter to turn
			// that off.
			return this.DeleteAsync(baseDirectoryPath, includeBaseDirectory, null, false, recursive, true, null, callback, userState);
		}
		/// <summary> Asynchronously deletes data item on this file system in the specified file path, with optional recursion, and an optional 
		/// user object to identify this asynchronous operation. </summary>	
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="recursive"> Indicates whether sub directories and files should also be deleted. </param>		
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive, object userState)
		{
			return this.DeleteAsync(baseDirectoryPath, recursive, OnDeleteCompleted, userState);
		}
		/// <summary> Asynchronously deletes>data item on this file system in the specified file path, and with optional recursion. </summary>		
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="recursive"> Indicates whether sub directories and files should also be deleted. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool recursive)
		{
			return this.DeleteAsync(baseDirectoryPath, recursive, OnDeleteCompleted, null);
		}
		/// <summary> Asynchronously deletes data item on this file system in the specified file path, with an optional user object to identify this asynchronous operation, 
		/// and a callback method that is invoked when the operation completes. </summary>
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="callback"> An optional asynchronous callback, to be invoked when the operation completes. You can set this parameter to null if you will monitor an operation 
		/// progressing using <see cref="FileSystem" />'s events </param>
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns a <see cref="Task{TExtra}" /> object that references the properties of this asynchronous operation. You will 
		/// need this object if you want to cancel this operation. </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback,
			object userState)
		{
			// With no recursion argument, the delete defaults to recursive, so everything under
			// the path is targeted.
			return this.DeleteAsync(baseDirectoryPath, true, callback, userState);
		}
		/// <summary> Asynchronously deletes data item on this file system in the specified file path, with an optional user object to identify this asynchronous operation. </summary>
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, object userState)
		{
			return this.DeleteAsync(baseDirectoryPath, OnDeleteCompleted, userState);
		}
		/// <summary> Asynchronously deletes data item on this file system in the specified file path. </summary>
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath)
		{
			return this.DeleteAsync(baseDirectoryPath, OnDeleteCompleted, null);
		}

		/// <summary> Deletes data item on this file system in the specified file path, with optional recursion, search criteria, optional copy 
		/// of files found on a different file system than source file system, an optional user object to identify 
		/// this asynchronous operation, and a callback method that is invoked when the operation completes. </summary>
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="includeBaseDirectory"> Indicates whether or not the directory set as base directory for the operation is included. </param>
		/// <param name="filesToDelete"> A subset of file paths to delete. If null, all files under the <i>baseDirectoryPath</i> 
		/// are subject to copying. Note that if this flag is not null, you cannot specify anything to <i>recursive</i> and 
		/// <i>searchCriteria</i> arguments because they are useless in this case. </param>
		/// <param name="buildTree"> Indicates whether or not to save tree structure gathered with a search operation. </param>
		/// <param name="recursive"> Indicates whether or not to search subdirectories. This argument is meaningless 
		/// if the <i>filesToDelete</i> flag is specified, so that you should keep it false in this case. </param>
		/// <param name="deleteEmptyDirectory"> Indicates whether or not to delete empty directories. </param>
		/// <param name="searchCondition"> Criteria to find files to delete. This argument is meaningless 
		/// if the <i>filesToDelete</i> flag is specified, so that you should keep it null in this case. 
		/// -or- a null reference (Nothing in Visual Basic) to find all data item. </param>
		/// <param name="callback"> An optional asynchronous callback, to be invoked when the operation completes. You can set this parameter to null if you will monitor an operation 
		/// progressing using <see cref="FileSystem" />'s events </param>
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory, System.Collections.IEnumerable filesToDelete,
			bool buildTree, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{			
			// Symbolic links are always skipped by deletes started through this overload; the
			// caller cannot choose another action here.
			MultiFileOperationOptions options = new MultiFileOperationOptions(buildTree, recursive, searchCondition, SymlinksResolveAction.Skip);
			// The base directory and file subset combination is checked here, before the options
			// object is handed on to the overload that runs the operation.
			ValidateDeleteArguments(baseDirectoryPath, filesToDelete, options);
			return this.DeleteAsync(baseDirectoryPath, includeBaseDirectory, filesToDelete, deleteEmptyDirectory, options, callback, userState);
		}
		/// <summary> Asynchronously deletes data item on this file system in the specified file path, with optional recursion, search criteria, optional copy 
		/// of files found on a different file system than source file system, and an optional user object to identify this asynchronous operation. </summary>
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="includeBaseDirectory"> Indicates whether or not the directory set as base directory for the operation is included. </param>
		/// <param name="filesToDelete"> A subset of file paths to delete. If null, all files under the <i>baseDirectoryPath</i> 
		/// are subject to copying. Note that if this flag is not null, you cannot specify anything to <i>recursive</i> and 
		/// <i>searchCriteria</i> arguments because they are useless in this case. </param>
		/// <param name="buildTree"> Indicates whether or not to save tree structure gathered with a search operation. </param>
		/// <param name="recursive"> Indicates whether or not to search subdirectories. This argument is meaningless 
		/// if the <i>filesToDelete</i> flag is specified, so that you should keep it false in this case. </param>
		/// <param name="deleteEmptyDirectory"> Indicates whether or not to delete empty directories. </param>
		/// <param name="searchCondition"> Criteria to find files to delete. This argument is meaningless 
		/// if the <i>filesToDelete</i> flag is specified, so that you should keep it null in this case. 
		/// -or- a null reference (Nothing in Visual Basic) to find all data item. </param>
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory,
			System.Collections.IEnumerable filesToDelete, bool buildTree, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition,
			object userState)
		{
			return this.DeleteAsync(baseDirectoryPath, includeBaseDirectory, filesToDelete, buildTree, recursive, deleteEmptyDirectory, searchCondition,
				OnDeleteCompleted, userState);
		}
		/// <summary> Asynchronously deletes data item on this file system in the specified file path, with optional recursion, search criteria, and optional copy 
		/// of files found on a different file system than source file system. </summary>
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="includeBaseDirectory"> Indicates whether or not the directory set as base directory for the operation is included. </param>
		/// <param name="filesToDelete"> A subset of file paths to delete. If null, all files under the <i>baseDirectoryPath</i> 
		/// are subject to copying. Note that if this flag is not null, you cannot specify anything to <i>recursive</i> and 
		/// <i>searchCriteria</i> arguments because they are useless in this case. </param>
		/// <param name="buildTree"> Indicates whether or not to save tree structure gathered with a search operation. </param>
		/// <param name="recursive"> Indicates whether or not to search subdirectories. This argument is meaningless 
		/// if the <i>filesToDelete</i> flag is specified, so that you should keep it false in this case. </param>
		/// <param name="deleteEmptyDirectory"> Indicates whether or not to delete empty directories. </param>
		/// <param name="searchCondition"> Criteria to find files to delete. This argument is meaningless 
		/// if the <i>filesToDelete</i> flag is specified, so that you should keep it null in this case. 
		/// -or- a null reference (Nothing in Visual Basic) to find all data item. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory,
			System.Collections.IEnumerable filesToDelete, bool buildTree, bool recursive, bool deleteEmptyDirectory, SearchCondition searchCondition)
		{
			return this.DeleteAsync(baseDirectoryPath, includeBaseDirectory, filesToDelete, buildTree, recursive, deleteEmptyDirectory, 
				searchCondition, OnDeleteCompleted, null);
		}

		/// <summary> Deletes data item on this file system in the specified file path, with optional copy of files found on a different file system than 
		/// source file system, an optional user object to identify this asynchronous operation, and a callback method that is invoked when 
		/// the operation completes. </summary>
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="includeBaseDirectory"> Indicates whether or not the directory set as base directory for the operation is included. </param>
		/// <param name="filesToDelete"> A subset of file paths to delete. If null, all files under the <i>baseDirectoryPath</i> 
		/// are subject to copying. Note that if this flag is not null, you cannot specify anything to <i>recursive</i> and 
		/// <i>searchCriteria</i> arguments because they are useless in this case. </param>
		/// <param name="deleteEmptyDirectory"> Indicates whether or not to delete empty directories. </param>
		/// <param name="options"> Selectable performance options for the operation. </param>
		/// <param name="callback"> An optional asynchronous callback, to be invoked when the operation completes. You can set this parameter to null if you will monitor an operation 
		/// progressing using <see cref="FileSystem" />'s events </param>
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory, IEnumerable filesToDelete,
			bool deleteEmptyDirectory, MultiFileOperationOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, 
			object userState)
		{
			// This check also runs for callers who build MultiFileOperationOptions themselves and
			// call this overload directly.
			ValidateDeleteArguments(baseDirectoryPath, filesToDelete, options);
			// DeleteSync receives these five values in exactly this order, so the array must
			// change together with that method's signature.
			return AsyncHelper.RunAsync<FileSystemTransferStatistics>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), 9,
				new object[] { baseDirectoryPath, includeBaseDirectory, filesToDelete, deleteEmptyDirectory, options });
		}
		/// <summary> Asynchronously deletes data item on this file system in the specified file path, with optional copy 
		/// of files found on a different file system than source file system, and an optional user object to identify this asynchronous operation. </summary>
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="includeBaseDirectory"> Indicates whether or not the directory set as base directory for the operation is included. </param>
		/// <param name="filesToDelete"> A subset of file paths to delete. If null, all files under the <i>baseDirectoryPath</i> 
		/// are subject to copying. Note that if this flag is not null, you cannot specify anything to <i>recursive</i> and 
		/// <i>searchCriteria</i> arguments because they are useless in this case. </param>
		/// <param name="deleteEmptyDirectory"> Indicates whether or not to delete empty directories. </param>
		/// <param name="options"> Selectable performance options for the operation. </param>
		/// <param name="userState"> An optional user-supplied object that uniquely identifies this asynchronous operation. This object is passed to the <i>callback</i> 
		/// method when the asynchronous operation is completed. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory, 
			IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options, 
			object userState)
		{
			return this.DeleteAsync(baseDirectoryPath, includeBaseDirectory, filesToDelete, deleteEmptyDirectory, options, OnDeleteCompleted, userState);
		}
		/// <summary> Asynchronously deletes data item on this file system in the specified file path, with optional copy 
		/// of files found on a different file system than source file system. </summary>
		/// <param name="baseDirectoryPath"> Specifies the file path of the base directory to delete. </param>
		/// <param name="includeBaseDirectory"> Indicates whether or not the directory set as base directory for the operation is included. </param>
		/// <param name="filesToDelete"> A subset of file paths to delete. If null, all files under the <i>baseDirectoryPath</i> 
		/// are subject to copying. Note that if this flag is not null, you cannot specify anything to <i>recursive</i> and 
		/// <i>searchCriteria</i> arguments because they are useless in this case. </param>
		/// <param name="deleteEmptyDirectory"> Indicates whether or not to delete empty directories. </param>
		/// <param name="options"> Selectable performance options for the operation. </param>
		/// <returns> Returns an object reference that identifies this asynchronous operation </returns>
		public Task<FileSystemTransferStatistics> DeleteAsync(string baseDirectoryPath, bool includeBaseDirectory,
			IEnumerable filesToDelete, bool deleteEmptyDirectory, MultiFileOperationOptions options)
		{
			return this.DeleteAsync(baseDirectoryPath, includeBaseDirectory, filesToDelete, deleteEmptyDirectory, options, OnDeleteCompleted, null);
		}
		#endregion

		#region Misc Sync Methods

		/// <summary>
		/// Path.GetInvalidFileNameChars returns a new array on every call. Keeping one per instance
		/// avoids allocating it each time a name is checked.
		/// </summary>
		private char[] invalidFileNameChars = Path.GetInvalidFileNameChars();

		#region Copying, Moving, etc.

		#region FileSystem-to-FileSystem Transfers

		/// <summary>
		/// Throws only when both sides are the same instance and the source lacks
		/// SameSystemFileCopy. Copies between different instances are never rejected here, whatever
		/// their features.
		/// </summary>
		internal static void CheckFileSystemCapability(FileSystem sourceFileSystem, FileSystem destinationFileSystem)
		{
			// The casts to object force a reference comparison even if an equality operator is
			// ever overloaded for FileSystem. Two distinct objects describing the same location
			// count as different file systems.
			if ((sourceFileSystem.FileSystemFeatures & FileSystemFeatures.SameSystemFileCopy) == 0 && (object)sourceFileSystem == (object)destinationFileSystem) 
				throw new InvalidOperationException("The file system does not allow copying files on the same file system.");
		}

		/// <summary>
		/// Static because both file systems come from the info objects. The source system is taken
		/// from sourceFile.FileSystem, not from an instance.
		/// </summary>
		public static long CopyTo(FileInfoBase sourceFile, FileInfoBase destinationFile)
		{			
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (destinationFile == null) throw new ArgumentNullException("destinationFile");
			FileSystem.CheckFileSystemCapability(sourceFile.FileSystem, destinationFile.FileSystem);

			// Offsets of 0 and a length of -1 are passed. -1 is the same value ResumeCopySync uses
			// for a progress item created without a total byte count.
			ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(null, 
				sourceFile.FileSystem, sourceFile, null, null,
				0L, destinationFile.FileSystem, destinationFile, null, null, 0L, -1L);
			// Returns the number of bytes actually copied as reported by the progress-item
			// overload, which may differ from the source length.
			return CopyToSync(progressItem, null);
		}
		
		/// <summary>
		/// The destination path is validated by the destination file system, since each system has
		/// its own invalid path characters.
		/// </summary>
		public long CopyTo(FileInfoBase sourceFile, FileSystem destinationFileSystem, string destinationFileName)
		{
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (destinationFileSystem == null) throw new ArgumentNullException("destinationFileSystem");
			FileSystem.CheckFileSystemCapability(sourceFile.FileSystem, destinationFileSystem);
			destinationFileSystem.ValidatePath(destinationFileName, "destinationFileName");

			ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(null, 
				this, sourceFile, null, null,
			0L, destinationFileSystem, null, destinationFileName, null, 0L, -1L);
			return CopyToSync(progressItem, null);
		}

		/// <summary>
		/// The source path is validated against this file system's rules and the destination path
		/// against the destination's. The capability check runs between them, so a same-system copy
		/// on a system without SameSystemFileCopy fails before the destination path is examined.
		/// </summary>
		public long CopyTo(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath)
		{
			this.ValidatePath(sourceFilePath, "sourceFilePath");
			if (destinationFileSystem == null) throw new ArgumentNullException("destinationFileSystem");
			FileSystem.CheckFileSystemCapability(this, destinationFileSystem);
			destinationFileSystem.ValidatePath(destinationFilePath, "destinationFilePath");

			ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(null, 
				this, null, sourceFilePath, null,
			0L, destinationFileSystem, null, destinationFilePath, null, 0L, -1L);
			return CopyToSync(progressItem, null);
		}

		/// <summary>
		/// A negative source offset is rejected outright. The destination offset and the length go
		/// through ArgumentValidator.CheckOffsetAndLength together, so their combined limits are
		/// decided there.
		/// </summary>
		public long CopyTo(FileInfoBase sourceFile, long length, FileInfoBase destinationFile, long sourceOffset, long destinationOffset)
		{
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (destinationFile == null) throw new ArgumentNullException("destinationFile");
			FileSystem.CheckFileSystemCapability(sourceFile.FileSystem, destinationFile.FileSystem);
			if (sourceOffset < 0L) throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
			ArgumentChecks.CheckOffsetAndLength(destinationOffset, "destinationOffset", length, "length");
            
			ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(null, 
				this, sourceFile, null, null,
			sourceOffset, destinationFile.FileSystem, destinationFile, null, null, destinationOffset, length); 
			return CopyToSync(progressItem, null);
		}

		/// <summary>
		/// Same argument checks as the overload that takes a destination FileInfoBase. The
		/// destination is named by path on the given file system instead.
		/// </summary>
		public long CopyTo(FileInfoBase sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath,
			long sourceOffset, long destinationOffset)
		{
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (destinationFileSystem == null) throw new ArgumentNullException("destinationFileSystem");
			FileSystem.CheckFileSystemCapability(sourceFile.FileSystem, destinationFileSystem);
			destinationFileSystem.ValidatePath(destinationFilePath, "destinationFilePath");
			if (sourceOffset < 0L) throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
			ArgumentChecks.CheckOffsetAndLength(destinationOffset, "destinationOffset", length, "length");

			ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(null, 
				this, sourceFile, null, null,
			sourceOffset, destinationFileSystem, null, destinationFilePath, null, destinationOffset, length);  
			return CopyToSync(progressItem, null);
		}

		/// <summary>
		/// Path-based variant of the ranged copy. Both paths are validated before the offsets are
		/// checked.
		/// </summary>
		public long CopyTo(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath,
			long sourceOffset, long destinationOffset)
		{
			this.ValidatePath(sourceFilePath, "sourceFilePath");
			if (destinationFileSystem == null) throw new ArgumentNullException("destinationFileSystem");
			FileSystem.CheckFileSystemCapability(this, destinationFileSystem);
			destinationFileSystem.ValidatePath(destinationFilePath, "destinationFilePath");
			if (sourceOffset < 0L) throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
			ArgumentChecks.CheckOffsetAndLength(destinationOffset, "destinationOffset", length, "length");

			ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(null, 
				this, null, sourceFilePath, null,
			sourceOffset, destinationFileSystem, null, destinationFilePath, null, destinationOffset, length);  
			return CopyToSync(progressItem, null);
		}

		#endregion

		#region FileSystem-to-Stream Transfers

		/// <summary>
		/// Stream destination. No capability check is made because no second file system is
		/// involved, and the stream is handed to the progress item as the destination.
		/// </summary>
		public long CopyTo(FileInfoBase sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset)
		{
			if (sourceFile == null) throw new ArgumentNullException("sourceFile");
			if (destStream == null) throw new ArgumentNullException("destStream");
			if (sourceOffset < 0L) throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
			ArgumentChecks.CheckOffsetAndLength(destinationOffset, "destinationOffset", length, "length");

			ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(null, 
				this, sourceFile, null, null,
			sourceOffset, null, null, null, destStream, destinationOffset, length);  
			return CopyToSync(progressItem, null);
		}

		/// <summary>
		/// Path-based source copied into a stream. Apart from how the source is named, the checks
		/// are the same as the FileInfoBase overload.
		/// </summary>
		public long CopyTo(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset)
		{
			this.ValidatePath(sourceFilePath, "sourceFilePath");
			if (destStream == null) throw new ArgumentNullException("destStream");
			if (sourceOffset < 0L) throw new ArgumentOutOfRangeException("sourceOffset", "Argument is out of range of valid values.");
			ArgumentChecks.CheckOffsetAndLength(destinationOffset, "destinationOffset", length, "length");

			ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(null, 
				this, null, sourceFilePath, null,
			sourceOffset, null, null, null, destStream, destinationOffset, length);  
			return CopyToSync(progressItem, null);
		}

		#endregion

		/// <summary>
		/// Copies a source file to a destination file or stream synchronously. The method returns number of bytes actually copied.
		/// </summary>
		/// <param name="sourceFileInfo">A source <see cref="FileInfoBase" /> object for a source file.</param>
		/// <param name="sourceFilePath">The source file path. The argument is ignored if the <c>sourceFileInfo</c> flag is not null.</param>
		/// <param name="sourceOffset">Offset into the source file.</param>
		/// <param name="destinationFileSystem">The destination file system.</param>
		/// <param name="destinationFileInfo">A destination <see cref="FileInfoBase" /> object for a destination file.</param>
		/// <param name="destinationFilePath">The destination file path. The argument is ignored if the <c>destinationFileInfo</c> flag is not null.</param>
		/// <param name="length">The file length which is the max number of bytes to be copied.</param>
		/// <param name="destinationOffset">Offset into the destination file.</param>
		/// <param name="asyncOp">Asynchronous invocation state</param>
		/// <returns>Number of bytes actually copied.</returns>
		protected internal long CopyToSync(FileInfoBase sourceFileInfo, string sourceFilePath, long sourceOffset,
			FileSystem destinationFileSystem, FileInfoBase destinationFileInfo, string destinationFilePath,
			long destinationOffset, long length, AsyncOperation asyncOp)
		{
			ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(asyncOp, 
				this, sourceFileInfo, sourceFilePath, null, sourceOffset,
			destinationFileSystem, destinationFileInfo, destinationFilePath, null, destinationOffset, length);  
			return CopyToSync(progressItem, asyncOp);
		}

		/// <summary>
		/// Copies a source file to a destination file or stream synchronously. 
		/// The method returns number of bytes actually copied.
		/// </summary>
		/// <param name="sourceFileInfo">A source <see cref="FileInfoBase" /> object for a source file.</param>
		/// <param name="sourceFilePath">The source file path. The argument is ignored if the <c>sourceFileInfo</c> flag is not null.</param>
		/// <param name="output">A stream as destination with offsets set.</param>
		/// <param name="sourceOffset">Offset into the source file.</param>
		/// <param name="length">The file length which is the max number of bytes to be copied.</param>
		/// <param name="asyncOp">Async operation object for reporting progress.</param>
		/// <returns>Number of bytes actually copied.</returns>		
		protected internal long CopyToSync(FileInfoBase sourceFileInfo, string sourceFilePath,
			Stream output, long sourceOffset, long length, AsyncOperation asyncOp)
		{			
			// The destination offset is fixed at 0. Positioning inside the output stream is left
			// to the stream as the caller set it up.
			ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(asyncOp, 
				this, sourceFileInfo, sourceFilePath, null, sourceOffset,
			null, null, null, output, 0L, length);
			return CopyToSync(progressItem, asyncOp);
		}

		/// <summary>Copies a stream from its offset to a file of a file system (Ftp's AppendFile and UploadUniqueFile); returns the bytes copied.</summary>
		protected internal static long CopyStreamTo(Stream source, long sourceOffset, FileSystem destinationFileSystem, FileInfoBase destinationFileInfo,
			string destinationFilePath, long destinationOffset, long length, AsyncOperation asyncOp)
		{
			return CopyToSync(FileSystemTransferStatistics.CreateStreamItem(asyncOp, new DiskFileSystem(), null, null, source, sourceOffset,
				destinationFileSystem, destinationFileInfo, destinationFilePath, null, destinationOffset, length), asyncOp);
		}

		/// <summary> Copies the part of a source file that is missing at the destination, starting at the destination's current length. </summary>
		/// <param name="sourceFileSystem"> File system on which the source file is found. </param>
		/// <param name="sourceFileInfo"> <see cref="FileInfoBase" /> object associated with the source file, or null if this object is unavailable. </param>
		/// <param name="sourceFilePath"> The source file path, used when <paramref name="sourceFileInfo" /> is null. </param>
		/// <param name="destinationFileSystem"> Destination file system where the source file should be copied to. </param>
		/// <param name="destinationFilePath"> The destination file path. </param>
		/// <param name="totalLength"> Receives the resulting length of the destination file. </param>
		/// <param name="asyncOp"> Async operation object for reporting progress. </param>
		/// <returns> Number of bytes copied, 0 if the destination already has the source's length, or -1 if the destination is longer than the source. </returns>
		internal static long ResumeCopySync(FileSystem sourceFileSystem, FileInfoBase sourceFileInfo, string sourceFilePath,
			FileSystem destinationFileSystem, string destinationFilePath, out long totalLength, AsyncOperation asyncOp)
		{			
			// Get information about destination file.
			FileInfoBase destinationFileInfo = destinationFileSystem.GetItemInfoSync(destinationFilePath, 
				destinationFileSystem.GetItemInfoPartsBeforeTransferring(sourceFileSystem, false) | GetItemInfoParts.Length, asyncOp);
			
			// A missing destination gives offset 0, so the whole source is copied. An existing one
			// makes its current length the resume point for both source and destination.
			long offset = destinationFileInfo != null ?  destinationFileInfo.Length : 0L;

			// Get information about source file.
			if (sourceFileInfo == null)
				sourceFileInfo = sourceFileSystem.GetItemInfoSync(sourceFilePath,
					sourceFileSystem.GetItemInfoPartsBeforeTransferring(destinationFileSystem, false) | GetItemInfoParts.Length, asyncOp);

			// Create progress item without total bytes count.
			ProgressFileItem progressItem = FileSystemTransferStatistics.CreateStreamItem(asyncOp,
				sourceFileSystem, sourceFileInfo, sourceFilePath, null, offset,
				destinationFileSystem, destinationFileInfo, destinationFilePath, null, offset, -1L);

			// Compare source and destination to identify whether or not copying actually is needed.
			if (destinationFileInfo != null && progressItem.SourceFileInfo.Length != -1L)
			{
				// A destination longer than the source cannot be a partial copy of it, so nothing
				// is written. totalLength reports the source length.
				if (destinationFileInfo.Length > progressItem.SourceFileInfo.Length)
				{
					totalLength = progressItem.SourceFileInfo.Length;
					return -1;
				}
				else if (destinationFileInfo.Length == progressItem.SourceFileInfo.Length)
				{
					totalLength = progressItem.SourceFileInfo.Length;
					return 0;
				}
			}

			// Copy file now
			long copied = CopyToSync(progressItem, asyncOp);
			// Worked example: a source of 1000 bytes and a destination of 400 bytes give offset
			// 400. 600 bytes are copied, and totalLength is 600 + 400 = 1000.
			totalLength = copied + offset;
			return copied;
		}

		/// <summary>
		/// Builds the whole "Unable to copy" message, not a file name. Either end may be a
		/// StreamItem, shown as "a stream" because it has no path.
		/// </summary>
		static string GetDisplayFileName(ProgressFileItem progressItem)
		{
            string sourceFileInfoName;
			if (progressItem.SourceFileInfo is StreamItem) sourceFileInfoName = "a stream";
            else sourceFileInfoName = "'" + progressItem.SourceFileInfo.FullName + "' on '" + progressItem.SourceFileInfo.FileSystem + '\'';

            string destFileInfoName;
            if (progressItem.DestinationFileInfo is StreamItem) destFileInfoName = "a stream";
            else destFileInfoName = "'" + progressItem.DestinationFileInfo.FullName + "' on '" + progressItem.DestinationFileInfo.FileSystem + '\'';

			return string.Format("Unable to copy file from {0} to {1}.", sourceFileInfoName, destFileInfoName);
		}

        #region CopyWith*** flags

		/// <summary>
		/// Re-reads lengths just before transferring, according to the two bit flags. It adjusts
		/// the statistics so byte totals and skipped counts match the refreshed values.
		/// </summary>
		internal static void CheckSourceFileSystemSizeBeforeTransfering(int flags, ProgressFileItem progressItem)
        {
            if ((flags & CheckSourceFileSystemSizeBeforeTransferringFlag) != 0)
            {
                // The source is refreshed only when its file system reports that some item info
                // parts must be fetched before transferring to this destination. A result of 0
                // means the cached length is used as is.
                if (progressItem.SourceFileInfo.FileSystem.GetItemInfoPartsBeforeTransferring(progressItem.DestinationFileInfo.FileSystem, true) != 0)
                {
                    // The old length is kept so the statistics can be corrected by the difference
                    // between old and new length after Refresh.
                    long lenBackup = progressItem.SourceFileInfo.Length;
                    // A failed Refresh means the source vanished after it was listed. This is
                    // raised as not-found, not copied as an empty file.
                    if (!progressItem.SourceFileInfo.Refresh()) throw new FileSystemItemNotFoundException(progressItem.SourceFileInfo);

                    // The total byte count is adjusted only when the statistics already track at
                    // least one file.
                    if (progressItem.TransferStatistics.TotalFiles > 0)
                        // Update total bytes count
                        progressItem.TransferStatistics.UpdateBytesToTransfer(lenBackup, 
							progressItem.SourceFileInfo.Length);
                }
            }

            if ((flags & CheckDestinationSizeBeforeTransferringFlag) != 0)
            {
                // The length comparison runs before Refresh, so it uses the destination length
                // known before refreshing. Refresh is called only when both offsets sit exactly at
                // that end. If Refresh fails, the offsets are left untouched.
                if (progressItem.SourceOffset == progressItem.DestinationOffset && progressItem.DestinationOffset == progressItem.DestinationFileInfo.Length &&
                    progressItem.DestinationFileInfo.Refresh())
                {
                    // The old offset is taken out of the skipped total and the refreshed length
                    // put back. For example, an offset of 400 with a refreshed length of 700
                    // raises TotalBytesSkipped by 300 net.
                    progressItem.TransferStatistics.TotalBytesSkipped -= progressItem.DestinationOffset;
                    progressItem.SourceOffset = progressItem.DestinationOffset = progressItem.DestinationFileInfo.Length; // Skip all bytes
                    progressItem.TransferStatistics.TotalBytesSkipped += progressItem.DestinationOffset;
                }
            }
        }

		#endregion

		#region State Engine

		/// <summary>
		/// Each completed copy bumps a counter and marks the engine CopyCompleted. The counter is
		/// what later lets it drop back to InLoop.
		/// </summary>
		internal virtual void OnCopyCompleted(Transferrer.Context context, FileSystemTransferStatistics statistics, AsyncOperation asyncOp)
		{
			this.loopState = LoopState.CopyCompleted;
			loopsTotal++;
		}

		/// <summary>
		/// Decrements only while above zero, so extra calls never drive the counter negative. The
		/// state returns to InLoop only when the last pending completion has been consumed.
		/// </summary>
		internal virtual void OnBeginCopyLoopContinuing(Transferrer.Context context, FileSystemTransferStatistics statistics, AsyncOperation asyncOp)
		{
			if (loopsTotal > 0)
			{
				loopsTotal--;
				if (loopsTotal == 0) this.loopState = LoopState.InLoop; // Engine returns to the state where only loop progress.
			}
		}

		internal virtual void OnFinishDummyFunctionCopyFile(Transferrer.Context context, FileSystemTransferStatistics statistics, AsyncOperation asyncOp)
		{

		}

		internal bool IsBeginCopyLoopPausing() { return this.loopState == LoopState.Pausing; }
		/// <summary>
		/// Resets to CopyCompleted while completions are still pending. The pausing state is
		/// cleared without losing the pending count.
		/// </summary>
		internal void L_ResetStateToInLoop() { this.loopState = this.loopsTotal > 0 ? LoopState.CopyCompleted : LoopState.InLoop; }

		protected LoopState LoopCurrentState { get { return this.loopState; } }
		protected int LoopsTotal { get { return this.loopsTotal; } }

		#endregion

		#endregion

		#region Directory Operations

		/// <summary>
		/// Ensures that a directory and all directories required are created on this file system specified by <paramref name="directoryPath"/>.
		/// The method returns true if the directory already exists, otherwise it indicates the directory has been created by this method call.
		/// </summary>
		/// <exception cref="UnauthorizedAccessException">
		/// <para>Write or read permission is denied.</para>
		/// </exception>
		/// <exception cref="FileSystemException">
		/// <para>Other type of file system exception.</para>
		/// </exception>
		/// <param name="directoryPath">The path of the directory to determine as existing.</param>
		/// <returns><b>true</b> if the directory already exists, otherwise <b>false</b>.</returns>
		public bool EnsuresDirectoryCreated(string directoryPath)
		{
			return this.EnsuresDirectoryCreatedSync(directoryPath, null, null);
		}

		/// <summary>
		/// Ensures that a directory and all directories required are created on this file system specified by <paramref name="directoryPath"/>.
		/// The method returns true if the directory already exists, otherwise it indicates the directory has been created by this method call.
		/// </summary>
		/// <exception cref="UnauthorizedAccessException">
		/// <para>Write or read permission is denied.</para>
		/// </exception>
		/// <exception cref="FileSystemException">
		/// <para>Other type of file system exception.</para>
		/// </exception>
		/// <param name="directoryPath">The path of the directory to determine as existing.</param>
		/// <param name="progressItem">The <see cref="ProgressFileItem"/> object to find the destination file
		/// index within the transferring operation.</param>
		/// <param name="asyncOp">An async operation information such as initiating thread, synchronization context.</param>
		/// <returns><b>true</b> if the directory already exists, otherwise <b>false</b>.</returns>
		protected internal virtual bool EnsuresDirectoryCreatedSync(string directoryPath, ProgressFileItem progressItem, AsyncOperation asyncOp)
		{
			// An empty path counts as existing and returns true without querying the file system.
			if (directoryPath.Length == 0 || this.DirectoryExistsSync(directoryPath, asyncOp)) return true;

			// Create a list within the function call.
			List<string> parentPaths = new List<string>();
			// Paths and progress items are kept in two parallel lists. Index x in one always
			// belongs to index x in the other.
			List<ProgressFileItem> parentProgressItems = new List<ProgressFileItem>();

			// The requested directory itself is the last entry to create. Each parent found
			// missing is inserted at the front, so creation later runs from the shallowest
			// directory down.
			parentPaths.Insert(0, directoryPath);
			parentProgressItems.Insert(0, progressItem);

			// Walks backwards one separator at a time and stops at the first parent that exists.
			// For "/a/b/c" with only "/a" present, the list becomes "/a/b", "/a/b/c".
			int idx = directoryPath.Length - 1;
			while (idx >= 0)
			{
				// The search starts one character before idx, so a trailing separator, as in
				// "/a/b/", is not taken as a split point. The parent found is "/a".
				int separatorIndex = idx - 1;
				while (separatorIndex >= 0 && !FileSystemPath.IsDirectorySeparator(directoryPath[separatorIndex], DirectorySeparators)) separatorIndex--;
				// A separator at index 0 is the root of a rooted path, and its parent is never
				// created or checked. A relative path with no separator left also ends here.
				if (separatorIndex <= 0) break;

				string parentDirPath = directoryPath.Substring(0, separatorIndex);
				// The progress item climbs to its parent in step with the path, before the
				// existence check, so both lists stay aligned even when the loop breaks.
				if (progressItem != null) progressItem = progressItem.Parent;
				if (this.DirectoryExistsSync(parentDirPath, asyncOp)) break;

				parentPaths.Insert(0, parentDirPath);
				parentProgressItems.Insert(0, progressItem);
				idx = separatorIndex - 1;
			}

			// Creation runs top-down because each directory needs its parent to exist first.
			for (int x = 0; x < parentPaths.Count; x++)
			{
				progressItem = parentProgressItems[x];
				if (progressItem == null)
					this.CreateDirectorySync(parentPaths[x], null, asyncOp);
				else if (progressItem.State != TransferState.DirectoryCreated)
					this.CreateDirectorySync(parentPaths[x], progressItem, asyncOp);
				// a parent the transfer has created already is skipped; the folders under it are still made
			}

			return false;
		}

		internal void ThrowIfCanceled(object state, FileInfoBase fileInfo)
		{
			if (this.IsCanceling(state)) throw new FileSystemOperationCanceledException("The operation was canceled.", fileInfo);
		}

		internal void ThrowIfCanceled(object state, ProgressFileItem progressItem)
		{
			if (this.IsCanceling(state)) throw new FileSystemOperationCanceledException("The operation was canceled.", progressItem);
		}

		/// <summary>
		/// A pause is surfaced as FileSystemOperationCanceledException, the same type a cancel
		/// throws. Callers cannot tell them apart by exception type.
		/// </summary>
		internal void ThrowIfLoopPausing(FileInfoBase fileInfo)
		{
			if (this.IsBeginCopyLoopPausing()) throw new FileSystemOperationCanceledException("The operation was canceled.", fileInfo);
		}

		internal void ThrowIfLoopPausing(ProgressFileItem progressItem)
		{
			if (this.IsBeginCopyLoopPausing()) throw new FileSystemOperationCanceledException("The operation was canceled.", progressItem);
		}

		#endregion

		#region Misc Sync Methods

		public virtual string CreateDirectory(string path)
		{
			this.ValidatePath(path, "path");
			return this.CreateDirectorySync(path, null, null);
		}
		public virtual void DeleteDirectory(string path)
		{
			this.ValidatePath(path, "path");
			this.DeleteDirectorySync(path, null, null);
		}
		#endregion

		#region Content Operations
		/// <summary>
		/// Displays the contents of the specified directory and optionally its subdirectories.
		/// </summary>
		/// <exception cref="InvalidOperationException">
		/// <para>At least one of the directories of <paramref name="path"/> does not exist.</para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="path"/> contains invalid characters.</para>
		/// <para>-or-</para>
		/// <para><paramref name="path"/> is an empty string (""), contains only white space, or does not contain characters.</para>
		/// </exception>
		/// <exception cref="UnauthorizedAccessException">
		/// <para>Read permission is denied.</para>
		/// </exception>
		/// <param name="path">The specified directory to check for content.</param>
		/// <param name="searchCondition">A search condition to filter the items found, or a null reference (Nothing in Visual Basic).</param>
		/// <param name="recursive">true if search subdirectories, otherwise false.</param>
		/// <returns>An <see cref="FileInfoCollection"/> object contained resulting file and directory information found.</returns>
		public FileInfoCollection ListDirectory(string path, SearchCondition searchCondition, bool recursive)
		{
			// Unlike the other ListDirectory overloads, this one goes through Search with
			// SearchConditionFileTypes.Any, and it is the one that can recurse.
			return this.Search(path, recursive, SearchConditionFileTypes.Any, searchCondition, null);
		}

		public virtual FileInfoCollection ListDirectory()
		{
			// A null path is passed for both path arguments, so the listing target is left to
			// ListDirectorySync.
			return this.ListDirectorySync(null, null, null, ListDirFlags.None, null);
		}
		public virtual FileInfoCollection ListDirectory(SearchCondition searchCondition)
		{
			return this.ListDirectorySync(null, null, searchCondition, ListDirFlags.None, null);
		}
		public virtual FileInfoCollection ListDirectory(string path)
		{
			return this.ListDirectorySync(path, path, null, ListDirFlags.None, null);
		}
		public virtual FileInfoCollection ListDirectory(string path, SearchCondition searchCondition)
		{
			return this.ListDirectorySync(path, path, searchCondition, ListDirFlags.None, null);
		}
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public virtual FileInfoCollection ListDirectory(string path, SearchCondition searchCondition, int flags)
		{
			// The int is cast straight to ListDirFlags. An enum cast does not check that the value
			// is a defined member.
			return this.ListDirectorySync(path, path, searchCondition, (ListDirFlags)flags, null);
		}

		#region Misc Sync Methods
		public virtual string[] ListName()
		{
			return this.ListNameSync(null, null, null);
		}
		public virtual string[] ListName(string path)
		{
			return this.ListNameSync(path, null, null);
		}
		public virtual string[] ListName(string path, SearchCondition searchCondition)
		{
			return this.ListNameSync(path, searchCondition, null);
		}
		/// <summary>
		/// Returns only the Name of each listed item, in listing order, with an empty array when
		/// the listing is empty.
		/// </summary>
		protected internal virtual string[] ListNameSync(string path, SearchCondition searchCondition, AsyncOperation asyncOp)
		{
			FileInfoCollection contents = this.ListDirectorySync(path, path, searchCondition, ListDirFlags.None, asyncOp);
			string[] returnValue = new string[contents.Count];
			for (int i = 0; i < contents.Count; i++)
				returnValue[i] = contents[i].Name;
			return returnValue;
		}
		#endregion
		#endregion

		#region Misc Sync Methods

		public virtual bool DirectoryExists(string directoryPath)
		{
			this.ValidatePath(directoryPath, "directoryPath");
			return this.DirectoryExistsSync(directoryPath, null);
		}

		/// <summary> Throws an error if the path is not valid. </summary>		
		/// <exception cref="ArgumentEmptyException">
		/// <paramref name="path" /> is an empty string . 
		/// </exception>
		/// <exception cref="PathIllegalException">
		/// <paramref name="path" /> contains one or more invalid characters defined in <see cref="InvalidPathChars" />. 
		/// </exception>
		/// <param name="path"> File path to validate </param>		
		/// <param name="paramName"> Name of the parameter to which <paramref name="path" /> is passed. </param>		
		/// <remarks> Use this method to validate file paths. </remarks>
		protected internal virtual void ValidatePath(string path, string paramName)
		{
			FileSystemPath.ValidatePath(path, paramName, InvalidPathChars);
		}

		/// <summary> Throws an error if the path is not valid. </summary>
		/// <exception cref="PathIllegalException">
		/// <paramref name="path" /> contains one or more invalid characters defined in <see cref="InvalidPathChars" />. 
		/// </exception>
		/// <param name="path"> File path to validate </param>		
		/// <param name="paramName"> Name of the parameter to which <paramref name="path" /> is passed. </param>		
		/// <remarks> Use this method to validate file paths. </remarks>
		protected internal virtual void ValidatePathCanBeEmpty(string path, string paramName)
		{
			FileSystemPath.ValidatePathCanBeEmpty(path, paramName, InvalidPathChars);
		}

		public virtual string CombinePath(string path1, string path2)
		{
			return FileSystemPath.Combine(path1, path2, DirectorySeparators);
		}
		/// <summary>
		/// Needs at least two paths; zero or one throws ArgumentOutOfRangeException. The paths are
		/// folded left to right, so ("a", "b", "c") becomes CombinePath(CombinePath("a", "b"),
		/// "c"). Any override of the two-argument form applies at each step.
		/// </summary>
		public virtual string CombinePath(params string[] paths)
		{
			if (paths.Length < 2) throw new ArgumentOutOfRangeException("paths");
			string returnValue = paths[0];
			for (int i = 1; i < paths.Length;i++ )
			{
				returnValue = this.CombinePath(returnValue, paths[i]);
			}
			return returnValue;			
		}
		public virtual string GetDirectoryName(string path)
		{
			return FileSystemPath.GetDirectoryName(path, DirectorySeparators);
		}
		public virtual string GetFileName(string path)
		{
			return FileSystemPath.GetFileName(path, DirectorySeparators);
		}
		public virtual bool IsPathRooted(string path)
		{
			return FileSystemPath.IsPathRooted(path, DirectorySeparators);
		}
		public string GetFullPath(string path)
		{
			return this.GetFullPathSync(path, null);
		}

		/// <summary>
		/// Returns the absolute path for the specified path string.
		/// </summary>
		/// <param name="path">The file or directory for which to obtain absolute path information.</param>
		/// <returns>The fully qualified location of <paramref name="path"/>, such as "C:\MyFile.txt".</returns>
		protected virtual string GetFullPathSync(string path, AsyncOperation asyncOp)
		{
			if (string.IsNullOrEmpty(path)) return this.GetCurrentDirectorySync(asyncOp);
			if (!this.IsPathRooted(path)) path = this.CombinePath(this.GetCurrentDirectorySync(asyncOp), path);
			if ((this.FileSystemFeatures & FileSystemFeatures.RequirePathNormalization) == 0) return path;
			return this.NormalizePath(path, true, OptionValue.Auto, OptionValue.Auto);
		}

		/// <summary>
		/// Returns the absolute path for the specified path string.
		/// </summary>
		/// <param name="currentPath">The current path.</param>
		/// <param name="path">The file or directory for which to obtain absolute path information.</param>
		/// <returns>The fully qualified location of <paramref name="path"/>, such as "C:\MyFile.txt".</returns>
		protected virtual string GetFullPathSync(string currentPath, string path, bool normalizeSpecialDirs)
		{
			if (string.IsNullOrEmpty(path)) return currentPath;
			if (!this.IsPathRooted(path)) path = this.CombinePath(currentPath, path);
			if ((this.FileSystemFeatures & FileSystemFeatures.RequirePathNormalization) == 0) return path;
			return this.NormalizePath(path, normalizeSpecialDirs, OptionValue.Auto, OptionValue.Auto);
		}
		#endregion

		#region Misc Sync Methods

		public virtual bool FileExists(string filePath)
		{
			this.ValidatePath(filePath, "filePath");
			return this.FileExistsSync(filePath, null);
		}
		
		/// <overloads> Determines whether the specified file exists. </overloads>
		/// <summary> Determines whether the specified file exists in this directory and matches the specified search criteria. </summary>
		/// <exception cref="InvalidOperationException">
		/// <para><paramref name="directoryPath"/> does not exist.</para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <para><paramref name="directoryPath"/> contains invalid characters.</para>
		/// </exception>
		/// <exception cref="UnauthorizedAccessException">
		/// <para>Read permission is denied.</para>
		/// </exception>
		/// <param name="directoryPath">The directory to search in.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <returns><b>true</b> if specified file exists, otherwise <b>false</b>.</returns>
		public virtual bool FileExists(string directoryPath, SearchCondition searchCondition)
		{
			this.ValidatePathCanBeEmpty(directoryPath, "directoryPath");
			return this.FileExistsSync(directoryPath, searchCondition, null);
		}

		/// <summary>
		/// True when the listing of directoryPath with the condition returns any item at all. The
		/// whole listing is fetched just to count it.
		/// </summary>
		protected internal virtual bool FileExistsSync(string directoryPath, SearchCondition searchCondition, AsyncOperation asyncOp)
		{
			FileInfoCollection contents = this.ListDirectorySync(directoryPath, directoryPath, searchCondition, ListDirFlags.None, asyncOp);
			return contents.Count > 0;
		}

		/// <summary> Renames the path to a new path. </summary>		
		/// <exception cref="ArgumentEmptyException">
		/// <paramref name="path" /> is an empty string . 
		/// </exception>
		/// <exception cref="PathIllegalException">
		/// <para>This <see cref="FileSystem" /> object contains one or more invalid characters defined in <see cref="InvalidPathChars" />, specified by <paramref name="path" />.</para>
		/// </exception>
		/// <exception cref="ArgumentException">
		/// <paramref name="path" /> and <paramref name="newPath" /> are identical. 
		/// </exception>
		/// <exception cref="FileSystemItemNotFoundException">
		/// <para><paramref name="path" /> does not exist.</para>
		/// </exception>
		/// <exception cref="FileSystemAlreadyExistsException">
		/// <para>a directory or a file with newFileName already exists.</para>
		/// </exception>
		/// <exception cref="UnauthorizedAccessException">
		/// <para>Write or read permission is denied.</para>
		/// </exception>
		/// <param name="path"> Data item to rename. </param>
		/// <param name="newPath"> New path of the data item to rename. </param>
		public virtual void Rename(string path, string newPath)
		{
			this.ValidatePath(path, "path");
			this.ValidatePath(newPath, "newPath");
			this.RenameSync(path, newPath, null, (AsyncOperation)null);
		}

		/// <summary> Sets the last modified time of a directory or file. </summary>				
		/// <exception cref="ArgumentEmptyException">
		/// <paramref name="path" /> is an empty string . 
		/// </exception>
		/// <exception cref="FileSystemItemNotFoundException">
		/// <para><paramref name="path" /> does not exist.</para>
		/// </exception>
		/// <exception cref="UnauthorizedAccessException">
		/// <para>Write or read permission is denied.</para>
		/// </exception>
		/// <param name="path"> Path to set the last modified time of a directory or file. </param>
		/// <param name="lastWriteTime"> The last modified time of a directory or file. </param>
		public virtual void SetLastWriteTime(string path, DateTime lastWriteTime)
		{
			this.ValidatePath(path, "path");
			this.SetLastWriteTimeSync(path, lastWriteTime, null);
		}

		/// <summary> Gets the last modified time of a directory or file. </summary>		
		/// <exception cref="ArgumentEmptyException">
		/// <paramref name="path" /> is an empty string . 
		/// </exception>
		/// <exception cref="PathIllegalException">
		/// <para>This file system object contains one or more invalid characters defined in <see cref="InvalidPathChars" />, specified by <paramref name="path" />.</para>
		/// </exception>
		/// <exception cref="FileSystemItemNotFoundException">
		/// <paramref name="path" /> does not exist. 
		/// </exception>		
		/// <param name="path"> Path to get last modified time. </param>
		/// <returns> The last modified time of a directory or file. </returns>
		public virtual DateTime GetLastWriteTime(string path)
		{
			this.ValidatePath(path, "path");
			return this.GetLastWriteTimeSync(path, null);
		}
		/// <summary> Gets the length of a file. </summary>		
		/// <exception cref="ArgumentEmptyException">
		/// <paramref name="filePath" /> is an empty string . 
		/// </exception>
		/// <exception cref="FileSystemItemNotFoundException">
		/// <paramref name="filePath" /> does not exist. 
		/// </exception>
		/// <exception cref="PathIllegalException">
		/// <para>This <see cref="FileSystem" /> object contains one or more invalid characters defined in <see cref="InvalidPathChars" />, specified by <paramref name="filePath" />.</para>
		/// </exception>
		/// <param name="filePath"> Path to get file length. </param>
		/// <returns> The file length in bytes. </returns>
		public virtual long GetFileLength(string filePath)
		{
			this.ValidatePath(filePath, "filePath");
			return this.GetFileLengthSync(filePath, null);
		}

		public virtual FileInfoBase GetItemInfo(string path)
		{
			this.ValidatePath(path, "path");
			return this.GetItemInfoSync(path, GetItemInfoParts.All, null);
		}

		public virtual void DeleteFile(string path)
		{
			this.ValidatePath(path, "path");
			this.DeleteFileSync(path, null, null);
		}

		public virtual void DeleteFile(FileInfoBase fileInfo)
		{
			if (fileInfo == null) throw new ArgumentNullException("fileInfo");
			// The item's FullName is used as the path, and it is not passed through ValidatePath.
			this.DeleteFileSync(fileInfo.FullName, null, null);
		}

		#endregion

		#region Cryptographic Operations

		public virtual Checksum GetFileChecksum(FileChecksumType type, string path)
		{
			this.ValidatePath(path, "path");
			// Offset 0 with count -1 is the form used when no range is given. The ranged overload
			// below checks its values first.
			return this.GetFileChecksumSync(type, path, 0L, -1L, null);
		}

		public Checksum GetFileChecksum(FileChecksumType type, string path, long offset, long count)
		{
			this.ValidatePath(path, "path");
			// Offset and count are checked together, so their combined limits are decided by
			// ArgumentValidator.
			ArgumentChecks.CheckOffsetAndLength(offset, "offset", count, "count");
			return this.GetFileChecksumSync(type, path, offset, count, null);
		}
		#endregion

		#region Misc Sync Methods
		/// <summary>
		/// Defaults: this system's separators, special directories normalized, the leading
		/// separator kept when the path has one, and the end separator option left at Default.
		/// </summary>
		public string NormalizePath(string path)
		{
			return this.NormalizePath(path, DirectorySeparators, true, OptionValue.Auto, OptionValue.Auto);
		}

		public string NormalizePath(string path, bool normalizeSpecialDirs, OptionValue persistLeadingSeparator, OptionValue persistEndSeparator)
		{
			return this.NormalizePath(path, DirectorySeparators, normalizeSpecialDirs, persistLeadingSeparator, persistEndSeparator);
		}

		/// <summary>
		/// The one overridable normalization point. Both shorter overloads and GetFullPathSync end
		/// here, so an override changes all of them.
		/// </summary>
		public virtual string NormalizePath(string path, char[] separators, bool normalizeSpecialDirs, OptionValue persistLeadingSeparator,
			OptionValue persistEndSeparator)
		{
			return FileSystemPath.NormalizePath(path, separators, normalizeSpecialDirs, persistLeadingSeparator, persistEndSeparator);
		}

		#endregion
		#endregion
	}
}
