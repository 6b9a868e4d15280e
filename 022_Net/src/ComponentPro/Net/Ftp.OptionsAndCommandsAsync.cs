using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Threading.Tasks;
using System;

using ComponentPro;
using ComponentPro.Net;
using ComponentPro.IO;


namespace ComponentPro.Net
{
	/// <summary>
	/// A component that can download and upload files and directories directly from it, or from a disk file system
	/// using standard File Transfer Protocol (FTP).
	/// </summary>
	public partial class Ftp : FileSystem
	{
		
		#region Public properties

		/// <summary>
		/// Gets or sets the type of TLS/SSL initialization for explicit TLS/SSL mode.
		/// </summary>
		[Description("Specifies the type of TLS/SSL initialization for explicit TLS/SSL mode.")]
		[DefaultValue(FtpSecureUpgradeType.Any)]
		[Category("Behavior")]
		public FtpSecureUpgradeType SslUpgradeType
		{
			get
			{
				return c_JAM;
			}
			set
			{
				// Only the three listed modes are accepted. An integer cast to the enum that is
				// outside them throws, and the stored value is left unchanged.
				switch (value)
				{
					case FtpSecureUpgradeType.TLS:
					case FtpSecureUpgradeType.SSL:
					case FtpSecureUpgradeType.Any:

						c_JAM = value;
						break;

					default:
						throw new ArgumentOutOfRangeException("value", value, "Unsupported upgrade type.");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to reuse TLS/SSL sessions for data transfers. 
		/// Default value is true.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Indicates whether to reuse TLS/SSL sessions for data transfers. Default value is true.")]
		public bool SslReuseSessions
		{
			get
			{
				return c_NHM;
			}
			set
			{
				c_NHM = value;
			}
		}

		/// <summary>
		/// Get/set value indicating whether to enable smart path mode
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Indicates whether to enable smart path mode.")]
		public bool SmartPathResolving
		{
			get
			{
				return c_OHM;
			}
			set
			{
				c_OHM = value;
			}
		}

		/// <summary>
		/// internal property, for auto-tests
		/// </summary>
		internal bool AutoTestFlagA
		{
			get
			{
				return c_A6K;
			}
			set
			{
				c_A6K = value;
			}
		}

		/// <summary>
		/// Whether to send a Telnet interrupt signal to an FTP server
		/// </summary>
		[Category("Data Transfer")]
		[DefaultValue(true)]
		[Description("Indicates whether to send Telnet interrupt signal to an FTP server before the QUIT command.")]
		public bool SendTelnetInterruptSignal
		{
			get
			{
				return c_H8K;
			}
			set
			{
				c_H8K = value;
			}
		}

		/// <summary>
		/// Get/set value indicating whether to send ABOR command when aborting download
		/// </summary>
		[Category("Data Transfer")]
		[DefaultValue(OptionValue.Default)]
		[Description("Indicates whether to send the ABOR command when aborting download.")]
		public OptionValue SendAbortCommand
		{
			get
			{
				return c_M8K;
			}
			set
			{
				c_M8K = value;
			}
		}

		/// <summary>
		/// Get/set value indicating whether to re-use control connection session ID for data connections.
		/// </summary>
		[Description("Indicates whether to re-use control connection session ID for data connections.")]
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool ReuseControlConnectionSession
		{
			get
			{
				return c_Z9K;
			}
			set
			{
				c_Z9K = value;
			}
		}

		/// <summary>
		/// internal property, for auto-tests
		/// </summary>
		internal bool AutoTestFlagB
		{
			get
			{
				return c_PHM;
			}
			set
			{
				c_PHM = value;
			}
		}

		/// <summary>
		/// internal property, for auto-tests
		/// </summary>
		internal bool AutoTestFlagC
		{
			get
			{
				return c_QHM;
			}
			set
			{
				c_QHM = value;
			}
		}


		/// <summary>
		/// Get/set value indicating whether to send FEAT command ot detect features of the server
		/// </summary>
		[Description("Indicates whether to send FEAT command to detect features of the server.")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool DetectFeatures
		{
			get
			{
				return c_OAM;
			}
			set
			{
				c_OAM = value;
			}
		}
		/// <summary>
		/// Get/set value indicating whether to override IP address announced by the server in response
		/// to the PASV command with the IP used in the control connection
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Indicates whether to override an IP address announced by the server in response to PASV command with an IP used by the control connection. This is only active when not connected through a proxy.")]
		public bool OverridePassiveModeIpAddress
		{
			get
			{
				return c_A8K;
			}
			set
			{
				c_A8K = value;
			}
		}
		/// <summary>
		/// Get/set value Indicating whether pause before closing the encrypted upload
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Indicating whether to pause before closing the encrypted upload.")]
		public bool PauseBeforeUploadClose
		{
			get
			{
				return c_M9K;
			}
			set
			{
				c_M9K = value;
			}
		}


		/// <summary>
		/// Get/set value indicating whether to use "LIST -la" instead of "LIST" when 
		/// listing directories with the ListDirectory method.
		/// </summary>
		[Description("Indicates whether to Use \"LIST -la\" instead of \"LIST\" in ListDirectory and ListRawName methods.")]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool ForceListHiddenFiles
		{
			get
			{
				return c_RHM;
			}
			set
			{
				c_RHM = value;
			}
		}

		/// <summary>
		/// Get/set value indicating whether to read and throw out any unexpected incoming 
		/// responses in the beginning of the response processing when sending a command
		/// </summary>
		[DefaultValue(false)]
		[Description("Indicates whether to enable reading and throwing out any unexpected incoming responses when sending an FTP command.")]
		[Category("Behavior")]
		public bool EnableControlConnectionFlushing
		{
			get
			{
				return c_SHM;
			}
			set
			{
				c_SHM = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to make the passive mode transfer
		/// initialize the connection only after the LIST/NLST/RETR/STOR command has been sent.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Indicates whether to make the passive mode transfer initialize the connection only after the LIST/NLST/RETR/STOR command has been sent.")]
		public bool ConnectPassiveLater
		{
			get
			{
				return c_H9K;
			}
			set
			{
				c_H9K = value;
			}
		}


		/// <summary>
		/// Gets or sets value indicating whether to use LIST/NLIST command to obtain file information
		/// when SIZE and MLST/MLSD commands are not supported by FTP server.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Indicates whether to use \"LIST\" command to obtain file information when \"SIZE\" command is not supported.")]
		public bool UseListWhenSizeNotAvailable
		{
			get
			{
				return c_PBM;
			}
			set
			{
				c_PBM = value;
			}
		}

		/// <summary>
		/// Holds the AsyncOperation for the current asynchronous call. It is overridden so the base
		/// FileSystem stores it in this class's field.
		/// </summary>
		internal override AsyncOperation c_BMB
		{
			get
			{
				return c_X3B;
			}
			set
			{
				c_X3B = value;
			}
		}

		/// <summary>
		/// Asynchronous operations handler for different processing modes.
		/// </summary>
		/// <param name="sender">The class instance to start execution from.</param>
		/// <param name="operation">The asynchronous operation.</param>
		/// <param name="methodID">The method ID indicating where to start the execution from.</param>
		/// <param name="parameters">List of arguments to be passed to the method.</param>
		/// <returns></returns>
		static object ProcessAsyncMethod(object sender, AsyncOperation operation, int methodID, params object[] parameters)
		{
			// Dispatcher for every queued asynchronous call on this class. The integer each public
			// method passes to c_A.c_XMB is cast to c_RA here, so that number and the parameter
			// order it packs must match the case that unpacks them. A mismatch shows up only as an
			// InvalidCastException or a wrong argument when the operation runs, not when it is
			// queued.
			Ftp obj = (Ftp)sender;

			// Each case reads its arguments by position from the params array, cast to the exact
			// boxed type. A length passed as an int instead of a long, for example, fails the
			// (long) unboxing cast.
			switch ((c_RA)methodID)
			{
				case c_RA.A: // ListDirectoryAsync
					return obj.c_X3K((string)parameters[0], FtpListingCommand.List, (SearchCondition)parameters[1], operation);

				// The command verb is stored on the instance before the transfer starts, so the
				// upload path sends APPE rather than the default store command. Because the field
				// stays set on the instance, two overlapping transfers on the same Ftp object
				// would see each other's verb.
				case c_RA.B: // AppendFileAsync (7)
					obj.c_OKM = "APPE";
					// Argument order for this queue id is localPath, remotePath, localOffset,
					// length. The disk file system is the source and this client is the
					// destination, with the remote offset fixed at 0.
					return new DiskFileSystem().c_SVK(
						null, (string)parameters[0], (long)parameters[2], obj,
						null, (string)parameters[1], 0, (long)parameters[3], operation);
				case c_RA.C: // AppendFileAsync (8)
					obj.c_OKM = "APPE";
					// Argument order for this queue id is sourceStream, remotePath, localOffset,
					// length, as packed by the stream overload of AppendFileAsync.
					return FileSystem.c_KWK((System.IO.Stream)parameters[0],
						(long)parameters[2], obj, null, (string)parameters[1], 0, (long)parameters[3],
						operation);
				case c_RA.D:
					// The transferred-byte count written to the out parameter is discarded here,
					// so this case returns only what c_UVK itself returns.
					return FileSystem.c_UVK(new DiskFileSystem(), null,
						(string)parameters[0], obj, (string)parameters[1],
						out long _, operation);
				case c_RA.E:
					return FileSystem.c_LWK((System.IO.Stream)parameters[0], obj,
						(string)parameters[1], operation);
				case c_RA.F:
					// Same call shape as the case above, with source and destination swapped: this
					// client is the source and a new disk file system is the destination.
					return FileSystem.c_UVK(obj, null, (string)parameters[0],
						new DiskFileSystem(), (string)parameters[1], out long _, operation);
				case c_RA.G:
					return obj.c_PKM(operation);
				case c_RA.H:
					obj.c_U3K((string)parameters[0], (string)parameters[1], operation);
					return null;
				case c_RA.J:
					// The symlink action, the numeric argument and the flag are fixed here.
					// Callers can control only the six values they pack.
					obj.c_RKM((string)parameters[0], (System.Collections.IEnumerable)parameters[1],
						(string)parameters[2], (bool)parameters[3],
						(RecursionMode)parameters[4], (SearchCondition)parameters[5],
						SymlinksResolveAction.None, 0, false,
						operation);
					return null;
				case c_RA.K: // AuthenticateAsync
					// Argument order is userName, password, account. The account is null when the
					// two-string AuthenticateAsync overloads are used.
					return obj.c_SKM((string)parameters[0],
						(string)parameters[1], (string)parameters[2], operation);
				case c_RA.L: //SECURE
					obj.c_GRF((SslConfig)parameters[0], (FtpSecureUpgradeType)parameters[1], operation);
					return null;
				case c_RA.M:
					return obj.c_QKM((int)parameters[0], operation);
				case c_RA.N: // ClearCommandChannelAsync
					obj.c_TKM(operation);
					return null;
				case c_RA.O: // ConnectAsync (6)
					// The third argument is always null on this path. Host and port arrive already
					// adjusted by c_V9K in ConnectAsync.
					obj.c_NQF((string)parameters[0], (int)parameters[1], null,
						(FtpSecurityMode)parameters[2], operation);
					return null;
				case c_RA.P:
					obj.c_ZQF(operation);
					return null;
				case c_RA.Q: // GetServerSystemAsync
					// Sends SYST on the control connection and parses only the raw reply text.
					string msg = obj.c_O4H("SYST", operation).RawResponse;
					return c_H3.c_CEM(msg);

				case c_RA.R: // SiteCommandAsync
					// The argument is appended after "SITE " exactly as given, with no validation
					// or escaping.
					return obj.c_O4H("SITE " + (string)parameters[0],
						operation).RawResponse;

				case c_RA.S:
					return obj.c_UKM((string)parameters[0],
						(SeekOrigin)parameters[1], (long)parameters[2], operation);

				case c_RA.T:
					return obj.c_VKM((string)parameters[0],
						(SeekOrigin)parameters[1], (long)parameters[2], operation);

				case c_RA.U: // NoopAsync
					obj.c_O4H("NOOP", operation);
					return null;

				case c_RA.V:
					// Argument order for this queue id is localPath, remotePath, remoteOffset,
					// localOffset, length. Note that the positions differ from the append case:
					// remotePath is at index 0.
					return new DiskFileSystem().c_SVK(
						null, (string)parameters[1], (long)parameters[3], obj, null,
						(string)parameters[0], (long)parameters[2], (long)parameters[4],
						operation);
				case c_RA.W:
					// The stream is at index 1 and the path at index 0, which is the reverse of
					// the append-from-stream case.
					return FileSystem.c_KWK((System.IO.Stream)parameters[1], 0, obj, null,
						(string)parameters[0], (long)parameters[2], (long)parameters[3], operation);
				case c_RA.X:
					// Download into a local file: this client is the source and the disk file
					// system is the destination. Offsets and length are at indexes 2, 3 and 4.
					return obj.c_SVK(
						null, (string)parameters[0], (long)parameters[2],
						new DiskFileSystem(), null, (string)parameters[1],
						(long)parameters[3], (long)parameters[4], operation);
				case c_RA.Y:
					return obj.c_SVK(
						null, (string)parameters[0], (System.IO.Stream)parameters[1],
						(long)parameters[2], (long)parameters[3], operation);
				case c_RA.Z: // UploadUniqueFileAsync (1)
					// STOU lets the server choose the file name. The placeholder path is only
					// needed because the upload routine requires a destination, and the real name
					// is read afterwards from the description of the last reply. A length of -1
					// uploads to the end of the source.
					obj.c_OKM = "STOU";
					new DiskFileSystem().c_SVK(
						null, (string)parameters[0],
						0, obj, null,
						"/UndefinedName", 0, -1, operation);                    
					// Runs only after the upload returns, so c_WKM holds the final reply of that
					// transfer.
					return c_H3.c_XCM(obj.c_WKM.Description);
				case c_RA.AA: // UploadUniqueFileAsync (3)
					// Same as the local-file unique upload, but the data comes from the stream
					// passed at index 0.
					obj.c_OKM = "STOU";
					FileSystem.c_KWK((Stream)parameters[0], 0, obj, null,
						"/UndefinedName", 0, -1, operation);
					return c_H3.c_XCM(obj.c_WKM.Description);
				case c_RA.BA:
					obj.c_UWF((string)parameters[0], operation);
					return null;

				case c_RA.CA:
					return obj.c_XWF(operation);

				case c_RA.DA:
					obj.c_XKM(operation);
					return null;

				case c_RA.EA:
					// Static call. Index 0 holds a second Ftp instance, and the two string
					// arguments are at indexes 1 and 2.
					c_YKM((string)parameters[1], (string)parameters[2], 
						obj, (Ftp)parameters[0], operation);
					return null;
				default:
					// Reached only when a caller queues an id with no matching case. The message
					// includes the id so the bad mapping can be found.
					throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodID,
						c_LZ));
			}
		}


		#endregion

		#region Public events

		/// <summary>
		/// Occurs when an asynchronous <see cref="AppendFileAsync(string,string,ExtendedAsyncCompletedEventHandler{long},object)"/> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous AppendFileAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<long> AppendFileCompleted
		{
			add
			{
				ExtendedAsyncCompletedEventHandler<long> handler2;
				var handler = this.ae;
				// Lock-free subscription: the combined delegate is published only if the field
				// still holds the value it was built from. Otherwise the loop retries with the
				// newer value, so concurrent add/remove calls never drop a handler.
				do
				{
					handler2 = handler;
					ExtendedAsyncCompletedEventHandler<long> handler3 = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this.ae, handler3, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<long> handler2;
				var handler = this.ae;
				// Same compare-and-swap retry as add. Removing a handler that is not subscribed
				// leaves the list unchanged, and the loop ends after one pass.
				do
				{
					handler2 = handler;
					ExtendedAsyncCompletedEventHandler<long> handler3 = (ExtendedAsyncCompletedEventHandler<long>)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<ExtendedAsyncCompletedEventHandler<long>>(ref this.ae, handler3, handler2);
				}
				while (handler != handler2);
			}
		}

		/// <summary>
		/// Raises the AppendFileCompleted event.
		/// </summary>
		/// <param name="e">A <see cref="ExtendedAsyncCompletedEventArgs{T}"/> that contains event data.</param>
		protected virtual void OnAppendFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
		{
			// The field is read once into a local so that an unsubscribe on another thread between
			// the null check and the call cannot cause a null invocation.
			var handler = this.ae;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Sends a command to store data to an end of the remote file, and data compression type to the server and 
		/// uploads the data provided by the specified stream to that file asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="sourceStream">The source stream that is providing data.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="T:System.ArgumentNullException" />
		/// <exception cref="T:System.ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream,string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// Offset 0 and length -1 mean the whole stream from its current position.
			return AppendFileAsync(sourceStream, remotePath, 0, -1, callback, userState);
		}
		/// <summary>
		/// Sends a command to store data to an end of the remote file, and data compression type to the server and 
		/// uploads the data provided by the specified stream to that file asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="sourceStream">The source stream that is providing data.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="T:System.ArgumentNullException" />
		/// <exception cref="T:System.ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream,string remotePath, object userState)
		{
			// Passing OnAppendFileCompleted as the callback is what raises the AppendFileCompleted
			// event. Overloads that take an explicit callback use that callback instead.
			return AppendFileAsync(sourceStream, remotePath, OnAppendFileCompleted, userState);
		}
		
		/// <summary>
		/// Sends a command to store data to an end of the remote file, and data compression type to the server and 
		/// uploads the data provided by the specified stream to that file asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="sourceStream">The source stream that is providing data.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream,string remotePath)
		{
			return AppendFileAsync(sourceStream, remotePath, OnAppendFileCompleted, null);
		}
		
		///<summary>
		/// Sends a command to store data to an end of the remote file, and data compression type to the server and 
		/// uploads the local file at the specified path to a file ending at the remote path asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="localPath">The local file to be uploaded.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath,string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			// Offset 0 and length -1 upload the whole local file.
			return AppendFileAsync(localPath, remotePath, 0, -1, callback, userState);
		}



		///<summary>
		/// Sends a command to store data to an end of the remote file, and data compression type to the server and 
		/// uploads the local file at the specified path to a file ending at the remote path asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="localPath">The local file to be uploaded.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath,string remotePath, object userState)
		{
			return AppendFileAsync(localPath, remotePath, OnAppendFileCompleted, userState);
		}



		///<summary>
		/// Sends a command to store data to an end of the remote file, and data compression type to the server and 
		/// uploads the local file at the specified path to a file ending at the remote path asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="localPath">The local file to be uploaded.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath,string remotePath)
		{
			return AppendFileAsync(localPath, remotePath, OnAppendFileCompleted, null);
		}
		

		///<summary>
		/// Sends a command to store data to an end of the remote file, and data compression type to the server and 
		/// uploads the data provided by the specified stream to that file asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="sourceStream">The source stream that is providing data.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="length">Optional. The number of bytes to be uploaded - the data providing stream's current
		/// position is used as an offset. If this argument is not specified, or -1 specified, to the end of the stream will be uploaded.</param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream,string remotePath, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{
			return AppendFileAsync(sourceStream, remotePath, 0, length, callback, userState);
		}

		///<summary>
		/// Sends a command to store data to an end of the remote file, and data compression type to the server and 
		/// uploads the data provided by the specified stream to that file asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="sourceStream">The source stream that is providing data.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="length">Optional. The number of bytes to be uploaded - the data providing stream's current
		/// position is used as an offset. If this argument is not specified, or -1 specified, to the end of the stream will be uploaded.</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream,string remotePath, long length, object userState)
		{
			return AppendFileAsync(sourceStream, remotePath, length, OnAppendFileCompleted, userState);
		}

		/// <summary>
		/// Sends a command to store data to an end of the remote file, and data compression type to the server and 
		/// uploads the data provided by the specified stream to that file asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="sourceStream">The source stream that is providing data.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="length">Optional. The number of bytes to be uploaded - the data providing stream's current
		/// position is used as an offset. If this argument is not specified, or -1 specified, to the end of the stream will be uploaded.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream,string remotePath, long length)
		{
			return AppendFileAsync(sourceStream, remotePath, length, OnAppendFileCompleted, null);
		}
		
		///<summary>
		/// Sends a command to store data to an end of the remote file, and data compression type to the server and 
		/// uploads the local file at the specified path to a file ending at the remote path asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="localPath">The local file to be uploaded.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="localOffset">The local file offset for the beginning of the source data.</param>
		/// <param name="length">Optional. The number of bytes to be uploaded - the local file's current
		/// position is used as an offset. If this argument is not specified, or -1 specified, to the end of the stream will be uploaded.</param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath,string remotePath, long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{

			// Arguments are checked on the calling thread, so bad input throws right away instead
			// of faulting the returned task.
			FileSystemPath.ValidateLocalPath(localPath, "localPath");
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");

			// Offset must be 0 or more. For example, 100 starts reading at byte 100 of the local
			// file.
			if (localOffset < 0)
				throw new System.ArgumentOutOfRangeException("localOffset", localOffset, "Argument is out of range of valid values.");

			// Length -1 means "to the end". Zero and positive values are exact byte counts, and
			// anything below -1 is rejected.
			if (length < -1)
				throw new System.ArgumentOutOfRangeException("length", length, "Argument is out of range of valid values.");

			// Queue id 1, which selects the local-file append case. The four values must stay in
			// this order to match the indexes read there.
			return c_A.c_XMB<long>(this, callback, userState, ProcessAsyncMethod, 1, localPath, remotePath, localOffset, length);
		}


		/// <summary>
		/// Sends a command to store data to an end of the remote file, and data compression type to the server and 
		/// uploads the local file at the specified path to a file ending at the remote path asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="localPath">The local file to be uploaded.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="localOffset">The local file offset for the beginning of the source data.</param>
		/// <param name="length">Optional. The number of bytes to be uploaded - the local file's current
		/// position is used as an offset. If this argument is not specified, or -1 specified, to the end of the stream will be uploaded.</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath,string remotePath, long localOffset, long length, object userState)
		{
			return AppendFileAsync(localPath, remotePath, localOffset, length, OnAppendFileCompleted, userState);
		}

	
			///<summary>
		/// Sends a command to store data to an end of the remote file at the specified path to a file ending at the remote path asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="localPath">The local file to be uploaded.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="localOffset">The local file offset for the beginning of the source data.</param>
		/// <param name="length">Optional. The number of bytes to be uploaded - the local file's current
		/// position is used as an offset. If this argument is not specified, or -1 specified, to the end of the stream will be uploaded.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(string localPath,string remotePath, long localOffset, long length)
		{
			return AppendFileAsync(localPath, remotePath, localOffset, length, OnAppendFileCompleted, null);
		}
		
		///<summary>
		/// Sends a command to store data to an end of the remote file at the specified path to a file ending at the remote path asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="sourceStream">The source stream that is providing data.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="localOffset">The local file offset for the beginning of the source data.</param>
		/// <param name="length">Optional. The number of bytes to be uploaded - the local file's current
		/// position is used as an offset. If this argument is not specified, or -1 specified, to the end of the stream will be uploaded.</param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream,string remotePath, long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
		{

			// Only the stream is null-checked here. The remote path is checked by
			// ValidateRemotePath.
			if (sourceStream == null)
				throw new System.ArgumentNullException("sourceStream");

			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");

			// Same range rules as the local-file overload: offset of 0 or more, length of -1 or
			// more.
			if (localOffset < 0)
				throw new System.ArgumentOutOfRangeException("localOffset", localOffset, "Argument is out of range of valid values.");

			if (length < -1)
				throw new System.ArgumentOutOfRangeException("length", length, "Argument is out of range of valid values.");

			// Queue id 2, which selects the stream append case. The order is stream, path, offset,
			// length.
			return c_A.c_XMB<long>(this, callback, userState, ProcessAsyncMethod, 2, sourceStream, remotePath, localOffset, length);
		}


		
		///<summary>
		/// Sends a command to store data to an end of the remote file at the specified path to a file ending at the remote path asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="sourceStream">The source stream that is providing data.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="localOffset">The local file offset for the beginning of the source data.</param>
		/// <param name="length">Optional. The number of bytes to be uploaded - the local file's current
		/// position is used as an offset. If this argument is not specified, or -1 specified, to the end of the stream will be uploaded.</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream sourceStream,string remotePath, long localOffset, long length, object userState)
		{
			return AppendFileAsync(sourceStream, remotePath, localOffset, length, OnAppendFileCompleted, userState);
		}

		/// <summary>
		/// Sends a command to store data to an end of the remote file at the specified path to a file ending at the remote path asynchronously on a thread pool thread.
		/// </summary>
		/// <param name="data">The source stream that is providing data.</param>
		/// <param name="remotePath">The remote file that is to be appended.<br/> 
		/// The path can be absolute or relative to the current remote directory.
		/// For example, if the file is in the current remote directory, 
		/// or a subdirectory, or above the current remote directory.<br/>
		/// Current remote directory is specified by the <see cref="R:ComponentPro.IO.FileSystem.CurrentRemoteDirectory"/> and 
		/// <see cref="P:ComponentPro.IO.FileSystem.CurrentRelativeRemoteDirectory"/> properties.
		/// </param>
		/// <param name="localOffset">The local file offset for the beginning of the source data.</param>
		/// <param name="length">Optional. The number of bytes to be uploaded - the local file's current
		/// position is used as an offset. If this argument is not specified, or -1 specified, to the end of the stream will be uploaded.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		/// <exception cref="ArgumentOutOfRangeException" />
		public System.Threading.Tasks.Task<long> AppendFileAsync(System.IO.Stream data,string remotePath, long localOffset, long length)
		{
			return AppendFileAsync(data, remotePath, localOffset, length, OnAppendFileCompleted, null);
		}

		
		/// <summary>
		/// Occurs when an asynchronous <see cref="AuthenticateAsync(string,string,AsyncCompletedEventHandler,object)"/> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous AuthenticateAsync operation completes.")]
		public event AsyncCompletedEventHandler AuthenticateCompleted
		{
			add
			{
				AsyncCompletedEventHandler handler2;
				var handler = this.af;
				// Same compare-and-swap subscription loop as AppendFileCompleted, here for the
				// authenticate event field.
				do
				{
					handler2 = handler;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.af, handler3, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				AsyncCompletedEventHandler handler2;
				var handler = this.af;
				do
				{
					handler2 = handler;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.af, handler3, handler2);
				}
				while (handler != handler2);
			}
		}

		/// <summary>
		/// Raises the AuthenticateCompleted event.
		/// </summary>
		/// <param name="e">A <see cref="AsyncCompletedEventArgs"/> that contains event data.</param>
		protected virtual void OnAuthenticateCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Copies the field to a local before the null check for the same thread-safety reason
			// as OnAppendFileCompleted.
			var handler = this.af;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Sends passive mode and code page setup commands, if necessary, and then sends to the server a username authentication
		/// command, password authentication command or an account authentication command as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="AuthenticateCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="userName">The username to be passed to the server.</param>
		/// <param name="password">The password to be passed to the server.</param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task AuthenticateAsync(string userName,string password, AsyncCompletedEventHandler callback, object userState)
		{

			// A null account is forwarded, so only user name and password are sent unless the
			// server asks for more.
			return AuthenticateAsync(userName, password, null, callback, userState);

		}
		/// <summary>
		/// Sends passive mode and code page setup commands, if necessary, and then sends to the server a username authentication
		/// command, password authentication command or an account authentication command as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="AuthenticateCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="userName">The username to be passed to the server.</param>
		/// <param name="password">The password to be passed to the server.</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task AuthenticateAsync(string userName,string password, object userState)
		{
			// The event is raised only because OnAuthenticateCompleted is passed as the callback.
			return AuthenticateAsync(userName, password, OnAuthenticateCompleted, userState);
		}

		/// <summary>
		/// Sends passive mode and code page setup commands, if necessary, and then sends to the server a username authentication
		/// command, password authentication command or an account authentication command as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="AuthenticateCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="userName">The username to be passed to the server.</param>
		/// <param name="password">The password to be passed to the server.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task AuthenticateAsync(string userName,string password)
		{
			return AuthenticateAsync(userName, password, OnAuthenticateCompleted, null);
		}

		/// <summary>
		/// Sends passive mode and code page setup commands, if necessary, and then sends to the server a username authentication
		/// command, password authentication command or an account authentication command as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="AuthenticateCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="userName">The username to be passed to the server.</param>
		/// <param name="password">The password to be passed to the server.</param>
		/// <param name="account">The optional account to be authenticated.</param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task AuthenticateAsync(string userName,string password,string account, AsyncCompletedEventHandler callback, object userState)
		{
			// Queue id 9. The order userName, password, account must match the authenticate case.
			// There are no argument checks here, so null values reach the worker thread.
			return c_A.c_XMB(this, callback, userState, ProcessAsyncMethod, 9, userName, password, account);
		}

		/// <summary>
		/// Sends passive mode and code page setup commands, if necessary, and then sends to the server a username authentication
		/// command, password authentication command or an account authentication command as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="AuthenticateCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="userName">The username to be passed to the server.</param>
		/// <param name="password">The password to be passed to the server.</param>
		/// <param name="account">The optional account to be authenticated.</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task AuthenticateAsync(string userName,string password,string account,object userState)
		{
			return AuthenticateAsync(userName, password, account, OnAuthenticateCompleted, userState);
		}

		/// <summary>
		/// Sends passive mode and code page setup commands, if necessary, and then sends to the server a username authentication
		/// command, password authentication command or an account authentication command as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="AuthenticateCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="userName">The username to be passed to the server.</param>
		/// <param name="password">The password to be passed to the server.</param>
		/// <param name="account">The optional account to be authenticated.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task AuthenticateAsync(string userName,string password,string account)
		{
			return AuthenticateAsync(userName, password, account, OnAuthenticateCompleted, null);
		}

		/// <summary>
		/// Occurs when an asynchronous <see cref="ClearCommandChannelAsync(AsyncCompletedEventHandler,object)"/> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ClearCommandChannelAsync operation completes.")]
		public event AsyncCompletedEventHandler ClearCommandChannelCompleted
		{
			add
			{
				AsyncCompletedEventHandler handler2;
				var handler = this.ag;
				// Same compare-and-swap subscription loop, for the clear-command-channel event
				// field.
				do
				{
					handler2 = handler;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.ag, handler3, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				AsyncCompletedEventHandler handler2;
				var handler = this.ag;
				do
				{
					handler2 = handler;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.ag, handler3, handler2);
				}
				while (handler != handler2);
			}
		}

		/// <summary>
		/// Raises the ClearCommandChannelCompleted event.
		/// </summary>
		/// <param name="e">A <see cref="AsyncCompletedEventArgs"/> that contains event data.</param>
		protected virtual void OnClearCommandChannelCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Local copy prevents a race with unsubscribe during the raise.
			var handler = this.ag;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Sends an ABOR command or Telnet 'IP' synch sequence before the ABOR command, and the QUIT command to terminate the
		/// the current operation, and clear the command channel, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ClearCommandChannelCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		public System.Threading.Tasks.Task ClearCommandChannelAsync(AsyncCompletedEventHandler callback, object userState)
		{
			// Queue id 12 takes no arguments. An empty array is passed so that the params slot is
			// not null.
			return c_A.c_XMB(this, callback, userState, ProcessAsyncMethod, 12, new object[0]);
		}

		/// <summary>
		/// Sends an ABOR command or Telnet 'IP' synch sequence before the ABOR command, and the QUIT command to terminate the
		/// the current operation, and clear the command channel, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ClearCommandChannelCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		public System.Threading.Tasks.Task ClearCommandChannelAsync(object userState)
		{
			return ClearCommandChannelAsync(OnClearCommandChannelCompleted, userState);
		}
		
		/// <summary>
		/// Sends an ABOR command or Telnet 'IP' synch sequence before the ABOR command, and the QUIT command to terminate the
		/// the current operation, and clear the command channel, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ClearCommandChannelCompleted"/> event if the method returns.
		/// </summary>
		/// <returns>An object that references the asynchronous task.</returns>
		public System.Threading.Tasks.Task ClearCommandChannelAsync()
		{
			return ClearCommandChannelAsync(OnClearCommandChannelCompleted, null);
		}


		/// <summary>
		/// Occurs when an asynchronous <see cref="ConnectAsync(string,AsyncCompletedEventHandler,object)"/> operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ConnectAsync operation completes.")]
		public event AsyncCompletedEventHandler ConnectCompleted
		{
			add
			{
				AsyncCompletedEventHandler handler2;
				var handler = this.ah;
				// Same compare-and-swap subscription loop, for the connect event field.
				do
				{
					handler2 = handler;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler)Delegate.Combine(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.ah, handler3, handler2);
				}
				while (handler != handler2);
			}
			remove
			{
				AsyncCompletedEventHandler handler2;
				var handler = this.ah;
				do
				{
					handler2 = handler;
					AsyncCompletedEventHandler handler3 = (AsyncCompletedEventHandler)Delegate.Remove(handler2, value);
					handler = System.Threading.Interlocked.CompareExchange<AsyncCompletedEventHandler>(ref this.ah, handler3, handler2);
				}
				while (handler != handler2);
			}
		}

		/// <summary>
		/// Raises the ConnectCompleted event.
		/// </summary>
		/// <param name="e">A <see cref="AsyncCompletedEventArgs"/> that contains event data.</param>
		protected virtual void OnConnectCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Local copy prevents a race with unsubscribe during the raise.
			var handler = this.ah;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName, AsyncCompletedEventHandler callback, object userState)
		{
			// Uses DefaultPort with no security. Other overloads that pass port 0 leave the choice
			// to c_V9K.
			return ConnectAsync(serverName, DefaultPort, FtpSecurityMode.None, callback, userState);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,object userState)
		{
			// The event is raised only because OnConnectCompleted is passed as the callback.
			return ConnectAsync(serverName, OnConnectCompleted, userState);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName)
		{
			return ConnectAsync(serverName, OnConnectCompleted, null);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="serverPort">The numbered TCP port on the remote device to connect to.</param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,int serverPort, AsyncCompletedEventHandler callback, object userState)
		{
			return ConnectAsync(serverName, serverPort, FtpSecurityMode.None, callback, userState);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="serverPort">The numbered TCP port on the remote device to connect to.</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,int serverPort,object userState)
		{
			return ConnectAsync(serverName, serverPort, OnConnectCompleted, userState);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="serverPort">The numbered TCP port on the remote device to connect to.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,int serverPort)
		{
			return ConnectAsync(serverName, serverPort, OnConnectCompleted, null);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="serverPort">The numbered TCP port on the remote device to connect to.</param>
		/// <param name="security">The security mode not existing in the base class.</param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,int serverPort,FtpSecurityMode security, AsyncCompletedEventHandler callback, object userState)                
		{

			// Host and port are passed by reference and may be rewritten for the chosen security
			// mode. The values queued are the ones after this call, and any argument errors are
			// thrown here on the caller's thread.
			c_V9K(ref serverName, ref serverPort, security);

			// Queue id 13. The order is serverName, serverPort, security, matching the connect
			// case.
			return c_A.c_XMB(this, callback, userState, ProcessAsyncMethod, 13, serverName, serverPort, security);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="serverPort">The numbered TCP port on the remote device to connect to.</param>
		/// <param name="security">The security mode not existing in the base class.</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,int serverPort,FtpSecurityMode security,object userState)
		{
			return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, userState);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="serverPort">The numbered TCP port on the remote device to connect to.</param>
		/// <param name="security">The security mode not existing in the base class.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,int serverPort,FtpSecurityMode security)
		{
			return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, null);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="security">The security mode not existing in the base class.</param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,FtpSecurityMode security, AsyncCompletedEventHandler callback, object userState)
		{
			// A port of 0 is passed on purpose and resolved by c_V9K according to the security
			// mode.
			return ConnectAsync(serverName, 0, security, callback, userState);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="security">The security mode not existing in the base class.</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,FtpSecurityMode security,object userState)
		{
			return ConnectAsync(serverName,security, OnConnectCompleted, userState);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="security">The security mode not existing in the base class.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,FtpSecurityMode security)
		{
			return ConnectAsync(serverName,security, OnConnectCompleted, null);
		}


		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="serverPort">The numbered TCP port on the remote device to connect to.</param>
		/// <param name="security">The security mode.</param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,int serverPort,SecurityMode security, AsyncCompletedEventHandler callback, object userState)                
		{
			// Plain enum cast: it relies on SecurityMode values having the same numbers as the
			// matching FtpSecurityMode values.
			return ConnectAsync(serverName, serverPort, (FtpSecurityMode)security, callback, userState);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="serverPort">The numbered TCP port on the remote device to connect to.</param>
		/// <param name="security">The security mode.</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,int serverPort,SecurityMode security,object userState)
		{
			return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, userState);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="serverPort">The numbered TCP port on the remote device to connect to.</param>
		/// <param name="security">The security mode.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,int serverPort,SecurityMode security)
		{
			return ConnectAsync(serverName, serverPort, security, OnConnectCompleted, null);
		}

		/// <summary>
		/// Connects to a remote service using the Internet, as an asynchronous operation using 
		/// a thread from the thread pool. Waits for a reply and raises the <see cref="ConnectCompleted"/> event if the method returns.
		/// </summary>
		/// <param name="serverName">The name of the remote service to establish a connection with, for example,
		/// ftp.example.com or ftps.example.com. The IP address is also accepted.</param>
		/// <param name="security">The security mode.</param>
		/// <param name="callback">Optional. Reference to a method that is to be called when the operation completes</param>
		/// <param name="userState">An object that contains state information for this asynchronous request.</param>
		/// <returns>An object that references the asynchronous task.</returns>
		/// <exception cref="ArgumentException" />
		/// <exception cref="ArgumentNullException" />
		public System.Threading.Tasks.Task ConnectAsync(string serverName,SecurityMode security, AsyncCompletedEventHandler callback, object userState)
		{
			// Port 0 is resolved later by c_V9K, as in the FtpSecurityMode overload.
			return ConnectAsync(serverName, 0, security, callback, userState);
		}
		
		#endregion

	}
}
