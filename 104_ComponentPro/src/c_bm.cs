using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;

/// <summary> <p>Processes replies and errors to which a packet contributes on the request-response model defined by the SFTP protocol specification.</p> </summary>

internal class c_bm
{
	/// <summary> Status code of a successful operation. </summary>

	private const uint StatusOk = 0;
	/// <summary> Status code indicating the end of a file or a directory listing. </summary>

	private const uint StatusEof = 1;
	/// <summary> Status code indicating that the file does not exist. </summary>

	private const uint StatusNoSuchFile = 2;
	/// <summary> Status code indicating that the permission was denied. </summary>

	private const uint StatusPermissionDenied = 3;
	/// <summary> Status code indicating a general failure. </summary>

	private const uint StatusFailure = 4;
	/// <summary> Status code indicating that the path does not exist. </summary>

	private const uint StatusNoSuchPath = 10;
	/// <summary> The channel used to communicate with the server, or null when a socket is used. </summary>

	private c_b channel;
	/// <summary> Determines whether the server supports the statvfs@openssh.com extension. </summary>

	private bool supportsStatVfs;
	/// <summary> Indicates the encoding used to transfer strings. </summary>

	private Encoding encoding;
	/// <summary> Indicates a tick count when the last data was received. </summary>

	private int lastResponse;
	/// <summary> Indicates the SFTP protocol version requested by the client. </summary>

	private int requestedVersion;
	/// <summary> Determines whether the server supports the posix-rename@openssh.com extension. </summary>

	private bool supportsPosixRename;
	/// <summary> Indicates the number of bytes in the receive buffer. </summary>

	private int bufferedBytes;
	/// <summary> Defines the receive buffer. </summary>

	private byte[] buffer = new byte[32768];
	/// <summary> Stores the last packet identifier. </summary>

	private int lastPacketId;
	/// <summary> Determines whether arguments passed to symbolic link requests are reverted. </summary>

	private bool revertSymlinkArguments;
	/// <summary> Stores the sent requests by packet identifier. </summary>

	private readonly Dictionary<uint, c_bl> pendingRequests = new Dictionary<uint, c_bl>();
	/// <summary> Stores the packet being sent. </summary>

	private readonly c_hd packetStream;
	/// <summary> Synchronizes the sending of packets. </summary>

	private readonly object sendLock = new object();
	/// <summary> Stores the SFTP server brand that has the capabilities to be checked whether the buggy replies should be handled. </summary>

	private SftpServerBrand serverBrand;
	/// <summary> Stores the SFTP component. </summary>

	private readonly Sftp client;
	/// <summary> Synchronizes the receiving of packets. </summary>

	private readonly object receiveLock = new object();
	/// <summary> Stores the network socket to be used to communicate with the SFTP server. </summary>

	private ISocket socket;
	/// <summary> Stores the version reply received from the server. </summary>

	private c_bc versionReply;
	/// <summary> Determines whether the server is a WS_FTP server, whose encoding cannot be changed. </summary>

	private bool isWsFtp;
	/// <summary> Stores the length of time in milliseconds that the client should wait for the SFTP reply. </summary>

	private int timeout = 60000;
	/// <summary> Initializes a new instance of the c_bm class with the specified encoding used to transfer strings.</summary>
	/// <param name="client">The SFTP component.</param>
	/// <param name="encoding">Indicates the encoding used to transfer strings.</param>
	/// <param name="brand">Indicates the SFTP server brand that has the capabilities to be checked whether the buggy replies should be handled.</param>

	public c_bm(Sftp client, Encoding encoding, SftpServerBrand brand)
	{
		// The configured value is only a starting point; some brands and the posix-rename
		// extension force it on.
		this.revertSymlinkArguments = client.Config.RevertSymlinkArguments;
		switch (brand)
		{
			case SftpServerBrand.WsFtp:
				this.isWsFtp = true;
				// WS_FTP and JScape servers get UTF-8 whatever encoding the caller passed; for
				// WS_FTP the Encoding setter later refuses to change it.
				encoding = Encoding.UTF8;
				break;
			case SftpServerBrand.JScape:
				encoding = Encoding.UTF8;
				break;
			case SftpServerBrand.OpenSsh:
			case SftpServerBrand.ModSftp:
				this.revertSymlinkArguments = true;
				break;
			case SftpServerBrand.CoreFTP:
				break;
		}

		this.client = client;
		this.encoding = encoding;
		this.packetStream = new c_hd(encoding);
		// Version 4 is requested only when enabled in the configuration; otherwise version 3.
		this.requestedVersion = client.Config.EnableSftp4 ? 4 : 3;
		this.serverBrand = brand;
		// Starts the idle clock at construction so LastResponse is meaningful before any data
		// arrives.
		this.lastResponse = Environment.TickCount;
	}


