using System;
using System.IO;
using System.Security.Cryptography;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.ComponentModel.Design.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using ComponentPro.IO;
using ComponentPro.Security;

namespace ComponentPro.Net
{
    /// <summary>
    /// Ftp allows you to transfer files and directories directly from your application using FTP/SSL.
    /// </summary>
    [Description("Ftp allows you to transfer files and directories directly from your application using FTP/SSL.")]
    [ToolboxBitmap(typeof(Ftp), "Ftp.bmp")]
    [ToolboxItem(true)]
    public partial class Ftp : ComponentPro.IO.FileSystem, IRemoteFileSystem
    {
        /// <summary>
        /// This is used as the object name in the ObjectDisposedException thrown by IsConnected.
        /// </summary>
        internal const string ComponentName = "Ftp";

        #region Class Variables

        /// <summary>
        /// Integer representing the standard FTP port number.
        /// </summary>
        public const int DefaultPort = 21;

        /// <summary>
        /// Integer representing the standard implicit FTP/SSL port number.
        /// </summary>
        public const int DefaultImplicitSslPort = 990;

        private int m_iPort;
        private string m_sUser;
        private string m_sServer;
        private SearchCondition[] m_AsciiFileSearchConditions;
        private TimeSpan m_ServerTimeZoneOffset;
        private bool m_DontGetFileInfoBeforeTransferring;
        /// <summary>
        /// The property setter keeps this within 0 to 100.
        /// </summary>
        private int m_ReconnectionMaxRetries;
        /// <summary>
        /// GetTickCountByTransfer sets this from Environment.TickCount, so it wraps like that
        /// counter.
        /// </summary>
        private int m_iTickCountByTransfer;
        /// <summary>
        /// Disposed makes IsConnected throw. Connected, Disconnected and Disposed are the only
        /// states IsBusy treats as idle.
        /// </summary>
        private RemoteFileSystemState m_iState;
        /// <summary>
        /// While this is true, IsBusy reports true whatever the state.
        /// </summary>
        private bool m_bRunAsyncCheckingConnection;
        /// <summary>
        /// This gates IsConnected: when false, no socket probe is made.
        /// </summary>
        private bool m_bConnected;
        private bool m_bAuthenticated;

        #endregion

        #region Event handlers

        /// <summary>
        /// Occurs when an asynchronous KeepAliveAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous KeepAliveAsync operation completes.")]
        public event AsyncCompletedEventHandler KeepAliveCompleted;

        /// <summary>
        /// Raises the KeepAliveCompleted event.
        /// </summary>
        protected virtual void OnKeepAliveCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Invoking an event with no subscribers would throw NullReferenceException, so the
            // field is checked first.
            if (KeepAliveCompleted != null)
                KeepAliveCompleted(sender, e);
        }

        /// <summary>
        /// Sends a NOOP command to the server to keep getting a response to avoid getting disconnected by the server side.
        /// </summary>
        /// <param name="callback">An System.ComponentModel.AsyncCompletedEventHandler delegate to be invoked when the operation completes.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task KeepAliveAsync(AsyncCompletedEventHandler callback, Object userState)
        {
            // All keep-alive overloads end here. The overloads without a callback pass
            // OnKeepAliveCompleted, which is what raises KeepAliveCompleted. A callback supplied
            // by the caller takes its place.
            return AsyncOp.RunTask(this, callback, userState, this.PriorityProc, AsyncID.KeepAliveAsync);
        }

        /// <summary>
        /// Sends a NOOP command to the server to keep getting a response to avoid getting disconnected by the server side.
        /// </summary>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task KeepAliveAsync(Object userState)
        {
            // The completion goes to OnKeepAliveCompleted, so subscribers to KeepAliveCompleted
            // are notified.
            return KeepAliveAsync(OnKeepAliveCompleted, userState);
        }

