/*
 * Exposes the SFTP client through a shared file system base. An async dispatcher turns a numbered
 * method id and a positional argument array into a call on a synchronous worker method.
 * Event-based wrappers route completions to subscribers, and public synchronous wrappers validate
 * paths before calling the same workers with no async operation. Transfers pair this client with a
 * DiskFileSystem or a Stream through FileSystem helpers, which reach back here through
 * GetStreamForReading and GetStreamForWriting. Speed limits and timeout are stored under a lock on
 * dv and pushed into dd, ds, dk or du when those exist; encoding is pushed into dk and ds.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using ComponentPro.IO;
using ComponentPro.Net;
using ComponentPro.Diagnostics;
using ComponentPro;

namespace ComponentPro.Net
{
	public partial class Sftp : FileSystem, IRemoteFileSystem, ISecureShellClient
	{
		/// <summary>
		/// Runs one queued async call. The instance is cast back to Sftp, methodId picks the
		/// synchronous worker, and args are unpacked by position, so the order in which a caller
		/// packs them must match the casts here. Void operations return null, and an unknown id
		/// throws ArgumentException naming the id.
		/// </summary>
		private static object InvokeAsyncMethod(object instance, AsyncOperation asyncOp, int methodId, params object[] args)
		{
			Sftp sftp = (Sftp)instance;
			switch ((AsyncMethodId)methodId)
			{
				case AsyncMethodId.ListDirectory:
					return sftp.ListDirectorySync((string)args[0], (SearchCondition)args[1], asyncOp);
				case AsyncMethodId.GetSystemInfo:
					return sftp.GetSystemInfoSync(asyncOp);
				case AsyncMethodId.ChangePassword:
					return sftp.ChangePassword((string)args[0], (string)args[1], (string)args[2]);
				case AsyncMethodId.Authenticate:
					sftp.AuthenticateSync((string)args[0], (string)args[1], (SecureShellPrivateKey)args[2], (KeyboardInteractiveAuthenticationEventHandler)args[3], asyncOp);
					return null;
				case AsyncMethodId.AuthenticateGssApi:
					sftp.AuthenticateSync((SecureShellGssApiCredentials)args[0], asyncOp);
					return null;
				case AsyncMethodId.Connect:
					// Only host and port come from args. The configuration is read from dx when
					// this case runs, not when the call was queued.
					sftp.ConnectSync((string)args[0], (int)args[1], sftp.dx, asyncOp);
					return null;
				case AsyncMethodId.Disconnect:
					sftp.DisconnectSync(asyncOp);
					return null;
				case AsyncMethodId.ConnectWithConnection:
					sftp.ConnectSync((SecureShellConnection)args[0], asyncOp);
					return null;
				case AsyncMethodId.GetStream:
					return sftp.GetStreamSync((string)args[0], (SftpFileOpenMode)args[1], (bool)args[2], asyncOp);
				case AsyncMethodId.GetUploadStream:
					return sftp.GetUploadStreamSync((string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp);
				case AsyncMethodId.GetDownloadStream:
					return sftp.GetDownloadStreamSync((string)args[0], (SeekOrigin)args[1], (long)args[2], asyncOp);
				case AsyncMethodId.KeepAlive:
					sftp.KeepAliveSync(asyncOp);
					return null;
				// Uploads from a new DiskFileSystem at args[0] to this client at args[1]. The byte
				// count written to transferred is discarded, so only the return value of
				// TransferFileSync reaches the caller.
				case AsyncMethodId.UploadFile:
				{
					long transferred;
					return FileSystem.TransferFileSync(new DiskFileSystem(), null, (string)args[0], sftp, (string)args[1], out transferred, asyncOp);
				}
				case AsyncMethodId.UploadStream:
					return FileSystem.TransferStreamSync((Stream)args[0], sftp, (string)args[1], asyncOp);
				// Mirror of UploadFile: the source is this client at args[0] and the target is a
				// new DiskFileSystem at args[1]. The transferred count is discarded here as well.
				case AsyncMethodId.DownloadFile:
				{
					long transferred;
					return FileSystem.TransferFileSync(sftp, null, (string)args[0], new DiskFileSystem(), (string)args[1], out transferred, asyncOp);
				}
				// Range upload. args[1] and args[3] go to the disk side, args[0] and args[2] go to
				// the SFTP side, and args[4] is passed last.
				case AsyncMethodId.UploadFileRange:
					return ((FileSystem)new DiskFileSystem()).CopyToSync((FileInfoBase)null, (string)args[1], (long)args[3], sftp, (FileInfoBase)null, (string)args[0], (long)args[2], (long)args[4], asyncOp);
				case AsyncMethodId.UploadStreamRange:
					// Copies from the stream in args[1], starting at position 0, to remote path
					// args[0]. args[2] and args[3] are passed as the two trailing numbers.
					return FileSystem.CopyStreamToSync((Stream)args[1], 0L, sftp, null, (string)args[0], (long)args[2], (long)args[3], asyncOp);
				case AsyncMethodId.DownloadFileRange:
					// Range download. args[0] and args[2] belong to this client's side, args[1]
					// and args[3] to the new DiskFileSystem, and args[4] is passed last.
					return sftp.CopyToSync((FileInfoBase)null, (string)args[0], (long)args[2], new DiskFileSystem(), (FileInfoBase)null, (string)args[1], (long)args[3], (long)args[4], asyncOp);
				case AsyncMethodId.DownloadToStreamRange:
					return sftp.CopyToSync((FileInfoBase)null, (string)args[0], (Stream)args[1], (long)args[2], (long)args[3], asyncOp);
				case AsyncMethodId.SetFileAttributes:
					sftp.SetFileAttributesSync((string)args[0], (SftpFileAttributes)args[1], asyncOp);
					return null;
				case AsyncMethodId.SetMultipleFilesAttributes:
					// Only six values come from args. Symlink handling is fixed to
					// SymlinksResolveAction.Skip, and the next two parameters are fixed to 0 and
					// false.
					return sftp.SetMultipleFilesAttributesSync((string)args[0], (IEnumerable)args[1], (SftpFileAttributes)args[2], (bool)args[3], (bool)args[4], (SearchCondition)args[5], SymlinksResolveAction.Skip, 0, false, asyncOp);
				case AsyncMethodId.GetSymlinkPath:
					return sftp.ResolveSymlinkSync((string)args[0], asyncOp);
				case AsyncMethodId.CreateSymlink:
					sftp.CreateSymlinkSync((string)args[0], (string)args[1], asyncOp);
					return null;
				default:
					throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, "Sftp"));
			}
		}

		#region Event Handlers

		/// <summary>
		/// Occurs when a file and directory listing item is received by ListDirectory, ListRawName or ListName methods.
		/// </summary>
		[Description("Occurs when a file and directory listing item is received by ListDirectory, ListRawName or ListName methods.")]
		public event EventHandler<SftpListItemReceivedEventArgs> ListItemReceived
		{
			// Synchronized accessors lock the instance, so concurrent add and remove calls cannot
			// lose a subscriber while eo is replaced by the combined delegate. The other events in
			// this file use the same pattern.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				eo = (EventHandler<SftpListItemReceivedEventArgs>)Delegate.Combine(eo, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				eo = (EventHandler<SftpListItemReceivedEventArgs>)Delegate.Remove(eo, value);
			}
		}

		/// <summary>
		/// Occurs when an asynchronous CreateSymlinkAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous CreateSymlinkAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler CreateSymlinkCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				ek = (AsyncCompletedEventHandler)Delegate.Combine(ek, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				ek = (AsyncCompletedEventHandler)Delegate.Remove(ek, value);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual void OnCreateSymlinkCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// The delegate is read into a local once, so an unsubscribe on another thread between
			// the null check and the call cannot make this throw. The other On...Completed methods
			// follow the same pattern.
			AsyncCompletedEventHandler handler = ek;
			if (handler != null)
				handler(sender, e);
		}

		public Task CreateSymlinkAsync(string newLinkPath, string existingPath, object userState = null)
		{
			// Passes OnCreateSymlinkCompleted as the callback so that CreateSymlinkCompleted
			// subscribers are notified. The other async overloads without a callback wrap their
			// On...Completed method the same way.
			return CreateSymlinkAsync(newLinkPath, existingPath, new AsyncCompletedEventHandler(OnCreateSymlinkCompleted), userState);
		}
		
		/// <summary>
		/// Occurs when an asynchronous GetStreamAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous GetStreamAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<Stream> GetStreamCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				el = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Combine(el, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				el = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Remove(el, value);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnGetStreamCompleted(object sender, ExtendedAsyncCompletedEventArgs<Stream> e)
		{
			ExtendedAsyncCompletedEventHandler<Stream> handler = el;
			if (handler != null)
				handler(sender, e);
		}

		public Task<Stream> GetStreamAsync(string remotePath, FileMode mode, FileAccess access, object userState = null)
		{
			return GetStreamAsync(remotePath, mode, access, new ExtendedAsyncCompletedEventHandler<Stream>(OnGetStreamCompleted), userState);
		}

		public Task<Stream> GetStreamAsync(string remotePath, FileMode mode, ExtendedAsyncCompletedEventHandler<Stream> callback, object userState = null)
		{
			FileAccess access;
			// Append gets write-only access, and every other mode gets read-write. For example,
			// FileMode.Create opens with FileAccess.ReadWrite.
			if (mode == FileMode.Append)
				access = FileAccess.Write;
			else
				access = FileAccess.ReadWrite;
			return GetStreamAsync(remotePath, mode, access, callback, userState);
		}

		public Task<Stream> GetStreamAsync(string remotePath, FileMode mode, object userState = null)
		{
			// Goes through the callback overload above, so access is derived from mode there.
			return GetStreamAsync(remotePath, mode, new ExtendedAsyncCompletedEventHandler<Stream>(OnGetStreamCompleted), userState);
		}

		/// <summary>
		/// Occurs when an asynchronous SetFileAttributesAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous SetFileAttributesAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event AsyncCompletedEventHandler SetFileAttributesCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				em = (AsyncCompletedEventHandler)Delegate.Combine(em, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				em = (AsyncCompletedEventHandler)Delegate.Remove(em, value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnSetFileAttributesCompleted(object sender, AsyncCompletedEventArgs e)
		{
			AsyncCompletedEventHandler handler = em;
			if (handler != null)
				handler(sender, e);
		}

		public Task SetFileAttributesAsync(string remotePath, SftpFileAttributes attributes, object userState = null)
		{
			return SetFileAttributesAsync(remotePath, attributes, new AsyncCompletedEventHandler(OnSetFileAttributesCompleted), userState);
		}

		/// <summary>
		/// Occurs when an asynchronous GetSymlinkPathAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous GetSymlinkPathAsync operation completes.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event ExtendedAsyncCompletedEventHandler<string> GetSymlinkPathCompleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				en = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Combine(en, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				en = (ExtendedAsyncCompletedEventHandler<string>)Delegate.Remove(en, value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual void OnGetSymlinkPathCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			ExtendedAsyncCompletedEventHandler<string> handler = en;
			if (handler != null)
				handler(sender, e);
		}

		public Task<string> GetSymlinkPathAsync(string remotePath, object userState = null)
		{
			return GetSymlinkPathAsync(remotePath, new ExtendedAsyncCompletedEventHandler<string>(OnGetSymlinkPathCompleted), userState);
		}

		#endregion

		#region Basic Functions

		object[] IRemoteFileSystem.GetConnectionParameters()
		{
			// Returns the stored array itself rather than a copy. Clone hands the same array to
			// the new instance.
			return ep;
		}

		object[] IRemoteFileSystem.GetAuthenticationParameters()
		{
			return eq;
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override char[] DirectorySeparators
		{
			get
			{
				// Only an explicit Windows server gets the default separators. Unix and Unknown
				// both fall through to the alternate set.
				if (dr == RemoteServerOs.Windows)
					return FileSystemPath.DefaultDirectorySeparators;
				else
					return FileSystemPath.AltDirectorySeparators;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override char[] InvalidPathChars
		{
			get
			{
				// The same Windows set is returned for every ServerOs value.
				return FileSystemPath.WinInvalidPathChars;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected internal override CanGetStreamResult CanGetStreamForWriting
		{
			// Reading and writing streams are both reported as available; they are supplied by
			// GetStreamForWriting and GetStreamForReading below.
			get { return CanGetStreamResult.Yes; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected internal override CanGetStreamResult CanGetStreamForReading
		{
			get { return CanGetStreamResult.Yes; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override FileInfoBase CreateFileInfo(string path, string originalPath, bool isFile)
		{
			path = GetFullPath(null, path, false);

			// Builds the item locally from the path and the isFile flag. Bit 0x4000 is set in the
			// attribute value only when isFile is false, and Size is set to -1 instead of a
			// measured size.
			uint ac = 0;
			if (!isFile) ac |= 0x4000;
			SftpFileAttributes attributes = new SftpFileAttributes(ac);
			attributes.Size = -1;
			return new SftpFileInfo(this, path, attributes);
		}

		protected internal override FileInfoBase CreateFileInfoSync(string path, GetItemInfoParts infoParts, AsyncOperation asyncOp)
		{
			SftpFileInfo fileInfo = (SftpFileInfo)GetItemInfoSync(path, infoParts, asyncOp);
			// When GetItemInfoSync returns null, a placeholder is built instead of failing. It has
			// the absolute path, size -1, RegularFile type and DateTime.MinValue for both times,
			// so the method returns a non-null object in both branches.
			if (fileInfo == null)
			{
				path = GetAbsolutePath(path);
				fileInfo = new SftpFileInfo(this, path, -1,
					SftpFileType.RegularFile, DateTime.MinValue, DateTime.MinValue);
			}
			return fileInfo;
		}

		protected internal override FileInfoCollection CreateItemCollection()
		{
			return new SftpFileInfoCollection();
		}

		protected internal override void ValidatePath(string path, string paramName)
		{
			FileSystemPath.ValidateRemotePath(path, paramName);
		}

		protected internal override void ValidatePathCanBeEmpty(string path, string paramName)
		{
			FileSystemPath.ValidateRemotePathCanBeEmpty(path, paramName);
		}

		protected internal override Stream GetStreamForWriting(FileInfoBase file, long offset, AsyncOperation asyncOp)
		{
			// The upload stream is positioned offset bytes from the start of the remote file; for
			// example, offset 1024 writes after the first 1024 bytes.
			return GetUploadStreamSync(file.FullName, SeekOrigin.Begin, offset, asyncOp);
		}

		protected internal override Stream GetStreamForReading(FileInfoBase file, long offset, AsyncOperation asyncOp)
		{
			// Same offset rule as GetStreamForWriting, applied to a download stream.
			return GetDownloadStreamSync(file.FullName, SeekOrigin.Begin, offset, asyncOp);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override FileSystemFeatures FileSystemFeatures
		{
			get { return er; }
		}

		protected internal override FileSystem Clone()
		{
			// Creates a new Sftp holding the base members plus this client's parameter arrays,
			// settings and the ListItemReceived delegate eo. Handlers subscribed here are
			// therefore also invoked when the clone raises that event. Reference fields such as ep
			// and eq are shared with the clone, not copied.
			Sftp newFs = new Sftp();
			CopyMembersToAnotherSystem(newFs);
			newFs.eq = eq;
			newFs.ep = ep;
			newFs.cn = cn;
			newFs.c = c;
			newFs.cm = cm;
			newFs.dx = dx.Clone();
			newFs.cp = cp;
			newFs.cq = cq;
			newFs.cr = cr;
			newFs.di = di;
			newFs.dr = dr;
			newFs.g = g;
			newFs.e = e;
			newFs.f = f;

			newFs.dx = dx;
			newFs.dj = dj;
			newFs.dw = dw;
			newFs.di = di;
			newFs.dr = dr;
			newFs.g = g;
			newFs.e = e;
			newFs.f = f;

			newFs.dx = dx;
			newFs.ef = ef;
			newFs.eg = eg;
			newFs.ed = ed;
			newFs.ee = ee;
			newFs.eh = eh;
			newFs.eo = eo;
			newFs.ei = ei;
			return newFs;
		}

		#region Checksum

		protected internal override Checksum GetFileChecksumSync(FileChecksumType type, string path, long offset, long length, AsyncOperation asyncOp)
		{
			// The checksum type is mapped to a command name, which is sent as the only entry of
			// the action list together with the requested offset and length.
			string actionName = Checksum.GetCommandName(type);
			return GetChecksumSync(path, new string[] { actionName }, offset, length, true, null);
		}

		#endregion

		#endregion

		#region Sftp Specific Methods

		/// <summary>
		/// Specifies the SFTP security configuration.
		/// </summary>
		[Category("Behavior")]
		[Description("Specifies the SFTP security configuration.")]
		public SftpConfig Config
		{
			get
			{
				return dx;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				dx = value;
			}
		}

		/// <summary>
		/// Specifies the maximum allowed download speed, in kilobytes. For unlimited speed, set this to zero.
		/// </summary>
		[Category("Data Transfer")]
		[Description("Specifies the maximum allowed download speed, in kilobytes. For unlimited speed, set this to zero.")]
		[DefaultValue(0)]
		public int MaxDownloadSpeed
		{
			get
			{
				return e;
			}
			set
			{
				// Negative values throw, and zero and above are accepted. Under the dv lock, the
				// stored limit and the read limit on dd, when dd exists, are updated as one step.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value",
						value, "Argument is out of range of valid values.");
				}
				lock (dv)
				{
					e = value;
					if (dd != null)
						dd.MaximumReadKilobytesPerSecond = e;
				}
			}
		}

		/// <summary>
		/// Specifies the maximum allowed upload speed, in kilobytes. For unlimited speed, set this to zero.
		/// </summary>
		[Category("Data Transfer")]
		[Description("Specifies the maximum allowed upload speed, in kilobytes. For unlimited speed, set this to zero.")]
		[DefaultValue(0)]
		public int MaxUploadSpeed
		{
			get
			{
				return f;
			}
			set
			{
				// Same checks and locking as MaxDownloadSpeed, applied to the write limit on dd.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("value",
						value, "Argument is out of range of valid values.");
				}
				lock (dv)
				{
					f = value;
					if (dd != null)
						dd.MaximumWriteKilobytesPerSecond = f;
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Encoding Encoding
		{
			get
			{
				return di;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				// Propagation happens only when a different Encoding object is assigned. dk and ds
				// receive it if they already exist; otherwise only di changes.
				if (di != value)
				{
					di = value;
					if (dk != null)
						dk.Encoding = value;
					if (ds != null)
						ds.Encoding = value;
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RemoteFileSystemState State
		{
			get
			{
				return ci;
			}
		}

		/// <summary>
		/// Specifies the server type.
		/// </summary>
		[Category("Behavior")]
		[Description("Specifies the server type.")]
		[DefaultValue(RemoteServerOs.Unknown)]
		public RemoteServerOs ServerOs
		{
			get
			{
				return dr;
			}
			set
			{
				// Only the three listed values are stored. Any other value, such as an
				// out-of-range integer cast to the enum, throws and leaves dr unchanged.
				switch (value)
				{
					case RemoteServerOs.Unknown:
					case RemoteServerOs.Windows:
					case RemoteServerOs.Unix:
						dr = value;
						break;
					default:
						throw new ArgumentOutOfRangeException("value",
							value, "Argument is out of range of valid values.");
				}
			}
		}

		/// <summary>
		/// Specifies the data transfer mode.
		/// </summary>
		[Category("Data Transfer")]
		[Description("Specifies the data transfer mode.")]
		[DefaultValue(FileTransferType.Binary)]
		public FileTransferType TransferType
		{
			get
			{
				return dw;
			}
			set
			{
				// Only Binary and ASCII are stored; any other value throws and leaves dw
				// unchanged.
				switch (value)
				{
					case FileTransferType.Binary:
					case FileTransferType.ASCII:
						dw = value;
						break;
					default:
						throw new ArgumentOutOfRangeException("value",
							value, "Argument is out of range of valid values.");
				}
			}
		}

		/// <summary>
		/// Specifies the length of time before the operation times out.
		/// </summary>
		[Category("Behavior")]
		[Description("Specifies the length of time before the operation times out.")]
		[DefaultValue(60 * 1000)]
		public int Timeout
		{
			get
			{
				// Internally int.MaxValue means no limit and is reported as -1.
				return g == int.MaxValue ? -1 : g;
			}
			set
			{
				// Values below -1 throw. -1 and 0 become int.MaxValue, which reads back as -1, and
				// 1 through 999 are raised to 1000. For example, setting 250 stores 1000.
				if (value < -1)
					throw new ArgumentOutOfRangeException("value", value, "Argument is out of range of valid values.");
				if (value < 1)
					value = int.MaxValue;
				else if (value < 1000)
					value = 1000;

				// The normalized value is written to g and to each of ds, dk and du that exists,
				// all under the dv lock, so they end up holding the same timeout.
				lock (dv)
				{

					g = value;

					if (ds != null)
						ds.Timeout = value;
					if (dk != null)
						dk.Timeout = value;
					if (du != null)
						du.Timeout = value;
				}
			}
		}

		/// <summary>
		/// Gets the absolute path of the specified item.
		/// </summary>
		/// <param name="path">The specified item.</param>
		/// <returns>The absolute path of the specified item.</returns>
		public string GetAbsolutePath(string path)
		{
			// Uses the same GetFullPath call as CreateFileInfo, so paths resolved there and here
			// match.
			return GetFullPath(null, path, false);
		}

		/// <summary>
		/// Gets the path of the user's home directory.
		/// </summary>
		/// <returns>The user's home directory.</returns>
		public string GetHomeDirectory()
		{
			string h;
			lock (dv)
			{
				// InitFileTransferProtocol runs first, and dp is read only after it, inside the
				// same dv lock.
				InitFileTransferProtocol();
				h = dp;
			}
			return h;
		}

		/// <summary>
		/// Creates a symbolic link.
		/// </summary>
		/// <param name="newLinkPath">The path of the symbolic link to create.</param>
		/// <param name="existingPath">The path of an existing file or directory link.</param>
		public void CreateSymlink(string newLinkPath, string existingPath)
		{
			// Both paths are checked before any work. The worker then runs with a null async
			// operation, as in the other synchronous wrappers below.
			FileSystemPath.ValidateRemotePath(newLinkPath, "newLinkPath");
			FileSystemPath.ValidateRemotePath(existingPath, "existingPath");
			CreateSymlinkSync(newLinkPath, existingPath, null);
		}

		public override void Rename(string path, string newPath)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			FileSystemPath.ValidateRemotePath(newPath, "newPath");
			RenameSync(path, newPath, null, null);
		}

		public override void DeleteFile(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			DeleteFileSync(path, null, null);
		}

		public SftpFileSystemInfo GetFileSystemInfo(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			return GetFileSystemInfoSync(path, null);
		}

		public override void SetCurrentDirectory(string path)
		{
			// Unlike the other wrappers, this one lets an empty path pass validation.
			FileSystemPath.ValidateRemotePathCanBeEmpty(path, "path");
			SetCurrentDirectorySync(path, null);
		}

		public override string CreateDirectory(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			return CreateDirectorySync(path, null, null);
		}

		public override void DeleteDirectory(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			DeleteDirectorySync(path, null, null);
		}

		/// <summary>
		/// Gets the target of a symbolic link.
		/// </summary>
		/// <param name="remotePath">The path of a symbolic link.</param>
		/// <returns>The target of the symbolic link.</returns>
		public string GetSymlinkPath(string remotePath)
		{
			// ValidatePath is the override above, so this is the same remote path check the other
			// wrappers call directly.
			ValidatePath(remotePath, "remotePath");
			return ResolveSymlinkSync(remotePath, null);
		}

		/// <summary>
		/// Sets the attributes of a file or directory.
		/// </summary>
		/// <param name="remotePath">The path of a file or directory.</param>
		/// <param name="attributes">Specifies the attributes to set on the file or directory.</param>
		public void SetFileAttributes(string remotePath, SftpFileAttributes attributes)
		{
			ValidatePath(remotePath, "remotePath");
			// The path is checked before attributes, so a bad path is reported before a null
			// attributes object.
			if (attributes == null)
			{
				throw new ArgumentNullException("attributes");
			}
			SetFileAttributesSync(remotePath, attributes, null);
		}

		public override void SetLastWriteTime(string path, DateTime newDateTime)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			SetLastWriteTimeSync(path, newDateTime, null);
		}

		public Stream GetUploadStream(string remotePath)
		{
			// Shortcut for an upload stream positioned at the start of the remote file, offset 0
			// from SeekOrigin.Begin.
			return GetUploadStream(remotePath, SeekOrigin.Begin, 0);
		}

		public Stream GetDownloadStream(string remotePath)
		{
			// Shortcut for a download stream positioned at the start of the remote file, offset 0
			// from SeekOrigin.Begin.
			return GetDownloadStream(remotePath, SeekOrigin.Begin, 0);
		}

		#endregion
	}
}
