/*
 * Holds the attribute block of an SFTP file, decoding it from a server reply and encoding it into
 * a request, with the layout chosen by the session's protocol version (3 versus 4 and later).
 * Times are kept as unsigned Unix seconds and converted to local DateTime when read, each with a
 * has-flag telling whether it was ever given. The public setters record which fields were changed
 * in a flags word, and Write sends only those fields, after rewriting the flags for the protocol
 * version. AdjustTimes can shift the stored times before writing when the server keeps local time.
 */
using System;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// Structure containing SFTP file attributes.
	/// </summary>
	[Serializable]
	public class SftpFileAttributes
	{
		/// <summary>
		/// Bits of the fields set through setters or read from the wire; Write sends only the
		/// fields whose bit is set.
		/// </summary>
		SftpAttributeFlags flags;
		long size;
		uint userId;
		uint groupId;
		string userName;
		string groupName;
		uint mode;
		uint accessTime;
		uint modifyTime;
		uint createTime;
		bool hasAccessTime;
		bool hasModifyTime;
		bool hasCreateTime;

		/// <summary>
		/// DateTime.MinValue marks a time as absent and leaves its has-flag false. The flags stay
		/// untouched here, so none of these values reach Write until a setter marks them.
		/// </summary>
		internal SftpFileAttributes(long size, uint mode, DateTime accessed, DateTime modified, DateTime created)
		{
			this.size = size;
			this.mode = mode;

			if (accessed != DateTime.MinValue)
			{
				accessTime = ToUnixTime(accessed);
				hasAccessTime = true;
			}

			if (modified != DateTime.MinValue)
			{
				modifyTime = ToUnixTime(modified);
				hasModifyTime = true;
			}

			if (created != DateTime.MinValue)
			{
				createTime = ToUnixTime(created);
				hasCreateTime = true;
			}
		}

		internal SftpAttributeFlags Flags
		{
			get { return flags; }
		}

		internal long Size
		{
			get { return size; }
			set
			{
				size = value;
				flags |= SftpAttributeFlags.Size;
			}
		}

		/// <summary>
		/// User id of the file owner.
		/// </summary>
		public int UserId
		{
			get { return (int)userId; }
			set
			{
				// Negative ids are refused because the id is kept as uint; any int from 0 up
				// round-trips unchanged through the getter.
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

				userId = (uint)value;
				flags |= SftpAttributeFlags.UidGid;
			}
		}

		/// <summary>
		/// Group id of the group the owner of the file belongs to.
		/// </summary>
		public int GroupId
		{
			get { return (int)groupId; }
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

				groupId = (uint)value;
				flags |= SftpAttributeFlags.UidGid;
			}
		}

		/// <summary>
		/// Name of the group that owns the file.
		/// </summary>
		public string Group
		{
			get { return groupName; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				groupName = value;
				flags |= SftpAttributeFlags.OwnerGroup;
			}
		}

		/// <summary>
		/// The remote user name (owner).
		/// </summary>
		public string UserName
		{
			get { return userName; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				userName = value;
				flags |= SftpAttributeFlags.OwnerGroup;
			}
		}

		/// <summary>
		/// The file permissions.
		/// </summary>
		public SftpFilePermissions Permissions
		{
			// Only the low 12 permission bits are returned and the type bits above them are masked
			// off, e.g. mode 0x81A4 gives 0x1A4.
			get { return (SftpFilePermissions)(mode & 0x0FFF); }
			set
			{
				mode = (uint)value;
				flags |= SftpAttributeFlags.Permissions;
			}
		}

		internal uint Mode
		{
			get { return mode; }
			set { mode = value; }
		}

		internal DateTime AccessTime
		{
			get { return FromUnixTime(accessTime); }
		}

		/// <summary>
		/// Timestamp of file modification. Setting it also sets the access time.
		/// </summary>
		public DateTime LastWriteTime
		{
			get { return FromUnixTime(modifyTime); }
			set
			{
				// The value is converted to UTC before the year check, so the 1970–2099 window
				// applies to the UTC value.
				value = value.ToUniversalTime();

				if (value.Year < 1970 || value.Year > 2099)
					throw new System.ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

				modifyTime = ToUnixTime(value);
				hasModifyTime = true;
				accessTime = ToUnixTime(value);
				hasAccessTime = true;
				// The single AccessTime flag carries both times: version 3 sends access and modify
				// times together under it, and Write splits it for version 4.
				flags |= SftpAttributeFlags.AccessTime;
			}
		}

		/// <summary>
		/// Timestamp of file creation.
		/// </summary>
		public DateTime CreationTime
		{
			get { return FromUnixTime(createTime); }
			set
			{
				value = value.ToUniversalTime();

				if (value.Year < 1970 || value.Year > 2099)
					throw new System.ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

				createTime = ToUnixTime(value);
				hasCreateTime = true;
				flags |= SftpAttributeFlags.CreateTime;
			}
		}

		internal bool HasAccessTime
		{
			get { return hasAccessTime; }
		}

		internal bool HasModifyTime
		{
			get { return hasModifyTime; }
		}

		internal bool HasCreateTime
		{
			get { return hasCreateTime; }
		}

		static DateTime FromUnixTime(uint seconds)
		{
			// Adds whole days, then the remainder, e.g. 90000 seconds is one day plus 3600
			// seconds, 1970-01-02 01:00 UTC, then converts to local time; the epoch has
			// unspecified kind, which ToLocalTime treats as UTC.
			return new DateTime(1970, 1, 1).AddDays(seconds / (24 * 3600)).AddSeconds(seconds % (24 * 3600)).ToLocalTime();
		}

		static uint ToUnixTime(DateTime time)
		{
			// Years before 1970 map to 0, and later values are clamped to the uint range, so
			// anything past uint.MaxValue seconds saturates. For example, 1970-01-02 00:00 UTC
			// gives 86400.
			if (time.Year < 1970)
				return 0;

			return (uint)Math.Max(0, Math.Min((time.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds, uint.MaxValue));
		}

		internal void AdjustTimes(SftpServerType serverType)
		{
			// A mode with no type bits is treated as a regular file, so Write emits the regular
			// type byte for version 4.
			if ((mode & 0xF000) == 0)
				// Add regular file flag.
				mode |= 0x8000;

			if (serverType == SftpServerType.UsesLocalTime || serverType == SftpServerType.UsesLocalTimeLegacy)
			{
				// Local time must be translated to UTC time.
				var fileTime = LastWriteTime;
				var now = DateTime.Now;
				// The offset is today's UTC offset minus the one in force at the file's time, so
				// only a daylight-saving difference shifts the stored seconds; e.g. +2h now and
				// +1h then adds 3600.
				TimeSpan offset = (now - now.ToUniversalTime()) - (fileTime - fileTime.ToUniversalTime());
				modifyTime = (uint)(modifyTime + (long)offset.TotalSeconds);

				fileTime = AccessTime;
				now = DateTime.Now;
				offset = (now - now.ToUniversalTime()) - (fileTime - fileTime.ToUniversalTime());
				accessTime = (uint)(accessTime + (long)offset.TotalSeconds);
			}
		}

		internal void Write(global::PacketStream packet, global::SftpSessionInfo session)
		{
			int version = session.Version;
			SftpAttributeFlags writeFlags = flags;

			// Version 4 and later keep separate access and modify time bits and send owner and
			// group as strings, so the flags are rewritten here; version 3 has no creation time,
			// so that bit is dropped.
			if (version >= 4)
			{
				if ((writeFlags & SftpAttributeFlags.AccessTime) != 0)
				{
					writeFlags &= ~SftpAttributeFlags.AccessTime;
					writeFlags |= SftpAttributeFlags.ModifyTime;				// send the modification time separately.

					// Servers of type IgnoresAccessTime get only the modification time.
					if (session.ServerType != SftpServerType.IgnoresAccessTime)
						writeFlags |= SftpAttributeFlags.AccessTime;
				}

				if ((writeFlags & SftpAttributeFlags.UidGid) != 0)
				{
					writeFlags &= ~(SftpAttributeFlags.UidGid);						// clear UID/GID
					writeFlags |= SftpAttributeFlags.OwnerGroup;						// use user and group names instead of ids.
				}
			}
			else
			{
				writeFlags &= ~SftpAttributeFlags.CreateTime;
			}

			// Only the bits in mask 0xBF reach the wire.
			SshDataWriter.Write(packet, (uint)writeFlags & 0x000000BF);

			if (version >= 4)
			{
				// Version 4 puts a type byte right after the flags, taken from the top four bits
				// of the mode.
				switch ((SftpFileType)(mode & 0xF000))
				{
					case SftpFileType.RegularFile: SshDataWriter.Write(packet, (byte)SftpObjectType.Regular); break;
					case SftpFileType.Directory: SshDataWriter.Write(packet, (byte)SftpObjectType.Directory); break;
					case SftpFileType.Symlink: SshDataWriter.Write(packet, (byte)SftpObjectType.Symlink); break;
					default: SshDataWriter.Write(packet, (byte)SftpObjectType.Unknown); break;
				}
			}

			if ((writeFlags & SftpAttributeFlags.Size) != 0)
				SshDataWriter.Write(packet, size);

			if (version >= 4)
			{
				if ((writeFlags & SftpAttributeFlags.OwnerGroup) != 0)
				{
					// When no name is known, the numeric id is sent as its decimal text.
					if (userName != null)
						SshDataWriter.Write(packet, userName);
					else
						SshDataWriter.Write(packet, userId.ToString());

					if (groupName != null)
						SshDataWriter.Write(packet, groupName);
					else
						SshDataWriter.Write(packet, groupId.ToString());
				}
			}
			else
			{
				if ((writeFlags & SftpAttributeFlags.UidGid) != 0)
				{
					SshDataWriter.Write(packet, userId);
					SshDataWriter.Write(packet, groupId);
				}
			}

			if ((writeFlags & SftpAttributeFlags.Permissions) != 0)
				SshDataWriter.Write(packet, mode);

			if (version >= 4)
			{
				// Version 4 times are 64-bit and go in the order access, create, modify, matching
				// the reader below.
				if ((writeFlags & SftpAttributeFlags.AccessTime) != 0)
					SshDataWriter.Write(packet, (long)accessTime);

				if ((writeFlags & SftpAttributeFlags.CreateTime) != 0)
					SshDataWriter.Write(packet, (long)createTime);

				if ((writeFlags & SftpAttributeFlags.ModifyTime) != 0)
					SshDataWriter.Write(packet, (long)modifyTime);
			}
			else
			{
				// Version 3 sends access time and then modify time as 32-bit values, both under
				// the one AccessTime bit.
				if ((writeFlags & SftpAttributeFlags.AccessTime) != 0)
				{
					SshDataWriter.Write(packet, accessTime);
					SshDataWriter.Write(packet, modifyTime);
				}
			}
		}

		/// <summary>
		/// Initializes new instance of <see cref="SftpFileAttributes"/> class.
		/// </summary>
		public SftpFileAttributes()
		{
		}

		/// <summary>
		/// Only the mode is set; the flags and all has-flags stay clear.
		/// </summary>
		internal SftpFileAttributes(uint mode)
		{
			this.mode = mode;
		}

		/// <summary>
		/// Fields must be consumed in exactly this order, and each optional block is present only
		/// when its flag bit is set, so a misread flag shifts every later field.
		/// </summary>
		internal SftpFileAttributes(global::SshDataReader reader, int version)
		{
			uint rawFlags = reader.ReadUInt32();

			// Flags.
			flags = (SftpAttributeFlags)(rawFlags & 0x800001FF);
			int type;

			if (version >= 4)
			{
				type = (int)reader.ReadByte();

				// Type.
				switch ((SftpObjectType)type)
				{
					case SftpObjectType.Regular: mode = 0x8000; break;
					// Directories also get owner execute (octal 0100), and every version 4 entry
					// then gets owner read and write from 6 << 6.
					case SftpObjectType.Directory: mode = 0x4000 | 64; break;
					case SftpObjectType.Symlink: mode = 0xA000; break;
				}

				// always add access permissions.
				mode |= 6 << 6;
			}

			// Size.
			if ((flags & SftpAttributeFlags.Size) != 0)
				size = reader.ReadInt64();

			if (version >= 4)
			{
				// User and group name.
				if ((flags & SftpAttributeFlags.OwnerGroup) != 0)
				{
					userName = reader.ReadString();
					groupName = reader.ReadString();
				}
			}
			else if ((flags & SftpAttributeFlags.UidGid) != 0)
			{
				// User and group ids.
				userId = reader.ReadUInt32();
				groupId = reader.ReadUInt32();
			}

			// Permissions.
			if ((flags & SftpAttributeFlags.Permissions) != 0)
			{
				// If the server's value already has type bits, it replaces the mode; otherwise it
				// is ORed in, keeping the type taken from the version 4 type byte.
				uint permissions = reader.ReadUInt32();

				// There are servers that ignore the specification
				// and send type encoded in the file mode part. So we check
				// if there is set type information, if yes, we do not touch
				// the permissions, just set this type. If not, we set it.

				if ((permissions & 0xF000) == 0)
					mode |= permissions;
				else
					mode = permissions;
			}

			if (version >= 4)
			{
				// Time.
				if ((flags & SftpAttributeFlags.AccessTime) != 0)
				{
					long time = reader.ReadInt64();

					// Signed 64-bit times are clamped into 0..uint.MaxValue, so negative values
					// become 0.
					accessTime = (uint)Math.Max(0, Math.Min(uint.MaxValue, time));
					hasAccessTime = true;

					// When Subseconds is set, a 4-byte nanosecond field follows each time and is
					// discarded.
					if ((flags & SftpAttributeFlags.Subseconds) != 0)
						// Skip nanoseconds.
						reader.ReadUInt32();
				}

				if ((flags & SftpAttributeFlags.CreateTime) != 0)
				{
					long time = reader.ReadInt64();

					createTime = (uint)Math.Max(0, Math.Min(uint.MaxValue, time));
					hasCreateTime = true;

					if ((flags & SftpAttributeFlags.Subseconds) != 0)
						// Skip nanoseconds.
						reader.ReadUInt32();
				}

				if ((flags & SftpAttributeFlags.ModifyTime) != 0)
				{
					long time = reader.ReadInt64();

					modifyTime = (uint)Math.Max(0, Math.Min(uint.MaxValue, time));
					hasModifyTime = true;

					if ((flags & SftpAttributeFlags.Subseconds) != 0)
						// Skip nanoseconds.
						reader.ReadUInt32();
				}
			}
			else if ((flags & SftpAttributeFlags.AccessTime) != 0)
			{
				accessTime = reader.ReadUInt32();
				hasAccessTime = true;
				modifyTime = reader.ReadUInt32();
				hasModifyTime = true;
			}

			// Access control list.
			if ((flags & SftpAttributeFlags.Acl) != 0)
			{
				reader.ReadBytes();		// Skip the access control list string.
			}

			// Extended attributes arrive as a count of name/value string pairs; both strings of
			// each pair are read only to advance past them.
			if ((flags & SftpAttributeFlags.Extended) != 0)
			{
				// Extended attributes count.

				uint count = reader.ReadUInt32();

				for (int i = 0; i < count; i++)
				{
					// Attribute name.
					reader.ReadBytes();

					// Attribute value.
					reader.ReadBytes();
				}
			}
		}
	}
}
