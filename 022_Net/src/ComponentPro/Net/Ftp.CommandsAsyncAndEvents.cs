using System;
using System.IO;
using System.ComponentModel;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Security;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Cryptography.X509Certificates;

namespace ComponentPro.Net {
    public partial class Ftp : FileSystem, IRemoteFileSystem {
        #region Public asynchronous methods

        #region ConnectAsync

        /// <summary>
        /// Connects to the given server.
        /// </summary>
        /// <param name="serverName">Sever's IP or DNS address. You may specify also port after semi-column e.g. 192.168.0.1:21</param>
        /// <param name="security">Specifies security elements required by the user to log on to the FTP server.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task ConnectAsync(string serverName, SecurityMode security, object userState) {
            // Completion goes to OnConnectCompleted rather than to a caller-supplied handler. To
            // receive it directly, use the overload that takes a callback.
            return ConnectAsync(serverName, security, new AsyncCompletedEventHandler(OnConnectCompleted), userState);
        }
        /// <summary>
        /// Connects to the given server.
        /// </summary>
        /// <param name="serverName">Sever's IP or DNS address. You may specify also port after semi-column e.g. 192.168.0.1:21</param>
        /// <param name="security">Specifies security elements required by the user to log on to the FTP server.</param>
        public Task ConnectAsync(string serverName, SecurityMode security) {
            // Same as above with a null userState.
            return ConnectAsync(serverName, security, new AsyncCompletedEventHandler(OnConnectCompleted), null);
        }
        #endregion

        #region DisconnectAsync

