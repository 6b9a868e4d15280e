#pragma warning disable 1591, 419, 3016, 1587, 1573

using System;
using System.ComponentModel;
using System.IO;
using ComponentPro.Globalization;

namespace ComponentPro.IO
{
    /// <summary>
    /// The abstract base class defining the list of functions and properties that must be implemented by all
    /// file info classes. 
    /// </summary>
    public abstract class FileInfoBase
    {
        /// <summary>
        /// Returns the name of the file or directory.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Symlink absolute path, if this is a symlink.
        /// </summary>
        public abstract string SymlinkPath { get; }

        /// <summary>
        /// Gets the full path to the file, such as /external/computer/giveitaname.txt. 
        /// </summary>
        public abstract string FullName { get; }

        /// <summary>
        /// After renaming / moving the file, call this function to update its full path.
        /// </summary>
        /// <param name="newFullName"> The new full path of the item. </param>
        public abstract void UpdateFullName(string newFullName);

        /// <summary>
        /// Gets the creation time of the remote file.
        /// </summary>
        public abstract DateTime CreationTime { get; }

        /// <summary>
        /// Gets the last time of the remote file was accessed.
        /// </summary>
        public abstract DateTime LastAccessTime { get; }

        /// <summary>
        /// Gets the last modification time of the remote file.
        /// </summary>
        public abstract DateTime LastWriteTime { get; }

        /// <summary>
        /// Gets the attributes of the file.
        /// </summary>
        public abstract FileAttributes Attributes { get; }

        /// <summary>
        /// Gets the file layer where this item belongs to.
        /// </summary>
        public abstract FileSystem FileSystem { get; protected internal set; }

        /// <summary>
        /// Gets the length of the remote file.
        /// </summary>
        public abstract long Length { get; }

        /// <summary>
        /// Gets a value indicating whether this is a file.
        /// </summary>
        public abstract bool IsFile { get; }

        /// <summary>
        /// Gets a value indicating whether this is a directory.
        /// </summary>
        public abstract bool IsDirectory { get; }

