#pragma warning disable 1591, 419, 3016, 1587, 1573

using System;
using System.IO;
using System.Collections.Generic;
using ComponentPro;

using ComponentPro.Globalization;
using ComponentPro.Util;

namespace ComponentPro.IO
{
    /// <summary>
    /// This file system acts as a file system in memory with support for basic file system operations. 
    /// For example, you can do all sorts of uploading/downloading or listing operations on a memory 
    /// file system. Obviously the files in memory only exist as long as the application is running. 
    /// </summary>
    public class MemoryFileSystem : FileSystem
    {
        /// <summary>
        /// Each read in the transfer loops asks for at most this many bytes, so one progress event
        /// covers no more than 16384 bytes.
        /// </summary>
        private const int TransferBufferSize = 16384;

        /// <summary>
        /// The default memory file system.
        /// </summary>
        public static MemoryFileSystem Default = new MemoryFileSystem();

        /// <summary>
        /// Relative paths are resolved against this value. It starts at the root and is assigned as
        /// given, without checking that the directory exists.
        /// </summary>
        private string Cwd = "/";

        public MemoryFileSystem()
            : base()
        {
        }

        /// <summary>
        /// Lists the checksum types supported by the file system.
        /// </summary>
        public override FileChecksumType[] GetSupportedChecksumTypes()
        {
            // These are the types that DiskFileSystem.CalculateLocalChecksum is handed in
            // GetFileChecksumSync.
            return new FileChecksumType[] { FileChecksumType.None, FileChecksumType.MD5, FileChecksumType.SHA1 };
        }

        FileInfoTable<string, MemoryFileInfo> fileLookupTable;
        /// <summary>
        /// The table is created lazily, and every reader and writer locks on the instance returned
        /// here. RenameSync refills this same instance, so every lock is taken on one table.
        /// </summary>
        FileInfoTable<string, MemoryFileInfo> FileLookupTable
        {
            get
            {
                // If the reference is null, simply request a new hash table instance.
                if (fileLookupTable == null)
                {
                    fileLookupTable = new FileInfoTable<string, MemoryFileInfo>();
                }
                return fileLookupTable;
            }
        }
        
        void ValidateParentDirectoryExists(string path)
        {
            // The root has no parent to look up, so it always passes. Any other path needs its
            // parent directory to be in the table.
            if((path.Length == 1) && (path[0] == DirectorySeparators[0]))
            {
                return;
            }

            path = GetDirectoryName(path);
            if (!DirectoryExists(path))
            {
                throw new FileSystemItemNotFoundException(this, path, false);
            }
        }

        /// <summary>
        /// Deletes the specified file on the remote file system.
        /// </summary>
        protected internal override void DeleteFileSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            // Keys in the table are normalized absolute paths, so every lookup must normalize
            // first or it will miss entries that do exist.
            path = NormalizePath(path);

            MemoryFileInfo fi;
            lock (FileLookupTable)
            {
                // A directory at this path is reported as not found, the same as a missing file,
                // so this method never removes directories.
                if (!FileLookupTable.TryGetValue(path, out fi) || !fi.IsFile)
                {
                    throw new FileSystemException(string.Format("File '{0}' not found.", path));
                }
                FileLookupTable.Remove(path);
            }

            // Close runs after the lock is released, so no other caller waits on it while the
            // entry is disposed.
            fi.Close();
        }

        /// <summary>
        /// Determines whether the given path refers to an existing file on the file system.
        /// </summary>
        protected internal override bool FileExistsSync(string filePath, AsyncOperation asyncOp)
        {
            filePath = NormalizePath(filePath);

            MemoryFileInfo fi;
            bool fileExists;
            lock (FileLookupTable)
            {
                fileExists = (FileLookupTable.TryGetValue(filePath, out fi) && fi.IsFile);
            }
            return fileExists;
        }

        /// <summary>
        /// Renames the specified file on the remote file system.
        /// </summary>
        protected internal override void RenameSync(string path, string newPath, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);
            newPath = NormalizePath(newPath);

