/*
 * Represents one file-system entry (a file, directory or symlink). Subclasses supply its metadata,
 * and its operations are handed to the owning FileSystem. Nearly every member passes FullName and
 * the FileSystem's m_AsyncOperation to a FileSystem method, so FileSystem must be set before they
 * are used. Copy, read and write build a ProgressFileItem through FileSystemTransferStatistics and
 * pass it to the FileSystem's transfer routines. Child lookups fall back to building a new info
 * object when the path is not found. Pattern matching tests only Name.
 */
namespace ComponentPro.IO
{
    using System;
    using System.ComponentModel;
    using System.IO;

    public abstract class AbstractFileInfo
    {
        public abstract string Name { get; }
        /// <summary>
        /// Returns null instead of throwing when either FullName or FileSystem is missing;
        /// otherwise the FileSystem extracts the directory part using its own path rules.
        /// </summary>
        public virtual string DirectoryName
        {
            get
            {
                if ((this.FullName != null) && (this.FileSystem != null))
                {
                    return this.FileSystem.GetDirectoryName(this.FullName);
                }
                return null;
            }
        }
        public abstract string SymlinkPath { get; }
        public abstract string FullName { get; }
        public abstract void UpdateFullName(string newFullName);
        public abstract DateTime CreationTime { get; }
        public abstract DateTime LastAccessTime { get; }
        public abstract DateTime LastWriteTime { get; }
        public abstract FileAttributes Attributes { get; }
        public abstract long Length { get; }
        public abstract bool IsFile { get; }
        public abstract bool IsDirectory { get; }
        public abstract bool IsSymlink { get; }
        /// <summary>
        /// A null condition counts as a match, so callers can pass no filter to accept every entry.
        /// </summary>
        public virtual bool Matches(SearchCondition conditions)
        {
            return ((conditions == null) || conditions.Matches(this));
        }

        public virtual bool MatchesOne(SearchCondition[] conditions)
        {
            return SearchCondition.MatchesOneCondition(this, conditions);
        }

        public virtual bool MatchesAll(SearchCondition[] conditions)
        {
            return SearchCondition.MatchesAllConditions(this, conditions);
        }

        /// <summary>
        /// Matches against Name only, not FullName, and ignores case by default; the overload below
        /// lets the caller choose.
        /// </summary>
        public bool Matches(string pattern)
        {
            return Operators.Like(pattern, this.Name, true);
        }

        public bool Matches(string pattern, bool ignoreCase)
        {
            return Operators.Like(pattern, this.Name, ignoreCase);
        }

        /// <summary>
        /// The IsDirectory value already known for this entry decides which existence check runs.
        /// An entry described as a directory is therefore never checked as a file, and a file is
        /// never checked as a directory.
        /// </summary>
        public virtual bool Exists
        {
            get
            {
                if (this.IsDirectory)
                {
                    return this.FileSystem.DirectoryExists(this.FullName, this.FileSystem.m_AsyncOperation);
                }
                return this.FileSystem.FileExists(this.FullName, this.FileSystem.m_AsyncOperation);
            }
        }
        /// <summary>
        /// Splits FullName with the FileSystem's separators. An empty directory part, or one equal
        /// to the full path itself, means there is nothing above this entry, so null is returned
        /// instead of a lookup.
        /// </summary>
        public virtual AbstractFileInfo ParentFolder
        {
            get
            {
                string directoryName;
                string str2;
                FileSystemPath.SplitItemPath(this.FullName, this.FileSystem.DirectorySeparators, out directoryName, out str2);
                if (((directoryName.Length == 0) || (directoryName == this.FullName)))
                {
                    return null;
                }
                return this.FileSystem.GetFileInfo(directoryName, this.FileSystem.m_AsyncOperation);
            }
        }

        /// <summary>
        /// Directories are removed recursively with symlinks skipped. Files go through RemoveFile.
        /// Both run under the FileSystem's current async operation.
        /// </summary>
        public virtual void Delete()
        {
            if (this.IsDirectory)
            {
                this.FileSystem.RemoveDirectory(this.FullName, false, RecursionMode.Recursive, true, null, SymlinksResolveAction.Skip, 0, false, this.FileSystem.m_AsyncOperation);
            }
            else
            {
                this.FileSystem.RemoveFile(this.FullName, null, this.FileSystem.m_AsyncOperation);
            }
        }

        /// <summary>
        /// Throws if the entry already exists, so Create never overwrites. A file is made by
        /// copying an empty MemoryStream into it, which gives a zero-length file. Refresh then
        /// reloads its metadata. The directory branch does not refresh.
        /// </summary>
        public virtual void Create()
        {
            if (this.Exists)
            {
                throw new FileSystemItemAlreadyExistsException(this);
            }
            if (this.IsDirectory)
            {
                this.FileSystem.CreateDirectory(this.FullName, null, this.FileSystem.m_AsyncOperation);
            }
            else
            {
                byte[] buffer = new byte[0];
                using (MemoryStream stream = new MemoryStream(buffer))
                {
                    this.FileSystem.CopyFrom(stream, this);
                }
                this.Refresh();
            }
        }

        /// <summary>
        /// Reports whatever MaybeRefreshInfo returns, using the FileSystem's current async
        /// operation.
        /// </summary>
        public bool Refresh()
        {
            return this.MaybeRefreshInfo(this.FileSystem.m_AsyncOperation);
        }

