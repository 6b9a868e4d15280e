/*
 * Provides part of the SFTP client: an event that is subscribed without locks, many UploadAsync
 * and DownloadAsync overloads that fill in defaults and pass on to fuller overloads, and helpers
 * for connecting, changing directory and probing paths. Overloads without a callback pass
 * OnUploadCompleted or OnDownloadCompleted, so completion reaches event subscribers. Both
 * ConnectSync routines set up the session under _lockObj and call SetState(Connected) only after
 * the lock is released. The helpers check state under _lockObj before they use sftpSession. Socket
 * and secure shell errors are thrown through ReplaceException, and other errors go through
 * ProcessException and are rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Provides client-side implementation of SFTP (SSH File Transfer Protocol) protocol.
    /// </summary>
    public partial class Sftp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
    {
        #region Events

        #region DownloadCompleted causing hidden interface

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadCompleted
        {
            add
            {
                // The subscription is added lock-free. The combined delegate is swapped in only if
                // _downloadCompleted has not changed since it was read, and otherwise the loop retries with the
                // newer value.
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = _downloadCompleted;
                // value2 holds the snapshot that the swap is compared against. The loop ends only
                // when CompareExchange returns that same snapshot, which means newEvent was
                // stored.
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2;
                do
                {
                    value2 = handler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> newEvent =
                        (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)
                        Delegate.Combine(value2, value);
                    // CompareExchange stores newEvent only if _downloadCompleted still equals
                    // value2, and it always returns the value it found. A concurrent subscriber
                    // therefore causes one more pass, built on the newer list, instead of being
                    // lost.
                    handler = Interlocked.CompareExchange(ref _downloadCompleted, newEvent, value2);
                } while (handler != value2);
            }
            remove
            {
                // Uses the same compare-and-swap retry as the add accessor, but builds the new
                // list with Delegate.Remove. Removing a handler that was never added gives back
                // the same list, and the swap then succeeds on the first pass.
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = _downloadCompleted;
                ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> value2;
                do
                {
                    value2 = handler;
                    ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> newEvent =
                        (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)
                        Delegate.Remove(value2, value);
                    handler = Interlocked.CompareExchange(ref _downloadCompleted, newEvent, value2);
                } while (handler != value2);
            }
        }

        /// <exclude />
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnDownloadCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            // Reading the field into a local first means a concurrent remove that sets the field
            // to null cannot slip in between the null check and the call.
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = _downloadCompleted;
            if (handler != null)
                handler(sender, e);
        }

        #endregion // DownloadCompleted causing hidden interface

        #endregion // Events

        #region Hidden methods

        #region UploadAsync

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // The helper takes localPath by ref, so it may rewrite the path. Its boolean result is
            // passed in the includeBaseDirectory position of the full overload.
            bool dirPathHasDirectorySeparator = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return UploadAsync(localPath, dirPathHasDirectorySeparator, null, remotePath, options, callback, userState);
        }

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            TransferOptions options, object userState = null) =>
            UploadAsync(localPath, remotePath, options, OnUploadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            bool recursive, FileOverwriteMode fileExistsAction, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // Goes through the overload that builds TransferOptions from recursive and
            // fileExistsAction, with the separator result passed as includeBaseDirectory.
            bool dirPathHasDirectorySeparator = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return UploadAsync(localPath, dirPathHasDirectorySeparator, remotePath, recursive, fileExistsAction, callback, userState);
        }

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            bool recursive, FileOverwriteMode fileExistsAction, object userState = null) =>
            UploadAsync(localPath, remotePath, recursive, fileExistsAction, OnUploadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(string localPath, bool includeBaseDirectory,
            IEnumerable localFilesToTransfer, string remotePath, TransferOptions options, object userState = null) =>
            UploadAsync(localPath, includeBaseDirectory, localFilesToTransfer, remotePath, options, OnUploadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(SearchFileList fileList, string remotePath,
            TransferOptions options, object userState = null) =>
            UploadAsync(fileList, remotePath, options, OnUploadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // A search-only call defaults to overwriting files whose last modified time differs.
            // The overloads that take only a callback arrive here with a null searchCondition,
            // which is passed straight into TransferOptions.
            var options = new TransferOptions(searchCondition, FileOverwriteMode.OverwriteFilesWithDifferentLastModifiedTime);
            bool dirPathHasDirectorySeparator = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return UploadAsync(localPath, dirPathHasDirectorySeparator, null, remotePath, options, callback, userState);
        }

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            SearchCondition searchCondition, object userState = null) =>
            UploadAsync(localPath, remotePath, searchCondition, OnUploadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) =>
            UploadAsync(localPath, remotePath, (SearchCondition)null, callback, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, object userState = null) =>
            UploadAsync(localPath, remotePath, OnUploadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(string localPath, bool includeBaseDirectory,
            string remotePath, bool recursive, FileOverwriteMode fileExistsAction,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // Uploads always pass SymlinksResolveAction.Follow here. The matching download
            // overload instead passes on the caller's own symlinksResolveAction.
            var options = new TransferOptions(true, recursive, default(OptionValue),
                null, fileExistsAction, SymlinksResolveAction.Follow);
            return UploadAsync(localPath, includeBaseDirectory, null, remotePath, options, callback, userState);
        }

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(string localPath, bool includeBaseDirectory, string remotePath,
            bool recursive, FileOverwriteMode fileExistsAction, object userState = null) =>
            UploadAsync(localPath, includeBaseDirectory, remotePath, recursive, fileExistsAction, OnUploadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(IEnumerable localFilesToTransfer, string remotePath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) =>
            UploadAsync((string)null, false, localFilesToTransfer, remotePath, options, callback, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(IEnumerable localFilesToTransfer, string remotePath,
            TransferOptions options, object userState = null) =>
            UploadAsync(localFilesToTransfer, remotePath, options, OnUploadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourcePath,
            bool includeBaseDirectory, IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options,
            object userState = null) =>
            UploadAsync(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, remotePath, options, OnUploadCompleted,
                userState);

        #endregion // UploadAsync

        #region DownloadAsync

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // The remote path is prepared by this client's own SetupEndsWithDirectorySeparator,
            // not DiskFileSystem.Default, because the path is on the server. The result becomes
            // includeBaseDirectory.
            bool dirPathHasDirectorySeparator = SetupEndsWithDirectorySeparator(ref remotePath);
            return DownloadAsync(remotePath, dirPathHasDirectorySeparator, null, localPath, options, callback, userState);
        }

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath,
            TransferOptions options, object userState = null) =>
            DownloadAsync(remotePath, localPath, options, OnDownloadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath,
            bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // Same preparation of the remote path as the options-based overload, before passing on
            // to the overload that builds TransferOptions.
            bool dirPathHasDirectorySeparator = SetupEndsWithDirectorySeparator(ref remotePath);
            return DownloadAsync(remotePath, dirPathHasDirectorySeparator, localPath, recursive, fileExistsAction, symlinksResolveAction,
                callback, userState);
        }

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath,
            bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction,
            object userState = null) =>
            DownloadAsync(remotePath, localPath, recursive, fileExistsAction, symlinksResolveAction, OnDownloadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(IEnumerable remoteFilesToTransfer, string localPath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) =>
            DownloadAsync((string)null, false, remoteFilesToTransfer, localPath, options, callback, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(IEnumerable remoteFilesToTransfer, string localPath,
            TransferOptions options, object userState = null) =>
            DownloadAsync(remoteFilesToTransfer, localPath, options, OnDownloadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(SearchFileList fileList, string localPath,
            TransferOptions options, object userState = null) =>
            DownloadAsync(fileList, localPath, options, OnDownloadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath,
            bool includeBaseDirectory, IEnumerable remoteFilesToTransfer, string localPath, TransferOptions options,
            object userState = null) =>
            DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, localPath, options, OnDownloadCompleted,
                userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath,
            SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // Same default overwrite mode as the upload search overload. A null searchCondition
            // from the callback-only overloads passes through unchanged.
            var options = new TransferOptions(searchCondition, FileOverwriteMode.OverwriteFilesWithDifferentLastModifiedTime);
            bool dirPathHasDirectorySeparator = SetupEndsWithDirectorySeparator(ref remotePath);
            return DownloadAsync(remotePath, dirPathHasDirectorySeparator, null, localPath, options, callback, userState);
        }

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath,
            SearchCondition searchCondition, object userState = null) =>
            DownloadAsync(remotePath, localPath, searchCondition, OnDownloadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null) =>
            DownloadAsync(remotePath, localPath, (SearchCondition)null, callback, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, string localPath, object userState = null) =>
            DownloadAsync(remotePath, localPath, OnDownloadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory,
            string localPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            // Apart from passing on the caller's symlink action, the options match those built by
            // the upload counterpart.
            var options = new TransferOptions(true, recursive, default(OptionValue),
                null, fileExistsAction, symlinksResolveAction);
            return DownloadAsync(remotePath, includeBaseDirectory, null, localPath, options, callback, userState);
        }

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, string localPath,
            bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksResolveAction,
            object userState = null) =>
            DownloadAsync(remotePath, includeBaseDirectory, localPath, recursive, fileExistsAction, symlinksResolveAction,
                OnDownloadCompleted, userState);

        /// <exclude />
        public new Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory,
            IEnumerable remoteFilesToTransfer, FileSystem destinationFileSystem, string destinationDirectoryPath,
            TransferOptions options, object userState = null) =>
            DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, destinationFileSystem, destinationDirectoryPath,
                options, OnDownloadCompleted, userState);

        #endregion // DownloadAsync

        #endregion

        #region Non-public methods

        /// <summary>
        /// Connects over a secure shell connection that the caller already holds, instead of
        /// opening a new socket. The connection's server name, port and user become this client's
        /// values.
        /// </summary>
        private void ConnectSync(SecureShellConnection secureShellConnection, AsyncOperation asyncOp)
        {
            lock (_lockObj)
            {
                try
                {
                    if (_state == RemoteFileSystemState.Disposed)
                        throw new ObjectDisposedException(objectName);

                    // Any one of these being set means a session, or part of one, already exists.
                    // The call must be refused rather than overwrite the driver or channels.
                    if (_connected || hasAuthentication || _shellChannel != null || _MainChannel != null)
                        throw new InvalidOperationException("Already connected to the server.");

                    _driver = secureShellConnection;
                    // Records that the connection was supplied by the caller rather than created
                    // by this client.
                    ownsConnection = false;
                    _connected = true;
                    _ServerName = secureShellConnection.ServerName;
                    _ServerPort = secureShellConnection.ServerPort;
                    _UserName = secureShellConnection.UserName;

                    // The server brand must be known before OpenSftpSession, because later path
                    // handling and attribute lookups branch on _serverBrand.
                    _serverBrand = IdentifyServerSynchronously(_driver.ServerIdentification);

                    OpenSftpSession(asyncOp);
                }
                catch (SocketException ex)
                {
                    // ReplaceException returns the exception to throw, and this method throws it
                    // in place of the original.
                    throw ReplaceException(ex, asyncOp);
                }
                catch (SecureShellException ex)
                {
                    throw ReplaceException(ex, asyncOp);
                }
                catch (Exception ex)
                {
                    // For other errors the async operation is first reported as completed with
                    // false, then the exception is passed to ProcessException and rethrown
                    // unchanged.
                    RaiseThreadedAsyncOperationCompleted(asyncOp, false);
                    ProcessException(ex);
                    throw;
                }
            }
            // Reached only when every step succeeded. The state change runs after the lock is
            // released.
            SetState(RemoteFileSystemState.Connected, asyncOp);
        }

        /// <summary>
        /// Connects the SFTP protocol directly over a socket that the caller supplies. Unlike the
        /// secure shell overload, this path has no identification string, so _serverBrand is not
        /// set here.
        /// </summary>
        private void ConnectSync(ISocket socket, AsyncOperation asyncOp)
        {
            lock (_lockObj)
            {
                if (_state == RemoteFileSystemState.Disposed)
                    throw new ObjectDisposedException(objectName);

                // The checks are done inside the lock, so two concurrent connect calls cannot both
                // get past them.
                if (!_connected && !hasAuthentication)
                {
                    try
                    {
                        _MainChannel = socket;
                        _connected = true;
                        // The session is created with SftpServerBrand.Unknown because no server
                        // identification is available on a raw socket.
                        sftpSession = new SftpServerSession(this, _Encoding, SftpServerBrand.Unknown);
                        // The timeout is copied to the session before its first request, so the
                        // handshake is already subject to it.
                        sftpSession.Timeout = _timeout;

                        RemoteServerOs serverOperatingSystem =
                            sftpSession.ConnectSync(_MainChannel, asyncOp);
                        // A server OS that was already set takes precedence, and the value
                        // reported by the handshake is used only when none was set.
                        if (_serverOs == RemoteServerOs.None)
                            _serverOs = serverOperatingSystem;

                        // Runs after the protocol connect because it queries the server for the
                        // home directory through sftpSession.
                        CommandConnect(asyncOp);
                    }
                    catch (SocketException ex)
                    {
                        throw ReplaceException(ex, asyncOp);
                    }
                    catch (Exception ex)
                    {
                        RaiseThreadedAsyncOperationCompleted(asyncOp, false);
                        ProcessException(ex);
                        throw;
                    }
                }
                else
                    throw new InvalidOperationException("Already connected to the server.");
            }
            SetState(RemoteFileSystemState.Connected, asyncOp);
        }

        /// <summary>
        /// Changes currentDirectory only after the server confirms that the target exists and is a
        /// directory. All of this runs inside _lockObj, unlike the path helpers that release the
        /// lock before their server request.
        /// </summary>
        private void ChangeWorkingDirectory(string directoryPath, AsyncOperation asyncOp)
        {
            try
            {
                lock (_lockObj)
                {
                    // Requires an SFTP session, not just a connection, because the steps below
                    // send requests through sftpSession.
                    CheckStateAndSocket();

                    // A path of exactly "." means the current directory and leaves currentDirectory unchanged
                    // without a server round trip.
                    if (directoryPath.Length != 1 || directoryPath[0] != '.')
                    {
                        // The path is made absolute before its trailing slash is adjusted.
                        directoryPath = GetAbsolutePath(directoryPath);
                        // WsFtp paths have their trailing slashes removed, while other servers get
                        // exactly one. For example, "/home/u/" becomes "/home/u" on WsFtp. "/"
                        // becomes "" and is then restored to "/". Elsewhere "/home/u" becomes
                        // "/home/u/".
                        if (_serverBrand == SftpServerBrand.WsFtp)
                        {
                            directoryPath = directoryPath.TrimEnd('/');
                            if (directoryPath.Length == 0)
                                directoryPath = "/";
                        }
                        else
                        {
                            if (directoryPath.Length == 0 || directoryPath[directoryPath.Length - 1] != '/')
                                directoryPath += '/';
                        }

                        // The resolved form is the one that is queried below and stored as
                        // currentDirectory.
                        directoryPath = ResolveRemotePath(directoryPath, asyncOp);
                        // A null result means the attributes could not be read, and status then
                        // holds the server's reply.
                        SftpFileInfo info = sftpSession.GetAttributes(directoryPath, true,
                                                             false, true, SftpRequestFlag.Normal, out SftpStatusResponse status,
                                                             _serverOs, null, asyncOp);
                        if (info == null)
                        {
                            // On these two brands a stat request can fail on a directory that
                            // exists. Unless the configuration disables it, opening and closing
                            // the directory counts as proof that it exists, and a failed open
                            // throws with the original stat status.
                            if ((_serverBrand == SftpServerBrand.GlobalScapeOld ||
                                 _serverBrand == SftpServerBrand.AxwaySecureTransport) &&
                                !_Config.DisableFxpStatWorkaround)
                            {
                                WriteTrace(TraceEventType.Verbose, TraceEventId.General,
                                           "Applying SSH_FXP_STAT problem workaround.");
                                SshFileHandle handle = sftpSession.OpenDirectory(directoryPath, false, out SftpStatusResponse openStatus, asyncOp);
                                if (handle == null)
                                    throw new SftpException(status);

                                sftpSession.CloseDirectory(handle, false, asyncOp);
                            }
                            else
                            {
                                // SSH_FX_NO_SUCH_FILE
                                if (status.Code == 2u)
                                    throw new SftpException(status.Code, "No such directory.");

                                // Any other failure status is thrown as the server reported it.
                                throw new SftpException(status);
                            }
                        }
                        else if (!info.IsDirectory)
                            throw new SftpException(2u, "No such directory.");

                        // Reached only after a successful check, so a failed change leaves the
                        // previous working directory in place.
                        currentDirectory = directoryPath;
                    }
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
        /// Needs sftpSession, not merely a connection, which makes it the guard for every method
        /// that sends SFTP requests.
        /// </summary>
        private void CheckStateAndSocket()
        {
            if (_state == RemoteFileSystemState.Disposed)
                throw new ObjectDisposedException(objectName);

            if (sftpSession == null)
                throw new InvalidOperationException("Not authenticated to the server.");
        }

        /// <summary>
        /// Passes once _connected is set, even before an SFTP session exists, so it is a weaker
        /// check than CheckStateAndSocket.
        /// </summary>
        private void CheckStateAndReady()
        {
            if (_state == RemoteFileSystemState.Disposed)
                throw new ObjectDisposedException(objectName);

            if (!_connected)
                throw new InvalidOperationException("Not connected to the server.");
        }

        /// <summary>
        /// Relative paths are joined to the working directory currentDirectory with exactly one "/" between them.
        /// The directory is created on the server and then resolved.
        /// </summary>
        internal string ResolveRemotePath(string remotePath, ProgressFileItem progressFileItem, AsyncOperation asyncOp)
        {
            string ret;
            try
            {
                SftpServerSession protocol;
                // Only the protocol reference and the path are captured under the lock. The server
                // calls run outside it, so a slow request does not block other callers of _lockObj.
                lock (_lockObj)
                {
                    CheckStateAndSocket();

                    protocol = sftpSession;
                    // The joined path always has exactly one slash. For example, "docs" with
                    // currentDirectory "/home/u" becomes "/home/u/docs", and so does "docs" with
                    // "/home/u/". Paths starting with "/" are left unchanged.
                    if (!remotePath.StartsWith("/", StringComparison.Ordinal))
                    {
                        if (currentDirectory.EndsWith("/", StringComparison.Ordinal))
                            remotePath = currentDirectory + remotePath;
                        else
                            remotePath = currentDirectory + "/" + remotePath;
                    }
                }

                // The server requests use the session captured under the lock. CreateDirectory
                // runs first, and then the two-argument overload resolves the path it created.
                protocol.CreateDirectory(remotePath, asyncOp);
                ret = ResolveRemotePath(remotePath, asyncOp);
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
            return ret;
        }

        /// <inheritdoc/>
        protected internal override void CreateSymlinkSync(string fromPath, string toPath, AsyncOperation asyncOp)
        {
            try
            {
                SftpServerSession protocol;
                lock (_lockObj)
                {
                    CheckStateAndSocket();

                    protocol = sftpSession;
                    // Both paths are converted while the lock is held, the same lock under which
                    // ChangeWorkingDirectory updates currentDirectory.
                    fromPath = GetAbsolutePath(fromPath);
                    toPath = GetAbsolutePath(toPath);
                }

                // The request uses the protocol reference captured under the lock, not a fresh
                // read of sftpSession.
                protocol.CreateSymlink(fromPath, toPath, asyncOp);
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
        /// Removes one remote directory with a single RemoveDirectory request. The path is made
        /// absolute under the lock, and the request is sent after the lock is released.
        /// </summary>
        internal void DeleteDirectory(string remotePath, ProgressFileItem progressFileItem, AsyncOperation asyncOp)
        {
            try
            {
                SftpServerSession protocol;
                lock (_lockObj)
                {
                    CheckStateAndSocket();

                    protocol = sftpSession;
                    remotePath = GetAbsolutePath(remotePath);
                }

                protocol.RemoveDirectory(remotePath, asyncOp);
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
        /// Returns the first brand whose marker appears in the identification string, so the order
        /// of checks matters. For example, a string containing "sshlib: WinSSHD 4" matches the
        /// first test, while "sshlib: WinSSHD 5" falls through to the third test and gives
        /// BitVise5. All comparisons are ordinal and case-sensitive. A null argument throws
        /// NullReferenceException on the first IndexOf.
        /// </summary>
        internal static SftpServerBrand IdentifyServerSynchronously(string serverIdentification)
        {
            if (serverIdentification.IndexOf("sshlib: WinSSHD 4", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.BitVise34;
            if (serverIdentification.IndexOf("sshlib: WinSSHD 3", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.BitVise34;
            if (serverIdentification.IndexOf("sshlib: WinSSHD", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.BitVise5;
            if (serverIdentification.IndexOf("sshlib: GlobalScape", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.GlobalScapeOld;
            if (serverIdentification.IndexOf("sshlib GlobalSCAPE", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.GlobalScapeNew;
            // "WeOnlyDo 1" is tested before the general "WeOnlyDo", so only strings without that
            // exact marker become WeOnlyDo2.
            if (serverIdentification.IndexOf("WeOnlyDo 1", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.WeOnlyDo1;
            if (serverIdentification.IndexOf("WeOnlyDo", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.WeOnlyDo2;
            if (serverIdentification.IndexOf("FTPshellSSH", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.ShellFtp;
            if (serverIdentification.IndexOf("-OpenSSH", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.OpenSsh;
            if (serverIdentification.IndexOf("WS_FTP", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.WsFtp;
            if (serverIdentification.IndexOf("CoreFTP", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.CoreFTP;
            if (serverIdentification.IndexOf("JSCAPE", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.JScape;
            if (serverIdentification.IndexOf("mod_sftp", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.ModSftp;
            if (serverIdentification.IndexOf("VShell", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.VShell;
            if (serverIdentification.IndexOf("PSFTPd", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.PSFTPd;
            if (serverIdentification.IndexOf("srtSSHServer", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.CproField17;
            // These two tests compare the whole identification string, not a substring, so any
            // extra text after "SSH-2.0-SSHD" or "SSH-2.0-0" does not match.
            if (string.CompareOrdinal(serverIdentification, "SSH-2.0-SSHD") == 0)
                return SftpServerBrand.AxwaySecureTransport;
            if (string.CompareOrdinal(serverIdentification, "SSH-2.0-0") == 0)
                return SftpServerBrand.AxwaySecureTransport;
            if (serverIdentification.IndexOf("SSH Tectia Server", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.Tectica;
            if (serverIdentification.IndexOf("srtSSHServer", StringComparison.Ordinal) >= 0)
                return SftpServerBrand.Titan;
            return SftpServerBrand.Unknown;
        }

        /// <summary>
        /// Sets homeDirectory and makes it the initial working directory. The fallback is "/", used
        /// when the brand skips the query, when the server returns nothing, or when the reply is
        /// only slashes.
        /// </summary>
        private void CommandConnect(AsyncOperation asyncOp)
        {
            homeDirectory = "/";
            switch (_serverBrand)
            {
                // For these two brands the server is not asked, and the home directory stays "/".
                case SftpServerBrand.BitVise5:
                case SftpServerBrand.Cerberus:
                    break;
                default:
                    // Asks the server to resolve "." and uses the result as the home directory.
                    string remoteDir = sftpSession.GetRelativePath(".", true, asyncOp);
                    if (remoteDir == null)
                    {
                        WriteTrace(TraceEventType.Information, TraceEventId.General,
                                   "No necessary information to determine home directory.");
                    }
                    else
                    {
                        WriteTrace(TraceEventType.Information, TraceEventId.General,
                                   "Detected home directory: '{0}'.", remoteDir);
                        // For example, "/home/u/" becomes "/home/u". A reply of "/" trims to an
                        // empty string, so homeDirectory keeps its default of "/".
                        remoteDir = remoteDir.TrimEnd('/');
                        if (remoteDir.Length > 0)
                            homeDirectory = remoteDir;
                    }
                    break;
            }
            currentDirectory = homeDirectory;
        }

        #region DirectoryExists, FileExists

        /// <summary>
        /// Returns true only when the attributes show a directory. If a file exists at the path,
        /// the result is false without any fallback.
        /// </summary>
        private bool ProbeRemoteDirectory(string remotePath, AsyncOperation asyncOp)
        {
            SftpFileInfo info = GetRemoteFileProperties(remotePath, false,
                                                        true, false, asyncOp);
            if (info != null)
                return info.IsDirectory;

            // The fallback of opening the directory runs only when no attributes came back, only
            // for this brand, and only when the configuration allows it. A successful open is
            // closed again at once and counts as a directory.
            if (_serverBrand == SftpServerBrand.AxwaySecureTransport &&
                !_Config.DisableFxpStatWorkaround)
            {
                WriteTrace(TraceEventType.Verbose, TraceEventId.General,
                           "Applying SSH_FXP_STAT problem workaround.");

                SshFileHandle handle = sftpSession.OpenDirectory(remotePath, false, out SftpStatusResponse status, asyncOp);
                if (handle != null)
                {
                    sftpSession.CloseDirectory(handle, false, asyncOp);
                    return true;
                }
            }
            return false;
        }

        #endregion // DirectoryExists, FileExists

        /// <summary>
        /// Nothing is refreshed here. The lock only serialises completion of the async operation
        /// with other operations on _lockObj.
        /// </summary>
        private void RefreshCacheSync(AsyncOperation asyncOp)
        {
            lock (_lockObj)
                RaiseThreadedAsyncOperationCompleted(asyncOp, true);
        }

        /// <summary>
        /// Returns false both when no attributes could be read and when the path exists but is not
        /// a regular file, such as a directory. There is no stat workaround here, unlike the
        /// directory probe.
        /// </summary>
        private bool ProbeRemoteFile(string remotePath, AsyncOperation asyncOp)
        {
            SftpFileInfo info = GetRemoteFileProperties(remotePath, false,
                                                        true, false, asyncOp);
            return info != null && info.IsFile;
        }

        ~Sftp()
        {
            // Passes false, as the dispose pattern does from a finalizer, to mark that this call
            // did not come from an explicit Dispose().
            Dispose(false);
        }

        #endregion // Non-public methods
    }
}
