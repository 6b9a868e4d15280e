using System;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ComponentPro.Net
{
	public partial class Ftp : ComponentPro.IO.FileSystem, ComponentPro.IO.IRemoteFileSystem, ComponentPro.IO.IFileSystem, IDisposable, ComponentPro.Diagnostics.ITraceSource
	{

		/// <summary>Occurs when an asynchronous ClearCommandChannelAsync operation completes.</summary>
		[Description("Occurs when an asynchronous ClearCommandChannelAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler ClearCommandChannelCompleted;

		/// <summary>Raises the ClearCommandChannelCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnClearCommandChannelCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// With no subscriber the event field is null, so the check keeps completion from
			// throwing when nobody listens; the arguments are still built by the caller.
			if (ClearCommandChannelCompleted != null)
			{
				// Handlers run on whatever thread completes the operation, with the sender passed
				// through unchanged rather than replaced by this instance.
				ClearCommandChannelCompleted(sender, e);
			}
		}
		/// <summary>Clears a command channel, aborting any uncompleted official operations.</summary>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous ClearCommandChannel operation.</returns>
		/// <remarks>This method does not abort unofficial operations like file listing, retrieval of a single file's properties or file system root listing.
		/// <para>This method returns immediately, posting the call to the remote host.
		/// If the operation is cancelled by calling the CancelAsync method, the ClearCommandChannelCompleted event is raised with Cancelled property set. If the connection is broken in the middle of the operation, the Error property is set to the exception thrown. The Error property is also set if the remote server refuses to cancel the operation.</para>
		/// <para>Remarks for sychronous version of this method also apply here.</para>
		/// </remarks>
		/// <example>
		/// The following code illustrates the use of the ClearCommandChannelAsync method.
		/// <code lang="VB.NET">
		/// Shared Sub Example
		/// 
		///     Dim ftp As New Ftp()
		/// 
		///     Try
		/// 
		///         ftp.ConnectAsync("SERVERNAME", _
		///             Function(ex As Exception)
		///                 If ex Is Nothing Then
		///                     ftp.ClearCommandChannelAsync(Function(innerException As Exception)
		///                                                      ftp.ReinitializeAsync(Function(exception As Exception)
		///                                                                                 ftp.DisconnectAsync()
		///                                                                             End Function)
		///                                                  End Function)
		///                 End If
		///             End Function)
		/// 
		/// 
		/// 
		///     Catch ex As Exception
		///         Console.WriteLine(ex)
		///     End Try
		/// 
		/// End Sub
		/// </code>
		/// <code lang="C#">
		/// static void Example()
		/// {
		///     Ftp ftp = new Ftp();
		///     try
		///     {
		///         ftp.ConnectAsync("SERVERNAME",
		///             (ex) =>
		///             {
		///                 if (ex == null)
		///                 {
		///                     ftp.ClearCommandChannelAsync((innerException) =>
		///                     {
		///                         ftp.ReinitializeAsync((exception) =>
		///                         {
		///                             ftp.DisconnectAsync();
		///                         });
		///                     });
		///                 }
		///             });
		///     } 
		///     catch (Exception ex)
		/// 	{
		/// 	    Console.WriteLine(ex);
		/// 	}
		/// }
		/// </code>
		/// </example>
		public Task ClearCommandChannelAsync(object userState = null)
		{
			// Passing the virtual OnClearCommandChannelCompleted as the callback is what ties the
			// operation to the ClearCommandChannelCompleted event; a derived class that overrides
			// it without calling the base suppresses the event.
			return ClearCommandChannelAsync(OnClearCommandChannelCompleted, userState);
		}
		/// <summary>Occurs when an asynchronous ConnectAsync operation completes.</summary>
		[Description("Occurs when an asynchronous ConnectAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler ConnectCompleted;

		/// <summary>Raises the ConnectCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnConnectCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// No-op when nothing is subscribed to ConnectCompleted.
			if (ConnectCompleted != null)
			{
				ConnectCompleted(sender, e);
			}
		}
		/// <summary>Establishes FTP connection to the specified server with default security mode (cleartext).</summary>
		/// <param name="serverName">IP address or DNS name of FTP server.</param>
		/// <param name="serverPort">Port number of the FTP service.</param>
		/// <param name="callback">Method to call when ConnectAsync operation completes.</param>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous Connect operation.</returns>
		/// <remarks>This method returns immediately, posting the call to the remote host.
		/// <para>If the operation is cancelled by calling the CancelAsync method, the ConnectCompleted event is raised with Cancelled property set. If the connection is broken in the middle of the operation, the Error property is set to the exception thrown. The Error property is also set if the remote server refuses to accept the connection because of the server is busy, login is denied, or the port is blocked.</para>
		/// <para>Remarks for sychronous version of this method also apply here.</para>
		/// </remarks>
		public Task ConnectAsync(string serverName, int serverPort, AsyncCompletedEventHandler callback, object userState = null)
		{
			// Cleartext is chosen here by passing SslSecurityMode.None, so every overload without
			// a security argument ends up on an unencrypted control connection; callers who need
			// encryption must use the overload that takes a SslSecurityMode or call
			// UpgradeConnectionAsync afterwards.
			return ConnectAsync(serverName, serverPort, SslSecurityMode.None, callback, userState);
		}
		/// <summary>Establishes FTP connection to the specified server with default security mode (cleartext).</summary>
		/// <param name="serverName">IP address or DNS name of FTP server.</param>
		/// <param name="serverPort">Port number of the FTP service.</param>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous Connect operation.</returns>
		public Task ConnectAsync(string serverName, int serverPort, object userState = null)
		{
			// This goes through the callback overload rather than straight to the security
			// overload, so it picks up SslSecurityMode.None from there; changing the default in
			// that overload changes this one too.
			return ConnectAsync(serverName, serverPort, OnConnectCompleted, userState);
		}
		/// <summary>Establishes FTP connection to the specified server.</summary>
		/// <param name="serverName">IP address or DNS name of FTP server.</param>
		/// <param name="serverPort">Port number of the FTP service.</param>
		/// <param name="security">FTP connection security mode.</param>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous Connect operation.</returns>
		public Task ConnectAsync(string serverName, int serverPort, SslSecurityMode security, object userState = null)
		{
			// The completion path is OnConnectCompleted, so a subclass overriding that method sees
			// the result before, or instead of, ConnectCompleted subscribers.
			return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, userState);
		}
		/// <summary>Occurs when an asynchronous DisconnectAsync operation completes.</summary>
		[Description("Occurs when an asynchronous DisconnectAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler DisconnectCompleted;

		/// <summary>Raises the DisconnectCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnDisconnectCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// No-op when nothing is subscribed to DisconnectCompleted.
			if (DisconnectCompleted != null)
			{
				DisconnectCompleted(sender, e);
			}
		}
		/// <summary>Disconnects from FTP server.</summary>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous Disconnect operation.</returns>
		/// <remarks>This method is safer than Quit command because it guarantees that any live data connection is closed before sending Quit to server.
		/// <para>This method returns immediately, posting the call to the remote host, if any.
		/// If the operation is cancelled by calling the CancelAsync method, the DisconnectCompleted event is raised with Cancelled property set. If the connection is broken in the middle of the operation, the Error property is set to the exception thrown. The Error property is also set if the remote server refuses to cancel the operation.</para>
		/// <para>Remarks for sychronous version of this method also apply here.</para>
		/// </remarks>
		public Task DisconnectAsync(object userState = null)
		{
			// Same pattern as the other wrappers: the virtual raiser is the callback, so
			// DisconnectCompleted fires only through OnDisconnectCompleted.
			return DisconnectAsync(OnDisconnectCompleted, userState);
		}
		/// <summary>Occurs when an asynchronous FlushAsync operation completes.</summary>
		[Description("Occurs when an asynchronous FlushAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<FtpResponse> FlushCompleted;

		/// <summary>Raises the FlushCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnFlushCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
		{
			// FlushCompleted carries an FtpResponse, so handlers read the final server reply from
			// the event arguments instead of from the returned task.
			if (FlushCompleted != null)
			{
				FlushCompleted(sender, e);
			}
		}
		/// <summary>Flushes all channels and the buffer content of the selected stream.</summary>
		/// <param name="timeout">Number of milliseconds to wait for server response (0 to not wait, Timeout.Infinite to wait forever).</param>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous Flush operation.<para>Result's Succeeded property will return true if final server response indicates success (response code 2XX). Result's ErrorMessage property will equal final response message.</para></returns>
		/// <remarks>This method waits until everything is tranfered through the link before returning.
		/// <para>If the operation is cancelled by calling the CancelAsync method, the FlushCompleted event is raised with Cancelled property set. If the connection is broken in the middle of the operation, the Error property is set to the exception thrown. The Error property is also set if the remote server refuses to cancel the operation.</para>
		/// <para>Remarks for sychronous version of this method also apply here.</para>
		/// </remarks>
		public Task FlushAsync(int timeout, object userState = null)
		{
			// The timeout is passed through unchanged; per the documented contract 0 means do not
			// wait and Timeout.Infinite means wait forever.
			return FlushAsync(timeout, OnFlushCompleted, userState);
		}
		/// <summary>Occurs when an asynchronous UpgradeConnectionAsync operation completes.</summary>
		[Description("Occurs when an asynchronous UpgradeConnectionAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler UpgradeConnectionCompleted;

		/// <summary>Raises the UpgradeConnectionCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnUpgradeConnectionCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// No-op when nothing is subscribed to UpgradeConnectionCompleted.
			if (UpgradeConnectionCompleted != null)
			{
				UpgradeConnectionCompleted(sender, e);
			}
		}
		/// <summary>Upgrades the currently established control connection to an SSL encrypted control connection.</summary>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous UpgradeConnection operation.</returns>
		/// <remarks>This method returns immediately, posting the call to the remote host.
		/// <para>If the operation is cancelled by calling the CancelAsync method, the UpgradeConnectionCompleted event is raised with Cancelled property set. If the connection is broken in the middle of the operation, the Error property is set to the exception thrown. The Error property is also set if the remote server refuses cancellation of any unofficial operations or the establishment of SSL control connection.</para>
		/// <para>Remarks for sychronous version of this method also apply here.</para>
		/// </remarks>
		public Task UpgradeConnectionAsync(object userState = null)
		{
			// Completion is routed through OnUpgradeConnectionCompleted; the returned task and the
			// event report the same operation.
			return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, userState);
		}
		/// <summary>Occurs when an asynchronous GetSystemNameAsync operation completes.</summary>
		[Description("Occurs when an asynchronous GetSystemNameAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<string> GetSystemNameCompleted;

		/// <summary>Raises the GetSystemNameCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnGetSystemNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			// Skips raising when no handler is attached; the result is still available from the
			// task.
			if (GetSystemNameCompleted != null)
			{
				GetSystemNameCompleted(sender, e);
			}
		}
		/// <summary>Returns FTP server's operating system type name.</summary>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous GetSystemName operation.<para>Result is the name of operating system type of the FTP server (specifies server's FTP parser type).</para></returns>
		/// <remarks>Values: WIN32 - FTP server is a Windows computer; UNIX - FTP server is a Unix computer; OS2 - FTP server is an OS/2 computer; VMS - FTP server is a VMS computer; See Mainframe FTP Commands - FTP server is from an IBM Mainframe; (Any name is possible)
		/// <para>This method returns immediately, without waiting for the operation to complete. If the operation is cancelled by calling the CancelAsync method, the GetSystemNameCompleted event is raised with Cancelled property set. If the connection is broken in the middle of the operation, the Error property is set to the exception thrown. The Error property is also set if the remote server refuses cancellation of any unofficial operations.</para>
		/// <para>Remarks for sychronous version of this method also apply here.</para>
		/// </remarks>
		public Task<string> GetSystemNameAsync(object userState = null)
		{
			// The result string is whatever name the server reports, so handlers must not assume
			// it is one of a fixed set.
			return GetSystemNameAsync(OnGetSystemNameCompleted, userState);
		}
		/// <summary>Occurs when an asynchronous UploadUniqueFileAsync operation completes.</summary>
		[Description("Occurs when an asynchronous UploadUniqueFileAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<string> UploadUniqueFileCompleted;

		/// <summary>Raises the UploadUniqueFileCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnUploadUniqueFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			// Handlers must allow for a null result path, as the return contract permits it.
			if (UploadUniqueFileCompleted != null)
			{
				UploadUniqueFileCompleted(sender, e);
			}
		}
		/// <summary>Uploads the specified stream's contents to a file with a unique (nonexistent) file name on the server. Returns final path to the file created.</summary>
		/// <param name="sourceStream">Stream to upload.</param>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous UploadUniqueFile operation.<para>Result is the remote path of the file. It can be null, if this information is not available.</para></returns>
		public Task<string> UploadUniqueFileAsync(Stream sourceStream, object userState = null)
		{
			// Stream and path overloads share OnUploadUniqueFileCompleted, so one subscriber sees
			// both kinds of upload; the result may be null when the server gives no path.
			return UploadUniqueFileAsync(sourceStream, OnUploadUniqueFileCompleted, userState);
		}
		/// <summary>Uploads the specified local file to a file with a unique (nonexistent) file name on the server. Returns final path to the file created.</summary>
		/// <param name="localPath">Local file to upload.</param>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous UploadUniqueFile operation.<para>Result is the remote path of the file. It can be null, if this information is not available.</para></returns>
		public Task<string> UploadUniqueFileAsync(string localPath, object userState = null)
		{
			// Same completion route as the stream overload, so handlers cannot tell from the event
			// which overload started the upload.
			return UploadUniqueFileAsync(localPath, OnUploadUniqueFileCompleted, userState);
		}
		/// <summary>Occurs when an asynchronous ReadResponseAsync operation completes.</summary>
		[Description("Occurs when an asynchronous ReadResponseAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<FtpResponse> ReadResponseCompleted;

		/// <summary>Raises the ReadResponseCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnReadResponseCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
		{
			// The FtpResponse travels in the event arguments, so handlers get the reply without
			// awaiting the task.
			if (ReadResponseCompleted != null)
			{
				ReadResponseCompleted(sender, e);
			}
		}
		/// <summary>Reads a response from the control connection.</summary>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous ReadResponse operation.<para>Result is FTP status response.</para></returns>
		/// <remarks>This method is to be used after sending a command through SendCommand method.
		/// <para>This method returns immediately, posting the call to the remote host. If the operation is cancelled by calling the CancelAsync method, the ReadResponseCompleted event is raised with Cancelled property set. If the connection is broken in the middle of the operation, the Error property is set to the exception thrown.</para>
		/// <para>Remarks for sychronous version of this method also apply here.</para>
		/// </remarks>
		public Task<FtpResponse> ReadResponseAsync(object userState = null)
		{
			// Intended to follow SendCommandAsync; reading without a pending command waits on the
			// server for a reply.
			return ReadResponseAsync(OnReadResponseCompleted, userState);
		}
		/// <summary>Occurs when an asynchronous SendCommandAsync operation completes.</summary>
		[Description("Occurs when an asynchronous SendCommandAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler SendCommandCompleted;

		/// <summary>Raises the SendCommandCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnSendCommandCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Raised once sending finishes, before any server reply is read.
			if (SendCommandCompleted != null)
			{
				SendCommandCompleted(sender, e);
			}
		}
		/// <summary>Sends a command to server through the control connection.</summary>
		/// <param name="command">FTP command to send.</param>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous SendCommand operation.</returns>
		/// <remarks>This method will not wait for response to arrive. Use ReadResponse to get response.
		/// <para>This method returns immediately, posting the call to the remote host.
		/// If the operation is cancelled by calling the CancelAsync method, the SendCommandCompleted event is raised with Cancelled property set. If the connection is broken in the middle of the operation, the Error property is set to the exception thrown. The Error property is also set if the remote server refuses cancellation of any unofficial operations.</para>
		/// <para>Remarks for sychronous version of this method also apply here.</para>
		/// </remarks>
		public Task SendCommandAsync(string command, object userState = null)
		{
			// Completion here means the command was sent, not answered; the reply must be fetched
			// with ReadResponseAsync.
			return SendCommandAsync(command, OnSendCommandCompleted, userState);
		}
		/// <summary>Occurs when an asynchronous ReinitializeAsync operation completes.</summary>
		[Description("Occurs when an asynchronous ReinitializeAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler ReinitializeCompleted;

		/// <summary>Raises the ReinitializeCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnReinitializeCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// No-op when nothing is subscribed.
			if (ReinitializeCompleted != null)
			{
				ReinitializeCompleted(sender, e);
			}
		}
		/// <summary>Ends a logged in session.</summary>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous Reinitialize operation.</returns>
		/// <remarks>This method returns immediately, posting the call to the remote host.
		/// <para>If the operation is cancelled by calling the CancelAsync method, the ReinitializeCompleted event is raised with Cancelled property set. If the connection is broken in the middle of the operation, the Error property is set to the exception thrown. The Error property is also set if the remote server refuses cancellation of any unofficial operations.</para>
		/// <para>Remarks for sychronous version of this method also apply here.</para>
		/// </remarks>
		public Task ReinitializeAsync(object userState = null)
		{
			// Completion goes through OnReinitializeCompleted, so ReinitializeCompleted fires only
			// via that virtual method.
			return ReinitializeAsync(OnReinitializeCompleted, userState);
		}
		/// <summary>Occurs when an asynchronous SiteAsync operation completes.</summary>
		[Description("Occurs when an asynchronous SiteAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<string> SiteCompleted;

		/// <summary>Raises the SiteCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnSiteCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			// Handlers receive the reply text and must check its code themselves, as a completed
			// event does not by itself mean the server accepted the command.
			if (SiteCompleted != null)
			{
				SiteCompleted(sender, e);
			}
		}
		/// <summary>Sends a command that is only meaningful to this specific FTP server while remaining FTP-compliant.</summary>
		/// <param name="command">Command to be executed (without "SITE" prefix).</param>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous Site operation.<para>Result is the last response message send by FTP server. You can find out if FTP operation completed successfully or not by checking if this message's response code is larger than 199 and smaller than 300.</para></returns>
		/// <remarks>Sometimes an FTP command that requires remote server configuration (for example SET command) needs to be sent to server before uploading or retrieving files.
		/// <para>Some of site commands might need parameters - please see remote FTP server's documentation to query the correct syntax for each command.</para>
		/// <para>This method returns immediately, posting the call to the remote host. If the operation is cancelled by calling the CancelAsync method, the SiteCompleted event is raised with Cancelled property set. If the connection is broken in the middle of the operation, the Error property is set to the exception thrown. The Error property is also set if the remote server refused the operation.</para>
		/// <para>Remarks for sychronous version of this method also apply here.</para>
		/// </remarks>
		public Task<string> SiteAsync(string command, object userState = null)
		{
			// The command is passed without the SITE prefix; the result is the last reply message,
			// so success must be judged by its code lying between 200 and 299.
			return SiteAsync(command, OnSiteCompleted, userState);
		}
		/// <summary>Occurs when an asynchronous RemoteCopyAsync operation completes.</summary>
		[Description("Occurs when an asynchronous RemoteCopyAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler RemoteCopyCompleted;

		/// <summary>Raises the RemoteCopyCompleted event.</summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="e">AsyncCompletedEventArg object that contains event data.</param>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnRemoteCopyCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Raised on the source instance only; subscribers on the destination instance are not
			// notified.
			if (RemoteCopyCompleted != null)
			{
				RemoteCopyCompleted(sender, e);
			}
		}
		/// <summary>Copies a file from this FTP server to another FTP server.</summary>
		/// <param name="destinationFtpServer">Destination FTP server.</param>
		/// <param name="sourcePath">Absolute remote path to a file on this server.</param>
		/// <param name="destinationPath">Absolute remote destination path for the created file.</param>
		/// <param name="userState">User state object that is passed to the operation completion delegate.</param>
		/// <returns>A task object that represents the asynchronous RemoteCopy operation.</returns>
		/// <remarks>This FTP command can be used only between two other FTP servers - this server is not involved in the file transfer.</remarks>
		public Task RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath, object userState = null)
		{
			// The destination is another Ftp instance, which must already be connected for the
			// server-to-server copy to proceed; completion still reports only through this
			// instance's RemoteCopyCompleted.
			return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath, OnRemoteCopyCompleted, userState);
		}
	}
}
