using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace ComponentPro.IO
{
	/// <summary>
	/// Provides access to the memory file system. Filesystem objects operate solely with memory. 
	/// With this approach you could use the capabilities of ComponentPro IO .NET library to operate directly on files and streams in memory.
	/// This class demonstrates how to use custom file systems to store all the contents in memory.
	///</summary>
	public class CustomMemoryFileSystem: FileSystem
	{
		/// <summary>
		/// Size of the copy buffer used by StreamToFile and FileToStream, so each read and each
		/// progress event covers at most 16384 bytes.
		/// </summary>
		const int BufferSize = 16384;

		/// <summary>
		/// Keyed by normalized absolute path, one entry per file or directory. The root "/" is
		/// never stored; DirectoryExistsSync and ListDirectorySync treat it as always present.
		/// </summary>
		Dictionary<string, CustomMemoryFileInfo> _fileLookupTable;

		protected Dictionary<string, CustomMemoryFileInfo> FileLookupTable {
			// Created lazily on first access. RenameSync refills this same instance, so every
			// lock is taken on one table.
			get {
				if(_fileLookupTable == null){
					_fileLookupTable = new Dictionary<string, CustomMemoryFileInfo>();
				
				} 
				return _fileLookupTable; 
			}
		}
		#region FileSystem implementation
		/// <summary>
		/// Shared instance. Items stored through it stay in memory for the life of the process.
		/// </summary>
		public static CustomMemoryFileSystem Default = new CustomMemoryFileSystem();

		/// <summary>
		/// Gets the types of checksum calculator supported by this file system.
		/// </summary>
		/// <returns>File checksum types supported by this file system.</returns>
		public override FileChecksumType[] GetSupportedChecksumTypes ()
		{
			// CRC32 is the type passed on to DiskFileSystem.CalculateLocalChecksum in
			// GetFileChecksumSync.
			return new[] { FileChecksumType.Crc };
		}


		/// <summary>
		/// Throws when the parent directory of path does not exist. A path that is just the
		/// separator has no parent and is accepted.
		/// </summary>
		void CheckDirectoryPath(string path)
		{
			if (path.Length == 1 && path [0] == DirectorySeparators [0])
				return;
			string directoryname = GetDirectoryName (path);
			if (!DirectoryExists(directoryname))
				throw new FileSystemItemNotFoundException (this, directoryname, false);
		}

		/// <summary>
		/// Delete specified file.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <param name="item">A <see cref="ProgressFileItem" /> object containing information about 
		/// the current file transfer. Can be null if this is not a part of a file transfer.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object used for raising events on the right thread.
		/// Null if invoked synchronously</param>
		protected override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			// The path is normalized before lookup so that relative paths and absolute paths reach
			// the same key.
			path = GetAbsolutePath(path);
			CustomMemoryFileInfo file;
			lock(FileLookupTable) {
				// A directory entry at this path counts as "not found", so directories can only be
				// removed through DeleteDirectorySync.
				if(!FileLookupTable.TryGetValue(path, out file) || !file.IsFile)
					throw new FileSystemException(string.Format("{0} not found", path));
				FileLookupTable.Remove(path);
			}
			// Close runs outside the lock, after the entry is already unreachable through the
			// table.
			file.Close();
		}

		/// <summary>
		/// Checks whether the specified file exists.
		/// </summary>
		/// <param name="filePath">File path.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously. You don't need this argument in most cases.</param>
		/// <returns>True if file exists, false if not.</returns>
		protected override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
		{
			filePath = GetAbsolutePath(filePath);
			lock(FileLookupTable) {
				CustomMemoryFileInfo file;
				return FileLookupTable.TryGetValue(filePath, out file) && file.IsFile;
			}
		}

		/// <summary>
		/// Rename file or directory using full path.
		/// </summary>
		/// <param name="path">Full path of original file or directory.</param>
		/// <param name="newPath">Full path of target file or directory.</param>
		/// <param name="item">A <see cref="ProgressFileItem" /> object containing information about 
		/// the current file transfer. Can be null if this is not a part of a file transfer.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object used for raising events on the right thread.
		/// Null if invoked synchronously.</param>
		protected override void RenameSync(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
		{
			// Both paths are normalized, so moving a file into another directory is just a rename
			// to a new key.
			path = GetAbsolutePath(path);
			newPath = GetAbsolutePath(newPath);
			lock(FileLookupTable) {
				CustomMemoryFileInfo file;
				if(!FileLookupTable.TryGetValue(path, out file)) 
					throw new FileSystemException(string.Format("{0} not found", path));
				// An item already stored at newPath makes the rename fail before anything is changed.
				if(newPath != path && FileLookupTable.ContainsKey(newPath))
					throw new FileSystemException(string.Format("{0} already exists", newPath));
				file.UpdateFullName(newPath);
				FileLookupTable.Remove(path);
				FileLookupTable.Add(newPath, file);
				// Children are keyed by their full paths, so every descendant key must be
				// rewritten. For example, renaming "/a" to "/b" turns "/a/x/y" into "/b/x/y".
				if(file.IsDirectory) {
					// rename any item that starts with the old path
					string oldpath = path + "/"; // adding separator character to make sure only sub items are changed
					Dictionary<string, CustomMemoryFileInfo> newTable = new Dictionary<string, CustomMemoryFileInfo>();
					foreach (KeyValuePair<string, CustomMemoryFileInfo> pair in FileLookupTable) {
						string k = pair.Key;
						// The moved directory itself is already stored under newPath from the Add
						// above, so this branch matches only if the key is unchanged.
						if (k == path) {
							k = newPath;
							pair.Value.UpdateFullName(k);
						} else if (k.StartsWith(oldpath)) {
							k = newPath + "/" + k.Substring(oldpath.Length);
							pair.Value.UpdateFullName(k);
						}
						newTable[k] = pair.Value;
					}
					// A new dictionary is built because keys cannot be changed while the table is
					// being enumerated. Its entries are then copied back into the same instance.
					FileLookupTable.Clear();
					foreach (KeyValuePair<string, CustomMemoryFileInfo> pair in newTable)
						FileLookupTable[pair.Key] = pair.Value;
				}
			}
		}

		/// <summary>
		/// Sets time of last modification of the specified file.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <param name="lastWriteTime">The date and time the item was last modified.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object used for raising events on the right thread.
		/// Null if invoked synchronously.</param>		
		protected override void SetLastWriteTimeSync (string path, DateTime lastWriteTime, AsyncOperation asyncOp)
		{
			path = GetAbsolutePath(path);
			lock(FileLookupTable) {
				CustomMemoryFileInfo file;
				if(!FileLookupTable.TryGetValue(path, out file))
					throw new FileSystemException(string.Format("{0} not found", path));
				// Only the write time is stored. The creation and access times given to the
				// constructor are never updated here.
				file._lastWriteTime = lastWriteTime;
			}
		}

		/// <summary>
		/// Gets the date and time the item was last modified.
		/// </summary>
		/// <param name="path">File or directory path.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously. You don't need this argument in most cases.</param>
		/// <returns>Date and time the item was last modified.</returns>
		protected override DateTime GetLastWriteTimeSync (string path, AsyncOperation asyncOp)
		{
			path = GetAbsolutePath(path);
			lock(FileLookupTable) {
				CustomMemoryFileInfo file;
				if(!FileLookupTable.TryGetValue(path, out file))
					throw new FileSystemException(string.Format("{0} not found", path));
				return file.LastWriteTime;
			}
		}

		/// <summary>
		/// Retrieves length of specified file.
		/// </summary>
		/// <param name="filePath">File path.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously. You don't need this argument in most cases.</param>
		/// <returns>File length.</returns>
		protected override long GetFileLengthSync(string filePath, AsyncOperation asyncOp)
		{
			filePath = GetAbsolutePath(filePath);
			lock(FileLookupTable) {
				CustomMemoryFileInfo file;
				if(!FileLookupTable.TryGetValue(filePath, out file))
					throw new FileSystemException(string.Format("{0} not found", filePath));
				// Directories created by CreateDirectorySync report 0. Items made by
				// CreateFileInfo start at -1.
				return file.Length;
			}
		}

		/// <summary>
		/// Gets the absolute path.
		/// </summary>
		/// <returns>The absolute path.</returns>
		/// <param name="path">Path.</param>
		string GetAbsolutePath(string path)
		{
			
			// Relative paths resolve against _currentDir, which SetCurrentDirectorySync stores
			// without normalizing.
			if (!IsPathRooted(path))
				path = CombinePath(_currentDir, path);
			return FileSystemPath.NormalizePath(path, DirectorySeparators, true, default(OptionValue), default(OptionValue));
		}

		/// <summary>
		/// Factory method to create custom file info object.
		/// We override it as this is the place where we need to tell the system to create custom file info objects instead
		/// of regular file info object.
		/// This function has no side effects as it doesn't cause any changes to the file system itself. It is used by all other functions
		/// to create generic file info objects from file paths.
		///</summary>
		/// <param name="path">File or directory path.</param>
		/// <param name="originalPath">Path used to enumerate files.</param>
		/// <param name="isFile">if set to <c>true</c> this item is a file, otherwise a directory.</param>
		/// <returns>A generic file info object for file or directory.</returns>
		public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
		{
			// Length -1 and DateTime.MinValue mark the fields as not yet known. The object is not
			// added to the table here; CreateFile does that.
			return new CustomMemoryFileInfo(this, GetAbsolutePath(path),
				isFile ? FileAttributes.Normal : FileAttributes.Directory,
				-1, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
		}

		/// <summary>
		/// Registers a file under its normalized path. Add throws if an item is already stored at
		/// that path.
		/// </summary>
		internal void CreateFile(CustomMemoryFileInfo file)
		{
			string normalized = GetAbsolutePath(file.FullName);
			// FullName is rewritten to the normalized key so that later lookups through FullName
			// match the key.
			if(normalized != file.FullName)
				file.UpdateFullName(normalized);
			lock(FileLookupTable) {
				FileLookupTable.Add(file.FullName, file);
			}
		}
		/// <summary>
		/// Gets file creation date and properties for the specified file system item.
		/// Creation date or any other properties are not available on every file system. 
		/// In this case this function will return just the file or directory name.
		/// To make your code work with all file systems, you need to check the property <see cref="FileInfoParts.CreationDate" /> to see
		/// if value has been actually set.
		/// </summary>
		/// <param name="path">File or directory name.</param>
		/// <param name="infoParts"> File properties to retrieve. Specify properties to retrieve as bitwise combination of
		/// <see cref="GetItemInfoParts"/> values. By using appropriate arguments you can significantly affect performance of the function.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously. You don't need this argument in most cases.</param>
		/// <returns>A <see cref="FileInfoBase"/> object that contains items property information.</returns>
		protected override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
		{
			path = GetAbsolutePath(path);
			lock(FileLookupTable) {
				CustomMemoryFileInfo file;
				// Returns the stored instance itself, not a clone, so changes made by the caller
				// affect the stored item.
				if(FileLookupTable.TryGetValue(path, out file))
					return file;
				// An unknown path yields a fresh, unregistered object that the base class treats
				// as a file.
				return base.CreateFileInfo(path, true);
			}
		}

		/// <summary>
		/// Creates a collection that will hold instances of items of this file system. 
		/// When items are retrieved from the file system they are stored in the returned
		/// collection repository.
		/// </summary>
		/// <returns>A <see cref="FileInfoCollection"/> object.</returns>
		protected override FileInfoCollection CreateItemCollection ()
		{
			return new FileInfoCollection<CustomMemoryFileInfo>();
		}

		/// <summary>
		/// Delete empty directory.
		/// </summary>
		/// <param name="path">Directory path.</param>
		/// <param name="item">A <see cref="ProgressFileItem" /> object containing information about 
		/// the current file transfer. Can be null if this is not a part of a file transfer.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object used for raising events on the right thread.
		/// Null if invoked synchronously.</param>
		protected override void DeleteDirectorySync (string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			path = GetAbsolutePath(path);
			lock(FileLookupTable) {
				CustomMemoryFileInfo file;
				
				// Child entries are not checked, so removing a non-empty directory leaves its
				// children stored under the old prefix.
				if (FileLookupTable.TryGetValue(path, out file)) {
					if(file.IsDirectory) 
						FileLookupTable.Remove(path);
					else
						throw new FileSystemException(string.Format("Directory {0} not found", path));
				} else
					throw new FileSystemException(string.Format("Directory {0} not found", path));
			}
		}

		#region Stream handling

		/// <summary>
		/// Copies at most currentProgressFileItem.Length bytes in BufferSize chunks. For example,
		/// Length 20000 reads 16384 bytes and then 3616. The loop stops on cancellation, on end of
		/// source, or once Length bytes are copied.
		/// </summary>
		internal static long StreamToFile(ProgressFileItem currentProgressFileItem, Stream source, Stream s, AsyncOperation asyncOp)
		{
			// With a non-zero offset the write resumes at DestinationOffset instead of overwriting
			// from the start.
			if (currentProgressFileItem.DestinationOffset > 0)
				s.Seek(currentProgressFileItem.DestinationOffset, SeekOrigin.Begin);
			byte[] buf = new byte[BufferSize];
			int chunk;
			long total = 0;
			while (!currentProgressFileItem.CheckForCancellation()) {
				// A Length of 0 or less means unknown size and reads until the source is exhausted.
				long maxLength = currentProgressFileItem.Length > 0
					? Math.Min(currentProgressFileItem.Length - total, BufferSize)
					: BufferSize;
				chunk = source.Read(buf, 0, (int)maxLength);
				if (chunk == 0)
					break;
				s.Write(buf, 0, chunk);
				total += chunk;

				FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(asyncOp, TransferState.UploadingData, total, chunk, currentProgressFileItem);
				FileSystemProgressEventArgs.RaiseEvent(e);
				// The loop ends once Length bytes are copied; a short read only means more data may follow.
				if (currentProgressFileItem.Length > 0 && total >= currentProgressFileItem.Length) break;
			}

			return total;
		}

		/// <summary>
		/// Same copy loop in the read direction. A Length of 0 or less means unknown size and reads
		/// until the source is exhausted.
		/// </summary>
		internal static long FileToStream(bool forComparison, ProgressFileItem currentProgressFileItem, Stream s, Stream destinationStream, AsyncOperation asyncOp)
		{
			if (currentProgressFileItem.SourceOffset > 0)
				s.Seek(currentProgressFileItem.SourceOffset, SeekOrigin.Begin);
			// Progress is reported as Comparing when the data is only being compared.
			TransferState state = forComparison ? TransferState.Comparing : TransferState.DownloadingData;

			long total = 0;

			// Seeks to SourceOffset a second time; the position is the same, so the result does
			// not change.
			if (currentProgressFileItem.SourceOffset > 0)
				s.Seek(currentProgressFileItem.SourceOffset, SeekOrigin.Begin);
			byte[] buf = new byte[BufferSize];
			while (!currentProgressFileItem.CheckForCancellation()) {
				long maxLength = currentProgressFileItem.Length > 0
					? Math.Min(currentProgressFileItem.Length - total, BufferSize)
					: BufferSize;
				int chunk = s.Read(buf, 0, (int)maxLength);
				if (chunk == 0)
					break;
				destinationStream.Write(buf, 0, chunk);
				total += chunk;
				FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(asyncOp, state, total, chunk, currentProgressFileItem);
				FileSystemProgressEventArgs.RaiseEvent(e);
				if (chunk < maxLength) break;
			}
			return total;
		}

		/// <summary>
		/// Transfers from specified stream to current progress file.
		/// </summary>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously.</param>
		/// <param name="currentProgressFileItem">A <see cref="ProgressFileItem" /> object containing information about 
		/// the current file transfer.</param>
		/// <param name="source">A stream where data is read from.</param>
		/// <returns>Total bytes read from the stream.</returns>
		protected override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp)
		{
			// A direct cast, so a destination that is not a CustomMemoryFileInfo throws
			// InvalidCastException before the null check runs.
			CustomMemoryFileInfo file = (CustomMemoryFileInfo)currentProgressFileItem.DestinationFileInfo;
			if (file == null) 
				throw new ArgumentException(string.Format("{0} is not memory file", "Destination file"));

			CheckDirectoryPath (currentProgressFileItem.DestinationFileInfo.FullName);

			// An offset of 0 opens the file for a fresh write. A non-zero offset keeps the
			// existing content so StreamToFile can seek into it.
			using (Stream s = file.OpenWrite(currentProgressFileItem.DestinationOffset == 0, FileShare.Write)) {
				return StreamToFile(currentProgressFileItem, source, s, asyncOp);
			}
			
		}

		/// <summary>
		/// Transfers from current progress file to specified stream.
		/// </summary>
		/// <param name="forComparison">if set to <c>true</c> this data is being transferred for comparison purpose only.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously.</param>
		/// <param name="currentProgressFileItem">A <see cref="ProgressFileItem" /> object containing information about 
		/// the current file transfer.</param>
		/// <param name="destinationStream">A stream where data is written to.</param>
		/// <returns>Total bytes written into the stream.</returns>
		protected override long TransferDataFromFileToStreamSync (bool forComparison, ProgressFileItem  currentProgressFileItem, Stream destinationStream, AsyncOperation asyncOp)
		{
			CustomMemoryFileInfo file = (CustomMemoryFileInfo)currentProgressFileItem.SourceFileInfo;
			if (file == null) 
				throw new ArgumentException(string.Format("{0} is not memory file", "Source file"));

			CheckDirectoryPath (currentProgressFileItem.SourceFileInfo.FullName);
			using (Stream s = file.OpenRead(FileShare.Read)) {
				return FileToStream(forComparison, currentProgressFileItem, s, destinationStream, asyncOp);
			}
		}

		/// <summary>
		/// Gets stream only for writing to specified file.
		/// </summary>
		/// <param name="file">File object.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object, null if this method is called synchronously.</param>
		/// <param name="offset">Specifies the position in the stream to set.</param>
		/// <returns></returns>
		protected override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
		{
			CheckDirectoryPath (file.FullName);
			// Passes offset == 0 to OpenWrite the same way as TransferDataFromStreamToFileSync.
			Stream s = file.OpenWrite(offset == 0, FileShare.ReadWrite);
			if(offset > 0)
				s.Seek(offset, SeekOrigin.Begin);
			return s;
		}

		/// <summary>
		/// Gets stream only for reading to specified file.
		/// </summary>
		/// <param name="file">File object.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object, null if this method is called synchronously.</param>
		/// <param name="offset">Specifies the position in the stream to set.</param>
		/// <returns></returns>
		protected override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
		{
			CheckDirectoryPath (file.FullName);
			Stream s = file.OpenRead(FileShare.ReadWrite);
			if (offset > 0)
				s.Seek(offset, SeekOrigin.Begin);
			return s;
		}
		#endregion
		/// <summary>
		/// Gets general information about a file or directory. 
		/// </summary>
		/// <param name="path">File or directory path.</param>
		/// <param name="parts"> File properties to retrieve. Specify properties to retrieve as bitwise combination of
		/// <see cref="GetItemInfoParts"/> values. By using appropriate arguments you can significantly affect performance of the function.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously. You don't need this argument in most cases.</param>
		/// <returns>A copy of the file system item information, or null if the specified item is not found.
		///</returns>
		protected override FileInfoBase GetItemInfoSync (string path, GetItemInfoParts parts, AsyncOperation asyncOp)
		{
			path = GetAbsolutePath(path);
			lock(FileLookupTable) {
				CustomMemoryFileInfo file;
				FileLookupTable.TryGetValue(path, out file);
				// A clone is returned so the caller cannot change the stored entry.
				return file == null ? null : file.Clone();
			}
		}

		/// <summary>
		/// Creates a directory.
		/// </summary>
		/// <param name="path">Directory path.</param>
		/// <param name="item">A <see cref="ProgressFileItem" /> object containing information about 
		/// the current file transfer. Can be null if this is not a part of a file transfer.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object used for raising events on the right thread.
		/// Null if invoked synchronously.</param>
		/// <returns>Absolute path of the created directory, or null if an item with this path already exists.</returns>
		protected override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			path = GetAbsolutePath(path);
			lock(FileLookupTable) {
				CustomMemoryFileInfo file;
				// An existing item of either kind makes this return null, with no exception.
				if(FileLookupTable.TryGetValue(path, out file))
					return null;
				// The parent directory is not checked, so a directory can be created under a path
				// that does not exist.
				FileLookupTable.Add(path, new CustomMemoryFileInfo(this, path, FileAttributes.Directory,
					0, DateTime.Now, DateTime.Now, DateTime.Now));
			}
			return path;
		}

		/// <summary>
		/// Returns a collection of file system entries in the specified directory.
		/// </summary>
		/// <param name="path">Directory path.</param>
		/// <param name="basePath">Base path used to enumerate files.</param>
		/// <param name="searchCondition">If not null, filters the returned list.</param>
		/// <param name="flags">Specify what to return when listing a directory. Use flags from 
		/// the <see cref="ComponentPro.IO.ListDirFlags"/> enum.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously. You don't need this argument in most cases.</param>
		/// <returns>A collection of file system entries in the specified directory.</returns>
		protected override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition,
			ListDirFlags flags, AsyncOperation asyncOp)
		{
			path = GetAbsolutePath(path);
			// Lookups are by exact normalized path, so the requested directory must be stored
			// exactly as it is named.
			FileInfoBase directory = GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
			// The root has no entry in the table but can still be listed. A missing non-root path,
			// or a path that is a file, throws.
			if (directory == null && !(path.Length == 1 && path[0] == '/') || directory != null && !directory.IsDirectory)
				throw new FileSystemItemNotFoundException(this, path, false);

			FileInfoCollection<CustomMemoryFileInfo> fic = new FileInfoCollection<CustomMemoryFileInfo>();
			int tf = 0;
			// DirectoriesOnly lets every directory through even if it fails searchCondition. Files
			// are still filtered by searchCondition.
			bool directoriesOnly = !((flags & ListDirFlags.DirectoriesOnly) == 0);
			
			// Scans the whole table, so listing costs time linear in the total number of stored
			// items.
			lock(FileLookupTable) {
				int index = 0;
				foreach (KeyValuePair<string, CustomMemoryFileInfo> pair in FileLookupTable) {
					// Only direct children match, because the parent name must equal path exactly.
					if (GetDirectoryName(pair.Value.FullName) == path) {
						// UnfilteredCount counts every child of the directory, whether or not it
						// passes the filter.
						tf++;
						FileInfoBase file = pair.Value;
						bool dir = file.IsDirectory;
						if (directoriesOnly && dir || searchCondition == null || searchCondition.Matches(file, basePath, MatchOptions.Default) == MatchResult.Success) {
							// Inserting at index before incrementing it only for files keeps files
							// in table order at the front and puts directories behind them in
							// reverse order.
							fic.Insert(index, pair.Value.Clone());
							if(!dir) index++;
						}
					}
				}
				fic.UnfilteredCount = tf;
			}
			return fic;
		}

		/// <summary>
		/// Checks whether the specified directory exists.
		/// </summary>
		/// <param name="path">Directory path.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously. You don't need this argument in most cases.</param>
		/// <returns>True if directory exists, false if not.</returns>
		protected override bool DirectoryExistsSync (string path, AsyncOperation asyncOp)
		{
			path = GetAbsolutePath(path);
			// The root is reported as existing even though it has no entry in the table.
			if (path.Length == 1 && path [0] == DirectorySeparators [0])
				return true;
			lock(FileLookupTable) {
				CustomMemoryFileInfo file;
				return FileLookupTable.TryGetValue(path, out file) && file.IsDirectory;
			}
		}

		string _currentDir = "/";

		/// <summary>
		/// Returns the path of current directory.
		/// </summary>
		/// <returns>The current directory.</returns>
		protected override string GetCurrentDirectorySync (AsyncOperation asyncOp)
		{
			return _currentDir;
		}

		/// <summary>
		/// Changes the current working directory to the specified path.
		/// </summary>
		/// <param name="path">Directory path.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously. You don't need this argument in most cases.</param>
		protected override void SetCurrentDirectorySync (string path, AsyncOperation asyncOp)
		{
			// The path is stored as given, without normalization or an existence check.
			// GetAbsolutePath normalizes it later when other paths are combined with it.
			if (IsPathRooted(path))
				_currentDir = path;
			else
				_currentDir = CombinePath(_currentDir, path);
		}

		/// <summary>
		/// Returns <c>true</c> if the specified path is rooted, <c>false</c> otherwise.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <returns><c>true</c> if the specified path is rooted, <c>false</c> otherwise.</returns>
		public override bool IsPathRooted(string path)
		{
			return FileSystemPath.IsPathRooted(path, DirectorySeparators);
		}

		/// <summary>
		/// Provides a platform-specific list of characters that can be used to separate directory levels in a path string that reflects a hierarchical file system organization.
		/// </summary>
		/// <value>The directory separators.</value>
		public override char[] DirectorySeparators {
			get { return FileSystemPath.DefaultDirectorySeparators; }
		}

		/// <summary>
		/// Gets an array of invalid path characters.
		/// </summary>
		/// <value>The invalid path chars.</value>
		public override char[] InvalidPathChars {
			// Control characters that paths may not contain.
			get { return new [] { (char)0x00, (char)0x08, (char)0x10, (char)0x11, (char)0x12, (char)0x14, (char)0x15, 
						(char)0x16, (char)0x17, (char)0x18, (char)0x19}; }
		}


		/// <summary>
		/// Clones the current file system to a new object. 
		/// Remote file systems will clone the connection object, so the cloned file system object will have its own
		/// connection. This connection object is not connected right after clone operation.
		/// </summary>
		/// <returns>A <see cref="FileSystem"/> object.</returns>
		protected override FileSystem Clone()
		{
			CustomMemoryFileSystem fs = new CustomMemoryFileSystem();
			CopyMembersToAnotherSystem(fs);
			// The clone shares the same dictionary, so items created or deleted through either
			// instance show in both. Only the lock on that shared instance orders their changes.
			fs._fileLookupTable = this.FileLookupTable;
			return fs;
		}

		/// <summary>
		/// Validates specified path.
		/// </summary>
		/// <param name="path">Path to be validated.</param>
		/// <exception cref="ArgumentException">Argument is null or the path is not rooted or contains invalid characters.</exception>
		protected override void ValidatePath (string path, string paramName)
		{
			FileSystemPath.ValidateRemotePath(path, paramName);
		}

		/// <summary>
		/// Validates specified path. Empty path is allowed.
		/// </summary>
		/// <param name="path">Path to be validated.</param>
		/// <exception cref="ArgumentException">Argument is null or the path is not rooted or contains invalid characters.</exception>
		protected override void ValidatePathCanBeEmpty (string path, string paramName)
		{
			FileSystemPath.ValidateRemotePathCanBeEmpty(path, paramName);
		}

		/// <summary>
		/// Gets a value indicating if getting a stream for writing is supported, and if it's supported,
		/// whether <see cref="ComponentPro.IO.CustomMemoryFileSystem.GetStreamForWriting"/> will block the thread until data is finished writing to the stream.
		/// The default implementation returns <see cref="CanGetStreamResult.No"/>.
		/// Remote file systems should normally override this function to indicate whether they also support
		/// this functionality. Otherwise file transfers could be done using non-optimized methods.
		/// </summary>
		/// <value>A <see cref="CanGetStreamResult" /> value.</value>
		protected override CanGetStreamResult CanGetStreamForWriting {
			// False makes the library use the Transfer...Sync methods rather than
			// GetStreamForWriting.
			get { return CanGetStreamResult.No; }
		}

		/// <summary>
		/// Gets a value indicating if getting a stream for reading is supported, and if it's supported,
		/// whether <see cref="ComponentPro.IO.CustomMemoryFileSystem.GetStreamForReading"/> will block the thread until data is finished writing to the stream.
		/// The default implementation returns <see cref="CanGetStreamResult.No"/>.
		/// Remote file systems should normally override this function to indicate whether they also support
		/// this functionality. Otherwise file transfers could be done using non-optimized methods.
		/// </summary>
		/// <value>A <see cref="CanGetStreamResult" /> value.</value>
		protected override CanGetStreamResult CanGetStreamForReading {
			get { return CanGetStreamResult.No; }
		}

		protected override Exception ProcessException (Exception x)
		{
			// Exceptions are passed on unchanged, without being wrapped.
			return x;
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this file system.
		/// </summary>		
		/// <returns>A <see cref="System.String"/> that represents current file system.</returns>
		/// <remarks>
		/// This function will be called from the Visual Studio IDE while debugging to display information about this object.
		/// </remarks>
		public override string ToString()
		{
			return string.Format("Memory File System: {0}, Thread Id: {1}, Total Items: {2}",
				UniqueId, ThreadId, FileLookupTable.Count);
		}

		[EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public override FileSystemFeatures FileSystemFeatures {
			get {
				// Listing and copying files from and to other file systems through the
				// TransferData...Sync overrides; the contents live in memory.
				return FileSystemFeatures.ListDirectory |
				  FileSystemFeatures.CopyFileFromAnotherFileSystem |
				  FileSystemFeatures.CopyFileToAnotherFileSystem |
				  FileSystemFeatures.InMemory;

			}
		}
		protected override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
		{
			path = GetAbsolutePath (path);

			// Goes through the public GetItemInfo, which reaches GetItemInfoSync and returns a
			// clone. The stream then comes from that clone.
			var file = GetItemInfo (path);
			if (file == null)
				throw new FileSystemItemNotFoundException (this, path, true);
			
			using(var stream = file.OpenRead(FileShare.Read)) {
				if(offset > 0)
					stream.Seek(offset, SeekOrigin.Begin);
				// The checksum covers length bytes starting at offset.
				return DiskFileSystem.CalculateLocalChecksum (type, stream, length);
			}
		}

		/// <summary>
		/// Creates a symbolic link.
		/// Not available with this file system.
		/// </summary>
		/// <param name="path">Path of the symbolic link to create.</param>
		/// <param name="target">The target path to be pointed by the symbolic link.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously. You don't need this argument in most cases.</param>
		protected override void CreateSymlinkSync (string path, string target, AsyncOperation asyncOp)
		{
			throw new NotSupportedException ();
		}

		/// <summary>
		/// Resolves a symbolic link.
		/// Not available for this file system.
		/// </summary>
		/// <returns>The absolute path.</returns>
		/// <param name="path">Symbolic link path.</param>
		/// <param name="asyncOp">A <see cref="AsyncOperation" /> object.
		/// Null if called synchronously. You don't need this argument in most cases.</param>
		protected override string ResolveSymlinkSync (string path, AsyncOperation asyncOp)
		{
			throw new NotSupportedException ();
		}

		#endregion
		
	}
}
