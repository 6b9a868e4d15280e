using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Text;
using ComponentPro.IO;

namespace ComponentPro.Net
{
  /// <summary>
  /// Represents information about a file in SFTP server.
  /// </summary>
  public class SftpFileInfo : FileInfoBase
  {
    #region Fields

    private Sftp fileSystem;
    private FileAttributes attributes;

    private string fullName;
    private int rootLen;

    private SftpFileAttributes data;

    private string rawPath;
    internal string originalPath;

    #endregion

    /// <summary>
    /// Adjusts attributes for server quirks. Type-less entries become regular files for the listed
    /// brands, or when implementsSleep is set. The WeOnlyDo brands also get their times shifted.
    /// </summary>
    internal void ApplyServerSettings(SftpServerBrand brand, bool implementsSleep)
    {
      if (implementsSleep || brand == SftpServerBrand.WeOnlyDo1 || brand == SftpServerBrand.WeOnlyDo2 || brand == SftpServerBrand.CoreFTP || brand == SftpServerBrand.PSFTPd)
      {
        this.data.TypelessToRegularFile();
      }

      if (brand == SftpServerBrand.WeOnlyDo1 || brand == SftpServerBrand.WeOnlyDo2)
      {
        this.data.ShiftTimesToLocalOffset();
      }
    }

    /// <summary>
    /// Builds a Unix-style listing line only when the server sent none; a raw line always wins.
    /// </summary>
    internal string GetListingLine(DateTime now)
    {
      if (this.rawPath != null)
      {
        return this.rawPath;
      }

      StringBuilder line = new StringBuilder();
      switch (this.FileType)
      {
        case SftpFileType.Directory:
          line.Append("drwx------   2 ");
          break;
        case SftpFileType.BlockDevice:
          line.Append("b---------   1 ");
          break;
        case SftpFileType.RegularFile:
          line.Append("-rw-------   1 ");
          break;
        case SftpFileType.Symlink:
          line.Append("lrwx------   1 ");
          break;
        default:
          line.Append("----------   1 ");
          break;
      }

      // The owner is padded to 8 characters so the columns line up. "no-user " is already 8
      // characters.
      if (this.Owner != null)
      {
        line.Append(this.Owner.PadRight(8));
      }
      else
      {
        line.Append("no-user ");
      }
      line.Append(' ');

      if (this.Group != null)
      {
        line.Append(this.Group.PadRight(8));
      }
      else
      {
        line.Append("no-group");
      }
      line.Append(' ');

      // The size is right-aligned in 9 characters using the invariant culture.
      line.Append(this.Length.ToString(CultureInfo.InvariantCulture).PadLeft(9));
      line.Append(' ');

      DateTime modified = this.LastWriteTime;
      // Dates in the current year and no more than a day ahead show the time of day; all others
      // show the year.
      if (now.Year == modified.Year && modified <= now.AddDays(1))
      {
        line.AppendFormat(CultureInfo.InvariantCulture, "{0:MMM dd HH:mm} ", modified);
      }
      else
      {
        line.AppendFormat(CultureInfo.InvariantCulture, "{0:MMM dd  yyyy} ", modified);
      }
      line.Append(this.Name);
      return line.ToString();
    }

    /// <summary>
    /// Reads a long name whose length prefix counts characters, not bytes. For example, a length of
    /// 2 over "é" (2 bytes) and "a" consumes 3 bytes.
    /// </summary>
    private static string ReadLongNameWithWorkaround(SftpDataReader packet)
    {
      uint length = packet.ReadUInt32();
      byte[] data = packet.GetBuffer();
      int index = packet.Position;
      int remaining = packet.Remaining;

      // Lengths above 0xffff are rejected before scanning.
      if (length > 0xffff)
      {
        throw new InvalidOperationException("Data too long.");
      }
      if (remaining < (long)length)
      {
        throw new InvalidOperationException("Not enough data.");
      }

      // The length is treated as a count of UTF-8 characters.
      for (int n = 0; n < length; n++)
      {
        int nextDigits = 0;

        // The lead byte alone sets the sequence length; continuation bytes are not checked. Any
        // lead byte outside the listed ranges aborts the read.
        byte next = data[index];
        if (next < 127)
        {
          nextDigits = 1;
        }
        else if (next >= 194 && next <= 223)
        {
          nextDigits = 2;
        }
        else if (next >= 224 && next <= 239)
        {
          nextDigits = 3;
        }
        else if (next >= 240 && next <= 244)
        {
          nextDigits = 4;
        }

        if (nextDigits == 0 || remaining < nextDigits)
        {
          throw new InvalidOperationException("Unable to apply workaround for WS_FTP SFTPv3 bug.");
        }

        index += nextDigits;
        remaining -= nextDigits;
      }

      // Bytes are consumed only here, counted from the original position.
      int filenameLength = index - packet.Position;
      byte[] filenameData = packet.ReadBytes(filenameLength);
      return Encoding.UTF8.GetString(filenameData, 0, filenameData.Length);
    }

