using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Diagnostics;

namespace ComponentPro.Net
{
	public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		/// <summary>
		/// The whole state change happens under syncRoot so a concurrent operation cannot see a
		/// half-disposed object.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			lock (syncRoot)
			{
				// A logged-on session is disconnected first; any failure is swallowed so disposal
				// always continues.
				if (isInitialized)
				{
					try
					{
						DisconnectSync(null);
					}
					catch {}
				}

				// Guards against a second Dispose call raising the state event or changing state
				// again.
				if (state != RemoteFileSystemState.Disposed)
				{
					RemoteFileSystemState prevState = state;
					state = RemoteFileSystemState.Disposed;

					// The StateChanged event is raised only on explicit disposal, never from the
					// finalizer path, where handlers and managed objects may already be gone.
					if (disposing)
					{
						OnStateChanged(new RemoteFileSystemStateChangedEventArgs(prevState, RemoteFileSystemState.Disposed, null));
					}
				}
			}
			
			// Managed child objects are released only when disposing; from the finalizer only the
			// handle is closed.
			if (disposing)
			{
				DisposeChildObject(ref dataConnection);
			}
			else
			{
				CloseHandle();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Cancels current operation.
		/// </summary>
		/// <returns>True if the operation is canceled; otherwise false.</returns>
		/// <remarks>
		/// <para>The method always returns True. Please check <see cref="P:ComponentPro.Net.Ftp.CurrentOperation"/> property to
		/// find out whether the operation was actually canceled.</para>
		/// </remarks>
		public override bool Cancel()
		{
			return base.Cancel();
		}

		/// <summary>
		/// Cancels particular operation.
		/// </summary>
		/// <param name="userState">User state object.</param>
		/// <returns>True if the operation is canceled; otherwise false.</returns>
		/// <remarks>
		/// <para>The method always returns True. Please check <see cref="P:ComponentPro.Net.Ftp.CurrentOperation"/> property to
		/// find out whether the operation was actually canceled.</para>
		/// </remarks>
		public override bool Cancel(object userState)
		{
			// The data connection is closed only when cancelling is allowed and this user state is
			// not already being cancelled, so repeated Cancel calls do not close it twice.
			if (canCancel && !IsCanceling(userState))
			{
				CloseDataConnection();
			}

			// A connect attempt in progress cannot be stopped by closing the data connection, so
			// the object is disconnected.
			if (state == RemoteFileSystemState.Connecting)
			{
				Disconnect();
			}

			// The base result is returned regardless; per the remarks, CurrentOperation shows
			// whether anything was actually cancelled.
			return base.Cancel(userState);
		}

		/// <summary>
		/// Expects server address, port and an optional security mode; a null array, a wrong count
		/// or wrong item types all become an exception here.
		/// </summary>
		void IRemoteFileSystem.Connect(params object[] parameters)
		{
			if (parameters == null)
			{
				throw new FtpException("Not connected to the server or the connection parameters have not been set.");
			}
			
			if (parameters.Length < 2 || parameters.Length > 3)
			{
				throw new ArgumentException("First item must be server address, the second item must be port number and the third parameter can optionally be the security mode.", "parameters");
			}

			string serverAddress;
			int serverPort;
			SslSecurityMode security;

			try 
			{
				serverAddress = (string)parameters[0];
				serverPort = (int)parameters[1];
				// With only two items the connection is unsecured.
				security = parameters.Length > 2 ? (SslSecurityMode)parameters[2] : SslSecurityMode.None;
			}
			catch
			{
				throw new ArgumentException("First item must be server address, the second item must be port number and the third parameter can optionally be the security mode.", "parameters");
			}

			this.Connect(serverAddress, serverPort, security);
		}

		/// <summary>
		/// Connects to the specified FTP server.
		/// </summary>
		/// <param name="serverName">FTP server name or IP address. </param>
		/// <param name="serverPort">A TCP port number.</param>
		/// <remarks>
		///	<para>Most callers should use <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String,System.String)"/> method to complete the logon process as this will provide complete information about 
		/// the sever. If preferred, it is possible to invoke <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String)"/> 
		/// which will log on the server as an anonymous user.</para>
		///	<para>Please note the differences between the two methods. To logon a server, use the method 
		/// <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String,System.String)"/>.</para>
		/// </remarks>
		public void Connect(string serverName, int serverPort)
		{
			this.Connect(serverName, serverPort, SslSecurityMode.None);
		}

		/// <summary>
		/// Connects to the specified FTP server.
		/// </summary>
		/// <param name="serverName">FTP server name or IP address. </param>
		/// <remarks>
		///	<para>Most callers should use <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String,System.String)"/> method to complete the logon process as this will provide complete information about 
		/// the sever. If preferred, it is possible to invoke <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String)"/> 
		/// which will log on the server as an anonymous user.</para>
		///	<para>Please note the differences between the two methods. To logon a server, use the method 
		/// <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String,System.String)"/>.</para>
		/// </remarks>
		public void Connect(string serverName)
		{
			this.Connect(serverName, this.DefaultPort, SslSecurityMode.None);
		}

		/// <summary>
		/// Connects to the specified FTP server over SSL/TLS.
		/// </summary>
		/// <param name="serverName">FTP server name or IP address. </param>
		/// <param name="security">Security mode.</param>
		/// <remarks>
		///	<para>Most callers should use <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String,System.String)"/> method to complete the logon process as this will provide complete information about 
		/// the sever. If preferred, it is possible to invoke <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String)"/> 
		/// which will log on the server as an anonymous user.</para>
		///	<para>Please note the differences between the two methods. To logon a server, use the method 
		/// <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String,System.String)"/>.</para>
		/// </remarks>
		public void Connect(string serverName, SslSecurityMode security)
		{
			// Port 0 is passed so ValidateTcpAddress can choose the port that suits the security
			// mode.
			this.Connect(serverName, 0, security);
		}

		/// <summary>
		/// Connects to the FTP server over SSL/TLS.
		/// </summary>
		/// <param name="serverName">FTP server name or IP address. </param>
		/// <param name="serverPort">A TCP port number.</param>
		/// <param name="security">Security mode.</param>
		/// <remarks>
		///	<para>Most callers should use <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String,System.String)"/> method to complete the logon process as this will provide complete information about 
		/// the sever. If preferred, it is possible to invoke <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String)"/> 
		/// which will log on the server as an anonymous user.</para>
		///	<para>Please note the differences between the two methods. To logon a server, use the method 
		/// <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String,System.String)"/>.</para>
		/// </remarks>
		public void Connect(string serverName, int serverPort, SslSecurityMode security)
		{
			// Address and port are passed by ref and may be changed before connecting.
			ValidateTcpAddress(ref serverName, ref serverPort, security);
			this.Connect(serverName, serverPort, null, security, this.sslParameters.SslExplicitAuthType, null);
		}

		void IRemoteFileSystem.Disconnect()
		{
			this.DisconnectSync(null);
		}

		/// <summary>
		/// Disconnects the server.
		/// </summary>
		/// <returns>Disconnect message returned by the server.</returns>
		public string Disconnect()
		{
			return this.DisconnectSync(null);
		}

		/// <summary>
		/// Gets a download stream. This method locks Ftp object until stream is closed.
		/// </summary>
		/// <param name="remotePath">File to download.</param>
		/// <returns>Download stream.</returns>
		/// <remarks>
		///		<para>The method locks the Ftp object and should not be used for multiple file transfer.
		///	Please use <see cref="M:ComponentPro.Net.Ftp.AddToQueue(ComponentPro.IO.FileItemBase,System.Int64,ComponentPro.IO.FileSystemTransferOptions)"/> to download multiple files.</para>
		///	<para>Since the method locks Ftp object, <see cref="M:ComponentPro.Net.Ftp.Disconnect"/> and other methods should not be invoked until the stream is closed. This also means that <see cref="P:ComponentPro.Net.Ftp.CurrentOperation"/>
		/// property will always be null.</para>
		///	<para>The file stream is valid until the control connection is closed. Creating a download stream does not guarantee that
		/// the file actually exists. You can use <see cref="M:ComponentPro.Net.Ftp.FileExists(System.String)"/> to check existance.
		///	It is safe to close the download stream only.</para> 
		///	<para>Although the same Ftp object cannot be used to perform another file transfer while the download stream is open, it is
		///still possible to send data to the sever by using <see cref="M:System.IO.Stream.BeginWrite(System.Byte[],System.Int32,System.Int32,System.AsyncCallback,System.Object)"/> method. New data sent to 
		///the server will automatically be shown in the data (download) stream upon read.</para>
		/// </remarks>
		public Stream GetDownloadStream(string remotePath)
		{
			// Starts at the beginning of the file, offset 0.
			return this.GetDownloadStream(remotePath, SeekOrigin.Begin, 0L);
		}
		
		/// <summary>
		/// Gets a download stream. This method locks Ftp object until stream is closed.
		/// </summary>
		/// <param name="remotePath">File to download.</param>
		/// <param name="origin">Seek origin.</param>
		/// <param name="offset">Number of bytes to under <i>origin</i> to seek.</param>
		/// <returns>Download stream.</returns>
		/// <remarks>
		///		<para>The method locks the Ftp object and should not be used for multiple file transfer.
		///	Please use <see cref="M:ComponentPro.Net.Ftp.AddToQueue(ComponentPro.IO.FileItemBase,System.Int64,ComponentPro.IO.FileSystemTransferOptions)"/> to download multiple files.</para>
		///	<para>Since the method locks Ftp object, <see cref="M:ComponentPro.Net.Ftp.Disconnect"/> and other methods should not be invoked until the stream is closed. This also means that <see cref="P:ComponentPro.Net.Ftp.CurrentOperation"/>
		/// property will always be null.</para>
		///	<para>The file stream is valid until the control connection is closed. Creating a download stream does not guarantee that
		/// the file actually exists. You can use <see cref="M:ComponentPro.Net.Ftp.FileExists(System.String)"/> to check existance.
		///	It is safe to close the download stream only.</para> 
		///	<para>Although the same Ftp object cannot be used to perform another file transfer while the download stream is open, it is
		///still possible to send data to the sever by using <see cref="M:System.IO.Stream.BeginWrite(System.Byte[],System.Int32,System.Int32,System.AsyncCallback,System.Object)"/> method. New data sent to 
		///the server will automatically be shown in the data (download) stream upon read.</para>
		/// </remarks>
		public Stream GetDownloadStream(string remotePath, SeekOrigin origin, long offset)
		{
			ValidatePath(remotePath, "remotePath");

			Validator.ValidateSeekParameters(origin, offset, "offset");

			return this.GetDownloadStreamSync(remotePath, origin, offset, null);
		}

		/// <summary>
		/// Gets an upload stream. This method locks Ftp object until stream is closed.
		/// </summary>
		/// <param name="remotePath">File  to upload.</param>
		/// <returns>Upload stream.</returns>
		/// <remarks>
		///		<para>The method locks the Ftp object and should not be used for multiple file transfer.
		///	Please use <see cref="M:ComponentPro.Net.Ftp.AddToQueue(ComponentPro.IO.FileItemBase,System.Int64,ComponentPro.IO.FileSystemTransferOptions)"/> to upload multiple files.</para>
		///	<para>Since the method locks Ftp object, <see cref="M:ComponentPro.Net.Ftp.Disconnect"/> and other methods should not be invoked until the stream is closed. This also means that <see cref="P:ComponentPro.Net.Ftp.CurrentOperation"/>
		/// property will always be null.</para>
		///	<para>It is always safe to call <see cref="M:System.IO.Stream.Close"/> method of the upload stream.</para>
		/// </remarks>
		public Stream GetUploadStream(string remotePath)
		{
			ValidatePath(remotePath, "remotePath");
			// The path is validated here and again by the three-argument overload.
			return this.GetUploadStream(remotePath, SeekOrigin.Begin, 0L);
		}

		/// <summary>
		/// Gets an upload stream. This method locks Ftp object until stream is closed.
		/// </summary>
		/// <param name="remotePath">File  to upload.</param>
		/// <param name="origin">Seek origin.</param>
		/// <param name="offset">Number of bytes to under <i>origin</i> to seek.</param>
		/// <returns>Upload stream.</returns>
		/// <remarks>
		///		<para>The method locks the Ftp object and should not be used for multiple file transfer.
		///	Please use <see cref="M:ComponentPro.Net.Ftp.AddToQueue(ComponentPro.IO.FileItemBase,System.Int64,ComponentPro.IO.FileSystemTransferOptions)"/> to upload multiple files.</para>
		///	<para>Since the method locks Ftp object, <see cref="M:ComponentPro.Net.Ftp.Disconnect"/> and other methods should not be invoked until the stream is closed. This also means that <see cref="P:ComponentPro.Net.Ftp.CurrentOperation"/>
		/// property will always be null.</para>
		///	<para>It is always safe to call <see cref="M:System.IO.Stream.Close"/> method of the upload stream.</para>
		/// </remarks>
		public Stream GetUploadStream(string remotePath, SeekOrigin origin, long offset)
		{
			ValidatePath(remotePath, "remotePath");

			Validator.ValidateSeekParameters(origin, offset, "offset");

			return this.GetUploadStreamSync(remotePath, origin, offset, null);
		}

		/// <summary>
		/// Creates a directory if it does not exist.
		/// </summary>
		/// <param name="path">Directory to create.</param>
		/// <returns>Returns resolved name of the new directory.</returns>
		public override string CreateDirectory(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			return this.CreateDirectorySync(path, null, null);
		}

		/// <summary>
		/// Copies an existing remote file to a new remote file without downloading the source file to local machine.
		/// </summary>
		/// <param name="destinationFtpServer">FTP server to store the files.</param>
		/// <param name="sourceFilePath">Source file. Can be UNC path or local path.</param>
		/// <param name="destinationFilePath">Destination file. Can be UNC path or local path.</param>
		/// <remarks>
		///	<para>This function requires Servers Managed Byte mode (SITE MBMODE) to be set in the source server in order to transfer the 
		///file bypassing local computer. If MBMODE is not set or not supported then the source file is downloaded to the local
		///machine before it is uploaded to destination server. Please refer to FTP RFC draft escribing FTP protocol extentions for more
		///information about MBMODE.</para>
		///	<para>The method requires that <see cref="P:ComponentPro.Net.Ftp.AccessMode"/> of both the source (this) and destination Ftp
		/// object must be set to <see cref="F:ComponentPro.IO.AccessMode.Passive"/>.</para>
		/// </remarks>
		public void RemoteCopy(Ftp destinationFtpServer, string sourceFilePath, string destinationFilePath)
		{
			if (destinationFtpServer == null)
			{
				throw new ArgumentNullException("destinationFtpServer");
			}
			FileSystemPath.ValidateRemotePath(sourceFilePath, "sourceFilePath");
			FileSystemPath.ValidateRemotePath(destinationFilePath, "destinationFilePath");

			this.RemoteCopySync(destinationFtpServer, sourceFilePath, destinationFilePath, null);
		}
		
		/// <summary>
		/// Removes issued but unexecuted commands in the command channel.
		/// </summary>
		/// <remarks>
		/// The function does not abort a command that is being processed. It only
		/// removes unexecuted commands in the command queue.
		/// </remarks>
		public void ClearCommandChannel()
		{
			this.ClearCommandChannelSync(null);
		}
		
		/// <summary>
		/// Changes security protocol if connection is already using SSL/TLS.
		/// </summary>
		/// <remarks>
		/// This function should be used when the server requires that initial data connection should be made 
		/// using unsecured connection. Once the data connection is made and all data is received then this 
		/// function can be called to switch back to secured mode.
		/// </remarks>
		public void UpgradeConnection()
		{
			this.UpgradeConnectionSync(null, sslParameters.SslExplicitAuthType, null);
		}

		public override void Rename(string path, string newPath)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			FileSystemPath.ValidateRemotePath(newPath, "newPath");
			this.RenameSync(path, newPath, null, null);
		}

