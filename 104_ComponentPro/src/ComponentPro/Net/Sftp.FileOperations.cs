/*
 * Provides the SFTP client's file, directory, listing and stream calls, plus a multi-file
 * attribute setter with sync and async forms, on top of private worker methods. Most public
 * members validate their arguments with the FileSystemPath validators and then call a worker,
 * passing the shared c_KAA value where the worker takes an AsyncOperation. GetStream first turns a
 * FileMode and FileAccess pair into a c_NX flag set plus a truncate request, then opens the remote
 * file. GetServerTimeDifference uploads an empty local temp file, reads its remote write time and
 * compares it with the local clock. The explicit IFileSystem members only forward to the
 * FileSystem base class.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using System.Text;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
namespace ComponentPro.Net
{
	public partial class Sftp : FileSystem, IRemoteFileSystem, IFileSystem, ISecureShellClient
	{
		private int c_G6F = 5000;
		private bool c_KWG = true;
		private int c_MWG = 4;
		private int c_LWG = 28672;
		private int c_NWG = 4;
		private int c_OWG = 28672;
		private FileSystemFeatures c_Z5F = (FileSystemFeatures)1532;
		private Encoding c_FTB = global::c_MC.c_DEB;
		private int c_AHA = 60000;
		/// <summary>
		/// Lock object held by RemoteEndPoint, so its null check on c_KLE and the following
		/// dereference happen under one lock.
		/// </summary>
		private object c_YDB = new object();
		/// <summary>
		/// A null c_KLE means not connected and throws InvalidOperationException; otherwise the
		/// endpoint is read through c_KLE.c_NTB.c_SXB while the lock is held.
		/// </summary>
		public EndPoint RemoteEndPoint
		{
			get
			{
				object syncRoot = this.c_YDB;
				EndPoint endPoint;
				lock (syncRoot)
				{
					bool flag = this.c_KLE == null;
					if (flag)
					{
						throw new InvalidOperationException("Not connected to the server.");
					}
					endPoint = this.c_KLE.c_NTB.c_SXB;
				}
				return endPoint;
			}
		}
		/// <summary>
		/// Setup is done by c_EHA; the field initializers above run before this body.
		/// </summary>
		public Sftp()
		{
			this.c_EHA();
		}
		/// <summary>
		/// Unlike most members here, the path is not validated first, so null or empty input
		/// reaches c_LWF unchanged, with false as its second argument.
		/// </summary>
		public string GetAbsolutePath(string path)
		{
			return this.c_LWF(path, false);
		}
		/// <summary>
		/// Both paths are validated before c_ZMF is called, so a malformed newPath throws before
		/// any rename is attempted.
		/// </summary>
		public override void Rename(string path, string newPath)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			FileSystemPath.ValidateRemotePath(newPath, "newPath");
			this.c_ZMF(path, newPath, null, this.c_KAA);
		}
		public override void DeleteFile(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			this.c_CLF(path, null, this.c_KAA);
		}
		/// <summary>
		/// Uses the CanBeEmpty validator, so an empty path is accepted here where most other
		/// members reject it; it is passed to c_RGF unchanged.
		/// </summary>
		public override void SetCurrentDirectory(string path)
		{
			FileSystemPath.ValidateRemotePathCanBeEmpty(path, "path");
			this.c_RGF(path, this.c_KAA);
		}
		public override void CreateDirectory(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			this.c_QMF(path, null, this.c_KAA);
		}
		public override void DeleteDirectory(string path)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			this.c_ZHF(path, null, this.c_KAA);
		}
		public string GetSymlinkPath(string remotePath)
		{
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
			return this.c_PZG(remotePath, this.c_KAA);
		}
		/// <summary>
		/// The checks run in order, so a bad path is reported before a null attributes object.
		/// </summary>
		public void SetFileAttributes(string remotePath, SftpFileAttributes attributes)
		{
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
			bool flag = attributes == null;
			if (flag)
			{
				throw new ArgumentNullException("attributes");
			}
			this.c_YSG(remotePath, attributes, this.c_KAA);
		}
		public override void SetLastWriteTime(string path, DateTime newDateTime)
		{
			FileSystemPath.ValidateRemotePath(path, "path");
			this.c_LQF(path, newDateTime, this.c_KAA);
		}
		/// <summary>
		/// Shorthand for an upload that starts at offset 0 from the beginning of the remote file.
		/// </summary>
		public Stream GetUploadStream(string remotePath)
		{
			return this.GetUploadStream(remotePath, SeekOrigin.Begin, 0L);
		}
		/// <summary>
		/// The path is checked first, then origin and offset by c_OG.c_QRC, and only then is c_QQG
		/// asked for the stream.
		/// </summary>
		public Stream GetUploadStream(string remotePath, SeekOrigin origin, long offset)
		{
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
			global::c_OG.c_QRC(origin, offset);
			return this.c_QQG(remotePath, origin, offset, this.c_KAA);
		}
		public Stream GetDownloadStream(string remotePath)
		{
			return this.GetDownloadStream(remotePath, SeekOrigin.Begin, 0L);
		}
		/// <summary>
		/// Unlike the upload overload, the path goes through the instance method c_UHF rather than
		/// FileSystemPath.ValidateRemotePath, and the offset check is given the parameter name
		/// "offset".
		/// </summary>
		public Stream GetDownloadStream(string remotePath, SeekOrigin origin, long offset)
		{
			this.c_UHF(remotePath, "remotePath");
			global::c_L.c_QDA(origin, offset, "offset");
			return this.c_RQG(remotePath, origin, offset, this.c_KAA);
		}
		/// <summary>
		/// Append gets Write access because c_O3G rejects Append with any other access; every other
		/// mode gets ReadWrite, which c_O3G accepts for all modes except Append.
		/// </summary>
		public Stream GetStream(string remotePath, FileMode mode)
		{
			FileAccess access;
			if (mode == FileMode.Append)
			{
				access = FileAccess.Write;
			}
			else
			{
				access = FileAccess.ReadWrite;
			}
			return this.GetStream(remotePath, mode, access);
		}
		/// <summary>
		/// Rejects two mode/access pairs: Truncate with Read-only access, and Append with anything
		/// but Write alone, so Append with ReadWrite also throws.
		/// </summary>
		private static void c_O3G(FileMode mode, FileAccess access)
		{
			bool flag = mode == FileMode.Truncate && access == FileAccess.Read;
			if (flag)
			{
				throw new ArgumentException("Cannot use Truncate mode with Read access.");
			}
			flag = (mode == FileMode.Append && access != FileAccess.Write);
			if (flag)
			{
				throw new ArgumentException("Append mode has to be used only with Write access.");
			}
		}
		/// <summary>
		/// Builds the open request for GetStream: every result starts from c_NX.A, the mode may add
		/// bits, and the access adds B for Read, C for Write or both for ReadWrite. Example:
		/// FileMode.Create with FileAccess.Write yields A|E|F|C and clearFile false; FileMode.Open
		/// with Read yields A|B.
		/// </summary>
		private void c_C3G(string remotePath, FileMode mode, FileAccess access, out global::c_NX flags, out bool clearFile)
		{
			FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
			Sftp.c_O3G(mode, access);
			flags = global::c_NX.A;
			clearFile = false;
			switch (mode)
			{
			case FileMode.CreateNew:
				flags |= (global::c_NX.E | global::c_NX.G);
				break;
			case FileMode.Create:
				flags |= (global::c_NX.E | global::c_NX.F);
				break;
			case FileMode.OpenOrCreate:
				flags |= global::c_NX.E;
				break;
			// Truncate adds no flag; the emptying is requested through clearFile, which GetStream
			// passes on to c_C0G.
			case FileMode.Truncate:
				clearFile = true;
				break;
			// Append with Write therefore gives A|D|E|C, the only combination c_O3G lets through
			// for this mode.
			case FileMode.Append:
				flags |= (global::c_NX.D | global::c_NX.E);
				break;
			case FileMode.Open:
				break;
			// Reached only for an integer cast outside FileMode's six named values, all of which
			// are handled above.
			default:
				throw new ArgumentOutOfRangeException("mode", mode, "Argument is out of range of valid values.");
			}
			switch (access)
			{
			case FileAccess.Read:
				flags |= global::c_NX.B;
				break;
			case FileAccess.Write:
				flags |= global::c_NX.C;
				break;
			case FileAccess.ReadWrite:
				flags |= (global::c_NX.B | global::c_NX.C);
				break;
			default:
				throw new ArgumentOutOfRangeException("access", access, "Argument is out of range of valid values.");
			}
		}
		/// <summary>
		/// Argument checks and flag building both finish in c_C3G before c_C0G is called, so
		/// invalid combinations throw without opening anything.
		/// </summary>
		public Stream GetStream(string remotePath, FileMode mode, FileAccess access)
		{
			global::c_NX mask;
			bool clearFile;
			this.c_C3G(remotePath, mode, access, out mask, out clearFile);
			return this.c_C0G(remotePath, mask, clearFile, this.c_KAA);
		}
		/// <summary>
		/// Returns the c_WSG field as it is; this method makes no call to the server.
		/// </summary>
		public override string GetCurrentDirectory()
		{
			return this.c_WSG;
		}
		/// <summary>
		/// Size of a remote item, taken from the Length of the info object c_RZG returns for the
		/// arguments true, true, false.
		/// </summary>
		internal long c_D7F(string path, AsyncOperation asyncOperation)
		{
			return this.c_RZG(path, true, true, false, asyncOperation).Length;
		}
		/// <summary>
		/// Same lookup as c_D7F, but returns the LastWriteTime of the info object.
		/// </summary>
		internal DateTime c_B7F(string path, AsyncOperation asyncOperation)
		{
			return this.c_RZG(path, true, true, false, asyncOperation).LastWriteTime;
		}
		/// <summary>
		/// All five ListDirectory overloads go to c_SGF; an omitted path or condition becomes null
		/// and alwaysIncludeDirectories defaults to false.
		/// </summary>
		public override FileInfoCollection ListDirectory()
		{
			return this.c_SGF(null, null, false, this.c_KAA);
		}
		public override FileInfoCollection ListDirectory(SearchCondition searchCondition)
		{
			return this.c_SGF(null, searchCondition, false, this.c_KAA);
		}
		public override FileInfoCollection ListDirectory(string path)
		{
			return this.c_SGF(path, null, false, this.c_KAA);
		}
		public override FileInfoCollection ListDirectory(string path, SearchCondition searchCondition)
		{
			return this.c_SGF(path, searchCondition, false, this.c_KAA);
		}
		public override FileInfoCollection ListDirectory(string path, SearchCondition searchCondition, bool alwaysIncludeDirectories)
		{
			return this.c_SGF(path, searchCondition, alwaysIncludeDirectories, this.c_KAA);
		}
		/// <summary>
		/// The three ListRawName overloads go to c_GZG, with null for any omitted path or
		/// condition.
		/// </summary>
		public string[] ListRawName()
		{
			return this.c_GZG(null, null, this.c_KAA);
		}
		public string[] ListRawName(string path)
		{
			return this.c_GZG(path, null, this.c_KAA);
		}
		public string[] ListRawName(string path, SearchCondition searchCondition)
		{
			return this.c_GZG(path, searchCondition, this.c_KAA);
		}
		/// <summary>
		/// The three ListName overloads go to c_NXF in the same way.
		/// </summary>
		public override string[] ListName()
		{
			return this.c_NXF(null, null, this.c_KAA);
		}
		public override string[] ListName(string path)
		{
			return this.c_NXF(path, null, this.c_KAA);
		}
		public override string[] ListName(string path, SearchCondition searchCondition)
		{
			return this.c_NXF(path, searchCondition, this.c_KAA);
		}
		/// <summary>
		/// The path is validated first, so a malformed path throws instead of returning false.
		/// </summary>
		public override bool FileExists(string filePath)
		{
			FileSystemPath.ValidateRemotePath(filePath, "filePath");
			return this.c_GQF(filePath, this.c_KAA);
		}
		public override bool DirectoryExists(string directoryPath)
		{
			FileSystemPath.ValidateRemotePath(directoryPath, "directoryPath");
			return this.c_GRF(directoryPath, this.c_KAA);
		}
		/// <summary>
		/// Positive results mean the server's write time is behind the local clock; the value also
		/// includes the time the upload took, since the local clock is read after it.
		/// </summary>
		public TimeSpan GetServerTimeDifference()
		{
			return this.c_MQG(this.c_KAA);
		}
		/// <summary>
		/// Steps: c_JAG runs first, a local temp file is created, uploaded under its bare file name
		/// with RestoreFileProperties switched off, its remote LastWriteTime is read, then the
		/// remote copy is deleted. The caller's RestoreFileProperties setting is put back in the
		/// outer finally, whatever happens.
		/// </summary>
		private TimeSpan c_MQG(AsyncOperation asyncOperation)
		{
			this.c_JAG();
			// Path.GetTempFileName creates an empty file on disk; the outer finally removes it
			// with File.Delete.
			string tempFileName = Path.GetTempFileName();
			StreamWriter streamWriter = new StreamWriter(tempFileName, true);
			// Logs at Verbose level, with c_F0B and the local long time as the format arguments.
			this.c_DSC(TraceEventType.Verbose, default(global::c_CE), "This is a temp file was uploaded by the UltimateSftp component\r\nThe file is used to compute the time difference between this server and a client PC and should be deleted within seconds.\r\nThe user who uploaded it was {0} at {1} (client time).", new object[]
			{
			this.c_F0B,
			DateTime.Now.ToLongTimeString()
			});
			streamWriter.Close();
			// Saved so the finally block can restore the caller's setting even when the upload or
			// the lookup throws.
			bool restoreFileProperties = this.RestoreFileProperties;
			TimeSpan result;
			try
			{
				this.RestoreFileProperties = false;
				string fileName = Path.GetFileName(tempFileName);
				// Copies from the local temp file at offset 0 to fileName on this instance,
				// relative to the current remote directory, with -1 as the length argument.
				new DiskFileSystem().c_QXF(null, tempFileName, 0L, this, null, fileName, 0L, -1L, asyncOperation);
				try
				{
					// Example: now 10:00:05 and a remote write time of 10:00:02 give a result of
					// three seconds.
					DateTime now = DateTime.Now;
					DateTime lastWriteTime = this.GetLastWriteTime(fileName);
					result = now - lastWriteTime;
					return result;
				}
				finally
				{
					// The inner finally runs before the outer catch, so the remote delete is
					// attempted even when GetLastWriteTime throws.
					this.c_CLF(fileName, null, asyncOperation);
				}
			}
			catch
			{
				// Any failure, including one from the upload or the remote delete, becomes
				// SftpException with status Unsupported, and the original exception is not
				// attached.
				throw new SftpException("Operation is not supported", SftpExceptionStatus.Unsupported);
			}
			finally
			{
				// The local temp file is removed and the saved RestoreFileProperties value
				// restored whether the method returns or throws.
				File.Delete(tempFileName);
				this.RestoreFileProperties = restoreFileProperties;
			}
		}
		public override string ToString()
		{
			return string.Format("Sftp: {0}, Thread Id: {1}", base.UniqueId, this.ThreadId);
		}
		/// <summary>
		/// These overloads reach the six-argument form with buildTree false and filesToSet null.
		/// </summary>
		public FileSystemTransferStatistics SetMultipleFilesAttributes(string remotePath, SftpFileAttributes attributes, RecursionMode recursive, SearchCondition searchCondition)
		{
			return this.SetMultipleFilesAttributes(remotePath, attributes, false, recursive, searchCondition);
		}
		/// <summary>
		/// true maps to RecursionMode.Recursive and false to NonRecursive, with no search
		/// condition.
		/// </summary>
		public FileSystemTransferStatistics SetMultipleFilesAttributes(string remotePath, SftpFileAttributes attributes, bool recursive)
		{
			return this.SetMultipleFilesAttributes(remotePath, attributes, false, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, null);
		}
		public FileSystemTransferStatistics SetMultipleFilesAttributes(string remotePath, SftpFileAttributes attributes, bool buildTree, RecursionMode recursive, SearchCondition searchCondition)
		{
			return this.SetMultipleFilesAttributes(remotePath, null, attributes, buildTree, recursive, searchCondition);
		}
		/// <summary>
		/// Shared argument check for the sync and async entry points. When remotePath is null a
		/// non-empty filesToSet is required; when it is given it may be empty but must pass the
		/// CanBeEmpty validator. attributes may never be null. Example: remotePath null with a
		/// zero-length filesToSet throws ArgumentException.
		/// </summary>
		private void c_P3G(string remotePath, object[] filesToSet, SftpFileAttributes attributes)
		{
			bool flag = remotePath == null;
			if (flag)
			{
				bool flag2 = filesToSet == null || filesToSet.Length == 0;
				if (flag2)
				{
					throw new ArgumentException("No directory path or files specified to set attributes.");
				}
			}
			else
			{
				FileSystemPath.ValidateRemotePathCanBeEmpty(remotePath, "remotePath");
			}
			flag = (attributes == null);
			if (flag)
			{
				throw new ArgumentNullException("attributes");
			}
		}
		/// <summary>
		/// After validation the work goes to c_A3G with symlinks not resolved, a count of 0 and
		/// false for the final flag.
		/// </summary>
		public FileSystemTransferStatistics SetMultipleFilesAttributes(string remotePath, object[] filesToSet, SftpFileAttributes attributes, bool buildTree, RecursionMode recursive, SearchCondition searchCondition)
		{
			this.c_P3G(remotePath, filesToSet, attributes);
			return this.c_A3G(remotePath, filesToSet, attributes, buildTree, recursive, searchCondition, SymlinksResolveAction.DoNotResolveSymlinks, 0, false, this.c_KAA);
		}
		/// <summary>
		/// Packs tree, recursion, filter and symlink options into MultiFileOperationOptions, builds
		/// a single c_RX handler from the attributes and passes it to FileSystem.c_PJF in three
		/// argument slots; the statistics come back from c_PJF.
		/// </summary>
		private FileSystemTransferStatistics c_A3G(string remotePath, IEnumerable files, SftpFileAttributes attributes, bool buildTree, RecursionMode recursive, SearchCondition searchCondition, SymlinksResolveAction symlinksResolveAction, int count, bool flag, AsyncOperation asyncOperation)
		{
			MultiFileOperationOptions options = new MultiFileOperationOptions(buildTree, recursive, searchCondition, symlinksResolveAction);
			Sftp.c_RX handler = new Sftp.c_RX(attributes, true, asyncOperation, this, null);
			return FileSystem.c_PJF(c_MU.C, this, remotePath, files, options, count, flag, handler, handler, handler, c_BU.B, asyncOperation);
		}
		[Description("Occurs after a SetMultipleFilesAttributesAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> SetMultipleFilesAttributesCompleted
		{
			// Both accessors update cc with a compare-and-swap loop: each pass combines or removes
			// against the value last read and retries if another thread changed cc meanwhile, so
			// concurrent subscribe and unsubscribe calls do not overwrite each other and no lock
			// is needed.
			add
			{
				ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> current = this.cc;
				ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> previous;
				do
				{
					previous = current;
					ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> combined = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Combine(previous, value);
					current = Interlocked.CompareExchange(ref this.cc, combined, previous);
				}
				while ((object)current != (object)previous);
			}
			remove
			{
				ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> current = this.cc;
				ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> previous;
				do
				{
					previous = current;
					ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> remaining = (ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref this.cc, remaining, previous);
				}
				while ((object)current != (object)previous);
			}
		}
		protected virtual void OnSetMultipleFilesAttributesCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
		{
			// cc is copied to a local first so an unsubscribe between the null check and the call
			// cannot leave a null delegate to invoke.
			ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> handler = this.cc;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
		/// <summary>
		/// Arguments are checked before c_A.c_FBA is called, so invalid input throws from this
		/// method rather than faulting the returned Task. The rest is handed to c_FBA with c_XAA as
		/// the worker, the number 19, and the arguments packed in order with
		/// SymlinksResolveAction.DoNotResolveSymlinks added last.
		/// </summary>
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, object[] filesToSet, SftpFileAttributes attributes, bool buildTree, RecursionMode recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			this.c_P3G(remotePath, filesToSet, attributes);
			return ComponentPro.c_A.c_FBA<FileSystemTransferStatistics>(this, callback, userState, new ComponentPro.c_C(this.c_XAA), 19, new object[]
			{
			remotePath,
			filesToSet,
			attributes,
			buildTree,
			recursive,
			searchCondition,
			SymlinksResolveAction.DoNotResolveSymlinks
			});
		}
		/// <summary>
		/// Overloads without a callback pass OnSetMultipleFilesAttributesCompleted, so completion
		/// is reported through the SetMultipleFilesAttributesCompleted event; those without
		/// userState pass null.
		/// </summary>
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, object[] filesToSet, SftpFileAttributes attributes, bool buildTree, RecursionMode recursive, SearchCondition searchCondition, object userState)
		{
			return this.SetMultipleFilesAttributesAsync(remotePath, filesToSet, attributes, buildTree, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesAttributesCompleted), userState);
		}
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, object[] filesToSet, SftpFileAttributes attributes, bool buildTree, RecursionMode recursive, SearchCondition searchCondition)
		{
			return this.SetMultipleFilesAttributesAsync(remotePath, filesToSet, attributes, buildTree, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesAttributesCompleted), null);
		}
		/// <summary>
		/// No file list here: filesToSet is null and buildTree is false, so remotePath must be
		/// given for c_P3G to accept the call.
		/// </summary>
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, RecursionMode recursive, SearchCondition searchConditions, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return this.SetMultipleFilesAttributesAsync(remotePath, null, attributes, false, recursive, searchConditions, callback, userState);
		}
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, RecursionMode recursive, SearchCondition searchConditions, object userState)
		{
			return this.SetMultipleFilesAttributesAsync(remotePath, attributes, recursive, searchConditions, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesAttributesCompleted), userState);
		}
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, RecursionMode recursive, SearchCondition searchConditions)
		{
			return this.SetMultipleFilesAttributesAsync(remotePath, attributes, recursive, searchConditions, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesAttributesCompleted), null);
		}
		/// <summary>
		/// true maps to RecursionMode.Recursive and false to NonRecursive, with buildTree false, no
		/// file list and no search condition.
		/// </summary>
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool recursive, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return this.SetMultipleFilesAttributesAsync(remotePath, null, attributes, false, recursive ? RecursionMode.Recursive : RecursionMode.NonRecursive, null, callback, userState);
		}
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool recursive, object userState)
		{
			return this.SetMultipleFilesAttributesAsync(remotePath, attributes, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesAttributesCompleted), userState);
		}
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool recursive)
		{
			return this.SetMultipleFilesAttributesAsync(remotePath, attributes, recursive, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesAttributesCompleted), null);
		}
		/// <summary>
		/// Passes null for filesToSet but keeps the caller's buildTree.
		/// </summary>
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool buildTree, RecursionMode recursive, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState)
		{
			return this.SetMultipleFilesAttributesAsync(remotePath, null, attributes, buildTree, recursive, searchCondition, callback, userState);
		}
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool buildTree, RecursionMode recursive, SearchCondition searchCondition, object userState)
		{
			return this.SetMultipleFilesAttributesAsync(remotePath, attributes, buildTree, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesAttributesCompleted), userState);
		}
		public Task<FileSystemTransferStatistics> SetMultipleFilesAttributesAsync(string remotePath, SftpFileAttributes attributes, bool buildTree, RecursionMode recursive, SearchCondition searchCondition)
		{
			return this.SetMultipleFilesAttributesAsync(remotePath, attributes, buildTree, recursive, searchCondition, new ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics>(this.OnSetMultipleFilesAttributesCompleted), null);
		}
		/// <summary>
		/// Every explicit IFileSystem member from here on passes its arguments unchanged to the
		/// FileSystem base implementation, so their behavior comes from the base class.
		/// </summary>
		string IFileSystem.NormalizePath(string remotePath)
		{
			return base.NormalizePath(remotePath);
		}
		long IFileSystem.CopyTo(AbstractFileInfo sourceFile, FileSystem targetFileSystem, string targetRemotePath)
		{
			return base.CopyTo(sourceFile, targetFileSystem, targetRemotePath);
		}
		long IFileSystem.CopyTo(string sourceRemotePath, FileSystem targetFileSystem, string targetRemotePath)
		{
			return base.CopyTo(sourceRemotePath, targetFileSystem, targetRemotePath);
		}
		long IFileSystem.CopyTo(AbstractFileInfo sourceFile, long sourceOffset, AbstractFileInfo targetFile, long targetOffset, long length)
		{
			return base.CopyTo(sourceFile, sourceOffset, targetFile, targetOffset, length);
		}
		long IFileSystem.CopyTo(AbstractFileInfo sourceFile, long sourceOffset, FileSystem targetFileSystem, string targetRemotePath, long targetOffset, long length)
		{
			return base.CopyTo(sourceFile, sourceOffset, targetFileSystem, targetRemotePath, targetOffset, length);
		}
		long IFileSystem.CopyTo(string sourceRemotePath, long sourceOffset, FileSystem targetFileSystem, string targetRemotePath, long targetOffset, long length)
		{
			return base.CopyTo(sourceRemotePath, sourceOffset, targetFileSystem, targetRemotePath, targetOffset, length);
		}
		long IFileSystem.CopyTo(AbstractFileInfo file, long offset, Stream stream, long outputOffset, long length)
		{
			return base.CopyTo(file, offset, stream, outputOffset, length);
		}
		long IFileSystem.CopyTo(string remotePath, long offset, Stream stream, long outputOffset, long length)
		{
			return base.CopyTo(remotePath, offset, stream, outputOffset, length);
		}
		long IFileSystem.CopyFrom(Stream inputStream, AbstractFileInfo targetFile)
		{
			return base.CopyFrom(inputStream, targetFile);
		}
		long IFileSystem.CopyFrom(Stream inputStream, long inputOffset, AbstractFileInfo targetFile, long outputOffset, long length)
		{
			return base.CopyFrom(inputStream, inputOffset, targetFile, outputOffset, length);
		}
		long IFileSystem.CopyFrom(Stream inputStream, string targetRemotePath)
		{
			return base.CopyFrom(inputStream, targetRemotePath);
		}
		long IFileSystem.CopyFrom(Stream inputStream, long inputOffset, string targetRemotePath, long outputOffset, long length)
		{
			return base.CopyFrom(inputStream, inputOffset, targetRemotePath, outputOffset, length);
		}
		bool IFileSystem.IsCancelling()
		{
			return base.IsCancelling();
		}
		AbstractFileInfo IFileSystem.CreateFileInfo(string remotePath)
		{
			return base.CreateFileInfo(remotePath);
		}
		Task IFileSystem.CreateDirectoryAsync(string remotePath, AsyncCompletedEventHandler callback, object userState)
		{
			return base.CreateDirectoryAsync(remotePath, callback, userState);
		}
		Task IFileSystem.CreateDirectoryAsync(string remotePath, object userState)
		{
			return base.CreateDirectoryAsync(remotePath, userState);
		}
		Task IFileSystem.CreateDirectoryAsync(string remotePath)
		{
			return base.CreateDirectoryAsync(remotePath);
		}
		Task IFileSystem.SetCurrentDirectoryAsync(string remotePath, AsyncCompletedEventHandler callback, object userState)
		{
			return base.SetCurrentDirectoryAsync(remotePath, callback, userState);
		}
		Task IFileSystem.SetCurrentDirectoryAsync(string remotePath, object userState)
		{
			return base.SetCurrentDirectoryAsync(remotePath, userState);
		}
		Task IFileSystem.SetCurrentDirectoryAsync(string remotePath)
		{
			return base.SetCurrentDirectoryAsync(remotePath);
		}
		Task<string> IFileSystem.GetCurrentDirectoryAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return base.GetCurrentDirectoryAsync(callback, userState);
		}
		Task<string> IFileSystem.GetCurrentDirectoryAsync(object userState)
		{
			return base.GetCurrentDirectoryAsync(userState);
		}
		Task<string> IFileSystem.GetCurrentDirectoryAsync()
		{
			return base.GetCurrentDirectoryAsync();
		}
		Task IFileSystem.DeleteFileAsync(string remotePath, AsyncCompletedEventHandler callback, object userState)
		{
			return base.DeleteFileAsync(remotePath, callback, userState);
		}
		Task IFileSystem.DeleteFileAsync(string remotePath, object userState)
		{
			return base.DeleteFileAsync(remotePath, userState);
		}
		Task IFileSystem.DeleteFileAsync(string remotePath)
		{
			return base.DeleteFileAsync(remotePath);
		}
		/// <summary>
		/// These DeleteFileAsync variants take an AbstractFileInfo and forward it in place of a
		/// path.
		/// </summary>
		Task IFileSystem.DeleteFileAsync(AbstractFileInfo info, AsyncCompletedEventHandler callback, object userState)
		{
			return base.DeleteFileAsync(info, callback, userState);
		}
		Task IFileSystem.DeleteFileAsync(AbstractFileInfo info, object userState)
		{
			return base.DeleteFileAsync(info, userState);
		}
		Task IFileSystem.DeleteFileAsync(AbstractFileInfo info)
		{
			return base.DeleteFileAsync(info);
		}
		Task<bool> IFileSystem.DirectoryExistsAsync(string remotePath, ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
		{
			return base.DirectoryExistsAsync(remotePath, callback, userState);
		}
		Task<bool> IFileSystem.DirectoryExistsAsync(string remotePath, object userState)
		{
			return base.DirectoryExistsAsync(remotePath, userState);
		}
		Task<bool> IFileSystem.DirectoryExistsAsync(string remotePath)
		{
			return base.DirectoryExistsAsync(remotePath);
		}
		Task<bool> IFileSystem.FileExistsAsync(string remotePath, ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
		{
			return base.FileExistsAsync(remotePath, callback, userState);
		}
		Task<bool> IFileSystem.FileExistsAsync(string remotePath, object userState)
		{
			return base.FileExistsAsync(remotePath, userState);
		}
		Task<bool> IFileSystem.FileExistsAsync(string remotePath)
		{
			return base.FileExistsAsync(remotePath);
		}
		/// <summary>
		/// The only FileExistsAsync overload here that takes a SearchCondition; it passes it on to
		/// the base unchanged.
		/// </summary>
		Task<bool> IFileSystem.FileExistsAsync(string remotePath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
		{
			return base.FileExistsAsync(remotePath, searchCondition, callback, userState);
		}
	}
}