    /// <summary>
    /// The directory attribute is derived from the file type in data, so data must be set before
    /// this call.
    /// </summary>
    private void Initialize(Sftp fileSystem, string fullPath)
    {
      this.fileSystem = fileSystem;
      this.UpdateFullName(fullPath);
      this.attributes = FileAttributes.Normal;
      if (this.IsDirectory)
      {
        this.attributes |= FileAttributes.Directory;
      }
    }

    /// <summary>
    /// Reads the name, then the long listing line for version 3 and earlier, then the attributes.
    /// This order matches the packet layout.
    /// </summary>
    internal SftpFileInfo(Sftp fileSystem, string path, SftpDataReader packet, int version, bool supportsShortFileNames)
    {
      string filename = packet.ReadString();
      if (version < 4)
      {
        if (!supportsShortFileNames)
        {
          this.rawPath = packet.ReadString();
        }
        else
        {
          this.rawPath = SftpFileInfo.ReadLongNameWithWorkaround(packet);
        }
      }
      this.data = new SftpFileAttributes(packet, version);
      // When path is null, the name is used as the full path unchanged.
      Initialize(fileSystem, path != null ? fileSystem.CombinePath(path, filename) : filename);
    }

    /// <summary>
    /// Initializes a new instance of the SftpFileInfo class on the specified path.
    /// </summary>
    /// <param name="fullPath">The fully qualified name of the file, or the relative file name. </param>
    public SftpFileInfo(Sftp fileSystem, string fullPath, SftpFileAttributes attrs)
    {
      this.data = attrs;
      Initialize(fileSystem, fullPath);
    }

    /// <summary>
    /// Initializes a new instance of the SftpFileInfo class that represents a virtual file and 
    /// supplies file attributes.
    /// </summary>
    /// <param name="fileSystem">File system instance this file belongs to.</param>
    /// <param name="fullName">Full path of file.</param>
    /// <param name="size">Size of file.</param>
    /// <param name="type">Type of file.</param>
    /// <param name="accessed">Date and time the file was last read.</param>
    /// <param name="modified">Date and time the file was last written to.</param>
    public SftpFileInfo(Sftp fileSystem, string fullName, long size, SftpFileType type, DateTime accessed, DateTime modified) 
      : this(fileSystem, fullName, size, type, accessed, modified, DateTime.MinValue)
    {
    }

    /// <summary>
    /// Initializes a new instance of the SftpFileInfo class that represents a virtual file and 
    /// supplies file attributes.
    /// </summary>
    /// <param name="fileSystem">File system instance this file belongs to.</param>
    /// <param name="fullName">Full path of file.</param>
    /// <param name="size">Size of file.</param>
    /// <param name="type">Type of file.</param>
    /// <param name="accessed">Date and time the file was last read.</param>
    /// <param name="modified">Date and time the file was last written to.</param>
    /// <param name="created">Date and time the file was created.</param>
    public SftpFileInfo(Sftp fileSystem, string fullName, long size, SftpFileType type, DateTime accessed, DateTime modified, DateTime created)
    {
      if (fullName == null)
      {
        throw new ArgumentNullException("fullName");
      }
      if (fullName.Length == 0)
      {
        throw new ArgumentException("Path cannot be empty.", fullName);
      }
      // A size of -1 is allowed; any other negative size is rejected.
      if (size < -1)
      {
        throw new ArgumentOutOfRangeException("size",
            size, "Argument is out of range of valid values.");
      }
      if (!Enum.IsDefined(typeof(SftpFileType), type))
      {
        throw new ArgumentOutOfRangeException("type",
            type, "Argument is out of range of valid values.");
      }
      if (accessed != DateTime.MinValue)
      {
        if (accessed.Year < 1970 || accessed.Year > 2099)
        {
          throw new ArgumentOutOfRangeException("accessed", accessed, string.Format("Argument is out of range of valid values. It must be in a range from {0} to {1}.", "1/1/1970", "12/31/2099"));
        }
      }
      if (modified != DateTime.MinValue)
      {
        if (modified.Year < 1970 || modified.Year > 2099)
        {
          throw new ArgumentOutOfRangeException("modified", modified, string.Format("Argument is out of range of valid values. It must be in a range from {0} to {1}.", "1/1/1970", "12/31/2099"));
        }
      }
      if (created != DateTime.MinValue)
      {
        if (created.Year < 1970 || created.Year > 2099)
        {
          throw new ArgumentOutOfRangeException("created", created, string.Format("Argument is out of range of valid values. It must be in a range from {0} to {1}.", "1/1/1970", "12/31/2099"));
        }
      }

      // The type bits are combined with all permission bits set.
      uint permissions = 0x1FF | (uint)type;
      this.data = new SftpFileAttributes(size, permissions, accessed, modified, created);
      Initialize(fileSystem, fullName);
    }