	/// <summary> Closes the specified handle. </summary>
	/// <param name="handle">Handle to close.</param>
	/// <param name="ignoreErrors">Indicates whether errors raised while sending the request or receiving the reply are ignored.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public void c_cfa1c227(c_bo handle, bool ignoreErrors, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_e request = new c_e(packetId, handle.Value);
		c_hg reply;
		try
		{
			reply = this.SendRequest(request, packetId, null, operation);
		}
		catch
		{
			// With ignoreErrors set, a failure to send or to receive the reply is swallowed, but a
			// received error status still throws below.
			if (!ignoreErrors)
			{
				throw;
			}

			return;
		}

		c_bm.CheckReply(reply, null);
	}
	/// <summary> Performs the SFTP handshake defined in the SFTP specification over the specified socket. </summary>
	/// <param name="socket">Socket connected to the server.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public RemoteServerOs c_9fc6f4b6(ISocket socket, AsyncOperation operation)
	{
		this.socket = socket;
		return this.PerformHandshake(RemoteServerOs.Unknown, operation);
	}
	/// <summary> Performs the SFTP handshake defined in the SFTP specification. </summary>
	/// <param name="serverOs">Server operating system assumed when the server does not report its newline sequence.</param>
	/// <param name="operation">Asynchronous operation.</param>

	private RemoteServerOs PerformHandshake(RemoteServerOs serverOs, AsyncOperation operation)
	{
		c_l init = new c_l(this.requestedVersion);
		// The init packet is sent directly rather than queued, since the version reply carries no
		// packet identifier to match.
		this.SendPacket(init, operation);
		c_hg reply;
		this.ReadPacket(out reply, null);
		this.client.c_e9684c06(init.a, reply, operation);
		c_bm.CheckReply(reply, typeof(c_bc));
		this.versionReply = (c_bc)reply;
		this.versionReply.Brand = this.serverBrand;
		Encoding ascii = c_dh.ASCII;
		if (this.versionReply.Version > 3)
		{
			this.encoding = Encoding.UTF8;
		}
		else
		{
			string charset = this.versionReply.c_b39d86d0("charset@sftp.ws", ascii);
			if (charset != null)
			{
				try
				{
					// An unknown charset name leaves the current encoding in place rather than
					// failing the handshake.
					this.encoding = c_dh.c_f9a7040b(charset);
				}
				catch
				{
				}
			}
		}

		// The packet writer must follow the negotiated encoding, or request strings would be sent
		// in the old one.
		this.packetStream.Encoding = this.encoding;
		string platformText = string.Empty;
		// The standard "newline" extension wins over the vendor one; with neither, the caller's
		// serverOs is kept.
		string newline = this.versionReply.c_b39d86d0("newline", ascii) ?? this.versionReply.c_b39d86d0("newline@sftp.ws", ascii);
		switch (newline)
		{
			case null:
				break;
			case "\r\n":
				serverOs = RemoteServerOs.Windows;
				break;
			case "\n":
				serverOs = RemoteServerOs.Unix;
				break;
			default:
				serverOs = RemoteServerOs.Unknown;
				platformText = " on an unknown platform";
				break;
		}

		// Offering posix-rename marks the server as OpenSSH-like: Unix platform and reversed
		// symlink arguments.
		if (this.versionReply.c_b39d86d0("posix-rename@openssh.com", ascii) == "1")
		{
			serverOs = RemoteServerOs.Unix;
			this.supportsPosixRename = true;
			this.revertSymlinkArguments = true;
		}

		if (this.versionReply.c_b39d86d0("statvfs@openssh.com", ascii) == "2")
		{
			this.supportsStatVfs = true;
		}

		switch (serverOs)
		{
			case RemoteServerOs.Windows:
				platformText = " - Windows-like Platform";
				break;
			case RemoteServerOs.Unix:
				platformText = " - Unix-like Platform";
				break;
		}

		this.client.c_aaa2aaab(TraceEventType.Information, 0, "Server with SFTP v{0}{1}.", new object[]{this.versionReply.Version, platformText});
		return serverOs;
	}
	/// <summary> Performs the SFTP handshake defined in the SFTP specification over the specified channel. </summary>
	/// <param name="channel">Channel connected to the server.</param>
	/// <param name="serverOs">Server operating system assumed when the server does not report its newline sequence.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public RemoteServerOs c_9fc6f4b6(c_b channel, RemoteServerOs serverOs, AsyncOperation operation)
	{
		this.channel = channel;
		return this.PerformHandshake(serverOs, operation);
	}
	/// <summary> Creates a symbolic link. </summary>
	/// <param name="sourcePath">First path of the request.</param>
	/// <param name="destinationPath">Second path of the request.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public void c_8323005e(string sourcePath, string destinationPath, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_f request = new c_f(packetId, sourcePath, destinationPath, this.revertSymlinkArguments);
		c_bm.CheckReply(this.SendRequest(request, packetId, null, operation), null);
	}
	/// <summary> Waits for the reply to a queued read request and returns the length of the received data, or null at the end of the file. </summary>
	/// <param name="packetId">Packet identifier.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public int? c_7b5ee8ce(uint packetId, AsyncOperation operation)
	{
		c_hg reply = this.WaitForReply(packetId, false, null);
		this.client.c_e9684c06(5, reply, operation);
		// End of file comes back as a status reply with code 1 and maps to null rather than an
		// exception.
		if (reply is c_ba && ((c_ba)reply).Code == StatusEof)
		{
			return null;
		}

		c_bm.CheckReply(reply, typeof(c_g));
		return ((c_g)reply).Length;
	}
	/// <summary> Waits for the status reply to a queued write request. </summary>
	/// <param name="packetId">Packet identifier.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public void c_5aac326b(uint packetId, AsyncOperation operation)
	{
		c_hg reply = this.WaitForReply(packetId, false, null);
		this.client.c_e9684c06(6, reply, operation);
		c_bm.CheckReply(reply, null);
	}
	/// <summary> Sends the request and waits for its reply. </summary>
	/// <param name="request">Request to send.</param>
	/// <param name="packetId">Packet identifier.</param>
	/// <param name="path">Path the request refers to.</param>
	/// <param name="operation">Asynchronous operation.</param>

	private c_hg SendRequest(c_hg request, uint packetId, string path, AsyncOperation operation)
	{
		// The request is registered before sending so a reply arriving on another thread can be
		// matched to it.
		this.QueueRequest(request, packetId, null, operation);
		c_hg reply = this.WaitForReply(packetId, false, path);
		this.client.c_e9684c06(request.a, reply, operation);
		return reply;
	}
	/// <summary> Writes the data of a data reply to the stream of the read request. </summary>
	/// <param name="readRequest">Read request the reply belongs to.</param>
	/// <param name="data">Buffer holding the reply.</param>
	/// <param name="offset">Offset of the reply in the buffer.</param>
	/// <param name="length">Length of the reply.</param>

	private c_hg ProcessDataReply(c_bg readRequest, byte[] data, int offset, int length)
	{
		// A data reply needs at least type (1), packet id (4) and data length (4) bytes, hence 9.
		if (length < 9)
		{
			throw new InvalidOperationException("Not enough data.");
		}

		// Skips the type byte and packet id to reach the data length field.
		offset += 5;
		length -= 5;
		int dataLength = (int)c_bm.c_439eebce(data, offset);
		offset += 4;
		length -= 4;
		// Data longer than 64 KiB or a negative length (a high bit set in the field) is treated as
		// malformed.
		if (dataLength > 0x10000 || dataLength < 0)
		{
			throw new InvalidOperationException("Data too long.");
		}

		if (dataLength > length)
		{
			throw new InvalidOperationException("Not enough data.");
		}

		try
		{
			c_be state = readRequest.hy;
			if (!state.b)
			{
				Stream stream = state.hw;
				// Text mode converts LF to CRLF; state.hv carries the last byte across replies so
				// an existing CR before LF is not doubled.
				if (state.a)
				{
					int start = offset;
					for (int index = 0; index < dataLength; index++)
					{
						int position = index + offset;
						if (data[position] == 10 && state.hv != 13)
						{
							// Example: data "a\nb" writes "a", then CR LF, and continues after the
							// LF with "b".
							stream.Write(data, start, position - start);
							stream.WriteByte(13);
							stream.WriteByte(10);
							start = position + 1;
						}

						state.hv = data[position];
					}

					stream.Write(data, start, dataLength + offset - start);
				}
				else
				{
					stream.Write(data, offset, dataLength);
				}

				// A short read marks the transfer as finished so later replies for it are counted
				// but not written.
				if (readRequest.a != dataLength)
				{
					state.b = true;
				}
			}
		}
		catch (Exception ex)
		{
			readRequest.hx = ex;
		}

		return new c_g(readRequest.ia, dataLength);
	}
	/// <summary> Sets the attributes of the file with the specified handle. </summary>
	/// <param name="handle">Handle identifier.</param>
	/// <param name="attributes">Modification times and file attributes.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public void c_e4bac201(c_bo handle, SftpFileAttributes attributes, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_h request = new c_h(packetId, handle.Value, attributes, this.versionReply);
		c_bm.CheckReply(this.SendRequest(request, packetId, null, operation), null);
	}
	/// <summary> Retrieves the attributes of the file with the specified handle. </summary>
	/// <param name="handle">Handle identifier.</param>
	/// <param name="flags">Requested attributes.</param>
	/// <param name="throwOnError">Indicates whether an exception is thrown when the server returns an error; otherwise null is returned.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public SftpFileInfo c_3832bec2(c_bo handle, c_c flags, bool throwOnError, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_i request = new c_i(packetId, handle.Value, flags, this.versionReply.Version);
		c_hg reply = this.SendRequest(request, packetId, null, operation);
		if (reply is c_ba && !throwOnError)
		{
			return null;
		}

		c_bm.CheckReply(reply, typeof(c_d));
		c_d attributesReply = (c_d)reply;
		return new SftpFileInfo(null, null, attributesReply.Attributes);
	}
	/// <summary> Retrieves the checksums of the specified file. </summary>
	/// <param name="path">File name.</param>
	/// <param name="algorithms">Algorithm name.</param>
	/// <param name="offset">Starting position.</param>
	/// <param name="length">Length to be hashed.</param>
	/// <param name="blockSize">Hashing chunk size.</param>
	/// <param name="algorithm">Checksum algorithm used by the server.</param>
	/// <param name="error">Exception describing the error returned by the server. If the method completes successfully, this parameter will contain null.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public byte[][] c_c7f5cea1(string path, string algorithms, long offset, long length, int blockSize, out FileChecksumType algorithm, out SftpException error, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_ca request = new c_ca(packetId, path, algorithms, offset, length, blockSize);
		c_hg reply = this.SendRequest(request, packetId, path, operation);
		c_ba status = reply as c_ba;
		if (status != null)
		{
			algorithm = default(FileChecksumType);
			error = new SftpException(status);
			return null;
		}

		c_bm.CheckReply(reply, request.SftpPacketType);
		c_j checksumReply = (c_j)reply;
		algorithm = checksumReply.Algorithm;
		error = null;
		return checksumReply.Checksum.ToArray();
	}
	/// <summary> Returns the next packet identifier. </summary>

	private uint NextPacketId()
	{
		// Identifiers are kept to 31 bits; a zero result is replaced by 0x80000000 because 0 is
		// what ReadPacket returns for the version reply.
		uint packetId = (uint)(Interlocked.Increment(ref this.lastPacketId) & 0x7fffffff);
		if (packetId == 0)
		{
			packetId = 2147483648u;
		}

		return packetId;
	}
	/// <summary> Retrieves the disk space information of the file system holding the specified path. </summary>
	/// <param name="path">Path on the file system.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public SftpFileSystemInfo c_3f9c9150(string path, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_bq request;
		// The statvfs extension reply is preferred; otherwise the alternative request type is
		// used, and the request itself parses its reply.
		if (this.supportsStatVfs)
		{
			request = new c_cb(packetId, path);
		}
		else
		{
			request = new c_cd(packetId, path);
		}

		c_hg reply = this.SendRequest(request, packetId, path, operation);
		c_bm.CheckReply(reply, request.SftpPacketType);
		return ((c_bn)reply).c_556abf56();
	}
	/// <summary> Creates the specified directory. </summary>
	/// <param name="path">Directory name.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public void c_63bb76e1(string path, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_m request = new c_m(packetId, path, this.versionReply);
		c_bm.CheckReply(this.SendRequest(request, packetId, path, operation), null);
	}
	/// <summary> Opens the specified file. </summary>
	/// <param name="path">File name.</param>
	/// <param name="mode">Opening mode.</param>
	/// <param name="throwIfNotFound">Indicates whether an exception is thrown when the file does not exist; otherwise null is returned.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public c_bo c_e8ccc172(string path, c_bp mode, bool throwIfNotFound, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_o request = new c_o(packetId, path, mode, this.versionReply);
		c_hg reply = this.SendRequest(request, packetId, path, operation);
		c_ba status = reply as c_ba;
		// Only "no such file" is tolerated here; every other error status still throws.
		if (status != null && status.Code == StatusNoSuchFile && !throwIfNotFound)
		{
			return null;
		}

		c_bm.CheckReply(reply, typeof(c_k));
		return new c_bo(((c_k)reply).Handle);
	}
	/// <summary> Opens the specified directory. </summary>
	/// <param name="path">Directory name.</param>
	/// <param name="throwOnError">Indicates whether an exception is thrown when the server returns an error; otherwise null is returned.</param>
	/// <param name="status">Error. If the method completes successfully, this parameter will contain null.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public c_bo c_40bc980c(string path, bool throwOnError, out c_ba status, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_p request = new c_p(packetId, path);
		c_hg reply = this.SendRequest(request, packetId, path, operation);
		status = reply as c_ba;
		if (status != null && !throwOnError)
		{
			return null;
		}

		c_bm.CheckReply(reply, typeof(c_k));
		return new c_bo(((c_k)reply).Handle);
	}
	/// <summary> Reads data from the file with the specified handle, returning null at the end of the file. </summary>
	/// <param name="handle">Handle identifier.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="length">Length to read.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public byte[] c_19bbef13(c_bo handle, long offset, int length, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_r request = new c_r(packetId, handle.Value, offset, length);
		c_hg reply = this.SendRequest(request, packetId, null, operation);
		c_ba status = reply as c_ba;
		if (status != null)
		{
			if (status.Code == StatusEof)
			{
				return null;
			}
		}

		c_bm.CheckReply(reply, typeof(c_g));
		return ((c_g)reply).Data;
	}
	/// <summary> Reads the next items of the directory with the specified handle, returning null at the end of the listing. </summary>
	/// <param name="handle">Handle identifier.</param>
	/// <param name="path">Directory name.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public SftpFileInfo[] c_900f7a55(c_bo handle, string path, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_s request = new c_s(packetId, handle.Value);
		c_hg reply = this.SendRequest(request, packetId, path, operation);
		c_ba status = reply as c_ba;
		if (status != null)
		{
			if (status.Code == StatusEof)
			{
				return null;
			}
		}

		c_bm.CheckReply(reply, typeof(c_n));
		return ((c_n)reply).Items;
	}
	/// <summary> Sends a name request for the specified path and returns the single name replied by the server. </summary>
	/// <param name="path">File name.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public string c_8b84a7e1(string path, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_t request = new c_t(packetId, path);
		c_hg reply = this.SendRequest(request, packetId, path, operation);
		c_bm.CheckReply(reply, typeof(c_n));
		SftpFileInfo[] items = ((c_n)reply).Items;
		// A name reply with zero or several entries is rejected rather than picking one.
		if (items.Length != 1)
		{
			throw new SftpException("A name reply with a single item was expected.", SftpExceptionStatus.InvalidResponse);
		}

		return items[0].FullName;
	}
	/// <summary> Resolves the specified path to its full name on the server. </summary>
	/// <param name="path">File name.</param>
	/// <param name="throwOnFailure">Indicates whether an exception is thrown when the server returns a general failure; otherwise null is returned.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public string c_eb43603(string path, bool throwOnFailure, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_u request = new c_u(packetId, path);
		c_hg reply = this.SendRequest(request, packetId, null, operation);
		c_ba status = reply as c_ba;
		if (status != null)
		{
			// "No such file" always yields null; a general failure yields null only when
			// throwOnFailure is false.
			if (status.Code == StatusNoSuchFile || (!throwOnFailure && status.Code == StatusFailure))
			{
				return null;
			}
		}

		c_bm.CheckReply(reply, typeof(c_n));
		SftpFileInfo[] items = ((c_n)reply).Items;
		if (items.Length != 1)
		{
			throw new SftpException("A name reply with a single item was expected.", SftpExceptionStatus.InvalidResponse);
		}

		return items[0].FullName;
	}
	/// <summary> Receives data until the buffer holds at least the specified number of bytes. </summary>
	/// <param name="count">Number of bytes required in the buffer.</param>

	private void FillBuffer(int count)
	{
		// The buffer grows by doubling, so 32768 becoming 100000 gives 131072; buffered bytes are
		// kept.
		if (count > this.buffer.Length)
		{
			int size = this.buffer.Length;
			while (size < count)
			{
				size *= 2;
			}

			byte[] newBuffer = new byte[size];
			Array.Copy(this.buffer, 0, newBuffer, 0, this.bufferedBytes);
			this.buffer = newBuffer;
		}

		while (this.bufferedBytes < count)
		{
			int received;
			if (this.channel != null)
			{
				received = this.channel.c_210d955d(this.buffer, this.bufferedBytes, this.buffer.Length - this.bufferedBytes);
			}
			else
			{
				received = this.socket.Receive(this.buffer, this.bufferedBytes, this.buffer.Length - this.bufferedBytes, SocketFlags.None);
			}

			// Zero bytes received means the peer closed the stream, so waiting further would hang.
			if (received == 0)
			{
				throw new SftpException("The server has closed the connection.", SftpExceptionStatus.ConnectionClosed);
			}

			this.lastResponse = Environment.TickCount;
			this.bufferedBytes += received;
		}
	}
	/// <summary> Reads the next packet from the server and returns its packet identifier. </summary>
	/// <param name="reply">The packet read from the server.</param>
	/// <param name="path">Path the awaited request refers to.</param>

	private uint ReadPacket(out c_hg reply, string path)
	{
		uint length;
		int packetLength;
		while (true)
		{
			this.FillBuffer(4);
			length = c_bm.c_439eebce(this.buffer, 0);
			// Valid lengths cover at least a type byte and packet id (5) and keep the whole packet
			// within 2 MiB including the 4-byte prefix.
			if (length >= 5 && length <= 0x200000 - 4)
			{
				packetLength = (int)length + 4;
				break;
			}

			// Before the version reply, garbage such as a server banner is dropped and the read
			// retried; after it, a bad length is fatal.
			if (this.versionReply != null)
			{
				throw new SftpException(string.Format("Message with invalid length {0} was received.", length), SftpExceptionStatus.InvalidResponse);
			}

			this.client.c_aaa2aaab(TraceEventType.Information, 0, "Received invalid SFTP data, ignoring {0} bytes.", new object[]{this.bufferedBytes});
			this.bufferedBytes = 0;
		}

		this.FillBuffer(packetLength);
		try
		{
			byte type = this.buffer[4];
			// Type 2 is the version reply, which has no packet identifier, so 0 is returned as its
			// id.
			if (type == 2)
			{
				reply = new c_bc(this.buffer, 4, packetLength - 4, this.encoding);
				return 0;
			}
			else
			{
				uint packetId = c_bm.c_439eebce(this.buffer, 5);
				c_bl pending;
				c_bg readRequest;
				lock (this.pendingRequests)
				{
					// A reply for an unknown id, or for a request that already holds a reply, is
					// treated as a protocol error.
					if (!this.pendingRequests.TryGetValue(packetId, out pending) || pending.b != null)
					{
						throw new SftpException("Reply for an unknown request was received.", SftpExceptionStatus.InvalidResponse);
					}

					// Only data replies to streamed reads are routed to ProcessDataReply; other
					// data replies keep their bytes in the packet.
					if (type == 103)
					{
						readRequest = pending.a;
					}
					else
					{
						readRequest = null;
					}
				}

				switch (type)
				{
					case 101:
						reply = new c_ba(this.buffer, 4, packetLength - 4, this.encoding);
						break;
					case 102:
						reply = new c_k(this.buffer, 4, packetLength - 4, this.encoding);
						break;
					case 103:
						if (readRequest != null)
						{
							reply = this.ProcessDataReply(readRequest, this.buffer, 4, packetLength - 4);
						}
						else
						{
							reply = new c_g(this.buffer, 4, packetLength - 4, this.encoding);
						}

						break;
					case 104:
						reply = new c_n(this.client, path, this.buffer, 4, packetLength - 4, this.encoding, this.versionReply.Version, this.isWsFtp);
						break;
					case 105:
						reply = new c_d(this.buffer, 4, packetLength - 4, this.encoding, this.versionReply.Version);
						break;
					default:
						if (type != 201)
						{
							throw new SftpException(string.Format("Unsupported reply {0} was received.", type), SftpExceptionStatus.InvalidResponse);
						}
						else if (!(pending.ik is c_bq))
						{
							throw new SftpException("Unexpected reply {0} was received.", SftpExceptionStatus.InvalidResponse);
						}

						reply = ((c_bq)pending.ik).c_fc6d76e2(this.buffer, 4, packetLength - 4, this.encoding);
						break;
				}

				return packetId;
			}
		}
		finally
		{
			// Runs even when parsing throws, so a bad packet is still removed from the buffer and
			// the next read starts at a packet boundary.
			this.bufferedBytes -= packetLength;
			Array.Copy(this.buffer, packetLength, this.buffer, 0, this.bufferedBytes);
		}
	}
	/// <summary> Waits for the reply to the request with the specified packet identifier. </summary>
	/// <param name="packetId">Packet identifier.</param>
	/// <param name="noBlock">Specifies whether this operation should return null when no data is available.</param>
	/// <param name="path">Path the request refers to.</param>

	private c_hg WaitForReply(uint packetId, bool noBlock, string path)
	{
		int startTime = Environment.TickCount;
		while (true)
		{
			// Only one thread reads from the connection at a time; replies read for other requests
			// are parked in pendingRequests for their owners.
			lock (this.receiveLock)
			{
				lock (this.pendingRequests)
				{
					// Another thread may already have received and stored this reply while this
					// one was waiting for the lock.
					c_hg stored = this.pendingRequests[packetId].b;
					if (stored != null)
					{
						this.pendingRequests.Remove(packetId);
						return stored;
					}
				}

				// Non-blocking mode returns only when nothing is buffered and the connection has
				// no readable data; otherwise a packet is read.
				if (noBlock && this.bufferedBytes == 0)
				{
					bool readable;
					if (this.channel != null)
					{
						readable = this.channel.Inner.Poll(0, SocketSelectMode.SelectRead);
					}
					else
					{
						readable = this.socket.Poll(0, SocketSelectMode.SelectRead);
					}

					if (!readable)
					{
						return null;
					}
				}

				c_hg reply;
				uint receivedId = this.ReadPacket(out reply, path);
				lock (this.pendingRequests)
				{
					if (receivedId == packetId)
					{
						this.pendingRequests.Remove(packetId);
						return reply;
					}
					else
					{
						c_bl pending;
						if (!this.pendingRequests.TryGetValue(receivedId, out pending) || pending.b != null)
						{
							throw new SftpException("Reply for an unknown request was received.", SftpExceptionStatus.InvalidResponse);
						}

						// Parks the reply on its own pending entry so the owning thread finds it
						// on its next loop.
						pending.b = reply;
					}
				}
			}

			if (!noBlock)
			{
				// The timeout is checked only between packets; a single blocking read is not
				// interrupted by it.
				if (Environment.TickCount - startTime <= this.timeout)
				{
					continue;
				}

				throw new SftpException("Timeout exceeded.", SftpExceptionStatus.InvalidResponse);
			}

			break;
		}

		return null;
	}
	/// <summary> Sends a removal request for the specified path and checks the status reply. </summary>
	/// <param name="path">Path to remove.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public void c_d0dbaf(string path, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_v request = new c_v(packetId, path);
		c_bm.CheckReply(this.SendRequest(request, packetId, path, operation), null);
	}
	/// <summary> Renames the specified file. </summary>
	/// <param name="oldPath">Old name of the existing file.</param>
	/// <param name="newPath">New name of the existing file.</param>
	/// <param name="preferPosixRename">Indicates whether the posix-rename@openssh.com extension is used when the server supports it.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public void c_8cae5033(string oldPath, string newPath, bool preferPosixRename, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_hg request;
		// Posix rename is used only when both requested by the caller and advertised by the
		// server.
		if (preferPosixRename && this.supportsPosixRename)
		{
			request = new c_q(packetId, oldPath, newPath);
		}
		else
		{
			request = new c_w(packetId, oldPath, newPath);
		}

		c_bm.CheckReply(this.SendRequest(request, packetId, null, operation), null);
	}
	/// <summary> Sends a removal request for the specified path and checks the status reply. </summary>
	/// <param name="path">Path to remove.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public void c_63797888(string path, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_x request = new c_x(packetId, path);
		c_bm.CheckReply(this.SendRequest(request, packetId, path, operation), null);
	}
	/// <summary> Registers the request as pending and sends it. </summary>
	/// <param name="request">Request to send.</param>
	/// <param name="packetId">Packet identifier.</param>
	/// <param name="readRequest">Read request whose data is written to a stream, or null.</param>
	/// <param name="operation">Asynchronous operation.</param>

	private void QueueRequest(c_hg request, uint packetId, c_bg readRequest, AsyncOperation operation)
	{
		lock (this.pendingRequests)
		{
			// Add throws on a duplicate packet identifier, so ids must not be reused while a
			// request is pending.
			this.pendingRequests.Add(packetId, new c_bl(request, readRequest));
		}

		try
		{
			this.SendPacket(request, operation);
		}
		catch
		{
			// A failed send removes the pending entry so no reply is awaited for a request the
			// server never got.
			lock (this.pendingRequests)
			{
				this.pendingRequests.Remove(packetId);
				throw;
			}
		}
	}
	/// <summary> Writes the packet with its length prefix to the server. </summary>
	/// <param name="packet">Packet to send.</param>
	/// <param name="operation">Asynchronous operation.</param>

	private void SendPacket(c_hg packet, AsyncOperation operation)
	{
		lock (this.sendLock)
		{
			this.packetStream.SetLength(0);
			// Four placeholder bytes reserve room for the length prefix, which is known only after
			// the packet is written.
			this.packetStream.WriteByte(0);
			this.packetStream.WriteByte(0);
			this.packetStream.WriteByte(0);
			this.packetStream.WriteByte(0);
			packet.c_759a07c9(this.packetStream);
			byte[] data = this.packetStream.GetBuffer();
			// The prefix excludes itself; a 13-byte body is sent as 00 00 00 0D followed by the
			// body.
			int length = (int)(this.packetStream.Length - 4L);
			data[0] = (byte)((length >> 24) & 0xff);
			data[1] = (byte)((length >> 16) & 0xff);
			data[2] = (byte)((length >> 8) & 0xff);
			data[3] = (byte)(length & 0xff);
			if (this.channel != null)
			{
				this.channel.c_31c59141(data, 0, length + 4);
			}
			else
			{
				this.socket.Send(data, 0, length + 4, SocketFlags.None);
			}

			this.packetStream.SetLength(0);
		}

		// Runs after the lock is released, so the notification does not hold up other senders.
		this.client.c_8156d3fe(packet, operation);
	}
	/// <summary> Sets the attributes of the specified file. </summary>
	/// <param name="path">File name.</param>
	/// <param name="attributes">File attributes.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public void c_887647cf(string path, SftpFileAttributes attributes, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_y request = new c_y(packetId, path, attributes, this.versionReply);
		c_bm.CheckReply(this.SendRequest(request, packetId, path, operation), null);
	}
	/// <summary> Sends a request resolving the current directory without waiting for its reply and returns its packet identifier. </summary>

	public uint c_f4e0ec74()
	{
		uint packetId = this.NextPacketId();
		c_u request = new c_u(packetId, ".");
		this.QueueRequest(request, packetId, null, null);
		return packetId;
	}
	/// <summary> Sends a read request without waiting for its reply. </summary>
	/// <param name="handle">Handle identifier.</param>
	/// <param name="offset">Offset.</param>
	/// <param name="length">Length to read.</param>
	/// <param name="readRequest">Read request whose data is written to a stream.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public void c_d932fa65(c_bo handle, long offset, int length, c_bg readRequest, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		readRequest.ia = packetId;
		c_r request = new c_r(packetId, handle.Value, offset, length);
		this.QueueRequest(request, packetId, readRequest, operation);
	}
	/// <summary> Sends a write request without waiting for its reply and returns its packet identifier. </summary>
	/// <param name="handle">Handle identifier.</param>
	/// <param name="offset">Starting position.</param>
	/// <param name="data">Data buffer.</param>
	/// <param name="dataOffset">Offset in the data buffer.</param>
	/// <param name="count">Number of bytes to be written.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public uint c_7bc4fd1e(c_bo handle, long offset, byte[] data, int dataOffset, int count, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_bd request = new c_bd(packetId, handle.Value, offset, data, dataOffset, count);
		this.QueueRequest(request, packetId, null, operation);
		return packetId;
	}
	/// <summary> Retrieves the attributes of the specified file. </summary>
	/// <param name="path">File name.</param>
	/// <param name="resolveLinks">Link resolution mode passed to the request.</param>
	/// <param name="throwIfNotFound">Indicates whether an exception is thrown when the file does not exist; otherwise null is returned.</param>
	/// <param name="throwIfDenied">Indicates whether an exception is thrown when the permission is denied; otherwise null is returned.</param>
	/// <param name="flags">Requested attributes.</param>
	/// <param name="status">Error.</param>
	/// <param name="serverOs">Server operating system.</param>
	/// <param name="originalName">Original name identifying the item, or null if the specified filename will be used.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public SftpFileInfo c_d01cef12(string path, bool resolveLinks, bool throwIfNotFound, bool throwIfDenied, c_c flags, out c_ba status, RemoteServerOs serverOs, string originalName, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_z request = new c_z(packetId, path, resolveLinks, flags, this.versionReply.Version);
		c_hg reply = this.SendRequest(request, packetId, path, operation);
		status = reply as c_ba;
		if (status != null)
		{
			// Missing files, missing paths, denied access, and failures whose message contains
			// "not found" may each yield null instead of an exception.
			if (status.Code == StatusNoSuchFile && !throwIfNotFound)
			{
				return null;
			}

			if (status.Code == StatusNoSuchPath && !throwIfNotFound)
			{
				return null;
			}

			if (status.Code == StatusPermissionDenied && !throwIfDenied)
			{
				return null;
			}

			if (status.Code == StatusFailure && !throwIfNotFound && status.Message.IndexOf("not found", StringComparison.Ordinal) != -1)
			{
				return null;
			}
		}

		c_bm.CheckReply(reply, typeof(c_d));
		c_d attributesReply = (c_d)reply;
		return new SftpFileInfo(this.client, originalName ?? path, attributesReply.Attributes);
	}
	/// <summary> Checks that the reply has the expected type, throwing for error replies. </summary>
	/// <param name="reply">Received reply.</param>
	/// <param name="expectedType">Expected reply type, or null when a successful status reply is expected.</param>

	private static void CheckReply(c_hg reply, Type expectedType)
	{
		// An exact type match passes; subclasses of the expected type do not.
		if (reply.GetType() == expectedType)
		{
			return;
		}

		c_ba status = reply as c_ba;
		if (status == null)
		{
			throw new SftpException(string.Format("Unexpected reply {0} was received.", reply.GetType().Name), SftpExceptionStatus.InvalidResponse);
		}

		// A non-zero status always throws with the server's error; an OK status is accepted only
		// when no other reply type was expected.
		if (status.Code != StatusOk)
		{
			throw new SftpException(status);
		}
		else if (expectedType != null)
		{
			throw new SftpException(string.Format("Unexpected reply {0} was received.", reply.GetType().Name), SftpExceptionStatus.InvalidResponse);
		}
	}
	/// <summary> Reads a big-endian unsigned 32-bit integer. </summary>
	/// <param name="data">Byte array.</param>
	/// <param name="offset">Offset.</param>

	public static uint c_439eebce(byte[] data, int offset)
	{
		// Example: bytes 00 00 01 02 read as 258.
		return ((uint)data[offset] << 24) + ((uint)data[offset + 1] << 16) + ((uint)data[offset + 2] << 8) + data[offset + 3];
	}
	/// <summary> Checks without blocking whether the reply to the specified request has arrived. </summary>
	/// <param name="packetId">Packet identifier.</param>

	public bool c_3779eba8(uint packetId)
	{
		c_hg reply = this.WaitForReply(packetId, true, null);
		if (reply == null)
		{
			return false;
		}

		this.client.c_e9684c06(16, reply, null);
		return true;
	}
	/// <summary> Writes data to the file with the specified handle. </summary>
	/// <param name="handle">Handle identifier.</param>
	/// <param name="offset">Starting position.</param>
	/// <param name="data">Data buffer.</param>
	/// <param name="dataOffset">Offset in the data buffer.</param>
	/// <param name="count">Number of bytes to be written.</param>
	/// <param name="operation">Asynchronous operation.</param>

	public void c_759a07c9(c_bo handle, long offset, byte[] data, int dataOffset, int count, AsyncOperation operation)
	{
		uint packetId = this.NextPacketId();
		c_bd request = new c_bd(packetId, handle.Value, offset, data, dataOffset, count);
		c_bm.CheckReply(this.SendRequest(request, packetId, null, operation), null);
	}
	/// <summary> Sets the encoding used to transfer strings. The value is ignored for WS_FTP servers. </summary>
	/// <value>Encoding that defines the character encoding scheme used to transfer filenames.</value>

	public Encoding Encoding
	{
		set
		{
			// WS_FTP keeps UTF-8 chosen at construction; any other encoding is ignored.
			if (this.isWsFtp)
			{
				return;
			}

			this.encoding = value;
			this.packetStream.Encoding = value;
		}
	}
	/// <summary> Gets a tick count of when the last data was received from server. </summary>
	/// <value>Number of milliseconds.</value>

	public int LastResponse
	{
		get
		{
			return this.lastResponse;
		}
	}
	/// <summary> Sets the number of milliseconds that the client should wait for a reply from the server before timing out. </summary>
	/// <value>Number of milliseconds. The default is 60000 (60 seconds).</value>

	public int Timeout
	{
		set
		{
			this.timeout = value;
		}
	}
	/// <summary> Gets the SFTP protocol version the client and the server have agreed. </summary>
	/// <value>Value representing the version.</value>

	public int Version
	{
		get
		{
			// Valid only after the handshake; before it versionReply is null.
			return this.versionReply.Version;
		}
	}
}
