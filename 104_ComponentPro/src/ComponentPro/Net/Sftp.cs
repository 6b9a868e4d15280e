using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using ComponentPro.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Provides an implementation for  Secure File Transfer Protocol (SFTP).
    /// </summary>
    public partial class Sftp : ComponentPro.IO.FileSystem, ComponentPro.IO.IRemoteFileSystem, ComponentPro.IO.IFileSystem, IDisposable, ISecureShellClient
    {
        internal const string Name = "Sftp";

        private const int FileBufferSize = 32 * 1024;

        /// <summary>
        /// The default SFTP port.
        /// </summary>
        public const int DefaultPort = 22;

        private ComponentPro.ExtendedAsyncCompletedEventHandler<long> longCompletedHandler1;
        private ComponentPro.ExtendedAsyncCompletedEventHandler<long> longCompletedHandler2;
        private ComponentPro.ExtendedAsyncCompletedEventHandler<long> longCompletedHandler3;
        private ComponentPro.ExtendedAsyncCompletedEventHandler<long> longCompletedHandler4;

        private ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> statisticsCompletedHandler1;
        private ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> statisticsCompletedHandler2;
        private ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> statisticsCompletedHandler3;
        private ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> statisticsCompletedHandler4;
        private ComponentPro.ExtendedAsyncCompletedEventHandler<ComponentPro.IO.FileSystemTransferStatistics> statisticsCompletedHandler5;

        /// <summary>
        /// Occurs when an asynchronous KeepAliveAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous KeepAliveAsync operation completes.")]
        public event AsyncCompletedEventHandler KeepAliveCompleted
        {
            // Lock-free subscribe: combine onto a snapshot and publish it only if the field still
            // holds that snapshot. If another thread changed the field in between, CompareExchange
            // returns the newer value and the loop retries, so no concurrent add or remove is
            // lost.
            add
            { AsyncCompletedEventHandler eh, eh2;
            eh = keepAliveCompletedHandler;
            do
            { eh2 = eh;
            AsyncCompletedEventHandler eh3 = (AsyncCompletedEventHandler)Delegate.Combine(eh2, value);
            eh = Interlocked.CompareExchange(ref keepAliveCompletedHandler, eh3, eh2);
            }
            // Compares references rather than delegate equality, because only the exact instance
            // read into eh2 proves the swap happened.
            while ((object)eh != (object)eh2); }
            // Same compare-and-swap retry as add. Removing a handler that was never added leaves
            // the list unchanged and still ends the loop.
            remove
            { AsyncCompletedEventHandler eh, eh2;
            eh = keepAliveCompletedHandler;
            do
            { eh2 = eh;
            AsyncCompletedEventHandler eh3 = (AsyncCompletedEventHandler)Delegate.Remove(eh2, value);
            eh = Interlocked.CompareExchange(ref keepAliveCompletedHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); } 
        }
        private System.ComponentModel.AsyncCompletedEventHandler keepAliveCompletedHandler;

        /// <summary>
        /// Raises the KeepAliveCompleted event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">An AsyncCompletedEventArgs object that contains event data.</param>
        protected virtual void OnKeepAliveCompleted(
            object sender,
            AsyncCompletedEventArgs e)
        {
            // The field is read twice here. A concurrent remove of the last handler between the
            // check and the call could leave it null, which the snapshot in OnReconnecting avoids.
            if (keepAliveCompletedHandler != null) { keepAliveCompletedHandler(sender, e); }
        }

        /// <summary>
        /// Starts an asynchronous operation to keep the connection alive.
        /// </summary>
        /// <param name="callback">User code to execute when the operation has completed.  Can be null.</param>
        /// <param name="userState">A user-defined object that is passed to the completion callback delegate upon completion.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task KeepAliveAsync(
            AsyncCompletedEventHandler callback,		// User code to execute when operation has completed.
            object userState)	// Optional argument for passing data to callback.
        {
            // Default-overload callers route completion through OnKeepAliveCompleted, so
            // KeepAliveCompleted subscribers are only notified when no explicit callback is given.
            return c_A.c_FBA(this, callback, userState, c_XAA, 13);
        }

        /// <summary>
        /// Starts an asynchronous operation to keep the connection alive.
        /// </summary>
        /// <param name="userState">A user-defined object that is passed to the completion callback delegate upon completion.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task KeepAliveAsync(object userState)
        {
            // Passing OnKeepAliveCompleted as the callback ties this overload to the
            // KeepAliveCompleted event and to any override of the raiser.
            return KeepAliveAsync(OnKeepAliveCompleted, userState);
        }

        /// <summary>
        /// Starts an asynchronous operation to keep the connection alive.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task KeepAliveAsync()
        {
            return KeepAliveAsync(OnKeepAliveCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous GetServerTimeDifference operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetServerTimeDifference operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<TimeSpan> GetServerTimeDifferenceCompleted
        {
            // Lock-free subscribe using the same compare-and-swap retry as KeepAliveCompleted.
            add
            { ExtendedAsyncCompletedEventHandler<TimeSpan> eh, eh2;
            eh = getServerTimeDifferenceCompletedHandler;
            do
            { eh2 = eh;
            ExtendedAsyncCompletedEventHandler<TimeSpan> eh3 = (ExtendedAsyncCompletedEventHandler<TimeSpan>)Delegate.Combine(eh2, value);
            eh = Interlocked.CompareExchange(ref getServerTimeDifferenceCompletedHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); }
            remove
            { ExtendedAsyncCompletedEventHandler<TimeSpan> eh, eh2;
            eh = getServerTimeDifferenceCompletedHandler;
            do
            { eh2 = eh;
            ExtendedAsyncCompletedEventHandler<TimeSpan> eh3 = (ExtendedAsyncCompletedEventHandler<TimeSpan>)Delegate.Remove(eh2, value);
            eh = Interlocked.CompareExchange(ref getServerTimeDifferenceCompletedHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); } 
        }
        private ComponentPro.ExtendedAsyncCompletedEventHandler<System.TimeSpan> getServerTimeDifferenceCompletedHandler;

        /// <summary>
        /// Raises the GetServerTimeDifferenceCompleted event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs&lt;T&gt; object that contains event data.</param>
        protected virtual void OnGetServerTimeDifferenceCompleted(object sender, ExtendedAsyncCompletedEventArgs<TimeSpan> e)
        {
            if (getServerTimeDifferenceCompletedHandler != null) { getServerTimeDifferenceCompletedHandler(sender, e); }
        }

        /// <summary>
        /// Starts an asynchronous operation that gets the difference of the client time and server time in UTC.
        /// </summary>
        /// <param name="callback">User code to execute when the operation has completed.  Can be null.</param>
        /// <param name="userToken">A user-defined object that is passed to the completion callback delegate upon completion.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<TimeSpan> GetServerTimeDifferenceAsync(
            ExtendedAsyncCompletedEventHandler<TimeSpan> callback,		// User code to execute when operation has completed.
            object userToken)	// Optional argument for passing data to callback.
        {
            // Same dispatch as KeepAliveAsync, differing only in the operation number and result
            // type.
            return c_A.c_FBA(this, callback, userToken, c_XAA, 4);
        }

        /// <summary>
        /// Starts an asynchronous operation that gets the difference of the client time and server time in UTC.
        /// </summary>
        /// <param name="userToken">A user-defined object that is passed to the completion callback delegate upon completion.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<TimeSpan> GetServerTimeDifferenceAsync(object userToken)
        {
            return GetServerTimeDifferenceAsync(OnGetServerTimeDifferenceCompleted, userToken);
        }

        /// <summary>
        /// Starts an asynchronous operation that gets the difference of the client time and server time in UTC.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<TimeSpan> GetServerTimeDifferenceAsync()
        {
            return GetServerTimeDifferenceAsync(OnGetServerTimeDifferenceCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous GetDownloadStreamAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetDownloadStreamAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<Stream> GetDownloadStreamCompleted
        {
            // Lock-free subscribe using the same compare-and-swap retry as KeepAliveCompleted.
            add
            { ExtendedAsyncCompletedEventHandler<Stream> eh, eh2;
            eh = getDownloadStreamCompletedHandler;
            do
            { eh2 = eh;
            ExtendedAsyncCompletedEventHandler<Stream> eh3 = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Combine(eh2, value);
            eh = Interlocked.CompareExchange(ref getDownloadStreamCompletedHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); }
            remove
            { ExtendedAsyncCompletedEventHandler<Stream> eh, eh2;
            eh = getDownloadStreamCompletedHandler;
            do
            { eh2 = eh;
            ExtendedAsyncCompletedEventHandler<Stream> eh3 = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Remove(eh2, value);
            eh = Interlocked.CompareExchange(ref getDownloadStreamCompletedHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); } 
        }
        private ComponentPro.ExtendedAsyncCompletedEventHandler<System.IO.Stream> getDownloadStreamCompletedHandler;

        /// <summary>
        /// Raises the GetDownloadStreamCompleted event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs&lt;T&gt; object that contains event data.</param>
        protected virtual void OnGetDownloadStreamCompleted(object sender, ExtendedAsyncCompletedEventArgs<Stream> e)
        {
            if (getDownloadStreamCompletedHandler != null) { getDownloadStreamCompletedHandler(sender, e); }
        }

        /// <summary>
        /// Opens a file for reading in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path.  Cannot be null or empty.</param>
        /// <param name="origin">A value of type System.IO.SeekOrigin indicating the reference point used to obtain the new position.</param>
        /// <param name="offset">Specifies the beginning of the range in the file to download, in bytes.</param>
        /// <param name="callback">User code to execute when the operation has completed.  Can be null.</param>
        /// <param name="userState">A user-defined object that is passed to the callback procedure.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset,
            ExtendedAsyncCompletedEventHandler<Stream> callback,		// User code to execute when operation has completed.
            object userState)	// Optional argument for passing data to callback.
        {
            // Arguments are checked before the operation starts, so a bad path or position throws
            // synchronously to the caller instead of surfacing through the task or the callback.
            ComponentPro.IO.FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            global::c_OG.c_QRC(origin, offset);
            // The path, origin and offset are handed over positionally and must stay in this order
            // for the receiving operation.
            return c_A.c_FBA(this, callback, userState, c_XAA, 12,
                remotePath, origin, offset);
        }

        /// <summary>
        /// Opens a file for reading in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path.  Cannot be null or empty.</param>
        /// <param name="origin">A value of type System.IO.SeekOrigin indicating the reference point used to obtain the new position.</param>
        /// <param name="offset">Specifies the beginning of the range in the file to download, in bytes.</param>
        /// <param name="userState">A user-defined object that is passed to the callback procedure.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset,
            object userState)
        {
            return GetDownloadStreamAsync(remotePath, origin, offset,
                OnGetDownloadStreamCompleted, userState);
        }

        /// <summary>
        /// Opens a file for reading in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path.  Cannot be null or empty.</param>
        /// <param name="origin">A value of type System.IO.SeekOrigin indicating the reference point used to obtain the new position.</param>
        /// <param name="offset">Specifies the beginning of the range in the file to download, in bytes.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset)
        {
            return GetDownloadStreamAsync(remotePath, origin, offset,
                OnGetDownloadStreamCompleted, null);
        }

        /// <summary>
        /// Opens a file for reading in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path.  Cannot be null or empty.</param>
        /// <param name="callback">User code to execute when operation has completed.  Can be null.</param>
        /// <param name="userState">A user-defined object that is passed to the callback procedure.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetDownloadStreamAsync(string remotePath,
            ExtendedAsyncCompletedEventHandler<Stream> callback,		// User code to execute when operation has completed.
            object userState)	// Optional argument for passing data to callback.
        {
            // Shorter overloads open at the very start of the file: SeekOrigin.Begin with offset
            // 0.
            return GetDownloadStreamAsync(remotePath, SeekOrigin.Begin, 0, callback, userState);
        }

        /// <summary>
        /// Opens a file for reading in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path.  Cannot be null or empty.</param>
        /// <param name="userState">A user-defined object that is passed to the callback procedure.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetDownloadStreamAsync(string remotePath, object userState)
        {
            return GetDownloadStreamAsync(remotePath,
                OnGetDownloadStreamCompleted, userState);
        }

        /// <summary>
        /// Opens a file for reading in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path.  Cannot be null or empty.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetDownloadStreamAsync(string remotePath)
        {
            return GetDownloadStreamAsync(remotePath, OnGetDownloadStreamCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous GetUploadStreamAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetUploadStreamAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<Stream> GetUploadStreamCompleted
        {
            // Lock-free subscribe using the same compare-and-swap retry as KeepAliveCompleted.
            add
            { ExtendedAsyncCompletedEventHandler<Stream> eh, eh2;
            eh = getUploadStreamCompletedHandler;
            do
            { eh2 = eh;
            ExtendedAsyncCompletedEventHandler<Stream> eh3 = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Combine(eh2, value);
            eh = Interlocked.CompareExchange(ref getUploadStreamCompletedHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); }
            remove
            { ExtendedAsyncCompletedEventHandler<Stream> eh, eh2;
            eh = getUploadStreamCompletedHandler;
            do
            { eh2 = eh;
            ExtendedAsyncCompletedEventHandler<Stream> eh3 = (ExtendedAsyncCompletedEventHandler<Stream>)Delegate.Remove(eh2, value);
            eh = Interlocked.CompareExchange(ref getUploadStreamCompletedHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); } 
        }
        private ComponentPro.ExtendedAsyncCompletedEventHandler<System.IO.Stream> getUploadStreamCompletedHandler;

        /// <summary>
        /// Raises the GetUploadStreamCompleted event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs&lt;T&gt; object that contains event data.</param>
        protected virtual void OnGetUploadStreamCompleted(
            object sender,
            ExtendedAsyncCompletedEventArgs<Stream> e)
        {
            if (getUploadStreamCompletedHandler != null) { getUploadStreamCompletedHandler(sender, e); }
        }

        /// <summary>
        /// Opens or creates a file for writing in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path.  Cannot be null or empty.</param>
        /// <param name="origin">A value of type System.IO.SeekOrigin indicating the reference point used to obtain the new position.</param>
        /// <param name="offset">The position relative to origin, in bytes.</param>
        /// <param name="callback">User code to execute when the operation has completed.  Can be null.</param>
        /// <param name="userState">A user-defined object that is passed to the callback procedure.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset,
            ExtendedAsyncCompletedEventHandler<Stream> callback,		// User code to execute when operation has completed.
            object userState)	// Optional argument for passing data to callback.
        {
            // Only the path is checked here before starting. Origin and offset go through
            // unchanged.
            ComponentPro.IO.FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            return c_A.c_FBA(this, callback, userState, c_XAA, 11,
                remotePath, origin, offset);
        }

        /// <summary>
        /// Opens or creates a file for writing in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path.  Cannot be null or empty.</param>
        /// <param name="origin">A value of type System.IO.SeekOrigin indicating the reference point used to obtain the new position.</param>
        /// <param name="offset">The position relative to origin, in bytes.</param>
        /// <param name="userState">A user-defined object that is passed to the callback procedure.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, object userState)
        {
            return GetUploadStreamAsync(remotePath, origin, offset,
                OnGetUploadStreamCompleted, userState);
        }

        /// <summary>
        /// Opens or creates a file for writing in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path.  Cannot be null or empty.</param>
        /// <param name="origin">A value of type System.IO.SeekOrigin indicating the reference point used to obtain the new position.</param>
        /// <param name="offset">The position relative to origin, in bytes.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset)
        {
            return GetUploadStreamAsync(remotePath, origin, offset, OnGetUploadStreamCompleted, null);
        }

        /// <summary>
        /// Opens or creates a file for writing in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path named like "Picture.jpg".  Cannot be null or empty.</param>
        /// <param name="callback">User code to execute when the operation has completed.  Can be null.</param>
        /// <param name="userState">A user-defined object that is passed to the callback procedure.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetUploadStreamAsync(string remotePath,
            ExtendedAsyncCompletedEventHandler<Stream> callback,		// User code to execute when operation has completed.
            object userState)	// Optional argument for passing data to callback.
        {
            // Shorter overloads write from the start of the file: SeekOrigin.Begin with offset 0.
            return GetUploadStreamAsync(remotePath, SeekOrigin.Begin, 0, callback, userState);
        }

        /// <summary>
        /// Opens or creates a file for writing in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path named like "Picture.jpg".  Cannot be null or empty.</param>
        /// <param name="userState">A user-defined object that is passed to the callback procedure.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetUploadStreamAsync(string remotePath, object userState)
        {
            return GetUploadStreamAsync(remotePath,
                OnGetUploadStreamCompleted, userState);
        }

        /// <summary>
        /// Opens or creates a file for writing in an asynchronous operation.
        /// </summary>
        /// <param name="remotePath">Remote file path named like "Picture.jpg".  Cannot be null or empty.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<Stream> GetUploadStreamAsync(string remotePath)
        {
            return GetUploadStreamAsync(remotePath, OnGetUploadStreamCompleted, null);
        }

        /// <summary>
        /// Indicates whether to restore file properties including LastWriteTime, LastAccessTime, and CreationTime after downloading or uploading if possible.
        /// </summary>
        [Description("Indicates whether to restore file properties including LastWriteTime, LastAccessTime, and CreationTime after downloading or uploading if possible.")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool RestoreFileProperties
        {
            // True only when the RestoreFileProperties bit is set. The companion last-access bit
            // does not affect the result.
            get { return (ComponentPro.IO.FileSystemFeatures.RestoreFileProperties & this.c_Z5F) == ComponentPro.IO.FileSystemFeatures.RestoreFileProperties; }
            set
            {
                // Setting true turns on two flags, but the getter reads only one. Code that clears
                // RestoreFileProperties directly in c_Z5F makes this property read false even
                // while the last-access bit stays set.
                if (value)
                {
                    c_Z5F |= ComponentPro.IO.FileSystemFeatures.RestoreFileLastAccessTime;
                    c_Z5F |= ComponentPro.IO.FileSystemFeatures.RestoreFileProperties;
                }
                else
                    c_Z5F &= ~(ComponentPro.IO.FileSystemFeatures.RestoreFileLastAccessTime | ComponentPro.IO.FileSystemFeatures.RestoreFileProperties);
            }
        }

        /// <summary>
        /// Indicates whether the class is performing an operation.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsBusy
        {
            // Busy means any state other than the three idle ones. A new state value added to
            // RemoteFileSystemState therefore counts as busy unless it is listed here.
            get { return state != RemoteFileSystemState.Ready && state != RemoteFileSystemState.Disconnected && state != RemoteFileSystemState.Disposed; }
        }
        /// <summary>
        /// Starts as Disconnected, so a new instance is neither busy nor connected.
        /// </summary>
        private ComponentPro.IO.RemoteFileSystemState state = RemoteFileSystemState.Disconnected;

        /// <summary>
        /// Indicates whether the class is connected to the server or not.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsConnected
        {
            get
            {
                // After disposal this throws instead of returning false, so callers cannot poll it
                // safely on a disposed instance.
                if (state == RemoteFileSystemState.Disposed)
                    throw new ObjectDisposedException("Sftp");
                // The value comes from the connected field, not from connectionFlag.
                return connected;
            }
        }
        private bool connectionFlag;

        /// <summary>
        /// Indicates whether the class has been authenticated for an established connection to the server.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsAuthenticated
        {
            // Authentication is judged only by whether a session object exists, so clearing
            // authenticatedSession is what makes this false.
            get { return authenticatedSession != null; }
        }

        /// <summary>
        /// Gets the current server port number.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ServerPort {
            get { return this.serverPort; }
        }

        /// <summary>
        /// Gets the current user name.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string UserName {
            get { return this.userName; }
        }

        /// <summary>
        /// Gets the current server name.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ServerName {
            get { return this.serverName; }
        }

        private ComponentPro.ExtendedAsyncCompletedEventHandler<string[]> listRawNameCompletedHandler;

        /// <summary>
        /// Occurs when an asynchronous ListRawNameAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ListRawNameAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<string[]> ListRawNameCompleted
        {
            // Lock-free subscribe using the same compare-and-swap retry as KeepAliveCompleted.
            add
            { ExtendedAsyncCompletedEventHandler<string[]> eh, eh2;
            eh = listRawNameCompletedHandler;
            do
            { eh2 = eh;
            ExtendedAsyncCompletedEventHandler<string[]> eh3 = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Combine(eh2, value);
            eh = Interlocked.CompareExchange(ref listRawNameCompletedHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); }
            remove
            { ExtendedAsyncCompletedEventHandler<string[]> eh, eh2;
            eh = listRawNameCompletedHandler;
            do
            { eh2 = eh;
            ExtendedAsyncCompletedEventHandler<string[]> eh3 = (ExtendedAsyncCompletedEventHandler<string[]>)Delegate.Remove(eh2, value);
            eh = Interlocked.CompareExchange(ref listRawNameCompletedHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); } 
        }

        /// <summary>
        /// Raises the ListRawNameCompleted event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">An ExtendedAsyncCompletedEventArgs&lt;T&gt; object that contains event data.</param>
        protected virtual void OnListRawNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string[]> e)
        {
            if (listRawNameCompletedHandler != null) { listRawNameCompletedHandler(sender, e); }
        }

        /// <summary>
        /// Starts an asynchronous operation that gets name list of files and directories in the specfied directory.
        /// </summary>
        /// <param name="path">The absolute path of the directory to list.  Can be null.</param>
        /// <param name="searchCondition">The search condition to apply. Can be null.</param>
        /// <param name="callback">User code to execute when the operation has completed.  Can be null.</param>
        /// <param name="userState">A user-defined object that is passed to the completion callback delegate upon completion.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<string[]> ListRawNameAsync(string path, ComponentPro.IO.SearchCondition searchCondition, 
            ExtendedAsyncCompletedEventHandler<string[]> callback,		// User code to execute when operation has completed.
            object userState)	// Optional argument for passing data to callback.
        {
            // A null path and a null search condition are forwarded as-is. The overloads without
            // them pass null for both.
            return c_A.c_FBA(this, callback, userState, c_XAA, 0, path, searchCondition);
        }

        /// <summary>
        /// Starts an asynchronous operation that gets name list of files and directories in the specfied directory.
        /// </summary>
        /// <param name="path">The absolute path of the directory to list.  Can be null.</param>
        /// <param name="searchCondition">The search condition to apply. Can be null.</param>
        /// <param name="userState">A user-defined object that is passed to the completion callback delegate upon completion.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<string[]> ListRawNameAsync(string path, ComponentPro.IO.SearchCondition searchCondition, object userState)
        {
            return ListRawNameAsync(path, searchCondition,
                OnListRawNameCompleted, userState);
        }

        /// <summary>
        /// Starts an asynchronous operation that gets name list of files and directories in the specfied directory.
        /// </summary>
        /// <param name="path">The absolute path of the directory to list.  Can be null.</param>
        /// <param name="searchCondition">The search condition to apply. Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<string[]> ListRawNameAsync(string path, ComponentPro.IO.SearchCondition searchCondition)
        {
            return ListRawNameAsync(path, searchCondition, OnListRawNameCompleted, null);
        }

        /// <summary>
        /// Starts an asynchronous operation that gets name list of files and directories in the specfied directory.
        /// </summary>
        /// <param name="callback">User code to execute when the operation has completed.  Can be null.</param>
        /// <param name="userState">A user-defined object that is passed to the completion callback delegate upon completion.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<string[]> ListRawNameAsync(
            ExtendedAsyncCompletedEventHandler<string[]> callback,		// User code to execute when operation has completed.
            object userState)	// Optional argument for passing data to callback.
        {
            // Both the directory and the filter are left null here.
            return ListRawNameAsync(null, null, callback, userState);
        }

        /// <summary>
        /// Starts an asynchronous operation that gets name list of files and directories in the specfied directory.
        /// </summary>
        /// <param name="userState">A user-defined object that is passed to the completion callback delegate upon completion.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<string[]> ListRawNameAsync(object userState)
        {
            return ListRawNameAsync(OnListRawNameCompleted, userState);
        }

        /// <summary>
        /// Starts an asynchronous operation that gets name list of files and directories in the specfied directory.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<string[]> ListRawNameAsync()
        {
            return ListRawNameAsync(OnListRawNameCompleted, null);
        }

        /// <summary>
        /// Starts an asynchronous operation that gets name list of files and directories in the specfied directory.
        /// </summary>
        /// <param name="path">The absolute path of the directory to list.  Can be null.</param>
        /// <param name="callback">User code to execute when the operation has completed.  Can be null.</param>
        /// <param name="userState">A user-defined object that is passed to the completion callback delegate upon completion.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<string[]> ListRawNameAsync(string path,
            ExtendedAsyncCompletedEventHandler<string[]> callback,		// User code to execute when operation has completed.
            object userState)	// Optional argument for passing data to callback.
        {
            // Lists with no search condition.
            return ListRawNameAsync(path, null, callback, userState);
        }

        /// <summary>
        /// Starts an asynchronous operation that gets name list of files and directories in the specfied directory.
        /// </summary>
        /// <param name="path">The absolute path of the directory to list.  Can be null.</param>
        /// <param name="userState">A user-defined object that is passed to the completion callback delegate upon completion.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<string[]> ListRawNameAsync(string path, object userState)
        {
            return ListRawNameAsync(path, OnListRawNameCompleted, userState);
        }

        /// <summary>
        /// Starts an asynchronous operation that gets name list of files and directories in the specfied directory.
        /// </summary>
        /// <param name="path">The absolute path of the directory to list.  Can be null.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public Task<string[]> ListRawNameAsync(string path)
        {
            return ListRawNameAsync(path, OnListRawNameCompleted, null);
        }

        /// <summary>
        /// Gets or sets search conditions for converting a file in text mode to ASCII with NewLineMode applying during the download, upload or server-to-server transfer.
        /// </summary>
        public SearchCondition[] AsciiFileSearchConditions {
            set { this.asciiFileSearchConditions = value; }
            get { return this.asciiFileSearchConditions; }
        }

        private SearchCondition[] asciiFileSearchConditions;

        /// <summary>
        /// Gets or sets the server time zone slot.  This value is used to synchronize the CreationTime and/or LastWriteTime of files after a transfer. The default value is 0.
        /// </summary>
        [Description("This value is used to synchronize the CreationTime and/or LastWriteTime of files after a transfer.")]
        [DefaultValue(0)]
        [Category("Behavior")]
        public TimeSpan ServerTimeZoneOffset {
            set { this.serverTimeZoneOffset = value; }
            get { return this.serverTimeZoneOffset; }
        }

        /// <summary>
        /// Zero by default, meaning server timestamps are taken without any shift when file times
        /// are synchronized.
        /// </summary>
        private TimeSpan serverTimeZoneOffset;

        /// <summary>
        /// Indicates whether to disable getting information of the source file before transferring. Default value is false, always gets information of the source file to transfer.
        /// </summary>
        [Description("Indicates whether to disable getting information of the source file before transferring. Default value is false, always gets information of the source file to transfer.")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool DontGetFileInfoBeforeTransferring
        {
            set { this.dontGetFileInfoBeforeTransferring = value; }
            get { return this.dontGetFileInfoBeforeTransferring; }
        }
        private bool dontGetFileInfoBeforeTransferring;

        /// <summary>
        /// Specifies the maximum number of retries for reconnection. Set to 0 to disable this feature.
        /// </summary>
        [Description("Specifies the maximum number of retries for reconnection. Set to 0 to disable this feature.")]
        [DefaultValue(0)]
        [Category("Reconnection")]
        public int ReconnectionMaxRetries {
            set {
                // The accepted range is 0 through 100 inclusive, and 0 turns reconnection off. For
                // example, 100 is stored while 101 or -1 throws before the field changes.
                if (value < 0 || value > 100)
                {
                    string errorMessage = "Argument is out of range of valid values.";
                    throw new ArgumentOutOfRangeException("value", errorMessage);
                }
                this.reconnectionMaxRetries = value;
            }
            get { return this.reconnectionMaxRetries; }
        }

        private int reconnectionMaxRetries;

        /// <summary>
        /// Specifies the delay in milliseconds between failed login attempts for reconnection.
        /// </summary>
        [Description("Specifies the delay in milliseconds between failed login attempts for reconnection.")]
        [DefaultValue(5000)]
        [Category("Reconnection")]
        public int ReconnectionFailureDelay
        {
            // Negative delays are rejected. The stored value is read back unchanged by the getter.
            set
            {
                if (value < 0 || value > System.Int32.MaxValue)
                {
                    string errorMessage = "Argument is out of range of valid values.";
                    throw new ArgumentOutOfRangeException("value", errorMessage);
                }
                this.c_G6F = value;
            }
            get { return this.c_G6F; }
        }

        /// <summary>
        /// Records the current Environment.TickCount in milliseconds. That counter wraps after
        /// about 24.9 days, so intervals from this value must be taken by subtraction in int
        /// arithmetic, where wrap-around still gives the right elapsed time, rather than by
        /// comparing magnitudes.
        /// </summary>
        internal void UpdateLastActivityTime()
        {
            this.lastActivityTickCount = System.Environment.TickCount;
        }
        private int lastActivityTickCount;

        private bool reconnectFlag;

        /// <summary>
        /// Raises the <see cref="E:TransferConfirm"/> event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">A TransferConfirmEventArgs that contains event data.</param>
        protected internal override void OnTransferConfirm(object sender, ComponentPro.IO.TransferConfirmEventArgs e)
        {
            // When a transfer fails, c_M6F gets the exception first. If it returns true, the base
            // confirmation is skipped entirely and TransferConfirm subscribers never see this
            // failure.
            if (e.Exception != null && c_M6F(e.Exception, e.AsyncOp))
                return;

            // Reached when there is no exception, or when c_M6F returned false.
            base.OnTransferConfirm(sender, e);
        }

        private ReconnectionErrorCheckingEventHandler reconnectionErrorCheckingHandler;
        /// <summary>
        /// Occurs when the file system has encountered an error and need to determine whether the it should reconnect to the server.
        /// </summary>
        [Description("Occurs when the file system has encountered an error and need to determine whether the it should reconnect to the server.")]
        public event ReconnectionErrorCheckingEventHandler ReconnectionErrorChecking
        {
            // Lock-free subscribe using the same compare-and-swap retry as KeepAliveCompleted.
            add
            { ReconnectionErrorCheckingEventHandler eh, eh2;
            eh = reconnectionErrorCheckingHandler;
            do
            { eh2 = eh;
            ReconnectionErrorCheckingEventHandler eh3 = (ReconnectionErrorCheckingEventHandler)Delegate.Combine(eh2, value);
            eh = Interlocked.CompareExchange(ref reconnectionErrorCheckingHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); }
            remove
            { ReconnectionErrorCheckingEventHandler eh, eh2;
            eh = reconnectionErrorCheckingHandler;
            do
            { eh2 = eh;
            ReconnectionErrorCheckingEventHandler eh3 = (ReconnectionErrorCheckingEventHandler)Delegate.Remove(eh2, value);
            eh = Interlocked.CompareExchange(ref reconnectionErrorCheckingHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); } 
        }

        /// <summary>
        /// Raises the <see cref="E:ReconnectionErrorChecking"/> event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">A ReconnectionErrorCheckingEventArgs that contains event data.</param>
        protected internal virtual void OnReconnectionErrorChecking(object sender, ReconnectionErrorCheckingEventArgs e)
        {
            // Copying the delegate into a local first means a concurrent unsubscribe cannot null
            // it between the check and the invoke.
            ReconnectionErrorCheckingEventHandler handler = reconnectionErrorCheckingHandler;
            if (handler != null)
            {
                // Without an async operation the handler runs on the calling thread.
                if (e.AsyncOp == null)
                {
                    handler(sender, e);
                    return;
                }
                // Send is synchronous, so the handler runs on the operation's captured context and
                // finishes before this method returns. Any decision the handler writes into e is
                // therefore visible to the caller straight after. Post would lose that ordering.
                e.AsyncOp.SynchronizationContext.Send(delegate(object param)
                {
                    handler(sender, e);
                }, null);
            }
        }

        private ReconnectingEventHandler reconnectingHandler;
        /// <summary>
        /// Occurs when the file system has encountered an error and trying to reconnect to the server.
        /// </summary>
        [Description("Occurs when the file system has encountered an error and trying to reconnect to the server.")]
        public event ReconnectingEventHandler Reconnecting
        {
            // Lock-free subscribe using the same compare-and-swap retry as KeepAliveCompleted.
            add
            { ReconnectingEventHandler eh, eh2;
            eh = reconnectingHandler;
            do
            { eh2 = eh;
            ReconnectingEventHandler eh3 = (ReconnectingEventHandler)Delegate.Combine(eh2, value);
            eh = Interlocked.CompareExchange(ref reconnectingHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); }
            remove
            { ReconnectingEventHandler eh, eh2;
            eh = reconnectingHandler;
            do
            { eh2 = eh;
            ReconnectingEventHandler eh3 = (ReconnectingEventHandler)Delegate.Remove(eh2, value);
            eh = Interlocked.CompareExchange(ref reconnectingHandler, eh3, eh2);
            }
            while ((object)eh != (object)eh2); } 
        }

        /// <summary>
        /// Raises the <see cref="E:Reconnecting"/> event.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">A ReconnectingEventArgs that contains event data.</param>
        protected internal virtual void OnReconnecting(object sender, ReconnectingEventArgs e)
        {
            // Local snapshot so a concurrent unsubscribe cannot null the delegate between the
            // check and the invoke.
            ReconnectingEventHandler handler = reconnectingHandler;
            if (handler != null)
            {
                if (e.AsyncOp == null)
                {
                    handler(sender, e);
                    return;
                }
                // Synchronous marshal to the operation's context, so whatever the handler sets on
                // e is seen by the reconnect logic once this returns.
                e.AsyncOp.SynchronizationContext.Send(delegate(object param)
                {
                    handler(sender, e);
                }, null);
            }
        }

        private ReconnectedEventHandler reconnectedHandler;

        private string storedText;

        private int serverPort;

        private string userName;

        private string serverName;

        private object[] savedArguments1;

        private object[] savedArguments2;

        private ComponentPro.ExtendedAsyncCompletedEventHandler<string> stringCompletedHandler1;

        private System.ComponentModel.AsyncOperation asyncOperation;

        private ComponentPro.ExtendedAsyncCompletedEventHandler<SecureShellChangePasswordResult> changePasswordCompletedHandler;

        private System.ComponentModel.AsyncCompletedEventHandler asyncCompletedHandler1;
        private System.ComponentModel.AsyncCompletedEventHandler asyncCompletedHandler2;
        private System.ComponentModel.AsyncCompletedEventHandler asyncCompletedHandler3;
        private System.ComponentModel.AsyncCompletedEventHandler asyncCompletedHandler4;

        private BannerEventHandler bannerHandler;

        private HostKeyVerifyingEventHandler hostKeyVerifyingHandler;

        private KeyboardInteractiveAuthenticationEventHandler keyboardInteractiveAuthenticationHandler;

        private PasswordChangeRequestEventHandler passwordChangeRequestHandler;

        private CommandResponseEventHandler commandResponseHandler;

        private ComponentPro.IO.RemoteFileSystemStateChangedEventHandler stateChangedHandler;

        private ComponentPro.ExtendedAsyncCompletedEventHandler<System.IO.Stream> streamCompletedHandler;

        private System.ComponentModel.AsyncCompletedEventHandler asyncCompletedHandler5;

        private ComponentPro.ExtendedAsyncCompletedEventHandler<string> stringCompletedHandler2;

        private SftpListItemReceivedEventHandler listItemReceivedHandler;

        private SecureShellConfig config;

        internal c_OX sessionContext;

        /// <summary>
        /// Transfers default to binary mode. The ASCII conversion configured by
        /// AsciiFileSearchConditions applies only to files matching those conditions.
        /// </summary>
        private ComponentPro.IO.FileTransferType transferType = ComponentPro.IO.FileTransferType.Binary;

        private c_YF protocolState;

        private int number1, number2;

        private ComponentPro.IO.RemoteServerOs serverOs;

        private global::c_BW clientObject;
        private global::c_ZF sessionHelper;
        private global::c_NW authenticatedSession;
        private SecureShellConnection connection;
        /// <summary>
        /// Tracks whether this instance owns the connection, and so whether it is the one to close
        /// it.
        /// </summary>
        private bool connectionOwned;
        private SecureShellChannel channel;

        private bool connected;

        private bool flag1, flag2, flag3, flag4, flag5, flag6, flag7, flag8, flag9, flag10;
    }
}