    /// <summary>
    /// Updates full name.
    /// </summary>
    /// <param name="newFullName">New full path of file or directory.</param>
    public override void UpdateFullName(string newFullName)
    {
      // rootLen is the index of the separator just before the name, or -1 if there is none.
      this.fullName = newFullName;
      this.rootLen = this.fullName.LastIndexOfAny(this.fileSystem.DirectorySeparators);

      // A trailing separator is skipped when looking for the start of the name.
      if (this.rootLen == this.fullName.Length - 1)
      {
        this.rootLen--;
        while (this.rootLen >= 0 && !FileSystemPath.IsDirectorySeparator(this.fullName[this.rootLen], fileSystem.DirectorySeparators))
        {
          this.rootLen--;
        }
      }
    }

    /// <summary>
    /// Gets the original relative path of item.
    /// </summary>
    public override string OriginalPath
    {
      get
      {
        return this.originalPath ?? base.OriginalPath;
      }
    }

    /// <summary>
    /// Gets the file system this item belongs to.
    /// </summary>
    public override FileSystem FileSystem
    {
      get
      {
        return this.fileSystem;
      }
      protected internal set
      {
        this.fileSystem = (Sftp)value;
      }
    }

    /// <summary>
    /// Gets the type of the file.
    /// </summary>
    public SftpFileType FileType
    {
      get
      {
        uint flags = this.data.RawPermissions & SftpFileAttributes.FileTypeMask;
        switch (flags)
        {
          case (uint)SftpFileType.CharacterDevice:
            return SftpFileType.CharacterDevice;
          case (uint)SftpFileType.Directory:
            return SftpFileType.Directory;
          case (uint)SftpFileType.BlockDevice:
            return SftpFileType.BlockDevice;
          case (uint)SftpFileType.RegularFile:
            return SftpFileType.RegularFile;
          case (uint)SftpFileType.Symlink:
            return SftpFileType.Symlink;
          case (uint)SftpFileType.Socket:
            return SftpFileType.Socket;
          default:
            return SftpFileType.Unknown;
        }
      }
    }

    /// <summary>
    /// Gets the creation time of the file.
    /// </summary>
    public override DateTime CreationTime
    {
      get
      {
        if (this.data.HasCreated)
        {
          return this.data.Created;
        }
        // Returns MinValue when the server did not send this time.
        return DateTime.MinValue;
      }
    }

    /// <summary>
    /// Gets the time the current file or directory was last accessed. 
    /// </summary>
    public override DateTime LastAccessTime
    {
      get
      {
        if (this.data.HasAccessed)
        {
          return this.data.Accessed;
        }
        return DateTime.MinValue;
      }
    }

    /// <summary>
    /// Gets  the last write time of the file.
    /// </summary>
    public override DateTime LastWriteTime
    {
      get
      {
        if (this.data.HasModified)
        {
          return this.data.LastWriteTime;
        }
        return DateTime.MinValue;
      }
    }

    /// <summary>
    /// Gets attributes of the current item.
    /// </summary>
    public override FileAttributes Attributes
    {
      get
      {
        return this.attributes;
      }
    }

    /// <summary>
    /// Gets the full path of the directory or file.
    /// </summary>
    public override string FullName
    {
      get
      {
        return this.fullName;
      }
    }

    /// <summary>
    /// Gets the name of the file.
    /// </summary>
    public override string Name
    {
      get
      {
        if (this.rootLen != -1)
        {
          return this.fullName.Substring(this.rootLen + 1);
        }
        else
        {
          return this.fullName;
        }
      }
    }

    public string RawName
    {
      get
      {
        if (this.rawPath != null)
        {
          return this.rawPath;
        }
        else
        {
          // Without a raw line from the server, the line is built using the current time.
          return this.GetListingLine(DateTime.Now);
        }
      }
      internal set
      {
        this.rawPath = value;
      }
    }

