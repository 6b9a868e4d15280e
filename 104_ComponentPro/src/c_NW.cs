/// <summary>
/// Runs the SFTP request and reply exchange over either an SSH channel or a socket: Initialize
/// negotiates the protocol version and guesses the server OS, then each public operation takes a
/// fresh request id, sends a serialized packet and waits for the reply with that id. Replies may
/// arrive out of order, so the pending table maps each outstanding id to a placeholder, and a
/// thread that reads another request's reply parks it there for its owner. Pipelined reads and
/// writes split sending from waiting (c_K1G with c_L1G, c_Q1G with c_R1G). Data replies for a
/// registered download skip packet construction and are streamed straight into its output.
/// </summary>
internal class c_NW
{
    /// <summary>
    /// Starting capacity of receiveBuffer; FillBuffer doubles it when a packet needs more room, and
    /// it never shrinks.
    /// </summary>
    private const int InitialBufferSize = 32768;
    /// <summary>
    /// Upper bound on a whole packet including its 4-byte length prefix (2 MiB); ReadPacket rejects
    /// anything larger.
    /// </summary>
    private const int MaxPacketLength = 2097152;
    /// <summary>
    /// Largest data count ReadData accepts from one reply on the streaming path (64 KiB).
    /// </summary>
    private const int MaxDataLength = 65536;

    private readonly ComponentPro.Net.Sftp client;
    private System.Text.Encoding encoding;

    /// <summary>
    /// Copied onto the version packet after negotiation; the constructor also uses it to decide
    /// whether to start on UTF-8.
    /// </summary>
    private ComponentPro.Net.c_OX mode;
    private int requestedVersion;
    /// <summary>
    /// When true, the c_MTB setter ignores new encodings, so the connection stays on UTF-8.
    /// </summary>
    private bool fixedEncoding;
    /// <summary>
    /// Exactly one of channel and socket is set by whichever c_RWB overload is called; every send,
    /// receive and poll uses channel when it is non-null.
    /// </summary>
    private c_BW channel;
    private c_ZF socket;

    /// <summary>
    /// Holds received bytes not yet consumed, always starting at index 0; receivedLength counts
    /// them, and ReadPacket shifts any leftovers to the front after each packet.
    /// </summary>
    private byte[] receiveBuffer = new byte[InitialBufferSize];
    private int receivedLength;
    /// <summary>
    /// Reused for every outgoing packet and touched only under sendLock.
    /// </summary>
    private readonly c_PO writeBuffer;

    /// <summary>
    /// Incremented atomically so concurrent callers never get the same id.
    /// </summary>
    private int lastRequestId;

    /// <summary>
    /// Null until Initialize stores the server's version reply; ReadPacket uses that to choose
    /// between dropping unreadable bytes and throwing.
    /// </summary>
    private c_PW versionPacket;
    private bool supportsPosixRename;

    /// <summary>
    /// Masks the counter to the range 0 to int.MaxValue and never returns 0, which ReadPacket
    /// reserves for the version reply. When the counter wraps from int.MaxValue to int.MinValue,
    /// the mask yields 0, and that is replaced by 2147483648 (uint.MaxValue / 2 + 1).
    /// </summary>
    private uint NextRequestId()
    {
        uint id = (uint)(System.Threading.Interlocked.Increment(ref lastRequestId) & int.MaxValue);
        
        if (id == 0)
        {
            id = uint.MaxValue / 2 + 1;
        }

        return id;
    }

    /// <summary>
    /// Milliseconds ReceiveReply may wait for one reply; set through c_LTB.
    /// </summary>
    private int timeout = 60000;

    /// <summary>
    /// sendLock keeps packet serialization and the write to the connection together; receiveLock
    /// lets only one thread read from the connection at a time.
    /// </summary>
    private readonly object sendLock = new object();
    private readonly object receiveLock = new object();

