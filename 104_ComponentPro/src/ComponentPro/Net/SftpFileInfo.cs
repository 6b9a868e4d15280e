using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using System.Text;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents a file or directory on an SFTP server.
	/// </summary>
	[Serializable]
	public class SftpFileInfo : AbstractFileInfo
	{
		SftpFileAttributes attributes;
		string path;
		int nameIndex;
		FileAttributes fileAttributes;
		Sftp sftp;
		string longName;
		string symlinkPath;

		/// <summary>
		/// Gets the listing line used by the short formatter in <see cref="ToString()"/> method.
		/// </summary>
		internal string ListingLine
		{
			get
			{
				if (longName != null)
				{
					var line = longName;
					longName = null;
					return line;
				}

				return FormatListingLine(DateTime.Now);
			}
		}

		/// <summary>
		/// Gets the attributes of the file.
		/// </summary>
		public override FileAttributes Attributes
		{
			get { return fileAttributes; }
		}

		/// <summary>
		/// Gets the name of the file.
		/// </summary>
		/// <returns>A <b>string</b> containing the name of the file.</returns>
		public override string FullName
		{
			get { return path; }
		}

		/// <summary>
		/// Updates a complete name of the file.
		/// </summary>
		/// <param name="newFullName">The new name.</param>
		public override void UpdateFullName(string newFullName)
		{
			path = newFullName;
			// When there is no separator nameIndex is -1, and Name returns the whole path.
			nameIndex = path.LastIndexOfAny(sftp.DirectorySeparators);

			// For "/a/b/" the index points at the last slash, so the loop moves back to the slash
			// before "b"; Name then returns "b/".
			if (nameIndex == path.Length - 1)
			{
				// Directory with name ending by '/' character.
				nameIndex--;

				while (nameIndex >= 0 && !FileSystemPath.IsDirectorySeparator(path[nameIndex], sftp.DirectorySeparators))
					nameIndex--;
			}
		}

		/// <summary>
		/// Gets instance of <see cref="Sftp"/> class associated with this object.
		/// </summary>
		public override FileSystem FileSystem
		{
			get { return sftp; }
			internal set { sftp = (Sftp)value; }
		}

		/// <summary>
		/// The result looks like an "ls -l" line with fixed permission text; `now` decides whether
		/// the time or the year is shown.
		/// </summary>
		internal string FormatListingLine(DateTime now)
		{
			if (longName != null)
			{
				var line = longName;
				longName = null;
				return line;
			}

			var builder = new StringBuilder();

			switch (FileType)
			{
				case SftpFileType.Directory: builder.Append("drwx------   2 "); break;
				// Symlinks are shown with a leading 'd' as well.
				case SftpFileType.Symlink: builder.Append("drwx------   1 "); break;
				case SftpFileType.RegularFile: builder.Append("-rw-------   1 "); break;
				case SftpFileType.BlockDevice: builder.Append("b---------   1 "); break;
				default: builder.Append("----------   1 "); break;
			}

			// Names are padded to 8 columns; "no-user " and "no-group" are 8 characters too, so
			// the columns stay lined up.
			if (User != null)
				builder.Append(User.PadRight(8));
			else
				builder.Append("no-user ");

			builder.Append(' ');

			if (Group != null)
				builder.Append(Group.PadRight(8));
			else
				builder.Append("no-group");

			builder.Append(' ');
			builder.Append(Length.ToString(CultureInfo.InvariantCulture).PadLeft(9));
			builder.Append(' ');

			var modified = LastWriteTime;

			// A date more than one day ahead of now shows the year even if it falls in the current
			// year.
			if (now.Year != modified.Year || modified > now.AddDays(1))
				// Show the year when the file is not from the current year or lies in the future.
				builder.AppendFormat(CultureInfo.InvariantCulture, "{0:MMM dd  yyyy} ", modified);
			else
				builder.AppendFormat(CultureInfo.InvariantCulture, "{0:MMM dd HH:mm} ", modified);

			builder.Append(Name);

			return builder.ToString();
		}

		/// <summary>
		/// Remote file name.
		/// </summary>
		public override string Name
		{
			get
			{
				if (nameIndex != -1)
					return path.Substring(nameIndex + 1);

				return path;
			}
		}

		/// <summary>
		/// Gets a file path that symlink points to.
		/// </summary>
		public override string SymlinkPath
		{
			get
			{
				// The target is looked up on the server on first use and then cached; for anything
				// that is not a symlink this stays null.
				if (symlinkPath == null && IsSymlink)
					symlinkPath = sftp.GetSymlinkPath(path);

				return symlinkPath;
			}
		}

		/// <summary>
		/// Size of the file in bytes.
		/// </summary>
		public override long Length
		{
			get { return attributes.Size; }
		}

		/// <summary>
		/// The file owner id.
		/// </summary>
		public int UserId
		{
			get { return attributes.UserId; }
		}

		/// <summary>
		/// Id of the group that owns the file.
		/// </summary>
		public int GroupId
		{
			get { return attributes.GroupId; }
		}

		/// <summary>
		/// Name of the file owner.
		/// </summary>
		public string User
		{
			get { return attributes.UserName; }
		}

		/// <summary>
		/// Name of the group that owns the file.
		/// </summary>
		public string Group
		{
			get { return attributes.Group; }
		}

		/// <summary>
		/// The file permissions.
		/// </summary>
		public SftpFilePermissions Permissions
		{
			get { return attributes.Permissions; }
		}

		/// <summary>
		/// Gets the time when the current file or directory was last accessed.
		/// </summary>
		public override DateTime LastAccessTime
		{
			// DateTime.MinValue stands for a time the server did not send.
			get { return attributes.HasAccessTime ? attributes.AccessTime : DateTime.MinValue; }
		}

		/// <summary>
		/// Gets the time when the current file or directory was last written to. 
		/// </summary>
		public override DateTime LastWriteTime
		{
			get { return attributes.HasModifyTime ? attributes.LastWriteTime : DateTime.MinValue; }
		}

		/// <summary>
		/// Gets the creation time of the current file or directory.
		/// </summary>
		public override DateTime CreationTime
		{
			get { return attributes.HasCreateTime ? attributes.CreationTime : DateTime.MinValue; }
		}

		/// <summary>
		/// Gets a file type.
		/// </summary>
		public SftpFileType FileType
		{
			get
			{
				switch (attributes.Mode & 0xF000)
				{
					case (int)SftpFileType.CharacterDevice: return SftpFileType.CharacterDevice;
					case (int)SftpFileType.Directory: return SftpFileType.Directory;
					case (int)SftpFileType.BlockDevice: return SftpFileType.BlockDevice;
					case (int)SftpFileType.RegularFile: return SftpFileType.RegularFile;
					case (int)SftpFileType.Symlink: return SftpFileType.Symlink;
					case (int)SftpFileType.Socket: return SftpFileType.Socket;
					default: return SftpFileType.Unknown;
				}
			}
		}

		internal void AdjustTimes(SftpServerType serverType)
		{
			attributes.AdjustTimes(serverType);
		}

		/// <summary>
		/// Gets a <b>Boolean</b> value determining whether this object represents a directory.
		/// </summary>
		public override bool IsDirectory
		{
			get { return (attributes.Mode & 0xF000) == 0x4000; }
		}

		/// <summary>
		/// Gets a <b>Boolean</b> value determining whether this object represents a file.
		/// </summary>
		public override bool IsFile
		{
			get
			{
				// A type of 0 counts as a file as well.
				uint type = attributes.Mode & 0xF000;

				return type == 0x8000 || type == 0;
			}
		}

		/// <summary>
		/// Gets a <b>Boolean</b> value determining whether this object represents a symlink.
		/// </summary>
		public override bool IsSymlink
		{
			get { return (attributes.Mode & 0xF000) == 0xA000; }
		}

		/// <summary>
		/// The count is read as characters, then each UTF-8 lead byte is stepped over to turn it
		/// into a byte length. For "é" the count is 1 but the byte length is 2.
		/// </summary>
		static string ReadLongNameWorkaround(SshDataReader reader)
		{
			// Some SFTP v3 servers send the length of the long name in characters
			// instead of bytes. The UTF-8 sequences are counted to find the real
			// number of bytes.

			uint charCount = reader.ReadUInt32();
			var buffer = reader.GetBuffer();
			int position = reader.Position;
			int remaining = reader.Remaining;

			// This cap stops a huge count from driving the loop.
			if (charCount > ushort.MaxValue)
				throw new InvalidOperationException("Data too long.");

			// Each character takes at least one byte, so fewer bytes left than the count is a
			// fault right away.
			if (remaining < charCount)
				throw new InvalidOperationException("Not enough data.");

			for (int i = 0; i < charCount; i++)
			{
				// Assume the string is properly formed UTF-8 encoded string.

				int sequenceLength = 0;
				byte lead = buffer[position];

				// Any lead byte outside the listed ranges gives a length of 0 and throws.
				if (lead < 0x7F)
					sequenceLength = 1;
				else if (lead >= 0xc2 && lead <= 0xdf)
					sequenceLength = 2;
				else if (lead >= 0xe0 && lead <= 0xef)
					sequenceLength = 3;
				else if (lead >= 0xf0 && lead <= 0xf4)
					sequenceLength = 4;

				if (sequenceLength == 0 || remaining < sequenceLength)
					throw new InvalidOperationException("Cannot apply a workaround for the WS_FTP SFTPv3 bug that transmits wrong number of bytes for directory listing.");

				position += sequenceLength;
				remaining -= sequenceLength;
			}

			int byteCount = position - reader.Position;
			var data = reader.ReadBytes(byteCount);
			return Encoding.UTF8.GetString(data, 0, data.Length);
		}

		internal SftpFileInfo(Sftp client, string directory, SshDataReader reader, int version, bool fixLongNameLength)
		{
			sftp = client;
			string name = reader.ReadString();

			// Only versions below 4 carry the long name between the name and the attributes; it
			// has to be read before the attributes.
			if (version < 4)
			{
				if (!fixLongNameLength)
					longName = reader.ReadString();
				else
					longName = ReadLongNameWorkaround(reader);
			}

			attributes = new SftpFileAttributes(reader, version);

			// Files from server are always normal files.
			fileAttributes = FileAttributes.Normal;

			if (IsDirectory)
				fileAttributes |= FileAttributes.Directory;

			// sftp has to be set before this call, since UpdateFullName uses its separators.
			UpdateFullName(directory != null ? client.CombinePath(directory, name) : name);
		}

		/// <summary>
		/// Initializes new instance of <see cref="SftpFileInfo"/> class.
		/// </summary>
		internal SftpFileInfo()
		{
		}

		/// <summary>
		/// Initializes new instance of <see cref="SftpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">The file system.</param>
		/// <param name="fullPath">The full path of the file.</param>
		/// <param name="attrs">The file attributes.</param>
		public SftpFileInfo(Sftp fileSystem, string fullPath, SftpFileAttributes attrs)
		{
			sftp = fileSystem;
			UpdateFullName(fullPath);
			attributes = attrs;

			// Files from server are always normal files.
			fileAttributes = FileAttributes.Normal;

			if (IsDirectory)
				fileAttributes |= FileAttributes.Directory;
		}

		/// <summary>
		/// Initializes new instance of <see cref="SftpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">The file system.</param>
		/// <param name="fullName">The fully qualified path of the new file or directory.</param>
		/// <param name="size">The size of file.</param>
		/// <param name="type">Type of the file.</param>
		/// <param name="accessed">Last access time.</param>
		/// <param name="modified">Last modification time.</param>
		public SftpFileInfo(Sftp fileSystem, string fullName, long size, SftpFileType type, DateTime accessed, DateTime modified)
			: this(fileSystem, fullName, size, type, accessed, modified, DateTime.MinValue)
		{
		}

		/// <summary>
		/// Initializes new instance of <see cref="SftpFileInfo"/> class.
		/// </summary>
		/// <param name="fileSystem">The file system.</param>
		/// <param name="fullName">The fully qualified path of the new file or directory.</param>
		/// <param name="size">The size of file.</param>
		/// <param name="type">Type of the file.</param>
		/// <param name="accessed">Last access time.</param>
		/// <param name="created">File creation time.</param>
		/// <param name="modified">Last modification time.</param>
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "type")]
		public SftpFileInfo(Sftp fileSystem, string fullName, long size, SftpFileType type, DateTime accessed, DateTime modified, DateTime created)
		{
			if (fullName == null)
				throw new ArgumentNullException("fullName");

			if (fullName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "fullName");

			// -1 is allowed, presumably as an unknown size.
			if (size < -1)
				throw new ArgumentOutOfRangeException("size", size, "Argument is out of range of valid values.");

			if (!Enum.IsDefined(typeof(SftpFileType), type))
				throw new System.ArgumentOutOfRangeException("type", type, "Argument is out of range of valid values.");

			if (accessed != DateTime.MinValue)
			{
				if (accessed.Year < 1970 || accessed.Year > 2099)
					throw new System.ArgumentOutOfRangeException("accessed", accessed, string.Format("Argument is out of range of valid values. It must be in a range from {0} to {1}.", "1/1/1970", "12/31/2099"));
			}

			if (modified != DateTime.MinValue)
			{
				if (modified.Year < 1970 || modified.Year > 2099)
					throw new System.ArgumentOutOfRangeException("modified", modified, string.Format("Argument is out of range of valid values. It must be in a range from {0} to {1}.", "1/1/1970", "12/31/2099"));
			}

			if (created != DateTime.MinValue)
			{
				if (created.Year < 1970 || created.Year > 2099)
					throw new System.ArgumentOutOfRangeException("created", created, string.Format("Argument is out of range of valid values. It must be in a range from {0} to {1}.", "1/1/1970", "12/31/2099"));
			}

			// Attributes for new file (or folder).
			uint mode = 0x01FF/* -rwxrwxrwx */ | (uint)type;
			attributes = new SftpFileAttributes(size, mode, accessed, modified, created);
			sftp = fileSystem;
			UpdateFullName(fullName);
			fileAttributes = FileAttributes.Normal;

			if (IsDirectory)
				fileAttributes |= FileAttributes.Directory;
		}

		internal override void MoveToCore(AbstractFileInfo destination, AsyncOperation asyncOperation)
		{
			sftp.MoveFileCore(path, destination, asyncOperation);
		}

		internal override bool RefreshCore(AsyncOperation asyncOperation)
		{
			var info = (SftpFileInfo)sftp.GetFileInfoCore(path, asyncOperation);

			if (info == null)
				return false;

			// The fields are copied rather than the object replaced, so references held elsewhere
			// stay valid. longName is left as it is.
			attributes = info.attributes;
			fileAttributes = info.fileAttributes;
			path = info.path;
			nameIndex = info.nameIndex;
			symlinkPath = info.symlinkPath;

			return true;
		}

		/// <summary>
		/// Determines whether this <see cref="FileInfo"/> instance represents the same file as <paramref name="info"/> does.
		/// </summary>
		/// <param name="info">The <see cref="FileInfo"/> object to compare this object to.</param>
		/// <returns><b>true</b> if both objects represents the same file; otherwise <b>false</b>.</returns>
		public override bool IsSameAs(AbstractFileInfo info)
		{
			var other = info as SftpFileInfo;

			// Paths are compared exactly, with case mattering; the file system object is not
			// compared.
			return other != null && other.path == path;
		}

		/// <summary>
		/// Creates a read-only <see cref="System.IO.Stream"/> object.
		/// </summary>
		/// <param name="share">File sharing settings.</param>
		/// <returns>New <see cref="System.IO.Stream"/> object.</returns>
		public override Stream OpenRead(FileShare share)
		{
			return sftp.OpenReadCore(this, 0, null);
		}

		/// <summary>
		/// Creates or opens a write-only <see cref="System.IO.Stream"/> object.
		/// </summary>
		/// <param name="overwrite">File opening settings.</param>
		/// <param name="share">File sharing settings.</param>
		/// <returns>New <see cref="System.IO.Stream"/> object.</returns>
		public override Stream OpenWrite(bool overwrite, FileShare share)
		{
			if (overwrite)
				return sftp.OpenWriteCore(this, 0, null);

			// Without overwrite, writing begins at the cached size, which works as an append.
			return sftp.OpenWriteCore(this, attributes.Size, null);
		}
	    
		/// <summary>
		/// Returns a string that represents the current <see cref="AbstractFileInfo"/> object.
		/// </summary>
		/// <returns>A string that represents the current <see cref="AbstractFileInfo"/> object.</returns>
		public override string ToString()
		{
			return Name;
		}
	}
}