		/// <summary>
		/// Returns a raw list of names in a remote directory. This method returns the list in its original format without trying to 
		/// identify file properties.
		/// </summary>
		/// <returns>A raw lising of the file names and/or file properties.</returns>
		public string[] ListRawName()
		{
			return this.ListSync(null, FtpListingType.List, null, null);
		}

		/// <summary>
		/// Returns a raw list of names in a remote directory. This method returns the list in its original format without trying to 
		/// identify file properties.
		/// </summary>
		/// <param name="parameter">Parameter used to invoke the method.</param> 
		/// <returns>A raw lising of the file names and/or file properties.</returns>
		public string[] ListRawName(string parameter)
		{
			return this.ListSync(parameter, FtpListingType.List, null, null);
		}


		/// <summary>
		/// Returns a raw list of names in the specified path that match search condition. 
		/// A wildcard character can be used in matching the names. This method returns the list in its original format without trying to 
		/// identify file properties.
		/// </summary>
		/// <param name="parameter">Parameter used to invoke the method.</param>
		/// <param name="searchCondition">Search condition object.</param>
		/// <returns>An array of strings that represent directory listing in the raw format as sent by the remote server or null if the directory is empty.</returns>
		/// <remarks>
		///		<para>The method calls the LIST command with specified parameter and returns the list in its raw format.</para>
		///		<para>NLIST command does not accept wildcards but since the method uses LIST command it can accept wildcards, for example 
		///LIST *.doc command makes the server to return description for the files that has doc extention. Please note, despite the name of the command 
		///you do not receive names of the files only.</para>
		/// </remarks>
		public string[] ListRawName(string parameter, SearchCondition searchCondition)
		{
			if (searchCondition != null)
			{
				NameSearchCondition nameSearch = searchCondition as NameSearchCondition;
				if (nameSearch == null)
				{
					throw new ArgumentException("The function only accepts NameSearchCondition for the searchCondition parameter.", "searchCondition");
				}
			}
			return this.ListSync(parameter, FtpListingType.List, searchCondition, null);
		}

