using System.Threading.Tasks;
namespace ComponentPro.IO {
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Collections.Generic;
	using System.Security;
	using System.Threading;
	using System.IO;
	using System.Resources;
	using System.Text;

	using ComponentPro.Diagnostics;

	public abstract partial class FileSystem : Component, IAsyncOperationOwner, IFileSystem, ITraceSource {
		/// <summary>
		/// Returns an asynchronous result of the execution of the ListDirectory method.
		/// </summary>
		/// <param name="searchCondition">A <see cref="T:ComponentPro.IO.SearchCondition"/> object that limits the type of items returned by this method.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:ListDirectoryCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition, Object userState) {
			return ListDirectoryAsync(searchCondition, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnListDirectoryCompleted), userState);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the ListDirectory method.
		/// </summary>
		/// <param name="searchCondition">A <see cref="T:ComponentPro.IO.SearchCondition"/> object that limits the type of items returned by this method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition) {
			return ListDirectoryAsync(searchCondition, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnListDirectoryCompleted), null);
		}

		//~ Event for Name Asynchronous Method: ListName
		/// <devdoc>
		/// <para>Occurs when an asynchronous ListName operation completes.</para>
		/// </devdoc>
		[Description("Occurs when an asynchronous ListNameAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string[]> ListNameCompleted {
			// Synchronized locks this instance, so adding and removing handlers cannot lose a
			// delegate when several threads subscribe at once.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { listNameCompletedHandler = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Combine(listNameCompletedHandler, value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { listNameCompletedHandler = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Remove(listNameCompletedHandler, value); }
		}

		/// <devdoc>
		/// <para>Handles the delegate invoked when the ListName operation completes.</para>
		/// </devdoc>
		protected virtual void OnListNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string[]> e) {
			// The handler is copied first, so an unsubscribe on another thread between the check
			// and the call cannot leave a null delegate.
			ExtendedAsyncCompletedEventHandler<string[]> handler = listNameCompletedHandler;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the ListName method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the directory to list its contents.</param>
		/// <param name="searchCondition">A <see cref="T:ComponentPro.IO.SearchCondition"/> object that limits the type of items returned by this method.</param>
		/// <param name="callback">The method to be invoked when the current operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:ListNameCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<string[]> ListNameAsync(String path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState) {
			return AsyncHelper.RunAsync<string[]>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall),
				17,
				new object[] { path, searchCondition });
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the ListName method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the directory to list its contents.</param>
		/// <param name="searchCondition">A <see cref="T:ComponentPro.IO.SearchCondition"/> object that limits the type of items returned by this method.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:ListNameCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<string[]> ListNameAsync(String path, SearchCondition searchCondition, Object userState) {
			return ListNameAsync(path, searchCondition, new ExtendedAsyncCompletedEventHandler<string[]>(OnListNameCompleted), userState);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the ListName method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the directory to list its contents.</param>
		/// <param name="searchCondition">A <see cref="T:ComponentPro.IO.SearchCondition"/> object that limits the type of items returned by this method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<string[]> ListNameAsync(String path, SearchCondition searchCondition) {
			return ListNameAsync(path, searchCondition, new ExtendedAsyncCompletedEventHandler<string[]>(OnListNameCompleted), null);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the ListName method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the directory to list its contents.</param>
		/// <param name="callback">The method to be invoked when the current operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:ListNameCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<string[]> ListNameAsync(String path, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState) {
			// A null search condition is passed, so the listing is not limited.
			return ListNameAsync(path, null, callback, userState);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the ListName method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the directory to list its contents.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:ListNameCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<string[]> ListNameAsync(String path, Object userState) {
			return ListNameAsync(path, new ExtendedAsyncCompletedEventHandler<string[]>(OnListNameCompleted), userState);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the ListName method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the directory to list its contents.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<string[]> ListNameAsync(String path) {
			return ListNameAsync(path, new ExtendedAsyncCompletedEventHandler<string[]>(OnListNameCompleted), null);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the ListName method.
		/// </summary>
		/// <param name="callback">The method to be invoked when the current operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:ListNameCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<string[]> ListNameAsync(ExtendedAsyncCompletedEventHandler<string[]> callback, object userState) {
			// A null path is passed on.
			return ListNameAsync(null, callback, userState);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the ListName method.
		/// </summary>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:ListNameCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<string[]> ListNameAsync(Object userState) {
			return ListNameAsync(null, new ExtendedAsyncCompletedEventHandler<string[]>(OnListNameCompleted), userState);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the ListName method.
		/// </summary>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<string[]> ListNameAsync() {
			return ListNameAsync(null, new ExtendedAsyncCompletedEventHandler<string[]>(OnListNameCompleted), null);
		}

		//~ Event for Name Asynchronous Method: Rename
		/// <devdoc>
		/// <para>Occurs when an asynchronous Rename operation completes.</para>
		/// </devdoc>
		[Description("Occurs when an asynchronous RenameAsync operation completes.")]
		public event AsyncCompletedEventHandler RenameCompleted {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { renameCompletedHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { renameCompletedHandler -= value; }
		}

		/// <devdoc>
		/// <para>Handles the delegate invoked when the Rename operation completes.</para>
		/// </devdoc>
		protected virtual void OnRenameCompleted(object sender, AsyncCompletedEventArgs e) {
			// A local copy guards against the handler being removed between the null check and the
			// call.
			AsyncCompletedEventHandler handler = renameCompletedHandler;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the Rename method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the file or directory to rename.</param>
		/// <param name="newPath">The relative/absolute new path for the file or directory to be renamed to.</param>
		/// <param name="callback">The method to be invoked when the current operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:RenameCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task RenameAsync(string path, string newPath, AsyncCompletedEventHandler callback, object userState) {
			// Both paths are checked before the work is queued, so a bad path throws here on the
			// calling thread and not inside the completion.
			ValidatePath(path, "path");
			ValidatePath(newPath, "newPath");
			return AsyncHelper.RunAsync(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall),
				3,
				new object[] { path, newPath });
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the Rename method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the file or directory to rename.</param>
		/// <param name="newPath">The relative/absolute new path for the file or directory to be renamed to.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:RenameCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task RenameAsync(string path, string newPath, Object userState) {
			return RenameAsync(path, newPath, new AsyncCompletedEventHandler(OnRenameCompleted), userState);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the Rename method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the file or directory to rename.</param>
		/// <param name="newPath">The relative/absolute new path for the file or directory to be renamed to.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task RenameAsync(string path, string newPath) {
			return RenameAsync(path, newPath, new AsyncCompletedEventHandler(OnRenameCompleted), null);
		}

		//~ Event for Name Asynchronous Method: SetLastWriteTime
		/// <devdoc>
		/// <para>Occurs when an asynchronous SetLastWriteTime operation completes.</para>
		/// </devdoc>
		[Description("Occurs when an asynchronous SetLastWriteTimeAsync operation completes.")]
		public event AsyncCompletedEventHandler SetLastWriteTimeCompleted {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { setLastWriteTimeCompletedHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { setLastWriteTimeCompletedHandler -= value; }
		}

		/// <devdoc>
		/// <para>Handles the delegate invoked when the SetLastWriteTime operation completes.</para>
		/// </devdoc>
		protected virtual void OnSetLastWriteTimeCompleted(object sender, AsyncCompletedEventArgs e) {
			// A local copy guards against the handler being removed between the null check and the
			// call.
			AsyncCompletedEventHandler handler = setLastWriteTimeCompletedHandler;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the SetLastWriteTime method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the file or directory to set the LastWriteTime for.</param>
		/// <param name="newDateTime">The new date and time of the last write for the file or directory.</param>
		/// <param name="callback">The method to be invoked when the current operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:SetLastWriteTimeCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task SetLastWriteTimeAsync(String path, DateTime newDateTime, AsyncCompletedEventHandler callback, object userState) {
			// The path is checked on the calling thread before the work is queued.
			ValidatePath(path, "path");
			return AsyncHelper.RunAsync(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall),
				4,
				new object[] { path, newDateTime });
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the SetLastWriteTime method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the file or directory to set the LastWriteTime for.</param>
		/// <param name="newDateTime">The new date and time of the last write for the file or directory.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:SetLastWriteTimeCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task SetLastWriteTimeAsync(String path, DateTime newDateTime, Object userState) {
			return SetLastWriteTimeAsync(path, newDateTime, new AsyncCompletedEventHandler(OnSetLastWriteTimeCompleted), userState);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the SetLastWriteTime method.
		/// </summary>
		/// <param name="path">The relative/absolute path of the file or directory to set the LastWriteTime for.</param>
		/// <param name="newDateTime">The new date and time of the last write for the file or directory.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task SetLastWriteTimeAsync(String path, DateTime newDateTime) {
			return SetLastWriteTimeAsync(path, newDateTime, new AsyncCompletedEventHandler(OnSetLastWriteTimeCompleted), null);
		}

		//~ Event for Name Asynchronous Method: GetFileChecksum
		/// <devdoc>
		/// <para>Occurs when an asynchronous GetFileChecksum operation completes.</para>
		/// </devdoc>
		[Description("Occurs when an asynchronous GetFileChecksumAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<Checksum> GetFileChecksumCompleted {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { getFileChecksumCompletedHandler = (ExtendedAsyncCompletedEventHandler<Checksum>)Delegate.Combine(getFileChecksumCompletedHandler, value); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { getFileChecksumCompletedHandler = (ExtendedAsyncCompletedEventHandler<Checksum>)Delegate.Remove(getFileChecksumCompletedHandler, value); }
		}

		/// <devdoc>
		/// <para>Handles the delegate invoked when the GetFileChecksum operation completes.</para>
		/// </devdoc>
		protected virtual void OnGetFileChecksumCompleted(object sender, ExtendedAsyncCompletedEventArgs<Checksum> e) {
			// A local copy guards against the handler being removed between the null check and the
			// call.
			ExtendedAsyncCompletedEventHandler<Checksum> handler = getFileChecksumCompletedHandler;
			if (handler != null) {
				handler(sender, e);
			}
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the GetFileChecksum method.
		/// <a name="Remarks"></a><h4 class="dtH4">Remarks</h4>
		/// <p>The type of checksum to be calculated specified by <paramref name="type"/> must be supported by the file system on which the method is called. Otherwise, an exception is thrown.</p>
		/// <p>The value of the <paramref name="length"/> parameter must not be greater than the actual file length. Otherwise, an exception is thrown.</p>
		/// <p>To specify whole file length, use the value -1 of the <paramref name="length"/> parameter.</p>
		/// <p>To calculate checksum of local files, use the <see cref="M:DiskFileSystem.GetFileChecksum"/> method instead.</p>
		/// </summary>
		/// <param name="type">The type of checksum to be calculated for the file specified by the <paramref name="path"/> parameter.</param>
		/// <param name="path">The relative/absolute path of the file to get its checksum.</param>
		/// <param name="offset">The offset from the beginning of the file indicating the first byte to include in the checksum calculation.</param>
		/// <param name="length">The length in bytes of the file to get checksum.</param>
		/// <param name="callback">The method to be invoked when the current operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:GetFileChecksumCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<Checksum> GetFileChecksumAsync(FileChecksumType type, String path, long offset, long length, ExtendedAsyncCompletedEventHandler<Checksum> callback, object userState) {
			// Offset and length are checked on the calling thread, before any work is queued.
			ValidatePath(path, "path");
			ArgumentChecks.CheckOffsetAndLength(offset, "offset", length, "count");
			return AsyncHelper.RunAsync<Checksum>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall),
				21,
				new object[] { type, path, offset, length });
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the GetFileChecksum method.
		/// <a name="Remarks"></a><h4 class="dtH4">Remarks</h4>
		/// <p>The type of checksum to be calculated specified by <paramref name="type"/> must be supported by the file system on which the method is called. Otherwise, an exception is thrown.</p>
		/// <p>The value of the <paramref name="length"/> parameter must not be greater than the actual file length. Otherwise, an exception is thrown.</p>
		/// <p>To specify whole file length, use the value -1 of the <paramref name="length"/> parameter.</p>
		/// <p>To calculate checksum of local files, use the <see cref="M:DiskFileSystem.GetFileChecksum"/> method instead.</p>
		/// </summary>
		/// <param name="type">The type of checksum to be calculated for the file specified by the <paramref name="path"/> parameter.</param>
		/// <param name="path">The relative/absolute path of the file to get its checksum.</param>
		/// <param name="offset">The offset from the beginning of the file indicating the first byte to include in the checksum calculation.</param>
		/// <param name="length">The length in bytes of the file to get checksum.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:GetFileChecksumCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<Checksum> GetFileChecksumAsync(FileChecksumType type, String path, long offset, long length, Object userState) {
			return GetFileChecksumAsync(type, path, offset, length, new ExtendedAsyncCompletedEventHandler<Checksum>(OnGetFileChecksumCompleted), userState);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the GetFileChecksum method.
		/// <a name="Remarks"></a><h4 class="dtH4">Remarks</h4>
		/// <p>The type of checksum to be calculated specified by <paramref name="type"/> must be supported by the file system on which the method is called. Otherwise, an exception is thrown.</p>
		/// <p>The value of the <paramref name="length"/> parameter must not be greater than the actual file length. Otherwise, an exception is thrown.</p>
		/// <p>To specify whole file length, use the value -1 of the <paramref name="length"/> parameter.</p>
		/// <p>To calculate checksum of local files, use the <see cref="M:DiskFileSystem.GetFileChecksum"/> method instead.</p>
		/// </summary>
		/// <param name="type">The type of checksum to be calculated for the file specified by the <paramref name="path"/> parameter.</param>
		/// <param name="path">The relative/absolute path of the file to get its checksum.</param>
		/// <param name="offset">The offset from the beginning of the file indicating the first byte to include in the checksum calculation.</param>
		/// <param name="length">The length in bytes of the file to get checksum.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<Checksum> GetFileChecksumAsync(FileChecksumType type, String path, long offset, long length) {
			return GetFileChecksumAsync(type, path, offset, length, new ExtendedAsyncCompletedEventHandler<Checksum>(OnGetFileChecksumCompleted), null);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the GetFileChecksum method.
		/// <a name="Remarks"></a><h4 class="dtH4">Remarks</h4>
		/// <p>The type of checksum to be calculated specified by <paramref name="type"/> must be supported by the file system on which the method is called. Otherwise, an exception is thrown.</p>
		/// <p>To calculate checksum of local files, use the <see cref="M:DiskFileSystem.GetFileChecksum"/> method instead.</p>
		/// </summary>
		/// <param name="type">The type of checksum to be calculated for the file specified by the <paramref name="path"/> parameter.</param>
		/// <param name="path">The relative/absolute path of the file to get its checksum.</param>
		/// <param name="callback">The method to be invoked when the current operation is completed.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:GetFileChecksumCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<Checksum> GetFileChecksumAsync(FileChecksumType type, String path, ExtendedAsyncCompletedEventHandler<Checksum> callback, object userState) {
			// Offset 0 with length -1 asks for the checksum of the whole file.
			return GetFileChecksumAsync(type, path, 0, -1, callback, userState);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the GetFileChecksum method.
		/// <a name="Remarks"></a><h4 class="dtH4">Remarks</h4>
		/// <p>The type of checksum to be calculated specified by <paramref name="type"/> must be supported by the file system on which the method is called. Otherwise, an exception is thrown.</p>
		/// <p>To calculate checksum of local files, use the <see cref="M:DiskFileSystem.GetFileChecksum"/> method instead.</p>
		/// </summary>
		/// <param name="type">The type of checksum to be calculated for the file specified by the <paramref name="path"/> parameter.</param>
		/// <param name="path">The relative/absolute path of the file to get its checksum.</param>
		/// <param name="userState">A user-defined object that is passed to the <see cref="E:GetFileChecksumCompleted"/> method.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<Checksum> GetFileChecksumAsync(FileChecksumType type, String path, Object userState) {
			return GetFileChecksumAsync(type, path, new ExtendedAsyncCompletedEventHandler<Checksum>(OnGetFileChecksumCompleted), userState);
		}

		/// <summary>
		/// Returns an asynchronous result of the execution of the GetFileChecksum method.
		/// <a name="Remarks"></a><h4 class="dtH4">Remarks</h4>
		/// <p>The type of checksum to be calculated specified by <paramref name="type"/> must be supported by the file system on which the method is called. Otherwise, an exception is thrown.</p>
		/// <p>To calculate checksum of local files, use the <see cref="M:DiskFileSystem.GetFileChecksum"/> method instead.</p>
		/// </summary>
		/// <param name="type">The type of checksum to be calculated for the file specified by the <paramref name="path"/> parameter.</param>
		/// <param name="path">The relative/absolute path of the file to get its checksum.</param>
		/// <returns>The <see cref="T:Task"/> object that contains information about the status of this method's execution.</returns>
		public Task<Checksum> GetFileChecksumAsync(FileChecksumType type, String path) {
			return GetFileChecksumAsync(type, path, new ExtendedAsyncCompletedEventHandler<Checksum>(OnGetFileChecksumCompleted), null);
		}

		#region Internal/protected methods and properties
		/// <summary>
		/// Decides which item info parts to fetch before a transfer. Nothing is fetched unless this
		/// file system or the other one has one of its two fields set, ad or ac.
		/// </summary>
		internal protected virtual GetItemInfoParts GetItemInfoPartsBeforeTransferring(FileSystem anotherFileSystem, bool copyToAnotherFileSystem){
			GetItemInfoParts getParts;
			if (progressHandler == null && transferConfirmHandler == null) {
				if (anotherFileSystem == null || (anotherFileSystem.progressHandler == null && anotherFileSystem.transferConfirmHandler == null)) {
					getParts = GetItemInfoParts.None;
				} else {
					getParts = fileInfoPartsBeforeTransfer;
				}
			} else {
				getParts = fileInfoPartsBeforeTransfer;
			}

			// When copying out with RestoreFileProperties set, times are always fetched so that
			// they can be applied to the copy.
			if (copyToAnotherFileSystem && this.RestoreFileProperties) {
				getParts |= GetItemInfoParts.Time;
			}
			return getParts;
		}
		#endregion

		#region QuickSynchronize methods
		/// <summary>
		/// Runs a quick sync. When sourceIsMaster is false, the roles are swapped and the
		/// destination side is treated as the master.
		/// </summary>
		private static void QuickSyncImpl(FileSystem sourceFileSystem, FileSystem destinationFileSystem, string sourceDirectory, string destinationDirectory, bool sourceIsMaster, QuickSyncOptions options, AsyncOperation asyncOp) {
			// The comparer receives the async operation so that its work can report under the same
			// operation.
			options.Comparer.operation = asyncOp;
			// The source directory is normalized and may be combined with the search condition
			// before any listing is made.
			FileSystemPath.ExtractMasks(ref sourceDirectory, sourceFileSystem.DirectorySeparators, ref options.searchCondition, true);

			FileSystemTransferStatistics transferStatistics = new FileSystemTransferStatistics();
			transferStatistics.GlobalTransferInfo = new Transferrer.Context(sourceFileSystem);
			transferStatistics.GlobalTransferInfo.SourcePath = sourceDirectory;
			transferStatistics.GlobalTransferInfo.DestinationPath = destinationDirectory;

			// Both file systems get the starting event and, in the finally block, the completed
			// event, even when the sync throws.
			sourceFileSystem.RaiseMultiFileOperationStartedEvent(TransferOperationType.QuickSync, transferStatistics, asyncOp);
			destinationFileSystem.RaiseMultiFileOperationStartedEvent(TransferOperationType.QuickSync, transferStatistics, asyncOp);

			FileInfoBase sourceItem = sourceFileSystem.CreateFileInfo(sourceDirectory, false);
			FileInfoBase destinationItem = destinationFileSystem.CreateFileInfo(destinationDirectory, false);

			// The destination directory need not exist: the side being synchronized is created first.
			(sourceIsMaster ? destinationFileSystem : sourceFileSystem).EnsuresDirectoryCreatedSync(sourceIsMaster ? destinationDirectory : sourceDirectory, null, asyncOp);
			try {
				if (sourceIsMaster) {
					SyncFile(sourceFileSystem, destinationFileSystem, sourceDirectory, sourceItem, destinationDirectory, destinationItem, options, asyncOp);
				} else {
					SyncFile(destinationFileSystem, sourceFileSystem, destinationDirectory, destinationItem, sourceDirectory, sourceItem, options, asyncOp);
				}
			} finally {
				sourceFileSystem.RaiseMultiFileOperationEndedEvent(TransferOperationType.QuickSync, transferStatistics, asyncOp);
				destinationFileSystem.RaiseMultiFileOperationEndedEvent(TransferOperationType.QuickSync, transferStatistics, asyncOp);
			}
		}

		/// <summary>
		/// The value is in milliseconds and is shared by every instance, because the field is
		/// static; the setter does not check its range.
		/// </summary>
		private static int BytesPerSecondUpdateIntervalValue = 400;
		
		/// <summary>
		/// Specifies the time in milliseconds between updates of the BytesPerSecond value in the FileSystemTransferStatistics class.
		/// </summary>
		public static int BytesPerSecondUpdateInterval {
			get {
				return BytesPerSecondUpdateIntervalValue;
			}
			set {
				BytesPerSecondUpdateIntervalValue = value;
			}
		}
        #endregion

		#region Event and Method Members

		[Category("Behavior"), DefaultValue(100), Description("Specifies the length of the interval in milliseconds between the Progress events fired during transfer. The default value is 100 ms.")]
		public virtual int ProgressInterval {
			get {
				return this._progressUpdateInterval;
			}
			set {
				this._progressUpdateInterval = value;
			}
		}

		[Category("Behavior"), DefaultValue(typeof(TimeSpan), "00:00:00"), Description("This value is used to synchronize the CreationTime and LastWriteTime of files after a transfer. The default value is TimeSpan.Zero.")]
		public virtual TimeSpan ServerTimeZoneOffset {
			get {
				return this.serverTimeZoneOffset;
			}
			set {
				this.serverTimeZoneOffset = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Description("Indicates whether to restore file properties including LastWriteTime, LastAccessTime, and CreationTime after downloading or uploading if possible.")]
		public virtual bool RestoreFileProperties {
			get {
				return this.restoreFileProperties;
			}
			set {
				this.restoreFileProperties = value;
			}
		}

		/// <summary>
		/// The FileInfoParts to be retrieved from the file system before any transfer operation in QuickTransferTo and QuicTransferFrom methods.
		/// You can change the value of this property in your <see cref="E:ProgressChanging"/> event handler.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual GetItemInfoParts FileInfoPartsToGetBeforeTransferring {
			get {
				return fileInfoPartsBeforeTransfer;
			}
			set {
				this.fileInfoPartsBeforeTransfer = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual object TraceSource {
			get {
				return this.traceSource;
			}
			set {
				this.traceSource = value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual XTrace TraceListenerManager {
			get {
				return this._trace;
			}
			set {
				this._trace = value;
			}
		}
		#endregion

		#region Internal transferring methods
		/// <summary>
		/// Makes dirEntry2 on dest match dirEntry on source, one level at a time, recursing into
		/// subdirectories when Recursive is set.
		/// </summary>
		private static void SyncFile(FileSystem source, FileSystem dest, string dir, FileInfoBase dirEntry, string dir2, FileInfoBase dirEntry2, QuickSyncOptions options, AsyncOperation asyncOp) {
			Dictionary<string, FileInfoBase> leftList = new Dictionary<string, FileInfoBase>();
			Dictionary<string, FileInfoBase> existingList = new Dictionary<string, FileInfoBase>();

			FileInfoCollection c;

			ListDirFlags flags = ListDirFlags.IncludeInfo;

			//Get list that must be synchronized
			c = dest.ListDirectorySync(dirEntry2.OriginalPath, dirEntry2.OriginalPath, options.SearchCondition, flags, asyncOp);
			for (int i = 0; i < c.Count; i++){
				FileInfoBase item = c[i];
				// Symlinks on the destination are never compared or deleted.
				if (item.IsSymlink) {
					continue;
				}
				// Directories are filtered here because the search condition given to the listing
				// may not exclude them; only matching directories take part.
				if (item.IsDirectory && options.SearchCondition != null && options.SearchCondition.Matches(item, dir2, MatchOptions.MatchBasePath) != MatchResult.Yes) {
					continue;
				}
				// Dictionary.Add throws on a duplicate name, so each listing must return unique
				// names; names match case-sensitively with the default comparer.
				leftList.Add(item.Name, item);
			}

			//Synchronized
			c = source.ListDirectorySync(dirEntry.OriginalPath, dirEntry.OriginalPath, options.SearchCondition, flags, asyncOp);
			for (int i = 0; i < c.Count; i++){
				FileInfoBase item = c[i];
				if (item.IsDirectory && options.SearchCondition != null && options.SearchCondition.Matches(item, dir, MatchOptions.MatchBasePath) != MatchResult.Yes) {
					continue;
				}
				// Cancellation is checked before each source item, so a cancel stops the sync
				// between items, not during a copy.
				if (dest.IsCanceling() || source.IsCanceling()) {
					throw new FileSystemOperationCanceledException("The operation was canceled.", item);
				}
				existingList.Add(item.Name, item);

				string destItemName = dest.CombinePath(dirEntry2.OriginalPath, item.Name);
				FileInfoBase destItem;
				leftList.TryGetValue(item.Name, out destItem);
				// An item with no destination entry is created only when AllowCreation is set.
				// Files are copied whole, from offset 0 with length -1, and subdirectories are
				// copied with overwrite while symlinks are skipped.
				if (destItem == null) {
					if (options.AllowCreation) {
						if (item.IsFile) {
							source.CopyToSync(item, null, 0, dest, null, destItemName, 0, -1, asyncOp);
						} else if (item.IsDirectory && options.Recursive) {
							TransferOptions tfOptions = new TransferOptions(false, options.Recursive, OptionValue.No, options.SearchCondition, FileOverwriteMode.Overwrite, SymlinksResolveAction.Skip);
							TransferFilesInternal(source, dir, item.OriginalPath, true,
								null, dest, dirEntry2.OriginalPath, tfOptions, 0, false, asyncOp);
						}
					}
				} else {
					if (item.IsFile) {
						// Existing files are compared and rewritten only when AllowResuming is
						// set; otherwise they are left as they are.
						if (!options.AllowResuming) {
							continue;
						}
						FileComparer fc = options.Comparer;
						if (fc == null) {
							throw new FileSystemException("Comparer in SyncOptions is null.", FileSystemExceptionStatus.InvalidOperation);
						}
						ProgressFileItem progressFileItem = FileSystemTransferStatistics.CreateStreamItem(asyncOp, source, item, null, null, 0, dest, destItem, null, null, 0, -1);
						// Only the first comparison result is used. Equal files are skipped,
						// NotEqual files are copied again from 0, and Resumable files continue
						// from the destination's current length on both sides.
						FileComparisonResult compareResult = fc.Compare(item, new FileInfoBase[] { destItem })[0];
						if (compareResult == FileComparisonResult.Equal) {
							continue;
						} else if (compareResult == FileComparisonResult.NotEqual) {
							progressFileItem = FileSystemTransferStatistics.CreateStreamItem(asyncOp, source, item, null, null, 0, dest, null, destItemName, null, 0, -1);
							CopyToSync(progressFileItem, asyncOp);
						}
						else if (compareResult == FileComparisonResult.Resumable) {
							// Both offsets are destItem.Length, so with a 400-byte partial
							// destination the copy starts at byte 400 of the source and writes
							// from byte 400 onward.
							progressFileItem = FileSystemTransferStatistics.CreateStreamItem(asyncOp, source, item, null, null, destItem.Length, dest, null, destItemName, null, destItem.Length, -1);
							CopyToSync(progressFileItem, asyncOp);
						}
					} else if (item.IsDirectory && options.Recursive) {
						// An existing directory is synced by recursion with itself as both
						// entries, so the same rules apply at each level.
						SyncFile(source, dest, dir, item, dir2, destItem, options, asyncOp);
					}
				}
			}

			foreach (KeyValuePair<string, FileInfoBase> de in leftList) {
				FileInfoBase item = de.Value;
				if (dest.IsCanceling() || source.IsCanceling()) {
					throw new FileSystemOperationCanceledException("The operation was canceled.", item);
				}
				// Names also found on the source are kept; only extra destination entries are
				// candidates for deletion.
				if (existingList.ContainsKey(item.Name)) {
					continue;
				}

				if (options.SearchCondition != null && options.SearchCondition.Matches(item, dir, MatchOptions.MatchBasePath) != MatchResult.Yes) {
					continue;
				}
				// Extras are deleted only when AllowDeletion is set. Directories are deleted
				// together with their contents because the second argument is true.
				if (options.AllowDeletion) {
					String destItemPathName = item.OriginalPath;
					if (item.IsFile) {
						ProgressFileItem progressFileItem = FileSystemTransferStatistics.CreateStreamItem(asyncOp, dest, item, null, null, 0, null, null, null, null, 0, -1);
						ExecCommand(new DeleteFileOperation(destItemPathName, false, asyncOp, dest, progressFileItem));
					} else {
						dest.DeleteDirectory(destItemPathName, true);
					}
				}
			}
		}

		public void QuickSynchronize(string sourceDirectory, string localDirectory, bool sourceIsMaster, QuickSyncOptions options) {
			FileSystemPath.ValidateLocalPath(localDirectory, "localDirectory");
			// The local side is a new DiskFileSystem, and localDirectory is checked as a local
			// path first.
			QuickSynchronize(this, new DiskFileSystem(), sourceDirectory, localDirectory, sourceIsMaster, options);
		}

		public void QuickSynchronize(FileSystem destination, string sourceDirectory, string destDirectory, bool sourceIsMaster, QuickSyncOptions options) {
			QuickSynchronize(this, destination, sourceDirectory, destDirectory, sourceIsMaster, options);
		}

		/// <summary>
		/// Synchronizes the contents of a directory on a file system with another directory on another file system.
		/// </summary>
		/// <remarks>
		/// <para>This method synchronizes the contents of the source directory with the destination directory. The directory specified by the <paramref name="sourceDirectory"/>null paramater must exist, but method does not require that the destination directory exist.
		/// </para>
		/// </remarks>
		/// <param name="source">The source file system. Items are copied from this file system.</param>
		/// <param name="destination">The destination file system. Items are copied to this file system.</param>
		/// <param name="sourceDirectory">The relative/absolute path of the source directory.</param>
		/// <param name="destDirectory">The relative/absolute path of the destination directory.</param>
		/// <param name="sourceIsMaster">A boolean value indicating whether the source directory is to be synchronized as the master.</param>
		/// <param name="options">A <see cref="T:ComponentPro.IO.QuickSyncOptions"/> object that provides synchronizing options, such as <see cref="P:ComponentPro.IO.QuickSyncOptions.Recursive"/>.</param>
		public static void QuickSynchronize(FileSystem source, FileSystem destination,
			string sourceDirectory, string destDirectory, bool sourceIsMaster, QuickSyncOptions options) {
			// Arguments are checked before any event is raised or any listing is made.
			if (source == null) {
				throw new ArgumentNullException("source");
			}
			if (destination == null) {
				throw new ArgumentNullException("destination");
			}

			// Empty directory paths are allowed on both sides.
			source.ValidatePathCanBeEmpty(sourceDirectory, "sourceDirectory");
			destination.ValidatePathCanBeEmpty(destDirectory, "destDirectory");

			if (options == null) {
				throw new ArgumentNullException("options");
			}

			// A null async operation makes the sync run synchronously on the caller's thread.
			QuickSyncImpl(source, destination, sourceDirectory, destDirectory, sourceIsMaster, options, null);
		}
		#endregion

		#region Internal methods
#if TRANSFER_MULTI_QUICK // left out of the build: the multi-thread quick transfer is never constructed
		/// <summary>
		/// Holds the state of one servicing thread: its file systems, its async operation and the
		/// tasks that it picks between for each item.
		/// </summary>
		private sealed class TransferDestination {
			public int servicingThreadId;
			public Transferrer.Context servicingTransfererInfo;

			public FileSystem servicingThreadFileSystem;
			public FileSystem destServicingFileSystem;
			public AsyncOperation asyncOp;
			public TransferTask copyToOtherTask;
			public TransferTask copyAndUploadTask;
			public TransferTask uploadOnlyTask;

			/// <summary>
			/// Lists a directory on destServicingFileSystem and then runs the upload task chosen
			/// for it. It returns the upload result, and false when the directory is skipped.
			/// </summary>
			private bool DownloadMultiItemsThenUpload(ProgressFileItem item) {
				FileSystemProgressEventArgs progressEvent;
				
				FileInfoCollection children = null;
				int retValue = -1;
				bool uploadResult = false;
				// The listing is needed only when the directory tree was not built in advance;
				// otherwise TotalChildrenCount is already known.
				if (!servicingTransfererInfo.Options.BuildDirectoryTree) {
					progressEvent = new FileSystemProgressEventArgs(asyncOp, TransferState.BuildingDirectoryStructure, item);
					FileSystemProgressEventArgs.RaiseEvent(progressEvent);
					bool skipped = progressEvent.Skip;
					if (!skipped) {
						// The loop repeats the listing only when the error handler asks for a
						// retry. Cancellation is always rethrown, and the throw and skip actions
						// both leave the loop.
						while (true) {
							try {
								children = destServicingFileSystem.ListDirectorySync(item.SourceFileInfo.OriginalPath, servicingTransfererInfo.SourcePath, servicingTransfererInfo.Options.SearchCondition,
									(ListDirFlags)((int)ListDirFlags.IncludeInfo | (servicingTransfererInfo.Options.Recursive ? (int)ListDirFlags.Recursive : 0)), asyncOp);
								item.TotalChildrenCount = children.UnfilteredCount;
								break;
							} catch (FileSystemOperationCanceledException) {						
								throw;
							} catch (Exception listDirException) {
								switch (FileSystemTransferStatistics.HandleErrorReaction(item.SourceFileInfo.FileSystem, null, item, item.SourceFileInfo.FullName, listDirException, asyncOp)) {
									case PropagateAction.ThrowException:
										throw;
									case PropagateAction.SkipItem:
										skipped = true;
										break;
									case PropagateAction.Retry:
										continue;
								}
								break;
							}
						}
					}
					// A skipped directory is still counted as one transferred file with 0 bytes,
					// so the statistics stay complete.
					if (skipped) {
						item.TransferStatistics.EndMonitoringFile(item, 0);
						progressEvent = new FileSystemProgressEventArgs(asyncOp, TransferState.ItemSkipped, item) ;
						FileSystemProgressEventArgs.RaiseEvent(progressEvent);
						return false;
					}
					if (servicingTransfererInfo.Owner.ListDestinationMultiFilesSync(asyncOp, destServicingFileSystem, null, item, children, false)) {
						retValue = 1;
					} else {
						retValue = 0;
					}
				}

				TransferTask task;
				// An empty directory, known from the listing or from a prebuilt tree, uses the
				// copy-and-upload task; a directory with children only uploads.
				if ((children != null && children.UnfilteredCount == 0) || (servicingTransfererInfo.Options.BuildDirectoryTree && item.TotalChildrenCount == 0)) {
					task = copyAndUploadTask;
				} else {
					task = uploadOnlyTask;
				}

				if (task != null) {
					task.SubmittedFileItem = item;
					uploadResult = RunWithCatch(task);
					if (uploadResult) {
						servicingTransfererInfo.Owner.AfterOnlyDownloadMultiFilesAsync();
					} else {
						servicingTransfererInfo.Owner.AfterDownloadFailureMultiQuickAsync();
					}
				} else if (retValue == 0 || (retValue == -1 && copyAndUploadTask == null && uploadOnlyTask == null)) {
					for (ProgressFileItem current = item; current != null && current.Level != -2; current = current.Parent) {
						if (current.State != TransferState.ItemSkipped) {
							servicingTransfererInfo.Owner.AfterDownloadFailureMultiQuickAsync();
							current.State = TransferState.ItemSkipped;
						}
					}
				}
				
				return uploadResult;
			}

			/// <summary>
			/// Transfers one item on a servicing thread. Directories go through the
			/// list-then-upload path, and files go through copyToOtherTask when it is set.
			/// </summary>
			public bool TransferMultiQuick(ProgressFileItem item) {
				// A skipped item is not transferred. When uploads wait until all downloads finish,
				// its parent is also marked skipped and a failure is reported once.
				if (item.State == TransferState.ItemSkipped) {
					if ((servicingTransfererInfo.Options.Flags & TransferFlags.ThreadUploadAfterAllDownloadsCompletion) != 0 && item.Parent != null && item.Parent.State != TransferState.ItemSkipped) {
						item.Parent.State = TransferState.ItemSkipped;
						servicingTransfererInfo.Owner.AfterDownloadFailureMultiQuickAsync();
					}
					return false;
				}

				// The connection is made sure of before any work starts; it uses the source
				// connection and authentication parameters on destServicingFileSystem.
				destServicingFileSystem.EnsureFileSystem(null, servicingTransfererInfo.Options.SrcConnectionParameters, servicingTransfererInfo.Options.SrcAuthenticationParameters);

				try {
					bool successful = false;

					if (item.SourceFileInfo.IsDirectory) {
						successful = DownloadMultiItemsThenUpload(item);
					} else if (copyToOtherTask != null) {
						copyToOtherTask.SubmittedFileItem = item;
						successful = RunWithCatch(copyToOtherTask);
						if (successful) {
							servicingTransfererInfo.Owner.AfterOnlyDownloadMultiFilesAsync(item.Length);
						} else {
							servicingTransfererInfo.Owner.AfterDownloadFailureMultiQuickAsync(item.Length);
						}
					}

					if (successful && item.Parent != null) {
						ProgressFileItem parent;
						// The parent is locked because several threads can finish children of the
						// same parent at once; the count increment and the completeness check must
						// not interleave.
						Monitor.Enter(parent = item.Parent);
						try {
						item.Parent.SuccessChildrenCount++;
						// When a separate copy-and-upload task exists, the parent's destination
						// directory is created or completed. Otherwise, once every child has
						// succeeded, the parent chain is marked skipped.
						if (copyAndUploadTask != null && copyAndUploadTask != uploadOnlyTask) {
							Transferrer.CreateOrCompleteDestDirectory(item.Parent, copyAndUploadTask, true, false, false);
						} else if (item.Parent.SuccessChildrenCount == item.Parent.ChildrenCount) {
							// Each ancestor that is not yet skipped is reported once and then
							// marked, so an ancestor already marked is not counted again.
							for (ProgressFileItem current = item.Parent; current != null && current.Level != -2; current = current.Parent) {
								if (current.State != TransferState.ItemSkipped) {
									servicingTransfererInfo.Owner.AfterDownloadFailureMultiQuickAsync();
									current.State = TransferState.ItemSkipped;
								}
							}
						}
						} finally { Monitor.Exit(parent); }
					}

				} catch (Exception ex) {
					item.Error = ex;
					servicingTransfererInfo.Owner.LastException = ex;
					// A servicing thread id of -1 means the call runs on the caller's thread, so
					// the error is rethrown to the caller instead of being kept on the item.
					if (servicingThreadId == -1) {
						throw;
					}
					FileSystemException fileSystemException = ex as FileSystemException;
					// Other failures return false. A cancellation falls through to return true,
					// which means true here does not always mean the item was copied.
					if (fileSystemException == null || fileSystemException.Status != FileSystemExceptionStatus.OperationCanceled) {
						return false;
					}
				} finally {
					// Unless the file list is to be kept, the item is removed from it whether the
					// transfer succeeded or failed.
					if (servicingTransfererInfo.Options.RetainFileList == false && servicingTransfererInfo.Owner.FileList != null) {
						servicingTransfererInfo.Owner.FileList.Remove(item);
					}
				}
				return true;
			}
		}

		private sealed partial class TransferrerMultiQuick : Transferrer {
			internal ManualResetEvent copyCompletedEvent;
			private readonly object completedLock = new object();

			public TransferrerMultiQuick(ITraceSource traceSource, bool useDestination)
				: base(traceSource, 0, useDestination) {
				// The completion event is created only when a destination is used; otherwise
				// copyCompletedEvent stays null.
				if (useDestination) {
					this.copyCompletedEvent = new ManualResetEvent(false);
				}
			}

			/// <summary>
			/// Works out and stores the destination file info for an item in a multi-threaded
			/// transfer, either from the item's path relative to the source root or from the chain
			/// of its parents.
			/// </summary>
			internal override void GetDistinationFileName(ProgressFileItem item, TransferThreadInfo thread) {
				// An item whose destination is already set is left unchanged, so calling this more
				// than once for the same item has no further effect.
				if (item.DestinationFileInfo != null) {
					return;
				}
				string destination;
				string sourceDirectory = item.SourceFileInfo.DirectoryName;
				string tempSourceRoot = TransferContext.SourcePath == null ? TransferContext.SourcePath : TransferContext.SourcePath;
				ProgressFileItem parent = item.Parent;
				bool aboveDesinationItemFound = false;
				// Walks up to the nearest ancestor that already has a destination. Id -2 ends the
				// walk, as in the other parent loops of this file.
				while (parent != null && parent.Level != -2) {
					if (parent.DestinationFileInfo != null) {
						aboveDesinationItemFound = true;
						break;
					}
					parent = parent.Parent;
				}

				// A relative path is taken from the source root only when no ancestor already has
				// a destination; otherwise the path is built from item names so that it hangs
				// under that ancestor's destination.
				if (!aboveDesinationItemFound && tempSourceRoot != null && this.TransferContext.SourceFileSystem.IsPathRooted(sourceDirectory, tempSourceRoot)) {
					int pos;
					// Skips every separator after the root, so "/root//a/b" under root "/root"
					// leaves the relative part "a/b", never a leading separator.
					for (pos = tempSourceRoot.Length; pos < sourceDirectory.Length && FileSystemPath.IsDirectorySeparator(sourceDirectory[pos], this.TransferContext.SourceFileSystem.DirectorySeparators); pos++) {
					}
					string prefix = sourceDirectory.Substring(pos);
					destination = TransferContext.DestinationFileSystem.CombinePath(prefix, item.SourceFileInfo.Name);
					if ((TransferContext.DestinationFileSystem.FileSystemFeatures & FileSystemFeatures.RequirePathNormalization) != 0) {
						destination = TransferContext.DestinationFileSystem.NormalizePath(destination, this.TransferContext.NewSeparators, false, OptionValue.No, OptionValue.No);
					}
				} else {
					StringBuilder pathBuilder = new StringBuilder(item.SourceFileInfo.Name);

					parent = item.Parent;
					// Prepends each ancestor name until an ancestor with a destination is reached.
					// For item "c" under "b" and "a", this gives "a/b/c" with the destination's
					// first separator.
					while (parent != null && parent.Level != -2 && parent.DestinationFileInfo == null) {
						pathBuilder.Insert(0, parent.SourceFileInfo.Name + this.TransferContext.NewSeparators[0]);
						parent = parent.Parent;
					}

					// The loop above stopped on the ancestor that has a destination, so parent
					// here is that ancestor and is not null.
					if (aboveDesinationItemFound) {
						pathBuilder.Insert(0, parent.DestinationFileInfo.FullName + this.TransferContext.NewSeparators[0]);
					}
					
					destination = pathBuilder.ToString();
				}

				// Only paths built without a destination ancestor still need the destination
				// directory in front of them; the other paths already start from an ancestor's
				// full name.
				if (!aboveDesinationItemFound) {
					destination = TransferContext.DestinationFileSystem.CombinePath(TransferContext.DestinationPath, destination);
				}

				string normalizedDestination;
				// Rooted paths, and transfers that cannot use relative paths, keep the path as
				// built. Other paths are combined with DestinationNormalDirectory to give the path
				// used to create the info object, while the un-normalized path is passed as well.
				if (TransferContext.DestinationFileSystem.IsPathRooted(destination) || !this.TransferContext.ReplacePrefix) {
					normalizedDestination = destination;
				} else {
					normalizedDestination = TransferContext.DestinationFileSystem.CombinePath(TransferContext.DestinationPath, destination);
				}
				FileInfoBase destinationFileInfo = TransferContext.DestinationFileSystem.CreateFileInfo(normalizedDestination, destination, item.SourceFileInfo.IsFile);
				item.DestinationFileInfo = destinationFileInfo;
			}

			internal override void OnTransferMultiFilesCompleted(TransferThreadInfo thread) {
				// The base completion runs before the thread is marked stopped, so its work is
				// finished before the completion events can be processed.
				base.OnTransferMultiFilesCompleted(thread);
				SetThreadStopped();
			}

			private bool sendEvent = false;

			/// <summary>
			/// Marks this thread as stopped and idle; only a successful state change can lead to
			/// processing the completion events.
			/// </summary>
			private void SetThreadStopped() {
				// The flag is tested once outside the lock and again inside it, so the completion
				// events are processed at most once, even when several threads stop together.
				if (SetThreadState(TransferThreadState.Stopped | TransferThreadState.Idle, null) && !sendEvent) {
					lock (completedLock) {
						if (!sendEvent) {
							Trace(TraceEventType.Transfer, "OnTransferMultiFilesCompleted in SetThreadStopped");
							sendEvent = true;
							DoProcessEvents();
						}
					}
				}
			}
		}
#endif
		#endregion
	}
}
