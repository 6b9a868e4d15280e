/*
 * Describes one SCP item as a FileInfoBase built from values given at construction: path,
 * attributes, size and last write time. The full path is kept as given, and the name is cut from
 * it after the owning file system's last directory separator. Creation and access times are always
 * DateTime.MinValue, there is no symlink target, refresh does nothing, and opening a stream throws
 * FileSystemNotSupportedException.
 */
using System;
using System.IO;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// A simple implementation of <see cref="FileInfoBase"/> for Scp.
    /// </summary>
    public class ScpFileInfo : FileInfoBase
    {
        ComponentPro.IO.FileSystem _fileSystem;
        string _directoryName;
        /// <summary>
        /// Position of the separator before the name; -1 makes Name return the whole path.
        /// </summary>
        int _nameIndex = -1;
        FileAttributes _attributes;
        /// <summary>
        /// Reset sets this to -1, which Length then reports.
        /// </summary>
        internal long _size;
        DateTime _lastWriteTime;

        public ScpFileInfo(ComponentPro.IO.FileSystem fileSystem, string path, FileAttributes attrs,
            long size, DateTime lastWriteTime)
        {
            _fileSystem = fileSystem;
            // Must come after the _fileSystem assignment, since it reads that object's
            // DirectorySeparators.
            UpdateFullName(path);
            _attributes = attrs;
            _size = size;
            _lastWriteTime = lastWriteTime;
        }

        protected override void Reset()
        {
            // Clearing the attributes drops the Directory bit, so after Reset IsFile is true.
            _attributes = 0;
            _lastWriteTime = DateTime.MinValue;
            _size = -1;
        }

        public override string ToString()
        {
            return Name;
        }

        public override string Name { get { return _nameIndex != -1 ? _directoryName.Substring(_nameIndex + 1) : _directoryName; } }
        public override string SymlinkPath { get { return null; } }
        public override string FullName { get { return _directoryName; } }

        public override void UpdateFullName(string newFullName)
        {
            _directoryName = newFullName;

            // Example with '/' as a separator: "/a/dir/" ends in a separator at index 6, so the
            // loop walks back to index 2 and Name becomes "dir/", keeping the trailing separator.
            _nameIndex = _directoryName.LastIndexOfAny(_fileSystem.DirectorySeparators);
            if (_nameIndex == _directoryName.Length - 1 )
            {   // Path ends with a slash, which may be the DirectorySeparatorChar or not.
                --_nameIndex;
                while (_nameIndex >= 0 && !FileSystemPath.IsDirectorySeparator(_directoryName[_nameIndex], _fileSystem.DirectorySeparators))
                    --_nameIndex;
            }
        }

        public override DateTime CreationTime { get { return DateTime.MinValue; } }
        public override DateTime LastAccessTime { get { return DateTime.MinValue; } }
        public override DateTime LastWriteTime { get { return _lastWriteTime; } }
        public override FileAttributes Attributes { get { return _attributes; } }
        public override long Length { get { return _size; } }

        public override bool IsFile { get { return (_attributes & FileAttributes.Directory) == 0; } }
        public override bool IsDirectory { get { return (_attributes & FileAttributes.Directory) != 0; } }
        public override bool IsSymlink { get { return false; } }

        /// <summary>
        /// The setter casts to Scp, so assigning any other FileSystem type throws
        /// InvalidCastException.
        /// </summary>
        public override ComponentPro.IO.FileSystem FileSystem { get { return _fileSystem; } protected internal set { _fileSystem = (ComponentPro.Net.Scp)value; } }

        protected internal override void ApplyPropertiesFromSync(FileInfoBase source, System.ComponentModel.AsyncOperation asyncOp) { }
        /// <summary>
        /// Returns false without contacting the server, leaving the stored values unchanged.
        /// </summary>
        protected internal override bool RefreshSync(System.ComponentModel.AsyncOperation asyncOp) { return false; }

        public override bool IsSameAs(FileInfoBase info)
        {
            ScpFileInfo fi = info as ScpFileInfo;
            // Equal only for another ScpFileInfo whose full path matches by ordinal,
            // case-sensitive string comparison.
            return fi != null && fi._directoryName == _directoryName;
        }

        public override Stream OpenRead(FileShare share)
        {
            throw new FileSystemNotSupportedException("OpenRead");
        }

        public override Stream OpenWrite(bool overwrite, FileShare share)
        {
            throw new FileSystemNotSupportedException("OpenWrite");
        }
    }
}
