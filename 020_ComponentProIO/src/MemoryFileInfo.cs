/*
 * Two file entries are defined here. StreamItem presents a caller's Stream as a file: it reports a
 * fixed set of values and refuses the operations that would change or open it. MemoryFileInfo is
 * the entry type of the in-memory file system, and its bytes live in a MemoryStream. The file
 * system hands out copies made by DupNoRef, and each copy's _fileRef points back at the entry it
 * came from, so contents, times and attributes can be pushed back to that entry. OpenRead and
 * OpenWrite wrap the contents in a private TransientStream. Disposing that stream raises Closing,
 * which releases the stored entry's read or write counter and stamps new times.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace ComponentPro.IO
{
    /// <summary>
    /// The file info implementation for a stream.
    /// </summary>
    public class StreamItem : FileInfoBase
    {
        /// <summary>
        /// The FileSystem getter returns this value, and the setter ignores what it is given, so it
        /// stays whatever the constructor received.
        /// </summary>
        private FileSystem _fs;
        private Stream _stream;
        /// <summary>
        /// The stream's length is read only once, here. It is -1 when the stream is null or reading
        /// Length throws, as it does on a non-seekable stream. A stream that grows later is not
        /// re-measured, because RefreshSync does nothing.
        /// </summary>
        private long _length;

        /// <summary>
        /// Constructs an instance containing file information for a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="fileSystem">The special virtual file system.</param>
        public StreamItem( Stream stream, FileSystem fileSystem )
        {
            _fs = fileSystem;
            _stream = stream;
            if( stream != null )
            {
                // The catch takes any exception, so a failing Length getter never stops
                // construction; it only makes the length unknown.
                try
                {
                    _length = stream.Length;
                }
                catch
                {
                    _length = -1;
                }
            }
            else
            {
                _length = -1;
            }
        }

        /// <inheritdoc/>
        protected override void Reset()
        {
            // Do nothing.
        }
        
        /// <inheritdoc/>
        public override string ToString()
        {
            // -1 is the "unknown" value the constructor sets for a null or non-seekable stream.
            if( _length == -1 )
            {
                return "Stream File - Unknown length";
            }

            return string.Format( "Stream File - {0} byte(s)", _length );
        }

        /// <summary>
        /// Gets the source stream that was passed in.
        /// </summary>
        public Stream Stream
        {
            get
            {
                return _stream;
            }
        }

        #region FileInfoBase Members

        /// <inheritdoc/>
        protected internal override void ApplyPropertiesFromSync( FileInfoBase source, AsyncOperation asyncOp )
        {
            // Applying synced properties is not supported, because this item only reports fixed
            // values and has no fields to copy into.
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public override FileAttributes Attributes
        {
            get
            {
                // Zero attributes carry no Directory flag. MemoryFileInfo.ApplyPropertiesFromSync
                // skips a source whose attributes are 0, so copying from a StreamItem leaves the
                // target's attributes as they were.
                return (FileAttributes)0;
            }
        }

        /// <inheritdoc/>
        public override long CopyTo( FileInfoBase destinationFileInfo, bool overwriteIfExists )
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public override void Create()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public override DateTime CreationTime
        {
            get
            {
                // DateTime.MinValue stands for "no time" here, as it does for MemoryFileInfo.
                // ApplyPropertiesFromSync ignores source times equal to MinValue, so none of this
                // item's times are ever applied to a target.
                return DateTime.MinValue;
            }
        }

        /// <inheritdoc/>
        public override FileSystemTransferStatistics Delete()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public override bool Exists
        {
            get
            {
                // This reports true even when the wrapped stream is null.
                return true;
            }
        }

        /// <inheritdoc/>
        public override FileSystem FileSystem
        {
            get
            {
                return _fs;
            }
            protected internal set
            {

            }
        }

        /// <inheritdoc/>
        public override string FullName
        {
            get
            {
                // There is no path, so FullName and Name are both null; callers that build paths
                // from them must handle null.
                return null;
            }
        }

        /// <inheritdoc/>
        public override bool IsDirectory
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc/>
        public override bool IsFile
        {
            get
            {
                return true;
            }
        }

        /// <inheritdoc/>
        public override bool IsSameAs( FileInfoBase target )
        {
            // This returns false for every target, including this same instance.
            return false;
        }

        /// <inheritdoc/>
        public override bool IsSymlink
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc/>
        public override DateTime LastAccessTime
        {
            get
            {
                return DateTime.MinValue;
            }
        }

        /// <inheritdoc/>
        public override DateTime LastWriteTime
        {
            get
            {
                return DateTime.MinValue;
            }
        }

        /// <inheritdoc/>
        public override long Length
        {
            get
            {
                // May be -1 (unknown), as set by the constructor.
                return _length;
            }
        }

        /// <inheritdoc/>
        public override string Name
        {
            get
            {
                return null;
            }
        }

        /// <inheritdoc/>
        public override string SymlinkPath
        {
            get
            {
                return null;
            }
        }

        /// <inheritdoc/>
        public override FileInfoBase ParentFolder
        {
            get
            {
                return null;
            }
        }

        /// <inheritdoc/>
        public override void UpdateFullName( string newFullName )
        {
            // Nothing to do.
        }

        /// <inheritdoc/>
        protected internal override bool RefreshSync( AsyncOperation asyncOp )
        {
            // This reports success without re-reading anything, so Length keeps its
            // construction-time value.
            return true;
        }

        /// <inheritdoc/>
        public override Stream OpenRead( FileShare share )
        {
            // The wrapped stream is reachable only through the Stream property. Opening through
            // the FileInfoBase API throws for both reading and writing.
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public override Stream OpenWrite( bool overwrite, FileShare share )
        {
            throw new NotSupportedException();
        }
        #endregion
    }

    /// <summary>
    /// The file info implementation for <see cref="MemoryFileSystem"/>.
    /// </summary>
    public class MemoryFileInfo : FileInfoBase, IDisposable
    {
        #region Fields
        /// <summary>
        /// _name is the text after the last separator in _fullName. Only UpdateFullName sets these
        /// two, which keeps them consistent.
        /// </summary>
        private string _name;
        private string _fullName;
        /// <summary>
        /// This holds the caller's spelling of the path. When it is null, OriginalPath falls back
        /// to the base value. UpdateFullName keeps its directory part and swaps only the last
        /// segment.
        /// </summary>
        internal string _originalPath;
        /// <summary>
        /// The Directory flag in _attrs alone decides IsFile and IsDirectory. MemoryFileSystem
        /// writes these internal fields directly, for example _modifiedTime in
        /// SetLastWriteTimeSync.
        /// </summary>
        internal FileAttributes _attrs;
        internal DateTime _modifiedTime;
        internal DateTime _accessTime;
        internal DateTime _createTime;
        /// <summary>
        /// -1 means the length is unknown; Reset, Close and CreateFileInfo all use that value.
        /// </summary>
        private long _length;

        private MemoryFileSystem _fs;
        /// <summary>
        /// The file's bytes are created lazily by OpenRead or OpenWrite. A copy shares this
        /// MemoryStream object with its stored entry, so a write through either one is seen by
        /// both.
        /// </summary>
        private MemoryStream _contents;

        /// <summary>
        /// This is null on an entry held in the file system's table. On a copy made by DupNoRef it
        /// points at the entry copied from, and it receives content, time, attribute and length
        /// updates from the copy.
        /// </summary>
        private MemoryFileInfo _fileRef;

        /// <summary>
        /// These count the open write and read TransientStreams. The open checks and the closing
        /// handler use the StoredEntry's counters, not the copy's own.
        /// </summary>
        private int _writeRef;
        private int _readRef;
         
        #endregion

        /// <summary>
        /// MemberwiseClone gives a shallow copy. The copy has its own value fields but the same
        /// _contents object and strings. Setting _fileRef to the source makes the source this
        /// copy's StoredEntry.
        /// </summary>
        internal MemoryFileInfo DupNoRef()
        {
            MemoryFileInfo dup = (MemoryFileInfo)MemberwiseClone();
            // Very important so that refreshing doesn't cause locking issues.
            dup._fileRef = this;
            return dup;
        }

        /// <inheritdoc/>
        protected override void Reset()
        {
            // Only metadata is cleared. The name, the contents and the open counters are left as
            // they are.
            _attrs = 0;
            _modifiedTime = DateTime.MinValue;
            _accessTime = DateTime.MinValue;
            _createTime = DateTime.MinValue;
            _length = -1;
        }
        
        ///<inheritdoc/>
        public MemoryFileInfo( string path, FileAttributes attrs, long size, DateTime lastWriteTime ) :
            this( MemoryFileSystem.Default, path, attrs, size, lastWriteTime, DateTime.MinValue, DateTime.MinValue )
        {
        }

        /// <summary>
        /// Constructs an instance of the <see cref="MemoryFileInfo"/> class.
        /// </summary>
        /// <param name="fileSystem">The file system in which to create the file.</param>
        /// <param name="path">The path.</param>
        /// <param name="attrs">The attributes.</param>
        /// <param name="size">The size.</param>
        /// <param name="lastWriteTime">The last modified time.</param>
        public MemoryFileInfo( MemoryFileSystem fileSystem, string path, FileAttributes attrs, long size, DateTime lastWriteTime ) :
            this( fileSystem, path, attrs, size, lastWriteTime, DateTime.MinValue, DateTime.MinValue )
        {
        }

        /// <summary>
        /// Internal constructor that allows all date and time info to be passed in.
        /// </summary>
        internal MemoryFileInfo( MemoryFileSystem fileSystem, string path, FileAttributes attrs, long size, DateTime lastWriteTime, DateTime accessTime, DateTime createTime )
        {
            // This runs while _originalPath is still null, so it only sets _fullName and _name. A
            // null path throws here, at LastIndexOfAny.
            UpdateFullName( path );

            _fs = fileSystem;
            _attrs = attrs;
            _length = size;
            _modifiedTime = lastWriteTime;
            _accessTime = accessTime;
            _createTime = createTime;
        }

        #region IDisposable Members

        /// <summary>
        /// Disposing simply closes the entry, so a using block over a MemoryFileInfo ends in Close.
        /// </summary>
        void IDisposable.Dispose()
        {
           Close();
        }

        #endregion

        /// <summary>
        /// Closes this instance.
        /// </summary>
        /// <remarks>
        /// After calling this method, subsequent operations (such as writes) may cause
        /// object-disposed exceptions to be thrown.
        /// </remarks>
        public void Close()
        {
            // Only an entry with no _fileRef truncates and closes the MemoryStream. A copy leaves
            // it alone, because the stored entry and other copies still use that same object.
            if( _contents != null && _fileRef == null )
            {
                // The length is set to zero before closing, so the bytes are dropped. After Close,
                // any TransientStream still wrapping this MemoryStream fails on its next read or
                // write.
                _contents.SetLength( 0 );
                _contents.Close();
                _contents = null;
            }

            // Metadata is cleared on copies and stored entries alike. Afterwards Length is -1 and
            // IsFile is true, since the attributes are 0.
            _accessTime = DateTime.MinValue;
            _modifiedTime = DateTime.MinValue;
            _createTime = DateTime.MinValue;
            _attrs = (FileAttributes)0;
            _length = -1;
        }

        #region FileInfoBase Members

        /// <inheritdoc/>
        public override string Name
        {
            get
            {
                return _name;
            }
        }

        /// <inheritdoc/>
        public override string SymlinkPath
        {
            get
            {
                return null;
            }
        }

        /// <inheritdoc/>
        public override string FullName
        {
            get
            {
                return _fullName;
            }
        }

        /// <inheritdoc/>
        public override string OriginalPath
        {
            get
            {
                // The ?? falls back to the base property whenever no original path was recorded,
                // as for entries returned by GetItemInfoSync.
                return _originalPath ?? base.OriginalPath;
            }
        }

        /// <inheritdoc/>
        public override void UpdateFullName( string newFullName )
        {
            _fullName = newFullName;
            // Example: for "/docs/a.txt" lastDelimiter is 5 and _name becomes "a.txt". For "a.txt"
            // the result is -1 and the whole string becomes the name.
            int lastDelimiter = _fullName.LastIndexOfAny( FileSystemPath.DefaultDirectorySeparators );
            _name = lastDelimiter != -1 ? newFullName.Substring( lastDelimiter + 1 ) : _fullName;

            // Only an entry that was given an original path has it kept in step. CreateFileInfo
            // and ListDirectorySync set one; GetItemInfoSync clears it.
            if( _originalPath != null )
            {
                int orgLastDelim = _originalPath.LastIndexOfAny( FileSystemPath.DefaultDirectorySeparators );
                if( orgLastDelim == -1 )
                {
                    // An original path with no separator is replaced by the entire new full name,
                    // not just the last segment.
                    _originalPath = newFullName;
                }
                else
                {
                    // Example, with '/' among the separators: _originalPath "/Docs/Old.TXT" and
                    // newFullName "/docs/new.txt" give "/Docs/" + "new.txt" = "/Docs/new.txt".
                    _originalPath = _originalPath.Substring( 0, orgLastDelim + 1 ) + newFullName.Substring( lastDelimiter + 1 );
                }
            }
        }

        /// <inheritdoc/>
        public override DateTime LastAccessTime
        {
            get
            {
                return _accessTime;
            }
        }

        /// <inheritdoc/>
        public override DateTime LastWriteTime
        {
            get
            {
                return _modifiedTime;
            }
        }

        /// <inheritdoc/>
        public override DateTime CreationTime
        {
            get
            {
                return _createTime;
            }
        }

        /// <inheritdoc/>
        public override long Length
        {
            get
            {
                return _length;
            }
        }

        /// <inheritdoc/>
        public override bool IsFile
        {
            get
            {
                // This tests only the Directory bit, so an entry with attributes 0, as after Close
                // or Reset, counts as a file.
                return ( _attrs & FileAttributes.Directory ) == 0;
            }
        }

        /// <inheritdoc/>
        public override bool IsDirectory
        {
            get
            {
                return ( _attrs & FileAttributes.Directory ) != 0;
            }
        }

        /// <inheritdoc/>
        public override bool IsSymlink
        {
            get
            {
                return false;
            }
        }

        /// <inheritdoc/>
        public override FileAttributes Attributes
        {
            get
            {
                return _attrs;
            }
        }

        /// <inheritdoc/>
        public override FileSystem FileSystem
        {
            get
            {
                return _fs;
            }
            protected internal set
            {
                // The cast throws InvalidCastException if a non-memory file system is assigned.
                _fs = (MemoryFileSystem)value;
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            // Just to ensure that it is always the same.
            return Name;
        }

        /// <inheritdoc/>
        protected internal override void ApplyPropertiesFromSync( FileInfoBase source, AsyncOperation asyncOp )
        {
            // Adjust date/time when invoking between different time zones.
            TimeSpan ts = FileSystem.CalculateTimeDiff( source.FileSystem, _fs );
            // A source time equal to MinValue means "unknown" and keeps this entry's value. Other
            // times are shifted by ts; for example, 10:00 with ts of +2 hours is stored as 12:00.
            if( source.LastAccessTime != DateTime.MinValue )
            {
                _accessTime = source.LastAccessTime + ts;
            }
            if( source.LastWriteTime != DateTime.MinValue )
            {
                _modifiedTime = source.LastWriteTime + ts;
            }
            if( source.CreationTime != DateTime.MinValue )
            {
                _createTime = source.CreationTime + ts;
            }
            // Non-zero source attributes replace this entry's attributes wholesale rather than
            // being merged with them.
            if( source.Attributes != 0 )
            {
                _attrs = source.Attributes;
            }

            // A copy pushes the new times and attributes to its stored entry so later lookups see
            // them. Length and contents are not pushed here.
            if(_fileRef != null)
            {
                _fileRef._accessTime = _accessTime;
                _fileRef._modifiedTime = _modifiedTime;
                _fileRef._createTime = _createTime;
                _fileRef._attrs = _attrs;
            }
        }
        #endregion
        #region Streams

        /// <summary>
        /// This wrapper fixes at construction whether reading or writing is allowed. Disposing it
        /// drops only its reference and never closes the inner MemoryStream, so the file's contents
        /// survive the stream.
        /// </summary>
        private class TransientStream : Stream
        {
            private Stream _s;
            // - This bool is set when this instance's "Dispose" method is called.
            private bool _disposed;

            // Close event
            private EventHandler _closing;

            #region Read-Only Properties (Select Methods Implemented)
            public override bool CanSeek
            {
                get
                {
                    // While open, seeking ability follows the inner stream. After disposal every
                    // capability reports false, and members that touch _s throw
                    // ObjectDisposedException.
                    return _disposed ? false : _s.CanSeek;
                }
            }

            public override bool CanRead
            {
                get
                {
                    return _disposed ? false : _canRead;
                }
            }

            public override bool CanWrite
            {
                get
                {
                    return _disposed ? false : _canWrite;
                }
            }

            public override long Length
            {
                get
                {
                    // The closed check must come first, because _s is null after Dispose.
                    ThrowIfClosed();
                    return _s.Length;
                }
            }
            #endregion

            #region Public EventHandler Properties
            public override long Position
            {
                get
                {
                    ThrowIfClosed();
                    return _s.Position;
                }
                set
                {
                    ThrowIfClosed();
                    _s.Position = value;
                }
            }

            /// <summary>
            /// Handlers are added and removed without a lock. Each pass reads the delegate, builds
            /// the combined or reduced one, and swaps it in only if no other thread changed
            /// _closing in between.
            /// </summary>
            internal event EventHandler Closing
            {
                add
                {
                    EventHandler prev = _closing;
                    EventHandler cur;
                    do
                    {
                        cur = prev;
                        EventHandler next = (EventHandler)Delegate.Combine( cur, value );
                        // CompareExchange returns the value it found. When that equals cur the
                        // swap took effect and the loop ends; otherwise it retries with the newer
                        // delegate.
                        prev = Interlocked.CompareExchange( ref _closing, next, cur );
                    }
                    while( prev != cur );
                }

                remove
                {
                    EventHandler prev = _closing;
                    EventHandler cur;
                    do
                    {
                        cur = prev;
                        EventHandler next = (EventHandler)Delegate.Remove( cur, value );
                        prev = Interlocked.CompareExchange( ref _closing, next, cur );
                    }
                    while( prev != cur );
                }
            }
            #endregion

            #region Choices On Reading and Writing
            private bool _canRead;
            private bool _canWrite;
            #endregion

            /// <summary>
            /// The inner stream belongs to the MemoryFileInfo, not to this wrapper.
            /// </summary>
            public TransientStream( Stream stream, bool canRead, bool canWrite )
            {
                _s = stream;
                _canRead = canRead;
                _canWrite = canWrite;
            }

            private void ThrowIfClosed()
            {
                if( _disposed )
                {
                    throw new ObjectDisposedException( "MemoryFileInfo", "Cannot access a stream once it has been closed." );
                }
            }


            /// <inheritdoc/>
            protected override void Dispose( bool disposing )
            {
                // This guard makes Dispose run its body once, so Closing, whose handler decrements
                // a counter, fires at most once per stream.
                if( !_disposed )
                {
                    // When running from the finalizer (disposing is false) no event is raised.
                    // Only an explicit Dispose releases the file's read or write counter and
                    // updates its times.
                    if( disposing && _closing != null )
                    {
                        _closing( this, new EventArgs() );
                    }

                    // Dropping the reference, without closing the inner stream, leaves the
                    // MemoryStream open for its owner.
                    _s = null;
                    _disposed = true;
                }
            }

            ~TransientStream()
            {
                Dispose( false );
            }

            #region Implemented Base Methods
            public override void Flush()
            {
                ThrowIfClosed();
                _s.Flush();
            }

            /// <inheritdoc/>
            public override int Read( byte[] buffer, int offset, int count )
            {
                ThrowIfClosed();

                // The read or write permission is checked on each call, after the closed check, so
                // a disposed stream reports ObjectDisposedException rather than
                // NotSupportedException.
                if( !_canRead )
                {
                    throw new NotSupportedException( "This transient stream does not permit reading." );

                }

                return _s.Read( buffer, offset, count );
            }

            /// <inheritdoc/>
            public override int ReadByte()
            {
                ThrowIfClosed();

                if( !_canRead )
                {
                    throw new NotSupportedException( "This transient stream does not permit reading." );

                }

                return _s.ReadByte();
            }

            /// <summary>
            /// Seeking is forwarded in both modes. GetStreamForReading and GetStreamForWriting rely
            /// on this to move to a resume offset.
            /// </summary>
            public override long Seek( long offset, SeekOrigin origin )
            {
                ThrowIfClosed();
                return _s.Seek( offset, origin );
            }

            public override void SetLength( long value )
            {
                ThrowIfClosed();
                _s.SetLength( value );
            }

            /// <inheritdoc/>
            public override void Write( byte[] buffer, int offset, int count )
            {
                ThrowIfClosed();

                if( !_canWrite )
                {
                    throw new NotSupportedException( "This transient stream does not permit writing." );
                }

                _s.Write( buffer, offset, count );
            }

            /// <inheritdoc/>
            public override void WriteByte( byte value )
            {
                ThrowIfClosed();

                if( !_canWrite )
                {
                    throw new NotSupportedException( "This transient stream does not permit writing." );

                }

                _s.WriteByte( value );
            }
            #endregion


        }

        #endregion

        #region Sync File Methods

        /// <summary>
        /// This runs on the instance that opened the stream, which may be a copy. The counters
        /// being released are the StoredEntry's.
        /// </summary>
        private void TransientStreamClosing( object sender, EventArgs e )
        {
            // Update access time!
            DateTime now = DateTime.Now;

            // For read it's the read time...
            MemoryFileInfo owner = StoredEntry;
            // The read counter is checked first. The open checks never allow reads and writes at
            // the same time, so a positive read counter means a read stream is closing.
            if( owner._readRef > 0 )
            {
                owner._readRef--;
                if( owner._readRef <= 0 )
                {
                    // Closing a read stream stamps the access time on this instance only; _fileRef
                    // is not updated.
                    _accessTime = now;
                }
            }
            // For write...
            else
            {
                // Closing a write stream updates access time, modification time and length once
                // the write counter reaches zero.
                owner._writeRef--;
                if( owner._writeRef <= 0 )
                {
                    _accessTime = now;
                    _modifiedTime = now;

                    // Update the length...
                    _length = _contents.Length;
                    // The stored entry takes its length from the shared MemoryStream. For example,
                    // writing 10 bytes to an empty file makes a later lookup report Length 10.
                    if( _fileRef != null )
                    {
                        _fileRef._accessTime = _accessTime;
                        _fileRef._modifiedTime = _modifiedTime;
                        _fileRef._length = _contents.Length;
                    }
                }
            }
        }

        /// <summary>
        /// The stored entry that this copy refers to, or this object itself: its counters allow one stream at a time
        /// across every copy of the file.
        /// </summary>
        private MemoryFileInfo StoredEntry
        {
            get { return _fileRef ?? this; }
        }

        /// <summary>
        /// Gives a file with no contents yet an empty stream, shared with the stored entry.
        /// </summary>
        private void NewSharedContents()
        {
            _contents = new MemoryStream();
            if( _fileRef != null )
            {
                // The stored entry receives the same MemoryStream object, so bytes written through
                // this copy are kept when the copy is discarded.
                _fileRef._contents = _contents;
            }
        }

        /// <inheritdoc/>
        public override Stream OpenRead( FileShare share )
        {
            // Exists is defined outside this file. For a copy, the stored entry's counters are
            // checked, which is what blocks a second stream on the same file.
            if( !Exists )
            {
                throw new FileSystemItemNotFoundException( this );
            }

            // Both counters belong to the stored entry, so an open stream on any copy linked to
            // that entry also blocks this open.
            if( StoredEntry._writeRef > 0 )
            {
                throw new InvalidOperationException( "Cannot read and write from a MemoryFileInfo." );
            }

            if( StoredEntry._readRef > 0 )
            {
                throw new InvalidOperationException( "Cannot open a MemoryFileInfo for reading more than once at a time." );
            }

            // An entry obtained without contents first refreshes from the file system, which may
            // supply the stored entry's MemoryStream.
            if( _contents == null )
            {
                // If refreshing still leaves no contents, the file has never been written. An
                // empty stream is then created, so reading it yields zero bytes.
                RefreshSync( null );
                if( _contents == null )
                {
                    NewSharedContents();
                }
            }

            // The shared stream is rewound so every read starts at byte 0, whatever position an
            // earlier stream left.
            _contents.Seek( 0, SeekOrigin.Begin );
            TransientStream stream = new TransientStream( _contents, true, false );
            // The counter rises before the stream is returned and falls only when the stream is
            // disposed and Closing fires.
            StoredEntry._readRef++;
            stream.Closing += new EventHandler( TransientStreamClosing );
            return stream;
        }

        /// <inheritdoc/>
        public override Stream OpenWrite( bool overwrite, FileShare share )
        {
            // The same single-open rule as OpenRead, checked against the stored entry's counters,
            // with the write check first.
            if( StoredEntry._writeRef > 0 )
            {
                throw new InvalidOperationException( "Cannot open a MemoryFileInfo for writing more than once at a time." );
            }

            if( StoredEntry._readRef > 0 )
            {
                throw new InvalidOperationException( "Cannot read and write from a MemoryFileInfo." );
            }

            // Indicate maybe that we at least need to refresh.
            if( _contents == null )
            {
                // This pulls the current contents and metadata from the file system before the
                // entry's existence is tested.
                RefreshSync( null );
            }

            // A missing file is handed to _fs.RegisterItem only when overwriting. Appending to a
            // missing file throws instead.
            if( !Exists )
            {
                if( overwrite )
                {
                    _fs.RegisterItem( this );
                }
                else
                {
                    throw new FileSystemItemNotFoundException( (FileInfoBase)this );
                }
            }

            // Overwriting closes the old MemoryStream and starts a fresh one with a new creation
            // time. Anything still holding the old stream sees it closed.
            if( overwrite )
            {
                if( _contents != null )
                {
                    _contents.Close();
                }

                _contents = new MemoryStream();
                _createTime = DateTime.Now;

                if( _fileRef != null )
                {
                    _fileRef._contents = _contents;
                    _fileRef._createTime = _createTime;
                }
            }
            else
            {
                // When appending, the write starts at the end of the existing bytes; a 100-byte
                // file gets position 100.
                Refresh();
                if( _contents == null )
                {
                    NewSharedContents();
                }
                else
                {
                    _contents.Seek( 0, SeekOrigin.End );
                }
            }

            // CanRead = false, because our stream will buffer the write in this case.
            TransientStream stream = new TransientStream( _contents, false, true );
            // The write counter is released by TransientStreamClosing, which also records the new
            // length when the stream is disposed.
            StoredEntry._writeRef++;
            stream.Closing += new EventHandler( TransientStreamClosing );
            return stream;
        }

        /// <inheritdoc/>
        protected internal override bool RefreshSync( AsyncOperation asyncOp )
        {
            // The file system is asked for the entry at FullName. When nothing is found this
            // returns false and leaves every field unchanged.
            MemoryFileInfo newInfo = (MemoryFileInfo)FileSystem.GetItemInfo( FullName );

            if( newInfo == null )
            {
                return false;
            }

            // Assign each item individually since someone might be accessing the app level
            // FileInfo while this was going on....
           
            _attrs = newInfo._attrs;
            // Fields are assigned one at a time, and the full name goes through UpdateFullName, so
            // _name and _originalPath change with it.
            _createTime = newInfo._createTime;
            // NOTE: the path may be OS specific and thus the call to UpdateFullName, which also updates _originalPath...
            UpdateFullName( newInfo._fullName );
            _accessTime = newInfo._accessTime;
            _modifiedTime = newInfo._modifiedTime;
            // The contents are taken by reference, so this instance and the looked-up entry then
            // share one MemoryStream.
            _contents = newInfo._contents;
            // The counters are copied from the stored entry; the single-open checks read the
            // stored entry's counters directly.
            _readRef = newInfo._readRef;
            _length = newInfo._length;
            _writeRef = newInfo._writeRef;
            // This instance adopts the looked-up entry's _fileRef, so later pushes and counter
            // checks go to whatever entry that one refers to.
            _fileRef = newInfo._fileRef;

            return true;
        }

        /// <inheritdoc/>
        public override bool IsSameAs( FileInfoBase info )
        {
            MemoryFileInfo other = info as MemoryFileInfo;
            // Two entries are the same only if they use the same file system object and have
            // identical full names. A cloned MemoryFileSystem is a different object, so its
            // entries never match.
            return other != null && ReferenceEquals( _fs, other.FileSystem ) && other.FullName == FullName;
        }

        #endregion
    }
}