            MemoryFileInfo fi;
            lock (FileLookupTable)
            {
                if (!FileLookupTable.TryGetValue(path, out fi))
                {
                    throw new FileSystemException(string.Format("File '{0}' not found.", path));
                }

                // The item keeps its own FullName as well as its table key. Both must be changed
                // together or later lookups and listings disagree.
                fi.UpdateFullName(newPath);
                FileLookupTable.Remove(path);
                FileLookupTable.Set(newPath, fi);

                if (fi.IsDirectory)
                {
                    // We need to update all inner items with the new path.
                    string prefix = path + "/";
                    // The whole table is rebuilt because keys cannot change while it is being
                    // enumerated. Every entry is copied across, and only the moved ones get new
                    // keys.
                    var newTable = new FileInfoTable<string, MemoryFileInfo>();
                    foreach (var f in FileLookupTable)
                    {
                        var key = f.Key;
                        if (string.CompareOrdinal(key, path) == 0)
                        {
                            key = newPath;
                            f.Value.UpdateFullName(key);
                        }
                        else if(key.StartsWith(prefix, StringComparison.Ordinal))
                        {
                            key = newPath + "/" + key.Substring(prefix.Length);
                            f.Value.UpdateFullName(key);
                        }
                        newTable[key] = f.Value;
                    }
                    // The entries are then copied back into the same instance, so every lock and
                    // every clone keeps working on one table.
                    FileLookupTable.Clear();
                    foreach (var f in newTable)
                    {
                        FileLookupTable.Set(f.Key, f.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the modification time stamp value for the file or directory.
        /// </summary>
        protected internal override void SetLastWriteTimeSync(string path, DateTime lastWriteTime, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo fi;
            lock (FileLookupTable)
            {
                if (!FileLookupTable.TryGetValue(path, out fi))
                {
                    throw new FileSystemException(string.Format("File '{0}' not found.", path));
                }
                // The stored field is changed in place, so anyone holding a reference to this same
                // info sees the new time.
                fi.lastWriteTime = lastWriteTime;
            }
        }

        /// <summary>
        /// Returns the modification time stamp value for the file or directory.
        /// </summary>
        protected internal override DateTime GetLastWriteTimeSync(string path, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo fi;
            DateTime result;
            lock (FileLookupTable)
            {
                if (!FileLookupTable.TryGetValue(path, out fi))
                {
                    throw new FileSystemException(string.Format("File '{0}' not found.", path));
                }
                result = fi.LastWriteTime;
            }
            return result;
        }

        /// <summary>
        /// Gets the length of the specified remote file.
        /// </summary>
        protected internal override long GetFileLengthSync(string filePath, AsyncOperation asyncOp)
        {
            filePath = NormalizePath(filePath);

            MemoryFileInfo fi;
            long fileLength;
            lock(FileLookupTable)
            {
                if (!FileLookupTable.TryGetValue(filePath, out fi))
                {
                    throw new FileSystemException(string.Format("File '{0}' not found.", filePath));
                }
                // This is whatever Length the stored info holds. Items made through CreateFileInfo
                // start at -1.
                fileLength = fi.Length;
            }
            return fileLength;
        }

        private string NormalizePath(string path)
        {
            if(!IsPathRooted(path))
            {
                // A relative path is joined to the current directory before normalizing. For
                // example, with Cwd "/d", "f.txt" becomes "/d/f.txt".
                path = CombinePath(Cwd, path);
            }
            return FileSystemPath.NormalizeRemotePath(path, DirectorySeparators, true, OptionValue.Default, OptionValue.Default);
        }

        /// <summary>
        /// Creates a ComponentPro.IO.FileInfoBase instance based on this file system.
        /// </summary>
        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            // A new info gets length -1 and DateTime.MinValue times until content or a refresh
            // fills them in. It is not added to the table here.
            MemoryFileInfo fi = new MemoryFileInfo(this, NormalizePath(path), isFile ? FileAttributes.Normal : FileAttributes.Directory, -1, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue);
            fi.originalPath = originalPath;
            return fi;
        }

        internal void AddToTable(MemoryFileInfo fileInfo)
        {
            // The stored name is normalized first so its key matches what NormalizePath produces
            // in later lookups. Set replaces any entry already at that path.
            var normalizedName = NormalizePath(fileInfo.FullName);
            if (normalizedName != fileInfo.FullName)
            {
                fileInfo.UpdateFullName(normalizedName);
            }
            lock (FileLookupTable)
            {
                FileLookupTable.Set(fileInfo.FullName, fileInfo);
            }
        }

        /// <summary>
        /// Creates a file info instance for the specified path.
        /// </summary>
        protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo fi;
            lock (FileLookupTable)
            {
                if (FileLookupTable.TryGetValue(path, out fi))
                {
                    // The stored instance itself is returned, not a clone, so changes the caller
                    // makes show up in the table.
                    return fi;
                }
            }
            // A missing path is reported as a new, not-yet-stored file info, not as an error.
            return CreateFileInfo(path, true);
        }

        /// <summary>
        /// Creates an instance of FileInfoCollection based on the file system on behalf of the caller.
        /// </summary>
        protected internal override FileInfoCollection CreateItemCollection()
        {
            return new FileInfoCollection<MemoryFileInfo>();
        }

        /// <summary>
        /// Deletes the specified directory on the remote file system.
        /// </summary>
        protected internal override void DeleteDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo fi;
            lock (FileLookupTable)
            {
                if (FileLookupTable.TryGetValue(path, out fi))
                {
                    if (fi.IsDirectory)
                    {
                        // Only the directory's own entry is removed. Items whose paths lie under
                        // it stay in the table.
                        FileLookupTable.Remove(path);
                    }
                    else
                    {
                        throw new FileSystemException(string.Format("Directory '{0}' not found.", path));
                    }
                }
                else
                {
                    throw new FileSystemException(string.Format("Directory '{0}' not found.", path));
                }
            }
        }

        internal static long TransferDataFromStreamToStreamForUpload(ProgressFileItem currentProgressFileItem, Stream inputStream, Stream outputStream, AsyncOperation asyncOp)
        {
            // When resuming, writing starts at the destination offset. An offset of 0 leaves the
            // stream where OpenWrite put it.
            if (currentProgressFileItem.DestinationOffset > 0)
            {
                outputStream.Seek(currentProgressFileItem.DestinationOffset, SeekOrigin.Begin);
            }

            byte[] copyBuffer = new byte[TransferBufferSize];
            int nBytesRead;
            long totalTransferred = 0;
            while (!currentProgressFileItem.CheckForCancellation())
            {
                // Each read is capped at the bytes still expected. For example, Length 40000 gives
                // reads of 16384, 16384 and then 7232. A Length of 0 or less means unknown size and
                // reads until the source is exhausted.
                long bytesToRead = (currentProgressFileItem.Length > 0 ? Math.Min(currentProgressFileItem.Length - totalTransferred, TransferBufferSize) : TransferBufferSize);
                nBytesRead = inputStream.Read(copyBuffer, 0, (int)bytesToRead);
                if (nBytesRead == 0)
                {
                    break;
                }

                outputStream.Write(copyBuffer, 0, nBytesRead);

                totalTransferred += nBytesRead;

                FileSystemProgressEventArgs args = new FileSystemProgressEventArgs(asyncOp, TransferState.Copying, totalTransferred, nBytesRead, currentProgressFileItem);
                FileSystemProgressEventArgs.RaiseEvent(args);

                // A short read only means more data may follow; the loop ends once Length bytes
                // are copied.
                if (currentProgressFileItem.Length > 0 && totalTransferred >= currentProgressFileItem.Length)
                {
                    break;
                }
            }
            return totalTransferred;
        }

        internal static long TransferDataFromStreamToStreamForDownload(bool forComparison, ProgressFileItem currentProgressFileItem, Stream inputStream, Stream outputStream, AsyncOperation asyncOp)
        {
            // The source seek happens again below, before the loop. The second seek goes to the
            // same absolute position.
            if (currentProgressFileItem.SourceOffset > 0)
            {
                inputStream.Seek(currentProgressFileItem.SourceOffset, SeekOrigin.Begin);
            }

            TransferState transferState = (forComparison ? TransferState.Comparing : TransferState.Downloading);
            long totalTransferred = 0;

            if (currentProgressFileItem.SourceOffset > 0)
            {
                inputStream.Seek(currentProgressFileItem.SourceOffset, SeekOrigin.Begin);
            }
            byte[] copyBuffer = new byte[TransferBufferSize];
            while (!currentProgressFileItem.CheckForCancellation())
            {
                int nBytesRead;
                // A Length of 0 or less means the size is unknown, so full buffers are read until
                // the input returns 0.
                long bytesToRead = (currentProgressFileItem.Length > 0 ? Math.Min(currentProgressFileItem.Length - totalTransferred, TransferBufferSize) : TransferBufferSize);
                nBytesRead = inputStream.Read(copyBuffer, 0, (int)bytesToRead);
                if (nBytesRead == 0)
                {
                    break;
                }

                outputStream.Write(copyBuffer, 0, nBytesRead);

                totalTransferred += nBytesRead;

                FileSystemProgressEventArgs args = new FileSystemProgressEventArgs(asyncOp, transferState, totalTransferred, nBytesRead, currentProgressFileItem);
                FileSystemProgressEventArgs.RaiseEvent(args);

                if (nBytesRead < bytesToRead)
                {
                    break;
                }
            }
            return totalTransferred;
        }

        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem, Stream source, AsyncOperation asyncOp)
        {
            MemoryFileInfo fi = currentProgressFileItem.DestinationFileInfo as MemoryFileInfo;
            if (fi == null)
            {
                throw new ArgumentException(string.Format("{0} is not a memory file.", "Destination file"));
            }

            ValidateParentDirectoryExists(currentProgressFileItem.DestinationFileInfo.FullName);
            // A zero offset asks OpenWrite to overwrite. A nonzero offset keeps the existing data,
            // and the upload loop then seeks to that offset.
            using (var destination = fi.OpenWrite(currentProgressFileItem.DestinationOffset == 0, FileShare.Write))
            {
                return TransferDataFromStreamToStreamForUpload(currentProgressFileItem, source, destination, asyncOp);
            }
        }

