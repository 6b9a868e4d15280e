using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Threading;

namespace ComponentPro.IO {
	/// <summary>
	/// Represents a virtual file system.
	/// </summary>
	[ToolboxItem(false)]
	abstract public partial class FileSystem : IDisposable, IAsyncOperationOwner {

		private List<FileSystemGuard> m_GuardStack = new List<FileSystemGuard>();

		private char[] invalidFileNameChars = Path.GetInvalidFileNameChars();

		private const int DefaultBlockSize = 400;

		private int m_HashCode;
		private static int s_NextHashCode = 0;
		private transaction_state m_TransactionState;
		private int m_TransactionDepth;

		private TransferConfirmEventHandler m_TransferConfirm;
		private int m_ThreadCount;
		private AsyncCompletedEventHandler m_CreateDirectoryCompleted;
		private AsyncCompletedEventHandler m_DeleteDirectoryCompleted;
		private ExtendedAsyncCompletedEventHandler<string> m_GetCurrentDirectoryCompleted;
		private AsyncCompletedEventHandler m_SetCurrentDirectoryCompleted;
		private ExtendedAsyncCompletedEventHandler<bool> m_DirectoryExistsCompleted;
		private ExtendedAsyncCompletedEventHandler<bool> m_FileExistsCompleted;
		private ExtendedAsyncCompletedEventHandler<DateTime> m_GetLastWriteTimeCompleted;
		private ExtendedAsyncCompletedEventHandler<long> m_GetFileLengthCompleted;
		private ExtendedAsyncCompletedEventHandler<AbstractFileInfo> m_GetFileInfoCompleted;
		private ExtendedAsyncCompletedEventHandler<FileInfoCollection> m_ListDirectoryCompleted;
		private ExtendedAsyncCompletedEventHandler<string[]> m_ListNameCompleted;
		private AsyncCompletedEventHandler m_RenameCompleted;
		private AsyncCompletedEventHandler m_SetLastWriteTimeCompleted;
		private ExtendedAsyncCompletedEventHandler<string> m_GetFileChecksumCompleted;
		private ExtendedAsyncCompletedEventHandler<long> m_CopyToCompleted;
		private ExtendedAsyncCompletedEventHandler<long> m_CopyToFileSystemCompleted;
		private ExtendedAsyncCompletedEventHandler<long> m_CopyToStreamCompleted;
		private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> m_CopyCompleted;
		private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> m_MoveCompleted;
		private ThreadsCompletedEventHandler m_ThreadsCompleted;
		private ThreadCompletedEventHandler m_ThreadCompleted;
		private FileSystemProgressEventHandler m_Progress;
		private ExtendedAsyncCompletedEventHandler<FileInfoCollection> m_SearchCompleted;
		private ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> m_DeleteCompleted;
		private AsyncCompletedEventHandler m_DeleteFileCompleted;

		private int m_BlockSize = 100;

		internal abstract void CreateDirectory(string path, ProgressFileItem item, AsyncOperation asyncOp);

		internal abstract void DeleteDirectory(string path, ProgressFileItem item, AsyncOperation asyncOp);

		internal abstract FileInfoCollection ListDirectory(string path, SearchCondition searchCondition, bool alwaysIncludeDirectories, AsyncOperation asyncOp);

		internal abstract bool DirectoryExists(string directoryPath, AsyncOperation asyncOp);

		internal abstract bool FileExists(string filePath, AsyncOperation asyncOp);

		internal abstract void Rename(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp);

		internal abstract void SetLastWriteTime(string path, DateTime lastWriteTime, AsyncOperation asyncOp);

		internal abstract DateTime GetLastWriteTime(string path, AsyncOperation asyncOp);

		internal abstract long GetFileLength(string filePath, AsyncOperation asyncOp);

		/// <summary>
		/// This is the receiving side of a transfer: the file system reads its content from
		/// sourceStream. CopyFile passes null here for a direct disk copy.
		/// </summary>
		internal abstract long TransferBytes(ProgressFileItem fileItem, Stream sourceStream, AsyncOperation asyncOp);

		/// <summary>
		/// This is the sending side of a transfer: the file system writes the item's content into
		/// destinationStream.
		/// </summary>
		internal abstract long TransferBytes(bool ownsStream, ProgressFileItem fileItem, Stream destinationStream, AsyncOperation asyncOp);

		internal abstract Stream OpenRead(AbstractFileInfo fileInfo, long offset, AsyncOperation asyncOp);

		internal abstract Stream OpenWrite(AbstractFileInfo fileInfo, long offset, AsyncOperation asyncOp);

		internal abstract AbstractFileInfo GetFileInfo(string path, AsyncOperation asyncOp);

		internal abstract void DeleteFile(string path, ProgressFileItem item, AsyncOperation asyncOp);

		internal abstract string GetFileChecksum(FileChecksumType type, string path, long offset, long count, AsyncOperation asyncOp);

		internal abstract FileSystem CreateInstance();

		internal abstract Exception TranslateException(Exception error);

		internal abstract bool EnablePathCaching { get; set; }

		internal abstract bool IsInTransfer { get; set; }

		/// <summary>
		/// Gets the characters used to separate directories in a path.
		/// </summary>
		public abstract char[] DirectorySeparators { get; }

		/// <summary>
		/// Gets the characters that are not allowed in a path.
		/// </summary>
		public abstract char[] InvalidPathChars { get; }

		/// <summary>
		/// Gets the features supported by the file system.
		/// </summary>
		public abstract FileSystemFeatures FileSystemFeatures { get; }

		internal abstract string GetCurrentDirectory(AsyncOperation asyncOp);

		internal abstract void SetCurrentDirectory(string path, AsyncOperation asyncOp);

		internal abstract PreferredStreamType PreferredReadStreamType { get; }

		internal abstract PreferredStreamType PreferredWriteStreamType { get; }

		/// <summary>
		/// Creates a file information object for this file system.
		/// </summary>
		/// <param name="path">
		/// The full path of the item.
		/// </param>
		/// <param name="attrs">
		/// The attributes of the item.
		/// </param>
		/// <param name="size">
		/// The size of the item in bytes.
		/// </param>
		/// <param name="lastWriteTime">
		/// The date and time the item was last written to.
		/// </param>
		/// <returns>
		/// The created <c>AbstractFileInfo</c>.
		/// </returns>
		public abstract AbstractFileInfo CreateFileInfo(string path, FileAttributes attrs, long size, DateTime lastWriteTime);

		internal abstract AbstractFileInfo CreateFileInfo(string path, AsyncOperation asyncOp);

		internal abstract FileInfoCollection CreateFileInfoCollection();

		internal abstract AsyncOperation AsyncOperation { get; set; }
		
		#region IDisposable Members

		/// <summary>
		/// Releases the resources used by the <c>FileSystem</c>.
		/// </summary>
		public void Dispose() {
			Dispose( true );
			// This prevents the finalizer from calling Dispose(false) after an explicit Dispose
			// has already run.
			GC.SuppressFinalize( this );
		}

		/// <summary>
		/// Releases the resources used by the <c>FileSystem</c>.
		/// </summary>
		/// <param name="disposing">
		/// A value indicating whether the managed resources should be released.
		/// </param>
		protected virtual void Dispose(bool disposing) {
		}

