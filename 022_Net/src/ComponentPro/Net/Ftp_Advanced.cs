using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using ComponentPro.Security;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Net.Protocol;

namespace ComponentPro.Net
{
   public partial class Ftp
   {
      #region AppendFileAsync

      /// <summary>
      /// Asynchronously appends the content of a specific local file to the end of the remote file using active or passive mode.
      /// An active data connection means that the server establishes the data connection back to the client
      /// on a port specified by the client. A passive data connection is one in which the server picks a port
      /// and the client establishes the data connection.</summary>
      /// <param name="localPath">The path of the local file to be appended to the remote file.</param>
      /// <param name="remotePath">The path of  the remote file to which the local file will be appended.</param>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>When the operation completes successfully, the Task.Result property will return a long value that shows the number of bytes transferred.
      /// If the operation fails, accessing the Task.Result property will raise the exception that caused the failure.
      /// <para>When the operation completes, AppendFileCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</para>
      /// <b>FTP Commands:</b>
      /// This operation will use the following FTP commands: PORT <b>(active mode)</b> | EPRT  <b>(active mode)</b> | PASV <b>(passive mode)</b> | EPSV  <b>(passive mode)</b> | APPE</remarks>
      public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath, string remotePath, long localOffset, long length, object userState = null)
      {
         // Offset and length are passed on unchanged to the overload that takes a callback.
         // Passing the relay method here is what raises AppendFileCompleted. Its Task.Result
         // reports the bytes sent.
         return AppendFileAsync(localPath, remotePath, localOffset, length, OnAppendFileCompleted, userState);
      }

      #endregion

      #region AuthenticateAsync

      /// <summary>
      /// Occurs when an asynchronous AuthenticateAsync operation completes.
      /// </summary>
      /// <remarks>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an AuthenticateCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</remarks>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous AuthenticateAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public event AsyncCompletedEventHandler AuthenticateCompleted;

      /// <summary>
      /// Relays the AuthenticateCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
      {
         // Copy the event's delegate to a local before testing it. If another thread removes the
         // last handler between the null test and the call, the local copy still holds the old
         // handlers, so the call cannot fail with a null reference.
         AsyncCompletedEventHandler handler = AuthenticateCompleted;
         // With no subscribers the event is null and the relay does nothing, so the operation
         // still completes through its task alone.
         if (handler != null)
         {
            // Handlers run on whatever thread invokes this relay. An exception thrown by a handler
            // propagates out of this call.
            handler(sender, e);
         }
      }