        /// <summary>
        /// Sends a NOOP command to the server to keep getting a response to avoid getting disconnected by the server side.
        /// </summary>
        public Task KeepAliveAsync()
        {
            return KeepAliveAsync(OnKeepAliveCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous GetServerTimeDifference operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetServerTimeDifference operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<TimeSpan> GetServerTimeDifferenceCompleted;

        /// <summary>
        /// Raises the GetServerTimeDifferenceCompleted event.
        /// </summary>
        protected virtual void OnGetServerTimeDifferenceCompleted(object sender, ExtendedAsyncCompletedEventArgs<TimeSpan> e)
        {
            // Without this null guard, a completion with no subscribers would throw.
            if (GetServerTimeDifferenceCompleted != null)
                GetServerTimeDifferenceCompleted(sender, e);
        }

        /// <summary>
        /// Gets the difference between the server time zone and the local time zone. This value is used to synchronize the CreationTime and/or LastWriteTime of files after a transfer.
        /// </summary>
        /// <param name="callback">An System.ComponentModel.AsyncCompletedEventHandler delegate to be invoked when the operation completes.</param>
        /// <param name="userToken">A user-defined object that will be passed unchanged to the caller's callback.</param>
        public Task<TimeSpan> GetServerTimeDifferenceAsync(ExtendedAsyncCompletedEventHandler<TimeSpan> callback, Object userToken)
        {
            // The overloads without a callback pass OnGetServerTimeDifferenceCompleted, so the
            // event is raised only through them. The result is returned but not stored in
            // ServerTimeZoneOffset by this method.
            return AsyncOp.RunTask<TimeSpan>(this, callback, userToken, this.PriorityProc, AsyncID.GetServerTimeDifference);
        }

        /// <summary>
        /// Gets the difference between the server time zone and the local time zone. This value is used to synchronize the CreationTime and/or LastWriteTime of files after a transfer.
        /// </summary>
        /// <param name="userToken">A user-defined object that will be passed unchanged to the caller's callback.</param>
        public Task<TimeSpan> GetServerTimeDifferenceAsync(Object userToken)
        {
            // The completion goes to OnGetServerTimeDifferenceCompleted, so subscribers to the
            // event see the result.
            return GetServerTimeDifferenceAsync(OnGetServerTimeDifferenceCompleted, userToken);
        }

        /// <summary>
        /// Gets the difference between the server time zone and the local time zone. This value is used to synchronize the CreationTime and/or LastWriteTime of files after a transfer.
        /// </summary>
        public Task<TimeSpan> GetServerTimeDifferenceAsync()
        {
            return GetServerTimeDifferenceAsync(OnGetServerTimeDifferenceCompleted, null);
        }


        /// <summary>
        /// Occurs when an asynchronous GetDownloadStreamAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetDownloadStreamAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<Stream> GetDownloadStreamCompleted;

        /// <summary>
        /// Raises the GetDownloadStreamCompleted event.
        /// </summary>
        protected virtual void OnGetDownloadStreamCompleted(object sender, ExtendedAsyncCompletedEventArgs<Stream> e)
        {
            // Without this null guard, a completion with no subscribers would throw.
            if (GetDownloadStreamCompleted != null)
                GetDownloadStreamCompleted(sender, e);
        }

        /// <summary>
        /// Downloads a file as a stream from the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be downloaded.</param>
        /// <param name="origin">The seeking origin. This parameter can be SeekOrigin.Begin, SeekOrigin.Current, or SeekOrigin.End.</param>
        /// <param name="offset">The position to start a partial download.</param>
        /// <param name="callback">An System.ComponentModel.AsyncCompletedEventHandler delegate to be invoked when the operation completes.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset, ExtendedAsyncCompletedEventHandler<Stream> callback, Object userState)
        {
            // The path, origin and offset are checked before the operation is queued. Bad
            // arguments therefore throw directly from this call instead of faulting the returned
            // task.
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            Old_FileStream.ValidateParam(origin, offset);
            return AsyncOp.RunTask<Stream>(this, callback, userState, this.PriorityProc, AsyncID.GetDownloadStreamAsync, remotePath, origin, offset);
        }

        /// <summary>
        /// Downloads a file as a stream from the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be downloaded.</param>
        /// <param name="origin">The seeking origin. This parameter can be SeekOrigin.Begin, SeekOrigin.Current, or SeekOrigin.End.</param>
        /// <param name="offset">The position to start a partial download.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset, Object userState)
        {
            // This keeps the given origin and offset and routes completion to the
            // GetDownloadStreamCompleted event.
            return GetDownloadStreamAsync(remotePath, origin, offset, OnGetDownloadStreamCompleted, userState);
        }

        /// <summary>
        /// Downloads a file as a stream from the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be downloaded.</param>
        /// <param name="origin">The seeking origin. This parameter can be SeekOrigin.Begin, SeekOrigin.Current, or SeekOrigin.End.</param>
        /// <param name="offset">The position to start a partial download.</param>
        public Task<Stream> GetDownloadStreamAsync(string remotePath, SeekOrigin origin, long offset)
        {
            return GetDownloadStreamAsync(remotePath, origin, offset, OnGetDownloadStreamCompleted, null);
        }

        /// <summary>
        /// Downloads a file as a stream from the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be downloaded.</param>
        /// <param name="callback">An System.ComponentModel.AsyncCompletedEventHandler delegate to be invoked when the operation completes.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<Stream> GetDownloadStreamAsync(string remotePath, ExtendedAsyncCompletedEventHandler<Stream> callback, Object userState)
        {
            // Leaving out origin and offset means SeekOrigin.Begin with offset 0, so the download
            // starts at the first byte of the file.
            return GetDownloadStreamAsync(remotePath, SeekOrigin.Begin, 0L, callback, userState);
        }

        /// <summary>
        /// Downloads a file as a stream from the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be downloaded.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<Stream> GetDownloadStreamAsync(string remotePath, Object userState)
        {
            return GetDownloadStreamAsync(remotePath, OnGetDownloadStreamCompleted, userState);
        }

        /// <summary>
        /// Downloads a file as a stream from the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be downloaded.</param>
        public Task<Stream> GetDownloadStreamAsync(string remotePath)
        {
            return GetDownloadStreamAsync(remotePath, OnGetDownloadStreamCompleted, null);
        }

        /// <summary>
        /// Occurs when an asynchronous GetUploadStreamAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous GetUploadStreamAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<Stream> GetUploadStreamCompleted;

        /// <summary>
        /// Raises the GetUploadStreamCompleted event.
        /// </summary>
        protected virtual void OnGetUploadStreamCompleted(object sender, ExtendedAsyncCompletedEventArgs<Stream> e)
        {
            // Without this null guard, a completion with no subscribers would throw.
            if (GetUploadStreamCompleted != null)
                GetUploadStreamCompleted(sender, e);
        }

        /// <summary>
        /// Uploads a file as a stream to the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be uploaded.</param>
        /// <param name="origin">The seeking origin. This parameter can be SeekOrigin.Begin, SeekOrigin.Current, or SeekOrigin.End.</param>
        /// <param name="offset">The position to start a partial upload.</param>
        /// <param name="callback">An System.ComponentModel.AsyncCompletedEventHandler delegate to be invoked when the operation completes.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, ExtendedAsyncCompletedEventHandler<Stream> callback, Object userState)
        {
            // Only the path is checked before queuing here. Origin and offset are passed to the
            // queued operation as given.
            FileSystemPath.ValidateRemotePath(remotePath, "remotePath");
            return AsyncOp.RunTask<Stream>(this, callback, userState, this.PriorityProc, AsyncID.GetUploadStreamAsync, remotePath, origin, offset);
        }

        /// <summary>
        /// Uploads a file as a stream to the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be uploaded.</param>
        /// <param name="origin">The seeking origin. This parameter can be SeekOrigin.Begin, SeekOrigin.Current, or SeekOrigin.End.</param>
        /// <param name="offset">The position to start a partial upload.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset, Object userState)
        {
            // This keeps the given origin and offset and routes completion to the
            // GetUploadStreamCompleted event.
            return GetUploadStreamAsync(remotePath, origin, offset, OnGetUploadStreamCompleted, userState);
        }

        /// <summary>
        /// Uploads a file as a stream to the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be uploaded.</param>
        /// <param name="origin">The seeking origin. This parameter can be SeekOrigin.Begin, SeekOrigin.Current, or SeekOrigin.End.</param>
        /// <param name="offset">The position to start a partial upload.</param>
        public Task<Stream> GetUploadStreamAsync(string remotePath, SeekOrigin origin, long offset)
        {
            return GetUploadStreamAsync(remotePath, origin, offset, OnGetUploadStreamCompleted, null);
        }

        /// <summary>
        /// Uploads a file as a stream to the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be downloaded.</param>
        /// <param name="callback">An System.ComponentModel.AsyncCompletedEventHandler delegate to be invoked when the operation completes.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<Stream> GetUploadStreamAsync(string remotePath, ExtendedAsyncCompletedEventHandler<Stream> callback, Object userState)
        {
            // Leaving out origin and offset means SeekOrigin.Begin with offset 0, the same as
            // passing both explicitly.
            return GetUploadStreamAsync(remotePath, SeekOrigin.Begin, 0L, callback, userState);
        }

        /// <summary>
        /// Uploads a file as a stream to the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be downloaded.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<Stream> GetUploadStreamAsync(string remotePath, Object userState)
        {
            return GetUploadStreamAsync(remotePath, OnGetUploadStreamCompleted, userState);
        }

        /// <summary>
        /// Uploads a file as a stream to the server. This stream may not be able to check whether read/write is possible. Please use it with caution.
        /// </summary>
        /// <param name="remotePath">A string that contains the remote file path to be downloaded.</param>
        public Task<Stream> GetUploadStreamAsync(string remotePath)
        {
            return GetUploadStreamAsync(remotePath, OnGetUploadStreamCompleted, null);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Indicates whether to restore file properties including <see cref="IFileSystemEntry.LastWriteTime"/>, <see cref="IFileSystemEntry.LastAccessTime"/>, and <see cref="IFileSystemEntry.CreationTime"/> after downloading or uploading if possible.
        /// </summary>
        [Description("Indicates whether to restore file properties including LastWriteTime, LastAccessTime, and CreationTime after downloading or uploading if possible.")]
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool RestoreFileProperties
        {
            get
            {
                // Only the RestoreFileProperties bit is tested; Skip on its own does not make this
                // true.
                return (c_F2K & FileSystemFeatures.RestoreFileProperties) == FileSystemFeatures.RestoreFileProperties;
            }
            set
            {
                // Enabling the option always sets Skip along with RestoreFileProperties.
                if (value)
                {
                    c_F2K |= FileSystemFeatures.Skip;
                    c_F2K |= FileSystemFeatures.RestoreFileProperties;
                }
                else
                {
                    // Disabling clears both bits at once, including a Skip bit that was set for
                    // any other reason.
                    c_F2K &= ~(FileSystemFeatures.Skip | FileSystemFeatures.RestoreFileProperties);
                }

            }
        }
        /// <summary>
        /// Gets a value indicating whether the <see cref="ComponentPro.Net.Ftp"/> is currently busy performing an operation.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsBusy
        {
            get
            {
                // && binds tighter than ||. This reads: a background connection check is running,
                // or the state is anything other than Connected, Disconnected or Disposed. Those
                // three are the only states treated as idle; every other state counts as an
                // operation in progress.
                return m_bRunAsyncCheckingConnection || m_iState != RemoteFileSystemState.Connected && m_iState != RemoteFileSystemState.Disconnected && m_iState != RemoteFileSystemState.Disposed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the remote server is connected.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsConnected
        {
            get
            {
                // On a disposed component this getter throws instead of returning false. Code that
                // may run after disposal must expect ObjectDisposedException here.
                if (m_iState == RemoteFileSystemState.Disposed)
                {
                    throw new ObjectDisposedException(ComponentName);
                }

                // The socket is probed only when the cached flag says connected, so a false flag
                // returns at once without touching the socket.
                if (!m_bConnected)
                {
                    return false;
                }

                // The flag alone is not enough. Any SocketException reported by the probe makes
                // the result false, so the result can flip to false while m_bConnected stays true.
                SocketException socketEx = GetSocketError(null);
                if (socketEx == null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets a boolean value indicating whether the transferring commands are authenticated.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsAuthenticated
        {
            get
            {
                return m_bAuthenticated;
            }
        }

        /// <summary>
        /// Gets the server port to connect to.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public int ServerPort
        {
            get
            {
                return m_iPort;
            }
        }

        /// <summary>
        /// Gets the name of the user associated with this connection.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string UserName
        {
            get
            {
                return m_sUser;
            }
        }

        /// <summary>
        /// Gets the address of the server.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public string ServerName
        {
            get
            {
                return m_sServer;
            }
        }

        /// <summary>
        /// Occurs when an asynchronous ListRawNameAsync operation completes.
        /// </summary>
        [Description("Occurs when an asynchronous ListRawNameAsync operation completes.")]
        public event ExtendedAsyncCompletedEventHandler<string[]> ListRawNameCompleted;

        /// <summary>
        /// Raises the ListRawNameCompleted event.
        /// </summary>
        protected virtual void OnListRawNameCompleted(object sender, ExtendedAsyncCompletedEventArgs<string[]> e)
        {
            // Without this null guard, a completion with no subscribers would throw.
            if (ListRawNameCompleted != null)
                this.ListRawNameCompleted(sender, e);
        }

        /// <summary>
        /// Returns the file system entry names of a specified path asynchronously.
        /// </summary>
        /// <param name="path">A string representing the absolute or relative path to start enumeration from.</param>
        /// <param name="searchCondition">A ComponentPro.IO.SearchCondition used to determine if a file or directory should be returned.</param>
        /// <param name="callback">An System.ComponentModel.AsyncCompletedEventHandler delegate to be invoked when the operation completes.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>

        public Task<string[]> ListRawNameAsync(string path, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<string[]> callback, Object userState)
        {
            // Listing applies no path check before queuing. Path and condition are forwarded as
            // they are, including null.
            return AsyncOp.RunTask<string[]>(this, callback, userState, this.PriorityProc, AsyncID.ListRawNameAsync, path, searchCondition);
        }

        /// <summary>
        /// Returns the file system entry names of a specified path asynchronously.
        /// </summary>
        /// <param name="path">A string representing the absolute or relative path to start enumeration from.</param>
        /// <param name="searchCondition">A ComponentPro.IO.SearchCondition used to determine if a file or directory should be returned.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<string[]> ListRawNameAsync(string path, SearchCondition searchCondition, Object userState)
        {
            return ListRawNameAsync(path, searchCondition, this.OnListRawNameCompleted, userState);
        }

        /// <summary>
        /// Returns the file system entry names of a specified path asynchronously.
        /// </summary>
        /// <param name="path">A string representing the absolute or relative path to start enumeration from.</param>
        /// <param name="searchCondition">A ComponentPro.IO.SearchCondition used to determine if a file or directory should be returned.</param>
        public Task<string[]> ListRawNameAsync(string path, SearchCondition searchCondition)
        {
            return ListRawNameAsync(path, searchCondition, this.OnListRawNameCompleted, null);
        }

        /// <summary>
        /// Returns the file system entry names of the remote directory asynchronously.
        /// </summary>
        /// <param name="callback">An System.ComponentModel.AsyncCompletedEventHandler delegate to be invoked when the operation completes.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<string[]> ListRawNameAsync(ExtendedAsyncCompletedEventHandler<string[]> callback, Object userState)
        {
            // Both path and condition are passed as null.
            return ListRawNameAsync(null, null, callback, userState);
        }

        /// <summary>
        /// Returns the file system entry names of the remote directory asynchronously.
        /// </summary>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<string[]> ListRawNameAsync(Object userState)
        {
            // This lists with a null path and a null condition and reports through
            // ListRawNameCompleted.
            return ListRawNameAsync(this.OnListRawNameCompleted, userState);
        }

        /// <summary>
        /// Returns the file system entry names of the remote directory asynchronously.
        /// </summary>
        public Task<string[]> ListRawNameAsync()
        {
            return ListRawNameAsync(this.OnListRawNameCompleted, null);
        }

        /// <summary>
        /// Returns the file system entry names of a specified path asynchronously.
        /// </summary>
        /// <param name="path">A string representing the absolute or relative path to start enumeration from.</param>
        /// <param name="callback">An System.ComponentModel.AsyncCompletedEventHandler delegate to be invoked when the operation completes.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>

        public Task<string[]> ListRawNameAsync(string path, ExtendedAsyncCompletedEventHandler<string[]> callback, Object userState)
        {
            // Only the condition is passed as null; the path is forwarded unchecked.
            return ListRawNameAsync(path, null, callback, userState);
        }

        /// <summary>
        /// Returns the file system entry names of a specified path asynchronously.
        /// </summary>
        /// <param name="path">A string representing the absolute or relative path to start enumeration from.</param>
        /// <param name="userState">An user-supplied object that contains state information for the asynchronous operation.</param>
        public Task<string[]> ListRawNameAsync(string path, Object userState)
        {
            return ListRawNameAsync(path, this.OnListRawNameCompleted, userState);
        }

        /// <summary>
        /// Returns the file system entry names of a specified path asynchronously.
        /// </summary>
        /// <param name="path">A string representing the absolute or relative path to start enumeration from.</param>
        public Task<string[]> ListRawNameAsync(string path)
        {
            // A null path here behaves as in the overloads that pass null directly.
            return ListRawNameAsync(path, this.OnListRawNameCompleted, null);
        }

        /// <summary>
        /// Gets or sets all file search conditions used to identify whether a file is ascii file.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public SearchCondition[] AsciiFileSearchConditions
        {
            get
            {
                return m_AsciiFileSearchConditions;
            }
            set
            {
                // The array reference is stored as given, not copied. Later changes to the
                // caller's array elements change which files are treated as ASCII. Null is
                // accepted.
                m_AsciiFileSearchConditions = value;
            }
        }

        /// <summary>
        /// This value is used to synchronize the CreationTime and/or LastWriteTime of files after a transfer.
        /// </summary>
        [Description("This value is used to synchronize the CreationTime and/or LastWriteTime of files after a transfer.")]
        [DefaultValue(0)]
        [Category("Behavior")]
        public TimeSpan ServerTimeZoneOffset
        {
            get { return m_ServerTimeZoneOffset; }
            set
            {
                // No range check is made; any positive, negative or zero offset is stored.
                m_ServerTimeZoneOffset = value;
            }
        }

        /// <summary>
        /// Indicates whether to disable getting information of the source file before transferring. Default value is false, always gets information of the source file to transfer.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Indicates whether to disable getting information of the source file before transferring. Default value is false, always gets information of the source file to transfer.")]
        public bool DontGetFileInfoBeforeTransferring
        {
            get { return m_DontGetFileInfoBeforeTransferring; }
            set { m_DontGetFileInfoBeforeTransferring = value; }
        }

        /// <summary>
        /// Specifies the maximum number of retries for reconnection. Set to 0 to disable this feature.
        /// </summary>
        [Description("Specifies the maximum number of retries for reconnection. Set to 0 to disable this feature.")]
        [DefaultValue(0)]
        [Category("Reconnection")]
        public int ReconnectionMaxRetries
        {
            get
            {
                return m_ReconnectionMaxRetries;
            }
            set
            {
                // The accepted range is 0 to 100 inclusive, and 0 turns reconnection off. A value
                // of 101 or any negative value throws and leaves the previous value in place.
                if (value < 0 || value > 100)
                {
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                }
                m_ReconnectionMaxRetries = value;
            }
        }

        /// <summary>
        /// Specifies the delay in milliseconds between failed login attempts for reconnection.
        /// </summary>
        [Description("Specifies the delay in milliseconds between failed login attempts for reconnection.")]
        [Category("Reconnection")]
        [DefaultValue(5000)]
        public int ReconnectionFailureDelay
        {
            get
            {
                // The DefaultValue attribute only informs the designer and serializer. It does not
                // assign 5000, so the starting value is whatever c_M2K already holds.
                return c_M2K;
            }
            set
            {
                // Negative delays are rejected and 0 is accepted.
                if (value < 0 || value > int.MaxValue)
                {
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");
                }
                c_M2K = value;
            }
        }

        #endregion

        #region Event handling

        internal void GetTickCountByTransfer()
        {
            // Environment.TickCount is an int of milliseconds since system start and wraps to
            // negative after about 24.9 days. Compare readings by subtraction, which stays correct
            // across the wrap in unchecked arithmetic. For example, a stored 2147483000 and a
            // reading of -2147483296 taken 1000 ms later give a difference of 1000.
            m_iTickCountByTransfer = Environment.TickCount;
        }

        /// <summary>
        /// Raises the TransferConfirm event.
        /// </summary>
        protected internal override void OnTransferConfirm(object sender, TransferConfirmEventArgs e)
        {
            // When the reconnection retry logic handles a transfer error, the base handler is
            // skipped and TransferConfirm is not raised for that error. The exception is tested
            // first, so successful confirmations never reach the retry check.
            if (e.Exception != null && CheckRetryWhenReconnecting(e.Exception, e.AsyncOp))
                return;

            base.OnTransferConfirm(sender, e);
        }

        /// <summary>
        /// Occurs when the file system has encountered an error and need to determine whether the it should reconnect to the server.
        /// </summary>
        [Description("Occurs when the file system has encountered an error and need to determine whether the it should reconnect to the server.")]
        public event ReconnectionErrorCheckingEventHandler ReconnectionErrorChecking;

        /// <summary>
        /// Raises the ReconnectionErrorChecking event.
        /// </summary>
        protected internal virtual void OnReconnectionErrorChecking(object sender, ReconnectionErrorCheckingEventArgs e)
        {
            // The delegate is copied once. A subscriber that leaves between the null check and the
            // call then cannot turn the call into a NullReferenceException.
            ReconnectionErrorCheckingEventHandler handler = ReconnectionErrorChecking;
            if (handler != null)
            {
                // With no async operation there is no captured context, so the handler runs
                // directly on the calling thread.
                if (e.AsyncOp == null)
                {
                    handler(sender, e);
                }
                else
                {
                    // Send runs the handler on the operation's captured context and blocks this
                    // thread until the handler returns. Whatever the handler writes into e is
                    // therefore already set when this method returns. With Post, the caller could
                    // read e before the handler had run.
                    e.AsyncOp.SynchronizationContext.Send(param => handler(sender, e), null);
                }
            }
        }

        #endregion
    }

}
