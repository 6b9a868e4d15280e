using System;
using System.IO;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents information about an FTP file or directory.
	/// </summary>
	public partial class FtpFileInfo : FileInfoBase
	{
		/// <summary>
		/// Occurs when the <see cref="FtpFileInfo"/> class is about to parse an item from a server response. This event enables you to customize rules used by the <see cref="Parse(Ftp, string)"/> method when parsing directory listings.
		/// </summary>
		/// <remarks>
		/// <para>
		/// For example, the following C# code illustrate how to change default behavior of a component for parsing FTPCE list responses. In the example, we placed files that fit into the specified pattern into a special directory. Those files can be treated as other files or directories by your code:
		/// <code>
		/// private void Window_Loaded(object sender, RoutedEventArgs e)
		/// {
		///     FtpFileInfo.ItemParse += OnFtpFileInfoItemParse;
		///     ftp.LocalPath = @"c:\tmp\";
		/// }
		/// 
		/// private void OnFtpFileInfoItemParse(object sender, FtpFileInfoParseEventArgs e)
		/// {
		///     if (
		///         // Parsing an FPTCE response.
		///         e.Item.System == FtpFileOs.Ftpce &amp;&amp;
		///         // The item is not a directory.
		///         e.Item.IsFile &amp;&amp;
		///         // The item name matches a pattern.
		///         e.Item.Name.ToLower().EndsWith(".flv")
		///     )
		///         // Place the file in a special directory.
		///         e.Item.UpdateFullName("\\handhelds\\my documents\\my pictures\\flv\\" + e.Item.Name); 
		/// }
		/// </code>
		/// </para>
		/// </remarks>
		public static event EventHandler<FtpFileInfoParseEventArgs> ItemParse;

		/// <summary>
		/// -1 means FullName has no directory separator, so Name returns the whole path; otherwise
		/// it is the index of the separator that comes before the name.
		/// </summary>
		private int name_pos = -1;
		private string symlink_path;
		/// <summary>
		/// -1 means the size is unknown. The constructor rejects any size below -1.
		/// </summary>
		private long length = -1;
		private DateTime last_write_time = DateTime.MinValue;
		private DateTime creation_time = DateTime.MinValue;
		private FtpFileOs os = FtpFileOs.Unknown;
		private FileAttributes attributes = 0;
		private string owner;
		/// <summary>
		/// Gets owner of the file if available.
		/// </summary>
		public string Owner { get { return owner; } }
		private string group;
		/// <summary>
		/// Gets group of the file if available.
		/// </summary>
		public string Group { get { return group; } }
		/// <summary>
		/// Gets file name.
		/// </summary>
		public override string Name
		{
			get
			{
				// For "/pub/docs/" the trailing separator is skipped, so name_pos stays at the '/'
				// after "pub" and Name becomes "docs/", with the trailing separator kept.
				if (name_pos != -1)
					return full_name.Substring(name_pos + 1);

				return full_name;
			}
		}

		/// <summary>
		/// Resets metadata of the item.
		/// </summary>
		protected override void Reset()
		{
			attributes = 0;
			last_write_time = DateTime.MinValue;
			creation_time = DateTime.MinValue;
			length = -1;
		}

		/// <summary>
		/// -1 means OriginalPath is the full path. -2 means it equals Name. A value of 0 or more is
		/// the index in full_name where the listed path starts.
		/// </summary>
		private int short_original_path_pos = -1;
		/// <summary>
		/// Gets the path of the item as it was originally listed.
		/// </summary>
		public override string OriginalPath
		{
			get
			{
				// A position past the end of full_name can be left behind after UpdateFullName
				// shortens the path. In that case the getter falls back to the full path instead
				// of letting Substring throw.
				if (short_original_path_pos == -1 || full_name == null || short_original_path_pos >= full_name.Length)
					return full_name;
				if (short_original_path_pos == -2)
					return Name;
				return full_name.Substring(short_original_path_pos);
			}
		}

		/// <summary>
		/// Gets value whether <see cref="OriginalPath"/> property is set.
		/// </summary>
		internal bool IsOriginalPathSet
		{
			get
			{
				return short_original_path_pos == -2 || short_original_path_pos >= 0;
			}
		}

		/// <summary>
		/// Records where the listed filename sits inside full_name. The filename only counts when
		/// it ends full_name and starts after index 0.
		/// </summary>
		internal void SetFilename(string filename)
		{
			if (filename == null)
			{
				short_original_path_pos = -1;
			}
			else
			{
				// LastIndexOf finds the occurrence nearest the end, so when a name repeats inside
				// the path, the final one is picked.
				int pos = full_name.LastIndexOf(filename, StringComparison.Ordinal);

				if (pos > 0 && pos == (full_name.Length - filename.Length))
				{
					// When the matched tail equals Name, the -2 marker is stored so that
					// OriginalPath follows Name through later UpdateFullName calls.
					if (full_name.Substring(pos) == Name)
						short_original_path_pos = -2;
					else
						short_original_path_pos = pos;
				}
				else
				{
					short_original_path_pos = -1;
				}
			}
		}

		private FtpFileType type;
		/// <summary>
		/// Gets the type of the item.
		/// </summary>
		public FtpFileType Type { get { return type; } }

		private bool is_symlink;
		private string full_name;
		private Ftp fs;

		/// <summary>
		/// Gets symlink path.
		/// This property is valid only when the item is a symlink and the value of the <see cref="System"/> property is either <see cref="FtpFileOs.Ftpce"/> or <see cref="FtpFileOs.Unix"/>.
		/// </summary>
		public override string SymlinkPath { get { return symlink_path; } }

		/// <summary>
		/// Gets the size, in bytes, of the current file.
		/// </summary>
		public override long Length { get { return length; } }

		/// <summary>
		/// Gets the time when the current file or directory was last written to.
		/// </summary>
		public override DateTime LastWriteTime { get { return last_write_time; } }

		/// <summary>
		/// Gets operating system of the FTP server.
		/// </summary>
		/// <remarks>
		/// Note that this property can be set by the application if it cannot be automatically determined from server response.
		/// </remarks>
		public FtpFileOs System { get { return os; } set { os = value; } }

		#region permissions
		/// <summary>
		/// Gets permission of the item.
		/// </summary>
		public FtpFilePermissions Permissions { get { return permissions; } }

		private FtpFilePermissions permissions;

		/// <summary>
		/// Gets string representation of permissions of the item.
		/// </summary>
		public string PermissionsString { get { return GetPermissionsString(permissions); } }

		/// <summary>
		/// Returns string representation of the specified file permission.
		/// </summary>
		/// <param name="permissions"><see cref="FtpFilePermissions"/> value to be converted into string format.</param>
		/// <returns>string representation of <see cref="FtpFilePermissions"/> value.</returns>
		public static string GetPermissionsString(FtpFilePermissions permissions)
		{
			// Each octal digit of the mask, taken from the lowest up, is turned into an "rwx"
			// triplet and prepended. The low digit therefore lands rightmost. For example, 0x1ED
			// (octal 755) becomes "rwxr-xr-x".
			int rights = (int)permissions;
			string result = "";

			// Only the low 9 bits are read, which matches FtpFilePermissions.All. Any higher bits
			// are ignored.
			for (int i = 0; i < 3; i++)
			{
				if ((rights & (1 << (i * 3))) != 0)
					result = 'x' + result;
				else
					result = '-' + result;

				if ((rights & (2 << (i * 3))) != 0)
					result = 'w' + result;
				else
					result = '-' + result;

				if ((rights & (4 << (i * 3))) != 0)
					result = 'r' + result;
				else
					result = '-' + result;
			} 

			return result;
		}
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">FTP file system that this item belongs to.</param>
		/// <param name="fullName">Absolute path of the item on the server.</param>
		/// <param name="filename">Name of the item.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">File type.</param>
		/// <param name="lastWriteTime">Last modified timestamp of the item in server's timezone.</param>
		/// <param name="creationTime">Creation timestamp of the item in server's timezone.</param>
		public FtpFileInfo(Ftp fileSystem, string fullName, string filename, long size, FtpFileType type, DateTime lastWriteTime, DateTime creationTime)
			: this(fileSystem, FtpFileOs.Unknown, fullName, filename, size, type, false, lastWriteTime, creationTime, null, FtpFilePermissions.None, null, null) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">FTP file system that this item belongs to.</param>
		/// <param name="os">Operating system of the server.</param>
		/// <param name="fullName">Absolute path of the item.</param>
		/// <param name="filename">Name of the item.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">File type.</param>
		/// <param name="isSymlink">Whether this item is a symlink.</param>
		/// <param name="lastModified">Last modified timestamp of the item in server's timezone.</param>
		/// <param name="creationTime">Creation timestamp of the item in server's timezone.</param>
		/// <param name="symlinkPath">Path pointed by a symlink.</param>
		/// <param name="permissions">Permissions of the item.</param>
		/// <param name="owner">Owner of the item.</param>
		/// <param name="group">Group of the item.</param>
		public FtpFileInfo(Ftp fileSystem, FtpFileOs os, string fullName, string filename, long size, FtpFileType type,
			bool isSymlink, DateTime lastModified, DateTime creationTime, string symlinkPath, FtpFilePermissions permissions, string owner, string group)
		{
			// An empty fullName is accepted, but symlinkPath must be null or non-empty.
			FileSystemPath.ValidateRemotePathCanBeEmpty(fullName, "fullName");
			if (symlinkPath != null && symlinkPath.Length == 0)
				throw new ArgumentException(String.Format("Argument cannot be empty.", "symlinkPath"), "symlinkPath");
			if (size < -1)
				throw new ArgumentOutOfRangeException("size", size, "Argument is out of range of valid values.");
			if (!Enum.IsDefined(typeof(FtpFileType), type))
				throw new ArgumentOutOfRangeException("type", type, "Argument is out of range of valid values.");
			// A Symlink type needs a target path. A symlink flagged only through isSymlink does
			// not.
			if (type == FtpFileType.Symlink && symlinkPath == null)
				throw new ArgumentNullException("symlinkPath");

			this.fs = fileSystem;
			this.os = os;
			// UpdateFullName reads fs.DirectorySeparators, so fs must already be assigned here. A
			// null fileSystem throws at this point.
			UpdateFullName(fullName);
			// SetFilename depends on full_name, so it has to run after UpdateFullName.
			if (filename != null)
				SetFilename(filename);
			this.length = size;
			this.type = type;
			this.is_symlink = isSymlink;
			this.last_write_time = lastModified;
			this.creation_time = creationTime;
			this.symlink_path = symlinkPath;
			this.permissions = permissions;
			this.owner = owner;
			this.group = group;
			// Attributes always include Normal. Directory is added only for the Directory type,
			// and symlinks get no extra flag.
			attributes = FileAttributes.Normal;
			if (IsDirectory)
				attributes |= FileAttributes.Directory;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">FTP file system that this item belongs to.</param>
		/// <param name="os">Operating system of the server.</param>
		/// <param name="filename">Name of the item.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">File type.</param>
		/// <param name="lastModified">Last modified timestamp of the item in server's timezone.</param>
		/// <param name="creationTime">Creation timestamp of the item in server's timezone.</param>
		/// <param name="symlinkPath">Path pointed by a symlink.</param>
		public FtpFileInfo(Ftp fileSystem, FtpFileOs os, string filename, long size, FtpFileType type,
			DateTime lastModified, DateTime creationTime, string symlinkPath)
			: this(fileSystem, os, filename, filename, size, type, false, lastModified, creationTime, symlinkPath, FtpFilePermissions.None, null, null) { }
		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">FTP file system that this item belongs to.</param>
		/// <param name="os">Operating system of the server.</param>
		/// <param name="filename">Name of the item.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">File type.</param>
		public FtpFileInfo(Ftp fileSystem, FtpFileOs os, string filename, long size, FtpFileType type)
			: this(fileSystem, os, filename, filename, size, type, false, DateTime.MinValue, DateTime.MinValue, null, FtpFilePermissions.None, null, null) { }

		private string rawLine;
		/// <summary>
		/// Gets the line sent by the server.
		/// </summary>
		/// <remarks>
		/// This property is set only when the <see cref="FtpFileInfo"/> item was returned by the <see cref="FtpFileInfo.Parse(Ftp, String)"/> method.
		/// </remarks>
		public string RawName { get { return rawLine; } internal set { rawLine = value; } }
		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">FTP file system that this item belongs to.</param>
		/// <param name="rawLine">Raw line which is parsed in this item. Please see <see cref="FtpFileInfo.RawName"/> for more infromation about this property.</param>
		/// <param name="os">Operating system of the server.</param>
		/// <param name="fullName">Absolute path of the item.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">File type.</param>
		/// <param name="isSymlink">Whether this item is a symlink.</param>
		/// <param name="lastModified">Last modified timestamp of the item in server's timezone.</param>
		/// <param name="creationTime">Creation timestamp of the item in server's timezone.</param>
		/// <param name="symlinkPath">Path pointed by a symlink.</param>
		/// <param name="permissions">Permissions of the item.</param>
		/// <param name="owner">Owner of the item.</param>
		/// <param name="group">Group of the item.</param>
		public FtpFileInfo(Ftp fileSystem, string rawLine, FtpFileOs os, string fullName, long size, FtpFileType type, bool isSymlink, 
			DateTime lastModified, DateTime creationTime, string symlinkPath, FtpFilePermissions permissions, string owner, string group)
			: this(fileSystem, os, fullName, null, size, type, isSymlink, lastModified, creationTime, symlinkPath, permissions, owner, group)
		{
			this.rawLine = rawLine;
		}
		/// <summary>
		/// Parses an item from an FTP directory listing.
		/// </summary>
		/// <param name="fileSystem">FTP file system to be working with.</param>
		/// <param name="rawLine">An item to be parsed.</param>
		/// <returns>An <see cref="FtpFileInfo"/> object that represents the specified line in the directory listing.</returns>
		public static FtpFileInfo Parse(Ftp fileSystem, string rawLine)
		{
			return Parse(fileSystem, rawLine, FtpListingType.List);
		}
		/// <summary>
		/// Parses an item from an FTP directory listing with an optimization hint to speed up listing parsing.
		/// </summary>
		/// <param name="fileSystem">FTP file system to be working with.</param>
		/// <param name="rawLine">An item to be parsed.</param>
		/// <param name="listingType">Which type of listing the <paramref name="rawLine"/> is coming from.</param>
		/// <param name="parseCurrentDir">Whether this "." line in a listing should be parsed. This parameter should be true unless the file system object is intended to be used to retrieve the <see cref="FtpFileInfo"/> item for the current directory.</param>
		/// <returns>An <see cref="FtpFileInfo"/> object that represents the specified line in the directory listing.</returns>
		public static FtpFileInfo Parse(Ftp fileSystem, string rawLine, FtpListingType listingType, bool parseCurrentDir = true)
		{
			FtpFileInfo parsedItem = FtpListingParser.Parse(fileSystem, rawLine, listingType, parseCurrentDir);
			// A handler can replace the parsed item or set it to null to drop the line. A
			// replacement item is marked Custom so callers can tell it was not produced by the
			// built-in parser.
			if (ItemParse != null)
			{
				// Both the sender and the first argument are null because this is a static event.
				// The handler only sees the raw line and the parsed item.
				FtpFileInfoParseEventArgs e = new FtpFileInfoParseEventArgs(null, rawLine, parsedItem);
				ItemParse(null, e);
				if (e.Item == null)
					return null;
				if (e.Item != parsedItem)
					e.Item.os = FtpFileOs.Custom;
				return e.Item;
			}

			return parsedItem;
		}

		/// <summary>
		/// Returns string that represents this item.
		/// </summary>
		/// <returns>The name of the file or directory represented by this item.</returns>
		public override string ToString()
		{
			return Name;
		}

		#region properties
		/// <summary>
		/// Gets whether this object represents a directory on the server.
		/// </summary>
		public override bool IsDirectory { get { return type == FtpFileType.Directory; } }
		/// <summary>
		/// Gets whether this object represents a file on the server.
		/// </summary>
		public override bool IsFile { get { return type == FtpFileType.File; } }
		/// <summary>
		/// Gets whether a file or folder is a symbolic link.
		/// </summary>
		public override bool IsSymlink { get { return type == FtpFileType.Symlink || is_symlink; } }
		/// <summary>
		/// Gets the creation time of the current file or directory.
		/// </summary>
		public override DateTime CreationTime { get { return creation_time; } }
		/// <summary>
		/// Gets the time the current file or directory was last accessed.
		/// </summary>
		public override DateTime LastAccessTime { get { return DateTime.MinValue; } }
		/// <summary>
		/// Gets an absolute path of the item on the FTP server (including name of the item).
		/// </summary>
		public override string FullName { get { return full_name; } }
		/// <summary>
		/// Updates <see cref="FullName"/> of the item.
		/// </summary>
		/// <param name="newFullName">New remote absolute path to be used.</param>
		public override void UpdateFullName(string newFullName)
		{
			full_name = newFullName;
			// For "/a/b", name_pos is 2 and Name is "b". For "b", name_pos is -1 and Name is "b".
			name_pos = full_name.LastIndexOfAny(fs.DirectorySeparators);

			// Ignore a directory separator at the end of the path
			if (name_pos >= 0 && name_pos == (full_name.Length - 1))
			{
				// Steps back past the trailing separator and searches for the previous one. If
				// there is none, name_pos ends at -1 and Name is the whole string.
				name_pos--;
				while (name_pos >= 0 && !FileSystemPath.IsDirectorySeparator(full_name[name_pos], fs.DirectorySeparators))
					name_pos--;
			}
		}
		/// <summary>
		/// Gets the <see cref="Ftp"/> file system that this item belongs to.
		/// </summary>
		public override FileSystem FileSystem { get { return fs; } protected internal set { fs = (Ftp)value; } }
		/// <summary>
		/// Gets the <see cref="System.IO.FileAttributes"/> of the current <see cref="FtpFileInfo"/>.
		/// </summary>
		public override FileAttributes Attributes { get { return attributes; } }
		#endregion

		/// <summary>
		/// Determines whether the specified file information refers to the same item on the server.
		/// </summary>
		/// <param name="target">File information to compare with.</param>
		/// <returns><see langword="true"/> if source and destination file information refer to the same remote item; <see langword="false"/> otherwise.</returns>
		public override bool IsSameAs(FileInfoBase target)
		{
			FtpFileInfo targetItem = target as FtpFileInfo;
			// Items match only when they belong to the same Ftp instance and have an identical,
			// case-sensitive full path.
			return targetItem != null && fs == targetItem.FileSystem && targetItem.full_name == full_name;
		}

		/// <summary>
		/// Opens the file for reading if this item represents a file.
		/// </summary>
		/// <param name="share">The type of access other objects are allowed to have to the file. It should be FileShare.Read for FTP connections.</param>
		/// <returns>A read-only stream representing the current file.</returns>
		public override Stream OpenRead(FileShare share)
		{
			// The share argument is not used. Reading always starts at offset 0.
			return fs.GetStreamForReading(this, 0, null);
		}

		/// <summary>
		/// Opens the file for writing if this item represents a file.
		/// </summary>
		/// <param name="overwrite"><see langword="true"/> to overwrite existing file on the server; <see langword="false"/> to resume existing file from the last position.</param>
		/// <param name="share">Is not used by FTP component and it should be FileShare.None for FTP connections.</param>
		/// <returns>A write-only output stream.</returns>
		public override Stream OpenWrite(bool overwrite, FileShare share)
		{
			if (overwrite)
				return fs.GetStreamForWriting(this, 0, null);
			// Appending resumes at the cached Length. If the length was unknown, -1 is passed on.
			return fs.GetStreamForWriting(this, length, null);
		}
	}
}