		/// <summary>
		/// List the name of the items in the current directory.
		/// </summary>
		/// <returns>An array containing the name of the items in the current directory.</returns>
		/// <remarks>
		///		<para>This method is equivalent to calling <see cref="M:ComponentPro.Net.Ftp.ListName(System.String)"/> by passing <see cref="P:ComponentPro.IO.FileTreeNodeBase.CurrentDirectory"/> as parameter value,
		///</para>
		/// </remarks>
		public override string[] ListName()
		{
			return this.ListSync(null, FtpListingType.NameList, null, null);
		}

		/// <summary>
		///	Returns names of the files in the specified directory.
		/// </summary>
		/// <param name="parameter">Parameter used to invoke the method.</param>
		/// <returns>An array of strings that represent file names.</returns>
		public override string[] ListName(string parameter)
		{
			return this.ListSync(parameter, FtpListingType.NameList, null, null);
		}
		
		/// <summary>
		///	Returns names of the filteres based on the specified parameter and search condition.
		/// </summary>
		/// <param name="parameter">Parameter used to invoke the method.</param>
		/// <param name="searchCondition">Search condition object.</param>
		/// <returns>An array of filtered names.</returns>
		/// <remarks>
		///		<para>
		///Directory name including wild card characters are also supported.
		///For example ListName("c:\\sample files *.cs") method call will return all the files in 
		///"c:\sample files" directory with .cs extention.
		///For method calls like ListName("*.cs") the method returns only .cs files in the
		///<see cref="P:ComponentPro.IO.FileTreeNodeBase.CurrentDirectory"/> directory.</para>
		///<para><paramref name="parameter"/> can also include UNC paths. </para>
		///	<para>When invoking the method in ASCII mode the method may return invalid names when two or more users are 
		///listing the same directory.</para>
		///<para><paramref name="parameter"/> can also include directory names that contain wild card character (*), for example
		///ListName("c:\\sample files *.cs").</para>
		/// </remarks>
		public override string[] ListName(string parameter, SearchCondition searchCondition)
		{
			return this.ListSync(parameter, FtpListingType.NameList, searchCondition, null);
		}

		protected internal override string[] ListNameSync(string path, SearchCondition searchCondition, AsyncOperation asyncOp)
		{
			return this.ListSync(path, FtpListingType.NameList, searchCondition, asyncOp);
		}

		/// <summary>
		///	Returns file items in the <i>current directory</i>.
		/// </summary>
		/// <remarks>
		///		<para>This method is equivalent to calling <see cref="M:ComponentPro.Net.Ftp.ListDirectory(System.String)"/> by passing <see cref="P:ComponentPro.IO.FileTreeNodeBase.CurrentDirectory"/> as parameter value,
		///</para>
		/// </remarks>
		public override FileInfoCollection ListDirectory()
		{
			return this.ListDirectorySync((string)null, (string)null, (SearchCondition)null, ListDirFlags.None, null);
		}

		/// <summary>
		///	Returns file items in the <i>current directory</i> that match search condition.
		/// </summary>
		/// <param name="searchCondition">Search condition object.</param>
		/// <remarks>
		///		<para>This method is equivalent to calling <see cref="M:ComponentPro.Net.Ftp.ListDirectory(System.String,ComponentPro.IO.SearchCondition)"/> by passing <see cref="P:ComponentPro.IO.FileTreeNodeBase.CurrentDirectory"/> as first parameter and <i>searchCondition</i> as the last parameter,
		///</para>
		/// </remarks>
		public override FileInfoCollection ListDirectory(SearchCondition searchCondition)
		{
			return this.ListDirectorySync((string)null, (string)null, searchCondition, ListDirFlags.None, null);
		}

		/// <summary>
		///	Returns file items in the specified directory.
		/// </summary>		
		public override FileInfoCollection ListDirectory(string parameter)
		{
			return this.ListDirectorySync(parameter, parameter, (SearchCondition)null, ListDirFlags.None, null);
		}

		/// <summary>
		///	Returns file items in the specified directory that match search condition.
		/// </summary>	
		/// <param name="parameter">Parameter used to invoke the method.</param>
		/// <param name="searchCondition">Search condition object.</param>
		/// <remarks>
		///	<para>If <paramref name="parameter"/> is a file, then it will be interpreted as wildcard. The method will list items only in its parent directory.</para>
		///	<para>If <paramref name="parameter"/> contains wildcards then only files with extentions that match the regular expression are returned.</para>
		/// </remarks>
		public override FileInfoCollection ListDirectory(string parameter, SearchCondition searchCondition)
		{
			return this.ListDirectorySync(parameter, parameter, searchCondition, ListDirFlags.None, null);
		}
		
		/// <summary>
		/// Exactly three items are required; the account item may be null but must be present.
		/// </summary>
		void IRemoteFileSystem.Authenticate(params object[] parameters)
		{
			if (parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			
			if (parameters.Length != 3)
			{
				throw new ArgumentException("Parameter list must contain user name, password and account name", "parameters");
			}

			string userName;
			string password;
			string account;

			try 
			{
				userName = (string)parameters[0];
				password = (string)parameters[1];
				account = (string)parameters[2];
			}
			catch
			{
				throw new ArgumentException("Parameter list must contain user name, password and account name", "parameters");
			}

			this.Authenticate(userName, password, account);
		}

		void IRemoteFileSystem.Authenticate(string userName, string password)
		{
			Authenticate(userName, password, null);
		}

		/// <summary>
		///	Logs the user on to FTP server
		/// </summary>
		/// <param name="userName">User name that is used to log on a FTP server.</param>
		/// <param name="password">Password that is used to log on a FTP server.</param>
		public string Authenticate(string userName, string password)
		{
			return this.Authenticate(userName, password, null);
		}

		/// <summary>
		///	Logs the user on to FTP server
		/// </summary>
		/// <param name="userName">User name that is used to log on a FTP server.</param>
		/// <param name="password">Password that is used to log on a FTP server.</param>
		/// <param name="account">Accouht name that is used to log on a FTP server. Account name is required for certain FTP servers.</param>
		/// <remarks>
		/// <para>If <paramref name="userName"/> is null or empty user name is set to anonymous.</para>
		/// <para>If <paramref name="password"/> is null the ActiveUserPassword is set to <see cref="P:ComponentPro.IO.PlatformInformation.StandardEMailAddress"/>
		/// string value. To successfully logon an FTP server, e-mail address format must be used.</para>
		/// </remarks>
		public string Authenticate(string userName, string password, string account)
		{
			return this.InternalAuthenticateSync(userName, password, account, null);
		}

		/// <summary>
		///	Reinitializes FTP connection by sending REIN FTP command to the server.
		/// </summary>
		/// <remarks>
		/// <para>After you used this method, the only action you can perform is to call <see cref="M:ComponentPro.Net.Ftp.Authenticate(System.String,System.String,System.String)"/> 
		/// to reinitiaze the connection to the FTP server. You cannot perform any other actions unless you have successfully called Authenticate() method.</para>
		/// </remarks>
		public void Reinitialize()
		{
			this.ReinitializeSync(null);
		}

		/// <summary>
		/// Gets information about an item.
		/// </summary>
		/// <returns>File or directory information.</returns>
		public override FileInfoBase GetItemInfo(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			return this.GetItemInfoSync(path, GetItemInfoParts.All, null);
		}

		/// <summary>
		///	Gets length of a file.
		/// </summary>
		/// <param name="filePath">File path</param>
		/// <returns>The length of the file.</returns>
		public override long GetFileLength(string filePath)
		{
			FileSystemPath.ValidateRemotePath(filePath, "filePath");
			return this.GetFileLengthSync(filePath, null);
		}

		/// <summary>
		///	Determines wheher a file exists.
		/// </summary>
		/// <param name="filePath">Absolute if <i>absolutePath</i> is set to true; otherwise relative path to the current path of the device.</param>
		/// <returns>True if a file specified exists; otherwise false.</returns>
		public override bool FileExists(string filePath)
		{
			FileSystemPath.ValidateRemotePath(filePath, "filePath");
			return this.FileExistsSync(filePath, null);
		}
		
		/// <summary>
		///	Determines wheher a directory exists.
		/// </summary>
		/// <param name="directoryPath">Directory path.</param>
		/// <returns>True if the specified directory exists; otherwise false.</returns>
		public override bool DirectoryExists(string directoryPath)
		{
			FileSystemPath.ValidateRemotePath(directoryPath, "directoryPath");
			return this.DirectoryExistsSync(directoryPath, null);
		}

		/// <summary>
		///	Gets supported <see cref="T:ComponentPro.IO.FileChecksumType"/> types.
		/// </summary>
		public override FileChecksumType[] GetSupportedChecksumTypes()
		{
			// Checksum types come from the cached feature flags, so the result reflects what the
			// server reported at logon, not a fresh query.
			ArrayList list;
			FileChecksumType[] ret;
			lock (syncRoot)
			{
				// Feature flags are only known after logon, so calling this earlier throws.
				if (!isInitialized)
				{
					throw new InvalidOperationException("Not logged on.");
				}

				list = new ArrayList();
				// The order is fixed: CRC, then MD5, then SHA-1; a server with none of these gives
				// an empty array, not null.
				if ((ftpFeatures & FtpFeatures.CrcChecksum) != 0)
				{
					list.Add(FileChecksumType.Crc);
				}
				if ((ftpFeatures & FtpFeatures.MD5Hash) != 0)
				{
					list.Add(FileChecksumType.MD5);
				}
				if ((ftpFeatures & FtpFeatures.SHA1Hash) != 0)
				{
					list.Add(FileChecksumType.Sha1);
				}
				ret = (FileChecksumType[])list.ToArray(typeof(FileChecksumType));
			}
			return ret;
		}

		/// <summary>
		/// Symbolic links are not supported over this protocol; both link operations always throw.
		/// </summary>
		protected internal override void CreateSymlinkSync(string path, string target, AsyncOperation asyncOp)
		{
			throw new NotSupportedException();
		}

		protected internal override string ResolveSymlinkSync(string path, AsyncOperation asyncOp)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Sends an ftp command.
		/// </summary>
		/// <param name="command">Command to send.</param>
		public void SendCommand(string command)
		{
			Validator.ValidateString(command, "command");
			this.SendCommandSync(command, null);
		}

		/// <summary>
		/// Reads the incoming ftp response. This method uses standart socket operation for reading the response. Therefore,
		///this method will block the thread until response is received. Please remember that this method will not recieve 
		///response if no reply is being expected.
		/// </summary>
		public FtpResponse ReadResponse()
		{
			return this.ReadResponseSync(null);
		}
		
		/// <summary>
		/// Sets the last write time of the specified file.
		/// </summary>
		/// <param name="path">Path to the file with wild card characters.</param>
		/// <param name="newDateTime">Date time to set.</param>
		public override void SetLastWriteTime(string path, DateTime newDateTime)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			this.SetLastWriteTimeSync(path, newDateTime, null);
		}
		
