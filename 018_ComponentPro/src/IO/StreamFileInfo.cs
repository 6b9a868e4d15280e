using System;
using System.ComponentModel;
using System.IO;

namespace ComponentPro.IO
{
    /// <summary>
    /// Represents a file whose content is provided by a stream.
    /// </summary>
    public class StreamFileInfo : AbstractFileInfo
    {
        /// <summary>
        /// The stream is kept as given and never disposed by this class.
        /// </summary>
        private Stream _stream;
        private long _length;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamFileInfo"/> class with the given stream.
        /// </summary>
        /// <param name="stream">The stream that provides the file content.</param>
        public StreamFileInfo(Stream stream)
        {
            _stream = stream;
            // Non-seekable streams throw from Length, so the length is recorded as -1 meaning
            // unknown.
            try
            {
                _length = stream.Length;
            }
            catch
            {
                _length = -1;
            }
        }

        /// <summary>
        /// Returns a string that describes the stream file.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Stream File - {0} byte(s)", _length);
        }

        /// <summary>
        /// Gets the stream that provides the file content.
        /// </summary>
        public Stream Stream
        {
            get { return _stream; }
        }

        /// <summary>
        /// Throws unconditionally, like the other write-side members of this type.
        /// </summary>
        internal override void c_EBA(AbstractFileInfo c_FBA, AsyncOperation c_TAA)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the attributes of the file.
        /// </summary>
        public override FileAttributes Attributes
        {
            // Returns the all-clear attribute value, so the item is never seen as read-only or
            // hidden.
            get { return default(FileAttributes); }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public override long CopyTo(AbstractFileInfo destinationFileInfo, bool overwriteIfExists)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public override void Create()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the creation time of the file.
        /// </summary>
        public override DateTime CreationTime
        {
            // The stream carries no timestamps, so all time properties return DateTime.MinValue.
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public override void Delete()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets a value indicating whether the file exists.
        /// </summary>
        public override bool Exists
        {
            // Reports true regardless of the stream's state, so existence checks never skip this
            // source.
            get { return true; }
        }

        /// <summary>
        /// Gets the file system of the file.
        /// </summary>
        public override FileSystem FileSystem
        {
            // No owning file system; the internal setter ignores assignments so that callers
            // setting it do not fail.
            get { return null; }
            internal set { }
        }

        /// <summary>
        /// Gets the full name of the file.
        /// </summary>
        public override string FullName
        {
            // Name, full name and parent are null, so callers building destination paths must not
            // depend on them.
            get { return null; }
        }

        /// <summary>
        /// Gets a value indicating whether the item is a directory.
        /// </summary>
        public override bool IsDirectory
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the item is a file.
        /// </summary>
        public override bool IsFile
        {
            get { return true; }
        }

        /// <summary>
        /// Determines whether the given item is the same as this item.
        /// </summary>
        public override bool IsSameAs(AbstractFileInfo target)
        {
            // Never equal to anything, including itself, so duplicate-item detection never matches
            // a stream file.
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the item is a symbolic link.
        /// </summary>
        public override bool IsSymlink
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the last access time of the file.
        /// </summary>
        public override DateTime LastAccessTime
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Gets the last write time of the file.
        /// </summary>
        public override DateTime LastWriteTime
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Gets the length of the stream, or -1 if it is unknown.
        /// </summary>
        public override long Length
        {
            // May be -1 when the constructor could not read the stream length.
            get { return _length; }
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        public override string Name
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the path the symbolic link points to.
        /// </summary>
        public override string SymlinkPath
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the parent folder of the file.
        /// </summary>
        public override AbstractFileInfo ParentFolder
        {
            get { return null; }
        }

        /// <summary>
        /// Updates the full name of the file.
        /// </summary>
        public override void UpdateFullName(string newFullName)
        {
        }

        /// <summary>
        /// Always reports success without doing anything.
        /// </summary>
        internal override bool c_SAA(AsyncOperation c_TAA)
        {
            return true;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public override Stream OpenRead(FileShare share)
        {
            // The content is reachable only through the Stream property; reading through this
            // method is not supported.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public override Stream OpenWrite(bool overwrite, FileShare share)
        {
            throw new NotSupportedException();
        }
    }
}
