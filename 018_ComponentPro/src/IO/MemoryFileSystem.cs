using System;
using System.Collections.Generic;
using System.IO;
using ComponentPro.IO;
using System.ComponentModel;
using System.Threading;

namespace ComponentPro.IO
{
    /// <summary>
    /// Implements an in-memory file system.
    /// </summary>
    public class MemoryFileSystem : FileSystem
    {
        // During in-memory file copy, buffer size used to move the data between the source and destination.
        private const int InMemoryFileBufferSize = 16 * 1024;

        private Dictionary<string, MemoryFileInfo> fileLookupTable;

        // The file look up table. This contains the file system paths as keys, and the MemoryFileInfo objects as values.
        // This is protected by a lock when setting/getting/enumerating.
        private Dictionary<string, MemoryFileInfo> FileLookupTable
        {
            get
            {
                // The table is created when first used. Clone copies this property, so a clone
                // made before first use shares the table created here.
                if (fileLookupTable == null)
                    fileLookupTable = new Dictionary<string, MemoryFileInfo>();

                return fileLookupTable;
            }
        }

        /// <summary>
        /// Returns an array of checksum types that this file system implementation supports.
        /// </summary>
        /// <returns>An array of checksum types that this file system implementation supports.</returns>
        public override FileChecksumType[] GetSupportedChecksumTypes()
        {
            return new FileChecksumType[] { FileChecksumType.CRC32, FileChecksumType.MD5, FileChecksumType.SHA1 };
        }

        /// <summary>
        /// Check whether the directory containing the path exists, and throw a FileSystemItemNotFoundException if not.
        /// </summary>
        private void ValidateMemoryDirectory(string path)
        {
            // The root "/" has no parent to check, so it is accepted at once. GetDirectoryName is
            // not called on it.
            if (path.Length == 1 && path[0] == DirectorySeparators[0])
                return;

            path = GetDirectoryName(path);
            if (!DirectoryExists(path))
                throw new FileSystemItemNotFoundException(this, path, false);
        }

        /// <summary>
        /// Delete an existing file at the given path in synchronous fashion. Do not use this method directly. Use FileSystem.DeleteFile instead.
        /// </summary>
        /// <param name="path">Path to the file to be deleted.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <exception cref="ComponentPro.IO.FileSystemException">The underlying exception if the operation fails or a file with the specified path does not exist.</exception>
        protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo memoryFile;
            // Locking uses the table object itself. A rename refills that same object, so every
            // lock is taken on one table.
            lock (FileLookupTable)
            {
                // A directory at this path is reported as not found, so this method never removes
                // a directory.
                if (!this.FileLookupTable.TryGetValue(path, out memoryFile) || !memoryFile.IsFile)
                    throw new FileSystemException(String.Format("File '{0}' not found.", path));

                FileLookupTable.Remove(path);
            }

            // The item is closed outside the lock, after it has been removed from the table.
            memoryFile.Close();
        }

        /// <summary>
        /// Checks whether a file exists on the remote server, synchronously.
        /// </summary>
        /// <param name="filePath">The path to check for the existence of.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>true if the file exists.</returns>
        /// <exception cref="ComponentPro.IO.FileSystemException">The underlying exception if the operation fails.</exception>
        protected internal override bool FileExistsSync(string filePath, System.ComponentModel.AsyncOperation asyncOp)
        {
            filePath = NormalizePath(filePath);

            MemoryFileInfo memoryFile;
            bool result;

            lock (FileLookupTable)
            {
                result = FileLookupTable.TryGetValue(filePath, out memoryFile) && memoryFile.IsFile;
            }

            return result;
        }

        /// <summary>
        /// Rename an existing remote file or directory synchronously.
        /// </summary>
        /// <param name="path">Path to the item to be renamed.</param>
        /// <param name="newPath">New path for the item. This should be a fully qualified remote path that does not already exists.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <exception cref="ComponentPro.IO.FileSystemException">The underlying exception if the operation fails.</exception>
        protected internal override void RenameSync(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);
            newPath = NormalizePath(newPath);

