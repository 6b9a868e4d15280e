using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ComponentPro.IO
{
    /// <summary>
    /// Provides basic file and directory operations in a robust and device-independent fashion.
    /// </summary>
    public abstract partial class FileSystem
        : IDisposable, IAsyncOperationOwner
    {
        #region Asynchronous Methods

        #region FileExists

        /// <summary>
        /// Asynchronously determines if the specified file exists.
        /// </summary>
        /// <param name="filePath">The full path of the file.</param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<bool> FileExistsAsync(string filePath, ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
        {
            // The path is validated on the calling thread, so an invalid path throws from this
            // call and not through the callback.
            ValidatePath(filePath, "filePath");
            // InvokeAsyncMethod is the dispatcher that runs the wrapped method named by the enum
            // value, with the remaining arguments passed as listed here.
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, AsyncWrappedMethod.FileExists,
                filePath);
        }

        /// <summary>
        /// Asynchronously determines if the specified file exists.
        /// </summary>
        /// <param name="filePath">The full path of the file.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<bool> FileExistsAsync(string filePath, object userState)
        {
            // With no callback given, completion is routed to OnFileExistsCompleted, so
            // subscribers to the event are notified instead.
            return FileExistsAsync(filePath, OnFileExistsCompleted, userState);
        }

        /// <summary>
        /// Asynchronously determines if the specified file exists.
        /// </summary>
        /// <param name="filePath">The full path of the file.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<bool> FileExistsAsync(string filePath)
        {
            // This is the same event-based completion as the overload above, with no user state.
            return FileExistsAsync(filePath, OnFileExistsCompleted, null);
        }

        /// <summary>
        /// Asynchronously determines if matching files exist in the specified directory.
        /// </summary>
        /// <param name="directoryPath">The full path of the directory.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
        {
            // The directory path is validated even though the search condition may be null,
            // because a null condition is valid and selects the default search.
            ValidatePath(directoryPath, "directoryPath");
            // This uses a different wrapped method from the single-file check, so the search
            // condition reaches the directory form.
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
                AsyncWrappedMethod.FileExistsInDirectory, directoryPath, searchCondition);
        }

        /// <summary>
        /// Asynchronously determines if matching files exist in the specified directory.
        /// </summary>
        /// <param name="directoryPath">The full path of the directory.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition, object userState)
        {
            // Completion is routed to OnFileExistsCompleted, the same handler the single-file
            // check uses, so one event covers both forms.
            return FileExistsAsync(directoryPath, searchCondition, OnFileExistsCompleted, userState);
        }

        /// <summary>
        /// Asynchronously determines if matching files exist in the specified directory.
        /// </summary>
        /// <param name="directoryPath">The full path of the directory.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<bool> FileExistsAsync(string directoryPath, SearchCondition searchCondition)
        {
            // This has event-based completion and no user state.
            return FileExistsAsync(directoryPath, searchCondition, OnFileExistsCompleted, null);
        }

        #endregion

        #region GetLastWriteTime

        /// <summary>
        /// Occurs when an asynchronous <b>GetLastWriteTimeAsync</b> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetLastWriteTimeAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<DateTime> GetLastWriteTimeCompleted;

        /// <summary>
        /// Raises the <see cref="GetLastWriteTimeCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The data associated with the event that is to be raised.</param>
        protected virtual void OnGetLastWriteTimeCompleted(object sender, ExtendedAsyncCompletedEventArgs<DateTime> e)
        {
            // The handler is copied to a local variable first. A subscriber that removes itself on
            // another thread between the null check and the call then cannot cause a null
            // reference.
            ExtendedAsyncCompletedEventHandler<DateTime> h = GetLastWriteTimeCompleted;
            if (h != null)
                h(sender, e);
        }

        /// <summary>
        /// Asynchronously gets the last time that an item was written.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<DateTime> GetLastWriteTimeAsync(string path, ExtendedAsyncCompletedEventHandler<DateTime> callback,
            object userState)
        {
            // The path is checked synchronously, so an invalid argument never reaches the wrapped
            // method.
            ValidatePath(path, "path");
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
                AsyncWrappedMethod.GetLastWriteTime, path);
        }

        /// <summary>
        /// Asynchronously gets the last time that an item was written.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<DateTime> GetLastWriteTimeAsync(string path, object userState)
        {
            // With no callback given, completion goes to OnGetLastWriteTimeCompleted, which raises
            // GetLastWriteTimeCompleted.
            return GetLastWriteTimeAsync(path, OnGetLastWriteTimeCompleted, userState);
        }

        /// <summary>
        /// Asynchronously gets the last time that an item was written.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<DateTime> GetLastWriteTimeAsync(string path)
        {
            // This has event-based completion and no user state.
            return GetLastWriteTimeAsync(path, OnGetLastWriteTimeCompleted, null);
        }

        #endregion

        #region GetFileLength

        /// <summary>
        /// Occurs when an asynchronous <b>GetFileLengthAsync</b> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetFileLengthAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<Int64> GetFileLengthCompleted;

        /// <summary>
        /// Raises the <see cref="GetFileLengthCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The data associated with the event that is to be raised.</param>
        protected virtual void OnGetFileLengthCompleted(object sender, ExtendedAsyncCompletedEventArgs<Int64> e)
        {
            // The local copy guards against the event becoming null between the check and the
            // invocation.
            ExtendedAsyncCompletedEventHandler<Int64> h = GetFileLengthCompleted;
            if (h != null)
                h(sender, e);
        }

        /// <summary>
        /// Asynchronously gets the length of a file in bytes.
        /// </summary>
        /// <param name="filePath">The full path of the file.</param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<Int64> GetFileLengthAsync(string filePath, ExtendedAsyncCompletedEventHandler<Int64> callback,
            object userState)
        {
            // Validation runs before scheduling, so an invalid path throws here rather than in the
            // callback.
            ValidatePath(filePath, "filePath");
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
                AsyncWrappedMethod.GetFileLength, filePath);
        }

        /// <summary>
        /// Asynchronously gets the length of a file in bytes.
        /// </summary>
        /// <param name="filePath">The full path of the file.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<Int64> GetFileLengthAsync(string filePath, object userState)
        {
            // Completion is raised through the GetFileLengthCompleted event.
            return GetFileLengthAsync(filePath, OnGetFileLengthCompleted, userState);
        }

        /// <summary>
        /// Asynchronously gets the length of a file in bytes.
        /// </summary>
        /// <param name="filePath">The full path of the file.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<Int64> GetFileLengthAsync(string filePath)
        {
            // This has event-based completion and no user state.
            return GetFileLengthAsync(filePath, OnGetFileLengthCompleted, null);
        }

        #endregion

        #region GetFileInfo

        /// <summary>
        /// Occurs when an asynchronous <b>GetFileInfoAsync</b> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetFileInfoAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<AbstractFileInfo> GetFileInfoCompleted;

        /// <summary>
        /// Raises the <see cref="GetFileInfoCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The data associated with the event that is to be raised.</param>
        protected virtual void OnGetFileInfoCompleted(object sender, ExtendedAsyncCompletedEventArgs<AbstractFileInfo> e)
        {
            // The handler is read once, so the check and the call see the same delegate.
            ExtendedAsyncCompletedEventHandler<AbstractFileInfo> h = GetFileInfoCompleted;
            if (h != null)
                h(sender, e);
        }

        /// <summary>
        /// Asynchronously gets the properties of the specified file or directory.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<AbstractFileInfo> GetFileInfoAsync(string path, ExtendedAsyncCompletedEventHandler<AbstractFileInfo> callback, object userState)
        {
            // The path may name a file or a directory. It is validated the same way for both.
            ValidatePath(path, "path");
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
                AsyncWrappedMethod.GetFileInfo, path);
        }

        /// <summary>
        /// Asynchronously gets the properties of the specified file or directory.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<AbstractFileInfo> GetFileInfoAsync(string path, object userState)
        {
            // Completion goes to the GetFileInfoCompleted event.
            return GetFileInfoAsync(path, OnGetFileInfoCompleted, userState);
        }

        /// <summary>
        /// Asynchronously gets the properties of the specified file or directory.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<AbstractFileInfo> GetFileInfoAsync(string path)
        {
            // This has event-based completion and no user state.
            return GetFileInfoAsync(path, OnGetFileInfoCompleted, null);
        }

        #endregion

        #region ListDirectory

        /// <summary>
        /// Occurs when an asynchronous <b>ListDirectoryAsync</b> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ListDirectoryAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<FileInfoCollection> ListDirectoryCompleted;

        /// <summary>
        /// Raises the <see cref="ListDirectoryCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The data associated with the event that is to be raised.</param>
        protected virtual void OnListDirectoryCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileInfoCollection> e)
        {
            // The handler is copied to a local variable so that unsubscribing on another thread
            // cannot null it mid-call.
            ExtendedAsyncCompletedEventHandler<FileInfoCollection> h = ListDirectoryCompleted;
            if (h != null)
                h(sender, e);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <param name="alwaysIncludeDirectories">If true, then <b>searchCondition</b> will be ignored for all sub-directories (i.e. they will always be yielded); otherwise, for each directory the search condition should also be met for the directory to be yielded.</param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, bool alwaysIncludeDirectories, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
        {
            // No path validation is done here, because a null path is allowed and means the
            // logical drives are listed. Adding ValidatePath would break every overload below that
            // passes null.
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
                AsyncWrappedMethod.ListDirectory, path, searchCondition, alwaysIncludeDirectories);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <param name="alwaysIncludeDirectories">If true, then <b>searchCondition</b> will be ignored for all sub-directories (i.e. they will always be yielded); otherwise, for each directory the search condition should also be met for the directory to be yielded.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, bool alwaysIncludeDirectories, object userState)
        {
            // Completion goes to the ListDirectoryCompleted event, with the caller's user state.
            return ListDirectoryAsync(path, searchCondition, alwaysIncludeDirectories, OnListDirectoryCompleted, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <param name="alwaysIncludeDirectories">If true, then <b>searchCondition</b> will be ignored for all sub-directories (i.e. they will always be yielded); otherwise, for each directory the search condition should also be met for the directory to be yielded.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, bool alwaysIncludeDirectories)
        {
            return ListDirectoryAsync(path, searchCondition, alwaysIncludeDirectories, OnListDirectoryCompleted, null);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
        {
            // Directories are not always included by default, so each sub-directory has to meet
            // the search condition to be yielded.
            return ListDirectoryAsync(path, searchCondition, false, callback, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition, object userState)
        {
            // The call goes through the callback overload, which fixes alwaysIncludeDirectories to
            // false.
            return ListDirectoryAsync(path, searchCondition, OnListDirectoryCompleted, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, SearchCondition searchCondition)
        {
            // This has event-based completion, no user state, and alwaysIncludeDirectories false.
            return ListDirectoryAsync(path, searchCondition, OnListDirectoryCompleted, null);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
        {
            // The cast to SearchCondition picks the overload that takes a search condition.
            // Without it, a bare null could also match the overloads taking a callback or an
            // object, and the call would be ambiguous.
            return ListDirectoryAsync(path, (SearchCondition)null, false, callback, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(string path, object userState)
        {
            // The cast keeps the null bound to the search condition parameter rather than to
            // another overload with the same number of arguments.
            return ListDirectoryAsync(path, (SearchCondition)null, false, OnListDirectoryCompleted, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(string path)
        {
            // A null search condition with alwaysIncludeDirectories false gives the default
            // listing described for a null condition.
            return ListDirectoryAsync(path, (SearchCondition)null, false, OnListDirectoryCompleted, null);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
        {
            // A null path lists the logical drives, and the cast keeps the null search condition
            // bound to the right overload.
            return ListDirectoryAsync(null, (SearchCondition)null, false, callback, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(object userState)
        {
            // This has the same null path and null condition as the callback form, but completion
            // is reported through the ListDirectoryCompleted event.
            return ListDirectoryAsync(null, (SearchCondition)null, false, OnListDirectoryCompleted, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync()
        {
            // This is the call with no arguments. It lists the logical drives, reports through the
            // event and carries no user state.
            return ListDirectoryAsync(null, (SearchCondition)null, false, OnListDirectoryCompleted, null);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
        {
            // The path is null here, so the search condition is applied to the logical drive
            // listing.
            return ListDirectoryAsync(null, searchCondition, false, callback, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition, object userState)
        {
            // The path is null via the callback overload, so the logical drives are searched.
            return ListDirectoryAsync(searchCondition, OnListDirectoryCompleted, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<FileInfoCollection> ListDirectoryAsync(SearchCondition searchCondition)
        {
            // This has the same null path, with completion through the event and no user state.
            return ListDirectoryAsync(searchCondition, OnListDirectoryCompleted, null);
        }

        #endregion

        #region ListName

        /// <summary>
        /// Occurs when an asynchronous <b>ListNameAsync</b> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ListNameAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<string[]> ListNameCompleted;

        /// <summary>
        /// Raises the <see cref="ListNameCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The data associated with the event that is to be raised.</param>
        protected virtual void OnListNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string[]> e)
        {
            // The handler is read once into a local variable, so the null check and the call use
            // the same delegate.
            ExtendedAsyncCompletedEventHandler<string[]> h = ListNameCompleted;
            if (h != null)
                h(sender, e);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<string[]> ListNameAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
        {
            // As with ListDirectory, the path is not validated, so a null path can select the
            // logical drives.
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
                AsyncWrappedMethod.ListName, path, searchCondition);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<string[]> ListNameAsync(string path, SearchCondition searchCondition, object userState)
        {
            // Completion goes to the ListNameCompleted event.
            return ListNameAsync(path, searchCondition, OnListNameCompleted, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="searchCondition">The <see cref="SearchCondition"/> that determines which directories and files will be stepped into, and which files will be yielded. When this parameter is <b>null</b>, all nested sub-directories and their files will be yielded, meanwhile the root directory itself will be excluded. </param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<string[]> ListNameAsync(string path, SearchCondition searchCondition)
        {
            // This has event-based completion and no user state.
            return ListNameAsync(path, searchCondition, OnListNameCompleted, null);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<string[]> ListNameAsync(string path, ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
        {
            // A null search condition means no filter is applied, as described for the parameter.
            return ListNameAsync(path, null, callback, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<string[]> ListNameAsync(string path, object userState)
        {
            // No search condition is applied, and completion goes to the event.
            return ListNameAsync(path, OnListNameCompleted, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="path">The full path of the directory. When a null reference is passed, logical drives will be listed.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<string[]> ListNameAsync(string path)
        {
            // This has a null condition, event-based completion and no user state.
            return ListNameAsync(path, OnListNameCompleted, null);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<string[]> ListNameAsync(ExtendedAsyncCompletedEventHandler<string[]> callback, object userState)
        {
            // The first argument is a null path, with no search condition applied.
            return ListNameAsync(null, callback, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<string[]> ListNameAsync(object userState)
        {
            // The null path selects the logical drives, and completion goes to the event.
            return ListNameAsync(null, OnListNameCompleted, userState);
        }

        /// <summary>
        /// Asynchronously gets all chidren files and/or sub-directories of the specified directory.
        /// </summary>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<string[]> ListNameAsync()
        {
            // The cast to string selects the (path, callback, userState) overload. A bare null
            // would also fit the (SearchCondition, object) shape.
            return ListNameAsync((string)null, OnListNameCompleted, null);
        }

        #endregion

        #region Rename

        /// <summary>
        /// Occurs when an asynchronous <b>RenameAsync</b> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous RenameAsync operation completes.")]
        public event AsyncCompletedEventHandler RenameCompleted;

        /// <summary>
        /// Raises the <see cref="RenameCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The data associated with the event that is to be raised.</param>
        protected virtual void OnRenameCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The local copy keeps the null check and the invocation consistent under concurrent
            // unsubscription.
            AsyncCompletedEventHandler h = RenameCompleted;
            if (h != null)
                h(sender, e);
        }

        /// <summary>
        /// Asynchronously renames a file or a directory.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <param name="newPath">The new full path of the item.
        /// <para>If the new name has a different directory name, then the item will be moved to that path.</para>
        /// <para>If the new name has no path information and only a file/directory name, then the item will be renamed in its original directory.</para></param>
        /// <param name="callback">The <see cref="AsyncCompletedEventHandler"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task RenameAsync(string path, string newPath, AsyncCompletedEventHandler callback, object userState)
        {
            ValidatePath(path, "path");
            // Both paths are validated before anything is scheduled, so an invalid new path throws
            // before the rename starts. The item is never left half processed because of a bad
            // argument.
            ValidatePath(newPath, "newPath");
            // The old path is passed before the new one. The wrapped rename depends on that order.
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, AsyncWrappedMethod.Rename,
                path, newPath);
        }

        /// <summary>
        /// Asynchronously renames a file or a directory.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <param name="newPath">The new full path of the item.
        /// <para>If the new name has a different directory name, then the item will be moved to that path.</para>
        /// <para>If the new name has no path information and only a file/directory name, then the item will be renamed in its original directory.</para></param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task RenameAsync(string path, string newPath, object userState)
        {
            // Completion goes to the RenameCompleted event. That event carries no result value,
            // only the completion state.
            return RenameAsync(path, newPath, OnRenameCompleted, userState);
        }

        /// <summary>
        /// Asynchronously renames a file or a directory.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <param name="newPath">The new full path of the item.
        /// <para>If the new name has a different directory name, then the item will be moved to that path.</para>
        /// <para>If the new name has no path information and only a file/directory name, then the item will be renamed in its original directory.</para></param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task RenameAsync(string path, string newPath)
        {
            // This has event-based completion and no user state.
            return RenameAsync(path, newPath, OnRenameCompleted, null);
        }

        #endregion

        #region SetLastWriteTime

        /// <summary>
        /// Occurs when an asynchronous <b>SetLastWriteTimeAsync</b> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous SetLastWriteTimeAsync operation completes.")]
        public event AsyncCompletedEventHandler SetLastWriteTimeCompleted;

        /// <summary>
        /// Raises the <see cref="SetLastWriteTimeCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The data associated with the event that is to be raised.</param>
        protected virtual void OnSetLastWriteTimeCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The handler is read once, which avoids a race with unsubscription between the check
            // and the call.
            AsyncCompletedEventHandler h = SetLastWriteTimeCompleted;
            if (h != null)
                h(sender, e);
        }

        /// <summary>
        /// Asynchronously sets the last time that an item was written.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <param name="newDateTime">The new date and time of the item.</param>
        /// <param name="callback">The <see cref="AsyncCompletedEventHandler"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task SetLastWriteTimeAsync(string path, DateTime newDateTime, AsyncCompletedEventHandler callback, object userState)
        {
            ValidatePath(path, "path");
            // Only the path is validated. The date and time is passed to the wrapped method as
            // given.
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
                AsyncWrappedMethod.SetLastWriteTime, path, newDateTime);
        }

        /// <summary>
        /// Asynchronously sets the last time that an item was written.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <param name="newDateTime">The new date and time of the item.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task SetLastWriteTimeAsync(string path, DateTime newDateTime, object userState)
        {
            // Completion goes to the SetLastWriteTimeCompleted event.
            return SetLastWriteTimeAsync(path, newDateTime, OnSetLastWriteTimeCompleted, userState);
        }

        /// <summary>
        /// Asynchronously sets the last time that an item was written.
        /// </summary>
        /// <param name="path">The full path of the file or the directory.</param>
        /// <param name="newDateTime">The new date and time of the item.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task SetLastWriteTimeAsync(string path, DateTime newDateTime)
        {
            // This has event-based completion and no user state.
            return SetLastWriteTimeAsync(path, newDateTime, OnSetLastWriteTimeCompleted, null);
        }

        #endregion

        #region GetFileChecksum

        /// <summary>
        /// Occurs when an asynchronous <b>GetFileChecksumAsync</b> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetFileChecksumAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<String> GetFileChecksumCompleted;

        /// <summary>
        /// Raises the <see cref="GetFileChecksumCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The data associated with the event that is to be raised.</param>
        protected virtual void OnGetFileChecksumCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
        {
            // The local copy of the delegate avoids a null reference if the last subscriber leaves
            // during the raise.
            ExtendedAsyncCompletedEventHandler<string> h = GetFileChecksumCompleted;
            if (h != null)
                h(sender, e);
        }

        /// <summary>
        /// Computes the checksum of the whole file or a portion of the file using certain hash algorithm.
        /// </summary>
        /// <param name="type">The algorithm to use for computing the checksum.</param>
        /// <param name="path">The path of the file to compute its checksum.</param>
        /// <param name="offset">The offset to start computing the checksum at.</param>
        /// <param name="length">
        /// The number of bytes to include in computing the checksum starting from <paramref name="offset"/>.
        ///<para>When this value is -1, then the data starting from <paramref name="offset"/> to the end of the file are checksummed.</para></param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<String> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length,
            ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            // The path is checked before the range, so when both are bad the path error is the one
            // reported.
            ValidatePath(path, "path");

            // Offset and length are checked on the calling thread, so a bad range throws at once
            // instead of surfacing in the completion handler. The documented value -1 for length
            // means "to the end of the file" and has to pass this check.
            ValidationHelper.ValidateOffsetLength(offset, "offset", length, "count");
            // The algorithm, path, offset and length go to the wrapped method in this order. The
            // handler that unpacks them depends on that order.
            return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod,
                AsyncWrappedMethod.GetFileChecksum, type, path, offset, length);
        }

        /// <summary>
        /// Computes the checksum of the whole file or a portion of the file using certain hash algorithm.
        /// </summary>
        /// <param name="type">The algorithm to use for computing the checksum.</param>
        /// <param name="path">The path of the file to compute its checksum.</param>
        /// <param name="offset">The offset to start computing the checksum at.</param>
        /// <param name="length">
        /// The number of bytes to include in computing the checksum starting from <paramref name="offset"/>.
        ///<para>When this value is -1, then the data starting from <paramref name="offset"/> to the end of the file are checksummed.</para></param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<String> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length, object userState)
        {
            // Completion goes to the GetFileChecksumCompleted event, with the range kept as given.
            return GetFileChecksumAsync(type, path, offset, length, OnGetFileChecksumCompleted, userState);
        }

        /// <summary>
        /// Computes the checksum of the whole file or a portion of the file using certain hash algorithm.
        /// </summary>
        /// <param name="type">The algorithm to use for computing the checksum.</param>
        /// <param name="path">The path of the file to compute its checksum.</param>
        /// <param name="offset">The offset to start computing the checksum at.</param>
        /// <param name="length">
        /// The number of bytes to include in computing the checksum starting from <paramref name="offset"/>.
        ///<para>When this value is -1, then the data starting from <paramref name="offset"/> to the end of the file are checksummed.</para></param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<String> GetFileChecksumAsync(FileChecksumType type, string path, long offset, long length)
        {
            // This has event-based completion and no user state, and the range is still validated.
            return GetFileChecksumAsync(type, path, offset, length, OnGetFileChecksumCompleted, null);
        }

        /// <summary>
        /// Computes the checksum of the whole file or a portion of the file using certain hash algorithm.
        /// </summary>
        /// <param name="type">The algorithm to use for computing the checksum.</param>
        /// <param name="path">The path of the file to compute its checksum.</param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<String> GetFileChecksumAsync(FileChecksumType type, string path,
            ExtendedAsyncCompletedEventHandler<string> callback, object userState)
        {
            // An offset of 0 with a length of -1 selects the whole file, following the length rule
            // in the summary. For example, a 1,000-byte file is checksummed over bytes 0 through
            // 999.
            return GetFileChecksumAsync(type, path, 0, -1, callback, userState);
        }

        /// <summary>
        /// Computes the checksum of the whole file or a portion of the file using certain hash algorithm.
        /// </summary>
        /// <param name="type">The algorithm to use for computing the checksum.</param>
        /// <param name="path">The path of the file to compute its checksum.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<String> GetFileChecksumAsync(FileChecksumType type, string path, object userState)
        {
            // The whole file is checksummed, with completion through the event.
            return GetFileChecksumAsync(type, path, OnGetFileChecksumCompleted, userState);
        }

        /// <summary>
        /// Computes the checksum of the whole file or a portion of the file using certain hash algorithm.
        /// </summary>
        /// <param name="type">The algorithm to use for computing the checksum.</param>
        /// <param name="path">The path of the file to compute its checksum.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public Task<String> GetFileChecksumAsync(FileChecksumType type, string path)
        {
            // The whole file is checksummed, with event-based completion and no user state.
            return GetFileChecksumAsync(type, path, OnGetFileChecksumCompleted, null);
        }

        #endregion

        #region CopyTo

        /// <summary>
        /// Occurs when an asynchronous <b>CopyToAsync</b> operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous CopyToAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<Int64> CopyToCompleted;

        /// <summary>
        /// Raises the <see cref="CopyToCompleted"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The data associated with the event that is to be raised.</param>
        protected virtual void OnCopyToCompleted(object sender, ExtendedAsyncCompletedEventArgs<Int64> e)
        {
            // The handler is read into a local variable first. Because the raise is virtual,
            // overrides that skip the base call also skip every subscriber.
            ExtendedAsyncCompletedEventHandler<Int64> h = CopyToCompleted;
            if (h != null)
                h(sender, e);
        }

        /// <summary>
        /// Copies a file or a directory tree.
        /// </summary>
        /// <param name="sourceFile">The file to copy.</param>
        /// <param name="destinationFile">The file to copy to.</param>
        /// <param name="callback">The <see cref="ExtendedAsyncCompletedEventHandler{T}"/> delegate that represents the callback method to invoke when the operation completes.</param>
        /// <param name="userState">A user-defined object that will be passed to the method invoked when the asynchronous operation completes.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        public static Task<Int64> CopyToAsync(AbstractFileInfo sourceFile, AbstractFileInfo destinationFile, ExtendedAsyncCompletedEventHandler<Int64> callback, object userState)
        {
            // A null owner is passed because a static method has no instance to tie the operation
            // to. The progress item still picks its async operation from the file systems of the
            // two files.
            return CopyToAsync(null, sourceFile, destinationFile, callback, userState);
        }

        /// <summary>
        /// Shared entry for copying. The public static overload reaches it with no owner, while
        /// members of this assembly can pass an owner so the operation is tracked by it.
        /// </summary>
        internal static Task<Int64> CopyToAsync(IAsyncOperationOwner caller, AbstractFileInfo sourceFile,
            AbstractFileInfo destinationFile, ExtendedAsyncCompletedEventHandler<Int64> callback, object userState)
        {
            // Both arguments are checked before any task is created. A null source or destination
            // therefore throws to the caller at once and is never reported through the callback or
            // the completion event.
            if (sourceFile == null)
                throw new ArgumentNullException("sourceFile");
            // The destination is checked here, before its FileSystem is read below. Without this
            // check a null destination would fail later with a less helpful exception.
            if (destinationFile == null)
                throw new ArgumentNullException("destinationFile");

            // Takes the async operation of the source file system, or the destination's if the
            // source has none. A copy between two backends therefore reports through whichever
            // side is already running an async operation, with the source side winning when both
            // are.
            AsyncOperation copyFileOperation = sourceFile.FileSystem.AsyncOperation ?? destinationFile.FileSystem.AsyncOperation;
            // Combines the source and destination into one progress item, so a single wrapped call
            // can drive the copy across both backends. The nulls, zeros and the trailing -1 go to
            // the merge unchanged. Keep their positions in step with the merge signature, because
            // the source and destination argument groups have the same shape and a shift would go
            // unnoticed.
            ProgressFileItem copyData = FileSystemTransferStatistics.Merge(copyFileOperation,
                sourceFile.FileSystem, sourceFile, null, null, 0, destinationFile.FileSystem, destinationFile, null, null, 0, -1);
            // Runs the copy helper under the caller handed in, which is null when the public
            // static overload is used. The copy data holds everything needed, so the second
            // wrapped argument is null.
            return AsyncHelper.RunAsync(caller, callback, userState, InvokeAsyncMethod,
                    AsyncWrappedMethod.CopyFileHelper, copyData, null);
        }

        #endregion

        #endregion
    }
}
