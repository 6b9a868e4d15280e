using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;

namespace ComponentPro.Net
{
	/// <summary>The trace categories the client writes under.</summary>
	internal enum TraceCategory { General, Send, Sent, Receive, Received }

	/// <summary>The event ids of the client's trace lines.</summary>
	internal enum TraceEventId { General }

	// The members of Sftp that its other files call and no file holds, written from their callers: the trace calls,
	// the state checks, connect, authenticate and shutdown, the low-level operations the FileSystem overrides run,
	// and the callback forms of the Task-based methods, which run through the async dispatcher of Sftp.AsyncMethods.cs.
	public partial class Sftp
	{
		#region Trace

		internal void TraceLog(TraceEventType type, int id, string format, params object[] args)
		{
			XTrace.WriteLine(this, type, "Sftp", format, args);
		}

		internal void LogMessage(TraceEventType type, int id, string format, params object[] args)
		{
			XTrace.WriteLine(this, type, "Sftp", format, args);
		}

		internal void Log(TraceEventType type, TraceCategory category, string format, params object[] args)
		{
			XTrace.WriteLine(this, type, category.ToString(), format, args);
		}

		internal void WriteTrace(TraceEventType type, TraceCategory category, string format, params object[] args)
		{
			XTrace.WriteLine(this, type, category.ToString(), format, args);
		}

		internal void WriteTrace(TraceEventType type, TraceEventId id, string format, params object[] args)
		{
			XTrace.WriteLine(this, type, "General", format, args);
		}

		#endregion

		#region State checks and events

		/// <summary>An SFTP session is open (the client is connected and authenticated).</summary>
		void CheckConnected()
		{
			CheckStateAndSocket();
		}

		void FsCheckReady() { CheckStateAndSocket(); }

		void CheckState() { CheckStateAndSocket(); }

		void CheckReady() { CheckStateAndSocket(); }

		/// <summary>The SSH connection is there.</summary>
		void CheckSession() { CheckStateAndReady(); }

		void FsCheckConnection() { CheckStateAndReady(); }

		/// <summary>The server's OS is known once the session is open.</summary>
		void CheckAndGetServerOs() { CheckStateAndSocket(); }

		/// <summary>
		/// Sets attributes on the given items, or on the items of a folder that match the condition (and, recursively,
		/// on those in its subfolders); counts each item set as a file processed.
		/// </summary>
		FileSystemTransferStatistics SetMultipleFilesAttributesSync(string remotePath, IEnumerable filesToSet, SftpFileAttributes attributes,
			bool buildTree, bool recursive, SearchCondition searchCondition, SymlinksResolveAction symlinksResolveAction,
			int threads, bool waitForThreads, AsyncOperation asyncOp)
		{
			FileSystemTransferStatistics statistics = new FileSystemTransferStatistics();
			SetAttributesOfItems(remotePath, filesToSet, attributes, recursive, searchCondition, statistics, asyncOp);
			return statistics;
		}

		void SetAttributesOfItems(string remotePath, IEnumerable items, SftpFileAttributes attributes, bool recursive,
			SearchCondition searchCondition, FileSystemTransferStatistics statistics, AsyncOperation asyncOp)
		{
			foreach (object item in items ?? ReadDirectoryItems(remotePath, null, asyncOp))
			{
				FileInfoBase info = item as FileInfoBase ?? GetInfo(ResolvePath(remotePath, (string)item, false), false, false, false, asyncOp);
				if (info == null || info.Name == "." || info.Name == "..")
					continue;
				if (info.IsDirectory && recursive)
					SetAttributesOfItems(info.FullName, null, attributes, true, searchCondition, statistics, asyncOp);
				if (searchCondition == null || searchCondition.Matches(info))
				{
					SetInfoImpl(info.FullName, attributes, asyncOp);
					statistics.UpdateByFileCopied();
				}
			}
		}

		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, object[] filesToSet, SftpFileAttributes attributes,
			bool buildTree, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
		{
			return Run(AsyncMethod.SetMultipleFilesAttributes, callback, userState, remotePath, filesToSet, attributes, buildTree, recursive, searchCondition);
		}