            MemoryFileInfo memoryFile;
            lock (FileLookupTable)
            {
                if (!this.FileLookupTable.TryGetValue(path, out memoryFile))
                    throw new FileSystemException(String.Format("File '{0}' not found.", path));

                // An item already stored at newPath makes the rename fail before anything is changed.
                if (newPath != path && FileLookupTable.ContainsKey(newPath))
                    throw new FileSystemException(String.Format("{0} already exists", newPath));
                // The stored name is updated before the key swap so that the object and its key
                // agree inside the lock.
                memoryFile.UpdateFullName(newPath);

                FileLookupTable.Remove(path);
                FileLookupTable.Add(newPath, memoryFile);

                // If this item is a directory, we need to rename all the children items under it.
                if (memoryFile.IsDirectory)
                {
                    // The trailing separator keeps a sibling whose name only starts with the same
                    // text from being moved. For example, renaming "/a" to "/b" moves "/a/x" to
                    // "/b/x" but leaves "/ab" as it is.
                    string trailingSlashPath = path + '/';
                    Dictionary<string, MemoryFileInfo> newLookupTable = new Dictionary<string, MemoryFileInfo>();

                    // Rebuilds the whole table rather than editing it in place, because keys
                    // cannot be changed while the dictionary is being enumerated. Its entries are
                    // then copied back into the same instance, so a clone sharing it sees the new keys.
                    foreach (KeyValuePair<string, MemoryFileInfo> pair in this.FileLookupTable)
                    {
                        string currentPath = pair.Key;
                        // The directory was already re-keyed above, so its entry now sits under
                        // newPath and never matches the old path here. This branch covers the case
                        // where it still does.
                        if (String.CompareOrdinal(currentPath, path) == 0)
                        {
                            currentPath = newPath; // This is the directory itself.
                            pair.Value.UpdateFullName(currentPath);
                        }
                        // Note that any paths in the in-memory files system are fully qualified at this point.
                        else if (currentPath.StartsWith(trailingSlashPath, StringComparison.Ordinal))
                        {
                            // This is under our directory, so adjust it.
                            currentPath = newPath + '/' + currentPath.Substring(trailingSlashPath.Length);
                            pair.Value.UpdateFullName(currentPath);
                        }
                        newLookupTable[currentPath] = pair.Value;
                    }
                    FileLookupTable.Clear();
                    foreach (KeyValuePair<string, MemoryFileInfo> pair in newLookupTable)
                        FileLookupTable[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>
        /// Set last write time of the specified file or directory synchronously.
        /// </summary>
        /// <param name="path">Path to a remote directory or file.</param>
        /// <param name="lastWriteTime">Last write time to set.</param>
        /// <exception cref="ComponentPro.IO.FileSystemException">The underlying exception if the operation fails.</exception>
        protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo memoryFile;
            lock (FileLookupTable)
            {
                if (!this.FileLookupTable.TryGetValue(path, out memoryFile))
                    throw new FileSystemException(String.Format("File '{0}' not found.", path));

                memoryFile.LastWriteTime = lastWriteTime;
            }
        }

        /// <summary>
        /// Gets the last write time of the specified file or directory in synchronous fashion.
        /// </summary>
        /// <param name="path">Path to a remote directory or file.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>The last write time of the specified item.</returns>
        /// <exception cref="ComponentPro.IO.FileSystemException">The underlying exception if the operation fails.</exception>
        protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo memoryFile;
            lock (FileLookupTable)
            {
                if (!this.FileLookupTable.TryGetValue(path, out memoryFile))
                    throw new FileSystemException(String.Format("File '{0}' not found.", path));

                return memoryFile.LastWriteTime;
            }
        }

        /// <summary>
        /// Gets the length, in bytes of the specified file.
        /// </summary>
        /// <param name="filePath">The absolute path to the file or directory of which to get the length.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>The length, in bytes, of the specified file.</returns>
        /// <exception cref="ComponentPro.IO.FileSystemException">The underlying exception if the operation fails.</exception>
        protected internal override long GetFileLengthSync(string filePath, System.ComponentModel.AsyncOperation asyncOp)
        {
            filePath = NormalizePath(filePath);

            MemoryFileInfo memoryFile;
            lock (FileLookupTable)
            {
                if (!this.FileLookupTable.TryGetValue(filePath, out memoryFile))
                    throw new FileSystemException(String.Format("File '{0}' not found.", filePath));

                return memoryFile.Length;
            }
        }

        /// <summary>
        /// If the given path is relative, convert it to absolute by combining with the working path.
        /// Also, normalizes special directory names and leading / and trailing separators.
        /// </summary>
        private string NormalizePath(string path)
        {
            // Relative paths are resolved against the working folder before normalizing. Because
            // of this, the same relative path can map to different keys after the working folder
            // changes.
            if (!IsPathRooted(path))
                path = CombinePath(currentPath, path);

            return FileSystemPath.NormalizePath(path, DirectorySeparators);
        }

        /// <summary>
        /// Returns a <see cref="ComponentPro.IO.FileInfoBase">FileInfo</see> object pointing to the specified path.
        /// The underlying file or directory does not have to exist on the file system.
        /// </summary>
        /// <param name="path">Normalized path of the FileInfo object being created.</param>
        /// <param name="originalPath">The exact path passed to the factory method to create this object.</param>
        /// <param name="isFile">Specifies whether the path points to a file or directory.</param>
        /// <returns>The created FileInfo object.</returns>
        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            // A length of -1 and minimum dates mark an item that has not been filled from the
            // table. The info is not added to the lookup table.
            MemoryFileInfo info = new MemoryFileInfo(this, NormalizePath(path), isFile ? FileAttributes.Normal : FileAttributes.Directory, -1, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
            info.OriginalPath = originalPath;
            return info;
        }

        // Adds the given file or directory to the look up table.
        internal void CreateFileOrDirectory(MemoryFileInfo memoryFile)
        {
            // First, normalize the path.
            string normalizedPath = NormalizePath(memoryFile.FullName);
            // The entry is keyed by its normalized name, so later lookups, which also normalize,
            // will find it. A duplicate path makes Add throw.
            if (normalizedPath != memoryFile.FullName)
                memoryFile.UpdateFullName(normalizedPath);

            lock (FileLookupTable)
            {
                FileLookupTable.Add(memoryFile.FullName, memoryFile);
            }

        }

        /// <summary>
        /// Returns a <see cref="ComponentPro.IO.FileInfoBase">FileInfo</see> object pointing to the specified path.
        /// The underlying file or directory does not have to exist on the file system.
        /// </summary>
        /// <param name="path">Path to the file.</param>
        /// <param name="infoParts">A combination of GetItemInfoParts flags specifying which information items should be initialized when creating the FileInfo object.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>The created FileInfo object</returns>
        protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo memoryFile;
            lock (FileLookupTable)
            {
                // Existing items are returned as the live stored object, not a copy. A missing
                // path yields a new, unregistered file info.
                if (FileLookupTable.TryGetValue(path, out memoryFile))
                    return memoryFile;
            }

            return CreateFileInfo(path, true);
        }

