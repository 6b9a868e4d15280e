using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections;

namespace ComponentPro.IO
{
	//#################################################################
	//#                                                               #
	//#                  Partial FileSystem Class                     #
	//#                                                               #
	//#################################################################
	
	/// <summary>
	/// Provides methods to access and manage file systems.
	/// </summary>
	public abstract partial class FileSystem : IDisposable
	{
		#region Search methods and events

		#region Type-safe search async methods

		/// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates that a recursive is a file search or one.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
		/// <param name="searchCondition">The search condition to apply to the search.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <param name="callback">A AsyncCompletedEventHandler delegate that is invoked when the operation completes.</param>
		/// <param name="userState">An user-defined object that qualifies or contains information about an asynchronous search operation.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
		public Task<FileInfoCollection> SearchAsync(string directoryPath,
		                                            bool recursive, bool includesFiles, bool includesDirectories,
		                                            SearchCondition searchCondition, FileFoundDelegate fileFound,
	                                                ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
		{
			// The null check is done here, before the task is created, so a bad argument is thrown
			// to the caller and never reported through the callback.
			if (directoryPath == null)
				throw new ArgumentNullException("directoryPath");

			// true maps to RecursionMode.Recursive and false to RecursionMode.None. The argument
			// array order must match what SearchAsyncCore reads.
			return TaskUtil.CreateTask(this, callback, userState, SearchAsyncCore, 20,
			                           new object[]
			                               {
			                                   directoryPath, recursive ? RecursionMode.Recursive : RecursionMode.None,
			                                   includesFiles, includesDirectories, searchCondition, fileFound
			                               });
		}

        /// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates that a recursive is a file search or one.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
		/// <param name="searchCondition">The search condition to apply to the search.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <param name="userState">An user-defined object that qualifies or contains information about an asynchronous search operation.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
        public Task<FileInfoCollection> SearchAsync(string directoryPath,
                                                    bool recursive, bool includesFiles, bool includesDirectories,
                                                    SearchCondition searchCondition, FileFoundDelegate fileFound,
                                                    object userState)
		{
		    // Without an explicit callback, completion is reported through OnSearchCompleted,
		    // which raises the SearchCompleted event.
		    return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound,
		                       OnSearchCompleted, userState);
		}

        /// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates that a recursive is a file search or one.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
		/// <param name="searchCondition">The search condition to apply to the search.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
        public Task<FileInfoCollection> SearchAsync(string directoryPath,
                                                    bool recursive, bool includesFiles, bool includesDirectories,
                                                    SearchCondition searchCondition, FileFoundDelegate fileFound)
		{
		    return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound,
		                       OnSearchCompleted, null);
		}

		/// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates that a recursive is a file search or one.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
		/// <param name="searchPattern">
		/// The search string to match against the names of files and directories in path.
		/// This parameter can contain a combination of valid literal path and wildcard (* and ?) characters,
		/// but it doesn't support regular expressions; it doesn't take advantage of the extended properties
		/// of the file system that accepts file masks. Actual format of search pattern depends on the file system.
		/// </param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <param name="callback">A AsyncCompletedEventHandler delegate that is invoked when the operation completes.</param>
		/// <param name="userState">An user-defined object that qualifies or contains information about an asynchronous search operation.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
		public Task<FileInfoCollection> SearchAsync(string directoryPath,
		                                            bool recursive, bool includesFiles, bool includesDirectories,
		                                            string searchPattern, FileFoundDelegate fileFound,
	                                                ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
		{
		    // Only a null pattern becomes a null condition. An empty string still creates a
		    // NameSearchCondition, unlike Search, which treats an empty pattern as no condition.
		    return SearchAsync(
	            directoryPath, recursive, includesFiles, includesDirectories,
	            searchPattern == null ? null : new NameSearchCondition(searchPattern),
	            fileFound, callback, userState
	            );
		}

		/// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates that a recursive is a file search or one.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
		/// <param name="searchPattern">
		/// The search string to match against the names of files and directories in path.
		/// This parameter can contain a combination of valid literal path and wildcard (* and ?) characters,
		/// but it doesn't support regular expressions; it doesn't take advantage of the extended properties
		/// of the file system that accepts file masks. Actual format of search pattern depends on the file system.
		/// </param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <param name="userState">An user-defined object that qualifies or contains information about an asynchronous search operation.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
		public Task<FileInfoCollection> SearchAsync(string directoryPath,
		                                            bool recursive, bool includesFiles, bool includesDirectories,
                                                    string searchPattern, FileFoundDelegate fileFound,
                                                    object userState)
		{
            return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, 
                               searchPattern, fileFound, OnSearchCompleted, userState);
		}

