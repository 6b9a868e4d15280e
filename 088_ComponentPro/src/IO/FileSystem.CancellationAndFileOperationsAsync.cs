using ComponentPro;
using ComponentPro.Diagnostics;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace ComponentPro.IO {

    /// <summary>
    /// Provides a file system abstraction.
    /// </summary>
    public abstract partial class FileSystem : Component, IAsyncOperationProvider {

        /// <summary>
        /// Calculates the time zone offset between the source and the destination file systems.
        /// Timestamps need to be adjusted based on time zone offsets between file systems.
        /// </summary>
        internal static TimeSpan AdjustTimes(FileSystem source, FileSystem dest) {
            IRemoteFileSystem sourceRemoteFileSystem = source as IRemoteFileSystem;
            IRemoteFileSystem destinationRemoteFileSystem = dest as IRemoteFileSystem;

            TimeSpan differenceTime = TimeSpan.Zero;

            // calculate difference
            if (sourceRemoteFileSystem != null)
                differenceTime += sourceRemoteFileSystem.ServerTimeZoneOffset;
            if (destinationRemoteFileSystem != null)
                differenceTime -= destinationRemoteFileSystem.ServerTimeZoneOffset;

            return differenceTime;
        }

        #region CopyFrom methods

        /// <summary>
        /// Copies the data from the source to destination file, overwriting the destination file.
        /// </summary>
        /// <param name="source">Source to copy from.</param>
        /// <param name="destinationFile">Destination file to copy to.</param>
        /// <returns>The number of bytes written into the destination file.</returns>
        /// <exception cref="ArgumentNullException">Either <paramref name="source"/> or <paramref name="destinationFile"/> is null.</exception>
        public long CopyFrom(Stream source, AbstractFileInfo destinationFile) {
            if (source == null)
                throw new ArgumentNullException("source");
            if (destinationFile == null)
                throw new ArgumentNullException("destinationFile");

            return CopyFrom(source, 0, destinationFile.FileSystem, destinationFile, null, 0, -1, _asyncOperation);
        }

        /// <summary>
        /// Copies the data, along with options of seeking within source stream and the destination file,
        /// from the source to destination file, overwriting the destination file between the specified offsets.
        /// </summary>
        /// <param name="source">Source to copy from.</param>
        /// <param name="sourceOffset">
        /// Zero-based byte offset at which to begin reading from <paramref name="source"/>.
        /// </param>
        /// <param name="destinationFile">Destination file to copy to.</param>
        /// <param name="destinationOffset">
        /// Zero-based byte offset in <paramref name="destinationFile"/> at which to begin writing.
        /// </param>
        /// <param name="length">
        /// The number of bytes to be copied. If longer than the remaining content of source, 
        /// the remaining content will be copied. If the length is negative the 
        /// remaining content of source will be copied.
        /// </param>
        /// <returns>The number of bytes written into the destination file.</returns>
        /// <exception cref="ArgumentNullException">Either <paramref name="source"/> or <paramref name="destinationFile"/> is null.</exception>
        public long CopyFrom(Stream source, long sourceOffset, AbstractFileInfo destinationFile, long destinationOffset, long length) {
            if (source == null)
                throw new ArgumentNullException("source");
            if (destinationFile == null)
                throw new ArgumentNullException("destinationFile");
            if (destinationOffset < 0)
                throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");
            ExceptionUtils.ArgumentMustBeGreaterOrEqualToZeroOrEqualTo(sourceOffset, "sourceOffset", length, "length");

            return CopyFrom(source, sourceOffset, destinationFile.FileSystem, destinationFile, null, destinationOffset, length, _asyncOperation);
        }

        /// <summary>
        /// Copies the data from the source to destination file path, overwriting the destination file, if existing.
        /// The current file system is used for the destination.
        /// </summary>
        /// <param name="source">Source to copy from.</param>
        /// <param name="destFilePath">Destination file to copy to.</param>
        /// <returns>The number of bytes written into the destination file.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="source"/> is null.
        /// </exception>
        public long CopyFrom(Stream source, string destFilePath) {
            if (source == null)
                throw new ArgumentNullException("source");
            ValidatePath(destFilePath, "destFilePath");

            return CopyFrom(source, 0, this, null, destFilePath, 0, -1, _asyncOperation);
        }

        /// <summary>
        /// Copies the data, along with options of seeking within source stream and the destination file path,
        /// from the source to destination file, overwriting the destination file between the specified offsets.
        /// The current file system is used for the destination.
        /// </summary>
        /// <param name="source">Source to copy from.</param>
        /// <param name="sourceOffset">
        /// Zero-based byte offset at which to begin reading from <paramref name="source"/>.
        /// </param>
        /// <param name="destFilePath">Destination file to copy to.</param>
        /// <param name="destinationOffset">
        /// Zero-based byte offset in <paramref name="destFilePath"/> at which to begin writing.
        /// </param>
        /// <param name="length">
        /// The number of bytes to be copied. If longer than the remaining content of source, 
        /// the remaining content will be copied. If the length is negative the 
        /// remaining content of source will be copied.
        /// </param>
        /// <returns>The number of bytes written into the destination file.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="source"/> is null.
        /// </exception>
        public long CopyFrom(Stream source, long sourceOffset, string destFilePath, long destinationOffset,
            long length) {
            if (source == null)
                throw new ArgumentNullException("source");
            ValidatePath(destFilePath, "destFilePath");
            if (destinationOffset < 0)
                throw new ArgumentOutOfRangeException("destinationOffset", "Argument is out of range of valid values.");
            ExceptionUtils.ArgumentMustBeGreaterOrEqualToZeroOrEqualTo(sourceOffset, "sourceOffset", length, "length");

            return CopyFrom(source, sourceOffset, this, null, destFilePath, destinationOffset, length, _asyncOperation);
        }

        internal static long CopyFrom(Stream source, long sourceOffset, FileSystem destFileSystem,
            AbstractFileInfo destFile, string destFilePath, long destinationOffset, 
            long length, AsyncOperation asyncOperation) {
            ProgressFileItem item = FileSystemTransferStatistics.SetStatisticsFileReady(
                destFileSystem._asyncOperation, null, null, null, source, sourceOffset, destFileSystem, 
                destFile, destFilePath, null, destinationOffset, length);

            FileSystemProgressEventArgs e1 = new FileSystemProgressEventArgs(asyncOperation, 
                TransferState.StartCopyingFile, item);

            FileSystemProgressEventArgs.RaiseOnChanged(e1);

            if (e1.Skip)
                return -1;

            int changed = 0;
            if (e1.DestinationPathChanged)
                changed |= 4;
            if (changed > 0)
                RaiseOnChanged(changed, item);

            //start canceling registering
            CancelableOperation cancel = null;
            if(null==item._cancelableOperation) {
                cancel=new CancelableOperation(asyncOperation);
                destFileSystem.RegisterCancelable(cancel);

                item._cancelableOperation = cancel;
            }
            // end cancel
            //copy stream to file
            long count;
            try {
                if (source.CanSeek && sourceOffset > 0)
                    source.Seek(sourceOffset, SeekOrigin.Begin);

                count = destFileSystem.WriteFile(item, source, asyncOperation);
            }
            finally {
                if (cancel != null)
                    destFileSystem.DeRegisterCancelable(cancel);
            }

            // notify that file has been copied 
            e1 = new FileSystemProgressEventArgs(asyncOperation, TransferState.FileCopied, count, 0, item);
            FileSystemProgressEventArgs.RaiseOnChanged(e1);

            return count;
        }

        internal static long CopyFrom(Stream source, FileSystem destFileSystem, string destFilePath, AsyncOperation asyncOperation) {
            AbstractFileInfo destFile = destFileSystem.GetFileInfo(destFilePath, asyncOperation);
            long destinationOffset = (destFile == null ? 0 : destFile.Length);
            long sourceLength = -1;
            try {
                sourceLength = source.Length;
            }
            catch { }

            if (sourceLength != -1 && destFile != null) {
                if (destFile.Length > sourceLength)
                    return -1;
                if (destFile.Length == sourceLength)
                    return 0;
            }

            return FileSystem.CopyFrom(source, destinationOffset, destFileSystem, destFile, destFilePath,
                destinationOffset, -1, asyncOperation);
        }
         #endregion

        /// <summary>
        /// Copies the event handlers of this file system to the specified file system.
        /// </summary>
        /// <param name="target">The file system receiving the handlers.</param>
        internal virtual void CopyEventHandlersTo(FileSystem target) {
            target._onProgressDelegate = _onProgressDelegate;
            target._onTransferConfirmDelegate = _onTransferConfirmDelegate;
        }

        #region TransferConfirm

        /// <summary>
        /// Occurs when transfer confirmation is encountered.
        /// </summary>
#if !MICRO
        [Category("Async")]
        [Description("Occurs when transfer confirmation is encountered.")]
#endif
        public event TransferConfirmEventHandler TransferConfirm {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this._onTransferConfirmDelegate += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this._onTransferConfirmDelegate -= value;
            }
        }

        /// <summary>
        /// Raises the <see cref="TransferConfirm"/> event.
        /// </summary>
        /// <param name="sender">Caller.</param>
        /// <param name="e">Provides data for the <see cref="TransferConfirm"/> event.</param>
        protected internal virtual void OnTransferConfirm(object sender, TransferConfirmEventArgs e) {
            TransferConfirmEventHandler handler = this._onTransferConfirmDelegate;
            if (handler != null) {
                if (e.AsyncOp == null) {
                    handler(sender, e);
                } else {
                    handler(sender, e);
                }
            }
        }

        #endregion

        #region Canceling support

        /// <summary>
        /// Cancels all running operations.
        /// </summary>
        /// <returns><see langword="true"/> if anything was scheduled to cancel.</returns>
        public virtual bool Cancel() {
            bool cancelled = false;
            if (_activityState == ActivityState.Busy) {
                _activityState = ActivityState.Cancelling;
                cancelled = true;
            }
            return cancelled | Cancel(null);
        }

        /// <summary>
        /// Cancels the operations started with the specified user state.
        /// </summary>
        /// <param name="userState">The user state of the operations to cancel, or null for all.</param>
        /// <returns><see langword="true"/> if an operation was scheduled to cancel.</returns>
        public virtual bool Cancel(object userState) {
            bool found = false;
            lock (_cancelables) {
                for (int i = 0; i < _cancelables.Count; i++) {
                    CancelableOperation operation = _cancelables[i];
                    if (userState == null || operation.UserState == userState) {
                        XTrace.WriteLine(this, TraceEventType.Verbose, "Info", "Operation scheduled to cancel.");
                        operation.State = CancelState.Requested;
                        found = true;
                    }
                }
            }
            if (!found) {
                XTrace.WriteLine(this, TraceEventType.Verbose, "Info", "Not aborting, state not found.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Indicates whether any operation is being cancelled.
        /// </summary>
        public bool IsCancelling() {
            return IsCancellingOperation(null);
        }

        internal bool IsCancellingOperation(AsyncOperation asyncOperation) {
            return IsCancelling(asyncOperation == null ? null : asyncOperation.UserSuppliedState);
        }

        /// <summary>
        /// Indicates whether the operation started with the specified user state is being cancelled.
        /// </summary>
        /// <param name="userState">The user state of the operation, or null for any.</param>
        public virtual bool IsCancelling(object userState) {
            if (_activityState == ActivityState.Cancelling)
                return true;

            lock (_cancelables) {
                for (int i = 0; i < _cancelables.Count; i++) {
                    CancelableOperation operation = _cancelables[i];
                    if (userState == null || operation.UserState == userState)
                        return operation.State != CancelState.None;
                }
            }
            return false;
        }

        internal bool IsCancelRequested() {
            return _activityState == ActivityState.Cancelling;
        }

        internal void ResetState() {
            _activityState = _activeOperationCount > 0 ? ActivityState.Busy : ActivityState.Idle;
        }

        internal CancelableOperation RegisterCancelable(AsyncOperation asyncOperation) {
            CancelableOperation operation = new CancelableOperation(asyncOperation);
            RegisterCancelable(operation);
            return operation;
        }

        internal void RegisterCancelable(CancelableOperation operation) {
            lock (_cancelables) {
                _cancelables.Add(operation);
            }
        }

        internal void DeRegisterCancelable(CancelableOperation operation) {
            lock (_cancelables) {
                _cancelables.Remove(operation);
            }
        }

        #endregion

        /// <summary>
        /// Gets the unique identifier of this file system.
        /// </summary>
        public int UniqueId {
            get { return _uniqueId; }
        }

        /// <summary>
        /// Gets the identifier of the thread associated with this file system.
        /// </summary>
        public virtual int ThreadId {
            get { return _threadId; }
            internal set { _threadId = value; }
        }

        /// <summary>
        /// Gets or sets the characters that are not allowed in file names.
        /// </summary>
        /// <exception cref="ArgumentNullException">The value is null.</exception>
        public virtual char[] InvalidFileNameChars {
            get { return _invalidFileNameChars; }
            set {
                if (value == null)
                    throw new ArgumentNullException("value");
                _invalidFileNameChars = value;
            }
        }

        /// <summary>
        /// Gets the current working directory.
        /// </summary>
        public virtual string GetCurrentDirectory() {
            return GetCurrentDirectory(_asyncOperation);
        }

        /// <summary>
        /// Sets the current working directory.
        /// </summary>
        /// <param name="path">A relative or absolute path to the current working directory.</param>
        public virtual void SetCurrentDirectory(string path) {
            ValidatePath(path, "path");
            SetCurrentDirectory(path, _asyncOperation);
        }

        #region CreateFileInfo

        /// <summary>
        /// Creates the specified file info.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public AbstractFileInfo CreateFileInfo(string path) {
            return this.CreateFileInfo(path, _asyncOperation);
        }

        #endregion

        AsyncOperation IAsyncOperationProvider.AsyncOperation { get { return _asyncOperation; } set { _asyncOperation = value; } }

        #region Async method dispatch

        internal static object OnAsyncCompletedMethod(object caller, AsyncOperation asyncOp, 
                int token, params object[] inputs) {

            FileSystem thiz = (FileSystem)caller;

            switch ((MethodTokens)token) {
                case MethodTokens.Noop:
                    return null;
                case MethodTokens.CreateDirectory:
                    thiz.CreateDirectory((string)inputs[0], null, asyncOp);
                    return null;
                case MethodTokens.Copy:
                    thiz.Copy((string)inputs[0], (string)inputs[1], null, asyncOp);
                    return null;
                case MethodTokens.SetLastWriteTime:
                    thiz.SetLastWriteTime((string)inputs[0], (DateTime)inputs[1], asyncOp);
                    return null;
                case MethodTokens.GetLastWriteTime:
                    return thiz.GetLastWriteTime((string)inputs[0], asyncOp);
                case MethodTokens.SetCurrentDirectory:
                    thiz.SetCurrentDirectory((string)inputs[0], asyncOp);
                    return null;
                case MethodTokens.GetCurrentDirectory:
                    return thiz.GetCurrentDirectory(asyncOp);
                case MethodTokens.DeleteFile:
                    thiz.DeleteFile((string)inputs[0], null, asyncOp);
                    return null;
                case MethodTokens.DeleteSingleDirectory:
                    thiz.DeleteDirectory((string)inputs[0], (ProgressFileItem)null, asyncOp);
                    return null;
                case MethodTokens.DeleteDirectory:                    
                    return thiz.DeleteDirectory((string)inputs[0], (bool)inputs[1], (RecursionMode)inputs[2],
                        (bool)inputs[3], (SearchCondition)inputs[4], SymlinksResolveAction.Skip,
                        0 /* operation id*/, false /* processSymlinksSeparately*/, asyncOp);                    
                case MethodTokens.DeleteMultipleFiles:
                    return thiz.DeleteMultipleFiles((string)inputs[0],
                        (System.Collections.IEnumerable)inputs[1], (bool)inputs[2],
                        (MultiFileOperationOptions)inputs[3], 0 /* operation id*/,
                        false /* processSymlinksSeparately*/, asyncOp);
                case MethodTokens.DirectoryExists:
                    return thiz.DirectoryExists((string)inputs[0], asyncOp);
                case MethodTokens.FileExists:
                    return thiz.FileExists((string)inputs[0], asyncOp);
                case MethodTokens.FileExistsWithCondition:
                    return thiz.FileExists((string)inputs[0], (SearchCondition)inputs[1], asyncOp);
                case MethodTokens.GetFileLength:
                    return thiz.GetFileLength((string)inputs[0], asyncOp);
                case MethodTokens.GetFileInfo:
                    return thiz.GetFileInfo((string)inputs[0], asyncOp);
                case MethodTokens.ListDirectory:                    
                    return thiz.ListDirectory((string)inputs[0], (SearchCondition)inputs[1],
                        (bool)inputs[2], asyncOp);                    
                case MethodTokens.FindFile:
                    return thiz.FindFile((string)inputs[0], (SearchCondition)inputs[1], asyncOp);
                case MethodTokens.EnumerateDirectory:                    
                    return thiz.EnumerateDirectory((string)inputs[0], (RecursionMode)inputs[1],
                        (bool)inputs[2], (bool)inputs[3], (SearchCondition)inputs[4],
                        (FileFoundDelegate)inputs[5], asyncOp);                
                case MethodTokens.FindMultipleFiles:
                   return thiz.FindMultipleFiles((string)inputs[0],
                        (bool)inputs[1], (SearchCondition)inputs[2], asyncOp);
                case MethodTokens.GetChecksum:                    
                    return thiz.GetChecksum((FileChecksumType)inputs[0], (string)inputs[1],
                        (long)inputs[2], (long)inputs[3], asyncOp);                    
                case MethodTokens.Transfer:
                    return FileSystem.Transfer((FileSystem)inputs[0], (string)inputs[1],
                        (System.Collections.IEnumerable)inputs[2], (FileSystem)inputs[3],
                        (string)inputs[4], (TransferOptions)inputs[5],
                        0 /* operation id*/, false /* processSymlinksSeparately*/, asyncOp);
                case MethodTokens.CopyFrom:
                    return FileSystem.CopyFrom((System.IO.Stream)inputs[0], (long)inputs[1],
                        (FileSystem)inputs[2], (AbstractFileInfo)inputs[3],
                        (string)inputs[4], (long)inputs[5], (long)inputs[6], asyncOp);                 
                case MethodTokens.CopyItem:
                    return FileSystem.CopyItem((ProgressFileItem)inputs[0], asyncOp);
                case MethodTokens.Sync:
                    FileSystem.Sync((FileSystem)inputs[0], (FileSystem)inputs[1], (string)inputs[2],
                        (string)inputs[3], (bool)inputs[4], (SyncOptions)inputs[5], asyncOp);
                    return null;
                default:
                    throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", token,
                        "FileSystem"));
            }
        }

        #endregion

		#region Async CreateDirectoryAsync
		/// <summary>
		/// Raised when the CreateDirectoryAsync operation completes.
		/// </summary>
#if !MICRO
        [Category("Async")]
        [Description("Raised when the CreateDirectoryAsync operation completes.")]
#endif
        public event AsyncCompletedEventHandler CreateDirectoryCompleted;

		/// <summary>
		/// Raises the <see cref="CreateDirectoryCompleted"/> event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnCreateDirectoryCompleted(object sender, AsyncCompletedEventArgs e) {
			AsyncCompletedEventHandler eh = 
				this.CreateDirectoryCompleted;
			if (null != eh) {
                eh(sender, e);
			}
		}

		/// <summary>
		/// Starts an async operation that creates a directory.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path to the new directory. The path can be relative to the current directory.</blockquote>
		/// </param>
		/// <param name="callback"><c>AsyncCompletedEventHandler</c> callback target.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <c>AsyncCompletedEventArgs</c> parameter.</param>
		public ExtendedAsyncResult CreateDirectoryAsync(string path,
			AsyncCompletedEventHandler callback, object userState) {
            ValidatePath(path, "path");
            return AsyncHelper.StartAsync(this, callback, userState, new AsyncMethodDelegate(OnAsyncCompletedMethod),
                (int)MethodTokens.CreateDirectory, new object[] { path });
		}
		
		/// <summary>
		/// Starts an async operation that creates a directory.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path to the new directory. The path can be relative to the current directory.</blockquote>
		/// </param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <c>AsyncCompletedEventArgs</c> parameter.</param>
		public ExtendedAsyncResult CreateDirectoryAsync(string path, object userState) {
			return CreateDirectoryAsync(path, new AsyncCompletedEventHandler(OnCreateDirectoryCompleted), userState);
		}
		
		/// <summary>
		/// Starts an async operation that creates a directory.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path to the new directory. The path can be relative to the current directory.</blockquote>
		/// </param>
		public ExtendedAsyncResult CreateDirectoryAsync(string path) {
			return CreateDirectoryAsync(path, 
				new AsyncCompletedEventHandler(OnCreateDirectoryCompleted), null);
		}
		#endregion

		#region Async SetCurrentDirectoryAsync
		/// <summary>
		/// Raised when the SetCurrentDirectoryAsync operation completes.
		/// </summary>