		/// <summary>
		/// Sends NOOP command to the server.
		/// </summary>
		/// <exception cref="T:System.TimeoutException">The connection is terminated due to inactivity.</exception>
		/// <remarks>Some FTP server disconnects control connection if the size of data that was received is bigger than the inactivity 
		/// timeout. For example, it NameList() command invoked with fileName parameter times out the control connection.
		/// In this case Control connection remains open but data connection is aborted due to timeout. Use the method to perform a NoOperation 
		/// command on the Control Connection.
		/// If the data connection itself timed out standart responses delivered through the <see cref='ComponentPro.Net.Ftp.CommandReceived'/> 
		/// event are generated. When full response from remote machine is received, status is evaluated, execution paused and continued 
		/// based on the result. For example, if the command is NameList() then when full response is received (674 bytes received. 686 bytes total) the Flush() method is 
		/// invoked. When user calls ReadResponse() method, the data is received.
		/// Flush method behaves slightly differep in data connection. If the server sends 674 bytes and total size is 686 bytes the Flush method consumes all 
		/// 674 bytes and does not discard the response. When ReadResponse() method is called the standart data is returned. </remarks>
		public void KeepAlive()
		{
			this.SystemCommandSync("NOOP", null);
		}

		/// <summary>
		/// Invokes SYST command to identify the remote system.
		/// </summary>
		/// <returns></returns>
		/// <remarks>
		/// <para>The method invokes SYST command to identify the server type. The value is stores in ServerType property.</para>
		/// <para>If the server is custom made http://www.IETF.org  suggests that full response must be provided to the user.
		/// SYST is the recommended command for this functionality. Use the method to retrieve string returned as reply to 
		/// SYST command. Reply string values should not be cached becuase they are not defined in the standart. This method
		/// is more flexible than accessing to the ServerType property.</para> 
		/// </remarks>
		public string GetSystemName()
		{
			// The raw SYST reply is passed through ChangeSystemResponseToEnglish before it is
			// returned.
			string reply = this.SystemCommandSync("SYST", null).RawResponse;
			return StringUtils.ChangeSystemResponseToEnglish(reply);
		}
		
		/// <summary>
		/// Invokes SITE command.
		/// </summary>
		/// <param name="command">Command to send.</param>
		/// <returns>The server response.</returns>
		public string Site(string command)
		{
			Validator.ValidateString(command, "command");

			// The command text follows SITE unchanged; only ValidateString is applied to it.
			return this.SystemCommandSync("SITE " + command, null).RawResponse;
		}

		/// <summary>
		///	Sets current directory to specified directory on a remote storage.
		/// </summary>
		/// <remarks>
		///	<para>File system properties <see cref="P:ComponentPro.IO.FileSystem.CurrentDirectory"/> and <see cref="P:ComponentPro.IO.FileSystem.CurrentDrive"/> are updated successfully after the method is called.</para>
		/// <para>Thye method restores current directory during reconnection.</para>
		/// </remarks>
		public override void SetCurrentDirectory(string path)
		{
			FileSystemPath.ValidateRemotePathCanBeEmpty(path, "path");
			this.SetCurrentDirectorySync(path, null);
		}

		/// <summary>
		///	Gets last write time of a file or directory.
		/// </summary>
		/// <param name="path">Path to an item.</param>
		/// <returns>Last write time. Coordinated universal time (UTC) or local time.</returns>
		/// <remarks>FTP servers may support odd time formats. If the server does not support <see cref="M:ComponentPro.Net.Ftp.GetServerTimeDifference"/> method implementation the method uses time zone of the 
		///local client. If the client and the server is in the same time zone but difference is not more than few seconds then the result will be correct not matter wheter the local 
		///client is in the same time zone or not. Also there are certain time zone enforcements thay may cause some result to be off by X minutes or few seconds. You should call 
		///SetCurrentDirectory() or DateTimePro.CurrentCultureTimeZone must be set to the server time zone.
		///Also this method will automatically adjust client side time to server time using GMT directive if the server supports this option and if client and the server is in 
		///different time zones. but in order to get reliable results, SetCurrentDirectory() or DateTimePro.CurrentCultureTimeZone must be set to the server time zone.</para>
		/// </remarks>
		public override DateTime GetLastWriteTime(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			return this.GetLastWriteTimeSync(path, null);
		}

		/// <summary>
		/// Creates a remote file with a unique name with the same contents as the given stream.
		/// </summary>
		/// <param name="sourceStream">Source data stream.</param>
		/// <returns>Key generated by server to recognize the file.</returns>
		/// <remarks>
		/// <para>The method support both active and passive mode. </para>
		/// <para>The method may not work for multiple uploads to the same remote directory. In such case, please use TempDirectory property.</para>
		/// <para>The uploaded file name is returned by <see cref="P:ComponentPro.Net.FtpResponse.Description"/> property.</para>
		/// </remarks>
		public string UploadUniqueFile(Stream sourceStream)
		{
			if (sourceStream == null)
			{
				throw new ArgumentNullException("sourceStream");
			}

			// ftpMethod must be set before the copy, since it chooses the upload command; STOU
			// makes the server pick the name, so the destination path given is only a placeholder.
			ftpMethod = "STOU";
			CopyToSyncCallback(sourceStream, (long)0, this, null, "/UndefinedName", (long)0, -1L, null);
			// The server-chosen name is taken from the last reply's description, so this must be
			// read right after the copy, before any other command replaces lastFtpResponse.
			FtpResponse response = this.lastFtpResponse;
			return StringUtils.ExtractFileName(response.Description);
		}

