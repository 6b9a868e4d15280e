using System;
using System.ComponentModel;
using System.IO;

namespace ComponentPro.IO
{
    /// <summary>
    /// Provies a file info associated with <see cref="ComponentPro.IO.MemoryFileSystem"/>.
    /// </summary>
    public class MemoryFileInfo : FileInfoBase, IDisposable
    {
        /// <summary>
        /// Last path segment of _fullname. UpdateFullName recomputes it each time the full name
        /// changes.
        /// </summary>
        string _name;
        string _fullname;
        internal string _originalPath;
        internal FileAttributes _attributes;
        internal DateTime _modifyDate;
        internal DateTime _accessDate;
        internal DateTime _createDate;
        /// <summary>
        /// -1 marks a record that has never been written to. It is replaced by the stream length
        /// when the last writer closes.
        /// </summary>
        long _size;
        MemoryFileSystem _fileSystem;
        /// <summary>
        /// Backing data. It stays null until something writes to the file or RefreshSync copies it
        /// from the stored entry.
        /// </summary>
        MemoryStream _stream;
        /// <summary>
        /// Set only on clones, pointing at the table entry they were copied from, so that metadata
        /// changes can be pushed back to it.
        /// </summary>
        MemoryFileInfo _cloneOf;
        /// <summary>
        /// Open-stream counters. These drive closeHandler and the reader/writer exclusion checks in
        /// OpenRead.
        /// </summary>
        int _numWriters;
        int _numReaders;

        /// <summary>
        /// Resets the values of overridable fields.
        /// </summary>
        protected override void Reset()
        {
            _attributes = 0;
            _modifyDate = DateTime.MinValue;
            _accessDate = DateTime.MinValue;
            _createDate = DateTime.MinValue;
            this._size = -1;
        }

        /// <summary>
        /// Shallow copy. The clone shares _stream with the original and copies the counters as they
        /// are at this moment. _cloneOf lets closeHandler and ApplyPropertiesFromSync write the
        /// results back to the original.
        /// </summary>
        internal MemoryFileInfo Clone()
        {
            var result = (MemoryFileInfo)this.MemberwiseClone();

            result._cloneOf = this;
            return result;
        }

        #region Constructors
        /// <summary>
        /// Provides a file info for memory file.
        /// </summary>
        /// <param name="path">Path to the file in memory.</param>
        /// <param name="attrs">Attributes to give to the file.</param>
        /// <param name="size">Size of the file in bytes.</param>
        /// <param name="lastWriteTime">Modification time of the file</param>
        public MemoryFileInfo(String path, FileAttributes attrs, long size, DateTime lastWriteTime) : 
            this(MemoryFileSystem.Default, path, attrs, size, lastWriteTime, DateTime.MinValue, DateTime.MinValue)
        {
        }

        /// <summary>
        /// Provides a file info for memory file.
        /// </summary>
        /// <param name="fileSystem">In memory file system used by the file info.</param>
        /// <param name="path">Path to the file in memory.</param>
        /// <param name="attrs">Attributes to give to the file.</param>
        /// <param name="size">Size of the file in bytes.</param>
        /// <param name="lastWriteTime">Modification time of the file</param>
        public MemoryFileInfo(MemoryFileSystem fileSystem, String path, FileAttributes attrs, long size, DateTime lastWriteTime) : 
            this(fileSystem, path, attrs, size, lastWriteTime, DateTime.MinValue, DateTime.MinValue)
        {
        }

        internal MemoryFileInfo(MemoryFileSystem fileSystem, String path, FileAttributes attrs, long size, DateTime lastWriteTime, DateTime lastAccessTime, DateTime creationTime)
        {
            // Called before the other fields are set. At this point _originalPath is still null,
            // so only the name parsing in UpdateFullName runs.
            UpdateFullName(path);
            _fileSystem = fileSystem;
            _attributes = attrs;
            _size = size;
            _modifyDate = lastWriteTime;
            _accessDate = lastAccessTime;
            _createDate = creationTime;
        }
        #endregion
        void IDisposable.Dispose()
        {
            Close();
        }

        #region Properties
        /// <summary>
        /// Gets the item's name, not including any parent path portions.
        /// </summary>
        public override string Name
        {
            get { return _name; }
        }

