using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.ComponentModel;
using ComponentPro;
using ComponentPro.IO;
using ComponentPro.Diagnostics;
using ComponentPro.Net;
using ComponentPro.Util;

namespace ComponentPro.IO
{
	/// <summary>
	/// Represents the base local or remote file system.
	/// </summary>
	public abstract partial class FileSystem
	{
		static void TransferItemCompleted(ProgressFileItem item, AsyncOperation aop) {
			// This loop runs until properties are applied, the handler picks Skip, or an exception
			// leaves it. Only a Retry from the handler repeats the SetProperties call. Any other
			// choice reaches the final break and the failure is swallowed.
			while (true) {
				try {
					item.DestinationFileInfo.SetProperties(item.SourceFileInfo, aop);
					break;
				} catch (Exception e) {
					FileSystemException fe = e as FileSystemException;
					FileSystem sourceFileSystem = item.SourceFileInfo.FileSystem;
					FileSystem destinationFileSystem = item.DestinationFileInfo.FileSystem;

					// A FileSystemException that already carries the cancel flag is rethrown
					// unchanged, with the item marked Canceled, so no confirm event is raised for
					// an operation that is already being cancelled.
					if (fe != null && fe.Cancel) {
						item.State = TransferState.Canceled;
						throw;
					}

					string message = "Unable to apply properties on item '" + item.DestinationFileInfo.FullName + "'. You may ignore this error by handling the TransferConfirm event and set e.NextAction to Skip.";
					Exception copyException = new FileSystemException(message, e, FileSystemExceptionStatus.CannotSetFileAttributes);
					// From here on, the confirm event and any thrown error carry the wrapped
					// exception with status CannotSetFileAttributes, not the raw one.
					e = copyException;

					TransferConfirmEventArgs ea = new TransferConfirmEventArgs(
							aop,
							message,
							item,
							sourceFileSystem,
							item.SourceFileInfo,
							destinationFileSystem,
							item.DestinationFileInfo,
							TransferConfirmNextActions.Cancel,
							TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel, // cancel must always be an option because user may just set it using event handler
							e,
							TransferConfirmReason.SetFileAttributesFailed
						);

					TransferConfirmEventArgs.OnTransferConfirm(ea);

					// Once either file system is cancelling, a Retry chosen by the handler is
					// ignored. The item is marked failed, a SetFileAttributeFailed progress event
					// is raised, and the wrapped exception is thrown, so the loop cannot spin
					// while a cancel is pending.
					if (ea.NextAction == TransferConfirmNextActions.Cancel || sourceFileSystem.IsCancelling() || (destinationFileSystem != null && destinationFileSystem.IsCancelling())) { // disallow retry when cancelling
						item.Error = copyException;
						FileSystemProgressEventArgs fpea = new FileSystemProgressEventArgs(aop, TransferState.SetFileAttributeFailed, item);
						FileSystemProgressEventArgs.OnTransferProgress(fpea);

						throw copyException;
					}

					if (ea.NextAction == TransferConfirmNextActions.Retry) {
						continue;
					}
				}

				// Reached after a successful SetProperties call or after a Skip. In both cases the
				// item counts as done and no exception is raised.
				break;
			}
		}

		/// <summary>
		/// This returns the first system's server time zone offset minus the second's. A side that
		/// is not remote adds nothing. For example, offsets of +2h and +5h give -3h, and a remote
		/// first side with +2h and a local second side gives +2h.
		/// </summary>
		internal static TimeSpan RTest(FileSystem a, FileSystem b) {
			IRemoteFileSystem rfa = a as IRemoteFileSystem;
			IRemoteFileSystem rfb = b as IRemoteFileSystem;
			TimeSpan result = TimeSpan.Zero;

			if (rfa != null) {
				result += rfa.ServerTimeZoneOffset;
			}
			if (rfb != null) {
				result -= rfb.ServerTimeZoneOffset;
			}

			return result;
		}

		/// <summary>
		/// Copies the content of the specified stream to a file in the file system.
		/// </summary>
		/// <param name="source">Stream to copy from.</param>
		/// <param name="destinationFile">Destination file info.</param>
		/// <returns>Number of bytes copied, or -1 if the file was skipped.</returns>
		public long CopyFrom(Stream source, AbstractFileInfo destinationFile) {
			// Copies the whole stream to the start of the destination file, on the file system
			// that owns destinationFile rather than on this instance.
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			if (destinationFile == null) {
				throw new ArgumentNullException("destinationFile");
			}

			return CopyFrom(source, 0, destinationFile.FileSystem, destinationFile, null, 0, -1, AsyncOp);
		}