		/// <summary>
		/// Creates a remote file with a unique name with the same contents as the given file.
		/// </summary>
		/// <param name="localPath">File item representing source local file.</param>
		/// <returns>Key generated by server to recognize the file.</returns>
		/// <remarks>
		/// <para>The method support both active and passive mode. </para>
		/// <para>The method may not work for multiple uploads to the same remote directory. In such case, please use TempDirectory property.</para>
		/// <para>The uploaded file name is returned by <see cref="P:ComponentPro.Net.FtpResponse.Description"/> property.</para>
		/// </remarks>
		public string UploadUniqueFile(string localPath)
		{
			// The local path is checked as a local path, unlike AppendFile, because it is read
			// through DiskFileSystem.
			FileSystemPath.ValidateLocalPath(localPath, "localPath");
			
			ftpMethod = "STOU";

			DiskFileSystem sourceFileSystem = new DiskFileSystem();
			sourceFileSystem.CopyToSync(null, localPath, 0L, this, null, "/UndefinedName", 0L, -1L, null);
			FtpResponse response = this.lastFtpResponse;
			return StringUtils.ExtractFileName(response.Description);	
		}

		/// <summary>
		/// Deletes a file on a remote machine.
		/// </summary>
		/// <param name="path">File to delete. This file must reside on remote server.</param>
		/// <remarks>
		///		<para>If the file cannot be found <see cref="T:ComponentPro.Net.FtpException"/> will be thrown. The method
		///will not throw <see cref="T:System.IO.FileNotFoundException"/>.</para>
		///	</remarks>
		public override void DeleteFile(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			this.DeleteFileSync(path, null, null);
		}

		/// <summary>
		///	Gets current directory on a remote file system.
		/// </summary>
		/// <returns>Current directory.</returns>
		/// <remarks>
		///	<para>If the object is already authentaticated the method returns an internal value. Therefore,
		///it may not match actual value on the server. Use <see cref="M:ComponentPro.Net.Ftp.SetCurrentDirectory(System.String)"/> methods to
		///change the current directory.</para>
		/// </remarks>
		public override string GetCurrentDirectory()
		{
			return this.GetCurrentDirectorySync(null);
		}

		/// <summary>
		/// Deletes a remote directory.
		/// </summary>
		/// <param name="path">Directory to be deleted. This directory must reside on the server.</param>
		/// <remarks>
		///	<para>Directory name cannot contain wild card characters.</para>
		///	<para>The directory must be empty to be deleted.</para>
		///	<para>If the directory cannot be found <see cref="T:ComponentPro.Net.FtpException"/> is thrown. The method
		///will not throw <see cref="T:System.IO.DirectoryNotFoundException"/>.</para>
		///	<para>The method locks current directory during operation and restores it after finished.</para>
		/// </remarks>
		public override void DeleteDirectory(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			this.DeleteDirectorySync(path, null, null);
		}

		/// <summary>
		/// Appends the content to the end of a file on a remote machine.
		/// </summary>
		/// <param name="sourceStream">Source data stream.</param>
		/// <param name="remotePath">File on a remote server where file will be appended.</param>
		/// <returns>
		/// Length of the remote file that was appended if the file already existed; otherwise 0.
		/// </returns>
		/// <remarks>
		/// <para>The method appends full content of the source file. If length property of the source file could not be calculated due to lack of 
		/// <see cref="T:ComponentPro.IO.FileSystem"/> object support, <see cref="M:ComponentPro.Net.Ftp.AppendFile(System.String,System.String)"/> method throws 
		/// <see cref="T:ComponentPro.Net.FtpException"/> exception. Please use <see cref="M:ComponentPro.Net.Ftp.GetUploadStream(System.String)"/> method to create an appendable upload 
		/// stream and write data manually.</para>
		///	</remarks>
		public long AppendFile(Stream sourceStream, string remotePath)
		{
			return this.AppendFile(sourceStream, remotePath, 0L, -1L);
		}

		/// <summary>
		/// Appends the content to the end of the file on a remote machine.
		/// </summary>
		/// <param name="localPath">File on a local machine to append.</param>
		/// <param name="remotePath">File on a remote server where file will be appended.</param>
		/// <returns>Length of the remote file that was appended.</returns>
		/// <remarks>
		/// <para>The method appends full content of the source file. If length property of the source file could not be calculated due to lack of 
		/// <see cref="T:ComponentPro.IO.FileSystem"/> object support, <see cref="M:ComponentPro.Net.Ftp.AppendFile(System.String,System.String)"/> method throws 
		/// <see cref="T:ComponentPro.Net.FtpException"/> exception. Please use <see cref="M:ComponentPro.Net.Ftp.GetUploadStream(System.String)"/> method to create an appendable upload 
		/// stream and write data manually.</para>
		///	</remarks>
		public long AppendFile(string localPath, string remotePath)
		{
			return this.AppendFile(localPath, remotePath, 0L, -1L);
		}

		/// <summary>
		/// Appends the content to the end of a file on a remote machine.
		/// </summary>
		/// <param name="sourceStream">Source data stream.</param>
		/// <param name="remotePath">File on a remote server where file will be appended.</param>
		/// <param name="length">Number of bytes to append.</param>
		/// <returns>
		/// Length of the remote file that was appended if the file already existed; otherwise 0.
		/// </returns>
		public long AppendFile(Stream sourceStream, string remotePath, long length)
		{
			return this.AppendFile(sourceStream, remotePath, 0L, length);
		}

		/// <summary>
		/// Appends the content to the end of the file on a remote machine.
		/// </summary>
		/// <param name="localPath">File on a local machine to append.</param>
		/// <param name="remotePath">File on a remote server where file will be appended.</param>
		/// <param name="localOffset">Offset in the local stream to begin the transfer.</param>
		/// <param name="length">Number of bytes to append.</param>
		/// <returns>Length of the remote file that was appended.</returns>
		public long AppendFile(string localPath, string remotePath, long localOffset, long length)
		{
			// Offset and length are checked together; a length of -1, as passed by the shorter
			// overloads, means the rest of the source.
			Validator.ValidateFilePosition(localOffset, "localOffset", length, "length");
			// localPath is checked with the remote-path rule here, unlike UploadUniqueFile, which
			// uses ValidateLocalPath.
			FileSystemPath.ValidateRemotePath(localPath, "localPath");
			ValidatePath(remotePath, "remotePath");

			// APPE makes the upload append to the remote file; the destination offset stays 0
			// because the server writes at the end of the file.
			this.ftpMethod = "APPE";
			DiskFileSystem workingFileSystem = new DiskFileSystem();
			return workingFileSystem.CopyToSync(null, localPath, localOffset, this, null, remotePath, (long)0, length, null);
		}

		/// <summary>
		/// Appends the content to the end of a file on a remote machine.
		/// </summary>
		/// <param name="sourceStream">Source data stream.</param>
		/// <param name="remotePath">File on a remote server where file will be appended.</param>
		/// <param name="localOffset">Offset in the local stream to begin the transfer.</param>
		/// <param name="length">Number of bytes to append.</param>
		/// <returns>
		/// Length of the remote file that was appended if the file already existed; otherwise 0.
		/// </returns>
		public long AppendFile(Stream sourceStream, string remotePath, long localOffset, long length)
		{
			if (sourceStream == null)
			{
				throw new ArgumentNullException("sourceStream");
			}

			Validator.ValidateFilePosition(localOffset, "localOffset", length, "length");
			ValidatePath(remotePath, "remotePath");

			// Same append method as the file overload; the stream is read from localOffset for
			// length bytes.
			this.ftpMethod = "APPE";
			return FileSystem.CopyToSyncCallback(sourceStream, localOffset, this, null, remotePath, (long)0, length, (AsyncOperation)null);
		}

		/// <summary>
		/// Forces the Server to validate all issued but not yet executed commands and return error.
		/// </summary>
		/// <param name="timeout">Flush timeout in seconds.</param>
		/// <returns>Response received as a result of operation.</returns>
		/// <remarks>
		/// The function does not abort a command that is being processed. It only
		/// removes unexecuted commands in the command queue.
		/// </remarks>
		public FtpResponse Flush(int timeout)
		{
			// Zero is allowed and means an immediate poll; only negative values are rejected.
			if (timeout < 0) 
			{
				throw new ArgumentOutOfRangeException("timeout", "Argument is out of range of valid values.");
			}
			return this.FlushSync(timeout, null);
		}

		/// <summary>
		/// Shares the same enter/finalize bracket as other control-channel operations; exceptions
		/// are processed and then rethrown.
		/// </summary>
		private FtpResponse FlushSync(int timeout, AsyncOperation asyncOp)
		{
			this.EnterFileTransfer();
			try
			{
				this.SetTransferStateSync();

				return this.ExecuteFlushSync(timeout, asyncOp);
			}
			catch (Exception exception)
			{
				this.ProcessException(exception);
				throw;
			}
			finally
			{
				this.FinalizeTransferStateSync();
			}
		}

