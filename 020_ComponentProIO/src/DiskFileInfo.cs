using System;
using System.IO;
using System.ComponentModel;

namespace ComponentPro.IO
{
	/// <summary>
	/// Represents a DiskFileSystem file info.
	/// </summary>
	public partial class DiskFileInfo : FileInfoBase
	{
		internal DiskFileSystem _FileSystem;
		string _FullName;
		int _LastSlash;
		internal string _OriginalName;

		DateTime _LastWriteTimeUtc;
		DateTime _LastAccessTimeUtc;
		DateTime _CreationTimeUtc;
		long _Length;
		FileAttributes _Attributes;

		OptionValue _IsFile;
		OptionValue _IsInitialized;

		string _SymlinkPath;
		bool _isSymlinkInitialized;

		/// <summary>Initializes a new instance of the <see cref="DiskFileInfo"/> class.</summary>
		/// <param name="file">The file.</param>
		/// <exception cref="System.ArgumentNullException">f</exception>
		public DiskFileInfo( FileSystemInfo file )
			: this( file, DiskFileSystem.Default )
		{
		}

		/// <summary>
		/// Built from an existing FileSystemInfo, so its values are cached at once and no later
		/// refresh is needed.
		/// </summary>
		internal DiskFileInfo( FileSystemInfo f, DiskFileSystem fileSystem )
		{
			if ( f == null )
				throw new ArgumentNullException( "f" );

			this._FileSystem = fileSystem;

			this._IsInitialized = OptionValue.Yes;
			UpdateFullName( f.FullName );

			SetValues( f );
		}

		/// <summary>Resets the cached properties of this instance.</summary>
		protected override void Reset( )
		{
			this._Attributes = 0;
			this._LastWriteTimeUtc = DateTime.MinValue;
			this._LastAccessTimeUtc = DateTime.MinValue;
			this._CreationTimeUtc = DateTime.MinValue;
			this._Length = -1;
		}

		void SetValues( FileSystemInfo f )
		{
			this._Attributes = f.Attributes;
			// An attribute value of -1 is stored as no attributes.
			if ( this._Attributes == (FileAttributes)( -1 ) )
				this._Attributes = 0;
			this._LastWriteTimeUtc = f.LastWriteTimeUtc;
			this._LastAccessTimeUtc = f.LastAccessTimeUtc;
			this._CreationTimeUtc = f.CreationTimeUtc;

			FileInfo fileInfo = f as FileInfo;
			if ( fileInfo != null )
			{
				// A failed length read keeps the previous _Length.
				try
				{
					this._Length = fileInfo.Length;
				}
				catch
				{ }
			}
		}

		/// <summary>Initializes a new instance of the <see cref="DiskFileInfo"/> class.</summary>
		/// <param name="path">The path.</param>
		public DiskFileInfo( string path )
			: this( path, DiskFileSystem.Default )
		{
		}

		/// <summary>
		/// Leaves _IsInitialized at its default, so the first property read calls Refresh to load
		/// values from disk.
		/// </summary>
		internal DiskFileInfo( string filepath, DiskFileSystem disk )
		{
			UpdateFullName( disk.GetFullPath( filepath ) );

			this._FileSystem = disk;
			this._IsInitialized = default( OptionValue );
		}

		/// <summary>
		/// A lazy value of True marks the values as loaded, False makes reads return defaults, and
		/// the default value defers loading until the first read.
		/// </summary>
		internal DiskFileInfo( string filepath, bool isFile, DiskFileSystem disk, OptionValue lazy )
		{
			UpdateFullName( disk.GetFullPath( filepath ) );

			this._FileSystem = disk;
			this._IsFile = isFile ? OptionValue.Yes : OptionValue.No;
			this._IsInitialized = lazy;
		}

		/// <summary>
		/// Gets the name of the file or directory.
		/// </summary>
		/// <value>The name.</value>
		public override string Name
		{
			get
			{
				if ( this._LastSlash != -1 )
					return this._FullName.Substring( this._LastSlash + 1 );
				else
					return this._FullName;
			}
		}

		/// <summary>
		/// Gets the full name of the directory or file.
		/// </summary>
		/// <value>The full path.</value>
		public override string FullName
		{
			get
			{
				return this._FullName;
			}
		}

		/// <summary>Gets the original path. Returns <see cref="ComponentPro.IO.FileInfoBase.FullName">FullName</see> if it's not available.</summary>
		/// <value>The original path.</value>
		public override string OriginalPath
		{
			get
            {
                return this._OriginalName ?? base.OriginalPath;
			}
		}

		/// <summary>Returns <see langword="null"/>.</summary>
		/// <value>The symlink path.</value>
		public override string SymlinkPath
		{
			get
			{
				return null;
			}
		}