        /// <summary>
        /// Create a for enumerating directory contents.
        /// </summary>
        /// <returns>The new DirectoryItemCollection objects.</returns>
        protected internal override FileInfoCollection CreateItemCollection()
        {
            return new FileInfoCollection<MemoryFileInfo>();
        }

        /// <summary>
        /// Deletes an existing directory synchronously.
        /// </summary>
        /// <param name="path">Path to the directory to be deleted.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <exception cref="ComponentPro.IO.FileSystemException">The underlying exception if the operation fails.</exception>
        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo memoryFile;
            lock (FileLookupTable)
            {
                // Only the directory entry itself is removed. Children stay in the table under the
                // old prefix, and a file at this path is reported as not found.
                if (this.FileLookupTable.TryGetValue(path, out memoryFile))
                    if (memoryFile.IsDirectory)
                        FileLookupTable.Remove(path);
                    else
                        throw new FileSystemException(String.Format("Directory '{0}' not found.", path));
                else
                    throw new FileSystemException(String.Format("Directory '{0}' not found.", path));
            }
        }

        /// <summary>
        /// Copies the data from the source stream to the given in-memory file stream.
        /// </summary>
        /// <param name="currentProgressFileItem">Item state that this call is processing.</param>
        /// <param name="sourceStream">The source stream from which data is read.</param>
        /// <param name="destinationStream">The destination stream in which data is written.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>Total number of bytes written into the destination stream.</returns>
        internal static long TransferStreamToFileInMemory(ProgressFileItem currentProgressFileItem, Stream sourceStream, Stream destinationStream, AsyncOperation asyncOp)
        {
            // The write starts at the resume offset. An offset of zero leaves the stream at the
            // position OpenWrite gives it.
            if (currentProgressFileItem.DestinationOffset > 0)
                destinationStream.Seek(currentProgressFileItem.DestinationOffset, SeekOrigin.Begin);

            // Create read/write buffer.
            byte[] buffer = new byte[InMemoryFileBufferSize];

            long totalBytesTransferred = 0;

            // Loop to read/write until end of file or cancelled by user.
            while (!currentProgressFileItem.CheckForCancellation())
            {
                // The read size is capped at the bytes still expected. A Length of 0 or less means
                // unknown size and reads until the source is exhausted.
                long bytesToRead = currentProgressFileItem.Length > 0 ?
                    Math.Min(currentProgressFileItem.Length - totalBytesTransferred, InMemoryFileBufferSize) : InMemoryFileBufferSize;

                int bytesRead = sourceStream.Read(buffer, 0, (int)bytesToRead);
                if (bytesRead == 0)
                    break; // End-of-file.

                destinationStream.Write(buffer, 0, bytesRead);

                totalBytesTransferred += bytesRead;

                FileSystemProgressEventArgs progressArgs = new FileSystemProgressEventArgs(asyncOp, TransferState.Copying, totalBytesTransferred,
                    bytesRead, currentProgressFileItem);
                FileSystemProgressEventArgs.RaiseEvent(progressArgs);

                // A short read only means more data may follow; the loop ends once Length bytes
                // are copied.
                if (currentProgressFileItem.Length > 0 && totalBytesTransferred >= currentProgressFileItem.Length)
                    break; // End of file.
            }

            return totalBytesTransferred;
        }

        /// <summary>
        /// Copies the data from the given file to the destination stream.
        /// </summary>
        /// <param name="forComparison">Specifies whether this method is called within multi-file comparison operation.</param>
        /// <param name="currentProgressFileItem">Item state that this call is processing.</param>
        /// <param name="destinationStream">The destination stream in which data is written.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>Total number of bytes written into the destination stream.</returns>
        internal static long TransferFileToStreamInMemory(bool forComparison, ProgressFileItem currentProgressFileItem, Stream sourceStream, Stream destinationStream, AsyncOperation asyncOp)
        {
            if (currentProgressFileItem.SourceOffset > 0)
                sourceStream.Seek(currentProgressFileItem.SourceOffset, SeekOrigin.Begin);

            TransferState state = forComparison ? TransferState.Comparing : TransferState.Downloading;

            long totalBytesTransferred = 0;

            // This repeats the seek done above. Both seek to the same absolute position, so the
            // result is unchanged.
            if (currentProgressFileItem.SourceOffset > 0)
                sourceStream.Seek(currentProgressFileItem.SourceOffset, SeekOrigin.Begin);

            // Create read/write buffer.
            byte[] buffer = new byte[InMemoryFileBufferSize];

            // Loop to read/write until end of file or cancelled by user.
            while (!currentProgressFileItem.CheckForCancellation())
            {
                // As in the upload path, a Length of zero or less means unknown, so the copy runs
                // in full buffers until the source returns 0.
                long bytesToRead = currentProgressFileItem.Length > 0 ?
                    Math.Min(currentProgressFileItem.Length - totalBytesTransferred, InMemoryFileBufferSize) : InMemoryFileBufferSize;

                int bytesRead = sourceStream.Read(buffer, 0, (int)bytesToRead);
                if (bytesRead == 0)
                    break; // End-of-file.

                destinationStream.Write(buffer, 0, bytesRead);

                totalBytesTransferred += bytesRead;

                FileSystemProgressEventArgs progressArgs = new FileSystemProgressEventArgs(asyncOp, state, totalBytesTransferred,
                    bytesRead, currentProgressFileItem);
                FileSystemProgressEventArgs.RaiseEvent(progressArgs);

                if (bytesRead < bytesToRead)
                    break; // End of file.
            }

            return totalBytesTransferred;
        }

        /// <summary>
        /// Copies the data from the source stream to the given file.
        /// </summary>
        /// <param name="currentProgressFileItem">Item state that this call is processing.</param>
        /// <param name="source">The source stream from which data is read.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>Total number of bytes written into the destination file.</returns>
        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp)
        {
            MemoryFileInfo memoryFile = currentProgressFileItem.DestinationFileInfo as MemoryFileInfo;
            if (memoryFile == null)
                throw new ArgumentException(String.Format("{0} is not a memory file.", "Destination file"));

            // The parent directory must exist before any data is written. Otherwise a
            // FileSystemItemNotFoundException is thrown before the stream is opened.
            ValidateMemoryDirectory(currentProgressFileItem.DestinationFileInfo.FullName);

            // The first argument is true only when DestinationOffset is 0, which lets a fresh
            // upload start over while a resumed upload keeps the existing data.
            using (Stream destination = memoryFile.OpenWrite(currentProgressFileItem.DestinationOffset == 0, FileShare.Write))
            {
                return MemoryFileSystem.TransferStreamToFileInMemory(currentProgressFileItem, source,
                    destination, asyncOp);
            }
        }

        /// <summary>
        /// Copies the data from the given file to the destination stream.
        /// </summary>
        /// <param name="forComparison">Specifies whether this method is called within multi-file comparison operation.</param>
        /// <param name="currentProgressFileItem">Item state that this call is processing.</param>
        /// <param name="destinationStream">The destination stream in which data is written.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>Total number of bytes written into the destination stream.</returns>
        protected internal override long TransferDataFromFileToStreamSync(
            bool forComparison, ProgressFileItem currentProgressFileItem, 
            Stream destinationStream, AsyncOperation asyncOp)
        {
            MemoryFileInfo memoryFile = currentProgressFileItem.SourceFileInfo as MemoryFileInfo;
            if (memoryFile == null)
                throw new ArgumentException(String.Format("{0} is not a memory file.", "Source file"));

            ValidateMemoryDirectory(currentProgressFileItem.SourceFileInfo.FullName);

            using (Stream source = memoryFile.OpenRead(FileShare.Read))
            { 
                return TransferFileToStreamInMemory(forComparison, currentProgressFileItem, source, 
                    destinationStream, asyncOp); 
            }
        }

        /// <summary>
        /// Opens the given file for writing and returns the stream.
        /// If an offset greater than zero is specified, the returned stream seeks the current position in the file.
        /// </summary>
        /// <param name="file">The file to open for writing.</param>
        /// <param name="offset">Initial offset to be seeked into the stream.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            ValidateMemoryDirectory(file.FullName);

            // As with uploads, offset 0 asks OpenWrite for a fresh write and a positive offset
            // keeps existing data. The stream then seeks to the offset, and the caller owns the
            // returned stream.
            Stream stream = file.OpenWrite(offset == 0, FileShare.ReadWrite);
            if (offset > 0)
                stream.Seek(offset, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Opens the given file for reading and returns the stream.
        /// If an offset greater than zero is specified, the returned stream seeks the current position in the file.
        /// </summary>
        /// <param name="file">The file to open for reading.</param>
        /// <param name="offset">Initial offset to be seeked into the stream.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            ValidateMemoryDirectory(file.FullName);

            // The caller must dispose the returned stream. A positive offset is applied as an
            // absolute seek from the start.
            Stream stream = file.OpenRead(FileShare.ReadWrite);
            if (offset > 0)
                stream.Seek(offset, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// Gets file system item information at the specified path in synchronous fashion.
        /// </summary>
        /// <param name="path">Remote path.</param>
        /// <param name="parts">Specifies which item of information to retrieve.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>FileInfo object for the specified path; null if the item is not found.</returns>
        protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo info;
            lock (FileLookupTable)
            {
                this.FileLookupTable.TryGetValue(path, out info);
            }

            if (info == null)
                return null;

            // Return a copy of the stored object.
            info = info.CloneBase();

            info.OriginalPath = null;

            return info;
        }

        /// <summary>
        /// Crates a directory at the given path in synchronous fashion. Don't use this directly. Use FileSystem.CreateDirectory instead.
        /// </summary>
        /// <param name="path">Remote path to be created.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>The created path; null if an item with the same path already exists.</returns>
        protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo memoryFile;
            lock (FileLookupTable)
            {
                // An existing item of either kind makes this return null without replacing it. The
                // parent folder is not checked, so a directory can be created under a missing
                // parent.
                if (this.FileLookupTable.TryGetValue(path, out memoryFile))
                    return null;

                // A new directory gets length 0 and all three timestamps set to the current local
                // time.
                FileLookupTable[path] = new MemoryFileInfo(this, path, FileAttributes.Directory, 0, DateTime.Now, DateTime.Now, DateTime.Now);
            }

            return path;
        }

        /// <summary>
        /// Lists contents of a directory in synchronous fashion.
        /// All items are returned in the specified directory's full name.
        /// </summary>
        /// <param name="path">Remote path. Cannot be null or empty.</param>
        /// <param name="basePath">Base path for relative listing.</param>
        /// <param name="searchCondition">The remote search condition used to filter listing results.</param>
        /// <param name="flags">Specify ListDirFlags.AlwaysIncludeDirs to include directory items in the results regardless of the search condition.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>The collection of listed items.</returns>
        protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
        {
            string originalPath = path;
            // A null path lists the working folder. basePath then defaults to the resolved
            // directory, so search conditions match relative to it.
            path = path == null ? GetCurrentDirectorySync(asyncOp) : NormalizePath(path);

            if (basePath == null)
                basePath = path;

            // Make sure the path actually exists, and is a directory.
            FileInfoBase directory = GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
            // The root "/" is never stored in the table, so a missing entry is accepted only for
            // the root. Any other missing path, or a path that is a file, fails the listing.
            if ((directory == null && (path.Length != 1 || path[0] != '/')) ||
                (directory != null && !directory.IsDirectory))
                throw new FileSystemItemNotFoundException(this, path, false);

            // Copy stuff to a new FileInfo collection.
            FileInfoCollection<MemoryFileInfo> collection = new FileInfoCollection<MemoryFileInfo>();

            int unfilteredCount = 0;
            bool includeDirs = ((flags & ListDirFlags.AlwaysIncludeDirs) != 0);
            int indexToInsert;

            lock (FileLookupTable)
            {
                indexToInsert = 0;
                foreach (KeyValuePair<string, MemoryFileInfo> pair in FileLookupTable)
                {
                    // Only direct children match, because the parent name of the item must equal
                    // the listed path exactly. Deeper descendants have a longer parent name and
                    // are skipped.
                    if (String.CompareOrdinal(GetDirectoryName(pair.Value.FullName), path) == 0)
                    {
                        unfilteredCount++;

                        MemoryFileInfo currentInfo = pair.Value;
                        bool isCurrentDir = currentInfo.IsDirectory;

                        // Process the current item.
                        if ((includeDirs && isCurrentDir) || searchCondition == null || searchCondition.Matches(currentInfo, basePath, MatchOptions.CheckFileType) == MatchResult.Yes)
                        {
                            // Clone it.
                            currentInfo = currentInfo.CloneBase();

                            // OriginalPath keeps the caller's spelling of the directory, which may
                            // be relative, instead of the normalized form.
                            if (originalPath != null)
                                currentInfo.OriginalPath = CombinePath(originalPath, currentInfo.Name);

                            // Each directory is inserted at the index that files have reached so
                            // far. Files are inserted at the end of the files placed so far, so
                            // directories end up ahead of them. For example, a file F1, then
                            // directory D1, then file F2 gives D1, F1, F2.
                            collection.Insert(indexToInsert, currentInfo);

                            // For the next insert, get the index to insert before of files are at the end of all items.
                            // We need this special care, since we're inserting in the reverse order here.
                            if (!isCurrentDir)
                                indexToInsert++;
                        }
                    }
                }
                // The unfiltered count covers every direct child, including those the search
                // condition rejected.
                collection.UnfilteredCount = unfilteredCount;
            }
 
            return collection;
        }

        /// <summary>
        /// Checks whether a directory exists on the remote server, synchronously.
        /// </summary>
        /// <param name="path">The path to check for the existence of.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>true if the directory exists; otherwise, false.</returns>
        /// <exception cref="ComponentPro.IO.FileSystemException">The underlying exception if the operation fails.</exception>
        protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            // Every in-memory file system automatically contains a main "/" directory.
            if (path.Length == 1 && path[0] == this.DirectorySeparators[0])
                return true;

            MemoryFileInfo memoryFile;
            bool result;

            lock (FileLookupTable)
            {
                result = FileLookupTable.TryGetValue(path, out memoryFile) && memoryFile.IsDirectory;
            }

            return result;
        }

        /// <summary>
        /// Returns the working directory synchronously. Do not use this directly. User FileSystem.WorkingDirectory instead.
        /// </summary>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <returns>Current working directory.</returns>
        protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
        {
            // MemoryFileSystem.GetCurrentDirectory should never throw an exception.
            return currentPath;
        }

        /// <summary>
        /// Changes the working directory to the specified directory synchronously. Do not use this directly. User FileSystem.WorkingDirectory instead.
        /// </summary>
        /// <param name="path">The remote directory path to set as current working directory.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
        {
            // The working folder is stored as given, without normalizing or checking that it
            // exists. Later NormalizePath calls combine relative paths with it.
            if (this.IsPathRooted(path))
                currentPath = path;
            else
                currentPath = CombinePath(currentPath, path);
        }

        /// <summary>
        /// Creating symbolic links is not supported by this file system; NotSupportedException is always thrown.
        /// </summary>
        /// <param name="path">Path to a non-existing file or directory that will be created as symbolic link.</param>
        /// <param name="target">The file or directory to which the link should refer.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        protected internal override void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Resolving symbolic links is not supported by this file system; NotSupportedException is always thrown.
        /// </summary>
        /// <param name="path">Path to the file or directory to resolve.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        protected internal override string ResolveSymlinkSync(string path, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns whether the specified string is fully qualified path or not.
        /// </summary>
        /// <param name="path">Path to check.</param>
        /// <returns>true if the path is fully qualified; false if it's not.</returns>
        public override bool IsPathRooted(string path)
        {
            return FileSystemPath.IsPathRooted(path, DirectorySeparators);
        }

        /// <summary>
        /// Returns the allowed directory seperators for this file system.
        /// </summary>
        public override char[] DirectorySeparators
        {
            get
            {
                return FileSystemPath.DefaultDirectorySeparators;
            }
        }

        /// <summary>
        /// Returns an array of characters that are not allowed in filenames by this file system.
        /// </summary>
        public override char[] InvalidPathChars
        {
            get
            {
                return FileSystemPath.InvalidRemotePathChars;
            }
        }

        /// <summary>
        /// Duplicates the current FileSystem object, sharing the same file look up table.
        /// </summary>
        protected internal override FileSystem Clone()
        {
            MemoryFileSystem clone = new MemoryFileSystem();
            CopyMembersToAnotherSystem(clone);

            // The clone shares the same dictionary instance, so items added or removed in either
            // system are visible in both. A directory rename refills that same instance, so the
            // two stay in step.
            clone.fileLookupTable = this.FileLookupTable;

            return clone;
        }

        /// <summary>
        /// Validates the specified path for a file system.
        /// </summary>
        /// <param name="path">Path to be validated.</param>
        /// <param name="paramName">Parameter name to use if the exception needs to be thrown.</param>
        protected internal override void ValidatePath(string path, string paramName)
        {
            FileSystemPath.ValidateRemotePath(path, paramName);
        }

        /// <summary>
        /// Validates the specified path for a file system. The path can be null or empty.
        /// </summary>
        /// <param name="path">Path to be validated.</param>
        /// <param name="paramName">Parameter name to use if the exception needs to be thrown.</param>
        protected internal override void ValidatePathCanBeEmpty(string path, string paramName)
        {
            FileSystemPath.ValidateRemotePathCanBeEmpty(path, paramName);
        }

        /// <summary>
        /// Returns whether this file system supports getting a stream to upload data from a local file. Required by FileSystem.TransferDataFromStreamToFileSync.
        /// </summary>
        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get { return CanGetStreamResult.Yes; }
        }

        /// <summary>
        /// Returns whether this file system supports getting a stream to download data to a local file. Required by FileSystem.TransferDataFromFileToStreamSync.
        /// </summary>
        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get { return CanGetStreamResult.Yes; }
        }

        /// <summary>
        /// Referenced by FileSystem.CalculateChecksum.
        /// Calculate checksum of the file synchronously. Use GetSupportedChecksumTypes method to retrieve the supported types.
        /// </summary>
        /// <param name="type">Type of checksum to use for this calculation. This type must be one of the types specified in GetSupportedChecksumTypes result.</param>
        /// <param name="path">Path to the file whose checksum is to be calculated.</param>
        /// <param name="offset">Initial offset of the file to start calculating checksum.</param>
        /// <param name="asyncOp">The AsyncOperation object to be used while firing events like progress and completion.</param>
        /// <param name="length">Length of data, starting at offset, to calculate the checksum of.</param>
        /// <returns>The calculated checksum to the specified length.</returns>
        /// <exception cref="ComponentPro.IO.FileSystemException">If the file item denoted by the path does not exist, or an underlying exception has occurred.</exception>
        protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            // GetItemInfo can also return a directory, which is then opened for reading like a
            // file.
            FileInfoBase memoryFile = GetItemInfo(path);
            if (memoryFile == null)
                throw new FileSystemItemNotFoundException(this, path, true);

            using (Stream stream = memoryFile.OpenRead(FileShare.Read))
            {
                // The checksum covers length bytes starting at offset. An offset of zero reads
                // from the start of the stream.
                if (offset > 0)
                    stream.Seek(offset, SeekOrigin.Begin);

                return DiskFileSystem.CalculateLocalChecksum(type, stream, length);
            }
        }
        /// <summary>
        /// Returns the features supported by this file system.
        /// </summary>
        public override FileSystemFeatures FileSystemFeatures
        {
            get
            {
                return FileSystemFeatures.ReconnectAfterCancel | FileSystemFeatures.ListDirectory | FileSystemFeatures.CopyFileFromAnotherFileSystem | FileSystemFeatures.CopyFileToAnotherFileSystem |
                    FileSystemFeatures.ResumeCopyFrom | FileSystemFeatures.ResumeCopyTo | FileSystemFeatures.RequirePathNormalization 
                    | FileSystemFeatures.MultipleOperationOnSingleInstance | FileSystemFeatures.InMemory | FileSystemFeatures.SameSystemFileCopy;
            }
        }

        /// <summary>
        /// Performs any filter or pre-processing on the exception. Returns null to swallow this exception. Otherwise, returned exception is thrown to the user.
        /// This implementation returns the exception without any processing.
        /// </summary>
        protected internal override Exception ProcessException(Exception x)
        {
            return x;
        }

        /// <summary>
        /// Returns a string representation of this file object.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Memory File System: {0}, Thread Id: {1}, Total Items: {2}",UniqueId, ThreadId, FileLookupTable.Count);
        }

        /// <summary>
        /// A shared instance. Every user of Default sees the same table and working folder.
        /// </summary>
        public static MemoryFileSystem Default = new MemoryFileSystem();

        /// <summary>
        /// The working folder starts at the root, so relative paths are resolved from "/" until it
        /// is changed.
        /// </summary>
        private string currentPath = "/";
    }
}