		/// <summary>Copies the content of the specified stream to a file in the file system.</summary>
		/// <param name="source">Stream to copy from.</param>
		/// <param name="sourceOffset">Offset from the begin of the source stream from where to start copying from.</param>
		/// <param name="destinationFile">Destination file info.</param>
		/// <param name="destinationOffset">Offset from the specified destination file from where to start copying to.</param>
		/// <param name="length">Total amount of bytes to copy or -1 to copy up to the end.</param>
		/// <returns>Number of bytes copied, or -1 if the file was skipped.</returns>
		public long CopyFrom(Stream source, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			if (destinationFile == null) {
				throw new ArgumentNullException("destinationFile");
			}
			// Only a negative destination offset is rejected here. Source offset and length are
			// checked together by ValidateParameters.
			if (destinationOffset < 0) {
				throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");
			}
			Code.ValidateParameters(sourceOffset, "sourceOffset", length, "length");

			return CopyFrom(source, sourceOffset, destinationFile.FileSystem, destinationFile, null, destinationOffset, length, AsyncOp);
		}

		/// <summary>
		/// Copies the content of the specified stream to a file in the file system.
		/// </summary>
		/// <param name="source">Stream to copy from.</param>
		/// <param name="destFilePath">Destination file path.</param>
		/// <returns>Number of bytes copied, or -1 if the file was skipped.</returns>
		public long CopyFrom(Stream source, string destFilePath) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			CheckPathArg(destFilePath, "destFilePath");

			// A path destination always targets this instance, with copying starting at offset 0
			// of both the source and the destination.
			return CopyFrom(source, 0, this, null, destFilePath, 0, -1, AsyncOp);
		}


		/// <summary>
		/// Copies the content of the specified stream to a file in the file system.
		/// </summary>
		/// <param name="source">Stream to copy from.</param>
		/// <param name="sourceOffset">Offset from the begin of the source stream from where to start copying from.</param>
		/// <param name="destFilePath">Destination file path.</param>
		/// <param name="destinationOffset">Offset from the specified destination file from where to start copying to.</param>
		/// <param name="length">Total amount of bytes to copy or -1 to copy up to the end.</param>
		/// <returns>Number of bytes copied, or -1 if the file was skipped.</returns>
		public long CopyFrom(Stream source, long sourceOffset, string destFilePath, long destinationOffset, long length) {
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			CheckPathArg(destFilePath, "destFilePath");
			if (destinationOffset < 0) {
				throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");
			}
			Code.ValidateParameters(sourceOffset, "sourceOffset", length, "length");

			return CopyFrom(source, sourceOffset, this, null, destFilePath, destinationOffset, length, AsyncOp);
		}

		/// <summary>
		/// This is the common worker for all public CopyFrom overloads and for the async CopyFrom
		/// id. Either destinationFile or destPath identifies the target. It returns the bytes
		/// copied, or -1 when a StartCopyingFile handler sets Skip. No thread info is registered
		/// before that point.
		/// </summary>
		internal static long CopyFrom(Stream source, long sourceOffset, FileSystem destinationFileSystem, AbstractFileInfo destinationFile, string destPath, long destinationOffset, long length, AsyncOperation aop) {
			// fire StartCopyingFile
			ProgressFileItem item = FileSystemTransferStatistics.CreateFileItem(destinationFileSystem.AsyncOp, null, null, null, source, sourceOffset, destinationFileSystem, destinationFile, destPath, null, destinationOffset, length);
			FileSystemProgressEventArgs ea = new FileSystemProgressEventArgs(aop, TransferState.StartCopyingFile, item);
			FileSystemProgressEventArgs.OnTransferProgress(ea);
			// A skip returns before any thread info is registered or any data is read, so nothing
			// needs to be cleaned up.
			if (ea.Skip) {
				return -1;
			}

			int ct = 0;
			// Only changes that handlers made to the destination path are passed on to the
			// transfer context. If nothing changed, that call is not made.
			if (ea.DestinationPathChanged) {
				ct |= 4;
			}
			if (ct > 0) {
				X_ChangeTransferContext(ct, item);
			}

			// item.ThreadInfo can be already set, check first to avoid overriding it
			LocalThreadInfo threadInfo = null;
			// A thread info is only registered when the item has none, and only the one created
			// here is removed in the finally block. An existing one belongs to the caller and must
			// outlive this call.
			if (item.ThreadInfo == null) {
				threadInfo = new LocalThreadInfo(aop);
				destinationFileSystem.X_AddThreadInfo(threadInfo);
				item.ThreadInfo = threadInfo;
			}

			long copied;

			try {
				// The source is only positioned when it supports seeking. A non-seekable source is
				// read from its current position, and sourceOffset is ignored for the read.
				if (source.CanSeek && sourceOffset > 0) {
					source.Seek(sourceOffset, SeekOrigin.Begin);
				}
				copied = destinationFileSystem.X_CopyFromInternal(item, source, aop);
			} finally {
				// The thread info is removed even when the copy throws. Otherwise IsCancelling and
				// Cancel would keep seeing a finished operation.
				if (threadInfo != null) {
					destinationFileSystem.X_RemoveThreadInfo(threadInfo);
				}
			}

			// FileCopied is raised only after a successful copy. If the copy throws, no completion
			// progress event is raised.
			ea = new FileSystemProgressEventArgs(aop, TransferState.FileCopied, copied, 0, item);
			FileSystemProgressEventArgs.OnTransferProgress(ea);

			return copied;
		}