        /// <summary>
        /// If the path's representation within the file system needs to be changed, this method should be called.
        /// </summary>
        /// <param name="newFullName"></param>
		public override void UpdateFullName( string newFullName )
		{
			this._FullName = newFullName;
			// Only Windows separators are searched here, while the original name below uses the
			// default set.
			this._LastSlash = this._FullName.LastIndexOfAny( FileSystemPath.WindowsDirectorySeparators );

			// Keeps the directory part of the original path and swaps in the new file name.
			if ( _OriginalName != null )
			{
				int orjSlash = this._OriginalName.LastIndexOfAny( FileSystemPath.DefaultDirectorySeparators );
				if ( orjSlash == -1 )
					this._OriginalName = newFullName;
				else
					this._OriginalName = _OriginalName.Substring( 0, orjSlash + 1 ) + newFullName.Substring( _LastSlash + 1 );
			}
		}

        /// <summary>
        /// True means cached values are usable. False means the item was found missing, and the
        /// caller returns a default. Otherwise the item is refreshed on first use.
        /// </summary>
        private bool UpdateValues()
        {
            if ( this._IsInitialized == OptionValue.Yes )
                return true;
            if ( this._IsInitialized == OptionValue.No )
                return false;

            return Refresh( );
        }

		/// <summary>
		/// Gets the time when the current file or directory was last accessed.
		/// </summary>
		/// <value>The last access time.</value>
		public override DateTime LastAccessTime
		{
			get
			{
				if ( !UpdateValues( ) )
					return DateTime.MinValue;
				return this._LastAccessTimeUtc.ToLocalTime( );
			}
		}

		/// <summary>
		/// Gets the UTC time when the current file or directory was last accessed.
		/// </summary>
		/// <value>The last access time UTC.</value>
		public DateTime LastAccessTimeUtc
		{
			get
			{
				if ( !UpdateValues( ) )
					return DateTime.MinValue;
				return this._LastAccessTimeUtc;
			}
		}

		/// <summary>
		/// Gets the time when the current file or directory was last written to.
		/// </summary>
		/// <value>The last write time.</value>
		public override DateTime LastWriteTime
		{
			get
			{
				if ( !UpdateValues( ) )
					return DateTime.MinValue;
				return this._LastWriteTimeUtc.ToLocalTime( );
			}
		}

		/// <summary>
		/// Gets the UTC time when the current file or directory was last written to.
		/// </summary>
		/// <value>The last write time UTC.</value>
		public DateTime LastWriteTimeUtc
		{
			get
			{
				if ( !UpdateValues( ) )
					return DateTime.MinValue;
				return this._LastWriteTimeUtc;
			}
		}

		/// <summary>
		/// Gets the creation time of the current file or directory.
		/// </summary>
		/// <value>The creation time.</value>
		public override DateTime CreationTime
		{
			get
			{
				if ( !UpdateValues( ) )
					return DateTime.MinValue;
				return this._CreationTimeUtc.ToLocalTime( );
			}
		}

		/// <summary>
		/// Gets the creation time of the current file or directory.
		/// </summary>
		/// <value>The creation time UTC.</value>
		public DateTime CreationTimeUtc
		{
			get
			{
				if ( !UpdateValues( ) )
					return DateTime.MinValue;
				return this._CreationTimeUtc;
			}
		}

		/// <summary>
		/// Gets the length of the file. It is <see langword="-1"/> for a directory.
		/// </summary>
		/// <value>The length, or <see langword="-1"/>.</value>
		public override long Length
		{
			get
			{
				if ( !IsFile || !UpdateValues( ) )
					return -1;
				return this._Length;
			}
		}

		/// <summary>
		/// Determines whether this object refers to a file.
		/// </summary>
		/// <value><c>true</c> if file; otherwise, <c>false</c>.</value>
		public override bool IsFile
		{
			get
			{
				// When the kind is already known or cannot be loaded, the cached flag decides.
				// Otherwise the Directory attribute does.
				if ( this._IsFile != default( OptionValue ) || !UpdateValues( ) )
					return this._IsFile == OptionValue.Yes && !IsSymlink;

				return ( Attributes & System.IO.FileAttributes.Directory ) == 0;
			}
		}

		/// <summary>
		/// Determines whether this object refers to a directory.
		/// </summary>
		/// <value><c>true</c> if directory; otherwise, <c>false</c>.</value>
		public override bool IsDirectory
		{
			get
			{
				if ( this._IsFile != default( OptionValue ) || !UpdateValues( ) )
					return this._IsFile == OptionValue.No && !IsSymlink;

				return ( Attributes & System.IO.FileAttributes.Directory ) == System.IO.FileAttributes.Directory;
			}
		}

		/// <summary>
		/// Determines whether this event points to a symbol link.
		/// <para>This classes always return <see langword="false"/>.</para>
		/// </summary>
		/// <value><c>true</c> if it is a symlink; otherwise, <c>false</c>.</value>
		public override bool IsSymlink
		{
			get
			{
				return SymlinkPath != null;
			}
		}