    /// <summary>
    /// Maps a request id to a placeholder (this, or the download for a streamed read) while its
    /// reply is outstanding, or to the reply packet once another thread has read it. All access is
    /// locked on SyncRoot.
    /// </summary>
    private readonly System.Collections.Hashtable pending = new System.Collections.Hashtable();

    public c_NW(ComponentPro.Net.Sftp client, System.Text.Encoding encoding, ComponentPro.Net.c_OX mode)
    {
        // Mode H pins UTF-8 and blocks later encoding changes; mode K starts on UTF-8 but allows
        // changes; any other mode keeps the given encoding. These assignments change the
        // parameter, which is copied to the field below.
        switch (mode)
        {
            case ComponentPro.Net.c_OX.H:
                fixedEncoding = true;
                encoding = System.Text.Encoding.UTF8;
                break;

            case ComponentPro.Net.c_OX.K:
                encoding = System.Text.Encoding.UTF8;
                break;
        }

        this.client = client;
        this.encoding = encoding;
        writeBuffer = new c_PO(encoding);
        // Version 4 is requested only when the client enables it; otherwise version 3.
        requestedVersion = client.EnableSftp4 ? 4 : 3;
        this.mode = mode;
        // lastActivity starts at construction time, so c_EJG has a value before any data arrives.
        lastActivity = System.Environment.TickCount;
    }

    public int c_LTB
    {
        set { timeout = value; }
    }

    public int c_WTD
    {
        // Reading this before Initialize throws, because versionPacket is still null.
        get { return versionPacket.c_WTD; }
    }

    public System.Text.Encoding c_MTB
    {
        set
        {
            if (fixedEncoding)
                return;

            encoding = value;
            
            writeBuffer.c_MTB = value;
        }
    }

    public int c_EJG
    {
        get { return lastActivity; }
    }

    /// <summary>
    /// Used over an SSH channel; the caller's default OS applies when the server sends no newline
    /// extension.
    /// </summary>
    public ComponentPro.IO.RemoteServerOs c_RWB(c_BW channel, ComponentPro.IO.RemoteServerOs defaultOs, System.ComponentModel.AsyncOperation asyncOperation)
    {
        this.channel = channel;
        return Initialize(defaultOs, asyncOperation);
    }

    /// <summary>
    /// Over a bare socket, the fallback OS is 0.
    /// </summary>
    public ComponentPro.IO.RemoteServerOs c_RWB(c_ZF socket, System.ComponentModel.AsyncOperation asyncOperation)
    {
        this.socket = socket;
        return Initialize(0, asyncOperation);
    }

    /// <summary>
    /// Must finish before any other request, because most requests and the parsing of name and
    /// attribute replies read versionPacket.
    /// </summary>
    private ComponentPro.IO.RemoteServerOs Initialize(ComponentPro.IO.RemoteServerOs defaultOs, System.ComponentModel.AsyncOperation asyncOperation)
    {
        var request = new c_OW(requestedVersion);

        Send(request, asyncOperation);

        c_NL reply;

        // The version reply carries no request id, so it is read straight off the connection
        // rather than through the pending table.
        ReadPacket(out reply, null);
        client.c_X9F(request.GetType(), reply, asyncOperation);

        CheckReply(reply, typeof(c_PW));

        versionPacket = (c_PW)reply;
        versionPacket.c_BYG = mode;

        // Above version 3, strings are written and parsed as UTF-8, replacing whatever encoding is
        // current.
        if (versionPacket.c_WTD > 3)
        {
            encoding = System.Text.Encoding.UTF8;
            writeBuffer.c_MTB = System.Text.Encoding.UTF8;
        }

        ComponentPro.IO.RemoteServerOs os;

        string platform = "";

        // The newline extension decides the OS: "\r\n" means Windows, "\n" means Unix, a missing
        // value means defaultOs, and any other value means 0 with an unknown-platform note.
        switch (versionPacket.c_D1G("newline"))
        {
            case null:
                os = defaultOs;
                break;

            case "\r\n":
                os = ComponentPro.IO.RemoteServerOs.Windows;
                break;

            case "\n":
                os = ComponentPro.IO.RemoteServerOs.Unix;
                break;

            default:
                os = 0;
                platform = " - Unknown Platform";
                break;
        }

        // The posix-rename extension overrides the newline guess. For example, a server sending
        // newline "\r\n" and posix-rename "1" is treated as Unix, and c_ZYG can then use the posix
        // rename request.
        if (versionPacket.c_D1G("posix-rename@openssh.com") == "1")
        {
            os = ComponentPro.IO.RemoteServerOs.Unix;
            supportsPosixRename = true;
        }

        // Only Windows and Unix replace the suffix; in other cases the suffix from the newline
        // check stays.
        switch (os)
        {
            case ComponentPro.IO.RemoteServerOs.Windows:
                platform = " - Windows-like Platform";
                break;

            case ComponentPro.IO.RemoteServerOs.Unix:
                platform = " - Unix-like Platform";

                break;
        }

        client.c_DSC(ComponentPro.Diagnostics.TraceEventType.Information, c_CE.c_ZOB, "Found SFTP v{0}{1}.", versionPacket.c_WTD, platform);

        return os;
    }

