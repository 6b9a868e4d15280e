/*
 * Runs an SFTP session over either a raw socket or an SSH channel, whichever Init supplied. Each
 * operation takes a fresh request id, serializes a packet with a 4-byte big-endian length prefix,
 * records it in a pending dictionary and waits for the reply carrying that id. Replies may arrive
 * in any order. The thread that is reading parks replies meant for other ids in their pending
 * entries, which lets the Begin/End read and write pairs keep several requests in flight. Status
 * replies become exceptions in EnsureValidResponse unless a method maps particular status codes to
 * null.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using ComponentPro.Net;
using ComponentPro.IO;

internal partial class c_bo {
    /// <summary>
    /// Pending requests keyed by id. An entry lives from AddSftpRequest until WaitForResponse
    /// removes it along with its reply, and access is guarded by locking the dictionary itself.
    /// </summary>
    private readonly Dictionary<uint, c_bn> sftpRequestDictionary = new Dictionary<uint, c_bn>();
    /// <summary>
    /// Starts at 32 KiB; EnsureReceived doubles it as needed, and receivedCount says how many bytes
    /// at its start are valid.
    /// </summary>
    private byte[] receiveBuffer = new byte[32 * 1024];
    private c_b channel;
    private bool useStatVfsExtension;
    private System.Text.Encoding encoding;
    /// <summary>
    /// Environment.TickCount of the most recent received data. It is seeded in the constructor so
    /// that it has a value before any reply arrives.
    /// </summary>
    private int lastResponse;
    private int maxVersion;
    private bool linkExtensionSupported;
    private int receivedCount;
    /// <summary>
    /// Advanced only through Interlocked.Increment in GenerateRequestId, so concurrent callers get
    /// distinct ids.
    /// </summary>
    private int requestCounter;
    private bool revertSymlinkArguments;
    /// <summary>
    /// sendLock serializes use of the shared writer. receiveLock lets only one thread read from the
    /// transport at a time.
    /// </summary>
    private readonly object sendLock = new object();
    private readonly object receiveLock = new object();
    private readonly c_ez writer;
    private ComponentPro.Net.SftpServerBrand serverBrand;
    private readonly ComponentPro.Net.Sftp client;
    private ComponentPro.Net.ISocket socket;
    /// <summary>
    /// In milliseconds; 60 seconds unless the Timeout setter changes it.
    /// </summary>
    private int timeout = 60 * 1000;
    private c_be versionInfo;
    /// <summary>
    /// When true, the Encoding setter does nothing.
    /// </summary>
    private bool encodingFixed;

    /// <summary>
    /// Server brand overrides: OpenSsh and ModSftp force reversed symlink arguments whatever the
    /// config says. WsFtp forces UTF-8 and locks it. JScape starts with UTF-8 but can still be
    /// changed later through Encoding.
    /// </summary>
    public c_bo(ComponentPro.Net.Sftp sftp, System.Text.Encoding enc, ComponentPro.Net.SftpServerBrand brand) {
        revertSymlinkArguments = sftp.Config.RevertSymlinkArguments;
        switch (brand) {
            case ComponentPro.Net.SftpServerBrand.OpenSsh:
            case ComponentPro.Net.SftpServerBrand.ModSftp:
                revertSymlinkArguments = true;
                break;
            case ComponentPro.Net.SftpServerBrand.WsFtp:
                encodingFixed = true;
                enc = System.Text.Encoding.UTF8;
                break;
            case ComponentPro.Net.SftpServerBrand.JScape:
                enc = System.Text.Encoding.UTF8;
                break;
        }
        client = sftp;
        encoding = enc;
        writer = new c_ez(enc);
        // The highest protocol version offered is 4 only when EnableSftp4 is set, otherwise 3.
        maxVersion = sftp.Config.EnableSftp4 ? 4 : 3;
        serverBrand = brand;
        lastResponse = System.Environment.TickCount;
    }

    public void CloseHandle(c_bp fileHandle, bool ignoreErrors, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_f request = new c_f(id, fileHandle.Value);
        c_fc response;
        try {
            response = ExecuteRequest(request, id, null, asyncOperation);
        } catch {
            // ignoreErrors only covers exceptions from sending and waiting; a reply with a
            // non-zero status still throws from EnsureValidResponse below.
            if (!ignoreErrors) {
                throw;
            }
            return;
        }
        EnsureValidResponse(response, null);
    }

    /// <summary>
    /// One of the two Init overloads must run before any request, because SendRequest and
    /// EnsureReceived use whichever of socket or channel was set.
    /// </summary>
    public ComponentPro.IO.RemoteServerOs Init(ComponentPro.Net.ISocket socket, ComponentPro.AsyncOperation asyncOperation) {
        this.socket = socket;
        return c_9fc6f4b6(RemoteServerOs.Unknown, asyncOperation);
    }

    public ComponentPro.IO.RemoteServerOs Init(c_b sshConnection, ComponentPro.IO.RemoteServerOs remoteServerOs, ComponentPro.AsyncOperation asyncOperation) {
        channel = sshConnection;
        return c_9fc6f4b6(remoteServerOs, asyncOperation);
    }

    public void Link(string path, string targetPath, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        // The packet is given revertSymlinkArguments, which comes from the config or the server
        // brand in the constructor.
        c_g request = new c_g(id, path, targetPath, revertSymlinkArguments);
        c_fc response = ExecuteRequest(request, id, null, asyncOperation);
        EnsureValidResponse(response, null);
    }

    /// <summary>
    /// Completes a BeginReadFile using the id that BeginReadFile stored in the read state. A status
    /// with code 1 yields null instead of throwing; any other status throws.
    /// </summary>
    public int? EndReadFile(uint id, ComponentPro.AsyncOperation asyncOperation) {
        c_fc response = WaitForResponse(id, false, null);
        client.c_e9684c06(5, response, asyncOperation);
        c_bc rejected = response as c_bc;
        if (rejected != null && rejected.Code == 1) {
            return null;
        }
        EnsureValidResponse(response, typeof(c_h));
        c_h handle = (c_h) response;
        return handle.Length;
    }

    public void EndWriteFile(uint id, ComponentPro.AsyncOperation asyncOperation) {
        c_fc response = WaitForResponse(id, false, null);
        client.c_e9684c06(6, response, asyncOperation);
        EnsureValidResponse(response, null);
    }

    /// <summary>
    /// Synchronous round trip: the request is registered and sent, the call blocks until the reply
    /// with this id arrives, and then the request's a value and the reply are passed to the client.
    /// </summary>
    private c_fc ExecuteRequest(c_fc request, uint id, string path, ComponentPro.AsyncOperation asyncOperation) {
        AddSftpRequest(request, id, null, asyncOperation);
        c_fc response = WaitForResponse(id, false, path);
        client.c_e9684c06(request.a, response, asyncOperation);
        return response;
    }

    /// <summary>
    /// Writes a data reply straight into the read target's stream instead of returning bytes. It
    /// skips 5 header bytes and reads a 4-byte big-endian data length, so at least 9 bytes are
    /// required. With count 50, only 41 bytes follow the length, so a length of 100 throws.
    /// </summary>
    private c_fc ParseResponse(c_bi read, byte[] buffer, int offset, int count) {
        if (count < 9) {
            throw new InvalidOperationException("Not enough data.");
        }
        int dataIndex = offset + 5;
        int usefulDataBytesLeft = count - 5;
        int length = (int) GetBigEndianValue(buffer, dataIndex);
        dataIndex += 4;
        usefulDataBytesLeft -= 4;
        // Caps the payload at 65536 bytes; a negative length comes from casting a value of 2^31 or
        // more to int.
        if (length > 65536 || length < 0) {
            throw new InvalidOperationException("Data too long.");
        }
        if (length > usefulDataBytesLeft) {
            throw new InvalidOperationException("Not enough data.");
        }
        try {
            c_bg target = read.ib;
            // Once target.b is set, later data for this target is still parsed for its length but
            // no longer written.
            if (!target.b) {
                Stream stream = target.hz;
                // In this mode a bare LF is written as CR LF. target.hy keeps the last byte seen,
                // even across replies, so an LF preceded by a CR is left alone. "A\nB" becomes
                // "A\r\nB", while "A\r\nB" is written unchanged.
                if (target.a) {
                    int startOfSegment = dataIndex;
                    for (int i = 0; i < length; i++) {
                        int c = i + dataIndex;
                        if (buffer[c] == '\n') {
                            if (target.hy != '\r') {
                                stream.Write(buffer, startOfSegment, c - startOfSegment);
                                stream.WriteByte(13); // Cr
                                stream.WriteByte(10); // Lf
                                startOfSegment = c + 1;
                            }
                        }
                        target.hy = buffer[c];
                    }
                    // Writes whatever follows the last converted LF, or the whole payload if there
                    // was none.
                    stream.Write(buffer, startOfSegment, length + dataIndex - startOfSegment);
                }
                else {
                    stream.Write(buffer, dataIndex, length);
                }
                // A payload whose length differs from read.a marks the target done, which stops
                // writes for later replies.
                if (read.a != length) {
                    target.b = true;
                }
            }
        } catch (Exception ex) {
            read.ia = ex;
        }
        // The returned reply carries only the id and the byte count, because the bytes themselves
        // have already gone to the stream.
        return new c_h(read.id, length);
    }

    public void SetFileAttributes(c_bp fileHandle, SftpFileAttributes attributes, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_i request = new c_i(id, fileHandle.Value, attributes, versionInfo);
        c_fc response = ExecuteRequest(request, id, null, asyncOperation);
        EnsureValidResponse(response, null);
    }

    public SftpFileInfo FileStatus(c_bp fileHandle, c_c flags, bool throwOnError, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_j request = new c_j(id, fileHandle.Value, flags, versionInfo.Version);
        c_fc response = ExecuteRequest(request, id, null, asyncOperation);
        c_bc rejected = response as c_bc;
        // With throwOnError false, any status reply returns null, even code 0. With it true, a
        // code-0 status still throws in EnsureValidResponse, because an attribute reply was
        // expected.
        if (rejected != null && !throwOnError) {
            return null;
        }
        EnsureValidResponse(response, typeof(c_d));
        c_d attributeResponse = (c_d) response;
        return new SftpFileInfo(null, null, attributeResponse.Attributes);
    }

    public byte[][] CalculateChecksum(string filePath, string path, long offset, long length, int blockSize, out ComponentPro.IO.FileChecksumType algo, out ComponentPro.Net.SftpException ex, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_bz request = new c_bz(id, filePath, path, offset, length, blockSize);
        c_fc response = ExecuteRequest(request, id, filePath, asyncOperation);
        c_bc rejected = response as c_bc;
        // Any status reply becomes an SftpException returned through ex instead of being thrown;
        // algo is Undefined and the result is null.
        if (rejected != null) {
            algo = ComponentPro.IO.FileChecksumType.Undefined;
            ex = new SftpException(rejected);
            return null;
        }
        EnsureValidResponse(response, request.SftpPacketType);
        c_k checksumResponse = (c_k) response;
        algo = checksumResponse.Algorithm;
        ex = null;
        return checksumResponse.Checksum.ToArray();
    }

    private uint GenerateRequestId() {
        // Masking keeps ids in 1..2^31-1. When the counter wraps, Increment gives int.MinValue,
        // which masks to 0; 0 is replaced by 0x80000000, so id 0 is never issued, and the next
        // call yields 1 again.
        uint id = (uint) (System.Threading.Interlocked.Increment(ref requestCounter) & int.MaxValue);
        if (id == 0) {
            id = 0x80000000;
        }
        return id;
    }

    public SftpFileSystemInfo ExtendedInformation(string path, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_e request;
        // The flag picks which request type is sent; the expected reply type then comes from that
        // request's SftpPacketType.
        if (useStatVfsExtension) {
            request = new c_ca(id, path);
        }
        else {
            request = new c_cc(id, path);
        }
        c_fc response = ExecuteRequest(request, id, path, asyncOperation);
        EnsureValidResponse(response, request.SftpPacketType);
        c_l statFsResponse = (c_l) response;
        return statFsResponse.c_556abf56();
    }

    public void CreateDirectory(string path, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_o request = new c_o(id, path, versionInfo);
        c_fc response = ExecuteRequest(request, id, path, asyncOperation);
        EnsureValidResponse(response, null);
    }

    public c_bp Open(string filePath, c_bq access, bool throwOnError, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_q request = new c_q(id, filePath, access, versionInfo);
        c_fc response = ExecuteRequest(request, id, filePath, asyncOperation);
        c_bc rejected = response as c_bc;
        // Only code 2 with throwOnError false returns null; every other status throws.
        if (rejected != null && rejected.Code == 2 && !throwOnError) {
            return null;
        }
        EnsureValidResponse(response, typeof(c_m));
        c_m handleResponse = (c_m) response;
        return new c_bp(handleResponse.Handle);
    }

    public c_bp OpenDirectory(string dirPath, bool throwOnError, out c_bc status, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_r request = new c_r(id, dirPath);
        c_fc response = ExecuteRequest(request, id, dirPath, asyncOperation);
        // status receives the reply whenever it is a status, even when the method goes on to
        // throw, and is null for a handle reply.
        status = response as c_bc;
        if (status != null && !throwOnError) {
            return null;
        }
        EnsureValidResponse(response, typeof(c_m));
        c_m handleResponse = (c_m) response;
        return new c_bp(handleResponse.Handle);
    }

    public byte[] ReadFile(c_bp fileHandle, long offset, int length, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_t request = new c_t(id, fileHandle.Value, offset, length);
        c_fc response = ExecuteRequest(request, id, null, asyncOperation);
        c_bc rejected = response as c_bc;
        // Code 1 yields null, which the read loop of the stream type treats as a signal to stop
        // reading.
        if (rejected != null && rejected.Code == 1) {
            return null;
        }
        EnsureValidResponse(response, typeof(c_h));
        c_h dataResponse = (c_h) response;
        return dataResponse.Data;
    }

    public SftpFileInfo[] ReadDirectory(c_bp fileHandle, string fullPath, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_u request = new c_u(id, fileHandle.Value);
        c_fc response = ExecuteRequest(request, id, fullPath, asyncOperation);
        c_bc rejected = response as c_bc;
        // Code 1 yields null instead of an exception, so a listing loop can stop without catching
        // one.
        if (rejected != null && rejected.Code == 1) {
            return null;
        }
        EnsureValidResponse(response, typeof(c_p));
        c_p nameResponse = (c_p) response;
        return nameResponse.Items;
    }

    public string ReadLink(string path, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_v request = new c_v(id, path);
        c_fc response = ExecuteRequest(request, id, path, asyncOperation);
        EnsureValidResponse(response, typeof(c_p));
        c_p nameResponse = (c_p) response;
        SftpFileInfo[] items = nameResponse.Items;
        // A name reply must hold exactly one entry; an empty list or several entries both throw.
        if (items.Length != 1) {
            throw new SftpException("A name reply with a single item was expected.", SftpExceptionStatus.InvalidResponse);
        }
        return items[0].FullName;
    }

    public string RealPath(string path, bool throwOnFailure, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_w request = new c_w(id, path);
        // Unlike most path requests, no path is passed on for reading the reply.
        c_fc response = ExecuteRequest(request, id, null, asyncOperation);
        c_bc rejected = response as c_bc;
        if (rejected != null) {
            // Code 2 always yields null. Code 4 yields null only when throwOnFailure is false, so
            // with throwOnFailure set a code-4 status throws.
            if (rejected.Code == 2 || (!throwOnFailure && rejected.Code == 4)) {
                return null;
            }
        }
        EnsureValidResponse(response, typeof(c_p));
        c_p nameResponse = (c_p) response;
        SftpFileInfo[] items = nameResponse.Items;
        if (items.Length != 1) {
            throw new SftpException("A name reply with a single item was expected.", SftpExceptionStatus.InvalidResponse);
        }
        return items[0].FullName;
    }

    /// <summary>
    /// Makes sure at least len bytes are buffered, growing the buffer by doubling first: with 32768
    /// bytes and len 70000, it becomes 65536 and then 131072. Existing bytes are copied over, and a
    /// read may bring in more than len bytes, all of which count in receivedCount.
    /// </summary>
    private void EnsureReceived(int len) {
        if (len > receiveBuffer.Length) {
            int newReceiveBufferLength = receiveBuffer.Length;
            while (newReceiveBufferLength < len) {
                newReceiveBufferLength *= 2;
            }
            byte[] newReceiveBuffer = new byte[newReceiveBufferLength];
            System.Array.Copy(receiveBuffer, 0, newReceiveBuffer, 0, receivedCount);
            receiveBuffer = newReceiveBuffer;
        }
        while (receivedCount < len) {
            int received;
            if (channel != null) {
                received = channel.c_210d955d(receiveBuffer, receivedCount, receiveBuffer.Length - receivedCount);
            }
            else {
                received = socket.Receive(receiveBuffer, receivedCount, receiveBuffer.Length - receivedCount, SocketFlags.None);
            }
            // A zero-byte receive means the peer closed the connection, so the method throws
            // rather than looping forever.
            if (received == 0) {
                throw new SftpException("The server has closed the connection.", ComponentPro.Net.SftpExceptionStatus.ConnectionClosed);
            }
            lastResponse = System.Environment.TickCount;
            receivedCount += received;
        }
    }

    /// <summary>
    /// Returns the reply for id, reading replies for other ids along the way and parking them. When
    /// canWait is true it polls: it returns null at once if nothing is ready, and at most one reply
    /// is read per call.
    /// </summary>
    private c_fc WaitForResponse(uint id, bool canWait, string path) {
        int startTickCount = System.Environment.TickCount;
        while (true) {
            // receiveLock covers the whole check-then-read cycle. The dictionary lock is taken
            // inside it, and also on its own by AddSftpRequest, so the lock order is always
            // receiveLock first.
            lock (receiveLock) {
                lock (sftpRequestDictionary) {
                    // The indexer throws KeyNotFoundException if id is not pending, for example
                    // when its reply was already consumed.
                    c_bn pending = sftpRequestDictionary[id];
                    c_fc stored = pending.b;
                    // Another thread may have parked this reply while this one waited for
                    // receiveLock.
                    if (stored != null) {
                        sftpRequestDictionary.Remove(id);
                        return stored;
                    }
                }
                // Poll with a zero wait only checks readability; returning null here avoids
                // blocking a polling caller when nothing is buffered.
                if (canWait && receivedCount == 0) {
                    bool readable;
                    if (channel != null) {
                        readable = channel.Inner.Poll(0, ComponentPro.Net.SocketSelectMode.Read);
                    }
                    else {
                        readable = socket.Poll(0, ComponentPro.Net.SocketSelectMode.Read);
                    }
                    if (!readable) {
                        return null;
                    }
                }
                c_fc response;
                uint responseId = c_8c0b59c4(out response, path);
                lock (sftpRequestDictionary) {
                    if (responseId == id) {
                        sftpRequestDictionary.Remove(id);
                        return response;
                    }
                    c_bn other;
                    // A reply whose id has no entry, or whose entry already holds a reply, is
                    // treated as a protocol error.
                    if (!sftpRequestDictionary.TryGetValue(responseId, out other) || (other.b != null)) {
                        throw new SftpException("Reply for an unknown request was received.", ComponentPro.Net.SftpExceptionStatus.InvalidResponse);
                    }
                    other.b = response;
                }
            }
            if (canWait) {
                return null;
            }
            // The timeout is measured from when the call began and is checked once per pass, after
            // a reply for another request has been parked.
            if (System.Environment.TickCount - startTickCount > timeout) {
                throw new SftpException("Timeout exceeded.", ComponentPro.Net.SftpExceptionStatus.InvalidResponse);
            }
        }
    }

    public void Remove(string path, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_x request = new c_x(id, path);
        c_fc response = ExecuteRequest(request, id, path, asyncOperation);
        EnsureValidResponse(response, null);
    }

    public void SymLink(string target, string linkPath, bool canCreateLink, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_fc request;
        // The c_s request is used only when the caller allows it and linkExtensionSupported is
        // set; otherwise c_y is sent.
        if (canCreateLink && linkExtensionSupported) {
            request = new c_s(id, target, linkPath);
        }
        else {
            request = new c_y(id, target, linkPath);
        }
        c_fc response = ExecuteRequest(request, id, null, asyncOperation);
        EnsureValidResponse(response, null);
    }

    public void RemoveFile(string path, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_z request = new c_z(id, path);
        c_fc response = ExecuteRequest(request, id, path, asyncOperation);
        EnsureValidResponse(response, null);
    }

    /// <summary>
    /// The entry is added before sending so that a fast reply, read by another thread, finds its
    /// slot. If sending fails, the entry is removed and the exception is rethrown; the lock is
    /// released as the throw leaves it.
    /// </summary>
    private void AddSftpRequest(c_fc request, uint id, c_bi extendedRead, ComponentPro.AsyncOperation asyncOperation) {
        lock (sftpRequestDictionary) {
            sftpRequestDictionary.Add(id, new c_bn(request, extendedRead));
        }
        try {
            SendRequest(request, asyncOperation);
        }
        catch {
            lock (sftpRequestDictionary) {
                sftpRequestDictionary.Remove(id);
                throw;
            }
        }
    }

    private void SendRequest(c_fc request, ComponentPro.AsyncOperation asyncOperation) {
        byte[] buffer;
        int length;
        lock (sendLock) {
            // Four placeholder bytes reserve room for the length prefix, which is filled in after
            // the request has serialized itself.
            writer.SetLength(0);
            writer.WriteByte(0);
            writer.WriteByte(0);
            writer.WriteByte(0);
            writer.WriteByte(0);
            request.c_759a07c9(writer);
            buffer = writer.GetBuffer();
            // The length excludes the prefix itself. A 13-byte body gives a writer length of 17
            // and a prefix of 00 00 00 0D, and 17 bytes are sent.
            length = (int) writer.Length - 4;
            buffer[0] = (byte) ((length >> 0x18) & 0xff);
            buffer[1] = (byte) ((length >> 0x10) & 0xff);
            buffer[2] = (byte) ((length >> 8) & 0xff);
            buffer[3] = (byte) (length & 0xff);
            // Only length + 4 bytes are sent, because the writer's buffer can be larger than the
            // data it holds.
            if (channel != null) {
                channel.c_31c59141(buffer, 0, length + 4);
            }
            else {
                socket.Send(buffer, 0, length + 4, SocketFlags.None);
            }
            writer.SetLength(0);
        }
        // The client is notified after sendLock is released, so the notification does not hold up
        // other senders.
        client.c_8156d3fe(request, asyncOperation);
    }

    public void SetAttributes(string path, SftpFileAttributes attributes, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_ba request = new c_ba(id, path, attributes, versionInfo);
        c_fc response = ExecuteRequest(request, id, path, asyncOperation);
        EnsureValidResponse(response, null);
    }

    public uint SendKeepAlive() {
        uint id = GenerateRequestId();
        // Sends the same request type that RealPath uses, for ".", without waiting; the returned
        // id can then be polled with IsRequestComplete.
        c_w request = new c_w(id, ".");
        AddSftpRequest(request, id, null, null);
        return id;
    }

    public void BeginReadFile(c_bp fileHandle, long offset, int length, c_bi extendedRead, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        // The id is stored before registration so that ParseResponse can tag its reply with
        // read.id, and the caller has it for EndReadFile.
        extendedRead.id = id;
        c_t request = new c_t(id, fileHandle.Value, offset, length);
        AddSftpRequest(request, id, extendedRead, asyncOperation);
    }

    /// <summary>
    /// Returns the id so the caller can pass it to EndWriteFile once it has queued more writes.
    /// </summary>
    public uint BeginWriteFile(c_bp fileHandle, long offset, byte[] buffer, int index, int count, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_bf request = new c_bf(id, fileHandle.Value, offset, buffer, index, count);
        AddSftpRequest(request, id, null, asyncOperation);
        return id;
    }

    public SftpFileInfo GetFile(string path, bool readLink, bool throwOnError, bool throwOnAccessDenied, c_c flags, out c_bc status, ComponentPro.IO.RemoteServerOs os, string fullPath, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_bb request = new c_bb(id, path, readLink, flags, versionInfo.Version);
        c_fc response = ExecuteRequest(request, id, path, asyncOperation);
        status = response as c_bc;
        if (status != null) {
            // Codes 2 and 10 yield null when throwOnError is false. Code 3 is governed only by
            // throwOnAccessDenied.
            if ((status.Code == 2) && !throwOnError) {
                return null;
            }
            if ((status.Code == 10) && !throwOnError) {
                return null;
            }
            if ((status.Code == 3) && !throwOnAccessDenied) {
                return null;
            }
            // Code 4 yields null only if the message contains "not found", matched with ordinal,
            // case-sensitive comparison.
            if ((status.Code == 4) && !throwOnError && (status.Message.IndexOf("not found", StringComparison.Ordinal) != -1)) {
                return null;
            }
        }
        EnsureValidResponse(response, typeof(c_d));
        c_d attributeResponse = (c_d) response;
        // The resulting info uses fullPath when one is given, and the request path otherwise.
        return new SftpFileInfo(client, fullPath ?? path, attributeResponse.Attributes);
    }

    /// <summary>
    /// Passes when the reply has the expected type. Otherwise, a non-status reply throws, and a
    /// status with a non-zero code throws an exception built from that status. A code-0 status
    /// passes only when expectedType is null, so null means "a success status is the expected
    /// reply".
    /// </summary>
    private static void EnsureValidResponse(c_fc response, Type expectedType) {
        if (response.GetType() != expectedType) {
            c_bc statusResponse = response as c_bc;
            if (statusResponse == null) {
                throw new SftpException(System.String.Format("Unexpected reply {0} was received.", response.GetType().Name), SftpExceptionStatus.InvalidResponse);
            }
            if (statusResponse.Code != 0) {
                throw new SftpException(statusResponse);
            }
            if (expectedType != null) {
                throw new SftpException(System.String.Format("Unexpected reply {0} was received.", response.GetType().Name), SftpExceptionStatus.InvalidResponse);
            }
        }
    }

    /// <summary>
    /// Reads four bytes, most significant first: 00 00 01 02 gives 258. Fewer than four bytes from
    /// startIndex makes the array access throw.
    /// </summary>
    public static uint GetBigEndianValue(byte[] buffer, int startIndex) {
        uint value = (((uint) buffer[startIndex]) << 0x18) + (((uint) buffer[startIndex + 1]) << 0x10) + (((uint) buffer[startIndex + 2]) << 8) + buffer[startIndex + 3];
        return value;
    }

    public bool IsRequestComplete(uint id) {
        c_fc response = WaitForResponse(id, true, null);
        // A true result consumes the reply, so the same id cannot be checked again: the dictionary
        // lookup would throw.
        if (response == null) {
            return false;
        }
        client.c_e9684c06(0x10, response, null);
        return true;
    }

    /// <summary>
    /// Sends a single write request with no chunking; callers must split large buffers themselves.
    /// </summary>
    public void Write(c_bp fileHandle, long offset, byte[] buffer, int index, int count, ComponentPro.AsyncOperation asyncOperation) {
        uint id = GenerateRequestId();
        c_bf request = new c_bf(id, fileHandle.Value, offset, buffer, index, count);
        c_fc response = ExecuteRequest(request, id, null, asyncOperation);
        EnsureValidResponse(response, null);
    }

    public System.Text.Encoding Encoding {
        set {
            // When the encoding is locked, the change is ignored. Otherwise the writer is updated
            // too, so requests sent later serialize strings with the new encoding.
            if (encodingFixed) {
                return;
            }
            encoding = value;
            writer.Encoding = value;
        }
    }

    /// <summary>
    /// An Environment.TickCount value; subtracting it from the current TickCount gives the
    /// milliseconds since data last arrived.
    /// </summary>
    public int LastResponse {
        get {
            return lastResponse;
        }
    }

    public int Timeout {
        set {
            timeout = value;
        }
    }

    public int Version {
        get {
            return versionInfo.Version;
        }
    }
}