#if !MICRO
        [Category("Async")]
        [Description("Raised when the SetCurrentDirectoryAsync operation completes.")]
#endif
        public event AsyncCompletedEventHandler SetCurrentDirectoryCompleted;

		/// <summary>
		/// Raises the <see cref="SetCurrentDirectoryCompleted"/> event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnSetCurrentDirectoryCompleted(object sender, AsyncCompletedEventArgs e) {
			AsyncCompletedEventHandler eh = 
				this.SetCurrentDirectoryCompleted;
			if (null != eh) {
                eh(sender, e);
			}
		}

		/// <summary>
		/// Starts an async operation that sets the current working directory.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> A relative or absolute path to the current working directory.</blockquote>
		/// </param>
		/// <param name="callback"><c>AsyncCompletedEventHandler</c> callback target.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <c>AsyncCompletedEventArgs</c> parameter.</param>
		public ExtendedAsyncResult SetCurrentDirectoryAsync(string path,
			AsyncCompletedEventHandler callback, object userState) {
            ValidateCurrentDirectoryPath(path, "path");
            return AsyncHelper.StartAsync(this, callback, userState, new AsyncMethodDelegate(OnAsyncCompletedMethod),
                (int)MethodTokens.SetCurrentDirectory, new object[] { path });
		}
		
		/// <summary>
		/// Starts an async operation that sets the current working directory.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> A relative or absolute path to the current working directory.</blockquote>
		/// </param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <c>AsyncCompletedEventArgs</c> parameter.</param>
		public ExtendedAsyncResult SetCurrentDirectoryAsync(string path, object userState) {
			return SetCurrentDirectoryAsync(path, new AsyncCompletedEventHandler(OnSetCurrentDirectoryCompleted), userState);
		}
		
		/// <summary>
		/// Starts an async operation that sets the current working directory.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> A relative or absolute path to the current working directory.</blockquote>
		/// </param>
		public ExtendedAsyncResult SetCurrentDirectoryAsync(string path) {
			return SetCurrentDirectoryAsync(path, 
				new AsyncCompletedEventHandler(OnSetCurrentDirectoryCompleted), null);
		}
		#endregion

		#region Async GetCurrentDirectoryAsync
		/// <summary>
		/// Raised when the GetCurrentDirectoryAsync operation completes.
		/// </summary>