    public c_KW c_A0G(string path, c_NX openMode, bool throwIfMissing, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_HX(id, path, openMode, versionPacket);
        c_NL reply = Execute(request, id, path, asyncOperation);

        var status = reply as c_QW;

        // Only a missing file is tolerated, and only when throwIfMissing is false; any other
        // status reply throws in CheckReply.
        if (status != null && status.c_H1G == 2 /* SSH_FX_NO_SUCH_FILE */ && throwIfMissing == false)
            return null;

        CheckReply(reply, typeof(c_RW));

        var handleReply = (c_RW)reply;

        return new c_KW(handleReply.c_VXB);
    }

    public c_KW c_AZG(string path, bool throwOnError, out c_QW status, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_TW(id, path);
        c_NL reply = Execute(request, id, path, asyncOperation);

        // Null when a handle came back; otherwise it holds the status reply.
        status = reply as c_QW;

        // With throwOnError false, any status reply gives null, even one with code 0.
        if (status != null && throwOnError == false)
            return null;

        CheckReply(reply, typeof(c_RW));

        var handleReply = (c_RW)reply;

        return new c_KW(handleReply.c_VXB);
    }

    public void c_ZUB(c_KW handle, bool ignoreErrors, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_MX(id, handle.c_TYA);

        c_NL reply;
        // The catch covers only failures while sending or waiting; a status reply with an error
        // code still throws from CheckReply below, even when ignoreErrors is true.
        try
        {
            reply = Execute(request, id, null, asyncOperation);
        }
        catch
        {
            if (ignoreErrors)
                return;

            throw;
        }

        CheckReply(reply, null);
    }

    public byte[] c_MPC(c_KW handle, long offset, int length, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_JX(id, handle.c_TYA, offset, length);
        c_NL reply = Execute(request, id, null, asyncOperation);

        var status = reply as c_QW;

        // End of file gives an empty array, so a caller reading until it gets length 0 stops
        // there.
        if (status != null && status.c_H1G == 1 /* SSH_FX_EOF */)
            return new byte[0];

        CheckReply(reply, typeof(c_SW));

        var dataReply = (c_SW)reply;

        return dataReply.c_UYA;
    }

    public void c_K1G(c_KW handle, long offset, int length, c_LW download, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();

        // The id is stored on the download before sending, because ReadData builds the reply
        // packet from it.
        download.c_N0G = id;

        var request = new c_JX(id, handle.c_TYA, offset, length);
        // Registers the download as the pending entry, so ReadPacket streams matching data replies
        // into it. c_L1G must later be called with this id to collect the result and clear the
        // entry.
        SendRequest(request, id, download, asyncOperation);
    }

