using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace ComponentPro.IO
{
    /// <summary>
    /// Represents an in-memory file system. 
    /// </summary>
    public class MemoryFileSystem : FileSystem
    {
        #region Static & Constant Members

        /// <summary>
        /// Provides access to the MemoryFileSystem singleton. 
        /// </summary>
        public static MemoryFileSystem Default = new MemoryFileSystem();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryFileSystem"/> class.
        /// </summary>
        public MemoryFileSystem()
        {

        }

        #endregion

        #region Member Fields

        /// <summary>
        /// Path-keyed table of every file and folder this instance holds. Keys are normalized
        /// absolute paths produced by InternalCombineFileName. The root "/" is never stored and is
        /// treated as always existing.
        /// </summary>
        LookupTable<string, MemoryFileInfo> _fileLookupTable;
        /// <summary>
        /// Relative paths are resolved against this value. SetCurrentDirectorySync stores it
        /// without normalizing or checking that the directory exists.
        /// </summary>
        string m_currentDirectory = "/";

        /// <summary>
        /// Created lazily on first access. Clone shares the table returned here, so the clone sees
        /// the same entries, also after a folder rename, which refills this same table.
        /// </summary>
        LookupTable<string, MemoryFileInfo> FileLookupTable
        {
            get
            {
                if (_fileLookupTable == null)
                    _fileLookupTable = new LookupTable<string, MemoryFileInfo>();

                return _fileLookupTable;
            }
        }

        /// <summary>
        /// Chunk size for stream copies. A 40000-byte transfer is done as reads of 16384, 16384 and
        /// 7232 bytes, with one progress event raised after each read.
        /// </summary>
        const int BufferSize = 16384;

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a list of <see cref="FileChecksumType"/> enumeration, indicating the 
        /// types of checksums supported by the current file system.
        /// </summary>
        public override FileChecksumType[] GetSupportedChecksumTypes()
        {
            // This list must stay in step with the checksum types that
            // DiskFileSystem.CalculateLocalChecksum accepts, because GetFileChecksumSync passes
            // the type straight through to it.
            return new FileChecksumType[] { FileChecksumType.Crc, FileChecksumType.MD5, FileChecksumType.SHA1 };
        }

        /// <summary>
        /// Checks the parent directory of the path rather than the path itself, so a file that does
        /// not exist yet can be opened for writing as long as its folder exists.
        /// </summary>
        void CheckForFileExistence(string path)
        {
            // A path of exactly one separator is the root. It has no parent to check and is not
            // stored in the table.
            if (path.Length == 1 && path[0] == DirectorySeparators[0])
                return; //root always exists
            else
                path = GetDirectoryName(path);

            if (!DirectoryExists(path))
                throw new FileSystemItemNotFoundException(this, path, false);
        }

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <param name="item">This parameter is usually
        /// <c>null</c>.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
        protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            // The entry is removed under the lock, but the stream is closed after the lock is
            // released. Readers that already hold the item can still finish their work.
            path = InternalCombineFileName(path);

            MemoryFileInfo mfi;
            lock (FileLookupTable)
            {
                // A directory stored under the same path is reported as "not found" instead of
                // being deleted. Directories go through DeleteDirectorySync.
                if (!FileLookupTable.TryGetValue(path, out mfi) || !mfi.IsFile)
                    throw new FileSystemException(String.Format("File '{0}' not found.", path));

                FileLookupTable.Remove(path);
            }
            mfi.Close();
        }

        /// <summary>
        /// Checks if a file exists.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns><c>True</c> if the file exists; otherwise, <c>false</c>.</returns>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
        protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
        {
            filePath = InternalCombineFileName(filePath);

            lock (FileLookupTable)
            {
                MemoryFileInfo mfi;
                return FileLookupTable.TryGetValue(filePath, out mfi) && mfi.IsFile;
            }
        }

        /// <summary>
        /// Renames a file.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <param name="newPath">The new file path, using the full path and
        /// not using any wildchards.</param>
        /// <param name="item">This parameter is usually
        /// <c>null</c>.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
        protected internal override void RenameSync(String path, String newPath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            // Both paths are normalized first so that the ordinal prefix match on child keys below
            // compares like with like.
            path = InternalCombineFileName(path);
            newPath = InternalCombineFileName(newPath);

            lock (FileLookupTable)
            {
                MemoryFileInfo mfi;
                // The source may be either a file or a directory.
                if (!FileLookupTable.TryGetValue(path, out mfi))
                    throw new FileSystemException(String.Format("File '{0}' not found.", path));
                // An item already stored at newPath makes the rename fail before anything is changed.
                if (newPath != path && FileLookupTable.ContainsKey(newPath))
                    throw new FileSystemException(String.Format("{0} already exists", newPath));
                // The entry is re-keyed before the directory handling, so the same-key branch in
                // the loop below finds the renamed folder under newPath rather than under path.
                mfi.UpdateFullName(newPath);
                FileLookupTable.Remove(path);
                FileLookupTable.Add(newPath, mfi);

                if (mfi.IsDirectory)
                {
                    // The trailing separator keeps a sibling such as "/ab" from matching when "/a"
                    // is renamed. Children are re-keyed by replacing only that prefix. Example:
                    // renaming "/a" to "/b" turns "/a/x/y" into "/b/x/y".
                    var pathPrefixToFind = path + "/";
                    // treatment of folder renaming
                    var newDictionary = new LookupTable<string, MemoryFileInfo>();
                    // Keys cannot be changed in place while the table is being enumerated, so
                    // every entry, whether moved or not, is copied into a new table whose entries
                    // are then copied back into this one.
                    foreach (KeyValuePair<string, MemoryFileInfo> file in FileLookupTable)
                    {
                        string key = file.Key;

                        if (String.CompareOrdinal(key, path) == 0)
                        {
                            key = newPath;
                            file.Value.UpdateFullName(key);
                        }
                        else if (key.StartsWith(pathPrefixToFind, StringComparison.Ordinal))
                        {
                            key = newPath + "/" + key.Substring(pathPrefixToFind.Length);
                            file.Value.UpdateFullName(key);
                        }

                        newDictionary[key] = file.Value;
                    }
                    // The same table instance is refilled, so a file system created by Clone and
                    // any other thread that locks this table see the new keys.
                    FileLookupTable.Clear();
                    foreach (KeyValuePair<string, MemoryFileInfo> file in newDictionary)
                        FileLookupTable[file.Key] = file.Value;
                }
            }
        }

        /// <summary>
        /// Sets the modification date/time of a file.
        /// </summary>
        /// <param name="path">Full remote path.</param>
        /// <param name="lastWriteTime">New modification date/time in UTC.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
        protected internal override void SetLastWriteTimeSync(String path, DateTime lastWriteTime, AsyncOperation asyncOp)
        {
            path = InternalCombineFileName(path);

            lock (FileLookupTable)
            {
                MemoryFileInfo mfi;
                if (!FileLookupTable.TryGetValue(path, out mfi))
                    throw new FileSystemException(String.Format("File '{0}' not found.", path));

                // Only the stored entry is changed. Clones handed out earlier by GetItemInfoSync
                // or ListDirectorySync keep the time they were cloned with.
                mfi._modifyDate = lastWriteTime;
            }
        }

        /// <summary>
        /// Gets the modification date/time of a file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The file's modification date/time in UTC.</returns>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
        protected internal override DateTime GetLastWriteTimeSync(String path, AsyncOperation asyncOp)
        {
            path = InternalCombineFileName(path);

            lock (FileLookupTable)
            {
                MemoryFileInfo mfi;
                if (!FileLookupTable.TryGetValue(path, out mfi))
                    throw new FileSystemException(String.Format("File '{0}' not found.", path));

                return mfi.LastWriteTime;
            }
        }

        /// <summary>
        /// Gets the length of a file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The file's length.</returns>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
        protected internal override long GetFileLengthSync(String filePath, AsyncOperation asyncOp)
        {
            filePath = InternalCombineFileName(filePath);
            lock (FileLookupTable)
            {
                MemoryFileInfo mfi;
                if (!FileLookupTable.TryGetValue(filePath, out mfi))
                    throw new FileSystemException(String.Format("File '{0}' not found.", filePath));

                // Returns -1 for directories and for records made by CreateFileInfo that have not
                // been written to yet.
                return mfi.Length;
            }
        }

        /// <summary>
        /// Turns any input into a rooted, normalized table key. A relative name is joined to the
        /// current directory before normalizing, so "x" with current directory "/d" becomes "/d/x".
        /// </summary>
        string InternalCombineFileName(string fileName)
        {
            if (!IsPathRooted(fileName))
                fileName = CombinePath(m_currentDirectory, fileName);

            string normalizedPath = FileSystemPath.NormalizePath(fileName, DirectorySeparators, true);
            return normalizedPath;
        }

        /// <summary>
        /// Creates a new file record. This method is for use by inherited classes.
        /// For most file systems this method does not do anything but create a file record in the
        /// file system's memory.
        /// </summary>
        /// <param name="path">Full path for the file.</param>
        /// <returns>The created <see cref="ComponentPro.IO.FileInfoBase"/> instance for the file.</returns>
        /// <param name="originalPath">Optional original full path for the file, if applicable.</param>
        /// <param name="isFile">A <see cref="bool"/> value indicating a: <c>true</c> the file refers to a file; 
        /// <c>false</c> the file refers to a directory.</param>
        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            // The record is not added to the table. Its length of -1 and MinValue times mark it as
            // not written yet. It is stored only once AddItem is called, which OpenWrite is
            // expected to do.
            return new MemoryFileInfo(
                this,
                InternalCombineFileName(path),
                isFile ? FileAttributes.Normal : FileAttributes.Directory,
                -1, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue)
                { _originalPath = originalPath };
        }

        internal void AddItem(MemoryFileInfo file)
        {
            string path = InternalCombineFileName(file.FullName);
            // The name is normalized before the add, so the key always equals the item's FullName.
            // Adding a path that already exists throws from Add.
            if (path != file.FullName)
                file.UpdateFullName(path);

            lock (FileLookupTable)
            {
                FileLookupTable.Add(file.FullName, file);
            }
        }

        /// <summary>
        /// Creates a file record based on a remote path. This method is for use by inherited classes.
        /// Inherited classes should only check if the path points to a file or a directory as required
        /// but should not attempt to retrieve all of the other file attributes.
        /// </summary>
        /// <param name="path">Full file path.</param>
        /// <param name="infoParts">Determines which parts of the file information to retrieve. Many
        /// systems will not support some parts, such as file times.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object for managing threads.</param>
        protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
        {
            path = InternalCombineFileName(path);

            lock (FileLookupTable)
            {
                MemoryFileInfo mfi;
                // Returns the live stored instance, not a clone, so changes made by the caller
                // reach the table entry. GetItemInfoSync returns a clone instead.
                if (FileLookupTable.TryGetValue(path, out mfi))
                    return mfi;
            }
            // An unknown path yields a new, unstored file record. Callers get a non-null result
            // whether or not the path exists.
            return CreateFileInfo(path, true);
        }

        /// <summary>
        /// Creates a new <see cref="FileInfoCollection"/> instance to hold files
        /// from this file system. This method is useful for inherited classes
        /// that do not use the base file collection class.
        /// </summary>
        /// <returns>A new <see cref="FileInfoCollection"/> instance.</returns>
        protected internal override FileInfoCollection CreateItemCollection()
        {
            return new FileInfoCollection<MemoryFileInfo>();
        }

        /// <summary>
        /// Deletes a directory (in the current directory, or specified with
        /// <paramref name="path"/>).
        /// </summary>
        /// <param name="path">Full remote path. It cannot contain wildcards.
        /// <paramref name="path"/> determines the directory to delete.</param>
        /// <param name="item">This parameter is usually
        /// <c>null</c>, but it may also be used to do a partial delete
        /// of a directory.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = InternalCombineFileName(path);

            lock (FileLookupTable)
            {
                MemoryFileInfo mfi;
                if (FileLookupTable.TryGetValue(path, out mfi))
                {
                    // Only the directory entry itself is removed. Its child entries stay in the
                    // table under their old paths, and deleting a folder that still has children
                    // is not refused.
                    if (mfi.IsDirectory)
                        FileLookupTable.Remove(path);
                    else
                        throw new FileSystemException(String.Format("Directory '{0}' not found.", path));
                }
                else
                    throw new FileSystemException(String.Format("Directory '{0}' not found.", path));
            }
        }

        /// <summary>
        /// Upload loop. It writes at DestinationOffset and copies up to item.Length bytes. It ends
        /// on cancellation, when the source returns 0 bytes, or once Length bytes are copied.
        /// </summary>
        internal static long TransferDataFromStreamToStream(ProgressFileItem currentProgressFileItem, Stream source, Stream destinationStream, AsyncOperation asyncOp)
        {
            if (currentProgressFileItem.DestinationOffset > 0)
                destinationStream.Seek(currentProgressFileItem.DestinationOffset, SeekOrigin.Begin);

            long length = currentProgressFileItem.Length;
            byte[] buffer = new byte[BufferSize];
            int bytesRead;
            long totalBytesRead = 0;

            while (!currentProgressFileItem.CheckForCancellation())
            {
                // A Length of 0 or less means unknown size and reads until the source is exhausted.
                long bytesToRead = currentProgressFileItem.Length > 0 ? Math.Min(currentProgressFileItem.Length - totalBytesRead, BufferSize) : BufferSize;

                bytesRead = source.Read(buffer, 0, (int)bytesToRead);
                if (bytesRead == 0)
                    break;

                destinationStream.Write(buffer, 0, bytesRead);
                totalBytesRead += bytesRead;

                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(
                    asyncOp,
                    TransferState.Copying,
                    totalBytesRead,
                    bytesRead,
                    currentProgressFileItem
                    ));

                // A short read only means more data may follow; the loop ends once Length bytes
                // are copied.
                if (currentProgressFileItem.Length > 0 && totalBytesRead >= currentProgressFileItem.Length)
                    break;
            }
            return totalBytesRead;
        }

        /// <summary>
        /// Download or comparison loop. It reads from SourceOffset. A Length of 0 or less means
        /// "until end of stream", read in full BufferSize chunks.
        /// </summary>
        internal static long TransferDataFromStreamToStream(bool forComparison, ProgressFileItem currentProgressFileItem, Stream sourceStream, Stream destinationStream, AsyncOperation asyncOp)
        {
            if (currentProgressFileItem.SourceOffset > 0)
                sourceStream.Seek(currentProgressFileItem.SourceOffset, SeekOrigin.Begin);

            // The same loop serves both downloads and comparison passes. Only the TransferState
            // reported in the progress events differs.
            var state = forComparison ? TransferState.FileComparing : TransferState.Downloading;
            long totalBytesRead = 0;

            // Seeks a second time to the same absolute position. Because nothing has been read
            // since the first seek, this has no further effect on the position.
            if (currentProgressFileItem.SourceOffset > 0)
                sourceStream.Seek(currentProgressFileItem.SourceOffset, SeekOrigin.Begin);

            var buffer = new byte[BufferSize];
            while (!currentProgressFileItem.CheckForCancellation())
            {
                long bytesToRead = currentProgressFileItem.Length > 0 ? Math.Min(currentProgressFileItem.Length - totalBytesRead, BufferSize) : BufferSize;
                var bytesRead = sourceStream.Read(buffer, 0, (int)bytesToRead);
                if (bytesRead == 0)
                    break;

                destinationStream.Write(buffer, 0, bytesRead);
                totalBytesRead += bytesRead;

                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(
                    asyncOp,
                    state, totalBytesRead,
                    bytesRead,
                    currentProgressFileItem
                ));

                if (bytesRead < bytesToRead)
                    break;
            }

            return totalBytesRead;
        }

        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp)
        {
            var mfi = currentProgressFileItem.DestinationFileInfo as MemoryFileInfo;
            if (mfi == null)
                throw new ArgumentException(String.Format("{0} is not a memory file.", "Destination file"));

            CheckForFileExistence(currentProgressFileItem.DestinationFileInfo.FullName);
            // Opening with overwrite only when DestinationOffset is 0 keeps earlier bytes for
            // resumed uploads. The using block closes the stream, which updates the size and times
            // through closeHandler.
            using (var destinationStream = mfi.OpenWrite(currentProgressFileItem.DestinationOffset == 0, FileShare.Write))
            {
                return TransferDataFromStreamToStream(currentProgressFileItem, source, destinationStream, asyncOp);
            }
        }

        protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream destinationStream, AsyncOperation asyncOp)
        {
            var mfi = currentProgressFileItem.SourceFileInfo as MemoryFileInfo;
            if (mfi == null)
                throw new ArgumentException(String.Format("{0} is not a memory file.", "Source file"));

            CheckForFileExistence(currentProgressFileItem.SourceFileInfo.FullName);
            // OpenRead throws if the file already has a reader or writer open, so an overlapping
            // transfer of the same source fails here instead of sharing the stream.
            using (var sourceStream = mfi.OpenRead(FileShare.Read))
            {
                return TransferDataFromStreamToStream(forComparison, currentProgressFileItem, sourceStream, destinationStream, asyncOp);
            }

        }

        internal protected override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            // Check for file existence
            CheckForFileExistence(file.FullName);

            // The caller owns the returned stream and must close it. Closing is what commits the
            // new length and modification time to the file record.
            var destinationStream = file.OpenWrite(offset == 0, FileShare.ReadWrite);
            if (offset > 0)
                destinationStream.Seek(offset, SeekOrigin.Begin);

            return destinationStream;
        }

        internal protected override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            // Check for file existence
            CheckForFileExistence(file.FullName);

            // Subject to the same single-reader rule as OpenRead. The item stays locked for
            // reading until the caller closes the returned stream.
            var destinationStream = file.OpenRead(FileShare.ReadWrite);
            if (offset > 0)
                destinationStream.Seek(offset, SeekOrigin.Begin);

            return destinationStream;
        }

        /// <summary>
        /// Gets remote item information directly from a file system.
        /// </summary>
        /// <param name="path">File path.</param>
        /// <param name="parts">Determines what parts of the information
        /// to retrieve from the file system.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object for managing threads.</param>
        /// <returns><c>null</c> if the file or directory in specified path
        /// is not found, or a <see cref="FileInfoBase"/> object.</returns>
        protected internal override FileInfoBase GetItemInfoSync(String path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            path = InternalCombineFileName(path);

            lock (FileLookupTable)
            {
                MemoryFileInfo mfi;
                FileLookupTable.TryGetValue(path, out mfi);
                // TryGetValue leaves mfi null on a miss, so a missing item and a miss are the same
                // case here. The root "/" also returns null because it is never stored.
                if (mfi == null)
                    return null;

                // Clone the file information here.
                mfi = mfi.Clone();
                mfi._originalPath = null;
                return mfi;
            }
        }

        /// <summary>
        /// Create a new directory.
        /// </summary>
        /// <param name="path">New folder path. It cannot contain wildcards.
        /// </param>
        /// <param name="item">This parameter is usually
        /// <c>null</c>, but it may also be used to resume upload or
        /// download a directory.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
        /// <returns>If route was created, route. If a route already exists,
        /// returns <c>null</c>.</returns>
        protected internal override String CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = InternalCombineFileName(path);

            lock (FileLookupTable)
            {
                MemoryFileInfo mfi;
                if (FileLookupTable.TryGetValue(path, out mfi))
                    return null;
                // Parent folders are neither checked nor created, so a directory can be stored
                // under a parent that does not exist. The length of 0 differs from the -1 that
                // CreateFileInfo gives directories.
                FileLookupTable.Add(path, new MemoryFileInfo(this, path, FileAttributes.Directory, 0, DateTime.Now, DateTime.Now, DateTime.Now));
            }

            return path;
        }

        protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
        {
            string originalPath = path;
            // A null path lists the current directory. That value is used without normalization,
            // so it must already be in key form to match anything.
            path = path == null ? GetCurrentDirectorySync(asyncOp) : InternalCombineFileName(path);

            if (basePath == null)
                basePath = path;

            //Verify that the directory exists
            var fi = GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
            // The root is never stored, so a missing root entry is allowed. Any other path must
            // exist and must be a directory.
            if ((path.Length != 1 || path[0] != '/') && (fi == null) || (fi != null) && !fi.IsDirectory)
                throw new FileSystemItemNotFoundException(this, path, false);

            var result = new FileInfoCollection<MemoryFileInfo>();
            int count = 0;

            bool alwaysIncludeDir = (flags & ListDirFlags.AlwaysIncludeDirs) != 0;

            lock (FileLookupTable)
            {
                int insertPos = 0;
                // Lists by scanning every key for a matching parent path, so each call costs time
                // in proportion to the total number of stored items.
                foreach (KeyValuePair<string, MemoryFileInfo> file in FileLookupTable)
                {
                    if (String.CompareOrdinal(GetDirectoryName(file.Value.FullName), path) == 0)
                    {
                        // Counts every child before filtering, which gives UnfilteredCount.
                        // Directories included only because of AlwaysIncludeDirs are counted the
                        // same way.
                        count++;
                        MemoryFileInfo mfi = file.Value;

                        bool isDir = mfi.IsDirectory;
                        if ((alwaysIncludeDir && isDir) || (searchCondition == null || searchCondition.Matches(mfi, basePath, MatchOptions.CheckFileType) == MatchResult.Yes))
                        {
                            mfi = mfi.Clone();
                            // Sets the display path from the caller's original, un-normalized
                            // path, so listed items show the path form the caller used.
                            if (originalPath != null)
                                mfi._originalPath = CombinePath(originalPath, mfi.Name);
                            // Directories go in at insertPos and files push that position forward,
                            // so all files end up first and all directories after them. Each group
                            // comes out in reverse of table order.
                            result.Insert(insertPos, mfi);
                            if (!isDir)
                                insertPos++; // only bump up insert position if this is a file
                        }
                    }
                }

                result.UnfilteredCount = count;
            }

            return result;
        }

        /// <summary>
        /// Checks if a directory exists.
        /// </summary>
        /// <param name="path">The directory's path.</param>
        /// <returns><c>true</c> if the directory exists, otherwise
        /// <c>false</c>.</returns>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
        protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
        {
            path = InternalCombineFileName(path);

            if (path.Length == 1 && path[0] == DirectorySeparators[0])
                return true;

            lock (FileLookupTable)
            {
                MemoryFileInfo mfi;
                return FileLookupTable.TryGetValue(path, out mfi) && mfi.IsDirectory;
            }
        }

        /// <summary>
        /// Gets the current directory that will be used with
        /// the next restart operation.
        /// </summary>
        /// <returns>Directory path.</returns>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
        protected internal override String GetCurrentDirectorySync(AsyncOperation asyncOp)
        {
            return m_currentDirectory;
        }

        /// <summary>
        /// Changes the current directory on the host.
        /// </summary>
        /// <param name="path">The new directory path.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
        protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
        {
            // The path is stored without normalizing and without checking that the directory
            // exists. A trailing separator or ".." stays in the stored value.
            if (IsPathRooted(path))
                m_currentDirectory = path;
            else
                m_currentDirectory = CombinePath(this.m_currentDirectory, path);
        }

        /// <summary>
        /// Creates a symlink.
        /// </summary>
        /// <param name="path">Remote file name.</param>
        /// <param name="target">The symlnk target.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
