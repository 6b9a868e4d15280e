using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;

namespace ComponentPro.IO
{
	/// <summary>
	/// File or folder entry held in memory. A clone made by Clone shares the MemoryStream of the
	/// entry it came from. Changes to times, attributes, size or stream are copied back through
	/// _clonedObject so the original stays current.
	/// </summary>
	public class CustomMemoryFileInfo : FileInfoBase, IDisposable
	{    
		private string            _name;
		private string            _fullName;
		internal FileAttributes   _attrs;
		internal DateTime         _lastWriteTime;
		internal DateTime         _lastAccessTime;
		internal DateTime         _creationTime;
		private long              _size;
		private CustomMemoryFileSystem _fileSystem;
		private MemoryStream      _memoryStream;
		private CustomMemoryFileInfo _clonedObject;

		private int _writeRef;
		private int _readRef;

		internal CustomMemoryFileInfo Clone()
		{
			// MemberwiseClone copies the _memoryStream reference, so the clone and the original
			// write to the same buffer.
			CustomMemoryFileInfo target = (CustomMemoryFileInfo)MemberwiseClone();
			// This back-link tells Close not to dispose the shared stream. It also lets the sync
			// and close handlers copy their updates back to the original.
			target._clonedObject = this;
			return target;
		}

		/// <summary>
		/// A size of -1 and DateTime.MinValue times mean unknown. ApplyPropertiesFromSync skips
		/// MinValue times and zero attributes from the source.
		/// </summary>
		protected override void Reset()
		{
			_attrs = 0;
			_lastWriteTime = DateTime.MinValue;
			_lastAccessTime = DateTime.MinValue;
			_creationTime = DateTime.MinValue;
			_size = -1;
		}

    /// <summary>
    /// Creates an instance of a CustomMemoryFileInfo object that contains the specified attributes, size and last write time for the given path.
    /// </summary>
		 /// <param name="path">The path of the file.</param>
		/// <param name="attrs">A bitwise combination of enumeration values that represent the file attributes.</param>
		/// <param name="size">The file size in bytes. The value is ignored if attrs includes the <see cref="FileAttributes.Directory"/> bit flag.</param>
		/// <param name="lastWriteTime">The date and time when the file was last written to.</param>
		public CustomMemoryFileInfo( string path, FileAttributes attrs, long size, DateTime lastWriteTime ) : this( CustomMemoryFileSystem.Default, path, attrs, size, lastWriteTime, DateTime.MinValue, DateTime.MinValue )
		{
		}

    /// <summary>
    /// Creates an instance of a CustomMemoryFileInfo object that contains the specified attributes, size and last write time for the given path.
    /// </summary>
		/// <param name="fileSystem">A CustomMemoryFileSystem instance.</param>
		/// <param name="path">The path of the file.</param>
		/// <param name="attrs">A bitwise combination of enumeration values that represent the file attributes.</param>
		/// <param name="size">The file size in bytes. The value is ignored if attrs includes the <see cref="FileAttributes.Directory"/> bit flag.</param>
		/// <param name="lastWriteTime">The date and time when the file was last written to.</param>
		public CustomMemoryFileInfo( CustomMemoryFileSystem fileSystem, string path, FileAttributes attrs, long size, DateTime lastWriteTime ) : this( fileSystem, path, attrs, size, lastWriteTime, DateTime.MinValue, DateTime.MinValue )
		{
		}

		internal CustomMemoryFileInfo( CustomMemoryFileSystem sys, string path, FileAttributes attrs, long size, DateTime lastWriteTime, DateTime lastAccessTime, DateTime creationTime )
		{
			UpdateFullName( path );
			_fileSystem = sys;
			_attrs = attrs;
			_size = size;
			_lastWriteTime = lastWriteTime;
			_lastAccessTime = lastAccessTime;
			_creationTime = creationTime;
		}

		void IDisposable.Dispose()
		{
			this.Close();
		}

		public void Close()
		{
			// Only the original entry frees the buffer. A clone closing it would empty the data
			// for every other holder.
			if ( _memoryStream != null && _clonedObject == null )
			{
				// SetLength(0) drops the content even if some other object still holds the
				// reference.
				_memoryStream.SetLength( 0 );
				_memoryStream.Close();
				_memoryStream = null;
			}

			// The entry's metadata goes back to the unknown state. A later Refresh can reload it.
			_lastAccessTime = DateTime.MinValue;
			_lastWriteTime = DateTime.MinValue;
			_creationTime = DateTime.MinValue;
			_attrs = 0;
			_size = -1;
		}