#if !MICRO
        [Category("Async")]
        [Description("Raised when the GetCurrentDirectoryAsync operation completes.")]
#endif
        public event ExtendedAsyncCompletedEventHandler<string> GetCurrentDirectoryCompleted;

		/// <summary>
		/// Raises the <see cref="GetCurrentDirectoryCompleted"/> event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnGetCurrentDirectoryCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e) {
			ExtendedAsyncCompletedEventHandler<string> eh = 
				this.GetCurrentDirectoryCompleted;
			if (null != eh) {
                eh(sender, e);
			}
		}

		/// <summary>
		/// Starts an async operation that gets the current working directory.
		/// </summary>
		/// <param name="callback"><c>GetCurrentDirectoryCompleted</c> callback target.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<string> GetCurrentDirectoryAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState) {
			return AsyncHelper.StartAsync<string>(this, callback, userState, new AsyncMethodDelegate(OnAsyncCompletedMethod),
				(int)MethodTokens.GetCurrentDirectory, new object[0]);
		}
		
		/// <summary>
		/// Starts an async operation that gets the current working directory.
		/// </summary>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<string> GetCurrentDirectoryAsync(object userState) {
			return GetCurrentDirectoryAsync(new ExtendedAsyncCompletedEventHandler<string>(OnGetCurrentDirectoryCompleted), userState);
		}
		
		/// <summary>
		/// Starts an async operation that gets the current working directory.
		/// </summary>
		public ExtendedAsyncResult<string> GetCurrentDirectoryAsync() {
			return GetCurrentDirectoryAsync(
				new ExtendedAsyncCompletedEventHandler<string>(OnGetCurrentDirectoryCompleted), null);
		}
		#endregion

		#region Async DeleteFileAsync
		/// <summary>
		/// Raised when the DeleteFileAsync operation completes.
		/// </summary>
