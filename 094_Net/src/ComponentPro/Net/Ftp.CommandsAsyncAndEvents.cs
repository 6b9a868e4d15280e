using System;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Security;
using ComponentPro.Text.Encodings;

namespace ComponentPro.Net
{
    /// <summary>
    /// Ftp class implements client functionality for File Transfer Protocol, described in RFC 959.
    /// </summary>
    public partial class Ftp : FileSystem, ITraceSource, IRemoteFileSystem
    {
        #region Public Event Wrappers


        /// <summary>
        /// Begins asynchronous authentication of the user on the FTP server.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <param name="userState">Custom user object.</param>
        public Task AuthenticateAsync(string userName, string password, object userState = null)
        {
            // The completion callback is the virtual OnAuthenticateCompleted rather than a caller
            // delegate. Subscribers are reached only through that method, so a subclass override
            // that skips the base call stops them from being notified.
            return AuthenticateAsync(userName, password, OnAuthenticateCompleted, userState);
        }
        /// <summary>
        /// Begins asynchronous authentication of the user on the FTP server using the specified account.
        /// </summary>
        /// <param name="userName">User name.</param>
        /// <param name="password">Password.</param>
        /// <param name="account">Account.</param>
        /// <param name="userState">Custom user object.</param>
        public Task AuthenticateAsync(string userName, string password, string account, object userState = null)
        {
            // This is the same as the overload above but also passes an account, for servers that
            // ask for one after the password. The completion goes through the same
            // OnAuthenticateCompleted hook, so both overloads notify the same subscribers.
            return AuthenticateAsync(userName, password, account, OnAuthenticateCompleted, userState);
        }


        /// <summary>
        /// Occurs when <see cref="ClearCommandChannelAsync(object)"/> method completes.
        /// </summary>
        public event AsyncCompletedEventHandler ClearCommandChannelCompleted
        {
            add { ay += value; }
            remove { ay -= value; }
        }
        /// <summary>
        /// Called when <see cref="ClearCommandChannelCompleted"/> event fires.
        /// </summary>
        protected virtual void OnClearCommandChannelCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The handler is read into a local once before the null test. If another thread
            // removed the last subscriber between the test and the call, reading it twice could
            // fail with a null reference.
            AsyncCompletedEventHandler clearCommandChannelCompleted =
                ay;
            if (clearCommandChannelCompleted != null)
            {
                // Subscribers run synchronously on whichever thread finishes the operation. An
                // exception thrown by a handler propagates out of this method to the code that
                // raised the completion.
                clearCommandChannelCompleted(sender, e);
            }
        }
        /// <summary>
        /// Begins asynchronous sending of CCC command to the remote FTP server.
        /// CCC command clears protection of the command channel.
        /// See <see cref="ClearCommandChannelCompleted"/> for information about "completed" handler.
        /// </summary>
        /// <param name="userState">User state object.</param>
        public Task ClearCommandChannelAsync(object userState = null)
        {
            return ClearCommandChannelAsync(OnClearCommandChannelCompleted, userState);
        }