#pragma warning disable 1591
        protected internal override void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
#pragma warning restore 1591
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resolves a symlink path.
        /// </summary>
        /// <param name="path">Symlink path.</param>
        /// <returns>The target of the symlink path.</returns>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
#pragma warning disable 1591
        protected internal override string ResolveSymlinkSync(string path, AsyncOperation asyncOp)
#pragma warning restore 1591
        {
            throw new NotSupportedException();
        }

        public override bool IsPathRooted(string path)
        {
            return FileSystemPath.IsPathRooted(path, DirectorySeparators);
        }

        /// <summary>
        /// Gets the directory separators for the current file system.
        /// </summary>
        /// <value>The directory separators.</value>
        public override char[] DirectorySeparators
        {
            get { return FileSystemPath.DefaultDirectorySeparators; }
        }


        /// <summary>
        /// Gets an array of matching characters that indicates what characters
        /// cannot be used in an item name on this file system.
        /// </summary>
        /// <value>The invalid path chars.</value>
        public override char[] InvalidPathChars
        {
            get { return FileSystemPath.InvalidPathCharacters; }
        }

        /// <summary>
        /// Clones the file system, returning a new instance with the same settings.
        /// </summary>
        /// <returns>The resulting file system instance.</returns>
        protected internal override FileSystem Clone()
        {
            var result = new MemoryFileSystem();

            CopyMembersToAnotherSystem(result);

            // Shares the table by reference, so items added or deleted through either instance
            // show in both, also after a folder rename, which refills the shared table.
            result._fileLookupTable = this.FileLookupTable;
            return result;
        }

        /// <summary>
        /// Validates the specified path, optionally throwing an exception
        /// if the path is not valid.
        /// </summary>
        /// <param name="path">The path to test.</param>
        /// <param name="paramName">The name of the calling parameter.</param>
        /// <exception cref="ArgumentNullException">The path is null.</exception>
        /// <exception cref="ArgumentException">The path is empty, or contains
        /// invalid characters.</exception>
        protected internal override void ValidatePath(string path, string paramName)
        {
            FileSystemPath.ValidateRemotePath(path, paramName);
        }

        /// <summary>
        /// Validates the specified path, optionally throwing an exception
        /// if the path is not valid. Allows the path to be empty or <c>null</c>.
        /// </summary>
        /// <param name="path">Path to test.</param>
        /// <param name="paramName">The name of the calling parameter.</param>
        /// <exception cref="ArgumentException">At least one
        /// path is empty, or contains invalid characters.</exception>
        protected internal override void ValidatePathCanBeEmpty(string path, string paramName)
        {
            FileSystemPath.ValidateRemotePathCanBeEmpty(path, paramName);
        }

        /// <summary>
        /// Gets the possibility of getting  a stream for writing.
        /// </summary>
        /// <remarks>
        /// This property tells whether TransferDataFromStreamToSync should be called,
        /// or whether a stream can be obtained with GetStreamForWriting and then written to it.
        /// If this value returns <see cref="ComponentPro.IO.CanGetStreamResult.Yes"/>, an exception
        /// will be thrown if client attempts to call TransferDataFromStreamToSync.
        /// </remarks>
        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get { return CanGetStreamResult.Yes; }
        }

        /// <summary>
        /// Overridden to indicate if close the write stream is not necessary and communicating
        /// through this stream has no effect, such as in the case of writing XML data to XML WebService
        /// files.
        /// </summary>
        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get { return CanGetStreamResult.Yes; }
        }

        /// <summary>
        /// Processes the file system <see cref="Exception"/> object.
        /// </summary>
        /// <param name="x">Exception.</param>
        /// <returns>A substituted errors, or <paramref name="x"/>.</returns>
