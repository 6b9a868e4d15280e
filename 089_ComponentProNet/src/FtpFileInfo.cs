namespace ComponentPro.Net
{
	using System;
	using System.IO;
	using System.ComponentModel;
	using ComponentPro.IO;

	/// <summary>
	/// Provides values and notes for an FTP item.
	/// </summary>
	public class FtpFileInfo : AbstractFileInfo
	{
		/// <summary>
		/// Shared by every instance and every Ftp object: a handler added here sees all parsed
		/// lines.
		/// </summary>
		private static FtpItemParseEventHandler fItemParse;
		private long fSize;
		private FileAttributes fAttributes;
		private FtpFileType fType;
		private bool fIsSymlink;
		private string fSymlinkPath;
		private DateTime fLastWriteTime;
		private DateTime fCreationTime;
		private FtpFileOs fOs;
		private FtpFilePermissions fPermissions;
		private string fOwner;
		private string fGroup;
		private Ftp fFtp;
		private string fFullName;
		private int fNameIndex;

		/// <summary>
		/// Occurs when Ultimate FTP tries to parse an FTP item.
		/// </summary>
		public static event FtpItemParseEventHandler ItemParse
		{
			add
			{
				// Lock-free add: retry until no other thread replaced the delegate between the
				// read and the swap, so concurrent subscriptions are not lost.
				while (true)
				{
					FtpItemParseEventHandler original = fItemParse;
					FtpItemParseEventHandler value2 = (FtpItemParseEventHandler)Delegate.Combine(original, value);
					FtpItemParseEventHandler current = global::System.Threading.Interlocked.CompareExchange<FtpItemParseEventHandler>(ref fItemParse, value2, original);
					if ((object)current == (object)original)
						break;
				}
			}
			remove
			{
				// Same retry loop as add, so a concurrent subscribe or unsubscribe is never
				// overwritten.
				while (true)
				{
					FtpItemParseEventHandler original = fItemParse;
					FtpItemParseEventHandler value2 = (FtpItemParseEventHandler)Delegate.Remove(original, value);
					FtpItemParseEventHandler current = global::System.Threading.Interlocked.CompareExchange<FtpItemParseEventHandler>(ref fItemParse, value2, original);
					if ((object)current == (object)original)
						break;
				}
			}
		}

		/// <summary>
		/// Gets the name of the FTP item.
		/// </summary>
		public override string Name
		{
			get
			{
				// fNameIndex is -1 when the path has no separator, in which case the whole path is
				// the name.
				if (fNameIndex != -1)
					return fFullName.Substring(fNameIndex + 1);
				return fFullName;
			}
		}

		/// <summary>
		/// Gets the type of the FTP item.
		/// </summary>
		public FtpFileType Type
		{
			get { return fType; }
		}

		/// <summary>
		/// Gets the name and path of the file or directory that this symlink (symbolic link) refers to. Returns null if
		/// this file is not a symlink.
		/// </summary>
		public override string SymlinkPath
		{
			get { return fSymlinkPath; }
		}

		/// <summary>
		/// Gets the size of the FTP item in bytes if this file, -1 if this is a directory.
		/// </summary>
		public override long Length
		{
			get { return fSize; }
		}

		/// <summary>
		/// Gets the last modification time of the FTP item.
		/// </summary>
		public override DateTime LastWriteTime
		{
			get { return fLastWriteTime; }
		}

		/// <summary>
		/// Gets the operating system of the remote server. Used for parsing LIST directory list lines.
		/// </summary>
		public FtpFileOs System
		{
			get { return fOs; }
			set { fOs = value; }
		}

		/// <summary>
		/// Gets the raw permissions of the item. For caption infomation, use the Permissionstring
		/// property.
		/// </summary>
		public FtpFilePermissions Permissions
		{
			get { return fPermissions; }
		}

		/// <summary>
		/// Gets a string representing the permissions of the item. For example:
		/// drxwrwxrwx.
		/// </summary>
		public string PermissionsString
		{
			get { return GetPermissionsString(fPermissions); }
		}

		/// <summary>
		/// The owner of this file, if known.
		/// </summary>
		public string Owner
		{
			get { return fOwner; }
		}

		/// <summary>
		/// The group of this file, if known.
		/// </summary>
		public string Group
		{
			get { return fGroup; }
		}

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">The FTP file system.</param>
		/// <param name="fullName">The full name of the file.</param>
		/// <param name="size">The size of the file.</param>
		/// <param name="type">The type of the file.</param>
		/// <param name="lastWriteTime">The last modification time of the file.</param>
		/// <param name="creationTime">The creation time of the file.</param>
		public FtpFileInfo(Ftp fileSystem, string fullName, long size, FtpFileType type, DateTime lastWriteTime,
		                   DateTime creationTime)
			: this(fileSystem, FtpFileOs.Unknown, fullName, size, type, false, lastWriteTime, creationTime, null, FtpFilePermissions.None, null, null)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">The FTP file system.</param>
		/// <param name="os">The operating system of the item.</param>
		/// <param name="fullName">The full name of the item.</param>
		/// <param name="size">The size of the item.</param>
		/// <param name="type">The type of the item.</param>
		/// <param name="isSymlink">
		/// <c>true</c> to display the item as symlink in the user interface; otherwise <c>false</c>.
		/// </param>
		/// <param name="lastModified">The last modification time of the item.</param>
		/// <param name="creationTime">The creation time of the item.</param>
		/// <param name="symlinkPath">The reference path of the item, if it is a symlink.</param>
		/// <param name="permissions">The permissions and modes of the item.</param>
		/// <param name="owner">The owner of the item.</param>
		/// <param name="group">The group of the item.</param>
		/// <exception cref="ArgumentException">
		///  <paramref name="symlinkPath"/> is empty.
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		///  <paramref name="size"/> is less than -1.- or -
		///  <paramref name="type"/> is not a member of the FtpFileType enumeration.
		/// </exception>
		/// <exception cref="ArgumentNullException">
		///  <paramref name="type"/> is set to Symlink and <paramref name="symlinkPath"/> is <see langword="null" />.
		/// </exception>
		public FtpFileInfo(Ftp fileSystem, FtpFileOs os, string fullName, long size, FtpFileType type,
		                   bool isSymlink, DateTime lastModified,
		                   DateTime creationTime, string symlinkPath, FtpFilePermissions permissions, string owner,
		                   string group)
		{
			// Validation happens before any field is assigned, so a rejected argument never leaves
			// a half-built item.
			ComponentPro.IO.FileSystemPath.ValidateRemotePath(fullName, "fullName");
			if (symlinkPath != null && symlinkPath.Length == 0)
				throw new ArgumentException(String.Format("Argument cannot be empty.", "symlinkPath"), "symlinkPath");
			// -1 is allowed and marks a directory or unknown size; anything lower is rejected.
			if (size < -1)
				throw new ArgumentOutOfRangeException("size", size, "Argument is out of range of valid values.");
			if (!Enum.IsDefined(typeof (FtpFileType), type))
				throw new ArgumentOutOfRangeException("type",
				                                      type, "Argument is out of range of valid values.");
			// A Symlink type needs a target; isSymlink alone does not need one.
			if (type == FtpFileType.Symlink && symlinkPath == null)
				throw new ArgumentNullException("symlinkPath");

			fFtp = fileSystem;
			fOs = os;
			// UpdateFullName reads fFtp.DirectorySeparators, so fFtp must be assigned before this
			// call.
			UpdateFullName(fullName);
			fSize = size;
			fType = type;
			fIsSymlink = isSymlink;
			fLastWriteTime = lastModified;
			fCreationTime = creationTime;
			fSymlinkPath = symlinkPath;
			this.fPermissions = permissions;
			fOwner = owner;
			fGroup = group;
			// Attributes are derived only from the type here and again copied in InternalFindInfo;
			// Directory is added only for FtpFileType.Directory.
			fAttributes = FileAttributes.Normal;
			if (IsDirectory)
				fAttributes |= FileAttributes.Directory;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">The FTP file system.</param>
		/// <param name="os">The operating system of the item.</param>
		/// <param name="filename">The full name of the item.</param>
		/// <param name="size">The size of the item.</param>
		/// <param name="type">The type of the item.</param>
		/// <param name="lastModified">The last modification time of the item.</param>
		/// <param name="creationTime">The creation time of the item.</param>
		/// <param name="symlinkPath">The path and name of the item that the symlink references.</param>
		public FtpFileInfo(Ftp fileSystem, FtpFileOs os, string filename, long size, FtpFileType type, DateTime lastModified, DateTime creationTime,
		                   string symlinkPath)
			: this(fileSystem, os, filename, size, type, false, lastModified, creationTime, symlinkPath, FtpFilePermissions.None, null, null)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">The FTP file system.</param>
		/// <param name="os">The operating system of the item.</param>
		/// <param name="filename">The full name of the item.</param>
		/// <param name="size">The size of the item.</param>
		/// <param name="type">The type of the item.</param>
		public FtpFileInfo(Ftp fileSystem, FtpFileOs os, string filename, long size, FtpFileType type)
			: this(fileSystem, os, filename, size, type, false, DateTime.MinValue, DateTime.MinValue, null, FtpFilePermissions.None, null, null)
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">The file system to which this item belongs.</param>
		/// <param name="rawLine">The raw directory line of the item.</param>
		/// <param name="os">The operating system of the item.</param>
		/// <param name="fullName">The full name of the item.</param>
		/// <param name="size">The size of the item.</param>
		/// <param name="type">The type of the item.</param>
		/// <param name="isSymlink">
		/// <c>true</c> to display the item as symlink in the user interface; otherwise <c>false</c>.
		/// </param>
		/// <param name="lastModified">The last modification time of the item.</param>
		/// <param name="creationTime">The creation time of the item.</param>
		/// <param name="symlinkPath">The path and name of the item that the symlink references.</param>
		/// <param name="permissions">The permissions and modes of the item.</param>
		/// <param name="owner">The owner of the item.</param>
		/// <param name="group">The group of the item.</param>
		public FtpFileInfo(Ftp fileSystem, string rawLine, FtpFileOs os, string fullName, long size, FtpFileType type,
		                   bool isSymlink, DateTime lastModified, DateTime creationTime, string symlinkPath,
		                   FtpFilePermissions permissions, string owner, string group)
			: this(fileSystem, os, fullName, size, type, isSymlink, lastModified, creationTime, symlinkPath, permissions, owner, group)
		{ }
		#endregion

		/// <summary>
		/// Parses an FTP directory list line and retrieves latest info as a <see cref="FtpFileInfo"/> object.
		/// </summary>
		/// <param name="fileSystem">The file system to which this item belongs.</param>
		/// <param name="rawLine">The directory list line to parse.</param>
		/// <returns>A <see cref="FtpFileInfo"/> containing the information extracted from the specified line, or null if the line is invalid.</returns>
		public static FtpFileInfo Parse(Ftp fileSystem, string rawLine)
		{
			return Parse(fileSystem, rawLine, FtpListingCommand.List);
		}

		/// <summary>
		/// Parses an FTP directory list line with the specified type and retrieves latest info as a <see cref="FtpFileInfo"/> object.
		/// </summary>
		/// <param name="fileSystem">The file system to which this item belongs.</param>
		/// <param name="rawLine">The directory list line to parse.</param>
		/// <param name="listingType">The listing type.</param>
		/// <returns>A <see cref="FtpFileInfo"/> containing the information extracted from the specified line, or null if the line is invalid.</returns>
		public static FtpFileInfo Parse(Ftp fileSystem, string rawLine, FtpListingCommand listingType)
		{
			FtpFileInfo info = FtpLineParser.ParseLine(fileSystem, rawLine, listingType);
			// Handlers may replace the parsed item or set Item to null to drop the line, even when
			// the built-in parser returned null.
			if (fItemParse != null)
			{
				FtpItemParseEventArgs e = new FtpItemParseEventArgs(fileSystem.fAsyncOp, rawLine, info);
				fItemParse(null, e);
				if (e.Item == null)
					return null;
				// A replacement item is marked Custom so callers can tell it did not come from the
				// built-in parser.
				if (e.Item != info)
					e.Item.System = FtpFileOs.Custom;
				return e.Item;
			}
			return info;
		}

		/// <summary>
		/// Returns the Name property value.
		/// </summary>
		/// <returns>A String that represents this instance.</returns>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Gets a value indicating whether this item is a directory.
		/// </summary>
		public override bool IsDirectory
		{
			get { return fType == FtpFileType.Directory; }
		}

		/// <summary>
		/// Gets a value indicating whether this item is a file.
		/// </summary>
		public override bool IsFile
		{
			get { return fType == FtpFileType.File; }
		}

		/// <summary>
		/// Gets a value indicating whether this item is a symlink.
		/// </summary>
		public override bool IsSymlink
		{
			// True either for a Symlink type or for an item of another type flagged as a link,
			// such as a linked directory.
			get { return fType == FtpFileType.Symlink || fIsSymlink; }
		}

		/// <summary>
		/// Gets the creation time of the FTP item.
		/// </summary>
		public override DateTime CreationTime
		{
			get { return fCreationTime; }
		}

		/// <summary>
		/// Gets the time of the last access to the FTP item.
		/// </summary>
		public override DateTime LastAccessTime
		{
			get { return DateTime.MinValue; }
		}

		/// <summary>
		/// Gets the full path and the name of the item.
		/// </summary>
		public override string FullName
		{
			get { return fFullName; }
		}

		/// <summary>
		/// Updates the full raw path of the item with the speacified raw path.
		/// </summary>
		/// <param name="newFullName">The new raw path of the item.</param>
		public override void UpdateFullName(string newFullName)
		{
			fFullName = newFullName;
			// Example: "/a/b/" first finds index 4 (the trailing separator); the loop then steps
			// back to index 2, so Name gives "b/".
			fNameIndex = fFullName.LastIndexOfAny(fFtp.DirectorySeparators);
			if (fNameIndex == fFullName.Length - 1)
			{
				// Directory. Skip till second last /
				fNameIndex--;
				// With no earlier separator the loop stops at -1, and Name returns the whole
				// string.
				while (fNameIndex >= 0 && !IO.FileSystemPath.IsDirectorySeparatorChar(fFullName[fNameIndex], fFtp.DirectorySeparators))
					fNameIndex--;
			}
		}

		/// <summary>
		/// Gets the file system to which the item belongs.
		/// </summary>
		public override IO.FileSystem FileSystem
		{
			get { return fFtp; }
			internal set { fFtp = (Ftp)value; }
		}

		/// <summary>
		/// Gets the attributes of the item.
		/// </summary>
		public override FileAttributes Attributes
		{
			get { return fAttributes; }
		}

		/// <summary>
		/// Gets a string representing a set of permissions.
		/// </summary>
		/// <param name="permissions">The <see cref="FtpFilePermissions"/> to get string from.</param>
		/// <returns>A sring representing those permissions.</returns>
		public static string GetPermissionsString(FtpFilePermissions permissions)
		{
			int p = (int)permissions;
			string r = "";
			// Each pass handles one 3-bit group from lowest to highest, prepending x, w, r; e.g.
			// 0x1ED (octal 755) gives "rwxr-xr-x". Only nine bits are read; no type letter is
			// produced.
			for (int i = 0; i < 3; i++)
			{
				if ((p & (1 << i * 3)) != 0)
					r = 'x' + r;
				else
					r = '-' + r;
				if ((p & (2 << i * 3)) != 0)
					r = 'w' + r;
				else
					r = '-' + r;
				if ((p & (4 << i * 3)) != 0)
					r = 'r' + r;
				else
					r = '-' + r;
			}
			return r;
		}

		internal override void InternalMove(AbstractFileInfo oldItem, AsyncOperation asyncOp)
		{
			// Items without a known time (MinValue) are skipped, so no bogus timestamp is written.
			if (fFtp.RestoreFileProperties && oldItem.LastWriteTime != DateTime.MinValue)
			{
				// The time is shifted by the offset between the two file systems so the copy shows
				// the same moment on the server.
				TimeSpan diff = FileSystem.TimeDifference(oldItem.FileSystem, fFtp);
				try
				{
					fFtp.SetLastWriteTimeUtc(fFullName, oldItem.LastWriteTime + diff, asyncOp);
				}
				catch (Exception ex)
				{
					fFtp.TraceWriteLine(ComponentPro.Diagnostics.TraceEventType.Error, 0, "The '{0}' operation is not supported.. Error: " + ex.Message, "SetLastWriteTime");
				}
			}
		}

		internal override bool InternalFindInfo(AsyncOperation asyncOp)
		{
			// Refreshes every field from the server; returns false and leaves this item untouched
			// when the server has no entry.
			FtpFileInfo i = (FtpFileInfo)fFtp.GetItemInfo1(fFullName, asyncOp);
			if (i == null)
				return false;
			fSize = i.Length;
			fType = i.Type;
			fIsSymlink = i.fIsSymlink;
			fSymlinkPath = i.SymlinkPath;
			fLastWriteTime = i.LastWriteTime;
			fCreationTime = i.CreationTime;
			fOs = i.fOs;
			fPermissions = i.Permissions;
			fOwner = i.Owner;
			fGroup = i.Group;
			fAttributes = i.fAttributes;
			fFullName = i.fFullName;
			fNameIndex = i.fNameIndex;
			return true;
		}

		/// <summary>
		/// Determines whether the specified <see cref="AbstractFileInfo"/> is the
		/// same as the current instance.
		/// </summary>
		/// <param name="target">The <see cref="AbstractFileInfo"/> to compare with.</param>
		/// <returns><c>true</c> if case sensitive <see cref="FullName"/> properties of both <see cref="AbstractFileInfo"/> objects
		/// are the same; otherwise <c>false</c>.</returns>
		public override bool IsSameAs(AbstractFileInfo target)
		{
			FtpFileInfo i = target as FtpFileInfo;
			// Ordinal, case-sensitive comparison of full paths; items of other file system types
			// never match.
			return i != null && i.fFullName == fFullName;
		}

		/// <summary>
		/// Opens the item for reading.
		/// </summary>
		/// <param name="share">The FileShare mode for the file.</param>
		/// <returns>The opened file stream.</returns>
		public override Stream OpenRead(FileShare share)
		{
			return fFtp.InternalOpenRead(this, 0, null);
		}

		/// <summary>
		/// Opens the item in write mode.
		/// </summary>
		/// <param name="overwrite">
		/// <c>true</c> to overwrite the file;
		/// <c>false</c> to start writing at the end of the file.
		/// </param>
		/// <param name="share">The FileShare mode for the file.</param>
		/// <returns>The opened file stream.</returns>
		public override Stream OpenWrite(bool overwrite, FileShare share)
		{
			if (overwrite)
				return fFtp.InternalOpenWrite(this, 0, null);
			// Appending starts at the cached size, so a stale fSize writes at the wrong offset;
			// call InternalFindInfo first if the remote file may have changed.
			return fFtp.InternalOpenWrite(this, fSize, null);
		}
	}
}