		public override string Name
		{
			get
			{
				return _name;
			}
		}

		///<inheritdoc />
		public override string SymlinkPath
		{
			get
			{
				return null;
			}
		}

		public override string FullName
		{
			get
			{
				return _fullName;
			}
		}

		public override void UpdateFullName( string newFullName )
		{
			_fullName = newFullName;

			// Name is the part after the last separator. "dir/sub/a.txt" gives "a.txt", and a path
			// with no separator is used whole.
			int lastSep = _fullName.LastIndexOfAny( FileSystemPath.DefaultDirectorySeparators );
			_name = (lastSep == -1) ? _fullName : newFullName.Substring( lastSep + 1 );
		}

		///<inheritdoc />
		public override DateTime LastAccessTime
		{
			get
			{
				return _lastAccessTime;
			}
		}

		///<inheritdoc />
		public override DateTime LastWriteTime
		{
			get
			{
				return _lastWriteTime;
			}
		}

		///<inheritdoc />
		public override DateTime CreationTime
		{
			get
			{
				return _creationTime;
			}
		}

		///<inheritdoc />
		public override long Length
		{
			get
			{
				return _size;
			}
		}

		///<inheritdoc />
		public override bool IsFile
		{
			get
			{
				return (_attrs & FileAttributes.Directory) == 0;
			}
		}

		///<inheritdoc />
		public override bool IsDirectory
		{
			get
			{
				return (_attrs & FileAttributes.Directory) != 0;
			}
		}

		///<inheritdoc />
		public override bool IsSymlink
		{
			get
			{
				return false;
			}
		}

		///<inheritdoc />
		public override FileAttributes Attributes
		{
			get
			{
				return _attrs;
			}
		}

		///<inheritdoc />
    /// <value>
    /// This property is a CustomMemoryFileSystem object.
    /// </value>
		public override FileSystem FileSystem
		{
			get
			{
				return _fileSystem;
			}

			protected set
			{
				_fileSystem = (CustomMemoryFileSystem)value;
			}
		}

		public override string ToString()
		{
			return this.Name;
		}

		///<inheritdoc />
		protected override void ApplyPropertiesFromSync( FileInfoBase source, AsyncOperation asyncOp )
		{
			// diff shifts the source times into this file system's clock. A time of MinValue
			// counts as unset and is not copied.
			TimeSpan diff = FileSystem.CalculateTimeDiff( source.FileSystem, this._fileSystem );
			if ( source.LastAccessTime != DateTime.MinValue )
				this._lastAccessTime = source.LastAccessTime + diff;

			if ( source.LastWriteTime != DateTime.MinValue )
				this._lastWriteTime = source.LastWriteTime + diff;

			if ( source.CreationTime != DateTime.MinValue )
				this._creationTime = source.CreationTime + diff;

			if ( source.Attributes != 0 )
				this._attrs = source.Attributes;

			// The original entry gets the same metadata so later lookups agree with what was
			// synced.
			if ( _clonedObject != null )
			{
				_clonedObject._lastAccessTime = _lastAccessTime;
				_clonedObject._lastWriteTime = _lastWriteTime;
				_clonedObject._creationTime = _creationTime;
				_clonedObject._attrs = _attrs;
			}
		}

		/// <summary>
		/// The stored entry that this copy refers to, or this object itself: its ref counts allow one stream at a
		/// time across every copy of the file.
		/// </summary>
		private CustomMemoryFileInfo StoredEntry
		{
			get { return _clonedObject ?? this; }
		}

		/// <summary>
		/// Gives a file with no buffer yet an empty one, shared with the stored entry.
		/// </summary>
		private void NewSharedStream()
		{
			_memoryStream = new MemoryStream();
			if ( _clonedObject != null ) _clonedObject._memoryStream = _memoryStream;
		}

		/// <summary>
		/// Runs once per opened stream, when that stream is disposed. Reads and writes never
		/// overlap, so a positive _readRef means a read stream is closing.
		/// </summary>
		private void ClosingStream( object sender, EventArgs e )
		{
			DateTime now = DateTime.Now;
			CustomMemoryFileInfo owner = StoredEntry;

			if ( owner._readRef > 0 )
			{
				owner._readRef--;

				if ( owner._readRef <= 0 )
				{
					_lastAccessTime = now;
				}
			}
			else
			{
				owner._writeRef--;

				// Times and size are set only after the last writer closes. Length is read from
				// the shared buffer, so it includes every byte written or appended.
				if ( owner._writeRef <= 0 )
				{
					_lastAccessTime = now;
					_lastWriteTime = now;
					_size = _memoryStream.Length;

					if ( _clonedObject != null )
					{
						_clonedObject._lastAccessTime = _lastAccessTime;
						_clonedObject._lastWriteTime = _lastWriteTime;
						_clonedObject._size = _memoryStream.Length;
					}
				}
			}
		}