		/// <summary>
		/// Gets the attributes.
		/// </summary>
		/// <value>The attributes.</value>
		public override System.IO.FileAttributes Attributes
		{
			get
			{
				// The item is missing or not loaded, so a placeholder that matches the known kind
				// is returned.
				if ( !UpdateValues( ) )
				{
					if ( !IsDirectory )
						return System.IO.FileAttributes.Normal;
					else
						return System.IO.FileAttributes.Directory;
				}
				return this._Attributes;
			}
		}

		/// <summary>Gets the file system this directory belongs to</summary>
		/// <value>The file system.</value>
		public override FileSystem FileSystem
		{
			get
			{
				return this._FileSystem;
			}
			protected internal set
			{
				this._FileSystem = (DiskFileSystem)value;
			}
		}

		/// <summary>Returns a <see cref="System.String"/> that represents the object.</summary>
		/// <returns>A <see cref="System.String"/> that represents the object.</returns>
		public override string ToString( )
		{
			return Name;
		}

		#region IFileSystemEntry Members

		/// <summary>Copies the properties from the specified entry. It can only apply the <see cref="ComponentPro.IO.FileInfoBase.CreationTime">CreationTime</see>, <see cref="ComponentPro.IO.FileInfoBase.LastAccessTime">LastAccessTime</see>, <see cref="ComponentPro.IO.FileInfoBase.LastWriteTime">LastWriteTime</see>, <see cref="ComponentPro.IO.FileInfoBase.Attributes">Attributes</see> properties. Others are readonly</summary>
		/// <param name="source">The source.</param>
		/// <param name="asyncOp">The asynchronous op.</param>
		/// <exception cref="ComponentPro.IO.FileSystemException" />
		protected internal override void ApplyPropertiesFromSync( FileInfoBase source, AsyncOperation asyncOp )
		{
			// The time offset between the two file systems is added to each source time before it
			// is converted to UTC.
			TimeSpan diff = ComponentPro.IO.FileSystem.CalculateTimeDiff( source.FileSystem, this._FileSystem );

			// An item that was never loaded is refreshed first; a missing target throws.
			if ( this._IsInitialized != OptionValue.Yes && !RefreshSync( asyncOp ) )
				throw new FileSystemItemNotFoundException( this );

			// Each timestamp is written only when the source has one (not MinValue), and each
			// cached value is updated together with the disk.
			if ( source.CreationTime != DateTime.MinValue )
			{
				this._CreationTimeUtc = ( source.CreationTime + diff ).ToUniversalTime( );
				if ( IsDirectory )
					Directory.SetCreationTimeUtc( this._FullName, this._CreationTimeUtc );
				else
					File.SetCreationTimeUtc( this._FullName, this._CreationTimeUtc );
			}

			if ( source.LastAccessTime != DateTime.MinValue )
			{
				this._LastAccessTimeUtc = ( source.LastAccessTime + diff ).ToUniversalTime( );
				if ( IsDirectory )
					Directory.SetLastAccessTimeUtc( this._FullName, this._LastAccessTimeUtc );
				else
					File.SetLastAccessTimeUtc( this._FullName, this._LastAccessTimeUtc );
			}

			if ( source.LastWriteTime != DateTime.MinValue )
			{
				this._LastWriteTimeUtc = ( source.LastWriteTime + diff ).ToUniversalTime( );
				if ( IsDirectory )
					Directory.SetLastWriteTimeUtc( this._FullName, this._LastWriteTimeUtc );
				else
					File.SetLastWriteTimeUtc( this._FullName, this._LastWriteTimeUtc );
			}

			// Zero attributes are not applied.
			if ( source.Attributes != 0 )
				File.SetAttributes( this._FullName, source.Attributes );
		}

		void CheckIfReadOnly( )
		{
			if ( ( Attributes & System.IO.FileAttributes.ReadOnly ) != 0 )
				throw new FileSystemException( String.Format( "File '{0}' is read-only.", FullName ), FileSystemExceptionStatus.FileIsReadOnly );
		}

        /// <summary>This function refreshes the properties of this instance synchronously. </summary>
        /// <param name="asyncOp">If the calling function launched asynchronous operation, you may use this parameter to report progress and call events.</param>
        /// <returns>True if the item exists. Otherwise false.</returns>
		protected internal override bool RefreshSync( AsyncOperation asyncOp )
		{
			string fullName = this.FullName;

			FileSystemInfo fileSystemInfo;
			// A file is checked before a directory. Neither existing marks the item as missing, so
			// later reads return defaults without touching the disk again.
			if ( File.Exists( fullName ) )
			{
				fileSystemInfo = new System.IO.FileInfo( fullName );
				this._IsFile = OptionValue.Yes;
			}
			else if ( Directory.Exists( fullName ) )
			{
				fileSystemInfo = new System.IO.DirectoryInfo( fullName );
				this._IsFile = OptionValue.No;
			}
			else
			{
				this._IsInitialized = OptionValue.No;
				return false;
			}

			SetValues( fileSystemInfo );
			this._IsInitialized = OptionValue.Yes;
			return true;
		}

		#endregion
	}
}
