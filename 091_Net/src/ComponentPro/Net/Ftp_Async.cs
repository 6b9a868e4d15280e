using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using System.Threading.Tasks;
using System.IO;


using ComponentPro.ComponentModel;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net.Security;
using ComponentPro.Text;
using ComponentPro.Collections.Generic;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net
{
	#region Ftp Class

	public partial class Ftp : FileSystem
	{
		/// <summary>
		/// Runs a queued background operation on the worker side. The asyncId picks the synchronous
		/// method, and args must hold the values that id expects, in the order and types cast
		/// below; a wrong order or type fails with InvalidCastException. Void operations return
		/// null, and an id not listed here throws ArgumentException.
		/// </summary>
		private static Object DotNetAsyncHandler(Object target, AsyncOperation op, int asyncId, params Object[] args)
		{
			Ftp self = (Ftp)target;
			// Some CopyToSync overloads take the byte counter by ref, so these locals must exist.
			// Their values are never read after the call.
			Int64 uploadedBytes = 0;
			Int64 downloadedBytes = 0;
			switch ((AsyncIds)asyncId)
			{
				case AsyncIds.GetNameList:
					return self.GetNameList((String)args[0], FtpListingType.List, (SearchCondition)args[1], op);
				case AsyncIds.AppendFile:
					// The APPE command is stored on the instance before the copy runs. Nothing
					// here resets it afterwards, so it stays set until another case assigns a new
					// value.
					self.transferUniqueNameAllowedCommand = "APPE";
					// Expects args as [0] local path, [1] remote path, [2] local offset, [3]
					// length. The remote offset is always 0.
					return new DiskFileSystem().CopyToSync(null, (String)args[0], (Int64)(args[2]), self, null, (String)args[1], 0L, (Int64)(args[3]), op);
				case AsyncIds.AppendFileWithStream:
					// Same argument layout as the file append, but [0] is the source stream.
					self.transferUniqueNameAllowedCommand = "APPE";
					return CopyToSync((Stream)(args[0]), (Int64)(args[2]), self, null, (String)args[1], 0L, (Int64)(args[3]), op);
				case AsyncIds.BinaryTransfer:
					return self.BinaryTransfer(op);
				case AsyncIds.Flush:
					return self.Flush((Int32)args[0], op);
				case AsyncIds.SecureConnection:
					self.SecureConnection((SslConfigBase)args[0], (FtpSslExplicitAuthType)args[1], op);
					return null;
				case AsyncIds.RenameFile:
					self.RenameFile((String)args[0], (String)args[1], op);
					return null;
				case AsyncIds.TransferFiles:
					// Symlinks are always skipped and the two trailing values are fixed at 0 and
					// false. Callers cannot change them through this id.
					self.TransferFiles((String)args[0], (IEnumerable)args[1], (String)args[2], (Boolean)args[3], (Boolean)args[4], (SearchCondition)args[5], SymlinksResolveAction.Skip, 0, false, op);
					return null;
				case AsyncIds.Authenticate:
					return self.Authenticate((String)args[0], (String)args[1], (String)args[2], op);
				case AsyncIds.Disconnect:
					self.Disconnect(op);
					return null;
				case AsyncIds.Connect:
					// Expects [0] host, [1] port as Int32, [2] security mode. The explicit auth
					// type comes from the instance config, not from args.
					self.Connect((String)args[0], (Int32)args[1], null, (SslSecurityMode)args[2], self.config.SslExplicitAuthType, op);
					return null;
				case AsyncIds.Logout:
					self.Logout(op);
					return null;
				case AsyncIds.GetSystemName:
					// Sends SYST and returns the raw reply with its numeric response code
					// stripped.
					return Validator.StripResponseCode(self.SendCommand("SYST", op).RawResponse);
				case AsyncIds.SendFtpCommand:
					// Always prefixes the caller's text with "SITE ", so only SITE subcommands can
					// be sent through this id.
					return self.SendCommand("SITE " + (String)args[0], op).RawResponse;
				case AsyncIds.SetPosInNameStream:
					return self.SetPosInNameStream((String)args[0], (SeekOrigin)args[1], (Int64)(args[2]), op);
				case AsyncIds.SetPosInDataStream:
					return self.SetPosInDataStream((String)args[0], (SeekOrigin)args[1], (Int64)(args[2]), op);
				case AsyncIds.ClearCommandChannel:
					// Sends NOOP; the reply is discarded.
					self.SendCommand("NOOP", op);
					return null;
				case AsyncIds.UploadFile:
					return CopyToSync(new DiskFileSystem(), null, (String)args[0], self, (String)args[1], ref uploadedBytes, op);
				case AsyncIds.UploadStream:
					return CopyToSync((Stream)args[0], self, (String)args[1], op);
				case AsyncIds.DownloadFile:
					return CopyToSync(self, null, (String)args[0], new DiskFileSystem(), (String)args[1], ref downloadedBytes, op);
				case AsyncIds.UploadFileWithOffsets:
					// The argument order differs from the append case: [0] remote path, [1] local
					// path, [2] remote offset, [3] local offset, [4] length. Example: args of
					// ("/r.bin", "l.bin", 100, 0, 50) copy 50 bytes from local offset 0 into the
					// remote file at offset 100.
					return new DiskFileSystem().CopyToSync(null, (String)args[1], (Int64)(args[3]), self, null, (String)args[0], (Int64)(args[2]), (Int64)(args[4]), op);
				case AsyncIds.UploadStreamWithOffsets:
					// Expects [0] remote path, [1] source stream, [2] remote offset, [3] length.
					// The stream is read from offset 0.
					return CopyToSync((Stream)args[1], 0L, self, null, (String)args[0], (Int64)(args[2]), (Int64)(args[3]), op);
				case AsyncIds.DownloadFileWithOffsets:
					// Expects [0] remote path, [1] local path, [2] remote offset, [3] local
					// offset, [4] length.
					return self.CopyToSync(null, (String)args[0], (Int64)(args[2]), new DiskFileSystem(), null, (String)args[1], (Int64)(args[3]), (Int64)(args[4]), op);
				case AsyncIds.DownloadStreamWithOffsets:
					return self.CopyToSync(null, (String)args[0], (Stream)args[1], (Int64)(args[2]), (Int64)(args[3]), op);
				case AsyncIds.UploadFileUniqueName:
					// STOU is stored before the copy. "/UndefinedName" fills the destination path
					// slot, and -1 is the same length the append overloads pass when no length is
					// given.
					self.transferUniqueNameAllowedCommand = "STOU";
					new DiskFileSystem().CopyToSync(null, (String)args[0], 0L, self, null, "/UndefinedName", 0L, -1L, op);
					// The result is the description text of the last command reply, passed through
					// the null check, not the path argument.
					return Validator.CheckStringForNull(self.lastCommandResult.Description);
				case AsyncIds.UploadDataUniqueName:
					self.transferUniqueNameAllowedCommand = "STOU";
					// Same as the file case, but the data comes from the stream in [0], read from
					// offset 0.
					CopyToSync((Stream)args[0], 0L, self, null, "/UndefinedName", 0L, -1L, op);
					return Validator.CheckStringForNull(self.lastCommandResult.Description);
				case AsyncIds.RecoverTransfer:
					self.RecoverTransfer((String)args[0], op);
					return null;
				case AsyncIds.UpgradeConnection:
					return self.UpgradeConnection(op);
				case AsyncIds.TransferBetweenServers:
					// Expects [0] the other Ftp instance, [1] and [2] the two paths. This instance
					// is passed before args[0] in the call.
					TransferBetweenServers((String)args[1], (String)args[2], self, (Ftp)args[0], op);
					return null;
				default:
					throw new ArgumentException(String.Format("Unexpected async method id: {0} of {1}.", asyncId, "Ftp"));
			}
		}

		#region AppendFileCompleted Event

		/// <summary>
		/// Occurs when an asynchronous <see cref="AppendFileAsync(Stream,String,ExtendedAsyncCompletedEventHandler{Int64},Object)">AppendFileAsync</see> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous AppendFileAsync operation completes.")]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<Int64> AppendFileCompleted;

		/// <summary>
		/// Raises the <see cref="AppendFileCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event arguments.</param>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnAppendFileCompleted(Object sender, ExtendedAsyncCompletedEventArgs<Int64> e)
		{
			// Copying the handler to a local keeps it from becoming null between the check and the
			// call if a subscriber detaches on another thread.
			ExtendedAsyncCompletedEventHandler<Int64> del = AppendFileCompleted;
			if (del != null)
			{
				del(sender, e);
			}
		}

		#region AppendFileAsync

		/// <summary>
		/// Copies data from a stream appending it at the end of an FTP server's file.
		/// </summary>
		/// <param name="sourceStream">A stream to copy from.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="callback">Event handler to invoke when asynchronous operation completes.</param>
		/// <param name="userState">The user state object.</param>
		public Task<Int64> AppendFileAsync(Stream sourceStream, String remotePath, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null)
		{
			// Offset 0 and length -1 are the defaults used when the caller gives neither.
			return AppendFileAsync(sourceStream, remotePath, 0L, -1L, callback, userState);
		}

		/// <summary>
		/// Copies data from a stream appending it at the end of an FTP server's file.
		/// </summary>
		/// <param name="sourceStream">A stream to copy from.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="userState">The user state object.</param>
		public Task<Int64> AppendFileAsync(Stream sourceStream, String remotePath, Object userState = null)
		{
			// With no callback given, completion is routed through OnAppendFileCompleted, which
			// raises AppendFileCompleted.
			return AppendFileAsync(sourceStream, remotePath, OnAppendFileCompleted, userState);
		}

		/// <summary>
		/// Copies a specified number of bytes from the stream appending it at the end of an FTP server's file.
		/// </summary>
		/// <param name="sourceStream">A stream to copy from.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="length">The number of bytes to be copied.</param>
		/// <param name="callback">Event handler to invoke when asynchronous operation completes.</param>
		/// <param name="userState">The user state object.</param>
		public Task<Int64> AppendFileAsync(Stream sourceStream, String remotePath, Int64 length, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null)
		{
			// The stream is read from offset 0.
			return AppendFileAsync(sourceStream, remotePath, 0L, length, callback, userState);
		}

		/// <summary>
		/// Copies a specified number of bytes from the stream appending it at the end of an FTP server's file.
		/// </summary>
		/// <param name="sourceStream">A stream to copy from.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="length">The number of bytes to be copied.</param>
		/// <param name="userState">The user state object.</param>
		public Task<Int64> AppendFileAsync(Stream sourceStream, String remotePath, Int64 length, Object userState = null)
		{
			// Completion raises AppendFileCompleted.
			return AppendFileAsync(sourceStream, remotePath, length, OnAppendFileCompleted, userState);
		}

		/// <summary>
		/// Writes the specified number of bytes from the stream at the specified offset appending them at the end of an FTP server's file.
		/// </summary>
		/// <param name="sourceStream">A stream to copy from.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="localOffset">The position in the source stream, from which the copying should start.</param>
		/// <param name="length">The number of bytes to be copied.</param>
		/// <param name="userState">The user state object.</param>
		public Task<Int64> AppendFileAsync(Stream sourceStream, String remotePath, Int64 localOffset, Int64 length, Object userState = null)
		{
			// Completion raises AppendFileCompleted.
			return AppendFileAsync(sourceStream, remotePath, localOffset, length, OnAppendFileCompleted, userState);
		}

		/// <summary>
		/// Copies data from a file appending it at the end of an FTP server's file.
		/// </summary>
		/// <param name="localPath">The local file path.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="callback">Event handler to invoke when asynchronous operation completes.</param>
		/// <param name="userState">The user state object.</param>
		public Task<Int64> AppendFileAsync(String localPath, String remotePath, ExtendedAsyncCompletedEventHandler<Int64> callback, Object userState = null)
		{
			// Offset 0 and length -1 are used here as in the stream overload.
			return AppendFileAsync(localPath, remotePath, 0L, -1L, callback, userState);
		}

		/// <summary>
		/// Copies data from a file appending it at the end of an FTP server's file.
		/// </summary>
		/// <param name="localPath">The local file path.</param>
		/// <param name="remotePath">The remote file path.</param>
		/// <param name="userState">The user state object.</param>
		public Task<Int64> AppendFileAsync(String localPath, String remotePath, Object userState = null)
		{
			// Completion raises AppendFileCompleted.
			return AppendFileAsync(localPath, remotePath, OnAppendFileCompleted, userState);
		}

		/// <summary>
		/// Writes the specified number of bytes from a local file at the specified offset appending them at the end of an FTP server's file.
		/// </summary>
		/// <param name="localPath">The local file path.</param>
		/// <param name="remotePath">The file path to an FTP server.</param>
		/// <param name="localOffset">The position in the source file, from which the copying should start.</param>
		/// <param name="length">The number of bytes to be copied.</param>
		/// <param name="userState">The user state object.</param>
		public Task<Int64> AppendFileAsync(String localPath, String remotePath, Int64 localOffset, Int64 length, Object userState = null)
		{
			// Completion raises AppendFileCompleted.
			return AppendFileAsync(localPath, remotePath, localOffset, length, OnAppendFileCompleted, userState);
		}

		#endregion

		#endregion

		#region AuthenticateCompleted Event

		/// <summary>
		/// Occurs when an asynchronous <see cref="AuthenticateAsync(String,String,AsyncCompletedEventHandler,Object)">AuthenticateAsync</see> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous AuthenticateAsync operation completes.")]
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler AuthenticateCompleted;

		/// <summary>
		/// Raises the <see cref="AuthenticateCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event arguments.</param>
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnAuthenticateCompleted(Object sender, AsyncCompletedEventArgs e)
		{
			// Copying the handler to a local avoids a race with unsubscription between the null
			// check and the call.
			AsyncCompletedEventHandler del = AuthenticateCompleted;
			if (del != null)
			{
				del(sender, e);
			}
		}

		#region AuthenticateAsync

		/// <summary>
		/// Asynchronously authenticates the client on the server.
		/// </summary>
		/// <param name="userName">The username string.</param>
		/// <param name="password">The password string.</param>
		/// <param name="callback">Event handler to invoke when asynchronous operation completes.</param>
		/// <param name="userState">The user state object.</param>
		public Task AuthenticateAsync(String userName, String password, AsyncCompletedEventHandler callback, Object userState = null)
		{
			// The cast to String picks the account overload, so that null is not read as a handler
			// or user state.
			return AuthenticateAsync(userName, password, (String)null, callback, userState);
		}

		/// <summary>
		/// Asynchronously authenticates the client on the server.
		/// </summary>
		/// <param name="userName">The username string.</param>
		/// <param name="password">The password string.</param>
		/// <param name="userState">The user state object.</param>
		public Task AuthenticateAsync(String userName, String password, Object userState = null)
		{
			// With no callback given, completion raises AuthenticateCompleted.
			return AuthenticateAsync(userName, password, OnAuthenticateCompleted, userState);
		}

		/// <summary>
		/// Asynchronously authenticates the client on the server.
		/// </summary>
		/// <param name="userName">The username string.</param>
		/// <param name="password">The password string.</param>
		/// <param name="account">The account string.</param>
		/// <param name="userState">The user state object.</param>
		public Task AuthenticateAsync(String userName, String password, String account, Object userState = null)
		{
			// Completion raises AuthenticateCompleted.
			return AuthenticateAsync(userName, password, account, OnAuthenticateCompleted, userState);
		}

		#endregion

		#endregion

		#region ClearCommandChannelCompleted Event

		/// <summary>
		/// Occurs when an asynchronous <see cref="ClearCommandChannelAsync(AsyncCompletedEventHandler,Object)">ClearCommandChannelAsync</see> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ClearCommandChannelAsync operation completes.")]
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler ClearCommandChannelCompleted;

		/// <summary>
		/// Raises the <see cref="ClearCommandChannelCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event arguments.</param>
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnClearCommandChannelCompleted(Object sender, AsyncCompletedEventArgs e)
		{
			// Copying the handler to a local avoids a race with unsubscription between the null
			// check and the call.
			AsyncCompletedEventHandler del = ClearCommandChannelCompleted;
			if (del != null)
			{
				del(sender, e);
			}
		}

		#region ClearCommandChannelAsync

		/// <summary>
		/// Sends NOOP command to FTP server to clear the command channel.
		/// </summary>
		/// <param name="userState">The user state.</param>
		public Task ClearCommandChannelAsync(Object userState = null)
		{
			// Completion raises ClearCommandChannelCompleted.
			return ClearCommandChannelAsync(OnClearCommandChannelCompleted, userState);
		}

		#endregion

		#endregion

		#region ConnectCompleted Event
		/// <summary>
		/// Occurs when an asynchronous <see cref="ConnectAsync(string,int,SslSecurityMode,AsyncCompletedEventHandler,Object)">ConnectAsync</see> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ConnectAsync operation completes.")]
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler ConnectCompleted;

		/// <summary>
		/// Raises the <see cref="ConnectCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event arguments.</param>
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnConnectCompleted(Object sender, AsyncCompletedEventArgs e)
		{
			// Copying the handler to a local avoids a race with unsubscription between the null
			// check and the call.
			AsyncCompletedEventHandler del = ConnectCompleted;
			if (del != null)
			{
				del(sender, e);
			}
		}

		#region ConnectAsync
		/// <summary>
		/// Asynchronously connects to a specified FTP server on a specified port.
		/// </summary>
		/// <param name="serverName">The server name string.</param>
		/// <param name="serverPort">A port number.</param>
		/// <param name="callback">Event handler to invoke when asynchronous operation completes.</param>
		/// <param name="userState">The user state object.</param>
		public Task ConnectAsync(String serverName, Int32 serverPort, AsyncCompletedEventHandler callback, Object userState = null)
		{
			// With no mode given, the connection uses SslSecurityMode.None.
			return ConnectAsync(serverName, serverPort, SslSecurityMode.None, callback, userState);
		}

		/// <summary>
		/// Asynchronously connects to a specified FTP server on a specified port.
		/// </summary>
		/// <param name="serverName">The server name string.</param>
		/// <param name="serverPort">A port number.</param>
		/// <param name="userState">The user state object.</param>
		public Task ConnectAsync(String serverName, Int32 serverPort, Object userState = null)
		{
			// Completion raises ConnectCompleted.
			return ConnectAsync(serverName, serverPort, OnConnectCompleted, userState);
		}

		/// <summary>
		/// Asynchronously connects to a specified FTP server on a specified port using a FTP security level.
		/// </summary>
		/// <param name="serverName">The server name string.</param>
		/// <param name="serverPort">A port number.</param>
		/// <param name="security">An <see cref="SslSecurityMode"/> value.</param>
		/// <param name="userState">The user state object.</param>
		public Task ConnectAsync(String serverName, Int32 serverPort, SslSecurityMode security, Object userState = null)
		{
            // Completion raises ConnectCompleted.
            return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, userState);
		}
		#endregion

		#endregion

		#region DisconnectCompleted Event

		/// <summary>
		/// Occurs when an asynchronous <see cref="DisconnectAsync(AsyncCompletedEventHandler,Object)">DisconnectAsync</see> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous DisconnectAsync operation completes.")]
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler DisconnectCompleted;

		/// <summary>
		/// Raises the <see cref="DisconnectCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event arguments.</param>
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnDisconnectCompleted(Object sender, AsyncCompletedEventArgs e)
		{
			// Copying the handler to a local avoids a race with unsubscription between the null
			// check and the call.
			AsyncCompletedEventHandler del = DisconnectCompleted;
			if (del != null)
			{
				del(sender, e);
			}
		}

		#region DisconnectAsync

		/// <summary>
		/// Asynchronously closes a connection to a Ftp server and releases the resources associated with an <see cref="Ftp"/> object.
		/// </summary>
		/// <param name="userState">The user state object.</param>
		public Task DisconnectAsync(Object userState = null)
		{
			// Completion raises DisconnectCompleted.
			return DisconnectAsync(OnDisconnectCompleted, userState);
		}

		#endregion

		#endregion

		#region FlushCompleted Event

		/// <summary>
		/// Occurs when an asynchronous <see cref="FlushAsync(Int32,ExtendedAsyncCompletedEventHandler{FtpResponse},Object)">FlushAsync</see> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous FlushAsync operation completes.")]
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<FtpResponse> FlushCompleted;

		/// <summary>
		/// Raises the <see cref="FlushCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event arguments.</param>
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnFlushCompleted(Object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
		{
			// Copying the handler to a local avoids a race with unsubscription between the null
			// check and the call.
			ExtendedAsyncCompletedEventHandler<FtpResponse> del = FlushCompleted;
			if (del != null)
			{
				del(sender, e);
			}
		}

		#region FlushAsync

		/// <summary>
		/// Makes the <see cref="Ftp"/> object to continue command sending/receiving after the response timed out.
		/// </summary>
		/// <param name="timeout">An amount of time in milliseconds to wait for the server response.</param>
		/// <param name="userState">The user state object.</param>
		public Task FlushAsync(Int32 timeout, Object userState = null)
		{
			// The timeout is in milliseconds. Completion raises FlushCompleted.
			return FlushAsync(timeout, OnFlushCompleted, userState);
		}

		#endregion

		#endregion

		#region UpgradeConnectionCompleted Event

		/// <summary>
		/// Occurs when an asynchronous <see cref="UpgradeConnectionAsync(AsyncCompletedEventHandler,Object)">UpgradeConnectionAsync</see> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous UpgradeConnectionAsync operation completes.")]
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler UpgradeConnectionCompleted;

		/// <summary>
		/// Raises the <see cref="UpgradeConnectionCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event arguments.</param>
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnUpgradeConnectionCompleted(Object sender, AsyncCompletedEventArgs e)
		{
			// Copying the handler to a local avoids a race with unsubscription between the null
			// check and the call.
			AsyncCompletedEventHandler del = UpgradeConnectionCompleted;
			if (del != null)
			{
				del(sender, e);
			}
		}

		#region UpgradeConnectionAsync

		/// <summary>
		/// Asynchronously upgrades the connection to SSL/TLS.
		/// </summary>
		/// <param name="userState">The user state object.</param>
		public Task UpgradeConnectionAsync(Object userState = null)
		{
			// Completion raises UpgradeConnectionCompleted.
			return UpgradeConnectionAsync(OnUpgradeConnectionCompleted, userState);
		}

		#endregion

		#endregion

		#region GetSystemNameCompleted Event
        /// <summary>
        /// Occurs when an asynchronous <see cref="GetSystemNameAsync(ExtendedAsyncCompletedEventHandler{String},Object)">GetSystemNameAsync</see> operation completes.
        /// </summary>
		[Description("Occurs when an asynchronous GetSystemNameAsync operation completes.")]
        [Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<String> GetSystemNameCompleted;

		/// <summary>
		/// Raises the <see cref="GetSystemNameCompleted"/> event.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event arguments.</param>
		[Browsable(false), EditorBrowsableAttribute(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnGetSystemNameCompleted(Object sender, ExtendedAsyncCompletedEventArgs<String> e)
		{
			// Copying the handler to a local avoids a race with unsubscription between the null
			// check and the call.
			ExtendedAsyncCompletedEventHandler<String> del = GetSystemNameCompleted;
			if (del != null)
			{
				del(sender, e);
			}
		}

        #region GetSystemNameAsync

		/// <summary>
		/// Asynchronously sends the SYST command to FTP server querying the server operating system type.
		/// </summary>
		/// <param name="userState">The user state object.</param>
		public Task<String> GetSystemNameAsync(Object userState = null)
		{
			// Completion raises GetSystemNameCompleted.
			return GetSystemNameAsync(OnGetSystemNameCompleted, userState);
		}

		#endregion

		#endregion
	}

	#endregion
}
