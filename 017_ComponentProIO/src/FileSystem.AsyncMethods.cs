using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Security;

using ComponentPro;
using ComponentPro.Diagnostics;

namespace ComponentPro.IO
{
	/// <summary>
	/// Abstract base class for extensible file system components.
	/// </summary>
	public abstract partial class FileSystem : Component, IAsyncOperationOwner, IFileSystem, ITraceSource
	{
		#region Async methods
		#region CreateDirectory (CreateDirectoryAsync)
		/// <summary>
		/// Occurs when an asynchronous CreateDirectoryAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous CreateDirectoryAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<string> CreateDirectoryCompleted;

		/// <summary>
		/// Raises the CreateDirectoryCompleted event.
		/// </summary>
		/// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs object containing event data.</param>
		protected virtual void OnCreateDirectoryCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
            // The delegate is copied to a local first so a handler removed on another thread
            // between the null check and the call cannot cause a NullReferenceException.
            var handler = CreateDirectoryCompleted;
            if (handler != null)
                handler(sender, e);
		}

        /// <summary>
        /// Starts an asynchronous CreateDirectory operation.
        /// </summary>
        /// <param name="path">The path of directory to create.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<string> CreateDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
            // Validation happens here on the caller's thread, so an invalid path throws before any
            // work is queued and is never reported through the completion event.
            ValidatePath(path, "path");
			// The path is boxed into slot 0 of the argument array; the dispatcher casts that slot
			// back to string.
			return AsyncHelper.RunAsync<string>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), (int)FileSystem_s_LocalMemberCallIds.CreateDirectory, new object[] { path });
		}

        /// <summary>
        /// Starts an asynchronous CreateDirectory operation.
        /// </summary>
        /// <param name="path">The path of directory to create.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<string> CreateDirectoryAsync(string path, object userState)
        {
            // When no callback is given, the completion is routed to the protected virtual raiser,
            // so subclasses can override it and subscribers receive the event.
            return CreateDirectoryAsync(path, new ExtendedAsyncCompletedEventHandler<string>(OnCreateDirectoryCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous CreateDirectory operation.
        /// </summary>
        /// <param name="path">The path of directory to create.</param>
        public Task CreateDirectoryAsync(string path)
        {
            // Returns the generic result through the non-generic Task return type;
            // the null user state is passed on unchanged.
            return CreateDirectoryAsync(path, new ExtendedAsyncCompletedEventHandler<string>(OnCreateDirectoryCompleted), null);
        }

        #endregion
        #region SetCurrentDirectory (SetCurrentDirectoryAsync)
        /// <summary>
        /// Occurs when an asynchronous SetCurrentDirectoryAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous SetCurrentDirectoryAsync operation completes.")]
        public event System.ComponentModel.AsyncCompletedEventHandler SetCurrentDirectoryCompleted;

        /// <summary>
        /// Raises the SetCurrentDirectoryCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs object containing event data.</param>
        protected virtual void OnSetCurrentDirectoryCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            var handler = SetCurrentDirectoryCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Starts an asynchronous SetCurrentDirectory operation.
        /// </summary>
        /// <param name="path">The path of the new current directory.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task SetCurrentDirectoryAsync(string path, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
        {
            // Unlike the other path checks, this one allows an empty path, so an empty string is
            // queued as the new current directory value.
            ValidatePathCanBeEmpty(path, "path");
            // The non-generic BeginOperation is used because this operation produces no result
            // value.
            return AsyncHelper.RunAsync(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), (int)FileSystem_s_LocalMemberCallIds.SetCurrentDirectory, new object[] { path });
        }

        /// <summary>
        /// Starts an asynchronous SetCurrentDirectory operation.
        /// </summary>
        /// <param name="path">The path of the new current directory.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task SetCurrentDirectoryAsync(string path, object userState)
        {
            return SetCurrentDirectoryAsync(path, new System.ComponentModel.AsyncCompletedEventHandler(OnSetCurrentDirectoryCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous SetCurrentDirectory operation.
        /// </summary>
        /// <param name="path">The path of the new current directory.</param>
        public Task SetCurrentDirectoryAsync(string path)
        {
            return SetCurrentDirectoryAsync(path, new System.ComponentModel.AsyncCompletedEventHandler(OnSetCurrentDirectoryCompleted), null);
        }

        #endregion
        #region GetCurrentDirectory (GetCurrentDirectoryAsync)
        /// <summary>
        /// Occurs when an asynchronous GetCurrentDirectoryAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetCurrentDirectoryAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<string> GetCurrentDirectoryCompleted;

        /// <summary>
        /// Raises the GetCurrentDirectoryCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs object containing event data.</param>
        protected virtual void OnGetCurrentDirectoryCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            var handler = GetCurrentDirectoryCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Starts an asynchronous GetCurrentDirectory operation.
        /// </summary>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<string> GetCurrentDirectoryAsync(ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            // No arguments are needed, so an empty array is passed; the dispatcher never reads
            // passedArgs for this id.
            return AsyncHelper.RunAsync<string>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), (int)FileSystem_s_LocalMemberCallIds.GetCurrectDirectory, new object[0]);
        }

        /// <summary>
        /// Starts an asynchronous GetCurrentDirectory operation.
        /// </summary>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<string> GetCurrentDirectoryAsync(object userState)
        {
            return GetCurrentDirectoryAsync(new ExtendedAsyncCompletedEventHandler<string>(OnGetCurrentDirectoryCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous GetCurrentDirectory operation.
        /// </summary>
        public Task<string> GetCurrentDirectoryAsync()
        {
            return GetCurrentDirectoryAsync(new ExtendedAsyncCompletedEventHandler<string>(OnGetCurrentDirectoryCompleted), null);
        }
        #endregion
        #region DeleteFile (DeleteFileAsync)
        /// <summary>
        /// Occurs when an asynchronous DeleteFileAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous DeleteFileAsync operation completes.")]
        public event System.ComponentModel.AsyncCompletedEventHandler DeleteFileCompleted;

        /// <summary>
        /// Raises the DeleteFileCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs object containing event data.</param>
        protected virtual void OnDeleteFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            var handler = DeleteFileCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Starts an asynchronous DeleteFile operation.
        /// </summary>
        /// <param name="path">The path of the file to be deleted.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task DeleteFileAsync(string path, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
        {
            ValidatePath(path, "path");
            // Non-generic like SetCurrentDirectory since deleting yields no result; the dispatcher
            // returns null for this id.
            return AsyncHelper.RunAsync(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), (int)FileSystem_s_LocalMemberCallIds.DeleteFile, new object[] { path });
        }

        /// <summary>
        /// Starts an asynchronous DeleteFile operation.
        /// </summary>
        /// <param name="path">The path of the file to be deleted.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task DeleteFileAsync(string path, object userState)
        {
            return DeleteFileAsync(path, new System.ComponentModel.AsyncCompletedEventHandler(OnDeleteFileCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous DeleteFile operation.
        /// </summary>
        /// <param name="path">The path of the file to be deleted.</param>
        public Task DeleteFileAsync(string path)
        {
            return DeleteFileAsync(path, new System.ComponentModel.AsyncCompletedEventHandler(OnDeleteFileCompleted), null);
        }

        /// <summary>
        /// Starts an asynchronous DeleteFile operation.
        /// </summary>
        /// <param name="fileInfo">The FileInfoBase object representing file to be deleted.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task DeleteFileAsync(FileInfoBase fileInfo, System.ComponentModel.AsyncCompletedEventHandler callback, object userState)
        {
            // Checked here because the FullName dereference below would otherwise throw a
            // NullReferenceException instead of an argument error.
            if (fileInfo == null)
                throw new ArgumentNullException("fileInfo");

            // The file is deleted by its full name, so this overload follows the same validation
            // and queuing as the string overload.
            return DeleteFileAsync(fileInfo.FullName, callback, userState);
        }

        /// <summary>
        /// Starts an asynchronous DeleteFile operation.
        /// </summary>
        /// <param name="fileInfo">The FileInfoBase object representing file to be deleted.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task DeleteFileAsync(FileInfoBase fileInfo, object userState)
        {
            // Routes to the FileInfoBase overload so the null check on fileInfo still runs.
            return DeleteFileAsync(fileInfo, new System.ComponentModel.AsyncCompletedEventHandler(OnDeleteFileCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous DeleteFile operation.
        /// </summary>
        /// <param name="fileInfo">The FileInfoBase object representing file to be deleted.</param>
        public Task DeleteFileAsync(FileInfoBase fileInfo)
        {
            return DeleteFileAsync(fileInfo, new System.ComponentModel.AsyncCompletedEventHandler(OnDeleteFileCompleted), null);
        }
        #endregion
        #region DirectoryExists (DirectoryExistsAsync)
        /// <summary>
        /// Occurs when an asynchronous DirectoryExistsAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous DirectoryExistsAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<bool> DirectoryExistsCompleted;

        /// <summary>
        /// Raises the DirectoryExistsCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs object containing event data.</param>
        protected virtual void OnDirectoryExistsCompleted(object sender, ExtendedAsyncCompletedEventArgs<bool> e)
        {
            var handler = DirectoryExistsCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Starts an asynchronous DirectoryExists operation.
        /// </summary>
        /// <param name="directoryPath">The path of the directory to be checked.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<bool> DirectoryExistsAsync(string directoryPath, ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
        {
            ValidatePath(directoryPath, "directoryPath");
            // The boolean result comes from DirectoryExistsSync via the dispatcher's return value.
            return AsyncHelper.RunAsync<bool>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), (int)FileSystem_s_LocalMemberCallIds.DirectoryExists, new object[] { directoryPath });
        }

        /// <summary>
        /// Starts an asynchronous DirectoryExists operation.
        /// </summary>
        /// <param name="directoryPath">The path of the directory to be checked.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<bool> DirectoryExistsAsync(string directoryPath, object userState)
        {
            return DirectoryExistsAsync(directoryPath, new ExtendedAsyncCompletedEventHandler<bool>(OnDirectoryExistsCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous DirectoryExists operation.
        /// </summary>
        /// <param name="directoryPath">The path of the directory to be checked.</param>
        public Task<bool> DirectoryExistsAsync(string directoryPath)
        {
            return DirectoryExistsAsync(directoryPath, new ExtendedAsyncCompletedEventHandler<bool>(OnDirectoryExistsCompleted), null);
        }

        #endregion
        #region FileExists (FileExistsAsync)
        /// <summary>
        /// Occurs when an asynchronous FileExistsAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous FileExistsAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<bool> FileExistsCompleted;

        /// <summary>
        /// Raises the FileExistsCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs object containing event data.</param>
        protected virtual void OnFileExistsCompleted(object sender, ExtendedAsyncCompletedEventArgs<bool> e)
        {
            var handler = FileExistsCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Starts an asynchronous FileExists operation.
        /// </summary>
        /// <param name="filePath">The path of the file to be checked.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<bool> FileExistsAsync(string filePath, ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
        {
            ValidatePath(filePath, "filePath");
            return AsyncHelper.RunAsync<bool>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), (int)FileSystem_s_LocalMemberCallIds.FileExists, new object[] { filePath });
        }

        /// <summary>
        /// Starts an asynchronous FileExists operation.
        /// </summary>
        /// <param name="filePath">The path of the file to be checked.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<bool> FileExistsAsync(string filePath, object userState)
        {
            return FileExistsAsync(filePath, new ExtendedAsyncCompletedEventHandler<bool>(OnFileExistsCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous FileExists operation.
        /// </summary>
        /// <param name="filePath">The path of the file to be checked.</param>
        public Task<bool> FileExistsAsync(string filePath)
        {
            return FileExistsAsync(filePath, new ExtendedAsyncCompletedEventHandler<bool>(OnFileExistsCompleted), null);
        }
		
		/// <summary>
        /// Starts an asynchronous FileExists operation.
        /// </summary>
        /// <param name="directoryPath">The directory where to look.</param>
        /// <param name="searchCondition">The search condition to use.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
        {
            ValidatePath(directoryPath, "directoryPath");
            // Uses a separate command id from the single-path FileExists so the dispatcher knows
            // to read a second argument, the search condition.
            return AsyncHelper.RunAsync<bool>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), (int)FileSystem_s_LocalMemberCallIds.FileExistsWithFilterArgs, new object[] { directoryPath, searchCondition });
        }

        /// <summary>
        /// Starts an asynchronous FileExists operation.
        /// </summary>
        /// <param name="directoryPath">The directory where to look.</param>
        /// <param name="searchCondition">The search condition to use.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition, object userState)
        {
            return FileExistsAsync(directoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<bool>(OnFileExistsCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous FileExists operation.
        /// </summary>
        /// <param name="directoryPath">The directory where to look.</param>
        /// <param name="searchCondition">The search condition to use.</param>
        public Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition)
        {
            return FileExistsAsync(directoryPath, searchCondition, new ExtendedAsyncCompletedEventHandler<bool>(OnFileExistsCompleted), null);
        }

        #endregion
        #region GetLastWriteTime (GetLastWriteTimeAsync)
        /// <summary>
        /// Occurs when an asynchronous GetLastWriteTimeAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetLastWriteTimeAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<DateTime> GetLastWriteTimeCompleted;

        /// <summary>
        /// Raises the GetLastWriteTimeCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs object containing event data.</param>
        protected virtual void OnGetLastWriteTimeCompleted(object sender, ExtendedAsyncCompletedEventArgs<DateTime> e)
        {
            var handler = GetLastWriteTimeCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Starts an asynchronous GetLastWriteTime operation.
        /// </summary>
        /// <param name="path">The path of the item.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<DateTime> GetLastWriteTimeAsync(string path, ExtendedAsyncCompletedEventHandler<DateTime> callback, object userState)
        {
            ValidatePath(path, "path");
            // The DateTime result is boxed by the dispatcher and unboxed as the generic result
            // type.
            return AsyncHelper.RunAsync<DateTime>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), (int)FileSystem_s_LocalMemberCallIds.GetLastWriteTime, new object[] { path });
        }

        /// <summary>
        /// Starts an asynchronous GetLastWriteTime operation.
        /// </summary>
        /// <param name="path">The path of the item.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<DateTime> GetLastWriteTimeAsync(string path, object userState)
        {
            return GetLastWriteTimeAsync(path, new ExtendedAsyncCompletedEventHandler<DateTime>(OnGetLastWriteTimeCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous GetLastWriteTime operation.
        /// </summary>
        /// <param name="path">The path of the item.</param>
        public Task<DateTime> GetLastWriteTimeAsync(string path)
        {
            return GetLastWriteTimeAsync(path, new ExtendedAsyncCompletedEventHandler<DateTime>(OnGetLastWriteTimeCompleted), null);
        }
        #endregion
        #region GetFileLength (GetFileLengthAsync)
        /// <summary>
        /// Occurs when an asynchronous GetFileLengthAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetFileLengthAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<long> GetFileLengthCompleted;

        /// <summary>
        /// Raises the GetFileLengthCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs object containing event data.</param>
        protected virtual void OnGetFileLengthCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            var handler = GetFileLengthCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Starts an asynchronous GetFileLength operation.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<long> GetFileLengthAsync(string filePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            ValidatePath(filePath, "filePath");
            // The file length is returned through the dispatcher as a boxed long.
            return AsyncHelper.RunAsync<long>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), (int)FileSystem_s_LocalMemberCallIds.GetFileLength, new object[] { filePath });
        }

        /// <summary>
        /// Starts an asynchronous GetFileLength operation.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<long> GetFileLengthAsync(string filePath, object userState)
        {
            return GetFileLengthAsync(filePath, new ExtendedAsyncCompletedEventHandler<long>(OnGetFileLengthCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous GetFileLength operation.
        /// </summary>
        /// <param name="filePath">The path of the file.</param>
        public Task<long> GetFileLengthAsync(string filePath)
        {
            return GetFileLengthAsync(filePath, new ExtendedAsyncCompletedEventHandler<long>(OnGetFileLengthCompleted), null);
        }
        #endregion
        #region GetItemInfo (GetItemInfoAsync)
        /// <summary>
        /// Occurs when an asynchronous GetItemInfoAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetItemInfoAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<FileInfoBase> GetItemInfoCompleted;

        /// <summary>
        /// Raises the GetItemInfoCompleted event.
        /// </summary>
        /// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs object containing event data.</param>
        protected virtual void OnGetItemInfoCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileInfoBase> e)
        {
            var handler = GetItemInfoCompleted;
            if (handler != null)
                handler(sender, e);
        }

        /// <summary>
        /// Starts an asynchronous GetItemInfo operation.
        /// </summary>
        /// <param name="path">The path of the file or directory.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<FileInfoBase> GetItemInfoAsync(string path, ExtendedAsyncCompletedEventHandler<FileInfoBase> callback, object userState)
        {
            ValidatePath(path, "path");
            // GetItemInfoParts.All is appended so the dispatcher always finds the parts value in
            // the second slot; callers of the async form cannot request a subset.
            return AsyncHelper.RunAsync<FileInfoBase>(this, callback, userState, new AsyncMethod(Execute_s_LocalMemberCall), (int)FileSystem_s_LocalMemberCallIds.GetItemInfo, new object[] { path, GetItemInfoParts.All });
        }

        /// <summary>
        /// Starts an asynchronous GetItemInfo operation.
        /// </summary>
        /// <param name="path">The path of the file or directory.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<FileInfoBase> GetItemInfoAsync(string path, object userState)
        {
            return GetItemInfoAsync(path, new ExtendedAsyncCompletedEventHandler<FileInfoBase>(OnGetItemInfoCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous GetItemInfo operation.
        /// </summary>
        /// <param name="path">The path of the file or directory.</param>
		public Task<FileInfoBase> GetItemInfoAsync(string path)
		{
			return GetItemInfoAsync(path, new ExtendedAsyncCompletedEventHandler<FileInfoBase>(OnGetItemInfoCompleted), null);
		}
		#endregion
		#region ListDirectory (ListDirectoryAsync)
		/// <summary>
		/// Occurs when an asynchronous ListDirectoryAsync operation completes.
		/// </summary>
		[Description("Occurs when an asynchronous ListDirectoryAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<FileInfoCollection> ListDirectoryCompleted;

		/// <summary>
		/// Raises the ListDirectoryCompleted event.
		/// </summary>
		/// <param name="e">A System.ComponentModel.AsyncCompletedEventArgs object containing event data.</param>
		protected virtual void OnListDirectoryCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileInfoCollection> e)
		{
			var handler = ListDirectoryCompleted;
			if (handler != null)
				handler(sender, e);
		}

		/// <summary>
		/// Starts an asynchronous ListDirectoryAsync operation.
		/// </summary>
		/// <param name="path">The path of the directory to be listed.</param>
		/// <param name="searchCondition">The search condition to use.</param>
		/// <param name="flags">Flags controlling how directory is listed.</param>
		/// <param name="callback">A delegate that will be called when operation is completed.</param>
		/// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, int flags, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
		{
			// The flags arrive as int and are cast to ListDirFlags before being stored, because
			// the dispatcher casts that slot to ListDirFlags and would fail on a boxed int. The
			// path goes into the array twice to fill both string parameters of ListDirectorySync.
			return AsyncHelper.RunAsync<FileInfoCollection>(this, callback, userState, 
				new AsyncMethod(Execute_s_LocalMemberCall), (int)FileSystem_s_LocalMemberCallIds.ListDirectory, new object[] { path, path, searchCondition, (ListDirFlags)flags });
		}

		/// <summary>
		/// Starts an asynchronous ListDirectoryAsync operation.
		/// </summary>
		/// <param name="path">The path of the directory to be listed.</param>
		/// <param name="searchCondition">The search condition to use.</param>
		/// <param name="flags">Flags controlling how directory is listed.</param>
		/// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, int flags, object userState)
		{
			return ListDirectoryAsync(path, searchCondition, flags, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnListDirectoryCompleted), userState);
		}

		/// <summary>
		/// Starts an asynchronous ListDirectoryAsync operation.
		/// </summary>
		/// <param name="path">The path of the directory to be listed.</param>
		/// <param name="searchCondition">The search condition to use.</param>
		/// <param name="flags">Flags controlling how directory is listed.</param>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, int flags)
		{
			return ListDirectoryAsync(path, searchCondition, flags, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnListDirectoryCompleted), null);
		}

        /// <summary>
        /// Starts an asynchronous ListDirectoryAsync operation.
        /// </summary>
        /// <param name="path">The path of the directory to be listed.</param>
        /// <param name="searchCondition">The search condition to use.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
        {
			// Flags default to 0 when the caller does not specify them.
			return ListDirectoryAsync(path, searchCondition, 0, callback, userState);
        }

        /// <summary>
        /// Starts an asynchronous ListDirectoryAsync operation.
        /// </summary>
        /// <param name="path">The path of the directory to be listed.</param>
        /// <param name="searchCondition">The search condition to use.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, object userState)
        {
            return ListDirectoryAsync(path, searchCondition, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnListDirectoryCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous ListDirectoryAsync operation.
        /// </summary>
        /// <param name="path">The path of the directory to be listed.</param>
        /// <param name="searchCondition">The search condition to use.</param>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition)
        {
            return ListDirectoryAsync(path, searchCondition, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnListDirectoryCompleted), null);
        }

        /// <summary>
        /// Starts an asynchronous ListDirectoryAsync operation.
        /// </summary>
        /// <param name="path">The path of the directory to be listed.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
        {
            // The null is cast to SearchCondition to pick the overload taking SearchCondition and
            // int flags; flags 0 means no listing flags are set.
            return ListDirectoryAsync(path, (SearchCondition)null, 0, callback, userState);
        }

        /// <summary>
        /// Starts an asynchronous ListDirectoryAsync operation.
        /// </summary>
        /// <param name="path">The path of the directory to be listed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, object userState)
        {
            return ListDirectoryAsync(path, (SearchCondition)null, 0, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnListDirectoryCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous ListDirectoryAsync operation.
        /// </summary>
        /// <param name="path">The path of the directory to be listed.</param>
        public Task<FileInfoCollection> ListDirectoryAsync(string path)
        {
            return ListDirectoryAsync(path, (SearchCondition)null, 0, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnListDirectoryCompleted), null);
        }

        /// <summary>
        /// Starts an asynchronous ListDirectoryAsync operation.
        /// </summary>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<FileInfoCollection> ListDirectoryAsync(ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
        {
            // A null path is passed straight through; ListDirectoryAsync does no path validation,
            // so null reaches ListDirectorySync in both string slots.
            return ListDirectoryAsync(null, (SearchCondition)null, 0, callback, userState);
        }

        /// <summary>
        /// Starts an asynchronous ListDirectoryAsync operation.
        /// </summary>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<FileInfoCollection> ListDirectoryAsync(object userState)
        {
            return ListDirectoryAsync(null, (SearchCondition)null, 0, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnListDirectoryCompleted), userState);
        }

        /// <summary>
        /// Starts an asynchronous ListDirectoryAsync operation.
        /// </summary>
        public Task<FileInfoCollection> ListDirectoryAsync()
        {
            return ListDirectoryAsync(null, (SearchCondition)null, 0, new ExtendedAsyncCompletedEventHandler<FileInfoCollection>(OnListDirectoryCompleted), null);
        }
		
		/// <summary>
        /// Starts an asynchronous ListDirectoryAsync operation.
        /// </summary>
        /// <param name="searchCondition">The search condition to use.</param>
        /// <param name="callback">A delegate that will be called when operation is completed.</param>
        /// <param name="userState">A user-supplied object that can be retrieved through the System.ComponentModel.AsyncCompletedEventArgs.UserState property.</param>
        public Task<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
        {
            // Lists with a null path, as the parameterless overloads do, but with the caller's
            // search condition.
            return ListDirectoryAsync(null, searchCondition, 0, callback, userState);
        }
		
		#endregion
		#endregion
		/// <summary>
		/// Runs on the worker for every queued command and routes the numeric command id back to
		/// the matching synchronous method. The object array built by each Async starter is
		/// unpacked here by position and cast to a fixed type, so the order and types of the array
		/// entries must match the corresponding case exactly, or the cast throws at run time
		/// instead of at compile time.
		/// </summary>
		internal static object Execute_s_LocalMemberCall(object obj, AsyncOperation asyncOp, int commandId, params object[] passedArgs)
		{
			// The owner passed to AsyncHelper.RunAsync is always "this" in the starters
			// above, so the object is cast back to FileSystem to reach the instance Sync methods.
			FileSystem itemObject = (FileSystem)obj;
			// Any id not matched by a case falls through to the ArgumentException at the end, so
			// adding a new command id also requires adding a case here.
			switch ((FileSystem.FileSystem_s_LocalMemberCallIds)commandId)
			{
				// The None id does no work and completes with a null result.
				case FileSystem_s_LocalMemberCallIds.None:
					return null;
				case FileSystem_s_LocalMemberCallIds.CreateDirectory:
					itemObject.CreateDirectorySync((string)passedArgs[0], null, asyncOp);
					return null;
				case FileSystem_s_LocalMemberCallIds.Rename:
					itemObject.RenameSync((string)passedArgs[0], (string)passedArgs[1], null, asyncOp);
					return null;
				case FileSystem_s_LocalMemberCallIds.SetLastWriteTime:
					itemObject.SetLastWriteTimeSync((string)passedArgs[0], (DateTime)passedArgs[1], asyncOp);
					return null;
				case FileSystem_s_LocalMemberCallIds.GetLastWriteTime:
					return itemObject.GetLastWriteTimeSync((string)passedArgs[0], asyncOp);
				case FileSystem_s_LocalMemberCallIds.SetCurrentDirectory:
					itemObject.SetCurrentDirectorySync((string)passedArgs[0], asyncOp);
					return null;
				case FileSystem_s_LocalMemberCallIds.GetCurrectDirectory:
					return itemObject.GetCurrentDirectorySync(asyncOp);
				case FileSystem_s_LocalMemberCallIds.DeleteFile:
					itemObject.DeleteFileSync((string)passedArgs[0], null, asyncOp);
					return null;
				case FileSystem_s_LocalMemberCallIds.DeleteDirectory:
					itemObject.DeleteDirectorySync((string)passedArgs[0], null, asyncOp);
					return null;
#if UNSTARTED_COMMANDS // left out of the build: no starter passes this id, and the worker it names is in no part
				case FileSystem_s_LocalMemberCallIds.MoveDirectoryWithoutFileSystems:
					// The last three arguments are supplied here rather than taken from the array:
					// a literal 0, false and the async operation, so the caller's array holds only
					// the first five values.
					return itemObject.MoveDirectorySync((string)passedArgs[0], (bool)passedArgs[1], (IEnumerable)passedArgs[2], (bool)passedArgs[3], 
						(MultiFileOperationOptions)passedArgs[4], 0, false, asyncOp);
#endif
                case FileSystem_s_LocalMemberCallIds.DirectoryExists:
                    return itemObject.DirectoryExistsSync((string)passedArgs[0], asyncOp);
                case FileSystem_s_LocalMemberCallIds.FileExists:
                    return itemObject.FileExistsSync((string)passedArgs[0], asyncOp);
                case FileSystem_s_LocalMemberCallIds.FileExistsWithFilterArgs:
                    return itemObject.FileExistsSync((string)passedArgs[0], (SearchCondition)passedArgs[1], asyncOp);
				case FileSystem_s_LocalMemberCallIds.GetFileLength:
					return itemObject.GetFileLengthSync((string)passedArgs[0], asyncOp);
				case FileSystem_s_LocalMemberCallIds.GetItemInfo:
					return itemObject.GetItemInfoSync((string)passedArgs[0], (GetItemInfoParts)passedArgs[1], asyncOp);
				case FileSystem_s_LocalMemberCallIds.ListDirectory:
					// The starter puts the same path into both the first and second slot, so both
					// string parameters receive the caller's path; the fourth slot is the flags
					// value already cast to ListDirFlags by the starter.
					return itemObject.ListDirectorySync((string)passedArgs[0], (string)passedArgs[1], (SearchCondition)passedArgs[2], 
						(ListDirFlags)passedArgs[3], asyncOp);
				case FileSystem_s_LocalMemberCallIds.ListName:
					return itemObject.ListNameSync((string)passedArgs[0], (SearchCondition)passedArgs[1], asyncOp);
#if UNSTARTED_COMMANDS // left out of the build: no starter passes this id, and the worker it names is in no part
				case FileSystem_s_LocalMemberCallIds.ForEachFile:
					return itemObject.ForEachFileSync((string)passedArgs[0], (bool)passedArgs[1], (SearchConditionFileTypes)passedArgs[2], 
						(SearchCondition)passedArgs[3], (FileFoundDelegate)passedArgs[4], asyncOp);
                case FileSystem_s_LocalMemberCallIds.ForEachDirectory:
                    return itemObject.ForEachDirectorySync((string)passedArgs[0], (bool)passedArgs[1], (SearchCondition)passedArgs[2],
                        asyncOp);
#endif
				case FileSystem_s_LocalMemberCallIds.GetFileChecksum:
					return itemObject.GetFileChecksumSync((FileChecksumType)passedArgs[0], (string)passedArgs[1], (long)passedArgs[2], 
						(long)passedArgs[3], asyncOp);
#if UNSTARTED_COMMANDS // left out of the build: no starter passes this id, and the worker it names is in no part
				case FileSystem_s_LocalMemberCallIds.MoveDirectory:
					// This case calls a static overload and takes both the source and destination
					// FileSystem from the argument array, so it does not use the instance that
					// queued the command; 0 and false are appended here as in the other move case.
					return MoveDirectorySync((FileSystem)passedArgs[0], (string)passedArgs[1], (bool)passedArgs[2], 
						(IEnumerable)passedArgs[3], (FileSystem)passedArgs[4], (string)passedArgs[5], (TransferOptions)passedArgs[6], 0, false, asyncOp);
				case FileSystem_s_LocalMemberCallIds.WriteWriteFileContentFromRemoteFileSystem:
					// Static call; the source and destination are both given in the array, and the
					// two trailing long values follow the FileInfoBase and path, in that order.
					return WriteWriteFileContentFromRemoteFileSystem((System.IO.Stream)passedArgs[0], (long)passedArgs[1], 
						(FileSystem)passedArgs[2], (FileInfoBase)passedArgs[3], (string)passedArgs[4], (long)passedArgs[5], (long)passedArgs[6], 
                        asyncOp);
#endif
				case FileSystem_s_LocalMemberCallIds.CopyTo1:
				{
					FileInfoBase srcFileInf = (FileInfoBase)passedArgs[0];
					FileInfoBase destFileInf = (FileInfoBase)passedArgs[1];
					// CopyTo1 takes both file systems from the FileInfoBase objects themselves,
					// not from the instance that queued the command, so source and destination may
					// belong to different FileSystem objects. An offset of 0 for both ends and a
					// count of -1 are passed, which the other whole-file copy cases also use, as
					// opposed to the ranged cases that pass explicit offsets and count.
					ProgressFileItem item = FileSystemTransferStatistics.CreateStreamItem(asyncOp, srcFileInf.FileSystem, srcFileInf, null, null, 0, destFileInf.FileSystem,
						destFileInf, null, null, 0, -1);
					return CopyToSync(item, asyncOp);
				}
				case FileSystem_s_LocalMemberCallIds.CopyTo2:
				{
					FileInfoBase srcFileInf = (FileInfoBase)passedArgs[0];
					FileSystem destFileSys = (FileSystem)passedArgs[1];
					string destFilePath = (string)passedArgs[2];
					// CopyTo2 uses this instance as the source file system and a destination given
					// by file system plus path, since no destination FileInfoBase exists yet.
					ProgressFileItem item = FileSystemTransferStatistics.CreateStreamItem(asyncOp, itemObject, srcFileInf, null, null, 0, destFileSys,
						null, destFilePath, null, 0, -1);
					return CopyToSync(item, asyncOp);
				}
				case FileSystem_s_LocalMemberCallIds.CopyTo3:
				{
					string srcFilePath = (string)passedArgs[0];
					FileSystem destFileSys = (FileSystem)passedArgs[1];
					string destFilePath = (string)passedArgs[2];
					// CopyTo3 is the same as CopyTo2 but the source is a path instead of a
					// FileInfoBase, so the FileInfoBase slot is null and the path slot is set.
					ProgressFileItem item = FileSystemTransferStatistics.CreateStreamItem(asyncOp, itemObject, null, srcFilePath, null, 0, destFileSys,
						null, destFilePath, null, 0, -1);
					return CopyToSync(item, asyncOp);
				}
				case FileSystem_s_LocalMemberCallIds.CopyTo4:
				{
					FileInfoBase srcFileInf = (FileInfoBase)passedArgs[0];
					// In the ranged copy cases the count sits in the second array slot, before the
					// destination, while the two offsets come last; a mismatch with the starter's
					// array order would cast the wrong value.
					long count = (long)passedArgs[1];
					FileInfoBase destFileInf = (FileInfoBase)passedArgs[2];
					long srcOffset = (long)passedArgs[3];
					long destOffset = (long)passedArgs[4];
					// The destination file system is taken from the destination FileInfoBase,
					// while the source file system is this instance, not srcFileInf.FileSystem as
					// in CopyTo1.
					ProgressFileItem item = FileSystemTransferStatistics.CreateStreamItem(asyncOp, itemObject, srcFileInf, null, null, srcOffset, destFileInf.FileSystem,
						destFileInf, null, null, destOffset, count);
					return CopyToSync(item, asyncOp);
				}
				case FileSystem_s_LocalMemberCallIds.CopyTo5:
				{
					FileInfoBase srcFileInf = (FileInfoBase)passedArgs[0];
					long count = (long)passedArgs[1];
					FileSystem destFileSys = (FileSystem)passedArgs[2];
					string destFilePath = (string)passedArgs[3];
					long srcOffset = (long)passedArgs[4];
					long destOffset = (long)passedArgs[5];
					// Same layout as CopyTo4 but the destination is a file system plus path, so
					// the destination FileInfoBase slot is null.
					ProgressFileItem item = FileSystemTransferStatistics.CreateStreamItem(asyncOp, itemObject, srcFileInf, null, null, srcOffset, destFileSys,
						null, destFilePath, null, destOffset, count);
					return CopyToSync(item, asyncOp);
				}
				case FileSystem_s_LocalMemberCallIds.CopyTo6:
				{
					string srcFilePath = (string)passedArgs[0];
					long count = (long)passedArgs[1];
					FileSystem destFileSys = (FileSystem)passedArgs[2];
					string destFilePath = (string)passedArgs[3];
					long srcOffset = (long)passedArgs[4];
					long destOffset = (long)passedArgs[5];
					// Same as CopyTo5 with a source path instead of a source FileInfoBase.
					ProgressFileItem item = FileSystemTransferStatistics.CreateStreamItem(asyncOp, itemObject, null, srcFilePath, null, srcOffset, destFileSys,
						null, destFilePath, null, destOffset, count);
					return CopyToSync(item, asyncOp);
				}
				case FileSystem_s_LocalMemberCallIds.CopyTo7:
				{
					FileInfoBase srcFileInf = (FileInfoBase)passedArgs[0];
					long count = (long)passedArgs[1];
					System.IO.Stream destStream = (System.IO.Stream)passedArgs[2];
					long srcOffset = (long)passedArgs[3];
					long destOffset = (long)passedArgs[4];
					// CopyTo7 writes into a caller-supplied Stream, so every destination file
					// system, FileInfoBase and path slot is null and only the stream slot and
					// destination offset are set.
					ProgressFileItem item = FileSystemTransferStatistics.CreateStreamItem(asyncOp, itemObject, srcFileInf, null, null, srcOffset, null,
						null, null, destStream, destOffset, count);
					return CopyToSync(item, asyncOp);
				}
				case FileSystem_s_LocalMemberCallIds.CopyTo8:
				{
					string srcFilePath = (string)passedArgs[0];
					long count = (long)passedArgs[1];
					System.IO.Stream destStream = (System.IO.Stream)passedArgs[2];
					long srcOffset = (long)passedArgs[3];
					long destOffset = (long)passedArgs[4];
					// Same as CopyTo7 with a source path in place of the source FileInfoBase.
					ProgressFileItem item = FileSystemTransferStatistics.CreateStreamItem(asyncOp, itemObject, null, srcFilePath, null, srcOffset, null,
						null, null, destStream, destOffset, count);
					return CopyToSync(item, asyncOp);
				}
				case FileSystem_s_LocalMemberCallIds.QuickSync:
					// QuickSync is static and receives both file systems in the array; it returns
					// no value, so the command completes with null.
					QuickSyncImpl((FileSystem)passedArgs[0], (FileSystem)passedArgs[1], (string)passedArgs[2], (string)passedArgs[3],
						(bool)passedArgs[4], (QuickSyncOptions)passedArgs[5], asyncOp);
					return null;
				case FileSystem_s_LocalMemberCallIds.Search:
					return itemObject.SearchImpl((string)passedArgs[0], (bool)passedArgs[1], (SearchConditionFileTypes)passedArgs[2],
						(SearchCondition)passedArgs[3], (FileFoundDelegate)passedArgs[4], asyncOp);
				case FileSystem_s_LocalMemberCallIds.GetDirectorySize:
					return itemObject.GetDirectorySizeImpl((string)passedArgs[0], (bool)passedArgs[1], (SearchCondition)passedArgs[2], asyncOp);
				case FileSystem_s_LocalMemberCallIds.Delete:
					return itemObject.DeleteInternal((string)passedArgs[0], (bool)passedArgs[1], (IEnumerable)passedArgs[2], (bool)passedArgs[3],
						(MultiFileOperationOptions)passedArgs[4], 0, false, asyncOp);
			}
			// Reached only for an id with no case above, including ids cast from integers outside
			// the enum's defined values.
			throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", commandId, "FileSystem"));
		}
	}
}
