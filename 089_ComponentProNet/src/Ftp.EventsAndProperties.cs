/*
 * Implements the event plumbing, construction, disposal, cloning, path helpers, configurable
 * settings and the core upload and download loops of an FTP client that extends a generic
 * file-system base. An upload or download builds its FTP command from a path made relative to the
 * cached current directory. It then opens a new data stream wrapped in a speed limiter, starts the
 * transfer, and copies data in chunks through the shared m_RawBuffer, raising progress events
 * throttled by ProgressInterval and calling CheckAbort and UpdateKeepAlive after each chunk.
 * m_Lock serializes disposal, cancellation, endpoint reads and speed-limit changes, while
 * m_DataConnection and m_ActiveSpeedLimiter are set per transfer and cleared or closed in finally
 * blocks. Property setters validate or clamp their values, and CloneInternal copies the
 * configuration into a fresh instance.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using ComponentPro.Compression;
using ComponentPro.IO;
using ComponentPro.Security;
using ComponentPro;
namespace ComponentPro.Net
{
    /// <summary>
    /// Provides full FTP and FTPS client features.
    /// </summary>
    public partial class Ftp : FileSystem, IRemoteFileSystem
    {
        #region Events

        /// <summary>
        /// Occurs when a client certificate is required by the FTP server, or the
        /// one provided was not accepted.
        /// </summary>
        [Description(
            "Occurs when a client certificate is required by the FTP server, or the one provided was not accepted."
        )]
        public event CertificateRequiredEventHandler CertificateRequired
        {
            // Subscribes without a lock by compare-and-swap: take a snapshot of the current
            // delegate chain, build a new chain with value appended, and publish it only if the
            // field still holds the snapshot. If another thread changed the field in between, the
            // loop retries on the newer chain, so concurrent subscriptions are not lost.
            add
            {
                CertificateRequiredEventHandler handler =
                    this.m_CertificateRequired;
                for (
                        ;
                        ;
                        )
                {
                    CertificateRequiredEventHandler handler2 = handler;
                    CertificateRequiredEventHandler handler3 =
                        (CertificateRequiredEventHandler)
                        Delegate.Combine(handler2, value);
                    // CompareExchange returns what the field held before the attempt. If that
                    // differs from the snapshot handler2, the swap did not happen, and the
                    // returned chain becomes the next snapshot.
                    handler =
                        Interlocked.CompareExchange<CertificateRequiredEventHandler>(
                            ref m_CertificateRequired,
                            handler3,
                            handler2
                        );
                    if (handler != handler2)
                    {
                        continue;
                    }
                    break;
                }
            }

            // Unsubscribes with the same compare-and-swap retry loop, using Delegate.Remove.
            // Removing a handler that is not in the chain leaves it unchanged, and removing the
            // only handler leaves the field null.
            remove
            {
                CertificateRequiredEventHandler handler =
                    this.m_CertificateRequired;
                for (
                        ;
                        ;
                        )
                {
                    CertificateRequiredEventHandler handler2 = handler;
                    CertificateRequiredEventHandler handler3 =
                        (CertificateRequiredEventHandler)
                        Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange<CertificateRequiredEventHandler>(
                            ref m_CertificateRequired,
                            handler3,
                            handler2
                        );
                    if (handler != handler2)
                    {
                        continue;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Raises the CertificateRequired event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        protected virtual void OnCertificateRequired(
            Object sender,
            CertificateRequiredEventArgs e)
        {
            // The field is copied into a local once, so an unsubscribe on another thread between
            // the null check and the call cannot make the invoked delegate null.
            CertificateRequiredEventHandler handler =
                this.m_CertificateRequired;
            if (handler != null)
            {
                // If the event data carries an AsyncOperation, the handler is marshalled onto that
                // operation's SynchronizationContext with Send. Send blocks until the handler
                // finishes, so anything the handler sets on e is visible to the code that raised
                // the event.
                AsyncOperation asyncOp = e.AsyncOp;
                if (asyncOp != null)
                {
                    asyncOp.SynchronizationContext.Send(
                        delegate(
                            object param0)
                        {
                            handler(sender, e);
                        },
                        null
                    );
                }
                else
                {
                    // With no AsyncOperation, the handler runs synchronously on the calling
                    // thread.
                    handler(sender, e);
                }
            }
        }
        
        /// <summary>
        /// Raises the CertificateReceived event.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event data.</param>
        protected virtual void OnCertificateReceived(Object sender, CertificateReceivedEventArgs e)
        {
            // Same marshalling pattern as OnCertificateRequired: a local snapshot of the delegate,
            // then Send through the operation's context when one exists, otherwise a direct call.
            CertificateReceivedEventHandler handler = m_CertificateReceived;
            if (handler != null)
            {
                AsyncOperation asyncOp = e.AsyncOp;
                if (asyncOp != null)
                {
                    asyncOp.SynchronizationContext.Send(delegate(object param0)
                        {
                            handler(sender, e);
                        }, null);
                    return;
                }
                handler(sender, e);
                return;
            }
            // With no subscriber, the certificate is accepted only when Status is 0. For example,
            // Status 0 sets Accept to true, and any other status sets it to false.
            e.Accept = e.Status == 0;
        }

        #endregion

        #region Construction/destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="Ftp"/> class.
        /// </summary>
        public Ftp()
        {
            Init();
        }

        /// <summary>
        /// Shared setup for construction. Licensing and SslInfo are initialized first, then a fresh
        /// SslConfig, Binary transfer type and Stream mode are set before Reset is called.
        /// </summary>
        private void Init()
        {
            global::ComponentPro.Licensing.Ftp.UltimateLicenseManager.Init();
            SslInfo.Init();
            this.m_Security = new SslConfig();
            this.m_TransferType = FileTransferType.Binary;
            this.m_TransferMode = FtpTransferMode.Stream;
            
            Reset();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="Ftp"/> object and optionally
        /// releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources;
        /// false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Holding m_Lock serializes logout and the state change with other members that take
            // the same lock, such as Cancel(object), the endpoint getters and the speed-limit
            // setters.
            lock (this.m_Lock)
            {
                if (this.m_Connected)
                {
                    try
                    {
                        // Logout errors are swallowed so that disposal continues even when the
                        // server connection has already failed.
                        DoLogout(this.m_AsyncCancelMonitor);
                    }
                    catch
                    {
                    }
                }
                // A second Dispose finds the state already Disposed and skips the transition.
                // StateChanged is raised only when disposing is true, that is, on an explicit
                // Dispose and not from a finalizer.
                if (this.m_State != RemoteFileSystemState.Disposed)
                {
                    RemoteFileSystemState oldState = this.m_State;
                    this.m_State = RemoteFileSystemState.Disposed;
                    if (disposing)
                    {
                        OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, RemoteFileSystemState.Disposed, null));
                    }
                }
            }
            // The Dispose event is raised outside the lock. The finalizer path raises no event and
            // calls Reset instead.
            if (disposing)
            {
                RaiseEvent(EventCode.Dispose, null);
            }
            else
            {
                Reset();
            }
            base.Dispose(disposing);
        }

        #endregion
        
        #region Fields

        /// <summary>
        /// Initial feature flags returned by the FileSystemFeatures property. Nothing in this file
        /// changes them.
        /// </summary>
        private FileSystemFeatures m_FileSystemFeatures = (FileSystemFeatures)508;
        /// <summary>
        /// Shared by the public ChangeDirectoryBeforeListing and the internal
        /// ChangeDirectoryBeforeListingInternal, so both always see the same value.
        /// </summary>
        private bool m_ChangeDirectoryBeforeListing = true;
        private Encoding m_Encoding = InvariantCulture.FTPDefaultEncoding;
        /// <summary>
        /// Operation timeout in milliseconds (60000 is 60 s). The Timeout setter maps values 0 and
        /// below to -1 and raises 1 to 999 up to 1000.
        /// </summary>
        private int m_Timeout = 60000;
        /// <summary>
        /// Abort timeout in milliseconds. The AbortTimeout setter raises anything below 1000 to
        /// 1000.
        /// </summary>
        private int m_AbortTimeout = 3000;
        private FtpProxy m_Proxy = new FtpProxy();
        /// <summary>
        /// Single lock object shared by Dispose, Cancel(object), the endpoint and
        /// IsConnectionSecured getters, and the speed-limit setters.
        /// </summary>
        private object m_Lock = new object();
        private FtpFeatures m_Features = new FtpFeatures();
        private bool m_Passive = true;
        /// <summary>
        /// The DataPortRange setter turns null back into PortRange.Any, so this field is not set to
        /// null through the property.
        /// </summary>
        private PortRange m_DataPortRange = PortRange.Any;
        private IPAddress m_DataAddress = IPAddress.None;
        private bool m_SecureDataTransfers = true;
        /// <summary>
        /// Upload chunk size in bytes. UploadFileInternal reads at most this much per chunk, and in
        /// zlib mode it fills m_RawBuffer with compressed output up to this size before writing.
        /// </summary>
        private int m_UploadBufferSize = 65536;
        /// <summary>
        /// Download chunk size in bytes, used as the upper bound for each read in
        /// DownloadFileInternal.
        /// </summary>
        private int m_DownloadBufferSize = 65536;
        private bool m_UseCommandMode = true;
        /// <summary>
        /// Default upload command. UploadFileInternal prefers m_NextPutCommand when it is set, and
        /// clears that one-shot override after each upload attempt.
        /// </summary>
        private string m_PutCommand = "STOR";
        private FtpSecureUpgradeType m_SecureUpgradeType = FtpSecureUpgradeType.Any;
        private bool m_ConvertDosLineBreak = true;
        private bool m_UseAdat = true;
        private bool m_ConnectedUsingSecureFtpsUpgrade = true;
        private int m_LastMessageCode = 5000;
        #endregion
        
        #region Methods
        
        #region Overrides
        
        #region Cancel

        /// <summary>
        /// Cancels all asynchronous operations initiated by this instance.
        /// </summary>
        /// <returns><b>true</b> if no background asynchronous operation was running and therefore no
        /// cancellation request was initiated, or background operations were cancelled successfully. <b>false</b>
        /// if the background operations could not be cancelled.</returns>
        public override bool Cancel()
        {
            // Delegates entirely to the base implementation; no FTP-specific work is done here.
            return base.Cancel();
        }

        /// <summary>
        /// Cancels any asynchronous operation initiated by this instance and
        /// having the specified user state.
        /// </summary>
        /// <param name="userState">An object that uniquely identifies the asynchronous operation to
        /// cancel.</param>
        /// <returns><b>true</b> if the cancellation request was sent, background operations were cancelled
        /// successfully or the user state didn't match any of the background operation states.
        /// <b>false</b> if the background operations with matching user state could not be
        /// cancelled.</returns>
        public override bool Cancel(
            object userState)
        {
            // Under m_Lock, if a cancellation is already in progress (m_Cancelling) and
            // IsCancelling returns false for this userState, CheckAbort runs before the request is
            // passed on to the base Cancel.
            lock (this.m_Lock)
            {
                if (this.m_Cancelling && !IsCancelling(userState))
                {
                    CheckAbort();
                }
            }
            return base.Cancel(userState);
        }

        #endregion

        /// <summary>
        /// Returns the stored array reference itself, not a copy, so callers see and share the same
        /// instance as CloneInternal copies.
        /// </summary>
        object[] IRemoteFileSystem.GetConnectionParameters()
        {
            return this.m_ConnectionParameters;
        }

        object[] IRemoteFileSystem.GetAuthenticationParameters()
        {
            return this.m_AuthenticationParameters;
        }
        
        /// <summary>
        /// Creates a file information object for the specified path.
        /// </summary>
        /// <param name="path">The path of the file or directory.</param>
        /// <param name="attrs">The attributes of the item.</param>
        /// <param name="size">The size of the item.</param>
        /// <param name="lastWriteTime">The last write time of the item.</param>
        /// <returns>The file information object.</returns>
        public override AbstractFileInfo CreateFileInfo(
            string path,
            FileAttributes attrs,
            long size,
            DateTime lastWriteTime)
        {
            // A relative path is rooted against the server working directory. If fetching the
            // working directory throws, the exception is swallowed and the path stays relative.
            // For example, "a.txt" with working directory "/home" becomes CombinePath("/home",
            // "a.txt").
            path = base.NormalizePath(path);
            if (!IsPathRooted(path))
            {
                try
                {
                    path = CombinePath(GetWorkingDirectoryInternal(this.m_AsyncCancelMonitor), path);
                }
                catch
                {
                }
            }
            // Only the Directory bit of attrs matters: any value containing it yields Directory,
            // and every other value yields File. lastWriteTime is passed through, and the
            // following date is fixed at DateTime.MinValue.
            FtpFileInfo info = new FtpFileInfo(
                this,
                path,
                size,
                (attrs & FileAttributes.Directory) == FileAttributes.Directory ?
                    FtpFileType.Directory :
                    FtpFileType.File,
                lastWriteTime,
                DateTime.MinValue
                );
            return info;
        }

        internal override AbstractFileInfo GetOrCreateFileInfoInternal(
            string path,
            AsyncOperation asyncOp)
        {
            // A cached or looked-up entry is returned as is. Only when none is found is a
            // placeholder built with size -1 and type File. Unlike CreateFileInfo, a failure to
            // get the working directory here propagates to the caller.
            FtpFileInfo result = (FtpFileInfo) FindFileInfoInternal(path, asyncOp);
            if (result == null)
            {
                path = base.NormalizePath(path);
                if (!IsPathRooted(path))
                {
                    path = CombinePath(GetWorkingDirectoryInternal(this.m_AsyncCancelMonitor), path);
                }
                result = new FtpFileInfo(
                        this,
                        path,
                        -1L,
                        FtpFileType.File,
                        DateTime.MinValue,
                        DateTime.MinValue
                    );
            }
            return result;
        }

        internal override FileInfoCollection CreateFileInfoCollection()
        {
            return new FileInfoCollection<FtpFileInfo>();
        }

        /// <summary>
        /// Opens a download stream positioned at offset bytes from the start of the file. The path
        /// is made relative to the current directory when GetRelativePath's conditions hold.
        /// </summary>
        internal override Stream OpenReadInternal(AbstractFileInfo file, long offset, AsyncOperation asyncOp)
        {
            return OpenDownloadStream(GetRelativePath(file.FullName), SeekOrigin.Begin, offset, asyncOp);
        }

        /// <summary>
        /// Opens an upload stream at offset bytes from the start, with the same relative-path
        /// handling as OpenReadInternal.
        /// </summary>
        internal override Stream OpenWriteInternal(AbstractFileInfo file, long offset, AsyncOperation asyncOp)
        {
            return OpenUploadStream(GetRelativePath(file.FullName), SeekOrigin.Begin, offset, asyncOp);
        }

        #endregion

        #region Paths

        /// <summary>
        /// Returns true only when IndexOf finds parentPath, combined with the separators by
        /// FileSystemPath.CombineSeparator, at index 0 of path. A match later in the string, or
        /// none at all, gives false.
        /// </summary>
        private bool StartsWithPath(string path, string parentPath)
        {
            int index;
            char[] separators = DirectorySeparators;
            for (int i = 0; i < separators.Length; i++)
            {
                index = path.IndexOf(FileSystemPath.CombineSeparator(parentPath, separators));
                if (index == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Strips the cached current directory from an absolute path, but only when relative paths
        /// or change-directory-before-file-operation are enabled and path lies under it. Example:
        /// current "/home/user" (length 10, last char not a separator) and path "/home/user/f.txt"
        /// cuts 11 characters, leaving "f.txt". With current "/home/user/" (length 11) it cuts 11,
        /// with the same result.
        /// </summary>
        private string GetRelativePath(string path)
        {
            if (this.m_UseRelativePaths || this.ChangeDirectoryBeforeFileOperationInternal)
            {
                if (!string.IsNullOrEmpty(this.m_CurrentDirectory) && StartsWithPath(path, this.m_CurrentDirectory))
                {
                    char last = this.m_CurrentDirectory[this.m_CurrentDirectory.Length - 1];
                    return path.Substring(FileSystemPath.IsDirectorySeparator(last, DirectorySeparators) ?
                        this.m_CurrentDirectory.Length :
                        this.m_CurrentDirectory.Length + 1);
                }
            }
            // When the conditions above are not met, the full path is returned unchanged.
            return path;
        }

        /// <summary>
        /// Builds the directory-change command. With relative paths on and a known current
        /// directory, a target under the current directory is sent relative to it. A target that is
        /// the direct parent of the current directory becomes "CDUP". Any other target is sent as
        /// "CWD" with the path unchanged.
        /// </summary>
        private string GetChangeDirectoryCommand(string path)
        {
            if (this.m_UseRelativePaths && !string.IsNullOrEmpty(this.m_CurrentDirectory))
            {
                char last;
                // Example: current "/a" and target "/a/b": last char 'a' is not a separator, so
                // start is 3 and the command becomes "CWD b".
                if (StartsWithPath(path, this.m_CurrentDirectory))
                {
                    last = this.m_CurrentDirectory[this.m_CurrentDirectory.Length - 1];
                    int start = (last == '/' || last == '\\') ?
                        this.m_CurrentDirectory.Length :
                        this.m_CurrentDirectory.Length + 1;
                    path = path.Substring(start);
                }
                else if (StartsWithPath(this.m_CurrentDirectory, path))
                {
                    last = path[path.Length - 1];
                    int start = (last == '/' || last == '\\') ?
                        path.Length :
                        path.Length + 1;
                    string remainder = this.m_CurrentDirectory.Substring(start);
                    if (remainder.IndexOfAny(FileSystemPath.DefaultDirectorySeparators) == -1)
                    {
                        return "CDUP";
                    }
                }
            }
            return "CWD " + path;
        }

        #endregion

        #region Transfers

        /// <summary>
        /// Uploads one item from source and returns the number of source bytes consumed. Setup
        /// builds the store command, opens the data stream and speed limiter, and starts the
        /// transfer. A chunked copy loop follows, and the finally block restores the temporary
        /// settings and releases the per-transfer objects.
        /// </summary>
        internal long UploadFileInternal(ProgressFileItem item, Stream source, AsyncOperation asyncOp)
        {
            FileSystemProgressEventArgs progress;
            string path = item.DestinationFileInfo.FullName;
            // The one-shot m_NextPutCommand takes precedence and is cleared both in the setup
            // failure path and in finally, so it affects only a single upload.
            string command = this.m_NextPutCommand ?? this.m_PutCommand;
            long offset = item.DestinationOffset;
            long length = item.TransferLength;
            FileTransferType? previousTransferType = null;
            // A destination that matches any ASCII file condition is uploaded in ASCII mode. The
            // previous type is saved here and restored in both the catch and the finally block.
            if (this.m_AsciiFileConditions != null && SearchCondition.MatchesOneCondition(item.DestinationFileInfo, this.m_AsciiFileConditions))
            {
                previousTransferType = this.m_TransferType;
                this.m_TransferType = FileTransferType.Ascii;
            }
            path = GetRelativePath(path);
            // Every command except STOU gets the relative path appended. STOU instead receives
            // arguments from the command settings, and the name the server stored is read back
            // from the data connection after the copy loop.
            if (command != "STOU")
            {
                command = command + " " + path;
            }
            else
            {
                command += this.m_CommandSettings.GetStoreUniqueArguments();
            }
            // On a setup failure, the catch block below calls EnableDisconnect before rethrowing.
            DisableDisconnect();
            try
            {
                // The transfer type is applied before the data stream is created, so a temporary
                // ASCII switch takes effect for this transfer.
                ApplyTransferType();
                // The new upload stream receives the previous m_DataConnection; in Block mode that
                // field is kept between transfers. The speed limiter wraps the stream and copies
                // the current limits, and the MaxDownloadSpeed and MaxUploadSpeed setters push
                // later changes to it while it is active.
                this.m_DataConnection = new FtpUploadDataStream(true, this, this.m_DataConnection, command, offset, length, path, asyncOp);
                this.m_ActiveSpeedLimiter = new SpeedLimiter(this.m_DataConnection);
                this.m_ActiveSpeedLimiter.MaxDownloadSpeed = this.m_MaxDownloadSpeed;
                this.m_ActiveSpeedLimiter.MaxUploadSpeed = this.m_MaxUploadSpeed;
                BeginDataTransfer(asyncOp, false, command, this.m_DataConnection, offset, TransferState.StartUploadingFile);
            }
            catch (Exception ex)
            {
                this.m_NextPutCommand = null;
                if (previousTransferType.HasValue)
                {
                    this.m_TransferType = previousTransferType.Value;
                }
                EnableDisconnect();
                HandleTransferException(ex);
                throw;
            }
            // sent counts source bytes read (uncompressed, even in zlib mode), pending holds bytes
            // not yet reported in a progress event, and lastTick is the tick count of the last
            // report.
            long sent = 0L;
            int lastTick = Environment.TickCount;
            long pending = 0L;
            try
            {
                try
                {
                    long reported = 0L;
                    int tick = 0;
                    int chunkSize = this.m_UploadBufferSize;
                    // A zero-byte progress event is raised before any data moves, so listeners see
                    // the transfer start.
                    progress = new FileSystemProgressEventArgs(asyncOp, TransferState.TransferringFile, 0L, 0L, item);
                    FileSystemProgressEventArgs.Raise(progress);
                    // Zlib mode drives the deflater as a state machine: feed input when it needs
                    // input, collect output into m_RawBuffer, and write a full buffer (or the
                    // leftovers at the end) through the speed limiter.
                    if (this.m_TransferMode == FtpTransferMode.ZlibCompressed)
                    {
                        ZlibDeflater deflater = new ZlibDeflater();
                        byte[] input = new byte[49152];
                        int outputLength = 0;
                        long lastRead = 0L;
                        int read;
                        while (!item.IsSkipRequested())
                        {
                            switch (deflater.State)
                            {
                                // Before reading more input, progress is reported for the bytes
                                // consumed since the previous read (sent - lastRead). A report is
                                // sent immediately when ProgressInterval is 0, or once the
                                // interval has elapsed; otherwise the bytes are added to pending.
                                case DeflaterState.NeedsInput:
                                    if (sent != lastRead)
                                    {
                                        if (base.ProgressInterval == 0 || (tick = Environment.TickCount) - lastTick >= base.ProgressInterval)
                                        {
                                            progress = new FileSystemProgressEventArgs(asyncOp, TransferState.TransferringFile, sent, pending + sent - lastRead, item);
                                            FileSystemProgressEventArgs.Raise(progress);
                                            lastTick = tick;
                                            pending = 0L;
                                            reported = sent;
                                        }
                                        else
                                        {
                                            pending += sent - lastRead;
                                        }
                                        lastRead = sent;
                                    }
                                    read = input.Length;
                                    // With a non-negative TransferLength, the read is capped at
                                    // the remaining bytes. Example: length 100000 and sent 98304
                                    // give min(1696, 49152) = 1696. The next pass computes 0 and
                                    // skips Read entirely.
                                    if (item.TransferLength >= 0L)
                                    {
                                        read = (int)Math.Min(length - sent, (long)read);
                                    }
                                    if (read != 0)
                                    {
                                        read = source.Read(input, 0, read);
                                    }
                                    sent += read;
                                    // A zero read means the source ended or the length was
                                    // reached. SetInput with FlushMode.Finish then asks the
                                    // deflater to complete the stream, and continue lets its
                                    // remaining output drain.
                                    if (read == 0)
                                    {
                                        deflater.SetInput(input, 0, 0, FlushMode.Finish);
                                        continue;
                                    }
                                    deflater.SetInput(input, 0, read, FlushMode.None);
                                    continue;

                                // Compressed output accumulates in m_RawBuffer starting at
                                // outputLength. A partly filled buffer continues the loop, and
                                // only a full buffer (m_UploadBufferSize bytes) breaks out to be
                                // written.
                                case DeflaterState.HasOutput:
                                    outputLength += deflater.ReadOutput(this.m_RawBuffer, outputLength, this.m_UploadBufferSize - outputLength);
                                    if (outputLength < this.m_UploadBufferSize)
                                    {
                                        continue;
                                    }
                                    break;

                                // Finished breaks out so that any output left in the buffer is
                                // written below.
                                case DeflaterState.Finished:
                                    break;
                            }
                            // The code after the switch runs only from a full HasOutput buffer or
                            // Finished, because NeedsInput always continues. An empty buffer here
                            // means compression has finished, so a final progress event is sent if
                            // needed and the loop ends.
                            if (outputLength > 0)
                            {
                                this.m_ActiveSpeedLimiter.Write(this.m_RawBuffer, 0, outputLength);
                                outputLength = 0;
                                CheckAbort();
                                UpdateKeepAlive();
                            }
                            else
                            {
                                if (sent > reported)
                                {
                                    progress = new FileSystemProgressEventArgs(asyncOp, TransferState.TransferringFile, sent, pending, item);
                                    FileSystemProgressEventArgs.Raise(progress);
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Stream and Block modes copy raw bytes: read up to chunkSize, capped at
                        // the remaining length when it is known, and write each chunk through the
                        // speed limiter.
                        while (!item.IsSkipRequested())
                        {
                            int count = chunkSize;
                            if (length >= 0L)
                            {
                                count = (int)Math.Min(length - sent, (long)count);
                            }
                            if (count != 0)
                            {
                                count = source.Read(this.m_RawBuffer, 0, count);
                            }
                            // A zero count ends the loop. A last progress event is raised only if
                            // some bytes were sent after the last report.
                            if (count == 0)
                            {
                                if (sent > reported)
                                {
                                    progress = new FileSystemProgressEventArgs(asyncOp, TransferState.TransferringFile, sent, pending, item);
                                    FileSystemProgressEventArgs.Raise(progress);
                                }
                                break;
                            }
                            this.m_ActiveSpeedLimiter.Write(this.m_RawBuffer, 0, count);
                            sent += count;
                            // CheckAbort runs between chunks so a cancellation stops the upload at
                            // a chunk boundary, and UpdateKeepAlive runs after each chunk.
                            CheckAbort();
                            UpdateKeepAlive();
                            if (count > 0)
                            {
                                // Throttling example: with ProgressInterval 1000 ms and a
                                // 65536-byte chunk every 200 ms, four chunks accumulate 262144
                                // bytes in pending. The fifth raises one event with increment
                                // 327680 and resets pending.
                                if (base.ProgressInterval == 0 || (tick = Environment.TickCount) - lastTick >= base.ProgressInterval)
                                {
                                    progress = new FileSystemProgressEventArgs(asyncOp, TransferState.TransferringFile, sent, pending + count, item);
                                    FileSystemProgressEventArgs.Raise(progress);
                                    lastTick = tick;
                                    pending = 0L;
                                    reported = sent;
                                }
                                else
                                {
                                    pending += count;
                                }
                            }
                        }
                    }
                    // After the copy loop the stored file name is taken from the data connection;
                    // this is the value that matters for STOU uploads.
                    this.m_LastStoredFileName = this.m_DataConnection.StoredFileName;
                }
                catch (Exception ex)
                {
                    HandleTransferException(ex);
                    throw;
                }
            }
            finally
            {
                // In Block mode the data connection stays in m_DataConnection and is passed to the
                // next transfer's stream. Other modes clear it. The limiter is closed, the
                // one-shot command is cleared, and the transfer type is restored.
                if (this.m_TransferMode != FtpTransferMode.Block)
                {
                    this.m_DataConnection = null;
                }
                if (this.m_ActiveSpeedLimiter != null)
                {
                    this.m_ActiveSpeedLimiter.Close();
                }
                this.m_NextPutCommand = null;
                if (previousTransferType.HasValue)
                {
                    this.m_TransferType = previousTransferType.Value;
                }
            }
            // A skip request ends the loop early, so the count can be smaller than TransferLength.
            return sent;
        }

        /// <summary>
        /// Downloads one item into destination and returns the number of bytes written.
        /// retrieveOnly selects RetrievingFile instead of StartDownloadingFile and TransferringFile
        /// as the state for startup and progress.
        /// </summary>
        internal long DownloadFileInternal(bool retrieveOnly, ProgressFileItem item, Stream destination, AsyncOperation asyncOp)
        {
            string path = item.SourceFileInfo.FullName;
            path = GetRelativePath(path);
            long offset = item.SourceOffset;
            long length = item.TransferLength;
            // The RETR path comes from GetRelativePath, so it is relative to the current directory
            // only under that method's conditions.
            string command = "RETR " + path;
            DisableDisconnect();
            FileSystemProgressEventArgs progress;
            try
            {
                // Mirrors the upload setup: the previous data connection is handed to the new
                // stream, the limiter copies the current speed limits, and a setup failure
                // re-enables disconnect before rethrowing.
                this.m_DataConnection = new FtpDownloadDataStream(true, this, this.m_DataConnection, command, offset, length, asyncOp);
                this.m_ActiveSpeedLimiter = new SpeedLimiter(this.m_DataConnection);
                this.m_ActiveSpeedLimiter.MaxDownloadSpeed = this.m_MaxDownloadSpeed;
                this.m_ActiveSpeedLimiter.MaxUploadSpeed = this.m_MaxUploadSpeed;
                BeginDataTransfer(asyncOp, false, command, this.m_DataConnection, offset,
                    retrieveOnly ? TransferState.RetrievingFile : TransferState.StartDownloadingFile);
            }
            catch (Exception ex)
            {
                EnableDisconnect();
                HandleTransferException(ex);
                throw;
            }
            long received = 0L;
            int lastTick = Environment.TickCount;
            long pending = 0L;
            try
            {
                try
                {
                    // Data is read through the speed limiter. In zlib mode it is further wrapped
                    // in a ZlibStream, so received counts decompressed bytes.
                    Stream input = this.m_ActiveSpeedLimiter;
                    if (this.m_TransferMode == FtpTransferMode.ZlibCompressed)
                    {
                        input = new ZlibStream(input);
                    }
                    long reported = 0L;
                    int tick = 0;
                    TransferState progressState = retrieveOnly ? TransferState.RetrievingFile : TransferState.TransferringFile;
                    progress = new FileSystemProgressEventArgs(asyncOp, progressState, 0L, 0L, item);
                    FileSystemProgressEventArgs.Raise(progress);
                    bool endOfData = false;
                    // A do-while loop reads the first chunk before checking for a skip request,
                    // which is tested after each chunk.
                    do
                    {
                        int count = this.m_DownloadBufferSize;
                        if (length >= 0L)
                        {
                            // A known length caps each read at the remaining bytes. When received
                            // reaches length, count becomes 0 and Read is not called.
                            count = (int)Math.Min(length - received, (long)count);
                        }
                        if (count != 0)
                        {
                            count = input.Read(this.m_RawBuffer, 0, count);
                        }
                        // A zero count is the natural end of the data. endOfData records this so
                        // that leaving by a skip request can be told apart afterwards.
                        if (count == 0)
                        {
                            if (received > reported)
                            {
                                progress = new FileSystemProgressEventArgs(asyncOp, progressState, received, pending, item);
                                FileSystemProgressEventArgs.Raise(progress);
                            }
                            endOfData = true;
                            break;
                        }
                        destination.Write(this.m_RawBuffer, 0, count);
                        received += count;
                        CheckAbort();
                        UpdateKeepAlive();
                        // Progress uses the same throttling as upload: report at once when
                        // ProgressInterval is 0 or the interval has elapsed, otherwise add the
                        // chunk to pending.
                        if (base.ProgressInterval == 0 || (tick = Environment.TickCount) - lastTick >= base.ProgressInterval)
                        {
                            progress = new FileSystemProgressEventArgs(asyncOp, progressState, received, pending + count, item);
                            FileSystemProgressEventArgs.Raise(progress);
                            lastTick = tick;
                            pending = 0L;
                            reported = received;
                            continue;
                        }
                        pending += count;
                    } while (!item.IsSkipRequested());
                    // Leaving the loop through a skip request, rather than end of data, marks the
                    // item as skipped.
                    if (!endOfData)
                    {
                        item.State = TransferState.FileSkipped;
                    }
                }
                catch (Exception ex)
                {
                    HandleTransferException(ex);
                    throw;
                }
            }
            finally
            {
                // Same cleanup as upload, except that no transfer type is restored because
                // download never switches it.
                if (this.m_TransferMode != FtpTransferMode.Block)
                {
                    this.m_DataConnection = null;
                }
                if (this.m_ActiveSpeedLimiter != null)
                {
                    this.m_ActiveSpeedLimiter.Close();
                }
            }
            return received;
        }

        #endregion
        
        #region Protected virtual

        /// <summary>
        /// Clones this instance into another instance of <see cref="Ftp"></see>.
        /// </summary>
        /// <returns>The clone.</returns>
        internal override FileSystem CloneInternal()
        {
            // The new instance runs Init, which gives it default settings and a fresh SslConfig.
            // CopyInto then copies base-class state, and the assignments below overwrite the FTP
            // settings. Reference-typed fields such as m_Proxy and m_Security are assigned, not
            // duplicated, so the clone and the original share those objects.
            Ftp copy = new Ftp();
            CopyInto(copy);
            copy.m_Passive = this.m_Passive;
            copy.m_DataAddress = this.m_DataAddress;
            copy.m_ConvertDosLineBreak = this.m_ConvertDosLineBreak;
            copy.m_UseAdat = this.m_UseAdat;
            copy.m_UploadBufferSize = this.m_UploadBufferSize;
            copy.m_DownloadBufferSize = this.m_DownloadBufferSize;
            copy.m_ChangeDirectoryBeforeFileOperation = this.m_ChangeDirectoryBeforeFileOperation;
            copy.m_ChangeDirectoryBeforeListing = this.m_ChangeDirectoryBeforeListing;
            copy.m_UseCommandMode = this.m_UseCommandMode;
            copy.m_Encoding = this.m_Encoding;
            copy.m_SecureUpgradeType = this.m_SecureUpgradeType;
            copy.m_PutCommand = this.m_PutCommand;
            copy.m_SecureDataTransfers = this.m_SecureDataTransfers;
            copy.m_LastMessageCode = this.m_LastMessageCode;
            copy.m_ConnectedUsingSecureFtpsUpgrade = this.m_ConnectedUsingSecureFtpsUpgrade;
            copy.m_ChangeDirectoryWhileUploadingPath = this.m_ChangeDirectoryWhileUploadingPath;
            copy.m_Proxy = this.m_Proxy;
            copy.m_ProxyUserName = this.m_ProxyUserName;
            copy.m_ProxyPassword = this.m_ProxyPassword;
            copy.m_AbortTimeout = this.m_AbortTimeout;
            copy.m_Timeout = this.m_Timeout;
            copy.m_UserName = this.m_UserName;
            copy.m_Password = this.m_Password;
            copy.m_ServerType = this.m_ServerType;
            copy.m_TransferType = this.m_TransferType;
            copy.m_TransferMode = this.m_TransferMode;
            copy.m_Security = this.m_Security;
            copy.m_MaxDownloadSpeed = this.m_MaxDownloadSpeed;
            copy.m_MaxUploadSpeed = this.m_MaxUploadSpeed;
            copy.m_AuthenticationParameters = this.m_AuthenticationParameters;
            copy.m_Account = this.m_Account;
            copy.m_ConnectionParameters = this.m_ConnectionParameters;
            copy.m_AsciiFileConditions = this.m_AsciiFileConditions;
            copy.m_ClearCommandChannel = this.m_ClearCommandChannel;
            copy.m_ListingCommand = this.m_ListingCommand;
            copy.m_ListingOptions = this.m_ListingOptions;
            copy.m_KeepAliveInterval = this.m_KeepAliveInterval;
            copy.m_DataConnectionTimeout = this.m_DataConnectionTimeout;
            copy.m_ReuseDataConnection = this.m_ReuseDataConnection;
            copy.m_UseExtendedPassiveMode = this.m_UseExtendedPassiveMode;
            copy.m_VerifyDataAddress = this.m_VerifyDataAddress;
            copy.m_ServerTimeZoneOffset = this.m_ServerTimeZoneOffset;
            copy.m_UseMlsd = this.m_UseMlsd;
            copy.m_DateTimeFormat = this.m_DateTimeFormat;
            copy.m_RemoteFileSystemProxy = this.m_RemoteFileSystemProxy;
            copy.m_UseRelativePaths = this.m_UseRelativePaths;
            copy.m_DataPortRetries = this.m_DataPortRetries;
            copy.m_ListingParser = this.m_ListingParser;
            copy.m_CommandSettings = this.m_CommandSettings;
            copy.m_Features = this.m_Features;
            copy.m_ResponseRead = this.m_ResponseRead;
            copy.m_CommandSent = this.m_CommandSent;
            copy.m_TraceWriter = this.m_TraceWriter;
            // The handler chains are copied, so the clone invokes the same certificate handlers.
            // Because delegate chains are immutable, later subscriptions on either instance do not
            // affect the other.
            copy.m_CertificateReceived = this.m_CertificateReceived;
            copy.m_CertificateRequired = this.m_CertificateRequired;
            return copy;        
        }

        #endregion
        
        #region Properties
        
        #region Protected

        /// <summary>
        /// The command channel counts as secure only when the secure mode is neither None nor
        /// DataChannelOnly and m_ClearCommandChannel is not set.
        /// </summary>
        internal override bool IsCommandChannelSecure
        {
            get
            {
                return this.m_SecureMode != FtpSecureMode.None &&
                    this.m_SecureMode != FtpSecureMode.DataChannelOnly &&
                    !this.m_ClearCommandChannel;
            }
        }

        /// <summary>
        /// True only in the Ready state; connecting, disconnected and disposed states all give
        /// false.
        /// </summary>
        internal bool IsConnectionActive
        {
            get
            {
                return this.m_State == RemoteFileSystemState.Ready;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal override NameCaseSensitivity FileNameCaseSensitivity
        {
            get { return NameCaseSensitivity.CaseSensitive; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal override NameCaseSensitivity DirectoryNameCaseSensitivity
        {
            get { return NameCaseSensitivity.CaseSensitive; }
        }

        /// <summary>
        /// Backed by the same field as the public ChangeDirectoryBeforeListing, so setting either
        /// one changes both.
        /// </summary>
        internal override bool ChangeDirectoryBeforeListingInternal
        {
            get { return this.m_ChangeDirectoryBeforeListing; }
            set { this.m_ChangeDirectoryBeforeListing = value; }
        }

        /// <summary>
        /// Backed by the same field as ChangeDirectoryBeforeFileOperation. GetRelativePath reads
        /// this to decide whether to strip the current directory.
        /// </summary>
        internal override bool ChangeDirectoryBeforeFileOperationInternal
        {
            get { return this.m_ChangeDirectoryBeforeFileOperation; }
            set { this.m_ChangeDirectoryBeforeFileOperation = value; }
        }

        #endregion
        #region Public

        /// <summary>
        /// Gets an allowed feature list for this instance.
        /// </summary>
        /// <value>A value indicating which features are allowed in this instance.</value>
        public FtpFeatures Features
        {
            // Returns the same FtpFeatures instance each time and has no setter; callers change
            // features through that object.
            get { return this.m_Features; }
        }

        /// <summary>
        /// Gets the features supported by this file system.
        /// </summary>
        public override FileSystemFeatures FileSystemFeatures
        {
            get { return this.m_FileSystemFeatures; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to force the UploadFiles, DownloadFiles and DeleteDirectory methods
        /// to change directory before listing remote directory while transferring or deleting files.
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        [Description("Indicates whether to force the UploadFiles, DownloadFiles and DeleteDirectory methods to change directory before listing remote directory while transferring or deleting files.")]
        public bool ChangeDirectoryBeforeListing
        {
            get { return this.m_ChangeDirectoryBeforeListing; }
            set { this.m_ChangeDirectoryBeforeListing = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to force the UploadFiles, DownloadFiles and DeleteDirectory methods
        /// to change directory before transferring or deleting files.
        /// </summary>
        [Description("Indicates whether to force the UploadFiles, DownloadFiles and DeleteDirectory methods to change directory before transferring or deleting files.")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool ChangeDirectoryBeforeFileOperation
        {
            get { return this.m_ChangeDirectoryBeforeFileOperation; }
            set { this.m_ChangeDirectoryBeforeFileOperation = value; }
        }

        /// <summary>
        /// Gets the full directory separator character array.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override char[] DirectorySeparators
        {
            // Used by StartsWithPath and GetRelativePath to recognise separators when comparing
            // and trimming paths.
            get { return FileSystemPath.DefaultDirectorySeparators; }
        }

        /// <summary>
        /// Gets the characters that are not allowed in paths.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override char[] InvalidPathChars
        {
            get { return FileSystemPath.DefaultInvalidPathChars; }
        }

        /// <summary>
        /// Gets the local connection end point for this instance.
        /// </summary>
        public EndPoint LocalEndPoint
        {
            // Monitor.Enter with a lockTaken flag ensures the lock is released in finally only if
            // it was actually acquired. Throws InvalidOperationException when no control socket
            // exists.
            get
            {
                bool lockTaken = false;
                EndPoint endPoint;
                try
                {
                    Monitor.Enter(this.m_Lock, ref lockTaken);
                    if (this.m_FtpSocket == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    endPoint = this.m_FtpSocket.LocalEndPoint;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.m_Lock);
                    }
                }
                return endPoint;
            }
        }

        /// <summary>
        /// Gets the remote connection end point for this instance.
        /// </summary>
        public EndPoint RemoteEndPoint
        {
            // Same locking and not-connected check as LocalEndPoint, returning the control
            // socket's remote endpoint.
            get
            {
                bool lockTaken = false;
                EndPoint endPoint;
                try
                {
                    Monitor.Enter(this.m_Lock, ref lockTaken);
                    if (this.m_FtpSocket == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    endPoint = this.m_FtpSocket.RemoteEndPoint;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.m_Lock);
                    }
                }
                return endPoint;
            }
        }

        /// <summary>
        /// Gets the current state of this instance.
        /// </summary>
        /// <value>Current state of this instance.</value>
        public RemoteFileSystemState State
        {
            // Read without taking m_Lock.
            get { return this.m_State; }
        }
        
        /// <summary>
        /// Gets the current transfer state of the last transfer operation for this instance.
        /// </summary>
        /// <value>Current transfer state of the last transfer operation for this instance.</value>
        public TransferState TransferState
        {
            get { return this.m_FileTransferState; }
        }
        
        /// <summary>
        /// Gets a value indicating the FTP server type.
        /// </summary>
        /// <value>Type of the server.</value>
        public FtpServerType ServerType
        {
            get { return this.m_ServerType; }
        }

        /// <summary>
        /// Gets or sets a value indicating the operation timeout in milliseconds.
        /// </summary>
        /// <value>Operation timeout in milliseconds.</value>
        public int Timeout
        {
            get { return this.m_Timeout; }
            // Values below -1 throw. Values 0 and -1 become -1, values 1 to 999 become 1000, and
            // larger values are kept. For example, 500 is stored as 1000 and 1500 is stored as is.
            set
            {
                if (value < -1)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                if (value < 1)
                {
                    value = -1;
                }
                else if (value < 1000)
                {
                    value = 1000;
                }
                this.m_Timeout = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating how long to wait for a reply from the server before
        /// timing out the abort operation in milliseconds.
        /// </summary>
        /// <value>Timeout in milliseconds.</value>
        public int AbortTimeout
        {
            get { return this.m_AbortTimeout; }
            // No upper bound and no exception: any value below 1000, including negatives, is
            // stored as 1000.
            set
            {
                if (value < 1000)
                {
                    value = 1000;
                }
                this.m_AbortTimeout = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the control connection is secured.
        /// </summary>
        /// <value><b>true</b> if this instance is connection secured; otherwise, <b>false</b>.</value>
        public bool IsConnectionSecured
        {
            // Uses the same locking and not-connected check as the endpoint getters, returning the
            // m_IsSecure flag.
            get
            {
                bool lockTaken = false;
                bool secure;
                try
                {
                    Monitor.Enter(this.m_Lock, ref lockTaken);
                    if (this.m_FtpSocket == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    secure = this.m_IsSecure;
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this.m_Lock);
                    }
                }
                return secure;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether subsequent data transfers should be secured.
        /// </summary>
        /// <value><b>true</b> if data transfers are secured; otherwise, <b>false</b>.</value>
        public bool SecureDataTransfers
        {
            get { return this.m_SecureDataTransfers; }
            set { this.m_SecureDataTransfers = value; }
        }

        /// <summary>
        /// Gets or sets the IP address this instance will be bound to when transferring data.
        /// </summary>
        /// <value>IP address to bind to.</value>
        public IPAddress DataAddress
        {
            get { return this.m_DataAddress; }
            // Accepts any value, including null. The assignment sits between DisableDisconnect and
            // EnableDisconnect.
            set
            {
                DisableDisconnect();
                this.m_DataAddress = value;
                EnableDisconnect();
            }
        }

        /// <summary>
        /// Gets or sets the range of ports the data connection will be bound to when transferring data in active mode.
        /// </summary>
        /// <value>Range of ports to bind to.</value>
        public PortRange DataPortRange
        {
            get { return this.m_DataPortRange; }
            // Null is replaced by PortRange.Any, so DataPortRange never returns null after being
            // set.
            set
            {
                if (value == null)
                {
                    value = PortRange.Any;
                }
                DisableDisconnect();
                this.m_DataPortRange = value;
                EnableDisconnect();
            }
        }

        /// <summary>
        /// Gets or sets the SSL/TLS security configuration.
        /// </summary>
        /// <value>SSL/TLS security configuration.</value>
        public SslConfig Security
        {
            get { return this.m_Security; }
            // Null throws, so the property keeps returning a configuration object.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.m_Security = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the maximum speed to download data in bytes per second.
        /// </summary>
        /// <value>The maximum speed to download data in bytes per second.</value>
        public int MaxDownloadSpeed
        {
            get { return this.m_MaxDownloadSpeed; }
            // Negative values throw, and 0 is accepted. Under m_Lock the new limit is stored and
            // pushed to the speed limiter of a running transfer, so the change takes effect
            // mid-transfer. The limiter is read into a local before the null check.
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                lock (this.m_Lock)
                {
                    this.m_MaxDownloadSpeed = value;
                    SpeedLimiter limiter = this.m_ActiveSpeedLimiter;
                    if (limiter != null)
                    {
                        limiter.MaxDownloadSpeed = this.m_MaxDownloadSpeed;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the maximum speed to upload data in bytes per second.
        /// </summary>
        /// <value>The maximum speed to upload data in bytes per second.</value>
        public int MaxUploadSpeed
        {
            get { return this.m_MaxUploadSpeed; }
            // Same rules as MaxDownloadSpeed: negatives throw, and the value is applied to the
            // active limiter under m_Lock.
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                lock (this.m_Lock)
                {
                    this.m_MaxUploadSpeed = value;
                    SpeedLimiter limiter = this.m_ActiveSpeedLimiter;
                    if (limiter != null)
                    {
                        limiter.MaxUploadSpeed = this.m_MaxUploadSpeed;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value to indicate whether to use passive connection type.
        /// Passive mode is needed for most client/server configurations.
        /// </summary>
        /// <value><b>true</b> if use passive; otherwise, <b>false</b>.</value>
        public bool Passive
        {
            get { return this.m_Passive; }
            set { this.m_Passive = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether subsequent data transfers should be transferred in ASCII
        /// or in Binary mode.
        /// </summary>
        /// <value>Type of the transfer. It should be either <b>FileTransferType.Ascii</b> or
        /// <b>FileTransferType.Binary</b>.</value>
        public FileTransferType TransferType
        {
            get { return this.m_TransferType; }
            // Only Ascii and Binary are accepted; any other enum value throws. An upload that
            // matches the ASCII file conditions switches to Ascii temporarily and restores this
            // value afterwards.
            set
            {
                switch (value)
                {
                    case FileTransferType.Ascii:
                    case FileTransferType.Binary:
                        this.m_TransferType = value;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the current transfer mode for subsequent transfer operations.
        /// </summary>
        /// <value>The mode. Possible values are Stream, ZlibCompressed and Block.</value>
        public FtpTransferMode TransferMode
        {
            get { return this.m_TransferMode; }
            // Only the three listed modes are accepted. ZlibCompressed selects the deflate and
            // inflate paths in the transfer loops, and Block keeps the data connection between
            // transfers.
            set
            {
                switch (value)
                {
                    case FtpTransferMode.Stream:
                    case FtpTransferMode.ZlibCompressed:
                    case FtpTransferMode.Block:
                        this.m_TransferMode = value;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
            }
        }

        /// <summary>
        /// Gets or sets the encoding to use when converting strings.
        /// </summary>
        /// <value>The encoding to use for special characters.</value>
        public Encoding Encoding
        {
            get { return this.m_Encoding; }
            // Null throws, so the encoding used for converting strings is always set.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                this.m_Encoding = value;
            }
        }

        /// <summary>
        /// Gets or sets the proxy to connect through.
        /// </summary>
        /// <value>The FTP proxy.</value>
        public FtpProxy Proxy
        {
            // Returns null whenever a remote file system proxy is configured, even though m_Proxy
            // still holds an object.
            get
            {
                if (this.m_RemoteFileSystemProxy != null)
                {
                    return null;
                }
                return this.m_Proxy;
            }
            // Null throws. Setting a proxy clears m_RemoteFileSystemProxy, so the getter returns
            // the new value from then on.
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Cannot set null proxy.");
                }
                DisableDisconnect();
                this.m_Proxy = value;
                this.m_RemoteFileSystemProxy = null;
                EnableDisconnect();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the size of the buffer that holds the data in the memory
        /// during upload. A larger buffer size improves performance during data transfer, but uses more
        /// memory.
        /// </summary>
        /// <value>Size of the upload buffer in bytes.</value>
        public int UploadBufferSize
        {
            get { return this.m_UploadBufferSize; }
            set
            {
                // Accepted range is 1024 to 16777216 bytes inclusive; anything outside throws.
                if (value < 1024 || value > 16777216) /* 16 MB */
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                // The shared m_RawBuffer is replaced only if it already exists and is smaller, so
                // it never shrinks and its old contents are discarded. Example: with a 65536-byte
                // buffer, setting 131072 allocates a new 131072-byte array, while setting 4096
                // keeps the existing buffer.
                if (this.m_RawBuffer != null && value > this.m_RawBuffer.Length)
                {
                    this.m_RawBuffer = new byte[value];
                }
                this.m_UploadBufferSize = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the size of the buffer that holds the data in the memory
        /// during download. A larger buffer size improves performance during data transfer, but uses more
        /// memory.
        /// </summary>
        /// <value>Size of the download buffer in bytes.</value>
        public int DownloadBufferSize
        {
            get { return this.m_DownloadBufferSize; }
            set
            {
                // Same range check as UploadBufferSize.
                if (value < 1024 || value > 16777216) /* 16 MB */
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                // m_RawBuffer is shared with uploads. Once allocated, it is at least as large as
                // the largest upload or download size set since then.
                if (this.m_RawBuffer != null && value > this.m_RawBuffer.Length)
                {
                    this.m_RawBuffer = new byte[value];
                }
                this.m_DownloadBufferSize = value;
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
