using System;
using System.ComponentModel;
using System.Linq;
using ComponentPro.IO;
using System.Threading.Tasks;
using ComponentPro;

namespace ComponentPro.Net
{
    public partial class Ftp
    {
        #region ClearCommandChannelAsync

        /// <summary>
        /// Occurs when an asynchronous ClearCommandChannelAsync operation completes.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous ClearCommandChannelAsync operation completes.")]
        public event System.ComponentModel.AsyncCompletedEventHandler ClearCommandChannelCompleted;

        /// <summary>
        /// These attributes hide the raiser from the designer, the property grid and IntelliSense.
        /// It stays callable and overridable from derived classes because it is protected virtual.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        //<summary>
        //Raises the <see cref="ClearCommandChannelCompleted"/> event.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">An <see cref="System.ComponentModel.AsyncCompletedEventArgs"/>object that contains the event data.</param>
        protected virtual void OnClearCommandChannelCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // With no subscribers the raise is a no-op. The sender is passed on unchanged rather
            // than replaced with this, so whoever invokes the callback decides what subscribers
            // see as the source.
            if (ClearCommandChannelCompleted != null)
            {
                ClearCommandChannelCompleted(sender, e);
            }
        }

        /// <summary>
        /// Asynchronously clears contents of the command channel.
        /// </summary>
        /// <param name="userState">A user-defined object.</param>
        public Task ClearCommandChannelAsync(object userState = null)
        {
            // The callback-less overload routes completion through OnClearCommandChannelCompleted.
            // Subscribing to ClearCommandChannelCompleted is the only way to observe completion
            // here besides awaiting the returned Task. userState defaults to null and is passed
            // through untouched, so it can tell concurrent calls apart in the event arguments.
            return ClearCommandChannelAsync(new System.ComponentModel.AsyncCompletedEventHandler(OnClearCommandChannelCompleted), userState);
        }

        #endregion

        #region ConnectAsync