		/// <summary>
		/// Flush only works from a transfer-related state; any other state throws
		/// InvalidOperationException naming that state in lower case.
		/// </summary>
		private FtpResponse ExecuteFlushSync(int timeout, AsyncOperation asyncOp)
		{
			// The control socket is taken from the data connection object; the poll reads replies
			// on it, not on the data channel.
			ISocket socket = dataConnection.ControlSocket;

			switch (state) 
			{
				// When already waiting after an earlier timed-out flush, only a 1 microsecond poll
				// is made; if nothing has arrived yet the call returns null without changing
				// state.
				case RemoteFileSystemState.DataTransferWaitingResponse:
					if (!socket.Poll(1, SocketSelectMode.SelectRead)) 
					{
						// Null means no reply yet, not an error; callers must handle a null
						// result.
						return null;
					}
					break;
				// Receiving and sending states are folded into Transferring so the poll below
				// treats them all the same way.
				case RemoteFileSystemState.ReceivingResponse:
					ChangeState(RemoteFileSystemState.Transferring, asyncOp);
					break;
				case RemoteFileSystemState.SendingResponse:
					ChangeState(RemoteFileSystemState.Transferring, asyncOp);
					break;
				case RemoteFileSystemState.Transferring:
					break;
				default:
					throw new InvalidOperationException(String.Format("Cannot flush control connection because the Ftp object is in '{0}' state.", state.ToString().ToLower()));
			}

			// Poll takes microseconds, so the timeout in seconds is scaled by 1000000; for example
			// a timeout of 5 waits 5 seconds. A timeout of 0 polls without waiting.
			if (state != RemoteFileSystemState.DataTransferWaitingResponse && 
				!socket.Poll(timeout * 1000000, SocketSelectMode.SelectRead)) 
			{
				// On timeout the object is left in DataTransferWaitingResponse so the next Flush
				// call only does a short check instead of waiting the full timeout again.
				ChangeState(RemoteFileSystemState.DataTransferWaitingResponse, asyncOp);
				return null;
			}
		
			// A preliminary (1xx) or intermediate (3xx) reply is not final, so one more reply is
			// read and returned; any other group is returned as is.
			FtpResponse response = GetFtpResponseSync(0, asyncOp);
			if (response.Group != 1 && response.Group != 3) 
			{
				return response;
			}
			return GetFtpResponseSync(0, asyncOp);
		}

		/// <summary>
		/// Set files's transfer type.
		/// </summary>
		/// <param name="transferType">
		/// <para>File transfer type mode.</para>
		///	<para>If transfer type is <see cref="F:ComponentPro.IO.FileTransferType.Binary"/> then it uses Image mode; if it is <see cref="F:ComponentPro.IO.FileTransferType.Text"/> then it uses ASCII mode.</para>
		/// </param>
		public void SetActiveTransferType(FileTransferType transferType)
		{
			// Switching the transfer type uses the same enter/finalize bracket as other commands,
			// so it cannot overlap a running transfer.
			this.EnterFileTransfer();
			try
			{
				this.SetTransferStateSync();
				this.SetFileTransferTypeSync(transferType, null);
			}
			finally
			{
				this.FinalizeTransferStateSync();
			}
		}

		/// <summary>
		///	Gets time difference from Greenwich Mean Time.
		/// </summary>
		/// <returns>Time span.</returns>
		/// <remarks>
		/// If remote server supports GMT protocol, the time returned by the server will be in Greenwich mean format. Otherwise,
		/// it may match time zone of the client or may be in any time zone not changeable to client. The method does not guarantee that the server
		/// returned time in Greenwich mean time format.
		/// </remarks>
		public TimeSpan GetServerTimeDifference()
		{
			return this.GetServerTimeDifferenceSync(null);
		}

		/// <summary>
		/// Returns the same clock ticks, only marked as UTC, except in the GlobalScape case below
		/// where the time keeps its original kind.
		/// </summary>
		private DateTime GetUtcTimeFromCacheSync(DateTime localDifferenceAdjustedTime)
		{
			FtpServerType serverType = this.serverType;

			// GlobalScape servers may run at distributed sites, so their time is not
			// marked as UTC unless the approximate minimum difference exceeds 60 seconds.
			if (serverType == FtpServerType.GlobalScape && approxMinDifference <= 60)
			{
				return localDifferenceAdjustedTime;
			}
			else
			{
				return new DateTime(localDifferenceAdjustedTime.Ticks, DateTimeKind.Utc);
			}
		}