		/// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates that a recursive is a file search or one.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
		/// <param name="searchPattern">
		/// The search string to match against the names of files and directories in path.
		/// This parameter can contain a combination of valid literal path and wildcard (* and ?) characters,
		/// but it doesn't support regular expressions; it doesn't take advantage of the extended properties
		/// of the file system that accepts file masks. Actual format of search pattern depends on the file system.
		/// </param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
        public Task<FileInfoCollection> SearchAsync(string directoryPath,
                                                    bool recursive, bool includesFiles, bool includesDirectories,
                                                    string searchPattern, FileFoundDelegate fileFound)
		{
		    return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchPattern,
		                       fileFound, OnSearchCompleted, null);
		}

		/// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates that a recursive is a file search or one.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <param name="callback">A AsyncCompletedEventHandler delegate that is invoked when the operation completes.</param>
		/// <param name="userState">An user-defined object that qualifies or contains information about an asynchronous search operation.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
		public Task<FileInfoCollection> SearchAsync(string directoryPath,
		                                            bool recursive, bool includesFiles, bool includesDirectories, FileFoundDelegate fileFound,
	                                                ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
		{
		    if (directoryPath == null)
				throw new ArgumentNullException("directoryPath");

			// The cast picks the SearchCondition overload, since a bare null would be ambiguous
			// with the string pattern overload.
			return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, (SearchCondition)null, fileFound, callback, userState);
		}

		/// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates that a recursive is a file search or one.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <param name="userState">An user-defined object that qualifies or contains information about an asynchronous search operation.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
        public Task<FileInfoCollection> SearchAsync(string directoryPath,
                                                    bool recursive, bool includesFiles, bool includesDirectories,
                                                    FileFoundDelegate fileFound, object userState)
		{
            return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, fileFound,
                               OnSearchCompleted, userState);
		}

        /// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates that a recursive is a file search or one.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
        public Task<FileInfoCollection> SearchAsync(string directoryPath,
                                                    bool recursive, bool includesFiles, bool includesDirectories, FileFoundDelegate fileFound)
		{
            return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, fileFound,
                               OnSearchCompleted, null);
		}
        
		/// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates whether to include the files and directories in subdirectories of the <paramref name="directoryPath"/> in the search.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
		/// <param name="searchCondition">The search condition to apply to the search.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <param name="callback">A AsyncCompletedEventHandler delegate that is invoked when the operation completes.</param>
		/// <param name="userState">An user-defined object that qualifies or contains information about an asynchronous search operation.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
		public Task<FileInfoCollection> SearchAsync(string directoryPath,
                                                    RecursionMode recursive, bool includesFiles, bool includesDirectories,
                                                    SearchCondition searchCondition, FileFoundDelegate fileFound,
                                                    ExtendedAsyncCompletedEventHandler<FileInfoCollection> callback, object userState)
		{
            if (directoryPath == null)
                throw new ArgumentNullException("directoryPath");

		    // Unlike the bool overload, the mode is passed through as given, so values other than
		    // None and Recursive reach SearchAsyncCore unchanged.
		    return TaskUtil.CreateTask(this, callback, userState, SearchAsyncCore, 20,
			                           new object[]
			                               {
			                                   directoryPath, recursive, includesFiles, includesDirectories, searchCondition,
			                                   fileFound
			                               });
		}

        /// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates whether to include the files and directories in subdirectories of the <paramref name="directoryPath"/> in the search.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
		/// <param name="searchCondition">The search condition to apply to the search.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <param name="userState">An user-defined object that qualifies or contains information about an asynchronous search operation.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
        public Task<FileInfoCollection> SearchAsync(string directoryPath,
                                                    RecursionMode recursive, bool includesFiles, bool includesDirectories,
                                                    SearchCondition searchCondition, FileFoundDelegate fileFound,
                                                    object userState)
        {
            return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound,
                               OnSearchCompleted, userState);
        }

        /// <summary>
		/// Begins an asynchronous operation to search files and directories in the specified directory path.
		/// </summary>
		/// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
		/// <param name="recursive">Indicates whether to include the files and directories in subdirectories of the <paramref name="directoryPath"/> in the search.</param>
		/// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
		/// <param name="includesDirectories">Whether to include directories in the search results. Default value is false if you're searching for files.</param>
		/// <param name="searchCondition">The search condition to apply to the search.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
		/// <returns>A task that represents the asynchronous search operation.</returns>
        public Task<FileInfoCollection> SearchAsync(string directoryPath,
                                                    RecursionMode recursive, bool includesFiles, bool includesDirectories,
                                                    SearchCondition searchCondition, FileFoundDelegate fileFound)
        {
            return SearchAsync(directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound,
                               OnSearchCompleted, null);
        }

		#endregion

	    /// <summary>
		/// Occurs when an asynchronous SearchAsync operation completes.
	    /// </summary>
	    [Description("Occurs when an asynchronous SearchAsync operation completes.")]
		public event ExtendedAsyncCompletedEventHandler<FileInfoCollection> SearchCompleted
		{
			// Handlers are added and removed with a compare-and-swap loop instead of a lock. If
			// another thread changes the field between the read and the swap, the loop retries
			// with the newer value, so no subscription is lost.
			add
			{
				// The first read of aq is only a starting guess. CompareExchange returns the value
				// actually found, and the loop keeps going until that matches what was combined
				// with.
				ExtendedAsyncCompletedEventHandler<FileInfoCollection> compareExchange = aq, comparand;

			    do
			    {
			        comparand = compareExchange;
				    var combination = (ExtendedAsyncCompletedEventHandler<FileInfoCollection>)Delegate.Combine(comparand, value);
				    compareExchange = Interlocked.CompareExchange(ref aq, combination, comparand);
			    } while (compareExchange != comparand);
			}
			// Removing works the same way as adding. Delegate.Remove returns the same list when
			// the handler is not present, so the swap succeeds without any change.
			remove
			{
                ExtendedAsyncCompletedEventHandler<FileInfoCollection> compareExchange = aq, comparand;

			    do
			    {
			        comparand = compareExchange;
				    var removal = (ExtendedAsyncCompletedEventHandler<FileInfoCollection>)Delegate.Remove(comparand, value);
				    compareExchange = Interlocked.CompareExchange(ref aq, removal, comparand);
			    } while (compareExchange != comparand);
			}
		}

        /// <summary>
        /// Raises the SearchCompleted event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
		/// <param name="e">The object that represents ExtendedAsyncCompletedEventArgs, which contains completion event arguments.</param>
        protected virtual void OnSearchCompleted(object sender, ExtendedAsyncCompletedEventArgs<FileInfoCollection> e)
		{
			// The field is copied to a local first, so a handler removed on another thread between
			// the null check and the call cannot cause a null invocation.
			var handler = aq;
		    if (handler != null)
                handler(sender, e);
		}

		#endregion

		#region Thread completed events

		/// <summary>
		/// Occurs when all threads used to upload or download files have completed processing in multi-thread mode.
		/// </summary>
		[Description("Occurs after all threads used to upload or download files have been completed.")]
		public event ThreadsCompletedEventHandler ThreadsCompleted
		{
			// Same lock-free add as SearchCompleted, on the field an.
			add
			{
				ThreadsCompletedEventHandler compareExchange = an, comparand; // Read operation is atomic, no locks.

			    do
			    {
			        comparand = compareExchange;
				    var combination = (ThreadsCompletedEventHandler)Delegate.Combine(comparand, value);
				    compareExchange = Interlocked.CompareExchange(ref an, combination, comparand);
			    } while (compareExchange != comparand);
			}
			remove
			{
			    ThreadsCompletedEventHandler compareExchange = an, comparand;

			    do
			    {
			        comparand = compareExchange;
				    var removal = (ThreadsCompletedEventHandler)Delegate.Remove(comparand, value);
				    compareExchange = Interlocked.CompareExchange(ref an, removal, comparand);
			    } while (compareExchange != comparand);
			}
		}

		/// <summary>
		/// Raises the ThreadsCompleted event.
		/// </summary>
		/// <param name="e">A ThreadsCompletedEventArgs that contains the arguments for the OnThreadsCompleted event.</param>
		protected virtual void OnThreadsCompleted(ThreadsCompletedEventArgs e)
		{
			// A local copy keeps the null check and the call working on the same delegate list.
			var handler = an;
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Occurs for each thread when a thread using this class instance has been completed.
		/// </summary>
		[Description("Occurs after the thread using this class instance has been completed.")]
		public event ThreadCompletedEventHandler ThreadCompleted
		{
			// Same lock-free add and remove pattern, on the field ao.
			add
			{
				ThreadCompletedEventHandler compareExchange = ao, comparand; // Read operation is atomic, no locks.

			    do
			    {
			        comparand = compareExchange;
				    var combination = (ThreadCompletedEventHandler) Delegate.Combine(comparand, value);
				    compareExchange = Interlocked.CompareExchange(ref ao, combination, comparand);
			    } while (compareExchange != comparand);
			}
			remove
			{
                ThreadCompletedEventHandler compareExchange = ao, comparand;

			    do
			    {
			        comparand = compareExchange;
				    var removal = (ThreadCompletedEventHandler) Delegate.Remove(comparand, value);
				    compareExchange = Interlocked.CompareExchange(ref ao, removal, comparand);
			    } while (compareExchange != comparand);
			}
		}

		/// <summary>
		/// Raises the ThreadCompleted event.
		/// </summary>
		/// <param name="e">A ThreadCompletedEventArgs that contains the arguments for the OnThreadCompleted event.</param>
		protected virtual void OnThreadCompleted(ThreadCompletedEventArgs e)
		{
			// A local copy protects against concurrent unsubscription between the check and the
			// call.
			var handler = ao;
			if (handler != null)
				handler(this, e);
		}

		#endregion
		
		#region ProgressDataTransfer

		/// <summary>
		/// Occurs when a block of data is transferred or a file operation is being or has been executed.
		/// </summary>
		[Description("Occurs when a block of data is transferred or a file operation is being or has been executed.")]
		public event FileSystemProgressEventHandler Progress
		{
			// Same lock-free subscription pattern, on the field ap.
			add
			{
				FileSystemProgressEventHandler compareExchange = ap, comparand; // Read operation is atomic, no locks.

			    do
			    {
			        comparand = compareExchange;
				    var combination = (FileSystemProgressEventHandler) Delegate.Combine(comparand, value);
				    compareExchange = Interlocked.CompareExchange(ref ap, combination, comparand);
			    } while (compareExchange != comparand);
			}
			remove
			{
			    FileSystemProgressEventHandler compareExchange = ap, comparand;

			    do
			    {
			        comparand = compareExchange;
				    var removal = (FileSystemProgressEventHandler) Delegate.Remove(comparand, value);
				    compareExchange = Interlocked.CompareExchange(ref ap, removal, comparand);
			    } while (compareExchange != comparand);
			}
		}

		/// <summary>
		/// Raises the Progress event.
		/// </summary>
		/// <param name="e">FileSystemProgressEventArgs parameters.</param>
		protected internal virtual void OnProgress(FileSystemProgressEventArgs e)
		{
            // Timing fields are left untouched when the event is skipped, but the handler is still
            // invoked below.
            if (!e.Skip)
            {
                // Set ProgressFileItem progress timing information.
                var state = e.State;
                // The order of the TransferState values matters here. States from Searching up to,
                // but not including, Canceled mark the start of an action and reset its timing.
                // States from TransferCompleted up to, but not including, Uploading mark its end.
                // Reordering the enum would change which states reset the timers.
                if (state >= TransferState.Searching && state < TransferState.Canceled) // Action started
                {
                    e.CurrentProgressFileItem.ProgressActionStartedTimeout = Environment.TickCount;
                    e.CurrentProgressFileItem.TransferLengthInCurrentAction = 0;
                    e.CurrentProgressFileItem.Started = DateTime.Now;
                }
                else if (state >= TransferState.TransferCompleted && state < TransferState.Uploading) // Action ended
                    e.CurrentProgressFileItem.Ended = DateTime.Now;
            }

            // Timing is updated before the null check, so items keep their start and end times
            // even when nobody is subscribed.
            var handler = ap;
		    if (handler == null)
                return;

			if (e.AsyncOp == null)
			{
				handler(this, e);
			}
			else
			{
                // With an async operation, the handler runs on that operation's context through
                // Send. The calling worker waits until the handler returns, so any Skip or path
                // change made by the handler is visible right after this call.
                SynchronizationContext syncCtx = e.AsyncOp.SynchronizationContext;
                // Invoke FileSystemProgressEventHandler delegate in the same AsyncOperation thread.
			    syncCtx.Send(param => handler(this, e), null);
			}
		}
		#endregion

	    /// <summary>
	    /// True by default. Subclasses may override it to return false.
	    /// </summary>
	    internal virtual bool AutoCreateDisconnectFileSystem
	    {
	        get { return true; }
	    }

	    /// <summary>
		/// Gets or sets interval of bytes per second update.
		/// </summary>
		public static int BytesPerSecondUpdateInterval
		{
			// This is a static setting, so a change affects every FileSystem instance in the
			// process.
			get { return c_KPA; }
			set { c_KPA = value; }
		}

		/// <summary>
		/// Gets or sets value that specifies the length of interval in milliseconds between the Progress
		/// events fired during transfer. Default value is 100 ms.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(100)]
		[Description("Specifies the length of interval in milliseconds between the Progress events fired during transfer. Default value is 100 ms.")]
		public int ProgressInterval
		{
			// Values are stored without checking, so zero or negative values are accepted as they
			// are.
			get { return c_LPA; }
			set { c_LPA = value; }
		}

        #region Search

        /// <summary>
        /// Returns file and/or directory info of files and/or directories in the specified directory path.
        /// </summary>
        /// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
        /// <param name="recursive">Indicates whether to include the files and directories in subdirectories of the <paramref name="directoryPath"/> in the search.</param>
        /// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
        /// <param name="includesDirectories">Whether to include directories in the search results (except the working directory specified in directoryPath, if it applies to the search condition). Default value is false if you're searching for files.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
        public FileInfoCollection Search(string directoryPath,
                                         bool recursive, bool includesFiles, bool includesDirectories, FileFoundDelegate fileFound)
        {
            return Search(directoryPath, recursive, includesFiles, includesDirectories, (SearchCondition) null, fileFound);
        }

        /// <summary>
        /// Returns file and/or directory info of files and/or directories in the specified directory path.
        /// </summary>
        /// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
        /// <param name="recursive">Indicates whether to include the files and directories in subdirectories of the <paramref name="directoryPath"/> in the search.</param>
        /// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
        /// <param name="includesDirectories">Whether to include directories in the search results (except the working directory specified in directoryPath, if it applies to the search condition). Default value is false if you're searching for files.</param>
        /// <param name="searchPattern">
        /// The search string to match against the names of files and directories in path.
        /// This parameter can contain a combination of valid literal path and wildcard (* and ?) characters,
        /// but it doesn't support regular expressions; it doesn't take advantage of the extended properties
        /// of the file system that accepts file masks. Actual format of search pattern depends on the file system.
        /// </param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
        public FileInfoCollection Search(string directoryPath,
                                         bool recursive, bool includesFiles, bool includesDirectories,
                                         string searchPattern, FileFoundDelegate fileFound)
        {
            // Both null and empty patterns mean no condition here.
            return Search(directoryPath, recursive, includesFiles, includesDirectories,
                          string.IsNullOrEmpty(searchPattern) ? null : new NameSearchCondition(searchPattern), fileFound);
        }

        /// <summary>
        /// Returns file and/or directory info of files and/or directories in the specified directory path.
        /// </summary>
        /// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
        /// <param name="recursive">Indicates whether to include the files and directories in subdirectories of the <paramref name="directoryPath"/> in the search.</param>
        /// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
        /// <param name="includesDirectories">Whether to include directories in the search results (except the working directory specified in directoryPath, if it applies to the search condition). Default value is false if you're searching for files.</param>
        /// <param name="searchConditions">The search condition to apply to the search.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
        public FileInfoCollection Search(string directoryPath,
                                         bool recursive, bool includesFiles, bool includesDirectories,
                                         SearchCondition searchConditions, FileFoundDelegate fileFound)
        {
            if (directoryPath == null)
                throw new ArgumentNullException("directoryPath");

            // c_FAA is passed where DoSearch expects the async operation for synchronous calls.
            return DoSearch(directoryPath, recursive ? RecursionMode.Recursive : RecursionMode.None,
                            includesFiles, includesDirectories, searchConditions, fileFound, c_FAA);
        }

        /// <summary>
        /// Returns file and/or directory info of files and/or directories in the specified directory path.
        /// </summary>
        /// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
        /// <param name="recursive">Indicates whether to include the files and directories in subdirectories of the <paramref name="directoryPath"/> in the search.</param>
        /// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
        /// <param name="includesDirectories">Whether to include directories in the search results (except the working directory specified in directoryPath, if it applies to the search condition). Default value is false if you're searching for files.</param>
        /// <param name="searchCondition">The search condition to apply to the search.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
        public FileInfoCollection Search(string directoryPath,
                                         RecursionMode recursive, bool includesFiles, bool includesDirectories,
                                         SearchCondition searchCondition, FileFoundDelegate fileFound)
        {
            if (directoryPath == null)
                throw new ArgumentNullException("directoryPath");

            return DoSearch(directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound,
                            c_FAA);
        }

        /// <summary>
        /// Returns file and/or directory info of files and/or directories in the specified directory path.
        /// </summary>
        /// <param name="directoryPath">The absolute or relative path of the directory in which to begin searching.</param>
        /// <param name="recursive">Indicates whether to include the files and directories in subdirectories of the <paramref name="directoryPath"/> in the search.</param>
        /// <param name="includesFiles">Whether to include files in the search results. Default value is true if you're searching for files.</param>
        /// <param name="includesDirectories">Whether to include directories in the search results (except the working directory specified in directoryPath, if it applies to the search condition). Default value is false if you're searching for files.</param>
        /// <param name="searchCondition">The search condition to apply to the search.</param>
        /// <param name="fileFound">Invoked whenever a file is found during the search with the found file info. When the this param is not null and the result of invocation is false the file found is not added to the list of the search results.</param>
        /// <param name="asyncOp">An object used for tracking the lifetime of asynchronous operations, or null if this is not called asynchronously.</param>
        internal virtual FileInfoCollection DoSearch(string directoryPath,
                                                     RecursionMode recursive, bool includesFiles, bool includesDirectories,
                                                     SearchCondition searchCondition, FileFoundDelegate fileFound,
                                                     AsyncOperation asyncOp)
        {
            // FixPath may move masks from the path into the search condition, so the condition can
            // change even when the caller passed null.
            FileSystemPath.FixPath(ref directoryPath, DirectorySeparators, ref searchCondition, true);
            string localWorkingDir = null;
            // The current directory is read before searching whenever c_HHA or c_VDA is set, so it
            // can be restored in finally. It is also read when a relative path has to be made
            // absolute.
            if (c_HHA || c_VDA)
                localWorkingDir = c_XDA(asyncOp);
                    
            // A relative path is resolved against the current directory. For example, "sub" under
            // "/home" becomes CombinePath("/home", "sub").
            if (!IsPathRooted(directoryPath))
            {
                if (localWorkingDir == null)
                    localWorkingDir = c_XDA(asyncOp);
                directoryPath = CombinePath(localWorkingDir, directoryPath);
            }

            BeginOperation(OperationKind.Search, null);
            // The result list is created before the try, so results gathered before an exception
            // are not returned. The exception propagates after the finally block runs.
            FileInfoCollection list = c_MHA();
            try
            {
                search(list, directoryPath, recursive, includesFiles, includesDirectories, searchCondition, fileFound,
                       asyncOp);
            }
            finally
            {
                // Restore the working directory.
                if (c_VDA)
                    c_YDA(localWorkingDir, asyncOp);

                EndOperation(OperationKind.Search, null);
            }
            return list;
        }

	    private void search(FileInfoCollection list, string directoryPath,
	                        RecursionMode recursive, bool includesFiles, bool includesDirectories,
	                        SearchCondition searchCondition, FileFoundDelegate fileFound, AsyncOperation asyncOp)
	    {
            FileInfoCollection searchResults;
            // When c_VDA is set, c_YDA is given the directory, and c_LDA is then called with a
            // null path. Otherwise the path is passed straight to c_LDA.
            if (c_VDA)
            {
                // Change the working directory to the directory in which search begins and list its contents.
                c_YDA(directoryPath, asyncOp);
                // The recursive flag passed to c_LDA is true only for RecursionMode.Recursive. Any
                // other non-None mode still descends into subdirectories below, but asks c_LDA for
                // a non-recursive listing.
                searchResults = c_LDA(null, searchCondition, recursive == RecursionMode.Recursive, asyncOp);
            }
            else
                searchResults = c_LDA(directoryPath, searchCondition, recursive == RecursionMode.Recursive, asyncOp);

	        // Traverse the directory tree recursively.
			for (int i = 0; i < searchResults.Count; i++)
			{
			    AbstractFileInfo fileInfo = searchResults[i];
				ReloadCachedInfo(fileInfo);
				string filePath = CombinePath(directoryPath, fileInfo.Name);

				// Files are added without a call to Matches here. Only directories are tested
				// against the condition in this method, so file filtering relies on the listing
				// returned by c_LDA.
				if (fileInfo.IsFile)
				{
					if (includesFiles)
					{
					    bool addResult = true;
					    if (fileFound != null)
					    {
					        // In asynchronous mode, fileFound is run through the operation's
					        // SynchronizationContext with Send. This blocks until it returns, so
					        // addResult is set before it is read.
					        if (asyncOp == null)
                                addResult = fileFound(fileInfo);
					        else
					            asyncOp.SynchronizationContext.Send(
					                userstate => addResult = fileFound(fileInfo), asyncOp.UserSuppliedState);
					    }

					    if (addResult)
					        list.Add(fileInfo);
					}
				}
				else if (fileInfo.IsDirectory)
				{
					// A directory is added only when it matches the condition, but a recursive
					// search descends into it in any case. Files inside a non-matching directory
					// can therefore still be found.
					if (includesDirectories && fileInfo.Matches(searchCondition))
					{
                        bool addResult = true;
					    if (fileFound != null)
                        {
                            if (asyncOp == null)
                                addResult = fileFound(fileInfo);
                            else
                                asyncOp.SynchronizationContext.Send(
                                    userstate => addResult = fileFound(fileInfo), asyncOp.UserSuppliedState);
                        }

						if (addResult)
							list.Add(fileInfo);
					}
					// The recursion depth follows the depth of the directory tree. Each level
					// calls c_LDA, and when c_VDA is set also c_YDA, for every subdirectory.
					if (recursive != RecursionMode.None)
						search(list, filePath, recursive, includesFiles, includesDirectories, searchCondition, fileFound, asyncOp);
				}
			}
	    }

        #endregion

        #region GetDirectorySize

        /// <summary>
        /// Gets the size in bytes of the given directory.
        /// </summary>
        /// <param name="directoryPath">The absolute or relative path to the directory.</param>
        public long GetDirectorySize(string directoryPath)
        {
            return GetDirectorySize(directoryPath, true, (SearchCondition) null);
        }

        /// <summary>
        /// Gets the size in bytes of the given directory.
        /// </summary>
        /// <param name="directoryPath">The absolute or relative path to the directory.</param>
        public virtual long GetDirectorySize(string directoryPath, bool recursive)
        {
            return GetDirectorySize(directoryPath, recursive, (SearchCondition) null);
        }

        /// <summary>
        /// Gets the size in bytes of the given directory.
        /// </summary>
        /// <param name="directoryPath">The absolute or relative path to the directory.</param>
        /// <param name="searchConditions">The conditions to apply when calculating the size.</param>
        public virtual long GetDirectorySize(string directoryPath, bool recursive, SearchCondition searchConditions)
        {
            if (directoryPath == null)
                throw new ArgumentNullException("directoryPath");

            // The synchronous overloads pass c_FAA as the async operation, the same as Search.
            return ComputeDirectorySize(directoryPath, recursive, searchConditions, c_FAA);
        }

        /// <summary>
        /// Gets the size in bytes of the given directory.
        /// </summary>
        /// <param name="directoryPath">The absolute or relative path to the directory.</param>
        /// <param name="recursive">When the parameter is true all of the files and directories beneath directoryPath will be included in the size otherwise only the files directly beneath directoryPath will be counted.</param>
        /// <param name="searchPattern">
        /// The search string to match against the names of files and directories in path.
        /// This parameter can contain a combination of valid literal path and wildcard (* and ?) characters,
        /// but it doesn't support regular expressions; it doesn't take advantage of the extended properties
        /// of the file system that accepts file masks. Actual format of search pattern depends on the file system.
        /// </param>
        public virtual long GetDirectorySize(string directoryPath, bool recursive, string searchPattern)
        {
            // Only null means no condition here. An empty pattern still creates a
            // NameSearchCondition.
            return GetDirectorySize(directoryPath, recursive, searchPattern != null ? new NameSearchCondition(searchPattern) : null);
        }

        /// <summary>
        /// Gets the size in bytes of the given directory.
        /// </summary>
        /// <param name="directoryPath">The absolute or relative path to the directory.</param>
        /// <param name="recursive">When the parameter is true all of the files and directories beneath directoryPath will be included in the size otherwise only the files directly beneath directoryPath will be counted.</param>
        /// <param name="searchConditions">The conditions to apply when calculating the size.</param>
        /// <param name="asyncOp">An object used for tracking the lifetime of asynchronous operations, or null if this is not called asynchronously.</param>
        internal virtual long ComputeDirectorySize(string directoryPath, bool recursive, SearchCondition searchConditions, AsyncOperation asyncOp)
        {
            // As in DoSearch, masks in the path may be moved into the condition before the size is
            // computed.
            FileSystemPath.FixPath(ref directoryPath, DirectorySeparators, ref searchConditions, true);
            string localWorkingDir = null;

            if (c_HHA || c_VDA)
                localWorkingDir = c_XDA(asyncOp);

            // Relative paths are resolved against the current directory before the operation
            // starts.
            if (!IsPathRooted(directoryPath))
            {
                if (localWorkingDir == null)
                    localWorkingDir = c_XDA(asyncOp);
                directoryPath = CombinePath(localWorkingDir, directoryPath);
            }

            BeginOperation(OperationKind.GetDirectorySize, null);
            try
            {
                return search(directoryPath, recursive, searchConditions, asyncOp);
            }
            finally
            {
                // Restore the working directory.
                if (c_VDA)
                    c_YDA(localWorkingDir, asyncOp);

                EndOperation(OperationKind.GetDirectorySize, null);
            }
        }

        private long search(string directoryPath, bool recursive, SearchCondition searchConditions, AsyncOperation asyncOp)
        {
            FileInfoCollection searchResults;
            if (c_VDA)
            {
                c_YDA(directoryPath, asyncOp);
                searchResults = c_LDA(null, searchConditions, recursive, asyncOp);
            }
            else
                searchResults = c_LDA(directoryPath, searchConditions, recursive, asyncOp);

            long size = 0;
            for (int i = 0; i < searchResults.Count; i++)
            {
                AbstractFileInfo fileInfo = searchResults[i];
                // Lengths may not be filled until the cached info is reloaded. Without this call,
                // files could add 0 to the total.
                ReloadCachedInfo(fileInfo); // To fill the lengths.

                // The total is the sum of file lengths only; directories add nothing for
                // themselves. For example, files of 10 and 20 bytes plus a subfolder holding 5
                // bytes give 35 when recursive and 30 when not.
                if (fileInfo.IsFile)
                    size += fileInfo.Length;
                else if (recursive && fileInfo.IsDirectory)
                    size += search(CombinePath(directoryPath, fileInfo.Name), true, searchConditions, asyncOp);
            }

            return size;
        }

        #endregion

        #region Multi-file operations

        /// <summary>
        /// Executes a directory step, asking the user how to proceed when it fails.
        /// </summary>
        /// <param name="step">The step to execute.</param>
        /// <returns>true if the step has been executed; false if it has been skipped.</returns>
        internal static bool TryExecuteStep(DirectoryOperationStep step)
        {
            // The loop repeats only on Retry or Rename. Every other path either returns, throws or
            // breaks out to the skip handling.
            while (true)
            {
                if (step.Item != null)
                {
                    var startArgs = new FileSystemProgressEventArgs(step.AsyncOp, step.StartState, step.Item);
                    // If either file system has been canceled, the method returns false at once,
                    // without raising ItemSkipped. Callers cannot tell a cancel from a skip by the
                    // return value alone.
                    if (startArgs.SourceFileSystem != null && startArgs.SourceFileSystem.IsCanceled() ||
                        startArgs.DestinationFileSystem != null && startArgs.DestinationFileSystem.IsCanceled())
                        return false;

                    FileSystemProgressEventArgs.Raise(startArgs);
                    // Skip on the start event leaves the loop without executing the step, so
                    // ItemSkipped is raised and false is returned.
                    if (startArgs.Skip)
                        break;

                    // Paths changed by a progress handler are written back into the step before it
                    // runs. This lets a handler redirect the source or destination of the item.
                    if (startArgs.SourcePathChanged)
                        step.SetSourcePath(startArgs.SourcePath);
                    if (startArgs.DestinationPathChanged)
                        step.SetDestinationPath(startArgs.DestinationPath);
                }

                try
                {
                    // A false result from Execute counts as a skip, not as a failure. It reaches
                    // the ItemSkipped event below.
                    if (!step.Execute())
                        break;

                    if (step.Item != null)
                        FileSystemProgressEventArgs.Raise(new FileSystemProgressEventArgs(step.AsyncOp, step.CompletedState, step.Item));

                    return true;
                }
                catch (Exception ex)
                {
                    AbstractFileInfo sourceInfo = step.Item != null ? step.Item.SourceFileInfo : null;
                    AbstractFileInfo destinationInfo = step.Item != null ? step.Item.DestinationFileInfo : null;

                    // When c_PCA is 0 on every file system involved, or no file info is present at
                    // all, the user is not asked. The item is marked as failed and the original
                    // exception is rethrown unchanged.
                    if ((sourceInfo == null || sourceInfo.FileSystem.c_PCA == 0) &&
                        (destinationInfo == null || destinationInfo.FileSystem.c_PCA == 0))
                    {
                        if (step.Item != null)
                        {
                            step.Item.Error = ex;
                            step.Item.State = step.FailedState;
                        }
                        throw;
                    }

                    string message = step.GetErrorMessage();
                    var confirmArgs = new TransferConfirmEventArgs(step.AsyncOp, message, step.Item,
                                                                   sourceInfo != null ? sourceInfo.FileSystem : null,
                                                                   sourceInfo ?? step.CreateFileInfo(true),
                                                                   destinationInfo != null ? destinationInfo.FileSystem : null,
                                                                   destinationInfo ?? step.CreateFileInfo(false),
                                                                   TransferConfirmNextActions.Cancel,
                                                                   TransferConfirmNextActions.Retry |
                                                                   TransferConfirmNextActions.Skip |
                                                                   TransferConfirmNextActions.Cancel | step.ExtraActions,
                                                                   ex, TransferConfirmReason.DirectoryCreationFailed);
                    TransferConfirmEventArgs.Raise(confirmArgs);

                    // Retry and Rename both loop back to the top. The start progress event is
                    // raised again, so a handler can change paths or skip before the next attempt.
                    if (confirmArgs.NextAction == TransferConfirmNextActions.Retry)
                        continue;

                    if (confirmArgs.NextAction == TransferConfirmNextActions.Rename)
                    {
                        step.Rename(confirmArgs.NewName);
                        continue;
                    }

                    // Cancel marks the item as failed, raises the FailedState progress event and
                    // throws a FileSystemException wrapping the original error. Any other answer,
                    // including Skip, falls through to the ItemSkipped event.
                    if (confirmArgs.NextAction == TransferConfirmNextActions.Cancel)
                    {
                        step.Item.Error = ex;
                        FileSystemProgressEventArgs.Raise(new FileSystemProgressEventArgs(step.AsyncOp, step.FailedState, step.Item));
                        throw new FileSystemException(message, ex, FileSystemExceptionStatus.CannotCreateDirectory, true);
                    }

                    break;
                }
            }

            // This point is reached only by a skip, whether through a progress handler, a false
            // from Execute, or a Skip (or any other non-retry, non-cancel) answer to the error
            // prompt.
            FileSystemProgressEventArgs.Raise(new FileSystemProgressEventArgs(step.AsyncOp, TransferState.ItemSkipped, step.Item));
            return false;
        }

        /// <summary>
        /// Builds the list of items to process and executes the given operation on each of them.
        /// </summary>
        internal static FileSystemTransferStatistics ExecuteMultiFileOperation(OperationKind operation, FileSystem fileSystem,
                                                                               string sourcePath, IEnumerable items,
                                                                               MultiFileOperationOptions options,
                                                                               int threadCount, bool waitForThreads,
                                                                               OperationStep fileStep,
                                                                               OperationStep directoryStep,
                                                                               OperationStep directoryCompletedStep,
                                                                               OperationHandler handler,
                                                                               AsyncOperation asyncOp)
        {
            // Masks found in the source path can be moved into options.InternalSearchCondition.
            // Whether they are combined with an existing condition depends on
            // SearchConditionCombinedWithMasksInSourcePath.
            if (sourcePath != null)
                FileSystemPath.FixPath(ref sourcePath, fileSystem.DirectorySeparators, ref options.InternalSearchCondition,
                                       options.SearchConditionCombinedWithMasksInSourcePath);

            DiskFileSystem diskFileSys = fileSystem as DiskFileSystem;
            // On a disk file system, a blank source path is replaced by the result of c_XDA, and
            // any other path is expanded with Path.GetFullPath. The blank check further down
            // therefore matters only for other file systems.
            if (diskFileSys != null && sourcePath != null)
                sourcePath = sourcePath.Trim().Length == 0 ? diskFileSys.c_XDA(asyncOp) : Path.GetFullPath(sourcePath);

            // The attempt to sign in comes before the working directory is read, because a remote
            // file system may need to be connected before c_XDA can return a value.
            bool loggedIn = TryAuthenticate(fileSystem, options.SrcConnectionParameters, options.SrcAuthenticationParameters);
            string workingDir = null;
            if (fileSystem.c_HHA || fileSystem.c_VDA)
                workingDir = fileSystem.c_XDA(asyncOp);

            if (sourcePath != null)
            {
                // A source path made only of whitespace stands for the current directory. For
                // example, "  " becomes workingDir, and "docs" becomes CombinePath(workingDir,
                // "docs").
                if (sourcePath.Trim().Length == 0)
                {
                    if (workingDir == null)
                        workingDir = fileSystem.c_XDA(asyncOp);
                    sourcePath = workingDir;
                }
                else if (!fileSystem.IsPathRooted(sourcePath))
                {
                    if (workingDir == null)
                        workingDir = fileSystem.c_XDA(asyncOp);
                    sourcePath = fileSystem.CombinePath(workingDir, sourcePath);
                }
            }

            var context = new Transferrer.TransferContext();
            context.Statistics = new FileSystemTransferStatistics();
            context.Statistics.Handler = handler;
            context.Statistics.Options = options;
            context.Options = options;
            context.AsyncOperation = asyncOp;
            fileSystem.BeginOperation(operation, context.Statistics);

            try
            {
                context.Statistics.BuildFileList(fileSystem, null, sourcePath, items, null, options.RetainFileList, asyncOp);
                var progressArgs = new FileSystemProgressEventArgs(asyncOp, TransferState.DirectoryStructureBuilt, context.Statistics);
                fileSystem.OnProgress(progressArgs);
                // A handler that sets Skip on DirectoryStructureBuilt ends the operation before
                // any item is processed. The statistics built so far are returned, and the finally
                // block still runs.
                if (progressArgs.Skip)
                    return context.Statistics;

                // When this call signed in itself, the working directory is left null in the
                // context, because the session is closed at the end. Otherwise the context carries
                // the directory that was current before the operation.
                context.WorkingDirectory = loggedIn ? null : workingDir;
                // Items are processed here only when threadCount is 0. For any other value no
                // ProcessItem call happens in this method.
                if (threadCount == 0)
                {
                    var processor = new ItemProcessor();
                    processor.ThreadIndex = -1;
                    processor.AsyncOp = asyncOp;
                    processor.Context = context;
                    processor.Operation = operation;
                    processor.FileStep = fileStep;
                    processor.DirectoryStep = directoryStep;
                    processor.DirectoryCompletedStep = directoryCompletedStep;
                    processor.SourceFileSystem = fileSystem;
                    processor.DestinationFileSystem = fileSystem;

                    for (int i = 0; i < context.Statistics.FileList.Count; i++)
                    {
                        ProgressFileItem item = context.Statistics.FileList[i];
                        // ReloadCachedInfo is called on each item before it is processed, so
                        // ChildrenCount and the other cached values are read fresh.
                        fileSystem.ReloadCachedInfo(item);
                        // The directory start event is raised only for items with children.
                        // Setting Skip on that event skips the whole item, and processing moves on
                        // to the next entry in FileList.
                        if (directoryStep != null && item.ChildrenCount > 0)
                        {
                            progressArgs = new FileSystemProgressEventArgs(asyncOp, directoryStep.StartState, item);
                            FileSystemProgressEventArgs.Raise(progressArgs);
                            if (progressArgs.Skip)
                                continue;
                        }
                        processor.ProcessItem(item);
                    }
                }

                return context.Statistics;
            }
            catch (Exception ex)
            {
                // The exception is recorded on the statistics before it is rethrown, so the
                // completion progress event raised in finally can report it.
                context.Statistics.LastException = ex;
                throw;
            }
            finally
            {
                IRemoteFileSystem remoteFileSys = fileSystem as IRemoteFileSystem;
                // The directory saved in workingDir is put back only when this call did not sign
                // in itself and the remote side has not reported a fatal error. When this call did
                // sign in, the disconnect below ends the session instead. Any failure here is
                // swallowed so that the original exception, if any, is not replaced.
                if (!loggedIn && workingDir != null && (fileSystem.c_HHA || fileSystem.c_VDA) &&
                    (remoteFileSys == null || !remoteFileSys.EncounteredFatalError))
                {
                    try
                    {
                        fileSystem.c_YDA(workingDir, asyncOp);
                    }
                    catch
                    {
                    }
                }

                // loggedIn is true only when TryAuthenticate found an IRemoteFileSystem and
                // connected it itself, so remoteFileSys is non-null here. A connection that was
                // already signed in before the call is never closed by this method.
                if (loggedIn && remoteFileSys.IsConnected)
                {
                    try
                    {
                        remoteFileSys.Disconnect();
                    }
                    catch
                    {
                    }
                }

                // EndOperation, the end timestamp, Finish and the MultiFileOperationCompleted
                // progress event always run, on success, on skip and on failure. This means
                // listeners always see a completion event, even after an exception.
                fileSystem.EndOperation(operation, context.Statistics);
                context.Statistics.Ended = DateTime.Now;
                context.Statistics.Finish(context.Options.RetainFileList);
                fileSystem.OnProgress(new FileSystemProgressEventArgs(asyncOp, TransferState.MultiFileOperationCompleted, context.Statistics));
            }
        }

        #endregion

        #region Authentication

        // returning logged in or not, if previously was already logged in returns false else true
        internal static bool TryAuthenticate(FileSystem fileSystem, object[] connectionParameters, object[] authenticationParameters)
        {
            IRemoteFileSystem remoteFS = fileSystem as IRemoteFileSystem;
            if (remoteFS == null)
                return false;
            // An already authenticated file system is left as it is, and false is returned. The
            // caller then knows it must not disconnect it afterwards.
            if (remoteFS.IsAuthenticated)
                return false;

            // Parameters passed in take priority. A null or empty array falls back to the
            // parameters the file system itself supplies.
            if (connectionParameters != null && connectionParameters.Length > 0)
                remoteFS.Connect(connectionParameters);
            else
                remoteFS.Connect(remoteFS.GetConnectionParameters());
            // Connect is outside the try, so a failed connect is thrown without a Disconnect call.
            // A failed Authenticate disconnects before rethrowing, so no half-open session is left
            // behind.
            try
            {
                if (authenticationParameters != null && authenticationParameters.Length > 0)
                    remoteFS.Authenticate(authenticationParameters);
                else
                    remoteFS.Authenticate(remoteFS.GetAuthenticationParameters());
                return true;
            }
            catch 
            {
                remoteFS.Disconnect(); 
                throw;
            }
        }

        /// <summary>
        /// Returns the cached directory if one is already set. Otherwise it calls c_XDA once and
        /// stores the result. If that call throws, the error is swallowed and an empty string is
        /// stored, so the call is not repeated.
        /// </summary>
        static string preload(FileSystem fileSys, ref string localWorkingDir, AsyncOperation asyncOp)
        {
            if (localWorkingDir != null)
                return localWorkingDir;
            try
            {
                localWorkingDir = fileSys.c_XDA(asyncOp);
            }
            catch
            {
                localWorkingDir = "";
            }
            return localWorkingDir;
        }

        #endregion

    }
}