        /// <summary>
        /// Occurs when an asynchronous DisconnectAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous DisconnectAsync operation completes.")]
        public event AsyncCompletedEventHandler DisconnectCompleted {
            // Delegate.Combine returns value itself when ai is null, and Delegate.Remove returns
            // null once the last handler is removed. So ai is null exactly when no one is
            // subscribed, and the same holds for every backing field below.
            add { ai = (AsyncCompletedEventHandler)Delegate.Combine(ai, value); }
            remove { ai = (AsyncCompletedEventHandler)Delegate.Remove(ai, value); }
        }
        /// <summary>
        /// Raises the DisconnectCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An AsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs e) {
            // The null test covers the no-subscriber case. An override of this virtual method that
            // skips the base call stops DisconnectCompleted from being raised.
            if (ai != null)
                ai(sender, e);
        }
        /// <summary>
        /// Disconnect from FTP, SFTP or FTPS server.
        /// </summary>
        /// <param name="callback">Callback method to invoke.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task DisconnectAsync(AsyncCompletedEventHandler callback, object userState) {
            // Every operation in this file starts through the same ProcessAsyncOperation delegate.
            // They differ only in this number, unique to each method (14 here), and in the
            // arguments after it.
            return AsyncOperation.Start(this, callback, userState, new DoWorkDelegate(ProcessAsyncOperation), 14);
        }
        /// <summary>
        /// Disconnect from FTP, SFTP or FTPS server.
        /// </summary>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task DisconnectAsync(object userState) {
            // Only the overloads without a callback send completion through OnDisconnectCompleted
            // and so raise DisconnectCompleted. The full overload gives a caller's callback to
            // AsyncOperation.Start instead. The same split holds for every operation below.
            return DisconnectAsync(new AsyncCompletedEventHandler(OnDisconnectCompleted), userState);
        }
        /// <summary>
        /// Disconnect from FTP, SFTP or FTPS server.
        /// </summary>
        public Task DisconnectAsync() {
            // A null userState is forwarded unchanged.
            return DisconnectAsync(new AsyncCompletedEventHandler(OnDisconnectCompleted), null);
        }
        #endregion

        #region FlushAsync

        /// <summary>
        /// Occurs when an asynchronous FlushAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous FlushAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<FtpResponse> FlushCompleted {
            // Unlike DisconnectCompleted, the arguments of this event are typed to carry an
            // FtpResponse.
            add { aj = (ExtendedAsyncCompletedEventHandler<FtpResponse>)Delegate.Combine(aj, value); }
            remove { aj = (ExtendedAsyncCompletedEventHandler<FtpResponse>)Delegate.Remove(aj, value); }
        }
        /// <summary>
        /// Raises the FlushCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnFlushCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e) {
            if (aj != null)
                aj(sender, e);
        }
        /// <summary>
        /// Waits for the response from the server for the maximum specified timeout.
        /// </summary>
        /// <param name="timeout">Maximum time-out for the flush operation in milliseconds.</param>
        /// <param name="callback">Callback method to invoke.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task FlushAsync(int timeout, ExtendedAsyncCompletedEventHandler<FtpResponse> callback, object userState) {
            // Only negative values are rejected and zero is accepted. The check runs before the
            // operation starts, so a bad timeout throws straight to the caller instead of
            // surfacing through the returned task.
            if (timeout < 0)
                throw new ArgumentOutOfRangeException("timeout", timeout, "Argument is out of range of valid values.");
            // The generic Start makes the task's result type match the FtpResponse argument type
            // of the callback and of FlushCompleted.
            return AsyncOperation.Start<FtpResponse>(this, callback, userState, new DoWorkDelegate(ProcessAsyncOperation), 10, timeout);
        }
        /// <summary>
        /// Waits for the response from the server for the maximum specified timeout.
        /// </summary>
        /// <param name="timeout">Maximum time-out for the flush operation in milliseconds.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task FlushAsync(int timeout, object userState) {
            // The range check on timeout still applies because this overload forwards to the one
            // above.
            return FlushAsync(timeout, new ExtendedAsyncCompletedEventHandler<FtpResponse>(OnFlushCompleted), userState);
        }
        /// <summary>
        /// Waits for the response from the server for the maximum specified timeout.
        /// </summary>
        /// <param name="timeout">Maximum time-out for the flush operation in milliseconds.</param>
        public Task FlushAsync(int timeout) {
            return FlushAsync(timeout, new ExtendedAsyncCompletedEventHandler<FtpResponse>(OnFlushCompleted), null);
        }
        #endregion

        #region UpgradeConnectionAsync

        /// <summary>
        /// Occurs when an asynchronous UpgradeConnectionAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous UpgradeConnectionAsync operation completes.")]
        public event AsyncCompletedEventHandler UpgradeConnectionCompleted {
            add { ak = (AsyncCompletedEventHandler)Delegate.Combine(ak, value); }
            remove { ak = (AsyncCompletedEventHandler)Delegate.Remove(ak, value); }
        }
        /// <summary>
        /// Raises the UpgradeConnectionCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An AsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnUpgradeConnectionCompleted(object sender, AsyncCompletedEventArgs e) {
            if (ak != null)
                ak(sender, e);
        }
        /// <summary>
        /// Upgrade the connection on runtime or when connecting to the server to secure it
        /// using TLS or SSL protocol.
        /// </summary>
        /// <param name="callback">Callback method to invoke.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task UpgradeConnectionAsync(AsyncCompletedEventHandler callback, object userState) {
            // The upgrade type is read from c_JAM when this method is called, not when the work
            // later runs, so changing that field afterwards does not affect this call.
            FtpSecureUpgradeType secureUpgrade = this.c_JAM;
            // This is the only operation here that passes two extra arguments, a null followed by
            // the upgrade type. They are positional, so keep them in this order.
            return AsyncOperation.Start(this, callback, userState, new DoWorkDelegate(ProcessAsyncOperation), 11, null, secureUpgrade);
        }
        /// <summary>
        /// Upgrade the connection on runtime or when connecting to the server to secure it
        /// using TLS or SSL protocol.
        /// </summary>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task UpgradeConnectionAsync(object userState) {
            return UpgradeConnectionAsync(new AsyncCompletedEventHandler(OnUpgradeConnectionCompleted), userState);
        }
        /// <summary>
        /// Upgrade the connection on runtime or when connecting to the server to secure it
        /// using TLS or SSL protocol.
        /// </summary>
        public Task UpgradeConnectionAsync() {
            return UpgradeConnectionAsync(new AsyncCompletedEventHandler(OnUpgradeConnectionCompleted), null);
        }
        #endregion

        #region GetSystemNameAsync

        /// <summary>
        /// Occurs when an asynchronous GetSystemNameAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetSystemNameAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<string> GetSystemNameCompleted {
            add { al = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(al, value); }
            remove { al = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(al, value); }
        }
        /// <summary>
        /// Raises the GetSystemNameCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnGetSystemNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e) {
            if (al != null)
                al(sender, e);
        }
        /// <summary>
        /// Returns the operating system name of the FTP server.
        /// </summary>
        /// <param name="callback">Callback method to invoke.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task<string> GetSystemNameAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState) {
            // The result type string here must match the type argument of the callback and of
            // GetSystemNameCompleted.
            return AsyncOperation.Start<string>(this, callback, userState, new DoWorkDelegate(ProcessAsyncOperation), 15);
        }
        /// <summary>
        /// Returns the operating system name of the FTP server.
        /// </summary>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task<string> GetSystemNameAsync(object userState) {
            return GetSystemNameAsync(new ExtendedAsyncCompletedEventHandler<string>(OnGetSystemNameCompleted), userState);
        }
        /// <summary>
        /// Returns the operating system name of the FTP server.
        /// </summary>
        public Task<string> GetSystemNameAsync() {
            return GetSystemNameAsync(new ExtendedAsyncCompletedEventHandler<string>(OnGetSystemNameCompleted), null);
        }
        #endregion

        #region UploadUniqueFileAsync

        /// <summary>
        /// Occurs when an asynchronous UploadUniqueFileAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous UploadUniqueFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<string> UploadUniqueFileCompleted {
            add { am = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(am, value); }
            remove { am = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(am, value); }
        }
        /// <summary>
        /// Raises the UploadUniqueFileCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnUploadUniqueFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e) {
            if (am != null)
                am(sender, e);
        }
        /// <summary>
        /// Writes the content of the stream to a unique remote file.
        /// </summary>
        /// <param name="sourceStream">Source stream to get data from.</param>
        /// <param name="callback">Callback method to invoke.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task<string> UploadUniqueFileAsync(Stream sourceStream, ExtendedAsyncCompletedEventHandler<string> callback, object userState) {
            // Only null is rejected here, and it throws synchronously. Nothing else about the
            // stream is checked before the work starts.
            if (sourceStream == null)
                throw new ArgumentNullException("sourceStream", "Stream cannot be null.");
            // The stream form (25) and the local-path form (24) start different numbered
            // operations. Each passes its source as the single extra argument.
            return AsyncOperation.Start<string>(this, callback, userState, new DoWorkDelegate(ProcessAsyncOperation), 25, sourceStream);
        }
        /// <summary>
        /// Writes the content of the stream to a unique remote file.
        /// </summary>
        /// <param name="sourceStream">Source stream to get data from.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task<string> UploadUniqueFileAsync(Stream sourceStream, object userState) {
            return UploadUniqueFileAsync(sourceStream, new ExtendedAsyncCompletedEventHandler<string>(OnUploadUniqueFileCompleted), userState);
        }
        /// <summary>
        /// Writes the content of the stream to a unique remote file.
        /// </summary>
        /// <param name="sourceStream">Source stream to get data from.</param>
        public Task<string> UploadUniqueFileAsync(Stream sourceStream) {
            return UploadUniqueFileAsync(sourceStream, new ExtendedAsyncCompletedEventHandler<string>(OnUploadUniqueFileCompleted), null);
        }
        /// <summary>
        /// Opens file on local file system, writes its content to a unique remote file.
        /// </summary>
        /// <param name="localPath">Path to source file.</param>
        /// <param name="callback">Callback method to invoke.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task<string> UploadUniqueFileAsync(string localPath, ExtendedAsyncCompletedEventHandler<string> callback, object userState) {
            // Path validation runs on the calling thread, so an invalid path throws from this call
            // and no operation is started.
            FileSystemPath.ValidateLocalPath(localPath, "localPath");
            // The path string itself is passed on, not an opened stream.
            return AsyncOperation.Start<string>(this, callback, userState, new DoWorkDelegate(ProcessAsyncOperation), 24, localPath);
        }
        /// <summary>
        /// Opens file on local file system, writes its content to a unique remote file.
        /// </summary>
        /// <param name="localPath">Path to source file.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task<string> UploadUniqueFileAsync(string localPath, object userState) {
            return UploadUniqueFileAsync(localPath, new ExtendedAsyncCompletedEventHandler<string>(OnUploadUniqueFileCompleted), userState);
        }
        /// <summary>
        /// Opens file on local file system, writes its content to a unique remote file.
        /// </summary>
        /// <param name="localPath">Path to source file.</param>
        public Task<string> UploadUniqueFileAsync(string localPath) {
            return UploadUniqueFileAsync(localPath, new ExtendedAsyncCompletedEventHandler<string>(OnUploadUniqueFileCompleted), null);
        }
        #endregion

        #region ReadResponseAsync

        /// <summary>
        /// Occurs when an asynchronous ReadResponseAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ReadResponseAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<FtpResponse> ReadResponseCompleted {
            add { an = (ExtendedAsyncCompletedEventHandler<FtpResponse>)Delegate.Combine(an, value); }
            remove { an = (ExtendedAsyncCompletedEventHandler<FtpResponse>)Delegate.Remove(an, value); }
        }
        /// <summary>
        /// Raises the ReadResponseCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnReadResponseCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e) {
            if (an != null)
                an(sender, e);
        }
        /// <summary>
        /// Reads response from the server.
        /// </summary>
        /// <param name="callback">Callback method to invoke.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task<FtpResponse> ReadResponseAsync(ExtendedAsyncCompletedEventHandler<FtpResponse> callback, object userState) {
            // The reply is returned as the task's FtpResponse result. No argument follows the
            // number.
            return AsyncOperation.Start<FtpResponse>(this, callback, userState, new DoWorkDelegate(ProcessAsyncOperation), 27);
        }
        /// <summary>
        /// Reads response from the server.
        /// </summary>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task<FtpResponse> ReadResponseAsync(object userState) {
            return ReadResponseAsync(new ExtendedAsyncCompletedEventHandler<FtpResponse>(OnReadResponseCompleted), userState);
        }
        /// <summary>
        /// Reads response from the server.
        /// </summary>
        public Task<FtpResponse> ReadResponseAsync() {
            return ReadResponseAsync(new ExtendedAsyncCompletedEventHandler<FtpResponse>(OnReadResponseCompleted), null);
        }
        #endregion

        #region SendCommandAsync

        /// <summary>
        /// Occurs when an asynchronous SendCommandAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous SendCommandAsync operation completes.")]
        public event AsyncCompletedEventHandler SendCommandCompleted {
            add { ao = (AsyncCompletedEventHandler)Delegate.Combine(ao, value); }
            remove { ao = (AsyncCompletedEventHandler)Delegate.Remove(ao, value); }
        }
        /// <summary>
        /// Raises the SendCommandCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An AsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnSendCommandCompleted(object sender, AsyncCompletedEventArgs e) {
            if (ao != null)
                ao(sender, e);
        }
        /// <summary>
        /// Sends an FTP command to the server.
        /// </summary>
        /// <param name="command">FTP command to send to the server.</param>
        /// <param name="callback">Callback method to invoke.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task SendCommandAsync(string command, AsyncCompletedEventHandler callback, object userState) {
            // Validation happens before the operation starts, and "command" is passed so any
            // exception names the right parameter.
            Connection.ValidateCommand(command, "command");
            // The command travels as the only extra argument. The task carries no result, unlike
            // SiteAsync.
            return AsyncOperation.Start(this, callback, userState, new DoWorkDelegate(ProcessAsyncOperation), 26, command);
        }
        /// <summary>
        /// Sends an FTP command to the server.
        /// </summary>
        /// <param name="command">FTP command to send to the server.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task SendCommandAsync(string command, object userState) {
            return SendCommandAsync(command, new AsyncCompletedEventHandler(OnSendCommandCompleted), userState);
        }
        /// <summary>
        /// Sends an FTP command to the server.
        /// </summary>
        /// <param name="command">FTP command to send to the server.</param>
        public Task SendCommandAsync(string command) {
            return SendCommandAsync(command, new AsyncCompletedEventHandler(OnSendCommandCompleted), null);
        }
        #endregion

        #region ReinitializeAsync

        /// <summary>
        /// Occurs when an asynchronous ReinitializeAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ReinitializeAsync operation completes.")]
        public event AsyncCompletedEventHandler ReinitializeCompleted {
            add { ap = (AsyncCompletedEventHandler)Delegate.Combine(ap, value); }
            remove { ap = (AsyncCompletedEventHandler)Delegate.Remove(ap, value); }
        }
        /// <summary>
        /// Raises the ReinitializeCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An AsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnReinitializeCompleted(object sender, AsyncCompletedEventArgs e) {
            if (ap != null)
                ap(sender, e);
        }
        /// <summary>
        /// Reinitializes the logged on user session.
        /// </summary>
        /// <param name="callback">Callback method to invoke.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task ReinitializeAsync(AsyncCompletedEventHandler callback, object userState) {
            // No arguments follow the number, and the returned task carries no result.
            return AsyncOperation.Start(this, callback, userState, new DoWorkDelegate(ProcessAsyncOperation), 28);
        }
        /// <summary>
        /// Reinitializes the logged on user session.
        /// </summary>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task ReinitializeAsync(object userState) {
            return ReinitializeAsync(new AsyncCompletedEventHandler(OnReinitializeCompleted), userState);
        }
        /// <summary>
        /// Reinitializes the logged on user session.
        /// </summary>
        public Task ReinitializeAsync() {
            return ReinitializeAsync(new AsyncCompletedEventHandler(OnReinitializeCompleted), null);
        }
        #endregion

        #region SiteAsync

        /// <summary>
        /// Occurs when an asynchronous SiteAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous SiteAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<string> SiteCompleted {
            add { aq = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(aq, value); }
            remove { aq = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(aq, value); }
        }
        /// <summary>
        /// Raises the SiteCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnSiteCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e) {
            if (aq != null)
                aq(sender, e);
        }
        /// <summary>
        /// Sends the SITE command with a custom server-specific command
        /// such as 'site idle xx' to set the session idle time.
        /// </summary>
        /// <param name="command">Entire site command to send to the server.</param>
        /// <param name="callback">Callback method to invoke.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task<string> SiteAsync(string command, ExtendedAsyncCompletedEventHandler<string> callback, object userState) {
            // Null and empty commands are rejected here. A command made only of spaces passes
            // these checks.
            if (command == null)
                throw new ArgumentNullException("command");
            if (command.Length == 0)
                throw new ArgumentException(string.Format("Argument cannot be empty.", "command"), "command");
            // The generic Start makes the task's result a string, matching the callback and
            // SiteCompleted argument types.
            return AsyncOperation.Start<string>(this, callback, userState, new DoWorkDelegate(ProcessAsyncOperation), 16, command);
        }
        /// <summary>
        /// Sends the SITE command with a custom server-specific command
        /// such as 'site idle xx' to set the session idle time.
        /// </summary>
        /// <param name="command">Entire site command to send to the server.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task<string> SiteAsync(string command, object userState) {
            return SiteAsync(command, new ExtendedAsyncCompletedEventHandler<string>(OnSiteCompleted), userState);
        }
        /// <summary>
        /// Sends the SITE command with a custom server-specific command
        /// such as 'site idle xx' to set the session idle time.
        /// </summary>
        /// <param name="command">Entire site command to send to the server.</param>
        public Task<string> SiteAsync(string command) {
            return SiteAsync(command, new ExtendedAsyncCompletedEventHandler<string>(OnSiteCompleted), null);
        }
        #endregion

        #region RemoteCopyAsync

        /// <summary>
        /// Occurs when an asynchronous RemoteCopyAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous RemoteCopyAsync operation completes.")]
        public event AsyncCompletedEventHandler RemoteCopyCompleted {
            add { ar = (AsyncCompletedEventHandler)Delegate.Combine(ar, value); }
            remove { ar = (AsyncCompletedEventHandler)Delegate.Remove(ar, value); }
        }
        /// <summary>
        /// Raises the RemoteCopyCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An AsyncCompletedEventArgs that contains the event data.</param>
        protected virtual void OnRemoteCopyCompleted(object sender, AsyncCompletedEventArgs e) {
            if (ar != null)
                ar(sender, e);
        }
        /// <summary>
        /// Copies the file or directories from the source FTP server to another remote server.
        /// </summary>
        /// <param name="destinationFtpServer">Destination FTP, SFTP or FTPS server.</param>
        /// <param name="sourcePath">File or directory path on the source FTP server.</param>
        /// <param name="destinationPath">File or directory path on the destination FTP server.</param>
        /// <param name="callback">Callback method to invoke.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath, AsyncCompletedEventHandler callback, object userState) {
            // Checks run in order: destination object, then source path, then destination path.
            // The first failure throws before anything starts.
            if (destinationFtpServer == null)
                throw new ArgumentNullException("destinationFtpServer");
            FileSystemPath.ValidateRemotePath(sourcePath, "sourcePath");
            FileSystemPath.ValidateRemotePath(destinationPath, "destinationPath");
            // This instance is passed as the owner of the operation. The destination server,
            // source path and destination path follow as positional arguments, in that order.
            return AsyncOperation.Start(this, callback, userState, new DoWorkDelegate(ProcessAsyncOperation), 29, destinationFtpServer, sourcePath, destinationPath);
        }
        /// <summary>
        /// Copies the file or directories from the source FTP server to another remote server.
        /// </summary>
        /// <param name="destinationFtpServer">Destination FTP, SFTP or FTPS server.</param>
        /// <param name="sourcePath">File or directory path on the source FTP server.</param>
        /// <param name="destinationPath">File or directory path on the destination FTP server.</param>
        /// <param name="userState">Is any object passed to the method invoked asynchronously.</param>
        public Task RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath, object userState) {
            // Argument checks still apply because this overload forwards to the one above.
            return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath, new AsyncCompletedEventHandler(OnRemoteCopyCompleted), userState);
        }
        /// <summary>
        /// Copies the file or directories from the source FTP server to another remote server.
        /// </summary>
        /// <param name="destinationFtpServer">Destination FTP, SFTP or FTPS server.</param>
        /// <param name="sourcePath">Source path to copy from.</param>
        /// <param name="destinationPath">Destination path to copy to.</param>
        public Task RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath) {
            return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath, new AsyncCompletedEventHandler(OnRemoteCopyCompleted), null);
        }
        #endregion

        #endregion

        #region Public events

        /// <summary>
        /// Occurs when a command is sent to the server.
        /// </summary>
        [Description("Occurs when a command is sent to the server.")]
        public event CommandResponseEventHandler CommandResponse {
            // Handlers added here are raised by OnCommandResponse, which may run them on another
            // thread's context instead of the caller's.
            add { at = (CommandResponseEventHandler)Delegate.Combine(at, value); }
            remove { at = (CommandResponseEventHandler)Delegate.Remove(at, value); }
        }
        /// <summary>
        /// Raises the CommandResponse event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An CommandResponseEventArgs that contains the event data.</param>
        protected virtual void OnCommandResponse(object sender, CommandResponseEventArgs e) {
            // eventHandler starts null, so the closure over handler, sender and e is built only on
            // the marshalled path below, never for a direct call.
            SendOrPostCallback eventHandler = null;
            // The subscriber list is copied to a local first. An unsubscribe on another thread
            // between the null test and the call then cannot leave a null delegate to invoke,
            // though a handler removed after the copy may still run once.
            CommandResponseEventHandler handler = this.at;
            if (handler != null) {
                // With no AsyncOp the handlers run synchronously on whichever thread raised the
                // event.
                if (e.AsyncOp == null)
                    handler(sender, e);
                else {
                    if (eventHandler == null)
                        eventHandler = delegate { handler(sender, e); };
                    // Send blocks until the handlers have run on the context held by AsyncOp. If
                    // that context's thread is itself waiting for this operation to finish,
                    // neither side can proceed, so handlers must not wait on the operation that
                    // raised them.
                    e.AsyncOp.SynchronizationContext.Send(eventHandler, null);
                }
            }
        }
        /// <summary>
        /// Occurs when the remote file system state changed.
        /// </summary>
        public event RemoteFileSystemStateChangedEventHandler StateChanged {
            // This event follows the same accessor pattern with backing field au. It is the only
            // event here without a Description attribute, so designers show no text for it.
            add { au = (RemoteFileSystemStateChangedEventHandler)Delegate.Combine(au, value); }
            remove { au = (RemoteFileSystemStateChangedEventHandler)Delegate.Remove(au, value); }
        }
        #endregion
    }
}//namespace