        /// <summary>
        /// Occurs when an asynchronous ConnectAsync operation completes.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous ConnectAsync operation completes.")]
        public event System.ComponentModel.AsyncCompletedEventHandler ConnectCompleted;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        //<summary>
        //Raises the <see cref="ConnectCompleted"/> event.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">An <see cref="System.ComponentModel.AsyncCompletedEventArgs"/>object that contains the event data.</param>
        protected virtual void OnConnectCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (ConnectCompleted != null)
            {
                ConnectCompleted(sender, e);
            }
        }
        /// <summary>
        /// Connects to the FTP server asynchronously without using any encryption.
        /// </summary>
        /// <param name="serverName">The server name.</param>
        /// <param name="serverPort">The server port.</param>
        /// <param name="callback">A delegate to be invoked when the operation
        /// is completed.</param>
        /// <param name="userState">A user-defined object.</param>
        public Task ConnectAsync(String serverName, int serverPort, System.ComponentModel.AsyncCompletedEventHandler callback, object userState = null)
        {
            // Plain connection is the SslSecurityMode.None case of the security-mode overload, so
            // a connect with or without encryption goes through the same path.
            return ConnectAsync(serverName, serverPort, SslSecurityMode.None, callback, userState);
        }

        /// <summary>
        /// Connects to the FTP server asynchronously without using any encryption. When the operation completes,
        /// <see cref="ConnectCompleted"/> event is raised.
        /// </summary>
        /// <param name="serverName">The server name.</param>
        /// <param name="serverPort">The server port.</param>
        /// <param name="userState">A user-defined object.</param>     
        public Task ConnectAsync(String serverName, int serverPort, object userState = null)
        {
            // Passing OnConnectCompleted as the callback is what raises ConnectCompleted. This
            // overload only chooses that handler and leaves the security choice to the overload
            // above, which fixes it to SslSecurityMode.None.
            return ConnectAsync(serverName, serverPort, new System.ComponentModel.AsyncCompletedEventHandler(OnConnectCompleted), userState);
        }

        /// <summary>
        /// Connects to the FTP server asynchronously. When the operation completes,
        /// <see cref="ConnectCompleted"/> event is raised.
        /// </summary>
        /// <param name="serverName">The server name.</param>
        /// <param name="serverPort">The server port.</param>
        /// <param name="security">Security mode to use.</param>
        /// <param name="userState">A user-defined object.</param>   
        public Task ConnectAsync(String serverName, int serverPort, SslSecurityMode security, object userState = null)
        {
            // Both callback-less ConnectAsync overloads hand OnConnectCompleted to the callback
            // overloads. ConnectCompleted therefore fires for plain and secured connects alike,
            // and a subclass overriding OnConnectCompleted sees both.
            return ConnectAsync(serverName, serverPort, security, new System.ComponentModel.AsyncCompletedEventHandler(OnConnectCompleted), userState);
        }
        #endregion

        #region DisconnectAsync

        /// <summary>
        /// Occurs when an asynchronous DisconnectAsync operation completes.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous DisconnectAsync operation completes.")]
        public event System.ComponentModel.AsyncCompletedEventHandler DisconnectCompleted;

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        //<summary>
        //Raises the <see cref="DisconnectCompleted"/> event.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">An <see cref="System.ComponentModel.AsyncCompletedEventArgs"/>object that contains the event data.</param>
        protected virtual void OnDisconnectCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (DisconnectCompleted != null)
            {
                // Handlers run on whatever thread invokes the completion callback. Nothing here
                // marshals to a UI thread.
                DisconnectCompleted(sender, e);
            }
        }

        /// <summary>
        /// Disconnects from the FTP server asynchronously.
        /// </summary>
        /// <param name="userState">A user-defined object.</param>
        public Task DisconnectAsync(object userState = null)
        {
            // DisconnectCompleted is raised through OnDisconnectCompleted once the disconnect
            // operation completes. userState is forwarded so the handler can match the call.
            return DisconnectAsync(new System.ComponentModel.AsyncCompletedEventHandler(OnDisconnectCompleted), userState);
        }

        #endregion

        #region FlushAsync

        /// <summary>
        /// Occurs when an asynchronous FlushAsync operation completes.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Description("Occurs when an asynchronous FlushAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<FtpResponse> FlushCompleted;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        //<summary>
        //Raises the <see cref="FlushCompleted"/>.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">A <see cref="ExtendedAsyncCompletedEventArgs&lt;FtpResponse&gt;"/> object that contains the event data.</param>
        protected virtual void OnFlushCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
        {
            // Subscribers get the same event-argument object that was passed in, including any
            // result or error it carries. Nothing is added or checked here.
            if (FlushCompleted != null)
            {
                FlushCompleted(sender, e);
            }
        }
        /// <summary>
        /// Asynchronously waits until an expected response is fetched from the command channel.
        /// </summary>
        /// <param name="timeout">The default timeout in milliseconds.</param>
        /// <param name="userState">A user-defined object.</param>
        public Task FlushAsync(int timeout, object userState = null)
        {
            // timeout is in milliseconds and is forwarded as given. The FtpResponse that ends the
            // wait reaches subscribers through ExtendedAsyncCompletedEventArgs<FtpResponse>.
            return FlushAsync(timeout, new ExtendedAsyncCompletedEventHandler<FtpResponse>(OnFlushCompleted), userState);
        }

        #endregion

        #region UpgradeConnectionAsync

        /// <summary>
        /// Occurs when an asynchronous UpgradeConnectionAsync operation completes.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous UpgradeConnectionAsync operation completes.")]
        public event System.ComponentModel.AsyncCompletedEventHandler UpgradeConnectionCompleted;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        //<summary>
        //Raises the <see cref="UpgradeConnectionCompleted"/> event.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">An <see cref="System.ComponentModel.AsyncCompletedEventArgs"/>object that contains the event data.</param>
        protected virtual void OnUpgradeConnectionCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // As with the other raisers, a missing subscriber simply means no notification.
            if (UpgradeConnectionCompleted != null)
            {
                UpgradeConnectionCompleted(sender, e);
            }
        }
        /// <summary>
        /// Upgrades the channel connection asynchronously from the plain text to
        /// an encrypted channel.
        /// </summary>
        /// <param name="userState">A user-defined object.</param>
        public Task UpgradeConnectionAsync(object userState = null)
        {
            // Completion of the upgrade to an encrypted channel is reported through
            // UpgradeConnectionCompleted. That event is raised by OnUpgradeConnectionCompleted, so
            // an override that skips the base call silences it.
            return UpgradeConnectionAsync(new System.ComponentModel.AsyncCompletedEventHandler(OnUpgradeConnectionCompleted), userState);
        }

        #endregion

        #region GetSystemNameAsync

        /// <summary>
        /// Occurs when an asynchronous GetSystemNameAsync operation completes.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous GetSystemNameAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<String> GetSystemNameCompleted;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        //<summary>
        //Raises the <see cref="GetSystemNameCompleted"/> event.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">A <see cref="ExtendedAsyncCompletedEventArgs&lt;String&gt;"/> object that contains the event data.</param>
        protected virtual void OnGetSystemNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<String> e)
        {
            if (GetSystemNameCompleted != null)
            {
                GetSystemNameCompleted(sender, e);
            }
        }
        /// <summary>
        /// Retrieves OS type that the Ftp server runs on asynchronously.
        /// </summary>
        /// <param name="userState">A user-defined object.</param>
        public Task<String> GetSystemNameAsync(object userState = null)
        {
            // The returned Task<String> and the GetSystemNameCompleted event arguments are two
            // views of the same operation's result.
            return GetSystemNameAsync(new ExtendedAsyncCompletedEventHandler<String>(OnGetSystemNameCompleted), userState);
        }

        #endregion

        #region UploadUniqueFileAsync

        /// <summary>
        /// Occurs when an asynchronous UploadUniqueFileAsync operation completes.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous UploadUniqueFileAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<String> UploadUniqueFileCompleted;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        //<summary>
        //Raises the <see cref="UploadUniqueFileCompleted"/> event.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">A <see cref="ExtendedAsyncCompletedEventArgs&lt;String&gt;"/> object that contains the event data.</param>
        protected virtual void OnUploadUniqueFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<String> e)
        {
            if (UploadUniqueFileCompleted != null)
            {
                // The unique name result, if any, is carried in e. The raiser does not read or
                // alter it.
                UploadUniqueFileCompleted(sender, e);
            }
        }
        /// <summary>
        /// Asynchronously Stores the file under a unique name on the remote Ftp server.
        /// </summary>
        /// <param name="sourceStream">The source stream.</param>
        /// <param name="userState">A user-defined object.</param>
        public Task<string> UploadUniqueFileAsync(System.IO.Stream sourceStream, object userState = null)
        {
            // The stream overload and the path overload below share UploadUniqueFileCompleted. A
            // subscriber cannot tell from the event which overload started the upload unless
            // userState is used to mark it.
            return UploadUniqueFileAsync(sourceStream, new ExtendedAsyncCompletedEventHandler<String>(OnUploadUniqueFileCompleted), userState);
        }

        /// <summary>
        /// Asynchronously Stores the file under a unique name on the remote Ftp server.
        /// </summary>
        /// <param name="localPath">The local path.</param>
        /// <param name="userState">A user-defined object.</param>
        public Task<string> UploadUniqueFileAsync(string localPath, object userState = null)
        {
            // Same completion route as the stream overload. The unique remote name comes back as
            // the string result of the Task and in the event arguments.
            return UploadUniqueFileAsync(localPath, new ExtendedAsyncCompletedEventHandler<String>(OnUploadUniqueFileCompleted), userState);
        }

        #endregion

        #region ReadResponseAsync

        /// <summary>
        /// Occurs when an asynchronous ReadResponseAsync operation completes.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous ReadResponseAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<FtpResponse> ReadResponseCompleted;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        //<summary>
        //Raises the <see cref="ReadResponseCompleted"/> event.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">A <see cref="ExtendedAsyncCompletedEventArgs&lt;FtpResponse&gt;"/> object that contains the event data.</param>
        protected virtual void OnReadResponseCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
        {
            if (ReadResponseCompleted != null)
            {
                ReadResponseCompleted(sender, e);
            }
        }
        /// <summary>
        /// Asynchronously reads the command channel for the response from the FTP server.
        /// </summary>
        public Task<FtpResponse> ReadResponseAsync(object userState = null)
        {
            // ReadResponseCompleted and FlushCompleted use the same argument type,
            // ExtendedAsyncCompletedEventArgs<FtpResponse>, but are separate events. A handler on
            // one is not called for the other.
            return ReadResponseAsync(new ExtendedAsyncCompletedEventHandler<FtpResponse>(OnReadResponseCompleted), userState);
        }

        #endregion

        #region SendCommandAsync

        /// <summary>
        /// Occurs when an asynchronous SendCommandAsync operation completes.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous SendCommandAsync operation completes.")]
        public event System.ComponentModel.AsyncCompletedEventHandler SendCommandCompleted;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        //<summary>
        //Raises the <see cref="SendCommandCompleted"/> event.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">An <see cref="System.ComponentModel.AsyncCompletedEventArgs"/>object that contains the event data.</param>
        protected virtual void OnSendCommandCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (SendCommandCompleted != null)
            {
                SendCommandCompleted(sender, e);
            }
        }

        /// <summary>
        /// Sends a specified command to FTP server asynchronously. When the operation completes, <see cref="SendCommandCompleted"/> event is raised.
        /// </summary>
        /// <param name="userState">A user-defined object.</param>
        public Task SendCommandAsync(String command, object userState = null)
        {
            // The command string is forwarded as given. This method completes with no result
            // value, so any server reply has to be read separately, for example through
            // ReadResponseAsync.
            return SendCommandAsync(command, new System.ComponentModel.AsyncCompletedEventHandler(OnSendCommandCompleted), userState);
        }

        #endregion

        #region ReinitializeAsync

        /// <summary>
        /// Occurs when an asynchronous ReinitializeAsync operation completes.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous ReinitializeAsync operation completes.")]
        public event System.ComponentModel.AsyncCompletedEventHandler ReinitializeCompleted;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        //<summary>
        //Raises the <see cref="ReinitializeCompleted"/> event.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">An <see cref="System.ComponentModel.AsyncCompletedEventArgs"/>object that contains the event data.</param>
        protected virtual void OnReinitializeCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            if (ReinitializeCompleted != null)
            {
                ReinitializeCompleted(sender, e);
            }
        }
        /// <summary>
        /// Sends the REIN command to FTP server asynchronously.
        /// </summary>
        /// <param name="userState">A user-defined object.</param>
        public Task ReinitializeAsync(object userState = null)
        {
            // Completion is reported through ReinitializeCompleted, raised by the protected
            // virtual OnReinitializeCompleted.
            return ReinitializeAsync(new System.ComponentModel.AsyncCompletedEventHandler(OnReinitializeCompleted), userState);
        }

        #endregion

        #region SiteAsync

        /// <summary>
        /// Occurs when an asynchronous SiteAsync operation completes.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous SiteAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<String> SiteCompleted;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        //<summary>
        //Raises the <see cref="SiteCompleted"/> event.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">A <see cref="ExtendedAsyncCompletedEventArgs&lt;String&gt;"/> object that contains the event data.</param>
        protected virtual void OnSiteCompleted(object sender, ExtendedAsyncCompletedEventArgs<String> e)
        {
            // The SITE reply text travels in e to every subscriber in the order they subscribed,
            // as with any multicast delegate.
            if (SiteCompleted != null)
            {
                SiteCompleted(sender, e);
            }
        }
        /// <summary>
        /// Sends the SITE command to the FTP server asynchronously.
        /// </summary>
        /// <param name="command">The SITE command.</param>
        /// <param name="userState">A user-defined object.</param>
        public Task<String> SiteAsync(String command, object userState = null)
        {
            // Unlike SendCommandAsync, this completes with a String result, which reaches
            // subscribers through ExtendedAsyncCompletedEventArgs<String>.
            return SiteAsync(command, new ExtendedAsyncCompletedEventHandler<String>(OnSiteCompleted), userState);
        }

        #endregion

        #region RemoteCopyAsync

        /// <summary>
        /// Occurs when an asynchronous RemoteCopyAsync operation completes.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Description("Occurs when an asynchronous RemoteCopyAsync operation completes.")]
        public event System.ComponentModel.AsyncCompletedEventHandler RemoteCopyCompleted;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        //<summary>
        //Raises the <see cref="RemoteCopyCompleted"/> event.
        //</summary>
        //<param name="sender">The event sender.</param>
        //<param name="e">An <see cref="System.ComponentModel.AsyncCompletedEventArgs"/>object that contains the event data.</param>
        protected virtual void OnRemoteCopyCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // A handler that throws stops later subscribers from running, since multicast
            // invocation stops at the first exception.
            if (RemoteCopyCompleted != null)
            {
                RemoteCopyCompleted(sender, e);
            }
        }
        /// <summary>
        /// Copies a file from one remote FTP server to another without transferring any data
        /// asynchronously.
        /// </summary>
        /// <param name="destinationFtpServer">The destination ftp server.</param>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="destinationPath">The destination path.</param>
        /// <param name="userState">A user-defined object.</param>
        public Task RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath, object userState = null)
        {
            // destinationFtpServer is a second Ftp instance. RemoteCopyCompleted is raised on this
            // instance, the one the call was made on, not on the destination.
            return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath, new System.ComponentModel.AsyncCompletedEventHandler(OnRemoteCopyCompleted), userState);
        }

        #endregion

    }
}