        /// <summary>
        /// Occurs after the connection between <see cref="Ftp"/> and the remote 
        /// server is established using the 
        /// <see cref="ConnectAsync(string,int,ComponentPro.Net.SslSecurityMode,object)"/> 
        /// method (asynchronous version of <see cref="Connect"/>).
        /// </summary>
        public event AsyncCompletedEventHandler ConnectCompleted
        {
            add { az += value; }
            remove { az -= value; }
        }
        /// <summary>
        /// Called when <see cref="ConnectCompleted"/> event fires.
        /// </summary>
        protected virtual void OnConnectCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The handler is taken into a local once, so a concurrent unsubscribe cannot turn it
            // null between the check and the call.
            AsyncCompletedEventHandler connectCompleted = az;
            if (connectCompleted != null)
            {
                connectCompleted(sender, e);
            }
        }
        /// <summary>
        /// Connects to an FTP server using specified server name and port number.
        /// </summary>
        /// <param name="serverName">Name or an IP address of the FTP server.</param>
        /// <param name="serverPort">Port on the FTP server.</param>
        /// <param name="callback"><see cref="AsyncCompletedEventHandler"/> completion callback.</param>
        /// <param name="userState">Custom user object.</param>
        /// <exception cref="ArgumentException"><paramref name="serverName"/> is <see langword="null"/> or an empty string.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="serverPort"/> is outside the range of valid port values.</exception>
        /// <exception cref="SocketException">An error occurred while attempting to access the socket.</exception>
        /// <exception cref="OutOfMemoryException"><para> There is insufficient memory available.</para></exception>
        /// <exception cref="FtpException">A generic FTP error.</exception>
        public Task ConnectAsync(string serverName, int serverPort, AsyncCompletedEventHandler callback, object userState = null)
        {
            // When only a callback is supplied, the connection uses SslSecurityMode.Clear. Callers
            // who need a secured link must use an overload that takes a security mode. Here the
            // caller's callback replaces OnConnectCompleted, so ConnectCompleted subscribers are
            // not notified for this call.
            return ConnectAsync(serverName, serverPort, SslSecurityMode.Clear, callback, userState);
        }
        /// <summary>
        /// Begins asynchronous connection to an FTP server using specified server name and port number.
        /// See <see cref="ConnectCompleted"/> for information about "completed" handler.
        /// </summary>
        /// <param name="serverName">Name or an IP address of the FTP server.</param>
        /// <param name="serverPort">Port on the FTP server.</param>
        /// <param name="userState">Custom user object.</param>
        /// <exception cref="ArgumentException"><paramref name="serverName"/> is <see langword="null"/> or an empty string.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="serverPort"/> is outside the range of valid port values.</exception>
        /// <exception cref="SocketException">An error occurred while attempting to access the socket.</exception>
        /// <exception cref="OutOfMemoryException"><para> There is insufficient memory available.</para></exception>
        /// <exception cref="FtpException">A generic FTP error.</exception>
        public Task ConnectAsync(string serverName, int serverPort, object userState = null)
        {
            // This routes completion through OnConnectCompleted so that ConnectCompleted
            // subscribers receive it. Security is left to the callback overload, which fixes it at
            // SslSecurityMode.Clear.
            return ConnectAsync(serverName, serverPort, OnConnectCompleted, userState);
        }
        /// <summary>
        /// Begins asynchronous connection to an FTP server using specified server name and port number.
        /// See <see cref="ConnectCompleted"/> for information about "completed" handler.
        /// </summary>
        /// <param name="serverName">Name or an IP address of the FTP server.</param>
        /// <param name="serverPort">Port on the FTP server.</param>
        /// <param name="security">Specifies SSL security mode applicable to new connections; 
        /// this setting will only have effect after the first and subsequent connections are established.</param>
        /// <param name="userState">Custom user object.</param>
        /// <exception cref="ArgumentException"><paramref name="serverName"/> is <see langword="null"/> or an empty string.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="serverPort"/> is outside the range of valid port values.</exception>
        /// <exception cref="SocketException">An error occurred while attempting to access the socket.</exception>
        /// <exception cref="OutOfMemoryException"><para> There is insufficient memory available.</para></exception>
        /// <exception cref="FtpException">A generic FTP error.</exception>
        public Task ConnectAsync(string serverName, int serverPort, SslSecurityMode security, object userState = null)
        {
            // This passes the caller's security mode through unchanged and still reports
            // completion through the ConnectCompleted event.
            return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, userState);
        }


        /// <summary>
        /// Occurs when <see cref="DisconnectAsync(object)"/> method completes.
        /// </summary>
        public event AsyncCompletedEventHandler DisconnectCompleted
        {
            add { cf += value; }
            remove { cf -= value; }
        }
        /// <summary>
        /// Called when <see cref="DisconnectCompleted"/> event fires.
        /// </summary>
        protected virtual void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The single read into a local keeps the null check and the call consistent under
            // concurrent unsubscription.
            AsyncCompletedEventHandler disconnectCompleted = cf;
            if (disconnectCompleted != null)
            {
                disconnectCompleted(sender, e);
            }
        }
        /// <summary>
        /// Begins asynchronous sending of QUIT command to the FTP server and closing the control connection.
        /// See <see cref="DisconnectCompleted"/> for information about "completed" handler.
        /// </summary>
        /// <param name="userState">Custom user object.</param>
        public Task DisconnectAsync(object userState = null)
        {
            // Completion is reported through OnDisconnectCompleted. Any exception raised by a
            // subscriber surfaces from that call, not from this method.
            return DisconnectAsync(OnDisconnectCompleted, userState);
        }


        /// <summary>
        /// Occurs when <see cref="FlushAsync(int,object)"/> method completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FtpResponse> FlushCompleted
        {
            add { cg += value; }
            remove { cg -= value; }
        }
        /// <summary>
        /// Called when <see cref="FlushCompleted"/> event fires.
        /// </summary>
        protected virtual void OnFlushCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
        {
            // The handler is read once into a local, so a subscriber removed on another thread
            // cannot cause a null call.
            ExtendedAsyncCompletedEventHandler<FtpResponse> flushCompleted = cg;
            if (flushCompleted != null)
            {
                flushCompleted(sender, e);
            }
        }
        /// <summary>
        /// Begins asynchronous reading of the control channel.
        /// See <see cref="FlushCompleted"/> for information about "completed" handler.
        /// </summary>
        /// <param name="timeout">Maximum time, in milliseconds, the <see cref="Ftp"/> component will wait for a
        /// response from the FTP server. Set to zero if you do not want to use the timeout. If the 
        /// <see cref="Ftp"/> component does not receive any replies from the remote FTP server for a period of 
        /// time greater than the time specified, it will throw an exception from the "aborted" callback. </param>
        /// <param name="userState">Custom user object.</param>
        public Task FlushAsync(int timeout, object userState = null)
        {
            // The timeout is in milliseconds, and zero disables it. The value is forwarded
            // unchanged and is not checked here, so negative values reach the overload that does
            // the work.
            return FlushAsync(timeout, OnFlushCompleted, userState);
        }


        /// <summary>
        /// Occurs when <see cref="UpgradeConnectionAsync(object)"/> method completes.
        /// </summary>
        public event AsyncCompletedEventHandler UpgradeConnectionCompleted
        {
            add { f += value; }
            remove { f -= value; }
        }
        /// <summary>
        /// Called when <see cref="UpgradeConnectionCompleted"/> event fires.
        /// </summary>
        protected virtual void OnUpgradeConnectionCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The local copy keeps the null test and the invocation on the same delegate instance.
            AsyncCompletedEventHandler upgradeConnectionCompleted = f;
            if (upgradeConnectionCompleted != null)
            {
                upgradeConnectionCompleted(sender, e);
            }
        }
        /// <summary>
        /// Begins asynchronously upgrading regular connection to SSL.
        /// </summary>
        /// <param name="userState">Custom user object.</param>
        public Task UpgradeConnectionAsync(object userState = null)
        {
            // Completion is raised through the virtual OnUpgradeConnectionCompleted hook, so
            // overriding that hook changes how every caller of this overload is notified.
            return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, userState);
        }


        /// <summary>
        /// Occurs when <see cref="GetSystemNameAsync(object)"/> method completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<string> GetSystemNameCompleted
        {
            add { ch += value; }
            remove { ch -= value; }
        }
        /// <summary>
        /// Called when <see cref="GetSystemNameCompleted"/> event fires.
        /// </summary>
        protected virtual void OnGetSystemNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            // The handler is read into a local once so that a concurrent remove cannot make the
            // call fail after the null test passed.
            ExtendedAsyncCompletedEventHandler<string> getSystemNameCompleted =
                ch;
            if (getSystemNameCompleted != null)
            {
                getSystemNameCompleted(sender, e);
            }
        }
        /// <summary>
        /// Begins asynchronous sending of SYST command to the remote FTP server and returning the system type/name
        /// string returned by the server. If the command is sent successfully but the remote server does not return a
        /// system name, the method returns <see langword="null"/>.
        /// See <see cref="GetSystemNameCompleted"/> for information about "completed" handler.
        /// </summary>
        /// <param name="userState">Custom user object.</param>
        public Task<string> GetSystemNameAsync(object userState = null)
        {
            // The returned task carries the system name. As documented, it may be null when the
            // server accepts SYST but names no system, so callers must allow for a null result.
            return GetSystemNameAsync(OnGetSystemNameCompleted, userState);
        }


        /// <summary>
        /// Occurs when Ftp component completes asynchronous uploading of local file using <see cref="UploadUniqueFileAsync(string,object)"/>.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<string> UploadUniqueFileCompleted
        {
            add { ci += value; }
            remove { ci -= value; }
        }
        /// <summary>
        /// Called when <see cref="UploadUniqueFileCompleted"/> event fires.
        /// </summary>
        protected virtual void OnUploadUniqueFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            // The local copy guards against a subscriber being removed on another thread between
            // the check and the call.
            ExtendedAsyncCompletedEventHandler<string> uploadUniqueFileCompleted = ci;
            if (uploadUniqueFileCompleted != null)
            {
                uploadUniqueFileCompleted(sender, e);
            }
        }
        /// <summary>
        /// Begins asynchronous uploading from a local file using <see cref="UploadUniqueFileCompleted"/> event.
        /// </summary>
        /// <param name="sourceStream">A source <see cref="System.IO.Stream"/> object whose content will be uploaded to 
        /// the FTP server.</param>
        /// <param name="userState">Custom user object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="sourceStream"/> is <see langword="null"/>.</exception>
        /// <exception cref="FtpCommandException">The FTP server rejected the file name or returned invalid/unexpected response.</exception>
        /// <exception cref="ArgumentException"><paramref name="sourceStream"/> is unreadable, or the provided file path
        /// does not exist or is not accessible.</exception>
        /// <exception cref="IOException">Local error occurred opening local file, e.g. file is locked by another process.</exception>
        /// <exception cref="SocketException">Error transmitting data over the socket.</exception>
        /// <exception cref="FtpException">A generic FTP error.</exception>
        public Task<string> UploadUniqueFileAsync(Stream sourceStream, object userState = null)
        {
            // A null stream is documented to raise ArgumentNullException. This overload adds no
            // check of its own and relies on the overload it calls.
            return UploadUniqueFileAsync(sourceStream, OnUploadUniqueFileCompleted, userState);
        }
        /// <summary>
        /// Begins asynchronous uploading from a local file using <see cref="UploadUniqueFileCompleted"/> event.
        /// </summary>
        /// <param name="localPath">Path to the local file to upload.</param>
        /// <param name="userState">Custom user object.</param>
        /// <exception cref="ArgumentNullException"><paramref name="localPath"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="localPath"/> is an empty string(""), contains only
        /// blanks, contains one or more invalid characters as defined by 
        /// <see cref="PathHelper.GetInvalidPathChars()">PathHelper.GetInvalidPathChars</see>. -or- <paramref name="localPath"/> refers
        /// to a non-file device, such as "con:", "com1:", "lpt1:", etc. in an NTFS environment. </exception>
        /// <exception cref="NotSupportedException">
        ///    <para>Local file path contains a colon (":") that is not part of a
        ///    volume identifier (e.g. "c:\"). </para>
        ///    <para><paramref name="localPath"/> refers to a non-file device, such as "con:", "com1:", "lpt1:", etc.
        ///    in a non-NTFS environment.</para>
        ///    </exception>
        /// <exception cref="PathTooLongException">The specified path, file name, or both exceed the system-defined maximum
        /// length. For example, for on-machine computers platforms paths must be less than 248 characters, and file names must
        /// be less than 260 characters.</exception>
        /// <exception cref="DirectoryNotFoundException">The path <paramref name="localPath"/> is invalid, for example, it is 
        /// on an unmapped drive.</exception>
        /// <exception cref="FileNotFoundException"><paramref name="localPath"/> does not exist.</exception>
        /// <exception cref="IOException">Local error occurred opening local file, e.g. file is locked by another process.</exception>
        public Task<string> UploadUniqueFileAsync(string localPath, object userState = null)
        {
            // The task result is the name the server chose for the stored file, not the local
            // path. Completion is raised through OnUploadUniqueFileCompleted in both upload
            // overloads.
            return UploadUniqueFileAsync(localPath, OnUploadUniqueFileCompleted, userState);
        }


        /// <summary>
        /// Occurs when <see cref="ReadResponseAsync(object)"/> method completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<FtpResponse> ReadResponseCompleted
        {
            add { cj += value; }
            remove { cj -= value; }
        }
        /// <summary>
        /// Called when <see cref="ReadResponseCompleted"/> event fires.
        /// </summary>
        protected virtual void OnReadResponseCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
        {
            // The handler is read once into a local so that the check and the call see the same
            // delegate.
            ExtendedAsyncCompletedEventHandler<FtpResponse> readResponseCompleted = cj;
            if (readResponseCompleted != null)
            {
                readResponseCompleted(sender, e);
            }
        }
        /// <summary>
        /// Begins asynchronous read from the control channel.
        /// See <see cref="ReadResponseCompleted"/> for information about "completed" handler.
        /// </summary>
        /// <param name="userState">Custom user object.</param>
        public Task<FtpResponse> ReadResponseAsync(object userState = null)
        {
            // Completion goes through OnReadResponseCompleted. Subscribers to
            // ReadResponseCompleted therefore see the response only when this overload is used,
            // not when a caller passes its own callback.
            return ReadResponseAsync(OnReadResponseCompleted, userState);
        }


        /// <summary>
        /// Occurs when <see cref="SendCommandAsync(string,object)"/> method completes.
        /// </summary>
        public event AsyncCompletedEventHandler SendCommandCompleted
        {
            add { g += value; }
            remove { g -= value; }
        }
        /// <summary>
        /// Called when <see cref="SendCommandCompleted"/> event fires.
        /// </summary>
        protected virtual void OnSendCommandCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The local copy prevents a null call if the last subscriber is removed concurrently.
            AsyncCompletedEventHandler sendCommandCompleted = g;
            if (sendCommandCompleted != null)
            {
                sendCommandCompleted(sender, e);
            }
        }
        /// <summary>
        /// Begins asynchronous sending of an FTP command to the remote server.
        /// See <see cref="SendCommandCompleted"/> for information about "completed" handler.
        /// </summary>
        /// <param name="command">The command to send.</param>
        /// <param name="userState">Custom user object.</param>
        public Task SendCommandAsync(string command, object userState = null)
        {
            // The command text is forwarded unchanged. No reply is returned here, so callers who
            // need the server's answer follow up with ReadResponseAsync.
            return SendCommandAsync(command, OnSendCommandCompleted, userState);
        }


        /// <summary>
        /// Occurs when <see cref="ReinitializeAsync(object)"/> method completes.
        /// </summary>
        public event AsyncCompletedEventHandler ReinitializeCompleted
        {
            add { h += value; }
            remove { h -= value; }
        }
        /// <summary>
        /// Called when <see cref="ReinitializeCompleted"/> event fires.
        /// </summary>
        protected virtual void OnReinitializeCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The handler is read once into a local, keeping the null check valid for the call
            // that follows it.
            AsyncCompletedEventHandler reinitializeCompleted = h;
            if (reinitializeCompleted != null)
            {
                reinitializeCompleted(sender, e);
            }
        }
        /// <summary>
        /// Begins asynchronous sending of REIN command to the remote FTP server.
        /// See <see cref="ReinitializeCompleted"/> for information about "completed" handler.
        /// </summary>
        /// <param name="userState">Custom user object.</param>
        public Task ReinitializeAsync(object userState = null)
        {
            // Completion is reported through OnReinitializeCompleted, so ReinitializeCompleted
            // subscribers see the result of this overload.
            return ReinitializeAsync(OnReinitializeCompleted, userState);
        }


        /// <summary>
        /// Occurs when <see cref="SiteAsync(string,object)"/> method completes.
        /// </summary>
        public event ExtendedAsyncCompletedEventHandler<string> SiteCompleted
        {
            add { ck += value; }
            remove { ck -= value; }
        }
        /// <summary>
        /// Called when <see cref="SiteCompleted"/> event fires.
        /// </summary>
        protected virtual void OnSiteCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            // The single local read keeps a concurrent unsubscribe from producing a null
            // invocation.
            ExtendedAsyncCompletedEventHandler<string> siteCompleted = ck;
            if (siteCompleted != null)
            {
                siteCompleted(sender, e);
            }
        }
        /// <summary>
        /// Begins asynchronous sending of SITE command. SITE command is used by FTP servers to offer site-specific
        /// services, such as changing the file attributes or users. Different FTP servers require different
        /// arguments.
        /// See <see cref="SiteCompleted"/> for information about "completed" handler.
        /// </summary>
        /// <param name="command">SITE command arguments, exclusive of "SITE".</param>
        /// <param name="userState">Custom user object.</param>
        public Task<string> SiteAsync(string command, object userState = null)
        {
            // The argument excludes the word SITE itself and is passed on without being checked.
            // The task result is the server's reply text.
            return SiteAsync(command, OnSiteCompleted, userState);
        }


        /// <summary>
        /// Occurs when asynchronous version of <see cref="RemoteCopy"/> method completes.
        /// </summary>
        public event AsyncCompletedEventHandler RemoteCopyCompleted
        {
            add { i += value; }
            remove { i -= value; }
        }
        /// <summary>
        /// Called when <see cref="RemoteCopyCompleted"/> event fires.
        /// </summary>
        protected virtual void OnRemoteCopyCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The local copy of the handler guards the call against concurrent removal of
            // subscribers.
            AsyncCompletedEventHandler remoteCopyCompleted = i;
            if (remoteCopyCompleted != null)
            {
                remoteCopyCompleted(sender, e);
            }
        }
        /// <summary>
        /// Asynchronous version of <see cref="RemoteCopy(ComponentPro.Net.Ftp,string,string)"/>. See
        /// <see cref="RemoteCopyCompleted"/> for information about "completed" handler.
        /// </summary>
        /// <param name="destinationFtpServer"> FTP server object connected to the destination FTP server.</param>
        /// <param name="sourcePath">Source file path.</param>
        /// <param name="destinationPath">Destination file path.</param>
        /// <param name="userState">Custom user object.</param>
        public Task RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath, object userState = null)
        {
            // Completion is raised only on this Ftp instance's RemoteCopyCompleted. Handlers
            // attached to destinationFtpServer are not invoked by this wrapper.
            return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath, OnRemoteCopyCompleted, userState);
        }


        /// <summary>
        /// Occurs after the each control channel response is received.
        /// </summary>
        public event EventHandler<CommandResponseEventArgs> CommandResponse
        {
            add { cl += value; }
            remove { cl -= value; }
        }


        /// <summary>
        /// Occurs when the remote file system state is changed.
        /// </summary>
        public event EventHandler<RemoteFileSystemStateChangedEventArgs> StateChanged
        {
            add { cm += value; }
            remove { cm -= value; }
        }


        /// <summary>
        /// Occurs when a list item is received from the FTP server.
        /// </summary>
        public event EventHandler<FtpListItemReceivedEventArgs> ListItemReceived
        {
            add { cn += value; }
            remove { cn -= value; }
        }

        /// <summary>
        /// Occurs when the FTP Component receives the SSL certificate from the remote FTP server.
        /// </summary>
        public event EventHandler<CertificateReceivedEventArgs> CertificateReceived
        {
            add { co += value; }
            remove { co -= value; }
        }


        /// <summary>
        /// Occurs when the remote FTP server requests a client certificate.
        /// </summary>
        public event EventHandler<CertificateRequiredEventArgs> CertificateRequired
        {
            add { cp += value; }
            remove { cp -= value; }
        }


        #endregion
    }
}