    /// <summary>
    /// Gets the full path to the SFTP file system object reference by symbolic link.
    /// </summary>
    public override string SymlinkPath
    {
      get
      {
        return this.fileSystem.GetSymlinkPath(this.fullName);
      }
    }

    protected override void Reset()
    {
      // A size of -1 marks the size as unknown. Cleared time flags make the time getters return
      // MinValue.
      this.data.size = -1;
      this.data.hasCreated = false;
      this.data.hasAccessed = false;
      this.data.hasModified = false;
      this.attributes = 0;
    }

    /// <summary>
    /// Gets the size of the current file in bytes.
    /// </summary>
    public override long Length
    {
      get
      {
        return this.data.Size;
      }
    }

    /// <summary>
    /// Gets the name of item's owner.
    /// </summary>
    public string Owner
    {
      get
      {
        return this.data.User;
      }
    }

    /// <summary>
    /// Gets the ID of item's owner.
    /// </summary>
    public int OwnerId
    {
      get
      {
        return this.data.UserId;
      }
    }

    /// <summary>
    /// Gets the ID of item's group.
    /// </summary>
    public int GroupId
    {
      get
      {
        return this.data.GroupId;
      }
    }

    /// <summary>
    /// Gets the name of item's group.
    /// </summary>
    public string Group
    {
      get
      {
        return this.data.Group;
      }
    }

    /// <summary>
    /// Gets the permissions of the item.
    /// </summary>
    public SftpFilePermissions Permissions
    {
      get
      {
        return this.data.Permissions;
      }
    }

    public override bool IsDirectory
    {
      get
      {
        return (this.data.RawPermissions & SftpFileAttributes.FileTypeMask) == (uint)SftpFileType.Directory;
      }
    }

    public override bool IsFile
    {
      get
      {
        uint flags = this.data.RawPermissions & SftpFileAttributes.FileTypeMask;
        // An entry with no file-type bits also counts as a file.
        return flags == (uint)SftpFileType.RegularFile || flags == 0;
      }
    }

    public override bool IsSymlink
    {
      get
      {
        return (this.data.RawPermissions & SftpFileAttributes.FileTypeMask) == (uint)SftpFileType.Symlink;
      }
    }

    protected internal override void ApplyPropertiesFromSync(FileInfoBase source, AsyncOperation asyncOp)
    {
      this.fileSystem.OnPreserveTime(this.fullName, source, asyncOp);
    }

    protected internal override bool RefreshSync(AsyncOperation asyncOp)
    {
      SftpFileInfo newInfo = (SftpFileInfo)this.fileSystem.GetItemInfoSync(this.fullName, GetItemInfoParts.All, asyncOp);
      if (newInfo == null)
      {
        return false;
      }
      // Takes the attribute object from the fresh result by reference.
      this.data = newInfo.data;
      this.attributes = newInfo.attributes;
      this.fullName = newInfo.fullName;
      this.rootLen = newInfo.rootLen;
      return true;
    }

    /// <summary>
    /// Returns a value indicating whether two instances point at the same file system item.
    /// </summary>
    /// <param name="info">Instance to compare to the current instance.</param>
    public override bool IsSameAs(FileInfoBase info)
    {
      SftpFileInfo item = info as SftpFileInfo;
      if (item != null)
      {
        // File systems are compared by reference.
        if ((object)this.fileSystem != item.FileSystem)
        {
          return false;
        }
        if (item.fullName != this.fullName)
        {
          return false;
        }
        return true;
      }
      return false;
    }

    /// <summary>
    /// Opens a stream for reading the file.
    /// </summary>
    /// <param name="share"></param>
    /// <returns></returns>
    public override Stream OpenRead(FileShare share)
    {
      return fileSystem.GetStreamForReading(this, 0, null);
    }

    /// <summary>
    /// Opens a stream for writing the file.
    /// </summary>
    /// <param name="overwrite"></param>
    /// <param name="share"></param>
    /// <returns></returns>
    public override Stream OpenWrite(bool overwrite, FileShare share)
    {
      if (overwrite)
      {
        return fileSystem.GetStreamForWriting(this, 0, null);
      }
      // Without overwrite, writing starts at the known size, so data is appended.
      return fileSystem.GetStreamForWriting(this, this.data.Size, null);
    }

    /// <summary>
    /// Returns the name of the current SftpFileInfo instance.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return Name;
    }
  }
}
