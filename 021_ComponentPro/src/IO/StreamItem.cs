using System;
using System.IO;
using System.ComponentModel;

namespace ComponentPro.IO
{
    /// <summary>
    /// Represents a file created from a stream.
    /// </summary>
    public class StreamItem : FileInfoBase
    {
        FileSystem _fileSystem;
        /// <summary>
        /// Initializes a new instance of the <see cref="StreamItem"/> class.
        /// </summary>
        /// <param name="stream">A stream to be associated with the item.</param>
        /// <param name="fileSystem">A file system instance to use with the item.</param>
        public StreamItem(Stream stream, FileSystem fileSystem)
        {
            // A null stream is allowed. The size then reports -1, which ToString shows as unknown
            // length.
            this._fileSystem = fileSystem;
            m_stream = stream;
            if (stream != null)
            {
                try
                {
                    // Non-seekable streams throw on Length, so the size falls back to -1 instead
                    // of failing the constructor.
                    m_size = stream.Length;
                }
                catch
                {
                    m_size = -1;
                }
            }
            else
            {
                m_size = -1;
            }
        }

        /// <summary>
        /// Resets the values of overridable fields.
        /// </summary>
        protected override void Reset()
        {
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // -1 is the marker for an unknown size, used both for non-seekable streams and for a
            // null stream.
            if (this.m_size == -1)
                return "Stream File - Unknown length";
            else
                return String.Format("Stream File - {0} byte(s)", m_size);
        }

        long m_size;
        Stream m_stream;

        /// <summary>
        /// The internal stream used by the item.
        /// </summary>
        public Stream Stream
        {
            // The item exposes the stream without owning it. Nothing in this class closes or
            // disposes it.
            get { return this.m_stream; }
        }

        /// <summary>
        /// Applies the properties of a different file information.
        /// </summary>
        /// <param name="source">Source file information.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object for managing threads.</param>
        protected internal override void ApplyPropertiesFromSync(FileInfoBase source, AsyncOperation asyncOp)
        {
            throw new NotSupportedException();
        }

        #region Properties
        /// <summary>
        /// Gets the file attributes.
        /// </summary>
        public override FileAttributes Attributes
        {
            // Zero means no attributes, not even Directory, which is consistent with IsFile
            // returning true.
            get { return 0; }
        }

        /// <summary>
        /// Copies the source to a destination; both files must be local files.
        /// </summary>
        /// <param name="destinationFileInfo">Local file info. If the file exists, and exception
        /// GenericFileSystemException will be thrown.</param>
        public override long CopyTo(FileInfoBase destinationFileInfo, bool overwriteIfExists)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Creates a file on the file system that is represented by this instance.
        /// </summary>
        public override void Create()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets the file creation time.
        /// </summary>
        public override DateTime CreationTime
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Deletes the current file.
        /// </summary>
        public override FileSystemTransferStatistics Delete()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets a value indicating if the current file or directory exists.
        /// </summary>
        /// <remarks>
        /// If a change to the file system is done outside this class,
        /// the result of this file cannot be relied and this may cause
        /// unexpected behavior. Use the Refresh method to perform
        /// a refresh of Length and Exists properties. Some file systems
        /// may not support a refresh.
        /// </remarks>
        public override bool Exists
        {
            // Always reported as existing, since the item stands for a stream that was supplied
            // rather than a path that can be looked up.
            get { return true; }
        }

        /// <summary>
        /// Gets the FileSystem object presenting the root paret of this object.
        /// </summary>
        public override FileSystem FileSystem
        {
            get
            {
                return this._fileSystem;
            }
            // The setter does nothing. The file system given to the constructor cannot be changed
            // afterward.
            protected internal set
            {
            }
        }

        /// <summary>
        /// Gets the full file name.
        /// </summary>
        public override string FullName
        {
            // The item has no path. Code that builds paths from FullName or Name must allow for
            // null here.
            get { return null; }
        }