		/// <summary>An operation stopped by Cancel ends with OperationCanceledException.</summary>
		void CheckAsync(AsyncOperation asyncOp)
		{
			if (IsCanceling())
				throw new OperationCanceledException();
		}

		void ChangeState(RemoteFileSystemState state, AsyncOperation asyncOp) { SetState(state, asyncOp); }

		// The operation bookkeeping these name is done by Common's AsyncHelper, which runs every async method and
		// completes its operation; nothing is left for them to do.
		void FsClearOperationState() { }

		void RaiseThreadedAsyncOperationCompleted(AsyncOperation asyncOp, bool succeeded) { }

		void StartAsyncOp(AsyncOperation asyncOp, bool throwIfBusy) { }

		void FinishAsyncOp() { }

		protected virtual void OnStateChanged(RemoteFileSystemStateChangedEventArgs e)
		{
			EventHandler<RemoteFileSystemStateChangedEventArgs> handler = StateChanged;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnCommandResponse(CommandResponseEventArgs e)
		{
			EventHandler<CommandResponseEventArgs> handler = CommandResponse;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnReconnectionErrorChecking(ReconnectionErrorCheckingEventArgs e)
		{
			EventHandler<ReconnectionErrorCheckingEventArgs> handler = _reconnectionErrorChecking;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnReconnecting(ReconnectingEventArgs e)
		{
			EventHandler<ReconnectingEventArgs> handler = _reconnecting;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnReconnected(ReconnectedEventArgs e)
		{
			EventHandler<ReconnectedEventArgs> handler = _reconnected;
			if (handler != null)
				handler(this, e);
		}

		#endregion

		#region Connect, authenticate, shutdown

		/// <summary>Checks the licence (104's Sftp manager, as the other builds of this constructor do) and sets the defaults.</summary>
		void Initialize()
		{
			ComponentPro.Licensing.Sftp.UltimateLicenseManager.VerifyLicense();
			_Config = new SftpConfig();
			_timeout = _globalCommandTimeoutMs;
			_state = RemoteFileSystemState.Disconnected;
		}

		/// <summary>Connects the SSH transport and negotiates the session; authentication is a separate step.</summary>
		void CommonConnect(string serverNameOrIp, int serverPort, SecureShellConfig config, AsyncOperation asyncOp)
		{
			connectArgs = new object[] { serverNameOrIp, serverPort, config };
			SecureShellConnection connection;
			lock (_lockObj)
			{
				if (_state == RemoteFileSystemState.Disposed)
					throw new ObjectDisposedException(objectName);
				if (_connected || _driver != null)
					throw new InvalidOperationException("Already connected to the server.");
				SetState(RemoteFileSystemState.Connecting, asyncOp);
			}
			try
			{
				connection = new SecureShellConnection(serverNameOrIp, serverPort, proxy);
				connection.Timeout = _timeout;
				if (config != null)
					connection.Parameters = config;
				// The connection's events go to this client's handlers; one that nobody handles stays unset, so that the
				// core keeps its own default (a host key no handler judges is accepted).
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
			catch (SocketException ex)
			{
				SetState(RemoteFileSystemState.Disconnected, asyncOp);
				throw ReplaceException(ex, asyncOp);
			}
			catch (ProxySocketException ex)
			{
				SetState(RemoteFileSystemState.Disconnected, asyncOp);
				throw ReplaceException(ex);
			}
			catch (Exception)
			{
				SetState(RemoteFileSystemState.Disconnected, asyncOp);
				throw;
			}
			lock (_lockObj)
			{
				_driver = connection;
				ownsConnection = true;
				_connected = true;
				_ServerName = serverNameOrIp;
				_ServerPort = serverPort;
				_serverBrand = IdentifyServerSynchronously(connection.ServerIdentification);
			}
			SetState(RemoteFileSystemState.Connected, asyncOp);
		}

		void ConnectSync(string serverNameOrIp, int serverPort, SecureShellConfig config, AsyncOperation asyncOp)
		{
			CheckServerAndPort(ref serverNameOrIp, serverPort);
			CommonConnect(serverNameOrIp, serverPort, config, asyncOp);
		}

		void CommonAuthenticate(string userName, string password, SecureShellPrivateKey privateKey,
			KeyboardInteractiveAuthenticationEventHandler keyboardInteractive, AsyncOperation asyncOp)
		{
			if (password == null && privateKey == null && keyboardInteractive == null && KeyboardInteractiveAuthentication == null)
				throw new ArgumentException("Either private key or password must be specified.");
			AuthenticateImpl(userName, password, privateKey, keyboardInteractive, asyncOp);
		}

		void AuthenticateSync(string userName, string password, SecureShellPrivateKey privateKey,
			KeyboardInteractiveAuthenticationEventHandler keyboardInteractive, AsyncOperation asyncOp)
		{
			CommonAuthenticate(userName, password, privateKey, keyboardInteractive, asyncOp);
		}

		/// <summary>After authentication: opens the SFTP channel and session; the client is then authenticated.</summary>
		void CheckLowLevelCompatibility(AsyncOperation asyncOp)
		{
			OpenSftpSession(asyncOp);
		}

		void OpenSftpSession(AsyncOperation asyncOp)
		{
			CommonConnect(asyncOp);
			hasAuthentication = true;
		}

		/// <summary>The SFTP session is open: the home folder becomes the current one.</summary>
		void FsCompleteConnect(AsyncOperation asyncOp)
		{
			CommandConnect(asyncOp);
		}

		/// <summary>Takes an SSH connection that is connected and authenticated elsewhere.</summary>
		void SetConnection(SecureShellConnection connection, AsyncOperation asyncOp)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");
			ConnectSync(connection, asyncOp);
			SetState(RemoteFileSystemState.Idle, asyncOp);
		}

		void ReuseConnectionSync(SecureShellConnection connection, AsyncOperation asyncOp)
		{
			SetConnection(connection, asyncOp);
		}

		/// <summary>Closes the SFTP channel, and the SSH connection when it is the client's own, then clears the session.</summary>
		void ResetSession(AsyncOperation asyncOp, bool normalShutdown)
		{
			CommonShutdown(asyncOp, normalShutdown);
			ResetFields();
		}

		void FsDisconnect(AsyncOperation asyncOp)
		{
			ResetSession(asyncOp, true);
		}

		void DisconnectSync(AsyncOperation asyncOp)
		{
			FsDisconnect(asyncOp);
		}

		void CloseSuperSftpLowLevel(AsyncOperation asyncOp)
		{
			ResetSession(asyncOp, true);
		}

		void ExecuteKeepAlive(AsyncOperation asyncOp)
		{
			FsKeepAlive(asyncOp);
		}

		void KeepAliveSync(AsyncOperation asyncOp)
		{
			FsKeepAlive(asyncOp);
		}

		SocketException TestWhetherConnectionExists(AsyncOperation asyncOp)
		{
			return GetError(asyncOp);
		}

		/// <summary>A failure of a transfer is handled here when it is a lost connection and reconnecting is allowed: the client reconnects.</summary>
		bool TryHandlingException(Exception error, AsyncOperation asyncOp)
		{
			if (ReconnectionMaxRetries == 0 || !HandleReconnecting(error, asyncOp))
				return false;
			HandleReconnection(error, asyncOp);
			return true;
		}

		#endregion

		#region Paths

		/// <summary>Joins a relative path to the current remote folder and resolves "." and "..".</summary>
		string ResolvePath(string path)
		{
			return ResolvePath(null, path, false);
		}

		internal string ResolvePath(string basePath, string path, bool keepTrailingSeparator)
		{
			if (string.IsNullOrEmpty(path))
				path = ".";
			if (!path.StartsWith("/", StringComparison.Ordinal))
			{
				string dir = basePath ?? currentDirectory ?? "/";
				path = dir.EndsWith("/", StringComparison.Ordinal) ? dir + path : dir + "/" + path;
			}
			List<string> parts = new List<string>();
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0 || part == ".")
					continue;
				if (part == "..")
				{
					if (parts.Count > 0)
						parts.RemoveAt(parts.Count - 1);
				}
				else
					parts.Add(part);
			}
			string result = "/" + string.Join("/", parts.ToArray());
			if (keepTrailingSeparator && path.EndsWith("/", StringComparison.Ordinal) && result.Length > 1)
				result += "/";
			return result;
		}

		string ResolveSftpPath(string basePath, string path, bool keepTrailingSeparator)
		{
			return ResolvePath(basePath, path, keepTrailingSeparator);
		}

		/// <summary>The canonical form the server gives a folder path.</summary>
		string ResolveRemotePath(string remotePath, AsyncOperation asyncOp)
		{
			return GetMPath(remotePath, asyncOp);
		}

		#endregion

		#region Low-level operations

		SftpFileInfo GetRemoteFileProperties(string remotePath, bool includeExtended, bool followLinks, bool resolveLink, AsyncOperation asyncOp)
		{
			return GetInfo(remotePath, includeExtended, followLinks, resolveLink, asyncOp);
		}

		SftpFileInfo GetFileInfo(string remotePath, bool includeExtended, bool followLinks, bool resolveLink, AsyncOperation asyncOp)
		{
			SftpFileInfo info = GetInfo(remotePath, includeExtended, followLinks, resolveLink, asyncOp);
			if (info == null)
				throw new SftpException(2u, "No such file.");
			return info;
		}

		void SetCurrentDirectoryLowLevel(string path, AsyncOperation asyncOp)
		{
			ChangeWorkingDirectory(path, asyncOp);
		}

		string CreateDirectoryLowLevel(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			return ResolveRemotePath(path, item, asyncOp);
		}

		bool FileExistsLowLevel(string path, AsyncOperation asyncOp)
		{
			return ProbeRemoteFile(path, asyncOp);
		}

		bool DirectoryExistsLowLevel(string path, AsyncOperation asyncOp)
		{
			return ProbeRemoteDirectory(path, asyncOp);
		}

		void DeleteFileLowLevel(string path, ProgressFileItem item, AsyncOperation asyncOp)
		{
			SftpServerSession transport;
			lock (_lockObj)
			{
				CheckConnected();
				transport = sftpSession;
				path = GetAbsolutePath(path);
			}
			transport.DeleteFile(path, asyncOp);
		}

		/// <summary>The item's information, or null when there is none (as the FileSystem's callers expect).</summary>
		FileInfoBase GetItemInfoLowLevel(string path, AsyncOperation asyncOp)
		{
			return GetInfo(path, false, false, false, asyncOp);
		}

		DateTime GetLastWriteTimeLowLevel(string path, AsyncOperation asyncOp)
		{
			return GetFileDateTime(path, asyncOp);
		}

		void SetLastWriteTimeLowLevel(string path, DateTime time, AsyncOperation asyncOp)
		{
			SetFileLastWriteTime(path, time, asyncOp);
		}

		long GetFileLengthLowLevel(string path, AsyncOperation asyncOp)
		{
			return GetFileSize(path, asyncOp);
		}

		void SetAttributesLowLevel(string path, SftpFileAttributes attributes, AsyncOperation asyncOp)
		{
			SetInfoImpl(path, attributes, asyncOp);
		}

		void SetFileAttributesSync(string path, SftpFileAttributes attributes, AsyncOperation asyncOp)
		{
			SetAttributesInternal(path, attributes, asyncOp);
		}

		long TransferDataFromFileToStreamLowLevel(bool forComparison, ProgressFileItem item, Stream outputStream, AsyncOperation asyncOp)
		{
			return ReceiveFile(false, item, outputStream, asyncOp);
		}

		long TransferDataFromStreamToFileLowLevel(ProgressFileItem item, Stream sourceStream, AsyncOperation asyncOp)
		{
			return SendFile(item, sourceStream, asyncOp);
		}

		/// <summary>
		/// Lists a folder (or gives the one file a path names), raising ListItemReceived for each item; the items that
		/// match the condition are returned.
		/// </summary>
		FileInfoCollection ListDirectoryLowLevel(string path, string basePath, SearchCondition searchCondition, ListDirFlags flags, AsyncOperation asyncOp)
		{
			SftpFileInfoCollection list = new SftpFileInfoCollection();
			HashSet<string> names = new HashSet<string>();
			foreach (SftpFileInfo item in ReadDirectoryItems(path, searchCondition, asyncOp))
			{
				// A server that repeats an item in its listing has it listed once when SkipDuplicateItems is on.
				if (_Config.SkipDuplicateItems && !names.Add(item.Name))
					continue;
				EventHandler<SftpListItemReceivedEventArgs> handler = _listItemReceived;
				if (handler != null)
				{
					// A handler may leave the item out (Skip) or abort the listing (Cancel).
					SftpListItemReceivedEventArgs e = new SftpListItemReceivedEventArgs(item.GetListingLine(DateTime.Now), item, asyncOp);
					handler(this, e);
					if (e.Aborted)
						throw new FileSystemOperationCanceledException("The operation was canceled.", item);
					if (e.Ignored)
						continue;
				}
				if (item.Name == "." || item.Name == "..")
					continue;
				if ((flags & ListDirFlags.DirectoriesOnly) != 0 && !item.IsDirectory)
					continue;
				if (searchCondition == null || item.IsDirectory && (flags & ListDirFlags.AlwaysIncludeDirs) != 0
					|| searchCondition.Matches(item))
					list.Add(item);
			}
			return list;
		}

		string[] ListNameLowLevel(string path, SearchCondition searchCondition, AsyncOperation asyncOp)
		{
			List<string> names = new List<string>();
			foreach (SftpFileInfo item in ReadDirectoryItems(path, searchCondition, asyncOp))
				if (item.Name != "." && item.Name != ".." && (searchCondition == null || searchCondition.Matches(item)))
					names.Add(item.Name);
			return names.ToArray();
		}

		/// <summary>The raw listing lines of a folder (its items' long names).</summary>
		string[] InnerListName(string path, SearchCondition searchCondition, AsyncOperation asyncOp)
		{
			List<string> lines = new List<string>();
			foreach (SftpFileInfo item in ReadDirectoryItems(path, searchCondition, asyncOp))
				lines.Add(item.GetListingLine(DateTime.Now));
			return lines.ToArray();
		}

		List<SftpFileInfo> ReadDirectoryItems(string path, SearchCondition searchCondition, AsyncOperation asyncOp)
		{
			try
			{
				SftpServerSession transport;
				string canonicalPath;
				lock (_lockObj)
				{
					CheckConnected();
					transport = sftpSession;
					canonicalPath = ResolvePath(null, path ?? ".", false);
				}
				List<SftpFileInfo> items = new List<SftpFileInfo>();
				SshFileHandle handle;
				SftpFileInfo file = GetPathInfo(transport, canonicalPath, searchCondition, out handle, asyncOp);
				if (file != null)
				{
					items.Add(file);
					return items;
				}
				try
				{
					SftpFileInfo[] batch;
					while ((batch = transport.ReadDirectory(handle, asyncOp)) != null)
					{
						foreach (SftpFileInfo item in batch)
						{
							item.ApplyServerSettings(_serverBrand, _Config.TreatUnknownItemsAsFiles);
							items.Add(item);
						}
					}
				}
				finally
				{
					transport.CloseDirectory(handle, false, asyncOp);
				}
				return items;
			}
			catch (SocketException ex)
			{
				throw ReplaceException(ex, asyncOp);
			}
			catch (SecureShellException ex)
			{
				throw ReplaceException(ex, asyncOp);
			}
		}

		Stream GetDownloadStreamSync(string remotePath, SeekOrigin origin, long offset, AsyncOperation asyncOp)
		{
			return SshStartRead(remotePath, origin, offset, asyncOp);
		}

		Stream GetUploadStreamSync(string remotePath, SeekOrigin origin, long offset, AsyncOperation asyncOp)
		{
			return SshStartWrite(remotePath, origin, offset, asyncOp);
		}

		/// <summary>Opens a remote file as a stream with the SFTP open flags a FileMode and FileAccess give.</summary>
		Stream OpenSftpFile(string remotePath, SftpOpenFlags flags, bool truncate, AsyncOperation asyncOp)
		{
			SshFileHandleOpenFlags open = 0;
			if ((flags & SftpOpenFlags.Read) != 0) open |= SshFileHandleOpenFlags.Read;
			if ((flags & SftpOpenFlags.Write) != 0) open |= SshFileHandleOpenFlags.Write;
			if ((flags & SftpOpenFlags.Create) != 0) open |= SshFileHandleOpenFlags.CreateNew;
			if ((flags & SftpOpenFlags.Append) != 0) open |= SshFileHandleOpenFlags.Append;
			if (truncate || (flags & SftpOpenFlags.Truncate) != 0) open |= SshFileHandleOpenFlags.Truncate;
			Stream stream = OpenFileStream(remotePath, open, asyncOp);
			if ((flags & SftpOpenFlags.Append) != 0)
				stream.Seek(0, SeekOrigin.End);
			return stream;
		}

		Stream GetStreamSync(string remotePath, FileMode mode, FileAccess access, AsyncOperation asyncOp)
		{
			SftpOpenFlags flags;
			bool truncate;
			InnerGetStream(remotePath, mode, access, out flags, out truncate);
			return OpenSftpFile(remotePath, flags, truncate, asyncOp);
		}

		SftpFileSystemInfo GetFileSystemInfoC(string path, AsyncOperation asyncOp)
		{
			return GetFileSystemInfoLowLevel(path, asyncOp);
		}

		public Stream GetDownloadStream(string remotePath, SeekOrigin origin, long offset)
		{
			return GetDownloadStreamSync(remotePath, origin, offset, null);
		}

		public Stream GetUploadStream(string remotePath, SeekOrigin origin, long offset)
		{
			return GetUploadStreamSync(remotePath, origin, offset, null);
		}

		void ValidateUploadArguments(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			FileSystemPath.ValidateLocalPath(localPath, "localPath");
			if (localOffset < 0)
				throw new ArgumentOutOfRangeException("localOffset");
			ValidateRange(remotePath, remoteOffset, length);
		}

		void ValidateUploadArguments(string remotePath, Stream sourceStream, long remoteOffset, long length)
		{
			if (sourceStream == null)
				throw new ArgumentNullException("sourceStream");
			ValidateRange(remotePath, remoteOffset, length);
		}

		void ValidateDownloadArguments(string remotePath, string localPath, long remoteOffset, long localOffset, long length)
		{
			ValidateUploadArguments(remotePath, localPath, remoteOffset, localOffset, length);
		}

		void ValidateDownloadArguments(string remotePath, Stream outputStream, long remoteOffset, long length)
		{
			if (outputStream == null)
				throw new ArgumentNullException("outputStream");
			ValidateRange(remotePath, remoteOffset, length);
		}

		/// <summary>A remote path, an offset of 0 or more and a length of -1 (to the end) or more.</summary>
		void ValidateRange(string remotePath, long remoteOffset, long length)
		{
			ValidatePath(remotePath, "remotePath");
			if (remoteOffset < 0)
				throw new ArgumentOutOfRangeException("remoteOffset");
			if (length < -1)
				throw new ArgumentOutOfRangeException("length");
		}

		Checksum CalculateChecksum(string path, string[] algorithms, long offset, long length, bool strictMode, AsyncOperation asyncOp)
		{
			return GetChecksum(path, algorithms, offset, length, strictMode, asyncOp);
		}

		#endregion

		#region Callback forms of the Task-based methods

		/// <summary>The operations the async dispatcher (ExecuteAsyncMethod in Sftp.AsyncMethods.cs) runs.</summary>
		internal enum AsyncMethod
		{
			ListDirectory, GetCurrentDirectory, ChangePassword, Authenticate, Connect, Disconnect, ReuseConnection,
			GetStream, GetDownloadStream, GetUploadStream, KeepAlive, UploadFile, UploadStream, DownloadFile,
			UploadFileRange, UploadStreamRange, DownloadFileRange, DownloadToStream, SetFileAttributes,
			SetMultipleFilesAttributes, ResolveSymlink, CreateSymlink,
		}

		Task Run(AsyncMethod method, AsyncCompletedEventHandler callback, object userState, params object[] args)
		{
			return AsyncHelper.RunAsync(this, callback, userState, ExecuteAsyncMethod, (int)method, args);
		}

		Task<T> Run<T>(AsyncMethod method, ExtendedAsyncCompletedEventHandler<T> callback, object userState, params object[] args)
		{
			return AsyncHelper.RunAsync<T>(this, callback, userState, ExecuteAsyncMethod, (int)method, args);
		}

		public Task ConnectAsync(string serverName, int serverPort, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(AsyncMethod.Connect, callback, userState, serverName, serverPort);
		}

		public Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(AsyncMethod.Authenticate, callback, userState, userName, password, privateKey, null);
		}

		public Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(AsyncMethod.Authenticate, callback, userState, userName, password, null, keyboardInteractiveAuthenticationHandler);
		}