		/// <summary>
		///	Sets permissions of an item.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		public void SetFilePermissions(string remotePath, FtpFilePermissions permissions)
		{
			// Permission values are sent as octal text; for example a value of 493 becomes "755".
			SetFilePermissions(remotePath, Convert.ToString((int)permissions, 8));
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New file permissions.</param>
		public void SetFilePermissions(string remotePath, int permissions)
		{
			SetFilePermissions(remotePath, Convert.ToString(permissions, 8));
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/> based on search condition.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		public void SetFilePermissions(string remotePath, string permissions)
		{
			ValidatePath(remotePath, "remotePath");
			Validator.ValidateString(permissions, "permissions");
			
			this.SetFilePermissionsSync(remotePath, permissions, null);
		}

		private void SetSingleFilePermissionsSync(string path, string permissions, AsyncOperation asyncOp)
		{
			// Path and permissions are joined into a single SITE CHMOD line, so a CR or LF in
			// either would end that line early and send the rest as a separate command; both are
			// rejected before anything is sent.
			if ((path != null && path.IndexOfAny(new char[] { '\r', '\n' }) >= 0) ||
				(permissions != null && permissions.IndexOfAny(new char[] { '\r', '\n' }) >= 0))
			{
				throw new ArgumentException("Line breaks are not allowed in the path or permissions.");
			}

			// EnterFileTransfer is paired with FinalizeTransferStateSync in the finally block, so
			// the transfer state is restored even when the send or the reply check throws.
			this.EnterFileTransfer();
			try
			{
				this.SetTransferStateSync();
				this.SendRawCommandSync("SITE CHMOD " + permissions + " " + path, asyncOp);
				// Only a 2xx reply counts as success; any other group, including 3xx, is reported
				// as unsupported rather than passed on as the server's own error.
				if (this.GetFtpResponseSync(0, asyncOp).Group != 2)
				{
					throw new FtpException("The requested operation is not supported.", FtpExceptionStatus.OperationFailed);
				}
			}
			catch (Exception exception)
			{
				this.ProcessException(exception);
				throw;
			}
			finally
			{
				this.FinalizeTransferStateSync();
			}
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <returns>File transfer statistics.</returns>
		/// <remarks>
		/// <para>The method collects and set permissions of all files and directories that match the search condition.</para>
		/// </remarks>
		public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, FtpFilePermissions permissions, bool recursive, SearchCondition searchCondition)
		{
			// The enum value is used as the plain permission bits and turned into octal by the int
			// overload.
			int octalPermissions = (int)permissions;
			return this.SetMultipleFilesPermissions(remotePath, octalPermissions, recursive, searchCondition);
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <returns>File transfer statistics.</returns>
		/// <remarks>
		/// <para>The method collects and set permissions of all files and directories that match the search condition.</para>
		/// </remarks>
		public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, string permissions, bool recursive, SearchCondition searchCondition)
		{
			// The string overload never builds the tree first.
			return SetMultipleFilesPermissions(remotePath, permissions, false, recursive, searchCondition);
		}


		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions an sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <returns>File transfer statistics.</returns>
		/// <remarks>
		/// <para>The method collects and set permissions of all files and directories that match the search condition.</para>
		/// </remarks>
		public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, int permissions, bool recursive, SearchCondition searchCondition)
		{
			// Same octal conversion as SetFilePermissions; for example 420 becomes "644".
			return SetMultipleFilesPermissions(remotePath, Convert.ToString(permissions, 8), false, recursive, searchCondition);
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="buildTree">True to collect the file tree in the local file system before setting the file permissions; otherwise false.</param>
		/// <param name="recursive">True to change permissions an sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <returns>File transfer statistics.</returns>
		/// <remarks>
		/// <para>The method collects and set permissions of all files and directories that match the search condition.</para>
		/// </remarks>
		public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, string permissions, bool buildTree, bool recursive, SearchCondition searchCondition)
		{
			return SetMultipleFilesPermissions(remotePath, null, permissions, buildTree, recursive, searchCondition);
		}

		/// <summary>
		/// Either a path or a list of items must be given; both null is an error, while an empty
		/// path is allowed when a path is given.
		/// </summary>
		private void ValidateSetMultipleFilesPermissionsParameters(string remotePath, IEnumerable filesToSet, string permissions)
		{
			if (remotePath == null)
			{
				if (filesToSet == null) throw new ArgumentException("No directory path or files specified to set permissions.");
			}
			else
			{
				// An empty path is allowed, unlike most single-item operations, which reject it.
				FileSystemPath.ValidateRemotePathCanBeEmpty(remotePath, "remotePath");
			}

			Validator.ValidateString(permissions, "permissions");
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="filesToSet">An IEnumerable object containing <see cref="T:ComponentPro.IO.FileInfo"/>, <see cref="T:ComponentPro.IO.DirectoryInfo"/>, <see cref="T:ComponentPro.IO.FileItem"/>
		/// or <see cref="T:ComponentPro.IO.DirectoryItem"/> objects that represent files to change permissions. If user specifies search condition,
		/// these files will be the first set of files to process. Any file that have no matching file times and file already exists is not set.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions an sub directories; otherwise false.</param>
		/// <param name="buildTree">True to collect the file tree in the local file system before setting the file permissions ; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <returns>File transfer statistics.</returns>
		/// <remarks>
		/// <para>The method collects and set permissions of all files and directories that match the search condition.</para>
		/// </remarks>
		public FileSystemTransferStatistics SetMultipleFilesPermissions(string remotePath, IEnumerable filesToSet, string permissions, bool buildTree, bool recursive, SearchCondition searchCondition)
		{
			this.ValidateSetMultipleFilesPermissionsParameters(remotePath, filesToSet, permissions);
			// Symlinks are followed by default in this overload; the extra fixed arguments are
			// passed as shown.
			return this.SetMultipleFilesPermissionsSync(remotePath, filesToSet, permissions, buildTree, recursive, searchCondition, SymlinksResolveAction.FollowSymlinks, 0, false, null);
		}

		/// <summary>
		///	Occurs when SetFilePermissions() method completes.Occurs when SetFilePermissionsAsync() method completes.
		/// </summary>
		public event AsyncCompletedEventHandler SetFilePermissionsCompleted
		{
			// Synchronized accessors serialize add and remove so concurrent subscribers do not
			// lose each other's handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				setFilePermissionsCompleted += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				setFilePermissionsCompleted -= value;
			}
		}
		
		/// <summary>
		///	Raises <see cref="E:ComponentPro.Net.Ftp.SetFilePermissionsCompleted"/> event. 
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="T:ComponentPro.AsyncCompletedEventArgs"/> that contains the event data.</param>
		protected virtual void OnSetFilePermissionsCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// The handler is copied to a local first so a handler removed on another thread
			// between the check and the call cannot cause a null call.
			AsyncCompletedEventHandler handler = setFilePermissionsCompleted;

			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		///	Sets permissions of an item.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="callback">
		///	<para>An optional asynchronous callback, to be called when the read is complete.</para>
		///	<para><see cref="M:ComponentPro.Net.Ftp.OnSetFilePermissionsCompleted(System.Object,ComponentPro.AsyncCompletedEventArgs)"/> method is called.</para>
		/// </param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Asynchronous result object.</returns>
		/// <exception cref="T:ComponentPro.Net.FtpException">FTP server generated error.</exception>
		public ExtendedAsyncResult SetFilePermissionsAsync(string remotePath, FtpFilePermissions permissions, AsyncCompletedEventHandler callback, object userState)
		{
			// The enum is converted to an octal string the same way as the synchronous overload.
			return this.SetFilePermissionsAsync(remotePath, Convert.ToString((int)permissions, 8), callback, userState);
		}

		/// <summary>
		///	Sets permissions of an item.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Asynchronous result object.</returns>
		/// <exception cref="T:ComponentPro.Net.FtpException">FTP server generated error.</exception>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetFilePermissionsCompleted(System.Object,ComponentPro.AsyncCompletedEventArgs)"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetFilePermissionsCompleted"/>
		///event.</para> 
		/// </remarks>
		public ExtendedAsyncResult SetFilePermissionsAsync(string remotePath, FtpFilePermissions permissions, object userState)
		{
			// With no callback given, completion goes to OnSetFilePermissionsCompleted, which
			// raises the SetFilePermissionsCompleted event.
			return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), userState);
		}

		/// <summary>
		///	Sets permissions of an item.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <returns>Asynchronous result object.</returns>
		/// <exception cref="T:ComponentPro.Net.FtpException">FTP server generated error.</exception>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetFilePermissionsCompleted(System.Object,ComponentPro.AsyncCompletedEventArgs)"/>  method or handle <see cref="E:ComponentPro.Net.Ftp.SetFilePermissionsCompleted"/>
		///event.</para> 
		/// </remarks>
		public ExtendedAsyncResult SetFilePermissionsAsync(string remotePath, FtpFilePermissions permissions)
		{
			return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), null);
		}

		/// <summary>
		///	Sets permissions of an item.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="callback">
		///	<para>An optional asynchronous callback, to be called when the read is complete.</para>
		///	<para><see cref="M:ComponentPro.Net.Ftp.OnSetFilePermissionsCompleted(System.Object,ComponentPro.AsyncCompletedEventArgs)"/> method is called.</para>
		/// </param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Asynchronous result object.</returns>
		/// <exception cref="T:ComponentPro.Net.FtpException">FTP server generated error.</exception>
		public ExtendedAsyncResult SetFilePermissionsAsync(string remotePath, int permissions, AsyncCompletedEventHandler callback, object userState)
		{
			return this.SetFilePermissionsAsync(remotePath, Convert.ToString(permissions, 8), callback, userState);
		}

		/// <summary>
		///	Sets permissions of an item.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Asynchronous result object.</returns>
		/// <exception cref="T:ComponentPro.Net.FtpException">FTP server generated error.</exception>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetFilePermissionsCompleted(System.Object,ComponentPro.AsyncCompletedEventArgs)"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetFilePermissionsCompleted"/>
		///event.</para> 
		/// </remarks>
		public ExtendedAsyncResult SetFilePermissionsAsync(string remotePath, int permissions, object userState)
		{
			return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), userState);
		}

		/// <summary>
		///	Sets permissions of an item.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <returns>Asynchronous result object.</returns>
		/// <exception cref="T:ComponentPro.Net.FtpException">FTP server generated error.</exception>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetFilePermissionsCompleted(System.Object,ComponentPro.AsyncCompletedEventArgs)"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetFilePermissionsCompleted"/>
		///event.</para> 
		/// </remarks>
		public ExtendedAsyncResult SetFilePermissionsAsync(string remotePath, int permissions)
		{
			return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), null);
		}

		/// <summary>
		///	Sets permissions of an item.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Asynchronous result object.</returns>
		/// <exception cref="T:ComponentPro.Net.FtpException">FTP server generated error.</exception>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetFilePermissionsCompleted(System.Object,ComponentPro.AsyncCompletedEventArgs)"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetFilePermissionsCompleted"/>
		///event.</para> 
		/// </remarks>
		public ExtendedAsyncResult SetFilePermissionsAsync(string remotePath, string permissions, object userState)
		{
			return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), userState);
		}

		/// <summary>
		///	Sets permissions of an item.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <returns>Asynchronous result object.</returns>
		/// <exception cref="T:ComponentPro.Net.FtpException">FTP server generated error.</exception>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetFilePermissionsCompleted(System.Object,ComponentPro.AsyncCompletedEventArgs)"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetFilePermissionsCompleted"/>
		///event.</para> 
		/// </remarks>
		public ExtendedAsyncResult SetFilePermissionsAsync(string remotePath, string permissions)
		{
			return this.SetFilePermissionsAsync(remotePath, permissions, new AsyncCompletedEventHandler(this.OnSetFilePermissionsCompleted), null);
		}

		/// <summary>
		///	Occurs when SetMultipleFilesPermissions() method completes.
		/// </summary>
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> SetMultipleFilesPermissionsCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				setMultipleFilesPermissionsCompleted = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(setMultipleFilesPermissionsCompleted, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				setMultipleFilesPermissionsCompleted = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(setMultipleFilesPermissionsCompleted, value);
			}
		}

		/// <summary>
		///	Raises <see cref="E:ComponentPro.Net.Ftp.SetMultipleFilesPermissionsCompleted"/> event. 
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">An <see cref="T:ComponentPro.ExtendedAsyncCompletedEventArgs"/> that contains the event data.</param>
		protected virtual void OnSetMultipleFilesPermissionsCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
		{
			// Local copy, for the same reason as in OnSetFilePermissionsCompleted.
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = setMultipleFilesPermissionsCompleted;

			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in the sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <param name="callback">
		///	<para>An optional asynchronous callback, to be called when the read is complete.</para>
		///	<para><see cref="M:ComponentPro.Net.Ftp.OnSetMultipleFilesPermissionsCompleted(System.Object,ComponentPro.ExtendedAsyncCompletedEventArgs{ComponentPro.IO.FileSystemTransferStatistics})"/> method is called.</para>
		/// </param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Asynchronous result object.</returns>
		/// <exception cref="T:ComponentPro.Net.FtpException">FTP server generated error.</exception>
		/// <remarks>
		/// <para>The method collects and set permissions of all files that match the search condition.</para>
		/// </remarks>
		public ExtendedAsyncResult<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, FtpFilePermissions permissions, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// These overloads do not build the tree first and pass no explicit list of items.
			return this.SetMultipleFilesPermissionsAsync(remotePath, null, Convert.ToString((int)permissions, 8), false, recursive, searchCondition, callback, userState);
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in the sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Asynchronous result object.</returns>
		/// <exception cref="T:ComponentPro.Net.FtpException">FTP server generated error.</exception>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetMultipleFilesPermissionsCompleted(System.Object,ComponentPro.ExtendedAsyncCompletedEventArgs{ComponentPro.IO.FileSystemTransferStatistics})"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetMultipleFilesPermissionsCompleted"/>
		///event.</para> 
		/// <para>The method collects and set permissions of all files that match the search condition.</para>
		/// </remarks>
		public ExtendedAsyncResult<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, FtpFilePermissions permissions, bool recursive, SearchCondition searchCondition, object userState)
		{
			return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), userState);
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in the sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <returns>Asynchronous result object.</returns>
		/// <exception cref="T:ComponentPro.Net.FtpException">FTP server generated error.</exception>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetMultipleFilesPermissionsCompleted(System.Object,ComponentPro.ExtendedAsyncCompletedEventArgs{ComponentPro.IO.FileSystemTransferStatistics})"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetMultipleFilesPermissionsCompleted"/>
		///event.</para> 
		/// <para>The method collects and set permissions of all files that match the search condition.</para>
		/// </remarks>
		public ExtendedAsyncResult<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, FtpFilePermissions permissions, bool recursive, SearchCondition searchCondition)
		{
			return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), null);
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in the sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <param name="callback">
		///	<para>An optional asynchronous callback, to be called when the read is complete.</para>
		///	<para><see cref="M:ComponentPro.Net.Ftp.OnSetMultipleFilesPermissionsCompleted(System.Object,ComponentPro.ExtendedAsyncCompletedEventArgs{ComponentPro.IO.FileSystemTransferStatistics})"/> method is called.</para>
		/// </param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Transferred statistics.</returns>
		/// <remarks>
		/// <para>The method collects and set permissions of all files that match the search condition.</para>
		/// </remarks>
		public ExtendedAsyncResult<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, int permissions, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return this.SetMultipleFilesPermissionsAsync(remotePath, null, Convert.ToString(permissions, 8), false, recursive, searchCondition, callback, userState);
		}
		
		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in the sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Transferred statistics.</returns>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetMultipleFilesPermissionsCompleted(System.Object,ComponentPro.ExtendedAsyncCompletedEventArgs{ComponentPro.IO.FileSystemTransferStatistics})"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetMultipleFilesPermissionsCompleted"/>
		///event.</para> 
		/// <para>The method collects and set permissions of all files that match the search condition.</para>
		/// </remarks>
		public ExtendedAsyncResult<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, int permissions, bool recursive, SearchCondition searchCondition, object userState)
		{
			return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), userState);
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in the sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <returns>Transferred statistics.</returns>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetMultipleFilesPermissionsCompleted(System.Object,ComponentPro.ExtendedAsyncCompletedEventArgs{ComponentPro.IO.FileSystemTransferStatistics})"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetMultipleFilesPermissionsCompleted"/>
		///event.</para> 
		/// <para>The method collects and set permissions of all files that match the search condition.</para>
		/// </remarks>
		public ExtendedAsyncResult<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, int permissions, bool recursive, SearchCondition searchCondition)
		{
			return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), null);
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="filesToSet">An IEnumerable object containing <see cref="T:ComponentPro.IO.FileInfo"/>, <see cref="T:ComponentPro.IO.DirectoryInfo"/>, <see cref="T:ComponentPro.IO.FileItem"/>
		/// or <see cref="T:ComponentPro.IO.DirectoryItem"/> objects that represent files to change permissions. If user specifies search condition,
		/// these files will be the first set of files to process. Any file that have no matching file times and file already exists is not set.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in the sub directories; otherwise false.</param>
		/// <param name="buildTree">True to collect the file tree in the local file system before setting the file permissions; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Transferred statistics.</returns>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetMultipleFilesPermissionsCompleted(System.Object,ComponentPro.ExtendedAsyncCompletedEventArgs{ComponentPro.IO.FileSystemTransferStatistics})"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetMultipleFilesPermissionsCompleted"/>
		///event.</para> 
		/// <para>The method collects and set permissions of all files that match the search condition.</para>
		/// </remarks>
		public ExtendedAsyncResult SetMultipleFilesPermissionsAsync(string remotePath, IEnumerable filesToSet, string permissions, bool buildTree, bool recursive, SearchCondition searchCondition, object userState)
		{
			// The non-generic result type is returned here although the completion handler carries
			// transfer statistics.
			return this.SetMultipleFilesPermissionsAsync(remotePath, filesToSet, permissions, buildTree, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), userState);
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="filesToSet">An IEnumerable object containing <see cref="T:ComponentPro.IO.FileInfo"/>, <see cref="T:ComponentPro.IO.DirectoryInfo"/>, <see cref="T:ComponentPro.IO.FileItem"/>
		/// or <see cref="T:ComponentPro.IO.DirectoryItem"/> objects that represent files to change permissions. If user specifies search condition,
		/// these files will be the first set of files to process. Any file that have no matching file times and file already exists is not set.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in the sub directories; otherwise false.</param>
		/// <param name="buildTree">True to collect the file tree in the local file system before setting the file permissions; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <returns>Transferred statistics.</returns>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetMultipleFilesPermissionsCompleted(System.Object,ComponentPro.ExtendedAsyncCompletedEventArgs{ComponentPro.IO.FileSystemTransferStatistics})"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetMultipleFilesPermissionsCompleted"/>
		///event.</para> 
		/// <para>The method collects and set permissions of all files that match the search condition.</para>
		/// </remarks>
		public ExtendedAsyncResult SetMultipleFilesPermissionsAsync(string remotePath, IEnumerable filesToSet, string permissions, bool buildTree, bool recursive, SearchCondition searchCondition)
		{
			return this.SetMultipleFilesPermissionsAsync(remotePath, filesToSet, permissions, buildTree, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), null);
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in the sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <param name="callback">
		///	<para>An optional asynchronous callback, to be called when the read is complete.</para>
		///	<para><see cref="M:ComponentPro.Net.Ftp.OnSetMultipleFilesPermissionsCompleted(System.Object,ComponentPro.ExtendedAsyncCompletedEventArgs{ComponentPro.IO.FileSystemTransferStatistics})"/> method is called.</para>
		/// </param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Transferred statistics.</returns>
		/// <remarks>
		/// <para>The method collects and set permissions of all files that match the search condition.</para>
		/// </remarks>
		public ExtendedAsyncResult<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, string permissions, bool recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			// No item list and no tree building, matching the synchronous string overload.
			return this.SetMultipleFilesPermissionsAsync(remotePath, null, permissions, false, recursive, searchCondition, callback, userState);
		}

		/// <summary>
		///	Sets permissions of multiple files in the <paramref name="remotePath"/>.
		/// </summary>
		/// <param name="remotePath">File or directory path.</param>
		/// <param name="permissions">New permissions.</param>
		/// <param name="recursive">True to change permissions in the sub directories; otherwise false.</param>
		/// <param name="searchCondition">Search condition.</param>
		/// <param name="userState">Extra information.</param>
		/// <returns>Transferred statistics.</returns>
		/// <remarks>
		/// <para>To get the delete status, override <see cref="M:ComponentPro.Net.Ftp.OnSetMultipleFilesPermissionsCompleted(System.Object,ComponentPro.ExtendedAsyncCompletedEventArgs{ComponentPro.IO.FileSystemTransferStatistics})"/> method or handle <see cref="E:ComponentPro.Net.Ftp.SetMultipleFilesPermissionsCompleted"/>
		///event.</para> 
		/// <para>The method collects and set permissions of all files that match the search condition.</para>
		/// </remarks>
		public ExtendedAsyncResult<FileSystemTransferStatistics> SetMultipleFilesPermissionsAsync(string remotePath, string permissions, bool recursive, SearchCondition searchCondition, object userState)
		{
			return this.SetMultipleFilesPermissionsAsync(remotePath, permissions, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesPermissionsCompleted), userState);
		}
	}
}
