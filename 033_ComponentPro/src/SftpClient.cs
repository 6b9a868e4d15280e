/*
 * Runs the client side of an SFTP conversation over either an SSH session channel or a bare
 * socket. Every request is framed with a 4-byte big-endian length and tagged with a request id.
 * Initialize must run before anything else: it exchanges the init and version packets, then picks
 * the text encoding and guesses the server OS, and most packet builders later read the stored
 * _version. Other requests take an id from NextRequestId, register it in _pending through
 * PostRequest, and are written under _sendLock. Replies are read under _receiveLock in
 * WaitForResponse, which parks replies meant for other ids in _pending, so pipelined Begin/End
 * reads and writes and keep-alives can share one stream. CheckResponse turns status replies into
 * SftpException unless a method chooses to return null.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;

internal class SftpProtocolClient
{
	private SshSessionChannel _channel;

	/// <summary>
	/// When true, symlink packets are built with target and link in swapped order; OpenSSH and
	/// mod_sftp servers, or an advertised posix-rename extension, force it on.
	/// </summary>
	private bool _revertSymlinkArguments;

	private Encoding _encoding;

	/// <summary>
	/// Environment.TickCount when bytes were last received (or when the client was built), exposed
	/// through LastActivity.
	/// </summary>
	private int _lastActivity;

	private int _requestedVersion;

	private bool _posixRenameSupported;

	/// <summary>
	/// Number of valid bytes at the start of _buffer; bytes past the current frame belong to the
	/// next packet and must be kept.
	/// </summary>
	private int _bufferedCount;

	/// <summary>
	/// Shared counter behind NextRequestId, incremented atomically so concurrent callers never get
	/// the same id before wrap-around.
	/// </summary>
	private int _lastRequestId;

	private readonly SftpPacketWriter _writer;

	private SftpServerBrand _serverBrand;

	private readonly Sftp _owner;

	private ISocket _socket;

	private SftpVersionPacket _version;

	/// <summary>
	/// Set only for WS_FTP servers; it pins UTF-8 so the Encoding setter is ignored, and it is
	/// passed to name packets.
	/// </summary>
	private bool _fixedEncoding;

	/// <summary>
	/// Receive buffer; FillBuffer doubles it when a frame is larger, up to the 2 MiB frame cap
	/// checked in ReceivePacket.
	/// </summary>
	private byte[] _buffer = new byte[32768];

	/// <summary>
	/// Maps request id to one of three things: this (an ordinary request awaiting its reply), an
	/// SftpReadRequest (a read whose data is streamed), or an SftpPacket (a reply already received
	/// and waiting to be collected).
	/// </summary>
	private readonly Hashtable _pending = new Hashtable();

	private readonly object _receiveLock = new object();

	private readonly object _sendLock = new object();

	/// <summary>
	/// Milliseconds WaitForResponse may spend receiving other requests' replies before it gives up.
	/// </summary>
	private int _timeout = 60000;

	public SftpProtocolClient(Sftp sftp, Encoding encoding, SftpServerBrand serverBrand)
	{
		_revertSymlinkArguments = sftp.Config.RevertSymlinkArguments;
		// Server-brand quirks override the configured symlink order and the caller's encoding
		// before the encoding is stored and handed to the writer.
		switch (serverBrand)
		{
		case SftpServerBrand.OpenSsh:
		case SftpServerBrand.ModSftp:
			_revertSymlinkArguments = true;
			break;
		case SftpServerBrand.WsFtp:
			_fixedEncoding = true;
			encoding = Encoding.UTF8;
			break;
		case SftpServerBrand.JScape:
			encoding = Encoding.UTF8;
			break;
		}
		_owner = sftp;
		_encoding = encoding;
		_writer = new SftpPacketWriter(encoding);
		// SFTP version 4 is requested only when enabled in config; otherwise 3.
		_requestedVersion = ((!sftp.Config.EnableSftp4) ? 3 : 4);
		_serverBrand = serverBrand;
		_lastActivity = Environment.TickCount;
	}

	/// <summary>
	/// ignoreErrors swallows only failures while sending or receiving; a status reply with a
	/// non-zero code still throws from CheckResponse.
	/// </summary>
	public void CloseHandle(SftpHandle handle, bool ignoreErrors, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpClosePacket request = new SftpClosePacket(requestId, handle.Value);
		SftpPacket response;
		try
		{
			response = SendRequest(request, requestId, null, operation);
		}
		catch
		{
			if (!ignoreErrors)
			{
				throw;
			}
			return;
		}
		CheckResponse(response, null);
	}

	public RemoteServerOs Initialize(ISocket socket, AsyncOperation operation)
	{
		_socket = socket;
		return Initialize(RemoteServerOs.Unknown, operation);
	}

	/// <summary>
	/// Sends init directly rather than through PostRequest, because nothing can be pending yet and
	/// the version reply carries no request id.
	/// </summary>
	private RemoteServerOs Initialize(RemoteServerOs defaultOs, AsyncOperation operation)
	{
		SftpInitPacket init = new SftpInitPacket(_requestedVersion);
		WritePacket(init, operation);
		// _version is still null here, so ReceivePacket discards malformed leading data instead of
		// failing.
		ReceivePacket(out var response, null);
		_owner.OnResponseReceived(init.PacketType, response, operation);
		CheckResponse(response, typeof(SftpVersionPacket));
		_version = (SftpVersionPacket)response;
		_version.ServerBrand = _serverBrand;
		// Version 4 and above use UTF-8 for names; for version 3 a charset extension may name
		// another encoding, and an unknown name leaves the current one.
		if (_version.Version > 3)
		{
			_encoding = Encoding.UTF8;
		}
		else
		{
			string charset = _version.GetExtension("charset@sftp.ws");
			if (charset != null)
			{
				try
				{
					_encoding = EncodingHelper.GetEncoding(charset);
				}
				catch
				{
				}
			}
		}
		// The writer keeps its own encoding and must be updated, or outgoing paths would use the
		// old one.
		_writer.Encoding = _encoding;
		string platform = "";
		string newline = _version.GetExtension("newline") ?? _version.GetExtension("newline@sftp.ws");
		RemoteServerOs os;
		// Newline extension "\r\n" maps to Windows and "\n" to Unix; any other value yields
		// Unknown, and a missing extension keeps the caller's defaultOs.
		switch (newline)
		{
		case null:
			os = defaultOs;
			break;
		case "\r\n":
			os = RemoteServerOs.Windows;
			break;
		case "\n":
			os = RemoteServerOs.Unix;
			break;
		default:
			os = RemoteServerOs.Unknown;
			platform = " on an unknown platform";
			break;
		}
		// A posix-rename extension with value "1" overrides the newline guess: Unix, POSIX rename
		// enabled and swapped symlink arguments.
		if (_version.GetExtension("posix-rename@openssh.com") == "1")
		{
			os = RemoteServerOs.Unix;
			_posixRenameSupported = true;
			_revertSymlinkArguments = true;
			platform = " - Unix-like Platform";
		}
		else if (os == RemoteServerOs.Unix)
		{
			platform = " - Unix-like Platform";
		}
		else if (os == RemoteServerOs.Windows)
		{
			platform = " - Windows-like Platform";
		}
		_owner.Log(TraceEventType.Information, LogCategory.General, "Server with SFTP v{0}{1}.", _version.Version, platform);
		return os;
	}

	public RemoteServerOs Initialize(SshSessionChannel channel, RemoteServerOs defaultOs, AsyncOperation operation)
	{
		_channel = channel;
		return Initialize(defaultOs, operation);
	}

	public void CreateSymlink(string targetPath, string linkPath, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpSymlinkPacket request = new SftpSymlinkPacket(requestId, targetPath, linkPath, _revertSymlinkArguments);
		SftpPacket response = SendRequest(request, requestId, null, operation);
		CheckResponse(response, null);
	}

	/// <summary>
	/// Completes a read started by BeginRead; the data was already written to the target stream by
	/// ProcessDataPacket, so only its length comes back, or null for status code 1 (end of file in
	/// SFTP).
	/// </summary>
	public int? EndRead(uint requestId, AsyncOperation operation)
	{
		SftpPacket response = WaitForResponse(requestId, poll: false, null);
		_owner.OnResponseReceived(5, response, operation);
		if (response is SftpStatusPacket && ((SftpStatusPacket)response).Code == 1)
		{
			return null;
		}
		CheckResponse(response, typeof(SftpDataPacket));
		SftpDataPacket data = (SftpDataPacket)response;
		return data.Length;
	}

	public void EndWrite(uint requestId, AsyncOperation operation)
	{
		SftpPacket response = WaitForResponse(requestId, poll: false, null);
		_owner.OnResponseReceived(6, response, operation);
		CheckResponse(response, null);
	}

	/// <summary>
	/// Registers and sends the request, then blocks until its own reply arrives; path is passed
	/// through so name replies can build file infos relative to it.
	/// </summary>
	private SftpPacket SendRequest(SftpPacket request, uint requestId, string path, AsyncOperation operation)
	{
		PostRequest(request, requestId, null, operation);
		SftpPacket response = WaitForResponse(requestId, poll: false, path);
		_owner.OnResponseReceived(request.PacketType, response, operation);
		return response;
	}

	/// <summary>
	/// offset points at the packet type byte, so 5 bytes (type and request id) are skipped, then
	/// the 4-byte data length; 9 is the smallest valid size.
	/// </summary>
	private SftpPacket ProcessDataPacket(SftpReadRequest readRequest, byte[] data, int offset, int count)
	{
		if (count < 9)
		{
			throw new InvalidOperationException("Not enough data.");
		}
		offset += 5;
		count -= 5;
		int length = (int)ReadUInt32(data, offset);
		offset += 4;
		count -= 4;
		// Caps a single data payload at 64 KiB; a negative value means the 32-bit length had its
		// top bit set.
		if (length > 65536 || length < 0)
		{
			throw new InvalidOperationException("Data too long.");
		}
		if (length > count)
		{
			throw new InvalidOperationException("Not enough data.");
		}
		try
		{
			SftpReadTarget target = readRequest.Target;
			if (!target.Completed)
			{
				Stream stream = target.Stream;
				// Each bare LF becomes CRLF. LastByte carries over between packets, so a CR ending
				// one reply and an LF starting the next are not doubled. Example: "a\nb" with
				// LastByte 0 writes "a", CR, LF, then "b".
				if (target.ConvertNewLines)
				{
					int start = offset;
					for (int i = 0; i < length; i++)
					{
						int position = i + offset;
						if (data[position] == 10 && target.LastByte != 13)
						{
							stream.Write(data, start, position - start);
							stream.WriteByte(13);
							stream.WriteByte(10);
							start = position + 1;
						}
						target.LastByte = data[position];
					}
					stream.Write(data, start, length + offset - start);
				}
				else
				{
					stream.Write(data, offset, length);
				}
				// A reply shorter than requested marks the target completed, so data from later
				// replies for it is dropped.
				if (readRequest.Length != length)
				{
					target.Completed = true;
				}
			}
		}
		catch (Exception error)
		{
			// Stream errors are stored on the request rather than thrown, so the receive loop
			// still consumes the frame and stays aligned.
			readRequest.Error = error;
		}
		// The returned packet carries only the length, since the bytes have already gone to the
		// stream.
		return new SftpDataPacket(readRequest.RequestId, length);
	}

	public void SetHandleAttributes(SftpHandle handle, SftpFileAttributes attributes, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpFSetStatPacket request = new SftpFSetStatPacket(requestId, handle.Value, attributes, _version);
		SftpPacket response = SendRequest(request, requestId, null, operation);
		CheckResponse(response, null);
	}

	public SftpFileInfo GetHandleAttributes(SftpHandle handle, SftpAttributeFlags flags, bool throwOnError, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpFStatPacket request = new SftpFStatPacket(requestId, handle.Value, flags, _version.Version);
		SftpPacket response = SendRequest(request, requestId, null, operation);
		// With throwOnError false any status reply, even code 0, yields null.
		if (response is SftpStatusPacket && !throwOnError)
		{
			return null;
		}
		CheckResponse(response, typeof(SftpAttrsPacket));
		// The returned info has no owner or path, only the attributes.
		return new SftpFileInfo((Sftp)null, (string)null, ((SftpAttrsPacket)response).Attributes);
	}

	private uint NextRequestId()
	{
		// The counter is masked to 31 bits and zero is replaced by 0x80000000, so no request gets
		// id 0, the id ReceivePacket gives version replies. Example: the increment reaching
		// 0x80000000 masks to 0 and becomes 0x80000000.
		uint requestId = (uint)(Interlocked.Increment(ref _lastRequestId) & 0x7FFFFFFF);
		if (requestId == 0)
		{
			requestId = 0x80000000u;
		}
		return requestId;
	}

	public void CreateDirectory(string path, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpMkdirPacket request = new SftpMkdirPacket(requestId, path, _version);
		SftpPacket response = SendRequest(request, requestId, path, operation);
		CheckResponse(response, null);
	}

	public SftpHandle OpenFile(string path, SftpOpenFlags mode, bool throwOnError, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpOpenPacket request = new SftpOpenPacket(requestId, path, mode, _version);
		SftpPacket response = SendRequest(request, requestId, path, operation);
		// Only status code 2 (no such file in SFTP) is turned into null; other statuses still
		// throw.
		if (response is SftpStatusPacket && ((SftpStatusPacket)response).Code == 2 && !throwOnError)
		{
			return null;
		}
		CheckResponse(response, typeof(SftpHandlePacket));
		SftpHandlePacket handlePacket = (SftpHandlePacket)response;
		return new SftpHandle(handlePacket.Handle);
	}

	public SftpHandle OpenDirectory(string path, bool throwOnError, out SftpStatusPacket status, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpOpenDirPacket request = new SftpOpenDirPacket(requestId, path);
		SftpPacket response = SendRequest(request, requestId, path, operation);
		// Any status reply is handed to the caller through status, and becomes null when
		// throwOnError is false.
		status = response as SftpStatusPacket;
		if (status != null && !throwOnError)
		{
			return null;
		}
		CheckResponse(response, typeof(SftpHandlePacket));
		SftpHandlePacket handlePacket = (SftpHandlePacket)response;
		return new SftpHandle(handlePacket.Handle);
	}

	public byte[] Read(SftpHandle handle, long offset, int count, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpReadPacket request = new SftpReadPacket(requestId, handle.Value, offset, count);
		SftpPacket response = SendRequest(request, requestId, null, operation);
		// Status code 1 (end of file) yields null; data from an unregistered read is kept in the
		// packet instead of streamed.
		if (response is SftpStatusPacket && ((SftpStatusPacket)response).Code == 1)
		{
			return null;
		}
		CheckResponse(response, typeof(SftpDataPacket));
		SftpDataPacket data = (SftpDataPacket)response;
		return data.Data;
	}

	public SftpFileInfo[] ReadDirectory(SftpHandle handle, string path, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpReadDirPacket request = new SftpReadDirPacket(requestId, handle.Value);
		SftpPacket response = SendRequest(request, requestId, path, operation);
		// End of file ends a directory listing: the caller keeps calling until null.
		if (response is SftpStatusPacket && ((SftpStatusPacket)response).Code == 1)
		{
			return null;
		}
		CheckResponse(response, typeof(SftpNamePacket));
		SftpNamePacket names = (SftpNamePacket)response;
		return names.Files;
	}

	public string ReadLink(string path, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpReadLinkPacket request = new SftpReadLinkPacket(requestId, path);
		SftpPacket response = SendRequest(request, requestId, path, operation);
		CheckResponse(response, typeof(SftpNamePacket));
		SftpNamePacket names = (SftpNamePacket)response;
		SftpFileInfo[] files = names.Files;
		// A link must resolve to exactly one name; zero or several entries are treated as a bad
		// reply.
		if (files.Length != 1)
		{
			throw new SftpException("A name reply with a single item was expected.", SftpExceptionStatus.InvalidResponse);
		}
		return files[0].FullName;
	}

	public string GetRealPath(string path, bool throwOnFailure, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpRealPathPacket request = new SftpRealPathPacket(requestId, path);
		SftpPacket response = SendRequest(request, requestId, null, operation);
		// Code 2 always yields null; code 4 (generic failure) yields null only when throwOnFailure
		// is false.
		if (response is SftpStatusPacket status && (status.Code == 2 || (!throwOnFailure && status.Code == 4)))
		{
			return null;
		}
		CheckResponse(response, typeof(SftpNamePacket));
		SftpNamePacket names = (SftpNamePacket)response;
		SftpFileInfo[] files = names.Files;
		if (files.Length != 1)
		{
			throw new SftpException("A name reply with a single item was expected.", SftpExceptionStatus.InvalidResponse);
		}
		return files[0].FullName;
	}

	private void FillBuffer(int required)
	{
		// The buffer size doubles until it fits, keeping buffered bytes. Example: 32768 with 70000
		// required grows to 65536, then 131072.
		if (required > _buffer.Length)
		{
			int size = _buffer.Length;
			while (size < required)
			{
				size *= 2;
			}
			byte[] destinationArray = new byte[size];
			Array.Copy(_buffer, 0, destinationArray, 0, _bufferedCount);
			_buffer = destinationArray;
		}
		while (_bufferedCount < required)
		{
			// A receive may return more than required; the extra bytes stay after the frame for
			// the next call.
			int received = ((_channel == null) ? _socket.Receive(_buffer, _bufferedCount, _buffer.Length - _bufferedCount, SocketFlags.None) : _channel.Receive(_buffer, _bufferedCount, _buffer.Length - _bufferedCount));
			// A zero-byte receive means the peer closed the stream.
			if (received == 0)
			{
				throw new SftpException("The server has closed the connection.", SftpExceptionStatus.ConnectionClosed);
			}
			_lastActivity = Environment.TickCount;
			_bufferedCount += received;
		}
	}

	private uint ReceivePacket(out SftpPacket packet, string path)
	{
		uint packetLength;
		int length;
		while (true)
		{
			FillBuffer(4);
			packetLength = ReadUInt32(_buffer, 0);
			// The length field excludes itself; the body needs at least a type byte plus 4 bytes,
			// and the whole frame may be at most 2 MiB.
			if (packetLength >= 5)
			{
				length = (int)packetLength + 4;
				// Also catches overflow: a length of 0xFFFFFFFF casts to -1, giving 3, which fails
				// length > 4.
				if (length > 4 && length <= 2097152)
				{
					break;
				}
			}
			// Before version negotiation, bad data (text from the server) is thrown away and
			// reading starts over; afterwards it is a protocol error.
			if (_version != null)
			{
				throw new SftpException($"Message with invalid length {packetLength} was received.", SftpExceptionStatus.InvalidResponse);
			}
			_owner.Log(TraceEventType.Information, LogCategory.General, "Received invalid SFTP data, ignoring {0} bytes.", _bufferedCount);
			_bufferedCount = 0;
		}
		FillBuffer(length);
		byte type = _buffer[4];
		uint requestId;
		// Version replies carry the protocol version where other replies carry a request id, so
		// they are given id 0.
		if (type == 2)
		{
			requestId = 0u;
		}
		else
		{
			requestId = ReadUInt32(_buffer, 5);
		}
		try
		{
			// Data for a read registered with BeginRead is streamed straight to its target instead
			// of being copied into a packet.
			if (type == 103)
			{
				SftpReadRequest readRequest;
				lock (_pending.SyncRoot)
				{
					readRequest = _pending[requestId] as SftpReadRequest;
				}
				if (readRequest != null)
				{
					packet = ProcessDataPacket(readRequest, _buffer, 4, length - 4);
					return requestId;
				}
			}
			switch (type)
			{
			case 101:
				packet = new SftpStatusPacket(_buffer, 4, length - 4, _encoding);
				break;
			case 102:
				packet = new SftpHandlePacket(_buffer, 4, length - 4, _encoding);
				break;
			case 103:
				packet = new SftpDataPacket(_buffer, 4, length - 4, _encoding);
				break;
			case 104:
				// Name packets need the owner, path, protocol version and fixed-encoding flag to
				// build file infos.
				packet = new SftpNamePacket(_owner, path, _buffer, 4, length - 4, _encoding, _version.Version, _fixedEncoding);
				break;
			case 2:
				packet = new SftpVersionPacket(_buffer, 4, length - 4, _encoding);
				break;
			case 105:
				packet = new SftpAttrsPacket(_buffer, 4, length - 4, _encoding, _version.Version);
				break;
			default:
				throw new SftpException(string.Format(CultureInfo.InvariantCulture, "Unsupported reply {0} was received.", type), SftpExceptionStatus.InvalidResponse);
			}
		}
		finally
		{
			// Always drops the consumed frame and shifts leftover bytes to the front, even when
			// parsing throws, so the next read starts at a frame boundary.
			_bufferedCount -= length;
			Array.Copy(_buffer, length, _buffer, 0, _bufferedCount);
		}
		return requestId;
	}

	private SftpPacket WaitForResponse(uint requestId, bool poll, string path)
	{
		int tickCount = Environment.TickCount;
		while (true)
		{
			// Only one thread reads from the stream at a time; on each pass it first checks
			// whether another reader already parked this reply.
			lock (_receiveLock)
			{
				lock (_pending.SyncRoot)
				{
					if (_pending[requestId] is SftpPacket stored)
					{
						_pending.Remove(requestId);
						return stored;
					}
				}
				// Poll mode returns null at once when nothing is buffered and the socket is not
				// readable; in poll mode at most one packet is read per call.
				if (poll && _bufferedCount == 0)
				{
					bool readable = ((_channel == null) ? _socket.Poll(0, SocketSelectMode.SelectRead) : _channel.Socket.Poll(0, SocketSelectMode.SelectRead));
					if (!readable)
					{
						return null;
					}
				}
				uint receivedId = ReceivePacket(out var packet, path);
				lock (_pending.SyncRoot)
				{
					if (receivedId == requestId)
					{
						_pending.Remove(requestId);
						return packet;
					}
					// A reply for an id that was never registered, or that already has a parked
					// reply, is a protocol error; otherwise it is parked for its owner.
					if (_pending[receivedId] == null || _pending[receivedId] is SftpPacket)
					{
						throw new SftpException("Reply for an unknown request was received.", SftpExceptionStatus.InvalidResponse);
					}
					_pending[receivedId] = packet;
				}
			}
			if (!poll)
			{
				// Subtracting tick counts stays correct across TickCount wrap-around. The check
				// runs after each reply that belongs to another request.
				if (Environment.TickCount - tickCount > _timeout)
				{
					throw new SftpException("Timeout exceeded.", SftpExceptionStatus.InvalidResponse);
				}
				continue;
			}
			break;
		}
		return null;
	}

	public void DeleteFile(string path, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpRemovePacket request = new SftpRemovePacket(requestId, path);
		SftpPacket response = SendRequest(request, requestId, path, operation);
		CheckResponse(response, null);
	}

	public void Rename(string oldPath, string newPath, bool usePosixRename, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		// POSIX rename is used only when the caller asks for it and the server advertised it;
		// otherwise the standard rename packet is sent.
		SftpPacket request = ((!usePosixRename || !_posixRenameSupported) ? ((SftpPacket)new SftpRenamePacket(requestId, oldPath, newPath)) : ((SftpPacket)new SftpPosixRenamePacket(requestId, oldPath, newPath)));
		SftpPacket response = SendRequest(request, requestId, null, operation);
		CheckResponse(response, null);
	}

	public void RemoveDirectory(string path, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpRmdirPacket request = new SftpRmdirPacket(requestId, path);
		SftpPacket response = SendRequest(request, requestId, path, operation);
		CheckResponse(response, null);
	}

	private void PostRequest(SftpPacket request, uint requestId, SftpReadRequest readRequest, AsyncOperation operation)
	{
		lock (_pending.SyncRoot)
		{
			// Registering before writing ensures a fast reply read by another thread is parked,
			// not rejected as unknown. Ordinary requests store this as a placeholder.
			object value = readRequest ?? ((object)this);
			_pending.Add(requestId, value);
		}
		try
		{
			WritePacket(request, operation);
		}
		catch
		{
			// If the write fails the registration is removed, so a later stray reply with this id
			// is treated as unknown.
			lock (_pending.SyncRoot)
			{
				_pending.Remove(requestId);
				throw;
			}
		}
	}

	private void WritePacket(SftpPacket packet, AsyncOperation operation)
	{
		// The writer is shared, so framing and sending happen under one lock; reply handling runs
		// outside it.
		lock (_sendLock)
		{
			_writer.SetLength(0L);
			_writer.WriteByte(0);
			_writer.WriteByte(0);
			_writer.WriteByte(0);
			_writer.WriteByte(0);
			packet.Write(_writer);
			byte[] data = _writer.GetBuffer();
			// Four zero bytes reserve the length prefix, which is patched big-endian afterward.
			// Example: a 9-byte body makes the writer 13 long and the prefix 00 00 00 09.
			int length = (int)(_writer.Length - 4);
			data[0] = (byte)((length >> 24) & 0xFF);
			data[1] = (byte)((length >> 16) & 0xFF);
			data[2] = (byte)((length >> 8) & 0xFF);
			data[3] = (byte)(length & 0xFF);
			if (_channel != null)
			{
				_channel.Send(data, 0, length + 4);
			}
			else
			{
				_socket.Send(data, 0, length + 4, SocketFlags.None);
			}
			_writer.SetLength(0L);
		}
		_owner.OnRequestSent(packet, operation);
	}

	public void SetAttributes(string path, SftpFileAttributes attributes, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpSetStatPacket request = new SftpSetStatPacket(requestId, path, attributes, _version);
		SftpPacket response = SendRequest(request, requestId, path, operation);
		CheckResponse(response, null);
	}

	/// <summary>
	/// Sends a realpath of "." without waiting; TryEndKeepAlive later polls for the reply, so
	/// keep-alives do not block transfers.
	/// </summary>
	public uint SendKeepAlive()
	{
		uint requestId = NextRequestId();
		SftpRealPathPacket request = new SftpRealPathPacket(requestId, ".");
		PostRequest(request, requestId, null, null);
		return requestId;
	}

	public void BeginRead(SftpHandle handle, long offset, int count, SftpReadRequest readRequest, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		// The id is set before posting so ProcessDataPacket can label the reply it builds.
		readRequest.RequestId = requestId;
		SftpReadPacket request = new SftpReadPacket(requestId, handle.Value, offset, count);
		PostRequest(request, requestId, readRequest, operation);
	}

	/// <summary>
	/// Returns the id for EndWrite, allowing several writes to be in flight.
	/// </summary>
	public uint BeginWrite(SftpHandle handle, long offset, byte[] data, int dataOffset, int dataCount, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpWritePacket request = new SftpWritePacket(requestId, handle.Value, offset, data, dataOffset, dataCount);
		PostRequest(request, requestId, null, operation);
		return requestId;
	}

	public SftpFileInfo GetFileInfo(string path, bool followSymlinks, bool throwIfMissing, bool throwIfDenied, SftpAttributeFlags flags, out SftpStatusPacket status, RemoteServerOs serverOs, string displayPath, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpStatPacket request = new SftpStatPacket(requestId, path, followSymlinks, flags, _version.Version);
		SftpPacket response = SendRequest(request, requestId, path, operation);
		status = response as SftpStatusPacket;
		// Statuses that mean missing (codes 2 and 10, and code 4 whose message contains "not
		// found") or denied (code 3) give null unless the matching throw flag is set.
		if (status != null)
		{
			if (status.Code == 2 && !throwIfMissing)
			{
				return null;
			}
			if (status.Code == 10 && !throwIfMissing)
			{
				return null;
			}
			if (status.Code == 3 && !throwIfDenied)
			{
				return null;
			}
			if (status.Code == 4 && !throwIfMissing && status.Message.IndexOf("not found", StringComparison.Ordinal) != -1)
			{
				return null;
			}
		}
		CheckResponse(response, typeof(SftpAttrsPacket));
		SftpAttrsPacket attrs = (SftpAttrsPacket)response;
		return new SftpFileInfo(_owner, displayPath ?? path, attrs.Attributes);
	}

	private static void CheckResponse(SftpPacket response, Type expectedType)
	{
		// An exact type match passes. A status with code 0 passes only when no reply type was
		// expected; any other status throws with its details, and any other packet type is a
		// protocol error.
		if (response.GetType() == expectedType)
		{
			return;
		}
		if (!(response is SftpStatusPacket status))
		{
			throw new SftpException($"Unexpected reply {response.GetType().Name} was received.", SftpExceptionStatus.InvalidResponse);
		}
		if (status.Code != 0)
		{
			throw new SftpException(status);
		}
		if (expectedType != null)
		{
			throw new SftpException($"Unexpected reply {response.GetType().Name} was received.", SftpExceptionStatus.InvalidResponse);
		}
	}

	public static uint ReadUInt32(byte[] data, int offset)
	{
		// Big-endian decode, as used by SFTP. Example: bytes 00 00 01 02 give 258.
		return ((uint)data[offset] << 24) + ((uint)data[offset + 1] << 16) + ((uint)data[offset + 2] << 8) + data[offset + 3];
	}

	public bool TryEndKeepAlive(uint requestId)
	{
		// Polls once; false means no reply is ready yet and the keep-alive stays registered.
		SftpPacket response = WaitForResponse(requestId, poll: true, null);
		if (response == null)
		{
			return false;
		}
		_owner.OnResponseReceived(16, response, null);
		return true;
	}

	public void Write(SftpHandle handle, long offset, byte[] data, int dataOffset, int dataCount, AsyncOperation operation)
	{
		uint requestId = NextRequestId();
		SftpWritePacket request = new SftpWritePacket(requestId, handle.Value, offset, data, dataOffset, dataCount);
		SftpPacket response = SendRequest(request, requestId, null, operation);
		CheckResponse(response, null);
	}

	public Encoding Encoding
	{
		set
		{
			// Ignored once the encoding is fixed, so a WS_FTP session stays on UTF-8.
			if (!_fixedEncoding)
			{
				_encoding = value;
				_writer.Encoding = value;
			}
		}
	}

	public int LastActivity => _lastActivity;

	public int Timeout
	{
		set
		{
			_timeout = value;
		}
	}

	public int Version => _version.Version;
}
/// <summary>
/// Wraps the opaque handle bytes from a handle reply, which later requests send back unchanged.
/// </summary>
internal class SftpHandle
{
	private byte[] _value;

	public SftpHandle(byte[] value)
	{
		_value = value;
	}

	public byte[] Value => _value;
}