        protected internal override long TransferDataFromFileToStreamSync(bool forComparison, ProgressFileItem currentProgressFileItem, Stream destinationStream, AsyncOperation asyncOp)
        {
            MemoryFileInfo fi = currentProgressFileItem.SourceFileInfo as MemoryFileInfo;
            if (fi == null)
            {
                throw new ArgumentException(string.Format("{0} is not a memory file.", "Source file"));
            }

            ValidateParentDirectoryExists(currentProgressFileItem.SourceFileInfo.FullName);
            using (var source = fi.OpenRead(FileShare.Read))
            {
                return TransferDataFromStreamToStreamForDownload(forComparison, currentProgressFileItem, source, destinationStream, asyncOp);
            }
        }

        /// <summary>
        /// Gets a stream to upload data to the remote file.
        /// </summary>
        protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            ValidateParentDirectoryExists(file.FullName);
            // Unlike the transfer path, this stream is shared for both reading and writing, and
            // the caller owns it and must dispose it.
            var stream = file.OpenWrite(offset == 0, FileShare.ReadWrite);
            if (offset > 0)
            {
                stream.Seek(offset, SeekOrigin.Begin);
            }
            return stream;
        }

        /// <summary>
        /// Gets a stream to download data from the remote file.
        /// </summary>
        protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            ValidateParentDirectoryExists(file.FullName);
            var stream = file.OpenRead(FileShare.ReadWrite);
            if (offset > 0)
            {
                stream.Seek(offset, SeekOrigin.Begin);
            }
            return stream;
        }

        /// <summary>
        /// Returns information about the file/directory/drive at the given path.
        /// </summary>
        protected internal override FileInfoBase GetItemInfoSync(string path, GetItemInfoParts parts, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo fi;
            lock (FileLookupTable)
            {
                FileLookupTable.TryGetValue(path, out fi);
                if (fi == null)
                {
                    return null;
                }
                // A clone is returned so the caller's changes do not reach the stored entry.
                // originalPath is cleared so the clone does not carry over the path from when the
                // entry was created.
                fi = fi.CloneInternal();
                fi.originalPath = null;
            }
            return fi;
        }

        /// <summary>
        /// Creates the directory on the remote file system.
        /// </summary>
        protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            MemoryFileInfo fi;
            lock (FileLookupTable)
            {
                if (!FileLookupTable.TryGetValue(path, out fi))
                {
                    // New directories are stamped with the current time. Their parent's existence
                    // is not checked here.
                    FileLookupTable.Set(path, new MemoryFileInfo(this, path, FileAttributes.Directory, 0, DateTime.Now, DateTime.Now, DateTime.Now));
                    return path;
                }
            }
            // Null means something already existed at the path, whether a file or a directory.
            // Only a real creation returns the path.
            return null;
        }

        /// <summary>
        /// Lists the files and folders in the specified directory.
        /// </summary>
        protected internal override FileInfoCollection ListDirectorySync(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
        {
            string originalPath = path;
            path = path == null ? GetCurrentDirectorySync(asyncOp) : NormalizePath(path);
            if (basePath == null)
            {
                basePath = path;
            }

            var dirItem = GetItemInfoSync(path, GetItemInfoParts.All, asyncOp);
            // The root is allowed even when it has no entry. Any other path must exist and be a
            // directory.
            if ((dirItem == null && (path.Length != 1 || path[0] != '/')) || (dirItem != null && !dirItem.IsDirectory))
            {
                throw new FileSystemItemNotFoundException(this, path, false);
            }

            var coll = new FileInfoCollection<MemoryFileInfo>();
            int totalUnfiltered = 0;
            bool alwaysIncludeDirs = (flags & ListDirFlags.AlwaysIncludeDirs) != 0;
            int indexToInsertNewFile;
            lock (FileLookupTable)
            {
                indexToInsertNewFile = 0;
                foreach (var pair in FileLookupTable)
                {
                    // Only direct children match, because their parent path must equal the listed
                    // path exactly, using ordinal comparison.
                    if(string.CompareOrdinal(GetDirectoryName(pair.Value.FullName), path) == 0)
                    {
                        totalUnfiltered++;
                        var fi = pair.Value;
                        bool isDir = fi.IsDirectory;
                        // When AlwaysIncludeDirs is set, directories bypass the search condition.
                        // totalUnfiltered still counts every direct child.
                        if ((alwaysIncludeDirs && isDir) || searchCondition == null || searchCondition.Matches(fi, basePath, MatchOptions.CheckFileType) == MatchResult.Yes)
                        {
                            fi = fi.CloneInternal();
                            if (originalPath != null)
                            {
                                fi.originalPath = this.CombinePath(originalPath, fi.Name);
                            }
                            // Files go in at a cursor that only advances for files, so files come
                            // first in table order. Each directory is inserted at the cursor,
                            // ahead of the directories already added, so directories end up in
                            // reverse order.
                            coll.Insert(indexToInsertNewFile, fi);
                            if (!isDir)
                            {
                                indexToInsertNewFile++;
                            }
                        }
                    }
                }

                coll.UnfilteredCount = totalUnfiltered;
            }
            return coll;
        }

        /// <summary>
        /// Determines whether the given path is an existing directory on the file system.
        /// </summary>
        protected internal override bool DirectoryExistsSync(string path, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);
            // The root always exists, even though no entry for it is stored.
            if ((path.Length == 1) && (path[0] == DirectorySeparators[0]))
            {
                return true;
            }

            MemoryFileInfo fi;
            bool fileExists;
            lock (FileLookupTable)
            {
                fileExists = (FileLookupTable.TryGetValue(path, out fi) && fi.IsDirectory);
            }
            return fileExists;
        }

        /// <summary>
        /// Gets the current directory on the file system.
        /// </summary>
        protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
        {
            return Cwd;
        }

        /// <summary>
        /// Sets the current directory on the file system.
        /// </summary>
        protected internal override void SetCurrentDirectorySync(string path, AsyncOperation asyncOp)
        {
            if(IsPathRooted(path))
            {
                // A rooted path is stored without normalizing it.
                Cwd = path;
            }
            else
            {
                Cwd = CombinePath(Cwd, path);
            }
        }

        /// <summary>
        /// Creates a symlink to a file or folder.
        /// </summary>
        /// <param name="path"> The path to an existing path to be linked to. </param>
        /// <param name="target"> The symlink, i.e. the path to a file containing the target file path. </param>
        /// <param name="asyncOp"> An (optional) IAsyncOperation instance to be used with asynchronous calls. </param>
        /// <exception cref="System.NotSupportedException"> Always, as the memory file system does not support symlinks. </exception>
        protected internal override void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// For remote file systems supporting symlinks, this resolve them to the real target path.
        /// It must recursively resolve the path if target itself is a symlink.
        /// </summary>
        protected internal override string ResolveSymlinkSync(string path, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a value indicating whether the specified path is rooted or not.
        /// </summary>
        public override bool IsPathRooted(string path)
        {
            return FileSystemPath.IsPathRooted(path, DirectorySeparators);
        }

        /// <summary>
        /// The directory separator characters supported by the file system. File systems that have multi-character
        /// directory separators will first specify the main separator character, followed by the rest.
        /// </summary>
        public override char[] DirectorySeparators
        {
            get { return FileSystemPath.DefaultDirectorySeparators; }
        }

        /// <summary>
        /// The characters that must not be used in file and directory names.
        /// </summary>
        public override char[] InvalidPathChars
        {
            get { return FileSystemPath.InvalidChars; }
        }

        /// <summary>
        /// Clones the file system object.
        /// </summary>
        protected internal override FileSystem Clone()
        {
            MemoryFileSystem newFileSystem = new MemoryFileSystem();
            CopyMembersToAnotherSystem(newFileSystem);
            // The clone shares the same table instance, so both systems see each other's files and
            // locking on either locks the same object.
            newFileSystem.fileLookupTable = FileLookupTable; 
            return newFileSystem;
        }

        /// <summary>
        /// Validates the specified path.
        /// </summary>
        protected internal override void ValidatePath(string path, string paramName)
        {
            FileSystemPath.ValidateRemotePath(path, paramName);
        }

        /// <summary>
        /// Validates the specified path.
        /// </summary>
        protected internal override void ValidatePathCanBeEmpty(string path, string paramName)
        {
            FileSystemPath.ValidateRemotePathCanBeEmpty(path, paramName);
        }

        /// <summary>
        /// Determines whether a valid output stream can be obtained from GetStreamForWriting method.
        /// </summary>
        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get { return CanGetStreamResult.Yes; }
        }

        /// <summary>
        /// Determines whether a valid input stream can be obtained from GetStreamForReading method.
        /// </summary>
        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get { return CanGetStreamResult.Yes; }
        }

        /// <summary>
        /// Returns the processed exception for the exception object specified.
        /// </summary>
        protected internal override Exception ProcessException(Exception x)
        {
            return x;
        }

        /// <summary>
        /// Gets a string representation of the file system object, usually showing the real type of derived classes.
        /// </summary>
        public override string ToString()
        {
            // Reading Count here goes through the lazy getter without taking the lock.
            return string.Format("Memory File System: {0}, Thread Id: {1}, Total Items: {2}", this.UniqueId, this.ThreadId, FileLookupTable.Count);
        }

        /// <summary>
        /// Gets the flags that represent features of the file system.
        /// </summary>
        public override FileSystemFeatures FileSystemFeatures
        {
            get
            {
                return FileSystemFeatures.ReconnectAfterCancel
                                    | FileSystemFeatures.ListDirectory
                                    | FileSystemFeatures.CopyFileFromAnotherFileSystem
                                    | FileSystemFeatures.CopyFileToAnotherFileSystem
                                    | FileSystemFeatures.ResumeCopyFrom
                                    | FileSystemFeatures.ResumeCopyTo
                                    | FileSystemFeatures.RequirePathNormalization
                                    | FileSystemFeatures.MultipleOperationOnSingleInstance
                                    | FileSystemFeatures.InMemory
                                    | FileSystemFeatures.SameSystemFileCopy;
            }
        }

        /// <summary>
        /// Calculates the checksum of the given file.
        /// </summary>
        /// <param name="type"> The checksum type, eg MD5, SHA1. </param>
        /// <param name="path"> The path to the file. </param>
        /// <param name="offset"> At which offset to begin calculating the checksum. 0 means based at the beginning. </param>
        /// <param name="length"> How many bytes to read for calculating the checksum. -1 means all of the file. </param>
        /// <param name="asyncOp"> An (optional) IAsyncOperation instance to be used with asynchronous calls. </param>
        /// <returns> The checksum value. </returns>
        protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
        {
            path = NormalizePath(path);

            // The public GetItemInfo is used here, not the Sync variant. A missing item raises the
            // not-found exception with the file flag set.
            FileInfoBase fi = GetItemInfo(path);
            if (fi == null)
            {
                throw new FileSystemItemNotFoundException(this, path, true);
            }

            using (Stream stream = fi.OpenRead(FileShare.Read))
            {
                if (offset > 0)
                {
                    stream.Seek(offset, SeekOrigin.Begin);
                }

                // A length of -1 asks for every byte from the offset to the end of the stream.
                return DiskFileSystem.CalculateLocalChecksum(type, stream, length);
            }
        }
    }
}
