/*
 * Holds SFTP file attributes and converts them to and from the packet layout, which depends on the
 * protocol version: from version 4 the block carries a type byte, owner and group as strings and
 * 64-bit times, while earlier versions use numeric IDs and 32-bit access and modify times. The
 * reading constructor consumes fields in the order its flag bits announce them, and Write emits
 * them in that same order after adjusting the flags for the target version and server brand. Times
 * are kept as unsigned Unix seconds with a has* marker each, and setters add the matching flag so
 * that Write sends the field. SftpFileSystemInfo turns block counts from the server into byte
 * totals.
 */
using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents file attributes returned by SFTP server.
	/// </summary>
	public partial class SftpFileAttributes
	{
		#region Fields

		/// <summary>
		/// Type bits of the permissions word; the reading constructor, Write, TypelessToRegularFile
		/// and SftpFileInfo's FileType and Is* checks all compare against this mask.
		/// </summary>
		internal const uint FileTypeMask = 0xF000;
		/// <summary>
		/// The Permissions getter keeps only these bits, so the type bits never reach callers
		/// through it.
		/// </summary>
		private const uint PermissionMask = 0xFFF;

		/// <summary>
		/// Each time is Unix seconds clamped to the uint range; the has* field beside it says
		/// whether a value was read or set, so a stored 0 is not mistaken for an absent time.
		/// </summary>
		private uint accessed;
		internal bool hasAccessed;
		private uint created;
		internal bool hasCreated;
		/// <summary>
		/// Decides which fields Write sends; setters add bits, and the reading constructor keeps
		/// only the received bits inside 0x800001ff.
		/// </summary>
		private SftpAttributeFlags flags;
		private uint groupId;
		private string group;
		private uint modified;
		internal bool hasModified;
		/// <summary>
		/// Carries both the file-type bits (FileTypeMask) and the permission bits (PermissionMask)
		/// in one word.
		/// </summary>
		private uint permissions;
		/// <summary>
		/// Internal so SftpFileInfo.Reset can store -1 directly without adding the Size flag that
		/// the Size setter would add.
		/// </summary>
		internal long size;
		private uint userId;
		private string user;

		#endregion

		#region Methods

		/// <summary>
		/// Initializes a new instance of the SftpFileAttributes class that is empty.
		/// </summary>
		public SftpFileAttributes()
		{
		}

		/// <summary>
		/// Flags stay empty, so Write sends only the flags word and, on version 4, the type byte
		/// derived from these bits.
		/// </summary>
		internal SftpFileAttributes(uint permissions)
		{
			this.permissions = permissions;
		}

		internal SftpFileAttributes(SftpDataReader buffer, int version)
		{
			uint flags = buffer.ReadUInt32();
			// Unknown bits are dropped here, so every later flag test only sees bits the parser
			// knows how to skip or read.
			this.flags = (SftpAttributeFlags)(flags & 0x800001ff);

			// The version 4 type byte seeds the type bits; a type value other than 1, 2 or 3
			// leaves them at 0, and every case then gets 0x180 added.
			if (version >= 4)
			{
				int type = buffer.ReadByte();
				switch (type)
				{
					case 0x1:
						this.permissions = (uint)SftpFileType.RegularFile;
						break;
					case 0x2:
						this.permissions = (uint)SftpFileType.Directory | 0x40;
						break;
					case 0x3:
						this.permissions = (uint)SftpFileType.Symlink;
						break;
				}
				this.permissions |= 0x180;
			}

			if ((this.flags & SftpAttributeFlags.Size) == SftpAttributeFlags.Size)
			{
				// Fields must be read strictly in this order, since each one follows the previous
				// in the buffer.
				this.size = buffer.ReadInt64();
			}

			if (version >= 4)
			{
				// Version 4 sends owner and group as strings, earlier versions as two numeric IDs;
				// only one of the pairs is ever filled.
				if ((this.flags & SftpAttributeFlags.OwnerGroup) == SftpAttributeFlags.OwnerGroup)
				{
					this.user = buffer.ReadString();
					this.group = buffer.ReadString();
				}
			}
			else
			{
				if ((this.flags & SftpAttributeFlags.UidGid) == SftpAttributeFlags.UidGid)
				{
					this.userId = buffer.ReadUInt32();
					this.groupId = buffer.ReadUInt32();
				}
			}

			if ((this.flags & SftpAttributeFlags.Permissions) == SftpAttributeFlags.Permissions)
			{
				uint permissions = buffer.ReadUInt32();
				// With no type bits the received value is merged onto the type from the type byte;
				// otherwise it replaces it. Example: type byte 2 then 0x1ED keeps the directory
				// bits plus 0x1ED.
				if ((permissions & FileTypeMask) == 0)
				{
					this.permissions |= permissions;
				}
				else
				{
					this.permissions = permissions;
				}
			}

			if (version >= 4)
			{
				if ((this.flags & SftpAttributeFlags.AccessModifyTime) == SftpAttributeFlags.AccessModifyTime)
				{
					long permissions = buffer.ReadInt64();
					// The 64-bit time is clamped to 0..0xffffffff, so a negative time reads as 0.
					this.accessed = (uint)Math.Max(0, Math.Min(0xffffffff, permissions));
					this.hasAccessed = true;

					if ((this.flags & SftpAttributeFlags.SubsecondTimes) == SftpAttributeFlags.SubsecondTimes)
					{
						// The nanosecond part is read only to advance the buffer and is discarded.
						buffer.ReadUInt32();
					}
				}

				if ((this.flags & SftpAttributeFlags.CreateTime) == SftpAttributeFlags.CreateTime)
				{
					long permissions = buffer.ReadInt64();
					this.created = (uint)Math.Max(0, Math.Min(0xffffffff, permissions));
					this.hasCreated = true;

					if ((this.flags & SftpAttributeFlags.SubsecondTimes) == SftpAttributeFlags.SubsecondTimes)
					{
						buffer.ReadUInt32();
					}
				}

				if ((this.flags & SftpAttributeFlags.ModifyTime) == SftpAttributeFlags.ModifyTime)
				{
					long permissions = buffer.ReadInt64();
					this.modified = (uint)Math.Max(0, Math.Min(0xffffffff, permissions));
					this.hasModified = true;

					if ((this.flags & SftpAttributeFlags.SubsecondTimes) == SftpAttributeFlags.SubsecondTimes)
					{
						buffer.ReadUInt32();
					}
				}
			}
			else
			{
				// Below version 4 one flag carries access then modify time, each as 32 bits, and
				// there is no creation time.
				if ((this.flags & SftpAttributeFlags.AccessModifyTime) == SftpAttributeFlags.AccessModifyTime)
				{
					this.accessed = buffer.ReadUInt32();
					this.hasAccessed = true;
					this.modified = buffer.ReadUInt32();
					this.hasModified = true;
				}
			}

			if ((this.flags & SftpAttributeFlags.Acl) == SftpAttributeFlags.Acl)
			{
				// ACL and extended pairs are read and dropped so the reader ends just past the
				// attribute block.
				buffer.ReadBinary();
			}

			if ((this.flags & SftpAttributeFlags.Extended) == SftpAttributeFlags.Extended)
			{
				uint count = buffer.ReadUInt32();
				for (int n = 0; n < count; n++)
				{
					buffer.ReadBinary();
					buffer.ReadBinary();
				}
			}
		}

		/// <summary>
		/// DateTime.MinValue means "not given" and leaves the matching has* marker false; flags
		/// stay empty, as in the other internal constructors.
		/// </summary>
		internal SftpFileAttributes(long size, uint permissions, DateTime accessed, DateTime modified, DateTime created)
		{
			this.size = size;
			this.permissions = permissions;

			if (accessed != DateTime.MinValue)
			{
				this.accessed = ToUnixTime(accessed);
				this.hasAccessed = true;
			}

			if (modified != DateTime.MinValue)
			{
				this.modified = ToUnixTime(modified);
				this.hasModified = true;
			}

			if (created != DateTime.MinValue)
			{
				this.created = ToUnixTime(created);
				this.hasCreated = true;
			}
		}

		/// <summary>
		/// Years before 1970 (checked on the unconverted value) give 0; otherwise seconds since the
		/// epoch in UTC, clamped to uint. Example: 1970-01-02 00:00 UTC gives 86400.
		/// </summary>
		private static uint ToUnixTime(DateTime time)
		{
			if (time.Year < 1970)
			{
				return 0;
			}
			return (uint)Math.Max(0.0d, Math.Min((time.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds, 4294967295.0));
		}

		/// <summary>
		/// Adds the difference between the current local UTC offset and the offset in effect at the
		/// stored time, to modified and accessed only. Example: offset +2h now and +1h at that time
		/// adds 3600. SftpFileInfo.ApplyServerSettings calls it for the WeOnlyDo brands.
		/// </summary>
		internal void ShiftTimesToLocalOffset()
		{
			DateTime lastWriteTime = LastWriteTime;
			DateTime now = DateTime.Now;
			TimeSpan diff = now - now.ToUniversalTime() - (lastWriteTime - lastWriteTime.ToUniversalTime());
			this.modified = (uint)(this.modified + (long)diff.TotalSeconds);
			DateTime accessed = Accessed;
			DateTime now2 = DateTime.Now;
			diff = now2 - now2.ToUniversalTime() - (accessed - accessed.ToUniversalTime());
			this.accessed = (uint)(this.accessed + (long)diff.TotalSeconds);
		}

		/// <summary>
		/// Gives a type-less permissions word the regular-file type bits; words that already carry
		/// type bits are left as they are.
		/// </summary>
		internal void TypelessToRegularFile()
		{
			if ((this.permissions & FileTypeMask) == 0)
			{
				this.permissions |= (uint)SftpFileType.RegularFile;
			}
		}

		/// <summary>
		/// Negative IDs are rejected because they are stored unsigned. Setting flag UidGid makes the IDs
		/// get written.
		/// </summary>
		public void SetUserAndGroup(int userId, int groupId)
		{
			if (userId < 0)
			{
				throw new ArgumentOutOfRangeException("userId", userId, "Argument is out of range of valid values.");
			}

			if (groupId < 0)
			{
				throw new ArgumentOutOfRangeException("groupId", groupId, "Argument is out of range of valid values.");
			}

			this.userId = (uint)userId;
			this.groupId = (uint)groupId;
			// On version 4, Write turns UidGid into OwnerGroup and sends these IDs as decimal
			// strings when no names are set.
			this.flags |= SftpAttributeFlags.UidGid;
		}

		/// <summary>
		/// Sets OwnerGroup, which Write only honours from version 4; earlier versions send numeric
		/// IDs only.
		/// </summary>
		public void SetUserAndGroup(string user, string group)
		{
			if (user == null)
			{
				throw new ArgumentNullException("user");
			}
			if (group == null)
			{
				throw new ArgumentNullException("group");
			}

			this.user = user;
			this.group = group;
			this.flags |= SftpAttributeFlags.OwnerGroup;
		}

		private static DateTime FromUnixTime(uint seconds)
		{
			// Splits into whole days and remaining seconds (the variable holds seconds). Example:
			// 90000 gives 1 day and 3600 s, so 1970-01-02 01:00 UTC, then converted to local time.
			int days = (int)(seconds / 86400);
			int miliseconds = (int)(seconds % 86400);

			DateTime date = new DateTime(1970, 1, 1);
			date = date.AddDays(days);
			date = date.AddSeconds(miliseconds);
			return date.ToLocalTime();
		}

		/// <summary>
		/// Stores contents of object into SFTP packet.
		/// </summary>
		/// <param name="writer">Packet that object must be written to.</param>
		/// <param name="context"></param>
		internal void Write(SftpDataWriter writer, SftpVersionResponse context)
		{
			int version = context.Version;
			// A local copy is adjusted, so writing never changes the stored flags.
			SftpAttributeFlags flags = this.flags;

			if (version >= 4)
			{
				if ((flags & SftpAttributeFlags.AccessModifyTime) == SftpAttributeFlags.AccessModifyTime)
				{
					flags &= ~SftpAttributeFlags.AccessModifyTime;
					flags |= SftpAttributeFlags.ModifyTime;

					// Version 4 has a separate modify-time flag; WsFtp is sent only that one,
					// other servers both access and modify time.
					if (context.Brand != SftpServerBrand.WsFtp)
					{
						flags |= SftpAttributeFlags.AccessModifyTime;
					}
				}

				if ((flags & SftpAttributeFlags.UidGid) == SftpAttributeFlags.UidGid)
				{
					flags &= ~SftpAttributeFlags.UidGid;
					flags |= SftpAttributeFlags.OwnerGroup;
				}
			}
			else
			{
				// Earlier versions have no creation-time field, so the flag is dropped rather than
				// sent.
				flags &= ~SftpAttributeFlags.CreateTime;
			}

			// Only the bits inside 0xbf of the adjusted flags go into the packet.
			SftpPacketBase.Write(writer, ((uint)flags & 0xbf));

			if (version >= 4)
			{
				SftpAttributeType type;
				// The type byte comes from the file-type bits. Any other type maps to SftpAttributeType.Unknown.
				SftpFileType fileType = (SftpFileType)(int)(this.permissions & FileTypeMask);
				switch (fileType)
				{
					case SftpFileType.RegularFile:
						type = SftpAttributeType.Regular;
						break;
					case SftpFileType.Directory:
						type = SftpAttributeType.Directory;
						break;
					case SftpFileType.Symlink:
						type = SftpAttributeType.Symlink;
						break;
					default:
						type = SftpAttributeType.Unknown;
						break;
				}
				SftpPacketBase.Write(writer, (byte)type);
			}

			if ((flags & SftpAttributeFlags.Size) == SftpAttributeFlags.Size)
			{
				SftpPacketBase.Write(writer, this.size);
			}

			if (version >= 4)
			{
				if ((flags & SftpAttributeFlags.OwnerGroup) == SftpAttributeFlags.OwnerGroup)
				{
					// Names win over IDs; with no name the ID is sent as its decimal text, e.g.
					// userId 1000 becomes "1000".
					if (this.user != null)
					{
						SftpPacketBase.Write(writer, this.user);
					}
					else
					{
						SftpPacketBase.Write(writer, this.userId.ToString());
					}

					if (this.group != null)
					{
						SftpPacketBase.Write(writer, this.group);
					}
					else
					{
						SftpPacketBase.Write(writer, this.groupId.ToString());
					}
				}
			}
			else if ((flags & SftpAttributeFlags.UidGid) == SftpAttributeFlags.UidGid)
			{
				SftpPacketBase.Write(writer, this.userId);
				SftpPacketBase.Write(writer, this.groupId);
			}

			if ((flags & SftpAttributeFlags.Permissions) == SftpAttributeFlags.Permissions)
			{
				SftpPacketBase.Write(writer, this.permissions);
			}

			if (version >= 4)
			{
				if ((flags & SftpAttributeFlags.AccessModifyTime) == SftpAttributeFlags.AccessModifyTime)
				{
					// Times go out as 64-bit values in access, create, modify order, matching the
					// order the reading constructor expects.
					SftpPacketBase.Write(writer, (long)this.accessed);
				}

				if ((flags & SftpAttributeFlags.CreateTime) == SftpAttributeFlags.CreateTime)
				{
					SftpPacketBase.Write(writer, (long)this.created);
				}

				if ((flags & SftpAttributeFlags.ModifyTime) == SftpAttributeFlags.ModifyTime)
				{
					SftpPacketBase.Write(writer, (long)this.modified);
				}
			}
			else
			{
				if ((flags & SftpAttributeFlags.AccessModifyTime) == SftpAttributeFlags.AccessModifyTime)
				{
					SftpPacketBase.Write(writer, this.accessed);
					SftpPacketBase.Write(writer, this.modified);
				}
			}
		}

		#endregion

		#region Properties

		internal DateTime Accessed
		{
			get
			{
				// Returns local time; when HasAccessed is false this is the epoch converted to
				// local time, which is why SftpFileInfo checks the marker first.
				return FromUnixTime(this.accessed);
			}
		}

		/// <summary>
		/// Gets the creation time of the file. 
		/// </summary>
		public DateTime Created
		{
			get
			{
				return FromUnixTime(this.created);
			}
			set
			{
				// The value is converted to UTC first, so the 1970..2099 year check applies to the
				// UTC date.
				value = value.ToUniversalTime();
				if (value.Year < 1970 || value.Year > 2099)
				{
					throw new ArgumentOutOfRangeException("value", value, "Index is out of the bounds of an array.");
				}

				this.created = ToUnixTime(value);
				this.hasCreated = true;
				this.flags |= SftpAttributeFlags.CreateTime;
			}
		}

		internal SftpAttributeFlags Flags
		{
			get
			{
				return this.flags;
			}
		}

		public string Group
		{
			get
			{
				return this.group;
			}
		}

		public int GroupId
		{
			get
			{
				return (int)this.groupId;
			}
		}

		internal bool HasAccessed
		{
			get
			{
				return this.hasAccessed;
			}
		}

		internal bool HasCreated
		{
			get
			{
				return this.hasCreated;
			}
		}

		internal bool HasModified
		{
			get
			{
				return this.hasModified;
			}
		}

		/// <summary>
		/// Gets  the last write time of the file.
		/// </summary>
		public DateTime LastWriteTime
		{
			get
			{
				return FromUnixTime(this.modified);
			}
			set
			{
				value = value.ToUniversalTime();
				if (value.Year < 1970 || value.Year > 2099)
				{
					throw new ArgumentOutOfRangeException("value", value, "Index is out of the bounds of an array.");
				}

				this.modified = ToUnixTime(value);
				this.hasModified = true;
				// Access time gets the same value because the AccessModifyTime flag set here makes
				// Write send both times.
				this.accessed = ToUnixTime(value);
				this.hasAccessed = true;
				this.flags |= SftpAttributeFlags.AccessModifyTime;
			}
		}

		public SftpFilePermissions Permissions
		{
			get
			{
				return (SftpFilePermissions)(int)(this.permissions & PermissionMask);
			}
			set
			{
				// Stores the raw value, replacing any type bits too; on version 4, Write derives
				// the type byte from what is left.
				this.permissions = (uint)value;
				this.flags |= SftpAttributeFlags.Permissions;
			}
		}

		internal uint RawPermissions
		{
			get
			{
				return this.permissions;
			}
			set
			{
				// Unlike Permissions, this sets no flag, so it changes local state without making
				// Write send permissions.
				this.permissions = value;
			}
		}

		internal long Size
		{
			get
			{
				return this.size;
			}
			set
			{
				this.size = value;
				// SetLength in c_br relies on this flag so that Write sends only the size.
				this.flags |= SftpAttributeFlags.Size;
			}
		}

		public string User
		{
			get
			{
				return this.user;
			}
		}

		public int UserId
		{
			get
			{
				// IDs above int.MaxValue come back negative through this cast.
				return (int)this.userId;
			}
		}

		#endregion
	}

  /// <summary>
  /// Represents file system information returned by SFTP server.
  /// </summary>
  public class SftpFileSystemInfo
	{
		#region Methods

		/// <summary>
		/// Block counts are stored as given and blockSize is unused; BlockSize, IsReadOnly and
		/// FileSystemId stay null.
		/// </summary>
		internal SftpFileSystemInfo(long? totalBlocks, long? freeBlocks, long? freeBlocksForUser, int? blockSize)
		{
			this.TotalSpace = totalBlocks;
			this.FreeSpace = freeBlocks;
			this.FreeSpaceForUser = freeBlocksForUser;
		}

		internal SftpFileSystemInfo(
			long? totalBlocks,
			long? blockSize,
			long? freeBlocks,
			long? freeBlocksForUser,
			long? fileSystemId,
			bool isReadOnly)
		{
			// Nullable multiplication gives null if either side is null. Example: 1000 blocks of
			// 4096 bytes gives 4096000.
			this.TotalSpace = totalBlocks * blockSize;
			this.FreeSpace = freeBlocks * blockSize;
			this.FreeSpaceForUser = freeBlocksForUser * blockSize;
			this.BlockSize = blockSize;
			this.IsReadOnly = isReadOnly;
			this.FileSystemId = fileSystemId;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the block size in bytes of the file system, if known.
		/// </summary>
		public long? BlockSize
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the file system identifier, if known.
		/// </summary>
		public long? FileSystemId
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the amount of free avaialble bytes in the file system, if known.
		/// </summary>
		public long? FreeSpace
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the amount of available free space available to the current account, if known.
		/// </summary>
		public long? FreeSpaceForUser
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets a value indicating whether the file system is read-only, if known.
		/// </summary>
		public bool? IsReadOnly
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the total size in bytes of the file system, if known.
		/// </summary>
		public long? TotalSpace
		{
			get;
			private set;
		}

		#endregion
	}
}
