/*
 * Runs the client side of the SFTP packet exchange over either an SSH channel or a socket
 * connection. c_TWB must run first: it sends the init packet and reads the version reply, which
 * sets the protocol version, the text encoding and the guess at the server platform that later
 * calls rely on. Each operation takes an id from NextRequestId, registers it in pendingRequests,
 * sends a length-prefixed packet, then waits in WaitForReply. That method reads packets until its
 * own reply arrives and parks replies meant for other waiters in the table. Reads and writes can
 * also be split into a send call and a later wait call, so several can be in flight at once, and
 * data for registered reads is streamed straight into the caller's stream by ProcessData.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.IO;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Globalization;
using System.Runtime.CompilerServices;
using ComponentPro.IO;
using ComponentPro.Net;

internal class c_BJA {
	#region Constants
	/// <summary>
	/// Starting size of receiveBuffer; EnsureReceived doubles it when a larger packet must fit.
	/// </summary>
	private const int ReceiveBufferSize = 32768;
	/// <summary>
	/// Upper bound on a whole packet, including its 4-byte length prefix, as checked in ReadReply.
	/// </summary>
	private const int MaxPacketLength = 2097152;
	/// <summary>
	/// Largest data block ProcessData accepts in one data reply.
	/// </summary>
	private const int MaxDataLength = 65536;

	/// <summary>
	/// Status codes compared against c_RRQ of status replies.
	/// </summary>
	private const uint StatusOk = 0;
	private const uint StatusEndOfFile = 1;
	private const uint StatusNoSuchFile = 2;
	private const uint StatusPermissionDenied = 3;
	private const uint StatusNoSuchPath = 10;

	/// <summary>
	/// Message type bytes found at offset 4 of each received packet, right after the length prefix.
	/// </summary>
	private const byte MessageVersion = 2;
	private const byte MessageStatus = 101;
	private const byte MessageHandle = 102;
	private const byte MessageData = 103;
	private const byte MessageName = 104;
	private const byte MessageAttributes = 105;
	private const byte MessageExtendedReply = 201;
	#endregion

	private readonly ComponentPro.Net.Sftp sftp;
	/// <summary>
	/// Milliseconds WaitForReply may spend reading packets for one request; set through c_SXB.
	/// </summary>
	private int timeout = 60000;
	private Encoding encoding;
	private c_IJA mode;
	private int requestedVersion;
	/// <summary>
	/// Set only when the transfer mode is c_IJA.H; it blocks later encoding changes through c_R1B
	/// and is passed to name-reply parsing.
	/// </summary>
	private bool forceUtf8;
	/// <summary>
	/// Holds bytes read but not yet consumed; valid data always starts at index 0 and spans
	/// receivedLength bytes, because ReadReply shifts any leftover bytes to the front.
	/// </summary>
	private byte[] receiveBuffer = new byte[ReceiveBufferSize];
	/// <summary>
	/// Only one of channel and socketConnection is assigned by a c_TWB overload; Send and
	/// EnsureReceived use channel whenever it is non-null.
	/// </summary>
	private c_UHA channel;
	private c_Y socketConnection;
	private int receivedLength;
	private readonly object sendLock = new object();
	private readonly object receiveLock = new object();
	/// <summary>
	/// Maps a request id to this instance (a plain request still waiting), to a c_AJA (a streamed
	/// read still waiting), or to a c_HG reply already read by another thread for that waiter.
	/// </summary>
	private readonly Hashtable pendingRequests = new Hashtable();
	private readonly c_WGA sendStream;
	private uint lastRequestId;

	/// <summary>
	/// Null until Initialize completes; the request methods and the c_OHD property dereference it.
	/// </summary>
	private c_WHA versionReply;

	#region Constructors
	/// <summary>
	/// Mode c_IJA.H forces UTF-8 for the whole session; mode c_IJA.J only starts with UTF-8, which
	/// c_R1B may change later. The requested protocol version is 4 when preferVersion4 is set,
	/// otherwise 3.
	/// </summary>
	public c_BJA(ComponentPro.Net.Sftp client, Encoding textEncoding, c_IJA transferMode, bool preferVersion4) 
	{
		c_IJA currentMode = transferMode;
		switch ( currentMode ) {
		case c_IJA.H:
			forceUtf8 = true;
			textEncoding = Encoding.UTF8;
			break;
		case c_IJA.J:
			textEncoding = Encoding.UTF8;
			break;
		}

		sftp = client;
		encoding = textEncoding;
		sendStream = new c_WGA(textEncoding);
		requestedVersion = preferVersion4 ? 4 : 3;

		mode = transferMode;
	}
	#endregion

	#region Properties
	public int c_SXB {
		set { timeout = value; }
	}

	public int c_OHD {
		get { return versionReply.c_OHD; }
	}

	/// <summary>
	/// Ignored once UTF-8 is forced; otherwise it keeps the decoder and the send stream's encoding
	/// in step.
	/// </summary>
	public Encoding c_R1B {
		set {
			if ( forceUtf8 )
				return;

			encoding = value;
			sendStream.c_R1B = value;
		}
	}
	#endregion

	#region Methods

	#region Public Methods
	public RemoteServerOs c_TWB(c_UHA sshChannel, RemoteServerOs defaultOs) {
		channel = sshChannel;
		return Initialize( defaultOs );
	}

	public RemoteServerOs c_TWB(c_Y connection) {
		socketConnection = connection;
		return Initialize( RemoteServerOs.Unknown );
	}

	/// <summary>
	/// The init packet goes through Send rather than SendRequest, and the reply is read with
	/// ReadReply directly, because the version reply carries no request id (ReadReply reports it as
	/// id 0).
	/// </summary>
	private RemoteServerOs Initialize(RemoteServerOs defaultOs) {
		c_VHA init = new c_VHA( requestedVersion );
		Send( init );

		c_HG reply;
		ReadReply( out reply, null );

		sftp.c_QKE( init.GetType(), reply );
		
		CheckReply( reply, typeof(c_WHA) );
		versionReply = (c_WHA)reply;
		versionReply.c_NRQ = mode;
		// Servers at version 4 or above get UTF-8 for all strings, whatever encoding was chosen
		// before.
		if ( versionReply.c_OHD > 3 ) {
			encoding = Encoding.UTF8;
			sendStream.c_R1B = Encoding.UTF8;
		}

		//check what platform is running on remote server
		RemoteServerOs serverOs;
		string platformText = "";

		// A missing newline extension leaves defaultOs (Unknown for the socket overload); for
		// example "\n" maps to Unix, and any other value maps to Unknown.
		switch ( versionReply.c_PRQ( "newline" ) ) {
		case null:
			serverOs = defaultOs;
			break;
		case "\r\n":
			serverOs = RemoteServerOs.Windows;
			break;
		case "\n":
			serverOs = RemoteServerOs.Unix;
			break;
		default:
			serverOs = RemoteServerOs.Unknown;
			platformText = " - Unknown Platform";
			break;
		}

		// platformText only feeds the trace message below.
		switch ( serverOs ) {
		case RemoteServerOs.Windows:
			platformText = " - Windows-like Platform";
			break;
		case RemoteServerOs.Unix:
			platformText = " - Unix-like Platform";
			break;
		}

		// check if rename is posix compatible (overwrites target)
		if ( versionReply.c_PRQ( "posix-rename@openssh.com" ) == "1" ) {
			// This extension overrides even a Windows guess; it comes after platformText is
			// chosen, so the trace still reflects the newline value.
			serverOs = RemoteServerOs.Unix;
		}

		sftp.c_D0D( TraceEventType.Information, 0, "SFTP v{0}{1}.", versionReply.c_OHD, platformText );

		return serverOs;
	}

	/// <summary>
	/// Only a no-such-file status with throwOnError false yields null; any other status goes to
	/// CheckReply, which throws because a handle reply is expected.
	/// </summary>
	public c_YIA c_TSF(string path, c_TIA openMode, bool throwOnError) {
		uint requestId = NextRequestId();
		c_NIA request = new c_NIA( requestId, path, openMode, versionReply );

		c_HG reply = Execute( request, requestId, path );
		c_XHA status = reply as c_XHA;
		if ( ( status != null ) && ( status.c_RRQ == StatusNoSuchFile ) && !throwOnError )
			return null;

		CheckReply( reply, typeof(c_YHA) );
		c_YHA handleReply = (c_YHA)reply;
		return new c_YIA( handleReply.c_O4B );
	}

	/// <summary>
	/// Any status reply is handed back through status. With throwOnError set, even an OK status
	/// throws in CheckReply, because a handle reply is required.
	/// </summary>
	public c_YIA c_QUQ(string path, bool throwOnError, out c_XHA status) {
		uint requestId = NextRequestId();
		c_AIA request = new c_AIA( requestId, path );

		c_HG reply = Execute( request, requestId, path );
		status = reply as c_XHA;
		if ( ( status != null ) && !throwOnError )
			return null;

		CheckReply( reply, typeof(c_YHA) );
		c_YHA handleReply = (c_YHA)reply;
		return new c_YIA( handleReply.c_O4B );
	}

	/// <summary>
	/// ignoreErrors only swallows exceptions from sending and waiting; a non-OK status reply still
	/// throws in CheckReply.
	/// </summary>
	public void c_AUB(c_YIA handle, bool ignoreErrors) {
		uint requestId = NextRequestId();
		c_QIA request = new c_QIA( requestId, handle.c_RAC );

		c_HG reply;
		try {
			reply = Execute( request, requestId, null );
		} catch {
			if ( ignoreErrors )
				return;
			throw;
		}

		CheckReply( reply, null );
	}

	/// <summary>
	/// Blocking read: the id is registered with this instance as its marker, so ReadReply parses
	/// the data into a c_ZHA instead of streaming it. End of file yields an empty array.
	/// </summary>
	public byte[] c_ZVF(c_YIA handle, long offset, int count) {
		uint requestId = NextRequestId();
		c_OIA request = new c_OIA( requestId, handle.c_RAC, offset, count );

		c_HG reply = Execute( request, requestId, null );
		c_XHA status = reply as c_XHA;
		if ( ( status != null ) && ( status.c_RRQ == StatusEndOfFile ) )
			return new byte[0];

		CheckReply( reply, typeof(c_ZHA) );
		c_ZHA dataReply = (c_ZHA)reply;
		return dataReply.c_YFD;
	}

	/// <summary>
	/// Registers readRequest under the new id, so its data reply is written by ProcessData into the
	/// request's stream; the caller later passes readRequest.c_QRQ to c_BWQ.
	/// </summary>
	public void c_ZVQ(c_YIA handle, long offset, int count, c_AJA readRequest) {
		uint requestId = NextRequestId();
		readRequest.c_QRQ = requestId;
		c_OIA request = new c_OIA( requestId, handle.c_RAC, offset, count );
		SendRequest( request, requestId, readRequest );
	}

	/// <summary>
	/// Returns the byte count carried by the c_ZHA that ProcessData built, or 0 at end of file.
	/// </summary>
	public int c_BWQ(uint requestId) {
		c_HG reply = WaitForReply( requestId, null );

		sftp.c_QKE( typeof(c_OIA), reply );

		c_XHA status = reply as c_XHA;
		if ( (status != null) && ( status.c_RRQ == StatusEndOfFile ) )
			return 0;

		CheckReply( reply, typeof(c_ZHA) );
		c_ZHA dataReply = ( c_ZHA ) reply;
		return dataReply.c_ACC;
	}

	public void c_GUB(c_YIA handle, long offset, byte[] buffer, int bufferOffset, int count) {
		uint requestId = NextRequestId();
		c_PIA request = new c_PIA( requestId, handle.c_RAC, offset, buffer, bufferOffset, count );

		c_HG reply = Execute( request, requestId, null );
		CheckReply( reply, null );
	}

	/// <summary>
	/// Returns the id without waiting; c_UVQ with that id collects and checks the status.
	/// </summary>
	public uint c_TVQ(c_YIA handle, long offset, byte[] buffer, int bufferOffset, int count) {
		uint requestId = NextRequestId();
		c_PIA request = new c_PIA( requestId, handle.c_RAC, offset, buffer, bufferOffset, count );

		SendRequest( request, requestId, null );
		return requestId;
	}

	public void c_UVQ(uint requestId) {
		c_HG reply = WaitForReply( requestId, null );

		sftp.c_QKE( typeof(c_PIA), reply );

		CheckReply( reply, null );
	}

	/// <summary>
	/// With throwOnError false, any status reply yields null, not only a missing file.
	/// </summary>
	public SftpFileInfo c_FXQ(c_YIA handle, c_CJA attributeFlags, bool throwOnError) {
		uint requestId = NextRequestId();
		c_GIA request = new c_GIA( requestId, handle.c_RAC, attributeFlags, versionReply.c_OHD );

		c_HG reply = Execute( request, requestId, null );
		c_XHA status = reply as c_XHA;
		if ( (status != null) && !throwOnError )
			return null;
		CheckReply( reply, typeof(c_RIA) );
		c_RIA attributesReply = (c_RIA)reply;
		return new SftpFileInfo( sftp, null, null, attributesReply.c_KFD );
	}

	/// <summary>
	/// Missing file, missing path and permission denied can each yield null, depending on the two
	/// flags; other statuses throw.
	/// </summary>
	public SftpFileInfo c_UGG(string path, bool followLinks, bool throwIfNotFound, bool throwIfDenied, string fullName, RemoteServerOs serverOs, c_CJA attributeFlags, out c_XHA status) {
		uint requestId = NextRequestId();
		c_FIA request = new c_FIA( requestId, path, followLinks, attributeFlags, versionReply.c_OHD );

		c_HG reply = Execute( request, requestId, path );
		status = reply as c_XHA;
		if ( status != null ) {
			if ( ( status.c_RRQ == StatusNoSuchFile ) && !throwIfNotFound )
				return null;

			if ( ( status.c_RRQ == StatusNoSuchPath ) && !throwIfNotFound )
				return null;

			if ( ( status.c_RRQ == StatusPermissionDenied ) && !throwIfDenied )
				return null;
		}

		CheckReply( reply, typeof(c_RIA) );
		c_RIA attributesReply = (c_RIA)reply;

		// For example, "/home/a/b.txt" on a non-Windows server gives separatorIndex 7 and name
		// "b.txt"; a path with no separator becomes the name itself.
		int separatorIndex = ( serverOs == RemoteServerOs.Windows ) ? path.LastIndexOfAny( FileSystemPath.c_HXH ) : path.LastIndexOf( '/' );
		string name;
		if ( separatorIndex >= 0 )
			name = path.Substring( separatorIndex + 1 );
		else
			name = path;

		return new SftpFileInfo( sftp, fullName ?? path, name, attributesReply.c_KFD );
	}

	public void c_XUQ(string path, SftpFileAttributes attributes) {
		uint requestId = NextRequestId();
		c_MIA request = new c_MIA( requestId, path, attributes, versionReply );

		c_HG reply = Execute( request, requestId, path );
		CheckReply( reply, null );
	}

	public void c_KXQ(c_YIA handle, SftpFileAttributes attributes) {
		uint requestId = NextRequestId();
		c_LIA request = new c_LIA( requestId, handle.c_RAC, attributes, versionReply );

		c_HG reply = Execute( request, requestId, null );
		CheckReply( reply, null );
	}

	/// <summary>
	/// A null result marks end of file and is how a listing loop knows to stop; each other call
	/// returns one batch of entries.
	/// </summary>
	public SftpFileInfo[] c_EWQ(c_YIA handle, string path) {
		uint requestId = NextRequestId();
		c_HIA request = new c_HIA( requestId, handle.c_RAC );

		c_HG reply = Execute( request, requestId, path );
		c_XHA status = reply as c_XHA;
		if ( (status != null) && ( status.c_RRQ == StatusEndOfFile ) )
			return null;
		CheckReply( reply, typeof(c_IIA) );
		c_IIA nameReply = (c_IIA)reply;
		return nameReply.c_DGD;
	}

	/// <summary>
	/// These path-only requests succeed only on an OK status, since CheckReply is given no expected
	/// type.
	/// </summary>
	public void c_VUQ(string path) {
		uint requestId = NextRequestId();
		c_EIA request = new c_EIA( requestId, path );

		c_HG reply = Execute( request, requestId, path);
		CheckReply( reply, null );
	}

	public void c_UUQ(string path) {
		uint requestId = NextRequestId();
		c_DIA request = new c_DIA( requestId, path, versionReply );

		c_HG reply = Execute( request, requestId, path );
		CheckReply( reply, null );
	}

	public void c_BKC(string path) {
		uint requestId = NextRequestId();
		c_BIA request = new c_BIA( requestId, path );

		c_HG reply = Execute( request, requestId, path );
		CheckReply( reply, null );
	}

	public void c_WVH(string oldPath, string newPath) {
		uint requestId = NextRequestId();
		c_CIA request = new c_CIA( requestId, oldPath, newPath );

		c_HG reply = Execute( request, requestId, null );
		CheckReply( reply, null );
	}

	/// <summary>
	/// The name reply must hold exactly one entry; its Name is the result.
	/// </summary>
	public string c_WUQ(string path) {
		uint requestId = NextRequestId();
		c_JIA request = new c_JIA( requestId, path );

		c_HG reply = Execute( request, requestId, null );

		CheckReply( reply, typeof(c_IIA) );
		c_IIA nameReply = (c_IIA)reply;
		SftpFileInfo[] items = nameReply.c_DGD;
		if ( items.Length != 1 )
			throw new SftpException( "A name reply with a single item was expected.", SftpExceptionStatus.InvalidResponse );

		return items[0].Name;
	}

	/// <summary>
	/// Same single-entry rule as c_WUQ, but a no-such-file status returns null.
	/// </summary>
	public string c_HVQ(string path) {
		uint requestId = NextRequestId();
		c_KIA request = new c_KIA( requestId, path );

		c_HG reply = Execute( request, requestId, null );
		c_XHA status = reply as c_XHA;
		if ( ( status != null ) && ( status.c_RRQ == StatusNoSuchFile ) )
			return null;

		CheckReply( reply, typeof(c_IIA) );
		c_IIA nameReply = (c_IIA)reply;
		SftpFileInfo[] items = nameReply.c_DGD;
		if ( items.Length != 1 )
			throw new SftpException( "A name reply with a single item was expected.", SftpExceptionStatus.InvalidResponse );

		return items[0].Name;
	}
	#endregion

	#region Private Methods

	#region Utilities
	/// <summary>
	/// An exact type match passes. A non-status reply or a failure status throws. An OK status
	/// passes only when expectedType is null: for example c_GUB accepts it, but c_TSF, which
	/// expects c_YHA, throws "Unexpected reply".
	/// </summary>
	private static void CheckReply(c_HG reply, Type expectedType) {
		if ( reply.GetType() == expectedType )
			return;

		c_XHA status = reply as c_XHA;
		if ( status == null ) {
			throw new SftpException( string.Format( CultureInfo.InvariantCulture, "Unexpected reply {0} was received.", reply.GetType().Name ), SftpExceptionStatus.InvalidResponse );
		}

		if ( status.c_RRQ != StatusOk ) {
			throw new SftpException( status );
		}

		if ( expectedType == null )
			return;

		throw new SftpException( string.Format( CultureInfo.InvariantCulture, "Unexpected reply {0} was received.", reply.GetType().Name ), SftpExceptionStatus.InvalidResponse );
	}

	/// <summary>
	/// Four placeholder bytes are written first and later patched with the big-endian body length.
	/// For example, a 9-byte body gives stream length 13 and prefix 0,0,0,9. The lock keeps
	/// concurrent packets from interleaving in the shared sendStream.
	/// </summary>
	private void Send(c_HG message) {
		byte[] buffer;
		int length;
		lock ( sendLock ) {
			sendStream.SetLength( 0 );
			sendStream.WriteByte( 0 );
			sendStream.WriteByte( 0 );
			sendStream.WriteByte( 0 );
			sendStream.WriteByte( 0 );
			
			message.c_GUB( sendStream );

			buffer = sendStream.GetBuffer();
			length = (int)sendStream.Length - 4;
			buffer[0] = (byte)( ( length >> 24 ) & 0xFF );
			buffer[1] = (byte)( ( length >> 16 ) & 0xFF );
			buffer[2] = (byte)( ( length >> 8 ) & 0xFF );
			buffer[3] = (byte)( length & 0xFF );

			if ( channel != null )
				channel.c_HXB( buffer, 0, length + 4 );
			else
				socketConnection.c_HXB( buffer, 0, length + 4, SocketFlags.None );

			sendStream.SetLength( 0 );
		}
		sftp.c_EKE( message );
	}

	/// <summary>
	/// The id is registered before sending, so a reply read at once by another waiting thread can
	/// find its owner. The entry is removed again if sending fails.
	/// </summary>
	private void SendRequest(c_HG message, uint requestId, c_AJA readRequest) {
		object pending;
		lock ( pendingRequests.SyncRoot ) {
			pending = readRequest ?? this as object;
			pendingRequests.Add( requestId, pending );
		}
		try {
			Send( message );
		} catch {
			lock ( pendingRequests.SyncRoot ) {
				pendingRequests.Remove( requestId );
				throw;
			}
		}
	}
	#endregion

	private c_HG Execute(c_HG request, uint requestId, string path) {
		SendRequest( request, requestId, null );

		c_HG reply = WaitForReply( requestId, path );

		sftp.c_QKE( request.GetType(), reply );
		return reply;
	}
		
	/// <summary>
	/// Synchronized so concurrent callers get distinct ids. Zero is skipped on wrap-around, for
	/// example uint.MaxValue+1 becomes 1, because ReadReply reports the version reply as id 0.
	/// </summary>
	[MethodImpl( MethodImplOptions.Synchronized )]
	private uint NextRequestId() {
		lastRequestId++;
		if ( lastRequestId == 0 )
			lastRequestId++;

		return lastRequestId;
	}

	/// <summary>
	/// Each pass first looks for a reply another thread parked for this id, then reads one packet
	/// itself. A reply for another registered request is stored for that request's owner, replacing
	/// its marker. A reply for an unregistered id, or for one that already has a parked reply,
	/// throws. Elapsed time is checked only after each packet is handled.
	/// </summary>
	private c_HG WaitForReply(uint requestId, string path) {
		int startTime = Environment.TickCount;
		c_HG reply;
		do {
			lock ( receiveLock ) {
				lock ( pendingRequests.SyncRoot ) {
					reply = pendingRequests[ requestId ] as c_HG;
					if ( reply != null ) {
						pendingRequests.Remove( requestId );
						return reply;
					}
				}
			
				uint replyId = ReadReply( out reply, path );
	
				lock ( pendingRequests.SyncRoot ) {
					if ( replyId == requestId ) {
						pendingRequests.Remove( requestId );
						return reply;
					}
				
					object pending = pendingRequests[ replyId ];
					if ( ( pending == null ) || ( pending is c_HG ) ) {
						throw new SftpException( "Reply for an unknown request was received.", SftpExceptionStatus.InvalidResponse );
					}
					pendingRequests[ replyId ] = reply;
				}
			}
		} while ( ( Environment.TickCount - startTime <= timeout ) );

		throw new SftpException( "Timeout exceeded.", SftpExceptionStatus.InvalidResponse );
	}

	private void EnsureReceived(int required) {
		// The buffer grows by doubling while keeping the bytes it holds; for example, requiring
		// 100000 bytes from 32768 gives 65536 and then 131072.
		if ( required > receiveBuffer.Length ) {
			int newSize = receiveBuffer.Length;
			for ( ; newSize < required; newSize *= 2 );

			byte[] newBuffer = new byte[newSize];
			Array.Copy( receiveBuffer, 0, newBuffer, 0, receivedLength );
			receiveBuffer = newBuffer;
		}

		// Each read fills as much free space as there is, so bytes past the requested count may
		// arrive and stay for the next packet. A read of zero bytes means the peer closed.
		while ( receivedLength < required ) {
			int read = ( channel != null ) ?
				channel.c_LXB( receiveBuffer, receivedLength, receiveBuffer.Length - receivedLength ) :
				socketConnection.c_LXB( receiveBuffer, receivedLength, receiveBuffer.Length - receivedLength, SocketFlags.None );
			if ( read == 0 )
				throw new SftpException( "The server has closed the connection.", SftpExceptionStatus.ConnectionClosed );

			receivedLength += read;
		}
	}
	
	/// <summary>
	/// Decodes a big-endian 32-bit value; bytes 00 00 01 02 give 258.
	/// </summary>
	public static uint c_LLE(byte[] buffer, int offset) {
		uint value = ( (uint)buffer[offset] << 24 ) +
			( (uint)buffer[offset + 1] << 16 ) +
			( (uint)buffer[offset + 2] << 8 ) +
			( (uint)buffer[offset + 3] );
		return value;
	}

	private uint ReadReply(out c_HG reply, string path) {
		uint packetLength;
		int totalLength;
		while ( true ) {
			EnsureReceived( 4 );
			packetLength = c_LLE( receiveBuffer, 0 );
			// The length excludes its own 4 bytes and must cover at least the type byte and a
			// 4-byte id. The totalLength > 4 test rejects lengths that turn negative when cast to
			// int.
			if ( ( packetLength >= 5 ) && ( ( totalLength = (int)packetLength + 4 ) > 4 ) && ( totalLength <= MaxPacketLength ) ) {
				EnsureReceived( totalLength );
				break;
			}

			// Before the version reply arrives, bytes that do not form a valid length are dropped
			// and reading goes on; afterwards they are fatal.
			if ( versionReply == null ) {
				sftp.c_D0D(
					TraceEventType.Information,
					0,
					"Received invalid SFTP data, ignoring {0} bytes.",
					receivedLength );
				receivedLength = 0;
				continue;
			}

			throw new SftpException(
				string.Format(
					"Message with invalid length {0} was received.",
					packetLength ),
				SftpExceptionStatus.InvalidResponse );
		}

		byte messageType = receiveBuffer[4];
		// The version message has no request id, so it is reported as 0.
		uint requestId = ( messageType != MessageVersion ) ? c_LLE( receiveBuffer, 5 ) : 0;

		try {
			c_AJA readRequest;
			lock ( pendingRequests.SyncRoot ) {
				readRequest = pendingRequests[requestId] as c_AJA;
			}

			// Data for a registered streamed read bypasses message parsing and goes to
			// ProcessData.
			if ( ( messageType == MessageData ) && ( readRequest != null ) ) {
				reply = ProcessData( readRequest, receiveBuffer, 4, totalLength - 4 );
				return requestId;
			}

			switch ( messageType ) {
				case MessageVersion: 
					// Each parser receives the packet without its length prefix, starting at the
					// type byte.
					reply = new c_WHA( receiveBuffer, 4, totalLength - 4, encoding );
					break;

				case MessageStatus:
					reply = new c_XHA( receiveBuffer, 4, totalLength - 4, encoding );
					break;

				case MessageHandle:
					reply = new c_YHA( receiveBuffer, 4, totalLength - 4, encoding );
					break;

				case MessageData:
					reply = new c_ZHA( receiveBuffer, 4, totalLength - 4, encoding );
					break;

				case MessageName:
					reply = new c_IIA(
						sftp,
						path,
						receiveBuffer,
						4,
						totalLength - 4,
						encoding,
						versionReply.c_OHD,
						forceUtf8 );
					break;

				case MessageAttributes:
					reply = new c_RIA( receiveBuffer, 4, totalLength - 4, encoding, versionReply.c_OHD );
					break;

				case MessageExtendedReply:
				default:
					throw new SftpException(
						string.Format(
							CultureInfo.InvariantCulture,
							"Unsupported reply {0} was received.",
							messageType ),
						SftpExceptionStatus.InvalidResponse );
			}
		} finally {
			// Runs even when parsing throws, so the bad packet is consumed and any following bytes
			// move to the front of the buffer.
			receivedLength -= totalLength;
			Array.Copy( receiveBuffer, totalLength, receiveBuffer, 0, receivedLength );
		}

		return requestId;
	}

	private c_HG ProcessData(c_AJA readRequest, byte[] buffer, int offset, int count) {
		// offset points at the type byte; 9 bytes covers type, request id and the data length
		// field.
		if ( count < 9 )
			throw new InvalidOperationException( "Not enough data." );

		offset += 5;
		count -= 5;

		int dataLength = (int)c_LLE( buffer, offset );
		offset += 4;
		count -= 4;
		if ( ( dataLength > MaxDataLength ) || ( dataLength < 0 ) )
			throw new InvalidOperationException( "Data too long." );

		if ( dataLength > count )
			throw new InvalidOperationException( "Not enough data." );

		try {
			c_ZIA state = readRequest.c_IDC;
			// Once c_XVQ is set, later data for this state is dropped, but a reply with the byte
			// count is still returned.
			if ( !state.c_XVQ ) {
				Stream stream = state.c_OWQ;
				// When c_PWQ is set, each LF not preceded by CR is written as CR LF; for example
				// "a\nb" is written as "a", CR, LF, "b". c_QWQ carries the last byte across
				// packets, so a CR at the end of one block and an LF at the start of the next are
				// not doubled.
				if ( state.c_PWQ ) {
					int start = offset;
					for ( int i = 0; i < dataLength; i++ ) {
						int position = i + offset;
						if ( ( buffer[position] == 10 ) && ( state.c_QWQ != 13 ) ) {
							stream.Write( buffer, start, position - start );
							stream.WriteByte( 13 );
							stream.WriteByte( 10 );
							start = position + 1;
						}
						state.c_QWQ = buffer[position];
					}
					stream.Write( buffer, start, dataLength + offset - start );
				} else {
					stream.Write( buffer, offset, dataLength );
				}
				// When the block length differs from readRequest.c_HJC, c_XVQ is set and later
				// data for this state is not written.
				if ( readRequest.c_HJC != dataLength )
					state.c_XVQ = true;
			}
		} catch ( Exception ex ) {
			// Stream errors are stored on the request instead of thrown, so the packet is still
			// consumed and the wait loop keeps running.
			readRequest.c_KJO = ex;
		}

		return new c_ZHA( readRequest.c_QRQ, dataLength );
	}
	#endregion
	#endregion
}