      /// <summary>
      /// Asynchronously sends the USER, PASS commands to authenticate.
      /// </summary>
      /// <param name="userName">The name of the user logging on.</param>
      /// <param name="password">The password for userName.</param>
      /// <param name="callback">An AsyncCompletedEventHandler delegate that references the method to invoke when the operation completes. This parameter is optional.</param>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>Use the userName and password parameters to specify the Login account.
      /// If you don't need to get notified when the operation completes, you can pass null to the
      /// callback parameter.
      /// <b>FTP Commands:</b>
      /// This operation will use the following FTP commands: USER | PASS</remarks>
      public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, AsyncCompletedEventHandler callback, object userState = null)
      {
         // Passing a null account selects the USER/PASS path with no ACCT step. The callback given
         // by the caller replaces the AuthenticateCompleted event, and it may be null.
         return AuthenticateAsync(userName, password, null, callback, userState);
      }

      /// <summary>
      /// Asynchronously sends the USER, PASS commands to authenticate.
      /// </summary>
      /// <param name="userName">The name of the user logging on.</param>
      /// <param name="password">The password for userName.</param>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>When the operation completes, AuthenticateCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.
      /// <b>FTP Commands:</b>
      /// This operation will use the following FTP commands: USER | PASS</remarks>
      public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, object userState = null)
      {
         // Routing completion through OnAuthenticateCompleted is what raises
         // AuthenticateCompleted. A subclass that overrides that method changes what every
         // overload without a callback reports.
         return AuthenticateAsync(userName, password, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
      }

      /// <summary>
      /// Asynchronously sends the USER, PASS, ACCT commands to authenticate.
      /// </summary>
      /// <param name="userName">The name of the user logging on.</param>
      /// <param name="password">The password for userName.</param>
      /// <param name="account">Account information that is required after a user has been identified through USER/PASS.</param>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>Use the userName and password parameters to specify the Login account.
      /// When the operation completes, AuthenticateCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.
      /// <b>FTP Commands:</b>
      /// This operation will use the following FTP commands: USER | PASS | ACCT</remarks>
      public System.Threading.Tasks.Task AuthenticateAsync(string userName, string password, string account, object userState = null)
      {
         // This overload keeps the account, so ACCT may follow USER/PASS. Completion is reported
         // through the same relay as the two-argument form.
         return AuthenticateAsync(userName, password, account, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
      }

      #endregion

      #region ClearCommandChannelAsync

      /// <summary>
      /// Occurs when an asynchronous ClearCommandChannelAsync operation completes.
      /// </summary>
      /// <remarks><para>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an ClearCommandChannelCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</para></remarks>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous ClearCommandChannelAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public event AsyncCompletedEventHandler ClearCommandChannelCompleted;

      /// <summary>
      /// Relays the ClearCommandChannelCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnClearCommandChannelCompleted(object sender, AsyncCompletedEventArgs e)
      {
         // The handler is copied to a local for the same reason as in the other relays, so a
         // concurrent unsubscribe cannot null it between test and call.
         AsyncCompletedEventHandler handler = ClearCommandChannelCompleted;
         // With no subscribers, completion is visible only through the returned task.
         if (handler != null)
         {
            handler(sender, e);
         }
      }

      /// <summary>
      /// Asynchronously sends the CCC command to clear the command channel. 
      /// <b>FTP Commands:</b>
      /// This operation will use the following FTP commands: CCC</summary>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks><para>When the operation completes, ClearCommandChannelCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</para></remarks>
      public System.Threading.Tasks.Task ClearCommandChannelAsync(object userState = null)
      {
         // Binding OnClearCommandChannelCompleted here ties the CCC call to the
         // ClearCommandChannelCompleted event.
         return ClearCommandChannelAsync(new AsyncCompletedEventHandler(OnClearCommandChannelCompleted), userState);
      }

      #endregion

      #region ConnectAsync

      /// <summary>
      /// Occurs when an asynchronous ConnectAsync operation completes.
      /// </summary>
      /// <remarks>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an ConnectCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</remarks>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous ConnectAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public event AsyncCompletedEventHandler ConnectCompleted;

      /// <summary>
      /// Relays the ConnectCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnConnectCompleted(object sender, AsyncCompletedEventArgs e)
      {
         // The handler is copied to a local so that unsubscribing from another thread cannot leave
         // a null delegate between the test and the call.
         AsyncCompletedEventHandler handler = ConnectCompleted;
         // A null event means no subscribers, and nothing is raised.
         if (handler != null)
         {
            handler(sender, e);
         }
      }

      /// <summary>
      /// Asynchronously establish an FTP session with an FTP server.
      /// </summary>
      /// <param name="serverName">The server name or IP address to which the system will connect.</param>
      /// <param name="serverPort">The server port to which the system will connect. Typically, the server port is 21 for insecure FTP and 990 for FTP/SSL.</param>
      /// <param name="callback">An AsyncCompletedEventHandler delegate that references the method to invoke when the operation completes. This parameter is optional.</param>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>
      /// <para>If you don't need to get notified when the operation completes, you can pass null to the
      /// callback parameter.</para></remarks>
      public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, AsyncCompletedEventHandler callback, object userState = null)
      {
         // SslSecurityMode.None makes this a plain connection. The port is passed through as
         // given, so the caller must pick the one that matches the mode.
         return ConnectAsync(serverName, serverPort, SslSecurityMode.None, callback, userState);
      }

      /// <summary>
      /// Asynchronously establish an FTP session with an FTP server.
      /// </summary>
      /// <param name="serverName">The server name or IP address to which the system will connect.</param>
      /// <param name="serverPort">The server port to which the system will connect. Typically, the server port is 21 for insecure FTP and 990 for FTP/SSL.</param>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>
      /// <para>When the operation completes, ConnectCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</para></remarks>
      public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, object userState = null)
      {
         // Completion is routed to OnConnectCompleted, which raises ConnectCompleted. The security
         // mode reaches SslSecurityMode.None through the callback overload.
         return ConnectAsync(serverName, serverPort, new AsyncCompletedEventHandler(OnConnectCompleted), userState);
      }

      /// <summary>
      /// Asynchronously establish an FTP session with an FTP server.
      /// </summary>
      /// <param name="serverName">The server name or IP address to which the system will connect.</param>
      /// <param name="serverPort">The server port to which the system will connect. Typically, the server port is 21 for insecure FTP and 990 for FTP/SSL.</param>
      /// <param name="security">Specifies whether to try secure FTP (SSL), and which security mode to use in a case of successful secure connection.</param>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>
      /// <para>When the operation completes, ConnectCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</para></remarks>
      public System.Threading.Tasks.Task ConnectAsync(string serverName, int serverPort, SslSecurityMode security, object userState = null)
      {
         // The security mode is forwarded unchanged. Only the completion target is added, which is
         // the ConnectCompleted relay.
         return ConnectAsync(serverName, serverPort, security, new AsyncCompletedEventHandler(OnConnectCompleted), userState);
      }

      #endregion

      #region DisconnectAsync

      /// <summary>
      /// Occurs when an asynchronous DisconnectAsync operation completes.
      /// </summary>
      /// <remarks>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an DisconnectCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</remarks>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous DisconnectAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public event AsyncCompletedEventHandler DisconnectCompleted;

      /// <summary>
      /// Relays the DisconnectCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs e)
      {
         // The handler is copied to a local so that a concurrent unsubscribe between the null test
         // and the call cannot cause a null reference.
         AsyncCompletedEventHandler handler = DisconnectCompleted;
         // With no subscribers, the disconnect result is available only from the task.
         if (handler != null)
         {
            handler(sender, e);
         }
      }

      /// <summary>
      /// Asynchronously sends the QUIT command to release the user.
      /// <b>FTP Commands:</b>
      /// This operation will use the following FTP commands: QUIT</summary>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>When the operation completes, DisconnectCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</remarks>
      public System.Threading.Tasks.Task DisconnectAsync(object userState = null)
      {
         // The method group converts to the same delegate type that the explicit constructors
         // build in the other overloads. The two forms behave alike.
         return DisconnectAsync(OnDisconnectCompleted, userState);
      }

      #endregion

      #region FlushAsync

      /// <summary>
      /// Occurs when an asynchronous FlushAsync operation completes.
      /// </summary>
      /// <remarks>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an FlushCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</remarks>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous FlushAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public event ExtendedAsyncCompletedEventHandler<FtpResponse> FlushCompleted;

      /// <summary>
      /// Relays the FlushCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnFlushCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
      {
         // The handler is copied to a local so that a concurrent unsubscribe between the null test
         // and the call cannot cause a null reference.
         ExtendedAsyncCompletedEventHandler<FtpResponse> handler = FlushCompleted;
         // The event arguments carry an FtpResponse, unlike the plain AsyncCompletedEventArgs of
         // the other relays.
         if (handler != null)
         {
            handler(sender, e);
         }
      }

      /// <summary>
      /// Asynchronously discard pipelined responses till a reply is received with optional timeout.
      /// <b>FTP Commands:</b>
      /// No FTP command is used.</summary>
      /// <param name="timeout">The flushed responses timeout in milliseconds. If the timeout passes, the operation resumes.</param>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>When the operation completes, FlushCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</remarks>
      public System.Threading.Tasks.Task FlushAsync(int timeout, object userState = null)
      {
         // The timeout is in milliseconds, and the operation resumes once it passes. The value is
         // forwarded without checking here, so range rules belong to the overload that receives
         // it.
         return FlushAsync(timeout, OnFlushCompleted, userState);
      }

      #endregion

      #region UpgradeConnectionAsync

      /// <summary>
      /// Occurs when an asynchronous UpgradeConnectionAsync operation completes.
      /// </summary>
      /// <remarks>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an UpgradeConnectionCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</remarks>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous UpgradeConnectionAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public new event AsyncCompletedEventHandler UpgradeConnectionCompleted;

      /// <summary>
      /// Relays the UpgradeConnectionCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnUpgradeConnectionCompleted(object sender, AsyncCompletedEventArgs e)
      {
         // The handler is copied to a local so that a concurrent unsubscribe between the null test
         // and the call cannot cause a null reference.
         AsyncCompletedEventHandler handler = UpgradeConnectionCompleted;
         // This reads the event declared with new in this class. Handlers attached to a base-class
         // event of the same name are not raised here.
         if (handler != null)
         {
            handler(sender, e);
         }
      }

      /// <summary>
      /// Asynchronously upgrades a non-secure connection to SSL or TLS connection. 
      /// <b>FTP Commands:</b>
      /// This operation will use the following FTP commands: AUTH SSL | AUTH TLS</summary>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>When the operation completes, UpgradeConnectionCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</remarks>
      public new System.Threading.Tasks.Task UpgradeConnectionAsync(object userState = null)
      {
         // This method hides the base member with new rather than overriding it. Code that calls
         // UpgradeConnectionAsync through a base-class reference does not reach this version or
         // raise this class's UpgradeConnectionCompleted.
         return UpgradeConnectionAsync(new AsyncCompletedEventHandler(OnUpgradeConnectionCompleted), userState);
      }

      #endregion

      #region GetSystemNameAsync

      /// <summary>
      /// Occurs when an asynchronous GetSystemNameAsync operation completes.
      /// </summary>
      /// <remarks>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an GetSystemNameCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</remarks>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous GetSystemNameAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public event ExtendedAsyncCompletedEventHandler<string> GetSystemNameCompleted;

      /// <summary>
      /// Relays the GetSystemNameCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnGetSystemNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
      {
         // The handler is copied to a local so that a concurrent unsubscribe between the null test
         // and the call cannot cause a null reference.
         ExtendedAsyncCompletedEventHandler<string> handler = GetSystemNameCompleted;
         // The event arguments carry the system name as a string.
         if (handler != null)
         {
            handler(sender, e);
         }
      }

      /// <summary>Asynchronously gets the name of the FTP server's operating system. <b>FTP Commands:</b> This operation will use the following FTP commands: SYST</summary>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>When the operation completes successfully, the Task.Result property will return the server operating system type.
      /// If the operation fails, accessing the Task.Result property will raise the exception that caused the failure.
      /// <para>When the operation completes, GetSystemNameCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</para>
      /// <b>FTP Commands:</b>
      /// This operation will use the following FTP commands: SYST</remarks>
      public System.Threading.Tasks.Task<string> GetSystemNameAsync(object userState = null)
      {
         // Completion goes through OnGetSystemNameCompleted. The SYST result reaches callers both
         // in Task.Result and in the event.
         return GetSystemNameAsync(OnGetSystemNameCompleted, userState);
      }

      #endregion

      #region UploadUniqueFileAsync

      /// <summary>
      /// Occurs when an asynchronous UploadUniqueFileAsync operation completes.
      /// </summary>
      /// <remarks>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an UploadUniqueFileCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</remarks>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous UploadUniqueFileAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public event ExtendedAsyncCompletedEventHandler<string> UploadUniqueFileCompleted;

      /// <summary>
      /// Relays the UploadUniqueFileCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnUploadUniqueFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
      {
         // The handler is copied to a local so that a concurrent unsubscribe between the null test
         // and the call cannot cause a null reference.
         ExtendedAsyncCompletedEventHandler<string> handler = UploadUniqueFileCompleted;
         // Both UploadUniqueFileAsync overloads raise this one event, so handlers cannot tell from
         // the event alone whether a stream or a path was used. UserState can tell them apart.
         if (handler != null)
         {
            handler(sender, e);
         }
      }

      /// <summary>
      /// Asynchronously stores a file using a unique name generated by the system on the current working directory on the remote host. 
      /// Reads the content of the local stream accessor from the current position and continues until the end of the stream is reached.
      /// <b>FTP Commands:</b>
      /// This operation will use the following FTP commands: STOU</summary>
      /// <param name="sourceStream">An open stream accessor to the local file Ftp will read.</param>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>When the operation completes successfully, the Task.Result property will return the remote file name.
      /// <para>If the operation fails, accessing the Task.Result property will raise the exception that caused the failure.</para>
      /// <para>When the operation completes, UploadUniqueFileCompleted event will be raised to indicate that the operation was 
      /// completed or aborted. The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error 
      /// properties should be checked to verify whether the operation completed with no errors.</para>
      /// </remarks>
      public System.Threading.Tasks.Task<string> UploadUniqueFileAsync(System.IO.Stream sourceStream, object userState = null)
      {
         // The stream is read from its current position, not rewound. A stream already at its end
         // sends whatever remains from that point, which may be nothing.
         return UploadUniqueFileAsync(sourceStream, OnUploadUniqueFileCompleted, userState);
      }

      /// <summary>
      /// Asynchronously stores a file using a unique name generated by the system on the current working directory on the remote host.
      /// Reads the content of the local file from the current position and continues until the end of the file is reached.
      /// <b>FTP Commands:</b>
      /// This operation will use the following FTP commands: STOU</summary>
      /// <param name="localPath">The path on the local machine of the file that contain the data to be uploaded.</param>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>When the operation completes successfully, the Task.Result property will return the remote file name.
      /// <para>If the operation fails, accessing the Task.Result property will raise the exception that caused the failure.</para>
      /// <para>When the operation completes, UploadUniqueFileCompleted event will be raised to indicate that the operation was 
      /// completed or aborted. The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error 
      /// properties should be checked to verify whether the operation completed with no errors.</para>
      /// </remarks>
      public System.Threading.Tasks.Task<string> UploadUniqueFileAsync(string localPath, object userState = null)
      {
         // This path overload shares the completion relay with the stream overload. The
         // server-chosen remote name is returned as the task result.
         return UploadUniqueFileAsync(localPath, OnUploadUniqueFileCompleted, userState);
      }

      #endregion

      #region ReadResponseAsync

      /// <summary>
      /// Occurs when an asynchronous ReadResponseAsync operation completes.
      /// </summary>
      /// <remarks>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an ReadResponseCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</remarks>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous ReadResponseAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public event ExtendedAsyncCompletedEventHandler<FtpResponse> ReadResponseCompleted;

      /// <summary>
      /// Relays the ReadResponseCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnReadResponseCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
      {
         // The handler is copied to a local so that a concurrent unsubscribe between the null test
         // and the call cannot cause a null reference.
         ExtendedAsyncCompletedEventHandler<FtpResponse> handler = ReadResponseCompleted;
         // ReadResponseCompleted carries the FtpResponse that was read.
         if (handler != null)
         {
            handler(sender, e);
         }
      }

      /// <summary>
      /// Asynchronously reads an FTP server's response.</summary>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>When the operation completes successfully, the Task.Result property will return an instance of FtpResponse.
      /// If the operation fails, accessing the Task.Result property will raise the exception that caused the failure.
      /// <para>When the operation completes, ReadResponseCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</para>
      /// <b>FTP Commands:</b>
      /// No FTP command is used.</remarks>
      public System.Threading.Tasks.Task<FtpResponse> ReadResponseAsync(object userState = null)
      {
         // No command is sent here. Only a reply already due from the server is read, so the call
         // pairs with an earlier SendCommandAsync.
         return ReadResponseAsync(OnReadResponseCompleted, userState);
      }

      #endregion

      #region SendCommandAsync

      /// <summary>
      /// Occurs when an asynchronous SendCommandAsync operation completes.
      /// </summary>
      /// <remarks>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an SendCommandCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</remarks>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous SendCommandAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public event AsyncCompletedEventHandler SendCommandCompleted;

      /// <summary>
      /// Relays the SendCommandCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnSendCommandCompleted(object sender, AsyncCompletedEventArgs e)
      {
         // The handler is copied to a local so that a concurrent unsubscribe between the null test
         // and the call cannot cause a null reference.
         AsyncCompletedEventHandler handler = SendCommandCompleted;
         if (handler != null)
         {
            // SendCommandCompleted uses plain AsyncCompletedEventArgs and carries no reply. The
            // reply comes from ReadResponseAsync.
            handler(sender, e);
         }
      }

      /// <summary>
      /// Asynchronously sends an FTP command to the server.</summary>
      /// <param name="command">The command to pass to the FTP server.</param>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>When the operation completes, SendCommandCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</remarks>
      public System.Threading.Tasks.Task SendCommandAsync(string command, object userState = null)
      {
         // The command text is forwarded as given. Completion is routed to the
         // SendCommandCompleted relay.
         return SendCommandAsync(command, new AsyncCompletedEventHandler(OnSendCommandCompleted), userState);
      }

      #endregion

      #region ReinitializeAsync

      /// <summary>
      /// Occurs when an asynchronous ReinitializeAsync operation completes.
      /// </summary>
      /// <remarks>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an ReinitializeCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</remarks>  
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous ReinitializeAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public event AsyncCompletedEventHandler ReinitializeCompleted;

      /// <summary>
      /// Relays the ReinitializeCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnReinitializeCompleted(object sender, AsyncCompletedEventArgs e)
      {
         // The handler is copied to a local so that a concurrent unsubscribe between the null test
         // and the call cannot cause a null reference.
         AsyncCompletedEventHandler handler = ReinitializeCompleted;
         if (handler != null)
         {
            handler(sender, e);
         }
      }

      /// <summary>Asynchronously re-initializes connection information.</summary>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks>When the operation completes, ReinitializeCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</remarks>
      public System.Threading.Tasks.Task ReinitializeAsync(object userState = null)
      {
         // Binding OnReinitializeCompleted here is what raises ReinitializeCompleted for this
         // overload.
         return ReinitializeAsync(new AsyncCompletedEventHandler(OnReinitializeCompleted), userState);
      }

      #endregion

      #region SiteAsync

      /// <summary>
      /// Occurs when an asynchronous SiteAsync operation completes.
      /// </summary>
      /// <remarks>When subscribing to the asynchronous event using an event handler, 
      /// you should inspect the System.ComponentModel.AsyncCompletedEventArgs object that is passed as a parameter to your callback 
      /// method. Certain subclasses of System.ComponentModel.AsyncCompletedEventArgs contain additional properties that are related
      /// to a specific asynchronous operation. For example, in an System.ComponentModel.AsyncCompletedEventArgs
      /// passed to an SiteCompleted event, the System.ComponentModel.AsyncCompletedEventArgs.UserState property 
      /// identifies the method that raised the event. Retrieving the value of this property allows you to distinguish
      /// among multiple asynchronous operations using the same event handler.</remarks>  
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [Description("Occurs when an asynchronous SiteAsync operation completes.")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      public event ExtendedAsyncCompletedEventHandler<string> SiteCompleted;

      /// <summary>
      /// Relays the SiteCompleted event.
      /// </summary>
      /// <param name="sender">The sender object.</param>
      /// <param name="e">The AsyncCompletedEventArgs object which may contain the attached UserState object and <see cref="FtpException">FtpException</see>.</param>
      [EditorBrowsable(EditorBrowsableState.Never)]
      [Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      protected virtual void OnSiteCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
      {
         // The handler is copied to a local so that a concurrent unsubscribe between the null test
         // and the call cannot cause a null reference.
         ExtendedAsyncCompletedEventHandler<string> handler = SiteCompleted;
         if (handler != null)
         {
            // The string in the event arguments is the server's response to the SITE command.
            handler(sender, e);
         }
      }

      /// <summary>Asynchronously sends the SITE command to specify server-specific commands.
      /// <b>FTP Commands:</b>
      /// This operation will use the following FTP commands: SITE</summary>
      /// <returns>This method returns an instance of a System.Threading.Tasks.Task class that encapsulates the
      /// asynchronous operation. You can then use this object to monitor the state of the operation.</returns>
      /// <remarks><para>When the operation completes successfully, the Task.Result property will return the server response.</para>
      /// <para>When the operation completes, SiteCompleted event will be raised to indicate that the operation was completed or aborted. 
      /// The AsyncCompletedEventArgs.Canceled and AsyncCompletedEventArgs.Error properties should be checked to verify whether the operation
      /// completed with no errors.</para></remarks>
      public System.Threading.Tasks.Task<string> SiteAsync(string command, object userState = null)
      {
         // The command text is forwarded unchanged. Completion and the server response go to
         // OnSiteCompleted and the task result.
         return SiteAsync(command, OnSiteCompleted, userState);
      }

      #endregion
   }
}
