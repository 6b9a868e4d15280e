using System;
using System.IO;
using System.Text;

namespace ComponentPro.Net.Secure.Ssh.Internal {
	/// <summary>
	/// The other half of the SFTP engine (version 3 as OpenSSH speaks it): INIT, the request dispatch with the error
	/// replies, READ, the handle and success replies, and the attributes a request may set.
	/// </summary>
	internal partial class SftpServer {
		/// <summary>One request: its type, its id and the handler; a failure becomes the matching status.</summary>
		protected override bool HandlePacket(SshDataBuffer data) {
			Packet buffer = new Packet(data.ReadRemaining());
			buffer.Count = buffer.GetBuffer().Length;
			SftpPacketType type = (SftpPacketType)buffer.ReadByte();
			if (type == SftpPacketType.SSH_FXP_INIT) {
				clientVersion = Math.Min(buffer.ReadInt32(), 3);
				SendMessage(null, new SftpVersionMessage(clientVersion));
				return true;
			}
			int requestId = buffer.ReadInt32();
			try {
				switch (type) {
				case SftpPacketType.SSH_FXP_OPEN: HandleOpen(buffer, requestId); break;
				case SftpPacketType.SSH_FXP_CLOSE: HandleClose(buffer, requestId); break;
				case SftpPacketType.SSH_FXP_READ: HandleRead(buffer, requestId); break;
				case SftpPacketType.SSH_FXP_WRITE: HandleWrite(buffer, requestId); break;
				case SftpPacketType.SSH_FXP_LSTAT:
				case SftpPacketType.SSH_FXP_STAT:
				case SftpPacketType.SSH_FXP_FSTAT: HandleStat(buffer, requestId, type); break;
				case SftpPacketType.SSH_FXP_FSETSTAT: HandleFSetStat(buffer, requestId); break;
				case SftpPacketType.SSH_FXP_OPENDIR: HandleOpenDir(buffer, requestId); break;
				case SftpPacketType.SSH_FXP_READDIR: HandleReadDir(buffer, requestId); break;
				case SftpPacketType.SSH_FXP_SETSTAT:
				case SftpPacketType.SSH_FXP_REMOVE:
				case SftpPacketType.SSH_FXP_MKDIR:
				case SftpPacketType.SSH_FXP_RMDIR:
				case SftpPacketType.SSH_FXP_REALPATH:
				case SftpPacketType.SSH_FXP_RENAME:
				case SftpPacketType.SSH_FXP_READLINK:
				case SftpPacketType.SSH_FXP_SYMLINK: HandleVersionDependent(buffer, requestId, type); break;
				default: SendStatus(requestId, SftpStatus.OperationUnsupported, "Operation not supported."); break;
				}
			} catch (InvalidPathException ex) {
				SendStatus(requestId, SftpStatus.NoSuchFile, ex.Message);
			} catch (UnauthorizedAccessException ex) {
				SendStatus(requestId, SftpStatus.PermissionDenied, ex.Message);
			} catch (FileNotFoundException ex) {
				SendStatus(requestId, SftpStatus.NoSuchFile, ex.Message);
			} catch (DirectoryNotFoundException ex) {
				SendStatus(requestId, SftpStatus.NoSuchFile, ex.Message);
			} catch (IOException ex) {
				SendStatus(requestId, SftpStatus.Failure, ex.Message);
			} catch (SshServerKeyExchangeException) {
				SendStatus(requestId, SftpStatus.BadMessage, "Badly formed packet received.");
			}
			return true;
		}

		/// <summary>Reads up to 32 KB at the offset; nothing left is the end of the file.</summary>
		private void HandleRead(Packet buffer, int requestId) {
			OpenHandleInfo handleInfo;
			FileWrapper file = GetHandle(buffer, requestId, out handleInfo);
			if (file == null) {
				return;
			}
			long offset = buffer.ReadInt64();
			int length = Math.Min(buffer.ReadInt32(), 32768);
			if (offset != handleInfo.Offset) {
				handleInfo.Offset = file.Seek(FileSeekOrigin.Begin, offset);
			}
			byte[] data = new byte[Math.Max(length, 0)];
			int count = file.Read(data, 0, data.Length);
			handleInfo.Offset += count;
			if (count == 0) {
				SendStatus(requestId, SftpStatus.EndOfFile, "End of file.");
				return;
			}
			SendMessage(requestId, new SftpDataMessage(data, count));
		}

		private string ReadString(Packet buffer) {
			return versionSpecificEncoding.GetString(buffer.ReadBinary());
		}

		private void OnCompleted(int requestId) {
			SendStatus(requestId, SftpStatus.Ok, "Success");
		}

		private void SendHandle(int requestId, int handle) {
			SendMessage(requestId, new SftpHandleMessage(handle));
		}

		/// <summary>What a request's attributes set here: the size and the times (this file system has no permissions).</summary>
		private static FileSystemInfo ToFileInfo(SftpFileAttributes header) {
			FileSystemInfo info = new FileSystemInfo();
			SftpAttributeFlags flags = header.GetFlags();
			if ((flags & SftpAttributeFlags.Size) != 0) {
				info.Flags |= FileSystemInfoFlags.Size;
				info.Length = header.GetSize();
			}
			if ((flags & SftpAttributeFlags.AccessTime) != 0) {
				info.Flags |= FileSystemInfoFlags.Times;
				info.LastAccessTime = header.GetLastAccessTime();
				info.LastWriteTime = header.GetLastWriteTime();
			}
			return info;
		}
	}
}
