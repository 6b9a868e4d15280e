using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// The SFTP protocol engine (versions 3 and 4, draft-ietf-secsh-filexfer-02 and -04) over an SSH session channel: it numbers the
	/// requests, writes them with the wire-message family of SftpWire.cs, reads the replies and hands each one to the
	/// request that waits for it, so that reads and writes can be pipelined. The Sftp client calls it under the
	/// names SftpServerSession, SftpChannel and SftpProtocol; written from those callers.
	/// </summary>
	internal class SftpServerSession
	{
		private readonly Sftp owner;
		private readonly SftpServerBrand brand;
		private readonly Dictionary<uint, byte[]> replies = new Dictionary<uint, byte[]>();
		private readonly Dictionary<uint, byte> requestTypes = new Dictionary<uint, byte>();
		private readonly Dictionary<uint, SshTransferRequest> reads = new Dictionary<uint, SshTransferRequest>();
		private readonly object receiving = new object();
		private ThrottledSecureShellChannel channel;
		private uint nextId;
		private int version = 3;
		private SftpVersionResponse serverVersion;

		public SftpServerSession(Sftp owner, Encoding encoding, SftpServerBrand brand)
		{
			this.owner = owner;
			this.Encoding = encoding ?? Encoding.UTF8;
			this.brand = brand;
		}

		public Encoding Encoding { get; set; }

		public int Timeout { get; set; }

		/// <summary>The tick count of the last reply received.</summary>
		public int LastResponse { get; private set; }

		public int Version { get { return version; } }

		#region Transport

		/// <summary>Sends SSH_FXP_INIT and reads the server's version; gives the OS the server's path style shows.</summary>
		public RemoteServerOs Initialize(ThrottledSecureShellChannel stream, RemoteServerOs os, AsyncOperation asyncOp)
		{
			channel = stream;
			// Version 4 is asked for unless the configuration turns it off; the server answers with the version both speak.
			int requested = owner.Config.EnableSftp4 ? 4 : 3;
			Send(new FxpSftpPacketInit(requested), asyncOp);
			byte[] data = ReceivePacket();
			SftpVersionResponse reply = new SftpVersionResponse(data, 0, data.Length, Encoding);
			owner.RaiseCommandResponseEvent((byte)SftpPacketType.Init, reply, asyncOp);
			reply.Brand = brand;
			serverVersion = reply;
			version = Math.Min(requested, reply.Version);
			if (os == RemoteServerOs.Unknown)
			{
				string home = RealPath(".", false, asyncOp);
				if (home != null)
					os = home.Length > 2 && home[2] == ':' || home.IndexOf('\\') >= 0 ? RemoteServerOs.Windows : RemoteServerOs.Unix;
			}
			return os;
		}

		/// <summary>SFTP straight over a socket (no SSH) is not spoken by this engine.</summary>
		public RemoteServerOs ConnectSync(ISocket socket, AsyncOperation asyncOp)
		{
			throw new SftpException("SFTP over a plain socket is not supported.", SftpExceptionStatus.OperationFailed);
		}

		/// <summary>Asks the SSH connection for a reply (a keep-alive); gives its number.</summary>
		public int SendGlobalRequestWantReply()
		{
			owner.SshConnection.KeepAlive();
			LastResponse = Environment.TickCount;
			return 1;
		}

		public bool HandleGlobalResponse(int id)
		{
			return true;
		}

		private void Send(SftpPacket packet, AsyncOperation asyncOp)
		{
			SftpPacketWriter writer = new SftpPacketWriter();
			writer.Encoding = Encoding;
			writer.Version = serverVersion;
			writer.WriteUInt32(0);
			packet.WriteTo(writer);
			byte[] data = writer.ToArray();
			int length = data.Length - 4;
			data[0] = (byte)(length >> 24); data[1] = (byte)(length >> 16); data[2] = (byte)(length >> 8); data[3] = (byte)length;
			owner.RaiseCommandResponseEvent(packet, asyncOp);
			lock (this)
				channel.Send(data, 0, data.Length);
		}

		private uint NewId(byte type)
		{
			lock (replies)
			{
				uint id = ++nextId;
				requestTypes[id] = type;
				return id;
			}
		}

		private void ReadFully(byte[] buffer, int count)
		{
			int offset = 0;
			while (offset < count)
			{
				int read = channel.Receive(buffer, offset, count - offset);
				if (read <= 0)
					throw new SftpException("The server has closed the connection.", SftpExceptionStatus.ConnectionClosed);
				offset += read;
			}
		}

		/// <summary>Reads one SFTP packet (the bytes after its length).</summary>
		private byte[] ReceivePacket()
		{
			byte[] header = new byte[4];
			ReadFully(header, 4);
			int length = header[0] << 24 | header[1] << 16 | header[2] << 8 | header[3];
			if (length < 1 || length > 0x1000000)
				throw new SftpException(string.Format("Message with invalid length {0} was received.", length), SftpExceptionStatus.ProtocolError);
			byte[] data = new byte[length];
			ReadFully(data, length);
			LastResponse = Environment.TickCount;
			return data;
		}

		/// <summary>Reads replies until the one for the request is there; data replies of pipelined reads go to their requests.</summary>
		private byte[] WaitForReply(uint id, AsyncOperation asyncOp)
		{
			while (true)
			{
				lock (replies)
				{
					byte[] found;
					if (replies.TryGetValue(id, out found))
					{
						replies.Remove(id);
						requestTypes.Remove(id);
						return found;
					}
				}
				// One thread reads the channel at a time; a reply it reads for another thread's request is kept for it.
				lock (receiving)
				{
					lock (replies)
						if (replies.ContainsKey(id))
							continue;
					byte[] data = ReceivePacket();
					if (data.Length < 5)
						throw new SftpException("Unexpected reply was received.", SftpExceptionStatus.ProtocolError);
					uint replyId = (uint)(data[1] << 24 | data[2] << 16 | data[3] << 8 | data[4]);
					lock (replies)
					{
						if (!requestTypes.ContainsKey(replyId))
							throw new SftpException("Reply for an unknown request was received.", SftpExceptionStatus.ProtocolError);
						replies[replyId] = data;
					}
				}
			}
		}

		private SftpStatusResponse AsStatus(byte[] data)
		{
			return data[0] == (byte)SftpPacketType.Status ? new SftpStatusResponse(data, 0, data.Length, Encoding) : null;
		}

		/// <summary>Sends a request and gives its reply; a status other than OK is thrown unless status is asked for.</summary>
		private byte[] Request(SftpPacket packet, uint id, AsyncOperation asyncOp)
		{
			Send(packet, asyncOp);
			byte[] data = WaitForReply(id, asyncOp);
			owner.RaiseCommandResponseEvent(packet.PktType, Parse(data), asyncOp);
			return data;
		}

		private SftpPacket Parse(byte[] data)
		{
			switch (data[0])
			{
				case (byte)SftpPacketType.Status: return new SftpStatusResponse(data, 0, data.Length, Encoding);
				case (byte)SftpPacketType.Handle: return new FxpSftpPacketHandle(data, 0, data.Length, Encoding);
				case (byte)SftpPacketType.Data: return new FxpSftpPacketData(data, 0, data.Length, Encoding);
				case (byte)SftpPacketType.Name: return new FxpSftpPacketName(owner, null, data, 0, data.Length, Encoding, version, false);
				case (byte)SftpPacketType.Attrs: return new FxpSftpPacketSftpFileAttributes(data, 0, data.Length, Encoding, version);
				default: return new RawReply(data[0]);
			}
		}

		/// <summary>An extension reply, logged by its type alone (it is parsed where it is used).</summary>
		private sealed class RawReply : SftpPacket
		{
			public RawReply(byte type) : base(type) { }
			public override string ToString() { return "SSH_FXP reply " + PktType; }
		}

		/// <summary>Sends a request whose reply is a status; a failure is thrown.</summary>
		private void Simple(SftpPacket packet, uint id, AsyncOperation asyncOp)
		{
			SftpStatusResponse status = AsStatus(Request(packet, id, asyncOp));
			if (status == null)
				throw new SftpException("Unexpected reply was received.", SftpExceptionStatus.ProtocolError);
			if (status.Code != 0)
				throw new SftpException(status);
		}

		#endregion

		#region Paths and attributes

		/// <summary>SSH_FXP_REALPATH; null when the server refuses it.</summary>
		public string RealPath(string path, bool throwOnError, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.RealPath);
			byte[] data = Request(new SftpRealPathRequest(id, path), id, asyncOp);
			return SingleName(data, throwOnError);
		}

		private string SingleName(byte[] data, bool throwOnError)
		{
			SftpStatusResponse status = AsStatus(data);
			if (status != null)
			{
				if (throwOnError)
					throw new SftpException(status);
				return null;
			}
			FxpSftpPacketName name = new FxpSftpPacketName(owner, null, data, 0, data.Length, Encoding, version, false);
			if (name.Items.Length != 1)
				throw new SftpException("A name reply with a single item was expected.", SftpExceptionStatus.ProtocolError);
			return name.Items[0].FullName;
		}

		public string GetRelativePath(string path, bool throwOnError, AsyncOperation asyncOp)
		{
			return RealPath(path, throwOnError, asyncOp);
		}

		/// <summary>SSH_FXP_READLINK: the target of a symbolic link.</summary>
		public string GetRealPath(string path, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.ReadLink);
			return SingleName(Request(new SftpReadLinkRequest(id, path), id, asyncOp), true);
		}

		/// <summary>SSH_FXP_STAT (following links) or SSH_FXP_LSTAT; null with the status when it fails.</summary>
		public SftpFileInfo GetAttributes(string path, bool followLinks, bool includeExtended, bool sendSmallKnownAttributes,
			SftpRequestFlag flags, out SftpStatusResponse status, RemoteServerOs os, string linkPath, AsyncOperation asyncOp)
		{
			uint id = NewId(followLinks ? (byte)SftpPacketType.Stat : (byte)SftpPacketType.LStat);
			byte[] data = Request(new SftpStatRequest(id, path, followLinks, SftpAttributeFlags.Basic, version), id, asyncOp);
			status = AsStatus(data);
			if (status != null)
				return null;
			SftpPacketReader reader = new SftpPacketReader(data, 5, data.Length - 5, Encoding);
			return new SftpFileInfo(owner, path, new SftpFileAttributes(reader, version));
		}

		public SftpFileInfo GetRawInfo(string path, bool followLinks, bool includeExtended, bool sendSmallKnownAttributes,
			SftpFileArguments arguments, out SftpStatusResponse status, RemoteServerOs os, string linkPath, AsyncOperation asyncOp)
		{
			return GetAttributes(path, followLinks, includeExtended, sendSmallKnownAttributes, SftpRequestFlag.Normal, out status, os, linkPath, asyncOp);
		}

		/// <summary>SSH_FXP_SETSTAT.</summary>
		public void SetInfo(string path, SftpFileAttributes attributes, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.SetStat);
			Simple(new SftpSetStatRequest(id, path, attributes, serverVersion), id, asyncOp);
		}

		public void SetAttributes(string path, SftpFileAttributes attributes, AsyncOperation asyncOp)
		{
			SetInfo(path, attributes, asyncOp);
		}

		public void CreateDirectory(string path, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.MkDir);
			Simple(new FxpSftpPacketMkDir(id, path, null), id, asyncOp);
		}

		public void RemoveDirectory(string path, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.RmDir);
			Simple(new SftpRemoveDirectoryRequest(id, path), id, asyncOp);
		}

		public void DeleteDirectory(string path, AsyncOperation asyncOp)
		{
			RemoveDirectory(path, asyncOp);
		}

		public void DeleteFile(string path, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.Remove);
			Simple(new SftpRemoveRequest(id, path), id, asyncOp);
		}

		/// <summary>SSH_FXP_RENAME, or the posix-rename@openssh.com extension, which replaces an existing target.</summary>
		public void Rename(string oldPath, string newPath, bool posixRename, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.Rename);
			if (posixRename)
				Simple(new FxpSftpPacketPosixRename(id, oldPath, newPath), id, asyncOp);
			else
				Simple(new SftpRenameRequest(id, oldPath, newPath), id, asyncOp);
		}

		/// <summary>SSH_FXP_SYMLINK; OpenSSH takes the two paths in the other order, which RevertSymlinkArguments flips.</summary>
		public void CreateSymlink(string fromPath, string toPath, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.Symlink);
			Simple(new FxpSftpPacketSymLink(id, fromPath, toPath, (brand == SftpServerBrand.OpenSsh) != owner.Config.RevertSymlinkArguments), id, asyncOp);
		}

		/// <summary>The statvfs@openssh.com extension.</summary>
		public SftpFileSystemInfo GetFileSystemInfo(string path, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.Extended);
			FxpSftpPacketStatVfs request = new FxpSftpPacketStatVfs(id, path);
			byte[] data = Request(request, id, asyncOp);
			SftpStatusResponse status = AsStatus(data);
			if (status != null)
				throw new SftpException(status);
			return ((FxpSftpPacketExtendedReply)request.CreateExtendedReplyPacket(data, 0, data.Length, Encoding)).GetFileSystemInfo();
		}

		/// <summary>The check-file-name extension; null with the error when the server has none.</summary>
		public byte[][] GetChecksum(string path, string algorithms, long offset, long length, int blockSize,
			out FileChecksumType algorithm, out SftpException exception, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.Extended);
			FxpSftpPacketCheckFile request = new FxpSftpPacketCheckFile(id, path, algorithms, offset, length, blockSize);
			byte[] data = Request(request, id, asyncOp);
			SftpStatusResponse status = AsStatus(data);
			algorithm = FileChecksumType.Crc;
			exception = null;
			if (status != null)
			{
				exception = new SftpException(status);
				return null;
			}
			FxpSftpPacketCheckFileExtendedReply reply = (FxpSftpPacketCheckFileExtendedReply)request.CreateExtendedReplyPacket(data, 0, data.Length, Encoding);
			algorithm = reply.Algorithm;
			return reply.Checksum.ToArray();
		}

		#endregion

		#region Handles, listing, reading and writing

		/// <summary>SSH_FXP_OPENDIR; null with the status when it fails.</summary>
		public SshFileHandle OpenDirectory(string path, bool followLinks, out SftpStatusResponse status, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.OpenDir);
			byte[] data = Request(new FxpSftpPacketOpenDir(id, path), id, asyncOp);
			status = AsStatus(data);
			return status != null ? null : new SshFileHandle(new FxpSftpPacketHandle(data, 0, data.Length, Encoding).Handle, path);
		}

		/// <summary>SSH_FXP_READDIR: the next entries, or null at the end of the listing.</summary>
		public SftpFileInfo[] ReadDirectory(SshFileHandle handle, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.ReadDir);
			byte[] data = Request(new SftpReadDirRequest(id, handle.Handle), id, asyncOp);
			SftpStatusResponse status = AsStatus(data);
			if (status != null)
			{
				if (status.Code == 1)
					return null;
				throw new SftpException(status);
			}
			return new FxpSftpPacketName(owner, handle.Path, data, 0, data.Length, Encoding, version, false).Items;
		}

		public void CloseDirectory(SshFileHandle handle, bool throwOnError, AsyncOperation asyncOp)
		{
			CloseFile(handle, throwOnError, asyncOp);
		}

		/// <summary>SSH_FXP_OPEN; null when the open fails and no error is asked for.</summary>
		public SshFileHandle OpenFile(string path, SshFileHandleOpenFlags flags, bool throwOnError, AsyncOperation asyncOp)
		{
			SftpOpenFlags open = 0;
			if ((flags & SshFileHandleOpenFlags.Read) != 0) open |= SftpOpenFlags.Read;
			if ((flags & SshFileHandleOpenFlags.Write) != 0) open |= SftpOpenFlags.Write;
			if ((flags & SshFileHandleOpenFlags.CreateNew) != 0) open |= SftpOpenFlags.Create;
			if ((flags & SshFileHandleOpenFlags.Truncate) != 0) open |= SftpOpenFlags.Truncate;
			if ((flags & SshFileHandleOpenFlags.Append) != 0) open |= SftpOpenFlags.Append;
			uint id = NewId((byte)SftpPacketType.Open);
			byte[] data = Request(new FxpSftpPacketOpen(id, path, open, null), id, asyncOp);
			SftpStatusResponse status = AsStatus(data);
			if (status != null)
			{
				if (throwOnError)
					throw new SftpException(status);
				return null;
			}
			return new SshFileHandle(new FxpSftpPacketHandle(data, 0, data.Length, Encoding).Handle, path);
		}

		public void CloseFile(SshFileHandle handle, bool throwOnError, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.Close);
			try
			{
				Simple(new FxpSftpPacketClose(id, handle.Handle), id, asyncOp);
			}
			catch (SftpException)
			{
				if (throwOnError)
					throw;
			}
		}

		/// <summary>SSH_FXP_FSTAT: the attributes of an open file.</summary>
		public SftpFileAttributes GetFileAttributes(SshFileHandle handle, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.FStat);
			byte[] data = Request(new FxpSftpPacketFstat(id, handle.Handle, SftpAttributeFlags.Basic, version), id, asyncOp);
			SftpStatusResponse status = AsStatus(data);
			if (status != null)
				throw new SftpException(status);
			return new FxpSftpPacketSftpFileAttributes(data, 0, data.Length, Encoding, version).Attributes;
		}

		/// <summary>SSH_FXP_FSETSTAT: sets attributes (such as the size) of an open file.</summary>
		public void SetFileAttributes(SshFileHandle handle, SftpFileAttributes attributes, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.FSetStat);
			Simple(new FxpSftpPacketFSetStat(id, handle.Handle, attributes, null), id, asyncOp);
		}

		/// <summary>Sends SSH_FXP_READ for a block; the reply is taken by WaitForReadResponse.</summary>
		public void Read(SshFileHandle handle, long position, int length, SshTransferRequest request, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.Read);
			request.Id = id;
			lock (replies)
				reads[id] = request;
			Send(new FxpSftpPacketRead(id, handle.Handle, position, length), asyncOp);
		}

		/// <summary>Waits for the reply of a read: writes its data to the request's stream, gives the length, or null at the end of the file.</summary>
		public int? WaitForReadResponse(uint id, AsyncOperation asyncOp)
		{
			byte[] data = WaitForReply(id, asyncOp);
			SshTransferRequest request;
			lock (replies)
			{
				request = reads[id];
				reads.Remove(id);
			}
			SftpStatusResponse status = AsStatus(data);
			if (status != null)
			{
				if (status.Code == 1)
					return null;
				request.exception = new SftpException(status);
				return 0;
			}
			FxpSftpPacketData reply = new FxpSftpPacketData(data, 0, data.Length, Encoding);
			request.Complete(reply.Data);
			return reply.Data.Length;
		}

		/// <summary>Sends SSH_FXP_WRITE for a block; gives the request id that WaitForRequest takes.</summary>
		public uint Write(SshFileHandle handle, long position, byte[] buffer, int offset, int count, AsyncOperation asyncOp)
		{
			uint id = NewId((byte)SftpPacketType.Write);
			Send(new SftpWriteRequest(id, handle.Handle, position, buffer, offset, count), asyncOp);
			return id;
		}

		/// <summary>Waits for the status of a request sent earlier; a failure is thrown.</summary>
		public void WaitForRequest(uint id, AsyncOperation asyncOp)
		{
			SftpStatusResponse status = AsStatus(WaitForReply(id, asyncOp));
			if (status == null)
				throw new SftpException("Unexpected reply was received.", SftpExceptionStatus.ProtocolError);
			if (status.Code != 0)
				throw new SftpException(status);
		}

		#endregion
	}

	/// <summary>An open file or directory handle on the server.</summary>
	internal class SshFileHandle
	{
		public SshFileHandle(byte[] handle, string path)
		{
			Handle = handle;
			Path = path;
		}

		public byte[] Handle { get; private set; }

		public string Path { get; private set; }
	}

	/// <summary>A pipelined read: the block's position, where its data goes, and its outcome.</summary>
	internal class SshTransferRequest
	{
		private readonly SshFileOutputStream output;

		public SshTransferRequest(SshFileOutputStream output, long position, int length)
		{
			this.output = output;
			Position = position;
			Length = length;
		}

		public uint Id;
		public Exception exception;
		public long Position { get; private set; }
		public int Length { get; private set; }
		public long BytesTransferred { get; private set; }

		public void Complete(byte[] data)
		{
			BytesTransferred = data.Length;
			output.Write(data, 0, data.Length);
		}
	}

	/// <summary>Writes downloaded blocks to the local stream, turning LF into CRLF when asked; discardWrites drops them.</summary>
	internal class SshFileOutputStream
	{
		private readonly Stream stream;
		private readonly bool normalizeCRLF;
		public bool discardWrites;

		public SshFileOutputStream(Stream stream, bool normalizeCRLF)
		{
			this.stream = stream;
			this.normalizeCRLF = normalizeCRLF;
		}

		public void Write(byte[] data, int offset, int count)
		{
			if (discardWrites)
				return;
			if (!normalizeCRLF)
			{
				stream.Write(data, offset, count);
				return;
			}
			for (int i = offset; i < offset + count; i++)
			{
				if (data[i] == (byte)'\n')
					stream.WriteByte((byte)'\r');
				stream.WriteByte(data[i]);
			}
		}
	}

	/// <summary>
	/// A remote file opened through the engine, read and written at its own position; a read asks one block
	/// (at most the packet size) and a write sends its data in blocks of that size and waits for each status.
	/// </summary>
	internal class SshFileStream : Stream
	{
		private readonly SftpServerSession transport;
		private readonly SshFileHandle handle;
		private readonly SshFileHandleOpenFlags flags;
		private int packetSize;
		private long position;
		private bool closed;

		public SshFileStream(SftpServerSession transport, SshFileHandle handle, SshFileHandleOpenFlags flags, int packetSize)
		{
			this.transport = transport;
			this.handle = handle;
			this.flags = flags;
			this.packetSize = packetSize;
		}

		/// <summary>Servers that take no large writes get blocks of 32 KB or less.</summary>
		public void SplitWrites()
		{
			packetSize = Math.Min(packetSize, 32768);
		}

		public override bool CanRead { get { return !closed && (flags & SshFileHandleOpenFlags.Read) != 0; } }
		public override bool CanWrite { get { return !closed && (flags & SshFileHandleOpenFlags.Write) != 0; } }
		public override bool CanSeek { get { return !closed; } }

		public override long Length { get { return transport.GetFileAttributes(handle, null).Size; } }

		public override long Position
		{
			get { return position; }
			set { position = value; }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			count = Math.Min(count, packetSize);
			MemoryStream block = new MemoryStream();
			SshTransferRequest request = new SshTransferRequest(new SshFileOutputStream(block, false), position, count);
			transport.Read(handle, position, count, request, null);
			int? read = transport.WaitForReadResponse(request.Id, null);
			if (request.exception != null)
				throw request.exception;
			if (!read.HasValue)
				return 0;
			block.Position = 0;
			int n = block.Read(buffer, offset, read.Value);
			position += n;
			return n;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				int n = Math.Min(count, packetSize);
				transport.WaitForRequest(transport.Write(handle, position, buffer, offset, n, null), null);
				position += n;
				offset += n;
				count -= n;
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Current: position += offset; break;
				case SeekOrigin.End: position = Length + offset; break;
				default: position = offset; break;
			}
			if (position < 0)
				throw new IOException("An attempt was made to move the position before the beginning of the stream.");
			return position;
		}

		public override void SetLength(long value)
		{
			SftpFileAttributes attributes = new SftpFileAttributes();
			attributes.Size = value;
			transport.SetFileAttributes(handle, attributes, null);
		}

		public override void Flush() { }

		protected override void Dispose(bool disposing)
		{
			if (!closed)
			{
				closed = true;
				transport.CloseFile(handle, disposing, null);
			}
			base.Dispose(disposing);
		}
	}
}