		/// <summary>
		/// Finalizes the <c>FileSystem</c>.
		/// </summary>
		~FileSystem() {
			Dispose( false );
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the <c>FileSystem</c> class.
		/// </summary>
		protected FileSystem() {
			// Interlocked gives every instance a distinct number even when instances are
			// constructed on several threads at once. The first instance gets 1.
			m_HashCode = Interlocked.Increment( ref s_NextHashCode );
		}

		/// <summary>
		/// The depth counts nested guards. The state stays In_transaction until the outermost guard
		/// ends.
		/// </summary>
		internal virtual void OnFileSystemBeginGuard(File_system_event_args eventArgs, FileSystemTransferStatistics transferStatistics) {
			m_TransactionState = transaction_state.In_transaction;
			m_TransactionDepth++;
		}

		internal virtual void OnFileSystemEndGuard(File_system_event_args eventArgs, FileSystemTransferStatistics transferStatistics) {
			// An end with no matching begin is ignored, so the depth never goes below 0.
			if (m_TransactionDepth > 0) {
				m_TransactionDepth--;
				if (m_TransactionDepth == 0) {
					m_TransactionState = transaction_state.Not_in_transaction;
				}
			}
		}

		/// <summary>
		/// Determines if a directory exists and creates it if it does not exist.
		/// </summary>
		/// <param name="directoryPath">
		/// The full path for the directory.
		/// </param>
		/// <returns>
		/// <b>true</b> if the directory already exists, otherwise <b>false</b>.
		/// </returns>
		public bool EnsuresDirectoryCreated(string directoryPath) {
			return EnsuresDirectoryCreated( directoryPath, null, AsyncOperation );
		}

		/// <summary>
		/// Creates any missing directories along the path, working from the deepest missing
		/// directory upward and creating them parent first. An empty path, or one that already
		/// exists, returns true and creates nothing. Every other route returns false.
		/// </summary>
		internal virtual bool EnsuresDirectoryCreated(string path, ProgressFileItem destItem, AsyncOperation asyncOp) {
			if (path.Length == 0 || DirectoryExists( path, asyncOp )) {
				return true;
			}

			List<string> pathList = new List<string>();
			List<ProgressFileItem> itemList = new List<ProgressFileItem>();
			pathList.Insert( 0, path );
			itemList.Insert( 0, destItem );

			// For "/a/b/c" with nothing existing, the walk collects "/a/b", then "/a". The list
			// ends as ["/a", "/a/b", "/a/b/c"], which is the order they are created in.
			for (int i = path.Length - 1; i >= 0; ) {
				int firstSeparator = i - 1;
				while (firstSeparator >= 0 && !FileSystemPath.IsDirectorySeperatorChar( path[firstSeparator], DirectorySeparators )) {
					firstSeparator--;
				}
				// A separator at index 0, or no separator at all, means there is no further parent
				// to check. A leading root is never checked or created here.
				if (firstSeparator <= 0) {
					break;
				}
				string subPath = path.Substring( 0, firstSeparator );
				if (destItem != null) {
					// destItem walks up one parent for each path segment, so itemList stays
					// aligned with pathList.
					destItem = destItem.Parent;
				}
				// The first ancestor found to exist ends the walk. Everything above it is not
				// checked.
				if (DirectoryExists( subPath, asyncOp )) {
					break;
				}
				pathList.Insert( 0, subPath );
				itemList.Insert( 0, destItem );

				i = firstSeparator - 1;
			}
			for (int i = 0; i < pathList.Count; i++) {
				destItem = itemList[i];
				if (destItem == null) {
					CreateDirectory( pathList[i], null, asyncOp );
				}
				else if (destItem.State != TransferState.DirectoryCreated) {
					CreateDirectory( pathList[i], destItem, asyncOp );
				}
				else {
					// Creation stops at the first item already in the DirectoryCreated state, and
					// deeper paths in the list are not created by this call.
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// These overloads that take a guard check cancellation through that guard. The overloads
		/// without one use IsCancellationPending.
		/// </summary>
		internal void ThrowIfTransferStopped(object guard, AbstractFileInfo currentFileInfo) {
			if (IsCancelling( guard )) {
				throw new FileSystemOperationCancelledException( "The operation was cancelled.", currentFileInfo );
			}
		}

		internal void ThrowIfTransferStopped(object guard, ProgressFileItem currentProgressFileItem) {
			if (IsCancelling( guard )) {
				throw new FileSystemOperationCancelledException( "The operation was cancelled.", currentProgressFileItem );
			}
		}

		internal void ThrowIfTransferStopped(AbstractFileInfo currentFileInfo) {
			if (IsCancellationPending()) {
				throw new FileSystemOperationCancelledException( "The operation was cancelled.", currentFileInfo );
			}
		}

		internal void ThrowIfTransferStopped(ProgressFileItem currentProgressFileItem) {
			if (IsCancellationPending()) {
				throw new FileSystemOperationCancelledException( "The operation was cancelled.", currentProgressFileItem );
			}
		}

		/// <summary>
		/// Creates the specified directory.
		/// </summary>
		/// <param name="path">
		/// The full path of the directory to create.
		/// </param>
		/// <exception cref="FileSystemArgumentException">
		/// The specified path is invalid. 
		/// </exception>
		/// <exception cref="ItemHasNoParentException">
		/// The specified path does not have a parent.
		/// </exception>
		/// <exception cref="ItemHasNoParentException">
		/// The specified path does not have a parent.
		/// </exception>
		/// <exception cref="FileSystemArgumentException">
		/// One of the directories in the path contains wildcard characters. 
		/// </exception>
		/// <exception cref="FileSystemOperationCancelledException">
		/// The operation was cancelled.
		/// </exception>
		public virtual void CreateDirectory(string path) {
			ValidatePath( path, "path" );
			CreateDirectory( path, null, AsyncOperation );
		}

		/// <summary>
		/// Deletes an empty directory.
		/// </summary>
		/// <param name="path">
		/// The full path of the directory to delete.
		/// </param>
		/// <exception cref="DirectoryNotEmptyException">
		/// The directory specified by <paramref name="path"/> is not empty.
		/// </exception>
		/// <exception cref="FileSystemItemNotFoundException">
		/// The directory specified by <paramref name="path"/> does not exist.
		/// </exception>
		public virtual void DeleteDirectory(string path) {
			ValidatePath( path, "path" );
			DeleteDirectory( path, null as ProgressFileItem, AsyncOperation );
		}
		
		/// <summary>
		/// Lists the items in the current directory.
		/// </summary>
		/// <returns>
		/// A <c>FileInfoCollection</c> that contains the items in the selected directory.
		/// </returns>
		public virtual FileInfoCollection ListDirectory() {
			return ListDirectory( null, null, false, AsyncOperation );
		}

		/// <summary>
		/// Lists the items in the current directory that matches the specified search condition.
		/// </summary>
		/// <param name="searchCondition">
		/// The search condition.
		/// </param>
		/// <returns>
		/// A <c>FileInfoCollection</c> that contains the items in the selected directory.
		/// </returns>
		public virtual FileInfoCollection ListDirectory(SearchCondition searchCondition) {
			return ListDirectory( null, searchCondition, false, AsyncOperation );
		}

		/// <summary>
		/// Lists the items in the specified directory.
		/// </summary>
		/// <param name="path">
		/// The full path of the directory.
		/// </param>
		/// <returns>
		/// A <c>FileInfoCollection</c> that contains the items in the selected directory.
		/// </returns>
		public virtual FileInfoCollection ListDirectory(string path) {
			return ListDirectory( path, null, false, AsyncOperation );
		}

		/// <summary>
		/// Lists the items in the specified directory.
		/// </summary>
		/// <param name="path">
		/// The full path of the directory.
		/// </param>
		/// <param name="searchCondition">
		/// The search condition.
		/// </param>
		/// <returns>
		/// A <c>FileInfoCollection</c> that contains the items in the selected directory.
		/// </returns>
		public virtual FileInfoCollection ListDirectory(string path, SearchCondition searchCondition) {
			return ListDirectory( path, searchCondition, false, AsyncOperation );
		}

		/// <summary>
		/// Determines the subfiles and subdirectories in the directory denoted by <paramref name="path"/> whose names
		/// match the given search pattern.
		/// </summary>
		/// <param name="path">
		/// The full path of the directory
		/// </param>
		/// <param name="searchPattern">
		/// The pattern to search the file and subdirectory names.
		/// '*' Represents zero or more characters, '?' represents exactly one character.
		/// </param>
		/// <returns>
		/// A <c>FileInfoCollection</c> that contains the subitems in the directory denoted by <paramref name="path"/> whose names
		/// match the given search pattern. If no item was found a <c>FileInfoCollection</c> containing no items is returned.
		/// The returned collection is unordered.
		/// </returns>
		public virtual FileInfoCollection ListDirectory(string path, string searchPattern) {
			return ListDirectory( path, new NameSearchCondition( searchPattern ), false, AsyncOperation );
		}

		/// <summary>
		/// Lists the directories in the specified directory, and, as an option, lists the directories only that match the 
		/// specified search condition.
		/// </summary>
		/// <param name="path">
		/// The directory whose content should be listed.
		/// </param>
		/// <param name="searchCondition">
		/// The search condition.
		/// </param>
		/// <param name="alwaysIncludeDirectories">
		/// A value indicating whether to always include directories, even if they do not match the search condition.
		/// </param>
		/// <returns>
		/// A <c>FileInfoCollection</c> that contains the items in the selected directory.
		/// </returns>
		/// <exception cref="System.ArgumentException">
		/// The specified path is not valid.
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path"/> is a null reference.
		/// </exception>		
		public virtual FileInfoCollection ListDirectory(string path, SearchCondition searchCondition, bool alwaysIncludeDirectories) {
			return ListDirectory( path, searchCondition, alwaysIncludeDirectories, AsyncOperation );
		}

		/// <summary>
		/// Determines the subfiles and subdirectories in the current directory.
		/// The returned collection is unordered.
		/// </summary>
		/// <returns>
		/// An <c>array</c> containing the names of the subitems in the current directory. 
		/// If no items are found an empty <c>array</c> is returned.
		/// </returns>
		public virtual string[] ListName() {
			return ListName( null, null, AsyncOperation );
		}

		/// <summary>
		/// Determines the subfiles and subdirectories in the directory denoted by <paramref name="path"/>.
		/// The returned collection is unordered.
		/// </summary>
		/// <param name="path">
		/// The full path of the directory
		/// </param>
		/// <returns>
		/// An <c>array</c> containing the names of the subitems in the directory denoted by <paramref name="path"/>. 
		/// If no items are found an empty <c>array</c> is returned.
		/// </returns>
		public virtual string[] ListName(string path) {
			return ListName( path, null, AsyncOperation );
		}

		/// <summary>
		/// Determines the subfiles and subdirectories in the directory denoted by <paramref name="path"/> whose names
		/// match the given search condition.
		/// The returned collection is unordered.
		/// </summary>
		/// <param name="path">
		/// The full path of the directory
		/// </param>
		/// <param name="searchCondition">
		/// The search condition.
		/// </param>
		/// <returns>
		/// An <c>array</c> containing the names of the subitems in the directory denoted by <paramref name="path"/> whose names
		/// match the given search pattern. If no items are found an empty <c>array</c> is returned.
		/// </returns>
		public virtual string[] ListName(string path, SearchCondition searchCondition) {
			return ListName( path, searchCondition, AsyncOperation );
		}

		/// <summary>
		/// Retrieves the file and sub-directory names in the directory denoted by <paramref name="path"/> whose names match
		/// the given search condition.
		/// The returned collection is unordered. Eventual subdirectories that are hidden in the file system are returned.
		/// </summary>
		/// <param name="path">
		/// The full path of the directory.
		/// </param>
		/// <param name="searchCondition">
		/// The condition that subitems must meet to be included in the search result.
		/// </param>
		/// <returns>
		/// An <c>array</c> containing the names of the subitems in the directory denoted by <paramref name="path"/> whose names
		/// match the given search pattern. If no items are found an empty <c>array</c> is returned.
		/// </returns>
		internal virtual string[] ListName(string path, SearchCondition searchCondition, AsyncOperation asyncOp) {
			// The names come back in the same order as the underlying listing, and an empty
			// listing yields an empty array.
			FileInfoCollection fileInfoCollection = ListDirectory( path, searchCondition, false, asyncOp );

			string[] names = new string[fileInfoCollection.Count];
			for(int i = 0; i < fileInfoCollection.Count; i++) {
				names[i] = fileInfoCollection[i].Name;
			}
			return names;
		}

		/// <summary>
		/// Checks whether a specified directory exists.
		/// </summary>
		/// <param name="directoryPath">
		/// The full path to the directory.
		/// </param>
		/// <returns>
		/// <b>true</b> if a directory with the specified directory path exists, or <b>false</b> if the  directory with the specified directory path does not exist.
		/// </returns>
		/// <exception cref="FileSystemArgumentException">
		///  <i>directoryPath</i> is an empty string (""), contains only whitespace, or contains one or more invalid characters. -or- 
		/// <paramref name="directoryPath"/> refers to a non-file system device, such as "con:\" or "com1:\". 
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="directoryPath"/> is a null reference.
		/// </exception>		
		public virtual bool DirectoryExists(string directoryPath) {
			ValidatePath( directoryPath, "directoryPath" );
			return DirectoryExists( directoryPath, AsyncOperation );
		}

		internal virtual void ValidatePath(string path, string argName) {
			FileSystemPath.ValidatePath( path, argName, InvalidPathChars );
		}

		internal virtual void ValidatePathCanBeEmpty(string path, string argName) {
			FileSystemPath.ValidatePathCanBeEmpty( path, argName, InvalidPathChars );
		}

		/// <summary>
		/// Combines two path strings to form a single path string. 
		/// </summary>
		/// <param name="path1">
		/// The first path.
		/// </param>
		/// <param name="path2">
		/// The second path.
		/// </param>
		/// <returns>
		/// A single combined path.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path1"/> is a null reference.
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path2"/> is a null reference.
		/// </exception>		
		public virtual string CombinePath(string path1, string path2) {
			return FileSystemPath.Combine( path1, path2, DirectorySeparators );
		}

		/// <summary>
		/// Returns the directory information of a path.
		/// </summary>
		/// <param name="path">
		/// The path string from which to obtain directory information.
		/// </param>
		/// <returns>
		/// The directory information.
		/// </returns>
		/// <exception cref="FileSystemArgumentException">
		/// <paramref name="path"/> is empty or contains only white spaces, or contains one or more invalid characters.
		/// </exception>		
		/// <exception cref="FileSystemNotSupportedException">
		/// <paramref name="path"/> contains colon characters. -or- 
		/// <paramref name="path"/> contains wild card characters.
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path"/> is a null reference.
		/// </exception>		
		public virtual string GetDirectoryName(string path) {
			return FileSystemPath.GetDirectoryName( path, DirectorySeparators );
		}

		/// <summary>
		/// Returns the file name portion of a specified path string.
		/// </summary>
		/// <param name="path">
		/// The path string from which to obtain the file name.
		/// </param>
		/// <returns>
		/// The name of the file.
		/// </returns>
		/// <exception cref="FileSystemArgumentException">
		/// <paramref name="path"/> is empty or consists entirely of whitespace, or contains one or more invalid characters.
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path"/> is a null reference.
		/// </exception>		
		public virtual string GetFileName(string path) {
			return FileSystemPath.GetFileName( path, DirectorySeparators );
		}

		/// <summary>
		/// Determines whether a path includes a root, a drive letter or a directory separator at the beginning.
		/// </summary>
		/// <param name="path">
		/// The path to test.
		/// </param>
		/// <returns>
		/// <b>true</b> if <paramref name="path"/> contains a root; otherwise, <b>false</b>.
		/// </returns>
		/// <exception cref="FileSystemArgumentException">
		///  <em>path</em> is empty string, contains only white spaces, or contains one or more invalid characters.
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path"/> is a null reference.
		/// </exception>		
		public virtual bool IsPathRooted(string path) {
			return FileSystemPath.IsPathRooted( path, DirectorySeparators );
		}

		/// <summary>
		/// Indicates whether the file system contains a file with the specified file path.
		/// </summary>
		/// <param name="filePath">
		/// The full path to the file to test.
		/// </param>
		/// <returns>
		/// <b>true</b> if the file with the <paramref name="filePath"/> exists, or <b>false</b> if the file does not exist.
		/// </returns>
		/// <exception cref="FileSystemArgumentException">
		///  <i>filePath</i> is an empty string (""), contains only whitespace, or contains one or more invalid characters. -or- 
		/// <paramref name="filePath"/> refers to a non-file system device 
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="filePath"/> is a null reference.
		/// </exception>		
		public virtual bool FileExists(string filePath) {
			ValidatePath( filePath, "filePath" );
			return FileExists( filePath, AsyncOperation );
		}

		/// <summary>
		/// Indicates whether the specified directory contains a file that meet the conditions specified by <paramref name="searchCondition"/>.
		/// </summary>
		/// <param name="directoryPath">
		/// The full path to the directory to test.
		/// </param>
		/// <param name="searchCondition">
		/// The <c>SearchCondition</c> containing the file's search criteria.
		/// </param>
		/// <returns>
		/// <b>true</b> if the <paramref name="directoryPath"/> contains at least one file meeting the specified criteria, otherwise <b>false</b>.
		/// </returns>
		/// <exception cref="FileSystemArgumentException">
		///  <i>directoryPath</i> is an empty string (""), contains only whitespace, or contains one or more invalid characters. -or- 
		/// <paramref name="directoryPath"/> refers to a non-file system device 
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="directoryPath"/> is a null reference.
		/// </exception>		
		public virtual bool FileExists(string directoryPath, SearchCondition searchCondition) {
			ValidatePath( directoryPath, "directoryPath" );
			return FileExists( directoryPath, searchCondition, AsyncOperation );
		}

		internal virtual bool FileExists(string path, SearchCondition searchCondition, AsyncOperation asyncOp) {
			// With path caching on, the listing runs from inside the target directory using a null
			// path. The previous current directory is read before the try block, so the finally
			// block can put it back even when the listing throws.
			if (EnablePathCaching) {
				string currentDirectory = GetCurrentDirectory( asyncOp );
				try {
					SetCurrentDirectory( path, asyncOp );
					// The result is true when at least one item matches. Directories are included
					// only if they match, because alwaysIncludeDirectories is false.
					return ListDirectory( null, searchCondition, false, asyncOp ).Count > 0;
				}
				finally {
					SetCurrentDirectory( currentDirectory, asyncOp );
				}
			}
			else {
				FileInfoCollection items = ListDirectory( path, searchCondition, false, asyncOp );
				return items.Count > 0;
			}
		}

		/// <summary>
		/// Moves or renames a file or directory, including its children.
		/// </summary>
		/// <param name="path">
		/// The path of the file or directory to move or rename.
		/// </param>
		/// <param name="newPath">
		/// The new path of the file or directory.
		/// </param>
		/// <exception cref="FileSystemArgumentException">
		/// <i>path</i> is an empty string (""), contains only whitespace, or contains one or more invalid characters.
		/// -or- 
		/// <i>path</i>  refers to a non-file device, such as "com1:" or "con:".
		/// </exception>		
		/// <exception cref="FileSystemArgumentException">
		/// <i>newPath</i> is an empty string (""), contains only whitespace, or contains one or more invalid characters.
		/// -or- 
		/// <i>newPath</i> refers to a non-file device, such as "com1:" or "con:".
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="newPath"/> is a null reference. 
		/// </exception>		
		public virtual void Rename(string path, string newPath) {
			ValidatePath( path, "path" );
			ValidatePath( newPath, "newPath" );
			Rename( path, newPath, null, AsyncOperation );
		}

		/// <summary>
		/// Sets the date and time the file or directory was last written to.
		/// </summary>
		/// <param name="path">
		/// The full path of the file or directory.
		/// </param>
		/// <param name="lastWriteTime">
		/// The date and time the file or directory was last written to.
		/// </param>
		/// <exception cref="FileSystemNotSupportedException">
		/// The file system doesn't support setting the file's last write time.
		/// </exception>
		/// <exception cref="FileSystemOperationCancelledException">
		/// The operation was cancelled.
		/// </exception>
		/// <exception cref="FileSystemItemNotFoundException">
		/// The specified file or directory does not exist
		/// </exception>
		public virtual void SetLastWriteTime(string path, DateTime lastWriteTime) {
			ValidatePath( path, "path" );
			SetLastWriteTime( path, lastWriteTime, AsyncOperation );
		}

		/// <summary>
		/// Gets the time when the directory or file was last written to.
		/// </summary>
		/// <param name="path">
		/// The path to file or directory.
		/// </param>
		/// <returns>
		/// The time when the directory or file was last written to. If the file or directory does not exist, <see cref="FileInfoCollection.InvalidDateTime"/> will be returned.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path"/> is a null reference. 
		/// </exception>		
		public virtual DateTime GetLastWriteTime(string path) {
			ValidatePath( path, "path" );
			return GetLastWriteTime( path, AsyncOperation );
		}

		/// <summary>
		/// Gets the length of the file in bytes
		/// </summary>
		/// <param name="filePath">
		/// The path of the file.
		/// </param>
		/// <returns>
		/// The size of the file in bytes. If the file doesn't exist -1 is returned.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="filePath"/> is a null reference. 
		/// </exception>		
		public virtual long GetFileLength(string filePath) {
			ValidatePath( filePath, "filePath" );
			return GetFileLength( filePath, AsyncOperation );
		}

		/// <summary>
		/// Gets the attributes of a file.
		/// </summary>
		/// <param name="path">
		/// The file path.
		/// </param>
		/// <returns>
		/// An <c>AbstractFileInfo</c> for the requested file.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path"/> is a null reference. 
		/// </exception>		
		public virtual AbstractFileInfo GetFileInfo(string path) {
			ValidatePath( path, "path" );
			return GetFileInfo( path, AsyncOperation );
		}

		/// <summary>
		/// Deletes a file from the current directory.
		/// </summary>
		/// <param name="path">
		/// The full path of the file to delete relative to the current directory.
		/// </param>
		/// <exception name="FileSystemItemNotFoundException">The specified file does not exist in the current directory.</exception>
		/// <exception name="System.ArgumentNullException"><i>path</i>
		/// is <em>null</em>.</exception>
		public virtual void DeleteFile(string path) {
			ValidatePath( path, "path" );
			DeleteFile( path, null, AsyncOperation );
		}
			
		/// <summary>
		/// Deletes the specified file. 
		/// </summary>
		/// <param name="fileInfo">
		/// The file to delete.
		/// </param>
		/// <exception cref="FileSystemItemNotFoundException">
		/// The file specified by <paramref name="fileInfo"/> does not exist.
		/// </exception>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="fileInfo"/> is a null reference. 
		/// </exception>		
		public virtual void DeleteFile(AbstractFileInfo fileInfo) {
			if (fileInfo == null) {
				throw new ArgumentNullException( "fileInfo" );
			}
			DeleteFile( fileInfo.FullName, null, AsyncOperation );
		}

		/// <summary>
		/// Calculates the checksum of the specified file.
		/// </summary>
		/// <param name="type">
		/// The type of checksum.
		/// </param>
		/// <param name="path">
		/// The path to the file to calculate the checksum.
		/// </param>
		/// <returns>
		/// The checksum of the file. If the file does not exist, an empty string will be returned.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path"/> is a null reference. 
		/// </exception>		
		public virtual string GetFileChecksum(FileChecksumType type, string path) {
			ValidatePath( path, "path" );
			// Offset 0 with count -1 requests the whole file. This overload does not call
			// ValidateSegment on that pair.
			return GetFileChecksum( type, path, 0, -1, AsyncOperation );
		}

		/// <summary>
		/// Calculates the checksum of the specified part of a file.
		/// </summary>
		/// <param name="type">
		/// The type of checksum.
		/// </param>
		/// <param name="path">
		/// The path to the file to calculate the checksum.
		/// </param>
		/// <param name="offset">
		/// The position in the file to start calculating the checksum from.
		/// </param>
		/// <param name="count">
		/// The number of bytes to include in the checksum.
		/// </param>
		/// <returns>
		/// The checksum of the file. If the file does not exist or is smaller than the specified offset, an empty string will be returned.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path"/> is a null reference. 
		/// </exception>		
		public string GetFileChecksum(FileChecksumType type, string path, long offset, long count) {
			ValidatePath( path, "path" );
			NumberUtility.ValidateSegment( offset, "offset", count, "count" );
			return GetFileChecksum( type, path, offset, count, AsyncOperation );
		}

		/// <summary>
		/// Normalizes a path string.
		/// </summary>
		/// <param name="path">
		/// The path to be normalized.
		/// </param>
		/// <returns>
		/// A normalized copy of <paramref name="path"/>.
		/// </returns>
		/// <exception cref="FileSystemArgumentException">
		/// <paramref name="path"/> is empty or contains only white spaces, or contains one or more invalid characters.
		/// </exception>		
		/// <exception cref="FileSystemNotSupportedException">
		/// <paramref name="path"/> contains colon characters. -or- 
		/// <paramref name="path"/> contains wild card characters.
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="path"/> is a null reference. 
		/// </exception>		
		public string NormalizePath(string path) {
			return FileSystemPath.NormalizePath( path, DirectorySeparators );
		}

		/// <summary>
		/// The check compares references, cast to object so that any overloaded == on the type is
		/// bypassed. It throws only when source and destination are the same instance and that
		/// instance lacks SameSystemFileCopy.
		/// </summary>
		static internal void AssertSameSystemFileCopySupported(FileSystem sourceFileSystem, FileSystem destFileSystem) {
			if ((sourceFileSystem.FileSystemFeatures & FileSystemFeatures.SameSystemFileCopy) == 0 && (object)sourceFileSystem == (object)destFileSystem) {
				throw new InvalidOperationException( "The file system does not allow copying files on the same file system." );
			}
		}

		/// <summary>
		/// Copies the specified file to the specified destination.
		/// </summary>
		/// <param name="sourceFile">
		/// The file to copy.
		/// </param>
		/// <param name="destinationFile">
		/// The destination file.
		/// </param>
		/// <returns>
		/// The number of copied bytes.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="sourceFile"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="destinationFile"/> is a null reference. 
		/// </exception>		
		static public long CopyTo(AbstractFileInfo sourceFile, AbstractFileInfo destinationFile) {
			if (sourceFile == null) throw new ArgumentNullException( "sourceFile" );
			if (destinationFile == null) throw new ArgumentNullException( "destinationFile" );

			AssertSameSystemFileCopySupported( sourceFile.FileSystem, destinationFile.FileSystem );

			// The source file system's operation is preferred, and the destination's is used only
			// when the source has none.
			AsyncOperation asyncOp = sourceFile.FileSystem.AsyncOperation ?? destinationFile.FileSystem.AsyncOperation;			
			ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem( asyncOp, sourceFile.FileSystem, sourceFile, null, null, 0, destinationFile.FileSystem, destinationFile, null, null, 0, -1 );
			return CopyFile( fileItem, asyncOp );
		}

		/// <summary>
		/// Copies the specified file to the specified destination file system and renames the file.
		/// </summary>
		/// <param name="sourceFile">
		/// The file to copy.
		/// </param>
		/// <param name="destinationFileSystem">
		/// The destination file system.
		/// </param>
		/// <param name="destinationFileName">
		/// The new file name in the destination file system.
		/// </param>
		/// <returns>
		/// The number of copied bytes.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="sourceFile"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="destinationFileSystem"/> is a null reference. 
		/// </exception>		
		public long CopyTo(AbstractFileInfo sourceFile, FileSystem destinationFileSystem, string destinationFileName) {
			if (sourceFile == null) throw new ArgumentNullException( "sourceFile" );
			if (destinationFileSystem == null) throw new ArgumentNullException( "destinationFileSystem" );

			AssertSameSystemFileCopySupported( sourceFile.FileSystem, destinationFileSystem );
			
			destinationFileSystem.ValidatePath( destinationFileName, "destinationFileName" );
			ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem( AsyncOperation, this, sourceFile, null, null, 0, destinationFileSystem, null, destinationFileName, null, 0, -1 );
			return CopyFile( fileItem, AsyncOperation );
		}

		/// <summary>
		/// Copies the specified file to the specified destination file system and renames the file.
		/// </summary>
		/// <param name="sourceFilePath">
		/// The source file path.
		/// </param>
		/// <param name="destinationFileSystem">
		/// The destination file system.
		/// </param>
		/// <param name="destinationFilePath">
		/// The destination file path.
		/// </param>
		/// <returns>
		/// The number of copied bytes.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="sourceFilePath"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="destinationFileSystem"/> is a null reference. 
		/// </exception>		
		public long CopyTo(string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath) {
			ValidatePath( sourceFilePath, "sourceFilePath" );
			if (destinationFileSystem == null) throw new ArgumentNullException( "destinationFileSystem" );
			
			AssertSameSystemFileCopySupported( this, destinationFileSystem );

			destinationFileSystem.ValidatePath( destinationFilePath, "destinationFilePath" );
			ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem( AsyncOperation, this, null, sourceFilePath, null, 0, destinationFileSystem, null, destinationFilePath, null, 0, -1 );
			return CopyFile( fileItem, AsyncOperation );
		}

		/// <summary>
		/// Copies the specified amount of bytes from the specified file to the specified position in specified destination file.
		/// </summary>
		/// <param name="sourceFile">
		/// The source file.
		/// </param>
		/// <param name="length">
		/// The number of bytes to copy.
		/// </param>
		/// <param name="destinationFile">
		/// The desitnation file.
		/// </param>
		/// <param name="sourceOffset">
		/// The starting position in the source file to start copying from.
		/// </param>
		/// <param name="destinationOffset">
		/// The starting position in the destination file to start copying to.
		/// </param>
		/// <returns>
		/// The number of copied bytes.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="sourceFile"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="destinationFile"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <paramref name="sourceOffset"/> is less than 0 or more than file size. -or-
		/// <paramref name="destinationOffset"/> is less than 0 or more than file size. -or- 
		/// <paramref name="length"/> less than 0 of more than file size. 
		/// </exception>		
		public long CopyTo(AbstractFileInfo sourceFile, long length, AbstractFileInfo destinationFile, long sourceOffset, long destinationOffset) {
			if (sourceFile == null) throw new ArgumentNullException( "sourceFile" );
			if (destinationFile == null) throw new ArgumentNullException( "destinationFile" );
			
			AssertSameSystemFileCopySupported( sourceFile.FileSystem, destinationFile.FileSystem );
			
			// Only the source offset is range-checked here. The destination offset and length are
			// checked together by ValidateSegment.
			if (sourceOffset < 0) throw new ArgumentOutOfRangeException( "sourceOffset", "Argument is out of range of valid values." );
			NumberUtility.ValidateSegment( destinationOffset, "destinationOffset", length, "length" );

			ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem( AsyncOperation, this, sourceFile, null, null, sourceOffset, destinationFile.FileSystem, destinationFile, null, null, destinationOffset, length );
			return CopyFile( fileItem, AsyncOperation );
		}

		/// <summary>
		/// Copies the specified amount of bytes from the specified file to the specified position in specified destination file system and file.
		/// </summary>
		/// <param name="sourceFile">
		/// The source file.
		/// </param>
		/// <param name="length">
		/// The number of bytes to copy.
		/// </param>
		/// <param name="destinationFileSystem">
		/// The destination file system.
		/// </param>
		/// <param name="destinationFilePath">
		/// The destination file path.
		/// </param>
		/// <param name="sourceOffset">
		/// The starting position in the source file to start copying from.
		/// </param>
		/// <param name="destinationOffset">
		/// The starting position in the destination file to start copying to.
		/// </param>
		/// <returns>
		/// The number of copied bytes.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="sourceFile"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="destinationFileSystem"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <paramref name="sourceOffset"/> is less than 0 or more than file size. -or-
		/// <paramref name="destinationOffset"/> is less than 0 or more than file size. -or- 
		/// <paramref name="length"/> less than 0 of more than file size. 
		/// </exception>		
		public long CopyTo(AbstractFileInfo sourceFile, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset) {
			if (sourceFile == null) throw new ArgumentNullException( "sourceFile" );
			if (destinationFileSystem == null) throw new ArgumentNullException( "destinationFileSystem" );
			
			AssertSameSystemFileCopySupported( sourceFile.FileSystem, destinationFileSystem );
			
			destinationFileSystem.ValidatePath( destinationFilePath, "destinationFilePath" );
			if (sourceOffset < 0) throw new ArgumentOutOfRangeException( "sourceOffset", "Argument is out of range of valid values." );
			NumberUtility.ValidateSegment( destinationOffset, "destinationOffset", length, "length" );

			ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem( AsyncOperation, this, sourceFile, null, null, sourceOffset, destinationFileSystem, null, destinationFilePath, null, destinationOffset, length );
			return CopyFile( fileItem, AsyncOperation );
		}

		/// <summary>
		/// Copies the specified amount of bytes from the specified file to the specified position in specified destination file system and file.
		/// </summary>
		/// <param name="sourceFilePath">
		/// The source file path.
		/// </param>
		/// <param name="length">
		/// The number of bytes to be copied.
		/// </param>
		/// <param name="destinationFileSystem">
		/// The destination file system.
		/// </param>
		/// <param name="destinationFilePath">
		/// The destination file path.
		/// </param>
		/// <param name="sourceOffset">
		/// The starting position in the source file to start copying from.
		/// </param>
		/// <param name="destinationOffset">
		/// The starting position in the destination file to start copying to.
		/// </param>
		/// <returns>
		/// The number of copied bytes.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="sourceFilePath"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="destinationFileSystem"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <paramref name="sourceOffset"/> is less than 0 or more than file size. -or-
		/// <paramref name="destinationOffset"/> is less than 0 or more than file size. -or- 
		/// <paramref name="length"/> less than 0 of more than file size. 
		/// </exception>		
		public long CopyTo(string sourceFilePath, long length, FileSystem destinationFileSystem, string destinationFilePath, long sourceOffset, long destinationOffset) {
			ValidatePath( sourceFilePath, "sourceFilePath" );
			if (destinationFileSystem == null) throw new ArgumentNullException( "destinationFileSystem" );
			
			AssertSameSystemFileCopySupported( this, destinationFileSystem );
			
			destinationFileSystem.ValidatePath( destinationFilePath, "destinationFilePath" );
			if (sourceOffset < 0) throw new ArgumentOutOfRangeException( "sourceOffset", "Argument is out of range of valid values." );
			NumberUtility.ValidateSegment( destinationOffset, "destinationOffset", length, "length" );

			ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem( AsyncOperation, this, null, sourceFilePath, null, sourceOffset, destinationFileSystem, null, destinationFilePath, null, destinationOffset, length );
			return CopyFile( fileItem, AsyncOperation );
		}

		/// <summary>
		/// Copies the specified file to the specified stream.
		/// </summary>
		/// <param name="sourceFile">
		/// The source file.
		/// </param>
		/// <param name="length">
		/// The number of bytes to copy.
		/// </param>
		/// <param name="destStream">
		/// The external stream.
		/// </param>
		/// <param name="sourceOffset">
		/// The starting position in the source file to start copying from.
		/// </param>
		/// <param name="destinationOffset">
		/// The starting position in the external stream to start copying to.
		/// </param>
		/// <returns>
		/// The number of copied bytes.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="sourceFile"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="destStream"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <paramref name="sourceOffset"/> is less than 0 or more than file size. -or-
		/// <paramref name="destinationOffset"/> is less than 0 or more than file size. -or- 
		/// <paramref name="length"/> less than 0 of more than file size. 
		/// </exception>		
		public long CopyTo(AbstractFileInfo sourceFile, long length, Stream destStream, long sourceOffset, long destinationOffset) {
			if (sourceFile == null) throw new ArgumentNullException( "sourceFile" );
			if (destStream == null) throw new ArgumentNullException( "destStream" );
			if (sourceOffset < 0) throw new ArgumentOutOfRangeException( "sourceOffset", "Argument is out of range of valid values." );
			NumberUtility.ValidateSegment( destinationOffset, "destinationOffset", length, "length" );
			
			ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem( AsyncOperation, this, sourceFile, null, null, sourceOffset, null, null, null, destStream, destinationOffset, length );
			return CopyFile( fileItem, AsyncOperation );
		}

		/// <summary>
		/// Copies the specified file to the specified stream.
		/// </summary>
		/// <param name="sourceFilePath">
		/// The source file path.
		/// </param>
		/// <param name="length">
		/// The number of bytes to copy.
		/// </param>
		/// <param name="destStream">
		/// The external file stream object to copy to this one.
		/// </param>
		/// <param name="sourceOffset">
		/// The starting position in the source file to start copying from.
		/// </param>
		/// <param name="destinationOffset">
		/// The starting position in the external stream to start copying to.
		/// </param>
		/// <returns>
		/// The number of copied bytes.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="sourceFilePath"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="destStream"/> is a null reference. 
		/// </exception>		
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// <paramref name="sourceOffset"/> is less than 0 or more than file size. -or-
		/// <paramref name="destinationOffset"/> is less than 0 or more than file size. -or- 
		/// <paramref name="length"/> less than 0 of more than file size. 
		/// </exception>		
		public long CopyTo(string sourceFilePath, long length, Stream destStream, long sourceOffset, long destinationOffset) {
			ValidatePath( sourceFilePath, "sourceFilePath" );
			if (destStream == null) throw new ArgumentNullException( "destStream" );
			if (sourceOffset < 0) throw new ArgumentOutOfRangeException( "sourceOffset", "Argument is out of range of valid values." );
			NumberUtility.ValidateSegment( destinationOffset, "destinationOffset", length, "length" );
			
			ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem( AsyncOperation, this, null, sourceFilePath, null, sourceOffset, null, null, null, destStream, destinationOffset, length );
			return CopyFile( fileItem, AsyncOperation );
		}

		internal long CopyFile(AbstractFileInfo sourceFile, string sourceFilePath, long sourceOffset, FileSystem destinationFileSystem, AbstractFileInfo destinationFile, string destinationFilePath, long destinationOffset, long destinationCount, AsyncOperation asyncOp) {
			ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem( AsyncOperation, this, sourceFile, sourceFilePath, null, sourceOffset, destinationFileSystem, destinationFile, destinationFilePath, null, destinationOffset, destinationCount );
			return CopyFile( fileItem, asyncOp );
		}

		internal long CopyFile(AbstractFileInfo sourceFile, string sourceFilePath, Stream destinationStream, long sourceOffset, long destinationCount, AsyncOperation asyncOp) {
			ProgressFileItem fileItem = FileSystemTransferStatistics.CreateProgressFileItem( AsyncOperation, this, sourceFile, sourceFilePath, null, sourceOffset, null, null, null, destinationStream, 0, destinationCount );
			return CopyFile( fileItem, asyncOp );
		}

		/// <summary>
		/// Resumes a copy after the bytes already present at the destination. The destination
		/// length is used as both the source and the destination offset. For example, with a
		/// 1000-byte source and a 400-byte destination, copying starts at byte 400 and returns 600,
		/// and totalBytesTransferred becomes 1000.
		/// </summary>
		static internal long CheckCopyFile(FileSystem thisFileSystem, AbstractFileInfo sourceFile, string sourceFilePath, FileSystem destinationFileSystem, string destinationFilePath, out long totalBytesTransferred, AsyncOperation asyncOp) {
			AbstractFileInfo destinationFileInfo = destinationFileSystem.GetFileInfo( destinationFilePath );
			// A null destination info counts as length 0, which makes this a full copy from offset
			// 0.
			long destinationLength = destinationFileInfo != null ? destinationFileInfo.Length : 0;

			ProgressFileItem item = FileSystemTransferStatistics.CreateProgressFileItem( thisFileSystem.AsyncOperation, thisFileSystem, sourceFile, sourceFilePath, null, destinationLength, destinationFileSystem, destinationFileInfo, destinationFilePath, null, destinationLength, -1 );
			// The size comparisons apply only when the source length is known, that is, not -1. A
			// destination longer than the source returns -1, and an equal length returns 0. In
			// both cases nothing is copied, and totalBytesTransferred is set to the source length.
			if (destinationFileInfo != null && item.SourceFileInfo.Length != -1) {
				if (destinationFileInfo.Length > item.SourceFileInfo.Length) {
					totalBytesTransferred = item.SourceFileInfo.Length;
					return -1;
				}
				if (destinationFileInfo.Length == item.SourceFileInfo.Length) {
					totalBytesTransferred = item.SourceFileInfo.Length;
					return 0;
				}
			}
			long result = CopyFile( item, asyncOp );
			totalBytesTransferred = result + destinationLength;
			return result;
		}

		/// <summary>
		/// Builds the message shown to the user on a failed transfer. A stream has no path, so it
		/// is described only as "a stream".
		/// </summary>
		private static string GetTransferSourceDescription(ProgressFileItem fileItem) {
			string sourceDescription;
			if (fileItem.SourceFileInfo is StreamFileInfo) {
				sourceDescription = "a stream";
			}
			else {
				sourceDescription = String.Format( "'{0}' on '{1}'", fileItem.SourceFileInfo.FullName, fileItem.SourceFileInfo.FileSystem );
			}

			string destinationDescription;
			if (fileItem.DestinationFileInfo is StreamFileInfo) {
				destinationDescription = "a stream";
			}
			else {
				destinationDescription = String.Format( "'{0}' on '{1}'", fileItem.DestinationFileInfo.FullName, fileItem.DestinationFileInfo.FileSystem );
			}
			return String.Format( "Unable to copy file from {0} to {1}.", sourceDescription, destinationDescription );
		}

		/// <summary>
		/// paramsChanged uses the bits set in CopyFile: 2 for a new source path and 4 for a new
		/// destination path.
		/// </summary>
		internal static void ChangeTransferPath(int paramsChanged, ProgressFileItem fileItem) {
			if ((paramsChanged & 2) != 0 && fileItem.SourceFileInfo.FileSystem.EnableResumableFileTransfer) {
				long previousSourceFileSize = fileItem.SourceFileInfo.Length;
				// The source is re-read so the new file's size is used. A source that no longer
				// exists throws. The statistics are adjusted only when TotalFiles is above 0.
				if (!fileItem.SourceFileInfo.Refresh()) {
					throw new FileSystemItemNotFoundException( fileItem.SourceFileInfo );
				}
				if (fileItem.TransferStatistics.TotalFiles > 0) {
					fileItem.TransferStatistics.AdjustByFileSize( previousSourceFileSize, fileItem.SourceFileInfo.Length );
				}
			}
			// The destination is re-read only when the copy resumes exactly at the destination's
			// end, with source offset, destination offset and destination length all equal. If
			// Refresh returns false, nothing changes.
			if ((paramsChanged & 4) != 0 && fileItem.SourceOffset == fileItem.DestinationOffset && fileItem.DestinationOffset == fileItem.DestinationFileInfo.Length) {
				if (fileItem.DestinationFileInfo.Refresh()) {
					// TotalBytesSkipped is shifted by the difference between the old and new
					// offsets. For example, offsets at 400 with a new destination of 700 bytes
					// subtract 400 and add 700, then both offsets move to 700.
					fileItem.TransferStatistics.TotalBytesSkipped -= fileItem.DestinationOffset;
					fileItem.SourceOffset = fileItem.DestinationOffset = fileItem.DestinationFileInfo.Length;
					fileItem.TransferStatistics.TotalBytesSkipped += fileItem.DestinationOffset;
				}
			}
		}

		/// <summary>
		/// Copies one item and returns the bytes written by this call. It returns -1 when a handler
		/// skips the item, when the user picks Skip after a failure, or when the item ends up
		/// cancelled. A retry reruns the whole attempt, including the StartCopyingFile event, so a
		/// handler can change paths between attempts.
		/// </summary>
		static internal long CopyFile(ProgressFileItem fileItem, AsyncOperation asyncOp) {
			// These counters are captured once, before the loop. Every retry and every skip rolls
			// the item and the overall statistics back to them, so bytes from a failed partial
			// attempt are never counted twice.
			long startingBytesTransferred = fileItem.BytesTransferred;
			long startingTotalBytesTransferred = fileItem.TransferStatistics.TotalBytesTransferred;

			fileItem.Error = null;
			FileSystem sourceFileSystem;
			FileSystem destinationFileSystem;
			long bytesTransferred;
			while (true) {
				fileItem.BytesTransferred = startingBytesTransferred;
				fileItem.TransferStatistics.TotalBytesTransferred = startingTotalBytesTransferred;

				int transfersToDisk = 0;
				int paramsToChange = 0;
				sourceFileSystem = fileItem.SourceFileInfo.FileSystem;
				destinationFileSystem = fileItem.DestinationFileInfo.FileSystem;

				FileSystemProgressEventArgs beforeTransferPathsChangedEventArgs = new FileSystemProgressEventArgs( asyncOp, TransferState.StartCopyingFile, fileItem );
				FileSystemProgressEventArgs.RaiseEvent( beforeTransferPathsChangedEventArgs );
				// A skip requested at StartCopyingFile returns before any guard is begun, so no
				// EndGuard is owed.
				if (beforeTransferPathsChangedEventArgs.Skip) {
					return -1;
				}
				if (beforeTransferPathsChangedEventArgs.SourcePathChanged) {
					// Bit 2 marks a changed source path and bit 4 a changed destination path.
					// ChangeTransferPath tests the same two bits.
					paramsToChange |= 2;
				}
				if (beforeTransferPathsChangedEventArgs.DestinationPathChanged) {
					paramsToChange |= 4;
				}

				FileSystemGuard guard = null;
				try {			
					if (paramsToChange > 0) {
						ChangeTransferPath( paramsToChange, fileItem );
					}
					// Only the call that creates the guard ends it, in the finally block. When an
					// outer operation has already attached a guard to the item, this copy runs
					// inside it.
					if (fileItem.m_CurrentGuard == null) {
						guard = new FileSystemGuard( asyncOp );
						sourceFileSystem.BeginGuard( guard );
						if (destinationFileSystem != null) {
							destinationFileSystem.BeginGuard( guard );
						}
						fileItem.m_CurrentGuard = guard;
					}
					if (fileItem.DestinationStream != null) {
						// ownsStream is false because the stream is the caller's. The source file
						// system writes its content into it directly, with no destination file
						// system involved.
						bytesTransferred = sourceFileSystem.TransferBytes( false, fileItem, fileItem.DestinationStream, asyncOp );
					}
					else {
						// This loop runs at most two passes. On the first pass transfersToDisk is
						// 0, so only a side declaring ThisFileSystem can win, and a PreferCaller
						// side must wait for the second pass. For example, if the destination says
						// PreferCaller and the source says ThisFileSystem, the source's write
						// stream is used on pass one. If both say PreferCaller, the destination's
						// read stream wins on pass two because it is checked first.
						while (true) {
							// If both file systems are disk file systems and we are not overwriting an existing file fast copy
							if ((sourceFileSystem.FileSystemFeatures & FileSystemFeatures.DiskFileSystemCompatible) != 0 && (destinationFileSystem.FileSystemFeatures & FileSystemFeatures.DirectFileCopyFromDiskFileSystem) != 0 && fileItem.SourceOffset <= 0 && fileItem.DestinationOffset <= 0) {
								bytesTransferred = destinationFileSystem.TransferBytes( fileItem, null, asyncOp );
								break;
							}
							// The destination supplies a stream opened at DestinationOffset, and
							// the source file system writes its bytes into it.
							if (destinationFileSystem.PreferredReadStreamType == PreferredStreamType.ThisFileSystem || destinationFileSystem.PreferredReadStreamType == PreferredStreamType.PreferCaller && transfersToDisk == 1) {
								// We are writing to a file system and destination file system's prefferred read stream wins
								using (Stream pseudoSourceStream = destinationFileSystem.OpenRead( fileItem.DestinationFileInfo, fileItem.DestinationOffset, asyncOp )) {
									bytesTransferred = sourceFileSystem.TransferBytes( false, fileItem, pseudoSourceStream, asyncOp );
								}
								break;
							}
							// The source supplies a stream opened at SourceOffset, and the
							// destination file system reads its bytes from it.
							if (sourceFileSystem.PreferredWriteStreamType == PreferredStreamType.ThisFileSystem || sourceFileSystem.PreferredWriteStreamType == PreferredStreamType.PreferCaller && transfersToDisk == 1) {
								// We are writing to a file system and source file system's prefferred write stream wins
								using (Stream pseudoDestinationStream = sourceFileSystem.OpenWrite( fileItem.SourceFileInfo, fileItem.SourceOffset, asyncOp )) {
									bytesTransferred = destinationFileSystem.TransferBytes( fileItem, pseudoDestinationStream, asyncOp );
								}
								break;
							}
							// If neither side won on the first pass, a second pass lets
							// PreferCaller count. Only when neither side wins on the second pass
							// either does the copy fall through to the memory buffer below.
							transfersToDisk++;
							if (transfersToDisk == 1) {
								continue;
							}
							// If the source stream is needed and it is never returned to the file system at this point there
							// is nothing we can do but to copy all the content to memory buffer.
							using (MemoryStream pseudoSourceStream = new MemoryStream()) {
								// Read all bytes into the temporary memory stream
								sourceFileSystem.TransferBytes( false, fileItem, pseudoSourceStream, asyncOp );
								// After the write the position sits at the end of the buffer.
								// Without this rewind the destination would read zero bytes. The
								// whole file is held in memory here, so memory use grows with file
								// size. The count returned by the source side is discarded, and
								// the destination side's count is reported instead.
								pseudoSourceStream.Seek( 0, SeekOrigin.Begin );
								// transfer them to the destination file system
								bytesTransferred = destinationFileSystem.TransferBytes( fileItem, pseudoSourceStream, asyncOp );				
							}
							break;
						}
					}
				}
				catch (Exception error) {
					FileSystemException fileSystemException = error as FileSystemException;
					// A cancellation is rethrown at once and never offered for retry or skip.
					if (fileSystemException != null && fileSystemException.Cancel) {
						fileItem.State = TransferState.Canceled;
						throw;
					}
					// This catch runs before the finally block, so a guard begun by this call is
					// still open at this point. The user is asked what to do only when at least
					// one of the file systems is inside a guard. Otherwise the error is recorded
					// on the item and rethrown.
					if ((sourceFileSystem == null || sourceFileSystem.m_TransactionDepth == 0) && (destinationFileSystem == null || destinationFileSystem.m_TransactionDepth == 0)) {
						// If both file systems are not in the same guard do not ask user
						fileItem.Error = error;
						fileItem.State = TransferState.FileCopyFailed;
						throw;
					}
					string description = GetTransferSourceDescription( fileItem );
					// Cancel is the action taken when no handler chooses one. Retry, Skip and
					// Cancel are the choices offered.
					TransferConfirmEventArgs confirmEventArgs = new TransferConfirmEventArgs(
						asyncOp, description, fileItem,
						sourceFileSystem, fileItem.SourceFileInfo, destinationFileSystem, fileItem.DestinationFileInfo,
						TransferConfirmNextActions.Cancel,
						TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel,
						error, TransferConfirmReason.FileTransferFailed
						);
					TransferConfirmEventArgs.RaiseEvent( confirmEventArgs );
					// If either file system is already cancelling, the copy is cancelled even when
					// the handler chose Retry or Skip.
					if (confirmEventArgs.NextAction == TransferConfirmNextActions.Cancel || sourceFileSystem.IsCancelling() || destinationFileSystem != null && destinationFileSystem.IsCancelling()) {
						fileItem.Error = error;
						FileSystemProgressEventArgs failedFileTransferEventArgs = new FileSystemProgressEventArgs( asyncOp, TransferState.FileCopyFailed, fileItem );
						FileSystemProgressEventArgs.RaiseEvent( failedFileTransferEventArgs );
						throw;
					}
					if (confirmEventArgs.NextAction == TransferConfirmNextActions.Retry) {
						// The finally block runs before the loop restarts, so a guard begun by
						// this attempt is ended and a new one is begun on the next pass.
						continue;
					}
					// Only other alternative left is to skip
					FileSystemProgressEventArgs skippedFileTransferEventArgs = new FileSystemProgressEventArgs( asyncOp, TransferState.ItemSkipped, fileItem );
					FileSystemProgressEventArgs.RaiseEvent( skippedFileTransferEventArgs );
					fileItem.BytesTransferred = startingBytesTransferred;
					fileItem.TransferStatistics.TotalBytesTransferred = startingTotalBytesTransferred;

					// Returning here still runs the finally block, so the guard is ended for a
					// skipped item too.
					return -1;
				}
				finally {
					if (guard != null) {
						sourceFileSystem.EndGuard( guard );
						if (destinationFileSystem != null) {
							destinationFileSystem.EndGuard( guard );
						}
					}
					// A guard begun by this call is always detached once it has ended. An outer
					// guard stays attached only when the destination supports
					// DirectFileCopyFromDiskFileSystem. In every other case the next CopyFile call
					// on this item begins a fresh guard.
					if (guard != null || destinationFileSystem == null || (destinationFileSystem.FileSystemFeatures & FileSystemFeatures.DirectFileCopyFromDiskFileSystem) == 0) {
						fileItem.m_CurrentGuard = null;
					}
				}
				break;
			}

			if (fileItem.State == TransferState.Canceled) {
				return -1;
			}

			// File properties are restored only when a file system is written to, never when the
			// target is a caller's stream.
			bool destinationStreamIsNull = destinationFileSystem != null && fileItem.DestinationStream == null;
			if (destinationStreamIsNull) {
				// Both sides must opt in: the destination must support receiving properties and
				// the source must support sending them.
				if ((destinationFileSystem.FileSystemFeatures & FileSystemFeatures.RestoreReceivingFileProperties) != 0 && (sourceFileSystem.FileSystemFeatures & FileSystemFeatures.RestoreSendingFileProperties) != 0) {
					RestorePropertiesDuringCopyFile( fileItem, asyncOp );
				}
			}
			FileSystemProgressEventArgs succeededFileTransferEventArgs = new FileSystemProgressEventArgs( asyncOp, TransferState.FileCopied, bytesTransferred, 0, fileItem );
			FileSystemProgressEventArgs.RaiseEvent( succeededFileTransferEventArgs );

			return bytesTransferred;
		}
	}
}
