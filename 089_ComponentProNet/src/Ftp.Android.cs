/*
 * Exposes an FTP client's settings, events and blocking public operations, and keeps the server's
 * current directory in step with the paths used for transfers. Public methods check their
 * arguments, then call the class's synchronous helpers (ConnectSync, AuthenticateSync,
 * ListDirectorySync, GetNameListing and others), passing a null AsyncOperation. The stream
 * accessors used by the FileSystem base pass each path through MapToWorkingPath. That method reads
 * the relativeWorkingDirectory that EnsureWorkingDirectory maintains against homeDirectory.
 * Several setters take syncRoot so that changes reach a live data stream or config. Dispose moves
 * the state to Disposed once, and Clone carries settings and event subscribers over to a new
 * instance.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using ComponentPro.IO;
using ComponentPro.Security;

namespace ComponentPro.Net
{
    public partial class Ftp : FileSystem, IRemoteFileSystem, IFileSystem, IDisposable, ComponentPro.Diagnostics.ITraceSource
    {
        /// <summary>
        /// Backing delegate for ListItemReceived. Clone assigns it directly, so a clone starts with
        /// the same subscribers. Later subscriptions on either instance do not reach the other,
        /// because delegates are immutable.
        /// </summary>
        private EventHandler<FtpListItemReceivedEventArgs> listItemReceived;

        public event EventHandler<CommandResponseEventArgs> CommandResponse;

        public event EventHandler<RemoteFileSystemStateChangedEventArgs> StateChanged;

        public event EventHandler<FtpListItemReceivedEventArgs> ListItemReceived
        {
            add { listItemReceived += value; }
            remove { listItemReceived -= value; }
        }

        public event EventHandler<CertificateReceivedEventArgs> CertificateReceived;

        public event EventHandler<CertificateRequiredEventArgs> CertificateRequired;

        public event EventHandler<RemoteFileSystemListProgressEventArgs> ListProgress;

        /// <summary>
        /// Returns the stored array itself, so changes a caller makes to its items are seen by this
        /// instance.
        /// </summary>
        object[] IRemoteFileSystem.GetConnectionParameters()
        {
            return connectionParameters;
        }

        object[] IRemoteFileSystem.GetAuthenticationParameters()
        {
            return authenticationParameters;
        }

        /// <summary>
        /// When listing support is Unknown or Unsupported, no item details are fetched before a
        /// transfer, because the server cannot be relied on to list them. Otherwise the base class
        /// decides which parts to fetch.
        /// </summary>
        protected internal override GetItemInfoParts GetItemInfoPartsBeforeTransferring(FileSystem anotherFileSystem, bool copy)
        {
            if (listingSupport == ListingSupport.Unknown || listingSupport == ListingSupport.Unsupported)
            {
                return GetItemInfoParts.None;
            }
            return base.GetItemInfoPartsBeforeTransferring(anotherFileSystem, copy);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override char[] DirectorySeparators
        {
            get { return FileSystemPath.DefaultDirectorySeparators; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override char[] InvalidPathChars
        {
            get { return FileSystemPath.DefaultInvalidPathChars; }
        }

        /// <summary>
        /// Both stream directions report Supported, which lets the base class call
        /// GetStreamForWriting and GetStreamForReading below.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get { return CanGetStreamResult.Supported; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get { return CanGetStreamResult.Supported; }
        }

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            // Resolves a relative path against the cached currentDirectory field without asking
            // the server. No size or times are fetched, so the returned info carries -1 and
            // DateTime.MinValue.
            string fullPath = IsPathRooted(path) ? path : CombinePath(currentDirectory, path);
            if (PathNormalization)
            {
                fullPath = base.NormalizePath(fullPath, true, OptionValue.Auto, OptionValue.No);
            }
            return new FtpFileInfo(this, fullPath, originalPath, -1L, isFile ? FtpFileType.File : FtpFileType.Directory, DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        /// Asks the server for the item first. Only when that yields null is a local info object
        /// built from the path alone.
        /// </summary>
        protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
        {
            FtpFileInfo info = (FtpFileInfo)GetItemInfoSync(path, infoParts, asyncOp);
            if (info == null)
            {
                // In the fallback, originalPath survives only when a relative path was combined
                // with the server's current directory. Rooted input, or a failed current-directory
                // query, leaves originalPath null.
                string fullPath = path;
                if (!IsPathRooted(path))
                {
                    try
                    {
                        fullPath = CombinePath(GetCurrentDirectorySync(asyncOp), path);
                    }
                    catch
                    {
                        // The error from querying the current directory is swallowed. fullPath
                        // then stays as the relative input, and only the original-path slot is
                        // cleared.
                        path = null;
                    }
                }
                else
                {
                    path = null;
                }
                // The fallback is always typed as a file with unknown size and times, whatever the
                // item really is.
                info = new FtpFileInfo(this, fullPath, path, -1L, FtpFileType.File, DateTime.MinValue, DateTime.MinValue);
            }
            return info;
        }

        protected internal override FileInfoCollection CreateItemCollection()
        {
            return new FileInfoCollection<FtpFileInfo>();
        }

        protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            // The full name is mapped against the directory that EnsureWorkingDirectory last set.
            // With directory changing enabled, the server therefore receives a path relative to
            // its current directory. The offset counts from the start of the file.
            return OpenUploadStream(MapToWorkingPath(file.FullName), SeekOrigin.Begin, offset, asyncOp);
        }

        protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            return OpenDownloadStream(MapToWorkingPath(file.FullName), SeekOrigin.Begin, offset, asyncOp);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override FileSystemFeatures FileSystemFeatures
        {
            get { return fileSystemFeatures; }
        }

        public bool ChangeDirectoryBeforeListing
        {
            get { return changeDirectoryBeforeListing; }
            set { changeDirectoryBeforeListing = value; }
        }

        public bool ChangeDirectoryBeforeFileOperation
        {
            get { return changeDirectoryBeforeFileOperation; }
            set { changeDirectoryBeforeFileOperation = value; }
        }

        /// <summary>
        /// Builds an unconnected copy for running a parallel operation. No channel or state fields
        /// are assigned here. Config is the only member duplicated through a Clone call. Every
        /// other member, including the credential and parameter arrays and the event delegates, is
        /// assigned by reference. Handlers attached at clone time therefore fire for both
        /// instances.
        /// </summary>
        protected internal override FileSystem Clone()
        {
            Ftp clone = new Ftp();
            CopyMembersToAnotherSystem(clone);
            clone.authenticationParameters = authenticationParameters;
            clone.serverAddress = serverAddress;
            clone.securityMode = securityMode;
            clone.serverPort = serverPort;
            clone.connectionParameters = connectionParameters;
            clone.changeDirectoryBeforeListing = changeDirectoryBeforeListing;
            clone.changeDirectoryBeforeFileOperation = changeDirectoryBeforeFileOperation;
            clone.userName = userName;
            clone.password = password;
            clone.account = account;
            clone.encoding = encoding;
            clone.alternativeProxy = alternativeProxy;
            clone.proxy = proxy;
            clone.serverType = serverType;
            clone.timeout = timeout;
            clone.abortTimeout = abortTimeout;
            clone.secureDataTransfers = secureDataTransfers;
            clone.dataAddress = dataAddress;
            clone.uploadBufferSize = uploadBufferSize;
            clone.downloadBufferSize = downloadBufferSize;
            clone.maxDownloadSpeed = maxDownloadSpeed;
            clone.maxUploadSpeed = maxUploadSpeed;
            clone.keepAliveDuringIdleMilliseconds = keepAliveDuringIdleMilliseconds;
            clone.keepAliveDuringTransferMilliseconds = keepAliveDuringTransferMilliseconds;
            clone.passive = passive;
            // Cloning config keeps later Config changes on the copy from reaching this instance
            // through a shared object.
            clone.config = (FtpConfig)config.Clone();
            clone.StateChanged = StateChanged;
            clone.CommandResponse = CommandResponse;
            clone.listItemReceived = listItemReceived;
            clone.CertificateReceived = CertificateReceived;
            clone.CertificateRequired = CertificateRequired;
            clone.homeDirectory = homeDirectory;
            return clone;
        }

        protected internal override void EnsureFileSystem(FileSystem fileSystem, object[] conn, object[] authn)
        {
            // The fileSystem argument is not used. The remote file system is ensured for this
            // instance with the given connection and authentication arrays.
            ensuredFileSystem = FileSystem.EnsureRemoteFileSystem(this, conn, authn);
        }

        /// <summary>
        /// Moves the server's current directory to the given path, reusing the current position
        /// when it can. relativeWorkingDirectory records where the server now is, relative to
        /// homeDirectory. Every place that sets it to null first changes to homeDirectory, so null
        /// always means the server sits at home. Callers must invoke this before using
        /// MapToWorkingPath results, which rely on that field.
        /// </summary>
        internal void EnsureWorkingDirectory(string path, AsyncOperation asyncOp)
        {
            // An empty path or the home path resets to home with an absolute change.
            if (string.IsNullOrEmpty(path) || path == homeDirectory)
            {
                SetCurrentDirectorySync(homeDirectory, asyncOp);
                relativeWorkingDirectory = null;
                return;
            }
            // The path is compared as given with the recorded relative directory. A match means no
            // server round trip is needed.
            if (path == relativeWorkingDirectory)
            {
                return;
            }
            string relativePath = path;
            // For an absolute path under home, relativePath becomes the home-relative form that is
            // recorded at the end. If the server already sits above the target, path is shortened
            // to a step relative to the current directory, so the change command stays relative.
            if (IsSubPathOf(path, homeDirectory))
            {
                relativePath = base.GetRelativePath(path, homeDirectory);
                if (relativeWorkingDirectory != null && IsSubPathOf(relativePath, relativeWorkingDirectory))
                {
                    path = base.GetRelativePath(relativePath, relativeWorkingDirectory);
                }
            }
            else if (relativeWorkingDirectory != null && !IsPathRooted(path))
            {
                if (IsSubPathOf(path, relativeWorkingDirectory))
                {
                    // The extra character skips the separator after the prefix. For example, with
                    // relativeWorkingDirectory "docs" and path "docs/reports", the server is asked
                    // to change into "reports".
                    path = path.Substring(relativeWorkingDirectory.Length + 1);
                }
                else
                {
                    // The target lies outside the current directory, so an absolute change to home
                    // plus the path is tried once. After one failure relativeChangeFailed stays
                    // set, and later calls skip straight to the two-step route below.
                    if (!relativeChangeFailed)
                    {
                        try
                        {
                            string combined = CombinePath(homeDirectory, path);
                            SetCurrentDirectorySync(combined, asyncOp);
                            relativeWorkingDirectory = relativePath;
                            return;
                        }
                        catch
                        {
                            relativeChangeFailed = true;
                        }
                    }
                    // Two-step route: return to home, then let the final change below move
                    // relatively from there.
                    SetCurrentDirectorySync(homeDirectory, asyncOp);
                    relativeWorkingDirectory = null;
                }
            }
            // Shared final step. path may be absolute, relative to home, or relative to the
            // current directory, depending on the branch taken above. The home-relative form is
            // what gets recorded.
            SetCurrentDirectorySync(path, asyncOp);
            relativeWorkingDirectory = relativePath;
        }

        /// <summary>
        /// Rewrites a path so it is valid relative to the server's current directory. This applies
        /// only when the home directory is known and one of the change-directory options is on;
        /// otherwise the path is returned unchanged. The cases run as follows. An absolute path
        /// under home becomes home-relative. At home, that form is returned. Under the working
        /// directory, the remainder below it is returned. A relative path outside the working
        /// directory is anchored to home. An absolute path outside home passes through.
        /// </summary>
        private string MapToWorkingPath(string path)
        {
            if (homeDirectory != null && (changeDirectoryBeforeListing || changeDirectoryBeforeFileOperation))
            {
                string relativePath = path;
                if (IsPathRooted(path) && IsSubPathOf(path, homeDirectory))
                {
                    relativePath = base.GetRelativePath(path, homeDirectory);
                }
                if (string.IsNullOrEmpty(relativeWorkingDirectory))
                {
                    return relativePath;
                }
                if (IsSubPathOf(relativePath, relativeWorkingDirectory))
                {
                    return base.GetRelativePath(relativePath, relativeWorkingDirectory);
                }
                if (!IsPathRooted(relativePath))
                {
                    return CombinePath(homeDirectory, relativePath);
                }
            }
            return path;
        }

        public EndPoint LocalEndPoint
        {
            get
            {
                // Taken under syncRoot so the control channel cannot be swapped between the null
                // check and the read.
                lock (syncRoot)
                {
                    if (controlChannel == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    return controlChannel.LocalEndPoint;
                }
            }
        }

        public EndPoint RemoteEndPoint
        {
            get
            {
                lock (syncRoot)
                {
                    if (controlChannel == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    return controlChannel.RemoteEndPoint;
                }
            }
        }

        public RemoteFileSystemState State
        {
            get { return state; }
        }

        public TransferState TransferState
        {
            get { return transferState; }
        }

        public FtpServerType ServerType
        {
            get { return serverType; }
        }

        /// <summary>
        /// Values below -1 throw. Zero becomes -1, and positive values are raised to at least 1000.
        /// For example, 0 becomes -1, 500 becomes 1000, and 2500 is kept.
        /// </summary>
        public int Timeout
        {
            get { return timeout; }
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
                timeout = value;
            }
        }

        public int AbortTimeout
        {
            get { return abortTimeout; }
            set
            {
                // Never throws. Any value below 1000, negatives included, is raised to 1000.
                if (value < 1000)
                {
                    value = 1000;
                }
                abortTimeout = value;
            }
        }

        public bool IsConnectionSecured
        {
            get
            {
                lock (syncRoot)
                {
                    if (controlChannel == null)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    return isSecured;
                }
            }
        }

        public bool SecureDataTransfers
        {
            get { return secureDataTransfers; }
            set { secureDataTransfers = value; }
        }

        public IPAddress DataAddress
        {
            get { return dataAddress; }
            set
            {
                BeginPropertyChange();
                dataAddress = value;
                EndPropertyChange();
            }
        }

        public PortRange DataPortRange
        {
            get { return dataPortRange; }
            set
            {
                // Null is accepted and turns into PortRange.Any, so the stored range is never
                // null.
                if (value == null)
                {
                    value = PortRange.Any;
                }
                BeginPropertyChange();
                dataPortRange = value;
                EndPropertyChange();
            }
        }

        public int KeepAliveDuringTransferInterval
        {
            // Stored in milliseconds and exposed in whole seconds; the getter divides with
            // truncation.
            get { return keepAliveDuringTransferMilliseconds / 1000; }
            set
            {
                // The upper bound keeps the multiplication within Int32. 2147483 × 1000 =
                // 2147483000, which is below 2147483647, while 2147484 × 1000 would overflow.
                if (value < 0 || value > 2147483)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                keepAliveDuringTransferMilliseconds = value * 1000;
            }
        }

        public int KeepAliveDuringIdleInterval
        {
            get { return keepAliveDuringIdleMilliseconds / 1000; }
            set
            {
                if (value < 0 || value > 2147483)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                keepAliveDuringIdleMilliseconds = value * 1000;
            }
        }

        public int MaxDownloadSpeed
        {
            get { return maxDownloadSpeed; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                // The lock keeps the new limit and the live data stream consistent. A transfer
                // already in progress picks up the cap at once through
                // MaximumReadKilobytesPerSecond. Zero passes validation.
                lock (syncRoot)
                {
                    maxDownloadSpeed = value;
                    ThrottledStream stream = dataStream;
                    if (stream != null)
                    {
                        stream.MaximumReadKilobytesPerSecond = maxDownloadSpeed;
                    }
                }
            }
        }

        public int MaxUploadSpeed
        {
            get { return maxUploadSpeed; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                // As with MaxDownloadSpeed, the new limit is pushed to any open data stream, here
                // as its write cap.
                lock (syncRoot)
                {
                    maxUploadSpeed = value;
                    ThrottledStream stream = dataStream;
                    if (stream != null)
                    {
                        stream.MaximumWriteKilobytesPerSecond = maxUploadSpeed;
                    }
                }
            }
        }

        public bool Passive
        {
            get { return passive; }
            set { passive = value; }
        }

        public FtpTransferMode TransferMode
        {
            get { return transferMode; }
            set
            {
                // Only Stream, Zlib and Block are stored. Any other enum value, including an
                // undefined numeric cast, throws.
                switch (value)
                {
                    case FtpTransferMode.Stream:
                    case FtpTransferMode.Zlib:
                    case FtpTransferMode.Block:
                        transferMode = value;
                        return;
                    default:
                        throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
            }
        }

        public FileTransferType TransferType
        {
            get { return transferType; }
            set
            {
                switch (value)
                {
                    case FileTransferType.Binary:
                    case FileTransferType.Ascii:
                        transferType = value;
                        return;
                    default:
                        throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
            }
        }

        public System.Text.Encoding Encoding
        {
            get { return encoding; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                encoding = value;
            }
        }

        public FtpProxy Proxy
        {
            get
            {
                // When an alternative proxy is active, the getter hides the FtpProxy and returns
                // null. Setting a proxy clears the alternative, so the new value becomes visible.
                if (alternativeProxy != null)
                {
                    return null;
                }
                return proxy;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Cannot set null proxy.");
                }
                BeginPropertyChange();
                proxy = value;
                alternativeProxy = null;
                EndPropertyChange();
            }
        }

        public FtpConfig Config
        {
            get { return config; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value", "Value cannot be null.");
                }
                // The setter locks syncRoot but the getter does not, so readers may see either the
                // old or the new config object.
                lock (syncRoot)
                {
                    config = value;
                }
            }
        }

        public int UploadBufferSize
        {
            get { return uploadBufferSize; }
            set
            {
                // Accepts 1024 to 16777216 bytes. The shared transferBuffer is only ever grown,
                // never shrunk, and is not created here if it is still null. Once allocated, it
                // stays at least as large as the biggest upload or download size set since then.
                if (value < 1024 || value > 16777216)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                if (transferBuffer != null && value > transferBuffer.Length)
                {
                    transferBuffer = new byte[value];
                }
                uploadBufferSize = value;
            }
        }

        public int DownloadBufferSize
        {
            get { return downloadBufferSize; }
            set
            {
                if (value < 1024 || value > 16777216)
                {
                    throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
                }
                if (transferBuffer != null && value > transferBuffer.Length)
                {
                    transferBuffer = new byte[value];
                }
                downloadBufferSize = value;
            }
        }

        public FtpFeatures SupportedFeatures
        {
            get
            {
                lock (syncRoot)
                {
                    // Only meaningful after connecting; the feature set is read under syncRoot.
                    if (!connected)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }
                    return supportedFeatures;
                }
            }
        }

        public FtpFeatures EnabledFeatures
        {
            get { return enabledFeatures; }
            set
            {
                BeginPropertyChange();
                enabledFeatures = value;
                EndPropertyChange();
            }
        }

        /// <summary>
        /// Disconnects while holding syncRoot and ignores any failure, so Dispose still completes
        /// on a broken connection. The state moves to Disposed only once, and StateChanged is
        /// raised only on the disposing path. Channels are closed outside the lock when disposing.
        /// On the finalizer path only ReleaseResources runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            lock (syncRoot)
            {
                if (connected)
                {
                    try
                    {
                        DisconnectSync(null);
                    }
                    catch
                    {
                    }
                }
                if (state != RemoteFileSystemState.Disposed)
                {
                    RemoteFileSystemState oldState = state;
                    state = RemoteFileSystemState.Disposed;
                    if (disposing)
                    {
                        OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, RemoteFileSystemState.Disposed, null));
                    }
                }
            }
            if (disposing)
            {
                CloseChannels(CloseMode.Normal, null);
            }
            else
            {
                ReleaseResources();
            }
            base.Dispose(disposing);
        }

        public override bool Cancel()
        {
            return base.Cancel();
        }

        /// <summary>
        /// A running transfer is aborted unless this userState is already being canceled, which
        /// avoids a second abort. A connect still in progress is cut off with Disconnect before the
        /// base cancellation runs.
        /// </summary>
        public override bool Cancel(object userState)
        {
            if (transferInProgress && !IsCanceling(userState))
            {
                AbortTransfer();
            }
            if (state == RemoteFileSystemState.Connecting)
            {
                Disconnect();
            }
            return base.Cancel(userState);
        }

        void IRemoteFileSystem.Connect(params object[] parameters)
        {
            // A null array is reported as FtpException rather than ArgumentNullException.
            if (parameters == null)
            {
                throw new FtpException("Not connected to the server or the connection parameters have not been set.");
            }
            if (parameters.Length < 2 || parameters.Length > 3)
            {
                throw new ArgumentException("First item must be server address, the second item must be port number and the third parameter can optionally be the security mode.", "parameters");
            }
            string serverName;
            int serverPort;
            SslSecurityMode security;
            // Casting failures, such as a non-string address or a null or non-int port, are
            // rethrown as the same ArgumentException. The third item defaults to
            // SslSecurityMode.None.
            try
            {
                serverName = (string)parameters[0];
                serverPort = (int)parameters[1];
                security = parameters.Length > 2 ? (SslSecurityMode)parameters[2] : SslSecurityMode.None;
            }
            catch
            {
                throw new ArgumentException("First item must be server address, the second item must be port number and the third parameter can optionally be the security mode.", "parameters");
            }
            Connect(serverName, serverPort, security);
        }

        public void Connect(string serverName, int serverPort)
        {
            Connect(serverName, serverPort, SslSecurityMode.None);
        }

        public void Connect(string serverName)
        {
            Connect(serverName, DefaultPort, SslSecurityMode.None);
        }

        public void Connect(string serverName, SslSecurityMode security)
        {
            // Port 0 is passed on to NormalizeServerAddress like any other port.
            Connect(serverName, 0, security);
        }

        public void Connect(string serverName, int serverPort, SslSecurityMode security)
        {
            // Address and port are normalized in place before connecting. The explicit SSL auth
            // type comes from the current config.
            NormalizeServerAddress(ref serverName, ref serverPort, security);
            ConnectSync(serverName, serverPort, null, security, config.SslExplicitAuthType, null);
        }

        void IRemoteFileSystem.Disconnect()
        {
            DisconnectSync(null);
        }

        public string Disconnect()
        {
            return DisconnectSync(null);
        }

        public Stream GetDownloadStream(string remotePath)
        {
            return GetDownloadStream(remotePath, SeekOrigin.Begin, 0L);
        }

        public Stream GetDownloadStream(string remotePath, SeekOrigin origin, long offset)
        {
            // The path goes to the server as given; unlike GetStreamForReading, it is not mapped
            // through MapToWorkingPath. The origin and offset pair is checked before any stream is
            // opened.
            ValidatePath(remotePath, "remotePath");
            ArgumentValidator.ValidateSeek(origin, offset, "offset");
            return OpenDownloadStream(remotePath, origin, offset, null);
        }

        public Stream GetUploadStream(string remotePath)
        {
            ValidatePath(remotePath, "remotePath");
            return GetUploadStream(remotePath, SeekOrigin.Begin, 0L);
        }

        public Stream GetUploadStream(string remotePath, SeekOrigin origin, long offset)
        {
            ValidatePath(remotePath, "remotePath");
            ArgumentValidator.ValidateSeek(origin, offset, "offset");
            return OpenUploadStream(remotePath, origin, offset, null);
        }

        public override string CreateDirectory(string path)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            return CreateDirectorySync(path, (ProgressFileItem)null, (AsyncOperation)null);
        }

        public void RemoteCopy(Ftp destinationFtpServer, string sourceFilePath, string destinationFilePath)
        {
            // Both servers must be supplied, and both paths are checked, before the copy starts.
            if (destinationFtpServer == null)
            {
                throw new ArgumentNullException("destinationFtpServer");
            }
            FileSystemPath.ValidateRemotePath(sourceFilePath, "sourceFilePath");
            FileSystemPath.ValidateRemotePath(destinationFilePath, "destinationFilePath");
            RemoteCopySync(destinationFtpServer, sourceFilePath, destinationFilePath, null);
        }

        public void ClearCommandChannel()
        {
            ClearCommandChannelSync(null);
        }

        public void UpgradeConnection()
        {
            UpgradeConnectionSync(null, config.SslExplicitAuthType, null);
        }

        public override void Rename(string path, string newPath)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            FileSystemPath.ValidateRemotePath(newPath, "newPath");
            RenameSync(path, newPath, (ProgressFileItem)null, (AsyncOperation)null);
        }

        public string[] ListRawName()
        {
            return GetNameListing(null, FtpListingType.List, null, null);
        }

        public string[] ListRawName(string parameter)
        {
            return GetNameListing(parameter, FtpListingType.List, null, null);
        }

        public string[] ListRawName(string parameter, SearchCondition searchCondition)
        {
            // Null is allowed here, but any other condition type than NameSearchCondition is
            // rejected. The ListName overloads below pass conditions through unchecked.
            if (searchCondition != null && !(searchCondition is NameSearchCondition))
            {
                throw new ArgumentException("The function only accepts NameSearchCondition for the searchCondition parameter.", "searchCondition");
            }
            return GetNameListing(parameter, FtpListingType.List, searchCondition, null);
        }

        public override string[] ListName()
        {
            return GetNameListing(null, FtpListingType.NameList, null, null);
        }

        public override string[] ListName(string parameter)
        {
            return GetNameListing(parameter, FtpListingType.NameList, null, null);
        }

        public override string[] ListName(string parameter, SearchCondition searchCondition)
        {
            return GetNameListing(parameter, FtpListingType.NameList, searchCondition, null);
        }

        protected internal override string[] ListNameSync(string path, SearchCondition searchCondition, AsyncOperation asyncOp)
        {
            return GetNameListing(path, FtpListingType.NameList, searchCondition, asyncOp);
        }

        public override FileInfoCollection ListDirectory()
        {
            return ListDirectorySync(null, null, null, ListDirFlags.None, null);
        }

        public override FileInfoCollection ListDirectory(SearchCondition searchCondition)
        {
            return ListDirectorySync(null, null, searchCondition, ListDirFlags.None, null);
        }

        public override FileInfoCollection ListDirectory(string parameter)
        {
            // The parameter is passed twice, as both the path and the value used for the listing.
            return ListDirectorySync(parameter, parameter, null, ListDirFlags.None, null);
        }

        public override FileInfoCollection ListDirectory(string parameter, SearchCondition searchCondition)
        {
            return ListDirectorySync(parameter, parameter, searchCondition, ListDirFlags.None, null);
        }

        void IRemoteFileSystem.Authenticate(params object[] parameters)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }
            // Exactly three items are required. Null items cast to string without error, so a null
            // account, for example, passes through to Authenticate.
            if (parameters.Length != 3)
            {
                throw new ArgumentException("Parameter list must contain user name, password and account name", "parameters");
            }
            string user, pass, acct;
            try
            {
                user = (string)parameters[0];
                pass = (string)parameters[1];
                acct = (string)parameters[2];
            }
            catch
            {
                throw new ArgumentException("Parameter list must contain user name, password and account name", "parameters");
            }
            Authenticate(user, pass, acct);
        }

        void IRemoteFileSystem.Authenticate(string userName, string password)
        {
            Authenticate(userName, password, null);
        }

        public string Authenticate(string userName, string password)
        {
            return Authenticate(userName, password, null);
        }

        public string Authenticate(string userName, string password, string account)
        {
            return AuthenticateSync(userName, password, account, null);
        }

        public override FileInfoBase GetItemInfo(string path)
        {
            FileSystemPath.ValidateRemotePath(path, "path");
            // Requests every info part from the server. CreateFileInfoSync's fallback does not
            // apply here, so a missing item is not replaced with a built object.
            return GetItemInfoSync(path, GetItemInfoParts.All, null);
        }
    }
}
