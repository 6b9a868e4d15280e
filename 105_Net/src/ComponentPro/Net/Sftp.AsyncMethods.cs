using System;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Collections.Generic;

using ComponentPro.Diagnostics;
using ComponentPro.IO;
using System.Threading.Tasks;

namespace ComponentPro.Net
{
	/// <summary>
	/// Specialized class to access remote files through sftp (Secure File Transfer Protocol).
	/// </summary>
	public partial class Sftp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
	{
        #region Events
		
        /// <summary>
        /// Occurs when the <see cref="O:DisconnectAsync"/> method completes.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event AsyncCompletedEventHandler DisconnectCompleted;

        /// <summary>
        /// Called when the <see cref="O:DisconnectAsync"/> method completes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var handler = DisconnectCompleted;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Asynchronously disconnects from the server.
        /// </summary>
        /// <param name="userState"></param>
        public Task DisconnectAsync(object userState = null)
        {
            return DisconnectAsync(OnDisconnectCompleted, userState);
        }

        /// <summary>
        /// Occurs when the <see cref="O:ReuseConnectionAsync"/> method completes.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event AsyncCompletedEventHandler ReuseConnectionCompleted;

        /// <summary>
        /// Called when the <see cref="O:ReuseConnectionAsync"/> method completes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnReuseConnectionCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var handler = ReuseConnectionCompleted;
            if (handler != null) handler(sender, e);
        }
        
        /// <summary>
        /// Reuses an authenticated connection of another SecureShellClient instance.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="userState"></param>
        public Task ReuseConnectionAsync(SecureShellConnection connection, object userState = null)
        {
            return ReuseConnectionAsync(connection, OnReuseConnectionCompleted, userState);
        }
		
        /// <summary>
        /// Reuses an authenticated connection of another SecureShellClient instance.
        /// </summary>
        /// <param name="sshClient">An SecueShellClient instance which must have been authenticated to the server.</param>
        /// <param name="callback"></param>
        /// <param name="userState"></param>
        public Task ReuseConnectionAsync(ISecureShellClient sshClient, AsyncCompletedEventHandler callback, object userState = null)
        {
            if (sshClient == null) throw new ArgumentNullException(nameof(sshClient));
            if (!sshClient.IsAuthenticated) throw new InvalidOperationException("Not authenticated to the server.");
            return ReuseConnectionAsync(sshClient.Connection, callback, userState);
        }
        
        /// <summary>
        /// Reuses an authenticated connection of another SecureShellClient instance.
        /// </summary>
        /// <param name="sshClient">An SecueShellClient instance which must have been authenticated to the server.</param>
        /// <param name="userState"></param>
        public Task ReuseConnectionAsync(ISecureShellClient sshClient, object userState = null)
        {
            return ReuseConnectionAsync(sshClient, OnReuseConnectionCompleted, userState);
        }
		
        /// <summary>
        /// Occurs when the server sends a banner message.
        /// </summary>
        public event EventHandler<BannerEventArgs> Banner;

