namespace ComponentPro.Net
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Security.Cryptography.X509Certificates;
	using System.Security.Cryptography;
	using System.Resources;
	using System.Diagnostics.CodeAnalysis;
	using System.Threading;
	using System.Threading.Tasks;
	using ComponentPro.IO;
	using ComponentPro.Diagnostics;
	using ComponentPro;


	/// <summary>
	/// Provides methods for end-to-end file transfer using SFTP protocol.
	/// </summary>
	public partial class Sftp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
	{
		/// <summary>
		/// The ready check, channel capture and path resolution happen under the lock; the request
		/// itself is sent outside it using the captured channel.
		/// </summary>
		internal void SetFileLastWriteTime(string fileName, DateTime timestamp, AsyncOperation asyncOp)
		{
			try
			{
				SftpServerSession tempChannel;

				lock (_lockObj)
				{
					FsCheckReady();

					tempChannel = sftpSession;

					fileName = GetAbsolutePath(fileName);
				}

				SftpFileAttributes sftpFileAttributes = new SftpFileAttributes();
				sftpFileAttributes.LastWriteTime = timestamp;

				tempChannel.SetAttributes(fileName, sftpFileAttributes, asyncOp);
			}
			catch (System.Net.Sockets.SocketException ex)
			{
				// Socket and SSH errors are converted into this component's exceptions, while any
				// other exception is passed to ProcessException and then rethrown unchanged.
				throw ReplaceException(ex, asyncOp);
			}
			catch (SecureShellException ex)
			{
				throw ReplaceException(ex, asyncOp);
			}
			catch (Exception ex)
			{
				ProcessException(ex);
				throw;
			}
		}

		/// <summary>
		/// Assigning the current state again is a no-op and raises no StateChanged event.
		/// </summary>
		void SetState(RemoteFileSystemState value, AsyncOperation asyncOp)
		{
			if (_state == value)
				return;
			
			RemoteFileSystemState oldState = _state;
			_state = value;

			OnStateChanged(new RemoteFileSystemStateChangedEventArgs(oldState, value, asyncOp));			
		}

		void CommonShutdown(AsyncOperation asyncOp, bool normalShutdown)
		{
			try
			{				
				// For these server brands the session channel is not shut down before the
				// connection is closed; every other brand gets an explicit channel shutdown first.
				if (_serverBrand != SftpServerBrand.Tectica &&
					_serverBrand != SftpServerBrand.CproField17 &&
					_serverBrand != SftpServerBrand.Titan)
				{
					try
					{
						_shellChannel?.Shutdown();
					}
					catch (SecureShellException ex)
					{
						// A failure to close the channel is only logged, so the session teardown
						// and socket closing below still run.
						Log(TraceEventType.Error, TraceCategory.General, "Error while closing the SSH channel: {0}", ex);
					}
				}

				// The SSH connection is disconnected and disposed only when ownsConnection is set; when ownsConnection is
				// false the connection is left open for whoever else holds it.
				if (ownsConnection)
				{
					if (_driver != null)
					{
						// Disconnect is sent only on a normal shutdown; after a failure the
						// connection is disposed without a disconnect message.
						if (normalShutdown)
							_driver.Disconnect();

						_driver.Dispose();
					}
				}
			}
			catch (Exception ex)
			{
				// A closed-connection error during teardown is logged with the full exception
				// text, while other SSH errors log only their message.
				SecureShellException sshEx = ex as SecureShellException;
				if (sshEx != null && sshEx.Status != SecureShellExceptionStatus.ConnectionClosed)
					Log(TraceEventType.Error, TraceCategory.General, ex.Message);
				else
					Log(TraceEventType.Error, TraceCategory.General, "Error while shutting down the SSH session: {0}", ex);
			}

			// Sockets are closed outside the try block so they are released even when the channel
			// or session teardown throws.
			ISocket tempInnerSocket = _MainChannel;
			if (tempInnerSocket != null)
				tempInnerSocket.Close();

			_connected = false;

			ISocket tempControlSocket = _ShellChannel;
			if (tempControlSocket != null)
				tempControlSocket.Close();

			// Dispose puts the state to ShuttingDown first, so a shutdown during disposal does not
			// set the state back to Loaded and raise a state change.
			if (_state != RemoteFileSystemState.Closing)
				SetState(RemoteFileSystemState.Disconnected, asyncOp);

			FsClearOperationState();
		}

		/// <summary>
		/// Opens a session channel with a 128 KiB (0x20000) window, starts the SFTP subsystem or
		/// the configured custom command, and then runs the SFTP initialization.
		/// </summary>
		void CommonConnect(AsyncOperation asyncOp)
		{
			int windowSize = 0x20000;
			
			_shellChannel = _driver.OpenChannel(SecureShellChannelType.Session, windowSize);
			try
			{
				string command = _Config.CustomCommand;
				// A null or empty custom command asks for the "sftp" subsystem; any other value is
				// run as an exec command in its place.
				if (string.IsNullOrEmpty(command))
					_shellChannel.RequestSubsystem("sftp");
				else
					_shellChannel.RequestExec(command);
			}
			catch (SecureShellException ex)
			{
				// Only a CommandFailed status is turned into an SftpException; all other SSH
				// errors propagate unchanged.
				if (ex.Status == SecureShellExceptionStatus.CommandFailed)
					throw new SftpException("SFTP subsystem request has failed.", SftpExceptionStatus.OperationFailed);
				else
					throw;
			}

			// The read and write speed limits are set on the stream before SFTP initialization, so
			// the handshake traffic is throttled as well.
			throttledChannel = new ThrottledSecureShellChannel(_shellChannel);
			throttledChannel.MaximumReadKilobytesPerSecond = maxDownloadSpeed;
			throttledChannel.MaximumWriteKilobytesPerSecond = maxUploadSpeed;

			sftpSession = new SftpServerSession(this, _Encoding, _serverBrand);
			sftpSession.Timeout = _timeout;

			RemoteServerOs os;
			// Brands known to run on Windows pass that as a hint to Initialize; the OS that
			// Initialize returns is used instead of the hint.
			switch (_serverBrand)
			{
				case SftpServerBrand.GlobalScapeOld:
				case SftpServerBrand.WeOnlyDo1:
				case SftpServerBrand.WeOnlyDo2:
				case SftpServerBrand.BitVise34:
				case SftpServerBrand.CoreFTP:
				case SftpServerBrand.GlobalScapeNew:
				case SftpServerBrand.BitVise5:
				case SftpServerBrand.PSFTPd:
				case SftpServerBrand.CproField17:
					os = RemoteServerOs.Windows;
					break;
				default:
					os = RemoteServerOs.Unknown;
					break;
			}

			os = sftpSession.Initialize(throttledChannel, os, asyncOp);
			// A detected OS is stored only while _serverOs is still Unknown, so a value already in _serverOs is
			// never overwritten.
			if (_serverOs == RemoteServerOs.Unknown)
				_serverOs = os;

			FsCompleteConnect(asyncOp);
		}
	
		string GetMPath(string path, AsyncOperation asyncOp)
		{
			string outPath = null;

			// When FixBrokenRealPath is set, the server's REALPATH is never asked and the path is
			// always resolved locally.
			if (!_Config.FixBrokenRealPath)
			{
				outPath = sftpSession.RealPath(path, false, asyncOp);
				if (outPath == null)
				{
					// No REALPATH functionality. Or, there is a bug in server.
					switch (_serverBrand)
					{
						case SftpServerBrand.WsFtp:
						case SftpServerBrand.CoreFTP:
						case SftpServerBrand.ModSftp:
						case SftpServerBrand.AxwaySecureTransport:
							// In these servers some directories shows as "no such direcotry" though it exists in real.
							// These directories are can be accessed via LS command. So,
							// we ignore this kind of error in these severs.
							break;
						default:
							throw new SftpException(2U, "No such directory.");
					}
				}
			}

			// A null from REALPATH on the tolerated servers, or a skipped REALPATH, falls back to
			// local resolution, so outPath is never null past this point.
			if (outPath == null)
				outPath = ResolvePath(path);

			// Trailing slashes are removed so directory paths compare equal, and a root that trims
			// to nothing becomes "/" again; for example "/home/user/" becomes "/home/user" and
			// "///" becomes "/".
			outPath = outPath.TrimEnd('/');
			if (outPath.Length == 0)
				outPath = "/";

			return outPath;
		}
		
		/// <summary>
		/// Replaces the path with the current directory whenever it has no directory separator, so
		/// a bare file name is resolved against the current directory rather than used on its own.
		/// </summary>
		internal string GetFullRemotePath(string path, string desiredDirectory, bool returnDesired)
		{
			if (path.IndexOfAny(DirectorySeparators) < 0)
				path = currentDirectory;
			
			return GetFullPathSync(path, desiredDirectory, returnDesired);
		}

		internal void OnPreserveTime(string remoteFileName, FileInfoBase lFileInfo, AsyncOperation asyncOp)
		{
			if (RestoreFileProperties)
			{
				SftpFileAttributes fileAttrs = new SftpFileAttributes();
				// The time-zone difference between the local and remote file systems is added so
				// the remote file shows the same instant as the local one.
				TimeSpan tmzDiff = FileSystem.CalculateTimeDiff(lFileInfo.FileSystem, this);
				// DateTime.MinValue means the time is unknown, so that timestamp is not sent; when
				// neither time is known, Flags stays 0 and no request is made.
				if (lFileInfo.LastWriteTime != DateTime.MinValue)
					fileAttrs.LastWriteTime = lFileInfo.LastWriteTime + tmzDiff;
				if (lFileInfo.CreationTime != DateTime.MinValue)
					fileAttrs.Created = lFileInfo.CreationTime + tmzDiff;
				if (fileAttrs.Flags != 0)
				{
					try
					{
						SetFileAttributesSync(remoteFileName, fileAttrs, asyncOp);
					}
					catch (Exception ex)
					{
						Log(TraceEventType.Verbose, TraceCategory.General,
							"The '{0}' operation is not supported.. Error: " + ex.Message, "SetAttributes - Set File Time");
					}
				}
			}
		}       

		/// <summary>
		/// The CommandResponse event is always raised, whether or not tracing at Information level
		/// is on.
		/// </summary>
		internal void RaiseCommandResponseEvent(SftpPacket sendPkt, AsyncOperation asyncOp)
		{
			if (XTrace.ShouldLog(TraceListenerManager, TraceEventType.Information))
			{
				// Packet types 5 and 6 are logged at Verbose instead of Information, which keeps
				// bulk traffic out of the Information log.
				TraceEventType eventType = (sendPkt.PktType == 5 || sendPkt.PktType == 6) ?
					TraceEventType.Verbose : TraceEventType.Information;
				Log(eventType, TraceCategory.Send, sendPkt.ToString());
			}

			OnCommandResponse(new CommandResponseEventArgs(sendPkt.ToString(), null, asyncOp));
		}

		internal void RaiseCommandResponseEvent(byte recvPktType, SftpPacket recvPkt, AsyncOperation asyncOp)
		{
			if (XTrace.ShouldLog(TraceListenerManager, TraceEventType.Information))
			{
				TraceEventType eventType = TraceEventType.Information;
				// A reply to type 6 is demoted to Verbose only when it is a status packet (101)
				// with code 0; a reply to type 5 is demoted only for packet type 103.
				if (recvPktType == 6)
				{
					if (recvPkt.PktType == 101 && ((SftpStatusResponse)recvPkt).Code == 0)
						eventType = TraceEventType.Verbose;
				}
				else if (recvPktType == 5)
				{
					if (recvPkt.PktType == 103)
						eventType = TraceEventType.Verbose;
				}
				Log(eventType, TraceCategory.Receive, recvPkt.ToString());
			}

			OnCommandResponse(new CommandResponseEventArgs(null, recvPkt.ToString(), asyncOp));
		}

		internal long GetFileSize(string remoteFileName, AsyncOperation asyncOp)
		{
			return GetFileInfo(remoteFileName, true, true, false, asyncOp).Length;
		}

		internal DateTime GetFileDateTime(string remoteFileName, AsyncOperation asyncOp)
		{
			return GetFileInfo(remoteFileName, true, true, false, asyncOp).LastWriteTime;
		}

		internal FileInfoBase FsGetFileInfoWithoutAttributes(string remoteFileName, AsyncOperation asyncOp)
		{
			return GetFileInfo(remoteFileName, false, false, true, asyncOp);
		}

		protected internal override string GetCurrentDirectorySync(AsyncOperation asyncOp)
		{
			return currentDirectory;
		}

		/// <summary>
		/// Gets the checksum types supported by the server.
		/// </summary>
		public override FileChecksumType[] GetSupportedChecksumTypes()
		{
			// Returns null rather than an empty array, so callers must check for null.
			return null;
		}

		/// <summary>
		/// Releases the unmanaged and optionally managed resources by the instance of the component.
		/// </summary>
		/// <param name="disposing"><B>True</B> to release both managed and unmanaged resources; <B>False</B> to release unmanaged resources only.</param>
		protected override void Dispose(bool disposing)
		{
			// The state is set directly instead of through SetState, so disposal raises no
			// StateChanged event.
			lock (_lockObj)
			{
				if (_state != RemoteFileSystemState.Closing)
					_state = RemoteFileSystemState.Closing;
			}

			// The shared connection is disposed only when disposing is true and ownsConnection is set; a
			// reused connection is left alone.
			if (disposing && ownsConnection)
			{
				if (_driver != null)
					_driver.Dispose();
			}

			FsClearOperationState();
			base.Dispose(disposing);
		}

		void CheckServerAndPort(ref string serverName, int serverPort)
		{
			if (serverName == null)
				throw new ArgumentNullException("serverName");

			// The host name is trimmed before the checks, and the trimmed value is passed back to
			// the caller through ref.
			serverName = serverName.Trim();
			if (serverName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "serverName");

			if (!ProxySocket.IsValidHostName(serverName))
				throw new ArgumentException("Hostname is invalid.", "serverName");

			// Valid TCP ports are 1 to 65535; 0 and negative values are rejected.
			if (serverPort < 1 || serverPort > 65535)
				throw new ArgumentOutOfRangeException("serverPort", serverPort, "Argument is out of range of valid values.");
		}

		internal void CommonConnect(string serverNameOrIp, int serverPort, SecureShellConfig config)
		{
			CheckServerAndPort(ref serverNameOrIp, serverPort);

			CommonConnect(serverNameOrIp, serverPort, config, null);
		}

		/// <summary>
		/// Expects (server), (server, port) or (server, port, config); any cast failure or more
		/// than three items becomes the same ArgumentException.
		/// </summary>
		void IRemoteFileSystem.Connect(params object[] parameters)
		{
			if (parameters == null)
				throw new SftpException("Not connected to the server.");

			string serverName = null;
			int serverPort = DefaultPort;

			SecureShellConfig config = null;

			try
			{
				serverName = (string)parameters[0];
				if (parameters.Length >= 2)
				{
					serverPort = (int)parameters[1];
				}
				if (parameters.Length == 3)
				{
					config = (SecureShellConfig)parameters[2];
				}
				else if (parameters.Length > 3)
				{
					throw new ArgumentException("Wrong connection parameters. Please see parameters of other Connect methods.", nameof(parameters));
				}
			}
			catch 
			{
				throw new ArgumentException("Wrong connection parameters. Please see parameters of other Connect methods.", nameof(parameters));
			}
			
			CommonConnect(serverName, serverPort, config);
		}

		/// <summary>
		/// Establishes a connection with an SFTP server using the specified server and uses the default port 22.
		/// </summary>
		/// <param name="serverName">The server name or IP to establish connection to.</param>
		public void Connect(string serverName)
		{
			// These overloads pass _Config directly and skip CheckServerAndPort, so validation of the
			// name and port is left to the four-argument CommonConnect.
			CommonConnect(serverName, DefaultPort, _Config);
		}

		/// <summary>
		/// Establishes a connection with an SFTP server using the specified server and port.
		/// </summary>
		/// <param name="serverName">The server name or IP to establish connection to.</param>
		/// <param name="serverPort">The server port to establish connection to.</param>
		public void Connect(string serverName, int serverPort)
		{
			CommonConnect(serverName, serverPort, _Config);
		}

		/// <summary>
		/// Closes the connection.
		/// </summary>
		public void Disconnect()
		{
			FsDisconnect(null);
		}

		/// <summary>
		/// Sends a keep-alive request to the server. This method is used to prevent a server to close an idle connection due to a timeout.
		/// </summary>
		public void KeepAlive()
		{
			ExecuteKeepAlive(null);
		}

		void FsKeepAlive(AsyncOperation asyncOp)
		{
			SecureShellConnection tempConnection;
			
			lock (_lockObj)
			{
				FsCheckConnection();

				tempConnection = _driver;
			}

			// _driver is captured under the lock so a concurrent disconnect cannot clear it between the
			// check and the call.
			if (tempConnection != null)
				tempConnection.KeepAlive();
		}

		/// <summary>
		/// Changes a password of user on the server using credentials submitted to the Connect or Connection method.
		/// </summary>
		/// <param name="userName">The user name to change the password for.</param>
		/// <param name="oldPassword">The old password.</param>
		/// <param name="newPassword">The new password.</param>
		public SecureShellChangePasswordResult ChangePassword(string userName, string oldPassword, string newPassword)
		{
			// _driver is read without taking the lock, unlike FsKeepAlive.
			FsCheckConnection();

			return _driver.ChangePassword(userName, oldPassword, newPassword);
		}

		/// <summary>
		/// The type at each position decides the method: with two items the second is a password, a
		/// keyboard handler or a private key; with three, a key or handler in the last position
		/// takes priority over a stream, then a file path; with four, the password comes second and
		/// the key source third.
		/// </summary>
		void IRemoteFileSystem.Authenticate(params object[] parameters)
		{
			if (parameters == null)
				throw new ArgumentNullException("parameters");

			string userName = parameters[0] as string;
			
			string password;
			Stream sshPrivateKeyStream;
			string passphrase;
			KeyboardInteractiveAuthenticationEventHandler keyboardIntAuthHandler;

			if (parameters.Length == 2)
			{
				password = parameters[1] as string;
				
				keyboardIntAuthHandler = parameters[1] as KeyboardInteractiveAuthenticationEventHandler;
				
				SecureShellPrivateKey privateKey = parameters[1] as SecureShellPrivateKey;

				CommonAuthenticate(userName, password, privateKey, keyboardIntAuthHandler, null);
			}
			else
			if (parameters.Length == 3)
			{
				string privateKeyFilePath = parameters[1] as string;
				sshPrivateKeyStream = parameters[1] as Stream;

				// With three items the second one serves as both the key path and the password,
				// and which one is used depends on the branch taken below.
				password = parameters[1] as string;
				
				passphrase = parameters[2] as string;
				SecureShellPrivateKey privateKey = parameters[2] as SecureShellPrivateKey;
				keyboardIntAuthHandler = parameters[2] as KeyboardInteractiveAuthenticationEventHandler;

				if (privateKey != null || keyboardIntAuthHandler != null)
				{
					CommonAuthenticate(userName, password, privateKey, keyboardIntAuthHandler, null);
				}
				else if (sshPrivateKeyStream != null)
				{
					Authenticate(userName, sshPrivateKeyStream, passphrase);
				}
				else
				{
					Authenticate(userName, privateKeyFilePath, passphrase);
				}
			}
			else
			if (parameters.Length == 4)
			{
				password = parameters[1] as string;
				
				string privateKeyFilePath = parameters[2] as string;
				sshPrivateKeyStream = parameters[2] as Stream;
				SecureShellPrivateKey privateKey = parameters[2] as SecureShellPrivateKey;

				passphrase = parameters[3] as string;

				keyboardIntAuthHandler = parameters[3] as KeyboardInteractiveAuthenticationEventHandler;

				if (privateKey != null)
				{
					CommonAuthenticate(userName, password, privateKey, keyboardIntAuthHandler, null);
				}
				else if (sshPrivateKeyStream != null)
				{
					Authenticate(userName, password, sshPrivateKeyStream, passphrase);
				}
				else
				{
					Authenticate(userName, password, privateKeyFilePath, passphrase);
				}
			}
			else
			{
				throw new ArgumentException("Wrong authentication parameters. Please see parameters of other Authenticate methods.", nameof(parameters));
			}
		}

		/// <summary>
		/// Sends password of user to the server.
		/// </summary>
		/// <param name="userName">The user name to authenticate.</param>
		/// <param name="password">The password to authenticate.</param>
		public void Authenticate(string userName, string password)
		{
			if (password == null)
				throw new ArgumentNullException("password");

			CommonAuthenticate(userName, password, null, null, null);
		}

		public void Authenticate(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
		{
			// The password is null here, so only keyboard-interactive prompts are used.
			Authenticate(userName, null, keyboardInteractiveAuthenticationHandler);
		}

		public void Authenticate(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "userName");

			if (keyboardInteractiveAuthenticationHandler == null)
				throw new ArgumentNullException(nameof(keyboardInteractiveAuthenticationHandler));

			CommonAuthenticate(userName, password, null, keyboardInteractiveAuthenticationHandler, null);
		}

		/// <summary>
		/// Sends public key of user to a SSH/SFTP Server.
		/// </summary>
		/// <param name="userName">The user name to authenticate.</param>
		/// <param name="privateKeyFilePath">The local path to a file that stores the RSA/DSA private key for a user.</param>
		/// <param name="passphrase">The passphrase for private key.</param>
		public void Authenticate(string userName, string privateKeyFilePath, string passphrase)
		{
			if (privateKeyFilePath == null)
				throw new ArgumentNullException("privateKeyFilePath");

			Authenticate(userName, null, privateKeyFilePath, passphrase);
		}

		/// <summary>
		/// Sends public key of user to a SSH/SFTP Server.
		/// </summary>
		/// <param name="userName">The user name to authenticate.</param>
		/// <param name="privateKeyStream">A stream to a file that stores the RSA/DSA private key for a user.</param>
		/// <param name="passphrase">The passphrase for private key.</param>
		public void Authenticate(string userName, Stream privateKeyStream, string passphrase)
		{
			if (privateKeyStream == null)
				throw new ArgumentNullException("privateKeyStream");

			Authenticate(userName, null, privateKeyStream, passphrase);
		}

		/// <summary>
		/// Sends password and private key to a SSH/SFTP Server.
		/// </summary>
		/// <param name="userName">The user name to authenticate.</param>
		/// <param name="password">The password to authenticate.</param>
		/// <param name="privateKeyFilePath">The local path to a file that stores the RSA/DSA private key for a user.</param>
		/// <param name="passphrase">The passphrase for private key.</param>
		public void Authenticate(string userName, string password, string privateKeyFilePath, string passphrase)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "userName");

			// At least one of the password and the key must be given; a key object is built only
			// when a path is supplied.
			if (password == null && privateKeyFilePath == null)
				throw new ArgumentException("Either private key or password must be specified.");

			CommonAuthenticate(userName, password, privateKeyFilePath == null ? null : new SecureShellPrivateKey(privateKeyFilePath, passphrase), null, null);
		}

		/// <summary>
		/// Sends password and private key to a SSH/SFTP Server.
		/// </summary>
		/// <param name="userName">The user name to authenticate.</param>
		/// <param name="password">The password to authenticate.</param>
		/// <param name="privateKeyStream">A stream to a file that stores the RSA/DSA private key for a user.</param>
		/// <param name="passphrase">The passphrase for private key.</param>
		public void Authenticate(string userName, string password, Stream privateKeyStream, string passphrase)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "userName");

			if (password == null && privateKeyStream == null)
				throw new ArgumentException("Either private key or password must be specified.");

			CommonAuthenticate(userName, password, privateKeyStream == null ? null : new SecureShellPrivateKey(privateKeyStream, passphrase), null, null);
		}

		/// <summary>
		/// Sends public key of user to a SSH/SFTP Server.
		/// </summary>
		/// <param name="userName">The user name to authenticate.</param>
		/// <param name="privateKey">The instance of private key for a user.</param>
		public void Authenticate(string userName, SecureShellPrivateKey privateKey)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "userName");

			if (privateKey == null)
				throw new ArgumentNullException("privateKey");

			CommonAuthenticate(userName, null, privateKey, null, null);
		}

		/// <summary>
		/// Sends password and private key to a SSH/SFTP Server.
		/// </summary>
		/// <param name="userName">The user name to authenticate.</param>
		/// <param name="password">The password to authenticate.</param>
		/// <param name="privateKey">The instance of private key for a user.</param>
		public void Authenticate(string userName, string password, SecureShellPrivateKey privateKey)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "userName");

			if (password == null && privateKey == null)
				throw new ArgumentException("Either private key or password must be specified.");

			CommonAuthenticate(userName, password, privateKey, null, null);
		}

		/// <summary>
		/// Reuses a connection established by another instance of the Sftp class and uses it in the new instance of the Sftp class.
		/// </summary>
		/// <param name="connection">A connection object to be used.</param>
		public void ReuseConnection(SecureShellConnection connection)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");
			// Only an already authenticated connection can be shared; the new instance never
			// authenticates it again.
			if (!connection.IsAuthenticated)
				throw new InvalidOperationException("Not authenticated to the server.");

			SetConnection(connection, null);
		}

		/// <summary>
		/// Cancels any pending asynchronous operations.
		/// </summary>
		/// <param name="userState">The unique identifier for the asynchronous task to cancel</param>
		/// <returns>True if cancellation is pending. False otherwise.</returns>
		public override bool Cancel(object userState)
		{
			// A connect still in progress cannot be cancelled as an operation, so the connection
			// is dropped before the base cancellation runs.
			if (_state == RemoteFileSystemState.Connecting)
				Disconnect();

			return base.Cancel(userState);
		}

		/// <summary>
		/// Reuses a connection used by another instance of the SftpClient class and uses it in the new instance of the SftpClient class. The 
		/// benefit of using existing connection is to avoid authentication process 
		/// in new instance of Sftp Client Object.
		/// Initializes and prepares a new object for use.
		/// </summary>		
		/// <param name="sshClient"></param>
		public void ReuseConnection(ISecureShellClient sshClient)
		{
			if (sshClient == null)
				throw new ArgumentNullException("sshClient");
			if (!sshClient.IsAuthenticated)
				throw new InvalidOperationException("Not authenticated to the server.");
			
			SetConnection(sshClient.Connection, null);
		}

		/// <summary>
		/// Gets a unique identifier string of the server. 
		/// This string represents software name and version of the SSH server.
		/// </summary>
		public string ServerId
		{
			// Throws NullReferenceException when not connected, unlike HostKey and Connection,
			// which check for null under the lock.
			get => _driver.ServerIdentification;
		}

		/// <summary>
		/// Gets the vendor of SFTP subsystem on the server.
		/// </summary>
		public SftpServerBrand ServerBrand
		{
			get => _serverBrand;
		}

		/// <summary>
		/// Gets the unique identifier of a server to verify when a connection is opened to ensure that the proper host is being connected to.
		/// </summary>
		public string HostKey
		{
			get
			{
				lock (_lockObj)
				{
					if (_driver == null)
						throw new InvalidOperationException("Not connected to the server.");

					return _driver.Fingerprint.ToString();
				}
			}
		}

		/// <summary>
		/// Gets or sets a SSH connection that is used by the Sftp object. Can be used for establishing
		/// multiple SFTP channels in the same SSH connection.
		/// </summary>
		public SecureShellConnection Connection
		{
			get
			{
				lock (_lockObj)
				{
					if (_driver == null)
						throw new InvalidOperationException("Not connected to the server.");

					return _driver;
				}
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				if (!value.IsAuthenticated)
					throw new InvalidOperationException("Not authenticated to the server.");

				SetConnection(value, null);
			}
		}

		/// <summary>
		/// Occurs when an asynchronous password change completes.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> ChangePasswordCompleted
		{
			// The handler list is swapped in with compare-and-exchange and retried until no other
			// thread has changed it in between, so adds and removes from several threads are never
			// lost without a lock.
			add
			{
				ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> observed = _changePasswordCompleted, expected;
				do
				{
					expected = observed;
					ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> combined = (ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>)Delegate.Combine(expected, value);
					observed = Interlocked.CompareExchange(ref _changePasswordCompleted, combined, expected);
				}
				while (!ReferenceEquals(observed, expected));
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> observed = _changePasswordCompleted, expected;
				do
				{
					expected = observed;
					ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> reduced = (ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>)Delegate.Remove(expected, value);
					observed = Interlocked.CompareExchange(ref _changePasswordCompleted, reduced, expected);
				}
				while (!ReferenceEquals(observed, expected));
			}
		}

		/// <summary>
		/// Raises the <see cref="ChangePasswordCompleted"/> event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected virtual void OnChangePasswordCompleted(object sender, ExtendedAsyncCompletedEventArgs<SecureShellChangePasswordResult> e)
		{
			// The delegate is copied to a local first, so a handler removed at the same time
			// cannot make the invocation hit null.
			ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> handler = _changePasswordCompleted;
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// Asynchronously changes a password of user on the server.
		/// </summary>
		public Task<SecureShellChangePasswordResult> ChangePasswordAsync(string userName, string oldPassword, string newPassword, object userState = null)
		{
			// The OnChangePasswordCompleted callback makes the completion raise the
			// ChangePasswordCompleted event.
			return ChangePasswordAsync(userName, oldPassword, newPassword, new ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult>(OnChangePasswordCompleted), userState);
		}

		/// <summary>
		/// Occurs when an asynchronous authentication completes.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler AuthenticateCompleted
		{
			add
			{
				AsyncCompletedEventHandler observed = _authenticateCompleted, expected;
				do
				{
					expected = observed;
					AsyncCompletedEventHandler combined = (AsyncCompletedEventHandler)Delegate.Combine(expected, value);
					observed = Interlocked.CompareExchange(ref _authenticateCompleted, combined, expected);
				}
				while (!ReferenceEquals(observed, expected));
			}
			remove
			{
				AsyncCompletedEventHandler observed = _authenticateCompleted, expected;
				do
				{
					expected = observed;
					AsyncCompletedEventHandler reduced = (AsyncCompletedEventHandler)Delegate.Remove(expected, value);
					observed = Interlocked.CompareExchange(ref _authenticateCompleted, reduced, expected);
				}
				while (!ReferenceEquals(observed, expected));
			}
		}

		/// <summary>
		/// Raises the <see cref="AuthenticateCompleted"/> event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler handler = _authenticateCompleted;
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// Asynchronously authenticates using a password and keyboard-interactive handler.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState = null)
		{
			return AuthenticateAsync(userName, password, keyboardInteractiveAuthenticationHandler, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Asynchronously authenticates using a keyboard-interactive handler.
		/// </summary>
		public Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, AsyncCompletedEventHandler callback, object userState = null)
		{
			return AuthenticateAsync(userName, null, keyboardInteractiveAuthenticationHandler, callback, userState);
		}

		/// <summary>
		/// Asynchronously authenticates using a keyboard-interactive handler.
		/// </summary>
		public Task AuthenticateAsync(string userName, KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler, object userState = null)
		{
			return AuthenticateAsync(userName, keyboardInteractiveAuthenticationHandler, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Asynchronously authenticates using a password and private key.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, SecureShellPrivateKey privateKey, object userState = null)
		{
			return AuthenticateAsync(userName, password, privateKey, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Asynchronously authenticates using a private key.
		/// </summary>
		public Task AuthenticateAsync(string userName, SecureShellPrivateKey privateKey, object userState = null)
		{
			return AuthenticateAsync(userName, privateKey, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Asynchronously authenticates using a password and a private key file.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, string privateKeyFilePath, string passphrase, AsyncCompletedEventHandler callback, object userState = null)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "userName");

			if (password == null && privateKeyFilePath == null)
				throw new ArgumentException("Either private key or password must be specified.");

			return AuthenticateAsync(userName, password, privateKeyFilePath == null ? null : new SecureShellPrivateKey(privateKeyFilePath, passphrase), callback, userState);
		}

		/// <summary>
		/// Asynchronously authenticates using a password and a private key file.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, string privateKeyFilePath, string passphrase, object userState = null)
		{
			return AuthenticateAsync(userName, password, privateKeyFilePath, passphrase, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Asynchronously authenticates using a password and a private key stream.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, Stream privateKeyStream, string passphrase, AsyncCompletedEventHandler callback, object userState = null)
		{
			if (userName == null)
				throw new ArgumentNullException("userName");
			if (userName.Length == 0)
				throw new ArgumentException("Argument cannot be empty.", "userName");

			if (password == null && privateKeyStream == null)
				throw new ArgumentException("Either private key or password must be specified.");

			return AuthenticateAsync(userName, password, privateKeyStream == null ? null : new SecureShellPrivateKey(privateKeyStream, passphrase), callback, userState);
		}

		/// <summary>
		/// Asynchronously authenticates using a password and a private key stream.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, Stream privateKeyStream, string passphrase, object userState = null)
		{
			return AuthenticateAsync(userName, password, privateKeyStream, passphrase, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Asynchronously authenticates using a password.
		/// </summary>
		public Task AuthenticateAsync(string userName, string password, object userState = null)
		{
			return AuthenticateAsync(userName, password, new AsyncCompletedEventHandler(OnAuthenticateCompleted), userState);
		}

		/// <summary>
		/// Occurs when an asynchronous connection attempt completes.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event AsyncCompletedEventHandler ConnectCompleted
		{
			add
			{
				AsyncCompletedEventHandler observed = _connectCompleted, expected;
				do
				{
					expected = observed;
					AsyncCompletedEventHandler combined = (AsyncCompletedEventHandler)Delegate.Combine(expected, value);
					observed = Interlocked.CompareExchange(ref _connectCompleted, combined, expected);
				}
				while (!ReferenceEquals(observed, expected));
			}
			remove
			{
				AsyncCompletedEventHandler observed = _connectCompleted, expected;
				do
				{
					expected = observed;
					AsyncCompletedEventHandler reduced = (AsyncCompletedEventHandler)Delegate.Remove(expected, value);
					observed = Interlocked.CompareExchange(ref _connectCompleted, reduced, expected);
				}
				while (!ReferenceEquals(observed, expected));
			}
		}

		/// <summary>
		/// Raises the <see cref="ConnectCompleted"/> event.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnConnectCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler handler = _connectCompleted;
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// Asynchronously establishes a connection with an SFTP server using the specified server and port.
		/// </summary>
		public Task ConnectAsync(string serverName, int serverPort, object userState = null)
		{
			return ConnectAsync(serverName, serverPort, new AsyncCompletedEventHandler(OnConnectCompleted), userState);
		}
	}
}