#if !MICRO
        [Category("Async")]
        [Description("Raised when the DeleteFileAsync operation completes.")]
#endif
        public event AsyncCompletedEventHandler DeleteFileCompleted;

		/// <summary>
		/// Raises the <see cref="DeleteFileCompleted"/> event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnDeleteFileCompleted(object sender, AsyncCompletedEventArgs e) {
			AsyncCompletedEventHandler eh = 
				this.DeleteFileCompleted;
			if (null != eh) {
                eh(sender, e);
			}
		}

		/// <summary>
		/// Starts an async operation that deletes a file.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path of the file to be deleted.</blockquote>
		/// </param>
		/// <param name="callback"><c>AsyncCompletedEventHandler</c> callback target.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <c>AsyncCompletedEventArgs</c> parameter.</param>
		public ExtendedAsyncResult DeleteFileAsync(string path,
			AsyncCompletedEventHandler callback, object userState) {
                        ValidatePath(path, "path");
			return AsyncHelper.StartAsync(this, callback, userState, new AsyncMethodDelegate(OnAsyncCompletedMethod),
				(int)MethodTokens.DeleteFile, new object[] { path });
		}
		
		/// <summary>
		/// Starts an async operation that deletes a file.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path of the file to be deleted.</blockquote>
		/// </param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <c>AsyncCompletedEventArgs</c> parameter.</param>
		public ExtendedAsyncResult DeleteFileAsync(string path, object userState) {
			return DeleteFileAsync(path, new AsyncCompletedEventHandler(OnDeleteFileCompleted), userState);
		}
		
		/// <summary>
		/// Starts an async operation that deletes a file.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path of the file to be deleted.</blockquote>
		/// </param>
		public ExtendedAsyncResult DeleteFileAsync(string path) {
			return DeleteFileAsync(path, 
				new AsyncCompletedEventHandler(OnDeleteFileCompleted), null);
		}

		/// <summary>
		/// Starts an async operation that deletes the specified file.
		/// </summary>
		/// <param name="fileInfo">The file to be deleted.</param>
		/// <param name="callback"><c>AsyncCompletedEventHandler</c> callback target.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <c>AsyncCompletedEventArgs</c> parameter.</param>
		/// <exception cref="ArgumentNullException"><paramref name="fileInfo"/> is a null reference (Nothing).</exception>
		public ExtendedAsyncResult DeleteFileAsync(AbstractFileInfo fileInfo, AsyncCompletedEventHandler callback, object userState) {
			if(fileInfo == null)
				throw new ArgumentNullException("fileInfo");
			return DeleteFileAsync(fileInfo.FullName, callback, userState);
		}

		/// <summary>
		/// Starts an async operation that deletes the specified file.
		/// </summary>
		/// <param name="fileInfo">The file to be deleted.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <c>AsyncCompletedEventArgs</c> parameter.</param>
		/// <exception cref="ArgumentNullException"><paramref name="fileInfo"/> is a null reference (Nothing).</exception>
		public ExtendedAsyncResult DeleteFileAsync(AbstractFileInfo fileInfo, object userState) {
			return DeleteFileAsync(fileInfo, new AsyncCompletedEventHandler(OnDeleteFileCompleted), userState);
		}

		/// <summary>
		/// Starts an async operation that deletes the specified file.
		/// </summary>
		/// <param name="fileInfo">The file to be deleted.</param>
		/// <exception cref="ArgumentNullException"><paramref name="fileInfo"/> is a null reference (Nothing).</exception>
		public ExtendedAsyncResult DeleteFileAsync(AbstractFileInfo fileInfo) {
			return DeleteFileAsync(fileInfo, new AsyncCompletedEventHandler(OnDeleteFileCompleted), null);
		}
		#endregion

		#region Async DirectoryExistsAsync
		/// <summary>
		/// Raised when the DirectoryExistsAsync operation completes.
		/// </summary>
