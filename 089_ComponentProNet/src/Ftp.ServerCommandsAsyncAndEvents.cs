using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Security;

namespace ComponentPro.Net
{
	public partial class Ftp : FileSystem, IRemoteFileSystem, IFileSystem, IDisposable
	{
		/// <summary>
		/// Occurs when an asynchronous FlushAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous FlushAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<FtpResponse> FlushCompleted
		{
			add { t += value; }
			remove { t -= value; }
		}

		/// <summary>
		/// Raises the FlushCompleted event.
		/// </summary>
		protected virtual void OnFlushCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
		{
			var eh = t;
			if (eh != null)
				eh(sender, e);
		}

		#region Overloads

		/// <overloads>
		/// Asynchronously performs a flush operation.
		/// </overloads>
		/// <summary>
		/// Asynchronously performs a flush operation.
		/// </summary>
		/// <param name="timeout">The timeout value.</param>
		/// <param name="callback">Your ExtendedAsyncCompletedEventHandler that will be called when calling thread is notified about the operation's completion.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>Returns an <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous FlushAsync operation.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="timeout"/> was less than 0.</exception>
		public Task FlushAsync(int timeout, ExtendedAsyncCompletedEventHandler<FtpResponse> callback, object userState)
		{
			// Validate argument
			if(timeout < 0)
				throw new ArgumentOutOfRangeException("timeout", timeout, "Argument is out of range of valid values.");

			return AsyncInvoker.InvokeAsync<FtpResponse>(this, callback, userState, ProcessAsyncOperation, 10, new object[] { timeout });
		}

		/// <summary>
		/// Asynchronously performs a flush operation.
		/// </summary>
		/// <param name="timeout">The timeout value.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>Returns an <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous FlushAsync operation.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="timeout"/> was less than 0.</exception>
		public Task FlushAsync(int timeout, object userState)
		{
			return FlushAsync(timeout, OnFlushCompleted, userState);
		}

		/// <summary>
		/// Asynchronously performs a flush operation.
		/// </summary>
		/// <param name="timeout">The timeout value.</param>
		/// <returns>Returns an <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous FlushAsync operation.</returns>
		/// <exception cref="System.ArgumentOutOfRangeException"><paramref name="timeout"/> was less than 0.</exception>
		public Task FlushAsync(int timeout)
		{
			return FlushAsync(timeout, OnFlushCompleted, null);
		}

		#endregion Overloads

		/// <summary>
		/// Occurs when an asynchronous UpgradeConnectionAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous UpgradeConnectionAsync operation completes.")]
		public event AsyncCompletedEventHandler UpgradeConnectionCompleted
		{
			add { u += value; }
			remove { u -= value; }
		}

		/// <summary>
		/// Raises the UpgradeConnectionCompleted event.
		/// </summary>
		protected virtual void OnUpgradeConnectionCompleted(object sender, AsyncCompletedEventArgs e)
		{
			var eh = u;
			if (eh != null)
				eh(sender, e);
		}

		#region Overloads

		/// <overloads>
		/// Asynchronously Upgrades the FTP connection to SSL.
		/// </overloads>
		/// <summary>
		/// Asynchronously Upgrades the FTP connection to SSL.
		/// </summary>
		/// <param name="callback">Your AsyncCompletedEventHandler that will be called when calling thread is notified about the operation's completion.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous UpgradeConnectionAsync operation.</returns>
		public Task UpgradeConnectionAsync(AsyncCompletedEventHandler callback, object userState)
		{
			return AsyncInvoker.InvokeAsync(this, callback, userState, ProcessAsyncOperation,
						11, new object[] { null, c_HYE });
	    }

		/// <summary>
		/// Asynchronously Upgrades the FTP connection to SSL.
		/// </summary>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous UpgradeConnectionAsync operation.</returns>
		public Task UpgradeConnectionAsync(object userState)
		{
			return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, userState);
		}

