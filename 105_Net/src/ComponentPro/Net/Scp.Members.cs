/*
 * Connects the Scp client over SSH, raises its events, checks transfer arguments, downloads a
 * remote folder tree, and gives its Task methods a callback form. Connecting builds a
 * SecureShellConnection, forwards the client's handlers to it and negotiates. Only then does it
 * record the connection and server details under _synchObject, and the state ends at Connected, or
 * back at Disconnected on failure. The folder download drives an scp exec session one message at a
 * time and keeps track of the matching local folder as it goes. Each callback method packs its
 * arguments positionally with an Operation id for AsyncHelper.RunAsync.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>The encoding of the names in SCP commands when none is set: UTF-8, the server's names' and the exec command's.</summary>
	internal static class AnsiEncoding
	{
		public static readonly System.Text.Encoding Default = System.Text.Encoding.UTF8;
	}

	// The members of Scp that its other files call and no file holds, written from their callers: the licence check
	// and defaults, connect, the events, the argument checks, the tree download over "scp -r -f" and the callback forms
	// of the Task methods, which run through the dispatcher DoRemoteFileSystemOperation of Scp.cs.
	public partial class Scp
	{
		private WebProxyEx _proxy;
		/// <summary>
		/// Holds Environment.TickCount milliseconds from the last UpdateActivity call. TickCount is
		/// an int that wraps after about 24.9 days, so the difference of two readings stays right
		/// across a wrap but comparing their order does not.
		/// </summary>
		private int _lastActivity;

		/// <summary>Checks the licence (104's Sftp manager, as 104's Scp constructor does) and sets the defaults.</summary>
		private void Initialize()
		{
			// The licence is checked before any default is set, so a failed check throws out of
			// construction with no config in place.
			ComponentPro.Licensing.Sftp.UltimateLicenseManager.VerifyLicense();
			_config = new ScpConfig();
		}

		/// <summary>Connects the SSH transport and negotiates the session; authentication is a separate step.</summary>
		private void ConnectWithRebirthing(string serverName, int serverPort, SecureShellConfig config, AsyncOperation asyncOp)
		{
			// Saved before any check, so the last attempted server, port and config stay recorded
			// even when this call then fails.
			_connectionParameters = new object[] { serverName, serverPort, config };
			// Refuses to connect after Dispose, and refuses a client that already holds a
			// connection.
			lock (_synchObject)
			{
				CheckDisposed();
				if (_connection != null)
					throw new InvalidOperationException("Already connected to the server.");
			}
			SetState(RemoteFileSystemState.Connecting, asyncOp);
			SecureShellConnection connection = new SecureShellConnection(serverName, serverPort, _proxy);
			try
			{
				connection.Timeout = _timeout;
				connection.Encoding = _ansiEncoding;
				if (config != null)
					connection.Parameters = config;
				// Only events that have a handler at this moment are forwarded; a handler added to
				// the client after connecting is not wired to this connection. Each forwarder
				// re-raises the event with the Scp client as sender.
				if (Banner != null)
					connection.Banner += (sender, e) => Banner(this, e);
				if (HostKeyVerifying != null)
					connection.HostKeyVerifying += (sender, e) => HostKeyVerifying(this, e);
				if (KeyboardInteractiveAuthentication != null)
					connection.KeyboardInteractiveAuthentication += (sender, e) => KeyboardInteractiveAuthentication(this, e);
				if (PasswordChangeRequest != null)
					connection.PasswordChangeRequest += (sender, e) => PasswordChangeRequest(this, e);
				connection.Negotiate();
			}
			catch (Exception)
			{
				// On any failure the half-built connection is disposed and the state returns to
				// Disconnected, then the original exception is rethrown unchanged. _connection
				// stays null, so a new connect can be tried.
				connection.Dispose();
				SetState(RemoteFileSystemState.Disconnected, asyncOp);
				throw;
			}
			// These fields are filled in together under the lock, and only after negotiation
			// succeeded. The brand is worked out from the identification string the server sent.
			lock (_synchObject)
			{
				_connection = connection;
				_disconnectRequired = true;
				_serverName = serverName;
				_serverPort = serverPort;
				m_serverBrand = Sftp.IdentifyServerSynchronously(connection.ServerIdentification);
			}
			SetState(RemoteFileSystemState.Connected, asyncOp);
		}

		internal void EnsureActive()
		{
			CheckConnected();
		}

		internal void UpdateActivity()
		{
			_lastActivity = Environment.TickCount;
		}

		internal void LogTrace(TraceEventType type, TraceCategory category, string format, params object[] args)
		{
			LogWriteLine(type, category, format, args);
		}

		protected virtual void OnExecutingCommand(ScpExecutingCommandEventArgs e)
		{
			// The handler is copied to a local before the null test, so a handler removed on
			// another thread in between cannot cause a NullReferenceException. Every On method
			// here uses the same pattern.
			EventHandler<ScpExecutingCommandEventArgs> handler = ExecutingCommand;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnStateChanged(RemoteFileSystemStateChangedEventArgs e)
		{
			EventHandler<RemoteFileSystemStateChangedEventArgs> handler = StateChanged;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnReconnectionErrorChecking(ReconnectionErrorCheckingEventArgs e)
		{
			EventHandler<ReconnectionErrorCheckingEventArgs> handler = ReconnectionErrorChecking;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnReconnecting(ReconnectingEventArgs e)
		{
			EventHandler<ReconnectingEventArgs> handler = Reconnecting;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnReconnected(ReconnectedEventArgs e)
		{
			EventHandler<ReconnectedEventArgs> handler = Reconnected;
			if (handler != null)
				handler(this, e);
		}

		#region Argument checks

		/// <summary>
		/// Checks the local path by FileSystemPath's rules, then the remote path and range.
		/// </summary>
		private void ValidateUploadParams(string remotePath, string localPath, long offset, long length, long transmissionLength)
		{
			FileSystemPath.ValidateLocalPath(localPath, "localPath");
			ValidateRange(remotePath, offset, length);
		}

		private void ValidateUploadParams(string remotePath, Stream stream, long offset, long length)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			ValidateRange(remotePath, offset, length);
		}

		private void ValidateDownloadParams(string remotePath, string localPath, long offset, long length, long transmissionLength)
		{
			// A download gets the same checks as an upload, so the exceptions name the same
			// parameters.
			ValidateUploadParams(remotePath, localPath, offset, length, transmissionLength);
		}

		private void ValidateDownloadParams(string remotePath, Stream stream, long offset, long length)
		{
			ValidateUploadParams(remotePath, stream, offset, length);
		}

		/// <summary>A remote path, an offset of 0 or more and a length of -1 (to the end) or more.</summary>
		private void ValidateRange(string remotePath, long offset, long length)
		{
			// Worked numbers: offset 0 with length -1 passes, offset 10 with length 0 passes, and
			// offset -1 or length -2 throws ArgumentOutOfRangeException.
			ValidatePath(remotePath, "remotePath");
			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset");
			if (length < -1)
				throw new ArgumentOutOfRangeException("length");
		}

		#endregion

		/// <summary>
		/// Downloads a remote folder and all it holds ("scp -r -f") into a local folder: a "D" message opens a folder,
		/// "E" closes it, "C" brings a file, "T" a time.
		/// </summary>
		internal FileSystemTransferStatistics TransferDataFromStreamToFileAll(string remoteDirectoryPath, string localDirectoryPath, AsyncOperation asyncOp)
		{
			// Only starting the exec command holds the client lock; the transfer loop runs without
			// it.
			ScpCommandConnection processor;
			lock (_synchObject)
				processor = BeginExecCommand(TransferDirection.Download, remoteDirectoryPath, true, false, asyncOp);
			DiskFileSystem disk = new DiskFileSystem();
			FileSystemTransferStatistics statistics = new FileSystemTransferStatistics();
			// current tracks the local folder that matches the sender's position in the tree,
			// starting at the target folder itself.
			string current = localDirectoryPath;
			try
			{
				// An Ok goes first to tell the remote scp to start sending.
				processor.SendCommand(new ScpMessage(ScpMessageType.Ok), true);
				ScpMessage cmd;
				// A null from ReceiveCommand ends the loop. Every message except a file is
				// acknowledged by the Ok at the bottom of the loop.
				while ((cmd = processor.ReceiveCommand(true)) != null)
				{
					switch (cmd.Command)
					{
						// Worked order from local folder L: D "a", then C "f.txt", then E. current
						// becomes L/a, f.txt is written to L/a/f.txt, and GetDirectoryName sets
						// current back to L.
						case ScpMessageType.Directory:
							current = Path.Combine(current, cmd.Filename);
							// CreateDirectory does nothing for a folder that already exists, so a
							// download into an existing tree merges into it.
							Directory.CreateDirectory(current);
							break;
						case ScpMessageType.EndDirectory:
							current = Path.GetDirectoryName(current);
							break;
						case ScpMessageType.File:
							// A file is acknowledged before its data is read. The continue below
							// skips the loop's trailing Ok for it.
							processor.SendCommand(new ScpMessage(ScpMessageType.Ok));
							string name = cmd.Filename;
							string local = Path.Combine(current, name);
							// The remote item is described with Normal attributes, the length the
							// C message gave, and MinValue as its time.
							ScpFileInfo remote = new ScpFileInfo(this, remoteDirectoryPath + "/" + name, FileAttributes.Normal, cmd.FileLength, DateTime.MinValue);
							ProgressFileItem item = FileSystemTransferStatistics.CreateStreamItem(asyncOp, this, remote, null, null, 0L, disk, null, local, null, 0L, cmd.FileLength);
							// File.Create replaces any local file of that name. The using block
							// closes it even when ReceiveFile throws.
							using (Stream output = File.Create(local))
								processor.ReceiveFile(asyncOp, ref name, cmd, output, item);
							// Counts one file and cmd.FileLength bytes, the length the message
							// announced.
							statistics.UpdateByFileCopied(cmd.FileLength);
							continue;
					}
					processor.SendCommand(new ScpMessage(ScpMessageType.Ok));
				}
			}
			finally
			{
				// The command connection is closed whether the loop ends normally or through an
				// exception. A failure still propagates, and then no statistics are returned.
				processor.Close();
			}
			return statistics;
		}

		#region Callback forms of the Task-based methods

		private Task Run(Operation operation, AsyncCompletedEventHandler callback, object userState, params object[] args)
		{
			// The Operation is passed as its int value, so DoRemoteFileSystemOperation receives
			// the enum's numbering.
			return AsyncHelper.RunAsync(this, callback, userState, DoRemoteFileSystemOperation, (int)operation, args);
		}

		private Task<T> Run<T>(Operation operation, ExtendedAsyncCompletedEventHandler<T> callback, object userState, params object[] args)
		{
			return AsyncHelper.RunAsync<T>(this, callback, userState, DoRemoteFileSystemOperation, (int)operation, args);
		}

		private Task<T> RunFunc<T>(Func<AsyncOperation, T> method, ExtendedAsyncCompletedEventHandler<T> callback, object userState)
		{
			// Runs any method through the same AsyncHelper path. The id is 0, and the lambda calls
			// method with the operation alone, ignoring owner, id and args.
			return AsyncHelper.RunAsync<T>(this, callback, userState, (owner, asyncOp, id, args) => method(asyncOp), 0);
		}

		public Task ConnectAsync(string serverName, int serverPort, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(Operation.Connect, callback, userState, serverName, serverPort);
		}

		public Task DisconnectAsync(AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(Operation.Disconnect, callback, userState);
		}

		public Task KeepAliveAsync(AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(Operation.KeepAlive, callback, userState);
		}

		public Task ReuseConnectionAsync(SecureShellConnection connection, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(Operation.ReuseConnection, callback, userState, connection);
		}

		public Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword, ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> callback, object userState = null)
		{
			return Run(Operation.ChangePassword, callback, userState, userName, oldPassword, newPassword);
		}

		public Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState = null)
		{
			// Every Authenticate form fills the same four slots in order: user, password, key and
			// handler, with null for those a form lacks.
			return Run(Operation.Authenticate, callback, userState, userName, password, null, keyboardInteractiveAuthenticationHandler);
		}

		public Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(Operation.Authenticate, callback, userState, userName, password, privateKey, null);
		}

		public Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(Operation.Authenticate, callback, userState, userName, null, privateKey, null);
		}

		public Task AuthenticateAsync(string userName, string password, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(Operation.Authenticate, callback, userState, userName, password, null, null);
		}

		private Task<long> UploadFileAsyncInternal(string remotePath, Stream sourceStream, long offset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return Run(Operation.UploadStream, callback, userState, remotePath, sourceStream, offset, length);
		}

		private Task<long> UploadFileAsyncInternal(string remotePath, string localPath, long localOffset, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// This form receives localOffset before remoteOffset but passes remoteOffset first,
			// the same order the download form uses.
			return Run(Operation.UploadFile, callback, userState, remotePath, localPath, remoteOffset, localOffset, length);
		}

		private Task<long> DownloadFileAsyncInternal(string remotePath, Stream outputStream, long offset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return Run(Operation.DownloadStream, callback, userState, remotePath, outputStream, offset, length);
		}

		private Task<long> DownloadFileAsyncInternal(string remotePath, string localPath, long remoteOffset, long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return Run(Operation.DownloadFile, callback, userState, remotePath, localPath, remoteOffset, localOffset, length);
		}

		public Task<FileSystemTransferStatistics> DownloadAsync(string remoteDirectoryPath, string localDirectoryPath, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
		{
			return Run(Operation.Download, callback, userState, remoteDirectoryPath, localDirectoryPath);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localPath, bool includeBaseDirectory, IEnumerable localFilesToTransfer,
			string remotePath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
		{
			// A local upload is the general upload with a new DiskFileSystem as the source.
			return UploadAsync(new DiskFileSystem(), localPath, includeBaseDirectory, localFilesToTransfer, remotePath, options, callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourcePath, bool includeBaseDirectory, IEnumerable sourceFilesToTransfer,
			string remotePath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
		{
			// The transfer runs as a RunFunc lambda rather than an Operation id, with this client
			// as the destination of FileSystem.Main_Transfer.
			return RunFunc(asyncOp => FileSystem.Main_Transfer(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, null,
				this, remotePath, options, 1, true, asyncOp), callback, userState);
		}

		#endregion
	}
}
