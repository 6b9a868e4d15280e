#region Using directives
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
#endregion

namespace ComponentPro.Net
{
    /// <summary>
    /// Provides members to connect, exchange data, disconnect to or
    /// gather infomation about the secure copy server.
    /// </summary>

    #region Example
    /// <example>
    /// To run this example, supply server name, user name and password and
    /// run it.
    /// <code>
    /// using ComponentPro.Net;
    /// using System;
    ///
    /// class Scp_Example1
    /// {
    ///     // To start server, start the Open SSH server and then specify
    ///     // the port you bound on.
    ///     private const int ServerPort = 22;
    /// 
    ///     // Specify server name, user name and password
    ///     private const string ServerName = "127.0.0.1";
    ///     private const string UserName = "root";
    ///     private const string Password = "1";
    ///
    ///     public static void Main(string[] args)
    ///     {
    ///         Scp myScp = new Scp();
    /// 
    ///         try
    ///         {
    ///             // Connect to the Open SSH server listening on specified port.
    ///             myScp.Connect(ServerName, ServerPort);
    /// 
    ///             // Authenticate to server with user name and password.
    ///             myScp.Authenticate(UserName, Password);
    /// 
    ///             // Upload a file to Open SSH server.
    ///             myScp.UploadFile("c:\\Readme.doc", "Readme.doc");
    /// 
    ///             // Disconnect from server.
    ///             myScp.Disconnect();
    /// 
    ///             Console.WriteLine("You have successfully uploaded a file to Open SSH server.");
    ///             Console.WriteLine("Press any key to continue...");
    ///             Console.ReadLine();
    ///         }
    ///         catch (ScpException e)
    ///         {
    ///             Console.WriteLine("Error : [" + e.Status + "] " + e.Message);
    ///         }
    ///         catch (SecureShellException e)
    ///         {
    ///             Console.WriteLine("Error : [" + e.Status + "] " + e.Message);
    ///         }
    ///     }
    /// }
    /// </code>
    /// </example>
    #endregion
    #region Example_VB
    /// <include file='Examples.xml' path='Example/VB/Scp_Example1/*'/>
    #endregion

    public partial class Scp : FileSystem, ITraceSource, IRemoteFileSystem, IFileSystem, IDisposable, ISecureShellClient
    {
        internal const string Product = "Scp";

        #region Private members
        private RemoteFileSystemState _state;
        #endregion

        #region Public members

        /// <summary>
        /// Specifies default port number that the <see cref="Scp"/> should
        /// connected to.
        /// </summary>
        public const int DefaultPort = 22;

        private AsyncCompletedEventHandler _KeepAliveCompleted;

        #endregion

        /// <summary>
        /// Ctor
        /// </summary>
        public Scp()
        {
            Initialize();

            // Set default trace listener
            TraceListenerManager = XTrace.Default;
        }

        #region Global fields

        private string _username;
        private string _serverName;
        private int _serverPort;
        private ISocketFactory _socketFactory;
        private bool _authenticated;
        private bool _disconnectRequired;
        private SecureShellConnection _connection;
        private ISocket _socket;
        internal SftpServerBrand m_serverBrand;
        private ScpConfig _config;
        private object[] _connectionParameters;
        private object[] _authenticationParameters;
        private bool _fileSystemEnsured;
        private Encoding _ansiEncoding = AnsiEncoding.Default;
        private readonly object _synchObject = new object();
        private int _timeout = 60000;
        private string _currentDirectory = "";

        #endregion

        #region Socket factory

        /// <summary>
        /// Sets the factory to produce the instance of <see cref="ISocket"/>
        /// to be used when connecting to the server.
        /// </summary>
        /// <param name="factory"></param>
        public void SetSocketFactory(ISocketFactory factory)
        {
            lock (_synchObject)
            {
                _socketFactory = factory;
            }
        }

        #endregion

        #region String representation

        /// <summary>
        /// Returns the string representation of this <see cref="Scp"/> instance.
        /// </summary>
        public override string ToString()
        {
            return String.Format("Scp: {0}, Thread Id: {1}", UniqueId, ThreadId);
        }

        #endregion

        #region Implementation of ISecureShellClient
        /// <summary>
        /// Indicates that an KeepAlive request has been completed.
        /// </summary>
        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Events/AsyncEventLongComments' />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event AsyncCompletedEventHandler KeepAliveCompleted
        {
            add { _KeepAliveCompleted += value; }
            remove { _KeepAliveCompleted -= value; }
        }

        /// <summary>
        /// Raises the <see cref="KeepAliveCompleted"/> event.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">
        /// <see cref="AsyncCompletedEventArgs"/> that contains event data.
        /// </param>
        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Events/OnAsyncEventLongComments' />
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnKeepAliveCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (_KeepAliveCompleted != null) _KeepAliveCompleted(sender, e);
        }

        /// <summary>
        /// Executes KeepAlive asynchronously.
        /// </summary>
        /// <include file='..\..\Common\ComPlusDoc.xml' path='ComPlusDoc/Async_Detail/*' />
        ///
        /// <param name="userState">
        /// A user-defined object that is passed to the CompletedCallback method.
        /// </param>
        /// <include file='..\..\Common\ComPlusDoc.xml' path='ComPlusDoc/AsyncReturnComment_void/*' />
        public Task KeepAliveAsync(object userState = null)
        {
            return KeepAliveAsync(OnKeepAliveCompleted, userState);
        }

        /// <summary>
        /// Gets whether an asynchronous operation of this NetClient class
        /// is running currently or not.
        /// </summary>
        /// <value>
        /// True if this object is executing an asynchronous operation currently.
        /// Otherwise, false.
        /// </value>
        /// <include file='..\..\Common\ComPlusDoc.xml' path='ComPlusDoc/IsBusy/*' />
        ///
        public bool IsBusy
        {
            get {
                return (_state != RemoteFileSystemState.Connected &&
                    _state != RemoteFileSystemState.Disconnected &&
                    _state != RemoteFileSystemState.Disposed);
            }
        }

        /// <summary>
        /// Gets whether this object is connected to a server currently or not.
        /// </summary>
        ///
        /// <value>
        /// True if this object is connected to a server currently. 
        /// Otherwise, false.
        /// </value>
        /// <include file='..\..\Common\ComPlusDoc.xml' path='ComPlusDoc/IsConnected/*' />
        ///
        public bool IsConnected
        {
            get {
                return (_connection != null &&
                    _state != RemoteFileSystemState.Disposed &&
                    _state != RemoteFileSystemState.Connecting &&
                    _state != RemoteFileSystemState.Disconnected);
            }
        }

        /// <summary>
        /// Gets whether this object is authenticated currently or not.
        /// </summary>
        ///
        /// <value>
        /// True if this object is authenticated currently.
        /// Otherwise, false.
        /// </value>
        /// <include file='..\..\Common\ComPlusDoc.xml' path='ComPlusDoc/IsAuthenticated/*' />
        ///
        public bool IsAuthenticated
        {
            get {
                return (_connection != null && _authenticated &&
                    _state != RemoteFileSystemState.Disconnected &&
                    _state != RemoteFileSystemState.Disposed);
            }
        }

        /// <summary>
        /// Gets the port number of the server this NetClient object is
        /// connected to now.
        /// </summary>
        ///
        /// <value>
        /// The port number of the SecureShell server.
        /// </value>
        /// <include file='..\..\Common\ComPlusDoc.xml' path='ComPlusDoc/ServerPort/*' />
        ///
        public int ServerPort
        {
            get { return _serverPort;}
        }

