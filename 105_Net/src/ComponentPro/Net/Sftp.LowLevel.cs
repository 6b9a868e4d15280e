/*
 * Carries out the SFTP work under the public Sftp API: connection health checks and keep-alives,
 * pipelined download and upload loops, stat and checksum queries, file and directory handles,
 * authentication and exception translation. Most operations take the lock only to check the
 * connection, copy the current sftpSession and resolve the path, then make the network calls
 * outside the lock. SocketException and SecureShellException are turned into SftpException by the
 * ReplaceException overloads that also reset the session, while other exceptions go through
 * ProcessException and are rethrown unchanged. Transfers store several per-server quirks in
 * _serverBrand and _serverOs, which set packet sizes, truncation strategy and CRLF conversion.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Globalization;
using System.Collections;
using System.IO;
using System.ComponentModel;
using ComponentPro.Diagnostics;
using ComponentPro;
using ComponentPro.IO;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Security;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net
{
    public partial class Sftp : FileSystem, ISecureShellClient
    {
        /// <summary>
        /// Checks the connection's health and sends keep-alives. It returns a SocketException with
        /// ConnectionReset when the main socket, the shell channel or the server's replies show the
        /// link is gone, and null when it still looks usable; in the reset cases the session has
        /// already been reset.
        /// </summary>
        private SocketException GetError(AsyncOperation async)
        {
            // The disposed check and CheckSession run under the lock, but the probes below work on
            // local copies of the fields and so run outside it.
            lock (_lockObj)
            {
                if (_state == RemoteFileSystemState.Disposed)
                {
                    throw new ObjectDisposedException(objectName);
                }
                CheckSession();
            }
            try
            {
                ISocket socket = _MainChannel;
                // A null main channel is not treated as a failure here; only a socket whose
                // SocketHelper state is not Available counts as closed.
                if (socket != null && SocketHelper.GetState(socket) != SocketState.Available)
                {
                    TraceLog(TraceEventType.Verbose, 0, "Connection has been closed.");
                    ResetSession(null, false);
                    return new SocketException((int)SocketError.ConnectionReset);
                }
                SecureShellChannel channel = _shellChannel;
                if (channel != null)
                {
                    // A zero-length Send probes the channel, so a closed channel is seen through
                    // its State right after the send rather than on the next real transfer.
                    if (channel.State == SecureShellChannelState.Transmit)
                    {
                        channel.Send(new byte[0], 0, 0);
                    }

                    if (channel.State != SecureShellChannelState.Transmit)
                    {
                        TraceLog(TraceEventType.Verbose, 0, "SSH channel has been closed.");
                        ResetSession(null, false);
                        return new SocketException((int)SocketError.ConnectionReset);
                    }
                }
                SftpServerSession transport = sftpSession;
                if (transport != null)
                {
                    // Global-request keep-alive as a small state machine: with no request pending,
                    // one is sent after 120000 ms (two minutes) of silence since the session's
                    // LastResponse; with one pending, either its reply clears it or the reply
                    // timeout below ends the session.
                    if (!keepAliveRequestSent.HasValue)
                    {
                        if (Environment.TickCount - transport.LastResponse > 120000)
                        {
                            keepAliveRequestId = transport.SendGlobalRequestWantReply();
                            // lastKeepAliveSent is set too, so the connection-level KeepAlive
                            // below is held back for another 10 seconds after a global request
                            // goes out.
                            keepAliveRequestSent = lastKeepAliveSent = Environment.TickCount;
                        }
                    }
                    else if (transport.HandleGlobalResponse(keepAliveRequestId))
                    {
                        // Request id 0 together with a null send time means no global request is
                        // outstanding.
                        keepAliveRequestId = 0;
                        keepAliveRequestSent = null;
                    }
                    else if (Environment.TickCount - keepAliveRequestSent.Value > _timeout
                        && _timeout > 0)
                    {
                        // Only reached while a request is still unanswered and _timeout is
                        // positive; for example with _timeout 30000, a request sent 31000 ms ago
                        // with no reply resets the session.
                        TraceLog(TraceEventType.Verbose, 0, "Closing connection because the server has been unresponsiveness for a while.");
                        ResetSession(null, false);
                        return new SocketException((int)SocketError.ConnectionReset);
                    }
                }
                SecureShellConnection connection = _driver;
                if (connection != null)
                {
                    // A null lastKeepAliveSent counts as int.MaxValue elapsed, so the first call
                    // always sends a keep-alive; after that one goes out at most every 10000 ms.
                    if ((lastKeepAliveSent.HasValue ? Environment.TickCount - lastKeepAliveSent.Value : int.MaxValue) > 10000)
                    {
                        connection.KeepAlive();
                        lastKeepAliveSent = Environment.TickCount;
                    }
                }
                return null;
            }
            catch (SecureShellException ex)
            {
                // A closed SSH connection is reported by returning the reset error, like the
                // probes above; other shell errors are thrown as SftpException after the session
                // is reset.
                if (ex.Status == SecureShellExceptionStatus.ConnectionClosed)
                {
                    return new SocketException((int)SocketError.ConnectionReset);
                }
                throw ReplaceException(ex, null);
            }
            catch (Exception ex)
            {
                // ProcessException logs and may turn the error into a disposed-object
                // SftpException; otherwise the original exception is rethrown.
                ProcessException(ex);
                throw;
            }
        }

        /// <summary>
        /// Opens the remote file for reading through OpenFileStream and positions the returned
        /// stream before handing it back; the caller owns and closes the stream.
        /// </summary>
        private Stream SshStartRead(string path, SeekOrigin seekOrigin, long offset, AsyncOperation asyncOp)
        {
            Stream stream = OpenFileStream(path, SshFileHandleOpenFlags.Read, asyncOp);
            stream.Seek(offset, seekOrigin);
            return stream;
        }

        /// <summary>
        /// Downloads a remote file into the given stream using pipelined SFTP reads. Read requests
        /// are issued ahead up to the configured block count, then the oldest is awaited, its bytes
        /// counted and progress raised; short or mismatched replies shrink the pipeline and restart
        /// reading at the right offset. The loop ends on cancellation or when the server reports no
        /// more data, and it returns the number of bytes received.
        /// </summary>
        internal long ReceiveFile(bool isUpload, ProgressFileItem entry, Stream stream, AsyncOperation asyncOp)
        {
            long length = entry.Length;
            long position = entry.SourceOffset;
            string path = entry.SourceFileInfo.FullName;
            long totalBytesTransferred = 0;

            try
            {
                SftpServerSession transport;
                lock (_lockObj)
                {
                    CheckConnected();
                    transport = sftpSession;
                    CheckAsync(asyncOp);
                    path = GetAbsolutePath(path);
                }

                // 0 means each read is awaited before the next one is sent; a positive value lets
                // that many requests stay in flight.
                int maxRequestCount;
                if (_Config.EnableSimultaneousTransferBlocks)
                {
                    maxRequestCount = _Config.DownloadBlocks;
                }
                else
                {
                    maxRequestCount = 0;
                    TraceLog(TraceEventType.Verbose, 0, "Request queuing is disabled in config.");
                }

                // In ASCII mode from a Unix server, the output wrapper is asked to normalize line
                // endings while writing.
                bool normalizeCRLF = _tranferType == FileTransferType.Ascii
                    && _serverOs == RemoteServerOs.Unix;

                SshFileOutputStream streamWrapper = new SshFileOutputStream(stream, normalizeCRLF);
                Queue requestQueue = new Queue();
                // Working pipeline depth, dropped to 0 after a mismatched reply and restored to
                // maxRequestCount after the next non-empty read.
                int commandRequestCountCurrent = maxRequestCount;
                int commandFailureCount = 0;
                int failureCount = 0;
                int lastProgressReport = Environment.TickCount;
                SshFileHandleOpenFlags openFlags = SshFileHandleOpenFlags.Read;

                // Some servers need the handle opened with read-write flags even for a download,
                // so this is a config switch.
                if (_Config.DownloadInReadWriteMode)
                {
                    openFlags |= SshFileHandleOpenFlags.ReadWrite;
                }

                // The first progress event reports zero bytes before any data moves, so listeners
                // see the transfer start.
                SshFileHandle fileHandle = transport.OpenFile(path, openFlags, true, asyncOp);
                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp,
                    isUpload ? TransferState.Uploading : TransferState.Copying,
                    0, 0, entry));

                long lastProgressValue = 0;
                int tickCountNow = 0;
                long lastReportedValue = 0;

                try
                {
                    // Start offset kept so the end of a known-length range is oldPosition +
                    // length, even after position is rewound below.
                    long oldPosition = position;
                    SshTransferRequest lastRequest = null;

                    while (true)
                    {
                        if (entry.CheckForCancellation())
                        {
                            break;
                        }

                        // Read configured number of blocks.
                        int bufferSize = _Config.DownloadBlockSize;
                        // Throttling below 1024 caps the block at speed * 256 bytes; for example a
                        // maxDownloadSpeed of 100 limits each read to 25600 bytes.
                        if (maxDownloadSpeed > 0)
                        {
                            if (maxDownloadSpeed < 1024)
                            {
                                bufferSize = Math.Min(bufferSize, maxDownloadSpeed * 256);
                            }
                        }
                        int blockSize;
                        // With a known length the last block is trimmed to what is left: start 0,
                        // length 100000, position 65536 and bufferSize 65536 give a block of
                        // 34464. A negative length reads full blocks until the server reports the
                        // end.
                        if (length >= 0)
                        {
                            blockSize = (int)Math.Min(oldPosition + length - position, bufferSize);
                        }
                        else
                        {
                            blockSize = bufferSize;
                        }

                        int requestQueueCount = requestQueue.Count;
                        bool isExhausted;

                        // Each request is queued before it is awaited; while the queue is below
                        // the working depth the loop goes straight on to issue the next read, so
                        // up to that many reads are in flight.
                        if (blockSize > 0)
                        {
                            SshTransferRequest request = new SshTransferRequest(streamWrapper, position, blockSize);
                            transport.Read(fileHandle, position, blockSize, request, asyncOp);
                            requestQueue.Enqueue(request);
                            ++requestQueueCount;

                            position += blockSize;
                            if (requestQueueCount < commandRequestCountCurrent)
                            {
                                continue;
                            }
                        }

                        isExhausted = false;
                        if (requestQueueCount > 0)
                        {
                            // Read block of data.
                            lastRequest = (SshTransferRequest)requestQueue.Dequeue();
                            // Replies are awaited in the order the requests were sent, which keeps
                            // the writes to the output stream in file order.
                            int? bytesRead = transport.WaitForReadResponse(lastRequest.Id, asyncOp);
                            if (lastRequest.exception != null)
                            {
                                throw lastRequest.exception;
                            }
                            // A null byte count is taken as the end of the data and ends the loop
                            // after this pass.
                            if (bytesRead.HasValue)
                            {
                                blockSize = bytesRead.Value;
                                if (blockSize > 0)
                                {
                                    failureCount = 0;
                                    commandRequestCountCurrent = maxRequestCount;
                                }
                                else
                                {
                                    // Empty replies are retried; the ninth in a row with no data
                                    // between them stops the transfer with discardWrites set, so
                                    // nothing more is written to the output.
                                    failureCount++;
                                    if (failureCount > 8)
                                    {
                                        TraceLog(TraceEventType.Verbose, 0, "Server cannot read a block of data at offset {1}.",
                                            lastRequest.BytesTransferred, lastRequest.Position);
                                        streamWrapper.discardWrites = true;
                                        throw new SftpException("Unable to read file data",
                                            null, SftpExceptionStatus.InvalidResponse, totalBytesTransferred);
                                    }
                                }
                            }
                            else
                            {
                                blockSize = 0;
                                isExhausted = true;
                            }
                        }
                        else
                        {
                            isExhausted = true;
                            lastRequest = null;
                            blockSize = 0;
                        }

                        totalBytesTransferred += blockSize;

                        // Raise progress events.
                        if (blockSize > 0)
                        {
                            // With ProgressInterval 0 every block raises an event; otherwise bytes
                            // build up in lastProgressValue until the interval has passed, and the
                            // next event reports the total along with the bytes added since the
                            // previous event.
                            if (ProgressInterval == 0 || (tickCountNow = Environment.TickCount) - lastProgressReport >= ProgressInterval)
                            {
                                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(
                                    asyncOp,
                                    isUpload ? TransferState.Uploading : TransferState.Copying,
                                    totalBytesTransferred,
                                    lastProgressValue + blockSize, entry));
                                lastProgressReport = tickCountNow;
                                lastProgressValue = 0;
                                lastReportedValue = totalBytesTransferred;
                            }
                            else
                            {
                                lastProgressValue += blockSize;
                            }
                        }

                        // Is next position ready?
                        if (lastRequest != null)
                        {
                            if (lastRequest.exception != null)
                            {
                                throw lastRequest.exception;
                            }
                            // The reply's BytesTransferred differs from the count the wait
                            // returned, so the requests queued behind it were made for offsets
                            // that may now be wrong.
                            if (lastRequest.BytesTransferred != blockSize)
                            {
                                // The pipeline is turned off until a good read comes back; after
                                // more than four such events, maxRequestCount is kept at 0 for the
                                // rest of this transfer.
                                if (!isExhausted && commandRequestCountCurrent > 0)
                                {
                                    commandRequestCountCurrent = 0;
                                    commandFailureCount += 1;
                                    if (commandFailureCount > 4)
                                    {
                                        TraceLog(TraceEventType.Verbose, 0, "Disabling transfer queue.");
                                        maxRequestCount = 0;
                                    }
                                }

                                // Skip lose(s).
                                position = lastRequest.Position + blockSize;

                                // Outstanding replies still have to be read off the session, but
                                // with discardWrites set their data is dropped instead of being
                                // written at the wrong offset.
                                if (requestQueue.Count > 0)
                                {
                                    // Discard old requests.
                                    streamWrapper.discardWrites = true;
                                    bool throwException = true;
                                    TraceLog(TraceEventType.Verbose, 0, "{0} SSH read requests are in queue.", requestQueue.Count);
                                    while (requestQueue.Count > 0)
                                    {
                                        lastRequest = (SshTransferRequest)requestQueue.Dequeue();
                                        int? discardedBytes = transport.WaitForReadResponse(
                                            lastRequest.Id, asyncOp);
                                        // Only the first drained reply is checked for end of data;
                                        // if it returned null, the loop stops after the drain.
                                        if (throwException && !discardedBytes.HasValue)
                                        {
                                            isExhausted = true;
                                        }
                                        throwException = false;
                                        if (lastRequest.exception != null)
                                        {
                                            throw lastRequest.exception;
                                        }
                                    }
                                    TraceLog(TraceEventType.Verbose, 0, "Requests arrived.");
                                }

                                // Writes are allowed again for the re-issued requests that start
                                // from the corrected position.
                                streamWrapper.discardWrites = false;
                            }
                        }

                        // Exit if there is no more result to retreive.
                        if (isExhausted)
                        {
                            break;
                        }
                    }

                    // Flushes any progress still held back by ProgressInterval, so the last event
                    // carries the final total.
                    if (totalBytesTransferred > lastReportedValue)
                    {
                        FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(
                            asyncOp,
                            isUpload ? TransferState.Uploading : TransferState.Copying,
                            totalBytesTransferred,
                            lastProgressValue, entry));
                    }
                    return totalBytesTransferred;
                }
                finally
                {
                    // Runs on success, on cancellation and on errors alike: every reply still
                    // queued is read before the handle is closed.
                    if (requestQueue.Count > 0)
                    {
                        TraceLog(TraceEventType.Verbose, 0, "{0} SSH read requests are in queue.", requestQueue.Count);
                        while (requestQueue.Count > 0)
                        {
                            SshTransferRequest request = (SshTransferRequest)requestQueue.Dequeue();
                            transport.WaitForReadResponse(request.Id, asyncOp);
                        }
                        TraceLog(TraceEventType.Verbose, 0, "Requests arrived.");
                    }
                    transport.CloseFile(fileHandle, true, asyncOp);
                }
            }
            catch (SocketException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (SecureShellException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        /// <summary>
        /// Asks the server for file-system information about the path, such as space figures, after
        /// resolving the path to an absolute one; errors are translated like the other low-level
        /// calls.
        /// </summary>
        private SftpFileSystemInfo GetFileSystemInfoLowLevel(string path,
            AsyncOperation asyncOp)
        {
            try
            {
                SftpServerSession transport;
                lock (_lockObj)
                {
                    CheckConnected();
                    transport = sftpSession;
                    path = GetAbsolutePath(path);
                }

                return transport.GetFileSystemInfo(path, asyncOp);

            }
            catch (SocketException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (SecureShellException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        /// <summary>
        /// Fetches the attributes of a remote path. followLinks and includeExtended are passed to
        /// the stat request, and resolveLink makes the resolved absolute path also go in as the
        /// link target. The raw result is then adjusted for the server brand and the
        /// treat-unknown-as-files setting; a null result is returned as is.
        /// </summary>
        internal SftpFileInfo GetInfo(string path, bool includeExtended, bool followLinks, bool resolveLink, AsyncOperation asyncOp)
        {
            try
            {
                SftpServerSession transport;
                string absolutePath;
                lock (_lockObj)
                {
                    CheckConnected();
                    transport = sftpSession;
                    absolutePath = ResolvePath(null, path, true);
                }
                // The small set of known attributes is left out only for the WeOnlyDo1 brand when
                // extended data is not asked for.
                bool sendSmallKnownAttributes = includeExtended || _serverBrand != SftpServerBrand.WeOnlyDo1;
                SftpFileArguments attributesToSend = SftpFileArguments.FileFgAttributesBits
                    | SftpFileArguments.FileFgDirectory
                    | SftpFileArguments.FileFgFile
                    | SftpFileArguments.FileFgLink
                    | SftpFileArguments.FileFgSizeKnown
                    | SftpFileArguments.FileFgStatExistsResolved;
                // ModSftp servers are not sent the StatExistsResolved flag; every other brand gets
                // the full mask.
                if (_serverBrand == SftpServerBrand.ModSftp)
                {
                    attributesToSend &= ~SftpFileArguments.FileFgStatExistsResolved;
                }
                SftpStatusResponse status;
                SftpFileInfo fileInfo = transport.GetRawInfo(absolutePath,
                    followLinks, includeExtended, sendSmallKnownAttributes,
                    attributesToSend,
                    out status,
                    _serverOs, resolveLink ? absolutePath : null, asyncOp);
                if (fileInfo != null)
                {
                    fileInfo.ApplyServerSettings(_serverBrand, _Config.TreatUnknownItemsAsFiles);
                }
                return fileInfo;
            }
            catch (SocketException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (SecureShellException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        /// <summary>
        /// Asks the server to hash a byte range of the file with the first algorithm it supports
        /// from the list, and returns the first hash value together with the algorithm the server
        /// used.
        /// </summary>
        internal Checksum GetChecksum(string path, string[] algorithms, long offset, long size, bool strictMode, AsyncOperation asyncOp)
        {
            try
            {
                SftpServerSession transport;
                lock (_lockObj)
                {
                    CheckConnected();
                    transport = sftpSession;
                    path = GetAbsolutePath(path);
                }

                FileChecksumType receivedAlgorithm;
                SftpException exception;
                // Algorithms go to the server as one comma-separated list: { "sha1", "md5" }
                // becomes "sha1,md5".
                byte[][] hashValues = transport.GetChecksum(path,
                    string.Join(",", algorithms), offset, size, 0,
                    out receivedAlgorithm, out exception, asyncOp);
                // Only the first returned hash is used, even when the server sends several.
                if (hashValues != null && hashValues.Length > 0)
                {
                    return new Checksum(receivedAlgorithm, hashValues[0]);
                }
                else if (strictMode)
                {
                    // In strict mode a missing hash is an error: the server's own error is thrown
                    // when one was reported, otherwise a generic not-supported error. Outside
                    // strict mode the caller gets null.
                    if (exception == null)
                    {
                        exception = new SftpException("Checksum algorithm is not supported by the server.",
                            SftpExceptionStatus.OperationFailed);
                    }
                    throw exception;
                }
                else
                {
                    return null;
                }
            }
            catch (SocketException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (SecureShellException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        /// <summary>
        /// Opens a file for writing; with forceNewFile any existing content is removed. Most
        /// servers are truncated by setting the stream length to 0, while the BitVise34 and both
        /// GlobalScape brands get the handle closed and the file reopened with Truncate and
        /// CreateNew.
        /// </summary>
        private Stream SshStartWrite(string path, SshFileHandleOpenFlags flags,
            bool forceNewFile, AsyncOperation asyncOp)
        {
            Stream stream = OpenFileStream(path, flags, asyncOp);
            if (forceNewFile)
            {
                if (_serverBrand != SftpServerBrand.BitVise34
                    && _serverBrand != SftpServerBrand.GlobalScapeOld
                    && _serverBrand != SftpServerBrand.GlobalScapeNew)
                {
                    try
                    {
                        stream.SetLength(0);
                        return stream;
                    }
                    catch (SftpException ex)
                    {
                        // A ProtocolError from SetLength closes the handle before the error goes
                        // up; with any other status the stream is not closed here.
                        if (ex.Status == SftpExceptionStatus.ProtocolError)
                        {
                            stream.Close();
                        }
                        throw;
                    }
                }

                stream.Close();
                stream = OpenFileStream(path, flags | SshFileHandleOpenFlags.Truncate
                    | SshFileHandleOpenFlags.CreateNew, asyncOp);
            }
            return stream;
        }

        /// <summary>
        /// Opens for writing with CreateNew and seeks to the offset. The file is truncated only
        /// when writing starts at offset 0 from Begin or Current: SeekOrigin.End with offset 0
        /// appends, and any nonzero offset keeps the existing bytes.
        /// </summary>
        private Stream SshStartWrite(string path, SeekOrigin seekOrigin, long offset, AsyncOperation asyncOp)
        {
            SshFileHandleOpenFlags flags = SshFileHandleOpenFlags.Write | SshFileHandleOpenFlags.CreateNew;
            if (seekOrigin != SeekOrigin.End && offset == 0)
            {
                flags |= SshFileHandleOpenFlags.Truncate;
            }
            Stream stream = OpenFileStream(path, flags, asyncOp);
            stream.Seek(offset, seekOrigin);
            return stream;
        }

        /// <summary>
        /// Clears every field tied to a connection, including channels, session, authentication
        /// flag, directories, server brand and OS, keep-alive state and server identity, so a later
        /// connect starts from scratch. It runs under the lock so other threads never see a partly
        /// reset object.
        /// </summary>
        private void ResetFields()
        {
            lock (_lockObj)
            {
                _driver = null;
                ownsConnection = false;

                _ShellChannel = null;
                _MainChannel = null;
                _connected = false;

                _shellChannel = null;
                throttledChannel = null;

                sftpSession = null;
                hasAuthentication = false;
                currentDirectory = null;

                homeDirectory = null;
                _serverBrand = SftpServerBrand.Unknown;

                keepAliveRequestSent = null;
                keepAliveRequestId = 0;
                lastKeepAliveSent = null;

                _ServerName = null;
                _ServerPort = 0;
                _UserName = null;
                _serverOs = RemoteServerOs.Unknown;
            }
        }

        private SftpException NewSftpException(string msg, Exception orgException)
        {
            return new SftpException(msg, orgException, SftpExceptionStatus.OperationFailed);
        }

        /// <summary>
        /// Sends a connection-level keep-alive outside the lock; nothing is sent when no connection
        /// object exists.
        /// </summary>
        private void KeepAliveLowLevel()
        {
            SecureShellConnection connection;
            lock (_lockObj)
            {
                CheckSession();
                connection = _driver;
            }
            if (connection != null)
            {
                connection.KeepAlive();
            }
        }

        /// <summary>
        /// GSSAPI authentication on an already connected SSH session. On success the user name is
        /// taken from the connection, compatibility checks run and the state becomes Idle. The
        /// arguments are kept in authArgs before any check runs.
        /// </summary>
        private void AuthenticateImpl(SecureShellGssApiCredentials credentials, AsyncOperation asyncOp)
        {
            authArgs = new object[] { credentials };

            lock (_lockObj)
            {
                try
                {
                    // Checks run in order: disposed, then not connected (already authenticated or
                    // no connection object), then already authenticated (a channel already
                    // exists).
                    if (_state == RemoteFileSystemState.Disposed)
                    {
                        throw new ObjectDisposedException(objectName);
                    }
                    else if (hasAuthentication || _driver == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    else if (_shellChannel != null || _MainChannel != null)
                    {
                        throw new InvalidOperationException("Already authenticated to the server.");
                    }

                    // The caller's credentials are cloned, so filling in TargetName from
                    // ServerName does not change the object that was passed in.
                    credentials = credentials.Clone();
                    if (credentials.TargetName == null)
                    {
                        if (this.ServerName == null)
                        {
                            throw new InvalidOperationException("Target host name needs to be specified for GSSAPI authentication.");
                        }
                        else
                        {
                            credentials.TargetName = this.ServerName;
                        }
                    }

                    // The connection's options are refreshed from the current config right before
                    // authenticating, so config changes since connect take effect.
                    _driver.Options = _Config.GetSecureShellConnectionOptions();
                    _driver.Authenticate("", null, null, false, null, asyncOp);

                    _UserName = _driver.UserName;
                    CheckLowLevelCompatibility(asyncOp);
                }
                catch (SocketException ex)
                {
                    throw ReplaceException(ex, asyncOp);
                }
                catch (SecureShellException ex)
                {
                    // A local (not server-sent) shell error with protocol code "13" becomes an
                    // SftpException carrying the server message, and this path does not reset the
                    // session; other shell errors reset it through ReplaceException.
                    if (!(bool)ex.Data["SshRemote"]
                        && ex.ProtocolCode == "13")
                    {
                        throw new SftpException(ex.GetServerMessage(), ex, SftpExceptionStatus.OperationFailed);
                    }
                    throw ReplaceException(ex, asyncOp);
                }
                catch (Exception ex)
                {
                    // Any other failure resets the session before it is rethrown, so a
                    // half-authenticated connection is not left behind.
                    ResetSession(asyncOp, false);
                    ProcessException(ex);
                    throw;
                }
            }

            // Reached only when authentication succeeded, since every catch above rethrows.
            ChangeState(RemoteFileSystemState.Idle, asyncOp);
        }

        /// <summary>
        /// Password, private-key or keyboard-interactive authentication, with the same flow and
        /// exception mapping as the GSSAPI overload: it stores authArgs, checks the session state,
        /// authenticates, records the user name and runs compatibility checks.
        /// </summary>
        private void AuthenticateImpl(string userName, string password,
            SecureShellPrivateKey key, KeyboardInteractiveAuthenticationEventHandler keyboardInteractive,
            AsyncOperation asyncOp)
        {
            authArgs = new object[] { userName, password, key, keyboardInteractive };

            lock (_lockObj)
            {
                try
                {
                    if (hasAuthentication || _driver == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    else if (_shellChannel != null || _MainChannel != null)
                    {
                        throw new InvalidOperationException("Already authenticated to the server.");
                    }

                    _driver.Options = _Config.GetSecureShellConnectionOptions();
                    _driver.Authenticate(userName, password, key, false, keyboardInteractive, asyncOp);
                    _UserName = _driver.UserName;
                    CheckLowLevelCompatibility(asyncOp);
                }
                catch (SocketException ex)
                {
                    throw ReplaceException(ex, asyncOp);
                }
                catch (SecureShellException ex)
                {
                    if (!(bool)ex.Data["SshRemote"]
                        && ex.ProtocolCode == "13")
                    {
                        throw new SftpException(ex.GetServerMessage(), ex, SftpExceptionStatus.OperationFailed);
                    }
                    throw ReplaceException(ex, asyncOp);
                }
                catch (Exception ex)
                {
                    ResetSession(asyncOp, false);
                    ProcessException(ex);
                    throw;
                }
            }

            ChangeState(RemoteFileSystemState.Idle, asyncOp);
        }

        /// <summary>
        /// Opens the path as a directory without following links. It returns null and hands back
        /// the handle when that works; with no search condition it falls back to a stat that
        /// follows links and returns the info if the path is a plain file; anything else throws the
        /// error from the directory open.
        /// </summary>
        private SftpFileInfo GetPathInfo(SftpServerSession transport, string canonicalPath,
            SearchCondition searchCondition, out SshFileHandle directoryHandle, AsyncOperation asyncOp)
        {
            SftpStatusResponse status;
            // For WsFtp servers with FixWsRealPath set, the path is first rewritten to the
            // server's real path; a null answer keeps the original path.
            if (_serverBrand == SftpServerBrand.WsFtp && _Config.FixWsRealPath)
            {
                string rawPath = transport.RealPath(canonicalPath, false, asyncOp);
                if (rawPath != null)
                {
                    canonicalPath = rawPath;
                }
            }

            const bool followLinks = false;
            directoryHandle = transport.OpenDirectory(canonicalPath, followLinks, out status, asyncOp);
            if (directoryHandle != null)
            {
                return null;
            }
            if (searchCondition == null)
            {
                SftpStatusResponse fileStatus;
                SftpFileInfo fileInfo = transport.GetRawInfo(canonicalPath, true, false, false, SftpFileArguments.FileFgFileKnown, out fileStatus, _serverOs, null, asyncOp);
                if (fileInfo != null && fileInfo.IsFile)
                {
                    return fileInfo;
                }
            }
            // The thrown status is the one from the directory open, not from the fallback stat.
            throw new SftpException(status);
        }

        /// <summary>
        /// Opens a remote file handle and wraps it in an SshFileStream. The wrapper's packet size
        /// and write splitting depend on the server brand.
        /// </summary>
        internal Stream OpenFileStream(string path, SshFileHandleOpenFlags openFlags,
            AsyncOperation asyncOp)
        {
            try
            {
                SftpServerSession transport;
                lock (_lockObj)
                {
                    CheckConnected();
                    transport = sftpSession;
                    path = GetAbsolutePath(path);
                }

                // Some servers need large writes split. VShell and SeldaniaField17 are also never
                // sent the SFTP v5 open parameters.
                bool autoSplit = false;
                // The brand-specific split and flag changes only apply when the caller asked for
                // SFTP v5 open parameters.
                if ((openFlags & SshFileHandleOpenFlags.EnableSftpV5OpenParameters) != 0)
                {
                    switch (_serverBrand)
                    {
                        case SftpServerBrand.BitVise34:
                        case SftpServerBrand.GlobalScapeOld:
                        case SftpServerBrand.GlobalScapeNew:
                            autoSplit = true;
                            break;
                        case SftpServerBrand.VShell:
                        case SftpServerBrand.CproField17:
                            openFlags &= ~SshFileHandleOpenFlags.EnableSftpV5OpenParameters;
                            autoSplit = true;
                            break;
                    }
                }
                // GlobalScape and CproField17 servers get 32768-byte packets; all other brands get
                // 65536.
                int packetSize;
                switch (_serverBrand)
                {
                    case SftpServerBrand.GlobalScapeOld:
                    case SftpServerBrand.GlobalScapeNew:
                    case SftpServerBrand.CproField17:
                        packetSize = 32768;
                        break;
                    default:
                        packetSize = 65536;
                        break;
                }
                SshFileHandle fileHandle = transport.OpenFile(path, openFlags, true, asyncOp);
                SshFileStream streamWrapper = new SshFileStream(transport,
                    fileHandle, openFlags, packetSize);
                if (autoSplit)
                {
                    streamWrapper.SplitWrites();
                }
                return streamWrapper;
            }
            catch (SocketException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (SecureShellException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        /// <summary>
        /// Logs the exception at Error level when that level is enabled. If the object was disposed
        /// during the operation, it throws an SftpException that wraps the exception instead of
        /// returning, unless the exception is already an ObjectDisposedException. Callers ignore
        /// the return value and rethrow the original.
        /// </summary>
        protected internal override Exception ProcessException(Exception x)
        {
            if (XTrace.ShouldLog(TraceListenerManager, TraceEventType.Error))
            {
                TraceLog(TraceEventType.Error, 0, x.ToString());
            }
            if (_state == RemoteFileSystemState.Disposed && !(x is ObjectDisposedException))
            {
                throw new SftpException("Sftp object was disposed while an operation was in progress.",
                    x, SftpExceptionStatus.OperationFailed);
            }
            return x;
        }

        /// <summary>
        /// Logs the shell error, tears the session down and wraps the error, so after any SSH
        /// protocol failure the object must reconnect.
        /// </summary>
        private Exception ReplaceException(SecureShellException ex, AsyncOperation asyncOp)
        {
            ProcessException(ex);
            ResetSession(asyncOp, false);
            return new SftpException(ex);
        }

        /// <summary>
        /// Same as the shell-error overload: log, reset the session, and wrap with the SocketError
        /// status and a message taken from the socket error code.
        /// </summary>
        private Exception ReplaceException(SocketException ex, AsyncOperation asyncOp)
        {
            ProcessException(ex);
            ResetSession(asyncOp, false);
            return new SftpException(SocketErrors.GetMessage(ex),
                ex, SftpExceptionStatus.SocketError);
        }

        /// <summary>
        /// Maps proxy failure statuses one-to-one onto SftpException statuses, with SocketError for
        /// anything unlisted; unlike the other overloads it does not reset the session.
        /// </summary>
        private Exception ReplaceException(ProxySocketException ex)
        {
            ProcessException(ex);
            SftpExceptionStatus newStatus;
            switch (ex.Status)
            {
                case ProxySocketExceptionStatus.ConnectionFailed:
                    newStatus = SftpExceptionStatus.ConnectionFailed;
                    break;
                case ProxySocketExceptionStatus.ConnectionClosed:
                    newStatus = SftpExceptionStatus.ConnectionClosed;
                    break;
                case ProxySocketExceptionStatus.UnknownHost:
                    newStatus = SftpExceptionStatus.UnknownHost;
                    break;
                case ProxySocketExceptionStatus.UnknownProxyHost:
                    newStatus = SftpExceptionStatus.UnknownProxyHost;
                    break;
                default:
                    newStatus = SftpExceptionStatus.SocketError;
                    break;
            }
            return new SftpException(ex.Message, ex, newStatus);
        }

        /// <summary>
        /// Uploads a stream to the remote file starting at the destination offset, with pipelined
        /// writes, optional CRLF-to-LF conversion and an optional SHA-1 of the sent bytes. It
        /// returns the number of bytes written to the server, which can be fewer than were read
        /// when line endings were collapsed.
        /// </summary>
        internal long SendFile(ProgressFileItem entry, Stream stream, AsyncOperation asyncOp)
        {
            string path;
            long totalBytesTransferred = 0;
            long remaining = entry.Length;
            long position = entry.DestinationOffset;
            // Writing from offset 0 or less truncates the target unless
            // DisablePutFileZeroOffsetTruncate is set; resuming at a positive offset never
            // truncates.
            SshFileHandleOpenFlags flags = (position <= 0 && !_Config.DisablePutFileZeroOffsetTruncate)
                                               ? SshFileHandleOpenFlags.Truncate
                                               : 0;
            FileTransferType? originalTransferType = null;
            // A destination that matches the ASCII search conditions forces ASCII mode for this
            // file only; the outer finally restores the previous mode.
            if (this._AsciiFileSearchConditions != null && SearchCondition.MatchesOneCondition(
                entry.DestinationFileInfo, this._AsciiFileSearchConditions))
            {
                originalTransferType = _tranferType;
                _tranferType = FileTransferType.Ascii;
            }

            try
            {
                SftpServerSession transport;
                lock (_lockObj)
                {
                    CheckConnected();
                    transport = sftpSession;
                    path = GetAbsolutePath(entry.DestinationFileInfo.FullName);
                }

                flags |= SshFileHandleOpenFlags.Write;

                SshFileHandle fileHandle = null;
                // When resuming, and always for GlobalScapeOld, the file is first opened without
                // the create flags; a null handle then leads to a second open with CreateNew.
                if ((flags & SshFileHandleOpenFlags.Truncate) == 0 && position > 0
                    || _serverBrand == SftpServerBrand.GlobalScapeOld)
                {
                    fileHandle = transport.OpenFile(path, flags, false, asyncOp);
                }
                if (fileHandle == null)
                {
                    flags |= SshFileHandleOpenFlags.CreateNew;
                    fileHandle = transport.OpenFile(path, flags, true, asyncOp);
                }

                // Prepare parameters of transmission.
                int maxRequestCount;
                if (_Config.EnableSimultaneousTransferBlocks)
                {
                    maxRequestCount = _Config.UploadBlocks;
                }
                else
                {
                    maxRequestCount = 0;
                    TraceLog(TraceEventType.Verbose, 0, "Request queuing is disabled in config.");
                }

                // Start transmission.
                Queue requestQueue = new Queue();
                int packageCounter;

                // UseSmallPackets fixes the block at 4096 bytes; otherwise the configured upload
                // block size is used.
                if (_Config.UseSmallPackets)
                {
                    packageCounter = 4096;
                }
                else
                {
                    packageCounter = _Config.UploadBlockSize;
                }

                try
                {
                    long lastProgressValue = 0;
                    long lastReportedValue = 0;
                    int tickCountNow = 0;
                    FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, TransferState.Copying,
                        0, 0, entry));
                    int lastProgressReport = Environment.TickCount;
                    // Only built when LogChecksums is on; the SHA-1 of the written blocks is
                    // logged at the end.
                    HashTransform hashAlgorithm = _Config.LogChecksums
                        ? new HashProvider(HashingAlgorithmId.SHA1).CreateTransform() : null;

                    byte[] buffer = new byte[packageCounter + 1];
                    bool pendingCharCR = false;

                    while (!entry.CheckForCancellation())
                    {
                        // Determine how much data will be read in this iteration.
                        int bufferSize = packageCounter;
                        // Same throttling rule as downloads: a speed below 1024 caps the block at
                        // speed * 256 bytes, for example 512 gives 131072.
                        if (maxUploadSpeed > 0)
                        {
                            if (maxUploadSpeed < 1024)
                            {
                                bufferSize = Math.Min(bufferSize, maxUploadSpeed * 256);
                            }
                        }
                        int blockSize = bufferSize;

                        uint requestId;
                        if (!pendingCharCR)
                        {
                            // A negative remaining means read to the end of the stream; otherwise
                            // the block is trimmed to the bytes left in the range.
                            if (remaining >= 0)
                            {
                                blockSize = (int)Math.Min(remaining - totalBytesTransferred, blockSize);
                            }
                            if (blockSize > 0)
                            {
                                blockSize = stream.Read(buffer, 0, blockSize);
                            }
                        }
                        else
                        {
                            // A CR held back from the last block is put at buffer[0] and new data
                            // is read after it, so a following LF can be paired with it.
                            pendingCharCR = false;

                            if (remaining >= 0)
                            {
                                blockSize = (int)Math.Min(remaining - totalBytesTransferred, blockSize);
                            }

                            buffer[0] = (byte)'\r';

                            if (blockSize > 1)
                            {
                                blockSize = 1 + stream.Read(buffer, 1, blockSize - 1);
                            }

                            // Nothing more could be read after the held CR, so it is sent alone as
                            // the last byte, and blockSize 0 makes the next check end the loop.
                            if (blockSize <= 1)
                            {
                                requestId = transport.Write(fileHandle, position, buffer,
                                    0, 1, asyncOp);
                                requestQueue.Enqueue(requestId);

                                if (hashAlgorithm != null)
                                {
                                    hashAlgorithm.Process(buffer, 0, blockSize);
                                }

                                ++totalBytesTransferred;
                                ++position;
                                blockSize = 0;
                            }
                        }

                        // A zero-byte read or an exhausted range ends the upload after a final
                        // progress event for any bytes not yet reported.
                        if (blockSize == 0)
                        {
                            // Exit loop.
                            if (totalBytesTransferred > lastReportedValue)
                            {
                                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(
                                    asyncOp, TransferState.Copying, totalBytesTransferred,
                                    lastProgressValue, entry));
                            }
                            break;
                        }

                        // Remove line ending of Windows in Ascii mode.
                        if (_tranferType == FileTransferType.Ascii && _serverOs == RemoteServerOs.Unix)
                        {
                            // Each CRLF pair is collapsed to LF by shifting the rest of the block
                            // left one byte; for example "a\r\nb" becomes "a\nb" and blockSize
                            // drops from 4 to 3.
                            for (int i = 1; i < blockSize; ++i)
                            {
                                if (buffer[i] == '\n' && buffer[i - 1] == '\r')
                                {
                                    Array.Copy(buffer, i, buffer, i - 1, blockSize - i);
                                    --blockSize;
                                }
                            }
                            // A CR at the very end of the block is held back, since its LF may be
                            // the first byte of the next read: "ab\r" sends "ab" now, and a next
                            // read of "\ncd" goes out as "\ncd".
                            if (buffer[blockSize - 1] == '\r')
                            {
                                pendingCharCR = true;
                                --blockSize;
                                if (blockSize == 0)
                                {
                                    continue;
                                }
                            }
                        }

                        requestId = transport.Write(fileHandle, position, buffer, 0, blockSize, asyncOp);
                        requestQueue.Enqueue(requestId);

                        if (hashAlgorithm != null)
                        {
                            hashAlgorithm.Process(buffer, 0, blockSize);
                        }

                        // Only the reply to the oldest write is awaited once more than
                        // maxRequestCount writes are pending; with 0 every write is awaited right
                        // after it is sent.
                        if (requestQueue.Count > maxRequestCount)
                        {
                            requestId = (uint)requestQueue.Dequeue();
                            transport.WaitForRequest(requestId, asyncOp);
                        }

                        // Determine how much data has been transferred.
                        totalBytesTransferred += blockSize;
                        position += blockSize;

                        // Raise progress events.
                        if (blockSize > 0)
                        {
                            // Progress follows the same interval rule as downloads, counting bytes
                            // after line-ending conversion.
                            if (ProgressInterval == 0 || (tickCountNow = Environment.TickCount) - lastProgressReport >= ProgressInterval)
                            {
                                FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, TransferState.Copying,
                                    totalBytesTransferred, lastProgressValue + blockSize, entry));
                                lastProgressReport = tickCountNow;
                                lastProgressValue = 0;
                                lastReportedValue = totalBytesTransferred;
                            }
                            else
                            {
                                lastProgressValue += blockSize;
                            }
                        }
                    }

                    // Write log.
                    if (hashAlgorithm != null)
                    {
                        // The hash is logged as lowercase hex without dashes.
                        byte[] hash = hashAlgorithm.GetHash();
                        TraceLog(TraceEventType.Verbose, 0, "Calculated SHA-1 checksum of data uploaded to '{0}' is '{1}'",
                            path, BitConverter.ToString(hash).Replace("-", "").ToLower(CultureInfo.InvariantCulture));
                    }
                }
                finally
                {
                    // Every pending write reply is collected, even after cancellation or an error,
                    // before the handle is closed.
                    while (requestQueue.Count > 0)
                    {
                        // Discard requests if operation is cancelled.
                        uint requestId = (uint)requestQueue.Dequeue();
                        transport.WaitForRequest(requestId, asyncOp);
                    }
                    transport.CloseFile(fileHandle, true, asyncOp);
                }
                return totalBytesTransferred;
            }
            catch (SocketException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (SecureShellException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
            finally
            {
                // Runs after success or failure, so a forced ASCII mode never carries over to the
                // next file.
                if (originalTransferType.HasValue)
                {
                    _tranferType = originalTransferType.Value;
                }
            }
        }

        /// <exclude/>
        protected internal void DeleteDirectoryLowLevel(string remotePath, ProgressFileItem item,
            AsyncOperation asyncOp)
        {
            // Resolves the path to an absolute one under the lock, then removes the remote
            // directory with the same exception translation as the other low-level calls.
            try
            {
                SftpServerSession transport;
                lock (_lockObj)
                {
                    CheckConnected();
                    transport = sftpSession;
                    remotePath = GetAbsolutePath(remotePath);
                }
                transport.DeleteDirectory(remotePath, asyncOp);
            }
            catch (SocketException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (SecureShellException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        /// <summary>
        /// Both paths are resolved under the same lock before the rename; EnablePosixRename is
        /// handed to the session so it can choose its rename request.
        /// </summary>
        private void RenameLowLevel(string oldPath, string newPath, ProgressFileItem item,
            AsyncOperation asyncOp)
        {
            try
            {
                SftpServerSession transport;
                lock (_lockObj)
                {
                    CheckConnected();
                    transport = sftpSession;
                    oldPath = GetAbsolutePath(oldPath);
                    newPath = GetAbsolutePath(newPath);
                }
                transport.Rename(oldPath, newPath, _Config.EnablePosixRename, asyncOp);
            }
            catch (SocketException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (SecureShellException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        /// <summary>
        /// Resolves a remote path through the server's real-path request and returns it without a
        /// trailing slash. A null answer becomes an SftpException with status code 2.
        /// </summary>
        protected internal override string ResolveSymlinkSync(string remotePath, AsyncOperation asyncOp)
        {
            try
            {
                SftpServerSession transport;
                lock (_lockObj)
                {
                    CheckConnected();
                    transport = sftpSession;
                    remotePath = GetAbsolutePath(remotePath);
                }

                remotePath = transport.GetRealPath(remotePath, asyncOp);
                if (remotePath == null)
                {
                    throw new SftpException(2u, "No such directory.");
                }

                // Trailing slashes are trimmed: "/home/user/" becomes "/home/user", and "/" trims
                // to an empty string that is turned back into "/".
                remotePath = remotePath.TrimEnd(new char[] { '/' });
                if (remotePath.Length == 0)
                {
                    remotePath = "/";
                }

                return remotePath;
            }
            catch (SocketException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (SecureShellException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        /// <summary>
        /// Sends new attributes for the resolved absolute path; which fields change depends on what
        /// the attributes object carries.
        /// </summary>
        private void SetInfoImpl(string path, SftpFileAttributes attributes, AsyncOperation asyncOp)
        {
            try
            {
                SftpServerSession transport;
                lock (_lockObj)
                {
                    CheckConnected();
                    transport = sftpSession;
                    path = GetAbsolutePath(path);
                }
                transport.SetInfo(path, attributes, asyncOp);
            }
            catch (SocketException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (SecureShellException ex)
            {
                throw ReplaceException(ex, asyncOp);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }
    }
}
