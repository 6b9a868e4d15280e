/*
 * Extends the FTP client with convenience overloads for its asynchronous commands, file-system
 * hooks, working-directory tracking and validated settings. Each short overload forwards to a
 * fuller one. When no delegate is given, the fuller one gets the matching On…Completed method,
 * which raises the public …Completed event. ChangeToDirectory and GetOperationPath share
 * _baseDirectory and _changedDirectory: the first moves the server's working directory and records
 * where it went, and the second rewrites paths so they resolve from that directory. Properties
 * that touch the control socket, configuration or throttled stream read and write under _syncRoot.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using ComponentPro.IO;
using ComponentPro.Diagnostics;
using ComponentPro;
using ComponentPro.Net;

#pragma warning disable 1591

namespace ComponentPro.Net
{
    public partial class Ftp : ComponentPro.IO.FileSystem,
        ComponentPro.Diagnostics.ITraceSource, ComponentPro.IO.IRemoteFileSystem
    {
        #region Connect

        /// <summary>
        /// Default completion callback for the connect overloads below; it raises ConnectCompleted
        /// only when a handler is attached, so completing with no subscribers does nothing.
        /// </summary>
        protected virtual void OnConnectCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (ConnectCompleted != null)
                ConnectCompleted(sender, e);
        }

        /// <summary>
        /// Forwards with SslSecurityMode.None, so a caller who supplies a callback but no mode gets
        /// that mode.
        /// </summary>
        public ExtendedAsyncResult ConnectAsync(string serverName, int serverPort,
            AsyncCompletedEventHandler callback, object userState)
        {
            return ConnectAsync(serverName, serverPort, SslSecurityMode.None, callback, userState);
        }

        /// <summary>
        /// Uses OnConnectCompleted as the callback, so completion is reported through the
        /// ConnectCompleted event instead of a caller delegate.
        /// </summary>
        public ExtendedAsyncResult ConnectAsync(string serverName, int serverPort, object userState)
        {
            return ConnectAsync(serverName, serverPort, OnConnectCompleted, userState);
        }

        /// <summary>
        /// Passes a null user state through the overload above, so the event-raising callback still
        /// applies.
        /// </summary>
        public ExtendedAsyncResult ConnectAsync(string serverName, int serverPort)
        {
            return ConnectAsync(serverName, serverPort, null);
        }

        /// <summary>
        /// Same event-based routing as the plain overload, but keeps the caller's security mode.
        /// </summary>
        public ExtendedAsyncResult ConnectAsync(string serverName, int serverPort, SslSecurityMode security, object userState)
        {
            return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, userState);
        }

        /// <summary>
        /// Null user state with an explicit security mode; chains to the overload above.
        /// </summary>
        public ExtendedAsyncResult ConnectAsync(string serverName, int serverPort, SslSecurityMode security)
        {
            return ConnectAsync(serverName, serverPort, security, null);
        }

        #endregion
        #region Disconnect

        /// <summary>
        /// Raised by OnDisconnectCompleted when DisconnectAsync is called without its own delegate.
        /// </summary>
        public event AsyncCompletedEventHandler DisconnectCompleted;

        protected virtual void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (DisconnectCompleted != null)
                DisconnectCompleted(sender, e);
        }

        /// <summary>
        /// Routes completion to OnDisconnectCompleted, which raises DisconnectCompleted.
        /// </summary>
        public ExtendedAsyncResult DisconnectAsync(object userState)
        {
            return DisconnectAsync(OnDisconnectCompleted, userState);
        }

        /// <summary>
        /// Null user state; completion still goes through DisconnectCompleted.
        /// </summary>
        public ExtendedAsyncResult DisconnectAsync()
        {
            return DisconnectAsync(null);
        }

        #endregion
        #region Flush

        /// <summary>
        /// Carries the FtpResponse result of a flush started through the event-based overloads.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FtpResponse> FlushCompleted;

        protected virtual void OnFlushCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
        {
            if (FlushCompleted != null)
                FlushCompleted(sender, e);
        }

        /// <summary>
        /// The timeout is passed through unchanged; completion is reported through FlushCompleted.
        /// </summary>
        public ExtendedAsyncResult FlushAsync(int timeout, object userState)
        {
            return FlushAsync(timeout, OnFlushCompleted, userState);
        }

        public ExtendedAsyncResult FlushAsync(int timeout)
        {
            return FlushAsync(timeout, null);
        }

        #endregion
        #region UpgradeConnection

        /// <summary>
        /// Raised for UpgradeConnectionAsync calls made without a caller delegate.
        /// </summary>
        public event AsyncCompletedEventHandler UpgradeConnectionCompleted;

        protected virtual void OnUpgradeConnectionCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (UpgradeConnectionCompleted != null)
                UpgradeConnectionCompleted(sender, e);
        }

        /// <summary>
        /// Hands OnUpgradeConnectionCompleted to the full overload as its callback.
        /// </summary>
        public ExtendedAsyncResult UpgradeConnectionAsync(object userState)
        {
            return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, userState);
        }

        public ExtendedAsyncResult UpgradeConnectionAsync()
        {
            return UpgradeConnectionAsync(null);
        }

        #endregion
        #region GetSystemName

        /// <summary>
        /// Its event args carry the string result of the system-name request.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<string> GetSystemNameCompleted;

        protected virtual void OnGetSystemNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            if (GetSystemNameCompleted != null)
                GetSystemNameCompleted(sender, e);
        }

        /// <summary>
        /// Returns a typed async result, and also raises GetSystemNameCompleted on completion.
        /// </summary>
        public ExtendedAsyncResult<string> GetSystemNameAsync(object userState)
        {
            return GetSystemNameAsync(OnGetSystemNameCompleted, userState);
        }

        public ExtendedAsyncResult<string> GetSystemNameAsync()
        {
            return GetSystemNameAsync(null);
        }

        #endregion
        #region UploadUniqueFile

        /// <summary>
        /// Shared by both the stream and local-path upload overloads; its args carry a string
        /// result.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<string> UploadUniqueFileCompleted;

        protected virtual void OnUploadUniqueFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            if (UploadUniqueFileCompleted != null)
                UploadUniqueFileCompleted(sender, e);
        }

        /// <summary>
        /// Stream-source variant; completion goes to OnUploadUniqueFileCompleted.
        /// </summary>
        public ExtendedAsyncResult<string> UploadUniqueFileAsync(Stream sourceStream, object userState)
        {
            return UploadUniqueFileAsync(sourceStream, OnUploadUniqueFileCompleted, userState);
        }

        public ExtendedAsyncResult<string> UploadUniqueFileAsync(Stream sourceStream)
        {
            return UploadUniqueFileAsync(sourceStream, null);
        }

        /// <summary>
        /// Local-path variant; it reports through the same UploadUniqueFileCompleted event as the
        /// stream variant.
        /// </summary>
        public ExtendedAsyncResult<string> UploadUniqueFileAsync(string localPath, object userState)
        {
            return UploadUniqueFileAsync(localPath, OnUploadUniqueFileCompleted, userState);
        }

        public ExtendedAsyncResult<string> UploadUniqueFileAsync(string localPath)
        {
            return UploadUniqueFileAsync(localPath, null);
        }

        #endregion
        #region ReadResponse

        /// <summary>
        /// Delivers the FtpResponse read by the event-based ReadResponseAsync overloads.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FtpResponse> ReadResponseCompleted;

        protected virtual void OnReadResponseCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
        {
            if (ReadResponseCompleted != null)
                ReadResponseCompleted(sender, e);
        }

        /// <summary>
        /// Completion is reported through ReadResponseCompleted, and the typed result is also
        /// returned.
        /// </summary>
        public ExtendedAsyncResult<FtpResponse> ReadResponseAsync(object userState)
        {
            return ReadResponseAsync(OnReadResponseCompleted, userState);
        }

        public ExtendedAsyncResult<FtpResponse> ReadResponseAsync()
        {
            return ReadResponseAsync(null);
        }

        #endregion
        #region SendCommand

        /// <summary>
        /// Raised when SendCommandAsync finishes without a caller-supplied delegate.
        /// </summary>
        public event AsyncCompletedEventHandler SendCommandCompleted;

        protected virtual void OnSendCommandCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (SendCommandCompleted != null)
                SendCommandCompleted(sender, e);
        }

        /// <summary>
        /// The command text is forwarded unchanged; completion goes to OnSendCommandCompleted.
        /// </summary>
        public ExtendedAsyncResult SendCommandAsync(string command, object userState)
        {
            return SendCommandAsync(command, OnSendCommandCompleted, userState);
        }

        public ExtendedAsyncResult SendCommandAsync(string command)
        {
            return SendCommandAsync(command, null);
        }

        #endregion
        #region Reinitialize

        /// <summary>
        /// Raised for ReinitializeAsync calls that use the default callback.
        /// </summary>
        public event AsyncCompletedEventHandler ReinitializeCompleted;

        protected virtual void OnReinitializeCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (ReinitializeCompleted != null)
                ReinitializeCompleted(sender, e);
        }

        /// <summary>
        /// Routes completion through OnReinitializeCompleted.
        /// </summary>
        public ExtendedAsyncResult ReinitializeAsync(object userState)
        {
            return ReinitializeAsync(OnReinitializeCompleted, userState);
        }

        public ExtendedAsyncResult ReinitializeAsync()
        {
            return ReinitializeAsync(null);
        }

        #endregion
        #region Site

        /// <summary>
        /// Its args carry the string result of the SITE request.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<string> SiteCompleted;

        protected virtual void OnSiteCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            if (SiteCompleted != null)
                SiteCompleted(sender, e);
        }

        /// <summary>
        /// The command argument is forwarded as given; the result arrives through SiteCompleted.
        /// </summary>
        public ExtendedAsyncResult<string> SiteAsync(string command, object userState)
        {
            return SiteAsync(command, OnSiteCompleted, userState);
        }

        public ExtendedAsyncResult<string> SiteAsync(string command)
        {
            return SiteAsync(command, null);
        }

        #endregion
        #region RemoteCopy

        /// <summary>
        /// Raised when a copy between two Ftp instances completes through the default callback.
        /// </summary>
        public event AsyncCompletedEventHandler RemoteCopyCompleted;

        protected virtual void OnRemoteCopyCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (RemoteCopyCompleted != null)
                RemoteCopyCompleted(sender, e);
        }

        /// <summary>
        /// destinationFtpServer is the second Ftp instance; both paths and the user state pass
        /// through unchanged.
        /// </summary>
        public ExtendedAsyncResult RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath, object userState)
        {
            return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath, OnRemoteCopyCompleted, userState);
        }

        public ExtendedAsyncResult RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath)
        {
            return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath, null);
        }

        #endregion
        #region Events

        /// <summary>
        /// Clone copies the subscriber lists of CommandResponse, StateChanged, ListItemReceived,
        /// CertificateReceived and CertificateRequired to the new instance; it does not assign
        /// ListProgress or any …Completed event.
        /// </summary>
        public event EventHandler<CommandResponseEventArgs> CommandResponse;
        public event EventHandler<ComponentPro.IO.RemoteFileSystemStateChangedEventArgs> StateChanged;
        public event EventHandler<FtpListItemReceivedEventArgs> ListItemReceived;
        public event EventHandler<ComponentPro.Security.CertificateReceivedEventArgs> CertificateReceived;
        public event EventHandler<ComponentPro.Security.CertificateRequiredEventArgs> CertificateRequired;

        public event EventHandler<ComponentPro.IO.RemoteFileSystemListProgressEventArgs> ListProgress;

        #endregion

        /// <summary>
        /// Returns the stored array reference itself, so callers and any clone made by Clone share
        /// that same array.
        /// </summary>
        object[] ComponentPro.IO.IRemoteFileSystem.GetConnectionParameters()
        {
            return _connectionParameters;
        }

        /// <summary>
        /// Also returns the shared array reference that Clone hands to new instances.
        /// </summary>
        object[] ComponentPro.IO.IRemoteFileSystem.GetAuthenticationParameters()
        {
            return _authenticationParameters;
        }

        /// <summary>
        /// Decides which item details to fetch before a transfer.
        /// </summary>
        protected internal override GetItemInfoParts GetItemInfoPartsBeforeTransferring(
            FileSystem anotherFileSystem, bool copy)
        {
            // While a unique-file upload is in its Rename or UploadUnique state, no item details
            // are requested; every other state uses the base class's choice.
            if (_uploadUniqueFileState == UploadUniqueFileState.Rename || _uploadUniqueFileState == UploadUniqueFileState.UploadUnique)
                return GetItemInfoParts.None;
            return base.GetItemInfoPartsBeforeTransferring(anotherFileSystem, copy);
        }


        /// <summary>
        /// Uses the library's default separators.
        /// </summary>
        public override char[] DirectorySeparators
        {
            get { return FileSystemPath.DefaultDirectorySeparators; }
        }

        public override char[] InvalidPathChars
        {
            get { return FileSystemPath.DefaultInvalidPathChars; }
        }

        /// <summary>
        /// Only synchronous stream access is advertised, which matches GetStreamForWriting and
        /// GetStreamForReading calling the Sync openers.
        /// </summary>
        protected internal override CanGetStreamResult CanGetStreamForWriting
        {
            get { return CanGetStreamResult.SyncOnly; }
        }

        protected internal override CanGetStreamResult CanGetStreamForReading
        {
            get { return CanGetStreamResult.SyncOnly; }
        }

        /// <summary>
        /// Builds a placeholder file info without contacting the server.
        /// </summary>
        public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
        {
            // A relative path is resolved against the cached _workingDirectory, so no round trip
            // is made.
            string _path = IsPathRooted(path) ? path : CombinePath(_workingDirectory, path);
            // Normalization runs only when PathNormalization is on; otherwise the combined path is
            // kept as built.
            if (PathNormalization)
                _path = base.NormalizePath(_path, true, OptionValue.Auto, OptionValue.Yes);
            // Size -1 and DateTime.MinValue mark size and times as unknown; isFile picks File or
            // Directory.
            return new FtpFileInfo(this, _path, originalPath, -1, isFile ? FtpFileType.File : FtpFileType.Directory,
                DateTime.MinValue, DateTime.MinValue);
        }

        /// <summary>
        /// Asks the server for the item's details and falls back to a placeholder File entry when
        /// none come back.
        /// </summary>
        protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
        {
            FtpFileInfo _info = (FtpFileInfo)GetItemInfoSync(path, infoParts, asyncOp);
            // A null result means the lookup found nothing, so a File placeholder with size -1 and
            // minimum dates is built instead.
            if (_info == null)
            {
                string _path = path;
                // A relative path is combined with the server's current directory, and the
                // caller's relative path becomes the original path.
                if (!IsPathRooted(path))
                {
                    try
                    {
                        // This needs a server round trip; if it throws, _path stays relative and
                        // the original path is set to null.
                        _path = CombinePath(GetCurrentDirectorySync(asyncOp), path);
                    }
                    catch
                    {
                        path = null;
                    }
                }
                else
                    path = null;
                _info = new FtpFileInfo(this, _path, path, -1, FtpFileType.File, DateTime.MinValue, DateTime.MinValue);
            }

            return _info;
        }

        /// <summary>
        /// The collection is typed for FtpFileInfo, which is what the create methods above return.
        /// </summary>
        protected internal override FileInfoCollection CreateItemCollection()
        {
            return new FileInfoCollection<FtpFileInfo>();
        }

        #region Stream

        /// <summary>
        /// The original path is rewritten by GetOperationPath so it resolves from whatever
        /// directory ChangeToDirectory last entered; offset counts from the start of the file.
        /// </summary>
        protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            return OpenWriteStreamSync(GetOperationPath(file.OriginalPath), SeekOrigin.Begin, offset, asyncOp);
        }

        /// <summary>
        /// Same path mapping as writing, with the read offset measured from SeekOrigin.Begin.
        /// </summary>
        protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
        {
            return OpenReadStreamSync(GetOperationPath(file.OriginalPath), SeekOrigin.Begin, offset, asyncOp);
        }

        #endregion

        #region FeaturesProperties

        public override FileSystemFeatures FileSystemFeatures
        {
            get { return _fileSystemFeatures; }
        }

        /// <summary>
        /// This flag and ChangeDirectoryBeforeFileOperation decide whether GetOperationPath
        /// rewrites paths relative to the tracked directory.
        /// </summary>
        public bool ChangeDirectoryBeforeListing
        {
            get { return _changeDirectoryBeforeListing; }
            set { _changeDirectoryBeforeListing = value; }
        }

        public bool ChangeDirectoryBeforeFileOperation
        {
            get { return _changeDirectoryBeforeFileOperation; }
            set { _changeDirectoryBeforeFileOperation = value; }
        }

        #endregion

        /// <summary>
        /// Builds a new Ftp with the same settings, credentials and listeners.
        /// </summary>
        protected internal override FileSystem Clone()
        {
            Ftp _clone = new Ftp();
            // Base-class members are copied first; the FTP-specific fields follow.
            CopyMembersToAnotherSystem(_clone);

            // These reference fields are assigned, not duplicated, so the clone shares these
            // objects with this instance.
            _clone._authenticationParameters = _authenticationParameters;
            _clone._serverTimeZoneOffset = _serverTimeZoneOffset;
            _clone._compressionLevel = _compressionLevel;
            _clone._dataConnectionMode = _dataConnectionMode;
            _clone._connectionParameters = _connectionParameters;
            _clone._changeDirectoryBeforeListing = _changeDirectoryBeforeListing;
            _clone._changeDirectoryBeforeFileOperation = _changeDirectoryBeforeFileOperation;
            _clone._listFormat = _listFormat;
            _clone._listCommand = _listCommand;
            _clone._securityOptions = _securityOptions;
            _clone._encoding = _encoding;
            _clone._alternateProxy = _alternateProxy;
            _clone._proxy = _proxy;
            _clone._serverType = _serverType;
            _clone._timeout = _timeout;
            _clone._abortTimeout = _abortTimeout;
            _clone._secureDataTransfers = _secureDataTransfers;
            _clone._dataAddress = _dataAddress;
            _clone._uploadBufferSize = _uploadBufferSize;
            _clone._downloadBufferSize = _downloadBufferSize;
            _clone._maxDownloadSpeed = _maxDownloadSpeed;
            _clone._maxUploadSpeed = _maxUploadSpeed;
            _clone._keepAliveDuringIdleInterval = _keepAliveDuringIdleInterval;
            _clone._keepAliveDuringTransferInterval = _keepAliveDuringTransferInterval;
            _clone._passive = _passive;
            // The configuration is the one member replaced with its own Clone result rather than
            // shared by reference.
            _clone._config = (FtpConfig)_config.Clone();
            // Assigning the event fields copies the current subscriber lists, so both instances
            // notify the same handlers.
            _clone.CertificateReceived = CertificateReceived;
            _clone.CertificateRequired = CertificateRequired;
            _clone.StateChanged = StateChanged;
            _clone.CommandResponse = CommandResponse;
            _clone.ListItemReceived = ListItemReceived;
            _clone._baseDirectory = _baseDirectory;

            return _clone;
        }

        /// <summary>
        /// Stores the result of EnsureRemoteFileSystem, built from this instance and the given
        /// connection and authentication parameters, in _ensuredFileSystem.
        /// </summary>
        protected internal override void EnsureFileSystem(FileSystem fileSystem, object[] conn, object[] authn)
        {
            _ensuredFileSystem = EnsureRemoteFileSystem(this, conn, authn);
        }

        /// <summary>
        /// Moves the server's working directory and records in _changedDirectory the target
        /// relative to _baseDirectory, or null when at the base. It uses short relative steps where
        /// it can, to save round trips.
        /// </summary>
        internal void ChangeToDirectory(string newDirectory, AsyncOperation asyncOp)
        {
            // An empty target or the base itself always resets to the base and clears the tracked
            // directory.
            if (string.IsNullOrEmpty(newDirectory) || newDirectory == _baseDirectory)
            {
                SetCurrentDirectorySync(_baseDirectory, asyncOp);
                _changedDirectory = null;
                return;
            }

            // Already in that directory, so no command is sent.
            if (newDirectory == _changedDirectory)
                return;

            string _relativeDirectory = newDirectory;
            // When the target lies under the base, it is tracked relative to the base. If it also
            // lies under the current tracked directory, the change is made relative to that
            // directory instead of using the full path.
            if (IsRelativePathOf(newDirectory, _baseDirectory))
            {
                _relativeDirectory = GetRelativePath(newDirectory, _baseDirectory);
                if (_changedDirectory != null && IsRelativePathOf(_relativeDirectory, _changedDirectory))
                    newDirectory = GetRelativePath(_relativeDirectory, _changedDirectory);
            }
            else if (_changedDirectory != null && !IsPathRooted(newDirectory))
            {
                // If the target extends the tracked directory, the prefix and one separator are
                // stripped; for example "docs/img" under "docs" becomes Substring(5), i.e. "img".
                if (IsRelativePathOf(newDirectory, _changedDirectory))
                    newDirectory = newDirectory.Substring(_changedDirectory.Length + 1);
                else
                {
                    // First tries the absolute base-plus-target path. After one failure
                    // _combinedPathChangeFailed stays true, so later calls skip this attempt.
                    if (!_combinedPathChangeFailed)
                    {
                        try
                        {
                            string _path = CombinePath(_baseDirectory, newDirectory);
                            SetCurrentDirectorySync(_path, asyncOp);
                            // Here _relativeDirectory still equals the original relative target.
                            _changedDirectory = _relativeDirectory;
                            return;
                        }
                        catch
                        {
                            _combinedPathChangeFailed = true;
                        }
                    }
                    // Fallback: return to the base so the relative target below resolves from
                    // there.
                    SetCurrentDirectorySync(_baseDirectory, asyncOp);
                    _changedDirectory = null;
                }
            }

            // Every path that does not return early ends here, and records the base-relative form
            // of the target.
            SetCurrentDirectorySync(newDirectory, asyncOp);
            _changedDirectory = _relativeDirectory;
        }


        /// <summary>
        /// Rewrites cdPath so it resolves from the server directory entered by ChangeToDirectory;
        /// paths pass through untouched unless a base directory is set and either change-directory
        /// flag is on.
        /// </summary>
        string GetOperationPath(string cdPath)
        {
            if (_baseDirectory != null)
            {
                if (_changeDirectoryBeforeListing || _changeDirectoryBeforeFileOperation)
                {
                    string _currentPath = cdPath;
                    // A rooted path under the base is first made base-relative.
                    if (IsPathRooted(cdPath) && IsRelativePathOf(cdPath, _baseDirectory))
                        _currentPath = GetRelativePath(cdPath, _baseDirectory);
                    // With no tracked directory the server sits at the base, so the base-relative
                    // form works directly.
                    if (string.IsNullOrEmpty(_changedDirectory))
                        return _currentPath;
                    // A path under the tracked directory is shortened relative to it.
                    if (IsRelativePathOf(_currentPath, _changedDirectory))
                        return GetRelativePath(_currentPath, _changedDirectory);
                    // A relative path outside the tracked directory is made absolute via the base,
                    // because the current directory is somewhere else; rooted paths outside the
                    // base fall through unchanged.
                    if (!IsPathRooted(_currentPath))
                        return CombinePath(_baseDirectory, _currentPath);
                }
            }

            return cdPath;
        }

        #region LocalEndPoint

        /// <summary>
        /// Reads the control socket under _syncRoot and throws while it is null.
        /// </summary>
        public EndPoint LocalEndPoint
        {
            get { lock (_syncRoot) { if (_controlSocket == null) throw new InvalidOperationException("Not connected to the server."); return _controlSocket.LocalEndPoint; } }
        }

        /// <summary>
        /// Same lock and not-connected check as LocalEndPoint.
        /// </summary>
        public EndPoint RemoteEndPoint
        {
            get { lock (_syncRoot) { if (_controlSocket == null) throw new InvalidOperationException("Not connected to the server."); return _controlSocket.RemoteEndPoint; } }
        }

        #endregion

        public RemoteFileSystemState State
        {
            get { return _state; }
        }

        public TransferState TransferState
        {
            get { return _transferState; }
        }

        public FtpServerType ServerType
        {
            get { return _serverType; }
        }

        /// <summary>
        /// Negative values below -1 throw; -1 and 0 become -1; 1 to 999 are raised to 1000. For
        /// example, 500 stores 1000 and 30000 is kept.
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            set
            {
                if (value < -1)
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                else if (value < 1)
                    value = -1;
                else if (value < 1000)
                    value = 1000;
                _timeout = value;
            }
        }

        /// <summary>
        /// Any value below 1000, including negatives, is clamped to 1000; unlike Timeout there is
        /// no -1 setting.
        /// </summary>
        public int AbortTimeout
        {
            get { return _abortTimeout; }
            set
            {
                if (value < 1000)
                    value = 1000;
                _abortTimeout = value;
            }
        }

        /// <summary>
        /// Checks the control socket rather than _isConnected, and throws while it is null.
        /// </summary>
        public bool IsConnectionSecured
        {
            get
            {
                lock (_syncRoot)
                {
                    if (_controlSocket == null)
                        throw new InvalidOperationException("Not connected to the server.");
                    return _isConnectionSecured;
                }
            }
        }

        /// <summary>
        /// Plain flag that Clone copies to new instances.
        /// </summary>
        public bool SecureDataTransfers
        {
            get { return _secureDataTransfers; }
            set { _secureDataTransfers = value; }
        }

        /// <summary>
        /// The assignment is bracketed by BeginPropertyChange/EndPropertyChange, as are
        /// DataPortRange, Proxy and EnabledFeatures.
        /// </summary>
        public IPAddress DataAddress
        {
            get { return _dataAddress; }
            set
            {
                BeginPropertyChange();
                _dataAddress = value;
                EndPropertyChange();
            }
        }

        public PortRange DataPortRange
        {
            get { return _dataPortRange; }
            set
            {
                // Null is stored as PortRange.Any, so assigning null never leaves a null range.
                if (value == null)
                    value = PortRange.Any;
                BeginPropertyChange();
                _dataPortRange = value;
                EndPropertyChange();
            }
        }

        /// <summary>
        /// Exposed in whole units and stored multiplied by 1000, so the getter's integer division
        /// returns the set value.
        /// </summary>
        public int KeepAliveDuringTransferInterval
        {
            get { return _keepAliveDuringTransferInterval / 1000; }
            set
            {
                // The ceiling keeps value * 1000 within int range: 2147483 * 1000 = 2147483000
                // fits, while 2147484 * 1000 would exceed 2147483647.
                if (value < 0 || value > 2147483)
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                _keepAliveDuringTransferInterval = value * 1000;
            }
        }

        /// <summary>
        /// Same scaling and bounds as the transfer interval.
        /// </summary>
        public int KeepAliveDuringIdleInterval
        {
            get { return _keepAliveDuringIdleInterval / 1000; }
            set
            {
                if (value < 0 || value > 2147483)
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                _keepAliveDuringIdleInterval = value * 1000;
            }
        }

        /// <summary>
        /// Zero is accepted. Under the lock, an existing throttled stream's read limit is updated
        /// at once, so a running download sees the new value.
        /// </summary>
        public int MaxDownloadSpeed
        {
            get { return _maxDownloadSpeed; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                lock (_syncRoot)
                {
                    _maxDownloadSpeed = value;
                    if (_throttledStream != null)
                        _throttledStream.MaximumReadKilobytesPerSecond = _maxDownloadSpeed;
                }
            }
        }

        /// <summary>
        /// Mirrors MaxDownloadSpeed but sets the throttled stream's write limit.
        /// </summary>
        public int MaxUploadSpeed
        {
            get { return _maxUploadSpeed; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                lock (_syncRoot)
                {
                    _maxUploadSpeed = value;
                    if (_throttledStream != null)
                        _throttledStream.MaximumWriteKilobytesPerSecond = _maxUploadSpeed;
                }
            }
        }

        public bool Passive
        {
            get { return _passive; }
            set { _passive = value; }
        }

        /// <summary>
        /// Only Stream, Zlib and Block are accepted; any other value, including an integer cast to
        /// the enum, throws.
        /// </summary>
        public FtpTransferMode TransferMode
        {
            get { return _transferMode; }
            set
            {
                switch (value)
                {
                    case FtpTransferMode.Stream:
                    case FtpTransferMode.Zlib:
                    case FtpTransferMode.Block:
                        _transferMode = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                }
            }
        }

        /// <summary>
        /// Only Text and Binary pass the switch; anything else throws.
        /// </summary>
        public FileTransferType TransferType
        {
            get { return _transferType; }
            set
            {
                switch (value)
                {
                    case FileTransferType.Text:
                    case FileTransferType.Binary:
                        _transferType = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                }
            }
        }

        /// <summary>
        /// Null is rejected, so the getter never returns null after a set.
        /// </summary>
        public Encoding Encoding
        {
            get { return _encoding; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                _encoding = value;
            }
        }

        /// <summary>
        /// The getter returns null while an alternate proxy is set. Setting a proxy clears
        /// _alternateProxy, so the new value is what the getter returns afterwards.
        /// </summary>
        public FtpProxy Proxy
        {
            get { return _alternateProxy == null ? _proxy : null; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value", "Cannot set null proxy.");
                BeginPropertyChange();
                _proxy = value;
                _alternateProxy = null;
                EndPropertyChange();
            }
        }

        /// <summary>
        /// Null is rejected; the swap happens under _syncRoot.
        /// </summary>
        public FtpConfig Config
        {
            get { return _config; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value", "Value cannot be null.");
                lock (_syncRoot)
                    _config = value;
            }
        }

        /// <summary>
        /// Accepts 1024 (0x400) to 16777216 (0x1000000). The shared _buffer is replaced only when
        /// it exists and is smaller, and only grows: with an 8192-byte buffer, setting 65536
        /// allocates a new 65536-byte array, while setting 4096 keeps the old one.
        /// </summary>
        public int UploadBufferSize
        {
            get { return _uploadBufferSize; }
            set
            {
                if (value < 0x400 || value > 0x1000000)
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                // The replacement array is new, so earlier contents are not carried over;
                // DownloadBufferSize grows the same _buffer.
                if (_buffer != null && value > _buffer.Length)
                    _buffer = new byte[value];
                _uploadBufferSize = value;
            }
        }

        /// <summary>
        /// Same range and shared-buffer growth rule as UploadBufferSize.
        /// </summary>
        public int DownloadBufferSize
        {
            get { return _downloadBufferSize; }
            set
            {
                if (value < 0x400 || value > 0x1000000)
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                if (_buffer != null && value > _buffer.Length)
                    _buffer = new byte[value];
                _downloadBufferSize = value;
            }
        }

        /// <summary>
        /// Checks _isConnected, not the control socket, and throws until a connection is
        /// established.
        /// </summary>
        public FtpFeatures SupportedFeatures
        {
            get { lock (_syncRoot) { if (!_isConnected) throw new InvalidOperationException("Not connected to the server."); return _supportedFeatures; } }
        }

        /// <summary>
        /// Assignment is wrapped in BeginPropertyChange/EndPropertyChange like the other
        /// connection-affecting settings.
        /// </summary>
        public FtpFeatures EnabledFeatures
        {
            get { return _enabledFeatures; }
            set
            {
                BeginPropertyChange();
                _enabledFeatures = value;
                EndPropertyChange();
            }
        }
    }
}
