/*
 * Serves SFTP requests over an SSH channel against a filesystem handler rooted at a configured
 * path. Client paths pass through ToFullPath, and open files and directories sit in a slot list
 * whose index is the 4-byte handle sent to the client. The handlers read their arguments from the
 * packet, reply through SendMessage or SendStatus, and send exactly one OK status through
 * OnCompleted on success. clientVersion selects several wire formats: status codes, stat flags and
 * whether long listing names are sent. Handles still open when the channel closes are closed in
 * OnClosed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Net.Secure;

namespace ComponentPro.Net.Secure.Ssh.Internal {
	internal partial class SftpServer : LegacySshSubsystem {
		/// <summary>
		/// A slot is null after its handle is closed; RegisterOpenHandle reuses such slots, so
		/// handle numbers stay small.
		/// </summary>
		private readonly List<SftpServer.OpenHandleInfo> openHandles;

		private SftpChannel channel;

		private int clientVersion;

		/// <summary>
		/// Set when the client's name starts with a fixed prefix; it only changes how
		/// GetSshPathEntry formats long listing lines.
		/// </summary>
		private bool isWinScpClient;

		private readonly SecureShellParameters sshParameters;

		private readonly string rootPath;

		private readonly FilesystemHandler filesystemHandler;

		private readonly SafePathResolver pathResolver;

		private readonly PacketBuffer receivingBuffer;

		private readonly PacketBuffer sendingBuffer;

		private Encoding versionSpecificEncoding;

		/// <summary>
		/// The encoding and root path are read from the parameters once, so later changes to
		/// sshParameters do not reach this instance.
		/// </summary>
		public SftpServer(SecureShellParameters sshParameters, FilesystemHandler filesystemHandler) : base("sftp") {
			sendingBuffer = new PacketBuffer(65549, 16);
			receivingBuffer = new PacketBuffer(256, 16);
			openHandles = new List<SftpServer.OpenHandleInfo>();
			this.sshParameters = sshParameters;
			versionSpecificEncoding = sshParameters.GetEncoding();
			rootPath = sshParameters.GetRootPath();
			this.filesystemHandler = filesystemHandler;
			pathResolver = filesystemHandler.CreatePathResolver();
		}

		private class OpenHandleInfo {
			public readonly string Path;

			public readonly bool IsText;

			public readonly bool Append;

			/// <summary>
			/// Tracks where the next sequential write lands, so HandleWrite can skip a seek when
			/// the client writes contiguous blocks.
			/// </summary>
			public long Offset;

			public readonly FileBase File;

			public readonly int Handle;

			public readonly bool IsFile;

			public OpenHandleInfo(int handle, bool isFile, string path, FileBase file, OpenFlags flags) {
				Handle = handle;
				IsFile = isFile;
				Path = path;
				File = file;
				IsText = (flags & OpenFlags.Text) != 0;
				Append = (flags & OpenFlags.Append) != 0;
			}
		}

		private class InvalidPathException : Exception {
			public InvalidPathException(string message) : base(message) {
			}
		}

		/// <summary>
		/// Takes the first free slot, else appends one; for example, with slots [A, null, C] the
		/// new handle is 1, and with [A, B] it is 2.
		/// </summary>
		private SftpServer.OpenHandleInfo RegisterOpenHandle(bool isFile, string path, FileBase file, OpenFlags flags) {
			int num = -1;
			for (int i = 0; i < openHandles.Count; i++) {
				if (openHandles[i] == null) {
					num = i;
					break;
				}
			}
			if (num < 0) {
				num = openHandles.Count;
				openHandles.Add(null);
			}
			SftpServer.OpenHandleInfo openHandleInfo = new SftpServer.OpenHandleInfo(num, isFile, path, file, flags);
			openHandles[num] = openHandleInfo;
			return openHandleInfo;
		}

		/// <summary>
		/// Send errors are reported through OnExceptionOccurred instead of being thrown to the
		/// request handler.
		/// </summary>
		private void Send(Packet packet) {
			byte[] buffer = packet.GetBuffer();
			Send(new ArraySegment<byte>(buffer, 0, packet.Count), delegate(Exception exception) {
				OnExceptionOccurred(exception);
			});
		}

		/// <summary>
		/// On an invalid or non-file handle a failure status has already been sent when this
		/// returns null, so callers must return without replying again; handleInfo can be non-null
		/// even when the result is null.
		/// </summary>
		private FileWrapper GetHandle(Packet buffer, int requestId, out OpenHandleInfo handleInfo) {
			FileBase file;
			handleInfo = GetFileBase(buffer, requestId, out file);
			if (handleInfo == null) {
				return null;
			}
			FileWrapper fileHandle = file as FileWrapper;
			if (fileHandle == null) {
				SendStatus(requestId, SftpStatus.Failure, "Not a file handle.");
			}
			return fileHandle;
		}

		private DirectoryBase GetDirectoryHandle(Packet buffer, int requestId) {
			FileBase file;
			if (GetFileBase(buffer, requestId, out file) == null) {
				return null;
			}
			DirectoryBase directory = file as DirectoryBase;
			if (directory == null) {
				SendStatus(requestId, SftpStatus.Failure, "Not a directory handle.");
			}
			return directory;
		}

		private FileWrapper GetHandle(Packet buffer, int requestId) {
			OpenHandleInfo handleInfo;
			return GetHandle(buffer, requestId, out handleInfo);
		}

		/// <summary>
		/// Runs once the channel is established; channel must be set here before any exception is
		/// reported, since OnExceptionOccurred passes it along.
		/// </summary>
		protected override void OnOperationCompleted(SftpChannel channel) {
			this.channel = channel;
			isWinScpClient = channel.ClientName.StartsWith("WinSCP");
		}

		/// <summary>
		/// A handle is valid only if its string is exactly 4 bytes long and holds the index of an
		/// occupied slot; for example, length 4 and value 2 with three slots gives openHandles[2],
		/// while length 8 gets "Invalid handle.".
		/// </summary>
		private OpenHandleInfo GetFileBase(Packet buffer, int requestId, out FileBase fileBase) {
			int length = buffer.ReadInt32();
			if (length == 4) {
				int handle2 = buffer.ReadInt32();
				if (handle2 >= 0 && handle2 < openHandles.Count) {
					OpenHandleInfo openHandleInfo = openHandles[handle2];
					if (openHandleInfo != null) {
						fileBase = openHandleInfo.File;
						return openHandleInfo;
					}
				}
			}
			SendStatus(requestId, SftpStatus.Failure, "Invalid handle.");
			fileBase = null;
			return null;
		}

		/// <summary>
		/// STAT and LSTAT resolve a path from the packet, while FSTAT takes the path saved when the
		/// handle was opened; both are treated the same, with no link distinction.
		/// </summary>
		private void HandleStat(Packet buffer, int requestId, SftpPacketType commandType) {
			string path;
			if (commandType == SftpPacketType.SSH_FXP_STAT || commandType == SftpPacketType.SSH_FXP_LSTAT) {
				path = ReadString(buffer);
				path = ToFullPath(path);
			} else {
				if (commandType != SftpPacketType.SSH_FXP_FSTAT) {
					SendStatus(requestId, SftpStatus.Failure, "Bad packet type.");
					return;
				}
				FileBase file;
				OpenHandleInfo handleInfo = GetFileBase(buffer, requestId, out file);
				if (handleInfo == null) {
					return;
				}
				path = handleInfo.Path;
			}
			// Clients from version 4 on send an extra 32-bit field after the path or handle; it is
			// read only to consume it and does not change the attributes returned.
			if (clientVersion >= 4) {
				buffer.ReadUInt32();
			}
			FileSystemInfo fileInfo = filesystemHandler.GetFileInfo(path);
			if (fileInfo == null) {
				SendStatus(requestId, SftpStatus.NoSuchFile, "File not found.");
				return;
			}
			SftpFileAttributes header = ToFileHeader(fileInfo);
			SendMessage(requestId, new SftpAttributesMessage(header));
		}

		/// <summary>
		/// Applies the attributes to the open object itself instead of by path, so it works after a
		/// rename of the underlying path.
		/// </summary>
		private void HandleFSetStat(Packet buffer, int requestId) {
			FileBase file;
			if (GetFileBase(buffer, requestId, out file) != null) {
				SftpFileAttributes header = new SftpFileAttributes(buffer, clientVersion);
				FileSystemInfo fileInfo = ToFileInfo(header);
				file.SetFileInfo(fileInfo);
				OnCompleted(requestId);
			}
		}

		/// <summary>
		/// Writes in append mode always go to the current end of file; text-mode writes ignore the
		/// client's offset and continue sequentially; other writes seek only when the offset
		/// differs from the tracked one, for example a 32768-byte write at 0 moves Offset to 32768,
		/// so a next write at 32768 needs no seek.
		/// </summary>
		private void HandleWrite(Packet buffer, int requestId) {
			OpenHandleInfo handleInfo;
			FileWrapper file = GetHandle(buffer, requestId, out handleInfo);
			if (file == null) {
				return;
			}
			long offset = buffer.ReadInt64();
			if (handleInfo.Append) {
				handleInfo.Offset = file.Seek(FileSeekOrigin.End, 0L);
			} else if (!handleInfo.IsText && offset != handleInfo.Offset) {
				handleInfo.Offset = file.Seek(FileSeekOrigin.Begin, offset);
			}
			int length = buffer.ReadInt32();
			byte[] data = buffer.GetBuffer();
			int index = buffer.Index;
			int available = buffer.Count - index;
			// The declared length must fit in the bytes left in this packet; for example, 100
			// bytes left and a length of 120 is rejected before anything is written.
			if (length < 0 || length > available) {
				SendStatus(requestId, SftpStatus.BadMessage, "Badly formed packet received.");
				return;
			}
			file.Write(data, index, length);
			handleInfo.Offset += length;
			OnCompleted(requestId);
		}

		/// <summary>
		/// The slot is cleared only after Close returns, so if Close throws, the handle stays
		/// registered and OnClosed will try again.
		/// </summary>
		private void HandleClose(Packet buffer, int requestId) {
			FileBase file;
			OpenHandleInfo handleInfo = GetFileBase(buffer, requestId, out file);
			if (handleInfo == null) {
				return;
			}
			file.Close(true);
			openHandles[handleInfo.Handle] = null;
			OnCompleted(requestId);
		}

		/// <summary>
		/// Sends one batch per request and stops after more than 64 entries or an estimated 16384
		/// bytes, whichever comes first, so one reply holds at most 65 entries; an empty batch
		/// tells the client the listing is over.
		/// </summary>
		private void HandleReadDir(Packet buffer, int requestId) {
			DirectoryBase handle = GetDirectoryHandle(buffer, requestId);
			if (handle == null) {
				return;
			}
			DateTime now = DateTime.Now;
			List<SftpNameEntry> list = new List<SftpNameEntry>();
			SftpNameMessage packet2 = new SftpNameMessage(list);
			int num = 0;
			while (list.Count <= 64 && num < 16384) {
				FileSystemInfo fileSystemInfo = handle.ReadEntry();
				if (fileSystemInfo == null) {
					break;
				}
				SftpNameEntry sshPathEntry = GetSshPathEntry(fileSystemInfo, now);
				list.Add(sshPathEntry);
				num += sshPathEntry.GetEstimatedLength();
			}
			// The client keeps sending READDIR until it gets EndOfFile, so this status ends its
			// loop.
			if (list.Count > 0) {
				SendMessage(requestId, packet2);
			} else {
				SendStatus(requestId, SftpStatus.EndOfFile, "End of directory.");
			}
		}

		/// <summary>
		/// The first path is resolved for every command before the switch, so an invalid path
		/// throws InvalidPathException whichever command is used.
		/// </summary>
		private void HandleVersionDependent(Packet buffer, int requestId, SftpPacketType commandType) {
			string text = ReadString(buffer);
			text = ToFullPath(text);
			switch (commandType) {
			case SftpPacketType.SSH_FXP_SETSTAT: {
					SftpFileAttributes header = new SftpFileAttributes(buffer, clientVersion);
					FileSystemInfo fileSystemInfo = ToFileInfo(header);
					filesystemHandler.SetFileInfo(text, fileSystemInfo);
					break;
				}
			case SftpPacketType.SSH_FXP_REMOVE:
				filesystemHandler.DeleteFile(text);
				break;
			case SftpPacketType.SSH_FXP_MKDIR: {
					SftpFileAttributes header = new SftpFileAttributes(buffer, clientVersion);
					FileSystemInfo fileSystemInfo = ToFileInfo(header);
					// A directory cannot be created with requested permissions, since no
					// permission setting happens here, so such requests are refused instead of
					// partly honoured.
					if ((fileSystemInfo.Flags & FileSystemInfoFlags.Permissions) != 0) {
						SendStatus(requestId, SftpStatus.Failure, "Cannot set specified flags.");
						return;
					}
					filesystemHandler.CreateDirectory(text);
					break;
				}
			case SftpPacketType.SSH_FXP_RMDIR:
				filesystemHandler.DeleteDirectory(text);
				break;
			// REALPATH returns the resolved full path and replies with a name message, so it
			// returns early and skips the OK status.
			case SftpPacketType.SSH_FXP_REALPATH:
				SendMessage(requestId, new SftpNameMessage(new SftpNameEntry(clientVersion, text)));
				return;
			case SftpPacketType.SSH_FXP_RENAME: {
					string newPath = ReadString(buffer);
					newPath = ToFullPath(newPath);
					filesystemHandler.Rename(text, newPath);
					break;
				}
			case SftpPacketType.SSH_FXP_READLINK:
				SendStatus(requestId, SftpStatus.Failure, "Not a symlink.");
				return;
			case SftpPacketType.SSH_FXP_SYMLINK:
				SendStatus(requestId, SftpStatus.Failure, "Symlinks not supported.");
				return;
			default:
				SendStatus(requestId, SftpStatus.Failure, "Bad packet type.");
				break;
			}
			OnCompleted(requestId);
		}

		/// <summary>
		/// Directories are registered with no open flags, so IsText and Append are false for
		/// directory handles.
		/// </summary>
		private void HandleOpenDir(Packet buffer, int requestId) {
			string path = ReadString(buffer);
			path = ToFullPath(path);
			DirectoryBase directory = filesystemHandler.OpenDirectory(path, "*");
			OpenHandleInfo openHandleInfo = RegisterOpenHandle(false, path, directory, 0);
			SendHandle(requestId, openHandleInfo.Handle);
		}

		/// <summary>
		/// The open is checked in stages before any file is touched: unknown flag bits, then an
		/// impossible open mode, then a missing access mode, each sending its own failure status.
		/// </summary>
		private void HandleOpen(Packet buffer, int requestId) {
			string path = ReadString(buffer);
			OpenFlags openFlags = (OpenFlags)buffer.ReadUInt32();
			// Any bit outside the seven supported flags makes the request fail, instead of being
			// silently dropped.
			OpenFlags unsupportedFlags = openFlags & ~(OpenFlags.Read | OpenFlags.Write | OpenFlags.Append | OpenFlags.Create | OpenFlags.Truncate | OpenFlags.Exclusive | OpenFlags.Text);
			if (unsupportedFlags != 0) {
				SendStatus(requestId, SftpStatus.Failure, "Unsupported file open mode.");
				return;
			}
			SftpFileAttributes header = new SftpFileAttributes(buffer, clientVersion);
			FileOpenMode fileMode = ToFileOpenMode(openFlags);
			if (fileMode == 0) {
				SendStatus(requestId, SftpStatus.Failure, "Invalid file open mode.");
				return;
			}
			FileAccessMode fileAccess = ToFileAccess(openFlags);
			if (fileAccess == 0) {
				SendStatus(requestId, SftpStatus.Failure, "Invalid file access mode.");
				return;
			}
			string fullPath = ToFullPath(path);
			if ((openFlags & OpenFlags.Create) != 0) {
				ToFileInfo(header);
			}
			FileWrapper handle = filesystemHandler.OpenFile(fullPath, fileMode, fileAccess);
			OpenHandleInfo openHandleInfo = RegisterOpenHandle(true, fullPath, handle, openFlags);
			SendHandle(requestId, openHandleInfo.Handle);
		}

		/// <summary>
		/// Builds the attribute block for clientVersion: below 4 only the access-time flag is added
		/// to size and permissions, while from version 4 the create and modify time flags are added
		/// as well.
		/// </summary>
		private SftpFileAttributes ToFileHeader(FileSystemInfo fileInfo) {
			SftpAttributeFlags flags = SftpAttributeFlags.Size | SftpAttributeFlags.Permissions;
			if (clientVersion < 4) {
				flags |= SftpAttributeFlags.AccessTime;
			} else {
				flags |= SftpAttributeFlags.AccessTime | SftpAttributeFlags.CreateTime | SftpAttributeFlags.ModifyTime;
			}
			// Permissions are built from POSIX mode bits: owner read (octal 0400) always, plus
			// owner write (octal 0200) unless the item is read-only.
			uint permissions = 0x100;
			if ((fileInfo.Attributes & FileSystemAttributes.ReadOnly) == 0) {
				permissions |= 0x80;
			}
			SftpFileType fileType;
			switch (fileInfo.ItemType) {
			case FileSystemItemType.File:
				// Adds the regular-file type bits (octal 0100000) to the owner bits, so a writable
				// file gets 0x8180.
				permissions |= 0x8000;
				fileType = SftpFileType.Regular;
				break;
			case FileSystemItemType.Directory:
				// Adds the directory type bits (octal 040000) and owner execute (octal 0100), so
				// owners can enter the directory.
				permissions |= 0x4040;
				fileType = SftpFileType.Directory;
				break;
			case FileSystemItemType.Symlink:
				// Symlinks get a fixed value that replaces the owner bits instead of adding to
				// them, and unknown types get 0.
				permissions = 0x6000;
				fileType = SftpFileType.Special;
				break;
			default:
				permissions = 0;
				fileType = SftpFileType.Unknown;
				break;
			}
			DateTime lastAccessTime = fileInfo.LastAccessTime;
			DateTime lastWriteTime = fileInfo.LastWriteTime;
			DateTime creationTime = fileInfo.CreationTime;
			return new SftpFileAttributes(clientVersion, flags, fileInfo.Length, 0, 0, null, null, permissions, fileType, creationTime, lastAccessTime, lastWriteTime);
		}

		private SftpNameEntry GetSshPathEntry(FileSystemInfo fileInfo, DateTime now) {
			string longName;
			// Clients before version 4 expect a formatted long-name line in each listing entry;
			// later clients get none.
			if (clientVersion < 4) {
				longName = FileListingFormatter.FormatListingLine(fileInfo, now, isWinScpClient, sshParameters.User, 1);
			} else {
				longName = null;
			}
			return new SftpNameEntry(fileInfo.Name, longName, ToFileHeader(fileInfo));
		}

		/// <summary>
		/// An empty client path maps to the root; the resolver's ArgumentException becomes
		/// InvalidPathException, so path errors can be told apart from other argument errors.
		/// </summary>
		private string ToFullPath(string path) {
			if (path.Length == 0) {
				return rootPath;
			}
			try {
				return pathResolver.Combine(rootPath, path);
			} catch (ArgumentException) {
				throw new InvalidPathException("Invalid path.");
			}
		}

		/// <summary>
		/// Returns 0 when neither Read nor Write is set, which HandleOpen rejects as an invalid
		/// access mode.
		/// </summary>
		private static FileAccessMode ToFileAccess(OpenFlags flags) {
			FileAccessMode access = 0;
			if ((flags & OpenFlags.Read) != 0) {
				access |= FileAccessMode.Read;
			}
			if ((flags & OpenFlags.Write) != 0) {
				access |= FileAccessMode.Write;
			}
			return access;
		}

		/// <summary>
		/// Maps the open flags to a mode: Create plus Exclusive gives CreateNew, Create plus
		/// Truncate gives Create, Create alone gives OpenOrCreate, and no flags gives Open;
		/// Exclusive or Truncate without Create returns 0, which HandleOpen rejects.
		/// </summary>
		private static FileOpenMode ToFileOpenMode(OpenFlags flags) {
			if ((flags & OpenFlags.Create) != 0) {
				if ((flags & OpenFlags.Exclusive) != 0) {
					return FileOpenMode.CreateNew;
				}
				if ((flags & OpenFlags.Truncate) != 0) {
					return FileOpenMode.Create;
				}
				return FileOpenMode.OpenOrCreate;
			}
			if ((flags & OpenFlags.Exclusive) != 0) {
				return 0;
			}
			if ((flags & OpenFlags.Truncate) != 0) {
				return 0;
			}
			return FileOpenMode.Open;
		}

		protected override void OnExceptionOccurred(Exception exception) {
			sshParameters.ReportException(channel, exception);
		}

		/// <summary>
		/// Frames the message as a 4-byte length, type byte, optional request id and then the body;
		/// the length excludes its own 4 bytes, so a 25-byte packet gets 21.
		/// </summary>
		private void SendMessage(int? requestId, SftpMessage message) {
			Packet packet = sendingBuffer.GetPacket();
			packet.Encoding = versionSpecificEncoding;
			byte[] data = packet.GetBuffer();
			packet.Count = 0;
			// Writes a zero placeholder for the length; only bytes 1 to 3 are patched later, so
			// byte 0 stays zero and the length must fit in 24 bits.
			packet.Add(0);
			packet.Add((byte)message.PacketType);
			if (requestId.HasValue) {
				packet.Add(requestId.Value);
			}
			message.Serialize(packet);
			int length = packet.Count;
			length -= 4;
			data[1] = (byte)(length >> 16 & 0xff);
			data[2] = (byte)(length >> 8 & 0xff);
			data[3] = (byte)(length & 0xff);
			length += 4;
			packet.Count = length;
			Send(packet);
		}

		/// <summary>
		/// Clients below version 4 get Failure in place of any status ordered at or after
		/// InvalidHandle.
		/// </summary>
		private void SendStatus(int requestId, SftpStatus status, string message) {
			if (clientVersion < 4 && status >= SftpStatus.InvalidHandle) {
				status = SftpStatus.Failure;
			}
			SendMessage(requestId, new SftpStatusMessage(status, message));
		}

		/// <summary>
		/// Closes every handle still open when the channel closes, passing false rather than the
		/// true used by HandleClose, then empties the list so no slots are reused afterwards.
		/// </summary>
		protected override void OnClosed() {
			foreach (OpenHandleInfo handleInfo in openHandles) {
				if (handleInfo != null) {
					FileBase file = handleInfo.File;
					if (file != null) {
						file.Close(false);
					}
				}
			}
			openHandles.Clear();
		}
	}
}