        public override string SymlinkPath
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the full file name of the item.
        /// </summary>
        public override string FullName
        {
            get { return _fullname; }
        }

        /// <summary>
        /// Gets the user-visible variant of the full file name of the item.
        /// <seealso cref="OriginalPath"/>
        /// </summary>
        public override string OriginalPath
        {
            get
            {
                return _originalPath ?? base.OriginalPath;
            }
        }
        /// <summary>
        /// Updates the full path. Used by some file systems to redirect users to another
        /// directory.
        /// </summary>
        /// <param name="newFullName">New full name.</param>
        public override void UpdateFullName(string newFullName)
        {
            _fullname = newFullName;
            // The name is whatever follows the last separator. For "/a/b.txt" it is "b.txt". A
            // path with no separator is used whole.
            int pos = _fullname.LastIndexOfAny(FileSystemPath.DefaultDirectorySeparators);
            _name = pos != -1 ? newFullName.Substring(pos + 1) : _fullname;

            if (_originalPath != null)
            {
                int pos2 = _originalPath.LastIndexOfAny(FileSystemPath.DefaultDirectorySeparators);
                if (pos2 == -1) // nothing we can use to split, just use entire path
                {
                    _originalPath = newFullName;
                }
                else
                {
                    // Keeps the display directory and replaces only its last segment. With
                    // original "C:/x/old" and new "/m/new", the result is "C:/x/new".
                    _originalPath = _originalPath.Substring(0, pos2 + 1) + newFullName.Substring(pos + 1);
                }
            }
        }

        /// <summary>
        /// Gets the time that the file was last accessed.
        /// If the file does not exist, this value is meaningless.
        /// </summary>
        public override DateTime LastAccessTime
        {
            get { return _accessDate; }
        }

        /// <summary>
        /// Gets the time that the file was last written.
        /// If the file does not exist, this value is meaningless.
        /// </summary>
        public override DateTime LastWriteTime
        {
            get { return _modifyDate; }
        }

        /// <summary>
        /// Gets the time that the file was created.
        /// If the file does not exist, this value is meaningless.
        /// </summary>
        public override DateTime CreationTime
        {
            get { return _createDate; }
        }

        /// <summary>
        /// Gets the size for this item. For directories, this property returns -1.
        /// If the file does not exist, this value is meaningless.
        /// </summary>
        public override long Length
        {
            get { return _size; }
        }
        /// <summary>
        /// Gets a value indicating whether this object points to a file, as opposed
        /// to a directory.
        /// </summary>
        /// <value>True if this is a file object.</value>
        public override bool IsFile
        {
            get { return (_attributes & FileAttributes.Directory) == 0; }
        }