#if !MICRO
        [Category("Async")]
        [Description("Raised when the DirectoryExistsAsync operation completes.")]
#endif
        public event ExtendedAsyncCompletedEventHandler<bool> DirectoryExistsCompleted;

		/// <summary>
		/// Raises the <see cref="DirectoryExistsCompleted"/> event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnDirectoryExistsCompleted(object sender, ExtendedAsyncCompletedEventArgs<bool> e) {
			ExtendedAsyncCompletedEventHandler<bool> eh = 
				this.DirectoryExistsCompleted;
			if (null != eh) {
                eh(sender, e);
			}
		}

		/// <summary>
		/// Starts an async operation that checks whether a directory exists.
		/// </summary>
		/// <param name="directoryPath"><em> Parameter</em> <c>directoryPath</c>.
		/// <blockquote> The path of the directory to check the existence for.</blockquote>
		/// </param>
		/// <param name="callback"><c>DirectoryExistsCompleted</c> callback target.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<bool> DirectoryExistsAsync(string directoryPath,
			ExtendedAsyncCompletedEventHandler<bool> callback, object userState) {
                        ValidatePath(directoryPath, "directoryPath");
			return AsyncHelper.StartAsync<bool>(this, callback, userState, new AsyncMethodDelegate(OnAsyncCompletedMethod),
				(int)MethodTokens.DirectoryExists, new object[] { directoryPath });
		}
		
		/// <summary>
		/// Starts an async operation that checks whether a directory exists.
		/// </summary>
		/// <param name="directoryPath"><em> Parameter</em> <c>directoryPath</c>.
		/// <blockquote> The path of the directory to check the existence for.</blockquote>
		/// </param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<bool> DirectoryExistsAsync(string directoryPath, object userState) {
			return DirectoryExistsAsync(directoryPath, new ExtendedAsyncCompletedEventHandler<bool>(OnDirectoryExistsCompleted), userState);
		}
		
		/// <summary>
		/// Starts an async operation that checks whether a directory exists.
		/// </summary>
		/// <param name="directoryPath"><em> Parameter</em> <c>directoryPath</c>.
		/// <blockquote> The path of the directory to check the existence for.</blockquote>
		/// </param>
		public ExtendedAsyncResult<bool> DirectoryExistsAsync(string directoryPath) {
			return DirectoryExistsAsync(directoryPath, 
				new ExtendedAsyncCompletedEventHandler<bool>(OnDirectoryExistsCompleted), null);
		}
		#endregion

		#region Async FileExistsAsync
		/// <summary>
		/// Raised when the FileExistsAsync operation completes.
		/// </summary>