        internal abstract bool MaybeRefreshInfo(AsyncOperation asyncOperation);
        public abstract bool IsSameAs(AbstractFileInfo target);
        /// <summary>
        /// Rejects a null destination. When overwriteIfExists is false and the destination exists,
        /// it throws before any data moves. The source FileSystem's async operation is used first,
        /// and the destination's only when the source has none. The result is the value SendData
        /// returns.
        /// </summary>
        public virtual long CopyTo(AbstractFileInfo destinationFileInfo, bool overwriteIfExists)
        {
            if (destinationFileInfo == null)
            {
                throw new ArgumentNullException("destinationFileInfo");
            }
            if (!overwriteIfExists && destinationFileInfo.Exists)
            {
                throw new FileSystemItemAlreadyExistsException(destinationFileInfo);
            }
            AsyncOperation user = this.FileSystem.m_AsyncOperation;
            if (user == null)
            {
                user = destinationFileInfo.FileSystem.m_AsyncOperation;
            }
            ProgressFileItem copyInfo = FileSystemTransferStatistics.CreateFileCopyInfoByFileInfo(user, this.FileSystem, this, null, null, 0L, destinationFileInfo.FileSystem, destinationFileInfo, null, null, 0L, -1L);
            return ComponentPro.IO.FileSystem.SendData(copyInfo, user);
        }

        public abstract Stream OpenRead(FileShare share);

        public abstract Stream OpenWrite(bool overwrite, FileShare share);

        /// <summary>
        /// Always returns an object. If the combined path is not found, a new info is built flagged
        /// as Directory, with length 0 and DateTime.MinValue as its time.
        /// </summary>
        internal AbstractFileInfo GetChildFolder(string childRelativePath)
        {
            string path = this.FileSystem.CombinePath(this.FullName, childRelativePath);
            AbstractFileInfo fileInfo = this.FileSystem.TryGetFileInfo(path, this.FileSystem.m_AsyncOperation);
            if (fileInfo == null)
            {
                fileInfo = this.FileSystem.CreateFileInfo(path, FileAttributes.Directory, 0L, DateTime.MinValue);
            }
            return fileInfo;
        }

        /// <summary>
        /// Same fallback as GetChildFolder, except the fallback info is flagged
        /// FileAttributes.Normal, so it describes a file.
        /// </summary>
        internal AbstractFileInfo GetChildFile(string childRelativePath)
        {
            string path = this.FileSystem.CombinePath(this.FullName, childRelativePath);
            AbstractFileInfo fileInfo = this.FileSystem.TryGetFileInfo(path, this.FileSystem.m_AsyncOperation);
            if (fileInfo == null)
            {
                fileInfo = this.FileSystem.CreateFileInfo(path, FileAttributes.Normal, 0L, DateTime.MinValue);
            }
            return fileInfo;
        }

        /// <summary>
        /// GetFiles, GetFolders and GetItems differ only in the two flags after the recursion mode:
        /// (true, false) here, (false, true) for folders and (true, true) for both. The search
        /// condition is passed through unchanged.
        /// </summary>
        public FileInfoCollection GetFiles(bool recursive, SearchCondition searchCondition)
        {
            return this.FileSystem.GetFilesAndFolders(this.FullName, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, false, searchCondition, null, this.FileSystem.m_AsyncOperation);
        }

        public FileInfoCollection GetFolders(bool recursive, SearchCondition searchCondition)
        {
            return this.FileSystem.GetFilesAndFolders(this.FullName, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, false, true, searchCondition, null, this.FileSystem.m_AsyncOperation);
        }

        public FileInfoCollection GetItems(bool recursive, SearchCondition searchCondition)
        {
            return this.FileSystem.GetFilesAndFolders(this.FullName, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, true, true, searchCondition, null, this.FileSystem.m_AsyncOperation);
        }

        /// <summary>
        /// Exposes the internal copy of properties from sourceFile under the FileSystem's current
        /// async operation.
        /// </summary>
        public void ApplyPropertiesFrom(AbstractFileInfo sourceFile)
        {
            this.ApplyPropertiesFromInternal(sourceFile, this.FileSystem.m_AsyncOperation);
        }

        internal abstract void ApplyPropertiesFromInternal(AbstractFileInfo sourceFile, AsyncOperation asyncOperation);
        /// <summary>
        /// This entry is the source and output is the destination stream; the destination
        /// FileSystem and file are null. The count comes from the CopyData overload that takes a
        /// leading false.
        /// </summary>
        public long Read(Stream output)
        {
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }
            ProgressFileItem copyInfo = FileSystemTransferStatistics.CreateFileCopyInfoByFileInfo(this.FileSystem.m_AsyncOperation, this.FileSystem, this, null, null, 0L, null, null, null, output, 0L, -1L);
            return this.FileSystem.CopyData(false, copyInfo, output, this.FileSystem.m_AsyncOperation);
        }

        /// <summary>
        /// Mirror of Read: the data stream is the source and this entry is the destination. The
        /// source FileSystem and file are null.
        /// </summary>
        public long Write(Stream data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            ProgressFileItem copyInfo = FileSystemTransferStatistics.CreateFileCopyInfoByFileInfo(this.FileSystem.m_AsyncOperation, null, null, null, data, 0L, this.FileSystem, this, null, null, 0L, -1L);
            return this.FileSystem.CopyData(copyInfo, data, this.FileSystem.m_AsyncOperation);
        }

        /// <summary>
        /// Only the assembly can assign it, so outside code cannot move an entry to another
        /// FileSystem.
        /// </summary>
        public abstract FileSystem FileSystem { get; internal set; }
    }
}