		internal static long CopyFrom(Stream source, FileSystem destinationFileSystem, string destFilePath, AsyncOperation aop) {
			AbstractFileInfo dstInfo = destinationFileSystem.X_GetFileInfo(destFilePath, aop);

			// To resume, the copy starts writing at the current destination length. When the
			// destination does not exist, it starts at 0.
			long dstOffset = dstInfo != null ? dstInfo.Length : 0;
			long srcLength = -1;
			// Some read streams throw when Length is read. In that case the length stays -1 and
			// the completeness checks below are skipped, so the whole copy proceeds from the
			// destination offset.
			try {
				srcLength = source.Length;
			} catch {
				// this is to relax abnormal read stream. some of them don't allow call length property
			}
			// This check only runs when both lengths are known. A destination longer than the
			// source cannot be resumed and returns -1, the same value a skipped file returns.
			// Equal lengths mean nothing is left to copy, and the method returns 0 without raising
			// any events.
			if (srcLength != -1 && dstInfo != null) { // -1 happens for read stream of abnormal http read stream
				if (dstInfo.Length > srcLength) {
					return -1; // already completed on destination, cannot resume
				} else if (dstInfo.Length == srcLength) {
					return 0; // completed already
				}
			}

			// The length passed is -1, so the copy runs to the end of the source, beginning at
			// source offset dstOffset and writing at dstOffset.
			return CopyFrom(source, dstOffset, destinationFileSystem, dstInfo, destFilePath, dstOffset, -1, aop);
		}

		/// <summary>
		/// The target gets the same delegate lists, so both file systems raise progress and confirm
		/// events to the same handlers. Handlers added to one of them later are not shared.
		/// </summary>
		internal virtual void X_CopyEventHandlers(FileSystem target) {
			target.TransferProgress = TransferProgress;
			target.TransferConfirm = TransferConfirm;
		}

		#region Events

		/// <summary>
		/// Occurs when the file system has detected an issue while transferring files such as file already exists, symlink detected or an error encountered.
		/// </summary>
		[Description("Occurs when the file system has detected an issue while transferring files such as file already exists, symlink detected or an error encountered.")]
		public event TransferConfirmEventHandler TransferConfirm;

		/// <summary> 
		/// Raises the <see cref="TransferConfirm"/> event. Derived classes must always call the base implementation.
		/// </summary> 
		protected internal virtual void OnTransferConfirm(object sender, TransferConfirmEventArgs e) {
			TransferConfirmEventHandler handler = TransferConfirm;
			if (handler != null) {
				// Without an async operation, handlers run on the calling thread. Otherwise they
				// run synchronously through the operation's SynchronizationContext, so the
				// handler's NextAction is set before this method returns.
				if (e.AsyncOp == null) {
					handler(sender, e);
				} else {
					e.AsyncOp.SynchronizationContext.Send(delegate {
						handler(sender, e);
					}, null);
				}
			}
		}

		#endregion

		#region Abort

		/// <summary>
		/// Causes a file system to stop an asynchronous operation, such as CopyDirectoryAsync, to execute.
		/// </summary>
		public virtual bool Cancel() {
			// A pending CancelAll request is only set while async operations are in progress. The
			// per-operation cancel is always attempted as well, and the method returns true if
			// either one applied.
			bool b = false;
			if (cancelState == CancelState.InProgress) {
				cancelState = CancelState.CancelAll;
				b = true;
			}
			return b | Cancel(null);
		}

