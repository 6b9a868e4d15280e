/*
 * Serves SFTP requests for the "sftp" subsystem against a virtual file system. Client paths are
 * resolved against the session's home directory. Open files and directories are kept in a list
 * whose index is the 4-byte handle sent to the client, and later requests read that id back to
 * find the entry. Each request ends with a status, handle, name or attributes reply built in a
 * pooled buffer, and some formats and status codes depend on the protocol version. Closing the
 * subsystem closes every handle still open.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ComponentPro.IO;

namespace ComponentPro.Sftp.Sftp
{
	internal partial class SftpSubsystemHandler : SshSubsystem
	{
		private SshClientInfo _client;
		/// <summary>
		/// Replies use version-4 behaviour only when this is 4 or higher: an extra flags field,
		/// more time attributes, no long names and richer status codes.
		/// </summary>
		private int _version;
		/// <summary>
		/// Set in OnStart from the client name and passed to the long-name formatter.
		/// </summary>
		private bool _isWinScp;

		private readonly PacketBufferPool _smallBufferPool;
		private readonly PacketBufferPool _packetBufferPool;
		private readonly PathResolver _pathResolver;
		/// <summary>
		/// The index is the handle id; a null slot is free and is reused before the list grows.
		/// </summary>
		private readonly List<HandleEntry> _handles;
		private Encoding _encoding;
		private readonly VirtualFileSystem _fileSystem;
		private readonly string _homeDirectory;
		private readonly SftpSessionContext _context;

		public SftpSubsystemHandler(SftpSessionContext context, VirtualFileSystem fileSystem)
			: base("sftp")
		{
			_packetBufferPool = new PacketBufferPool(65549, 16);
			_smallBufferPool = new PacketBufferPool(256, 16);
			_handles = new List<HandleEntry>();
			_context = context;
			_encoding = context.GetEncoding();
			_homeDirectory = context.GetHomeDirectory();
			_fileSystem = fileSystem;
			_pathResolver = _fileSystem.GetPathResolver();
		}

		/// <summary>
		/// Picks the first null slot, else appends: [A, null, B] yields id 1, and [A, B] yields id
		/// 2.
		/// </summary>
		private HandleEntry AllocateHandle(bool isFile, string path, FileSystemHandle handle, SftpOpenFlags flags)
		{
			int id = -1;
			int index;
			for (index = 0; index < _handles.Count; ++index)
			{
				if (_handles[index] == null)
				{
					id = index;
					break;
				}
			}
			if (id < 0)
			{
				id = _handles.Count;
				_handles.Add(null);
			}
			HandleEntry entry = new HandleEntry(id, isFile, path, handle, flags);
			_handles[id] = entry;
			return entry;
		}

		private class HandleEntry
		{
			public readonly string Path;
			public readonly bool Append;
			public readonly bool Text;
			/// <summary>
			/// Offset where the next write lands; ProcessWrite uses it to skip seeking for
			/// sequential writes.
			/// </summary>
			public long Position;
			public readonly FileSystemHandle Handle;
			public readonly int Id;
			public readonly bool IsFile;

			public HandleEntry(int id, bool isFile, string path, FileSystemHandle handle, SftpOpenFlags flags)
			{
				Id = id;
				IsFile = isFile;
				Path = path;
				Handle = handle;
				Append = !((flags & SftpOpenFlags.Append) == 0);
				Text = !((flags & SftpOpenFlags.Text) == 0);
			}
		}

		private void SendPacket(SshPacket packet)
		{
			byte[] buffer = packet.GetBuffer();
			// Send errors arrive in the callback and go to OnError rather than to the request
			// handler.
			SendData(new ArraySegment<byte>(buffer, 0, packet.Count), new Action<Exception>(delegate(Exception error)
			{
				if (error != null)
				{
					OnError(error);
				}
			}));
		}

		/// <summary>
		/// Returns null after a failure reply has been sent, either by GetHandle or here when the
		/// handle is not a file. In the latter case, entry is still set.
		/// </summary>
		private FileHandle GetFileHandle(SshPacket packet, int requestId, out HandleEntry entry)
		{
			FileSystemHandle handle;
			entry = GetHandle(packet, requestId, out handle);
			if (entry == null)
			{
				return null;
			}
			FileHandle fileHandle = handle as FileHandle;
			if (fileHandle == null)
			{
				SendResponse(requestId, SftpStatusCode.Failure, "Not a file handle.");
			}
			return fileHandle;
		}

		private DirectoryHandle GetDirectoryHandle(SshPacket packet, int requestId)
		{
			FileSystemHandle handle;
			if (GetHandle(packet, requestId, out handle) == null)
			{
				return null;
			}
			DirectoryHandle directoryHandle = handle as DirectoryHandle;
			if (directoryHandle == null)
			{
				SendResponse(requestId, SftpStatusCode.Failure, "Not a directory handle.");
			}
			return directoryHandle;
		}

		private FileHandle GetFileHandle(SshPacket packet, int requestId)
		{
			HandleEntry entry;
			return GetFileHandle(packet, requestId, out entry);
		}

		protected override void OnStart(SshClientInfo client)
		{
			_client = client;
			_isWinScp = client.ClientName.StartsWith("WinSCP");
		}

		/// <summary>
		/// Reads a handle string that must be exactly 4 bytes holding an in-range id of an occupied
		/// slot. Anything else sends "Invalid handle." and returns null, so callers only need to
		/// return.
		/// </summary>
		private HandleEntry GetHandle(SshPacket packet, int requestId, out FileSystemHandle handle)
		{
			int length = packet.ReadInt32();
			if (length == 4)
			{
				int id = packet.ReadInt32();
				if (id >= 0 && id < _handles.Count)
				{
					HandleEntry entry = _handles[id];
					if (entry != null)
					{
						handle = entry.Handle;
						return entry;
					}
				}
			}
			SendResponse(requestId, SftpStatusCode.Failure, "Invalid handle.");
			handle = null;
			return null;
		}

		private void ProcessStat(SshPacket packet, int requestId, SftpPacketType type)
		{
			string path;
			switch (type)
			{
				case SftpPacketType.FStat:
					{
						FileSystemHandle handle;
						HandleEntry entry = GetHandle(packet, requestId, out handle);
						if (entry == null)
						{
							return;
						}
						path = entry.Path;
						break;
					}
				// Stat and LStat take the same path.
				case SftpPacketType.LStat:
				case SftpPacketType.Stat:
					{
						path = ReadPath(packet);
						path = ResolvePath(path);
						break;
					}
				default:
					{
						SendResponse(requestId, SftpStatusCode.Failure, "Bad packet type.");
						return;
					}
			}
			// Version 4 adds a flags field after the path or handle; it is read to consume it but
			// its value is not used.
			if (_version >= 4)
			{
				packet.ReadUInt32();
			}
			FileSystemItem item = _fileSystem.GetItem(path);
			if (item == null)
			{
				SendResponse(requestId, SftpStatusCode.NoSuchFile, "File not found.");
				return;
			}
			SftpAttributes attributes = CreateAttributes(item);
			SendResponse(requestId, new SftpAttributesResponse(attributes));
		}

		private void ProcessFSetStat(SshPacket packet, int requestId)
		{
			FileSystemHandle handle;
			if (GetHandle(packet, requestId, out handle) == null)
			{
				return;
			}
			// Attributes are parsed according to _version and applied through the handle, not by
			// path.
			SftpAttributes attributes = new SftpAttributes(packet, _version);
			FileSystemItem item = CreateItem(attributes);
			handle.SetAttributes(item);
			SendOk(requestId);
		}

		private void ProcessWrite(SshPacket packet, int requestId)
		{
			HandleEntry entry;
			FileHandle handle = GetFileHandle(packet, requestId, out entry);
			if (handle == null)
			{
				return;
			}
			long offset = packet.ReadInt64();
			// Append mode ignores the client offset and writes at the end, and text mode writes at
			// the current position. Otherwise, a seek happens only when the offset differs from
			// the tracked position.
			if (entry.Append)
			{
				entry.Position = handle.Seek(FileSeekOrigin.End, 0L);
			}
			else if (!entry.Text && offset != entry.Position)
			{
				entry.Position = handle.Seek(FileSeekOrigin.Begin, offset);
			}
			int length = packet.ReadInt32();
			byte[] buffer = packet.GetBuffer();
			int index = packet.Index;
			int remaining = packet.Count - index;
			// The declared length must fit in the bytes left in the packet, or the request is
			// rejected as malformed.
			if (length < 0 || length > remaining)
			{
				SendResponse(requestId, SftpStatusCode.BadMessage, "Badly formed packet received.");
				return;
			}
			handle.Write(buffer, index, length);
			entry.Position += length;
			SendOk(requestId);
		}

		private void ProcessClose(SshPacket packet, int requestId)
		{
			FileSystemHandle handle;
			HandleEntry entry = GetHandle(packet, requestId, out handle);
			if (entry == null)
			{
				return;
			}
			// The slot is freed only after the handle is closed, so the next open may reuse the
			// id.
			handle.Close(true);
			_handles[entry.Id] = null;
			SendOk(requestId);
		}

		private void ProcessReadDir(SshPacket packet, int requestId)
		{
			DirectoryHandle handle = GetDirectoryHandle(packet, requestId);
			if (handle == null)
			{
				return;
			}
			// One timestamp covers the whole batch, so every long name uses the same reference
			// time.
			DateTime now = DateTime.Now;
			List<SftpNameEntry> entries = new List<SftpNameEntry>();
			SftpNameResponse response = new SftpNameResponse(entries);
			int totalLength = 0;
			do
			{
				FileSystemItem item = handle.ReadNext();
				if (item == null)
				{
					break;
				}
				SftpNameEntry entry = CreateNameEntry(item, now);
				entries.Add(entry);
				totalLength += entry.EncodedLength;
			}
			while (entries.Count <= 64 && totalLength < 16384);
			// An empty batch means the listing is finished and is reported as Eof.
			if (entries.Count > 0)
			{
				SendResponse(requestId, response);
				return;
			}
			SendResponse(requestId, SftpStatusCode.Eof, "End of directory.");
		}

		private void ProcessPathRequest(SshPacket packet, int requestId, SftpPacketType type)
		{
			// Every request here starts with a path, resolved before the switch. Handled cases
			// break to the shared Ok reply, and others return after their own reply.
			string path = ReadPath(packet);
			path = ResolvePath(path);
			switch (type)
			{
				case SftpPacketType.SetStat:
					{
						SftpAttributes attributes = new SftpAttributes(packet, _version);
						FileSystemItem item = CreateItem(attributes);
						_fileSystem.SetAttributes(path, item);
						break;
					}
				case SftpPacketType.Remove:
					{
						_fileSystem.DeleteFile(path);
						break;
					}
				case SftpPacketType.MkDir:
					{
						SftpAttributes attributes = new SftpAttributes(packet, _version);
						FileSystemItem item = CreateItem(attributes);
						// Only the Hidden flag is checked; the directory is created from the path
						// alone.
						if ((item.Flags & FileItemFlags.Hidden) != 0)
						{
							SendResponse(requestId, SftpStatusCode.Failure, "Cannot set specified flags.");
							return;
						}
						_fileSystem.CreateDirectory(path);
						break;
					}
				case SftpPacketType.RmDir:
					{
						_fileSystem.DeleteDirectory(path);
						break;
					}
				case SftpPacketType.RealPath:
					{
						// RealPath answers with the path as resolved against the home directory.
						SendResponse(requestId, new SftpNameResponse(new SftpNameEntry(_version, path)));
						return;
					}
				case SftpPacketType.Rename:
					{
						// The target path follows the source in the packet and is resolved the
						// same way.
						string newPath = ReadPath(packet);
						newPath = ResolvePath(newPath);
						_fileSystem.Move(path, newPath);
						break;
					}
				case SftpPacketType.ReadLink:
					{
						SendResponse(requestId, SftpStatusCode.Failure, "Not a symlink.");
						return;
					}
				case SftpPacketType.Symlink:
					{
						SendResponse(requestId, SftpStatusCode.Failure, "Symlinks not supported.");
						return;
					}
				default:
					{
						SendResponse(requestId, SftpStatusCode.Failure, "Bad packet type.");
						break;
					}
			}
			SendOk(requestId);
		}

		private void ProcessOpenDir(SshPacket packet, int requestId)
		{
			string path = ReadPath(packet);
			path = ResolvePath(path);
			// Directory handles are opened with the "*" pattern and stored with no open flags.
			DirectoryHandle handle = _fileSystem.OpenDirectory(path, "*");
			HandleEntry entry = AllocateHandle(false, path, handle, 0);
			SendHandle(requestId, entry.Id);
		}

		private void ProcessOpen(SshPacket packet, int requestId)
		{
			string path = ReadPath(packet);
			SftpOpenFlags flags = (SftpOpenFlags)packet.ReadUInt32();
			// The mask allows only the low seven flag bits; any higher bit rejects the request.
			SftpOpenFlags unsupported = flags & (SftpOpenFlags)4294967168u;
			if (unsupported != 0)
			{
				SendResponse(requestId, SftpStatusCode.Failure, "Unsupported file open mode.");
				return;
			}
			SftpAttributes attributes = new SftpAttributes(packet, _version);
			FileOpenMode mode = GetFileMode(flags);
			if ((int)mode == 0)
			{
				SendResponse(requestId, SftpStatusCode.Failure, "Invalid file open mode.");
				return;
			}
			FileAccessMode access = GetFileAccess(flags);
			if ((int)access == 0)
			{
				SendResponse(requestId, SftpStatusCode.Failure, "Invalid file access mode.");
				return;
			}
			// The path is resolved only after the flags, mode and access pass their checks.
			string fullPath = ResolvePath(path);
			if ((flags & SftpOpenFlags.Create) != 0)
			{
				CreateItem(attributes);
			}
			FileHandle handle = _fileSystem.OpenFile(fullPath, mode, access);
			HandleEntry entry = AllocateHandle(true, fullPath, handle, flags);
			SendHandle(requestId, entry.Id);
		}

		/// <summary>
		/// The permission word is built from the item type: a special item replaces the bits rather
		/// than adding to them, and an unknown type sends 0. Below version 4, only size,
		/// permissions and access time are flagged; version 4 adds creation and modification times.
		/// </summary>
		private SftpAttributes CreateAttributes(FileSystemItem item)
		{
			SftpAttributeFlags flags = SftpAttributeFlags.Size | SftpAttributeFlags.Permissions;
			if (_version < 4)
			{
				flags |= SftpAttributeFlags.AccessTime;
			}
			else
			{
				flags |= SftpAttributeFlags.AccessTime | SftpAttributeFlags.CreateTime | SftpAttributeFlags.ModifyTime;
			}
			uint permissions = 384u;
			if ((item.Attributes & FileItemAttributes.ReadOnly) == 0)
			{
				permissions |= 128;
			}
			SftpFileType fileType;
			switch (item.ItemType)
			{
				case FileSystemItemType.File:
					permissions |= 32768u;
					fileType = SftpFileType.Regular;
					break;

				case FileSystemItemType.Directory:
					permissions |= 16448u;
					fileType = SftpFileType.Directory;
					break;

				case FileSystemItemType.Special:
					permissions = 24576;
					fileType = SftpFileType.Special;
					break;

				default:
					permissions = 0;
					fileType = SftpFileType.Unknown;
					break;
			}
			DateTime lastAccessTime = item.LastAccessTime;
			DateTime lastWriteTime = item.LastWriteTime;
			DateTime creationTime = item.CreationTime;
			return new SftpAttributes(_version, flags, item.Length, 0, 0, null, null, permissions, fileType, creationTime, lastAccessTime, lastWriteTime);
		}

		/// <summary>
		/// Long names exist only below version 4 and are formatted with the WinSCP flag and the
		/// session user.
		/// </summary>
		private SftpNameEntry CreateNameEntry(FileSystemItem item, DateTime now)
		{
			string longName;
			if (_version < 4)
			{
				longName = LongNameFormatter.Format(item, now, _isWinScp, _context.User, 1);
			}
			else
			{
				longName = null;
			}
			return new SftpNameEntry(item.Name, longName, CreateAttributes(item));
		}

		/// <summary>
		/// An empty path means the home directory; otherwise the path is combined with it, and an
		/// ArgumentException from the resolver becomes InvalidPathException.
		/// </summary>
		private string ResolvePath(string path)
		{
			if (path.Length == 0)
			{
				return _homeDirectory;
			}
			try
			{
				return _pathResolver.Combine(_homeDirectory, path);
			}
			catch (ArgumentException)
			{
				throw new InvalidPathException("Invalid path.");
			}
		}

		private class InvalidPathException : Exception
		{
			public InvalidPathException(string message)
				: base(message)
			{
			}
		}

		/// <summary>
		/// Returns 0 when neither Read nor Write is set, which ProcessOpen rejects.
		/// </summary>
		private static FileAccessMode GetFileAccess(SftpOpenFlags flags)
		{
			FileAccessMode access = 0;
			if ((flags & SftpOpenFlags.Read) != 0)
			{
				access |= FileAccessMode.Read;
			}
			if ((flags & SftpOpenFlags.Write) != 0)
			{
				access |= FileAccessMode.Write;
			}
			return access;
		}

		/// <summary>
		/// Create with Exclusive gives CreateNew even if Truncate is also set. Exclusive or
		/// Truncate without Create returns 0, which ProcessOpen rejects.
		/// </summary>
		private static FileOpenMode GetFileMode(SftpOpenFlags flags)
		{
			if ((flags & SftpOpenFlags.Create) != 0)
			{
				if ((flags & SftpOpenFlags.Exclusive) != 0)
				{
					return FileOpenMode.CreateNew;
				}
				if ((flags & SftpOpenFlags.Truncate) != 0)
				{
					return FileOpenMode.Create;
				}
				return FileOpenMode.OpenOrCreate;
			}
			if ((flags & SftpOpenFlags.Exclusive) != 0)
			{
				return 0;
			}
			if ((flags & SftpOpenFlags.Truncate) != 0)
			{
				return 0;
			}
			return FileOpenMode.Open;
		}

		protected override void OnError(Exception error)
		{
			_context.ReportError(_client, error);
		}

		/// <summary>
		/// Frames a reply as a 4-byte length, a type byte, an optional request id and the body. It
		/// then fills bytes 1 to 3 with the big-endian length minus 4, so a 29-byte packet gets 00
		/// 00 00 19.
		/// </summary>
		private void SendResponse(int? requestId, SftpResponse response)
		{
			SshPacket packet = _packetBufferPool.Rent();
			packet.Encoding = _encoding;
			byte[] buffer = packet.GetBuffer();
			packet.Count = 0;
			packet.Write(0);
			packet.WriteByte((byte)response.PacketType);
			if (requestId != null)
			{
				packet.Write(requestId.Value);
			}
			response.WriteTo(packet);
			int length = packet.Count;
			length -= 4;
			buffer[1] = (byte)((length >> 16) & 0xff);
			buffer[2] = (byte)((length >> 8) & 0xff);
			buffer[3] = (byte)((length >> 0) & 0xff);
			length += 4;
			packet.Count = length;
			SendPacket(packet);
		}

		private void SendResponse(int requestId, SftpStatusCode status, string message)
		{
			// Clients below version 4 only get codes under 9; higher codes are reported as
			// Failure.
			if (_version < 4 && (int)status >= 9)
			{
				status = SftpStatusCode.Failure;
			}
			SendResponse(requestId, new SftpStatusResponse(status, message));
		}

		/// <summary>
		/// Closes each open handle with false, unlike the true used by an explicit close, then
		/// empties the table.
		/// </summary>
		protected override void OnClose()
		{
			foreach (HandleEntry entry in _handles)
			{
				if (entry != null)
				{
					FileSystemHandle handle = entry.Handle;
					if (handle != null)
					{
						handle.Close(false);
					}
				}
			}
			_handles.Clear();
		}
	}
}