        /// <summary>
        /// Gets a value indicating whether this object points to a directory.
        /// </summary>
        /// <seealso cref="IsFile"/>
        /// <value>True if this object points to a directory.</value>
        public override bool IsDirectory
        {
            get { return (_attributes & FileAttributes.Directory) != 0; }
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
        /// Gets the file attributes.
        /// </summary>
        public override FileAttributes Attributes
        {
            get { return _attributes; }
        }
        /// <summary>
        /// Gets the FileSystem object presenting the root paret of this object.
        /// </summary>
        public override FileSystem FileSystem
        {
            get { return _fileSystem; }
            protected internal set
            {
                _fileSystem = (MemoryFileSystem)value;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion
        /// <summary>
        /// Applies the properties of a different file information.
        /// </summary>
        /// <param name="source">Source file information.</param>
        /// <param name="asyncOp">An <see cref="AsyncOperation"/> object for managing threads.</param>
        protected internal override void ApplyPropertiesFromSync(FileInfoBase source, AsyncOperation asyncOp)
        {
            // Times are shifted by the clock offset between the two file systems. MinValue is read
            // as "unknown" and leaves the local value as it was.
            TimeSpan diff = FileSystem.CalculateTimeDiff(source.FileSystem, _fileSystem);

            if (source.LastAccessTime != DateTime.MinValue)
                _accessDate = source.LastAccessTime + diff;
            if (source.LastWriteTime != DateTime.MinValue)
                _modifyDate = source.LastWriteTime + diff;
            if (source.CreationTime != DateTime.MinValue)
                _createDate = source.CreationTime + diff;
            // Zero attributes from the source are skipped, so a source that reports none does not
            // clear the Directory flag.
            if (source.Attributes != 0)
                _attributes = source.Attributes;

            // If we have a Clone() of this memory file info - update memory stream in source item.
            if (this._cloneOf != null)
            {
                this._cloneOf._accessDate = this._accessDate;
                this._cloneOf._modifyDate = this._modifyDate;
                this._cloneOf._createDate = this._createDate;
                this._cloneOf._attributes = this._attributes;
            }
        }

        #region Stream handling

        /// <summary>
        /// One handler serves both stream kinds. Because readers and writers never coexist, a
        /// positive reader count means a reader is closing. Otherwise a writer is closing.
        /// </summary>
        void closeHandler(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            if (_numReaders > 0)
            {
                _numReaders--;
                if (_numReaders <= 0)
                    _accessDate = now;
                return;
            }

            _numWriters--;
            if (_numWriters <= 0)
            {
                _accessDate = now;
                _modifyDate = now;
                // The length is committed only when the last writer closes. Until then Length
                // keeps its old value.
                _size = _stream.Length;
                // If we have a Clone() of this memory file info - update memory stream in source item.
                if (this._cloneOf != null)
                {
                    this._cloneOf._accessDate = this._accessDate;
                    this._cloneOf._modifyDate = this._modifyDate;
                    this._cloneOf._size = this._stream.Length;
                }
            }
        }

#pragma warning disable 1591
        public override Stream OpenRead(FileShare share)
        {
            // Exists comes from the base class. The check runs before the counters are tested, so
            // a missing file reports "not found" rather than a sharing error.
            if (!Exists)
                throw new FileSystemItemNotFoundException(this);

            // The counters are per instance, so these checks only hold across callers that share
            // this object, or a clone that was made while the streams were open.
            if (_numWriters > 0)
                throw new InvalidOperationException("Cannot read and write from a MemoryFileInfo.");
            if (_numReaders > 0)
                throw new InvalidOperationException("Cannot open a MemoryFileInfo for reading more than once at a time.");

            if (_stream == null)
                RefreshSync(null);
            MemoryStream source = _stream ?? new MemoryStream();

            // Every reader starts from offset 0 because the underlying MemoryStream is shared and
            // its position is left wherever the last user stopped.
            source.Seek(0, SeekOrigin.Begin);
            // The wrapper allows reads only. Closing it raises Closing, which lowers the reader
            // count and updates the access time.
            var mms = new MemoryFileInfoStream(source, true, false);
            _numReaders++;
            mms.Closing += new EventHandler(closeHandler);
            return mms;
        }
        #endregion

        /// <summary>
        /// Refreshes the file properties by querying the file system.
        /// </summary>
        protected internal override bool RefreshSync(AsyncOperation asyncOp)
        {
            // GetItemInfo returns a clone of the entry, so the shared stream and the entry's open
            // counters are copied from that snapshot.
            var tFile = (MemoryFileInfo)this.FileSystem.GetItemInfo(this.FullName);

            // A missing entry leaves every field unchanged and reports false.
            if (tFile == null)
                return false;

            _attributes = tFile._attributes;
            _createDate = tFile._createDate;
            UpdateFullName(tFile._fullname);
            _accessDate = tFile._accessDate;
            _modifyDate = tFile._modifyDate;
            _stream = tFile._stream;
            _numReaders = tFile._numReaders;
            _size = tFile._size;
            _numWriters = tFile._numWriters;
            _cloneOf = tFile._cloneOf;

            return true;
        }

        /// <summary>
        /// Returns a value indicating whether this instance
        /// refers to a file with the same name or directory with the same name in target location.
        /// </summary>
        /// <param name="info">The target item to test with.</param>
        /// <returns>
        /// <c>true</c> if files or directories refer to the same file or directory;
        /// otherwise, <c>false</c>.
        /// </returns>
        public override bool IsSameAs(FileInfoBase info)
        {
            var ti = info as MemoryFileInfo;
            // The two items must come from the same file system instance and have equal full
            // names. The comparison is ordinal and case-sensitive.
            return ti != null ? ((object)this._fileSystem == (object)ti.FileSystem && ti.FullName == this.FullName) : false;
        }

        /// <summary>
        /// Wrapper over the shared MemoryStream. It restricts reading or writing per instance and
        /// reports the close, so the owner can update its counters and times.
        /// </summary>
        class MemoryFileInfoStream : Stream
        {
            Stream m_stream;
            bool m_closed;
            bool m_canRead;
            bool m_canWrite;

            #region Events
            EventHandler m_closing;

            /// <summary>
            /// Event that is raised when closing stream
            /// </summary>
            public event EventHandler Closing
            {
                // Lock-free subscribe. The combined delegate is retried with CompareExchange until
                // no other thread has swapped m_closing in between.
                add
                {
                    EventHandler prevHandler;
                    EventHandler currHandler = m_closing;
                    do
                    {
                        prevHandler = currHandler;
                        EventHandler newHandler = (EventHandler)Delegate.Combine(prevHandler, value);
                        currHandler = System.Threading.Interlocked.CompareExchange(ref m_closing, newHandler, prevHandler);
                    }
                    while ((object)currHandler != (object)prevHandler);
                }
                remove
                {
                    EventHandler prevHandler;
                    EventHandler currHandler = m_closing;
                    do
                    {
                        prevHandler = currHandler;
                        EventHandler newHandler = (EventHandler)Delegate.Remove(prevHandler, value);
                        currHandler = System.Threading.Interlocked.CompareExchange(ref m_closing, newHandler, prevHandler);
                    }
                    while ((object)currHandler != (object)prevHandler);
                }
            }
            #endregion

            public MemoryFileInfoStream(Stream m_stream, bool canRead, bool canWrite)
            {
                this.m_stream = m_stream;
                this.m_canRead = canRead;
                this.m_canWrite = canWrite;
            }

            void EnsureNotClosed()
            {
                if (m_closed)
                    throw new ObjectDisposedException("MemoryFileInfo", "Cannot access a stream once it has been closed.");
            }

            protected override void Dispose(bool disposing)
            {
                // Closing is raised once and only on an explicit Dispose. The finalizer path skips
                // it, so a stream that is never disposed leaves the owner's reader or writer count
                // raised.
                if (!m_closed)
                {
                    if (disposing && m_closing != null)
                        m_closing(this, new EventArgs());

                    // Only the reference is dropped. The MemoryStream is not disposed because it
                    // holds the file's data and other streams still use it.
                    m_stream = null;
                    m_closed = true;
                }
            }

            ~MemoryFileInfoStream()
            {
                Dispose(false);
            }

            public override void Flush()
            {
                EnsureNotClosed();
                m_stream.Flush();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                EnsureNotClosed();
                if (!m_canRead)
                    throw new NotSupportedException("This transient stream does not permit reading.");
                return m_stream.Read(buffer, offset, count);
            }

            public override int ReadByte()
            {
                EnsureNotClosed();
                if (!m_canRead)
                    throw new NotSupportedException("This transient stream does not permit reading.");
                return m_stream.ReadByte();
            }

            /// <summary>
            /// Seeking works on the shared MemoryStream and moves its position for every wrapper
            /// that uses it.
            /// </summary>
            public override long Seek(long offset, SeekOrigin origin)
            {
                EnsureNotClosed();
                return m_stream.Seek(offset, origin);
            }

            public override void SetLength(long value)
            {
                EnsureNotClosed();
                m_stream.SetLength(value);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                EnsureNotClosed();
                if (!m_canWrite)
                    throw new NotSupportedException("This transient stream does not permit writing.");
                m_stream.Write(buffer, offset, count);
            }

            public override void WriteByte(byte value)
            {
                EnsureNotClosed();
                if (!m_canWrite)
                    throw new NotSupportedException("This transient stream does not permit writing.");
                m_stream.WriteByte(value);
            }

            public override bool CanSeek
            {
                // Reports false after close instead of throwing, as Stream's capability properties
                // usually do.
                get { return !m_closed && m_stream.CanSeek; }
            }

            public override bool CanRead
            {
                get { return !m_closed && m_canRead; }
            }

            public override bool CanWrite
            {
                get { return !m_closed && m_canWrite; }
            }

            public override long Length
            {
                get
                {
                    EnsureNotClosed();
                    return m_stream.Length;
                }
            }

            public override long Position
            {
                get
                {
                    EnsureNotClosed();
                    return m_stream.Position;
                }
                set
                {
                    EnsureNotClosed();
                    m_stream.Position = value;
                }
            }
        }

#pragma warning restore 1591
    }
}