    /// <summary>
    /// Waits for a reply started by c_K1G and returns 0 at end of file; otherwise it returns c_O7B
    /// from the data reply.
    /// </summary>
    public int c_L1G(uint requestId, System.ComponentModel.AsyncOperation asyncOperation)
    {
        c_NL reply = ReceiveReply(requestId, false, null);

        client.c_X9F(typeof(c_JX), reply, asyncOperation);

        var status = reply as c_QW;

        if (status != null && status.c_H1G == 1 /* SSH_FX_EOF */)
            return 0;

        CheckReply(reply, typeof(c_SW));

        var dataReply = (c_SW)reply;

        return dataReply.c_O7B;
    }

    public void c_MGA(c_KW handle, long offset, byte[] buffer, int index, int count, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_KX(id, handle.c_TYA, offset, buffer, index, count);
        c_NL reply = Execute(request, id, null, asyncOperation);

        CheckReply(reply, null);
    }

    /// <summary>
    /// Sends a write without waiting and returns its id; each id must be passed to c_R1G, which
    /// removes the entry from pending and throws on an error status.
    /// </summary>
    public uint c_Q1G(c_KW handle, long offset, byte[] buffer, int index, int count, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_KX(id, handle.c_TYA, offset, buffer, index, count);
        SendRequest(request, id, null, asyncOperation);

        return id;
    }

    public void c_R1G(uint requestId, System.ComponentModel.AsyncOperation asyncOperation)
    {
        c_NL reply = ReceiveReply(requestId, false, null);

        client.c_X9F(typeof(c_KX), reply, asyncOperation);

        CheckReply(reply, null);
    }

    public ComponentPro.Net.SftpFileInfo c_S1G(c_KW handle, ComponentPro.Net.c_HW flags, bool throwOnError, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_AX(id, handle.c_TYA, flags, versionPacket.c_WTD);
        c_NL reply = Execute(request, id, null, asyncOperation);

        var status = reply as c_QW;

        if (status != null && throwOnError == false)
            return null;

        CheckReply(reply, typeof(c_LX));

        var attributesReply = (c_LX)reply;
        return new ComponentPro.Net.SftpFileInfo(client, null, attributesReply.c_CSD);
    }

    public ComponentPro.Net.SftpFileInfo c_CZG(string path, bool followLinks, bool throwIfMissing, bool throwIfDenied, ComponentPro.Net.c_HW flags, out c_QW status, ComponentPro.IO.RemoteServerOs serverOs, string displayPath, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_ZW(id, path, followLinks, flags, versionPacket.c_WTD);
        c_NL reply = Execute(request, id, path, asyncOperation);

        status = reply as c_QW;

        // Each tolerated case returns null only when its flag is false; any other status reaches
        // CheckReply and throws.
        if (status != null)
        {
            if (status.c_H1G == 2 /* SSH_FX_NO_SUCH_FILE */ && throwIfMissing == false)
                return null;

            if (status.c_H1G == 10 /* SSH_FX_NO_SUCH_PATH */ && throwIfMissing == false)
                return null;

            if (status.c_H1G == 3 /* SSH_FX_PERMISSION_DENIED */ && throwIfDenied == false)
                return null;

            // A generic failure whose message contains "not found" (case-sensitive) is also
            // treated as missing.
            if (status.c_H1G == 4 /* SSH_FX_FAILURE */ && throwIfMissing == false && status.c_YJE.IndexOf("not found") != -1)
                return null;
        }

        CheckReply(reply, typeof(c_LX));

        var attributesReply = (c_LX)reply;
        // When displayPath is given, it names the returned entry instead of the requested path.
        return new ComponentPro.Net.SftpFileInfo(client, displayPath ?? path, attributesReply.c_CSD);
    }

    public void c_XZG(string path, ComponentPro.Net.SftpFileAttributes attributes, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_FX(id, path, attributes, versionPacket);
        c_NL reply = Execute(request, id, path, asyncOperation);

        CheckReply(reply, null);
    }

    public void c_U1G(c_KW handle, ComponentPro.Net.SftpFileAttributes attributes, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_GX(id, handle.c_TYA, attributes, versionPacket);
        c_NL reply = Execute(request, id, null, asyncOperation);

        CheckReply(reply, null);
    }