		public Task AuthenticateAsync(string userName, string password, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(AsyncMethod.Authenticate, callback, userState, userName, password, null, null);
		}

		public Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(AsyncMethod.Authenticate, callback, userState, userName, null, privateKey, null);
		}

		public Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword, ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> callback, object userState = null)
		{
			return Run(AsyncMethod.ChangePassword, callback, userState, userName, oldPassword, newPassword);
		}

		public Task DisconnectAsync(AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(AsyncMethod.Disconnect, callback, userState);
		}

		public Task KeepAliveAsync(AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(AsyncMethod.KeepAlive, callback, userState);
		}

		public Task ReuseConnectionAsync(SecureShellConnection connection, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(AsyncMethod.ReuseConnection, callback, userState, connection);
		}

		public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset, ExtendedAsyncCompletedEventHandler<Stream> callback, object userState = null)
		{
			return Run(AsyncMethod.GetDownloadStream, callback, userState, remotePath, origin, offset);
		}

		public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, ExtendedAsyncCompletedEventHandler<Stream> callback, object userState = null)
		{
			return Run(AsyncMethod.GetUploadStream, callback, userState, remotePath, origin, offset);
		}

		public Task<Stream> GetStreamAsync(string remotePath, FileMode mode, FileAccess access, ExtendedAsyncCompletedEventHandler<Stream> callback, object userState = null)
		{
			return Run(AsyncMethod.GetStream, callback, userState, remotePath, mode, access);
		}

		public Task SetFileAttributesAsync(string remotePath, SftpFileAttributes attributes, AsyncCompletedEventHandler callback, object userState = null)
		{
			return Run(AsyncMethod.SetFileAttributes, callback, userState, remotePath, attributes);
		}

		public Task<string> GetSymlinkPathAsync(string remotePath, ExtendedAsyncCompletedEventHandler<string> callback, object userState = null)
		{
			return Run(AsyncMethod.ResolveSymlink, callback, userState, remotePath);
		}

		Task<long> UploadFileInternalAsync(string remotePath, Stream sourceStream, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return Run(AsyncMethod.UploadStreamRange, callback, userState, remotePath, sourceStream, remoteOffset, length);
		}

		Task<long> UploadFileInternalAsync(string remotePath, string localPath, long localOffset, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return Run(AsyncMethod.UploadFileRange, callback, userState, remotePath, localPath, remoteOffset, localOffset, length);
		}

		Task<long> DownloadFileInternalAsync(string remotePath, Stream outputStream, long remoteOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return Run(AsyncMethod.DownloadToStream, callback, userState, remotePath, outputStream, remoteOffset, length);
		}

		Task<long> DownloadFileInternalAsync(string remotePath, string localPath, long remoteOffset, long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return Run(AsyncMethod.DownloadFileRange, callback, userState, remotePath, localPath, remoteOffset, localOffset, length);
		}


		Task<T> RunFunc<T>(Func<AsyncOperation, T> method, ExtendedAsyncCompletedEventHandler<T> callback, object userState)
		{
			return AsyncHelper.RunAsync<T>(this, callback, userState, (owner, asyncOp, id, args) => method(asyncOp), 0);
		}

		public Task<TimeSpan> GetServerTimeDifferenceAsync(ExtendedAsyncCompletedEventHandler<TimeSpan> callback, object userState = null)
		{
			return RunFunc(InnerGetServerTimeDifference, callback, userState);
		}

		public Task<string[]> ListRawNameAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState = null)
		{
			return RunFunc(asyncOp => InnerListName(path, searchCondition, asyncOp), callback, userState);
		}

		public Task<long> ResumeUploadFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			return RunFunc(asyncOp => ResumeCopyFromStream(sourceStream, this, remotePath, asyncOp), callback, userState);
		}

		public Task<long> ResumeUploadFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			long totalSize;
			return RunFunc(asyncOp => ResumeCopySync(new DiskFileSystem(), null, localPath, this, remotePath, out totalSize, asyncOp), callback, userState);
		}

		public Task<long> ResumeDownloadFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
		{
			long totalSize;
			return RunFunc(asyncOp => ResumeCopySync(this, null, remotePath, new DiskFileSystem(), localPath, out totalSize, asyncOp), callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(string localPath, bool includeBaseDirectory, IEnumerable localFilesToTransfer,
			string remotePath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
		{
			return UploadAsync(new DiskFileSystem(), localPath, includeBaseDirectory, localFilesToTransfer, remotePath, options, callback, userState);
		}

		public Task<FileSystemTransferStatistics> UploadAsync(FileSystem sourceFileSystem, string sourcePath, bool includeBaseDirectory, IEnumerable sourceFilesToTransfer,
			string remotePath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
		{
			return RunFunc(asyncOp => FileSystem.Main_Transfer(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, null,
				this, remotePath, options, 1, true, asyncOp), callback, userState);
		}

		public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer,
			string localPath, TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
		{
			return DownloadAsync(remotePath, includeBaseDirectory, remoteFilesToTransfer, new DiskFileSystem(), localPath, options, callback, userState);
		}

		public Task<FileSystemTransferStatistics> DownloadAsync(string remotePath, bool includeBaseDirectory, IEnumerable remoteFilesToTransfer,
			FileSystem destinationFileSystem, string destinationDirectoryPath, TransferOptions options,
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
		{
			return RunFunc(asyncOp => FileSystem.Main_Transfer(this, remotePath, includeBaseDirectory, remoteFilesToTransfer, null,
				destinationFileSystem, destinationDirectoryPath, options, 1, true, asyncOp), callback, userState);
		}

		#endregion
	}
}