        /// <summary>
        /// Raises the <see cref="E:Banner"/> event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnBanner(object sender, BannerEventArgs e)
        {
            var handler = Banner;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Occurs before the client checks the correctness of the server's host key.
        /// </summary>
        public event EventHandler<HostKeyVerifyingEventArgs> HostKeyVerifying;

        /// <summary>
        /// Raises the <see cref="E:HostKeyVerifying"/> event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnHostKeyVerifying(object sender, HostKeyVerifyingEventArgs e)
        {
            var handler = HostKeyVerifying;
            if (handler != null) handler(this, e);
            else e.Accept = true;
        }

        /// <summary>
        /// Occurs when the server requests authentication information.
        /// </summary>
        public event KeyboardInteractiveAuthenticationEventHandler KeyboardInteractiveAuthentication;

        /// <summary>
        /// Raises the <see cref="E:KeyboardInteractiveAuthentication"/> event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnKeyboardInteractiveAuthentication(object sender, KeyboardInteractiveAuthenticationEventArgs e)
        {
            var handler = KeyboardInteractiveAuthentication;
            if (handler != null) handler(this, e);
            else e.Ignore();
        }

        /// <summary>
        /// Occurs when the server requires that the user's password be changed.
        /// </summary>
        public event EventHandler<PasswordChangeRequestEventArgs> PasswordChangeRequest;

        /// <summary>
        /// Raises the <see cref="E:PasswordChangeRequest"/> event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void OnPasswordChangeRequest(object sender, PasswordChangeRequestEventArgs e)
        {
            var handler = PasswordChangeRequest;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Occurs when a command executes completely on a remote server.
        /// </summary>
        public event EventHandler<CommandResponseEventArgs> CommandResponse;

        /// <summary>
        /// Occurs when the secure shell's state has changed.
        /// </summary>
        public event EventHandler<RemoteFileSystemStateChangedEventArgs> StateChanged;

        #endregion
        
        #region Properties

        /// <summary>
        /// Gets or sets an object used to provide proxy service.
        /// </summary>
        public WebProxyEx Proxy
        {
            get
            {
                lock (_lockObj)
                {
                    if (proxy == null) proxy = new WebProxyEx();
                    return proxy as WebProxyEx;
                }
            }
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                lock (_lockObj)
                {
                    proxy = value;
                }
            }
        }

        #endregion

        #region Methods

        protected internal override void EnsureFileSystem(FileSystem fileSystem, object[] conn, object[] authn)
        {
            fileSystemEnsured = FileSystem.ConnectAndAuthenticate(this, conn, authn);
        }

        private static object ExecuteAsyncMethod(object instance, AsyncOperation asyncOp, int methodId, params object[] args)
        {
            var client = (Sftp)instance;
            long uploaded = 0, downloaded = 0;
            switch ((AsyncMethod)methodId)
            {
                case AsyncMethod.ListDirectory:
                    return client.ListDirectorySync((string)args[0], null, (SearchCondition)args[1], ListDirFlags.None, asyncOp);
                case AsyncMethod.GetCurrentDirectory:
                    return client.GetCurrentDirectorySync(asyncOp);
                case AsyncMethod.ChangePassword:
                    return client.ChangePassword((string)args[0], (string)args[1], (string)args[2]);
                case AsyncMethod.Authenticate:
                    client.AuthenticateSync((string)args[0], (string)args[1], (SecureShellPrivateKey)args[2], (KeyboardInteractiveAuthenticationEventHandler)args[3], asyncOp);
                    return null;
                case AsyncMethod.Connect:
                    client.ConnectSync((string)args[0], (int)args[1], client._Config, asyncOp);
                    return null;
                case AsyncMethod.Disconnect:
                    client.DisconnectSync(asyncOp);
                    return null;
                case AsyncMethod.ReuseConnection:
                    client.ReuseConnectionSync((SecureShellConnection)args[0], asyncOp);
                    return null;
                case AsyncMethod.GetStream:
                    return client.GetStreamSync((string)args[0], (FileMode)args[1], (FileAccess)args[2], asyncOp);
                case AsyncMethod.GetDownloadStream:
                    return client.GetDownloadStreamSync((string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp);
                case AsyncMethod.GetUploadStream:
                    return client.GetUploadStreamSync((string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp);
                case AsyncMethod.KeepAlive:
                    client.KeepAliveSync(asyncOp);
                    return null;
                case AsyncMethod.UploadFile:
                    return new DiskFileSystem().CopyToSync(null, (string)args[0], 0L, client, null, (string)args[1], 0L, -1L, asyncOp);
                case AsyncMethod.UploadStream:
                    return FileSystem.CopyFromStream((Stream)args[0], 0L, client, null, (string)args[1], 0L, -1L, asyncOp);
                case AsyncMethod.DownloadFile:
                    return client.CopyToSync(null, (string)args[0], 0L, new DiskFileSystem(), null, (string)args[1], 0L, -1L, asyncOp);
                case AsyncMethod.UploadFileRange:
                    return new DiskFileSystem().CopyToSync(null, (string)args[1], (long)args[3], client, null, (string)args[0], (long)args[2], (long)args[4], asyncOp);
                case AsyncMethod.UploadStreamRange:
                    return FileSystem.CopyFromStream((Stream)args[1], 0L, client, null, (string)args[0], (long)args[2], (long)args[3], asyncOp);
                case AsyncMethod.DownloadFileRange:
                    return client.CopyToSync(null, (string)args[0], (long)args[2], new DiskFileSystem(), null, (string)args[1], (long)args[3], (long)args[4], asyncOp);
                case AsyncMethod.DownloadToStream:
                    return client.CopyToSync(null, (string)args[0], (Stream)args[1], (long)args[2], (long)args[3], asyncOp);
                case AsyncMethod.SetFileAttributes:
                    client.SetFileAttributesSync((string)args[0], (SftpFileAttributes)args[1], asyncOp);
                    return null;
                case AsyncMethod.SetMultipleFilesAttributes:
                    return client.SetMultipleFilesAttributesSync((string)args[0], (IEnumerable)args[1], (SftpFileAttributes)args[2], (bool)args[3], (bool)args[4], (SearchCondition)args[5], SymlinksResolveAction.Skip, 0, false, asyncOp);
                case AsyncMethod.ResolveSymlink:
                    return client.ResolveSymlinkSync((string)args[0], asyncOp);
                case AsyncMethod.CreateSymlink:
                    client.CreateSymlinkSync((string)args[0], (string)args[1], asyncOp);
                    return null;
                default:
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "Sftp"));
            }
        }

        /// <summary>
        /// Occurs when the <see cref="O:CreateSymlinkAsync"/> method completes.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event AsyncCompletedEventHandler CreateSymlinkCompleted;

        /// <summary>
        /// Called when the <see cref="O:CreateSymlinkAsync"/> method completes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnCreateSymlinkCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var handler = CreateSymlinkCompleted;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Asynchronously creates a symbolic link.
        /// </summary>
        /// <param name="newLinkPath"></param>
        /// <param name="existingPath"></param>
        /// <param name="userState"></param>
        public Task CreateSymlinkAsync(string newLinkPath, string existingPath, object userState = null)
        {
            return CreateSymlinkAsync(newLinkPath, existingPath, OnCreateSymlinkCompleted, userState);
        }

        /// <summary>
        /// Occurs when the <see cref="O:GetStreamAsync"/> method completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<Stream> GetStreamCompleted;

        /// <summary>
        /// Called when the <see cref="O:GetStreamAsync"/> method completes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnGetStreamCompleted(object sender, ExtendedAsyncCompletedEventArgs<Stream> e)
        {
            var handler = GetStreamCompleted;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Asynchronously opens a stream to a remote file.
        /// </summary>
        /// <param name="remotePath"></param>
        /// <param name="mode"></param>
        /// <param name="access"></param>
        /// <param name="userState"></param>
        public Task<Stream> GetStreamAsync(string remotePath, FileMode mode, FileAccess access, object userState = null)
        {
            return GetStreamAsync(remotePath, mode, access, OnGetStreamCompleted, userState);
        }

        /// <summary>
        /// Asynchronously opens a stream to a remote file.
        /// </summary>
        /// <param name="remotePath"></param>
        /// <param name="mode"></param>
        /// <param name="callback"></param>
        /// <param name="userState"></param>
        public Task<Stream> GetStreamAsync(string remotePath, FileMode mode, ExtendedAsyncCompletedEventHandler<Stream> callback, object userState = null)
        {
            var access = mode == FileMode.Append ? FileAccess.Write : FileAccess.ReadWrite;
            return GetStreamAsync(remotePath, mode, access, callback, userState);
        }

        /// <summary>
        /// Asynchronously opens a stream to a remote file.
        /// </summary>
        /// <param name="remotePath"></param>
        /// <param name="mode"></param>
        /// <param name="userState"></param>
        public Task<Stream> GetStreamAsync(string remotePath, FileMode mode, object userState = null)
        {
            return GetStreamAsync(remotePath, mode, OnGetStreamCompleted, userState);
        }

        /// <summary>
        /// Occurs when the <see cref="O:SetFileAttributesAsync"/> method completes.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event AsyncCompletedEventHandler SetFileAttributesCompleted;

        /// <summary>
        /// Called when the <see cref="O:SetFileAttributesAsync"/> method completes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnSetFileAttributesCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var handler = SetFileAttributesCompleted;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Asynchronously sets the attributes of a remote file.
        /// </summary>
        /// <param name="remotePath"></param>
        /// <param name="attributes"></param>
        /// <param name="userState"></param>
        public Task SetFileAttributesAsync(string remotePath, SftpFileAttributes attributes, object userState = null)
        {
            return SetFileAttributesAsync(remotePath, attributes, OnSetFileAttributesCompleted, userState);
        }

        /// <summary>
        /// Occurs when the <see cref="O:GetSymlinkPathAsync"/> method completes.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public event ExtendedAsyncCompletedEventHandler<string> GetSymlinkPathCompleted;

        /// <summary>
        /// Called when the <see cref="O:GetSymlinkPathAsync"/> method completes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual void OnGetSymlinkPathCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            var handler = GetSymlinkPathCompleted;
            if (handler != null) handler(sender, e);
        }

        /// <summary>
        /// Asynchronously gets the target path of a symbolic link.
        /// </summary>
        /// <param name="remotePath"></param>
        /// <param name="userState"></param>
        public Task<string> GetSymlinkPathAsync(string remotePath, object userState = null)
        {
            return GetSymlinkPathAsync(remotePath, OnGetSymlinkPathCompleted, userState);
        }

		#endregion

	}
}
