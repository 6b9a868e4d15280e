/*
 * Gives the Ftp component its event-based async overloads and its file-system plumbing. Each pair
 * of async overloads binds a protected virtual OnXCompleted raiser as the callback and hands it,
 * with an optional user state, to a fuller overload that takes an explicit handler. The FileSystem
 * overrides build FtpFileInfo objects, open streams at an offset and clone the connection settings
 * onto a fresh instance. ChangeDirAndCalc and GetActualPath share rootDirectory, relativeDirectory
 * and changeDirectoryFailed: the first moves the server's working directory, and the second
 * rewrites paths to match where it left it. Connection properties lock syncRoot and need a live
 * commandChannel, and the setters clamp or reject out-of-range values.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;

using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Security;

namespace ComponentPro.Net
{
	#region Ftp control

	/// <include file='doc/Ftp.xml' path='doc/Class[@name="Ftp"]/*'/>
	[ToolboxItem(true)]
	[Description("Ftp allows you to transfer files and directories directly from your application using FTP/SSL.")]
	public partial class Ftp : FileSystem, IRemoteFileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="FlushAsync.int"]/*'/>
		public ExtendedAsyncResult FlushAsync(int timeout, object userState)
		{
			// Wraps OnFlushCompleted in a handler typed for an FtpResponse result. It passes that
			// handler, the timeout and the caller's state to the overload that takes an explicit
			// callback, so completion is reported through this class rather than through a
			// delegate the caller supplies.
			return FlushAsync(timeout, new ExtendedAsyncCompletedEventHandler<FtpResponse>(OnFlushCompleted),
				userState);
		}

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="FlushAsync.int"]/*'/>
		public ExtendedAsyncResult FlushAsync(int timeout)
		{
			// Same routing as the overload above, but with a null user state, for callers that do
			// not need to tell concurrent flushes apart in the completion arguments.
			return FlushAsync(timeout, new ExtendedAsyncCompletedEventHandler<FtpResponse>(OnFlushCompleted),
				null);
		}
	}
	#endregion

	#region UpgradeConnection

	public partial class Ftp : FileSystem
	{
		// Events.

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="UpgradeConnectionCompleted"]/*'/>
		[Description("Occurs when an asynchronous UpgradeConnectionAsync operation completes.")]
		public event AsyncCompletedEventHandler UpgradeConnectionCompleted;

		/// <include file='doc/Ftp.xml' path='doc/MethodProtected[@name="OnUpgradeConnectionCompleted"]/*'/>
		protected virtual void OnUpgradeConnectionCompleted(
			object sender, AsyncCompletedEventArgs e)
		{
			// The delegate is read into a local once. A subscriber removed on another thread
			// between the null test and the call then cannot turn the invocation into a null
			// dereference. Every raiser in this class repeats this pattern.
			AsyncCompletedEventHandler handler = UpgradeConnectionCompleted;
			if (handler != null)
				handler(sender, e);
		}
	}
	#endregion

	#region UpgradeConnectionAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="UpgradeConnectionAsync.object"]/*'/>
		public ExtendedAsyncResult UpgradeConnectionAsync(object userState)
		{
			// The virtual raiser is bound as the callback. An override of
			// OnUpgradeConnectionCompleted in a derived class therefore runs on completion, and
			// decides whether the UpgradeConnectionCompleted subscribers are reached by calling
			// the base method.
			return UpgradeConnectionAsync(
				new AsyncCompletedEventHandler(OnUpgradeConnectionCompleted),
				userState);
		}
	}
	#endregion

	#region UpgradeConnectionAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="UpgradeConnectionAsync"]/*'/>
		public ExtendedAsyncResult UpgradeConnectionAsync()
		{
			// Parameterless form of the overload above; the completion args carry a null user
			// state.
			return UpgradeConnectionAsync(
				new AsyncCompletedEventHandler(OnUpgradeConnectionCompleted),
				null);
		}
	}
	#endregion

	#region GetSystemName

	public partial class Ftp : FileSystem
	{
		// Events.

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="GetSystemNameCompleted"]/*'/>
		[Description("Occurs when an asynchronous GetSystemNameAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> GetSystemNameCompleted;

		/// <include file='doc/Ftp.xml' path='doc/MethodProtected[@name="OnGetSystemNameCompleted"]/*'/>
		protected virtual void OnGetSystemNameCompleted(
			object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			// The generic event args carry a string result alongside the usual error, cancellation
			// and user-state data.
			ExtendedAsyncCompletedEventHandler<string> handler = GetSystemNameCompleted;
			if (handler != null)
				handler(sender, e);
		}
	}
	#endregion

	#region GetSystemNameAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="GetSystemNameAsync.object"]/*'/>
		public ExtendedAsyncResult<string> GetSystemNameAsync(object userState)
		{
			// Routes completion to OnGetSystemNameCompleted, so GetSystemNameCompleted subscribers
			// receive the string result through the raiser above.
			return GetSystemNameAsync(
				new ExtendedAsyncCompletedEventHandler<string>(OnGetSystemNameCompleted),
				userState);
		}
	}
	#endregion

	#region GetSystemNameAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="GetSystemNameAsync"]/*'/>
		public ExtendedAsyncResult<string> GetSystemNameAsync()
		{
			// Same as the user-state overload, with null as the state.
			return GetSystemNameAsync(
				new ExtendedAsyncCompletedEventHandler<string>(OnGetSystemNameCompleted),
				null);
		}
	}
	#endregion

	#region UploadUniqueFile

	public partial class Ftp : FileSystem
	{
		// Events.

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="UploadUniqueFileCompleted"]/*'/>
		[Description("Occurs when an asynchronous UploadUniqueFileAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> UploadUniqueFileCompleted;

		/// <include file='doc/Ftp.xml' path='doc/MethodProtected[@name="OnUploadUniqueFileCompleted"]/*'/>
		protected virtual void OnUploadUniqueFileCompleted(
			object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			// Shared by the stream and local-path upload overloads below. Whichever source form
			// was used, subscribers get the same string-typed completion args.
			ExtendedAsyncCompletedEventHandler<string> handler = UploadUniqueFileCompleted;
			if (handler != null)
				handler(sender, e);
		}
	}
	#endregion

	#region UploadUniqueFileAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="UploadUniqueFileAsync.Stream.object"]/*'/>
		public ExtendedAsyncResult<string> UploadUniqueFileAsync(Stream sourceStream,
			object userState)
		{
			// The source stream is passed on exactly as given; this overload neither opens,
			// positions nor disposes it.
			return UploadUniqueFileAsync(sourceStream, new ExtendedAsyncCompletedEventHandler<string>(
				OnUploadUniqueFileCompleted), userState);
		}

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="UploadUniqueFileAsync.Stream"]/*'/>
		public ExtendedAsyncResult<string> UploadUniqueFileAsync(Stream sourceStream)
		{
			// Stream form without user state; completion still goes through
			// OnUploadUniqueFileCompleted.
			return UploadUniqueFileAsync(sourceStream, new ExtendedAsyncCompletedEventHandler<string>(
				OnUploadUniqueFileCompleted), null);
		}
	}
	#endregion

	#region UploadUniqueFileAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="UploadUniqueFileAsync.string.object"]/*'/>
		public ExtendedAsyncResult<string> UploadUniqueFileAsync(string localPath,
			object userState)
		{
			// Local-path form. The path string is forwarded untouched, and any resolution of it
			// happens in the overload that receives the handler.
			return UploadUniqueFileAsync(localPath, new ExtendedAsyncCompletedEventHandler<string>(
				OnUploadUniqueFileCompleted), userState);
		}

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="UploadUniqueFileAsync.string"]/*'/>
		public ExtendedAsyncResult<string> UploadUniqueFileAsync(string localPath)
		{
			// Local-path form with a null user state.
			return UploadUniqueFileAsync(localPath, new ExtendedAsyncCompletedEventHandler<string>(
				OnUploadUniqueFileCompleted), null);
		}
	}
	#endregion

	#region ReadResponse

	public partial class Ftp : FileSystem
	{
		// Events.

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="ReadResponseCompleted"]/*'/>
		[Description("Occurs when an asynchronous ReadResponseAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<FtpResponse> ReadResponseCompleted;

		/// <include file='doc/Ftp.xml' path='doc/MethodProtected[@name="OnReadResponseCompleted"]/*'/>
		protected virtual void OnReadResponseCompleted(
			object sender, ExtendedAsyncCompletedEventArgs<FtpResponse> e)
		{
			// The completion args carry the FtpResponse that was read as their typed result.
			ExtendedAsyncCompletedEventHandler<FtpResponse> handler = ReadResponseCompleted;
			if (handler != null)
				handler(sender, e);
		}
	}
	#endregion

	#region ReadResponseAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="ReadResponseAsync.object"]/*'/>
		public ExtendedAsyncResult<FtpResponse> ReadResponseAsync(object userState)
		{
			// Binds OnReadResponseCompleted so ReadResponseCompleted subscribers are notified when
			// the response has been read.
			return ReadResponseAsync(
				new ExtendedAsyncCompletedEventHandler<FtpResponse>(OnReadResponseCompleted),
				userState);
		}
	}
	#endregion

	#region ReadResponseAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="ReadResponseAsync"]/*'/>
		public ExtendedAsyncResult<FtpResponse> ReadResponseAsync()
		{
			// Parameterless form of the overload above.
			return ReadResponseAsync(
				new ExtendedAsyncCompletedEventHandler<FtpResponse>(OnReadResponseCompleted),
				null);
		}
	}
	#endregion

	#region SendCommand

	public partial class Ftp : FileSystem
	{
		// Events.

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="SendCommandCompleted"]/*'/>
		[Description("Occurs when an asynchronous SendCommandAsync operation completes.")]
		public event AsyncCompletedEventHandler SendCommandCompleted;

		/// <include file='doc/Ftp.xml' path='doc/MethodProtected[@name="OnSendCommandCompleted"]/*'/>
		protected virtual void OnSendCommandCompleted(
			object sender, AsyncCompletedEventArgs e)
		{
			// SendCommand completion carries no typed result, so the plain AsyncCompletedEventArgs
			// is used.
			AsyncCompletedEventHandler handler = SendCommandCompleted;
			if (handler != null)
				handler(sender, e);
		}
	}
	#endregion

	#region SendCommandAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="SendCommandAsync.string.object"]/*'/>
		public ExtendedAsyncResult SendCommandAsync(string command, object userState)
		{
			// The command text is forwarded as given; this overload does no validation or
			// formatting of it.
			return SendCommandAsync(command,
				new AsyncCompletedEventHandler(OnSendCommandCompleted),
				userState);
		}
	}
	#endregion

	#region SendCommandAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="SendCommandAsync.string"]/*'/>
		public ExtendedAsyncResult SendCommandAsync(string command)
		{
			// Same as above, with a null user state.
			return SendCommandAsync(command,
				new AsyncCompletedEventHandler(OnSendCommandCompleted),
				null);
		}
	}
	#endregion

	#region Reinitialize

	public partial class Ftp : FileSystem
	{
		// Events.

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="ReinitializeCompleted"]/*'/>
		[Description("Occurs when an asynchronous ReinitializeAsync operation completes.")]
		public event AsyncCompletedEventHandler ReinitializeCompleted;

		/// <include file='doc/Ftp.xml' path='doc/MethodProtected[@name="OnReinitializeCompleted"]/*'/>
		protected virtual void OnReinitializeCompleted(
			object sender, AsyncCompletedEventArgs e)
		{
			// Raised through the same copy-then-invoke pattern as the other raisers.
			AsyncCompletedEventHandler handler = ReinitializeCompleted;
			if (handler != null)
				handler(sender, e);
		}
	}
	#endregion

	#region ReinitializeAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="ReinitializeAsync.object"]/*'/>
		public ExtendedAsyncResult ReinitializeAsync(object userState)
		{
			// Routes completion of the reinitialize operation to OnReinitializeCompleted.
			return ReinitializeAsync(
				new AsyncCompletedEventHandler(OnReinitializeCompleted),
				userState);
		}
	}
	#endregion

	#region ReinitializeAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="ReinitializeAsync"]/*'/>
		public ExtendedAsyncResult ReinitializeAsync()
		{
			// Parameterless form; the completion args carry a null user state.
			return ReinitializeAsync(
				new AsyncCompletedEventHandler(OnReinitializeCompleted),
				null);
		}
	}
	#endregion

	#region Site

	public partial class Ftp : FileSystem
	{
		// Events.

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="SiteCompleted"]/*'/>
		[Description("Occurs when an asynchronous SiteAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> SiteCompleted;

		/// <include file='doc/Ftp.xml' path='doc/MethodProtected[@name="OnSiteCompleted"]/*'/>
		protected virtual void OnSiteCompleted(
			object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			// The SITE operation reports a string result through these generic args.
			ExtendedAsyncCompletedEventHandler<string> handler = SiteCompleted;
			if (handler != null)
				handler(sender, e);
		}
	}
	#endregion

	#region SiteAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="SiteAsync.string.object"]/*'/>
		public ExtendedAsyncResult<string> SiteAsync(string command, object userState)
		{
			// The command is forwarded unchanged, and completion is raised as SiteCompleted.
			return SiteAsync(command, new ExtendedAsyncCompletedEventHandler<string>(
				OnSiteCompleted), userState);
		}

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="SiteAsync.string"]/*'/>
		public ExtendedAsyncResult<string> SiteAsync(string command)
		{
			// Same as above, with a null user state.
			return SiteAsync(command, new ExtendedAsyncCompletedEventHandler<string>(
				OnSiteCompleted), null);
		}
	}
	#endregion

	#region RemoteCopy

	public partial class Ftp : FileSystem
	{
		// Events.

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="RemoteCopyCompleted"]/*'/>
		[Description("Occurs when an asynchronous RemoteCopyAsync operation completes.")]
		public event AsyncCompletedEventHandler RemoteCopyCompleted;

		/// <include file='doc/Ftp.xml' path='doc/MethodProtected[@name="OnRemoteCopyCompleted"]/*'/>
		protected virtual void OnRemoteCopyCompleted(
			object sender, AsyncCompletedEventArgs e)
		{
			// RemoteCopy completion carries no typed result, only error, cancellation and state.
			AsyncCompletedEventHandler handler = RemoteCopyCompleted;
			if (handler != null)
				handler(sender, e);
		}
	}
	#endregion

	#region RemoteCopyAsync

	public partial class Ftp : FileSystem
	{
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="RemoteCopyAsync.Ftp.string.string.object"]/*'/>
		public ExtendedAsyncResult RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath,
			string destinationPath, object userState)
		{
			// The destination Ftp instance and both paths are forwarded unchanged, and completion
			// is raised on this instance's RemoteCopyCompleted event.
			return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath,
				new AsyncCompletedEventHandler(OnRemoteCopyCompleted), userState);
		}

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="RemoteCopyAsync.Ftp.string.string"]/*'/>
		public ExtendedAsyncResult RemoteCopyAsync(Ftp destinationFtpServer, string sourcePath,
			string destinationPath)
		{
			// Same as above, with a null user state.
			return RemoteCopyAsync(destinationFtpServer, sourcePath, destinationPath,
				new AsyncCompletedEventHandler(OnRemoteCopyCompleted), null);
		}
	}
	#endregion

	#region Command Response

	partial class Ftp : FileSystem
	{
		// Events.

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="CommandResponse"]/*'/>
		[Description("Occurs when a command is sent to the server.")]
		public event EventHandler<CommandResponseEventArgs> CommandResponse;
	}
	#endregion

	partial class Ftp : FileSystem
	{
		#region IRemoteFileSystem Members

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="IRFS_StateChanged"]/*'/>
		public event EventHandler<RemoteFileSystemStateChangedEventArgs> StateChanged;

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="IRFS_ListItemReceived"]/*'/>
		public event EventHandler<FtpListItemReceivedEventArgs> ListItemReceived;

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="IRFS_CertificateReceived"]/*'/>
		[Description("Occurs when an FTP server's certificate was received and verified.")]
		public event EventHandler<CertificateReceivedEventArgs> CertificateReceived;

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="IRFS_CertificateRequired"]/*'/>
		[Description("Occurs when a client certificate is required by the FTP server, or the one provided was not accepted.")]
		public event EventHandler<CertificateRequiredEventArgs> CertificateRequired;

		/// <include file='doc/Ftp.xml' path='doc/Event[@name="IRFS_ListProgress"]/*'/>
		public event EventHandler<RemoteFileSystemListProgressEventArgs> ListProgress;

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="IRFS_GetConnectionParameters"]/*'/>
		object[] IRemoteFileSystem.GetConnectionParameters()
		{
			// Returns the stored array itself. Clone assigns the same array to the new instance,
			// so both instances hold one reference.
			return connectionParameters;
		}

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="IRFS_GetAuthenticationParameters"]/*'/>
		object[] IRemoteFileSystem.GetAuthenticationParameters()
		{
			// Returns the authentication array held in the field, which Clone also assigns to the
			// new instance.
			return authenticationParameters;
		}
		#endregion
	}

	partial class Ftp : FileSystem
	{
		#region Properties

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="GetItemInfoPartsBeforeTransferring"]/*'/>
		protected internal override GetItemInfoParts GetItemInfoPartsBeforeTransferring(
			FileSystem anotherFileSystem, bool copy)
		{
			// For the UnixOrOther and OS390 listing server types, no item information is requested
			// before a transfer begins.
			if (listingServerType == ListingServerType.UnixOrOther || listingServerType == ListingServerType.OS390)
				return GetItemInfoParts.None;

			// Every other listing type falls back to the base class's choice, which may depend on
			// the other file system and on whether this is a copy.
			return base.GetItemInfoPartsBeforeTransferring(anotherFileSystem, copy);
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="IFS_DirectorySeparators"]/*'/>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override char[] DirectorySeparators
		{
			get
			{
				// Separators come from FileSystemPath's defaults and do not vary with the
				// connected server type.
				return FileSystemPath.DefaultDirectorySeparators;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="IFS_InvalidPathChars"]/*'/>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override char[] InvalidPathChars
		{
			get
			{
				// Invalid characters likewise come from FileSystemPath and are not
				// server-specific.
				return FileSystemPath.InvalidPathChars;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="IFS_CanWriteInChunks"]/*'/>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected internal override CanGetStreamResult CanGetStreamForWriting
		{
			get
			{
				// Reporting Offset tells the base class that writes can start mid-file;
				// GetStreamForWriting honours this by opening at the given offset from
				// SeekOrigin.Begin.
				return CanGetStreamResult.Offset;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="IFS_CanReadInChunks"]/*'/>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected internal override CanGetStreamResult CanGetStreamForReading
		{
			get
			{
				// Matches the writing side: GetStreamForReading also opens at an offset measured
				// from the start of the file.
				return CanGetStreamResult.Offset;
			}
		}
		#endregion

		#region Methods

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="IFS_CreateFileInfoParent"]/*'/>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
		{
			// Resolves against the cached currentDirectory field, not the server, so this method
			// sends no command. Rooted paths are used as given.
			string fullPath =
				IsPathRooted(path) ? path : CombinePath(currentDirectory, path);

			// Normalization runs only when PathNormalization is on, and after combining, so a
			// relative path and the current directory are normalized together.
			if (PathNormalization)
				fullPath = NormalizePath(fullPath, true, OptionValue.Default, OptionValue.On);

			// The object is built without contacting the server. Size is -1 and both times are
			// DateTime.MinValue, and isFile alone picks File or Directory.
			return new FtpFileInfo(this, fullPath, originalPath,
				-1, isFile ? FtpFileType.File : FtpFileType.Directory,
				DateTime.MinValue, DateTime.MinValue);
		}

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="IFS_CreateFileInfoFromPath"]/*'/>
		protected internal override FileInfoBase CreateFileInfoSync(string path,
			GetItemInfoParts infoParts, AsyncOperation asyncOp)
		{
			// Asks the server first. The constructed fallback below is used only when that lookup
			// returns null.
			FtpFileInfo fileInfo = (FtpFileInfo)GetItemInfoSync(
				path, infoParts, asyncOp);
			if (fileInfo == null)
			{
				string fullPath = path,
					originalPath = path;
				// For a relative path the server's current directory is fetched so the fallback
				// entry gets an absolute path.
				if (!IsPathRooted(path))
				{
					try
					{
						// If this call throws, fullPath remains the caller's relative path.
						fullPath = CombinePath(
							GetCurrentDirectorySync(asyncOp), path);
					}
					catch
					{
						// When the current directory cannot be fetched, originalPath is cleared,
						// so an entry with a null originalPath means its fullPath could not be
						// made absolute.
						originalPath = null;
					}
				}
				else
					originalPath = null;
				// The fallback is always typed as a file, with size -1 and DateTime.MinValue times
				// like CreateFileInfo.
				fileInfo = new FtpFileInfo(this, fullPath, originalPath,
					-1, FtpFileType.File,
					DateTime.MinValue, DateTime.MinValue);
			}

			return fileInfo;
		}

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="IFS_CreateFileInfoCollection"]/*'/>
		protected internal override FileInfoCollection CreateItemCollection()
		{
			// The collection is typed to FtpFileInfo, matching the objects the two creation
			// methods above return.
			return new FileInfoCollection<FtpFileInfo>();
		}

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="IFS_GetStreamWriteInternal"]/*'/>
		protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset,
			AsyncOperation asyncOp)
		{
			// The original path is mapped through GetActualPath so it matches the working
			// directory ChangeDirAndCalc left on the server, then the stream opens at the given
			// offset.
			return GetStream(GetActualPath(file.OriginalPath), SeekOrigin.Begin, offset, asyncOp);
		}

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="IFS_GetStreamReadInternal"]/*'/>
		protected internal override Stream GetStreamForReading(FileInfoBase file, long offset,
			AsyncOperation asyncOp)
		{
			// Reading uses the same path mapping but a separate GetStreamForRead call, with the
			// offset taken from the start of the file.
			return GetStreamForRead(GetActualPath(file.OriginalPath), SeekOrigin.Begin, offset, asyncOp);
		}
		#endregion

		#region FileSystemFeatures

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="FileSystemFeatures"]/*'/>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override FileSystemFeatures FileSystemFeatures
		{
			get
			{
				// Returns the features field as held; this getter computes nothing.
				return features;
			}
		}
		#endregion

		#region ChangeDirectory*

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="ChangeDirectoryBeforeListing"]/*'/>
		[Category("Behavior")]
		[Description("Indicates whether to force the multi-file operations like Upload, Download and DeleteDirectory methods to change directory before listing remote directory while transferring or deleting files.")]
		[DefaultValue(true)]
		public bool ChangeDirectoryBeforeListing
		{
			// Read by GetActualPath. When this or ChangeDirectoryBeforeFileOperation is true and
			// rootDirectory is set, paths are rewritten relative to the server's current
			// directory.
			get
			{
				return changeDirectoryBeforeListing;
			}
			set
			{

				changeDirectoryBeforeListing = value;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="ChangeDirectoryBeforeFileOperation"]/*'/>
		[Category("Behavior")]
		[Description("Indicates whether to force the Upload, Download and DeleteDirectory methods to change directory before transferring or deleting files.")]
		[DefaultValue(false)]
		public bool ChangeDirectoryBeforeFileOperation
		{
			// Either flag being true is enough to enable path rewriting in GetActualPath; the
			// setters themselves trigger no directory change.
			get
			{
				return changeDirectoryBeforeFileOperation;
			}
			set
			{

				changeDirectoryBeforeFileOperation = value;
			}
		}
		#endregion

		#region Optimization

		/// <include file='doc/Ftp.xml' path='doc/Method[@name="IFS_self_Clone"]/*'/>
		protected internal override FileSystem Clone()
		{
			// Builds a new, unconnected instance and copies settings onto it, so a second session
			// can run with the same configuration.
			Ftp fileSystem = new Ftp();
			// Base-class members are copied first. The Ftp-specific fields follow, so none of them
			// can be overwritten by the base copy.
			CopyMembersToAnotherSystem(fileSystem);
			fileSystem.authenticationParameters = authenticationParameters;
			fileSystem.loginSettings = loginSettings;
			fileSystem.securitySettings = securitySettings;
			fileSystem.proxySettings = proxySettings;
			fileSystem.connectionParameters = connectionParameters;
			fileSystem.changeDirectoryBeforeListing = changeDirectoryBeforeListing;
			fileSystem.changeDirectoryBeforeFileOperation = changeDirectoryBeforeFileOperation;
			fileSystem.listingSettings = listingSettings;
			fileSystem.transferSettings = transferSettings;
			fileSystem.retrySettings = retrySettings;
			fileSystem.encoding = encoding;
			fileSystem.commandSettings = commandSettings;
			fileSystem.timeZoneSettings = timeZoneSettings;
			fileSystem.serverType = serverType;
			fileSystem.timeout = timeout;
			fileSystem.abortTimeout = abortTimeout;
			fileSystem.secureDataTransfers = secureDataTransfers;
			fileSystem.dataAddress = dataAddress;
			fileSystem.keepAliveSettings = keepAliveSettings;
			fileSystem.compressionSettings = compressionSettings;
			fileSystem.maxDownloadSpeed = maxDownloadSpeed;
			fileSystem.maxUploadSpeed = maxUploadSpeed;
			fileSystem.keepAliveDuringIdleInterval = keepAliveDuringIdleInterval;
			fileSystem.keepAliveDuringTransferInterval = keepAliveDuringTransferInterval;
			fileSystem.passive = passive;
			// Config is the only member given its own Clone call; every other field is assigned
			// directly.
			fileSystem.config = (FtpConfig)(config.Clone());
			// Copying the delegates makes handlers subscribed to these five events also receive
			// the clone's StateChanged, CommandResponse, listing and certificate notifications.
			fileSystem.StateChanged = StateChanged;
			fileSystem.CommandResponse = CommandResponse;
			fileSystem.ListItemReceived = ListItemReceived;
			fileSystem.CertificateReceived = CertificateReceived;
			fileSystem.CertificateRequired = CertificateRequired;
			// rootDirectory is carried over, but relativeDirectory is not, so the clone starts
			// with no cached position below the root.
			fileSystem.rootDirectory = rootDirectory;
			return fileSystem;
		}
		#endregion

		#region EnsureFileSystem
		/// <include file='doc/Ftp.xml' path='doc/Method[@name="IFS_EnsureFileSystem2"]/*'/>
		protected internal override void EnsureFileSystem(FileSystem fileSystem, object[] conn, object[] authn)
		{
			// The static check is run against this instance and both parameter arrays. Its result
			// is stored in fileSystemEnsured rather than returned.
			fileSystemEnsured = FileSystem.EnsureFileSystem(this, conn, authn);
		}
		#endregion

		#region Internal methods

		/// <summary>
		/// Moves the server's working directory to dir while tracking, in relativeDirectory, where
		/// that is relative to rootDirectory. This lets repeated calls for the same or nested
		/// directories send fewer or shorter CWD commands. It must be paired with GetActualPath,
		/// which reads the same state.
		/// </summary>
		internal void ChangeDirAndCalc(string dir, AsyncOperation asyncOp)
		{
			// A null or empty dir, or dir equal to rootDirectory, always means going back to the
			// root. Clearing relativeDirectory records that no subdirectory is active.
			if (String.IsNullOrEmpty(dir) || dir == rootDirectory)
			{
				SetCurrentDirectorySync(rootDirectory, asyncOp);
				relativeDirectory = null;
				return;
			}

			// Already there: no server command is sent.
			if (dir == relativeDirectory)
				return;

			// getNormDir keeps the relative form recorded later in relativeDirectory, while dir
			// may be shortened to the step actually sent. For example, with relativeDirectory "a"
			// and dir "a/b", dir becomes "a/b".Substring(1 + 1) = "b" and "b" is sent, but
			// relativeDirectory becomes "a/b".
			string getNormDir = dir;
			// An absolute dir under the root is recorded relative to the root. If it also lies
			// under the current relativeDirectory, only the remaining part is sent, so the server
			// moves down from where it already is.
			if (HasRootOf(dir, rootDirectory))
			{
				getNormDir = GetNormalizedRelativePath(
					dir, rootDirectory);
				if ((relativeDirectory != null) && HasRootOf(getNormDir, relativeDirectory))
					dir = GetNormalizedRelativePath(getNormDir, relativeDirectory);
			}
			else if (relativeDirectory != null && !IsPathRooted(dir))
			{
				// Relative path.
				if (HasRootOf(dir, relativeDirectory))
					dir = dir.Substring(relativeDirectory.Length + 1);
				else
				{
					// Once a combined CWD has failed, the flag stays set for the life of this
					// instance, and later calls go straight to the fallback below.
					if (!changeDirectoryFailed)
					{
						try
						{
							string fullDir =
								CombinePath(rootDirectory, dir);
							// Tries a single CWD to root plus dir; on success relativeDirectory
							// records the unshortened relative path.
							SetCurrentDirectorySync(fullDir, asyncOp);
							relativeDirectory = getNormDir;
							return;
						}
						catch
						{
							// Any exception from the combined CWD is swallowed here; the fallback
							// path then takes over.
							changeDirectoryFailed = true;
						}
					}

					// Fallback: return to the root so that the relative dir sent at the end is
					// resolved from a known place.
					SetCurrentDirectorySync(rootDirectory, asyncOp);
					relativeDirectory = null;
				}
			}

			// Every branch that does not return reaches here. dir is either absolute, relative to
			// the current relativeDirectory, or relative to the root after the fallback.
			SetCurrentDirectorySync(dir, asyncOp);
			relativeDirectory = getNormDir;
		}

		/// <summary>
		/// Rewrites a path to the form the server expects, given the working directory
		/// ChangeDirAndCalc left it in. It does nothing unless rootDirectory is set and a
		/// change-directory flag is on.
		/// </summary>
		private string GetActualPath(string path)
		{
			if (rootDirectory != null)
			{
				// If an absolute path is given and it is on the current directory...
				if (changeDirectoryBeforeListing || changeDirectoryBeforeFileOperation)
				{
					string newPath = path;
					// An absolute path under the root is first made relative to the root.
					if (IsPathRooted(path) && HasRootOf(path, rootDirectory))
						newPath = GetNormalizedRelativePath(path, rootDirectory);

					// With no active subdirectory the server sits at the root, so the
					// root-relative form is already correct.
					if (String.IsNullOrEmpty(relativeDirectory))
						return newPath;

					// Inside the active subdirectory, the path is shortened to be relative to it,
					// matching the server's current directory.
					if (HasRootOf(newPath, relativeDirectory))
						return GetNormalizedRelativePath(newPath, relativeDirectory);

					// A relative path outside the active subdirectory is turned back into an
					// absolute path under the root, so it does not resolve against the wrong
					// directory.
					if (!IsPathRooted(newPath))
						return CombinePath(rootDirectory, newPath);
				}
			}

			// Reached when the flags are off or rootDirectory is null, and also for rooted paths
			// outside the active subdirectory; these are returned unchanged.
			return path;
		}
		#endregion

		#region Connection properties

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="LocalEndPoint"]/*'/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public EndPoint LocalEndPoint
		{
			get
			{
				// Locking syncRoot keeps commandChannel from being replaced or cleared between the
				// null test and the read.
				lock (syncRoot)
				{
					if (commandChannel == null)
						throw new InvalidOperationException("Not connected to the server.");
					return commandChannel.LocalEndPoint;
				}
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="RemoteEndPoint"]/*'/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public EndPoint RemoteEndPoint
		{
			get
			{
				lock (syncRoot)
				{
					if (commandChannel == null)
						throw new InvalidOperationException("Not connected to the server.");
					return commandChannel.RemoteEndPoint;
				}
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="State"]/*'/>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RemoteFileSystemState State
		{
			get
			{
				return state;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="TransferState"]/*'/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public TransferState TransferState
		{
			get
			{
				return transferState;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="ServerType"]/*'/>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FtpServerType ServerType
		{
			get
			{
				return serverType;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="Timeout"]/*'/>
		[DefaultValue(60000)]
		[Category("Behavior")]
		[Description("Specifies the length of time in milliseconds before the operation times out. If the value is -1 or 0, the request does not time out. Default is 60000 (60 seconds).")]
		public int Timeout
		{
			get
			{
				return timeout;
			}
			set
			{
				// Only -1 and above are accepted; -2 or lower throws.
				if (value < -1)
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

				// Clamps the value: 0 and -1 become -1 (no timeout), 1 to 999 become 1000, and
				// anything else is kept. For example, 500 is stored as 1000 and 60000 stays 60000.
				if (value < 1)
					value = -1;
				else if (value < 1000)
					value = 1000;

				timeout = value;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="AbortTimeout"]/*'/>
		[Description("Specifies the length of time before the abort operation times out.")]
		[Category("Behavior")]
		[DefaultValue(3000)]
		public int AbortTimeout
		{
			get
			{
				return abortTimeout;
			}
			set
			{
				// Nothing is rejected here: any value below 1000, negatives included, is raised to
				// 1000.
				if (value < 1000)
					value = 1000;

				abortTimeout = value;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="IsConnectionSecured"]/*'/>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsConnectionSecured
		{
			get
			{
				lock (syncRoot)
				{
					if (commandChannel == null)
						throw new InvalidOperationException("Not connected to the server.");
					// The connection must exist even to report false; a disconnected instance
					// throws instead of answering.
					return connectionSecured;
				}
			}
		}
		#endregion

		#region Data transfer properties

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="SecureDataTransfers"]/*'/>
		[Category("Data Transfer")]
		[DefaultValue(true)]
		[Description("Indicates whether data transfers are secure.")]
		public bool SecureDataTransfers
		{
			get
			{
				return secureDataTransfers;
			}
			set
			{
				secureDataTransfers = value;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="DataAddress"]/*'/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IPAddress DataAddress
		{
			get
			{
				return dataAddress;
			}
			set
			{
				// The field change is bracketed by Begin/EndDataSettingsChange, and that bracket
				// must stay around the assignment.
				BeginDataSettingsChange();
				dataAddress = value;
				EndDataSettingsChange();
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="DataPortRange"]/*'/>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public PortRange DataPortRange
		{
			get
			{
				return dataPortRange;
			}
			set
			{
				// Null is replaced with PortRange.Any, so the getter never returns null after a
				// set.
				if (value == null)
					value = PortRange.Any;

				BeginDataSettingsChange();
				dataPortRange = value;
				EndDataSettingsChange();
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="KeepAliveDuringTransferInterval"]/*'/>
		[DefaultValue(0)]
		[Description("Specifies the interval, in seconds, at which a NOOP command is sent on the command channel during a file transfer. The default value is 0 - NOOP commands are not sent during a file transfer.")]
		[Category("Data Transfer")]
		public int KeepAliveDuringTransferInterval
		{
			get
			{
				// Stored in milliseconds. Because the setter always multiplies by 1000, this
				// integer division returns exactly the value that was set.
				return keepAliveDuringTransferInterval / 1000;
			}
			set
			{
				// The upper limit keeps the millisecond value within int range: 2147483 * 1000 =
				// 2147483000 fits under int.MaxValue, but 2147484 * 1000 would overflow.
				if (value < 0 || value > 2147483)
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

				keepAliveDuringTransferInterval = value * 1000;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="KeepAliveDuringIdleInterval"]/*'/>
		[DefaultValue(0)]
		[Category("Data Transfer")]
		[Description("Specifies the the length of the interval, in seconds, between NOOP commands sent by GetConnectionState, IsConnected, or CheckSession called while idle. Set to 0 to disable sending NOOP commands.")]
		public int KeepAliveDuringIdleInterval
		{
			get
			{
				return keepAliveDuringIdleInterval / 1000;
			}
			set
			{
				// Same bound and the same seconds-to-milliseconds storage as the transfer interval
				// above.
				if (value < 0 || value > 2147483)
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

				keepAliveDuringIdleInterval = value * 1000;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="MaxDownloadSpeed"]/*'/>
		[Category("Data Transfer")]
		[DefaultValue(0)]
		[Description("Specifies the maximum allowed download speed, in kilobytes. For unlimited speed, set this to zero.")]
		public int MaxDownloadSpeed
		{
			get
			{
				return maxDownloadSpeed;
			}
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

				// Under the lock, the new limit is also applied to the data stream currently open,
				// so a transfer already running is throttled without restarting.
				lock (syncRoot)
				{
					maxDownloadSpeed = value;
					// dataStream is read into a local once, so the null test and the assignment
					// use the same object.
					ThrottledStream stream = dataStream;
					if (stream != null)
						stream.MaximumReadKilobytesPerSecond = maxDownloadSpeed;
				}
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="MaxUploadSpeed"]/*'/>
		[Category("Data Transfer")]
		[Description("Specifies the maximum allowed upload speed, in kilobytes. For unlimited speed, set this to zero.")]
		[DefaultValue(0)]
		public int MaxUploadSpeed
		{
			get
			{
				return maxUploadSpeed;
			}
			set
			{
				if (value < 0)
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");

				// Upload mirrors download but sets the write limit on the live stream.
				lock (syncRoot)
				{
					maxUploadSpeed = value;
					ThrottledStream stream = dataStream;
					if (stream != null)
						stream.MaximumWriteKilobytesPerSecond = maxUploadSpeed;
				}
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="Passive"]/*'/>
		[DefaultValue(true)]
		[Description("Specifies the value which specifies the way data transfers are made.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Data Transfer")]
		public bool Passive
		{
			get
			{
				return passive;
			}
			set
			{
				passive = value;
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="TransferMode"]/*'/>
		[Description("Specifies the data transfer mode.")]
		[Category("Data Transfer")]
		[DefaultValue(FtpTransferMode.Stream)]
		public FtpTransferMode TransferMode
		{
			get
			{
				return transferMode;
			}
			set
			{
				// Only the three listed modes are accepted; any other value cast to the enum
				// throws, and the stored mode is left unchanged.
				switch (value)
				{
					case FtpTransferMode.Stream:
					case FtpTransferMode.Zlib:
					case FtpTransferMode.Block:
						transferMode = value;
						return;
					default:
						throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
				}
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="TransferType"]/*'/>
		[DefaultValue(FileTransferType.Binary)]
		[Category("Data Transfer")]
		[Description("Specifies the data transfer type.")]
		public FileTransferType TransferType
		{
			get
			{
				return transferType;
			}
			set
			{
				// Only Binary and Ascii are accepted; other enum values throw without changing
				// transferType.
				switch (value)
				{
					case FileTransferType.Binary:
					case FileTransferType.Ascii:
						transferType = value;
						return;
					default:
						throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
				}
			}
		}

		/// <include file='doc/Ftp.xml' path='doc/Property[@name="Encoding"]/*'/>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Encoding Encoding
		{
			get
			{
				return encoding;
			}
			set
			{
				// Null is rejected, so the encoding field is never set to null through this
				// property.
				if (value == null)
					throw new ArgumentNullException("value");

				encoding = value;
			}
		}
		#endregion
	}
}