        /// <summary>
        /// Gets the user name used for the user authentication currently.
        /// </summary>
        /// 
        /// <value>
        /// User name used for the user authentication.
        /// </value>
        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Properties/UserName/*' />
        public string UserName
        {
            get { return _username; }
        }

        /// <summary>
        /// Gets the server name of the server this NetClient object is connected
        /// to now.
        /// </summary>
        ///
        /// <value>
        /// The hostname of the server.
        /// </value>
        /// <include file='..\..\Common\ComPlusDoc.xml' path='ComPlusDoc/ServerName/*' />
        ///
        public string ServerName
        {
            get { return _serverName; }
        }

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        SearchCondition[] IRemoteFileSystem.AsciiFileSearchConditions
        {
            get { return null; }
            set { }
        }
#endif

        #region Reconnection support

        private int _reconnectionMaxRetries;
        /// <summary>
        /// Gets or sets the maximum number of reconnection retries.
        /// </summary>
        /// <value>
        /// The maximum number of reconnection retries.
        /// </value>
        /// <exception cref='T:System.ArgumentOutOfRangeException'>
        ///   <para>
        ///      value is less than 0 or greater than 100.
        ///   </para>
        /// </exception>
        ///
        public int ReconnectionMaxRetries
        {
            get { return _reconnectionMaxRetries; }
            set
            {
                if (value < 0 || value > 100)
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");

                _reconnectionMaxRetries = value;
            }
        }

        private int _reconnectionFailureDelay = 5000;
        /// <summary>
        /// Gets or sets the delay in milliseconds to wait to reconnect to the server after an establised connection fails.
        /// </summary>
        /// <value>
        /// The delay in milliseconds. The default value is 5000, i.e., 5 seconds.
        /// Set to 0 to retry immediately.
        /// </value>
        /// <exception cref='T:System.ArgumentOutOfRangeException'>
        /// value is less than 0.
        /// </exception>
        public int ReconnectionFailureDelay
        {
            get { return _reconnectionFailureDelay; }
            set
            {
                if (value < 0 || value > Int32.MaxValue)
                    throw new ArgumentOutOfRangeException("value", "Argument is out of range of valid values.");

                _reconnectionFailureDelay = value;
            }
        }

        private int _reconnectionFailureDelayStartTime;
        internal void InitReconnectionTimer()
        {
            _reconnectionFailureDelayStartTime = Environment.TickCount;
        }

        #endregion

        /// <summary>
        /// Gets or sets whether the path normalization feature is enabled.
        /// </summary>
        public bool PathNormalization
        {
            get { return ((FileSystemFeatures.RequirePathNormalization & _fileSystemFeatures) != 0); }
            set
            {
                if (value)
                {
                    _fileSystemFeatures |= FileSystemFeatures.RequirePathNormalization;
                }
                else
                {
                    _fileSystemFeatures &= ~FileSystemFeatures.RequirePathNormalization;
                }
            }
        }

        /// <summary>
        /// Gets or sets the trace source object used when logging.
        /// </summary>
        public override object TraceSource
        {
            get { return base.TraceSource; }
            set
            {
                base.TraceSource = value;
                if (_connection != null)
                {
                    _connection.TraceSource = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="XTrace"/> object used to trace logging.
        /// </summary>
        public XTrace TraceListenerManager
        {
            get { return base.TraceListenerManager; }
            set
            {
                base.TraceListenerManager = value;
                if (_connection != null)
                {
                    _connection.TraceListenerManager = value;
                }
            }
        }

        internal void LogWriteLine(TraceEventType type, TraceCategory category, string message)
        {
            if (TraceListenerManager != null)
            {
                TraceListenerManager.WriteLine(TraceSource ?? this, type, category.ToString(), message);
            }
        }

        internal void LogWriteLine(TraceEventType type, TraceCategory category, string format, params object[] args)
        {
            if (TraceListenerManager != null)
            {
                TraceListenerManager.WriteLine(TraceSource ?? this, type, category.ToString(), format, args);
            }
        }

        internal void LogWriteLine(TraceEventType type, TraceCategory category, string message, byte[] data, int offset, int length)
        {
            if (TraceListenerManager != null)
            {
                TraceListenerManager.WriteLine(TraceSource ?? this, type, category.ToString(), message, data, offset, length);
            }
        }

        /// <summary>
        /// Raises the <see cref="FileSystem.TransferConfirm" /> event.
        /// </summary>
        /// <param name="e">A <see cref="TransferConfirmEventArgs" /> that contains the event data.</param>
        /// <remarks>
        /// <para>
        /// The process raises transfer confirm events in the following cases:
        /// </para>
        /// <para><b>Before reading from or writing to a stream:</b></para>
        /// <para>
        /// (Occurs once for each file to transfer.) This allows you to specify custom 
        /// overwrite options (i.e. which criteria one file should overwrite another 
        /// and which one should not.) If your application is a server that cannot  
        /// interact with the user, you should perform the transfer operation asynchronously 
        /// in order to suppress this confirm event and specify action in the code.
        /// </para>
        /// <para><b>After reading from or writing to a stream:</b></para>
        /// <para>
        /// (Occurs once for each file transferred.) This allows you to check if there 
        /// has been an error during the transfer operation.
        /// </para>
        /// <para><b>Before getting the length of a file/stream to transfer:</b></para>
        /// <para>
        /// (Occurs once for each file to transfer.) This allows you to check if the length 
        /// of a file or stream is unavailable so you can cancel the transfer operation if 
        /// neccessary.
        /// </para>
        /// </remarks>
        protected internal override void OnTransferConfirm(TransferConfirmEventArgs e)
        {
            // Fatal transmission error occured
            if (e.Exception != null && DoReconnection(e.Exception, e.AsyncOp))
            {
                return;
            }
            base.OnTransferConfirm(e);
        }

        #region Reconnection events

        /// <summary>
        /// Fires before reconnection error checking process.
        /// </summary>
        public event EventHandler<ReconnectionErrorCheckingEventArgs> ReconnectionErrorChecking;

        /// <summary>
        /// Fires at each reconnection attempt.
        /// </summary>
        public event EventHandler<ReconnectingEventArgs> Reconnecting;

        /// <summary>
        /// Fires after reconnection to the server is completed normally (reconnection failure is considered completion.)
        /// </summary>
        /// <remarks>
        /// Always check the value of <see cref="ReconnectedEventArgs.ExceptionError"/> to see 
        /// if the reconnection is successful.
        /// </remarks>
        public event EventHandler<ReconnectedEventArgs> Reconnected;

        /// <summary>
        /// Determines whether the given exception is a fatal error.
        /// </summary>
        /// <param name="ex">Exception to be checked.</param>
        /// <returns>
        /// True if the error is fatal. Otherwise, false.
        /// </returns>
        public bool IsFatalError(Exception ex)
        {
            return DoReconnection(ex, null);
        }

        private bool _encounteredFatalError;
        /// <summary>
        /// Gets whether we have encountered fatal network error, where the process did not continue after
        /// reconnecting. To check for specific error, see the <see cref="Reconnected"/> event.
        /// </summary>
        public bool EncounteredFatalError
        {
            get { return _encounteredFatalError; }
        }

        // Returns true when the error requires a reconnection.
        private bool DoReconnection(Exception ex, AsyncOperation asyncOp)
        {
            // Users can decide whether the error requires a reconnection.
            ReconnectionErrorCheckingEventArgs eventArgs = new ReconnectionErrorCheckingEventArgs(asyncOp, ex);
            OnReconnectionErrorChecking(eventArgs);
            switch (eventArgs.ReconnectionRequired)
            {
                case OptionValue.Yes:
                    return true;
                case OptionValue.No:
                    return false;
                default:
                    break;
            }

            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            if (ex is SocketException)
            {
                return true;
            }
            if (ex is InvalidOperationException)
            {
                return true;
            }

            SecureShellException ssex = ex as SecureShellException;
            if (ssex != null && ssex.Fatal)
            {
                return true;
            }
            ScpException sshex = ex as ScpException;
            if (sshex != null)
            {
                if (sshex.Status == ScpExceptionStatus.Timeout ||
                    sshex.Status == ScpExceptionStatus.ConnectionClosed)
                {
                    return true;
                }
            }

            return false;
        }

        private void ReconnectAndContinue(Exception ex, AsyncOperation asyncOp)
        {
            int currentTryCount = 1;
            string saveCurrentDirectory = _currentDirectory;
            while (true)
            {
                ReconnectingEventArgs eventArgs = new ReconnectingEventArgs(asyncOp, ex, currentTryCount, false, 0);
                OnReconnecting(eventArgs);
                if (eventArgs.Cancel)
                {
                    LogWriteLine(TraceEventType.Information, TraceCategory.General, "Reconnection canceled. Error: " + ex.Message);
                    throw ex; // Stop process
                }

                LogWriteLine(TraceEventType.Error, TraceCategory.General, "Connection to the server has been lost");

                int lastTime = Environment.TickCount;
                // Allow canceling
                if (lastTime - _reconnectionFailureDelayStartTime <= ReconnectionFailureDelay)
                {
                    LogWriteLine(TraceEventType.Information, TraceCategory.General,
                        string.Format("Waiting for {0} seconds to reconnect...",
                        ReconnectionFailureDelay / 1000.0f));

                    int waitTime;
                    while ((waitTime = Environment.TickCount - lastTime) <
                        ReconnectionFailureDelay && !IsCanceling())
                    {
                        Thread.Sleep(50);
                        eventArgs = new ReconnectingEventArgs(asyncOp, ex, currentTryCount, true, waitTime);
                        OnReconnecting(eventArgs);
                        if (eventArgs.Cancel)
                        {
                            LogWriteLine(TraceEventType.Information, TraceCategory.General, "Reconnection canceled. Error: " + ex.Message);
                            throw ex; // Stop process
                        }
                    }
                }

                if (IsCanceling())
                {
                    LogWriteLine(TraceEventType.Information, TraceCategory.General, "Reconnection canceled. Error: " + ex.Message);
                    throw ex; // Stop process
                }

                LogWriteLine(TraceEventType.Information, TraceCategory.General, "Trying to reconnect...");

                CloseConnectionAfterEncounterSocketException(false, asyncOp);

                try
                {
                    IRemoteFileSystem fileSystem = this;
                    fileSystem.Connect(fileSystem.GetConnectionParameters());
                    fileSystem.Authenticate(fileSystem.GetAuthenticationParameters());
                }
                catch (Exception exc)
                {
                    // Renew timer for new connection failure delay
                    InitReconnectionTimer();

                    currentTryCount++;
                    if (currentTryCount > ReconnectionMaxRetries || !DoReconnection(exc, asyncOp))
                    {
                        _encounteredFatalError = true;
                        LogWriteLine(TraceEventType.Error, TraceCategory.General, "Reconnection fails. Error: " + exc.Message);
                        throw;
                    }

                    continue;
                }

                _currentDirectory = saveCurrentDirectory;

                break;
            }

            ReconnectedEventArgs infoEventArgs = new ReconnectedEventArgs(asyncOp, ex, currentTryCount);
            OnReconnected(infoEventArgs);
        }

        #endregion

        #region Override directory functions that use progress objects to support reconnection

        // Do with reconnection support
        /// <include file='..\..\Common\Network\swNetDoc.xml' path='FileTransferFtp/CreateDirectoryInternal/*' />
        protected internal override string CreateDirectorySync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
            {
                return CreateDirectoryInternalSync(path, item, asyncOp);
            }

            string resolvedPath;

            while (true)
            {
                try
                {
                    resolvedPath = CreateDirectoryInternalSync(path, item, asyncOp);
                }
                catch (Exception ex)
                {
                    if (DoReconnection(ex, asyncOp))
                    {
                        ReconnectAndContinue(ex, asyncOp);
                        continue;
                    }

                    throw; // If no reconnection result, throw the exception to the caller.
                }
                break;
            }

            return resolvedPath;
        }

        // Do with reconnection support
        /// <include file='..\..\Common\Network\swNetDoc.xml' path='FileTransferFtp/TransferDataFromFileToStreamInternal/*' />
        protected internal override long TransferDataFromFileToStreamSync(bool forComparison,
            ProgressFileItem currentProgressFileItem, Stream outputStream, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
            {
                return TransferDataFromFileToStreamInternalSync(forComparison,
                    currentProgressFileItem, outputStream, asyncOp);
            }

            long result;

            while (true)
            {
                try
                {
                    result = TransferDataFromFileToStreamInternalSync(forComparison,
                    currentProgressFileItem, outputStream, asyncOp);
                }
                catch (Exception ex)
                {
                    if (DoReconnection(ex, asyncOp))
                    {
                        ReconnectAndContinue(ex, asyncOp);

                        // Adjust total/bytes transfered stats as we restart this file
                        currentProgressFileItem.TransferStatistics.TotalBytesTransferred -=
                            currentProgressFileItem.BytesTransferred;
                        currentProgressFileItem.BytesTransferred = 0;

                        continue;
                    }

                    throw; // If no reconnection result, throw the exception to the caller.
                }
                break;
            }

            return result;
        }

        // Do with reconnection support
        /// <include file='..\..\Common\Network\swNetDoc.xml' path='FileTransferFtp/TransferDataFromStreamToFileInternal/*' />
        protected internal override long TransferDataFromStreamToFileSync(ProgressFileItem currentProgressFileItem,
            Stream sourceStream, AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
            {
                return TransferDataFromStreamToFileInternalSync(currentProgressFileItem, sourceStream, asyncOp);
            }

            long originalPosition, result;

            while (true)
            {
                if (sourceStream != null && sourceStream.CanSeek)
                {
                    originalPosition = sourceStream.Position;
                }
                else
                {
                    originalPosition = -1;
                }

                try
                {
                    result = TransferDataFromStreamToFileInternalSync(currentProgressFileItem, sourceStream,
                        asyncOp);
                }
                catch (Exception ex)
                {
                    if (DoReconnection(ex, asyncOp))
                    {
                        ReconnectAndContinue(ex, asyncOp);

                        if (originalPosition != -1)
                        {
                            sourceStream.Position = originalPosition;
                        }

                        currentProgressFileItem.TransferStatistics.TotalBytesTransferred -=
                            currentProgressFileItem.BytesTransferred;
                        currentProgressFileItem.BytesTransferred = 0;

                        continue;
                    }

                    throw; // If no reconnection result, throw the exception to the caller.
                }
                break;
            }

            return result;
        }

        /// <summary>
        /// Keeps the connection to the server alive.
        /// </summary>
        /// <include file='..\..\Common\XferDoc.xml' path='SftpServer/Methods/KeepAlive/*' />
        public void KeepAlive()
        {
            KeepAliveSync(null);
        }

        internal void KeepAliveSync(AsyncOperation asyncOp)
        {
            if (ReconnectionMaxRetries == 0)
            {
                KeepAliveInternal(asyncOp);
                return;
            }

            while (true)
            {
                try
                {
                    KeepAliveInternal(asyncOp);
                }
                catch (Exception ex)
                {
                    if (DoReconnection(ex, asyncOp))
                    {
                        ReconnectAndContinue(ex, asyncOp);
                        continue;
                    }

                    throw; // If no reconnection result, throw the exception to the caller.
                }
                break;
            }
        }

        #endregion

        #region Override Copy methods to support transfer statistics
        private long CopyToStreamFromFile(string remotePath, string localPath,
            long offset, long length, long transmissionLength)
        {
            ValidateUploadParams(remotePath, localPath, offset, length, transmissionLength);
            return new DiskFileSystem().CopyToSync(null, localPath, length, this, null,
                remotePath, offset, transmissionLength, null);
        }

        private long CopyToStreamFromStream(string remotePath, Stream outputStream,
            long offset, long length)
        {
            ValidateUploadParams(remotePath, outputStream, offset, length);
            return FileSystem.CopyFromStream(outputStream, 0L, this, null, remotePath, offset, length, null);
        }

        private long CopyFromStreamToFile(string remotePath, string localPath,
            long offset, long length, long transmissionLength)
        {
            ValidateDownloadParams(remotePath, localPath, offset, length, transmissionLength);
            return base.CopyToSync(null, remotePath, offset, new DiskFileSystem(), null,
                localPath, length, transmissionLength, null);
        }

        private long CopyFromStreamToFile(string remotePath, Stream sourceStream,
            long offset, long length)
        {
            ValidateDownloadParams(remotePath, sourceStream, offset, length);
            return base.CopyToSync((FileInfoBase)null, remotePath, sourceStream, offset, length, null);
        }
        #endregion Override Copy methods to support transsfer statistics

        #endregion

        #region Upload/Download file methods

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadFile/*' />
        public long UploadFile(Stream sourceStream, string remotePath)
        {
            return CopyToStreamFromStream(remotePath, sourceStream, 0L, -1L);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadFile/*' />
        public long UploadFile(string localPath, string remotePath)
        {
            return CopyToStreamFromFile(remotePath, localPath, 0L, 0L, -1L);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/DownloadFile/*' />
        public long DownloadFile(string remotePath, string localPath)
        {
            return CopyFromStreamToFile(remotePath, localPath, 0L, 0L, -1L);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/DownloadFile/*' />
        public long DownloadFile(string remotePath, Stream outputStream)
        {
            return CopyFromStreamToFile(remotePath, outputStream, 0L, -1L);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Events/EventUploadFileCompleted/*' />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<long> UploadFileCompleted;

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Events/OnUploadFileCompleted/*' />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnUploadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            if (UploadFileCompleted != null) UploadFileCompleted(sender, e);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadFileAsync1/*' />
        public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return UploadFileAsyncInternal(remotePath, sourceStream, 0L, -1L, callback, userState);
        }
        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadFileAsync1/*' />
        public Task<long> UploadFileAsync(Stream sourceStream, string remotePath, object userState = null)
        {
            return UploadFileAsync(sourceStream, remotePath, OnUploadFileCompleted, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadFileAsync2/*' />
        public Task<long> UploadFileAsync(string localPath, string remotePath, ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return UploadFileAsyncInternal(remotePath, localPath, 0L, 0L, -1L, callback, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadFileAsync2/*' />
        public Task<long> UploadFileAsync(string localPath, string remotePath, object userState = null)
        {
            return UploadFileAsync(localPath, remotePath, OnUploadFileCompleted, userState);
        }

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<long> IRemoteFileSystem.UploadFileAsync(Stream sourceStream, string
            remotePath, long offset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            throw new FileSystemNotSupportedException("UploadFile");
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<long> IRemoteFileSystem.UploadFileAsync(Stream sourceStream, string remotePath,
            long offset, long length, object userState)
        {
            throw new FileSystemNotSupportedException("UploadFile");
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<long> IRemoteFileSystem.UploadFileAsync(string localPath, string remotePath, long
            offset, long length, long transmissionLength, ExtendedAsyncCompletedEventHandler<long> callback,
            object userState)
        {
            throw new FileSystemNotSupportedException("UploadFile");
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<long> IRemoteFileSystem.UploadFileAsync(string localPath, string remotePath, long remoteOffset,
            long localOffset, long length, object userState)
        {
            throw new FileSystemNotSupportedException("UploadFile");
        }
#endif

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Events/EventDownloadFileCompleted/*' />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<long> DownloadFileCompleted;

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Events/OnDownloadFileCompleted/*' />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnDownloadFileCompleted(object sender, ExtendedAsyncCompletedEventArgs<long> e)
        {
            if (DownloadFileCompleted != null) DownloadFileCompleted(sender, e);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/DownloadFileAsync1/*' />
        public Task<long> DownloadFileAsync(string remotePath, Stream outputStream,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return DownloadFileAsyncInternal(remotePath, outputStream, 0L, -1L, callback, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/DownloadFileAsync1/*' />
        public Task<long> DownloadFileAsync(string remotePath, Stream outputStream, object userState = null)
        {
            return DownloadFileAsync(remotePath, outputStream, OnDownloadFileCompleted, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/DownloadFileAsync2/*' />
        public Task<long> DownloadFileAsync(string remotePath, string localPath,
            ExtendedAsyncCompletedEventHandler<long> callback, object userState = null)
        {
            return DownloadFileAsyncInternal(remotePath, localPath, 0L, 0L, -1L, callback, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/DownloadFileAsync2/*' />
        public Task<long> DownloadFileAsync(string remotePath, string localPath, object userState = null)
        {
            return DownloadFileAsync(remotePath, localPath, OnDownloadFileCompleted, userState);
        }

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<long> IRemoteFileSystem.DownloadFileAsync(string remotePath, string localPath, long remoteOffset,
            long localOffset, long length, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            throw new FileSystemNotSupportedException("DownloadFile");
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<long> IRemoteFileSystem.DownloadFileAsync(string remotePath, string localPath, long remoteOffset,
            long localOffset, long length, object userState)
        {
            throw new FileSystemNotSupportedException("DownloadFile");
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<long> IRemoteFileSystem.DownloadFileAsync(string remotePath, Stream outputStream, long offset,
            long transmissionLength, ExtendedAsyncCompletedEventHandler<long> callback, object userState)
        {
            throw new FileSystemNotSupportedException("DownloadFile");
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        Task<long> IRemoteFileSystem.DownloadFileAsync(string remotePath, Stream outputStream, long offset,
            long transmissionLength, object userState)
        {
            throw new FileSystemNotSupportedException("DownloadFile");
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(string remotePath, bool recursive,
            IEnumerable filesToDownload, FileSystem remoteFileSystem, string localPath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(string remotePath, string localPath,
            int threads, bool waitForThreads)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(string remotePath, bool recursive,
            IEnumerable filesToDownload, string localPath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(string remotePath, string localPath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(IEnumerable fileList, string localPath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(string remotePath, string localPath, TransferOptions options)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(string remotePath, string localPath, SearchCondition searchCondition)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(string remotePath, string localPath, bool recursive, FileOverwriteMode fileExistsAction, SymlinksResolveAction symlinksValue)
        {
            throw new NotSupportedException();
        }
#endif

#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(string remotePath, string localPath)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(IEnumerable fileList, string localPath, TransferOptions options)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(string remotePath, bool recursive,
            IEnumerable filesToDownload, FileSystem remoteFileSystem, string localpath, TransferOptions options)
        {
            throw new NotSupportedException();
        }
#endif
#if SCP_WIDE_REMOTE_INTERFACE // an explicit member of a wider IRemoteFileSystem than the built one
        FileSystemTransferStatistics IRemoteFileSystem.Download(string remotePath, bool recursive,
            IEnumerable filesToDownload, string localPath, TransferOptions options)
        {
            throw new NotSupportedException();
        }
#endif

        private void ValidateTransferArgs(FileSystem sourceFileSystem, SearchFileList fileList,
            string remotePath, TransferOptions options, int threads)
        {
            if (sourceFileSystem == null)
            {
                throw new ArgumentNullException("sourceFileSystem");
            }
            if (fileList == null)
            {
                throw new ArgumentNullException("fileList");
            }
            ValidatePathCanBeEmpty(remotePath, "remotePath");
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            if (threads < 0)
            {
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
            }
        }

        private void ValidateTransferArgs(FileSystem sourceFileSystem, string sourcePath, string sourcePathParamName,
            IEnumerable sourceFilesToTransfer, string remotePath, TransferOptions options, int threads)
        {
            if (sourceFileSystem == null)
            {
                throw new ArgumentNullException("sourceFileSystem");
            }
            if (sourcePath == null)
            {
                if (sourceFilesToTransfer == null)
                {
                    throw new ArgumentException("No directory path or files specified to upload.");
                }
            }
            else
            {
                sourceFileSystem.ValidatePathCanBeEmpty(sourcePath, sourcePathParamName);
            }
            ValidatePathCanBeEmpty(remotePath, "remotePath");
            if (options == null)
            {
                throw new ArgumentNullException("options");
            }
            if (threads < 0)
            {
                throw new ArgumentOutOfRangeException("threads", "Argument is out of range of valid values.");
            }
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadCommon/*' />
        public FileSystemTransferStatistics Upload(
            FileSystem sourceFileSystem,
            SearchFileList fileList,
            string remotePath,
            TransferOptions options,
            int threads, 
            bool waitForThreads)
        {
            ValidateTransferArgs(sourceFileSystem, fileList, remotePath, options, threads);
            return FileSystem.Main_Transfer(sourceFileSystem, null, false, null, fileList,
                this, remotePath, options, threads, waitForThreads, null);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadCommon/*' />
        public FileSystemTransferStatistics Upload(
            FileSystem sourceFileSystem,
            string sourcePath,
            bool includeBaseDirectory,
            IEnumerable sourceFilesToTransfer,
            string remotePath,
            TransferOptions options,
            int threads, 
            bool waitForThreads)
        {
            ValidateTransferArgs(sourceFileSystem, sourcePath, "sourcePath", sourceFilesToTransfer,
                remotePath, options, threads);
            return FileSystem.Main_Transfer(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, null,
                this, remotePath, options, threads, waitForThreads, null);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadCommon/*' />
        public FileSystemTransferStatistics Upload(string localPath, bool includeBaseDirectory,
            IEnumerable localFilesToTransfer, string remotePath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            FileSystem sourceFileSystem = new DiskFileSystem();
            ValidateTransferArgs(sourceFileSystem, localPath, "localPath", localFilesToTransfer,
                remotePath, options, threads);           
            return FileSystem.Main_Transfer(sourceFileSystem, localPath, includeBaseDirectory, localFilesToTransfer, null,
                this, remotePath, options, threads, waitForThreads, null);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadCommon/*' />
        public FileSystemTransferStatistics Upload(IEnumerable localFilesToTransfer, string remotePath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            return Upload((string)null, false, localFilesToTransfer, remotePath, options, threads, waitForThreads);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadCommon/*' />
        public FileSystemTransferStatistics Upload(string localPath, string remotePath,
            TransferOptions options, int threads, bool waitForThreads)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return Upload(localPath, includeBaseDirectory, null, remotePath, options, threads, waitForThreads);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadCommon/*' />
        public FileSystemTransferStatistics Upload(string localPath, string remotePath,
            int threads, bool waitForThreads)
        {
            TransferOptions options = new TransferOptions(null, FileOverwriteMode.Overwrite);
            bool includeBaseDirectory = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return Upload(localPath, includeBaseDirectory, null, remotePath, options, threads, waitForThreads);
        }
        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadBlocking/*" />
        public FileSystemTransferStatistics Upload(
            SearchFileList fileList,
            string remotePath)
        {
            TransferOptions options = new TransferOptions(null, FileOverwriteMode.Overwrite);
            return Upload(new DiskFileSystem(), fileList, remotePath, options, 0, false);
        }

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadBlocking/*" />
        public FileSystemTransferStatistics Upload(
            SearchFileList fileList,
            string remotePath,
            TransferOptions options)
        {
            return Upload(new DiskFileSystem(), fileList, remotePath, options, 0, false);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadBlockingWithSearch/*' />
        public FileSystemTransferStatistics Upload(string localPath, string remotePath, SearchCondition searchCondition)
        {
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Overwrite);
            bool includeBaseDirectory = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return Upload(localPath, includeBaseDirectory, null, remotePath, options, 0, false);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadBlocking/*' />
        public FileSystemTransferStatistics Upload(string localPath, string remotePath, bool recursive, FileOverwriteMode fileExistsAction)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return Upload(localPath, includeBaseDirectory, remotePath, recursive, fileExistsAction);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadBlocking/*' />
        public FileSystemTransferStatistics Upload(string localPath, bool includeBaseDirectory,
            string remotePath, bool recursive, FileOverwriteMode fileExistsAction)
        {
            TransferOptions options = new TransferOptions(true, recursive,
                OptionValue.Auto, null, fileExistsAction, SymlinksResolveAction.Follow);
            return Upload(localPath, includeBaseDirectory, null, remotePath, options, 0, false);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadBlocking/*' />
        public FileSystemTransferStatistics Upload(string localPath, string remotePath)
        {
            return Upload(localPath, remotePath, true, FileOverwriteMode.Overwrite);
        }

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadAdvanced/*" />
        /// <param name="includeBaseDirectory">
        /// Indicates whether or not to include the rootmost directory in the transfer. 
        /// This setting is ignored if transferred item is a file rather than a directory.
        /// </param>
        public FileSystemTransferStatistics Upload(
            FileSystem sourceFileSystem,
            string sourcePath,
            bool includeBaseDirectory,
            IEnumerable sourceFilesToTransfer,
            string remotePath,
            TransferOptions options)
        {
            return Upload(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer,
                remotePath, options, 0, false);
        }

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadAdvanced/*" />
        public FileSystemTransferStatistics Upload(string localPath, bool includeBaseDirectory,
            IEnumerable localFilesToTransfer, string remotePath, TransferOptions options)
        {
            return Upload(localPath, includeBaseDirectory, localFilesToTransfer, remotePath, options, 0, false);
        }

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadAdvanced/*" />
        public FileSystemTransferStatistics Upload(IEnumerable localFilesToTransfer, string remotePath,
            TransferOptions options)
        {
            return Upload((string)null, false, localFilesToTransfer, remotePath, options, 0, false);
        }

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadAdvanced/*" />
        public FileSystemTransferStatistics Upload(string localPath, string remotePath,
            TransferOptions options)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(ref localPath);
            return Upload(localPath, includeBaseDirectory, null, remotePath, options, 0, false);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Events/UploadCommon/*' />
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> UploadCompleted;

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Events/OnUploadCommon/*' />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnUploadCompleted(object sender,
            ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            if (UploadCompleted != null) UploadCompleted(sender, e);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Events/DownloadCommon/*' />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public event ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> DownloadCompleted;

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Events/OnDownloadCommon/*' />
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected virtual void OnDownloadCompleted(object sender,
            ExtendedAsyncCompletedEventArgs<FileSystemTransferStatistics> e)
        {
            if (DownloadCompleted != null) DownloadCompleted(sender, e);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadCommonAsyncMinimum/*' />
        public Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, TransferOptions options,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.SetupEndsWithDirectorySeparator(
                ref localPath);
            return UploadAsync(localPath, includeBaseDirectory, null, remotePath, options, callback, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadCommonAsyncMinimum/*' />
        public Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, TransferOptions options,
            object userState = null)
        {
            return UploadAsync(localPath, remotePath, options, OnUploadCompleted, userState);
        }

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadAsyncAdvanced/*" />
        public Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            bool recursive, FileOverwriteMode fileExistsAction,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            bool includeBaseDirectory = DiskFileSystem.Default.
                SetupEndsWithDirectorySeparator(ref localPath);
            return UploadAsync(localPath, includeBaseDirectory, remotePath, recursive,
                fileExistsAction, callback, userState);
        }

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadAsyncAdvanced/*" />
        public Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            bool recursive, FileOverwriteMode fileExistsAction, object userState = null)
        {
            return UploadAsync(localPath, remotePath, recursive, fileExistsAction, OnUploadCompleted, userState);
        }

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadAsync/*" />
        public Task<FileSystemTransferStatistics> UploadAsync(string localPath, bool includeBaseDirectory,
            IEnumerable localFilesToTransfer, string remotePath,
            TransferOptions options, object userState = null)
        {
            return UploadAsync(localPath, includeBaseDirectory, localFilesToTransfer, remotePath, options,
                OnUploadCompleted, userState);
        }

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadAsync/*" />
        public Task<FileSystemTransferStatistics> UploadAsync(SearchFileList fileList, string remotePath,
            TransferOptions options, object userState = null)
        {
            return UploadAsync(fileList, remotePath, options, OnUploadCompleted, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadAsyncBlockingWithSearch/*' />
        public Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            SearchCondition searchCondition,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            TransferOptions options = new TransferOptions(searchCondition, FileOverwriteMode.Overwrite);
            bool includeBaseDirectory = DiskFileSystem.Default.
                SetupEndsWithDirectorySeparator(ref localPath);
            return UploadAsync(localPath, includeBaseDirectory, null, remotePath, options, callback, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadAsyncBlockingWithSearch/*' />
        public Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            SearchCondition searchCondition, object userState = null)
        {
            return UploadAsync(localPath, remotePath, searchCondition, OnUploadCompleted, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadAsyncBlocking/*' />
        public Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            return UploadAsync(localPath, remotePath, (SearchCondition)null, callback, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadAsyncBlocking/*' />

        public Task<FileSystemTransferStatistics> UploadAsync(string localPath, string remotePath, object userState = null)
        {
            return UploadAsync(localPath, remotePath, OnUploadCompleted, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadAsyncAdvanced/*' />
        public Task<FileSystemTransferStatistics> UploadAsync(string localPath,
            bool includeBaseDirectory, string remotePath, bool recursive,
            FileOverwriteMode fileExistsAction,
            ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            TransferOptions options = new TransferOptions(true, recursive,
                OptionValue.Auto, null, fileExistsAction, SymlinksResolveAction.Follow);
            return UploadAsync(localPath, includeBaseDirectory, null, remotePath, options, callback, userState);
        }

        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadAsyncAdvanced/*' />
        public Task<FileSystemTransferStatistics> UploadAsync(string localPath,
            bool includeBaseDirectory, string remotePath, bool recursive,
            FileOverwriteMode fileExistsAction, object userState = null)
        {
            return UploadAsync(localPath, includeBaseDirectory, remotePath, recursive, fileExistsAction,
                OnUploadCompleted, userState);
        }

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadAsyncAdvanced/*" />
        public Task<FileSystemTransferStatistics> UploadAsync(IEnumerable localFilesToTransfer, string remotePath,
            TransferOptions options, ExtendedAsyncCompletedEventHandler<FileSystemTransferStatistics> callback, object userState = null)
        {
            return UploadAsync((string)null, false, localFilesToTransfer, remotePath, options, callback, userState);
        }

        /// <include file="..\..\Common\Network\swNetDoc.xml" path="Methods/UploadAsync/*" />
        public Task<FileSystemTransferStatistics> UploadAsync(IEnumerable localFilesToTransfer, string remotePath,
            TransferOptions options, object userState = null)
        {
            return UploadAsync(localFilesToTransfer, remotePath, options, OnUploadCompleted, userState);
        }
        /// <include file='..\..\Common\Network\swNetDoc.xml' path='Methods/UploadAsyncAdvanced/*' />
        /// <param name="includeBaseDirectory">
        /// Indicates whether or not to include the rootmost directory in the transfer. 
        /// This setting is ignored if transferred item is a file rather than a directory.
        /// </param>
        public Task<FileSystemTransferStatistics> UploadAsync(
            FileSystem sourceFileSystem,
            string sourcePath,
            bool includeBaseDirectory,
            IEnumerable sourceFilesToTransfer,
            string remotePath,
            TransferOptions options,
            object userState = null)
        {
            return UploadAsync(sourceFileSystem, sourcePath, includeBaseDirectory, sourceFilesToTransfer, remotePath,
                options, OnUploadCompleted, userState);
        }

        #endregion

        #region Connection state helpers

        private void SetConnection(SecureShellConnection newConnection,
            AsyncOperation asyncOp)
        {
            lock (_synchObject)
            {
                CheckDisposed();

                if (_wasConnected || _connection != null)
                {
                    throw new InvalidOperationException("Already connected to the server.");
                }

                _connection = newConnection;
                _disconnectRequired = false;
                _authenticated = true;
            }


            SetState(RemoteFileSystemState.Connected, asyncOp);
        }

        private void CheckAuthenticated()
        {
            CheckDisposed();

            if (!_authenticated)
            {
                throw new InvalidOperationException("Not authenticated to the server.");
            }
        }

        private void CheckConnected()
        {
            CheckDisposed();

            if (_connection == null)
            {
                throw new InvalidOperationException("Not connected to the server.");
            }
        }

        internal void CheckDisposed()
        {
            if (_state == RemoteFileSystemState.Disposed)
            {
                throw new ObjectDisposedException("Scp");
            }
        }

        private static void VerifyInvalidFileNames(string path, string paramName, char[] invalidChars)
        {
            if (path == null)
            {
                throw new ArgumentNullException(paramName, "Path cannot be null.");
            }
            if (path.Length == 0)
            {
                throw new ArgumentException("Path cannot be empty.", paramName);
            }
            if (path.IndexOfAny(invalidChars) >= 0)
            {
                throw new ArgumentException("Illegal characters in path.", paramName);
            }
        }

        private static void VerifyInvalidFileNames(string path)
        {
            VerifyInvalidFileNames(path, "remotePath", INVALID_FILENAME_CHARS);
        }

        #endregion

        #region Scp protocol operations

        // Use scp in directory mode to create directory.
        internal string CreateDirectoryInternalSync(string path, ProgressFileItem item, AsyncOperation asyncOp)
        {
            if (path.Length != 1 || path[0] != '/')
            {
                path = path.TrimEnd('/');
                if (path.Length == 0)
                {
                    throw new ArgumentException("Illegal characters in path.", "remotePath");
                }
                if (!path.StartsWith("/", StringComparison.Ordinal))
                {
                    path = "./" + path;
                }

                int index = path.LastIndexOf('/');
                string saveWorkingDirectory = path.Substring(0, index);
                path = path.Substring(index + 1);
                if (saveWorkingDirectory.Length == 0)
                {
                    saveWorkingDirectory = "/";
                }

                if (path.Length == 0)
                {
                    throw new ArgumentException("Illegal characters in path.", "remotePath");
                }

                try
                {
                    ScpCommandConnection processor;
                    lock (_synchObject)
                    {
                        processor = BeginExecCommand(
                            TransferDirection.Upload, saveWorkingDirectory, true, false, asyncOp); // Mode must be To
                    }

                    try
                    {
                        if (processor.ReceiveCommand().Command != ScpMessageType.Ok)
                        {
                            throw new ScpException("Unclassifiable SCP error.",
                                ScpExceptionStatus.ProtocolError);
                        }

                        processor.SendCommand(new ScpMessage(ScpMessageType.Directory, "0755", 0L, path));
                        if (processor.ReceiveCommand().Command != ScpMessageType.Ok)
                        {
                            throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
                        }

                        processor.SendCommand(new ScpMessage(ScpMessageType.EndDirectory));
                        if (processor.ReceiveCommand().Command != ScpMessageType.Ok)
                        {
                            throw new ScpException("Unclassifiable SCP error.",
                                ScpExceptionStatus.ProtocolError);
                        }
                    }
                    finally
                    {
                        if (processor != null)
                        {
                            processor.Close();
                        }
                    }
                }
                catch (SocketException ex)
                {
                    throw ProcessException(ex);
                }
                catch (SecureShellException ex)
                {
                    throw ProcessException(ex);
                }
                catch (Exception ex)
                {
                    ProcessException(ex);
                    throw;
                }
            }

            return path;
        }

        private void KeepAliveInternal(AsyncOperation asyncOp)
        {
            SecureShellConnection saveConnection;
            lock (_synchObject)
            {
                CheckConnected();

                saveConnection = this._connection;
            }

            if (saveConnection != null)
            {
                saveConnection.KeepAlive();
            }
        }

        internal long TransferDataFromFileToStreamInternalSync(bool forCompare, ProgressFileItem currentProgressFileItem,
            Stream outputStream, AsyncOperation asyncOp)
        {
            string path = currentProgressFileItem.SourceFileInfo.FullName;
            try
            {
                ScpCommandConnection processor;
                lock (_synchObject)
                {
                    processor = BeginExecCommand(TransferDirection.Download, path, false, false, asyncOp);
                }

                try
                {
                    // Server begin to transfer
                    processor.SendCommand(new ScpMessage(ScpMessageType.Ok), true);

                    ScpMessage cmd;
                    do
                    {
                        cmd = processor.ReceiveCommand();
                        processor.SendCommand(new ScpMessage(ScpMessageType.Ok));
                    } while (cmd.Command == ScpMessageType.Time);

                    if (cmd.Command != ScpMessageType.File)
                    {
                        throw new ScpException("Unclassifiable SCP error.",
                            ScpExceptionStatus.ProtocolError);
                    }

                    return processor.ReceiveFile(asyncOp, ref path, cmd, outputStream, currentProgressFileItem);
                }
                finally
                {
                    if (processor != null)
                    {
                        processor.Close();
                    }
                }
            }
            catch (SocketException ex)
            {
                throw ProcessException(ex);
            }
            catch (SecureShellException ex)
            {
                throw ProcessException(ex);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        private void CloseConnection()
        {
            lock (_synchObject)
            {
                _connection = null;
                _socket = null;
                _disconnectRequired = false;
                _wasConnected = false;
                _authenticated = false;
            }
        }

        // Characters that a remote shell would still interpret inside or outside double quotes.
        private static readonly char[] ShellMetaChars = new char[] { ';', '$', '`', '*', '?' };

        private ScpCommandConnection BeginExecCommand(TransferDirection option, string remotePath,
            bool directory, bool preserveFileTime, AsyncOperation asyncOp)
        {
            VerifyInvalidFileNames(remotePath);
            CheckAuthenticated();

            string command = "scp";

            switch (option)
            {
                case TransferDirection.Upload:
                    command += " -t"; // copy to
                    break;

                case TransferDirection.Download:
                    command += " -f"; // copy from
                    break;

                default:
                    throw new NotSupportedException();
            }

            if (directory)
            {
                command += " -r";
            }
            if (preserveFileTime)
            {
                command += " -p";
            }

            if (remotePath.IndexOfAny(synthax_chars) >= 0 || remotePath.IndexOfAny(ShellMetaChars) >= 0 ||
                m_serverBrand == SftpServerBrand.BitVise34 && remotePath.IndexOf(' ') != -1)
            {
                // Quote the whole path.
                remotePath = remotePath.Replace(@"""", @"\""");
                remotePath = remotePath.Replace("$", "\\$");
                remotePath = remotePath.Replace("`", "\\`");
                command = command + " " + '"' + remotePath + '"';
            }

            else
            {
                remotePath = remotePath.Replace(@"""", @"\""");
                remotePath = remotePath.Replace(@" ", @"\ ");

                command = command + " " + remotePath;
            }

            _connection.Options = _config.GetSecureShellConnectionOptions();

            SecureShellChannel shell;
            try
            {
                ScpExecutingCommandEventArgs e = new ScpExecutingCommandEventArgs(command, asyncOp);
                OnExecutingCommand(e);
                command = e.Command;
            }
            catch (Exception ex)
            {
                LogWriteLine(TraceEventType.Error, TraceCategory.General,
                    "Error in custom ProcessCommand method: {0}", ex);
                throw new ScpException("Error in custom ProcessCommand method.",
                ex, ScpExceptionStatus.OperationFailed);
            }

            shell = _connection.OpenSession();

            LogWriteLine(TraceEventType.Information, TraceCategory.General, "Executing '{0}'", command);
            try
            { 
            shell.RequestExec(command);
            }
            catch (SecureShellException ex)
            {
                if (ex.Status != SecureShellExceptionStatus.OpenChannelFailed) throw;

                throw new ScpException("Remote execute request for SCP has failed.",
                    ScpExceptionStatus.OperationFailed);
            }

            return new ScpCommandConnection(this, shell, asyncOp);
        }

        private ScpException CreateScpException(string message, Exception innerException)
        {
            return new ScpException(message, innerException, ScpExceptionStatus.OperationFailed);
        }

        private void InternalAuthenticate(string userName, string password,
            SecureShellPrivateKey privateKey, KeyboardInteractiveAuthenticationEventHandler handler,
            AsyncOperation asyncOp)
        {
            _authenticationParameters = new object[] { userName, password, privateKey, handler };
            lock (_synchObject)
            {
                try
                {
                    CheckConnected();
                    if (_wasConnected)
                    {
                        throw new InvalidOperationException("Not connected to the server.");
                    }

                    if (_authenticated)
                    {
                        throw new InvalidOperationException("Already authenticated to the server.");
                    }

                    _connection.Options = _config.GetSecureShellConnectionOptions();

                    _connection.Authenticate(userName, password,
                        privateKey, false, handler, asyncOp);
                    _username = _connection.UserName;
                    _authenticated = true;

                }
                catch (SocketException ex)
                {
                    throw ProcessException(ex);
                }
                catch (SecureShellException ex)
                {
                    if (!(bool)ex.Data["SshRemote"] && ex.ProtocolCode == "13")
                    {
                        throw new ScpException(ex.Message, ex, ScpExceptionStatus.OperationFailed);
                    }

                    throw ProcessException(ex);
                }
                catch (Exception ex)
                {
                    CloseConnectionAfterEncounterSocketException(false, asyncOp);
                    ProcessException(ex);
                    throw;
                }
            }

            SetState(RemoteFileSystemState.Connected, asyncOp);
        }

        private Exception ProcessException(SecureShellException ex, AsyncOperation asyncOp)
        {
            ProcessException(ex);
            CloseConnectionAfterEncounterSocketException(false, asyncOp);
            return new ScpException(ex);
        }

        private Exception ProcessException(SocketException ex, AsyncOperation asyncOp)
        {
            ProcessException(ex);
            CloseConnectionAfterEncounterSocketException(false, asyncOp);
            return new ScpException(SocketErrors.GetMessage(ex), ex, ScpExceptionStatus.SocketError);
        }

        /// <exclude/>
        protected internal override Exception ProcessException(Exception x)
        {
            if (XTrace.ShouldLog(TraceListenerManager, TraceEventType.Error))
            {
                LogWriteLine(TraceEventType.Error, TraceCategory.General, x.ToString(), new object[0]);
            }

            if (_state == RemoteFileSystemState.Disposed && !(x is ObjectDisposedException))
            {
                throw new ScpException("Scp object was disposed while an operation was in progress.", x, ScpExceptionStatus.OperationFailed);
            }
            else
            {
                return x;
            }
        }

        internal long TransferDataFromStreamToFileInternalSync(
            ProgressFileItem currentProgressFileItem, Stream inputStream,
            AsyncOperation asyncOp)
        {
            string remotePath = currentProgressFileItem.DestinationFileInfo.FullName;
            string saveWorkingDirectory = remotePath;
            int lastIndexOfSlash = remotePath.LastIndexOf('/');
            string filename;
            if (lastIndexOfSlash >= 0)
            {
                filename = remotePath.Substring(lastIndexOfSlash + 1);
                remotePath = remotePath.Substring(0, lastIndexOfSlash) + "/.";
                if (filename.Length == 0)
                {
                    throw new ArgumentException(
                        "File path was expected, but directory path was specified.", "remotePath");
                }
            }
            else
            {
                filename = remotePath;
                remotePath = ".";
            }

            try
            {
                bool isWinSSHD;
                ScpCommandConnection processor;
                lock (_synchObject)
                {
                    CheckAuthenticated();

                    isWinSSHD = _connection.ServerIdentification.IndexOf("WinSSHD", StringComparison.Ordinal) >= 0;

                    if (isWinSSHD)
                    {
                        remotePath = remotePath + "/" + filename;
                    }

                    processor = BeginExecCommand(TransferDirection.Upload, remotePath, false, false, asyncOp);
                }

                try
                {
                    if (processor.ReceiveCommand().Command != ScpMessageType.Ok)
                    {
                        throw new ScpException("Unclassifiable SCP error.", ScpExceptionStatus.ProtocolError);
                    }

                    long resultLength = processor.SendFile(asyncOp, filename,
                        saveWorkingDirectory, inputStream,
                        currentProgressFileItem);
                    if (!isWinSSHD)
                    {
                        processor.SendCommand(new ScpMessage(ScpMessageType.EndDirectory));
                        if (processor.ReceiveCommand().Command != ScpMessageType.Ok)
                        {
                            throw new ScpException("Unclassifiable SCP error.",
                                ScpExceptionStatus.ProtocolError);
                        }
                    }

                    return resultLength;
                }
                finally
                {
                    if (processor != null)
                    {
                        processor.Close();
                    }
                }
            }
            catch (SocketException ex)
            {
                throw ProcessException(ex);
            }
            catch (SecureShellException ex)
            {
                throw ProcessException(ex);
            }
            catch (Exception ex)
            {
                ProcessException(ex);
                throw;
            }
        }

        private void SetState(RemoteFileSystemState state, AsyncOperation asyncOp)
        {
            if (_state == state)
            {
                return;
            }

            RemoteFileSystemState old = _state;
            _state = state;
            OnStateChanged(new RemoteFileSystemStateChangedEventArgs(old, state, asyncOp));
        }

        private void CloseConnectionAfterEncounterSocketException(bool shutdownNeeded, AsyncOperation asyncOp)
        {
            if (_disconnectRequired)
            {
                try
                {
                    SecureShellConnection saveConnection = _connection;
                    if (saveConnection != null)
                    {
                        if (shutdownNeeded)
                        {
                            saveConnection.Disconnect();
                        }
                        saveConnection.Dispose();
                    }
                }
                catch (Exception x)
                {
                    LogWriteLine(TraceEventType.Error, TraceCategory.General, "Error while shutting down the SSH session: {0}", x);
                }
            }

            ISocket saveSocket = _socket;
            if (saveSocket != null)
            {
                saveSocket.Close();
            }

            if (_state != RemoteFileSystemState.Disposed)
            {
                SetState(RemoteFileSystemState.Disconnected, asyncOp);
            }

            CloseConnection();
        }

        // Do not do operation validation/process cancel checking in these Internal methods,
        // because these Internal methods may be used as the first step or middle step in complicated processes (such as reconnection).
        private static object DoRemoteFileSystemOperation(object obj, AsyncOperation asyncOp, int operation, params object[] args)
        {
            Scp d = (Scp)obj;
            switch ((Operation)operation)
            {
                case Operation.ChangePassword:
                    return d.ChangePassword((string)args[0], (string)args[1], (string)args[2]);
                case Operation.Authenticate:
                    d.InternalAuthenticate((string)args[0], (string)args[1], (SecureShellPrivateKey)args[2],
                        (KeyboardInteractiveAuthenticationEventHandler)args[3], asyncOp);
                    break;
                case Operation.Connect:
                    d.ConnectWithRebirthing((string)args[0], (int)args[1], d._config, asyncOp);
                    break;
                case Operation.Disconnect:
                    d.DisconnectInternal(asyncOp);
                    break;
                case Operation.ReuseConnection:
                    d.SetConnection((SecureShellConnection)args[0], asyncOp);
                    break;
                case Operation.KeepAlive:
                    d.KeepAliveSync(asyncOp);
                    break;

                case Operation.UploadFile:
                    return new DiskFileSystem().CopyToSync(null, (string)args[1], (long)args[3], d, null,
                        (string)args[0], (long)args[2], (long)args[4], asyncOp);
                case Operation.UploadStream:
                    return FileSystem.CopyFromStream((Stream)args[1], 0L, d, null,
                        (string)args[0], (long)args[2], (long)args[3], asyncOp);
                case Operation.DownloadFile:
                    return d.CopyToSync(null, (string)args[0], (long)args[2], new DiskFileSystem(), null,
                        (string)args[1], (long)args[3], (long)args[4], asyncOp);
                case Operation.DownloadStream:
                    return d.CopyToSync((FileInfoBase)null, (string)args[0], (Stream)args[1],
                        (long)args[2], (long)args[3], asyncOp);
                case Operation.Download:
                    return d.TransferDataFromStreamToFileAll((string)args[0], (string)args[1], asyncOp);

                default:
                    throw new ArgumentException(string.Format(
                        "Unexpected async method id: {0} of {1}.", operation, Product));
            }

            return null;
        }

        private enum Operation
        {
            ChangePassword = 0,
            Authenticate = 1,
            Connect = 2,
            Disconnect = 3,
            ReuseConnection = 4,
            KeepAlive = 5,
            UploadFile = 6,
            UploadStream = 7,
            DownloadFile = 8,
            DownloadStream = 9,
            Download = 10,
        }

        #endregion
    }
}