		/// <summary>
		/// Asynchronously Upgrades the FTP connection to SSL.
		/// </summary>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous UpgradeConnectionAsync operation.</returns>
		public Task UpgradeConnectionAsync()
		{
			return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, null);
		}

		#endregion Overloads

		/// <summary>
		/// Occurs when an asynchronous GetSystemNameAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous GetSystemNameAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> GetSystemNameCompleted
		{
			add { v += value; }
			remove { v -= value; }
		}

		/// <summary>
		/// Raises the GetSystemNameCompleted event.
		/// </summary>
		protected virtual void OnGetSystemNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			var eh = v;
			if (eh != null)
				eh(sender, e);
		}

		#region Overloads

		/// <overloads>
		/// Asynchronously Returns the name of the host operating system for the FTP server.
		/// </overloads>
		/// <summary>
		/// Asynchronously Returns the name of the host operating system for the FTP server.
		/// </summary>
		/// <param name="callback">Your ExtendedAsyncCompletedEventHandler that will be called when calling thread is notified about the operation's completion.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous GetSystemNameAsync operation.</returns>
		public Task<string> GetSystemNameAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return AsyncInvoker.InvokeAsync<string>(this, callback, userState, ProcessAsyncOperation, 15, new object[0]);
		}

		/// <summary>
		/// Asynchronously Returns the name of the host operating system for the FTP server.
		/// </summary>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous GetSystemNameAsync operation.</returns>
		public Task<string> GetSystemNameAsync(object userState)
		{
			return GetSystemNameAsync(OnGetSystemNameCompleted, userState);
		}

		/// <summary>
		/// Asynchronously Returns the name of the host operating system for the FTP server.
		/// </summary>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous GetSystemNameAsync operation.</returns>
		public Task<string> GetSystemNameAsync()
		{
			return GetSystemNameAsync(OnGetSystemNameCompleted, null);
		}

		#endregion Overloads

		/// <summary>
		/// Occurs when an asynchronous UploadUniqueFileAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous UploadUniqueFileAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> UploadUniqueFileCompleted
		{
			add { w += value; }
			remove { w -= value; }
		}

		/// <summary>
		/// Raises the UploadUniqueFileCompleted event.
		/// </summary>
		protected virtual void OnUploadUniqueFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			var eh = w;
			if (eh != null)
				eh(sender, e);
		}

		#region Overloads

		/// <overloads>
		/// Asynchronously Stores a <see cref="System.IO.Stream"/> to the FTP server, and gets a unique name for the file stored.
		/// </overloads>
		/// <summary>
		/// Asynchronously Stores a <see cref="System.IO.Stream"/> to the FTP server, and gets a unique name for the file stored.
		/// </summary>
		/// <param name="sourceStream">A <see cref="System.IO.Stream"/> containing the file data.</param>
		/// <param name="callback">Your ExtendedAsyncCompletedEventHandler that will be called when calling thread is notified about the operation's completion.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous UploadUniqueFileAsync operation.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="sourceStream"/> was a null reference (Nothing in Visual Basic).</exception>
		public Task<string> UploadUniqueFileAsync(Stream sourceStream, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			if(sourceStream == null)
				throw new ArgumentNullException("sourceStream", "Stream cannot be null.");

			return AsyncInvoker.InvokeAsync<string>(this, callback, userState, ProcessAsyncOperation,
				25, new object[] { sourceStream });
		}

		/// <summary>
		/// Asynchronously Stores a <see cref="System.IO.Stream"/> to the FTP server, and gets a unique name for the file stored.
		/// </summary>
		/// <param name="sourceStream">A <see cref="System.IO.Stream"/> containing the file data.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous UploadUniqueFileAsync operation.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="sourceStream"/> was a null reference (Nothing in Visual Basic).</exception>
		public Task<string> UploadUniqueFileAsync(Stream sourceStream, object userState)
		{
			return UploadUniqueFileAsync(sourceStream, OnUploadUniqueFileCompleted, userState);
		}

		/// <summary>
		/// Asynchronously Stores a <see cref="System.IO.Stream"/> to the FTP server, and gets a unique name for the file stored.
		/// </summary>
		/// <param name="sourceStream">A <see cref="System.IO.Stream"/> containing the file data.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous UploadUniqueFileAsync operation.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="sourceStream"/> was a null reference (Nothing in Visual Basic).</exception>
		public Task<string> UploadUniqueFileAsync(Stream sourceStream)
		{
			return UploadUniqueFileAsync(sourceStream, OnUploadUniqueFileCompleted, null);
		}

		/// <overloads>
		/// Asynchronously Uploads a local file to the FTP server, and assigns a unique name for the file stored.
		/// </overloads>
		/// <summary>
		/// Asynchronously Uploads a local file to the FTP server, and assigns a unique name for the file stored.
		/// </summary>
		/// <param name="localPath">The path of the source local file to be uploaded.</param>
		/// <param name="callback">Your ExtendedAsyncCompletedEventHandler that will be called when calling thread is notified about the operation's completion.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous UploadUniqueFileAsync operation.</returns>
		public Task<string> UploadUniqueFileAsync(string localPath, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			FileSystemPath.ValidateLocalPath(localPath, "localPath");

			return AsyncInvoker.InvokeAsync<string>(this, callback, userState, ProcessAsyncOperation,
				24, new object[] { localPath });
		}

		/// <summary>
		/// Asynchronously Uploads a local file to the FTP server, and assigns a unique name for the file stored.
		/// </summary>
		/// <param name="localPath">The path of the source local file to be uploaded.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous UploadUniqueFileAsync operation.</returns>
		public Task<string> UploadUniqueFileAsync(string localPath, object userState)
		{
			return UploadUniqueFileAsync(localPath, OnUploadUniqueFileCompleted, userState);
		}

		/// <summary>
		/// Asynchronously Uploads a local file to the FTP server, and assigns a unique name for the file stored.
		/// </summary>
		/// <param name="localPath">The path of the source local file to be uploaded.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous UploadUniqueFileAsync operation.</returns>
		public Task<string> UploadUniqueFileAsync(string localPath)
		{
			return UploadUniqueFileAsync(localPath, OnUploadUniqueFileCompleted, null);
		}

		#endregion Overloads

		/// <summary>
		/// Occurs when an asynchronous ReadResponseAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ReadResponseAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<FtpResponse> ReadResponseCompleted
		{
			add { x += value; }
			remove { x -= value; }
		}

		/// <summary>
		/// Raises the ReadResponseCompleted event.
		/// </summary>
		protected virtual void OnReadResponseCompleted(object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
		{
			var eh = x;
			if (eh != null)
				eh(sender, e);
		}

		#region Overloads

		/// <overloads>
		/// Asynchronously Reads the next response sent by the FTP server.
		/// </overloads>
		/// <summary>
		/// Asynchronously Reads the next response sent by the FTP server.
		/// </summary>
		/// <param name="callback">Your ExtendedAsyncCompletedEventHandler that will be called when calling thread is notified about the operation's completion.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous ReadResponseAsync operation, containing
		/// the <see cref="FtpResponse"/> received.</returns>
		public Task<FtpResponse> ReadResponseAsync(ExtendedAsyncCompletedEventHandler<FtpResponse> callback, object userState)
		{
			return AsyncInvoker.InvokeAsync<FtpResponse>(this, callback, userState, ProcessAsyncOperation,
				27, new object[0]);
		}

		/// <summary>
		/// Asynchronously Reads the next response sent by the FTP server.
		/// </summary>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous ReadResponseAsync operation, containing
		/// the <see cref="FtpResponse"/> received.</returns>
		public Task<FtpResponse> ReadResponseAsync(object userState)
		{
			return ReadResponseAsync(OnReadResponseCompleted, userState);
		}

		/// <summary>
		/// Asynchronously Reads the next response sent by the FTP server.
		/// </summary>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous ReadResponseAsync operation, containing
		/// the <see cref="FtpResponse"/> received.</returns>
		public Task<FtpResponse> ReadResponseAsync()
		{
			return ReadResponseAsync(OnReadResponseCompleted, null);
		}

		#endregion Overloads

		/// <summary>
		/// Occurs when an asynchronous SendCommandAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous SendCommandAsync operation completes.")]
		public event AsyncCompletedEventHandler SendCommandCompleted
		{
			add { y += value; }
			remove { y -= value; }
		}

		/// <summary>
		/// Raises the SendCommandCompleted event.
		/// </summary>
		protected virtual void OnSendCommandCompleted(object sender, AsyncCompletedEventArgs e)
		{
			var eh = y;
			if (eh != null)
				eh(sender, e);
		}

		#region Overloads

		/// <overloads>
		/// Asynchronously Sends the specified command to the FTP server.
		/// </overloads>
		/// <summary>
		/// Asynchronously Sends the specified command to the FTP server.
		/// </summary>
		/// <param name="command">The <b>String</b> to be sent to the server.</param>
		/// <param name="callback">Your AsyncCompletedEventHandler that will be called when calling thread is notified about the operation's completion.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous SendCommandAsync operation.</returns>
		/// <seealso cref="ReadResponseAsync(ExtendedAsyncCompletedEventHandler{FtpResponse},object)">ReadResponseAsync(ExtendedAsyncCompletedEventHandler,Object) Method</seealso>
		public Task SendCommandAsync(string command, AsyncCompletedEventHandler callback, object userState)
		{
			global::ArgumentHelper.ValidateString(command, "command");

			return AsyncInvoker.InvokeAsync(this, callback, userState, ProcessAsyncOperation,
				26, new object[] { command });
		}

		/// <summary>
		/// Asynchronously Sends the specified command to the FTP server.
		/// </summary>
		/// <param name="command">The <b>String</b> to be sent to the server.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous SendCommandAsync operation.</returns>
		public Task SendCommandAsync(string command, object userState)
		{
			return SendCommandAsync(command, OnSendCommandCompleted, userState);
		}

		/// <summary>
		/// Asynchronously Sends the specified command to the FTP server.
		/// </summary>
		/// <param name="command">The <b>String</b> to be sent to the server.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous SendCommandAsync operation.</returns>
		public Task SendCommandAsync(string command)
		{
			return SendCommandAsync(command, OnSendCommandCompleted, null);
		}

		#endregion Overloads

		/// <summary>
		/// Occurs when an asynchronous ReinitializeAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ReinitializeAsync operation completes.")]
		public event AsyncCompletedEventHandler ReinitializeCompleted
		{
			add { z += value; }
			remove { z -= value; }
		}

		/// <summary>
		/// Raises the ReinitializeCompleted event.
		/// </summary>
		protected virtual void OnReinitializeCompleted(object sender, AsyncCompletedEventArgs e)
		{
			var eh = z;
			if (eh != null)
				eh(sender, e);
		}

		#region Overloads

		/// <overloads>
		/// Asynchronously Reinitializes an FTP session.
		/// </overloads>
		/// <summary>
		/// Asynchronously Reinitializes an FTP session.
		/// </summary>
		/// <param name="callback">Your AsyncCompletedEventHandler that will be called when calling thread is notified about the operation's completion.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous ReinitializeAsync operation.</returns>
		public Task ReinitializeAsync(AsyncCompletedEventHandler callback, object userState)
		{
			return AsyncInvoker.InvokeAsync(this, callback, userState, ProcessAsyncOperation,
				28, new object[0]);
		}

		/// <summary>
		/// Asynchronously Reinitializes an FTP session.
		/// </summary>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous ReinitializeAsync operation.</returns>
		public Task ReinitializeAsync(object userState)
		{
			return ReinitializeAsync(OnReinitializeCompleted, userState);
		}

		/// <summary>
		/// Asynchronously Reinitializes an FTP session.
		/// </summary>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous ReinitializeAsync operation.</returns>
		public Task ReinitializeAsync()
		{
			return ReinitializeAsync(OnReinitializeCompleted, null);
		}

		#endregion Overloads

		/// <summary>
		/// Occurs when an asynchronous SiteAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous SiteAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> SiteCompleted
		{
			add { aa += value; }
			remove { aa -= value; }
		}

		/// <summary>
		/// Raises the SiteCompleted event.
		/// </summary>
		protected virtual void OnSiteCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			var eh = aa;
			if (eh != null)
				eh(sender, e);
		}

		#region Overloads

		/// <overloads>
		/// Asynchronously Sends site-specific commands to FTP server.
		/// </overloads>
		/// <summary>
		/// Asynchronously Sends site-specific commands to FTP server.
		/// </summary>
		/// <param name="command">The site-specific command to execute.</param>
		/// <param name="callback">Your ExtendedAsyncCompletedEventHandler that will be called when calling thread is notified about the operation's completion.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous SiteAsync operation.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="command"/> was a null reference (Nothing in Visual Basic).</exception>
		/// <exception cref="ArgumentException"><paramref name="command"/> parameter was an empty string ("").</exception>
		public Task<string> SiteAsync(string command, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			if(command == null)
				throw new ArgumentNullException("command");
			if(command.Length == 0)
				throw new ArgumentException(string.Format("Argument cannot be empty.", "command"), "command");

			return AsyncInvoker.InvokeAsync<string>(this, callback, userState, ProcessAsyncOperation,
				16, new object[] { command });
		}

		/// <summary>
		/// Asynchronously Sends site-specific commands to FTP server.
		/// </summary>
		/// <param name="command">The site-specific command to execute.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous SiteAsync operation.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="command"/> was a null reference (Nothing in Visual Basic).</exception>
		/// <exception cref="ArgumentException"><paramref name="command"/> parameter was an empty string ("").</exception>
		public Task<string> SiteAsync(string command, object userState)
		{
			return SiteAsync(command, OnSiteCompleted, userState);
		}

		/// <summary>
		/// Asynchronously Sends site-specific commands to FTP server.
		/// </summary>
		/// <param name="command">The site-specific command to execute.</param>
		/// <returns>An <see cref="System.Threading.Tasks.Task"/> that represents the asynchronous SiteAsync operation.</returns>
		/// <exception cref="ArgumentNullException"><paramref name="command"/> was a null reference (Nothing in Visual Basic).</exception>
		/// <exception cref="ArgumentException"><paramref name="command"/> parameter was an empty string ("").</exception>
		public Task<string> SiteAsync(string command)
		{
			return SiteAsync(command, OnSiteCompleted, null);
		}

		#endregion Overloads

		/// <summary>
		/// Occurs when an asynchronous RemoteCopyAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous RemoteCopyAsync operation completes.")]
		public event AsyncCompletedEventHandler RemoteCopyCompleted
		{
			add { ab += value; }
			remove { ab -= value; }
		}

		/// <summary>
		/// Raises the RemoteCopyCompleted event.
		/// </summary>
		protected virtual void OnRemoteCopyCompleted(object sender, AsyncCompletedEventArgs e)
		{
			var eh = ab;
			if (eh != null)
				eh(sender, e);
		}

		#region Overloads

		/// <overloads>
		/// Asynchronously Copies a file from one FTP server to another.
		/// </overloads>
		/// <summary>
		/// Asynchronously Copies a file from one FTP server to another.
		/// </summary>
		/// <param name="destinationFtpServer">The destination Ftp object.</param>
		/// <param name="sourcePath">The path of the source file on the FTP server.</param>
		/// <param name="destinationPath">The path of the destination file. You must specify the complete
		/// path, including a new filename.</param>
		/// <param name="callback">Your AsyncCompletedEventHandler that will be called when calling thread is notified about the operation's completion.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <exception cref="ArgumentNullException"><paramref name="destinationFtpServer"/> was a null reference (Nothing in Visual Basic).</exception>
		public Task RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath,
			AsyncCompletedEventHandler callback, object userState)
		{
			if(destinationFtpServer == null)
				throw new ArgumentNullException("destinationFtpServer");

			FileSystemPath.ValidateRemotePath(sourcePath, "sourcePath");
			FileSystemPath.ValidateRemotePath(destinationPath, "destinationPath");

			return AsyncInvoker.InvokeAsync(this, callback, userState, ProcessAsyncOperation,
				29, new object[] { destinationFtpServer, sourcePath, destinationPath });
		}

		/// <summary>
		/// Asynchronously Copies a file from one FTP server to another.
		/// </summary>
		/// <param name="destinationFtpServer">The destination Ftp object.</param>
		/// <param name="sourcePath">The path of the source file on the FTP server.</param>
		/// <param name="destinationPath">The path of the destination file. You must specify the complete
		/// path, including a new filename.</param>
		/// <param name="userState">User-supplied state information.</param>
		/// <exception cref="ArgumentNullException"><paramref name="destinationFtpServer"/> was a null reference (Nothing in Visual Basic).</exception>
		public Task RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath, object userState)
		{
			return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath,
				OnRemoteCopyCompleted, userState);
		}

		/// <summary>
		/// Asynchronously Copies a file from one FTP server to another.
		/// </summary>
		/// <param name="destinationFtpServer">The destination Ftp object.</param>
		/// <param name="sourcePath">The path of the source file on the FTP server.</param>
		/// <param name="destinationPath">The path of the destination file. You must specify the complete
		/// path, including a new filename.</param>
		/// <exception cref="ArgumentNullException"><paramref name="destinationFtpServer"/> was a null reference (Nothing in Visual Basic).</exception>
		public Task RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath, string destinationPath)
		{
			return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath,
				OnRemoteCopyCompleted, null);
		}

		#endregion Overloads

		#region Command Response

		/// <summary>
		/// Occurs when a command is sent to the server.
		/// </summary>
		[Description("Occurs when a command is sent to the server.")]
		public event CommandResponseEventHandler CommandResponse
		{
			add { ac += value; }
			remove { ac -= value; }
		}

		/// <summary>
		/// Raises the <see cref="CommandResponse"/> event.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">A <see cref="CommandResponseEventArgs"/> that contains the event data.</param>
		protected virtual void OnCommandResponse(object sender, CommandResponseEventArgs e)
		{
			SendOrPostCallback raiseEvent = null;

			var eh = ac;
			if(eh != null)
			{
				// If asynchronous operation,
				if(((AsyncEventArgs) e).AsyncOp != null)
				{
					// Call event safely across thread boundary
					SynchronizationContext sc = ((AsyncEventArgs) e).AsyncOp.SynchronizationContext;
					if (raiseEvent == null)
					{
						raiseEvent = delegate(object param0)
						{
							eh(sender, e);
						};
					}
					sc.Send(raiseEvent, null);
				}
				else
				{     // Not asynchronous, just call method directly.
					eh(sender, e);
				}
			}
		}

		#endregion Command Response

		#region State Change

		/// <summary>
		/// Occurs when the state of the file system has changed.
		/// </summary>
		public new event RemoteFileSystemStateChangedEventHandler StateChanged
		{
			add { ad += value; }
			remove { ad -= value; }
		}

		/// <summary>
		/// Raises the <see cref="StateChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="RemoteFileSystemStateChangedEventArgs"/> that contains the event data.</param>
		protected virtual void OnStateChanged(RemoteFileSystemStateChangedEventArgs e)
		{
			SendOrPostCallback raiseEvent = null;

	// Inform user interface, if any
	var eh = ad;
			if(eh != null)
			{
				// If asynchronous operation,
				if(((AsyncEventArgs) e).AsyncOp != null)
				{
					// Call event safely across thread boundary
					SynchronizationContext sc =((AsyncEventArgs) e).AsyncOp.SynchronizationContext;
					if (raiseEvent == null)
					{
						raiseEvent = delegate(object param0)
						{
							eh(this, e);
						};
					}
					sc.Send(raiseEvent, null);
				}
				else
				{     // Not asynchronous, just call method directly.
					eh(this, e);
				}
			}
		}

		#endregion State Change

		#region FtpListItemReceived

		/// <summary>
		/// Occurs when a list item was received from the FTP server.
		/// </summary>
		public event FtpListItemReceivedEventHandler ListItemReceived
		{
			add { c_X1E += value; }
			remove { c_X1E -= value; }
		}

		#endregion FtpListItemReceived

		#region Certificate Received

		/// <summary>
		/// Occurs when an FTP server's certificate was received and verified.
		/// </summary>
		[Description("Occurs when an FTP server's certificate was received and verified.")]
		public event CertificateReceivedEventHandler CertificateReceived
		{
			add { ae += value; }
			remove { ae -= value; }
		}

		#endregion
	}
}