        /// <summary>
        /// Gets the parent folder.
        /// </summary>
        public virtual string DirectoryName
        {
            get
            {
                // Items with no path, such as stream items, or with no file system have no parent,
                // so this returns null.
                if (this.FullName != null && this.FileSystem != null)
                {
                    return FileSystem.GetDirectoryName(this.FullName);
                }
                return null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is a symlink.
        /// </summary>
        public abstract bool IsSymlink { get; }

        protected abstract void Reset();

        protected internal abstract bool RefreshSync(AsyncOperation asyncOp);

        /// <summary>
        /// Determines whether this item refers to the same item as the target specified.
        /// </summary>
        public abstract bool IsSameAs(FileInfoBase target);

        /// <summary>
        /// Opens the file for reading.
        /// </summary>
        public abstract Stream OpenRead(FileShare share);

        /// <summary>
        /// Opens the file for writing.
        /// </summary>
        public abstract Stream OpenWrite(bool overwrite, FileShare share);

        protected internal abstract void ApplyPropertiesFromSync(FileInfoBase source, AsyncOperation asyncOp);

        /// <summary>
        /// Gets the original path to the file, such as /external/computer/giveitaname.txt. As opposed to FullName, original path 
        /// refers to where the item was originally located, in whole, or in parts. For example, it can be the path 
        /// relative to the starting path of a directory listing operation, or it can be an absolute path.
        /// </summary>
        public virtual string OriginalPath
        {
            get
            {
                return FullName;
            }
        }

        /// <summary>
        /// If this files and folders matches the specified search condition. 
        /// If specified condition is null then it returns true.
        /// </summary>
        public virtual bool Matches(SearchCondition conditions)
        {
            if (conditions != null)
            {
                return conditions.Matches(this);
            }
            return true;
        }

        /// <summary>
        /// Determines whether this item matches to at least one condition out of the array specified.
        /// </summary>
        public virtual bool MatchesOne(SearchCondition[] conditions)
        {
            return SearchCondition.MatchesOneCondition(this, conditions);
        }

        /// <summary>
        /// Determines whether this item matches to all of the conditions in the array specified.
        /// </summary>
        public virtual bool MatchesAll(SearchCondition[] conditions)
        {
            return SearchCondition.MatchesAllConditions(this, conditions);
        }

        /// <summary>
        /// Matches the file or directory name with the specified wildcard match pattern. 
        /// </summary>
        public bool Matches(string pattern)
        {
            return WildcardMatcher.Match(pattern, this.Name, true);
        }

        /// <summary>
        /// Matches the file or directory name with the specified wildcard match pattern. 
        /// </summary>
        public bool Matches(string pattern, bool ignoreCase)
        {
            return WildcardMatcher.Match(pattern, this.Name, ignoreCase);
        }

        /// <summary>
        /// Gets a value indicating whether the item exists.
        /// </summary>
        public virtual bool Exists
        {
            get
            {
                if (!this.IsDirectory)
                {
                    // Anything that is not a directory is checked as a file, including items whose
                    // type is unknown.
                    return FileSystem.FileExistsSync(this.FullName, null);
                }

                return FileSystem.DirectoryExistsSync(this.FullName, null);
            }
        }

        /// <summary>
        /// Deletes the item.
        /// </summary>
        public virtual FileSystemTransferStatistics Delete()
        {
            if (IsDirectory)
            {
                // Directories are deleted through the recursive public call and return its
                // statistics. Files are deleted directly, their state is reset, and null is
                // returned.
                return FileSystem.DeleteDirectory(FullName, true);
            }
            else
            {
                FileSystem.DeleteFileSync(FullName, null, null);
                Reset();
                return null;
            }
        }

        /// <summary>
        /// Creates the file or directory.
        /// If file already exists, throws an exception.
        /// </summary>
        public virtual void Create()
        {
            // Existence is checked before creating, so an item that is already there throws
            // instead of being replaced.
            if (this.Exists)
            {
                throw new FileSystemItemAlreadyExistsException(this);
            }

            if (IsDirectory)
            {
                FileSystem.CreateDirectorySync(FullName, null, null);
            }
            else
            {
                // A file is created by copying an empty stream into it, giving a zero-length file.
                // Refresh then loads the stored metadata back into this instance.
                byte[] arr = new byte[0];
                using (MemoryStream stm = new MemoryStream(arr))
                {
                    FileSystem.CopyFrom(stm, this);
                }

                this.Refresh();
            }
        }

        /// <summary>
        /// Refreshes the current file information.
        /// </summary>
        public bool Refresh()
        {
            return RefreshSync(null);
        }

        /// <summary>
        /// Gets the parent folder of the item as a file info instance.
        /// Returns null if item is root.
        /// </summary>
        public virtual FileInfoBase ParentFolder
        {
            get
            {
                FileSystemPath.SplitPath(FullName, FileSystem.DirectorySeparators, out string localPath, out string localName);

                // If item is root directory, return null.
                if (localPath.Length == 0 || localPath == FullName)
                {
                    return null;
                }

                // We use CreateFileInfo because GetItemInfo may return some files from different file systems 
                // from synchronization (such as the disk file system decorator).

                return FileSystem.CreateFileInfo(localPath);
            }
        }

        /// <summary>
        /// Returns the server item (file or directory) of the specified file as a FileInfoBase object in reference to this directory.
        /// </summary>
        /// <remarks>
        /// If the specified file does not exist, a new instance of FileInfoBase that represents a non-existent file or folder will be returned. Use Exists property of the FileInfoBase to determine whether the file exists.<br/>
        /// E.g. item.GetFile("/dir/file.txt").Exists;
        /// </remarks>
        internal FileInfoBase GetFile(string localFileName)
        {
            // The name is resolved relative to this item's own path, so this item should be a
            // directory.
            string target = FileSystem.CombinePath(this.FullName, localFileName);

            var fi = FileSystem.GetItemInfoSync(target, GetItemInfoParts.All, null);
            if (fi == null)
            {
                // A missing target comes back as a file placeholder that does not exist. Its
                // Exists property reports false.
                fi = FileSystem.CreateFileInfo(target, false);
            }
            return fi;
        }

        /// <summary>
        /// Returns the server item (file or directory) of the specified directory/file as a FileInfoBase object in reference to this directory.
        /// </summary>
        /// <remarks>
        /// If the specified directory does not exist, a new instance of FileInfoBase that represents a non-existent file or folder will be returned. Use Exists property of the FileInfoBase to determine whether the directory exists.<br/>
        /// E.g. item.GetDirectory("/dir").Exists;
        /// </remarks>
        internal FileInfoBase GetDirectory(string localDirPath)
        {
            string target = FileSystem.CombinePath(FullName, localDirPath);

            var fi = FileSystem.GetItemInfoSync(target, GetItemInfoParts.All, null);
            if (fi == null)
            {
                // A missing target comes back as a directory placeholder, so Create on it makes a
                // folder.
                fi = FileSystem.CreateFileInfo(target, true);
            }
            return fi;
        }

        /// <summary>
        /// Gets an FileInfoCollection of file info instances of the files in this item. 
        /// Conditions can be specified to choose for which files to return the file information.
        /// </summary>
        /// <param name="recursive"> Indicates whether to list files recursively </param>
        /// <param name="searchCondition"> Search condition to filter out files and folders </param>
        /// <returns> An FileInfoCollection of file info instances. </returns>
        public FileInfoCollection GetFiles(bool recursive, SearchCondition searchCondition)
        {
            return FileSystem.GetItemsInternal(this.FullName, recursive, SearchConditionFileTypes.File, searchCondition, null, null);
        }

        /// <summary>
        /// Gets an FileInfoCollection of file info instances of the folders in this item. 
        /// Conditions can be specified to choose for which folders to return the directory information.
        /// </summary>
        /// <param name="recursive"> Indicates whether to list folders recursively </param>
        /// <param name="searchCondition"> Search condition to filter out files and folders </param>
        /// <returns> An FileInfoCollection of file info instances. </returns>
        public FileInfoCollection GetFolders(bool recursive, SearchCondition searchCondition)
        {
            return FileSystem.GetItemsInternal(this.FullName, recursive, SearchConditionFileTypes.Directory, searchCondition, null, null);
        }

        /// <summary>
        /// Gets an FileInfoCollection of file info instances of the files and folders in this item. 
        /// Conditions can be specified to choose for which files/folders to return the file information.
        /// </summary>
        /// <param name="recursive"> Indicates whether to list files recursively </param>
        /// <param name="searchCondition"> Search condition to filter out files and folders </param>
        /// <returns> An FileInfoCollection of file info instances. </returns>
        public FileInfoCollection GetItems(bool recursive, SearchCondition searchCondition)
        {
            return FileSystem.GetItemsInternal(this.FullName, recursive, SearchConditionFileTypes.Any, searchCondition, null, null);
        }

        /// <summary>
        /// Copies the current FileInfoBase instance to the specified destination file system and path. 
        /// </summary>
        /// <param name="destinationFileInfo"> The full path of the destination file </param>
        /// <param name="overwriteIfExists"> Overwrites the destination file if it exists </param>
        /// <returns> Total number of bytes copied </returns>
        public virtual long CopyTo(FileInfoBase destinationFileInfo, bool overwriteIfExists)
        {
            if (destinationFileInfo == null)
            {
                throw new ArgumentNullException("destinationFileInfo");
            }

            if (!IsFile)
            {
                throw new InvalidOperationException("The item must be a file.");
            }

            // When overwriting is not allowed, the destination is checked up front, so an existing
            // file fails before any data is copied.
            if (!overwriteIfExists && destinationFileInfo.Exists)
            {
                throw new FileSystemItemAlreadyExistsException(destinationFileInfo);
            }

            // Both offsets are 0 and the length is -1, so the whole file is copied from the start.
            ProgressFileItem item = FileSystemTransferStatistics.CreateProgressFileItem(null, this.FileSystem, this, null, null, 0, destinationFileInfo.FileSystem, destinationFileInfo, null, null, 0, -1);

            return FileSystem.CopyToSync(item, null);
        }

        /// <summary>
        /// Copy a file from one file system to another.
        /// </summary>
        /// <param name="localDestinationFile"> The path of the local file to write the content to. </param>
        /// <param name="overwriteIfExists"> Overwrites the destination file if it exists </param>
        /// <returns> Total number of bytes copied. </returns>
        public virtual long CopyTo(string localDestinationFile, bool overwriteIfExists)
        {
            if (localDestinationFile == null)
            {
                throw new ArgumentNullException("localDestinationFile");
            }

            // The string is treated as a path on the local disk, not a path in this item's file
            // system.
            FileInfoBase destinationFileInfo = new DiskFileInfo(localDestinationFile);
            return CopyTo(destinationFileInfo, overwriteIfExists);
        }

        /// <summary>
        /// Copies the file/directory attributes, such as Create/Modification/Access times and attributes.
        /// </summary>
        /// <param name="sourceFile"> Source file info </param>
        public virtual void ApplyPropertiesFrom(FileInfoBase sourceFile)
        {
            if (sourceFile == null)
            {
                throw new ArgumentNullException("sourceFile");
            }

            ApplyPropertiesFromSync(sourceFile, null);
        }

        /// <summary>
        /// Downloads the content of the remote file into an Stream instance.
        /// </summary>
        /// <param name="outputStream"> Any Stream instance including FileStream, MemoryStream, or a custom one. Must be opened and ready for writing. </param>
        /// <returns> Total number of bytes read, this is equal to the remote length. </returns>
        public virtual long Read(Stream outputStream)
        {
            if (outputStream == null)
            {
                throw new ArgumentNullException("outputStream");
            }

            if (!IsFile)
            {
                throw new InvalidOperationException("The item must be a file.");
            }

            // Offset 0 and length -1 read the whole file from its start.
            return FileSystem.CopyToSync(this, null, outputStream, 0, -1, null);
        }

        /// <summary>
        /// Downloads the content of the remote file.
        /// </summary>
        /// <returns> An array of bytes read. </returns>
        public virtual byte[] Read()
        {
            if (!IsFile)
            {
                throw new InvalidOperationException("The item must be a file.");
            }

            using (MemoryStream stream = new MemoryStream())
            {
                FileSystem.CopyToSync(this, null, stream, 0, -1, null);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Uploads the content from the Stream provided into a remote file.
        /// </summary>
        /// <param name="inputStream"> Any Stream instance including FileStream, MemoryStream, or a custom one. Must be opened and ready for reading. </param>
        /// <returns> Total number of bytes written, this is equal to the remote length. </returns>
        public virtual long Write(Stream inputStream)
        {
            if (inputStream == null)
            {
                throw new ArgumentNullException("inputStream");
            }

            if (!IsFile)
            {
                throw new InvalidOperationException("The item must be a file.");
            }

            // Both offsets are 0 and the length is -1, so the upload starts at the beginning of
            // this file.
            return FileSystem.CopyStreamToFile(inputStream, 0, this.FileSystem, this, null, 0, -1, null);
        }

        /// <summary>
        /// Gets the checksum of the item with the checksum type specified. The item must be a file.
        /// </summary>
        /// <param name="type"> Checksum type, such as MD5, SHA1. </param>
        /// <exception cref="InvalidOperationException"> 
        /// If item is a directory. 
        /// </exception>
        /// <returns> Checksum in HEX format. </returns>
        public virtual string GetChecksum(FileChecksumType type)
        {
            if (!this.IsFile)
            {
                throw new InvalidOperationException("The item must be a file.");
            }

            // The cast assumes the Checksum value can be converted explicitly to a string.
            return (string)FileSystem.GetFileChecksumSync(type, this.FullName, 0, -1, null);
        }

        /// <summary>
        /// Copies this directory into a destination directory in the specified file system.
        /// </summary>
        /// <param name="destinationFileSystem"> The destination file system. </param>
        /// <param name="destinationDirectoryPath"> The destination directory path. </param>
        /// <param name="options"> Transfer options. </param>
        /// <returns> An instance of FileSystemTransferStatistics class that contains information about the transfer. </returns>
        public virtual FileSystemTransferStatistics CopyTo(FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options)
        {
            if (!IsDirectory)
            {
                throw new InvalidOperationException("The item must be a directory.");
            }
            return FileSystem.TransferFiles(this.FileSystem, this.FullName, false, null, destinationFileSystem, destinationDirectoryPath, options);
        }

        /// <summary>
        /// Copies this directory into a local folder in disk at. The value of the destination parameter will be raw without any processing. It must be in the format of the native file system.
        /// </summary>
        /// <param name="destinationDirectoryPath"> The path to the local destination directory. </param>
        /// <param name="options"> Transfer options. </param>
        /// <returns> An instance of FileSystemTransferStatistics class that contains information about the transfer. </returns>
        public virtual FileSystemTransferStatistics CopyTo(string destinationDirectoryPath, TransferOptions options)
        {
            if (!IsDirectory)
            {
                throw new InvalidOperationException("The item must be a directory.");
            }
            // Each call creates a new DiskFileSystem as the destination.
            return FileSystem.TransferFiles(this.FileSystem, this.FullName, false, null, new DiskFileSystem(), destinationDirectoryPath, options);
        }
    }
}