		///<inheritdoc />
		public override Stream OpenRead( FileShare share )
		{
			// Existence is checked first, because a missing item has no stream to load.
			if ( !this.Exists )
				throw new FileSystemItemNotFoundException( this );

			// Only one stream at a time, reader or writer, may use the shared buffer. The ref
			// counts of the stored entry enforce this across copies.
			if ( StoredEntry._writeRef > 0 )
				throw new InvalidOperationException( "Cannot read and write from a CustomMemoryFileInfo." );

			if ( StoredEntry._readRef > 0 )
				throw new InvalidOperationException( "Cannot open a CustomMemoryFileInfo for reading more than once at a time." );

			// Loads the stored entry's stream and state when this instance has none; a file
			// never written gets an empty buffer, shared with the stored entry.
			if ( _memoryStream == null )
				RefreshSync( null );
			if ( _memoryStream == null )
				NewSharedStream();

			// The buffer is shared with writers, so its position is reset to read from the start.
			_memoryStream.Seek( 0, SeekOrigin.Begin );

			MemoryFileStream stream = new MemoryFileStream( _memoryStream, true, false );
			StoredEntry._readRef++;

			stream.Closing += ClosingStream;

			return stream;
		}

		///<inheritdoc />
		public override Stream OpenWrite( bool overwrite, FileShare share )
		{
			if ( StoredEntry._writeRef > 0 )
				throw new InvalidOperationException( "Cannot open a CustomMemoryFileInfo for writing more than once at a time." );

			if ( StoredEntry._readRef > 0 )
				throw new InvalidOperationException( "Cannot read and write from a CustomMemoryFileInfo." );

			// Refreshes before the Exists check, so the check uses the stored entry's current
			// state.
			if ( _memoryStream == null )
				RefreshSync( null );

			if ( !this.Exists )
			{
				// With overwrite set, a missing file is created. Without it, a missing file is an
				// error.
				if ( overwrite )
					_fileSystem.CreateFile( this );
				else
					throw new FileSystemItemNotFoundException( this );
			}

			if ( overwrite )
			{
				// Overwrite replaces the buffer with a new empty one and restarts the creation
				// time.
				if ( _memoryStream != null )
					_memoryStream.Close();

				_memoryStream = new MemoryStream();
				this._creationTime = DateTime.Now;

				// The new buffer is handed to the original so later lookups see the new content
				// and do not keep the old one.
				if ( _clonedObject != null )
				{
					_clonedObject._memoryStream = _memoryStream;
					_clonedObject._creationTime = _creationTime;
				}
			}
			else
			{
				// Append mode keeps the existing content and writes after its last byte.
				this.Refresh();
				if ( _memoryStream == null ) NewSharedStream();
				else _memoryStream.Seek( 0, SeekOrigin.End );
			}

			MemoryFileStream stream = new MemoryFileStream( _memoryStream, false, true );
			StoredEntry._writeRef++;

			stream.Closing += ClosingStream;

			return stream;
		}

		///<inheritdoc />
		protected override bool RefreshSync( AsyncOperation asyncOp )
		{
			// State is taken from the entry registered in the file system, including the ref
			// counts and the stream; the open and close limits read the entry's own counts.
			// Returns false and leaves this instance unchanged when the path is not found.
			CustomMemoryFileInfo updated = (CustomMemoryFileInfo)this.FileSystem.GetItemInfo( this.FullName );

			if ( updated == null ) return false;

			_attrs = updated._attrs;
			_creationTime = updated._creationTime;
			UpdateFullName( updated._fullName );
			_lastAccessTime = updated._lastAccessTime;
			_lastWriteTime = updated._lastWriteTime;
			_memoryStream = updated._memoryStream;
			_readRef = updated._readRef;
			_size = updated._size;
			_writeRef = updated._writeRef;
			_clonedObject = updated._clonedObject;

			return true;
		}

