/*
 * Presents a directory of the local file system as a virtual tree with '/' separators. The
 * constructor splits off any UNC server prefix and stores the normalized root. Each operation
 * resolves its virtual path through ResolvePath, then delegates to the wrapped LocalFileSystem.
 */
namespace ComponentPro.IO.FileSystem
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	internal partial class RootedFileSystem : FileSystemBase
	{
		#region Fields

		/// <summary>
		/// For a UNC base path, the leading double backslash plus the server name; empty for
		/// ordinary paths.
		/// </summary>
		private readonly string uncPrefix;
		private readonly string rootPath;
		private readonly PathFormat basePathFormat;
		private readonly PathFormat virtualPathFormat;
		private readonly LocalFileSystem fileSystem;

		#endregion
		#region Constructors

		public RootedFileSystem( string basePath, LocalFileSystem fileSystem )
		{
			this.fileSystem = fileSystem;
			basePathFormat = fileSystem.GetPathFormat();
			virtualPathFormat = CreateVirtualPathFormat( basePathFormat );

			int index;
			if ( basePath.StartsWith( "\\\\" ) )
			{
				// Finds the separator after the server name, e.g. \\srv\share gives index 5,
				// prefix \\srv and remaining path \share; \\srv alone has no such separator and is
				// rejected.
				index = basePath.IndexOf( '\\', 2 );
				if ( index < 0 )
					throw new ArgumentException( "Invalid UNC path.", "basePath" );

				uncPrefix = basePath.Substring( 0, index );
				basePath = basePath.Substring( index );

				if ( uncPrefix == string.Empty || uncPrefix == "?" || basePath == string.Empty )
					throw new ArgumentException( "Invalid UNC path.", "basePath" );
			}
			else
			{
				uncPrefix = string.Empty;
			}

			string normalized = basePathFormat.Normalize( basePath );
			// Drops any trailing separators from the normalized path, so rootPath does not end
			// with one.
			rootPath = normalized.TrimEnd( basePathFormat.DirectorySeparatorChar );
		}

		#endregion
		#region Methods

		public MappedPath CreateMappedPath( string path )
		{
			return new MappedPath( path, rootPath, basePathFormat );
		}

		public PathFormat GetBasePathFormat()
		{
			return basePathFormat;
		}

		/// <summary>
		/// The virtual format uses '/' as its separator. '?' and '*' stay valid so wildcard
		/// patterns pass. Backslash becomes the alternate separator only if it appears in
		/// Path.GetInvalidFileNameChars and the base format does not reject it; otherwise it is
		/// invalid.
		/// </summary>
		private static PathFormat CreateVirtualPathFormat( PathFormat format )
		{
			char separator = '/';
			// Starts equal to the primary separator, so when backslash is not adopted both
			// separator slots hold '/'.
			char altSeparator = '/';
			char[] baseInvalidChars = format.GetInvalidPathChars();
			List<char> invalidChars = new List<char>();

			foreach ( char ch in Path.GetInvalidFileNameChars() )
			{
				if ( ch == separator || ch == '?' || ch == '*' )
					continue;

				if ( ch == '\\' && Array.IndexOf( baseInvalidChars, ch ) < 0 )
					altSeparator = ch;
				else
					invalidChars.Add( ch );
			}

			return new PathFormat( separator, altSeparator, separator, true, invalidChars.ToArray() );
		}

		public override void CreateDirectory( string path )
		{
			path = ResolvePath( path, true );
			fileSystem.CreateDirectory( path );
		}

		public override PathFormat GetPathFormat()
		{
			// Callers get the virtual '/' format; GetBasePathFormat returns the wrapped file
			// system's format.
			return virtualPathFormat;
		}

		public override void DeleteDirectory( string path )
		{
			path = ResolvePath( path, true );
			fileSystem.DeleteDirectory( path );
		}

		public override void DeleteFile( string path )
		{
			path = ResolvePath( path, true );
			fileSystem.DeleteFile( path );
		}

		public override FileSystemItemInfo GetItemInfo( string path )
		{
			// Unlike the other operations, this passes false and treats a null resolution as a
			// missing item, returning null without calling the wrapped file system.
			string resolvedPath = ResolvePath( path, false );
			if ( resolvedPath == null )
				return null;

			FileSystemItemInfo info = fileSystem.GetItemInfo( resolvedPath );
			// The virtual root reports its name as '.' instead of the real directory's name; the
			// returned info object is changed in place.
			if ( info != null && path == "/" )
				info.Name = ".";

			return info;
		}

		public override DirectoryListing ListDirectory( string path, string pattern )
		{
			path = ResolvePath( path, true );
			return fileSystem.ListDirectory( path, pattern );
		}

		public override FileHandle OpenFile( string path, FileOpenMode mode, FileAccessMode access )
		{
			path = ResolvePath( path, true );
			return fileSystem.OpenFile( path, mode, access );
		}

		public override void SetItemInfo( string path, FileSystemItemInfo info )
		{
			path = ResolvePath( path, true );
			fileSystem.SetItemInfo( path, info );
		}

		#endregion
	}
}