    public ComponentPro.Net.SftpFileInfo[] c_FZG(c_KW handle, string path, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_BX(id, handle.c_TYA);
        c_NL reply = Execute(request, id, path, asyncOperation);

        var status = reply as c_QW;

        // End of directory returns null, so a caller lists a directory by repeating this call
        // until it gets null.
        if (status != null && status.c_H1G == 1 /* SSH_FX_EOF */)
            return null;

        CheckReply(reply, typeof(c_CX));

        var nameReply = (c_CX)reply;

        return nameReply.c_VSD;
    }

    public void c_OZG(string path, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_YW(id, path);
        c_NL reply = Execute(request, id, path, asyncOperation);

        CheckReply(reply, null);
    }

    public void c_NZG(string path, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_XW(id, path, versionPacket);
        c_NL reply = Execute(request, id, path, asyncOperation);

        CheckReply(reply, null);
    }

    public void c_E1C(string path, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_UW(id, path);
        c_NL reply = Execute(request, id, path, asyncOperation);

        CheckReply(reply, null);
    }

    public void c_ZYG(string oldPath, string newPath, bool overwrite, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();

        c_NL request;

        // The posix rename request is sent only when overwriting is wanted and Initialize saw the
        // posix-rename extension; otherwise the standard rename request is sent.
        if (overwrite && supportsPosixRename)
            request = new c_WW(id, oldPath, newPath);
        else
            request = new c_VW(id, oldPath, newPath);

        c_NL reply = Execute(request, id, null, asyncOperation);

        CheckReply(reply, null);
    }

    public string c_QZG(string path, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_DX(id, path);
        c_NL reply = Execute(request, id, null, asyncOperation);

        CheckReply(reply, typeof(c_CX));

        var nameReply = (c_CX)reply;

        var files = nameReply.c_VSD;

        if (files.Length != 1)
            throw new ComponentPro.Net.SftpException("A name reply with a single item was expected.", ComponentPro.Net.SftpExceptionStatus.InvalidResponse);

        return files[0].FullName;
    }

    public string c_QYG(string path, System.ComponentModel.AsyncOperation asyncOperation)
    {
        uint id = NextRequestId();
        var request = new c_EX(id, path);
        c_NL reply = Execute(request, id, null, asyncOperation);

        var status = reply as c_QW;

        // A missing path gives null instead of throwing.
        if (status != null && status.c_H1G == 2 /* SSH_FX_NO_SUCH_FILE */)
            return null;

        CheckReply(reply, typeof(c_CX));

        var nameReply = (c_CX)reply;

        var files = nameReply.c_VSD;

        if (files.Length != 1)
            throw new ComponentPro.Net.SftpException("A name reply with a single item was expected.", ComponentPro.Net.SftpExceptionStatus.InvalidResponse);

        return files[0].FullName;
    }