		/// <summary>
		/// Stops an asynchronous operation, such as CopyDirectoryAsync, to execute for the specified user state.
		/// </summary>
		/// <param name="userState">The task unique identifier assigned by the caller. Cancel only works for cooperative operation and does not imply the operation is stopped immediately when this method is called.</param>
		public virtual bool Cancel(object userState) {
			// when there are multiple tasks and using same FileSystem to abort, then need set userState to each task to filter out which one to abort, otherwise all aborted. this method returns false if there is no match operation with specified userState otherwise true. if userState is null, whichever item will be set to abort state.

			bool b = false;

			// With a null userState every registered operation is flagged. Otherwise only
			// operations whose UserState is the same reference are flagged. The flag is
			// cooperative, so the work stops only when it next checks IsCancelling.
			lock (threadInfos) {
				for (int i = 0; i < threadInfos.Count; i++) {
					LocalThreadInfo ti = threadInfos[i];
					if (userState == null || ti.UserState == userState) {
						XTrace.WriteLine(this, TraceEventType.Verbose, "Info", "Operation scheduled to cancel.");
						ti.cancelState = LocalThreadCancelState.BeginCancel;
						b = true;
					}
				}
			}

			// If no registered operation matched, the method returns false and nothing changes.
			if (!b) {
				XTrace.WriteLine(this, TraceEventType.Verbose, "Info", "Not aborting, state not found.");
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns a value that indicates whether this instance is now canceling.
		/// </summary>
		/// <returns>True when operation is being cancelled; otherwise false.</returns>
		public bool IsCancelling() {
			return IsCancelling(null);
		}

		// this methods can take public AsyncOperation, passing null to this method it treats async called checking abort by default
		internal bool X_IsCancelling(AsyncOperation aop) {
			// A null async operation becomes a null user state, which matches any registered
			// operation.
			return IsCancelling(aop == null ? null : aop.UserSuppliedState);
		}

		/// <summary>
		/// Returns a value that indicates whether this instance is now canceling. This method filters operation by specified userState.
		/// </summary>
		/// <param name="userState">The task unique identifier assigned by the caller.</param>
		/// <returns>True when operation is being cancelled; otherwise false.</returns>
		public virtual bool IsCancelling(object userState) {
			// CancelAll overrides any per-operation filter, so every caller sees true until
			// X_ResetCancel runs.
			if (cancelState == CancelState.CancelAll) {
				return true;
			}

			lock (threadInfos) {
				for (int i = 0; i < threadInfos.Count; i++) {
					LocalThreadInfo ti = threadInfos[i];
					// Only the first matching thread info decides the result. With a null
					// userState, that is the first registered operation, whatever state the later
					// ones are in.
					if (userState == null || ti.UserState == userState) {
						return ti.cancelState != LocalThreadCancelState.None;
					}
				}
			}

			return false;
		}

		internal bool CancelAllState {
			get {
				return cancelState == CancelState.CancelAll;
			}
		}

		internal void X_ResetCancel() {
			// After a reset, the state goes back to InProgress while async operations are still
			// pending, so a later Cancel() can still raise CancelAll. With no operations pending,
			// it goes back to None.
			cancelState = countOfPendingAsyncOperations > 0 ? CancelState.InProgress : CancelState.None;
		}

		#endregion

		#region Thread State Helpers

		internal LocalThreadInfo CreateLocalThreadInfo(AsyncOperation aop) {
			LocalThreadInfo lti = new LocalThreadInfo(aop);
			X_AddThreadInfo(lti);
			return lti;
		}

		/// <summary>
		/// Access to threadInfos is locked because Cancel and IsCancelling can walk the list from
		/// other threads while operations add and remove entries.
		/// </summary>
		internal void X_AddThreadInfo(LocalThreadInfo lti) {
			lock (threadInfos) {
				threadInfos.Add(lti);
			}
		}

		internal void X_RemoveThreadInfo(LocalThreadInfo lti) {
			lock (threadInfos) {
				threadInfos.Remove(lti);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the unique Id for a <see cref="FileSystem"/> instance.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int UniqueId {
			get {
				return instanceCount;
			}
		}

		/// <summary>
		/// Gets the thread associated with an asynchronous operation.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int ThreadId {
			get {
				return threadId;
			}
			internal set {
				threadId = value;
			}
		}

		/// <summary>
		/// Gets or sets the characters that are not allowed in file names.
		/// </summary>
		public virtual char[] InvalidFileNameChars {
			get {
				return invalidFilenameChars;
			}
			set {
				// A null value is rejected, so readers of InvalidFileNameChars never see null.
				if (value == null) {
					throw new ArgumentNullException("value");
				}

				invalidFilenameChars = value;
			}
		}

		#endregion

		#region AbstractFileInfo

		/// <summary>
		/// Returns current directory of the file system.
		/// </summary>
		/// <returns>Current working directory.</returns>
		public virtual string GetCurrentDirectory() {
			return X_GetCurrentDirectory(AsyncOp);
		}

		/// <summary>
		/// Sets the specified directory as the current directory of the current file system.
		/// </summary>
		/// <param name="path">Path of the new current directory.</param>
		public virtual void SetCurrentDirectory(string path) {
			CheckPathArg(path, "path");
			X_SetCurrentDirectory(path, AsyncOp);
		}

		/// <summary>
		/// Initializes a new instance of the AbstractFileInfo class, which acts as a wrapper for the file in the underlying file system specified by the path.
		/// </summary>
		/// <param name="path">The fully qualified name of the new file in the underlying file system, or the relative path if SetCurrentDirectory method was called.</param>
		/// <returns>The file info object.</returns>
		public AbstractFileInfo CreateFileInfo(string path) {
			return X_CreateFileInfo(path, AsyncOp);
		}

		#endregion

		AsyncOperation ISupportAbortable.AsyncOp { get { return AsyncOp; } set { AsyncOp = value; } }

		/// <summary>
		/// This dispatches an async method id to its synchronous worker. The parameters array must
		/// hold values in exactly the order and types cast here, or the cast throws. An unknown id
		/// throws an ArgumentException.
		/// </summary>
		internal static object Caller(object th, AsyncOperation aop, int id, params object[] parameters) {
			FileSystem f = (FileSystem)th;

			switch ((MethodId)id) {
				case MethodId.None:
					return null;
				case MethodId.CreateDirectoryAsync:
					f.X_CreateDirectory((string)parameters[0], null, aop);

					return null;
				case MethodId.MoveAsync:
					f.X_Move((string)parameters[0], (string)parameters[1], null, aop);

					return null;
				case MethodId.SetLastWriteTimeAsync:
					f.X_SetLastWriteTime((string)parameters[0], (DateTime)parameters[1], aop);

					return null;
				case MethodId.GetLastWriteTimeAsync:
					return f.X_GetLastWriteTime((string)parameters[0], aop);
				case MethodId.SetCurrentDirectoryAsync:
					f.X_SetCurrentDirectory((string)parameters[0], aop);

					return null;
				case MethodId.GetCurrentDirectoryAsync:
					return f.X_GetCurrentDirectory(aop);

				case MethodId.DeleteFileAsync:
					f.X_DeleteFile((string)parameters[0], null, aop);

					return null;
				case MethodId.DeleteDirectoryAsync:
					f.X_DeleteDirectory((string)parameters[0], null, aop);

					return null;
				case MethodId.DeleteOldFileRevisionsAsync:
					// These async forms always resolve symlinks with Skip and pass fixed defaults
					// for the trailing options.
					return f.X_DeleteOldFileRevisions((string)parameters[0], (bool)parameters[1], (RecursionMode)parameters[2], (bool)parameters[3], (SearchCondition)parameters[4], SymlinksResolveAction.Skip, 0, false, aop);
				case MethodId.DeleteManyAsync:
					return f.X_MultipleDeleteFiles((string)parameters[0], (IEnumerable)parameters[1], (bool)parameters[2], (MultiFileOperationOptions)parameters[3], 0, false, aop);
				case MethodId.DirectoryExistsAsync:
					return f.X_DirectoryExists((string)parameters[0], aop);
				case MethodId.GetCurrentDriveForAsync:
					return f.X_GetCurrentDrive((string)parameters[0], aop);
				case MethodId.GetDriveInfoAsync:
					return f.X_GetDriveInfo((string)parameters[0], (SearchCondition)parameters[1], aop);
				case MethodId.FileExistsAsync:
					return f.X_FileExists((string)parameters[0], aop);
				case MethodId.GetFileInfoAsync:
					return f.X_GetFileInfo((string)parameters[0], aop);
				case MethodId.GetDriveInfoForAsync:
					return f.X_GetDriveInfo((string)parameters[0], (SearchCondition)parameters[1], (bool)parameters[2], aop);
				case MethodId.GetChildInfosAsync:
					return f.X_GetChildInfos((string)parameters[0], (SearchCondition)parameters[1], aop);
				case MethodId.FindAsync:
					return f.X_Find((string)parameters[0], (RecursionMode)parameters[1], (bool)parameters[2], (bool)parameters[3], (SearchCondition)parameters[4], (FileFoundDelegate)parameters[5], aop);
				case MethodId.FolderSizeAsync:
					return f.X_FolderSize((string)parameters[0], (bool)parameters[1], (SearchCondition)parameters[2], aop);
				case MethodId.GetChecksumAsync:
					return f.X_GetChecksum((FileChecksumType)parameters[0], (string)parameters[1], (long)parameters[2], (long)parameters[3], aop);
				case MethodId.CopyDirectoryAsync:
					// This entry is static. Source and destination file systems come from the
					// parameters, not from the instance f.
					return FileSystem.X_CopyMultiple((FileSystem)parameters[0], (string)parameters[1], (IEnumerable)parameters[2], (FileSystem)parameters[3], (string)parameters[4], (TransferOptions)parameters[5], 0, false, aop);
				case MethodId.CopyFrom:
					return FileSystem.CopyFrom((Stream)parameters[0], (long)parameters[1], (FileSystem)parameters[2], (AbstractFileInfo)parameters[3], (string)parameters[4], (long)parameters[5], (long)parameters[6], aop);
				case MethodId.TransferItemCompleted:
					return CompleteTransferItem((ProgressFileItem)parameters[0], aop);
				case MethodId.SynchronizeDirectoriesAsync:
					X_SynchronizeDirectories((FileSystem)parameters[0], (FileSystem)parameters[1], (string)parameters[2], (string)parameters[3], (bool)parameters[4], (SyncOptions)parameters[5], aop);

					return null;
				default:
					throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", id, "FileSystem"));
			}
		}

		#region Asynchronous Operations

		/// <summary>
		/// Asynchronously creates a directory referenced by path. Any non-exist parent directories are also created.   
		/// </summary>
		/// <param name="path">The directory which is to be created.</param>
		/// <param name="callback">Callback method to handle AsyncCompleted event, use null if not handling the event.</param>
		/// <param name="userState">User state passed to AsyncCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task CreateDirectoryAsync(string path, AsyncCompletedEventHandler callback, object userState) {
			CheckPathArg(path, "path");
			return AsyncCaller.Call(this, callback, userState, Caller, (int)MethodId.CreateDirectoryAsync, path);
		}

		/// <summary>
		/// Asynchronously creates a directory referenced by path. Any non-exist parent directories are also created. This method uses CreateDirectoryCompleted event to raise completion event that can be handled by OnCreateDirectoryCompleted method.   
		/// </summary>
		/// <param name="path">The directory which is to be created.</param>
		/// <param name="userState">User state passed to CreateDirectoryCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task CreateDirectoryAsync(string path, object userState) {
			// This overload routes completion to OnCreateDirectoryCompleted, which raises the
			// CreateDirectoryCompleted event.
			return CreateDirectoryAsync(path, OnCreateDirectoryCompleted, userState);
		}

		/// <summary>
		/// Asynchronously creates a directory referenced by path. Any non-exist parent directories are also created. This method uses CreateDirectoryCompleted event to raise completion event that can be handled by OnCreateDirectoryCompleted method .   
		/// </summary>
		/// <param name="path">The directory which is to be created.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task CreateDirectoryAsync(string path) {
			return CreateDirectoryAsync(path, OnCreateDirectoryCompleted, null);
		}