#if !MICRO
        [Category("Async")]
        [Description("Raised when the FileExistsAsync operation completes.")]
#endif
        public event ExtendedAsyncCompletedEventHandler<bool> FileExistsCompleted;

		/// <summary>
		/// Raises the <see cref="FileExistsCompleted"/> event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnFileExistsCompleted(object sender, ExtendedAsyncCompletedEventArgs<bool> e) {
			ExtendedAsyncCompletedEventHandler<bool> eh = 
				this.FileExistsCompleted;
			if (null != eh) {
                eh(sender, e);
			}
		}

		/// <summary>
		/// Starts an async operation that checks whether a file exists.
		/// </summary>
		/// <param name="filePath"><em> Parameter</em> <c>filePath</c>.
		/// <blockquote> The path of the file to check existence for.</blockquote>
		/// </param>
		/// <param name="callback"><c>FileExistsCompleted</c> callback target.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<bool> FileExistsAsync(string filePath,
			ExtendedAsyncCompletedEventHandler<bool> callback, object userState) {
			ValidatePath(filePath, "filePath");
			return AsyncHelper.StartAsync<bool>(this, callback, userState, new AsyncMethodDelegate(OnAsyncCompletedMethod),
				(int)MethodTokens.FileExists, new object[] { filePath });
		}
		
		/// <summary>
		/// Starts an async operation that checks whether a file exists.
		/// </summary>
		/// <param name="filePath"><em> Parameter</em> <c>filePath</c>.
		/// <blockquote> The path of the file to check existence for.</blockquote>
		/// </param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<bool> FileExistsAsync(string filePath, object userState) {
			return FileExistsAsync(filePath, new ExtendedAsyncCompletedEventHandler<bool>(OnFileExistsCompleted), userState);
		}
		
		/// <summary>
		/// Starts an async operation that checks whether a file exists.
		/// </summary>
		/// <param name="filePath"><em> Parameter</em> <c>filePath</c>.
		/// <blockquote> The path of the file to check existence for.</blockquote>
		/// </param>
		public ExtendedAsyncResult<bool> FileExistsAsync(string filePath) {
			return FileExistsAsync(filePath, 
				new ExtendedAsyncCompletedEventHandler<bool>(OnFileExistsCompleted), null);
		}

		/// <summary>
		/// Starts an async operation that checks whether a file matching the search condition exists.
		/// </summary>
		/// <param name="directoryPath"><em> Parameter</em> <c>directoryPath</c>.</param>
		/// <param name="searchCondition"><em> Parameter</em> <c>searchCondition</c>.</param>
		/// <param name="callback"><em> Parameter</em> <c>callback</c>.</param>
		/// <param name="userState"><em> Parameter</em> <c>userState</c>.</param>
		public ExtendedAsyncResult<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition,
			ExtendedAsyncCompletedEventHandler<bool> callback, object userState) {
			
			ValidatePath(directoryPath, "directoryPath");
			return AsyncHelper.StartAsync<bool>(this, callback, userState, new AsyncMethodDelegate(OnAsyncCompletedMethod),
				(int)MethodTokens.FileExistsWithCondition, new object[] { directoryPath, searchCondition });
		}
		
		/// <summary>
		/// Starts an async operation that checks whether a file matching the search condition exists.
		/// </summary>
		/// <param name="directoryPath"><em> Parameter</em> <c>directoryPath</c>.</param>
		/// <param name="searchCondition"><em> Parameter</em> <c>searchCondition</c>.</param>
		/// <param name="userState"><em> Parameter</em> <c>userState</c>.</param>
		public ExtendedAsyncResult<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition, object userState) {
			return FileExistsAsync(directoryPath, searchCondition, 
				new ExtendedAsyncCompletedEventHandler<bool>(OnFileExistsCompleted), userState);
		}
		
		/// <summary>
		/// Starts an async operation that checks whether a file matching the search condition exists.
		/// </summary>
		/// <param name="directoryPath"><em> Parameter</em> <c>directoryPath</c>.</param>
		/// <param name="searchCondition"><em> Parameter</em> <c>searchCondition</c>.</param>
		public ExtendedAsyncResult<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition) {
			return FileExistsAsync(directoryPath, searchCondition, 
				new ExtendedAsyncCompletedEventHandler<bool>(OnFileExistsCompleted), null);
		}
		#endregion

		#region Async GetLastWriteTimeAsync
		/// <summary>
		/// Raised when the GetLastWriteTimeAsync operation completes.
		/// </summary>