    /// <summary>
    /// Accepts a reply only if its exact type matches expectedType; with expectedType null, only a
    /// status reply with code 0 passes. Any other status throws an SftpException built from that
    /// status, and any other packet type throws InvalidResponse. For example, an OK status where a
    /// handle was expected still throws.
    /// </summary>
    private static void CheckReply(c_NL packet, System.Type expectedType)
    {
        if (packet.GetType() == expectedType)
            return;

        var status = packet as c_QW;

        if (status == null)
            throw new ComponentPro.Net.SftpException(System.String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected reply {0} was received.", packet.GetType().Name), ComponentPro.Net.SftpExceptionStatus.InvalidResponse);

        if (status.c_H1G == 0 /* SSH_FX_OK */)
        {
            if (expectedType == null)
                return;

            throw new ComponentPro.Net.SftpException(System.String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unexpected reply {0} was received.", packet.GetType().Name), ComponentPro.Net.SftpExceptionStatus.InvalidResponse);
        }

        throw new ComponentPro.Net.SftpException(status);
    }

    private int lastActivity;

    private void Send(c_NL packet, System.ComponentModel.AsyncOperation asyncOperation)
    {
        // Serialize the request into a buffer
        lock (sendLock)
        {
            writeBuffer.SetLength(0);

            // Add 4 bytes to be filled by the packet's (not yet known) length
            writeBuffer.WriteByte(0);
            writeBuffer.WriteByte(0);
            writeBuffer.WriteByte(0);
            writeBuffer.WriteByte(0);

            packet.c_MGA(writeBuffer);

            byte[] data = writeBuffer.GetBuffer();
            // The length excludes the 4-byte prefix: a 9-byte body gives the prefix bytes 00 00 00
            // 09, and 13 bytes are sent.
            int length = (int)(writeBuffer.Length - 4);

            // Big-endian, most significant byte first.
            data[0] = (byte)((length >> 24) & 255);
            data[1] = (byte)((length >> 16) & 255);
            data[2] = (byte)((length >> 8) & 255);
            data[3] = (byte)(length & 255);

            // Send the serialized request
            if (channel != null)
                channel.c_CYB(data, 0, length + 4);
            else
                socket.c_CYB(data, 0, length + 4, System.Net.Sockets.SocketFlags.None);

            writeBuffer.SetLength(0);
        }

        // The client is notified outside the lock, after the bytes have been written.
        client.c_W9F(packet, asyncOperation);
    }

    private void SendRequest(c_NL packet, uint requestId, c_LW download, System.ComponentModel.AsyncOperation asyncOperation)
    {
        // The entry is added before sending so that a reply read by another thread finds a known
        // id. Hashtable.Add throws if the id is already pending. If the send fails, the entry is
        // removed and the exception is rethrown.
        lock (pending.SyncRoot)
        {
            pending.Add(requestId, download ?? (object)this);
        }

        try
        {
            Send(packet, asyncOperation);
        }
        catch
        {
            lock (pending.SyncRoot)
            {
                pending.Remove(requestId);
            }

            throw;
        }
    }

    /// <summary>
    /// Each synchronous operation goes through here: register the id, send, wait for the matching
    /// reply, then pass the request type and the reply to the client.
    /// </summary>
    private c_NL Execute(c_NL packet, uint requestId, string path, System.ComponentModel.AsyncOperation asyncOperation)
    {
        SendRequest(packet, requestId, null, asyncOperation);

        var reply = ReceiveReply(requestId, false, path);

        client.c_X9F(packet.GetType(), reply, asyncOperation);

        return reply;
    }

    /// <summary>
    /// Each pass first checks whether another thread already parked this reply, then reads one
    /// packet. A reply for a different outstanding id is stored in pending for its owner, and the
    /// loop continues.
    /// </summary>
    private c_NL ReceiveReply(uint requestId, bool nonBlocking, string path)
    {
        int start = System.Environment.TickCount;

        while (true)
        {
            lock (receiveLock)
            {
                c_NL packet;

                lock (pending.SyncRoot)
                {
                    packet = pending[requestId] as c_NL;

                    if (packet != null)
                    {
                        pending.Remove(requestId);
                        return packet;
                    }
                }

                // Polling happens only when nothing is buffered, because buffered bytes may
                // already hold a whole packet.
                if (nonBlocking && receivedLength == 0)
                {
                    bool readable;

                    if (channel != null)
                        readable = channel.c_GSC.Poll(0, System.Net.Sockets.SelectMode.SelectRead);
                    else
                        readable = socket.c_LOC(0, System.Net.Sockets.SelectMode.SelectRead);

                    if (!readable)
                        return null;
                }

                uint replyId = ReadPacket(out packet, path);

                lock (pending.SyncRoot)
                {
                    if (replyId == requestId)
                    {
                        pending.Remove(requestId);
                        return packet;
                    }
                    else
                    {
                        object entry = pending[replyId];

                        // A reply is rejected if its id has no entry, or if its entry already
                        // holds a reply.
                        if (entry == null || entry is c_NL)
                            throw new ComponentPro.Net.SftpException("Reply for an unknown request was received.", ComponentPro.Net.SftpExceptionStatus.InvalidResponse);

                        pending[replyId] = packet;
                    }
                }
            }

            if (nonBlocking)
                return null;

            // The timeout is checked only between packets, so one blocked read is not cut short.
            // The int subtraction still gives the right elapsed time when TickCount wraps.
            if (System.Environment.TickCount - start > timeout)
                throw new ComponentPro.Net.SftpException("Timeout exceeded.", ComponentPro.Net.SftpExceptionStatus.InvalidResponse);
        }
    }

    /// <summary>
    /// Reads until at least count bytes are buffered; one read may take more than needed, and the
    /// extra bytes stay for the next packet. For example, with a 32768-byte buffer and count
    /// 100000, the buffer grows to 65536 and then 131072, and the bytes already received are kept.
    /// </summary>
    private void FillBuffer(int count)
    {
        while (receivedLength < count)
        {
            if (count > receiveBuffer.Length)
            {
                int newSize = receiveBuffer.Length;
                while (newSize < count)
                    newSize *= 2;

                var newBuffer = new byte[newSize];

                System.Array.Copy(receiveBuffer, 0, newBuffer, 0, receivedLength);

                receiveBuffer = newBuffer;
            }

            // Receive if we don't have enough bytes
            int received;

            if (channel != null)
                received = channel.c_HYB(receiveBuffer, receivedLength, receiveBuffer.Length - receivedLength);
            else
                received = socket.c_HYB(receiveBuffer, receivedLength, receiveBuffer.Length - receivedLength, System.Net.Sockets.SocketFlags.None);

            // A zero-byte read means the other side closed the stream.
            if (received == 0)
                throw new ComponentPro.Net.SftpException("The server has closed the connection.", ComponentPro.Net.SftpExceptionStatus.ConnectionClosed);

            lastActivity = System.Environment.TickCount;
            receivedLength += received;
        }
    }

    /// <summary>
    /// Reads a big-endian unsigned 32-bit value; for example, bytes 00 00 01 02 give 258.
    /// </summary>
    public static uint c_NRC(byte[] buffer, int offset)
    {
        uint value = ((uint)buffer[offset] << 24) + ((uint)buffer[offset + 1] << 16) + ((uint)buffer[offset + 2] << 8) + buffer[offset + 3];

        return value;
    }

    /// <summary>
    /// Returns the reply's request id (0 for a version reply) and the parsed packet, then removes
    /// that packet's bytes from the buffer.
    /// </summary>
    private uint ReadPacket(out c_NL packet, string path)
    {
        uint length;
        int packetLength;

        while (true)
        {
            FillBuffer(4);

            length = c_NRC(receiveBuffer, 0);

            // At least 5 bytes are needed: the type byte plus a 4-byte id or version. The
            // packetLength > 4 test catches lengths whose int cast is negative: 0xFFFFFFFF becomes
            // -1, giving 3.
            if (length >= 5)
            {
                packetLength = (int)length + 4;

                if (packetLength > 4 && packetLength <= MaxPacketLength)
                {
                    FillBuffer(packetLength);
                    break;
                }
            }

            // We cannot read this data. If this is not the initialization sequence, throw an exception
            if (versionPacket != null)
                throw new ComponentPro.Net.SftpException(System.String.Format("Message with invalid length {0} was received.", length), ComponentPro.Net.SftpExceptionStatus.InvalidResponse);

            // Init sequence
            receivedLength = 0;
        }

        byte type = receiveBuffer[4];
        uint replyId;

        if (type == 2 /* SSH_FXP_VERSION */)
            replyId = 0;
        else
            replyId = c_NRC(receiveBuffer, 5);

        try
        {
            // Optimize - bypass 'return' packet initialization
            if (type == 103 /* SSH_FXP_DATA */)
            {
                // Streaming applies only when the pending entry is a download; otherwise the data
                // reply is built normally below.
                c_LW download;

                lock (pending.SyncRoot)
                {
                    download = pending[replyId] as c_LW;
                }

                if (download != null)
                {
                    packet = ReadData(download, receiveBuffer, 4, packetLength - 4);
                    client.c_J6F();
                    return replyId;
                }
            }

            switch (type)
            {
                case 2 /* SSH_FXP_VERSION */:
                    packet = new c_PW(receiveBuffer, 4, packetLength - 4, encoding);
                    break;

                case 101 /* SSH_FXP_STATUS */:
                    packet = new c_QW(receiveBuffer, 4, packetLength - 4, encoding);
                    break;

                case 102 /* SSH_FXP_HANDLE */:
                    packet = new c_RW(receiveBuffer, 4, packetLength - 4, encoding);
                    break;

                case 103 /* SSH_FXP_DATA */:
                    packet = new c_SW(receiveBuffer, 4, packetLength - 4, encoding);
                    break;

                case 104 /* SSH_FXP_NAME */:
                    packet = new c_CX(client, path, receiveBuffer, 4, packetLength - 4, encoding, versionPacket.c_WTD, fixedEncoding);
                    break;

                case 105 /* SSH_FXP_ATTRS */:
                    packet = new c_LX(receiveBuffer, 4, packetLength - 4, encoding, versionPacket.c_WTD);
                    break;

                default:
                    throw new ComponentPro.Net.SftpException(System.String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unsupported reply {0} was received.", type), ComponentPro.Net.SftpExceptionStatus.InvalidResponse);
            }
        }
        finally
        {
            // Runs on every exit, including the early streaming return and parse exceptions, so a
            // consumed packet never stays in the buffer.
            receivedLength -= packetLength;
            System.Array.Copy(receiveBuffer, packetLength, receiveBuffer, 0, receivedLength);
        }

        client.c_J6F();
        return replyId;
    }

    /// <summary>
    /// Writes a data reply's payload to the download's output, skipping the type byte, the 4-byte
    /// id and the 4-byte count. Write errors are stored in c_J2B instead of being thrown, so the
    /// shared receive loop keeps running, and a data reply carrying the count is returned either
    /// way.
    /// </summary>
    private c_NL ReadData(c_LW download, byte[] buffer, int offset, int length)
    {
        // 9 bytes is the minimum: type byte, id and count.
        if (length < 9)
            throw new System.InvalidOperationException("Not enough data.");

        offset += 5;
        length -= 5;

        int count = (int)c_NRC(buffer, offset);

        offset += 4;
        length -= 4;

        if (count > MaxDataLength || count < 0)
            throw new System.InvalidOperationException("Data too long.");

        if (count > length)
            throw new System.InvalidOperationException("Not enough data.");

        try
        {
            var state = download.c_W0A;

            if (state.c_K0G == false)
            {
                System.IO.Stream output = state.c_G0G;

                // In this mode, each LF not preceded by CR is written as CR LF. c_J0G keeps the
                // last byte across replies, so a CR that ends one chunk and an LF that starts the
                // next are not doubled. For example, "a\nb" after a non-CR byte is written as "a",
                // CR, LF, "b".
                if (state.c_H0G)
                {
                    int written = offset;

                    for (int i = 0; i < count; i++)
                    {
                        int position = i + offset;

                        if (buffer[position] == 10 && state.c_J0G != 13)
                        {
                            output.Write(buffer, written, position - written);
                            output.WriteByte(13);
                            output.WriteByte(10);

                            written = position + 1;
                        }

                        state.c_J0G = buffer[position];
                    }

                    output.Write(buffer, written, count + offset - written);
                }
                else
                {
                    output.Write(buffer, offset, count);
                }

                // When the count differs from c_K9A, c_K0G is set, and later data replies for this
                // download are no longer written.
                if (download.c_K9A != count)
                    state.c_K0G = true;
            }
        }
        catch (System.Exception error)
        {
            download.c_J2B = error;
        }

        return new c_SW(download.c_N0G, count);
    }
}
