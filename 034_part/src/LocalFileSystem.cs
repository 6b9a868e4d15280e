/*
 * Implements the file system abstraction over the local disk through System.IO. Each public
 * operation checks its path arguments for null, calls the matching File, Directory or FileStream
 * method, and routes any exception through CreateException, which maps framework exception types
 * to FileSystemError codes. Item lookups build a FileInfo first and fall back to a DirectoryInfo.
 * OpenFile wraps the opened FileStream in a LocalFileHandle, which serves seeking and resizing and
 * flushes to disk on disposal. LocalItemEnumerator hands out up to two preset items before turning
 * a sequence of paths into ItemInfo objects.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System;
internal partial class LocalFileSystem : FileSystemBase
{
    public override void CopyFile(string sourcePath, string targetPath)
    {
        if (sourcePath == null)
        {
            throw new ArgumentNullException("sourcePath");
        }
        if (targetPath == null)
        {
            throw new ArgumentNullException("targetPath");
        }
        try
        {
            // The directory check sits inside the try, so its NotSupportedException is caught and
            // passed to CreateException, which has no case for it and yields a Failure with
            // message "I/O error." and the original exception as inner.
            if (Directory.Exists(sourcePath))
            {
                throw new NotSupportedException("COPY is not supported for directories.");
            }
            // No overwrite argument is passed, so an existing target makes File.Copy throw an
            // IOException, which is reported as Failure.
            File.Copy(sourcePath, targetPath);
        }
        catch (Exception ex)
        {
            throw CreateException(ex);
        }
    }

    /// <summary>
    /// Translates a framework exception into the file system's error type. The IOException
    /// subclasses are tested before IOException itself, because they would otherwise fall into that
    /// broader case; for example a DirectoryNotFoundException becomes PathNotFound rather than a
    /// generic Failure. An ArgumentException, including ArgumentNullException, is thrown from here
    /// rather than returned.
    /// </summary>
    private static Exception CreateException(Exception error)
    {
        ArgumentException ex = error as ArgumentException;
        if (ex != null)
        {
            // A framework argument error on the parameter named path is reported as InvalidPath;
            // any other parameter name becomes a Failure carrying the original error.
            if (ex.ParamName == "path")
            {
                throw FileSystemBase.CreateException(FileSystemError.InvalidPath);
            }
            throw new FileSystemException(FileSystemError.Failure, 0, "Invalid argument.", error);
        }
        if (error is FileNotFoundException)
        {
            return FileSystemBase.CreateException(FileSystemError.FileNotFound);
        }
        if (error is DirectoryNotFoundException)
        {
            return FileSystemBase.CreateException(FileSystemError.PathNotFound);
        }
        if (error is DriveNotFoundException)
        {
            return FileSystemBase.CreateException(FileSystemError.InvalidPath);
        }
        if (error is PathTooLongException)
        {
            return FileSystemBase.CreateException(FileSystemError.InvalidPath);
        }
        if (error is IOException)
        {
            return new FileSystemException(FileSystemError.Failure, 0, "I/O error.", error);
        }
        return new FileSystemException(FileSystemError.Failure, 0, "I/O error.", error);
    }

    /// <summary>
    /// Path format errors raised by the constructor (NotSupportedException, ArgumentException)
    /// become InvalidPath; anything else, such as PathTooLongException, goes through
    /// CreateException.
    /// </summary>
    private static DirectoryInfo CreateDirectoryInfo(string path)
    {
        try
        {
            return new DirectoryInfo(path);
        }
        catch (NotSupportedException)
        {
            throw new FileSystemException(FileSystemError.InvalidPath);
        }
        catch (ArgumentException)
        {
            throw new FileSystemException(FileSystemError.InvalidPath);
        }
        catch (Exception ex)
        {
            throw CreateException(ex);
        }
    }

    /// <summary>
    /// Same mapping as CreateDirectoryInfo, applied to a FileInfo.
    /// </summary>
    private static FileInfo CreateFileInfo(string path)
    {
        try
        {
            return new FileInfo(path);
        }
        catch (NotSupportedException)
        {
            throw new FileSystemException(FileSystemError.InvalidPath);
        }
        catch (ArgumentException)
        {
            throw new FileSystemException(FileSystemError.InvalidPath);
        }
        catch (Exception ex)
        {
            throw CreateException(ex);
        }
    }

    /// <summary>
    /// Resolves a path by probing it as a file first and then as a directory. A path that exists as
    /// neither gives null rather than an error, which GetInfo passes on to its caller and the item
    /// enumerator uses to skip entries that are gone.
    /// </summary>
    internal static ItemInfo CreateItemInfo(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        FileSystemInfo fileSystemInfo = CreateFileInfo(path);
        if (!fileSystemInfo.Exists)
        {
            fileSystemInfo = CreateDirectoryInfo(path);
            if (!fileSystemInfo.Exists)
            {
                return null;
            }
        }
        return CreateItemInfo(fileSystemInfo, null);
    }

    public override void CreateDirectory(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        try
        {
            // Creates any missing parent directories as well, and does nothing when the directory
            // already exists.
            Directory.CreateDirectory(path);
        }
        catch (Exception ex)
        {
            throw CreateException(ex);
        }
    }

    public override PathFormat GetPathFormat()
    {
        return new PathFormat(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, Path.VolumeSeparatorChar, false, Path.GetInvalidPathChars());
    }

    public override void DeleteDirectory(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        try
        {
            // The non-recursive overload is used, so a directory that still has contents fails
            // with an IOException, reported as Failure.
            Directory.Delete(path);
        }
        catch (Exception ex)
        {
            throw CreateException(ex);
        }
    }

    public override void DeleteFile(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        FileInfo fileInfo = CreateFileInfo(path);
        // File.Delete does not throw for a missing file, so existence is checked first to report
        // FileNotFound instead of returning quietly.
        if (!fileInfo.Exists)
        {
            throw FileSystemBase.CreateException(FileSystemError.FileNotFound);
        }
        try
        {
            File.Delete(path);
        }
        catch (Exception ex)
        {
            throw CreateException(ex);
        }
    }

    public override ItemInfo GetInfo(string path)
    {
        return CreateItemInfo(path);
    }

    public override FileSystemHandle OpenFile(string path, FileOpenMode mode, FileAccessMode access)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        FileSystemBase.ValidateOpenArguments(mode, access);
        FileSystemHandle result;
        try
        {
            FileAccessMode fileAccess = access;
            // FileStream rejects Create, CreateNew and Truncate combined with read-only access,
            // because these modes write to the file. For example, mode Create with access Read
            // opens the stream as ReadWrite, while the handle is still given the caller's original
            // Read value.
            if ((access & FileAccessMode.ReadWrite) == FileAccessMode.Read)
            {
                FileOpenMode openMode = mode;
                if (openMode == FileOpenMode.CreateNew || openMode == FileOpenMode.Create || openMode == FileOpenMode.Truncate)
                {
                    fileAccess = FileAccessMode.ReadWrite;
                }
            }
            // The casts convert by numeric value, so FileOpenMode and FileAccessMode members must
            // carry the same numbers as FileMode and FileAccess.
            var fileStream = File.Open(path, (FileMode)mode, (FileAccess)fileAccess);
            result = new LocalFileSystem.LocalFileHandle(fileStream, access);
        }
        catch (Exception ex)
        {
            throw CreateException(ex);
        }
        return result;
    }

    public override void Move(string sourcePath, string targetPath)
    {
        if (sourcePath == null)
        {
            throw new ArgumentNullException("sourcePath");
        }
        if (targetPath == null)
        {
            throw new ArgumentNullException("targetPath");
        }
        try
        {
            // Directory.Move accepts a file path as well as a directory path, so this one call
            // serves both item kinds.
            Directory.Move(sourcePath, targetPath);
        }
        catch (Exception ex)
        {
            throw CreateException(ex);
        }
    }

    public override void SetInfo(string path, ItemInfo info)
    {
        if (path == null)
        {
            throw new ArgumentNullException("path");
        }
        FileInfo fileInfo = CreateFileInfo(path);
        if (fileInfo.Exists)
        {
            // Each timestamp is written independently, and only when its own flag is set in
            // info.Fields.
            if ((info.Fields & (ItemInfoFields.CreationTime | ItemInfoFields.LastWriteTime | ItemInfoFields.LastAccessTime)) != 0)
            {
                if ((info.Fields & ItemInfoFields.LastAccessTime) != 0)
                {
                    fileInfo.LastAccessTime = info.LastAccessTime;
                }
                if ((info.Fields & ItemInfoFields.LastWriteTime) != 0)
                {
                    fileInfo.LastWriteTime = info.LastWriteTime;
                }
                if ((info.Fields & ItemInfoFields.CreationTime) != 0)
                {
                    fileInfo.CreationTime = info.CreationTime;
                }
            }
            // Size is applied by reopening the file with FileMode.Open and calling SetLength,
            // which truncates or extends it; for example, a Length of 0 empties the file.
            if ((info.Fields & ItemInfoFields.Size) != 0)
            {
                try
                {
                    using (FileStream fileStream = File.Open(path, FileMode.Open))
                    {
                        fileStream.SetLength(info.Length);
                    }
                }
                catch (Exception ex)
                {
                    throw CreateException(ex);
                }
            }
        }
        else
        {
            // A path that is not a file is only checked for existence as a directory; when it is
            // neither, PathNotFound is thrown.
            DirectoryInfo directoryInfo = CreateDirectoryInfo(path);
            if (!directoryInfo.Exists)
            {
                throw FileSystemBase.CreateException(FileSystemError.PathNotFound);
            }
        }
    }
    /// <summary>
    /// Yields firstItem, then secondItem, then one item for each path, with null marking the end. A
    /// null first or second slot is passed over.
    /// </summary>
    private class LocalItemEnumerator : DisposableObject, IItemEnumerator
    {
        private IEnumerator<string> enumerator;
        private bool hasCurrent;
        private ItemInfo first;
        private ItemInfo second;
        public LocalItemEnumerator(ItemInfo firstItem, ItemInfo secondItem, IEnumerable<string> paths)
        {
            this.first = firstItem;
            this.second = secondItem;
            this.enumerator = paths.GetEnumerator();
            // MoveNext runs one step ahead, so hasCurrent tells whether another path remains
            // before NextPath is asked for it.
            this.hasCurrent = this.enumerator.MoveNext();
        }
        public void Dispose(bool disposing)
        {
            if (this.enumerator != null)
            {
                this.enumerator.Dispose();
                // Clearing the field marks the object as disposed for NextPath and turns a second
                // Dispose into a no-op.
                this.enumerator = null;
            }
        }
        private string NextPath()
        {
            if (this.enumerator == null)
            {
                throw new ObjectDisposedException(base.GetType().FullName);
            }
            if (this.hasCurrent)
            {
                string current = this.enumerator.Current;
                this.hasCurrent = this.enumerator.MoveNext();
                return current;
            }
            return null;
        }
        /// <summary>
        /// The two preset items are handed out before disposal is checked. Once they are used up, a
        /// disposed enumerator's ObjectDisposedException is caught below and mapped by
        /// CreateException to a Failure.
        /// </summary>
        public ItemInfo GetNextItem()
        {
            ItemInfo item = this.first;
            if (item != null)
            {
                this.first = null;
                return item;
            }
            item = this.second;
            if (item != null)
            {
                this.second = null;
                return item;
            }
            string text = null;
            try
            {
                // Errors raised while advancing the path sequence surface here and are converted
                // to file system errors.
                text = this.NextPath();
            }
            catch (Exception ex)
            {
                throw LocalFileSystem.CreateException(ex);
            }
            if (text == null)
            {
                return null;
            }
            // A path deleted since the listing began is skipped, not taken as the end.
            return LocalFileSystem.CreateItemInfo(text) ?? this.GetNextItem();
        }
        public void SetInfo(ItemInfo info)
        {
        }
    }
    /// <summary>
    /// Owns the FileStream from OpenFile and passes the caller's requested access to the base
    /// class.
    /// </summary>
    private class LocalFileHandle : FileSystemHandleBase
    {
        private FileStream stream;
        public LocalFileHandle(FileStream fileStream, FileAccessMode access) : base(access)
        {
            this.stream = fileStream;
        }
        public override void Dispose(bool disposing)
        {
            if (this.stream != null)
            {
                // Flush(true) pushes buffered data through to the storage device before the stream
                // is closed.
                this.stream.Flush(true);
                this.stream.Close();
                // A null stream is the disposed marker that EnsureNotDisposed checks, and it makes
                // repeated disposal a no-op.
                this.stream = null;
            }
        }
        private void EnsureNotDisposed()
        {
            if (this.stream == null)
            {
                throw new ObjectDisposedException(base.GetType().FullName);
            }
        }
        private SeekOrigin ToSeekOrigin(FileSeekOrigin origin)
        {
            switch (origin)
            {
                case FileSeekOrigin.Begin:
                    return SeekOrigin.Begin;
                case FileSeekOrigin.Current:
                    return SeekOrigin.Current;
                case FileSeekOrigin.End:
                    return SeekOrigin.End;
                default:
                    throw new InvalidOperationException(string.Format("Unknown FileSeekOrigin: {0}", origin));
            }
        }
        public override long Seek(FileSeekOrigin origin, long offset)
        {
            this.EnsureNotDisposed();
            long result;
            try
            {
                // Stream.Seek takes the offset before the origin, the reverse of this method's
                // parameters, and returns the new position measured from the file's start.
                result = this.stream.Seek(offset, this.ToSeekOrigin(origin));
            }
            catch (Exception ex)
            {
                // Any failure, including an unknown origin rejected by ToSeekOrigin, is reported
                // as SeekFailed with the original exception attached.
                throw FileSystemBase.CreateException(FileSystemError.SeekFailed, ex);
            }
            return result;
        }
        public override void SetInfo(ItemInfo info)
        {
            this.EnsureNotDisposed();
            try
            {
                // Only the Size field is applied through an open handle; other fields in info are
                // ignored.
                if ((info.Fields & ItemInfoFields.Size) != 0)
                {
                    this.stream.SetLength(info.Length);
                }
            }
            catch (Exception ex)
            {
                throw LocalFileSystem.CreateException(ex);
            }
        }
    }
}