        /// <summary>
        /// Gets a value indicating whether this object points to a directory.
        /// </summary>
        /// <seealso cref="IsFile"/>
        /// <value>True if this object points to a directory.</value>
        public override bool IsDirectory
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether this object points to a file, as opposed
        /// to a directory.
        /// </summary>
        /// <value>True if this is a file object.</value>
        public override bool IsFile
        {
            get { return true; }
        }

        /// <summary>
        /// Returns a <see cref="System.Boolean"/> value indicating whether this instance
        /// refers to a file with the same name or directory with the same name in target location.
        /// </summary>
        /// <param name="target">The target item to test with.</param>
        /// <returns>
        /// <c>true</c> if files or directories refer to the same file or directory;
        /// otherwise, <c>false</c>.
        /// </returns>
        public override bool IsSameAs(FileInfoBase target)
        {
            // Having no path, the item never counts as the same as any other, not even another
            // StreamItem wrapping the same stream.
            return false;
        }
        /// <summary>
        /// Gets a value indicating whether this object points to a symlink.
        /// </summary>
        /// <seealso cref="SymlinkPath"/>
        /// <value>True if this object points to a symlink.</value>
        public override bool IsSymlink
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the time that the file was last accessed.
        /// If the file does not exist, this value is meaningless.
        /// </summary>
        public override DateTime LastAccessTime
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Gets the time that the file was last written.
        /// If the file does not exist, this value is meaningless.
        /// </summary>
        public override DateTime LastWriteTime
        {
            get { return DateTime.MinValue; }
        }

        /// <summary>
        /// Gets the size for this item. For directories, this property returns -1.
        /// If the file does not exist, this value is meaningless.
        /// </summary>
        public override long Length
        {
            get { return this.m_size; }
        }

        /// <summary>
        /// Gets the name of the file. If the file does not exist,
        /// this value is meaningless.
        /// </summary>
        public override string Name
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the symlink path that this item points to.
        /// </summary>
        /// <seealso cref="IsSymlink"/>
        public override string SymlinkPath
        {
            get { return null; }
        }

        public override FileInfoBase ParentFolder
        {
            get { return null; }
        }
        #endregion

        /// <summary>
        /// Updates the full path. Used by some file systems to redirect users to another
        /// directory.
        /// </summary>
        /// <param name="newFullName">New full name.</param>
        public override void UpdateFullName(string newFullName)
        {
        }

        /// <summary>
        /// Refreshes the file properties by querying the file system.
        /// </summary>
        /// <returns></returns>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object for managing asynchronous operation.</param>
        protected internal override bool RefreshSync(AsyncOperation asyncOp)
        {
            // Nothing is refreshed. The size captured in the constructor is kept even if the
            // stream grows later.
            return true;
        }

        /// <summary>
        /// Opens a <see cref="FileStream"/> in read access. To properly calculate transfer
        /// statistics when doing file transfer it is important that the stream object is used for
        /// transferring data, not in a direct fashion -- this is because this property maintains an internal
        /// count of the number of bytes transferred and returns it when a transfer completes. If you choose to use
        /// this Stream to perform a transfer, you should check <see cref="BytesTransferred"/> after the
        /// transfer in order to obtain an accurate byte count.
        /// </summary>
        /// <param name="share">Share options.</param>
        /// <seealso cref="OpenRead"/>
        public override Stream OpenRead(FileShare share)
        {
            // Access goes through the Stream property instead. Opening the item as a file is not
            // supported.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Opens a <see cref="FileStream"/> in write access. To properly calculate transfer
        /// statistics when doing file transfer it is important that the stream object is used for
        /// transferring data, not in a direct fashion -- this is because this property maintains an internal
        /// count of the number of bytes transferred and returns it when a transfer completes. If you choose to use
        /// this Stream to perform a transfer, you should check <see cref="BytesTransferred"/> after the
        /// transfer in order to obtain an accurate byte count.
        /// </summary>
        /// <param name="overwrite"><c>true</c> to overwrite the file if it exists; <c>false</c> to
        /// append to file, if supported.</param>
        /// <param name="share">Share mode for stream.</param>
        public override Stream OpenWrite(bool overwrite, FileShare share)
        {
            throw new NotSupportedException();
        }
    }
}