		///<inheritdoc />
		public override bool IsSameAs( FileInfoBase info )
		{
			CustomMemoryFileInfo memInfo = info as CustomMemoryFileInfo;

			// Two entries match only when they are in the same file system instance and their path
			// strings are exactly equal, case included.
			return (memInfo != null)
			       && _fileSystem == memInfo.FileSystem && memInfo.FullName == FullName;
		}

		/// <summary>
		/// Wrapper that limits reading or writing on the shared buffer. On dispose it raises
		/// Closing but leaves the buffer open, because the entry owns it.
		/// </summary>
		private class MemoryFileStream : Stream
		{
			private Stream _innerStream;
			private bool _disposed;
			private bool _allowRead;
			private bool _allowWrite;
			private EventHandler _closing;

			public event EventHandler Closing
			{
				add
				{
					// Lock-free add. The loop retries until no other thread has changed _closing
					// between the read and the swap.
					EventHandler handler = _closing;
					EventHandler compareItem;
					do
					{
						compareItem = handler;
						EventHandler value2 = (EventHandler)Delegate.Combine( compareItem, value );
						handler = Interlocked.CompareExchange( ref _closing, value2, compareItem );
					} while ( handler != compareItem );
				}
				remove
				{
					EventHandler handler = _closing;
					EventHandler compareItem;
					do
					{
						compareItem = handler;
						EventHandler value2 = (EventHandler)Delegate.Remove( compareItem, value );
						handler = Interlocked.CompareExchange( ref _closing, value2, compareItem );
					} while ( handler != compareItem );
				}
			}

			public MemoryFileStream( Stream inner, bool allowRead, bool allowWrite )
			{
				_innerStream = inner;
				_allowRead = allowRead;
				_allowWrite = allowWrite;
			}

			private void CheckDisposed()
			{
				if ( _disposed )
				{
					throw new ObjectDisposedException( "CustomMemoryFileInfo", "Cannot access a stream once it has been closed." );
				}
			}

			protected override void Dispose( bool disposing )
			{
				if ( !_disposed )
				{
					// Closing is raised only on an explicit dispose, not from the finalizer, where
					// the handler's objects may already be gone. _disposed makes sure it is raised
					// at most once.
					if ( disposing && _closing != null )
						_closing( this, new EventArgs() );

					// Only the reference is dropped. The shared MemoryStream itself is not closed
					// here.
					_innerStream = null;
					_disposed = true;
				}
			}

			~MemoryFileStream()
			{
				this.Dispose( false );
			}

			public override void Flush()
			{
				CheckDisposed();
				_innerStream.Flush();
			}

			public override int Read( byte[] buffer, int offset, int count )
			{
				CheckDisposed();
				if ( !_allowRead )
				{
					throw new NotSupportedException( "This transient stream does not permit reading." );
				}
				return _innerStream.Read( buffer, offset, count );
			}

			public override int ReadByte()
			{
				CheckDisposed();
				if ( !_allowRead )
				{
					throw new NotSupportedException( "This transient stream does not permit reading." );
				}
				return _innerStream.ReadByte();
			}

			public override long Seek( long offset, SeekOrigin origin )
			{
				CheckDisposed();
				return _innerStream.Seek( offset, origin );
			}

			public override void SetLength( long value )
			{
				CheckDisposed();
				_innerStream.SetLength( value );
			}

			public override void Write( byte[] buffer, int offset, int count )
			{
				CheckDisposed();
				if ( !_allowWrite )
				{
					throw new NotSupportedException( "This transient stream does not permit writing." );
				}
				_innerStream.Write( buffer, offset, count );
			}

			public override void WriteByte( byte value )
			{
				CheckDisposed();
				if ( !_allowWrite )
				{
					throw new NotSupportedException( "This transient stream does not permit writing." );
				}
				_innerStream.WriteByte( value );
			}

			public override bool CanSeek
			{
				get
				{
					return !_disposed && _innerStream.CanSeek;
				}
			}

			public override bool CanRead
			{
				get
				{
					return !_disposed && _allowRead;
				}
			}

			public override bool CanWrite
			{
				get
				{
					return !_disposed && _allowWrite;
				}
			}

			public override long Length
			{
				get
				{
					CheckDisposed();
					return _innerStream.Length;
				}
			}

			public override long Position
			{
				get
				{
					CheckDisposed();
					return _innerStream.Position;
				}
				set
				{
					CheckDisposed();
					_innerStream.Position = value;
				}
			}
		}
	}
}