#pragma warning disable 1591
        protected internal override Exception ProcessException(Exception x)
        {
            return x;
        }
#pragma warning restore 1591

        /// <summary>
        /// Returns a string that represents the current instance.
        /// </summary>
        /// <returns>A string that represents the current instance.</returns>
        public override string ToString()
        {
            return String.Format("Memory File System: {0}, Thread Id: {1}, Total Items: {2}", this.UniqueId, this.ThreadId, FileLookupTable.Count);
        }

        /// <summary>
        /// Gets the features of a file system. A file system may support
        /// some features but not others.
        /// </summary>
        public override FileSystemFeatures FileSystemFeatures
        {
            get
            {
                return FileSystemFeatures.ReconnectAfterCancel |
                    FileSystemFeatures.ListDirectory |
                    FileSystemFeatures.CopyFileFromAnotherFileSystem |
                    FileSystemFeatures.CopyFileToAnotherFileSystem |
                    FileSystemFeatures.ResumeCopyFrom |
                    FileSystemFeatures.ResumeCopyTo |
                    FileSystemFeatures.RequirePathNormalization |
                    FileSystemFeatures.MultipleOperationOnSingleInstance |
                    FileSystemFeatures.InMemory |
                    FileSystemFeatures.SameSystemFileCopy;
            }
        }

        /// <summary>
        /// Calculates the checksum of a file.
        /// </summary>
        /// <param name="type">Gets the <see cref="ComponentPro.IO.FileChecksumType"/>
        /// enumeration value indicating the type of checksum to be calculated.</param>
        /// <param name="path">The path of the file that will have its checksum calculated.
        /// This parameter must be a valid path to an existing file.</param>
        /// <param name="offset">Offset within the file in which to calculate the checksum.
        /// If this value is zero, the file is read from its beginning. There is no guarantee
        /// that this parameter is actually supported by file systems; use
        /// <see cref="FileSystem.CalculateFileChecksum(FileChecksumType,string,long)"/> to select the
        /// appropriate behavior.</param>
        /// <param name="length">Number of bytes from <paramref name="offset"/>. If this value is negative,
        /// calculation proceeds until the end of the file.</param>
        /// <returns></returns>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/>
        /// object for managing threads.</param>
#pragma warning disable 1591
        protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
#pragma warning restore 1591
        {
            path = InternalCombineFileName(path);
            // GetItemInfo returns a clone. It has no stream of its own until OpenRead refreshes
            // one from the stored entry.
            var info = GetItemInfo(path);
            if (info == null)
                throw new FileSystemItemNotFoundException(this, path, true);

            using (Stream stream = info.OpenRead(FileShare.Read))
            {
                if (offset > 0)
                    stream.Seek(offset, SeekOrigin.Begin);

                // A negative length means "read to end of stream", as described for the length
                // parameter.
                return DiskFileSystem.CalculateLocalChecksum(type, stream, length);
            }
        }

        #endregion
    }
}