#if !MICRO
        [Category("Async")]
        [Description("Raised when the GetLastWriteTimeAsync operation completes.")]
#endif
        public event ExtendedAsyncCompletedEventHandler<DateTime> GetLastWriteTimeCompleted;

		/// <summary>
		/// Raises the <see cref="GetLastWriteTimeCompleted"/> event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnGetLastWriteTimeCompleted(object sender, ExtendedAsyncCompletedEventArgs<DateTime> e) {
			ExtendedAsyncCompletedEventHandler<DateTime> eh = 
				this.GetLastWriteTimeCompleted;
			if (null != eh) {
                eh(sender, e);
			}
		}

		/// <summary>
		/// Starts an async operation that gets the last modification time.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path of the directory to get the last modification time for.</blockquote>
		/// </param>
		/// <param name="callback"><c>GetLastWriteTimeCompleted</c> callback target.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<DateTime> GetLastWriteTimeAsync(string path,
			ExtendedAsyncCompletedEventHandler<DateTime> callback, object userState) {
			ValidatePath(path, "path");
			return AsyncHelper.StartAsync<DateTime>(this, callback, userState, new AsyncMethodDelegate(OnAsyncCompletedMethod),
				(int)MethodTokens.GetLastWriteTime, new object[] { path });
		}
		
		/// <summary>
		/// Starts an async operation that gets the last modification time.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path of the directory to get the last modification time for.</blockquote>
		/// </param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<DateTime> GetLastWriteTimeAsync(string path, object userState) {
			return GetLastWriteTimeAsync(path, new ExtendedAsyncCompletedEventHandler<DateTime>(OnGetLastWriteTimeCompleted), userState);
		}
		
		/// <summary>
		/// Starts an async operation that gets the last modification time.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path of the directory to get the last modification time for.</blockquote>
		/// </param>
		public ExtendedAsyncResult<DateTime> GetLastWriteTimeAsync(string path) {
			return GetLastWriteTimeAsync(path, 
				new ExtendedAsyncCompletedEventHandler<DateTime>(OnGetLastWriteTimeCompleted), null);
		}
		#endregion

		#region Async GetFileLengthAsync
		/// <summary>
		/// Raised when the GetFileLengthAsync operation completes.
		/// </summary>
#if !MICRO
        [Category("Async")]
        [Description("Raised when the GetFileLengthAsync operation completes.")]