		/// <summary>
		/// Occurs when an asynchronous CreateDirectoryAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous CreateDirectoryAsync operation completes.")]
		public event AsyncCompletedEventHandler CreateDirectoryCompleted;

		/// <summary> 
		/// Raises the <see cref="CreateDirectoryCompleted"/> event. Derived class must always call the base method.
		/// </summary> 
		protected virtual void OnCreateDirectoryCompleted(object sender, AsyncCompletedEventArgs e) {
			AsyncCompletedEventHandler handler = CreateDirectoryCompleted;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Asynchronously sets the specified directory as the current directory of the file system.  
		/// </summary>
		/// <param name="path">Path of the new current directory.</param>
		/// <param name="callback">Callback method to handle AsyncCompleted event, use null if not handling the event.</param>
		/// <param name="userState">User state passed to AsyncCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task SetCurrentDirectoryAsync(string path, AsyncCompletedEventHandler callback, object userState) {
			// This overload validates the argument as a directory path, unlike the other async
			// methods, which use CheckPathArg.
			CheckDirectoryPathArg(path, "path");
			return AsyncCaller.Call(this, callback, userState, Caller, (int)MethodId.SetCurrentDirectoryAsync, path);
		}

		/// <summary>
		/// Asynchronously sets the specified directory as the current directory of the file system. This method uses SetCurrentDirectoryCompleted event to raise completion event that can be handled by OnSetCurrentDirectoryCompleted method.  
		/// </summary>
		/// <param name="path">Path of the new current directory.</param>
		/// <param name="userState">User state passed to SetCurrentDirectoryCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task SetCurrentDirectoryAsync(string path, object userState) {
			return SetCurrentDirectoryAsync(path, OnSetCurrentDirectoryCompleted, userState);
		}

		/// <summary>
		/// Asynchronously sets the specified directory as the current directory of the file system. This method uses SetCurrentDirectoryCompleted event to raise completion event that can be handled by OnSetCurrentDirectoryCompleted method.  
		/// </summary>
		/// <param name="path">Path of the new current directory.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task SetCurrentDirectoryAsync(string path) {
			return SetCurrentDirectoryAsync(path, OnSetCurrentDirectoryCompleted, null);
		}

		/// <summary>
		/// Occurs when an asynchronous SetCurrentDirectoryAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous SetCurrentDirectoryAsync operation completes.")]
		public event AsyncCompletedEventHandler SetCurrentDirectoryCompleted;

		/// <summary> 
		/// Raises the <see cref="SetCurrentDirectoryCompleted"/> event. Derived class must always call the base method.
		/// </summary> 
		protected virtual void OnSetCurrentDirectoryCompleted(object sender, AsyncCompletedEventArgs e) {
			AsyncCompletedEventHandler handler = SetCurrentDirectoryCompleted;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Asynchronously gets current directory of the file system.  
		/// </summary>
		/// <param name="callback">Callback method to handle AsyncCompleted event, use null if not handling the event.</param>
		/// <param name="userState">User state passed to AsyncCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task<string> GetCurrentDirectoryAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState) {
			return AsyncCaller.Call<string>(this, callback, userState, Caller, (int)MethodId.GetCurrentDirectoryAsync);
		}

		/// <summary>
		/// Asynchronously gets current directory of the file system. This method uses GetCurrentDirectoryCompleted event to raise completion event that can be handled by OnGetCurrentDirectoryCompleted method.   
		/// </summary>
		/// <param name="userState">User state passed to GetCurrentDirectoryCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task<string> GetCurrentDirectoryAsync(object userState) {
			return GetCurrentDirectoryAsync(OnGetCurrentDirectoryCompleted, userState);
		}

		/// <summary>
		/// Asynchronously gets current directory of the file system. This method uses GetCurrentDirectoryCompleted event to raise completion event that can be handled by OnGetCurrentDirectoryCompleted method.   
		/// </summary>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task<string> GetCurrentDirectoryAsync() {
			return GetCurrentDirectoryAsync(OnGetCurrentDirectoryCompleted, null);
		}

		/// <summary>
		/// Occurs when an asynchronous GetCurrentDirectoryAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous GetCurrentDirectoryAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> GetCurrentDirectoryCompleted;

		/// <summary> 
		/// Raises the <see cref="GetCurrentDirectoryCompleted"/> event. Derived class must always call the base method.
		/// </summary> 
		protected virtual void OnGetCurrentDirectoryCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e) {
			ExtendedAsyncCompletedEventHandler<string> handler = GetCurrentDirectoryCompleted;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Asynchronously deletes the specified file.  
		/// </summary>
		/// <param name="path">The path of the file to be deleted.</param>
		/// <param name="callback">Callback method to handle AsyncCompleted event, use null if not handling the event.</param>
		/// <param name="userState">User state passed to AsyncCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task DeleteFileAsync(string path, AsyncCompletedEventHandler callback, object userState) {
			CheckPathArg(path, "path");
			return AsyncCaller.Call(this, callback, userState, Caller, (int)MethodId.DeleteFileAsync, path);
		}

		/// <summary>
		/// Asynchronously deletes the specified file. This method uses DeleteFileCompleted event to raise completion event that can be handled by OnDeleteFileCompleted method.  
		/// </summary>
		/// <param name="path">The path of the file to be deleted.</param>
		/// <param name="userState">User state passed to DeleteFileCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task DeleteFileAsync(string path, object userState) {
			return DeleteFileAsync(path, OnDeleteFileCompleted, userState);
		}

		/// <summary>
		/// Asynchronously deletes the specified file. This method uses DeleteFileCompleted event to raise completion event that can be handled by OnDeleteFileCompleted method.  
		/// </summary>
		/// <param name="path">The path of the file to be deleted.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task DeleteFileAsync(string path) {
			return DeleteFileAsync(path, OnDeleteFileCompleted, null);
		}

		/// <summary>
		/// Asynchronously deletes the specified file.  
		/// </summary>
		/// <param name="fileInfo">The underlying file's FullName to be deleted.</param>
		/// <param name="callback">Callback method to handle AsyncCompleted event, use null if not handling the event.</param>
		/// <param name="userState">User state passed to AsyncCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task DeleteFileAsync(AbstractFileInfo fileInfo, AsyncCompletedEventHandler callback, object userState) {
			// A null file info is rejected before its FullName is read. After that the call runs
			// the same path-based checks as the string overload.
			if (fileInfo == null) {
				throw new ArgumentNullException("fileInfo");
			}

			return DeleteFileAsync(fileInfo.FullName, callback, userState);
		}

		/// <summary>
		/// Asynchronously deletes the specified file. This method uses DeleteFileCompleted event to raise completion event that can be handled by OnDeleteFileCompleted method.  
		/// </summary>
		/// <param name="fileInfo">The underlying file's FullName to be deleted.</param>
		/// <param name="userState">User state passed to DeleteFileCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task DeleteFileAsync(AbstractFileInfo fileInfo, object userState) {
			return DeleteFileAsync(fileInfo, OnDeleteFileCompleted, userState);
		}

		/// <summary>
		/// Asynchronously deletes the specified file. This method uses DeleteFileCompleted event to raise completion event that can be handled by OnDeleteFileCompleted method.  
		/// </summary>
		/// <param name="fileInfo">The underlying file's FullName to be deleted.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		public Task DeleteFileAsync(AbstractFileInfo fileInfo) {
			return DeleteFileAsync(fileInfo, OnDeleteFileCompleted, null);
		}

		/// <summary>
		/// Occurs when an asynchronous DeleteFileAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous DeleteFileAsync operation completes.")]
		public event AsyncCompletedEventHandler DeleteFileCompleted;

		/// <summary> 
		/// Raises the <see cref="DeleteFileCompleted"/> event. Derived class must always call the base method.
		/// </summary> 
		protected virtual void OnDeleteFileCompleted(object sender, AsyncCompletedEventArgs e) {
			AsyncCompletedEventHandler handler = DeleteFileCompleted;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Asynchronously determines whether the specified directory exists.  
		/// </summary>
		/// <param name="directoryPath">The path to check.</param>
		/// <param name="callback">Callback method to handle AsyncCompleted event, use null if not handling the event.</param>
		/// <param name="userState">User state passed to AsyncCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		/// <exception cref="ArgumentNullException"><c>directoryPath</c> is a null reference (Nothing in Visual Basic).</exception>
		public Task<bool> DirectoryExistsAsync(string directoryPath, ExtendedAsyncCompletedEventHandler<bool> callback, object userState) {
			CheckPathArg(directoryPath, "directoryPath");
			return AsyncCaller.Call<bool>(this, callback, userState, Caller, (int)MethodId.DirectoryExistsAsync, directoryPath);
		}

		/// <summary>
		/// Asynchronously determines whether the specified directory exists. This method uses DirectoryExistsCompleted event to raise completion event that can be handled by OnDirectoryExistsCompleted method.
		/// </summary>
		/// <param name="directoryPath">The path to check.</param>
		/// <param name="userState">User state passed to DirectoryExistsCompleted event.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		/// <exception cref="ArgumentNullException"><c>directoryPath</c> is a null reference (Nothing in Visual Basic).</exception>
		public Task<bool> DirectoryExistsAsync(string directoryPath, object userState) {
			return DirectoryExistsAsync(directoryPath, OnDirectoryExistsCompleted, userState);
		}

		/// <summary>
		/// Asynchronously determines whether the specified directory exists. This method uses DirectoryExistsCompleted event to raise completion event that can be handled by OnDirectoryExistsCompleted method.
		/// </summary>
		/// <param name="directoryPath">The path to check.</param>
		/// <returns>Async operation $task object, call Wait method to perform a synchronous operation.</returns>
		/// <exception cref="ArgumentNullException"><c>directoryPath</c> is a null reference (Nothing in Visual Basic).</exception>
		public Task<bool> DirectoryExistsAsync(string directoryPath) {
			return DirectoryExistsAsync(directoryPath, OnDirectoryExistsCompleted, null);
		}

		/// <summary>
		/// Occurs when an asynchronous DirectoryExistsAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous DirectoryExistsAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<bool> DirectoryExistsCompleted;

		/// <summary> 
		/// Raises the <see cref="DirectoryExistsCompleted"/> event. Derived class must always call the base method.
		/// </summary> 
		protected virtual void OnDirectoryExistsCompleted(object sender, ExtendedAsyncCompletedEventArgs<bool> e) {
			ExtendedAsyncCompletedEventHandler<bool> handler = DirectoryExistsCompleted;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Occurs when an asynchronous FileExistsAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous FileExistsAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<bool> FileExistsCompleted;

		/// <summary> 
		/// Raises the <see cref="FileExistsCompleted"/> event. Derived class must always call the base method.
		/// </summary> 
		protected virtual void OnFileExistsCompleted(object sender, ExtendedAsyncCompletedEventArgs<bool> e) {
			ExtendedAsyncCompletedEventHandler<bool> handler = FileExistsCompleted;
			if (handler != null) {
				handler(sender, e);
			}
		}

		#endregion

	}
}