#endif
        public event ExtendedAsyncCompletedEventHandler<long> GetFileLengthCompleted;

		/// <summary>
		/// Raises the <see cref="GetFileLengthCompleted"/> event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnGetFileLengthCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e) {
			ExtendedAsyncCompletedEventHandler<long> eh = 
				this.GetFileLengthCompleted;
			if (null != eh) {
                eh(sender, e);
			}
		}

		/// <summary>
		/// Starts an async operation that gets the length of a file.
		/// </summary>
		/// <param name="filePath"><em> Parameter</em> <c>filePath</c>.
		/// <blockquote> The path of the file to get the length for.</blockquote>
		/// </param>
		/// <param name="callback"><c>GetFileLengthCompleted</c> callback target.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<long> GetFileLengthAsync(string filePath,
			ExtendedAsyncCompletedEventHandler<long> callback, object userState) {
			ValidatePath(filePath, "filePath");
			return AsyncHelper.StartAsync<long>(this, callback, userState, new AsyncMethodDelegate(OnAsyncCompletedMethod),
				(int)MethodTokens.GetFileLength, new object[] { filePath });
		}
		
		/// <summary>
		/// Starts an async operation that gets the length of a file.
		/// </summary>
		/// <param name="filePath"><em> Parameter</em> <c>filePath</c>.
		/// <blockquote> The path of the file to get the length for.</blockquote>
		/// </param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<long> GetFileLengthAsync(string filePath, object userState) {
			return GetFileLengthAsync(filePath, new ExtendedAsyncCompletedEventHandler<long>(OnGetFileLengthCompleted), userState);
		}
		
		/// <summary>
		/// Starts an async operation that gets the length of a file.
		/// </summary>
		/// <param name="filePath"><em> Parameter</em> <c>filePath</c>.
		/// <blockquote> The path of the file to get the length for.</blockquote>
		/// </param>
		public ExtendedAsyncResult<long> GetFileLengthAsync(string filePath) {
			return GetFileLengthAsync(filePath, 
				new ExtendedAsyncCompletedEventHandler<long>(OnGetFileLengthCompleted), null);
		}
		#endregion

		#region Async GetFileInfoAsync
		/// <summary>
		/// Raised when the GetFileInfoAsync operation completes.
		/// </summary>
#if !MICRO
        [Category("Async")]
        [Description("Raised when the GetFileInfoAsync operation completes.")]
#endif
        public event ExtendedAsyncCompletedEventHandler<AbstractFileInfo> GetFileInfoCompleted;

		/// <summary>
		/// Raises the <see cref="GetFileInfoCompleted"/> event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnGetFileInfoCompleted(object sender, ExtendedAsyncCompletedEventArgs<AbstractFileInfo> e) {
			ExtendedAsyncCompletedEventHandler<AbstractFileInfo> eh = 
				this.GetFileInfoCompleted;
			if (null != eh) {
                eh(sender, e);
			}
		}

		/// <summary>
		/// Starts an async operation that gets information about a file.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path of the file to get info for.</blockquote>
		/// </param>
		/// <param name="callback"><c>GetFileInfoCompleted</c> callback target.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<AbstractFileInfo> GetFileInfoAsync(string path,
			ExtendedAsyncCompletedEventHandler<AbstractFileInfo> callback, object userState) {
			ValidatePath(path, "path");
			return AsyncHelper.StartAsync<AbstractFileInfo>(this, callback, userState, new AsyncMethodDelegate(OnAsyncCompletedMethod),
				(int)MethodTokens.GetFileInfo, new object[] { path });
		}
		
		/// <summary>
		/// Starts an async operation that gets information about a file.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path of the file to get info for.</blockquote>
		/// </param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<AbstractFileInfo> GetFileInfoAsync(string path, object userState) {
			return GetFileInfoAsync(path, new ExtendedAsyncCompletedEventHandler<AbstractFileInfo>(OnGetFileInfoCompleted), userState);
		}
		
		/// <summary>
		/// Starts an async operation that gets information about a file.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path of the file to get info for.</blockquote>
		/// </param>
		public ExtendedAsyncResult<AbstractFileInfo> GetFileInfoAsync(string path) {
			return GetFileInfoAsync(path, 
				new ExtendedAsyncCompletedEventHandler<AbstractFileInfo>(OnGetFileInfoCompleted), null);
		}
		#endregion

		#region Async ListDirectoryAsync
		/// <summary>
		/// Raised when the ListDirectoryAsync operation completes.
		/// </summary>
#if !MICRO
        [Category("Async")]
        [Description("Raised when the ListDirectoryAsync operation completes.")]
#endif
        public event ExtendedAsyncCompletedEventHandler<FileInfoCollection> ListDirectoryCompleted;

		/// <summary>
		/// Raises the <see cref="ListDirectoryCompleted"/> event.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void OnListDirectoryCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileInfoCollection> e) {
			ExtendedAsyncCompletedEventHandler<FileInfoCollection> eh = 
				this.ListDirectoryCompleted;
			if (null != eh) {
                eh(sender, e);
			}
		}

		/// <summary>
		/// Starts an async operation that lists the content of a directory.
		/// </summary>
		/// <param name="path"><em> Parameter</em> <c>path</c>.
		/// <blockquote> The path, including the search pattern, to search for.</blockquote>
		/// </param>
		/// <param name="searchCondition"><em> Parameter</em> <c>searchCondition</c>.
		/// <blockquote> Search condition required. This value impacts the search performance.</blockquote>
		/// </param>
		/// <param name="alwaysIncludeDirectories"><em> Parameter</em> <c>alwaysIncludeDirectories</c>.
		/// <blockquote> This value impacts the search performance. <see langword="true"/> includes directories 
		/// whether <paramref name="searchCondition"/> requires them to or not.</blockquote>
		/// </param>
		/// <param name="callback"><c>ListDirectoryCompleted</c> callback target.</param>
		/// <param name="userState"><em>userState</em> to be passed to the callback method through the 
		/// <see cref="ExtendedAsyncCompletedEventArgs&lt;TResult&gt;"/> parameter.</param>
		public ExtendedAsyncResult<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition,
			bool alwaysIncludeDirectories, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState) {
			return AsyncHelper.StartAsync<FileInfoCollection>(this, callback, userState, new AsyncMethodDelegate(OnAsyncCompletedMethod),
				(int)MethodTokens.ListDirectory, new object[] { path, searchCondition, alwaysIncludeDirectories });
		}
		#endregion
    }
}
